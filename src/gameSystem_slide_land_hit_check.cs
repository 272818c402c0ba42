public partial class gameSystem
{
	// By facing (0 right, 1 up, 2 left, 3 down, as muki_pos_get2): the four box corners, leading edge first (0 top-left, 1 +width, 2 +height, 3 both).
	int[][] move_point_tbl2 = { new int[] { 1, 3, 0, 2 }, new int[] { 0, 1, 2, 3 }, new int[] { 0, 2, 1, 3 }, new int[] { 2, 3, 0, 1 } };
	// By move code (0 right, 1 up, 2 left, 3 down, 4 up-right, 5 up-left, 6 down-left, 7 down-right): row 0 the grid step probed
	// ahead of a fast move, then slide candidates { dx, dy, facing } closed by marker rows. No slide targets are known: the
	// one candidate is the position itself, so a blocked move stays blocked.
	int[][][] nuru_chk_tbl = {
		new int[][] { new int[] { KEY_DIR_3, 0, 0 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 0 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, -KEY_DIR_3, 1 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 1 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -KEY_DIR_3, 0, 2 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 2 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, KEY_DIR_3, 3 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 3 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { KEY_DIR_3, -KEY_DIR_3, 0 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 0 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -KEY_DIR_3, -KEY_DIR_3, 1 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 1 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -KEY_DIR_3, KEY_DIR_3, 2 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 2 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { KEY_DIR_3, KEY_DIR_3, 3 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 3 }, new int[] { -1, -1, 0 } },
	};
	/// <summary>
	/// Distance handed to chr_throw_chk in ply_act_chk, picked by gchr_weight % 10 of the acting
	/// character.
	/// </summary>
	int[] ply_act_kyori_tbl;
	/// <summary>
	/// Returns 1 when the character may take this move, 2 when the player is moving into a type-1
	/// character whose image number is 1 and char_atr_chk accepts it, and 0 otherwise. It leaves
	/// the snapped grid position and facing it probed in nuru_xw, nuru_yw and nuru_vec. Speeds
	/// above KEY_DIR_3 start at the probe row 0; with the tables as given, that path stops at the
	/// row-1 marker and returns 0 after only storing the position.
	/// </summary>
	int chr_nuru_move_chk(GameLib app, int num, int vec, int speed)
	{
		if (app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
		{
			return 0;
		}

		if (app.gchr_char_type[num] == 0)
		{
			if (app.ply_fal_flg >= 2 || (app.scr_hensu[1394] & 0x80) != 0)
			{
				return 0;
			}
		}

		if ((app.gchr_flg[num] & 0x40000) != 0)
		{
			return 0;
		}

		int x, y;
		int func = 0;
		// Reset first, so an early return below still leaves facing 0 rather than the last call's
		// value.
		app.nuru_vec = 0;
		int idx;
		int ret = 0;
		if (speed > KEY_DIR_3)
		{
			idx = 0;
		}
		else
		{
			idx = 2;
		}

		while (true)
		{
			if (ret == 0)
			{
				short x16;
				// Snaps to a multiple of KEY_DIR_3 by integer division, e.g. with KEY_DIR_3 = 30,
				// x 47 plus offset 0 gives 30.
				app.nuru_xw = x16 = (short)(((app.gchr_x[num] + nuru_chk_tbl[vec][idx][0]) / KEY_DIR_3) * KEY_DIR_3);
				x = x16;
				app.nuru_yw = x16 = (short)(((app.gchr_y[num] + nuru_chk_tbl[vec][idx][1]) / KEY_DIR_3) * KEY_DIR_3);
				y = x16;
				app.nuru_vec = nuru_chk_tbl[vec][idx][2];
				// Row 0 only records the probe position; hit tests run on the slide-candidate rows
				// after it.
				if (idx > 0)
				{
					if (app.gchr_move_muki[num] <= 3)
					{
						x = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], KEY_DIR_3);
						y = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], KEY_DIR_3);
					}

					// A character overlap is only looked for when the terrain is passable; if land
					// fails, ret stays 0 and the marker row then ends with 0.
					if (land_hit_chk(app, num, x, y) != 0)
					{
						ret = squ_hit_chk(app, num, x, y, 0);
						// squ_hit_chk gives -1 when no character overlaps the box; that still
						// fails unless gctrl_ex_worp_hit_chk is nonzero, in which case ret stays
						// -1 and the next marker row returns 1.
						if (ret == -1 && gctrl_ex_worp_hit_chk(app, num, (short)x, (short)y) == 0)
						{
							return 0;
						}
						else
						{
							// A character was hit: type-4 characters block outright, image number
							// 1 decides between 2 and 0, and any other image resets ret to 0 so
							// the marker ends with 0.
							if (ret >= 0)
							{
								if (app.gchr_char_type[ret] == 4 || app.scr_flg[KEY_DIR_3] != 0)
								{
									return 0;
								}

								sbyte str = app.gchr_image_num[ret];
								if (str != 1)
								{
								}
								else
								{
									if (app.gchr_char_type[num] == 0 && app.gchr_char_type[ret] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, ret))
									{
										return 2;
									}
									else
									{
										return 0;
									}
								}

								ret = 0;
							}
						}
					}
				}
			}

			idx++;
			if (nuru_chk_tbl[vec][idx][0] == -1)
			{
				// A -2 marker runs mov_hit_chk for the whole move and accepts only results in [0,
				// atrWlk[1]) without bit 8192; otherwise it skips to the next candidate.
				if (nuru_chk_tbl[vec][idx][1] == -2)
				{
					if (ret == 0)
					{
						ret = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
					}

					if (ret < 0 || ret >= app.atrWlk[1] || (ret & 8192) != 0)
					{
						idx++;
						ret = 0;
					}
					else
					{
						func = 1;
						break;
					}
				}
				else
				{
					// A plain marker ends the candidate: ret below 0 means it passed, -1 in column
					// 1 ends the list, and anything else moves on to the next candidate.
					if (ret < 0)
					{
						func = 1;
						break;
					}
					else
					{
						if (nuru_chk_tbl[vec][idx][1] == -1)
						{
							break;
						}
						else
						{
							idx++;
							ret = 0;
						}
					}
				}
			}
		}

		return func;
	}

	/// <summary>
	/// Returns the index of a live, on-screen character whose box overlaps the box at (x, y) of
	/// character num's size, or -1. Mode 2 counts every overlap in squ_hit_cnt and returns the
	/// first one found. Other modes stop at the first overlap and leave squ_hit_cnt at 0. Types 2
	/// and 9 are only considered when mod is nonzero.
	/// </summary>
	int squ_hit_chk(GameLib app, int num, int x, int y, int mod)
	{
		int w, idx, u, l, r, d, mx, my;
		int shared = -1;
		// The tested box is shrunk by one pixel on each side: a size of 60 at x 120 covers 121 to
		// 178, so boxes that only touch do not count.
		r = x + (app.gchr_atr_size_x[num] - 2);
		d = y + (app.gchr_atr_size_y[num] - 2);
		x++;
		y++;
		mx = 0;
		if (num == app.plyIdx && (app.scr_hensu[1394] & KEY_DIR_0) != 0)
		{
			mx = 1;
		}

		app.squ_hit_cnt = 0;
		idx = app.eveChrCnt - 1;
		while (idx >= 0)
		{
			// The character itself and the two characters held in ply_act_num and ply_sub_num are
			// never reported.
			if (idx == num || idx == app.ply_act_num || idx == app.ply_sub_num)
			{
				idx--;
				continue;
			}

			l = r;
			u = d;
			if (chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], 0, 0) && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_20) == 0)
			{
				if (mod != 0 || (app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 9))
				{
					int cx = app.gchr_x[idx];
					int cy = app.gchr_y[idx];
					int cl, cd;
					if (app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != 9)
					{
						cl = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
						cd = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
					}
					else
					{
						// Types 2 and 9 use a fixed box of KEY_DIR_4 * 3 + 11 extra pixels instead
						// of their own size.
						cl = app.gchr_x[idx] + (KEY_DIR_4 * 3 + 11);
						cd = app.gchr_y[idx] + (KEY_DIR_4 * 3 + 11);
					}

					// Inclusive overlap test on both axes against the candidate's box.
					if (x <= cl && l >= cx && y <= cd && u >= cy)
					{
						if (mod == 2)
						{
							if (app.squ_hit_cnt == 0)
							{
								shared = idx;
							}

							app.squ_hit_cnt++;
						}
						else
						{
							break;
						}
					}
				}
			}

			idx--;
		}

		// Scanning runs from the highest index down, so the returned overlap is the highest-index
		// one.
		if (mod == 2)
		{
			idx = shared;
		}

		return idx;
	}

	/// <summary>
	/// Returns 1 when all four corners of num's box, moved to (x, y), land on passable 60-pixel map
	/// cells, and 0 otherwise. Corners are tried leading edge first, so a blocked front corner ends
	/// the scan early.
	/// </summary>
	int land_hit_chk(GameLib app, int num, int x, int y)
	{
		int m, i, l, u, ax, ay, dx, dy, r, h, mx, my, uu;
		int stop = 0;
		dx = app.gchr_atr_size_x[num] - 1;
		dy = app.gchr_atr_size_y[num] - 1;
		// Facing 0 uses corner order 1, 3, 0, 2, the two right-hand corners first.
		r = app.gchr_muki[num] & 3;
		m = 0;
		while (m < 4)
		{
			ax = x;
			ay = y;
			// l and u track the same corner at the character's current position, for comparing the
			// height and attribute of the cell it leaves.
			l = app.gchr_x[num];
			u = app.gchr_y[num];
			switch (move_point_tbl2[r][m])
			{
				case 1:
					{
						ax += dx;
						l += dx;
					}

					break;
				case 2:
					{
						ay += dy;
						u += dy;
					}

					break;
				case 3:
					{
						ax += dx;
						ay += dy;
						l += dx;
						u += dy;
					}

					break;
			}

			mx = ax / 60;
			my = ay / 60;
			// Negative coordinates are tested before the division because integer division
			// truncates toward zero, so x = -1 would otherwise map to cell 0.
			if (ax < 0 || ay < 0 || map_over_chk(app, num, mx, my))
			{
				h = app.atrWlk[1];
				break;
			}

			h = map_hit_get(app, num, mx, my);
			i = app.map_dat_height[mx][my] & KEY_DIR_3;
			uu = map_hit_get(app, num, l / 60, u / 60);
			// Between two cells whose attributes are both at least atrWlk[KEY_DIR_11], the corner
			// may only move to a cell whose height matches the one stored for it in gchr_height.
			if (uu >= app.atrWlk[KEY_DIR_11] && h >= app.atrWlk[KEY_DIR_11] && i != app.gchr_height[num][move_point_tbl2[r][m]])
			{
				h = app.atrWlk[1];
				break;
			}

			// Attributes above atrWlk[KEY_DIR_10] on low cells fall into three bands checked in
			// finer detail. A negative sub-check result clears h to 0, so the corner passes.
			if (h > app.atrWlk[KEY_DIR_10] && i < KEY_DIR_3)
			{
				if (h <= app.atrWlk[11])
				{
					if (hedge_hit_chk(app, h, move_point_tbl2[r][m], l, u, ax, ay, mx, my) < 0)
					{
						h = 0;
					}
				}
				else if (h <= app.atrWlk[KEY_DIR_3])
				{
					if (L_hit_chk(app, h, move_point_tbl2[r][m], l, u, ax, ay, mx, my) < 0)
					{
						h = 0;
					}
				}
				else if (h <= app.atrWlk[KEY_DIR_7])
				{
					// The block check gets the box origin and size rather than the single corner.
					if (blk_hit_chk(app, h, move_point_tbl2[r][m], x, y, dx, dy, mx, my) < 0)
					{
						h = 0;
					}
				}
			}
			else
			{
				// This sets stop but does not end the scan, so the remaining corners are still
				// tested and the result is 0 either way.
				if (i >= KEY_DIR_3 && h >= app.atrWlkStiStart && h < app.atrWlk[KEY_DIR_11])
				{
					stop = 1;
				}
			}

			if (h >= app.atrWlk[1])
			{
				break;
			}

			m++;
		}

		// m reaches 4 only when no corner hit a break.
		if (m == 4)
		{
			if (stop != 0)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns 1 when the spot one KEY_ALL_WORK_IDX / 2 step ahead in the character's facing is
	/// free of both terrain and characters.
	/// </summary>
	int presence_chk(GameLib app, int num)
	{
		int x = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], KEY_ALL_WORK_IDX / 2);
		int y = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], KEY_ALL_WORK_IDX / 2);
		if (land_hit_chk(app, num, x, y) != 0 && squ_hit_chk(app, num, x, y, 0) < 0)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Clamps pos to at most spd in size and keeps its sign: pos -25 with spd 10 gives -10, and pos
	/// 7 gives 7.
	/// </summary>
	int ply_mov_add_get(GameLib app, int pos, int spd)
	{
		int abs, p;
		abs = p = pos;
		if (abs < 0)
		{
			abs *= -1;
		}

		if (abs > spd)
		{
			abs = spd;
		}

		if (p < 0)
		{
			abs *= -1;
		}

		return abs;
	}

	void ply_status_set(GameLib app, int pidx, int mode)
	{
		int a = app.scr_hensu[269 + pidx];
		if ((app.gchr_flg[pidx] & 1) != 0)
		{
			// The index read from scr_hensu[269 + pidx] is only used as one of two HP slots when
			// it is 0 or 1.
			if (a >= 0 && a < 2)
			{
				app.scr_hensu[1412 + a] = app.gchr_hp[pidx];
			}

			// The sub character's position is saved only while bit 2 of scr_hensu[1394] is set;
			// that bit is set by act 8 and cleared by ply_act_chk.
			if (pidx == app.ply_sub_num && (app.scr_hensu[1394] & 2) != 0)
			{
				app.scr_hensu[1408 + pidx] = app.gchr_x[pidx];
				app.scr_hensu[1410 + pidx] = app.gchr_y[pidx];
				app.ply_sub_mov_flg = 0;
			}
		}
	}

	/// <summary>
	/// Reports 1 for every character and position.
	/// </summary>
	int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY)
	{
		return 1;
	}

	void ply_buf_update(GameLib app)
	{
	}

	void ply_buf_chg(GameLib app, int x, int y, int mod)
	{
	}

	/// <summary>
	/// Picks an action code: 2, 3 or 4 when free (4 replaces 2 or 3 while the player faces 1), and
	/// 5 or 100 when bit KEY_DIR_0 of scr_hensu[1394] is set. -1 means no action.
	/// </summary>
	int ply_act_chk(GameLib app, int num)
	{
		int i, e, r;
		int func = -1;
		if (num < 2)
		{
			i = (num + 1) * 2;
		}
		else
		{
			i = 0;
		}

		if ((app.scr_hensu[1394] & KEY_DIR_0) == 0 && app.ply_fal_flg != 2)
		{
			if (app.plyIdx == 0)
			{
				if (num == 1)
				{
					e = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
					// The precedence is ((e / KEY_DIR_SC_DN + 1) & 7) / 2, which turns the angle
					// into facing 0 to 3; a quotient of 3 gives (4 & 7) / 2 = 2.
					r = (e / KEY_DIR_SC_DN + 1 & 7) / 2;
					if (chr_dis_get(app, app.plyIdx, num, 1) <= 68)
					{
						// KEY_DIR_18 is added to both x values and cancels out, so this is just
						// the horizontal gap.
						int x = app.gchr_x[app.plyIdx] + KEY_DIR_18 - (app.gchr_x[num] + KEY_DIR_18);
						if (x < 0)
						{
							x *= -1;
						}

						if (x < 60)
						{
							app.scr_hensu[1394] &= ~2;
							func = 2;
							app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)r;
						}
					}
				}
				else
				{
					if (app.gchr_char_type[num] != 0)
					{
						func = 3;
					}
				}

				if (app.gchr_muki[app.plyIdx] == 1)
				{
					if (func == 2 || func == 3)
					{
						func = 4;
					}
				}
			}
		}
		else
		{
			if ((app.scr_hensu[1394] & KEY_DIR_0) != 0)
			{
				ply_status_init(app);
				// Throw distances are tried from the table with offset 0, then with offset -15 for
				// characters at index 2 or above, then with distance 0 for the sub character or
				// the bomb character.
				func = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
				if (func <= 0)
				{
					if (app.ply_act_num >= 2)
					{
						func = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -15);
					}

					if (func <= 0)
					{
						if (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx))
						{
							func = chr_throw_chk(app, app.ply_act_num, 0, 0);
						}
					}
				}

				if (func > 0)
				{
					func = 5;
					// On success, bits 1024, 8 and 4 of scr_hensu[1394] are cleared together.
					app.scr_hensu[1394] &= ~1024 & ~8 & ~4;
				}
				else
				{
					func = 100;
				}
			}
		}

		return func;
	}

	/// <summary>
	/// Starts action act for character num, setting ply_act_flg, ply_act_num and target or speed
	/// fields that depend on the act code. Every call, including those that return early, adds 4 to
	/// syswindow_key_on_wait.
	/// </summary>
	void ply_act_init(GameLib app, int num, int act)
	{
		shared_data.syswindow_key_on_wait += 4;
		int dx, dy, speed, ch, up;
		short deg;
		int idx;
		if (num < 2)
		{
			if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0)
			{
				return;
			}

			// ply_act_mov_pos and ply_act_mov_sub keep an x, y pair per character: slots 2 and 3
			// for num 0, 4 and 5 for num 1, and 0 and 1 for any other num.
			idx = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
			{
				return;
			}
		}
		else
		{
			idx = 0;
		}

		app.ply_act_time_out = 0;
		if (act == 4)
		{
			app.ply_act_flg = act;
			app.ply_act_num = num;
			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
			app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
		}
		else if (act == 2 || act == 3)
		{
			if ((app.scr_hensu[1394] & KEY_DIR_0) == 0)
			{
				app.ply_act_flg = act;
				app.ply_act_num = num;
				if (act == 2)
				{
					app.scr_hensu[1394] |= 4;
				}
				else
				{
					app.scr_hensu[1394] |= 8;
				}

				// The angle runs from the bottom centre of the moving character to a point 8
				// pixels below the player's top, at the player's horizontal centre.
				dx = app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
				dy = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
				app.ply_act_mov_pos[idx] = (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
				app.ply_act_mov_pos[idx + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
				deg = sub_deg_get(app, dx, dy, app.ply_act_mov_pos[idx], app.ply_act_mov_pos[idx + 1]);
				speed = 10;
				chr_spd_set(app, num, deg, speed * KEY_DIR_20);
				app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
				app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
			}
		}
		else if (act == 5 || act == 10)
		{
			if (shared_data.syswindow_key_on_wait < KEY_DIR_10)
			{
				shared_data.syswindow_key_on_wait = KEY_DIR_10;
			}

			snd_req_sub(app, 32, 1);
			ch = app.gchr_muki[app.plyIdx];
			app.throw_ofs = 0;
			// Odd facings use lift targets above the player, which set ply_act_flg 6. Even facings
			// use a horizontal arc, which sets ply_act_flg 7 and splits the distance into
			// ply_act_ach_max steps.
			if ((ch & 1) == 1)
			{
				app.ply_act_flg = 6;
				if (ch == 1)
				{
					if (act == 10)
					{
						app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - KEY_DIR_18);
						app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
					else
					{
						if (num == app.ply_sub_num)
						{
							int sx = app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[app.plyIdx];
							int sy = app.ply_act_mov_pos[(num + 1) * 2 + 1] - app.gchr_y[app.plyIdx];
							if (sx < 0)
							{
								sx *= -1;
							}

							if (sy < 0)
							{
								sy *= -1;
							}

							// A sub character more than 8 pixels from its stored pair gets the
							// high target and speed -10; otherwise it gets the near target and
							// speed -5.
							if (sx > 8 || sy > 8)
							{
								app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - KEY_DIR_3);
								app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
								app.gchr_spd_y[num] = -10;
							}
							else
							{
								app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
								app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_DIR_3);
								app.gchr_spd_y[num] = -5;
							}
						}
						else
						{
							app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - KEY_DIR_3);
							app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
							app.gchr_spd_y[num] = -10;
						}
					}
				}
				else
				{
					if (ch == 3)
					{
						app.ply_act_mov_sub[idx] = app.gchr_x[app.plyIdx];
						app.ply_act_mov_sub[idx + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_DIR_3);
						app.gchr_spd_y[num] = -5;
					}
				}
			}
			else
			{
				app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
				app.ply_act_flg = 7;
				app.ply_act_ach_cnt = 0;
				if (num == app.plyIdx)
				{
					app.ply_act_ach_max = 4;
				}
				else
				{
					dx = app.gchr_x[num] - app.ply_act_mov_pos[idx];
					if (dx < 0)
					{
						dx *= -1;
					}

					// The horizontal gap is counted in whole 60-pixel cells: 250 pixels gives 4
					// and so 7 steps, 3 cells give 6, and fewer give 5.
					dx /= 60;
					app.ply_act_ach_max = 5;
					if (dx >= 4)
					{
						app.ply_act_ach_max = 7;
					}
					else
					{
						if (dx >= 3)
						{
							app.ply_act_ach_max = 6;
						}
					}
				}

				// The gap is divided by the step count with truncation, e.g. a gap of 300 over 5
				// steps gives 60.
				app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[idx] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
			}
		}
		else if (act == 9)
		{
			app.ply_act_flg = act;
		}
		else if (act == 8)
		{
			int me = app.scr_hensu[269 + app.ply_sub_num];
			app.scr_hensu[1394] |= 2;
			// Packs the low six bits of scr_hensu[299] above scr_hensu[300]: 5 and 3 give 5 << 2 |
			// 3 = 23. The same value is then copied to the sub character.
			app.scr_hensu[1424 + app.plyIdx] = (short)((app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300]);
			app.scr_hensu[1424 + app.ply_sub_num] = app.scr_hensu[1424 + app.plyIdx];
			if (me >= 0 && me < 2)
			{
				app.scr_hensu[1412 + me] = app.gchr_hp[app.ply_sub_num];
			}

			app.scr_hensu[1408 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
			app.scr_hensu[1410 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
		}
		else if (act >= 11 && act <= 13)
		{
			// Repeating the act that character num is already doing changes nothing.
			if (num != app.ply_act_num || app.ply_act_flg != act)
			{
				shared_data.sys_key_req_wait = KEY_DIR_3;
				if (num < 2 && app.ply_act_flg == 11)
				{
					if (num != app.ply_act_num)
					{
						app.scr_hensu[1394] |= 4096;
					}
				}
				else
				{
					snd_req_sub(app, KEY_DIR_4, 1);
				}

				app.ply_act_mov_pos[idx] = app.chr_eve_pos_x;
				app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_y;
				// This runs before ply_act_flg is overwritten, because it reads the previous
				// action. A second character joining action 11 heads for its own fall position,
				// which also replaces chr_eve_pos.
				if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
				{
					app.chr_eve_pos_x = app.ply_act_mov_pos[idx] = app.chr_eve_pos_fall_x[num];
					app.chr_eve_pos_y = app.ply_act_mov_pos[idx + 1] = app.chr_eve_pos_fall_y[num];
				}

				app.ply_act_flg = act;
				deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
				chr_spd_set(app, num, deg, KEY_ALL_WORK_IDX * 4);
				app.draw_chr_zoom = 100;
				app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
				app.draw_fall_line = 0;
				app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
				app.chr_eve_fal_siz = -1;
				app.inhala_dis = 100;
				// Bit 4096 may come from the step above or from an earlier call. While it is set,
				// only a non-player becomes ply_act_num; the player just sets bit KEY_DIR_20.
				if ((app.scr_hensu[1394] & 4096) == 0)
				{
					if ((app.scr_hensu[1394] & 8) != 0)
					{
						app.old_ply_act_num = app.ply_act_num;
					}
					else
					{
						app.old_ply_act_num = -1;
					}

					app.ply_act_num = num;
					app.scr_hensu[1394] |= KEY_DIR_20;
				}
				else
				{
					if (num != app.plyIdx)
					{
						app.ply_act_num = num;
					}
					else
					{
						app.scr_hensu[1394] |= KEY_DIR_20;
					}
				}
			}
		}
	}

}
