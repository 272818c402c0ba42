/*
 * Runs the save and load slot menus and draws their shared title-menu frame. Each menu has an init
 * method that backs up the selection state into the bk_* fields. The init then either registers
 * its ctrl, draw and ret methods through add_menu or, on the title path, sets gamPha directly. The
 * ctrl methods step app.sys_menu_pha through slot list, confirm and result phases, and the
 * matching draw method renders whichever phase is current. title_menu_back must run before a
 * frame's menu content and title_menu_back_end after it, because the clip the first pushes while
 * menu_act_time is nonzero is popped by the second. menu_bup_draw composes a portrait from a base
 * pattern plus up to two face parts.
 */
using System;
using UnityEngine;

public partial class gameSystem{
    /// <summary>
    /// Indexed by the same chr as menu_bup_draw; columns 0 and 1 place the first face part, and
    /// columns 2 and 3 place the second.
    /// </summary>
    static short[][] face_pos_tbl = { new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4], new short[4] };	// by portrait character: eye x, y and mouth x, y offsets

    /// <summary>
    /// Draws portrait chr (0..6, the size of both local tables) at x, y with the given alpha: the
    /// base pattern first, then up to two face patterns numbered relative to it, so the face parts
    /// are drawn over the body.
    /// </summary>
    void menu_bup_draw(GameLib app, int x, int y, int chr, int alpha)
    {
        // Base pattern number for each chr; face pattern numbers are derived from it.
        int[] dst_offset_tbl = new int[] {
            0x230, 0x24e, 0x296, 0x2b4, 0x2d2, 0x2f0, 0x32a
        };
        // Per chr, column 0 selects the first face part and column 1 the second; 0 means no part,
        // and a value v picks the block starting (v-1)*3 patterns into that part's range.
        int[,] face_chr_tbl = new int[,] {
            { 2, 2 },
            { 0, 1 },
            { 0, 0 },
            { 0, 0 },
            { 2, 2 },
            { 0, 2 },
            { 0, 0 }
        };
        // -1 means the part is not drawn; the checks before each part's drawing test for it.
        int zzz1_chr = -1;
        int zzz2_chr = -1;
        int dy;
        int zzz1_idx;
        int num_idx;
        // When all_img holds -1 for the base pattern's index, nothing is drawn, neither the body
        // nor any face part.
        if (shared_data.all_img[app.all_idx[dst_offset_tbl[chr]]] == -1)
        {
            return;
        }
        draw_ptn_sub2(app, dst_offset_tbl[chr], x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        if (face_chr_tbl[chr, 0] != 0)
        {
            // Example for chr 0: 0x230 + 4 + (2-1)*3 = 0x237.
            zzz1_chr = dst_offset_tbl[chr] + 4 + (face_chr_tbl[chr, 0] - 1) * 3;
        }
        if (face_chr_tbl[chr, 1] != 0)
        {
            // Example for chr 1: 0x24e + 0x12 + 0*3 = 0x260.
            zzz2_chr = dst_offset_tbl[chr] + 0x12 + (face_chr_tbl[chr, 1] - 1) * 3;
        }
        if (zzz1_chr >= 0)
        {
            // Numbers in 0x250..0x25d are not drawn as one pattern; they map to three pieces drawn
            // side by side from a separate pattern block.
            if (zzz1_chr >= 0x250 && zzz1_chr <= 0x25d)
            {
                if (zzz1_chr >= 0x252)
                {
                    // Groups of three from 0x252: dy is the position inside the group, and each
                    // group owns 9 consecutive patterns (3 pieces of 3); e.g. 0x255 gives dy 0 and
                    // num_idx 0x272+9 = 0x27b, drawing 0x27b, 0x27e and 0x281.
                    dy = (zzz1_chr - 0x252) % 3;
                    zzz1_idx = 3;
                    num_idx = 0x272 + (zzz1_chr - 0x252) / 3 * 9;
                }
                else
                {
                    // 0x250 and 0x251 share a block of six at 0x26c with stride 2, so 0x251 draws
                    // 0x26d, 0x26f and 0x271.
                    dy = zzz1_chr - 0x250;
                    zzz1_idx = 2;
                    num_idx = 0x26c;
                }
                // The three pieces sit at +0, +0x2f and +92 pixels to the right of the eye offset.
                draw_ptn_sub2(app, num_idx + dy, x + face_pos_tbl[chr][0], y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, num_idx + zzz1_idx + dy, x + face_pos_tbl[chr][0] + 0x2f, y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, num_idx + zzz1_idx * 2 + dy, x + face_pos_tbl[chr][0] + 92, y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
            else if (zzz1_chr >= 0x2f2 && zzz1_chr <= 0x2ff)
            {
                if (zzz1_chr >= 0x2f4)
                {
                    // The second range splits into two pieces per group, with 6 patterns per
                    // group; e.g. 0x2f7 gives dy 0 and num_idx 0x312+6 = 0x318, drawing 0x318 and
                    // 0x31b.
                    dy = (zzz1_chr - 0x2f4) % 3;
                    zzz1_idx = 3;
                    num_idx = 0x312 + (zzz1_chr - 0x2f4) / 3 * 6;
                }
                else
                {
                    // 0x2f2 and 0x2f3 use the block at 0x30e with stride 2, so 0x2f3 draws 0x30f
                    // and 0x311.
                    dy = zzz1_chr - 0x2f2;
                    zzz1_idx = 2;
                    num_idx = 0x30e;
                }
                draw_ptn_sub2(app, num_idx + dy, x + face_pos_tbl[chr][0], y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                // The second piece is 0x18 pixels right of the first.
                draw_ptn_sub2(app, num_idx + zzz1_idx + dy, x + face_pos_tbl[chr][0] + 0x18, y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                // Any other face number is itself the pattern to draw.
                draw_ptn_sub2(app, zzz1_chr, x + face_pos_tbl[chr][0], y + face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
        if (zzz2_chr >= 0)
        {
            // The second part is positioned with columns 2 and 3 of face_pos_tbl.
            draw_ptn_sub2(app, zzz2_chr, x + face_pos_tbl[chr][2], y + face_pos_tbl[chr][3], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Advances the open/close slide one step per call and prepares the background. A negative
    /// menu_act_time counts up to 0 while the menu opens, and a positive one counts down to 0 while
    /// it closes.
    /// </summary>
    void title_menu_back(GameLib app)
    {
        if (app.menu_act_time < 0)
        {
            app.menu_act_time++;
            // On the frame the opening slide reaches 0 on the title path, sftKeyChg becomes 3.
            if (app.title_jump != 0 && app.menu_act_time == 0)
            {
                app.sftKeyChg = 3;
            }
        }
        else if (app.menu_act_time > 0)
        {
            app.menu_act_time--;
        }
        // The counter has already been stepped, so the clip uses this frame's value. Its top is
        // 0xd + 0x77*|t| + 0x1c, e.g. t=-4 gives 13+476+28 = 517 with height 640-517 = 123, and
        // t=-1 gives top 160.
        if (app.menu_act_time < 0)
        {
            this.setClipPush();
            this.setClip(-screen_ofx, 0xd + 0x77 * app.menu_act_time * -1 + 0x1c, screen_width, 0x280 - (0xd + 0x77 * app.menu_act_time * -1 + 0x1c));
        }
        else if (app.menu_act_time > 0)
        {
            // Closing mirrors opening with 5-t: t=5 gives top 41, and t=1 gives top 517. The push
            // here is matched by the pop in title_menu_back_end under the same nonzero test.
            this.setClipPush();
            this.setClip(-screen_ofx, 0xd + 0x77 * (5 - app.menu_act_time) + 0x1c, screen_width, 0x280 - (0xd + 0x77 * (5 - app.menu_act_time) + 0x1c));
        }
        // The gradient is skipped only when the menu is at rest with title_menu_end_flg set.
        if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
        {
            this.fillRectGradationRGB(-screen_ofx, 0x28, screen_width, 600, 0x7f, 0, 70, 70, 0);
        }
    }

    /// <summary>
    /// Finishes the title-menu frame: pops the clip, draws the header bar at the slide offset, the
    /// title text and the hints, then leaves font size 0x18 set.
    /// </summary>
    void title_menu_back_end(GameLib app)
    {
        int num_d;
        num_d = 0x2d;
        // The pop relies on menu_act_time being unchanged since title_menu_back ran this frame.
        if (app.menu_act_time != 0)
        {
            this.setClipPop();
        }
        int num = 0;
        if (app.menu_act_time < 0)
        {
            // num is the same vertical slide offset the clip used, so the bar moves with the
            // clipped content.
            num = 0x77 * app.menu_act_time * -1;
            // The scale percent for the edge fill is (width/3 + 0.009)*100 truncated; with
            // screen_ofx 0 it is (22/3 + 0.009)*100 = 734.
            this.draw_ptn_sub(app, 0xe2, -screen_ofx, 0xd + num, (int)(((((float)(0x16 + screen_ofx)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn_sub(app, 0xe3, 0x3aa, 0xd + num, (int)(((((float)(screen_width - 0x3aa)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn(app, 0xe1, 0x16, 0xd + num);
            this.draw_ptn(app, 0x92, 0x17e, 0xd + num);
            // num_d shifts the title and hint text down by the slide offset; its base is 0x2d.
            num_d += num;
        }
        else if (app.menu_act_time > 0)
        {
            num = 0x77 * (5 - app.menu_act_time);
            this.draw_ptn_sub(app, 0xe2, -screen_ofx, 0xd + num, (int)(((((float)(0x16 + screen_ofx)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn_sub(app, 0xe3, 0x3aa, 0xd + num, (int)(((((float)(screen_width - 0x3aa)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn(app, 0xe1, 0x16, 0xd + num);
            this.draw_ptn(app, 0x92, 0x17e, 0xd + num);
            num_d += num;
        }
        else if (app.title_menu_end_flg == 0)
        {
            // At rest with the menu still open, the bar is drawn unshifted.
            this.draw_ptn_sub(app, 0xe2, -screen_ofx, 0xd, (int)(((((float)(0x16 + screen_ofx)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn_sub(app, 0xe3, 0x3aa, 0xd, (int)(((((float)(screen_width - 0x3aa)) / 3f) + 0.009) * 100.0), 100, 0);
            this.draw_ptn(app, 0xe1, 0x16, 0xd);
            this.draw_ptn(app, 0x92, 0x17e, 0xd);
        }
        this.setFont(0, 0x24);
        this.__setColor(app, 0xffffff);
        if ((app.menu_act_time != 0) || (app.title_menu_end_flg == 0))
        {
            this.drawStringCenter(app.menu_title, 480, num_d);
            this.setFont(0, 0x18);
            // No hint icon or page counter is drawn while gamPha is 0x19.
            if (this.shared_data.gamPha != 0x19)
            {
                // The swipe hint text appears only while sys_save[0x1d] is 0; menu_load_ctrl
                // accepts the flick to close under the same condition.
                if (this.shared_data.sys_save[0x1d] == 0)
                {
                    this.setFont(0, 0x12);
                    this.draw_ptn(app, 0xc2, 0x2fc + this.disp_size_ofs, num_d + 0x18 - 0x14);
                    if (japan != false)
                    {
                        this._drawString("を下にフリックで", 0x32f + this.disp_size_ofs, num_d + 2);
                        this._drawString("メニューを閉じます", 0x32f + this.disp_size_ofs, num_d + 0x16);
                    }
                    else
                    {
                        this._drawString("划动打开菜单。            ", 0x32f + this.disp_size_ofs, num_d + 2);
                    }
                    this.setFont(0, 0x18);
                }
                this.draw_ptn_sub2(app, 0xc2, 0x1c4, num_d - 0x1d, 100, 80, 0, 100, this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
                if (this.shared_data.gamPha == 0x13)
                {
                    // Page counter out of 2 with 6 options per page; e.g. selOptSta 7 shows "2/2".
                    this.drawStringCenter(string.Empty + ((app.selOptSta / 6) + 1) + "/" + 2, 0x294, num_d + 5);
                }
            }
        }
        this.setFont(0, 0x18);
    }

    /// <summary>
    /// Opens the save slot list in phase 0x19. It backs up the selection state, sets the cursor
    /// from sys_save[4] and rebuilds slot summaries with save_item_make.
    /// </summary>
    void menu_save_init(GameLib app)
    {
        app.sftKeyChg = 3;
        // These backups are restored by menu_save_ret or by the title-path exit in menu_save_ctrl.
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = this.shared_data.sys_save[4];
        app.menu_idx_start = 0;
        this.save_item_make(app);
        // Outside the title path the three handlers are pushed as a menu; on the title path gamPha
        // 0x19 drives the same methods.
        if (app.title_jump == 0)
        {
            this.add_menu(new Delegate(this.menu_save_ctrl), new Delegate(this.menu_save_draw), new Delegate(this.menu_save_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            this.shared_data.gamPha = 0x19;
        }
        // Both special save modes force sftKeyChg 9, overriding the values set above.
        if (app.clr_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        if (app.taiken_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        app.genCnt = 0;
        app.genFlg = 0;
        app.selGrp = 1;
        if (japan != false)
        {
            app.menu_title = "SAVE";
        }
        else
        {
            app.menu_title = "保存  ";
        }
        app.sys_menu_pha = 0x19;
    }

    /// <summary>
    /// Per-frame input for the save menu. Phase 0x19 is the slot list, with genCnt != 0 meaning the
    /// return-to-title dialog is open. Phase 0x1a confirms the chosen slot, phase 0x1c reports a
    /// failed write, and any other phase (0x1b) reports success.
    /// </summary>
    void menu_save_ctrl(GameLib app)
    {
        long num2;
        int num3 = 0;
        int num4 = 0;
        // Shop states 2 and 3 set bit 0x4000000 of cptDrw each frame; menu_save_ret does the same.
        if ((app.kakin_shop_flg == 2) || (app.kakin_shop_flg == 3))
        {
            app.cptDrw |= 0x4000000;
        }
        // Input is ignored while the slide animation runs or after closing has begun.
        if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))
        {
            if (app.sys_menu_pha == 0x19)
            {
                // The slot list only takes input while no dialog is open; otherwise menu_sel is
                // -1, so no slot can be chosen.
                if ((app.genCnt == 0) && ((app.selGrp != 0) || (app.title_jump != 0)))
                {
                    app.menu_sel = this.menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 0x5f, 0, -1, app.cur_col, -1, 0x40, 3);
                }
                else
                {
                    app.menu_sel = -1;
                }
                if (((app.selGrp != 0) || (app.title_jump != 0)) || (((app.clr_save_flg != 0) || (app.taiken_save_flg != 0)) || (app.genCnt != 0)))
                {
                    // A choice made on a frame whose trigger has bits 0x300 is not taken as a
                    // selection.
                    if ((app.menu_sel != -1) && (((this.shared_data.joyTrg & 0x300L) == 0L) && (app.genCnt == 0)))
                    {
                        app.selAsk = 0;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        app.sys_menu_pha = 0x1a;
                        app.sftKeyChg = 3;
                        app.sftKeyChg2 = 0;
                    }
                    else if (app.genCnt != 0)
                    {
                        if (((app.joyCnt & 0x4c9L) == 0L) && ((this.shared_data.joyTrg & 0x30000L) != 0L))
                        {
                            // Bits 0x30000 are turned into a button index 0 or 1 by subtracting 4.
                            // Choosing an unselected button moves the highlight, and choosing the
                            // highlighted one, or any button in touch mode, sets num3 so it
                            // confirms below.
                            int num5 = this.get_sc_key_idx(this.shared_data.joyTrg & 0x30000L) - 4;
                            if (app.genFlg != num5)
                            {
                                app.genFlg = (sbyte)num5;
                                if (this.touch_mode == 0)
                                {
                                    this.snd_req_sub(app, 15, 1);
                                }
                                else
                                {
                                    num3 = 1;
                                }
                            }
                            else
                            {
                                num3 = 1;
                            }
                        }
                        if (((this.shared_data.joyTrg & 0x500L) != 0L) || (num3 != 0))
                        {
                            if (((this.shared_data.joyTrg & 0x400L) != 0L) || (num3 != 0))
                            {
                                this.snd_req_sub(app, 0x10, 1);
                                // Confirming button 0 while genCnt is 1 leaves the menu by setting
                                // gamPha 5. Every other confirm or cancel lowers genCnt, clamped
                                // at 0.
                                if ((app.genCnt == 1) && (app.genFlg == 0))
                                {
                                    this.shared_data.gamPha = 5;
                                }
                                else
                                {
                                    if (app.clr_save_flg == 0)
                                    {
                                        app.sftKeyChg = 3;
                                    }
                                    else
                                    {
                                        app.sftKeyChg = 9;
                                        app.sftKeyChg2 = 0;
                                    }
                                    if (app.taiken_save_flg != 0)
                                    {
                                        app.sftKeyChg = 9;
                                        app.sftKeyChg2 = 0;
                                    }
                                    app.genCnt--;
                                    if (app.genCnt < 0)
                                    {
                                        app.genCnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                this.snd_req_sub(app, 15, 1);
                                if (app.clr_save_flg == 0)
                                {
                                    app.sftKeyChg = 3;
                                }
                                else
                                {
                                    app.sftKeyChg = 9;
                                    app.sftKeyChg2 = 0;
                                }
                                if (app.taiken_save_flg != 0)
                                {
                                    app.sftKeyChg = 9;
                                    app.sftKeyChg2 = 0;
                                }
                                app.genCnt--;
                                if (app.genCnt < 0)
                                {
                                    app.genCnt = 0;
                                }
                            }
                        }
                        else if (((app.joyCnt & 0xc0L) != 0L) && (app.genCnt <= 2))
                        {
                            app.genFlg = (sbyte) ((app.genFlg + 1) & 1);
                            this.snd_req_sub(app, 15, 1);
                        }
                        // Returning here skips the title-exit check at the end. That check needs
                        // genCnt 0, so the press that just closed the dialog cannot also reopen it
                        // or leave.
                        if (app.genCnt != 1)
                        {
                            return;
                        }
                    }
                }
            }
            else if (app.sys_menu_pha == 0x1a)
            {
                // The game time is read before the confirm is handled and passed to both game_save
                // calls.
                num2 = this.now_get_game_time(app);
                if ((this.shared_data.joyTrg & 0x30000L) != 0L)
                {
                    int num6 = this.get_sc_key_idx(this.shared_data.joyTrg & 0x30000L) - 4;
                    if (app.selAsk != num6)
                    {
                        app.selAsk = num6;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        if (this.touch_mode == 0)
                        {
                            this.snd_req_sub(app, 15, 1);
                        }
                        else
                        {
                            num3 = 1;
                        }
                    }
                    else
                    {
                        num3 = 1;
                    }
                }
                else
                {
                    app.selAsk = this.sel_ctrl(app);
                }
                // Bit 0x100 cancels back to the slot list. num4 keeps the title-exit check at the
                // end from acting on the same press.
                if ((this.shared_data.joyTrg & 0x100L) != 0L)
                {
                    this.snd_req_sub(app, 15, 1);
                    app.sys_menu_pha = 0x19;
                    num4 = 1;
                    if (app.clr_save_flg != 0)
                    {
                        app.sftKeyChg = 9;
                    }
                    app.sftKeyChg2 = 0;
                }
                else if (((this.shared_data.joyTrg & 0x400L) != 0L) || (num3 != 0))
                {
                    app.sys_menu_pha = 0x19;
                    num4 = 1;
                    this.snd_req_sub(app, 0x10, 1);
                    if ((app.clr_save_flg != 0) || (app.taiken_save_flg != 0))
                    {
                        app.sftKeyChg = 9;
                    }
                    // Button 0 writes the save; button 1 only returns to the list.
                    if (app.selAsk == 0)
                    {
                        // On the purchase or review path (not from the shop), scr_hensu 0x114 and
                        // 0x115 are zeroed and scr_hensu 7 is 1, as a save from the menu has it, for
                        // the write; all three are restored from keep_msg_game afterwards.
                        if (((app.kakin_jump_flg != 0) || (app.review_flg != 0)) && (app.kakin_shop_flg == 0))
                        {
                            app.scr_hensu[7] = 1;
                            app.scr_hensu[0x114] = 0;
                            app.scr_hensu[0x115] = 0;
                        }
                        // startGameTime is reset just before the write.
                        app.startGameTime = this.currentTimeMillis();
                        // Only the result of writing the chosen slot decides the outcome: a
                        // positive result shows the success phase 0x1b, anything else shows the
                        // failure phase 0x1c. A second write to slot 3 follows, and its result is
                        // not checked.
                        int num7 = this.game_save(app, num2, app.menu_sel);
                        this.game_save(app, num2, 3);
                        app.sftKeyChg = 0;
                        // The slot summaries are rebuilt so the list shows the new data.
                        this.save_item_make(app);
                        if (num7 > 0)
                        {
                            app.sys_menu_pha = 0x1b;
                        }
                        else
                        {
                            app.sys_menu_pha = 0x1c;
                        }
                        // The three scr_hensu values are restored only on the non-shop path, where
                        // they were overwritten above; with a shop state, kakin_shop_flg becomes 3
                        // instead.
                        if ((app.kakin_jump_flg != 0) || (app.review_flg != 0))
                        {
                            if (app.kakin_shop_flg == 0)
                            {
                                app.scr_hensu[0x114] = app.keep_msg_game[0];
                                app.scr_hensu[0x115] = app.keep_msg_game[1];
                                app.scr_hensu[7] = app.keep_msg_game[2];
                            }
                            else
                            {
                                app.kakin_shop_flg = 3;
                            }
                        }
                    }
                }
            }
            else if (app.sys_menu_pha == 0x1c)
            {
                // Bits 0x1400 dismiss the failure message and return to the list; a purchase or
                // review path that came from the shop then marks kakin_shop_flg 2.
                if ((this.shared_data.joyTrg & 0x1400L) != 0L)
                {
                    this.snd_req_sub(app, 0x10, 1);
                    if (app.clr_save_flg == 0)
                    {
                        app.sftKeyChg = 3;
                    }
                    else
                    {
                        app.sftKeyChg = 9;
                    }
                    if (app.taiken_save_flg != 0)
                    {
                        app.sftKeyChg = 9;
                    }
                    app.genCnt = 0;
                    app.sftKeyChg2 = 0;
                    app.sys_menu_pha = 0x19;
                    if (((app.kakin_jump_flg != 0) || (app.review_flg != 0)) && (app.kakin_shop_flg != 0))
                    {
                        app.kakin_shop_flg = 2;
                    }
                }
            }
            else if ((this.shared_data.joyTrg & 0x1400L) != 0L)
            {
                this.snd_req_sub(app, 0x10, 1);
                if (app.clr_save_flg == 0)
                {
                    app.sftKeyChg = 3;
                }
                else
                {
                    app.sftKeyChg = 9;
                }
                if (app.taiken_save_flg != 0)
                {
                    app.sftKeyChg = 9;
                }
                app.genCnt = 0;
                app.sftKeyChg2 = 0;
                app.sys_menu_pha = 0x19;
                if ((app.kakin_jump_flg != 0) || (app.review_flg != 0))
                {
                    // sys_menu_pha was just set to 0x19, so menu_save_ret takes its closing
                    // branch: it restores the selection and removes the menu.
                    this.menu_save_ret(app);
                    if (app.review_flg == 0)
                    {
                        // Purchase jumps other than 3 request kakin_req_flg = kakin_jump_flg + 5,
                        // so jump 1 requests 6.
                        if (app.kakin_jump_flg != 3)
                        {
                            this.kakin_req_flg = app.kakin_jump_flg + 5;
                            this.back_draw_cnt = 3;
                        }
                    }
                    app.selSys = 0;
                    app.selGrp = 0;
                    app.kakin_jump_flg = 0;
                    if (app.kakin_shop_flg == 0)
                    {
                        this.shared_data.mnuFlg = 0;
                        // Clears bit 0x20 of cptDrw.
                        app.cptDrw &= -33;
                        app.scr_hensu[7] = 0;
                    }
                    else
                    {
                        app.kakin_shop_flg = 1;
                    }
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    // The review path opens an external URL, clears review_flg, persists
                    // kakin_hensu, and moves scr_hensu[0x115] value 9 to the pair 1/0.
                    if (app.review_flg != 0)
                    {
                        Application.OpenURL("market://details?id=com.example.rpg");
                        app.review_flg = 0;
                        this.back_draw_cnt = 3;
                        this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        if (app.scr_hensu[0x115] == 9)
                        {
                            app.scr_hensu[0x114] = 1;
                            app.scr_hensu[0x115] = 0;
                        }
                        // Clears bit 0x4000000, the bit set at the top of this method for shop
                        // states 2 and 3.
                        app.cptDrw &= -67108865;
                    }
                    // The system selector is rebuilt with 4 entries, or 3 when crack_flg is set.
                    if (this.shared_data.crack_flg == 0)
                    {
                        this.sel_ctrl_init(app, 0, app.selGrp, 4);
                    }
                    else
                    {
                        this.sel_ctrl_init(app, 0, app.selGrp, 3);
                    }
                }
            }
        }
        // Title-path exit from the save list: needs the menu at rest, no dialog, no press already
        // used this frame, and bit 0x100.
        if (((app.title_jump != 0) && (app.menu_act_time == 0)) && ((num4 == 0) && (app.sys_menu_pha == 0x19)) && ((app.genCnt == 0) && ((this.shared_data.joyTrg & 0x100L) != 0L)))
        {
            this.snd_req_sub(app, 15, 1);
            // A normal save restores the backed-up selection, gamPha and BGM and leaves the title
            // path. Clear and trial saves instead open the return-to-title dialog with button 1
            // highlighted.
            if ((app.clr_save_flg == 0) && (app.taiken_save_flg == 0))
            {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                this.shared_data.gamPha = app.bk_gamPha;
                this.bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 20;
                    app.sync_time = 0x37;
                    // Clears bits 0x30 of mnuFlg.
                    this.shared_data.mnuFlg &= -49;
                    app.map_rewrite_flg = 1;
                    app.scr_hensu[7] = 0;
                }
                this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                app.title_jump = 0;
            }
            else
            {
                app.genCnt = 1;
                app.genFlg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
            }
        }
    }

    /// <summary>
    /// Draws the save menu: slot details for the cursor slot and the three slot rows, then the
    /// dialog that matches sys_menu_pha.
    /// </summary>
    void menu_save_draw(GameLib app)
    {
        this.snd_on_off_chk(app);
        int num = 0x16;
        int num2 = 0x1c4;
        this.draw_ptn_sub(app, 0xe5, (-screen_ofx + num) - 0x16, num2, (int)(((((float)(0x16 + screen_ofx)) / 3f) + 0.009) * 100.0), 100, 0);
        this.draw_ptn_sub(app, 230, num + 0x394, num2, (int)(((((float)(screen_width - 0x3aa)) / 3f) + 0.009) * 100.0), 100, 0);
        this.draw_ptn(app, 0xe4, num, num2);
        // Gold and play time are shown only when the cursor slot's entry 0 is nonzero.
        if (app.sav_tmp_dat[app.menu_csr][0] != 0)
        {
            this.setFont(0, 0x24);
            this.__setColor(app, 0xffffff);
            if (japan != false)
            {
                this._drawString("GOLD", (num + 660) - 0x16, num2 + 0x1ce - 0x1c4 - 5);
            }
            else
            {
                this._drawString("金币  ", (num + 660) - 0x16, num2 + 0x1ce - 0x1c4 - 5);
            }
            // Gold is rebuilt from two 16-bit halves, entry 7 high and entry 6 low; e.g. 1 and
            // 0x86A0 give 0x186A0, which is 100000.
            this.draw_kazu_str(app, ((app.sav_tmp_dat[app.menu_csr][7] & 0xffff) << 0x10) | (app.sav_tmp_dat[app.menu_csr][6] & 0xffff), 1, (num + 0x270) - 0x16, num2 + 0x1ce - 0x1c4 - 5);
            // Entries 2, 3 and 4 are formatted as hours:minutes:seconds, with hours padded to 3
            // characters; e.g. 12, 5, 9 gives " 12:05:09".
            string str = string.Format("{0, 3}:{1, 2:d2}:{2, 2:d2}", new object[] { app.sav_tmp_dat[app.menu_csr][2], app.sav_tmp_dat[app.menu_csr][3], app.sav_tmp_dat[app.menu_csr][4] });
            this._drawString(str, ((num + 380) - 0x90) - 0x16, num2 + 0x1ce - 0x1c4 - 5);
            this.setFont(0, 0x18);
        }
        for (int i = 0; i < 3; i++)
        {
            // The rows are drawn at y 110, 230 and 350.
            this.save_item_draw(app, i, 0x28, 0x6e + (0x78 * i), app.menu_csr);
        }
        if (app.sys_menu_pha == 0x19)
        {
            // Only genCnt 1 draws the return-to-title dialog.
            if ((app.genCnt != 0) && (app.genCnt == 1))
            {
                this.window_draw3(app, 80, 160, 800, 240, 8);
                this.__setColor(app, 0xffffff);
                if (japan != false)
                {
                    this._drawStringWidthCenter("タイトルに戻りますか？", 480, 0xbc + app.fonty);
                }
                else
                {
                    this._drawStringWidthCenter("要返回标题吗？         ", 480, 0xbc + app.fonty);
                }
                for (int j = 0; j < 2; j++)
                {
                    int num5 = 100;
                    // The highlighted button is tinted only when sys_save[0x1f] is nonzero.
                    if ((j == app.genFlg) && (this.shared_data.sys_save[0x1f] != 0))
                    {
                        num5 = this.icade_col_par_get();
                    }
                    // Buttons 0 and 1 are drawn at x 280 and 580.
                    this.draw_menu_icon_button(app, 0xc6 + j, 280 + (j * 300), 260, 100, 0x10 + j, num5, 0, 0, 0, 0);
                }
            }
        }
        else if (app.sys_menu_pha == 0x1a)
        {
            string str2;
            this.window_draw3(app, 80, 160, 800, 240, 8);
            this.__setColor(app, 0xffffff);
            // An empty slot gets a plain prompt, and a filled one gets a second line asking to
            // overwrite.
            if (app.sav_tmp_dat[app.menu_csr][0] == 0)
            {
                if (japan != false)
                {
                    str2 = string.Format("DATA.{0}へSAVEしますか？", app.menu_sel + 1);
                }
                else
                {
                    str2 = string.Format("要在 {0} 号存档保存吗？   ", app.menu_sel + 1);
                }
            }
            else if (japan != false)
            {
                str2 = string.Format("DATA.{0}にはデータがあります。", app.menu_sel + 1);
                this._drawStringWidthCenter("上書きSAVEしますか？", 480, 0xda + app.fonty);
            }
            else
            {
                str2 = string.Format(" {0} 号存档已存在数据。                          ", app.menu_sel + 1);
                this._drawStringWidthCenter("要覆盖吗？    ", 480, 0xda + app.fonty);
            }
            this._drawStringWidthCenter(str2, 480, 0xbc + app.fonty);
            for (int k = 0; k < 2; k++)
            {
                int num7 = 100;
                if ((k == app.selAsk) && (this.shared_data.sys_save[0x1f] != 0))
                {
                    num7 = this.icade_col_par_get();
                }
                this.draw_menu_icon_button(app, 0xc6 + k, 280 + (k * 300), 260, 100, 0x10 + k, num7, 0, 0, 0, 0);
            }
        }
        else if (app.sys_menu_pha == 0x1c)
        {
            string str3;
            this.window_draw3(app, 80, 160, 800, 240, 8);
            this.__setColor(app, 0xffffff);
            if (japan != false)
            {
                str3 = string.Format("Data.{0}にSAVEできませんでした｡", app.menu_sel + 1);
            }
            else
            {
                str3 = string.Format("无法保存在 {0} 号存档。             ", app.menu_sel + 1);
            }
            this._drawStringWidthCenter(str3, 480, 0xfd + app.fonty);
            if (japan != false)
            {
                this._drawStringWidthCenter("空き容量や設定等をご確認ください。", 480, 0x11b + app.fonty);
            }
            else
            {
                this._drawStringWidthCenter("请检查设置和可用内存。                                ", 480, 0x11b + app.fonty);
            }
            // The icon bobs vertically over 0..4 pixels, changing every 4 ticks of sysTim.
            this.draw_ptn(app, 0xc4, 790, 0x148 + ((app.sysTim / 4) % 5));
            // Requests key input over the whole screen, so any tap can dismiss the message.
            this.sys_key_req(0xc, -screen_ofx, 0, screen_width, 640, 1, 2);
        }
        else
        {
            string str4;
            this.window_draw3(app, 80, 160, 800, 240, 8);
            this.__setColor(app, 0xffffff);
            if (japan != false)
            {
                str4 = string.Format("Data.{0}にSAVEしました｡", app.menu_sel + 1);
            }
            else
            {
                str4 = string.Format("已保存到 {0} 号存档。     ", app.menu_sel + 1);
            }
            this._drawStringWidthCenter(str4, 480, 0x10c + app.fonty);
            this.draw_ptn(app, 0xc4, 790, 0x148 + ((app.sysTim / 4) % 5));
            this.sys_key_req(0xc, -screen_ofx, 0, screen_width, 640, 1, 2);
        }
    }

    /// <summary>
    /// Back handler for the save menu. From the list it restores the selection and removes the
    /// menu. From the confirm phase it only returns to the list, and other phases are left as they
    /// are.
    /// </summary>
    void menu_save_ret(GameLib app)
    {
        if ((app.kakin_shop_flg == 2) || (app.kakin_shop_flg == 3))
        {
            app.cptDrw |= 0x4000000;
        }
        if (app.sys_menu_pha == 0x19)
        {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            app.sub_cock_draw_cancel_flg = 0;
            // The menu title returns to the system text unless scut_save_flg is set.
            if (app.scut_save_flg == 0)
            {
                if (japan != false)
                {
                    app.menu_title = "SYSTEM";
                }
                else
                {
                    app.menu_title = "系统选项  ";
                }
            }
            // Leaving after a shop-origin save resets the shop state to 1 and restores selSys,
            // selGrp and selAsk from selEqu, selUse and selSubMnu.
            if (app.kakin_shop_flg == 2)
            {
                app.kakin_shop_flg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.kakin_jump_flg == 3)
                {
                    app.sftKeyChg = 0;
                }
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                app.map_rewrite_flg = 1;
                app.selSys = app.selEqu;
                app.selGrp = app.selUse;
                app.selAsk = app.selSubMnu;
                if (this.shared_data.crack_flg == 0)
                {
                    this.sel_ctrl_init(app, 0, app.selGrp, 4);
                }
                else
                {
                    this.sel_ctrl_init(app, 0, app.selGrp, 3);
                }
            }
            this.kill_menu();
        }
        else if (app.sys_menu_pha == 0x1a)
        {
            app.sys_menu_pha = 0x19;
            if (app.clr_save_flg != 0)
            {
                app.sftKeyChg = 9;
            }
            app.sftKeyChg2 = 0;
        }
    }

    /// <summary>
    /// Opens the load slot list in phase 0x15, mirroring menu_save_init. The title path instead
    /// sets gamPha 0x15 and starts the opening slide from -5.
    /// </summary>
    void menu_load_init(GameLib app)
    {
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = this.shared_data.sys_save[4];
        app.menu_idx_start = 0;
        this.save_item_make(app);
        app.sftKeyChg = 3;
        app.genFlg = 0;
        app.selGrp = 1;
        if (app.title_jump == 0)
        {
            this.add_menu(new Delegate(this.menu_load_ctrl), new Delegate(this.menu_load_draw), new Delegate(this.menu_load_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            this.shared_data.gamPha = 0x15;
            // title_menu_back counts this up to 0 over five frames.
            app.menu_act_time = -5;
            this.menu_bup_img_set(app);
        }
        if (japan != false)
        {
            app.menu_title = "LOAD";
        }
        else
        {
            app.menu_title = "读取  ";
        }
        app.sys_menu_pha = 0x15;
    }

    /// <summary>
    /// Per-frame input for the load menu. Phase 0x15 is the slot list and 0x16 the confirm dialog.
    /// Choosing yes loads the slot, and the title path also handles the slide-out close.
    /// </summary>
    void menu_load_ctrl(GameLib app)
    {
        int num3 = 0;
        int num4 = 0;
        if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))
        {
            if (app.sys_menu_pha == 0x15)
            {
                if ((app.genCnt == 0) && ((app.selGrp != 0) || (app.title_jump != 0)))
                {
                    app.menu_sel = this.menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 0x5f, 0, -1, app.cur_col, -1, 0x40, 3);
                }
                else
                {
                    app.menu_sel = -1;
                }
                // Empty slots, where entry 0 is 0, cannot be chosen, so no confirm dialog opens
                // for them.
                if (((app.selGrp != 0) || (app.title_jump != 0)) && (((app.menu_sel != -1) && ((this.shared_data.joyTrg & 0x300L) == 0L)) && (app.sav_tmp_dat[app.menu_sel][0] != 0)))
                {
                    app.selAsk = 0;
                    this.sel_ctrl_init(app, 1, app.selAsk, 2);
                    app.sys_menu_pha = 0x16;
                    app.sftKeyChg2 = 0;
                }
            }
            else if (app.sys_menu_pha == 0x16)
            {
                if ((this.shared_data.joyTrg & 0x30000L) != 0L)
                {
                    int num5 = this.get_sc_key_idx(this.shared_data.joyTrg & 0x30000L) - 4;
                    if (app.selAsk != num5)
                    {
                        app.selAsk = num5;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        if (this.touch_mode == 0)
                        {
                            this.snd_req_sub(app, 15, 1);
                        }
                        else
                        {
                            num3 = 1;
                        }
                    }
                    else
                    {
                        num3 = 1;
                    }
                }
                else
                {
                    app.selAsk = this.sel_ctrl(app);
                }
                if ((this.shared_data.joyTrg & 0x100L) != 0L)
                {
                    this.snd_req_sub(app, 15, 1);
                    app.sys_menu_pha = 0x15;
                    num4 = 1;
                    app.sftKeyChg2 = 0;
                }
                else if (((this.shared_data.joyTrg & 0x400L) != 0L) || (num3 != 0))
                {
                    this.snd_req_sub(app, 0x10, 1);
                    num4 = 1;
                    // Button 1 returns to the list; button 0 loads.
                    if (app.selAsk == 1)
                    {
                        app.sys_menu_pha = 0x15;
                        app.sftKeyChg2 = 0;
                    }
                    else
                    {
                        // Sound is stopped and image sets 1 to 3 are released before game_load
                        // replaces the game state.
                        app.sync_time = 0x37;
                        this.snd_stop(app, 0);
                        this.image_delete(app, 1);
                        this.image_delete(app, 2);
                        this.image_delete(app, 3);
                        // With btl_jump set, btl_shouhi_agp_num is added back to kakin_hensu[0]
                        // and persisted before loading, then cleared.
                        if ((app.btl_jump != 0) && (app.btl_shouhi_agp_num != 0))
                        {
                            this.sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                            this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                            app.btl_shouhi_agp_num = 0;
                        }
                        this.game_load(app, app.menu_sel);
                        this.shared_data.not_flip_cnt = 1;
                        // Outside the title path every open menu is removed after loading.
                        if (app.title_jump == 0)
                        {
                            this.kill_menu_all();
                        }
                    }
                }
            }
        }
        if ((app.title_jump != 0) && (app.menu_act_time == 0))
        {
            // title_menu_end_flg with menu_act_time 0 means the closing slide has finished: the
            // backed-up state is restored and both title flags are cleared.
            if (app.title_menu_end_flg != 0)
            {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                this.shared_data.gamPha = app.bk_gamPha;
                this.bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                app.map_rewrite_flg = 1;
                app.title_jump = 0;
                app.title_menu_end_flg = 0;
            }
            else if (((num4 == 0) && (app.sys_menu_pha == 0x15)) && ((app.genCnt == 0) && (((this.shared_data.joyTrg & 0x100L) != 0L) || ((this.shared_data.sys_save[0x1d] == 0) && (this.flick_chk(50, -screen_ofx, 0, screen_width, 180, -screen_ofx, 0, screen_width, 100) == 3)))))
            {
                this.snd_req_sub(app, 15, 1);
                app.menu_act_time = 5;
                app.title_menu_end_flg = 1;
                app.sftKeyChg = 0;
            }
        }
    }
}
