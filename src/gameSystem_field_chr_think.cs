public partial class gameSystem
{
	int[][] saikoro_ptn_chg_tbl;
	/// <summary>
	/// Runs one frame of logic for character num. It returns 1 when the character is skipped, when
	/// it is blocked by a running player action or effect, or when the player bumps and triggers a
	/// talk check. Otherwise it returns what ply_act_go or gctrl_gchr_move_add produced, or 0.
	/// </summary>
	private int gctrl_gchr_think(gameSystem.GameLib app, int num, int flg)
	{
		// When skip becomes 1, the character is skipped this frame. No later check looks at the
		// value -1.
		int skip = 0;
		int moveEnd = 1;
		// Characters from index 2 upward with char type 1, other than the acting character, are
		// skipped while scroll_area_chk reports them outside the scroll area (0).
		if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num)
		{
			int areaChk = this.scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]);
			if (areaChk == 0)
			{
				skip = 1;
			}
		}
		// Characters outside the screen plus a 120 margin are updated only on alternate frames,
		// unless flag 65536 is set or atr type is 1. The character runs when the parity of
		// game_think_cnt differs from the parity of num. For example, num 3 is skipped on odd
		// counts and runs on even counts.
		if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 65536) == 0 && app.gchr_atr_type[num] != 1 && !this.chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], 120, 0))
		{
			if ((app.game_think_cnt & 1) == (num & 1))
			{
				skip = 1;
			}
			else
			{
				skip = -1;
			}
		}
		// moveNo is the scripted route this character follows, or -1 when it has none.
		int moveNo = this.move_chr_chk(app, num);
		// A dead character, or an off-screen one with no route, no flag 8192 and a move type other
		// than 5, does nothing. Any pending gchr_out_cnt is turned into flag 16 and a think count
		// of 120.
		if (skip == 1 || !this.gchr_chk_life(app, num) || ((app.gchr_flg[num] & 8192) == 0 && moveNo == -1 && app.gchr_move_type[num] != 5 && !this.chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], 120, 0)))
		{
			if (app.gchr_out_cnt[num] > 0)
			{
				app.gchr_flg[num] |= 16;
				app.gchr_think_cnt[num] = 120;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}
		// Stores the position at the start of the frame. Move type 5 characters keep their earlier
		// stored values.
		if (app.gchr_move_type[num] != 5)
		{
			app.gchr_bef_x[num] = app.gchr_x[num];
			app.gchr_bef_y[num] = app.gchr_y[num];
		}
		int result = 0;
		int moveSize = 1;
		// Characters wider than 60 pixels whose image number is below 56 pass a move size of 2 to
		// gctrl_gchr_move.
		if ((int)app.gchr_image_num[num] < 56 && (int)app.gchr_atr_size_x[num] > 60)
		{
			moveSize = 2;
		}
		// While a player action runs, only the acting character gets through, plus a few
		// exceptions. With mode 11 and move_masu_flg 2, only indices 0 and 1 pass. When bits 48 of
		// scr_hensu[1394] are set, the player also passes.
		if (app.ply_act_flg > 0)
		{
			if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num)
			{
				return 1;
			}
			if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[1394] & 48) != 0)
			{
				if (num != app.ply_act_num && num != app.plyIdx)
				{
					return 1;
				}
			}
			else
			{
				if ((app.ply_act_flg != 11 || app.move_masu_flg != 2) && num != app.ply_act_num)
				{
					return 1;
				}
				if (app.ply_act_flg == 11 && num >= 2)
				{
					return 1;
				}
			}
			result = this.ply_act_go(app, num);
		}
		else if ((app.ply_efe_num >= 3 || app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0)
		{
			if (num != app.plyIdx)
			{
				return 1;
			}
		}
		else if (app.gchr_move_type[num] == 5)
		{
			// Move type 5 characters slide at their own speed in gchr_move_muki while the player
			// is not dead. A nonzero think count is a delay, counted down to 0, before moving
			// resumes. Speed 0 hands over to mov_flor_flg_chk.
			if (app.plyDth == 0)
			{
				int speed = (int)app.gchr_spd[num];
				if (speed > 0)
				{
					if (app.gchr_think_cnt[num] == 0)
					{
						this.gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)speed, 3, app.gchr_spd[num], moveSize);
					}
					else
					{
						app.gchr_think_cnt[num]--;
						if (app.gchr_think_cnt[num] < 0)
						{
							app.gchr_think_cnt[num] = 0;
						}
					}
				}
				else
				{
					this.mov_flor_flg_chk(app, num);
				}
			}
		}
		else if ((num == app.plyIdx && ((int)app.ply_fmov_x[num] != (int)app.gchr_object_x[num] * 65536 || (int)app.ply_fmov_y[num] != (int)app.gchr_object_y[num] * 65536)) || (num != app.plyIdx && ((int)app.gchr_x[num] != (int)app.gchr_object_x[num] || (int)app.gchr_y[num] != (int)app.gchr_object_y[num])) || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0)
		{
			// This branch runs while the character has not reached its target, or while hops,
			// pulses or a rotation are still pending. For the player, the target check compares
			// ply_fmov, which is a 16.16 fixed-point position. For other characters it compares
			// gchr_x and gchr_y.
			moveEnd = 0;
			// Clears the held axis bits of ply_next_pos_key once the remaining distance on that
			// axis is less than one step. -193 clears bits 64 and 128, and -10 clears bits 1 and
			// 8. For example, distX 3 with speed 4 clears the X bits.
			if (num == app.plyIdx && this.shared_data.sys_save[28] == 0 && app.ply_next_pos_key != 0L)
			{
				int distX = app.ply_next_pos_x - (int)app.gchr_x[num];
				int distY = app.ply_next_pos_y - (int)app.gchr_y[num];
				if (distX < 0)
				{
					distX *= -1;
				}
				if (distY < 0)
				{
					distY *= -1;
				}
				if (distX < (int)app.gchr_spd[num])
				{
					app.ply_next_pos_key &= -193L;
				}
				if (distY < (int)app.gchr_spd[num])
				{
					app.ply_next_pos_key &= -10L;
				}
			}
			// Advances the character one step toward its target. The return value becomes this
			// call's result unless a character switch below resets it.
			result = this.gctrl_gchr_move_add(app, num, 1, moveNo);
			app.gchr_stp_cnt[num] = 0;
			if (num == app.plyIdx)
			{
				if (app.scr_msg_wait != 3)
				{
					this.ply_trace(app);
				}
				// A switch key is only acted on while chg_key_flgw is -1. It is then set to 6 on
				// both branches, so the check only runs again after chg_key_flgw returns to -1.
				if (app.chg_key_flgw == -1L)
				{
					if ((app.chg_key_flg & 137363456L) != 0L && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2)
					{
						app.chg_key_flgw = 6L;
						app.chg_key_flg = 0L;
						app.last_sepa_cnt = 6;
						// The main character is swapped only when bits 76 of scr_hensu[1394] and
						// scr_flg[1211] are clear. Joystick state is then zeroed, so later code in
						// this frame sees no press.
						if ((app.scr_hensu[1394] & 76) == 0 && app.scr_flg[1211] == 0)
						{
							this.ply_main_chg(app);
							if (app.continue_flg != 2)
							{
								this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
							}
							else
							{
								app.last_sepa_cnt = 20;
							}
							this.shared_data.joyAddTrg = (this.shared_data.joyAdd = (this.shared_data.joy = (this.shared_data.joyTrg = 0L)));
							this.snd_req_sub(app, 16, 1);
							result = 0;
						}
					}
					else
					{
						app.chg_key_flgw = 6L;
						this.shared_data.joyTrg = (this.shared_data.joy = 0L);
						result = 0;
					}
				}
			}
			app.gchr_stp_cnt[num] = 0;
			// A pulse alternates gchr_add_pru between 3 and 0. The count drops on each frame that
			// finds 0. For example, count 2 goes pru 3→0, then count 1 with pru 3, then pru 0,
			// then count 0 with pru left at 0.
			if (app.gchr_add_pru_cnt[num] != 0)
			{
				if (app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
					{
						app.gchr_add_pru[num] = 0;
					}
					else
					{
						app.gchr_add_pru[num] = 3;
					}
				}
				else
				{
					app.gchr_add_pru[num] = 0;
				}
			}
			if (app.gchr_rot_add[num] != 0)
			{
				// The units digit of gchr_rot_add is the number of frames to wait between turns.
				// Values below 20 turn by -1 and others by +1. So 13 waits 3 frames and turns -1,
				// and 25 waits 5 frames and turns +1. Turning stops when the facing equals
				// gchr_rot_muki.
				int rotWait = (int)(app.gchr_rot_add[num] % 10);
				int rotDir = 1;
				if (app.gchr_rot_add[num] < 20)
				{
					rotDir = -1;
				}
				if ((app.gchr_rot_cnt[num] & 255) >= rotWait)
				{
					app.gchr_muki[num] += (sbyte)rotDir;
					app.gchr_muki[num] &= 3;
					if (app.gchr_muki[num] == app.gchr_rot_muki[num])
					{
						app.gchr_rot_add[num] = 0;
					}
					app.gchr_rot_cnt[num] = 0;
				}
				else
				{
					app.gchr_rot_cnt[num]++;
				}
			}
			// A hop works as follows. gchr_object_z is a vertical speed that loses 256 each frame
			// and is added to z. With a start of 576, z goes 320, 384, 192, then -256, which
			// clamps to 0, so one hop lasts four frames. gchr_old_z counts the hops left, and the
			// speed is reloaded from gchr_make_z while hops remain.
			if (app.gchr_old_z[num] != 0)
			{
				// During hops, a nonzero gchr_bef_z spins the facing one step per frame. A value
				// of 1 spins by -1; any other nonzero value spins by +1.
				if (app.gchr_bef_z[num] != 0)
				{
					int jumpDir = 1;
					if ((int)app.gchr_bef_z[num] == 1)
					{
						jumpDir = -1;
					}
					app.gchr_muki[num] += (sbyte)jumpDir;
					app.gchr_muki[num] &= 3;
				}
				app.gchr_object_z[num] -= 256;
				app.gchr_z[num] += app.gchr_object_z[num];
				if ((int)app.gchr_z[num] <= 0)
				{
					app.gchr_z[num] = 0;
					app.gchr_old_z[num]--;
					if (app.gchr_old_z[num] > 0)
					{
						app.gchr_object_z[num] = app.gchr_make_z[num];
					}
				}
			}
			else if (moveNo != -1 && (int)app.gchr_x[num] == (int)app.gchr_object_x[num] && (int)app.gchr_y[num] == (int)app.gchr_object_y[num] && app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
			{
				moveEnd = 1;
			}
		}
		else if ((int)app.ply_act_num == num && this.ply_status_chk(app, 0))
		{
			// The acting character is carried on the player. It takes the player's x and sits at
			// player y minus (its height - 1) plus 8. For example, a height of 60 and a player y
			// of 300 give 249.
			if (app.ply_act_num == 1)
			{
				app.gchr_move_muki[num] = (app.gchr_muki[num] = app.gchr_muki[(int)app.plyIdx]);
			}
			int posY = (int)(app.gchr_y[(int)app.plyIdx] - (app.gchr_atr_size_y[(int)app.ply_act_num] - 1) + 8);
			app.gchr_object_x[(int)app.ply_act_num] = ((app.gchr_x[(int)app.ply_act_num] = app.gchr_x[(int)app.plyIdx]));
			app.gchr_object_y[(int)app.ply_act_num] = ((app.gchr_y[(int)app.ply_act_num] = (short)posY));
			// Indices 0 and 1 also need the fixed-point copy kept in step, at pixel × 65536.
			if ((int)app.ply_act_num < 2)
			{
				app.ply_fmov_x[(int)app.ply_act_num] = (int)app.gchr_x[(int)app.ply_act_num] * 65536;
				app.ply_fmov_y[(int)app.ply_act_num] = (int)app.gchr_y[(int)app.ply_act_num] * 65536;
			}
		}
		// Runs once movement has finished and flag 2 is clear. Bit 512 is cleared first.
		if (moveEnd != 0 && (app.gchr_flg[num] & 2) == 0)
		{
			app.gchr_flg[num] &= -513;
			// Flag 1024 is a bump. Bits 192 are set and the character steps back opposite its
			// facing at speed 3; (muki+2)&3 maps 1 to 3. For the player, a talk_chk result that
			// falls within the atrWlk[3] or atrWlk[5] ranges starts action 11 or an 8-frame srp
			// state.
			if ((app.gchr_flg[num] & 1024) != 0)
			{
				int talkIdx = -1;
				app.gchr_flg[num] |= 192;
				sbyte backMuki = (sbyte)(app.gchr_muki[num] + 2 & 3);
				int backSpd = 3;
				this.gctrl_gchr_move(app, num, backMuki, (short)backSpd, 1, backSpd, moveSize);
				if (num == app.plyIdx)
				{
					talkIdx = this.talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
					if (app.atrWlk[3] > 0 && talkIdx >= 0 && talkIdx <= (int)app.atrWlk[3])
					{
						this.ply_act_init(app, num, 11);
					}
					else if (app.atrWlk[5] > 0 && talkIdx >= 0 && talkIdx <= (int)app.atrWlk[5])
					{
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}
					result = 1;
				}
				// -1049793 clears bits 1048576, 1024, 128 and 64. With flag 1048576 set and no
				// talk target, the bump bits stay until gchr_stp_cnt is positive. Otherwise they
				// clear now and the damage counter is capped at 6.
				if (talkIdx < 0 && (app.gchr_flg[num] & 1048576) != 0)
				{
					if (app.gchr_stp_cnt[num] > 0)
					{
						app.gchr_flg[num] &= -1049793;
					}
				}
				else
				{
					app.gchr_flg[num] &= -1049793;
					if (app.ply_srp_flg == 0)
					{
						app.gchr_move_muki[num] = app.gchr_muki[num];
					}
					if (app.gchr_dam_cnt[num] > 6)
					{
						app.gchr_dam_cnt[num] = 6;
					}
				}
			}
			else if (app.gchr_out_cnt[num] != 0)
			{
				// While gchr_out_cnt is nonzero, the facing turns one step each time the count is
				// a multiple of 4.
				if ((app.gchr_out_cnt[num] & 3) == 0)
				{
					app.gchr_move_muki[num] = (app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] + 1 & 3));
				}
			}
			// Route stepping works as follows. move_wait_time counts down first. When it reaches
			// 0, the waypoint at move_pos_idx is applied and the index advances.
			if (moveNo != -1)
			{
				if (app.move_wait_time[moveNo] > 0)
				{
					app.move_wait_time[moveNo]--;
					if ((this.shared_data.joy & 1024L) != 0L && app.scr_flg[59] != 0 && num == 0)
					{
						this.shared_data.frate_high = 200;
					}
				}
				else if ((int)app.move_pos_idx[moveNo] < (int)app.move_pos_cnt[moveNo])
				{
					int jumped = 0;
					// The waypoint becomes the target. A move_jmp value of 2 places the character
					// there at once.
					app.gchr_object_x[num] = app.move_pos_x[moveNo][(int)app.move_pos_idx[moveNo]];
					app.gchr_object_y[num] = app.move_pos_y[moveNo][(int)app.move_pos_idx[moveNo]];
					if (app.move_jmp[moveNo][(int)app.move_pos_idx[moveNo]] == 2)
					{
						app.gchr_x[num] = app.move_pos_x[moveNo][(int)app.move_pos_idx[moveNo]];
						app.gchr_y[num] = app.move_pos_y[moveNo][(int)app.move_pos_idx[moveNo]];
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)(app.gchr_x[num] * 65536);
							app.ply_fmov_y[num] = (int)(app.gchr_y[num] * 65536);
						}
					}
					else if (app.move_jmp[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						// For the player, any other nonzero move_jmp does not teleport. Instead it
						// records the warp position, facing and map, and sets local_map_jmp 2 and
						// scr_hensu[6] 6. A quick save is also requested when scr_hensu[261] is 0.
						if (app.plyIdx == num)
						{
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[moveNo][(int)app.move_pos_idx[moveNo]];
							app.worpPosY = app.move_pos_y[moveNo][(int)app.move_pos_idx[moveNo]];
							app.worpMuki = (sbyte)app.gchr_muki[num];
							app.worpMap = (int)app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if (app.scr_hensu[261] == 0)
							{
								app.q_save_flg = true;
							}
						}
						else
						{
							app.gchr_x[num] = app.move_pos_x[moveNo][(int)app.move_pos_idx[moveNo]];
							app.gchr_y[num] = app.move_pos_y[moveNo][(int)app.move_pos_idx[moveNo]];
							if (num < 2)
							{
								app.ply_fmov_x[num] = (int)(app.gchr_x[num] * 65536);
								app.ply_fmov_y[num] = (int)(app.gchr_y[num] * 65536);
							}
							int viewIdx = this.v2_chr_view_chk(app, num);
							if (viewIdx != -1)
							{
								this.gctrl_char_view_change(app, num);
							}
						}
						// After a jump, ply_buf_chg receives the player's position when it differs
						// from entry 11 of ply_pos_buf.
						if (num == app.plyIdx && ((int)app.gchr_x[(int)app.plyIdx] != (int)app.ply_pos_buf[11][0] || (int)app.gchr_y[(int)app.plyIdx] != (int)app.ply_pos_buf[11][1]))
						{
							this.ply_buf_chg(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 0);
						}
						jumped = 1;
					}
					app.gchr_spd[num] = app.move_spd[moveNo][(int)app.move_pos_idx[moveNo]];
					// The facing is only taken from the waypoint when flag 128 is clear or
					// gchr_flg2 bit 8 is set.
					if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
					{
						// A facing of 127 means face the target. The angle from sub_deg_get is
						// rounded to the nearest quarter: (deg+45)/90 & 3. For example, 100 gives
						// 1 and 330 gives 375/90 = 4, which wraps to 0.
						if (app.move_muki[moveNo][(int)app.move_pos_idx[moveNo]] == 127)
						{
							if ((int)app.gchr_x[num] != (int)app.move_pos_x[moveNo][(int)app.move_pos_idx[moveNo]] || (int)app.gchr_y[num] != (int)app.move_pos_y[moveNo][(int)app.move_pos_idx[moveNo]])
							{
								short deg = this.sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
								app.gchr_move_muki[num] = (app.gchr_muki[num] = (sbyte)((deg + 45) / 90 & 3));
								if (num == app.plyIdx)
								{
									app.worpMuki = (sbyte)app.gchr_move_muki[num];
								}
								app.gchr_talk_flg[num] = -1;
								if (num < 2)
								{
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
							}
						}
						else
						{
							app.gchr_move_muki[num] = (app.gchr_muki[num] = app.move_muki[moveNo][(int)app.move_pos_idx[moveNo]]);
							if (num == app.plyIdx)
							{
								app.worpMuki = (sbyte)app.gchr_move_muki[num];
								if (app.gchr_talk_id != -1)
								{
									app.gchr_talk_flg[(int)app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}
							if (num < 2)
							{
								app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							}
						}
					}
					if (jumped != 0 && num == app.ply_sub_num)
					{
						app.worpMukiSub = (short)app.gchr_move_muki[num];
						app.worpPosXSub = (int)app.gchr_x[num];
						app.worpPosYSub = (int)app.gchr_y[num];
					}
					int npcIdx = this.ply_npc_get(app);
					if (npcIdx > 0 && npcIdx == num)
					{
						app.ply_npc_muki = (int)app.gchr_muki[num];
					}
					// The waypoint's own wait is loaded after it is applied, so it delays the next
					// waypoint, not this one.
					app.move_wait_time[moveNo] = app.move_wait[moveNo][(int)app.move_pos_idx[moveNo]];
					if (app.move_flg_set[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						app.gchr_flg[num] |= app.move_flg_set[moveNo][(int)app.move_pos_idx[moveNo]];
					}
					if (app.move_flg_clr[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[moveNo][(int)app.move_pos_idx[moveNo]];
					}
					// move_pyon_cnt starts a hop run with speed 576, using move_pyon_rot as the
					// spin. Without hops, move_pyon_rot starts a rotation from its low byte, with
					// values below 10 multiplied by 10. So 3 becomes 30, which means no wait and
					// turning +1. The rotation ends back at the starting facing, since
					// gchr_rot_muki is set to it.
					if (app.move_pyon_cnt[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						app.gchr_old_z[num] = app.move_pyon_cnt[moveNo][(int)app.move_pos_idx[moveNo]];
						app.gchr_object_z[num] = (app.gchr_make_z[num] = 576);
						app.gchr_bef_z[num] = app.move_pyon_rot[moveNo][(int)app.move_pos_idx[moveNo]];
					}
					else if (app.move_pyon_rot[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						int rot = app.move_pyon_rot[moveNo][(int)app.move_pos_idx[moveNo]] & 255;
						if (rot < 10)
						{
							rot *= 10;
						}
						app.gchr_rot_add[num] = (sbyte)rot;
						app.gchr_rot_cnt[num] = 0;
						app.gchr_rot_muki[num] = app.gchr_muki[num];
					}
					if (app.move_pru_cnt[moveNo][(int)app.move_pos_idx[moveNo]] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveNo][(int)app.move_pos_idx[moveNo]];
						app.gchr_add_pru[num] = 3;
					}
					// Only command slot 0 is read. Code 69 sets an effect, 77 requests a sound,
					// 68, 70 and 85 set a flag, 72 sets a variable, and 86 sets vibration. Other
					// codes do nothing.
					for (int i = 0; i < 1; i++)
					{
						switch (app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][0])
						{
						case 69:
							this.efe_set(app, app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][1], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][2], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][3], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][4], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][5]);
							break;
						case 77:
							this.scr_snd_req(app, app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][1], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][2]);
							break;
						case 68:
						case 70:
						case 85:
							this.scr_flg_set(app, app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][1], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][2]);
							break;
						case 72:
							this.scr_hensu_set(app, app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][1], app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][2]);
							break;
						case 86:
							this.vib_time_set(app, app.move_cmd_para[moveNo][(int)app.move_pos_idx[moveNo]][i][1]);
							break;
						}
					}
					app.move_pos_idx[moveNo]++;
					// A non-looping route is removed once it is past its last waypoint with no
					// wait left. The character must also be at its target with no hop, pulse or
					// rotation pending.
					if (app.move_lop_flg[moveNo] == 0 && app.move_wait_time[moveNo] == 0 && (int)app.move_pos_idx[moveNo] >= (int)app.move_pos_cnt[moveNo] && (int)app.gchr_object_x[num] == (int)app.gchr_x[num] && (int)app.gchr_object_y[num] == (int)app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
					{
						this.move_chr_kill(app, num);
					}
				}
				else if (app.move_lop_flg[moveNo] != 0)
				{
					app.move_pos_idx[moveNo] = 0;
				}
				else
				{
					this.move_chr_kill(app, num);
				}
			}
			else if (this.tnk_act_chk(app, num) && this.muki_chg_chk(app, num))
			{
				if (app.gchr_move_type[num] == 17)
				{
					this.switch_on_chr_chk(app, num);
				}
				else if (app.gchr_move_type[num] == 18)
				{
					this.bomb_chr_think(app, num);
				}
				else if (app.gchr_move_type[num] == 19)
				{
					this.tbox_tmp_think(app, num);
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Loads the turn delay from field 5 of the character's monster status. If vec differs from the
	/// current move direction, the character faces vec and movTyp 1 is returned. Move type 9 gets
	/// movTyp back unchanged.
	/// </summary>
	private sbyte muki_chg_wait_set(gameSystem.GameLib app, int num, sbyte vec, sbyte movTyp)
	{
		if (app.gchr_move_type[num] != 9)
		{
			int statIdx = (int)app.gchr_stat_idx[num];
			app.gchr_muki_chg[num] = (sbyte)this.monster_status_get(app, statIdx, 5);
			if (app.gchr_move_muki[num] != vec)
			{
				app.gchr_muki[num] = (app.gchr_move_muki[num] = vec);
				movTyp = 1;
			}
		}
		return movTyp;
	}
	/// <summary>
	/// Counts the turn delay down by one per call and returns true only once it is 0. For example,
	/// a delay of 2 gives false, false, true.
	/// </summary>
	private bool muki_chg_chk(gameSystem.GameLib app, int num)
	{
		if (app.gchr_muki_chg[num] != 0)
		{
			app.gchr_muki_chg[num]--;
			return false;
		}
		return true;
	}
	private int move_ok_hit_get(gameSystem.GameLib app)
	{
		// Returns atrWlk[1] - 1, floored at 0; for example 5 gives 4 and 0 gives 0. map_hit_get
		// uses this as its replacement hit value.
		int hit = (int)(app.atrWlk[1] - 1);
		if (hit < 0)
		{
			hit = 0;
		}
		return hit;
	}
	private int map_data_get(gameSystem.GameLib app, int mx, int my)
	{
		// Tiles outside the map read as atrWlk[1]. Inside, the low 12 bits of map_data are used.
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
		{
			return (int)app.atrWlk[1];
		}
		int hit = app.map_data[mx][my] & 4095;
		app.map_hit_umi = 0;
		// map_hit_umi is set as a side effect when the value lies above atrWlk[1] and at most
		// atrWlk[3], provided atrWlkCnt[3] is positive.
		if (app.atrWlkCnt[3] > 0 && hit > (int)app.atrWlk[1] && hit <= (int)app.atrWlk[3])
		{
			app.map_hit_umi = 1;
		}
		if (hit < (int)app.atrWlk[1] || app.map_hit_umi != 0)
		{
			// Values below atrWlk[1], or in the umi range, that are at least atrWlk[23] are
			// replaced by map_ex_data_hit, unless the low byte of map_ex_data is 255.
			if (hit >= (int)app.atrWlk[23] && (int)(app.map_ex_data[mx][my] & 255) != 255)
			{
				hit = app.map_ex_data_hit[mx][my] & 4095;
			}
		}
		return hit;
	}
	private int map_hit_get(gameSystem.GameLib app, int num, int mx, int my)
	{
		int hit = this.map_data_get(app, mx, my);
		// Only the player's lookups are adjusted; other characters get the raw map value. Fixed
		// floors, as reported by kotei_flo_chk, become the replacement value.
		if (num == app.plyIdx)
		{
			if (this.kotei_flo_chk(app, mx, my) != 0)
			{
				hit = this.move_ok_hit_get(app);
			}
			if (app.scr_flg[37] == 0)
			{
				// On foot, kakoi areas override the map. Their tile (x+1, y+2) gives the
				// replacement value and every other tile inside gives atrWlk[1].
				int kakoiHit = this.kakoi_wlk_chk(app, mx, my);
				if (kakoiHit != -1)
				{
					if (kakoiHit != 0)
					{
						hit = this.move_ok_hit_get(app);
					}
					else
					{
						hit = (int)app.atrWlk[1];
					}
				}
			}
			else if (app.ship_chk_cancel == 0)
			{
				// While riding with ship_chk_cancel at 0, modes 2 and 3 make every tile the
				// replacement value. Other modes map the range atrWlk[21]..atrWlk[3] to it, and
				// map other values to atrWlk[1] except matching or umi ones.
				if ((int)app.scr_flg[37] == 2 || (int)app.scr_flg[37] == 3)
				{
					hit = this.move_ok_hit_get(app);
				}
				else if (hit >= (int)app.atrWlk[21] && hit <= (int)app.atrWlk[3])
				{
					hit = this.move_ok_hit_get(app);
				}
				else if (hit < (int)app.atrWlk[1] || (hit > (int)app.atrWlk[1] && app.map_hit_umi == 0))
				{
					hit = (int)app.atrWlk[1];
				}
			}
		}
		return hit;
	}
	private int ship_oriru_chk(gameSystem.GameLib app)
	{
		// ship_chk_cancel is held at 1 during the check, so map_hit_get skips the riding
		// overrides. The tile 60 pixels ahead in the facing direction must report land and hold no
		// character, or only a char type 11.
		app.ship_chk_cancel = 1;
		int result = 0;
		int chrIdx = (int)app.plyIdx;
		int nextX = this.muki_pos_get(app, 0, app.gchr_x[chrIdx], app.gchr_muki[chrIdx], 60);
		int nextY = this.muki_pos_get(app, 1, app.gchr_y[chrIdx], app.gchr_muki[chrIdx], 60);
		if (this.land_hit_chk(app, chrIdx, nextX, nextY) != 0)
		{
			int hitIdx = this.chr_idx_search(app, chrIdx, (short)nextX, (short)nextY, 1);
			if (hitIdx < 0 || (int)app.gchr_char_type[hitIdx] == 11)
			{
				result = 1;
			}
		}
		app.ship_chk_cancel = 0;
		return result;
	}
	private int airship_oriru_chk(gameSystem.GameLib app, int mode)
	{
		int result = 0;
		// Mode 0 returns 2 when the player stands in a kakoi area.
		if (mode == 0 && this.kakoi_hit_chk(app, (int)app.plyIdx) > 0)
		{
			result = 2;
		}
		else if (this.airship_typ_get(app) == 3)
		{
			// scr_flg[37] is briefly set to 4 so that map_hit_get uses its range rules instead of
			// the mode 2/3 override. It is restored before the character test.
			int savedFlg = (int)app.scr_flg[37];
			app.scr_flg[37] = 4;
			int landHit = this.land_hit_chk(app, app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx]);
			app.scr_flg[37] = (sbyte)savedFlg;
			if (landHit != 0 && this.chr_hit_chk2(app, app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx]) == -1)
			{
				result = 1;
			}
		}
		return result;
	}
	private int airship_typ_get(gameSystem.GameLib app)
	{
		// Returns 3 once scr_hensu[22] reaches 150, and 2 otherwise. airship_oriru_chk only checks
		// the ground for type 3.
		int shipType = 2;
		if ((int)app.scr_hensu[22] >= 150)
		{
			shipType = 3;
		}
		return shipType;
	}
	private void kakoi_init(gameSystem.GameLib app)
	{
		app.kakoi_cnt = 0;
	}
	private void kakoi_req(gameSystem.GameLib app, int num)
	{
		// Appends a character index to the kakoi list. kakoi_init empties the list.
		int slot = app.kakoi_cnt;
		app.kakoi_num[slot] = num;
		app.kakoi_cnt++;
	}
	private int kakoi_hit_chk(gameSystem.GameLib app, int num)
	{
		int hitIdx = -1;
		int posX = (int)app.gchr_x[num];
		int posY = (int)app.gchr_y[num];
		for (int i = 0; i < app.kakoi_cnt; i++)
		{
			int kakoiIdx = app.kakoi_num[i];
			// Tests the character's pixel position against each listed rectangle, with the left
			// and top edges inclusive and the right and bottom edges exclusive. It returns the
			// first hit, or -1.
			if (posX >= (int)app.gchr_x[kakoiIdx] && posX < (int)app.gchr_x[kakoiIdx] + (int)app.gchr_atr_size_x[kakoiIdx] && posY >= (int)app.gchr_y[kakoiIdx] && posY < (int)app.gchr_y[kakoiIdx] + (int)app.gchr_atr_size_y[kakoiIdx])
			{
				hitIdx = kakoiIdx;
				break;
			}
		}
		return hitIdx;
	}
	private int kakoi_wlk_chk(gameSystem.GameLib app, int mx, int my)
	{
		int result = -1;
		for (int i = 0; i < app.kakoi_cnt; i++)
		{
			int kakoiIdx = app.kakoi_num[i];
			// Works in 60-pixel tiles and returns -1 outside every area, 0 inside and 1 on the
			// entry tile. For example, an area at 120,60 of size 180×180 covers tiles 2..4 by
			// 1..3, and its entry tile is (3,3).
			int areaX = (int)(app.gchr_x[kakoiIdx] / 60);
			int areaY = (int)(app.gchr_y[kakoiIdx] / 60);
			int areaW = (int)(app.gchr_atr_size_x[kakoiIdx] / 60);
			int areaH = (int)(app.gchr_atr_size_y[kakoiIdx] / 60);
			if (mx >= areaX && mx < areaX + areaW && my >= areaY && my < areaY + areaH)
			{
				result = 0;
				if (mx == areaX + 1 && my == areaY + 2)
				{
					result = 1;
				}
				break;
			}
		}
		return result;
	}
	private void airship_ori_pos_hosei(gameSystem.GameLib app)
	{
		int chrIdx = this.kakoi_hit_chk(app, (int)app.plyIdx);
		if (chrIdx > 0)
		{
			// Inside a kakoi area, the landing target centres the player in it. For example, an
			// area at x 120 and width 180 with a player width of 60 gives 120 + 60 = 180.
			app.air_ship_obj_x = (short)((int)app.gchr_x[chrIdx] + ((int)app.gchr_atr_size_x[chrIdx] - (int)app.gchr_atr_size_x[(int)app.plyIdx]) / 2);
			app.air_ship_obj_y = (short)((int)app.gchr_y[chrIdx] + ((int)app.gchr_atr_size_y[chrIdx] - (int)app.gchr_atr_size_y[(int)app.plyIdx]) / 2);
			return;
		}
		if ((int)app.scr_flg[37] == 3 && this.airship_oriru_chk(app, 1) == 0)
		{
			chrIdx = (int)app.plyIdx;
			// In mode 3, if the spot is not landable and not grid aligned, this tries the tile
			// under the top-left corner, then right, below and diagonal. The first landable tile
			// becomes the target, and the real position is restored afterwards.
			if ((int)app.gchr_x[chrIdx] % 60 != 0 || (int)app.gchr_y[chrIdx] % 60 != 0)
			{
				int[] offsetX = new int[]
				{
					0,
					59,
					0,
					59
				};
				int[] offsetY = new int[]
				{
					0,
					0,
					59,
					59
				};
				int baseX = (int)app.gchr_x[chrIdx];
				int baseY = (int)app.gchr_y[chrIdx];
				for (int i = 0; i < 4; i++)
				{
					app.gchr_x[chrIdx] = (short)((baseX + offsetX[i]) / 60 * 60);
					app.gchr_y[chrIdx] = (short)((baseY + offsetY[i]) / 60 * 60);
					if (this.airship_oriru_chk(app, 1) == 1)
					{
						app.air_ship_obj_x = app.gchr_x[chrIdx];
						app.air_ship_obj_y = app.gchr_y[chrIdx];
						break;
					}
				}
				app.gchr_x[chrIdx] = (short)baseX;
				app.gchr_y[chrIdx] = (short)baseY;
			}
		}
	}
	private bool airship_top_chk(gameSystem.GameLib app)
	{
		bool result = false;
		// Reports true only in modes 2 and 3 when air_ship_ofy is 48 or more.
		if ((int)app.scr_flg[37] == 2 || (int)app.scr_flg[37] == 3)
		{
			if ((int)app.air_ship_ofy >= 48)
			{
				result = true;
			}
		}
		return result;
	}
	private void sai_change_set(gameSystem.GameLib app, int num)
	{
		// The row is gchr_spc - 5 and the column is the image number counted from 81. For example,
		// spc 6 with image 83 reads row 1, column 2. A column outside the row falls back to 0.
		int tblIdx = (int)app.gchr_spc[num] - 5;
		int ptnIdx = (int)app.gchr_image_num[num] - 81;
		if (ptnIdx < 0 || ptnIdx >= this.saikoro_ptn_chg_tbl[tblIdx].Length)
		{
			ptnIdx = 0;
		}
		app.gchr_image_num[num] = (sbyte)this.saikoro_ptn_chg_tbl[tblIdx][ptnIdx];
	}
}
