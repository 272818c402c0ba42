/*
 * Holds the help screen's text and headings in two languages and a per-item data table, plus the
 * draw and close steps for a screen that positions a key sprite, the help screen's steps, and the
 * entry and input steps of the item lists. The help screen keeps its phase in sys_menu_pha: phase
 * 0 is a two-column grid of eight topics, and opening one moves to phase 1, which loads image slot
 * 40 and shows the page scrolled by help_idx_sta, 24 units per line. menu_help_ctrl changes that
 * position and menu_help_draw reads it each frame, both choosing help or e_help by
 * gameSystem.japan. Reached from the in-game menu, the help screen is pushed with add_menu;
 * reached from the title, it is not pushed and leaves through title_menu_end_flg. The ordinary and
 * key-item lists share one ctrl, draw and ret, and the key-item list sets selGrp to 3, which keeps
 * menu_item_ctrl from using an item while selGrp stays 3.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Read when gameSystem.japan is false; help_sub_idx picks the page, and the page's line count
	/// sets its scroll limit of (lines − 14) × 24.
	/// </summary>
	static string[][] e_help = {	// one page a topic; 14 lines fill the window (fewer would scroll to a negative start), page 0 is long enough to turn
		new string[] {
			"点击按钮进行选择和确定。",
			"",
			"【移动】",
			"点击地图上的地点，",
			"角色就会走到那里。",
			"打开方向键后也可用方向键移动。",
			"",
			"【返回】",
			"点击左上角的“返回”键，",
			"或从画面上方向下滑动，",
			"即可关闭当前画面。",
			"",
			"【缩放】",
			"双指捏合可以缩放地图。",
			"",
			"在“游戏选项”中可以更改",
			"方向键、滑动和缩放的设置。",
		},
		new string[] {
			"点击地图上的地点即可移动。",
			"走到出口可以前往其他地方。",
			"点击菜单按钮打开菜单。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"走到人物或物品旁边，",
			"点击它就能对话或调查。",
			"点击画面让对话继续。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"在野外行走时会遇到敌人。",
			"选择攻击、技能或道具来战斗。",
			"打倒所有敌人即获得胜利，",
			"并得到经验值和金币。",
			"也可以切换为自动战斗。",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"在菜单中可以使用道具和技能，",
			"查看状态、更换装备、",
			"调整队伍的排列。",
			"“系统选项”中可以保存和更改设置。",
			"", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"在菜单的“系统选项”中选择“保存”，",
			"再选择一个位置即可保存进度。",
			"在标题画面选择“载入游戏”，",
			"就能从保存处继续冒险。",
			"", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"和店员对话即可买卖物品。",
			"选择物品和数量后确定。",
			"不需要的物品可以卖掉换取金币。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"可以调节音乐、音效和语音的音量，",
			"设置方向键的显示与位置、震动等。",
			"难度可以在游戏中的选项里更改。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
	};
	/// <summary>
	/// Headings for the e_help pages, drawn on the topic grid and above an open page; help_sub_idx
	/// indexes both, so order and count must match.
	/// </summary>
	static string[] e_help_head = { "基本操作", "地图", "对话与调查", "战斗", "菜单", "存档", "商店", "游戏选项" };
	/// <summary>
	/// Read when gameSystem.japan is true; page 0 here has 18 lines, so it scrolls to at most (18 −
	/// 14) × 24 = 96.
	/// </summary>
	static string[][] help = {	// the Japanese twin of e_help
		new string[] {
			"ボタンをタッチして選択・決定します。",
			"",
			"【移動】",
			"マップの行きたい場所をタッチすると",
			"そこまで歩いていきます。",
			"方向キーを表示すると",
			"キーでも移動できます。",
			"",
			"【戻る】",
			"左上の「戻る」キーか、",
			"画面の上から下へのフリックで",
			"画面を閉じます。",
			"",
			"【ズーム】",
			"ピンチでマップを拡大・縮小します。",
			"",
			"方向キー・フリック・ズームの設定は",
			"「オプション」で変えられます。",
		},
		new string[] {
			"タッチした場所へ移動します。",
			"出口へ進むと別の場所へ行けます。",
			"メニューボタンでメニューを開きます。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"人や物のそばでタッチすると",
			"話したり調べたりできます。",
			"画面をタッチすると会話が進みます。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"フィールドを歩くと敵が現れます。",
			"攻撃・スキル・アイテムで戦います。",
			"敵を全て倒すと勝利です。",
			"経験値とお金が手に入ります。",
			"オートバトルにもできます。",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"メニューではアイテムやスキルを使い、",
			"ステータスの確認、装備の変更、",
			"並び替えができます。",
			"「システム」でセーブや設定をします。",
			"", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"「システム」のセーブを選び、",
			"場所を選ぶと冒険を記録します。",
			"タイトルの「ロード」で",
			"記録したところから再開できます。",
			"", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"店員に話しかけると売買できます。",
			"品物と数を選んで決定します。",
			"いらない物は売ってお金にできます。",
			"", "", "", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"BGM・SE・ボイスの音量、",
			"方向キーの表示と位置、",
			"振動などを設定します。",
			"難易度はゲーム中のオプションで",
			"変えられます。",
			"", "", "", "", "", "", "", "", "",
		},
	};
	/// <summary>
	/// Passed as the pattern table for image slot 40 when a help page opens; the topic chooses the
	/// other arguments.
	/// </summary>
	short[] help03_ptn = {	// 60 patterns of u, v, w, h (the blank placeholder art)
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	/// <summary>
	/// Japanese headings, in the same order and count as e_help_head.
	/// </summary>
	static string[] help_head = { "基本操作", "フィールド", "会話・調べる", "バトル", "メニュー", "セーブ", "ショップ", "オプション" };
	/// <summary>
	/// menu_help_draw skips drawing when entry [0] is negative; [1] is an absolute x and [2] a y
	/// added to the row's position.
	/// </summary>
	int[][] help_ptn_tbl = { };	// {ptn, x, y} for a "#nnn" tag; no page uses one
	// By item id: [0] kind bits (16 usable in the field; 1 weapon, 2 armour), [1] equipment class, [2] effect kind (1 heal HP, 41 warp), [3] the characters who may equip it (bit per character).
	static int[][] item_dat_tbl = {
		new int[] { 16, 0, 1, 0 }, new int[] { 16, 0, 41, 0 }, new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[] { 1, 0, 0, 255 }, new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[] { 2, 0, 0, 255 }, new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4], new int[4], new int[4], new int[4], new int[4],
		new int[4], new int[4],
	};
	/// <summary>
	/// Draws a shaded panel, a sprite offset by app.selEqu (x) and app.genCnt (y), a hint line and
	/// two buttons; menu_setting_ret applies those same offsets and then clears them.
	/// </summary>
	private void menu_setting_draw(gameSystem.GameLib app)
	{
		string[] array = new string[]
		{
			"O K",
			"RESET"
		};
		string[] array2 = new string[]
		{
			"确认     ",
			"重置   "
		};
		this.fillRectRGB(0 - this.disp_size_ofs, 128, 470, 512, -1291911168, 0, 1);
		int a = 14 + app.selEqu - this.disp_size_ofs;
		int num = 370 + app.genCnt;
		int num2 = 100;
		// When sys_save[28] is 2 the sprite scale goes from 100 to 100 * 120 / 100 = 120.
		if (this.shared_data.sys_save[28] == 2)
		{
			num2 = num2 * 120 / 100;
		}
		this.SprReq(this.shared_data.sys_tex_font[2], a, num, -1, -1, -1, -1, 0, 0, num2, num2, 0, -1, 0);
		// Key area 51 covers the same rectangle as the panel fill above.
		this.sys_key_req(51, 0 - this.disp_size_ofs, 128, 470, 512, 1, 2);
		__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			this._drawString("赤色のエリア内であれば", 493, 138);
			this._drawString("キーの位置を自由に配置できます。", 493, 162);
		}
		else
		{
			this._drawString("可以在红色区域随意放置按钮。                                  ", 493, 138);
		}
		// Two buttons stacked 80 apart at y 464 and 544, each 340 by 64; x 583 + 170 is the middle
		// of the box.
		for (int i = 0; i < 2; i++)
		{
			int num3 = 583;
			int num4 = 464 + i * 80;
			int num5 = 32;
			int num6 = 1;
			__setColor(app, 16777215);
			// The selected button is highlighted only while sys_save[31] is nonzero: frame style
			// 8256, another colour, an outline colour and bit 4 in the label flags.
			if (i == app.selAsk && this.shared_data.sys_save[31] != 0)
			{
				num5 = 8256;
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				num6 |= 4;
			}
			this.draw_win_cur_area(app, num3, num4, 340, 64, num5, 12 + i);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, array[i], num3 + 170, num4 + 14, num6);
			}
			else
			{
				this.drawString_sub(app, array2[i], num3 + 170, num4 + 14, num6);
			}
		}
	}
	/// <summary>
	/// Commits the offsets with key_pos_chg and key_pos_save only when genFlg is set; otherwise
	/// nothing is stored.
	/// </summary>
	private void menu_setting_ret(gameSystem.GameLib app)
	{
		if (app.genFlg != 0)
		{
			this.key_pos_chg(app.selEqu, app.genCnt);
			this.key_pos_save(app, app.selEqu, app.genCnt);
		}
		// genCnt and selEqu are shared (the help screen uses genCnt as scroll acceleration), so
		// they are zeroed before the menu is removed.
		app.genFlg = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		kill_menu();
	}
	/// <summary>
	/// Opens the help screen on the topic grid with topic 0 selected and the scroll at the top.
	/// </summary>
	private void menu_help_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.help_idx = (app.help_sub_idx = 0);
		app.help_idx_sta = 0;
		app.selGrp = 3;
		GSYS.res_unload_req_flg = 1;
		// From the in-game menu, the screen is pushed so its ret delegate and kill_menu close it;
		// menu_help_ret clears sub_cock_draw_cancel_flg again.
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(this.menu_help_ctrl), new gameSystem.Delegate(this.menu_help_draw), new gameSystem.Delegate(this.menu_help_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			// From the title there is no add_menu: menu_act_time starts at -5 and menu_help_ctrl
			// takes no input until it reads 0.
			app.sftKeyChg2 = 31;
			this.shared_data.gamPha = 18;
			app.menu_act_time = -5;
			app.sftKeyChg = 0;
		}
		// Cursor over the 8 topics, starting on help_sub_idx; menu_help_draw lays them out two to
		// a row.
		sel_ctrl_sub_init(app, 2, (int)app.help_sub_idx, 8, 2, 1);
		app.sys_menu_pha = 0;
		// -1 means no drag is in progress, so the first dragging frame records an anchor.
		app.help_idx_ana_y = -1;
		app.genCnt = 0;
		if (gameSystem.japan)
		{
			app.menu_title = "帮助  ";
			return;
		}
		app.menu_title = "帮助  ";
	}
	/// <summary>
	/// Per-frame input. Phase 0 moves the topic cursor and opens a topic; phase 1 scrolls the page
	/// while keeping help_idx_sta within 0..(lines − 14) × 24. The last block handles leaving when
	/// the screen came from the title.
	/// </summary>
	private void menu_help_ctrl(gameSystem.GameLib app)
	{
		// num marks a touch that only moved the cursor, which blocks confirming this frame; num2
		// is a confirm request in phase 0 and a scroll command 1 to 4 in phase 1.
		int num = 0;
		int num2 = 0;
		// Input waits while menu_act_time is nonzero or a title exit is pending; selGrp must be
		// nonzero unless the screen came from the title.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			if (app.sys_menu_pha == 0)
			{
				if ((app.joyCnt & 1225L) == 0L && (this.shared_data.joyTrg & 4190208L) != 0L)
				{
					int sc_key_idx = get_sc_key_idx(this.shared_data.joyTrg & 4190208L);
					// Touching the selected topic opens it; touching another only moves the cursor
					// when touch_mode is 0, and opens it at once in any other touch mode.
					if ((int)app.help_sub_idx == sc_key_idx)
					{
						num2 = 1;
					}
					else
					{
						if (this.touch_mode == 0)
						{
							snd_req_sub(app, 15, 1);
							num = 1;
						}
						else
						{
							num2 = 1;
						}
						app.help_sub_idx = (sbyte)sc_key_idx;
						sel_ctrl_sub_init(app, 2, (int)app.help_sub_idx, 8, 2, 1);
					}
				}
				if (num == 0)
				{
					// Opening: sound 16, phase 1, scroll reset, and slot 40 loaded; topics 0, 1–3,
					// 4–5 and 6–7 each pass their own arguments.
					if ((this.shared_data.joyTrg & 1024L) != 0L || num2 != 0)
					{
						snd_req_sub(app, 16, 1);
						app.sys_menu_pha = 1;
						app.help_idx = 0;
						app.help_idx_sta = 0;
						if (app.help_sub_idx == 0)
						{
							image_ptn_set_name(app, "set", 40, this.help03_ptn, 990, 4, 120);
						}
						else if (app.help_sub_idx >= 1 && app.help_sub_idx <= 3)
						{
							image_ptn_setE(app, "set", 40, this.help03_ptn, 1050, 12, 120);
						}
						else if (app.help_sub_idx >= 4 && app.help_sub_idx <= 5)
						{
							image_ptn_setE(app, "set", 40, this.help03_ptn, 1110, 13, 120);
						}
						else
						{
							image_ptn_set_name(app, "set", 40, this.help03_ptn, 1170, 14, 120);
						}
					}
					else
					{
						app.help_sub_idx = (sbyte)sel_ctrl(app);
					}
				}
			}
			else
			{
				// num3 is the open page's line count in the active language; every scroll limit
				// below derives from it.
				int num3;
				if (gameSystem.japan)
				{
					num3 = gameSystem.help[(int)app.help_sub_idx].Length;
				}
				else
				{
					num3 = gameSystem.e_help[(int)app.help_sub_idx].Length;
				}
				// Read only while none of the 1225 bits are held: triggers 65536 and 131072 page
				// up and down (1, 2); held bits 2^44 and 2^45 scroll smoothly (3, 4).
				if ((app.joyCnt & 1225L) == 0L)
				{
					if ((this.shared_data.joyTrg & 65536L) != 0L)
					{
						num2 = 1;
					}
					else if ((this.shared_data.joyTrg & 131072L) != 0L)
					{
						num2 = 2;
					}
					else if ((app.joyCnt & 17592186044416L) != 0L)
					{
						num2 = 3;
					}
					else if ((app.joyCnt & 35184372088832L) != 0L)
					{
						num2 = 4;
					}
				}
				// Drag while joy bit 2^51 is set: the first frame stores the analog y and the
				// start, later frames add the distance moved upward. Start 48, anchor 300, now 280
				// gives 48 + 20 = 68.
				if ((this.shared_data.joy & 2251799813685248L) != 0L)
				{
					if (app.help_idx_ana_y == -1)
					{
						app.help_idx_ana_y = (short)this.shared_data.analog_gage_y_w[1];
						app.help_idx_sta_bk = app.help_idx_sta;
					}
					else
					{
						app.help_idx_sta = (short)((int)app.help_idx_sta_bk + ((int)app.help_idx_ana_y - this.shared_data.analog_gage_y_w[1]));
						// At either end the anchor and stored start are reset to the clamped
						// value, so reversing responds at once instead of first undoing the
						// overshoot.
						if (app.help_idx_sta < 0)
						{
							app.help_idx_sta = 0;
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_y = (short)this.shared_data.analog_gage_y_w[1];
						}
						else if ((int)app.help_idx_sta > (num3 - 14) * 24)
						{
							app.help_idx_sta = (short)((num3 - 14) * 24);
							app.help_idx_sta_bk = app.help_idx_sta;
							app.help_idx_ana_y = (short)this.shared_data.analog_gage_y_w[1];
						}
					}
				}
				else
				{
					app.help_idx_ana_y = -1;
					// Scroll bar (joy bit 2^52): the position out of 317 is scaled to 0..65535,
					// then to the scroll range. Position 158 on an 18-line page gives 158 * 65535
					// / 317 = 32664, then 96 * 32664 / 65535 = 47.
					if ((this.shared_data.joy & 4503599627370496L) != 0L)
					{
						int item_bar_analog_cur_pos = this.get_analog_item_bar_cur_pos(app, 216, 317, 0, 2);
						int num4 = item_bar_analog_cur_pos * 65535 / 317;
						app.help_idx_sta = (short)((num3 - 14) * 24 * num4 / 65535);
					}
					else if ((app.joyCnt & 1L) != 0L || num2 == 3)
					{
						// Held scrolling speeds up: genCnt grows by 2 a frame up to 28, so steps
						// of 6 * genCnt run 12, 24, 36 … up to 168.
						app.genCnt += 2;
						if (app.genCnt > 28)
						{
							app.genCnt = 28;
						}
						// Holding up at the top wraps to the bottom, clamped to 0 for pages under
						// 14 lines.
						if ((int)app.help_idx_sta > 0)
						{
							app.help_idx_sta -= (short)(6 * app.genCnt);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
						else
						{
							app.help_idx_sta = (short)((num3 - 14) * 24);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
					}
					else if ((app.joyCnt & 8L) != 0L || num2 == 4)
					{
						app.genCnt += 2;
						if (app.genCnt > 28)
						{
							app.genCnt = 28;
						}
						// 336 is 14 lines of 24, the visible window; start + 336 equal to lines ×
						// 24 means the bottom, which wraps to the top.
						if ((int)app.help_idx_sta + 336 == num3 * 24)
						{
							app.help_idx_sta = 0;
						}
						else
						{
							app.help_idx_sta += (short)(6 * app.genCnt);
							// Stops with the last line at the window's bottom: an 18-line page
							// stops at 18 × 24 − 336 = 96.
							if ((int)app.help_idx_sta + 336 > num3 * 24)
							{
								app.help_idx_sta = (short)(num3 * 24 - 336);
							}
						}
					}
					else if ((app.joyCnt & 128L) != 0L || num2 == 1)
					{
						// Page steps are 168, half the 14-line window, with the same wrap at each
						// end as held scrolling.
						if ((int)app.help_idx_sta > 0)
						{
							app.help_idx_sta -= 168;
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
						else
						{
							app.help_idx_sta = (short)((num3 - 14) * 24);
							if (app.help_idx_sta < 0)
							{
								app.help_idx_sta = 0;
							}
						}
					}
					else if ((app.joyCnt & 64L) != 0L || num2 == 2)
					{
						if ((int)app.help_idx_sta + 336 == num3 * 24)
						{
							app.help_idx_sta = 0;
						}
						else
						{
							app.help_idx_sta += 168;
							if ((int)app.help_idx_sta + 336 > num3 * 24)
							{
								app.help_idx_sta = (short)(num3 * 24 - 336);
							}
						}
					}
					// Releasing both joy bits 1 and 8 resets genCnt, so the next hold starts slow.
					if ((this.shared_data.joy & 9L) == 0L)
					{
						app.genCnt = 0;
					}
				}
			}
		}
		// Checked every frame while title_jump is set, even when the input block above was
		// skipped.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			// A pending exit is applied once menu_act_time is back at 0: saved phase and music
			// return, the title cursor is rebuilt on selSys with 5 entries, and the help flags are
			// cleared.
			if (app.title_menu_end_flg != 0)
			{
				this.shared_data.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				this.shared_data.not_flip_cnt = 1;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				app.title_jump = 0;
				app.sys_menu_pha = 0;
				app.title_menu_end_flg = 0;
				GSYS.res_unload_req_flg = 1;
				return;
			}
			// Back key (trigger 256), or a flick_chk result of 3 when sys_save[29] is 0.
			if ((this.shared_data.joyTrg & 256L) != 0L || (this.shared_data.sys_save[29] == 0 && flick_chk(50, -screen_ofx, 0, screen_width, 180, -screen_ofx, 0, screen_width, 100) == 3))
			{
				snd_req_sub(app, 15, 1);
				// From the grid, or on a flick from a page, the whole screen exits after
				// menu_act_time is set to 5; the back key on a page only frees slot 40 and returns
				// to the grid.
				if (app.sys_menu_pha == 0 || (this.shared_data.joyTrg & 256L) == 0L)
				{
					app.menu_act_time = 5;
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
					return;
				}
				image_delete(app, 40);
				app.sys_menu_pha = 0;
			}
		}
	}
	/// <summary>
	/// Draws the topic grid in phase 0; in phase 1, the page scrolled by help_idx_sta with masks,
	/// fades, a scroll bar and the heading.
	/// </summary>
	private void menu_help_draw(gameSystem.GameLib app)
	{
		int xx = 467;
		int num = 0;
		int num2 = 164;
		int num3;
		// Colours picked by an '@d' tag, so d must be 0 to 3.
		int[] array = new int[]
		{
			16766976,
			16762980,
			6154921,
			4975871
		};
		if (gameSystem.japan)
		{
			num3 = gameSystem.help[(int)app.help_sub_idx].Length;
		}
		else
		{
			num3 = gameSystem.e_help[(int)app.help_sub_idx].Length;
		}
		snd_on_off_chk(app);
		if (app.sys_menu_pha == 0)
		{
			// Cell i sits at x = 10 + (i % 2) * 480, y = 115 + (i / 2) * 130, so topic 5 is at
			// (490, 375); xx + 230 is the middle of the 460-wide box.
			for (int i = 0; i < 8; i++)
			{
				xx = 10 + i % 2 * 480;
				num2 = 115 + i / 2 * 130;
				int num4 = 32;
				int num5 = 1;
				__setColor(app, 16777215);
				if (i == (int)app.help_sub_idx && this.shared_data.sys_save[31] != 0)
				{
					num4 = 8256;
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					num5 |= 4;
				}
				this.draw_win_cur_area(app, xx, num2, 460, 84, num4, 12 + i);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, gameSystem.help_head[i], xx + 230, num2 + 26 + 2, num5);
				}
				else
				{
					this.drawString_sub(app, gameSystem.e_help_head[i], xx + 230, num2 + 26 + 2, num5);
				}
			}
			return;
		}
		this.fillRectRGB(4, 134, 952, 482, -1308622848, 0, 1);
		int num6 = (int)app.help_idx_sta / 24;
		int num7 = (int)app.help_idx_sta % 24;
		this.sys_key_req(51, 4, 120, 863, 516, 1, 2);
		// A nonzero offset shows part of a 15th row. While help_idx_sta stays within its range, a
		// nonzero offset means the start is below the maximum, so that row still indexes an
		// existing line.
		int num8 = 14;
		if (num7 != 0)
		{
			num8++;
		}
		int num9 = xx;
		for (int i = 0; i < num8; i++)
		{
			if (i >= num3)
			{
				break;
			}
			// num10 is the read position as leading tags are consumed; xx restarts at 467 for
			// every row.
			int num10 = 0;
			xx = num9;
			int num11;
			if (gameSystem.japan)
			{
				num11 = gameSystem.help[(int)app.help_sub_idx][i + num + num6].Length;
			}
			else
			{
				num11 = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Length;
			}
			if (num11 > 0)
			{
				char c;
				if (gameSystem.japan)
				{
					c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				else
				{
					c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				__setColor(app, 16777215);
				// Each '#nnn' tag reads three digits as a help_ptn_tbl index, draws that pattern
				// and skips 4 characters; tags may repeat, but the line must go on after one,
				// since the next character is read.
				while (c == '#')
				{
					int num12;
					if (gameSystem.japan)
					{
						num12 = int.Parse(gameSystem.help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, 3));
					}
					else
					{
						num12 = int.Parse(gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, 3));
					}
					if (this.help_ptn_tbl[num12][0] >= 0)
					{
						this.draw_ptn(app, this.help_ptn_tbl[num12][0], this.help_ptn_tbl[num12][1], num2 + this.help_ptn_tbl[num12][2] - num7);
					}
					num10 += 4;
					if (gameSystem.japan)
					{
						c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10];
					}
					else
					{
						c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10];
					}
				}
				// The checks below run in order, each at most once: '$n$' shifts x by n, '@d' sets
				// a colour, '*' centres the rest.
				if (gameSystem.japan)
				{
					c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				else
				{
					c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				if (c == '$')
				{
					// Scans to the closing '$' or the line's end and parses the digits between;
					// "$40$text" adds 40 to xx and draws "text".
					int num13 = 1;
					if (gameSystem.japan)
					{
						c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10 + num13];
					}
					else
					{
						c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10 + num13];
					}
					while (c != '$')
					{
						num13++;
						if (num10 + num13 >= num11)
						{
							break;
						}
						if (gameSystem.japan)
						{
							c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10 + num13];
						}
						else
						{
							c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10 + num13];
						}
					}
					int num14;
					if (gameSystem.japan)
					{
						num14 = int.Parse(gameSystem.help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, num13 - 1));
					}
					else
					{
						num14 = int.Parse(gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, num13 - 1));
					}
					xx += num14;
					num10 += num13 + 1;
				}
				if (gameSystem.japan)
				{
					c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				else
				{
					c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				if (c == '@')
				{
					int num15;
					if (gameSystem.japan)
					{
						num15 = int.Parse(gameSystem.help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, 1));
					}
					else
					{
						num15 = int.Parse(gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1, 1));
					}
					__setColor(app, array[num15]);
					num10 += 2;
				}
				if (gameSystem.japan)
				{
					c = gameSystem.help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				else
				{
					c = gameSystem.e_help[(int)app.help_sub_idx][i + num + num6][num10];
				}
				// '*' centres the rest at x 450, ignoring any '$' shift.
				if (c == '*')
				{
					if (gameSystem.japan)
					{
						this.drawStringCenter(gameSystem.help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1), 450, num2 - num7);
					}
					else
					{
						this.drawStringCenter(gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Substring(num10 + 1), 450, num2 - num7);
					}
				}
				else if (gameSystem.japan)
				{
					this._drawString(gameSystem.help[(int)app.help_sub_idx][i + num + num6].Substring(num10), xx, num2 - num7);
				}
				else
				{
					this._drawString(gameSystem.e_help[(int)app.help_sub_idx][i + num + num6].Substring(num10), xx, num2 - num7);
				}
			}
			// Rows are 30 apart, while the offset within a line runs 0 to 23.
			num2 += 30;
		}
		// Colour-0 bars cover the 30 rows above and below the text area, with 24-high gradient
		// strips at their inner edges over rows scrolled past the window.
		__setColor(app, 0);
		this._fillRect(4, 134, 952, 30);
		this._fillRect(4, 593, 952, 30);
		this.fillRectGradationRGB(4, 164, 952, 24, 0, 0, 100, 0, 0);
		this.fillRectGradationRGB(4, 569, 952, 24, 0, 0, 0, 100, 0);
		// Given the content height lines × 24, the visible 336 and the start, the same limits
		// menu_help_ctrl keeps.
		this.draw_item_bar_analog(app, 914, 184, 382, num3 * 24, 336, (int)app.help_idx_sta);
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, gameSystem.help_head[(int)app.help_sub_idx], 480, 92, 5);
			return;
		}
		this.drawString_sub(app, gameSystem.e_help_head[(int)app.help_sub_idx], 480, 92, 5);
	}
	/// <summary>
	/// On a page, only frees slot 40 and returns to the grid; on the grid, restores the main menu
	/// cursor on selMnu, clears the init flags and removes the menu.
	/// </summary>
	private void menu_help_ret(gameSystem.GameLib app)
	{
		if (app.sys_menu_pha == 0)
		{
			sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			if (gameSystem.japan)
			{
				app.menu_title = "菜单  ";
			}
			else
			{
				app.menu_title = "菜单  ";
			}
			kill_menu();
			return;
		}
		image_delete(app, 40);
		app.sys_menu_pha = 0;
	}
	/// <summary>
	/// Opens the key-item list (list kind 4). Every use path in menu_item_ctrl needs selGrp 0, so
	/// selGrp 3 leaves only cursor movement; selSys keeps selMnu.
	/// </summary>
	private void menu_key_item_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		app.selGrp = 3;
		app.selSys = app.selMnu;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.player_max = (sbyte)player_num_get(app);
		item_list_make(app, 4);
		image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
		image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);
		if (gameSystem.japan)
		{
			app.menu_title = "KEYITEM";
		}
		else
		{
			app.menu_title = "Key Item";
		}
		add_menu(new gameSystem.Delegate(this.menu_item_ctrl), new gameSystem.Delegate(this.menu_item_draw), new gameSystem.Delegate(this.menu_item_ret));
	}
	/// <summary>
	/// Opens the ordinary list (kind 0) with selGrp 0, so a chosen item can be used.
	/// </summary>
	private void menu_item_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.player_max = (sbyte)player_num_get(app);
		item_list_make(app, 0);
		image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
		image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);
		GSYS.res_unload_req_flg = 1;
		if (gameSystem.japan)
		{
			app.menu_title = "ITEM";
		}
		else
		{
			app.menu_title = "道具  ";
		}
		add_menu(new gameSystem.Delegate(this.menu_item_ctrl), new gameSystem.Delegate(this.menu_item_draw), new gameSystem.Delegate(this.menu_item_ret));
	}
	/// <summary>
	/// Nothing runs while mnuFlg bit 128, set below when a use choice opens, or item_chg_flg is
	/// set. A confirm with a non-empty list and selGrp 0 uses the item in battle or the field.
	/// </summary>
	private void menu_item_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = 0;
		if ((this.shared_data.mnuFlg & 128) == 0 && app.item_chg_flg == 0)
		{
			if ((app.joyCnt & 1225L) == 0L)
			{
				if ((this.shared_data.joyTrg & 8589930496L) != 0L)
				{
					// The touched row is itemIdxSta plus the row index; touching the selected row
					// again counts as confirm.
					num2 = (int)app.itemIdxSta + get_sc_key_idx(this.shared_data.joyTrg & 8589930496L);
					if ((int)app.itemIdx != num2)
					{
						snd_req_sub(app, 15, 1);
						app.itemIdx = num2;
					}
					else if (app.have_item_list_max > 0 && app.selGrp == 0)
					{
						num = 1;
					}
				}
				else if ((this.shared_data.joyTrg & 17592186044416L) != 0L)
				{
					// Page keys move the list 21 entries at a time within have_item_list_max.
					snd_req_sub(app, 15, 1);
					this.menu_page_up(ref app.itemIdxSta, ref app.itemIdx, (int)app.have_item_list_max, 21);
				}
				else if ((this.shared_data.joyTrg & 35184372088832L) != 0L)
				{
					snd_req_sub(app, 15, 1);
					this.menu_page_down(ref app.itemIdxSta, ref app.itemIdx, (int)app.have_item_list_max, 21);
				}
			}
			if ((this.shared_data.joyTrg & 1024L) != 0L || num != 0)
			{
				if ((int)app.have_item_list_max > 0 && app.selGrp == 0)
				{
					this.shared_data.joy_wait = 2L;
					if (app.battle_flg)
					{
						// In battle, items of type 25 or 26 are refused while every party member
						// is alive. Items with effect bit 2048 are refused for the listed
						// scr_hensu[317] values and while scr_flg[137] is set, as the list dims them.
						if ((item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] != 25 && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] != 26) || living_chr_get(app, 0) != (int)this.shared_data.btl_ply_max)
						{
							// An item refused by either check falls through with no sound and no
							// state change.
							if ((this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] & 2048) == 0 || (app.scr_hensu[317] != 89 && app.scr_hensu[317] != 92 && app.scr_hensu[317] != 90 && app.scr_hensu[317] != 78 && app.scr_flg[137] == 0))
							{
								// The current btl_pha is pushed onto ret_btl_pha, advancing its
								// index; btl_pha becomes 6, or 7 for effect kind 27, which also
								// takes skillIdxSta from item_effect_no_tbl entry [4].
								int btl_pha = (int)app.btl_pha;
								app.btl_pha = 6;
								app.btl_com_dat = 3;
								app.tag_set_flg = false;
								this.shared_data.not_flip_cnt = 1;
								if (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 27)
								{
									app.area_check = 0;
									app.btl_pha = 7;
									app.skillIdxSta = (short)this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][4];
									fast_tag_set_sub(app, 1, 0, this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
								}
								else
								{
									fast_tag_set_sub(app, 0, 0, this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
								}
								snd_req_sub(app, 16, 1);
								app.ret_btl_pha[(int)(app.ret_btl_pha_idx++)] = btl_pha;
								return;
							}
						}
					}
					else
					{
						// Field use needs the item's scr_flg entry and kind bit 16. Ids below 302
						// map to scr_flg[590 + id], later ids to scr_flg[530 + id − 302]: id 10
						// checks 600, id 310 checks 538.
						int num3 = 590;
						int num4 = (int)app.have_item_list[(int)app.itemIdx];
						if (num4 >= 302)
						{
							num3 = 530;
							num4 -= 302;
						}
						if (app.scr_flg[num3 + num4] != 0 && (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][0] & 16) != 0)
						{
							snd_req_sub(app, 16, 1);
							// Effect kinds 36, 38, 39, 6–8, 52 and 53 open a one-entry choice
							// (mode 2); other kinds except 41 open one over player_max entries
							// (mode 1). Both set mnuFlg bit 128, halting this method until it is
							// cleared.
							if (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 36 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 38 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 39 || (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 6 && item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= 8) || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 52 || item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 53)
							{
								app.item_use_mode = 2;
								sel_ctrl_init(app, 1, (int)app.selUse, 1);
								this.shared_data.mnuFlg |= 128;
							}
							else if (item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 41)
							{
								// Warp goes ahead only when scr_hensu[1087] and [299] are both 0;
								// otherwise a dialog says it cannot be used.
								if (app.scr_hensu[1087] == 0 && app.scr_hensu[299] == 0)
								{
									this.shared_data.mnuFlg |= 1048576;
									this.menu_item_warp_init(app);
								}
								else
								{
									app.sftKeyChg = 0;
									this.shared_data.dialogFlg = 2;
									if (gameSystem.japan)
									{
										dialog(app, "使用出来ませんでした｡");
									}
									else
									{
										dialog(app, "无法使用！      ");
									}
								}
							}
							else
							{
								app.item_use_mode = 1;
								sel_ctrl_init(app, 1, (int)app.selUse, (int)app.player_max);
								this.shared_data.mnuFlg |= 128;
							}
							// Runs for every item that passed the field check, including a warp
							// that ends in the dialog.
							app.use_item_num = app.have_item_list[(int)app.itemIdx];
							app.use_item_wait_cnt = 0;
							app.sftKeyChg2 = 0;
							app.last_cur_col = app.cur_col;
							return;
						}
					}
				}
			}
			else
			{
				// Cursor movement happens only on frames without a confirm; a confirm with an
				// empty list or selGrp other than 0 does nothing.
				item_csr_ctrl2(app, 3, (int)app.have_item_list_max, 7);
			}
		}
	}
}
