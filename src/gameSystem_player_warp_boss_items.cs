/*
 * Handles the player's timed movement aids, warps after a fall or when a script moves a character,
 * and the support items picked up in boss fights. Accessory timers and the item effect drain the
 * value in scr_hensu[1416 + party slot], which bos_war_item_get also refills as MP.
 * worp_pos_para_set matches a character's tile against fall_area_tbl and then either queues a
 * script warp with parameters from fall_worp_tbl or calls gctrl_chara_worp to move the character
 * back to a stored return point. Each active support item keeps a countdown that bos_war_item_ctrl
 * ticks, bos_war_item_ckpt_draw shows as a gauge, and bos_war_item_spc_chk reads its stat columns
 * from.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Display names for support items, indexed by column 12 of bos_war_item_stat_tbl; a negative
	/// index there means no name is drawn.
	/// </summary>
	string[] bos_war_item_name_tbl;
	/// <summary>
	/// Rows of tile bounds {minX, minY, maxX, maxY, map code, flag}, ended by a row whose first
	/// entry is -1; a row is used only when the flag is 0.
	/// </summary>
	int[][] fall_area_tbl;
	/// <summary>
	/// Warp parameters, one row per fall_area_tbl row with the same index: entry 0 is the count,
	/// entries 1 to 3 are copied as is, and entry 4 is a packed flag and value.
	/// </summary>
	short[][] fall_worp_tbl;
	private int player_main_sub(GameLib app, int num)
	{
		int ret = 0;

		return ret;
	}

	/// <summary>
	/// The checks short-circuit, so when sys_save[9] is set, boots_chk does not run and boots_time
	/// is not refreshed on that call.
	/// </summary>
	private int speed_max_chk(GameLib app)
	{
		int mode = 0;

		//	アクセサリー高速化
		if (shared_data.sys_save[9] != 0 ||
		    boots_chk(app) ||
		    bos_war_item_spc_chk(app, 2) > 0) mode = 1;

		return mode;
	}

	/// <summary>
	/// Counts down boots_time and takes one point from the player's slot each time it runs out.
	/// Example: if the equipment status is 5, a reload sets 30, the 30th decrement reaches 0 and
	/// removes a point, and the next call reloads, so one point lasts 31 calls. While support item
	/// column 2 is active, the point is not taken.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int tim;
		int idx = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[1416 + idx] > 0) {
			tim = app.boots_time;
			if (tim > 0) {
				// If the equipment no longer reports the status, the timer is dropped without
				// charging a point.
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0) {
					tim = 0;
				} else {
					tim--;
					if (tim <= 0 && bos_war_item_spc_chk(app, 2) == 0) {
						app.scr_hensu[1416 + idx]--;
						if (app.scr_hensu[1416 + idx] < 0) {
							app.scr_hensu[1416 + idx] = 0;
						}
					}
				}
			} else {
				// Reload from the equipment value times 6; if the status is 0, the timer stays 0
				// and nothing is charged.
				tim = soubi_status_chk(app, app.plyIdx, 61440);
				tim *= 6;
			}
			app.boots_time = tim;
		}
	}

	/// <summary>
	/// Performs the same reload as boots_ctrl but never counts down. Returns true while the timer
	/// runs or player special 8 is set, and only when the slot is above 0. The result is forced to
	/// false during message wait 3 or a script lock.
	/// </summary>
	private bool boots_chk(GameLib app)
	{
		bool mode = false;
		int tim;
		int idx = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[1416 + idx] > 0) {
			tim = app.boots_time;
			if (tim > 0) {
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0) {
					tim = 0;
				}
			} else {
				tim = soubi_status_chk(app, app.plyIdx, 61440);
				tim *= 6;
			}
			app.boots_time = tim;
			if (tim > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0) {
				mode = true;
			}
		}
		if (mode) {
			if (app.scr_msg_wait == 3 || Scr_lock_chk(app)) {
				mode = false;
			}
		}

		return mode;
	}

	/// <summary>
	/// Charges the whole cost up front: status times 5 is taken from the slot and becomes
	/// spike_time. Example: a status of 4 with a slot of 30 leaves 10 and a timer of 20. With a
	/// slot of 15, the cost drops to 0, so nothing is charged and the timer stays off.
	/// </summary>
	private bool spike_chk(GameLib app)
	{
		bool mode = false;
		int tim;
		int idx = app.scr_hensu[269 + app.plyIdx];
		if (app.spike_time == 0) {
			tim = soubi_status_chk(app, app.plyIdx, 53248);
			if (tim > 0) {
				tim *= 5;
				if (app.scr_hensu[1416 + idx] < tim) {
					tim = 0;
				}
				app.scr_hensu[1416 + idx] -= (short)tim;
				if (app.scr_hensu[1416 + idx] < 0) {
					app.scr_hensu[1416 + idx] = 0;
				}
			}
			app.spike_time = tim;
		} else {
			// A timer already running at entry counts as active on this call.
			mode = true;
		}
		tim = app.spike_time;
		if (tim > 0) {
			if (soubi_status_chk(app, app.plyIdx, 53248) == 0) {
				tim = 0;
			} else {
				--tim;
				app.spike_time = tim;
			}
		}
		if (tim > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0) {
			mode = true;
		}

		return mode;
	}

	/// <summary>
	/// Turns the current movement direction into a key mask and feeds it to spc_key_set, but only
	/// when the walk warp counter has run out. Directions 4 to 7 are the unions of two of the masks
	/// for 0 to 3; for example, 4 is 64|1, the masks for 0 and 1. Direction 127 gives no key.
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		long key = 0;

		app.not_srip_cnt = 0;

		if (app.worpWalkOld <= 0) {
			key = 0;
			switch (app.gchr_move_muki[app.plyIdx]) {
				case 127:
					break;
				case 0:
					key = 64;
					break;
				case 1:
					key = 1;
					break;
				case 2:
					key = 128;
					break;
				case 3:
					key = 8;
					break;
				case 4:
					key = 65;
					break;
				case 5:
					key = 129;
					break;
				case 6:
					key = 136;
					break;
				case 7:
					key = 72;
					break;
			}

			// Priority order is the remembered input joy_memo, then the current joy_chk, then the
			// direction-derived key. The last two apply only when joy_chk or joySripKey already
			// holds a move bit.
			if (app.joy_memo != -1) {
				if ((app.joy_memo & DEF_KEY_MOVE) != 0) {
					spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, 8, 1);
					app.joySripKey = 0;
				} else if (key != 0) {
					if ((app.joy_chk & DEF_KEY_MOVE) != 0 || (app.joySripKey & DEF_KEY_MOVE) != 0) {
						if ((app.joy_chk & DEF_KEY_MOVE) != 0) {
							spc_key_set(app, app.joy_chk & DEF_KEY_MOVE, 8, 1);
							shared_data.joy = app.joy_chk;
							app.joySripKey = 0;
						} else {
							spc_key_set(app, key & DEF_KEY_MOVE, 8, 1);
							shared_data.joy = key;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Snaps the position down to a multiple of spd, capped at 15, and resyncs the 16.16
	/// fixed-point copies. Example: x = 37 with spd 8 gives 37 % 8 = 5, so x becomes 32 and
	/// ply_fmov_x becomes 32 * 65536.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		if (spd > 15) {
			spd = 15;
		}
		int x = app.gchr_x[num] % spd;
		int y = app.gchr_y[num] % spd;
		if (x != 0) {
			app.gchr_x[num] = app.gchr_object_x[num] -= (short)x;
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		}
		if (y != 0) {
			app.gchr_y[num] = app.gchr_object_y[num] -= (short)y;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}

	/// <summary>
	/// Returns the side on which chkNum lies as seen from num, in the codes move_muki_get uses: 3
	/// below, 1 above, 2 left, 0 right. It returns -1 when num's span does not cover chkNum's
	/// centre on one axis or the boxes overlap on the other.
	/// </summary>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		int size_x = app.gchr_atr_size_x[num] - 1;
		int size_y = app.gchr_atr_size_y[num] - 1;

		int chk_x = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
		int chk_y = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;
		if (app.gchr_x[num] <= chk_x && app.gchr_x[num] + size_x >= chk_x) {
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)) {
				return 1;
			} else if (app.gchr_y[num] + size_y <= app.gchr_object_y[chkNum]) {
				return 3;
			}
		} else if (app.gchr_y[num] <= chk_y && app.gchr_y[num] + size_y >= chk_y) {
			if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)) {
				return 2;
			} else if (app.gchr_x[num] + size_x <= app.gchr_object_x[chkNum]) {
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Picks the axis with the larger distance, with ties going horizontal. Example: from (0,0) to
	/// (10,-20), |dx| = 10 &lt; |dy| = 20 and dstY is smaller, so the result is 1.
	/// </summary>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short w_x = (short)(dstX - srcX);
		short w_y = (short)(dstY - srcY);
		if (w_x < 0) w_x *= -1;
		if (w_y < 0) w_y *= -1;

		sbyte muki;
		if (w_x < w_y) {
			if (dstY > srcY) {
				muki = 3;
			} else {
				muki = 1;
			}
		} else if (dstX < srcX) {
			muki = 2;
		} else {
			muki = 0;
		}

		return muki;
	}

	/// <summary>
	/// Any move with both deltas non-zero gives a diagonal code: 7 or 6 when dstY is larger, 4 or 5
	/// otherwise, with 5 and 6 when dstX is smaller. Straight moves fall back to the same rules as
	/// move_muki_get, and a zero move gives 0.
	/// </summary>
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short w_x = (short)(dstX - srcX);
		short w_y = (short)(dstY - srcY);
		if (w_x < 0) w_x *= -1;
		if (w_y < 0) w_y *= -1;

		sbyte muki;
		if (w_x != 0 && w_y != 0) {
			if (dstY > srcY) {
				if (dstX < srcX) {
					muki = 6;
				} else {
					muki = 7;
				}
			} else {
				if (dstX < srcX) {
					muki = 5;
				} else {
					muki = 4;
				}
			}
		} else if (w_x < w_y) {
			if (dstY > srcY) {
				muki = 3;
			} else {
				muki = 1;
			}
		} else if (dstX < srcX) {
			muki = 2;
		} else {
			muki = 0;
		}

		return muki;
	}

	/// <summary>
	/// Resolves a warp for character num. A matching fall area with a non-zero count queues the
	/// warp through script variables. Otherwise the character is moved back to its return point,
	/// and a player takes a 5 percent HP penalty.
	/// </summary>
	private void worp_pos_para_set(GameLib app, int num)
	{
		int cnt;
		int x, y, work, map_work;
		int i = 0;
		int bldCnt = 0;	// 建物枚挙数格納用

		//--------------------------------
		//	バトル遷移中にワープを回避
		if (num < 2 && app.scr_hensu[269 + num] < 0) {
			return;
		}

		// Clears the saved carried-character index if it is this character itself.
		if (num == app.old_ply_act_num) {
			app.old_ply_act_num = -1;
		}

		// Converts pixels to 60-pixel tiles. The map code joins the low 6 bits of scr_hensu[299]
		// shifted left 2 with scr_hensu[300]; for example, 5 and 2 give 22.
		x = app.gchr_x[num] / 60;
		y = app.gchr_y[num] / 60;
		map_work = (app.scr_hensu[299] & 0x3f) << 2 | app.scr_hensu[300];

		//	すべての落ちる位置ポインタを洗いだす
		for (; fall_area_tbl[bldCnt][0] != -1; bldCnt++) ;
		//	周囲にマッチする落下範囲を探す
		for (i = 0; i < bldCnt; i++) {
			// If no row matches, i ends at bldCnt, so the fall_worp_tbl row at the terminator's
			// index is used.
			if (map_work == fall_area_tbl[i][4] && x >= fall_area_tbl[i][0] && y >= fall_area_tbl[i][1] && x <= fall_area_tbl[i][2] && y <= fall_area_tbl[i][3] && fall_area_tbl[i][5] == 0) {
				break;
			}
		}

		app.makParCnt = fall_worp_tbl[i][0];

		work = 0;
		// scr_hensu[1397] is a one-shot request: it is consumed here and later marks the warp with
		// mst_lok_fall. Bit 2 of scr_hensu[1394] is cleared unless bit 64 is set.
		if(app.scr_hensu[1397] != 0){
			app.scr_hensu[1397] = 0;
			if ((app.scr_hensu[1394] & 64) == 0) {
				app.scr_hensu[1394] &= ~2;
			}

			work = 1;
		}
		if (app.makParCnt > 0) {
			for (cnt = 0; cnt < 3; cnt++) {
				app.makParDat[cnt] = fall_worp_tbl[i][cnt + 1];
			}

			// The fourth entry packs the flag in bits 0 and 1 and the value in bits 2 to 7.
			// Example: 157 gives flag 1 and value 39, both stored, and the count is fixed at 5.
			if (app.makParCnt > 3) {
				int work2 = fall_worp_tbl[i][cnt + 1];
				int flg, data;
				flg = work2 & 3;
				data = (work2 >> 2) & 63;
				app.makParDat[cnt] = data;
				app.makParDat[cnt + 1] = flg;
				app.makParCnt = 5;
			}
			if (app.gchr_char_type[num] == 0) {
				//	ワープ中移動しているならば移動を停止する
				if ((app.scr_hensu[1394] & 8) != 0) {
					app.gchr_flg[app.ply_act_num] |= 16;
					lift_chr_flg_set(app, app.old_ply_act_num);
					app.old_ply_act_num = -1;
				}
				// Writes the same scr_hensu[3]/[0] pair that ply_getItem_chk and
				// gctrl_Scr_event_go_chk_sub use to start script work, with num in scr_hensu[11].
				app.scr_hensu[11] = (short)num;
				app.scr_hensu[3] = 46;
				app.scr_hensu[0] = 1;
				if (work != 0) {
					app.mst_lok_fall = 1;
				}
			} else {
				app.gchr_flg[num] |= 16;
				lift_chr_flg_set(app, num);
			}
		} else {
			// ply_ent_flg 3 is read by gctrl_chara_worp, which stores the return point again and
			// then resets the flag.
			app.ply_ent_flg = 0;
			x = app.gchr_make_x[num];
			y = app.gchr_make_y[num];
			if (app.gchr_char_type[num] == 0) {
				app.ply_ent_flg = 3;
				x = app.scr_hensu[1426 + num];
				y = app.scr_hensu[1428 + num];

				//	ダメージ取得
				int dmg = 0;
				int idx = app.scr_hensu[269 + num];
				// Penalty is 5 percent of max HP, truncated; for example, 300 gives 15. HP is
				// floored at 1, so this warp never kills.
				if (idx >= 0 && idx < 2) dmg = app.scr_hensu[1414 + idx] * 5 / 100;
				app.gchr_hp[num] -= (short)dmg;
				if (app.gchr_hp[num] <= 0) {
					app.gchr_hp[num] = 1;
				}

				if ((app.scr_hensu[1394] & 128) != 0) {
					// With bit 128 set, the partner at index (num + 1) & 1 pays the same penalty
					// against its own max HP.
					int num2 = (num + 1) & 1;
					idx = app.scr_hensu[269 + num2];
					if (idx >= 0 && idx < 2) {
						dmg = app.scr_hensu[1414 + idx] * 5 / 100;
						app.gchr_hp[num2] -= (short)dmg;
						if (app.gchr_hp[num2] <= 0) {
							app.gchr_hp[num2] = 1;
						}
					}
				}

				app.cptDrw |= 2;
				//	プレイヤー専用処理にする
				if (num == app.plyIdx) {
					app.worpPosX = x;
					app.worpPosY = y;
					//	プレイヤーの向きはユーザー設定をできるようにするため
					app.worpMuki = app.gchr_muki[num];

					app.worpMap = app.scr_hensu[(1424 + app.plyIdx)];
					app.scr_hensu[6] = 6;

					app.local_map_jmp = -1;
				} else {
					gctrl_chara_worp(app, num, (short) x, (short) y, app.gchr_muki[num]);
				}
			} else {
				gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app, num);
		}
	}

	/// <summary>
	/// Places character num at chip coordinates and resets the scroll, damage and animation state
	/// tied to the old spot. For the two party slots, it keeps the return points
	/// scr_hensu[1426/1428 + slot] and the packed directions in scr_hensu[1613] in step. It also
	/// moves the camera and any carried character.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		int cnt;
		//	 ワープ行為で話しかけられている状態をキャンセル
		if (num == app.plyIdx) {
			app.ms_lock_cnt = 0;

			//	ポップアップ解除
			fukidasi_ctrl(app, -1);
		}

		if (num < 2) {
			app.ply_dam[num] = 0;
			app.old_speed = -1;
			if (num == app.plyIdx) app.first_suberi_flg = 0;
			app.chr_ptn_lock_wait[num] = 0;
		}

		app.scr_hensu[1394] &= ~32;
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;

		// Only the low byte is kept, because directions are stored as one byte per slot in
		// scr_hensu[1613].
		muki &= 255;

		//	キャラクター情報。
		if (num == app.plyIdx) spc_key_init(app);
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;
		if (num < 2) {
			// ply_fmov holds positions in 16.16 fixed point, so it must be rewritten whenever
			// gchr_x and gchr_y jump.
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

			//	移動アニメがなかった場合における同期補正
			if ((app.scr_hensu[1394] & 2048) == 0) {
				if (app.ply_ent_flg >= 2) {
					app.scr_hensu[1426 + num] = chipx;
					app.scr_hensu[1428 + num] = chipy;
					if (num == 0) {
						//	リーダーは入れ物が左側
						app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0xff00) | (muki & 0xff));
					} else {
						//	サブは入れ物が右側
						app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0x00ff) | ((muki & 0xff) << 8));
					}

					//	同期補正
					if (app.plyIdx == num && (app.scr_hensu[1394] & 2) == 0) {
						int work_x, work_y, work_muki;
						work_muki = muki;
						work_x = chipx;
						work_y = chipy;
						// worpMukiSub and worpPosXSub/YSub are one-shot overrides for the partner;
						// -1 means unset, and they are reset to -1 once used.
						if (app.worpMukiSub != -1) {
							work_muki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1) {
							work_x = app.worpPosXSub;
							work_y = app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}

						// num is flipped to the partner to write its slot and flipped back, so
						// code below still sees the original character.
						num = (num + 1) & 1;
						app.scr_hensu[1426 + num] = (short) work_x;
						app.scr_hensu[1428 + num] = (short) work_y;
						if (num == 0) {
							//	リーダーは入れ物が左側
							app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0xff00) | (work_muki & 0xff));
						} else {
							//	サブは入れ物が右側
							app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0x00ff) | ((work_muki & 0xff) << 8));
						}

						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) work_muki;

						num = (num + 1) & 1;
					}
				}
			} else {
				// With bit 2048 set, the stored return point and direction override the requested
				// coordinates. The partner is exempt when bit 2 is set.
				if (num != app.ply_sub_num || (app.scr_hensu[1394] & 2) == 0) {
					app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[1426 + num];
					app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[1428 + num];
					if (num == 0) {
						//	リーダーは入れ物が左側
						muki = (short)(app.scr_hensu[1613] & 0xff);
					} else {
						//	サブは入れ物が右側
						muki = (short)((app.scr_hensu[1613] >> 8) & 0xff);
					}
				}
			}
		}

		// ply_enter_flg affects only this call and is reset to 0 at the end of the block. Values 1
		// and 2 from a player fall start the 4-step walk-in unless bit 2048 or 128 is set, and
		// values below 2 also store the return point.
		if (app.ply_ent_flg > 0) {
			//	プレイヤーのワープでがけ下に落ちたパターンは、そのまま移動演出させる
			if (num == app.plyIdx && app.ply_ent_flg <= 2) {
				if ((app.scr_hensu[1394] & 2176) == 0) {
					app.worpWalkOld = app.worpWalk = 4;
				}
			}

			if (app.ply_ent_flg < 2) {
				if (num == app.plyIdx) {
					//	復帰ポイント設定
					if ((app.scr_hensu[1394] & 2048) == 0) {
						app.scr_hensu[1426 + num] = chipx;
						app.scr_hensu[1428 + num] = chipy;
						if (num == 0) {
							//	リーダーは入れ物が左側
							app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0xff00) | (muki & 0xff));
						} else {
							//	サブは入れ物が右側
							app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0x00ff) | ((muki & 0xff) << 8));
						}
						//	同期補正
						if ((app.scr_hensu[1394] & 2) == 0) {
							int work_x, work_y, work_muki;
							work_muki = muki;
							work_x = chipx;
							work_y = chipy;
							if (app.worpMukiSub != -1) {
								work_muki = app.worpMukiSub;
								app.worpMukiSub = -1;
							}
							if (app.worpPosXSub != -1) {
								work_x = app.worpPosXSub;
								work_y = app.worpPosYSub;
								app.worpPosXSub = app.worpPosYSub = -1;
							}

							num = (num + 1) & 1;
							app.scr_hensu[1426 + num] = (short) work_x;
							app.scr_hensu[1428 + num] = (short) work_y;
							if (num == 0) {
								//	リーダーは入れ物が左側
								app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0xff00) | (work_muki & 0xff));
							} else {
								//	サブは入れ物が右側
								app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 0x00ff) | ((work_muki & 0xff) << 8));
							}
							app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) work_muki;
							num = (num + 1) & 1;
						}
					}
					ply_buf_chg(app, chipx, chipy, 0);

				}
			}
			app.ply_ent_flg = 0;
		}

		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte) muki;

		chr_height_set(app, num);

		// Only for the character the camera follows, scr_hensu[1395]. In a synchronized warp, the
		// partner's view is set first so the followed character ends up in view.
		if (num == app.scr_hensu[1395]) {
			//---------------------
			// 同期化ワープ
			if (app.scr_hensu[290] != 0) {
				app.scr_now_x = app.gchr_x[(num + 1) & 1];
				app.scr_now_y = app.gchr_y[(num + 1) & 1];
				gctrl_char_view_change(app, (num + 1) & 1);
			}
			//---------------------
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[13] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0) app.mag_atk_cnt = 0;
			app.cptDrw |= 2;
			//	ロープ中だったか
			if (app.ply_efe_num == 5) {
				app.worpWalkOld = app.worpWalk = 0;
			}
			//	メニュー使用中だったならば、フラグを解除する
			if (app.scr_flg[17] != 0) {
				app.scr_flg[17] = 0;
			}
			// When scr_flg[15] is 0, type-1 characters with flag bit 1 are sent back to their
			// spawn positions.
			for (cnt = app.eveChrCnt - 1; cnt >= 0; cnt--) {
				if(app.gchr_char_type[cnt] == 1){
					if(app.scr_flg[15] == 0 &&
					   (app.gchr_flg[cnt] & 1) != 0){
						app.gchr_x[cnt] = app.gchr_object_x[cnt] = app.gchr_make_x[cnt];
						app.gchr_y[cnt] = app.gchr_object_y[cnt] = app.gchr_make_y[cnt];
						chr_height_set(app, cnt);
					}
				}
			}
			for (cnt = 0; cnt < 1; cnt++) {
				app.tama_flg[cnt] = 0;
			}
		}
		if (num == 0) {
			if (app.scr_hensu[1395] == 0) {
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~524288;
			}

			//---------------------
			//	サブキャラ同期ワープ
			if (app.old_ply_act_num != -1) {
				app.scr_hensu[1394] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			if ((app.scr_hensu[1394] & 12) != 0) {
				if (app.ply_act_num > 0) {
					// Lines up the carried character's bottom with the leader's. Example: a leader
					// y of 300 and a carried height of 33 give 300 + 8 - 32 = 276. The x is chipx,
					// which may already come from the return point.
					chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1) {
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte) muki;
					if (app.ply_act_num < 2) {
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}
				//	サブが存在しない
				else if (app.old_ply_act_num == -1) {
					//	補正処置を行わないようにする
					app.scr_hensu[1394] &= ~1036;
				}
			}
		}

		if (app.draw_fall_line != 0) {
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
			if (num < 2) {
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}

		app.now_chr_worp_flg = 1;

		//	マップ上に、プレイヤーが通過できないオブジェクトが出現したかチェックする
		if (num == app.plyIdx) {
			map_top_obj_chk(app);
		}
	}

	/// <summary>
	/// Scans characters from the highest index down and returns the first one that is on screen,
	/// alive and not translucent, and whose distance from (x, y) is below num's width minus 16.
	/// Example: width 48 gives a threshold of 32. It returns -1 when none qualifies.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		int count, lite;

		for (count = app.eveChrCnt - 1; count >= 0; count--) {
 			if(count == num) continue;
			if(chk_scr_area(app, count, app.gchr_x[count], app.gchr_y[count],0,0)	//	画面外判定
			   && gchr_chk_life(app,count)												//	存在判定
			   && (app.gchr_flg[count] & 32) == 0 								//	半透明判定
			   ){
				lite = sub_dis_get_light(app, x, y, app.gchr_x[count], app.gchr_y[count]);
				if (lite < app.gchr_atr_size_x[num] - 16) {
					break;
				}
			}
		}

		return count;
	}

	private void move_lop_end_set(GameLib app, int num)
	{
		// Jumps the move script to its end and syncs the object and fixed-point positions so the
		// loop stops where the character stands.
		int cnt = move_chr_chk(app, num);
		if (cnt >= 0) {
			app.move_pos_idx[cnt] = app.move_pos_cnt[cnt];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[cnt] = 0;
			app.move_lop_chr = -1;
			if (num < 2) {
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
	}

	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
	}

	/// <summary>
	/// Tests whether the label script matches event character ev_num; scr_move_flg is set to 4 on
	/// every call. With mode 0 a match also starts the event, and any other mode only reports it.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
	{
		bool ret = false;
		int cnt, flg, run;

		app.scr_move_flg = 4;
		if ((app.gchr_flg[ev_num] & 0x20000000) == 0 &&
		    app.scr_flg[24] == 0 &&
		    app.scr_hensu[3] == 0 &&
		    app.gchr_char_type[(int)ev_num] != 1) {
			//	現在処理中のラベル番号を更新しておく
			app.scr_hensu[2] = app.scr_hensu[15];//	現在処理中のイベント番号（ラベル指定）
			app.scr_hensu[10] = (short)ev_num;

			// The player's position is saved before scr_action_chk_sub runs.
			app.scr_hensu[1408 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[1410 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			if ((cnt = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[15]], tbl_make_base[1], tbl_make_makFlg[1], mode)) >= 0) {
				flg = get_byte_code(app, cnt + 1);
				//	遷移が発生する可能性を考慮する
				if (flg != 0) {
					run = 1;
					// Code 22 runs only when eve_msg_go_chk allows it. Code 4 discards queued warp
					// parameters unless set_par_flg is set.
					if (flg == 22 && !eve_msg_go_chk(app)) {
						run = 0;
					}

					//	パターンが一致したら実行開始
					if (run == 1) {
						if (flg == 4 && app.set_par_flg == 0) {
							app.makParCnt = 0;
						}
						if (mode == 0) {
							app.movKey = 0;
							//	現在進行中のイベントに対して実際の遷移先がどの値なのか把握する
							app.eve_chr_num = ev_num;

							//	対象プレイヤー
							app.scr_hensu[3] = (short) flg;
							app.scr_hensu[0] = 2;
							app.scr_flg[24] = 1;

							app.scr_hensu[1398] = (short)app.plyIdx;
							// 移動データの取り込み
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						ret = true;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Tests whether the point 12 pixels right and down from (x, y) lies inside the player's box,
	/// edges included. On a pickup it applies the item, plays sound 11 and resets the display count
	/// for slot num.
	/// </summary>
	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
	{
		x += 12;
		y += 12;
		if (x >= app.gchr_x[app.plyIdx] && x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] && y >= app.gchr_y[app.plyIdx] && y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx]) {
			//	戦闘サポートアイテム
			if ((item & 0x4000) != 0) {
				item &= 0x0fff;
				bos_war_item_get(app, item);
				snd_req_sub(app, 11, 1);
				app.itemDspCnt[num] = 0;
				return;
			}

			//	拡張アイテム
			int exItem;
			if ((item_dat_tbl[item][0] & 16) != 0) {
				exItem = item_dat_tbl[item][2];
				app.selUse = 0;
			//	普通のアイテムイベント
			} else {
				// Ordinary items go through item_chk, then script work 59 is queued through
				// scr_hensu[3] and [0].
				item_chk(app, item, 1);
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}
			snd_req_sub(app, 11, 1);
			app.itemDspCnt[num] = 0;
		}
	}

	private void bos_war_item_init(GameLib app)
	{
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
	}

	/// <summary>
	/// Applies stat row item: column 9 is the duration, column 7 the HP percent and column 8 the MP
	/// percent. A positive duration makes the item the active one, and any other value clears the
	/// active item.
	/// </summary>
	private void bos_war_item_get(GameLib app, int item)
	{
		//--------------------------
		// 経過時間
		int val = bos_war_item_stat_tbl[item][9];
		if (val > 0) {
			app.bosWarItemGetNum = (short)item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)val;
		} else {
			bos_war_item_init(app);
		}

		//--------------------------
		// HP回復
		val = bos_war_item_stat_tbl[item][7];
		if (val != 0) {
			if (val > 0) {
				int per, ply, pls, chp, mhp;
				int fl_se = 0;
				per = val;
				ply = app.plyIdx;
				pls = app.scr_hensu[269 + ply];
				if (pls >= 0 && pls < 2) {
					mhp = app.scr_hensu[1414 + pls];
					val = mhp;
					if (app.gchr_hp[ply] < mhp) {
						//	現時点での回復量を作成
						val = val * per / 100;
						chp = app.gchr_hp[ply];
						if (chp + val > mhp) {
							//	回復量が体力は最大を超えないように設定
							val = mhp - chp;
						}
						//	体力は回復
						chp += val;
						app.gchr_hp[ply] = (short)chp;
						app.scr_hensu[1412 + pls] = app.gchr_hp[ply];
						fl_se = 1;
					}
				}
				if (fl_se != 0) {
					snd_req_sub(app, 16, 1);
				}
			}
		}

		//--------------------------
		// MP回復
		val = bos_war_item_stat_tbl[item][8];
		if (val != 0) {
			if (val > 0) {
				int per, ply, pls, cmp, mmp;
				int fl_se = 0;
				per = val;
				ply = app.plyIdx;
				pls = app.scr_hensu[269 + ply];
				if (pls >= 0 && pls < 2) {
					mmp = app.scr_hensu[1418 + pls];
					val = mmp;
					if (app.scr_hensu[1416 + pls] < mmp) {
						//	現時点での回復量を作成
						val = val * per / 100;
						cmp = app.scr_hensu[1416 + pls];
						if (cmp + val > mmp) {
							//	回復量がMPは最大を超えないように設定
							val = mmp - cmp;
						}
						//	MPは回復
						cmp += val;
						app.scr_hensu[1416 + pls] = (short)cmp;
						fl_se = 1;
					}
				}
				if (fl_se != 0) {
					snd_req_sub(app, 16, 1);
				}
			} else {
			//	マイナスは逆にMPを減らす
				int per, ply, pls, cmp, mmp;
				int fl_se = 0;
				// A negative value drains that percentage of max MP, floored at 0. Example: max 80
				// and -10 remove 8. Nothing happens when MP is already 0.
				val = val * -1;	// +に変換
				per = val;
				ply = app.plyIdx;
				pls = app.scr_hensu[269 + ply];
				if (pls >= 0 && pls < 2 && app.scr_hensu[1416 + pls] > 0) {
					mmp = app.scr_hensu[1418 + pls];
					val = mmp;
					//	減少ポイントを算出する
					val = val * per / 100;
					cmp = app.scr_hensu[1416 + pls];
					cmp -= val;
					if (cmp < 0) {
						cmp = 0;
					}
					//	MPを削る
					app.scr_hensu[1416 + pls] = (short)cmp;
					fl_se = 1;
				}
				if (fl_se != 0) {
					snd_req_sub(app, 16, 1);
				}
			}
		}
	}

	/// <summary>
	/// The effect pauses during message wait 3 or a script lock, so the timer stops and the gauge
	/// is hidden.
	/// </summary>
	private int bos_war_item_ctrl_now(GameLib app)
	{
		int mode = 0;

		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app)) {
			mode = 1;
		}

		return mode;
	}

	private void bos_war_item_ctrl(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0) {
			app.bosWarItemGetTim--;
			if (app.bosWarItemGetTim <= 0) {
				bos_war_item_init(app);
			}
		}
	}

	private void bos_war_item_ckpt_draw(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0) {
			int[] x, y, w, h, width, height;
			x = new int[1];
			y = new int[1];
			w = new int[1];
			h = new int[1];
			int width2 = 75;
			width = new int[1];
			height = new int[1];

			height[0] = ((72 * width2) / 36) * 1;
			width[0] = ((72 * width2) / 36) * 1;
			int p_font_siz_x, p_font_siz_y;
			p_font_siz_x = ((36 * width2) / 100) + 4;
			p_font_siz_y = ((36 * width2) / 100) - 8;

			int i, j;
			int fileNum, cnt, per;

			//------------------------------
			// 画面全画面サイズ
			w[0] = 64;
			h[0] = 4;

			i = (screen_width - w[0] + p_font_siz_x) / 2;
			j = screen_height - 24;

			//----------------------------
			// 時間ゲージ計算
			per = (app.bosWarItemGetTim * (SYS_KEY_BUTTON_ON)) / ((app.bosWarItemGetTimMax * (SYS_KEY_BUTTON_ON)) / w[0]);
			if (app.bosWarItemGetTim > 0 && per == 0) {
				per = 1;
			}
			//----------------------------
			// ゲージのBase描画
			__setColor(app, (255 << 16) | 255 << 8 | 255);
			_fillRect(i - 2, j - 2, w[0] + 4, h[0] + 4);
			__setColor(app, 255 | 255 << 8);
			_fillRect(i, j, per, h[0]);
			__setColor(app, 0);
			_fillRect(i + per, j, w[0] - per, h[0]);

			//----------------------------
			// アイコン描画
			fileNum = app.bosWarItemGetNum;
			x[0] = 2;
			per = 7;
			// Column 10 is a cell in a sheet of 36-pixel icons, 7 per row. Example: 9 gives x = 2
			// * 36 = 72 and y = 1 * 36 = 36. The icon is drawn at 150 by 150, which is 72 * 75 /
			// 36.
			w[0] = (int)bos_war_item_stat_tbl[fileNum][10];
			y[0] = (w[0] % per) * 36 / 1;
			cnt = w[0] / per * 36 / 1;
			w[0] = i - p_font_siz_x;
			h[0] = j - p_font_siz_y + h[0];
			SprReq(shared_data.sys_tex_font[x[0]], w[0], h[0], y[0], cnt, 36, 36, 0, 0, width[0], height[0], 0, -1, 0);

			//----------------------------
			// テキスト描画
			__setColor(app, (255 << 16) | 255 << 8 | 255);
			cnt = bos_war_item_stat_tbl[fileNum][12];
			if (cnt >= 0) {
				w[0] = i;
				h[0] = j - 32;
				_drawString(bos_war_item_name_tbl[cnt], w[0], h[0]);
			}
		}
	}

	/// <summary>
	/// Reads column chk_item_work of the active item; with no active item (-1) or an index outside
	/// 0 to 4, it returns 0.
	/// </summary>
	private int bos_war_item_spc_chk(GameLib app, int chk_item_work)
	{
		int val, ret = 0;

		val = app.bosWarItemGetNum;
		if (val >= 0 && val < 5) {
			ret = bos_war_item_stat_tbl[val][chk_item_work];
		}

		return ret;
	}

	/// <summary>
	/// Scales dmg by the active item's percentage and floors the result at 0. Example: 80 with -25
	/// gives 60, and 80 with -150 gives -40, which becomes 0.
	/// </summary>
	private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)
	{
		int per = bos_war_item_spc_chk(app, chk_item_work);
		if (per != 0) {
			dmg += (dmg * per) / 100;
			if (dmg < 0) {
				dmg = 0;
			}
		}

		return dmg;
	}
}
