/*
 * Sets up the battle command for the character at the head of the action queue, draws the
 * turn-order strip with its target marks, and works out experience, weapon-skill and element
 * level-ups along with the skills they unlock. The acting combatant is always read from
 * shared_data.btl_act_que_tbl[0]. Each of the three command setups (attack, skill, item) writes a
 * command code to btl_com_dat and sets btl_pha to 4. que_tbl_move_chk reads btl_com_dat later to
 * decide how targets are marked. Level-up code keeps pending level counts per battle slot in
 * lvup_cnt, checks them against caps through lv_up_cap_chk, and records new skills as bits in
 * scr_hensu and entries in btl_get_skill. Most character data lives in scr_hensu at fixed offsets,
 * indexed by the character number stored at 269 plus the battle slot.
 */
using UnityEngine;

public partial class gameSystem
{
    short[] item_heal_hp_add_tbl2 = { 50, 100, 200, 500, 9999, 50, 100, 9999 };	// HP restored in battle by kinds 1 to 8
    short[][] special_skill_lv = new short[0][];	// the element levels a special skill needs (none in this world)
    /// <summary>
    /// Prepares a plain attack: sets animation timers, command code 1 and effect 13, adds 2 to the
    /// gauge through tr_gauge_add, and then requests a voice line and a sound for the attacker.
    /// </summary>
    private void btl_attack_dat_set(gameSystem.GameLib app)
    {
        // The queue head is a battle slot, and the scr_hensu entry at 269 plus that slot gives the
        // character number used below to pick a voice.
        int chr_no = app.scr_hensu[269 + shared_data.btl_act_que_tbl[0]];
        app.skillIdxSta = 0;
        app.btlaniTime = 8;
        app.startbtlaniTime = 8;
        app.atk_btl_wait = 4;
        // In auto battle btlaniTime is halved to 4 and atk_btl_wait drops to 0, while
        // startbtlaniTime stays 8 either way.
        if (app.btl_auto_flg)
        {
            app.startbtlaniTime = 8;
            app.btlaniTime = 4;
            app.atk_btl_wait = 0;
            app.atk_auto_flg = true;
        }
        else
        {
            app.atk_auto_flg = false;
        }
        app.selBtl = 0;
        app.btl_com_dat = 1;
        app.btl_effect = 13;
        app.btl_pha = 4;
        // Bit 2 marks an attack. The skill path sets bit 4 and the item path sets a high bit, so
        // each command leaves its own mark in the actor's flag word.
        app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] |= 2;
        this.tr_gauge_add(app, 2);
        // When party_col_chg_chk with argument 1 holds, character 3 takes the voice columns of
        // number 6. que_tbl_move_chk makes a matching face swap for the same character.
        if (chr_no == 3 && this.party_col_chg_chk(app, 1))
        {
            chr_no = 6;
        }
        // Each character owns two columns in row 1 of btl_voi_start_tbl: a base voice number and a
        // second value. If the second value is 3, btl_voi_road_idx is reduced mod 2; otherwise it
        // is added in full. Then srnd(app) % 2 is added. Example: base 40, second value 3, road
        // index 5 gives 40 + 1, then 41 or 42.
        this.voice_req(this.btl_voi_start_tbl[1, chr_no * 2] + ((this.btl_voi_start_tbl[1, chr_no * 2 + 1] != 3) ? app.btl_voi_road_idx : (app.btl_voi_road_idx % 2)) + this.srnd(app) % 2);
        // scr_hensu is read again here, so the 3-to-6 swap above does not affect it: character 1
        // gets sound 33 and every other character gets sound 21.
        if (app.scr_hensu[269 + shared_data.btl_act_que_tbl[0]] != 1)
        {
            this.snd_req_sub(app, 21, 1);
        }
        else
        {
            this.snd_req_sub(app, 33, 1);
        }
    }
    /// <summary>
    /// Prepares a skill: entry s_idx of have_item_list is taken as the skill number and stored in
    /// both k_skl_idx and skillIdxSta. The skill and its target tag are saved per actor, narrowed
    /// to short and sbyte. Bit 4 set here is what que_tbl_move_chk tests to draw the marker over
    /// waiting icons and the chant-position marker.
    /// </summary>
    private void btl_skill_use_dat_set(gameSystem.GameLib app, int s_idx, int tag)
    {
        app.btl_com_dat = 2;
        app.k_skl_idx = app.have_item_list[s_idx];
        app.skillIdxSta = app.have_item_list[s_idx];
        app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] |= 4;
        app.btl_chr_skill[(int)shared_data.btl_act_que_tbl[0]] = (short)app.k_skl_idx;
        app.btl_moji_flg |= 2048;
        app.btlaniTime = 12;
        app.moji_time = 11;
        app.btl_chr_skill_tag[(int)shared_data.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = 24;
        app.btl_pha = 4;
    }
    /// <summary>
    /// Appends to have_item_list, after the have_item_list_max entries already there, every carried
    /// item whose number is below no_max and whose item_dat_tbl column 2 lies in efe_min..efe_max
    /// inclusive. scr_hensu[1117] is the carried count and item numbers follow from 1118. The list
    /// is not cleared here.
    /// </summary>
    private void btl_item_list_set(gameSystem.GameLib app, int no_max, int efe_min, int efe_max)
    {
        for (int i = 0; i < (int)app.scr_hensu[1117]; i++)
        {
            // Example with no_max 70 and range 1..8: item 12 whose column 2 is 5 is appended, item
            // 12 whose column 2 is 9 is not, and item 75 is skipped whatever its column 2 holds.
            if ((int)app.scr_hensu[1118 + i] < no_max && item_dat_tbl[(int)app.scr_hensu[1118 + i]][2] >= efe_min && item_dat_tbl[(int)app.scr_hensu[1118 + i]][2] <= efe_max)
            {
                app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1118 + i];
            }
        }
    }
    /// <summary>
    /// Draws the turn-order strip. Slot 0 is drawn at the left edge at full size, and later slots
    /// sit 32 pixels apart starting at x 50, at scale 65. When the queue differs from
    /// keep_act_que_tbl, icons are offset so they appear to slide from their old slot. After the
    /// icons it draws the chant marker and the target arrows and cursors.
    /// </summary>
    private void que_tbl_move_chk(gameSystem.GameLib app, int mode)
    {
        int ofs;
        int i;
        int j;
        int k;
        int blink;
        int keep_idx;
        int draw_x;
        int draw_y;
        int chr_no;
        int[] face_ptn = new int[]
        {
            261,
            262,
            263,
            264,
            265,
            266
        };
        // Swaps the face for character 3 when party_col_chg_chk with argument 0 holds.
        if (this.party_col_chg_chk(app, 0))
        {
            face_ptn[3] = 267;
        }
        this.draw_ptn(app, 283, -screen_ofx, 0);
        i = 0;
        // Only the first btl_chr_max minus btl_chr_death queue entries are drawn.
        while (i < (int)app.btl_chr_max - (int)app.btl_chr_death)
        {
            ofs = 0;
            j = 0;
            // Slot 1 lands at x 50 and slot 2 at x 82. Slot 0 is moved to x 0 just below.
            draw_x = 50 + (i - 1) * 32 + -screen_ofx;
            draw_y = 5;
            if (i == 0)
            {
                draw_x = -screen_ofx;
                draw_y = 5;
            }
            // keep_act_que_tbl[i,0] is the combatant previously shown at slot i, and [i,1] is a
            // step value. When these differ, keep_idx is where the current combatant used to be,
            // and the icon is offset toward it.
            if ((int)shared_data.btl_act_que_tbl[i] != (int)app.keep_act_que_tbl[i, 0])
            {
                keep_idx = this.keep_act_tbl_idx_get(app, shared_data.btl_act_que_tbl[i]);
                // The offset is the slot distance times 32, minus the distance times 10 times half
                // the step value. Example: moved from slot 3 to slot 1 with step value 4 gives
                // 2*32 - 2*10*2 = 24 pixels to the right.
                ofs = (keep_idx - i) * 32 - (keep_idx - i) * (10 * ((int)app.keep_act_que_tbl[i, 1] >> 1));
                j = 0;
                // A combatant coming from slot 0 is not slid. Instead j becomes 6*(6 - half the
                // step value), which selects the faded draw below with alpha 16 times the step
                // value. Example: step 4 gives j 18 and alpha 64.
                if (keep_idx == 0)
                {
                    ofs = 0;
                    j = 6 * (6 - ((int)app.keep_act_que_tbl[i, 1] >> 1));
                }
            }
            // Queue entries below btl_ply_max are party members drawn by face. The rest are
            // enemies, drawn as an element frame from zoku_ptn plus pattern 272 plus the enemy
            // index, one pixel lower.
            if ((int)shared_data.btl_act_que_tbl[i] < (int)shared_data.btl_ply_max)
            {
                chr_no = app.scr_hensu[269 + (int)shared_data.btl_act_que_tbl[i]];
                if (i == 0)
                {
                    this.draw_ptn(app, face_ptn[chr_no], draw_x + ofs, draw_y);
                }
                else if (j != 0)
                {
                    // Alpha is set to 100 again right after the faded draw, so later draws do not
                    // inherit the fade.
                    app.draw_req_alpha = (short)(16 * (int)app.keep_act_que_tbl[i, 1]);
                    this.draw_ptn_sub(app, face_ptn[chr_no], draw_x + ofs, draw_y, 65, 65, 5);
                    app.draw_req_alpha = 100;
                }
                else
                {
                    this.draw_ptn_sub(app, face_ptn[chr_no], draw_x + ofs, draw_y, 65, 65, 0);
                }
            }
            else
            {
                int[] zoku_ptn = new int[]
                {
                    271,
                    268,
                    269,
                    270
                };
                if (i == 0)
                {
                    this.draw_ptn(app, zoku_ptn[(int)app.btl_mst_zoku[(int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max]], draw_x + ofs, draw_y);
                    this.draw_ptn(app, 272 + (int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max, draw_x + ofs, draw_y + 1);
                }
                else if (j != 0)
                {
                    app.draw_req_alpha = (short)(16 * (int)app.keep_act_que_tbl[i, 1]);
                    this.draw_ptn_sub(app, zoku_ptn[(int)app.btl_mst_zoku[(int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max]], draw_x + ofs, draw_y, 65, 65, 5);
                    this.draw_ptn_sub(app, 272 + (int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max, draw_x + ofs, draw_y + 1, 65, 65, 5);
                    app.draw_req_alpha = 100;
                }
                else
                {
                    this.draw_ptn_sub(app, zoku_ptn[(int)app.btl_mst_zoku[(int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max]], draw_x + ofs, draw_y, 65, 65, 0);
                    this.draw_ptn_sub(app, 272 + (int)shared_data.btl_act_que_tbl[i] - (int)shared_data.btl_ply_max, draw_x + ofs, draw_y + 1, 65, 65, 0);
                }
            }
            // A waiting combatant that carries bit 4 from btl_skill_use_dat_set gets pattern 285
            // over its icon. Slot 0 is skipped.
            if (i != 0 && (app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[i]] & 4) != 0)
            {
                this.draw_ptn_sub(app, 285, draw_x + ofs, draw_y, 65, 65, 0);
            }
            i++;
        }
        j = 0;
        // In phases 6 and 7, when the actor is using a skill, eishou_back_pos_get gives a queue
        // position for pattern 286. The pattern blinks 9 frames on and 9 off, and in phase 6 it is
        // hidden when the skill's column 11 is -2.
        if ((app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] & 4) != 0 && (app.btl_pha == 7 || app.btl_pha == 6))
        {
            j = this.eishou_back_pos_get(app);
        }
        if (j != 0 && (app.btl_pha != 6 || (int)this.skill_data_tbl[(int)app.skillIdxSta][11] != -2) && app.sysTim % 18 < 9)
        {
            this.draw_ptn(app, 286, 50 + (j - 1) * 32 - 5 + -screen_ofx, 0);
        }
        // When btl_tag_set_tbl[0] is -1, no target marks are drawn at all.
        if ((int)app.btl_tag_set_tbl[0] != -1)
        {
            // The cursor (pattern 284) shows for 6 of every 12 frames.
            blink = app.sysTim % 12;
            j = 0;
            // For an attack only the single target is marked, and only while its HP is above 0.
            // Pattern 259 fills the slots before it on row 22, and pattern 260 marks its own slot.
            if (app.btl_com_dat == 1)
            {
                if ((int)app.btl_chr_hp[(int)app.btl_tag_set_tbl[0]] > 0)
                {
                    j = this.que_tbl_pos_get(app, (int)app.btl_tag_set_tbl[0]);
                    i = 0;
                    while (i < j - 1)
                    {
                        this.draw_ptn(app, 259, 50 + i * 32 + -screen_ofx, 22);
                        i++;
                    }
                    if (j != 0)
                    {
                        this.draw_ptn(app, 260, 50 + (j - 1) * 32 + -screen_ofx, 22);
                    }
                    if (blink < 6)
                    {
                        if ((int)app.btl_tag_set_tbl[0] == (int)shared_data.btl_act_que_tbl[0])
                        {
                            this.draw_ptn(app, 284, 0 + -screen_ofx, 5);
                        }
                        else
                        {
                            this.draw_ptn_sub(app, 284, 50 + (j - 1) * 32 + -screen_ofx, 5, 65, 65, 0);
                        }
                    }
                }
            }
            else
            {
                // For other commands, j ends as the last queue slot from 1 on that holds any
                // target. Pattern 259 then fills up to that slot, unless ev_atk_flg is set.
                j = -1;
                i = 1;
                while (i < (int)app.btl_chr_max - (int)app.btl_chr_death)
                {
                    k = 0;
                    while (k < (int)app.tag_set_idx_max)
                    {
                        if ((int)shared_data.btl_act_que_tbl[i] == (int)app.btl_tag_set_tbl[k])
                        {
                            j = i;
                        }
                        k++;
                    }
                    i++;
                }
                if (j != -1 && !app.ev_atk_flg)
                {
                    i = 0;
                    while (i < j - 1)
                    {
                        this.draw_ptn(app, 259, 50 + i * 32 + -screen_ofx, 22);
                        i++;
                    }
                }
                j = 0;
                i = 0;
                // Second pass: every queue slot holding a target is marked. Slot 0 only gets the
                // blinking cursor at x 0; other slots get pattern 260 (unless ev_atk_flg is set)
                // plus the cursor.
                while (i < (int)app.btl_chr_max - (int)app.btl_chr_death)
                {
                    k = 0;
                    while (k < (int)app.tag_set_idx_max)
                    {
                        if ((int)shared_data.btl_act_que_tbl[i] == (int)app.btl_tag_set_tbl[k])
                        {
                            break;
                        }
                        k++;
                    }
                    if (k < (int)app.tag_set_idx_max)
                    {
                        if (i == 0)
                        {
                            if (blink < 6)
                            {
                                this.draw_ptn(app, 284, 0 + -screen_ofx, 5);
                            }
                        }
                        else
                        {
                            if (!app.ev_atk_flg)
                            {
                                this.draw_ptn(app, 260, 50 + (i - 1) * 32 + -screen_ofx, 22);
                            }
                            if (blink < 6)
                            {
                                this.draw_ptn_sub(app, 284, 50 + (i - 1) * 32 + -screen_ofx, 5, 65, 65, 0);
                            }
                        }
                    }
                    i++;
                }
            }
        }
    }
    /// <summary>
    /// Counts party members whose HP is above 0 and whose btl_chr_stat shares no bit with
    /// stat_mask. A negative chr_idx scans party slots 0 to btl_ply_max - 1; otherwise only that
    /// slot is checked, giving 0 or 1. An index at or above btl_ply_max counts 0. A nonzero mode
    /// adds 8192 to the mask.
    /// </summary>
    private int now_action_chr_chk(gameSystem.GameLib app, int chr_idx, int mode)
    {
        int start;
        int i;
        int end;
        int stat_mask = 265216;
        if (mode != 0)
        {
            stat_mask |= 8192;
        }
        int cnt = 0;
        if (chr_idx < 0)
        {
            start = 0;
            end = (int)shared_data.btl_ply_max;
        }
        else
        {
            start = chr_idx;
            end = start + 1;
        }
        for (i = start; i < end; i++)
        {
            if ((int)app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & stat_mask) == 0 && i < (int)shared_data.btl_ply_max)
            {
                cnt++;
            }
        }
        return cnt;
    }
    /// <summary>
    /// Uses one of the chosen item. Mode 0 loads the item's linked skill into skillIdxSta and
    /// resets the actor's color and alpha. Any other mode puts an amount in btl_damage_point.
    /// Targets are then set, effects and damage requested, the item name logged, and 2 added to the
    /// gauge.
    /// </summary>
    private void btl_item_use_dat_set(gameSystem.GameLib app, int i_idx, int mode, int tag)
    {
        int val;
        int i;
        byte act_mode;
        int[] pos = new int[3];
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;
        // The scr_flg entry at 590 plus the item number is decremented by one. If it reaches zero
        // and the item number is below 70, have_item_list_reset is called; items 70 and above
        // never trigger it.
        app.scr_flg[590 + (int)app.have_item_list[i_idx]]--;
        if ((int)app.scr_flg[590 + (int)app.have_item_list[i_idx]] == 0 && (int)app.have_item_list[i_idx] < 70)
        {
            this.have_item_list_reset(app);
        }
        app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] |= 268435456;
        app.moji_time = 20;
        if (mode == 0)
        {
            app.btl_chr_alpha[(int)shared_data.btl_act_que_tbl[0]] = 100;
            this.g3d_col_set_chr(app, (int)shared_data.btl_act_que_tbl[0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 1], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 2], 1f, 0);
            app.skillIdxSta = item_effect_no_tbl[(int)app.have_item_list[i_idx]][4];
        }
        else
        {
            // btl_damage_point stays -1 if none of the bits below match. With bit 1 alone,
            // item_dat column 2 minus 1 indexes item_heal_hp_add_tbl. With bits 1 and 2, column 2
            // minus 14 indexes row 1 of item_heal_hmp_add_tbl. With bit 2 alone, column 2 minus 9
            // indexes item_heal_mp_add_tbl. With the high bit, item_heal_hp_add_tbl2 is used.
            // Example: column 2 value 3 with the high bit gives 200.
            app.btl_damage_point = -1;
            if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 1) != 0)
            {
                if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
                {
                    app.btl_damage_point = (int)item_heal_hmp_add_tbl[1][item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 14];
                }
                else
                {
                    app.btl_damage_point = (int)item_heal_hp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 1];
                }
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
            {
                app.btl_damage_point = (int)item_heal_mp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 9];
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 268435456) != 0)
            {
                app.btl_damage_point = (int)this.item_heal_hp_add_tbl2[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 1];
            }
        }
        // Targets are cleared and then rebuilt for tag, using the item effect's column 1.
        // Attack_Target takes the first one.
        this.btl_target_reset(app);
        this.skl_target_set(app, tag, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1]);
        this.tag_req_wait_set(app, tag);
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
        // Action animation runs only outside auto battle and when sys_save[22] is 1. The damage
        // bookkeeping below runs either way.
        if (!app.btl_auto_flg && shared_data.sys_save[22] == 1)
        {
            app.btl_acm_mov_wait = 32;
            act_mode = 0;
            this.skl_item_act_set(app, 0, act_mode, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1], 0);
            this.skl_item_act_set(app, 1, act_mode, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1], 0);
            this.skl_item_act_set(app, 2, act_mode, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1], 32);
        }
        // When skill data column 2 is 1, val hits from skl_atk_num_get all go to Attack_Target.
        // Each hit resets btl_damage_point to 1 and lets dam_draw_req_sub return the value shown.
        // That value, negated, is added to dam_keep_tbl, and every hit after the target's HP is at
        // or below that total adds to over_kill_num.
        if ((int)skill_data_tbl[(int)app.skillIdxSta][2] == 1)
        {
            val = this.skl_atk_num_get(app, (int)app.skillIdxSta, (int)app.btl_chr_hp_write[(int)shared_data.btl_act_que_tbl[0]], (int)app.btl_chr_sp_write[(int)shared_data.btl_act_que_tbl[0]]);
            this.efe_pos_set(app, (int)app.Attack_Target, 0, pos);
            i = 0;
            while (i < val)
            {
                if (!app.btl_auto_flg && shared_data.sys_save[22] == 1)
                {
                    // Hit i requests its effect at 34 + 5i and its number at 35 + 5i, so each
                    // number follows its effect by one. Example: the third hit (i = 2) uses 44 and
                    // 45.
                    app.battle_efe_idx = (short)this.effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], pos[0], pos[1], pos[2], (int)(app.btl_tag_set_tbl[i] + 1), 34 + i * 5, this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, (int)shared_data.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.Attack_Target));
                }
                app.btl_damage_point = 1;
                app.btl_damage_point = this.dam_draw_req_sub(app, (int)app.Attack_Target, app.btl_damage_point, 35 + i * 5, 23);
                app.dam_keep_tbl[(int)app.Attack_Target] += (short)(app.btl_damage_point * -1);
                if ((int)app.btl_chr_hp[(int)app.Attack_Target] <= (int)app.dam_keep_tbl[(int)app.Attack_Target])
                {
                    app.over_kill_num[(int)app.Attack_Target]++;
                }
                if (!app.btl_auto_flg && shared_data.sys_save[22] == 1)
                {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
                // Damage display position cycles through 0 to 6.
                app.dam_draw_position++;
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
                i++;
            }
        }
        else if (shared_data.sys_save[22] == 1 && !app.btl_auto_flg)
        {
            // Otherwise, with animation on, each target entry that is not -1 gets its own effect,
            // delayed 34 plus that target's btl_req_wait_time. battle_efe_idx keeps the last
            // handle that was not -1.
            i = 0;
            while (i < (int)app.tag_set_idx_max)
            {
                if ((int)app.btl_tag_set_tbl[i] != -1)
                {
                    pos[0] = 0;
                    pos[1] = 0;
                    pos[2] = 0;
                    this.efe_pos_set(app, (int)app.btl_tag_set_tbl[i], 0, pos);
                    val = this.effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], pos[0], pos[1], pos[2], (int)(app.btl_tag_set_tbl[i] + 1), 34 + (int)app.btl_req_wait_time[(int)app.btl_tag_set_tbl[i]], this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, (int)shared_data.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[i]));
                    if (val != -1)
                    {
                        app.battle_efe_idx = (short)val;
                    }
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
                i++;
            }
            shared_data.not_flip_cnt = 3;
        }
        // The name table follows gameSystem.japan: item_nam_tbl when set, e_item_nam_tbl
        // otherwise.
        if (gameSystem.japan)
        {
            this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
        }
        else
        {
            this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
        }
        this.tr_gauge_add(app, 2);
    }
    /// <summary>
    /// Element h_zoku (0 to 2) covers 22 skill numbers: 0..21, 22..43 or 44..65. Every skill in
    /// that range is learned when its column 6 is 0 or more, is at most the character's element
    /// level (896 + chr + h_zoku*8) plus 1, and its bit is still clear.
    /// </summary>
    private void magic_master_chk(gameSystem.GameLib app, int idx, int h_zoku)
    {
        int skl;
        int zoku;
        int chr;
        int cnt;
        int get_max;
        int[][] zoku_range = new int[][]
        {
            new int[]
            {
                0,
                22
            },
            new int[]
            {
                22,
                44
            },
            new int[]
            {
                44,
                66
            }
        };
        chr = (int)app.scr_hensu[269 + idx];
        skl = zoku_range[h_zoku][0];
        while (skl < zoku_range[h_zoku][1])
        {
            // Learned skills are bits in the 15 scr_hensu entries from 602 + chr*15, with skill s
            // stored as bit s + 1. Example: element 1 covers bits 23 to 44.
            if ((int)skill_data_tbl[skl][6] >= 0 && (int)skill_data_tbl[skl][6] <= (int)app.scr_hensu[896 + chr + h_zoku * 8] + 1 && this.sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, skl + 1) == 0)
            {
                this.sint_bit_set(app, app.scr_hensu, 602 + chr * 15, 15, skl + 1, 1);
                // Only slots below btl_ply_max record new skills, and at most 30 each. Past 30 the
                // skill is still learned but not listed.
                if (idx < (int)shared_data.btl_ply_max)
                {
                    get_max = this.now_get_skill_max(app, idx);
                    if (get_max < 30)
                    {
                        app.btl_get_skill[idx][get_max] = (short)(skl + 1);
                    }
                }
            }
            skl++;
        }
        skl = 0;
        // special_skill_lv is empty, so this loop does not run. Each entry would need all three
        // element levels met and would use bits from 67 up.
        while (skl < this.special_skill_lv.Length)
        {
            cnt = 0;
            zoku = 0;
            while (zoku < 3)
            {
                if ((int)this.special_skill_lv[skl][zoku] <= (int)app.scr_hensu[896 + chr + zoku * 8] + 1)
                {
                    cnt++;
                }
                zoku++;
            }
            if (cnt == 3 && this.sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, skl + 66 + 1) == 0)
            {
                this.sint_bit_set(app, app.scr_hensu, 602 + chr * 15, 15, skl + 66 + 1, 1);
                get_max = this.now_get_skill_max(app, idx);
                if (get_max < 30)
                {
                    app.btl_get_skill[idx][get_max] = (short)(skl + 66 + 1);
                }
            }
            skl++;
        }
    }
    /// <summary>
    /// Empties get_skill_tbl_idx and all 30 btl_get_skill entries for four slots.
    /// </summary>
    private void get_skill_tbl_clear(gameSystem.GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            app.get_skill_tbl_idx[i] = 0;
            for (int j = 0; j < 30; j++)
            {
                app.btl_get_skill[i][j] = 0;
            }
        }
    }
    /// <summary>
    /// img_no 0 gives scale 50 and spacing 11; img_no 1 gives scale 40 and spacing 14.
    /// </summary>
    private void minus_draw(gameSystem.GameLib app, int x, int y, int num, int col, int img_no)
    {
        int[] size_tbl = new int[]
        {
            11,
            14
        };
        int[] scale_tbl = new int[]
        {
            50,
            40
        };
        this.minus_draw_sub(app, x, y, num, col, img_no, scale_tbl[img_no], size_tbl[img_no]);
    }
    /// <summary>
    /// Draws num copies of the pattern picked by col (0 to 2), stepping left by img_size. Example:
    /// num 3 at x 100 with spacing 11 draws at 100, 89 and 78.
    /// </summary>
    private void minus_draw_sub(gameSystem.GameLib app, int x, int y, int num, int col, int img_no, int scale, int img_size)
    {
        int i;
        int[] ptn_tbl = new int[]
        {
            11,
            24,
            37
        };
        i = 0;
        while (i < num)
        {
            this.draw_ptn_sub(app, ptn_tbl[col], x - img_size * i, y, scale, scale, 0);
            i++;
        }
    }
    /// <summary>
    /// Returns 1 once lv has reached the cap. Mode 0 uses a fixed cap of 99; mode m above 0 reads
    /// the cap from scr_hensu at 450 + chr + (m-1)*8. Example: mode 1 for character 2 reads entry
    /// 452.
    /// </summary>
    private int lv_up_cap_chk(gameSystem.GameLib app, int chr, int lv, int mode)
    {
        int ret = 0;
        if (mode != 0)
        {
            if ((int)app.scr_hensu[450 + chr + (mode - 1) * 8] <= lv)
            {
                ret = 1;
            }
        }
        else if (lv >= 99)
        {
            ret = 1;
        }
        return ret;
    }
    /// <summary>
    /// Mode 2 takes idx as the character number itself; other modes look it up from the slot. Only
    /// mode 0 records new skills in btl_get_skill; other modes just set the learned bits.
    /// </summary>
    private void bskill_master_chk(gameSystem.GameLib app, int idx, int mode)
    {
        int skl;
        int get_max;
        int skl_end;
        int chr;
        if (mode == 2)
        {
            chr = idx;
        }
        else
        {
            chr = (int)app.scr_hensu[269 + idx];
        }
        int wep_type = this.get_wep_type(app, chr, 0);
        // The weapon type selects a block of 13 skills from 94 + 13*type, with the end clipped at
        // 172. Example: type 2 covers 120 to 132, and type 6 gives an empty range.
        skl_end = 94 + (wep_type + 1) * 13;
        if (skl_end > 172)
        {
            skl_end = 172;
        }
        skl = 94 + wep_type * 13;
        while (skl < skl_end)
        {
            // A skill is learned when the level at 738 + chr, plus 1, reaches its column 6 and its
            // bit is clear.
            if ((int)app.scr_hensu[738 + chr] + 1 >= (int)skill_data_tbl[skl][6] && this.sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, skl + 1) == 0)
            {
                this.sint_bit_set(app, app.scr_hensu, 602 + chr * 15, 15, skl + 1, 1);
                if (mode == 0)
                {
                    get_max = this.now_get_skill_max(app, idx);
                    if (get_max < 30)
                    {
                        app.btl_get_skill[idx][get_max] = (short)(skl + 1);
                    }
                }
            }
            skl++;
        }
    }
    /// <summary>
    /// Spends element points (426 + chr + h_zoku*8) on levels. Starting from level plus cnt
    /// pending, it subtracts ply_next_skill_lv for each level while the points cover it, and
    /// returns the new cnt. Reaching 99 or the cap zeroes the points and stops. Example: level 5,
    /// cnt 0, 30 points, costs 20 then 15 gives 10 points left and returns 1.
    /// </summary>
    private int magic_lv_up_chk(gameSystem.GameLib app, int chr, int h_zoku, int cnt, int mode)
    {
        while ((int)app.scr_hensu[426 + chr + h_zoku * 8] >= (int)ply_next_skill_lv[(int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt])
        {
            if ((int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
            {
                app.scr_hensu[426 + chr + h_zoku * 8] = 0;
                break;
            }
            app.scr_hensu[426 + chr + h_zoku * 8] -= ply_next_skill_lv[(int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt];
            cnt++;
            if ((int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
            {
                app.scr_hensu[426 + chr + h_zoku * 8] = 0;
                break;
            }
        }
        return cnt;
    }
    /// <summary>
    /// Adds num element points one at a time to the main element (872 + chr*3) and, if set, to the
    /// sub element (873). The sub element only counts when 874 is -1, a weapon sits at 530 + chr,
    /// and that weapon's item_dat column 1 is not 3. lvup_cnt[0][i] is also the counter exp_dat_set
    /// raises.
    /// </summary>
    private void skl_point_dat_set(gameSystem.GameLib app, int i, int num)
    {
        int cnt;
        int chr;
        chr = (int)app.scr_hensu[i + 269];
        if ((int)app.scr_hensu[394 + chr] > 0 && (app.btl_chr_flg[i] & 524288) == 0)
        {
            int lv_add;
            int sub_zoku;
            int main_zoku;
            main_zoku = (sub_zoku = -1);
            if ((int)app.scr_hensu[872 + chr * 3] != -1)
            {
                main_zoku = (int)app.scr_hensu[872 + chr * 3];
            }
            if ((int)app.scr_hensu[874 + chr * 3] == -1 && (int)app.scr_hensu[873 + chr * 3] != -1)
            {
                sub_zoku = (int)app.scr_hensu[873 + chr * 3];
            }
            for (cnt = 0; cnt < num; cnt++)
            {
                if ((int)app.scr_hensu[530 + chr] != -1 && item_dat_tbl[(int)app.scr_hensu[530 + chr]][1] != 3 && sub_zoku != -1)
                {
                    lv_add = (int)app.lvup_cnt[1][i];
                    // When main and sub are the same element, both pending counts are added
                    // together so that element's level is not counted twice short.
                    if (sub_zoku == main_zoku)
                    {
                        lv_add = (int)app.lvup_cnt[1][i] + (int)app.lvup_cnt[0][i];
                    }
                    if (this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + sub_zoku * 8] + lv_add + 1, 1) == 0)
                    {
                        app.scr_hensu[426 + chr + sub_zoku * 8]++;
                        // Only the newly gained levels are added: the return value minus lv_add.
                        // Example: lv_add 2 and a return of 3 adds 1. The sub element uses cap
                        // mode 1 and the main element uses mode 0.
                        app.lvup_cnt[1][i] += (sbyte)(this.magic_lv_up_chk(app, chr, sub_zoku, lv_add, 1) - lv_add);
                    }
                }
                if (main_zoku != -1)
                {
                    lv_add = (int)app.lvup_cnt[0][i];
                    if (main_zoku == sub_zoku)
                    {
                        lv_add = (int)app.lvup_cnt[0][i] + (int)app.lvup_cnt[1][i];
                    }
                    if (this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + main_zoku * 8] + lv_add + 1, 0) == 0)
                    {
                        app.scr_hensu[426 + chr + main_zoku * 8]++;
                        app.lvup_cnt[0][i] += (sbyte)(this.magic_lv_up_chk(app, chr, main_zoku, lv_add, 0) - lv_add);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Subtracts num from the remaining experience stored at 746 + chr*2. While that is 0 or less,
    /// it counts a level and adds the next level's requirement from ply_next_lv. Example: 10
    /// remaining, num 25 gives -15; at level 10, ply_next_lv[11] of 40 brings it to 25 and returns
    /// 1.
    /// </summary>
    private int exp_dat_set(gameSystem.GameLib app, int i, int num)
    {
        int chr;
        int lv_up = 0;
        chr = (int)app.scr_hensu[269 + i];
        if ((int)app.scr_hensu[394 + chr] > 0 && (app.btl_chr_flg[i] & 524288) == 0)
        {
            this.sint_add(app, app.scr_hensu, 746 + chr * 2, -num);
            while (this.sint_get(app, app.scr_hensu, 746 + chr * 2) <= 0)
            {
                // Level plus pending stops at 98, and the leftover experience is set to 0 there.
                if ((int)app.scr_hensu[738 + chr] + (int)app.lvup_cnt[0][i] >= 98)
                {
                    this.sint_set(app, app.scr_hensu, 746 + chr * 2, 0);
                    break;
                }
                app.lvup_cnt[0][i]++;
                this.sint_add(app, app.scr_hensu, 746 + chr * 2, (int)ply_next_lv[(int)app.scr_hensu[738 + chr] + (int)app.lvup_cnt[0][i]]);
                lv_up++;
            }
        }
        return lv_up;
    }
    /// <summary>
    /// Mode 0 counts four bit pairs (1|16, 2|32, 4|64, 8|128), each pair at most once, so stat 17
    /// counts 1 and stat 3 counts 2. Other modes count the set bits among the first seven stat_bit
    /// masks.
    /// </summary>
    private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode)
    {
        int cnt = 0;
        int i;
        int[] stat_bit = new int[]
        {
            512,
            1024,
            2048,
            8192,
            4096,
            16384,
            256,
            32768
        };
        if (mode == 0)
        {
            if ((stat & 17) != 0)
            {
                cnt++;
            }
            if ((stat & 34) != 0)
            {
                cnt++;
            }
            if ((stat & 68) != 0)
            {
                cnt++;
            }
            if ((stat & 136) != 0)
            {
                cnt++;
            }
        }
        else
        {
            for (i = 0; i < 7; i++)
            {
                if ((stat & stat_bit[i]) != 0)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }
}
