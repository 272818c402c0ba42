public partial class gameSystem
{
    /// <summary>
    /// Works out one hit's amount for use_idx striking target_idx, returning early for a miss,
    /// fixed-value skills and percentage skills, and otherwise running the mind-based formula (mode
    /// not 0) or the attack-based one (mode 0). The formula result then passes through
    /// zoku_hosei_chk, a critical or normal spread, guard subtraction, halving, clamping, and
    /// finally a sign flip when heel_flg is set.
    /// </summary>
    private int btl_damage_get(GameLib app, int use_idx, int target_idx, int mode)
    {
        // Each stat is the base array plus its second array. Target defense and magic defense
        // always come from target_idx, even when the combo block below replaces the attacker's
        // stats.
        int defense = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int mind = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
        int magicDefense = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
        int damage = 0;
        // guard starts as the target's vit for the attack formula; the mind formula replaces it
        // with magic defense before the later subtraction.
        int guard = app.btl_chr_vit[target_idx];
        int memberIdx = 0;
        int attack = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
        // From bcombo_num_idx 2 upward, the attacker's mind and attack come from scr_hensu for the
        // member stored at slot 273 + (bcombo_num_idx - 2), for example slot 274 when
        // bcombo_num_idx is 3. The use_idx arrays are not used for these two stats in that case.
        if (app.bcombo_num_idx >= 2)
        {
            int comboMember = app.scr_hensu[273 + (app.bcombo_num_idx - 2)];
            mind = app.scr_hensu[498 + comboMember] + app.scr_hensu[586 + comboMember] + app.scr_hensu[952 + comboMember];
            attack = app.scr_hensu[474 + comboMember] + app.scr_hensu[562 + comboMember] + app.scr_hensu[928 + comboMember] + app.scr_hensu[968 + comboMember];
            int comboDefense = app.scr_hensu[490 + comboMember] + app.scr_hensu[570 + comboMember] + app.scr_hensu[936 + comboMember] + app.scr_hensu[976 + comboMember];
            // Each bonus adds a truncated tenth, so a mind of 57 becomes 62. Type 14 raises attack
            // for members 0, 4 and 5 and mind for all other members.
            if (app.btl_jinkei_type == 2)
            {
                mind += mind / 10;
            }
            else if (app.btl_jinkei_type == 14)
            {
                if (comboMember == 0 || comboMember == 4 || comboMember == 5)
                {
                    attack += attack / 10;
                }
                else
                {
                    mind += mind / 10;
                }
            }
            else if (app.btl_jinkei_type == 0)
            {
                comboDefense += comboDefense / 10;
            }
            // A value of 70 or more indexes wep_str_tbl from 70, so 73 reads wep_str_tbl[3]. The
            // 190 test below indexes amr_def_tbl the same way.
            if (app.scr_hensu[514 + comboMember] >= 70)
            {
                attack += wep_str_tbl[app.scr_hensu[514 + comboMember] - 70];
            }
            if (app.scr_hensu[522 + comboMember] >= 190)
            {
                comboDefense += amr_def_tbl[app.scr_hensu[522 + comboMember] - 190];
            }
            // comboDefense is only ever read here: with ace_soubi_chk 295 the whole boosted total
            // is added to attack, while the target's defense stays unchanged.
            if (ace_soubi_chk(app, comboMember, 295) != 0)
            {
                attack += comboDefense;
            }
        }
        // For commands 9 and 2 with skillIdxSta 172 or higher, the caller's mode is ignored: it
        // becomes 1 when skill column 9 is 118 or the command is 2, and 0 otherwise.
        if ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && app.skillIdxSta >= 172)
        {
            mode = 0;
            if (skill_data_tbl[app.skillIdxSta][9] == 118 || app.btl_com_dat == 2)
            {
                mode = 1;
            }
        }
        // In mode 0, a target with base defense at or below -1 is treated specially. An attack
        // that is not critical (no SYS_KEY_BUTTON_ON, renkei_atk_clr_flg or nor_atk_cri_flg)
        // misses 70% of the time and otherwise returns exactly 1. Weapon 86 under command 1 gets
        // past this rule with defense set to 100.
        if (mode == 0)
        {
            if (app.btl_chr_def[target_idx] <= -1)
            {
                if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx])
                {
                    if (chr_wep_chk(app, use_idx, 86) != 0 && app.btl_com_dat == 1)
                    {
                        defense = 100;
                    }
                    else
                    {
                        int result = 1;
                        if (srnd(app) % 100 < 70)
                        {
                            app.attack_hit_flg = false;
                            result = 0;
                        }
                        return result;
                    }
                }
                else
                {
                    // A critical hit replaces the negative defense with a flat 100 instead of
                    // adding to it, so the attack-squared division below has a positive divisor.
                    defense = 100;
                }
            }
        }
        else if (app.btl_chr_def[target_idx] == -1)
        {
            // In a nonzero mode only a defense of exactly -1 triggers the 70% miss and the fixed
            // result of 1; other negative values fall through to the mind formula, which does not
            // read defense.
            int result = 1;
            if (srnd(app) % 100 < 70)
            {
                app.attack_hit_flg = false;
                result = 0;
            }
            return result;
        }

        // Percentage skills: KEY_DIR_26 always applies, while 186 applies only when a roll falls
        // below column KEY_DIR_1. If result is still 0 afterwards and no return below is taken,
        // control falls through to the normal formulas after the if/else.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 || skill_data_tbl[app.skillIdxSta][8] == 186)
        {
            int result = 0;
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 || srnd(app) % 100 < skill_data_tbl[app.skillIdxSta][KEY_DIR_1])
            {
                result = skill_data_tbl[app.skillIdxSta][7];
                if (skill_data_tbl[app.skillIdxSta][11] == 2)
                {
                    // Column 11 equal to 2 sets the target's remaining HP to a fraction of max:
                    // with max 1000, column KEY_DIR_0 at 25 and current HP 800, result is 800 -
                    // 250 = 550.
                    result = app.btl_chr_hp_max[target_idx] * skill_data_tbl[app.skillIdxSta][KEY_DIR_0] / 100;
                    app.dam_limit_flg = true;
                    result = app.btl_chr_hp_write[target_idx] - result;
                }
                else
                {
                    if (skill_data_tbl[app.skillIdxSta][11] == 1)
                    {
                        // Column 11 equal to 1 takes the percentage from column KEY_DIR_1 instead
                        // of column 7. With 800 HP and 30 percent, 800 * 30 / 100 = 240 goes to
                        // damage_counter_stop.
                        result = skill_data_tbl[app.skillIdxSta][KEY_DIR_1];
                    }
                    int hp = app.btl_chr_hp_write[target_idx];
                    result = hp * result / 100;
                    result = damage_counter_stop(app, result, 0);
                }
                // Without btl_esc_flg, enemies (index btl_ply_max and up) take nothing from these
                // skills. A party target with flag bit 1 takes half.
                if (!app.btl_esc_flg && target_idx >= shared_data.btl_ply_max)
                {
                    result = 0;
                }
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < shared_data.btl_ply_max)
                {
                    result /= 2;
                }
            }
            // KEY_DIR_26 with column 11 equal to 0 returns even a 0. Any other zero result drops
            // into the regular damage calculation.
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 && skill_data_tbl[app.skillIdxSta][11] == 0)
            {
                return result;
            }
            if (result != 0)
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 186)
                {
                    app.half_dam_hit_flg = true;
                }
                return result;
            }
        }
        else
        {
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28)
            {
                app.dam_limit_flg = true;
                // KEY_DIR_28 deals twice the user's own current HP, for example 450 becomes 900.
                // Column 9 at 160 without btl_esc_flg halves it back to 450.
                damage = app.btl_chr_hp_write[use_idx] << 1;
                if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg)
                {
                    damage >>= 1;
                }
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP)
            {
                app.dam_limit_flg = true;
                if (skill_data_tbl[app.skillIdxSta][11] == 0)
                {
                    return 12800;
                }
                return 25600;
            }
            // Column 7 plus srnd modulo column 11; column 11 is the divisor, so it must not be 0.
            if (skill_data_tbl[app.skillIdxSta][8] == 136)
            {
                damage = skill_data_tbl[app.skillIdxSta][7];
                damage += srnd(app) % skill_data_tbl[app.skillIdxSta][11];
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 196)
            {
                // When srnd is non-negative this lands between -99999 and 99998, and it returns
                // without clamping or heel handling.
                damage = -99999 + srnd(app) % 199998;
                app.dam_limit_flg = true;
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 203)
            {
                // Column 11 times the sum of two hundreds digits: acting HP 2345 gives 3,
                // btl_keep_sp 670 gives 6, so column 11 at 100 yields 900.
                damage = skill_data_tbl[app.skillIdxSta][11] * (app.btl_chr_hp_write[shared_data.btl_act_que_tbl[0]] % 1000 / 100 + app.btl_keep_sp % 1000 / 100);
                app.dam_limit_flg = true;
                return damage;
            }
            // Leaves the target at 1 HP (current HP - 1). Enemies get this only under btl_esc_flg;
            // otherwise they take 0.
            if (skill_data_tbl[app.skillIdxSta][8] == 70)
            {
                int result = 0;
                app.dam_limit_flg = true;
                if (app.btl_esc_flg || target_idx < shared_data.btl_ply_max)
                {
                    result = app.btl_chr_hp_write[target_idx] - 1;
                }
                return result;
            }
        }

        if (mode != 0)
        {
            // The mind formula starts from column 7 percent of mind. Column 9 at 112 instead rolls
            // a rate from column 7 up to below column KEY_DIR_1, so those two columns must differ.
            // The 185 skills switch to column 11 when the target's flg2 bit 4 is set.
            int rate = skill_data_tbl[app.skillIdxSta][7];
            if (skill_data_tbl[app.skillIdxSta][9] == 112)
            {
                rate = srnd(app) % (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] - skill_data_tbl[app.skillIdxSta][7]) + skill_data_tbl[app.skillIdxSta][7];
            }
            else if (skill_data_tbl[app.skillIdxSta][8] == 185 || skill_data_tbl[app.skillIdxSta][9] == 185)
            {
                if ((app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    rate = skill_data_tbl[app.skillIdxSta][11];
                }
            }
            damage = mind * rate / 100;
            // ratio is how far mind exceeds magic defense, as a percentage of mind, so mind must
            // not be 0. Mind 200, rate 100 and magic defense 150 give 200 + 200 * 25 / 100 = 250.
            // Magic defense 500 gives -150, which is clamped to -50 (result 100) only for enemy
            // targets; a party target gets 200 - 300 = -100.
            int ratio = (mind - magicDefense) * 100 / mind;
            if (ratio < -50 && target_idx >= shared_data.btl_ply_max)
            {
                ratio = -50;
            }
            damage += damage * ratio / 100;
            app.dam_limit_flg = true;
            guard = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
        }
        else
        {
            // Attack squared over defense: 120 * 120 / 80 = 180. Defense must be nonzero here.
            damage = attack * attack / defense;
            app.dam_limit_flg = true;
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
            if (use_idx < shared_data.btl_ply_max)
            {
                // The left operand of || is tested first, so a negative scr_hensu[514 + memberIdx]
                // never indexes item_dat_tbl. Each side at position 1 cuts 20% in turn: 180
                // becomes 144, then 144 - 28 = 116.
                memberIdx = app.scr_hensu[269 + use_idx];
                if (app.scr_hensu[514 + memberIdx] < 0 || ((app.btl_chr_flg2[use_idx] & 1073741824) == 0 && item_dat_tbl[app.scr_hensu[514 + memberIdx]][1] != 1))
                {
                    if (shared_data.btl_chr_pos[use_idx] == 1)
                    {
                        damage -= damage / 5;
                    }
                    if (shared_data.btl_chr_pos[target_idx] == 1)
                    {
                        damage -= damage / 5;
                    }
                }
                if (target_idx < shared_data.btl_ply_max)
                {
                    // A party member hitting a party member deals a fifth of the result.
                    damage /= 5;
                }
            }
            else
            {
                // Enemy attackers always take the position cuts, with no equipment test.
                if (shared_data.btl_chr_pos[use_idx] == 1)
                {
                    damage -= damage / 5;
                }
                if (shared_data.btl_chr_pos[target_idx] == 1)
                {
                    damage -= damage / 5;
                }
            }
        }
        // zoku_hosei_chk runs for commands 9 and 2 and for every nonzero mode; mode 0 under other
        // commands skips it.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            damage = zoku_hosei_chk(app, use_idx, target_idx, damage);
        }

        // The critical test mirrors the one near the top. A critical adds 50% and then a spread of
        // up to a tenth either way: 200 becomes 300, then shifts by -30 to +30 for a non-negative
        // srnd. It queues a zero-amount draw request with flg 3 and time 4 for the target.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx])
        {
            damage += damage / 2;
            // The modulus damage / 10 * 2 + 1 is always odd, so it is never zero, even for small
            // or negative damage.
            int spread = srnd(app) % (damage / 10 * 2 + 1) - damage / 10;
            damage += spread;
            if (target_idx < shared_data.btl_ply_max)
            {
                // Only party targets subtract guard: a quarter of it on a critical, a fifth
                // otherwise.
                damage -= guard / 4;
            }
            dam_draw_req(app, target_idx, 0, 3, 4, 0);
        }
        else
        {
            int spread = srnd(app) % (damage / 10 * 2 + 1) - damage / 10;
            damage += spread;
            if (target_idx < shared_data.btl_ply_max)
            {
                damage -= guard / 5;
            }
        }
        // Party targets with flag bit 1 take half, as in the percentage-skill path.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < shared_data.btl_ply_max)
        {
            damage >>= 1;
        }
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11)
        {
            // For KEY_DIR_11 skills, column 11 equal to 0 or 3 and up clamps damage between 1 and
            // the target's current HP. Column 11 equal to 1 quarters the damage and clamps it
            // between 1 and current SP. Column 11 equal to 2 stays unclamped. Every other skill
            // goes through damage_counter_stop instead.
            if (skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] >= 3)
            {
                if (app.btl_chr_hp_write[target_idx] < damage)
                {
                    damage = app.btl_chr_hp_write[target_idx];
                }
                else if (damage <= 0)
                {
                    damage = 1;
                }
            }
            else if (skill_data_tbl[app.skillIdxSta][11] == 1)
            {
                damage /= 4;
                if (app.btl_chr_sp_write[target_idx] < damage)
                {
                    damage = app.btl_chr_sp_write[target_idx];
                }
                else if (damage <= 0)
                {
                    damage = 1;
                }
            }
        }
        else
        {
            damage = damage_counter_stop(app, damage, 0);
        }
        // heel_flg is cleared once used, so it flips the sign of a single result only.
        if (app.heel_flg)
        {
            damage *= -1;
            app.heel_flg = false;
        }
        return damage;
    }

    private int zoku_hosei_chk(GameLib app, int use_idx, int target_idx, int damage)
    {
        int array_idx;
        // Each row pairs a skill bit (index 0) with the enemy zoku value it matches (index 1): bit
        // 1 matches zoku 2, and bit 2 matches zoku 1. Columns 2 and 3 are never read.
        int[][] affinity = new int[][]
        {
            new int[] { 1, 2, 1, 2 },
            new int[] { 2, 1, 2, 1 }
        };
        // Only enemy targets with a nonzero btl_mst_zoku and a skill with a nonzero column 1
        // qualify. A target holds one zoku value, so at most one row can match per call.
        if (skill_data_tbl[app.skillIdxSta][1] != 0 && target_idx >= shared_data.btl_ply_max && app.btl_mst_zoku[target_idx - shared_data.btl_ply_max] != 0)
        {
            for (array_idx = 0; array_idx < 2; array_idx++)
            {
                if ((skill_data_tbl[app.skillIdxSta][1] & affinity[array_idx][0]) != 0 && app.btl_mst_zoku[target_idx - shared_data.btl_ply_max] == affinity[array_idx][1])
                {
                    if (skill_data_tbl[app.skillIdxSta][8] == 109)
                    {
                        // Skill 109 raises damage by column 11 percent; all others add a quarter,
                        // so 400 becomes 500.
                        damage += damage * skill_data_tbl[app.skillIdxSta][11] / 100;
                    }
                    else
                    {
                        damage += damage >> 2;
                    }
                }
            }
        }
        return damage;
    }

    /// <summary>
    /// Lets other party members join an attack on tag, each with a KEY_DIR_28 percent chance, and
    /// returns how many joined. other_flg and atk_btl_wait are saved at entry and restored before
    /// returning, so the joiners' own hit checks leave the main attack's state as it was.
    /// </summary>
    private int renkei_set(GameLib app, int tag)
    {
        int count = 0;
        short other_flg = app.other_flg;
        sbyte atk_btl_wait = app.atk_btl_wait;
        app.atk_btl_wait = KEY_DIR_0;
        for (int chr = 0; chr < shared_data.btl_ply_max; chr++)
        {
            // A member qualifies only if it is not the acting member (queue head) and not tag, is
            // alive, has ace_soubi_chk 275, has vector 0, and has the listed stat and flag bits
            // clear. The random roll is last, so srnd is only drawn for members that pass all the
            // other tests.
            if (chr != shared_data.btl_act_que_tbl[0] && app.btl_chr_hp[chr] > 0
                && (app.btl_chr_stat[chr] & 11520) == 0 && ace_soubi_chk(app, chr, 275) != 0
                && (app.btl_chr_flg2[chr] & 1074266112) == 0 && tag != chr
                && app.btl_chr_vector[chr] == 0 && (app.btl_chr_flg[chr] & 17432576) == 0
                && srnd(app) % 100 < KEY_DIR_28)
            {
                app.btl_chr_flg2[chr] |= 524288;
                // -257 clears the bit of value 256 in other_flg before each joiner's check.
                // atk_hit_chk runs with mode 2, and its own renkei_set call requires mode 0, so it
                // cannot recurse back here.
                app.other_flg &= -257;
                atk_hit_chk(app, chr, tag, 2);
                app.renkei_atk_hit_flg[chr] = app.attack_hit_flg;
                app.renkei_atk_clr_flg[chr] = false;
                // atk_hit_chk sets SYS_KEY_BUTTON_ON on a critical, and this copies that result
                // into the joiner's renkei_atk_clr_flg.
                if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
                {
                    app.renkei_atk_clr_flg[chr] = true;
                }
                app.renkei_atk_chr_idx[chr] = (sbyte)tag;
                if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg
                    && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
                {
                    app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, chr, tag + 1);
                }
                // Each joiner's action start is offset by count * KEY_DIR_0, so joiners are
                // staggered in the order they are found.
                nor_atk_act_set(app, chr, KEY_DIR_0 + count * KEY_DIR_0);
                count++;
                app.atk_btl_wait += KEY_DIR_0;
            }
        }
        app.other_flg = other_flg;
        // attack_hit_flg is forced true after the loop, whatever the joiners rolled.
        app.attack_hit_flg = true;
        if (count != 0)
        {
            // When anyone joined, the acting member loses flg bit 2 and gains flg2 bit 524288. It
            // takes its critical state from the restored other_flg, and that state's 256 bit is
            // then cleared.
            app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[shared_data.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
            {
                app.renkei_atk_clr_flg[shared_data.btl_act_que_tbl[0]] = true;
            }
            app.other_flg &= -257;
        }
        app.atk_btl_wait = atk_btl_wait;
        return count;
    }

    /// <summary>
    /// Rolls evade, then critical, for idx attacking target. It records the outcome in
    /// attack_hit_flg and the SYS_KEY_BUTTON_ON bit of other_flg, and may start a renkei_set
    /// follow-up.
    /// </summary>
    private void atk_hit_chk(GameLib app, int idx, int target, int mode)
    {
        // Base rates are 3% critical and 2% evade. The armor 241 check is made on the attacker
        // (idx) and doubles evade to 4; ace 267 on the target makes evade certain.
        int criticalRate = 3;
        int evadeRate = 2;
        if (chr_wep_chk(app, idx, 182) != 0 || ace_soubi_chk(app, idx, 290) != 0)
        {
            criticalRate = 100;
        }
        if (chr_amr_chk(app, idx, 241) != 0)
        {
            evadeRate += evadeRate;
        }
        if (ace_soubi_chk(app, target, 267) != 0)
        {
            evadeRate = 100;
        }
        if (target < shared_data.btl_ply_max && app.btl_jinkei_type == 1)
        {
            evadeRate += KEY_DIR_ANA_ALL;
        }
        else if (idx < shared_data.btl_ply_max && app.btl_jinkei_type == 9)
        {
            criticalRate += KEY_DIR_ANA_ALL;
        }
        // Previous hit and critical state is reset before rolling. During a tutorial the function
        // returns here with a guaranteed hit and no critical.
        app.other_flg &= -257;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        if (app.btl_tut_flg != 0)
        {
            return;
        }
        // Evade is rolled first; a separate srnd draw for the critical happens only when the
        // attack was not evaded.
        if (srnd(app) % 100 < evadeRate)
        {
            app.attack_hit_flg = false;
        }
        else if (srnd(app) % 100 < criticalRate)
        {
            app.other_flg |= SYS_KEY_BUTTON_ON;
        }
        // Target status bits 3328 force a hit even after a successful evade; no critical roll is
        // made in that case.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }
        // Only a party attacker's first check (mode 0) that hits an enemy, with other_flg bit 8
        // clear, can start renkei_set.
        if (idx < shared_data.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg
            && target >= shared_data.btl_ply_max && renkei_set(app, target) != 0)
        {
            item_kouka_msg_set(app, 275, 0);
        }
    }

    // An enemy's target: the battle event's (TGT) while it stands, else by the way its roll chose at the start
    // (btl_mst_tag_thk): 1 the living member with the least HP, 0 one at random.
    private int btl_emy_tag_get(GameLib app, int emy)
    {
        int i, tag = -1;
        // The event target wins only if it is a party index and still alive; otherwise selection
        // falls through.
        if (app.btl_eve_target >= 0 && app.btl_eve_target < shared_data.btl_ply_max && app.btl_chr_hp[app.btl_eve_target] > 0)
        {
            return app.btl_eve_target;
        }
        if (app.btl_mst_tag_thk[emy] == 1)
        {
            for (i = 0; i < shared_data.btl_ply_max; i++)
            {
                // Strict < keeps the lowest index among members tied for lowest HP; tag stays -1
                // if nobody is alive.
                if (app.btl_chr_hp[i] > 0 && (tag < 0 || app.btl_chr_hp[i] < app.btl_chr_hp[tag]))
                {
                    tag = i;
                }
            }
            return tag;
        }
        return living_chr_rnd_get(app, 0);
    }

    // A living fighter at random: mode 0 of the party, 1 of the enemies (as living_chr_get counts them).
    private int living_chr_rnd_get(GameLib app, int mode)
    {
        int i = mode == 1 ? shared_data.btl_ply_max : 0;
        // living_chr_get must be nonzero, since it is the modulus. The post-decrement stops the
        // loop on the (n + 1)th living fighter from the start index, so n of 0 picks the first
        // one.
        int n = srnd(app) % living_chr_get(app, mode);
        for (; i < app.btl_chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && n-- == 0)
            {
                break;
            }
        }
        return i;
    }

    /// <summary>
    /// Returns idx unchanged while it is alive. Otherwise it picks a living replacement from the
    /// same side: the party range if idx is a party member, else the enemy range. Mode 3 and mode 0
    /// use fixed orders, and other modes pick at random.
    /// </summary>
    private short target_reset(GameLib app, int idx, int mode)
    {
        int chr = 0;
        int end = 0;
        int work = 0;
        int area = 4;
        int areaEnd = area + 6;
        if (app.btl_chr_hp[idx] <= 0)
        {
            chr = shared_data.btl_ply_max;
            end = app.btl_chr_max;
            if (idx < shared_data.btl_ply_max)
            {
                chr = 0;
                end = shared_data.btl_ply_max;
            }
            int start = chr;
            if (mode == 3)
            {
                // Mode 3 takes the first living fighter not at position 1. If there is none, it
                // rewinds chr and, since mode is not 0, falls to the random pick.
                while (chr < end && (app.btl_chr_hp[chr] <= 0 || shared_data.btl_chr_pos[chr] == 1))
                {
                    chr++;
                }
                if (chr != end)
                {
                    return (short)chr;
                }
                chr = start;
            }
            if (mode == 0)
            {
                idx = 0;
                while (chr < end)
                {
                    // The inner loop runs only for the enemy range. It scans areas 4 to 9 in turn
                    // and takes the lowest-index living enemy in the first area that has one. For
                    // the party range the loop body never runs and work stays chr, so the first
                    // living member from chr onward is taken.
                    for (work = chr; start == shared_data.btl_ply_max; work = start)
                    {
                        work = start;
                        while (work < end)
                        {
                            if (area == shared_data.btl_chr_area[work] && app.btl_chr_hp[work] > 0)
                            {
                                break;
                            }
                            work++;
                        }
                        if (work != end)
                        {
                            break;
                        }
                        area++;
                        // When all areas 4 to 9 are empty, work falls back to start, so the first
                        // enemy slot is taken if alive. Otherwise chr advances until end and idx
                        // stays 0.
                        if (area >= areaEnd)
                        {
                            if (start == shared_data.btl_ply_max)
                            {
                                area = 4;
                            }
                            else
                            {
                                area = 0;
                            }
                            work = start;
                            break;
                        }
                    }
                    if (app.btl_chr_hp[work] > 0)
                    {
                        idx = work;
                        break;
                    }
                    chr++;
                }
            }
            else
            {
                // Each pass walks the range and takes each living fighter with a KEY_DIR_ANA_ALL
                // percent chance, so earlier fighters are favoured. Passes repeat until one is
                // taken; if a pass finds no living fighter, start is returned.
                while (true)
                {
                    idx = -1;
                    chr = start;
                    work = 0;
                    while (chr < end)
                    {
                        if (app.btl_chr_hp[chr] > 0)
                        {
                            work++;
                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
                            {
                                idx = chr;
                                break;
                            }
                        }
                        chr++;
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (work == 0)
                    {
                        idx = start;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds the action queue in btl_act_que_tbl by agility: mode 1 puts the party block first,
    /// mode 2 puts the enemy block first, and any other mode mixes everyone. It then adds
    /// agility-weighted time to each character's btl_act_que_time_cnt by queue position.
    /// </summary>
    private void btl_que_tbl_set(GameLib app, int mode)
    {
        int i, j;
        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            // que_tbl_fset starts inserting at i = 1, so the first slot of each block is seeded
            // with that block's first index beforehand.
            shared_data.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, shared_data.btl_ply_max);
            shared_data.btl_act_que_tbl[shared_data.btl_ply_max] = shared_data.btl_ply_max;
            que_tbl_fset(app, shared_data.btl_ply_max, shared_data.btl_ply_max, app.btl_emy_max);
            // Unless scr_hensu[317] is 90 or 92, enemies get vector 1 and a 180 degree turn; in
            // mode 2 the party is always turned.
            if (app.scr_hensu[317] != 90 && app.scr_hensu[317] != 92)
            {
                for (i = shared_data.btl_ply_max; i < app.btl_chr_max; i++)
                {
                    app.btl_chr_vector[i] = 1;
                    M_postRotate2(8 + i - shared_data.btl_ply_max, 0f, 180f, 0f);
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= 8;
            shared_data.btl_act_que_tbl[0] = shared_data.btl_ply_max;
            que_tbl_fset(app, 0, shared_data.btl_ply_max, app.btl_emy_max);
            shared_data.btl_act_que_tbl[app.btl_emy_max] = 0;
            que_tbl_fset(app, app.btl_emy_max, 0, shared_data.btl_ply_max);
            for (i = 0; i < shared_data.btl_ply_max; i++)
            {
                app.btl_chr_vector[i] = 1;
                M_postRotate2(0 + app.scr_hensu[269 + i], 0f, 180f, 0f);
            }
        }
        else
        {
            app.btlaniTime = 0;
            app.moji_time = 0;
            shared_data.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_chr_max);
        }
        // The start time is the average raw agility of the first and last fighters in the queue.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[shared_data.btl_act_que_tbl[0]]
            + app.btl_chr_agl[shared_data.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
        for (i = 0; i < app.btl_chr_max; i++)
        {
            j = shared_data.btl_act_que_tbl[i];
            // Effective agility (agl + agl2 + agl * (add_agl + add_agl2) / 100) is multiplied by
            // the number of fighters queued after this one, so the last gets nothing. With 5
            // fighters, agl 40, agl2 5 and add 10, the first gets (40 + 5 + 4) * 4 = 196.
            app.btl_act_que_time_cnt[j] += (app.btl_chr_agl[j]
                + app.btl_chr_agl2[j]
                + app.btl_chr_agl[j] * (app.btl_chr_add_agl[j]
                + app.btl_chr_add_agl2[j]) / 100)
                * (app.btl_chr_max - i - 1);
        }
    }

    /// <summary>
    /// Insertion sort of indices min_idx to min_idx + max - 1 into btl_act_que_tbl from slot
    /// str_idx, highest btl_chr_agl first; agl2 and the add values are ignored. Strict &lt; keeps
    /// earlier indices ahead on ties. For agilities 30, 50, 40 the order becomes 1, 2, 0.
    /// </summary>
    private void que_tbl_fset(GameLib app, int str_idx, int min_idx, int max)
    {
        for (int i = 1; i < max; i++)
        {
            int j;
            for (j = i - 1; j >= 0; j--)
            {
                if (app.btl_chr_agl[shared_data.btl_act_que_tbl[j + str_idx]] < app.btl_chr_agl[i + min_idx])
                {
                    // The target index reduces to j + 1 + str_idx, so this shifts each
                    // lower-agility entry one slot right to open a gap.
                    shared_data.btl_act_que_tbl[i - (i - (j + 1)) + str_idx] = shared_data.btl_act_que_tbl[j + str_idx];
                }
                else
                {
                    break;
                }
            }
            shared_data.btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
        }
    }

    /// <summary>
    /// Adjusts an amount aimed at idx, queues it in the first free req_dam_tbl slot, and returns
    /// the adjusted amount. The attacker recorded is the queue head, or Attack_Target when
    /// other_flg bit 8 is set.
    /// </summary>
    private int dam_draw_req(GameLib app, int idx, int damage, int flg, int time, int wait)
    {
        int work;
        int attacker = shared_data.btl_act_que_tbl[0];
        if ((app.other_flg & 8) != 0)
        {
            attacker = app.Attack_Target;
        }
        if (damage < 0)
        {
            // Negative amounts with flg KEY_DIR_11 or 8 skip all adjustment. Others are clamped by
            // magnitude through damage_counter_stop and then keep their negative sign.
            if (flg != KEY_DIR_11 && flg != 8)
            {
                damage = damage_counter_stop(app, damage * -1, 0) * -1;
                if (damage < 0)
                {
                    if ((app.btl_chr_flg[idx] & 1) != 0 && idx >= shared_data.btl_ply_max)
                    {
                        damage = -1;
                    }
                    if (app.btl_com_dat == 1 || app.btl_com_dat == 9)
                    {
                        // Ace 289 wins 66% of the time: a nested request sends five times the
                        // amount to the attacker and idx's own amount becomes 0. Nested calls run
                        // this same chain for the attacker, with the same recorded attacker.
                        if (ace_soubi_chk(app, idx, 289) != 0 && srnd(app) % 100 < 66)
                        {
                            dam_draw_req(app, attacker, damage * 5, KEY_DIR_9, time, KEY_DIR_7 + wait);
                            item_kouka_msg_set(app, 289, 1);
                            drain_dam_set(app, KEY_DIR_6 + wait, 0);
                            damage = 0;
                        }
                        else
                        {
                            if ((app.btl_chr_flg2[idx] & 128) != 0)
                            {
                                damage = -1;
                            }
                            if (app.btl_com_dat == 9)
                            {
                                // Under command 9, flg2 bit 65536 reduces the amount to -1;
                                // otherwise bit 16384 redirects the full amount to the attacker
                                // and zeroes idx's share.
                                if ((app.btl_chr_flg2[idx] & 65536) != 0)
                                {
                                    damage = -1;
                                }
                                else if ((app.btl_chr_flg2[idx] & 16384) != 0)
                                {
                                    dam_draw_req(app, attacker, damage, KEY_DIR_9, time, wait);
                                    damage = 0;
                                }
                            }
                            else if (app.btl_com_dat == 1)
                            {
                                // Under command 1, flg bit 2048 or armor 240 cancels the amount.
                                // Armor 239 also sends double the amount, clamped, to the
                                // attacker, while idx still takes its own.
                                if ((app.btl_chr_flg[idx] & 2048) != 0 || chr_amr_chk(app, idx, 240) != 0)
                                {
                                    damage = 0;
                                }
                                else if (chr_amr_chk(app, idx, 239) != 0)
                                {
                                    work = damage << 1;
                                    work = damage_counter_stop(app, work * -1, 0) * -1;
                                    dam_draw_req(app, attacker, work, KEY_DIR_9, time, KEY_DIR_7 + wait);
                                    drain_dam_set(app, KEY_DIR_6 + wait, 0);
                                }
                            }
                        }
                    }
                    else if (app.btl_com_dat == 2)
                    {
                        // Under command 2 the two checks are independent, so a redirect can carry
                        // an amount already reduced to -1.
                        if ((app.btl_chr_flg2[idx] & 98304) != 0)
                        {
                            damage = -1;
                        }
                        if ((app.btl_chr_flg2[idx] & 16384) != 0)
                        {
                            dam_draw_req(app, attacker, damage, KEY_DIR_9, time, wait);
                            damage = 0;
                        }
                    }
                    // These cancels apply after the command-specific steps: flg bits 1077936128
                    // always, and weapon 85 on 65% of rolls.
                    if ((app.btl_chr_flg[idx] & 1077936128) != 0)
                    {
                        damage = 0;
                    }
                    if (chr_wep_chk(app, idx, 85) != 0 && srnd(app) % 100 < 65)
                    {
                        damage = 0;
                        item_kouka_msg_set(app, 85, 1);
                    }
                    if (damage < 0)
                    {
                        // Only the first matching armor applies: 241 flips the sign on a
                        // KEY_DIR_13 percent roll, 243 under command 1 counts a guilty_amr_cnt
                        // hit, and 245 halves the amount.
                        if (chr_amr_chk(app, idx, 241) != 0 && srnd(app) % 100 < KEY_DIR_13)
                        {
                            damage *= -1;
                            item_kouka_msg_set(app, 241, 1);
                        }
                        else if (app.btl_com_dat == 1 && chr_amr_chk(app, idx, 243) != 0)
                        {
                            app.guilty_amr_cnt[idx]++;
                        }
                        else if (chr_amr_chk(app, idx, 245) != 0)
                        {
                            damage /= 2;
                        }
                    }
                }
            }
        }
        else if (damage > 0)
        {
            // Positive amounts double when the attacker has weapon 145, the command is 2 and
            // skillIdxSta is below 94. They are then clamped with damage_counter_stop mode 1.
            if (chr_wep_chk(app, attacker, 145) != 0 && app.btl_com_dat == 2 && app.skillIdxSta < 94)
            {
                damage += damage;
            }
            damage = damage_counter_stop(app, damage, 1);
        }
        if (damage != 0 && chr_wep_chk(app, idx, 165) != 0)
        {
            app.linesrotor_flg = true;
        }
        // Takes the first of the 180 slots whose entry 0 is -1. If none is free nothing is queued,
        // but the adjusted amount is still returned.
        for (work = 0; work < 180; work++)
        {
            if (app.req_dam_tbl[work][0] == -1)
            {
                app.req_dam_tbl[work][0] = (short)idx;
                app.req_dam_tbl_num[work] = damage;
                app.req_dam_tbl[work][2] = (short)flg;
                app.req_dam_tbl[work][3] = (short)time;
                // Entry 6 keeps a copy of the time in entry 3; it is rewritten whenever entry 3
                // changes below.
                app.req_dam_tbl[work][6] = app.req_dam_tbl[work][3];
                app.req_dam_tbl[work][4] = (short)(wait + app.btl_req_wait_time[idx]);
                app.req_dam_tbl[work][5] = app.dam_draw_position;
                app.req_dam_tbl[work][1] = (short)attacker;
                app.req_dam_tbl[work][7] = 0;
                // In auto battle a non-negative wait becomes 0, a negative wait becomes half its
                // magnitude (-6 gives 3), and time shortens by 2. Otherwise a negative wait is
                // made positive.
                if (app.btl_auto_flg)
                {
                    if (app.req_dam_tbl[work][4] >= 0)
                    {
                        app.req_dam_tbl[work][4] = 0;
                    }
                    else
                    {
                        app.req_dam_tbl[work][4] = (short)(app.req_dam_tbl[work][4] * -1 / 2);
                    }
                    app.req_dam_tbl[work][3] -= 2;
                    app.req_dam_tbl[work][6] = app.req_dam_tbl[work][3];
                }
                else
                {
                    if (app.req_dam_tbl[work][4] < 0)
                    {
                        app.req_dam_tbl[work][4] = (short)(app.req_dam_tbl[work][4] * -1);
                    }
                    int digits = damage_bunkai_set(app, work, damage);
                    // A damage_bunkai_set result of 4 or more lengthens the display time by that
                    // result minus 2, so 5 adds 3.
                    if (digits >= 4)
                    {
                        app.req_dam_tbl[work][3] += (short)(digits - 2);
                        app.req_dam_tbl[work][6] = app.req_dam_tbl[work][3];
                    }
                }
                // dam_req_idx_max stays one past the highest slot ever filled, so the scan range
                // for queued requests covers this slot.
                if (app.dam_req_idx_max < work + 1)
                {
                    app.dam_req_idx_max = (short)(work + 1);
                }
                break;
            }
        }
        return damage;
    }
}
