/*
 * Draws and backs out of the load-slot screen, and runs the option menu and its key-position
 * screen. Each screen is a ctrl/draw/ret trio of delegates pushed with add_menu, or driven
 * directly when title_jump is set. All settings live in shared_data.sys_save. The row tables below
 * map each of the 11 option rows to a save index, a value count and label rows. The ctrl methods
 * read joyTrg, joy and joyCnt bits and change sys_save and the app selection fields, while the
 * draw methods also register touch rectangles through sys_key_req; changes are written out with
 * data_idx_save over the first 256 entries.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
	static string[][] e_opt_dat_str = {	// value texts by opt_dat_idx; rows 0-2 show a gauge instead
		null, null, null, new string[] { "执行" }, new string[] { "不显示", "显示", "放大显示" }, new string[] { "设置" },
		new string[] { "开", "关" }, new string[] { "双指", "按钮" }, new string[] { "关", "开" }, new string[] { "执行" }, new string[] { "普通", "简单" },
	};
	/// <summary>
	/// Row names for the non-japan build, indexed by option row like opt_idx_str. Rows 0-5 form the
	/// first page and rows 6-10 the second.
	/// </summary>
	string[] e_opt_idx_str = { "音乐", "音效", "语音", "音量重置", "方向键显示", "方向键位置", "滑动操作", "缩放操作", "震动", "全部重置", "难度" };
	short[] opt_dat_idx = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };	// row -> opt_dat_str row; 0-2 draw no text
	short[] opt_idx_cnt = { 0, 0, 0, 0, 3, 0, 2, 2, 2, 0, 2 };	// values a row steps through (0: a gauge or its own screen)
	/// <summary>
	/// Row names used when gameSystem.japan is set. In that case the value texts come from
	/// opt_dat_str, chosen by the same opt_dat_idx row.
	/// </summary>
	string[] opt_idx_str = { "BGM", "SE", "ボイス", "音量リセット", "方向キー表示", "方向キー位置", "フリック操作", "ズーム操作", "バイブレーション", "全設定リセット", "難易度" };
	short[] opt_pos_x = { 115, 115, 115, 115, 115, 115, 115, 115, 115, 115, 115 };	// name x; the value is centred at this + 480, the middle of its box
	short[] sys_sav_tbl = { 2, 26, 27, -1, 28, -1, 29, 30, 3, -1, 25 };	// row -> sys_save index, -1 none
	/// <summary>
	/// Version text drawn at the bottom left of the option screen, with "a" appended when
	/// shared_data.crack_flg is nonzero.
	/// </summary>
	string ver_str;
	/// <summary>
	/// Draws the load screen: a footer bar, then the selected slot's gold and time when that slot
	/// holds data, then the three slot panels, and in phase 22 a yes/no dialog for slot menu_sel +
	/// 1.
	/// </summary>
	private void menu_load_draw(gameSystem.GameLib app)
	{
		this.snd_on_off_chk(app);
		int num = 22;
		int y = 452;
		// The left strip covers the gap from the screen edge (-screen_ofx) to x 22. Its scale is
		// the gap divided by 3, plus 0.009, times 100, then cast to int. With screen_ofx 0: 22 / 3
		// + 0.009 = 7.342, giving 734.
		this.draw_ptn_sub(app, 229, -screen_ofx + num - 22, y, (int)(((float)(22 + screen_ofx) / 3f + 0.00899999961f) * 100.0), 100, 0);
		// The right strip starts at 938 (22 + 916) and is scaled the same way for the remaining
		// screen_width - 938 pixels.
		this.draw_ptn_sub(app, 230, num + 916, y, (int)(((float)(screen_width - 938) / 3f + 0.00899999961f) * 100.0), 100, 0);
		this.draw_ptn(app, 228, num, y);
		// A nonzero element 0 of the slot's sav_tmp_dat gates the gold and time text.
		if (app.sav_tmp_dat[(int)app.menu_csr][0] != 0)
		{
			this.setFont(0, 36);
			this.__setColor(app, 16777215);
			if (gameSystem.japan)
			{
				this._drawString("GOLD", num + 660 - 22, y + 462 - 452 - 5);
			}
			else
			{
				this._drawString("金币  ", num + 660 - 22, y + 462 - 452 - 5);
			}
			// Gold is rebuilt from two 16-bit halves, element 7 high and element 6 low, so 1 and 5
			// give 65541.
			this.draw_kazu_str(app, (app.sav_tmp_dat[(int)app.menu_csr][7] & 65535) << 16 | (int)(app.sav_tmp_dat[(int)app.menu_csr][6] & 65535), 1, num + 624 - 22, y + 462 - 452 - 5);
			// Elements 2-4 print with the first right-aligned in three places and the other two
			// zero-padded to two digits, so 5, 7, 3 becomes "  5:07:03".
			string str = string.Format("{0, 3}:{1, 2:d2}:{2, 2:d2}", app.sav_tmp_dat[(int)app.menu_csr][2], app.sav_tmp_dat[(int)app.menu_csr][3], app.sav_tmp_dat[(int)app.menu_csr][4]);
			this._drawString(str, num + 380 - 144 - 22, y + 462 - 452 - 5);
			this.setFont(0, 24);
		}
		// Slot panels are 120 pixels apart starting at y 110; menu_csr marks the highlighted one.
		for (int i = 0; i < 3; i++)
		{
			this.save_item_draw(app, i, 40, 110 + 120 * i, (int)app.menu_csr);
		}
		if (app.sys_menu_pha == 22)
		{
			this.window_draw3(app, 80, 160, 800, 240, 8);
			this.__setColor(app, 16777215);
			string str;
			if (gameSystem.japan)
			{
				str = string.Format("DATA.{0}をLOADしますか？", app.menu_sel + 1);
			}
			else
			{
				str = string.Format("读取第 {0} 存档吗?  ", app.menu_sel + 1);
			}
			this._drawStringWidthCenter(str, 480, 188 + (int)app.fonty);
			for (int j = 0; j < 2; j++)
			{
				int col_par = 100;
				// Only the selected button takes icade_col_par_get's percentage, and only when
				// sys_save[31] is nonzero; otherwise both buttons draw at 100.
				if (j == app.selAsk && this.shared_data.sys_save[31] != 0)
				{
					col_par = this.icade_col_par_get();
				}
				this.draw_menu_icon_button(app, 198 + j, 280 + j * 300, 260, 100, 16 + j, col_par, 0, 0, 0, 0);
			}
		}
	}

	/// <summary>
	/// From the slot list (phase 21) it restores the selection saved in the bk_ fields, re-inits
	/// the system menu selection and pops this menu. From the dialog (phase 22) it only drops back
	/// to phase 21. Other phases are left unchanged.
	/// </summary>
	private void menu_load_ret(gameSystem.GameLib app)
	{
		if (app.sys_menu_pha == 21)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			if (gameSystem.japan)
			{
				app.menu_title = "SYSTEM";
			}
			else
			{
				app.menu_title = "系统选项  ";
			}
			this.kill_menu();
			return;
		}
		if (app.sys_menu_pha == 22)
		{
			app.sys_menu_pha = 21;
		}
	}

	/// <summary>
	/// Prepares the option list with 11 rows, the first page, the cursor on row 0 and the gauge
	/// flags and repeat counter cleared. Normally it pushes the option trio. With title_jump set it
	/// pushes nothing and instead sets shared_data.gamPha to 19 and menu_act_time to -5.
	/// </summary>
	private void menu_option_init(gameSystem.GameLib app)
	{
		this.sel_ctrl_init(app, 0, 0, 11);
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		for (int i = 0; i < 3; i++)
		{
			app.opt_sound_chg_flg[i] = 0;
		}
		if (app.title_jump == 0)
		{
			this.add_menu(new gameSystem.Delegate(this.menu_option_ctrl), new gameSystem.Delegate(this.menu_option_draw), new gameSystem.Delegate(this.menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			this.shared_data.gamPha = 19;
			app.menu_act_time = -5;
		}
		if (gameSystem.japan)
		{
			app.menu_title = "游戏选项  ";
			return;
		}
		app.menu_title = " 游戏选项 ";
	}

	/// <summary>
	/// Input is read only when menu_act_time is 0, no close is pending, and either the list is
	/// active (selGrp nonzero) or it was opened from the title. Touch triggers first become a row
	/// choice or key_idx (1 confirm, 2 previous page, 3 next page). Then the cursor, gauges, page
	/// turns and row actions are handled, or the yes/no dialog while selSubMnu is set. The
	/// title_jump block at the end handles closing.
	/// </summary>
	private void menu_option_ctrl(gameSystem.GameLib app)
	{
		int key_idx = 0;
		// Set once a gauge takes the touch, so at most one gauge is dragged per frame.
		int bar_hit = 0;
		// One held-touch mask per volume gauge, indexed by rows 0-2. The first mask is also the
		// drag mask in menu_setting_ctrl.
		long[] array = new long[] { 2251799813685248L, 4503599627370496L, 9007199254740992L };
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			if (app.vib_time_cnt == 0)
			{
				// Touch input is taken only when none of these joyCnt bits is set.
				if ((app.joyCnt & 1225L) == 0L)
				{
					if (this.touch_mode == 0)
					{
						if (app.selSubMnu == 0)
						{
							// In touch_mode 0, a tap on a row moves the cursor to selOptSta plus
							// the key's index on the page, without acting. A separate trigger
							// confirms the current row.
							if ((this.shared_data.joyTrg & 520192L) != 0L)
							{
								app.selOpt = app.selOptSta + this.get_sc_key_idx(this.shared_data.joyTrg & 520192L);
								this.snd_req_sub(app, 15, 1);
							}
							else if ((this.shared_data.joyTrg & 4194304L) != 0L)
							{
								key_idx = 1;
							}
						}
						else if ((this.shared_data.joyTrg & 12288L) != 0L)
						{
							int key_idx2 = this.get_sc_key_idx(this.shared_data.joyTrg & 12288L);
							// In the dialog, the first tap on a button selects it and a second tap
							// on the already selected button confirms.
							if (key_idx2 != app.selAsk)
							{
								this.snd_req_sub(app, 15, 1);
								app.selAsk = key_idx2;
							}
							else
							{
								key_idx = 1;
							}
						}
					}
					else if (app.selSubMnu == 0)
					{
						// In the other touch mode, a held gauge bar selects its row. Otherwise a
						// tap on a row selects and confirms it in one step, and two further
						// triggers turn the page.
						int num = 0;
						while (num < 3)
						{
							if ((this.shared_data.joy & array[num]) != 0L)
							{
								app.selOpt = num;
								break;
							}
							num++;
						}
						if (num >= 3)
						{
							if ((this.shared_data.joyTrg & 520192L) != 0L)
							{
								app.selOpt = app.selOptSta + this.get_sc_key_idx(this.shared_data.joyTrg & 520192L);
								key_idx = 1;
							}
							else if ((this.shared_data.joyTrg & 17592186044416L) != 0L)
							{
								key_idx = 2;
							}
							else if ((this.shared_data.joyTrg & 35184372088832L) != 0L)
							{
								key_idx = 3;
							}
						}
					}
					else if ((this.shared_data.joyTrg & 12288L) != 0L)
					{
						// Here one tap both picks the dialog button and confirms it.
						app.selAsk = this.get_sc_key_idx(this.shared_data.joyTrg & 12288L);
						key_idx = 1;
					}
				}
				if (app.selSubMnu == 0)
				{
					// Moves the cursor. The last argument is the row count of the current page,
					// matching menu_option_draw: 6 on the first page, 5 on the second, or 4 on the
					// second when title_jump is 1. The repeat counter restarts after a move.
					if ((app.joyCnt & 9L) != 0L)
					{
						if (app.title_jump == 1)
						{
							if (app.selOptSta == 0)
							{
								this.opt_csr_ctrl(app, 6, 6);
							}
							else
							{
								this.opt_csr_ctrl(app, 6, 4);
							}
						}
						else if (app.selOptSta == 0)
						{
							this.opt_csr_ctrl(app, 6, 6);
						}
						else
						{
							this.opt_csr_ctrl(app, 6, 5);
						}
						app.genCnt = 0;
					}
					else if (app.selOpt < 3 && (app.joyCnt & 192L) != 0L)
					{
						int num2 = app.selOpt;
						app.genCnt++;
						if (app.genCnt >= 20)
						{
							app.genCnt = 20;
						}
						if ((app.joyCnt & 128L) != 0L)
						{
							// Stepping down from 0 wraps to 100 and stepping up from 100 wraps to
							// 0; any other step is clamped to 0..100. From 95 with genCnt 7 the
							// result is 100, and the next step up wraps to 0.
							if (this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] == 0)
							{
								this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] = 100;
							}
							else
							{
								this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] -= (sbyte)app.genCnt;
								if (this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] < 0)
								{
									this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] = 0;
								}
							}
						}
						else if (this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] == 100)
						{
							this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] = 0;
						}
						else
						{
							// The value is below 100 here, so it reaches at most 99 + 20 = 119
							// before the clamp, which still fits the sbyte store.
							this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] += (sbyte)app.genCnt;
							if (this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] > 100)
							{
								this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]] = 100;
							}
						}
						// The new level is applied at once.
						this.snd_vol_chg_idx(num2, (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]]);
					}
					else if ((this.shared_data.joyTrg & 128L) != 0L || key_idx == 2)
					{
						this.snd_req_sub(app, 15, 1);
						app.selOptSta -= 6;
						if (app.selOptSta < 0)
						{
							app.selOptSta = 6;
						}
						app.selOpt = app.selOptSta;
						app.genCnt = 0;
					}
					else if ((this.shared_data.joyTrg & 64L) != 0L || key_idx == 3)
					{
						this.snd_req_sub(app, 15, 1);
						app.selOptSta += 6;
						if (app.selOptSta >= 11)
						{
							app.selOptSta = 0;
						}
						app.selOpt = app.selOptSta;
						app.genCnt = 0;
					}
					else
					{
						// Releasing left/right on a gauge row restarts the step speed-up.
						if (app.selOpt < 3 && (this.shared_data.joy & 192L) == 0L)
						{
							app.genCnt = 0;
						}
						int num3 = 0;
						while (num3 < 3)
						{
							if (bar_hit == 0)
							{
								if ((this.shared_data.joy & array[num3]) != 0L)
								{
									// The bar position is read over the 500-pixel gauge at x 343,
									// the span vol_gage_draw uses.
									int analog_item_bar_cur_pos = this.get_analog_item_bar_cur_pos(app, 343, 500, 1, num3 + 1);
									// Scales 0..500 to 0..100 through 65535 with integer division.
									// For 250: 250 * 65535 / 500 = 32767, then 32767 * 100 / 65535
									// = 49.
									int num4 = analog_item_bar_cur_pos * 65535 / 500 * 100 / 65535;
									int num5 = (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[num3]];
									this.shared_data.sys_save[(int)this.sys_sav_tbl[num3]] = (sbyte)num4;
									// Only a real change reapplies the volume and flags the gauge
									// for a preview on release.
									if (num5 != (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[num3]])
									{
										this.snd_vol_chg_idx(num3, num4);
										app.opt_sound_chg_flg[num3] = 1;
									}
									bar_hit = 1;
								}
								else if (app.opt_sound_chg_flg[num3] != 0)
								{
									if (num3 == 1)
									{
										this.snd_req_sub(app, 15, 1);
									}
									else if (num3 == 2)
									{
										this.voice_req_trans("voi", 1);
									}
									app.opt_sound_chg_flg[num3] = 0;
								}
							}
							num3++;
						}
						// Rows 3-10 act on confirm; gauge rows never do.
						if (app.selOpt >= 3 && ((this.shared_data.joyTrg & 1024L) != 0L || key_idx != 0))
						{
							// While btl_jump is set, row 10 plays no sound and does not change.
							if (app.selOpt != 10 || app.btl_jump == 0)
							{
								this.snd_req_sub(app, 16, 1);
							}
							// Row 5 opens the key position screen. Rows 3 and 9 open the yes/no
							// dialog with the first button selected. These three rows map to -1 in
							// sys_sav_tbl and never reach the value cycle below.
							if (app.selOpt == 5)
							{
								this.menu_setting_init(app);
							}
							else if (app.selOpt == 3 || app.selOpt == 9)
							{
								app.selSubMnu = 1;
								app.selAsk = 0;
							}
							else if (app.selOpt != 10 || app.btl_jump == 0)
							{
								if (app.selOpt == 99 && this.shared_data.sys_save[20] != 0)
								{
									this.shared_data.sys_save[20] = 0;
									this.shared_data.sys_save[(int)this.sys_sav_tbl[app.selOpt]] = 0;
									this.shared_data.sys_save[1] = 1;
									this.shared_data._soundFlg = 1;
								}
								// Other rows cycle their saved value through 0..opt_idx_cnt-1 and
								// then wrap to 0; for row 4 (count 3), 2 becomes 0.
								int num6 = (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[app.selOpt]];
								if (num6 < (int)this.opt_idx_cnt[app.selOpt] - 1)
								{
									num6++;
									// Row 8 stores its value before calling vib_time_set, passing
									// 3 when the value moves up and 99 when it wraps to 0.
									if (app.selOpt == 8)
									{
										this.shared_data.sys_save[(int)this.sys_sav_tbl[app.selOpt]] = (sbyte)num6;
										this.vib_time_set(app, 3);
									}
								}
								else
								{
									num6 = 0;
									if (app.selOpt == 8)
									{
										this.shared_data.sys_save[(int)this.sys_sav_tbl[app.selOpt]] = (sbyte)num6;
										this.vib_time_set(app, 99);
									}
								}
								// At value 2, row 4 uses the key image at 120%. The offset is
								// pulled in so the right edge (14 + ofsX + width) stays within 470
								// and the bottom (370 + ofsY + height) within 640, then saved.
								// With width 120 and ofsX 400, x is set to 456 - 120 = 336, and 14
								// + 336 + 120 = 470.
								if (app.selOpt == 4)
								{
									this.ply_next_pos_init(app);
									if (num6 == 2)
									{
										int num7 = this.get_sys_image_size(2, 0) * 120 / 100;
										int num8 = this.get_sys_image_size(2, 1) * 120 / 100;
										if (14 + (int)this.shared_data.key_disp_ofs[0].ofsX + num7 > 470)
										{
											this.key_pos_chg(456 - num7, 9999);
										}
										if (370 + (int)this.shared_data.key_disp_ofs[0].ofsY + num8 > 640)
										{
											this.key_pos_chg(9999, 270 - num8);
										}
										this.key_pos_save(app, (int)this.shared_data.key_disp_ofs[0].ofsX, (int)this.shared_data.key_disp_ofs[0].ofsY);
									}
								}
								this.shared_data.sys_save[(int)this.sys_sav_tbl[app.selOpt]] = (sbyte)num6;
								// All 256 sys_save entries are written after every value change.
								this.data_idx_save(app, this.shared_data.sys_save, 0, 0, 256);
							}
						}
					}
				}
				else if ((this.shared_data.joyTrg & 1024L) != 0L || key_idx != 0)
				{
					this.snd_req_sub(app, 16, 1);
					app.selSubMnu = 0;
					if (app.selAsk == 0)
					{
						// Both dialogs reset the three volumes to 50, 50 and 75 and apply them.
						// The full reset (row 9) also clears the other listed entries and entries
						// 200-243, and moves the key to offset 0, 0.
						this.shared_data.sys_save[2] = 50;
						this.shared_data.sys_save[26] = 50;
						this.shared_data.sys_save[27] = 75;
						for (int i = 0; i < 3; i++)
						{
							this.snd_vol_chg_idx(i, (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[i]]);
						}
						if (app.selOpt == 9)
						{
							this.shared_data.sys_save[3] = 1;
							this.shared_data.sys_save[18] = 0;
							this.shared_data.sys_save[28] = 0;
							this.shared_data.sys_save[29] = 0;
							this.shared_data.sys_save[30] = 0;
							this.shared_data.sys_save[31] = 0;
							for (int j = 200; j < 244; j++)
							{
								this.shared_data.sys_save[j] = 0;
							}
							this.key_pos_chg(0, 0);
						}
						this.data_idx_save(app, this.shared_data.sys_save, 0, 0, 256);
					}
				}
				else if ((app.joyCnt & 192L) != 0L)
				{
					this.snd_req_sub(app, 15, 1);
					// Adding one and masking with 1 toggles between the two buttons.
					app.selAsk = (app.selAsk + 1 & 1);
				}
			}
			else
			{
				// While vib_time_cnt is nonzero, no input is taken; sysTim counts down and curTim
				// cycles through 0-2.
				app.sysTim--;
				app.curTim = app.sysTim % 3;
			}
		}
		// Close request from the title: it sets menu_act_time to 5 and title_menu_end_flg. On a
		// later frame with menu_act_time at 0, the end branch restores gamPha and BGM from the bk_
		// fields, applies vibration, text speed and difficulty, and saves.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				this.shared_data.gamPha = app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				// title_jump is nonzero inside this block, so sftKeyChg2 always ends at 7.
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				this.vib_time_set(app, 99);
				this.txt_spd_chg(app);
				// scr_flg[140] takes the difficulty value, row 10's save index 25.
				app.scr_flg[140] = this.shared_data.sys_save[25];
				app.title_jump = 0;
				this.data_idx_save(app, this.shared_data.sys_save, 0, 0, 256);
				app.title_menu_end_flg = 0;
			}
			else if ((app.selSubMnu == 0 && (this.shared_data.joyTrg & 256L) != 0L) || (this.shared_data.sys_save[29] == 0 && this.flick_chk(50, -screen_ofx, 0, screen_width, 180, -screen_ofx, 0, screen_width, 100) == 3))
			{
				this.snd_req_sub(app, 15, 1);
				app.menu_act_time = 5;
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
			else if (app.selSubMnu != 0 && (this.shared_data.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 15, 1);
				app.selSubMnu = 0;
			}
			else if ((this.shared_data.joyTrg & 512L) != 0L)
			{
				// The pad button saved in sys_save[105] opens the gamepad settings, which return to phase 17.
				this.snd_req_sub(app, 16, 1);
				this.shared_data.gamPha = 58;
			}
			this.icase_joy_act_req(105, 0);
		}
	}

	/// <summary>
	/// Each frame it draws the rows of the current page and registers their touch keys. Each row
	/// gets a name, a value or gauge, and a highlight when it is the cursor row. Then come the page
	/// arrows, the version text and, when open, the reset dialog.
	/// </summary>
	private void menu_option_draw(gameSystem.GameLib app)
	{
		this.snd_on_off_chk(app);
		this.__setColor(app, 6950912);
		this.setHutiColor(app, 0);
		this.bgm_req(app, app.bk_bgm);
		int num = 6;
		if (app.selOptSta > 0)
		{
			num = 5;
		}
		if (app.title_jump == 1 && app.selOptSta > 0)
		{
			num = 4;
		}
		for (int i = 0; i < num; i++)
		{
			// num2 is the option row and i its slot on the page. num3 is reused: first as the
			// highlight percentage, later as the drawString_sub style.
			int num2 = app.selOptSta + i;
			int num3 = 3;
			if (app.selOpt == num2 && (app.selGrp != 0 || app.title_jump != 0))
			{
				num3 = 0;
			}
			int key_w = 32;
			// In touch_mode 0, unselected rows get a full-width key 12 + i. The selected row
			// instead gets gauge key 51-53 or value-box key 22, plus a tinted band.
			if (this.touch_mode == 0)
			{
				if (app.selOpt != num2)
				{
					if (num2 < 2)
					{
						// Rows sit 75 pixels apart from y 133. 358 + (i - 3) * 75 is the same
						// spacing counted from slot 3, so both formulas agree for slot 2.
						this.sys_key_req(12 + i, -screen_ofx, (133 + i * 75), screen_width, 64, 1, 2);
					}
					else
					{
						this.sys_key_req(12 + i, -screen_ofx, (358 + (i - 3) * 75), screen_width, 64, 1, 2);
					}
				}
				else
				{
					if (num2 == 0)
					{
						this.sys_key_req(51, 333, 144, 602, 42, 1, 2);
					}
					else if (num2 == 1)
					{
						this.sys_key_req(52, 333, 219, 602, 42, 1, 2);
					}
					else if (num2 == 2)
					{
						this.sys_key_req(53, 333, 294, 602, 42, 1, 2);
					}
					else
					{
						key_w = 8256;
						this.sys_key_req(22, 383, (358 + (i - 3) * 75), 504, 64, 1, 2);
					}
					num3 = 100;
					if (this.shared_data.sys_save[31] != 0)
					{
						num3 = this.icade_col_par_get();
					}
					if (num2 <= 2)
					{
						// The band colour puts 255, 128 and 128, each scaled by num3 percent, into
						// the low three bytes, ORed with the fixed top byte. At 100 the low bytes
						// are 0x8080FF; at 50 they are 127, 64 and 64.
						this.fillRectRGB(0, 133 + i * 75, 960, 64, (int)((byte)(255 * num3 / 100)) | (int)((byte)(128 * num3 / 100)) << 8 | (int)((byte)(128 * num3 / 100)) << 16 | 2130706432, 0, 1);
					}
					else
					{
						this.fillRectRGB(0, 358 + (i - 3) * 75, 960, 64, (int)((byte)(255 * num3 / 100)) | (int)((byte)(128 * num3 / 100)) << 8 | (int)((byte)(128 * num3 / 100)) << 16 | 2130706432, 0, 1);
					}
				}
			}
			else
			{
				// In the other touch mode, every row registers its key each frame. The band shows
				// only when sys_save[31] is nonzero, and takes icade_col_par_get's percentage only
				// while no dialog is open.
				if (num2 == 0)
				{
					this.sys_key_req(51, 293, 144, 602, 42, 1, 2);
				}
				else if (num2 == 1)
				{
					this.sys_key_req(52, 293, 219, 602, 42, 1, 2);
				}
				else if (num2 == 2)
				{
					this.sys_key_req(53, 293, 294, 602, 42, 1, 2);
				}
				else if (num2 <= 5)
				{
					this.sys_key_req(12 + i, 343, (358 + (i - 3) * 75), 504, 64, 1, 2);
				}
				else
				{
					this.sys_key_req(12 + i, 343, (133 + i * 75), 504, 64, 1, 2);
				}
				if (app.selOpt == num2 && this.shared_data.sys_save[31] != 0)
				{
					key_w = 8256;
					num3 = 100;
					if (app.selSubMnu == 0)
					{
						num3 = this.icade_col_par_get();
					}
					else
					{
						key_w = 64;
					}
					if (num2 <= 2)
					{
						this.fillRectRGB(0, 133 + i * 75, 960, 64, (int)((byte)(255 * num3 / 100)) | (int)((byte)(128 * num3 / 100)) << 8 | (int)((byte)(128 * num3 / 100)) << 16 | 2130706432, 0, 1);
					}
					else if (num2 <= 5)
					{
						this.fillRectRGB(0, 358 + (i - 3) * 75, 960, 64, (int)((byte)(255 * num3 / 100)) | (int)((byte)(128 * num3 / 100)) << 8 | (int)((byte)(128 * num3 / 100)) << 16 | 2130706432, 0, 1);
					}
					else
					{
						this.fillRectRGB(0, 133 + i * 75, 960, 64, (int)((byte)(255 * num3 / 100)) | (int)((byte)(128 * num3 / 100)) << 8 | (int)((byte)(128 * num3 / 100)) << 16 | 2130706432, 0, 1);
					}
				}
			}
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			num3 = 4;
			// While btl_jump is set, row 10 is drawn grey, both name and value.
			if (num2 == 10 && app.btl_jump != 0)
			{
				this.__setColor(app, 9737364);
			}
			// Page-two rows use the first-page spacing from y 133. Rows 3-10 get a value box at x
			// 343, width 504.
			if (num2 <= 2)
			{
				if (gameSystem.japan)
				{
					this.drawString_sub(app, this.opt_idx_str[num2], (int)this.opt_pos_x[num2], 150 + 75 * i, num3);
				}
				else
				{
					this.drawString_sub(app, this.e_opt_idx_str[num2], (int)this.opt_pos_x[num2], 150 + 75 * i, num3);
				}
			}
			else if (num2 <= 5)
			{
				this.window_draw3(app, 343, 358 + (i - 3) * 75, 504, 64, key_w);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, this.opt_idx_str[num2], (int)this.opt_pos_x[num2], 375 + 75 * (i - 3), num3);
				}
				else
				{
					this.drawString_sub(app, this.e_opt_idx_str[num2], (int)this.opt_pos_x[num2], 375 + 75 * (i - 3), num3);
				}
			}
			else
			{
				this.window_draw3(app, 343, 133 + i * 75, 504, 64, key_w);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, this.opt_idx_str[num2], (int)this.opt_pos_x[num2], 150 + 75 * i, num3);
				}
				else
				{
					this.drawString_sub(app, this.e_opt_idx_str[num2], (int)this.opt_pos_x[num2], 150 + 75 * i, num3);
				}
			}
			// Values use style 1, plus 4 with a coloured outline on the cursor row when
			// sys_save[31] is nonzero.
			num3 = 1;
			if (app.selOpt == num2 && (app.selGrp != 0 || app.title_jump != 0))
			{
				if (this.shared_data.sys_save[31] != 0)
				{
					num3 |= 4;
					this.__setColor(app, 16777215);
					this.setHutiColor(app, 16711680);
				}
			}
			else
			{
				this.__setColor(app, 16777215);
			}
			if (num2 == 10 && app.btl_jump != 0)
			{
				this.__setColor(app, 9737364);
			}
			// Value text is picked by opt_dat_idx and the saved value. Rows mapped to -1 use entry
			// 0, and a saved value must stay within its string row. Gauge rows (opt_dat_idx 0-2)
			// draw no text.
			int num4 = (int)this.opt_dat_idx[num2];
			if (num2 > 5)
			{
				int x = (int)this.opt_pos_x[num4] + 339 + 251 - 70 - 40;
				int y = 152 + 75 * i;
				int num5 = 0;
				if (this.sys_sav_tbl[num2] >= 0)
				{
					num5 = (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]];
				}
				if (gameSystem.japan)
				{
					this.drawString_sub(app, gameSystem.opt_dat_str[num4][num5], x, y, num3);
				}
				else
				{
					this.drawString_sub(app, gameSystem.e_opt_dat_str[num4][num5], x, y, num3);
				}
			}
			else if (num4 > 2)
			{
				int x = (int)this.opt_pos_x[num4] + 339 + 251 - 70 - 40;
				int y = 377 + 75 * (i - 3);
				int num5 = 0;
				if (this.sys_sav_tbl[num2] >= 0)
				{
					num5 = (int)this.shared_data.sys_save[(int)this.sys_sav_tbl[num2]];
				}
				if (gameSystem.japan)
				{
					this.drawString_sub(app, gameSystem.opt_dat_str[num4][num5], x, y, num3);
				}
				else
				{
					this.drawString_sub(app, gameSystem.e_opt_dat_str[num4][num5], x, y, num3);
				}
			}
		}
		// Gauges appear only on the first page, drawn out of 100 from the same three sys_save
		// entries the ctrl edits.
		if (app.selOptSta == 0)
		{
			this.vol_gage_draw(app, (int)this.shared_data.sys_save[2], 100, 343, 144, 502);
			this.vol_gage_draw(app, (int)this.shared_data.sys_save[26], 100, 343, 219, 502);
			this.vol_gage_draw(app, (int)this.shared_data.sys_save[27], 100, 343, 294, 502);
		}
		this.__setColor(app, 16777215);
		this.setHutiColor(app, 0);
		string text = string.Empty;
		if (this.shared_data.crack_flg != 0)
		{
			text += "a";
		}
		this.drawString_sub(app, this.ver_str + text, 10 - this.disp_size_ofs, 600, 4);
		// Page arrows sit at both screen edges, shifted by disp_size_ofs. Their touch keys 44 and
		// 45 are the size of pattern 189.
		int ptn_width = this.get_ptn_width(app, 189);
		int ptn_height = this.get_ptn_height(app, 189);
		this.draw_ptn(app, 189, (0 - this.disp_size_ofs), 263);
		this.sys_key_req(44, (0 - this.disp_size_ofs), 263, ptn_width, ptn_height, 1, 2);
		this.draw_ptn(app, 190, (874 + this.disp_size_ofs), 263);
		this.sys_key_req(45, (874 + this.disp_size_ofs), 263, ptn_width, ptn_height, 1, 2);
		// The dialog text depends on selOpt: 3 asks to reset the volumes, any other row asks to
		// reset everything.
		if (app.selSubMnu != 0)
		{
			this.window_draw3(app, 80, 160, 800, 240, 8);
			this.setFont(0, 24);
			this.__setColor(app, 16777215);
			if (app.selOpt == 3)
			{
				if (gameSystem.japan)
				{
					this.drawStringCenter("音量を初期値に戻しますか？", 480, 188);
				}
				else
				{
					this.drawStringCenter("要重置声音设置吗？                        ", 480, 188);
				}
			}
			else if (gameSystem.japan)
			{
				this.drawStringCenter("全設定を初期値に戻しますか？", 480, 188);
			}
			else
			{
				this.drawStringCenter("要将所有设置返回默认值吗？                  ", 480, 188);
			}
			for (int j = 0; j < 2; j++)
			{
				int col_par2 = 100;
				if (j == app.selAsk && this.shared_data.sys_save[31] != 0)
				{
					col_par2 = this.icade_col_par_get();
				}
				this.draw_menu_icon_button(app, 198 + j, 280 + j * 300, 260, 100, 12 + j, col_par2, 0, 0, 0, 0);
			}
		}
	}

	/// <summary>
	/// With no dialog open, it saves all settings, applies vibration, text speed and difficulty,
	/// sets chrMakChk, returns the selection to the system menu and pops this menu. With a dialog
	/// open, it only closes the dialog.
	/// </summary>
	private void menu_option_ret(gameSystem.GameLib app)
	{
		if (app.selSubMnu == 0)
		{
			this.data_idx_save(app, this.shared_data.sys_save, 0, 0, 256);
			this.vib_time_set(app, 99);
			this.txt_spd_chg(app);
			app.scr_flg[140] = this.shared_data.sys_save[25];
			app.chrMakChk = true;
			this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
			app.sub_cock_draw_cancel_flg = 0;
			if (gameSystem.japan)
			{
				app.menu_title = "SYSTEM";
			}
			else
			{
				app.menu_title = "系统选项  ";
			}
			app.selGrp = 0;
			app.selOpt = 0;
			app.genCnt = 0;
			this.kill_menu();
			return;
		}
		app.selSubMnu = 0;
	}

	/// <summary>
	/// Opens the key position screen, copying key_disp_ofs[0] into selEqu and genCnt as working x
	/// and y offsets, with selAsk on the first button. From the title it only sets sub_menu_flg;
	/// otherwise it pushes the setting trio.
	/// </summary>
	private void menu_setting_init(gameSystem.GameLib app)
	{
		app.selAsk = 0;
		app.genFlg = 0;
		app.selEqu = (int)this.shared_data.key_disp_ofs[0].ofsX;
		app.genCnt = (int)this.shared_data.key_disp_ofs[0].ofsY;
		if (app.title_jump != 0)
		{
			app.sub_menu_flg = 1;
			return;
		}
		this.add_menu(new gameSystem.Delegate(this.menu_setting_ctrl), new gameSystem.Delegate(this.menu_setting_draw), new gameSystem.Delegate(this.menu_setting_ret));
	}

	/// <summary>
	/// Dragging moves the working offset, confirming on the first button applies it, and the second
	/// button resets it. num is a confirm flag. 14 and 370 are the base x and y the offsets are
	/// added to, the same bases row 4 uses.
	/// </summary>
	private void menu_setting_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = 14;
		int num3 = 370;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			// In touch_mode 0, the first tap selects a button and a second confirms. In the other
			// mode, a tap confirms at once.
			if ((app.joyCnt & 1225L) == 0L && (this.shared_data.joyTrg & 12288L) != 0L)
			{
				int key_idx = this.get_sc_key_idx(this.shared_data.joyTrg & 12288L);
				if (key_idx != app.selAsk)
				{
					app.selAsk = key_idx;
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 15, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			if ((this.shared_data.joy & 2251799813685248L) != 0L)
			{
				int ptn_width = this.get_sys_image_size(2, 0);
				int ptn_height = this.get_sys_image_size(2, 1);
				if ((int)this.shared_data.sys_save[28] == 2)
				{
					ptn_width = ptn_width * 120 / 100;
					ptn_height = ptn_height * 120 / 100;
				}
				// The offset centres the key image on the touch. With width 100, touch x 300 and
				// both screen offsets 0, selEqu = 300 - 50 - 14 = 236. It is then clamped to x
				// 0..470 and y 128..640, using the 120% size when sys_save[28] is 2.
				app.selEqu = (int)this.shared_data.analog_gage_x_w[1] - ptn_width / 2 - num2 - screen_ofx + this.disp_size_ofs;
				app.genCnt = (int)this.shared_data.analog_gage_y_w[1] - ptn_height / 2 - num3;
				if (num2 + app.selEqu < 0)
				{
					app.selEqu = 0 - num2;
				}
				else if (num2 + app.selEqu + ptn_width > 470)
				{
					app.selEqu = 470 - num2 - ptn_width;
				}
				if (num3 + app.genCnt < 128)
				{
					app.genCnt = 128 - num3;
				}
				else if (num3 + app.genCnt + ptn_height > 640)
				{
					app.genCnt = 640 - num3 - ptn_height;
				}
			}
			else if ((this.shared_data.joyTrg & 1024L) != 0L || num == 1)
			{
				this.snd_req_sub(app, 16, 1);
				// On confirm from the title, the offset is applied and saved here. Otherwise
				// genFlg is set and menu_setting_ret is called.
				if (app.selAsk == 0)
				{
					app.genFlg = 1;
					if (app.title_jump != 0)
					{
						app.genFlg = 0;
						app.sub_menu_flg = 0;
						this.key_pos_chg(app.selEqu, app.genCnt);
						this.key_pos_save(app, app.selEqu, app.genCnt);
					}
					else
					{
						this.menu_setting_ret(app);
					}
				}
				else
				{
					// Reset puts the key at offset 0, 0. With the enlarged display it instead
					// lowers the key so its bottom touches 640.
					app.selEqu = 0;
					app.genCnt = 0;
					if (this.shared_data.sys_save[28] == 2)
					{
						app.genCnt = 640 - (370 + this.get_sys_image_size(2, 1) * 120 / 100);
					}
				}
			}
			else if ((app.joyCnt & 9L) != 0L)
			{
				this.snd_req_sub(app, 15, 1);
				app.selAsk = (app.selAsk + 1 & 1);
			}
		}
		// From the title, once a close is pending, it clears this screen's state and runs
		// menu_option_ctrl, whose end branch finishes the close. A flick (when sys_save[29] is 0)
		// starts closing the whole option screen. The back trigger only leaves this screen,
		// without applying the offset.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				app.sub_menu_flg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				this.menu_option_ctrl(app);
				return;
			}
			if ((this.shared_data.joyTrg & 256L) != 0L || (this.shared_data.sys_save[29] == 0 && this.flick_chk(50, -screen_ofx, 0, screen_width, 180, -screen_ofx, 0, screen_width, 100) == 3))
			{
				if ((this.shared_data.joyTrg & 256L) == 0L)
				{
					this.snd_req_sub(app, 15, 1);
					app.menu_act_time = 5;
					app.title_menu_end_flg = 1;
					return;
				}
				this.snd_req_sub(app, 15, 1);
				app.genFlg = 0;
				app.genCnt = 0;
				app.sub_menu_flg = 0;
			}
		}
	}
}
