public partial class gameSystem {
    /// <summary>
    /// Each public or private KEY_DIR_n index equals n + 12, so KEY_DIR_0..KEY_DIR_31 fill 12..43
    /// and the named keys continue from 44. In this class several of these values are also used as
    /// plain numbers: KEY_DIR_4 as bit 16 and a 16-pixel clamp, KEY_DIR_20 as a divisor of 32, and
    /// KEY_DIR_28 as a frame limit of 40.
    /// </summary>
    public const int KEY_DIR_0 = 12;
    public const int KEY_DIR_1 = 13;
    public const int KEY_DIR_3 = 15;
    public const int KEY_DIR_4 = 16;
    public const int KEY_DIR_6 = 18;
    public const int KEY_DIR_20 = 32;
    public const int KEY_DIR_28 = 40;
    /// <summary>
    /// Each underscore-prefixed mask is one bit, 1L shifted by its namesake index: _KEY_DIR_0 is 1L
    /// &lt;&lt; 12 (KEY_DIR_0 is 12), _KEY_DIR_14 is 1L &lt;&lt; 26, and _KEY_DIR_MOVE is 1L
    /// &lt;&lt; 49. Masks above bit 31 need the long type.
    /// </summary>
    const long _KEY_DIR_0 = 4096L;
    const long _KEY_DIR_1 = 8192L;
    const long _KEY_DIR_14 = 67108864L;
    const long _KEY_DIR_15 = 134217728L;
    const long _KEY_DIR_17 = 536870912L;
    const long _KEY_DIR_2 = 16384L;
    const long _KEY_DIR_3 = 32768L;
    const long _KEY_DIR_4 = 65536L;
    const long _KEY_DIR_5 = 131072L;
    const long _KEY_DIR_8 = 1048576L;
    const long _KEY_DIR_9 = 2097152L;
    const long _KEY_DIR_MENU = 70368744177664L;
    const long _KEY_DIR_MOVE = 562949953421312L;
    const long _KEY_DIR_SC_DN = 35184372088832L;
    const long _KEY_DIR_SC_UP = 17592186044416L;
    const long _KEY_DIR_SELECT = 1024L;
    const long _KEY_DIR_SOFT1 = 256L;
    const long BFIXED = 4096L;
    const long DEF_KEY_MOVE = 201L;
    const int E_DIR_4DIR = 640;   // the pad's straight and diagonal sectors in a 4096 turn: E_DIR_4DIR + E_DIR_8DIR is 1024
    const int E_DIR_8DIR = 384;
    const int FONT_TEX_NO = 199;
    const int KEY_ALL_WORK_IDX = 120;
    const int KEY_DIR_10 = 22;
    const int KEY_DIR_11 = 23;
    const int KEY_DIR_12 = 24;
    const int KEY_DIR_13 = 25;
    const int KEY_DIR_14 = 26;
    const int KEY_DIR_15 = 27;
    const int KEY_DIR_16 = 28;
    const int KEY_DIR_17 = 29;
    const int KEY_DIR_18 = 30;
    const int KEY_DIR_19 = 31;
    const int KEY_DIR_21 = 33;
    const int KEY_DIR_22 = 34;
    const int KEY_DIR_23 = 35;
    const int KEY_DIR_24 = 36;
    const int KEY_DIR_25 = 37;
    const int KEY_DIR_26 = 38;
    const int KEY_DIR_27 = 39;
    const int KEY_DIR_29 = 41;
    const int KEY_DIR_30 = 42;
    const int KEY_DIR_31 = 43;
    const int KEY_DIR_5 = 17;
    const int KEY_DIR_7 = 19;
    const int KEY_DIR_8 = 20;
    const int KEY_DIR_9 = 21;
    /// <summary>
    /// KEY_DIR_ALL (55) is the last index in the run and KEY_DIR_MAX (56) is one past it, so a
    /// table sized by KEY_DIR_MAX covers every index from 0 to 55.
    /// </summary>
    const int KEY_DIR_ALL = 55;
    const int KEY_DIR_ANA_ALL = 50;
    const int KEY_DIR_ANA_ALL2 = 51;
    const int KEY_DIR_ANA_ALL3 = 52;
    const int KEY_DIR_ANA_ALL4 = 53;
    const int KEY_DIR_ASTER = 47;
    const int KEY_DIR_MAX = 56;
    const int KEY_DIR_MENU = 46;
    const int KEY_DIR_MOVE = 49;
    const int KEY_DIR_SC_DN = 45;
    const int KEY_DIR_SC_UP = 44;
    const int KEY_DIR_SHARP = 48;
    const long KEY_LADDER = 22L;   // the title's contact button: the title reads it as joyTrg 0x400000 (paint_sub phase 7)
    const long KEY_MANUVA = 23L;   // the title's campaign button: read as joyTrg 0x800000
    const long KEY_PAUSE = 32L;   // the cap of a special key's held slide (spc_key_buff)
    const int KEY_SENSOR_INIT = 54;
    const float PI = 3.1415927f;
    /// <summary>
    /// This is PI scaled by BFIXED (4096) and truncated: 3.1415927 * 4096 is about 12867.96, giving
    /// 12867.
    /// </summary>
    const int search_fixpi = 12867;
    /// <summary>
    /// These four button states step by 256, so their values do not overlap the low byte.
    /// </summary>
    const int SYS_KEY_BUTTON_MOVE = 768;
    const int SYS_KEY_BUTTON_MOVE_END = 1024;
    const int SYS_KEY_BUTTON_OFF = 512;
    const int SYS_KEY_BUTTON_ON = 256;
    const int SYS_TOUCH_MAX = 32;   // the length of the touch ring sys_touch_on_buff
    const int TOUCH_CTRL_MAX = 10;   // the slots of touch_posi_work
    const int USER_KEY_BUTTON_MAX = 64;

    /// <summary>
    /// Shared state that ply_act_end and ply_main_chg write to: a key-wait counter, the joy wait
    /// and the game phase.
    /// </summary>
    private gameSystem.SHARED_DATA shared_data = new gameSystem.SHARED_DATA();

    /// <summary>
    /// Vertical step rows for the arc in ply_act_go mode 7. The row is picked by ply_act_ach_max
    /// (5, 6 or 7 pick rows 1, 2 or 3, and any other value picks row 0). The column is
    /// ply_act_ach_cnt, which is read up to and including ply_act_ach_max, so each row needs at
    /// least max + 1 entries.
    /// </summary>
    private int[][] ply_act_ach_tbl;

    /// <summary>
    /// Advances character num by one frame of the scripted move selected by app.ply_act_flg. Mode 4
    /// drops, modes 2 and 3 walk to a foot point, 6 is a throw, 7 is a table arc, 9 drops to the
    /// player's height, and 11 to 13 home in and then fall. On landing, an internal result of 99
    /// triggers a check for an event or talk target. Returns 1 when the frame is skipped or when a
    /// mode 6/7 landing saw bit 2, returns 2 when a script event starts, and returns 0 otherwise.
    /// </summary>
    private int ply_act_go(gameSystem.GameLib app, int num) {
        int talkMoved;
        int leadIdx, footX, footY, fallStep, dist, tblIdx, hitIdx, flags, endType;
        int result = 0;
        int posIdx;
        if (num < 2) {
            // Target x/y pairs in ply_act_mov_pos are selected by character: num 0 uses entries 2
            // and 3, num 1 uses entries 4 and 5, and every other character shares entries 0 and 1.
            posIdx = (num + 1) * 2;
            // A controlled character with zero HP is not moved and returns before the timeout
            // counter below is incremented.
            if (num == app.plyIdx && app.gchr_hp[num] == 0) {
                return 1;
            }
        } else {
            posIdx = 0;
        }
        endType = 0;
        // This counter is compared with KEY_DIR_28 (40) in modes 6, 7, 9 and 11 to 13, and it
        // forces the arrival branch once it passes 40 even when the target was never reached. Each
        // arrival resets it to 0.
        app.ply_act_time_out++;
        // Here KEY_DIR_4 is used as bit 16 of scr_hensu[1394]. While that bit is set, characters
        // above index 2 are frozen.
        if (num > 2 && (app.scr_hensu[1394] & KEY_DIR_4) != 0) {
            return 1;
        }
        if ((app.scr_hensu[1394] & 4096) != 0 && num != app.plyIdx) {
            return 1;
        }
        if (app.ply_act_flg == 4) {
            // Mode 4 compares the top y with the target y, not the foot point. Once the character
            // reaches it, mode 2 (num 1) or mode 3 (everyone else) is re-armed through
            // ply_act_init so the walk phase starts on the next frame.
            if (app.gchr_y[num] >= app.ply_act_mov_pos[posIdx + 1]) {
                if (num == 1) {
                    app.ply_act_flg = 2;
                } else {
                    app.ply_act_flg = 3;
                }
                ply_act_init(app, num, app.ply_act_flg);
            } else {
                fallStep = 10;
                app.gchr_y[num] = app.gchr_object_y[num] += (short)fallStep;
            }
        } else if (app.ply_act_flg == 2 || app.ply_act_flg == 3) {
            // The foot point is the horizontal centre and bottom row of the character's box.
            // Arrival is accepted within ±8 pixels on both axes.
            footX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
            footY = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
            if (footX >= app.ply_act_mov_pos[posIdx] - 8 && footX <= app.ply_act_mov_pos[posIdx] + 8 && footY >= app.ply_act_mov_pos[posIdx + 1] - 8 && footY <= app.ply_act_mov_pos[posIdx + 1] + 8) {
                // The character is placed so its foot point lands exactly on the target. The box
                // position is the target minus half the width and minus height − 1.
                app.gchr_x[num] = app.gchr_object_x[num] = (short)(app.ply_act_mov_pos[posIdx] - app.gchr_atr_size_x[num] / 2);
                app.gchr_y[num] = app.gchr_object_y[num] = (short)(app.ply_act_mov_pos[posIdx + 1] - (app.gchr_atr_size_y[num] - 1));
                if (num < 2) {
                    // Characters 0 and 1 also keep a 16.16 fixed-point position. It is rewritten
                    // here, and after every other direct placement in this method, so that it
                    // matches the new pixel position.
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;
                // Mode 2/3 ends by setting the flag to -1 directly, without a call to ply_act_end.
                app.ply_act_flg = -1;
            } else {
                if (footX < app.ply_act_mov_pos[posIdx] - 8 || footX > app.ply_act_mov_pos[posIdx] + 8) {
                    // Speed is stored ×32, so a speed of 100 moves 3 pixels per frame. When the
                    // speed is below 32 in magnitude, the step truncates to 0, and the next branch
                    // snaps that axis straight onto the target instead.
                    app.gchr_x[num] = app.gchr_object_x[num] += (short)(app.gchr_spd_x[num] / KEY_DIR_20);
                    if (app.gchr_spd_x[num] / KEY_DIR_20 == 0) {
                        app.gchr_x[num] = (short)(app.ply_act_mov_pos[posIdx] - app.gchr_atr_size_x[num] / 2);
                    }
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                }
                if (footY < app.ply_act_mov_pos[posIdx + 1] - 8 || footY > app.ply_act_mov_pos[posIdx + 1] + 8) {
                    app.gchr_y[num] = app.gchr_object_y[num] += (short)(app.gchr_spd_y[num] / KEY_DIR_20);
                    if (app.gchr_spd_y[num] / KEY_DIR_20 == 0) {
                        app.gchr_y[num] = (short)(app.ply_act_mov_pos[posIdx + 1] - (app.gchr_atr_size_y[num] - 1));
                    }
                    if (num < 2) {
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }
                }
            }
        } else if (app.ply_act_flg == 6) {
            // While bit 4 of scr_hensu[1394] is set, the partner character (ply_sub_num) is not
            // moved in this mode.
            if (num == app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0) {
                return 1;
            }
            // throw_ofs shrinks by the magnitude of the vertical speed each frame and is clamped
            // at 0. For example, 10 with a speed of -4 becomes 6.
            if (app.throw_ofs > 0) {
                if (app.gchr_spd_y[num] > 0) {
                    app.throw_ofs -= app.gchr_spd_y[num];
                } else {
                    app.throw_ofs += app.gchr_spd_y[num];
                }
            }
            if (app.throw_ofs < 0) {
                app.throw_ofs = 0;
            }
            app.gchr_y[num] = app.gchr_object_y[num] += (short)app.gchr_spd_y[num];
            // A nonzero ply_act_mov_sub y marks a first rise toward an apex. Until it is reached,
            // x homes toward the target by at most 16 pixels per frame (KEY_DIR_4).
            if (app.ply_act_mov_sub[posIdx + 1] != 0) {
                int diffX;
                diffX = app.ply_act_mov_pos[posIdx] - app.gchr_x[num];
                if (diffX < 0) {
                    diffX *= -1;
                    if (diffX > KEY_DIR_4) {
                        diffX = KEY_DIR_4;
                    }
                    app.gchr_x[num] -= (short)diffX;
                    app.gchr_object_x[num] = app.gchr_x[num];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                } else if (diffX > 0) {
                    if (diffX > KEY_DIR_4) {
                        diffX = KEY_DIR_4;
                    }
                    app.gchr_x[num] += (short)diffX;
                    app.gchr_object_x[num] = app.gchr_x[num];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                }
                // At the apex, y snaps to the apex and the apex is cleared so the next frames use
                // the landing branch. The vertical speed is reversed: halved when the player faces
                // 1, doubled otherwise. For example, -8 becomes +4 or +16.
                if (app.ply_act_time_out > KEY_DIR_28 || app.gchr_y[num] <= app.ply_act_mov_sub[posIdx + 1]) {
                    app.ply_act_time_out = 0;
                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_sub[posIdx + 1];
                    app.ply_act_mov_sub[posIdx + 1] = 0;
                    if (app.gchr_muki[app.plyIdx] == 1) {
                        app.gchr_spd_y[num] = (short)(app.gchr_spd_y[num] * -1 / 2);
                    } else {
                        app.gchr_spd_y[num] = (short)(app.gchr_spd_y[num] * -1 * 2);
                    }
                }
            } else {
                int diffX;
                diffX = app.ply_act_mov_pos[posIdx] - app.gchr_x[num];
                if (diffX < 0) {
                    diffX *= -1;
                    if (diffX > KEY_DIR_4) {
                        diffX = KEY_DIR_4;
                    }
                    app.gchr_x[num] -= (short)diffX;
                    app.gchr_object_x[num] = app.gchr_x[num];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                } else if (diffX > 0) {
                    if (diffX > KEY_DIR_4) {
                        diffX = KEY_DIR_4;
                    }
                    app.gchr_x[num] += (short)diffX;
                    app.gchr_object_x[num] = app.gchr_x[num];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    }
                }
                // The landing branch ends when y reaches the target y from above or when the frame
                // limit passes.
                if (app.ply_act_time_out > KEY_DIR_28 || app.gchr_y[num] >= app.ply_act_mov_pos[posIdx + 1]) {
                    app.ply_act_time_out = 0;
                    // The flags are captured before ply_act_end runs, because ply_act_end clears
                    // bits of scr_hensu[1394] that are tested just below.
                    flags = app.scr_hensu[1394];
                    app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[posIdx];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[posIdx + 1];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }
                    result = 99;
                    ply_act_end(app, num);
                    if (app.gchr_char_type[num] == 0) {
                        // For a character of type 0, when bit 16 was clear, bit 2 is set and
                        // control passes to the other playable character through ply_main_chg.
                        // Otherwise the result drops from 99 to 0 or 1, which skips the landing
                        // check at the end of this method.
                        if ((flags & KEY_DIR_4) == 0) {
                            app.scr_hensu[1394] |= 2;
                            ply_main_chg(app);
                        } else {
                            ply_buf_update(app);
                            ply_buf_update(app);
                            ply_buf_update(app);
                            ply_trace(app);
                            result = 0;
                            if ((flags & 2) != 0) {
                                result = 1;
                            }
                        }
                    } else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1) {
                        // A damage value of -1 on a type 1 character is reset to 0 when its move
                        // ends.
                        app.gchr_dmg[num] = 0;
                    }
                }
            }
        } else if (app.ply_act_flg == 7) {
            if (num == app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0) {
                return 1;
            }
            if (app.throw_ofs > 0) {
                if (app.gchr_spd_y[num] > 0) {
                    app.throw_ofs -= app.gchr_spd_y[num];
                } else {
                    app.throw_ofs += app.gchr_spd_y[num];
                }
            }
            if (app.throw_ofs < 0) {
                app.throw_ofs = 0;
            }
            // Rows of ply_act_ach_tbl are selected by the arc length. For example, ply_act_ach_max
            // 6 selects row 2.
            tblIdx = 0;
            switch (app.ply_act_ach_max) {
            case 5:
                tblIdx = 1;
                break;
            case 6:
                tblIdx = 2;
                break;
            case 7:
                tblIdx = 3;
                break;
            }
            app.gchr_x[num] = app.gchr_object_x[num] += (short)app.gchr_spd_x[num];
            app.gchr_y[num] = app.gchr_object_y[num] += (short)ply_act_ach_tbl[tblIdx][(int)app.ply_act_ach_cnt];
            if (num < 2) {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
            app.ply_act_ach_cnt++;
            // The counter is incremented before the test, so with max 5 and a start of 0, the
            // entries at indices 0..5 are applied and the arc ends on the sixth frame.
            if (app.ply_act_time_out > KEY_DIR_28 || app.ply_act_ach_cnt > app.ply_act_ach_max) {
                app.ply_act_time_out = 0;
                int savedFlags;
                savedFlags = app.scr_hensu[1394];
                app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[posIdx];
                app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[posIdx + 1];
                if (num < 2) {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                result = 99;
                ply_act_end(app, num);
                if (app.gchr_char_type[num] == 0) {
                    // This is the same ending as the mode 6 landing, but without the buffer
                    // updates and the trace call.
                    if ((savedFlags & KEY_DIR_4) == 0) {
                        app.scr_hensu[1394] |= 2;
                        ply_main_chg(app);
                    } else {
                        result = 0;
                        if ((savedFlags & 2) != 0) {
                            result = 1;
                        }
                    }
                } else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1) {
                    app.gchr_dmg[num] = 0;
                }
            }
        } else if (app.ply_act_flg == 9) {
            int fallSpd;
            fallSpd = app.gchr_spd[num];
            // A stored speed of 0 falls back to 5 pixels per frame, so the drop cannot stall.
            if (fallSpd == 0) {
                fallSpd = 5;
            }
            app.gchr_y[num] = app.gchr_object_y[num] += (short)fallSpd;
            // The drop ends at the player's object y. endType 9 keeps the chr_lift_save call near
            // the end of the method from running a second time.
            if (app.ply_act_time_out > KEY_DIR_28 || app.gchr_y[num] >= app.gchr_object_y[app.plyIdx]) {
                app.ply_act_time_out = 0;
                app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx];
                result = 99;
                endType = 9;
                // The result stays 99 only for characters that are not type 0 or 1 and not move
                // type 18 (KEY_DIR_6). Only those go through the landing check and, when bit 8 is
                // set, through the chr_lift_save call with mode 0.
                if (app.gchr_char_type[num] == 0) {
                    result = 0;
                } else if (app.gchr_char_type[num] == 1) {
                    if (app.gchr_dmg[num] == -1) {
                        app.gchr_dmg[num] = 0;
                    }
                    result = 0;
                } else if (app.gchr_move_type[num] == KEY_DIR_6) {
                    bomb_mag_reset(app, num);
                    result = 0;
                }
                if (result != 0 && (app.scr_hensu[1394] & 8) != 0) {
                    chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 0);
                }
                ply_act_end(app, num);
            }
        } else if (app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_1) {
            // Modes 11 to 13. The distance to the target is measured every frame and stored in
            // inhala_dis at the end of the branch, so the next frame can tell whether the
            // character still got closer.
            dist = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.ply_act_mov_pos[posIdx], app.ply_act_mov_pos[posIdx + 1]);
            if (num < 2) {
                app.draw_fall_line = app.draw_fall_line_fall[num];
            }
            // Arrival covers four cases: the timeout, being within 16 pixels, the distance no
            // longer shrinking (at or above the previous frame's), or a fall line already set.
            // Because draw_fall_line stays nonzero after the first arrival, later frames re-enter
            // this branch instead of stepping.
            if (app.ply_act_time_out > KEY_DIR_28 || dist <= KEY_DIR_4 || dist >= app.inhala_dis || app.draw_fall_line != 0) {
                // The arrival work runs only for the acting character, or for character 0 or 1
                // while bit 4096 is set. Otherwise nothing happens until one of these holds.
                if (app.ply_act_num == num || num < 2 && (app.scr_hensu[1394] & 4096) != 0) {
                    int partner = -1;
                    if (num == 0) {
                        // Character 0 drags a partner when bit 4 is set, or when bit 8 is set and
                        // a previous actor is recorded. The partner is that previous actor, or
                        // character 1 when none is recorded. A type 1 previous actor is dropped
                        // instead, and both partner and old_ply_act_num go back to -1.
                        if ((app.scr_hensu[1394] & 4) != 0 || (app.scr_hensu[1394] & 8) != 0 && app.old_ply_act_num != -1) {
                            if (app.old_ply_act_num != -1) {
                                partner = app.old_ply_act_num;
                                if (app.gchr_char_type[partner] == 1) {
                                    if (app.gchr_dmg[partner] == -1) {
                                        app.gchr_dmg[partner] = 0;
                                    }
                                    partner = app.old_ply_act_num = -1;
                                }
                            } else {
                                partner = 1;
                            }
                            if (partner != -1) {
                                int destX = app.ply_act_mov_pos[posIdx];
                                // The partner keeps its height offset from num. For example, a
                                // partner at y 100 and num at y 120 with a target y of 200 puts
                                // the partner at 180.
                                int destY = app.gchr_y[partner] - app.gchr_y[num];
                                destY += app.ply_act_mov_pos[posIdx + 1];
                                app.gchr_x[partner] = app.gchr_object_x[partner] = (short)destX;
                                app.gchr_y[partner] = app.gchr_object_y[partner] = (short)destY;
                            }
                        }
                    }
                    app.ply_act_time_out = 0;
                    app.gchr_x[num] = app.gchr_object_x[num] = app.ply_act_mov_pos[posIdx];
                    app.gchr_y[num] = app.gchr_object_y[num] = app.ply_act_mov_pos[posIdx + 1];
                    if (num < 2) {
                        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    }
                    if (app.ply_act_flg != KEY_DIR_1) {
                        app.chr_eve_num = num;
                        app.draw_fall_line = app.gchr_y[num] + app.gchr_atr_size_y[num] + 2;
                        app.chr_eve_fal_siz++;
                        app.gchr_y[num] = app.gchr_object_y[num] += app.chr_eve_fal_siz;
                        if (partner != -1) {
                            app.chr_eve_num_sub = partner;
                            app.gchr_y[partner] = app.gchr_object_y[partner] += app.chr_eve_fal_siz;
                        }
                        if (num < 2) {
                            app.draw_fall_line_fall[num] = app.draw_fall_line;
                        }
                    }
                    // In modes 11 and 12 the fall line was just set to the bottom plus 2, so
                    // unless that sum is 0, the move finishes once chr_eve_fal_siz reaches 10. In
                    // mode 13 it finishes on the first arrival when no fall line is set.
                    if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10) {
                        if (partner != -1 && app.gchr_move_type[partner] == KEY_DIR_6) {
                            bomb_mag_reset(app, partner);
                            partner = app.old_ply_act_num = -1;
                        }
                        ply_act_end(app, num);
                        if (num == app.plyIdx) {
                            app.separate_flg = 1;
                        }
                        // When character 0 or 1 lands while bits 2 and 128 are both set, both
                        // characters' make positions are loaded from their stored slots at 1426
                        // and 1428. The warp target is taken from the player's slots, and
                        // scr_hensu[6] is set to 6 so a map warp follows. Without those bits, only
                        // this character's warp parameters are set.
                        if (num < 2 && (app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
                            app.worpPosX = app.scr_hensu[1426 + app.plyIdx];
                            app.worpPosY = app.scr_hensu[1428 + app.plyIdx];
                            app.scr_hensu[1408 + app.plyIdx] = app.gchr_make_x[app.plyIdx] = (short)app.worpPosX;
                            app.scr_hensu[1410 + app.plyIdx] = app.gchr_make_y[app.plyIdx] = (short)app.worpPosY;
                            app.scr_hensu[1408 + app.ply_sub_num] = app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[1426 + app.ply_sub_num];
                            app.scr_hensu[1410 + app.ply_sub_num] = app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[1428 + app.ply_sub_num];
                            worp_pos_para_set(app, app.plyIdx);
                            app.worpPosX = app.scr_hensu[1426 + app.plyIdx];
                            app.worpPosY = app.scr_hensu[1428 + app.plyIdx];
                            app.worpMuki = app.gchr_muki[app.plyIdx];
                            app.worpMap = app.scr_hensu[1424 + app.plyIdx];
                            app.scr_hensu[6] = 6;
                            app.local_map_jmp = -1;
                        } else {
                            if (num == app.plyIdx) {
                                app.mapEV_clr_cansel = 2;
                            }
                            worp_pos_para_set(app, num);
                        }
                    }
                }
            } else {
                // Until arrival, both axes move by the stored speed divided by 32, the same
                // scaling as in modes 2 and 3.
                app.gchr_x[num] = app.gchr_object_x[num] += (short)(app.gchr_spd_x[num] / KEY_DIR_20);
                app.gchr_y[num] = app.gchr_object_y[num] += (short)(app.gchr_spd_y[num] / KEY_DIR_20);
                if (num < 2) {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
            }
            app.inhala_dis = dist;
        }
        // While bit 4 or 8 of scr_hensu[1394] is set (mask 12, the value of KEY_DIR_0), the acting
        // character rides on num. It takes num's x and a y that is num's y minus num's height plus
        // 8. For example, y 100 with height 32 gives 76.
        if (num != app.ply_act_num && (app.scr_hensu[1394] & KEY_DIR_0) != 0) {
            app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[num];
            app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)(app.gchr_y[num] - app.gchr_atr_size_y[num] + 8);
            if (app.ply_act_num < 2) {
                app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
            }
        }
        // The landing check. It looks for another character overlapping the landing spot, ignoring
        // the warp character, indices 0 and 1, and move type 5.
        if (result == 99) {
            result = talkMoved = 0;
            hitIdx = squ_hit_chk(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 2);
            if (hitIdx == app.worp_chr_idx) {
                hitIdx = -1;
            }
            if (hitIdx < 2 || hitIdx != -1 && app.gchr_move_type[hitIdx] == 5) {
                hitIdx = -1;
            }
            // A remaining hit starts a script event only if no floor check blocks the spot.
            // scr_hensu[11] holds the landing character while Scr_event_go_chk runs and is cleared
            // again when no event starts.
            if (hitIdx != -1 && (app.squ_hit_cnt > 1 || app.gchr_muki[hitIdx] != 127 || chr_succes_chk(app, num, hitIdx, 0) != 0)) {
                if (map_floor_chk(app, num, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_muki[num], 2) != 0) {
                    hitIdx = -1;
                } else {
                    if (app.gchr_char_type[num] == 1) {
                        app.scr_hensu[KEY_DIR_1] = 4;
                    }
                    app.scr_hensu[11] = (short)num;
                    if (Scr_event_go_chk(app, (short)hitIdx)) {
                        result = 2;
                    } else {
                        app.scr_hensu[11] = 0;
                    }
                }
            } else {
                // Any hit below 2 was already turned into -1 above, so this branch takes the
                // partner's facing when nothing was hit and the player's facing when a hit failed
                // the event test.
                if (hitIdx <= 1) {
                    leadIdx = app.ply_sub_num;
                } else {
                    leadIdx = app.plyIdx;
                }
                app.gchr_move_muki[num] = app.gchr_muki[leadIdx];
                // lif_thw_flg is raised only around this talk_chk call. A talk target in the range
                // 0..atrWlk[3] re-arms mode 11 for characters that are not type 1 and not move
                // type 18.
                app.lif_thw_flg = 1;
                int talkRes = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[leadIdx], 3);
                app.lif_thw_flg = 0;
                if (talkRes >= 0 && talkRes <= app.atrWlk[3] && app.gchr_char_type[num] != 1 && app.gchr_move_type[num] != KEY_DIR_6) {
                    ply_act_init(app, num, 11);
                    if (num == 1) {
                        ply_efe_draw_clr(app);
                        app.map_name_pha = 0;
                    }
                    talkMoved = 1;
                }
            }
            // Characters other than type 0 are saved with chr_lift_save mode 1, unless the move
            // was a mode 9 drop or a new mode 11 move was just armed.
            if (endType != 9 && app.gchr_char_type[num] != 0 && talkMoved == 0) {
                chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 1);
            }
        }
        return result;
    }

    /// <summary>
    /// Closes a scripted move for character num. It adds 2 to the key wait, clears the speed, calls
    /// chr_height_set, clears bit 64 of gchr_flg, and sets ply_act_flg to -1 so ply_act_go stops
    /// moving the character.
    /// </summary>
    private void ply_act_end(gameSystem.GameLib app, int num) {
        shared_data.syswindow_key_on_wait += 2;
        if (num == app.plyIdx) {
            if ((app.scr_hensu[1394] & KEY_DIR_4) != 0) {
                shared_data.joy_wait = 3L;
            }
            // -49 clears bits 16 and 32 for the controlled character. Other characters instead
            // have bits 4, 8 and 1024 cleared (-1037), and characters above 2 also have bit 32
            // cleared.
            app.scr_hensu[1394] &= -49;
        } else {
            app.scr_hensu[1394] &= -1037;
            if (num == 1) {
                // When character 1 ends a move, the position buffer is rebuilt from the player's
                // current position.
                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
            }
            if (num > 2) {
                app.scr_hensu[1394] &= -33;
            }
            app.ply_act_num = -1;
        }
        app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;
        chr_height_set(app, num);
        app.gchr_flg[num] &= -65;
        app.ply_act_flg = -1;
        app.worpWalk = 0;
        app.worpWalkOld = 0;
    }

    /// <summary>
    /// Hands control to the other playable character, but only while scr_hensu[305] is 0. It saves
    /// the outgoing character's map, HP and position, swaps the two characters' places and facings
    /// unless bit 2 is set, toggles the active index, and records the new player in the party
    /// slots.
    /// </summary>
    private void ply_main_chg(gameSystem.GameLib app) {
        int slot, tmpX, tmpY, tmpMuki;
        int charIdx = app.scr_hensu[269 + app.plyIdx];
        if (app.scr_hensu[305] == 0) {
            // When the two characters' stored maps differ and no continue is pending, this
            // switches to game phase 12 and sets continue_flg to 2 without swapping.
            if (app.continue_flg == 0 && app.scr_hensu[1424] != app.scr_hensu[1425]) {
                shared_data.gamPha = KEY_DIR_0;
                app.continue_flg = 2;
                return;
            }
            // The map id packs scr_hensu[299] (low 6 bits) above scr_hensu[300]. For example, 5
            // and 2 give 5 << 2 | 2 = 22. The two parts stay separate only when scr_hensu[300] is
            // 0..3.
            app.scr_hensu[1424 + app.plyIdx] = (short)((app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300]);
            if (charIdx >= 0 && charIdx < 2) {
                app.scr_hensu[1412 + charIdx] = app.gchr_hp[app.plyIdx];
            }
            app.scr_hensu[1408 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[1410 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
            // This is tested after the current map was stored, so it sees the updated id.
            // Differing maps queue a warp to the partner's map.
            if (app.scr_hensu[1424] != app.scr_hensu[1425]) {
                app.scr_hensu[6] = 6;
                app.worpMap = app.scr_hensu[1424 + app.ply_sub_num];
                app.continue_flg = 2;
                app.ply_chg_flg = 1;
                app.ply_sub_mov_flg = 0;
            }
            // Without bit 2, characters 0 and 1 swap all three coordinate copies and the player
            // and partner swap facings. With bit 2 set, the player only turns to face 3.
            if ((app.scr_hensu[1394] & 2) == 0) {
                tmpX = app.gchr_object_x[0];
                tmpY = app.gchr_object_y[0];
                app.gchr_x[0] = app.gchr_object_x[0] = app.gchr_old_x[0] = app.gchr_object_x[1];
                app.gchr_y[0] = app.gchr_object_y[0] = app.gchr_old_y[0] = app.gchr_object_y[1];
                app.gchr_x[1] = app.gchr_object_x[1] = app.gchr_old_x[1] = (short)tmpX;
                app.gchr_y[1] = app.gchr_object_y[1] = app.gchr_old_y[1] = (short)tmpY;
                tmpMuki = app.gchr_muki[app.plyIdx];
                app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];
                app.gchr_muki[app.ply_sub_num] = app.gchr_move_muki[app.ply_sub_num] = (sbyte)tmpMuki;
                chr_height_set(app, app.ply_sub_num);
                app.ply_fmov_x[0] = app.gchr_x[0] * 65536;
                app.ply_fmov_y[0] = app.gchr_y[0] * 65536;
                app.ply_fmov_muki[0] = app.gchr_muki[0];
            } else {
                app.gchr_muki[app.plyIdx] = 3;
            }
            app.gchr_spd[app.ply_sub_num] = KEY_DIR_3;
            app.ply_sub_num = (sbyte)app.scr_hensu[1395];
            // The addition runs before & 1, so the active index toggles: 0 becomes 1 and 1 becomes
            // 0. ply_sub_num takes the old value first.
            app.scr_hensu[1395] = (short)(app.scr_hensu[1395] + 1 & 1);
            if (app.scr_hensu[290] == 0) {
                app.scr_hensu[291] = app.scr_hensu[1395];
            } else {
                // With two party slots at 291 and 292, the loop stops when the new player is
                // already listed. Otherwise the new player replaces the slot that held the old
                // player, or slot 0 when no slot did.
                int freeSlot = -1;
                slot = 0;
                for (; slot < 2; slot++) {
                    if (app.scr_hensu[291 + slot] == app.ply_sub_num) {
                        freeSlot = slot;
                    } else if (app.scr_hensu[291 + slot] == app.scr_hensu[1395]) {
                        break;
                    }
                }
                if (slot == 2) {
                    if (freeSlot == -1) {
                        freeSlot = 0;
                    }
                    app.scr_hensu[291 + freeSlot] = app.scr_hensu[1395];
                }
            }
            gctrl_char_view_change(app, app.scr_hensu[1395]);
            app.cptDrw |= 2;
            app.plyIdx = (sbyte)app.scr_hensu[1395];
            app.mag_atk_cnt = 0;
            app.not_mag_cnt = 0;
            app.ply_hit_mst = 0;
            app.ply_jmp_cnt = 0;
            // Slots 1408/1410 hold character 0's x and y and 1409/1411 hold character 1's. If
            // either position lies outside the scroll area, next_sroll_init is set to 3.
            if (scroll_area_chk(app, app.scr_hensu[1408], app.scr_hensu[1410]) == 0 || scroll_area_chk(app, app.scr_hensu[1409], app.scr_hensu[1411]) == 0) {
                app.next_sroll_init = 3;
            }
        }
    }

    /// <summary>
    /// Stores character id cidx for party member pidx and returns 1 when the stored id was
    /// different. Any cidx outside 0..1 is stored as -1. If that member is the player, control
    /// first moves to the partner.
    /// </summary>
    private int ply_chr_change(gameSystem.GameLib app, int pidx, int cidx) {
        int changed = 0;
        int curChar = app.scr_hensu[269 + pidx];
        // The comparison uses the raw cidx, so an out-of-range value reports 1 even when the slot
        // already holds -1.
        if (curChar != cidx) {
            if (cidx < 0 || cidx >= 2) {
                cidx = -1;
                if (app.plyIdx == pidx) {
                    app.plyIdx = app.ply_sub_num;
                    app.ply_sub_num = pidx;
                    app.scr_hensu[1395] = (short)app.plyIdx;
                    gctrl_char_view_change(app, app.plyIdx);
                    app.cptDrw |= 2;
                }
            }
            app.scr_hensu[269 + pidx] = (short)cidx;
            changed = 1;
        }
        return changed;
    }

    /// <summary>
    /// The minimum edges are inclusive and the maximum edges exclusive, so x equal to scr_max_x
    /// counts as outside.
    /// </summary>
    private int scroll_area_chk(gameSystem.GameLib app, int x, int y) {
        if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y) {
            return 1;
        }
        return 0;
    }

    private void ply_map_chk(gameSystem.GameLib app) {
        // Bit 2 of scr_hensu[1394] is cleared when none of bits 1, 64 and 512 (mask 577) is set.
        // When ply_status_chk reports true, the current actor's move is then ended.
        if ((app.scr_hensu[1394] & 577) == 0) {
            app.scr_hensu[1394] &= -3;
        }
        if (ply_status_chk(app, 0)) {
            ply_act_end(app, app.ply_act_num);
        }
    }

    private void ply_trace(gameSystem.GameLib app) {
    }

    /// <summary>
    /// Resets the follower: 0 in ply_npc_num means no follower, and the facing defaults to 3.
    /// </summary>
    private void ply_npc_init(gameSystem.GameLib app) {
        app.ply_npc_num = 0;
        app.ply_npc_img = 0;
        app.ply_npc_muki = 3;
    }

    private void ply_npc_set(gameSystem.GameLib app, int num, int image_num) {
        app.ply_npc_num = num;
        app.ply_npc_img = image_num;
    }

    /// <summary>
    /// Returns the follower index only when scr_hensu[1399] is positive and equals the image stored
    /// by ply_npc_set and a nonzero follower is set. Otherwise it returns 0.
    /// </summary>
    private int ply_npc_get(gameSystem.GameLib app) {
        int npcNum = 0;
        if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0 && app.scr_hensu[1399] == app.ply_npc_img) {
            npcNum = app.ply_npc_num;
        }
        return npcNum;
    }

    /// <summary>
    /// Applies the same test as ply_npc_get but returns 1 or 0 instead of the index.
    /// </summary>
    private int ply_npc_chk(gameSystem.GameLib app) {
        int found = 0;
        if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0 && app.scr_hensu[1399] == app.ply_npc_img) {
            found = 1;
        }
        return found;
    }

    /// <summary>
    /// Places the follower at an entry of ply_pos_buf counted back from entry 12. For example, ofs
    /// 0 reads entry 12 and ofs 4 reads entry 8, so ofs must stay within the buffer's range below
    /// 12. The follower then faces obj_chr.
    /// </summary>
    private void ply_npc_move_set(gameSystem.GameLib app, int ofs, int obj_chr) {
        int npc = ply_npc_get(app);
        if (npc > 0) {
            app.gchr_x[npc] = app.gchr_object_x[npc] = app.ply_pos_buf[KEY_DIR_0 - ofs][0];
            app.gchr_y[npc] = app.gchr_object_y[npc] = app.ply_pos_buf[KEY_DIR_0 - ofs][1];
            int muki = move_muki_get2(app, app.gchr_object_x[npc], app.gchr_object_y[npc], app.gchr_object_x[obj_chr], app.gchr_object_y[obj_chr]);
            // The full direction from move_muki_get2 is kept in ply_npc_muki, while the
            // character's own facing keeps only its low two bits (0..3).
            app.ply_npc_muki = muki;
            muki &= 3;
            app.gchr_muki[npc] = app.gchr_move_muki[npc] = (sbyte)muki;
            chr_height_set(app, npc);
        }
    }

    private int ply_npc_act_chk(gameSystem.GameLib app) {
        int active = 0;
        int npc = ply_npc_get(app);
        if (npc > 0) {
            // The follower counts as active when bit 2 is clear or character 0 is the player.
            if ((app.scr_hensu[1394] & 2) == 0 || app.plyIdx == 0) {
                active = 1;
            }
        }
        return active;
    }

    /// <summary>
    /// Measures between the box centres of two characters, using the object position plus half the
    /// size. mod 0 uses sub_dis_get, and any other value uses sub_dis_get_light.
    /// </summary>
    private int chr_dis_get(gameSystem.GameLib app, int num1, int num2, int mod) {
        int cx = app.gchr_object_x[num1] + app.gchr_atr_size_x[num1] / 2;
        int cy = app.gchr_object_y[num1] + app.gchr_atr_size_y[num1] / 2;
        int dist;
        if (mod == 0) {
            dist = sub_dis_get(app, cx, cy, app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);
        } else {
            dist = sub_dis_get_light(app, cx, cy, app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);
        }
        return dist;
    }

    /// <summary>
    /// Grows num's inclusive box by siz on the side or sides chosen by vec, then returns 1 if it
    /// overlaps trg's box. vec 0 to 3 each move one edge and 4 to 7 move two. Any other value grows
    /// all four edges.
    /// </summary>
    private int chr_wid_range_chk(gameSystem.GameLib app, int num, int trg, int vec, int siz) {
        int left = app.gchr_x[num];
        int top = app.gchr_y[num];
        int trgLeft, trgTop;
        int right = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
        int bottom = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
        if (vec == 0) {
            right += siz;
        } else if (vec == 1) {
            top -= siz;
        } else if (vec == 2) {
            left -= siz;
        } else if (vec == 3) {
            bottom += siz;
        } else if (vec == 4) {
            right += siz;
            top -= siz;
        } else if (vec == 5) {
            left -= siz;
            top -= siz;
        } else if (vec == 6) {
            left -= siz;
            bottom += siz;
        } else if (vec == 7) {
            right += siz;
            bottom += siz;
        } else {
            left -= siz;
            top -= siz;
            right += siz;
            bottom += siz;
        }
        trgLeft = app.gchr_x[trg];
        trgTop = app.gchr_y[trg];
        int trgRight = app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1);
        int trgBottom = app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1);
        // Strict comparisons on inclusive edges mean that touching boxes do not count. For
        // example, num at x 0 with width 16 ends at 15, so a target starting at 15 misses and one
        // starting at 14 hits.
        if (left < trgRight && right > trgLeft && top < trgBottom && bottom > trgTop) {
            return 1;
        }
        return 0;
    }
}
