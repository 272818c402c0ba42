/*
 * Draws the speaker-name plate and the script message window, and handles script-side writes to
 * flag and variable arrays plus parsing of move-command parameters. scr_msg_draw lays out up to
 * three message lines, revealing characters in step with scr_msg_put_cnt. When waiting on a
 * choice, it also draws selection rows or shop icon buttons and marks the window flags. Both draw
 * methods end by resetting the font to size 24, so later drawing starts from that size.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Name colours, indexed by name_win_idx; every index of 10 or more shares entry 10.
	/// </summary>
	int[] chr_name_col;
	/// <summary>
	/// Indexed as [scr_hensu[250], row], where row 0..3 is chosen in scr_msg_draw; this one is used
	/// when not japan.
	/// </summary>
	string[,] e_shop_sel_msg_tbl;
	string[,] shop_sel_msg_tbl;

	/// <summary>
	/// Skips drawing when name_win_cod is 99, or while effect mode 1, 2 or 3 (low 7 bits of
	/// efe_draw_flg) runs without mov_next_flg. It also skips when more effects are queued than
	/// tefe_lock_cnt, unless gamPha is 56.
	/// </summary>
	private void scr_name_draw(gameSystem.GameLib app) {
		int num = 466;
		int num2 = 0 - screen_ofx;
		int num3 = 410;
		if (app.name_win_cod == 99) {
			return;
		}
		if (app.efe_draw_flg != 0 && !app.mov_next_flg) {
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1) {
				return;
			}
		}
		if (this.shared_data.effect_req_cnt > app.tefe_lock_cnt && this.shared_data.gamPha != 56) {
			return;
		}
		this.name_window_draw(app, num2, num3, 0, 0);
		if (gameSystem.japan) {
			this.setFont(0, 36);
		} else {
			this.setFont(0, 33);
		}
		int num4 = num2 + 12;
		num = num3 + 5;
		if ((int)app.name_win_idx < 10) {
			this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
		} else {
			this.__setColor(app, this.chr_name_col[10]);
		}
		this.setHutiColor(app, 0);
		if (gameSystem.japan) {
			this.drawString_sub(app, this.get_pname_chg(app, gameSystem.chr_name_tbl[(int)app.name_win_idx]), num4 + 150, num, 1);
		} else {
			this.drawString_sub(app, this.get_pname_chg(app, gameSystem.e_chr_name_tbl[(int)app.name_win_idx]), num4 + 150, num, 1);
		}
		this.setFont(0, 24);
	}

	/// <summary>
	/// num6/num7 give the default text origin (40, 470); scr_msg_up_flg raises it by 10 when
	/// uin_cnt_max is 2, otherwise by 20.
	/// </summary>
	private void scr_msg_draw(gameSystem.GameLib app) {
		int num4 = 0;
		int num5 = 0;
		int num6 = 40;
		int num7 = 60;
		this.setFont(0, 36);
		if (app.scr_msg_up_flg != 0) {
			if (app.uin_cnt_max == 2) {
				num7 -= 10;
			} else {
				num7 -= 20;
			}
		}
		int num10 = 0 + num6;
		int num20 = 410 + num7 + num4;
		int num21 = 48;

		// Choice mode: with two options (uin_cnt_copy / 2 == 2) rows start at y 494 with 74 px
		// spacing, otherwise at 467 with 64 px.
		if (app.scr_msg_wait == 2) {
			if (app.scr_msg_shop_msg_flg == 0) {
				if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
					if (app.uin_cnt_copy / 2 == 2) {
						num20 = 494 + num4;
						num21 = 74;
					} else {
						num20 = 467 + num4;
						num21 = 64;
					}
				}
			}
		} else if (app.scr_msg_user_x >= 0) {
			num10 = 0 + app.scr_msg_user_x;
			num20 = 458 + app.scr_msg_user_y;
		} else if (app.scr_tbox_msg_flg != 0) {
			if (app.scr_msg_line == 1) {
				num20 = 248;
			} else {
				num20 = 226;
			}
			this.setFont(0, 24);
		}
		if (app.scr_msg_wait == 2 && app.uin_posi[(int)app.sel_idx][2] != 0) {
			int num26 = 157284;
			int num27 = 28835;
			// Fixed-point values scaled by 100 and divided by 65535, giving 240 and 44 for the row
			// pattern.
			int num23 = (num26 * 100 + 58982) / 65535;
			int num24 = (num27 * 100 + 58982) / 65535;
			// Icon ids per shop mode: rows 0 and 1 hold three buttons, rows 2 and 3 hold two. Row
			// 2 or 3 is picked when scr_hensu[303] is 4 or 3.
			int[][] array = new int[][] {
				new int[] {
					71,
					72,
					74
				},
				new int[] {
					75,
					76,
					74
				},
				new int[] {
					73,
					74
				},
				new int[] {
					126,
					74
				}
			};
			if (app.scr_msg_shop_msg_flg != 0) {
				this.fillRectGradationRGB(-screen_ofx, 0, screen_width, 458, 127, 0, 70, 70, 0);
				// Mode 2 draws no currency panel; mode 3 shows the coin count from scr_hensu[255],
				// and other modes show the value read via sint_get at 308.
				if (app.scr_hensu[303] != 2) {
					this.draw_ptn(app, 290, 420 + screen_ofx, 0);
					this.setFont(0, 24);
					this.__setColor(app, 16777215);
					if (app.scr_hensu[303] == 3) {
						if (gameSystem.japan) {
							this._drawString("コイン所持数", 670 + screen_ofx, 10);
						} else {
							this._drawString("战斗币         ", 670 + screen_ofx, 10);
						}
						this.draw_kazu_str(app, (int)app.scr_hensu[255], 1, 940 + screen_ofx, 10);
					} else {
						if (gameSystem.japan) {
							this._drawString("GOLD", 876 + screen_ofx, 10);
						} else {
							this._drawString("金币  ", 876 + screen_ofx, 10);
						}
						this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 842 + screen_ofx, 10);
					}
					this.setFont(0, 36);
				}
			}
			for (int l = 0; l < app.uin_cnt_copy / 2; l++) {
				if (app.scr_msg_shop_msg_flg == 0) {
					if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
						// Unselected rows use KEY_DIR_18 as their colour value; the selected row
						// pulses via icade_col_par_get. Each row is registered as input key 12 +
						// l.
						int num28 = KEY_DIR_18;
						if (l == (int)app.sel_idx) {
							num28 = this.icade_col_par_get();
						}
						this.draw_ptn_sub2(app, 182, 0, num20 + l * num21 - 4, num23, num24, 0, 100, num28, 0, 0, 0, 0, 0, 0);
						this.sys_key_req(12 + l, 0, num20 + l * num21 - 4, 960, 44, 1, 2);
						continue;
					}
				}
				int num29 = 100;
				if (l == (int)app.sel_idx && this.shared_data.sys_save[19] != 0) {
					num29 = this.icade_col_par_get();
				}
				if (app.scr_hensu[303] != 4 && app.scr_hensu[303] != 3) {
					int num25 = 0;
					if (app.scr_hensu[303] == 2) {
						num25 = 1;
					}
					this.draw_menu_icon_button(app, array[num25][l], 225 + l * 180, 175, 100, 12 + l, num29, 0, 0, 0, 0);
				} else {
					int num25 = 2;
					if (app.scr_hensu[303] == 3) {
						num25 = 3;
					}
					this.draw_menu_icon_button(app, array[num25][l], 309 + l * 180, 175, 100, 12 + l, num29, 0, 0, 0, 0);
				}
			}
			// Bit 32 marks a choice window; bit 1 marks a plain message window, which mode 5 does
			// not set.
			this.shared_data.sys_window_flg = (this.shared_data.sys_window_flg | 32);
		} else if (app.scr_msg_wait != 5) {
			this.shared_data.sys_window_flg = (this.shared_data.sys_window_flg | 1);
		}
		int num30 = app.scr_msg_put_cnt / 10;
		int num31 = 0;
		for (int m = 0; m < 3 && m <= (int)app.scr_msg_line; m++) {
			if (m == 0 || num30 > num31) {
				int num32 = num30 - num31;
				if (num32 > (int)app.scr_msg_cnt[m]) {
					num32 = (int)app.scr_msg_cnt[m];
				}
				if (m == 0) {
					// The fixed prompt above shop, plate or mode-5 choices is drawn first, and it
					// pushes the message lines down 32 px.
					if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5) {
						if (app.scr_hensu[277] == 5) {
							if (gameSystem.japan) {
								this._code_drawString(app, "さあ、どのランクに挑戦しますか？", 0, 65535, num10, num20, 0, 65535);
							} else {
								this._code_drawString(app, "确定要挑战该试炼吗？                     ", 0, 65535, num10, num20, 0, 65535);
							}
						} else if (app.scr_hensu[303] == 3) {
							if (gameSystem.japan) {
								this._code_drawString(app, "どうするの？", 0, 65535, num10, num20, 0, 65535);
							} else {
								this._code_drawString(app, "请问要做什么？                   ", 0, 65535, num10, num20, 0, 65535);
							}
						} else {
							int num33;
							// Picks the table column: 0 when a plate is active, otherwise 1, 2 or
							// 3 from scr_hensu[303] values 0, 1 or other.
							if (app.yad_plate_flg != 0) {
								num33 = 0;
							} else if (app.scr_hensu[303] == 0) {
								num33 = 1;
							} else if (app.scr_hensu[303] == 1) {
								num33 = 2;
							} else {
								num33 = 3;
							}
							if (gameSystem.japan) {
								this._code_drawString(app, this.shop_sel_msg_tbl[(int)app.scr_hensu[250], num33], 0, 65535, num10, num20, 0, 65535);
							} else {
								this._code_drawString(app, this.e_shop_sel_msg_tbl[(int)app.scr_hensu[250], num33], 0, 65535, num10, num20, 0, 65535);
							}
						}
						num20 += 32;
					}
				}
				app.cur_msg_len = (short)this.get_str_width(app.a_msg[m].ToString());
				// Line spacing shrinks by the font's difference from 36; for example, font 24
				// gives 48 - 12 = 36 px.
				if (this.font_size != 36) {
					num5 = this.font_size - 36;
				}
				this._code_drawString(app, app.scr_msg[m], 0, 65535, num10, num20 + m * (num21 + num5), 0, num32);
				num31 += (int)app.scr_msg_cnt[m];
				num30 = app.scr_msg_put_cnt / 10;
			}
		}
		if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0) {
			if (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) || ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2)) {
				if (app.scr_voice_req_flg != 0) {
					this.draw_ptn_sub2(app, 292 + app.sysTim / 4 % 3, 3, 474, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				}
				// The bobbing prompt arrow (offset 0–4 px) appears only once every character is
				// revealed and the message waits for input.
				if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
					if (app.scr_tbox_msg_flg == 0) {
						this.draw_ptn(app, 196, 922 + this.disp_size_ofs, 570 + num4 + app.sysTim / 4 % 5);
					} else {
						this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
					}
				}
			}
		}
		this.mes_chr_make_chk(app);
		this.setFont(0, 24);
	}

	private void scr_msg_code_set(gameSystem.GameLib app) {
		app.mes_fuki_cnt = 0;
		// Counters are zeroed so the pass over all lines below counts codes from scratch, using a
		// limit of 65534 instead of the 65535 used by drawing.
		app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
		for (int i = 0; i < 3; i++) {
			if (i > (int)app.scr_msg_line) {
				break;
			}
			app.cur_msg_len = (short)this.get_str_width(app.a_msg[i].ToString());
			this._code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 65534);
		}
	}

	private void scr_flg_set(gameSystem.GameLib app, int idx, int data) {
		// Flags 53..529 are writable always, and any index is writable while the unprotect flag is
		// 1.
		if (idx >= 53 && idx <= 529 || app.scr_unprotect_flg == 1) {
            app.scr_flg[idx] = (sbyte)data;
			int num = idx;
			if (num != 65) {
			} else {
			    // Setting flag 65 to 1 also forces flag 19 to 2.
			    if (data == 1) {
					app.scr_flg[19] = 2;
				}
			}
			if ((idx >= 185 && idx <= 190) || (idx >= 201 && idx <= 229)) {
				this.set_kakin_event_flg(app);
			}
		}
	}
	private void scr_hensu_set(gameSystem.GameLib app, int idx, int data) {
		// Index 9999 is not a variable: it sets the unprotect switch used by both setters.
		if (idx == 9999) {
			app.scr_unprotect_flg = (sbyte)data;
			return;
		}
		if ((idx >= 18 && idx <= 268) || app.scr_unprotect_flg == 1) {
			app.scr_hensu[idx] = (short)data;
		}
	}
	/// <summary>
	/// Parses a comma list ending in ')' from menustr, starting one past str_num_idx; the loop ends
	/// only when str_num_get leaves ')' in str_end_cod. Values at positions pmax and beyond are
	/// read but dropped.
	/// </summary>
	private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax) {
		int num = 0;
		char c = cod;
		// For 'V', slot 0 stores the code character itself and pmax grows by one, so parsed values
		// start at slot 1; only slot 1 can then be filled.
		if (c != 'V') {
		} else {
			app.wk_move_cmd_para[pcnt][idxcnt][num] = (short)cod;
			num++;
			pmax++;
		}
		app.str_num_idx++;
		app.str_end_cod = '\0';
		while (app.str_end_cod != ')') {
			int num2 = this.str_num_get(app, menustr, app.str_num_idx, ",)");
			if (num < pmax) {
				switch (cod) {
				case 'E':
					// For effect type 17, the fourth value also supplies bits 8–15 and 16–23 to
					// slots 5 and 6, while the sbyte cast below keeps its low byte.
					if (num == 3 && (int)app.wk_move_efe_para[pcnt][0] == 17) {
						app.wk_move_efe_para[pcnt][5] = (sbyte)(num2 >> 8 & 255);
						app.wk_move_efe_para[pcnt][6] = (sbyte)(num2 >> 16 & 255);
					}
					app.wk_move_efe_para[pcnt][num] = (sbyte)num2;
					break;
				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para[pcnt][idxcnt][num] = (short)num2;
					break;
				case 'H':
					app.wk_move_hset_para[pcnt][idxcnt][num] = (short)num2;
					break;
				case 'V':
					if (num < 2) {
						app.wk_move_cmd_para[pcnt][idxcnt][num] = (short)num2;
					}
					break;
				}
			}
			num++;
		}
		app.str_end_cod = cp_str[app.str_num_idx];
		app.str_num_idx++;
		// After parsing, 'D' writes 0 and 'U' writes 1 just past the last value; for "(a,b,c)",
		// slot 3 is set.
		switch (cod) {
		case 'D':
			app.wk_move_fset_para[pcnt][idxcnt][num] = 0;
            break;
		case 'U':
			app.wk_move_fset_para[pcnt][idxcnt][num] = 1;
			break;
		}
	}
	/// <summary>
	/// del_com_str splits base_str into two texts: the first sets cur_msg_len, and the second is
	/// drawn. Flags pack colour and centring as col_num &lt;&lt; 8 | (cen_flg &amp; 1); colour 3
	/// centred gives 769.
	/// </summary>
	private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg) {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		System.Text.StringBuilder stringBuilder2 = new System.Text.StringBuilder();
		if (col_num > 9) {
			col_num = 9;
		}
		this.del_com_str(app, stringBuilder, stringBuilder2, base_str);
		app.cur_msg_len = (short)this.get_str_width(stringBuilder.ToString());
		return this._code_drawString(app, stringBuilder2.ToString(), 0, 65535, x, y, col_num << 8 | (cen_flg & 1), 65535);
	}
}
