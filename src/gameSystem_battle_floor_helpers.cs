public partial class gameSystem {
    // The weapon kinds each character can hold (0 sword), -1 none.
    int[][] chr_soubi_wep_tbl = { new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 }, new int[] { 0, -1, -1 } };
    /// <summary>
    /// Enemy names read by emy_name_get when japan is false, indexed by enemy number minus 144, so
    /// numbers 144 to 149 map to entries 0 to 5.
    /// </summary>
    string[] e_hako_name_tbl;
    /// <summary>
    /// Enemy names read by emy_name_get when japan is true, indexed the same way as
    /// e_hako_name_tbl.
    /// </summary>
    string[] hako_name_tbl;
    /// <summary>
    /// Indexed by the map image index from gctrl_map_png_idx_get: the one tile attribute that
    /// starts the sliding handled in ice_yuka_mov_chk_sub and mov_yuka_chk, or -1 when that map has
    /// none.
    /// </summary>
    int[] KyukaTbl;
    /// <summary>
    /// Indexed by map image index: an inclusive attribute range in [0] and [1], with [0] set to -1
    /// when the map has none; attributes [0] to [0]+3 push a character one 60-unit cell in
    /// directions 0 to 3 in jidou_yuka_mov_chk_sub.
    /// </summary>
    int[][] MyukaTbl;
    /// <summary>
    /// Draws the highlight for each used slot of btl_tag_set_tbl up to tag_set_idx_max; -1 marks an
    /// empty slot and is skipped.
    /// </summary>
    private void tag_area_draw_sub(gameSystem.GameLib app) {
        for (int tagIdx = 0; tagIdx < app.tag_set_idx_max; tagIdx++) {
            if (app.btl_tag_set_tbl[tagIdx] != -1) {
                this.tag_area_draw(app, app.btl_tag_set_tbl[tagIdx]);
            }
        }
    }

    /// <summary>
    /// Gives every battle character its stored btl_chr_col color and current alpha again, without
    /// the color_par scaling that tag_area_draw can apply.
    /// </summary>
    private void btl_chr_icade_reset(gameSystem.GameLib app) {
        for (int cidx = 0; cidx < app.btl_chr_max; cidx++) {
            this.g3d_col_set_chr(app, cidx, app.btl_chr_col[cidx, 0], app.btl_chr_col[cidx, 1], app.btl_chr_col[cidx, 2], app.btl_chr_alpha_now[cidx], 0);
            // The && chain stops at the first test for party slots, so the enemy tables are only
            // read at cidx - btl_ply_max when that index is not negative. A qualifying enemy
            // passes its tint on to the extra model at slot btl_ply_max + 5.
            if (cidx >= this.shared_data.btl_ply_max && (app.monster_dat_tbl[cidx - this.shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[cidx - this.shared_data.btl_ply_max] >= 144 && !app.takara_op_end) {
                this.g3d_col_set_chr(app, this.shared_data.btl_ply_max + 5, app.btl_chr_col[cidx, 0], app.btl_chr_col[cidx, 1], app.btl_chr_col[cidx, 2], app.btl_chr_alpha_now[cidx], 0);
            }
        }
    }

    /// <summary>
    /// In phase 7, in phase 6 when the skill's entry 11 is not -2 and entry 3 is not 2, or in phase
    /// 4 when bit 2048 of btl_moji_flg is set, this stores idx as Attack_Target and tints the
    /// character. In phases 6 and 7 it also draws a marker above it. The draw offset is zeroed
    /// first and set back to screen_ofx at the end.
    /// </summary>
    private void tag_area_draw(gameSystem.GameLib app, int idx) {
        this.set_draw_ofs(0f, 0f);
        if (app.btl_pha == 7 || (app.btl_pha == 6) && (this.skill_data_tbl[app.skillIdxSta][11] != -2) && (this.skill_data_tbl[app.skillIdxSta][3] != 2) || (app.btl_pha == 4) && ((app.btl_moji_flg & 2048) != 0)) {
            int ix = this.pos_x_get(app, idx, (int) this.shared_data.btl_chr_down_x[idx]);
            int iy = this.pos_y_get(app, idx, (int) this.shared_data.btl_chr_down_y[idx]);
            app.Attack_Target = (sbyte) idx;
            if (app.btl_pha == 7 || app.btl_pha == 6) {
                if ((app.btl_moji_flg & 8192) == 0) {
                    app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
                    app.moji_time = 1;
                }
                // Lifts the marker by the character height plus KEY_DIR_7 + 96 and clamps it at 0
                // so it stays on screen. curTim2 is added after the clamp, so the drawn y can
                // still move away from 0.
                iy -= app.btl_chr_height[idx] + KEY_DIR_7 + 96;
                if (iy < 0) {
                    iy = 0;
                }
                this.draw_ptn_sub(app, 133, ix - KEY_DIR_29, iy + app.curTim2, 80, 80, 0);
            }
            // color_par is 1 unless sys_save[KEY_DIR_19] is nonzero. Then it is
            // icade_col_par_get() / 100, so a return of 60 scales each channel of btl_chr_col to
            // 0.6.
            float color_par = 1;
            if (this.shared_data.sys_save[KEY_DIR_19] != 0) {
                color_par = this.icade_col_par_get() / 100f;
            }
            this.g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0] * color_par, app.btl_chr_col[idx, 1] * color_par, app.btl_chr_col[idx, 2] * color_par, app.btl_chr_alpha_now[idx], 0);
            // Applies the same scaled tint to the linked model at btl_ply_max + 5, using the same
            // test as btl_chr_icade_reset.
            if (idx >= this.shared_data.btl_ply_max && (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - this.shared_data.btl_ply_max] >= 144 && !app.takara_op_end) {
                this.g3d_col_set_chr(app, this.shared_data.btl_ply_max + 5, app.btl_chr_col[idx, 0] * color_par, app.btl_chr_col[idx, 1] * color_par, app.btl_chr_col[idx, 2] * color_par, app.btl_chr_alpha_now[idx], 0);
            }
        }
        // Sets the draw offset back to screen_ofx so that later drawing is not left at offset
        // zero.
        this.set_draw_ofs(screen_ofx, 0);
    }

    /// <summary>
    /// Draws a num out of num_max gauge at (x, y). A nonzero zoku first draws pattern 160 + zoku -
    /// 1, 2 pixels higher (zoku 3 gives pattern 162), and moves the gauge right by KEY_DIR_7. With
    /// zoku 0 the gauge moves right by only KEY_DIR_7 / 2.
    /// </summary>
    private void stat_emy_hp_draw(gameSystem.GameLib app, int num, int num_max, int zoku, int x, int y, int idx) {
        int wd = KEY_DIR_7;
        if (zoku != 0) {
            this.draw_ptn_sub(app, 160 + (zoku - 1), x, y - 2, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
            this.stat_gage_draw2(app, num, num_max, x + wd, y, 0);
        } else {
            this.stat_gage_draw2(app, num, num_max, x + (wd / 2), y, 0);
        }
    }

    /// <summary>
    /// Places the bar above the enemy's head. x moves left by KEY_DIR_SHARP, and y moves up by the
    /// height scaled by emy_draw_rate_get as a percentage, plus KEY_DIR_8. y is then clamped to at
    /// least KEY_DIR_ANA_ALL.
    /// </summary>
    private void emy_hp_bar_draw(gameSystem.GameLib app, int idx, int x, int y) {
        int tama_height = 0;
        x = x - KEY_DIR_SHARP;
        y = y - ((app.btl_chr_height[idx] * this.emy_draw_rate_get(app, idx) / 100) + KEY_DIR_8) - tama_height;
        if (y < KEY_DIR_ANA_ALL) {
            y = KEY_DIR_ANA_ALL;
        }
        // With bit 2097152 of btl_chr_flg2 or bit 131072 of btl_chr_flg set, and bcombo_ply_flg
        // false, the gauge shows 0 of max instead of btl_chr_hp_write. idx must be an enemy slot,
        // because btl_mst_zoku is read at idx - btl_ply_max.
        if ((((app.btl_chr_flg2[idx] & 2097152) != 0) || ((app.btl_chr_flg[idx] & 131072) != 0)) && !app.bcombo_ply_flg) {
            this.stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - this.shared_data.btl_ply_max], x, y, idx);
        } else {
            this.stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - this.shared_data.btl_ply_max], x, y, idx);
        }
        this.btl_stat_ptn_draw(app, 0);
    }

    private void gb_3d_light(gameSystem.GameLib app, int intensity) {
    }

    private void set_glLight(int on) {
    }

    /// <summary>
    /// Sets light intensity 4096, the top of the range that act_cha_light sweeps.
    /// </summary>
    private void gb_3d_init(gameSystem.GameLib app, int mode) {
        this.gb_3d_light(app, 4096);
    }

    /// <summary>
    /// sysTim % 7 gives 0 to 6, and values above 3 fold back to 6 - n, so n follows the cycle
    /// 0,1,2,3,2,1,0. Intensity 4096 - n * 400 therefore runs 4096, 3696, 3296, 2896 and back.
    /// i3d_flush runs before the light changes.
    /// </summary>
    private void act_cha_light(gameSystem.GameLib app) {
        int fade_time = app.sysTim % 7;
        if (fade_time > 3) {
            fade_time = 6 - fade_time;
        }
        this.i3d_flush(app);
        this.gb_3d_light(app, 4096 - (fade_time * 400));
    }

    /// <summary>
    /// Returns 1 only for command 2 when target idx has bit 8192 of btl_chr_flg set. A skill whose
    /// entry 8 is KEY_DIR_29 or 135 returns 0 before the flag is read, and any other command gives
    /// 0 even with the flag set.
    /// </summary>
    private int reflect_chk(gameSystem.GameLib app, int idx) {
        int chk = 0;
        if (app.btl_com_dat == 2) {
            if ((this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_29) || (this.skill_data_tbl[app.skillIdxSta][8] == 135)) {
                return chk;
            }
        }
        if ((app.btl_chr_flg[idx] & 8192) != 0) {
            chk = 1;
            if (app.btl_com_dat != 2) {
                chk = 0;
            }
        }
        return chk;
    }

    /// <summary>
    /// Empties both moving-floor slots, with offsets 0 and owner 200, which is the "no character"
    /// value throughout. Slot 0 is then given to plyIdx.
    /// </summary>
    private void mov_yuka_chk_init(gameSystem.GameLib app) {
        int i;
        for (i = 0; i < 2; i++) {
            app.mov_yuka_x[i] = 0;
            app.mov_yuka_y[i] = 0;
            app.mov_yuka_chk_chr[i] = 200;
        }
        app.mov_yuka_chk_chr[0] = (short) app.plyIdx;
    }

    /// <summary>
    /// Returns the slot, 0 or 1, that cidx owns, or -1 when it owns none.
    /// </summary>
    private int mov_yuka_ctrl_idx_get(gameSystem.GameLib app, int cidx) {
        for (int i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == cidx) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns a slot for cidx, preferring one it already owns over the first free one (200), or -1
    /// when both belong to others. With slots {3, 200} and cidx 5 it returns 1 and leaves {3, 5}; a
    /// second call returns 1 with no change. With {200, 5} the loop moves on from free slot 0 to
    /// the owned slot 1.
    /// </summary>
    private int mov_yuka_ctrl_chr_set(gameSystem.GameLib app, int cidx) {
        int i;
        int ctrl_idx = -1;
        for (i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == 200) {
                if (ctrl_idx == -1) {
                    ctrl_idx = i;
                }
            } else if (app.mov_yuka_chk_chr[i] == cidx) {
                ctrl_idx = i;
                break;
            }
        }
        if (ctrl_idx != -1) {
            app.mov_yuka_chk_chr[ctrl_idx] = (short) cidx;
        }
        return ctrl_idx;
    }

    /// <summary>
    /// Frees the first slot owned by cidx, clears that slot's pending offset, and returns its
    /// index, or -1.
    /// </summary>
    private int mov_yuka_ctrl_chr_clr(gameSystem.GameLib app, int cidx) {
        for (int i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == cidx) {
                app.mov_yuka_chk_chr[i] = 200;
                app.mov_yuka_x[i] = 0;
                app.mov_yuka_y[i] = 0;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns 1 while cidx stands on or is carried by a floor effect. Characters other than plyIdx
    /// need a slot and return 0 without one. The player always uses slot 0. Nothing is tested
    /// unless scr_hensu[299] is nonzero, and for the player scr_hensu[304] and [1109] must also
    /// both be 0.
    /// </summary>
    private int mov_yuka_chk(gameSystem.GameLib app, int cidx) {
        int chk = 0;
        int ctrl_idx = 0;
        int i;
        short atr;
        int yuka_idx;
        {
            if (cidx != app.plyIdx) {
                ctrl_idx = this.mov_yuka_ctrl_idx_get(app, cidx);
                if (ctrl_idx == -1) {
                    return 0;
                }
            }
        }
        chk = 0;
        if (app.scr_hensu[299] != 0) {
            if ((cidx != app.plyIdx) || ((app.scr_hensu[304] == 0) && (app.scr_hensu[1109] == 0))) {
                yuka_idx = this.gctrl_map_png_idx_get(app);
                // Cells are 60 units square, and the attribute is the low byte of map_data at the
                // cell; a position of (125, 240) reads cell [2][4].
                atr = (short) (app.map_data[app.gchr_x[cidx] / 60][app.gchr_y[cidx] / 60] & 255);
                // && binds tighter than ||, so a pending slot offset alone enters this block. Only
                // a character exactly on a cell boundary can match, and it must be on attribute
                // [0] + 0 to 3 even if the range in [1] is wider.
                if ((this.MyukaTbl[yuka_idx][0] != -1) && ((atr >= this.MyukaTbl[yuka_idx][0]) && (atr <= this.MyukaTbl[yuka_idx][1])) || ((app.mov_yuka_x[ctrl_idx] != 0) || (app.mov_yuka_y[ctrl_idx] != 0))) {
                    if ((app.gchr_x[cidx] % 60 == 0) && (app.gchr_y[cidx] % 60 == 0)) {
                        for (i = 0; i < 4; i++) {
                            if (atr == (this.MyukaTbl[yuka_idx][0] + i)) {
                                chk = 1;
                                break;
                            }
                        }
                        if (chk != 0) {
                            return chk;
                        }
                    }
                }
                // atr is a low byte from 0 to 255, so a -1 entry in KyukaTbl can never match here.
                if ((this.KyukaTbl[yuka_idx] != -1) || ((app.mov_yuka_x[ctrl_idx] != 0) || (app.mov_yuka_y[ctrl_idx] != 0))) {
                    if ((((app.gchr_x[cidx] % 60) == 0) && ((app.gchr_y[cidx] % 60) == 0)) && (atr == this.KyukaTbl[yuka_idx])) {
                        chk = 1;
                    }
                }
                // Failing both tests, the character still counts while its slot has an offset or
                // its target gchr_object_x/y differs from gchr_x/y.
                if (chk == 0) {
                    if ((app.mov_yuka_x[ctrl_idx] != 0) || (app.mov_yuka_y[ctrl_idx] != 0) || (app.gchr_object_x[cidx] != app.gchr_x[cidx]) || (app.gchr_object_y[cidx] != app.gchr_y[cidx])) {
                        chk = 1;
                    }
                }
            }
        }
        return chk;
    }

    /// <summary>
    /// Applies conveyor pushes only to owned slots whose character has reached its target, so each
    /// push starts between steps. It does nothing while scr_hensu[299] is 0.
    /// </summary>
    private void jidou_yuka_mov_chk(gameSystem.GameLib app) {
        int i;
        if (app.scr_hensu[299] == 0) {
            return;
        }
        for (i = 0; i < 2; i++) {
            int cidx = app.mov_yuka_chk_chr[i];
            if (cidx != 200) {
                if ((i != app.plyIdx) || ((app.scr_hensu[304] == 0) && (app.scr_hensu[1109] == 0))) {
                    if ((app.gchr_object_x[cidx] == app.gchr_x[cidx]) && (app.gchr_object_y[cidx] == app.gchr_y[cidx])) {
                        this.jidou_yuka_mov_chk_sub(app, cidx, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On a cell boundary, attributes [0] to [0]+3 set the slot offset to one cell, (+60, 0), (0,
    /// -60), (-60, 0) or (0, +60), and set gchr_move_muki to 0 to 3 to match. Any other attribute
    /// reached here clears the offset only when the SYS_KEY_BUTTON_MOVE_END bit is set.
    /// </summary>
    private void jidou_yuka_mov_chk_sub(gameSystem.GameLib app, int cidx, int midx) {
        int yuka_idx;
        sbyte hit = 0;
        short atr;
        yuka_idx = this.gctrl_map_png_idx_get(app);
        int mass_siz = 60;
        atr = (short) (app.map_data[app.gchr_x[cidx] / mass_siz][app.gchr_y[cidx] / mass_siz] & 255);
        if (((this.MyukaTbl[yuka_idx][0] != -1) && ((atr >= this.MyukaTbl[yuka_idx][0]) && (atr <= this.MyukaTbl[yuka_idx][1]))) || ((app.mov_yuka_x[midx] != 0) || (app.mov_yuka_y[midx] != 0))) {
            if ((((app.gchr_x[cidx] % 60) == 0) && ((app.gchr_y[cidx] % 60) == 0))) {
                if (atr == this.MyukaTbl[yuka_idx][0]) {
                    app.mov_yuka_x[midx] = 60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 0;
                    // hit records that bit 2048 was already set, which lets the push below run
                    // even though bit 2048 blocks it otherwise.
                    if ((app.gchr_flg[cidx] & 2048) != 0) {
                        hit = 1;
                    }
                } else if (atr == (this.MyukaTbl[yuka_idx][0] + 1)) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = -60;
                    app.gchr_move_muki[cidx] = 1;
                    if ((app.gchr_flg[cidx] & 2048) != 0) {
                        hit = 1;
                    }
                } else if (atr == (this.MyukaTbl[yuka_idx][0] + 2)) {
                    app.mov_yuka_x[midx] = -60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 2;
                    if ((app.gchr_flg[cidx] & 2048) != 0) {
                        hit = 1;
                    }
                } else if (atr == (this.MyukaTbl[yuka_idx][0] + 3)) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 60;
                    app.gchr_move_muki[cidx] = 3;
                    if ((app.gchr_flg[cidx] & 2048) != 0) {
                        hit = 1;
                    }
                } else if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    // -1089 is ~1088, so this clears bits 1024 and 64, which are the bits set when
                    // a push starts.
                    app.gchr_flg[cidx] &= -1089;
                }
            }
        }
        // A push runs when bit 2048 is clear or hit is 1. It moves the target by the offset, sets
        // gchr_spd to 60 and sets bits 1024 and 64 (1088). For the player it also zeroes sftKeyChg
        // and sftKeyChg2.
        if (((app.gchr_flg[cidx] & 2048) == 0) || (hit == 1)) {
            if ((app.mov_yuka_x[midx] != 0) || (app.mov_yuka_y[midx] != 0)) {
                app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
                app.gchr_spd[cidx] = 60;
                app.gchr_flg[cidx] |= 1088;
                if (cidx == app.plyIdx) {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                }
            }
        }
    }

    /// <summary>
    /// Walks the slots in the same way as jidou_yuka_mov_chk, but hands each settled character to
    /// the sliding handler.
    /// </summary>
    private void ice_yuka_mov_chk(gameSystem.GameLib app) {
        int i;
        if (app.scr_hensu[299] == 0) {
            return;
        }
        for (i = 0; i < 2; i++) {
            int cidx = app.mov_yuka_chk_chr[i];
            if (cidx != 200) {
                if ((i != app.plyIdx) || ((app.scr_hensu[304] == 0) && (app.scr_hensu[1109] == 0))) {
                    if ((app.gchr_object_x[cidx] == app.gchr_x[cidx]) && (app.gchr_object_y[cidx] == app.gchr_y[cidx])) {
                        this.ice_yuka_mov_chk_sub(app, cidx, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On the sliding attribute at a cell boundary, the character is sent one more cell in its
    /// gchr_move_muki direction while that cell's get_atr_data is 0, and stops otherwise. It
    /// returns at once while mnuFlg has KEY_DIR_20 set or scr_hensu[299] is 0.
    /// </summary>
    private void ice_yuka_mov_chk_sub(gameSystem.GameLib app, int cidx, int midx) {
        if ((this.shared_data.mnuFlg & KEY_DIR_20) != 0) {
            return;
        }
        int mass_siz = 60;
        if (app.scr_hensu[299] == 0) {
            return;
        }
        int yuka_idx = this.gctrl_map_png_idx_get(app);
        int chr_atr = (app.map_data[app.gchr_x[cidx] / mass_siz][app.gchr_y[cidx] / mass_siz] & 255);
        if ((this.KyukaTbl[yuka_idx] != -1) || ((app.mov_yuka_x[midx] != 0) || (app.mov_yuka_y[midx] != 0))) {
            if ((((app.gchr_x[cidx] % 60) == 0) && ((app.gchr_y[cidx] % 60) == 0)) && (chr_atr == this.KyukaTbl[yuka_idx])) {
                int over_x = 0;
                int over_y = 0;
                // Direction codes match the conveyor ones. Any other value leaves both steps at 0,
                // so the character's own cell is tested and no movement follows.
                if (app.gchr_move_muki[cidx] == 0) {
                    over_x = 60;
                    over_y = 0;
                } else if (app.gchr_move_muki[cidx] == 1) {
                    over_x = 0;
                    over_y = -60;
                } else if (app.gchr_move_muki[cidx] == 2) {
                    over_x = -60;
                    over_y = 0;
                } else if (app.gchr_move_muki[cidx] == 3) {
                    over_x = 0;
                    over_y = 60;
                }
                int atr = this.get_atr_data(app, app.gchr_x[cidx] + over_x, app.gchr_y[cidx] + over_y);
                // Attribute 0 lets the slide go on. Anything else stops it and clears bits 2048
                // and 64, since -2113 is ~2112.
                if (atr == 0) {
                    app.mov_yuka_x[midx] = (short) over_x;
                    app.mov_yuka_y[midx] = (short) over_y;
                } else {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= -2113;
                }
            } else if ((app.gchr_flg[cidx] & 2048) != 0) {
                app.mov_yuka_x[midx] = 0;
                app.mov_yuka_y[midx] = 0;
                app.gchr_flg[cidx] &= -2113;
            }
        }
        // The step is taken only while the SYS_KEY_BUTTON_MOVE_END bit is clear. Unlike the
        // conveyor push, it zeroes sftKeyChg and sftKeyChg2 for any character, and it sets bits
        // 2048 and 64.
        if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
            if ((app.mov_yuka_x[midx] != 0) || (app.mov_yuka_y[midx] != 0)) {
                app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
                app.gchr_spd[cidx] = 60;
                app.gchr_flg[cidx] |= 2112;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }
        }
    }

    /// <summary>
    /// Queues the enemy's model at object 8 + idx - btl_ply_max, and object KEY_DIR_1 as well in
    /// the linked-model case. The enemy animation advances only when that case does not hold, so
    /// exactly one of the two paths applies.
    /// </summary>
    private void emy_draw_ptn_sub(gameSystem.GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg) {
        int oflg;
        oflg = flg;
        flg = oflg;
        if ((flg == 0) && ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)) {
            flg = 1;
            if (app.btl_emy_no[idx - this.shared_data.btl_ply_max] == KEY_DIR_14) {
                flg = 3;
            }
        }
        this.g3d_req(GSYS.cobj_data_obj[8 + idx - this.shared_data.btl_ply_max]);
        if (idx >= this.shared_data.btl_ply_max && ((app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0) && app.btl_emy_no[idx - this.shared_data.btl_ply_max] >= 144 && !app.takara_op_end) {
            this.g3d_req(GSYS.cobj_data_obj[KEY_DIR_1]);
        }
        if (((app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) == 0) || (app.btl_emy_no[idx - this.shared_data.btl_ply_max] < 144) || app.takara_op_end) {
            this.btl_emy_ani_ctrl(app, idx - this.shared_data.btl_ply_max, -1);
        }
        if (app.btl_chr_img_no[idx] == 20) {
            // Image 20 turns two parts in opposite directions by boss_ring_roll_num.
            this.M_postRotate2(KEY_DIR_ANA_ALL, 0, 0, app.boss_ring_roll_num);
            this.M_postRotate2(KEY_DIR_ANA_ALL2, 0, 0, app.boss_ring_roll_num * -1);
            if (app.boss_ring_roll_num != app.boss_ring_roll_num2) {
                // Eases toward boss_ring_roll_num2 by a tenth of the gap each call; from 0 toward
                // 100 this gives 10, 19, 27.1 and so on.
                app.boss_ring_roll_num += (app.boss_ring_roll_num2 - app.boss_ring_roll_num) / 10f;
            }
        }
        flg = oflg;
        {
            app.trans_mode = 0;
        }
    }

    /// <summary>
    /// Returns 100 for every enemy, so emy_hp_bar_draw uses the full height.
    /// </summary>
    private int emy_draw_rate_get(gameSystem.GameLib app, int idx) {
        int draw_rate;
        draw_rate = 100;
        return draw_rate;
    }

    /// <summary>
    /// Party slots get an empty string. With btl_esc_flg set, a prefix comes from bit 4194304 of
    /// btl_chr_flg2, or failing that bit 16777216. Enemy numbers 144 to 149 take their name from
    /// the hako tables until takara_op_end; every other enemy uses btl_mon_name.
    /// </summary>
    private string emy_name_get(gameSystem.GameLib app, int idx) {
        string tmp = string.Empty;
        if (idx >= this.shared_data.btl_ply_max) {
            if (app.btl_esc_flg) {
                if ((app.btl_chr_flg2[idx] & 4194304) != 0) {
                    if (japan) {
                        tmp = "ギガ";
                    } else {
                        tmp = "究极   ";
                    }
                } else if ((app.btl_chr_flg2[idx] & 16777216) != 0) {
                    if (japan) {
                        tmp = "ナノ";
                    } else {
                        tmp = "迷你   ";
                    }
                }
            }
            if ((app.btl_emy_no[idx - this.shared_data.btl_ply_max] >= 144) && (app.btl_emy_no[idx - this.shared_data.btl_ply_max] < 150) && !app.takara_op_end) {
                if (japan) {
                    tmp += this.hako_name_tbl[app.btl_emy_no[idx - this.shared_data.btl_ply_max] - 144];
                } else {
                    tmp += this.e_hako_name_tbl[app.btl_emy_no[idx - this.shared_data.btl_ply_max] - 144];
                }
            } else {
                tmp += app.btl_mon_name[idx - this.shared_data.btl_ply_max];
            }
        }
        return tmp;
    }

    /// <summary>
    /// Returns KEY_DIR_21 when ace_soubi_chk(app, idx, 276) is nonzero, otherwise 0.
    /// </summary>
    private int datk_rand_get(gameSystem.GameLib app, int idx) {
        int num = 0;
        if (this.ace_soubi_chk(app, idx, 276) != 0) {
            num = KEY_DIR_21;
        }
        return num;
    }

    /// <summary>
    /// In battle, with bit 268435456 of btl_chr_flg2 set, the cost is halved with a floor of 1: 7
    /// gives 3, and both 1 and 0 give 1. Otherwise sp is returned unchanged.
    /// </summary>
    private int ace_shouhi_sp_get(gameSystem.GameLib app, int idx, int sp, int skl_idx) {
        if (app.battle_flg) {
            if ((app.btl_chr_flg2[idx] & 268435456) != 0) {
                sp >>= 1;
                if (sp <= 0) {
                    sp = 1;
                }
            }
        }
        return sp;
    }

    /// <summary>
    /// Returns 1 for a party member with none of the bits in 17432576 set in btl_chr_flg, for any
    /// target in position 0, or for a target in area 7 or higher when area_chr_chk finds nothing in
    /// area - 3. The middle test also passes when the acting character's scr_hensu[514 +
    /// scr_hensu[269 + actor]] value is at least 0, its item_dat_tbl entry 1 is 1, and the actor's
    /// bit 1073741824 is clear.
    /// </summary>
    private int btl_atk_chk(gameSystem.GameLib app, int tag) {
        int chk = 0;
        if ((tag < this.shared_data.btl_ply_max) && ((app.btl_chr_flg[tag] & 17432576) == 0)) {
            chk = 1;
        } else if ((this.shared_data.btl_chr_pos[tag] == 0) || (app.scr_hensu[514 + app.scr_hensu[269 + this.shared_data.btl_act_que_tbl[0]]] >= 0) && (item_dat_tbl[app.scr_hensu[514 + app.scr_hensu[269 + this.shared_data.btl_act_que_tbl[0]]]][1] == 1) && ((app.btl_chr_flg2[this.shared_data.btl_act_que_tbl[0]] & 1073741824) == 0)) {
            chk = 1;
        } else if ((this.shared_data.btl_chr_area[tag] >= 7) && (this.area_chr_chk(app, this.shared_data.btl_chr_area[tag] - 3, 0) == 0)) {
            chk = 1;
        }
        // For command 1, an actor for whom chr_wep_chk reports 123 or 146 can only hit position-0
        // targets, whatever was decided above.
        if (app.btl_com_dat == 1) {
            if ((this.chr_wep_chk(app, this.shared_data.btl_act_que_tbl[0], 123) != 0) || (this.chr_wep_chk(app, this.shared_data.btl_act_que_tbl[0], 146) != 0)) {
                if (this.shared_data.btl_chr_pos[tag] != 0) {
                    chk = 0;
                }
            }
        }
        return chk;
    }

    /// <summary>
    /// Returns entry 0 of the character's row in chr_soubi_wep_tbl, which is 0 for each of the 8
    /// rows as initialized; chr must be 0 to 7.
    /// </summary>
    private int get_wep_type(gameSystem.GameLib app, int chr, int mode) {
        int wep_no;
        wep_no = this.chr_soubi_wep_tbl[chr][0];
        return wep_no;
    }

    /// <summary>
    /// Finds which of the three entries in chr's row equals type, using entry 0 when type is -1. A
    /// type not found leaves i at 3, which is reset to 0, so type 5 gives 0 and so does type 0.
    /// </summary>
    private int get_wep_type_tbl_idx(gameSystem.GameLib app, int chr, int type) {
        int i;
        if (type == -1) {
            type = this.get_wep_type(app, chr, 0);
        }
        i = 0;
        for (; i < 3; i++) {
            {
                if (this.chr_soubi_wep_tbl[chr][i] == type) {
                    break;
                }
            }
        }
        if (i == 3) {
            i = 0;
        }
        return i;
    }

    /// <summary>
    /// Draws the status bar: patterns 229 and 230 are stretched to fill from the screen edges up to
    /// the center piece 228, whose right filler starts at x + 916. Gold from scr_hensu 308, the AGP
    /// count and the play time follow.
    /// </summary>
    private void time_gold_draw(gameSystem.GameLib app, int x, int y) {
        {
            this.setFont(0, KEY_DIR_24);
        }
        // Scale is gap / 3 + 0.009 times 100, truncated, so a gap of 10 gives 334 rather than 333.
        this.draw_ptn_sub(app, 229, -screen_ofx + x - KEY_DIR_10, y, (int) (((KEY_DIR_10 + screen_ofx) / (float) 3 + 0.009) * 100), 100, 0);
        this.draw_ptn_sub(app, 230, x + 916, y, (int) ((((screen_width - 916) - KEY_DIR_10) / (float) 3 + 0.009) * 100), 100, 0);
        this.draw_ptn(app, 228, x, y);
        {
            this.__setColor(app, ((0xff << 16) | (0xff << 8)) | 0xff);
        }
        if (japan) {
            {
                this._drawString("GOLD", (x + 660) - KEY_DIR_10, (y + 462) - 452 - 5);
            }
        } else {
            {
                this._drawString("金币  ", (x + 660) - KEY_DIR_10, (y + 462) - 452 - 5);
            }
        }
        this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, (x + 624) - KEY_DIR_10, (y + 462) - 452 - 5);
        {
            this._drawString("AGP", x + 336, (y + 462) - 452 - 5);
        }
        // In battle, btl_shouhi_agp_num is added to the kakin_hensu value shown.
        if (!app.battle_flg) {
            this.draw_kazu_str(app, this.sint_get(app, app.kakin_hensu, 0), 1, x + 300, (y + 462) - 452 - 5);
        } else {
            this.draw_kazu_str(app, this.sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num, 1, x + 300, (y + 462) - 452 - 5);
        }
        this.setFont(0, KEY_DIR_12);
        int hourse, minutes;
        long time;
        // Milliseconds become H:MM:SS. For 3,725,000 ms, 3725 s gives 1 hour, 2 minutes and 5
        // seconds, shown as "  1:02:05" with the hours right-aligned in 3 characters.
        time = this.now_get_game_time(app);
        time /= 1000;
        hourse = (int) (time / 3600);
        time %= 3600;
        minutes = (int) (time / 60);
        time %= 60;
        string str = string.Format("{0, 3}:{1, 2:d2}:{2, 2:d2}", (object) hourse, (object) minutes, (object) time);
        this._drawString(str, ((x + 884) - KEY_DIR_20) - KEY_DIR_0, y + 10);
        // Sets the font back to KEY_DIR_24 after the smaller time text.
        this.setFont(0, KEY_DIR_24);
    }

    /// <summary>
    /// With time -1, returns 1 if any party member has a positive lvup_ani or lvup_cnt in any of
    /// the three rows. Otherwise returns 1 only if some member's row-0 lvup_ani equals time. An
    /// empty party gives 0.
    /// </summary>
    private int party_lvup_ani_end_chk(gameSystem.GameLib app, int time) {
        int i;
        int chk_num = 0;
        for (i = 0; i < this.shared_data.btl_ply_max; i++) {
            if (time == -1) {
                if ((app.lvup_ani[0][i] > 0) || (app.lvup_cnt[0][i] > 0) || (app.lvup_ani[1][i] > 0) || (app.lvup_cnt[1][i] > 0) || (app.lvup_ani[2][i] > 0) || (app.lvup_cnt[2][i] > 0)) {
                    chk_num = 1;
                    break;
                }
            } else if (app.lvup_ani[0][i] == time) {
                chk_num = 1;
                break;
            }
        }
        return chk_num;
    }

    /// <summary>
    /// Mode 0 returns 1 if any member's now_get_skill_max is nonzero. Any other mode counts the
    /// members whose get_skill_tbl_idx has reached that max, so 3 finished members out of 4 give 3.
    /// </summary>
    private int party_skill_get_chk(gameSystem.GameLib app, int mode) {
        int i;
        int num = 0;
        if (mode == 0) {
            for (i = 0; i < this.shared_data.btl_ply_max; i++) {
                if (this.now_get_skill_max(app, i) != 0) {
                    num = 1;
                    break;
                }
            }
        } else {
            for (i = 0; i < this.shared_data.btl_ply_max; i++) {
                if (app.get_skill_tbl_idx[i] >= this.now_get_skill_max(app, i)) {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Counts distinct values among the first get_item_cnt entries of getItem by checking each one
    /// against the earlier ones, then adds one row when there is any item. {4, 7, 4} gives 2 + 1 =
    /// 3, and an empty list gives 0.
    /// </summary>
    private int get_item_draw_height(gameSystem.GameLib app) {
        int i;
        int j;
        int height = 0;
        for (i = 0; i < app.get_item_cnt; i++) {
            j = i - 1;
            for (; j >= 0; j--) {
                if (app.getItem[i] == app.getItem[j]) {
                    break;
                }
            }
            if (j < 0) {
                height++;
            }
        }
        if (app.get_item_cnt > 0) {
            height++;
        }
        return height;
    }

    /// <summary>
    /// Mode 0 selects tex_draw_mode 0 with light off; any other mode selects 2 with light on.
    /// </summary>
    private void nor_3d_init(gameSystem.GameLib app, int mode) {
        if (mode == 0) {
            app.tex_draw_mode = 0;
        } else {
            app.tex_draw_mode = 2;
        }
        if (mode == 0) {
            this.set_glLight(0);
        } else {
            this.set_glLight(1);
        }
    }

    /// <summary>
    /// For commands 2 and 9 with a skill whose entry 11 is -2, the confused actor idx targets
    /// itself. Otherwise tag is kept with a KEY_DIR_8 percent chance, enemy_turn is set with a
    /// KEY_DIR_ANA_ALL percent chance, and tag is kept again if tag_emy_chr_chg_chk returns 0.
    /// </summary>
    private int konran_skl_tag_chk(gameSystem.GameLib app, int idx, int tag, int skl_idx) {
        int i;
        int enemy_turn = 0;
        if ((app.btl_com_dat == 2) || (app.btl_com_dat == 9)) {
            if (this.skill_data_tbl[skl_idx][11] == -2) {
                return idx;
            }
        }
        if ((srnd(app) % 100) < KEY_DIR_8) {
            return tag;
        }
        if ((srnd(app) % 100) < KEY_DIR_ANA_ALL) {
            enemy_turn = 1;
        }
        if (this.tag_emy_chr_chg_chk(app) == 0) {
            return tag;
        }
        // Without enemy_turn, an enemy target becomes a random party slot. With it, a party target
        // becomes a random enemy slot; with btl_ply_max 4, btl_emy_max 3 and srnd 10, that is 10 %
        // 3 + 4 = 5. Either pick goes through target_reset, and a target already on the chosen
        // side is kept.
        if (enemy_turn == 0) {
            if (tag >= this.shared_data.btl_ply_max) {
                i = srnd(app) % this.shared_data.btl_ply_max;
                tag = this.target_reset(app, i, 1);
            }
        } else if (tag < this.shared_data.btl_ply_max) {
            i = (srnd(app) % app.btl_emy_max) + this.shared_data.btl_ply_max;
            tag = this.target_reset(app, i, 1);
        }
        return tag;
    }

    /// <summary>
    /// Makes one attempt, or two when the skill's entry KEY_DIR_1 is 99. Each attempt writes one
    /// message at steal_msg_idx and then advances it, so the message arrays need room for every
    /// attempt. An enemy's two steal entries are monster_dat_tbl[KEY_DIR_1] and [14], and
    /// steal_end_chk [0] and [1] mark them as taken.
    /// </summary>
    private void skill_steal_set(gameSystem.GameLib app, int idx) {
        int chk_par = 80;
        int i;
        int loop = 1;
        if (this.skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99) {
            loop = 2;
        }
        for (i = 0; i < loop; i++) {
            if (idx >= this.shared_data.btl_ply_max) {
                if (!app.steal_end_chk[idx - this.shared_data.btl_ply_max][0] || !app.steal_end_chk[idx - this.shared_data.btl_ply_max][1]) {
                    // Success is 80 in 100. Entry 0 is then tried with an 85 percent chance,
                    // always when the skill's entry KEY_DIR_0 is 0, and never when it is 2;
                    // otherwise entry 1 is tried. If the chosen entry is taken or -1, nothing is
                    // gained, even when the other entry is still free.
                    if ((srnd(app) % 100) < chk_par) {
                        app.steal_item_no[app.steal_msg_idx] = -1;
                        if ((((srnd(app) % 100) < 85) || (this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 0)) && (this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 2)) {
                            if ((app.steal_end_chk[idx - this.shared_data.btl_ply_max][0] == false) && (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_1] != -1)) {
                                app.steal_item_no[app.steal_msg_idx] = app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_1];
                                app.steal_end_chk[idx - this.shared_data.btl_ply_max][0] = true;
                            }
                        } else if ((app.steal_end_chk[idx - this.shared_data.btl_ply_max][1] == false) && (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][14] != -1)) {
                            app.steal_item_no[app.steal_msg_idx] = app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][14];
                            app.steal_end_chk[idx - this.shared_data.btl_ply_max][1] = true;
                        }
                        if (app.steal_item_no[app.steal_msg_idx] != -1) {
                            // The item is added only while fewer than 99 are held, but the success
                            // message is written either way.
                            if (this.get_have_item_num(app, app.steal_item_no[app.steal_msg_idx], 0) < 99) {
                                this.item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
                            }
                            if (japan) {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                            } else {
                                app.steal_msg[app.steal_msg_idx] = string.Format("偷到了 {0}！  ", e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                            }
                        } else if ((app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_1] != -1) || (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][14] != -1)) {
                            if (japan) {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", this.emy_name_get(app, idx));
                            } else {
                                app.steal_msg[app.steal_msg_idx] = string.Format("在 {0} 那没能偷到东西。           ", this.emy_name_get(app, idx));
                            }
                        } else if (japan) {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
                        } else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} 没有可偷的东西。                       ", this.emy_name_get(app, idx));
                        }
                    } else if ((app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][KEY_DIR_1] == -1) && (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][14] == -1)) {
                        app.steal_end_chk[idx - this.shared_data.btl_ply_max][0] = true;
                        app.steal_end_chk[idx - this.shared_data.btl_ply_max][1] = true;
                        if (japan) {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
                        } else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} 没有可偷的东西。                       ", this.emy_name_get(app, idx));
                        }
                    } else if (japan) {
                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", this.emy_name_get(app, idx));
                    } else {
                        app.steal_msg[app.steal_msg_idx] = string.Format("在 {0} 那没能偷到东西。           ", this.emy_name_get(app, idx));
                    }
                } else if (japan) {
                    app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
                } else {
                    app.steal_msg[app.steal_msg_idx] = string.Format("{0} 没有可偷的东西。                       ", this.emy_name_get(app, idx));
                }
            } else if (japan) {
                app.steal_msg[app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
            } else {
                app.steal_msg[app.steal_msg_idx] = "偷自己人吗？什么德行！                               ";
            }
            app.steal_msg_idx++;
        }
    }

    /// <summary>
    /// Clears the hit and critical flags for indices 0 up to KEY_DIR_0 - 1.
    /// </summary>
    private void nor_atk_flg_reset(gameSystem.GameLib app) {
        for (int i = 0; i < KEY_DIR_0; i++) {
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
        }
    }
}
