public partial class gameSystem {
	int[] flg_eve_sys_set_cancel_tbl;
	/// <summary>
	/// For each of makObjCnt entries, slot k = obj_chr_idx + i is a character slot and makObjIdx[i]
	/// is a byte-code offset j; j of 0 means the slot should be hidden rather than built.
	/// </summary>
	private void sub_obj_make_ctrl(gameSystem.GameLib app)
	{
		app.obj_chr_cnt = app.makObjCnt;
		for (int i = 0; i < app.obj_chr_cnt; i++) {
			int j = app.makObjIdx[i];
			int k = (i + app.obj_chr_idx);
			// A slot with gchr_flg bit 1 set and gchr_flg2 bit 2 clear is kept; it changes only
			// when j is 0, becoming hidden (gchr_flg2 = 2) with a map redraw requested, and
			// continue skips rebuilding in both cases.
			if ((app.gchr_flg[k] & 1) != 0 && (app.gchr_flg2[k] & 2) == 0) {
				if (j == 0) {
					app.gchr_flg[k] = KEY_DIR_5;
					app.gchr_flg2[k] = 2;
					app.gchr_char_type[k] = 2;
					app.map_rewrite_flg = 1;
				}
				continue;
			}
			// Only slots marked by gchr_flg2 bit 2 are rebuilt, and only for a nonzero j; both
			// flag words are zeroed first so gchr_Chara starts from a cleared slot.
			if (j != 0 && (app.gchr_flg2[k] & 2) != 0) {
				app.gchr_flg[k] = 0;
				app.gchr_flg2[k] = 0;
				// Byte j+3 packs two arguments: for 0x52 the high nibble 5 and low nibble 2 are
				// each masked with KEY_DIR_3 before being passed.
				sbyte b = (sbyte)get_byte_code(app, j + 3);
				gchr_Chara(app, k, (short)get_byte_code(app, j + 4), (short)get_byte_code(app, j + 5), (sbyte)get_byte_code(app, j + 1), (sbyte)get_byte_code(app, j + 2), (sbyte)(b >> 4 & KEY_DIR_3), (sbyte)(b & KEY_DIR_3), (short)get_byte_code(app, j + 6), (short)get_byte_code(app, j + 7), (short)get_byte_code(app, j + 8), (short)get_byte_code(app, j + 9), (short)get_byte_code(app, j + 10), (sbyte)get_byte_code(app, j + 11), (sbyte)get_byte_code(app, j + KEY_DIR_0), 0, -1, 0);
			}
		}
	}

	/// <summary>
	/// Mode 0 commits the event; Scr_event_go_chk_sub with another mode only reports whether it
	/// could start.
	/// </summary>
	private bool Scr_event_go_chk(gameSystem.GameLib app, short ev_num)
	{
		return Scr_event_go_chk_sub(app, ev_num, 0);
	}

	/// <summary>
	/// Returns true when character ev_num has a usable script entry, and the guard admits it only
	/// while no script is pending (scr_flg[KEY_DIR_24] and scr_hensu[3] both zero), the gchr_flg
	/// bit 536870912 is clear and the character type is not 1.
	/// </summary>
	private bool Scr_event_go_chk_sub(gameSystem.GameLib app, short ev_num, sbyte mode)
	{
		int i;
		int j;
		int k;
		bool b = false;
		if ((app.gchr_flg[ev_num] & 536870912) == 0 && app.scr_flg[KEY_DIR_24] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1) {
			// These script variables are written before the lookup, so they stay changed even when
			// no entry is found; slot 10 keeps only the low byte, e.g. ev_num 300 gives 44.
			app.scr_hensu[2] = app.scr_hensu[KEY_DIR_3];
			app.scr_hensu[10] = (short)(ev_num & 255);
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			// i is a byte-code offset, negative when nothing matches; byte i+1 holds the action
			// code, where 0 means no action.
			i = scr_action_chk_sub(app, app.scr_hensu[KEY_DIR_3], tbl_make_base[1], tbl_make_makFlg[1], mode);
			if (i >= 0) {
				j = get_byte_code(app, i + 1);
				if (j != 0) {
					k = 1;
					// Action KEY_DIR_10 also needs a map message to exist; eve_msg_go_chk updates
					// map_msg_eve and scr_hensu[275] and [278] whatever it returns.
					if (j == KEY_DIR_10 && !eve_msg_go_chk(app)) {
						k = 0;
					}
					if (k == 1) {
						if (j == 4 && app.set_par_flg == 0) {
							app.makParCnt = 0;
						}
						// Committing stores the action code in scr_hensu[3] and raises
						// scr_flg[KEY_DIR_24], which makes this guard and Scr_lock_chk treat a
						// script as running until they are reset.
						if (mode == 0) {
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)j;
							app.scr_hensu[0] = 2;
							app.scr_flg[KEY_DIR_24] = 1;
						}
						b = true;
					}
				}
			}
		}
		return b;
	}

	private bool Scr_lock_chk(gameSystem.GameLib app)
	{
		// Order matters: a pending NPC event request locks first, and scr_msg_wait 3 without
		// mov_next_chk unlocks before the general busy test could lock.
		if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7) {
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			return true;
		}
		else if (app.scr_msg_wait == 3 && !app.mov_next_chk) {
			return false;
		}
		else if (app.scr_flg[KEY_DIR_24] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			if (app.scr_msg_wait == 2) {
				// &= -257 clears bit 256 after the OR above, so in wait state 2 that bit ends up
				// clear even if SYS_KEY_BUTTON_ON contains it.
				shared_data.sys_window_flg &= -257;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs a movement script at byte offset idx, resuming at chr_mov_idx; chr_mov_flg 0
	/// initialises, 2 reads commands and 1 means a step is under way until chr_mov_code_get sets it
	/// back to 2. Returns true only when the end marker is met with the mover on its target.
	/// </summary>
	private bool chr_mov_ctrl(gameSystem.GameLib app, int idx)
	{
		bool b = false;
		if (app.chr_mov_flg == 0) {
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)app.plyIdx;
			app.chr_mov_spd = KEY_DIR_3;
			app.chr_mov_dis = 60;
			// Bit 262144 marks the current mover; &= -262337 later clears it together with bits
			// 192, since 262337 - 1 = 262144 + 192.
			app.gchr_flg[app.chr_mov_num] |= 262144;
			app.chr_mov_x = app.chr_mov_y = -1;
		}
		if (app.chr_mov_flg == 2) {
			bool b2 = true;
			while (b2) {
				// Bytes -128 to -122 are commands and any other byte is a direction stored in
				// chr_mov_cod; only -127, -126 and -125 keep the loop reading in the same call.
				sbyte b3 = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
				switch (b3) {
					case -128:
						// The end marker is not consumed until the mover stands on its object
						// position, so later calls read it again while a redraw is requested.
						if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
							if (app.chr_mov_ply != 0) {
								app.player_walk_end_flg = 7;
							}
							app.gchr_flg[app.chr_mov_num] &= -262337;
							app.chr_mov_flg = 0;
							b = true;
						} else {
							app.map_rewrite_flg = 1;
						}
						b2 = false;
						break;
					// Switches the mover to the character number in the next byte, using up two
					// bytes.
					case -127:
						app.gchr_flg[app.chr_mov_num] &= -262337;
						app.chr_mov_idx++;
						app.chr_mov_num = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
						app.gchr_flg[app.chr_mov_num] |= 262144;
						app.chr_mov_idx++;
						break;
					case -126:
						app.gchr_flg[app.chr_mov_num] |= 192;
						app.chr_mov_idx++;
						break;
					case -125:
						app.gchr_flg[app.chr_mov_num] &= -193;
						app.chr_mov_idx++;
						break;
					case -123: {
						if (app.scr_hensu[3] == KEY_DIR_15) {
							sbyte b4 = app.gchr_muki[app.chr_mov_num];
							app.scr_flg[KEY_DIR_27] = b4;
							app.gchr_muki[1] = b4;
						} else if (app.scr_hensu[3] == KEY_DIR_29) {
							app.gchr_muki[app.chr_mov_num] = 2;
							if ((shared_data.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0) {
								app.chr_mov_spd = KEY_DIR_18;
							}
							app.ply_old_x = app.gchr_x[app.plyIdx];
							app.ply_old_y = app.gchr_y[app.plyIdx];
						} else {
							// Otherwise the walk targets character 1's object position, which
							// chr_mov_code_get compares to end the step.
							int i2 = 1;
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i2], app.gchr_y[i2]);
							}
							app.chr_mov_x = app.gchr_object_x[i2];
							app.chr_mov_y = app.gchr_object_y[i2];
						}
						app.chr_mov_dis = 60;
						app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						b2 = false;
						break; }
					case -122: {
						// Mirrors case -123, using character 2 and KEY_DIR_17.
						if (app.scr_hensu[3] == KEY_DIR_17) {
							sbyte b5 = app.gchr_muki[app.chr_mov_num];
							app.scr_flg[KEY_DIR_28] = b5;
							app.gchr_muki[2] = b5;
						} else {
							int i3 = 2;
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i3], app.gchr_y[i3]);
							}
							app.chr_mov_x = app.gchr_object_x[i3];
							app.chr_mov_y = app.gchr_object_y[i3];
						}
						app.chr_mov_dis = 60;
						app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						b2 = false;
						break; }
					case -124: {
						app.scr_flg[KEY_DIR_1] = 1;
						app.view_x = (app.view_object_x = app.scr_x);
						app.view_y = (app.view_object_y = app.scr_y);
						app.chr_mov_spd = KEY_DIR_18;
						// Distance runs from the mover to one 60-unit cell past the visible area,
						// screen size rounded up to whole cells: screen_width 480 gives 539/60 = 8
						// cells, so with scr_x 0 and gchr_x 120 direction 0 yields 360. Codes
						// outside 0 to 3 keep the old distance.
						switch (app.chr_mov_cod) {
							case 0:
								app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width + 59) / 60) * 60 - app.gchr_x[app.chr_mov_num]);
								break;
							case 1:
								app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60);
								break;
							case 2:
								app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60);
								break;
							case 3:
								app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + 59) / 60) * 60 - app.gchr_y[app.chr_mov_num]);
								break;
						}
						app.map_rewrite_flg = 1;
						if (app.chr_mov_num == app.plyIdx) {
							app.chr_mov_ply = 1;
						}
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						b2 = false;
						break; }
					default:
						app.map_rewrite_flg = 1;
						if (app.chr_mov_num == app.plyIdx) {
							app.chr_mov_ply = 1;
						}
						app.chr_mov_cod = b3;
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						b2 = false;
					        break;
				}
			}
		}
		return b;
	}

	private bool chr_mov_code_get(gameSystem.GameLib app, int num)
	{
		bool b = false;
		// True while num is the active mover with a step under way; the step ends when no target
		// is set (-1) or the target position is reached.
		if (app.chr_mov_flg == 1 && app.chr_mov_num == num) {
			if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
				app.chr_mov_flg = 2;
			}
			b = true;
		}
		return b;
	}

	private bool eve_msg_go_chk(gameSystem.GameLib app)
	{
		app.map_msg_eve = (app.scr_hensu[275] = chk_event(app, 4, app.scr_hensu[299]));
		if (eve_msg_go_chk_sub(app, app.scr_hensu[275])) {
			return true;
		}
		else {
			return false;
		}
	}

	private bool eve_msg_go_chk_sub(gameSystem.GameLib app, short ev_num)
	{
		// 9999 means no event; the message key is 10000 + ev_num (5 gives 10005) and is kept in
		// scr_hensu[278] only on a hit, 9999 otherwise.
		if (ev_num != 9999) {
			int a = map_eve_msg_key_get(app, ev_num);
			int i = chk_scr_msg(app, app.scr_hensu[306], a);
			if (i != -1) {
				app.scr_hensu[278] = (short)a;
				scr_msg_clr(app);
				return true;
			}
		}
		app.scr_hensu[278] = 9999;
		return false;
	}

	private int map_eve_msg_key_get(gameSystem.GameLib app, int ev_num)
	{
		int i = 10000 + ev_num;
		return i;
	}

	private void mes_chr_make_chk(gameSystem.GameLib app)
	{
		// chrMakChk is cleared whether or not the lookup succeeds, so char_make_ctrl runs at most
		// once per request.
		if (app.chrMakChk && app.scr_hensu[1] != 0) {
			if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
				char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}

	private void mes_worp_chk(gameSystem.GameLib app)
	{
		if (app.mes_worp_flg != 0) {
			// A warp within the current map, or to map 207, moves the character in place; any
			// other target goes through set_map_pos.
			if ((app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[63] == 0) {
				chara_worp(app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);
				if (app.scr_flg[KEY_DIR_ANA_ALL4] == 2) {
					efe_set(app, 11, 4, 480, 320, 0);
					app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
				}
			} else {
				set_map_pos(app, app.scr_hensu[260]);
				app.scr_hensu[6] = 6;
				if (app.scr_flg[74] == 0) {
					app.map_name_cancel = 1;
				}
			}
			app.mes_worp_flg = 0;
		}
	}

	private bool flg_eve_sys_set_chk(gameSystem.GameLib app, int eve)
	{
		bool flag = true;
		// Accepts only 0 to 169 outside the cancel table, so flg_eve_sys_set writes scr_flg slots
		// 230 to 399.
		if (eve >= 0 && eve < 170) {
			int j = flg_eve_sys_set_cancel_tbl.Length;
			for (int i = 0; i < j; i++) {
				if (eve == flg_eve_sys_set_cancel_tbl[i]) {
					flag = false;
					break;
				}
			}
		} else {
			flag = false;
		}
		return flag;
	}

	private void flg_eve_sys_set(gameSystem.GameLib app, int eve)
	{
		if (flg_eve_sys_set_chk(app, eve)) {
			app.scr_flg[230 + eve] = 1;
		}
	}

	private void txt_spd_chg(gameSystem.GameLib app)
	{
		// Other values leave scr_msg_cnt_add unchanged.
		if (shared_data.sys_save[6] == 1) {
			app.scr_msg_cnt_add = 10;
		} else if (shared_data.sys_save[6] == 0) {
			app.scr_msg_cnt_add = 5;
		}
	}

	private int get_top_msg_idx(gameSystem.GameLib app)
	{
		int i = 0;
		int j = -1;
		// A slot is free when its first entry is 9999; -1 means all KEY_DIR_18 slots are taken.
		for (i = 0; i < KEY_DIR_18; i++) {
			if (app.top_msg_tbl[i][0] == 9999) {
				j = i;
				break;
			}
		}
		return j;
	}

	private int get_top_msg_idx2(gameSystem.GameLib app)
	{
		int i = 0;
		int j = -1;
		for (i = 0; i < KEY_DIR_18; i++) {
			// An empty string marks a free slot; -1 means none.
			if (app.top_msg[i].Length <= 0) {
				j = i;
				break;
			}
		}
		return j;
	}

	private void del_msg_com(gameSystem.GameLib app, string msg)
	{
		int i;
		int j = msg.Length;
		i = 0;
		while (i < j) {
			// Only the first "T(" is handled: the text after the first following ')' goes into a
			// free top_msg slot, and nothing is stored when no ')' follows or no slot is free.
			if (msg[i] == 'T' && i + 1 < j && msg[i + 1] == '(') {
				int k = i;
				int l = 0;
				while (k < j) {
					if (l == 0 && msg[k] == ')') {
						if (k < j) {
							int m = get_top_msg_idx2(app);
							if (m >= 0) {
								app.top_msg[m] = msg.Substring(k + 1);
							}
						}
						l = 1;
					}
					k++;
				}
				break;
			}
			i++;
		}
	}

	private void del_msg_str(gameSystem.GameLib app, System.Text.StringBuilder ret_msg, string msg)
	{
		int i;
		int j = msg.Length;
		i = 0;
		while (i < j) {
			// Copies each run from '%' through ')' inclusive and drops all else: "a%b(1)c" gives
			// "%b(1)"; a run with no ')' copies to the end.
			if (msg[i] == '%') {
				while (i < j) {
					ret_msg.Append(msg.Substring(i, 1));
					if (msg[i] == ')') {
						break;
					}
					i++;
				}
			}
			i++;
		}
	}

	private void del_com_str(gameSystem.GameLib app, System.Text.StringBuilder ret_msg, System.Text.StringBuilder ret_msg2, string msg)
	{
		int i;
		int j = msg.Length;
		i = 0;
		while (i < j) {
			// ret_msg gets msg without %...% sections, ret_msg2 keeps them minus the closing '%':
			// "a%x%b" yields "ab" and "a%xb".
			if (msg[i] == '%') {
				ret_msg2.Append(msg.Substring(i, 1));
				i++;
				while (i < j) {
					if (msg[i] == '%') {
						break;
					}
					ret_msg2.Append(msg.Substring(i, 1));
					i++;
				}
			} else {
				ret_msg.Append(msg.Substring(i, 1));
				ret_msg2.Append(msg.Substring(i, 1));
			}
			i++;
		}
	}
}
