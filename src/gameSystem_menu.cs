/*
 * Runs several in-game menu screens on the shared GameLib state: a quest and story log, a
 * play-statistics page, the skill menu used from the map or in battle, and the party ordering
 * screen, plus a routine that builds a skill list for one party member. Each screen is a trio of
 * ctrl, draw and ret routines. menu_rireki_init, menu_skill_init and menu_narabi_init register
 * their trios with add_menu, and the ret routines restore the menu title and call kill_menu. Ctrl
 * routines read triggers from shared_data.joyTrg and held bits from app.joyCnt, and
 * menu_quest_draw registers the touch areas (sys_key_req) that menu_quest_ctrl tests on later
 * frames. The japan flag chooses between the Japanese tables and the e_ tables, so each pair must
 * stay index-aligned. Cursor state lives in app.itemIdx, itemIdxSta, selPos and related fields,
 * and saved progress in app.scr_flg and app.scr_hensu.
 */
using System;

public partial class gameSystem
{
    // Quest names by quest number (0..104; quest_narabi_tbl orders them): 0..83 the story log, 84..104 the quest log.
    string[] e_quest_name_tbl = {
        "序章", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "讨伐魔物", "寻找药草", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "",
    };
    // Per quest number: story entries 5 lines; quests the client, the place, 3 lines, then the conditions.
    string[][] e_quest_setumei_tbl = {
        new string[] { "艾伦踏上了旅途。", "", "", "", "" }, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, new string[] { "村长", "村庄附近", "村庄附近出现了魔物。", "请打倒它们。", "", "打倒三只魔物" }, new string[] { "旅店老板", "村庄附近", "旅店的药草用完了。", "请帮忙找一些药草。", "", "带回一个药草" }, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
    };
    // One label a row of menu_rireki_draw's ofsTbl.
    string[] e_rireki_str_tbl = { "游戏时间", "打倒敌人数", "使用技能次数", "记录1085", "记录1003", "最大伤害", "最大受到伤害", "最大连击数", "最大超杀数", "消费金币", "消费点数", "打开宝箱数" };
    /// <summary>
    /// Japanese counterpart of e_quest_name_tbl, used when japan is true. It has the same 105
    /// entries, so a quest number from have_item_list indexes both tables and scr_flg[400+qno]
    /// alike.
    /// </summary>
    string[] quest_name_tbl = {
        "序章", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "魔物退治", "薬草探し", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "",
    };
    /// <summary>
    /// Japanese counterpart of e_quest_setumei_tbl. Only quests 84 and 85 have six strings; every
    /// other row has five. menu_quest_draw takes a row's Length as the bound for the condition
    /// lines that start at index 5, so a five-string row shows no conditions.
    /// </summary>
    string[][] quest_setumei_tbl = {
        new string[] { "アレンは旅に出た。", "", "", "", "" }, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, new string[] { "村長", "村の周辺", "村の近くに魔物が現れた。", "退治してほしい。", "", "魔物を3体倒す" }, new string[] { "宿屋の主人", "村の周辺", "宿屋の薬草が切れた。", "薬草を探してほしい。", "", "薬草を1つ持ち帰る" }, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
        quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi, quest_setumei_nasi,
    };
    /// <summary>
    /// Twelve labels, one for each row of ofsTbl in menu_rireki_draw. The draw loop counts rows by
    /// this table's Length, so a label added here without a matching ofsTbl row would index past
    /// ofsTbl.
    /// </summary>
    string[] rireki_str_tbl = { "プレイ時間", "倒した敵の数", "スキル使用回数", "記録1085", "記録1003", "最大ダメージ", "最大被ダメージ", "最大コンボ数", "最大オーバーキル数", "使ったゴールド", "使ったポイント", "開けた宝箱の数" };
    /// <summary>
    /// Every blank entry in both description tables refers to this one static array. Writing into
    /// an element of any blank row would therefore change all of them.
    /// </summary>
    static string[] quest_setumei_nasi = { "", "", "", "", "" };	// the text of a quest number with no quest
    /// <summary>
    /// Handles input for the quest screen. Select or the on-screen button asks get_quest_no_end_num
    /// for a new entry index, and the scroll arrows step itemIdx backward or forward through
    /// have_item_list, skipping entries whose scr_flg is 0.
    /// </summary>
    private void menu_quest_ctrl(GameLib app)
    {
        int i;
        int key;
        int sel;
        sel = 0;
        // key is 0 for the story layout and 1 for the quest layout, matching the two layouts in
        // menu_quest_draw.
        key = app.show_quest;
        // Triggers are examined only while app.joyCnt has none of the bits in 1225L set.
        if((app.joyCnt & 1225L) == 0){
            // _KEY_DIR_0 is the touch area that menu_quest_draw registers over its 130x70 box at
            // (818,530); tapping it counts as a select.
            if((shared_data.joyTrg & _KEY_DIR_0) != 0){
                sel = 1;
            }else
            if((shared_data.joyTrg & _KEY_DIR_SC_UP) != 0){
                shared_data.joyTrg |= 128L;
            }else
            if((shared_data.joyTrg & _KEY_DIR_SC_DN) != 0){
                shared_data.joyTrg |= 64L;
            }
        }
        // sel lets the button tap share this path with the select key.
        if((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || sel != 0){
            // Story layout: acts unless the cursor is on the last list entry. Quest layout: acts
            // when genCnt is 2 or more, or when it is exactly 1 and the current entry's flag is
            // not 1. This is the same test menu_quest_draw uses to show the quest-layout button.
            if((key == 0 && app.itemIdx != (app.have_item_list_max-1))
            || (key == 1 && (app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400+app.have_item_list[app.itemIdx]] != 1)))){
                // get_quest_no_end_num returns the index to move to. The code treats a negative
                // result as nothing to move to and leaves the cursor and sound unchanged.
                i = get_quest_no_end_num(
                    app, 0, app.itemIdx, 1);
                if(i >= 0){
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.itemIdx = i;
                    // With i not negative, every branch leaves itemIdxSta equal to the new
                    // itemIdx. The idx < 1 case can only be 0 here.
                    if(app.have_item_list_max > 1){
                        if(app.itemIdx > app.itemIdxSta){
                            app.itemIdxSta = app.itemIdx;
                        }else
                        if(app.itemIdx < app.itemIdxSta){
                            if(app.itemIdx < 1){
                                app.itemIdxSta = 0;
                            }else{
                                app.itemIdxSta = app.itemIdx;
                            }
                        }
                    }
                }
            }
        }else
        if(app.have_item_list_max > 1){
            // Steps back with wraparound until it reaches an entry whose scr_flg is nonzero.
            // Example: with 3 entries, index 0 becomes -1 and then 2. At least one listed entry
            // must have a nonzero flag for this loop to end.
            if((shared_data.joyTrg & 128L) != 0){
                do{
                    app.itemIdx--;
                    if(app.itemIdx < 0){
                        app.itemIdx += app.have_item_list_max;
                    }
                }while(app.scr_flg[400+app.have_item_list[app.itemIdx]] == 0);
                snd_req_sub(app, KEY_DIR_3, 1);
            }else
            if((shared_data.joyTrg & 64L) != 0){
                // Same as the backward step, but moving forward and wrapping from
                // have_item_list_max-1 to 0.
                do{
                    app.itemIdx++;
                    if(app.itemIdx >= app.have_item_list_max){
                        app.itemIdx = 0;
                    }
                }while(app.scr_flg[400+app.have_item_list[app.itemIdx]] == 0);
                snd_req_sub(app, KEY_DIR_3, 1);
            }
        }
    }

    /// <summary>
    /// Draws the quest screen for the entry at itemIdx. It shows the title, an optional status
    /// label, and description lines laid out for story or quest mode, followed by a remaining-kill
    /// counter. It then draws the scroll arrows and action button and registers their touch areas
    /// for menu_quest_ctrl.
    /// </summary>
    private void menu_quest_draw(GameLib app)
    {
        int i;
        int vv;
        int ww;
        int qno;
        int idx;
        int sta;
        int key;
        int num;
        int col;
        // 0 gives five plain description lines; 1 gives the client, place, body, conditions and
        // status layout.
        key = app.show_quest;
        
        window_draw3(app, 160, 100, 640, 500, 8);
        if(app.have_item_list_max > 0){
            idx = app.itemIdx;
            // qno is the quest number. It indexes the name and description tables and the progress
            // flag scr_flg[400+qno].
            qno = app.have_item_list[idx];
            if(japan){
                num = quest_setumei_tbl[qno].Length;
            }else{
                num = e_quest_setumei_tbl[qno].Length;
            }
            setFont(0, KEY_DIR_24);
            __setColor(app, 0xffffff);
            setHutiColor(app, 0);
            // An entry whose flag is 0 gets only the window frame, with no title or text. The
            // arrows below are still drawn.
            if(app.scr_flg[400+qno] == 0){
                
            }else{
                if(japan){
                    drawString_sub(
                        app,
                        get_pname_chg(app, quest_name_tbl[qno]), 480, 140, 5);
                }else{
                    drawString_sub(
                        app,
                        get_pname_chg(app, e_quest_name_tbl[qno]), 480, 140, 5);
                }
                // The status label appears only in quest layout: flag 2 draws the red solved label
                // and flag 3 the blue re-acceptable label, both at y 540. The colour is set back
                // to white afterwards.
                if(key == 1){
                    if(app.scr_flg[400+qno] == 2){
                        __setColor(app, 0xff0000);
                        setHutiColor(app, 0xffffff);
                        if(japan){
                            drawString_sub(app, "解決済み", 480, 540, 5);
                        }else{
                            drawString_sub(app, "已解决     ", 480, 540, 5);
                        }
                        __setColor(app, 0xffffff);
                    }else
                    if(app.scr_flg[400+qno] == 3){
                        __setColor(app, 0x0000ff);
                        setHutiColor(app, 0xffffff);
                        if(japan){
                            drawString_sub(app, "再受付可能", 480, 540, 5);
                        }else{
                            drawString_sub(app, "可执行      ", 480, 540, 5);
                        }
                        __setColor(app, 0xffffff);
                    }
                }
                setFont(0, KEY_DIR_12);
                // Rows 0 to 4 go at y 206, 236, 266, 296 and 326. Every row has at least five
                // strings, so these reads stay in bounds.
                if(key == 0){
                    for(i = 0;i < 5;i++){
                        if(japan){
                            _drawString(
                                get_quest_setumei_chg(app, quest_setumei_tbl[qno][i])
                                , 264, 206+30*i);
                        }else{
                            _drawString(
                                get_quest_setumei_chg(app, e_quest_setumei_tbl[qno][i])
                                , 264, 206+30*i);
                        }
                    }
                }else{
                    // Client (row 0) and place (row 1) are drawn in 0x47ECFF. The second line's y
                    // is 206+18+12 = 236, the same 30-pixel step used elsewhere.
                    __setColor(app, 0x47ECFF);
                    if(japan){
                        _drawString("■依頼主："+quest_setumei_tbl[qno][0], 264, 206           );
                        _drawString("■場所　："+quest_setumei_tbl[qno][1], 264, 206+18 + 12);
                    }else{
                        _drawString("■委托人：   "+e_quest_setumei_tbl[qno][0], 264, 206           );
                        _drawString("■委托地点：    "+e_quest_setumei_tbl[qno][1], 264, 206+18 + 12);
                    }
                    // The conditions header sits at 206+30*6 = 386, after the three body lines at
                    // 296 to 356.
                    __setColor(app, 0xFFF726);
                    if(japan){
                        _drawString("■クリア条件", 264, 206+30*6);
                    }else{
                        _drawString("■任务情报：      ", 264, 206+30*6);
                    }
                    // Conditions start at string 5 and go at y 416, 446 and so on, up to five
                    // lines. With num 6, only i = 0 is drawn, because at i = 1 the test 6 <= 6
                    // breaks.
                    for(i = 0;i < 5;i++){
                        if(num <= 5+i){
                            break;
                        }
                        if(japan){
                            _drawString(
                                get_quest_setumei_chg(app, quest_setumei_tbl[qno][5+i])
                            , 264, 206+30*(7+i));
                        }else{
                            _drawString(
                                get_quest_setumei_chg(app, e_quest_setumei_tbl[qno][5+i])
                            , 264, 206+30*(7+i));
                        }
                    }
                    __setColor(app, 0xffffff);
                    for(i = 0;i < 3;i++){
                        if(japan){
                            _drawString(
                                get_quest_setumei_chg(app, quest_setumei_tbl[qno][2+i])
                            , 264, 206+30*(3+i));
                        }else{
                            _drawString(
                                get_quest_setumei_chg(app, e_quest_setumei_tbl[qno][2+i])
                            , 264, 206+30*(3+i));
                        }
                    }
                }
                // Each sub_quest_mon_cnt row holds a quest number, an scr_flg index that must be
                // positive, a total, and an scr_flg index whose value is subtracted from it. The
                // first matching row prints the difference at y 476. Example: total 3 with a
                // stored count of 1 prints 2.
                for(i = 0;i < sub_quest_mon_cnt.GetLength(0);i++){
                    if(qno == sub_quest_mon_cnt[i,0] && app.scr_flg[sub_quest_mon_cnt[i,1]] > 0){
                        col = sub_quest_mon_cnt[i,2];
                        sta = app.scr_flg[sub_quest_mon_cnt[i,3]];
                        if(japan){
                            _drawString(
                                "残り討伐数: "+(col-sta)
                            , 264, 476);
                        }else{
                            _drawString(
                                "待杀数量：         "+(col-sta)
                            , 264, 476);
                        }
                        break;
                    }
                }
            }
            
            // The arrows and button appear only when there is more than one entry. Both hit areas
            // take their size from pattern 189, and their x positions move outward by
            // disp_size_ofs.
            if(app.have_item_list_max > 1){
                ww = get_ptn_width(app, 189);
                vv = get_ptn_height(app, 189);
                draw_ptn(app, 189, 0-disp_size_ofs, 213);
                sys_key_req(KEY_DIR_SC_UP, 0-disp_size_ofs, 213, ww, vv, 1, 2);
                draw_ptn(app, 190, 874+disp_size_ofs, 213);
                sys_key_req(KEY_DIR_SC_DN, 874+disp_size_ofs, 213, ww, vv, 1, 2);
                
                setFont(0, KEY_DIR_24);
                __setColor(app, 0xffffff);
                setHutiColor(app, 0);
                // The story-layout button appears when the cursor is not on the last entry and
                // scr_flg[504] is below 2. Its touch area is the same _KEY_DIR_0 box that
                // menu_quest_ctrl reads.
                if(key == 0 && app.itemIdx != (app.have_item_list_max-1)){
                    if(app.scr_flg[504] < 2){
                        window_draw3(app, 818, 530, 130, 70, 8256);
                        if(japan){
                            drawString_sub(app, "進行中", 883, 547, 5);
                        }else{
                            drawString_sub(app, "执行中    ", 883, 547, 5);
                        }
                        sys_key_req(KEY_DIR_0, 818, 530, 130, 70, 1, 2);
                    }
                }else
                if(key == 1){
                    // Same condition as the quest-layout select test in menu_quest_ctrl.
                    if(app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400+qno] != 1)){
                        window_draw3(app, 818, 530, 130, 70, 8256);
                        if(japan){
                            drawString_sub(app, "未解決", 883, 547, 5);
                        }else{
                            // The non-Japanese label uses the 12 font and sits 5 pixels lower.
                            setFont(0, KEY_DIR_12);
                            drawString_sub(app, "未解决       ", 883, 547+5, 5);
                        }
                        sys_key_req(KEY_DIR_0, 818, 530, 130, 70, 1, 2);
                    }
                }
                setFont(0, KEY_DIR_12);
            }
        }else{
            // Reached when have_item_list_max is 0 or less: only the centred empty-list message is
            // drawn.
            __setColor(app, 0xffffff);
            if(japan){
                drawStringCenter("受注しているクエストがありません", 480, 326);
            }else{
                drawStringCenter("没有可以执行的任务。          ", 480, 326);
            }
        }
    }

    /// <summary>
    /// Closes the quest screen. It sets sftKeyChg to 3, clears sftKeyChg2 and
    /// sub_cock_draw_cancel_flg, and restores the title before kill_menu.
    /// </summary>
    private void menu_quest_ret(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.sub_cock_draw_cancel_flg = 0;
        if(japan){
            app.menu_title = "菜单  ";
        }else{
            app.menu_title = "菜单  ";
        }
        kill_menu();
    }

    /// <summary>
    /// Opens the statistics page. It sets sub_cock_draw_cancel_flg to 1, which menu_rireki_ret
    /// clears again.
    /// </summary>
    private void menu_rireki_init(GameLib app)
    {
        if(japan){
            app.menu_title = "游戏统计  ";
        }else{
            app.menu_title = "游戏统计  ";
        }
        app.sub_cock_draw_cancel_flg = 1;
        add_menu(
            new Delegate(menu_rireki_ctrl),
            new Delegate(menu_rireki_draw),
            new Delegate(menu_rireki_ret)
        );
    }

    /// <summary>
    /// The statistics page takes no input of its own.
    /// </summary>
    private void menu_rireki_ctrl(GameLib app)
    {
    }

    /// <summary>
    /// Draws one label and one number per statistics row, taking each value from scr_hensu by way
    /// of ofsTbl.
    /// </summary>
    private void menu_rireki_draw(GameLib app)
    {
        int num;
        int i;
        int v;
        // Row i pairs with label i. Column 0 is an scr_hensu index. Column 1 chooses how to read
        // it: 0 reads that element directly, 1 goes through sint_get.
        int[,] ofsTbl = new int[,]{
            {1097, 1},
            {1099, 1},
            {1101, 1},
            {1085, 1},
            {1003, 1},
            {1103, 1},
            {1010, 1},
            {1012, 0},
            {1009, 0},
            {1005, 1},
            {1007, 1},
            {1105, 0}
        };

        // ゲーム統計
        window_draw3(app, 60, 100, 840, 500, 8);
        // Both label tables have 12 entries, matching ofsTbl's 12 rows.
        if(japan){
            num = rireki_str_tbl.Length;
        }else{
            num = e_rireki_str_tbl.Length;
        }
        __setColor(app, 0xffffff);
        // Rows are 36 pixels apart starting at y 140, so the twelfth row lands at 140+36*11 = 536.
        // Labels go at x 170 and numbers at x 740.
        for(i = 0;i < num;i++){
            if(japan){
                _drawString(rireki_str_tbl[i], 170, 140+36*i);
            }else{
                _drawString(e_rireki_str_tbl[i], 170, 140+36*i);
            }
            // Example: row 7 (1012, 0) shows scr_hensu[1012] as stored, while row 0 (1097, 1)
            // passes index 1097 to sint_get.
            if(ofsTbl[i,1] == 0){
                v = app.scr_hensu[ofsTbl[i,0]];
            }else{
                v = sint_get(app, app.scr_hensu, ofsTbl[i,0]);
            }
            draw_kazu_img(app, v, 1, 740, 140+36*i, 0, 1);
        }
    }

    /// <summary>
    /// Clears the flag set by menu_rireki_init, restores the title, and closes the page.
    /// </summary>
    private void menu_rireki_ret(GameLib app)
    {
        app.sub_cock_draw_cancel_flg = 0;
        if(japan){
            app.menu_title = "SYSTEM";
        }else{
            app.menu_title = "系统选项  ";
        }
        kill_menu();
    }
    
    /// <summary>
    /// Copies selMnu into selSys and resets the list cursor. It then picks the first party slot
    /// whose character number is 0 or 4 and builds that character's skill list with arguments 4 and
    /// 3. If no slot matches, show_chr keeps its previous value.
    /// </summary>
    private void menu_senjyutu_init(GameLib app)
    {
        app.selSys = app.selMnu;
        app.sftKeyChg2 = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.sftKeyChg2 = 0;
        // scr_hensu[269+i] holds the character number in party slot i, as the other routines in
        // this file also read it.
        for(int i = 0;i < player_num_get(app);i++){
            if(app.scr_hensu[269+i] == 0
            || app.scr_hensu[269+i] == 4){
                app.show_chr = (sbyte)i;
                break;
            }
        }
        use_skill_list_set(app, 4, app.scr_hensu[269+app.show_chr], 3);
    }

    /*
    ** ス　　　　　　　　　　　　　　　　キ　　　　　　　　　　　　　　　ル
    */
    private void menu_skill_init(GameLib app)
    {
        // Works in two steps. A call with show_chr_sel at 0 only starts character selection and
        // sets show_chr_sel to 1. A later call opens the skill menu for show_chr if the check
        // below passes, or shows a dialog if it fails.
        if(app.show_chr_sel == 0){
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            shared_data.mnuFlg &= ~16;
            sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
        }else
        if(app.scr_hensu[394+app.scr_hensu[269+app.show_chr]] > 0
        && (app.scr_hensu[864+app.scr_hensu[269+app.show_chr]]&263168)==0){
            int chr;
            int num;
            // Reached when scr_hensu[394+chr] is positive and scr_hensu[864+chr] has none of the
            // bits in 263168.
            chr = app.scr_hensu[269+app.show_chr];
            app.selPos = 0;
            app.selGrp = 0;
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.selSubMnu = 0;
            app.sftKeyChg2 = 0;
            // Each character has three consecutive values at 872+chr*3, and each one that is not
            // -1 contributes one bit. Example: 2, -1, 5 gives (1<<2)|(1<<5) = 36, which is passed
            // to use_skill_list_set.
            num = (1<<app.scr_hensu[872+chr*3]);
            if(app.scr_hensu[873+chr*3] != (-1)){
                num |= (1<<(app.scr_hensu[873+chr*3]&31));
            }
            if(app.scr_hensu[874+chr*3] != (-1)){
                num |= (1<<(app.scr_hensu[874+chr*3]&31));
            }
            use_skill_list_set(app, num, chr, 0);
            // Loads an image into slot 34; menu_skill_ret frees it with image_delete.
            image_ptn_set_name_png(app, "set", 34, null, -1, 9, KEY_ALL_WORK_IDX);
            if(japan){
                app.menu_title = "ENERGI";
            }else{
                app.menu_title = " 能量技  ";
            }
            add_menu(
                new Delegate(menu_skill_ctrl),
                new Delegate(menu_skill_draw),
                new Delegate(menu_skill_ret)
            );
        }else{
            // Clears mnuFlg bit 16, as the first branch does, before raising the dialog.
            shared_data.mnuFlg &= ~16;
            shared_data.dialogFlg = 2;
            if(japan){
                dialog(app, "使用できる状態ではありません！");
            }else{
                dialog(app, "无法使用！      ");
            }
        }
    }

    /// <summary>
    /// Handles input for the skill menu. It covers row taps, character tab taps and page keys, then
    /// runs the select action, which prepares a map target selection or, in battle, sets the acting
    /// slot's skill and target phase.
    /// </summary>
    private void menu_skill_ctrl(GameLib app)
    {
        int num;
        int idx;
        int sel;
        int chr;
        sel = 0;
        if((app.joyCnt & 1225L) == 0){
            // get_sc_key_idx turns the tapped key into an offset on the visible page, and
            // itemIdxSta adds the page start. Example: start 7 plus offset 2 gives row 9. Tapping
            // the row already under the cursor selects it.
            if((shared_data.joyTrg & 8589930496L) != 0){
                idx = app.itemIdxSta+get_sc_key_idx(shared_data.joyTrg & 8589930496L);
                if(app.itemIdx != idx){
                    app.itemIdx = idx;
                    snd_req_sub(app, KEY_DIR_3, 1);
                }else{
                    sel = 1;
                }
            }else
            if((shared_data.joyTrg & 258048L) != 0){
                idx = app.show_chr;
                app.show_chr = (sbyte)get_sc_key_idx(shared_data.joyTrg & 258048L);
                shared_data.joy_wait = 2;
                if(app.scr_hensu[394+app.scr_hensu[269+app.show_chr]] > 0
                && (app.scr_hensu[864+app.scr_hensu[269+app.show_chr]]&263168)==0){
                    snd_req_sub(app, KEY_DIR_4, 1);
                    chr = app.scr_hensu[269+app.show_chr];
                    app.selPos = 0;
                    app.selGrp = 0;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.selSubMnu = 0;
                    num = (1<<app.scr_hensu[872+chr*3]);
                    if(app.scr_hensu[873+chr*3] != (-1)){
                        num |= (1<<(app.scr_hensu[873+chr*3]&31));
                    }
                    if(app.scr_hensu[874+chr*3] != (-1)){
                        num |= (1<<(app.scr_hensu[874+chr*3]&31));
                    }
                    use_skill_list_set(app, num, chr, 0);
                    // sel becomes nonzero, so unless a dialog is up, the select block below also
                    // runs this frame with itemIdx just reset to 0.
                    sel = 2;
                }else{
                    app.show_chr = (sbyte)idx;
                    shared_data.dialogFlg = 2;
                    if(japan){
                        dialog(app, "使用できる状態ではありません！");
                    }else{
                        dialog(app, "无法使用！      ");
                    }
                }
            }else
            if((shared_data.joyTrg & _KEY_DIR_SC_UP) != 0){
                snd_req_sub(app, KEY_DIR_3, 1);
                // Page up and page down move by 21 rows.
                menu_page_up(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 21);
            }else
            if((shared_data.joyTrg & _KEY_DIR_SC_DN) != 0){
                snd_req_sub(app, KEY_DIR_3, 1);
                menu_page_down(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 21);
            }
        }

        // While any dialog flag is set, neither selection nor cursor movement is handled.
        if(shared_data.dialogFlg == 0){
            if(((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || sel != 0)
            && app.have_item_list_max > 0){
                /* エネルギー */
                if(!app.battle_flg){
                    /* マップ画面から使用 */
                    if(skill_use_chk(app, app.scr_hensu[269+app.show_chr], app.have_item_list[app.itemIdx], app.scr_hensu[410+app.scr_hensu[269+app.show_chr]], 0) == 0){
                        // skill_use_chk returning 0 is treated as usable. Column 2 of the skill's
                        // data equal to 9 with column 3 equal to 0 takes mode 5 with party-member
                        // selection. Any other skill takes mode 6 with sel_ctrl_init.
                        snd_req_sub(app, KEY_DIR_4, 1);
                        shared_data.joy_wait = 2;
                        if(skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 9){
                            if(skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0){
                                app.item_use_mode = 5;  // 味方限定
                                sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                            }else{
                                app.item_use_mode = 6;
                                sel_ctrl_init(app, 1, app.selUse, 1);
                            }
                        }else{
                            app.item_use_mode = 6;
                            sel_ctrl_init(app, 1, app.selUse, 1);
                        }
                        // Stores the skill number and the user's character number for the target
                        // step that follows, and sets mnuFlg bit 8192.
                        app.use_item_num = app.have_item_list[app.itemIdx];
                        app.use_item_chr = app.scr_hensu[269+app.show_chr];
                        shared_data.mnuFlg |= 8192;
                        app.sftKeyChg2 = 0;
                        app.show_chr_sel = 0;
                        sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                        shared_data.not_flip_cnt = 1;
                    }
                }else
                if((skill_data_tbl[app.have_item_list[app.itemIdx]][8] != 20 && skill_data_tbl[app.have_item_list[app.itemIdx]][8] != 92)
                || (living_chr_get(app, (0)) != shared_data.btl_ply_max)){
                    app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                    app.selUse = 0;
                    app.btl_com_dat = 2;
                    // The user is the character in the party slot at the head of btl_act_que_tbl,
                    // and that slot's btl_chr_sp value is passed to the check.
                    chr = app.scr_hensu[269+shared_data.btl_act_que_tbl[0]];
                    app.skillIdxSta = app.have_item_list[app.itemIdx];   // 戦闘中のスキル
                    if(
                        skill_use_chk(
                            app, chr, app.skillIdxSta, app.btl_chr_sp[(int)shared_data.btl_act_que_tbl[0]], 1) == 0){
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Sets bit 4 in the acting slot's flags and records its skill.
                        app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] |= 4;
                        app.btl_chr_skill[(int)shared_data.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                        shared_data.not_flip_cnt = 1;
                        app.sftKeyChg2 = 0;
                        app.tag_set_flg = false;
                        // Skills of type 9 or 10 go to phase 6 with fast_tag_set(0). All others go
                        // to phase 7 with area_check cleared and fast_tag_set(1).
                        if(skill_data_tbl[app.skillIdxSta][2] == 9 || skill_data_tbl[app.skillIdxSta][2] == 10){
                            app.btl_pha = 6;
                            fast_tag_set(app, (0));
                        }else{
                            app.btl_pha = 7;
                            app.area_check = 0;
                            fast_tag_set(app, 1);
                        }
                    }else{
                        app.ret_btl_pha_idx--;
                        app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                    }
                }
            }else{
                /* マップ移動カーソル */
                item_csr_ctrl2(app, 3, app.have_item_list_max, 7);
            }
        }
    }

    /// <summary>
    /// Draws the skill panel unless mnuFlg bit 1048576 is set. It passes 0 to chr_skill_draw.
    /// </summary>
    private void menu_skill_draw(GameLib app)
    {
        int chr;

        if((shared_data.mnuFlg & 1048576) == 0){
            chr = 0;
            chr_skill_draw(app, chr);
        }
    }

    /// <summary>
    /// Returns to character selection. With show_chr_sel at 1, the next menu_skill_init call takes
    /// the branch that opens the menu again. The routine also frees the image loaded into slot 34.
    /// </summary>
    private void menu_skill_ret(GameLib app)
    {
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;
        sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
        image_delete(app, 34);
        if(japan){
            app.menu_title = "菜单  ";
        }else{
            app.menu_title = "菜单  ";
        }
        kill_menu();
    }

    private void menu_narabi_init(GameLib app)
    {
        app.sftKeyChg = 3;
        // selCurPos -1 means no slot has been picked yet. The first select picks a slot and the
        // second one swaps.
        app.selCurPos = (-1);
        app.selPos = 0;
        narabi_chk(app);
        sel_ctrl_sub_init(app, 2, 0, app.player_max, 1, 0);
        // selSubPos starts as the scr_hensu[538+chr] value of the character in the cursor slot.
        app.selSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
        // jinkei_sel is kept only when there are more than 4 party members, here and after each
        // swap.
        if(app.player_max > 4){
            app.jinkei_sel = (short)get_now_yell(app);
        }
        if(japan){
            app.menu_title = "战斗配置     ";
        }else{
            app.menu_title = "战斗配置     ";
        }
        add_menu(
            new Delegate(menu_narabi_ctrl),
            new Delegate(menu_narabi_draw),
            new Delegate(menu_narabi_ret)
        );
    }

    /// <summary>
    /// Handles input for party ordering. The first select stores the cursor slot in selCurPos. The
    /// second exchanges the two slots' characters and their scr_hensu[538+chr] values, or sets the
    /// picked character's value, and then clears selCurPos.
    /// </summary>
    private void menu_narabi_ctrl(GameLib app)
    {
        int i;
        int sel;
        int a;
        int b;
        sel = 0;
        
        // Touch keys come from mask 4190208L. While nothing is picked, indexes below 8 are halved
        // and those from 8 up lose 4. Examples: 5 becomes slot 2, and 9 becomes slot 5.
        if((app.joyCnt & 1225L) == 0 
        && (shared_data.joyTrg & 4190208L) != 0){
            if(app.selCurPos < 0){
                i = get_sc_key_idx(shared_data.joyTrg & 4190208L);
                if(i < 8){
                    i /= 2;
                }
                if(i >= 8){
                    i -= (4);
                }
                if(i == app.selPos){
                    sel = 1;
                }else{
                    app.selPos = (short)i;
                    app.selSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
                    if(touch_mode == 0){
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }else{
                        sel = 1;
                    }
                }
            }else{
                // While a slot is picked, the key index encodes slot*2+subposition. Indexes 8 and
                // 9 become (i+1)&14, which is 8 and 10, meaning slots 4 and 5 at subposition 0,
                // and b drops the subposition to match.
                i = get_sc_key_idx(shared_data.joyTrg & 4190208L);
                b = app.selPos*2+app.selSubPos;
                if(i >= 8){
                    i = ((i+1)&(0x0f-1));
                    b = app.selPos*2;
                }
                if(i == b){
                    sel = 1;
                }else{
                    app.selPos = (short)(i/2);
                    app.selSubPos = (short)(i&1);
                    if(touch_mode == 0){
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }else{
                        sel = 1;
                    }
                }
            }
        }

        // Example of a swap: A in slot 0 with value 0 is picked, and the cursor is on B in slot 2
        // with selSubPos 1, which equals B's value. A gets 1, B gets 0, and then slots 0 and 2
        // exchange characters.
        if((shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || sel != 0){
            snd_req_sub(app, KEY_DIR_4, 1);
            if(app.selCurPos < 0){
                app.selCurPos = app.selPos;
                app.selCurSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]];
            }else{
                // Values are swapped when the target's value already equals selSubPos or the
                // target slot is 4 or higher. Otherwise only the picked character takes selSubPos.
                if(app.scr_hensu[538+app.scr_hensu[269+app.selPos]] == app.selSubPos
                || app.selPos >= 4){
                    i = app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]];
                    app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]] = 
                    app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
                    app.scr_hensu[538+app.scr_hensu[269+app.selPos]] = (short)i;
                }else{
                    app.scr_hensu[538+app.scr_hensu[269+app.selCurPos]]
                     = app.selSubPos;
                }
                // The character numbers in the two slots are exchanged in every case.
                i = app.scr_hensu[269+app.selCurPos];
                app.scr_hensu[269+app.selCurPos] = app.scr_hensu[269+app.selPos];
                app.scr_hensu[269+app.selPos] = (short)i;
                app.selCurPos = (-1);
                if(app.player_max > 4){
                    app.jinkei_sel = (short)get_now_yell(app);
                }
            }
        }else
        if((app.joyCnt & 1L) != 0){
            b = app.selPos;
            if(app.selPos < 4){
                app.selPos--;
                a = 4;
                if(a > app.player_max){
                    a = app.player_max;
                }
                if(app.selPos < 0){
                    app.selPos = 0;
                }
                
            }else{
                app.selPos = 4;
            }
            // While nothing is picked, selSubPos follows the stored value of the character under
            // the cursor. During a pick, the cursor keeps its own subposition.
            if(app.selCurPos < 0){
                app.selSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
            }
            if(b != (app.selPos)){
                snd_req_sub(app, KEY_DIR_3, 1);
            }
        }else
        if((app.joyCnt & 8L) != 0){
            // joyCnt bit 8L moves forward within slots 0 to 3, stopping at min(4, player_max)-1.
            // From slot 4 or above it jumps to player_max-1.
            b = app.selPos;
            if(app.selPos < 4){
                app.selPos++;
                a = 4;
                if(a > app.player_max){
                    a = app.player_max;
                }
                if(app.selPos >= a){
                    app.selPos = (short)(a-1);
                }
            }else{
                app.selPos = (short)(app.player_max-1);
            }
            if(app.selCurPos < 0){
                app.selSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
            }
            if(b != (app.selPos)){
                snd_req_sub(app, KEY_DIR_3, 1);
            }
        }else
        if((app.joyCnt & 192L) != 0){
            // With nothing picked and more than 4 members, bit 64L sends slots 0 and 1 to 4, and
            // slots 2 and 3 to 4 or 5 (5 only with 6 or more members). The other bit sends slots 4
            // and 5 back by 3, to 1 and 2.
            if(app.selCurPos < 0 && app.player_max > 4){
                b = app.selPos;
                if((app.joyCnt & 64L) != 0){
                    if(app.selPos < 2){
                        app.selPos = 4;
                    }else
                    if(app.selPos < 4){
                        if(app.player_max < 6){
                            app.selPos = 4;
                        }else{
                            app.selPos = 5;
                        }
                    }
                }else{
                    if(app.selPos >= 4){
                        app.selPos -= 3;
                        app.selSubPos = app.scr_hensu[538+app.scr_hensu[269+app.selPos]];
                    }
                }
                if(b != (app.selPos)){
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
            }else
            if(app.selCurPos >= 0){
                // a and b keep the old cursor so that a sound plays only on an actual change.
                b = app.selPos;
                a = app.selSubPos;
                // In slots 0 to 3, 64L raises selSubPos. Past 1 it moves to slot 4 or 5 when there
                // are more than 4 members, otherwise it stays at 1. 128L lowers it, stopping at 0.
                if(app.selPos < 4){
                    if((app.joyCnt & 64L) != 0){
                        app.selSubPos++;
                        if(app.selSubPos >= 2){
                            app.selSubPos = 1;
                            if(app.player_max > 4){
                                if(app.selPos < 2){
                                    app.selPos = 4;
                                }else
                                if(app.player_max < 6){
                                    app.selPos = 4;
                                }else{
                                    app.selPos = 5;
                                }
                            }
                        }
                    }else
                    if((app.joyCnt & 128L) != 0){
                        app.selSubPos--;
                        if(app.selSubPos < 0){
                            app.selSubPos = 0;
                        }
                    }
                }else{
                    // From slot 4 or above, 128L returns to the slot 3 lower, at subposition 1.
                    if((app.joyCnt & 128L) != 0){
                        app.selPos -= 3;
                        app.selSubPos = 1;
                    }
                }
                // Plays the KEY_DIR_3 sound only if the slot or subposition changed.
                if(b != (app.selPos) || a != (app.selSubPos)){
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
            }
        }
    }
}
