public partial class gameSystem
{
    /// <summary>
    /// Indexed by the corner codes of the first two recorded warp corners in talk_chk_sub; the
    /// value (0 to 3) picks which edge of the character is snapped to a cell boundary for
    /// chr_eve_pos.
    /// </summary>
    int[][] chr_ver_chk_tbl;
    /// <summary>
    /// Per direction, an x,y offset added to the player's object position when ply_jump_chk probes
    /// ahead from the second leading corner.
    /// </summary>
    int[][] jmp_chk_hosei_tbl;
    // By direction (0-3 as move_point_tbl2; 4 right-up, 5 left-up, 6 left-down, 7 right-down): the corners on the leading edge, two or three.
    short[][] move_point_tbl = { new short[] { 1, 3 }, new short[] { 0, 1 }, new short[] { 0, 2 }, new short[] { 2, 3 }, new short[] { 1, 0, 3 }, new short[] { 0, 1, 2 }, new short[] { 2, 0, 3 }, new short[] { 3, 1, 2 } };
    /// <summary>
    /// When nonzero in mode 3, talk_chk_sub accepts third-band attribute cells inside a KEY_DIR_12
    /// by KEY_DIR_28 window instead of KEY_DIR_4 by KEY_DIR_4.
    /// </summary>
    int warp_chk_flg;
    /// <summary>
    /// Tests the leading corners of character num at proposed position x,y when moving in direction
    /// vec. It returns the resulting attribute with bit 16384 cleared, 63 when walkable corners
    /// would stand at different heights, or 0 for move type 5. Bit 8192 in the result marks a block
    /// found by the extra checks rather than by the map value, and with mod 0 a passable move also
    /// stores the new corner heights.
    /// </summary>
    private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
    {
        int idx, chkX, chkY, oldX, oldY, pointCnt, mapX, mapY, sizeX, sizeY, ignoreHgt, atr, hgtDiff, hitIdx;
        // Per-corner attribute and height, three slots because diagonals test three corners.
        int[] pointAtr = new int[3];
        int[] pointHgt = new int[3];
        // Move type 5 skips every map, height and character test.
        if (app.gchr_move_type[num] == 5)
        {
            return 0;
        }
        // Diagonal directions (vec 4 to 7) have three leading corners in move_point_tbl, straight
        // ones two.
        pointCnt = 2;
        if (vec >= 4)
        {
            pointCnt = 3;
        }
        // Minus one so the corner offsets land on the last unit inside the box: a width of 40
        // gives offset 39, so the right corner of x=100 is 139.
        sizeX = app.gchr_atr_size_x[num] - 1;
        sizeY = app.gchr_atr_size_y[num] - 1;
        hgtDiff = -1;
        atr = ignoreHgt = 0;
        // Move type 11 ignores height differences between the character's corners and the cells.
        if (app.gchr_move_type[num] == 11)
        {
            ignoreHgt = 1;
        }
        idx = 0;
        for (; idx < pointCnt; idx++)
        {
            chkX = x;
            chkY = y;
            oldX = app.gchr_object_x[num];
            oldY = app.gchr_object_y[num];
            // Corner code 0 adds nothing, 1 adds the width, 2 the height, 3 both; so bit 1 means a
            // right corner and bit 2 a bottom corner. The same offset is applied to the current
            // object position so old and new corner positions match.
            switch (move_point_tbl[(int)vec][idx])
            {
                case 1:
                    chkX += sizeX;
                    oldX += sizeX;
                    break;
                case 2:
                    chkY += sizeY;
                    oldY += sizeY;
                    break;
                case 3:
                    chkX += sizeX;
                    chkY += sizeY;
                    oldX += sizeX;
                    oldY += sizeY;
                    break;
            }
            // A map cell covers 60 units, so x=125 lies in cell 2.
            mapX = chkX / 60;
            mapY = chkY / 60;
            // Negative coordinates are rejected before the division result is trusted, because
            // integer division truncates toward zero and -30/60 would otherwise read as cell 0.
            if (chkX < 0 || chkY < 0 || map_over_chk(app, num, mapX, mapY))
            {
                // Leaving the map counts as atrWlk[1], which the blocking test after the band
                // checks treats as solid.
                atr = app.atrWlk[1];
                break;
            }
            atr = pointAtr[idx] = map_hit_get(app, num, mapX, mapY);
            // hgtDiff first holds the cell's height bits; it only becomes a difference inside the
            // next branch.
            hgtDiff = app.map_dat_height[mapX][mapY] & KEY_DIR_3;
            // The character's remembered height is indexed by corner code, not by loop index.
            pointHgt[idx] = app.gchr_height[num][(int)move_point_tbl[(int)vec][idx]];
            // When stored and cell height differ, the difference is stored minus cell. A negative
            // value (a higher cell) rereads the attribute from the cell under the old corner
            // position before taking the absolute value. Only a difference of exactly 1 with that
            // attribute in [atrWlkStiStart, atrWlk[KEY_DIR_11]) lets the corner step and records
            // the cell height. Example: stored 2 and cell 1 give 1, so the corner steps; stored 0
            // and cell 2 give -2, then 2, so it is blocked.
            if (pointHgt[idx] != hgtDiff && ignoreHgt == 0)
            {
                hgtDiff = pointHgt[idx] - hgtDiff;
                if (hgtDiff < 0)
                {
                    pointAtr[idx] = map_hit_get(app, num, oldX / 60, oldY / 60);
                    hgtDiff *= -1;
                }
                if (hgtDiff != 1 || pointAtr[idx] < app.atrWlkStiStart || pointAtr[idx] >= app.atrWlk[KEY_DIR_11])
                {
                    atr = app.atrWlk[1];
                }
                else
                {
                    pointHgt[idx] = (sbyte)(app.map_dat_height[mapX][mapY] & KEY_DIR_3);
                }
            }
            // Character type 4 is stopped by any attribute below atrWlk[KEY_DIR_11], tagged with
            // bit 8192.
            if (app.gchr_char_type[num] == 4 && atr < app.atrWlk[KEY_DIR_11])
            {
                atr |= 8192;
                break;
            }
            // Attributes above atrWlk[KEY_DIR_10] go to partial-cell tests. The hedge band ends at
            // atrWlk[11], or, when that is 0, at the first nonzero of atrWlk[10] and atrWlk[9].
            if (atr > app.atrWlk[KEY_DIR_10])
            {
                int limit = app.atrWlk[11];
                if (limit == 0)
                {
                    for (int k = 10; limit == 0 && k > 8; k--)
                    {
                        limit = app.atrWlk[k];
                    }
                }
                // Hedge, L-shaped and block bands are tried in that order, each only when its
                // count is positive. A -1 from a sub-check means the corner misses the solid part.
                // Then atr &= 8192 keeps only bit 8192 and drops the map value, so the corner
                // passes unless that bit was already set. Hedge and L tests use old and new corner
                // positions; the block test uses the whole box at x,y.
                if (atr <= limit && app.atrCnt_hedge_hit > 0)
                {
                    if (hedge_hit_chk(app, atr, move_point_tbl[(int)vec][idx], oldX, oldY, chkX, chkY, mapX, mapY) < 0)
                    {
                        atr &= 8192;
                    }
                }
                else if (atr <= app.atrWlk[KEY_DIR_3] && app.atrCnt_L_hit > 0)
                {
                    if (L_hit_chk(app, atr, move_point_tbl[(int)vec][idx], oldX, oldY, chkX, chkY, mapX, mapY) < 0)
                    {
                        atr &= 8192;
                    }
                }
                else if (atr <= app.atrWlk[KEY_DIR_7] && app.atrCnt_blk_hit > 0 && blk_hit_chk(app, atr, move_point_tbl[(int)vec][idx], x, y, sizeX, sizeY, mapX, mapY) < 0)
                {
                    atr &= 8192;
                }
            }
            // The corner blocks if its value reaches atrWlk[1] or carries bit 8192; every path
            // below breaks out of the corner loop.
            if (atr >= app.atrWlk[1] || (atr & 8192) != 0)
            {
                // A type 0 character blocked by the map on its first corner in a straight
                // direction also probes its second corner. A character there sets ply_hit_mst and
                // turns the result into exactly 8192; otherwise a zero from gctrl_ex_worp_hit_chk
                // adds bit 8192.
                if (app.gchr_char_type[num] == 0 && (atr & 8192) == 0 && idx == 0 && vec <= 3)
                {
                    chkX = x;
                    chkY = y;
                    switch (move_point_tbl[(int)vec][1])
                    {
                        case 1:
                            chkX += sizeX;
                            break;
                        case 2:
                            chkY += sizeY;
                            break;
                        case 3:
                            chkX += sizeX;
                            chkY += sizeY;
                            break;
                    }
                    if (chr_hit_chk(app, num, (short)chkX, (short)chkY, 0) > 0)
                    {
                        app.ply_hit_mst = 1;
                        atr = 8192;
                    }
                    else if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0)
                    {
                        atr |= 8192;
                    }
                }
                break;
            }
            // Type 1 characters (except move type 9) treat the range from atrWlk[KEY_DIR_9] to
            // atrWlk[3] as blocked. They also look up a cobweb at the cell's origin in units.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 && app.atrWlk[KEY_DIR_9] <= atr && app.atrWlk[3] > 0 && atr <= app.atrWlk[3])
            {
                atr = app.atrWlk[1];
                gameSystem.COBWEB_TCB cobweb = pos_cobweb_tcb_get(app, mapX * 60, mapY * 60);
                if (cobweb != null && cobweb.ptn_mem != -1)
                {
                    // A cobweb whose ptn is already set returns atrWlk[KEY_DIR_11] at once. That
                    // skips the height commit and the final mask.
                    if (cobweb.ptn != -1)
                    {
                        atr = app.atrWlk[KEY_DIR_11];
                        return atr;
                    }
                    // Otherwise the cobweb's ptn is restored from ptn_mem, but only when gchr_spc
                    // is 0.
                    if (app.gchr_spc[num] == 0)
                    {
                        cobweb.ptn = cobweb.ptn_mem;
                    }
                }
                break;
            }
            // Another character at the corner (mode 2 search) blocks with bit 8192. When the
            // player runs into a type 1 character, ply_hit_mst is set as well.
            if ((hitIdx = chr_hit_chk(app, num, (short)chkX, (short)chkY, 2)) >= 0)
            {
                if (num == app.plyIdx && app.gchr_char_type[hitIdx] == 1)
                {
                    app.ply_hit_mst = 1;
                }
                atr |= 8192;
                break;
            }
            if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0)
            {
                atr |= 8192;
                break;
            }
        }
        // This is reached with a passable value only after every corner was examined, since each
        // earlier break leaves a blocking value.
        if (atr < app.atrWlk[1] && (atr & 8192) == 0)
        {
            idx = 1;
            for (; idx < pointCnt; idx++)
            {
                // Corner 0 and any other corner both at or above atrWlk[KEY_DIR_11] with different
                // heights give 63. For example, heights 1 and 0 on a straight move would split the
                // character across a step.
                if (pointAtr[0] >= app.atrWlk[KEY_DIR_11] && pointAtr[idx] >= app.atrWlk[KEY_DIR_11] && pointHgt[0] != pointHgt[idx])
                {
                    return 63;
                }
            }
            // Only mod 0 writes the accepted heights back by corner code; other mod values only
            // test.
            if (mod == 0)
            {
                idx = 0;
                for (; idx < pointCnt; idx++)
                {
                    app.gchr_height[num][(int)move_point_tbl[(int)vec][idx]] = (sbyte)pointHgt[idx];
                }
            }
        }
        // -16385 is the complement of 16384, so only that bit is cleared from the result.
        return atr & -16385;
    }
    /// <summary>
    /// Resets all four corner heights of num to the height bits of the cell containing x,y.
    /// </summary>
    private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y)
    {
        int idx;
        sbyte hgt = (sbyte)(app.map_dat_height[x / 60][y / 60] & KEY_DIR_3);
        for (idx = 0; idx < 4; idx++)
        {
            app.gchr_height[num][idx] = hgt;
        }
    }
    private int talk_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode)
    {
        // Passes -1 as the excluded character and -1 as the distance limit, so the limit is
        // computed from the sizes.
        int ret = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
        // On a hit outside mode 99, characters 0 and 1 keep chr_eve_pos as their fall position;
        // talk_chk_sub writes chr_eve_pos only in mode 3.
        if (mode != 99 && ret > 0 && num < 2)
        {
            app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
        }
        return ret;
    }
    /// <summary>
    /// Collects candidates at the character's corner points and returns the nearest one, or -1. In
    /// modes 3 and 99 it returns a map attribute, filtered per attribute band. In other modes it
    /// returns a character index, where mode 1 first shifts the position one speed step ahead along
    /// vec.
    /// </summary>
    private int talk_chk_sub(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
    {
        int hitKind, idx, chkX, chkY, hit, htCnt, mapX, mapY, cenX, cenY, sizeX, sizeY, warpCnt, floorCnt, effectOn, found, dis, minDis, pointCnt, point, floDis;
        // Per point: [0] is the attribute or character index (-1 for none), [1] and [2] a cell or
        // corner position, and [3] is 0 for a map cell, 1 for a character, 2 for the character
        // matching worp_chr_idx.
        int[][] hitTbl = new int[4][];
        int disX, disY;
        // Holds corner codes of accepted warp corners in acceptance order, filled by htCnt rather
        // than by point index; 4 means empty.
        sbyte[] warpPoint = new sbyte[4];
        idx = 0;
        for (; idx < 4; idx++)
        {
            hitTbl[idx] = new int[4];
        }
        int selX, selY;
        selX = selY = 0;
        sizeX = app.gchr_atr_size_x[num] - 1;
        sizeY = app.gchr_atr_size_y[num] - 1;
        effectOn = 0;
        htCnt = 0;
        floorCnt = 0;
        warpCnt = 0;
        found = 0;
        floDis = -1;
        pointCnt = 2;
        if (mode == 1)
        {
            x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
            y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
        }
        if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
        {
            effectOn = 1;
        }
        // Mode 3 and up, flag 32768 or player 0's active effect switch to four points along the
        // facing direction and read the floor distance. Otherwise a diagonal outside mode 0 uses
        // three points, and the rest two.
        if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || effectOn != 0)
        {
            pointCnt = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            floDis = mov_flo_dis_chk(app, num, 0, 0);
        }
        else if (vec >= 4 && mode != 0)
        {
            pointCnt = 3;
        }
        idx = 0;
        int tgtW, tgtH;
        for (; idx < pointCnt; idx++)
        {
            chkX = x;
            chkY = y;
            // Reset before the bounds test, so skipped off-map points stay empty.
            hitTbl[idx][0] = -1;
            warpPoint[idx] = 4;
            // Four-point scans use move_point_tbl2 with the direction masked to 0 to 3.
            point = pointCnt == 4 ? move_point_tbl2[vec & 3][idx] : move_point_tbl[(int)vec][idx];
            switch (point)
            {
                case 1:
                    chkX += sizeX;
                    break;
                case 2:
                    chkY += sizeY;
                    break;
                case 3:
                    chkX += sizeX;
                    chkY += sizeY;
                    break;
            }
            mapX = chkX / 60;
            mapY = chkY / 60;
            if (mapX < 0 || mapX >= app.map_size_x || mapY < 0 || mapY >= app.map_size_y)
            {
                continue;
            }
            if (mode == 3 || mode == 99)
            {
                hit = map_hit_get(app, num, mapX, mapY);
                if (hit > 0)
                {
                    // Only attributes from atrWlk[KEY_DIR_9] to atrWlk[7] qualify. When atrWlk[7]
                    // is 0, the upper end is atrWlk[3] or atrWlk[5] instead.
                    if (hit >= app.atrWlk[KEY_DIR_9] && hit <= app.atrWlk[7] || app.atrWlk[7] == 0 && hit >= app.atrWlk[KEY_DIR_9] && (hit <= app.atrWlk[3] || hit <= app.atrWlk[5]))
                    {
                        // The centre comes from the current position, or from x,y in mode 99, then
                        // moves down a quarter of the height. For a 40 by 40 box at (100,100) the
                        // centre is (120,130).
                        if (mode != 99)
                        {
                            cenX = app.gchr_x[num] + (sizeX + 1) / 2;
                            cenY = app.gchr_y[num] + (sizeY + 1) / 2;
                        }
                        else
                        {
                            cenX = x + (sizeX + 1) / 2;
                            cenY = y + (sizeY + 1) / 2;
                        }
                        cenY += (sizeY + 1) / 4;
                        // Distances are measured per axis to a point KEY_DIR_18 units into the
                        // cell.
                        int cellCenY = mapY * 60 + KEY_DIR_18;
                        disX = sub_dis_get2(app, cenX, 0, mapX * 60 + KEY_DIR_18, 0);
                        disY = sub_dis_get2(app, 0, cenY, 0, cellCenY);
                        // The first band (up to atrWlk[3]) sets worp_on_flg. A floor entry
                        // recorded at point 0 is dropped when this is found at point 1, and a
                        // positive floor distance stops the scan.
                        if (hit <= app.atrWlk[3])
                        {
                            app.worp_on_flg = 1;
                            if (idx == 1 && floorCnt > 0)
                            {
                                hitTbl[0][0] = -1;
                            }
                            if (floDis > 0)
                            {
                                break;
                            }
                            int limX, limY;
                            // Characters 0 and 1 use KEY_DIR_3 as the tolerance while now_mov_flg
                            // is set and KEY_DIR_18 otherwise; other characters always use
                            // KEY_DIR_18.
                            if (num < 2)
                            {
                                if (app.now_mov_flg > 0)
                                {
                                    limX = KEY_DIR_3;
                                    limY = KEY_DIR_3;
                                }
                                else
                                {
                                    limX = KEY_DIR_18;
                                    limY = KEY_DIR_18;
                                }
                            }
                            else
                            {
                                limX = limY = KEY_DIR_18;
                            }
                            // After one warp corner is accepted, later ones skip the distance
                            // test.
                            if (disX <= limX && disY <= limY || warpCnt > 0)
                            {
                                warpPoint[htCnt] = (sbyte)point;
                                htCnt++;
                                hitTbl[idx][0] = hit;
                                hitTbl[idx][1] = mapX;
                                hitTbl[idx][2] = mapY;
                                hitTbl[idx][3] = 0;
                                found = 1;
                                warpCnt++;
                                // The player gains an extra count when accepted at a non-first
                                // point with the count still below 2, so accepting at point 1
                                // first gives a count of 2.
                                if (num == app.plyIdx && idx > 0 && warpCnt < 2)
                                {
                                    warpCnt++;
                                }
                            }
                        }
                        else if (hit <= app.atrWlk[5])
                        {
                            // A floor cell at the first point of a two- or three-point scan
                            // restarts the loop with four points along the facing direction; idx
                            // -1 becomes 0 after the increment.
                            if (idx == 0 && pointCnt != 4)
                            {
                                if (vec >= 4)
                                {
                                    vec = (sbyte)(app.gchr_muki[num] & 3);
                                }
                                pointCnt = 4;
                                idx = -1;
                            }
                            else if (idx == 0 || floorCnt > 0)
                            {
                                // Floor points count only while they run unbroken from point 0. A
                                // gap resets the count and, unless a warp was seen, clears found.
                                hitTbl[idx][0] = hit;
                                hitTbl[idx][1] = mapX;
                                hitTbl[idx][2] = mapY;
                                hitTbl[idx][3] = 0;
                                found = 1;
                                floorCnt++;
                            }
                            else
                            {
                                if (warpCnt == 0)
                                {
                                    found = 0;
                                }
                                floorCnt = 0;
                            }
                        }
                        else if (hit <= app.atrWlk[7])
                        {
                            // A third-band cell inside the window is recorded and ends the scan.
                            if (mode == 3 && warp_chk_flg != 0)
                            {
                                if (disX <= KEY_DIR_12 && disY <= KEY_DIR_28)
                                {
                                    hitTbl[idx][0] = hit;
                                    hitTbl[idx][1] = mapX;
                                    hitTbl[idx][2] = mapY;
                                    hitTbl[idx][3] = 0;
                                    found = 1;
                                    break;
                                }
                            }
                            else if (disX <= KEY_DIR_4 && disY <= KEY_DIR_4)
                            {
                                hitTbl[idx][0] = hit;
                                hitTbl[idx][1] = mapX;
                                hitTbl[idx][2] = mapY;
                                hitTbl[idx][3] = 0;
                                found = 1;
                                break;
                            }
                        }
                    }
                }
            }
            else if (mode != 99)
            {
                // worp_ret is reset before each search so a later value other than -1 comes from
                // this point's search.
                app.worp_ret = -1;
                // Mode 0, or a cell with bit 8192 in map_data, uses the indexed search. Mode 0
                // then keeps only type 2 or 9 characters and other modes reject them, and the
                // target must pass chk_scr_area.
                if (mode == 0 || (app.map_data[mapX][mapY] & 8192) != 0)
                {
                    hit = gctrl_chr_idx_search(app, num, (short)chkX, (short)chkY, 128 | mode);
                    if (hit != -1)
                    {
                        if (mode != 0 && app.gchr_char_type[hit] != 2 && app.gchr_char_type[hit] != 9 || mode == 0 && (app.gchr_char_type[hit] == 2 || app.gchr_char_type[hit] == 9))
                        {
                            if (chk_scr_area(app, hit, (int)app.gchr_x[hit], (int)app.gchr_y[hit], 0, 0))
                            {
                                found = 1;
                                hitTbl[idx][3] = 1;
                                if (app.worp_ret != -1 && app.worp_chr_idx == hit)
                                {
                                    hitTbl[idx][3] = 2;
                                }
                                hitTbl[idx][0] = hit;
                                hitTbl[idx][1] = chkX;
                                hitTbl[idx][2] = chkY;
                            }
                        }
                    }
                }
                else if ((hit = chr_hit_chk_sub(app, num, (short)chkX, (short)chkY, 0, 0, not_chk)) > 0)
                {
                    found = 1;
                    hitTbl[idx][3] = 1;
                    if (app.worp_ret != -1 && app.worp_chr_idx == hit)
                    {
                        hitTbl[idx][3] = 2;
                    }
                    hitTbl[idx][0] = hit;
                    hitTbl[idx][1] = chkX;
                    hitTbl[idx][2] = chkY;
                }
            }
        }
        // With nothing found the nearest-candidate pass is skipped.
        if (found <= 0)
        {
            return -1;
        }
        // A dist of -1 is replaced by the touching distance for the first candidate: for a 40 by
        // 40 character against a 60 by 60 cell, sub_dis_get from (0,0) to (50,50). Later
        // candidates must be strictly closer.
        minDis = dist;
        hit = -1;
        hitKind = -1;
        cenX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        cenY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        idx = 0;
        for (; idx < pointCnt; idx++)
        {
            int tgt = hitTbl[idx][0];
            if (tgt == -1)
            {
                continue;
            }
            // Map entries are measured to the cell's origin with a 60 by 60 size; character
            // entries use the target's object position and size.
            if (mode == 99 || mode == 3 || hitTbl[idx][3] == 0)
            {
                chkX = hitTbl[idx][1] * 60;
                chkY = hitTbl[idx][2] * 60;
                tgtW = 60;
                tgtH = 60;
            }
            else
            {
                chkX = app.gchr_object_x[tgt];
                chkY = app.gchr_object_y[tgt];
                tgtW = app.gchr_atr_size_x[tgt];
                tgtH = app.gchr_atr_size_y[tgt];
            }
            if (minDis == -1)
            {
                int sumW = app.gchr_atr_size_x[num] / 2 + tgtW / 2;
                int sumH = app.gchr_atr_size_y[num] / 2 + tgtH / 2;
                minDis = sub_dis_get(app, 0, 0, sumW, sumH);
            }
            dis = sub_dis_get(app, cenX, cenY, chkX + tgtW / 2, chkY + tgtH / 2);
            if (dis >= 0 && dis < minDis)
            {
                minDis = dis;
                hit = tgt;
                hitKind = hitTbl[idx][3];
                // Mode 3 records the chosen cell's origin as the event position.
                if (mode == 3)
                {
                    app.chr_eve_pos_x = (short)chkX;
                    app.chr_eve_pos_y = (short)chkY;
                }
                selX = chkX;
                selY = chkY;
            }
        }
        if (mode == 3 || mode == 99)
        {
            // A warp result is cancelled when a cobweb sits at the selected position. Otherwise
            // four or more warp counts put the event position at the character itself. With two to
            // three counts and two recorded corners, one axis is snapped to a cell boundary
            // instead: case 0 with x=130 and sizeX 39 gives (169/60)*60 = 120.
            if (hit <= app.atrWlk[3])
            {
                if (cobweb_pos_chk(app, selX, selY) != -1)
                {
                    return -1;
                }
                if (mode == 3)
                {
                    if (warpCnt >= 4)
                    {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                    }
                    else if (warpCnt > 1 && warpPoint[0] < 4 && warpPoint[1] < 4)
                    {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                        point = chr_ver_chk_tbl[(int)warpPoint[0]][(int)warpPoint[1]];
                        switch (point)
                        {
                            case 0:
                                app.chr_eve_pos_x = (short)((app.gchr_x[num] + sizeX) / 60 * 60);
                                break;
                            case 1:
                                app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
                                break;
                            case 2:
                                app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
                                break;
                            case 3:
                                app.chr_eve_pos_y = (short)((app.gchr_y[num] + sizeY) / 60 * 60);
                                break;
                        }
                    }
                }
            }
            else if (hit <= app.atrWlk[5])
            {
                // A floor result needs all four points for vec 0 or 2 and at least two otherwise.
                if (vec == 2 || vec == 0)
                {
                    if (floorCnt < 4)
                    {
                        hit = -1;
                    }
                }
                else if (floorCnt < 2)
                {
                    hit = -1;
                }
            }
        }
        else if (hit != -1 && hitKind > 0)
        {
            // Touching a type 2 or 9 target with move type 5 sets flag 32768 on the player. That
            // flag makes the next scan use four points.
            if (app.gchr_char_type[hit] == 2 || app.gchr_char_type[hit] == 9)
            {
                if (app.gchr_move_type[hit] == 5)
                {
                    if (num == app.plyIdx)
                    {
                        app.gchr_flg[num] |= 32768;
                    }
                }
                else if (hitKind == 2)
                {
                    // A warp-matched target is kept only when the caller's centre lies within the
                    // target's half-size on both axes.
                    int difX, difY, tgtCenX, tgtCenY;
                    int halfW = app.gchr_atr_size_x[hit] / 2;
                    int halfH = app.gchr_atr_size_y[hit] / 2;
                    tgtCenX = app.gchr_x[hit] + halfW;
                    tgtCenY = app.gchr_y[hit] + halfH;
                    difX = cenX - tgtCenX;
                    if (difX < 0)
                    {
                        difX *= -1;
                    }
                    difY = cenY - tgtCenY;
                    if (difY < 0)
                    {
                        difY *= -1;
                    }
                    if (difX > halfW || difY > halfH)
                    {
                        hit = -1;
                    }
                }
            }
            else if (app.gchr_char_type[hit] != 1 && minDis > app.gchr_atr_size_x[hit] + 7 && minDis > app.gchr_atr_size_y[hit] + 7 && app.gchr_weight[hit] % 10 == 0)
            {
                // Other targets except type 1 are dropped when the distance exceeds both sizes
                // plus 7 and the weight is a multiple of 10.
                hit = -1;
            }
        }
        return hit;
    }
    /// <summary>
    /// Returns 1 when vec and the facing direction have the same lowest bit, so vec 2 with facing 0
    /// gives 1 and vec 1 with facing 2 gives 0.
    /// </summary>
    private int muki_floor_chk(gameSystem.GameLib app, int num, int vec)
    {
        if ((vec & 1) != (app.gchr_muki[num] & 1))
        {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// Scans four points along vec &amp; 3 and skips first-band cells. With flg 1 it returns 1 once
    /// four floor-band points are counted. With flg 2 it returns 1 at the first third-band point,
    /// unless the low byte of atrWlk[7] reads as -1. It returns 0 otherwise.
    /// </summary>
    private int map_floor_chk(gameSystem.GameLib app, int num, int x, int y, int vec, int flg)
    {
        int idx, chkX, chkY;
        int floorCnt = 0;
        int atr;
        int sizeX = app.gchr_atr_size_x[num] - 1;
        int sizeY = app.gchr_atr_size_y[num] - 1;
        for (idx = 0; idx < 4; idx++)
        {
            chkX = x;
            chkY = y;
            switch (move_point_tbl2[vec & 3][idx])
            {
                case 1:
                    chkX += sizeX;
                    break;
                case 2:
                    chkY += sizeY;
                    break;
                case 3:
                    chkX += sizeX;
                    chkY += sizeY;
                    break;
            }
            atr = app.map_data[chkX / 60][chkY / 60] & 4095;
            if (atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[7] || app.atrWlk[7] == 0 && atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[3])
            {
                if (atr <= app.atrWlk[3])
                {
                    continue;
                }
                if (atr <= app.atrWlk[5])
                {
                    floorCnt++;
                    if (flg == 1 && floorCnt >= 4)
                    {
                        return 1;
                    }
                }
                else if ((sbyte)app.atrWlk[7] != -1 && atr <= app.atrWlk[7] && flg == 2)
                {
                    return 1;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Sorts the old and new corner positions so sou is the low end of the swept range on each
    /// axis. It then tests the strip of the cell picked by bands atrWlk[8] to atrWlk[11]. It
    /// returns -1 when the corner passes the strip, and toti otherwise.
    /// </summary>
    private int hedge_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
    {
        int tmp;
        if (souX > disX)
        {
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if (souY > disY)
        {
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        // Band 8 is the strip from the cell top to KEY_DIR_3 below it. A miss passes for top
        // corners (bit 2 clear) or when the swept range starts more than 60 below the strip. For a
        // cell at row 3 the strip starts at 180.
        if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
        {
            if (souY > mapY + KEY_DIR_3 || disY < mapY)
            {
                if ((point & 2) == 0 || souY - (mapY + KEY_DIR_3) > 60)
                {
                    return -1;
                }
            }
        }
        else if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
        {
            // Band 9 is the lower strip from KEY_DIR_18 to 60. A miss passes for bottom corners or
            // when the strip lies more than 60 beyond the range start.
            if (souY > mapY + 60 || disY < mapY + KEY_DIR_18)
            {
                if ((point & 2) == 2 || mapY + KEY_DIR_18 - souY > 60)
                {
                    return -1;
                }
            }
        }
        else if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
        {
            // Bands 10 and 11 repeat the same tests on x with bit 1, the right-corner bit, for the
            // left and right strips.
            if (souX > mapX + KEY_DIR_3 || disX < mapX)
            {
                if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60)
                {
                    return -1;
                }
            }
        }
        else if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
        {
            if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
            {
                if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60)
                {
                    return -1;
                }
            }
        }
        return toti;
    }
    /// <summary>
    /// For L-shaped cells, the corner passes only when it misses both the horizontal strip and the
    /// vertical strip. The horizontal strip is top for band KEY_DIR_1 and bottom for band
    /// KEY_DIR_3. The vertical strip is left up to atrWlk[KEY_DIR_0] or atrWlk[14], and right
    /// beyond.
    /// </summary>
    private int L_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
    {
        int tmp;
        if (souX > disX)
        {
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if (souY > disY)
        {
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
        {
            if (souY > mapY + KEY_DIR_3 || disY < mapY)
            {
                if ((point & 2) == 0 || souY - (mapY + KEY_DIR_3) > 60)
                {
                    if (toti <= app.atrWlk[KEY_DIR_0])
                    {
                        if (souX > mapX + KEY_DIR_3 || disX < mapX)
                        {
                            if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60)
                            {
                                return -1;
                            }
                        }
                    }
                    else if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
                    {
                        if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60)
                        {
                            return -1;
                        }
                    }
                }
            }
        }
        else if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
        {
            if (souY > mapY + 60 || disY < mapY + KEY_DIR_18)
            {
                if ((point & 2) == 2 || mapY + KEY_DIR_18 - souY > 60)
                {
                    if (toti <= app.atrWlk[14])
                    {
                        if (souX > mapX + KEY_DIR_3 || disX < mapX)
                        {
                            if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60)
                            {
                                return -1;
                            }
                        }
                    }
                    else if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
                    {
                        if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60)
                        {
                            return -1;
                        }
                    }
                }
            }
        }
        return toti;
    }
    /// <summary>
    /// Tests the character's whole box from x to x+sizX and y to y+sizY against one quadrant of the
    /// cell, chosen by bands KEY_DIR_4 to KEY_DIR_7. It returns -1 when they do not overlap.
    /// </summary>
    private int blk_hit_chk(gameSystem.GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY)
    {
        mapX *= 60;
        mapY *= 60;
        if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
        {
            if (x > mapX + KEY_DIR_3 || x + sizX < mapX || y > mapY + KEY_DIR_3 || y + sizY < mapY)
            {
                return -1;
            }
        }
        else if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
        {
            if (x > mapX + 60 || x + sizX < mapX + KEY_DIR_18 || y > mapY + KEY_DIR_3 || y + sizY < mapY)
            {
                return -1;
            }
        }
        else if (toti <= app.atrWlk[KEY_DIR_6] && app.atrWlkCnt[KEY_DIR_6] > 0)
        {
            if (x > mapX + KEY_DIR_3 || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + KEY_DIR_18)
            {
                return -1;
            }
        }
        else if (toti <= app.atrWlk[KEY_DIR_7] && app.atrWlkCnt[KEY_DIR_7] > 0)
        {
            if (x > mapX + 60 || x + sizX < mapX + KEY_DIR_18 || y > mapY + 60 || y + sizY < mapY + KEY_DIR_18)
            {
                return -1;
            }
        }
        return toti;
    }
    /// <summary>
    /// Decides whether the player can jump from x,y along vec. It returns -1 for no jump, -2 for
    /// blocked, -3 when a character is in the landing path, and 1 or 2 for a jump. A positive
    /// result stores the landing target in the player's ply_act_mov_pos slot.
    /// </summary>
    private int ply_jump_chk(gameSystem.GameLib app, int x, int y, sbyte vec)
    {
        int idx, step, chkX, chkY, landX, landY, sizeX, sizeY, mapX, mapY, atr, hgtDiff, stepCnt, jumpDist, ret;
        int[] pointHgt = new int[2];
        ret = -1;
        if (app.plyIdx == 0 && app.ply_efe_num >= 0)
        {
            return -1;
        }
        sizeX = app.gchr_atr_size_x[app.plyIdx] - 1;
        sizeY = app.gchr_atr_size_y[app.plyIdx] - 1;
        landY = 0;
        landX = 0;
        jumpDist = 0;
        stepCnt = 0;
        mapY = 0;
        mapX = 0;
        // stepCnt counts in two digits: units for corners that found a lower landing cell, tens
        // for corners whose stored height is above the cell.
        for (idx = 0; idx < 2; idx++)
        {
            chkX = x;
            chkY = y;
            // jumpDist is reset to 1 for each corner, so a later corner overrides an earlier one.
            step = jumpDist = 1;
            switch (move_point_tbl[(int)vec][idx])
            {
                case 1:
                    chkX += sizeX;
                    break;
                case 2:
                    chkY += sizeY;
                    break;
                case 3:
                    chkX += sizeX;
                    chkY += sizeY;
                    break;
            }
            mapX = chkX / 60;
            mapY = chkY / 60;
            landX = chkX;
            landY = chkY;
            if (chkX < 0 || chkY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
            {
                break;
            }
            atr = app.map_data[mapX][mapY] & 4095;
            // Jumping is refused when atrWlk[KEY_DIR_8] equals 599, when the cell is above that
            // band, or on an even direction into a blocking cell.
            if (app.atrWlk[KEY_DIR_8] == 599 || atr > app.atrWlk[KEY_DIR_8] || (vec & 1) == 0 && atr >= app.atrWlk[1])
            {
                ret = -2;
                break;
            }
            hgtDiff = app.map_dat_height[mapX][mapY] & KEY_DIR_3;
            pointHgt[idx] = app.gchr_height[app.plyIdx][(int)move_point_tbl[(int)vec][idx]];
            if (pointHgt[idx] != hgtDiff)
            {
                hgtDiff = pointHgt[idx] - hgtDiff;
                if (hgtDiff < 0)
                {
                    // Only odd directions facing a blocking cell within the KEY_DIR_8 band may
                    // look ahead; anything else returns -1.
                    if ((vec & 1) == 1 && atr >= app.atrWlk[1] && atr <= app.atrWlk[KEY_DIR_8])
                    {
                        // Walks up to two cells along vec from the object position, offset for the
                        // second corner. Off-map or blocking cells past the band give -2. A cell
                        // lower than the corner height counts a landing; otherwise -1.
                        while (true)
                        {
                            ret = 0;
                            int baseX = app.gchr_object_x[app.plyIdx];
                            int baseY = app.gchr_object_y[app.plyIdx];
                            if (idx > 0)
                            {
                                baseX += jmp_chk_hosei_tbl[(int)vec][0];
                                baseY += jmp_chk_hosei_tbl[(int)vec][1];
                            }
                            landX = muki_pos_get(app, 0, (short)baseX, vec, 60 * step);
                            landY = muki_pos_get(app, 1, (short)baseY, vec, 60 * step);
                            mapX = landX / 60;
                            mapY = landY / 60;
                            if (landX < 0 || landY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
                            {
                                ret = -2;
                                break;
                            }
                            atr = app.map_data[mapX][mapY] & 4095;
                            if (atr >= app.atrWlk[1])
                            {
                                if (atr <= app.atrWlk[KEY_DIR_8])
                                {
                                    step++;
                                    if (step <= 2)
                                    {
                                        continue;
                                    }
                                }
                                ret = -2;
                                break;
                            }
                            if (pointHgt[idx] - (app.map_dat_height[mapX][mapY] & KEY_DIR_3) > 0)
                            {
                                stepCnt++;
                                break;
                            }
                            ret = -1;
                            break;
                        }
                        if (ret < 0)
                        {
                            break;
                        }
                        // The landing point lies step-1 cells ahead of the corner.
                        landX = muki_pos_get(app, 0, (short)chkX, vec, 60 * (step - 1));
                        landY = muki_pos_get(app, 1, (short)chkY, vec, 60 * (step - 1));
                        // Both corners finding a landing (units 2) makes a jump of step cells.
                        if (stepCnt % 10 == 2)
                        {
                            jumpDist = step;
                            ret = 1;
                        }
                    }
                    else
                    {
                        ret = -1;
                        break;
                    }
                }
                else
                {
                    // When a second corner is also higher than its cell, the result becomes 2:
                    // tens 1 before this increment, then 2.
                    if (stepCnt / 10 == 1)
                    {
                        ret = 2;
                    }
                    stepCnt += 10;
                }
            }
            // Four points spaced KEY_DIR_3 apart from the landing point must be free of
            // characters.
            step = 0;
            for (; step < 4; step++)
            {
                chkX = muki_pos_get(app, 0, (short)landX, vec, KEY_DIR_3 * step);
                chkY = muki_pos_get(app, 1, (short)landY, vec, KEY_DIR_3 * step);
                if (chr_hit_chk(app, app.plyIdx, (short)chkX, (short)chkY, 0) >= 0)
                {
                    ret = -3;
                    break;
                }
            }
            if (ret == -3)
            {
                break;
            }
        }
        // A result of 2 also needs both corners at the same stored height.
        if (ret == 2 && pointHgt[0] != pointHgt[1])
        {
            ret = -1;
        }
        if (ret > 0)
        {
            // Slot (plyIdx+1)*2 holds the x, the next index the y, each moved 60 units per jump
            // cell.
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jumpDist);
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jumpDist);
        }
        return ret;
    }
    /// <summary>
    /// Returns 1 when a thrown or thrown-at character with index 2 or above, other than num, is
    /// within KEY_DIR_ANA_ALL on both axes of num during action flags 6 or 7.
    /// </summary>
    private int chk_throw_hit_chk(gameSystem.GameLib app, int num)
    {
        if (app.ply_act_num >= 2 && app.ply_act_num != num)
        {
            int ofs;
            if (app.ply_act_num >= 2)
            {
                ofs = 0;
            }
            else
            {
                ofs = (app.ply_act_num + 1) * 2;
            }
            if (app.ply_act_flg == 7 || app.ply_act_flg == 6)
            {
                int difX = app.gchr_x[app.ply_act_num] - app.gchr_x[num];
                if (difX < 0)
                {
                    difX *= -1;
                }
                int difY;
                // Flag 6 measures from the acting character's y plus throw_ofs; flag 7 measures
                // from the player's y.
                if (app.ply_act_flg == 6)
                {
                    if (app.ply_act_mov_sub[ofs + 1] > 0)
                    {
                        difY = app.gchr_y[app.ply_act_num] + app.throw_ofs - app.gchr_y[num];
                    }
                    else
                    {
                        difY = app.gchr_y[app.ply_act_num] + app.throw_ofs - app.gchr_y[num];
                    }
                }
                else
                {
                    difY = app.gchr_y[app.plyIdx] - app.gchr_y[num];
                }
                if (difY < 0)
                {
                    difY *= -1;
                }
                if (difX < KEY_DIR_ANA_ALL && difY < KEY_DIR_ANA_ALL)
                {
                    return 1;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Runs the throw check for the player, and on 1 copies throw_chk_pos into ply_act_mov_pos. num
    /// 0 or 1 uses slot (num+1)*2 (num 1 writes indices 4 and 5); any other num writes indices 0
    /// and 1.
    /// </summary>
    private int chr_throw_chk(gameSystem.GameLib app, int num, int masu, int ofsy)
    {
        int ret = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
        if (ret == 1)
        {
            if (num < 2)
            {
                app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
            }
            else
            {
                app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
            }
        }
        return ret;
    }
}
