/*
 * Runs the formation screen, the system menu and the way into the shop, and supplies integer
 * fixed-point math and small battle helpers. Each menu starts with an init method that sets cursor
 * fields on GameLib and registers ctrl, draw and ret delegates with add_menu. Each frame, ctrl
 * reads input and draw renders from those same fields. ret steps back, or closes the menu with
 * kill_menu. The system menu leads to save, load, option, history, the shop, and a return-to-title
 * dialog whose confirm plays an effect before the game phase changes. search_deg4096 and
 * get_distance are built on _atan2, _atan and get_sqrt, using integers only.
 */
using System;

public partial class gameSystem{
    /// <summary>
    /// These 12-slot per-character arrays are cleared together with the shared_data battle arrays
    /// in btl_chr_work_init.
    /// </summary>
    int[] btl_chr_move_x2 = new int[12];
    int[] btl_chr_move_y2 = new int[12];
    static string[][] e_senjyutu_setumei_tbl;
    sbyte img_alpha_level;
    sbyte img_hanten_mode;
    short img_kaiten_ang;
    short img_scale_level;
    short keep_efe_idx;
    short keep_img_no;
    short mov_samx;
    short mov_samy;
    bool non_draw_flg;
    sbyte now_sstd;
    sbyte oku_flg;
    short ply_mov_len;
    short ply_rol_bun;
    short ply_rol_len;
    bool roll_bun_data_flg;
    static string[][] senjyutu_setumei_tbl;
    sbyte tenmetu_draw_flg;
    //System
    private void menu_narabi_draw(GameLib app) {
        // Draws the formation screen: column headers, the front/back effect panels, a support
        // panel when there are more than four members, a prompt, then a two-column grid of touch
        // cells for the first four members and a single column for any further members.
        int i, j, k, l, cnt;
        int curKeyDir;
        int mekuMoveFlg;
        int yofs;
        int dif_idx;
        string[] setumei_mes= new string[] {
         "FRONT","BACK","SUBMEMBER","FRONTメンバーの効果","BACKメンバーの効果"
        };
        string[] kouka_mes= new string[] {"与えるダメージが２０％アップ","受けるダメージが２０％アップ","与えるダメージが２０％ダウン" ,"受けるダメージが２０％ダウン"};
        string[] e_setumei_mes= new string[] {
         "   前排   ", "    后排   ", "   支援    ",
         "前排站位的效果                ", "后排站位的效果                 "
        };
        string[] e_kouka_mes= new string[] {"攻击力提升 20%    ","受到的伤害增加 20%  " ,"攻击力降低 20%      " ,"受到的伤害降低 20%    "};
        
        // With four or fewer members there is no support panel, so yofs = -185 lifts the two
        // effect panels into its space; with five or more, three headers are drawn and yofs stays
        // 0.
        yofs= -185;
        if(app.player_max > 4) {
            cnt= 3;
            yofs= 0;
        }else {
            cnt= 2;
        }
        __setColor(app, 0xffffff);
        for(i= 0;i < cnt; i++) {
            fillRectRGB(KEY_DIR_12 + i * 170, 100, 160, KEY_DIR_23, unchecked((int) 0xB2006AFF), 0, 1);
            if(japan == true) {
                drawStringCenter(setumei_mes[i], KEY_DIR_12 + i * 170 + 80, 104);
            }else {
                drawStringCenter(e_setumei_mes[i], KEY_DIR_12 + i * 170 + 80, 104);
            }
        }
        if(app.player_max > 4) {
            fillRectRGB(534, 100, 402, KEY_DIR_23, unchecked((int) 0xB2006AFF), 0, 1);
            if(japan == true) {
                drawStringCenter("SUBMEMBERによるエール効果", 534+ 201, 104);
            }else {
                drawStringCenter("助威效果                  ", 534+ 201, 104);
            }
            window_draw3(app, 534, 100+ 35, 402, 140, SYS_KEY_BUTTON_OFF);
            if(japan == true) {
                // Row app.jinkei_sel of the tactic table: entry 0 is a name passed through
                // get_pname_chg, and entries 1 to 3 are drawn 24 pixels apart beside the labels.
                _drawString(get_pname_chg(app, senjyutu_setumei_tbl[app.jinkei_sel][0]), 542, 100 +43);
                _drawString("エール:", 542, 100 +67);
                _drawString("効果　:", 542, 100 +91);
                for(i= 0;i < 3;i++) {
                    _drawString(senjyutu_setumei_tbl[app.jinkei_sel][1 + i], 618, 100 + 67 + i * 24);
                }
            }else {
                _drawString(get_pname_chg(app, e_senjyutu_setumei_tbl[app.jinkei_sel][0]), 542, 100 +43);
                _drawString("助威：  ", 542, 100 +67);
                _drawString("效果：    ", 542, 100 +91);
                for(i= 0;i < 3;i++) {
                    _drawString(e_senjyutu_setumei_tbl[app.jinkei_sel][1 + i], 618, 100 + 67 + i * 24);
                }
            }
        }
        // i = 0 is the front panel and i = 1 the back panel; each shows kouka_mes[i<<1] and
        // [(i<<1)+1], so front gets entries 0 and 1 and back gets 2 and 3.
        for(i= 0;i < 2;i++) {
            setFont(0, 24);
            fillRectRGB(534, 185 + 100 +i * 106+ yofs, 402, 35, unchecked((int) 0xB2006AFF), 0, 1);
            if(japan == true) {
                drawStringCenter(setumei_mes[3 + i], 534 + 201, 100 + 181 +i * 106+ yofs + 8);
            }else {
                drawStringCenter(e_setumei_mes[3 + i], 534 + 201, 100 + 181 +i * 106+ yofs + 8);
            }
            window_draw3(app, 534, 100 + 220 +i * 106+ yofs, 402, 60, SYS_KEY_BUTTON_OFF);
            if(japan == true) {
                _drawString(kouka_mes[i<<1], 534+ 32,
                    100 + 225 + i * 106+ yofs);
                _drawString(kouka_mes[(i<<1) +1], 534+ 32,
                    100 + 225 + 24 + i * 106+ yofs);
            }else {
                _drawString(e_kouka_mes[i<<1], 534+ 32,
                    100 + 225 + i * 106+ yofs);
                _drawString(e_kouka_mes[(i<<1) +1], 534+ 32,
                    100 + 225 + 24 + i * 106+ yofs);
            }
        }
        setFont(0, 24);
        setHutiColor(app, 0);
        __setColor(app, 0xffffff);
        // A negative selCurPos means no character has been picked yet, so the prompt asks for a
        // character; otherwise it asks for the destination.
        if(app.selCurPos < 0) {
            if(japan == true) {
                drawString_sub(app, "移動したいキャラクターを選んでください", KEY_DIR_4, 468, 4);
            }else {
                drawString_sub(app, "选择一位角色。                    ", KEY_DIR_4, 468, 4);
            }
        }else {
            if(japan == true) {
                drawString_sub(app, "移動したい場所を選んでください", KEY_DIR_4, 468, 4);
            }else {
                drawString_sub(app, "选择要站的位置。                     ", KEY_DIR_4, 468, 4);
            }
        }
        // Only the first four members go into the two-column grid; members from the fifth on are
        // drawn by the later single-column loop.
        cnt= app.player_max;
        if(cnt > 4) {
            cnt= 4;
        }
        for(i= 0;i < cnt; i++) {
            // scr_hensu[269 + i] holds the character in member slot i, and scr_hensu[538 +
            // character] holds its column (0 or 1), which decides where the sprite is drawn.
            dif_idx= app.scr_hensu[269 + i];
            l= j= dif_idx;
            // Character 3 uses image index 6 when party_col_chg_chk(app, 0) is true; l only
            // changes the sprite pattern, while j keeps the real character for the column lookup.
            if(j == 3 && party_col_chg_chk(app, 0)) {
                l= 6;
            }
            for(k= 0; k < 2; k++) {
                curKeyDir= KEY_DIR_20;
                // The 0x2040 frame marks the cursor cell only when sys_save[KEY_DIR_19] is set;
                // otherwise an already picked cell gets the USER_KEY_BUTTON_MAX frame.
                if(i == app.selPos && k == app.selSubPos && (shared_data.sys_save[KEY_DIR_19] != 0)) {
                    curKeyDir= 0x2040;
                }else if(i == app.selCurPos && k == app.selCurSubPos) {
                    curKeyDir= USER_KEY_BUTTON_MAX;
                }
                mekuMoveFlg= 0;
                // While a character is being chosen, only the cell it currently stands in gets a
                // touch id. Once one is picked, both cells of every row become targets. Ids are
                // KEY_DIR_0 + row*2 + column, so row 2, column 1 gives KEY_DIR_0 + 5.
                if(app.selCurPos < 0) {
                    if(app.scr_hensu[538 + j] == k) {
                        mekuMoveFlg= KEY_DIR_0 + (i << 1) + k;
                    }
                }else {
                    mekuMoveFlg= KEY_DIR_0 + (i << 1) + k;
                }
                draw_win_cur_area(app, KEY_DIR_12 + k * 170, 151 + i * 80, 160, 70, curKeyDir, mekuMoveFlg);
			}
            draw_chr(app, 0, KEY_DIR_12 + app.scr_hensu[538 + dif_idx] * 170 + KEY_DIR_ANA_ALL3,
                151 + i * 80 - 8, chr_ptn_tbl[app.image_ptn[2 + l]][KEY_DIR_0], 1);
        }
        // Runs player_max - 4 times, so with four or fewer members it draws nothing; these cells
        // use ids KEY_DIR_8 + i and are matched against selPos and selCurPos as i + 4.
        for(i= 0;i < app.player_max - 4; i++) {
            curKeyDir= KEY_DIR_20;
            dif_idx= app.scr_hensu[273 +i];
            l= j= dif_idx;
            if(j == 3 && party_col_chg_chk(app, 0)) {
                l= 6;
            }
            if(i + 4 == app.selPos && (shared_data.sys_save[KEY_DIR_19] != 0)) {
                curKeyDir= 0x2040;
            }else if(i +4 == app.selCurPos) {
                curKeyDir= USER_KEY_BUTTON_MAX;
            }
            draw_win_cur_area(app, 364, 231 + i * 80, 160, 70, curKeyDir,
                KEY_DIR_8 + i);
            draw_chr(app, 0, 416, 231 + i * 80 - 8,
                chr_ptn_tbl[app.image_ptn[2 + l]][KEY_DIR_0], 1);
        }
    }
    /// <summary>
    /// If a character was picked, only that pick is cancelled, and the cursor returns to that
    /// character's row and current column. Otherwise the screen is left: image_ptn[1] is refreshed
    /// from the character in slot 0 and the main-menu cursor is restored before kill_menu.
    /// </summary>
    private void menu_narabi_ret(GameLib app) {
        if(app.selCurPos >= 0) {
            app.selPos = app.selCurPos;
            app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
            app.selCurPos = -1;
        }else {
            app.image_ptn[1]= get_ply_ptn(app, app.scr_hensu[269]);
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            if(japan == true) {
                app.menu_title = "菜单  ";
            }else {
                app.menu_title = "菜单  ";
            }
            kill_menu();
        }
    }
    /// <summary>
    /// Opens the five-button system menu and keeps gamPha and bgm_no in bk_gamPha and bk_bgm.
    /// </summary>
    private void menu_sys_init(GameLib app) {
        app.sftKeyChg= 3;
        app.selSys= 0;
        app.selGrp= 0;
        app.bk_gamPha= shared_data.gamPha;
        app.bk_bgm= shared_data.bgm_no;
        app.selOpt= 0;
        app.genCnt= 0;
        // Under these conditions the cursor starts on button 1; menu_sys_draw disables button 0
        // whenever scr_flg[KEY_DIR_3] or scr_hensu[261] is set.
        if(app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0 || app.btl_jump == 1) {
            app.selSys= 1;
        }
        sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
        if(japan == true) {
            app.menu_title= "SYSTEM";
        }else {
            app.menu_title = "系统选项  ";
        }
        add_menu(new Delegate(menu_sys_ctrl), new Delegate(menu_sys_draw), 
            new Delegate(menu_sys_ret));
    }
    /// <summary>
    /// selOpt is 1 when focus is on the shop bar and 0 when it is on the button row. A nonzero
    /// genCnt means the return-to-title dialog is open, with selAsk choosing yes (0) or no (1).
    /// Touch handling sets menu_no to 1 to ask for a confirm.
    /// </summary>
    private void menu_sys_ctrl(GameLib app) {
        int menu_no= 0;

        // While the confirm effect plays, input is ignored. When the effect reports bit 0x80, any
        // btl_shouhi_agp_num from a battle jump is added into kakin_hensu and saved, all menus are
        // closed, and gamPha becomes 5.
        if(app.efe_draw_flg != 0) {
            disp_efe_ctrl(app);
            if((app.efe_draw_flg & 0x80) != 0) {
                app.efe_draw_flg= 0;
                if(app.btl_jump != 0 && app.btl_shouhi_agp_num != 0) {
                    sint_add(app, app.kakin_hensu ,0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app , app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    app.btl_shouhi_agp_num= 0;
                }
                kill_menu_ret_all(app);
                shared_data.gamPha= 5;
            }
            return;
        }
        // Taps are read only when none of the held-key bits in mask 1225 are down.
        if((app.joyCnt & 1225)  == 0) {
            if(app.genCnt == 0) {
                // Tap bits 0x1F000 map to a button index through get_sc_key_idx. In touch mode, a
                // tap on a different button confirms it at once; in key mode it only moves the
                // cursor with a sound. A tap on the already selected button confirms it.
                if((shared_data.joyTrg & 0x1F000L) != 0) {
                    int value;
                    value= get_sc_key_idx(shared_data.joyTrg & 0x1F000L);
                    if(app.selSys != value) {
                        app.selSys= value;
                        sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                        if(touch_mode == 0) {
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }else {
                            menu_no= 1;
                        }
                    }else {
                        menu_no= 1;
                    }
                    // If focus was on the shop bar, a tap on the row brings focus back; in key
                    // mode that tap only moves focus and does not confirm.
                    if(app.selOpt != 0) {
                        app.selOpt= 0;
                        if(menu_no == 1 && touch_mode == 0) {
                            menu_no= 0;
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                    }
                }else if(shared_data.crack_flg == 0 && (shared_data.joyTrg & _KEY_DIR_5) != 0){
                     app.selOpt= 1;
                    if(touch_mode == 0) {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }else {
                        menu_no= 1;
                    }
                }
            }else if((shared_data.joyTrg & 0x3000L)  != 0) {
                int value;
                value= get_sc_key_idx(shared_data.joyTrg & 0x3000L);
                if(app.selAsk != value) {
                    app.selAsk= value;
                    if(touch_mode == 0) {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }else {
                        menu_no= 1;
                    }
                }else {
                    menu_no= 1;
                }
           }
        }
        if(((shared_data.joyTrg & _KEY_DIR_SELECT)  != 0) || menu_no != 0) {
            Delegate del;
            snd_req_sub(app, KEY_DIR_4, 1);
            // Buttons 0 to 3 open save, load, option and history by indexing the delegate array
            // with selSys. Button 4 opens the dialog with yes preselected. Focus on the shop bar
            // opens the shop instead.
            if(app.genCnt == 0) {
                if(app.selOpt == 0) {
                    if(app.selSys < 4) {
                        shared_data.not_flip_cnt= 1;
                        del= new Delegate[]{ new Delegate(menu_save_init), new Delegate(menu_load_init),
                            new Delegate(menu_option_init), new Delegate(menu_rireki_init)}[app.selSys];
                        del.Invoke(app);
                    }else {
                        app.selAsk= 0;
                        app.genCnt= 1;
                    }
                }else {
                    menu_kakin_init(app);
                }
            }else {
                // Yes starts effect 14, whose end is handled at the top of this method; no just
                // closes the dialog.
                if(app.selAsk == 0) {
                    efe_set(app, 14, 10, 0, 0, 0);
                }else {
                    app.genCnt= 0;
                }
            }
        }else if(app.genCnt == 0) {
            if(app.selOpt == 0) {
                // Outside a battle jump, and with the shop available, joyCnt bits 9 move focus to
                // the shop bar; otherwise sel_ctrl moves along the row.
                if(app.btl_jump == 0 && shared_data.crack_flg == 0 && (app.joyCnt & 9) != 0) {
                    app.selOpt= ((app.selOpt + 1) & 1);
                    snd_req_sub(app, KEY_DIR_3, 1);
                }else {
                    menu_no= app.selSys;
                    app.selSys= sel_ctrl(app);
				    // With button 0 disabled, the cursor skips it: coming from 1 it goes to 4, and
				    // coming from 4 it goes to 1. menu_no holds the previous index here.
				    if(app.selSys == 0) {
						if(app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0) {
							if(menu_no == 1) {
								app.selSys= 4;
							}else if(menu_no == 4) {
								app.selSys= 1;
							}
							sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
						}
					}
                }
            }else if((app.joyCnt & 9) != 0) {
                app.selOpt= (app.selOpt + 1) & 1;
                snd_req_sub(app, KEY_DIR_3, 1);
            }
        }else if((app.joyCnt & 192) != 0) {
            app.selAsk= (app.selAsk + 1) & 1;
            snd_req_sub(app, KEY_DIR_3, 1);
        }
    }
    /// <summary>
    /// Draws the buttons 180 pixels apart, then the shop bar, the dialog and the effect, so the
    /// effect ends up on top.
    /// </summary>
    private void menu_sys_draw(GameLib app) {
        int i, curKeyDir, redval, grnval;
        int[] sysText= new int[]{277, 278, 279, 246, 281};
        
        for(i= 0;i < 5; i++) {
            int xpos= KEY_DIR_MENU + i * 180;
            int wd= 160, ht= 100;
            int mouseOverCol= 100;
            // The icade_col_par_get highlight is used only when sys_save[KEY_DIR_19] is set and
            // focus is on the row; while the dialog is open, the selected button gets
            // KEY_DIR_ANA_ALL.
            if(i == app.selSys) {
                if(app.genCnt == 0) {
                    if(shared_data.sys_save[KEY_DIR_19] != 0 && app.selOpt == 0) {
                        mouseOverCol= icade_col_par_get();
                    }
                }else {
                    mouseOverCol= KEY_DIR_ANA_ALL;
                }
            }
            // A touch id of 0 makes a button untappable. This applies to button 0 under the
            // save-block flags, and to every row button while the dialog is open.
            if((i == 0 && (app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0)) || app.genCnt != 0) {
                 curKeyDir= 0;
                 if(i == 0) {
					if(app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0) {
						mouseOverCol= KEY_DIR_ANA_ALL;
					}
				}
            }else {
                curKeyDir= KEY_DIR_0 + i;
            }
            draw_menu_icon_button(app, sysText[i], xpos, wd, ht, curKeyDir, mouseOverCol, 0, 0, 0, 0);
        }
        // The shop bar is yellow when focused; during a battle jump it is grey and gets touch id
        // 0, so it cannot be tapped.
        if(shared_data.crack_flg == 0) {
            redval= KEY_DIR_20;
            grnval= 1;
            __setColor(app, 0xffffff);
            if(app.selOpt != 0 && (shared_data.sys_save[KEY_DIR_19] != 0)) {
                redval= 0x2040;
                __setColor(app, 0xffff00);
                setHutiColor(app, 0);
                grnval= 1 | 4;
            }
            if(app.btl_jump != 0) {
                setHutiColor(app, 0);
                __setColor(app, 0x949494);
                grnval= 1 | 4;
            }
            draw_win_cur_area(app, 238, 340, 484, 80, redval, app.btl_jump == 0 ? KEY_DIR_5 : 0);
            if(japan == true) {
                drawString_sub(app, "特殊屋(AGPショップ)へ", 480, 368, grnval);
            }else {
                drawString_sub(app, "进入特殊商店（AGP商店）               ", 480, 368, grnval);
            }
        }
        if(app.genCnt != 0) {
            window_draw3(app, 80, 160, 800, 240, 8);
            setFont(0, 24);
            __setColor(app, 0xffffff);
            if(japan == true) {
                drawStringCenter("タイトルへ戻りますか？", 480, 188);
            }else {
                drawStringCenter("要返回标题吗？         ", 480, 188);
            }
            for(i= 0;i < 2; i++) {
                int mouseOverCol= 100;
                // Highlighting is held back while the confirm effect plays.
                if(i == app.selAsk && (shared_data.sys_save[KEY_DIR_19] != 0) && app.efe_draw_flg == 0) {
                    mouseOverCol= icade_col_par_get();
                }
                draw_menu_icon_button(app, 198 + i, 280 + i * 300, 260, 100, KEY_DIR_0 + i, mouseOverCol,
                    0, 0, 0, 0);
            }
        }
        if(app.efe_draw_flg != 0) {
            efe_draw(app);
        }
    }
    /// <summary>
    /// An open dialog is just closed. Otherwise the menu is left: outside a battle jump the
    /// main-menu cursor is restored; in a battle jump, btl_jump is cleared and the battle cursor is
    /// rebuilt from selBtlBk.
    /// </summary>
    private void menu_sys_ret(GameLib app) {
        if(app.genCnt != 0) {
            app.genCnt= 0;
            return;
        }
        if(app.btl_jump == 0) {
            app.sftKeyChg2= 0;
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
        }else {
            app.btl_jump= 0;
            app.sftKeyChg= 0;
            app.sftKeyChg2= 6;
            sel_ctrl_init(app, 1, app.selBtlBk, 3);
            app.ply_stat_draw_flg= 1;
            app.sync_time= 80;
            app.ply_stat_draw_flg= 2;
            shared_data.key_spr_not_draw= 1;
            shared_data.sys_window_flg |= KEY_DIR_20;
            menu_bup_sub_img_del(app);
        }
        if(japan == true) {
            app.menu_title= "菜单  ";
        }else {
            app.menu_title= "菜单  ";
        }
        kill_menu();
    }
    /// <summary>
    /// Stores the current selSys in selOptSta so menu_kakin_ret can restore it, refreshes
    /// player_max, and gives the shop cursor 4 items, or 3 when crack_flg is set.
    /// </summary>
    private void menu_kakin_init(GameLib app) {
        app.selOptSta= app.selSys;
        app.selGrp= 0;
        app.selSys= 0;
        app.itemIdx= 0;
        app.itemIdxSta= 0;
        app.sftKeyChg= 4;
        app.sftKeyChg2= 0;
        app.player_max= (sbyte) player_num_get(app);
        if(shared_data.crack_flg == 0) {
            sel_ctrl_init(app, 0, 0, 4);
        }else {
            sel_ctrl_init(app, 0, 0, 3);
        }
        app.kakin_shop_flg= 1;
        app.cptDrw |= 0x4000000;
        add_menu(new Delegate(menu_kakin_ctrl), new Delegate(menu_kakin_draw), 
            new Delegate(menu_kakin_ret));
    }
    private void menu_kakin_ctrl(GameLib app) {
        kakin_chk_ctrl(app);
    }
    /// <summary>
    /// Only sets bit 0x4000000 of cptDrw each frame; nothing is drawn here.
    /// </summary>
    private void menu_kakin_draw(GameLib app) {
        app.cptDrw |= 0x4000000;
    }
    /// <summary>
    /// Runs kakin_chk_ctrl and closes the shop only once kakin_shop_flg reads 99; focus then
    /// returns to the shop bar with the saved button index.
    /// </summary>
    private void menu_kakin_ret(GameLib app) {
        kakin_chk_ctrl(app);
        if(app.kakin_shop_flg == 99) {
            app.selOpt= 1;
            app.kakin_shop_flg= 0;
            app.selSys= app.selOptSta;
            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            kill_menu();
        }
    }



    // sub


	public int fix_div(int x, int y) 
	{
		return (int)(x * _KEY_DIR_0 / y);
	}

	public int fix_mul(int x, int y) 
	{
		// The multiply is done in 64 bits, so the product may exceed the int range before it is
		// divided by BFIXED.
		return (int)((long) x * (long) y / BFIXED);
	}


	/// <summary>
	/// Integer arctangent with fixONE = 4096 as 1.0. Inputs beyond ±1 are replaced by their
	/// reciprocal, and rev keeps the sign for atan(x) = ±quarter turn − atan(1/x).
	/// </summary>
	public int _atan(int x) {
		int i, rev, gen;
		int mtPi= 12867;
		long fixONE= 4096;
	
		if(x > fixONE) {
			rev= 1;
            x= fix_div((int)fixONE, x);
        } else if(x < -fixONE) {
			rev= -1;
            x= fix_div((int)fixONE, x);
		}else {
			rev= 0;
		}
		gen= 0;
		// Evaluates atan x = x / (1 + x²/(3 + 4x²/(5 + 9x²/7))) from the inside out, with step i
		// setting gen = i²x² / (2i + 1 + gen). For x = 1, gen goes 9/7 ≈ 1.286, then 4/6.286 ≈
		// 0.636, then 1/3.636 ≈ 0.275, giving 1/1.275 ≈ 0.784 against π/4 ≈ 0.785.
		for(i= 3;i >= 1; i--) {
			int p1= fix_mul(i << 12, i << 12);
            p1= fix_mul(p1, x);
            p1= fix_mul(p1, x);
            int p2= fix_mul((int) (fixONE * 2), i<< 12) + (int) fixONE +gen;
			gen= fix_div(p1, p2);
		}
		// fix_div(mtPi, 8192) serves as the quarter turn that the reduced result is subtracted
		// from.
		if(rev > 0) {
			return fix_div(mtPi, 8192) - fix_div(x, (int) (fixONE + gen));
		}else if(rev < 0) {
			return -fix_div(mtPi, 8192) - fix_div(x, (int) (fixONE + gen));
		}else {
            return fix_div(x, (int) (fixONE + gen));
        }
	}
	
	/// <summary>
	/// Returns the angle of (x, y) in the range -mtPi to mtPi. The axes are handled directly, and a
	/// zero vector gives 0.
	/// </summary>
	public int _atan2(int y , int x) {
	    int ans= 0;
	    int mtPi= 12867;
	    if(x == 0 && y ==0) {
	        ans= 0;
        }else if(x == 0) {
            if(y > 0) {
                ans= mtPi/2;
            }else {
               ans= - mtPi/2; 
            }
         }else if(y == 0 && x < 0) {
            ans= mtPi;
         }else {
            // _atan alone covers only the right half-plane, so for x < 0 the result is shifted by
            // mtPi. For y < 0 the slope's sign is flipped before the call and the result's sign
            // after it.
            int val= fix_div(y ,x);
            if(y > 0 && x > 0) {
                ans= _atan(val);
            }else if(y > 0 && x < 0) {
                ans= _atan(val) + mtPi;
            }else if(y < 0 && x < 0) {
                ans= -(_atan(-val) + mtPi);
            }else {
               ans= -_atan(-val);
            }
         }
         return ans;
	}

	public int search_deg4096(int x1, int y1, int x2, int y2) 
    {
		int ret;
		int PI= 100;
		int hai= search_fixpi * PI / 128 / 16;
		int ang;
		
		// Both deltas are scaled by 10, which leaves their ratio unchanged.
		ang= _atan2((y2 - y1) * 10 , (x2 -x1 ) *10);
		
		// Negative angles wrap by adding search_fixpi * 2, which this code treats as a full turn
		// in _atan2's units.
		if(ang < 0) {
			ang= search_fixpi * 2 + ang;
		}
		// hai is search_fixpi * 100 / 2048, so ret is about ang * 2048 / search_fixpi, rounded; a
		// half turn (ang = search_fixpi) gives about 2048.
		ret= (ang * PI + hai / 2) / hai;
		
		// Rounding near a full turn can reach 4096, which is clamped to 4095.
		if(ret >= 4096) {
			ret= 4096 - 1;
		}
		return ret;
	}
	
	/// <summary>
	/// The squares are summed in int before the cast to long.
	/// </summary>
	public int get_distance(int x1, int y1, int x2, int y2) {
		return get_sqrt((long) ((x1 - x2) * (x1 -x2) + (y1 - y2) * (y1 -y2)));
	}
	
	/// <summary>
	/// Integer square root by Newton steps using n = r - 1, stopping once the estimate no longer
	/// falls. For 10: 10 → 5 → 3 → 3, returning 3. For 16: 16 → 8 → 4 → 3 → 4, returning 4. Inputs
	/// 0 and 1 skip the loop and come back unchanged.
	/// </summary>
	public int get_sqrt(long r) {
		long n= r - 1;
		if( n > 0) {
			long p, i;
			do {
				long _r= r;
				p= _r;
				i= (n / r + r) / 2;
				r= i;
			}while(p > i);
		}
		return (int) r;
	}

    private void btl_chr_work_init() {
		for(int i= 0;i < 12; i++) {
			shared_data.btl_chr_pos[i]= 0;
			shared_data.btl_chr_down_x[i]= 0;
			shared_data.btl_chr_down_y[i]= 0;
			shared_data.btl_chr_top_y[i]= 0;
			shared_data.btl_chr_cen_x[i]= 0;
			shared_data.btl_chr_cen_y[i]= 0;
			shared_data.btl_chr_move_x[i]= 0;
			shared_data.btl_chr_move_y[i]= 0;
			btl_chr_move_x2[i]= 0;
			btl_chr_move_y2[i]= 0;
		}
	}
	
	private void i3d_flush() {
	}
	
	/// <summary>
	/// Player slots (idx below btl_ply_max) whose btl_chr_pos is 1 shift right by 43 pixels (320 -
	/// 277); every other case returns x unchanged.
	/// </summary>
	private int pos_x_get(int idx, int x) {
        if(idx < shared_data.btl_ply_max && shared_data.btl_chr_pos[idx] == 1) {
            x += 320 - 277;
        }
	    return x;
	}
	
	private int pos_y_get(int idx, int y) {
	    return y;
	}
	
	/// <summary>
	/// Stores the camera target offset and speed; a speed of 0 is stored as 1, so the kept speed is
	/// never zero.
	/// </summary>
	private void camera_ofs_set(int ofs_x, int spd) {
        shared_data.btl_scr_ofs_x_sub= ofs_x;
        shared_data.btl_scr_ofs_spd= spd;
        if(shared_data.btl_scr_ofs_spd == 0) {
            shared_data.btl_scr_ofs_spd= 1;
        }
	}

    /// <summary>
    /// Resets effect drawing state: scale 100, zero alpha, flip and rotation, and -1 for
    /// now_buff_no, keep_img_no and efe_pri.
    /// </summary>
    private void efe_hen_init(int bmp_st, int cut_st) {
	    pmx= pmy= 1;
        ply_rol_len= ply_mov_len= ply_rol_bun= mov_samx= mov_samy  = 0;
        shared_data.wait_ofs= 0;
        non_draw_flg= false;
        now_buff_no= -1;
        tenmetu_draw_flg= 0;
        oku_flg= now_sstd= 0;
        img_alpha_level= 0;
        img_hanten_mode= 0;
        img_kaiten_ang= 0;
        img_scale_level= 100;
        keep_efe_idx= 0;
        keep_img_no= -1;
        roll_bun_data_flg= false;
        shared_data.efe_pri= -1;
    }
}
