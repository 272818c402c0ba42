public partial class gameSystem
{
	/// <summary>
	/// Moving-floor table. Each row is read as: [0] map/floor key (-1 ends the table), [1] floor
	/// index within that key, [2] axis selector, [3] and [4] the two end tiles, [5] wait count, [6]
	/// half of the base speed, [7] a scr_flg index that gates movement, or 999 for no gate.
	/// </summary>
	short[][] flo_thk_tbl;
	/// <summary>
	/// Column 0 of each row is read back as a move type when a failed pairing puzzle restores a
	/// character.
	/// </summary>
	int[][] mst_think_tbl;
	/// <summary>
	/// Resting y position for each balance-puzzle slot; the two puzzle pieces move away from these
	/// by the total weight.
	/// </summary>
	short[] sikake_pos;
	/// <summary>
	/// Weight added per character, indexed by gchr_weight % 10.
	/// </summary>
	int[] sikake_wit;
	/// <summary>
	/// Special-character slots live in scr_hensu as parallel 20-entry columns: 1474 character
	/// number, 1434 x, 1454 y, 1494 image, 1514 direction, with the used count at 1430. If num
	/// already has a slot, the character is restored from it; otherwise a new slot is filled from
	/// the character.
	/// </summary>
	void sp_chr_req(GameLib app, int num)
	{
		int i, max;
		int offset = 0;
		max = app.scr_hensu[1430];
		i = 0;
		while (i < max)
		{
			offset = i;
			if ((int)(app.scr_hensu[1474 + offset]) == num)
			{
				// The saved position overwrites both the drawn and the object coordinates so they
				// stay equal.
				app.gchr_x[num] = (short)((app.gchr_object_x[num] = (short)(app.scr_hensu[1434 + offset])));
				app.gchr_y[num] = (short)((app.gchr_object_y[num] = (short)(app.scr_hensu[1454 + offset])));
				app.gchr_image_num[num] = (sbyte)(app.scr_hensu[1494 + offset] & 0x00FF);
				app.gchr_move_muki[num] = (sbyte)((app.gchr_muki[num] = (sbyte)(app.scr_hensu[1514 + offset] & 0x00FF)));
				break;
			}
			i++;
		}
		// i reaches max only when no slot matched; a match breaks early and skips registration.
		// New slots stop being added once the count reaches KEY_DIR_8.
		if (i == max && i < KEY_DIR_8)
		{
			offset = i;
			app.scr_hensu[1474 + offset] = (short)num;
			app.scr_hensu[1434 + offset] = (short)(app.gchr_object_x[num]);
			app.scr_hensu[1454 + offset] = (short)(app.gchr_object_y[num]);
			app.scr_hensu[1494 + offset] = (short)(app.gchr_image_num[num] & 0x00FF);
			app.scr_hensu[1514 + offset] = (short)(app.gchr_muki[num] & 0x00FF);
			app.scr_hensu[1430]++;
		}
	}
	
	/// <summary>
	/// Returns the slot index for num, or -1 if it has none. A slot holding 0 never matches, so num
	/// 0 always gives -1.
	/// </summary>
	int sp_chr_idx_get(GameLib app, int num)
	{
		int i;
		int idx = -1;
		{
			int max = app.scr_hensu[1430];
			for (i = 0; i < max; i++)
			{
				int nxt = app.scr_hensu[1474 + i];
				if (nxt != 0 && nxt == num)
				{
					idx = i;
					break;
				}
			}
		}
		return idx;
	}
	
	/// <summary>
	/// Copies the character's current position, image and direction into its slot; does nothing for
	/// characters without a slot.
	/// </summary>
	void sp_chr_hensu_set(GameLib app, int num)
	{
		int idx = sp_chr_idx_get(app, num);
		if (idx >= 0)
		{
			app.scr_hensu[1434 + idx] = (short)(app.gchr_x[num]);
			app.scr_hensu[1454 + idx] = (short)(app.gchr_y[num]);
			app.scr_hensu[1494 + idx] = (short)(app.gchr_image_num[num] & 0x00FF);
			app.scr_hensu[1514 + idx] = (short)(app.gchr_muki[num] & 0x00FF);
		}
	}
	
	/// <summary>
	/// Returns 1 as soon as any live moving floor (move type 5) or any special-character slot
	/// differs from what is saved, else 0. The floors checked are those of the current map and
	/// floor held in scr_hensu[299] and [300].
	/// </summary>
	int sp_chr_save_chk(GameLib app)
	{
		int i, max, nxt;
		int nBo = 0;
		int gMap = app.scr_hensu[299];
		int gPla = app.scr_hensu[300];
		max = map_flo_max_tbl[gMap][gPla];
		if (max > 0)
		{
			// Indices 0 and 1 are not scanned.
			for (i = 2; i < app.eveChrCnt; i++)
			{
				if (app.gchr_move_type[i] == 5)
				{
					if (gchr_chk_life(app, i))
					{
						// After flo_idx_max floors have been compared, the remaining type-5
						// characters are skipped.
						if (nBo == app.flo_idx_max)
						{
							continue;
						}
						// Column 1 of the floor's table row picks its save record, offset by
						// flo_start_idx.
						int offset = app.flo_start_idx + (int)(flo_thk_tbl[(int)(app.gchr_think_val[i])][1]);
						// The third word packs speed and direction as speed << 8 | direction; for
						// example, speed 4 and direction 2 give 1026. mov_flor_init unpacks it the
						// same way.
						if (app.scr_hensu[1431 + offset] != app.gchr_x[i] || app.scr_hensu[1432 + offset] != app.gchr_y[i] || app.scr_hensu[1433 + offset] != (short)(((int)(app.gchr_spd[i]) << 8 | app.gchr_move_muki[i])))
						{
							return 1;
						}
						nBo++;
					}
				}
			}
		}
		max = app.scr_hensu[1430];
		i = 0;
		while (i < max)
		{
			int offset = i;
			nxt = app.scr_hensu[1474 + offset];
			if (nxt > 0)
			{
				if (app.scr_hensu[1434 + offset] != app.gchr_x[nxt] || app.scr_hensu[1454 + offset] != app.gchr_y[nxt] || app.scr_hensu[1494 + offset] != (short)(app.gchr_image_num[nxt] & 0x00FF) || app.scr_hensu[1514 + offset] != (short)(app.gchr_muki[nxt] & 0x00FF))
				{
					return 1;
				}
			}
			i++;
		}
		return 0;
	}
	
	/// <summary>
	/// Writes the same records that sp_chr_save_chk compares, so calling this first makes that
	/// check return 0 until something moves. Unlike the check, the floor count comes from the map
	/// and floor passed in.
	/// </summary>
	void sp_chr_save(GameLib app, int map, int pla)
	{
		int i, max, nxt;
		int nBo = 0;
		max = map_flo_max_tbl[map][pla];
		if (max > 0)
		{
			for (i = 2; i < app.eveChrCnt; i++)
			{
				if (app.gchr_move_type[i] == 5)
				{
					if (gchr_chk_life(app, i))
					{
						if (nBo == app.flo_idx_max)
						{
							continue;
						}
						int offset = app.flo_start_idx + (int)(flo_thk_tbl[(int)(app.gchr_think_val[i])][1]);
						app.scr_hensu[1431 + offset] = (short)(app.gchr_x[i]);
						app.scr_hensu[1432 + offset] = (short)(app.gchr_y[i]);
						app.scr_hensu[1433 + offset] = (short)(((int)(app.gchr_spd[i]) << 8 | app.gchr_move_muki[i]));
						nBo++;
					}
				}
			}
		}
		max = app.scr_hensu[1430];
		i = 0;
		while (i < max)
		{
			int offset = i;
			nxt = app.scr_hensu[1474 + offset];
			if (nxt > 0)
			{
				app.scr_hensu[1434 + offset] = (short)(app.gchr_x[nxt]);
				app.scr_hensu[1454 + offset] = (short)(app.gchr_y[nxt]);
				app.scr_hensu[1494 + offset] = (short)(app.gchr_image_num[nxt] & 0x00FF);
				app.scr_hensu[1514 + offset] = (short)(app.gchr_muki[nxt] & 0x00FF);
			}
			i++;
		}
	}
	
	/// <summary>
	/// With mode 0, every occupied slot is refreshed from its character. With any other mode, only
	/// the slot of num is refreshed, and the loop stops there.
	/// </summary>
	void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
	{
		{
			int i;
			int max = app.scr_hensu[1430];
			i = 0;
			while (i < max)
			{
				int offset = i;
				int chr = app.scr_hensu[1474 + offset];
				if (mode == 0)
				{
					if (chr != 0)
					{
						app.scr_hensu[1434 + offset] = (short)(app.gchr_x[chr]);
						app.scr_hensu[1454 + offset] = (short)(app.gchr_y[chr]);
						app.scr_hensu[1494 + offset] = (short)(app.gchr_image_num[chr] & 0x00FF);
						app.scr_hensu[1514 + offset] = (short)(app.gchr_muki[chr] & 0x00FF);
					}
					i++;
					continue;
				}
				if (chr != 0 && chr == num)
				{
					app.scr_hensu[1434 + offset] = (short)(app.gchr_x[chr]);
					app.scr_hensu[1454 + offset] = (short)(app.gchr_y[chr]);
					app.scr_hensu[1494 + offset] = (short)(app.gchr_image_num[chr] & 0x00FF);
					app.scr_hensu[1514 + offset] = (short)(app.gchr_muki[chr] & 0x00FF);
					break;
				}
				i++;
			}
		}
	}
	
	/// <summary>
	/// Returns false if the box from (x, y) to (x + sizX, y + sizY) overlaps another slot's saved
	/// 60x60 tile or the player's box. Overlap counts touching edges because every bound is
	/// inclusive. The slot of num itself is ignored.
	/// </summary>
	bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY)
	{
		int i, max, nxt;
		int axX = x;
		int axY = y;
		int aiX = x + sizX;
		int aiY = y + sizY;
		int x2, y2, sx, sy;
		max = app.scr_hensu[1430];
		for (i = 0; i < max; i++)
		{
			int offset = i;
			nxt = app.scr_hensu[1474 + offset];
			if (nxt != 0 && nxt != num)
			{
				// Uses the saved slot position rather than the character's live position.
				x2 = app.scr_hensu[1434 + offset];
				y2 = app.scr_hensu[1454 + offset];
				sx = x2 + 59;
				sy = y2 + 59;
				if (axX <= sx && aiX >= x2 && axY <= sy && aiY >= y2)
				{
					return false;
				}
			}
		}
		// The player is tested only when the box being placed is not the player's own.
		if (num != app.plyIdx)
		{
			x2 = app.gchr_x[app.plyIdx];
			y2 = app.gchr_y[app.plyIdx];
			sx = x2 + (app.gchr_atr_size_x[app.plyIdx] - 1);
			sy = y2 + (app.gchr_atr_size_y[app.plyIdx] - 1);
			if (axX <= sx && aiX >= x2 && axY <= sy && aiY >= y2)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// When the character's current spot is blocked, this moves it to the first free walkable tile
	/// it finds and returns 1. It returns 0 both when the spot was already free and when no tile
	/// was found.
	/// </summary>
	int lift_suc_chk_sub(GameLib app, int num)
	{
		int i, j;
		int sx = app.gchr_atr_size_x[num] - 1;
		int sy = app.gchr_atr_size_y[num] - 1;
		if (!lift_suc_chk(app, num, app.gchr_x[num], app.gchr_y[num], sx, sy))
		{
			int startX;
			int startY;
			int mX, mY, mV;
			int mX2, mY2;
			// A 3x3 block of tiles centred on the character is searched first. For example, x =
			// 300 lies in tile 5, so columns 4 to 6 are tried.
			startX = app.gchr_x[num] / 60 - 1;
			startY = app.gchr_y[num] / 60 - 1;
			i = 0;
			while (i < 3)
			{
				j = 0;
				while (j < 3)
				{
					mX = startX + j;
					mY = startY + i;
					// Bit 16384 is masked off before the walkability comparison. Values below
					// atrWlk[1] count as walkable.
					mV = app.map_data[mX][mY] & ~(int)(16384);
					if (mV < app.atrWlk[1])
					{
						mX2 = mX * 60;
						mY2 = mY * 60;
						// Characters of type 0 accept only tiles in rows below 9 during this first
						// pass.
						if (app.gchr_char_type[num] != 0 || mY > 8)
						{
							if (lift_suc_chk(app, num, mX2, mY2, sx, sy))
							{
								app.gchr_x[num] = (short)((app.gchr_object_x[num] = (short)(mX2)));
								app.gchr_y[num] = (short)((app.gchr_object_y[num] = (short)(mY2)));
								return 1;
							}
						}
					}
					j++;
				}
				i++;
			}
			// As a fallback, a fixed block of KEY_DIR_10 columns by KEY_DIR_8 rows, starting at
			// tile (KEY_DIR_12, KEY_DIR_6), is scanned row by row with no row limit.
			startX = KEY_DIR_12;
			startY = KEY_DIR_6;
			i = 0;
			while (i < KEY_DIR_8)
			{
				j = 0;
				while (j < KEY_DIR_10)
				{
					mX = startX + j;
					mY = startY + i;
					mV = app.map_data[mX][mY] & ~(int)(16384);
					if (mV < app.atrWlk[1])
					{
						mX2 = mX * 60;
						mY2 = mY * 60;
						if (lift_suc_chk(app, num, mX2, mY2, sx, sy))
						{
							app.gchr_x[num] = (short)((app.gchr_object_x[num] = (short)(mX2)));
							app.gchr_y[num] = (short)((app.gchr_object_y[num] = (short)(mY2)));
							return 1;
						}
					}
					j++;
				}
				i++;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Fixed floors use KEY_DIR_4 slots, where -1 marks an empty slot.
	/// </summary>
	void kotei_flo_init(GameLib app)
	{
		app.kotei_flo_cnt = 0;
		int i = 0;
		while (i < KEY_DIR_4)
		{
			app.kotei_flo_num[i] = -1;
			i++;
		}
	}
	
	/// <summary>
	/// Registers num in the first empty slot, storing its tile position and its size in tiles. If
	/// num is already registered, the loop breaks before reaching the end, so no duplicate is
	/// added. If the table is full, nothing is stored.
	/// </summary>
	void kotei_flo_req(GameLib app, int num)
	{
		int i;
		int idx = -1;
		i = 0;
		while (i < KEY_DIR_4)
		{
			if (app.kotei_flo_num[i] == -1 && idx == -1)
			{
				idx = i;
			}
			else if (app.kotei_flo_num[i] == num)
			{
				idx = i;
				break;
			}
			i++;
		}
		if (i == KEY_DIR_4 && idx != -1)
		{
			app.kotei_flo_num[idx] = (short)num;
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 60);
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
	}
	
	void kotei_flo_free(GameLib app, int num)
	{
		int i;
		int idx = -1;
		i = 0;
		while (i < KEY_DIR_4)
		{
			if (app.kotei_flo_num[i] == num)
			{
				idx = i;
				break;
			}
			i++;
		}
		if (idx != -1)
		{
			app.kotei_flo_num[idx] = -1;
			app.kotei_flo_cnt--;
			// A count that went negative resets every slot.
			if (app.kotei_flo_cnt < 0)
			{
				kotei_flo_init(app);
			}
		}
	}
	
	/// <summary>
	/// Returns 1 if tile (mx, my) lies inside any registered fixed-floor rectangle; the right and
	/// bottom bounds are exclusive. The scan stops after kotei_flo_cnt occupied slots have been
	/// checked.
	/// </summary>
	int kotei_flo_chk(GameLib app, int mx, int my)
	{
		int i, max;
		int ret = 0;
		i = 0;
		max = 0;
		while (max < app.kotei_flo_cnt && i < KEY_DIR_4)
		{
			if (app.kotei_flo_num[i] != -1)
			{
				if (mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i] && my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i] + app.kotei_flo_sy[i])
				{
					ret = 1;
					break;
				}
				max++;
			}
			i++;
		}
		return ret;
	}
	
	void mov_flor_init(GameLib app, int num)
	{
		int i, j, ex, sx;
		int tblFlg = 0;
		// Builds the table key from the map and floor. For example, map 5 and floor 2 give 5 << 2
		// | 2 = 22.
		int amNu_CA = (app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300];
		i = 0;
		while (flo_thk_tbl[i][0] != -1)
		{
			// flo_idx_max is the next unassigned floor index, so floors initialised one after
			// another take consecutive rows for the same key.
			if ((int)(flo_thk_tbl[i][0]) == amNu_CA && (int)(flo_thk_tbl[i][1]) == app.flo_idx_max)
			{
				tblFlg = 1;
				app.gchr_think_val[num] = (short)i;
				app.gchr_think_cnt[num] = (sbyte)(flo_thk_tbl[i][5]);
				app.gchr_bas_spd[num] = (short)(((int)(flo_thk_tbl[i][6]) * 2));
				// Bit 128 is set on every floor that matched a table row.
				app.gchr_flg[num] = (short)(app.gchr_flg[num] | 128);
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				// A gated floor starts with speed 0 until its flag is set. mov_flor_flg_chk
				// restarts it later.
				if ((int)(flo_thk_tbl[i][7]) != 999 && app.scr_flg[(int)(flo_thk_tbl[i][7])] == 0)
				{
					app.gchr_spd[num] = 0;
				}
				// An even axis value gives direction 0 or 2, and an odd one gives 1 or 3. The
				// choice depends on whether the path runs from the higher end tile to the lower.
				if ((int)(flo_thk_tbl[i][2]) % 2 == 0)
				{
					j = ((int)(flo_thk_tbl[i][3]) > (int)(flo_thk_tbl[i][4])) ? 2 : 0;
				}
				else
				{
					j = ((int)(flo_thk_tbl[i][3]) > (int)(flo_thk_tbl[i][4])) ? 1 : 3;
				}
				app.gchr_move_muki[num] = (sbyte)j;
				// The first target is end tile [4], converted to pixels.
				ex = (int)(flo_thk_tbl[i][4]) * 60;
				sx = app.flo_start_idx + app.flo_idx_max;
				int spd = app.scr_hensu[1433 + sx] >> 8 & 0xff;
				// If nothing has been saved yet (-1) or the saved speed is zero, the start
				// position is recorded. Otherwise the saved position and direction are restored.
				if (app.scr_hensu[1431 + sx] == -1 || spd <= 0)
				{
					app.scr_hensu[1431 + sx] = (short)(app.gchr_object_x[num]);
					app.scr_hensu[1432 + sx] = (short)(app.gchr_object_y[num]);
				}
				else
				{
					app.gchr_x[num] = (short)((app.gchr_object_x[num] = (short)(app.scr_hensu[1431 + sx])));
					app.gchr_y[num] = (short)((app.gchr_object_y[num] = (short)(app.scr_hensu[1432 + sx])));
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[1433 + sx] & 255);
					app.gchr_think_cnt[num] = 0;
					// A restored direction that is opposite to the computed one means the floor
					// was heading back, so its target becomes end tile [3].
					if (j != (int)(app.gchr_move_muki[num]))
					{
						ex = (int)(flo_thk_tbl[i][3]) * 60;
					}
				}
				// Only an axis value of exactly 0 stores the target in bef_x; any other value
				// stores it in bef_y.
				if ((int)(flo_thk_tbl[i][2]) == 0)
				{
					app.gchr_bef_x[num] = (short)(ex);
				}
				else
				{
					app.gchr_bef_y[num] = (short)(ex);
				}
				app.flo_idx_max++;
				break;
			}
			i++;
		}
		// Characters with no matching row become fixed floors instead.
		if (tblFlg == 0)
		{
			kotei_flo_req(app, num);
		}
	}
	
	/// <summary>
	/// Gives a stopped, gated floor its base speed once the gate flag is set, and returns 1 only in
	/// that case.
	/// </summary>
	int mov_flor_flg_chk(GameLib app, int num)
	{
		int ret = 0;
		int tblCA = (int)(app.gchr_think_val[num]);
		if ((int)(flo_thk_tbl[tblCA][7]) != 999 && (int)(app.gchr_spd[num]) == 0 && app.scr_flg[(int)(flo_thk_tbl[tblCA][7])] != 0)
		{
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			ret = 1;
		}
		return ret;
	}
	
	/// <summary>
	/// The floor's box spans 60 pixels from its position. A character counts as on it when the
	/// point (x + KEY_DIR_18, y + KEY_DIR_SC_DN) lies inside that box. With a nonzero mode, this
	/// only reports 1 for the first rider found. With mode 0, it moves every rider with the floor
	/// and returns 0.
	/// </summary>
	int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode)
	{
		int i, j, kx, ky, stm, tns;
		sbyte mov = app.gchr_move_muki[num];
		j = app.gchr_x[num] + 59;
		kx = app.gchr_y[num] + 59;
		i = app.eveChrCnt - 1;
		while (i >= 0)
		{
			// Excluded are the floor itself, the acting character, other floors, the sub character
			// unless bit 2 of scr_hensu[1394] is set, character 0 during active effect 1, dead
			// characters, and characters with the KEY_DIR_20 flag.
			if (i != num && i != app.ply_act_num && app.gchr_move_type[i] != 5 && (i != app.ply_sub_num || (app.scr_hensu[1394] & 2) != 0) && (i != 0 || app.ply_efe_num != 1 || app.ply_efe_cnt <= 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_20) == 0)
			{
				stm = app.gchr_x[i] + KEY_DIR_18;
				tns = app.gchr_y[i] + KEY_DIR_SC_DN;
				if (stm >= app.gchr_x[num] && stm <= j && tns >= app.gchr_y[num] && tns <= kx)
				{
					if (mode != 0)
					{
						return 1;
					}
					app.now_mov_flg = 4;
					// Bit 128 is set only for the duration of the carry move and cleared right
					// after (& -129 removes just that bit).
					app.gchr_flg[i] = (short)(app.gchr_flg[i] | 128);
					if (app.plyIdx == i)
					{
						app.flo_ply_sub_flg = 2;
					}
					gctrl_gchr_move(app, i, mov, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
					app.gchr_flg[i] = (short)(app.gchr_flg[i] & -129);
					if (i == 0 && ply_status_chk(app, 0))
					{
						// While status 0 holds, the acting character is placed on top of character
						// 0, overlapping it by 8 pixels. Its 16.16 fixed-point position is kept in
						// step for indices below 2.
						ky = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
						app.gchr_x[app.ply_act_num] = (short)((app.gchr_object_x[app.ply_act_num] = app.gchr_x[i]));
						app.gchr_y[app.ply_act_num] = (short)((app.gchr_object_y[app.ply_act_num] = (short)(ky)));
						if (app.ply_act_num < 2)
						{
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						}
					}
					if (i == app.ply_sub_num)
					{
						app.ply_sub_mov_flg = 1;
					}
				}
			}
			i--;
		}
		return 0;
	}
	
	/// <summary>
	/// Once the floor reaches or passes its target in its direction of travel, it is snapped onto
	/// the target. The target then switches to the other end tile, the wait count is reloaded, and
	/// the direction is reversed, since adding 2 and masking with 3 maps 0 to 2 and 1 to 3.
	/// </summary>
	void mov_flor_think(GameLib app, int num, int x, int y)
	{
		int i;
		int tblCA = (int)(app.gchr_think_val[num]);
		sbyte mov = app.gchr_move_muki[num];
		if ((int)(flo_thk_tbl[tblCA][2]) == 0)
		{
			i = (int)(app.gchr_bef_x[num]);
			if (mov == 2 && x <= i || mov == 0 && x >= i)
			{
				app.gchr_x[num] = (short)((app.gchr_object_x[num] = (short)(i)));
				i /= 60;
				// For example, with ends 3 and 7 and arrival at 420 (tile 7), the new target is
				// tile 3, which is 180 pixels.
				i = (i == (int)(flo_thk_tbl[tblCA][3])) ? (int)(flo_thk_tbl[tblCA][4]) : (int)(flo_thk_tbl[tblCA][3]);
				app.gchr_think_cnt[num] = (sbyte)(flo_thk_tbl[tblCA][5]);
				app.gchr_bef_x[num] = (short)((i *= 60));
				app.gchr_move_muki[num] = (sbyte)(((int)(app.gchr_move_muki[num]) + 2 & 3));
			}
		}
		else
		{
			i = (int)(app.gchr_bef_y[num]);
			if (mov == 1 && y <= i || mov == 3 && y >= i)
			{
				app.gchr_y[num] = (short)((app.gchr_object_y[num] = (short)(i)));
				i /= 60;
				i = (i == (int)(flo_thk_tbl[tblCA][3])) ? (int)(flo_thk_tbl[tblCA][4]) : (int)(flo_thk_tbl[tblCA][3]);
				app.gchr_think_cnt[num] = (sbyte)(flo_thk_tbl[tblCA][5]);
				app.gchr_bef_y[num] = (short)((i *= 60));
				app.gchr_move_muki[num] = (sbyte)(((int)(app.gchr_move_muki[num]) + 2 & 3));
			}
		}
	}
	
	/// <summary>
	/// Mode 0 compares the distance between the two box centres against KEY_DIR_4, and a size of 0
	/// is treated as 60. Any other mode tests an inclusive box overlap, and only when idx is alive
	/// and not flagged KEY_DIR_20.
	/// </summary>
	int chr_succes_chk(GameLib app, int num, int idx, int mod)
	{
		int dis, i, j, x, y;
		dis = 0;
		if (mod == 0)
		{
			i = app.gchr_atr_size_x[num] > 0 ? app.gchr_atr_size_x[num] - 1 : 60;
			j = app.gchr_atr_size_y[num] > 0 ? app.gchr_atr_size_y[num] - 1 : 60;
			int x1 = app.gchr_x[num] + i / 2;
			int y1 = app.gchr_y[num] + j / 2;
			i = app.gchr_atr_size_x[idx] > 0 ? app.gchr_atr_size_x[idx] - 1 : 60;
			j = app.gchr_atr_size_y[idx] > 0 ? app.gchr_atr_size_y[idx] - 1 : 60;
			int x2 = app.gchr_x[idx] + i / 2;
			int y2 = app.gchr_y[idx] + j / 2;
			dis = sub_dis_get(app, x1, y1, x2, y2);
			if (dis <= KEY_DIR_4)
			{
				return 1;
			}
		}
		else
		{
			x = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
			y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
			if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_20) == 0)
			{
				i = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
				j = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
				if (app.gchr_x[num] <= i && x >= app.gchr_x[idx] && app.gchr_y[num] <= j && y >= app.gchr_y[idx])
				{
					return 1;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Sums the weights of characters resting on the plate region, x 432 to 576 and y 288 to 432.
	/// Each puzzle piece is then stepped one pixel per call toward its rest position plus that
	/// weight; the second piece moves in the opposite direction.
	/// </summary>
	void eve_sikake_ctrl(GameLib app)
	{
		int i, a, da, db;
		int num = 0;
		int wit = 0;
		a = 0;
		i = app.eveChrCnt - 1;
		while (i >= 0)
		{
			if (app.gchr_char_type[i] == 0 || app.gchr_weight[i] % 10 <= 0 || i == app.ply_act_num)
			{
			}
			else
			{
				da = db = 0;
				int wx = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
				int wy = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
				// da is how far the box reaches into the region horizontally. For example, x = 400
				// with width 60 gives a right edge of 459, so da = 27. Both overlaps must reach
				// KEY_DIR_20 before the weight counts.
				if (wx > 432 && wx < 576)
				{
					da = wx - 432;
				}
				else if (app.gchr_x[i] > 432 && app.gchr_x[i] < 576)
				{
					da = 576 - app.gchr_x[i];
				}
				if (wy > 288 && wy < 432)
				{
					db = wy - 288;
				}
				else if (app.gchr_y[i] > 288 && app.gchr_y[i] < 432)
				{
					db = 432 - app.gchr_y[i];
				}
				if (da >= KEY_DIR_20 && db >= KEY_DIR_20)
				{
					a += sikake_wit[app.gchr_weight[i] % 10];
				}
			}
			i--;
		}
		i = 0;
		while (i < app.sikake_idx_max)
		{
			num = app.sikake_num[i];
			if (a > 0)
			{
				wit = a;
				if (i == 1)
				{
					wit *= -1;
				}
				app.sikake_chk_y[i] = (short)(sikake_pos[i] + wit);
			}
			else
			{
				app.sikake_chk_y[i] = sikake_pos[i];
			}
			if ((int)(app.gchr_y[num]) != (int)(app.sikake_chk_y[i]))
			{
				if ((int)(app.gchr_y[num]) < (int)(app.sikake_chk_y[i]))
				{
					// The post-increment means gchr_y receives the value from before the step,
					// while object_y advances.
					app.gchr_y[num] = (short)((app.gchr_object_y[num]++));
				}
				else
				{
					app.gchr_y[num] = (short)((app.gchr_object_y[num]--));
				}
			}
			i++;
		}
		// The solve check runs only while flag 1181 is set, the puzzle is unsolved (flag 1216 is
		// clear) and at least one piece exists.
		if (app.scr_flg[1216] != 0 || app.sikake_idx_max == 0 || app.scr_flg[1181] == 0)
		{
			return;
		}
		app.omori_wit = a;
		// num is the last piece's character here. The puzzle is solved when that piece sits midway
		// between the two rest positions and the weight equals KEY_DIR_6 on two calls in a row.
		if (app.scr_flg[1216] == 0 && (int)(app.gchr_y[num]) == (sikake_pos[0] + sikake_pos[1]) / 2 && app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_6)
		{
			if (ply_status_chk(app, 2))
			{
				ply_act_end(app, app.ply_act_num);
			}
			app.scr_hensu[0] = 3;
			app.scr_flg[1216] = 1;
		}
		else
		{
			app.omori_wit_old = app.omori_wit;
		}
	}
	
	/// <summary>
	/// Card-pairing logic. An even mst_eve_cnt starts a pair, and an odd one must repeat the
	/// previous image. A match freezes the character (move type 1). Four completed pairs set
	/// scr_hensu[1396] to 4. A mismatch sets it to 2, restores every recorded character's think
	/// value and move type, and clears the counters.
	/// </summary>
	void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk)
	{
		int i;
		if ((int)(app.mst_eve_cnt) % 2 == 0 || img == (int)(app.mst_eve_pat[(int)(app.mst_eve_cnt) - 1]))
		{
			app.mst_eve_num[(int)(app.mst_eve_cnt)] = num;
			app.mst_eve_thk[(int)(app.mst_eve_cnt)] = thk;
			app.mst_eve_pat[(int)(app.mst_eve_cnt)] = img;
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			if ((int)(app.mst_eve_cnt) % 2 != 0)
			{
				// Reached only on the second card of a pair, so each success is counted once.
				snd_req_sub(app, KEY_DIR_4, 1);
				app.mst_eve_suc++;
				if (app.mst_eve_suc >= 4)
				{
					app.scr_hensu[1396] = 4;
					app.scr_hensu[0] = 3;
				}
			}
			app.mst_eve_cnt++;
		}
		else
		{
			app.scr_hensu[1396] = 2;
			i = (int)(app.mst_eve_cnt) - 1;
			while (i >= 0)
			{
				app.gchr_think_val[app.mst_eve_num[i]] = (short)((int)(app.mst_eve_thk[i]));
				app.gchr_move_type[app.mst_eve_num[i]] = (short)((int)(mst_think_tbl[(int)(app.mst_eve_thk[i])][0]));
				app.mst_mov_typ[app.mst_eve_num[i]] = 0;
				i--;
			}
			app.mst_eve_cnt = (app.mst_eve_suc = 0);
			i = 0;
			while (i < KEY_DIR_8)
			{
				app.mst_eve_pat[i] = 0;
				i++;
			}
		}
	}
	
	/// <summary>
	/// Maps a query number to one bit of scr_hensu[1394]: 0 tests KEY_DIR_0, 1 tests 4, 2 tests 8,
	/// 3 tests 2 and 4 tests 128. Any other value returns false.
	/// </summary>
	bool ply_status_chk(GameLib app, int flg)
	{
		if (flg == 0)
		{
			if ((app.scr_hensu[1394] & KEY_DIR_0) != 0)
			{
				return true;
			}
		}
		else if (flg == 1)
		{
			if ((app.scr_hensu[1394] & 4) != 0)
			{
				return true;
			}
		}
		else if (flg == 2)
		{
			if ((app.scr_hensu[1394] & 8) != 0)
			{
				return true;
			}
		}
		else if (flg == 3)
		{
			if ((app.scr_hensu[1394] & 2) != 0)
			{
				return true;
			}
		}
		else if (flg == 4 && (app.scr_hensu[1394] & 128) != 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Samples the four corners of a 60x60 box with hit_chk, starting with the two corners on the
	/// leading edge for direction muki. For any other muki, all four samples stay 0.
	/// </summary>
	int ship_hit_chk(GameLib app, int x, int y, int muki, int ptstart, int ptend, int ptchk, int mode)
	{
		int i, hit, i1, i2;
		int[] hitPt = new int[4];
		int hitPtCnt = 4;
		int hitChk = KEY_DIR_3;
		switch (muki)
		{
			case 0:
				hitPt[0] = hit_chk(app, (short)(x + 59), (short)(y), 0, 0);
				hitPt[1] = hit_chk(app, (short)(x + 59), (short)(y + 59), 0, 0);
				if (hitPtCnt > (1 + 1))
				{
					hitPt[2] = hit_chk(app, (short)(x), (short)(y), 0, 0);
					hitPt[3] = hit_chk(app, (short)(x), (short)(y + 59), 0, 0);
				}
				break;
			case 2:
				hitPt[0] = hit_chk(app, (short)(x), (short)(y), 0, 0);
				hitPt[1] = hit_chk(app, (short)(x), (short)(y + 59), 0, 0);
				if (hitPtCnt > (1 + 1))
				{
					hitPt[2] = hit_chk(app, (short)(x + 59), (short)(y), 0, 0);
					hitPt[3] = hit_chk(app, (short)(x + 59), (short)(y + 59), 0, 0);
				}
				break;
			case 1:
				hitPt[0] = hit_chk(app, (short)(x), (short)(y), 0, 0);
				hitPt[1] = hit_chk(app, (short)(x + 59), (short)(y), 0, 0);
				if (hitPtCnt > (1 + 1))
				{
					hitPt[2] = hit_chk(app, (short)(x), (short)(y + 59), 0, 0);
					hitPt[3] = hit_chk(app, (short)(x + 59), (short)(y + 59), 0, 0);
				}
				break;
			case 3:
				hitPt[0] = hit_chk(app, (short)(x), (short)(y + 59), 0, 0);
				hitPt[1] = hit_chk(app, (short)(x + 59), (short)(y + 59), 0, 0);
				if (hitPtCnt > (1 + 1))
				{
					hitPt[2] = hit_chk(app, (short)(x), (short)(y), 0, 0);
					hitPt[3] = hit_chk(app, (short)(x + 59), (short)(y), 0, 0);
				}
				break;
		}
		app.ship_chk_hit = 0;
		i1 = i2 = -1;
		for (i = 0; i < hitPtCnt; i++)
		{
			// Bit i of ship_chk_hit marks corner i as being within [ptstart, ptend]. i1 keeps the
			// first in-range value, or the one equal to ptchk, and i2 does the same for
			// out-of-range values.
			if (hitPt[i] >= ptstart && hitPt[i] <= ptend)
			{
				app.ship_chk_hit = (short)(app.ship_chk_hit | 1 << i);
				if (i1 == -1 || ptchk != -1 && ptchk == hitPt[i])
				{
					i1 = hitPt[i];
				}
			}
			else if (i2 == -1 || ptchk != -1 && ptchk == hitPt[i])
			{
				i2 = hitPt[i];
			}
		}
		// By default the out-of-range value is returned. Mode 0 returns the in-range value only
		// when the mask equals KEY_DIR_3. Mode 1 returns it when any corner is in range.
		hit = i2;
		switch (mode)
		{
			case 0:
				if (app.ship_chk_hit == hitChk)
				{
					hit = i1;
				}
				break;
			case 1:
				if (app.ship_chk_hit != 0)
				{
					hit = i1;
				}
				break;
		}
		return hit;
	}
	
	/// <summary>
	/// Works in tiles. muki_pos_get offsets the position by chrDis/60 tiles in direction muki. The
	/// tile's pixel origin is left in hitX and hitY for the caller.
	/// </summary>
	int hit_chk_scr(GameLib app, int num, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / 60), muki, (short)(chrDis / 60));
		y = muki_pos_get(app, 1, (short)(y / 60), muki, (short)(chrDis / 60));
		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (map_over_chk(app, num, x, y))
		{
			return 63;
		}
		return app.map_data[x][y] & 8447;
	}
	
	/// <summary>
	/// Bounds are in tiles with exclusive maxima. When the character has a view area, that area
	/// replaces the full map bounds.
	/// </summary>
	bool map_over_chk(GameLib app, int num, int x, int y)
	{
		int v2_idx, map_min_x, map_min_y, map_max_x, map_max_y;
		map_min_x = map_min_y = 0;
		map_max_x = app.map_size_x;
		map_max_y = app.map_size_y;
		v2_idx = gctrl_v2_chr_view_idx_area_get(app, num);
		if (v2_idx >= 0)
		{
			map_min_x = app.v2_scr_min_x[v2_idx] / 60;
			map_min_y = app.v2_scr_min_y[v2_idx] / 60;
			map_max_x = app.v2_scr_max_x[v2_idx] / 60;
			map_max_y = app.v2_scr_max_y[v2_idx] / 60;
		}
		if (x < map_min_x || x >= map_max_x || y < map_min_y || y >= map_max_y)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when the warp point lies within the window -30 &lt; offset &lt; KEY_DIR_18 of (x, y) on
	/// both axes.
	/// </summary>
	bool gctrl_worp_hani_chk(GameLib app, int x, int y, int i)
	{
		int i1 = app.worp_x[i] - x;
		int i2 = app.worp_y[i] - y;
		if (i1 > -30 && i1 < KEY_DIR_18 && i2 > -30 && i2 < KEY_DIR_18)
		{
			return true;
		}
		return false;
	}
	
	bool worp_area_in_chk(GameLib app, int num, int i)
	{
		bool b = false;
		int cx1, cy1, bit, bit2;
		bit2 = bit = 0;
		// cx1 and cy1 are the origin of the character's last 60-pixel tile column and row. For
		// example, x 120 with width 120 gives cx1 = 180.
		cx1 = app.gchr_x[num] + app.gchr_atr_size_x[num] - 60;
		cy1 = app.gchr_y[num] + app.gchr_atr_size_y[num] - 60;
		if (cx1 >= app.worp_x[i] && cx1 + 60 <= app.worp_x[i] + app.worp_atr_size_x[i])
		{
			bit = 1;
		}
		if (cy1 >= app.worp_y[i] && cy1 + 60 <= app.worp_y[i] + app.worp_atr_size_y[i])
		{
			bit2 = 1;
		}
		if (bit == 1 && bit2 == 1)
		{
			b = true;
		}
		else if (bit != 0 && cy1 == app.worp_y[i] - KEY_DIR_18)
		{
			int cx, cy, hit;
			int hitIdx = app.atrWlk[9];
			int hitCnt = app.atrWlkCnt[9];
			if (hitCnt > 0)
			{
				cx = cx1 / 60;
				cy = (cy1 + 59) / 60;
				hit = map_hit_get(app, num, cx, cy);
				if (hit >= hitIdx && hit < hitIdx + hitCnt)
				{
					b = true;
				}
			}
		}
		return b;
	}
}
