/*
 * Battle-side helpers that adjust item stock, apply drain and heal results, fill a party gauge and
 * scale normal and linked attack damage. item_chk keeps per-item counts in scr_flg and reports the
 * result through its return value, scr_flg[2] and scr_hensu[288]. Damage passes from
 * btl_damage_get through nor_atk_dam_chk_chk, which uses chr_wep_chk to test equipment.
 * renkei_dam_set then queues the hit display and sound through dam_draw_req_sub and the shared
 * req_dam_sound slots. tr_gauge_add and tr_gauge_draw share the gauge value in scr_hensu[393] and
 * its cap in scr_hensu[762].
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// flg 1 adds item_chk_cnt to the count and flg 0 subtracts it; both load the item name and
    /// category. flg 2 only checks the stock against item_chk_cnt. Returns 0 when the stock is
    /// empty, or under flg 2 when it is below item_chk_cnt. Otherwise it returns 1.
    /// </summary>
    private int item_chk(GameLib app, int num, int flg)
    {
        int item_no = num;
        int result = 1;
        int count = 0;
        int state = 0;
        int flg_base = 590;
        // With flg 1, an item number of 0 means the item is taken from scr_hensu[302], which is
        // cleared so it is used once.
        if (flg == 1 && num == 0)
        {
            num = app.scr_hensu[302];
            item_no = num;
            app.scr_hensu[302] = 0;
        }
        // Numbers from 302 up are stored from index 530, rebased to start at 0; lower numbers are
        // stored from index 590.
        if (num >= 302)
        {
            flg_base = 530;
            num -= 302;
        }
        if (flg == 1)
        {
            if (app.item_chk_cnt > 0)
            {
                // The have-list gets the item when its count was zero or the list lacks it. This
                // only applies to numbers below 70 or from 302 up.
                if (app.scr_flg[flg_base + num] == 0 || have_item_list_chk(app, item_no) == 0)
                {
                    if (item_no < 70 || item_no >= 302)
                    {
                        have_item_list_add(app, item_no);
                    }
                }

                // The stored byte is read through & 0xFF as unsigned before adding. For example, a
                // count of 95 plus 10 gives 105, which is clamped to 99.
                int new_count = (app.scr_flg[flg_base + num] & 0xFF) + app.item_chk_cnt;
                if (new_count > 99)
                {
                    new_count = 99;
                }

                app.scr_flg[flg_base + num] = (sbyte)new_count;
            }
        }
        else if (flg == 0 && app.item_chk_cnt > 0)
        {
            int new_count = (app.scr_flg[flg_base + num] & 0xFF) - app.item_chk_cnt;
            if (new_count <= 0)
            {
                app.scr_flg[flg_base + num] = 0;
                if (item_no < 70 || item_no >= 302)
                {
                    // The have-list is reset rather than having one entry removed, once an item in
                    // the listed ranges runs out.
                    have_item_list_reset(app);
                }
            }
            else
            {
                if (new_count > 99)
                {
                    new_count = 99;
                }

                app.scr_flg[flg_base + num] = (sbyte)new_count;
            }
        }

        if (flg != 2)
        {
            app.chrMakChk = true;
            if (japan)
            {
                app.code_put_work_str[0] = item_nam_tbl[item_no];
            }
            else
            {
                app.code_put_work_str[0] = e_item_nam_tbl[item_no];
            }

            int cat = 0;
            // cat ends one past the last category whose base in item_base_tbl is not above
            // item_no. Only the first five bases are checked.
            while (cat < 5)
            {
                if (item_no < item_base_tbl[cat])
                {
                    break;
                }

                cat++;
            }

            // The high byte holds the category index and the low byte the offset from that
            // category's base. An item 3 above the second base gives (1 << 8) | 3 = 259.
            app.scr_hensu[288] = (short)(((cat - 1) << 8) | (item_no - item_base_tbl[cat - 1]));
        }

        // scr_flg[2] gets 2 when the stock is at the 99 cap, 1 when some is held, and 0 when none
        // is.
        if (app.scr_flg[flg_base + num] >= 99)
        {
            state = 2;
        }
        else if (app.scr_flg[flg_base + num] > 0)
        {
            state = 1;
        }
        else
        {
            result = 0;
        }

        count = app.scr_flg[flg_base + num];
        if (flg == 2 && count < app.item_chk_cnt)
        {
            result = 0;
        }

        app.scr_flg[2] = (sbyte)state;
        // item_chk_cnt goes back to 1 after every call, so a caller that wants a different amount
        // must set it right before calling.
        app.item_chk_cnt = 1;
        return result;
    }

    private void draw_item_bar_sub(GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
    {
    }

    private void cur_disp(GameLib app, int x, int y, int wh, int ht, int mode)
    {
    }

    /// <summary>
    /// Looks up the effect for a skill index in a fixed pair table. The first match wins and 0 is
    /// returned for a skill not listed.
    /// </summary>
    private int drain_heal_efe_get(int skl_idx)
    {
        int result = 0;
        int[][] table = new int[10][]
        {
            new int[2] { KEY_DIR_16, KEY_DIR_10 },
            new int[2] { KEY_DIR_MOVE, KEY_DIR_10 },
            new int[2] { 113, KEY_DIR_10 },
            new int[2] { 119, KEY_DIR_SC_DN },
            new int[2] { 125, KEY_DIR_10 },
            new int[2] { 130, 106 },
            new int[2] { 143, KEY_DIR_29 },
            new int[2] { 226, KEY_DIR_10 },
            new int[2] { 227, KEY_DIR_10 },
            new int[2] { 273, KEY_DIR_10 },
        };
        foreach (int[] entry in table)
        {
            if (entry[0] == skl_idx)
            {
                result = entry[1];
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Handles the pending btl_damage_point for skills whose column 8 is KEY_DIR_11. It negates the
    /// value into a drain amount and spreads it over the acting character's side, or plays the
    /// effect on the actor alone. btl_damage_point and btlaniTime are cleared at the end on every
    /// path.
    /// </summary>
    private void stat_chg_draw(GameLib app, int idx, int damage)
    {
        int tgt = 0;
        int ref_ofs = 0;
        int living = 0;
        int ofs = 0;
        int part;
        int drain = app.btl_damage_point * -1;
        app.btl_pha = 32;
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11)
        {
            app.Attack_Target = shared_data.btl_act_que_tbl[0];
            // Column 11 of 4 or more spreads the amount over every character on the actor's own
            // side. Players occupy indices below btl_ply_max and enemies the rest up to
            // btl_chr_max.
            if (skill_data_tbl[app.skillIdxSta][11] >= 4)
            {
                tgt = 0;
                int tgt_end = shared_data.btl_ply_max;
                ref_ofs = 0;
                ofs = 0;
                living = living_chr_get(app, 0);
                if (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max)
                {
                    tgt = shared_data.btl_ply_max;
                    tgt_end = app.btl_chr_max;
                    living = living_chr_get(app, 1);
                }

                for (; tgt < tgt_end; tgt++)
                {
                    int chr = tgt;
                    ofs = 0;
                    // A reflected target is swapped for the actor. Each reflection adds 10 to ofs,
                    // which staggers the effect, number and sound requests.
                    if (reflect_chk(app, idx) != 0 && tgt != shared_data.btl_act_que_tbl[0] && app.btl_com_dat == 2)
                    {
                        app.btl_ref_draw_time[chr] = 6;
                        chr = shared_data.btl_act_que_tbl[0];
                        ref_ofs += 10;
                        ofs = ref_ofs;
                    }

                    if (app.btl_chr_hp[chr] <= 0 || (app.btl_chr_flg[chr] & 0x80000L) != 0L)
                    {
                        continue;
                    }

                    if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
                    {
                        Vector3 zero = Vector3.zero;
                        int[] efe_v = new int[3] { 0, 0, 0 };
                        efe_pos_set(app, chr, 0, efe_v);
                        app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), efe_v[0], efe_v[1], efe_v[2], chr + 1, KEY_DIR_11 + ofs, btl_efe_size_get(app, chr), zero, Vector3.zero);
                    }

                    if (ace_shade_chk(app, chr) == 0 && drain != 0 && (app.btl_chr_flg[chr] & 0x1000000) == 0L)
                    {
                        if (skill_data_tbl[app.skillIdxSta][11] == 5)
                        {
                            // Column 11 of 5 draws a tenth of the per-target share with mode 1.
                            // For example, a drain of 400 over 3 living gives 400 / 10 / 3 = 13.
                            part = drain / 10 / living;
                            if (part <= 0)
                            {
                                part = 1;
                            }

                            dam_draw_req(app, chr, part, 1, KEY_DIR_8, KEY_DIR_12 + ofs);
                            continue;
                        }

                        // The amount is divided by the living count from living_chr_get. Any
                        // result of 0 or below, including from a negative drain, is raised to 1.
                        part = drain / living;
                        if (part <= 0)
                        {
                            part = 1;
                        }

                        dam_draw_req(app, chr, part, 0, KEY_DIR_8, KEY_DIR_12 + ofs);
                        if (skill_data_tbl[app.skillIdxSta][11] == 6)
                        {
                            // Column 11 of 6 adds a second number of a quarter share with mode 1.
                            // For example, 400 over 3 living gives 133 >> 2 = 33.
                            part = drain / living >> 2;
                            if (part <= 0)
                            {
                                part = 1;
                            }

                            dam_draw_req(app, chr, part, 1, KEY_DIR_8, KEY_DIR_22 + ofs);
                        }

                        continue;
                    }

                    // Shielded or flagged targets, or a zero drain, still get a request with 0 so
                    // a number is shown.
                    dam_draw_req(app, chr, 0, 0, KEY_DIR_8, KEY_DIR_12 + ofs);
                }

                if (drain > 0)
                {
                    // The sound uses the ofs left by the last target handled.
                    snd_req_set(app, KEY_DIR_10, KEY_DIR_12 + ofs);
                }

                drain_dam_set(app, 18 + app.damage_wait, 1);
            }

            // Column 11 of 3 plays the effect and sound on the actor alone.
            if (skill_data_tbl[app.skillIdxSta][11] == 3)
            {
                if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
                {
                    Vector3 zero = Vector3.zero;
                    int[] efe_v = new int[3] { 0, 0, 0 };
                    efe_pos_set(app, shared_data.btl_act_que_tbl[0], 0, efe_v);
                    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), efe_v[0], efe_v[1], efe_v[2], shared_data.btl_act_que_tbl[0] + 1, KEY_DIR_12, btl_efe_size_get(app, shared_data.btl_act_que_tbl[0]), zero, Vector3.zero);
                }

                snd_req_set(app, KEY_DIR_10, KEY_DIR_12);
                drain = 0;
            }
            else if (drain > 0 && living == 0)
            {
                if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
                {
                    Vector3 zero = Vector3.zero;
                    int[] efe_v = new int[3] { 0, 0, 0 };
                    efe_pos_set(app, shared_data.btl_act_que_tbl[0], 0, efe_v);
                    app.battle_efe_idx = (short)effect_request(drain_heal_efe_get(app.skillIdxSta), efe_v[0], efe_v[1], efe_v[2], shared_data.btl_act_que_tbl[0] + 1, KEY_DIR_12, btl_efe_size_get(app, shared_data.btl_act_que_tbl[0]), zero, Vector3.zero);
                }

                snd_req_set(app, KEY_DIR_10, KEY_DIR_12);
            }
        }

        app.btlaniTime = 0;
        app.btl_damage_point = 0;
    }

    /// <summary>
    /// The gain only applies when player_num_get reports more than 4. Each of the two slots in
    /// scr_hensu[273] and [274] holding equipment 282 adds one to the multiplier; slot 274 is
    /// skipped when it is -1.
    /// </summary>
    private void tr_gauge_add(GameLib app, int add)
    {
        if (player_num_get(app) <= 4)
        {
            return;
        }

        int mult = 1;
        if (app.scr_hensu[466 + app.scr_hensu[273]] == 282)
        {
            mult++;
        }

        if (app.scr_hensu[274] != -1 && app.scr_hensu[466 + app.scr_hensu[274]] == 282)
        {
            mult++;
        }

        // btl_jinkei_type 3 raises the gain by half. For example, add 4 with multiplier 2 gives 4
        // * 2 * 150 / 100 = 12, and the total is then capped at scr_hensu[762].
        if (app.btl_jinkei_type == 3)
        {
            app.scr_hensu[393] += (short)(add * mult * 150 / 100);
        }
        else
        {
            app.scr_hensu[393] += (short)(add * mult);
        }

        if (app.scr_hensu[393] > app.scr_hensu[762])
        {
            app.scr_hensu[393] = app.scr_hensu[762];
        }
    }

    private void tr_gauge_draw(GameLib app, int x, int y, int icd)
    {
        int col1 = 16711680;
        int col2 = 16776960;
        // When the gauge is at its cap, both colours switch to 0xFFFFFF for 6 of every 12 ticks of
        // sysTim, making it flash.
        if (app.scr_hensu[393] == app.scr_hensu[762] && app.sysTim % 12 < 6)
        {
            col1 = (col2 = 16777215);
        }

        // Each channel is scaled by icd percent. For example, a channel of 255 at icd 50 becomes
        // 127.
        int r1 = (col1 >> 16 & 0xFF) * icd / 100;
        int g1 = (col1 >> 8 & 0xFF) * icd / 100;
        int b1 = (col1 & 0xFF) * icd / 100;
        int r2 = (col2 >> 16 & 0xFF) * icd / 100;
        int g2 = (col2 >> 8 & 0xFF) * icd / 100;
        int b2 = (col2 & 0xFF) * icd / 100;
        // The gauge value times 3 is added to 53 to give the end value passed to fillCirclePoly2,
        // so the drawn arc grows with the gauge.
        float angle = app.scr_hensu[393] * 3f;
        fillCirclePoly2(68, 68, x + 71, y + 71, 0, (r1 << 16) + (g1 << 8) + b1, (r2 << 16) + (g2 << 8) + b2, 0f, 53f + angle, 0);
    }

    /// <summary>
    /// Runs once until res_bonus_end_flg is cleared elsewhere. It counts players alive with
    /// btl_chr_turn 0, then calls tr_gauge_add once for each of them with twice that count. For
    /// example, 3 such players give three gains of 6.
    /// </summary>
    private void bskill_bonus(GameLib app)
    {
        int i;
        int alive = 0;
        if (!app.res_bonus_end_flg)
        {
            app.res_bonus_end_flg = true;
            i = 0;
            while (i < shared_data.btl_ply_max)
            {
                if (app.btl_chr_hp[i] > 0 && app.btl_chr_turn[i] == 0)
                {
                    alive++;
                }

                i++;
            }

            if (alive > 0)
            {
                i = 0;
                while (i < shared_data.btl_ply_max)
                {
                    if (app.btl_chr_hp[i] > 0 && app.btl_chr_turn[i] == 0)
                    {
                        tr_gauge_add(app, 2 * alive);
                    }

                    i++;
                }
            }
        }
    }

    /// <summary>
    /// The combo counter rises by 4 when ace_soubi_chk finds equipment 284 on the character,
    /// otherwise by 1. It is capped at 999.
    /// </summary>
    private void skl_combo_num_add(GameLib app, int idx)
    {
        if (ace_soubi_chk(app, idx, 284) != 0)
        {
            app.skl_combo_num += 4;
        }
        else
        {
            app.skl_combo_num++;
        }

        if (app.skl_combo_num > 999)
        {
            app.skl_combo_num = 999;
        }
    }

    /// <summary>
    /// Returns 1 when the weapon in the character's slot equals wep_no, and always returns 0 for
    /// enemies. bcombo_num_idx 2 or 3 redirects the check to slot 4 or 5.
    /// </summary>
    private int chr_wep_chk(GameLib app, int idx, int wep_no)
    {
        int hit = 0;
        if (idx < shared_data.btl_ply_max)
        {
            if (app.bcombo_num_idx == 2)
            {
                idx = 4;
            }
            else if (app.bcombo_num_idx == 3)
            {
                idx = 5;
            }

            if (app.scr_hensu[514 + app.scr_hensu[269 + idx]] == wep_no)
            {
                hit++;
            }
        }

        return hit;
    }

    /// <summary>
    /// Works like chr_wep_chk but reads the table at scr_hensu offset 522 instead of 514.
    /// </summary>
    private int chr_amr_chk(GameLib app, int idx, int amr_no)
    {
        int hit = 0;
        if (idx < shared_data.btl_ply_max)
        {
            if (app.bcombo_num_idx == 2)
            {
                idx = 4;
            }
            else if (app.bcombo_num_idx == 3)
            {
                idx = 5;
            }

            if (app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no)
            {
                hit++;
            }
        }

        return hit;
    }

    /// <summary>
    /// Builds the item-effect message from the name table that matches the language. A nonzero mode
    /// logs it through btl_msg_log_set2, and mode 0 logs it through btl_msg_log_set with an empty
    /// second line.
    /// </summary>
    private void item_kouka_msg_set(GameLib app, int item_no, int mode)
    {
        string text;
        if (japan)
        {
            text = item_nam_tbl[item_no] + "の効果発動！";
        }
        else
        {
            text = e_item_nam_tbl[item_no] + "的效果发动！               ";
        }

        if (mode != 0)
        {
            btl_msg_log_set2(app, text, 28);
        }
        else
        {
            btl_msg_log_set(app, text, string.Empty, 28);
        }
    }

    /// <summary>
    /// Scales a normal attack's damage by status flags, weapon, equipment and target. The math runs
    /// in a long so that chained multipliers do not wrap before the final cast.
    /// </summary>
    private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage)
    {
        int rate = 33;
        long dmg = damage;
        int base_dmg = damage;
        if ((app.btl_chr_flg2[idx] & 0x2000) != 0)
        {
            dmg *= 4L;
        }
        else if ((app.btl_chr_flg2[idx] & 0x20000000) != 0)
        {
            dmg *= 3L;
        }

        // srnd is only drawn when weapon 103 or 144 is checked, so the random sequence depends on
        // the equipment. Weapon 103 gives a 33% chance of ten times the damage and otherwise a
        // tenth.
        if (chr_wep_chk(app, idx, 103) != 0)
        {
            if (srnd(app) % 100 < rate)
            {
                dmg *= 10L;
            }
            else
            {
                dmg /= 10L;
            }
        }
        else if (chr_wep_chk(app, idx, 122) != 0)
        {
            dmg *= 3L;
        }
        else if (chr_wep_chk(app, idx, 144) != 0 && srnd(app) % 100 < rate)
        {
            dmg *= 6L;
            item_kouka_msg_set(app, 144, 1);
        }

        // Weapons 83 and 104 halve the damage when the target's btl_chr_pos is nonzero.
        if ((chr_wep_chk(app, idx, 83) != 0 || chr_wep_chk(app, idx, 104) != 0) && shared_data.btl_chr_pos[tag] != 0 && dmg > 1)
        {
            dmg /= 2L;
        }

        if (ace_soubi_chk(app, idx, 299) != 0)
        {
            // Equipment 299 multiplies the damage by fast_emy_num plus 2.
            dmg *= app.fast_emy_num + 2;
        }

        if (dmg > 1)
        {
            if (idx < shared_data.btl_ply_max)
            {
                // This reads scr_hensu[269 + idx] directly, without the bcombo_num_idx redirection
                // used in chr_wep_chk.
                if (app.scr_hensu[269 + idx] == 0)
                {
                    dmg /= 2L;
                }
            }
            else if (app.btl_chr_img_no[idx] == 20)
            {
                // An enemy with image 20 takes 1.5 times the damage on odd turns or when bit 8 of
                // other_flg is set, and 0.75 times otherwise.
                if (app.btl_chr_turn[idx] % 2 != 0 || (app.other_flg & 8) != 0)
                {
                    dmg += dmg / 2;
                }
                else
                {
                    dmg -= dmg / 4;
                }
            }
        }

        damage = (int)dmg;
        damage = damage_counter_stop(app, damage, 0);
        // Nonzero input never drops below 1 after damage_counter_stop. For example, 100 under flag
        // 0x2000 with weapon 122 becomes 100 * 4 * 3 = 1200, then 600 for a player whose slot
        // value is 0.
        if (base_dmg != 0 && damage <= 0)
        {
            damage = 1;
        }

        return damage;
    }

    /// <summary>
    /// Adds the hits of each player linked to tag through renkei_atk_chr_idx. It skips the acting
    /// character. Returns 1 if any linked player hit.
    /// </summary>
    private int renkei_dam_set(GameLib app, int tag)
    {
        int result = 0;
        app.dam_draw_position = 1;
        int snd_wait = 12;
        if (!app.btl_auto_flg_chg_chk_flg && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
        {
            snd_wait = 8;
        }

        for (int i = 0; i < shared_data.btl_ply_max; i++)
        {
            if ((app.btl_chr_flg2[i] & 0x80000) == 0 || app.renkei_atk_chr_idx[i] != tag || i == shared_data.btl_act_que_tbl[0])
            {
                continue;
            }

            // The linked hit starts from half of btl_damage_get before the normal-attack scaling.
            int raw_dmg = btl_damage_get(app, i, tag, 0) >> 1;
            int dmg = nor_atk_dam_chk_chk(app, i, tag, raw_dmg);
            int hits = 1;
            // A slot value of 0 halves the damage in nor_atk_dam_chk_chk and here gives two hits
            // instead of one.
            if (dmg > 1 && app.scr_hensu[269 + i] == 0)
            {
                hits = 2;
            }

            if (!app.renkei_atk_hit_flg[i])
            {
                dmg = 0;
            }
            else
            {
                if (dmg <= 0)
                {
                    dmg = 1;
                }

                result = 1;
            }

            int base_dmg = dmg;
            for (int j = 0; j < hits; j++)
            {
                // dam_draw_req_sub's return replaces dmg, so dmg is reset to base_dmg at the end
                // of each pass.
                dmg = dam_draw_req_sub(app, tag, dmg, snd_wait, 2);
                if (dmg != 0 && non_death_chk(app, tag) == 0)
                {
                    app.dam_keep_tbl[tag] += dmg;
                    // When the damage kept for tag reaches its HP, over_kill_num for tag is
                    // incremented.
                    if (app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag])
                    {
                        app.over_kill_num[tag]++;
                    }

                    skl_combo_num_add(app, i);
                }

                // The first free (-1) of the 180 req_dam_sound slots takes this wait, and
                // snd_set_idx_max tracks one past the highest slot used. When no slot is free, no
                // sound is queued.
                for (int k = 0; k < 180; k++)
                {
                    if (shared_data.req_dam_sound[k] == -1)
                    {
                        shared_data.req_dam_sound[k] = (short)snd_wait;
                        if (app.snd_set_idx_max < k + 1)
                        {
                            app.snd_set_idx_max = (short)(k + 1);
                        }

                        break;
                    }
                }

                // In effect mode the first wait is 8 and later ones step by 12; otherwise they
                // start at 12 and step by 8.
                if (!app.btl_auto_flg_chg_chk_flg && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
                {
                    snd_wait += 12;
                }
                else
                {
                    snd_wait += 8;
                }

                app.dam_draw_position++;
                // The number position cycles through 0 to 6, running 2, 3, ... 6, 0, 1 from its
                // starting value of 1.
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }

                dmg = base_dmg;
            }
        }

        return result;
    }
}
