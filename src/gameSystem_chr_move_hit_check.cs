/*
 * Moves map characters one step at a time and decides what blocks them, using two probes: a
 * 60-unit attribute grid through hit_chk, and a map-cell grid through hit_chk2. gchr_move checks
 * the destination, then either commits a target into gchr_object_x/y or handles the blocked case,
 * which can push a type-4 character. gchr_move_add then steps toward the committed target at up to
 * gchr_spd per axis. chr_idx_search and worp_hit_chk find characters and warp boxes at a point,
 * and worp_hit_para_set copies a warp entry into the worp_chr_idx slot. run_scr drives each call:
 * script, effects, menu and player control first, then every live character's think, move and
 * hit-attribute refresh in index order.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Advances a fixed-point alpha fade. The value is scaled by 4096, and a speed of 0 means idle.
    /// Example: now=0, obj=409600, spd=40960 reaches the target after 10 calls, leaving gchr_alpha
    /// at 100.
    /// </summary>
    void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        if (moveChrIdx == -1) return;
        if (app.move_alpha_spd[moveChrIdx] == 0) return;
        app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
        // Clamps on overshoot in either direction and zeroes the speed, so later calls return
        // early at the check above.
        if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx])
            || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
        {
            app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
            app.move_alpha_spd[moveChrIdx] = 0;
        }
        app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);
    }

    /// <summary>
    /// A negative code replays gchr_old_move. Only -2 also zeroes movesize and speed, which skips
    /// the whole collision block below, so no new target is set.
    /// </summary>
    void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int hit = 0, hit_1p = 0, hitTmp = -1;
        short x, y, bx, by;
        short moveX = 0, moveY = 0;
        int i;
        int atr;
        int uabArea = 0;
        sbyte muki = 0;
        int tmpY = 0, tmpX = 0;
        int worpNowDis = 0;
        short ntrDisX, ntrDisY;

        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        app.gchr_spd[num] = (short)speed;
        x = app.gchr_x[num];
        y = app.gchr_y[num];
        // Codes carrying KEY_DIR_4 bits skip the position offset. The low bits pick one of eight
        // offsets: 0 is +x, 1 is -y, 2 is -x and 3 is +y. Diagonals 4-7 move both axes but rewrite
        // code to 0 or 2, so the facing stays horizontal.
        if ((code & KEY_DIR_4) == 0)
        {
            uabArea = code & KEY_DIR_3;
            switch (code & KEY_DIR_3)
            {
                case 0: x += movesize; bx = (short)(x + movesize); tmpX = movesize; break;
                case 1: y -= movesize; by = y; tmpY = -movesize; break;
                case 2: x -= movesize; bx = x; tmpX = -movesize; break;
                case 3: y += movesize; by = (short)(y + movesize); tmpY = movesize; break;
                case 4: x += movesize; y -= movesize; code = 0; moveY = -1; break;
                case 5: x -= movesize; y -= movesize; code = 2; moveY = -1; break;
                case 6: x -= movesize; y += movesize; code = 2; moveY = 1; break;
                case 7: x += movesize; y += movesize; code = 0; moveY = 1; break;
            }
        }
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_3);
        // Flag 0x80 freezes gchr_muki, while gchr_move_muki always follows the move.
        if ((app.gchr_flg[num] & 0x80) == 0) app.gchr_muki[num] = (sbyte)(code & KEY_DIR_3);
        muki = app.gchr_muki[num];
        if ((app.gchr_flg[num] & (0x1000 | 0x800)) != 0) muki = app.gchr_move_muki[num];
        // Collision and target commit run only for codes without KEY_DIR_4 bits and a nonzero
        // speed.
        if ((code & KEY_DIR_4) == 0 && speed != 0)
        {
            code &= KEY_DIR_3;
            // Only when chrSiz is at most 1 is the destination probed. For larger sizes, hit and
            // hit_1p stay 0 and the move is committed below.
            if (chrSiz <= 1)
            {
                by = y;
                bx = x;
                if (app.gchr_move_muki[num] == 0) bx += movesize;
                else if (app.gchr_move_muki[num] == 3) by += movesize;
                // x and y already hold the destination here, so the probe reads the cell being
                // entered. get_muki_atr then keeps only the bits for the move's axis.
                hit = hit_chk(app, x, y, 0, 0);
                hit_1p = get_muki_atr(app, hit, app.gchr_move_muki[num]);
                // While scr_flg[KEY_DIR_25] is set, the player's blocking comes from map_data
                // instead. 85 equals 0x55, so it always fails the commit test below, and 0 always
                // passes it.
                if ((num == app.plyIdx) && (app.scr_flg[KEY_DIR_25] != 0))
                {
                    if ((app.scr_flg[KEY_DIR_25] == 1) || (app.scr_flg[KEY_DIR_25] == 4))
                    {
                        // In sub-modes 1 and 4, a cell counts as passable only if no character
                        // blocks it (types 2, 11 and KEY_DIR_0 are ignored) and its map value lies
                        // between KEY_DIR_ASTER and KEY_DIR_ANA_ALL.
                        int tmpChr = chr_idx_search(app, app.plyIdx, x, y, 0);
                        if ((tmpChr == -1) || (app.gchr_char_type[tmpChr] == 2) || (app.gchr_char_type[tmpChr] == 11) || (app.gchr_char_type[tmpChr] == KEY_DIR_0))
                        {
                            hitTmp = hit_chk2(app, x, y, 0, 0);
                            if (hitTmp >= KEY_DIR_ASTER && hitTmp <= KEY_DIR_ANA_ALL) hit = hit_1p = 0;
                            else hit = 85;
                        }
                        else hit = 85;
                    }
                    else
                    {
                        hit = hit_chk2(app, x, y, 0, 0);
                        // In the other sub-modes, only a cell value of exactly 60 blocks.
                        if (hit >= 60 && hit <= 60) hit = 85;
                        else hit = hit_1p = 0;
                    }
                }
                // A type-1 character that meets a warp hit (SYS_KEY_BUTTON_ON) or a type 2 or
                // KEY_DIR_0 character gets the 170 bits added. 170 shares no bits with 0x55, so
                // this alone does not fail the commit test.
                if ((app.gchr_char_type[num] == 1) && ((hit & 170) == 0))
                {
                    i = chr_idx_search(app, num, x, y, 0);
                    if ((i == SYS_KEY_BUTTON_ON) || ((i != -1) && ((app.gchr_char_type[i] == 2) || (app.gchr_char_type[i] == KEY_DIR_0))))
                        hit |= 170;
                }
            }
            // flg 2, which run_scr passes for scripted moves, and the listed character types
            // ignore the direction-specific bits in hit_1p.
            if ((hit_1p & 10) == 0 || (flg == 2) || (app.gchr_char_type[num] == 2) || (app.gchr_char_type[num] == 9) || (app.gchr_char_type[num] == 10) || (app.gchr_char_type[num] == 11) || (app.gchr_char_type[num] == KEY_DIR_0))
            {
                // Flag 0x40000 lets the character commit through cells whose hit value has 0x55
                // bits set.
                if (((hit & 0x55) == 0) || ((app.gchr_flg[num] & 0x40000) != 0))
                {
                    // hit_chk returns SYS_KEY_BUTTON_ON for positions outside its grid, so the
                    // move is dropped without touching any state.
                    if (hit == SYS_KEY_BUTTON_ON) return;
                    if (num == app.plyIdx) app.player_walk_end_flg |= 2;
                    // The direction is stored before the target so a later negative code can
                    // repeat this move.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = x;
                    app.gchr_object_y[num] = y;
                    if ((app.gchr_char_type[num] != 2) && (app.gchr_char_type[num] != 11) && (app.gchr_char_type[num] != KEY_DIR_0))
                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                    // Takes the first step immediately. An encounter check follows only when that
                    // step already lands the player on the target.
                    gchr_move_add(app, num);
                    if ((num == app.plyIdx) && (app.gchr_x[num] == app.gchr_object_x[num]) && (app.gchr_y[num] == app.gchr_object_y[num]) && (mov_yuka_chk(app, app.plyIdx) == 0)) encounter_chk(app);
                }
                else
                {
                    // Blocked: gchr_stp_cnt counts failed attempts, capped at 80.
                    if (app.gchr_stp_cnt[num] < 80) app.gchr_stp_cnt[num]++;
                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        // A nonzero worpWalk is reset to 1 and marks walk-end bit 4, ending the
                        // warp walk.
                        if (app.worpWalk != 0)
                        {
                            app.worpWalk = 1;
                            app.player_walk_end_flg |= 4;
                        }
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                if (app.gchr_stp_cnt[num] < 80) app.gchr_stp_cnt[num]++;
                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    // Mode 1 looks 60 units ahead of the player's facing.
                    int chrNum2 = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                    if ((chrNum2 != -1) && ((app.gchr_flg[app.plyIdx] & (0x80 | 0x40)) == 0))
                    {
                        // A live type-1 character in front stops everything, including the push.
                        if ((app.gchr_char_type[chrNum2] == 1) && (app.gchr_hp[chrNum2] > 0)) return;
                        if ((app.gchr_char_type[chrNum2] == 4) && (app.gchr_muki[chrNum2] != 0))
                        {
                            // The push needs a Manhattan distance of at most 60. For example,
                            // dx=60 and dy=0 gives 60 and qualifies, while dx=60 and dy=60 gives
                            // 120 and does not.
                            ntrDisX = (short)(app.gchr_x[chrNum2] - app.gchr_x[app.plyIdx]);
                            if (ntrDisX < 0) ntrDisX *= -1;
                            ntrDisY = (short)(app.gchr_y[chrNum2] - app.gchr_y[app.plyIdx]);
                            if (ntrDisY < 0) ntrDisY *= -1;
                            ntrDisX += ntrDisY;
                            if (ntrDisX <= 60)
                            {
                                // Both the player and the pushed character are moved 60 units
                                // along code. The push happens only if the cell beyond the pushed
                                // character reads 0.
                                short xx = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
                                short yy = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
                                x = muki_pos_get(app, 0, app.gchr_x[chrNum2], code, 60);
                                y = muki_pos_get(app, 1, app.gchr_y[chrNum2], code, 60);
                                hit = hit_chk(app, x, y, 0, 0);
                                if (hit == 0)
                                {
                                    app.player_walk_end_flg |= 2;
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = xx;
                                    app.gchr_object_y[num] = yy;
                                    set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                    // Setting think_cnt to 1 on both characters and recording
                                    // pshChr makes gchr_move_add hold the pushed character for one
                                    // call.
                                    app.gchr_think_cnt[num] = 1;
                                    app.pshChr = chrNum2;
                                    app.gchr_think_cnt[app.pshChr] = 1;
                                    app.gchr_spd[app.pshChr] = KEY_DIR_3;
                                    app.gchr_ang[app.pshChr] = 0;
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_object_x[app.pshChr] = x;
                                    app.gchr_object_y[app.pshChr] = y;
                                    set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 2 once the character sits on its target and 255 while still moving or held.
    /// </summary>
    int gchr_move_add(GameLib app, int num)
    {
        int ret = 2;
        // The pushed character waits while its think_cnt counts down to 0.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        short dsx, dsy;
        // dsx and dsy keep the signed distance, while bMvX and bMvY are clamped by magnitude and
        // then given the sign back. Example: x=100, target=130, spd=12 moves x to 112 and returns
        // 255.
        short bMvX = dsx = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        short bMvY = dsy = (short)(app.gchr_object_y[num] - app.gchr_y[num]);

        if (bMvX < 0) bMvX *= -1;
        if (bMvY < 0) bMvY *= -1;
        if (bMvX > app.gchr_spd[num]) bMvX = app.gchr_spd[num];
        if (bMvY > app.gchr_spd[num]) bMvY = app.gchr_spd[num];
        if (dsx < 0) bMvX *= -1;
        if (dsy < 0) bMvY *= -1;
        app.gchr_x[num] += bMvX;
        app.gchr_y[num] += bMvY;
        gctrl_play_pos_set(app, num);
        if ((app.gchr_x[num] != app.gchr_object_x[num]) || (app.gchr_y[num] != app.gchr_object_y[num])) ret = 255;
        if (ret == 2)
        {
            // Walk-end bit 4 marks that the player has arrived.
            if (num == app.plyIdx) app.player_walk_end_flg |= 4;
        }
        return ret;
    }

    /// <summary>
    /// Selects the hit bits for one facing using shifts and the KEY_DIR_0 and KEY_DIR_3 masks.
    /// Facings outside 0-3 yield 0.
    /// </summary>
    int get_muki_atr(GameLib app, int hit, int muki)
    {
        int uab = 0;
        switch (muki)
        {
            case 0: uab = (hit >> 2 & KEY_DIR_0) | (hit & 3); break;
            case 1: uab = (hit >> 4 & KEY_DIR_3); break;
            case 2: uab = (hit >> 4 & KEY_DIR_0) | (hit >> 2 & 3); break;
            case 3: uab = (hit & KEY_DIR_3); break;
        }
        return uab;
    }

    void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
    {
    }

    /// <summary>
    /// Converts pixels to map cells, offsets by chrDis cells toward muki, and stores the cell's
    /// pixel origin in hitX/hitY even when the result is out of range. Integer division truncates
    /// toward zero, so pixels from -1 to -(map_cel_size-1) fall in cell 0.
    /// </summary>
    int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
        y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);
        app.hitX = (short)(x * app.map_cel_size);
        app.hitY = (short)(y * app.map_cel_size);
        // Out-of-map cells read as 255. Inside the map, only the low byte of map_data counts.
        if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y) return 255;
        return app.map_data[x][y] & 255;
    }

    /// <summary>
    /// Same probe on a fixed 60-pixel grid twice as wide and tall as the map. Positions off that
    /// grid return SYS_KEY_BUTTON_ON.
    /// </summary>
    int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        x = muki_pos_get(app, 0, (short)(x / 60), muki, chrDis / 60);
        y = muki_pos_get(app, 1, (short)(y / 60), muki, chrDis / 60);
        app.hitX = (short)(x * 60);
        app.hitY = (short)(y * 60);
        if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2) return SYS_KEY_BUTTON_ON;
        int uab = get_atr_data(app, x * 60, y * 60);
        return uab;
    }

    short get_atr_data(GameLib app, int x, int y)
    {
        return 0;
    }

    /// <summary>
    /// Returns 1 if any sampled cell's low byte equals ptn. Mode 0 steps columns by 2 and rows by
    /// 1, and other modes step both by 2. Example: size 2x1 samples 4 cells in mode 0 and 2
    /// otherwise. Indexes are unchecked, so the area must lie inside map_data.
    /// </summary>
    int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
    {
        x /= app.map_cel_size;
        y /= app.map_cel_size;
        if (mode == 0)
        {
            int a, b;
            for (a = 0; a < size_x * 2; a += 2)
            {
                for (b = 0; b < size_y * 2; b++)
                {
                    if ((app.map_data[x + a][y + b] & 255) == ptn) return 1;
                }
            }
        }
        else
        {
            int a, b;
            for (a = 0; a < size_x * 2; a += 2)
            {
                for (b = 0; b < size_y * 2; b += 2)
                {
                    if ((app.map_data[x + a][y + b] & 255) == ptn) return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Modes 0 and 3 test the given point, and other modes test 60 units ahead. Outside modes 0, 3
    /// and 5, a search happens only when the probe has 170 bits.
    /// </summary>
    int talk_chk(GameLib app, short x, short y, sbyte muki, int mode)
    {
        if ((mode != 0) && (mode != 3))
        {
            x = muki_pos_get(app, 0, x, muki, 60);
            y = muki_pos_get(app, 1, y, muki, 60);
        }
        int hit = hit_chk(app, x, y, 0, 0);
        if ((mode == 0) || (mode == 3) || (mode == 5) || ((hit & 170) != 0))
        {
            int chrIdx = chr_idx_search(app, app.plyIdx, x, y, mode);
            if (chrIdx != -1)
            {
                // Modes 0 and 3 accept only types 2, 11, 9, 10 and KEY_DIR_0, and every other mode
                // accepts only the remaining types.
                if (((mode != 0) && (mode != 3) && (app.gchr_char_type[chrIdx] != 2) && (app.gchr_char_type[chrIdx] != 11) && (app.gchr_char_type[chrIdx] != 9) && (app.gchr_char_type[chrIdx] != 10) && (app.gchr_char_type[chrIdx] != KEY_DIR_0))
                    || (((mode == 0) || (mode == 3)) && ((app.gchr_char_type[chrIdx] == 2) || (app.gchr_char_type[chrIdx] == 11) || (app.gchr_char_type[chrIdx] == 9) || (app.gchr_char_type[chrIdx] == 10) || (app.gchr_char_type[chrIdx] == KEY_DIR_0))))
                    return chrIdx;
            }
        }
        return -1;
    }

    /// <summary>
    /// True when the warp entry's offset from the point lies strictly between -24 and KEY_DIR_12 on
    /// both axes.
    /// </summary>
    bool worp_hani_chk(GameLib app, int x, int y, int i)
    {
        int a = app.worp_x[i] - x;
        int b = app.worp_y[i] - y;
        if (a > -24 && a < KEY_DIR_12 && b > -24 && b < KEY_DIR_12) return true;
        return false;
    }

    int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
    {
        // Non-player characters that are not type 1, and the player while scr_flg[KEY_DIR_25] is
        // set, never warp. Their call also writes KEY_DIR_5 into the warp slot's flag.
        if (((num != app.plyIdx) && (app.gchr_char_type[num] != 1)) || ((num == app.plyIdx) && (app.scr_flg[KEY_DIR_25] != 0)))
        {
            app.gchr_flg[app.worp_chr_idx] = KEY_DIR_5;
            return -1;
        }
        for (int i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                // A hit needs the character's box fully inside the entry's box, or in mode 1 only
                // nearness by worp_hani_chk. Entries with worp_flg 0 are skipped.
                if ((x >= app.worp_x[i] && (x + app.gchr_atr_size_x[num]) <= (app.worp_x[i] + app.worp_atr_size_x[i]) && y >= app.worp_y[i] && (y + app.gchr_atr_size_y[num]) <= (app.worp_y[i] + app.worp_atr_size_y[i])) || (mode == 1 && worp_hani_chk(app, x, y, i)))
                {
                    // Type 1 gets the entry index. Others get the shared warp slot, with the entry
                    // remembered in worp_hit_idx for worp_hit_para_set.
                    if (app.gchr_char_type[num] == 1) return i;
                    app.worp_hit_idx = i;
                    return app.worp_chr_idx;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Loads entry worp_hit_idx into the worp_chr_idx character. Current, target, old and make
    /// positions are set equal, so gchr_move_add sees no pending move.
    /// </summary>
    void worp_hit_para_set(GameLib app)
    {
        int cnt = app.worp_hit_idx;
        app.gchr_flg[app.worp_chr_idx] = 1;
        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[cnt];
        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[cnt];
        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[cnt];
        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[cnt];
        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[cnt];
        app.worp_snd_flg = 1;
        app.makParCnt = app.worp_para_cnt[cnt];
        int loop = app.makParCnt;
        for (int a = 0; a < loop; a++) app.makParDat[a] = app.worp_para[cnt][a];
        // worp_map_name is stored minus 1, so 0 means none. Example: 5 stores 4, and results
        // between 1 and KEY_DIR_0 are also copied to scr_hensu[1114].
        if (app.worp_map_name[cnt] > 0)
        {
            app.scr_hensu[260] = (short)(app.worp_map_name[cnt] - 1);
            if ((app.scr_hensu[260] <= KEY_DIR_0) && (app.scr_hensu[260] != 0)) app.scr_hensu[1114] = app.scr_hensu[260];
        }
        if (app.worp_bit_num[cnt] > 0)
        {
            app.scr_hensu[268] = app.worp_bit_num[cnt];
            // The bit for worp_bit_num is set only if sint_bit_get reports it clear.
            if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[cnt]) == 0)
                sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[cnt], 1);
        }
    }

    void worp_chr_clr(GameLib app)
    {
        // Only slots 1 to 114 are flagged.
        if ((app.worp_chr_idx > 0) && (app.worp_chr_idx < 115)) app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_4;
    }

    /// <summary>
    /// Returns the first matching live character, -1 for none, or SYS_KEY_BUTTON_ON for a type-1
    /// searcher standing in a warp box.
    /// </summary>
    int chr_idx_search(GameLib app, int my, short x, short y, int mode)
    {
        int i, loop, add;
        int worpHit = -1;

        if ((mode == 0) || (mode == 4))
        {
            worpHit = worp_hit_chk(app, my, x, y, 0);
            if ((worpHit >= 0) && (app.gchr_char_type[my] == 1)) return SYS_KEY_BUTTON_ON;
        }
        // Modes 0, 3 and 4 scan from the highest index down, so on overlap the later character
        // wins. Other modes scan upward.
        if ((mode != 0) && (mode != 3) && (mode != 4))
        {
            i = 0;
            add = 1;
            loop = app.eveChrCnt;
        }
        else
        {
            i = app.eveChrCnt - 1;
            add = -1;
            loop = -1;
        }
        do
        {
            bool chk = false;
            // Modes 2 and above (except 3 and 4) match by distance under 60 between points offset
            // by KEY_DIR_18.
            if ((mode > 1) && (mode != 3) && (mode != 4))
            {
                int dis = sub_dis_get(app, x + KEY_DIR_18, y + KEY_DIR_18, app.gchr_x[i] + KEY_DIR_18, app.gchr_y[i] + KEY_DIR_18);
                if (dis < 60) chk = true;
            }
            else
            {
                // A warp hit returns the warp slot. Mode 4 only reports it, and other modes load
                // its parameters unless it equals ply_atr_now_eve, so standing on the same warp
                // does not reload it.
                if ((worpHit >= 0) && (i == worpHit))
                {
                    if ((mode != 4) && (worpHit != app.ply_atr_now_eve)) worp_hit_para_set(app);
                    return worpHit;
                }
                // Box tests use gchr_object_x/y, the committed targets, so a moving character
                // already occupies its destination.
                if (x >= app.gchr_object_x[i] && (x + app.gchr_atr_size_x[my]) <= (app.gchr_object_x[i] + app.gchr_atr_size_x[i]) && y >= app.gchr_object_y[i] && (y + app.gchr_atr_size_y[my]) <= (app.gchr_object_y[i] + app.gchr_atr_size_y[i]))
                    chk = true;
            }
            if ((i != my) && gchr_chk_life(app, i) && ((app.gchr_flg[i] & KEY_DIR_20) == 0) && chk)
            {
                return i;
            }
            i += add;
        }
        while (i != loop);
        return -1;
    }

    /// <summary>
    /// Moves pos by size when muki's axis (parity) matches cod. Facing 0 gives +x, 1 gives -y, 2
    /// gives -x and 3 gives +y.
    /// </summary>
    short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size)
    {
        if ((muki & 1) == cod)
        {
            if ((muki + 1 & 2) == 0) pos += (short)size;
            else pos -= (short)size;
        }
        return pos;
    }

    void run_scr(GameLib app)
    {
        int j;
        int ctrlFlg = 0;
        int eventCnt;

        // Returns early when there are no characters, and also while an effect wait phase is
        // active; phase 2 first advances to 3.
        run_scr_work_clr(app);
        scr_go(app, 0);
        if (app.eveChrCnt == 0) return;
        if (app.efe_wait_pha != 0)
        {
            if (app.efe_wait_pha == 2) efe_wait_set(app, 3);
            disp_efe_ctrl(app);
            app.map_rewrite_flg = 1;
            return;
        }
        // A queued NPC event starts only when no script runs, walk-end flags are not 7, and the
        // player sits on its target. Until then the request stays queued.
        if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
        {
            app.scr_hensu[3] = 0;
            app.scr_hensu[10] = 200;
            app.scr_hensu[11] = (short)app.npc_eve_req;
            app.scr_hensu[0] = 4;
            app.scr_flg[KEY_DIR_24] = 1;
            app.npc_eve_req = -1;
        }
        fukidasi_ctrl(app, 100);
        // While the script lock is off, the first handler that claims the call (menu, running
        // effect or shop) returns before player control.
        if (!Scr_lock_chk(app))
        {
            if (app.encounter_init_flg != 0)
            {
                if (app.map_emy_flg != 0) encounter_init(app);
                app.encounter_init_flg = 0;
            }
            if (shared_data.mnuFlg != 0)
            {
                if (shared_data.mnuFlg == KEY_DIR_20) app.map_rewrite_flg = 1;
                menu_ctrl(app);
                return;
            }
            if ((app.scr_msg_wait == 0) && (app.efe_draw_flg != 0) && ((app.efe_draw_flg & 0x80) == 0))
            {
                disp_efe_ctrl(app);
                app.map_rewrite_flg = 1;
                app.cptDrw &= ~8;
                // Effect drawing repeats on each call until bit 0x80 appears. Map effect mode 1
                // then switches gamPha.
                if ((app.efe_draw_flg & 0x80) != 0)
                {
                    switch (app.map_effect_mode)
                    {
                        case 1: shared_data.gamPha = KEY_DIR_20; break;
                        case 2: break;
                    }
                    app.map_effect_mode = 0;
                    app.efe_draw_flg = 0;
                }
                return;
            }
            if (app.scr_hensu[301] != 0)
            {
                if (app.shop_sel_flg < 11) app.sftKeyChg = 3;
                select_shop_item(app, app.scr_hensu[301]);
                return;
            }
            gctrl_player_main(app);
            if (app.scr_msg_wait != 0) ply_next_pos_init(app);
        }
        else
        {
            ply_next_pos_init(app);
        }
        if (shared_data.mnuFlg != 0) return;
        int loop;
        int rebuildFlg = 0;
        app.map_rewrite_flg = 1;
        // When locked, the player is thought about like any other character.
        if (Scr_lock_chk(app))
        {
            ctrlFlg = 1;
        }
        view_scrl_ctrl(app);
        eventCnt = 0;
        for (j = 0; j < app.eveChrCnt; j++)
        {
            if (app.gchr_flg[j] != 0)
            {
                loop = 0;
                // Outside a lock, the player gets gchr_think only when move_play_chk allows it.
                // gchr_think runs if move_char_chk passes or no message is showing.
                if (j != app.plyIdx || ctrlFlg != 0 || move_play_chk(app, j))
                {
                    loop = 1;
                    if (move_char_chk(app, j) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
                    {
                        loop = gchr_think(app, j, 0);
                        if (j == app.plyIdx) app.map_rewrite_flg = 1;
                    }
                }
                // Scripted moves apply only when thinking did not claim the character. Explicit
                // coordinates set the target directly, and a code is sent through gchr_move with
                // flg 2.
                if (loop == 0 && chr_mov_code_get(app, j) != false)
                {
                    if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
                    {
                        app.gchr_object_x[j] = app.chr_mov_x;
                        app.gchr_object_y[j] = app.chr_mov_y;
                        app.gchr_spd[j] = app.chr_mov_spd;
                    }
                    else
                    {
                        gchr_move(app, j, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
                    }
                }
                if ((app.gchr_flg[j] & KEY_DIR_SHARP) == 0)
                {
                    // Marks are cleared at the old target before gchr_cnt_ctrl runs and set again
                    // at the new one, so the old target's mark is removed before the new target's
                    // is written. KEY_DIR_SHARP is re-tested after gchr_cnt_ctrl.
                    if ((app.gchr_char_type[j] != 2) && (app.gchr_char_type[j] != 11) && (app.gchr_char_type[j] != KEY_DIR_0))
                        set_hit_atr(app, app.gchr_old_x[j], app.gchr_old_y[j], app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], false);
                    if (rebuildFlg == 0) gchr_cnt_ctrl(app, j);
                    if ((app.gchr_char_type[j] != 2) && (app.gchr_char_type[j] != 11) && (app.gchr_char_type[j] != KEY_DIR_0) && ((app.gchr_flg[j] & KEY_DIR_SHARP) == 0))
                    {
                        // A character with flag 8 and hp of 0 or less leaves no mark unless
                        // scr_flg[KEY_DIR_3] is set.
                        if (app.scr_flg[KEY_DIR_3] != 0 || (app.gchr_flg[j] & 8) == 0 || app.gchr_hp[j] > 0)
                            set_hit_atr(app, app.gchr_object_x[j], app.gchr_object_y[j], app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], true);
                    }
                }
                // gchr_old_x/y becomes this call's target, so the next call clears the right
                // position.
                app.gchr_old_x[j] = app.gchr_object_x[j];
                app.gchr_old_y[j] = app.gchr_object_y[j];
            }
        }
    }
}
