public partial class gameSystem {
	// By map and place: the treasure chests of the place, whose opened bits follow one another at 319 + map * 2.
	short[][] map_item_max_tbl = { new short[] { 4 }, new short[] { 4 } };
	static short[] menu_bup_start_tbl = { 0, 0, 0, 0, 0, 0, 0, 0 };	// first portrait pattern of each character
	// List order of the quest numbers: positions 0..83 the story log, 84..104 the quest log.
	short[] quest_narabi_tbl = {
		0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
		21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41,
		42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62,
		63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83,
		84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103, 104,
	};

	/// <summary>
	/// Moves a paged list cursor from the pad state. csr[0] is the selected item index and csr[1]
	/// the first item of the visible window. The list shows dsp_max rows of retu columns, so one
	/// screen holds dsp_max * retu items. item_csr_mode sets what happens at the ends: 0 wraps to
	/// the far end, 1 wraps but keeps the column, 2 stops without wrapping. Bits 1 and 8 of joyCnt
	/// move by a whole row; bits 128 and 64 of key_state page (single column) or step sideways
	/// (grid).
	/// </summary>
	private void item_csr_move_sub(gameSystem.GameLib app, int[] csr, int dsp_max, int max, int retu)
	{
		// Saved so the sound at the end is only requested when the index really changed.
		int old_csr = csr[0];
		// An empty list leaves both cursor values untouched and plays nothing.
		if (max <= 0)
		{
			return;
		}
		int row_total;
		int key_state;
		if (retu == 1)
		{
			// With one column, the page keys are read from shared_data.joyTrg rather than the held
			// state joyCnt.
			row_total = max;
			key_state = (int)this.shared_data.joyTrg;
		}
		else
		{
			// Item count rounded up to a full row, e.g. max 7, retu 2 gives (7 + 1) / 2 * 2 = 8;
			// this is the index span that the last-page top is computed from.
			row_total = (max + (retu - 1)) / retu * retu;
			key_state = (int)app.joyCnt;
		}
		if ((app.joyCnt & 1L) != 0L)
		{
			// Mode 2 never scrolls on this key: a step above the window top is simply undone.
			if (app.item_csr_mode == 2)
			{
				csr[0] -= retu;
				if (csr[0] < csr[1])
				{
					csr[0] += retu;
				}
			}
			else
			{
				csr[0] -= retu;
				if (csr[0] < csr[1])
				{
					// Leaving the window scrolls it up by one row; only a top that falls below 0
					// means the cursor was on the first row and must wrap.
					csr[1] -= retu;
					if (csr[1] < 0)
					{
						// The window wraps to the last page, or stays at 0 when every item already
						// fits on one screen.
						if (max <= dsp_max * retu)
						{
							csr[1] = 0;
						}
						else
						{
							csr[1] = row_total - dsp_max * retu;
						}
						if (app.item_csr_mode == 0)
						{
							csr[0] = max - 1;
						}
						else
						{
							// Mode 1 keeps the column in the last row. Example: max 7, retu 2,
							// cursor 1 goes to -1, then +8 = 7, which is past the end, so it drops
							// one row to 5.
							csr[0] += row_total;
							if (csr[0] >= max)
							{
								csr[0] -= retu;
							}
						}
					}
				}
			}
		}
		else if ((app.joyCnt & 8L) != 0L)
		{
			csr[0] += retu;
			// True when the cursor has moved past the bottom row of the window.
			if (csr[0] >= csr[1] + dsp_max * retu)
			{
				if (app.item_csr_mode == 2)
				{
					csr[0] -= retu;
				}
				else if (max <= dsp_max * retu)
				{
					// When everything fits, stepping past the last item wraps to the first row;
					// mode 1 keeps the column through the modulo.
					if (csr[0] >= max)
					{
						if (app.item_csr_mode == 0)
						{
							csr[0] = 0;
						}
						else
						{
							csr[0] %= retu;
						}
					}
					else
					{
						// Here the cursor is below max, so the modulo leaves it unchanged.
						csr[0] %= max;
					}
				}
				else
				{
					// Scroll the window down one row; past the last page, or onto a missing cell
					// of a short last row, both values wrap to the top.
					csr[1] += retu;
					if (csr[1] > row_total - dsp_max * retu || csr[0] >= max)
					{
						csr[1] = 0;
						if (app.item_csr_mode == 0)
						{
							csr[0] = 0;
						}
						else
						{
							csr[0] %= retu;
						}
					}
				}
			}
			else if (app.item_csr_mode == 2)
			{
				// Inside the window, mode 2 undoes a step onto a missing cell of a short last row.
				if (csr[0] >= max)
				{
					csr[0] -= retu;
				}
			}
			else if (csr[0] >= max)
			{
				if (app.item_csr_mode == 0)
				{
					csr[0] = 0;
				}
				else
				{
					csr[0] %= retu;
				}
				// The wrap to the first row also resets the window to the top.
				csr[1] = 0;
			}
			else
			{
				csr[0] %= max;
			}
		}
		else if (((long)key_state & 128L) != 0L)
		{
			if (retu == 1)
			{
				// Single column: page back by dsp_max items, clamped at 0, and put the cursor on
				// the new top; on the first page nothing moves.
				if (max > dsp_max)
				{
					int old_top = csr[1];
					csr[1] -= dsp_max;
					if (csr[1] < 0)
					{
						csr[1] = 0;
					}
					if (old_top != csr[1])
					{
						csr[0] = csr[1];
					}
				}
			}
			else if (app.item_csr_mode == 0)
			{
				// Mode 0 treats the grid as one linear sequence, stepping back one item and
				// scrolling or wrapping like the row key.
				csr[0]--;
				if (csr[0] < csr[1])
				{
					csr[1] -= retu;
					if (csr[1] < 0)
					{
						if (row_total <= dsp_max * retu)
						{
							csr[1] = 0;
						}
						else
						{
							csr[1] = row_total - dsp_max * retu;
						}
						csr[0] = max - 1;
					}
				}
			}
			else if (app.item_csr_mode == 1)
			{
				// Mode 1 wraps within the current row. Example: retu 3, max 7, cursor 3 goes to 2
				// (previous row), back up to 5, which is below max, so it stays at 5.
				int old_row = csr[0] / retu;
				csr[0]--;
				if (csr[0] < 0 || csr[0] / retu != old_row)
				{
					csr[0] += retu;
					while (csr[0] >= max)
					{
						csr[0]--;
					}
				}
			}
			else
			{
				int old_row = csr[0] / retu;
				csr[0]--;
				if (csr[0] < 0 || csr[0] / retu != old_row)
				{
					// Mode 2 turns a sideways step off the row's left edge into a page turn,
					// landing on the rightmost column of the same row on the previous page.
					csr[0]++;
					if (max <= dsp_max * retu)
					{
						csr[0] += retu - 1;
						if (csr[0] >= max)
						{
							csr[0] = max - 1;
						}
					}
					else if (csr[1] - dsp_max * retu < 0)
					{
						// From the first page, the top moves to the start of the last page.
						// Example: page 6, max 14 gives top 12 and the cursor shifts by 12; when
						// max is an exact multiple the top is max - page instead.
						csr[1] = max / (dsp_max * retu) * (dsp_max * retu);
						if (csr[1] == max)
						{
							csr[1] = max - dsp_max * retu;
							csr[0] += (max - dsp_max * retu) / (dsp_max * retu) * (dsp_max * retu);
						}
						else
						{
							csr[0] += max / (dsp_max * retu) * (dsp_max * retu);
						}
						// Move to the last column of the row, clamped to the last item if the row
						// is short.
						csr[0] += retu - 1;
						if (csr[0] >= max)
						{
							csr[0] = max - 1;
						}
					}
					else
					{
						csr[1] -= dsp_max * retu;
						csr[0] -= dsp_max * retu;
						csr[0] += retu - 1;
					}
				}
			}
		}
		else if (((long)key_state & 64L) != 0L)
		{
			if (retu == 1)
			{
				// Single column: page forward by dsp_max, clamped so the window ends at max.
				// Example: max 10, dsp_max 4, top 4 goes to 8, and 8 + 4 > 10 pulls it back to 6.
				if (max > dsp_max)
				{
					int old_top = csr[1];
					csr[1] += dsp_max;
					if (csr[1] + dsp_max > max)
					{
						csr[1] -= csr[1] + dsp_max - max;
					}
					if (old_top != csr[1])
					{
						csr[0] = csr[1];
					}
				}
			}
			else if (app.item_csr_mode == 0)
			{
				csr[0]++;
				if (csr[0] >= csr[1] + dsp_max * retu)
				{
					// When all items fit, stepping past the window wraps within the list.
					if (max < dsp_max * retu)
					{
						csr[0] %= max;
					}
					else
					{
						// Otherwise the window scrolls one row, and past the last page both values
						// reset to 0.
						csr[1] += retu;
						if (csr[1] > row_total - dsp_max * retu)
						{
							csr[1] = 0;
							csr[0] = 0;
						}
					}
				}
				else if (csr[0] == max)
				{
					csr[0] = 0;
					csr[1] = 0;
				}
				else
				{
					csr[0] %= max;
				}
			}
			else if (app.item_csr_mode == 1)
			{
				int old_row = csr[0] / retu;
				csr[0]++;
				// Mode 1 wraps right to left within the row: crossing into the next row goes back
				// retu, and a missing cell of a short last row goes to the row start.
				if (csr[0] / retu != old_row)
				{
					csr[0] -= retu;
				}
				else if (csr[0] >= max)
				{
					csr[0] = old_row * retu;
				}
			}
			else
			{
				int old_row = csr[0] / retu;
				csr[0]++;
				if (csr[0] / retu != old_row)
				{
					// Mode 2 turns a step off the row's right edge into a page turn, landing on
					// the first column of the same row.
					csr[0]--;
					if (max <= dsp_max * retu)
					{
						csr[0] -= retu - 1;
						if (csr[0] >= max)
						{
							csr[0] = max - 1;
						}
					}
					else if (csr[1] + dsp_max * retu >= max)
					{
						// On the last page, the next page is the first one: the modulo keeps the
						// row's position within the screen.
						csr[1] = 0;
						csr[0] %= dsp_max * retu;
						csr[0] -= retu - 1;
					}
					else
					{
						csr[1] += dsp_max * retu;
						csr[0] += dsp_max * retu;
						csr[0] -= retu - 1;
						if (csr[0] >= max)
						{
							// If the new page has no item in that row, the cursor falls back to
							// the start of the last row.
							csr[0] = (max - 1) / retu * retu;
						}
					}
				}
				else if (csr[0] >= max)
				{
					if (max <= dsp_max * retu)
					{
						csr[0] = old_row * retu;
					}
					else
					{
						// A missing cell in a short last row sends the cursor to the row start;
						// when paging is in use, it goes to the same row position on the first
						// page.
						csr[1] = 0;
						csr[0] = old_row * retu;
						csr[0] %= dsp_max * retu;
					}
				}
			}
		}
		// Blocked or wrapped-in-place moves leave the index unchanged and stay silent.
		if (old_csr != csr[0])
		{
			this.snd_req_sub(app, 15, 1);
		}
	}

	/// <summary>
	/// Rebuilds app.have_item_list as the quest numbers whose flag scr_flg[400 + quest] is nonzero,
	/// in quest_narabi_tbl order, for the range chosen by mode (0 for the first range, any other
	/// value for the second). have_item_list_max gets the count, which is 0 when no flag is set.
	/// </summary>
	private void set_quest_list(gameSystem.GameLib app, int mode)
	{
		int start = 0;
		int end = 84;
		if (mode != 0)
		{
			start = 84;
			end = 105;
		}
		// Index of the last set flag; the fill loop needs to run no further than this.
		int last = 0;
		for (int i = start; i < end; i++)
		{
			if (app.scr_flg[256 + (int)this.quest_narabi_tbl[i] + 144] != 0)
			{
				last = i;
			}
		}
		app.have_item_list_max = 0;
		for (int i = start; i < last + 1; i++)
		{
			if (app.scr_flg[256 + (int)this.quest_narabi_tbl[i] + 144] != 0)
			{
				short[] list = app.have_item_list;
				short count = app.have_item_list_max;
				app.have_item_list_max = (short)(count + 1);
				list[(int)count] = this.quest_narabi_tbl[i];
			}
		}
	}

	/// <summary>
	/// Counts quests in the same range as set_quest_list. flg 0 counts only flags equal to 2; any
	/// other flg counts every nonzero flag.
	/// </summary>
	private short get_quest_num(gameSystem.GameLib app, int flg, int mode)
	{
		short count = 0;
		int i = 0;
		int end = 84;
		if (mode != 0)
		{
			i = 84;
			end = 105;
		}
		while (i < end)
		{
			if (flg == 0)
			{
				if (app.scr_flg[256 + (int)this.quest_narabi_tbl[i] + 144] == 2)
				{
					count += 1;
				}
			}
			else if (app.scr_flg[256 + (int)this.quest_narabi_tbl[i] + 144] != 0)
			{
				count += 1;
			}
			i++;
		}
		return count;
	}

	/// <summary>
	/// Searches the list built by set_quest_list for an entry whose quest flag is exactly 1. It
	/// starts next to now_csr and moves backward when vec is 0, forward otherwise. It returns the
	/// index found, or -1 when no entry has flag 1.
	/// </summary>
	private short get_quest_no_end_num(gameSystem.GameLib app, int flg, int now_csr, int vec)
	{
		short result = -1;
		if (vec == 0)
		{
			int idx = now_csr - 1;
			while (idx >= 0)
			{
				if (app.scr_flg[256 + (int)app.have_item_list[idx] + 144] == 1)
				{
					result = (short)idx;
					break;
				}
				idx--;
			}
			// Only reached when the first pass found nothing. The wrapped pass scans the whole
			// list, so it can return now_csr itself.
			if (idx < 0)
			{
				idx = (int)(app.have_item_list_max - 1);
				while (idx >= 0)
				{
					if (app.scr_flg[256 + (int)app.have_item_list[idx] + 144] == 1)
					{
						result = (short)idx;
						break;
					}
					idx--;
				}
			}
		}
		else
		{
			int idx = now_csr + 1;
			while (idx < (int)app.have_item_list_max)
			{
				if (app.scr_flg[256 + (int)app.have_item_list[idx] + 144] == 1)
				{
					result = (short)idx;
					break;
				}
				idx++;
			}
			if (idx >= (int)app.have_item_list_max)
			{
				idx = 0;
				while (idx < (int)app.have_item_list_max)
				{
					if (app.scr_flg[256 + (int)app.have_item_list[idx] + 144] == 1)
					{
						result = (short)idx;
						break;
					}
					idx++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Sums the counts of places 0 through pla - 1 on the map, giving the running offset of place
	/// pla's first entry. Example: with {4}, pla 0 gives 0 and pla 1 gives 4.
	/// </summary>
	private int get_map_item_num(gameSystem.GameLib app, int map, int pla)
	{
		int total = 0;
		for (int i = 0; i < pla; i++)
		{
			total += (int)this.map_item_max_tbl[map][i];
		}
		return total;
	}

	private int get_map_item_cnt(gameSystem.GameLib app, int map, int pla)
	{
		// Count for one place; pla must be a valid index of the map's row, or the array access
		// throws.
		int result = (int)this.map_item_max_tbl[map][pla];
		return result;
	}

	/// <summary>
	/// Applies percentage damage to party members and returns how many were hit. A negative idx
	/// hits every occupied slot of the six; otherwise only slots holding that character are hit, so
	/// a character listed twice is hit twice.
	/// </summary>
	private int party_dmg(gameSystem.GameLib app, int idx, int dmg)
	{
		int hit_count = 0;
		int member;
		for (int i = 0; i < 6; i++)
		{
			member = app.scr_hensu[269 + i];
			if (member >= 0 && (idx == member || idx < 0))
			{
				// Members with bit 32768 set in scr_hensu[864 + member] are skipped and not
				// counted; 864 is the same status word ply_stat_one_draw reads.
				if ((app.scr_hensu[488 + member + 376] & 32768) == 0)
				{
					// Maximum HP, built from the same three terms as hp_max in ply_stat_one_draw.
					// Example: max 250 at dmg 10 takes 25; max 5 at dmg 10 gives 0, which is
					// raised to 1.
					int dmg_val = app.scr_hensu[402 + member] + app.scr_hensu[546 + member] + app.scr_hensu[722 + member];
					dmg_val = dmg_val * dmg / 100;
					if (dmg_val == 0)
					{
						dmg_val = 1;
					}
					// Index 394 + member is the current HP that ply_stat_one_draw shows. The
					// damage can never bring it below 1.
					app.scr_hensu[138 + member + 256] -= (short)dmg_val;
					if (app.scr_hensu[138 + member + 256] <= 0)
					{
						app.scr_hensu[138 + member + 256] = 1;
					}
					hit_count++;
				}
			}
		}
		return hit_count;
	}

	/// <summary>
	/// Draws a gauge frame and a fill scaled horizontally to num / num_max percent. num_max must be
	/// nonzero, or the integer division throws.
	/// </summary>
	private void stat_gage_draw2(gameSystem.GameLib app, int num, int num_max, int x, int y, int col)
	{
		int[] array = new int[]
		{
			147,
			149,
			216
		};
		int i = num * 100 / num_max;
		// Any positive value stays visible: e.g. 1 of 200 gives 0 %, which is raised to 2.
		if (num > 0 && i <= 1)
		{
			i = 2;
		}
		else if (num_max == num)
		{
			i = 100;
		}
		this.draw_ptn_sub(app, array[col], x, y, 100, 100, 0);
		this.draw_ptn_sub(app, array[col] + 1, x + 2, y, i, 100, 0);
	}

	/// <summary>
	/// Draws frame pattern array[col, 0] and, when num_max is positive, fill pattern array[col, 1]
	/// scaled to the ratio.
	/// </summary>
	private void stat_gage_draw(gameSystem.GameLib app, int num, int num_max, int col, int x, int y, int wid, int hgt)
	{
		int[,] array = new int[,]
		{
			{
				151,
				152
			},
			{
				153,
				154
			},
			{
				147,
				148
			},
			{
				149,
				150
			},
			{
				153,
				154
			},
			{
				153,
				154
			},
			{
				153,
				154
			}
		};
		this.draw_ptn(app, array[col, 0], x, y);
		if (num_max > 0)
		{
			float ratio = (float)num / (float)num_max;
			// Adding 0.009 shows tiny ratios as at least 1 % and then truncates. Example: 1 / 300
			// gives 1; 99 / 100 gives 99.9, which becomes 99; full gives 100.9, which becomes 100.
			int percent = (int)(((double)ratio + 0.009) * 100.0);
			if (percent > 0)
			{
				this.draw_ptn_sub(app, array[col, 1], x + 2, y, percent, 100, 0);
			}
		}
	}

	/// <summary>
	/// Draws a white box with a black inner area, then a bar of bar_wid pixels and a marker at the
	/// bar's end.
	/// </summary>
	private void vol_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int wid)
	{
		this.__setColor(app, 16777215);
		this._fillRect(x + 1, y + 1, wid, 42);
		this.__setColor(app, 0);
		this._fillRect(x + 2 + 1, y + 2 + 1, wid - 4, 38);
		// The bar area is inset one pixel on each side of the outer box.
		wid -= 2;
		x++;
		y++;
		if (num_max > 0)
		{
			// The width is computed in 16.16 fixed point. Example: wid 200, num_max 10, num 3
			// gives 200 * 65536 / 10 = 1310720, then * 3 / 65536 = 60.
			int bar_wid = wid * 65536 / num_max;
			bar_wid = bar_wid * num / 65536;
			if (num > 0 && bar_wid == 0)
			{
				bar_wid = 2;
			}
			else if (num_max == num)
			{
				bar_wid = wid;
			}
			if (num != 0)
			{
				int ptn = 748;
				// The bar sprite takes its source rectangle from all_ptn entries 748 onward, with
				// the width replaced by bar_wid.
				this.SprReq(this.shared_data.all_img[(int)app.all_idx[187]], x, y, (int)app.all_ptn[ptn], (int)app.all_ptn[ptn + 1], bar_wid, (int)app.all_ptn[ptn + 3], 0, 0, 100, 100, 0, -1, 0);
			}
			// The marker is drawn even at num 0, where it sits at the bar's left edge.
			this.draw_ptn(app, 191, x + bar_wid - 32, y - 13);
		}
	}

	/// <summary>
	/// Draws the party panels in a row at y 502, 154 px apart: 4 slots in battle, 6 otherwise.
	/// </summary>
	private void party_stat_draw(gameSystem.GameLib app, int cur, int _lock, int mode, int mnu_sel, int ofs_x)
	{
		// In the state tested here (no character selection, those mnuFlg bits, menus 5 or 6), no
		// panels are drawn.
		if (app.show_chr_sel == 0 && (this.shared_data.mnuFlg & 532496u) != 0u && (app.selMnu == 5 || app.selMnu == 6))
		{
			return;
		}
		int count = 6;
		if (app.battle_flg)
		{
			count = 4;
		}
		for (int i = 0; i < count; i++)
		{
			int member = (int)app.scr_hensu[269 + i];
			int px = 20 + i * 154;
			int py = 502;
			if (mode == 0)
			{
				if (member >= 0)
				{
					int col = 0;
					int win_flg = 64;
					// The _lock slot is checked first, so it gets the highlight without flag 8192;
					// cur 99 highlights every other occupied slot.
					if (i == _lock)
					{
						col = 1;
					}
					else if (cur >= 0 && (i == cur || cur == 99))
					{
						col = 1;
						win_flg |= 8192;
					}
					if (col == 0)
					{
						this.fillRectGradationRGB(px, py, 150, 136, 4128990, 0, 100, 100, 0);
					}
					else
					{
						this.window_draw3(app, px, py, 150, 136, win_flg);
					}
					// col is passed as act_flg, so highlighted panels also switch the name
					// colours.
					this.ply_stat_one_draw(app, px, py, i, 5, col);
				}
				else
				{
					this.draw_ptn(app, 65, px, py);
				}
			}
			else if (mode == 1)
			{
				int col = 0;
				if (member >= 0)
				{
					this.fillRectGradationRGB(px, py, 150, 136, 4128990, 0, 100, 100, 0);
					this.ply_stat_one_draw(app, px, py, i, 5, col);
				}
				else
				{
					this.draw_ptn(app, 65, px, py);
				}
			}
			else
			{
				// Other modes draw a background for every slot; ply_stat_one_draw itself skips
				// slots with no member.
				int col = 0;
				this.fillRectGradationRGB(px, py, 150, 136, 4128990, 0, 100, 100, 0);
				this.ply_stat_one_draw(app, px, py, i, 5, col);
			}
		}
	}

	/// <summary>
	/// Draws the status column or row for the current screen. Mode 1 is the battle layout; other
	/// modes loop over 6 slots.
	/// </summary>
	private void ply_stat_one_draw_sub(gameSystem.GameLib app, int xx, int yy, int mode)
	{
		int cur_pos;
		int loop_max;
		if (mode == 1)
		{
			cur_pos = (int)this.shared_data.btl_act_que_tbl[0];
			if (this.shared_data.btl_scr_ofs_x != this.shared_data.btl_scr_ofs_x_sub)
			{
				// While btl_scr_ofs_x and btl_scr_ofs_x_sub differ, no slot is treated as the
				// current actor.
				cur_pos = -1;
			}
			loop_max = 4;
		}
		else
		{
			cur_pos = (int)app.selCurPos;
			loop_max = 6;
		}
		if (mode != 1)
		{
			for (int i = 0; i < loop_max; i++)
			{
				int act_flg = 0;
				int member = (int)app.scr_hensu[269 + i];
				int party_idx = member;
				if (member == 3 && this.party_col_chg_chk(app, 0))
				{
					party_idx = 6;
				}
				int px;
				int py;
				// Mode 7 lays slots out in a row 154 px apart with backgrounds; the default lays
				// them out in a column 144 px apart.
				if (mode == 7)
				{
					px = xx + i * 154;
					py = yy;
					if (member >= 0)
					{
						this.fillRectGradationRGB(px, py, 150, 136, 4128990, 0, 100, 100, 0);
					}
					else
					{
						this.draw_ptn(app, 65, px, py);
					}
				}
				else if (mode == 2)
				{
					px = (py = 0);
				}
				else
				{
					px = xx;
					py = yy + i * 144;
					if (member >= 0)
					{
						// The mode 8 check means only the default layout marks the cursor slot as
						// active.
						if (i == cur_pos && mode != 7 && mode != 8)
						{
							act_flg = 1;
						}
					}
				}
				if (member >= 0)
				{
					this.ply_stat_one_draw(app, px, py, i, mode, act_flg);
				}
			}
		}
		else
		{
			// The battle column is drawn in four full passes, each over all four slots, so that
			// later layers cover earlier ones: back window, portrait, front window with gauges,
			// then numbers and icons.
			for (int i = 0; i < loop_max; i++)
			{
				int px = xx;
				int py = yy + i * 144;
				if (app.scr_hensu[269 + i] >= 0)
				{
					if (i == cur_pos)
					{
						// The current actor's panel shifts 36 px left, and every pass repeats the
						// shift so the layers stay aligned.
						px -= 36;
						this.window_draw3(app, px, py, 96, 140, 12288);
					}
					else
					{
						this.window_draw3(app, px, py, 96, 140, 4096);
					}
				}
			}
			for (int i = 0; i < loop_max; i++)
			{
				int member = (int)app.scr_hensu[269 + i];
				int party_idx = member;
				// Character 3 uses portrait entry 6 when party_col_chg_chk(app, 0) is true.
				if (member == 3 && this.party_col_chg_chk(app, 0))
				{
					party_idx = 6;
				}
				int px = xx;
				int py = yy + i * 144;
				if (member >= 0)
				{
					if (i == cur_pos)
					{
						px -= 36;
					}
					this.draw_ptn_sub(app, (int)(menu_bup_start_tbl[party_idx] + 1), px + 2, py + 2, 75, 75, 0);
				}
			}
			for (int i = 0; i < loop_max; i++)
			{
				int act_flg = 0;
				int px = xx;
				int py = yy + i * 144;
				if (app.scr_hensu[269 + i] >= 0)
				{
					if (i == cur_pos)
					{
						act_flg = 1;
						px -= 36;
						this.window_draw3(app, px, py, 96, 140, 10240);
						if (app.btl_pha != 7 && app.btl_pha != 6)
						{
							// Pointer pattern 197 bobs by 0 or 2 px with sysTim bit 4. It is
							// hidden in battle phases 6 and 7.
							this.draw_ptn(app, 197, px - 41 + ((int)(app.sysTim & 4) >> 1), py + 57);
						}
					}
					else
					{
						this.window_draw3(app, px, py, 96, 140, 2048);
					}
					this.ply_stat_one_draw(app, px, py, i, 1, act_flg);
				}
			}
			for (int i = 0; i < loop_max; i++)
			{
				int act_flg = 0;
				int px = xx;
				int py = yy + i * 144;
				if (app.scr_hensu[269 + i] >= 0)
				{
					if (i == cur_pos)
					{
						act_flg = 1;
						px -= 36;
					}
					this.ply_stat_one_draw(app, px, py, i, 12, act_flg);
				}
			}
		}
		// The countdown only advances on frames where not_flip_cnt is 0.
		if (app.ply_stat_draw_flg > 0 && this.shared_data.not_flip_cnt == 0)
		{
			app.ply_stat_draw_flg -= 1;
		}
	}

	/// <summary>
	/// Draws one character's status. In mode 10, party_idx is a character number and the values
	/// come from the save preview; otherwise it is a party slot. Modes 2 and 6 draw nothing.
	/// </summary>
	private void ply_stat_one_draw(gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg)
	{
		int chr;
		if (mode == 10)
		{
			chr = party_idx;
		}
		else
		{
			chr = (int)app.scr_hensu[269 + party_idx];
		}
		int bup_idx = chr;
		if (chr >= 0)
		{
			int hp;
			int sp;
			int hp_max;
			int sp_max;
			int stat;
			int level;
			if (mode == 10)
			{
				int slot = (int)app.save_item_chr_idx;
				// The save preview stores each value at a fixed base plus the character slot: 24
				// for HP, 32 for SP, 48 and 56 for their maxima, and 16 for the zero-based level.
				hp = (int)app.sav_tmp_dat[app.menu_csr][24 + slot];
				sp = (int)app.sav_tmp_dat[app.menu_csr][32 + slot];
				hp_max = (int)app.sav_tmp_dat[app.menu_csr][48 + slot];
				sp_max = (int)app.sav_tmp_dat[app.menu_csr][56 + slot];
				stat = 0;
				level = (int)app.sav_tmp_dat[app.menu_csr][16 + slot] + 1;
			}
			else if (mode != 1 && mode != 12 && mode != 11 && !app.battle_flg)
			{
				hp = (int)app.scr_hensu[394 + chr];
				sp = (int)app.scr_hensu[410 + chr];
				hp_max = (int)(app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]);
				sp_max = (int)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
				stat = (int)app.scr_hensu[864 + chr];
				level = (int)app.scr_hensu[738 + chr] + 1;
			}
			else
			{
				hp = (int)app.btl_chr_hp_write[party_idx];
				sp = (int)app.btl_chr_sp_write[party_idx];
				hp_max = (int)app.btl_chr_hp_max[party_idx];
				sp_max = (int)app.btl_chr_sp_max[party_idx];
				stat = (int)app.btl_chr_stat[party_idx];
				level = (int)app.scr_hensu[738 + chr] + 1;
			}
			string text = this.get_chr_name(app, chr);
			if (chr == 3)
			{
				if (mode == 10)
				{
					// For character 3 the save preview decides the two forms separately: the low
					// byte of entry 5 picks portrait 6, and the high byte picks name 6 instead of
					// 3.
					if (((int)app.sav_tmp_dat[app.menu_csr][5] & 255) != 0)
					{
						bup_idx = 6;
					}
					if (((int)app.sav_tmp_dat[app.menu_csr][5] & 65280) != 0)
					{
						text = app.ply_name_tbl[6];
					}
					else
					{
						text = app.ply_name_tbl[3];
					}
				}
				else if (this.party_col_chg_chk(app, 0))
				{
					bup_idx = 6;
				}
			}
			if (mode != 6 && mode != 2)
			{
				// The full panel with portrait, level, name, gauges and numbers is used for modes
				// such as 5 and 10.
				if (mode != 1 && mode != 12 && mode != 7 && mode != 8)
				{
					this.draw_ptn(app, (int)menu_bup_start_tbl[bup_idx], x, y);
					this.draw_ptn_sub(app, 134, x + 4, y + 72, 50, 50, 0);
					this.draw_kazu_img(app, level, 1, x + 40, y + 68, 0, 1);
					this.setFont(0, 24);
					if (act_flg == 0)
					{
						this.__setColor(app, 16777215);
						this.setHutiColor(app, 0);
					}
					else
					{
						this.__setColor(app, 16773542);
						this.setHutiColor(app, 16738052);
					}
					this.drawString_sub(app, text, x + 74, y + 5, 5);
					this.stat_gage_draw(app, hp, hp_max, 0, x + 30, y + 104, 60, 6);
					this.stat_gage_draw(app, sp, sp_max, 1, x + 30, y + 104 + 22, 60, 6);
					int num_col = 0;
					// HP digits use colour 4 at 0 HP and colour 1 below a fifth of max. Example:
					// with max 250, 49 is coloured and 50 is not.
					if (hp <= 0)
					{
						num_col = 4;
					}
					else if (hp_max / 5 > hp)
					{
						num_col = 1;
					}
					this.draw_ptn_sub(app, 135, x + 4, y + 72 + 22, 50, 50, 0);
					this.draw_kazu_img(app, hp_max, 1, x + 130, y + 91, num_col, 1);
					this.draw_ptn_sub(app, 12 + num_col * 13, x + 130 - 44, y + 91, 40, 40, 0);
					this.draw_kazu_img(app, hp, 1, x + 130 - 55, y + 91, num_col, 1);
					// SP digits share only the zero-HP colour, not the low-HP one.
					if (num_col != 4)
					{
						num_col = 0;
					}
					this.draw_ptn_sub(app, 136, x + 4, y + 72 + 44, 50, 50, 0);
					this.draw_kazu_img(app, sp_max, 1, x + 130, y + 113, num_col, 1);
					this.draw_ptn_sub(app, 12 + num_col * 13, x + 130 - 44, y + 113, 40, 40, 0);
					this.draw_kazu_img(app, sp, 1, x + 130 - 55, y + 113, num_col, 1);
					this.sys_stat_ico_draw_sub(app, x + 129, y + 68, stat, 0, 50);
				}
				else if (mode != 7)
				{
					// Battle modes hide a slot whose btl_chr_flg has bit 524288. Bit 2097152 of
					// btl_chr_flg2 shows HP as 0.
					if ((app.btl_chr_flg[party_idx] & 524288) == 0 || mode == 2)
					{
						if ((app.btl_chr_flg2[party_idx] & 2097152) != 0 && mode != 2)
						{
							hp = 0;
						}
						if (mode != 12)
						{
							this.stat_gage_draw2(app, hp, hp_max, x + 11, y + 101, 0);
							this.stat_gage_draw2(app, sp, sp_max, x + 11, y + 101 + 24, 1);
							this.draw_ptn_sub(app, 135, x + 6, y + 86, 50, 50, 0);
							this.draw_ptn_sub(app, 136, x + 6, y + 86 + 24, 50, 50, 0);
						}
						if (mode != 1)
						{
							int num_col = 0;
							if (hp <= 0)
							{
								num_col = 4;
							}
							else if (hp_max / 5 > hp)
							{
								num_col = 1;
							}
							this.draw_kazu_img_sub(app, hp, 1, x + 76, y + 88, 40, 40, num_col, 1, 12);
							if (num_col != 4)
							{
								num_col = 0;
							}
							this.draw_kazu_img_sub(app, sp, 1, x + 76, y + 112, 40, 40, num_col, 1, 12);
						}
						if (mode != 1 && mode != 12)
						{
							int ico_cnt = 0;
							// Mode 8 blinks up to two icons, alternating patterns 0 and 1 with
							// sysTim bit 2 and stepping 8 px apart.
							if ((stat & 512) != 0)
							{
								this.draw_ptn(app, 0 + ((int)(app.sysTim & 2) >> 1), x, y + 28);
								ico_cnt++;
							}
							if ((stat & 1024) != 0)
							{
								this.draw_ptn(app, 0 + ((int)(app.sysTim & 2) >> 1), x + (ico_cnt << 3), y + 28);
								ico_cnt++;
							}
						}
						else
						{
							// Five status bits, each paired with an icon pattern. Mode 1 draws
							// them right to left, 26 px apart; mode 12 only counts them.
							int[] stat_bits = new int[]
							{
								512,
								2048,
								8192,
								256,
								16384
							};
							short[] stat_ptn = new short[]
							{
								158,
								155,
								159,
								157,
								156
							};
							int ico_cnt = 0;
							int i = 0;
							while (i < 5)
							{
								if ((stat & stat_bits[i]) != 0)
								{
									if (mode == 1)
									{
										this.draw_ptn_sub(app, (int)stat_ptn[i], x + 68 - ico_cnt * 26, y - 4, 65, 65, 0);
									}
									ico_cnt++;
								}
								i++;
							}
							if (mode == 12)
							{
								int buf_cnt = 0;
								int ico_y = 10;
								if (ico_cnt != 0)
								{
									// If mode 1 showed any status icons, mode 12 moves its stat
									// rows down from y 10 to 34.
									ico_y = 34;
								}
								// Each stat uses a pair of bits: the low one shows arrow 116, the
								// high one arrow 117 with the bob reversed. The digit is the
								// modifier divided by 25, e.g. 75 gives 3; the bob spans sysTim &
								// 6, from 0 to 6 px.
								if ((stat & 17) != 0)
								{
									int vec = 1;
									int arrow = 116;
									if ((stat & 16) != 0)
									{
										arrow = 117;
										vec = -1;
									}
									this.draw_ptn_sub(app, 114, x + 65 - 20, y + ico_y - 12, 55, 55, 0);
									this.draw_ptn_sub(app, 0 + this.abs(app, app.btl_chr_add_agl[party_idx] / 25), x + 65 - 4, y + ico_y - 12, 45, 45, 0);
									this.draw_ptn_sub(app, arrow, x + 65 + 9, y + ico_y - 11 - 3 * vec + (int)(app.sysTim & 6) * vec, 40, 40, 0);
									buf_cnt++;
								}
								if ((stat & 34) != 0)
								{
									int vec = 1;
									int arrow = 116;
									if ((stat & 32) != 0)
									{
										arrow = 117;
										vec = -1;
									}
									this.draw_ptn_sub(app, 112, x + 65 - buf_cnt * 45 - 20, y + ico_y - 12, 55, 55, 0);
									this.draw_ptn_sub(app, 0 + this.abs(app, app.btl_chr_add_str[party_idx] / 25), x + 65 - buf_cnt * 45 - 4, y + ico_y - 12, 45, 45, 0);
									this.draw_ptn_sub(app, arrow, x + 65 + 9 - buf_cnt * 45, y + ico_y - 11 - 3 * vec + (int)(app.sysTim & 6) * vec, 40, 40, 0);
									buf_cnt++;
								}
								if ((stat & 68) != 0)
								{
									int vec = 1;
									int arrow = 116;
									if ((stat & 64) != 0)
									{
										arrow = 117;
										vec = -1;
									}
									int ofs_y = 0;
									if (buf_cnt >= 2)
									{
										ofs_y = 20;
									}
									// The third and fourth rows use buf_cnt % 2 for the column and
									// drop 20 px once two have been drawn.
									this.draw_ptn_sub(app, 115, x + 65 - buf_cnt % 2 * 45 - 20, y + ofs_y + ico_y - 12, 55, 55, 0);
									this.draw_ptn_sub(app, 0 + this.abs(app, app.btl_chr_add_def[party_idx] / 25), x + 65 - buf_cnt % 2 * 45 - 4, y + ofs_y + ico_y - 12, 45, 45, 0);
									this.draw_ptn_sub(app, arrow, x + 65 + 9 - buf_cnt % 2 * 45, y + ico_y + ofs_y - 11 - 3 * vec + (int)(app.sysTim & 6) * vec, 40, 40, 0);
									buf_cnt++;
								}
								if ((stat & 136) != 0)
								{
									int vec = 1;
									int arrow = 116;
									if ((stat & 128) != 0)
									{
										arrow = 117;
										vec = -1;
									}
									int ofs_y = 0;
									if (buf_cnt >= 2)
									{
										ofs_y = 20;
									}
									this.draw_ptn_sub(app, 113, x + 65 - buf_cnt % 2 * 45 - 20, y + ofs_y + ico_y - 12, 55, 55, 0);
									this.draw_ptn_sub(app, 0 + this.abs(app, app.btl_chr_add_mnd[party_idx] / 25), x + 65 - buf_cnt % 2 * 45 - 4, y + ofs_y + ico_y - 12, 45, 45, 0);
									this.draw_ptn_sub(app, arrow, x + 65 + 9 - buf_cnt % 2 * 45, y + ico_y + ofs_y - 11 - 3 * vec + (int)(app.sysTim & 6) * vec, 40, 40, 0);
									buf_cnt++;
								}
								// One extra icon is drawn at most, and pattern 127 takes priority
								// over 128.
								if ((app.btl_chr_flg[party_idx] & 1077952512) != 0 || (app.btl_chr_flg2[party_idx] & 65536) != 0)
								{
									this.draw_ptn_sub(app, 127, x + 69, y + 8 + 56, 64, 64, 0);
								}
								else if ((app.btl_chr_flg2[party_idx] & 16384) != 0)
								{
									this.draw_ptn_sub(app, 128, x + 69, y + 8 + 56, 64, 64, 0);
								}
							}
						}
					}
				}
				else
				{
					this.__setColor(app, 16777215);
					this.setHutiColor(app, 0);
					this.drawString_sub(app, text, x + 75, y + 5, 5);
				}
			}
		}
	}

	/// <summary>
	/// Fills have_item_list with the numbers of the skills whose bit is set in the character's
	/// 15-entry block at 602 + chr * 15. Mode 0 covers skills 0 to 93, any other mode skills 94 to
	/// 265; skill n is read as bit n + 1.
	/// </summary>
	private void all_skill_list_set(gameSystem.GameLib app, int chr, int mode)
	{
		app.have_item_list_max = 0;
		int skill;
		short count;
		if (mode == 0)
		{
			for (skill = 0; skill < 94; skill++)
			{
				if (this.sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, skill + 1) != 0)
				{
					short[] list = app.have_item_list;
					count = app.have_item_list_max;
					app.have_item_list_max = (short)(count + 1);
					list[(int)count] = (short)skill;
				}
			}
		}
		else
		{
			skill = 94;
			while (skill < 266)
			{
				if (this.sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, skill + 1) != 0)
				{
					short[] list = app.have_item_list;
					count = app.have_item_list_max;
					app.have_item_list_max = (short)(count + 1);
					list[(int)count] = (short)skill;
				}
				skill++;
			}
		}
	}

	/// <summary>
	/// Builds the equipment choice list for slot type mode and character soubi_chr in
	/// have_item_list.
	/// </summary>
	private void soubi_list_set(gameSystem.GameLib app, int soubi_chr, int mode)
	{
		int type_mask = (int)this.item_type_tbl[(int)this.soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		// When the slot is occupied, the list starts with 9999, a value outside the item range
		// 0..301, so callers can tell that entry apart from an item.
		if (app.scr_hensu[(int)this.soubi_idx_tbl[mode] + soubi_chr] != -1)
		{
			short[] list = app.have_item_list;
			short count = app.have_item_list_max;
			app.have_item_list_max = (short)(count + 1);
			list[(int)count] = 9999;
		}
		for (int i = 0; i < 302; i++)
		{
			// An item is listed when its count in scr_flg[590 + i] is positive, its type bits
			// match the slot's mask, and the character's bit is set in item_dat_tbl[i][3];
			// soubi_chr -1 skips the character test.
			if (app.scr_flg[590 + i] > 0 && (item_dat_tbl[i][0] & type_mask) != 0 && (soubi_chr == -1 || (item_dat_tbl[i][3] & 1 << soubi_chr) != 0))
			{
				short[] list = app.have_item_list;
				short count = app.have_item_list_max;
				app.have_item_list_max = (short)(count + 1);
				list[(int)count] = (short)i;
			}
		}
	}
}
