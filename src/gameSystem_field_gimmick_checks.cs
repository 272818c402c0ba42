public partial class gameSystem{
    /// <summary>
    /// Projectile pattern read by bomb_chr_think. Only the first outer entry is used, and its rows
    /// are read until a row whose first value is -1. Each row holds, in order: an x offset and a y
    /// offset from the bomb's centre, a value passed to time_tama_make, the shot angle and a speed
    /// factor.
    /// </summary>
    short[][][] mag_bom_tbl;
    // By map and place: the moving floors the place keeps (sp_chr_save): none.
    int[][] map_flo_max_tbl = { new int[] { 0 }, new int[] { 0 } };
    /// <summary>
    /// Finds where character num lands when holder oya throws it masu cells along the holder's
    /// facing. On success it stores the spot in app.throw_chk_pos and returns 1. It returns -1 when
    /// a probed corner leaves the map while h_flg is still 0, -4 when a one-level rise ends the
    /// flight, and -5 when the path is shorter than one 60-unit cell or ends on the holder's own
    /// object position. It writes app.oldMapX/oldMapY, which ply_status_init resets.
    /// </summary>
    private int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int oya){
        int ed_x, ed_y, i_x, i_y, ach_y, pos_x, block_x, block_y, tmp_x, tmp_y, i, j, k, m, mu, ed, h_cnt, touch_h, h_flg, h_flg_hit, t_cnt, ret, muki;
        int[] head_flg = new int[2], map_hit = new int[2], wlk_atr = new int[2], hit_height = new int[2];
        i_x = i_y = 0;
        ret = 0;
        int hsan_flg = 0;
        h_cnt = h_flg = t_cnt = m = 0;
        muki = app.gchr_muki[oya];
        // block_x/block_y are the far-corner offsets (size minus one), so origin plus block stays
        // inside the box.
        block_x = app.gchr_atr_size_x[num] - 1;
        block_y = app.gchr_atr_size_y[num] - 1;
        int ox, px, oy, py;
        int ofsx = app.gchr_object_x[oya];
        int ofsy2 = app.gchr_object_y[oya];
        int gridsu = KEY_DIR_18;
        if (num == app.ply_sub_num){
            gridsu = KEY_DIR_18;
        }
        // Snaps the holder's x to the nearest multiple of gridsu: ox is the distance down to the
        // lower multiple, px the distance up to the next one, and ties round up. With a grid g
        // larger than 4 and x = 3g + 2, ox = 2 and px = g - 2, so x becomes 3g.
        ox = ofsx - ofsx / gridsu * gridsu;
        if (ox < 0){
            ox *= -1;
        }
        px = (ofsx / gridsu + 1) * gridsu - ofsx;
        if (px < 0){
            px *= -1;
        }
        if (ox < px){
            if (ox < gridsu){
                ofsx = ofsx / gridsu * gridsu;
            }
        }else if (px < gridsu){
            ofsx = (ofsx + gridsu - 1) / gridsu * gridsu;
        }
        ed_x = ofsx;
        // The caller's ofsy shifts y before it is snapped the same way. ed_x/ed_y then hold the
        // last accepted landing spot, starting at the snapped origin.
        ofsy2 += ofsy;
        oy = ofsy2 - ofsy2 / gridsu * gridsu;
        if (oy < 0){
            oy *= -1;
        }
        py = (ofsy2 / gridsu + 1) * gridsu - ofsy2;
        if (py < 0){
            py *= -1;
        }
        if (oy < py){
            if (oy < gridsu){
                ofsy2 = ofsy2 / gridsu * gridsu;
            }
        }else if (py < gridsu){
            ofsy2 = (ofsy2 + gridsu - 1) / gridsu * gridsu;
        }
        ed_y = ofsy2;
        // A zero-cell throw of index 0 or 1, or of the bomb, lands on the holder's gchr_x/gchr_y
        // without any map test. Other characters with masu 0 still run two steps.
        if (masu == 0){
            if (num < 2 || app.bomb_chr_idx != -1 && num == app.bomb_chr_idx){
                app.throw_chk_pos[0] = app.gchr_x[oya];
                app.throw_chk_pos[1] = app.gchr_y[oya];
                return 1;
            }
        }
        // Six steps per cell plus two. Setting ed = k inside the loop makes the current step the
        // last one.
        ed = masu * 6 + 2;
        for (k = 0; k < ed; k++){
            // h_flg adds extra steps of advance on top of k. The advance is capped at masu * 60,
            // the full throw distance.
            h_flg_hit = KEY_DIR_3 * (k + h_flg);
            if (h_flg_hit >= masu * 60){
                h_flg_hit = masu * 60;
            }
            i_x = muki_pos_get(app, 0, (short)ofsx, (sbyte)muki, h_flg_hit);
            i_y = muki_pos_get(app, 1, (short)ofsy2, (sbyte)muki, h_flg_hit);
            t_cnt = 0;
            head_flg[1] = 0;
            head_flg[0] = 0;
            // Tests the two leading corners for this direction. move_point_tbl gives each corner a
            // code: 0 is the origin, 1 adds width, 2 adds height, 3 adds both. The same code
            // indexes the holder's gchr_height, matching the corner order chr_height_set fills.
            for (touch_h = 0; touch_h < 2; touch_h++){
                i = i_x;
                j = i_y;
                tmp_x = ed_x;
                tmp_y = ed_y;
                if (move_point_tbl[muki][touch_h] == 1){
                    tmp_x += block_x;
                    i += block_x;
                }
                if (move_point_tbl[muki][touch_h] == 2){
                    tmp_y += block_y;
                    j += block_y;
                }
                if (move_point_tbl[muki][touch_h] == 3){
                    i += block_x;
                    j += block_y;
                    tmp_y += block_y;
                    tmp_x += block_x;
                }
                // ach_y and pos_x are the x and y cell indices, used in that order to index
                // map_data.
                ach_y = i / 60;
                pos_x = j / 60;
                // While h_flg is 0, leaving the map returns -1 through the break below; later it
                // only ends the flight at this step.
                if (i < 0 || j < 0 || map_over_chk(app, num, ach_y, pos_x)){
                    if (h_flg == 0){
                        head_flg[touch_h] = ret = -1;
                        break;
                    }
                    ed = k;
                    t_cnt = -1;
                }else{
                    // The low 12 bits of map_data hold the walk attribute. Attributes above
                    // atrWlk[KEY_DIR_8] block (head_flg -2). Above atrWlk[KEY_DIR_10], those up to
                    // atrWlk[11], atrWlk[KEY_DIR_3] or atrWlk[KEY_DIR_7] get a shape test first,
                    // and a negative result clears the block.
                    wlk_atr[touch_h] = app.map_data[ach_y][pos_x] & 4095;
                    if (wlk_atr[touch_h] > app.atrWlk[KEY_DIR_8]){
                        head_flg[touch_h] = -2;
                        if (wlk_atr[touch_h] > app.atrWlk[KEY_DIR_10]){
                            if (wlk_atr[touch_h] <= app.atrWlk[11]){
                                if (hedge_hit_chk(app, wlk_atr[touch_h], move_point_tbl[muki][touch_h], tmp_x, tmp_y, i, j, ach_y, pos_x) < 0){
                                    head_flg[touch_h] = 0;
                                }
                            }else if (wlk_atr[touch_h] <= app.atrWlk[KEY_DIR_3]){
                                if (L_hit_chk(app, wlk_atr[touch_h], move_point_tbl[muki][touch_h], tmp_x, tmp_y, i, j, ach_y, pos_x) < 0){
                                    head_flg[touch_h] = 0;
                                }
                            }else if (wlk_atr[touch_h] <= app.atrWlk[KEY_DIR_7]){
                                if (blk_hit_chk(app, wlk_atr[touch_h], move_point_tbl[muki][touch_h], i_x, i_y, block_x, block_y, ach_y, pos_x) < 0){
                                    head_flg[touch_h] = 0;
                                }
                            }
                        }
                        if (head_flg[touch_h] < 0){
                            ed = k;
                            t_cnt = -1;
                        }
                    }
                    // From the second step on, a character at the corner stops the flight (t_cnt
                    // -2). For thrown characters from index 2 up, the holder, the sub character
                    // and type 1 characters are ignored.
                    if (num >= 2){
                        if (k > 0){
                            mu = chr_hit_chk_throw(app, num, (short)i, (short)j, 1);
                            if (mu >= 0 && mu != oya && mu != app.ply_sub_num && app.gchr_char_type[mu] != 1){
                                ed = k;
                                t_cnt = -2;
                            }
                        }
                    }else if (k > 0 && chr_hit_chk_throw(app, num, (short)i, (short)j, 1) >= 0){
                        ed = k;
                        t_cnt = -2;
                    }
                    // The map height is compared with the holder's height at the same corner. A
                    // rise onto attributes atrWlk[1]..atrWlk[KEY_DIR_8] with six or more steps
                    // left in an odd direction marks the corner 99. Any other rise stops the
                    // flight, except a one-level rise in the first two steps. A rise of exactly
                    // one level then overwrites the mark with 888.
                    hit_height[touch_h] = app.map_dat_height[ach_y][pos_x] & KEY_DIR_3;
                    if (hit_height[touch_h] != app.gchr_height[oya][(int)move_point_tbl[muki][touch_h]] && m != 888 && head_flg[touch_h] >= 0 && t_cnt >= 0){
                        m = hit_height[touch_h] - app.gchr_height[oya][(int)move_point_tbl[muki][touch_h]];
                        if (m > 0){
                            if (wlk_atr[touch_h] >= app.atrWlk[1] && wlk_atr[touch_h] <= app.atrWlk[KEY_DIR_8]){
                                if (ed - k >= 6 && (muki & 1) == 1){
                                    head_flg[touch_h] = 99;
                                }else{
                                    ed = k;
                                    t_cnt = -3;
                                }
                            }else if (k > 1 || m != 1){
                                ed = k;
                                t_cnt = -4;
                            }
                            if (m == 1){
                                head_flg[touch_h] = 888;
                            }
                        }else{
                            if (app.oldMapX[touch_h] != ach_y || app.oldMapY[touch_h] != pos_x){
                                if (map_hit[touch_h] != hit_height[touch_h] && ed - k < 6){
                                    ed = k;
                                    t_cnt = -5;
                                }
                                app.oldMapX[touch_h] = ach_y;
                                app.oldMapY[touch_h] = pos_x;
                                map_hit[touch_h] = hit_height[touch_h];
                                h_cnt = 0;
                            }
                            head_flg[touch_h] = 999;
                        }
                    }
                }
            }
            // Only the map-exit break leaves touch_h below 2, so this returns -1.
            if (touch_h < 2){
                i_x = ed_x;
                i_y = ed_y;
                return head_flg[touch_h];
            }
            // hsan_flg drops by one when the step is still clear and either corner's attribute is
            // below atrWlk[KEY_DIR_11]; otherwise it stays at atrWlk[KEY_DIR_11].
            hsan_flg = app.atrWlk[KEY_DIR_11];
            if (t_cnt >= 0){
                if (wlk_atr[0] < app.atrWlk[KEY_DIR_11] || wlk_atr[1] < app.atrWlk[KEY_DIR_11]){
                    hsan_flg = app.atrWlk[KEY_DIR_11] - 1;
                }
            }
            if (t_cnt >= 0){
                if (head_flg[0] == 888 || head_flg[1] == 888){
                    m = 888;
                }
            }
            // h_cnt counts steps on lower ground since the last cell change. A spot there is taken
            // only while h_cnt is 0 or has reached 6, so spots one to five steps past a drop are
            // skipped.
            if (head_flg[0] == 999 || head_flg[1] == 999){
                h_cnt++;
            }
            bool uneven = false;
            // Corners at different heights end the flight at the last accepted spot, when near the
            // end of the path or when both attributes are below atrWlk[KEY_DIR_11]. This happens
            // if hsan_flg kept its value or a one-level rise was seen (returning -4 then).
            // Otherwise the step is just not accepted.
            if (hit_height[0] != hit_height[1]){
                if (ed - k < 6 || wlk_atr[0] < app.atrWlk[KEY_DIR_11] && wlk_atr[1] < app.atrWlk[KEY_DIR_11]){
                    if (hsan_flg == app.atrWlk[KEY_DIR_11] || m == 888){
                        i_x = ed_x;
                        i_y = ed_y;
                        if (m == 888){
                            ret = -4;
                        }
                        break;
                    }
                    uneven = true;
                }
            }
            // A blocked step falls back to the last accepted spot. A level, clear step without a
            // 99 mark becomes the new accepted spot, subject to the h_cnt rule.
            if (!uneven){
                if (t_cnt < 0){
                    i_x = ed_x;
                    i_y = ed_y;
                    if (m == 888){
                        m = 0;
                        ret = -4;
                        break;
                    }
                }else if (hit_height[0] == hit_height[1] && head_flg[0] != 99 && head_flg[1] != 99){
                    if (h_cnt == 0 || h_cnt >= 6){
                        ed_x = i_x;
                        ed_y = i_y;
                    }
                }
            }
            // For directions 1 and 3, a 99 mark reruns index k with h_flg one higher. The probe
            // still advances one step and the remaining count is unchanged, but the raised h_flg
            // turns a later map exit into an ordinary stop. After a one-level rise, ed becomes 7.
            if (head_flg[0] == 99 || head_flg[1] == 99){
                if (muki == 1 || muki == 3){
                    h_flg++;
                    ed--;
                    k--;
                }
            }else if (m == 888){
                ed = 7;
            }
        }
        if (ret < 0){
            return ret;
        }
        // ed * KEY_DIR_3 is the distance covered before the flight ended; anything under one
        // 60-unit cell fails.
        if (ed * KEY_DIR_3 < 60){
            return -5;
        }
        if (i_x == app.gchr_object_x[oya] && i_y == app.gchr_object_y[oya]){
            return -5;
        }
        // i_x/i_y hold the last step's probe, or the last accepted spot when that step was
        // rejected.
        app.throw_chk_pos[0] = (short)(i_x);
        app.throw_chk_pos[1] = (short)(i_y);
        return 1;
    }
    /// <summary>
    /// Resets the per-corner cell tracking that chr_throw_chk_sub uses to detect cell changes, and
    /// clears six ply_act_mov_sub entries.
    /// </summary>
    private void ply_status_init(GameLib app){
        int _i;
        for (_i = 0; _i < 2; _i++){
            app.oldMapX[_i] = app.oldMapY[_i] = 0;
        }
        for (_i = 0; _i < 6; _i++){
            app.ply_act_mov_sub[_i] = 0;
        }
    }
    private bool psh_chk(GameLib app, int num){
        return true;
    }
    /// <summary>
    /// Returns a facing that is free to move in; direction 4 is returned unchanged. Facings 0 to 3
    /// index _spin, whose unit vectors are +x, -y, -x, +y. A blocked facing turns by (muki + i + 1)
    /// &amp; 3, so from 0 with cntMax 4 and every way blocked the tries go 0, 1, 3, 2, and 2 is
    /// returned.
    /// </summary>
    private sbyte get_safe_muki(GameLib app, int num, sbyte muki, int cntMax){
        int i, _speed_, move_x, move_y, bas_spd;
        int rtn_xy = 0;
        int[][] _spin = {new int[]{(int)1, (int)0}, new int[]{(int)0, -1}, new int[]{-1, (int)0}, new int[]{(int)0, (int)1}
        };
        if (muki == (sbyte)4){
            return muki;
        }
        // Characters without a positive base speed probe with KEY_DIR_3.
        if (app.gchr_bas_spd[num] > 0){
            bas_spd = app.gchr_bas_spd[num];
        }else{
            bas_spd = KEY_DIR_3;
        }
        _speed_ = bas_spd;
        for (i = 0; i < cntMax; i++){
            move_x = _spin[(int)muki][0] * (_speed_ * 2);
            move_y = _spin[(int)muki][1] * (_speed_ * 2);
            rtn_xy = mov_hit_chk(app, num, (short)(app.gchr_x[num] + move_x), (short)(app.gchr_y[num] + move_y), muki, 1);
            // A probe at twice the speed is tried first, then one at the speed itself. mov_hit_chk
            // counts as blocked at atrWlk[1] or more, or with bit 8192 set.
            if (rtn_xy >= app.atrWlk[1] || (rtn_xy & 8192) != 0){
                move_x = _spin[(int)muki][0] * _speed_;
                move_y = _spin[(int)muki][1] * _speed_;
                rtn_xy = mov_hit_chk(app, num, (short)(app.gchr_x[num] + move_x), (short)(app.gchr_y[num] + move_y), muki, 1);
                if (rtn_xy >= app.atrWlk[1] || (rtn_xy & 8192) != 0){
                    muki = (sbyte)(muki + i + 1 & 3);
                }else{
                    break;
                }
            }else{
                break;
            }
        }
        return muki;
    }
    /// <summary>
    /// Scans upward from index 0. chr_hit_chk_throw instead scans downward and ignores move type 9.
    /// </summary>
    private int chr_hit_chk(GameLib app, int num, short x, short y, int mod){
        return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
    }
    private int chr_hit_chk_throw(GameLib app, int num, short x, short y, int mod){
        return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
    }
    /// <summary>
    /// Returns the first index, in scan order, whose box holds the point (x, y), or -1. not_chk
    /// names one index to pass over. The player hits nothing while air_ship_ofy is positive.
    /// </summary>
    private int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk){
        if (app.air_ship_ofy > 0 && num == app.plyIdx){
            return -1;
        }
        int direction = 1;
        if (chk_mode == 1){
            direction = 0;
        }
        int bgn, end, max, step, i;
        // Both scan directions end at -1 when nothing is found: descending runs past 0, and
        // ascending's end + 1 is mapped back below. Move type 11 scans only 1 then 0. max is the
        // highest index scanned.
        if (direction == 0){
            bgn = app.eveChrCnt - 1;
            end = 0;
            step = -1;
            max = bgn;
        }else{
            bgn = 0;
            end = app.eveChrCnt - 1;
            step = 1;
            max = end;
        }
        if (app.gchr_move_type[num] == 11){
            bgn = 1;
            end = 0;
            step = -1;
            max = bgn;
        }
        for (i = bgn; ((step > 0 && !(i > end)) || (step < 0 && !(i < end))) != false; i += step){
            if (i == not_chk){
                
            }else if (app.gchr_move_type[i] == 9 && chk_mode != 0){
                
            }else{
                // Skipped pairs are the character itself, the carried ply_act_num, the sub
                // character against the player, and the player against the NPC from ply_npc_get
                // while ply_npc_chk is set.
                if (i != num && i != app.ply_act_num && !(num == app.ply_sub_num && i == app.plyIdx) && !(ply_npc_chk(app) != 0 && ply_npc_get(app) == i && num == app.plyIdx)){
                    // The sub character is passed over unless num has move type 5 or char type 4,
                    // or mod is neither 0 nor 2 with bit 2 of scr_hensu[1394] set. gchr_bur_chr is
                    // ignored while flag 131072 is set on num, and flag2 bit 128 on num turns
                    // every hit off.
                    if (i == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4 && (mod == 0 || mod == 2 || (app.scr_hensu[1394] & 2) == 0)){
                        
                    }else if ((app.gchr_flg[num] & 131072) == 0 || app.gchr_bur_chr[num] != i){
                        if ((app.gchr_flg2[num] & 128) == 0){
                            // When max is 1, the on-screen, alive and flag checks are skipped.
                            if (max == 1 || chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], KEY_ALL_WORK_IDX, 0) != false && (gchr_chk_life(app, i) != false && (app.gchr_flg[i] & KEY_DIR_20) == 0 && (app.gchr_flg2[i] & 128) == 0)){
                                int cor_x = 0;
                                int cor_y = 0;
                                // Move type 9 also tests the point moved back 60 units along its
                                // movement axis by bos_correc_pos. A hit there counts without the
                                // type and height checks below.
                                if (app.gchr_move_type[num] == 9){
                                    cor_x = bos_correc_pos(app, num, 0, x);
                                    cor_y = bos_correc_pos(app, num, 1, y);
                                    if (cor_x != 0){
                                        if (cor_x >= app.gchr_x[i] && cor_x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]){
                                            break;
                                        }
                                    }else if (cor_y != 0 && x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && cor_y >= app.gchr_y[i] && cor_y < app.gchr_y[i] + app.gchr_atr_size_y[i]){
                                        break;
                                    }
                                }
                                // Char types 2 and 9 are not hit by the plain box test. When
                                // either side has the SYS_KEY_BUTTON_OFF flag2 bit, any pair of
                                // corner heights must also match. The target must also have an
                                // image, be type 3, or stand where nul_floor_chk is true.
                                if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]){
                                    int hit_flg = 0;
                                    if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0){
                                        for (int own_pt = 0; own_pt < 4; own_pt++){
                                            for (int oth_pt = 0; oth_pt < 4; oth_pt++){
                                                if (app.gchr_height[num][own_pt] == app.gchr_height[i][oth_pt]){
                                                    hit_flg = 1;
                                                }
                                            }
                                        }
                                    }else{
                                        hit_flg = 1;
                                    }
                                    if (hit_flg != 0 && (app.gchr_image_num[i] != 0 || app.gchr_char_type[i] == 3 || nul_floor_chk(app, app.gchr_x[i], app.gchr_y[i]) != false)){
                                        break;
                                    }
                                }else if (app.gchr_char_type[num] == 1 && mod == 2 && ((app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9) && (x >= app.gchr_x[i] && x < app.gchr_x[i] + app.gchr_atr_size_x[i] && y >= app.gchr_y[i] && y < app.gchr_y[i] + app.gchr_atr_size_y[i]))){
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        if (step > 0 && i > end){
            i = -1;
        }
        return i;
    }
    /// <summary>
    /// Tests num's box placed at (x, y) for overlap with each live character without the KEY_DIR_20
    /// flag, excluding num, ply_act_num, ply_sub_num and types 2 and 9. The comparisons are strict,
    /// so boxes that only share an edge do not count. Scans downward and returns the first index
    /// found, or -1.
    /// </summary>
    private int chr_hit_chk2(GameLib app, int num, int x, int y){
        int i, chr_x, chr_y;
        chr_x = x + app.gchr_atr_size_x[num];
        chr_y = y + app.gchr_atr_size_y[num];
        for (i = (int)app.eveChrCnt - 1; i >= 0; i--){
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num){
                continue;
            }
            int t_x = chr_x;
            int t_y = chr_y;
            if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_20) == 0 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9){
                int i_x = app.gchr_x[i] + app.gchr_atr_size_x[i];
                int i_y = app.gchr_y[i] + app.gchr_atr_size_y[i];
                if (x < i_x && t_x > app.gchr_x[i] && y < i_y && t_y > app.gchr_y[i]){
                    break;
                }
            }
        }
        return i;
    }
    /// <summary>
    /// The range is the mean of the two widths scaled by par percent. With widths 60 and 40 and par
    /// 80 it is 100 / 2 * 80 / 100 = 40, so chk is returned when sub_dis_get between the centres
    /// gives 40 or less. It returns -1 otherwise, or when chk is dead, flagged, or of type 2 or 9.
    /// </summary>
    private int chr_area_hit_chk(GameLib app, int num, int x, int y, int chk, int par){
        int i, tmp_x, tmp_y, nok_x, nok_y, range_2;
        int rtn = -1;
        if (gchr_chk_life(app, chk) && (app.gchr_flg[chk] & KEY_DIR_20) == 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9){
            range_2 = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
            range_2 = range_2 * par / 100;
            tmp_x = x + app.gchr_atr_size_x[num] / 2;
            tmp_y = y + app.gchr_atr_size_y[num] / 2;
            nok_x = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
            nok_y = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
            i = sub_dis_get(app, tmp_x, tmp_y, nok_x, nok_y);
            if (i <= range_2){
                rtn = chk;
            }
        }
        return (rtn);
    }
    /// <summary>
    /// Tracks which player indices are within range of switch character num, one bit each in
    /// scr_flg[6]. Fires num's script event when that set goes from empty to non-empty or back.
    /// </summary>
    private void switch_on_chr_chk(GameLib app, int num){
        int _i, tmp_on;
        int kanshi_on = 0;
        int _f = 0;
        int kanshi_idx = 6;
        int kanshi_num = app.scr_hensu[269 + app.ply_sub_num];
        // Runs only when the player's ply_fmov values equal its gchr position times 65536, that
        // is, with no fractional part; otherwise scr_flg[6] keeps its old value.
        int ply_x = app.gchr_x[app.plyIdx] * 65536;
        int ply_y = app.gchr_y[app.plyIdx] * 65536;
        if (app.ply_fmov_x[app.plyIdx] == ply_x && app.ply_fmov_y[app.plyIdx] == ply_y){
            for (_i = 0; _i < 2; _i++){
                // An index is tested when it is the player; both are tested when scr_hensu[269 +
                // ply_sub_num] is 0 or 1 and bit 2 of scr_hensu[1394] is set. An index whose bit
                // is already set uses 80 percent instead of KEY_DIR_ANA_ALL.
                if (_i == app.plyIdx || (kanshi_num >= 0 && kanshi_num < 2 && (app.scr_hensu[1394] & 2) != 0)){
                    int _par = KEY_DIR_ANA_ALL;
                    if ((app.scr_flg[kanshi_idx] & (int)1 << 1 + _i) != 0){
                        _par = 80;
                    }
                    if (chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], _i, _par) != -1){
                        kanshi_on |= (int)1 << (1 + _i & KEY_DIR_19);
                    }
                    _f = 1;
                }
            }
        }
        // Moving from one index's bit to the other's while the set stays non-empty does not fire.
        // scr_hensu[KEY_DIR_1] is set to 1 before Scr_event_go_chk.
        if (_f != 0){
            tmp_on = -1;
            if (app.scr_flg[kanshi_idx] == 0){
                if (kanshi_on != 0){
                    tmp_on = num;
                }
            }else if (kanshi_on == 0){
                tmp_on = num;
            }
            app.scr_flg[kanshi_idx] = (sbyte)kanshi_on;
            if (tmp_on != -1){
                app.scr_hensu[KEY_DIR_1] = 1;
                Scr_event_go_chk(app, (short)num);
            }
        }
    }
    /// <summary>
    /// Returns 1 while any bit written by switch_on_chr_chk remains in scr_flg[6].
    /// </summary>
    private int eve_switch_on_chk(GameLib app){
        int _i;
        int kanshi_idx = 6;
        _i = 0;
        if (app.scr_flg[kanshi_idx] != 0){
            _i = 1;
        }
        return (_i);
    }
    /// <summary>
    /// Returns the bomb to idle: clearing flag 65536 and setting KEY_DIR_4 stops bomb_chr_think and
    /// lets bomb_mag_init pick it up again.
    /// </summary>
    private void bomb_mag_reset(GameLib app, int num){
        app.gchr_flg[num] &= ~65536;
        app.gchr_flg[num] |= KEY_DIR_4;
    }
    /// <summary>
    /// Lets num pick up the idle bomb (bomb_chr_idx with KEY_DIR_4 set) and returns 1 on pickup.
    /// The player takes it only while the KEY_DIR_0 bit of scr_hensu[1394] is clear, becoming
    /// holder through ply_act_num and setting bit 8. Others take it only while bom_act_pha is 0,
    /// which starts phase 1 for bomb_chr_throw and marks the bomb with flag 65536.
    /// </summary>
    private int bomb_mag_init(GameLib app, int num, int lv){
        int _flg = 0;
        int ptr, ybi, wei;
        int ptype = _flg;
        wei = _flg;
        ybi = _flg;
        ptr = app.bomb_chr_idx;
        if (ptr != -1 && (app.gchr_flg[ptr] & KEY_DIR_4) != 0){
            if (num == app.plyIdx){
                if ((app.scr_hensu[1394] & KEY_DIR_0) == 0){
                    app.ply_act_flg = -1;
                    app.ply_act_num = ptr;
                    app.scr_hensu[1394] |= 8;
                    wei = 3;
                    ybi = 1;
                }
            }else if (app.bom_act_pha == 0){
                app.bom_act_pha = 1;
                app.bom_act_num = (short)(ptr);
                ptype = 65536;
                wei = 3;
                ybi = 1;
            }
        }
        // The bomb's top y is the holder's object y minus the holder's height plus 8. It gets
        // weight 3 and the holder's gchr_str. Clearing 65552 includes flag 65536, so a player-held
        // bomb loses that mark.
        if (ybi != 0){
            int _x = app.gchr_object_x[num];
            int _y = app.gchr_object_y[num] - app.gchr_atr_size_y[num] + 8;
            app.gchr_object_x[ptr] = app.gchr_x[ptr] = (short)(_x);
            app.gchr_object_y[ptr] = app.gchr_y[ptr] = (short)(_y);
            app.gchr_weight[ptr] = (sbyte)(wei);
            app.gchr_str[ptr] = app.gchr_str[num];
            app.gchr_flg[ptr] &= ~65552;
            app.gchr_flg[ptr] |= ptype;
        }
        return (ybi);
    }
    /// <summary>
    /// Fires only while the bomb is active (KEY_DIR_4 clear), not marked 65536, and ply_act_num is
    /// -1, so nothing is released while the player holds anything. It releases every shot in
    /// mag_bom_tbl from the bomb's centre, then returns to idle.
    /// </summary>
    private void bomb_chr_think(GameLib app, int num){
        if ((app.gchr_flg[num] & KEY_DIR_4) == 0){
            int pal = -1;
            int strt = 0;
            if ((app.gchr_flg[num] & 65536) == 0){
                if (app.ply_act_num == -1){
                    pal = app.plyIdx;
                    strt = USER_KEY_BUTTON_MAX;
                }
            }
            if (pal != -1){
                int y, code, i;
                int se = 0;
                // A failed spawn (-1) skips that row. Shots after the first wait 4. A speed factor
                // of 0 becomes 1, and any other value is multiplied by KEY_DIR_20. Sound and
                // effect play once, on the first spawned shot.
                for (i = 0;mag_bom_tbl[0][i][0] != -1; i++){
                    int pos_x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + mag_bom_tbl[0][i][0];
                    int pos_y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2 + mag_bom_tbl[0][i][1];
                    code = time_tama_make(app, (short)pos_x, (short)pos_y, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, app.gchr_str[num], mag_bom_tbl[0][i][2], strt | 329224);
                    if (code != -1){
                        app.tama_efe[code] = (short)(11);
                        app.tama_img[code] = KEY_DIR_21;
                        app.tama_img_pat[code] = 395;
                        app.tama_ofs_chr[code] = -1;
                        if (i != 0){
                            app.tama_wait[code] = 4;
                        }
                        app.tama_deg[code] = mag_bom_tbl[0][i][3];
                        y = mag_bom_tbl[0][i][4];
                        if (y == 0){
                            y = 1;
                        }else{
                            y *= KEY_DIR_20;
                        }
                        app.tama_spd[code] = y;
                        tama_spd_set(app, code, app.tama_deg[code], app.tama_spd[code]);
                        if (se == 0){
                            snd_req_sub(app, KEY_DIR_15, (short)1);
                            efe_set(app, 7, 10, 0, 0, 0);
                            se = 1;
                        }
                    }
                }
                bomb_mag_reset(app, num);
            }
        }
    }
    /// <summary>
    /// Phase 1 of a throw by a non-player holder. The throw distance comes from ply_act_kyori_tbl
    /// by the bomb's weight modulo 10. While no spot is found the phase stays 1, so the next call
    /// retries.
    /// </summary>
    private void bomb_chr_throw(GameLib app, int num){
        if (app.bom_act_pha == 1){
            int pal = app.bomb_chr_idx;
            int kyori = chr_throw_chk_sub(app, pal, ply_act_kyori_tbl[app.gchr_weight[pal] % 10], 0, num);
            if (kyori > 0){
                app.bom_act_mov_pos[0] = app.throw_chk_pos[0];
                app.bom_act_mov_pos[1] = app.throw_chk_pos[1];
                int mu = app.gchr_muki[num];
                app.bom_throw_ofs = 0;
                // Odd facings go to phase 2 with a start point above the holder and an upward
                // speed of -10 for facing 1 or -5 for facing 3.
                if ((mu & 1) == 1){
                    app.bom_act_pha = 2;
                    if (mu == 1){
                        app.bom_act_mov_sub[1] = (short)(app.gchr_y[num] - KEY_ALL_WORK_IDX - KEY_DIR_3);
                        app.bom_act_mov_sub[0] = app.gchr_x[num];
                        app.gchr_spd_y[pal] = (short)(-10);
                    }else if (mu == 3){
                        app.bom_act_mov_sub[0] = app.gchr_x[num];
                        app.bom_act_mov_sub[1] = (short)(app.gchr_y[num] - KEY_DIR_3);
                        app.gchr_spd_y[pal] = (short)(-5);
                    }
                }else{
                    app.bom_act_pha = 3;
                    app.bom_throw_ofs = (short)(app.gchr_y[num] - app.gchr_y[pal]);
                    app.bom_act_ach_cnt = 0;
                    int byo = app.gchr_x[pal] - app.bom_act_mov_pos[0];
                    if (byo < 0){
                        byo *= -1;
                    }
                    byo /= 60;
                    app.bom_act_ach_max = 5;
                    if (byo >= 4){
                        app.bom_act_ach_max = 7;
                    }else if (byo >= 3){
                        app.bom_act_ach_max = 6;
                    }
                    app.gchr_spd_x[pal] = (short)((app.bom_act_mov_pos[0] - app.gchr_object_x[num]) / app.bom_act_ach_max);
                }
                snd_req_sub(app, KEY_DIR_20, (short)1);
            }
        }
    }
    /// <summary>
    /// While KEY_DIR_4 is clear and the count is positive, decrements gchr_think_cnt and clears bit
    /// 5 of gchr_flg. The KEY_DIR_20 flag is OR-ed in on counts 4, 2 and 0, and reaching 0 sets
    /// KEY_DIR_4, after which calls change nothing.
    /// </summary>
    private void tbox_tmp_think(GameLib app, int num){
        if ((app.gchr_flg[num] & KEY_DIR_4) == 0 && app.gchr_think_cnt[num] > 0){
            app.gchr_think_cnt[num]--;
            app.gchr_flg[num] &= ~((int)1 << 5);
            if (app.gchr_think_cnt[num] < 6 && (app.gchr_think_cnt[num] & 1) == 0){
                app.gchr_flg[num] |= KEY_DIR_20;
            }
            if (app.gchr_think_cnt[num] == 0){
                app.gchr_flg[num] |= KEY_DIR_4;
            }
        }
    }
    /// <summary>
    /// Takes pixel coordinates and returns false for cells in the atrWlk[KEY_DIR_9]..atrWlk[3]
    /// range that map_fal_chk treats as a fall, true otherwise.
    /// </summary>
    private bool nul_floor_chk(GameLib app, int x, int y){
        int kind;
        int chr_x = x / 60;
        int chr_y = y / 60;
        kind = app.map_data[chr_x][chr_y] & 4095;
        if (kind >= app.atrWlk[KEY_DIR_9] && kind <= app.atrWlk[3]){
            return (false);
        }
        return (true);
    }
    /// <summary>
    /// Returns the live move-type-5 character under a probe point of num, searching from the top
    /// index down, or -1. The point is num's centre x plus ofsx. For y it is the top plus ofsy when
    /// ofsy is negative, otherwise the bottom minus KEY_DIR_3 plus ofsy, with y2 set to the bottom
    /// as a limit.
    /// </summary>
    private int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy){
        int i,
        x, y1, y2;
        x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
        if (ofsy < 0){
            y1 = app.gchr_y[num] + ofsy;
            y2 = -1;
        }else{
            y1 = app.gchr_y[num] + app.gchr_atr_size_y[num] - KEY_DIR_3 + ofsy;
            y2 = app.gchr_y[num] + app.gchr_atr_size_y[num];
        }
        for (i = (int)app.eveChrCnt - 1; i >= 0; i--){
            if (app.gchr_move_type[i] == 5 && gchr_chk_life(app, i)){
                int _wk, _hk;
                // The player needs the point inside the floor's box, edges included. Its bottom
                // must also be no lower than the floor's bottom plus KEY_DIR_SC_DN, or plus
                // KEY_DIR_3 while now_mov_flg is set. A negative ofsy makes y2 -1, so that limit
                // always holds.
                if (app.plyIdx == num){
                    _wk = app.gchr_atr_size_x[i];
                    _hk = app.gchr_atr_size_y[i];
                    if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + _wk && y1 >= app.gchr_y[i] && y1 <= app.gchr_y[i] + _hk){
                        if (app.now_mov_flg == 0){
                            if (y2 <= app.gchr_y[i] + _hk + KEY_DIR_SC_DN){
                                return i;
                            }
                        }else if (y2 <= app.gchr_y[i] + _hk + KEY_DIR_3){
                            return i;
                        }
                    }
                }else if (app.lif_thw_flg == 0){
                    _wk = app.gchr_atr_size_x[i];
                    _hk = app.gchr_atr_size_y[i];
                    if (x >= app.gchr_x[i] && x <= app.gchr_x[i] + _wk){
                        if (num == app.plyIdx || num == app.ply_sub_num){
                            if (ofsy == 0 && ofsx == 0){
                                if (y1 <= app.gchr_y[i] + _hk / 2){
                                    if (y1 + KEY_DIR_3 >= app.gchr_y[i] && y1 + KEY_DIR_3 <= app.gchr_y[i] + _hk){
                                        return i;
                                    }
                                }else if (y1 - KEY_DIR_3 >= app.gchr_y[i] && y1 - KEY_DIR_3 <= app.gchr_y[i] + _hk / 2 + KEY_DIR_18){
                                    return i;
                                }
                            }else if (y1 + KEY_DIR_3 >= app.gchr_y[i] && y1 + KEY_DIR_3 <= app.gchr_y[i] + _hk){
                                return i;
                            }
                        }else if (y1 + KEY_DIR_3 >= app.gchr_y[i] && y1 + KEY_DIR_3 <= app.gchr_y[i] + _hk){
                            return i;
                        }
                    }
                }else if (app.gchr_char_type[num] == 0){
                    _wk = app.gchr_atr_size_x[i];
                    _hk = app.gchr_atr_size_y[i];
                    if (x > app.gchr_x[i] && x < app.gchr_x[i] + _wk && y1 > app.gchr_y[i] && y1 < app.gchr_y[i] + _hk){
                        return i;
                    }
                }else{
                    return -1;
                }
            }
        }
        return i;
    }
    /// <summary>
    /// Returns 1 when the cell at num's centre and the cell three quarters down its box, in the
    /// same column, both lie in the atrWlk[KEY_DIR_9]..atrWlk[3] range and no cobweb is at the
    /// centre cell. Returns 0 while scr_hensu[3] is KEY_DIR_MENU or ply_ent_flg is set.
    /// </summary>
    private int map_fal_chk(GameLib app, int num){
        int mop, chk_x, chk_y, when0, when1;
        if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0){
            return 0;
        }
        chk_x = (app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
        chk_y = (app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
        mop = map_hit_get(app, num, chk_x, chk_y);
        if (mop >= app.atrWlk[KEY_DIR_9] && mop <= app.atrWlk[3]){
            when0 = (app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
            when1 = map_hit_get(app, num, chk_x, when0);
            if (when1 < app.atrWlk[KEY_DIR_9] || when1 > app.atrWlk[3]){
                return 0;
            }
            if (cobweb_pos_chk(app, chk_x * 60, chk_y * 60) != -1){
                return 0;
            }
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// mod 0 probes the centre of the box moved spd along gchr_move_muki, with one-unit nudges for
    /// directions 1, 2, 4, 5 and 6. It returns spd for tiles above atrWlk[3] up to atrWlk[5] and
    /// half of spd otherwise.
    /// </summary>
    private int mov_srp_chk(GameLib app, int num, int spd, int mod){
        int pot, tmp_x, tmp_y, srp_x, srp_y, direct = mod == 0 ? app.gchr_move_muki[num] : app.gchr_muki[num];
        tmp_x = muki_pos_get2(app, 0, app.gchr_x[num], (sbyte)(direct), spd);
        tmp_y = muki_pos_get2(app, 1, app.gchr_y[num], (sbyte)(direct), spd);
        if (mod == 0){
            if (direct == 1 || direct == 5 || direct == 4){
                tmp_y--;
            }
            if (direct == 2 || direct == 5 || direct == 6){
                tmp_x--;
            }
            if (direct == 4){
                tmp_x++;
            }
            srp_x = tmp_x + app.gchr_atr_size_x[num] / 2;
            srp_y = tmp_y + app.gchr_atr_size_y[num] / 2;
        }else{
            if ((direct & 1) == 0){
                tmp_y += app.gchr_atr_size_y[num] / 2;
            }else{
                tmp_x += app.gchr_atr_size_x[num] / 2;
            }
            if (direct == 0){
                tmp_x += app.gchr_atr_size_x[num] - 1;
            }
            if (direct == 3){
                tmp_y += app.gchr_atr_size_y[num] - 1;
            }
            srp_x = tmp_x;
            srp_y = tmp_y;
        }
        srp_x /= 60;
        srp_y /= 60;
        pot = app.map_data[srp_x][srp_y] & 8447;
        if (mod == 0){
            if (pot > app.atrWlk[3] && pot <= app.atrWlk[5]){
                return (spd);
            }
        }else{
            if (pot > app.atrWlk[3]){
                if ((direct & 1) == 0){
                    spd = app.gchr_x[num] / 60 * 60 - app.gchr_x[num];
                }else{
                    spd = app.gchr_y[num] / 60 * 60 - app.gchr_y[num];
                }
                if (spd < 0){
                    spd *= -1;
                }
                if (direct == 0 || direct == 3){
                    if (spd > 0){
                        spd = 60 - spd;
                    }
                }
            }
            return (spd);
        }
        return (spd / 2);
    }
    /// <summary>
    /// Returns pos - 60 when pos lies beyond num's own coordinate on num's movement axis: cod 0 is
    /// x for even move directions, cod 1 is y for odd ones. Otherwise it returns 0, which
    /// chr_hit_chk_sub reads as no correction.
    /// </summary>
    private int bos_correc_pos(GameLib app, int num, int cod, int pos){
        int ret = 0;
        if (cod == 0 && (app.gchr_move_muki[num] & 1) == 0){
            if (pos - app.gchr_x[num] > 0){
                ret = pos - 60;
            }
        }else if (cod == 1 && (app.gchr_move_muki[num] & 1) == 1){
            if (pos - app.gchr_y[num] > 0){
                ret = pos - 60;
            }
        }
        return ret;
    }
    /// <summary>
    /// Reads the map heights under the four corners of num's object box into gchr_height, in the
    /// order origin, +x, +y, +x+y. Corners outside the map keep their old values, and the
    /// SYS_KEY_BUTTON_MOVE_END flag2 bit freezes all four.
    /// </summary>
    private void chr_height_set(GameLib app, int num){
        if ((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0){
            return;
        }
        int i;
        int size_x = app.gchr_atr_size_x[num] - 1;
        int size_y = app.gchr_atr_size_y[num] - 1;
        for (i = 0; i < 4; i++){
            int pos_x = app.gchr_object_x[num];
            int pos_y = app.gchr_object_y[num];
            switch (i){
            case 1:
                pos_x += size_x;
                break;
            case 2:
                pos_y += size_y;
                break;
            case 3:
                pos_x += size_x;
                pos_y += size_y;
                break;
            }
            int map_x = pos_x / 60;
            int map_y = pos_y / 60;
            if (map_x >= 0 && map_x < app.map_size_x && map_y >= 0 && map_y < app.map_size_y){
                app.gchr_height[num][i] = (sbyte)(app.map_dat_height[map_x][map_y] & KEY_DIR_3);
            }
        }
    }
    /// <summary>
    /// Running total of map_flo_max_tbl[map] over places 0 to pla - 1. pla 0 gives 0, and any mod
    /// other than 0 gives 0.
    /// </summary>
    private int get_map_item_num2(GameLib app, int map, int pla, int mod){
        int id = 0;
        for (int i = 0; i < pla; i++){
            if (mod == 0){
                id += map_flo_max_tbl[map][i];
            }
        }
        return id;
    }
    /// <summary>
    /// Clears KEY_DIR_8 script variables starting at scr_hensu[1474], and scr_hensu[1430].
    /// </summary>
    private void sp_chr_init(GameLib app){
        for (int i = 0; i < KEY_DIR_8; i++){
            app.scr_hensu[1474 + i] = 0;
        }
        app.scr_hensu[1430] = 0;
    }
}
