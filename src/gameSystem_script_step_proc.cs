/*
 * Runs one step of the script interpreter and returns 0, 1 or 2. While a message is being read or
 * is waiting (scr_msg_idx not -1, or scr_msg_wait nonzero), it turns message bytes into up to
 * three display lines and handles inline escape and code sequences. In mode 0 it also handles the
 * per-frame work: confirming choices, paging, effects, key presses and the gradual reveal of text.
 * Otherwise it executes bytecode opcodes from scr_idx until one of them opens a message or ends
 * the step. scr_msg_wait carries the state between calls: 1 key wait, 2 choice, 3 and 4 page
 * flush, 6 auto-next, 7 hide.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Receives the value that opcode 24 is asked to store in variable 1654; that value is kept
	/// here and never written to scr_hensu.
	/// </summary>
	int code_trophy_num;

	/// <summary>
	/// mode 1 reads message bytes until a wait state is reached; mode 0 reads at the message speed
	/// and also runs the key, choice and display handling. Returns 1 when the message branch ran, 2
	/// when a choice was confirmed, and 0 after plain script execution.
	/// </summary>
	private int scr_go_proc(gameSystem.GameLib app, int mode)
	{
		// 0 means no top message is pending in this pass, 1 means a code sequence has just opened
		// one, and 2 means the read position was moved back so the current item is read again
		// later.
		int topMsgState = 0;
		int result = 0;
		System.Text.StringBuilder codeBuilder = new System.Text.StringBuilder();
		// Set by an escape byte followed by a digit byte. The next line terminator then empties
		// the current line instead of moving to the next line.
		int clearLine = 0;
		int msgProcessed = 0;
		// A message is active or still waiting, so this call handles message text instead of
		// script opcodes.
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			this.spc_key_set(app, 0L, 0, 2);
			result = 1;
			int repeat;
			// The outer loop runs again only when a page ends in wait state 6. The next message is
			// then started within the same call, with no key press.
			do
			{
				int autoNext = 1;
				int noText = 1;
				int hasCode = 0;
				msgProcessed = 0;
				int actStarted = 0;
				topMsgState = 0;
				// The inner loop reads one item per pass. It keeps going while a message is open
				// and no wait is set, either in mode 1 or when scr_msg_spd is 0 with no wait
				// counter running.
				do
				{
					if (app.scr_msg_idx != -1)
					{
						int code = (int)(app.scr_data[app.scr_msg_idx] & 255);
						// Byte 255 followed by a byte of 252 or more ends the message block. The
						// read position is kept in scr_msg_idx_mem. A key wait is requested unless
						// old_scr_msg_wait shows that a page was just flushed.
						if (code == 255 && ((int)app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
						{
							if (app.old_scr_msg_wait == 0)
							{
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						// Per-message request flags are cleared before each item is read.
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
						{
							msgProcessed = 1;
							app.mes_hen_bit = 0;
							app.mes_flg_bit = 0;
							app.msg_qsv_set = 0;
							app.scr_bgm_req_flg = 0;
							app.scr_snd_req_flg = 0;
							// When the masked bits of scr_hensu[1394] equal 4 or 8, a player
							// action starts, at most once per outer pass. With bit 8 set and an
							// acting character chosen, that character must have char type 1 or
							// move type KEY_DIR_6.
							if (actStarted == 0 && ((app.scr_hensu[1394] & KEY_DIR_1) == 4 || (app.scr_hensu[1394] & KEY_DIR_1) == 8))
							{
								int canAct = 1;
								if ((app.scr_hensu[1394] & 8) != 0 && app.ply_act_num != -1)
								{
									int ply_act_num = app.ply_act_num;
									if (app.gchr_char_type[ply_act_num] != 1 && app.gchr_move_type[ply_act_num] != KEY_DIR_6)
									{
										canAct = 0;
									}
								}
								if (canAct == 1)
								{
									this.ply_act_init(app, app.plyIdx, 9);
									actStarted = 1;
								}
							}
							// This counter is set by the timed-wait escape. At speed 0 the inner
							// loop stops until it reaches zero.
							if (app.scr_msg_wait_cnt != 0)
							{
								app.scr_msg_wait_cnt--;
							}
							if (code == 0)
							{
								if (app.old_scr_msg_wait == 0)
								{
									int scr_msg_line = app.scr_msg_line;
									if (scr_msg_line < 3)
									{
										if (clearLine == 0)
										{
											app.scr_msg_line++;
										}
										else
										{
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											if (app.scr_msg_line == 0)
											{
												noText = 1;
												hasCode = 0;
												msgProcessed = 0;
												autoNext = 1;
											}
										}
									}
									else
									{
										app.scr_msg_wait = 1;
									}
								}
								// clearLine lasts for only one terminator.
								app.scr_msg_idx++;
								clearLine = 0;
							}
							else
							{
								int charCount = 0;
								int startIdx = app.scr_msg_idx;
								string text = string.Empty;
								app.scr_msg_idx++;
								int nextCode = (int)(app.scr_data[app.scr_msg_idx] & 255);
								// Lead bytes 128 to 159 and 224 and above are the Shift_JIS
								// double-byte ranges. Both bytes are converted together and count
								// as one character.
								if ((code >= 128 && code < 160) || code >= 224)
								{
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
									app.scr_msg_idx++;
									noText = 0;
									app.msg_null_flg = 0;
									charCount = 1;
									app.a_msg[app.scr_msg_line].Append(text);
								}
								else if (code == 92)
								{
									// This escape adds a choice marker "%@" as text and counts the
									// choice. rnd_line_sta and rnd_line_end are widened to the
									// lowest and highest line that holds a choice.
									if (nextCode == 80)
									{
										text = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;
										if (app.rnd_line_sta > app.scr_msg_line)
										{
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line)
										{
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if (nextCode == 85)
									{
										// An optional following byte in the range KEY_DIR_SHARP to
										// 57 gives a depth offset. uin_sindo becomes that offset
										// plus 1, or 1 when the byte is absent. Wait state 2 then
										// starts the choice handling.
										int depth = (int)(app.scr_data[app.scr_msg_idx + 1] & 255);
										app.uin_sindo = 0;
										if (depth >= KEY_DIR_SHARP && depth <= 57)
										{
											app.uin_sindo = (short)(depth - KEY_DIR_SHARP);
											app.scr_msg_idx++;
										}
										app.uin_sindo++;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										shared_data.not_flip_cnt = 1;
									}
									else if (nextCode == 67)
									{
										// A single decimal digit gives the choice picked on
										// cancel. int.Parse throws on a non-digit byte.
										app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (nextCode == 82)
									{
										// Shuffles the choice lines. They are copied to
										// rnd_msg_tmp and written back in the order of one row of
										// rnd_sel_tbl: rows 0 to 1 for two lines, rows 0 to 7
										// otherwise. rnd_idx is kept so the picked line can be
										// mapped back when the choice is confirmed.
										int rnd_line_end = app.rnd_line_end;
										int rnd_line_sta = app.rnd_line_sta;
										int lineCount = rnd_line_end - rnd_line_sta + 1;
										for (int i = 0; i < lineCount; i++)
										{
											app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
										}
										if (lineCount == 2)
										{
											app.rnd_idx = (this.srnd(app) & 1);
										}
										else
										{
											app.rnd_idx = (this.srnd(app) & 7);
										}
										for (int i = 0; i < lineCount; i++)
										{
											app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[(int)this.rnd_sel_tbl[(int)app.rnd_idx][i]];
										}
										app.scr_msg_idx++;
									}
									else if (nextCode == 84)
									{
										// Three digits set up a timed conversation choice. For
										// example, "053" parses to 53, which gives kaiwa_add_idx 3
										// and kaiwa_time_add 5; kaiwa_time_add is capped at
										// KEY_DIR_18.
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										app.kaiwa_time_add = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_add_idx = (sbyte)(app.kaiwa_time_add % 10);
										app.kaiwa_time_add /= 10;
										if (app.kaiwa_time_add > KEY_DIR_18)
										{
											app.kaiwa_time_add = KEY_DIR_18;
										}
										app.scr_msg_idx += 4;
									}
									else if (nextCode == 83)
									{
										// A single digit sets the starting choice index. The third
										// uin_posi entry for that index is reset, and the shared
										// selection is cleared to -1.
										app.sel_idx = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[(int)app.sel_idx][2] = 0;
										shared_data._selNum = -1;
										app.scr_sel_idx = app.sel_idx;
									}
									else if (nextCode == 75)
									{
										// Page break. For a normal message this is a key wait. A
										// page holding only code sequences and no text skips the
										// key wait with state 4, or uses state 6 when every
										// sequence began with byte 106, so the outer loop moves on
										// by itself.
										app.scr_msg_idx++;
										if (app.top_msg_flg == 0)
										{
											app.scr_msg_wait = 1;
											if (noText != 0 && hasCode != 0)
											{
												app.scr_msg_wait = 4;
												if (autoNext == 1)
												{
													app.scr_msg_wait = 6;
												}
												app.msg_next_lock = 0;
											}
										}
										else
										{
											// Closes a top message. Commands and markers are
											// stripped from the current line, the line is joined
											// onto the previous one, and the line counter goes
											// back to 0.
											StringBuilder stripped = new StringBuilder();
											this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											this.del_msg_str(app, stripped, app.scr_msg[app.scr_msg_line]);
											app.scr_msg[app.scr_msg_line] = stripped.ToString();
											if (app.scr_msg_line > 0)
											{
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}
											app.top_msg_flg = 2;
											topMsgState = 0;
										}
										// When a key wait starts, the key state is set to select
										// held with no trigger, so the next key check does not see
										// a trigger.
										if (app.scr_msg_wait == 1)
										{
											shared_data.joy = _KEY_DIR_SELECT;
											shared_data.joyOld = _KEY_DIR_SELECT;
											shared_data.joyTrg = 0L;
										}
										// Both branches clear joy_wait. The only difference is
										// that a pending scr_unlock is consumed.
										if (app.scr_unlock != 0)
										{
											app.scr_unlock = 0;
											shared_data.joy_wait = 0L;
										}
										else
										{
											shared_data.joy_wait = 0L;
										}
										app.joyCnt_cnt /= 2;
									}
									else if (nextCode == 87)
									{
										// A timed wait: the inner loop pauses for KEY_DIR_18
										// counts of scr_msg_wait_cnt, and a key wait is also set.
										app.scr_msg_wait_cnt = KEY_DIR_18;
										app.scr_msg_wait = 1;
										app.scr_msg_idx++;
									}
									else if (nextCode == 77)
									{
										// A single digit sets uin_cnt_max.
										app.uin_cnt_max = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (nextCode == 69)
									{
										// End of message. It works like the end marker above,
										// except that a page with code sequences but no text uses
										// wait 4 so it is flushed without a key press.
										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;
										if (app.old_scr_msg_wait == 0)
										{
											app.scr_msg_wait = 1;
										}
										if (noText != 0 && hasCode != 0)
										{
											app.scr_msg_wait = 4;
											app.msg_next_lock = 0;
										}
										if (app.scr_msg_wait == 1)
										{
											shared_data.joy = _KEY_DIR_SELECT;
											shared_data.joyOld = _KEY_DIR_SELECT;
											shared_data.joyTrg = 0L;
										}
										if (app.scr_unlock != 0)
										{
											app.scr_unlock = 0;
											shared_data.joy_wait = 0L;
										}
										else
										{
											shared_data.joy_wait = 0L;
										}
										app.joyCnt_cnt /= 2;
									}
									else if (nextCode >= KEY_DIR_SHARP && nextCode <= 57)
									{
										// An escape followed by a digit byte only sets clearLine;
										// nothing else is read here.
										clearLine = 1;
									}
								}
								else
								{
									// A single-byte character. KEY_DIR_25 opens a code sequence,
									// and anything else is plain text.
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
									if (code == KEY_DIR_25)
									{
										int codeEnd = 0;
										nextCode = (int)(app.scr_data[app.scr_msg_idx] & 255);
										hasCode = 1;
										// Any code sequence whose first byte is not 106 turns off
										// auto-advance for this page. Byte 84 opens a top message,
										// and bytes 87 or 119 make the sequence count as one
										// character.
										if (nextCode != 106)
										{
											autoNext = 0;
										}
										if (nextCode == 84)
										{
											app.top_msg_flg = 1;
											topMsgState = 1;
										}
										else if (nextCode == 87 || nextCode == 119)
										{
											charCount = 1;
										}
										// Gathers the code sequence into text, byte by byte, until
										// the closing KEY_DIR_25, which is consumed. Byte 0 or 255
										// also stops the gathering but is left to be read next.
										do
										{
											nextCode = (int)(app.scr_data[app.scr_msg_idx] & 255);
											if (nextCode != 0 && nextCode != 255)
											{
												if (nextCode != KEY_DIR_25)
												{
													codeBuilder.Append(text);
													codeBuilder.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
													text = codeBuilder.ToString();
													codeBuilder.Length = 0;
												}
												else
												{
													codeEnd = 1;
												}
												app.scr_msg_idx++;
											}
											else
											{
												codeEnd = 1;
											}
										}
										while (codeEnd == 0);
									}
									else
									{
										noText = 0;
										app.msg_null_flg = 0;
										charCount = 1;
										app.a_msg[app.scr_msg_line].Append(text);
									}
									// A top message still open from an earlier pass stops the
									// reading: the index goes back to the start of this item and
									// wait 4 is set, so the item is read again after the flush.
									if (app.top_msg_flg != 0 && topMsgState == 0)
									{
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										topMsgState = 2;
										app.scr_msg_idx = startIdx;
									}
								}
								// Any item other than a line terminator clears this flag, so the
								// next end marker requests a key wait again.
								app.old_scr_msg_wait = 0;
								if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 3)
								{
									app.scr_msg[app.scr_msg_line] += text;
									app.scr_msg_cnt[app.scr_msg_line] += charCount;
									app.scr_msg_cnt_max += charCount * 10;
								}
							}
						}
					}
				}
				while (app.scr_msg_idx != -1 && ((mode == 1 && app.scr_msg_wait == 0) || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
				repeat = 0;
				// Auto-next: the codes of the finished page are applied and the next message is
				// started, then the read loop runs again.
				if (app.scr_msg_wait == 6)
				{
					this.scr_msg_code_set(app);
					this.next_msg_set(app, 0);
					repeat = 1;
				}
			}
			while (repeat != 0);
			if (app.scr_msg_wait != 5)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			// A choice is waiting. Cancel is allowed only when mnuFlg has bit KEY_DIR_4 or
			// scr_hensu[3] holds one of the listed values.
			if (mode == 0 && app.scr_msg_wait == 2)
			{
				bool cancelled = false;
				if ((shared_data.mnuFlg & KEY_DIR_4) != 0 || app.scr_hensu[3] == KEY_DIR_ANA_ALL4 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_SENSOR_INIT || app.scr_hensu[3] == KEY_DIR_12)
				{
					app.sftKeyChg = 3;
					long selectMask = SYS_KEY_BUTTON_ON;
					if ((shared_data.joyTrg & selectMask) != 0L)
					{
						this.snd_req_sub(app, KEY_DIR_3, 1);
						// Cancel picks can_idx when the script set one. Otherwise it picks
						// sel_cnt/2 - 1 when at least 4 markers were counted, and 0 if not. For
						// example, sel_cnt 6 gives index 2.
						if (app.can_idx == -1)
						{
							if (app.sel_cnt >= 4)
							{
								app.scr_sel_idx = (short)(app.sel_cnt / 2 - 1);
							}
							else
							{
								app.scr_sel_idx = 0;
							}
						}
						else
						{
							app.scr_sel_idx = (short)app.can_idx;
						}
						cancelled = true;
					}
				}
				// A choice is confirmed by a cancel, by the menu selection flag, or by a timed
				// conversation reaching 270.
				if (cancelled || shared_data.menu_select_flg != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
				{
					if (shared_data.menu_select_flg != 0)
					{
						this.snd_req_sub(app, KEY_DIR_4, 1);
					}
					// For yes_no_flg 2 the index is flipped (0 becomes 1, 1 becomes 0) before it
					// is stored and used for the jump. It is flipped back further down, so
					// scr_sel_idx ends with its displayed value.
					if (app.yes_no_flg == 2)
					{
						app.scr_sel_idx = (short)((int)(app.scr_sel_idx + 1) & 1);
					}
					result = 2;
					app.scr_msg_wait = 0;
					// Shuffled choices are mapped back to their script order through the same
					// rnd_sel_tbl row. A cancel index is already in script order, so it is not
					// mapped.
					if (!cancelled && (int)app.rnd_idx != -1)
					{
						app.scr_sel_idx = (short)this.rnd_sel_tbl[(int)app.rnd_idx][(int)app.scr_sel_idx];
					}
					app.scr_hensu[4] = app.scr_sel_idx;
					// The jump target label is 40000 + choice + (uin_sindo - 1) * 10. For example,
					// choice 1 at depth 2 gives 40011.
					app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 40000 + (int)app.scr_sel_idx + ((int)app.uin_sindo - 1) * 10);
					// The message is cleared and every pending per-message request is dropped, so
					// none of them carries over into the branch that follows.
					this.scr_msg_clr(app);
					app.scr_bgm_req_flg = 0;
					app.scr_snd_req_flg = 0;
					app.mes_medal_flg = 0;
					app.mes_gold_flg = 0;
					app.mes_vib_flg = 0;
					app.mes_befe_bit = 0;
					app.mes_hen_bit = 0;
					app.mes_flg_bit = 0;
					app.item_clr_flg = 0;
					app.item_set_flg = 0;
					app.mes_fuki_bit = 0;
					app.top_msg_set_flg = 0;
					app.tefe_set_flg = 0;
					app.mes_kakin_point_flg = 0;
					// Clears bit 8 of cptDrw.
					app.cptDrw &= -9;
					if (app.scr_hensu[7] == 0)
					{
						app.map_rewrite_flg = 1;
					}
					app.name_win_cod = 99;
					this.bup_set(app, 0, 3);
					shared_data.not_flip_cnt = 3;
					// When the menu flag is set, bit 64 is cleared in both mnuFlg and cptDrw, and
					// the saved cursor colour is restored.
					if ((shared_data.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
					{
						shared_data.mnuFlg &= -65;
						app.cptDrw &= -65;
						app.cur_col = app.last_cur_col;
						app.map_rewrite_flg = 1;
					}
					shared_data.menu_select_flg = 0;
					shared_data._selNum = -1;
					shared_data.joy = 0L;
					shared_data.joyTrg = 0L;
					if (app.yes_no_flg == 2)
					{
						app.scr_sel_idx = (short)((int)(app.scr_sel_idx + 1) & 1);
					}
				}
			}
			// uin_cnt is counted afresh on each call; the last total is kept in put_uin_num.
			app.put_uin_num = app.uin_cnt;
			app.uin_cnt = 0;
			// The per-frame state machine in mode 0. Its branches are checked in order: hide (7),
			// map-name phase, player action, page flush (4), flush in progress (3), and finally
			// key handling and text reveal.
			if (mode == 0 && app.scr_msg_wait != 2)
			{
				this.scr_msg_wait_ctrl(app);
				if (app.scr_msg_wait == 7)
				{
					app.cptDrw &= ~app.msgFlg;
				}
				else if (app.scr_msg_wait <= 0 && app.map_name_pha != 0)
				{
					app.cptDrw &= ~app.msgFlg;
					app.map_rewrite_flg = 1;
				}
				else if (app.ply_act_flg > 0)
				{
					int actChar = 1;
					if ((app.scr_hensu[1394] & 8) != 0 && app.ply_act_num != -1)
					{
						actChar = app.ply_act_num;
					}
					this.ply_act_go(app, actChar);
					app.cptDrw &= ~app.msgFlg;
					app.map_rewrite_flg = 1;
				}
				else if (app.scr_msg_wait == 4)
				{
					// Wait 4 applies the page's codes and clears it. It then moves to wait 3 with
					// old_scr_msg_wait set, so the end marker reached next does not ask for a key.
					this.scr_msg_code_set(app);
					app.cptDrw &= ~app.msgFlg;
					app.cptDrw |= 2;
					app.old_scr_msg_wait = 1;
					this.scr_msg_clr(app);
					app.scr_msg_wait = 3;
					this.mes_chr_make_chk(app);
					app.name_win_cod = 99;
					// The first bup image is reset only while its number is below 67.
					if (app.bupImg[0] < 67)
					{
						this.bup_set(app, 0, 3);
					}
				}
				else if (app.scr_msg_wait == 3)
				{
					// An effect whose bit 128 is set has finished, so its flag is simply cleared;
					// otherwise it is driven one more frame.
					if (app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
					else if (app.scr_msg_bom_tim == 0 && app.scr_msg_efeAge_act == 0 && app.scr_mag_act == 0 && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1)))
					{
						// The next message starts only when no timer, effect or magic is running.
						// Moving characters must also be done, or only one may remain when an
						// after-move event is pending.
						this.next_msg_set(app, 0);
					}
					else if (app.scr_flg[59] != 0)
					{
						sys_key_req(10, 0, 0, 960, 640, 1, 2);
					}
					app.cptDrw &= ~app.msgFlg;
				}
				else
				{
					// Key handling runs only when no byte was read in this call and no effect is
					// still playing.
					if (msgProcessed == 0 && app.scr_msg_bom_tim == 0 && app.scr_msg_efeAge_act == 0 && app.scr_mag_act == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0))
					{
						long keyState;
						// After the first advance, while the message is still open, the repeat
						// counter joyCnt is used instead of the trigger, so holding the key keeps
						// advancing.
						if (app.scr_msg_next_cnt > 0 && app.scr_msg_idx != -1)
						{
							keyState = app.joyCnt;
						}
						else
						{
							keyState = shared_data.joyTrg;
						}
						// msg_next_lock ignores keys until the reveal counter reaches its target;
						// at that point the lock is released.
						if (app.msg_next_lock != 0)
						{
							if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
							{
								keyState = 0L;
							}
							else
							{
								app.msg_next_lock = 0;
							}
						}
						// The advance is triggered by a select press on a page with text. On a
						// page without text, it is triggered by a finished effect that needs no
						// key wait.
						if ((app.msg_null_flg == 0 && (keyState & _KEY_DIR_SELECT) != 0L) || (app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0))
						{
							if ((keyState & _KEY_DIR_SELECT) != 0L)
							{
								app.scr_msg_next_cnt++;
							}
							if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
							// The first press shows the whole page at once; a press when the page
							// is already complete moves on to the next message.
							if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
							else
							{
								this.next_msg_set(app, 1);
							}
						}
						else
						{
							// The reveal advances only while not_flip_cnt is 0, and it is clamped
							// to the target. A setting of 2 in sys_save[6] shows the full text at
							// once.
							if (shared_data.not_flip_cnt == 0)
							{
								app.scr_msg_put_cnt += app.scr_msg_cnt_add;
							}
							if (app.scr_msg_put_cnt > app.scr_msg_cnt_max || shared_data.sys_save[6] == 2)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
						}
					}
					else
					{
						// While an effect runs, it is driven and the text keeps revealing, but
						// keys are ignored.
						if (app.efe_draw_flg != 0)
						{
							if ((app.efe_draw_flg & 128) == 0)
							{
								this.disp_efe_ctrl(app);
							}
							else
							{
								app.efe_draw_flg = 0;
							}
						}
						if (shared_data.not_flip_cnt == 0)
						{
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}
						if (app.scr_msg_put_cnt > app.scr_msg_cnt_max || shared_data.sys_save[6] == 2)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
					}
				}
				// While the first bup image is between 67 and 166, the SYS_KEY_BUTTON_OFF bit of
				// cptDrw is kept set.
				if (app.bupImg[0] >= 67 && app.bupImg[0] < 167 && (app.cptDrw & SYS_KEY_BUTTON_OFF) == 0)
				{
					app.cptDrw |= SYS_KEY_BUTTON_OFF;
				}
			}
		}
		else
		{
			// Script execution. Opcodes run one after another until one of them sets scr_msg_idx
			// or sets done. Arguments come after the opcode, each one 2 bytes further on.
			app.uin_sindo = 0;
			bool done = false;
			do
			{
				int opcode = this.get_scr_code(app, app.scr_idx++, 0);
				switch (opcode)
				{
				// Indexed jump. The table address is increased by twice the value read at the
				// index position, and the jump target is read from there. For example, table 100
				// with index 3 reads the target at 106.
				case 4:
				{
					int tableIdx = this.get_scr_code(app, app.scr_idx, 2);
					int indexWork = this.get_scr_code(app, app.scr_idx + 2, 2);
					int index = this.get_scr_code(app, indexWork, 1);
					tableIdx += index * 2;
					app.scr_idx = this.get_scr_code(app, tableIdx, 2);
					break;
				}
				case 39:
				{
					// Item pickup. The hit parameter triple at chkChrHit*3 holds type, index and
					// count.
					int workNo = this.get_scr_code(app, app.scr_idx, 2);
					if (app.chkChrHit >= 0)
					{
						int itemNo = -1;
						int itemType = (int)(app.makParDat[app.chkChrHit * 3] & 255);
						int itemIdx = (int)(app.makParDat[app.chkChrHit * 3 + 1] & 255);
						int itemCount = (int)(app.makParDat[app.chkChrHit * 3 + 2] & 255);
						app.scr_flg[1214] = 0;
						// Type 5 adds gold: count times index, so index 10 with count 5 gives 50.
						// The total in variables 308 and up is updated only if it stays at or
						// below 99999999. scr_flg[2] becomes 1 on success and 2 when the total
						// would be too high.
						if (itemType == 5)
						{
							itemCount *= itemIdx;
							int gold = this.sint_get(app, app.scr_hensu, 308);
							gold += itemCount;
							if (gold <= 99999999)
							{
								this.sint_set(app, app.scr_hensu, 308, gold);
								app.scr_flg[2] = 1;
								if (japan)
								{
									app.code_put_work_str[1] = "手に入れた！";
								}
								else
								{
									app.code_put_work_str[1] = "入手！    ";
								}
							}
							else
							{
								app.scr_flg[2] = 2;
								if (japan)
								{
									app.code_put_work_str[1] = "入っていましたが、これ以上持てません。";
								}
								else
								{
									app.code_put_work_str[1] = "入手，但持有量太多了带不走。                   ";
								}
							}
							if (japan)
							{
								app.code_put_work_str[0] = string.Empty + itemCount + " GOLD";
							}
							else
							{
								app.code_put_work_str[0] = string.Empty + itemCount + " 金币  ";
							}
							app.code_put_work[0] = 1;
						}
						else if (itemType == 7)
						{
							// Type 7 runs a monster item drop for the event character and sets
							// weight 90 and flag 1214.
							app.scr_flg[1214] = 1;
							int eve_chr_num = app.eve_chr_num;
							app.gchr_weight[eve_chr_num] = 90;
							this.mon_item_drop_set(app, eve_chr_num);
						}
						else
						{
							// Other types map to item number item_base_tbl[type] + index. The name
							// comes from the table for the current language, and the count is
							// shown.
							itemNo = (int)(this.item_base_tbl[itemType] + itemIdx);
							this.item_chk(app, itemNo, 2);
							if (japan)
							{
								app.code_put_work_str[0] = item_nam_tbl[itemNo];
							}
							else
							{
								app.code_put_work_str[0] = e_item_nam_tbl[itemNo];
							}
							app.code_put_work[0] = itemCount;
						}
						app.scr_hensu[318] = (short)app.code_put_work[0];
						// The pickup sound depends on the event character's image number;
						// character numbers of 2 or less always use sound 11.
						if (app.eve_chr_num > 2)
						{
							switch (app.gchr_image_num[app.eve_chr_num])
							{
							case 56:
							case 57:
								if (app.gchr_str[app.eve_chr_num] >= 1)
								{
									int bgmNo = shared_data.bgm_no;
									shared_data.bgm_wait = 80;
									shared_data.bgm_no = bgmNo;
									this.snd_req_sub(app, KEY_DIR_4, 3);
								}
								else
								{
									int bgmNo = shared_data.bgm_no;
									shared_data.bgm_wait = KEY_DIR_SC_DN;
									shared_data.bgm_no = bgmNo;
									this.snd_req_sub(app, KEY_DIR_4, 3);
								}
								break;
							case 58:
							case 59:
							{
								int bgmNo = shared_data.bgm_no;
								shared_data.bgm_wait = 80;
								shared_data.bgm_no = bgmNo;
								this.snd_req_sub(app, KEY_DIR_4, 3);
								break;
							}
							default:
								this.snd_req_sub(app, 11, 3);
								break;
							}
						}
						else
						{
							this.snd_req_sub(app, 11, 3);
						}
						// Gold and drops (itemNo -1) mark their box as opened, but only when the
						// gold was not refused. The slot is chrNum - tboxIdx + the map item base.
						// For example, 12 - 10 + 3 gives slot 5, stored as bit 6 of the map's pair
						// of variables starting at 319.
						if (app.scr_flg[2] != 2 && itemNo == -1)
						{
							int chrNum = app.eve_chr_num;
							int mapItemNum = this.get_map_item_num(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
							int slot = chrNum - (int)app.tboxIdx + mapItemNum;
							int mapItemCnt = this.get_map_item_cnt(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300]);
							if (slot < KEY_DIR_20 && chrNum - (int)app.tboxIdx < mapItemCnt)
							{
								if (itemType == 7)
								{
									app.gchr_think_cnt[chrNum] = 10;
								}
								else
								{
									this.sint_bit_set(app, app.scr_hensu, 319 + (int)app.scr_hensu[299] * 2, 2, slot + 1, 1);
								}
								this.tbx_open_set(app, chrNum);
							}
						}
						app.map_rewrite_flg = 1;
						// The work receives -1 for gold and drops, or the item number for other
						// types.
						this.set_scr_work(app, workNo, itemNo);
					}
					app.scr_idx += 2;
					break;
				}
				case 22:
				case 37:
				{
					// Opens a message. The label number is read with width 4 or 1 depending on the
					// opcode and is translated through scr_label. If chk_scr_msg finds no message
					// (-1), script execution simply continues.
					shared_data.joy_wait = 2L;
					int labelNo = this.get_scr_code(app, app.scr_idx, (opcode == KEY_DIR_10) ? 4 : 1);
					labelNo = (int)app.scr_label[labelNo];
					int msgNo = this.get_scr_code(app, app.scr_idx + 2, 1);
					app.scr_msg_idx = this.chk_scr_msg(app, labelNo, msgNo);
					if (app.scr_msg_idx != -1)
					{
						this.scr_msg_clr(app);
					}
					app.scr_idx += 4;
					break;
				}
				case 23:
				{
					int flagNo = this.get_scr_code(app, app.scr_idx, 1);
					int value = this.get_scr_code(app, app.scr_idx + 2, 1);
					this.flg_set(app, flagNo, value);
					app.scr_idx += 4;
					if (flagNo != KEY_DIR_24)
					{
						// Every flag write except KEY_DIR_24 sets chrMakChk, so the end opcode
						// runs the character check again.
						app.chrMakChk = true;
					}
					break;
				}
				case 24:
				{
					int hensuNo = this.get_scr_code(app, app.scr_idx, 1);
					int value = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Variable 1654 goes into code_trophy_num and 1655 is dropped. For KEY_DIR_0,
					// value 3 becomes a random number from 0 to scr_hensu[298], 14 becomes 30000
					// plus the first parameter, and any other value becomes 0.
					if (hensuNo == 1654)
					{
						this.code_trophy_num = value;
						hensuNo = -1;
					}
					else if (hensuNo == 1655)
					{
						hensuNo = -1;
					}
					else if (hensuNo == KEY_DIR_0)
					{
						if (value == 3)
						{
							value = this.srnd(app) % ((int)app.scr_hensu[298] + 1);
						}
						else if (value == 14)
						{
							value = 30000 + (int)app.makParDat[0];
						}
						else
						{
							value = 0;
						}
					}
					if (hensuNo >= 0)
					{
						app.scr_hensu[hensuNo] = (short)value;
						// Writing variable 278 also fires events: 0 resets variable 275 and may
						// set the map's event flag, 1 runs the full event check, and 2 runs the
						// event stored in 275.
						if (hensuNo == 278)
						{
							if (value == 0)
							{
								int eveMsg = 9999;
								app.scr_hensu[275] = (short)eveMsg;
								this.eve_msg_go_chk_sub(app, (short)eveMsg);
								// eveMsg is passed by value, so it is still 9999 here, and the map
								// event flag is set whenever the flag number is below 2000 and
								// flg_eve_sys_set_chk approves it.
								if (eveMsg == 9999)
								{
									int flagNo = 230 + (int)app.map_msg_eve;
									if (flagNo < 2000 && this.flg_eve_sys_set_chk(app, flagNo - 230))
									{
										app.scr_flg[flagNo] = 1;
									}
								}
							}
							else if (value == 1)
							{
								this.eve_msg_go_chk(app);
							}
							else if (value == 2)
							{
								this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
							}
						}
					}
					app.scr_idx += 4;
					app.chrMakChk = true;
					break;
				}
				case 25:
				{
					int flagNo = this.get_scr_code(app, app.scr_idx, 1);
					int value = this.get_scr_code(app, app.scr_idx + 2, 1);
					int jumpIdx = this.get_scr_code(app, app.scr_idx + 4, 2);
					// For flag 2 with a hit, the item check runs first so the flag is current when
					// it is compared.
					if (flagNo == 2 && app.chkChrHit >= 0)
					{
						this.item_chk(app, (int)(app.makParDat[app.chkChrHit] & 255), 2);
					}
					if (this.flg_get(app, flagNo) == value)
					{
						app.scr_idx = jumpIdx;
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 26:
				{
					int compareOp = this.get_scr_code(app, app.scr_idx, 1);
					int hensuNo = this.get_scr_code(app, app.scr_idx + 2, 1);
					int value = this.get_scr_code(app, app.scr_idx + 4, 1);
					int jumpIdx = this.get_scr_code(app, app.scr_idx + 6, 2);
					int matched = 0;
					// Variable 1394 is tested bit by bit. Op 247 jumps when bit value is set, and
					// op 246 jumps when it is clear. Op 246 also jumps for bit 2 when scr_hensu[3]
					// is 14 and fewer than 4 parameters are held.
					if (hensuNo == 1394)
					{
						if (compareOp == 247)
						{
							if ((app.scr_hensu[1394] & 1 << value) != 0)
							{
								matched = 1;
							}
						}
						else if (compareOp == 246)
						{
							if ((app.scr_hensu[1394] & 1 << value) == 0)
							{
								matched = 1;
							}
							if (app.scr_hensu[3] == 14 && 1 << value == 4 && app.makParCnt < 4)
							{
								matched = 1;
							}
						}
					}
					else
					{
						matched = this.chk_hensu(app, hensuNo, value, compareOp);
					}
					if (matched != 0)
					{
						app.scr_idx = jumpIdx;
					}
					else
					{
						app.scr_idx += 8;
					}
					break;
				}
				case 27:
				case 28:
				{
					int workNo = this.get_scr_code(app, app.scr_idx, 2);
					int value = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Which one is copied into the work depends on the opcode: a flag for
					// KEY_DIR_15, a variable otherwise.
					value = ((opcode == KEY_DIR_15) ? this.flg_get(app, value) : ((int)app.scr_hensu[value]));
					this.set_scr_work(app, workNo, value);
					app.scr_idx += 4;
					break;
				}
				case 33:
				{
					// A warp happens only when variable 299 is 1 or a warp is pending; otherwise
					// the parameters are dropped.
					if (app.scr_hensu[299] != 1 && app.worp_on_flg == 0)
					{
						app.makParCnt = 0;
					}
					else
					{
						app.worp_on_flg = 0;
						this.worp_chr_clr(app);
						// When bit 128 of 1394 is set, bits 64 and 128 are cleared and the screen
						// scroll is reset to the whole screen in cells of 60 pixels, rounded up.
						if ((app.scr_hensu[1394] & 128) != 0)
						{
							app.scr_hensu[1394] &= -193;
							this.v2_scr_cnt_set(app, 0);
							this.gctrl_v2_scr_data_set(app, 0, 0, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60), screen_width, screen_height);
							this.gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
						}
						if (app.gchr_hp[app.plyIdx] == 0)
						{
							app.makParCnt = 0;
						}
						else
						{
							int warpType = this.get_scr_code(app, app.scr_idx, 1);
							app.worpPosX = 250;
							if (warpType == 99 || warpType == 98)
							{
								app.worpFlg = 1;
							}
							else
							{
								app.worpFlg = 2;
							}
							// The number of parameters picks the warp form. One parameter is a map
							// only. Three are x, y and direction on the sub player's stored map,
							// as a local jump. Four or more also give a map of dat[3]<<2 | dat[4],
							// so 2 and 1 give 9. None reads the warp target from variable 1395.
							if (app.makParCnt == 1)
							{
								app.worpMap = (int)app.makParDat[0];
								app.scr_hensu[6] = 6;
							}
							else if (app.makParCnt > 3)
							{
								app.worpPosX = (int)app.makParDat[0];
								app.worpPosY = (int)app.makParDat[1];
								app.worpMuki = (sbyte)app.makParDat[2];
								app.worpMap = (int)(app.makParDat[3] << 2 | app.makParDat[4]);
								app.scr_hensu[6] = 6;
							}
							else if (app.makParCnt == 3)
							{
								app.worpPosX = (int)app.makParDat[0];
								app.worpPosY = (int)app.makParDat[1];
								app.worpMuki = (sbyte)app.makParDat[2];
								app.worpMap = (int)app.scr_hensu[1424 + app.ply_sub_num];
								app.scr_hensu[6] = 6;
								app.local_map_jmp = 1;
							}
							else if (app.makParCnt == 0)
							{
								this.worp_pos_para_set(app, (int)app.scr_hensu[1395]);
							}
							int chrNum = (int)app.scr_hensu[11];
							// The character numbered by variable 11 is placed only when variable
							// 1395 differs from it. Type 0 characters also store their position
							// and map per sub player, and their flags are cleared when that map
							// changes.
							if (app.scr_hensu[1395] != chrNum)
							{
								app.scr_hensu[6] = 0;
								if (app.draw_fall_line != 0)
								{
									app.draw_chr_zoom = 100;
									app.draw_fall_line = 0;
									app.chr_eve_fal_siz = -1;
									app.chr_eve_num_sub = -1;
									app.chr_eve_num = -1;
									app.draw_chr_zoom_fall[0] = 100;
									app.draw_fall_line_fall[0] = 0;
									app.draw_chr_zoom_fall[1] = 100;
									app.draw_fall_line_fall[1] = 0;
								}
								int worpPosX = app.worpPosX;
								int worpPosY = app.worpPosY;
								if (app.gchr_char_type[chrNum] == 0)
								{
									app.scr_hensu[1408 + app.ply_sub_num] = (short)worpPosX;
									app.scr_hensu[1410 + app.ply_sub_num] = (short)worpPosY;
									if (app.scr_hensu[1424 + app.ply_sub_num] != (short)app.worpMap)
									{
										this.flg_clr(app, (int)app.ply_sub_num);
									}
									app.scr_hensu[1424 + app.ply_sub_num] = (short)app.worpMap;
								}
								app.gchr_old_x[chrNum] = (short)worpPosX;
								app.gchr_object_x[chrNum] = (short)worpPosX;
								app.gchr_x[chrNum] = (short)worpPosX;
								app.gchr_old_y[chrNum] = (short)worpPosY;
								app.gchr_object_y[chrNum] = (short)worpPosY;
								app.gchr_y[chrNum] = (short)worpPosY;
								app.gchr_muki[chrNum] = app.worpMuki;
								if (chrNum < 2)
								{
									// The first two characters also keep 16.16 fixed-point
									// movement coordinates, which are synced to the new position.
									app.ply_fmov_x[chrNum] = app.gchr_x[chrNum] << 16;
									app.ply_fmov_y[chrNum] = app.gchr_y[chrNum] << 16;
									app.ply_fmov_muki[chrNum] = app.gchr_muki[chrNum];
								}
								if (app.mapNum != app.worpMap)
								{
									app.gchr_flg[chrNum] = 0;
								}
							}
							app.makParCnt = 0;
							app.scr_idx += 2;
						}
					}
					break;
				}
				case 34:
				{
					int moveNo = this.get_scr_code(app, app.scr_idx, 2);
					if (this.chr_mov_ctrl(app, moveNo))
					{
						app.scr_idx += 2;
					}
					else
					{
						// Character movement is still running, so the index is moved back onto
						// this opcode; the same opcode runs again on the next call.
						app.scr_idx--;
						done = true;
					}
					break;
				}
				case 38:
				{
					int selector = this.get_scr_code(app, app.scr_idx, 1);
					// Selector and work number are both read from the same argument position, with
					// widths 1 and 2. For 6666, variable 288 becomes 20000 + high byte * 1000 +
					// low byte; for example, 0x0305 gives 23005.
					if (selector == 6666)
					{
						int mapPos = (int)app.scr_hensu[288];
						int workNo = this.get_scr_code(app, app.scr_idx, 2);
						int value = 20000 + (mapPos >> 8 & 255) * 1000 + (mapPos & 255);
						this.set_scr_work(app, workNo, value);
						app.makParCnt = 0;
						app.scr_idx += 2;
					}
					else if (selector == 7777)
					{
						int workNo = this.get_scr_code(app, app.scr_idx, 2);
						// Parameter pair (variable 1405 % KEY_DIR_20) is combined as first * 1000
						// + second % 1000.
						int parIdx = (int)app.scr_hensu[1405] % KEY_DIR_20 * 2;
						int value = (int)app.makParDat[parIdx + 1] % 1000 + (int)app.makParDat[parIdx] * 1000;
						this.set_scr_work(app, workNo, value);
						app.makParCnt = 0;
						app.scr_idx += 2;
					}
					else
					{
						int workNo = this.get_scr_code(app, app.scr_idx, 2);
						int value = (int)app.scr_hensu[10];
						if (value == 200)
						{
							value = 0;
						}
						int usePar = 1;
						// With at least 4 parameters, dat[2] names a flag and dat[3] the rule. For
						// rule 0 the flag must be 0; otherwise it must be 1, 2 or 4. If the test
						// fails, the work gets 8888.
						if (app.makParCnt >= 4)
						{
							if (app.makParDat[3] == 0)
							{
								if (this.flg_get(app, (int)app.makParDat[2]) != 0)
								{
									usePar = 0;
								}
							}
							else if (this.flg_get(app, (int)app.makParDat[2]) != 1 && this.flg_get(app, (int)app.makParDat[2]) != 2 && this.flg_get(app, (int)app.makParDat[2]) != 4)
							{
								usePar = 0;
							}
						}
						if (usePar != 0)
						{
							// The value starts from variable 10, with 200 treated as 0. The second
							// parameter replaces it and the first adds thousands; for example, 4
							// and 1203 give 4203.
							if (app.makParCnt >= 2)
							{
								value = (int)app.makParDat[1];
							}
							value %= 1000;
							if (app.makParCnt >= 1)
							{
								value += (int)app.makParDat[0] * 1000;
							}
						}
						else
						{
							value = 8888;
						}
						this.set_scr_work(app, workNo, value);
						app.makParCnt = 0;
						app.scr_idx += 2;
					}
					break;
				}
				case 40:
				{
					// Like the indexed jump, but the table entry is read with width 4 and stored
					// in a work instead of used as a jump target.
					int workNo = this.get_scr_code(app, app.scr_idx, 2);
					int tableIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
					int indexWork = this.get_scr_code(app, app.scr_idx + 4, 2);
					int index = this.get_scr_code(app, indexWork, 1);
					tableIdx += index * 2;
					int value = this.get_scr_code(app, tableIdx, 4);
					this.set_scr_work(app, workNo, value);
					app.scr_idx += 6;
					break;
				}
				case 41:
				{
					int parIdx = this.get_scr_code(app, app.scr_idx, 1);
					// A parameter index at or beyond makParCnt leaves the work unchanged.
					if (app.makParCnt > parIdx)
					{
						int workNo = this.get_scr_code(app, app.scr_idx + 2, 2);
						this.set_scr_work(app, workNo, (int)app.makParDat[parIdx]);
					}
					app.scr_idx += 4;
					break;
				}
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				{
					// The left operand is read with width 1 from the same position as the target
					// work. Dividing or taking a remainder by zero gives 0 instead of throwing.
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int workNo = this.get_scr_code(app, app.scr_idx, 2);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					switch (opcode)
					{
					case 15:
						value += operand;
						break;
					case 16:
						value -= operand;
						break;
					case 17:
						value *= operand;
						break;
					case 18:
						if (operand == 0)
						{
							value = 0;
						}
						else
						{
							value /= operand;
						}
						break;
					case 19:
						if (operand == 0)
						{
							value = 0;
						}
						else
						{
							value %= operand;
						}
						break;
					}
					this.set_scr_work(app, workNo, value);
					app.scr_idx += 4;
					break;
				}
				case 9:
				{
					// Conditional jumps: opcode 9 jumps on equal, 10 on not equal, 11 on less, 12
					// on greater, 13 on less or equal, and 14 on greater or equal. The target is
					// at offset 4; when there is no jump, the 6 argument bytes are skipped.
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value == operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 10:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value != operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 13:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value <= operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 11:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value < operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 12:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value > operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 14:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (value >= operand)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 21:
				case 32:
				{
					// Stores a constant in a work, read with width 1 for KEY_DIR_9 and width 2
					// otherwise.
					int value = this.get_scr_code(app, app.scr_idx + 2, (opcode == KEY_DIR_9) ? 1 : 2);
					int workNo = this.get_scr_code(app, app.scr_idx, 2);
					this.set_scr_work(app, workNo, value);
					app.scr_idx += 4;
					break;
				}
				case 29:
				case 30:
				{
					// Call. The return address after the single argument is pushed, and the stack
					// holds at most 7 entries.
					if (app.ret_cnt < 7)
					{
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
						app.scr_idx = this.get_scr_code(app, app.scr_idx, (opcode == KEY_DIR_17) ? 2 : 1);
					}
					break;
				}
				case 31:
					// Return. With an empty stack it does nothing, and execution goes on after the
					// opcode.
					if (app.ret_cnt > 0)
					{
						app.scr_idx = app.ret_idx[--app.ret_cnt];
					}
					break;
				case 35:
				{
					// Indexed call. The target is chosen from a table as in the indexed jump, and
					// the return address skips both arguments.
					if (app.ret_cnt < 7)
					{
						int tableIdx = this.get_scr_code(app, app.scr_idx, 2);
						int indexWork = this.get_scr_code(app, app.scr_idx + 2, 2);
						int index = this.get_scr_code(app, indexWork, 1);
						tableIdx += index * 2;
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
						app.scr_idx = this.get_scr_code(app, tableIdx, 2);
					}
					break;
				}
				case 0:
				{
					// End of step. If a flag or variable changed and variable 1 names a label,
					// characters are rebuilt when the action check matches.
					if (app.chrMakChk && app.scr_hensu[1] != 0)
					{
						if (this.scr_action_chk(app, app.scr_label[(int)app.scr_hensu[1]], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
						{
							this.char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					done = true;
					break;
				}
				case 1:
					app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
					break;
				case 2:
					shared_data.joy_wait = 2L;
					app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					this.scr_msg_clr(app);
					break;
				case 3:
				{
					// A value of 0 is stored as 1, and a negative work number stores nothing.
					int value = this.get_scr_code(app, app.scr_idx, 1);
					if (value == 0)
					{
						value = 1;
					}
					int workNo = this.get_scr_code(app, app.scr_idx + 2, 2);
					if (workNo >= 0)
					{
						this.set_scr_work(app, workNo, value);
					}
					app.scr_idx += 4;
					break;
				}
				case 6:
				case 7:
				case 8:
				{
					int labelIdx = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					// The action check uses table entries opcode - 6. A match gives the index of
					// its data, and the byte after that index is read.
					int makeBase = this.tbl_make_base[opcode - 6];
					int actionIdx = this.scr_action_chk(app, labelIdx, makeBase, this.tbl_make_makFlg[opcode - 6]);
					if (actionIdx >= 0)
					{
						actionIdx++;
						switch (opcode)
						{
						case 6:
							this.char_make_ctrl(app);
							break;
						case 7:
							// Opcode 7 loads the action type into variable 3. Types 4 and
							// KEY_DIR_10 rebuild characters at once and end the step when bit 1 of
							// the player's flags is clear.
							app.scr_hensu[3] = (short)this.get_byte_code(app, actionIdx);
							if ((app.gchr_flg[app.plyIdx] & 1) == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10))
							{
								this.char_make_ctrl(app);
								done = true;
							}
							break;
						case 8:
							app.scr_msg_idx = this.get_scr_code(app, actionIdx, 2);
							break;
						}
					}
					break;
				}
				case 36:
				{
					int itemNo = this.get_scr_code(app, app.scr_idx, 1);
					int checkMode = this.get_scr_code(app, app.scr_idx + 2, 1);
					app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
					// Item number 65535 skips the check; the count is stored either way.
					if (itemNo != 65535)
					{
						app.scr_flg[1] = (sbyte)this.item_chk(app, itemNo, checkMode);
					}
					app.scr_idx += 6;
					break;
				}
				case 42:
				{
					int efeNo = this.get_scr_code(app, app.scr_idx, 1);
					// An effect opcode starts its effect and then runs again on each call until
					// disp_efe_ctrl reports it finished. After that, its five arguments are
					// skipped.
					if (app.efe_draw_flg == 0)
					{
						int efePar1 = this.get_scr_code(app, app.scr_idx + 2, 1);
						int efePar2 = this.get_scr_code(app, app.scr_idx + 4, 1);
						int efePar3 = this.get_scr_code(app, app.scr_idx + 6, 1);
						int efePar4 = this.get_scr_code(app, app.scr_idx + 8, 1);
						this.efe_set(app, efeNo, efePar1, efePar2, efePar3, efePar4);
						app.scr_idx--;
						done = true;
					}
					else if (this.disp_efe_ctrl(app))
					{
						app.scr_idx += 10;
						app.efe_draw_flg = 0;
					}
					else
					{
						app.scr_idx--;
						done = true;
					}
					break;
				}
				case 43:
				{
					int bgmNo = this.get_scr_code(app, app.scr_idx, 1);
					// 9999 stops the sound and sets snd_wait_cnt to -1; any other number requests
					// that music.
					if (bgmNo == 9999)
					{
						this.snd_stop(app, 0);
						app.snd_wait_cnt = -1;
					}
					else
					{
						this.bgm_req(app, bgmNo);
						app.snd_wait_cnt = 0;
					}
					app.scr_idx += 2;
					break;
				}
				case 44:
				{
					// The argument is read but not used.
					this.get_scr_code(app, app.scr_idx, 1);
					app.scr_idx += 2;
					break;
				}
				case 255:
					app.scr_idx += 2;
					break;
				default:
					break;
				}
			}
			while (app.scr_msg_idx == -1 && !done);
			// This flag is cleared after every script pass.
			app.scr_flg[KEY_DIR_23] = 0;
		}
		// result stays 0 unless the message branch ran.
		return result;
	}
}
