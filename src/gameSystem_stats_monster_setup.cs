/*
 * Character stat arithmetic, battle monster setup, iCade key translation and a few drawing helpers
 * for the gameSystem class, all working on the GameLib app passed in and on its scr_hensu slots.
 * Each of six stats is held as three slots: a base from level and growth tables, a modifier, and
 * an equipment percent part. These are re-clamped so their sum stays at or below 9999 as
 * lvup_dat_set, stat_add_set and all_stat_add call one another in that order. For battles,
 * now_monster_set rolls monster numbers from monster_group_tbl into app.now_monster_group_tbl, and
 * monster_set and btl_mon_name_get then read that array, so it must be filled first.
 * icade_key_event_chk turns at most one key event per call into icade_buttonDown or icade_buttonUp
 * through icade_key_code_tbl.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    // Per character: a fixed correction added to each of the six base stats.
    int[][] chr_stat_hosei = {
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
    };
    // Per character: the growth rank of each of the six base stats (an index into lvup_par_tbl).
    int[][] chr_up_rank = {
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0, 0, 0 },
    };
    /// <summary>
    /// Names by monster number, read by one_btl_mon_name_get when japan is false; only entries 30
    /// to 33 are filled, matching the monster numbers used in monster_group_tbl and
    /// monster_dat_tbl2.
    /// </summary>
    string[] e_monster_name_tbl = { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "史莱姆", "蝙蝠", "野狼", "石像巨人" };
    // Equipment bonuses in percent of the eight stats (HP, SP, STR, VIT, MND, SPD, ...) by item id - 70.
    int[][] equ_up_stat_tbl = {
        new int[] { 0, 0, 50, 0, 0, 0, 0, 0 }, new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[] { 0, 0, 0, 50, 0, 0, 0, 0 }, new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
        new int[8], new int[8],
    };
    // Keys to pad buttons: key (index of key_code_event_*_chk), 0 press / 1 release, button
    // (0x1000 | n: the button saved in sys_save[n]), 0 on key down / 1 on key up, key type.
    // The iCade letters come in pairs (W/E, D/C, S/Z, A/Q, Y/T, ...); -1 ends the table.
    short[][] icade_key_code_tbl = {
        new short[] { 0, 0, 0, 0, 0 },
        new short[] { 12, 1, 0, 0, 0 },
        new short[] { 1, 0, 1, 0, 0 },
        new short[] { 13, 1, 1, 0, 0 },
        new short[] { 2, 0, 2, 0, 0 },
        new short[] { 14, 1, 2, 0, 0 },
        new short[] { 3, 0, 3, 0, 0 },
        new short[] { 15, 1, 3, 0, 0 },
        new short[] { 4, 0, 4, 0, 0 },
        new short[] { 16, 1, 4, 0, 0 },
        new short[] { 5, 0, 5, 0, 0 },
        new short[] { 17, 1, 5, 0, 0 },
        new short[] { 6, 0, 6, 0, 0 },
        new short[] { 18, 1, 6, 0, 0 },
        new short[] { 7, 0, 7, 0, 0 },
        new short[] { 19, 1, 7, 0, 0 },
        new short[] { 8, 0, 8, 0, 0 },
        new short[] { 20, 1, 8, 0, 0 },
        new short[] { 9, 0, 9, 0, 0 },
        new short[] { 21, 1, 9, 0, 0 },
        new short[] { 10, 0, 10, 0, 0 },
        new short[] { 22, 1, 10, 0, 0 },
        new short[] { 11, 0, 11, 0, 0 },
        new short[] { 23, 1, 11, 0, 0 },
        new short[] { 24, 0, 0, 0, 1 },
        new short[] { 24, 1, 0, 1, 1 },
        new short[] { 25, 0, 1, 0, 1 },
        new short[] { 25, 1, 1, 1, 1 },
        new short[] { 26, 0, 2, 0, 1 },
        new short[] { 26, 1, 2, 1, 1 },
        new short[] { 27, 0, 3, 0, 1 },
        new short[] { 27, 1, 3, 1, 1 },
        new short[] { 34, 0, 0x1000 | 102, 0, 1 },
        new short[] { 34, 1, 0x1000 | 102, 1, 1 },
        new short[] { -1, 0, 0, 0, 0 },
    };
    // Growth percent by rank.
    int[] lvup_par_tbl = { 100, 110, 120, 90, 80 };
    // By encounter area: the party's average level from which monster_lv_chk answers 0.
    int[] map_monster_lv_tbl = { 99, 99 };
    // Monsters by number (image, size kind, scale %); numbers under 30 are bosses with their HP in hundreds, none here.
    short[][] monster_dat_tbl2 = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        new short[] { 0, 0, 100 }, new short[] { 1, 0, 100 }, new short[] { 2, 0, 100 }, new short[] { 3, 0, 130 } };
    // Monster sets: four picks, least and most, a limited one and its cap. 3..5 the arena's slimes, bats and wolves.
    short[][] monster_group_tbl = { new short[] { 30, 31, 30, 31, 1, 2, -1, -1 }, new short[] { 31, 32, 30, 32, 2, 3, -1, -1 }, new short[] { 33, 33, 33, 33, 1, 1, -1, -1 },
        new short[] { 30, 30, 30, 30, 2, 2, -1, -1 }, new short[] { 31, 31, 31, 31, 2, 2, -1, -1 }, new short[] { 32, 32, 32, 32, 2, 2, -1, -1 } };
    /// <summary>
    /// Names by monster number, read by one_btl_mon_name_get when japan is true; indexes line up
    /// with e_monster_name_tbl, so a new monster needs an entry at the same index in both.
    /// </summary>
    string[] monster_name_tbl = { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "スライム", "コウモリ", "オオカミ", "ゴーレム" };
    // Monster skill sets (monster column 16, from 1): five slots, one picked a turn; a 0 is the plain attack.
    short[][] monster_skill_tbl = { new short[] { 172, 0, 0, 0, 0 }, new short[] { 173, 0, 0, 0, 0 } };
    /// <summary>
    /// Reports whether the key for a code is held this frame through Input.GetKey; codes outside
    /// 0..39 fall through the switch and give false. Codes 0..11 and 12..23 are the two letters of
    /// each iCade pair, e.g. W (0) and E (12) for button 0 in icade_key_code_tbl.
    /// </summary>
    private bool key_code_event_now_chk(int code)
    {
        bool flg = false;
        switch (code)
        {
            case (0): flg = UnityEngine.Input.GetKey(KeyCode.W); break;
            case (1): flg = UnityEngine.Input.GetKey(KeyCode.D); break;
            case (2): flg = UnityEngine.Input.GetKey(KeyCode.S); break;
            case (3): flg = UnityEngine.Input.GetKey(KeyCode.A); break;
            case (4): flg = UnityEngine.Input.GetKey(KeyCode.Y); break;
            case (5): flg = UnityEngine.Input.GetKey(KeyCode.H); break;
            case (6): flg = UnityEngine.Input.GetKey(KeyCode.U); break;
            case (7): flg = UnityEngine.Input.GetKey(KeyCode.J); break;
            case (8): flg = UnityEngine.Input.GetKey(KeyCode.I); break;
            case (9): flg = UnityEngine.Input.GetKey(KeyCode.K); break;
            case (10): flg = UnityEngine.Input.GetKey(KeyCode.O); break;
            case (11): flg = UnityEngine.Input.GetKey(KeyCode.L); break;
            case (12): flg = UnityEngine.Input.GetKey(KeyCode.E); break;
            case (13): flg = UnityEngine.Input.GetKey(KeyCode.C); break;
            case (14): flg = UnityEngine.Input.GetKey(KeyCode.Z); break;
            case (15): flg = UnityEngine.Input.GetKey(KeyCode.Q); break;
            case (16): flg = UnityEngine.Input.GetKey(KeyCode.T); break;
            case (17): flg = UnityEngine.Input.GetKey(KeyCode.R); break;
            case (18): flg = UnityEngine.Input.GetKey(KeyCode.F); break;
            case (19): flg = UnityEngine.Input.GetKey(KeyCode.N); break;
            case (20): flg = UnityEngine.Input.GetKey(KeyCode.M); break;
            case (21): flg = UnityEngine.Input.GetKey(KeyCode.P); break;
            case (22): flg = UnityEngine.Input.GetKey(KeyCode.G); break;
            case (23): flg = UnityEngine.Input.GetKey(KeyCode.V); break;                        
            case (24): flg = UnityEngine.Input.GetKey(KeyCode.UpArrow); break;
            case (25): flg = UnityEngine.Input.GetKey(KeyCode.RightArrow); break;
            case (26): flg = UnityEngine.Input.GetKey(KeyCode.DownArrow); break;
            case (27): flg = UnityEngine.Input.GetKey(KeyCode.LeftArrow); break;
            case (28): flg = UnityEngine.Input.GetKey(KeyCode.JoystickButton0); break;
            case (29): flg = UnityEngine.Input.GetKey(KeyCode.JoystickButton1); break;
            case (30): flg = UnityEngine.Input.GetKey(KeyCode.JoystickButton2); break;
            case (31): flg = UnityEngine.Input.GetKey(KeyCode.JoystickButton3); break;
            case (32): flg = UnityEngine.Input.GetKey(KeyCode.LeftShift); break;
            case (33): flg = UnityEngine.Input.GetKey(KeyCode.RightShift); break;
            // Code 34 reads whatever KeyCode the KEY_DIR_1 value casts to; the table row with
            // button 0x1000 | 102 uses this code.
            case (34): flg = UnityEngine.Input.GetKey((KeyCode)KEY_DIR_1); break;
            case (35): flg = UnityEngine.Input.GetKey(KeyCode.F1); break;
            case (36): flg = UnityEngine.Input.GetKey(KeyCode.F2); break;
            case (37): flg = UnityEngine.Input.GetKey(KeyCode.F3); break;
            case (38): flg = UnityEngine.Input.GetKey(KeyCode.F4); break;
            case (39): flg = UnityEngine.Input.GetKey(KeyCode.F5); break;
        }
        return flg;
    }
    private int icade_key_idx_get()
    {
        int i;
        int ret = -1;
        // The scan stops at the row whose first column is -1, so that sentinel must stay last in
        // icade_key_code_tbl.
        for (i = 0; icade_key_code_tbl[i][0] != -1; i++)
        {
            // Column 3 picks the edge: 0 asks key_code_event_down_chk, anything else asks
            // key_code_event_up_chk; the first matching row wins, so earlier rows shadow later
            // ones within a single call.
            if (icade_key_code_tbl[i][3] == (0))
            {
                if (key_code_event_down_chk(icade_key_code_tbl[i][0]))
                {
                    ret = i;
                    break;
                }
            }
            else if (key_code_event_up_chk(icade_key_code_tbl[i][0]))
            {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Resolves a row's button number: a plain value is used directly, while one with bit 0x1000
    /// set is an index into shared_data.sys_save. For example 0x1000 | 102 becomes sys_save[102],
    /// so the button for that key follows the saved setting.
    /// </summary>
    private int icade_key_code_idx_get(int id)
    {
        int dat = icade_key_code_tbl[id][2];
        if ((dat & (0x1000)) != 0)
        {
            dat &= (0xfff);
            dat = shared_data.sys_save[dat];
        }
        return dat;
    }
    /// <summary>
    /// Releases buttons whose keys are no longer held although no key-up event was seen, for
    /// buttons fed by release rows that fire on key up (the arrow keys and code 34). surf_key marks
    /// buttons with at least one of their keys still held, and err_bit marks buttons to release.
    /// </summary>
    private void icade_key_err_release_chk()
    {
        int i;
        int j;
        int f;
        int surf_key = 0;
        int err_bit = 0;
        for (i = 0; icade_key_code_tbl[i][0] != -1; i++)
        {
            // Only rows that release (column 1 is 1) and trigger on key up (column 3 is 1) take
            // part.
            if (icade_key_code_tbl[i][1] != (1))
            {
                continue;
            }
            if (icade_key_code_tbl[i][3] != (1))
            {
                continue;
            }
            j = icade_key_code_idx_get(i);
            int num = icade_key_code_tbl[i][4];
            // A button is only forced up when it is selected and its icade_button_type has the bit
            // for this row's key type (column 4).
            if (icade_button_selected[j])
            {
                if ((icade_button_type[j] & (1 << num)) != 0)
                {
                    f = 1 << j;
                    // Two rows can map to one button; once any of its keys is found held the
                    // button is kept in surf_key, and a later row's key being up does not mark it
                    // again. A later held key also clears an error set by an earlier row.
                    if ((surf_key & f) == 0 && !key_code_event_now_chk(icade_key_code_tbl[i][0]))
                    {
                        // When several buttons are released, icade_button_type_now ends up as the
                        // key type of the last row that marked one.
                        icade_button_type_now = (short)num;
                        err_bit |= f;
                    }
                    else
                    {
                        surf_key |= f;
                        err_bit &= ~f;
                    }
                }
            }
        }
        if (err_bit != 0)
        {
            // Only bits below KEY_DIR_0 are tested, so a button number at or above it is never
            // released here.
            for (i = 0; i < KEY_DIR_0; i++)
            {
                if ((err_bit & (1 << i)) != 0)
                {
                    icade_buttonUp(1 << i);
                }
            }
        }
    }
    /// <summary>
    /// Per-call entry point: handles the first key edge found by icade_key_idx_get, and only when
    /// there is none does it look for stuck buttons. icade_active is set on the first call and
    /// stays true.
    /// </summary>
    public void icade_key_event_chk()
    {
        int id = icade_key_idx_get();
        if (id >= 0)
        {
            int btn = icade_key_code_idx_get(id);
            // The key type is stored before the button call so icade_buttonDown or icade_buttonUp
            // can read it.
            icade_button_type_now = icade_key_code_tbl[id][4];
            if (icade_key_code_tbl[id][1] == (0))
            {
                // Buttons are passed as bit masks, e.g. button 3 becomes 1 << 3 = 8.
                icade_buttonDown(1 << btn);
            }
            else
            {
                icade_buttonUp(1 << btn);
            }
        }
        else
        {
            icade_key_err_release_chk();
        }
        if (!icade_active)
        {
            icade_active = true;
        }
    }
    /// <summary>
    /// Draws one map cell by number from the map texture; numbers at or above SYS_KEY_BUTTON_ON are
    /// ignored.
    /// </summary>
    private void id_drawImageNum(GameLib app, int idx, int x, int y)
    {
        if (idx >= SYS_KEY_BUTTON_ON) { return; }
        // The source cell is found row by row, map_cel_line_x cells per row: with 10 cells per row
        // and size 16, idx 23 gives sx = (23 % 10) * 16 = 48 and sy = (23 / 10) * 16 = 32.
        int sx = idx % app.map_cel_line_x * app.map_cel_size;
        int sy = idx / app.map_cel_line_x * app.map_cel_size;
        drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
    }
    /// <summary>
    /// Level value for one stat: stat_tbl[lv] scaled by the growth percent of the character's rank
    /// in chr_up_rank, truncated by integer division, plus the fixed chr_stat_hosei correction. For
    /// example a table value of 50 at rank 1 (110%) gives 55, at rank 4 (80%) gives 40, before the
    /// correction is added.
    /// </summary>
    private short lv_base_data_get(GameLib app, int get_stat, int idx, int lv)
    {
        return (short)((stat_tbl[lv][get_stat] * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100) + chr_stat_hosei[idx][get_stat]);
    }
    /// <summary>
    /// Rebuilds all six base stats of character idx from the level in scr_hensu[738 + idx], then
    /// refills the slots at 394 and 410 to the full stat 0 and stat 1 totals. exp_flg 0 adds
    /// ply_next_lv for the level to the two-slot value at 746 + idx * 2, 2 sets it to that value,
    /// and any other value leaves it.
    /// </summary>
    private void lvup_dat_set(GameLib app, int idx, int exp_flg)
    {
        app.scr_hensu[402 + idx] = lv_base_data_get(app, 0, idx, app.scr_hensu[738 + idx]);
        // Adding 0 in mode 1 changes no modifier but makes stat_add_set clamp the sums and run
        // all_stat_add, so the equipment parts follow the new base.
        stat_add_set(app, idx, 0, 0, 1);
        app.scr_hensu[418 + idx] = lv_base_data_get(app, 1, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 1, 0, 1);
        app.scr_hensu[474 + idx] = lv_base_data_get(app, 2, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 2, 0, 1);
        app.scr_hensu[490 + idx] = lv_base_data_get(app, 3, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 3, 0, 1);
        app.scr_hensu[498 + idx] = lv_base_data_get(app, 4, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 4, 0, 1);
        app.scr_hensu[506 + idx] = lv_base_data_get(app, 5, idx, app.scr_hensu[738 + idx]);
        stat_add_set(app, idx, 5, 0, 1);
        // Runs after all six stats are rebuilt, so the equipment parts at 722 and 730 are already
        // up to date; the slots at 394 and 410 become base + modifier + equipment.
        app.scr_hensu[394 + idx] = (short)((app.scr_hensu[ 402 + idx] + app.scr_hensu[546 + idx]) + app.scr_hensu[722 + idx]);
        app.scr_hensu[410 + idx] = (short)((app.scr_hensu[ 418 + idx] + app.scr_hensu[554 + idx]) + app.scr_hensu[730 + idx]);
        // The target index steps by two per character because sint_add and sint_set work on two
        // slots at that index.
        if (exp_flg == (0)){sint_add(app, app.scr_hensu, 746 + idx * 2, ply_next_lv[app.scr_hensu[738 + idx]]);}
        else if (exp_flg == (2)){sint_set(app, app.scr_hensu, 746 + idx * 2, ply_next_lv[app.scr_hensu[738 + idx]]);}
    }
    /// <summary>
    /// Recomputes the six equipment percent parts (p) of character chr from the four equipment
    /// slots and get_skill_per_up, then caps each total at 9999. With hp_mode 0 the slots at 394
    /// and 410 are lowered when they exceed the new stat 0 or stat 1 total.
    /// </summary>
    private void all_stat_add(GameLib app, int chr, int hp_mode)
    {
        int i, j, f, g;
        int[] st = new int[8];
        int[] p = {722, 730, 928,936,952,944};
        int[] mstat = {546,554,562,570,586,578,968,976};
        int[] dstat = {402, 418, 474,490,498,506};
        g = 4;
        for (i = 0; i < (8); i++) { st[i] = 0; }
        for (i = 0; i < (g); i++)
        {
            // Only item ids from 70 to 301 carry bonuses; they map to rows 0..231 of
            // equ_up_stat_tbl, e.g. id 70 adds 50 to entry 2.
            if (app.scr_hensu[soubi_idx_tbl[i] + chr] >= (70) && app.scr_hensu[soubi_idx_tbl[i] + chr] < (302))
            {
                for (j = 0; j < (8); j++) { st[j] += equ_up_stat_tbl[app.scr_hensu[soubi_idx_tbl[i] + chr] - (70)][j]; }
            }
        }
        // get_skill_per_up receives the same array and may add to the percentages before they are
        // applied.
        get_skill_per_up(app, chr, st);
        for (i = 0; i < (8); i++)
        {
            // A percentage below -100 is raised to -100 so the part can at most cancel base +
            // modifier.
            if (st[i] < (-100)) { st[i] = (-100); }
            // Only the first six percentages are turned into slot values; entries 6 and 7 are
            // summed and clamped but not written here.
            if (i < (6))
            {
                f = app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr];
                // The part is a percent of base + modifier: base 200, modifier 0 and +50% give
                // 100.
                app.scr_hensu[p[i] + chr] = (short)(f * st[i] / 100);
                if (i == (0))
                {
                    f = app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr] + app.scr_hensu[p[i] + chr];
                    // Over 9999 the part is shrunk rather than the base: base 6000 with +100%
                    // gives 12000, so the part becomes 9999 - 6000 = 3999.
                    if (f > (9999)) { app.scr_hensu[p[i] + chr] = (short)((9999 - app.scr_hensu[dstat[i] + chr]) - app.scr_hensu[mstat[i] + chr]); }
                    // With hp_mode 0 the slot at 394 is never left above the new stat 0 total;
                    // other hp_mode values leave it as is.
                    if (hp_mode == (0) && app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr] + app.scr_hensu[p[i] + chr] < app.scr_hensu[394 + chr]) { app.scr_hensu[394 + chr] = (short)((app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr]) + app.scr_hensu[p[i] + chr]); }
                }
                else if (i == (1))
                {
                    f = app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr] + app.scr_hensu[p[i] + chr];
                    if (f > (9999)) { app.scr_hensu[p[i] + chr] = (short)((9999 - app.scr_hensu[dstat[i] + chr]) - app.scr_hensu[mstat[i] + chr]); }
                    if (hp_mode == (0) && app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr] + app.scr_hensu[p[i] + chr] < app.scr_hensu[410 + chr]) { app.scr_hensu[410 + chr] = (short)((app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr]) + app.scr_hensu[p[i] + chr]); }
                }
                else
                {
                    f = app.scr_hensu[dstat[i] + chr] + app.scr_hensu[mstat[i] + chr] + app.scr_hensu[p[i] + chr];
                    if (f > (9999)) { app.scr_hensu[p[i] + chr] = (short)((9999 - app.scr_hensu[dstat[i] + chr]) - app.scr_hensu[mstat[i] + chr]); }
                }
            }
        }
    }
    /// <summary>
    /// Changes or refreshes one stat (idx 0..5) of character chr and then caps base + modifier +
    /// part at 9999 by lowering the base. Mode 0 sets the modifier to num without recomputing the
    /// equipment part, mode 1 adds num and reruns all_stat_add, and any other mode reloads the base
    /// from the level for idx 2..5 only.
    /// </summary>
    private void stat_add_set(GameLib app, int chr, int idx, int num, int mode)
        {
    int i;
    int[] p = {722, 730, 928,936,952,944};
    int[] mstat = { 546, 554, 562, 570, 586, 578 };
    int[] dstat = { 402, 418, 474, 490,498,506 };     

        // Indexes 6 and above have no slots in these arrays and are ignored.
        if (idx >= 6) { return; }
        if (mode == 0) { app.scr_hensu[mstat[idx] + chr] = (short)num; }
        else if (mode == 1) 
        { 
            // The short addition wraps if it passes the short range; no check is made before the
            // 9999 cap below.
            app.scr_hensu[mstat[idx] + chr] += (short)num;
            if (idx == 0)
            {
                i = app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr];
                // This earlier cap only looks at base + modifier; the check after the branches
                // also counts the equipment part.
                if (i > 9999) { app.scr_hensu[dstat[idx] + chr] = (short)(9999 - app.scr_hensu[mstat[idx] + chr]); }
            }   
            else
            {
                i = app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr];
                if (i > 9999) { app.scr_hensu[dstat[idx] + chr] = (short)(9999 - app.scr_hensu[mstat[idx] + chr]); }
            }
            // Rerunning all_stat_add here updates every stat's equipment part, not only idx, since
            // the percentages depend on base + modifier.
            all_stat_add(app, chr, 0);
        }
        else if (idx > (1))
        {
            // Stats 0 and 1 are skipped here, so their bases are only reloaded by lvup_dat_set.
            app.scr_hensu[dstat[idx] + chr] = lv_base_data_get(app, idx, chr, app.scr_hensu[738 + chr]);
        }

        if (idx == (0))
        {
            i = app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr] + app.scr_hensu[p[idx] + chr];
            if (i > 9999) { app.scr_hensu[dstat[idx] + chr] = (short)((9999 - app.scr_hensu[mstat[idx] + chr]) - app.scr_hensu[p[idx] + chr] ); }
            // The slot at 394 is lowered to the stat 0 total when it exceeds it, the same rule
            // all_stat_add keeps with hp_mode 0.
            if (app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr] + app.scr_hensu[p[idx] + chr] < app.scr_hensu[394 + chr])
            {
                app.scr_hensu[394 + chr] = (short)(app.scr_hensu[ 402 + chr]+ app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]); 
            }
        }   
        else if (idx == (1))
        {
            i = app.scr_hensu[ 418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
            if (i > 9999) { app.scr_hensu[418 + chr] = (short)(9999 - app.scr_hensu[554 + chr] - app.scr_hensu[730 + chr]); }
            // Same rule for stat 1 with the slots at 418, 554 and 730 against the slot at 410.
            if (app.scr_hensu[ 418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr] < app.scr_hensu[410 + chr])
            {
                app.scr_hensu[410 + chr] = (short)(app.scr_hensu[ 418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
            }
        }   
        else
        {
            i = app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr] + app.scr_hensu[p[idx] + chr];
            if (i > 9999) { app.scr_hensu[dstat[idx] + chr] = (short)((9999 - app.scr_hensu[mstat[idx] + chr]) - app.scr_hensu[p[idx] + chr]); }
        }                       
    }
    /// <summary>
    /// Mode 0 returns the full total of base + modifier + equipment part; any other mode returns
    /// the level base recomputed from the tables plus the modifier, leaving out the equipment part
    /// and any lowered base.
    /// </summary>
    private int get_stat(GameLib app, int chr, int idx, int mode)
    {
    int[] p = {722, 730, 928, 936,952,944};
    int[] mstat = { 546, 554, 562, 570, 586, 578 };
    int[] dstat = { 402, 418, 474, 490, 498, 506 };    

        if (mode == (0)) { return app.scr_hensu[dstat[idx] + chr] + app.scr_hensu[mstat[idx] + chr] + app.scr_hensu[p[idx] + chr]; }
        return lv_base_data_get(app, idx, chr, app.scr_hensu[738+chr]) + app.scr_hensu[mstat[idx] + chr];
    }
    /// <summary>
    /// Appends rather than replaces, so the caller clears the builder before each name.
    /// </summary>
    private void one_btl_mon_name_get(GameLib app, int tbl_idx, System.Text.StringBuilder name)
    {
        if (japan) { name.Append(monster_name_tbl[tbl_idx]); }
        else       { name.Append(e_monster_name_tbl[tbl_idx]); }
    }
    /// <summary>
    /// Packs the names of the rolled monsters into app.btl_mon_name from index 0, skipping empty
    /// slots (-1) so the names have no gaps. With group slots 30, -1, 31 the names go to entries 0
    /// and 1.
    /// </summary>
    private void btl_mon_name_get(GameLib app, int tbl_idx)
    {
        int i;
        int j;
        int btl_mon_cnt;
        System.Text.StringBuilder name = new System.Text.StringBuilder();
        btl_mon_cnt = 0;
        for (i = 0; i < (6); i++)
        {
            if (i < (6))
            {
                j = app.now_monster_group_tbl[i];
                if (j >= 0)
                {
                    // Resetting Length reuses the same builder for each monster.
                    name.Length = 0;
                    one_btl_mon_name_get(app, j, name);
                    
                    app.btl_mon_name[btl_mon_cnt] = name.ToString();
                    btl_mon_cnt++;
                }
            }
        }
    }  
    /// <summary>
    /// Copies the first max skills of row tbl_idx into enemy chr_idx; max must not pass the five
    /// slots of a row, and any value of 277 or more is stored as 0.
    /// </summary>
    private void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max)
    {
        int i;
        for (i = 0; i < max; i++)
        {
            app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
            if (app.btl_emy_skill[chr_idx][i] >= (277))
            {
                app.btl_emy_skill[chr_idx][i] = 0;
            }
        }
    }
    /// <summary>
    /// Copies only columns 0 and 1 of the monster row into tbl; rows below 30 are null in
    /// monster_dat_tbl2, so mon_idx must name an existing monster.
    /// </summary>
    private void monster_data_get(GameLib app, int mon_idx, short[] tbl)
    {
        int i;
        for (i = 0; i <= 1; i++)
        {
            tbl[i] = monster_dat_tbl2[mon_idx][i];
        }
    }
    /// <summary>
    /// Rolls the monsters of encounter set tbl_idx into app.now_monster_group_tbl, clearing all six
    /// slots and mon_set_area_tbl to -1 first. For sets below 60 it picks a count and rolls each
    /// slot from the four columns, limiting one monster kind and sometimes appending an extra
    /// entry; from 60 up the row is copied as it stands.
    /// </summary>
    private void now_monster_set(GameLib app, int tbl_idx)
    {
        int i;
        int num;
        int rp;
        int ij;
        int sk = 0;
        int uv;
        int max;
        int mid;
        // mi collects the distinct monster numbers placed so far and mc counts them; unused
        // entries stay 0, which no monster number shown here uses.
        short[] mi = new short[6];
        sbyte mc = 0;
        sbyte rate = KEY_DIR_8;
        for (ij = 0; ij < (6); ij++)
        {
            app.now_monster_group_tbl[ij] = -1;
            app.mon_set_area_tbl[ij] = -1;
        }
        uv = 0;
        if (tbl_idx < (60))
        {
            // The count is fixed when least and most match; otherwise it is srnd % (most - least +
            // 1) + least, e.g. set 1 (2 to 3) gives srnd % 2 + 2.
            if (monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4])
            {
                max = monster_group_tbl[tbl_idx][5];
            }
            else
            {
                max = (srnd(app) % (monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] + 1)) + monster_group_tbl[tbl_idx][4];
            }
            mid = monster_group_tbl[tbl_idx][6];
            sk = 0;
            rp = 0;
            ij = 0;
            while (ij < (max))
            {
                num = srnd(app) % 100;
                // One roll of 0..99 picks the column: below KEY_DIR_28 column 0, below 66 column
                // 1, below 90 column 2, otherwise column 3.
                if (num < KEY_DIR_28) { app.now_monster_group_tbl[ij + uv] = monster_group_tbl[tbl_idx][0]; }
                else if (num < 66) { app.now_monster_group_tbl[ij + uv] = monster_group_tbl[tbl_idx][1]; }
                else if (num < 90) { app.now_monster_group_tbl[ij + uv] = monster_group_tbl[tbl_idx][2]; }
                else { app.now_monster_group_tbl[ij + uv] = monster_group_tbl[tbl_idx][3]; }
                if (app.now_monster_group_tbl[ij + uv] != (-1))
                {
                    // The limited monster (column 6) is only accepted while fewer than column 7 of
                    // it are placed; past that the slot is rolled again without advancing ij.
                    if (mid != -1 && monster_group_tbl[tbl_idx][7] != (-1) && mid == app.now_monster_group_tbl[ij + uv])
                    {
                        if (sk < monster_group_tbl[tbl_idx][7])
                        {
                            // The monster number is added to mi only if not already there, so mc
                            // counts kinds rather than monsters.
                            for (i = 0; i < (6); i++) { if (mi[i] == app.now_monster_group_tbl[ij + uv]) { break; } }
                            if(i == 6)
                            {
                                mi[mc++] = app.now_monster_group_tbl[ij + uv];
                            }
                            sk++; ij++;
                        }
                    }
                    else
                    {
                        for (i = 0; i < (6); i++) { if (mi[i] == app.now_monster_group_tbl[ij + uv]) { break; } }
                        if (i == 6)
                        {
                            mi[mc++] = app.now_monster_group_tbl[ij + uv];
                        }
                        ij++;
                    }
                }
                // rp counts every roll, accepted or not, so a set whose picks keep hitting the cap
                // still ends.
                rp++;
                if(rp > (200))
                {
                    // After more than 200 rolls slot 0 is overwritten with KEY_DIR_18 and filling
                    // stops.
                    app.now_monster_group_tbl[0 + uv] = KEY_DIR_18; ij++; break;
                }
            }
            if (ij < (4))
            {
                // The extra entry is only tried when fewer than four slots are filled, fewer than
                // four kinds are present and more than one slot is filled, and then only with
                // chance rate percent.
                if(mc < 4 && ij > 1)
                {
                    if((srnd(app) % 100) < rate)
                    {
                        // haichi_kibako_idx gives -1 when nothing is to be added; otherwise its
                        // result plus 138, or plus 144 with chance KEY_DIR_13 percent, is appended
                        // and counted as a new kind.
                        max = haichi_kibako_idx(app);
                        if (max >= 0)
                        {
                            max += 138;
                            if((srnd(app) % 100) < KEY_DIR_13)
                            {
                                max += 6;
                            }
                            app.now_monster_group_tbl[ij + uv] = (short)max;
                            ij++;
                            mc++;
                        }
                    }
                }
            }
        }
        else
        {
            // The whole row is copied, so its length sets how many slots are written.
            max = monster_group_tbl[tbl_idx].Length;
            for (ij = 0; ij < max; ij++)
            {
                app.now_monster_group_tbl[ij + uv] = monster_group_tbl[tbl_idx][ij];
            }
        }
    }
    /// <summary>
    /// Fills app.monster_dat_tbl with one record per rolled monster, in slot order and skipping -1,
    /// from monster_dat_tbl2 and a data file. Columns 0..2 come from the table, and the rest are
    /// max 16-bit values read from the file for that monster number.
    /// </summary>
    private void monster_set(GameLib app, int tbl_idx)
    {
        int i;
        int j;
        int random;
        int length;
        int max;
        int csize;
        String file;
        int p = 0;

        // D3 pads the number to three digits.
        file = string.Format("set1_{0:D3}", KEY_DIR_10);
        length = file_read(file, app.any_buff, 0, (512 * 1024));
        // The file header holds two little-endian 16-bit values: bytes 0-1 then bytes 2-3, the
        // second being the number of values per monster.
        csize = ((app.any_buff[1] & (0xff)) << 8) | ((app.any_buff[0] & (0xff)));
        max = ((app.any_buff[3] & (0xff)) << 8) | ((app.any_buff[2] & (0xff)));
        p = 0;
        for (i = 0; i < (6); i++)
        {
            j = app.now_monster_group_tbl[i];
            if (j >= 0)
            {
                for (random = 0; random <= 2; random++)
                {
                    app.monster_dat_tbl[p][random] = monster_dat_tbl2[j][random];
                }
                for (random = 0; random < max; random++)
                {
                    // Records are stored by monster number, two bytes per value after the 4-byte
                    // header: with max 20, monster 30 value 0 starts at 4 + (30 * 20 + 0) * 2 =
                    // 1204.
                    length = 4 + ((j * max) + random) * 2;
                    app.monster_dat_tbl[p][3 + random] = (short)((app.any_buff[length + 1] & (0xff)) << 8 | (app.any_buff[length] & (0xff)));
                }
                p++;
            }
        }
    }
    /// <summary>
    /// Returns an encounter rate percent from the party's average level minus a level set by area,
    /// clamped to 0..8 and looked up in ret_enco_hosei. For example average 10 in area 1 (entry 6)
    /// gives 4, that is 100; any result of 8 or more gives 200.
    /// </summary>
    private int enco_hosei_get(GameLib app)
    {
        sbyte[] map_enco_chr_hosei =
        {
            3, 6, 9, KEY_DIR_1, 14, KEY_DIR_9, KEY_DIR_10, KEY_DIR_15, KEY_DIR_16, KEY_DIR_22, KEY_DIR_23, KEY_DIR_25, KEY_DIR_28, 99, 99, 99,
            4, 8, 11, KEY_DIR_0, KEY_DIR_3, KEY_DIR_4, KEY_DIR_6, KEY_DIR_7, KEY_DIR_13, KEY_DIR_14, KEY_DIR_19, KEY_DIR_20, KEY_DIR_19, KEY_DIR_20,
            KEY_DIR_23, KEY_DIR_24, KEY_DIR_30, KEY_DIR_31, KEY_DIR_MENU, KEY_DIR_ASTER, KEY_DIR_MOVE, KEY_DIR_ANA_ALL3, KEY_SENSOR_INIT, KEY_DIR_MAX,
            99, 99, 99, 99, 99, 99, 99, 99, 99, KEY_DIR_ANA_ALL, 70, 99
        };
        int[] ret_enco_hosei = { 0, KEY_DIR_13, KEY_DIR_ANA_ALL, 75, 100, 125, 150, 175, 200 };
        int i, num;
        int x = app.gchr_x[app.plyIdx] / (app.map_cel_size);
        int y = (app.gchr_y[app.plyIdx]) / (app.map_cel_size);
        int lvw;

        lvw = 0;
        // Party member numbers are in the slots from 269, and each level is read at 738 plus the
        // member number.
        for (i = 0; i < player_num_get(app); i++) { lvw += app.scr_hensu[738 + (app.scr_hensu[269 + i])]; }
        lvw /= player_num_get(app);
        // With the slot at 299 zero and the cell's low byte from KEY_DIR_ASTER to KEY_DIR_MOVE,
        // the area comes from fixed pixel rectangles instead of map_emy_data.
        if (app.scr_hensu[299] == 0 && (app.map_data[x][y] & (0xff)) >= KEY_DIR_ASTER && (app.map_data[x][y] & 0xff) <= KEY_DIR_MOVE)
        {
            int type;
            type = 0;
            // type 2 is tested first, so a position inside both its rectangle and type 1's gets
            // type 2.
            if (app.gchr_x[app.plyIdx] >= (720) && app.gchr_y[app.plyIdx] >= (3060) && app.gchr_x[app.plyIdx] <= 2640 && app.gchr_y[app.plyIdx] <= 4200)
            {
                type = 2;
            }
            else
            {
                if (app.gchr_x[app.plyIdx] >= 0 && app.gchr_y[app.plyIdx] >= 0 && app.gchr_x[app.plyIdx] <= 11940 && app.gchr_y[app.plyIdx] <= 2400 ||
                    app.gchr_x[app.plyIdx] >= 0 && app.gchr_y[app.plyIdx] >= 9540 && app.gchr_x[app.plyIdx] <= 11940 && app.gchr_y[app.plyIdx] <= 9540)
                {
                    type = 1;
                }
            }
            // The three rectangle types use the entries at KEY_DIR_MOVE, KEY_DIR_MOVE + 1 and
            // KEY_DIR_MOVE + 2.
            lvw -= map_enco_chr_hosei[KEY_DIR_MOVE + type];
        }
        else
        {
            num = app.map_emy_data[x][y];
            // An area number of zero or less sets the level difference to 0, which maps to a rate
            // of 0.
            if (num > 0) { lvw -= map_enco_chr_hosei[num]; }
            else { lvw = 0; }
        }
        // Clamping to 0 and to the last index keeps the lookup inside ret_enco_hosei for any level
        // difference.
        if (lvw < 0) { lvw = 0; }
        num = ret_enco_hosei.Length;
        if (lvw >= num) { lvw = num - 1; }
        return ret_enco_hosei[lvw];
    }
    /// <summary>
    /// Picks a number from the area at the player's cell, or -1 when that area number is negative
    /// or its table entry is -1. Starting at the table maximum, each step stops with 75% chance or
    /// else lowers the result by one, stopping at 0 and taking at most max steps. For max 2 this
    /// gives 2 in 75%, 1 in 18.75% and 0 in 6.25% of calls.
    /// </summary>
    private int haichi_kibako_idx(GameLib app)
    {
        sbyte[] btl_gp_kibako_max_tbl =
        {
            -1,-1,-1,0, 0, 1, 1, 2, 3, 4, 5, 5,
            5, 5, 5, 5, -1,-1,-1,-1,0, 0, 0, 0,
            0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3,
            3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 0, -1, -1, 2, 4, 5
        };
        int ret = -1;
        int x;
        int y;
        int i;
        int num;
        int max;
        int no;

        x = app.gchr_x[app.plyIdx] / (app.map_cel_size);
        y = app.gchr_y[app.plyIdx] / (app.map_cel_size);
        num = app.map_emy_data[x][y];
        if (num >= 0)
        {
            // With scr_flg[KEY_DIR_25] at 1 or 4 the cell's area is replaced by KEY_DIR_MOVE, or
            // by KEY_DIR_ANA_ALL from cell column 154 on.
            if (app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 4) { num = KEY_DIR_MOVE;if (x >= 154) { num = KEY_DIR_ANA_ALL; } }
            max = btl_gp_kibako_max_tbl[num];
            ret = max;
            no = max;
            // For an entry of -1 or 0 the loop does not run and the entry is returned as it is.
            for (i = 0; i < no; i++)
            {
                if ((srnd(app) % 100) < 75 || ret == (0)) { break; }
                ret--;
            }
        }
        return ret;
    }
    /// <summary>
    /// Logs entry sp_idx of the local six-entry array with the given time; sp_idx must be 0..5.
    /// </summary>
    private void btl_msg_set(GameLib app, int sp_idx, int time)
    {
        String[] str = { "", "", "", "", "", "" };
        btl_msg_log_set(app, "", str[sp_idx], time);
    }
    /// <summary>
    /// Returns 0 when the party's average of level + 1 reaches the threshold for area in
    /// map_monster_lv_tbl, else 1; a negative area always gives 1. Levels 9 and 11 average to (10 +
    /// 12) / 2 = 11, under the 99 shown here, so the result is 1.
    /// </summary>
    private int monster_lv_chk(GameLib app, int area)
    {
        int ret = 1;
        int i;
        int lvw = 0;
        int num = 0;

        if (area >= 0)
        {
            for (i = 0; i < (6); i++)
            {
                // Only party slots 269..274 holding 0 or more are counted, and the sum is divided
                // by how many there were.
                if (app.scr_hensu[(269 + i)] >= (0))
                {
                    lvw += app.scr_hensu[(738 + (app.scr_hensu[(269 + i)]))] + 1;
                    num++;
                }
            }
            lvw = lvw / num;
            if (lvw >= map_monster_lv_tbl[area]) { ret = 0; }
        }
        return ret;
    }
    /// <summary>
    /// Negates negative values; int.MinValue has no positive int and stays negative in unchecked
    /// arithmetic.
    /// </summary>
    private int abs(GameLib app, int num)
    {
        if (num < 0) { num *= (-1); }
        return num;
    }
    /// <summary>
    /// Fixed-point multiply with KEY_DIR_4 fraction bits: the 64-bit product is shifted right,
    /// which rounds negative results toward minus infinity.
    /// </summary>
    private int fixmul(GameLib app, long x, long y)
    {
        return (int)((x * y) >> KEY_DIR_4);
    }
    private int fixdiv(GameLib app, long x, long y)
    {
        // Fixed-point divide: x is shifted left by KEY_DIR_4 bits before the 64-bit division,
        // which truncates toward zero and throws DivideByZeroException when y is 0.
        return (int)((x << KEY_DIR_4) / y);
    }
    /// <summary>
    /// Bit 0 of flg picks centred drawing around x; otherwise the string is drawn at x.
    /// </summary>
    private void j_drawString(GameLib app, String str, int x, int y, int flg)
    {
        if ((flg & 1) != 0) { _drawStringWidthCenter(str, x, y); }
        else { _drawStringWidth(str, x, y); }
    }
    /// <summary>
    /// Draws a string lowered by app.fonty, with bit 0 of type for centring and the first of bits
    /// 2, 4 and 8 that is set choosing the style. Bit 2 draws twice one pixel apart, bit 4 outlines
    /// in huti_col, and bit 8 adds a shadow in shadow_col one pixel down and right.
    /// </summary>
    private void drawString_sub(GameLib app, String str, int x, int y, int type)
    {
        int flg = 0;
        if ((type & 1) != 0) { flg |= 1; }
        if ((type & 2) != 0)
        {
            j_drawString(app, str, x, y + app.fonty, flg);
            j_drawString(app, str, x + 1, y + app.fonty, flg);
        }
        else if ((type & 4) != 0)
        {
            _setColor(app.huti_col);
            // With japan the outline is drawn on all four sides two pixels out; otherwise only
            // right and below.
            if (japan)
            {
                j_drawString(app, str, x - 2, y + app.fonty, flg);
                j_drawString(app, str, x, y + app.fonty - 2, flg);
                j_drawString(app, str, x + 2, y + app.fonty, flg);
                j_drawString(app, str, x, y + app.fonty + 2, flg);
            }
            else
            {
                j_drawString(app, str, x + 2, y + app.fonty, flg);
                j_drawString(app, str, x, y + app.fonty + 2, flg);
            }
            // The colour is restored from shared_data.now_col after the outline so the main text
            // uses the current colour.
            __setColor(app, shared_data.now_col);
            j_drawString(app, str, x, y + app.fonty, flg);
        }
        else if ((type & 8) != 0)
        {
            _setColor(app.shadow_col);
            j_drawString(app, str, x + 1, y + 1 + app.fonty, flg);
            __setColor(app, shared_data.now_col);
            j_drawString(app, str, x, y + app.fonty, flg);
        }
        else
        {
            j_drawString(app, str, x, y + app.fonty, flg);
        }
    }

    /// <summary>
    /// Draws one map cell by number, ignoring numbers at or above SYS_KEY_BUTTON_ON and finding the
    /// source cell row by row with map_cel_line_x cells per row.
    /// </summary>
    private void drawImageNum(GameLib app, int idx, int x, int y)
    {
        if (idx >= SYS_KEY_BUTTON_ON) { return; }
        int sx = idx % app.map_cel_line_x * app.map_cel_size;
        int sy = idx / app.map_cel_line_x * app.map_cel_size;
        drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
    }
    /// <summary>
    /// Passes the number straight to java__drawImageNum with no range check.
    /// </summary>
    private void _drawImageNum(GameLib app, int idx, int x, int y)
    {
        java__drawImageNum(idx, x, y);
    }
    /// <summary>
    /// Fills an ellipse centred on x, y with radii rx and ry, as a round rectangle whose corner
    /// arcs span its full width and height.
    /// </summary>
    private void fillCircle(GameLib app, int x, int y, int rx, int ry)
    {
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
    /// <summary>
    /// Outlines the same ellipse shape as fillCircle.
    /// </summary>
    private void drawCircle(GameLib app, int x, int y, int rx, int ry)
    {
        drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
    /// <summary>
    /// Fills a rectangle with a vertical gradient from col to col2 (0xRRGGBB) in bands of sy /
    /// dankai pixels, at least 1. Each band's colour is interpolated by its offset over sy - 1, so
    /// with sy 100 and dankai 4 red from 0 to 255 is 0, 64, 128 and 193, never quite reaching col2.
    /// </summary>
    private void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
    {
        int i, move_y;
        int rr = (col >> 16) & 0xff;
        int gg = ((col >> 8) & 0xff);
        int bb = (col & 0xff);
        int r2 = ((col2 >> 16) & 0xff);
        int g2 = ((col2 >> 8) & 0xff);
        int b2 = (col2 & 0xff);
        int ii = y1 + sy;
        move_y = sy / dankai;
        if (move_y < 1){move_y = 1;}
        int red,gre,blu,y;
        y = 0;
        for (;y1 < ii; y1 += move_y)
        {
            red = rr + (((r2 - rr) * y) / (sy - 1));
            gre = gg + (((g2 - gg) * y) / (sy - 1));
            blu = bb + (((b2 - bb) * y) / (sy - 1));
            __setColor(app, ((red) << 16) + ((gre) << 8) + (blu));
            // Math.Min trims the last band so it does not go past y1 + sy when sy is not a
            // multiple of the band height.
            _fillRect(x1, y1, sx, Math.Min(move_y, ii - y1));
            y += move_y;
        }
    }
    /// <summary>
    /// Maps alpha_mode 0 to mode 1, 1 to mode 2, and any other value to mode 3 as the last
    /// fillRectPoly argument.
    /// </summary>
    private void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color)
    {
        if (shared_data.alpha_mode == (0))
        {
            fillRectPoly(x, y, z, wh, ht, color, 1);
        }
        else if (shared_data.alpha_mode == (1))
        {
            fillRectPoly(x, y, z, wh, ht, color, 2);
        }
        else
        {
            fillRectPoly(x, y, z, wh, ht, color, 3);
        }
    }
}
