/*
 * Runs the named commands embedded in script message text, and rebuilds the event characters,
 * warps and monsters that the script byte code says should exist. msg_cmd_get splits a
 * "name=v1,v2,..." field into app.msg_cmd_str and the integer array app.msg_num. msg_cmd_str_chk
 * then branches on that name, reads its arguments from msg_num and mostly writes the shared
 * app.scr_hensu and app.scr_flg arrays. str_num_get is a separate number reader that also handles
 * a hex marker and a fractional part, and reports its extra results through app fields.
 * char_make_ctrl compares each make-index table with the live flags, creating or removing entries,
 * and when any event slot exists it goes on to warps, monsters and objects in that order.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Runs one message command, so msg_cmd_get must have set app.msg_cmd_str, app.msg_num and
    /// msg_num_cnt first. Several branches treat scr_hensu[269..274] as a six-slot list of
    /// character ids, filled from the front, where a negative entry ends the list. Per-character
    /// tables are read at a base offset plus the id, for example 394+id or 738+id. A name that
    /// matches no branch is ignored.
    /// </summary>
    void msg_cmd_str_chk(GameLib app)
    {
        int chr;
        int val;
        int num;
        int i;
        int j;
        if (app.msg_cmd_str == "yad")
        {
            // scr_yad_flg makes this command act once: it is set to 1 at the end, and nothing in
            // this method clears it.
            if (app.scr_yad_flg == 0)
            {
                // With only one number (msg_num[0]), every listed member is recomputed. Otherwise
                // msg_num[1..msg_num_cnt-1] name the characters, and an id that is not in the list
                // is skipped.
                if (app.msg_num_cnt == 1)
                {
                    i = 0;
                    while (i < 6)
                    {
                        chr = app.scr_hensu[269 + i];
                        if (chr >= 0)
                        {
                            // Rebuilds 394+id as the sum of 402+id, 546+id and 722+id; 410+id is
                            // built the same way from 418, 554 and 730. The short cast wraps if
                            // the sum leaves the short range.
                            app.scr_hensu[394 + chr] = (short) ((app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr]) + app.scr_hensu[722 + chr]);
                            app.scr_hensu[410 + chr] = (short) ((app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr]) + app.scr_hensu[730 + chr]);
                            val = 32768;
                            // Masking with 32768 leaves only bit 15, and the sbyte cast keeps the
                            // low eight bits, which are zero, so this entry is always set to 0.
                            app.scr_hensu[864 + chr] = (sbyte) (app.scr_hensu[864 + chr] & val);
                        }
                        i++;
                    }
                }
                else
                {
                    num = 1;
                    while (num < app.msg_num_cnt)
                    {
                        i = 0;
                        while (i < 6)
                        {
                            chr = app.scr_hensu[269 + i];
                            // Matching by id against each slot means a character named twice in
                            // msg_num is simply recomputed twice with the same result.
                            if (chr >= 0 && chr == app.msg_num[num])
                            {
                                app.scr_hensu[394 + chr] = (short) ((app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr]) + app.scr_hensu[722 + chr]);
                                app.scr_hensu[410 + chr] = (short) ((app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr]) + app.scr_hensu[730 + chr]);
                                val = 32768;
                                app.scr_hensu[864 + chr] = (sbyte) (app.scr_hensu[864 + chr] & val);
                            }
                            i++;
                        }
                        num++;
                    }
                }
                app.scr_yad_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "cof")
        {
            // cof removes character msg_num[0] from the list; if the id is not present, i reaches
            // 6 and nothing changes.
            i = 0;
            while (i < 6)
            {
                if (app.scr_hensu[269 + i] == app.msg_num[0])
                {
                    break;
                }
                i++;
            }
            if (i < 6)
            {
                j = i;
                // Shifts the later slots down one place and writes -1 into slot 5, keeping the
                // list packed at the front. Example: [3,1,4,-1,-1,-1] with 1 removed becomes
                // [3,4,-1,-1,-1,-1].
                while (j < 5)
                {
                    app.scr_hensu[269 + j] = app.scr_hensu[269 + j + 1];
                    j++;
                }
                app.scr_hensu[269 + j] = -1;
                j = 0;
                i = 0;
                // Over the first four members, stopping at the first empty slot, i counts the
                // members looked at and j counts those whose 394+id value is zero or below.
                while (i < 4)
                {
                    if (app.scr_hensu[269 + i] < 0)
                    {
                        break;
                    }
                    if (app.scr_hensu[394 + app.scr_hensu[269 + i]] <= 0)
                    {
                        j++;
                    }
                    i++;
                }
                // When every inspected member is at zero or below, the first member's 394 entry is
                // raised to 1.
                if (i == j)
                {
                    app.scr_hensu[394 + app.scr_hensu[269]] = 1;
                }
            }
        }
        else if (app.msg_cmd_str == "con")
        {
            // con puts character msg_num[0] into the first empty slot. If the id is already
            // present, i is forced to 6; a full list with no match also ends at 6. In both cases
            // nothing is added.
            i = 0;
            while (i < 6)
            {
                if (app.scr_hensu[269 + i] == app.msg_num[0])
                {
                    i = 6;
                    break;
                }
                if (app.scr_hensu[269 + i] < 0)
                {
                    break;
                }
                i++;
            }
            if (i < 6)
            {
                // Bases of three per-character tables. The entry at base+id is passed to
                // get_have_item_num and item_chk as an item; entries below zero are skipped.
                int[] equipTbl = {514, 522, 530};
                app.scr_hensu[269 + i] = (short) app.msg_num[0];
                i = 0;
                while (i < 3)
                {
                    // For each of the three entries, item_chk runs only when get_have_item_num
                    // reports more than 99 of that item.
                    if (app.scr_hensu[equipTbl[i] + app.msg_num[0]] >= 0 && get_have_item_num(app, app.scr_hensu[equipTbl[i] + app.msg_num[0]], 0) > 99)
                    {
                        item_chk(app, app.scr_hensu[equipTbl[i] + app.msg_num[0]], 0);
                    }
                    i++;
                }
            }
        }
        else if (app.msg_cmd_str == "psav")
        {
            // psav with 0 copies the party list into scr_flg[41..46], copies each present member's
            // 538+id value into scr_flg[47+slot], and copies scr_hensu[1000] into [1073]. With 1
            // the same copies run backwards, and any other value does nothing. The sbyte casts
            // mean stored values must fit -128..127 to survive the round trip.
            if (app.msg_num[0] == 0)
            {
                i = 0;
                while (i < 6)
                {
                    app.scr_flg[41 + i] = (sbyte) app.scr_hensu[269 + i];
                    if (app.scr_hensu[269 + i] >= 0)
                    {
                        app.scr_flg[47 + i] = (sbyte) app.scr_hensu[538 + app.scr_hensu[269 + i]];
                    }
                    i++;
                }
                app.scr_hensu[1073] = app.scr_hensu[1000];
            }
            else if (app.msg_num[0] == 1)
            {
                i = 0;
                while (i < 6)
                {
                    // A slot restored as -1 leaves every 538 entry untouched for that slot.
                    app.scr_hensu[269 + i] = app.scr_flg[41 + i];
                    if (app.scr_hensu[269 + i] >= 0)
                    {
                        app.scr_hensu[538 + app.scr_hensu[269 + i]] = app.scr_flg[47 + i];
                    }
                    i++;
                }
                app.scr_hensu[1000] = app.scr_hensu[1073];
            }
        }
        else if (app.msg_cmd_str == "cset")
        {
            // Ids 0..7 pick that character's pattern; any value of 8 or above picks the first
            // party member's pattern.
            if (app.msg_num[0] < 8)
            {
                app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
            }
            else
            {
                app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
            }
        }
        else if (app.msg_cmd_str == "vlock")
        {
            // Acts only when the request differs from scr_flg[13], and then flips it: a 0 flag
            // becomes 1 whatever nonzero value was asked, and a nonzero flag becomes 0. Turning it
            // on also snaps view_x/view_y and view_object_x/view_object_y to the current scroll
            // position.
            if (app.scr_flg[13] != (sbyte) app.msg_num[0])
            {
                if (app.scr_flg[13] == 0)
                {
                    app.scr_flg[13] = 1;
                    app.view_x = app.view_object_x = app.scr_x;
                    app.view_y = app.view_object_y = app.scr_y;
                }
                else
                {
                    app.scr_flg[13] = 0;
                }
            }
        }
        else if (app.msg_cmd_str == "vchar")
        {
            // i is the view slot, msg_num[1] when given and 0 otherwise. j is the character to
            // follow; it is remembered in scr_hensu[291+i], so a repeated request for the same
            // character is skipped.
            i = 0;
            if (app.msg_num_cnt >= 2)
            {
                i = app.msg_num[1];
            }
            if (app.scr_hensu[291 + i] != (short) app.msg_num[0])
            {
                j = app.msg_num[0];
                gctrl_map_stop_set(app, app.gchr_x[j], app.gchr_y[j]);
                gctrl_scroll_base_pos_get(app, app.gchr_x[j], app.gchr_y[j]);
                // These copies read scr_x, scr_y, mini_scr_x and mini_scr_y after
                // gctrl_map_stop_set and gctrl_scroll_base_pos_get have run on the character's
                // position, so they must stay after those two calls.
                app.v2_scr_x[i] = app.scr_x;
                app.v2_scr_y[i] = app.scr_y;
                app.v2_mini_scr_x[i] = app.mini_scr_x;
                app.v2_mini_scr_y[i] = app.mini_scr_y;
                app.scr_hensu[291 + i] = (short) j;
                v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
            }
        }
        else if (app.msg_cmd_str == "lset")
        {
            // lset changes character msg_num[0]'s 738+id value. msg_num[1] picks the mode and
            // msg_num[2] is its argument. A negative val at the end means no change, and no mode
            // ever lowers the value.
            if (app.msg_num[0] < 8)
            {
                val = app.msg_num[2];
                if (app.msg_num[1] == 0)
                {
                    // Mode 0: num becomes the highest 738 value in the party, starting from the
                    // character's own. Only if some member is strictly higher is the offset added;
                    // the result must stay above the own value and is capped at 98. Example: own
                    // 10, party highest 15 and offset -2 give 13; offset -6 gives 9, which is not
                    // above 10, so nothing changes.
                    num = app.scr_hensu[738 + app.msg_num[0]];
                    i = 0;
                    while (i < 6)
                    {
                        if (app.scr_hensu[269 + i] >= 0 && num < app.scr_hensu[738 + app.scr_hensu[269 + i]])
                        {
                            num = app.scr_hensu[738 + app.scr_hensu[269 + i]];
                        }
                        i++;
                    }
                    if (num > app.scr_hensu[738 + app.msg_num[0]])
                    {
                        num += val;
                        if (num <= app.scr_hensu[738 + app.msg_num[0]])
                        {
                            num = -1;
                        }
                        else if (num >= 98)
                        {
                            num = 98;
                        }
                        val = num;
                    }
                    else
                    {
                        val = -1;
                    }
                }
                else if (app.msg_num[1] == 1)
                {
                    // Mode 1 copies the 738 value of character val, and is refused if that value
                    // is lower than the own value.
                    val = app.scr_hensu[738 + val];
                    if (val < app.scr_hensu[738 + app.msg_num[0]])
                    {
                        val = -1;
                    }
                }
                else
                {
                    // Any other mode stores val-1 directly, again refused if lower. Example: val
                    // 20 stores 19 when the own value is at most 19.
                    val--;
                    if (val < app.scr_hensu[738 + app.msg_num[0]])
                    {
                        val = -1;
                    }
                }
                if (val >= 0)
                {
                    // After the store, lvup_dat_set runs for the character with 2. The slot search
                    // then gives its party position, or 6 when it is not in the list, and
                    // magic_master_chk receives that position.
                    app.scr_hensu[738 + app.msg_num[0]] = (short) val;
                    lvup_dat_set(app, app.msg_num[0], 2);
                    i = 0;
                    while (i < 6)
                    {
                        if (app.scr_hensu[269 + i] == app.msg_num[0])
                        {
                            break;
                        }
                        i++;
                    }
                    magic_master_chk(app, i, 0);
                }
            }
        }
        else if (app.msg_cmd_str == "ydplt")
        {
            app.yad_plate_flg = (sbyte) app.msg_num[0];
        }
        else if (app.msg_cmd_str == "mwin")
        {
            if (app.scr_msg_disp_up_flg != app.msg_num[0])
            {
                app.scr_msg_disp_up_flg = (sbyte) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "mbit")
        {
            // Calls sint_bit_set on the block at scr_hensu[312] with index msg_num[0], using the
            // same argument layout that sklset uses.
            sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1);
        }
        else if (app.msg_cmd_str == "clrsav")
        {
            // clrsav and tksav share mes_clear_save_flg, so while that flag stays 1 neither
            // command does anything.
            if (app.mes_clear_save_flg == 0)
            {
                // Copies the first 2000 entries of scr_flg and scr_hensu into mem_flg and
                // mem_hensu, then edits only the copies, so the live script state is unchanged.
                i = 0;
                while (i < 2000)
                {
                    app.mem_flg[i] = app.scr_flg[i];
                    i++;
                }
                i = 0;
                while (i < 2000)
                {
                    app.mem_hensu[i] = app.scr_hensu[i];
                    i++;
                }
                i = 0;
                // Same recomputation as yad, but on the copy and for character ids 0..3 regardless
                // of the party list; the 864 entries again end at 0.
                while (i < 4)
                {
                    app.mem_hensu[394 + i] = (short) ((app.mem_hensu[402 + i] + app.mem_hensu[546 + i]) + app.mem_hensu[722 + i]);
                    app.mem_hensu[410 + i] = (short) ((app.mem_hensu[418 + i] + app.mem_hensu[554 + i]) + app.mem_hensu[730 + i]);
                    val = 32768;
                    app.mem_hensu[864 + i] = (sbyte) (app.mem_hensu[864 + i] & val);
                    i++;
                }
                // Fixed values written into the copy. tksav writes the same set except that
                // 294/295 get 1620/1380 instead of 6000/3780, 1110 gets 0 instead of 1, and 90 is
                // not written.
                app.mem_hensu[3] = 0;
                app.mem_hensu[0] = 0;
                app.mem_hensu[2] = 0;
                app.mem_flg[36] = 0;
                app.mem_hensu[10] = 200;
                app.mem_hensu[11] = 200;
                app.mem_hensu[7] = 1;
                app.mem_hensu[294] = 6000;
                app.mem_hensu[295] = 3780;
                app.mem_hensu[1110] = 1;
                app.mem_hensu[90] = 1;
                app.mes_clear_save_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "tksav")
        {
            if (app.mes_clear_save_flg == 0)
            {
                i = 0;
                while (i < 2000)
                {
                    app.mem_flg[i] = app.scr_flg[i];
                    i++;
                }
                i = 0;
                while (i < 2000)
                {
                    app.mem_hensu[i] = app.scr_hensu[i];
                    i++;
                }
                app.mem_hensu[3] = 0;
                app.mem_hensu[0] = 0;
                app.mem_hensu[2] = 0;
                app.mem_flg[36] = 0;
                app.mem_hensu[10] = 200;
                app.mem_hensu[11] = 200;
                app.mem_hensu[7] = 1;
                app.mem_hensu[294] = 1620;
                app.mem_hensu[295] = 1380;
                app.mem_hensu[1110] = 0;
                app.mes_clear_save_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "sklset")
        {
            // Each character has a 15-entry block starting at 602 + id*15. Index msg_num[1]+1 in
            // that block is set only if it is currently clear. Example: id 2 with msg_num[1] 4
            // uses the block at 632 with index 5.
            if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * 15, 15, app.msg_num[1] + 1) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 602 + app.msg_num[0] * 15, 15, app.msg_num[1] + 1, 1);
            }
        }
        else if (app.msg_cmd_str == "equ_set")
        {
            // msg_num[0] is the character (0..7), msg_num[1] the equipment kind and msg_num[2] the
            // item within that kind. Kind 1 maps to slot 0, kind 2 to slot 1, and anything else to
            // slot 2.
            i = app.msg_num[0];
            if (i < 8)
            {
                int item = app.msg_num[2];
                if (app.msg_num[1] == 1)
                {
                    j = 0;
                }
                else if (app.msg_num[1] == 2)
                {
                    j = 1;
                }
                else
                {
                    j = 2;
                }
                // An item of 9999 is passed as item_soubi's second argument with -1 as the item.
                // Any other value becomes item_base_tbl, indexed by the raw kind, plus msg_num[2].
                // For example, if item_base_tbl[2] were 100, kind 2 with item 5 would give 105.
                if (item != 9999)
                {
                    item = item_base_tbl[app.msg_num[1]] + app.msg_num[2];
                    item_soubi(app, j, -1, i, item, 0);
                }
                else
                {
                    item_soubi(app, j, item, i, -1, 0);
                }
            }
        }
        else if (app.msg_cmd_str == "msg_up")
        {
            app.scr_msg_up_flg = 1;
        }
        else if (app.msg_cmd_str == "half")
        {
            // scr_flg[56] is rewritten when the request differs from it, or when msg_num[0] is at
            // least 1 and sint_cmp finds the value at scr_hensu[262] differs from msg_num[1]. The
            // value is stored through sint_set only when the new flag is nonzero.
            if (app.scr_flg[56] != app.msg_num[0] || app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)
            {
                app.scr_flg[56] = (sbyte) app.msg_num[0];
                if (app.scr_flg[56] != 0)
                {
                    sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                }
            }
        }
        else if (app.msg_cmd_str == "win_put")
        {
            if (app.scr_msg_win_put_flg != app.msg_num[0])
            {
                app.scr_msg_win_put_flg = (sbyte) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "sh_msg")
        {
            // Turning the shop message flag on sets shared_data.not_flip_cnt to 2. While the flag
            // is on, every sh_msg command also moves scr_msg_put_cnt to scr_msg_cnt_max.
            if (app.scr_msg_shop_msg_flg != (sbyte) app.msg_num[0])
            {
                app.scr_msg_shop_msg_flg = (sbyte) app.msg_num[0];
                if (app.scr_msg_shop_msg_flg != 0)
                {
                    shared_data.not_flip_cnt = 2;
                }
            }
            if (app.scr_msg_shop_msg_flg != 0)
            {
                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
            }
        }
        else if (app.msg_cmd_str == "enc_lok")
        {
            // enc_lok, tre_lok and escnum each store msg_num[0] as a short in one scr_hensu entry
            // (1088, 1089, 268); the inequality test only skips an identical write.
            if (app.scr_hensu[1088] != app.msg_num[0])
            {
                app.scr_hensu[1088] = (short) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "tre_lok")
        {
            if (app.scr_hensu[1089] != app.msg_num[0])
            {
                app.scr_hensu[1089] = (short) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "escnum")
        {
            if (app.scr_hensu[268] != app.msg_num[0])
            {
                app.scr_hensu[268] = (short) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "b_off")
        {
            // Does nothing unless scr_flg[37] is set. It then clears that flag, sets scr_flg[65]
            // to 1 and scr_flg[19] to 2, records the player character's current x/y in
            // scr_hensu[95]/[96], restores the first party member's pattern and sets chrMakChk.
            if (app.scr_flg[37] != 0)
            {
                app.scr_flg[37] = 0;
                app.scr_flg[65] = 1;
                app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                app.scr_flg[19] = 2;
                app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                app.chrMakChk = true;
            }
        }
        else if (app.msg_cmd_str == "fuki")
        {
            // mes_fuki_bit holds one bit per fuki command, by its order as counted in
            // mes_fuki_cnt. A command runs only when the bit for the current count is clear; it
            // then marks that bit and advances the count. C# masks an int shift count to its low
            // five bits, so the test and the & 31 address the same bit, and the 33rd command
            // reuses bit 0. When the bit is already set nothing changes, not even the count.
            if ((app.mes_fuki_bit & 1 << app.mes_fuki_cnt) == 0)
            {
                i = app.msg_num[0];
                // Character indexes of 115 and above are not written but still use up a bit.
                if (i < 115)
                {
                    app.gchr_fuk[i] = (sbyte) app.msg_num[1];
                    app.gchr_fuk_mode[i] = (sbyte) app.msg_num[2];
                    app.gchr_fuk_move_cnt[i] = 12;
                }
                app.mes_fuki_bit |= 1 << (app.mes_fuki_cnt & 31);
                app.mes_fuki_cnt++;
            }
        }
        else if (app.msg_cmd_str == "mckl")
        {
            // Acts only on a character that is in the moving list. Any after-move event that
            // points at it is dropped and its movement is ended. Its target x/y are snapped to its
            // current position, and a nonzero old z resets z to 0 and the target z to gchr_make_z.
            if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1)
            {
                if (app.move_aft_eve == app.msg_num[0])
                {
                    app.move_aft_eve = -1;
                }
                move_chr_kill(app, app.msg_num[0]);
                if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
                {
                    app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                }
                if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
                {
                    app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                }
                if (app.gchr_old_z[app.msg_num[0]] != 0)
                {
                    app.gchr_old_z[app.msg_num[0]] = 0;
                    app.gchr_z[app.msg_num[0]] = 0;
                    app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                }
            }
        }
        else if (app.msg_cmd_str == "mycs")
        {
            // mycs adds and mycc removes a character in the mov_yuka_ctrl list. Each is guarded by
            // an index lookup, so adding a character twice or removing an absent one does nothing.
            if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
            {
                mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
            }
        }
        else if (app.msg_cmd_str == "mycc")
        {
            if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
            {
                mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
            }
        }
        else if (app.msg_cmd_str == "msg_f_pos")
        {
            // Any x above 240 sets the cancel flag and leaves scr_msg_fuki_pos_x as it was. Other
            // values, negatives included, clear the flag and store the x.
            if (app.msg_num[0] > 240)
            {
                app.scr_msg_fuki_cancel_flg = 1;
            }
            else
            {
                app.scr_msg_fuki_cancel_flg = 0;
                app.scr_msg_fuki_pos_x = (short) app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "ptrst")
        {
            app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
        }
    }

    /// <summary>
    /// Track 0 is music: 99 saves the playing number in bk_bgm and stops, and 98 requests that
    /// saved number again. Any other number is requested directly, and 99 is written to
    /// scr_hensu[259] when shared_data.gamPha is 10. Track 1 goes to snd_req_sub with 1, and every
    /// other track with 3. Using 98 before any 99 replays whatever bk_bgm already holds.
    /// </summary>
    void scr_snd_req(GameLib app, int track, int num)
    {
        if (track == 0)
        {
            if (num == 99)
            {
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            }
            else if (num == 98)
            {
                bgm_req(app, app.bk_bgm);
            }
            else
            {
                bgm_req(app, num);
                if (shared_data.gamPha == 10)
                {
                    app.scr_hensu[259] = 99;
                }
            }
        }
        else if (track == 1)
        {
            snd_req_sub(app, num, 1);
        }
        else
        {
            snd_req_sub(app, num, 3);
        }
    }

    /// <summary>
    /// Only index 289 has a rule. When scr_hensu[257] is nonzero, 289 becomes srnd modulo that
    /// range and the range is reset to 0, so each setting yields one draw. With 257 = 6 and a
    /// non-negative srnd result, 289 ends in 0..5; a later check while 257 is still 0 leaves 289
    /// unchanged.
    /// </summary>
    void hen_calc_chk(GameLib app, int idx)
    {
        if (idx == 289)
        {
            if (app.scr_hensu[257] != 0)
            {
                app.scr_hensu[289] = (short) (srnd(app) % app.scr_hensu[257]);
                app.scr_hensu[257] = 0;
            }
        }
    }
    
    /// <summary>
    /// Parses a field of the form name=v1,v2,... from str, starting at idx, where each value ends
    /// at any character in end. The text before the first '=' becomes msg_cmd_str, and a second '='
    /// stops parsing. A ',' continues with the next value only if ',' is itself in end; any other
    /// end character finishes. Results go to msg_num[0..msg_num_cnt-1], str_end_cod (the last
    /// terminator, or '\0' if none) and str_num_idx (the index after it).
    /// </summary>
    void msg_cmd_get(GameLib app, string str, int idx, string end)
    {
        string head;
        int k;
        int start = idx;
        app.str_end_cod = '\0';
        app.msg_num_cnt = 0;
        int value;
        int p;
        int ch;
        int len;
        int endLen;
        var cmdFound = '\0';
        len = str.Length;
        for (; idx < len; ++idx) 
        {
            if (str[idx] == '=')
            {
                if (cmdFound == '\0')
                {
                    app.msg_cmd_str = str.Substring(start, idx - start);
                    start = idx + 1;
                    cmdFound = (char) 1;
                }
                else
                {
                    return;
                }
            }
            endLen = end.Length;
            for (k = 0; k < endLen; ++k)
            {
                if (str[idx] == end[k])
                {
                    // A value starting with 0x is read as hex from the field start. '0' and 'x'
                    // each add a zero digit, so "0x1F" gives 0, 0, then 1 and 15, for 31.
                    // Characters outside 0-9, A-F and a-f also count as 0.
                    head = str.Substring(start, 2);
                    if (head == "0x")
                    {
                        value = 0;
                        for (p = start; p < idx; p++)
                        {
                            ch = str[p];
                            int digit = 0;
                            if (ch >= 48 && ch <= 57)
                            {
                                digit = ch - 48;
                            }
                            else if (ch >= 65 && ch <= 70)
                            {
                                digit = ch - 65 + 10;
                            }
                            else if (ch >= 97 && ch <= 102)
                            {
                                digit = ch - 97 + 10;
                            }
                            value = value * 16;
                            value = value + digit;
                        }
                    }
                    else
                    {
                        // Any text that int.Parse rejects, such as an empty field, becomes 0
                        // instead of throwing.
                        try
                        {
                            value = int.Parse(str.Substring(start, idx - start));
                        }
                        catch (System.Exception)
                        {
                            value = 0;
                        }
                    }
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = str[idx];
                    // Each parsed value takes the next msg_num slot in order.
                    app.msg_num[app.msg_num_cnt] = value;
                    app.msg_num_cnt++;
                    if (str[idx] == ',')
                    {
                        start = idx + 1;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads one number from str at idx, up to a character in end, and returns its integer part.
    /// str_end_cod and str_num_idx are set as in msg_cmd_get. str_num_car holds the radix: 10, or
    /// 16 after a leading apostrophe or a 0x prefix. For a value with a '.', the fraction is
    /// str_num_dec over str_num_car. If no terminator is found it returns 0 with str_end_cod '\0'.
    /// </summary>
    int str_num_get(GameLib app, string str, int idx, string end)
    {
        string head;
        int intPart;
        int start;
        int k;
        int value;
        int p;
        int len;
        int endLen;
        len = str.Length;
        endLen = end.Length;
        // A leading '+' is skipped before start is fixed, so "+7" reads as 7; a '-' is left in the
        // field for int.Parse.
        if (idx < len && str[idx] == '+')
        {
            idx++;
        }
        start = idx;
        app.str_end_cod = '\0';
        intPart = 0;
        app.str_num_dec = (sbyte) 0;
        app.str_num_car = (sbyte) 10;
        if (idx < len)
        {
            // The apostrophe stays inside the field, and the hex loop treats it as a zero digit.
            if (str[idx] == '\'')
            {
                app.str_num_car = 16;
                idx++;
            }
        }
        for (; idx < len; idx++) 
        {
            var c = str[idx];
            for (k = 0; k < endLen; ++k) 
            {
                // A '.' ends the integer part just as a terminator does, whatever end contains.
                if (c == end[k] || c == '.')
                {
                    head = str.Substring(start, 2);
                    if (head == "0x" || app.str_num_car == 16)
                    {
                        app.str_num_car = 16;
                        value = 0;
                        p = start;
                        for (; p < idx; p++) 
                        {
                            var ch = str[p];
                            int digit = 0;
                            if (ch >= '0' && ch <= '9')
                            {
                                digit = ch - 48;
                            }
                            else if (ch >= 'A' && ch <= 'F')
                            {
                                digit = ch - 65 + 10;
                            }
                            else if (ch >= 'a' && ch <= 'f')
                            {
                                digit = ch - 97 + 10;
                            }
                            value = value * 16;
                            value = value + digit;
                        }
                    }
                    else
                    {
                        try
                        {
                            value = int.Parse(str.Substring(start, idx - start));
                        }
                        catch (System.Exception)
                        {
                            value = 0;
                        }
                    }
                    // On '.', the integer part is saved and the field restarts after the point;
                    // str_num_dec = 1 only marks that a fraction follows. The inner loop breaks
                    // and scanning continues.
                    if (c == '.')
                    {
                        intPart = value;
                        start = idx + 1;
                        app.str_num_dec = 1;
                        break;
                    }
                    // At the terminator after a fraction, str_num_dec becomes the value of the
                    // fraction digits and str_num_car becomes the radix raised to the number of
                    // those digits. Example: "12.05]" returns 12 with str_num_dec 5 and
                    // str_num_car 100, meaning 12 + 5/100.
                    if (app.str_num_dec != 0)
                    {
                        app.str_num_dec = value;
                        value = intPart;
                        intPart = app.str_num_car;
                        p = start + 1;
                        for (; p < idx; p++)
                        {
                            intPart = intPart * app.str_num_car;
                        }
                        app.str_num_car = intPart;
                    }
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = (char) c;
                    return value;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Draws str at x,y in colour col_tbl[col], choosing a drawing routine from bold and cen, where
    /// a nonzero cen means centred. Nothing is drawn while scr_msg_wait is 4. Colour index 3 forces
    /// bold 3 and index 2 forces bold 4, overriding the argument.
    /// </summary>
    void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold)
    {
        if (app.scr_msg_wait == 4)
        {
            return;
        }
        __setColor(app, col_tbl[col]);
        if (col == 3)
        {
            bold = 3;
        }
        else if (col == 2)
        {
            bold = 4;
        }
        int color;
        if (bold == 0)
        {
            if (cen != 0)
            {
                drawStringCenter(str, x, y);
            }
            else
            {
                _drawString(str, x, y);
            }
        }
        else if (bold == 2 || bold == 3 || bold == 4)
        {
            // Bold 2, 3 and 4 use drawString_sub mode 5 when centred and mode 4 otherwise, after
            // calling setHutiColor: with 0 for bold 3 and 4. For bold 2 the fill colour is first
            // replaced by one constant, and setHutiColor gets another.
            if (bold == 2)
            {
                color = 16773542;
                __setColor(app, color);
            }
            if (bold == 3)
            {
                setHutiColor(app, 0);
            }
            else if (bold == 4)
            {
                setHutiColor(app, 0);
            }
            else
            {
                color = 16738052;
                setHutiColor(app, color);
            }
            if (cen != 0)
            {
                drawString_sub(app, str, x, y, 5);
            }
            else
            {
                drawString_sub(app, str, x, y, 4);
            }
        }
        else if (cen != 0)
        {
            drawString_sub(app, str, x, y, 3);
        }
        else
        {
            drawString_sub(app, str, x, y, 2);
        }
    }

    /// <summary>
    /// Brings event character slots 0..makFlgCnt-1 in line with makFlgIdx, where a nonzero entry is
    /// an offset into the byte code describing the character and 0 means it should not exist. A
    /// live slot (gchr_flg bit 0) whose entry is 0 is removed, and a dead slot with data is
    /// created; other cases are left alone.
    /// </summary>
    void char_make_ctrl(GameLib app)
    {
        int dataIdx;
        int i;
        app.eveChrCnt = app.makFlgCnt;
        {
            i = 0;
            for (; i < app.eveChrCnt; ++i) 
            {
                dataIdx = app.makFlgIdx[i];
                if ((app.gchr_flg[(sbyte) i] & 1) != 0)
                {
                    if (dataIdx == 0)
                    {
                        app.gchr_flg[(sbyte) i] = 0;
                        // Clears the hit attributes over the character's old position and size,
                        // and marks the map for redraw.
                        set_hit_atr(app, app.gchr_old_x[(sbyte) i], app.gchr_old_y[(sbyte) i], app.gchr_atr_size_x[(sbyte) i], app.gchr_atr_size_y[(sbyte) i], false);
                        app.map_rewrite_flg = (sbyte) 1;
                        // Type 12 characters also get mini_map_point_set mode 1 at their current
                        // position, and move type 5 characters are released through
                        // kotei_flo_free.
                        if (app.gchr_char_type[(sbyte) i] == 12)
                        {
                            mini_map_point_set(app, app.gchr_x[(sbyte) i], app.gchr_y[(sbyte) i], app.gchr_atr_size_x[(sbyte) i], app.gchr_atr_size_y[(sbyte) i], (sbyte) 1);
                        }
                        if (app.gchr_move_type[(sbyte) i] == 5)
                        {
                            kotei_flo_free(app, (sbyte) i);
                        }
                    }
                }
                else if (dataIdx != 0)
                {
                    // Byte code layout from dataIdx: bytes 1 and 2, then byte 3 packing two 4-bit
                    // values (35 gives 2 and 3), x/y at 4 and 5, and bytes 6..15 as further
                    // arguments, with byte 14 passed before byte 13.
                    sbyte typeBits = (sbyte) get_byte_code(app, dataIdx + 3);
                    gchr_Chara(app, i, (short) get_byte_code(app, dataIdx + 4), (short) get_byte_code(app, dataIdx + 5), (sbyte) get_byte_code(app, dataIdx + 1), (sbyte) get_byte_code(app, dataIdx + 2), (sbyte) (typeBits >> 4 & 15), (sbyte) (typeBits & 15), (short) get_byte_code(app, dataIdx + 6), (short) get_byte_code(app, dataIdx + 7), (short) get_byte_code(app, dataIdx + 8), (short) get_byte_code(app, dataIdx + 9), (short) get_byte_code(app, dataIdx + 10), (sbyte) get_byte_code(app, dataIdx + 11), (sbyte) get_byte_code(app, dataIdx + 12), (sbyte) get_byte_code(app, dataIdx + 14), (short) get_byte_code(app, dataIdx + 13), (sbyte) get_byte_code(app, dataIdx + 15));
                }
            }
        }
    
        // con_mst_flg is reset on every call, even when eveChrCnt is 0 and the three make steps
        // are skipped.
        app.con_mst_flg = 0;
        if (app.eveChrCnt > 0)
        {
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
        }
    }

    /// <summary>
    /// Syncs the warp slots. The first makWorpCnt slots follow makWorpIdx the same way
    /// char_make_ctrl follows makFlgIdx, and the map's own warps from map_worp are placed once in
    /// the slots right after them. Positions and sizes are stored in pixels, at 60 per cell.
    /// </summary>
    void worp_make_ctrl(GameLib app)
    {
        int i;
        int dataIdx;
        int cellX;
        int cellY;
        int slot;
        int offX;
        int offY;
        // Resetting the count first keeps the map warps appended below out of this loop.
        app.worp_chr_cnt = app.makWorpCnt;
        i = 0;
        for (; i < app.worp_chr_cnt; ++i)
        {
            dataIdx = app.makWorpIdx[i];
            if (app.worp_flg[i] != 0)
            {
                if (dataIdx == 0)
                {
                    // Removal clears the flag and calls mini_map_point_set mode 1; only warps with
                    // an image force a map redraw.
                    app.worp_flg[i] = 0;
                    mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], (sbyte) 1);
                    if (app.worp_image_num[i] != 0)
                    {
                        app.map_rewrite_flg = (sbyte) 1;
                    }
                }
            }
            else if (dataIdx != 0)
            {
                cellX = get_byte_code(app, dataIdx + 4);
                cellY = get_byte_code(app, dataIdx + 5);
                app.worp_flg[i] = 1;
                app.worp_x[i] = (short) (cellX * 60);
                app.worp_y[i] = (short) (cellY * 60);
                app.worp_image_num[i] = (sbyte) get_byte_code(app, dataIdx + 1);
                app.worp_muki[i] = (sbyte) get_byte_code(app, dataIdx + 2);
                // Height comes from the low four bits of the map height grid at the warp's cell.
                app.worp_height[i] = (sbyte) (app.map_dat_height[cellX][cellY] & 15);
                app.worp_atr_size_x[i] = (short) (get_byte_code(app, dataIdx + 6) * 60);
                app.worp_atr_size_y[i] = (short) (get_byte_code(app, dataIdx + 7) * 60);
                // The destination offset is half of (byte 12 minus 1) cells in pixels, clamped at
                // 0 and rounded down to a whole cell. Example: byte 12 = 4 gives 3*60/2 = 90,
                // rounded to 60; 2 gives 30, rounded to 0; 0 gives -30, clamped to 0.
                offX = (get_byte_code(app, dataIdx + 12) - 1) * 60 / 2;
                offY = (get_byte_code(app, dataIdx + 13) - 1) * 60 / 2;
                if (offX < 0)
                {
                    offX = 0;
                }
                if (offY < 0)
                {
                    offY = 0;
                }
                offX = offX - offX % 60;
                offY = offY - offY % 60;
                // The destination cell from bytes 8 and 9 is stored in pixels plus the offset, and
                // bytes 10 and 11 are stored as signed bytes.
                app.worp_para[i][0] = get_byte_code(app, dataIdx + 8) * 60 + offX;
                app.worp_para[i][1] = get_byte_code(app, dataIdx + 9) * 60 + offY;
                app.worp_para[i][2] = (sbyte) get_byte_code(app, dataIdx + 10);
                app.worp_para[i][3] = (sbyte) get_byte_code(app, dataIdx + 11);
                // A fourth parameter of -49 gives a parameter count of 3; any other value gives 4.
                if (app.worp_para[i][3] == -49)
                {
                    app.worp_para_cnt[i] = (sbyte) 3;
                }
                else
                {
                    app.worp_para_cnt[i] = (sbyte) 4;
                }
                app.worp_map_name[i] = (sbyte) get_byte_code(app, dataIdx + 14);
                app.worp_bit_num[i] = (sbyte) get_byte_code(app, dataIdx + 15);
                // Only warps with a nonzero bit number get mini_map_point_set mode 2 when created.
                if (app.worp_bit_num[i] != 0)
                {
                    mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], (sbyte) 2);
                }
            }
        }
        // map_worp_make_flg makes the map warps get built once; later calls keep their slots as
        // they are.
        if (app.map_worp_make_flg == 0)
        {
            slot = app.worp_chr_cnt;
            i = 0;
            for (; i < app.map_worp_cnt; ++i)
            {
                app.worp_flg[slot] = (sbyte) 8;
                // Map warp cells are masked to 0..255 and scaled by map_cel_size, while sizes and
                // offsets still use 60 per cell.
                app.worp_x[slot] = (short) ((app.map_worp[i][0] & 255) * app.map_cel_size);
                app.worp_y[slot] = (short) ((app.map_worp[i][1] & 255) * app.map_cel_size);
                app.worp_image_num[slot] = (sbyte) 0;
                app.worp_muki[slot] = (sbyte) app.map_worp[i][2];
                app.worp_height[slot] = (sbyte) app.map_worp[i][5];
                app.worp_atr_size_x[slot] = (short) (app.map_worp[i][3] * 60);
                app.worp_atr_size_y[slot] = (short) (app.map_worp[i][4] * 60);
                offX = (app.map_worp[i][9] - 1) * 60 / 2;
                offY = (app.map_worp[i][10] - 1) * 60 / 2;
                if (offX < 0)
                {
                    offX = 0;
                }
                if (offY < 0)
                {
                    offY = 0;
                }
                offX = offX - offX % 60;
                offY = offY - offY % 60;
                app.worp_para[slot][0] = (app.map_worp[i][6] & 255) * app.map_cel_size + offX;
                app.worp_para[slot][1] = (app.map_worp[i][7] & 255) * app.map_cel_size + offY;
                app.worp_para[slot][2] = (sbyte) app.map_worp[i][2];
                // Map warps always have a parameter count of 3, no image, map name or bit number,
                // and a flag value of 8.
                app.worp_para_cnt[slot] = (sbyte) 3;
                app.worp_map_name[slot] = (sbyte) 0;
                app.worp_bit_num[slot] = (sbyte) 0;
                mini_map_point_set(app, app.worp_x[slot], app.worp_y[slot], app.worp_atr_size_x[slot], app.worp_atr_size_y[slot], (sbyte) 2);
                slot++;
            }
            app.map_worp_make_flg = (sbyte) 1;
        }
    
        // The count grows by map_worp_cnt on every call, including calls that skip the build, so
        // worp_chr_cnt covers both groups.
        app.worp_chr_cnt += app.map_worp_cnt;
    }

    /// <summary>
    /// Syncs the monster slots starting at mst_chr_idx against makMstIdx. Removal does not free a
    /// slot: it sets gchr_flg to 17, so bit 0 stays set, and sets gchr_flg2 bit 1 and type 2. Only
    /// a slot with that gchr_flg2 bit set can be rebuilt; rebuilding clears both flags and calls
    /// gchr_Chara from the byte code, with the last three arguments fixed at 0, -1 and 0.
    /// </summary>
    void sub_mst_make_ctrl(GameLib app)
    {
        int chr;
        int dataIdx;
        int i;
        app.mst_chr_cnt = app.makMstCnt;
        for (i = 0; i < app.mst_chr_cnt; ++i)
        {
            dataIdx = app.makMstIdx[i];
            chr = i + app.mst_chr_idx;
            // A removed slot keeps bit 0 but carries the gchr_flg2 bit, so this check stops it
            // from being removed again. A slot with neither bit set is left alone whatever
            // makMstIdx says.
            if ((app.gchr_flg[chr] & 1) != 0 && (app.gchr_flg2[chr] & 2) == 0)
            {
                if (dataIdx == 0)
                {
                    app.gchr_flg[chr] = (sbyte) 17;
                    app.gchr_flg2[chr] = (sbyte) 2;
                    app.gchr_char_type[chr] = (sbyte) 2;
                    app.map_rewrite_flg = (sbyte) 1;
                }
            }
            else if (dataIdx != 0 && (app.gchr_flg2[chr] & 2) != 0)
            {
                app.gchr_flg[chr] = (sbyte) 0;
                app.gchr_flg2[chr] = (sbyte) 0;
                sbyte typeBits = (sbyte) get_byte_code(app, dataIdx + 3);
                gchr_Chara(app, chr, (short) get_byte_code(app, dataIdx + 4), (short) get_byte_code(app, dataIdx + 5), (sbyte) get_byte_code(app, dataIdx + 1), (sbyte) get_byte_code(app, dataIdx + 2), (sbyte) (typeBits >> 4 & 15), (sbyte) (typeBits & 15), (short) get_byte_code(app, dataIdx + 6), (short) get_byte_code(app, dataIdx + 7), (short) get_byte_code(app, dataIdx + 8), (short) get_byte_code(app, dataIdx + 9), (short) get_byte_code(app, dataIdx + 10), (sbyte) get_byte_code(app, dataIdx + 11), (sbyte) get_byte_code(app, dataIdx + 12), (sbyte) 0, (short) -1, (sbyte) 0);
            }
        }
    }
}
