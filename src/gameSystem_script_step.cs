/*
 * Advances the event script by one step per call. While no message is active, it interprets script
 * opcodes from app.scr_idx: flags, variables, jumps, calls, warps, effects, sounds and treasure.
 * It keeps going until an opcode opens a message or has to wait. While a message is active, it
 * decodes the message bytes into up to three lines of text, and then handles page waits, choice
 * input and the gradual reveal of characters. All state lives on app: scr_msg_idx and scr_msg_wait
 * choose the branch, and scr_msg_wait carries the page state between calls.
 */
using System;
using System.Text;
using UnityEngine;

public partial class gameSystem
{
	// The arena's teams by cup * 12 + level * 4 + round.
	string[] e_tougijyou_emy_grp_name = {
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
		"史莱姆队", "蝙蝠群", "狼群", "魔物联军",
	};
	/// <summary>
	/// Rows of index orders. A row is picked by rnd_idx, and column i gives the source line for
	/// displayed line i. The same row maps a chosen displayed index back to the original choice
	/// order.
	/// </summary>
	int[][] rnd_sel_tbl;
	// Record header size and make mode of the three record tables (scr_action_chk_sub): 0 characters
	// (16 header bytes read by char_make_ctrl; make mode), 1 events (head, event type; resumed from
	// scr_hensu[2], as Scr_event_go_chk sets it), 2 messages (head, label of the message).
	int[] tbl_make_base = { 16, 2, 3 };
	/// <summary>
	/// Indexed the same way as tbl_make_base: by a-6 in opcodes 6 to 8, or by 0 at script end.
	/// </summary>
	int[] tbl_make_makFlg = { 1, 2, 0 };
	/// <summary>
	/// Used instead of e_tougijyou_emy_grp_name when japan is set, with the same index. Both tables
	/// have 48 entries, 12 for each value of scr_hensu[251].
	/// </summary>
	string[] tougijyou_emy_grp_name = {
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
		"スライム団", "コウモリの群れ", "ウルフの群れ", "魔物連合",
	};
	/// <summary>
	/// In mode 1 the whole current page is parsed in one call and input handling is skipped; in
	/// mode 0 text is parsed token by token when scr_msg_spd or scr_msg_wait_cnt is nonzero, and
	/// the waits are serviced. Returns 1 from the message branch and 0 from the interpreter branch.
	/// </summary>
	private int scr_go (GameLib app, int mode)
	{
		int i;
		int c = 0;
		int j;
		int k;
		int p;
		int q;
		int r;
		int s;
		int t;
		int u;
		int v;
		int w;
		int x;
		int a;
		int b;
		int f;
		int g;
		int h;
		int ret_;
		int cpr_back;
		int cpr_back2;
		string msg_sub;
		int add_size;
		int ok_flg;
		bool sel_ok;
		int set_idx;
		int scr_idx_back;
		int yad_top;
		int tmp_100;
		int tmp_1;
		// break_loop is 1 after a %T code, 2 once a page split has rewound the index, and 0
		// otherwise.
		int break_loop = 0;
		StringBuilder _st = new StringBuilder();
		StringBuilder del_str;
		
		// The message branch runs while text is still being read or a wait state is pending.
		if((app.scr_msg_idx != -1) || (app.scr_msg_wait != 0)) {
			// While the map name is shown (unless flag 74 is set), only a pending effect is
			// stepped and the text stays untouched.
			if((app.map_name_pha != 0) && (app.scr_flg[74] == 0)) {
				if(app.efe_draw_flg != 0) {
					if((app.efe_draw_flg & 0x80) == 0) disp_efe_ctrl(app);
					else app.efe_draw_flg = 0;
				}
				return(1);
			}
			// Repeats only when a page ends with wait 6, so that the next page is parsed in the
			// same frame.
			while(true) {
				tmp_1 = 1;
				cpr_back = 1;
				cpr_back2 = 0;
				tmp_100 = 0;
				break_loop = 0;
				// One token per pass. Each pass decodes a character, a backslash command, a %...%
				// code or a line end.
				do {
				if(app.scr_msg_idx != -1) {
					a = app.scr_data[app.scr_msg_idx]&0xff;
					// Byte 255 followed by 0xFC or higher ends the message. The position is kept
					// in scr_msg_idx_mem.
					if((a == 255)&&((app.scr_data[app.scr_msg_idx+1]&0xff) >= 0xfc)) {
						if(app.old_scr_msg_wait == 0) {
							app.scr_msg_wait = 1;
						}
						app.scr_msg_idx_mem = app.scr_msg_idx;
						app.scr_msg_idx = -1;
					}
					if((app.scr_msg_idx != -1) && (app.scr_msg_wait == 0)) {
						tmp_100 = 1;
						if(app.scr_msg_wait_cnt != 0) app.scr_msg_wait_cnt--;
						// Byte 0 ends a line. A fourth line cannot start, so the page waits for a
						// key (wait 1).
						if(a == 0) {
							if(app.old_scr_msg_wait == 0) {
								// c is set by a backslash followed by a byte in 0x23..57. In that
								// case the line end clears the current line instead of advancing.
								if(app.scr_msg_line < 3) {
									if(c == 0) app.scr_msg_line++;
									else {
										app.scr_msg[app.scr_msg_line] = String.Empty;
										app.a_msg[app.scr_msg_line].Length = 0;
										if(app.scr_msg_line == 0) {
											cpr_back = 1;
											cpr_back2 = 0;
											tmp_100 = 0;
											tmp_1 = 1;
										}
									}
								}
								else {
									app.scr_msg_wait = 1;
								}
							}
							app.scr_msg_idx++;
							c = 0;
						}
						else {
							msg_sub = String.Empty;
							add_size = 0;
							scr_idx_back = app.scr_msg_idx;
							
							app.scr_msg_idx++;
							b = app.scr_data[app.scr_msg_idx]&0xff;
							// These lead-byte ranges mark two-byte Shift-JIS characters, so the
							// next byte is consumed as well.
							if(((a >= 128)&&(a < 160))||((a >= 224)&&(a < 256))) {
								msg_sub = sjis_to_unicode(app.scr_data, app.scr_msg_idx-1, 2);
								app.scr_msg_idx++;
								cpr_back = 0;
								app.msg_null_flg = 0;
								add_size = 1;
								app.a_msg[app.scr_msg_line].Append(msg_sub);
							}
							else if(a == 92) {
								if(b == 0x47) {
									msg_game_set(app);
									app.scr_msg_wait = 5;
								}
								else if(b == 0x50) {
									msg_sub = "%@";
									app.scr_msg_idx++;
									
									app.sel_cnt++;
									if(app.rnd_line_sta > app.scr_msg_line) app.rnd_line_sta = app.scr_msg_line;
									if(app.rnd_line_end < app.scr_msg_line) app.rnd_line_end = app.scr_msg_line;
									
								}
								else if(b == 0x55) {
									f = app.scr_data[app.scr_msg_idx+1]&0xff;
									app.uin_sindo = 0;
									if((f >= 0x23)&&(f <= 57))
									{
										// uin_sindo later offsets the choice label by
										// (uin_sindo-1)*10.
										app.uin_sindo = (short)(f-0x23);
										app.scr_msg_idx++;
									}
									app.uin_sindo++;
									app.scr_msg_wait = 2;
									app.scr_msg_idx++;
									
									shared_data.not_flip_cnt = 1;
									if(app.shop_sel_wait != 0) shared_data.not_flip_cnt = app.shop_sel_wait;
									
								}
								else if(b == 0x43) {
									app.can_idx = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx+1, 1));
									app.scr_msg_idx += 2;
								}
								else if(b == 0x52) {
									q = app.rnd_line_end-app.rnd_line_sta+1;
									
									for(i=0; i<q; i++) {
										app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta+i];
									}
									if(q == 2) app.rnd_idx = srnd(app)&1;
									else app.rnd_idx = srnd(app)&7;
									for(i=0; i<q; i++) {
										app.scr_msg[app.rnd_line_sta+i] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][i]];
									}
									app.scr_msg_idx++;
								}
								else if(b == 0x54) {
									app.kaiwa_sel_flg = 1;
									app.kaiwa_time = 0;
									f = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx+1, 3));
									f /= 10;
									if(f > 18) f = 18;
									app.kaiwa_time_add = (sbyte)f;
									
									app.scr_msg_idx += 4;
								}
								else if(b == 0x53) {
									app.sel_idx = (sbyte)(int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx+1, 1)));
									app.scr_msg_idx += 2;
									
									//万が一キャンセルしたときにカーソル位置リセットするために選択肢の位置を
									//セットしなおす。
									app.uin_posi[app.sel_idx][2] = 0;
								}
								else if((b == 0x4b)||(b == 0x4e)) {
									if(b == 0x4e) app.mov_next_chk = true;
									app.scr_msg_idx++;
									
									if(app.top_msg_flg == 0) {
										app.scr_msg_wait = 1;
										//選択肢無しで改行ありの場合、速攻でメッセージを表示して止まらない
										//ように微調整。１行目出力前に＼＼をよんだらノーマルで表示
										//選択肢ありの場合行単位で改行して止まる
										if((cpr_back == 1)&&(cpr_back2 == 1)) {
											app.scr_msg_wait = 4;
											if(tmp_1 == 1) {
												app.scr_msg_wait = 6;
											}
										}
									}
									else {
										// In top-message mode, codes are stripped from the current
										// line and the line is joined onto the one above.
										// top_msg_flg 2 stops the next append.
										del_str = new StringBuilder();
										del_msg_com(app, app.scr_msg[app.scr_msg_line]);
										del_msg_str(app, del_str, app.scr_msg[app.scr_msg_line]);
										app.scr_msg[app.scr_msg_line] = del_str.ToString();
										if(app.scr_msg_line > 0) {
											app.scr_msg[app.scr_msg_line-1] += app.scr_msg[app.scr_msg_line];
											app.scr_msg[app.scr_msg_line] = String.Empty;
											app.scr_msg_line = 0;
										}
										app.top_msg_flg = 2;
										break_loop = 0;
									}
								}
								else if(b == 0x57) {
									app.scr_msg_wait_cnt = 18;
									app.scr_msg_wait = 1;
									app.scr_msg_idx++;
								}
								else if(b == 0x4d) {
									app.uin_cnt_max = (sbyte)(int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx+1, 1)));
									app.scr_msg_idx += 2;
								}
								else if(b == 0x45) {
									app.scr_msg_idx_mem = app.scr_msg_idx;
									app.scr_msg_idx = -1;
									if(app.old_scr_msg_wait == 0) {
										app.scr_msg_wait = 1;
									}
									if((cpr_back == 1)&&(cpr_back2 == 1)) {
										app.scr_msg_wait = 4;
									}
								}
								else if((b >= 0x23)&&(b <= 57)) {
									c = 1;
								}
							}
							else {
								msg_sub = sjis_to_unicode(app.scr_data, app.scr_msg_idx-1, 1);
								// A %...% code is collected into msg_sub up to the closing %,
								// which is consumed. A byte 0 or 255 also stops the scan, and that
								// byte is not consumed.
								if(a == 37) {
									ok_flg = 0;
									yad_top = 0;
									
									f = app.scr_data[app.scr_msg_idx]&0xff;
									cpr_back2 = 1;
									// tmp_1 stays 1 only while every % code on the page starts
									// with j, which allows the chained page of wait 6.
									if(f != 106) tmp_1 = 0;
									if(f == 110) {
										yad_top = 1;
									}
									else if(f == 0x54) {
										app.top_msg_flg = 1;
										break_loop = 1;
									}
									do{
										f = app.scr_data[app.scr_msg_idx]&0xff;
										if((f != 0)&&(f != 255)) {
											//明示的な%がないと%%を出力してくるようなので、％の文字列に対してだけ処理する。
											if(f == 37) {
												ok_flg = 1;
											}
											else {
												_st.Append(msg_sub);
												_st.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
												msg_sub = _st.ToString();
												_st.Length = 0;
											}
											app.scr_msg_idx++;
										}
										else{
											ok_flg = 1;
										}
									}while(ok_flg == 0);
									
									
									// %n codes are replaced by a name. The third character is a
									// table index and the fourth a length. For example, %n13%
									// gives the first 3 characters of ply_name_tbl[1].
									if(yad_top != 0) {
										f = int.Parse(msg_sub.Substring(2, 1));
										g = int.Parse(msg_sub.Substring(3, 1));
										
										if(f < 8) {
											if(g > app.ply_name_tbl[f].Length) g = app.ply_name_tbl[f].Length;
											msg_sub = app.ply_name_tbl[f].Substring(0, g);
										}
										else {
											// Index = cup*12 + level*4 + round. For example, 1, 2
											// and 3 give 12+8+3 = 23.
											if(japan) msg_sub = tougijyou_emy_grp_name[(app.scr_hensu[251]*4*3)+(app.scr_hensu[252]*4)+app.scr_hensu[261]];
											else      msg_sub = e_tougijyou_emy_grp_name[(app.scr_hensu[251]*4*3)+(app.scr_hensu[252]*4)+app.scr_hensu[261]];
											
										}
										add_size = msg_sub.Length;
										
										app.a_msg[app.scr_msg_line].Append(msg_sub);
									}
								}
								else {
									cpr_back = 0;
									app.msg_null_flg = 0;
									add_size = 1;
									app.a_msg[app.scr_msg_line].Append(msg_sub);
								}
								
								// After a top message has been merged (top_msg_flg 2, break_loop
								// 0), the next plain character or % code closes the page. The
								// index is rewound so that this token is parsed again on the next
								// page.
								if((app.top_msg_flg != 0)&&(break_loop == 0)) {
									app.top_msg_flg = 0;
									app.scr_msg_wait = 4;
									break_loop = 2;
									app.scr_msg_idx = scr_idx_back;
								}
							}
							app.old_scr_msg_wait = 0;
							// Lines past the third are dropped. Codes other than %n stay in
							// scr_msg with add_size 0, so they take no reveal time.
							if((app.top_msg_flg != 2)&&(break_loop != 2)&&(app.scr_msg_line < 3)) {
								_st.Append(app.scr_msg[app.scr_msg_line]);
								_st.Append(msg_sub);
								app.scr_msg[app.scr_msg_line] = _st.ToString();
								_st.Length = 0;
								app.scr_msg_cnt[app.scr_msg_line] += add_size;
								// scr_msg_cnt_max is kept in tenths of a character. For example, 5
								// characters give 50, which scr_msg_put_cnt then grows toward by
								// scr_msg_cnt_add.
								app.scr_msg_cnt_max += (add_size*10);
							}
						}
					}
				}
				}while((app.scr_msg_idx != -1) && (app.scr_msg_wait == 0) && ((mode == 1) || ((app.scr_msg_spd == 0) && (app.scr_msg_wait_cnt == 0))));
				ret_ = 0;
				// Wait 6 settles the finished page and loads the next one, then parses again in
				// the same frame.
				if(app.scr_msg_wait == 6) {
					scr_msg_code_set(app);
					next_msg_set(app, 0);
					ret_ = 1;
				}
				else {
					break;
				}
			}
			// Wait 5 keeps the soft-key state; every other state resets it.
			if(app.scr_msg_wait != 5) {
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			
			//エフェクト表示中はキー受け付けない
			if(((app.efe_draw_flg&0x7f) == 2)||((app.efe_draw_flg&0x7f) == 3)||((app.efe_draw_flg&0x7f) == 1))
			{
				//テレポートの時は除外
				if(app.mov_next_flg == false) {
					// Clearing bits 0x208 of cptDrw while an effect runs is how keys are shut out.
					app.cptDrw &= ~0x208;
    			}
			}
			else if((shared_data.effect_req_cnt > app.tefe_lock_cnt) && 
				(shared_data.gamPha != 21)) {
				if(app.mov_next_flg == false) {
					app.cptDrw &= ~0x208;
    			}
			}
			
			// The waits below are handled only in mode 0.
			if(mode == 0) {
				app.map_rewrite_flg = 1;
				
				//選択待ちかどうか
				if(app.scr_msg_wait == 2) {
					// uin_cnt is set again elsewhere before this frame. It is cleared below after
					// each frame in which a choice is pending.
					if(app.uin_cnt > 0) {
						sel_ok = false;
						set_idx = 0;
						
						// When bit 4 of mnuFlg is set, the button picks the cancel choice. If no
						// cancel index was given, it uses sel_cnt/2-1 for 4 or more markers (6
						// markers give 2), and 0 otherwise.
						if((shared_data.mnuFlg&4) != 0) {
							app.sftKeyChg = 3;
							if((shared_data.joyTrg&SYS_KEY_BUTTON_ON) != 0) {
								if(app.can_idx == -1) {
									if(app.sel_cnt >= 4) app.sel_idx = (short)((app.sel_cnt/2)-1);
									else app.sel_idx = 0;
								}
								else app.sel_idx = (short)app.can_idx;
								sel_ok = true;
							}
						}
						else if((app.scr_hensu[3] == 11)||(app.scr_hensu[3] == 12)||
								(app.scr_hensu[3] == 13)||(app.scr_hensu[3] == 19)||(app.scr_hensu[3] == 20)||
								(app.scr_hensu[3] == 18)||(app.scr_hensu[3] == 24)) {
							// In these scr_hensu[3] modes, the button forces choice 2, or choice 9
							// in mode 18.
							app.sftKeyChg = 4;
							if((shared_data.joyTrg&SYS_KEY_BUTTON_ON) != 0) {
								if(app.scr_hensu[3] == 18) app.sel_idx = 9;
								else app.sel_idx = 2;
								sel_ok = true;
							}
						}
						else if((app.scr_hensu[3] == 4)&&(app.scr_flg[61] != 0)) {
							// In mode 4, once flag 61 is set, soft key 1 forces choice 9.
							app.sftKeyChg = 3;
							if((shared_data.joyTrg&_KEY_DIR_SOFT1) != 0) {
								app.sel_idx = 9;
								sel_ok = true;
							}
						}
						
						// Shortcut keys work only when none of the joyCnt bits in 0x4C9 is held.
						// Pressing the key of the choice already selected confirms it. Otherwise
						// the cursor moves, and when touch_mode is nonzero outside the listed
						// cases, the choice is confirmed at once.
						if(((app.joyCnt&0x004C9)==0)&&(sel_ok == false)&&((shared_data.joyTrg&0x7000) != 0))
						{
							i = get_sc_key_idx(shared_data.joyTrg&0x7000);
							if(app.sel_idx == i){
								set_idx = 1;
							}else{
								if((touch_mode == 0)||(app.scr_hensu[3]==4)||(app.scr_hensu[3]==10)||(app.yad_plate_flg == 2)) {
									snd_req_sub(app, 3, 1);
								}
								else {
									set_idx = 1;
								}
							}
							app.sel_idx = (short)i;
						}
						
						// A choice is confirmed by a forced pick, by a shortcut, by input bit
						// 0x200000, or when a timed choice reaches kaiwa_time 270.
						if(sel_ok||(set_idx != 0)||((shared_data.joyTrg&0x200000) != 0)||
							((app.kaiwa_sel_flg != 0)&&(app.kaiwa_time >= 270)))
						{
							// Forced picks play sound 3, and the other confirms play sound 4.
							if(sel_ok == false) {
								snd_req_sub(app, 4, 1);
							}
							else {
								snd_req_sub(app, 3, 1);
							}
							app.scr_msg_wait = 0;
							
							// Shuffled choices are mapped back to their source order. Forced
							// indexes are already in source order.
							if((sel_ok == false)&&(app.rnd_idx != -1)) {
								app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][app.sel_idx];
							}
							
							app.scr_hensu[4] = app.sel_idx;
							
							// The choice jumps to label 4000 + sel_idx + (uin_sindo-1)*10. For
							// example, uin_sindo 2 with choice 1 gives 4011.
							app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, 4000+app.sel_idx+((app.uin_sindo-1)*10));
							scr_msg_clr(app);
							
							//選択肢をしまう前に状態をもどしておかないとだめかな　
							app.scr_bgm_req_flg = app.scr_snd_req_flg = 
								app.mes_medal_flg = app.mes_gold_flg = app.mes_vib_flg = 0;
							app.mes_fuki_bit = 0;
							app.mes_flg_bit = app.mes_hen_bit = 
							app.mes_befe_bit = app.item_set_flg = 
							app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
							app.mes_kakin_point_flg = 0;
							app.cptDrw &= ~0x8;
							
							if(app.scr_hensu[7] == 0) {
								app.map_rewrite_flg = 1;
							}
							bup_set(app, 0, 3);
							// Sets not_flip_cnt after a choice: 3 frames by default, 0 in mode 21
							// and 4 in modes 11 and 12.
							shared_data.not_flip_cnt = 3;
							if(app.scr_hensu[0x3] == 21) shared_data.not_flip_cnt = 0;
							else if((app.scr_hensu[0x3] == 0xb)||(app.scr_hensu[0x3] == 0xc)) shared_data.not_flip_cnt = 4;
							if((shared_data.mnuFlg&0x40) != 0) {
								shared_data.mnuFlg &= ~0x40;
								app.cptDrw &= ~0x40;
								app.cur_col = app.last_cur_col;
								app.map_rewrite_flg = 1;
							}
						}
						else if((app.scr_msg_shop_msg_flg != 0)||(app.yad_plate_flg == 1)||
									(app.scr_hensu[277] == 5)) {
							// Shop, inn-plate and scr_hensu[277]==5 lists move on joyCnt bits 0x40
							// and 0x80. Other lists move on 0x8 and 0x1.
							if((app.joyCnt&0x40) != 0) {
								app.sel_idx++;
								// The cursor wraps over uin_cnt/2 entries. With uin_cnt 6, moving
								// from 2 gives 0, and moving back from 0 gives 2.
								app.sel_idx %= (short)(app.uin_cnt/2);
								snd_req_sub(app, 3, 1);
							}
							else if((app.joyCnt&0x80) != 0) {
								app.sel_idx--;
								if(app.sel_idx < 0) app.sel_idx += (short)(app.uin_cnt/2);
								snd_req_sub(app, 3, 1);
							}
						}
						else if((app.joyCnt&0x8) != 0) {
							app.sel_idx++;
							app.sel_idx %= (short)(app.uin_cnt/2);
							snd_req_sub(app, 3, 1);
						}
						else if((app.joyCnt&0x1) != 0) {
							app.sel_idx--;
							if(app.sel_idx < 0) app.sel_idx += (short)(app.uin_cnt/2);
							snd_req_sub(app, 3, 1);
						}
					
					
						
						app.uin_cnt_copy = app.uin_cnt;
					}
					
					// uin_cnt is cleared on every frame that the choice is pending; uin_cnt_copy
					// keeps the last count.
					app.uin_cnt = 0;
				}
				else if(app.scr_msg_wait == 5) {
					// Wait 5 is released only when scr_hensu[276] is 1. The flag is then consumed
					// and the choice state is reset.
					if(app.scr_hensu[276] == 1) {
						app.scr_hensu[276] = 0;
						next_msg_set(app, 0);
						bup_init(app);

						app.uin_sindo = app.sel_idx = app.uin_cnt =
						app.uin_cnt_max = app.uin_cnt_copy = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~0x8;
					}
				}
				else if(app.scr_msg_wait == 3) {
					// Wait 3 first lets a running effect finish. The next message is loaded only
					// when no effect request is pending and characters have stopped moving. The
					// exception is when the page ended with the command that sets mov_next_chk;
					// that mark then turns into mov_next_flg.
					if(app.efe_draw_flg != 0) {
						if((app.efe_draw_flg & 0x80) == 0) disp_efe_ctrl(app);
						else app.efe_draw_flg = 0;
					}
					else if(shared_data.effect_req_cnt <= app.tefe_lock_cnt)
					{
						if((app.move_chr_cnt == 0)||((app.move_aft_eve != -1)&&(app.move_chr_cnt == 1))||
							(app.mov_next_chk == true)) {
							if(app.mov_next_chk == true) {
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}
							next_msg_set(app, 0);
						}
					}
					app.cptDrw &= ~app.msgFlg;
				}
				else if(app.scr_msg_wait == 4) {
					// Wait 4 settles the page's codes, clears it, and moves on to wait 3 on the
					// next frame.
					scr_msg_code_set(app);
					app.cptDrw &= ~app.msgFlg;
					app.old_scr_msg_wait = 1;
					scr_msg_clr(app);
					app.scr_msg_wait = 3;
					mes_chr_make_chk(app);
					
				}
				else{
					// A key can advance the page only when this frame parsed no text (tmp_100 is
					// 0) and no effect is pending.
					if((tmp_100 == 0)&&((app.efe_draw_flg == 0) ||
						((app.efe_draw_flg & 0x80) != 0)) &&
						((shared_data.effect_req_cnt <= app.tefe_lock_cnt)||(shared_data.gamPha == 21))) {
						
						//app.efe_draw_flg & 0x80 -> デフォルトテキストエフェクト
						//app.efe_draw_key_wait == 0 -> この時に右足右腕は消したくないが、
						//                              だからといってキーを殺したくないので・・・
						if(((app.msg_null_flg == 0)&&(app.mov_next_flg == false)&&
						   ((app.joyCnt&0x04C0) != 0))||
						   ((app.mov_next_flg == true)&&
						    ((app.move_chr_cnt == 0)||
							 ((app.move_aft_eve != -1)&&
							  (app.move_chr_cnt == 1))))||
						   ((app.msg_null_flg == 1)&&((app.efe_draw_flg & 0x80) != 0)&&
						   (app.efe_draw_key_wait==0))
						   ) {
							// The default text effect with no key wait shows the full page at
							// once, so the check below goes straight to the next message.
							if(
							   ((app.efe_draw_flg & 0x80) != 0)&&
							   (app.efe_draw_key_wait == 0))
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						   app.mov_next_flg = false;
							// The first press completes the reveal, and a second press loads the
							// next message.
							if(app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
							else {
								next_msg_set(app, 1);
							}
						}
						else {
							// The reveal stops while not_flip_cnt is nonzero. When sys_save[6] is
							// 2, the full text is shown at once.
							if(shared_data.not_flip_cnt == 0) app.scr_msg_put_cnt += app.scr_msg_cnt_add;
							if((app.scr_msg_put_cnt > app.scr_msg_cnt_max)||(shared_data.sys_save[6] == 2))
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
						}
					}
					else {
						if(shared_data.not_flip_cnt == 0) app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						if((app.scr_msg_put_cnt > app.scr_msg_cnt_max)||(shared_data.sys_save[6] == 2))
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						if((app.mov_next_flg == true)&&(app.efe_draw_flg != 0)) {
							if((app.efe_draw_flg & 0x80) == 0) {
								disp_efe_ctrl(app);
							}
							else app.efe_draw_flg = 0;
						}
					}
				}
			}
			ret_ = 1;
		}
		else{
			// This interpreter branch always returns 0.
			ret_ = 0;
			app.uin_sindo = 0;
			do{
				// Opcodes are read with mode 0. Operands sit 2 apart and are read with mode 1 or
				// mode 2.
				a = get_scr_code(app, app.scr_idx++, 0);
				switch(a) {
					// Opcode 23 sets flag a to b. Nonzero values for flags 230..399 are written
					// only if flg_eve_sys_set_chk allows event a-230.
					case 23:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if((b == 0)||(a < 230)||(a >= 400)||(flg_eve_sys_set_chk(app, a-230) == true)) {
							app.scr_flg[a] = (sbyte)b;
						}
						
						// Flag 1 turns the event character one step: direction 0 wraps to 3.
						if(a == 1){
							app.gchr_muki[app.eve_chr_num]--;
							if(app.gchr_muki[app.eve_chr_num] < 0) {
								app.gchr_muki[app.eve_chr_num] = 3;
							}
						}else if((a == 29)&&(b == 1)&&(app.scr_flg[25] == 1)) {
							app.scr_flg[27] = app.gchr_muki[app.plyIdx];
						}else if((a == 58)&&(b == 1)&&(app.scr_flg[25] == 2)) {
							app.scr_flg[28] = app.gchr_muki[app.plyIdx];
						}else if((a == 25)&&(b == 2)) {
							if(airship_typ_get(app) == 3) {
								app.scr_flg[25] = 4;
							}
							if(kakoi_hit_chk(app, 2) > 0) {
								app.air_ship_ofy = 0;
								app.air_ship_addy = 0x10;
								if(app.scr_flg[25] == 4) app.scr_flg[25] = 3;
								bgm_req(app, 9);
							}
						}
						
						// Setting any flag other than 24 marks characters for rebuilding at script
						// end.
						app.scr_idx += 4;
						if(a!=24)
							app.chrMakChk = true;
						break;
					// Opcode 24 sets variable a. For variable 0, value 3 becomes a random number
					// in 0..scr_hensu[298], value 14 becomes 30000+makParDat[0], value 2 is kept,
					// and any other value becomes 0.
					case 24:
						a = get_scr_code(app, app.scr_idx, 1);
						tmp_1 = get_scr_code(app, app.scr_idx+2, 1);
						
						if((a == 0)){
							if((tmp_1 == 2)){
							}
							else if((tmp_1 == 3)){
								tmp_1 = srnd(app) % (app.scr_hensu[298]+1);
							}
							else if(tmp_1 == 14) {
								tmp_1 = 30000 + app.makParDat[0];
							}
							else {
								tmp_1 = 0;
							}
						}
						
						app.scr_hensu[a] = (short)tmp_1;
						
						// Variable 278 runs event dispatch: 0 runs event 9999 and sets the map's
						// event flag 230+map_msg_eve, 1 does a full check, and 2 runs the event
						// stored in scr_hensu[275].
						if(a == 278) {
							if(tmp_1 == 0) {
								tmp_1 = 9999;
								app.scr_hensu[275] = (short)tmp_1;
								eve_msg_go_chk_sub(app, (short)tmp_1);
								
								if(tmp_1 == 9999) {
									tmp_100 = 230 + app.map_msg_eve;
									if((tmp_100 < 2000)&&(flg_eve_sys_set_chk(app,  tmp_100-230) == true)) {
										app.scr_flg[tmp_100] = 1;
									}
								}
							}
							else if(tmp_1 == 1) {
								eve_msg_go_chk(app);
							}
							else if(tmp_1 == 2) {
								eve_msg_go_chk_sub(app, app.scr_hensu[275]);
							}
						}
						else if((a == 275) && (tmp_1 == 9998)) {
							// Writing 9998 to variable 275 replaces it with the event found by
							// chk_event.
							app.scr_hensu[275] = chk_event(app, 0, app.scr_hensu[1090]);
						}
						else if(a == 301) {
							shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
						}
						
						
						
						app.scr_idx += 4;
						app.chrMakChk = true;
						break;
					// Opcode 25 jumps to x when flag a equals b. Otherwise it skips its 6 operand
					// bytes.
					case 25:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						x = get_scr_code(app, app.scr_idx+4, 2);

						if(app.scr_flg[a] == b) {
							app.scr_idx = x;
						}
						else {
							app.scr_idx += 6;
						}
						break;
					// Opcode 26 jumps when chk_hensu(b, q, a) returns nonzero.
					case 26:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						q = get_scr_code(app, app.scr_idx+4, 1);
						x = get_scr_code(app, app.scr_idx+6, 2);

						if(chk_hensu(app, b, q, a) != 0) {
							app.scr_idx = x;
						}
						else {
							app.scr_idx += 8;
						}
						break;
					// Opcodes 27 and 28 copy variable b (27) or flag b (28) into work slot j.
					case 27:
					case 28:
						j = get_scr_code(app, app.scr_idx, 2);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a == 28) b = app.scr_flg[b];
						else b = app.scr_hensu[b];
						
						set_scr_work(app, j, b);
						
						app.scr_idx += 4;
						break;
					// Opcodes 22 and 37 open message j with label k. A label over 65535, stored by
					// opcode 38 in scr_work32, is used once in place of k. The nonzero scr_msg_idx
					// then ends the loop.
					case 22:
					case 37:
					{
						shared_data.joy_wait = 3;
						j = get_scr_code(app, app.scr_idx, a==37?2:1);
						
						if(app.scr_work32 != 0) {
							k = app.scr_work32;
							app.scr_work32 = 0;
						}
						else {
							k = get_scr_code(app, app.scr_idx+2, 1);
						}
						
						app.scr_msg_idx = chk_scr_msg(app, j, k);
						
						if(app.scr_msg_idx != -1) scr_msg_clr(app);
						
						app.scr_idx += 4;
						break;
					}
					// Opcodes 21 and 32 store a value, read with mode 1 or 2, into work slot j.
					case 21:
					case 32:
						k = get_scr_code(app, app.scr_idx+2, a==21?1:2);
						j = get_scr_code(app, app.scr_idx, 2);
						
						set_scr_work(app, j, k);
						app.scr_idx += 4;
						break;
					// Opcodes 9 to 14 compare a with b (==, !=, <, >, <=, >=). They jump to the
					// third operand when true and skip 6 otherwise.
					case 9:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a == b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 10:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a != b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 11:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a < b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 12:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a > b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 13:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a <= b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 14:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						if(a >= b) {
							app.scr_idx = get_scr_code(app, app.scr_idx+4, 2);
						}
						else{
							app.scr_idx += 6;
						}
						break;
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
						// The first operand is read as a value (p) and as a destination (j), so
						// the result replaces that operand's slot.
						p = get_scr_code(app, app.scr_idx, 1);
						j = get_scr_code(app, app.scr_idx, 2);
						b = get_scr_code(app, app.scr_idx+2, 1);
						
						switch(a) {
							case 15:
								p += b;
								break;
							case 16:
								p -= b;
								break;
							case 17:
								p *= b;
								break;
							// Division or remainder by zero gives 0 instead of failing.
							case 18:
								if(b == 0) p=0;
								else p /= b;
								break;
							case 19:
								if(b == 0) p=0;
								else p = p%b;
								break;
						}
						
						
						set_scr_work(app, j, p);
						app.scr_idx += 4;
						break;
					case 255:{
						app.scr_idx += 2;
						break;
					}
					// At script end, characters are rebuilt once through table 0 if a flag or
					// variable changed and HENSU_1 is nonzero. ret_ 1 stops the loop.
					case 0:
						if(app.chrMakChk && app.scr_hensu[(int)SCR_WORK.HENSU_1] != 0) {
							if(scr_action_chk(app, app.scr_hensu[(int)SCR_WORK.HENSU_1], tbl_make_base[0],
									tbl_make_makFlg[0]) >= 0) {
								char_make_ctrl(app);
							}
							app.chrMakChk = false;
						}
						ret_ = 1;
						break;
					// Opcode 4 is a jump table. The entry is read at base + index*2, so index 3
					// reads base+6.
					case 4:
						f = get_scr_code(app, app.scr_idx, 2);
						b = get_scr_code(app, app.scr_idx+2, 2);
						q = get_scr_code(app, b, 1);
						f += (q * 2);
						app.scr_idx = get_scr_code(app, f, 2);
						break;
					case 1:
						app.scr_idx = get_scr_code(app, app.scr_idx, 2);
						break;
					// Opcode 35 is a table call that pushes the return address past its 4 operand
					// bytes. The stack holds at most 7 entries.
					case 35:{
						if(app.ret_cnt < 7) {
							f = get_scr_code(app, app.scr_idx, 2);
							b = get_scr_code(app, app.scr_idx+2, 2);
							q = get_scr_code(app, b, 1);
							f += (q * 2);
							app.ret_idx[app.ret_cnt++] = app.scr_idx+4;
							app.scr_idx = get_scr_code(app, f, 2);
						}
						break;
					}
					// Opcodes 29 and 30 call the target and return to the address after their
					// operand.
					case 29:
					case 30:
						if(app.ret_cnt < 7) {
							app.ret_idx[app.ret_cnt++] = app.scr_idx+2;
							app.scr_idx = get_scr_code(app, app.scr_idx, a==29?2:1);
						}
						break;
					// Opcode 31 returns. With an empty stack it does nothing and execution
					// continues after it.
					case 31:
						if(app.ret_cnt > 0) app.scr_idx = app.ret_idx[--app.ret_cnt];
						break;
					case 2:
						shared_data.joy_wait = 3;
						app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;
						
						scr_msg_clr(app);
						break;
					// Opcode 3 stores f in work slot h, with 0 turned into 1, and only when h is
					// not negative.
					case 3:
						f = get_scr_code(app, app.scr_idx, 1);
						if(f == 0) f = 1;
						h = get_scr_code(app, app.scr_idx+2, 2);
						if(h >= 0) set_scr_work(app, h, f);
						
						
						
						app.scr_idx += 4;
						break;
					// Opcodes 6 to 8 look up record k in tables 0 to 2. b points just past the
					// record's head byte.
					case 6:
					case 7:
					case 8:
{
						k = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;
						w = tbl_make_base[a-6];
						b = scr_action_chk(app, k, w, tbl_make_makFlg[a-6]);
						if(b >= 0) {
							b++;
							switch(a) {
								case 6:
									char_make_ctrl(app);
									break;
								case 7:
									// An event record sets the event type. For types 4 and 10,
									// unless the player's gchr_flg is set, characters are rebuilt
									// and the loop stops.
									app.scr_hensu[(int)SCR_WORK.HENSU_3] = (short)get_byte_code(app, b);
									if(app.gchr_flg[app.plyIdx] == 0) {
										if((app.scr_hensu[3] == 4)||(app.scr_hensu[3] == 10)) {
											char_make_ctrl(app);
											ret_ = 1;
										}
									}
									break;
								case 8:
									app.scr_msg_idx = get_scr_code(app, b, 2);
									break;
							}
						}
						break;
}
					// Opcode 33 is a warp, chosen by makParCnt. Other parameter counts only set
					// worpFlg.
					case 33:
						worp_chr_clr(app);
						if(app.gchr_hp[app.plyIdx] == 0) {
							break;
						}
						efe_wait_set(app, 1);
						a = get_scr_code(app, app.scr_idx, 1);
						app.worpPosX = -1;
						
						if(a == 99) app.worpFlg = 1;
						else app.worpFlg = 2;
						
						// One parameter warps to that map, except values 192..196, which set
						// scr_hensu[6] to 3.
						if(app.makParCnt == 1){
							switch(app.makParDat[0]) {
								case 192:
								case 193:
								case 194:
								case 195:
								case 196:
									app.scr_hensu[6] = 3;
									break;
								default:{
									app.worpMap = app.makParDat[0];
									app.scr_hensu[6] = 6;
									break;
								}
							}
						}
						else if(app.makParCnt > 3) {
							app.worpPosX = app.makParDat[0];
							app.worpPosY = app.makParDat[1];
							app.worpMuki = (sbyte)app.makParDat[2];
							app.worpMap = app.makParDat[3];
							app.scr_hensu[6] = 6;
						}
						else if(app.makParCnt == 3){
							chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
							if(app.scr_tobi_flg != 0) app.scr_tobi_flg = 2;
						}
						else if(app.makParCnt == 0){
							// With no parameters the map is area*4 + room. For example, 2 and 1
							// give 9.
							app.worpMap = ((app.scr_hensu[299]<<2) + app.scr_hensu[300]);
							app.scr_hensu[6] = 6;
						}
						app.scr_idx += 2;
						break;
					// Opcode 34 steps a character move. Until the move ends, the index is moved
					// back onto the opcode so that it runs again next frame.
					case 34:
						a = get_scr_code(app, app.scr_idx, 2);
						if(chr_mov_ctrl(app, a) == true) {
							app.scr_idx += 2;
						}
						else{
							app.scr_idx--;
							ret_ = 1;
						}
						break;
					// Opcode 36 checks item a, then stores the result in flag 1 and the count in
					// item_chk_cnt. a = 65535 skips the check.
					case 36:
						a = get_scr_code(app, app.scr_idx, 1);
						b = get_scr_code(app, app.scr_idx+2, 1);
						app.item_chk_cnt = get_scr_code(app, app.scr_idx+4, 1);
						
						if(a != 65535) {
							app.scr_flg[1] = (sbyte)item_chk(app, a, b);
						}
						
						app.scr_idx += 6;
						break;
					// Opcode 38 builds a label number into a work slot.
					case 38:{
						a = get_scr_code(app, app.scr_idx, 1);
						if(a == 6666) {
							a = get_scr_code(app, app.scr_idx, 2);
							// scr_hensu[288] is split into bytes: 0x0305 gives 20000+3000+5 =
							// 23005.
							b = 20000+((app.scr_hensu[288]>>8)&0xff)*1000+(app.scr_hensu[288]&0xff);
							set_scr_work(app, a, b);
							app.scr_idx += 2;
						}
						else {
							a = get_scr_code(app, app.scr_idx, 2);
							b = app.scr_hensu[(int)SCR_WORK.HENSU_10];
							//OPへのリンク
							if(b == 200)
							{
								b=0;
							}
							// With 4 or more parameters, a gate flag is tested. If makParDat[3] is
							// 0, the flag must be 0; otherwise it must be 1, 2 or 4. A failed gate
							// gives 8888.
							q = 1;
							if(app.makParCnt >= 4) {
								if(app.makParDat[3] == 0){
									if(app.scr_flg[app.makParDat[2]] != 0) q = 0;
								}
								else {
									if((app.scr_flg[app.makParDat[2]] != 1)&&
									   (app.scr_flg[app.makParDat[2]] != 2)&&
									   (app.scr_flg[app.makParDat[2]] != 4))
									{
										q = 0;
									}
								}
							}
							// Three or more parameters give 30000 + d0*10000 + d1*100 + d2%100, so
							// 1, 2, 5 gives 40205. Fewer give d1%1000 + d0*1000.
							if(q != 0) {
								if(app.makParCnt >= 3){
									b = app.makParDat[2]%100;
									b += 30000 + app.makParDat[0]*10000 + app.makParDat[1]*100;
								}
								else{
									if(app.makParCnt >= 2) b = app.makParDat[1];
									b %= 1000;
									if(app.makParCnt >= 1) b += app.makParDat[0]*1000;
								}
							}
							else b = 8888;
							
							
							app.scr_work32 = 0;
							// Values over 65535 cannot go into a work slot, so they are kept in
							// scr_work32 for the next message opcode.
							if(b > 65535) {
								app.scr_work32 = b;
							}
							else set_scr_work(app, a, b);
							
							app.scr_idx += 2;
							break;
						}
						break;
					}
					// Opcode 39 opens the treasure box that was hit. Its contents are the triple
					// at makParDat[chkChrHit*3].
					case 39:
						a = get_scr_code(app, app.scr_idx, 2);
						
						
						if(app.chkChrHit >= 0) {
							q = -1;
							p = app.makParDat[app.chkChrHit*3]&0xff;
							r = app.makParDat[app.chkChrHit*3+1]&0xff;
							s = app.makParDat[app.chkChrHit*3+2]&0xff;
							// Type 5 is gold worth s*r, added to the 32-bit total at
							// scr_hensu[308]. Going past 99999999 sets flag 2 to 2 and adds
							// nothing.
							if(p == 5) {
								s *= r;
								
								t = sint_get(app, app.scr_hensu, 308);
								t += s;
								if(t <= 99999999) {
									sint_set(app, app.scr_hensu, 308, t);
									app.scr_flg[2] = 1;
								}
								else app.scr_flg[2] = 2;
								if(japan) app.code_put_work_str[0] = string.Format("{0} GOLD", s);
								else      app.code_put_work_str[0] = string.Format("费用：{0}金币", s);
								app.code_put_work[0] = 1;
							}
							else {
								// Other types give item item_base_tbl[p]+r with count s.
								q = item_base_tbl[p]+r;
								app.item_col_idx2 = item_icon_ptn_get(app, q);
								app.item_col_idx = 10+p;
								
								item_chk(app, q, 2);
								if(japan) app.code_put_work_str[0] = item_nam_tbl[q];
								else      app.code_put_work_str[0] = e_item_nam_tbl[q];
								app.code_put_work[0] = s;
							}
							app.scr_hensu[318] = (short)app.code_put_work[0];
							
							if(app.scr_flg[2] != 2) {
								snd_req_sub(app, 11, 1);
								
								r = app.eve_chr_num;
								u = get_map_item_num(app, app.scr_hensu[(int)SCR_WORK.HENSU_299], app.scr_hensu[(int)SCR_WORK.HENSU_300]);
								
								// t is the box's slot on this map. The opened bit t+1 is set in
								// the map's 32-bit word at 319 + map*2, only for slots below 30
								// and within the map's item count.
								t = r-app.tboxIdx+u;
								v = get_map_item_cnt(app, app.scr_hensu[(int)SCR_WORK.HENSU_299], app.scr_hensu[(int)SCR_WORK.HENSU_300]);
								if((t < 30)&&(v > 0)&&((r-app.tboxIdx) < v)) {
									sint_bit_set(app, app.scr_hensu, 319+(app.scr_hensu[(int)SCR_WORK.HENSU_299]<<1), 2, t+1, 1);
									Update_Counter(app, UNITY.ITEM_GET_NUM, 1);
									tbx_open_set(app, r);
									mini_map_point_set(app, app.gchr_x[r], app.gchr_y[r], app.gchr_atr_size_x[r], app.gchr_atr_size_y[r], -1);
								}
							}
							// The work slot gets the item number, or -1 for gold.
							app.scr_tbox_msg_flg = 1;
							b = q;
							set_scr_work(app, a, b);
						}
						app.scr_idx += 2;
						break;
					// Opcode 40 is a table lookup like opcode 4, but it stores the entry in work
					// slot a instead of jumping.
					case 40:
						a = get_scr_code(app, app.scr_idx, 2);
						f = get_scr_code(app, app.scr_idx+2, 2);
						b = get_scr_code(app, app.scr_idx+4, 2);
						q = get_scr_code(app, b, 1);
						f += (q * 2);
						b = get_scr_code(app, f, 2);
						set_scr_work(app, a, b);
						app.scr_idx += 6;
						break;
					// Opcode 41 copies parameter a into a work slot, only if that parameter
					// exists.
					case 41:
						a = get_scr_code(app, app.scr_idx, 1);
						
						if(app.makParCnt > a) {
							b = get_scr_code(app, app.scr_idx+2, 2);
							set_scr_work(app, b, app.makParDat[a]);
						}
						app.scr_idx += 4;
						break;
					// Opcode 42 starts the effect on its first run and then repeats until
					// disp_efe_ctrl reports the end. After that it skips its 10 operand bytes.
					case 42:
						a = get_scr_code(app, app.scr_idx, 1);
						
						if(app.efe_draw_flg == 0) {
							b = get_scr_code(app, app.scr_idx+2, 1);
							c = get_scr_code(app, app.scr_idx+4, 1);
							p = get_scr_code(app, app.scr_idx+6, 1);
							q = get_scr_code(app, app.scr_idx+8, 1);
							
							efe_set(app, a, b, c, p, q);
							
							app.scr_idx--;
							ret_ = 1;
						}
						else if(disp_efe_ctrl(app) == true) {
							app.scr_idx += 10;
							app.efe_draw_flg = 0;
						}
						else {
							app.scr_idx--;
							ret_ = 1;
						}
						break;
					// Opcode 45 plays a sound. 5555 takes the id from the first parameter, and ids
					// of 256 or more are ignored.
					case 45:
						a = get_scr_code(app, app.scr_idx, 1);
						if(a == 5555)  a = app.makParDat[0]&0xff;
						if(a < 256)    snd_req_sub(app, a, 1);
						app.scr_idx += 2;
						break;
					// Opcode 43 requests music; 9999 stops it instead.
					case 43:
						a = get_scr_code(app, app.scr_idx, 1);
						if(a == 9999) snd_stop(app, 0);
						else bgm_req(app, a);
						app.scr_idx += 2;
						break;
					case 44:
						app.scr_idx += 2;
						break;
					default:
						break;
				}
			}while((app.scr_msg_idx == -1)&&(ret_ == 0));
			// Flag 23 is cleared whenever the interpreter stops.
			app.scr_flg[23] = 0;
			ret_ = 0;
		}
		return(ret_);
	}
}
