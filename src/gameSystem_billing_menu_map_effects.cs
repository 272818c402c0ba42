/*
 * Draws the point-purchase menu and prepares its save step, keeps the point balance, and runs a
 * pool of up to 400 map overlay effects, plus the title screen and two small lookups.
 * kakin_menu_draw chooses what to draw from selSys, selGrp, selItm and selAsk;
 * kakin_menu_save_init leaves for the save menu, and when called from inside the shop it sets
 * kakin_shop_flg to 2, so kakin_menu_draw then stops after the background and balance.
 * map_top_obj_init clears the pool and calls map_top_obj_chk, which uses the map number in
 * scr_hensu[299] and the player position to decide whether effects run and of which type.
 * map_top_obj_draw then spawns effects on a frame timer, moves them and draws them every frame,
 * while map_top_obj_wind_set and map_top_obj_ofs_add adjust drift and scrolling. Pooled positions
 * are stored multiplied by 65535.
 */
using UnityEngine;

public partial class gameSystem
{
	string[] ask_str = { "は　い", "いいえ" };	// the answers of the point menu's questions
	/// <summary>
	/// Cleared while the overlay effects and the title background are drawn, and set again
	/// afterwards.
	/// </summary>
	bool clip_enable_flg;
	/// <summary>
	/// Yes and No for the non-Japanese text, in the same order as ask_str, so selAsk 0 is yes and 1
	/// is no.
	/// </summary>
	string[] e_ask_str = { "是", "否" };
	/// <summary>
	/// Tint colour for the type 2 effect, indexed by map number minus one.
	/// </summary>
	int[] kumo2_col_tbl;
	/// <summary>
	/// Animation for the type 2 effect: [variant, channel, k], where k 0 and 1 are the two end
	/// values and k 2 is the period in frames. Channel 0 drives alpha, channel 1 vertical scale and
	/// channel 2 horizontal scale, both scales in percent.
	/// </summary>
	int[,,] kumo2_ctrl_tbl;
	// By map - 1: the top effect type, then the scroll stop areas that show it (none: the town shows nothing).
	short[][] top_obj_make_area_tbl = { new short[] { 0 } };
	// Falling leaves (rows 0-7, type 0) and the type 2 effect (rows 8-15): start x, first pattern (of three), x speed, y speed (16.16).
	int[,] top_obj_make_tbl = {
		{ 60, 222, 32768, 65535 },
		{ 180, 222, -32768, 65535 },
		{ 300, 222, 32768, 65535 },
		{ 420, 222, -32768, 65535 },
		{ 540, 222, 32768, 65535 },
		{ 660, 222, -32768, 65535 },
		{ 780, 222, 32768, 65535 },
		{ 900, 222, -32768, 65535 },
		{ 1020, 222, 32768, 65535 },
		{ 1140, 222, -32768, 65535 },
		{ 1260, 222, 32768, 65535 },
		{ 1380, 222, -32768, 65535 },
		{ 1500, 222, 32768, 65535 },
		{ 1620, 222, -32768, 65535 },
		{ 1740, 222, 32768, 65535 },
		{ 1860, 222, -32768, 65535 },
	};
	// Snow areas of the field, x0, y0, x1, y1 in pixels: none.
	int[,] world_snow_area_tbl = new int[0, 4];
	/// <summary>
	/// Draws one frame of the point menu. selSys 0 is the top list and its help text; selSys 1 is
	/// the screen for the chosen entry selGrp, with selItm choosing the step inside the item shop
	/// and selAsk the highlighted answer.
	/// </summary>
	void kakin_menu_draw(gameSystem.GameLib app)
	{
		int		i, j;
		int		init_add = 0;
		int		flg, max_num, wy;

		string[] itemstr = new string[]{
			"アイテムを購入する",
			"ポイントを購入する",
			"ポイント情報の更新",
			"レビューを投稿する"
		};
		string[] msgstr = new string[]{
			"ＡＧＰ（アルファディアジェネシスポイント）を",
			"使用してアイテムを購入します。",
			"セーブすると情報が保存されます。",
			"データ保存後、購入画面へ移行します。",
			"ポイントの購入は有料コンテンツです。",
			"",
			"データ保存後､情報取得の通信を実行します。",
			"未反映分のポイントをアプリへ反映させます。",
			"",
			"Google Playにアクセスします。",
			"",
			""
		};
		string[] reviewstr = new string[]{
			"レビューを書く",
			"戻る"
		};
		
		string[] itemstr_e = new string[]{
			"购买道具    ",
			"购买 AGP    ",
			"更新 AGP 的情报       ",
			"写篇反馈          "
		};
		string[] msgstr_e = new string[]{
			"使用 AGP 购买道具。                                    ",
			"点击该选项进入特殊商店。                                   ",
			"",
			"联网购买 AGP。                                     ",
			"购买 AGP 需要付款。                              ",
			"",
			"在此处显示已购买的 AGP。                               ",
			"向App Store写篇反馈。                                  ",
			"",
			"Write a review on Google Play.",
			"",
			""
		};
		string[] reviewstr_e = new string[]{
			"写篇反馈          ",
			"  返回  "
		};
		
		//菜单背景
		if (app.selSys == 0) {
			// Below 458 px the top list keeps a message window. It is used when the shop was
			// entered from the app with no other menu open, or when kakin_shop_flg is 1; otherwise
			// the gradient fills the whole screen.
			if ((app.kakin_shop_flg == 0 && shared_data.mnuFlg == 0)
					|| app.kakin_shop_flg == 1) {
				fillRectGradationRGB (0 - screen_ofx, 0, screen_width, 458, 127, 0, 70, 70, 0);
				msg_window_draw (app, 0 - screen_ofx, 458, 0);
			} else {
				fillRectGradationRGB (0 - screen_ofx, 0, screen_width, screen_height, 127, 0, 70, 70, 0);
			}
		} else {
			fillRectGradationRGB (0 - screen_ofx, 0, screen_width, screen_height, 127, 0, 70, 70, 0);
		}

		// When scr_hensu[277] is 9, the icon and the balance are not shown.
		if (app.scr_hensu [277] != 9) {
			draw_ptn (app, 290, 420 + screen_ofx, 0); //AGPアイコン

			__setColor (app, 0xffffff);

			_drawString ("AGP ", 910 + screen_ofx, 10); /* ＡＧＰ */
			// Slot 0 of kakin_hensu holds the current balance, read through sint_get.
			draw_kazu_str (app, sint_get (app, app.kakin_hensu, 0), 1, 895 + screen_ofx, 10);
		}

		// Once another menu has taken over (mnuFlg set while in app mode, or kakin_shop_flg at 2
		// or 3), only the background and balance are drawn.
		if (app.kakin_shop_flg == 0 && shared_data.mnuFlg != 0
				|| ((app.kakin_shop_flg == 2) || (app.kakin_shop_flg == 3))) {
			return;
		}

		// The list has three entries, plus the review entry when crack_flg is 0. The extra entry
		// also narrows the row spacing from KEY_ALL_WORK_IDX to KEY_ALL_WORK_IDX - KEY_DIR_18 so
		// four rows fit.
		if (app.selSys == 0) {
			max_num = 3;
			if (shared_data.crack_flg == 0) {
				max_num = 4;
				init_add = KEY_DIR_18;
			}

			for (i = 0; i < max_num; i++) {
				wy = 80 + i * (KEY_ALL_WORK_IDX - init_add);
				j = KEY_DIR_20;
				flg = 1;
				__setColor (app, 0xffffff);
				// The selected row gets yellow text with a black border (flag bit 0x04) and frame
				// style 8256; other rows use white and KEY_DIR_20.
				if (i == app.selGrp) {
					j = 8256;
					__setColor (app, 0xffff00);
					setHutiColor (app, 0x000000);
					flg |= 0x04;
				}
				draw_win_cur_area (app, 138, wy, 684, 80, j, KEY_DIR_0 + i);

				// At 11400 points or more, the point-buying entry is drawn in another colour, and
				// the help text below is replaced by the limit message.
				if (i == 1 && sint_get (app, app.kakin_hensu, 0) >= 11400) {
					__setColor (app, 9737364);
				}

				drawString_sub (app, ((japan == true) ? itemstr[i] : itemstr_e [i]), 480, wy + 28, flg);
			}

			setFont (0, 36);
			__setColor (app, 0xffffff);
			if (app.selGrp == 1 && sint_get (app, app.kakin_hensu, 0) >= 11400) {
				if (japan) {
					_drawString ("ＡＧＰ（アルファディアジェネシスポイント）の所持制限を", 40, 470);
					_drawString ("超えています。ポイントを消費した後、新たにポイントを", 40, 518);
					_drawString ("ご購入ください。", 40, 566);
				} else {			
					_drawString ("你的 AGP 太多啦！                                     ", 40, 470);
					_drawString ("请在购买前花掉一部分。                                    ", 40, 518);
				}
			} else {
				drawString_sub (app, ((japan == true) ? msgstr [app.selGrp * 3] : msgstr_e [app.selGrp * 3]), 40, 470, 0);
				
				flg = 0;
				// For every entry except item buying, the second and third help lines are drawn
				// red with a black border.
				if (app.selGrp != 0) {	
					__setColor (app, 0xff0000);
					setHutiColor (app, 0x000000);
					flg = 0x04;
				}
				drawString_sub (app, ((japan == true) ? msgstr [app.selGrp * 3 + 1] : msgstr_e [app.selGrp * 3 + 1]), 40, 470 + 48, flg);
				drawString_sub (app, ((japan == true) ? msgstr [app.selGrp * 3 + 2] : msgstr_e [app.selGrp * 3 + 2]), 40, 470 + 48 * 2, flg);
			}
			setFont (0, KEY_DIR_12);
		} else if (app.selSys == 1) {
			// Item shop steps by selItm: 0 is the intro with one button, 1 is buy or leave, 5 asks
			// whether to save, and 6 reports the cancel. Other values draw only the background.
			if (app.selGrp == 0) { /* アイテムを購入する */
				if (app.selItm == 0) { /* 開店*/
					__setColor (app, 0xffffff);
					if (japan) {
						drawStringCenter ("ポイントでの買い物終了後", 480, 200);
						drawStringCenter ("データのセーブが必要となります｡", 480, 200 + 24); /* ポイントでの買い物終了後 */
					} else {
						drawStringCenter ("购买后需要保存。                               ", 480, 200);
					}		
					
					wy = 8256;
					draw_win_cur_area (app, 138, 320, 684, 80, wy, 12);
					__setColor (app, 0xffff00);
					setHutiColor (app, 0x000000);
					if (japan) {
						drawString_sub (app, "買い物画面へ進む", 480, 348, 5); /*買い物画面へ進む*/
					} else {
						drawString_sub (app, "进入购买画面                        ", 480, 348, 5);
					}
				} else if (app.selItm == 1) { /* アイテム購入/買い物終了 */
					string[] itemsel = new string[]{ "アイテム購入", "買い物終了" }; /* アイテム購入/買い物終了 */
					
					string[] itemsel_e = new string[]{ "购买道具       ", "离开           " }; /* アイテム購入/買い物終了 */
					
					// Each choice is an 80 px high frame, 90 px below the previous one, with its
					// text 28 px below the frame top.
					for (i = 0; i < 2; i++) {
						flg = 1;
						j = KEY_DIR_20;
						__setColor (app, 0xffffff);
						if (app.selAsk == i) {
							__setColor (app, 0xffff00);
							setHutiColor (app, 0x000000);
							j = 8256;
							flg |= 0x04;
						}
						draw_win_cur_area (app, 138, 270 + i * 90, 684, 80, j, KEY_DIR_0 + i);
						
						if (japan) {
							drawString_sub (app, itemsel [i], 480, 298 + i * 90, flg);
						} else {
							drawString_sub (app, itemsel_e [i], 480, 298 + i * 90, flg);
						}
					}
				} else if (app.selItm == 5) { /* 質問：セーブしますか？ */
					__setColor (app, 0xffffff);
					if (japan) {
						drawStringCenter ("現在のデータをセーブします｡", 480, 150);
						drawStringCenter ("｢いいえ｣を選ぶと購入結果は", 480, 280);
						drawStringCenter ("全てキャンセルされます。　", 480, 280 + 24);
					} else {
						drawStringCenter ("要保存当前的游戏数据吗？               ", 480, 150);
						drawStringCenter ("点击“否”取消之前的购买操作。                                 ", 480, 280);
					}
					
					for (i = 0; i < 2; i++) {
						flg = 1;
						j = KEY_DIR_20;
						__setColor (app, 0xffffff);
						if (app.selAsk == i) {
							__setColor (app, 0xffff00);
							setHutiColor (app, 0x000000);
							j = 8256;
							flg |= 0x04;
						}
						draw_win_cur_area (app, 138, 370 + i * 90, 684, 80, j, KEY_DIR_0 + i);
						
						if (japan) {
							drawString_sub (app, ask_str [i], 480, 398 + i * 90, flg);
						} else {
							drawString_sub (app, e_ask_str [i], 480, 398 + i * 90, flg);
						}
					}
				} else if (app.selItm == 6) {
					__setColor (app, 0xffffff);
					if (japan) {
						drawStringCenter ("データのセーブを", 480, 150);
						drawStringCenter ("キャンセルしました｡", 480, 150 + 24);
					} else {
						drawStringCenter ("已取消保存。             ", 480, 150);
					}
					__setColor (app, 0xffff00);
					setHutiColor (app, 0x000000);
					flg = 5;
					if (japan) {
						drawString_sub (app, "アイテムの購入は", 480, 250, flg);
						drawString_sub (app, "キャンセルされました｡", 480, 250 + 24, flg);
					} else {
						drawString_sub (app, "已取消购买。                 ", 480, 250, flg);
					}
					
					draw_win_cur_area (app, 138, 420, 684, 80, 8256, 12);
					__setColor (app, 0xffff00);
					setHutiColor (app, 0x000000);
					if (japan) {
						drawString_sub (app, "購入選択画面に戻る", 480, 448, 5);
					} else {
						drawString_sub (app, "回到选择界面                    ", 480, 448, 5);
					}
				}
			} else if (app.selGrp == 1) { /* ポイントを購入する */
				__setColor (app, 0xffffff);

				if (japan) {
					drawStringCenter ("ポイントを購入するには､通信を行い", 480, 88);
					drawStringCenter ("購入画面で手続きを行う必要があります。", 480, 88 + 24); /* ポイントを購入するには通信を行い　購入画面で手続きが必要です。 */
					drawStringCenter ("｢は　い｣を選択すると､セーブ画面に", 480, 88 + 48);
					drawStringCenter ("移行し､セーブ完了後に通信を行います。", 480, 88 + 48 + 24); /* はいを選択するとセーブ画面に移行し、セーブ完了後に通信を行います */
					drawStringCenter ("ポイント購入後に、ポイントの確認の為､", 480, 200); /* ポイント購入後、ポイント確認の為に通信が必要です */
					drawStringCenter ("再度通信を行います。", 480, 200 + 24);
				} else {
					drawStringCenter ("购买 AGP 需要联网访问                                   ", 480, 88);
					drawStringCenter ("交易网站。                                        ", 480, 88 + 24); /* ポイントを購入するには通信を行い　購入画面で手続きが必要です。 */
					drawStringCenter ("选择“是”打开保存菜单，                                     ", 480, 88 + 48);
					drawStringCenter ("保存后将访问网站。                                         ", 480, 88 + 48 + 24); /* はいを選択するとセーブ画面に移行し、セーブ完了後に通信を行います */
					drawStringCenter ("购买了 AGP 之后，                             ", 480, 200); /* ポイント購入後、ポイント確認の為に通信が必要です */
					drawStringCenter ("需要重新连接确认信息。                                         ", 480, 200 + 24);
				}			
					
				if (japan) {
					drawStringCenter ("通信後ポイントが確認できない場合", 480, 248);
					drawStringCenter ("は｢ポイント情報の更新｣を選択し､", 480, 248 + 24); /* 確認できなかったらポイント情報の更新を選択し通信を行ってください */
					drawStringCenter ("手動で行って下さい｡", 480, 248 + 48);
				} else {
					drawStringCenter ("If the points cannot be validated after the", 480, 248);
					drawStringCenter ("transmission, select ”Update point information”", 480, 248 + 24); /* 確認できなかったらポイント情報の更新を選択し通信を行ってください */
					drawStringCenter ("to complete the process manually.", 480, 248 + 48);
				}
				
				for (i = 0; i < 2; i++) {
					__setColor (app, 0xffffff);
					j = KEY_DIR_20;				
					flg = 1;
					if (app.selAsk == i) {
						__setColor (app, 0xffff00);
						setHutiColor (app, 0x000000);
						j = 8256;
						flg |= 0x04;
					}
					draw_win_cur_area (app, 138, 420 + i * 90, 684, 80, j, KEY_DIR_0 + i);

					if (japan) {
						drawString_sub (app, ask_str [i], 480, 448 + i * 90, flg);
					} else {
						drawString_sub (app, e_ask_str [i], 480, 448 + i * 90, flg);
					}
				}
			} else if (app.selGrp == 2) { /* ポイント情報の更新 */
				__setColor (app, 0xffffff);
				
				if (japan) {
					drawStringCenter ("ポイント情報の確認をするには", 480, 88);
					drawStringCenter ("通信を行う必要があります｡", 480, 88 + 24); /* ポイント確認の為に通信が必要です */
					drawStringCenter ("｢は　い｣を選択すると､セーブ画面に", 480, 88 + 48 + 24);
					drawStringCenter ("移行し､セーブ完了後に通信を行います。", 480, 88 + 48 + 48); /* はいを選択するとセーブ画面に移行し、セーブ完了後に通信を行います */
				} else {
					drawStringCenter ("需要联网确认                                            ", 480, 88);
					drawStringCenter ("当前的 AGP 数量。                     ", 480, 88 + 24); /* ポイント確認の為に通信が必要です */
					drawStringCenter ("选择“是”打开保存菜单，                                      ", 480, 88 + 48 + 24);
					drawStringCenter ("去给App Store写篇反馈吧！                                    ", 480, 88 + 48 + 48);
				}
				
				for (i = 0; i < 2; i++) {
					__setColor (app, 0xffffff);
					j = KEY_DIR_20;
					
					flg = 1;
					if (app.selAsk == i) {
						__setColor (app, 0xffff00);
						setHutiColor (app, 0x000000);
						j = 8256;
						flg |= 0x04;
					}
					draw_win_cur_area (app, 138, 320 + i * 90, 684, 80, j, KEY_DIR_0 + i);

					if (japan) {
						drawString_sub (app, ask_str [i], 480, 348 + i * 90, flg);
					} else {
						drawString_sub (app, e_ask_str [i], 480, 348 + i * 90, flg);
					}
				}
			} else if (app.selGrp == 3) { /* レビューを投稿する */
				__setColor (app, 0xffffff);
				// 投稿お願いメッセージ
				if (japan) {
					drawStringCenter ("このアプリのレビューをGoogle Playに書いてみませんか？", 480, 88);
					drawStringCenter ("あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 112);
				} else {
					drawStringCenter ("Come write a review on Google Play!", 480, 88);
					drawStringCenter ("你的建议会让我们的游戏做得更好！                                ", 480, 112);
				}
					
				if (japan) {
					drawStringCenter ("｢レビューを書く｣を選択すると､セーブ画面に", 480, 184);
					drawStringCenter ("移行し､セーブ完了後に通信を行います。", 480, 208); /* はいを選択するとセーブ画面に移行し、セーブ完了後に通信を行います */
				} else {
					drawStringCenter ("选择“写篇反馈”进入保存界面，                                     ", 480, 184);
					drawStringCenter ("保存后将建立连接。                                         ", 480, 208);
				}
				
				for (i = 0; i < 2; i++) {
					__setColor (app, 0xffffff);
					j = KEY_DIR_20;
					
					flg = 1;
					if (app.selAsk == i) {
						__setColor (app, 0xffff00);
						setHutiColor (app, 0x000000);
						j = 8256;
						flg |= 0x04;
					}
					draw_win_cur_area (app, 138, 320 + i * 90, 684, 80, j, KEY_DIR_0 + i);

					if (japan) {
						drawString_sub (app, reviewstr [i], 480, 348 + i * 90, flg); /* レビューを書く */
					} else {
						drawString_sub (app, reviewstr_e [i], 480, 348 + i * 90, flg); /* レビューを書く */
					}
				}
			}
		}
	}

	/// <summary>
	/// Records the current selSys, selGrp and selAsk in selEqu, selUse and selSubMnu before they
	/// are overwritten. mode 0 marks a review request; any other mode is stored as kakin_jump_flg.
	/// The method then opens the save menu.
	/// </summary>
	void kakin_menu_save_init (gameSystem.GameLib app, short mode)
	{
		app.selEqu = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;
		if (mode == 0) {
			app.review_flg = 1;
		} else {
			app.kakin_jump_flg = mode;
		}
		
		// From the app (kakin_shop_flg 0), this switches to menu 9. It stores the player position
		// and facing in scr_hensu 294, 295 and 1110, copies three scr_hensu values into
		// keep_msg_game, and resets every menu cursor and item-use state before menu_save_init.
		if (app.kakin_shop_flg == 0) { /* アプリから入った場合　ＳＨＯＰに行く*/	
			app.selMnu = 9;
			app.selSys = 0;
			
			shared_data.not_flip_cnt = 2;
			
			app.scr_hensu [294] = app.gchr_object_x [app.plyIdx];
			app.scr_hensu [295] = app.gchr_object_y [app.plyIdx];
			app.scr_hensu [1110] = app.gchr_muki [app.plyIdx];

			
			app.keep_msg_game [0] = app.scr_hensu [276];
			app.keep_msg_game [1] = app.scr_hensu [277];
			app.keep_msg_game [2] = app.scr_hensu [7];
			shared_data.mnuFlg = KEY_DIR_SHARP;
			app.player_max = (sbyte)player_num_get (app);
			app.map_name_pha = 0;
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			app.show_stat_sel = 0;
			app.show_chr = 0;
			app.selGrp = 0;
			app.selCurPos = -1;
			app.selCurSubPos = -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;
	
			menu_save_init (app);
			app.sftKeyChg = 0;
		} else {
			menu_save_init (app);
			// Value 2 makes kakin_menu_draw return right after the background and balance while
			// saving.
			app.kakin_shop_flg = (byte)2;
		}
	}
	
	/// <summary>
	/// Zero and negative amounts are ignored; only a positive amount reaches kakin_point_add.
	/// </summary>
	void kakin_point_set (gameSystem.GameLib app, int setPoint)
	{
		if (setPoint > 0) {
			kakin_point_add (app, setPoint);
		}
	}
	
	/// <summary>
	/// Adds to the balance in slot 0 and caps it at 99999, so 99990 + 50 stores 99999. No lower
	/// bound is applied. The method then writes the points with data_idx_save_short.
	/// </summary>
	void kakin_point_add (gameSystem.GameLib app, int addPoint)
	{
		int		work;
		work = sint_get (app, app.kakin_hensu, 0);
		work += addPoint;
		if (work > 99999) {
			work = 99999;
		}
		sint_set (app, app.kakin_hensu, 0, work);
	
		data_idx_save_short (app, app.kakin_hensu, 6, 0, KEY_DIR_8);
	}
	
	
	/// <summary>
	/// Sets the sideways drift for snow in whole pixels per frame. vec 0 and 2 give a drift, and
	/// vec 0 flips its sign; any other vec gives no drift. On the field (map 0) the strength is 4,
	/// or 8 when scr_flg[KEY_DIR_25] is set; on other maps it is 5. For example, vec 0 on the field
	/// with the flag clear gives -4.
	/// </summary>
	void map_top_obj_wind_set (gameSystem.GameLib app, int vec)
	{
		app.map_top_obj_wind = 0;
		if (vec == 0 || vec == 2) {
			if (app.scr_hensu [299] == 0) {
				if (app.scr_flg [KEY_DIR_25] == 0) {
					app.map_top_obj_wind = 4;
				} else {
					app.map_top_obj_wind = 8;
				}
			} else {
				app.map_top_obj_wind = 5;
			}
			if (vec == 0) {
				app.map_top_obj_wind *= -1;
			}
		}
	}
	
	/// <summary>
	/// Returns 1 when (x, y) lies inside a snow rectangle, with x1 and y1 excluded, and 0
	/// otherwise. With the table as declared (no rows), the loop never runs and the result is 0.
	/// </summary>
	int snow_area_chk (gameSystem.GameLib app, int x, int y)
	{
		int i, j;
		int ret = 0;

		for (j = 0, i = world_snow_area_tbl.GetLength(0); j < i; j++) {
			if (x >= world_snow_area_tbl [j, 0]
					&& x < world_snow_area_tbl [j, 2]
					&& y >= world_snow_area_tbl [j, 1]
					&& y < world_snow_area_tbl [j, 3]) {
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the index of the first scroll stop area that contains (x, y), with the right and
	/// bottom edges excluded. When no area matches, it returns 0, the same as a match on area 0.
	/// </summary>
	int map_stop_area_chk (gameSystem.GameLib app, int x, int y)
	{
		int i;
		int ret = 0;
		for (i = 0; i < app.scr_stop_cnt; i++) {
			if (x >= app.scr_stop [i] [0] && x < app.scr_stop [i] [2] && y >= app.scr_stop [i] [1] && y < app.scr_stop [i] [3]) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Empties all 400 slots (use -1 marks a free slot) and stops spawning, then lets
	/// map_top_obj_chk decide whether effects run here. Speeds and timers are not cleared, because
	/// map_top_obj_make sets them when a slot is taken.
	/// </summary>
	void map_top_obj_init (gameSystem.GameLib app)
	{
		int i;
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		for (i = 0; i < 400; i++) {
			app.map_top_obj_use [i] = -1;
			app.map_top_obj_x [i] = 0;
			app.map_top_obj_y [i] = 0;
			app.map_top_obj_ptn [i] = -1;
		}
		map_top_obj_chk (app);
	}
	
	/// <summary>
	/// Takes the first free slot. If all 400 are in use, the effect is dropped without notice. x, y
	/// and the speeds are expected already multiplied by 65535, and type is stored as sbyte.
	/// </summary>
	void map_top_obj_make (gameSystem.GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
	{
		int i;
		for (i = 0; i < 400; i++) {
			if (app.map_top_obj_use [i] == -1) {
				break;
			}
		}
		if (i < 400) {
			app.map_top_obj_use [i] = (sbyte)type;
			app.map_top_obj_x [i] = x;
			app.map_top_obj_y [i] = y;
			app.map_top_obj_ptn [i] = ptn;
			app.map_top_obj_spdx [i] = spdx;
			app.map_top_obj_spdy [i] = spdy;
			app.map_top_obj_time [i] = 0;
		}
	}
	
	/// <summary>
	/// On the field (scr_hensu[299] 0), effects always run: snow (type 1) inside a snow area,
	/// leaves (type 0) elsewhere. On other maps the row for the map lists, from index 1 on, the
	/// stop areas that show the effect, and element 0 gives its type. If the player's area is not
	/// listed, effects are off. For example, row {0} has no areas, so map 1 shows nothing.
	/// </summary>
	void map_top_obj_chk (gameSystem.GameLib app)
	{
		int i, j;
		sbyte k = 0;
		if (app.scr_hensu [299] == 0) {
			app.map_top_obj_on = 1;
			if (snow_area_chk (app, app.gchr_x [app.plyIdx], app.gchr_y [app.plyIdx]) == 0) {
				app.map_top_obj_type = 0;
			} else {
				app.map_top_obj_type = 1;
			}
		} else {
			j = map_stop_area_chk (app, app.gchr_x [app.plyIdx], app.gchr_y [app.plyIdx]);
			for (i = 1; i < top_obj_make_area_tbl [app.scr_hensu [299] - 1].Length; i++) {
				if (top_obj_make_area_tbl [app.scr_hensu [299] - 1] [i] == j) {
					k = 1;
					app.map_top_obj_type = top_obj_make_area_tbl [app.scr_hensu [299] - 1] [0];
					break;
				}
			}
			app.map_top_obj_on = k;
		}
	}
	
	void map_top_obj_draw (gameSystem.GameLib app)
	{
		int		i, j;
		int		x = 0, y = 0;
		int		c;
		int		indx, type_indx;
		int		px;
		// Per-frame sideways jitter for snow: about half a pixel left, none, or half a pixel
		// right, once divided by 65535.
		int		[] tbl = {
			-32767,
			0,
			32767
		};
		int		wind;
		int		alp, pcnt;
		int		[] ofs = new int[3];
		
		if (app.map_top_obj_on != 0) {
			// The frame counter drives spawning: a leaf or a type 2 effect every 600 frames, a row
			// of snowflakes every 20 frames.
			app.map_top_obj_make_time++;
			if (app.map_top_obj_type == 0) {
				if ((app.map_top_obj_make_time % 600) == 0) { /* もし指定時間で */
					// Picks one of rows 0 to 7 at random, and one of three patterns starting at
					// that row's pattern number.
					type_indx = srnd (app) & 7;
					indx = top_obj_make_tbl [type_indx, 1] + srnd (app) % 3;
					// When layer 1 is zoomed or zoom_normal_flg is set, the spawn point is
					// measured from the screen centre with the table x doubled, and 320 px higher.
					// Otherwise it is taken from the scroll position directly.
					if (layer_zoom [1] != 1.0F || zoom_normal_flg >  0) {
						x = app.scr_x - screen_width / 2 + top_obj_make_tbl [type_indx, 0] * 2 + srnd (app) % KEY_ALL_WORK_IDX - 60;
						y = app.scr_y - 320 - get_ptn_height (app, indx) * 2;
					} else {
						x = app.scr_x + top_obj_make_tbl [type_indx, 0] + srnd (app) % KEY_ALL_WORK_IDX - 60;
						y = app.scr_y - get_ptn_height (app, indx) * 2;
					}
					map_top_obj_make (app, 0, x * 65535, y * 65535, indx, top_obj_make_tbl [type_indx, 2], top_obj_make_tbl [type_indx, 3]);
				}
			} else if (app.map_top_obj_type == 1) {
				if ((app.map_top_obj_make_time % 20) == 0) {
					if (layer_zoom [1] != 1.0F || zoom_normal_flg >  0) {
						// Snow at zoom gets 24 flakes across, and the non-zoomed case KEY_DIR_0.
						// Wider screens (1136 or 1067 px) get a few more, so the row still covers
						// the extra width. Flakes are spaced 80 px apart with up to 69 px of
						// random shift left.
						j = 24;
						if (screen_width == 1136) {
							j += 4;
						} else if (screen_width == 1067) {
							j += 2;
						}
						for (i = 0; i < j; i++) {
							// Snow positions are screen coordinates, not map coordinates. Pattern
							// 220 or 221 is chosen at random, and the fall speed is 2 to 4 px per
							// frame.
							map_top_obj_make (app, 1, ((i + 1) * 80 - srnd (app) % 70 - screen_width / 2 - screen_ofx) * 65535, (-40 + srnd (app) % KEY_DIR_18 - 320) * 65535, 220 + (srnd (app) & 1), 0, (srnd (app) % 3 + 2) * 65535);
						}
					} else {
						j = KEY_DIR_0;
						if (screen_width == 1136) {
							j += 2;
						} else if (screen_width == 1067) {
							j += 1;
						}
						for (i = 0; i < j; i++) {
							map_top_obj_make (app, 1, ((i + 1) * 80 - srnd (app) % 70 - screen_ofx) * 65535, (-40 + srnd (app) % KEY_DIR_18) * 65535, 220 + (srnd (app) & 1), 0, (srnd (app) % 3 + 2) * 65535);
						}
					}
				}
			} else if (app.map_top_obj_type == 2) {
				if ((app.map_top_obj_make_time % 600) == 0) { /* もし指定時間で */
					type_indx = (srnd (app) & 7) + 8;
					// Type 2 uses rows 8 to 15. A random variant 0 to 7 is packed into bits 24 and
					// up of the pattern value, and the low 24 bits (mask 16777215) keep the
					// pattern number.
					indx = top_obj_make_tbl [type_indx, 1] | (srnd (app) & 7) << 24;
					if (layer_zoom [1] != 1.0F || zoom_normal_flg >  0) {
						x = app.scr_x - screen_width / 2 + top_obj_make_tbl [type_indx, 0] * 2 + srnd (app) % KEY_ALL_WORK_IDX - 60;
						y = app.scr_y - 320 - get_ptn_height (app, indx & 16777215);
					} else {
						x = app.scr_x + top_obj_make_tbl [type_indx, 0] + srnd (app) % KEY_ALL_WORK_IDX - 60;
						y = app.scr_y - get_ptn_height (app, indx & 16777215);
					}
					map_top_obj_make (app, 2, x * 65535, y * 65535, indx, top_obj_make_tbl [type_indx, 2], top_obj_make_tbl [type_indx, 3]);
				}
			}
			// Leaves and type 2 effects move in map coordinates and are converted to screen
			// positions by subtracting the scroll. Snow stays in screen coordinates and gets
			// jitter, an extra 0 to 2 px fall, and wind drift.
			wind = app.map_top_obj_wind * 65535;
			clip_enable_flg = false;
			for (i = 0; i < 400; i++) {
				if (app.map_top_obj_use [i] >= 0) {
					if (app.map_top_obj_use [i] == 0) {
						app.map_top_obj_x [i] += app.map_top_obj_spdx [i];
						app.map_top_obj_y [i] += app.map_top_obj_spdy [i];
						x = app.map_top_obj_x [i] / 65535 - app.scr_x;
						y = app.map_top_obj_y [i] / 65535 - app.scr_y;
					} else if (app.map_top_obj_use [i] == 1) {
						app.map_top_obj_x [i] += tbl [srnd (app) % 3];
						app.map_top_obj_y [i] += srnd (app) % 3 *65535 + app.map_top_obj_spdy [i];
						// Wind is applied only while the flake is within the visible width, from
						// -screen_ofx up to 960 + screen_ofx.
						if (app.map_top_obj_x [i] / 65535 >= -screen_ofx && app.map_top_obj_x [i] / 65535 < 960 + screen_ofx) {
							app.map_top_obj_x [i] += wind;
						}
						x = app.map_top_obj_x [i] / 65535;
						y = app.map_top_obj_y [i] / 65535;
						// With wind, a flake that has just crossed an edge, by less than 10 px, is
						// moved to the opposite edge, so the snow keeps covering the screen.
						if (app.map_top_obj_wind != 0) {
							if (app.map_top_obj_x [i] / 65535 >= 960 + screen_ofx && app.map_top_obj_x [i] / 65535 < 960 + screen_ofx + 10) {
								app.map_top_obj_x [i] = -screen_ofx * 65535;
							} else if (app.map_top_obj_x [i] / 65535 < -screen_ofx && app.map_top_obj_x [i] / 65535 > -screen_ofx - 10) {
								app.map_top_obj_x [i] = (960 + screen_ofx - 1) * 65535;
							}
						}
					} else if (app.map_top_obj_use [i] == 2) {
						app.map_top_obj_x [i] += app.map_top_obj_spdx [i];
						app.map_top_obj_y [i] += app.map_top_obj_spdy [i];
						x = app.map_top_obj_x [i] / 65535 - app.scr_x;
						y = app.map_top_obj_y [i] / 65535 - app.scr_y;
					}
					app.map_top_obj_time [i]++;
					// Any effect whose screen y reaches 960 is freed. Its slot can be reused by
					// the next spawn in the same frame loop.
					if (y >= 960) {
						app.map_top_obj_use [i] = -1;
					} else if (app.map_top_obj_ptn [i] >= 0) {
						if (app.map_top_obj_use [i] == 2) { /* 雲影 */
							type_indx = app.map_top_obj_ptn [i] >> 24 & 255;
							indx = app.map_top_obj_ptn [i] & 16777215;
							// Each channel follows a triangle wave over its period. For the first
							// half it goes linearly from value 0 to value 1, then back. For
							// example, with ends 50 and 150 and period 100, frame 25 gives 50 +
							// 100 * 25 / 50 = 100, and frame 75 gives 150 - 100 * 25 / 50 = 100.
							for (j = 0; j < 3; j++) {
								px = app.map_top_obj_time [i] % kumo2_ctrl_tbl [type_indx, j, 2];
								pcnt = kumo2_ctrl_tbl [type_indx, j, 2];
								if (px < pcnt / 2) {
									ofs [j] = kumo2_ctrl_tbl [type_indx, j, 0] + (kumo2_ctrl_tbl [type_indx, j, 1] - kumo2_ctrl_tbl [type_indx, j, 0]) * px / (pcnt / 2);
								} else {
									px -= pcnt / 2;
									ofs [j] = kumo2_ctrl_tbl [type_indx, j, 1] + (kumo2_ctrl_tbl [type_indx, j, 0] - kumo2_ctrl_tbl [type_indx, j, 1]) * px / (pcnt / 2);
								}
							}
							alp = ofs [0];
							// all_ptn holds four values per pattern. The third and fourth serve as
							// width and height, so the scaled sprite is offset by half its scaled
							// size and stays centred on (x, y).
							type_indx = app.all_idx [indx];
							indx *= 4;
							c = kumo2_col_tbl [app.scr_hensu [299] - 1];
							SprReqSubRGB (shared_data.all_img [type_indx], x - app.all_ptn [indx + 2] * ofs [2] / 100 / 2, y - app.all_ptn [indx + 3] * ofs [1] / 100 / 2, app.all_ptn [indx], app.all_ptn [indx + 1], app.all_ptn [indx + 2], app.all_ptn [indx + 3], 0, 0, ofs [2] / 100f, ofs [1] / 100f, 0, 0, 0, alp, c);
						} else if (app.map_top_obj_use [i] == 0) {
							// Leaves are drawn at 200 percent scale on both axes.
							draw_ptn_sub (app, app.map_top_obj_ptn [i], x, y, 200, 200, 0);
						} else {
							draw_ptn (app, app.map_top_obj_ptn [i], x, y);
						}
					}
				}
			}
			clip_enable_flg = true;
		}
	}
	
	/// <summary>
	/// Shifts field leaves by (ofx, ofy) pixels. Leaves live in map coordinates, so this keeps them
	/// fixed relative to the view when the map origin moves. Snow and type 2 effects are not moved.
	/// </summary>
	void map_top_obj_ofs_add (gameSystem.GameLib app, int ofx, int ofy)
	{
		int		i;
		if (app.scr_hensu [299] == 0 && app.map_top_obj_on != 0) {
			for (i = 0; i < 400; i++) {
				if (app.map_top_obj_use [i] >= 0) {
					if (app.map_top_obj_use [i] == 0) {
						app.map_top_obj_x [i] += ofx * 65535;
						app.map_top_obj_y [i] += ofy * 65535;
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Character 0 maps to KEY_DIR_ANA_ALL + 9; characters 1 and 2 map to the base plus 0 and 1.
	/// Character 3 takes one of two constants depending on party_col_chg_chk, and any other number
	/// maps to the base plus that number, for example 5 to KEY_DIR_ANA_ALL + 5.
	/// </summary>
	short get_ply_ptn (gameSystem.GameLib app, int chr)
	{
		short	ptn;
		if (chr == 3) {
			if (party_col_chg_chk (app, 0) == false)
				ptn = KEY_DIR_ANA_ALL3;
			else
				ptn = KEY_DIR_ANA_ALL4;
		} else if (chr == 0)
			ptn = KEY_DIR_ANA_ALL + 9;
		else if (chr < 3)
			ptn = (short)(KEY_DIR_ANA_ALL + chr - 1);
		else
			ptn = (short)(KEY_DIR_ANA_ALL + chr);
			
		return ptn;
	}
	

	/// <summary>
	/// Maps item number ranges to icon patterns: 302 and up give 108; 250 to 301 give 203 or 202,
	/// depending on the item's first table value; 190 to 249 give 109; 70 to 189 give 200;
	/// everything lower, including negatives, gives 111.
	/// </summary>
	int item_icon_ptn_get (gameSystem.GameLib app, int item_no)
	{
		int	idx;
		if (item_no >= 302) {/* キーアイテム */
			idx = 108;
		} else if (item_no >= 250) { /* 武器 */
			if (item_dat_tbl [item_no] [0] == SYS_KEY_BUTTON_ON)
				idx = 200 + 3;
			else
				idx = 200 + 2;
		} else if (item_no >= 190) { /* 防具 */
			idx = 100 + 9;
		} else if (item_no >= 70) { /* カード */
			idx = 200 + 0;
		} else { /* 道具 */
			idx = 100 + 11;
		}
		return idx;
	}
	
	/// <summary>
	/// Moves the title background back and forth across the screen, reveals the logo, then draws
	/// image 3 centred at y 604.
	/// </summary>
	void draw_title (gameSystem.GameLib app)
	{
		int		bg_sx, i, j, ys;
		int		main_img, main_w;
		
		main_img = 2;
		main_w = tex_getWidth (main_img) * 2;
		ys = KEY_DIR_18;
		// title_bg_cnt holds the offset multiplied by 65535, and title_bg_add_hugo (plus or minus
		// 1) is the direction. bg_sx is the centred start plus that offset in pixels.
		app.title_bg_cnt += app.title_bg_add * app.title_bg_add_hugo;
		bg_sx = 480 - main_w / 2 + app.title_bg_cnt / 65535;
		// Speed eases off near either end of travel. 32767 (about half a pixel per frame) applies
		// in the middle, down to 1638 (about 1/40 px) within one pixel of the point where the
		// image edge would show.
		if (bg_sx > 0 - screen_ofx - 1) {
			app.title_bg_add = 1638;
		} else if (bg_sx > 0 - screen_ofx - 4) {
			app.title_bg_add = 3276;
		} else if (bg_sx > 0 - screen_ofx - 8) {
			app.title_bg_add = 4369;
		} else if (bg_sx > 0 - screen_ofx - KEY_DIR_4) {
			app.title_bg_add = 6553;
		} else if (bg_sx > 0 - screen_ofx - KEY_DIR_20) {
			app.title_bg_add = 13107;
		} else if (bg_sx < 960 + screen_ofx - main_w + 1) {
			app.title_bg_add = 1638;
		} else if (bg_sx < 960 + screen_ofx - main_w + 4) {
			app.title_bg_add = 3276;
		} else if (bg_sx < 960 + screen_ofx - main_w + 8) {
			app.title_bg_add = 4369;
		} else if (bg_sx < 960 + screen_ofx - main_w + KEY_DIR_4) {
			app.title_bg_add = 6553;
		} else if (bg_sx < 960 + screen_ofx - main_w + KEY_DIR_20) {
			app.title_bg_add = 13107;
		} else {
			app.title_bg_add = 32767;
		}
		// If the image edge would come on screen, the direction reverses and this frame is
		// clamped, so the background always covers the screen width.
		if (bg_sx > 0 - screen_ofx) {
			app.title_bg_add_hugo *= -1;
			bg_sx = 0 - screen_ofx;
		} else if (bg_sx + main_w < 960 + screen_ofx) {
			app.title_bg_add_hugo *= -1;
			bg_sx = 960 + screen_ofx - main_w;
		}
		clip_enable_flg = false;
		SprReq (shared_data.all_img [2], bg_sx, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
		clip_enable_flg = true;

		// During the reveal, logo_cnt rows (4 more each frame) of pattern 296 (entry 1184 = 296 *
		// 4) are drawn from the bottom up. The top revealed row is stretched over the space above
		// it with a gradient. Once logo_cnt passes the logo height, it becomes -1 and the full
		// logo is drawn.
		if (app.logo_cnt != -1) {
			i = 1184;
			j = app.logo_cnt;
			SprReqSubGrad (shared_data.all_img [app.all_idx [296]], 480 - app.all_ptn [i + 2] / 2, 0, app.all_ptn [i], app.all_ptn [i + 1] + app.all_ptn [i + 3] - j, app.all_ptn [i + 2], 1, 0, 0, 100, (app.all_ptn [i + 3] - j + ys) * 100, 0, -1, 0, 0, 100, 100, 100);
			SprReqSub (shared_data.all_img [app.all_idx [296]], 480 - app.all_ptn [i + 2] / 2, app.all_ptn [i + 3] - j + ys, app.all_ptn [i], app.all_ptn [i + 1] + app.all_ptn [i + 3] - j, app.all_ptn [i + 2], j, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			app.logo_cnt += 4;
			if (app.logo_cnt > app.all_ptn [i + 3]) {
				app.logo_cnt = -1;
			}
		} else {
			draw_ptn (app, 296, 480 - get_ptn_width (app, 296) / 2, 0 + ys);
		}
		_drawImageNum (app, 3, 480 - tex_getWidth (3) / 2, 604);
	}
	
	/// <summary>
	/// Returns 1 if tag appears among the 180 entries of btl_tag_set_tbl, and 0 otherwise.
	/// </summary>
	int tag_sel_chk (gameSystem.GameLib app, int tag)
	{
		int		i;
		int		flg = 0;
		for (i = 0; i < 180; i++) {
			if (app.btl_tag_set_tbl [i] == tag) {
				flg = 1;
				break;
			}
		}
		return flg;
	}
}
