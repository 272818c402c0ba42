public partial class gameSystem {
	/// <summary>
	/// Number of leading entries of cobweb_ctrl_work in use; cobweb_ctrl_make sets it and
	/// cobweb_init zeroes it, and every cobweb lookup scans only this many.
	/// </summary>
	int cobweb_ctrl_cnt;
	/// <summary>
	/// Pool of 32 control records reused from map to map; cobweb_ctrl_make overwrites them from
	/// index 0 and gives each its own tile array.
	/// </summary>
	COBWEB_CTRL[] cobweb_ctrl_work = System.Array.ConvertAll(new COBWEB_CTRL[32], r => new COBWEB_CTRL());
	COBWEB_TBL[] cobweb_data_tbl;
	/// <summary>
	/// Tile found under the character by cobweb_chr_chk or cobweb_speed_down_chk; cobweb_mag_chk
	/// will not clear this one tile.
	/// </summary>
	COBWEB_TCB cobweb_mag_lock;
	/// <summary>
	/// Only tested against null: non-null means tile arrays were built and must be dropped by the
	/// next cobweb_init.
	/// </summary>
	sbyte[] cobweb_tcb_buff;
	/// <summary>
	/// Ring of 8 queued key entries, each a long[] holding [0] key, [1] remaining count, [2] repeat
	/// count, [3] last key, [4] and [5] accumulated vector.
	/// </summary>
	long[][] spc_key_buff = new long[8][];
	/// <summary>
	/// Write index of the ring; it equals spc_key_st when the ring is empty.
	/// </summary>
	int spc_key_ed;
	int spc_key_st;
	/// <summary>
	/// Rows indexed by key_vect_get's 0..7 result, columns by axis 0 and 1; spc_key_vect_get
	/// multiplies them by a count.
	/// </summary>
	long[][] vect_spd_tbl;

	/// <summary>
	/// Called repeatedly: a pending door_op_msg_wait saves scr_msg_wait and forces 7, then each
	/// later call counts it down and restores the saved mode at zero. Example: mode 2, door wait 3:
	/// first call saves 2 and sets 7, the next three calls count 2, 1, 0 and the third restores 2.
	/// </summary>
	private void scr_msg_wait_ctrl(GameLib app) {
		int ret;
		
		if(app.scr_msg_wait == 7) {
			ret = 1;
			if(app.door_op_msg_wait > 0) {
				app.door_op_msg_wait--;
				if(app.door_op_msg_wait == 0) {
					ret = 0;
				}
			}
			if(ret == 0) {
				app.scr_msg_wait = app.scr_msg_wait_mem;
			}
		} else {
			ret = 0;
			if(app.door_op_msg_wait > 0) {
				ret = 1;
			}
			if(ret != 0) {
				app.scr_msg_wait_mem = app.scr_msg_wait;
				app.scr_msg_wait = 7;
			}
		}
	}

	/// <summary>
	/// Slot 0 starts from character idx, or for idx 115 and up from v2_scr position, which also
	/// moves the view; later slots copy the previous slot so chained moves begin where the prior
	/// one ends.
	/// </summary>
	private void scr_eve_move_work_init(GameLib app, int idx, int pcnt) {
		int i;
		if(pcnt == 0) {
			if(idx >= 115) {
				app.view_x = app.view_object_x = app.wk_move_pos_x[pcnt] = (short)app.v2_scr_x[0];
				app.view_y = app.view_object_y = app.wk_move_pos_y[pcnt] = (short)app.v2_scr_y[0];
				app.wk_move_spd[pcnt] = KEY_DIR_3;
		} else {
				app.wk_move_pos_x[pcnt] = app.gchr_x[idx];
				app.wk_move_pos_y[pcnt] = app.gchr_y[idx];
				app.wk_move_spd[pcnt] = app.gchr_bas_spd[idx];
			}
		} else {
			app.wk_move_pos_x[pcnt] = app.wk_move_pos_x[pcnt-1];
			app.wk_move_pos_y[pcnt] = app.wk_move_pos_y[pcnt-1];
			app.wk_move_spd[pcnt] = app.wk_move_spd[pcnt-1];
		}

		// All per-slot move state is reset here, so the slot starts with a neutral direction
		// value, no wait, jump or flags.
		app.wk_move_muki[pcnt] = 127;
		app.wk_move_wait[pcnt] = 0;
		app.wk_move_jmp[pcnt] = 0;
		app.wk_move_flg_set[pcnt] = app.wk_move_flg_clr[pcnt] = 0;
		app.wk_move_pyon_cnt[pcnt] = 0;
		app.wk_move_pyon_rot[pcnt] = 0;
		app.wk_move_pru_cnt[pcnt] = 0;
		// The loop runs once, clearing only the first command parameter of this slot.
		for(i = 0; i < 1; i++) {
			app.wk_move_cmd_para[pcnt][(i)][(0)] = 0;
		}
	}

	/// <summary>
	/// -1 in either field means no pending request; the clear and check helpers test both.
	/// </summary>
	private void scr_eve_move_suikomi_init(GameLib app) {
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}

	private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx) {
		app.scr_eve_move_suikomi_eve =(short)eve;
		app.scr_eve_move_suikomi_chr =(short)idx;
	}

	/// <summary>
	/// Drops the request only when it is pending and targets character idx; requests for other
	/// characters stay.
	/// </summary>
	private void scr_eve_move_suikomi_clr(GameLib app, int idx) {
		if(app.scr_eve_move_suikomi_eve == -1) {
			return;
		}
		if(app.scr_eve_move_suikomi_chr == -1) {
			return;
		}
		if(app.scr_eve_move_suikomi_chr != idx) {
			return;
		}
		scr_eve_move_suikomi_init(app);
	}

	/// <summary>
	/// When a request targets idx, each axis whose event box is 60 wide or tall snaps move slot
	/// pcnt to the event's coordinate and drops the request. The result is 0 on every path.
	/// </summary>
	private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec) {
		int ret = 0;
		int eve;
		if(app.scr_eve_move_suikomi_eve == -1) {
			return ret;
		}
		if(app.scr_eve_move_suikomi_chr == -1) {
			return ret;
		}
		if(app.scr_eve_move_suikomi_chr != idx) {
			return ret;
		}
		eve = app.scr_eve_move_suikomi_eve;

		if(app.gchr_atr_size_x[eve] == 60) {
			if(app.wk_move_pos_x[pcnt] != app.gchr_x[eve]) {
				app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
				scr_eve_move_suikomi_init(app);
			}
		}

		if(app.gchr_atr_size_y[eve] == 60) {
			if(app.wk_move_pos_y[pcnt] != app.gchr_y[eve]) {
				app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
				scr_eve_move_suikomi_init(app);
			}
		}

		return ret;
	}

	private void monster_status_work_copy(GameLib app, int statIdx, int tblIdx) {
	}

	private void monster_status_work_set(GameLib app, int statIdx, int typ, int data) {
	}

	private short monster_status_get(GameLib app, int statIdx, int typ) {
		short ret = 0;

		return ret;
	}

	/// <summary>
	/// Clamps num's x so its box stays inside hchr's span: from hchr x up to hchr x plus hchr width
	/// minus num width. Example: hchr at 120, width 180, num width 60, num at 300 gives 240. If num
	/// is wider than hchr, the upper bound lies left of hchr x and wins unless nx starts left of
	/// hchr.
	/// </summary>
	private int move_yuka_hosei_x(GameLib app, int num, int hchr) {
		int nx = app.gchr_object_x[(num)];

		if(nx < app.gchr_object_x[(hchr)]) {
			nx = app.gchr_object_x[(hchr)];
		} else {
			int hx2 = app.gchr_object_x[(hchr)] + app.gchr_atr_size_x[(hchr)] - app.gchr_atr_size_x[(num)];
			if(nx > hx2) {
				nx = hx2;
			}
		}
		return nx;
	}

	/// <summary>
	/// Same clamp as move_yuka_hosei_x on the vertical axis, using heights.
	/// </summary>
	private int move_yuka_hosei_y(GameLib app, int num, int hchr) {
		int ny = app.gchr_object_y[(num)];
		if(ny < app.gchr_object_y[(hchr)]) {
			ny = app.gchr_object_y[(hchr)];
		} else {
			int hy2 = app.gchr_object_y[hchr] + app.gchr_atr_size_y[hchr] - app.gchr_atr_size_y[num];
			if(ny > hy2) {
				ny = hy2;
			}
		}
		return ny;
	}

	private void lift_chr_flg_init(GameLib app) {
		int i;

		// Ten registration slots; -1 marks a free one.
		for(i = 0; i < 10; i++) {
			app.lift_chr_num[(i)] = -1;
		}
	}

	/// <summary>
	/// Does nothing if num is already registered, keeping its old flag. The descending scan leaves
	/// no at the lowest free slot; with all ten used the request is dropped.
	/// </summary>
	private void lift_chr_flg_req(GameLib app, int num, int flg) {
		int i, no;
		no = -1;
		for(i = 9; i >= 0; i--) {
			if(app.lift_chr_num[(i)] == num) {
				return;
			}
			if(app.lift_chr_num[(i)] == -1) {
				no = i;
			}
		}
		if(no != -1) {
			app.lift_chr_num[(no)] = num;
			app.lift_chr_flg[(no)] = flg;
		}
	}

	/// <summary>
	/// Only the first slot registered for num counts; its stored flag index in scr_flg is set to 1,
	/// and an unregistered num changes nothing.
	/// </summary>
	private void lift_chr_flg_set(GameLib app, int num) {
		int i;

		for(i = 0; i < 10; i++) {
			if(app.lift_chr_num[i] == num) {
				app.scr_flg[app.lift_chr_flg[i]] = 1;
				return;
			}
		}
	}

	/// <summary>
	/// Flags 1181 to 1210 become per-player while scr_hensu[1394] bit 2 is set and entries 1424 and
	/// 1425 differ: bit plyIdx+1 holds this player's value, and player 0 also writes bit 0.
	/// Example: plyIdx 1, dat 1 sets bit 2 (value 4).
	/// </summary>
	private void flg_set(GameLib app, int idx, int dat) {
		if(idx >= 1181 && idx < 1181 + 30 && (app.scr_hensu[1394] & 2) != 0 && app.scr_hensu[1424] != app.scr_hensu[1425]) {
			dat &= 1;
			// Clear this player's bit before ORing in the new one, so writing 0 works as well as
			// writing 1.
			app.scr_flg[idx] &= (sbyte)(~(1 << (app.plyIdx + 1)));
			app.scr_flg[idx] |=(sbyte)( dat << (app.plyIdx + 1));
			if(app.plyIdx == 0) {
				app.scr_flg[idx] &= ~1;
				app.scr_flg[idx] |= (sbyte)dat;
			}
		} else {
			app.scr_flg[idx] =(sbyte) dat;
		}
	}

	/// <summary>
	/// Flags in the shared range always read as 0 or 1: in per-player mode bit plyIdx+1, otherwise
	/// bit 0. Example: a value of 7 reads 1 for both players; 4 reads 1 for player 1 only.
	/// </summary>
	private sbyte flg_get(GameLib app, int idx) {
		sbyte ret = app.scr_flg[idx];

		if(idx >= 1181 && idx < 1181 + 30) {
			if((app.scr_hensu[1394] & 2) != 0 && app.scr_hensu[1424] != app.scr_hensu[1425]) {
				ret >>= (app.plyIdx + 1);
			}
			ret &= 1;
		}
		return ret;
	}

	/// <summary>
	/// Makes the shared flags agree. num 0 acts only in per-player mode and copies bit 0 over all
	/// bits; other num copies bit num over all bits. Example: num 2, flag 4: bit 0 is 0, bit 2 is
	/// 1, so it becomes 7.
	/// </summary>
	private void flg_chk(GameLib app, int num) {
		int i;
		int a, b;
		for(i = 1181; i < 1181 + 30; i++) {
			if(num == 0) {
				if((app.scr_hensu[1394] & 2) != 0 && app.scr_hensu[1424] != app.scr_hensu[1425]) {
					a = app.scr_flg[i] & 1;
					b = app.scr_flg[i] >> 1 & 1;
					if(a != b) {
						if(a != 0) {
							app.scr_flg[i] = 7;
						} else {
							app.scr_flg[i] = 0;
						}
					}
				}
			} else {
				a = app.scr_flg[i] & 1;
				b = app.scr_flg[i] >> num & 1;
				if(a != b) {
					if(b != 0) {
						app.scr_flg[i] = 7;
					} else {
						app.scr_flg[i] = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears only player num's private bit (num+1) in all 30 shared flags; bit 0 keeps its value.
	/// </summary>
	private void flg_clr(GameLib app, int num) {
		int i;

		for(i = 1181; i < 1181 + 30; i++) {
			app.scr_flg[i] &=(sbyte)( ~(1 << num + 1));
		}
	}

	private int soubi_status_chk(GameLib app, int pidx, int status) {
		int ret = 0;

		return ret;
	}

	/// <summary>
	/// Zeroes the 18 timers from 1614: 9 attributes times 2 players.
	/// </summary>
	private void ply_spc_init(GameLib app) {
		int i, j;
		int idx;
		for(i = 0; i < 9; i++) {
			idx = 1614 + i * 2;
			for(j = 0; j < 2; j++) {
				app.scr_hensu[idx + j] = 0;
			}
		}
	}

	/// <summary>
	/// The timer for attribute zokusei and player pidx lives at 1614 + zokusei*2 + pidx; example:
	/// pidx 1, zokusei 3 gives 1621. It is written only when scr_hensu[269+pidx] is 0 or 1.
	/// </summary>
	private void ply_spc_set(GameLib app, int pidx, int zokusei, int time) {
		int idx, nRet;
		nRet = app.scr_hensu[269 + pidx];
		if(nRet >= 0 && nRet < 2) {
			idx = 1614 + (pidx + zokusei * 2);
			app.scr_hensu[idx] =(short) time;
		}
	}

	private void ply_spc_clr(GameLib app, int pidx, int zokusei) {
		int idx, nRet;
		nRet = app.scr_hensu[269 + pidx];
		if(nRet >= 0 && nRet < 2) {
			idx = 1614 + (pidx + zokusei * 2);
			app.scr_hensu[idx] = 0;
		}
	}

	/// <summary>
	/// Returns the remaining time if positive, else 0, also 0 when scr_hensu[269+pidx] is out of
	/// 0..1.
	/// </summary>
	private int chk_ply_spc(GameLib app, int pidx, int zokusei) {
		int idx, nRet;
		nRet = app.scr_hensu[269 + pidx];
		if(nRet >= 0 && nRet < 2) {
			idx = 1614 + (pidx + zokusei * 2);
			if(app.scr_hensu[idx] > 0) return app.scr_hensu[idx];
		}
		return 0;
	}

	/// <summary>
	/// Every 10th sysTim tick, with none of the listed joy bits held and no movement, restores a
	/// percentage of max HP and MP, then ticks all attribute timers.
	/// </summary>
	private void chk_ply_spc_ctrl(GameLib app) {
		int i, j;
		int data;
		int pidx_mem = app.scr_hensu[269 + app.plyIdx];
		int idx;

		if(app.sysTim % 10 == 0
		&& (shared_data.joy & (1 | 8 | 64 | 128 | 1024)) == 0) {
			if(app.movKey == 0 && app.worpWalk == 0) {
				data = soubi_status_chk(app, app.plyIdx, 32768);
				if(data > 0) {

					int mhp, rec;

					mhp = app.scr_hensu[(1414 + pidx_mem)];
					// Percentage rounded up: max 250 at 3 percent gives (750+99)/100 = 8, then
					// capped at max HP.
					rec = (mhp * data + 99) / 100;
					app.gchr_hp[(app.plyIdx)] =(short)(app.gchr_hp[(app.plyIdx)] + rec);
					if(app.gchr_hp[(app.plyIdx)] > mhp) {
						app.gchr_hp[(app.plyIdx)] =(short) mhp;
					}
					app.scr_hensu[(1412 + pidx_mem)] = app.gchr_hp[(app.plyIdx)];
				}
				data = soubi_status_chk(app, app.plyIdx, 40960);
				if(data > 0) {

					int mmp, reco;

					mmp = app.scr_hensu[(1418 + pidx_mem)];
					reco = (mmp * data + 99) / 100;
					app.scr_hensu[1416+pidx_mem] =(short)(reco + app.scr_hensu[(1416 + pidx_mem)]);
					if(app.scr_hensu[(1416 + pidx_mem)] > mmp) {
						app.scr_hensu[(1416 + pidx_mem)] = (short)mmp;
					}
				}
			}
		}

		// For each player whose scr_hensu[269+i] is non-negative, timers count down while that
		// entry's HP at 1412 is positive; with zero HP all nine of its timers are zeroed.
		for(j = 0; j < 9; j++) {
			idx = (1614 + j * 2);
			for(i = 0; i < 2; i++) {
				data = app.scr_hensu[269 + i];
				if(data < 0) {
					continue;
				}
				if(app.scr_hensu[1412 + data] > 0) {
					if(app.scr_hensu[idx + i] > 0) {
						app.scr_hensu[idx + i]--;
					}
				} else {
					app.scr_hensu[idx + i] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Empties the ring and clears speed change, pattern lock and slide key for both players.
	/// </summary>
	private void spc_key_init(GameLib app) {
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[(0)] = app.ply_spd_chg[(1)] = 0;
		app.chr_ptn_lock[(0)] = app.chr_ptn_lock[(1)] = 0;
		app.suberi_key[(0)] = app.suberi_key[(1)] = 0;
	}

	/// <summary>
	/// Returns the head key and uses up one of its count. When the count reaches 0 the head
	/// advances, wrapping at 8, and if the ring is then empty it returns -2 instead of the key. It
	/// returns -1 when the ring is empty or the head has no count left.
	/// </summary>
	private long spc_key_chk(GameLib app) {
		int exec, end;
		long ret = -1;

		exec = spc_key_st;
		end = spc_key_ed;

		if(exec != end) {
			if(spc_key_buff[(exec)][(1)] > 0) {
				ret = spc_key_buff[(exec)][(0)];
				spc_key_buff[(exec)][(1)]--;
				if(spc_key_buff[(exec)][(1)] <= 0) {
					spc_key_buff[(exec)][(1)] = 0;
					exec++;
					if(exec >= 8) {
						exec = 0;
					}
					if(exec == end) {
						ret = -2;
					}
				}
			}
		}
		spc_key_st = exec;
		return ret;
	}

	/// <summary>
	/// Reports 1 when the head entry still has count, without consuming it.
	/// </summary>
	private int spc_key_info(GameLib app) {
		int exec, end;
		long ret = -1;
		exec = spc_key_st;
		end = spc_key_ed;
		if(exec != end) {
			if(spc_key_buff[(exec)][(1)] > 0) {
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// mode 2, or a script moving the player, resets everything; mode 4 with an empty ring does
	/// nothing; mode 0 or an empty ring starts a fresh entry. Otherwise the head entry is adjusted
	/// and may be restarted.
	/// </summary>
	private void spc_key_set(GameLib app, long key, int cnt, int mode) {
		int exec, end;
		int cflg = 0;
		long dat;
		long[] vt;
		int wait;
		exec = spc_key_st;
		end = spc_key_ed;
		if(mode == 2 || app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx) {
			app.chr_ptn_lock[(0)] = app.chr_ptn_lock[(1)] = 0;
			app.ply_spd_chg[(0)] = app.ply_spd_chg[(1)] = 0;
			app.suberi_key[(0)] = app.suberi_key[(1)] = 0;
			spc_key_st = spc_key_ed = 0;
			return;
		}
		if(mode == 4 && exec == end) {
			return;
		}
		if(mode == 0) {
			cflg = 1;
		} else if(exec == end) {
			cflg = 1;
		} else {
			// mode 4 caps the count at 2, then takes one off without letting it drop below 1.
			if (mode == 4) {
				if(spc_key_buff[(exec)][(1)] > 2) {
					spc_key_buff[(exec)][(1)] = 2;
				}
				spc_key_buff[(exec)][(1)]--;
				if(spc_key_buff[(exec)][(1)] <= 0) {
					spc_key_buff[(exec)][(1)] = 1;
				}
			}
			// Speed change is KEY_DIR_3, doubled while scr_hensu[1611] is positive and halved when
			// the count is below KEY_LADDER.
			wait = KEY_DIR_3;
			if(app.scr_hensu[1611] > 0) {
				wait *= 2;
			}
			if(spc_key_buff[(exec)][(1)] < KEY_LADDER) {
				wait /= 2;
			}
			app.ply_spd_chg[(app.plyIdx)] =(short) wait;
			if((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
				app.ply_spd_chg[(app.ply_sub_num)] =(short) wait;
			}
			// 201 is bits 0, 3, 6 and 7, the direction bits key_vect_get reads; keys without them
			// only get the speed change above.
			if((key & 201) != 0) {
				dat = spc_key_buff[(exec)][0] & 201;
				key &= 201;
				// A different direction locks the pattern and counts repeats of the same key in
				// [2]; on the tenth repeat in a row the entry restarts at half cnt.
				if(key != dat) {
					app.chr_ptn_lock_wait[(0)] = app.chr_ptn_lock_wait[(1)] = -1;
					app.ply_spd_chg[(app.plyIdx)] = 7;
					app.chr_ptn_lock[(app.plyIdx)] = key;
					if((app.scr_hensu[1394] & 4) != 0) {
						app.suberi_key[(app.ply_sub_num)] = key;
					}
					if((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
						app.ply_spd_chg[(app.ply_sub_num)] = 7;
						app.gchr_spd[(app.ply_sub_num)] = 7;
						app.chr_ptn_lock[(0)] = app.chr_ptn_lock[(1)] = key;
						spc_key_buff[(exec)][(1)] -= 2;
						if(spc_key_buff[(exec)][(1)] <= 0) {
							spc_key_buff[(exec)][(1)] = 1;
						}
					}
					if(key == spc_key_buff[(exec)][(3)]) {
						spc_key_buff[(exec)][(2)]++;
					} else {
						spc_key_buff[(exec)][(2)] = 0;
						spc_key_buff[(exec)][(3)] = key;
					}
					if(spc_key_buff[(exec)][(2)] > 9) {
						cflg = 1;
						cnt /= 2;
					}
				} else {
					// The same direction unlocks the pattern and adds 4 to the count up to
					// KEY_PAUSE; the first time the cap is hit the sound plays, and
					// first_suberi_flg being set keeps it from repeating.
					app.chr_ptn_lock[(0)] = app.chr_ptn_lock[(1)] = 0;
					spc_key_buff[(exec)][(1)] += 4;
					if(spc_key_buff[(exec)][(1)] > KEY_PAUSE) {
						if(app.first_suberi_flg == 0) {
							snd_req_sub(app, 16, 1);
						}
						app.first_suberi_flg = 4;
						spc_key_buff[(exec)][(1)] = KEY_PAUSE;
					}
					spc_key_buff[(exec)][(2)] = 0;
					spc_key_buff[(exec)][(3)] = key;
					app.suberi_key[(app.plyIdx)] = key;
					if((app.scr_hensu[1394] & 2) == 0) {
						app.suberi_key[(app.ply_sub_num)] = key;
					}
				}
				if(spc_key_buff[(exec)][(1)] <= 0) {
					cflg = 1;
				}
			}
		}
		// A restart collapses the ring to slot 0 with key, cnt and a cleared repeat count, leaving
		// one queued entry.
		if(cflg != 0) {
			app.chr_ptn_lock_wait[(0)] = app.chr_ptn_lock_wait[(1)] = -1;
			app.ply_spd_chg[(0)] = app.ply_spd_chg[(1)] = 0;
			spc_key_st = spc_key_ed = 0;
			end = 0;
			spc_key_buff[(end)][(3)] = spc_key_buff[(end)][(0)] = key;
			spc_key_buff[(end)][(1)] = cnt;
			spc_key_buff[(end)][(2)] = 0;
			vt = new long[3 - 1];
			// The vector adds onto the values already in slot 0, so it builds up across restarts.
			vt[(0)] = spc_key_buff[(end)][(4)];
			vt[(1)] = spc_key_buff[(end)][(5)];
			spc_key_vect_get(app, key, cnt, vt);
			spc_key_buff[(end)][(4)] = vt[(0)];
			spc_key_buff[(end)][(5)] = vt[(1)];
			end++;
			if(end >= 8) {
				end = 0;
			}
			spc_key_ed = end;
		}
	}

	/// <summary>
	/// Diagonals are tested before single bits, and bit 7 before bit 6. Example: bits 7 and 0 give
	/// 5; bits 7 and 6 alone give 2. No direction bit gives -1.
	/// </summary>
	private int key_vect_get(long key) {
		int v_idx = -1;
		if((key & 1 << 7) != 0 && (key & 1 << 0) != 0) {
			v_idx = 5;
		} else if((key & 1 << 7) != 0 && (key & 1 << 3) != 0) {
			v_idx = 6;
		} else if((key & 1 << 6) != 0 && (key & 1 << 0) != 0) {
			v_idx = 4;
		} else if((key & 1 << 6) != 0 && (key & 1 << 3) != 0) {
			v_idx = 7;
		} else if((key & 1 << 7) != 0) {
			v_idx = 2;
		} else if((key & 1 << 6) != 0) {
			v_idx = 0;
		} else if((key & 1 << 0) != 0) {
			v_idx = 1;
		} else if((key & 1 << 3) != 0) {
			v_idx = 3;
		}
		return v_idx;
	}

	/// <summary>
	/// Adds cnt times the table row to both entries of _p_vect; example: cnt 4, row {3, -2} adds 12
	/// and -8. Nothing changes when no direction bit is set.
	/// </summary>
	private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect) {
		int i;
		int v_idx = key_vect_get(key);
		if(v_idx != -1) {
			for(i = 0; i < 2; i++) {
				long vec = cnt;
				vec = vec * vect_spd_tbl[v_idx][i];
				vec += _p_vect[i];
				_p_vect[i] = vec;
			}
		}
	}
	/// <summary>
	/// Frees image slot 32 and the old tiles, then builds controls from the first table entry whose
	/// mapNum matches. cobweb.png is loaded into slot 32 only when cobweb_ctrl_make returns
	/// nonzero.
	/// </summary>
	private void cobweb_init(GameLib app) {
		Iimage_free(32);
		if(cobweb_tcb_buff != null) {
			cobweb_tcb_buff = null;
			int i, j;
			COBWEB_CTRL[] c;
			c = cobweb_ctrl_work;
			// This loop needs the old cobweb_ctrl_cnt, so it must run before the count is zeroed
			// below.
			for(i = 0; i < cobweb_ctrl_cnt; i++) {
				for(j = 0; j < c[i].cntX * c[i].cntY; j++) {
					c[i].tcb[j] = null;
				}
				c[i].tcb = null;
			}
		}
		cobweb_ctrl_cnt = 0;
		cobweb_mag_lock = null;
		COBWEB_TBL[] d;
		int k;
		d = cobweb_data_tbl;
		for(k = 0; k < d.Length; k++) {
			if(app.mapNum == d[k].mapNum) {
				if(cobweb_ctrl_make(app, d[k].adr) != 0) {
					int fcIdx = file_cash_set("cobweb.png");
					if(fcIdx != -1) {
						image_set(app, file_cash_buff_get(fcIdx), 32, file_cash_size_get(fcIdx));
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Copies entries up to the typ -1 sentinel and converts pixels to 60-pixel cells; example:
	/// posX 300, sizX 180 gives mapX 5, cntX 3. Returns 1 once a tile of a ptntyp 0 entry is built.
	/// </summary>
	private int cobweb_ctrl_make(GameLib app, COBWEB_DAT[] _p_wadr) {
		COBWEB_CTRL p = null;
		COBWEB_TCB pt = null;
		int x, y;
		int w, h;
		int ptn;
		COBWEB_CTRL[] pp;
		int i;

		int ret = 0;
		cobweb_ctrl_cnt = 0;
		if(_p_wadr != null) {
			for(w = 0; _p_wadr[(w)].typ!=-1; w++) {
			p = cobweb_ctrl_work[(cobweb_ctrl_cnt)];
			p.typ = _p_wadr[(w)].typ;
			p.ini = _p_wadr[(w)].ini;
			p.ptntyp = _p_wadr[(w)].ptntyp;
			p.posX = _p_wadr[(w)].posX;
			p.posY = _p_wadr[(w)].posY;
			p.sizX = _p_wadr[(w)].sizX;
			p.sizY = _p_wadr[(w)].sizY;
			p.mapX = (short)(p.posX / 60);
			p.mapY = (short)(p.posY / 60);
			p.cntX = (short)(p.sizX / 60);
			p.cntY = (short)(p.sizY / 60);
			cobweb_ctrl_cnt++;
			}
			cobweb_tcb_buff = new sbyte[1];
			if(cobweb_tcb_buff != null) {
				pp = cobweb_ctrl_work;
				for(y = 0; y < cobweb_ctrl_cnt; y++) {
					pp[y].tcb = new COBWEB_TCB[pp[y].cntX * pp[y].cntY];
					for(i = 0; i < pp[y].cntX * pp[y].cntY; i++) {
						pp[y].tcb[i] = new COBWEB_TCB();
					}
					h = 0;
					while(h < pp[y].cntY) {
						x = 0;
						while(x < pp[y].cntX) {
							ptn = cobweb_ptn_make(app, pp[y], (short)(pp[y].mapX + x), (short)(pp[y].mapY + h), 0);
							// ptntyp 0 keeps the pattern from cobweb_ptn_make, 1 uses 433, and
							// higher values replace it unless cobweb_ptn_make gave -1.
							if(pp[y].ptntyp == 0) {
								ret = 1;
							} else if(pp[y].ptntyp == 1) {
								ptn = 433;
							} else if(ptn != -1) {
								ptn = pp[y].ptntyp;
							}
							pt = pp[y].tcb[h * pp[y].cntX + x];
							// ptn_mem keeps the built pattern for cobweb_reset; ini 1 starts the
							// tile hidden as -1.
							pt.ptn = pt.ptn_mem =(short) ptn;
							if(pp[y].ini == 1) {
								pt.ptn = -1;
							}
							pt.timer = 0;
							pt.act = 1;
							x++;
						}
						h++;
					}
				}
			} else {
				cobweb_ctrl_cnt = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Restores every tile from ptn_mem under the same ini rule as cobweb_ctrl_make, without
	/// rebuilding arrays.
	/// </summary>
	private void cobweb_reset(GameLib app) {
		int x, y, i;
		COBWEB_CTRL[] pp;
		COBWEB_TCB pt = null;
		if(cobweb_ctrl_cnt > 0) {
			pp = cobweb_ctrl_work;
			for(i = 0; i < cobweb_ctrl_cnt; i++) {
				y = 0;
				while(y < pp[i].cntY) {
					x = 0;
					while(x < pp[i].cntX) {
						pt = pp[i].tcb[y * pp[i].cntX + x];
						pt.ptn = pt.ptn_mem;
						if(pp[i].ini == 1) {
							pt.ptn = -1;
						}
						pt.timer = 0;
						pt.act = 1;
						x++;
					}
					y++;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first control whose pixel rectangle contains the point, with right and bottom
	/// edges excluded, or null.
	/// </summary>
	private COBWEB_CTRL pos_cobweb_ctrl_get(GameLib app, int x, int y) {
		int i;
		COBWEB_CTRL[] pp;
		if(cobweb_ctrl_cnt > 0) {
			pp = cobweb_ctrl_work;
			for(i = 0; i < cobweb_ctrl_cnt; i++) {
				if(x >= pp[i].posX && x < pp[i].posX + pp[i].sizX && y >= pp[i].posY && y < pp[i].posY + pp[i].sizY) {
					return pp[i];
			}
		}
	}
		return null;
	}

	/// <summary>
	/// Converts the point to absolute map cells and fetches that tile from the first containing
	/// control.
	/// </summary>
	private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y) {
		int i;
		short xx, yy;
		COBWEB_CTRL[] pp;
		COBWEB_TCB pt = null;
		if(cobweb_ctrl_cnt > 0) {
		pp = cobweb_ctrl_work;
		for(i = 0; i < cobweb_ctrl_cnt; i++) {
			if(x >= pp[i].posX && x < pp[i].posX + pp[i].sizX && y >= pp[i].posY && y < pp[i].posY + pp[i].sizY) {
				xx =(short)(x / 60);
				yy =(short)(y / 60);
				pt = cobweb_tcb_get(app, pp[i], xx, yy);
				break;
				}
			}
		}
		return pt;
	}

	/// <summary>
	/// The lookup point is 30 pixels right and 59 down of (x, y), inside the same 60-pixel span.
	/// </summary>
	private COBWEB_TCB chr_cobweb_tcb_get(GameLib app, int x, int y) {
		COBWEB_TCB pt = null;
		x += 30;
		y += 59;
		pt = pos_cobweb_tcb_get(app, x, y);
		return pt;
	}

	/// <summary>
	/// Returns 0 when an active (act 1), visible web lies under the offset point, -1 otherwise;
	/// nothing is changed.
	/// </summary>
	private int cobweb_pos_chk(GameLib app, int x, int y) {
		int ret = -1;
		COBWEB_TCB pt = null;
		x += 30;
		y += 59;
		pt = pos_cobweb_tcb_get(app, x, y);
		if(pt != null && pt.act == 1 && pt.ptn != -1) {
			ret = 0;
		}
		return ret;
	}

	/// <summary>
	/// Like cobweb_pos_chk but records the tile in cobweb_mag_lock, clearing it first, so
	/// cobweb_mag_chk spares it.
	/// </summary>
	private int cobweb_chr_chk(GameLib app, int x, int y) {
		x += 30;
		y += 59;
		int ret = -1;
		cobweb_mag_lock = null;
		COBWEB_TCB pt = null;
		pt = pos_cobweb_tcb_get(app, x, y);
		if(pt != null && pt.act == 1 && pt.ptn != -1) {
			cobweb_mag_lock = pt;
			ret = 0;
		}
		return ret;
	}

	/// <summary>
	/// Only controls with ptntyp 1 count here; a hit is recorded in cobweb_mag_lock as well.
	/// </summary>
	private int cobweb_speed_down_chk(GameLib app, int x, int y) {
		x += 30;
		y += 59;
		int ret = -1;
		cobweb_mag_lock = null;
		COBWEB_CTRL p = null;
		COBWEB_TCB pt = null;
		p = pos_cobweb_ctrl_get(app, x, y);
		if(p != null && p.ptntyp == 1) {
			pt = pos_cobweb_tcb_get(app, x, y);
			if(pt != null && pt.act == 1 && pt.ptn != -1) {
				cobweb_mag_lock = pt;
				ret = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Uses the point as given, with no offset, and ignores act. For controls other than typ 2 it
	/// hides the visible tile unless it is the locked one, yet returns 0 in both cases.
	/// </summary>
	private int cobweb_mag_chk(GameLib app, int x, int y) {
		int ret = -1;
		COBWEB_CTRL p = null;
		COBWEB_TCB pt = null;
		p = pos_cobweb_ctrl_get(app, x, y);
		if(p != null && p.typ != 2) {
			pt = pos_cobweb_tcb_get(app, x, y);
			if(pt != null && pt.ptn != -1) {
				if(cobweb_mag_lock == null || (object)cobweb_mag_lock != (object)pt) {
					pt.ptn = -1;
				}
			ret = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Starts the countdown that cobweb_ctrl runs for typ 2 controls; calling again restarts it
	/// from 1.
	/// </summary>
	private int cobweb_timer_chk(GameLib app, int x, int y) {
		int ret = -1;
		COBWEB_CTRL p = null;
		COBWEB_TCB pt = null;
		p = pos_cobweb_ctrl_get(app, x, y);
		if(p != null && p.typ == 2) {
			pt = pos_cobweb_tcb_get(app, x, y);
			if(pt != null && pt.ptn != -1) {
				pt.timer = 1;
				ret = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// Per-frame step. typ 2 tiles count timer to KEY_DIR_4, switch to act 2 with par 90, lose 10
	/// par per call and vanish on the call after par reaches 0. typ 0 tiles vanish once timer
	/// reaches 600.
	/// </summary>
	private void cobweb_ctrl(GameLib app) {
		if(cobweb_ctrl_cnt > 0) {
			COBWEB_CTRL[] pp = cobweb_ctrl_work;
			COBWEB_TCB pt;
			short x, y;
			short i;
			for(i = 0; i < cobweb_ctrl_cnt; i++) {
				if(pp[i].typ == 2) {
					y = 0;
					while(y < pp[i].cntY) {
						x = 0;
						while(x < pp[i].cntX) {
							pt = cobweb_tcb_get(app, pp[i], (short)(pp[i].mapX + x), (short)(pp[i].mapY + y));
							if(pt != null) {
								if(pt.ptn != -1) {
									if(pt.act == 2) {
										if(pt.par > 0) {
											pt.par -= 10;
										} else {
											// act 0 tiles fail the act 1 tests above; par 100 is
											// stored with the hidden tile.
											pt.act = 0;
											pt.par = 100;
											pt.ptn = -1;
										}
									} else {
										if(pt.timer > 0) {
											if(pt.timer >= KEY_DIR_4) {
												pt.act = 2;
												pt.par = 90;
												pt.timer = 0;
											} else {
												pt.timer++;
											}
										}
									}
								}
							}
							x++;
						}
						y++;
					}
				} else if(pp[i].typ == 0) {
					y = 0;
					while(y < pp[i].cntY) {
						x = 0;
						while(x < pp[i].cntX) {
							pt = cobweb_tcb_get(app, pp[i], (short)(pp[i].mapX + x), (short)(pp[i].mapY + y));
							if(pt != null) {
								if(pt.ptn != -1) {
									if(pt.timer > 0) {
										if(pt.timer >= 600) {
											pt.ptn = -1;
											pt.timer = 0;
										} else {
											pt.timer++;
										}
									}
								}
							}
							x++;
						}
						y++;
					}
				}
			}
		}
	}
}
