/*
 * Runs the arena entry menu and the billing-check menu as per-frame state machines. Each ctrl
 * method reads the frame's key triggers (shared_data.joyTrg), touch-key indices and held keys,
 * moves a cursor with sel_ctrl and sel_ctrl_init, and steps a stage counter on app forward or
 * back. tougijyou_ctrl and tougijyou_draw share app.selGrp as the stage (0 cup, 1 difficulty, 2
 * confirm, 3 not-enough-gold), app.selEqu as the cup, app.selMnu as the level and app.selAsk as
 * the yes/no cursor, so the draw method renders whatever stage the ctrl method left. Both arena
 * methods read the unlock flags in app.scr_flg and the gold value at scr_hensu slot 308, and index
 * the parallel tables by cup*3+level. kakin_chk_ctrl uses selSys as its stage, selGrp as the
 * top-list entry and selItm for shop sub-steps, and snapshots the points value and 2000 scr_flg
 * entries before a purchase so it can restore them.
 */
using System;

public partial class gameSystem
{
    // The arena: cups (the last cup-list entry is the exit), three levels a cup; by cup * 3 + level the
    // level shown and the fee in gold, the prize and the special rule.
    string[] e_tougijyou_cup_tbl = { "青铜杯", "白银杯", "黄金杯", "大师杯" };
    /// <summary>
    /// Chinese special-rule texts, one per cup*3+level slot; all twelve entries hold the same
    /// string, and tougijyou_draw reads this list instead of tougijyou_jyouken_list when japan is
    /// false.
    /// </summary>
    string[] e_tougijyou_jyouken_list = { "无", "无", "无", "无", "无", "无", "无", "无", "无", "无", "无", "无" };
    string[] e_tougijyou_level_tbl = { "普通", "困难", "专家" };
    /// <summary>
    /// Chinese prize texts in the same cup*3+level order as tougijyou_syouhin_list, with the same
    /// count in each slot; for example slot 5 (second cup, third level) is ×3 in both lists.
    /// </summary>
    string[] e_tougijyou_syouhin_list = { "药草 ×1", "传送之翼 ×2", "铁剑 ×3", "传送之翼 ×1", "铁剑 ×2", "皮甲 ×3", "铁剑 ×1", "皮甲 ×2", "药草 ×3", "皮甲 ×1", "药草 ×2", "传送之翼 ×3" };
    /// <summary>
    /// Japanese cup names indexed by app.selEqu, lined up entry for entry with e_tougijyou_cup_tbl;
    /// the confirm dialog joins one with a tougijyou_level_tbl entry.
    /// </summary>
    string[] tougijyou_cup_tbl = { "ブロンズカップ", "シルバーカップ", "ゴールドカップ", "マスターカップ" };
    /// <summary>
    /// One row per cup*3+level. Column 0 is the level printed as the recommended level, and column
    /// 1 is the entry fee that the gold check compares against and then subtracts. Each row rises
    /// by 5 levels and 50 gold, so cup 2 at level 1 is row 7, {36, 400}.
    /// </summary>
    int[,] tougijyou_info_tbl = { { 1, 50 }, { 6, 100 }, { 11, 150 }, { 16, 200 }, { 21, 250 }, { 26, 300 }, { 31, 350 }, { 36, 400 }, { 41, 450 }, { 46, 500 }, { 51, 550 }, { 56, 600 } };
    /// <summary>
    /// Japanese special rules in cup*3+level order; all twelve entries hold the same text.
    /// </summary>
    string[] tougijyou_jyouken_list = { "なし", "なし", "なし", "なし", "なし", "なし", "なし", "なし", "なし", "なし", "なし", "なし" };
    /// <summary>
    /// Difficulty names, index 0 to 2, matching app.selMnu and the three panels that tougijyou_draw
    /// lays out.
    /// </summary>
    string[] tougijyou_level_tbl = { "ノーマル", "ハード", "エキスパート" };
    /// <summary>
    /// Japanese prizes per cup*3+level slot, shown next to the win-reward label.
    /// </summary>
    string[] tougijyou_syouhin_list = { "薬草 ×1", "転移の翼 ×2", "鉄の剣 ×3", "転移の翼 ×1", "鉄の剣 ×2", "革の鎧 ×3", "鉄の剣 ×1", "革の鎧 ×2", "薬草 ×3", "革の鎧 ×1", "薬草 ×2", "転移の翼 ×3" };
    //------------------------------------------------------------
    //  闘技場
    //------------------------------------------------------------
    private void tougijyou_ctrl(GameLib app)
    {
        // a is reused in turn as a touch index, an unlocked-level count and a step direction.
        int a, up;
        // i set to 1 marks a tap that should act like the select key in this frame.
        int i = 0;


        // Ors this screen's bit into cptDrw every frame and leaves any other set bits as they are.
        app.cptDrw |= 262144;
        // Stage 0 is the cup choice with selMax entries; the last entry is the exit button.
        if (app.selGrp == 0)
        {
            // Touch keys only count when none of the joyCnt bits in 1225 are held; get_sc_key_idx
            // turns the triggered bits into a button index.
            if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 126976) != 0)
            {
                a = get_sc_key_idx(shared_data.joyTrg & 126976);
                // A tap on a new cup moves the cursor there, and a tap on the cup already under
                // the cursor sets i so it is confirmed below. When touch_mode is non-zero, a first
                // tap on a new cup also sets i, so a single tap both picks and confirms.
                if (app.selEqu != a)
                {
                    app.selEqu = a;
                    sel_ctrl_init(app, 1, app.selEqu, app.selMax);
                    if (touch_mode == 0) snd_req_sub(app, KEY_DIR_3, 1);
                    else i = 1;
                }else i = 1;
            }
            // Cancel leaves the arena. Slot KEY_DIR_6 gets 99, which lies outside the cup indices
            // 0 to 3 that the confirm path stores in the same slot. Slots 276 and 277 get 1 and 0,
            // and not_flip_cnt is set to 1.
            if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_3, 1);
                app.scr_hensu[KEY_DIR_6] = 99;
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
                shared_data.not_flip_cnt = 1;
            }
            else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
            {
                snd_req_sub(app, KEY_DIR_4, 1);
                // Choosing the last entry, the exit, does the same as cancel.
                if (app.selEqu == app.selMax - 1)
                {
                    app.scr_hensu[KEY_DIR_6] = 99;
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                    shared_data.not_flip_cnt = 1;
                }
                else
                {
                    // Any other cup opens the difficulty stage with the cursor on the first level.
                    app.selGrp++;
                    app.selMnu = 0;
                    // Counts the unlocked levels. Level 0 is always open, and level n opens when
                    // flag KEY_ALL_WORK_IDX + cup*3 + n-1 is set. The loop stops at the first
                    // clear flag, so a ends at 1, 2 or 3; with only the cup's first flag set, a is
                    // 2. That count becomes the cursor's entry count, and a set flag after a clear
                    // one is not counted.
                    for (a = 1; a < 3; ++a)
                    {
                        if (app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3 + a - 1)] == 0) break;
                    }
                    sel_ctrl_init(app, 1, app.selMnu, a);
                }
            }
            else
            {
                // Otherwise sel_ctrl moves the cursor with the direction keys.
                a = app.selEqu;
                app.selEqu = sel_ctrl(app);
                // If the cursor lands on a locked cup, it keeps stepping the same way until it
                // reaches an unlocked cup, the first cup or the exit. Cup n (n ≥ 1) is unlocked by
                // flag 122 + (n-1)*3. The step is -1 while joyCnt bit 128 is held, else +1. The
                // loop condition stops at the first cup and the exit.
                if (a != app.selEqu && app.selEqu != 0 && app.selEqu != app.selMax - 1)
                {
                    a = 1;
                    if ((app.joyCnt & 128) != 0) a = -1;
                    while (app.selEqu != 0 && app.selEqu != app.selMax - 1 && app.scr_flg[122 + (app.selEqu - 1) * 3] == 0)
                    {
                        app.selEqu += a;
                    }
                    // Puts the cursor back on the cup reached after skipping.
                    sel_ctrl_init(app, 1, app.selEqu, app.selMax);
                }
            }
        }
        else if (app.selGrp == 1)
        {
            // Stage 1 is the difficulty choice. Unlike stage 0, a tap on a new level only moves
            // the cursor whatever touch_mode is, and a second tap on it confirms. Each move
            // rebuilds the unlocked-level count the same way stage 0 does.
            if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 28672) != 0)
            {
                a = get_sc_key_idx(shared_data.joyTrg & 28672);
                if (app.selMnu != a)
                {
                    app.selMnu = a;
                    for (a = 1; a < 3; ++a)
                    {
                        if (app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3 + a - 1)] == 0) break;
                    }
                    sel_ctrl_init(app, 1, app.selMnu, a);
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
                else i = 1;
            }
            // Cancel returns to the cup list and rebuilds it with 5 entries, or 4 when
            // scr_flg[128] is clear. tougijyou_draw uses the same count for its buttons.
            if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_3, 1);
                app.selGrp--;
                a = 5;
                if (app.scr_flg[128] == 0) a = 4;
                sel_ctrl_init(app, 1, app.selEqu, a);
            }
            else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
            {
                // Confirm opens the yes/no dialog with the cursor on entry 0, which stage 2 treats
                // as yes.
                snd_req_sub(app, KEY_DIR_4, 1);
                app.selGrp++;
                app.selAsk = 0;
                sel_ctrl_init(app, 1, app.selAsk, 2);
            }
            else
            {
                // As in stage 0, a move onto a locked level keeps stepping in the key's direction.
                // The loop stops at level 0 or at a level whose flag KEY_ALL_WORK_IDX + cup*3 +
                // level-1 is set.
                a = app.selMnu;
                app.selMnu = sel_ctrl(app);
                if (a != app.selMnu && app.selMnu != 0)
                {
                    a = 1;
                    if ((app.joyCnt & 128) != 0) a = -1;
                    while (app.selMnu != 0 && app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + app.selMnu - 1] == 0)
                    {
                        app.selMnu += a;
                    }
                    sel_ctrl_init(app, 1, app.selMnu, app.selMax);
                }
            }
        }
        else if (app.selGrp == 3)
        {
            // Stage 3 is the not-enough-gold message. Any key in mask 5120 closes it, sets
            // sftKeyChg to 3 and returns to the difficulty stage with the cursor on the same
            // level.
            if ((shared_data.joyTrg & 5120) != 0)
            {
                snd_req_sub(app, KEY_DIR_4, 1);
                app.sftKeyChg = 3;
                app.selGrp = 1;
                for (a = 1; a < 3; ++a)
                {
                    if (app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3 + a - 1)] == 0) break;
                }
                sel_ctrl_init(app, 1, app.selMnu, a);
            }
        }
        else
        {
            // The remaining stage, 2, is the confirm dialog: button 0 is yes and button 1 is no.
            // Taps behave as in stage 0, including the one-tap confirm when touch_mode is set.
            if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
            {
                a = get_sc_key_idx(shared_data.joyTrg & 12288);
                if (app.selAsk != a)
                {
                    app.selAsk = a;
                    sel_ctrl_init(app, 1, app.selAsk, 2);
                    if (touch_mode == 0) snd_req_sub(app, KEY_DIR_3, 1);
                    else i = 1;
                }
                else i = 1;
            }
            // Cancel, select or a confirming tap all close the dialog. Cancel plays the KEY_DIR_3
            // sound and the others play KEY_DIR_4.
            if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0 || (shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
            {
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
                else
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                }
                // Cancel or no goes back to the difficulty stage and rebuilds the unlocked-level
                // count.
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0 || app.selAsk != 0)
                {
                    app.selGrp--;
                    for (a = 1; a < 3; ++a)
                    {
                        if (app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3 + a - 1)] == 0) break;
                    }
                    sel_ctrl_init(app, 1, app.selMnu, a);
                }
                else if (sint_get(app, app.scr_hensu, 308) >= tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1])
                {
                    // A match starts when the gold at scr_hensu slot 308 is at least the fee. The
                    // equal case passes, so 400 gold pays a 400 fee and leaves 0. The cup and
                    // level go into slots KEY_DIR_6 and KEY_DIR_7, flag 137 is set and slot
                    // KEY_DIR_16 is cleared. hen_gold_add then takes the fee as a negative amount.
                    app.scr_hensu[KEY_DIR_6] = (short)(app.selEqu);
                    app.scr_hensu[KEY_DIR_7] = (short)(app.selMnu);
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                    app.scr_flg[137] = 1;
                    app.scr_hensu[KEY_DIR_16] = 0;
                    hen_gold_add(app, tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * -1);
                    shared_data.not_flip_cnt = 1;
                }
                else
                {
                    // With too little gold, stage 3 shows its message and neither the gold nor the
                    // stored choice changes.
                    app.sftKeyChg = 0;
                    app.selGrp = 3;
                }

            }
            else
            {
                // While the dialog is open, sel_ctrl moves the cursor between yes and no.
                app.selAsk = sel_ctrl(app);
            }
        }
    }

    /// <summary>
    /// Draws the arena for the current stage. Stage 0 shows the cup list. Other stages show the
    /// cup's rounds, prize, rule and three difficulty panels, with the stage 2 dialog or the stage
    /// 3 message on top. The gold total is drawn in every stage.
    /// </summary>
    private void tougijyou_draw(GameLib app)
    {
        int a, k, w, h, up, d;
        // y_ofs starts at KEY_DIR_MENU and only moves in the four-button layout.
        int y_ofs = KEY_DIR_MENU;
        String s;
        // Labels for the four rounds of each level; the enemy name table holds four names per
        // level to match.
        string[] st = { "１回戦", "２回戦", "３回戦", "最終戦" };
        string[] e_st = {"第一回合   ", "第二回合   ", "第三回合   ", "最终回合       " };
        // Stage 0 paints the gradient only 458 pixels down, and the other stages cover the full
        // screen height.
        if (app.selGrp == 0) fillRectGradationRGB(0 - screen_ofx, 0, screen_width, 458, 127, 0, 70, 70, 0);
        else fillRectGradationRGB(0 - screen_ofx, 0, screen_width, screen_height, 127, 0, 70, 70, 0);

        draw_ptn(app, 290, 420 + screen_ofx, 0);

        if (app.selGrp == 0)
        {
            // Five buttons (four cups plus exit), or four when scr_flg[128] is clear. Because the
            // last button is always the exit, the four-button layout drops the fourth cup, and the
            // column moves down by 80.
            d = 5;
            if (app.scr_flg[128] == 0)
            {
                d = 4;
                y_ofs += 80;
            }
            for (a = 0; a < d; ++a)
            {
                h = 100;
                // h is the button brightness: 100 normally, or the icade_col_par_get value for the
                // cursor button when sys_save[KEY_DIR_19] is non-zero.
                if (a == app.selEqu && shared_data.sys_save[KEY_DIR_19] != 0) h = icade_col_par_get();
                k = KEY_DIR_0 + a;
                if (a < d - 1)
                {
                    // Locked cups use the same unlock flags as the ctrl skipping loop. They are
                    // drawn at 50, and key id 0 replaces KEY_DIR_0 + a.
                    if (a != 0 && app.scr_flg[122 + (a - 1) * 3] == 0)
                    {
                        h = 50;
                        k = 0;
                    }
                    // Cup buttons use pattern 67 + a and sit 180 pixels apart; the last button
                    // uses pattern 74 whatever d is.
                    draw_menu_icon_button(app, 67 + a, y_ofs + a * 180, 175, 100, k, h, 0, 0, 0, 0);
                }
                else
                {
                    draw_menu_icon_button(app, 74, y_ofs + a * 180, 175, 100, k, h, 0, 0, 0, 0);
                }
            }
        }
        else
        {
            // Details panel for app.selEqu; both language branches draw the same layout with
            // different strings.
            window_draw3(app, 60, 100, 841, 270, 8);
            setFont(0, KEY_DIR_24);
            __setColor(app, 0xffffff);
            setHutiColor(app, 0);

            if(japan)
            {
                drawString_sub(app, "コロシアム", 92, 14, 4);
                drawString_sub(app, tougijyou_cup_tbl[app.selEqu], 480, 136, 5);
            }
            else
            {
                drawString_sub(app, "竞技场         ", 92, 14, 4);
                drawString_sub(app, e_tougijyou_cup_tbl[app.selEqu], 480, 136, 5);
            }

            setFont(0, KEY_DIR_12);

            if(japan)
            {
                drawStringCenter("CLASS", 480, 106);
            }
            else
            {
                drawStringCenter("课程   ", 480, 106);
            }


            // Four rounds per level: the last row is red and the others are green. The enemy name
            // index is cup*12 + level*4 + round, so cup 1, level 2, round 3 reads entry 23.
            for (a = 0; a < 4; ++a)
            {
                if (a == 3) __setColor(app, 0xfd3a3a);
                else __setColor(app, 0x3afd71);
                if(japan)
                {
                    _drawString(st[a], 142, 177 + a * 30);
                }
                else
                {
                    _drawString(e_st[a], 142, 177 + a * 30);
                }
                __setColor(app, 0xffffff);
                if(japan)
                {
                    
                    _drawString(tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + a], 287, 177 + a * 30);
                    _drawString("チーム戦", 720, 177 + a * 30);
                }
                else
                {
                    _drawString(e_tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + a], 287, 177 + a * 30);
                    _drawString("团队战        ", 720, 177 + a * 30);
                }
            }
            // The reward and special rule use cup*3 + level, the same row index as
            // tougijyou_info_tbl.
            __setColor(app, 0xfde73a);
            if(japan)
            {
                _drawString("勝利報酬", 142, 307);
                _drawString(tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu], 287, 307);
            }
            else
            {
                _drawString("奖励：   ", 142, 307);
                _drawString(e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu], 287, 307);
            }
            __setColor(app, 0xffffff);

            if(japan)
            {
                _drawString("特殊ルール", 142, 337);
                _drawString(tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 287, 337);
            }
            else
            {
                _drawString("规则：   ", 142, 337);
                _drawString(e_tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 287, 337);
            }
            fillRectRGB(60, 380, 841, KEY_DIR_28, -1308595457, 0, 1);

            __setColor(app, 0xffffff);
            setHutiColor(app, 0);
            if(japan)
            {
                drawString_sub(app, "チャレンジする難易度", 480, 387, 5);
            }
            else
            {
                drawString_sub(app, "难度：        ", 480, 387, 5);
            }

            // Three difficulty panels, 283 pixels apart. Style 4 is plain, with 0x2000 added for
            // the cursor only in stage 1. A locked level gets style 0x4004, dark grey text and no
            // touch region, so only unlocked panels are registered with sys_key_req.
            for (a = 0; a < 3; ++a)
            {
                window_draw3(app, 60 + a * 283, 430, 275, 170, SYS_KEY_BUTTON_OFF);
                up = 4;
                if (a == app.selMnu && app.selGrp == 1) up |= 0x2000;
                w = 0xffffff;
                if (a != 0 && app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3 + a - 1)] == 0)
                {
                    up = 0x4004;
                    w = 0x303030;
                }
                else
                {
                    sys_key_req(KEY_DIR_0 + a, 74 + a * 283, 444, get_ptn_width(app, 233), get_ptn_height(app, 233), 1, 2);
                }
                window_draw3(app, 74 + a * 283, 444, -1, -1, up);
                setFont(0, KEY_DIR_24);
                __setColor(app, w);
                setHutiColor(app, 0);
                if(japan)
                {
                    drawString_sub(app, tougijyou_level_tbl[a], 74 + a * 283 + KEY_ALL_WORK_IDX, 464, 5);
                }
                else
                {
                    drawString_sub(app, e_tougijyou_level_tbl[a], 74 + a * 283 + KEY_ALL_WORK_IDX, 464, 5);
                }
                    
                setFont(0, KEY_DIR_6);
                if(japan)
                {
                    // Column 0 of tougijyou_info_tbl is the level label. Column 1 is the fee,
                    // right-aligned in five characters by {0,5}, so 50 prints with three leading
                    // spaces.
                    s = string.Format("LV{0}～相当", tougijyou_info_tbl[app.selEqu * 3 + a, 0]);
                }
                else
                {
                    s = string.Format("等级要求：{0}+ ", tougijyou_info_tbl[app.selEqu * 3 + a, 0]);
                }
                drawStringCenter(s, 198 + a * 283, 523);
                if(japan)
                {
                    s = string.Format("参加費 {0,5} GOLD", tougijyou_info_tbl[app.selEqu * 3 + a, 1]);
                }
                else
                {
                    s = string.Format("费用：{0,5} 金币    ", tougijyou_info_tbl[app.selEqu * 3 + a, 1]);
                }
                
                drawStringCenter(s, 198 + a * 283, 550);
            }
            setFont(0, KEY_DIR_12);
            // The stage 2 dialog builds its question from the cup and level names. Below it come
            // the yes/no buttons with patterns 198 and 199, the cursor button brightened the same
            // way as the cup buttons.
            if (app.selGrp == 2)
            {
                window_draw3(app, 80, 160, 800, 240, 8);
                __setColor(app, 0xffffff);

                if(japan)
                {
                    s = string.Format("{0}･{1}に挑戦しますか?", tougijyou_cup_tbl[app.selEqu], tougijyou_level_tbl[app.selMnu]);
                }
                else
                {
                    s = string.Format("要挑战 {0}･{1} 吗？    ", e_tougijyou_cup_tbl[app.selEqu], e_tougijyou_level_tbl[app.selMnu]);
                }  
                drawStringCenter(s, 480, 188);
                for (a = 0; a < 2; ++a)
                {
                    w = 100;
                    if (a == app.selAsk && shared_data.sys_save[KEY_DIR_19] != 0) w = icade_col_par_get();
                    draw_menu_icon_button(app, 198 + a, 280 + a * 300, 260, 100, KEY_DIR_0 + a, w, 0, 0, 0, 0);
                }
            }
            else if (app.selGrp == 3)
            {
                // Stage 3 message. Pattern 328 + (sysTim/4)%5 cycles through five frames, each
                // held for four sysTim ticks, and a full-width touch region is registered as
                // KEY_DIR_0.
                window_draw3(app, 80, 160, 800, 240, 8);
                __setColor(app, 0xffffff);
                if(japan)
                {
                    drawStringCenter("GOLDが足りません！", 480, 268);
                }
                else
                {
                    drawStringCenter("金币不足！            ", 480, 268);
                }
                draw_ptn(app, 196, 790, 328 + (app.sysTim / 4) % 5);
                sys_key_req(KEY_DIR_0, 0 - screen_ofx, 0, screen_width, 640, 1, 2);
            }
        }
        // The gold from scr_hensu slot 308 is drawn at the top right in every stage, offset by
        // screen_ofx.
        __setColor(app, 0xffffff);
        if(japan)
        {
            _drawString("GOLD", 876 + screen_ofx, 10);
        }
        else
        {
            _drawString("金币  ", 876 + screen_ofx, 10);
        }
        
        draw_kazu_str(app, sint_get(app, app.scr_hensu, 308), 1, 842 + screen_ofx, 10);
    }
    //------------------------------------------------------------
    //  課金チェック
    //------------------------------------------------------------
    private void kakin_chk_ctrl(GameLib app)
    {
        int a;
        // i set to 1 lets a tap on the already-chosen button act as the select key.
        int i = 0, up, uv;


        // Ors this screen's bit into cptDrw every frame.
        app.cptDrw |= 67108864;

        // When kakin_shop_flg is 0, an open system menu takes the whole frame and nothing below
        // runs.
        if (app.kakin_shop_flg == 0 && shared_data.mnuFlg != 0)
        {
            menu_ctrl(app);//システムメニューの処理をコール
            return;
        }
        // selSys 0 is the top list. Its cursor is initialised with four entries, or three when
        // crack_flg is non-zero.
        if (app.selSys == 0)
        {
            // A tap on another entry moves the cursor there, and a tap on the current one sets i
            // to confirm it.
            if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 61440) != 0)
            {
                a = get_sc_key_idx(shared_data.joyTrg & 61440);
                if (app.selGrp != a)
                {
                    app.selGrp = (sbyte)a;
                    if (shared_data.crack_flg == 0) sel_ctrl_init(app, 0, app.selGrp, 4);
                    else sel_ctrl_init(app, 0, app.selGrp, 3);
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
                else i = 1;
            }
            // With kakin_shop_flg 0, cancel writes 1 and 0 into slots 276 and 277 as the arena
            // exit does; otherwise it sets kakin_shop_flg to 99. Both paths set not_flip_cnt.
            if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                if (app.kakin_shop_flg == 0)
                {
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                }
                else app.kakin_shop_flg = 99;
                shared_data.not_flip_cnt = 1;
            }
            else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
            {
                // Entry 1 opens only while the points value at kakin_hensu slot 0 is below 11400;
                // at 11400 or more, confirm does nothing and plays no sound. An opened entry
                // starts at selItm 0 with selAsk 1, and entry 0 builds shop menu 9 first.
                if (app.selGrp != 1 || sint_get(app, app.kakin_hensu, 0) < 11400)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.selSys = 1;
                    app.selItm = 0;
                    app.selAsk = 1;
                    if (app.selGrp == 0) shop_menu_make(app, 9, 0);
                }

            }
            else
            {
                // selGrp is an sbyte, so the sel_ctrl result is narrowed.
                app.selGrp = (sbyte)sel_ctrl(app);
            }
        }
        else if (app.selSys == 1)
        {
            // Entry 0 is the shop, run as sub-steps in selItm. Step 0 waits for a key, 1 is a
            // yes/no choice, 2 to 4 belong to select_shop_item, 5 is a second yes/no after the
            // points changed, and 6 waits for a key before returning.
            if (app.selGrp == 0)
            {
                if (app.selItm == 0)
                {
                    // Leaving step 0 takes a snapshot: the points value goes into keep_kakin_point
                    // and the first 2000 scr_flg entries go into mem_flg_btl. Step 5 restores from
                    // both, so this copy comes before any purchase, and both arrays need at least
                    // 2000 entries.
                    if ((shared_data.joyTrg & 5120) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.selItm = 1;
                        app.selAsk = 0;
                        app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);
                        for (a = 0; a < 2000; ++a) app.mem_flg_btl[a] = app.scr_flg[a];
                    }
                    else if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        // Cancel at step 0 returns to the top list with the cursor still on the
                        // shop entry.
                        app.sftKeyChg = 4;
                        app.selSys = 0;
                        if (shared_data.crack_flg == 0) sel_ctrl_init(app, 0, app.selGrp, 4);
                        else sel_ctrl_init(app, 0, app.selGrp, 3);
                    }
                }
                else if (app.selItm == 1)
                {
                    if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
                    {
                        a = get_sc_key_idx(shared_data.joyTrg & 12288);
                        if (app.selAsk != a)
                        {
                            app.selAsk = a;
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                        else i = 1;
                    }
                    if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Yes (0) goes to item selection. No compares the points value with the
                        // snapshot. If it moved, step 5 asks with the cursor on 1. If not, the top
                        // list returns, and images KEY_DIR_22 and 8 are deleted when their all_img
                        // entries are not -1.
                        if (app.selAsk == 0)
                        {
                            app.selItm = 2;
                            app.sftKeyChg = 3;
                        }
                        else if (app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0))
                        {
                            app.selItm = 5;
                            app.selAsk = 1;
                        }
                        else
                        {
                            app.sftKeyChg = 4;
                            app.selSys = 0;
                            if (shared_data.all_img[KEY_DIR_22] != -1) image_delete(app, KEY_DIR_22);
                            if (shared_data.all_img[8] != -1) image_delete(app, 8);
                            if (shared_data.crack_flg == 0) sel_ctrl_init(app, 0, app.selGrp, 4);
                            else sel_ctrl_init(app, 0, app.selGrp, 3);
                        }
                    }
                    else if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        // Cancel only goes back to step 0 while the points value is unchanged;
                        // after a change it is ignored, so the step 5 question stays.
                        if (app.keep_kakin_point == sint_get(app, app.kakin_hensu, 0))
                        {
                            app.selItm = 0;
                            app.selAsk = 0;
                        }
                    }
                    else if ((shared_data.joyTrg & 9) != 0)
                    {
                        // Direction keys in mask 9 flip selAsk: (0+1)&1 gives 1 and (1+1)&1 gives
                        // 0.
                        snd_req_sub(app, KEY_DIR_3, 1);
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                else if (app.selItm >= 2 && app.selItm <= 4)
                {
                    // Steps 2 to 4 run through select_shop_item with shop id 9, the same id that
                    // shop_menu_make received.
                    select_shop_item(app, 9);
                }
                else if (app.selItm == 5)
                {
                    if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
                    {
                        a = get_sc_key_idx(shared_data.joyTrg & 12288);
                        if (app.selAsk != a)
                        {
                            app.selAsk = a;
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                        else i = 1;
                    }
                    if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        if (shared_data.all_img[KEY_DIR_22] != -1) image_delete(app, KEY_DIR_22);
                        if (shared_data.all_img[8] != -1) image_delete(app, 8);
                        // Yes (0) hands over to kakin_menu_save_init with mode 3. No rolls back:
                        // the points value and the 2000 flags are copied back from the snapshot,
                        // have_item_list_reset is called, and step 6 follows.
                        if (app.selAsk == 0)
                        {
                            kakin_menu_save_init(app, 3);
                        }
                        else
                        {
                            app.selItm = 6;
                            sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);
                            for (a = 0; a < 2000; ++a) app.scr_flg[a] = app.mem_flg_btl[a];
                            have_item_list_reset(app);
                        }
                    }
                    else if ((shared_data.joyTrg & 9) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                        app.selAsk = (app.selAsk + 1) & 1;
                    }
                }
                else if (app.selItm == 6)
                {
                    // Step 6 waits for a key in mask 5120, then returns to the top list with the
                    // cursor on the shop entry.
                    if ((shared_data.joyTrg & 5120) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.sftKeyChg = 4;
                        app.selSys = 0;
                        if (shared_data.crack_flg == 0) sel_ctrl_init(app, 0, app.selGrp, 4);
                        else sel_ctrl_init(app, 0, app.selGrp, 3);
                    }
                }
            }
            else if (app.selGrp == 1)
            {
                // Entry 1 is a plain yes/no prompt. Yes calls kakin_menu_save_init with mode 1,
                // and no or cancel returns to the top list; cancel plays no sound here.
                if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
                {
                    a = get_sc_key_idx(shared_data.joyTrg & 12288);
                    if (app.selAsk != a)
                    {
                        app.selAsk = a;
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                    else i = 1;
                }
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    if (app.selAsk == 0)
                    {
                        kakin_menu_save_init(app, 1);
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((shared_data.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
            else if (app.selGrp == 2)
            {
                // Entry 2 works like entry 1, with mode 2.
                if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
                {
                    a = get_sc_key_idx(shared_data.joyTrg & 12288);
                    if (app.selAsk != a)
                    {
                        app.selAsk = a;
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                    else i = 1;
                }
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    if (app.selAsk == 0)
                    {
                        kakin_menu_save_init(app, 2);
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((shared_data.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
            else if (app.selGrp == 3)
            {
                // Entry 3 uses mode 0. When scr_hensu[277] holds 9, no and cancel write slots 276
                // and 277 instead of returning to the top list.
                if ((app.joyCnt & 1225) == 0 && (shared_data.joyTrg & 12288) != 0)
                {
                    a = get_sc_key_idx(shared_data.joyTrg & 12288);
                    if (app.selAsk != a)
                    {
                        app.selAsk = a;
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                    else i = 1;
                }
                if ((shared_data.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    if (app.scr_hensu[277] == 9)
                    {
                        /* 親をかえして、戻る */
                        app.scr_hensu[276] = 1;
                        app.scr_hensu[277] = 0;
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    if (app.selAsk == 0)
                    {
                        kakin_menu_save_init(app, 0);
                    }
                    else if (app.scr_hensu[277] == 9)
                    {
                        /* 親をかえして、戻る */
                        app.scr_hensu[276] = 1;
                        app.scr_hensu[277] = 0;
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((shared_data.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
        }
    }
}
