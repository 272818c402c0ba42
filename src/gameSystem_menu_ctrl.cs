public partial class gameSystem
{
    /// <summary>
    /// Row 0 is added to the value at scr_hensu[394 + chr] and row 1 to the value at scr_hensu[410
    /// + chr], both indexed by itemKind - 14. Each sum is clamped to its own computed maximum, so
    /// kind 15 adds up to 100 and up to 40.
    /// </summary>
    short[][] item_heal_hmp_add_tbl = { new short[] { 50, 100, 200 }, new short[] { 20, 40, 80 } };	// HP and SP restored by kinds 14 to 16
    /// <summary>
    /// Indexed by itemKind - 1. The 9999 entries still pass through the clamp to the member's
    /// computed maximum, so they work as full refills. Kinds 6 to 8 apply their entry to every
    /// party slot rather than one.
    /// </summary>
    short[] item_heal_hp_add_tbl = { 50, 100, 200, 500, 9999, 50, 100, 9999 };	// HP restored by kinds 1 to 8
    /// <summary>
    /// Indexed by itemKind - 9. With five entries, the branch that reads it stays in range only for
    /// kinds 9 through 13.
    /// </summary>
    short[] item_heal_mp_add_tbl = { 20, 50, 100, 200, 999 };	// SP restored by kinds 9 to 13
    /// <summary>
    /// Indexed by itemKind - 58. The gauge the result is added to is clamped at 900, so kind 60 on
    /// a gauge of 870 ends at 900, not 920.
    /// </summary>
    short[] item_skill_gage_add_tbl = { 10, 20, 50 };	// skill gauge added by kinds 58 to 60
    /// <summary>
    /// Pending bust-up load request. A nonzero value is decremented once, the result picks one
    /// pattern, and the field is then zeroed, so each request loads at most one image.
    /// </summary>
    sbyte menu_stat_img_set_flg;
    /// <summary>
    /// Controls how a tap on a different entry is treated. When it is 0, the tap only moves the
    /// cursor and plays the cursor sound. When it is nonzero, the same tap also counts as a confirm
    /// in the target modes.
    /// </summary>
    int touch_mode;
    /// <summary>
    /// Runs once per frame for the pause menu. It first sets the soft-key layout and loads any
    /// pending bust-up image. It then takes exactly one branch of an else-if chain, in this
    /// priority: close or delay countdown, flick-to-close, item target selection (mnuFlg bit 0x80),
    /// skill target selection (bit 0x2000), an open submenu (bit KEY_DIR_4), cancel, select or tap,
    /// and plain cursor movement. Because the chain is exclusive, no input is read while
    /// menu_act_time is nonzero. Every path ends by OR-ing mnuFlg into cptDrw, so menu flags also
    /// act as redraw requests.
    /// </summary>
    private void menu_ctrl(GameLib app)
    {
        int i;
        int chr;
        int work;
        int target;
        int boxMax;
        int boxBits;
        // Its meaning depends on the branch. In the item and skill target modes, nonzero acts like
        // the select key and confirms. In the top-level menu, nonzero means the tap only moved the
        // cursor and blocks opening a submenu.
        int touched = 0;
        string str;
        // The soft-key layout is only touched while no skill display is shown and mnuFlg bit
        // 0x100000 is clear; otherwise sftKeyChg keeps whatever value it had.
        if ((app.show_skill_flg == 0) && ((shared_data.mnuFlg & 0x100000) == 0))
        {
            // Only kakin_shop_flg values 0 and 2 let this frame reset the layout to 3.
            if ((app.kakin_shop_flg == 0) || (app.kakin_shop_flg == 2))
            {
                app.sftKeyChg = 3;
                // Three states force the layout to 0. The first is system menu entry 9 with selSys
                // 0 in either of two phases. The second is selSys 4 while an effect is drawing.
                // The third is entry 6 with an equipment selection open and genCnt nonzero.
                // Entries 6 and 9 are menu_soubi_init and menu_sys_init in menuInitTbl below.
                if ((((app.selMnu == 9) && (app.selSys == 0)) && ((app.sys_menu_pha == KEY_DIR_15) || (app.sys_menu_pha == KEY_DIR_16))) || ((((app.selMnu == 9) && (app.selSys == 4)) && (app.efe_draw_flg != 0)) || (((app.selMnu == 6) && (app.show_equ_sel != 0)) && (app.genCnt != 0))))
                {
                    app.sftKeyChg = 0;
                }
            }
        }
        // Worked example: a request value of 3 is decremented to 2 and loads bup02 at 662. A value
        // of 1 loads bup00. A value of 7 becomes 6, matches no case and loads nothing.
        if (menu_stat_img_set_flg != 0)
        {
            menu_stat_img_set_flg--;
            if (menu_stat_img_set_flg == 0)
            {
                image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 560, 0, KEY_ALL_WORK_IDX);
            }
            else if (menu_stat_img_set_flg == 1)
            {
                image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 590, 1, KEY_ALL_WORK_IDX);
            }
            else if (menu_stat_img_set_flg == 2)
            {
                image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 662, 2, KEY_ALL_WORK_IDX);
            }
            else if (menu_stat_img_set_flg == 3)
            {
                // For the decremented value 3, party_col_chg_chk(app, 0) chooses between the bup03
                // pattern (index 3) and the bup06 pattern (index 6).
                if (!party_col_chg_chk(app, 0))
                {
                    image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 692, 3, KEY_ALL_WORK_IDX);
                }
                else
                {
                    image_ptn_set_name_png(app, "set1", 4, bup06_ptn, 810, 6, KEY_ALL_WORK_IDX);
                }
            }
            else if (menu_stat_img_set_flg == 4)
            {
                image_ptn_set_name_png(app, "set1", 4, bup04_ptn, 722, 4, KEY_ALL_WORK_IDX);
            }
            else if (menu_stat_img_set_flg == 5)
            {
                image_ptn_set_name_png(app, "set1", 4, bup05_ptn, 752, 5, KEY_ALL_WORK_IDX);
            }
            // The flag is zeroed whichever case ran, so one request never spreads over several
            // frames.
            menu_stat_img_set_flg = 0;
        }
        // A nonzero menu_act_time swallows all menu input this frame and forces the soft keys off.
        // Negative values are a pure delay that counts up to 0. Positive values count down to the
        // menu teardown.
        if (app.menu_act_time != 0)
        {
            app.sftKeyChg = 0;
            // A negative countdown only reaches zero; no teardown happens at the end of it.
            if (app.menu_act_time < 0)
            {
                app.menu_act_time++;
            }
            else if (app.menu_act_time > 0)
            {
                // Positive values are the close countdown. The flick, cancel and shortcut-save
                // paths set it to 5, so teardown happens on the fifth frame after.
                app.menu_act_time--;
                if (app.menu_act_time == 0)
                {
                    // Teardown: the map is redrawn, every menu flag is cleared and key sprites
                    // show again. The -33 mask clears cptDrw bit 0x20. The -257L mask clears
                    // joyTrg bit 0x100, which belongs to the 1280 and 9472 masks tested elsewhere
                    // in this method.
                    app.map_rewrite_flg = 1;
                    shared_data.mnuFlg = 0;
                    shared_data.key_spr_not_draw = 0;
                    app.cptDrw &= -33;
                    app.scr_hensu[7] = 0;
                    shared_data.joyTrg &= -257L;
                    app.sftKeyChg = 2;
                    // Back to the field phase. sftKeyChg2 becomes 5 only when scr_flg[0x8a] is
                    // set. ply_next_pos_wait holds player movement for 5 ticks.
                    if (shared_data.gamPha == KEY_DIR_1)
                    {
                        kill_menu_ret_all(app);
                        app.sftKeyChg2 = 0;
                        if (app.scr_flg[0x8a] != 0)
                        {
                            app.sftKeyChg2 = 5;
                        }
                        app.ply_next_pos_wait = 5;
                    }
                    else if (app.btl_jump != 0)
                    {
                        kill_menu_ret_all(app);
                        app.btl_jump = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 6;
                        sel_ctrl_init(app, 1, app.selBtlBk, 3);
                        app.ply_stat_draw_flg = 1;
                        app.sync_time = 80;
                        app.ply_stat_draw_flg = 2;
                        shared_data.key_spr_not_draw = 1;
                        shared_data.sys_window_flg |= KEY_DIR_20;
                        menu_bup_sub_img_del(app);
                    }
                }
            }
        }
        else if (((((app.kakin_jump_flg == 0) && (app.kakin_shop_flg == 0)) && ((shared_data.mnuFlg & 0x100000) == 0)) && ((app.menu_act_time == 0) && (shared_data.sys_save[KEY_DIR_17] == 0))) && (flick_chk(KEY_DIR_ANA_ALL, -screen_ofx, 0, screen_width, 180, -screen_ofx, 0, screen_width, 100) == 3))
        {
            // A flick_chk result of 3 in the top screen band starts the same 5-frame close as the
            // cancel key. It is accepted only with no kakin flags, mnuFlg bit 0x100000 clear, no
            // countdown and sys_save[KEY_DIR_17] zero.
            snd_req_sub(app, KEY_DIR_3, 1);
            app.menu_act_time = 5;
        }
        else if ((shared_data.mnuFlg & 128) != 0)
        {
            // A nonzero use_item_wait_cnt means the last use emptied the stock. The counter runs
            // down to KEY_DIR_3, and after that any key in mask 9472 (bits 0x2000, 0x400, 0x100)
            // ends item targeting.
            if (app.use_item_wait_cnt != 0)
            {
                if (app.use_item_wait_cnt > KEY_DIR_3)
                {
                    app.use_item_wait_cnt--;
                }
                if ((app.use_item_wait_cnt <= KEY_DIR_3) && ((shared_data.joyTrg & 9472L) != 0L))
                {
                    // The soft key and the other keys play different sounds; the exit steps that
                    // follow are the same for both.
                    if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                    else
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                    }
                    // Leaves item targeting completely. The -129 mask clears mnuFlg bit 0x80,
                    // which selected this branch, and efe_all_reset clears the target effects.
                    app.use_item_wait_cnt = 0;
                    app.use_item_num = -1;
                    app.use_item_chr = -1;
                    app.item_use_mode = 0;
                    shared_data.mnuFlg &= -129;
                    efe_all_reset(0, 0);
                }
            }
            else
            {
                touched = 0;
                // Taps arrive as bits of mask 258048 (0x3F000, six bits, one per party slot). They
                // are read only when neither bit of mask 1280 (0x100 and 0x400) is set, so a real
                // key press wins over a tap.
                if (((shared_data.joyTrg & 1280L) == 0L) && ((shared_data.joyTrg & 258048L) != 0L))
                {
                    i = get_sc_key_idx(shared_data.joyTrg & 258048L);
                    // A tap on another slot moves selUse. Mode 2 confirms at once. Other modes
                    // move the sel_ctrl cursor over player_max slots, and touch_mode decides
                    // between a cursor sound and an immediate confirm.
                    if (app.selUse != i)
                    {
                        app.selUse = i;
                        if (app.item_use_mode == 2)
                        {
                            touched = 1;
                        }
                        else
                        {
                            sel_ctrl_init(app, 1, app.selUse, app.player_max);
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                            }
                            else
                            {
                                touched = 1;
                            }
                        }
                    }
                    else
                    {
                        // Tapping the slot that is already selected always confirms.
                        touched = 1;
                    }
                }
                // Mask 1280 holds both the select and cancel bits. The inner test on
                // _KEY_DIR_SELECT separates them, and a set touched is treated as select.
                if (((shared_data.joyTrg & 1280L) != 0L) || (touched != 0))
                {
                    int skipRedraw = 0;
                    if (((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) || (touched != 0))
                    {
                        // usable starts at 1 and is cleared by any branch that refuses the item.
                        // useCount counts members actually changed by multi-target and multi-stat
                        // items. waitFlg marks kinds whose last use starts the wait state.
                        // soundPlayed suppresses the default sound at the end.
                        int usable = 1;
                        int useCount = 0;
                        int waitFlg = 0;
                        int soundPlayed = 0;
                        shared_data.joy_wait = 2L;
                        // Column 0 of the item's item_dat_tbl row is its attribute bits and column
                        // 2 is its kind. The row is chosen by the item id stored at
                        // have_item_list[itemIdx].
                        sbyte itemAttr = (sbyte) item_dat_tbl[app.have_item_list[app.itemIdx]][0];
                        // Mode 4 skips every effect below. It only decides whether usable
                        // survives, which controls whether the item is removed.
                        if (app.item_use_mode != 4)
                        {
                            // Items without attribute bit KEY_DIR_4 reach the "cannot use" dialog
                            // at the end of this if.
                            if ((itemAttr & KEY_DIR_4) != 0)
                            {
                                int itemKind = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
                                short maxVal;
                                short addVal;
                                short statVal = 100;
                                // A party slot maps to a character index through scr_hensu[269 +
                                // slot]. All per-character values below are read at base + chr.
                                // Only the multi-target loop skips negative (empty) slots.
                                chr = app.scr_hensu[269 + app.selUse];
                                if (itemKind <= 8)
                                {
                                    short targetNum = 1;
                                    waitFlg = 1;
                                    // Kinds 6 to 8 loop over every slot up to player_max. Lower
                                    // kinds loop once on the selected slot.
                                    if (itemKind >= 6)
                                    {
                                        targetNum = app.player_max;
                                    }
                                    for (i = 0; i < targetNum; i++)
                                    {
                                        if (targetNum > 1)
                                        {
                                            work = i;
                                        }
                                        else
                                        {
                                            work = app.selUse;
                                        }
                                        chr = app.scr_hensu[269 + work];
                                        if (chr < 0)
                                        {
                                            continue;
                                        }
                                        // The cap is the sum of three entries. Worked example: 300
                                        // + 40 + 0 gives 340. A member at 310 healed by kind 2
                                        // (+100) would reach 410 and is clamped to 340.
                                        maxVal = (short) ((app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr]) + app.scr_hensu[722 + chr]);
                                        if (app.scr_hensu[394 + chr] < maxVal)
                                        {
                                            // A member whose value at 394 is 0 or below is
                                            // refused, so these kinds cannot lift a member off
                                            // zero.
                                            if (app.scr_hensu[394 + chr] > 0)
                                            {
                                                addVal = item_heal_hp_add_tbl[itemKind - 1];
                                                app.scr_hensu[394 + chr] += addVal;
                                                if (app.scr_hensu[394 + chr] > maxVal)
                                                {
                                                    app.scr_hensu[394 + chr] = maxVal;
                                                }
                                                // After clamping, the new value is copied to gchr_hp
                                                // at plyIdx and a status redraw (cptDrw bit 2) is
                                                // requested.
                                                app.gchr_hp[app.plyIdx] = app.scr_hensu[394 + chr];
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                soundPlayed = 1;
                                                useCount++;
                                            }
                                            else
                                            {
                                                usable = 0;
                                            }
                                        }
                                        else
                                        {
                                            usable = 0;
                                        }
                                    }
                                    // The dialog appears only when nobody changed. For a
                                    // party-wide kind, one full member sets usable to 0, but
                                    // useCount > 0 still lets the item be consumed below.
                                    if (useCount == 0)
                                    {
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "すでに最大値なので使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "已达到最大值！        ");
                                        }
                                    }
                                }
                                else if (itemKind <= KEY_DIR_1)
                                {
                                    waitFlg = 1;
                                    // The SP-type stat can only rise while the value at 394 is
                                    // above 0. The cap is the sum of entries 418, 554 and 730, in
                                    // the same way as the cap at 218.
                                    if (app.scr_hensu[394 + chr] > 0)
                                    {
                                        maxVal = (short) ((app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr]) + app.scr_hensu[730 + chr]);
                                        if (app.scr_hensu[410 + chr] < maxVal)
                                        {
                                            addVal = item_heal_mp_add_tbl[itemKind - 9];
                                            app.scr_hensu[410 + chr] += addVal;
                                            if (app.scr_hensu[410 + chr] > maxVal)
                                            {
                                                app.scr_hensu[410 + chr] = maxVal;
                                            }
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            soundPlayed = 1;
                                        }
                                        else
                                        {
                                            usable = 0;
                                            shared_data.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else
                                            {
                                                dialog(app, "已达到最大值！        ");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind <= KEY_DIR_5)
                                {
                                    waitFlg = 1;
                                    if (app.scr_hensu[394 + chr] > 0)
                                    {
                                        // usable works as a two-counter here. It starts at 2 and
                                        // loses 1 for each of the two stats already at its cap, so
                                        // 0 means neither could rise.
                                        usable = 2;
                                        maxVal = (short) ((app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr]) + app.scr_hensu[722 + chr]);
                                        if (app.scr_hensu[394 + chr] < maxVal)
                                        {
                                            addVal = item_heal_hmp_add_tbl[0][itemKind - 14];
                                            app.scr_hensu[394 + chr] += addVal;
                                            if (app.scr_hensu[394 + chr] > maxVal)
                                            {
                                                app.scr_hensu[394 + chr] = maxVal;
                                            }
                                            app.gchr_hp[app.plyIdx] = app.scr_hensu[394 + chr];
                                        }
                                        else
                                        {
                                            usable--;
                                        }
                                        maxVal = (short) ((app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr]) + app.scr_hensu[730 + chr]);
                                        if (app.scr_hensu[410 + chr] < maxVal)
                                        {
                                            addVal = item_heal_hmp_add_tbl[1][itemKind - 14];
                                            app.scr_hensu[410 + chr] += addVal;
                                            if (app.scr_hensu[410 + chr] > maxVal)
                                            {
                                                app.scr_hensu[410 + chr] = maxVal;
                                            }
                                        }
                                        else
                                        {
                                            usable--;
                                        }
                                        // Worked example: first stat full and second stat below
                                        // its cap gives usable 2 - 1 = 1. Only the second stat
                                        // rises, and the item still counts as used.
                                        if (usable != 0)
                                        {
                                            usable = 1;
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            soundPlayed = 1;
                                        }
                                        else
                                        {
                                            shared_data.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else
                                            {
                                                dialog(app, "已达到最大值！        ");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_7)
                                {
                                    waitFlg = 1;
                                    // The test uses SYS_KEY_BUTTON_OFF and the -513 mask clears
                                    // bit 0x200 of the status word at 864 + chr. When the test
                                    // fails, the item is refused.
                                    if ((app.scr_hensu[864 + chr] & SYS_KEY_BUTTON_OFF) != 0)
                                    {
                                        app.scr_hensu[864 + chr] &= -513;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_13, 1);
                                        soundPlayed = 1;
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_8)
                                {
                                    waitFlg = 1;
                                    // Same pattern with SYS_KEY_BUTTON_MOVE_END and the -1025
                                    // mask, which clears bit 0x400.
                                    if ((app.scr_hensu[864 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                    {
                                        app.scr_hensu[864 + chr] &= -1025;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_13, 1);
                                        soundPlayed = 1;
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_6)
                                {
                                    // 15872 is 0x3E00 (bits 9 to 13). If any of them is set, the
                                    // assignment keeps only bit 15 (32768), so every other status
                                    // bit is cleared too. waitFlg is not set here, so running out
                                    // does not start the wait state.
                                    if ((app.scr_hensu[864 + chr] & 15872) != 0)
                                    {
                                        app.scr_hensu[864 + chr] = (short) (app.scr_hensu[864 + chr] & 32768);
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_13, 1);
                                        soundPlayed = 1;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "状態異常が回復しました");
                                        }
                                        else
                                        {
                                            dialog(app, "已从不良状态中恢复！            ");
                                        }
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if ((itemKind >= 58) && (itemKind <= 60))
                                {
                                    if (app.scr_hensu[394 + chr] > 0)
                                    {
                                        // The gauge at 800 + chr is capped at 900. The item needs
                                        // the value at 394 above 0 and a gauge below 900.
                                        if (app.scr_hensu[800 + chr] < 900)
                                        {
                                            addVal = item_skill_gage_add_tbl[itemKind - 58];
                                            app.scr_hensu[800 + chr] += addVal;
                                            if (app.scr_hensu[800 + chr] > 900)
                                            {
                                                app.scr_hensu[800 + chr] = 900;
                                            }
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_13, 1);
                                            soundPlayed = 1;
                                        }
                                        else
                                        {
                                            usable = 0;
                                            shared_data.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else
                                            {
                                                dialog(app, "已达到最大值！        ");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_24)
                                {
                                    app.scr_hensu[1095] = 0;
                                    // Worked example: if srnd(app) % KEY_DIR_9 is 3, the value at
                                    // 1094 becomes (140 + 3) * 4 = 572, and the value at 1095 is
                                    // reset to 0 first.
                                    app.scr_hensu[1094] = (short) (140 + (srnd(app) % KEY_DIR_9));
                                    app.scr_hensu[1094] *= 4;
                                    snd_req_sub(app, KEY_DIR_13, 1);
                                    soundPlayed = 1;
                                    // Setting scr_hensu[3] and scr_hensu[0] hands control to the
                                    // script, and the menu is closed right away with the same flag
                                    // resets as the teardown. usable stays 1, so the item is still
                                    // removed after the menu is gone.
                                    app.scr_hensu[3] = KEY_DIR_25;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    shared_data.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    shared_data.not_flip_cnt = 2;
                                    kill_menu_ret_all(app);
                                    menu_bup_img_delete(app);
                                    shared_data.key_spr_not_draw = 0;
                                }
                                else if ((itemKind >= KEY_DIR_17) && (itemKind < KEY_DIR_24))
                                {
                                    if (app.scr_hensu[394 + chr] > 0)
                                    {
                                        // The 1 to 3 default is drawn first and then replaced for
                                        // two kinds, so those kinds call srnd twice. KEY_DIR_17
                                        // gives 10 to 14, KEY_DIR_18 gives 5 to 8 and KEY_DIR_23 a
                                        // fixed 2.
                                        addVal = (short) ((srnd(app) % 3) + 1);
                                        if (itemKind == KEY_DIR_17)
                                        {
                                            addVal = (short) ((srnd(app) % 5) + 10);
                                        }
                                        else if (itemKind == KEY_DIR_18)
                                        {
                                            addVal = (short) ((srnd(app) % 4) + 5);
                                        }
                                        else if (itemKind == KEY_DIR_23)
                                        {
                                            addVal = 2;
                                        }
                                        // Every branch assigns 9999, so the cap is 9999 whichever
                                        // kind is used.
                                        maxVal = 9999;
                                        if (itemKind == KEY_DIR_17)
                                        {
                                            maxVal = 9999;
                                        }
                                        else if (itemKind == KEY_DIR_18)
                                        {
                                            maxVal = 9999;
                                        }
                                        if (itemKind == KEY_DIR_23)
                                        {
                                            // KEY_DIR_23 raises the four stats at get_stat indices
                                            // 2 to 5 by 2 each. Stats already at 9999 are skipped,
                                            // and the item fails only when all four are there.
                                            for (i = 0; i < 4; i++)
                                            {
                                                statVal = (short) get_stat(app, chr, 2 + i, 0);
                                                if (statVal < maxVal)
                                                {
                                                    stat_add_set(app, chr, 2 + i, addVal, 1);
                                                    useCount++;
                                                }
                                            }
                                            shared_data.dialogFlg = 2;
                                            if (useCount == 0)
                                            {
                                                usable = 0;
                                                if (japan)
                                                {
                                                    dialog(app, "すでに最大値なので使用できません！");
                                                }
                                                else
                                                {
                                                    dialog(app, "已达到最大值！        ");
                                                }
                                            }
                                            else
                                            {
                                                snd_req_sub(app, KEY_DIR_13, 1);
                                                soundPlayed = 1;
                                                app.cptDrw |= 2;
                                                if (japan)
                                                {
                                                    str = $"STR,VIT,MND,SPDが{addVal}増加しました";
                                                }
                                                else
                                                {
                                                    str = $"STR, VIT, MND, & SPD 提升 {addVal}！          ";
                                                }
                                                dialog(app, str);
                                            }
                                        }
                                        else
                                        {
                                            // Other kinds raise one stat at index itemKind -
                                            // KEY_DIR_17. The same index picks the name from the
                                            // six-entry arrays, so the kinds in this range must
                                            // map to indices 0 to 5.
                                            statVal = (short) get_stat(app, chr, 0 + (itemKind - KEY_DIR_17), 0);
                                            if (statVal < maxVal)
                                            {
                                                string[] statNamesJp = new string[] { "最大HP", "最大EP", "STR", "VIT", "MND", "SPD" };
                                                string[] statNamesEn = new string[] { "Max HP", "Max EP", "STR", "VIT", "MND", "SPD" };
                                                stat_add_set(app, chr, itemKind - KEY_DIR_17, addVal, 1);
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_13, 1);
                                                soundPlayed = 1;
                                                shared_data.dialogFlg = 2;
                                                if (japan)
                                                {
                                                    str = $"{statNamesJp[itemKind - KEY_DIR_17]}が{addVal}増加しました";
                                                }
                                                else
                                                {
                                                    str = $"{statNamesEn[itemKind - KEY_DIR_17]} 提升 {addVal}！          ";
                                                }
                                                dialog(app, str);
                                            }
                                            else
                                            {
                                                usable = 0;
                                                shared_data.dialogFlg = 2;
                                                if (japan)
                                                {
                                                    dialog(app, "すでに最大値なので使用できません！");
                                                }
                                                else
                                                {
                                                    dialog(app, "已达到最大值！        ");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_26)
                                {
                                    app.scr_hensu[3] = KEY_DIR_21;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    shared_data.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    shared_data.not_flip_cnt = 2;
                                    // A negative first column of map_escape_tbl for the current
                                    // map (scr_hensu[260]) blocks escaping. In that case
                                    // scr_hensu[264] becomes 2 if it was 0, and the item is kept.
                                    if (map_escape_tbl[app.scr_hensu[260]][0] < 0)
                                    {
                                        if (app.scr_hensu[264] == 0)
                                        {
                                            app.scr_hensu[264] = 2;
                                        }
                                        usable = 0;
                                    }
                                    app.item_use_mode = 0;
                                    // Only when scr_hensu[264] is still 0 are the pending event
                                    // and talk ids cleared. Otherwise the item is kept. The menu
                                    // closes in either case.
                                    if (app.scr_hensu[264] == 0)
                                    {
                                        app.ply_atr_now_eve = -1;
                                        app.bk_talk_id = -1;
                                    }
                                    else
                                    {
                                        usable = 0;
                                    }
                                    kill_menu_ret_all(app);
                                    menu_bup_img_delete(app);
                                    shared_data.key_spr_not_draw = 0;
                                }
                                else if ((itemKind == KEY_DIR_ANA_ALL3) || (itemKind == KEY_DIR_ANA_ALL4))
                                {
                                    // The value at 393 is capped by the value at 762. Neither
                                    // index depends on chr, so this item does not change a party
                                    // member.
                                    if (app.scr_hensu[393] < app.scr_hensu[762])
                                    {
                                        // Worked example: at 950 of 1000, KEY_DIR_ANA_ALL4 adds
                                        // 100 and the result is clamped to 1000. The dialog still
                                        // shows the full 100.
                                        addVal = KEY_DIR_18;
                                        if (itemKind == KEY_DIR_ANA_ALL4)
                                        {
                                            addVal = 100;
                                        }
                                        app.scr_hensu[393] += addVal;
                                        if (app.scr_hensu[393] > app.scr_hensu[762])
                                        {
                                            app.scr_hensu[393] = app.scr_hensu[762];
                                        }
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_13, 1);
                                        soundPlayed = 1;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            str = $"TPが{addVal}回復しました";
                                        }
                                        else
                                        {
                                            str = $"回复 {addVal} EP ！     ";
                                        }
                                        dialog(app, str);
                                    }
                                    else
                                    {
                                        usable = 0;
                                        shared_data.dialogFlg = 2;
                                        if (japan)
                                        {
                                            dialog(app, "すでに最大値なので使用できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "已达到最大值！        ");
                                        }
                                    }
                                }
                                else if (itemKind == KEY_DIR_27)
                                {
                                    // Counts the unopened chests on the current map. A map with no
                                    // chests writes 10 to scr_hensu[1093]. Otherwise the value
                                    // records whether any chests remain.
                                    work = 0;
                                    boxMax = map_item_max_get(app, app.scr_hensu[260]);
                                    if (boxMax == 0)
                                    {
                                        app.scr_hensu[1093] = 10;
                                    }
                                    else
                                    {
                                        // The opened-chest bits come from tbx_bit_data_get keyed
                                        // by scr_hensu[299]. The loop counts slots, out of
                                        // KEY_DIR_20, whose tbox_map_idx_tbl entry equals this map
                                        // and whose bit is set.
                                        boxBits = tbx_bit_data_get(app, app.scr_hensu[299]);
                                        for (i = 0; i < KEY_DIR_20; i++)
                                        {
                                            if ((app.tbox_map_idx_tbl[i] == app.scr_hensu[260]) && ((boxBits & (1 << i)) != 0))
                                            {
                                                work++;
                                            }
                                        }
                                        // Worked example: 5 chests on the map and 3 matching set
                                        // bits gives 2. That count is stored in code_put_work[0]
                                        // for the dialog.
                                        if ((boxMax - work) > 0)
                                        {
                                            app.code_put_work[0] = boxMax - work;
                                            app.scr_hensu[1093] = KEY_DIR_18;
                                        }
                                        else
                                        {
                                            app.scr_hensu[1093] = KEY_DIR_8;
                                        }
                                    }
                                    shared_data.dialogFlg = 2;
                                    i = 0;
                                    int boxMsg = 0;
                                    // KEY_DIR_28 gives the "cannot use here" message and keeps the
                                    // item. Any other value gives a message and the item is used.
                                    if (app.scr_hensu[1093] == KEY_DIR_28)
                                    {
                                        usable = 0;
                                        if (japan)
                                        {
                                            dialog(app, "ここでは使えません！");
                                        }
                                        else
                                        {
                                            dialog(app, "无法使用！      ");
                                        }
                                    }
                                    else
                                    {
                                        if (app.scr_hensu[1093] == KEY_DIR_8)
                                        {
                                            boxMsg = 3;
                                        }
                                        else if (app.scr_hensu[1093] == KEY_DIR_18)
                                        {
                                            boxMsg = 4;
                                        }
                                        // Any scr_hensu[1093] value other than KEY_DIR_8 or
                                        // KEY_DIR_18 leaves boxMsg at 0, which gives the no-chest
                                        // message.
                                        if (boxMsg == 0)
                                        {
                                            if (japan)
                                            {
                                                dialog(app, "ここには､宝箱はありません･･");
                                            }
                                            else
                                            {
                                                dialog(app, "这里没有宝箱……                                   ");
                                            }
                                        }
                                        else if (boxMsg == 3)
                                        {
                                            if (japan)
                                            {
                                                dialog(app, "ここの宝箱は全て収集済みです！");
                                            }
                                            else
                                            {
                                                dialog(app, "这里的宝箱已经检查完了！                                     ");
                                            }
                                        }
                                        else if (boxMsg == 4)
                                        {
                                            if (japan)
                                            {
                                                // The count goes into diaSubStr before dialog is
                                                // called, and the main text passed to dialog is only
                                                // the lead-in part of the sentence.
                                                app.diaSubStr = $"{app.code_put_work[0]}個あります！";
                                                dialog(app, "ここには､開けていない宝箱が");
                                            }
                                            else
                                            {
                                                app.diaSubStr = $"这里仍有 {app.code_put_work[0]} 个未开启的宝箱！                        ";
                                                dialog(app, "有         ");
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                usable = 0;
                                if (japan)
                                {
                                    dialog(app, "使えません");
                                }
                                else
                                {
                                    dialog(app, "无法使用！      ");
                                }
                            }
                        }
                        else if (app.selUse != 0)
                        {
                            // In mode 4, any selUse other than 0 keeps the item. With selUse 0,
                            // usable stays 1 and the item is removed below without any effect.
                            usable = 0;
                        }
                        // The KEY_DIR_4 sound plays whenever no effect sound did, which covers
                        // refusals, mode 4 and the script-driven kinds.
                        if (soundPlayed == 0)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                        }
                        // The item is removed when the use succeeded or when at least one member
                        // of a party-wide use changed.
                        if ((usable != 0) || (useCount > 0))
                        {
                            // Removal needs attribute bit KEY_DIR_20 clear or USER_KEY_BUTTON_MAX
                            // set. Otherwise the effect has already been applied, but the item
                            // stays and the "cannot discard" dialog is shown.
                            if (((itemAttr & KEY_DIR_20) == 0) || ((itemAttr & USER_KEY_BUTTON_MAX) != 0))
                            {
                                item_chk(app, app.have_item_list[app.itemIdx], 0);
                                item_reset(app, 3, 7, 1);
                                // Only when the stock hits 0 and the kind set waitFlg does the
                                // wait state from the top of this branch begin. Kinds without
                                // waitFlg keep targeting open even when none are left.
                                if ((get_have_item_num(app, app.use_item_num, 0) == 0) && (waitFlg != 0))
                                {
                                    app.use_item_wait_cnt = KEY_DIR_8;
                                }
                            }
                            else if (japan)
                            {
                                dialog(app, "捨てられません");
                            }
                            else
                            {
                                dialog(app, "无法丢弃！          ");
                            }
                        }
                    }
                    else
                    {
                        // Cancel key: clears the same flags as the wait-state exit and drops back
                        // to the list that opened item targeting.
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.item_use_mode = 0;
                        shared_data.mnuFlg &= -129;
                        efe_all_reset(0, 0);
                    }
                    // skipRedraw is never changed in this block, so a confirmed or cancelled frame
                    // always requests the status redraw.
                    if (skipRedraw == 0)
                    {
                        app.cptDrw |= 2;
                    }
                }
                else
                {
                    // With no key pressed, sel_ctrl moves the slot cursor that sel_ctrl_init set
                    // up.
                    app.selUse = sel_ctrl(app);
                }
            }
        }
        else if ((shared_data.mnuFlg & 8192) != 0)
        {
            // Skill targeting uses the same wait-state pattern as item targeting. On exit it also
            // sets show_chr_sel to 1, which returns to character selection rather than the item
            // list.
            if (app.use_item_wait_cnt != 0)
            {
                if (app.use_item_wait_cnt > KEY_DIR_3)
                {
                    app.use_item_wait_cnt--;
                }
                if ((app.use_item_wait_cnt <= KEY_DIR_3) && ((shared_data.joyTrg & 9472L) != 0L))
                {
                    if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                    else
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                    }
                    app.use_item_wait_cnt = 0;
                    app.use_item_chr = -1;
                    app.use_item_num = -1;
                    app.item_use_mode = 0;
                    shared_data.mnuFlg &= -8193;
                    efe_all_reset(0, 0);
                    app.show_chr_sel = 1;
                }
            }
            else
            {
                touched = 0;
                if (((shared_data.joyTrg & 1280L) == 0L) && ((shared_data.joyTrg & 258048L) != 0L))
                {
                    i = get_sc_key_idx(shared_data.joyTrg & 258048L);
                    if (app.selUse != i)
                    {
                        app.selUse = i;
                        // In mode 5 a tap on another slot only moves the cursor over player_max
                        // slots, unless touch_mode is set. In any other mode a tap on a different
                        // slot confirms at once.
                        if (app.item_use_mode == 5)
                        {
                            sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                            }
                            else
                            {
                                touched = 1;
                            }
                        }
                        else
                        {
                            touched = 1;
                        }
                    }
                    else
                    {
                        touched = 1;
                    }
                }
                if (((shared_data.joyTrg & 1280L) != 0L) || (touched != 0))
                {
                    if (((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) || (touched != 0))
                    {
                        int spCost = 0;
                        int skillNo;
                        int skillType;
                        int effect1;
                        int effect2;
                        int healVal;
                        int endIdx;
                        int maxHp;
                        int effectCount;
                        shared_data.joy_wait = 2L;
                        // In this mode have_item_list[itemIdx] holds a skill number. Column 2 of
                        // its skill_data_tbl row is the type, and columns 8 and 9 are two effect
                        // codes.
                        skillNo = app.have_item_list[app.itemIdx];
                        skillType = skill_data_tbl[skillNo][2];
                        effect1 = skill_data_tbl[skillNo][8];
                        effect2 = skill_data_tbl[skillNo][9];
                        // The SP cost depends on the caster's battle order position and column 0.
                        // The base heal amount comes from the sum of three entries at 498, 586 and
                        // 952 for use_item_chr.
                        spCost = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[skillNo][0], skillNo);
                        healVal = heel_hp_damage_get(app, (app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr]) + app.scr_hensu[952 + app.use_item_chr], skillNo);
                        // Type-9 heals and KEY_DIR_6 effects pick their targets from column 3: 0
                        // means only the selected slot, anything else means every slot. All other
                        // skills run the loop once, on slot 0.
                        if ((skillType == 9) || (effect1 == KEY_DIR_6) || (effect2 == KEY_DIR_6))
                        {
                            if (skill_data_tbl[skillNo][3] == 0)
                            {
                                chr = app.selUse;
                                endIdx = chr + 1;
                            }
                            else
                            {
                                chr = 0;
                                endIdx = app.player_max;
                            }
                        }
                        else
                        {
                            chr = 0;
                            endIdx = 1;
                        }
                        effectCount = 0;
                        target = 0;
                        for (i = chr; i < endIdx; i++)
                        {
                            target = app.scr_hensu[269 + i];
                            // Effects are tested in a fixed order, and only the first matching one
                            // applies per target. KEY_DIR_6 clears bit 0x400 if set, otherwise bit
                            // 0x200, so one cast clears only one of them per target.
                            if ((effect1 == KEY_DIR_6) || (effect2 == KEY_DIR_6))
                            {
                                if ((app.scr_hensu[864 + target] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                {
                                    app.scr_hensu[864 + target] &= -1025;
                                    effectCount++;
                                }
                                else if ((app.scr_hensu[864 + target] & SYS_KEY_BUTTON_OFF) != 0)
                                {
                                    app.scr_hensu[864 + target] &= -513;
                                    effectCount++;
                                }
                            }
                            else if ((effect1 == KEY_DIR_5) || (effect2 == KEY_DIR_5))
                            {
                                // Same clearing rule as the item at 423: any of bits 9 to 13 set
                                // means only bit 15 is kept.
                                if ((app.scr_hensu[864 + target] & 15872) != 0)
                                {
                                    app.scr_hensu[864 + target] = (short) (app.scr_hensu[864 + target] & 32768);
                                    effectCount++;
                                }
                            }
                            else if (effect1 == 133)
                            {
                                // Effect 133 toggles bit 15. Setting it also stores 150 at 824 +
                                // target. Clearing it is allowed only when fly_down_chk reports
                                // nonzero, and it zeroes that value again.
                                if ((app.scr_hensu[864 + target] & 32768) == 0)
                                {
                                    app.scr_hensu[864 + target] = (short) (app.scr_hensu[864 + target] | 32768);
                                    app.scr_hensu[824 + target] = 150;
                                    effectCount++;
                                }
                                else if (fly_down_chk(app, btl_narabi_idx_get(app, target)) != 0)
                                {
                                    app.scr_hensu[864 + target] = (short) (app.scr_hensu[864 + target] & -32769);
                                    app.scr_hensu[824 + target] = 0;
                                    effectCount++;
                                }
                            }
                            else if ((effect1 == 117) || (effect2 == 117))
                            {
                                // Effect 117 closes the menu and returns from the method at once,
                                // leaving the loop and every later step. SP and counter 1101 are
                                // charged only when escaping is allowed and scr_hensu[264] is 0.
                                app.scr_hensu[3] = KEY_DIR_23;
                                app.scr_hensu[0] = 1;
                                app.map_rewrite_flg = 1;
                                shared_data.mnuFlg = 0;
                                app.scr_hensu[7] = 0;
                                app.sftKeyChg = 0;
                                app.sftKeyChg2 = 0;
                                shared_data.not_flip_cnt = 2;
                                app.item_use_mode = 0;
                                if (map_escape_tbl[app.scr_hensu[260]][0] < 0)
                                {
                                    if (app.scr_hensu[264] == 0)
                                    {
                                        app.scr_hensu[264] = 2;
                                    }
                                }
                                else if (app.scr_hensu[264] == 0)
                                {
                                    app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short) spCost;
                                    Update_Counter(app, 1101, 1);
                                    app.ply_atr_now_eve = -1;
                                    app.bk_talk_id = -1;
                                }
                                kill_menu_ret_all(app);
                                menu_bup_img_delete(app);
                                shared_data.key_spr_not_draw = 0;
                                snd_req_sub(app, KEY_DIR_4, 1);
                                return;
                            }
                            // The heal runs after any status effect in the same iteration, so one
                            // target can count twice in effectCount. Targets at 0 or below are
                            // never healed.
                            if ((skillType == 9) && ((healVal > 0) && (app.scr_hensu[394 + target] > 0)))
                            {
                                // Worked example: with a cap of 800 and effect1 59, column 7 set
                                // to 30 gives 800 * 30 / 100 = 240 instead of the base heal
                                // amount.
                                maxHp = (short) ((app.scr_hensu[402 + target] + app.scr_hensu[546 + target]) + app.scr_hensu[722 + target]);
                                if (maxHp > 9999)
                                {
                                    maxHp = 9999;
                                }
                                if (skill_data_tbl[skillNo][8] == 59)
                                {
                                    healVal = (maxHp * skill_data_tbl[skillNo][7]) / 100;
                                }
                                if (app.scr_hensu[394 + target] < maxHp)
                                {
                                    app.scr_hensu[394 + target] += (short) healVal;
                                    if (app.scr_hensu[394 + target] > maxHp)
                                    {
                                        app.scr_hensu[394 + target] = (short) maxHp;
                                    }
                                    effectCount++;
                                }
                            }
                        }
                        app.cptDrw |= 2;
                        // With no effect at all, status-type skills (133, KEY_DIR_5, KEY_DIR_6)
                        // show "cannot use" and the rest show "already at maximum". No SP is
                        // spent.
                        if (effectCount == 0)
                        {
                            shared_data.dialogFlg = 2;
                            if ((effect1 == 133) || (effect1 == KEY_DIR_5) || (effect1 == KEY_DIR_6))
                            {
                                if (japan)
                                {
                                    dialog(app, "使用できません！");
                                }
                                else
                                {
                                    dialog(app, "无法使用！      ");
                                }
                            }
                            else if (japan)
                            {
                                dialog(app, "すでに最大値なので使用できません！");
                            }
                            else
                            {
                                dialog(app, "已达到最大值！        ");
                            }
                            snd_req_sub(app, KEY_DIR_4, 1);
                        }
                        else
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            Update_Counter(app, 1101, 1);
                            app.use_item_wait_cnt = 0;
                            // SP is taken from the character in slot show_chr. Worked example: 30
                            // SP and cost 12 leaves 18, so targeting stays open. The next cast
                            // leaves 6, below 12, so the wait counter is started.
                            app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short) spCost;
                            if (app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] < spCost)
                            {
                                app.use_item_wait_cnt = KEY_DIR_8;
                            }
                        }
                    }
                    // The soft key leaves skill targeting for character selection. It is checked
                    // even on a frame that just confirmed.
                    if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                        shared_data.mnuFlg &= -8193;
                        app.show_chr_sel = 1;
                        app.item_use_mode = 0;
                        efe_all_reset(0, 0);
                    }
                    app.cptDrw |= 2;
                }
                else
                {
                    app.selUse = sel_ctrl(app);
                }
            }
        }
        else if ((shared_data.mnuFlg & KEY_DIR_4) != 0)
        {
            // While a submenu is open it is redrawn every frame. Input is passed to menu_exec
            // unless the soft key was triggered.
            app.cptDrw |= 2;
            if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, KEY_DIR_3, 1);
                // Bit 0x40 marks a confirmation layer inside the submenu. The soft key clears only
                // that layer, and in battle phase battle_flg is set again.
                if ((shared_data.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                {
                    shared_data.mnuFlg &= -65;
                    if (shared_data.gamPha == KEY_DIR_22)
                    {
                        app.battle_flg = true;
                    }
                }
                else
                {
                    if (shared_data.gamPha == 10)
                    {
                        app.cptDrw |= 8;
                    }
                    // Mode 2 asks the submenu to go back. A delegate_idx of 0 afterwards means it
                    // has left its last level, and the branches below decide where control goes
                    // next.
                    menu_exec(app, 2);
                    if (delegate_idx == 0)
                    {
                        // In battle phase the whole menu is dropped, and control goes back to
                        // command selection with the same setup as the countdown teardown.
                        if (shared_data.gamPha == KEY_DIR_22)
                        {
                            shared_data.mnuFlg = 0;
                            app.map_rewrite_flg = 1;
                            app.scr_hensu[7] = 0;
                            shared_data.joyTrg &= -257L;
                            shared_data.not_flip_cnt = 2;
                            app.btl_jump = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 6;
                            sel_ctrl_init(app, 1, app.selBtlBk, 3);
                            app.ply_stat_draw_flg = 1;
                            app.sync_time = 80;
                            app.ply_stat_draw_flg = 2;
                            menu_bup_sub_img_del(app);
                        }
                        else if ((app.kakin_jump_flg != 0) || (app.review_flg != 0))
                        {
                            // After a kakin jump or review, the selections saved in selEqu, selUse
                            // and selSubMnu are copied back to selSys, selGrp and selAsk.
                            // crack_flg chooses a 3- or 4-entry cursor.
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            if (app.kakin_jump_flg == 3)
                            {
                                app.sftKeyChg = 0;
                            }
                            app.review_flg = 0;
                            app.kakin_jump_flg = 0;
                            app.map_rewrite_flg = 1;
                            shared_data.mnuFlg = 0;
                            app.cptDrw &= -33;
                            app.scr_hensu[7] = 0;
                            shared_data.joyTrg &= -257L;
                            app.selSys = app.selEqu;
                            app.selGrp = app.selUse;
                            app.selAsk = app.selSubMnu;
                            if (shared_data.crack_flg == 0)
                            {
                                sel_ctrl_init(app, 0, app.selGrp, 4);
                            }
                            else
                            {
                                sel_ctrl_init(app, 0, app.selGrp, 3);
                            }
                        }
                        else if (app.scut_save_flg != 0)
                        {
                            // A submenu opened as a save shortcut closes the whole menu through
                            // the 5-frame countdown.
                            app.scut_save_flg = 0;
                            app.menu_act_time = 5;
                        }
                        else
                        {
                            // The normal case clears only mnuFlg bit 0x10 and the submenu bit
                            // stays set. The map is redrawn.
                            shared_data.mnuFlg &= -17;
                            app.map_rewrite_flg = 1;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
            }
            else
            {
                // Mode 0 is the ordinary per-frame update of the open submenu.
                menu_exec(app, 0);
            }
        }
        else if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L)
        {
            // The soft key steps back one level: from character selection to the main list, with
            // the cursor restored over 10 entries. From the main list it starts the close
            // countdown.
            snd_req_sub(app, KEY_DIR_3, 1);
            if (app.show_chr_sel != 0)
            {
                app.show_chr_sel = 0;
                sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                app.sftKeyChg2 = 0;
            }
            else
            {
                app.menu_act_time = 5;
            }
        }
        else if (((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) || (((shared_data.joyTrg & 268431360L) != 0L) && (app.menu_act_time == 0)))
        {
            bool skipOpen = false;
            // Main-list taps use mask 4190208 (0x3FF000, ten bits). A tap on another entry moves
            // selMnu. With touch_mode 0 it sets touched, so the tap only moves the cursor, and a
            // second tap on the same entry opens it.
            if ((app.show_chr_sel == 0) && ((shared_data.joyTrg & _KEY_DIR_SELECT) == 0L))
            {
                i = get_sc_key_idx(shared_data.joyTrg & 4190208L);
                if (app.selMnu != i)
                {
                    app.selMnu = i;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    if (touch_mode == 0)
                    {
                        touched = 1;
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                }
            }
            else if ((app.show_chr_sel != 0) && ((shared_data.joyTrg & _KEY_DIR_SELECT) == 0L))
            {
                // In character selection, slot taps (six bits) change show_chr. A tap on the
                // current character, or any tap with touch_mode set, leaves touched at 0, and that
                // opens selMnu for the shown character.
                if ((shared_data.joyTrg & 258048L) != 0L)
                {
                    i = get_sc_key_idx(shared_data.joyTrg & 258048L);
                    if (app.show_chr != i)
                    {
                        app.show_chr = (sbyte) i;
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_3, 1);
                            touched = 1;
                        }
                    }
                }
                else if ((shared_data.joyTrg & 268173312L) != 0L)
                {
                    // Menu taps here use mask 268173312 (0xFFC0000), which starts six bits above
                    // the slot mask. That is why 6 is subtracted before comparing with selMnu. A
                    // new entry also leaves character selection.
                    i = get_sc_key_idx(shared_data.joyTrg & 268173312L) - 6;
                    if (app.selMnu != i)
                    {
                        app.selMnu = i;
                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                        app.show_chr_sel = 0;
                        if (touch_mode == 0)
                        {
                            touched = 1;
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                    }
                    else
                    {
                        touched = 1;
                    }
                }
            }
            if (touched == 0)
            {
                // The position in the array equals selMnu, so entries 3 and 4 both open the memo
                // menu. Any change to menu order must keep this table and the selMnu values in
                // step.
                Delegate[] menuInitTbl = new Delegate[] { new Delegate(this.menu_item_init), new Delegate(this.menu_skill_init), new Delegate(this.menu_tactics_init), new Delegate(this.menu_memo_init), new Delegate(this.menu_memo_init), new Delegate(this.menu_stat_init), new Delegate(this.menu_soubi_init), new Delegate(this.menu_narabi_init), new Delegate(this.menu_help_init), new Delegate(this.menu_sys_init) };
                if ((app.show_chr_sel == 0) && (app.menu_act_time == 0))
                {
                    if (!skipOpen)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Opening a submenu clears cptDrw bit 0x8, the bit set when a submenu is
                        // backed out of in phase 10. Every list index and pending use is then
                        // reset before the init delegate runs.
                        app.cptDrw &= -9;
                        shared_data.mnuFlg |= KEY_DIR_4;
                        app.itemIdxSta = 0;
                        app.itemIdx = 0;
                        app.show_stat_sel = 0;
                        app.show_chr = 0;
                        app.selGrp = 0;
                        app.selSys = 0;
                        app.selCurPos = -1;
                        app.selCurSubPos = -1;
                        app.item_use_mode = 0;
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.selEqu = 0;
                        app.selUse = 0;
                        app.selSubMnu = 0;
                        app.sftKeyChg2 = 0;
                        if (shared_data.gamPha == 10)
                        {
                            app.cptDrw |= 2;
                        }
                        // Only selMnu values 0 to 9 open a submenu. Any other value is the yes/no
                        // prompt driven by selAsk.
                        if ((app.selMnu >= 0) && (app.selMnu < 10))
                        {
                            menuInitTbl[app.selMnu](app);
                        }
                        else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L)
                        {
                            // selAsk 0 means yes and sets scr_hensu[6]. The other answer clears
                            // the 0x40 layer and, in battle phase, sets battle_flg again.
                            if (app.selAsk == 0)
                            {
                                app.scr_hensu[6] = 1;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                shared_data.mnuFlg &= -65;
                                if (shared_data.gamPha == KEY_DIR_22)
                                {
                                    app.battle_flg = true;
                                }
                            }
                        }
                        else if ((app.joyCnt & 9L) != 0L)
                        {
                            // While the prompt is shown, the input bits in mask 9 of joyCnt flip
                            // selAsk between 0 and 1.
                            snd_req_sub(app, KEY_DIR_3, 1);
                            app.selAsk = (app.selAsk + 1) & 1;
                        }
                    }
                }
                else if (app.show_chr_sel != 0)
                {
                    // From character selection the submenu opens without the cursor and index
                    // resets above, so state from the last visit is kept.
                    snd_req_sub(app, KEY_DIR_4, 1);
                    shared_data.mnuFlg |= KEY_DIR_4;
                    menuInitTbl[app.selMnu](app);
                }
            }
        }
        else if ((app.show_chr_sel == 0) && (app.menu_act_time == 0))
        {
            // With no trigger, sel_ctrl moves the main-list cursor over the 10 entries that
            // sel_ctrl_sub_init set up.
            app.selMnu = sel_ctrl(app);
        }
        else if ((app.show_chr_sel != 0) && ((app.joyCnt & 192L) != 0L))
        {
            // The character cursor moves only while a key in mask 192 of joyCnt is held.
            app.show_chr = (sbyte) sel_ctrl(app);
        }
        // In phase 10, when mnuFlg is exactly KEY_DIR_20 with no other flag, redraw bit 0x1 is
        // also requested.
        if ((shared_data.gamPha == 10) && (shared_data.mnuFlg == KEY_DIR_20))
        {
            app.cptDrw |= 1;
        }
        // All menu flags are merged into cptDrw every frame. Bits such as 0x80 and 0x2000
        // therefore stay set in cptDrw until the draw side clears them.
        app.cptDrw |= shared_data.mnuFlg;
    }
}
