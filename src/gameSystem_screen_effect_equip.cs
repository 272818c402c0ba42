/*
 * Runs full-screen transition effects, charges the self-damage of some battle skills, picks events
 * whose conditions hold, changes equipment and moves list cursors. efe_set stores an effect's
 * kind, length and parameters on app. Each frame, efe_draw renders that kind from how many frames
 * have passed, and disp_efe_ctrl counts the frames down. At the end, disp_efe_ctrl raises script
 * flag 59, chains wait phases through efe_wait_set (which centres a closing or opening box on a
 * character), and can switch the game phase. The cursor wrappers pack an index pair into an array
 * so that item_csr_move_sub can update both values, then copy them back.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Indexed [chk_num][entry][word]. Word 0 of an entry is its event number, and a negative value
	/// ends the list. Any further words are conditions read by chk_event.
	/// </summary>
	short[][][] eve_field_map_tbl;
	/// <summary>
	/// item_soubi compares the looked-up value against 4 and 0x100 to choose which extra script
	/// variables a slot change updates.
	/// </summary>
	short[] item_type_tbl = { 1, 2, 4, 256 };	// kind bits of item_dat_tbl[i][0] by equipment type: weapon, armour, accessory, the fourth slot
	short[] soubi_type_tbl = { 0, 1, 2, 3 };	// equipment type by slot (soubi_idx_tbl)
    /// <summary>
    /// Clears only bits 0x6000 of btl_chr_flg and bit 0x4000 of btl_chr_flg2 for battle character
    /// idx; every other bit is left as it was.
    /// </summary>
    void ref_ere_del(GameLib app, int idx)
    {
        app.btl_chr_flg[idx] &= ~0x6000;
        app.btl_chr_flg2[idx] &= ~0x4000;
    }

    /// <summary>
    /// Charges damage to the acting character btl_act_que_tbl[0]. Nothing runs while dam_ref_flg is
    /// true, and both paths set it, so the charge happens once until something resets the flag.
    /// </summary>
    void ref_dam_set(GameLib app,int idx)
    {
        if( app.dam_ref_flg != true ) {
            // Column 8 values 172, 193 and 203 select the skill self-cost path. The flag is set
            // for these skills even when the cost column is zero.
            if( skill_data_tbl[app.skillIdxSta][8] == 172
                || skill_data_tbl[app.skillIdxSta][8] == 193
                || skill_data_tbl[app.skillIdxSta][8] == 203 ) {
                if( skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 0 ) {
                    int a = skill_data_tbl[app.skillIdxSta][KEY_DIR_1];

                    // bcombo_num_idx picks where the cost lands. At 0 or 1 it hits battle HP with
                    // a drawn number and a drain call. At 2 or 3 it is taken straight from script
                    // variable 394 + scr_hensu[273] or 394 + scr_hensu[274], with nothing drawn.
                    if( app.bcombo_num_idx <= 1 ) {
                        // The cost is capped at the current battle HP. With HP 30 and a cost of
                        // 50, 29 < 50, so a becomes 30.
                        if( app.btl_chr_hp_write[shared_data.btl_act_que_tbl[0]] - 1 < a ) {
                            a = app.btl_chr_hp_write[shared_data.btl_act_que_tbl[0]];
                        }
                        dam_draw_req(app,shared_data.btl_act_que_tbl[0], a * -1, 8, 14, 5);
                        drain_dam_set(app,4, 0);
                    } else if( app.bcombo_num_idx == 2 ) {
                        // Here the cap is the value minus 1, so the result never drops below 1.
                        // With 30 and a cost of 50, a becomes 29 and the value ends at 1.
                        if( app.scr_hensu[394 + app.scr_hensu[273]] - 1 < a ) {
                            a = app.scr_hensu[394 + app.scr_hensu[273]] - 1;
                        }
                        app.scr_hensu[394 + app.scr_hensu[273]] -= (short)a;
                    } else if( app.bcombo_num_idx == 3 ) {
                        if( app.scr_hensu[394 + app.scr_hensu[274]] - 1 < a ) {
                            a = app.scr_hensu[394 + app.scr_hensu[274]] - 1;
                        }
                        app.scr_hensu[394 + app.scr_hensu[274]] -= (short)a;
                    }
                }
                app.dam_ref_flg = true;
            }
            // The stored amount is negated going into damage_counter_stop and negated again on the
            // way out, so ref_dam_pt keeps its own sign. It is zeroed after drawing so the same
            // amount is never applied twice.
            if( app.ref_dam_pt != 0 ) {
                app.ref_dam_pt = damage_counter_stop(app,app.ref_dam_pt*-1, 0) * -1;
                dam_draw_req(app, shared_data.btl_act_que_tbl[0], app.ref_dam_pt, 8, 14, 3);
                app.dam_ref_flg = true;
                app.ref_dam_pt = 0;
            }
        }
    }

	/// <summary>
	/// efe_pos_set fills three ints, which are divided by 100 into floats; an offset of 250 becomes
	/// 2.5f.
	/// </summary>
	Vector3 tag_pos_vec_get(GameLib app,int idx){
		int[] ofs=new int[3];
		efe_pos_set(app,idx,0,ofs);
		
		return new Vector3(ofs[0]/100f,ofs[1]/100f,ofs[2]/100f);	//ofs配列はposの設定に使われる・・・。
	}

    /// <summary>
    /// Starts a screen effect. Every kind shares the timing fields, and some kinds precompute
    /// per-row or per-frame values here for efe_draw to read.
    /// </summary>
    void efe_set(GameLib app,int flg, int time, int spd, int bg, int key_wait)
    {
        // Duration is doubled, so time 4 gives 8 ticks of disp_efe_ctrl; the flash kinds halve
        // efe_draw_time again when testing their period.
        time *= 2;
        if( flg == KEY_DIR_0 || flg == 0xb ) {
            // For the box kinds, 9999 means the default centre: x 480 and y 320, half of the 960
            // by 640 area drawn in efe_draw.
            if( spd == 9999 ) {
                spd = 480;
            }
            if( bg == 9999 ) {
                bg = 320;
            }
        }
        app.efe_draw_flg = flg;
        app.efe_draw_st_time = app.efe_draw_time = time;
        app.efe_draw_spd = spd;
        app.efe_draw_next_bg = bg;
        // bg 9 reads the next background from scr_hensu[1090] instead of taking the literal value.
        if( bg == 9 ) {
            app.efe_draw_next_bg = app.scr_hensu[1090];
        }
        app.efe_draw_key_wait = key_wait;
        // Each row gets a random negative start x and a speed scaled by KEY_DIR_20. efe_draw adds
        // elapsed * speed / KEY_DIR_20, so every row reaches about x = 1048 when elapsed equals
        // time. Short truncation can leave it a little short.
        if( flg == 5 || flg == 4 ) {
            int a = 0;
            for( ; a < KEY_DIR_20; a++ ) {
                app.efe_draw_slide_x[a] = (short)(-(KEY_DIR_28 + srnd(app) % KEY_DIR_18 * 5));
                app.efe_draw_slide_spd[a] = (short)(((1048 - app.efe_draw_slide_x[a])*KEY_DIR_20) / time);
            }
        } else if( flg == KEY_DIR_8 || flg == KEY_DIR_7 ) {
            int a = 0;
            for( ; a < KEY_DIR_4; a++ ) {
                app.efe_draw_slide_x[a] = (short)(-(8*a));
                app.efe_draw_slide_spd[a] = (short)(1440 / time);
            }
            a = KEY_DIR_4;
            for( ; a < KEY_DIR_20; a++ ) {
                app.efe_draw_slide_x[a] = (short)(-128 + (8*(a-KEY_DIR_4)));
                app.efe_draw_slide_spd[a] = (short)(1440 / time);
            }
        } else if( flg == KEY_DIR_0 || flg == 0xb ) {
            // These kinds draw only from efe_para_fix, so spd and next_bg are zeroed once their
            // values are folded in.
            app.efe_draw_spd = app.efe_draw_next_bg = 0;
            // Guards the divisions below; a time of 0 stays 0 after doubling and becomes 1 here.
            if( time <= 0 ) {
                time = 1;
            }
            app.efe_para_fix[0] = (bg << KEY_DIR_0) / time;
            app.efe_para_fix[1] = ((640 - bg) << KEY_DIR_0) / time;
            app.efe_para_fix[2] = (spd << KEY_DIR_0) / time;
            // With a nonzero screen_ofx, the right bar spans screen_width less the offset instead
            // of the fixed 960.
            if( screen_ofx != 0 ) {
                app.efe_para_fix[3] = ((screen_width-(spd+screen_ofx)) << KEY_DIR_0) / time;
            } else {
                app.efe_para_fix[3] = ((960 - spd) << KEY_DIR_0) / time;
            }
        } else if( flg == KEY_DIR_9 ) {
            // Zoom target is in percent and stored as a per-frame step scaled by 65536. From zoom
            // 1.0 to 150 over 10 frames: (1.5 - 1.0) * 65536 / 10 = 3276.
            app.efe_draw_next_bg = (int)(((spd/100F)-layer_zoom[1]) * 65536F / time);
        }
    }

    /// <summary>
    /// Draws the current frame of the active effect from efe_draw_flg. Progress is either elapsed
    /// (st_time - time) or remaining (time). g is the left edge (-screen_ofx) and u the width, 960
    /// by default. Once disp_efe_ctrl ORs in 0x80, no case matches and nothing is drawn.
    /// </summary>
    void efe_draw(GameLib app)
    {
        int a, b, f, g, h, i;
        int r = 640;
        g = 0;
        h = 0;
        i = 166;
        int u = 960;
        if( screen_ofx != 0 ) {
            g = -screen_ofx;
            u = screen_width;
        }

        if( shared_data.gamPha == KEY_DIR_22 ) {
            str_canvas_flush();
        }

        switch( app.efe_draw_flg ) {
            // Flash: fills with col_tbl[next_bg] only while (time/2) % (spd*2) < 2. With spd 3,
            // two of every six half-steps are lit, which is 4 frames on and 8 off.
            case 10:
            case 1: {
                    i = 640;
                    if( (((app.efe_draw_time/2) % (app.efe_draw_spd*2)) < 2) ) {
                        __setColor(app,col_tbl[app.efe_draw_next_bg]);
                        _fillRect(g, h, u, i);
                    }
                    app.map_rewrite_flg = 1;
                }
                break;
            // KEY_DIR_0 strips, each right-aligned in a KEY_DIR_8-wide cell, narrow by
            // efe_draw_spd per elapsed frame and stop at 0. Height is 640 unless efe_draw_next_bg
            // is set.
            case 2: {
                    __setColor(app, 0);
                    f = ((u / KEY_DIR_0) - (app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd)-2;
                    if( f < 0 ) f = 0;
                    if( app.efe_draw_next_bg != 0 ) r = app.efe_draw_next_bg;
                    a = 0;
                    for( ; a < KEY_DIR_0; a++ ) {
                        _fillRect(g + ((a*KEY_DIR_8) + KEY_DIR_8-f), h, f, r);
                    }
                    app.map_rewrite_flg = 1;
                }
                break;
            // The reverse of the previous kind: strips start 2 wide at each cell's left edge and
            // widen by efe_draw_spd per frame, capped at u / KEY_DIR_0.
            case 3: {
                    __setColor(app, 0);
                    f = ( ((app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd)+2);
                    if( f > (u / KEY_DIR_0) ) f = (u / KEY_DIR_0);
                    if( app.efe_draw_next_bg != 0 ) r = app.efe_draw_next_bg;
                    a = 0;
                    for( ; a < KEY_DIR_0; a++ ) {
                        _fillRect(g + (a * KEY_DIR_8), h, f, r);
                    }
                    app.map_rewrite_flg = 1;
                }
                break;
            // For each row, seven stacked rectangles of widths 8 up to KEY_DIR_20 and back form a
            // pointed leading edge at b, followed by a solid bar.
            case 5: {
                    a = 0;
                    for( ; a < KEY_DIR_20; a++ ) {
                        __setColor(app, 0);
                        b = app.efe_draw_slide_x[a] + 8 + (((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])/KEY_DIR_20);
                        _fillRect(g + b, a * KEY_DIR_8, 8, 2);
                        _fillRect(g + b, (a * KEY_DIR_8) + 2, KEY_DIR_4, 3);
                        _fillRect(g + b, (a * KEY_DIR_8) + 5, KEY_DIR_12, 3);
                        _fillRect(g + b, (a * KEY_DIR_8) + 8, KEY_DIR_20, 4);
                        _fillRect(g + b, (a * KEY_DIR_8) + KEY_DIR_0, KEY_DIR_12, 3);
                        _fillRect(g + b, (a * KEY_DIR_8) + KEY_DIR_3, KEY_DIR_4, 3);
                        _fillRect(g + b, (a * KEY_DIR_8) + KEY_DIR_6, 8, 2);
                        _fillRect(app.efe_draw_slide_x[a], (g + (a * KEY_DIR_8)), 8 + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])/KEY_DIR_20, KEY_DIR_8);
                    }
                }
                break;
            // Each 8-pixel row draws a point behind b, widest at its middle line, and fills from b
            // to the right edge. As b moves right, the screen is uncovered; a negative width is
            // clamped to 0.
            case 4: {
                    a = 0;
                    for( ; a < KEY_DIR_20; a++ ) {
                        __setColor(app, 0);
                        b = app.efe_draw_slide_x[a] + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])/KEY_DIR_20;
                        _fillRect(g + b - 8, a*8, 8, 1);
                        _fillRect(g + b - KEY_DIR_4, (a*8) + 1, KEY_DIR_4, 1);
                        _fillRect(g + b - KEY_DIR_12, (a*8) + 2, KEY_DIR_12, 1);
                        _fillRect(g + b - KEY_DIR_20, (a*8) + 3, KEY_DIR_20, 1);
                        _fillRect(g + b - KEY_DIR_12, (a*8) + 4, KEY_DIR_12, 1);
                        _fillRect(g + b - KEY_DIR_4, (a*8) + 5, KEY_DIR_4, 1);
                        _fillRect(g + b - 8, (a*8) + 6, 8, 1);
                        _fillRect(g + b, a * 8, (u-b)>=0?u-b:0, 8);
                    }
                }
                break;
            case 6:
                __setColor(app, 0);
                a = 0;
                for( ; a < KEY_DIR_4; a++ ) {
                    if( (1+app.efe_draw_st_time-app.efe_draw_time) <= a ) {
                        break;
                    }
                    f = 1 + ( ((1+app.efe_draw_st_time-app.efe_draw_time) - a-1)*2);
                    if( f > KEY_DIR_8 ) {
                        f = KEY_DIR_8;
                    }
                    h = 1 + ((1+app.efe_draw_st_time-app.efe_draw_time) - 1);
                    if(h > 14) {
                        h = 14;
                    }
                    _fillRect(g, 14 + (a*KEY_DIR_8) - h, u, f);
                    _fillRect(g, (634 - a*KEY_DIR_8) - h, u, f);
                }
                break;
            case 8: {
                    __setColor(app, 0);
                    // The border thickness shrinks with remaining time, starting from 7864320 /
                    // 65536 = 120. With st_time 8 and time 4: 983040 * 4 / 65536 = 60.
                    f = ((app.efe_draw_time * (7864320 / app.efe_draw_st_time)) / 65536);
                    a = 0;
                    for( ; a < 2; a++ ) {
                        _fillRect(g, 0, u, f);
                        _fillRect(g, 640 - f, u, f);
                    }
                    a = 0;
                    for( ; a < 2; a++ ) {
                        _fillRect(g, f, f, 640 - f * 2);
                        _fillRect(g + u - f, f, f, 640 - f * 2);
                    }
                    app.map_rewrite_flg = 1;
                }
                break;
            case 9: {
                    __setColor(app, 0);
                    // Same border, but it grows with elapsed time from 0 toward 120.
                    f = (((app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time)) / 65536);
                    a = 0;
                    for( ; a < 2; a++ ) {
                        _fillRect(g, 0, u, f);
                        _fillRect(g, 640 - f, u, f);
                    }
                    a = 0;
                    for( ; a < 2; a++ ) {
                        _fillRect(g, f, f, 640 - f * 2);
                        _fillRect(g + u - f, f, f, 640 - f * 2);
                    }
                    app.map_rewrite_flg = 1;
                }
                break;
            case 11:
                case 12:
                {
                    __setColor(app, 0);
                    // b counts elapsed frames when the flag equals KEY_DIR_0 and remaining frames
                    // otherwise. The +1 keeps the first frame from drawing empty bars.
                    b = (app.efe_draw_flg == KEY_DIR_0) ? app.efe_draw_st_time - app.efe_draw_time : app.efe_draw_time;
                    b++;
                    h = (int)((app.efe_para_fix[1] * b) / 4096F);
                    f = (int)((app.efe_para_fix[3] * b) / 4096F);
                    _fillRect(g, 0, u, (int)((app.efe_para_fix[0] * b) / 4096F));
                    _fillRect(g, 640 - h, u, h);
                    _fillRect(g, 0, (int)((app.efe_para_fix[2] * b) / 4096F), 640);
                    _fillRect(g + (u - f), 0, f, 640);
                }
                break;
            // Black overlay. Kind 13 lowers alpha with remaining time; kind 14 raises it with
            // elapsed time, capped at 255. Integer steps leave the peak short: st_time 8 gives 255
            // / 8 = 31, so 31 * 8 = 248.
            case 13:
                case 14:
                {
                    if( app.efe_draw_flg == 0xd ) {
                        a = (255 / app.efe_draw_st_time) * app.efe_draw_time;
                    } else {
                        b = app.efe_draw_st_time - app.efe_draw_time;
                        a = (255 / app.efe_draw_st_time) * b;
                        if( a > 0xff ) a = 0xff;
                    }
                    // alpha_mode is set only around this fill and restored to 0 before i3d_flush,
                    // so later drawing is unaffected.
                    shared_data.alpha_mode = 2;
                    if( app.efe_draw_next_bg != 0 ) r = app.efe_draw_next_bg;
                    fillRectRGB(g,0,u,r, 0 | ((a & 0xff) << 0x18), 0, 1);
                    shared_data.alpha_mode = 0;
                    i3d_flush(app);
                }
                break;
            // Same fade with white (RGB 0xffffff) under alpha_mode 1 instead of 2.
            case 15:
                case 16:
                {
                    if( app.efe_draw_flg == 0xf ) {
                        a = (255 / app.efe_draw_st_time) * app.efe_draw_time;
                    } else {
                        b = app.efe_draw_st_time - app.efe_draw_time;
                        a = (255 / app.efe_draw_st_time) * b;
                        if( a > 0xff ) {
                            a = 0xff;
                        }
                    }
                    shared_data.alpha_mode = 1;
                    if( app.efe_draw_next_bg != 0 ) {
                        r = app.efe_draw_next_bg;
                    }
                    fillRectRGB(g,0,u,r, 0x00ffffff | ((a & 0xff) << 0x18), 0, 1);
                    shared_data.alpha_mode = 0;
                    i3d_flush(app);
                }
                break;
            case 17:
                case 18:
                {
                    // The angle term steps from 0 toward 180 across the effect and scales
                    // efe_draw_spd through sin_get into the alpha byte. Kind 17 uses next_bg's low
                    // three bytes as the colour; kind 18 uses white.
                    a = ((180 / app.efe_draw_st_time) * (app.efe_draw_st_time-app.efe_draw_time));
                    a = (app.efe_draw_spd * sin_get(a)) / 65536;
                    int v;
                    if( app.efe_draw_flg == 0x11 ) {
                        shared_data.alpha_mode = 2;
                        v = (((app.efe_draw_next_bg & 0xff) & 0xff) | ((((app.efe_draw_next_bg >> 8) & 0xff) & 0xff) << 8) | ((((app.efe_draw_next_bg >> 0x10) & 0xff) & 0xff) << 0x10)) | ((a & 0xff) << 0x18);
                    } else {
                        shared_data.alpha_mode = 1;
                        v = 0x00ffffff | ((a & 0xff) << 0x18);
                    }
                    fillRectRGB(g,0,u,640, v, 0, 1);
                    shared_data.alpha_mode = 0;
                    i3d_flush(app);
                }
                break;
            // Even rows grow from their left start and odd rows grow mirrored from the right edge
            // g + u, each (elapsed + 1) * slide_spd wide. Extra widths of +8, +4 and 0 on the
            // sub-bars notch the ends, in opposite orders for rows before and after KEY_DIR_4.
            case 20:
                __setColor(app, 0);
                a = 0;
                for( ; a < KEY_DIR_20; a += 2 ) {
                    if( a < KEY_DIR_4 ) {
                        _fillRect(app.efe_draw_slide_x[a], g + (a * KEY_DIR_8), ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 8, 7);
                        _fillRect(app.efe_draw_slide_x[a], g + (a * KEY_DIR_8) + 7, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 4, 7);
                        _fillRect(app.efe_draw_slide_x[a],g + (a * KEY_DIR_8) + 0xe, (((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])),6);
                    } else {
                        _fillRect(app.efe_draw_slide_x[a], g + (a * KEY_DIR_8), ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), 6);
                        _fillRect(app.efe_draw_slide_x[a], g + (a * KEY_DIR_8) + 6, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 4, 7);
                        _fillRect(app.efe_draw_slide_x[a], g + (a * KEY_DIR_8) + KEY_DIR_1, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 8, 7);
                    }
                }
                a = 1;
                for( ; a < KEY_DIR_20; a += 2 ) {
                    if( a < KEY_DIR_4 ) {
                        _fillRect((g + u) + ((app.efe_draw_slide_x[a] * -1) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 8, a * KEY_DIR_8, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 8, 7);
                        _fillRect((g + u) + ((app.efe_draw_slide_x[a] * -1) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 4, (a * KEY_DIR_8) + 7, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 4, 7);
                        _fillRect(((g + u) + (app.efe_draw_slide_x[a] * -1)) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), (a * KEY_DIR_8) + 0xe, (((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])),6);
                    } else {
                        _fillRect(((g + u) + (app.efe_draw_slide_x[a] * -1)) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), a * KEY_DIR_8, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), 6);
                        _fillRect((g + u) + ((app.efe_draw_slide_x[a] * -1) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 4, (a * KEY_DIR_8) + 6, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 4, 7);
                        _fillRect((g + u) + ((app.efe_draw_slide_x[a] * -1) - ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 8, (a * KEY_DIR_8) + KEY_DIR_1, ((1 + app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]) + 8, 7);
                    }
                }
                break;
            // The opposite of the previous kind: bar lengths shrink as elapsed grows, so rows
            // slide off to uncover the screen.
            case 19:
                __setColor(app, 0);
                a = 0;
                for( ; a < KEY_DIR_20; a += 2 ) {
                    if( a < KEY_DIR_4 ) {
                        _fillRect((g + app.efe_draw_slide_x[a]), a * KEY_DIR_8, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))) + 8, 7);
                        _fillRect((g + app.efe_draw_slide_x[a]), (a * KEY_DIR_8) + 7, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))) + 4, 7);
                        _fillRect((g + app.efe_draw_slide_x[a]), (a * KEY_DIR_8) + 0xe, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))), 6);
                    } else {
                        _fillRect((g + app.efe_draw_slide_x[a]), a * KEY_DIR_8, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))), 6);
                        _fillRect((g + app.efe_draw_slide_x[a]), (a * KEY_DIR_8) + 6, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))) + 4, 7);
                        _fillRect((g + app.efe_draw_slide_x[a]), (a * KEY_DIR_8) + KEY_DIR_1, (((u + KEY_ALL_WORK_IDX) - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]))) + 8, 7);
                    }
                }
                a = 1;
                for( ; a < KEY_DIR_20; a += 2 ) {
                    if( a < KEY_DIR_4 ) {
                        _fillRect(((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), a * KEY_DIR_8, 0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), 7);
                        _fillRect((((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) + 4, (a * KEY_DIR_8) + 7, (0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 4, 7);
                        _fillRect((((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) + 8, (a * KEY_DIR_8) + 0xe, (0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 8, 6);
                    } else {
                        _fillRect((((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) + 8, a * KEY_DIR_8, (0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 8, 6);
                        _fillRect((((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) + 4, (a * KEY_DIR_8) + 6, (0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])) - 4, 7);
                        _fillRect(((g - KEY_ALL_WORK_IDX) + (app.efe_draw_slide_x[a] * -1)) + ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a]), (a * KEY_DIR_8) + KEY_DIR_1, (0x438 - ((app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[a])), 7);
                    }
                }
                break;
            case 21: {
                    // Adds the step computed in efe_set each frame; disp_efe_ctrl sets the exact
                    // target at the end.
                    layer_zoom[1] += app.efe_draw_next_bg/65536F;
                }
                break;
            case 22: {
                    // a counts half-steps of elapsed time. Values 0 to 2 flash white on even a,
                    // values 3 to 10 show eight cells of sheet KEY_DIR_27 laid out two across by
                    // 128-pixel rows, and later values fill black. For example, a = 6 becomes cell
                    // 3: column 1, y 128.
                    a = (app.efe_draw_st_time - app.efe_draw_time)/2;
                    if( a < 3 ) {
                        if( (a%2) == 0 ) {
                            __setColor(app, 0xffffff);
                            _fillRect(0,0,960,640);
                        }
                    } else if( a < 11 ) {
                        a-=3;
                        // The horizontal scale (u + 2) / 256 stretches the cell across the screen
                        // width.
                        SprReqSubF(shared_data.all_img[KEY_DIR_27],g,0,(a%2)*SYS_KEY_BUTTON_ON,(a/2)*128,SYS_KEY_BUTTON_ON,128,0,0,(u+2)/256F,5.015625F,0,-1,0,100,100);
                    } else {
                        __setColor(app,0);
                        _fillRect(0,0,960,640);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Advances the effect by one frame and returns true on the frame its time reaches 0. Start
    /// kinds 2, 4, 8, 0xb, 0xd, 0xf and 0x13 clear scr_flg[59] on their first tick. The kinds
    /// listed at the end set it again.
    /// </summary>
    bool disp_efe_ctrl(GameLib app){
	  	bool is_efe_end = false;
            if(app.efe_draw_time == app.efe_draw_st_time) {
                if(app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8
                    || app.efe_draw_flg == 0xb || app.efe_draw_flg == 0xd || app.efe_draw_flg == 0xf
                    || app.efe_draw_flg == 0x13)
                    app.scr_flg[59] = 0;
            }

            app.efe_draw_time--;
            if(app.efe_draw_time == 0) {
                is_efe_end = true;
                if(app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9
                    || app.efe_draw_flg == 0xc || app.efe_draw_flg == 0xe || app.efe_draw_flg == 0x10 || app.efe_draw_flg == 0x14
                    || app.efe_draw_flg == 0x16)
                {
                    // End kinds also set not_flip_cnt to 1. Flag 59 becomes 3 after kind 0x10 and
                    // 1 after the others.
                    shared_data.not_flip_cnt = 1;
                    if(app.efe_draw_flg != 0x10) {
                        app.scr_flg[59] = 1;
                    }
                    else {
                        app.scr_flg[59] = 3;
                    }
                }
                else if(app.efe_draw_flg == 0x15) {
                    // The zoom kind ends by setting layer_zoom exactly, dropping any rounding left
                    // by the per-frame steps.
                    layer_zoom[1] = app.efe_draw_spd/100F;
                }
                // The 0x80 bit marks the effect done and stops efe_draw from matching a case. The
                // low 7 bits still hold the kind, as the check below relies on.
                app.efe_draw_flg |= 0x80;
                // Wait phase 1, started by efe_wait_set(1) with kind 0xc, moves to 2 and applies
                // any pending warp. If scr_hensu[6] is 0, it opens at once with phase 3 (kind
                // 0xb), which replaces efe_draw_flg. Phase 3 ends by zeroing both the phase and
                // the flag.
                if(app.efe_wait_pha == 1)  {
                    app.efe_wait_pha = 2;
                    // An efe_wait_worp_x of -1 means no warp is pending; it is set back to -1 once
                    // the warp is used.
                    if(app.efe_wait_worp_x != -1) {
                        chara_worp(app,app.efe_wait_worp_x,app.efe_wait_worp_y,app.efe_wait_worp_muki);
                        app.efe_wait_worp_x = -1;
                    }
                    if(app.scr_hensu[6] == 0) {
                        efe_wait_set(app,3);
                    }
                }
                else if(app.efe_wait_pha == 3) {
                    app.efe_wait_pha = 0;
                    app.efe_draw_flg = 0;
                }
                // A pending next phase is applied and replaced with -1. If the ended effect was
                // kind 0xe (black rising), kind 0xd (10 frames) follows, fading the black back out
                // after the phase change.
                if(app.efe_end_next_pha != 0) {
                    shared_data.gamPha = app.efe_end_next_pha;
                    app.efe_end_next_pha = -1;
                    if((app.efe_draw_flg & 0x7f) == 0xe) {
                        efe_set(app,0xd, 5, 0, 0, 0);
                    }
                }
            }

            return is_efe_end;
        }

    /// <summary>
    /// Works out the controlled character's position on screen, offset by 0x1e, and starts a box
    /// effect closing on it (pha 1, kind 0xc) or opening from it (pha 3, kind 0xb), each lasting 8
    /// frames.
    /// </summary>
    void efe_wait_set(GameLib app,int pha)
    {
        int a, b;
        // When scr_hensu[290] is positive, f counts down from that value to the highest index
        // whose scr_hensu[291 + f] holds the player, and that view's scroll and offset are used.
        // Otherwise v2_scr_chr is measured against the main scroll.
        if(app.scr_hensu[290] > 0) {
            int f;
            int g = app.plyIdx;
            f = app.scr_hensu[290];
            for(;f >= 0 ; f--) {
                if(app.scr_hensu[291+f] == g) {
                    break;
                }
            }
            a = (app.gchr_x[g]-app.v2_scr_x[f])+0x1e+app.v2_scr_ofs_x[f];
            b = (app.gchr_y[g]-app.v2_scr_y[f])+0x1e+app.v2_scr_ofs_y[f];
        }
        else {
            a = (app.gchr_x[app.v2_scr_chr]-app.scr_now_x)+0x1e;
            b = (app.gchr_y[app.v2_scr_chr]-app.scr_now_y)+0x1e;
        }
        // Other pha values compute the position but start nothing.
        switch(pha) {
            case 1:
                efe_set(app,0xc, 4, a, b, 0);
                app.efe_wait_pha = 1;
                break;
            case 3:
                efe_set(app,0xb, 4, a, b, 0);
                app.efe_wait_pha = 3;
                break;
        }
    }

    /// <summary>
    /// Returns the event number of the first entry in eve_field_map_tbl[chk_num] whose done flag
    /// scr_flg[230 + x] is clear and whose conditions all pass, or 9999 if none match.
    /// </summary>
    short chk_event(GameLib app,int place, int chk_num)
    {
        int a, b;
        short[][][] f = eve_field_map_tbl;
        short g, h, i, r, u, v, w, x;
        short z = 9999;

        a = f[chk_num].Length;
        for(g = 0; g < a; g++) {
            x = f[chk_num][g][0];
            if(x < 0) break;
            if( app.scr_flg[230+x] == 0) {
                u = 0;
                if(f[chk_num][g].Length > 1) {
                    r = 1;
                    for(b = f[chk_num][g].Length; r < b; r++) {
                        // The high bits (mask 0xfe00) give the test type and the low 9 bits an
                        // index from 0 to 511. Types within 0x4e00 read the next word as the
                        // operand, so 0x400|12 followed by 3 passes only when scr_hensu[12] == 3.
                        w = (short)(f[chk_num][g][r] & 0xfe00);
                        h = (short)(f[chk_num][g][r] & 0x1ff);
                        i = 0;
                        if( (w & 0x4e00) != 0) {
                            r++;
                            i = f[chk_num][g][r];
                        }
                        // u is set when a test fails. 0x2000 needs the flag set and 0x1000 needs
                        // it clear. 0x200 needs the variable >= operand, 0x400 needs ==, and 0x800
                        // needs <=. 0x4000 needs at least the operand count of item h. Unlisted
                        // types pass.
                        switch(w) {
                            case 0x2000:
                                if(app.scr_flg[h] == 0) {
                                    u = 1;
                                }
                                break;
                            case 0x1000:
                                if(app.scr_flg[h] != 0) {
                                    u = 1;
                                }
                                break;
                            case 0x200:
                                if(app.scr_hensu[h] < i) {
                                    u = 1;
                                }
                                break;
                            case 0x400:
                                if(app.scr_hensu[h] != i) {
                                    u = 1;
                                }
                                break;
                            case 0x800:
                                if(app.scr_hensu[h] > i) {
                                    u = 1;
                                }
                                break;
                            case 0x4000:
                                v = (short)get_have_item_num(app,h, 0);
                                if(v < i) {
                                    u = 1;
                                }
                                break;
                        }
                        if(u != 0) {
                            break;
                        }
                    }
                }
                // An entry with no conditions matches as soon as its done flag is clear.
                if(u == 0) {
                    z = x;
                    break;
                }
            }
        }
        return z;
    }

    /// <summary>
    /// Puts an item in equipment slot mode of character soubi_chr; 9999 unequips and is stored as
    /// -1. The old item's count in scr_flg[590 + item] goes up. The new item's count goes down only
    /// when ini_soubi is negative. ini_soubi &gt;= 0 equips that item in place of item_no.
    /// </summary>
    void item_soubi(GameLib app,int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode)
    {
        int a, b;
        int f = item_type_tbl[soubi_type_tbl[mode]];
        int g, h;
        short i;
        // For a stored value of 0, 1 or 2 at 872 + chr * 3, each row lists the other two values; a
        // value of 1 gives {0, 2}.
        short[][] r = new short[][] { new short[]{1,2}, new short[]{0,2}, new short[]{0,1}};
        if(ini_soubi < 0) {
            i = (short)item_no;
        }
        else {
            i = (short)ini_soubi;
        }
        g = app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr];
        if(i == 9999) {
            app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] = -1;
        }
        else {
            app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] = i;
        }
        h = app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr];
        // Accessory branch: resets the two values at 873/874 and the value at 450. An equipped
        // item then fills 450 from column 2 and the pair from column 1. Kind 3 fills both with the
        // row of r.
        if(f == 4) {
            app.scr_hensu[873 + soubi_chr * 3] = -1;
            app.scr_hensu[874 + soubi_chr * 3] = -1;
            app.scr_hensu[450 + soubi_chr] = 0;
            if(i != 9999) {
                app.scr_hensu[450 + soubi_chr] = (short)item_dat_tbl[i][2];
                if(item_dat_tbl[i][1] == 3) {
                    app.scr_hensu[873 + soubi_chr * 3] = r[app.scr_hensu[872+soubi_chr*3]][0];
                    app.scr_hensu[874 + soubi_chr * 3] = r[app.scr_hensu[872+soubi_chr*3]][1];
                }
                else {
                    app.scr_hensu[873 + soubi_chr * 3] = (short)item_dat_tbl[i][1];
                    if(app.scr_hensu[450 + soubi_chr] > 0) {
                        a = get_party_idx(app,soubi_chr);
                        // When the character has item 0x11b in its fourth slot, the positive value
                        // becomes 0x63 (99) instead of the item's own value.
                        if(ace_soubi_chk(app,a, 0x11b) != 0) {
                            app.scr_hensu[450 + soubi_chr] = 0x63;
                        }
                    }
                }
            }
        }
        else {
            // A fourth-slot change to or from item 0x11b recomputes the value at 450 from the
            // accessory in scr_hensu[530 + chr]. This happens only when that accessory id is at
            // least 250 and not kind 3.
            if(f == 0x100 && app.scr_hensu[450 + soubi_chr] > 0) {
                if(g == 0x11b || h == 0x11b) {
                    b = app.scr_hensu[530 + soubi_chr];
                    a = get_party_idx(app,soubi_chr);
                    if(b >= 250 && item_dat_tbl[b][1] != 3) {
                        if(ace_soubi_chk(app,a, 0x11b) != 0) {
                            app.scr_hensu[450 + soubi_chr] = 0x63;
                        }
                        else {
                            app.scr_hensu[450 + soubi_chr] = (short)item_dat_tbl[b][2];
                        }
                    }
                }
            }
        }
        // Runs after every slot variable is written, so the stat totals see the new equipment.
        all_stat_add(app, soubi_chr, hp_mode);
        if(g >= 0) {
            app.scr_flg[590+g]++;
        }
        if(ini_soubi < 0 && i != 9999) {
            app.scr_flg[590+i]--;
        }
    }

    /// <summary>
    /// Items 70 to 189 read wep_str_tbl at item - 70, items 190 to 249 read amr_def_tbl at item -
    /// 190, and any other item gives 0. Item 75 reads wep_str_tbl[5]; item 200 reads
    /// amr_def_tbl[10].
    /// </summary>
    int get_soubi_dat(GameLib app,int item_no)
    {
        int a = 0;
        if(item_no >= 70 && item_no < 0xbe) {
            a = wep_str_tbl[item_no-70];
        }
        else if(item_no >= 0xbe && item_no < 250) {
            a = amr_def_tbl[item_no-190];
        }
        return a;
    }

    void opt_csr_ctrl(GameLib app,int dsp_max, int max)
    {
        // The selection is passed relative to selOptSta with a start of 0, and selOptSta is added
        // back afterwards. With selOptSta 3 and selOpt 5, {2, 0} is passed; a returned {3, 0}
        // gives selOpt 6 with selOptSta still 3.
        int[] a = new int[]{app.selOpt - app.selOptSta, app.selOptSta - app.selOptSta};
        app.item_csr_mode = 0;
        item_csr_move_sub(app,a, dsp_max, max, 1);
        app.selOpt = a[0]+app.selOptSta;
        app.selOptSta = a[1]+app.selOptSta;
    }

    void item_csr_ctrl(GameLib app,int dsp_max, int max, int retu)
    {
        // Arrays are reference types, so item_csr_move_sub's changes to both elements are visible
        // when they are copied back below.
        int[] a = new int[]{app.itemIdx, app.itemIdxSta};
        // retu 1 uses mode 0, the same mode opt_csr_ctrl uses; any other column count uses mode 1.
        if(retu == 1) {
            app.item_csr_mode = 0;
        }
        else {
            app.item_csr_mode = 1;
        }
        item_csr_move_sub(app,a, dsp_max, max, retu);
        app.itemIdx = a[0];
        app.itemIdxSta = a[1];
    }

    void item_csr_ctrl2(GameLib app,int dsp_max, int max, int retu)
    {
        int[] a = new int[]{app.itemIdx, app.itemIdxSta};
        // Differs from item_csr_ctrl only in using mode 2 when retu is not 1.
        if(retu == 1) {
            app.item_csr_mode = 0;
        }
        else {
            app.item_csr_mode = 2;
        }
        item_csr_move_sub(app,a, dsp_max, max, retu);
        app.itemIdx = a[0];
        app.itemIdxSta = a[1];
    }
}
