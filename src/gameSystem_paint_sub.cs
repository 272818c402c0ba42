/*
 * Runs one frame of the game's top-level screen flow as a member of the partial gameSystem class.
 * Each call draws the frame and advances a state machine held in shared_data.gamPha, with
 * app.gamMod as a sub-state during boot and data download. Before the phase switch it handles
 * first-frame setup, black-out frames, an open dialog and the resource loader, and each of these
 * ends the frame early. Phases chain either by writing gamPha and jumping with goto case in the
 * same frame, or by waiting for the next call. The flow runs from boot and data checking through
 * logo, title, new game, field and battle setup to battle, results and game over. After the switch
 * the soft-key labels are rewritten from sftKeyTbl or e_sftKeyTbl, and only when the requested
 * label differs from the one already shown.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// While above zero, each call paints the whole 960×640 screen black, counts down by one and
    /// returns before any input or phase work. The end of paint_sub also blacks the frame while it
    /// is nonzero, so a phase that sets it never shows its own drawing that frame.
    /// </summary>
    int back_draw_cnt;
    int[] btl_bgm_bos_tbl = { 2 };	// monster sets fought to the boss music
    int[][] btl_mon_tag_thk_tbl = { new int[] { 100, 0 }, new int[] { 50, 1, 100, 0 } };	// pairs of (chance %, target way: 0 a member at random, 1 the one with the least HP)
    int[][] btl_mon_thk_tbl = { new int[] { 0 }, new int[] { 1 } };	// think type -> row of btl_mon_tag_thk_tbl
    /// <summary>
    /// Start pattern that btl_chr_make receives for each party member, indexed by the character id
    /// k taken from scr_hensu[269 + i]. It has eight entries, so k must stay below 8.
    /// </summary>
    int[] btl_ptn_start = { 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Request code written by this method: 1 when the field is entered, 3 for the next file
    /// download and 4 for the next version check. The download modes read data_download_end_flg
    /// afterwards to learn how the requested step ended.
    /// </summary>
    int coroutine_make_flg;
    /// <summary>
    /// Deferred form of coroutine_make_flg, where -1 means nothing is pending. The fade mode
    /// (gamMod 33) copies a pending value into coroutine_make_flg only once fade_cnt has reached 5
    /// and gamMod moves on, then sets it back to -1. This way a version check starts only after the
    /// screen has faded.
    /// </summary>
    int coroutine_make_flg_req;
    /// <summary>
    /// Only read here. Loader step 8 keeps its place while this is 1, and phase 12 leaves for the
    /// field once it is 0.
    /// </summary>
    int coroutine_pha;
    /// <summary>
    /// Position in data_download_tbl of the file now being checked or fetched. It counts up by one
    /// per finished file.
    /// </summary>
    int data_download_idx;
    /// <summary>
    /// Number of file indices queued in data_download_tbl.
    /// </summary>
    int data_download_max;
    /// <summary>
    /// Finished work in units of 100 per file or part. The progress bars add
    /// data_download_progress_add to it for the file still in flight.
    /// </summary>
    int data_download_progress;
    /// <summary>
    /// Failures in a row for the current file. It goes back to 0 after any success.
    /// </summary>
    int data_download_retry_cnt;
    /// <summary>
    /// For each file number, how many of its queued parts are already done. It is compared with
    /// data_download_sub_max to tell whether a part or the joined whole file is expected next.
    /// </summary>
    int[] data_download_sub_idx = new int[64];
    /// <summary>
    /// For each file number, how many part numbers are queued in its row of data_download_sub_tbl.
    /// </summary>
    int[] data_download_sub_max = new int[64];
    /// <summary>
    /// Row f lists, in order, the part numbers of file f that still have to be fetched.
    /// </summary>
    short[,] data_download_sub_tbl = new short[64, 64];
    /// <summary>
    /// File numbers queued for checking or fetching, in order. Only the first data_download_max
    /// entries are meaningful.
    /// </summary>
    short[] data_download_tbl = new short[64];
    /// <summary>
    /// Stem of every data file name, set when phase 60 starts the download flow. Joined with a
    /// two-digit file number, it gives names such as data42_03.bin with its hash file
    /// data42_03_hs.bin, and part files such as X01data42_03.bin.
    /// </summary>
    string dl_fname;
    /// <summary>
    /// Extension of each whole data file, indexed by file number. The loops index it by the same
    /// number as sub_download_file_tbl, so it must be at least as long.
    /// </summary>
    string[] download_file_ext_tbl = { "bin", "bin", "bin", "bin", "bin" };
    string[][] e_prologue2_str = {	// the story text after the ending: col_tbl colour code, line
        new string[] { "0", "就这样，漫长的旅途结束了。" },
        new string[] { "0", "伙伴们各自踏上了回家的路。" },
        new string[] { "0", "原野上又吹起了温柔的风。" },
        new string[] { "1", "―― 完 ――" },
    };
    /// <summary>
    /// Non-Japanese labels for the question shown when data exist in both places. Index 0 keeps
    /// external storage, index 1 keeps the device, and the last entry cancels, as mode 24 reads
    /// selAsk.
    /// </summary>
    string[] e_res_del_str = { "删除移动设备的数据包", "删除外部存储的数据包", "取消" };
    /// <summary>
    /// Non-Japanese labels for the download-target question in mode 26. With only two buttons, the
    /// list is read from index 1, so the external-storage entry is skipped.
    /// </summary>
    string[] e_res_down_str = { "下载到外部存储", "下载到移动设备", "取消" };
    /// <summary>
    /// Non-Japanese labels for the re-download question in mode 27, where selAsk 1 cancels.
    /// </summary>
    string[] e_res_redown_str = { "重新下载", "取消" };
    /// <summary>
    /// Soft-key labels for the non-Japanese text. The end of paint_sub indexes this table with
    /// app.sftKeyChg and sftKeyChg2. It has 41 entries, and index 0 is empty and blanks a key, so
    /// any label number written to those fields must stay below 41.
    /// </summary>
    static string[] e_sftKeyTbl = {
        "", "确定", "菜单", "  返回  ", "结束 ", "地图", "切换", "下一步",
        "是", "离开   ", "", "", "", "", "", "",
        "关闭", "跳过", "中断", "", "删除", "卸下", "", "",
        "", "", "", "", "", "", "", "目录",
        "", "", "", "", "", "", "", "",
        "",
    };
    /// <summary>
    /// Starts at -1 until the title has asked quick_save_chk, then holds 1 when a quick save exists
    /// and 0 when none does. A value of 1 adds the continue button and moves the other title
    /// buttons.
    /// </summary>
    int game_q_save_data;
    int[][] get_res_mode_tbl = {	// the loader steps: 1 start, 2 gauge, 3 system images, 8 wait for the map, 7 and 9 gauge, 4 end
        new int[] { 1, 2, 3, 7, 9, 4 },
        new int[] { 1, 2, 3, 8, 7, 9, 4 },
    };
    /// <summary>
    /// Copied from sys_save[101] both when boot hands off to the loader and when the title is set
    /// up.
    /// </summary>
    bool icade_active;
    int[] logo_cnt_tim = { 90 };	// frames each logo shows
    int[] logo_pha_chg = { 5 };	// the phase after each logo
    /// <summary>
    /// Device folder that data files are looked up in. It is joined to file names by plain string
    /// concatenation.
    /// </summary>
    string mem_path;
    /// <summary>
    /// Device model string. One exact value sends the logo straight to phase 5 and turns off the
    /// title's idle countdown.
    /// </summary>
    string model_name;
    /// <summary>
    /// Frames spent on the title since phase 6 reset it. Once it passes 3210, the title fades out
    /// and leaves.
    /// </summary>
    int movie_loop_cnt;
    /// <summary>
    /// Zeroed at the start of each field frame and when a battle starts. The field frame then tests
    /// it after paint_scr to count idle frames.
    /// </summary>
    int player_move_flg;
    string[][] prologue2_str = {	// the story text after the ending: col_tbl colour code, line
        new string[] { "0", "こうして、長い旅は終わった。" },
        new string[] { "0", "仲間たちはそれぞれの家路についた。" },
        new string[] { "0", "野原には、また優しい風が吹いている。" },
        new string[] { "1", "―― おわり ――" },
    };
    /// <summary>
    /// Japanese counterparts of e_res_del_str, with the same order and meaning of each index.
    /// </summary>
    string[] res_del_str = { "本体のデータを削除", "外部ストレージのデータを削除", "キャンセル" };
    string[] res_down_str = { "外部ストレージにダウンロード", "本体にダウンロード", "キャンセル" };
    string[] res_redown_str = { "再ダウンロード", "キャンセル" };
    /// <summary>
    /// External storage folder. It stays null until mode 23 copies Binding.sdcard_path, and that
    /// copy happens only when the card reads. The existence checks in mode 23 skip the card while
    /// it is null.
    /// </summary>
    string sdcard_path;
    /// <summary>
    /// Japanese soft-key labels, with the same 41 indexes as e_sftKeyTbl.
    /// </summary>
    static string[] sftKeyTbl = {
        "", "決定", "メニュー", "戻る", "終了", "マップ", "切替", "次へ",
        "はい", "やめる", "", "", "", "", "", "",
        "閉じる", "スキップ", "中断", "", "削除", "外す", "", "",
        "", "", "", "", "", "", "", "目次",
        "", "", "", "", "", "", "", "",
        "",
    };
    /// <summary>
    /// Which copy of the data is in use: 1 reads from sdcard_path and 0 reads from mem_path. Modes
    /// 25 and 28 and the movie in phase 53 read it this way.
    /// </summary>
    int storage_mode;
    /// <summary>
    /// Number of parts per data file, and its length is the number of files (five). A value above 1
    /// makes the code look for, queue, fetch and join X-prefixed part files. With every entry at 1,
    /// as here, each file is checked and fetched whole.
    /// </summary>
    int[] sub_download_file_tbl = { 1, 1, 1, 1, 1 };
    short[] title_new_ptn = {	// 1 patterns of u, v, w, h (the blank placeholder art)
        0, 0, 64, 64,
    };
    /// <summary>
    /// Called once per frame. app carries the per-run state (timers, cursors, script variables,
    /// battle data), and shared_data carries the phase, the input triggers and the system save
    /// bytes. Several branches return early on purpose, and those returns also skip the soft-key
    /// refresh at the end.
    /// </summary>
    private void paint_sub(GameLib app)
    {
        // Scratch locals shared by every case. i, j and k are reused for unrelated values even
        // within one case, so read each use from its nearest assignment.
        int i, j, k, tmpCol, decide, ofs, twoSel, num, kind, emy, chance, posX, posY;
        int winX, winY, winW, winH, lineY, lineHt, btnX, btnY, btnW, btnH, strAttr, agp;
        int bkDrawPosBai, len, done, qDecide, boxWRaw, boxHRaw, boxW, boxH;
        int atk, atkBase, def, defBase, mat, matBase, spd, spMax, spNow, hpMax, hpNow;
        int spVal, hpVal, spdVal, bigChance, hpRate, spdRate, spRate, defRate, atkRate;
        int[] logoPicNo, rateTbl1, rateTbl2, rateTbl3;
        float[] posOfs;
        float lightVal;
        string pathStr, bin_file_name, hs_file_name, fbMsg, fbAgp, fbMsgEn, tagName, url_fb, url_web;
        // Set by a download mode that wants the start screen redrawn under a fade overlay after
        // the gamMod switch. It is cleared at the top of every phase-61 frame.
        bool isChgEnCmpPlayer = false;
        // Limits each battle to at most one giant or tiny enemy variant.
        bool bigEmySet = false;
        bool menuDecided;

        // The very first call only draws the start screen and sets init_flg, so no input or phase
        // logic runs on that frame.
        if (app.init_flg == 0)
        {
            app.init_flg = 1;
            init_start_draw();
            return;
        }

        if (back_draw_cnt > 0)
        {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            back_draw_cnt--;
            return;
        }

        // key_proc runs before every early return below, so the dialog, the loader and all phases
        // see this frame's joyTrg and joyCnt.
        setFont(0, KEY_DIR_12);
        key_proc(app);
        // Paired with ijyou_soubi_chk at the end of the frame. Both run only while
        // keep_data_chk_start is nonzero, and phases 5 and 6 clear it.
        if (app.keep_data_chk_start != 0)
        {
            chr_soubi_keep(app);
        }

        zoom_normal_flg = 0;

        // While a dialog is open, it is redrawn and the rest of the frame is skipped. A trigger in
        // bits 0x2400 of joyTrg closes it and restores the soft keys.
        if (shared_data.dialogFlg != 0)
        {
            dialog(app, "rewrite");
            if ((shared_data.joyTrg & 0x2400) != 0)
            {
                // In phase KEY_DIR_1 or 10, not_flip_cnt is set to 2 as the dialog closes.
                if (shared_data.gamPha == KEY_DIR_1 || shared_data.gamPha == 10)
                {
                    shared_data.not_flip_cnt = 2;
                }
                // Clears the dialog's extra text lines and requests a full map redraw, so the
                // closed window leaves nothing behind.
                app.diaSubStr = string.Empty;
                for (i = 0; i < 2; i++) app.dia_sub_str[i] = string.Empty;
                app.dia_sub_str_col_num = 0;
                app.map_rewrite_flg = 1;
                shared_data.dialogFlg = 0;
                app.dialog_disp_flg = 0;
                // With menu bit 0x80000 set, the party-member choice reopens for all player_max
                // members, and both keys take label KEY_DIR_9.
                if ((shared_data.mnuFlg & 0x80000) != 0)
                {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = KEY_DIR_9;
                    app.sftKeyNum2 = KEY_DIR_9;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                }
                else
                {
                    // Otherwise the labels shown before the dialog are requested again by copying
                    // the current numbers into the change fields.
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = app.sftKeyNum2;
                    app.sftKeyNum2 = 0;
                    // After a dialog that reported using an item or skill, the target list reopens
                    // only if another use is still possible. Modes 1, 2 and 7 need the item still
                    // in stock. Modes 5 and 6 need the value at scr_hensu[410 + use_item_chr], the
                    // slot that the battle end fills from btl_chr_hp, to be at least the cost
                    // returned by ace_shouhi_sp_get. Modes 2 and 6 reopen for a single target, and
                    // the others for player_max targets.
                    if (app.item_use_mode != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        j = 0;
                        if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
                        {
                            if (get_have_item_num(app, app.use_item_num, 0) != 0)
                            {
                                j = 1;
                                if (app.item_use_mode == 2)
                                {
                                    sel_ctrl_init(app, 1, app.selUse, 1);
                                }
                                else
                                {
                                    sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                }
                            }
                        }
                        else if (app.item_use_mode == 5 || app.item_use_mode == 6)
                        {
                            if (app.scr_hensu[410 + app.use_item_chr] >= ace_shouhi_sp_get(app, app.use_item_chr, skill_data_tbl[app.use_item_num][0], app.use_item_num))
                            {
                                j = 1;
                                if (app.item_use_mode == 6)
                                {
                                    sel_ctrl_init(app, 1, app.selUse, 1);
                                }
                                else
                                {
                                    sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                }
                            }
                        }
                        // When no further use is possible, menu bits 0x2080 are cleared and the
                        // use state goes back to item -1, character -1, mode 0, which closes the
                        // target list.
                        if (j == 0)
                        {
                            shared_data.mnuFlg &= ~0x2080;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                        }
                    }
                }
            }

            return;
        }

        // Resource loader. While get_res_mode is nonzero, each frame runs the step at
        // get_res_mode_idx in row get_res_mode - 1 of get_res_mode_tbl, then returns. That return
        // comes before sysTim advances, so sysTim stands still for the whole load.
        if (app.get_res_mode != 0)
        {
            shared_data.sys_window_flg = KEY_DIR_20;
            switch (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx])
            {
                case 5:
                    break;

                case 6:
                    break;

                case 1:
                    // Restarts curTim from the frozen sysTim. curTim then rises by one every
                    // loader frame, and the end step waits until curTim and sysTim agree modulo 8
                    // again.
                    app.curTim = app.sysTim;
                    app.draw_gage_len = 0;
                    break;

                case 2:
                    // The gauge length grows in quarters of 360 over steps 2, 3, 7 and 9: 90, 180,
                    // 270 and 360.
                    app.draw_gage_len = 90;
                    break;

                case 3:
                    // With less free space than check_free_size accepts for 409600, err_code
                    // becomes 2. The return comes before get_res_mode_idx and curTim advance, so
                    // the same step is tried again on later frames.
                    if (check_free_size(app, 409600) == 0)
                    {
                        shared_data.err_code = 2;
                        return;
                    }
                    char_font_set(app, 1);
                    char_font_set(app, 2);
                    app.datIni = 1;
                    app.draw_gage_len = 180;
                    break;

                case 7:
                    app.draw_gage_len = 270;
                    break;

                case 9:
                    app.draw_gage_len = 360;
                    break;

                case 8:
                    // Cancels the increment below, so the step pointer stays on step 8 for as long
                    // as coroutine_pha is 1.
                    if (coroutine_pha == 1)
                    {
                        app.get_res_mode_idx--;
                    }
                    break;

                case 10:
                    break;
            }

            // The step pointer advances past every step except the end step 4, where it stays
            // until the loader finishes.
            if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4)
            {
                app.get_res_mode_idx++;
            }

            // Loader mode 1 redraws the start screen. Other modes show a black screen with images
            // 98 and 99, unless scr_flg[111] is set. Image 99's offset cycles through eight values
            // of (curTim % 8) × KEY_DIR_SC_DN.
            if (app.get_res_mode == 1)
            {
                init_start_draw();
            }
            else
            {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (app.scr_flg[111] == 0)
                {
                    draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.curTim % 8) * KEY_DIR_SC_DN, 0);
                }
            }

            // Traced through row 0: step 1 sets curTim to sysTim, and the fifth frame moves the
            // pointer onto the 4 while curTim is sysTim + 4, so the first check fails. The checks
            // on the next frames see sysTim + 5 up to + 8, and the load ends on its ninth frame.
            // Ending clears bit 0x20 of sys_window_flg and gets_res_mode back to 0.
            if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4)
            {
                if (app.sysTim % 8 == app.curTim % 8)
                {
                    app.get_res_mode = 0;
                    app.get_res_mode_idx = 0;
                    shared_data.sys_window_flg &= ~0x20;
                }
            }

            app.curTim++;
            return;
        }

        // Outside the loader, curTim and curTim2 become slow counters that cycle 0..2. curTim
        // changes every 2 frames and curTim2 every 4; for example, sysTim 9 gives curTim 4 % 3 = 1
        // and curTim2 2 % 3 = 2.
        app.sysTim++;
        app.curTim = ((app.sysTim / 2) % 3);
        app.curTim2 = ((app.sysTim / 4) % 3);
        switch (shared_data.gamPha)
        {
            // Boot phase. Both soft labels are blanked and marked as unset (-1), and then gamMod
            // steps through the storage check, the record store, loading the system save and
            // handing off to the loader.
            case 0:
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                _setSoftLabel(app, 1, string.Empty);
                app.sftKeyChg2 = -1;
                app.sftKeyNum2 = 0;
                init_start_draw();
                __setColor(app, 0xffffff);
                switch (app.gamMod)
                {
                    case 0:
                        shared_data.sys_window_flg = 2;
                        // A zero from file_free_size with no earlier error sets err_code 1 and
                        // ends the frame. gamMod is left as it was, so the check runs again next
                        // frame.
                        if (shared_data.err_code == 0 && file_free_size(app) == 0)
                        {
                            shared_data.err_code = 1;
                            return;
                        }
                        app.gamMod = KEY_DIR_8;
                        break;

                    case 20:
                        _initRecordStore(app);
                        if (shared_data.err_code != 0)
                        {
                            return;
                        }
                        app.gamMod = 3;
                        break;

                    case 3:
                        // The first sys_save.Length bytes are read into any_buff as a test. A zero
                        // first byte, or gamIniFlg, means there is no valid system save. In that
                        // case the script flags and variables (2000 each), the three 89-entry
                        // blocks of tmp_hensu and the first KEY_DIR_8 entries of kakin_hensu are
                        // zeroed.
                        data_idx_load(app, app.any_buff, 0, shared_data.sys_save.Length);
                        if (shared_data.gamIniFlg || app.any_buff[0] == 0)
                        {
                            shared_data.gamIniFlg = false;
                            i = 0;
                            while (i < 2000)
                            {
                                app.scr_flg[i] = 0;
                                i++;
                            }
                            i = 0;
                            while (i < 2000)
                            {
                                app.scr_hensu[i] = 0;
                                i++;
                            }
                            i = 0;
                            while (i < 3)
                            {
                                j = 0;
                                while (j < 89)
                                {
                                    app.tmp_hensu[i * 89 + j] = 0;
                                    j++;
                                }
                                i++;
                            }
                            i = 0;
                            while (i < KEY_DIR_8)
                            {
                                app.kakin_hensu[i] = 0;
                                i++;
                            }
                            app.gamMod = 1;
                            snd_vol_chg(app);
                        }
                        else
                        {
                            // A valid save is read into sys_save itself, and the volume is applied
                            // from it.
                            data_idx_load(app, shared_data.sys_save, 0, shared_data.sys_save.Length);
                            snd_vol_chg(app);
                            // Two 16-bit key positions are rebuilt low byte first from sys_save
                            // bytes 200–203. For example, byte 200 = 0x34 and byte 201 = 0x12 give
                            // 0x1234.
                            key_pos_chg(((shared_data.sys_save[201] & 0xff) << 8) | (shared_data.sys_save[200] & 0xff),
                                        ((shared_data.sys_save[203] & 0xff) << 8) | (shared_data.sys_save[202] & 0xff));
                            // A first byte of 0 goes through mode 1, which writes the marker.
                            if (shared_data.sys_save[0] == 0)
                            {
                                app.gamMod = 1;
                            }
                            else
                            {
                                app.gamMod = 2;
                            }
                        }
                        app.gage_disp_flg = 1;
                        break;

                    case 1:
                        // Writes 1 into sys_save[0] and saves, but only when it is not 1 already,
                        // so a normal boot does not rewrite the save.
                        if (shared_data.sys_save[0] != 1)
                        {
                            shared_data.sys_save[0] = 1;
                            data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                        app.gamMod = 2;
                        break;

                    case 2:
                        // Starts loader mode 1 and moves to phase 60. Until the loader's end step,
                        // the block above runs in place of this switch.
                        app.get_res_mode = 1;
                        app.get_res_mode_idx = 0;
                        app.draw_gage_len = 0;
                        shared_data.gamPha = 60;
                        app.gage_disp_flg = 0;
                        app.fade_cnt = 0;
                        shared_data.key_spr_not_draw = 1;
                        if (icade_btn_data_init_chk())
                        {
                            icade_btn_data_init();
                        }
                        icade_joy_data_work_set();
                        // A nonzero sys_save[101] turns the iCade controls on.
                        if (shared_data.sys_save[101] != 0)
                        {
                            icade_active = true;
                        }
                        else
                        {
                            icade_active = false;
                        }
                        icade_key_csr_init();
                        break;
                }
                break;

            case 60:
                // Opens the download flow. The plugin is started, the file-name stem is set, and
                // any pending coroutine request is dropped. Control then falls into phase 61 in
                // the same frame.
                app.gamMod = KEY_DIR_10;
                shared_data.gamPha = 61;
                Binding.exe_plugin_init();
                dl_fname = "data42_";
                app.fade_cnt = 0;
                coroutine_make_flg_req = -1;
                goto case 61;

            case 61:
                // Every download frame starts on a black screen, and gamMod picks the screen shown
                // on top.
                decide = 0;
                isChgEnCmpPlayer = false;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);

                switch (app.gamMod)
                {
                    case 33:
                        // Fade step. fade_cnt counts up over five frames, and at 5 gamMod takes
                        // gamModNext, or the game goes to phase 2 when gamModNext is KEY_DIR_22.
                        // fade_cnt is not reset here, and mode 25 tests it later to know the fade
                        // has already run.
                        isChgEnCmpPlayer = true;
                        app.fade_cnt++;
                        if (app.fade_cnt >= 5)
                        {
                            if (app.gamModNext == KEY_DIR_22)
                            {
                                shared_data.gamPha = 2;
                            }
                            else
                            {
                                app.gamMod = app.gamModNext;
                                if (coroutine_make_flg_req >= 0)
                                {
                                    coroutine_make_flg = coroutine_make_flg_req;
                                    coroutine_make_flg_req = -1;
                                }
                            }
                            isChgEnCmpPlayer = false;
                        }
                        break;

                    case 22:
                        isChgEnCmpPlayer = true;
                        // Clears the counters and the first entries of the queue, one per data
                        // file, before the file check.
                        data_download_idx = 0;
                        data_download_max = 0;
                        data_download_retry_cnt = 0;
                        data_download_progress = 0;
                        data_download_progress_add = 0;
                        i = 0;
                        while (i < sub_download_file_tbl.Length)
                        {
                            data_download_tbl[i] = 0;
                            i++;
                        }
                        app.gamMod = KEY_DIR_11;
                        break;

                    case 23:
                        isChgEnCmpPlayer = true;
                        // Looks for any existing data file, whole or part. A hit on external
                        // storage sets bit 1 of j, and a hit on the device sets bit 2. j is not
                        // reset between files, and the scan stops as soon as both bits are set.
                        j = 0;
                        i = 0;
                        while (i < sub_download_file_tbl.Length)
                        {
                            // The format "{1, 2:d2}" pads the file number to two digits, so file 3
                            // gives data42_03.bin and data42_03_hs.bin. Either of the two files
                            // counts as present.
                            bin_file_name = string.Format("{0}{1, 2:d2}.{2}", dl_fname, i, download_file_ext_tbl[i]);
                            hs_file_name = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, i);
                            if (sdcard_path != null)
                            {
                                if (System.IO.File.Exists(sdcard_path + bin_file_name) || System.IO.File.Exists(sdcard_path + hs_file_name))
                                {
                                    j = j | 1;
                                }
                            }
                            if (System.IO.File.Exists(mem_path + bin_file_name) || System.IO.File.Exists(mem_path + hs_file_name))
                            {
                                j = j | 2;
                            }
                            // Part files are looked for only in files that have more than one
                            // part, and only while both locations have not yet been seen.
                            if (sub_download_file_tbl[i] > 1 && j != 3)
                            {
                                k = 0;
                                while (k < sub_download_file_tbl[i])
                                {
                                    bin_file_name = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", k, dl_fname, i);
                                    hs_file_name = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", k, dl_fname, i);
                                    if (sdcard_path != null)
                                    {
                                        if (System.IO.File.Exists(sdcard_path + bin_file_name) || System.IO.File.Exists(sdcard_path + hs_file_name))
                                        {
                                            j = j | 1;
                                        }
                                    }
                                    if (System.IO.File.Exists(mem_path + bin_file_name) || System.IO.File.Exists(mem_path + hs_file_name))
                                    {
                                        j = j | 2;
                                    }
                                    k++;
                                }
                            }
                            if (j == 3)
                            {
                                break;
                            }
                            i++;
                        }
                        if (j != 3)
                        {
                            // Nothing was found, so the download question is queued behind the
                            // fade. It offers three targets when external storage reads and two
                            // otherwise, and sdcard_path is filled the first time the card reads.
                            // old_ver_res_file_delete also runs here.
                            if (j == 0)
                            {
                                app.gamModNext = KEY_DIR_14;
                                app.gamMod = KEY_DIR_21;
                                app.selAsk = 0;
                                tmpCol = 3;
                                if (!Binding.sdcard_read_chk())
                                {
                                    tmpCol = 2;
                                }
                                else if (sdcard_path == null)
                                {
                                    sdcard_path = Binding.sdcard_path;
                                }
                                sel_ctrl_init(app, 0, app.selAsk, tmpCol);
                                old_ver_res_file_delete();
                            }
                            else
                            {
                                // Exactly one location holds data, and that location becomes
                                // storage_mode.
                                if ((j & 1) != 0)
                                {
                                    storage_mode = 1;
                                }
                                else
                                {
                                    storage_mode = 0;
                                }
                                // The value 65 at KEY_DIR_21 in sys_save is the mark written after
                                // a complete check or download. Without the mark, the version
                                // check is requested through coroutine_make_flg_req, so it starts
                                // only after the fade. With the mark, the check is skipped.
                                if (bdat_get(app, shared_data.sys_save, KEY_DIR_21, 4) != 65)
                                {
                                    app.gamModNext = KEY_DIR_20;
                                    app.gamMod = KEY_DIR_21;
                                    coroutine_make_flg_req = 4;
                                }
                                else
                                {
                                    app.gamMod = KEY_DIR_13;
                                }
                            }
                        }
                        else
                        {
                            // Both locations hold data, so the user is asked which copy to delete.
                            app.gamModNext = KEY_DIR_12;
                            app.gamMod = KEY_DIR_21;
                            app.selAsk = 0;
                            sel_ctrl_init(app, 0, app.selAsk, 3);
                        }
                        break;

                    case 24:
                        __setColor(app, 0xffffff);
                        if (japan)
                        {
                            drawStringCenter("外部データが本体と外部ストレージの両方に存在します。", 480, 100);
                            drawStringCenter("容量削減のために、片方を削除することをおすすめします。", 480, 128);
                            drawStringCenter("キャンセル時は本体のデータを使用します。", 480, 156);
                        }
                        else
                        {
                            drawStringCenter("移动设备与外部存储同时存在数据包。                                                   ", 480, 100);
                            drawStringCenter("推荐删除其中一个便于储存数据。                                            ", 480, 128);
                            drawStringCenter("取消的话会默认选择使用移动设备的数据包。                                         ", 480, 156);
                        }
                        // Draws one button per choice. The highlighted one gets frame colour
                        // 0x2040, yellow text and bit 4 in the text attribute.
                        i = 0;
                        while (i < app.selMax)
                        {
                            tmpCol = KEY_DIR_20;
                            j = 1;
                            __setColor(app, 0xffffff);
                            if (i == app.selAsk)
                            {
                                tmpCol = 0x2040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                j = j | 4;
                            }
                            draw_win_cur_area(app, 138, 210 + i * KEY_ALL_WORK_IDX, 684, 80, tmpCol, KEY_DIR_0 + i);
                            if (japan)
                            {
                                drawString_sub(app, res_del_str[i], 480, 238 + i * KEY_ALL_WORK_IDX, j);
                            }
                            else
                            {
                                drawString_sub(app, e_res_del_str[i], 480, 238 + i * KEY_ALL_WORK_IDX, j);
                            }
                            i++;
                        }
                        // Touch choice. This applies only when none of the joyCnt bits 0x4c9 are
                        // held and a bit of 0x7000 has triggered. get_sc_key_idx turns that
                        // trigger into a button index. Touching the button already highlighted
                        // decides, and touching another one only moves the highlight with a sound.
                        if ((app.joyCnt & 0x4c9) == 0 && (shared_data.joyTrg & 0x7000) != 0)
                        {
                            i = app.selAsk;
                            app.selAsk = get_sc_key_idx(shared_data.joyTrg & 0x7000);
                            if (i == app.selAsk)
                            {
                                decide = 1;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || decide != 0)
                        {
                            // Cancel keeps the device copy (storage_mode 0) and deletes nothing.
                            if (app.selAsk == app.selMax - 1)
                            {
                                storage_mode = 0;
                            }
                            else
                            {
                                // Choice 0 deletes the device copies and keeps external storage
                                // (storage_mode 1). Choice 1 deletes the external copies and keeps
                                // the device. Every delete swallows any exception, so a missing or
                                // locked file does not stop the remaining deletes.
                                if (app.selAsk == 0)
                                {
                                    storage_mode = 1;
                                    pathStr = mem_path;
                                }
                                else
                                {
                                    storage_mode = 0;
                                    pathStr = sdcard_path;
                                }
                                k = 0;
                                while (k < sub_download_file_tbl.Length)
                                {
                                    bin_file_name = string.Format("{0}{1, 2:d2}.{2}", dl_fname, k, download_file_ext_tbl[k]);
                                    hs_file_name = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, k);
                                    try
                                    {
                                        System.IO.File.Delete(pathStr + bin_file_name);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        System.IO.File.Delete(pathStr + hs_file_name);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    if (sub_download_file_tbl[k] > 1)
                                    {
                                        j = 0;
                                        while (j < sub_download_file_tbl[k])
                                        {
                                            bin_file_name = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", j, dl_fname, k);
                                            hs_file_name = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", j, dl_fname, k);
                                            try
                                            {
                                                System.IO.File.Delete(pathStr + bin_file_name);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            try
                                            {
                                                System.IO.File.Delete(pathStr + hs_file_name);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            j++;
                                        }
                                    }
                                    k++;
                                }
                            }
                            // The same mark test as in mode 23. Here the version check is
                            // requested at once through coroutine_make_flg, with no fade in
                            // between.
                            if (bdat_get(app, shared_data.sys_save, KEY_DIR_21, 4) != 65)
                            {
                                app.gamMod = KEY_DIR_20;
                                coroutine_make_flg = 4;
                            }
                            else
                            {
                                app.gamMod = KEY_DIR_13;
                            }
                        }
                        else
                        {
                            // No decision this frame, so the key-driven cursor moves.
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    case 32:
                        __setColor(app, 0xffffff);
                        if (japan)
                        {
                            // Version check screen. The counter shows the file being checked,
                            // starting from 1.
                            pathStr = string.Format("外部データのバージョンをチェックしています。({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
                        }
                        else
                        {
                            pathStr = string.Format("正在检查数据包的版本… ({0}/{1})                      ", data_download_idx + 1, sub_download_file_tbl.Length);
                        }
                        drawStringCenter(pathStr, 480, 240);
                        // Fixed-point progress bar. For example, with five files, progress 250 and
                        // nothing in flight, k = 250 × 65536 / 500 = 32768. The fill is then j =
                        // 32768 × 560 / 65536 = 280 pixels, half of the 560-pixel bar, and the
                        // unfilled right side is painted black over the gradient.
                        k = (data_download_progress + data_download_progress_add) * 0x10000 / (sub_download_file_tbl.Length * 100);
                        fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 7253, 21758, 100, 100, 1);
                        j = k * 560 / 0x10000;
                        if (j < 560)
                        {
                            __setColor(app, 0);
                            _fillRect(200 + j, 300, 560 - j, KEY_DIR_ANA_ALL);
                        }
                        window_draw3(app, 195, 295, 570, 60, 0x800);

                        // A nonzero data_download_end_flg means the requested check has ended: 1
                        // is a success and any other value is a failure.
                        if (data_download_end_flg != 0)
                        {
                            data_download_progress_add = 0;
                            if (data_download_end_flg == 1)
                            {
                                // On success, 100 is added to the progress, the next file is
                                // requested, and the retry count resets. After the last file, the
                                // mark 65 is written at KEY_DIR_21 and saved, and gamMod goes to
                                // KEY_DIR_13.
                                data_download_progress = data_download_progress + 100;
                                data_download_idx++;
                                data_download_retry_cnt = 0;
                                if (data_download_idx >= sub_download_file_tbl.Length)
                                {
                                    app.gamMod = KEY_DIR_13;
                                    bdat_set(app, shared_data.sys_save, KEY_DIR_21, 65, 4);
                                    data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                }
                                else
                                {
                                    coroutine_make_flg = 4;
                                }
                                data_download_end_flg = 0;
                            }
                            else
                            {
                                // Thread.Sleep stalls this whole frame for three seconds before
                                // retrying. The count check sends the fourth failure in a row to
                                // the error mode KEY_DIR_18, with data_download_end_flg left set.
                                System.Threading.Thread.Sleep(3000);
                                data_download_retry_cnt++;
                                if (data_download_retry_cnt > 3)
                                {
                                    app.gamMod = KEY_DIR_18;
                                }
                                else
                                {
                                    coroutine_make_flg = 4;
                                    data_download_end_flg = 0;
                                }
                            }
                        }
                        break;

                    case 25:
                        // Verification. Each file in the storage_mode folder is tested by chk_md5
                        // against its _hs.bin hash file, and the queue is rebuilt from the files
                        // that fail. Here the names include the folder.
                        if (storage_mode == 1)
                        {
                            pathStr = sdcard_path;
                        }
                        else
                        {
                            pathStr = mem_path;
                        }
                        data_download_idx = 0;
                        data_download_max = 0;
                        data_download_retry_cnt = 0;
                        data_download_progress = 0;
                        data_download_progress_add = 0;
                        i = 0;
                        while (i < sub_download_file_tbl.Length)
                        {
                            data_download_tbl[i] = 0;
                            data_download_sub_idx[i] = 0;
                            bin_file_name = string.Format("{0}{1}{2, 2:d2}.{3}", pathStr, dl_fname, i, download_file_ext_tbl[i]);
                            hs_file_name = string.Format("{0}{1}{2, 2:d2}_hs.bin", pathStr, dl_fname, i);
                            if (!chk_md5(bin_file_name, hs_file_name))
                            {
                                // A failing file is queued at the next free slot.
                                data_download_tbl[data_download_max] = (short)i;
                                data_download_sub_max[i] = 0;
                                // For a multi-part file, only the failing parts are queued. If
                                // every part passes, an existing whole file gets part 0 queued;
                                // otherwise the parts are joined by sub_download_file_make.
                                if (sub_download_file_tbl[i] > 1)
                                {
                                    j = 0;
                                    while (j < sub_download_file_tbl[i])
                                    {
                                        data_download_sub_tbl[i, j] = 0;
                                        bin_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", pathStr, j, dl_fname, i);
                                        hs_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", pathStr, j, dl_fname, i);
                                        if (!chk_md5(bin_file_name, hs_file_name))
                                        {
                                            data_download_sub_tbl[i, data_download_sub_max[i]++] = (short)j;
                                        }
                                        j++;
                                    }
                                    if (data_download_sub_max[i] == 0)
                                    {
                                        bin_file_name = string.Format("{0}{1}{2, 2:d2}.{3}", pathStr, dl_fname, i, download_file_ext_tbl[i]);
                                        if (System.IO.File.Exists(bin_file_name))
                                        {
                                            data_download_sub_tbl[i, data_download_sub_max[i]++] = 0;
                                        }
                                        else
                                        {
                                            // A failed join sets error mode KEY_DIR_18 with end
                                            // flag 3 and ends the frame. A successful join
                                            // decrements data_download_max and i, which cancels
                                            // the two increments below, so the same file is
                                            // checked again as a joined whole.
                                            if (sub_download_file_make(pathStr, data_download_tbl[data_download_max]) != 0)
                                            {
                                                app.gamMod = KEY_DIR_18;
                                                data_download_end_flg = 3;
                                                return;
                                            }
                                            else
                                            {
                                                data_download_max--;
                                                i--;
                                            }
                                        }
                                    }
                                }
                                data_download_max++;
                            }
                            else
                            {
                                // A file that passes needs no part files, so any leftover parts
                                // are deleted.
                                if (sub_download_file_tbl[i] > 1)
                                {
                                    j = 0;
                                    while (j < sub_download_file_tbl[i])
                                    {
                                        bin_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", pathStr, j, dl_fname, i);
                                        hs_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", pathStr, j, dl_fname, i);
                                        if (System.IO.File.Exists(bin_file_name))
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(bin_file_name);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        if (System.IO.File.Exists(hs_file_name))
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(hs_file_name);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        j++;
                                    }
                                }
                            }
                            i++;
                        }
                        // With nothing queued, the flow leaves for phase 2. It goes at once if the
                        // fade has already run (fade_cnt 5); otherwise it fades first with
                        // gamModNext KEY_DIR_22, which the fade mode turns into phase 2.
                        if (data_download_max == 0)
                        {
                            if (app.fade_cnt >= 5)
                            {
                                shared_data.gamPha = 2;
                            }
                            else
                            {
                                app.gamModNext = KEY_DIR_22;
                                app.gamMod = KEY_DIR_21;
                                isChgEnCmpPlayer = true;
                            }
                            Binding.exe_plugin_end();
                        }
                        else
                        {
                            // Files are queued, so the download question follows, either directly
                            // or after the fade, with two choices.
                            if (app.fade_cnt >= 5)
                            {
                                app.gamMod = KEY_DIR_15;
                            }
                            else
                            {
                                app.gamModNext = KEY_DIR_15;
                                app.gamMod = KEY_DIR_21;
                                isChgEnCmpPlayer = true;
                            }
                            app.selAsk = 0;
                            sel_ctrl_init(app, 0, app.selAsk, 2);
                        }
                        break;

                    case 26:
                        __setColor(app, 0xffffff);
                        // With two choices twoSel is 1: the text stays at y 100–228, the buttons
                        // drop by 60, and the labels are read from res_down_str[1], which skips
                        // the external option. With three choices, the text rises by 60 to y
                        // 40–168 and all three labels show.
                        twoSel = 0;
                        if (app.selMax == 2)
                        {
                            twoSel = 1;
                        }
                        if (japan)
                        {
                            drawStringCenter("アプリに必要なデータをダウンロードします。", 480, 100 - 60 * (1 - twoSel));
                            drawStringCenter("大量のデータがダウンロードされますので、", 480, 128 - 60 * (1 - twoSel));
                            drawStringCenter("容量を十分に確保し電波状況のよい環境で実行するようお願いします。", 480, 156 - 60 * (1 - twoSel));
                            drawStringCenter("モバイルネットワークをご利用の場合、", 480, 200 - 60 * (1 - twoSel));
                            drawStringCenter("ダウンロード完了までしばらく時間がかかる場合があります。", 480, 228 - 60 * (1 - twoSel));
                        }
                        else
                        {
                            drawStringCenter("准备下载应用所需的数据包。                                             ", 480, 100 - 60 * (1 - twoSel));
                            drawStringCenter("数据包占用内存较大，                                                   ", 480, 128 - 60 * (1 - twoSel));
                            drawStringCenter("请在运行前确认储存空间是否充足。                               ", 480, 156 - 60 * (1 - twoSel));
                            drawStringCenter("使用流量下载的话，                                             ", 480, 200 - 60 * (1 - twoSel));
                            drawStringCenter("需要一些时间才能将本应用完全下载下来。                         ", 480, 228 - 60 * (1 - twoSel));
                        }
                        ofs = 0;
                        i = 0;
                        while (i < app.selMax)
                        {
                            tmpCol = KEY_DIR_20;
                            j = 1;
                            __setColor(app, 0xffffff);
                            if (i == app.selAsk)
                            {
                                tmpCol = 0x2040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                j = j | 4;
                            }
                            draw_win_cur_area(app, 138, 210 + twoSel * 60 + i * KEY_ALL_WORK_IDX + ofs, 684, 80, tmpCol, KEY_DIR_0 + i);
                            if (japan)
                            {
                                drawString_sub(app, res_down_str[twoSel + i], 480, 210 + twoSel * 60 + KEY_DIR_16 + i * KEY_ALL_WORK_IDX + ofs, j);
                            }
                            else
                            {
                                drawString_sub(app, e_res_down_str[twoSel + i], 480, 210 + twoSel * 60 + KEY_DIR_16 + i * KEY_ALL_WORK_IDX + ofs, j);
                            }
                            i++;
                        }
                        if ((app.joyCnt & 0x4c9) == 0 && (shared_data.joyTrg & 0x7000) != 0)
                        {
                            i = app.selAsk;
                            app.selAsk = get_sc_key_idx(shared_data.joyTrg & 0x7000);
                            if (i == app.selAsk)
                            {
                                decide = 1;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || decide != 0)
                        {
                            // On a decision, every file and every part of each file is queued,
                            // appended from the current data_download_max.
                            app.gamMod = KEY_DIR_16;
                            i = 0;
                            while (i < sub_download_file_tbl.Length)
                            {
                                data_download_tbl[data_download_max] = (short)i;
                                data_download_sub_max[i] = 0;
                                if (sub_download_file_tbl[i] > 1)
                                {
                                    j = 0;
                                    while (j < sub_download_file_tbl[i])
                                    {
                                        data_download_sub_tbl[i, data_download_sub_max[i]++] = (short)j;
                                        j++;
                                    }
                                }
                                data_download_max++;
                                i++;
                            }
                            // The last button cancels and overrides the KEY_DIR_16 just set.
                            // Button 0 means the device when two buttons show and external storage
                            // when three show, matching the labels. Any other button means the
                            // device.
                            if (app.selAsk == app.selMax - 1)
                            {
                                app.gamMod = KEY_DIR_17;
                            }
                            else
                            {
                                if (app.selAsk == 0)
                                {
                                    if (app.selMax == 2)
                                    {
                                        storage_mode = 0;
                                    }
                                    else
                                    {
                                        storage_mode = 1;
                                    }
                                }
                                else
                                {
                                    storage_mode = 0;
                                }
                                // Requests the first download, with the end flag and in-flight
                                // progress cleared.
                                coroutine_make_flg = 3;
                                data_download_end_flg = 0;
                                data_download_progress_add = 0;
                            }
                        }
                        else
                        {
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    case 27:
                        __setColor(app, 0xffffff);
                        if (japan)
                        {
                            drawStringCenter("データが破損しているか、見つからない。", 480, 128);
                            drawStringCenter("又は古いデータが存在します。", 480, 156);
                            drawStringCenter("データの再ダウンロードを行う必要があります。", 480, 184);
                        }
                        else
                        {
                            drawStringCenter("应用数据无法找到，                                        ", 480, 128);
                            drawStringCenter("可能已经损坏或者未更新到最新版。        ", 480, 156);
                            drawStringCenter("应用数据包需要重新下载。                                      ", 480, 184);
                        }
                        // Re-download question. It has two buttons, so touch reads mask 0x3000
                        // rather than 0x7000.
                        ofs = 0;
                        i = 0;
                        while (i < 2)
                        {
                            tmpCol = KEY_DIR_20;
                            j = 1;
                            __setColor(app, 0xffffff);
                            if (i == app.selAsk)
                            {
                                tmpCol = 0x2040;
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                j = j | 4;
                            }
                            draw_win_cur_area(app, 138, 270 + i * KEY_ALL_WORK_IDX + ofs, 684, 80, tmpCol, KEY_DIR_0 + i);
                            if (japan)
                            {
                                drawString_sub(app, res_redown_str[i], 480, 298 + i * KEY_ALL_WORK_IDX + ofs, j);
                            }
                            else
                            {
                                drawString_sub(app, e_res_redown_str[i], 480, 298 + i * KEY_ALL_WORK_IDX + ofs, j);
                            }
                            i++;
                        }
                        if ((app.joyCnt & 0x4c9) == 0 && (shared_data.joyTrg & 0x3000) != 0)
                        {
                            i = app.selAsk;
                            app.selAsk = get_sc_key_idx(shared_data.joyTrg & 0x3000);
                            if (i == app.selAsk)
                            {
                                decide = 1;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                            }
                        }
                        if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || decide != 0)
                        {
                            // selAsk 1 cancels. Otherwise downloading starts on the queue already
                            // built in data_download_tbl.
                            if (app.selAsk == 1)
                            {
                                app.gamMod = KEY_DIR_17;
                            }
                            else
                            {
                                app.gamMod = KEY_DIR_16;
                                coroutine_make_flg = 3;
                                data_download_end_flg = 0;
                                data_download_progress_add = 0;
                            }
                        }
                        else
                        {
                            app.selAsk = sel_ctrl(app);
                        }
                        break;

                    case 28:
                        // i is the total number of downloads to make, and j is the 1-based number
                        // of the one in flight. The bar below uses the same fixed-point scheme as
                        // mode 32, with i in place of the file count.
                        i = get_all_data_download_max();
                        j = get_all_data_download_idx(1) + 1;
                        if (japan)
                        {
                            pathStr = string.Format("ファイルをダウンロードしています。({0}/{1})", j, i);
                        }
                        else
                        {
                            pathStr = string.Format("文件下载中…… ({0}/{1})             ", j, i);
                        }
                        __setColor(app, 0xffffff);
                        drawStringCenter(pathStr, 480, 240);
                        k = (data_download_progress + data_download_progress_add) * 0x10000 / (i * 100);
                        fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 7253, 21758, 100, 100, 1);
                        j = k * 560 / 0x10000;
                        if (j < 560)
                        {
                            __setColor(app, 0);
                            _fillRect(200 + j, 300, 560 - j, KEY_DIR_ANA_ALL);
                        }
                        window_draw3(app, 195, 295, 570, 60, 0x800);
                        if (data_download_end_flg != 0)
                        {
                            data_download_progress_add = 0;
                            // Builds the expected file name. While the current file still has
                            // queued parts, it is the next part (X plus the two-digit part
                            // number); otherwise it is the whole file.
                            if (storage_mode == 1)
                            {
                                pathStr = sdcard_path;
                            }
                            else
                            {
                                pathStr = mem_path;
                            }
                            if ((sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) && (data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]]))
                            {
                                bin_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", pathStr, data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx]);
                                hs_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", pathStr, data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx]);
                            }
                            else
                            {
                                bin_file_name = string.Format("{0}{1}{2, 2:d2}.{3}", pathStr, dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
                                hs_file_name = string.Format("{0}{1}{2, 2:d2}_hs.bin", pathStr, dl_fname, data_download_tbl[data_download_idx]);
                            }
                            // A reported success counts only if the file also passes chk_md5. A
                            // success with a bad file takes the failure path.
                            if (data_download_end_flg == 1 && chk_md5(bin_file_name, hs_file_name))
                            {
                                data_download_retry_cnt = 0;
                                // Part fetched: 100 is added and the next part is selected. When
                                // the last part is done, the parts are joined. A failed join sets
                                // the error mode. After the join, break leaves this mode for the
                                // frame with data_download_end_flg still set and no new request,
                                // so the next frame checks the joined whole file through the
                                // branch below.
                                if ((sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) && (data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]]))
                                {
                                    data_download_progress = data_download_progress + 100;
                                    data_download_sub_idx[data_download_tbl[data_download_idx]]++;
                                    if (data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
                                    {
                                        if (sub_download_file_make(pathStr, data_download_tbl[data_download_idx]) != 0)
                                        {
                                            app.gamMod = KEY_DIR_18;
                                            data_download_end_flg = 3;
                                        }
                                        break;
                                    }
                                    j = get_all_data_download_idx(0);
                                }
                                else
                                {
                                    // Whole file confirmed. If parts were used (part index
                                    // nonzero), they are deleted and the index is lowered;
                                    // otherwise 100 is added for the whole file. Then the next
                                    // queued file is taken, starting at part 0 if it has parts.
                                    if (data_download_sub_idx[data_download_tbl[data_download_idx]] != 0)
                                    {
                                        j = 0;
                                        while (j < sub_download_file_tbl[data_download_tbl[data_download_idx]])
                                        {
                                            bin_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", pathStr, j, dl_fname, data_download_tbl[data_download_idx]);
                                            hs_file_name = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", pathStr, j, dl_fname, data_download_tbl[data_download_idx]);
                                            if (System.IO.File.Exists(bin_file_name))
                                            {
                                                try
                                                {
                                                    System.IO.File.Delete(bin_file_name);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            if (System.IO.File.Exists(hs_file_name))
                                            {
                                                try
                                                {
                                                    System.IO.File.Delete(hs_file_name);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            j++;
                                        }
                                        data_download_sub_idx[data_download_tbl[data_download_idx]]--;
                                    }
                                    else
                                    {
                                        data_download_progress = data_download_progress + 100;
                                    }
                                    data_download_idx++;
                                    j = get_all_data_download_idx(0);
                                    if (j < i)
                                    {
                                        if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1)
                                        {
                                            data_download_sub_idx[data_download_tbl[data_download_idx]] = 0;
                                        }
                                    }
                                }
                                // Once the count reaches the total, the mark 65 is written and
                                // saved and gamMod goes to KEY_DIR_19. Otherwise the next download
                                // is requested.
                                if (j >= i)
                                {
                                    app.gamMod = KEY_DIR_19;
                                    bdat_set(app, shared_data.sys_save, KEY_DIR_21, 65, 4);
                                    data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                }
                                else
                                {
                                    coroutine_make_flg = 3;
                                }
                                data_download_end_flg = 0;
                            }
                            else
                            {
                                // When the failed file was the joined whole of a multi-part file,
                                // the retry count is set to 3. The increment below then makes it
                                // 4, so this same failure goes to the error mode after the
                                // three-second wait.
                                if ((sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) && (data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]]))
                                {
                                    data_download_retry_cnt = 3;
                                }
                                System.Threading.Thread.Sleep(3000);
                                data_download_retry_cnt++;
                                if (data_download_retry_cnt > 3)
                                {
                                    app.gamMod = KEY_DIR_18;
                                }
                                else
                                {
                                    coroutine_make_flg = 3;
                                    data_download_end_flg = 0;
                                }
                            }
                        }
                        break;

                    case 29:
                        // Mode 29 shares mode 30's screen, and the text is chosen by whether
                        // gamMod equals KEY_DIR_18.
                        goto case 30;

                    case 30:
                        __setColor(app, 0xffffff);
                        if (app.gamMod == KEY_DIR_18)
                        {
                            if (japan)
                            {
                                drawStringCenter("エラーが発生しました。", 480, 100);
                                drawStringCenter("外部ストレージもしくは本体に充分な空き容量があるか、", 480, 128);
                                drawStringCenter("また通信状態が良好であるかご確認ください。", 480, 156);
                            }
                            else
                            {
                                drawStringCenter("发生错误。             ", 480, 100);
                                drawStringCenter("请检查外部存储和移动设备储存空间是否充足。                                 ", 480, 128);
                                drawStringCenter("                                             ", 480, 156);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                drawStringCenter("キャンセルしました。アプリを終了します。", 480, 240);
                            }
                            else
                            {
                                drawStringCenter("重试                                              ", 480, 240);
                            }
                        }
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        draw_win_cur_area(app, 138, 380, 684, 80, 0x2040, 12L);
                        if (japan)
                        {
                            drawString_sub(app, "終了", 480, 408, 5);
                        }
                        else
                        {
                            drawString_sub(app, "结束 ", 480, 408, 5);
                        }
                        // A trigger in bits 0x1400 stops the plugin and quits the application.
                        // This screen has no other exit.
                        if ((shared_data.joyTrg & 0x1400) != 0)
                        {
                            Binding.exe_plugin_end();
                            UnityEngine.Application.Quit();
                        }
                        break;

                    case 31:
                        __setColor(app, 0xffffff);
                        if (japan)
                        {
                            drawStringCenter("データのダウンロードが終了しました。", 480, 240);
                        }
                        else
                        {
                            drawStringCenter("数据下载完成。                ", 480, 240);
                        }
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        draw_win_cur_area(app, 138, 380, 684, 80, 0x2040, 12L);
                        if (japan)
                        {
                            drawString_sub(app, "ゲームを始める", 480, 408, 5);
                        }
                        else
                        {
                            drawString_sub(app, "开始游戏      ", 480, 408, 5);
                        }
                        // Download finished. A trigger in bits 0x1400 goes to phase 2 and stops
                        // the plugin.
                        if ((shared_data.joyTrg & 0x1400) != 0)
                        {
                            shared_data.gamPha = 2;
                            Binding.exe_plugin_end();
                        }
                        break;
                }

                // For modes that asked for it, the start screen is redrawn and darkened by
                // fade_cnt. For example, fade_cnt 3 gives 255 × 3 / 5 = 153, which is masked to a
                // byte and shifted left by KEY_DIR_12 bits as the colour passed to fillRectRGB.
                if (isChgEnCmpPlayer)
                {
                    init_start_draw();
                    if (app.fade_cnt > 0)
                    {
                        fillRectRGB(0, 0, 960, 640, ((255 * app.fade_cnt / 5) & 0xff) << KEY_DIR_12, 0, 1);
                    }
                }
                break;

            case 2:
                // Entry to the logo. It resets the quick-save state and the fade, builds the
                // version string from Binding, runs init_start_end, and falls into phase 3 in the
                // same frame.
                game_q_save_data = -1;
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.logo_idx = 0;
                app.fade_cnt = 0;
                ver_str = "ver:" + Binding.ver_str_get();
                init_start_end();
                goto case 3;

            case 3:
                // logoPicNo, logo_cnt_tim and logo_pha_chg each have one entry, so logo_idx must
                // be 0 here.
                logoPicNo = new int[] { 1 };
                image_ptn_set_name(app, "set", 1, null, -1, logoPicNo[app.logo_idx], KEY_ALL_WORK_IDX);
                app.logo_cnt = logo_cnt_tim[app.logo_idx];
                // Starts fully dark (fade_cnt 5), and phase 4 fades in from there.
                app.fade_cnt = 5;
                shared_data.gamPha = 4;
                break;

            case 4:
                __setColor(app, 0xffffff);
                _fillRect(0, 0, 960, 640);
                clip_enable_flg = false;
                // x = 480 − (tex_getWidth(1) × 2) / 2 centres a width of twice the texture width
                // on the 960-wide screen. Clipping is turned off only for this draw.
                SprReq(shared_data.all_img[1], 480 - (tex_getWidth(1) * 2) / 2, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
                clip_enable_flg = true;
                fillRectRGB(0, 0, 960, 640, ((255 * app.fade_cnt / 5) & 0xff) << KEY_DIR_12, 0, 1);
                i3d_flush(app);
                if (app.logo_cnt == 0)
                {
                    // Logo done. The next phase comes from logo_pha_chg, which is 5.
                    shared_data.gamPha = logo_pha_chg[app.logo_idx];
                    app.logo_idx++;
                    if (shared_data.gamPha == 5)
                    {
                        // sys_save[KEY_DIR_25] counts boots while it is 2 or less: 0 becomes 2,
                        // and 1 or 2 drops by one. The title shows the campaign button only at 2,
                        // so it appears on every third boot. A value above 2, such as the 99
                        // written after the offer is accepted, stays fixed and keeps the button
                        // hidden.
                        if (shared_data.sys_save[KEY_DIR_25] <= 2)
                        {
                            if (shared_data.sys_save[KEY_DIR_25] == 0)
                            {
                                shared_data.sys_save[KEY_DIR_25] = 2;
                            }
                            else
                            {
                                shared_data.sys_save[KEY_DIR_25]--;
                            }
                            data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        // One device model skips straight to the title. Every other model goes to
                        // phase KEY_DIR_ANA_ALL4 with genCnt at 0.
                        if (model_name == "URBANO PROGRESSO")
                        {
                            shared_data.gamPha = 5;
                        }
                        else
                        {
                            shared_data.gamPha = KEY_DIR_ANA_ALL4;
                        }
                        app.genCnt = 0;
                    }
                }
                else
                {
                    // A whole-screen touch area is registered while the logo shows. A tap (bits
                    // 0x1400) after the fade-in cuts logo_cnt to 5 to start the fade-out.
                    sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
                    if ((app.fade_cnt == 0) && ((shared_data.joyTrg & 0x1400) != 0))
                    {
                        app.logo_cnt = 5;
                    }
                    // Traced from logo_cnt 90: the first five frames take fade_cnt from 5 to 0 as
                    // the logo fades in. Once logo_cnt drops below 5, fade_cnt climbs back to 5 as
                    // it counts 4 down to 0. The frame after logo_cnt reaches 0 moves on.
                    app.logo_cnt--;
                    if (app.logo_cnt < 5)
                    {
                        app.fade_cnt++;
                    }
                    else if (app.fade_cnt != 0)
                    {
                        app.fade_cnt--;
                    }
                }
                break;

            case 53:
                app.genCnt++;
                if (app.genCnt == 4)
                {
                    if (storage_mode == 1)
                    {
                        pathStr = sdcard_path;
                    }
                    else
                    {
                        pathStr = mem_path;
                    }
                    play_movie("file://" + pathStr + dl_fname + "04.bin");
                }
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (app.genCnt > 8)
                {
                    shared_data.gamPha = 5;
                    app.genCnt = 0;
                }
                break;

            case 100:
                // Campaign offer. It releases the news window, loads its background into slot 2
                // and falls into phase 101.
                news_window_release();
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.selNum = 0;
                i = 0;
                image_ptn_set_name(app, "sinbg", 2, null, -1, i, KEY_ALL_WORK_IDX);
                shared_data.gamPha = 101;
                goto case 101;

            case 101:
                // agp is the AGP amount shown in the Japanese offer text and granted on
                // acceptance.
                agp = KEY_DIR_ANA_ALL;
                fbMsg = "\u3000Facebookページにアクセスすると ";
                fbAgp = " AGPプレゼント";
                fbMsgEn = "去浏览KEMCO的Facebook主页吧！可以领取 50 AGP！                    ";
                clip_enable_flg = false;
                SprReq(shared_data.all_img[2], 480 - (tex_getWidth(2) * 2) / 2, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
                clip_enable_flg = true;
                winW = 700;
                winH = 250;
                // Centres the 700×250 window horizontally at x 130 and sets it KEY_DIR_4 above the
                // bottom edge. Three nested one-pixel rectangles in different colours form its
                // border.
                posX = (960 - winW) / 2;
                posY = 640 - winH - KEY_DIR_4;
                fillRectRGB(posX, posY, winW, winH, -2147192900, 0, 1);
                __setColor(app, 2434341);
                _drawRect(posX, posY, winW, winH);
                __setColor(app, 13618653);
                _drawRect(posX + 1, posY + 1, winW - 2, winH - 2);
                __setColor(app, 7828625);
                _drawRect(posX + 2, posY + 2, winW - 4, winH - 4);
                lineY = posY + KEY_DIR_4;
                lineHt = KEY_DIR_18;
                __setColor(app, 0xffffff);
                setHutiColor(app, 0);
                if (japan)
                {
                    drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, lineY, 5);
                    drawString_sub(app, "最新情報やセール情報をゲット！", 480, lineY + lineHt, 5);
                }
                else
                {
                    drawString_sub(app, "在Kemco的Facebook主页点击“喜欢”，                        ", 480, lineY, 5);
                    drawString_sub(app, "前往Kemco的Facebook主页                       ", 480, lineY + lineHt, 5);
                }
                btnW = 660;
                btnH = 80;
                // The 660-wide button is centred at x 150, 100 pixels below the window top. Its
                // text is centred on its height using the KEY_DIR_12 text height.
                btnX = (960 - btnW) / 2;
                btnY = posY + 100;
                tmpCol = 8256;
                draw_win_cur_area(app, btnX, btnY, btnW, btnH, tmpCol, 10L);
                strAttr = 5;
                __setColor(app, 0xffff00);
                setHutiColor(app, 0);
                if (japan)
                {
                    // The Japanese line is built from the two fixed parts with the AGP number
                    // between them.
                    drawString_sub(app, fbMsg + agp + fbAgp, 480, btnY + (btnH - KEY_DIR_12) / 2, strAttr);
                }
                else
                {
                    drawString_sub(app, fbMsgEn, 480, btnY + (btnH - KEY_DIR_12) / 2, strAttr);
                }
                draw_ptn(app, 295, btnX + KEY_DIR_12, btnY + (btnH - KEY_DIR_ASTER) / 2);
                shared_data.key_spr_not_draw = 1;
                cock_waku_draw(app, 0);
                decide = 0;
                // Soft key 1 declines (selNum 3) and the select key accepts (selNum 2).
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    decide = 1;
                    app.selNum = 3;
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0)
                {
                    decide = 1;
                    app.selNum = 2;
                }
                if (decide != 0)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    if (app.selNum == 2)
                    {
                        // Accepting adds the AGP and sets sys_save[KEY_DIR_25] to 99, which keeps
                        // the campaign button hidden from then on, and then saves. Phase 102 opens
                        // the page.
                        kakin_point_add(app, agp);
                        shared_data.sys_save[KEY_DIR_25] = 99;
                        data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        shared_data.gamPha = 102;
                    }
                    else
                    {
                        shared_data.gamPha = 5;
                    }
                }
                break;

            case 102:
                // The phase is set back to the title before the page opens, so the next frame
                // rebuilds the title. The page is tried in its app form first and on the web
                // second, with targets chosen by language.
                shared_data.gamPha = 5;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (japan)
                {
                    url_fb = "fb://profile/000000000000001";
                    url_web = "http://social.example/game.japan";
                    jump_web_page2(url_fb, url_web);
                }
                else
                {
                    url_fb = "fb://profile/000000000000002";
                    url_web = "http://social.example/game.global";
                    jump_web_page2(url_fb, url_web);
                }
                break;

            case 106:
                // Inquiry shortcut. It releases the news window, returns the phase to the title
                // and calls otoiawase_req.
                news_window_release();
                shared_data.gamPha = 107;
                goto case 107;

            case 107:
                shared_data.gamPha = 5;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                otoiawase_req();
                break;

            case 5:
                game_q_save_data = -1;
                // Re-reads the AGP data from save slot 6. The length is twice the short count, so
                // it is in bytes.
                data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
                shared_data.sys_window_flg = 4;
                shared_data.joy_wait = 6;
                shared_data.joyTrg = 0;
                app.selOpt = 0;
                app.selOptSta = 0;
                snd_stop(app, 0);
                // Frees field, battle and voice resources before the title images are loaded.
                ctl_img_free(app);
                btl_chr_img_init(app);
                map_chr_img_free(app);
                btl_voi_all_release();
                app.fldNum = -1;
                app.plaNum = -1;
                app.startGameTime = app.suspendTime = 0;
                app.cur_col = 0;
                app.clr_save_flg = 0;
                if (icade_btn_data_init_chk())
                {
                    icade_btn_data_init();
                }
                icade_joy_data_work_set();
                // Not enough free space sets err_code 2 and returns with the phase still 5, so the
                // check repeats next frame.
                if (check_free_size(app, 307200) == 0)
                {
                    shared_data.err_code = 2;
                    return;
                }
                app.keep_data_chk_start = 0;
                // Title images: slot 1 is cut with the title_new_ptn table, and slots 2 and 3 are
                // loaded by number.
                image_ptn_setE(app, "set", 1, title_new_ptn, 296, 0, KEY_ALL_WORK_IDX);
                image_ptn_set_name(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
                image_ptn_set_name(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
                app.title_bg_cnt = 0;
                app.title_bg_add = 0x7fff;
                app.title_bg_add_hugo = 1;
                app.logo_cnt = 0;
                // The title fades in from fully dark, and phase 7 counts fade_cnt down.
                app.fade_cnt = 5;
                app.bk_layer_zoom = 0.0f;
                app.game_load_flg = 0;
                back_enable_flg = 1;
                // The garbage collector runs and waits for finalizers right after the image
                // release, so freed textures are reclaimed before the title starts.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                goto case 6;

            case 6:
                game_q_save_flg = 1;
                game_q_save_data = -1;
                i = 0;
                app.ttlDsp = 0;
                app.worpWalk = 0;
                app.mini_map_wait = 0;
                app.mini_map_pos = 255;
                j = 0;
                // save_item_make fills sav_tmp_dat for the three save slots. Any slot with a
                // nonzero first value sets ttlDsp and puts the starting cursor on button 1, load,
                // instead of 0.
                save_item_make(app);
                k = 0;
                while (k < 3)
                {
                    if (app.sav_tmp_dat[k][0] != 0)
                    {
                        j = 1;
                        break;
                    }
                    k++;
                }
                if (j != 0)
                {
                    app.ttlDsp = 1;
                    i = 1;
                }
                sel_ctrl_init(app, 0, i, 4);
                if (shared_data.sys_save[101] != 0)
                {
                    icade_active = true;
                }
                else
                {
                    icade_active = false;
                }
                icade_key_csr_init();
                app.endFlg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.taiken_save_flg = 0;
                app.efe_wait_pha = 0;
                app.efe_wait_worp_x = -1;
                app.debComIdx = 0;
                app.bk_bgm = 8;
                // Records the title as the phase and music to return to, and gamPha moves to 7
                // before falling into it.
                app.bk_gamPha = 6;
                shared_data.gamPha = 7;
                app.keep_data_chk_start = 0;
                shared_data.sys_window_flg = KEY_DIR_4;
                shared_data.key_spr_not_draw = 1;
                app.menu_act_time = 0;
                gctrl_game_init(app);
                app.review_flg = 0;
                movie_loop_cnt = 0;
                goto case 7;

            case 7:
                // quick_save_chk runs once per title visit, because game_q_save_data stays 0 or 1
                // until a phase sets it back to -1.
                if (game_q_save_data == -1)
                {
                    game_q_save_data = 0;
                    if (quick_save_chk(app) != 0)
                    {
                        game_q_save_data = 1;
                    }
                }
                shared_data.enable_vol = 1;
                // Idle countdown, skipped on one device model. After more than 3210 frames the
                // title starts a fade-out by setting fade_cnt to -5, once no fade is running. The
                // fade-out ends with fade_cnt at 9999, and the next frame stops the music, frees
                // the title images and leaves for phase KEY_DIR_ANA_ALL4.
                if (model_name != "URBANO PROGRESSO")
                {
                    movie_loop_cnt++;
                    if (movie_loop_cnt > 3210)
                    {
                        if (app.fade_cnt == 9999)
                        {
                            shared_data.gamPha = KEY_DIR_ANA_ALL4;
                            app.genCnt = 0;
                            app.logo_cnt = 0;
                            bgm_stop(app);
                            image_delete(app, 1);
                            image_delete(app, 2);
                            image_delete(app, 3);
                            break;
                        }
                        if (app.fade_cnt == 0)
                        {
                            app.fade_cnt = -5;
                            news_window_release();
                        }
                    }
                }
                app.title_jump = 0;
                app.btl_jump = 0;
                app.kakin_jump_flg = 0;
                app.sync_time = 90;
                bgm_req(app, 8);
                app.selNum = icade_key_csr_get(app.selNum);
                __setColor(app, 786487);
                draw_title(app);
                i3d_flush(app);
                __setColor(app, 0xffff00);
                setHutiColor(app, 0);
                // logo_cnt -1 means the menu is showing. Before that the title waits on a
                // whole-screen touch area, and the select key sets logo_cnt to -1.
                if (app.logo_cnt == -1)
                {
                    if (japan)
                    {
                        draw_ptn_key(app, "帮助  ", 207, 515, KEY_DIR_1, 3, app.selNum);
                        draw_ptn_key(app, "游戏选项  ", 527, 515, KEY_DIR_3, 2, app.selNum);
                    }
                    else
                    {
                        draw_ptn_key(app, "帮助  ", 207, 515, KEY_DIR_1, 3, app.selNum);
                        draw_ptn_key(app, " 游戏选项 ", 527, 515, KEY_DIR_3, 2, app.selNum);
                    }
                    // With a quick save, three buttons sit across the top row at x KEY_DIR_27, 359
                    // and 679, the first being continue (id 6). Without one, new game and load sit
                    // at 207 and 527.
                    if (game_q_save_data == 1)
                    {
                        if (japan)
                        {
                            draw_ptn_key(app, "  继续游戏  ", KEY_DIR_27, 395, KEY_DIR_12, 6, app.selNum);
                            draw_ptn_key(app, "  新游戏   ", 359, 395, KEY_DIR_0, 0, app.selNum);
                            draw_ptn_key(app, "  载入游戏   ", 679, 395, 14, 1, app.selNum);
                        }
                        else
                        {
                            draw_ptn_key(app, "  继续游戏  ", KEY_DIR_27, 395, KEY_DIR_12, 6, app.selNum);
                            draw_ptn_key(app, "  新游戏   ", 359, 395, KEY_DIR_0, 0, app.selNum);
                            draw_ptn_key(app, "  载入游戏   ", 679, 395, 14, 1, app.selNum);
                        }
                    }
                    else if (japan)
                    {
                        draw_ptn_key(app, "  新游戏   ", 207, 395, KEY_DIR_0, 0, app.selNum);
                        draw_ptn_key(app, "  载入游戏   ", 527, 395, 14, 1, app.selNum);
                    }
                    else
                    {
                        draw_ptn_key(app, "  新游戏   ", 207, 395, KEY_DIR_0, 0, app.selNum);
                        draw_ptn_key(app, "  载入游戏   ", 527, 395, 14, 1, app.selNum);
                    }
                    if (app.fade_cnt == 0)
                    {
                        news_window_ctrl();
                    }
                    // The inquiry button sits top right: winX = screen_ofx + 960 − 184 keeps it 4
                    // pixels from the right edge for a width of 180. Its highlight colour 8256 is
                    // used only when it is selected and sys_save[KEY_DIR_19] is nonzero.
                    winW = 180;
                    winH = KEY_DIR_SC_UP;
                    winX = screen_ofx + (960 - (winW + 4));
                    winY = 2;
                    tmpCol = KEY_DIR_20;
                    if (app.selNum == 7 && shared_data.sys_save[KEY_DIR_19] != 0)
                    {
                        tmpCol = 8256;
                    }
                    sys_key_req_num_tag(7, 1);
                    draw_win_cur_area(app, winX, winY, winW, winH, tmpCol, KEY_LADDER);
                    __setColor(app, 0xffffff);
                    setHutiColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, "お問い合わせ", winX + winW / 2, winY + (winH - font_size) / 2, 5);
                    }
                    else
                    {
                        drawString_sub(app, "和我联系   ", winX + winW / 2, winY + (winH - font_size) / 2, 5);
                    }
                    // The campaign button is mirrored at the top left and drawn only while the
                    // boot counter is 2.
                    if (shared_data.sys_save[KEY_DIR_25] == 2)
                    {
                        winW = 180;
                        winH = KEY_DIR_SC_UP;
                        winX = 4 - screen_ofx;
                        winY = 2;
                        tmpCol = KEY_DIR_20;
                        if (app.selNum == 8 && shared_data.sys_save[KEY_DIR_19] != 0)
                        {
                            tmpCol = 8256;
                        }
                        sys_key_req_num_tag(8, 1);
                        draw_win_cur_area(app, winX, winY, winW, winH, tmpCol, KEY_MANUVA);
                        __setColor(app, 0xffffff);
                        setHutiColor(app, 0);
                        if (japan)
                        {
                            drawString_sub(app, "キャンペーン！", winX + winW / 2, winY + (winH - font_size) / 2, 5);
                        }
                        else
                        {
                            drawString_sub(app, "最新消息！          ", winX + winW / 2, winY + (winH - font_size) / 2, 5);
                        }
                    }
                }
                else
                {
                    sys_key_req(10, -screen_ofx, 0, screen_width, 640, 1, 2);
                    if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0)
                    {
                        app.logo_cnt = -1;
                    }
                }
                menuDecided = false;
                if (app.menu_act_time == 0)
                {
                    // Menu input counts only when no menu animation runs, and either endFlg is set
                    // or a trigger in mask 16904192 arrives after the fade is over.
                    if (app.endFlg != 0 || (((shared_data.joyTrg & 16904192) != 0) && (app.fade_cnt == 0)))
                    {
                        // i = 0 decides, i = 1 only moves the cursor with a sound, and i = 2
                        // ignores the press. Keys map to buttons: _KEY_DIR_0 → 0, _KEY_DIR_1 → 3,
                        // _KEY_DIR_2 → 1, _KEY_DIR_3 → 2, 0x1000000 → 6. Pressing load again while
                        // it is selected with no saves (ttlDsp 0) gives 2.
                        i = 0;
                        if ((shared_data.joyTrg & _KEY_DIR_0) != 0)
                        {
                            if (app.selNum != 0)
                            {
                                app.selNum = 0;
                                shared_data._selNum = 0;
                                i = 1;
                            }
                        }
                        else if ((shared_data.joyTrg & _KEY_DIR_1) != 0)
                        {
                            if (app.selNum != 3)
                            {
                                app.selNum = 3;
                                shared_data._selNum = 3;
                                i = 1;
                            }
                        }
                        else if ((shared_data.joyTrg & _KEY_DIR_2) != 0)
                        {
                            if (app.selNum != 1)
                            {
                                app.selNum = 1;
                                shared_data._selNum = 1;
                                i = 1;
                            }
                            else
                            {
                                if (app.ttlDsp == 0)
                                {
                                    i = 2;
                                }
                            }
                        }
                        else if ((shared_data.joyTrg & _KEY_DIR_3) != 0)
                        {
                            if (app.selNum != 2)
                            {
                                app.selNum = 2;
                                shared_data._selNum = 2;
                                i = 1;
                            }
                        }
                        else if ((shared_data.joyTrg & 0x1000000) != 0)
                        {
                            if (app.selNum != 6)
                            {
                                app.selNum = 6;
                                shared_data._selNum = 6;
                                i = 1;
                            }
                        }
                        // In touch mode a move is turned into a decision, so one tap both selects
                        // and confirms.
                        if (touch_mode != 0)
                        {
                            if (i == 1)
                            {
                                i = 0;
                            }
                        }
                        if (i == 0)
                        {
                            news_window_release();
                            _setSoftLabel(app, 1, string.Empty);
                            app.sftKeyChg2 = -1;
                            app.sftKeyNum2 = 0;
                            _setSoftLabel(app, 0, string.Empty);
                            app.sftKeyChg = -1;
                            app.sftKeyNum = 0;
                            shared_data.joy_wait = 2;
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.continue_flg = 0;
                            app.con_mst_flg = 0;
                            app.worpFlg = 0;
                            app.efe_draw_flg = 0;
                            // Continue stops music and sound, frees the title images and loads
                            // quick save 3. It returns at once, which skips the fade code and the
                            // soft-key refresh for this frame.
                            if (app.selNum == 6)
                            {
                                bgm_stop(app);
                                snd_stop(app, 0);
                                image_delete(app, 1);
                                image_delete(app, 2);
                                image_delete(app, 3);
                                game_load(app, 3);
                                shared_data.not_flip_cnt = 2;
                                return;
                            }
                            // Each menu choice records its group in selSys and selGrp and sets
                            // title_jump. Options go to phase KEY_DIR_5, help to 14 and load to
                            // KEY_DIR_8.
                            if (app.selNum == 2)
                            {
                                app.sftKeyChg = 0;
                                app.selOpt = 0;
                                app.selOptSta = 0;
                                shared_data.gamPha = KEY_DIR_5;
                                app.selMnu = 9;
                                app.title_jump = 1;
                                app.selSys = app.selGrp = 4;
                            }
                            else if (app.selNum == 3)
                            {
                                app.help_idx = app.help_sub_idx = 0;
                                app.help_idx_sta = 0;
                                app.sftKeyChg = 0;
                                app.selMnu = 9;
                                shared_data.gamPha = 14;
                                app.title_jump = 1;
                                app.selSys = app.selGrp = 3;
                            }
                            else if (app.selNum == 1)
                            {
                                shared_data.gamPha = KEY_DIR_8;
                                app.selMnu = 9;
                                app.title_jump = 1;
                                app.selSys = app.selGrp = 1;
                            }
                            else
                            {
                                // New game: Japanese text goes straight to difficulty (phase 57,
                                // cursor 0), and other text goes first to the voice question
                                // (phase 200, cursor 1).
                                if (japan)
                                {
                                    shared_data.gamPha = 57;
                                }
                                else
                                {
                                    shared_data.gamPha = 200;
                                }
                                app.sftKeyChg = 3;
                                icade_key_csr_init();
                                if (japan)
                                {
                                    sel_ctrl_init(app, 1, 0, 2);
                                }
                                else
                                {
                                    sel_ctrl_init(app, 1, 1, 2);
                                }
                            }
                        }
                        else if (i == 1)
                        {
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                        // Any menu press this frame, even an ignored one, skips the shortcut keys
                        // and the fade step below.
                        menuDecided = true;
                    }
                }
                if (!menuDecided)
                {
                    if (app.fade_cnt == 0)
                    {
                        if (shared_data.gamPha == 7)
                        {
                            // Shortcut triggers: 0x400000 opens the inquiry phase, and 0x800000
                            // opens the campaign only while its button is shown.
                            if ((shared_data.joyTrg & 0x400000) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                shared_data.gamPha = 106;
                            }
                            else if ((shared_data.joyTrg & 0x800000) != 0 && shared_data.sys_save[KEY_DIR_25] == 2)
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                shared_data.gamPha = 100;
                            }
                        }
                        snd_on_off_chk(app);
                    }
                    // Positive fade_cnt fades in: 255 × fade_cnt / 5, counting down. Negative
                    // fade_cnt fades out: 255 × (5 + fade_cnt) / 5, so −5 gives 0 and −1 gives
                    // 204, counting up. Reaching 0 on the way out is replaced by 9999, the mark
                    // that the idle countdown above waits for.
                    if (app.fade_cnt != 0)
                    {
                        if (app.fade_cnt > 0)
                        {
                            str_canvas_flush();
                            fillRectRGB(0, 0, 960, 640, ((255 * app.fade_cnt / 5) & 0xff) << KEY_DIR_12, 0, 1);
                            i3d_flush(app);
                            app.fade_cnt--;
                        }
                        else
                        {
                            str_canvas_flush();
                            fillRectRGB(0, 0, 960, 640, ((255 * (5 + app.fade_cnt) / 5) & 0xff) << KEY_DIR_12, 0, 1);
                            i3d_flush(app);
                            app.fade_cnt++;
                            if (app.fade_cnt == 0)
                            {
                                app.fade_cnt = 9999;
                            }
                        }
                    }
                }
                // While a menu transition runs, the title menu background and its closing are
                // drawn.
                if (app.menu_act_time != 0)
                {
                    title_menu_back(app);
                    title_menu_back_end(app);
                }
                break;

            case 200:
                bgm_req(app, 8);
                app.selNum = icade_key_csr_get(app.selNum);
                __setColor(app, 786487);
                draw_title(app);
                draw_ptn_key(app, "是  ", 207, 395, KEY_DIR_0, 1, app.selNum);
                draw_ptn_key(app, "否 ", 527, 395, KEY_DIR_1, 0, app.selNum);
                // A translucent band across the bottom 150 pixels holds the question text.
                fillRectRGB(-screen_ofx, 490, screen_width, 150, -872415232, -1, 1);
                __setColor(app, 16774950);
                drawStringCenter("游戏中要开启人物语音吗？（只有日语）                                                  ", 480, 495);
                __setColor(app, 0xffffff);
                drawStringCenter("在选项菜单中可以随时调节游戏音量。                                                                          ", 480, 555);
                // Same two-button scheme as the title: _KEY_DIR_0 moves to 0 and _KEY_DIR_1 to 1,
                // and touch mode decides at once.
                if ((shared_data.joyTrg & 0x3000) != 0)
                {
                    i = 0;
                    if ((shared_data.joyTrg & _KEY_DIR_0) != 0)
                    {
                        if (app.selNum != 0)
                        {
                            app.selNum = 0;
                            shared_data._selNum = 0;
                            i = 1;
                        }
                    }
                    else if ((shared_data.joyTrg & _KEY_DIR_1) != 0)
                    {
                        if (app.selNum != 1)
                        {
                            app.selNum = 1;
                            shared_data._selNum = 1;
                            i = 1;
                        }
                    }
                    if (touch_mode != 0)
                    {
                        if (i == 1)
                        {
                            i = 0;
                        }
                    }
                    if (i == 0)
                    {
                        // k keeps the old setting, so the save is written only on a change. selNum
                        // 0 turns voices on at level 75, but only if they were off, which keeps
                        // any existing level. Any other choice sets 0.
                        k = shared_data.sys_save[KEY_DIR_15];
                        snd_req_sub(app, KEY_DIR_4, 1);
                        if (app.selNum == 0)
                        {
                            if (shared_data.sys_save[KEY_DIR_15] == 0)
                            {
                                shared_data.sys_save[KEY_DIR_15] = 75;
                            }
                        }
                        else
                        {
                            if (shared_data.sys_save[KEY_DIR_15] > 0)
                            {
                                shared_data.sys_save[KEY_DIR_15] = 0;
                            }
                        }
                        if (k != shared_data.sys_save[KEY_DIR_15])
                        {
                            data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                        shared_data.gamPha = 57;
                        sel_ctrl_init(app, 1, 0, 2);
                    }
                    else if (i == 1)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    // Soft key 1 goes back to phase 6, which rebuilds the title state.
                    snd_req_sub(app, KEY_DIR_3, 1);
                    shared_data.gamPha = 6;
                    app.sftKeyChg = 0;
                }
                cock_waku_draw(app, 0);
                break;

            case 57:
                bgm_req(app, 8);
                app.selNum = icade_key_csr_get(app.selNum);
                __setColor(app, 786487);
                draw_title(app);
                if (japan)
                {
                    draw_ptn_key(app, "困难  ", 207, 395, KEY_DIR_0, 1, app.selNum);
                    draw_ptn_key(app, "普通    ", 527, 395, KEY_DIR_1, 0, app.selNum);
                }
                else
                {
                    draw_ptn_key(app, "简单  ", 207, 395, KEY_DIR_0, 1, app.selNum);
                    draw_ptn_key(app, "  普通  ", 527, 395, KEY_DIR_1, 0, app.selNum);
                }
                fillRectRGB(-screen_ofx, 490, screen_width, 150, -872415232, -1, 1);
                if (japan)
                {
                    __setColor(app, 16774950);
                    drawStringCenter("難易度を選択してください。", 480, 495);
                    __setColor(app, 0xffffff);
                    drawStringCenter("NORMAL: バランス良く楽しめるモードです。", 480, 525);
                    drawStringCenter("EASY: RPG初心者向けです。", 480, 555);
                    drawStringCenter("NORMALより敵が弱く、冒険中に体力が回復できる場所が設けられています。", 480, 585);
                }
                else
                {
                    __setColor(app, 16774950);
                    drawStringCenter("请选择游戏难度。                   ", 480, 495);
                    __setColor(app, 0xffffff);
                    drawStringCenter("普通：该难度挑战性适中。                                            ", 480, 525);
                    drawStringCenter("简单：该难度适合初玩RPG的新手。                                   ", 480, 555);
                    drawStringCenter("战斗的回复相对多一些，敌人比起普通难度也较弱。                                                 ", 480, 585);
                }
                // On this screen the keys are swapped: _KEY_DIR_0 selects 1 and _KEY_DIR_1 selects
                // 0.
                if ((shared_data.joyTrg & 0x3000) != 0)
                {
                    i = 0;
                    if ((shared_data.joyTrg & _KEY_DIR_0) != 0)
                    {
                        if (app.selNum != 1)
                        {
                            app.selNum = 1;
                            shared_data._selNum = 1;
                            i = 1;
                        }
                    }
                    else if ((shared_data.joyTrg & _KEY_DIR_1) != 0)
                    {
                        if (app.selNum != 0)
                        {
                            app.selNum = 0;
                            shared_data._selNum = 0;
                            i = 1;
                        }
                    }
                    if (touch_mode != 0)
                    {
                        if (i == 1)
                        {
                            i = 0;
                        }
                    }
                    if (i == 0)
                    {
                        // Starts a new game. It stops sound, frees the title images and clears the
                        // screen before game_data_init.
                        snd_req_sub(app, KEY_DIR_4, 1);
                        snd_stop(app, 0);
                        image_delete(app, 1);
                        app.sync_time = KEY_DIR_ALL;
                        image_delete(app, 2);
                        image_delete(app, 3);
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        game_data_init(app);
                        // The difficulty is kept in scr_flg[140] and copied to
                        // sys_save[KEY_DIR_13]. Phase 76 uses it as the index into its enemy rate
                        // tables, so 1 gives enemies 80 % of their HP, SP, attack, defence and
                        // speed, and 0 leaves them at 100 %.
                        app.scr_flg[140] = (sbyte)app.selNum;
                        shared_data.sys_save[KEY_DIR_13] = app.scr_flg[140];
                        data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        // The map name comes from scr_hensu[260], the walking sprite from the
                        // leader id in scr_hensu[269], and the play clock starts now with no
                        // suspended time.
                        app.map_name_idx = app.scr_hensu[260];
                        app.map_name_cancel = 0;
                        app.battle_flg = false;
                        app.jskl_set_flg = false;
                        app.sftKeyChg = 0;
                        shared_data.gamPha = 11;
                        app.genCnt = 0;
                        app.genFlg = 0;
                        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                        app.startGameTime = currentTimeMillis();
                        app.suspendTime = 0;
                    }
                    else if (i == 1)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    // Back goes to the title in Japanese text, and to the voice question (cursor
                    // 1) otherwise.
                    if (japan)
                    {
                        shared_data.gamPha = 6;
                        app.sftKeyChg = 0;
                    }
                    else
                    {
                        shared_data.gamPha = 200;
                        sel_ctrl_init(app, 1, 1, 2);
                    }
                }
                cock_waku_draw(app, 0);
                break;

            case 42:
                shared_data.gamPha = KEY_DIR_31;
                app.proPha = 1;
                goto case 43;

            case 43:
                // draw_pos_bai_flg is cleared for this screen and restored after the inner switch.
                // No path in between returns, so the restore always runs.
                bkDrawPosBai = draw_pos_bai_flg;
                draw_pos_bai_flg = 0;
                snd_on_off_chk(app);
                __setColor(app, 788026);
                _fillRect(0, 0, 960, 640);
                sys_key_req(10, -screen_ofx, 0, screen_width, 640, 1, 2);
                // Holding the select key runs the scroll clock eight times as fast.
                if ((shared_data.joy & _KEY_DIR_SELECT) != 0)
                {
                    app.genCnt += 8;
                }
                else
                {
                    app.genCnt++;
                }
                switch (app.proPha)
                {
                    case 0:
                        // Starts the music and the opening effect, then shows the image while the
                        // effect plays in state 5.
                        bgm_req(app, 10);
                        app.proPha = 5;
                        app.sftKeyChg = KEY_DIR_5;
                        app.pro_fill_ht = KEY_DIR_28;
                        efe_set(app, KEY_DIR_1, 10, 0, 0, 0);
                        goto case 5;

                    case 5:
                        SprReq(shared_data.all_img[1], 480 - (tex_getWidth(1) * 2) / 2, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
                        disp_efe_ctrl(app);
                        // Bit 0x80 of efe_draw_flg marks the effect as finished. The scroll then
                        // starts with pro_str_idx at −9, so every line starts below the window.
                        if ((app.efe_draw_flg & 0x80) != 0)
                        {
                            app.genCnt = 0;
                            app.pro_str_idx = -9;
                            app.proPha = 6;
                        }
                        else
                        {
                            efe_draw(app);
                        }
                        break;

                    case 6:
                        if (japan)
                        {
                            len = prologue2_str.Length;
                        }
                        else
                        {
                            len = e_prologue2_str.Length;
                        }
                        SprReq(shared_data.all_img[1], 480 - (tex_getWidth(1) * 2) / 2, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
                        setClipPush();
                        setClip(0, 115, 960, 429);
                        if (app.genCnt >= ((app.pro_str_idx + 10) * KEY_DIR_14))
                        {
                            app.pro_str_idx++;
                        }
                        i = 0;
                        while (i < 9)
                        {
                            if (((i + app.pro_str_idx) < 0) || ((i + app.pro_str_idx) >= len))
                            {
                                i++;
                                continue;
                            }
                            if (japan)
                            {
                                // Column 0 must hold a decimal number, because int.Parse throws on
                                // anything else. The number indexes col_tbl.
                                j = int.Parse(prologue2_str[i + app.pro_str_idx][0]);
                            }
                            else
                            {
                                j = int.Parse(e_prologue2_str[i + app.pro_str_idx][0]);
                            }
                            __setColor(app, col_tbl[j]);
                            if (japan)
                            {
                                drawString_sub(app, prologue2_str[i + app.pro_str_idx][1],
                                               480, ((USER_KEY_BUTTON_MAX + (i * KEY_DIR_14)) - (app.genCnt % KEY_DIR_14)) * 2, 1);
                            }
                            else
                            {
                                drawString_sub(app, e_prologue2_str[i + app.pro_str_idx][1],
                                               480, ((USER_KEY_BUTTON_MAX + (i * KEY_DIR_14)) - (app.genCnt % KEY_DIR_14)) * 2, 1);
                            }
                            i++;
                        }
                        setClipPop();
                        // The scroll ends after (len + 8) × KEY_DIR_14 + KEY_DIR_18 frames, which
                        // with the four lines shown is 12 × KEY_DIR_14 + KEY_DIR_18, and then the
                        // closing effect starts.
                        if (app.genCnt > (((len + 8) * KEY_DIR_14) + KEY_DIR_18))
                        {
                            app.proPha = 7;
                            efe_set(app, 14, 10, 0, 0, 0);
                        }
                        break;

                    case 7:
                        SprReq(shared_data.all_img[1], 480 - (tex_getWidth(1) * 2) / 2, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
                        disp_efe_ctrl(app);
                        // After the closing effect: scr_hensu[90] at 0 goes to phase
                        // KEY_DIR_SC_UP, scr_flg[141] at 0 goes back to the title, and otherwise
                        // the field is entered with scr_flg[60] set.
                        if ((app.efe_draw_flg & 0x80) != 0)
                        {
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                            image_delete(app, 1);
                            if (app.scr_hensu[90] == 0)
                            {
                                shared_data.gamPha = KEY_DIR_SC_UP;
                            }
                            else if (app.scr_flg[141] == 0)
                            {
                                shared_data.gamPha = 5;
                            }
                            else
                            {
                                shared_data.gamPha = 11;
                                app.scr_flg[60] = 1;
                            }
                            app.efe_draw_flg = 0;
                            snd_stop(app, 0);
                            app.sftKeyChg = 0;
                        }
                        else
                        {
                            efe_draw(app);
                        }
                        break;

                    case 8:
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        image_delete(app, 1);
                        shared_data.gamPha = 11;
                        app.efe_draw_flg = 0;
                        snd_stop(app, 0);
                        app.sftKeyChg = 0;
                        break;
                }
                draw_pos_bai_flg = bkDrawPosBai;
                break;

            case 44:
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                msg_window_draw(app, 0 - screen_ofx, 458, 0);
                // The notice is drawn in the larger KEY_DIR_24 font, and the font is set back to
                // KEY_DIR_12 before the arrow. The arrow bobs 0–4 pixels, stepping every 4 frames.
                setFont(0, KEY_DIR_24);
                __setColor(app, 0xffffff);
                if (japan)
                {
                    drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 470);
                    drawStringCenter("このセーブデータをロードして、シガー戦に挑むと", 480, 518);
                    drawStringCenter("新たなお話の展開があるかもしれません。", 480, 566);
                }
                else
                {
                    drawStringCenter("此时保存会在存档前添加一个 ◆ 的记号，                               ", 480, 470);
                    drawStringCenter("加载这个存档再打倒一次席格会展开新的                               ", 480, 518);
                    drawStringCenter("剧情！                                                  ", 480, 566);
                }
                setFont(0, KEY_DIR_12);
                draw_ptn(app, 196, 922 + disp_size_ofs, 570 + app.sysTim / 4 % 5);
                sys_key_req(10, -screen_ofx, 0, screen_width, 640, 1, 2);

                if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0)
                {
                    // Confirming opens the save menu in clear-save mode. clear_save_make prepares
                    // it, and sys_save[KEY_DIR_7] = 1 is stored.
                    snd_req_sub(app, KEY_DIR_4, 1);
                    shared_data.gamPha = KEY_DIR_12;
                    app.clr_save_flg = 1;
                    app.title_jump = 1;
                    clear_save_make(app);
                    shared_data.sys_save[KEY_DIR_7] = 1;
                    data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.sftKeyChg = 9;
                }
                break;

            case 20:
                // Each title menu runs its init on the entry phase and then falls into its control
                // phase, which repeats every frame.
                menu_load_init(app);
                goto case 21;

            case 21:
                draw_title(app);
                menu_load_ctrl(app);
                // The menu is drawn only while gamPha still holds KEY_DIR_9 after menu_load_ctrl,
                // so the frame that leaves the menu draws nothing from it.
                if (shared_data.gamPha == KEY_DIR_9)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        menu_load_draw(app);
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 24:
                menu_save_init(app);
                goto case 25;

            case 25:
                menu_save_ctrl(app);
                // The save menu draws only while gamPha still holds KEY_DIR_13. The frame is drawn
                // when it was opened from the title, for a clear save or for the taiken save.
                if (shared_data.gamPha == KEY_DIR_13)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        menu_save_draw(app);
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 11:
                // Entering the field. It frees battle, menu and map images and four image slots
                // before the field loads.
                ctl_img_free(app);
                btl_chr_img_init(app);
                btl_voi_all_release();
                map_chr_img_free(app);
                image_delete(app, KEY_DIR_ANA_ALL);
                image_delete(app, KEY_DIR_ANA_ALL2);
                image_delete(app, 11);
                image_delete(app, KEY_DIR_MOVE);
                // A continue that is not a scripted entry (scr_flg[60] 0) starts with efe_wait_pha
                // 2 and walking off.
                if ((app.continue_flg != 0) && (app.scr_flg[60] == 0))
                {
                    app.worpWalk = 0;
                    app.efe_wait_pha = 2;
                }
                // Starts loader mode 2, whose row includes step 8, so the load waits for
                // coroutine_pha to clear. It then requests coroutine 1 and unloads unused
                // resources.
                app.get_res_mode = 2;
                app.get_res_mode_idx = 0;
                app.draw_gage_len = 0;
                shared_data.gamPha = KEY_DIR_0;
                app.sftKeyChg = 0;
                app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
                app.niku_reset_cancel_flg = 0;
                shared_data.key_spr_not_draw = 0;
                app.sub_cock_draw_cancel_flg = 0;
                app.game_load_flg = 0;
                layer_zoom[1] = 1.0f;
                GSYS.res_unload_req_flg = 1;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                coroutine_make_flg = 1;
                break;

            case 12:
                layer_zoom[1] = 1.0f;
                // Waits for coroutine_pha 0, then enters the field phase KEY_DIR_1 with
                // scr_flg[KEY_DIR_16] set to KEY_DIR_4. The spinner keeps turning meanwhile.
                if (coroutine_pha == 0)
                {
                    shared_data.gamPha = KEY_DIR_1;
                    app.scr_flg[KEY_DIR_16] = KEY_DIR_4;
                }
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                shared_data.sys_window_flg = KEY_DIR_4;
                break;

            case 32:
                // Field-to-battle cleanup. It frees field images and menu busts and asks for a
                // resource unload.
                shared_data.sys_window_flg |= KEY_DIR_20;
                shared_data.key_spr_not_draw = 1;
                app.kp_big_emy_flg = false;
                btl_retry_data_init(app);
                ctl_img_free(app);
                map_chr_img_free(app);
                menu_bup_img_delete(app);
                keep_read_tex_name_reset();
                image_delete(app, 11);
                image_delete(app, KEY_DIR_MOVE);
                image_delete(app, KEY_DIR_27);
                menu_bup_sub_img_del(app);
                app_image_delate(app);
                app.map_op_del_flg = true;
                GSYS.res_unload_req_flg = 1;
                // A zoomed field layer is reset to 1.0 and its zoom kept in bk_layer_zoom. Phase
                // 71 restores it after the battle.
                if (layer_zoom[1] != 1.0f)
                {
                    app.bk_layer_zoom = layer_zoom[1];
                    layer_zoom[1] = 1.0f;
                }
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                shared_data.gamPha = KEY_DIR_MOVE;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                break;

            case 49:
                // A zero in scr_hensu[261] becomes 2 for the battle, and phase 71 turns a 2 back
                // into 0.
                if (app.scr_hensu[261] == 0)
                {
                    app.scr_hensu[261] = 2;
                }
                app.scr_flg[59] = 0;
                app.snow_btl_map_flg = false;
                app.btl_pause_flg = 0;
                shared_data.gamPha = KEY_DIR_21;
                app.sftKeyChg = 0;
                app.ply_stat_draw_flg = 1;
                // A retried battle keeps its loaded battle images and voices.
                if (app.btl_retry_flg == 0)
                {
                    btl_chr_img_init(app);
                    btl_voi_all_release();
                    menu_bup_img_delete(app);
                }
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                break;

            case 33:
                app.sftKeyChg2 = 0;
                if (app.btl_retry_flg != 0)
                {
                    app.sftKeyChg2 = 0;
                }
                i = 1;
                // A set scr_btl_field is used once and then cleared to -1. Otherwise the field
                // comes from scr_hensu[299] when nonzero, or else from the tile under the player.
                if (app.scr_btl_field < 0)
                {
                    if (app.scr_hensu[299] == 0)
                    {
                        // Tile coordinates are the pixel position divided by 60, and the tile
                        // number is the low 16 bits of map_data_put.
                        posX = app.gchr_x[app.plyIdx] / 60;
                        posY = app.gchr_y[app.plyIdx] / 60;
                        j = app.map_data_put[posX][posY] & 0xffff;
                        // The checks run in order, so the first matching range wins.
                        // scr_flg[KEY_DIR_25] at 1 or 4 gives field 7 whatever the tile. Tile 5
                        // gives field 2. Tile 70 gives field 10 if it passes the KEY_DIR_8 and
                        // KEY_DIR_27 limits, through the 67–75 range.
                        if (app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 4)
                        {
                            i = 7;
                        }
                        else if (j <= 10)
                        {
                            i = 2;
                        }
                        else if (j <= KEY_DIR_8)
                        {
                            i = 11;
                        }
                        else if (j <= KEY_DIR_27 || (j >= 67 && j <= 75) || (j >= 100 && j <= 113) || (j >= 182 && j <= 183) || j == 186 || j == 188)
                        {
                            i = 10;
                        }
                        else
                        {
                            i = 1;
                        }
                    }
                    else
                    {
                        i = btl_map_num_set(app, app.scr_hensu[299] - 1);
                    }
                }
                else
                {
                    i = app.scr_btl_field;
                    app.scr_btl_field = -1;
                }
                app.keep_btl_field = (short)i;
                // A retry keeps the battle map already loaded.
                if (app.btl_retry_flg == 0)
                {
                    btl_chr_img_init(app);
                    btl_voi_all_release();
                    btl_map_png_set(app, i);
                }
                shared_data.gamPha = KEY_DIR_ANA_ALL3;
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                break;

            case 52:
                // Battle set-up. It clears the effect request, the menus and the battle counters
                // before btl_init.
                bgm_stop(app);
                req_efe_idx = 0;
                req_efe_speed = 1.0f;
                req_efe_size = 1.0f;
                shared_data.mnuFlg = 0;
                app.selMnu = 0;
                app.selBtl = 0;
                app.map_rewrite_flg = 1;
                shared_data.gamPha = KEY_DIR_22;
                app.btl_pha = 0;
                shared_data.joy_wait = 2;
                app.btl_mst_max = 0;
                app.efe_draw_flg = 0;
                app.worpWalk = 0;
                app.player_max = (sbyte)player_num_get(app);
                app.btl_jinkei_type = -1;
                // A formation type applies only with more than four members. Otherwise
                // btl_jinkei_type stays -1, and none of the formation bonuses below match.
                if (app.player_max > 4)
                {
                    app.btl_jinkei_type = (short)get_now_yell(app);
                }
                btl_init(app);
                app.btl_esc_flg = false;
                // btl_esc_flg is true unless scr_hensu[276] is nonzero and scr_hensu[277] is 0 or
                // 2. It gates the giant or tiny variant and the first-strike and ambush rolls.
                if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
                {
                    app.btl_esc_flg = true;
                }
                // Copies the base position table and moves each row's x (column 0) by
                // posOfs[player_max − 1]. One member moves −1.8, two −1.2, three −0.6, and four to
                // six 0, so player_max must be 1–6.
                posOfs = new float[] { -1.8f, -1.2f, -0.6f, 0.0f, 0.0f, 0.0f };
                for (i = 0; i < 6; i++)
                {
                    for (j = 0; j < 6; j++)
                    {
                        app.btl_chr_pos_dat[i, j] = btl_chr_pos_dat_sub[i, j];
                    }
                    app.btl_chr_pos_dat[i, 0] += posOfs[app.player_max - 1];
                }
                shared_data.gamPha = 75;
                app.ply_fbx_load_idx = 0;
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                break;

            case 75:
                char_font_set(app, KEY_DIR_4);
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                app.ply_fbx_load_idx++;
                // Runs char_font_set(KEY_DIR_4) once a frame for six frames before the battle
                // characters are built.
                if (app.ply_fbx_load_idx >= 6)
                {
                    shared_data.gamPha = 76;
                    app.ply_fbx_load_idx = 0;
                }
                break;

            case 76:
                nor_3d_init(app, 0);
                narabi_chk(app);
                app.battle_flg = false;
                // Builds each party member, up to player_max or four, whichever comes first. k is
                // the character id in formation slot i.
                for (i = 0; i < 4; i++)
                {
                    if (i == app.player_max)
                    {
                        break;
                    }
                    k = app.scr_hensu[269 + i];
                    // Each stat is the sum of its blocks in scr_hensu at fixed offsets plus k. The
                    // Base copies keep the value before equipment.
                    atk = atkBase = app.scr_hensu[474 + k] + app.scr_hensu[562 + k] + app.scr_hensu[928 + k] + app.scr_hensu[968 + k];
                    mat = matBase = app.scr_hensu[498 + k] + app.scr_hensu[586 + k] + app.scr_hensu[952 + k];
                    def = defBase = app.scr_hensu[490 + k] + app.scr_hensu[570 + k] + app.scr_hensu[936 + k] + app.scr_hensu[976 + k];
                    spd = app.scr_hensu[506 + k] + app.scr_hensu[578 + k] + app.scr_hensu[944 + k];
                    // Formation bonuses add 10 % by integer division, for example defence 123 + 12
                    // = 135. In formation 14, characters 0, 4 and 5 gain attack and the rest gain
                    // magic.
                    if (app.btl_jinkei_type == 0)
                    {
                        defBase += defBase / 10;
                        def = defBase;
                    }
                    else if (app.btl_jinkei_type == 2)
                    {
                        matBase += matBase / 10;
                        mat = matBase;
                    }
                    else if (app.btl_jinkei_type == KEY_DIR_0)
                    {
                        spd += spd / 10;
                    }
                    else if (app.btl_jinkei_type == 14)
                    {
                        if (k == 0 || k == 4 || k == 5)
                        {
                            atkBase += atkBase / 10;
                            atk = atkBase;
                        }
                        else
                        {
                            matBase += matBase / 10;
                            mat = matBase;
                        }
                    }
                    // Equipment ids of 70 and up add weapon strength from wep_str_tbl, and armour
                    // ids of 190 and up add defence from amr_def_tbl.
                    if (app.scr_hensu[514 + k] >= 70)
                    {
                        atk += wep_str_tbl[app.scr_hensu[514 + k] - 70];
                    }
                    if (app.scr_hensu[522 + k] >= 190)
                    {
                        def += amr_def_tbl[app.scr_hensu[522 + k] - 190];
                    }
                    // Defence is clamped before accessory 295 adds it to attack, and attack is
                    // clamped after. For example, attack 9000 with defence 12000 becomes 9000 +
                    // 9999 = 18999 and then 9999, while defence and its base drop to 1.
                    if (def > 9999)
                    {
                        def = 9999;
                    }
                    if (ace_soubi_chk(app, i, 295) != 0)
                    {
                        atk += def;
                        def = 1;
                        defBase = 1;
                    }
                    if (atk > 9999)
                    {
                        atk = 9999;
                    }
                    if (mat > 9999)
                    {
                        mat = 9999;
                    }
                    spMax = app.scr_hensu[402 + k] + app.scr_hensu[546 + k] + app.scr_hensu[722 + k];
                    spNow = app.scr_hensu[394 + k];
                    hpMax = app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k];
                    hpNow = app.scr_hensu[410 + k];
                    // Accessory 274 swaps the HP and SP pools for the battle. The SP taken from HP
                    // is kept at least 1.
                    if (ace_soubi_chk(app, i, 274) != 0)
                    {
                        hpMax = spMax;
                        hpNow = spNow;
                        spMax = app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k];
                        spNow = app.scr_hensu[410 + k];
                        if (spNow <= 0)
                        {
                            spNow = 1;
                        }
                    }
                    // Player characters are made with id −(1 + k).
                    btl_chr_make(app, 0, spMax, spNow, hpMax, hpNow, atk, atkBase, def, defBase, mat, matBase, spd, -(1 + k), btl_ptn_start[k], app.scr_hensu[864 + k], 1, i, app.scr_hensu[738 + k]);
                    jskill_chk(app, i);
                    // Weapon 183 or 185 and armour 237 or 244 start the member with fixed states.
                    if (chr_wep_chk(app, i, 183) != 0)
                    {
                        kyoutuu_stat_set(app, i, 8, 0, 100, 0, 0);
                        kyoutuu_stat_set(app, i, KEY_DIR_1, 0, 100, 0, 0);
                    }
                    else if (chr_wep_chk(app, i, 185) != 0)
                    {
                        kyoutuu_stat_set(app, i, 11, 0, 100, 0, 0);
                    }
                    if (chr_amr_chk(app, i, 237) != 0)
                    {
                        btl_chr_flg_set(app, i, 0x4000);
                        stat_counter_set(app, i, 14, 4, 6);
                    }
                    else if (chr_amr_chk(app, i, 244) != 0)
                    {
                        para_all_up_set(app, i, KEY_DIR_ANA_ALL, 0);
                    }
                    app.btl_chr_scale[i, 0] = 0.7f;
                    app.btl_chr_scale[i, 1] = 0.7f;
                    app.btl_chr_scale[i, 2] = 0.7f;
                    // With scr_flg[137] set, the code scr_hensu[KEY_DIR_6] × 3 +
                    // scr_hensu[KEY_DIR_7] picks a battle condition. Codes 1, 2 and 4 affect the
                    // party here, code 5 affects enemies below, and code 8 forces the enemy
                    // ambush.
                    if (app.scr_flg[137] != 0)
                    {
                        if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 1)
                        {
                            kyoutuu_stat_set(app, i, 11, 0, 100, 0, 0);
                        }
                        else if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 2)
                        {
                            para_all_down_set(app, i, KEY_DIR_ANA_ALL, 100, 0, 0);
                        }
                        else if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 4)
                        {
                            kyoutuu_stat_set(app, i, 8, 0, 100, 0, 0);
                        }
                    }
                }
                btl_brain_set(app);
                app.battle_flg = true;
                j = app.scr_hensu[317];
                k = 0;
                // The monster set id is scr_hensu[317]. Only a new battle rolls its group, and a
                // retry keeps it.
                if (app.btl_retry_flg == 0)
                {
                    now_monster_set(app, j);
                }
                monster_set(app, j);
                btl_mon_name_get(app, j);
                // Clears all area occupancy before enemies are placed.
                area_data_del(app, -1);
                j = 0;
                num = 0;
                // num counts the filled group slots, and a value of 1 or less later marks a solo
                // enemy.
                for (kind = 0; kind < 6; kind++)
                {
                    if (app.now_monster_group_tbl[kind] != -1)
                    {
                        num++;
                    }
                }
                kind = 0;
                app.middle_emy_flg = false;
                for (i = 0; i < 6; i++)
                {
                    if (app.now_monster_group_tbl[i] >= 0)
                    {
                        // j counts enemies placed so far, so emy indexes monster_dat_tbl in
                        // placing order. A skipped slot leaves j unchanged.
                        emy = j;
                        // Sets below 60 place enemies at random, while sets from 60 on use the
                        // fixed area 4 + slot.
                        if (app.scr_hensu[317] < 60)
                        {
                            if (app.btl_retry_flg == 0)
                            {
                                // A slot whose size type has no free area is skipped.
                                if (area_free_chk(app, app.monster_dat_tbl[emy][1]) == 0)
                                {
                                    continue;
                                }
                                // Size types 4 and 2 take area 4 or 6, and they also need the area
                                // three above (7 or 9) free. The loop rolls until both are free.
                                if (app.monster_dat_tbl[emy][1] == 4 || app.monster_dat_tbl[emy][1] == 2)
                                {
                                    do
                                    {
                                        k = 4 + (srnd(app) % 2) * 2;
                                    } while (area_chr_chk(app, k, 1) != 0 || area_chr_chk(app, k + 3, 1) != 0);
                                }
                                else if (app.monster_dat_tbl[emy][1] == 1)
                                {
                                    do
                                    {
                                        k = 4 + (srnd(app) % 2) * 2;
                                    } while (area_chr_chk(app, k, 1) != 0);
                                }
                                else if (j == 0)
                                {
                                    k = 4 + (srnd(app) % 2) * 2;
                                }
                                else
                                {
                                    // Other enemies after the first roll areas 4–9 and reject 5
                                    // and 8, where (k − 4) % 3 is 1, and any taken area. A roll of
                                    // 4 gives 8, which is rejected, so the loop rolls again.
                                    do
                                    {
                                        k = 4 + srnd(app) % 6;
                                    } while ((k - 4) % 3 == 1 || area_chr_chk(app, k, 1) != 0);
                                }
                            }
                            else if (app.mon_set_area_tbl[i] >= 0)
                            {
                                // A retry reuses the area saved for this slot, and skips slots
                                // with none saved.
                                k = app.mon_set_area_tbl[i];
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            k = 4 + i;
                        }
                        // An enemy in areas 4–6 that is large (size type 1 or more) or has bit
                        // 0x1000 set marks the battle as having a middle-sized enemy.
                        if (k < 7)
                        {
                            if (app.monster_dat_tbl[emy][1] >= 1 || (app.monster_dat_tbl[emy][KEY_DIR_5] & 0x1000) != 0)
                            {
                                app.middle_emy_flg = true;
                            }
                        }
                        app.big_emy_flg = app.big_emy_flg2 = false;
                        app.mon_set_area_tbl[i] = (short)k;
                        // Scale is the size value × 0.8 / 100 on every axis, so 125 gives 1.0.
                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] = app.monster_dat_tbl[emy][2] * 0.8f / 100.0f;
                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] = app.monster_dat_tbl[emy][2] * 0.8f / 100.0f;
                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] = app.monster_dat_tbl[emy][2] * 0.8f / 100.0f;
                        area_emy_idx_set(app, k, emy + shared_data.btl_ply_max, app.monster_dat_tbl[emy][1]);
                        if (app.btl_retry_flg == 0)
                        {
                            app.kp_small_emy_flg[emy] = false;
                        }
                        // Only the first slot can become a giant or tiny variant, and only in an
                        // escapable battle with at least four members. Bit SYS_KEY_BUTTON_ON in
                        // column KEY_DIR_5 rules it out.
                        if (!bigEmySet && app.btl_esc_flg && i == 0 && player_num_get(app) >= 4)
                        {
                            bigChance = 0;
                            if ((app.monster_dat_tbl[emy][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0)
                            {
                                bigChance = -1;
                            }
                            if (bigChance != -1)
                            {
                                // A new battle takes the variant when srnd % KEY_DIR_3 is 0. A
                                // retry repeats the earlier outcome through kp_big_emy_flg or
                                // kp_small_emy_flg.
                                if ((srnd(app) % KEY_DIR_3 <= bigChance && app.btl_retry_flg == 0) || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg || app.kp_small_emy_flg[emy])))
                                {
                                    bigEmySet = true;
                                    // 70 % of variants are giant, unless this enemy was tiny
                                    // before. A giant gets a red tint and is scaled up by its size
                                    // type: type 1 doubles, type 4 doubles with 2.5 in height,
                                    // type 2 grows 1.43 times, and others triple.
                                    if ((srnd(app) % 100 < 70 && !app.kp_small_emy_flg[emy]) || app.kp_big_emy_flg)
                                    {
                                        app.btl_chr_flg2[emy + shared_data.btl_ply_max] |= 0x400000;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 0] = 1.0f;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 1] = 0.1f;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 2] = 0.1f;
                                        if (app.monster_dat_tbl[emy][1] == 1)
                                        {
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] *= 2.0f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] *= 2.0f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] *= 2.0f;
                                        }
                                        else if (app.monster_dat_tbl[emy][1] == 4)
                                        {
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] *= 2.0f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] *= 2.5f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] *= 2.0f;
                                        }
                                        else if (app.monster_dat_tbl[emy][1] == 2)
                                        {
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] *= 1.43f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] *= 1.43f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] *= 1.43f;
                                        }
                                        else
                                        {
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] *= 3.0f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] *= 3.0f;
                                            app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] *= 3.0f;
                                        }
                                        // A giant fights alone. The other group slots are cleared
                                        // and num becomes 1, so it is made as a solo enemy in the
                                        // centre.
                                        for (kind = 1; kind < 6; kind++)
                                        {
                                            app.now_monster_group_tbl[kind] = -1;
                                        }
                                        num = 1;
                                        app.big_emy_flg = true;
                                        app.middle_emy_flg = false;
                                    }
                                    else
                                    {
                                        // The tiny variant gets a blue tint and half scale. It is
                                        // remembered in kp_small_emy_flg, so a retry makes it tiny
                                        // again.
                                        app.btl_chr_flg2[emy + shared_data.btl_ply_max] |= 0x1000000;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 0] = 0.4f;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 1] = 0.4f;
                                        app.btl_chr_col[emy + shared_data.btl_ply_max, 2] = 1.0f;
                                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 0] *= 0.5f;
                                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 1] *= 0.5f;
                                        app.btl_chr_scale[emy + shared_data.btl_ply_max, 2] *= 0.5f;
                                        app.kp_small_emy_flg[emy] = true;
                                    }
                                }
                            }
                        }
                        j++;
                    }
                }
                app.takara_num = 0;
                app.fast_emy_num = 0;
                for (i = 0; i < 6; i++)
                {
                    if (app.now_monster_group_tbl[i] >= 0 && app.mon_set_area_tbl[i] >= 0)
                    {
                        // The enemy index is the number of enemies made so far. The code reads
                        // btl_chr_max − 1 as the character just made.
                        emy = app.btl_chr_max - shared_data.btl_ply_max;
                        spVal = app.monster_dat_tbl[emy][3];
                        hpVal = app.monster_dat_tbl[emy][4];
                        spdVal = app.monster_dat_tbl[emy][9];
                        if (app.btl_jinkei_type == KEY_DIR_3)
                        {
                            spdVal -= spdVal / 5;
                        }
                        k = app.mon_set_area_tbl[i];
                        // A solo enemy goes to area 10. Size types 6 and 4 use KEY_DIR_5 instead,
                        // and type 2 uses KEY_DIR_12 and counts as big unless it is the tiny
                        // variant.
                        if (num <= 1)
                        {
                            k = 10;
                            if (app.monster_dat_tbl[emy][1] == 6 || app.monster_dat_tbl[emy][1] == 4)
                            {
                                k = KEY_DIR_5;
                            }
                            else if (app.monster_dat_tbl[emy][1] == 2)
                            {
                                k = KEY_DIR_12;
                                if ((app.btl_chr_flg2[emy + shared_data.btl_ply_max] & 0x1000000) == 0)
                                {
                                    app.big_emy_flg = app.big_emy_flg2 = true;
                                    app.middle_emy_flg = false;
                                }
                            }
                        }
                        // Group ids below KEY_DIR_18 store SP and HP in hundreds, and flag bit 1
                        // multiplies them by ten more.
                        if (app.now_monster_group_tbl[i] < KEY_DIR_18)
                        {
                            spVal *= 100;
                            hpVal *= 100;
                        }
                        if ((app.monster_dat_tbl[emy][KEY_DIR_5] & 1) != 0)
                        {
                            spVal *= 10;
                            hpVal *= 10;
                        }
                        hpRate = spdRate = spRate = defRate = atkRate = 100;
                        kind = app.monster_dat_tbl[emy][1];
                        rateTbl1 = new int[] { 100, 80, 150, 200 };
                        rateTbl2 = new int[] { 100, 80, 135, 150 };
                        rateTbl3 = new int[] { 100, 80, KEY_ALL_WORK_IDX, 150 };
                        // Rates start from the difficulty in scr_flg[140]: HP and SP use rateTbl1,
                        // defence and attack use rateTbl2, and speed uses rateTbl3. Difficulty 0
                        // keeps every rate at 100.
                        hpRate = hpRate * rateTbl1[app.scr_flg[140]] / 100;
                        spdRate = spdRate * rateTbl3[app.scr_flg[140]] / 100;
                        spRate = spRate * rateTbl1[app.scr_flg[140]] / 100;
                        defRate = defRate * rateTbl2[app.scr_flg[140]] / 100;
                        atkRate = atkRate * rateTbl2[app.scr_flg[140]] / 100;
                        atkRate = atkRate * 100 / 100;
                        defRate = defRate * 100 / 100;
                        // The variants replace these rates. A giant gets HP 150, speed 75, SP 400,
                        // defence 135 and attack 200, with kind 6, dropping the difficulty rates.
                        // A tiny one keeps them but takes defence 75 and speed 150.
                        if ((app.btl_chr_flg2[emy + shared_data.btl_ply_max] & 0x1400000) != 0)
                        {
                            if ((app.btl_chr_flg2[emy + shared_data.btl_ply_max] & 0x400000) != 0)
                            {
                                hpRate = 150;
                                spdRate = 75;
                                spRate = 400;
                                defRate = 135;
                                atkRate = 200;
                                kind = 6;
                            }
                            else
                            {
                                defRate = 75;
                                spdRate = 150;
                            }
                        }
                        // A defence of −1 keeps rate 100, so it stays −1.
                        if (app.monster_dat_tbl[emy][6] == -1)
                        {
                            defRate = 100;
                        }
                        // With scr_flg[KEY_DIR_17] set, set 61 is made with very large rates.
                        if (app.scr_flg[KEY_DIR_17] != 0 && app.scr_hensu[317] == 61)
                        {
                            hpRate = 1000000;
                            spdRate = 1000000;
                            spRate = 2000000;
                            defRate = 10000;
                            atkRate = 100000;
                        }
                        // For example, HP 50 in a group below KEY_DIR_18 is stored as 5000, and
                        // difficulty 1 makes it 5000 × 80 / 100 = 4000 for both current and
                        // maximum. The defence base passed is 0, and the two values after defence
                        // are scaled by the HP rate.
                        btl_chr_make(app, 1, spVal * spRate / 100, spVal * spRate / 100, hpVal * hpRate / 100, hpVal * hpRate / 100,
                                     app.monster_dat_tbl[emy][5] * atkRate / 100, app.monster_dat_tbl[emy][5] * atkRate / 100,
                                     app.monster_dat_tbl[emy][6] * defRate / 100, 0,
                                     app.monster_dat_tbl[emy][7] * hpRate / 100, app.monster_dat_tbl[emy][8] * hpRate / 100,
                                     spdVal * spdRate / 100, app.monster_dat_tbl[emy][0], 0, 0, kind, k, 0);
                        area_emy_idx_set(app, k, app.btl_chr_max - 1, app.monster_dat_tbl[emy][1]);
                        app.btl_emy_no[emy] = app.now_monster_group_tbl[i];
                        // A nonzero column KEY_DIR_4 gives the enemy skill table at its value
                        // minus one.
                        kind = app.monster_dat_tbl[emy][KEY_DIR_4] - 1;
                        if (app.monster_dat_tbl[emy][KEY_DIR_4] != 0)
                        {
                            monster_skill_tbl_set(app, emy, kind, 5);
                        }
                        // Treasure chests (bit SYS_KEY_BUTTON_ON) are drawn one third as wide, and
                        // the narrowed width is written into all_ptn at pattern × 4 + 2. Enemy
                        // numbers below 144 get an item. Others load a model that is placed,
                        // turned and given animation layers, with each object access guarded
                        // against null.
                        if ((app.monster_dat_tbl[emy][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0)
                        {
                            app.btl_chr_width[app.btl_chr_max - 1] = (short)(app.btl_chr_width[app.btl_chr_max - 1] / 3);
                            app.all_ptn[app.btl_chr_ptn[app.btl_chr_max - 1] * 4 + 2] = app.btl_chr_width[app.btl_chr_max - 1];
                            if (app.btl_emy_no[emy] < 144)
                            {
                                get_kibako_item_set(app, emy);
                            }
                            else
                            {
                                if (app.btl_retry_flg == 0)
                                {
                                    btl_mon_fbx_road(app, KEY_DIR_6, app.btl_chr_col_no[app.btl_chr_max - 1], 5, -2);
                                }
                                M_postTranslate2(KEY_DIR_1,
                                                 emy_pos_get(app, app.btl_chr_max - 1, shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 0),
                                                 emy_pos_get(app, app.btl_chr_max - 1, shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 1),
                                                 emy_pos_get(app, app.btl_chr_max - 1, shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 2));
                                M_postRotate2(KEY_DIR_1,
                                              btl_mon_pos_dat[shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 3],
                                              btl_mon_pos_dat[shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 4],
                                              btl_mon_pos_dat[shared_data.btl_chr_area[app.btl_chr_max - 1] - 4, 5]);
                                g3d_col_set(KEY_DIR_1, new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f));
                                if (GSYS.cobj_data_obj[KEY_DIR_1] != null)
                                {
                                    GSYS.cobj_data_obj[KEY_DIR_1].animation.playAutomatically = false;
                                    GSYS.cobj_data_obj[KEY_DIR_1].animation.Stop(anime_name_tbl[0]);
                                    for (j = 0; j < 7; j++)
                                    {
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation[emy_anime_name_tbl[j]].layer = emy_anime_layer_tbl[j];
                                    }
                                    GSYS.cobj_data_obj[KEY_DIR_1].animation["act00"].layer = 3;
                                    GSYS.cobj_data_obj[KEY_DIR_1].animation.Play(emy_anime_name_tbl[1]);
                                    GSYS.cobj_data_obj[KEY_DIR_1].animation.Stop(emy_anime_name_tbl[7]);
                                }
                                btl_emy_animation_req(app.btl_chr_max - 1 - shared_data.btl_ply_max, 8, 0.0f, 0);
                                if (GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - shared_data.btl_ply_max] != null)
                                {
                                    GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - shared_data.btl_ply_max].animation["act00"].layer = 4;
                                    GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - shared_data.btl_ply_max].animation["act01"].layer = 3;
                                }
                            }
                            // The chest's speed moves into takara_spd and its own speed becomes 0.
                            app.takara_spd = app.btl_chr_agl[app.btl_chr_max - 1];
                            app.btl_chr_agl[app.btl_chr_max - 1] = 0;
                            app.takara_num++;
                        }
                        app.btl_mst_thk[emy] = app.monster_dat_tbl[emy][KEY_DIR_3];
                        kind = 0;
                        while (true)
                        {
                            // Pairs in the chosen row are tried in order until srnd % 100 falls
                            // below the chance. For think type 1, a roll of 37 picks way 1 and a
                            // roll of 72 falls to the next pair, whose chance of 100 picks way 0.
                            // Each row ends at 100, so the loop stops at the last pair at most.
                            chance = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][kind];
                            if (srnd(app) % 100 < chance)
                            {
                                break;
                            }
                            kind += 2;
                        }
                        app.btl_mst_tag_thk[emy] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][kind + 1];
                        app.btl_mst_zoku[emy] = (sbyte)app.monster_dat_tbl[emy][10];
                        jskill_chk(app, emy + shared_data.btl_ply_max);
                        // Code 5 of the scr_flg[137] condition gives every enemy the same state at
                        // strength 200.
                        if (app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 5)
                        {
                            kyoutuu_stat_set(app, app.btl_chr_max - 1, 14, 0, 200, 0, 0);
                        }
                        app.btl_mst_max++;
                        app.fast_emy_num++;
                    }
                }
                btl_chr_pos_set(app);
                btl_cam_alpha_tra_reset(app, 0);
                // Two rolls are discarded before i takes the initiative roll, 0–99.
                srnd(app);
                srnd(app);
                i = srnd(app) % 100;
                // An escapable new battle has j = 10, so a roll below 10 is a first strike and 10
                // or 11 is an ambush. Formation KEY_DIR_4 can make j = i + 1, which forces a first
                // strike on KEY_DIR_13 in 100 rolls. Other battles use j = −200, so no roll in
                // 0–99 matches either case.
                if (app.btl_esc_flg && app.btl_retry_flg == 0)
                {
                    j = 10;
                    if (app.btl_jinkei_type == KEY_DIR_4 && srnd(app) % 100 < KEY_DIR_13)
                    {
                        j = i + 1;
                    }
                }
                else
                {
                    j = -200;
                }
                // Condition code 8 sets i = j + 1, which misses the first strike and lands in the
                // ambush range, unless the enemy is a giant.
                if (app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 8)
                {
                    i = j + 1;
                }
                if (i < j)
                {
                    btl_que_tbl_set(app, 1);
                    if (japan)
                    {
                        btl_msg_log_set(app, string.Empty, "先制攻撃！", KEY_DIR_8);
                    }
                    else
                    {
                        btl_msg_log_set(app, string.Empty, "先发制人！             ", KEY_DIR_8);
                    }
                    app.sensei_flg = true;
                }
                else if (i < j + 2 && !app.big_emy_flg)
                {
                    btl_que_tbl_set(app, 2);
                    if (japan)
                    {
                        btl_msg_log_set(app, string.Empty, "不意をつかれた！", KEY_DIR_8);
                    }
                    else
                    {
                        btl_msg_log_set(app, string.Empty, "大意了！             ", KEY_DIR_8);
                    }
                    app.fuiuchi_flg = true;
                }
                else
                {
                    btl_que_tbl_set(app, 0);
                }
                act_tbl_copy(app);
                // With sys_save[KEY_DIR_9] at 0, members walk in from KEY_ALL_WORK_IDX + (2 −
                // position) × KEY_DIR_8. A member in position 2 starts KEY_ALL_WORK_IDX out, and
                // each place nearer 0 adds KEY_DIR_8.
                if (shared_data.sys_save[KEY_DIR_9] == 0)
                {
                    for (i = 0; i < shared_data.btl_ply_max; i++)
                    {
                        shared_data.btl_chr_move_x[i] = (short)(KEY_ALL_WORK_IDX + (2 - shared_data.btl_chr_pos[i]) * KEY_DIR_8);
                        chr_move_req(app, i, 0, 0, i + 1, 4, 0, 0);
                    }
                }
                app.result_start_flg = false;
                app.btl_pha = 0;
                app.sync_time = 80;
                app.command_ini_wait_time = 3;
                GSYS.res_unload_req_flg = 1;
                shared_data.gamPha = 77;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                break;

            case 77:
                shared_data.gamPha = KEY_DIR_22;
                app.btl_start_mov_wait = 0;
                if (app.btl_retry_flg == 0)
                {
                    btl_voi_data_set(app, app.scr_hensu[317]);
                }
                app.btl_in_voi_req_flg = false;
                // An ambush marks the intro voice as already played, so it is never requested.
                if (app.fuiuchi_flg)
                {
                    app.btl_in_voi_req_flg = true;
                }
                // The boss camera is used for a single enemy that is not a type-2 giant and whose
                // number is at most KEY_DIR_5.
                if (!app.big_emy_flg2 && app.fast_emy_num == 1 && app.btl_emy_no[0] <= KEY_DIR_5)
                {
                    app.boss_cam_flg = true;
                }
                app.btl_gcam_type = -1;
                app._up = new UnityEngine.Vector3(0.0f, 1.0f, 0.0f);
                // Each camera set is two calls, a start shot and a target reached over the given
                // frames. The order of checks is ambush, then boss, then normal or middle-sized,
                // then giant.
                if (app.fuiuchi_flg)
                {
                    set_3d_camera(app, KEY_DIR_6, 0, 0, 0);
                    set_3d_camera(app, KEY_DIR_5, 1, KEY_DIR_28, 1);
                }
                else if (app.boss_cam_flg)
                {
                    set_3d_camera(app, KEY_DIR_13, 0, 0, 0);
                    set_3d_camera(app, KEY_DIR_14, 1, KEY_DIR_28, 1);
                }
                else if (!app.big_emy_flg)
                {
                    if (!app.middle_emy_flg)
                    {
                        set_3d_camera(app, 5, 0, 0, 0);
                        set_3d_camera(app, 4, 1, 70, 5);
                    }
                    else
                    {
                        set_3d_camera(app, KEY_DIR_12, 0, 0, 0);
                        set_3d_camera(app, KEY_DIR_11, 1, 70, 5);
                    }
                    set_3d_camera(app, 0, 1, KEY_DIR_13, 75);
                }
                else
                {
                    set_3d_camera(app, KEY_DIR_1, 0, 0, 0);
                    set_3d_camera(app, KEY_DIR_0, 1, KEY_DIR_28, 5);
                }
                app.btl_start_mov = true;
                app.gcam_angle = 6.0f;
                app.gcam_angle_add = -0.01f;
                app.chr_move_flg = false;
                app.kp_ye_cam = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);
                GSYS.game_btl_flg = true;
                player_move_flg = 0;
                GSYS.btl_release_tex_flg2 = false;
                btl_chr_icade_reset(app);
                // Members with a state in bits 0x3f00 or below a fifth of their HP start in their
                // weak animation. For example, with 503 maximum HP the limit is 100, so 99 HP
                // counts.
                for (i = 0; i < shared_data.btl_ply_max; i++)
                {
                    if ((app.btl_chr_stat[i] & 0x3f00) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
                    {
                        btl_animation_req(app.scr_hensu[269 + i], KEY_DIR_1, 0.0f, 2);
                        obj_ani_end_set(app, 1, app.scr_hensu[269 + i], 0);
                    }
                }
                // On a new battle, eight effect objects are created by tag, found again by name
                // and switched off.
                if (app.btl_retry_flg == 0)
                {
                    for (i = 0; i < 8; i++)
                    {
                        tagName = string.Format("efe_tag{0}", i);
                        efe_particle_set(177, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 1.0f, new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), tagName);
                        app.btl_efe_obj_id_tag[i] = UnityEngine.GameObject.Find(tagName);
                        app.btl_efe_obj_id_tag[i].active = false;
                    }
                }
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                draw_ptn_sub2(app, 98, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, (app.sysTim % 8) * KEY_DIR_SC_DN, 0);
                GSYS.res_unload_req_flg = 1;
                app.bk_bgm2 = shared_data.bgm_no;
                // Sets 90 and 92 use music 3, a set listed in btl_bgm_bos_tbl uses music 2, and
                // every other set uses music 1. The search leaves i equal to the length when the
                // set is not listed.
                if (app.scr_hensu[317] == 90 || app.scr_hensu[317] == 92)
                {
                    bgm_req(app, 3);
                    app.keep_bgm_no = 3;
                }
                else
                {
                    j = btl_bgm_bos_tbl.Length;
                    for (i = 0; i < j; i++)
                    {
                        if (btl_bgm_bos_tbl[i] == app.scr_hensu[317])
                        {
                            break;
                        }
                    }
                    if (i < j)
                    {
                        bgm_req(app, 2);
                        app.keep_bgm_no = 2;
                    }
                    else
                    {
                        bgm_req(app, 1);
                        app.keep_bgm_no = 1;
                    }
                }
                break;

            case 34:
                snd_on_off_chk(app);
                // The battle logic pauses while bit KEY_DIR_0 of btl_moji_flg is set, except in a
                // retry. One random number is drawn each frame before btl_main.
                app.cptDrw |= 2;
                if ((app.btl_moji_flg & KEY_DIR_0) == 0 || app.btl_retry_flg != 0)
                {
                    srnd(app);
                    btl_main(app);
                }
                // A load during this frame skips all drawing for it.
                if (app.game_load_flg != 0)
                {
                    app.game_load_flg = 0;
                }
                else
                {
                    if (shared_data.gamPha != KEY_DIR_ASTER)
                    {
                        // Bit SYS_KEY_BUTTON_OFF in other_flg paints one white frame when no
                        // attack wait is running. Clearing bit 0x200 ends it after that frame.
                        if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0)
                        {
                            __setColor(app, 0xffffff);
                            _fillRect(-screen_ofx, 0, screen_width, 640);
                            app.other_flg &= ~0x200;
                        }
                        else
                        {
                            draw3d_start(0, 0, 960, 640);
                            draw3d_camera2(app._cam, app._rot, app._up, app.field_of_view);
                            gcam_rotate_ctrl(app);
                            app.kp_cam = draw3d_camera_pos_get();
                            app.kp_qua = draw3d_camera_rot_get();
                            app.chr_move_flg = false;
                            g3d_req(GSYS.cobj_data_obj[KEY_DIR_15]);
                            M_animate2(KEY_DIR_15);
                            cobj_ani_tim[KEY_DIR_15]++;
                        }
                        app.chr_move_flg = false;
                        btl_chr_alpha_req_chk(app);
                        btl_chr_trans_req_chk(app);
                        btl_chr_rotate_req_chk(app);
                        btl_chr_scale_req_chk(app);
                        obj_ani_end_set_chk(app);
                        btl_obj_animation_chk(app);
                        btl_char_disp(app);
                        efe_control();
                        dam_draw(app);
                        // The shown combo count catches up with its target by at most two per
                        // frame.
                        if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
                        {
                            app.skl_combo_draw_num++;
                            if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
                            {
                                app.skl_combo_draw_num++;
                            }
                        }
                        if (app.btl_jump != 1)
                        {
                            btl_cock_draw(app);
                        }
                    }
                    // During btl_pha KEY_DIR_16 the battle text is drawn before the cockpit.
                    // Otherwise it is drawn after, and not during a retry.
                    if (app.btl_pha == KEY_DIR_16)
                    {
                        btl_moji_disp(app);
                    }
                    cock_disp(app);
                    cock_waku_draw(app, 1);
                    obj_ani_end_chk(app);
                    if (app.btl_pha != KEY_DIR_16 && app.btl_retry_flg == 0)
                    {
                        btl_moji_disp(app);
                    }
                    if (shared_data.gamPha != KEY_DIR_ASTER)
                    {
                        rnd_mov_chk(app);
                        btl_chr_ptn_chg_chk(app);
                        chr_move_set(app);
                        snd_req_chk(app);
                        dam_sound_set(app);
                        snd_req_sound_set(app);
                        keep_act_tbl_chk(app, 1);
                    }
                    else
                    {
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        btl_eve_work_init(app);
                    }
                    // During a skill effect, light falls as 1 − (10 − t) × 0.07 while t counts
                    // down: t = 10 gives 1.0, t = 5 gives 0.65 and t = 0 gives 0.3. Afterwards it
                    // rises as 0.3 + (10 − t) × 0.07 while t counts down again, and full light
                    // returns when t reaches 0.
                    if (app.skl_effect_on)
                    {
                        lightVal = 1.0f - (10 - app.ambient_light_chg_tim) * 0.07f;
                        UnityEngine.RenderSettings.ambientLight = new UnityEngine.Color(lightVal, lightVal, lightVal, 1.0f);
                        if (app.ambient_light_chg_tim != 0)
                        {
                            app.ambient_light_chg_tim--;
                        }
                    }
                    else if (app.ambient_light_chg_tim != 0)
                    {
                        lightVal = 0.3f + (10 - app.ambient_light_chg_tim) * 0.07f;
                        UnityEngine.RenderSettings.ambientLight = new UnityEngine.Color(lightVal, lightVal, lightVal, 1.0f);
                        app.ambient_light_chg_tim--;
                    }
                    else
                    {
                        UnityEngine.RenderSettings.ambientLight = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                    game_end_chk(app);
                    app.btl_pause_flg = 0;
                    // The intro voice is requested once per battle, on the first battle frame that
                    // reaches here.
                    if (!app.btl_in_voi_req_flg)
                    {
                        voice_req(app.btl_in_voi_idx);
                        app.btl_in_voi_req_flg = true;
                    }
                }
                break;

            case 55:
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                // A pending jump label moves the script position before the event message runs,
                // and is then cleared.
                if (app.btl_eve_jmp_label != -1)
                {
                    app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.btl_eve_jmp_label);
                    app.btl_eve_jmp_label = -1;
                }
                app.scr_hensu[276] = 1;
                app.scr_msg_disp_up_flg = 0;
                // The event's message is turned by touch as the field's: its window switch (key 10) is laid out.
                shared_data.key_spr_not_draw = 0;
                shared_data.gamPha = KEY_DIR_MAX;
                goto case 56;

            case 56:
                done = 0;
                snd_on_off_chk(app);
                scr_go(app, 0);
                btl_eve_ctrl(app);
                i3d_flush(app);
                btl_char_disp(app);
                efe_control();
                btl_cock_draw(app);
                if ((app.cptDrw & 8) == 0 || app.scr_msg_disp_up_flg != 0)
                {
                    app.cptDrw |= 2;
                }
                cock_disp(app);
                if (app.scr_hensu[276] == 2 && app.scr_hensu[277] == 7 && app.scr_msg_cnt_max > 0)
                {
                    // \G(G=7) right after its text: the page shows whole and waits to be turned, as a \K page does.
                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                    shared_data.sys_window_flg |= 1;
                    // A press in joyCnt bits 0x04C0 turns the page, and five wait frames follow.
                    if ((app.joyCnt & 0x04C0) != 0)
                    {
                        next_msg_set(app, 1);
                        app.scr_msg_wait = 5;
                    }
                }
                else if (msg_game_ctrl(app) == 0)
                {
                    done = 1;
                }
                // When msg_game_ctrl returns 0 the event is over. A member marked to die gets 0
                // HP, and the soft keys saved before the event are restored if any were kept.
                if (done != 0)
                {
                    if (app.btl_dth_chr >= 0)
                    {
                        app.btl_chr_hp[app.btl_dth_chr] = 0;
                        app.btl_chr_hp_write[app.btl_dth_chr] = 0;
                        app.btl_dth_chr = -1;
                    }
                    btl_eve_reset(app);
                    shared_data.key_spr_not_draw = 1;
                    shared_data.gamPha = KEY_DIR_22;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 6;
                    if (app.bk_sftKeyChg != -1)
                    {
                        app.sftKeyChg = app.bk_sftKeyChg;
                        app.bk_sftKeyChg = -1;
                    }
                    if (app.bk_sftKeyChg2 != -1)
                    {
                        app.sftKeyChg2 = app.bk_sftKeyChg2;
                        app.bk_sftKeyChg2 = -1;
                    }
                }
                break;

            case 13:
                player_move_flg = 0;
                shared_data.sys_window_flg |= KEY_DIR_4;
                snd_on_off_chk(app);
                app.sync_time = KEY_DIR_ALL;
                run_scr(app);
                if (app.game_load_flg != 0)
                {
                    app.game_load_flg = 0;
                }
                else
                {
                    // Frame pacing: an open menu or cptDrw bits 0x1408 give sync_time 90, a script
                    // lock or message wait gives 60, and otherwise it stays KEY_DIR_ALL.
                    if (shared_data.mnuFlg != 0 || (app.cptDrw & 0x1408) != 0)
                    {
                        app.sync_time = 90;
                    }
                    else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
                    {
                        app.sync_time = 60;
                    }
                    paint_scr(app);
                    game_end_chk(app);
                    // cock_half_wait counts idle frames up to KEY_DIR_28 while there is no
                    // movement, direction or iCade move key. Any direction resets it.
                    if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
                    {
                        if (app.cock_half_wait < KEY_DIR_28)
                        {
                            app.cock_half_wait++;
                        }
                    }
                    else if (shared_data.key_deg != -1 || icade_move_key_on())
                    {
                        app.cock_half_wait = 0;
                    }
                }
                break;

            case 47:
                shared_data.gamPha = KEY_DIR_25;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                GSYS.game_btl_flg = false;
                break;

            case 37:
                app.sync_time = KEY_DIR_ALL;
                snd_stop(app, 1);
                app.result_start_flg = false;
                app.snow_btl_map_flg = false;
                // A normal battle (scr_hensu[276] 0) gives the field soft keys and map music back.
                // An event battle sets scr_hensu[276] to 1 and stops the music.
                if (app.scr_hensu[276] == 0)
                {
                    app.sftKeyChg = 2;
                    app.sftKeyChg2 = 0;
                    if (app.scr_flg[138] != 0)
                    {
                        app.sftKeyChg2 = 5;
                    }
                    map_bgm_req_set(app);
                    shared_data.joy_wait = 6;
                }
                else
                {
                    app.scr_hensu[276] = 1;
                    bgm_stop(app);
                }
                // Destroys each enemy's effect object, indexed from the first enemy slot.
                i = shared_data.btl_ply_max;
                while (i < app.btl_chr_max)
                {
                    if (app.btl_efe_obj_id_emy[i - shared_data.btl_ply_max] != null)
                    {
                        UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - shared_data.btl_ply_max]);
                        app.btl_efe_obj_id_emy[i - shared_data.btl_ply_max] = null;
                    }
                    i++;
                }
                i = 0;
                while (i < shared_data.btl_ply_max)
                {
                    // For accessory 274 holders, battle HP is kept at least 1. Battle SP is stored
                    // into the SP slot (394) and battle HP into the HP slot (410), each capped at
                    // the sum of its three maximum parts.
                    if (ace_soubi_chk(app, i, 274) != 0)
                    {
                        if (app.btl_chr_hp[i] <= 0)
                        {
                            app.btl_chr_hp[i] = 1;
                        }
                        app.scr_hensu[394 + app.scr_hensu[269 + i]] = (short)app.btl_chr_sp[i];
                        app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)app.btl_chr_hp[i];
                        if (app.scr_hensu[394 + app.scr_hensu[269 + i]] > app.scr_hensu[402 + app.scr_hensu[269 + i]] + app.scr_hensu[546 + app.scr_hensu[269 + i]] + app.scr_hensu[722 + app.scr_hensu[269 + i]])
                        {
                            app.scr_hensu[394 + app.scr_hensu[269 + i]] = (short)(app.scr_hensu[402 + app.scr_hensu[269 + i]] + app.scr_hensu[546 + app.scr_hensu[269 + i]] + app.scr_hensu[722 + app.scr_hensu[269 + i]]);
                        }
                        if (app.scr_hensu[410 + app.scr_hensu[269 + i]] > app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]])
                        {
                            app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)(app.scr_hensu[418 + app.scr_hensu[269 + i]] + app.scr_hensu[554 + app.scr_hensu[269 + i]] + app.scr_hensu[730 + app.scr_hensu[269 + i]]);
                        }
                    }
                    // Every member's SP slot is kept at least 1, and the formation order saved in
                    // keep_chr_narabi is restored into scr_hensu[269 + i].
                    if (app.scr_hensu[394 + app.scr_hensu[269 + i]] <= 0)
                    {
                        app.scr_hensu[394 + app.scr_hensu[269 + i]] = 1;
                    }
                    app.scr_hensu[269 + i] = app.keep_chr_narabi[i];
                    i++;
                }
                GSYS.res_unload_req_flg = 1;
                btl_chr_img_init(app);
                btl_voi_all_release();
                menu_bup_img_delete(app);
                shared_data.gamPha = 71;
                // Phase 71 waits five frames before loading the map characters.
                app.genCnt = 5;
                break;

            case 71:
                if (app.genCnt > 0)
                {
                    app.genCnt--;
                }
                else
                {
                    map_chr_img_set(app, app.scr_hensu[299]);
                    // Fonts are reloaded once after a battle that freed them. Map 0 uses
                    // KEY_DIR_20 and other maps use USER_KEY_BUTTON_MAX.
                    if (app.map_op_del_flg)
                    {
                        if (app.scr_hensu[299] == 0)
                        {
                            char_font_set(app, KEY_DIR_20);
                        }
                        else
                        {
                            char_font_set(app, USER_KEY_BUTTON_MAX);
                        }
                        app.map_op_del_flg = false;
                    }
                    if (app.scr_hensu[261] == 2)
                    {
                        app.scr_hensu[261] = 0;
                    }
                    shared_data.mnuFlg = 0;
                    app.selMnu = 0;
                    app.map_rewrite_flg = 1;
                    shared_data.gamPha = KEY_DIR_1;
                    app.bk_gamPha = KEY_DIR_1;
                    shared_data.sys_window_flg &= ~0x20;
                    shared_data.key_spr_not_draw = 0;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    // Restores the field zoom saved by phase 32.
                    if (app.bk_layer_zoom != 0.0f)
                    {
                        layer_zoom[1] = app.bk_layer_zoom;
                        app.bk_layer_zoom = 0.0f;
                    }
                    key_buf_clear();
                    // The AGP held in btl_shouhi_agp_num is added into slot 0 of kakin_hensu and
                    // saved, then cleared. The game-over screen counts it in the shown amount
                    // until that happens.
                    if (app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        app.btl_shouhi_agp_num = 0;
                    }
                }
                break;

            case 38:
                shared_data.gamPha = KEY_DIR_27;
                // Game over. Resets the question state and falls into phase 39.
                app.genCnt = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.q_active = 0;
                app.q_active2 = 0;
                goto case 39;

            case 39:
                shared_data.sys_window_flg = KEY_DIR_4;
                snd_on_off_chk(app);
                app.genCnt++;
                // The question becomes active after five frames, with the continue prompt cursor
                // on 1, the lower choice.
                if (app.q_active == 0 && app.genCnt > 5)
                {
                    app.q_active = 1;
                    app.selAsk = 0;
                    app.q_selAsk = 1;
                }
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);

                window_draw3(app, 80, 160, 800, 320, 8);
                __setColor(app, 0xffffff);
                setFont(0, KEY_DIR_24);
                if (app.q_active2 == 0)
                {
                    // The "Game Over" title is hidden while the continue prompt is open.
                    _drawStringWidthCenter("Game Over", 480, 188 + app.fonty);
                }
                if (japan)
                {
                    _drawStringWidthCenter("現在の所持AGP：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                }
                else
                {
                    _drawStringWidthCenter("当前 AGP：     " + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                }
                setFont(0, KEY_DIR_12);
                // q_select runs while no prompt is open, and also while an effect plays.
                if (app.q_active == 1)
                {
                    if (app.q_active2 == 0 || app.efe_draw_flg != 0)
                    {
                        q_select(app);
                    }
                    if (app.q_active2 != 0)
                    {
                        qDecide = 0;
                        boxWRaw = 0xffff * 2;
                        boxHRaw = 27524;
                        // Box size: (value × 100 + 58982) / 0xffff, so the width is (131070 × 100
                        // + 58982) / 65535 = 200 and the height is (27524 × 100 + 58982) / 65535 =
                        // 42. The width is drawn one less, 199.
                        boxW = (boxWRaw * 100 + 58982) / 0xffff;
                        boxH = (boxHRaw * 100 + 58982) / 0xffff;
                        setFont(0, KEY_DIR_18);
                        if (japan)
                        {
                            _drawStringWidthCenter("100AGPを消費し、途中から戦闘を再開します。", 480, 188 + app.fonty);
                            _drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
                        }
                        else
                        {
                            _drawStringWidthCenter("可以支付 100 AGP 来继续当前的战斗。                        ", 480, 188 + app.fonty);
                            _drawStringWidthCenter("确定支付吗？       ", 480, 250 + app.fonty);
                        }

                        for (i = 0; i < 2; i++)
                        {
                            j = KEY_DIR_18;
                            kind = 1;
                            __setColor(app, 0xffffff);
                            if (i == app.q_selAsk)
                            {
                                j = icade_col_par_get();
                                __setColor(app, 0xffff00);
                                setHutiColor(app, 0);
                                kind |= 4;
                            }
                            // sys_key_req_hosei_flg is off only while the two touch areas are
                            // registered, and set back after each one.
                            shared_data.sys_key_req_hosei_flg = 0;
                            draw_ptn_sub2(app, 182, 82, 312 + i * 62 - 4, boxW - 1, boxH, 0, 100, j, 0, 0, 0, 0, 0, 0);
                            sys_key_req(KEY_DIR_0 + i, 80, 312 + i * 62 - 6, 800, KEY_DIR_MENU, 1, 2);
                            shared_data.sys_key_req_hosei_flg = 1;
                            if (japan)
                            {
                                drawString_sub(app, ask_str[i], 480, 312 + i * 62, kind);
                            }
                            else
                            {
                                drawString_sub(app, e_ask_str[i], 480, 312 + i * 62, kind);
                            }
                        }

                        setFont(0, KEY_DIR_12);

                        // Touching the highlighted choice decides, and touching the other only
                        // moves (qDecide 2), so nothing is decided on that frame.
                        if ((app.joyCnt & 0x4c9) == 0 && (shared_data.joyTrg & 0x3000) != 0)
                        {
                            i = app.q_selAsk;
                            app.q_selAsk = (sbyte)get_sc_key_idx(shared_data.joyTrg & 0x3000);
                            if (i == app.q_selAsk)
                            {
                                qDecide = 1;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                qDecide = 2;
                            }
                        }

                        if (qDecide != 2)
                        {
                            if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || qDecide != 0)
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                // Choice 0 starts the closing effect that continues the battle.
                                // Choice 1 closes the prompt.
                                if (app.q_selAsk == 0)
                                {
                                    efe_set(app, 14, 5, 0, 0, 0);
                                }
                                else
                                {
                                    app.q_active2 = 0;
                                }
                            }
                            else if ((app.joyCnt & (1 + 8)) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_3, 1);
                                app.q_selAsk = (sbyte)((app.q_selAsk + 1) & 1);
                            }
                        }
                    }
                }
                cock_waku_draw(app, 1);
                if (app.efe_draw_flg != 0)
                {
                    disp_efe_ctrl(app);

                    // Bit 0x80 marks the effect as done and leaves a black screen. Without an
                    // effect, leaving this phase blacks the screen and clears scr_flg[59].
                    if ((app.efe_draw_flg & 0x80) != 0)
                    {
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                    }
                    else
                    {
                        efe_draw(app);
                    }
                }
                else if (shared_data.gamPha != KEY_DIR_27)
                {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    app.scr_flg[59] = 0;
                }
                break;

            case 40:
                // World map entry. The left soft key is blank either way, and the party count is
                // refreshed before world_map_show_init.
                shared_data.gamPha = KEY_DIR_29;
                app.sftKeyChg2 = 0;
                app.sftKeyChg = 3;
                app.map_name_pha = 0;
                if (all_warp_use_chk(app) == 0)
                {
                    app.sftKeyChg2 = 0;
                }
                app.player_max = (sbyte)player_num_get(app);
                app.selCurPos = app.show_chr = 0;
                world_map_show_init(app);
                shared_data.key_spr_not_draw = 1;
                app.selEqu = 0;
                app.genCnt = 0;
                app.selOpt = 0;
                app.selMnu = 0;
                break;

            case 41:
                app.sync_time = 90;
                snd_on_off_chk(app);
                world_map_show(app);
                cock_waku_draw(app, 0);
                if (app.efe_draw_flg == 0)
                {
                    // Soft key 1 starts the closing effect, with efe_end_next_pha set to return to
                    // bk_gamPha.
                    if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                        efe_set(app, 14, 5, 0, 0, 0);
                        app.efe_end_next_pha = (short)app.bk_gamPha;
                        app.sync_time = KEY_DIR_ALL;
                    }
                }
                else
                {
                    disp_efe_ctrl(app);
                    // A negative efe_end_next_pha after disp_efe_ctrl resets the world map state
                    // and the soft keys. The end of this method turns −1 back into 0, so it holds
                    // for one frame.
                    if (app.efe_end_next_pha < 0)
                    {
                        image_delete(app, 1);
                        shared_data.key_spr_not_draw = 0;
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 5;
                        app.selEqu = 0;
                        app.genCnt = 0;
                        app.selOpt = 0;
                        app.selMnu = 0;
                        app.selSys = 0;
                        app.selGrp = 0;
                    }
                    if ((app.efe_draw_flg & 0x80) != 0)
                    {
                        // An effect with bit 0x80 set and low bits KEY_DIR_1 is cleared.
                        if ((app.efe_draw_flg & 0x7f) == KEY_DIR_1)
                        {
                            app.efe_draw_flg = 0;
                        }
                    }
                    else
                    {
                        efe_draw(app);
                    }
                }
                break;

            case 58:
                icade_config_init(app);
                shared_data.gamPha = 59;
                goto case 59;

            case 59:
                // draw_pos_bai_flg is cleared around the iCade configuration screen and then
                // restored.
                bkDrawPosBai = draw_pos_bai_flg;
                draw_pos_bai_flg = 0;
                icade_config_ctrl(app);
                draw_pos_bai_flg = bkDrawPosBai;
                break;

            case 14:
                menu_help_init(app);
                goto case 18;

            case 18:
                draw_title(app);
                menu_help_ctrl(app);
                if (shared_data.gamPha == KEY_DIR_6)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        menu_help_draw(app);
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 17:
                menu_option_init(app);
                goto case 19;

            case 19:
                draw_title(app);
                // sub_menu_flg picks the settings page over the options page, both for control and
                // for drawing.
                if (app.sub_menu_flg == 0)
                {
                    menu_option_ctrl(app);
                }
                else
                {
                    menu_setting_ctrl(app);
                }
                if (shared_data.gamPha == KEY_DIR_7)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        if (app.sub_menu_flg == 0)
                        {
                            menu_option_draw(app);
                        }
                        else
                        {
                            menu_setting_draw(app);
                        }
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 50:
                // Credits entry. Soft labels are set, the credit counters are cleared with the
                // timer at −6, and the music stops.
                shared_data.gamPha = KEY_DIR_SC_UP;
                app.sftKeyChg = KEY_DIR_6;
                app.sftKeyChg2 = 0;
                app.credit_timer = -6;
                app.credit_img_idx = 0;
                app.credit_img_idx2 = 0;
                app.credit_idx = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                bgm_stop(app);
                break;
        }

        if (back_draw_cnt > 0)
        {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
        }
        // −1 lasts one frame and is reset to 0 here.
        if (app.efe_end_next_pha == -1)
        {
            app.efe_end_next_pha = 0;
        }
        // When soft_all_chg_chk is nonzero, both soft keys are blanked with entry 0.
        if (soft_all_chg_chk(app) != 0)
        {
            if (japan)
            {
                _setSoftLabel(app, 1, sftKeyTbl[0]);
                _setSoftLabel(app, 0, sftKeyTbl[0]);
            }
            else
            {
                _setSoftLabel(app, 1, e_sftKeyTbl[0]);
                _setSoftLabel(app, 0, e_sftKeyTbl[0]);
            }
        }
        // sftKeyChg −1 means no request. Otherwise the label is rewritten only when it differs
        // from sftKeyNum, and the request is then cleared.
        if (app.sftKeyChg != -1)
        {
            if (app.sftKeyNum != app.sftKeyChg)
            {
                if (japan)
                {
                    _setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
                }
                else
                {
                    _setSoftLabel(app, 0, e_sftKeyTbl[app.sftKeyChg]);
                }
                app.sftKeyNum = app.sftKeyChg;
            }
            app.sftKeyChg = -1;
        }
        if (app.sftKeyChg2 != -1)
        {
            // During the battle tutorial, label 6 on the second soft key becomes 0, a blank key.
            if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
            {
                app.sftKeyChg2 = 0;
            }
            if (app.sftKeyNum2 != app.sftKeyChg2)
            {
                if (japan)
                {
                    _setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
                }
                else
                {
                    _setSoftLabel(app, 1, e_sftKeyTbl[app.sftKeyChg2]);
                }
                app.sftKeyNum2 = app.sftKeyChg2;
            }
            app.sftKeyChg2 = -1;
        }
        if (app.keep_data_chk_start != 0)
        {
            ijyou_soubi_chk(app);
        }
    }
}
