/*
 * Draws and drives three party menus: a character status page, a tactics page and an equipment
 * page with an auto-equip prompt. The tactics and equipment pages register ctrl, draw and ret
 * delegates through add_menu. Those handlers share selection state on the GameLib object (selSys,
 * selEqu, selGrp, selAsk, selOdr, show_chr) and read or write the script variable array scr_hensu.
 * A party slot is mapped to a character index through scr_hensu[269 + slot], and that index then
 * offsets every per-character entry in scr_hensu. Ret handlers either step back one level inside a
 * page or restore the previous selection setup and call kill_menu.
 */
using UnityEngine;

#region System Namespaces

using System;

#endregion

#pragma warning disable 0108, 0219

public partial class gameSystem {
	/// <summary>
	/// Renders the status page for party slot show_chr, or passes drawing to chr_skill_draw when
	/// show_skill_flg is nonzero. Most totals add three scr_hensu entries for the character at
	/// fixed base offsets. Panels are dark rectangles with pattern-188 bars sized against num9.
	/// </summary>
	void menu_stat_draw(gameSystem.GameLib app) {
		int num;
		int num2;
		int num3;
		int num4;
		int num5;
		int num6;
		int num7;
		int num8;
		// num9 (456) is the divisor for every pattern-188 bar: the fifth argument is length / 456
		// * 100, truncated. For example, 96 gives 21, 206 gives 45 and 176 gives 38.
		int num9 = 456;
		// Portrait pattern per character index, measured by get_ptn_height. Entry 6 replaces entry
		// 3 when party_col_chg_chk(app, 0) holds, so the character index must stay within 0..6.
		int[] array = new int[]{
			560,
			590,
			662,
			692,
			722,
			752,
			810
		};
		// Each row holds three base offsets. Their scr_hensu values, shifted by the character
		// index, are summed for one of the four grid values drawn next to patterns 139 to 142.
		int[][] array2 = new int[][]{
			new int[]{
				474,
				562,
				928
			},
			new int[]{
				490,
				570,
				936
			},
			new int[]{
				498,
				586,
				952
			},
			new int[]{
				506,
				578,
				944
			}
		};
		// Per row: an icon pattern, the base offset of a level value and the base offset of a
		// second value drawn beside it.
		int[][] array3 = new int[][]{
			new int[]{
				160,
				896,
				426
			},
			new int[]{
				161,
				904,
				434
			},
			new int[]{
				162,
				912,
				442
			}
		};
		// Icon patterns for the four equipment slots. They are paired by index with the
		// array5/array6 labels and with soubi_idx_tbl.
		int[] array4 = new int[]{
			200,
			109,
			202,
			203
		};
		string[] array5 = new string[]{
			"\u6b66\u3000\u5668",
			"\u9632\u3000\u5177",
			"\u88c5\u3000\u98fe",
			"\u305d\u306e\u4ed6"
		};
		string[] array6 = new string[]{
			"\u6b66\u5668    ",
			"\u76d4\u7532   ",
			"\u9996\u9970       ",
			"\u5176\u4ed6   "
		};
		// Item value boundaries per slot: slot 0 accepts [70,190), slot 1 accepts [190,250), and
		// slots 2 and 3 accept [250,302). Any value outside its range draws the empty-slot label
		// instead.
		int[] array7 = new int[]{
			70,
			190,
			250,
			302
		};
		// Labels for the two buttons at the lower left; the japan flag picks array8 or array9, as
		// it does for the other paired tables.
		string[] array8 = new string[]{
			"ENERGI LIST",
			"BREAK SKILL LIST"
		};
		string[] array9 = new string[]{
			"  \u80fd\u91cf\u6280 \u5217\u8868   ",
			"    \u89d2\u8272\u7279\u6280 \u5217\u8868     "
		};
		// Map the shown party slot to a character index; num5 offsets every per-character read
		// below.
		num5 = (int)app.scr_hensu[269 + (int)app.show_chr];
		if (app.show_skill_flg == 0) {
			num6 = num5;
			if (num5 == 3 && this.party_col_chg_chk(app, 0)) {
				num6 = 6;
			}
			// While menu_stat_img_set_flg is nonzero, a loading text takes the portrait's place.
			if (this.menu_stat_img_set_flg != 0) {
				this.__setColor(app, 16777215);
				this.setHutiColor(app, 0);
				this.drawString_sub(app, "Now Loading...", 188, 300, 5);
			} else {
				// The portrait is bottom-aligned: its y is 640 minus the pattern height.
				this.menu_bup_draw(app, 0, 640 - this.get_ptn_height(app, array[num6]), num6, 100);
			}
			this.fillRectRGB(324, 98, 546, 160, -1308622848, 0, 1);
			this.draw_ptn_sub(app, 188, 324, 130, (int)((float)96 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 134, 324, 110);
			// The stored value is shown plus one.
			this.draw_kazu(app, app.scr_hensu[738 + num5] + 1, 1, 402, 110);
			this.draw_ptn_sub(app, 188, 446, 130, (int)((float)206 / (float)num9 * (float)100), 100, 0);
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			this.setFont(0, 36);
			this.drawString_sub(app, this.get_chr_name(app, num5), 468, 98, 4);
			this.setFont(0, 24);
			this.sys_stat_ico_draw_sub(app, 770, 101, app.scr_hensu[864 + num5], 0, 100);
			this.draw_ptn_sub(app, 188, 344, 170, (int)((float)206 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 137, 346, 150);
			this.draw_kazu(app, this.sint_get(app, app.scr_hensu, 808 + num5 * 2), 1, 534, 150);
			this.draw_ptn_sub(app, 188, 576, 170, (int)((float)206 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 138, 576, 150);
			this.draw_kazu(app, this.sint_get(app, app.scr_hensu, 808 + num5 * 2), 1, 534, 150);
			// At 98 or more, minus_draw draws a dash instead of the second number; the skill rows
			// further down use the same 98 cutoff.
			if (app.scr_hensu[738 + num5] < 98) {
				this.draw_kazu(app, this.sint_get(app, app.scr_hensu, 746 + num5 * 2), 1, 768, 150);
			} else {
				this.minus_draw(app, 768, 150, 6, 0, 0);
			}
			this.draw_ptn_sub(app, 188, 346, 210, (int)((float)176 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 135, 346, 190);
			this.draw_kazu(app, (int)(app.scr_hensu[402 + num5] + app.scr_hensu[546 + num5] + app.scr_hensu[722 + num5]), 1, 504, 190);
			num = 0;
			// num selects the draw_kazu_img variant. It is 1 when the sum, integer-divided by 10,
			// exceeds scr_hensu[394 + num5]; for example, a sum of 250 gives 25, so a stored 20
			// sets 1.
			if ((app.scr_hensu[402 + num5] + app.scr_hensu[546 + num5] + app.scr_hensu[722 + num5]) / 10 > (int)app.scr_hensu[394 + num5]) {
				num = 1;
			}
			this.draw_ptn_sub(app, 12, 449, 190, 50, 50, 0);
			this.draw_kazu_img(app, (int)app.scr_hensu[394 + num5], 1, 434, 190, num, 0);
			this.draw_ptn_sub(app, 188, 346, 250, (int)((float)176 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 136, 346, 230);
			this.draw_kazu(app, (int)(app.scr_hensu[418 + num5] + app.scr_hensu[554 + num5] + app.scr_hensu[730 + num5]), 1, 504, 230);
			num = 0;
			if ((app.scr_hensu[418 + num5] + app.scr_hensu[554 + num5] + app.scr_hensu[730 + num5]) / 10 > (int)app.scr_hensu[410 + num5]) {
				num = 1;
			}
			this.draw_ptn_sub(app, 12, 449, 230, 50, 50, 0);
			this.draw_kazu_img(app, (int)app.scr_hensu[410 + num5], 1, 434, 230, num, 0);
			num = 0;
			// Two-by-two grid: num / 2 picks the column (x + 170) and num % 2 picks the row (y +
			// 40), placing num 0..3 at offsets (0,0), (0,40), (170,0) and (170,40). Sums above
			// 9999 are clamped before drawing.
			while (num < 4) {
				this.draw_ptn_sub(app, 188, 547 + num / 2 * 170, 210 + num % 2 * 40, (int)((float)140 / (float)num9 * (float)100), 100, 0);
				this.draw_ptn(app, 139 + num, 547 + num / 2 * 170, 190 + num % 2 * 40);
				num2 = (int)(app.scr_hensu[array2[num][0] + num5] + app.scr_hensu[array2[num][1] + num5] + app.scr_hensu[array2[num][2] + num5]);
				if (num2 > 9999) {
					num2 = 9999;
				}
				this.draw_kazu(app, num2, 1, 667 + num / 2 * 170, 190 + num % 2 * 40);
				num++;
			}
			this.fillRectRGB(324, 279, 546, 138, -1308622848, 0, 1);
			this.draw_ptn_sub(app, 188, 324, 311, (int)((float)116 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 143, 324, 291);
			num = 0;
			// Three rows on a two-column layout: num % 2 adds 260 to x and num / 2 adds 50 to y,
			// giving origins (324,279), (584,279) and (324,329).
			while (num < 3) {
				num3 = 324 + num % 2 * 260;
				num4 = 279 + num / 2 * 50;
				this.draw_ptn_sub(app, 188, num3 + 21, num4 + 81, (int)((float)259 / (float)num9 * (float)100), 100, 0);
				this.draw_ptn(app, (int)array3[num][0], num3 + 20, num4 + 46);
				this.draw_ptn(app, 208, num3 + 52 + 6, num4 + 59);
				this.draw_kazu(app, (int)app.scr_hensu[(int)array3[num][1] + num5] + 1, 1, num3 + 155, num4 + 61);
				if (app.scr_hensu[(int)array3[num][1] + num5] < 98) {
					// ply_next_skill_lv is indexed by the level value itself, which the < 98 check
					// keeps below 98. At 98 or more, all three numbers become dashes.
					this.draw_kazu(app, (int)ply_next_skill_lv[(int)app.scr_hensu[(int)array3[num][1] + num5]], 1, num3 + 266 - 6, num4 + 61);
					this.draw_ptn_sub(app, 12, num3 + 266 - 6 - 39, num4 + 61, 50, 50, 0);
					this.draw_kazu(app, (int)app.scr_hensu[(int)array3[num][2] + num5], 1, num3 + 266 - 6 - 52, num4 + 61);
				} else {
					this.minus_draw(app, num3 + 266 - 6, num4 + 61, 3, 0, 0);
					this.draw_ptn_sub(app, 12, num3 + 266 - 6 - 39, num4 + 61, 50, 50, 0);
					this.minus_draw(app, num3 + 266 - 6 - 52, num4 + 61, 3, 0, 0);
				}
				num++;
			}
			// scr_hensu[872 + num5 * 3] indexes the three-row array3, so it must be 0, 1 or 2.
			this.draw_ptn(app, (int)array3[(int)app.scr_hensu[872 + num5 * 3]][0], 705, 284);
			this.__setColor(app, 16777215);
			if (gameSystem.japan) {
				this._drawString("MainEnergi", 750, 290);
			} else {
				this._drawString("M-ENG", 750, 290);
			}
			this.fillRectRGB(324, 439, 546, 187, -1308622848, 0, 1);
			this.draw_ptn_sub(app, 188, 348, 474, (int)((float)150 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 144, 348, 453);
			// The first total is three summed entries plus a wep_str_tbl bonus when the slot value
			// at 514 is 70 or more, indexed from 70; a value of 75 reads wep_str_tbl[5]. 70 is
			// also slot 0's lower bound in array7.
			num7 = app.scr_hensu[474 + num5] + app.scr_hensu[562 + num5] + app.scr_hensu[928 + num5];
			if (app.scr_hensu[514 + num5] >= 70) {
				num7 += this.wep_str_tbl[app.scr_hensu[514 + num5] - 70];
			}
			this.draw_kazu(app, num7, 1, 477, 455);
			this.draw_ptn_sub(app, 188, 528, 474, (int)((float)150 / (float)num9 * (float)100), 100, 0);
			this.draw_ptn(app, 145, 528, 453);
			// The second total uses the same scheme, with threshold 190 into amr_def_tbl, which
			// matches slot 1's lower bound in array7.
			num7 = app.scr_hensu[490 + num5] + app.scr_hensu[570 + num5] + app.scr_hensu[936 + num5];
			if (app.scr_hensu[522 + num5] >= 190) {
				num7 += this.amr_def_tbl[app.scr_hensu[522 + num5] - 190];
			}
			this.draw_kazu(app, num7, 1, 657, 455);
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			num = 0;
			while (num < 4) {
				this.draw_ptn_sub(app, 188, 343, 511 + num * 36, (int)((float)454 / (float)num9 * (float)100), 100, 0);
				this.draw_ptn_sub(app, (int)array4[num], 344, 489 + num * 36, 50, 50, 0);
				if (gameSystem.japan) {
					this.drawString_sub(app, array5[num], 375, 489 + num * 36, 4);
				} else {
					this.drawString_sub(app, array6[num], 375, 489 + num * 36, 4);
				}
				// num2 clamps the range index to 2, so array7[num2 + 1] stays inside the
				// four-entry table and slots 2 and 3 share one range.
				num2 = num;
				if (num > 2) {
					num2 = 2;
				}
				// A name is drawn only when the equipped value lies inside the slot's range; that
				// value then indexes item_nam_tbl or e_item_nam_tbl directly.
				if (app.scr_hensu[(int)this.soubi_idx_tbl[num] + num5] >= array7[num2] && app.scr_hensu[(int)this.soubi_idx_tbl[num] + num5] < array7[num2 + 1]) {
					if (gameSystem.japan) {
						this.drawString_sub(app, gameSystem.item_nam_tbl[(int)app.scr_hensu[(int)this.soubi_idx_tbl[num] + num5]], 494, 489 + num * 36, 4);
					} else {
						this.drawString_sub(app, gameSystem.e_item_nam_tbl[(int)app.scr_hensu[(int)this.soubi_idx_tbl[num] + num5]], 494, 489 + num * 36, 4);
					}
				} else if (gameSystem.japan) {
					this.drawString_sub(app, "\u672a\u88c5\u5099", 494, 489 + num * 36, 4);
				} else {
					this.drawString_sub(app, "\u65e0    ", 494, 489 + num * 36, 4);
				}
				num++;
			}
			num = 0;
			// Two button rows. The one equal to selSys gets style 8256, another text color and
			// text flag 4, but only while sys_save[31] is nonzero.
			while (num < 2) {
				num8 = 32;
				num2 = 1;
				this.__setColor(app, 16777215);
				if (num == app.selSys && this.shared_data.sys_save[31] != 0) {
					num8 = 8256;
					this.__setColor(app, 16776960);
					this.setHutiColor(app, 0);
					num2 |= 4;
				}
				this.draw_win_cur_area(app, 18, 450 + num * 100, 290, 80, num8, 12 + num);
				if (gameSystem.japan) {
					this.drawString_sub(app, array8[num], 163, 480 + num * 100, num2);
				} else {
					this.drawString_sub(app, array9[num], 163, 480 + num * 100, num2);
				}
				num++;
			}
			// Previous and next arrows appear only with more than one party member. sys_key_req
			// registers keys 44 and 45 over each arrow sprite's width and height, shifted outward
			// by disp_size_ofs.
			if (app.player_max > 1) {
				num2 = this.get_ptn_width(app, 189);
				num8 = this.get_ptn_height(app, 189);
				this.draw_ptn(app, 189, 0 - this.disp_size_ofs, 213);
				this.sys_key_req(44, 0 - this.disp_size_ofs, 213, num2, num8, 1, 2);
				this.draw_ptn(app, 190, 874 + this.disp_size_ofs, 213);
				this.sys_key_req(45, 874 + this.disp_size_ofs, 213, num2, num8, 1, 2);
			}
		} else {
			this.chr_skill_draw(app, 4);
		}
	}
	/// <summary>
	/// Back handler with two levels. From the skill list it resets the list indices, restores the
	/// status title and frees image 34. Otherwise it returns to character selection over player_max
	/// entries starting at show_chr, frees image 4 and closes this menu with kill_menu.
	/// </summary>
	void menu_stat_ret(gameSystem.GameLib app) {
		if (app.show_skill_flg > 0) {
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.show_skill_flg = 0;
			if (gameSystem.japan) {
				app.menu_title = "STATUS";
			} else {
				app.menu_title = "\u89d2\u8272\u72b6\u6001  ";
			}
			this.image_delete(app, 34);
		} else {
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			app.genCnt = 0;
			this.sel_ctrl_sub_init(app, 1, (int)app.show_chr, (int)app.player_max, 1, 1);
			this.image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			if (gameSystem.japan) {
				app.menu_title = "\u83dc\u5355  ";
			} else {
				app.menu_title = "\u83dc\u5355  ";
			}
			this.kill_menu();
		}
	}
	/// <summary>
	/// Opens the tactics page. Row 0 of the left list applies to the whole party and rows
	/// 1..player_max map to party slots, hence player_max + 1 entries. selGrp 0 gives focus to the
	/// left list and selGrp 1 to the tactic list.
	/// </summary>
	void menu_tactics_init(gameSystem.GameLib app) {
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selEqu = 0;
		app.selGrp = 0;
		app.sub_cock_draw_cancel_flg = 1;
		this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
		if (gameSystem.japan) {
			app.menu_title = "TACTICS";
		} else {
			app.menu_title = "\u6218\u6597\u7b56\u7565   ";
		}
		this.add_menu(new gameSystem.Delegate(this.menu_tactics_ctrl), new gameSystem.Delegate(this.menu_tactics_draw), new gameSystem.Delegate(this.menu_tactics_ret));
	}
	/// <summary>
	/// Per-frame input for the tactics page. num3 records the direct-key result: 0 means no hit, 1
	/// means the already-selected entry was hit again and acts like a confirm, and 2 means the
	/// selection moved, so nothing else runs this frame.
	/// </summary>
	void menu_tactics_ctrl(gameSystem.GameLib app) {
		int num;
		int num2;
		int num3 = 0;
		// Direct keys are read only while no joyCnt bit in 1225 is held; get_sc_key_idx turns the
		// triggered bit into an entry index.
		if ((app.joyCnt & 1225L) == 0L && (this.shared_data.joyTrg & 16773120L) != 0L) {
			num = this.get_sc_key_idx(this.shared_data.joyTrg & 16773120L);
			if (app.selGrp == 0) {
				if (app.selSys != (byte)num) {
					app.selSys = (byte)num;
					this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
					this.snd_req_sub(app, 15, 1);
					num3 = 2;
				} else {
					num3 = 1;
				}
			} else if (num >= 5) {
				num -= 5;
				app.selGrp = 1;
				app.selSys = (byte)num;
				if (app.selSys == 0) {
					app.selEqu = 0;
				} else {
					// The cursor starts on the member's stored tactic at scr_hensu[1013 +
					// character index]; row 0 starts at 0.
					app.selEqu = (byte)app.scr_hensu[1013 + (int)app.scr_hensu[269 + (int)app.selSys - 1]];
				}
				this.sel_ctrl_sub_init(app, 0, (int)app.selEqu, 5, 1, 1);
				this.snd_req_sub(app, 16, 1);
				num3 = 2;
			} else if (app.selEqu != (byte)num) {
				app.selEqu = (byte)num;
				this.sel_ctrl_sub_init(app, 0, (int)app.selEqu, 5, 1, 1);
				this.snd_req_sub(app, 15, 1);
				num3 = 2;
			} else {
				num3 = 1;
			}
		}
		if (num3 != 2) {
			// Confirm comes from joyTrg bit 1024 or num3 == 1. From the left list it moves focus
			// to the tactic list; from the tactic list it stores selEqu and returns focus to the
			// left list.
			if ((this.shared_data.joyTrg & 1024L) != 0L || num3 == 1) {
				this.snd_req_sub(app, 16, 1);
				if (app.selGrp == 0) {
					app.selGrp = 1;
					if (app.selSys == 0) {
						app.selEqu = 0;
					} else {
						app.selEqu = (byte)app.scr_hensu[1013 + (int)app.scr_hensu[269 + (int)app.selSys - 1]];
					}
					this.sel_ctrl_sub_init(app, 0, (int)app.selEqu, 5, 1, 1);
				} else {
					// Row 0 writes the chosen tactic for every party slot from 0 to player_max -
					// 1.
					if (app.selSys == 0) {
						num = 0;
						while (num < (int)app.player_max) {
							num2 = (int)app.scr_hensu[269 + num];
							app.scr_hensu[1013 + num2] = (short)app.selEqu;
							num++;
						}
					} else {
						num2 = (int)app.scr_hensu[269 + (int)app.selSys - 1];
						app.scr_hensu[1013 + num2] = (short)app.selEqu;
					}
					app.selGrp = 0;
					this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
				}
				// Returning here means sel_ctrl does not act on the freshly reinitialised cursor
				// in the same frame.
				return;
			}
		}
		// Only frames without a direct key hit reach ordinary cursor movement, which applies to
		// whichever list has focus.
		if (num3 == 0) {
			if (app.selGrp == 0) {
				app.selSys = (byte)this.sel_ctrl(app);
			} else {
				app.selEqu = (byte)this.sel_ctrl(app);
			}
		}
	}
	/// <summary>
	/// Draws the left party list and the five-entry tactic list. Each tactic owns two consecutive
	/// entries in array2/array4: index num * 2 is the description line and num * 2 + 1 is the
	/// rating line.
	/// </summary>
	void menu_tactics_draw(gameSystem.GameLib app) {
		int num;
		int num2;
		int num3;
		string[] array = new string[]{
			"\u5168\u529b\u3067\u6226\u3048\uff01",
			"\u30d0\u30e9\u30f3\u30b9\u91cd\u8996\u3067\uff01",
			"\u6bb4\u308a\u306b\u5c02\u5ff5\u3057\u308d\uff01",
			"\u4f53\u529b\u306b\u6c17\u3092\u3064\u3051\u308d\uff01",
			"\u9632\u5fa1\u306b\u5fb9\u305b\u3088\uff01"
		};
		string[] array2 = new string[]{
			"\u30d6\u30ec\u30a4\u30af\u30b9\u30ad\u30eb\u30fb\u30a8\u30ca\u30b8\u3092\u591a\u7528\u3059\u308b",
			"\u653b\u6483:\u25ce \u30b9\u30ad\u30eb:\u25ce \u30a8\u30ca\u30b8:\u25ce \u30a2\u30a4\u30c6\u30e0:\u00d7",
			"\u653b\u5b88\u30d0\u30e9\u30f3\u30b9\u826f\u304f\u6226\u3046",
			"\u653b\u6483:\u25ce \u30b9\u30ad\u30eb:\u25cb \u30a8\u30ca\u30b8:\u25cb \u30a2\u30a4\u30c6\u30e0:\u00d7",
			"\u7269\u7406\u653b\u6483\u306e\u307f\u3067\u6226\u3046",
			"\u653b\u6483:\u25ce \u30b9\u30ad\u30eb:\u00d7 \u30a8\u30ca\u30b8:\u00d7 \u30a2\u30a4\u30c6\u30e0:\u00d7",
			"HP\u3092\u826f\u304f\u307f\u3066\u6226\u3046",
			"\u653b\u6483:\u25cb \u30b9\u30ad\u30eb:\u25b3 \u30a8\u30ca\u30b8:\u25b3 \u30a2\u30a4\u30c6\u30e0:\u25cb",
			"\u7269\u7406\u653b\u6483\u306f\u305b\u305a\u9632\u5fa1\u3084\u30b9\u30ad\u30eb\u3092\u4f7f\u7528\u3059\u308b",
			"\u653b\u6483:\u00d7 \u30b9\u30ad\u30eb:\u25cb \u30a8\u30ca\u30b8:\u25cb \u30a2\u30a4\u30c6\u30e0:\u00d7"
		};
		string[] array3 = new string[]{
			"\u5168\u529b\u8fce\u6218\uff01    ",
			"\u6ce8\u91cd\u5e73\u8861\uff01          ",
			"\u53ea\u7ba1\u6253\u5c31\u597d\uff01   ",
			"\u91cf\u529b\u800c\u884c\uff01       ",
			"\u540e\u64a4\u63a9\u62a4\uff01   "
		};
		string[] array4 = new string[]{
			"\u4f7f\u7528\u7279\u6280\u548c\u80fd\u91cf\u6280\u8fdb\u653b\u3002                       ",
			"\u666e\u901a\u653b\u51fb\uff1a\u25ce \u7279\u6280\uff1a\u25ce \u80fd\u91cf\u6280\uff1a\u25ce \u9053\u5177\uff1a\u00d7             ",
			"\u653b\u9632\u7ed3\u5408\u3002                                    ",
			"\u666e\u901a\u653b\u51fb\uff1a\u25ce \u7279\u6280\uff1a\u25cb \u80fd\u91cf\u6280\uff1a\u25cb \u9053\u5177\uff1a\u00d7             ",
			"\u53ea\u4f7f\u7528\u7269\u7406\u653b\u51fb\u3002                           ",
			"\u666e\u901a\u653b\u51fb\uff1a\u25ce \u7279\u6280\uff1a\u00d7 \u80fd\u91cf\u6280\uff1a\u00d7 \u9053\u5177\uff1a\u00d7           ",
			"\u8fdb\u653b\u65f6\u7559\u610f HP \u7684\u503c\u3002                        ",
			"\u666e\u901a\u653b\u51fb\uff1a\u25cb \u7279\u6280\uff1a\u25b3 \u80fd\u91cf\u6280\uff1a\u25b3 \u9053\u5177\uff1a \u25cb             ",
			"\u53ea\u4f7f\u7528\u7279\u6280\u548c\u80fd\u91cf\u6280\u8fdb\u653b\uff0c\u9002\u65f6\u8fdb\u884c\u9632\u5fa1\u3002                                 ",
			"\u666e\u901a\u653b\u51fb\uff1a\u00d7 \u7279\u6280\uff1a\u25cb \u80fd\u91cf\u6280\uff1a\u25cb \u9053\u5177\uff1a\u00d7            "
		};
		num = 0;
		while (num < (int)(app.player_max + 1)) {
			num2 = 32;
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			if (num == (int)app.selSys) {
				num2 = 8256;
				this.__setColor(app, 16776960);
				if (app.selGrp != 0) {
					num2 = 64;
				}
			}
			// Left rows use area ids 12 + num while they have focus and 17 + num otherwise;
			// menu_tactics_ctrl undoes that offset of 5.
			this.draw_win_cur_area(app, 4, 104 + num * 75, 320, 65, num2, (app.selGrp == 0) ? (12 + num) : (17 + num));
			this.setFont(0, 24);
			if (num == 0) {
				if (gameSystem.japan) {
					this.drawString_sub(app, "一括設定", 12, 110 + num * 75, 4);
				} else {
					this.drawString_sub(app, "战斗策略设置             ", 12, 110 + num * 75, 4);
				}
			} else {
				num3 = (int)app.scr_hensu[269 + num - 1];
				this.__setColor(app, 16776960);
				this.drawString_sub(app, this.get_chr_name(app, num3), 12, 110 + num * 75, 4);
				this.__setColor(app, 16777215);
				if (gameSystem.japan) {
					// The stored tactic value indexes the five names, so it must be 0..4.
					this._drawString(array[(int)app.scr_hensu[1013 + num3]], 13, 136 + num * 75);
				} else {
					this._drawString(array3[(int)app.scr_hensu[1013 + num3]], 13, 136 + num * 75);
				}
			}
			num++;
		}
		this.fillRectRGB(336, 94, 622, 30, -1308595457, 0, 1);
		this.setFont(0, 24);
		this.__setColor(app, 16776960);
		if (gameSystem.japan) {
			this._drawString("命令リスト", 364, 97);
		} else {
			this._drawString("命令行表        ", 364, 97);
		}
		this.__setColor(app, 16777215);
		if (gameSystem.japan) {
			this._drawString("行動率\u3000高い ◎-〇-△ 低い\u3000×しない", 540, 97);
		} else {
			this._drawString("高 ◎-〇-△ 低  ×: 无                     ", 540, 97);
		}
		this.window_draw3(app, 336, 124, 622, 512, 512);
		num = 0;
		while (num < 5) {
			num2 = 32;
			if (num == (int)app.selEqu && app.selGrp != 0) {
				num2 = 8256;
			}
			// Tactic rows get area ids 12 + num only while that list has focus; otherwise they get
			// 0.
			this.draw_win_cur_area(app, 359, 134 + num * 100, 580, 90, num2, (app.selGrp != 0) ? (12 + num) : 0);
			this.setFont(0, 24);
			this.__setColor(app, 16744448);
			if (gameSystem.japan) {
				this._drawString(array[num], 367, 141 + num * 100);
			} else {
				this._drawString(array3[num], 367, 141 + num * 100);
			}
			this.__setColor(app, 16777215);
			if (gameSystem.japan) {
				this._drawString(array2[num * 2], 386, 164 + num * 100);
			} else {
				this._drawString(array4[num * 2], 386, 164 + num * 100);
			}
			this.__setColor(app, 16776960);
			if (gameSystem.japan) {
				this._drawString(array2[num * 2 + 1], 391, 191 + num * 100);
			} else {
				this._drawString(array4[num * 2 + 1], 391, 191 + num * 100);
			}
			num++;
		}
		// A dark overlay dims the tactic list while the left list has focus.
		if (app.selGrp == 0) {
			this.fillRectRGB(336, 124, 622, 512, -1308622848, 0, 1);
		}
	}
	/// <summary>
	/// Back handler: from the tactic list it returns focus to the left list. From the left list it
	/// restores the main menu selection on selMnu and closes the page.
	/// </summary>
	void menu_tactics_ret(gameSystem.GameLib app) {
		if (app.selGrp != 0) {
			app.selGrp = 0;
			this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
		} else {
			this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			if (gameSystem.japan) {
				app.menu_title = "\u83dc\u5355  ";
			} else {
				app.menu_title = "\u83dc\u5355  ";
			}
			this.kill_menu();
		}
	}
	/// <summary>
	/// Two-stage entry. While show_chr_sel is 0, it only switches to character selection over the
	/// party and clears mnuFlg bit 16. Otherwise it resets the five-row equipment cursor, loads the
	/// shown character's images and registers the equipment delegates.
	/// </summary>
	void menu_soubi_init(gameSystem.GameLib app) {
		if (app.show_chr_sel == 0) {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			this.shared_data.mnuFlg &= -17;
			this.sel_ctrl_sub_init(app, 1, (int)app.show_chr, (int)app.player_max, 1, 1);
		} else {
			app.show_equ_sel = 0;
			app.selEqu = 0;
			app.selAsk = 0;
			app.genCnt = 0;
			this.sel_ctrl_init(app, 0, (int)app.selEqu, 5);
			int idx = (int)app.scr_hensu[269 + (int)app.show_chr];
			app.sub_cock_draw_cancel_flg = 1;
			this.menu_stat_img_set(app, idx);
			this.image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
			this.image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);
			if (gameSystem.japan) {
				app.menu_title = "EQUIPMENT";
			} else {
				app.menu_title = "\u88c5\u5907       ";
			}
			this.add_menu(new gameSystem.Delegate(this.menu_soubi_ctrl), new gameSystem.Delegate(this.menu_soubi_draw), new gameSystem.Delegate(this.menu_soubi_ret));
		}
	}
	/// <summary>
	/// Per-frame input for the equipment page. While mnuFlg bit 524288 is clear, the slot list
	/// takes input; while it is set, the auto-equip prompt does.
	/// </summary>
	void menu_soubi_ctrl(gameSystem.GameLib app) {
		// genCnt rises by 20 per call, reaching 100 from 0 in five calls; it restarts at 0 when
		// the shown character changes.
		if (app.genCnt < 100) {
			app.genCnt += 20;
		}
		int num;
		int num2;
		if ((this.shared_data.mnuFlg & 524288L) == 0L) {
			num = 0;
			if ((app.joyCnt & 1225L) == 0L) {
				// Here num means 1 confirm, 2 previous character and 3 next character. Selecting
				// row 4 directly confirms at once without the move sound, and hitting the current
				// row again also confirms.
				if ((this.shared_data.joyTrg & 126976L) != 0L) {
					num2 = this.get_sc_key_idx(this.shared_data.joyTrg & 126976L);
					if (app.selEqu != (byte)num2) {
						app.selEqu = (byte)num2;
						this.sel_ctrl_init(app, 0, (int)app.selEqu, 5);
						if (app.selEqu == 4) {
							num = 1;
						} else {
							this.snd_req_sub(app, 15, 1);
						}
					} else {
						num = 1;
					}
				} else if ((this.shared_data.joyTrg & 17592186044416L) != 0L) {
					num = 2;
				} else if ((this.shared_data.joyTrg & 35184372088832L) != 0L) {
					num = 3;
				}
			}
			if ((this.shared_data.joyTrg & 1024L) != 0L || num == 1) {
				this.snd_req_sub(app, 16, 1);
				// Rows 0-3 open the slot submenu; row 4 opens the prompt with selAsk 1 and selOdr
				// 1 preselected.
				if (app.selEqu < 4) {
					this.menu_soubi_sub_init(app);
				} else {
					app.selAsk = 1;
					app.selOdr = 1;
					this.shared_data.mnuFlg |= 524288;
				}
			} else if ((app.joyCnt & 192L) != 0L || (byte)num >= 2) {
				if (app.player_max > 1) {
					this.snd_req_sub(app, 15, 1);
					// Character cycling wraps: with player_max 3, going back from slot 0 gives 2
					// and going forward from 2 gives 0. Images are then reloaded and genCnt
					// restarts.
					if ((app.joyCnt & 128L) != 0L || num == 2) {
						app.show_chr -= 1;
						if (app.show_chr < 0) {
							app.show_chr = (sbyte)(app.player_max - 1);
						}
					} else {
						app.show_chr += 1;
						if (app.show_chr >= app.player_max) {
							app.show_chr = 0;
						}
					}
					this.menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
					app.genCnt = 0;
				}
			} else {
				app.selEqu = (byte)this.sel_ctrl(app);
			}
		} else {
			num = 0;
			if ((app.joyCnt & 1225L) == 0L) {
				// selAsk 1 is the two-option choice; selAsk 2 is the follow-up step, where bit
				// 2097152 alone acts as confirm.
				if ((int)app.selAsk == 1) {
					if ((this.shared_data.joyTrg & 1572864L) != 0L) {
						// Subtracting 7 maps the two keys in mask 1572864 to options 0 and 1; in
						// touch mode a change of option also confirms at once.
						num2 = this.get_sc_key_idx(this.shared_data.joyTrg & 1572864L) - 7;
						if (app.selOdr != (byte)num2) {
							app.selOdr = (byte)num2;
							if (this.touch_mode == 0) {
								this.snd_req_sub(app, 15, 1);
							} else {
								num = 1;
							}
						} else {
							num = 1;
						}
					}
				} else if ((this.shared_data.joyTrg & 2097152L) != 0L) {
					num = 1;
				}
			}
			// Mask 1280 covers both 1024 and 256. Bit 1024 or a direct hit confirms, while 256
			// alone closes the prompt.
			if ((this.shared_data.joyTrg & 1280L) != 0L || num != 0) {
				if ((this.shared_data.joyTrg & 1024L) != 0L || num != 0) {
					this.snd_req_sub(app, 16, 1);
					if (app.selAsk == 1) {
						// A nonzero selOdr runs saikyou_soubi_set for each of the player_num_get
						// party slots; 0 runs it only for the shown character. The prompt then
						// advances to selAsk 2.
						if (app.selOdr != 0) {
							num2 = 0;
							while (num2 < (int)this.player_num_get(app)) {
								int idx = (int)app.scr_hensu[269 + num2];
								this.saikyou_soubi_set(app, idx, 1);
								num2++;
							}
						} else {
							int idx2 = (int)app.scr_hensu[269 + (int)app.show_chr];
							this.saikyou_soubi_set(app, idx2, 1);
						}
						app.selAsk = 2;
					} else if (app.selAsk == 2) {
						this.shared_data.mnuFlg &= -524289;
						app.selAsk = 0;
						app.selOdr = 0;
						app.sftKeyChg2 = 21;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						app.item_use_mode = 0;
					}
				} else if ((this.shared_data.joyTrg & 256L) != 0L) {
					this.snd_req_sub(app, 15, 1);
					this.shared_data.mnuFlg &= -524289;
				}
				// cptDrw bit 2 is set after every prompt key handled here.
				app.cptDrw |= 2;
				return;
			}
			// joyCnt bits 9 toggle selOdr while the choice is shown: (1 + 1) & 1 gives 0 and (0 +
			// 1) & 1 gives 1.
			if ((app.joyCnt & 9L) != 0L && (int)app.selAsk == 1) {
				this.snd_req_sub(app, 15, 1);
				app.selOdr = (byte)((int)(app.selOdr + 1 & 1));
			}
		}
	}
}
