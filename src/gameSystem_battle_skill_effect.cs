public partial class gameSystem
{
    // A row with no skill (the elements' rows 2 to 65): level needed -1, so magic_master_chk never teaches it.
    static readonly short[] skl_none = { 0, 0, 0, 0, 0, 0, -1, 0, 0, 0, 0, 0, 0, 0 };
    // By skill id: [0] SP cost, [2] type (9 field heal), [3] target (0 one ally), [6] level needed, [7] percent, [8] effect (59 heal % of max HP), [11] cap (-1 none), [12] hit %.
    short[][] skill_data_tbl = {
        new short[] { 3, 0, 9, 0, 0, 0, 1, 30, 59, 0, 0, -1, 100, 0 },
        new short[] { 4, 0, 2, 0, 0, 0, 1, 200, 0, 0, 0, -1, 100, 0 },
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none, skl_none,
        skl_none, skl_none, skl_none, skl_none, skl_none, new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14],
        new short[] { 0, 0, 3, 0, 0, 0, 1, 150, 0, 0, 0, -1, 100, 0 },	// 172: a blow at 150% of the attack (the golem's rock)
        new short[] { 0, 0, 3, 0, 0, 0, 1, 50, 11, -1, 0, 30, 100, 0 },	// 173: a bite at 50%, status 11 (stone) at the chance of column 11
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
        new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
    };
    /// <summary>
    /// Applies the landing effect of skill app.skillIdxSta to battle slot idx; the acting character
    /// is shared_data.btl_act_que_tbl[0]. Slots below shared_data.btl_ply_max are party members and
    /// the rest are enemies, with enemy number idx - btl_ply_max. Column 2 of the skill row chooses
    /// the handling family (up to 8, 9 or 10). Columns 8 and 9 choose the effects, and column 11
    /// plus the columns at KEY_DIR_0 and KEY_DIR_1 feed them. Returns 0 when nothing was applied or
    /// control leaves early. Otherwise it returns hit_flag: 1 for a landed hit, 2 for heal-style
    /// results, 3 for most type 10 support effects.
    /// </summary>
    private int skill_effect_draw_end(GameLib app, int idx)
    {
        // d counts the two effect passes. dam_draw_end is the column read in the current pass: 8
        // in the first pass and 9 in the second, so one skill can carry two effects.
        int d, dam_draw_end;
        // cj keeps the incoming idx so it can be written back after the damage-type and
        // heal/support handling.
        int cj;
        // val and dat_pos are scratch values reused by many unrelated branches as chances,
        // amounts, loop counters and queue positions. Every branch that reads them assigns them
        // first, so nothing carries over from one branch to another.
        int val = 0;
        int dat_pos = 0;
        // z is an extra timing offset added to the draw requests. It stays 0 unless the target is
        // the actor itself while a reflect count is running.
        int z = 0;
        // end_tikan_set is the base timing offset for the numbers and status changes this call
        // draws. Effects that queue a draw move it later, usually by 8, so that following draws
        // appear after earlier ones instead of on top of them.
        int end_tikan_set = 0;
        // hit_flag becomes the return value. Several branches write 0, 1, 2 or 3 into it, and the
        // pass loop of the damage types can raise it to 1 at the end of each pass.
        int hit_flag = 0;
        int ply_max;
        int chr_no;
        // ari_dam holds the HP damage actually dealt to the target by a drain. btl_damage_point is
        // restored from it after the actor's recovery draws have overwritten that field.
        int ari_dam;
        // pb is a 64-bit copy of the base damage, so the percent scaling below cannot overflow int
        // before the division by 100.
        long pb;
        // miss_flg marks an effect that only counts if attack_hit_flg is true by the end of the
        // pass. It decides whether a zero/miss number is drawn.
        bool miss_flg = false;
        // is_need_delay marks outcomes that produced no real effect, such as "nothing happened" or
        // an ineligible target. It blocks the success animation and stops hit_flag from being
        // raised to 1 at the end of a pass.
        bool is_need_delay = false;

        // The call does nothing and returns 0 in three cases. The first is an enemy acting while
        // app.btlemyTime is nonzero. The second is a downed enemy target when the column 8 effect
        // is neither KEY_DIR_8 nor 92, the two codes that call revival_set below. The third is
        // column 9 asking for a move after the attack (KEY_DIR_MAX) while app.chr_move_flg is
        // still set.
        if (((app.btlemyTime != 0) && (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max))
            || ((app.btl_chr_hp[idx] <= 0)
                && (idx >= shared_data.btl_ply_max)
                && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8)
                && (skill_data_tbl[app.skillIdxSta][8] != 92))
            || ((skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX)
                && (app.chr_move_flg != false)))
        {
            // Leaves before Attack_Target is updated and before any draw request or flag change.
            return (0);
        }

        // The effect is applied only when no battle effect is active (battle_efe_idx -1), or when
        // the active effect's buffer entry holds -1 or 165. For any other active effect the whole
        // block is skipped, and the method returns hit_flag, still 0, without setting
        // Attack_Target.
        if ((app.battle_efe_idx == -1)
            || (shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
            || (shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == 165))
        {
            // A target that is already down takes no effect other than the two revival codes. It
            // only gets a miss number, and miss_flg stays false, so the shared miss handling at
            // the end does not draw a second one.
            if ((app.btl_chr_hp[idx] <= 0) && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8) && (skill_data_tbl[app.skillIdxSta][8] != 92))
            {
                //既に戦闘不能
                //ミスダメージを表示させる
                dam_draw_req(app, idx, 0, 0, 10, 0);
                // KEY_DIR_20 is the phase most outcomes in this method end in. KEY_DIR_21 is used
                // by drains and some special effects, and 5 or 4 are used by knockouts and
                // escapes.
                app.btl_pha = KEY_DIR_20;
            }
            else
            {
                // The effect is blocked in three cases: the target has any bit of 17301504 set in
                // btl_chr_flg; effect 140 meets a target with bit 4 of btl_chr_flg2 set; or effect
                // 126 meets a target without that bit. A blocked target only gets ref_dam_set and
                // the miss handling at the end.
                if (((app.btl_chr_flg[idx] & 17301504) == 0)
                    && (((app.btl_chr_flg2[idx] & 4) == 0) || (skill_data_tbl[app.skillIdxSta][8] != 140))
                    && (((app.btl_chr_flg2[idx] & 4) != 0) || (skill_data_tbl[app.skillIdxSta][8] != 126)))
                {
                    // When the target is the actor itself, a reflect count is active and
                    // reflect_cnt has not fallen below reflect_cnt_keep, each call takes the
                    // current keep value as z and raises keep by 5. Repeated reflected hits are
                    // staggered this way: keep 0 gives z 0 and keep 5, and the next call gives z 5
                    // and keep 10.
                    z = 0;
                    if ((idx == shared_data.btl_act_que_tbl[0]) && (app.reflect_cnt != 0) && (app.reflect_cnt >= app.reflect_cnt_keep))
                    {
                        z = app.reflect_cnt_keep;
                        app.reflect_cnt_keep += 5;
                    }
                    // Effects KEY_DIR_29 and 135 skip the ace_shade_chk test. Every other effect
                    // needs that check to return 0 for this target; otherwise the target only gets
                    // ref_dam_set and the miss handling.
                    if ((skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_29) || (skill_data_tbl[app.skillIdxSta][8] == 135) || (ace_shade_chk(app, idx) == 0))
                    {
                        // Skill types up to 8 come here. Types 9 and 10 take the heal/support
                        // branch further down. Any other type applies nothing and returns hit_flag
                        // 0 after Attack_Target is set.
                        if (skill_data_tbl[app.skillIdxSta][2] <= 8)
                        {
                            // Saves idx before the effect passes; it is written back after them,
                            // before the damage calculation reads it.
                            cj = idx;
                            miss_flg = false;
                            hit_flag = 0;
                            // The animation times are set before the effect chain. Several
                            // outcomes below zero dam_ani_time again for results that should not
                            // play the damage animation.
                            app.dam_ani_time = 4;
                            app.startbtlaniTime = app.btlaniTime = 7;
                            // Clears bit 4 of btl_chr_flg and bit 512 of btl_chr_flg2 on the
                            // actor, not the target, before its skill resolves. The type 10
                            // support branch clears the same two bits.
                            app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= (~4);
                            app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] &= (~512);

                            // Only the damaging types (up to 7) start their draws 7 later, leaving
                            // room for the damage number. Type 8 starts at 0.
                            if (skill_data_tbl[app.skillIdxSta][2] <= 7)
                            {
                                end_tikan_set = 7;
                            }
                            // The status-effect passes run on the target only when its column 3
                            // code is not KEY_DIR_1, KEY_DIR_3, 11 or 6 and the skill is not type
                            // 1. Other skills go to the short list of column 8 effects under the
                            // else branch. The same test gates the damage calculation and the miss
                            // number further down.
                            if ((skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1) && (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_3) && (skill_data_tbl[app.skillIdxSta][3] != 11)
                                && (skill_data_tbl[app.skillIdxSta][3] != 6) && (skill_data_tbl[app.skillIdxSta][2] != 1))
                            {
                                // The target must have a btl_chr_def other than -1 and bit
                                // 1073741824 of btl_chr_flg clear. The support code KEY_DIR_21 can
                                // set that bit, and it then shields the target from both passes;
                                // the target gets a miss number instead.
                                if ((app.btl_chr_def[idx] != -1) && ((app.btl_chr_flg[idx] & 1073741824) == 0))
                                {
                                    // Each pass starts with attack_hit_flg false and phase
                                    // KEY_DIR_20. A pass whose code matches no branch still ends
                                    // with hit_flag 1, unless hit_flag is already 2 or
                                    // is_need_delay has been set.
                                    for (d = 0; d < 2; d++) // 2回ループさせる
                                    {
                                        dam_draw_end = 8 + d;
                                        app.attack_hit_flg = false;
                                        app.btl_pha = KEY_DIR_20;
                                        // Code 9 applies status 9 with column 11 as its value.
                                        // miss_flg makes the check after the chain draw a miss
                                        // number unless attack_hit_flg is true by then.
                                        if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 9)
                                        {
                                            miss_flg = true;
                                            kyoutuu_stat_set(app, idx, 9, 0, skill_data_tbl[app.skillIdxSta][11], end_tikan_set, 0);
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 11)
                                        {
                                            miss_flg = true;
                                            kyoutuu_stat_set(app, idx, 11, 0, skill_data_tbl[app.skillIdxSta][11], end_tikan_set, 0);
                                            app.btl_chr_flg[idx] |= 262144;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_1)
                                        {
                                            miss_flg = true;
                                            val = skill_data_tbl[app.skillIdxSta][11];
                                            if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                            {
                                                val = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                                            }
                                            kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, val, end_tikan_set, 0);
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 167)
                                        {
                                            app.attack_hit_flg = true;
                                            // Outcomes below 9 act only on party members, outcomes
                                            // from 9 up to KEY_DIR_4 only on enemies, and outcomes
                                            // from KEY_DIR_4 upward on anyone. A target outside
                                            // its outcome's range gets the else branch: no effect
                                            // and is_need_delay.
                                            if (((app.rand_inori_no < 9) && (idx < shared_data.btl_ply_max)) ||
                                                ((app.rand_inori_no >= 9) && (app.rand_inori_no < KEY_DIR_4) && (idx >= shared_data.btl_ply_max)) ||
                                                (app.rand_inori_no >= KEY_DIR_4))
                                            {
                                                switch (app.rand_inori_no)
                                                {
                                                    // Full heal: a 9999 recovery request on gauge 0.
                                                    // dam_ani_time 0 keeps the damage animation from
                                                    // playing, and hit_flag 2 marks a heal-style result
                                                    // that the end of the pass leaves alone.
                                                    case 0: case 9: case 16:   //全回復
                                                        app.dam_ani_time = 0;
                                                        dam_draw_req(app, idx, 9999, 0, 14, z + end_tikan_set);
                                                        hit_flag = 2;
                                                        break;

                                                    // Requests 999 on gauge 1, the gauge the revival
                                                    // code below fills from btl_chr_sp_max.
                                                    case 1:
                                                        app.dam_ani_time = 0;
                                                        dam_draw_req(app, idx, 999, 1, 14, z + end_tikan_set);
                                                        hit_flag = 2;
                                                        break;

                                                    // Requests both recoveries, the second one 14 later
                                                    // so the two numbers do not overlap.
                                                    case 2: case 17:
                                                        app.dam_ani_time = 0;
                                                        dam_draw_req(app, idx, 9999, 0, 14, z + end_tikan_set);
                                                        dam_draw_req(app, idx, 999, 1, 14, z + end_tikan_set + 14);
                                                        hit_flag = 2;
                                                        break;

                                                    case 4:      //チビ
                                                        // Bit 33554432 of btl_chr_flg2 marks a target that
                                                        // is already shrunk. The scale request, message and
                                                        // counter happen only the first time, and a repeat
                                                        // just sets the flag again.
                                                        if ((app.btl_chr_flg2[idx] & 33554432) == 0)
                                                        {
                                                            btl_chr_scale_req_set(app, idx, KEY_DIR_18, KEY_DIR_18, 0);
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "体が小さくなってしまった･･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "身体变小了！      ", string.Empty, KEY_DIR_18);
                                                            }
                                                            stat_counter_set(app, idx, KEY_DIR_15, 3, 8);
                                                        }
                                                        btl_chr_flg_set2(app, idx, 33554432);
                                                        hit_flag = 1;
                                                        break;

                                                    // A blank outcome: only a message is logged.
                                                    // is_need_delay means no animation plays and
                                                    // hit_flag stays 0 through the end of the pass.
                                                    case 11:     //はずれ
                                                        hit_flag = 0;
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                        }
                                                        is_need_delay = true;//遅延設定
                                                        break;

                                                    case 3: case 10:    //全ステータスUP
                                                        // Raises all parameters by KEY_DIR_ANA_ALL through
                                                        // para_all_up_set, with the usual timing offset.
                                                        // dam_ani_time 0 and hit_flag 2 treat it like a
                                                        // heal.
                                                        para_all_up_set(app, idx, KEY_DIR_ANA_ALL, z + end_tikan_set);
                                                        app.dam_ani_time = 0;
                                                        hit_flag = 2;
                                                        break;

                                                    case 5: case 12: case 18:   //カウントダウン付与
                                                        hit_flag = 0;
                                                        // A knockout countdown of 3 plus srnd(app) % 3, so 3
                                                        // to 5 for a non-negative roll. It hits party
                                                        // members always and enemies only when escaping is
                                                        // allowed (btl_esc_flg).
                                                        if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                                        {
                                                            dcount_dat_set(app, idx, 3 + srnd(app) % 3);
                                                            hit_flag = 1;
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "戦闘不能カウントダウンが付与された･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "倒计时开始……              ", string.Empty, KEY_DIR_18);
                                                            }
                                                        }
                                                        else if (app.rand_inori_no == KEY_DIR_0)
                                                        {
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                            }
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        else
                                                        {
                                                            dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        break;

                                                    case 6: case 13: case 19:   //9000ダメージ
                                                        hit_flag = 1;
                                                        // A fixed 9000 damage request. The amount
                                                        // dam_draw_req_sub returns is kept in
                                                        // btl_damage_point, counts as a combo step when
                                                        // nonzero, and is added negated to dam_keep_tbl, the
                                                        // same per-target stock the HP-to-1 outcome compares
                                                        // against HP.
                                                        app.btl_damage_point = dam_draw_req_sub(app, idx, 9000, z + end_tikan_set, 0);
                                                        if (app.btl_damage_point != 0)
                                                        {
                                                            skl_combo_num_add(app, shared_data.btl_act_que_tbl[0]);//コンボ回数カウント
                                                        }
                                                        app.dam_keep_tbl[idx] = app.dam_keep_tbl[idx] + (app.btl_damage_point * (-1));//上乗せするやつをストック
                                                        break;

                                                    case 23:
                                                        // HP to 1, for party members or in escapable
                                                        // battles. dam_limit_flg is raised only for the
                                                        // duration of the request.
                                                        if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                                        {
                                                            app.dam_limit_flg = true;
                                                            // The request is btl_chr_hp_write - 1, so a target
                                                            // showing 120 takes 119. When that value is 1 or
                                                            // less, or the stock in dam_keep_tbl already reaches
                                                            // btl_chr_hp - 1, the request is 0; the message is
                                                            // logged either way.
                                                            if ((app.btl_chr_hp_write[idx] > 1) && ((app.btl_chr_hp[idx] - 1) > app.dam_keep_tbl[idx]))
                                                            {
                                                                app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_chr_hp_write[idx] - 1, z + end_tikan_set, KEY_DIR_10);
                                                            }
                                                            else
                                                            {
                                                                app.btl_damage_point = dam_draw_req_sub(app, idx, 0, z + end_tikan_set, KEY_DIR_10);
                                                            }
                                                            app.dam_limit_flg = false;
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "HPが1になった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "HP 值降到 1 ……       ", string.Empty, KEY_DIR_18);
                                                            }
                                                            app.dam_keep_tbl[idx] = app.dam_keep_tbl[idx] + (app.btl_damage_point * (-1));//上乗せするやつをストック
                                                        }
                                                        else
                                                        {
                                                            dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        // hit_flag is 1 on both paths, but the ineligible
                                                        // path also sets is_need_delay, which keeps the
                                                        // animation off.
                                                        hit_flag = 1;
                                                        break;

                                                    case 24:  //アシスト増加
                                                        // The assist gauge gains KEY_DIR_18 only when
                                                        // player_num_get returns more than 4. Otherwise the
                                                        // "nothing happened" message is logged and
                                                        // is_need_delay is set.
                                                        if (player_num_get(app) > 4)
                                                        {
                                                            tr_gauge_add(app, KEY_DIR_18);
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "アシストゲージが増加した！", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "助攻计量值增加了！              ", string.Empty, KEY_DIR_18);
                                                            }
                                                            hit_flag = 2;
                                                        }
                                                        else
                                                        {
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                            }
                                                            app.dam_ani_time = 0;
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        app.dam_ani_time = 0;
                                                        // Both paths end by clearing the target marks
                                                        // through btl_target_reset, whatever the gauge did.
                                                        btl_target_reset(app);	// ターゲット状態解除
                                                        break;

                                                    case 25:  //アシスト減少
                                                        // Assist gauge loss, under the same player count
                                                        // test, taking KEY_DIR_18 directly from
                                                        // scr_hensu[393].
                                                        if (player_num_get(app) > 4)
                                                        {
                                                            app.scr_hensu[393] -= KEY_DIR_18;
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "アシストゲージが減少した･･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "助攻计量值减少了……               ", string.Empty, KEY_DIR_18);
                                                            }
                                                            hit_flag = 1;
                                                        }
                                                        else
                                                        {
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                            }
                                                            app.dam_ani_time = 0;
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        // is_need_delay is set on both paths. A successful
                                                        // loss therefore keeps hit_flag 1 yet plays no
                                                        // success animation.
                                                        is_need_delay = true;//遅延設定
                                                        app.dam_ani_time = 0;
                                                        btl_target_reset(app);	// ターゲット状態解除
                                                        break;

                                                    case 20: //半分
                                                        // Halve HP, with the same eligibility and
                                                        // dam_limit_flg handling as the HP-to-1 outcome.
                                                        if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                                        {
                                                            app.dam_limit_flg = true;
                                                            if (app.btl_chr_hp_write[idx] > 1)
                                                            {
                                                                // Integer division: a target showing 101 is asked
                                                                // for 50 and keeps 51. A value of 1 or less asks for
                                                                // 0.
                                                                app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_chr_hp_write[idx] / 2, z + end_tikan_set, KEY_DIR_10);
                                                            }
                                                            else
                                                            {
                                                                app.btl_damage_point = dam_draw_req_sub(app, idx, 0, z + end_tikan_set, KEY_DIR_10);
                                                            }
                                                            app.dam_limit_flg = false;
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "HPが半分になった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "HP 减半……     ", string.Empty, KEY_DIR_18);
                                                            }
                                                            app.dam_keep_tbl[idx] = app.dam_keep_tbl[idx] + (app.btl_damage_point * (-1));//上乗せするやつをストック
                                                        }
                                                        else
                                                        {
                                                            dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        hit_flag = 1;
                                                        break;

                                                    case 7: case 15: case 21:
                                                        // ref_ere_del runs before bit 16384 of btl_chr_flg
                                                        // is set and counter 14 is started. The support code
                                                        // KEY_DIR_20 below repeats these steps.
                                                        ref_ere_del(app, idx);
                                                        app.attack_hit_flg = true;
                                                        btl_chr_flg_set(app, idx, 16384);
                                                        stat_counter_set(app, idx, 14, 5, 8);
                                                        hit_flag = 2;
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "エナジ技無効化効果付与", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "能量技效果无效……                  ", string.Empty, KEY_DIR_18);
                                                        }
                                                        break;

                                                    case 8: case 22:
                                                        // Eligible targets have bit 256 of btl_chr_flg2
                                                        // cleared and bit 2048 set, with a 99/99 counter
                                                        // KEY_DIR_11. The message is logged even when the
                                                        // target was not eligible.
                                                        if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                                        {
                                                            app.attack_hit_flg = true;
                                                            app.btl_chr_flg2[idx] &= (~256);
                                                            app.btl_chr_flg2[idx] |= 2048;
                                                            stat_counter_set(app, idx, KEY_DIR_11, 99, 99);
                                                        }
                                                        else
                                                        {
                                                            dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "操作不能状態になった･･", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "进入了失控状态……               ", string.Empty, KEY_DIR_18);
                                                        }
                                                        // This 0 is raised to 1 at the end of the pass
                                                        // unless the ineligible path set is_need_delay.
                                                        hit_flag = 0;
                                                        break;

                                                    case 14: //逃げ切る
                                                        // Escape works only when escaping is allowed. It
                                                        // sets phase 4, turns the target around if it faces
                                                        // direction 0, and raises btl_all_esc_flg.
                                                        if ((app.btl_esc_flg == true))
                                                        {
                                                            app.btl_pha = 4;
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "この世のものとは思えぬ踊りに驚き", "敵は逃げ出した", KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "开始跳起了很意识流的舞蹈！                  ", "敌人逃走了！         ", KEY_DIR_18);
                                                            }

                                                            if (app.btl_chr_vector[idx] == 0)
                                                            {
                                                                app.btl_chr_vector[idx] = 1;
                                                                // Enemy models are addressed as 8 plus the enemy
                                                                // number in M_postRotate2, while party models use
                                                                // their scr_hensu[269 + idx] slot, as the
                                                                // turn-around code further down also shows.
                                                                M_postRotate2(8 + idx - shared_data.btl_ply_max, 0, 180, 0);							// 敵の向き変更
                                                            }
                                                            app.btl_effect = KEY_DIR_9;
                                                            app.btl_all_esc_flg = true;
                                                        }
                                                        else
                                                        {
                                                            if (japan)
                                                            {
                                                                btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                            }
                                                            else
                                                            {
                                                                btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                            }
                                                            is_need_delay = true;//遅延設定
                                                        }
                                                        app.dam_ani_time = 0;
                                                        // This outcome returns 0 at once on both paths.
                                                        // Attack_Target, the second pass, the end-of-pass
                                                        // checks and the miss handling are all skipped.
                                                        return (0);

                                                    case 26: //獲得経験値増加
                                                        // Sets get_exp_late to 4 and clears the target
                                                        // marks. hit_flag 2 keeps the end of the pass from
                                                        // turning it into a plain hit and from playing the
                                                        // hit animation.
                                                        hit_flag = 2;
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "獲得経験値が増加する！", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "获得的经验值增加了！    ", string.Empty, KEY_DIR_18);
                                                        }
                                                        app.get_exp_late = 4;
                                                        app.dam_ani_time = 0;
                                                        btl_target_reset(app);	// ターゲット状態解除
                                                        break;

                                                    case 27: //獲得GOLD増加
                                                        // Same as the experience outcome, but for
                                                        // get_gold_late.
                                                        hit_flag = 2;
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "獲得GOLDが増加する！", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "获得的金币增加！", string.Empty, KEY_DIR_18);
                                                        }
                                                        app.get_gold_late = 4;
                                                        app.dam_ani_time = 0;
                                                        btl_target_reset(app);	// ターゲット状態解除
                                                        break;

                                                    case 28:   //はずれ
                                                        // A second blank outcome like 11, which also zeroes
                                                        // dam_ani_time and clears the target marks. Any
                                                        // rand_inori_no value not listed in the switch
                                                        // leaves everything unchanged and hit_flag is raised
                                                        // to 1 at the end of the pass.
                                                        hit_flag = 0;
                                                        if (japan)
                                                        {
                                                            btl_msg_log_set(app, "なにもおこらなかった･･", string.Empty, KEY_DIR_18);
                                                        }
                                                        else
                                                        {
                                                            btl_msg_log_set(app, "什么都没有发生……          ", string.Empty, KEY_DIR_18);
                                                        }
                                                        app.dam_ani_time = 0;
                                                        btl_target_reset(app);	// ターゲット状態解除
                                                        is_need_delay = true;//遅延設定
                                                        break;
                                                }
                                            }
                                            else //対象以外なら、はじく
                                            {
                                                // An out-of-range target gets no animation time and
                                                // is_need_delay, so hit_flag is not raised for this
                                                // pass.
                                                app.dam_ani_time = 0;
                                                is_need_delay = true;//遅延設定
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 101)
                                        {
                                            // Code 101 calls all_stat_set with column 11 and the
                                            // column at KEY_DIR_0. miss_flg lets the check after
                                            // the chain draw a miss if no hit was recorded.
                                            all_stat_set(app, idx, skill_data_tbl[app.skillIdxSta][11], skill_data_tbl[app.skillIdxSta][KEY_DIR_0]);
                                            miss_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 99)
                                        {
                                            app.attack_hit_flg = true;
                                            // Code 99 gives a knockout countdown. Party members
                                            // always qualify, enemies only when escaping is
                                            // allowed, and bit 67108864 of btl_chr_flg blocks it
                                            // in both cases. Only a blocked or ineligible target
                                            // shows a miss.
                                            if (((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max)) && ((app.btl_chr_flg[idx] & 67108864) == 0))
                                            {
                                                // The percent chance is in the column at KEY_DIR_0.
                                                // A failed roll still counts as a hit because
                                                // attack_hit_flg was already set.
                                                if ((srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][KEY_DIR_0])
                                                {
                                                    // The count is column 11, plus 0 to 2 more when the
                                                    // column at KEY_DIR_1 holds 99. A column 11 of 3
                                                    // therefore gives 3 to 5.
                                                    val = skill_data_tbl[app.skillIdxSta][11];
                                                    if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                                    {
                                                        val = val + srnd(app) % 3;
                                                    }
                                                    dcount_dat_set(app, idx, val);
                                                }
                                            }
                                            else
                                            {
                                                miss_flg = true;
                                                app.attack_hit_flg = false;
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 195)
                                        {
                                            miss_flg = true;
                                            // Code 195: an eligible target drops to 1 HP with
                                            // chance KEY_DIR_ANA_ALL percent, otherwise to 1 SP
                                            // (named EP in the messages). Both the live and write
                                            // values are set.
                                            if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                            {
                                                app.attack_hit_flg = true;
                                                if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                                                {
                                                    app.btl_chr_hp[idx] = 1;
                                                    app.btl_chr_hp_write[idx] = 1;
                                                    if (idx < shared_data.btl_ply_max)
                                                    {
                                                        // Party members keep a display copy in scr_hensu: HP
                                                        // at 394 and SP at 410, each plus the member's slot
                                                        // read from scr_hensu[269 + idx]. Every direct HP or
                                                        // SP change below repeats this copy.
                                                        app.scr_hensu[394 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_hp[idx];	// 表示用HP設定
                                                    }
                                                    if (japan)
                                                    {
                                                        btl_msg_log_set(app, "HPが1になった･･", string.Empty, KEY_DIR_18);
                                                    }
                                                    else
                                                    {
                                                        btl_msg_log_set(app, "HP 值降到 1 ……       ", string.Empty, KEY_DIR_18);
                                                    }
                                                }
                                                else
                                                {
                                                    app.btl_chr_sp[idx] = 1;
                                                    app.btl_chr_sp_write[idx] = 1;
                                                    if (idx < shared_data.btl_ply_max)
                                                    {
                                                        app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];	// 表示用SP設定
                                                    }
                                                    if (japan)
                                                    {
                                                        btl_msg_log_set2(app, "EPが1になった･･", KEY_DIR_18);
                                                    }
                                                    else
                                                    {
                                                        btl_msg_log_set2(app, "EP 值减少至 1 ……      ", KEY_DIR_18);
                                                    }
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 116)
                                        {
                                            miss_flg = true;
                                            // Code 116 works only on party members or in escapable
                                            // battles, like most code paths that change HP or SP
                                            // directly.
                                            if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                            {
                                                app.attack_hit_flg = true;
                                                // With column 7 at 0, HP and SP are halved by
                                                // integer division but never left at 0: 51 becomes
                                                // 25, and 1 becomes 0 and is then set back to 1. Any
                                                // other column 7 value sets both to 1.
                                                if (skill_data_tbl[app.skillIdxSta][7] == 0)
                                                {
                                                    app.btl_chr_hp[idx] = (short)(app.btl_chr_hp[idx] / 2);//半分
                                                    if (app.btl_chr_hp[idx] == 0)
                                                    {
                                                        app.btl_chr_hp[idx] = 1;
                                                    }
                                                    app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];//write
                                                    app.btl_chr_sp[idx] = (short)(app.btl_chr_sp[idx] / 2);//半分
                                                    if (app.btl_chr_sp[idx] == 0)
                                                    {
                                                        app.btl_chr_sp[idx] = 1;
                                                    }
                                                    app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];//write
                                                    if (japan)
                                                    {
                                                        btl_msg_log_set(app, "HP･EPが半減した･･", string.Empty, KEY_DIR_18);
                                                    }
                                                    else
                                                    {
                                                        btl_msg_log_set(app, "HP & EP 减半……     ", string.Empty, KEY_DIR_18);
                                                    }
                                                }
                                                else
                                                {
                                                    app.btl_chr_hp[idx] = 1;
                                                    app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];//write
                                                    app.btl_chr_sp[idx] = 1;
                                                    app.btl_chr_sp_write[idx] = 1;
                                                    if (japan)
                                                    {
                                                        btl_msg_log_set2(app, "HP･EPが1になった･･", KEY_DIR_18);
                                                    }
                                                    else
                                                    {
                                                        btl_msg_log_set2(app, "HP & EP 减少至 1 ……       ", KEY_DIR_18);
                                                    }
                                                }
                                                // After either change, all_stat_set applies column
                                                // 11 and the column at KEY_DIR_0, and then the
                                                // display copies are refreshed.
                                                all_stat_set(app, idx, skill_data_tbl[app.skillIdxSta][11], skill_data_tbl[app.skillIdxSta][KEY_DIR_0]);
                                                if (idx < shared_data.btl_ply_max)
                                                {
                                                    app.scr_hensu[394 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_hp[idx];	// 表示用HP設定
                                                    app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];	// 表示用SP設定
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][8] == 144)
                                        {
                                            if ((idx < shared_data.btl_ply_max) || (app.btl_esc_flg == true))
                                            {
                                                app.attack_hit_flg = true;
                                                // Facing toggles between 0 and 1 through (vector +
                                                // 1) & 1. Bit 32768 of btl_chr_flg records that a
                                                // turn happened.
                                                app.btl_chr_vector[idx] = (sbyte)((app.btl_chr_vector[idx] + 1) & 1);							// 向きを変える
                                                if (idx < shared_data.btl_ply_max)
                                                {
                                                    M_postRotate2(0 + app.scr_hensu[269 + idx], 0, 180, 0);
                                                }
                                                else
                                                {
                                                    M_postRotate2(8 + idx - shared_data.btl_ply_max, 0, 180, 0);							// 敵の向き変更
                                                }
                                                app.btl_chr_flg[idx] |= 32768;
                                                break;
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 95)
                                        {
                                            // Code 95 applies one of three statuses chosen by
                                            // srnd(app) % 90: status 9 below KEY_DIR_18, status 11
                                            // below 60, status KEY_DIR_1 otherwise. Column 11 is
                                            // the value in all three cases.
                                            miss_flg = true;
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11];
                                            val = srnd(app) % 90;
                                            if (val < KEY_DIR_18)
                                            {
                                                kyoutuu_stat_set(app, idx, 9, 0, dat_pos, end_tikan_set, 0);
                                            }
                                            else if (val < 60)
                                            {
                                                kyoutuu_stat_set(app, idx, 11, 0, dat_pos, end_tikan_set, 0);
                                            }
                                            else if (val < 90)
                                            {
                                                kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, dat_pos, end_tikan_set, 0);
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 4)
                                        {
                                            // Code 4 lowers with the negated column 11 through
                                            // kyoutuu_stat_set mode 1. It then moves end_tikan_set
                                            // 8 later, so the extra status KEY_DIR_1 (when the
                                            // column at KEY_DIR_1 holds 99) draws after the
                                            // lowering.
                                            val = skill_data_tbl[app.skillIdxSta][11];
                                            kyoutuu_stat_set(app, idx, 4, val * (-1), 0, end_tikan_set, 1);
                                            end_tikan_set = end_tikan_set + 8;
                                            if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                            {
                                                kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], end_tikan_set, 0);
                                            }
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 5)
                                        {
                                            // Codes 5, 6 and 7 follow the same pattern with their
                                            // own status numbers. Codes 6 and 7 take the amount
                                            // from the column at KEY_DIR_0 instead when the column
                                            // at KEY_DIR_1 holds 99.
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11] * (-1);
                                            kyoutuu_stat_set(app, idx, 5, dat_pos, 0, end_tikan_set, 1);
                                            end_tikan_set = end_tikan_set + 8;
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 6)
                                        {
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11] * (-1);
                                            if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                            {
                                                dat_pos = skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * (-1);
                                            }
                                            kyoutuu_stat_set(app, idx, 6, dat_pos, 0, end_tikan_set, 1);
                                            end_tikan_set = end_tikan_set + 8;
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 7)
                                        {
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11] * (-1);
                                            if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                            {
                                                dat_pos = skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * (-1);
                                            }
                                            kyoutuu_stat_set(app, idx, 7, dat_pos, 0, end_tikan_set, 1);
                                            end_tikan_set = end_tikan_set + 8;
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_13)
                                        {
                                            // Code KEY_DIR_13 moves a share of the target's stats
                                            // to the actor. Column 11 of 0 moves str; 1 moves mnd
                                            // and mdef. Each moves the column 7 percent, with
                                            // integer division. Any other column 11 value does
                                            // nothing.
                                            if (skill_data_tbl[app.skillIdxSta][11] == 0)
                                            {
                                                // Example: a target with str 80 and column 7 of 25
                                                // loses 20, and the actor gains the same 20.
                                                val = app.btl_chr_str[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                                app.btl_chr_str[idx] -= (short)val;
                                                app.btl_chr_str[shared_data.btl_act_que_tbl[0]] += (short)val;
                                            }
                                            else if (skill_data_tbl[app.skillIdxSta][11] == 1)
                                            {
                                                val = app.btl_chr_mnd[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                                app.btl_chr_mnd[idx] -= (short)val;
                                                app.btl_chr_mnd[shared_data.btl_act_que_tbl[0]] += (short)val;
                                                val = app.btl_chr_mdef[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                                app.btl_chr_mdef[idx] -= (short)val;
                                                app.btl_chr_mdef[shared_data.btl_act_que_tbl[0]] += (short)val;
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 78)   //行動時間割合
                                        {
                                            // Code 78 pushes the target back in the action queue.
                                            // The step is btl_act_stn_time times the number of
                                            // living characters (btl_chr_max - btl_chr_death),
                                            // shifted right once; multiplication binds before the
                                            // shift. The negated step is the floor.
                                            app.attack_hit_flg = true;
                                            val = app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1;
                                            dat_pos = (app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1) * (-1);
                                            // Example: with 100 and 4 alive, the step is 200 and
                                            // the floor -200. A count of 50 becomes -150, or -50
                                            // for an enemy when escape is off, because the step is
                                            // halved. Counts already below the floor are left
                                            // unchanged.
                                            if (app.btl_act_que_time_cnt[idx] >= dat_pos)
                                            {
                                                if ((idx >= shared_data.btl_ply_max) && (app.btl_esc_flg == false))
                                                {
                                                    val >>= 1;
                                                }
                                                app.btl_act_que_time_cnt[idx] = (short)(app.btl_act_que_time_cnt[idx] - val);
                                                if (app.btl_act_que_time_cnt[idx] < dat_pos)
                                                {
                                                    app.btl_act_que_time_cnt[idx] = (short)dat_pos;
                                                }
                                            }
                                            // The queue is re-sorted for the target unless the
                                            // target is the actor itself.
                                            if (idx != shared_data.btl_act_que_tbl[0])
                                            {
                                                btl_que_chr_sort(app, idx);
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 80)   //全ステータス減少
                                        {
                                            // Lowers all parameters by column 11 through
                                            // para_all_down_set. It passes z as its timing, not
                                            // end_tikan_set.
                                            para_all_down_set(app, idx, skill_data_tbl[app.skillIdxSta][11], 100, z, 0);
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_14)   //ちいさく
                                        {
                                            // Code KEY_DIR_14 is the shrink of prayer outcome 4,
                                            // but limited to party members and escapable battles.
                                            // Its hit is set only for those targets.
                                            if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                            {
                                                if ((app.btl_chr_flg2[idx] & 33554432) == 0)
                                                {
                                                    btl_chr_scale_req_set(app, idx, KEY_DIR_18, KEY_DIR_18, 0);
                                                    if (japan)
                                                    {
                                                        btl_msg_log_set(app, "体が小さくなってしまった･･･", string.Empty, KEY_DIR_18);
                                                    }
                                                    else
                                                    {
                                                        btl_msg_log_set(app, "身体变小了！      ", string.Empty, KEY_DIR_18);
                                                    }
                                                    stat_counter_set(app, idx, KEY_DIR_15, 3, 8);
                                                }
                                                btl_chr_flg_set2(app, idx, 33554432);
                                                app.attack_hit_flg = true;
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 111)
                                        {
                                            // Code 111 lowers one of parameter slots 4 to 7 by the
                                            // negated column 11. The slot is chosen by srnd(app) %
                                            // 100 against the thresholds KEY_DIR_13,
                                            // KEY_DIR_ANA_ALL, 75 and 100.
                                            val = srnd(app) % 100;
                                            if (val < KEY_DIR_13)
                                            {
                                                para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * (-1), end_tikan_set, 4, 5, 8, KEY_DIR_3, -50, 1);
                                            }
                                            else if (val < KEY_DIR_ANA_ALL)
                                            {
                                                para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * (-1), end_tikan_set, 5, 5, 8, KEY_DIR_4, -50, 1);
                                            }
                                            else if (val < 75)
                                            {
                                                para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * (-1), end_tikan_set, 6, 5, 8, KEY_DIR_5, -50, 1);
                                            }
                                            else if (val < 100)
                                            {
                                                para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * (-1), end_tikan_set, 7, 5, 8, KEY_DIR_6, -50, 1);
                                            }
                                            app.attack_hit_flg = true;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 102)
                                        {
                                            miss_flg = true;
                                            // Code 102 sets an eligible target to 1 HP and 1 SP.
                                            // For any other target, miss_flg shows a miss.
                                            if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                            {
                                                app.attack_hit_flg = true;
                                                app.btl_chr_hp[idx] = 1;
                                                app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];//write
                                                app.btl_chr_sp[idx] = 1;
                                                app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];//write
                                                if (idx < shared_data.btl_ply_max)
                                                {
                                                    app.scr_hensu[394 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_hp[idx];	// 表示用HP設定
                                                    app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];	// 表示用SP設定
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_29)
                                        {
                                            // Code KEY_DIR_29 always sets phase KEY_DIR_21. Column
                                            // 7 of 0 strips a living target's raised stats. Each
                                            // of the buff bits 2, 1, 4 and 8 in btl_chr_stat
                                            // resets its add value, its status flag and its
                                            // counter, and a positive mdef add is cleared.
                                            app.btl_pha = KEY_DIR_21;
                                            if ((skill_data_tbl[app.skillIdxSta][7] == 0) && (app.btl_chr_hp[idx] > 0))
                                            {
                                                if ((app.btl_chr_stat[idx] & 2) != 0)
                                                {
                                                    app.btl_chr_add_str[idx] = 0;
                                                    btl_stat_flg_set(app, idx, 0x02, 0x01);
                                                    stat_counter_set(app, idx, 8, 0, 0);
                                                }
                                                if ((app.btl_chr_stat[idx] & 1) != 0)
                                                {
                                                    app.btl_chr_add_agl[idx] = 0;
                                                    btl_stat_flg_set(app, idx, 0x01, 0x01);
                                                    stat_counter_set(app, idx, 10, 0, 0);
                                                }
                                                if ((app.btl_chr_stat[idx] & 4) != 0)
                                                {
                                                    app.btl_chr_add_def[idx] = 0;
                                                    btl_stat_flg_set(app, idx, 0x04, 0x01);
                                                    stat_counter_set(app, idx, 9, 0, 0);
                                                }
                                                if ((app.btl_chr_stat[idx] & 8) != 0)
                                                {
                                                    app.btl_chr_add_mnd[idx] = 0;
                                                    btl_stat_flg_set(app, idx, 0x08, 0x01);
                                                    stat_counter_set(app, idx, 11, 0, 0);
                                                }
                                                if (app.btl_chr_add_mdef[idx] > 0)
                                                {
                                                    app.btl_chr_add_mdef[idx] = 0;
                                                }
                                                app.attack_hit_flg = true;
                                            }
                                            else if (skill_data_tbl[app.skillIdxSta][7] == 2)
                                            {
                                                app.attack_hit_flg = true;
                                                // With column 7 of 2 the effect runs only while
                                                // inferno_flg is false, and it sets that flag first,
                                                // so it cannot repeat until something else clears
                                                // the flag.
                                                if (app.inferno_flg == false)
                                                {
                                                    app.inferno_flg = true;
                                                    if (idx < shared_data.btl_ply_max)
                                                    {
                                                        // Against the party, one random slot (srnd(app) %
                                                        // btl_ply_max) drops to 1 HP, and every other living
                                                        // member holding more than 1 SP drops to 1 SP.
                                                        // Downed members are skipped. Against an enemy, only
                                                        // a zero number is drawn.
                                                        ply_max = shared_data.btl_ply_max;
                                                        dat_pos = srnd(app) % shared_data.btl_ply_max;
                                                        for (val = 0; val < ply_max; val++)
                                                        {
                                                            if (app.btl_chr_hp[val] > 0)
                                                            {
                                                                if (val != dat_pos)
                                                                {
                                                                    if (app.btl_chr_sp[val] > 1)
                                                                    {
                                                                        app.btl_chr_sp[val] = 1;
                                                                        app.btl_chr_sp_write[val] = 1;
                                                                        if (val < shared_data.btl_ply_max)
                                                                        {
                                                                            app.scr_hensu[410 + app.scr_hensu[269 + val]] = (short)app.btl_chr_sp[val];	// 表示用SP設定
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    app.btl_chr_hp[val] = 1;
                                                                    app.btl_chr_hp_write[val] = 1;
                                                                    if (val < shared_data.btl_ply_max)
                                                                    {
                                                                        app.scr_hensu[394 + app.scr_hensu[269 + val]] = (short)app.btl_chr_hp[val];	// 表示用HP設定
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                                        end_tikan_set = end_tikan_set + 8;
                                                    }
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_25)
                                        {
                                            // Code KEY_DIR_25 clears bit 16777216 of the actor's
                                            // btl_chr_flg, not the target's.
                                            app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= (~16777216);
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_30)
                                        {
                                            // Code KEY_DIR_30 reaches party members, or enemies
                                            // when both jyogai_flg and escaping are allowed.
                                            if ((idx < shared_data.btl_ply_max) || ((app.jyogai_flg == true) && (app.btl_esc_flg == true)))
                                            {
                                                if (app.jyogai_flg == true)
                                                {
                                                    // With jyogai_flg set, jyogai_set handles the target
                                                    // and the method returns 0 at once, skipping
                                                    // Attack_Target and all later steps.
                                                    jyogai_set(app, idx);
                                                    return (0);
                                                }
                                                else
                                                {
                                                    // Without jyogai_flg, column 11 of 0 sets the
                                                    // member's btl_chr_pos to 1 and column 11 of 1 sets
                                                    // it to 0. An ineligible target shows a miss only
                                                    // when column 11 is -1.
                                                    if (skill_data_tbl[app.skillIdxSta][11] == 0)
                                                    {
                                                        shared_data.btl_chr_pos[idx] = 1;
                                                    }
                                                    else if (skill_data_tbl[app.skillIdxSta][11] == 1)
                                                    {
                                                        shared_data.btl_chr_pos[idx] = 0;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (skill_data_tbl[app.skillIdxSta][11] == -1)
                                                {
                                                    miss_flg = true;
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 85)  //種族を設定する技
                                        {
                                            if (idx >= shared_data.btl_ply_max)
                                            {
                                                app.attack_hit_flg = true;
                                                // Code 85 writes column 11 into btl_mst_zoku for an
                                                // enemy, the same value the knockout code KEY_DIR_9
                                                // tests. A party member shows a miss.
                                                app.btl_mst_zoku[idx - shared_data.btl_ply_max] = (sbyte)skill_data_tbl[app.skillIdxSta][11];
                                                hit_flag = 0;
                                            }
                                            else
                                            {
                                                miss_flg = true;
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 159)  //ステータスアップ効果解除
                                        {
                                            // The same buff strip as KEY_DIR_29 with column 7 of
                                            // 0, but without the HP test and with a message. It
                                            // always counts as a hit.
                                            app.attack_hit_flg = true;
                                            if ((app.btl_chr_stat[idx] & 2) != 0)
                                            {
                                                app.btl_chr_add_str[idx] = 0;
                                                btl_stat_flg_set(app, idx, 0x02, 0x01);
                                                stat_counter_set(app, idx, 8, 0, 0);
                                            }
                                            if ((app.btl_chr_stat[idx] & 1) != 0)
                                            {
                                                app.btl_chr_add_agl[idx] = 0;
                                                btl_stat_flg_set(app, idx, 0x01, 0x01);
                                                stat_counter_set(app, idx, 10, 0, 0);
                                            }
                                            if ((app.btl_chr_stat[idx] & 4) != 0)
                                            {
                                                app.btl_chr_add_def[idx] = 0;
                                                btl_stat_flg_set(app, idx, 0x04, 0x01);
                                                stat_counter_set(app, idx, 9, 0, 0);
                                            }
                                            if ((app.btl_chr_stat[idx] & 8) != 0)
                                            {
                                                app.btl_chr_add_mnd[idx] = 0;
                                                btl_stat_flg_set(app, idx, 0x08, 0x01);
                                                stat_counter_set(app, idx, 11, 0, 0);
                                            }
                                            if (app.btl_chr_add_mdef[idx] > 0)
                                            {
                                                app.btl_chr_add_mdef[idx] = 0;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "ステータスUP効果が解除された！", string.Empty, KEY_DIR_18);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "状态提升效果解除！                   ", string.Empty, KEY_DIR_18);
                                            }
                                            hit_flag = 0;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 200)  //EPを0
                                        {
                                            // Code 200 sets SP to 0 in both the live and write
                                            // values and, for party members, in the display copy.
                                            app.attack_hit_flg = true;
                                            app.btl_chr_sp[idx] = 0;
                                            app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];//write
                                            if (idx < shared_data.btl_ply_max)
                                            {
                                                app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];	// 表示用SP設定
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "EPが0になった", string.Empty, KEY_DIR_18);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "EP 清零。          ", string.Empty, KEY_DIR_18);
                                            }
                                            hit_flag = 0;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_9)
                                        {
                                            miss_flg = true;
                                            // Code KEY_DIR_9 is an instant knockout gated by the
                                            // column at KEY_DIR_1. 99 needs the enemy's
                                            // btl_mst_zoku to equal the column at KEY_DIR_0, 98
                                            // needs it to be 1 or 2, and 97 admits any target.
                                            if (((skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99) && (idx >= shared_data.btl_ply_max) && (app.btl_mst_zoku[idx - shared_data.btl_ply_max] == skill_data_tbl[app.skillIdxSta][KEY_DIR_0]))
                                                || ((skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98) && (idx >= shared_data.btl_ply_max) && ((app.btl_mst_zoku[idx - shared_data.btl_ply_max] == 1) || (app.btl_mst_zoku[idx - shared_data.btl_ply_max] == 2)))
                                                || (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 97))
                                            {
                                                dat_pos = skill_data_tbl[app.skillIdxSta][11];
                                                if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                                {
                                                    // Column 11 is the percent chance. Because of the
                                                    // idx test here, only enemies can fall, and only
                                                    // when escaping is allowed; party members and failed
                                                    // rolls go to the miss check.
                                                    if (((srnd(app) % 100) < dat_pos) && (idx >= shared_data.btl_ply_max))
                                                    {
                                                        hit_flag = 1;
                                                        app.attack_hit_flg = true;
                                                        app.dam_ani_time = app.btlaniTime = 0;
                                                        btl_death_set(app, idx, 0);
                                                        app.btl_pha = KEY_DIR_20;
                                                        btl_msg_log_clear(app);
                                                        // A knockout returns 1 at once, after clearing the
                                                        // message log and both animation times. The second
                                                        // pass and Attack_Target are skipped.
                                                        return (hit_flag);
                                                    }
                                                }
                                            }
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][8] == 14)
                                        {
                                            kyoutuu_stat_set(app, idx, 14, 0, skill_data_tbl[app.skillIdxSta][11], end_tikan_set, 1);
                                            app.attack_hit_flg = true;
                                            hit_flag = 0;
                                            break;
                                        }
                                        // Draws the miss number for a pass that needed a hit and
                                        // got none. -1 marks an empty column and 74 is the steal
                                        // effect handled after the loop, so neither shows a miss
                                        // here. end_tikan_set becomes 8 so a later draw follows
                                        // the miss.
                                        if ((miss_flg == true) && (app.attack_hit_flg == false) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != -1) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != 74))
                                        {
                                            app.btl_pha = KEY_DIR_20;
                                            dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                            end_tikan_set = 8;
                                        }
                                        // The success animation and voice play only for type 8
                                        // skills, and only when this pass hit a non-empty code, is
                                        // not a heal-style result (hit_flag 2) and is not a
                                        // no-effect result.
                                        if ((app.attack_hit_flg == true) && (skill_data_tbl[app.skillIdxSta][2] == 8) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != -1) && (hit_flag != 2) && (is_need_delay == false))
                                        {
                                            if (idx < shared_data.btl_ply_max)
                                            {
                                                // Party members whose cobj_ani_type is 6 use
                                                // animation 7 instead of 4.
                                                if (cobj_ani_type[0 + app.scr_hensu[269 + idx]] == 6)
                                                {
                                                    btl_animation_req(app.scr_hensu[269 + idx], 7, 0.05f, 1);
                                                }
                                                else
                                                {
                                                    btl_animation_req(app.scr_hensu[269 + idx], 4, 0.05f, 1);
                                                }
                                                // The voice id is the table entry at row 5, column
                                                // chr_no * 2, plus btl_voi_road_idx and a random 0
                                                // to 2. Character 3 uses entry 6 instead when
                                                // party_col_chg_chk(app, 1) is true.
                                                chr_no = app.scr_hensu[269 + idx];
                                                if ((chr_no == 3) && party_col_chg_chk(app, 1))
                                                {
                                                    chr_no = 6;
                                                }
                                                voice_req(btl_voi_start_tbl[5, chr_no * 2] + app.btl_voi_road_idx + srnd(app) % 3);
                                            }
                                            else
                                            {
                                                // Enemies play animation 6. A voice plays only when
                                                // a boss voice set is loaded, and either no
                                                // particular boss is named (btl_voi_boss_no -1) or
                                                // this enemy's btl_emy_no matches it.
                                                btl_emy_animation_req(idx - shared_data.btl_ply_max, 6, 0.05f, 1);
                                                if (app.btl_voi_boss_idx != -1)
                                                {
                                                    if ((app.btl_voi_boss_no == -1) || (app.btl_emy_no[idx - shared_data.btl_ply_max] == app.btl_voi_boss_no))
                                                    {
                                                        voice_req(btl_boss_voi_start_tbl[2, app.btl_voi_boss_idx] + srnd(app) % 3);
                                                    }
                                                }
                                            }
                                        }
                                        // miss_flg is reset every pass, so the miss handling at
                                        // the end of the method never fires from this loop.
                                        // hit_flag is raised to 1 unless it holds 2 or
                                        // is_need_delay is set, so the 0 written by several
                                        // branches above does not survive the pass.
                                        miss_flg = false;
                                        if ((is_need_delay == false) && (hit_flag != 2))
                                        {
                                            hit_flag = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // Targets without btl_chr_def, or shielded by bit 1073741824,
                                    // get a miss number except for the steal effect 74.
                                    // end_tikan_set becomes 8 for whatever draws next.
                                    if (skill_data_tbl[app.skillIdxSta][8] != 74)
                                    {
                                        dam_draw_req(app, idx, 0, 0, 10, z + end_tikan_set);
                                    }
                                    app.btl_pha = KEY_DIR_20;
                                    end_tikan_set = 8;
                                }
                            }
                            else //物理攻撃
                            {
                                // Targets filtered out by column 3 or type 1 still receive four
                                // column 8 effects: the queue push-back 78, lowering 7, lowering 4
                                // (also used by skill 149 with its own chance) and knockout
                                // KEY_DIR_9.
                                app.btl_pha = KEY_DIR_20;
                                if (skill_data_tbl[app.skillIdxSta][8] == 78)   //行動時間割合
                                {
                                    // Same push-back arithmetic, floor and enemy halving as code
                                    // 78 in the pass loop.
                                    val = app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1;
                                    dat_pos = (app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1) * (-1);
                                    if (app.btl_act_que_time_cnt[idx] >= dat_pos)
                                    {
                                        if ((idx >= shared_data.btl_ply_max) && (app.btl_esc_flg == false))
                                        {
                                            val >>= 1;
                                        }
                                        app.btl_act_que_time_cnt[idx] = (short)(app.btl_act_que_time_cnt[idx] - val);
                                        if (app.btl_act_que_time_cnt[idx] < dat_pos)
                                        {
                                            app.btl_act_que_time_cnt[idx] = (short)dat_pos;
                                        }
                                    }
                                    if (idx != shared_data.btl_act_que_tbl[0])
                                    {
                                        btl_que_chr_sort(app, idx);
                                    }
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == 7)
                                {
                                    // Here the lowering amount is the negated column at KEY_DIR_0,
                                    // where the pass loop used column 11.
                                    kyoutuu_stat_set(app, idx, 7, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * (-1), 0, end_tikan_set, 1);
                                    end_tikan_set = end_tikan_set + 8;
                                    app.attack_hit_flg = true;
                                }
                                else if ((skill_data_tbl[app.skillIdxSta][8] == 4) || (app.skillIdxSta == 149))
                                {
                                    // For skill 149 the lowering lands only with the percent
                                    // chance in the column at KEY_DIR_1, and a failure draws a
                                    // zero number 7 + z later. Other skills with code 4 always
                                    // apply it. Both paths count as a hit.
                                    if ((app.skillIdxSta != 149) || ((srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][KEY_DIR_1]))
                                    {
                                        kyoutuu_stat_set(app, idx, 4, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * (-1), 0, end_tikan_set, 1);
                                    }
                                    else
                                    {
                                        dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                    }
                                    end_tikan_set = end_tikan_set + 8;
                                    app.attack_hit_flg = true;
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_9)
                                {
                                    // Knockout with the percent chance in the column at KEY_DIR_0,
                                    // for party members or in escapable battles. Success sets
                                    // phase 5 instead of returning, so the damage step that
                                    // follows still runs.
                                    dat_pos = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                                    if ((app.btl_esc_flg == true) || (idx < shared_data.btl_ply_max))
                                    {
                                        if ((srnd(app) % 100) < dat_pos)
                                        {
                                            hit_flag = 1;
                                            app.attack_hit_flg = true;
                                            app.dam_ani_time = app.btlaniTime = 0;
                                            btl_death_set(app, idx, 0);
                                            app.btl_pha = 5;
                                            btl_msg_log_clear(app);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                        }
                                    }
                                    else
                                    {
                                        dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                    }
                                }
                            }

                            // Effect 74 calls skill_steal_set after either branch above, for every
                            // skill of type up to 8 that carries it in column 8.
                            if (skill_data_tbl[app.skillIdxSta][8] == 74)
                            {
                                skill_steal_set(app, idx);
                            }
                            // Restores idx from the copy taken before the effect passes, before
                            // the damage step reads it.
                            idx = cj;

                            // Damage step for types up to 7. btl_damage_point is cleared first so
                            // a skill that skips the calculation leaves no stale value.
                            // attack_hit_flg is forced true before the calculation.
                            app.btl_damage_point = 0;
                            if (skill_data_tbl[app.skillIdxSta][2] <= 7)
                            {
                                app.attack_hit_flg = true;
                                if ((skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1) && (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_3) && (skill_data_tbl[app.skillIdxSta][3] != 11) && (skill_data_tbl[app.skillIdxSta][3] != 6) && (skill_data_tbl[app.skillIdxSta][2] != 1))
                                {
                                    // Type 3 skills and effect 57, except effects KEY_DIR_26 and
                                    // 136, use btl_damage_get mode 0 and then scale by a percent.
                                    // All other damaging skills take mode 1 without that scaling.
                                    if (((skill_data_tbl[app.skillIdxSta][2] == 3) || (skill_data_tbl[app.skillIdxSta][8] == 57))
                                        && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_26) && (skill_data_tbl[app.skillIdxSta][8] != 136))
                                    {
                                        app.btl_damage_point = btl_damage_get(app, shared_data.btl_act_que_tbl[0], idx, 0);//こちらが攻撃側
                                        // A base damage of 0 or 1 is left unscaled. The percent is
                                        // column 7 unless an effect overrides it below; skill
                                        // 172's 150 turns a base of 400 into 600.
                                        if (app.btl_damage_point > 1)
                                        {
                                            val = skill_data_tbl[app.skillIdxSta][7];
                                            if (skill_data_tbl[app.skillIdxSta][8] == 112)
                                            {
                                                // Effect 112 uses the column at KEY_DIR_1 as the
                                                // percent instead, with the percent chance given in
                                                // column 11.
                                                if ((srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][11])
                                                {
                                                    val = skill_data_tbl[app.skillIdxSta][KEY_DIR_1];
                                                }
                                            }
                                            else if (skill_data_tbl[app.skillIdxSta][8] == 223)
                                            {
                                                // Effect 223 scales the percent by the actor's share
                                                // of HP left: 150 percent at 60 of 120 HP becomes
                                                // 75.
                                                val = val * app.btl_chr_hp_write[shared_data.btl_act_que_tbl[0]] / app.btl_chr_hp_max[shared_data.btl_act_que_tbl[0]];
                                            }
                                            else if (skill_data_tbl[app.skillIdxSta][8] == 221)
                                            {
                                                // Effect 221 with the column at KEY_DIR_1 of 0
                                                // replaces the base damage by (scr_hensu[738 + actor
                                                // slot] + 1) times column 11, and that value is
                                                // still scaled by the percent below. With any other
                                                // value, the percent doubles when that counter plus
                                                // 1 is odd.
                                                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 0)
                                                {
                                                    app.btl_damage_point = (app.scr_hensu[738 + app.scr_hensu[269 + shared_data.btl_act_que_tbl[0]]] + 1) * skill_data_tbl[app.skillIdxSta][11];
                                                }
                                                else if (((app.scr_hensu[738 + app.scr_hensu[269 + shared_data.btl_act_que_tbl[0]]] + 1) & 1) != 0)
                                                {
                                                    val = val << 1;
                                                }
                                            }
                                            else if ((skill_data_tbl[app.skillIdxSta][8] == 185) && ((app.btl_chr_flg2[idx] & 4) != 0))
                                            {
                                                val = skill_data_tbl[app.skillIdxSta][11];
                                            }
                                            pb = app.btl_damage_point;
                                            // The product is taken in 64 bits before the division
                                            // by 100, then cast back to int and passed through
                                            // damage_counter_stop.
                                            app.btl_damage_point = (int)(pb * val / 100L);
                                            app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
                                        }
                                    }
                                    else
                                    {
                                        app.btl_damage_point = btl_damage_get(app, shared_data.btl_act_que_tbl[0], idx, 1);
                                    }
                                    // If the damage call has cleared attack_hit_flg, the damage is
                                    // dropped.
                                    if (app.attack_hit_flg == false)
                                    {
                                        app.btl_damage_point = 0;
                                    }
                                    // Any damage of 1 or more makes the skill a hit. With
                                    // btl_com_dat 2 and the SYS_KEY_BUTTON_MOVE_END bit in the
                                    // target's btl_chr_flg2, the sign bit (int.MinValue) of
                                    // btl_chr_flg2 is set and counter KEY_DIR_3 is started.
                                    if (app.btl_damage_point >= 1)
                                    {
                                        hit_flag = 1;
                                        if ((app.btl_com_dat == 2) && ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0))
                                        {
                                            app.btl_chr_flg2[idx] |= int.MinValue;
                                            stat_counter_set(app, idx, KEY_DIR_3, 3, 3);
                                        }
                                    }
                                    // btlaniTime 8 is used for the damage draw; drains replace it
                                    // with 6 afterwards.
                                    app.btlaniTime = 8;
                                    if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11)     // ドレイン
                                    {
                                        ari_dam = 0;
                                        // Column 11 of 1 drains SP. The damage is drawn negated on
                                        // the target's gauge 1. Whatever that call returns is
                                        // handed, negated again, to the actor as a recovery
                                        // KEY_DIR_22 + damage_wait later, with a sound at the same
                                        // time.
                                        if (skill_data_tbl[app.skillIdxSta][11] == 1)
                                        {
                                            app.attack_hit_flg = true;
                                            app.btl_damage_point = dam_draw_req(app, idx, app.btl_damage_point * (-1), 1, 14, z);
                                            app.btl_damage_point = dam_draw_req(app, shared_data.btl_act_que_tbl[0], app.btl_damage_point * (-1), 1, KEY_DIR_8, KEY_DIR_22 + app.damage_wait);
                                            if (app.btl_damage_point != 0)
                                            {
                                                snd_req_set(app, KEY_DIR_10, KEY_DIR_22 + app.damage_wait);
                                            }
                                            // damage_wait grows by 14 per drain, so a following
                                            // drain queues its recovery draw and sound after this
                                            // one.
                                            app.damage_wait += 14;
                                            drain_dam_set(app, KEY_DIR_6 + app.damage_wait, 0);
                                        }
                                        else if ((skill_data_tbl[app.skillIdxSta][11] == 3) || (skill_data_tbl[app.skillIdxSta][11] == 0))
                                        {
                                            app.attack_hit_flg = true;
                                            if ((idx != shared_data.btl_act_que_tbl[0]) || (skill_data_tbl[app.skillIdxSta][11] == 0) || (skill_data_tbl[app.skillIdxSta][11] == 3))
                                            {
                                                app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, z, 0);
                                                ari_dam = app.btl_damage_point;
                                                // Column 11 of 3 returns a tenth, so 300 damage
                                                // gives 30. Column 11 of 0 divides the damage by the
                                                // column at KEY_DIR_0, which must not be 0, because
                                                // integer division by zero throws.
                                                if (skill_data_tbl[app.skillIdxSta][11] == 3)
                                                {
                                                    dam_draw_req(app, shared_data.btl_act_que_tbl[0], ((app.btl_damage_point / 10) * -1), 1, KEY_DIR_8, KEY_DIR_27 + app.damage_wait);
                                                }
                                                else
                                                {
                                                    app.btl_damage_point = dam_draw_req(app, shared_data.btl_act_que_tbl[0], ((app.btl_damage_point / skill_data_tbl[app.skillIdxSta][KEY_DIR_0]) * -1), 0, KEY_DIR_8, KEY_DIR_12 + app.damage_wait);
                                                }
                                                if (app.btl_damage_point != 0)
                                                {
                                                    snd_req_set(app, KEY_DIR_10, KEY_DIR_27 + app.damage_wait);
                                                }
                                                app.damage_wait += 14;
                                                drain_dam_set(app, KEY_DIR_6 + app.damage_wait, 0);
                                            }
                                        }
                                        else
                                        {
                                            // Any other column 11 value damages the target with no
                                            // recovery for the actor.
                                            app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, z, 0);
                                            ari_dam = app.btl_damage_point;
                                        }
                                        app.btl_damage_point = ari_dam;
                                        // With column 11 of 1, the result is added to the
                                        // dam_keep_tbl stock when non_death_chk returns 0, and an
                                        // overkill is counted once the stock reaches the target's
                                        // HP.
                                        if ((skill_data_tbl[app.skillIdxSta][11] == 1) && (non_death_chk(app, idx) == 0))
                                        {
                                            app.dam_keep_tbl[idx] = app.dam_keep_tbl[idx] + (app.btl_damage_point * (-1));//上乗せするやつをストック
                                            if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
                                            {
                                                app.over_kill_num[idx] = app.over_kill_num[idx] + 1;
                                            }
                                        }
                                        if (app.btl_damage_point != 0)
                                        {
                                            skl_combo_num_add(app, shared_data.btl_act_que_tbl[0]);//コンボ回数カウント
                                        }
                                    }
                                    else
                                    {
                                        // half_dam_hit_flg selects mode KEY_DIR_10 for this one
                                        // request and is cleared right after, so it never carries
                                        // over to the next target.
                                        if (app.half_dam_hit_flg == true)
                                        {
                                            app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, z, KEY_DIR_10);
                                        }
                                        else
                                        {
                                            app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, z, 0);
                                        }

                                        app.half_dam_hit_flg = false;
                                        // The negated result is stocked in dam_keep_tbl only when
                                        // non_death_chk returns 0. Once the stock is at least
                                        // btl_chr_hp, over_kill_num goes up by one.
                                        if (non_death_chk(app, idx) == 0)
                                        {
                                            app.dam_keep_tbl[idx] = app.dam_keep_tbl[idx] + (app.btl_damage_point * (-1));//上乗せするやつをストック
                                            if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
                                            {
                                                app.over_kill_num[idx] = app.over_kill_num[idx] + 1;
                                            }
                                        }
                                        if (app.btl_damage_point != 0)
                                        {
                                            skl_combo_num_add(app, shared_data.btl_act_que_tbl[0]);//コンボ回数カウント
                                        }
                                        // btl_damage_point is zeroed after non-drain damage, while
                                        // a drain leaves ari_dam in it.
                                        app.btl_damage_point = 0;
                                    }
                                    // Drains end in phase KEY_DIR_21 with an animation time of 6.
                                    if ((skill_data_tbl[app.skillIdxSta][8] != -1)
                                        && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11))
                                    {
                                        app.btl_pha = KEY_DIR_21;
                                        app.startbtlaniTime = app.btlaniTime = 6;
                                    }
                                }
                                // ran_dam_flg forces the hit result whatever the damage was.
                                if (app.ran_dam_flg == true)
                                {
                                    hit_flag = 1;
                                }
                                if (app.btl_chr_def[idx] != -1)
                                {
                                    // Column 9 of 144 turns the target around with column 11 as
                                    // the percent chance. The chance is 0 for enemies unless
                                    // escaping is allowed, and a failure draws a zero number.
                                    if (skill_data_tbl[app.skillIdxSta][9] == 144)
                                    {
                                        dat_pos = skill_data_tbl[app.skillIdxSta][11];
                                        if ((idx >= shared_data.btl_ply_max) && (app.btl_esc_flg == false))
                                        {
                                            dat_pos = 0;
                                        }
                                        if ((srnd(app) % 100) < dat_pos)
                                        {
                                            app.attack_hit_flg = true;
                                            app.btl_chr_vector[idx] = (sbyte)((app.btl_chr_vector[idx] + 1) & 1);							// 向きを変える
                                            if (idx < shared_data.btl_ply_max)
                                            {
                                                M_postRotate2(0 + app.scr_hensu[269 + idx], 0, 180, 0);
                                            }
                                            else
                                            {
                                                M_postRotate2(8 + idx - shared_data.btl_ply_max, 0, 180, 0);							// 敵の向き変更
                                            }
                                            app.btl_chr_flg[idx] |= 32768;
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                        }
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][9] == 8)
                                    {
                                        // Column 9 codes 8 and 14 apply those statuses with the
                                        // column at KEY_DIR_0 as the value.
                                        kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], end_tikan_set, 1);
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][9] == 62)
                                    {
                                        // Code 62 applies status 9 and, only if that set
                                        // attack_hit_flg, status 8 six later with 200 as its
                                        // value.
                                        kyoutuu_stat_set(app, idx, 9, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], end_tikan_set, 1);
                                        if (app.attack_hit_flg == true)
                                        {
                                            kyoutuu_stat_set(app, idx, 8, 0, 200, end_tikan_set + 6, 1);
                                        }
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][9] == 14)
                                    {
                                        kyoutuu_stat_set(app, idx, 14, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], end_tikan_set, 1);
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][8] == 133)
                                    {
                                        // Effect 133 toggles flying. A grounded target (bit 4 of
                                        // btl_chr_flg2 clear) takes off unless the column at
                                        // KEY_DIR_1 is 99, and a value of 98 forces take-off.
                                        // Otherwise a target that fly_down_chk allows is grounded,
                                        // and any other case draws a zero number.
                                        if ((((app.btl_chr_flg2[idx] & 4) == 0) && (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 99)) || (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98))
                                        {
                                            app.btl_chr_flg2[idx] |= 4;
                                            app.btl_chr_stat[idx] |= 32768;
                                            stat_counter_set(app, idx, KEY_DIR_8, 5, 5);
                                        }
                                        else if (fly_down_chk(app, idx) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= (~4);
                                            app.btl_chr_stat[idx] &= (~32768);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                        }
                                    }
                                }
                                // ref_dam_set runs for every type up to 7 after the damage and the
                                // secondary effects.
                                ref_dam_set(app, idx);
                                if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX)				// 攻撃後移動
                                {
                                    // The actor moves through chr_move_req. Skill 188 is the only
                                    // one that does not also set SYS_KEY_BUTTON_OFF in other_flg.
                                    chr_move_req(app, shared_data.btl_act_que_tbl[0], 0, 0, shared_data.btl_act_que_tbl[0] + 1, 5, 0, 0);
                                    if (app.skillIdxSta != 188)
                                    {
                                        app.other_flg |= SYS_KEY_BUTTON_OFF;
                                    }
                                }
                            }
                            else if (skill_data_tbl[app.skillIdxSta][9] == 8)
                            {
                                // Type 8 skills skip the damage step. Column 9 of 8 applies status
                                // 8; otherwise effect 86 raises one random parameter.
                                kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], end_tikan_set, 1);
                            }
                            else if (skill_data_tbl[app.skillIdxSta][8] == 86)
                            {
                                hit_flag = 0;
                                // Effect 86 raises one of parameter slots 0 to 3 by column 7. The
                                // slot is chosen by srnd(app) % 100 against KEY_DIR_13,
                                // KEY_DIR_ANA_ALL, 75 and 100, and the type 10 loop repeats the
                                // same draw.
                                dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                val = srnd(app) % 100;
                                if (val < KEY_DIR_13)
                                {
                                    para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                                }
                                else if (val < KEY_DIR_ANA_ALL)
                                {
                                    para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                }
                                else if (val < 75)
                                {
                                    para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                }
                                else if (val < 100)
                                {
                                    para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                }
                                end_tikan_set += 8;
                                app.attack_hit_flg = true;
                            }
                        }
                        else if ((skill_data_tbl[app.skillIdxSta][2] == 10) || (skill_data_tbl[app.skillIdxSta][2] == 9)) //回復／ブロック
                        {
                            // Types 9 and 10 are heal and support. hit_flag for them comes only
                            // from their own branches.
                            app.btl_pha = KEY_DIR_20;
                            app.startbtlaniTime = app.btlaniTime = 7;
                            cj = idx;
                            // A target without btl_chr_def gets a zero number and no effect,
                            // unless the effect is KEY_DIR_ASTER or KEY_DIR_SC_DN, whose branch
                            // never reads the target.
                            if ((app.btl_chr_def[idx] == -1) && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_ASTER) && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_SC_DN))
                            {
                                dam_draw_req(app, idx, 0, 0, 14, 7 + z);
                                app.attack_hit_flg = false;
                                hit_flag = 0;
                            }
                            else if (skill_data_tbl[app.skillIdxSta][2] == 10)
                            {
                                // Type 10 clears the same actor bits as the damage types, then
                                // reads columns 8 and 9 in two passes.
                                app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= (~4);
                                app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] &= (~512);
                                for (d = 0; d < 2; d++) // 2回ループさせる
                                {
                                    dam_draw_end = 8 + d;
                                    app.attack_hit_flg = false;
                                    // hit_flag starts at 2 in the first pass and changes only when
                                    // a code matches. The second pass does not reset it, so an
                                    // empty column 9 keeps the first pass's result.
                                    if (d == 0)
                                    {
                                        hit_flag = 2;
                                    }
                                    // Codes 1, 2, 0 and 3 raise parameter slots 1, 2, 0 and 3 by
                                    // column 7. end_tikan_set is then fixed at 8 rather than
                                    // advanced.
                                    if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 1)
                                    {
                                        dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                        para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                        end_tikan_set = 8;
                                        app.attack_hit_flg = true;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 2)
                                    {
                                        dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                        // Code 2 takes column 11 instead when the column at
                                        // KEY_DIR_1 holds 99. Code 0 does the same, but only in
                                        // the second pass.
                                        if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                        {
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11];
                                        }
                                        para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                        end_tikan_set = 8;
                                        app.attack_hit_flg = true;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 0)
                                    {
                                        dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                        if ((dam_draw_end == 9) && (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99))
                                        {
                                            dat_pos = skill_data_tbl[app.skillIdxSta][11];
                                        }
                                        para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                                        end_tikan_set = 8;
                                        app.attack_hit_flg = true;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 3)
                                    {
                                        dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                        para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                        // With 99 in the column at KEY_DIR_1, code 3 also calls
                                        // btl_statu_reset with mask 15872, the same reset the cure
                                        // codes below use.
                                        if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                        {
                                            btl_statu_reset(app, idx, 15872);
                                        }
                                        end_tikan_set = 8;
                                        app.attack_hit_flg = true;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 14)
                                    {
                                        kyoutuu_stat_set(app, idx, 14, 0, skill_data_tbl[app.skillIdxSta][11], end_tikan_set, 1);
                                        app.attack_hit_flg = true;
                                        hit_flag = 0;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_21)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code KEY_DIR_21 sets flag 1073741824 when column 11 is
                                        // 0, the bit that shields a target from the status passes
                                        // of damaging skills. Any other column 11 value sets flag
                                        // 4194304.
                                        if (skill_data_tbl[app.skillIdxSta][11] == 0)
                                        {
                                            btl_chr_flg_set(app, idx, 1073741824);
                                        }
                                        else
                                        {
                                            btl_chr_flg_set(app, idx, 4194304);
                                        }
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 92)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 92 revives a downed target with column 7. It draws
                                        // full HP and, 10 later, full SP as recoveries, then
                                        // raises all parameters 10 after the base. A living target
                                        // gets nothing but still returns 2.
                                        if (app.btl_chr_hp[idx] <= 0)
                                        {
                                            revival_set(app, idx, skill_data_tbl[app.skillIdxSta][7]);
                                            app.btl_pha = KEY_DIR_20;
                                            btl_msg_log_clear(app);
                                            app.btlaniTime = 0;
                                            dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_8, end_tikan_set + z);
                                            dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_8, end_tikan_set + 10 + z);
                                            end_tikan_set += 10;
                                            para_all_up_set(app, idx, KEY_DIR_ANA_ALL, end_tikan_set + z);
                                        }
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_20)
                                    {
                                        // Code KEY_DIR_20 repeats the energy nullification of
                                        // prayer outcomes 7, 15 and 21, with hit_flag 3.
                                        ref_ere_del(app, idx);
                                        app.attack_hit_flg = true;
                                        btl_chr_flg_set(app, idx, 16384);
                                        stat_counter_set(app, idx, 14, 5, 8);
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 86)
                                    {
                                        // The same random parameter raise as effect 86 for type 8
                                        // skills.
                                        hit_flag = 3;
                                        dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                        val = srnd(app) % 100;
                                        if (val < KEY_DIR_13)
                                        {
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                                        }
                                        else if (val < KEY_DIR_ANA_ALL)
                                        {
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                        }
                                        else if (val < 75)
                                        {
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                        }
                                        else if (val < 100)
                                        {
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                        }
                                        end_tikan_set += 8;
                                        app.attack_hit_flg = true;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 149)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 149 clears the bits of 1050880 in btl_chr_flg2. It
                                        // then sets SYS_KEY_BUTTON_ON when column 11 is 0, or
                                        // 1048576 otherwise, and starts a 99/99 counter.
                                        app.btl_chr_flg2[idx] &= (~1050880);
                                        if (skill_data_tbl[app.skillIdxSta][11] == 0)
                                        {
                                            app.btl_chr_flg2[idx] |= SYS_KEY_BUTTON_ON;
                                        }
                                        else
                                        {
                                            app.btl_chr_flg2[idx] |= 1048576;
                                        }
                                        stat_counter_set(app, idx, KEY_DIR_11, 99, 99);
                                        // btl_chr_agl2 becomes column 7 percent of btl_chr_agl,
                                        // replacing any earlier value: 80 at 150 gives 120. The
                                        // message names the target through emy_name_get.
                                        app.btl_chr_agl2[idx] = (short)(app.btl_chr_agl[idx] * skill_data_tbl[app.skillIdxSta][7] / 100);
                                        if (japan)
                                        {
                                            btl_msg_log_set(app, emy_name_get(app, idx), "は理性を失った･･", KEY_DIR_12);
                                        }
                                        else
                                        {
                                            btl_msg_log_set(app, emy_name_get(app, idx), "失去理性了……                       ", KEY_DIR_12);
                                        }
                                        hit_flag = 0;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 110)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 110 sets bit 131072 of btl_chr_flg2, with counter
                                        // KEY_DIR_14.
                                        app.btl_chr_flg2[idx] |= 131072;
                                        stat_counter_set(app, idx, KEY_DIR_14, 5, 8);
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_15)
                                    {
                                        // Code KEY_DIR_15 raises slots 0 and 1 by column 7, the
                                        // second one 6 later.
                                        val = skill_data_tbl[app.skillIdxSta][7];
                                        para_chg_dat_set(app, idx, val, end_tikan_set + z, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                                        para_chg_dat_set(app, idx, val, end_tikan_set + z + 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                        // The column at KEY_DIR_1 adds more. 99 also applies
                                        // statuses 6 and 7 with the negated amount. 98 raises
                                        // slots 2 and 3 and sets bit 268435456 of btl_chr_flg2. 97
                                        // only raises slots 2 and 3.
                                        if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                        {
                                            kyoutuu_stat_set(app, idx, 6, val * (-1), 0, end_tikan_set + z + KEY_DIR_0, 1);
                                            kyoutuu_stat_set(app, idx, 7, val * (-1), 0, end_tikan_set + z + KEY_DIR_6, 1);
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98)
                                        {
                                            para_chg_dat_set(app, idx, val, end_tikan_set + z + KEY_DIR_0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                            para_chg_dat_set(app, idx, val, end_tikan_set + z + KEY_DIR_6, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                            app.btl_chr_flg2[idx] |= 268435456;
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 97)
                                        {
                                            para_chg_dat_set(app, idx, val, end_tikan_set + z + KEY_DIR_0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                            para_chg_dat_set(app, idx, val, end_tikan_set + z + KEY_DIR_6, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                        }
                                        app.attack_hit_flg = true;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 158)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 158 sets bit 8388608 of btl_chr_flg with a 2/2
                                        // counter KEY_DIR_9.
                                        app.btl_chr_flg[idx] |= 8388608;
                                        stat_counter_set(app, idx, KEY_DIR_9, 2, 2);
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 83)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 83 first clears the bits of 67584. Column 11 of 0
                                        // then sets flag 2048 and raises slots 1 and 2, 6 apart;
                                        // column 11 of 1 sets flag 65536; any other value only
                                        // clears. Counter KEY_DIR_12 starts in every case.
                                        app.btl_chr_flg[idx] &= (~67584);
                                        if (skill_data_tbl[app.skillIdxSta][11] == 0)
                                        {
                                            btl_chr_flg_set(app, idx, 2048);
                                            dat_pos = skill_data_tbl[app.skillIdxSta][7];
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                            para_chg_dat_set(app, idx, dat_pos, end_tikan_set + z + 6, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                        }
                                        else if (skill_data_tbl[app.skillIdxSta][11] == 1)
                                        {
                                            btl_chr_flg_set(app, idx, 65536);
                                        }
                                        stat_counter_set(app, idx, KEY_DIR_12, 1, 1);
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 224)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 224: column 7 of 0 sets bit 8192 of btl_chr_flg2
                                        // with counter KEY_DIR_13. Any other value sets bit
                                        // 536870912 with no counter.
                                        if (skill_data_tbl[app.skillIdxSta][7] == 0)
                                        {
                                            btl_chr_flg_set2(app, idx, 8192);
                                            stat_counter_set(app, idx, KEY_DIR_13, 2, 2);
                                        }
                                        else
                                        {
                                            btl_chr_flg_set2(app, idx, 536870912);
                                        }
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 166)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 166 takes column 7 percent of the target's maximum
                                        // SP, capped at its current SP. 25 percent of 200 is 50,
                                        // but a target holding 30 loses 30. The amount is drawn on
                                        // the actor's gauge 1 as a recovery.
                                        val = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                        if (val > app.btl_chr_sp_write[idx])
                                        {
                                            val = app.btl_chr_sp_write[idx];
                                        }
                                        app.btl_chr_sp_write[idx] -= val;//write
                                        app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];
                                        if (idx < shared_data.btl_ply_max)
                                        {
                                            app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];	// 表示用SP設定
                                        }
                                        dam_draw_req(app, shared_data.btl_act_que_tbl[0], val, 1, 14, end_tikan_set + z);
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 60)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 60 sets flag 33554432 on the target through
                                        // btl_chr_flg_set and counts as a heal-style result.
                                        btl_chr_flg_set(app, idx, 33554432);
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 222)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 222 restores column 7 percent of max HP with chance
                                        // KEY_DIR_ANA_ALL percent, and otherwise the same percent
                                        // of max SP.
                                        if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                                        {
                                            val = app.btl_chr_hp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                            dam_draw_req(app, idx, val, 0, 14, end_tikan_set + z);
                                        }
                                        else
                                        {
                                            val = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                            dam_draw_req(app, idx, val, 1, 14, end_tikan_set + z);
                                        }
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 181)
                                    {
                                        // Code 181 devours an enemy other than the actor. If the
                                        // actor is alive, it recovers the target's current HP and
                                        // SP, each draw 4 after the previous one. It also gains a
                                        // fifth of the target's str, def, agl, mnd and mdef in its
                                        // btl_chr_*2 values, for example 7 from a str of 37.
                                        if ((idx != shared_data.btl_act_que_tbl[0]) && (idx >= shared_data.btl_ply_max))
                                        {
                                            val = app.btl_chr_hp[idx];
                                            dat_pos = app.btl_chr_sp[idx];
                                            if (app.btl_chr_hp[shared_data.btl_act_que_tbl[0]] > 0)
                                            {
                                                if (val > 0)
                                                {
                                                    dam_draw_req(app, shared_data.btl_act_que_tbl[0], val, 0, 14, end_tikan_set + z);
                                                    end_tikan_set = end_tikan_set + 4;
                                                }
                                                if (dat_pos > 0)
                                                {
                                                    dam_draw_req(app, shared_data.btl_act_que_tbl[0], dat_pos, 1, 14, end_tikan_set + z);
                                                    end_tikan_set = end_tikan_set + 4;
                                                }
                                                app.btl_chr_atk2[shared_data.btl_act_que_tbl[0]] += (short)(app.btl_chr_str[idx] / 5);
                                                app.btl_chr_def2[shared_data.btl_act_que_tbl[0]] += (short)(app.btl_chr_def[idx] / 5);
                                                app.btl_chr_agl2[shared_data.btl_act_que_tbl[0]] += (short)(app.btl_chr_agl[idx] / 5);
                                                app.btl_chr_mnd2[shared_data.btl_act_que_tbl[0]] += (short)(app.btl_chr_mnd[idx] / 5);
                                                app.btl_chr_mdef2[shared_data.btl_act_que_tbl[0]] += (short)(app.btl_chr_mdef[idx] / 5);
                                            }
                                            // The target is then knocked out, with hoshoku_flg
                                            // raised only around btl_death_set, even when the
                                            // actor was down and gained nothing. Any other target
                                            // shows a zero number and a failure message.
                                            app.hoshoku_flg = true;
                                            btl_death_set(app, idx, 0);
                                            app.hoshoku_flg = false;
                                            hit_flag = 3;
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 14, end_tikan_set + z);
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "うまく捕らえられなかった･･･", string.Empty, KEY_DIR_18);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "制不住它……                       ", string.Empty, KEY_DIR_18);
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 139)
                                    {
                                        ref_ere_del(app, idx);
                                        // Code 139 runs ref_ere_del, clears bit 65536 (the bit
                                        // code 227 sets) and sets bit 16384 of btl_chr_flg2. Code
                                        // 227 sets 65536 without clearing 16384. Both use counter
                                        // KEY_DIR_5 with 3/5.
                                        app.btl_chr_flg2[idx] &= (~65536);
                                        app.attack_hit_flg = true;
                                        app.btl_chr_flg2[idx] |= 16384;
                                        stat_counter_set(app, idx, KEY_DIR_5, 3, 5);
                                        if (japan)
                                        {
                                            btl_msg_log_set(app, "エナジ･ブレイクスキルスキルダメージを", string.Empty, KEY_DIR_18);
                                            btl_msg_log_set2(app, "しばらく反射するようになった！", KEY_DIR_18);
                                        }
                                        else
                                        {
                                            btl_msg_log_set(app, "特技和能量技在一段时间内                        ", string.Empty, KEY_DIR_18);
                                            btl_msg_log_set2(app, "会被反弹回来！                       ", KEY_DIR_18);
                                        }
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 227)
                                    {
                                        ref_ere_del(app, idx);
                                        app.attack_hit_flg = true;
                                        app.btl_chr_flg2[idx] |= 65536;
                                        stat_counter_set(app, idx, KEY_DIR_5, 3, 5);
                                        if (japan)
                                        {
                                            btl_msg_log_set(app, "エナジ･ブレイクスキルダメージに", string.Empty, KEY_DIR_18);
                                            btl_msg_log_set2(app, "しばらく強くなった！", KEY_DIR_18);
                                        }
                                        else
                                        {
                                            btl_msg_log_set(app, "特技和能量技在一段时间内                        ", string.Empty, KEY_DIR_18);
                                            btl_msg_log_set2(app, "增强！                      ", KEY_DIR_18);
                                        }
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 150)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 150 picks one resistance with chance
                                        // KEY_DIR_ANA_ALL: bit 128 (physical, per the message) or
                                        // bit 32768 (magical). Each clears the other bit, so only
                                        // one is ever set by this code. moji_time is set to
                                        // KEY_DIR_18.
                                        if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                                        {
                                            app.btl_chr_flg2[idx] &= (~32768);
                                            app.btl_chr_flg2[idx] |= 128;
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "物理攻撃に強くなったようだ", string.Empty, KEY_DIR_18);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "物理攻击增强！                               ", string.Empty, KEY_DIR_18);
                                            }
                                            stat_counter_set(app, idx, KEY_DIR_7, 99, 99);
                                        }
                                        else
                                        {
                                            app.btl_chr_flg2[idx] &= (~128);
                                            app.btl_chr_flg2[idx] |= 32768;
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "魔法攻撃に強くなったようだ", string.Empty, KEY_DIR_18);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "魔法攻击增强！                              ", string.Empty, KEY_DIR_18);
                                            }
                                            stat_counter_set(app, idx, KEY_DIR_7, 99, 99);
                                        }
                                        hit_flag = 3;
                                        app.moji_time = KEY_DIR_18;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_8)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code KEY_DIR_8 revives a downed party member with column
                                        // 7, or any downed target when an enemy is acting. With 99
                                        // in the column at KEY_DIR_1, the revived character's
                                        // queue time is zeroed and subsuteyu_flg is raised.
                                        if ((idx < shared_data.btl_ply_max) || (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max))
                                        {
                                            if (app.btl_chr_hp[idx] <= 0)
                                            {
                                                revival_set(app, idx, skill_data_tbl[app.skillIdxSta][7]);
                                                app.btl_pha = KEY_DIR_20;
                                                btl_msg_log_clear(app);
                                                app.btlaniTime = 0;
                                                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                                                {
                                                    app.btl_act_que_time_cnt[idx] = 0;
                                                    app.subsuteyu_flg = true;
                                                }
                                                hit_flag = 3;
                                            }
                                        }
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 84)
                                    {
                                        // Code 84 makes the target act next. It copies the actor's
                                        // queue time to the target, shifts each entry from slot 1
                                        // up to the target's position back by one, and writes the
                                        // target into slot 1.
                                        if (idx != shared_data.btl_act_que_tbl[0])
                                        {
                                            app.btl_act_que_time_cnt[idx] = app.btl_act_que_time_cnt[shared_data.btl_act_que_tbl[0]];
                                            dat_pos = que_tbl_pos_get(app, idx);
                                            // Example: the queue actor, B, C, target (target at 3)
                                            // becomes actor, target, B, C. The loop counts down to
                                            // 1, so the position must be at least 1.
                                            for (val = dat_pos; val != 1; val--)
                                            {
                                                shared_data.btl_act_que_tbl[val] = shared_data.btl_act_que_tbl[val - 1];
                                            }
                                            shared_data.btl_act_que_tbl[1] = (short)idx;
                                            app.attack_hit_flg = true;
                                            app.btlaniTime = 0;
                                            hit_flag = 3;
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 14, end_tikan_set + z);
                                        }
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 61)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 61 restores column 7 percent of the target's max SP
                                        // and draws it at offset z only.
                                        app.btl_damage_point = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                        dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, z);
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_7)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code KEY_DIR_7 heals by heel_hp_damage_get from the
                                        // actor's mnd plus mnd2, not from a table amount.
                                        app.btl_damage_point = heel_hp_damage_get(app, app.btl_chr_mnd[shared_data.btl_act_que_tbl[0]] + app.btl_chr_mnd2[shared_data.btl_act_que_tbl[0]], app.skillIdxSta);
                                        dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, end_tikan_set + z);
                                        hit_flag = 2;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 94)     // 経験値増加
                                    {
                                        app.attack_hit_flg = true;
                                        // Codes 94 and 177 set the experience or gold rate to 2.
                                        // They write get_exp_late2 and get_gold_late2, not the
                                        // fields the prayer outcomes set to 4.
                                        app.get_exp_late2 = 2;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 177)     // お金増加
                                    {
                                        app.attack_hit_flg = true;
                                        app.get_gold_late2 = 2;
                                        hit_flag = 3;
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][dam_draw_end] == 202)
                                    {
                                        app.attack_hit_flg = true;
                                        // Code 202 removes bad statuses, resets mask 15872 and
                                        // restores max HP. Later draws start at 8.
                                        bad_stat_del(app, idx);
                                        btl_statu_reset(app, idx, 15872);
                                        dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 14, end_tikan_set + z);
                                        end_tikan_set = 8;
                                        hit_flag = 3;
                                    }
                                    else if ((skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_ASTER) || (skill_data_tbl[app.skillIdxSta][dam_draw_end] == KEY_DIR_SC_DN))
                                    {
                                        // KEY_DIR_ASTER and KEY_DIR_SC_DN clear the low two bits
                                        // of btl_moji_flg. KEY_DIR_ASTER always, and KEY_DIR_SC_DN
                                        // only with SYS_KEY_BUTTON_MOVE_END set in other_flg, also
                                        // clear bit 1024 of other_flg, move to phase 5 and count
                                        // as a hit. hit_flag is 0 either way.
                                        app.btl_moji_flg &= (~3);
                                        if ((skill_data_tbl[app.skillIdxSta][dam_draw_end] != KEY_DIR_SC_DN) || ((app.other_flg & SYS_KEY_BUTTON_MOVE_END) != 0))
                                        {
                                            app.other_flg &= (~1024);
                                            app.btlaniTime = 0;
                                            app.btl_pha = 5;
                                            btl_msg_log_clear(app);
                                            app.attack_hit_flg = true;
                                        }
                                        hit_flag = 0;
                                    }
                                    // After each pass, an unhit non-empty code shows a zero
                                    // number, except codes 141, 216 and 217, which never draw it
                                    // here.
                                    app.btl_damage_point = 0;
                                    if ((app.attack_hit_flg == false) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != -1) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != 141) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != 216) && (skill_data_tbl[app.skillIdxSta][dam_draw_end] != 217))
                                    {
                                        app.btl_pha = KEY_DIR_20;
                                        dam_draw_req(app, idx, 0, 0, 14, z + end_tikan_set);
                                        end_tikan_set = 8;
                                    }
                                }
                            }
                            else if (skill_data_tbl[app.skillIdxSta][2] == 9)						// 回復系
                            {
                                // Type 9 with effect KEY_DIR_5 only calls btl_statu_reset with
                                // mask 15872. Any other effect heals HP.
                                if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_5)
                                {
                                    hit_flag = 2;
                                    btl_statu_reset(app, idx, 15872);
                                }
                                else
                                {
                                    app.btl_damage_point = skill_data_tbl[app.skillIdxSta][7];
                                    hit_flag = 2;
                                    app.attack_hit_flg = true;
                                    // The column 7 value is replaced at once by heel_hp_damage_get
                                    // from the actor's mnd plus mnd2. Effect 72 uses the fixed
                                    // amount in the column at KEY_DIR_0 instead.
                                    app.btl_damage_point = heel_hp_damage_get(app, app.btl_chr_mnd[shared_data.btl_act_que_tbl[0]] + app.btl_chr_mnd2[shared_data.btl_act_que_tbl[0]], app.skillIdxSta);
                                    if (skill_data_tbl[app.skillIdxSta][8] == 72)
                                    {
                                        app.btl_damage_point = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                                    }
                                    else if (skill_data_tbl[app.skillIdxSta][8] == 59)
                                    {
                                        // Effect 59 heals column 7 percent of the target's max HP,
                                        // so skill 0 at 30 percent heals 75 of 250.
                                        app.btl_damage_point = app.btl_chr_hp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
                                    }
                                    dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, end_tikan_set + z);
                                    end_tikan_set += 8;
                                }
                                app.btl_pha = KEY_DIR_20;
                            }
                            // Heal and support end by restoring idx, moving the actor when column
                            // 9 is KEY_DIR_MAX, and calling ref_dam_set.
                            idx = cj;
                            if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX)	// 攻撃後移動
                            {
                                chr_move_req(app, shared_data.btl_act_que_tbl[0], 0, 0, shared_data.btl_act_que_tbl[0] + 1, 5, 0, 0);
                            }
                            ref_dam_set(app, idx);
                        }
                    }
                    else
                    {
                        // When ace_shade_chk refuses the target, it only gets ref_dam_set, and
                        // miss_flg sends it to the miss handling below.
                        ref_dam_set(app, idx);
                        miss_flg = true;
                    }
                }
                else
                {
                    // The same ending for targets blocked by the flag tests.
                    ref_dam_set(app, idx);
                    miss_flg = true;
                }
            }

            // The miss handling is reached only from the two refusal paths above, since the other
            // paths leave miss_flg false. A target-filtered skill (column 3 not KEY_DIR_1,
            // KEY_DIR_3, 11, 8 or 6, type not 1) gets a miss number, and so do types 10 and 8.
            if (miss_flg == true)
            {
                if ((skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1) && (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_3) && (skill_data_tbl[app.skillIdxSta][3] != 11)
                    && (skill_data_tbl[app.skillIdxSta][3] != 8) && (skill_data_tbl[app.skillIdxSta][3] != 6) && (skill_data_tbl[app.skillIdxSta][2] != 1))
                {
                    dam_draw_req(app, idx, 0, 0, 10, z);
                }
                else if ((skill_data_tbl[app.skillIdxSta][2] == 10) || (skill_data_tbl[app.skillIdxSta][2] == 8))
                {
                    dam_draw_req(app, idx, 0, 0, 10, z);
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX)	// 攻撃後移動
                {
                    if (app.death_set_flg == false)
                    {
                        chr_move_req(app, shared_data.btl_act_que_tbl[0], 0, 0, shared_data.btl_act_que_tbl[0] + 1, 5, 0, 0);
                    }
                    if ((app.skillIdxSta != 187) && (app.skillIdxSta != 207))
                    {
                        app.other_flg |= SYS_KEY_BUTTON_OFF;
                    }
                }
                // KEY_DIR_21 is kept if already set, and any other phase becomes KEY_DIR_20.
                // attack_hit_flg and ran_move_mode are cleared for the next action.
                if (app.btl_pha != KEY_DIR_21)
                {
                    app.btl_pha = KEY_DIR_20;
                }
                app.attack_hit_flg = false;
                app.ran_move_mode = 0;
            }

            // Attack_Target records the target on every path that reaches the end of the effect
            // block, including downed targets and refusals.
            app.Attack_Target = (short)idx;
        }
        // hit_flag is still 0 here when the active battle effect skipped the block, when the
        // target was already down, or when a refusal path was taken.
        return (hit_flag);
    }
}
