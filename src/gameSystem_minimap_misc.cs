/*
 * Collects several map-screen helpers that share gameSystem and GameLib state. Cobweb tiles are
 * shaped from map attributes and neighbour tiles, then drawn in 60-pixel cells. A single-slot
 * pattern player steps through frame tables, one entry per draw call. The mini map, its frame, the
 * player and object markers, and the floor-name banner are built from lookup tables that end in
 * sentinel rows. A pause-shop mode, the ship and select button choice, a fixed-size menu callback
 * stack and the jagged-array allocation for map and character data are also here.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// Shake offsets for cobweb tiles whose timer is 4 or more, picked by the parity of sysTim, so
    /// the table needs at least two entries.
    /// </summary>
    short[] cobweb_yure_tbl;
    /// <summary>
    /// Used by map_floor_num_draw as a vertical offset: the banner top sits at this value minus
    /// 100, so the banner moves as it changes.
    /// </summary>
    sbyte cock_draw_alpha;
    /// <summary>
    /// Number of entries currently pushed on menu_func_tbl; the top entry is at delegate_idx - 1.
    /// </summary>
    int delegate_idx;
    /// <summary>
    /// Points at the shared read buffer after file_cash_set succeeds, not at a private copy.
    /// </summary>
    sbyte[] file_cash_buff;
    /// <summary>
    /// One size slot only, so index 0 is the only valid file index.
    /// </summary>
    int[] file_cash_buff_size = new int[1];
    /// <summary>
    /// Exactly one pattern-control slot; every gchr_ptn_ctrl loop runs over this single entry.
    /// </summary>
    GCHR_PTN_CTRL[] gchr_ptn_ctrl_work = new GCHR_PTN_CTRL[] { new GCHR_PTN_CTRL() };
    /// <summary>
    /// Rows start with a map number, and a -1 in column 0 ends the table (see home_map_idx_get).
    /// </summary>
    short[][] home_map_pos_tbl;
    /// <summary>
    /// Per special map, rows of {floor, name index}; a row whose first value is 99 ends each list.
    /// </summary>
    short[][][] map_floor_num_sp_data;
    /// <summary>
    /// Rows of {map number, special type, index into map_floor_num_sp_data}; a -1 in column 0 ends
    /// the table.
    /// </summary>
    short[][] map_floor_num_sp_tbl;
    /// <summary>
    /// Indexed by map group (bits 2 to 7 of the map number) and then by floor (bits 0 to 1); column
    /// 9 holds the name index.
    /// </summary>
    short[][] map_floor_num_tbl;
    /// <summary>
    /// Bottom edge of the last floor banner drawn, kept so other drawing can sit below it.
    /// </summary>
    int map_name_pos_y;
    // The map pictures that have animated tiles (map_ani_ofs_tbl): none.
    string[] map_png_name_tbl = { };
    /// <summary>
    /// Menu stack of 10 entries, each holding ctrl, draw and return callbacks in columns 0, 1 and
    /// 2.
    /// </summary>
    Delegate[][] menu_func_tbl = new Delegate[10][];
    // The map pictures (map id, size index, x, y; -1 ends): none, so the tile-drawn mini map is used.
    short[][] mini_map_png_data_tbl = { new short[] { -1, 0, 0, 0 } };
    /// <summary>
    /// Mini map scale values, indexed by column 1 of mini_map_png_data_tbl.
    /// </summary>
    short[] mini_map_png_size_tbl = { };
    /// <summary>
    /// Draws every cobweb area that overlaps the scroll window, one 60x60 cell at a time, with
    /// cells outside -60..960 horizontally or -60..640 vertically skipped. The draw priority is the
    /// area's screen row (drawY / 60), taken once per area. Zooming cells (act 2) shrink and are
    /// re-centred, and cells whose timer has reached 4 shake.
    /// </summary>
    private void cobweb_draw(gameSystem.GameLib app)
    {
        if (this.cobweb_ctrl_cnt > 0)
        {
            gameSystem.COBWEB_CTRL[] array = this.cobweb_ctrl_work;
            for (short idx = 0; idx < (short)this.cobweb_ctrl_cnt; idx++)
            {
                short endX = (short)(array[idx].posX + array[idx].sizX);
                short endY = (short)(array[idx].posY + array[idx].sizY);
                // Area overlap test against the scroll bounds, with the end edges made from
                // position plus size.
                if (array[idx].posX < app.scr_max_x && app.scr_min_x < endX && array[idx].posY < app.scr_max_y && app.scr_min_y < endY)
                {
                    short baseX = (short)(array[idx].posX - app.scr_x);
                    short drawY = (short)(array[idx].posY - app.scr_y);
                    short pri = (short)(drawY / 60);
                    short row = 0;
                    short mapY = array[idx].mapY;
                    while (row < array[idx].cntY)
                    {
                        if (drawY > -60 && drawY < 640)
                        {
                            short drawX = baseX;
                            int col = 0;
                            short mapX = array[idx].mapX;
                            while (col < array[idx].cntX)
                            {
                                if (drawX > -60 && drawX < 960)
                                {
                                    // The cell's TCB comes from its map coordinate, and a null
                                    // result (no TCB array) or a pattern of -1 means nothing is
                                    // drawn there.
                                    gameSystem.COBWEB_TCB tcb = this.cobweb_tcb_get(app, array[idx], mapX, mapY);
                                    if (tcb != null && tcb.ptn != -1)
                                    {
                                        short ofsY = 0;
                                        short ofsX = 0;
                                        short zoom = 100;
                                        if (tcb.act == 2)
                                        {
                                            zoom = tcb.par;
                                            // Zoom recentring: with par 80 the cell loses 20%, so
                                            // ofsY = 60*20/100 = 12 and ofsX = 6.
                                            ofsY = (short)(60 * (100 - zoom) / 100);
                                            ofsX = (short)(ofsY / 2);
                                        }
                                        else if (tcb.timer >= 4)
                                        {
                                            // Alternates between the first two shake offsets every
                                            // frame.
                                            ofsX = this.cobweb_yure_tbl[(int)(app.sysTim & 1)];
                                        }
                                        if (array[idx].ptntyp == 0)
                                        {
                                            // Patterns are laid out three per row in the sheet
                                            // starting from pattern 3. For example, pattern 7
                                            // gives index 4, so srcX = 4%3*60 = 60 and srcY =
                                            // 4/3*60 = 60.
                                            short ptn = (short)(tcb.ptn - 3);
                                            short srcX = (short)(ptn % 3 * 60);
                                            short srcY = (short)(ptn / 3 * 60);
                                            SprReq(this.shared_data.all_img[32], drawX + ofsX, drawY + ofsY, srcX, srcY, 60, 60, 0, 0, zoom, zoom, 0, pri, 0);
                                        }
                                        else if (array[idx].ptntyp == 1)
                                        {
                                            // This type drops both the zoom recentring and the
                                            // shake offset and always draws pattern 433 from image
                                            // 7.
                                            ofsY = 0;
                                            ofsX = 0;
                                            this.draw_chr_sub(app, 7, drawX + ofsX, drawY + ofsY, 433, pri, 100, zoom);
                                        }
                                        else
                                        {
                                            int ptntyp = array[idx].ptntyp;
                                            // Keeps the low 15 bits of the current image pattern
                                            // for this type, and takes the image from column 1 of
                                            // chr_ptn_idx_tbl.
                                            short ptn = (short)(app.image_ptn[ptntyp] & 32767);
                                            int img = this.chr_ptn_idx_tbl[ptntyp][1];
                                            // Offsets are halved for character-image cobwebs.
                                            ofsX = (short)(ofsX / 2);
                                            ofsY = (short)(ofsY / 2);
                                            this.draw_chr_sub(app, img, drawX + ofsX, drawY + ofsY, ptn, pri, 100, zoom);
                                        }
                                    }
                                }
                                drawX = (short)(drawX + 60);
                                col++;
                                mapX += 1;
                            }
                        }
                        drawY = (short)(drawY + 60);
                        row += 1;
                        mapY += 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the cobweb pattern for map cell (mx, my) inside the area, or returns -1 outside it
    /// or on unsuitable ground. A base cell gets 7. When step is non-zero, neighbours are checked
    /// through their ptn_mem, and a missing neighbour counts as empty. The left side is tested
    /// before the right, so a cell with both sides empty takes the left-edge patterns.
    /// </summary>
    private short cobweb_ptn_make(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my, int step)
    {
        short result = -1;
        short ofsX = (short)((int)mx - (int)_p_wctrl.mapX);
        short ofsY = (short)((int)my - (int)_p_wctrl.mapY);
        if ((int)ofsX >= 0 && (int)ofsX < (int)_p_wctrl.cntX && (int)ofsY >= 0 && (int)ofsY < (int)_p_wctrl.cntY)
        {
            if (_p_wctrl.typ == 0)
            {
                // Attribute is the low 12 bits of the map cell, and height is the low 4 bits; type
                // 0 needs a walkable attribute below atrWlk[1] at height 1.
                short atr = (short)(app.map_data[(int)mx][(int)my] & 4095);
                short height = (short)(app.map_dat_height[(int)mx][(int)my] & 15);
                if ((int)atr < (int)app.atrWlk[1] && (int)height == 1)
                {
                    result = 7;
                    if (step != 0)
                    {
                        gameSystem.COBWEB_TCB left = this.cobweb_tcb_get(app, _p_wctrl, (short)((int)mx - 1), my);
                        gameSystem.COBWEB_TCB right = this.cobweb_tcb_get(app, _p_wctrl, (short)((int)mx + 1), my);
                        gameSystem.COBWEB_TCB up = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my - 1));
                        gameSystem.COBWEB_TCB down = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my + 1));
                        // Left edge gives 6, or 3 if the top is also open. A closed top with an
                        // open bottom gives 9, but only on attribute 42.
                        if (left == null || left.ptn_mem == -1)
                        {
                            result = 6;
                            if (up == null || up.ptn_mem == -1)
                            {
                                result = 3;
                            }
                            else if (down == null || down.ptn_mem == -1)
                            {
                                if ((int)atr == 42)
                                {
                                    result = 9;
                                }
                            }
                        }
                        else if (right == null || right.ptn_mem == -1)
                        {
                            result = 8;
                            if (up == null || up.ptn_mem == -1)
                            {
                                result = 5;
                            }
                            else if (down == null || down.ptn_mem == -1)
                            {
                                if ((int)atr == 42)
                                {
                                    result = 11;
                                }
                            }
                        }
                        else if (up == null || up.ptn_mem == -1)
                        {
                            result = 4;
                        }
                        else if (down == null || down.ptn_mem == -1)
                        {
                            if ((int)atr == 42)
                            {
                                result = 10;
                            }
                        }
                        // Top-corner and top-edge results 3..5 are moved to 0..2 on attributes
                        // 43..45. For example, left and top open on attribute 44 gives 3, which
                        // becomes 0.
                        if ((int)result >= 3 && (int)result <= 5 && (int)atr >= 43 && (int)atr <= 45)
                        {
                            result = (short)(0 + (result - 3));
                        }
                    }
                }
                else if ((int)atr >= (int)app.atrWlk[8] && (int)atr < (int)app.atrWlk[9])
                {
                    gameSystem.COBWEB_TCB up = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my - 1));
                    if (up != null && up.ptn_mem != -1)
                    {
                        result = 10;
                    }
                }
                else
                {
                    result = -1;
                }
            }
            else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2)
            {
                short atr = (short)(app.map_data[(int)mx][(int)my] & 4095);
                if ((int)atr >= (int)app.atrWlk[21] && (int)atr <= (int)app.atrWlk[3])
                {
                    result = 7;
                    if (step != 0)
                    {
                        gameSystem.COBWEB_TCB left = this.cobweb_tcb_get(app, _p_wctrl, (short)((int)mx - 1), my);
                        gameSystem.COBWEB_TCB right = this.cobweb_tcb_get(app, _p_wctrl, (short)((int)mx + 1), my);
                        gameSystem.COBWEB_TCB up = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my - 1));
                        gameSystem.COBWEB_TCB down = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my + 1));
                        if (left == null || left.ptn_mem == -1)
                        {
                            result = 6;
                            if (up == null || up.ptn_mem == -1)
                            {
                                result = 3;
                            }
                            else if (down == null || down.ptn_mem == -1)
                            {
                                if ((int)atr == 42)
                                {
                                    result = 9;
                                }
                            }
                        }
                        else if (right == null || right.ptn_mem == -1)
                        {
                            result = 8;
                            if (up == null || up.ptn_mem == -1)
                            {
                                result = 5;
                            }
                            else if (down == null || down.ptn_mem == -1)
                            {
                                if ((int)atr == 42)
                                {
                                    result = 11;
                                }
                            }
                        }
                        else if (up == null || up.ptn_mem == -1)
                        {
                            result = 4;
                        }
                        else if (down == null || down.ptn_mem == -1)
                        {
                            if ((int)atr == 42)
                            {
                                result = 10;
                            }
                        }
                        if ((int)result >= 3 && (int)result <= 5 && (int)atr >= 43 && (int)atr <= 45)
                        {
                            result = (short)(0 + (result - 3));
                        }
                    }
                }
                else if ((int)atr >= (int)app.atrWlk[8] && (int)atr < (int)app.atrWlk[9])
                {
                    gameSystem.COBWEB_TCB up = this.cobweb_tcb_get(app, _p_wctrl, mx, (short)((int)my - 1));
                    if (up != null && up.ptn_mem != -1)
                    {
                        result = 10;
                    }
                }
                else
                {
                    result = -1;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the TCB for a map cell, or null when the area has no TCB array or the cell lies
    /// outside it. The array is row-major by area width: with cntX 5, cell offset (2,1) reads entry
    /// 1*5+2 = 7.
    /// </summary>
    private gameSystem.COBWEB_TCB cobweb_tcb_get(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my)
    {
        gameSystem.COBWEB_TCB result = null;
        if (_p_wctrl.tcb != null)
        {
            short ofsX = (short)((int)mx - (int)_p_wctrl.mapX);
            short ofsY = (short)((int)my - (int)_p_wctrl.mapY);
            if ((int)ofsX >= 0 && (int)ofsX < (int)_p_wctrl.cntX && (int)ofsY >= 0 && (int)ofsY < (int)_p_wctrl.cntY)
            {
                result = _p_wctrl.tcb[(int)ofsY * (int)_p_wctrl.cntX + (int)ofsX];
            }
        }
        return result;
    }

    /// <summary>
    /// Clears the slot to unused: num -1 marks it free for gchr_ptn_ctrl_req.
    /// </summary>
    private void gchr_ptn_ctrl_init(gameSystem.GameLib app)
    {
        int i = 0;
        gameSystem.GCHR_PTN_CTRL[] array = this.gchr_ptn_ctrl_work;
        int slot = 0;
        while (i < 1)
        {
            array[slot].tbl = null;
            array[slot].num = -1;
            array[slot].ptn_idx = 0;
            array[slot].ptn_cnt = 0;
            i++;
            slot++;
        }
    }

    /// <summary>
    /// Returns the slot index playing the given num, or -1. Callers need a non-negative result
    /// before gchr_ptn_ctrl_draw, which indexes the slot directly.
    /// </summary>
    private int gchr_ptn_ctrl_idx_get(gameSystem.GameLib app, int num)
    {
        int i = 0;
        gameSystem.GCHR_PTN_CTRL[] array = this.gchr_ptn_ctrl_work;
        int slot = 0;
        while (i < 1)
        {
            if ((int)array[slot].num == num)
            {
                return i;
            }
            i++;
            slot++;
        }
        return -1;
    }

    /// <summary>
    /// Moves the slot to entry ptn_idx of its table. A non-negative cnt becomes the frame countdown
    /// and 0 is returned. A negative cnt marks the table end: the slot is freed (num -1) and -1 is
    /// returned.
    /// </summary>
    private int gchr_ptn_ctrl_tbl_set(gameSystem.GameLib app, int idx, int ptn_idx)
    {
        gameSystem.GCHR_PTN_CTRL ctrl = this.gchr_ptn_ctrl_work[idx];
        gameSystem.PTN_DRAW draw = ctrl.tbl[ptn_idx];
        int result;
        if (draw.cnt >= 0)
        {
            ctrl.ptn_idx = (short)ptn_idx;
            ctrl.ptn_cnt = draw.cnt;
            result = 0;
        }
        else
        {
            ctrl.num = -1;
            result = -1;
        }
        return result;
    }

    /// <summary>
    /// Starts playing _p_tbl from entry 0. A slot already using the same num is restarted in place;
    /// otherwise the first free slot is taken. With no matching or free slot, the request is
    /// dropped.
    /// </summary>
    private void gchr_ptn_ctrl_req(gameSystem.GameLib app, int num, int img, gameSystem.PTN_DRAW[] _p_tbl, short[] _p_cut)
    {
        int found = -1;
        int i = 0;
        gameSystem.GCHR_PTN_CTRL[] array = this.gchr_ptn_ctrl_work;
        int slot = 0;
        while (i < 1)
        {
            if ((int)array[slot].num == num)
            {
                found = i;
                break;
            }
            if (found == -1 && (int)array[slot].num == -1)
            {
                found = i;
            }
            i++;
            slot++;
        }
        if (found != -1)
        {
            gameSystem.GCHR_PTN_CTRL ctrl = this.gchr_ptn_ctrl_work[found];
            ctrl.tbl = _p_tbl;
            ctrl.num = (short)num;
            ctrl.img = (short)img;
            ctrl.cut = _p_cut;
            this.gchr_ptn_ctrl_tbl_set(app, found, 0);
        }
    }

    /// <summary>
    /// Frees every slot that is playing num; an unknown num changes nothing.
    /// </summary>
    private void gchr_ptn_ctrl_free(gameSystem.GameLib app, int num)
    {
        int i = 0;
        gameSystem.GCHR_PTN_CTRL[] array = this.gchr_ptn_ctrl_work;
        int slot = 0;
        while (i < 1)
        {
            if ((int)array[slot].num == num)
            {
                array[slot].num = -1;
            }
            i++;
            slot++;
        }
    }

    /// <summary>
    /// Copies the six values for pattern ptn, stored at ptn*6 .. ptn*6+5 in _p_cut (pattern 2 reads
    /// 12..17), and passes them in order to draw_chr_cut.
    /// </summary>
    private void gchr_ptn_draw(gameSystem.GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
    {
        short[] cut = new short[6];
        cut[0] = _p_cut[ptn * 6];
        cut[1] = _p_cut[ptn * 6 + 1];
        cut[2] = _p_cut[ptn * 6 + 2];
        cut[3] = _p_cut[ptn * 6 + 3];
        cut[4] = _p_cut[ptn * 6 + 4];
        cut[5] = _p_cut[ptn * 6 + 5];
        this.draw_chr_cut(app, img, x, y, (int)cut[0], (int)cut[1], (int)cut[2], (int)cut[3], (int)cut[4], (int)cut[5], pri, alpha, zoom);
    }

    /// <summary>
    /// Draws up to two patterns from the current table entry, skipping -1, then counts down one
    /// frame. When the count reaches 0 the next entry is loaded, so an entry with cnt 3 is shown
    /// for three calls. Reaching the end marker frees the slot.
    /// </summary>
    private void gchr_ptn_ctrl_draw(gameSystem.GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
    {
        gameSystem.GCHR_PTN_CTRL ctrl = this.gchr_ptn_ctrl_work[idx];
        gameSystem.PTN_DRAW draw = ctrl.tbl[(int)ctrl.ptn_idx];
        for (int i = 0; i < 2; i++)
        {
            int ptn = (int)draw.ptn[i];
            if (ptn != -1)
            {
                this.gchr_ptn_draw(app, (int)ctrl.img, ctrl.cut, ptn, x, y, pri, alpha, zoom);
            }
        }
        ctrl.ptn_cnt -= 1;
        if (ctrl.ptn_cnt <= 0)
        {
            this.gchr_ptn_ctrl_tbl_set(app, idx, (int)(ctrl.ptn_idx + 1));
        }
    }

    /// <summary>
    /// Turns the picture mini map on only when scr_flg[37] is set and the map has a row in
    /// mini_map_png_data_tbl. The picture size is read from image slot 1, and the x, y offsets and
    /// scale come from the matched row. Otherwise mini_map_png_act stays 0 and the tile mini map is
    /// used.
    /// </summary>
    private void mini_map_png_set(gameSystem.GameLib app, int mapNum)
    {
        app.mini_map_png_act = 0;
        if (app.scr_flg[37] != 0)
        {
            int i = 0;
            while (this.mini_map_png_data_tbl[i][0] != -1)
            {
                if ((int)this.mini_map_png_data_tbl[i][0] == mapNum)
                {
                    short sizeIdx = this.mini_map_png_data_tbl[i][1];
                    app.mini_map_png_px = this.mini_map_png_data_tbl[i][2];
                    app.mini_map_png_py = this.mini_map_png_data_tbl[i][3];
                    app.mini_map_png_w = (short)(tex_getWidth(this.shared_data.all_img[1]) * 1);
                    app.mini_map_png_h = (short)(tex_getHeight(this.shared_data.all_img[1]) * 1);
                    app.mini_map_png_siz = this.mini_map_png_size_tbl[(int)sizeIdx];
                    app.mini_map_png_act = 1;
                    break;
                }
                else
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Turns the picture mini map off and releases image slot 1 that it draws from.
    /// </summary>
    private void mini_map_png_clr(gameSystem.GameLib app)
    {
        app.mini_map_png_act = 0;
        Iimage_free(1);
    }

    /// <summary>
    /// Centres the picture on the screen, then draws the player marker and the frame relative to
    /// that same corner.
    /// </summary>
    private void mini_map_png_draw(gameSystem.GameLib app)
    {
        int wx = (screen_width - (int)app.mini_map_png_w) / 2;
        int wy = (screen_height - (int)app.mini_map_png_h) / 2;
        SprReq(this.shared_data.all_img[1], wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
        this.mini_map_pos_draw(app, wx, wy);
        this.mini_map_waku_draw(app, wx, wy, (int)app.mini_map_png_w, (int)app.mini_map_png_h);
    }

    /// <summary>
    /// Prepares the mini map on opening. The object marker position comes from scr_hensu 1402..1404
    /// (map, x, y). For the tile mini map the scale depends on the map size in 60-pixel tiles: zoom
    /// 3 with 20 tiles shown, or zoom 6 with 40 when either side exceeds 20 tiles. A
    /// 1800-pixel-wide map has 30 columns, so it gets zoom 6.
    /// </summary>
    private void game_map_show_init(gameSystem.GameLib app)
    {
        this.mini_map_png_set(app, (int)app.mapNum);
        this.mini_map_obj_pos_set(app, (int)app.scr_hensu[1402], (int)app.scr_hensu[1403], (int)app.scr_hensu[1404]);
        if (app.mini_map_png_act == 0)
        {
            int cols = (app.scr_max_x - app.scr_min_x) / 60;
            int rows = (app.scr_max_y - app.scr_min_y) / 60;
            int zoom = 3;
            int putSize = 20;
            if (cols > 20 || rows > 20)
            {
                zoom *= 2;
                putSize *= 2;
            }
            app.mini_map_zoom = (short)zoom;
            app.mini_map_put_h = (app.mini_map_put_w = (short)putSize);
        }
    }

    /// <summary>
    /// Resets the 2D offset so the mini map is placed in absolute screen pixels.
    /// </summary>
    private void game_map_show(gameSystem.GameLib app)
    {
        this.shared_data.sys_2d_ofs_x = 0;
        this.shared_data.sys_2d_ofs_y = 0;
        if (app.mini_map_png_act != 0)
        {
            this.mini_map_png_draw(app);
        }
        else
        {
            short putW = app.mini_map_put_w;
            short putH = app.mini_map_put_h;
            // Both tile settings give the same window: 20*60/3 = 400 and 40*60/6 = 400, so the
            // 400x400 window lands at (280, 120) on a 960x640 screen.
            int w = (int)putW * 60 / (int)app.mini_map_zoom;
            int h = (int)putH * 60 / (int)app.mini_map_zoom;
            int wx = (960 - w) / 2;
            int wy = (640 - h) / 2;
            this.mini_map_write(app, wx, wy, (int)putW, (int)putH);
            this.mini_map_waku_draw(app, wx, wy, w, h);
        }
    }

    /// <summary>
    /// Places the object marker on the picture mini map by scaling the map pixel position (tile *
    /// 60) to the picture scale. For example, a 50-tile-wide map (3000 px) at tile 25 with scale
    /// 200 gives 25*60*200/3000 = 100 px right of the picture origin. A position of (0,0) means no
    /// marker.
    /// </summary>
    private void mini_map_obj_pos_set(gameSystem.GameLib app, int mapNum, int mx, int my)
    {
        app.mini_map_obj_act = 0;
        if (mx != 0 || my != 0)
        {
            if (app.scr_flg[37] != 0)
            {
                int i = 0;
                while (this.mini_map_png_data_tbl[i][0] != -1)
                {
                    if ((int)this.mini_map_png_data_tbl[i][0] == mapNum)
                    {
                        short sizeIdx = this.mini_map_png_data_tbl[i][1];
                        short size = this.mini_map_png_size_tbl[(int)sizeIdx];
                        int baseX = (int)this.mini_map_png_data_tbl[i][2];
                        int baseY = (int)this.mini_map_png_data_tbl[i][3];
                        int mapW = (int)app.map_size_x * 60;
                        int mapH = (int)app.map_size_y * 60;
                        int ofsX = mx * 60 * (int)size / mapW;
                        int ofsY = my * 60 * (int)size / mapH;
                        app.mini_map_obj_px = (short)(baseX + ofsX);
                        app.mini_map_obj_py = (short)(baseY + ofsY);
                        app.mini_map_obj_act = 1;
                        break;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the blinking player marker at the followed character's position scaled to the picture.
    /// The fill texture is set to -1 for plain fills and restored afterwards.
    /// </summary>
    private void mini_map_pos_draw(gameSystem.GameLib app, int wx, int wy)
    {
        int texNo = this.shared_data.fill_tex_no;
        int mapW = (int)app.map_size_x * 60;
        int mapH = (int)app.map_size_y * 60;
        int ofsX = (int)app.gchr_x[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / mapW;
        int ofsY = (int)app.gchr_y[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / mapH;
        int px = wx + ofsX + (int)app.mini_map_png_px;
        int py = wy + ofsY + (int)app.mini_map_png_py;
        // Bit 2 of sysTim flips every 4 ticks, so the marker alternates between two colours.
        if ((app.sysTim >> 2 & 1) != 0)
        {
            this.shared_data.fill_tex_no = -1;
            this.__setColor(app, 16718311);
        }
        else
        {
            this.__setColor(app, 0);
            this.shared_data.fill_tex_no = -1;
        }
        // Marker size is one map tile at picture scale, widened to at least 8 and kept centred: a
        // size of 3 gives a pad of 2 and a size of 8.
        int size = 60 * (int)app.mini_map_png_siz / mapW;
        if (size < 8)
        {
            int pad = (8 - size) / 2;
            px -= pad;
            py -= pad;
            size = 8;
        }
        this._fillRect(px, py, size, size);
        this.__setColor(app, 0);
        this.shared_data.fill_tex_no = texNo;
        if (app.mini_map_obj_act != 0)
        {
            px = wx + (int)app.mini_map_obj_px;
            py = wy + (int)app.mini_map_obj_py;
            this.mini_map_obj_pos_draw(app, px, py, size);
        }
    }

    /// <summary>
    /// Draws three nested squares, each inset by step on every side, with colours from one row of
    /// the table that changes every 4 ticks. The step is ww/6 with a minimum of 1: ww 12 gives
    /// squares of 12, 8 and 4, and ww 8 gives 8, 6 and 4. Widths never drop below 1.
    /// </summary>
    private void mini_map_obj_pos_draw(gameSystem.GameLib app, int wx, int wy, int ww)
    {
        int[][] array = new int[][]
        {
            new int[]
            {
                16711680,
                16777215,
                16744833
            },
            new int[]
            {
                16744833,
                16744833,
                16777215
            },
            new int[]
            {
                16777215,
                16711680,
                16744833
            },
            new int[]
            {
                16744833,
                16744833,
                16711680
            }
        };
        int colorIdx = (app.sysTim >> 2) % 4;
        int step = ww / 3 / 2;
        if (step <= 0)
        {
            step = 1;
        }
        this.__setColor(app, array[colorIdx][0]);
        this._fillRect(wx, wy, ww, ww);
        for (int i = 0; i < 2; i++)
        {
            wx += step;
            wy += step;
            ww -= step * 2;
            if (ww <= 0)
            {
                ww = 1;
            }
            this.__setColor(app, array[colorIdx][i + 1]);
            this._fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws rings outward from the given rectangle, one per table row of {width, colour}, until
    /// the -1 row. Each ring grows the rectangle by its width on every side and fills the four
    /// edges. A 400x400 window at (280,120) gets rings at (278,118) 404x404 and (276,116) 408x408.
    /// </summary>
    private void mini_map_waku_draw(gameSystem.GameLib app, int x, int y, int w, int h)
    {
        int[][] array = new int[][]
        {
            new int[]
            {
                2,
                8421504
            },
            new int[]
            {
                2,
                16777215
            },
            new int[]
            {
                -1
            }
        };
        for (int i = 0; array[i][0] != -1; i++)
        {
            int width = array[i][0];
            x -= width;
            y -= width;
            w += width * 2;
            h += width * 2;
            this.__setColor(app, array[i][1]);
            this._fillRect(x, y, w, width);
            this._fillRect(x, y, width, h);
            this._fillRect(x, y + h - width, w, width);
            this._fillRect(x + w - width, y, width, h);
        }
    }

    /// <summary>
    /// -1 marks the information feature as inactive.
    /// </summary>
    private void jouhou_init(gameSystem.GameLib app)
    {
        app.jouhou_act = -1;
    }

    /// <summary>
    /// Type 0 counts the active information events, type 1 opens the shop, and any other type is
    /// ignored.
    /// </summary>
    private void jouhou_cmd_req(gameSystem.GameLib app, int typ)
    {
        if (typ != 0)
        {
            if (typ == 1)
            {
                this.jouhou_shop_start(app);
            }
        }
        else
        {
            this.jouhou_check(app);
        }
    }

    /// <summary>
    /// Returns 1 when chk_event for group 5 returns anything other than 9999, and 0 when it returns
    /// 9999.
    /// </summary>
    private int jouhou_act_chk(gameSystem.GameLib app, int idx)
    {
        int result = 0;
        if ((int)this.chk_event(app, 5, idx) != 9999)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Stores in scr_hensu[1400] how many of event indices 1 through 10 are active.
    /// </summary>
    private void jouhou_check(gameSystem.GameLib app)
    {
        int count = 0;
        for (int i = 1; i < 11; i++)
        {
            if (this.jouhou_act_chk(app, i) != 0)
            {
                count++;
            }
        }
        app.scr_hensu[1400] = (short)count;
    }

    /// <summary>
    /// Stores shop value 6 in scr_hensu[303] and enters pause mode 1, so scr_go_pause_ctrl runs the
    /// shop each frame.
    /// </summary>
    private void jouhou_shop_start(gameSystem.GameLib app)
    {
        app.scr_hensu[303] = 6;
        this.scr_go_pause_req(app, 1);
    }

    private void scr_go_pause_init(gameSystem.GameLib app)
    {
        this.scr_go_pause_req(app, 0);
    }

    /// <summary>
    /// Mode 2 only raises the kill flag and keeps the current mode, so the shop can close itself on
    /// its next run. Any other mode becomes current and clears the flag.
    /// </summary>
    private void scr_go_pause_req(gameSystem.GameLib app, int mode)
    {
        if (mode == 2)
        {
            app.scr_go_pause_kill = 1;
        }
        else
        {
            app.scr_go_pause_mode = (short)mode;
            app.scr_go_pause_kill = 0;
        }
    }

    /// <summary>
    /// Only mode 1 (the shop) has per-frame work.
    /// </summary>
    private void scr_go_pause_ctrl(gameSystem.GameLib app)
    {
        if ((int)app.scr_go_pause_mode == 1)
        {
            this.scr_go_pause_shop_exec(app);
        }
    }

    /// <summary>
    /// A raised kill flag clears the shop value, returns to mode 0 and clears both key-change
    /// flags. Otherwise the shop selection runs with the value in scr_hensu[303], and the pause
    /// ends once that value has become 0.
    /// </summary>
    private void scr_go_pause_shop_exec(gameSystem.GameLib app)
    {
        if (app.scr_go_pause_kill != 0)
        {
            app.scr_hensu[303] = 0;
            this.scr_go_pause_init(app);
            app.chg_key_flgw = (app.chg_key_flg = 0L);
        }
        else
        {
            app.sftKeyChg = 3;
            this.select_shop_item(app, (int)app.scr_hensu[303]);
            if ((int)app.scr_hensu[303] == 0)
            {
                this.scr_go_pause_init(app);
            }
        }
    }

    /// <summary>
    /// Splits the map number into a floor index (low 2 bits) and a map group (bits 2 to 7): map 21
    /// gives floor index 1 and group 5. It then looks for a special floor rule for the map in
    /// map_floor_num_sp_tbl; without one, the type and index stay 0.
    /// </summary>
    private void map_floor_num_get(gameSystem.GameLib app, int mapNum)
    {
        int floorIdx = mapNum & 3;
        int mapIdx = mapNum >> 2 & 63;
        app.map_floor_num_flo = this.map_floor_num_tbl[mapIdx][floorIdx];
        app.map_floor_num_nam = this.map_floor_num_tbl[mapIdx][9];
        app.map_floor_num_typ = 0;
        app.map_floor_num_idx = 0;
        int i = 0;
        while (this.map_floor_num_sp_tbl[i][0] != -1)
        {
            if ((int)this.map_floor_num_sp_tbl[i][0] == mapNum)
            {
                app.map_floor_num_typ = this.map_floor_num_sp_tbl[i][1];
                app.map_floor_num_idx = this.map_floor_num_sp_tbl[i][2];
                break;
            }
            i++;
        }
    }

    /// <summary>
    /// For maps with a special rule, replaces the floor and name with a row picked from the map's
    /// list. Type 1 uses scr_stop_idx, and type 2 uses the player's height on the side it faces
    /// (low 2 bits of gchr_muki). A pick outside the list's row count (counted up to the 99 row),
    /// type 0, or a negative index leaves the values from map_floor_num_get unchanged.
    /// </summary>
    private void map_floor_num_sp_get(gameSystem.GameLib app)
    {
        short typ = app.map_floor_num_typ;
        short idx = app.map_floor_num_idx;
        int floor = -1;
        int count = 0;
        if (typ != 0)
        {
            if ((int)idx >= 0)
            {
                count = 0;
                while (this.map_floor_num_sp_data[(int)idx][count][0] != 99)
                {
                    count++;
                }
            }
        }
        switch (typ)
        {
        case 1:
            floor = (int)app.scr_stop_idx;
            break;
        case 2:
            floor = (int)app.gchr_height[(int)app.plyIdx][app.gchr_muki[(int)app.plyIdx] & 3];
            break;
        }
        if (floor >= 0 && floor < count)
        {
            app.map_floor_num_flo = this.map_floor_num_sp_data[(int)idx][floor][0];
            app.map_floor_num_nam = this.map_floor_num_sp_data[(int)idx][floor][1];
        }
    }

    /// <summary>
    /// Shows the map name and floor banner unless the floor is 0, scr_msg_wait is 3, the script
    /// lock is on, or scr_flg[15] is set. The name comes from the Japanese or English string table.
    /// </summary>
    private void map_floor_num_draw(gameSystem.GameLib app)
    {
        int show = 1;
        if (app.map_floor_num_flo == 0 || (int)app.scr_msg_wait == 3 || Scr_lock_chk(app) || app.scr_flg[15] != 0)
        {
            show = 0;
        }
        if (show > 0)
        {
            int floor = app.map_floor_num_flo;
            int nameIdx = app.map_floor_num_nam;
            string text;
            if (gameSystem.japan)
            {
                text = map_str[nameIdx];
            }
            else
            {
                text = e_map_str[nameIdx];
            }
            // Positive floors read "name : 3F", and negative floors are negated into basement
            // form: -2 gives "name : B2F".
            if (floor > 0)
            {
                string str = text;
                text = str + " : " + floor + "F";
            }
            else
            {
                floor *= -1;
                string str = text;
                text = str + " : B" + floor + "F";
            }
            this.shared_data.sys_2d_ofs_x = 0;
            this.shared_data.sys_2d_ofs_y = 0;
            // The box is the text width plus 20 pixels, 28 high and centred horizontally.
            int width = get_str_width(text) + 20;
            int height = 28;
            int wx = (screen_width - width) / 2;
            int posY = this.cock_draw_alpha - 100;
            this.map_name_pos_y = posY + height;
            fillRectRGB(wx, posY, width, height, -2145378272, -1, 1);
            int ix = 0;
            int iy = 0;
            int capW = 160;
            int capH = 50;
            // End caps are two 160x50 pieces from font texture 2, the first from source row 0 and
            // the second from row 50, centred on the box's left and right edges.
            SprReqSub(this.shared_data.sys_tex_font[2], wx - capW / 2, posY, ix / 1, iy / 1, capW / 1, capH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            iy = capH;
            SprReqSub(this.shared_data.sys_tex_font[2], wx + width - capW / 2, posY, ix / 1, iy / 1, capW / 1, capH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            this.__setColor(app, 16777215);
            this.drawString_sub(app, text, wx + width / 2, posY + 4, 1);
        }
    }

    /// <summary>
    /// Records the map as the home map in scr_hensu[1401] only while scr_flg[1220] is clear and the
    /// map appears in home_map_pos_tbl.
    /// </summary>
    private void home_map_set(gameSystem.GameLib app, int mapNum)
    {
        if (app.scr_flg[1220] == 0)
        {
            if (this.home_map_idx_get(app, mapNum) != -1)
            {
                app.scr_hensu[1401] = (short)mapNum;
            }
        }
    }

    /// <summary>
    /// Returns the row of mapNum in home_map_pos_tbl, or -1 when the search reaches the -1 row
    /// first.
    /// </summary>
    private int home_map_idx_get(gameSystem.GameLib app, int mapNum)
    {
        int result = -1;
        int i = 0;
        while (this.home_map_pos_tbl[i][0] != -1)
        {
            int mapNo = (int)this.home_map_pos_tbl[i][0];
            if (mapNo == mapNum)
            {
                result = i;
                break;
            }
            i++;
        }
        return result;
    }

    /// <summary>
    /// Allocates the inner arrays of the jagged character, map and key buffers. This covers 115
    /// characters with 4 heights, 12 position pairs, 250x250 grids for the four map layers, 8 rows
    /// of 6 key values and 2 rows of 9. The outer arrays must already exist, and this must run
    /// before any map or height access.
    /// </summary>
    private void gctrl_mem_init(gameSystem.GameLib app)
    {
        int i = 0;
        while (i < 115)
        {
            app.gchr_height[i] = new sbyte[4];
            i++;
        }
        i = 0;
        while (i < 12)
        {
            app.ply_pos_buf[i] = new short[2];
            i++;
        }
        i = 0;
        while (i < 250)
        {
            app.map_data[i] = new int[250];
            app.map_data_put[i] = new int[250];
            app.map_atr_cnt[i] = new sbyte[250];
            app.map_dat_height[i] = new sbyte[250];
            i++;
        }
        i = 0;
        while (i < 8)
        {
            this.spc_key_buff[i] = new long[6];
            i++;
        }
        i = 0;
        while (i < 2)
        {
            app.hako_nose_chr[i] = new sbyte[9];
            i++;
        }
    }

    /// <summary>
    /// Reads up to 524288 bytes of fname into the shared any_buff and, on success, records the
    /// buffer and its size in slot 0 and returns 0. A read of 0 or fewer bytes returns -1 and
    /// leaves the previous cache in place. The cache refers to any_buff itself, so later reads into
    /// that buffer change the cached contents.
    /// </summary>
    private int file_cash_set(string fname)
    {
        sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
        int size = file_read(fname, any_buff, 0, 524288);
        int result = -1;
        if (size > 0)
        {
            result = 0;
            this.file_cash_buff = any_buff;
            this.file_cash_buff_size[result] = size;
        }
        return result;
    }

    /// <summary>
    /// fidx is ignored; the single cached buffer is always returned.
    /// </summary>
    private sbyte[] file_cash_buff_get(int fidx)
    {
        sbyte[] result = this.file_cash_buff;
        return result;
    }

    private int file_cash_size_get(int fidx)
    {
        return this.file_cash_buff_size[fidx];
    }

    /// <summary>
    /// Finds the map's file name (column 1 of its map_atr_file_table row, chosen by scr_hensu[299])
    /// in map_png_name_tbl by string equality, returning -1 when absent or when the table is empty.
    /// </summary>
    private int gctrl_map_png_idx_get(gameSystem.GameLib app)
    {
        int result = -1;
        for (int i = 0; i < this.map_png_name_tbl.Length; i++)
        {
            if (this.map_atr_file_table[(int)app.scr_hensu[299]][1] == this.map_png_name_tbl[i])
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 0 means no ship button is offered.
    /// </summary>
    private void ship_btn_ctrl_init(gameSystem.GameLib app)
    {
        app.ship_btn_ctrl_typ = 0;
    }

    /// <summary>
    /// Chooses the ship button only while scr_hensu[299] is 0, using the low 8 bits of scr_flg[37]
    /// as the ship type. Type 0 maps tid 2 to button 2 and tid 1 to button 3. Types 1 and 4 offer
    /// button 1 when ship_oriru_chk is non-zero. When scr_hensu[299] is non-zero, any offered
    /// button is cleared.
    /// </summary>
    private void ship_btn_ctrl(gameSystem.GameLib app, int tid)
    {
        if (app.scr_hensu[299] == 0)
        {
            int shipTyp = app.scr_flg[37] & 255;
            app.ship_btn_ctrl_typ = 0;
            if (shipTyp == 0)
            {
                if (tid == 2)
                {
                    app.ship_btn_ctrl_typ = 2;
                }
                else if (tid == 1)
                {
                    app.ship_btn_ctrl_typ = 3;
                }
            }
            else if (shipTyp == 1 || shipTyp == 4)
            {
                if (this.ship_oriru_chk(app) != 0)
                {
                    app.ship_btn_ctrl_typ = 1;
                }
            }
        }
        else if (app.ship_btn_ctrl_typ != 0)
        {
            app.ship_btn_ctrl_typ = 0;
        }
    }

    /// <summary>
    /// Starts from 1 when sys_save[28] is set and sys_save[31] is clear, otherwise 0, then lets the
    /// ship state override it. Ship types 2 and 3 give 5. Type 4 gives 3 with button 1 and 4
    /// without. Type 1 gives 7 only with button 1. Other types map buttons 2 and 3 to 2 and 6, or
    /// keep the base value.
    /// </summary>
    private int select_btn_typ_get(gameSystem.GameLib app)
    {
        int result = 0;
        if (this.shared_data.sys_save[28] != 0)
        {
            if (this.shared_data.sys_save[31] == 0)
            {
                result = 1;
            }
        }
        int shipTyp = app.scr_flg[37] & 255;
        if (shipTyp == 2 || shipTyp == 3)
        {
            result = 5;
        }
        else if (shipTyp == 4)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                result = 3;
            }
            else
            {
                result = 4;
            }
        }
        else if (shipTyp == 1)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                result = 7;
            }
        }
        else if (app.ship_btn_ctrl_typ == 2)
        {
            result = 2;
        }
        else if (app.ship_btn_ctrl_typ == 3)
        {
            result = 6;
        }
        return result;
    }

    /// <summary>
    /// Button type 1 draws font texture 1 while the button bit (1024) of joy is held and no flip is
    /// pending, and texture 0 otherwise. Types 2 to 7 draw a fixed pattern from the table, and type
    /// 0 draws nothing.
    /// </summary>
    private void select_btn_draw(gameSystem.GameLib app, int btnTyp, int wx, int wy, int alpha)
    {
        int pressed = 0;
        if (this.shared_data.not_flip_cnt == 0)
        {
            if ((this.shared_data.joy & 1024L) != 0L)
            {
                pressed = 1;
            }
        }
        int tex;
        if (btnTyp == 1)
        {
            if (pressed != 0)
            {
                tex = this.shared_data.sys_tex_font[1];
            }
            else
            {
                tex = this.shared_data.sys_tex_font[0];
            }
            SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
        }
        else if (btnTyp != 0)
        {
            int[] array = new int[]
            {
                -1,
                -1,
                121,
                120,
                129,
                130,
                123,
                122
            };
            tex = array[btnTyp];
            if (tex != -1)
            {
                this.draw_ptn_sub2(app, tex, wx, wy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Signature shared by all menu callbacks.
    /// </summary>
    public delegate void Delegate(GameLib app);

    /// <summary>
    /// Gives each of the 10 stack entries an empty ctrl/draw/return triple and empties the stack.
    /// </summary>
    private void menu_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i] = new gameSystem.Delegate[3];
        }
        this.delegate_idx = 0;
    }

    /// <summary>
    /// Pushes a menu. The push is ignored when all 10 entries are used or the next entry still
    /// holds a ctrl callback.
    /// </summary>
    private void add_menu(gameSystem.Delegate func_ctrl, gameSystem.Delegate func_draw, gameSystem.Delegate func_ret)
    {
        if (this.delegate_idx < this.menu_func_tbl.Length)
        {
            if (this.menu_func_tbl[this.delegate_idx][0] == null)
            {
                this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
                this.menu_func_tbl[this.delegate_idx][1] = func_draw;
                this.menu_func_tbl[this.delegate_idx][2] = func_ret;
                this.delegate_idx++;
            }
        }
    }

    /// <summary>
    /// Pops the top menu by clearing its three callbacks; on an empty stack it does nothing.
    /// </summary>
    private void kill_menu()
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][0] = null;
            this.menu_func_tbl[this.delegate_idx - 1][1] = null;
            this.menu_func_tbl[this.delegate_idx - 1][2] = null;
            this.delegate_idx--;
        }
    }

    /// <summary>
    /// Calls column idx of the top menu: 0 ctrl, 1 draw, 2 return, in the order add_menu stores
    /// them. Nothing runs when the stack is empty.
    /// </summary>
    private void menu_exec(gameSystem.GameLib app, int idx)
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][idx](app);
        }
    }

    private void kill_menu_all()
    {
        while (this.delegate_idx > 0)
        {
            this.kill_menu();
        }
    }

    /// <summary>
    /// Calls each top menu's return callback until the stack is empty. The loop ends only when
    /// delegate_idx reaches 0, so each return callback is expected to remove its own entry, as
    /// kill_menu does. Afterwards bit 16 of mnuFlg is cleared, the map is marked for redraw and
    /// both soft-key modes are reset.
    /// </summary>
    private void kill_menu_ret_all(gameSystem.GameLib app)
    {
        while (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][2](app);
        }
        this.shared_data.mnuFlg &= -17;
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /// <summary>
    /// Draws num with colour 1 when it is below num2, 3 when above, and 0 when equal.
    /// </summary>
    private void para_num_draw(gameSystem.GameLib app, int num, int num2, int x, int y)
    {
        int color = 0;
        if (num - num2 < 0)
        {
            color = 1;
        }
        else if (num - num2 > 0)
        {
            color = 3;
        }
        this.draw_kazu_img(app, num, 1, x, y, color, 0);
    }
}
