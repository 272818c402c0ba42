public partial class gameSystem
{
    /// <summary>
    /// Draws the battle's command ring and its side buttons while a party member picks a command.
    /// It registers the touch areas that btl_main reads back as trg bits, and it shows the cheer
    /// line in the corner during the command and target phases.
    /// </summary>
    private void btl_cock_draw(gameSystem.GameLib app)
    {
        // Each ring command k (0 to 5, the value btl_main stores in selBtl) has its pattern at
        // entry k * 3. The seventh triple is the run-away button: its pattern is at 18 and its x
        // and y at 19 and 20. Its x is -screen_ofx, the same x the full-screen tap area below
        // starts from.
        int[] buttonData = new int[]
        {
            249,
            0,
            0,
            251,
            0,
            0,
            250,
            0,
            0,
            252,
            0,
            0,
            253,
            0,
            0,
            255,
            0,
            0,
            254,
            -screen_ofx,
            180
        };
        // These are the key bits each button raises. Ring index i + rowIndex gives 13 to 15 on
        // both sides, the bits btl_main tests as 13 + i, so the same three keys mean different
        // commands by btl_com_roll. Index 6 gives 19 (run away) and index 7 gives 20 (the gauge
        // button).
        int[] buttonKeys = new int[]
        {
            13,
            14,
            15,
            13,
            14,
            15,
            19,
            20,
            12
        };
        // btl_main sets bit 2048 of cptDrw in the result phase 19, so from then on no command,
        // button or cheer text is drawn.
        if ((app.cptDrw & 2048) != 0)
        {
            return;
        }
        // The ring shows only in phase 2 for a party member (queue head below btl_ply_max) with no
        // combo or opening camera running. Flag 4 must also be clear; under it, phase 1 fires last
        // turn's skill by itself.
        if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov && (int)this.shared_data.btl_act_que_tbl[0] < (int)this.shared_data.btl_ply_max && (app.btl_chr_flg[(int)this.shared_data.btl_act_que_tbl[0]] & 4) == 0)
        {
            // There are three ring positions, 146 px apart from x 227. Each pass draws up to three
            // layers for position i.
            for (int i = 0; i < 3; i++)
            {
                // While the ring turns (btl_com_roll_time counts 5 down to 0 in btl_main), an
                // extra faded copy of the front side's command is drawn offset. At time 5 it sits
                // at offset 80 (plus 71 with four or fewer members) with size 60 and rollAlpha 25.
                // At time 1 the offset is 48, the size 76 and the alpha 45.
                if (app.btl_com_roll_time != 0)
                {
                    int rollX = 0;
                    // With four or fewer party members every ring element moves 71 px right. The
                    // gauge button further down exists only with more than four.
                    if (player_num_get(app) <= 4)
                    {
                        rollX = 70 + 1;
                    }
                    rollX += 80 - 8 * (5 - app.btl_com_roll_time);
                    int rollY = 80 - 8 * (5 - app.btl_com_roll_time);
                    int rollShrink = 4 * app.btl_com_roll_time;
                    int rollIndex = app.btl_com_roll * 3;
                    int rollPtn = 247;
                    int rollAlpha = 5 * (10 - app.btl_com_roll_time);
                    // Ring command 1 is drawn at half strength when the acting member's weapon
                    // check on 127 or armour check on 244 is non-zero, or when scr_flg[137] is set
                    // and scr_hensu[18] * 3 + scr_hensu[19] equals 10. Command 2 is halved under
                    // the same flag when that value is 7. The same tests recur for each layer
                    // below.
                    if (i + rollIndex == 1)
                    {
                        if (chr_wep_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 127) != 0 || chr_amr_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 244) != 0 || (app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 10))
                        {
                            rollAlpha /= 2;
                        }
                    }
                    else if (i + rollIndex == 2 && app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 7)
                    {
                        rollAlpha /= 2;
                    }
                    // Each button is two sprites at the same place: the round base pattern 247,
                    // then the command's own pattern from buttonData.
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[rollPtn]], 227 + rollX + i * 146, 470 + rollY, (int)app.all_ptn[rollPtn * 4], (int)app.all_ptn[rollPtn * 4 + 1], (int)app.all_ptn[rollPtn * 4 + 2], (int)app.all_ptn[rollPtn * 4 + 3], 0, 0, 80 - rollShrink, 80 - rollShrink, 0, -1, 0, (5 - app.btl_com_roll_time) * 10, rollAlpha);
                    rollPtn = buttonData[(i + rollIndex) * 3];
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[rollPtn]], 227 + rollX + i * 146, 470 + rollY, (int)app.all_ptn[rollPtn * 4], (int)app.all_ptn[rollPtn * 4 + 1], (int)app.all_ptn[rollPtn * 4 + 2], (int)app.all_ptn[rollPtn * 4 + 3], 0, 0, 80 - rollShrink, 80 - rollShrink, 0, -1, 0, (5 - app.btl_com_roll_time) * 10, rollAlpha);
                }
                // The second layer is the back side of the ring. Its rowIndex is 3 - btl_com_roll
                // * 3, so 3 when the roll is 0 and 0 when it is 1. It is drawn 40 px right and 40
                // px lower at 80 % size with reductionRate 50.
                int reductionRate = 50;
                int col = 0;
                int scaleAdd = col;
                int spritePosY = col;
                int offsetX = 0;
                if (player_num_get(app) <= 4)
                {
                    offsetX = 70 + 1;
                }
                // During a turn the back side grows and brightens: at time 1 it is offset -32 px,
                // sized 96 and has reductionRate 90.
                if (app.btl_com_roll_time != 0)
                {
                    offsetX -= 8 * (5 - app.btl_com_roll_time);
                    spritePosY -= 8 * (5 - app.btl_com_roll_time);
                    scaleAdd = 4 * (5 - app.btl_com_roll_time);
                    reductionRate += 10 * (5 - app.btl_com_roll_time);
                }
                int rowIndex = 3 - app.btl_com_roll * 3;
                if (i + rowIndex == 1)
                {
                    if (chr_wep_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 127) != 0 || chr_amr_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 244) != 0 || (app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 10))
                    {
                        reductionRate /= 2;
                    }
                }
                else if (i + rowIndex == 2 && app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 7)
                {
                    reductionRate /= 2;
                }
                int ptn = 247;
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146 + 40, 510 + spritePosY, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 80 + scaleAdd, 80 + scaleAdd, 0, -1, 0, 50 + scaleAdd, reductionRate);
                ptn = buttonData[(i + rowIndex) * 3];
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146 + 40, 510 + spritePosY, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 80 + scaleAdd, 80 + scaleAdd, 0, -1, 0, 50 + scaleAdd, reductionRate);
                // The third layer is the front side, btl_com_roll * 3, at full size at y 470;
                // offsets are reset so the back side's shift does not carry over.
                scaleAdd = 0;
                spritePosY = 0;
                offsetX = 0;
                if (player_num_get(app) <= 4)
                {
                    offsetX = 70 + 1;
                }
                rowIndex = app.btl_com_roll * 3;
                ptn = 247;
                reductionRate = 100;
                if (i + rowIndex == 1)
                {
                    if (chr_wep_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 127) != 0 || chr_amr_chk(app, (int)this.shared_data.btl_act_que_tbl[0], 244) != 0 || (app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 10))
                    {
                        reductionRate = 50;
                    }
                }
                else if (i + rowIndex == 2 && app.scr_flg[137] != 0 && (int)app.scr_hensu[18] * 3 + (int)app.scr_hensu[19] == 7)
                {
                    reductionRate = 50;
                }
                // The chosen button (selBtlBk) is drawn still at 100 % when the ring is not
                // turning and the command is not dimmed. With sys_save[31] set, its last argument
                // comes from icade_col_par_get instead of 100.
                if (app.btl_com_roll_time == 0 && app.selBtlBk == i && reductionRate == 100)
                {
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146, 470, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, (this.shared_data.sys_save[31] != 0) ? icade_col_par_get() : 100);
                    ptn = buttonData[(i + rowIndex) * 3];
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146, 470, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, (this.shared_data.sys_save[31] != 0) ? icade_col_par_get() : 100);
                }
                else
                {
                    spritePosY = 0;
                    scaleAdd = 0;
                    // While turning, the front side grows with scaleAdd: at time 1 that is 16, so
                    // 116 % size and 32 px up-left. The argument before reductionRate becomes 100
                    // - 160 = -60.
                    if (app.btl_com_roll_time != 0)
                    {
                        offsetX -= 8 * (5 - app.btl_com_roll_time);
                        spritePosY -= 8 * (5 - app.btl_com_roll_time);
                        scaleAdd += 4 * (5 - app.btl_com_roll_time);
                    }
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146, 470 + spritePosY, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100 + scaleAdd, 100 + scaleAdd, 0, -1, 0, 100 - scaleAdd * 10, reductionRate);
                    ptn = buttonData[(i + rowIndex) * 3];
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 227 + offsetX + i * 146, 470 + spritePosY, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100 + scaleAdd, 100 + scaleAdd, 0, -1, 0, 100 - scaleAdd * 10, reductionRate);
                }
                // Touch areas exist only while the ring is still, one per front button at its
                // unscaled place and the size of pattern 247. btl_main likewise ignores the
                // command keys while btl_com_roll_time is non-zero.
                if (app.btl_com_roll_time == 0)
                {
                    sys_key_req(buttonKeys[i + rowIndex], 227 + offsetX + i * 146, 470, get_ptn_width(app, 247), get_ptn_height(app, 247), 1, 2);
                }
            }
            // The run-away button shows only when btl_esc_flg is set. It is highlighted at
            // selBtlBk 6, the value btl_main stores when bit 19 starts the escape. Its touch area
            // is 80 % of pattern 247, matching the 80 % sprite.
            if (app.btl_esc_flg)
            {
                int reductionRate = 100;
                if (app.selBtlBk == 6)
                {
                    reductionRate = ((this.shared_data.sys_save[31] != 0) ? icade_col_par_get() : 100);
                }
                int ptn = 247;
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], buttonData[19], buttonData[20], (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 80, 80, 0, -1, 0, 100, reductionRate);
                ptn = buttonData[18];
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], buttonData[19], buttonData[20], (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 80, 80, 0, -1, 0, 100, reductionRate);
                if (app.btl_com_roll_time == 0)
                {
                    sys_key_req(buttonKeys[6], buttonData[19], buttonData[20], get_ptn_width(app, 247) * 80 / 100, get_ptn_height(app, 247) * 80 / 100, 1, 2);
                    xplay_btn_act_req(29, 1);
                }
            }
            // With more than four members, a gauge button made of patterns 248 and 256 sits at
            // 703, 496 and is highlighted at selBtlBk 7. Its sprites are dimmed when
            // scr_hensu[393] differs from scr_hensu[762].
            if (player_num_get(app) > 4)
            {
                int reductionRate = 100;
                if (app.selBtlBk == 7 && this.shared_data.sys_save[31] != 0)
                {
                    reductionRate = icade_col_par_get();
                }
                tr_gauge_draw(app, 703, 496, reductionRate);
                if ((int)app.scr_hensu[393] != (int)app.scr_hensu[762])
                {
                    reductionRate /= 2;
                }
                int ptn = 248;
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 703, 496, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, reductionRate);
                ptn = 256;
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[ptn]], 718, 510, (int)app.all_ptn[ptn * 4], (int)app.all_ptn[ptn * 4 + 1], (int)app.all_ptn[ptn * 4 + 2], (int)app.all_ptn[ptn * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, reductionRate);
                if (app.btl_com_roll_time == 0)
                {
                    sys_key_req(buttonKeys[7], 718, 510, get_ptn_width(app, 256), get_ptn_height(app, 256), 1, 2);
                    xplay_btn_act_req(33, 1);
                }
            }
            // Pattern 291 is the button that raises key 22, which btl_main reads to flip
            // btl_com_roll and start the five-frame turn.
            int col2 = 0;
            if (player_num_get(app) <= 4)
            {
                col2 = 70 + 1;
            }
            draw_ptn(app, 291, 80 + col2, 520);
            if (app.btl_com_roll_time == 0)
            {
                sys_key_req(22, 80 + col2, 520, get_ptn_width(app, 291), get_ptn_height(app, 291), 1, 2);
            }
            // With sys_save[29] set, pattern 124 is drawn near the top-left only while the menu is
            // open in phase 2, outside auto battle and while the ring is still. Otherwise pattern
            // 146 is drawn at 382, 612.
            if (this.shared_data.sys_save[29] != 0)
            {
                if (app.btl_pha == 2 && app.btl_menu_flg && !app.btl_auto_flg && app.btl_com_roll_time == 0)
                {
                    draw_ptn_sub2(app, 124, -screen_ofx + 6, 48, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                }
            }
            else
            {
                draw_ptn(app, 146, 382, 612);
            }
        }
        // In auto battle a tap anywhere turns it off (btl_main).
        if (app.btl_auto_flg)
        {
            // Key 0 covers the whole 640-high screen from -screen_ofx; any non-zero trg is enough
            // for btl_main to clear btl_auto_flg.
            sys_key_req(0, -screen_ofx, 0, screen_width, 640, 1, 2);
        }
        // The cheer line shows in phase 2 and both target phases for a party member whose
        // btl_jinkei_type is not -1. It joins columns 2 and 3 of that type's row in the table for
        // the current language.
        if (app.btl_pha == 2 || app.btl_pha == 7 || app.btl_pha == 6)
        {
            if (!app.bcombo_ply_flg && !app.btl_start_mov && (int)this.shared_data.btl_act_que_tbl[0] < (int)this.shared_data.btl_ply_max && (app.btl_chr_flg[(int)this.shared_data.btl_act_que_tbl[0]] & 4) == 0 && app.btl_jinkei_type != -1)
            {
                string message;
                if (gameSystem.japan)
                {
                    message = "エール:" + gameSystem.senjyutu_setumei_tbl[(int)app.btl_jinkei_type][2] + gameSystem.senjyutu_setumei_tbl[(int)app.btl_jinkei_type][3];
                }
                else
                {
                    message = "助威：  " + gameSystem.e_senjyutu_setumei_tbl[(int)app.btl_jinkei_type][2] + gameSystem.e_senjyutu_setumei_tbl[(int)app.btl_jinkei_type][3];
                }
                this.set_font_type2(24);
                __setColor(app, 16777215);
                this.setHutiColor(app, 0);
                // The line is right-aligned: its width is subtracted from 960 plus screen_ofx with
                // a 5 px margin, at y 2. It is white (16777215) with a black (0) outline.
                this.drawString_sub(app, message, 960 - str_getWidth(message) - 5 + screen_ofx, 2, 4);
            }
        }
    }
    /// <summary>
    /// Runs the battle message log each frame until the result starts. It also counts down how long
    /// the current action's target line stays on screen.
    /// </summary>
    private void btl_moji_disp(gameSystem.GameLib app)
    {
        if (!app.result_start_flg)
        {
            this.set_font_type2(24);
            this.btl_msg_log_draw(app);
            this.btl_msg_log_ctrl(app);
            if (app.moji_time != 0)
            {
                setFont(0, 24);
                // Bit 512 of btl_moji_flg shows which targets the action reaches. For btl_com_dat
                // 3 that is column 1 of the item's effect row; otherwise it is column 3 of the
                // skill's row.
                if ((app.btl_moji_flg & 512) != 0)
                {
                    if ((int)app.btl_com_dat == 3)
                    {
                        this.skill_target_name_draw(app, (int)this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
                    }
                    else
                    {
                        this.skill_target_name_draw(app, (int)this.skill_data_tbl[(int)app.skillIdxSta][3]);
                    }
                }
                // moji_time falls by one per frame. At 0 or below it is pinned to 0, and all of
                // btl_moji_flg clears with it.
                app.moji_time -= 1;
                if (app.moji_time <= 0)
                {
                    app.moji_time = 0;
                    app.btl_moji_flg = 0;
                }
                // Auto battle without a conversation cuts what is left to at most 4 frames, so a
                // 30-frame line ends 4 frames later.
                if (app.btl_auto_flg && !app.kaiwa_flg && (int)app.moji_time > 4)
                {
                    app.moji_time = 4;
                }
            }
        }
    }
    /// <summary>
    /// The battle's frame, on btl_pha: 0 the opening camera, 1 the next fighter at the head of the queue, 2 the
    /// command ring, 3 running away, 6 and 7 choosing a friend or an enemy, 4/32/33 the action (run by
    /// btl_char_disp), 5 the action's end, 16 run away, 19 the result. Battle events wait on
    /// btl_wait_jyoken_chk (0 turn start, 1 attack, 2 skill, 3 after the damage).
    /// </summary>
    private void btl_main(gameSystem.GameLib app)
    {
        // This is the fighter index at the head of the action queue: below btl_ply_max it is a
        // party slot, otherwise it is enemy act - btl_ply_max.
        int act = shared_data.btl_act_que_tbl[0];
        int i, tag;
        // This frame's taps and keys, one bit per key number. Bit 0 is the full-screen tap, bits
        // 13 to 15 the ring buttons, 19 run away and 22 turn the ring.
        long trg = shared_data.joyTrg;
        if (app.btlemyTime > 0)
        {
            app.btlemyTime--;
        }
        // Both timers stop at 0. Setting btl_com_roll_time to 5 gives five frames of ring turn in
        // which commands are refused.
        if (app.btl_com_roll_time > 0)
        {
            app.btl_com_roll_time--;
        }
        if (app.btl_auto_flg && trg != 0)
        {
            // A tap or a key ends auto battle; the action under way keeps its auto timing (btl_auto_flg_chg_chk_flg).
            app.btl_auto_flg = false;
            app.btl_auto_flg_chg_chk_flg = true;
        }
        switch (app.btl_pha)
        {
        case 0:
            // The camera moves in; a tap cuts it short. The rewards' rates start at 1 (skills may raise them).
            if (app.btl_start_mov_wait == 0)
            {
                // This runs only on the first frame, while btl_start_mov_wait is still 0; the
                // pre-increment below makes it 1 before the compare.
                app.get_exp_late = app.get_exp_late2 = app.get_gold_late = app.get_gold_late2 = 1;
            }
            // The camera runs until btl_start_mov_wait reaches KEY_DIR_18 or bit 0 comes in.
            // Either way btl_start_mov clears, which lets btl_cock_draw show the ring.
            if (++app.btl_start_mov_wait < KEY_DIR_18 && (trg & 1L) == 0)
            {
                break;
            }
            app.btl_start_mov = false;
            app.btl_pha = 1;
            break;
        case 1:
            btl_data_ini(app);
            // Bit 1 is the defend mark set by btl_defend_set. It lasts from that turn until this
            // member's next turn starts here.
            app.btl_chr_flg[act] &= ~1;
            // The turn-start event (condition 0) goes first; the phase stays 1 and nothing else of
            // the turn runs this frame.
            if (btl_wait_jyoken_chk(app, 0) != 0)
            {
                btl_eve_start(app);
                break;
            }
            // The statuses count their turns (btl_statu_reset's pairs: poison, paralysis, stone, confusion); a paralysed
            // or stoned fighter loses the turn.
            for (i = 0; i < 4; i++)
            {
                if ((app.btl_chr_stat[act] & btl_stat_turn_tbl[i, 0]) != 0)
                {
                    stat_counter_reset(app, act, btl_stat_turn_tbl[i, 1], btl_stat_turn_tbl[i, 0], 0);
                }
            }
            // Mask 3072 is bits 0x400 and 0x800 of btl_chr_stat. Only party members get the
            // message, enemies skip silently, and phase 5 ends the turn.
            if ((app.btl_chr_stat[act] & 3072) != 0)
            {
                if (act < shared_data.btl_ply_max)
                {
                    btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + act]), japan ? "は動けない" : " 无法行动", KEY_DIR_8);
                }
                app.btl_pha = 5;
                break;
            }
            if (act < shared_data.btl_ply_max)
            {
                // Flag 4 fires a skill without a menu. The stored skill and target are set, its SP
                // is paid, and the displayed SP (btl_chr_sp_write) is synced. Then the
                // skill-timing event (condition 2) may start.
                if ((app.btl_chr_flg[act] & 4) != 0)
                {
                    // The skill chosen last turn goes off now.
                    app.skillIdxSta = app.btl_chr_skill[act];
                    app.btl_com_dat = 2;
                    btl_target_reset(app);
                    skl_target_set(app, app.btl_chr_skill_tag[act], skill_data_tbl[app.skillIdxSta][3]);
                    app.btl_chr_sp[act] -= (short)btl_skl_sp_get(app, app.skillIdxSta);
                    app.btl_chr_sp_write[act] = app.btl_chr_sp[act];
                    app.btl_chr_flg[act] &= ~4;
                    app.btl_effect = 0;
                    app.btlaniTime = app.startbtlaniTime = 8;
                    btl_msg_log_set(app, japan ? skill_name_tbl[app.skillIdxSta] : e_skill_name_tbl[app.skillIdxSta], string.Empty, -1);
                    btl_animation_req(app.scr_hensu[269 + act], 2, 0.2f, 1);
                    app.btl_pha = 4;
                    if (btl_wait_jyoken_chk(app, 2) != 0)
                    {
                        btl_eve_start(app);
                    }
                }
                else if (app.btl_auto_flg && app.scr_btl_sakusen_lock == 0)
                {
                    btl_brain_act_set(app, act);
                }
                else
                {
                    app.btl_menu_flg = true;
                    app.btl_pha = 2;
                }
                break;
            }
            // An enemy: the target its roll chose (btl_emy_tag_get); the skill in the slot of its five picked at random,
            // where there is one and the SP for it, else the attack.
            i = act - shared_data.btl_ply_max;
            app.btl_emy_atk_tag[i] = btl_emy_tag_get(app, i);
            // btl_init fills every enemy skill slot with -120. If slot 0 is -120, slot 0 is used;
            // its -120 fails skillIdxSta > 0, so the enemy attacks. Otherwise a slot from 0 to 4
            // is drawn at random, and an empty slot or too little SP also falls through to the
            // attack.
            app.btl_mst_skl_tbl_no[i] = app.btl_emy_skill[i][0] == -120 ? 0 : srnd(app) % 5;
            app.skillIdxSta = app.btl_emy_skill[i][app.btl_mst_skl_tbl_no[i]];
            app.btlaniTime = app.startbtlaniTime = 8;
            app.btlemyTime = 4;
            app.btl_pha = 4;
            if (app.skillIdxSta > 0 && app.btl_chr_sp[act] >= btl_skl_sp_get(app, app.skillIdxSta))
            {
                app.btl_com_dat = 2;
                app.btl_effect = 0;
                btl_target_reset(app);
                skl_target_set(app, app.btl_emy_atk_tag[i], skill_data_tbl[app.skillIdxSta][3]);
                // Enemy SP is paid here, and btl_chr_sp_write is not updated for enemies.
                app.btl_chr_sp[act] -= (short)btl_skl_sp_get(app, app.skillIdxSta);
                btl_msg_log_set(app, japan ? skill_name_tbl[app.skillIdxSta] : e_skill_name_tbl[app.skillIdxSta], string.Empty, -1);
                btl_emy_animation_req(i, 3, 0.2f, 1);
                break;
            }
            // A plain attack sets btl_com_dat 1, clears the skill, uses effect KEY_DIR_8, and
            // takes Attack_Target from the target chosen above.
            app.btl_com_dat = 1;
            app.skillIdxSta = 0;
            app.btl_effect = KEY_DIR_8;
            app.Attack_Target = (short)nor_atk_tag_set(app, act, app.btl_emy_atk_tag[i]);
            nor_atk_act_set(app, act, 0);
            break;
        case 2:
            // While the skill or item menu is open (mnuFlg), all input goes to menu_ctrl.
            if (shared_data.mnuFlg != 0)
            {
                menu_ctrl(app);
                break;
            }
            if ((trg & (1L << 22)) != 0)
            {
                // The ring turns to its other three commands.
                app.btl_com_roll ^= 1;
                app.btl_com_roll_time = 5;
                break;
            }
            if ((trg & (1L << 19)) != 0 && app.btl_esc_flg)
            {
                app.selBtlBk = 6;
                app.btl_pha = 3;
                btl_escape_set(app);
                break;
            }
            // i stops at the first of bits 13, 14 or 15 that is set, or reaches 3 when none is.
            for (i = 0; i < 3; i++)
            {
                if ((trg & (1L << (13 + i))) != 0)
                {
                    break;
                }
            }
            if (i == 3 || app.btl_com_roll_time != 0)
            {
                break;
            }
            app.selBtlBk = i;
            // The command number comes from the ring side and the button: btl_com_roll 1 with
            // button 1 gives 4, defend. 0 is attack, 1 and 2 are skills, 3 items and 5 auto
            // battle.
            app.selBtl = app.btl_com_roll * 3 + i;
            snd_req_sub(app, KEY_DIR_4, 1);
            if (app.selBtl == 0)
            {
                // Attack: choose the enemy.
                app.btl_com_dat = 1;
                app.skillIdxSta = 0;
                // Phase 2 is pushed so the back key in btl_tag_sel_ctrl can pop it. Target choice
                // starts on the enemy side: phase 7, with fast_tag_set_sub's first argument 1.
                app.ret_btl_pha[app.ret_btl_pha_idx++] = 2;
                app.area_check = 0;
                app.btl_pha = 7;
                fast_tag_set_sub(app, 1, 0, 0);
            }
            else if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 3)
            {
                // Skills or items: the menu of the acting member.
                shared_data.mnuFlg = KEY_DIR_20 | KEY_DIR_4;
                app.btl_jump = 2;
                // selMnu 0 opens items and 1 skills. btl_tag_sel_ctrl clears btl_jump and closes
                // the menu once a target is decided.
                app.selMnu = app.selBtl == 3 ? 0 : 1;
                app.show_chr = (sbyte)act;
                app.show_chr_sel = 1;
                app.itemIdx = app.itemIdxSta = 0;
                if (app.selBtl == 3)
                {
                    // The battle's own list: the held items (scr_hensu[1117]) whose effect works in a fight (1 to 27).
                    menu_item_init(app);
                    app.have_item_list_max = 0;
                    btl_item_list_set(app, 70, 1, 27);
                }
                else
                {
                    // The menu's list, in battle every skill of the member's own groups it may use in a fight (mode 1).
                    menu_skill_init(app);
                    use_skill_list_set(app, chr_zoku_bit_get(app, app.scr_hensu[269 + act]), app.scr_hensu[269 + act], 1);
                }
            }
            else if (app.selBtl == 4)
            {
                btl_defend_set(app, act);
            }
            else if (app.selBtl == 5 && app.scr_btl_sakusen_lock == 0)
            {
                // Auto battle: from this turn on each member's tactics choose its turns.
                app.btl_auto_flg = true;
                btl_brain_act_set(app, act);
            }
            break;
        case 3:
            btl_escape_set(app);
            break;
        case 6:
        case 7:
            btl_tag_sel_ctrl(app, trg);
            break;
        case KEY_DIR_20:
            // The damage shows, then it is settled.
            if (++app.damage_wait < KEY_DIR_8 || app.btl_move_wait > 0)
            {
                break;
            }
            btl_act_end(app, 0);
            if (btl_wait_jyoken_chk(app, 3) != 0)
            {
                btl_eve_start(app);
            }
            break;
        case 5:
            // Each party slot with bit 128 of btl_chr_flg3 has the bit cleared. Only those at 0 HP
            // or below are revived.
            for (i = 0; i < shared_data.btl_ply_max; i++)
            {
                if ((app.btl_chr_flg3[i] & 128) != 0)
                {
                    // The paid continue: everyone back at full HP.
                    app.btl_chr_flg3[i] &= ~128;
                    if (app.btl_chr_hp[i] <= 0)
                    {
                        revival_set(app, i, 0);
                    }
                }
            }
            // The battle is won when btl_mst_max minus takara_num is 0 or below. Every party slot
            // gets the same experience: base plus bonus.
            if (app.btl_mst_max - app.takara_num <= 0)
            {
                // Won: the rewards are counted and the result shows.
                app.btl_end_flg = true;
                btl_pha_result_ini_set(app);
                app.result_start_flg = true;
                for (i = 0; i < shared_data.btl_ply_max; i++)
                {
                    exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
                }
                break;
            }
            for (tag = i = 0; i < shared_data.btl_ply_max; i++)
            {
                // A battle event's OD: this one's fall loses the fight.
                if (app.btl_chr_hp[i] <= 0 && (app.btl_chr_one_death & 1 << i) != 0)
                {
                    tag = 1;
                }
            }
            if (living_chr_get(app, 0) == 0 || tag != 0)
            {
                // Lost: the game over question.
                app.zenmetu_flg = true;
                shared_data.gamPha = KEY_DIR_26;
                break;
            }
            // Otherwise the actor moves in the queue to position btl_chr_max - btl_chr_death - 1;
            // for example, 7 fighters with 2 dead give 4. Phase 1 then takes the new head.
            btl_que_chr_pos_set(app, act, app.btl_chr_max - app.btl_chr_death - 1);
            app.btl_pha = 1;
            break;
        case KEY_DIR_4:
            // Run away: back to the map with what HP and SP are left.
            btl_hp_write_back(app);
            shared_data.gamPha = KEY_DIR_ASTER;
            break;
        case 19:
            // From here on bit 2048 stops btl_cock_draw drawing.
            app.cptDrw |= 2048;
            if (party_lvup_ani_end_chk(app, -1) != 0)
            {
                break;
            }
            // result_phase bits run once each. Bit 1 gives skill points to every party slot and
            // bit 2 sets btlaniTime 4. Only after both does bit 0 or select write HP and SP back
            // and leave.
            if ((app.result_phase & 1) == 0)
            {
                app.result_phase |= 1;
                for (i = 0; i < shared_data.btl_ply_max; i++)
                {
                    skl_point_dat_set(app, i, app.btl_get_skill_point + app.btl_get_skill_point_bonus);
                }
            }
            else if ((app.result_phase & 2) == 0)
            {
                app.result_phase |= 2;
                app.btlaniTime = 4;
            }
            else if ((trg & (1L | _KEY_DIR_SELECT)) != 0)
            {
                btl_hp_write_back(app);
                app.btl_result_flg = false;
                shared_data.gamPha = KEY_DIR_ASTER;
            }
            break;
        }
    }
    // A battle event is due: its message is looked for from where the script's message stopped (phase 55).
    private void btl_eve_start(gameSystem.GameLib app)
    {
        // -1 means no message position, so the saved scr_msg_idx_mem is restored before the event
        // phase runs.
        if (app.scr_msg_idx == -1)
        {
            app.scr_msg_idx = app.scr_msg_idx_mem;
        }
        shared_data.gamPha = 55;
    }
    // Defend: party slot act takes half damage until its next turn.
    private void btl_defend_set(gameSystem.GameLib app, int act)
    {
        // Phase 1 clears bit 1 when this slot's turn comes again; phase 5 here ends the current
        // turn at once.
        app.btl_chr_flg[act] |= 1;
        btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + act]), japan ? "は身を守っている" : " 防御中", KEY_DIR_8);
        app.btl_pha = 5;
    }
    // The party's HP and SP of the battle back into scr_hensu (equipment 274 is written back by phase 37).
    private void btl_hp_write_back(gameSystem.GameLib app)
    {
        for (int i = 0; i < shared_data.btl_ply_max; i++)
        {
            // Members for whom ace_soubi_chk on 274 is non-zero keep their earlier scr_hensu
            // values. The index is the character number, not the slot: character 3's HP goes to
            // 397 and its SP to 413.
            if (ace_soubi_chk(app, i, 274) == 0)
            {
                app.scr_hensu[394 + app.scr_hensu[269 + i]] = (short)app.btl_chr_hp[i];
                app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)app.btl_chr_sp[i];
            }
        }
    }
    // Choosing the target (phase 6 a friend, 7 an enemy): a tap on another one moves the mark, a tap on the
    // marked one decides, the back key returns to the command.
    private void btl_tag_sel_ctrl(gameSystem.GameLib app, long trg)
    {
        int i, tag = -1;
        // The back key pops the return phase pushed by the command (2 for the attack) and clears
        // the target marks.
        if ((trg & _KEY_DIR_SOFT1) != 0)
        {
            snd_req_sub(app, KEY_DIR_3, 1);
            btl_target_reset(app);
            app.btl_pha = app.ret_btl_pha[--app.ret_btl_pha_idx];
            return;
        }
        for (i = 0; i < app.btl_chr_max; i++)
        {
            // Party slot i answers key KEY_DIR_0 + i. An enemy answers KEY_DIR_4 + its
            // btl_chr_area - 4, so enemy keys follow screen areas, not slot order.
            int key = i < shared_data.btl_ply_max ? KEY_DIR_0 + i : KEY_DIR_4 + shared_data.btl_chr_area[i] - 4;
            // Only fighters on this phase's side count: the party in phase 6, enemies in phase 7.
            if ((i < shared_data.btl_ply_max) == (app.btl_pha == 6) && (trg & (1L << key)) != 0)
            {
                tag = i;
                break;
            }
        }
        // Without a fighter key or select, the frame does nothing.
        if (tag < 0 && (trg & _KEY_DIR_SELECT) == 0)
        {
            return;
        }
        // An unmarked fighter (target_set_chk 0) takes the mark. selUse stores its index within
        // its side, and fast_tag_set_sub gets the action's target range: 0 for an attack, the
        // item's effect column 1, or the skill's column 3.
        if (tag >= 0 && target_set_chk(app, tag) == 0)
        {
            snd_req_sub(app, KEY_DIR_3, 1);
            app.selUse = (sbyte)(tag < shared_data.btl_ply_max ? tag : tag - shared_data.btl_ply_max);
            fast_tag_set_sub(app, app.btl_pha == 6 ? 0 : 1, 1, app.btl_com_dat == 1 ? 0 : app.btl_com_dat == 3 ? item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] : skill_data_tbl[app.skillIdxSta][3]);
            return;
        }
        // A decision turns the marked index back into a fighter index: enemy selUse 2 with 4 party
        // slots gives 6. The return stack is emptied and any open menu is closed.
        tag = app.btl_pha == 6 ? app.selUse : app.selUse + shared_data.btl_ply_max;
        app.ret_btl_pha_idx = 0;
        if (shared_data.mnuFlg != 0)
        {
            kill_menu_ret_all(app);
            shared_data.mnuFlg = 0;
            app.btl_jump = 0;
        }
        // btl_com_dat picks the action: 1 is the attack, which may start the attack-timing event
        // (condition 1); 3 is an item; anything else is a skill.
        if (app.btl_com_dat == 1)
        {
            btl_attack_dat_set(app);
            app.Attack_Target = (short)nor_atk_tag_set(app, shared_data.btl_act_que_tbl[0], tag);
            nor_atk_act_set(app, shared_data.btl_act_que_tbl[0], 0);
            if (btl_wait_jyoken_chk(app, 1) != 0)
            {
                btl_eve_start(app);
            }
        }
        else if (app.btl_com_dat == 3)
        {
            // The item is used in mode 0 when column 2 of its data row is 27, and in mode 1
            // otherwise.
            btl_item_use_dat_set(app, app.itemIdx, item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27 ? 0 : 1, tag);
        }
        else
        {
            btl_skill_use_dat_set(app, app.itemIdx, tag);
        }
    }
    // Battle background bg_no: the picture "btl/bg{bg_no:00}" into the background slot (texture 127) of object KEY_DIR_15.
    private void btl_map_png_set(gameSystem.GameLib app, int bg_no)
    {
        // Names are two-digit: bg_no 7 reads "btl/bg07" and the texture "btl/bg07p.bytes".
        GSYS.fbx_data_read(KEY_DIR_15, "btl/bg" + bg_no.ToString("00"));
        set_material_sub(KEY_DIR_15, 127, "btl/bg" + bg_no.ToString("00") + "p.bytes", 0, 1, 0);
        // The loaded animation does not start by itself; it waits for a request.
        GSYS.cobj_data_obj[KEY_DIR_15].animation.playAutomatically = false;
    }
    // The model of party slot idx (character scr_hensu[269 + idx]) into object slot chr with its texture 100 + chr; mode 1 reloads textures only.
    private void btl_chr_fbx_road_idx(gameSystem.GameLib app, int mode, int idx)
    {
        // The object slot is the character number, not the party slot. A negative number means an
        // empty slot and loads nothing. Character 5 reads "cha/c05" into object 5 with texture
        // 105.
        int chr = app.scr_hensu[269 + idx];
        if (chr < 0) { return; }
        // Mode 1 still reads the model when the object slot is null, so the texture has an object
        // to go on.
        if (mode == 0 || GSYS.cobj_data_obj[chr] == null) {
            GSYS.fbx_data_read(chr, "cha/c" + chr.ToString("00"));
        }
        set_material_sub(chr, 100 + chr, "cha/c" + chr.ToString("00") + "p.bytes", 0, 1, 0);
        GSYS.cobj_data_obj[chr].animation.playAutomatically = false;
    }
    private void btl_chr_fbx_road(gameSystem.GameLib app, int mode)
    {
        // All six party slots load through btl_chr_fbx_road_idx with the same mode.
        for (int i = 0; i < 6; i++) { btl_chr_fbx_road_idx(app, mode, i); }
    }
    // Monster model img_no in colour col_no into enemy object 8 + emy_idx (texture 108 + emy_idx); mode -1 reloads the texture only.
    private void btl_mon_fbx_road(gameSystem.GameLib app, int img_no, int col_no, int emy_idx, int mode)
    {
        // An img_no below 0 loads nothing. With img 12, colour 2 and enemy 1, object 9 gets model
        // "mon/mon12" and texture 109 from "mon/mon12p2.bytes"; the colour is not zero-padded.
        if (img_no < 0) { return; }
        if (mode != -1 || GSYS.cobj_data_obj[8 + emy_idx] == null) {
            GSYS.fbx_data_read(8 + emy_idx, "mon/mon" + img_no.ToString("00"));
        }
        set_material_sub(8 + emy_idx, 108 + emy_idx, "mon/mon" + img_no.ToString("00") + "p" + col_no + ".bytes", 0, 1, 0);
        GSYS.cobj_data_obj[8 + emy_idx].animation.playAutomatically = false;
    }
    // The battle's voices: a boss set (one of btl_bgm_bos_tbl) takes its row of btl_boss_voi_start_tbl (0 attack, 1 entry, 2 damage), any of its monsters speaking; then the take of this battle, preloaded from the data pack.
    private void btl_voi_data_set(gameSystem.GameLib app, int boss_no)
    {
        // All three reset to -1, so a boss_no found in no entry of btl_bgm_bos_tbl gives no boss
        // voices.
        app.btl_voi_boss_idx = -1;
        app.btl_voi_boss_no = -1;
        app.btl_in_voi_idx = -1;
        // The search stops at whichever of the two tables is shorter, so neither index runs past
        // its table.
        for (int i = 0; i < btl_bgm_bos_tbl.Length && i < btl_boss_voi_start_tbl.GetLength(1); i++) {
            if (btl_bgm_bos_tbl[i] == boss_no) {
                app.btl_voi_boss_idx = (sbyte)i;
                app.btl_in_voi_idx = (short)btl_boss_voi_start_tbl[1, i];
                break;
            }
        }
        // Two draws of 0 or 1. The first is added to the entry at column scr_hensu[269] * 2 of row
        // 0, keyed by party slot 0's character: character 3 reads column 6 and adds 0 or 1.
        app.btl_voi_road_idx = (sbyte)(srnd(app) % 2);
        app.btl_voi_road_idx2 = (sbyte)(srnd(app) % 2);
        voice_req_trans("evoi", btl_voi_start_tbl[0, app.scr_hensu[269] * 2] + app.btl_voi_road_idx);
    }
    // The idle loop of party model obj_idx: weak under a status or below a fifth of max HP, else normal.
    private void btl_chr_ani_ctrl(gameSystem.GameLib app, int obj_idx)
    {
        for (int i = 0; i < shared_data.btl_ply_max; i++) {
            if (app.scr_hensu[269 + i] != obj_idx) { continue; }
            // Mask 0x3f00 covers status bits 8 to 13. The fifth uses integer division, so a max of
            // 99 gives 19 and HP 18 counts as weak. A request is made only when the loop changes,
            // and cobj_ani_type remembers it.
            int ani = ((app.btl_chr_stat[i] & 0x3f00) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5) ? KEY_DIR_1 : 1;
            if (cobj_ani_type[obj_idx] != ani) { btl_animation_req(obj_idx, ani, 0.2f, 2); cobj_ani_type[obj_idx] = (byte)ani; }
            return;
        }
    }
    // The idle loop of enemy emy_idx: weak below a fifth of max HP, else normal; mode -1 asks only when it differs.
    private void btl_emy_ani_ctrl(gameSystem.GameLib app, int emy_idx, int mode)
    {
        // Enemy emy_idx's fighter data sit after the party at emy_idx + btl_ply_max, and its model
        // is object 8 + emy_idx. Any mode other than -1 always asks, even for the same loop.
        int idx = emy_idx + shared_data.btl_ply_max;
        int ani = (app.btl_chr_hp[idx] < app.btl_chr_hp_max[idx] / 5) ? KEY_DIR_1 : 1;
        if (mode != -1 || cobj_ani_type[8 + emy_idx] != ani) { btl_emy_animation_req(emy_idx, ani, 0.2f, 2); cobj_ani_type[8 + emy_idx] = (byte)ani; }
    }
    // The attack sound of slot idx plays once per attack: btl_atk_snd_flg bit idx marks it played until the attack ends.
    int btl_atk_snd_flg;
    /// <summary>
    /// Called per slot. Outside phase 4 the slot's bit clears, so the next attack plays KEY_DIR_9
    /// again; in phase 4 the first call plays it and sets the bit. btl_init leaves this field as it
    /// is.
    /// </summary>
    private void btl_atk_snd_flg_set(gameSystem.GameLib app, int idx)
    {
        if (app.btl_pha != 4) { btl_atk_snd_flg &= ~(1 << idx); return; }
        if ((btl_atk_snd_flg & (1 << idx)) == 0) {
            btl_atk_snd_flg |= 1 << idx;
            snd_req_sub(app, KEY_DIR_9, 1);
        }
    }

    /// <summary>
    /// Returns every per-battle table, counter and flag to its empty state before a battle is set
    /// up. -1 marks unused entries and 0 clears counts and stats.
    /// </summary>
    private void btl_init(gameSystem.GameLib app)
    {
        int i;
        // There are 12 fighter slots, party then enemies, indexed like the entries of
        // btl_act_que_tbl. Colour multipliers start at 1.
        for (i = 0; i < 12; i++)
        {
            app.btl_chr_ptn[i] = -1;
            app.btl_chr_hp_max[i] = 0;
            app.btl_chr_hp[i] = 0;
            app.btl_chr_hp_write[i] = 0;
            app.btl_chr_sp[i] = 0;
            app.btl_chr_sp_write[i] = 0;
            app.btl_chr_sp_max[i] = 0;
            app.btl_chr_str[i] = 0;
            app.btl_chr_str2[i] = 0;
            app.btl_chr_atk2[i] = 0;
            app.btl_chr_def[i] = 0;
            app.btl_chr_def2[i] = 0;
            app.btl_chr_agl[i] = 0;
            app.btl_chr_agl2[i] = 0;
            app.btl_chr_mnd[i] = 0;
            app.btl_chr_mnd2[i] = 0;
            app.btl_chr_mdef[i] = 0;
            app.btl_chr_mdef2[i] = 0;
            app.btl_chr_str_keep[i] = 0;
            app.btl_chr_def_keep[i] = 0;
            app.btl_chr_mnd_keep[i] = 0;
            app.btl_chr_mdef_keep[i] = 0;
            app.btl_chr_agl_keep[i] = 0;
            app.btl_chr_stat[i] = 0;
            app.btl_chr_size[i] = 0;
            this.shared_data.btl_chr_area[i] = 0;
            this.shared_data.btl_chr_pos[i] = 0;
            this.shared_data.btl_chr_move_x[i] = 0;
            this.shared_data.btl_chr_move_y[i] = 0;
            app.btl_chr_keep_move_x[i] = 0;
            app.btl_chr_keep_move_y[i] = 0;
            app.btl_chr_move_req_pos[i][0] = 0;
            app.btl_chr_move_req_pos[i][1] = 0;
            app.btl_chr_move_req_mode[i][0] = -1;
            app.btl_chr_move_req_mode[i][1] = 0;
            app.btl_chr_move_req_mode[i][2] = 0;
            app.btl_chr_move_req_mode[i][3] = 0;
            app.btl_chr_req_mov_dat[i][0] = -1;
            app.btl_chr_req_mov_dat[i][1] = 0;
            app.btl_chr_req_mov_dat[i][2] = 0;
            app.btl_chr_ptn_chg[i] = -1;
            app.btl_act_que_time_cnt[i] = 0;
            this.shared_data.btl_act_que_tbl[i] = 0;
            app.btl_chr_turn[i] = 0;
            app.btl_ref_draw_time[i] = 0;
            app.btl_chr_vector[i] = 0;
            app.over_kill_num[i] = 0;
            app.renkei_atk_chr_idx[i] = 0;
            app.btl_chr_lv[i] = 0;
            app.btl_chr_ptn_chg_req[i] = -1;
            this.btl_chr_clear(app, i);
            app.btl_chr_flg2[i] = 0;
            app.btl_chr_flg3[i] = 0;
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
            app.renkei_atk_hit_flg[i] = false;
            app.renkei_atk_clr_flg[i] = false;
            app.btl_chr_drain_damage[i] = 0;
            app.btl_chr_stat_chg_flg[i] = 0;
            app.btl_chr_rijene_per[i] = 0;
            app.btl_chr_mrijene_per[i] = 0;
            app.btl_chr_col[i, 0] = 1f;
            app.btl_chr_col[i, 1] = 1f;
            app.btl_chr_col[i, 2] = 1f;
        }
        // The eight effect object ids are cleared on every call, retry or not.
        for (i = 0; i < 8; i++)
        {
            app.btl_efe_obj_id[i] = null;
        }
        for (i = 0; i < 4; i++)
        {
            app.lvup_cnt[0][i] = 0;
            app.lvup_cnt[1][i] = 0;
            app.lvup_cnt[2][i] = 0;
            app.lvup_ani[0][i] = 0;
            app.lvup_ani[1][i] = 0;
            app.lvup_ani[2][i] = 0;
            // Records the party order at the start of the battle from the four slots
            // scr_hensu[269] to [272].
            app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
            app.kabau_target_idx[i] = 0;
            app.kabau_dam_draw_wait[i] = 0;
            this.shared_data.non_draw_count[i][0] = 0;
            this.shared_data.non_draw_count[i][1] = 0;
            app.kasan_sp_num[i] = 0;
            app.guilty_amr_cnt[i] = 0;
            for (int j = 0; j < 15; j++)
            {
                app.btl_chr_jskill_per[i][j] = 0;
            }
            app.btl_chr_ofs_y[i] = 0;
            app.btl_chr_ofs_x[i] = 0;
            app.btl_chr_ptn_cancel_cnt[i] = 0;
            app.brain_action_time[i] = 0;
            app.auto_brain_hosei_chk[i] = 0;
        }
        for (i = 0; i < 6; i++)
        {
            // -120 marks an empty enemy skill slot, which btl_main's enemy turn turns into a plain
            // attack.
            app.btl_emy_skill[i][0] = -120;
            app.btl_emy_skill[i][1] = -120;
            app.btl_emy_skill[i][2] = -120;
            app.btl_emy_skill[i][3] = -120;
            app.btl_emy_skill[i][4] = -120;
            app.btl_mst_skl_tbl_no[i] = 0;
            app.btl_chr_death_turn[i] = 0;
            app.skill_fore_use_flg[i] = 0;
            app.btl_emy_atk_tag[i] = 0;
            app.dam_bar_write_flg[i] = false;
            app.steal_end_chk[i][0] = false;
            app.steal_end_chk[i][1] = false;
            app.btl_mon_name[i] = string.Empty;
            app.btl_emy_pos_ofs[i][0] = 0;
            app.btl_emy_pos_ofs[i][1] = 0;
            app.stat_icon_draw_time[i] = 0;
            app.area_emy_idx_tbl[i] = -1;
            app.tokkou_exec_idx[i] = -1;
            app.btl_efe_obj_id_emy[i] = null;
        }
        // On a retry (btl_retry_flg non-zero) these effect objects are kept.
        if (app.btl_retry_flg == 0)
        {
            app.lboss_gokou_id = null;
            for (i = 0; i < 10; i++)
            {
                app.btl_efe_obj_id_tag[i] = null;
            }
        }
        for (i = 0; i < 20; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.btl_mon_ev_cnt[j][i] = 0;
                app.btl_mon_ev_chk[j][i] = false;
            }
        }
        this.get_skill_tbl_clear(app);
        this.request_data_reset();
        for (i = 0; i < 18; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.monster_dat_tbl[j][i] = 0;
            }
        }
        // There are 180 damage requests with -1 meaning none in columns 0, 3 and 6, each with six
        // damage-number slots.
        for (i = 0; i < 180; i++)
        {
            app.req_dam_tbl[i][0] = -1;
            app.req_dam_tbl_num[i] = 0;
            app.req_dam_tbl[i][2] = 0;
            app.req_dam_tbl[i][3] = -1;
            app.req_dam_tbl[i][6] = -1;
            app.req_dam_tbl[i][4] = 0;
            app.req_dam_tbl[i][5] = 0;
            app.req_dam_tbl[i][7] = 0;
            app.btl_tag_set_tbl[i] = -1;
            for (int j = 0; j < 6; j++)
            {
                app.btl_dam_moji[i][j][0] = -1;
                app.btl_dam_moji[i][j][1] = -1;
                app.btl_dam_moji[i][j][2] = 0;
            }
        }
        app.ran_move_tag_tbl_idx = -1;
        app.ran_move_mode = 0;
        for (i = 0; i < 7; i++)
        {
            app.ran_move_tag_pos[i][0] = -1;
            app.ran_move_tag_pos[i][1] = -1;
            app.ran_move_wait[i] = 0;
        }
        // Each of the 27 animation requests gets a new ObjAniReq with obj_idx -1, so no earlier
        // request carries into the battle.
        for (i = 0; i < 27; i++)
        {
            app.btl_obj_ani_req[i] = null;
            app.btl_obj_ani_req[i] = new gameSystem.ObjAniReq();
            app.btl_obj_ani_req[i].obj_idx = -1;
            app.btl_obj_ani_req[i].mode = 0;
            app.btl_obj_ani_req[i].wait = 0;
            app.btl_obj_ani_req[i].fade_time = 0f;
            app.btl_obj_ani_req[i].ani_name = string.Empty;
            app.obj_ani_end_req_dat[i, 0] = -1;
            app.obj_ani_end_req_dat[i, 1] = 0;
            app.obj_ani_end_req_name[i] = string.Empty;
            app.chr_ani_end_req[i, 0] = -1;
            app.chr_ani_end_req[i, 1] = 0;
            app.chr_ani_end_req[i, 2] = 0;
        }
        for (i = 0; i < 16; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                app.btl_chr_alpha_req[i, j] = -1;
            }
        }
        for (i = 0; i < 16; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.btl_chr_scale_req[i, j] = -1;
            }
        }
        this.mov_rol_req_reset(app);
        this.btl_msg_log_clear(app);
        this.dam_sound_reset(app);
        this.snd_req_sound_reset();
        this.efe_all_reset(0, 0);
        app.req_sound[0] = -1;
        app.req_sound[1] = 0;
        // The fighter counts start at 0.
        this.shared_data.btl_ply_max = 0;
        app.btl_emy_max = 0;
        app.btl_chr_max = 0;
        app.btl_mst_max = 0;
        app.btl_chr_death = 0;
        app.btl_ply_death = 0;
        app.btlemyTime = 0;
        app.btlaniTime = 0;
        app.btldeathTime = 0;
        app.btl_moji_flg = 0;
        app.btl_act_stn_time = 1;
        app.btl_damage_point = 0;
        app.forward_cnt = 0;
        app.back_cnt = 0;
        app.other_flg = 0;
        app.Attack_Target = 0;
        app.get_item_cnt = 0;
        app.efe_draw_flg = 0;
        app.battle_efe_idx = -1;
        app.moji_time = 0;
        app.dam_ani_time = 0;
        app.loop_exp_point = 0;
        app.rare_percentage_up = 0;
        this.shared_data.alpha_mode = 0;
        app.btl_renkei_target = 0;
        app.btl_move_wait = 0;
        app.dam_draw_position = 0;
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;
        app.btl_get_exp = 0;
        app.btl_get_gold = 0;
        app.btl_get_skill_point = 0;
        // The chained assignments set all three bonuses to 0, and the combo draw numbers likewise.
        app.btl_get_gold_bonus = (app.btl_get_exp_bonus = (app.btl_get_skill_point_bonus = 0));
        app.keep_get_sp = 0;
        app.skl_combo_num = 0;
        app.skl_combo_draw_num_sub = (app.skl_combo_draw_num = 0);
        app.double_atk_death_time = -1;
        // atk_dam_late, btl_act_stn_time and the boss ring values start at 1, not 0.
        app.atk_dam_late = 1;
        app.result_wait = 0;
        app.get_item_wait = 0;
        app.kakuri_chr_idx = 0;
        app.btl_warp_flg = 0;
        app.btl_all_trun = 0;
        app.use_zoku_max = 0;
        this.shared_data.btl_scr_ofs_x = 0;
        this.shared_data.btl_scr_ofs_spd = 0;
        this.shared_data.btl_scr_ofs_x_sub = 0;
        app.btl_scr_mode = 0;
        app.get_mon_img_idx[0] = -1;
        app.get_mon_img_idx[1] = -1;
        app.keep_bgm_wait = 0;
        app.get_bskill_num = -1;
        app.dam_req_idx_max = (app.tag_set_idx_max = (app.snd_set_idx_max = 0));
        app.draw_req_alpha = 100;
        app.skl_combo_draw_num_max = 0;
        app.result_phase = 0;
        app.takara_op_ani_wait = 0;
        app.takara_op_end = false;
        app.btl_menu_flg = false;
        app.btl_esc_flg = false;
        app.btl_all_esc_flg = false;
        app.btl_end_flg = false;
        app.back_draw = false;
        app.ncall_flg = false;
        this.shared_data.back_shake = 0;
        app.attack_hit_flg = false;
        app.draw_dam_num_chk = false;
        // battle_flg is set and btl_auto_flg cleared, so each battle begins with the command ring.
        app.battle_flg = true;
        app.btl_auto_flg = false;
        app.battle_end_flg = false;
        this.shared_data.now_effect_draw_flg = 0;
        app.chr_move_flg = false;
        app.flash_req_flg = false;
        app.btl_ranaway_flg = false;
        app.btl_auto_flg_chg_chk_flg = false;
        app.kaiwa_flg = false;
        app.rengeki_flg = false;
        app.skill_end_keep_flg = false;
        app.fuiuchi_flg = (app.sensei_flg = false);
        app.action_two_flg = false;
        app.kakuri_chk_flg = false;
        app.act_chr_flg = false;
        app.btl_result_flg = false;
        app.res_bonus_end_flg = false;
        app.btl_skl_msg_flg = false;
        app.bcombo_ply_flg = false;
        app.hoshoku_flg = false;
        app.repeat_flg = false;
        app.repeat_end_flg = false;
        app.zenmetu_flg = false;
        app.skill_eisyou_flg = false;
        app.time_stop_flg = 0;
        app.time_stop_idx_max = 0;
        for (i = 0; i < 8; i++)
        {
            // All eight time-stop pairs start at -1, -1 with time_stop_flg 0.
            app.time_stop_data[i][0] = -1;
            app.time_stop_data[i][1] = -1;
        }
        app.tag_cur_pos_max = 0;
        app.dam_ref_cnt = 0;
        app.btl_item_show_flg = 0;
        app.turn_command_ret_flg = 0;
        app.auto_lock_flg = false;
        app.turn_end_flg = 0;
        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.btl_turn_cnt = 0;
        app.senjyutu_efe_draw_flg = 0;
        app.senjyutu_cancel_flg = 0;
        app.repeat_cancel_flg = false;
        app.command_ini_wait_time = 0;
        app.btl_act_chr_idx = -1;
        app.btl_damage_sp_point = 0;
        app.turn_command_idx = 0;
        app.turn_stat_chk_cnt = 0;
        app.ncall_idx = 0;
        app.bikubiku_flg = 0;
        app.tokkou_flg = false;
        app.tokkou_call_idx = 0;
        app.btl_counter_use_idx = -1;
        app.btl_emy_sum_damage = 0;
        app.btl_skill_idx_bak = -1;
        app.btl_exp_up_flg = false;
        app.btl_gold_up_flg = false;
        app.btl_sp_up_flg = false;
        app.btl_emy_efe_idx = -1;
        app.emy_draw_add_cnt = 0;
        app.linesrotor_flg = false;
        app.yell_chr_del_flg = true;
        app.ambient_light_chg_tim = 0;
        app.skl_effect_on = false;
        app.boss_cam_flg = false;
        app.boss_ring_roll_num = (app.boss_ring_roll_num2 = 1f);
        app.bcombo_num_idx = 0;
        app.btl_shouhi_agp_num = 0;
        GSYS.emy_tex_png_flg = false;
    }
}
