/*
 * Holds the name and level tables used by menus, shops and battle results, together with cock_wrt,
 * which draws one frame's overlay layers on top of the scene. Each bit of flg requests a layer;
 * cock_wrt tests them in a fixed order and returns the bits it handled. Some layers clear bits of
 * flg so that later layers are skipped, and the message text layer ORs cptDrw in so that later
 * layers can be switched on. Text comes from the Japanese tables when japan is true and from the
 * e_ tables, which hold Chinese text, otherwise. Besides drawing, the battle result layer advances
 * level-up and rank-up animations and writes the resulting stats into GameLib.
 */
using UnityEngine;

public partial class gameSystem
{
	// Item names by item id.
	static string[] e_item_nam_tbl = {
		"药草", "传送之翼", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "铁剑", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "皮甲", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "",
	};
	// Skill names by skill id (rows of skill_data_tbl).
	static string[] e_skill_name_tbl = {
		"治愈术", "火焰", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "投石", "石化之牙", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
	};
	/// <summary>
	/// Chinese element names in the same order as zoku_name_tbl. An element index from 0 to 3, as
	/// stored at scr_hensu 872 + chr * 3, picks the name here and the icon pattern 160 + index.
	/// </summary>
	static string[] e_zoku_name_tbl = { "火", "水", "风", "土" };
	/// <summary>
	/// Japanese item names, parallel to e_item_nam_tbl. Each has 302 entries (15 rows of 20 plus
	/// 2), so ids 0 to 301 are valid, the range the shop's equipment check allows with id &lt; 302.
	/// Ids without a name hold empty strings.
	/// </summary>
	static string[] item_nam_tbl = {
		"薬草", "転移の翼", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "鉄の剣", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "革の鎧", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "",
	};
	/// <summary>
	/// When true, the Japanese tables and literals are used; when false, the e_ tables and Chinese
	/// literals. Being static, it is shared by every gameSystem.
	/// </summary>
	static bool japan;
	// The point shop's stock by row: item id, price in points, how many may be owned, two unused
	// columns, and the icon (read for rows 11 and on).
	static short[,] kakin_item_para = {
		{ 0, 10, 6, 0, 0, 0 },
		{ 1, 30, 6, 0, 0, 0 },
	};
	// Experience to the next level, by level.
	static short[] ply_next_lv = {
		20, 30, 60, 110, 180, 270, 380, 510, 660, 830, 1020, 1230, 1460, 1710, 1980, 2270, 2580, 2910, 3260, 3630,
		4020, 4430, 4860, 5310, 5780, 6270, 6780, 7310, 7860, 8430, 9020, 9630, 10260, 10910, 11580, 12270, 12980, 13710, 14460, 15230,
		16020, 16830, 17660, 18510, 19380, 20270, 21180, 22110, 23060, 24030, 25020, 26030, 27060, 28110, 29180, 30270, 31380, 32000, 32000, 32000,
		32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000,
		32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000,
		32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000, 32000,
	};
	// Points to the next element skill level, by skill level.
	static short[] ply_next_skill_lv = {
		10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90, 95, 100, 105,
		110, 115, 120, 125, 130, 135, 140, 145, 150, 155, 160, 165, 170, 175, 180, 185, 190, 195, 200, 205,
		210, 215, 220, 225, 230, 235, 240, 245, 250, 255, 260, 265, 270, 275, 280, 285, 290, 295, 300, 305,
		310, 315, 320, 325, 330, 335, 340, 345, 350, 355, 360, 365, 370, 375, 380, 385, 390, 395, 400, 405,
		410, 415, 420, 425, 430, 435, 440, 445, 450, 455, 460, 465, 470, 475, 480, 485, 490, 495, 500, 505,
		510, 515, 520, 525, 530, 535, 540, 545, 550, 555, 560, 565, 570, 575, 580, 585, 590, 595, 600, 605,
	};
	/// <summary>
	/// Horizontal offset of the 960-wide layout inside the screen. Full-width fills and touch areas
	/// start at -screen_ofx, and shop header text is shifted right by it.
	/// </summary>
	static int screen_ofx;
	/// <summary>
	/// Paired with screen_ofx for full-width fills and the full-screen touch area requested as key
	/// 0.
	/// </summary>
	static int screen_width;
	/// <summary>
	/// Japanese skill names, parallel to e_skill_name_tbl (277 entries). The result screen indexes
	/// them with one less than the value stored in btl_get_skill. The use prompt indexes them
	/// straight from have_item_list.
	/// </summary>
	static string[] skill_name_tbl = {
		"ヒール", "ファイア", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "岩投げ", "石化の牙", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
	};
	/// <summary>
	/// Indexed by the element slots at scr_hensu 872 and 873 + chr * 3 when a rank-up message names
	/// the element.
	/// </summary>
	static string[] zoku_name_tbl = { "火", "水", "風", "土" };	// the elements
	/// <summary>
	/// Draws the requested layers and returns the mask of those handled. flg is a local copy, so
	/// bits cleared or added here only change later tests within this call. The 8320 prompt bits
	/// are reported together, and bit 8 is also reported when the status layer suppresses the
	/// message window. Several counters advance once per call (bupCnt, lvup_ani, btlaniTime,
	/// mini_map_wait), so calling it more than once per frame speeds those animations up.
	/// </summary>
	private int cock_wrt(gameSystem.GameLib app, int flg)
	{
		int result = 0;
		// Starts empty on each call; any bits put into clrDrw during the call are merged into the
		// result at the end and then cleared again.
		app.clrDrw = 0;
		app.draw_name_flg = false;
		// Bit 1 draws nothing here; it is only echoed back in the result.
		if ((flg & 1) != 0)
		{
			result |= 1;
		}
		if ((flg & 2) != 0)
		{
			// One member's status panel is drawn at 866 + disp_size_ofs, but only in these game
			// phases and only when no battle result, battle end, start movement or btl_jump 1 is
			// under way.
			if (shared_data.gamPha == KEY_DIR_22 || shared_data.gamPha == 36 || shared_data.gamPha == 37)
			{
				if (!app.btl_result_flg && app.btl_jump != 1 && !app.btl_end_flg && !app.btl_start_mov)
				{
					this.ply_stat_one_draw_sub(app, 866 + disp_size_ofs, 22, 1);
				}
			}
			// When bit 4 is also requested, the message window is suppressed here, yet bit 8 still
			// appears in the result.
			if ((flg & 4) != 0)
			{
				flg &= -9;
				result |= 8;
			}
			result |= 2;
		}
		if ((flg & 8) != 0)
		{
			// For these effect codes (low seven bits of efe_draw_flg), bit 8 is dropped until
			// mov_next_flg is set, but still reported. The window can still come up later through
			// scr_msg_win_put_flg.
			this.scr_msg_code_set(app);
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (app.efe_draw_flg & 127) == 14 || (app.efe_draw_flg & 127) == 16 || (app.efe_draw_flg & 127) == 17 || (app.efe_draw_flg & 127) == 18)
			{
				if (!app.mov_next_flg)
				{
					flg &= -9;
				}
			}
			result |= 8;
		}
		// In game phases 1 and 28 with no menu open, a full-screen tint is drawn, using
		// scr_flg[22] - 1 as the alpha mode. The colour read at scr_hensu 262 keeps its low three
		// bytes in place and gains the top bit, so 0x123456 becomes 0x80123456. alpha_mode is put
		// back to 0 before i3d_flush.
		if (app.scr_flg[22] != 0 && (shared_data.gamPha == 1 || shared_data.gamPha == 28) && shared_data.mnuFlg == 0)
		{
			shared_data.alpha_mode = (sbyte)(0 + (app.scr_flg[22] - 1));
			int fadeColor = this.sint_get(app, app.scr_hensu, 262);
			this.fillRectRGB(0, 0, 960, 640, (fadeColor & 255) | ((fadeColor >> 8 & 255) << 8) | ((fadeColor >> 16 & 255) << 16) | -2147483648, 0, 1);
			shared_data.alpha_mode = 0;
			this.i3d_flush(app);
		}
		// scr_flg[59] at 2 covers the 960x640 area in colour 0, at 4 in 0xFFFFFF; other values
		// draw nothing.
		if ((app.scr_flg[59] == 2 || app.scr_flg[59] == 4) && (shared_data.gamPha == 1 || shared_data.gamPha == 28) && shared_data.mnuFlg == 0)
		{
			if (app.scr_flg[59] == 2)
			{
				this.__setColor(app, 0);
			}
			else
			{
				this.__setColor(app, 16777215);
			}
			this._fillRect(0, 0, 960, 640);
		}
		// -1065 clears bits 8, 32 and 1024 (1064 = 1024 + 32 + 8), so neither the message window
		// nor the menu is drawn with the point shop.
		if ((flg & 67108864) != 0)
		{
			flg &= -1065;
			this.kakin_menu_draw(app);
			result |= 67108864;
		}
		// The menu layer is split: its body is drawn here, and its title strip at the end of the
		// method after the message layers. Both halves are skipped while kakin_shop_flg is set.
		// Bit 32 is reported only when KEY_DIR_4 is not also requested.
		if ((flg & 32) != 0 && app.kakin_shop_flg == 0)
		{
			this.menu_main_draw(app, 0, flg);
			if ((flg & KEY_DIR_4) == 0)
			{
				result |= 32;
			}
		}
		// menu_exec runs after the menu body has been drawn, and this bit is reported in place of
		// 32.
		if ((flg & KEY_DIR_4) != 0)
		{
			this.menu_exec(app, 1);
			result |= KEY_DIR_4;
		}
		// 8320 is 8192 | 128, and either bit opens the use prompt: 8192 names a skill, taken from
		// have_item_list at itemIdx, and 128 names an item. The prompt waits while dialog_disp_flg
		// is set, and both bits are always reported together.
		if ((flg & 8320) != 0 && app.dialog_disp_flg == 0)
		{
			this.window_draw3(app, 80, 160, 800, 240, 8);
			int itemNo;
			string prompt;
			if ((flg & 8192) != 0)
			{
				if (gameSystem.japan)
				{
					prompt = string.Format("{0}を", gameSystem.skill_name_tbl[(int)app.have_item_list[(int)app.itemIdx]]);
				}
				else
				{
					prompt = string.Format("{0} ", gameSystem.e_skill_name_tbl[(int)app.have_item_list[(int)app.itemIdx]]);
				}
			}
			else
			{
				// With mnuFlg bit 128 set, the item shown is use_item_num rather than the cursor's
				// entry in have_item_list.
				if ((shared_data.mnuFlg & 128) == 0)
				{
					itemNo = (int)app.have_item_list[(int)app.itemIdx];
				}
				else
				{
					itemNo = (int)app.use_item_num;
				}
				if (gameSystem.japan)
				{
					prompt = string.Format("{0}を", gameSystem.item_nam_tbl[itemNo]);
				}
				else
				{
					prompt = string.Format("{0} ", gameSystem.e_item_nam_tbl[itemNo]);
				}
			}
			this.__setColor(app, 16777215);
			// While use_item_wait_cnt is non-zero, a result line replaces the question.
			// item_use_mode 1 or 2 names the item in use_item_num; any other mode reports missing
			// EP. A bobbing arrow (0 to 4 px, one step every 4 sysTim ticks) and a full-screen
			// touch area (key 0) are added.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.item_use_mode == 1 || app.item_use_mode == 2)
				{
					if (gameSystem.japan)
					{
						prompt = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[(int)app.use_item_num]);
					}
					else
					{
						prompt = string.Format("使用了 {0} 。       ", gameSystem.e_item_nam_tbl[(int)app.use_item_num]);
					}
					this.drawStringCenter(prompt, 480, 276);
				}
				else if (gameSystem.japan)
				{
					this.drawStringCenter("EPが足りなくなりました｡", 480, 276);
				}
				else
				{
					this.drawStringCenter("EP不足。           ", 480, 276);
				}
				this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
				this.sys_key_req(0, -gameSystem.screen_ofx, 0, gameSystem.screen_width, 640, 1, 2);
			}
			else
			{
				// The item or skill name sits 30 px above the question.
				this.drawStringCenter(prompt, 480, 246);
				if (gameSystem.japan)
				{
					this.drawStringCenter("誰に使いますか？", 480, 276);
				}
				else
				{
					this.drawStringCenter("要对哪位角色使用？  ", 480, 276);
				}
			}
			result |= 8320;
		}
		// Battle result screen: a header strip, then one 120-px window per battle member, 130 px
		// apart from y 115. Bit 32 of sys_window_flg is set in every game phase but 31, where it
		// is cleared, and the whole screen becomes touch key 0.
		if ((flg & 2048) != 0)
		{
			int idx;
			int offsetX = 0;
			int offsetY = 0;
			if (shared_data.gamPha != 31)
			{
				shared_data.sys_window_flg |= 32;
			}
			else
			{
				shared_data.sys_window_flg &= -33;
			}
			this.sys_key_req(0, -gameSystem.screen_ofx, 0, gameSystem.screen_width, 640, 1, 2);
			this.window_draw3(app, 0, 0, 960, 100, 8);
			idx = 0;
			while (idx < (int)shared_data.btl_ply_max)
			{
				this.window_draw3(app, 50, 115 + idx * 130, 860, 120, 8);
				idx++;
			}
			// The header shows experience, skill points and gold, each above its bonus in number
			// colour 3 with pattern 124 beside it, then the highest combo count.
			this.draw_ptn(app, 137, 81, 14);
			this.draw_kazu_img_sub(app, app.btl_get_exp, 1, 253, 14, 60, 60, 0, 1, 4);
			this.draw_kazu_img_sub(app, app.btl_get_exp_bonus, 1, 270, 43, 60, 60, 3, 1, 4);
			this.draw_ptn_sub(app, 124, 142, 43, 60, 60, 0);
			this.draw_ptn(app, 77, 306, 14);
			this.draw_kazu_img_sub(app, app.btl_get_skill_point, 1, 453, 14, 60, 60, 0, 1, 4);
			this.draw_kazu_img_sub(app, app.btl_get_skill_point_bonus, 1, 470, 43, 60, 60, 3, 1, 4);
			this.draw_ptn_sub(app, 124, 342, 43, 60, 60, 0);
			this.draw_ptn(app, 78, 500, 14);
			this.draw_kazu_img_sub(app, app.btl_get_gold, 1, 693, 14, 60, 60, 0, 1, 4);
			this.draw_kazu_img_sub(app, app.btl_get_gold_bonus, 1, 710, 43, 60, 60, 3, 1, 4);
			this.draw_ptn_sub(app, 124, 582, 43, 60, 60, 0);
			this.draw_ptn(app, 79, 755, 14);
			this.draw_ptn(app, 81, 870, 43);
			this.draw_kazu_img_sub(app, app.skl_combo_draw_num_max, 1, 843, 43, 60, 60, 0, 1, 4);
			// Member rows are clipped to x 50 to 910; the matching pop comes after the item list
			// at the end of this layer.
			this.setClipPush();
			this.setClip(50, 0, 860, 640);
			idx = 0;
			while (idx < (int)shared_data.btl_ply_max)
			{
				// Members with btl_chr_flg bit 524288 get no row drawn, but the next member still
				// keeps its own 130-px slot.
				if ((app.btl_chr_flg[idx] & 524288) == 0)
				{
					int chr = (int)app.scr_hensu[269 + idx];
					int chrImg = chr;
					// Character 3 takes portrait 6 instead when party_col_chg_chk(app, 0) is true;
					// the name still comes from chr.
					if (chr == 3 && this.party_col_chg_chk(app, 0))
					{
						chrImg = 6;
					}
					int baseX = 50;
					int baseY = 115 + idx * 130;
					this.draw_ptn(app, (int)gameSystem.menu_bup_start_tbl[chrImg] + 2, baseX + 2, baseY + 2);
					this.set_font_type2(24);
					this.__setColor(app, 16777215);
					this.setHutiColor(app, 0);
					this.drawString_sub(app, this.get_chr_name(app, (int)((byte)chr)), baseX + 31, baseY + 4, 4);
					this.draw_ptn(app, 134, baseX + 255, baseY + 11);
					// Levels are stored from 0 at scr_hensu 738 + chr, so a stored 4 is shown as
					// 5.
					this.draw_kazu_img_sub(app, (int)(app.scr_hensu[738 + chr] + 1), 1, baseX + 331, baseY + 15, 50, 50, 0, 1, 3);
					this.stat_gage_draw2(app, (int)app.btl_chr_hp[idx], (int)app.btl_chr_hp_max[idx], baseX + 316, baseY + 102, 0);
					this.stat_gage_draw2(app, (int)app.btl_chr_sp[idx], (int)app.btl_chr_sp_max[idx], baseX + 464, baseY + 102, 1);
					this.draw_ptn(app, 135, baseX + 255, baseY + 86);
					this.draw_ptn(app, 136, baseX + 414, baseY + 86);
					// HP number colour: 4 at 0 HP or less, 1 below a fifth of the maximum (max
					// 100: 19 is coloured, 20 is not), else 0. SP keeps only colour 4, and the
					// number under the gauge below uses that same value.
					int numColor = 0;
					if ((int)app.btl_chr_hp[idx] <= 0)
					{
						numColor = 4;
					}
					else if ((int)app.btl_chr_hp_max[idx] / 5 > (int)app.btl_chr_hp[idx])
					{
						numColor = 1;
					}
					this.draw_kazu_img_sub(app, (int)app.btl_chr_hp[idx], 1, baseX + 378, baseY + 83, 50, 50, numColor, 1, 3);
					if (numColor != 4)
					{
						numColor = 0;
					}
					this.draw_kazu_img_sub(app, (int)app.btl_chr_sp[idx], 1, baseX + 526, baseY + 83, 50, 50, numColor, 1, 3);
					this.draw_ptn(app, 138, baseX + 295, baseY + 45);
					// Below level 98, the gauge is ply_next_lv at the level minus the value
					// sint_get reads at 746 + chr * 2, out of that ply_next_lv value. Steps in
					// ply_next_lv grow by 20 each level (20, 30, 60, 110) and stay at 32000 from
					// index 57. Before result_phase bit 1, pending level-ups in lvup_cnt[0] are
					// added to the index, and the gauge is full once level plus pending reaches
					// 98.
					if (app.scr_hensu[738 + chr] < 98)
					{
						if ((app.result_phase & 1) == 0)
						{
							if ((int)(app.scr_hensu[738 + chr] + app.lvup_cnt[0][idx]) >= 98)
							{
								this.stat_gage_draw2(app, 1, 1, baseX + 395, baseY + 63, 2);
							}
							else
							{
								this.stat_gage_draw2(app, (int)(gameSystem.ply_next_lv[(int)(app.scr_hensu[738 + chr] + app.lvup_cnt[0][idx])] - this.sint_get(app, app.scr_hensu, 746 + chr * 2)), (int)gameSystem.ply_next_lv[(int)(app.scr_hensu[738 + chr] + app.lvup_cnt[0][idx])], baseX + 395, baseY + 63, 2);
							}
						}
						else
						{
							this.stat_gage_draw2(app, (int)(gameSystem.ply_next_lv[(int)app.scr_hensu[738 + chr]] - this.sint_get(app, app.scr_hensu, 746 + chr * 2)), (int)gameSystem.ply_next_lv[(int)app.scr_hensu[738 + chr]], baseX + 395, baseY + 63, 2);
						}
						this.draw_kazu_img_sub(app, this.sint_get(app, app.scr_hensu, 746 + chr * 2), 1, baseX + 526, baseY + 47, 50, 50, numColor, 1, 3);
					}
					else
					{
						// At level 98 or more, the gauge is drawn full and the number as 0.
						this.stat_gage_draw2(app, 1, 1, baseX + 395, baseY + 63, 2);
						this.draw_kazu_img_sub(app, 0, 1, baseX + 526, baseY + 47, 50, 50, numColor, 1, 3);
					}
					// Element rows start 113 px below the row top, shifted 10 px left. When the
					// character has a second element but no third, the block moves up 44 px, so
					// the second row lands where a single row would sit.
					int digits = 3;
					offsetX = -10;
					offsetY = 113;
					if (app.scr_hensu[874 + chr * 3] == -1 && app.scr_hensu[873 + chr * 3] != -1)
					{
						offsetY -= 44;
					}
					// Each character has three element slots at scr_hensu 872, 873 and 874 + chr *
					// 3, with -1 for none. Rank is at 896 + chr + zoku * 8 and points at 426 + chr
					// + zoku * 8, eight characters per element; the rank is shown plus 1.
					int zoku = (int)app.scr_hensu[872 + chr * 3];
					this.draw_ptn_sub(app, 208, baseX + 620 + offsetX, baseY + 107 + offsetY, 80, 80, 0);
					this.draw_ptn_sub(app, 160 + zoku, baseX + 588 + offsetX, baseY + 8 + offsetY, 80, 80, 0);
					this.draw_kazu_img_sub(app, (int)(app.scr_hensu[896 + chr + zoku * 8] + 1), 1, baseX + 699 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
					// Below rank 98, the row reads points, separator, then the amount for the next
					// rank from ply_next_skill_lv at rank plus lvup_cnt[0]. That table gives 10 +
					// 5 per rank, so rank 3 needs 25. From 98 up, both numbers are dashes.
					if ((int)app.scr_hensu[896 + chr + zoku * 8] < 98)
					{
						this.draw_kazu_img_sub(app, (int)app.scr_hensu[426 + chr + zoku * 8], 1, baseX + 810 - digits * 4 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
						this.draw_ptn_sub(app, 0, baseX + 810 - digits * 3 + offsetX, baseY + 107 + offsetY, 50, 50, 0);
						this.draw_kazu_img_sub(app, (int)gameSystem.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr + zoku * 8] + app.lvup_cnt[0][idx])], 1, baseX + 810 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
					}
					else
					{
						this.minus_draw_sub(app, baseX + 810 - digits * 4 + offsetX, baseY + 107 + offsetY, 3, 0, 1, 6, digits);
						this.draw_ptn_sub(app, 0, baseX + 810 - digits * 3 + offsetX, baseY + 107 + offsetY, 50, 50, 0);
						this.minus_draw_sub(app, baseX + 810 + offsetX, baseY + 107 + offsetY, 3, 0, 1, 6, digits);
					}
					// The second element is shown only when the third slot is -1.
					if (app.scr_hensu[874 + chr * 3] == -1)
					{
						zoku = (int)app.scr_hensu[873 + chr * 3];
						if (zoku != -1)
						{
							offsetY += 44;
							this.draw_ptn_sub(app, 208, baseX + 620 + offsetX, baseY + 107 + offsetY, 80, 80, 0);
							this.draw_ptn_sub(app, 160 + zoku, baseX + 588 + offsetX, baseY + 8 + offsetY, 80, 80, 0);
							if ((int)app.scr_hensu[896 + chr + zoku * 8] < 98)
							{
								// While scr_hensu[450 + chr] is still above rank + lvup_cnt[1] +
								// 1, the second row uses normal colours. Otherwise the rank,
								// points and next amount switch to number colour 4 and the
								// separator to pattern 5.
								if ((int)app.scr_hensu[450 + chr] > (int)app.scr_hensu[896 + chr + zoku * 8] + (int)app.lvup_cnt[1][idx] + 1)
								{
									this.draw_kazu_img_sub(app, (int)(app.scr_hensu[896 + chr + zoku * 8] + 1), 1, baseX + 699 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
									this.draw_kazu_img_sub(app, (int)app.scr_hensu[426 + chr + zoku * 8], 1, baseX + 810 - digits * 4 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
									this.draw_ptn_sub(app, 0, baseX + 810 - digits * 3 + offsetX, baseY + 107 + offsetY, 50, 50, 0);
									this.draw_kazu_img_sub(app, (int)gameSystem.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr + zoku * 8] + app.lvup_cnt[1][idx])], 1, baseX + 810 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
								}
								else
								{
									this.draw_kazu_img_sub(app, (int)(app.scr_hensu[896 + chr + zoku * 8] + 1), 1, baseX + 699 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 4, digits);
									this.draw_kazu_img_sub(app, (int)app.scr_hensu[426 + chr + zoku * 8], 1, baseX + 810 - digits * 4 + offsetX, baseY + 107 + offsetY, 50, 50, 4, 1, digits);
									this.draw_ptn_sub(app, 5, baseX + 810 - digits * 3 + offsetX, baseY + 107 + offsetY, 50, 50, 0);
									this.draw_kazu_img_sub(app, (int)gameSystem.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr + zoku * 8] + app.lvup_cnt[1][idx])], 1, baseX + 810 + offsetX, baseY + 107 + offsetY, 50, 50, 4, 1, digits);
								}
							}
							else
							{
								this.draw_kazu_img_sub(app, (int)(app.scr_hensu[896 + chr + zoku * 8] + 1), 1, baseX + 699 + offsetX, baseY + 107 + offsetY, 50, 50, 0, 1, digits);
								this.minus_draw_sub(app, baseX + 810 - digits * 4 + offsetX, baseY + 107 + offsetY + 5, 3, 0, 1, 6, digits);
								this.draw_ptn_sub(app, 0, baseX + 810 - digits * 3 + offsetX, baseY + 107 + offsetY, 50, 50, 0);
								this.minus_draw_sub(app, baseX + 810 + offsetX, baseY + 107 + offsetY + 5, 3, 0, 1, 6, digits);
							}
						}
					}
					// 448 is 64 | 128 | 256. The completion steps below set 64 or 128, and while
					// any of these is set, keep_res_msg, the last level or rank message, stays up
					// at the right of the row.
					if ((app.btl_chr_flg[idx] & 448) != 0)
					{
						this.window_draw3(app, 506, baseY + 12, 406, 50, 128);
						this.__setColor(app, 16777215);
						this._drawString(app.keep_res_msg[idx], 537, baseY + 12 + 6);
					}
					this.set_font_type2(24);
					string msg;
					// Bit 65536 is set by the skill-learn pass below once its slide ends, and from
					// then on the learned skill's line stays up. At lvup_ani[0] 8 or more it names
					// the current btl_get_skill entry, otherwise the previous entry if there is
					// one. Stored skill ids are one above the name index, and indices below 94 are
					// drawn in 0xFFFF00, the rest in white.
					if ((app.btl_chr_flg[idx] & 65536) != 0)
					{
						msg = string.Empty;
						if ((int)app.lvup_ani[0][idx] >= 8)
						{
							if (gameSystem.japan)
							{
								msg = string.Format("{0}を習得", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1)]);
							}
							else
							{
								msg = string.Format("{0} 习得！     ", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1)]);
							}
							this.window_draw3(app, 210, baseY + 74, 788, 50, 128);
							if ((int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1) < 94)
							{
								this.__setColor(app, 16776960);
							}
							else
							{
								this.__setColor(app, 16777215);
							}
							this._drawString(msg, 241, baseY + 74 + 6);
						}
						else if (app.get_skill_tbl_idx[idx] - 1 != -1)
						{
							if (gameSystem.japan)
							{
								msg = string.Format("{0}を習得", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[idx][(int)(app.get_skill_tbl_idx[idx] - 1)] - 1)]);
							}
							else
							{
								msg = string.Format("{0} 习得！     ", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[idx][(int)(app.get_skill_tbl_idx[idx] - 1)] - 1)]);
							}
							this.window_draw3(app, 210, baseY + 74, 788, 50, 128);
							if ((int)(app.btl_get_skill[idx][(int)(app.get_skill_tbl_idx[idx] - 1)] - 1) < 94)
							{
								this.__setColor(app, 16776960);
							}
							else
							{
								this.__setColor(app, 16777215);
							}
							this._drawString(msg, 241, baseY + 74 + 6);
						}
					}
					// Level-up banner, used before result_phase bit 1 is set: it slides in at x
					// 960 - lvup_ani * 50, from 960 to 560 over eight frames. The shown level + 2
					// is the new level as displayed, so stored 4 (shown 5) reads Lv6. On the ninth
					// frame one pending level is used: the level rises, lvup_dat_set refreshes the
					// stats, the text is kept in keep_res_msg and flag 64 is set.
					if ((app.result_phase & 1) == 0 && app.lvup_cnt[0][idx] > 0)
					{
						this.window_draw3(app, 960 - (int)app.lvup_ani[0][idx] * 50, baseY + 12, 406, 50, 128);
						this.__setColor(app, 16777215);
						if (gameSystem.japan)
						{
							msg = string.Format("Lv{0}にUP", app.scr_hensu[738 + chr] + 2);
						}
						else
						{
							msg = string.Format("等级提升至 {0} ！       ", app.scr_hensu[738 + chr] + 2);
						}
						this._drawString(msg, 960 - (int)app.lvup_ani[0][idx] * 50 + 19, baseY + 12 + 6);
						app.lvup_ani[0][idx] += 1;
						if (app.lvup_ani[0][idx] > 8)
						{
							app.lvup_cnt[0][idx] -= 1;
							app.lvup_ani[0][idx] = 0;
							app.btl_chr_flg[idx] |= 64;
							app.scr_hensu[738 + chr] += 1;
							this.lvup_dat_set(app, chr, 1);
							app.keep_res_msg[idx] = msg;
							// The new HP and SP come from scr_hensu 394 + chr and 410 + chr, and
							// the write, max and current values all take the same number. A
							// non-zero ace_soubi_chk(app, idx, 274) swaps which of the two feeds
							// HP and which feeds SP.
							if (this.ace_soubi_chk(app, idx, 274) != 0)
							{
								short hpValue = app.scr_hensu[410 + chr];
								app.btl_chr_hp_write[idx] = hpValue;
								app.btl_chr_hp_max[idx] = hpValue;
								app.btl_chr_hp[idx] = hpValue;
								short spValue = app.scr_hensu[394 + chr];
								app.btl_chr_sp_write[idx] = spValue;
								app.btl_chr_sp_max[idx] = spValue;
								app.btl_chr_sp[idx] = spValue;
							}
							else
							{
								short hpValue = app.scr_hensu[394 + chr];
								app.btl_chr_hp_write[idx] = hpValue;
								app.btl_chr_hp_max[idx] = hpValue;
								app.btl_chr_hp[idx] = hpValue;
								short spValue = app.scr_hensu[410 + chr];
								app.btl_chr_sp_write[idx] = spValue;
								app.btl_chr_sp_max[idx] = spValue;
								app.btl_chr_sp[idx] = spValue;
							}
						}
					}
				}
				idx++;
			}
			this.str_canvas_flush();
			// With result_phase bit 1 set, the same counters animate element rank-ups instead of
			// levels, for members above 0 HP. Index 0 of lvup_cnt and lvup_ani drives the first
			// element and index 1 the second. Each waits until the other animations are at 0, so
			// only one banner slides per row at a time.
			if ((app.result_phase & 1) != 0)
			{
				this.set_font_type2(24);
				idx = 0;
				while (idx < (int)shared_data.btl_ply_max)
				{
					if ((int)app.btl_chr_hp[idx] > 0)
					{
						int chr = (int)app.scr_hensu[269 + idx];
						int rowY = 115 + idx * 130;
						if (app.lvup_cnt[0][idx] > 0 && app.lvup_ani[1][idx] == 0 && app.lvup_ani[2][idx] == 0)
						{
							int zokuIdx = (int)app.scr_hensu[872 + chr * 3];
							this.window_draw3(app, 960 - (int)app.lvup_ani[0][idx] * 50, rowY + 12, 406, 50, 128);
							this.__setColor(app, 16777215);
							string msg;
							if (gameSystem.japan)
							{
								// Rank + 2 is the new rank as displayed, matching the +1 shown on
								// the element row.
								msg = string.Format("{0}がRank{1}にUP", gameSystem.zoku_name_tbl[zokuIdx], (int)(app.scr_hensu[896 + chr + zokuIdx * 8] + 2));
							}
							else
							{
								msg = string.Format("{0} 等级提升至 {1} ！       ", gameSystem.e_zoku_name_tbl[zokuIdx], (int)(app.scr_hensu[896 + chr + zokuIdx * 8] + 2));
							}
							this._drawString(msg, 960 - (int)app.lvup_ani[0][idx] * 50 + 19, rowY + 12 + 6);
							app.lvup_ani[0][idx] += 1;
							// On completion the element rank rises by one, every even new rank
							// calls bonus_status_up, and magic_master_chk runs. The first
							// element's completion swaps flag 256 for 128, and the second
							// element's swaps 128 for 64.
							if (app.lvup_ani[0][idx] > 8)
							{
								app.lvup_cnt[0][idx] -= 1;
								app.lvup_ani[0][idx] = 0;
								app.btl_chr_flg[idx] &= -257;
								app.btl_chr_flg[idx] |= 128;
								app.scr_hensu[896 + chr + zokuIdx * 8] += 1;
								if ((int)app.scr_hensu[896 + chr + zokuIdx * 8] % 2 == 0)
								{
									this.bonus_status_up(app, zokuIdx, chr);
								}
								this.magic_master_chk(app, idx, zokuIdx);
								app.keep_res_msg[idx] = msg;
							}
						}
						else if (app.lvup_cnt[1][idx] > 0 && app.lvup_ani[0][idx] == 0 && app.lvup_ani[2][idx] == 0)
						{
							int zokuIdx = (int)app.scr_hensu[873 + chr * 3];
							this.window_draw3(app, 960 - (int)app.lvup_ani[1][idx] * 50, rowY + 12, 406, 50, 128);
							this.__setColor(app, 16777215);
							string msg;
							if (gameSystem.japan)
							{
								msg = string.Format("{0}がRank{1}にUP", gameSystem.zoku_name_tbl[zokuIdx], (int)(app.scr_hensu[896 + chr + zokuIdx * 8] + 2));
							}
							else
							{
								msg = string.Format("{0} 等级提升至 {1} ！       ", gameSystem.e_zoku_name_tbl[zokuIdx], (int)(app.scr_hensu[896 + chr + zokuIdx * 8] + 2));
							}
							this._drawString(msg, 960 - (int)app.lvup_ani[1][idx] * 50 + 19, rowY + 12 + 6);
							app.lvup_ani[1][idx] += 1;
							if (app.lvup_ani[1][idx] > 8)
							{
								app.lvup_cnt[1][idx] -= 1;
								app.lvup_ani[1][idx] = 0;
								app.btl_chr_flg[idx] &= -129;
								app.btl_chr_flg[idx] |= 64;
								app.scr_hensu[896 + chr + zokuIdx * 8] += 1;
								if ((int)app.scr_hensu[896 + chr + zokuIdx * 8] % 2 == 0)
								{
									this.bonus_status_up(app, zokuIdx, chr);
								}
								this.magic_master_chk(app, idx, zokuIdx);
								app.keep_res_msg[idx] = msg;
							}
						}
					}
					idx++;
				}
			}
			// Skill-learn pass (result_phase bit 4): for each living member still below
			// now_get_skill_max, the line for the current btl_get_skill entry slides in from x 960
			// at 85 px per frame, so frame 7 puts it at 365. An entry of -1 draws nothing but
			// still advances. lvup_ani[0] is held at 8, and only on the frame it first reaches 8
			// is lvup_ani[1] reset and bit 65536 set, which hands the line to the fixed display
			// above.
			if ((app.result_phase & 4) != 0)
			{
				this.set_font_type2(24);
				idx = 0;
				while (idx < (int)shared_data.btl_ply_max)
				{
					if ((int)app.btl_chr_hp[idx] > 0 && app.get_skill_tbl_idx[idx] < (sbyte)this.now_get_skill_max(app, idx))
					{
						int rowY = 115 + idx * 130;
						if (app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] != -1 && (int)app.lvup_ani[0][idx] < 8)
						{
							this.window_draw3(app, 210, rowY + 74, 788, 50, 128);
							if ((int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1) < 94)
							{
								this.__setColor(app, 16776960);
							}
							else
							{
								this.__setColor(app, 16777215);
							}
							string msg;
							if (gameSystem.japan)
							{
								msg = string.Format("{0}を習得", gameSystem.skill_name_tbl[(int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1)]);
							}
							else
							{
								msg = string.Format("{0} 习得！     ", gameSystem.e_skill_name_tbl[(int)(app.btl_get_skill[idx][(int)app.get_skill_tbl_idx[idx]] - 1)]);
							}
							this._drawString(msg, 960 - (int)app.lvup_ani[0][idx] * 85, rowY + 74 + 6);
						}
						app.lvup_ani[0][idx] += 1;
						if ((int)app.lvup_ani[0][idx] >= 8)
						{
							if ((int)app.lvup_ani[0][idx] == 8)
							{
								app.lvup_ani[1][idx] = 0;
								app.btl_chr_flg[idx] |= 65536;
							}
							app.lvup_ani[0][idx] = 8;
						}
					}
					idx++;
				}
			}
			// The item list is drawn only while no battle effect plays: battle_efe_idx is -1, or
			// its effect number is -1. More than five items moves the list up 40 px.
			if ((app.result_phase & 2) != 0 && app.get_item_cnt > 0)
			{
				int itemRows = 0;
				offsetY = 0;
				if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1)
				{
					if (app.get_item_cnt > 5)
					{
						offsetY = -40;
					}
					// At btlaniTime 0 nothing shows; from 1 to 4 the window grows by a quarter of
					// its full height of 50 + 24 per extra row. For get_item_draw_height 4 (3
					// extra rows), the full height is 122 and a quarter 30, giving 32, 62, 92 and
					// 122. idx holds that quarter here.
					if (app.btlaniTime != 0)
					{
						itemRows = (int)(this.get_item_draw_height(app) - 1);
						idx = (50 + itemRows * 24) / 4;
						this.window_draw3(app, 80, 236 + offsetY, 800, 50 + itemRows * 24 - idx * (4 - app.btlaniTime), 128);
						this.set_font_type2(24);
						this.__setColor(app, 16776960);
						if (gameSystem.japan)
						{
							this.drawStringCenter("獲得アイテム", 480, 240 + offsetY);
						}
						else
						{
							this.drawStringCenter("道具   ", 480, 240 + offsetY);
						}
					}
					// Once the window is fully open, each distinct item is listed once with its
					// count. An item that occurs once is drawn at y 290; a repeated one is drawn
					// only at its first occurrence, 4 px lower. For getItem [5, 7, 5], item 5 x2
					// then item 7 x1 appear, 32 px apart.
					if (app.btlaniTime == 4)
					{
						int row = 0;
						string itemLine = string.Empty;
						this.set_font_type2(12);
						this.__setColor(app, 16777215);
						idx = 0;
						while (idx < (int)app.get_item_cnt)
						{
							int count = 0;
							int other = 0;
							while (other < (int)app.get_item_cnt)
							{
								if (app.getItem[idx] == app.getItem[other])
								{
									count++;
								}
								other++;
							}
							if (gameSystem.japan)
							{
								itemLine = string.Format("{0}\u3000x{1}", gameSystem.item_nam_tbl[(int)app.getItem[idx]], count);
							}
							else
							{
								itemLine = string.Format("{0}\u3000x{1}", gameSystem.e_item_nam_tbl[(int)app.getItem[idx]], count);
							}
							if (count == 1)
							{
								this.drawStringCenter(itemLine, 480, 290 + (row << 5) + offsetY);
								row++;
							}
							else
							{
								other = -1;
								if (idx != 0)
								{
									other = idx - 1;
									while (other >= 0)
									{
										if (app.getItem[idx] == app.getItem[other])
										{
											break;
										}
										other--;
									}
								}
								if (other < 0)
								{
									this.drawStringCenter(itemLine, 480, 294 + (row << 5) + offsetY);
									row++;
								}
							}
							idx++;
						}
					}
					// Advances every frame and is held at 4.
					app.btlaniTime++;
					if (app.btlaniTime > 4)
					{
						app.btlaniTime = 4;
					}
				}
			}
			// Pops the clip pushed before the member rows. -16385 clears bit 16384, so the name
			// layer is not drawn over the results.
			this.setClipPop();
			shared_data.draw_counter = 0;
			flg &= -16385;
			result |= 2048;
		}
		if ((flg & 4) != 0)
		{
			this.str_canvas_flush();
			int titleY = 45;
			// While menu_act_time is above 0, the menu is clipped from the top at 33 + 119 * (5 -
			// menu_act_time): time 5 gives 33 and time 1 gives 509. The hint moves down by the
			// same amount.
			if (app.menu_act_time > 0)
			{
				this.setClipPush();
				this.setClip(-gameSystem.screen_ofx, 17 + 119 * (5 - (int)app.menu_act_time) + 16, gameSystem.screen_width, 640 - (17 + 119 * (5 - (int)app.menu_act_time) + 16));
				titleY += 119 * (5 - (int)app.menu_act_time);
			}
			this.fillRectGradationRGB(-gameSystem.screen_ofx, 28, gameSystem.screen_width, 600, 127, 0, 70, 70, 0);
			// The side caps are widened with a percent scale of ((10 + screen_ofx) / 3 + 0.009) *
			// 100, truncated, so screen_ofx 80 gives 3000. A quotient of 29.999 still gives 3000.
			// The right cap scales by screen_width - 938 in the same way.
			this.draw_ptn_sub(app, 226, -gameSystem.screen_ofx, 17, (int)(((float)(10 + gameSystem.screen_ofx) / 3f + 0.009) * 100.0), 100, 0);
			this.draw_ptn_sub(app, 227, 938, 17, (int)(((float)(gameSystem.screen_width - 938) / 3f + 0.009) * 100.0), 100, 0);
			this.draw_ptn(app, 225, 10, 17);
			this.draw_ptn(app, 146, 382, 17);
			this.setFont(0, 24);
			this.__setColor(app, 16777215);
			this.drawStringCenter(app.menu_title, 480, 45);
			this.setFont(0, 12);
			// The first member in btl_act_que_tbl becomes show_chr for the status and list drawn
			// next. item_show_mode 1 lists items; any other value lists that member's skills.
			app.show_chr = (sbyte)shared_data.btl_act_que_tbl[0];
			this.party_stat_draw(app, -1, -1, 2, 0, 0);
			if (app.item_show_mode == 1)
			{
				this.menu_item_draw(app);
			}
			else
			{
				this.chr_skill_draw(app, 1);
			}
			// The flick hint appears only while sys_save[17] is 0, on two text lines in Japanese
			// and one in Chinese.
			if (shared_data.sys_save[17] == 0)
			{
				this.setFont(0, 6);
				this.__setColor(app, 16777215);
				this.draw_ptn(app, 194, 764 + disp_size_ofs, titleY + 12 - 8);
				if (gameSystem.japan)
				{
					this._drawString("を下にフリックで", 815 + disp_size_ofs, titleY + 2);
					this._drawString("メニューを閉じます", 815 + disp_size_ofs, titleY + 20);
				}
				else
				{
					this._drawString("轻划打开/关闭。            ", 815 + disp_size_ofs, titleY + 2);
				}
				this.setFont(0, 12);
			}
			this.draw_ptn_sub2(app, 194, 452, titleY - 17, 100, 80, 0, 100, (float)this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
			if (app.menu_act_time != 0)
			{
				this.setClipPop();
			}
			result |= 4;
		}
		// Arena layer: with selGrp non-zero, -1033 first clears bits 8 and 1024 (1032 = 1024 + 8).
		if ((flg & 262144) != 0)
		{
			if (app.selGrp != 0)
			{
				flg &= -1033;
			}
			this.tougijyou_draw(app);
			result |= 262144;
		}
		// Shop screen; shop_mode picks the currency shown in the header. Modes 0 and 1 show gold,
		// read by sint_get at scr_hensu 308. Mode 2 shows the count of item 313 and mode 3 the
		// count of item 250. Mode 4 shows scr_hensu[255] and mode 8 the points read at kakin_hensu
		// 0.
		if ((flg & 4096) != 0)
		{
			string[] shopVerbs = new string[]
			{
				"購入",
				"売却",
				"強化",
				"生成",
				"交換",
				string.Empty
			};
			// The title is noun + verb. Noun rows are indexed by shop_mode and then by
			// scr_hensu[303], and their lengths differ: scr_hensu[303] may be 0 or 1 in modes 0
			// and 1, up to 2 in modes 2 and 3, and up to 3 in mode 4, where lower indices give an
			// empty noun. Mode 8 uses a fixed title instead.
			string[][] shopNouns = new string[][]
			{
				new string[]
				{
					"道具の",
					"武具の"
				},
				new string[]
				{
					"アイテムの",
					"アイテムの"
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					"リングの"
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					"属性リングの"
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					string.Empty,
					"アイテムの"
				}
			};
			string[] eShopVerbs = new string[]
			{
				"购买 ",
				"出售  ",
				"升级     ",
				"打造    ",
				"交换商店    ",
				string.Empty
			};
			string[][] eShopNouns = new string[][]
			{
				new string[]
				{
					"道具   ",
					"防具        "
				},
				new string[]
				{
					"道具   ",
					"道具   "
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					"戒指   "
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					"能量戒指        "
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					string.Empty,
					"道具   "
				}
			};
			// Nine items per page in a 7-column grid of 110-px cells from (113, 88), so slot 8
			// lands at (223, 198). The walk starts at menu_idx_start and stops early at mnuMax.
			int pageMax = 9;
			int priceOfs = -18;
			int curFlag = 0;
			int idx;
			int step;
			string caption = string.Empty;
			this.fillRectGradationRGB(-gameSystem.screen_ofx, 0, gameSystem.screen_width, gameSystem.screen_height, 127, 0, 70, 70, 0);
			this.draw_ptn(app, 290, 420 + gameSystem.screen_ofx, 0);
			this.__setColor(app, 16777215);
			if (app.shop_mode == 0 || app.shop_mode == 1)
			{
				if (gameSystem.japan)
				{
					this._drawString("GOLD", 876 + gameSystem.screen_ofx, 10);
				}
				else
				{
					this._drawString("金币  ", 876 + gameSystem.screen_ofx, 10);
				}
				this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 842 + gameSystem.screen_ofx, 10);
			}
			else if (app.shop_mode == 3)
			{
				if (gameSystem.japan)
				{
					this._drawString("クリアリング所持数", 670 + gameSystem.screen_ofx, 10);
				}
				else
				{
					this._drawString("原戒         ", 670 + gameSystem.screen_ofx, 10);
				}
				this.draw_kazu_img(app, (int)this.get_have_item_num(app, 250, 1), 1, 940 + gameSystem.screen_ofx, 10, 0, 0);
			}
			else if (app.shop_mode == 2)
			{
				if (gameSystem.japan)
				{
					this._drawString("エナジストーン所持数", 670 + gameSystem.screen_ofx, 10);
				}
				else
				{
					this._drawString("能量石          ", 670 + gameSystem.screen_ofx, 10);
				}
				this.draw_kazu_img(app, (int)this.get_have_item_num(app, 313, 1), 1, 940 + gameSystem.screen_ofx, 10, 0, 0);
			}
			else if (app.shop_mode == 4)
			{
				if (gameSystem.japan)
				{
					this._drawString("コイン所持数", 670 + gameSystem.screen_ofx, 10);
				}
				else
				{
					this._drawString("战斗币         ", 670 + gameSystem.screen_ofx, 10);
				}
				this.draw_kazu_str(app, app.scr_hensu[255], 1, 940 + gameSystem.screen_ofx, 10);
			}
			else if (app.shop_mode == 8)
			{
				this._drawString("AGP", 910 + gameSystem.screen_ofx, 10);
				this.draw_kazu_str(app, this.sint_get(app, app.kakin_hensu, 0), 1, 895 + gameSystem.screen_ofx, 10);
			}
			this.setFont(0, 24);
			this.setHutiColor(app, 0);
			if (app.shop_mode == 8)
			{
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "特殊アイテムの購入", 92, 14, 4);
				}
				else
				{
					this.drawString_sub(app, "购买稀有道具       ", 92, 14, 4);
				}
			}
			else if (gameSystem.japan)
			{
				this.drawString_sub(app, shopNouns[(int)app.shop_mode][(int)app.scr_hensu[303]] + shopVerbs[(int)app.shop_mode], 92, 14, 4);
			}
			else
			{
				this.drawString_sub(app, eShopNouns[(int)app.shop_mode][(int)app.scr_hensu[303]] + eShopVerbs[(int)app.shop_mode], 92, 14, 4);
			}
			this.setFont(0, 12);
			this.__setColor(app, 6950912);
			int listIdx = app.menu_idx_start;
			int slot = 0;
			while (slot < pageMax && listIdx < (int)app.mnuMax)
			{
				// step holds the owned count here, drawn at the cell's lower right.
				step = this.get_have_item_num(app, app.shop_item_list[listIdx], 0);
				int iconX;
				int iconY;
				int cellX = (iconX = 113 + slot % 7 * 110);
				int cellY = (iconY = 88 + slot / 7 * 110);
				int icon;
				// Point-shop rows from 11 on take their icon from column 5 of kakin_item_para; all
				// other rows look it up in item_icon_tbl by item id.
				if (app.shop_mode == 8 && listIdx >= 11)
				{
					icon = (int)gameSystem.kakin_item_para[listIdx, 5];
				}
				else
				{
					icon = (int)gameSystem.item_icon_tbl[(int)app.shop_item_list[listIdx]];
				}
				int scale = 100;
				int alpha = 100;
				int keyW = 72;
				int keyH = 72;
				// The cursor's item is drawn at 130 percent and moved 11 px up and left, and its
				// touch area grows from 72 to 81 px. It pulses only when no dialog is open and
				// sys_save[19] is non-zero.
				if (listIdx == (int)app.menu_csr)
				{
					scale = 130;
					iconX -= 11;
					iconY -= 11;
					keyW += 9;
					keyH += 9;
					if (app.shop_sel_flg == 0 && shared_data.sys_save[19] != 0)
					{
						alpha = this.icade_col_par_get();
					}
				}
				// Dimmed to alpha 50 when the item cannot be taken now: a negative price, too
				// little gold, coins or points for the running total plus this price, or 99 owned
				// counting queued ones. Mode 3 also needs item 250 owned; mode 2 needs item 313,
				// an id below 257 and fewer than 99 of id + 3. Mode 8 limits by have_item_list at
				// the same row.
				if ((int)app.shop_price_list[listIdx] < 0 || (app.shop_mode == 0 && (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int)app.shop_price_list[listIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[listIdx], 0) + (int)app.shop_buy_num_list[listIdx] >= 99)) || (app.shop_mode == 3 && ((int)this.get_have_item_num(app, 250, 1) <= 0 || this.get_have_item_num(app, app.shop_item_list[listIdx], 0) >= 99)) || (app.shop_mode == 2 && (this.get_have_item_num(app, 313, 1) <= 0 || (int)app.shop_item_list[listIdx] >= 257 || this.get_have_item_num(app, (short)((int)app.shop_item_list[listIdx] + 3), 0) >= 99)) || (app.shop_mode == 4 && (app.scr_hensu[255] - (app.shop_all_price + (int)app.shop_price_list[listIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[listIdx], 0) + (int)app.shop_buy_num_list[listIdx] >= 99)) || (app.shop_mode == 8 && (this.sint_get(app, app.kakin_hensu, 0) - (app.shop_all_price + (int)app.shop_price_list[listIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[listIdx], 0) + (int)app.shop_buy_num_list[listIdx] >= (int)app.have_item_list[listIdx])))
				{
					alpha = 50;
				}
				// Icons are 72-px cells on a 73-px grid, 14 per row. Ids below 196 come from
				// all_img[22], the rest from all_img[8] after subtracting 196, so icon 30 sits at
				// (146, 146) and icon 200 at (292, 0).
				if (icon < 196)
				{
					this.SprReqSub(shared_data.all_img[22], iconX, iconY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, alpha);
				}
				else
				{
					icon -= 196;
					this.SprReqSub(shared_data.all_img[8], iconX, iconY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, alpha);
				}
				// Ids 70 to 301 also show scr_flg[590 + id] with a separator before the owned
				// count.
				if (app.shop_item_list[listIdx] >= 70 && app.shop_item_list[listIdx] < 302)
				{
					this.draw_kazu(app, app.scr_flg[590 + (int)app.shop_item_list[listIdx]], 1, cellX + 72 - 30, cellY + 50);
					this.draw_ptn_sub(app, 0, cellX + 72 - 16, cellY + 50, 50, 50, 0);
				}
				this.draw_kazu(app, (int)step, 1, cellX + 72, cellY + 50);
				if (app.shop_sel_flg == 0)
				{
					this.sys_key_req(12 + slot, iconX, iconY, keyW, keyH, 1, 2);
				}
				// Modes with a price (0, 1, 4 and 8) draw a currency icon: 209 by default, 224 for
				// mode 4 and 223 for mode 8. The price follows, or dashes when it is negative.
				if (app.shop_mode == 0 || app.shop_mode == 1 || app.shop_mode == 4 || app.shop_mode == 8)
				{
					icon = 209;
					if (app.shop_mode == 4)
					{
						icon = 224;
					}
					else if (app.shop_mode == 8)
					{
						icon = 223;
					}
					this.draw_ptn(app, icon, cellX - 14, cellY + 77);
					if ((int)app.shop_price_list[listIdx] >= 0)
					{
						this.draw_kazu(app, (int)app.shop_price_list[listIdx], 1, cellX + 72, cellY + 79);
					}
					else
					{
						this.minus_draw(app, cellX + 72, cellY + 79, 5, 0, 1);
					}
				}
				slot++;
				listIdx++;
			}
			// Page arrows, on touch keys 53 and 57, appear only when more than nine items exist.
			if ((int)app.mnuMax > pageMax)
			{
				int arrowW = this.get_ptn_width(app, 189);
				int arrowH = this.get_ptn_height(app, 189);
				this.draw_ptn(app, 189, 0 - disp_size_ofs, 197);
				this.sys_key_req(53, 0 - disp_size_ofs, 197, arrowW, arrowH, 1, 2);
				this.draw_ptn(app, 190, 874 + disp_size_ofs, 197);
				this.sys_key_req(57, 874 + disp_size_ofs, 197, arrowW, arrowH, 1, 2);
			}
			// Upgrade mode shows the cursor item's name and, for ids below 334, two description
			// lines taken from item_setumei_tbl at 2 * id and 2 * id + 1.
			if (app.shop_mode == 2 && (int)app.mnuMax > 0)
			{
				this.fillRectRGB(-gameSystem.screen_ofx, 300, gameSystem.screen_width, 80, -2147483648, 0, 1);
				this.__setColor(app, 16776704);
				if (gameSystem.japan)
				{
					this.drawStringCenter(gameSystem.item_nam_tbl[(int)app.shop_item_list[(int)app.menu_csr]], 480, 300);
				}
				else
				{
					this.drawStringCenter(gameSystem.e_item_nam_tbl[(int)app.shop_item_list[(int)app.menu_csr]], 480, 300);
				}
				this.__setColor(app, 16777215);
				if ((int)app.shop_item_list[(int)app.menu_csr] < 334)
				{
					int line = 0;
					while (line < 2)
					{
						if (gameSystem.japan)
						{
							this._code_drawString2(app, gameSystem.item_setumei_tbl[((int)app.shop_item_list[(int)app.menu_csr] << 1) + line], 480, 326 + line * 12, 0, 1);
						}
						else
						{
							this._code_drawString2(app, gameSystem.e_item_setumei_tbl[((int)app.shop_item_list[(int)app.menu_csr] << 1) + line], 480, 326 + line * 12, 0, 1);
						}
						line++;
					}
					this.__setColor(app, 16777215);
					this.setFont(0, 12);
				}
				this.draw_ptn(app, 193, 462, 380 + app.sysTim / 4 % 5 * 2);
			}
			this.fillRectRGB(-gameSystem.screen_ofx, 422, gameSystem.screen_width, 80, -2147483648, 0, 1);
			// The bottom band names the cursor item with its two description lines. In mode 8 at
			// the ownership limit, a warning replaces the description. Mode 2 names the upgraded
			// id + 3, or refuses for ids from 257. With nothing listed, only a nothing-to-upgrade
			// or nothing-to-sell line is shown.
			if ((int)app.mnuMax > 0)
			{
				if (app.shop_mode != 2)
				{
					if (app.shop_mode == 8 && this.get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) >= (int)app.have_item_list[(int)app.menu_csr])
					{
						this.__setColor(app, 16776704);
						this.drawStringCenter(app.menu_one_page_data[(int)app.menu_csr], 480, 422);
						this.__setColor(app, 16711680);
						if ((int)app.shop_item_list[(int)app.menu_csr] < 334)
						{
							if (gameSystem.japan)
							{
								this.drawStringCenter("所持限界数を超えるため購入する事が出来ません。", 480, 448);
								this.drawStringCenter("再度購入するには一定個数を売却または消費する必要があります。", 480, 472);
							}
							else
							{
								this.drawStringCenter("所持数量过多，无法再购入。                                           ", 480, 448);
								this.drawStringCenter("想继续购买请先将其使用或售出。                                                     ", 480, 472);
							}
						}
					}
					else
					{
						this.__setColor(app, 16776704);
						this.drawStringCenter(app.menu_one_page_data[(int)app.menu_csr], 480, 422);
						this.__setColor(app, 16777215);
						if ((int)app.shop_item_list[(int)app.menu_csr] < 334)
						{
							int line = 0;
							while (line < 2)
							{
								if (gameSystem.japan)
								{
									this._code_drawString2(app, gameSystem.item_setumei_tbl[((int)app.shop_item_list[(int)app.menu_csr] << 1) + line], 480, 448 + line * 12, 0, 1);
								}
								else
								{
									this._code_drawString2(app, gameSystem.e_item_setumei_tbl[((int)app.shop_item_list[(int)app.menu_csr] << 1) + line], 480, 448 + line * 12, 0, 1);
								}
								line++;
							}
							this.__setColor(app, 16777215);
							this.setFont(0, 12);
						}
					}
				}
				else
				{
					this.__setColor(app, 16776704);
					int itemNo = (int)app.shop_item_list[(int)app.menu_csr];
					if (itemNo >= 257)
					{
						this.__setColor(app, 16777215);
						if (gameSystem.japan)
						{
							this.drawStringCenter("強化できません。", 480, 448);
						}
						else
						{
							this.drawStringCenter("无法升级。          ", 480, 448);
						}
					}
					else
					{
						itemNo += 3;
						if (gameSystem.japan)
						{
							this.drawStringCenter(gameSystem.item_nam_tbl[itemNo], 480, 422);
						}
						else
						{
							this.drawStringCenter(gameSystem.e_item_nam_tbl[itemNo], 480, 422);
						}
						this.__setColor(app, 16777215);
						if (itemNo < 334)
						{
							int line = 0;
							while (line < 2)
							{
								if (gameSystem.japan)
								{
									this._code_drawString2(app, gameSystem.item_setumei_tbl[(itemNo << 1) + line], 480, 448 + line * 12, 0, 1);
								}
								else
								{
									this._code_drawString2(app, gameSystem.e_item_setumei_tbl[(itemNo << 1) + line], 480, 448 + line * 12, 0, 1);
								}
								line++;
							}
							this.__setColor(app, 16777215);
						}
					}
				}
				this.setFont(0, 12);
			}
			else
			{
				this.__setColor(app, 16777215);
				if (app.shop_mode == 2)
				{
					if (gameSystem.japan)
					{
						this.drawStringCenter("強化できるリングがありません。", 480, 240);
					}
					else
					{
						this.drawStringCenter("没有可以升级的戒指。                    ", 480, 240);
					}
				}
				else if (gameSystem.japan)
				{
					this.drawStringCenter("売却できる物がありません。", 480, 240);
				}
				else
				{
					this.drawStringCenter("没有可以卖的东西。                ", 480, 240);
				}
			}
			this.setFont(0, 12);
			// shop_sel_flg drives the dialog: 9 asks to make the cursor item and 3 to upgrade it
			// into id + 3. Other values below 11 open the quantity dialog. 11 and above show a
			// finished message, with the resulting item id held in shop_all_price. The yes and no
			// buttons follow selAsk.
			if (app.shop_sel_flg != 0)
			{
				if (app.shop_sel_flg == 9 || app.shop_sel_flg == 3)
				{
					this.window_draw3(app, 80, 160, 800, 240, 8);
					this.__setColor(app, 16777215);
					if (app.shop_sel_flg == 9)
					{
						if (gameSystem.japan)
						{
							caption = string.Format("{0}を生成しますか？", gameSystem.item_nam_tbl[(int)app.shop_item_list[(int)app.menu_csr]]);
						}
						else
						{
							caption = string.Format("要打造 {0} 吗？ ", gameSystem.e_item_nam_tbl[(int)app.shop_item_list[(int)app.menu_csr]]);
						}
					}
					else if (gameSystem.japan)
					{
						caption = string.Format("{0}に強化しますか？", gameSystem.item_nam_tbl[(int)(app.shop_item_list[(int)app.menu_csr] + 3)]);
					}
					else
					{
						caption = string.Format("要升级 {0} 吗？  ", gameSystem.e_item_nam_tbl[(int)(app.shop_item_list[(int)app.menu_csr] + 3)]);
					}
					this.drawStringCenter(caption, 480, 188);
					for (int btn = 0; btn < 2; btn++)
					{
						int btnAlpha = 100;
						if (btn == (int)app.selAsk && shared_data.sys_save[19] != 0)
						{
							btnAlpha = this.icade_col_par_get();
						}
						this.draw_menu_icon_button(app, 198 + btn, 280 + btn * 300, 260, 100, 0 + btn, btnAlpha, 0, 0, 0, 0);
					}
				}
				else if (app.shop_sel_flg < 11)
				{
					priceOfs = 0;
					this.window_draw3(app, 80, 140, 800, 280, 8);
					this.__setColor(app, 16777215);
					if (app.shop_mode == 8)
					{
						if (gameSystem.japan)
						{
							caption = "いくつ購入しますか？";
						}
						else
						{
							caption = "购买多少？    ";
						}
					}
					else if (gameSystem.japan)
					{
						caption = string.Format("いくつ{0}しますか？", shopVerbs[(int)app.shop_mode]);
					}
					else
					{
						caption = string.Format("购买多少？    ", eShopVerbs[(int)app.shop_mode]);
					}
					this.drawStringCenter(caption, 480, 170);
					this.draw_kazu_img(app, (int)app.shop_buy_num_list[(int)app.menu_csr], 1, 480, 226, 0, 2);
					if (app.shop_mode == 0 || app.shop_mode == 1)
					{
						if (gameSystem.japan)
						{
							this._drawString("合計", 364, 338);
							this._drawString("GOLD", 532, 338);
						}
						else
						{
							this._drawString("总计：    ", 364, 338);
							this._drawString("金币  ", 532, 338);
						}
					}
					else if (app.shop_mode == 4)
					{
						if (gameSystem.japan)
						{
							this._drawString("合計", 364, 338);
							this._drawString("コイン", 532, 338);
						}
						else
						{
							this._drawString("总计：    ", 354, 338);
							this._drawString("战斗币         ", 492, 338);
							priceOfs = -35;
						}
					}
					else if (app.shop_mode == 8)
					{
						if (gameSystem.japan)
						{
							this._drawString("合計", 364, 338);
							this._drawString("AGP", 532, 338);
						}
						else
						{
							this._drawString("总计：    ", 364, 338);
							this._drawString("AGP", 532, 338);
						}
					}
					this.draw_kazu_str(app, app.shop_all_price, 1, 508 + priceOfs, 338);
					this.__setColor(app, 16777215);
					if (app.shop_sel_flg < 11)
					{
						// Minus buttons, drawn from idx 1 (-1 at x 269) down to idx 0 (-10 at x
						// 99). None is drawn when the quantity is 1 or less; -10 needs 11 or more
						// and never appears in mode 8. In mode 8 the step is 7 -
						// have_item_list[menu_csr] below row 11 and 100 minus it from there. The
						// selected button (selMnu 0 or 1) gets cursor flag 8256, the others 32.
						idx = 1;
						while (idx >= 0)
						{
							step = 10 - idx * 9;
							if (app.shop_mode == 8)
							{
								if ((int)app.menu_csr < 11)
								{
									step = (int)(7 - app.have_item_list[(int)app.menu_csr]);
								}
								else
								{
									step = (int)(100 - app.have_item_list[(int)app.menu_csr]);
								}
							}
							if (idx == 0 && ((int)app.shop_buy_num_list[(int)app.menu_csr] < 11 || app.shop_mode == 8))
							{
								break;
							}
							if (idx == 1 && (int)app.shop_buy_num_list[(int)app.menu_csr] <= step)
							{
								break;
							}
							int width = 160;
							curFlag = 32;
							if (idx == (int)app.selMnu)
							{
								curFlag = 8256;
							}
							this.draw_win_cur_area(app, 99 + idx * 170, 216, width, 70, curFlag, 12 + idx);
							this.drawStringCenter("-" + step, 179 + idx * 170, 238);
							idx--;
						}
						// Plus buttons: +1 at x 530 and +10 at x 700, on keys 14 and 15 and selMnu
						// 2 and 3. Mode 8 shows only the first, with its own step, and modes 2 and
						// 3 show none.
						for (idx = 0; idx < 2; idx++)
						{
							listIdx = 1 + idx * 9;
							int plusOn = 0;
							step = listIdx;
							if (app.shop_mode == 8)
							{
								if (idx > 0)
								{
									break;
								}
								if ((int)app.menu_csr < 11)
								{
									step = (int)(7 - app.have_item_list[(int)app.menu_csr]);
								}
								else
								{
									step = (int)(100 - app.have_item_list[(int)app.menu_csr]);
								}
							}
							if (app.shop_mode == 0)
							{
								plusOn = 1;
							}
							else if (app.shop_mode == 1)
							{
								plusOn = 1;
							}
							else if (app.shop_mode == 4)
							{
								plusOn = 1;
							}
							else if (app.shop_mode == 8)
							{
								plusOn = 1;
							}
							if (plusOn != 0)
							{
								int width = 160;
								curFlag = 32;
								if (idx + 2 == (int)app.selMnu)
								{
									curFlag = 8256;
								}
								this.draw_win_cur_area(app, 530 + idx * 170, 216, width, 70, curFlag, 14 + idx);
								this.drawStringCenter("+" + step, 610 + idx * 170, 238);
							}
						}
						this.setFont(0, 24);
						// Cancel and confirm buttons use keys 16 and 17 and are highlighted for
						// selMnu 4 and 5. The confirm label is the shop's verb, or a fixed buy
						// label in mode 8.
						for (idx = 0; idx < 2; idx++)
						{
							int winFlag = 4;
							if (idx + 4 == (int)app.selMnu)
							{
								winFlag |= 8192;
							}
							this.window_draw3(app, 97 + idx * 520, 317, -1, -1, winFlag);
							this.sys_key_req(16 + idx, 97 + idx * 520, 317, this.get_ptn_width(app, 233), this.get_ptn_height(app, 233), 1, 2);
							if (idx == 0)
							{
								if (gameSystem.japan)
								{
									caption = "キャンセル";
								}
								else
								{
									caption = "取消    ";
								}
							}
							else if (app.shop_mode == 8)
							{
								if (gameSystem.japan)
								{
									caption = "購入";
								}
								else
								{
									caption = "购买 ";
								}
							}
							else if (gameSystem.japan)
							{
								caption = shopVerbs[(int)app.shop_mode];
							}
							else
							{
								caption = eShopVerbs[(int)app.shop_mode];
							}
							this.drawStringCenter(caption, 217 + idx * 520, 335);
						}
						this.setFont(0, 12);
					}
				}
				else
				{
					this.window_draw3(app, 80, 160, 800, 240, 8);
					this.__setColor(app, 16777215);
					if (app.shop_sel_flg == 7)
					{
						if (gameSystem.japan)
						{
							caption = string.Format("{0}を生成しました｡", gameSystem.item_nam_tbl[(int)app.shop_all_price]);
						}
						else
						{
							caption = string.Format("打造了 {0} ！   ", gameSystem.e_item_nam_tbl[(int)app.shop_all_price]);
						}
					}
					else if (app.shop_sel_flg == 11)
					{
						if (gameSystem.japan)
						{
							caption = string.Format("{0}に強化しました｡", gameSystem.item_nam_tbl[(int)app.shop_all_price]);
						}
						else
						{
							caption = string.Format("升级了 {0} ！    ", gameSystem.e_item_nam_tbl[(int)app.shop_all_price]);
						}
					}
					this.drawStringCenter(caption, 480, 268);
					this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
					this.sys_key_req(0, -gameSystem.screen_ofx, 0, gameSystem.screen_width, 640, 1, 2);
				}
			}
			// One party status panel at (8, 502). Then, for items whose item_dat_tbl column 0 has
			// any bit of 263, one comparison per party member, 154 px apart. The type is 3 for ids
			// from 250 with bit 128 set, 2 for other ids from 250, 1 for ids from 190, and 0 below
			// that.
			this.ply_stat_one_draw_sub(app, 8, 502, 7);
			if ((int)app.mnuMax > 0 && (int)app.shop_item_list[(int)app.menu_csr] < 302 && (gameSystem.item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 263) != 0)
			{
				for (slot = 0; slot < (int)app.player_max; slot++)
				{
					int equipType = 0;
					if ((int)app.shop_item_list[(int)app.menu_csr] >= 250)
					{
						if ((gameSystem.item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 128) != 0)
						{
							equipType = 3;
						}
						else
						{
							equipType = 2;
						}
					}
					else if ((int)app.shop_item_list[(int)app.menu_csr] >= 190)
					{
						equipType = 1;
					}
					this.soubi_para_draw(app, (int)app.scr_hensu[269 + slot], (int)app.shop_item_list[(int)app.menu_csr], 8 + slot * 154, 502, equipType);
				}
			}
			result |= 4096;
		}
		if ((flg & 16777216) != 0)
		{
			// Portraits are drawn from slot 2 down to 0, so slot 0 ends on top. A slot with bupImg
			// of 1 or more draws all of image 4 at its position. Otherwise the pattern in bupNum
			// is drawn at x + screen_ofx, with eye and mouth patterns laid over it at face_pos_tbl
			// offsets for the slot's character.
			for (int bust = 2; bust >= 0; bust--)
			{
				if ((int)app.bupNum[bust] != 0)
				{
					int ptnOfs = 0;
					int bupX = (int)app.bupPosX[bust];
					int bupY = (int)app.bupPosY[bust];
					if (app.bupImg[bust] >= 1)
					{
						this._drawImageNum(app, 4, bupX, bupY);
					}
					else
					{
						bupX += gameSystem.screen_ofx;
						this.draw_ptn(app, (int)app.bupNum[bust] + ptnOfs, bupX, bupY);
						int eyePtn = -1;
						int mouthPtn = -1;
						// bupCnt cycles 0 to 157, one step per frame. In the last eight frames the
						// eye alternates every four frames between bupNum + 2 (150 to 153) and
						// bupNum + 3 (154 to 157), plus 3 per face_type. At other times face_type
						// above 0 holds bupNum + 4 + (face_type - 1) * 3, and face_type 0 draws no
						// eye.
						if ((int)app.bupCnt[bust] >= 150)
						{
							eyePtn = (int)(app.bupNum[bust] + 2 + (int)((app.bupCnt[bust] - 150) / 4) % 2);
							if ((int)app.face_type > 0)
							{
								eyePtn += (int)app.face_type * 3;
							}
						}
						else if ((int)app.face_type > 0)
						{
							eyePtn = (int)(app.bupNum[bust] + 4 + ((int)app.face_type - 1) * 3);
						}
						if (eyePtn >= 0)
						{
							// Eye ids 592 to 605 are drawn as three patterns, offset 0, 91 and 92
							// px. Ids 592 and 593 use base 620 with step 2; the rest use 626 + 9
							// per group of three with step 3. So 593 draws 621, 623 and 625, and
							// 597 draws 635, 638 and 641.
							if (eyePtn >= 592 && eyePtn <= 605)
							{
								int eyeSub;
								int eyeStep;
								int eyeBase;
								if (eyePtn >= 594)
								{
									eyeSub = (eyePtn - 594) % 3;
									eyeStep = 3;
									eyeBase = 626 + (eyePtn - 594) / 3 * 9;
								}
								else
								{
									eyeSub = eyePtn - 592;
									eyeStep = 2;
									eyeBase = 620;
								}
								this.draw_ptn(app, eyeBase + eyeSub, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0], bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
								this.draw_ptn(app, eyeBase + eyeStep + eyeSub, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0] + 91, bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
								this.draw_ptn(app, eyeBase + eyeStep * 2 + eyeSub, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0] + 92, bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
							}
							else if (eyePtn >= 754 && eyePtn <= 767)
							{
								int eyeSub;
								int eyeStep;
								int eyeBase;
								if (eyePtn >= 756)
								{
									eyeSub = (eyePtn - 756) % 3;
									eyeStep = 3;
									eyeBase = 786 + (eyePtn - 756) / 3 * 6;
								}
								else
								{
									eyeSub = eyePtn - 754;
									eyeStep = 2;
									eyeBase = 782;
								}
								this.draw_ptn(app, eyeBase + eyeSub, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0], bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
								this.draw_ptn(app, eyeBase + eyeStep + eyeSub, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0] + 12, bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
							}
							else
							{
								this.draw_ptn(app, eyePtn, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][0], bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][1]);
							}
						}
						// While text is still being put out and tere_type is 0, the mouth cycles
						// every 3 sysTim ticks as bupNum + 5 + mouth_type * 3 + phase. With
						// mouth_type 0, phase 0 draws nothing and phases 1 and 2 give bupNum + 6
						// and + 7. After the text, a mouth_type above 0 holds bupNum + 6 +
						// (mouth_type - 1) * 3.
						if ((int)app.scr_msg_put_cnt < (int)app.scr_msg_cnt_max && (int)app.tere_type == 0)
						{
							if ((int)app.mouth_type > 0 || app.sysTim / 3 % 3 != 0)
							{
								mouthPtn = (int)(app.bupNum[bust] + 5 + (int)app.mouth_type * 3) + app.sysTim / 3 % 3;
							}
						}
						else if ((int)app.mouth_type > 0)
						{
							mouthPtn = (int)(app.bupNum[bust] + 6 + ((int)app.mouth_type - 1) * 3);
						}
						if (mouthPtn >= 0)
						{
							this.draw_ptn(app, mouthPtn, bupX + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][2], bupY + (int)gameSystem.face_pos_tbl[(int)app.bupChr[bust]][3]);
						}
						app.bupCnt[bust] += 1;
						if ((int)app.bupCnt[bust] >= 158)
						{
							app.bupCnt[bust] = 0;
						}
					}
				}
			}
		}
		// Drawn for bit 8 or whenever scr_msg_win_put_flg is set: a centred box when
		// scr_tbox_msg_flg is set, otherwise the bottom window at y 458. yad_plate_flg adds the
		// gold plate, and value 1 also fills the area above the window with a gradient.
		if ((flg & 8) != 0 || app.scr_msg_win_put_flg != 0)
		{
			if (app.scr_tbox_msg_flg != 0)
			{
				this.window_draw3(app, 80, 160, 800, 240, 8);
			}
			else
			{
				this.msg_window_draw(app, 0 - gameSystem.screen_ofx, 458, 0);
			}
			if (app.yad_plate_flg != 0)
			{
				if (app.yad_plate_flg == 1)
				{
					this.fillRectGradationRGB(-gameSystem.screen_ofx, 0, gameSystem.screen_width, 458, 127, 0, 70, 70, 0);
				}
				this.draw_ptn(app, 290, 420 + gameSystem.screen_ofx, 0);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this._drawString("GOLD", 876 + gameSystem.screen_ofx, 10);
				}
				else
				{
					this._drawString("金币  ", 876 + gameSystem.screen_ofx, 10);
				}
				this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 842 + gameSystem.screen_ofx, 10);
			}
			// The text of the message goes into its window.
			flg |= 33554432;
			result |= 8;
		}
		if ((flg & 33554432) != 0)
		{
			this.scr_msg_draw(app);
			// ORing in cptDrw lets bits kept there switch on the layers tested after this one
			// (16384, 32768 and 32). Layers already passed in this call, the portraits included,
			// are not affected.
			flg |= app.cptDrw;
			result |= 33554432;
		}
		if ((flg & 16384) != 0)
		{
			this.scr_name_draw(app);
			result |= 16384;
		}
		if ((flg & 32768) != 0)
		{
			// Four lines of any_str, one fontHeight apart from y 186. The bobbing arrow shows when
			// efe_draw_flg is 0 or has bit 128 set.
			for (int line = 0; line < 4; line++)
			{
				this._code_drawString(app, app.any_str[line], 0, 65535, 255, 186 + line * (int)app.fontHeight, 0, 65535);
			}
			if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
			{
				this.draw_ptn(app, 196, 922, 570 + app.sysTim / 4 % 5);
			}
			result |= 32768;
		}
		if ((flg & 32) != 0 && app.kakin_shop_flg == 0)
		{
			// Second half of the menu layer. It pops one clip level whenever menu_act_time is
			// non-zero, then redraws the title strip shifted down by 119 px per step. A negative
			// menu_act_time gives 119 * -menu_act_time and a positive one 119 * (5 -
			// menu_act_time); the title and hint move the same distance.
			int titleY = 45;
			if (app.menu_act_time != 0)
			{
				this.setClipPop();
			}
			if (app.menu_act_time < 0)
			{
				int slide = (int)(119 * app.menu_act_time * -1);
				this.draw_ptn_sub(app, 226, -gameSystem.screen_ofx, 17 + slide, (int)(((float)(10 + gameSystem.screen_ofx) / 3f + 0.009) * 100.0), 100, 0);
				this.draw_ptn_sub(app, 227, 938, 17 + slide, (int)(((float)(gameSystem.screen_width - 938) / 3f + 0.009) * 100.0), 100, 0);
				this.draw_ptn(app, 225, 10, 17 + slide);
				this.draw_ptn(app, 146, 382, 17 + slide);
				titleY += slide;
			}
			else if (app.menu_act_time > 0)
			{
				int slide = 119 * (5 - (int)app.menu_act_time);
				this.draw_ptn_sub(app, 226, -gameSystem.screen_ofx, 17 + slide, (int)(((float)(10 + gameSystem.screen_ofx) / 3f + 0.009) * 100.0), 100, 0);
				this.draw_ptn_sub(app, 227, 938, 17 + slide, (int)(((float)(gameSystem.screen_width - 938) / 3f + 0.009) * 100.0), 100, 0);
				this.draw_ptn(app, 225, 10, 17 + slide);
				this.draw_ptn(app, 146, 382, 17 + slide);
				titleY += slide;
			}
			// mnuFlg bit 1048576 hides the title text. With selMnu 9 in selGrp 4, a page number
			// out of 2 is shown as selOptSta / 6 + 1, so selOptSta 6 reads 2/2.
			if ((shared_data.mnuFlg & 1048576) == 0)
			{
				this.setFont(0, 24);
				this.__setColor(app, 16777215);
				this.drawStringCenter(app.menu_title, 480, titleY);
				this.setFont(0, 12);
				if (shared_data.sys_save[17] == 0)
				{
					this.setFont(0, 6);
					this.draw_ptn(app, 194, 764 + disp_size_ofs, titleY + 12 - 8);
					if (gameSystem.japan)
					{
						this._drawString("を下にフリックで", 815 + disp_size_ofs, titleY + 2);
						this._drawString("メニューを閉じます", 815 + disp_size_ofs, titleY + 20);
					}
					else
					{
						this._drawString("划动打开菜单。            ", 815 + disp_size_ofs, titleY + 2);
					}
					this.setFont(0, 12);
				}
				this.draw_ptn_sub2(app, 194, 452, titleY - 17, 100, 80, 0, 100, (float)this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
				if (app.selMnu == 9 && app.selGrp == 4)
				{
					this.drawStringCenter(string.Empty + (app.selOptSta / 6 + 1) + "/" + 2, 660, titleY + 5);
				}
			}
		}
		// Counts down once per call and stops at 0.
		if (app.mini_map_wait > 0)
		{
			app.mini_map_wait -= 1;
		}
		result |= app.clrDrw;
		app.clrDrw = 0;
		return result;
	}
}
