/*
 * Resolves one battle action against one target slot and draws its results. btl_efe_draw branches
 * on app.btl_effect. Case 14 applies the item at app.have_item_list[app.itemIdx], reading that
 * item's row in item_effect_no_tbl. Cases 13 and 20 handle a weapon hit: they compute, draw and
 * total the damage, then apply equipment side effects. kyoutuu_stat_set is the shared helper for
 * stat drops and ailments, and jyogai_set takes a character out of the battle and fixes the side
 * counters. Most paths end by setting app.btl_pha to KEY_DIR_20, and the helpers pass results back
 * mainly through fields on app rather than return values.
 */
using UnityEngine;
using System.Timers;

public partial class gameSystem {
	// By item id: effect, target kind, effect bits, amount, skill, probability.
	int[][] item_effect_no_tbl = {
		new int[] { 8, 0, 1, 0, 0, 0 }, new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
		new int[6], new int[6],
	};

	/// <summary>
	/// Does its work only at set animation moments. Item effects run when app.btlaniTime is 0. Hit
	/// handling runs when btlaniTime is 0 or app.atk_hit_draw_flg2 is set. A slot index below
	/// shared_data.btl_ply_max is the player side, as jyogai_set counts it. Case 14 finds its item
	/// row through app.have_item_list[app.itemIdx], so both must be set before it runs.
	/// </summary>
	private void btl_efe_draw(GameLib app, int idx) {
		int x, y;
		
		int j;
		int _wait;
		int _prb;
		int _kai;
		int flg;
		int _add;
		int _dam;
		int k;
		// Base delay for damage popups. The hit path lengthens it, by 8 for emphasized hits and by
		// 14 before recoil draws, so later numbers appear after earlier ones.
		int animeTime = app.keep_atk_wait;
		// Skips all drawing only when every condition holds at once: btlemyTime is nonzero, the
		// acting character (queue front) is at or above btl_ply_max, the target idx is also at or
		// above it with no HP left, auto battle is off, and the saved setting at KEY_DIR_10 is
		// nonzero.
		if (app.btlemyTime != 0 && shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max && app.btl_chr_hp[idx] <= 0 && idx >= shared_data.btl_ply_max && !app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] != 0) {
			// exit func
			return;
		}
		
		x = shared_data.btl_chr_down_x[idx];
		y = shared_data.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);
		
		string _s;
		switch (app.btl_effect) {
		// Item use. Column 2 of the item's row is a bit set. In each if-else chain the first
		// matching bit wins, so an item with several bits gets only the earliest branch listed.
		case 14:
			if (app.btlaniTime == 0) {
				// Proceeds only when no buffered effect is linked: either battle_efe_idx is -1 or
				// that buffer slot's effect number is -1.
				if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1) {
					app.attack_hit_flg = true;
					// A target whose def entry is -1 gets no item effect. A zero popup is drawn
					// unless column 2 of the current skill row is 1.
					if (app.btl_chr_def[idx] == -1) {
						if (skill_data_tbl[app.skillIdxSta][2] != 1) {
							dam_draw_req(app, idx, 0, 0, 10, 0);
						}
						app.btl_pha = KEY_DIR_20; // 32
					} else if (app.btl_chr_hp[idx] > 0) {
						app.dam_draw_position = 0;
						// A damage point of -1 marks a non-damage item. Items with the 4194304 bit
						// (ailment infliction) are excluded, so they always go to the damage-style
						// branches below.
						if (app.btl_damage_point == -1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 4194304) == 0) {
							app.btl_pha = KEY_DIR_20; // 32
							// The revival bit does nothing for a living target, but it still
							// blocks every later branch and picks the KEY_DIR_10 sound below.
							if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) {
								// revival
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 4096) != 0) {
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								para_chg_dat_set(app, idx, _kai, 0, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
								// 攻撃力が増加した
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8192) != 0) {
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								para_chg_dat_set(app, idx, _kai, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
								// 魔法攻撃力が増加した
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 16384) != 0) {
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								para_chg_dat_set(app, idx, _kai, 0, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
								// 防御力が増加した
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 32768) != 0) {
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								para_chg_dat_set(app, idx, _kai, 0, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
								// 魔法防御力が増加した
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8388608) != 0) {
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								para_all_up_set(app, idx, _kai, 0);
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 262144) != 0) {
								btl_chr_flg_set(app, idx, 16384);
								stat_counter_set(app, idx, 14, 4, 6);
								app.btl_pha = KEY_DIR_20; // 32
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 131072) != 0) {
								btl_chr_flg_set(app, idx, 8192);
								stat_counter_set(app, idx, 7, 4, 6);
								app.btl_chr_flg2[idx] &= -16385; // 0xFFFFBFFF
								app.btl_pha = KEY_DIR_20; // 32
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 65536) != 0) {
								// Raises the shared rare_percentage_up by KEY_DIR_13 and caps it
								// at 100, so repeated uses can never push it past 100.
								app.rare_percentage_up += KEY_DIR_13;
								if (app.rare_percentage_up > 100) {
									app.rare_percentage_up = 100;
								}
								btl_target_reset(app);
								// 宝箱出現率 % up
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 128) != 0) {
								// Column 3 goes in as the chance argument (rnd) of
								// kyoutuu_stat_set, with num 0. miss_flg 1 means a failed roll
								// draws a zero popup.
								kyoutuu_stat_set(app, idx, 14, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0) {
								kyoutuu_stat_set(app, idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2048) != 0) {
								// Column 3 picks the battle-wide bonus: 0 sets the SP flag, 1 the
								// gold flag, and any other value the experience flag.
								if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0) {
									app.btl_sp_up_flg = true;
								} else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1) {
									app.btl_gold_up_flg = true;
								} else {
									app.btl_exp_up_flg = true;
								}
								btl_target_reset(app);
							} else {
								// Items matching none of the bits above reset statuses, with
								// column 3 passed as the selector.
								btl_statu_reset(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
							}
							// Clears bit 0x10000000 on the character who used the item, whichever
							// branch ran.
							app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= -268435457; // 0xEFFFFFFF
							if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) {
								snd_req_sub(app, KEY_DIR_10, 1);
							} else {
								snd_req_sub(app, KEY_DIR_11, 1);
							}
						} else {
							// Bit 2 is a heal display. With bit 1 also set, a second number from
							// item_heal_hmp_add_tbl is drawn first. It is indexed by the item's
							// item_dat_tbl column 2 minus 14, so that column must be at least 14
							// for such items.
							if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2) != 0) {
								if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) != 0) {
									dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14], 0, 10, 0);
									app.dam_draw_position = 0;
									dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, 4);
								} else {
									dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, 0);
								}
								snd_req_sub(app, KEY_DIR_10, 1);
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_MOVE_END) != 0) {
								// Attack items reuse the current skill row. A column 2 of 3 scales
								// the damage by column 7 percent: 120 damage with column 7 at 150
								// gives 120*150/100 = 180, truncated toward zero. Other skill
								// types use damage mode 1.
								if (skill_data_tbl[app.skillIdxSta][2] != 1) {
									app.attack_hit_flg = true;
									if (skill_data_tbl[app.skillIdxSta][2] == 3) {
										app.btl_damage_point = btl_damage_get(app, shared_data.btl_act_que_tbl[0], idx, 0);
										app.btl_damage_point = app.btl_damage_point * skill_data_tbl[app.skillIdxSta][7] / 100;
									} else {
										app.btl_damage_point = btl_damage_get(app, shared_data.btl_act_que_tbl[0], idx, 1);
									}
									dam_draw_req(app, idx, app.btl_damage_point * -1, KEY_DIR_8, 14, 0);
									snd_req_sub(app, KEY_DIR_14, 1);
									app.dam_ani_time = 4;
									// Follow-up stat effects from skill columns 8 and 9 apply only
									// to targets whose def entry is not -1. Unless btl_esc_flg is
									// set, they also apply only to player-side targets. Each
									// effect waits 7 longer than the one before, so the first
									// starts at 7 and a second at 14.
									if (app.btl_chr_def[idx] != -1) {
										if (app.btl_esc_flg || idx < shared_data.btl_ply_max) {
											_wait = 7;
											if (skill_data_tbl[app.skillIdxSta][8] == 9) {
												kyoutuu_stat_set(app, idx, 9, 0, skill_data_tbl[app.skillIdxSta][11], _wait, 0);
												_wait += 7;
											} else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_1) {
												kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][11], _wait, 0);
												_wait += 7;
											} else if (skill_data_tbl[app.skillIdxSta][8] == 5) {
												kyoutuu_stat_set(app, idx, 5, skill_data_tbl[app.skillIdxSta][11] * -1, 0, _wait, 1);
												_wait += 7;
											} else if (skill_data_tbl[app.skillIdxSta][8] == 7) {
												kyoutuu_stat_set(app, idx, 7, skill_data_tbl[app.skillIdxSta][11] * -1, 0, _wait, 1);
												_wait += 7;
											}
											if (skill_data_tbl[app.skillIdxSta][9] == 6) {
												kyoutuu_stat_set(app, idx, 6, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1, 0, _wait, 1);
												_wait += 7;
											}
										}
									}
									// attack_hit_flg was set true above, but each kyoutuu_stat_set
									// call clears it and leaves its own outcome. If the last call
									// failed, a zero popup is drawn at delay 10.
									if (!app.attack_hit_flg) {
										dam_draw_req(app, idx, 0, 0, 10, 10);
									}
								}
							} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 4194304) != 0) {
								// The flag is cleared so btl_status_set can report success through
								// it. Column 3 is the ailment kind and column 5 its probability.
								// Kind 9 bypasses the side restriction.
								app.attack_hit_flg = false;
								_kai = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								_prb = item_effect_no_tbl[app.have_item_list[app.itemIdx]][5];
								if (app.btl_chr_def[idx] != -1) {
									if (app.btl_esc_flg || idx < shared_data.btl_ply_max || _kai == 9) {
										btl_status_set(app, idx, _kai, _prb);
									}
								}
								if (app.attack_hit_flg) {
									// On success each kind maps to its own counter slot: 11 to 4,
									// 10 to 2, 9 to 1 and KEY_DIR_1 to 5. Any other kind starts no
									// counter.
									if (_kai == 11) {
										stat_counter_set(app, idx, 4, 4, 6);
									} else if (_kai == 10) {
										stat_counter_set(app, idx, 2, 4, 6);
									} else if (_kai == 9) {
										stat_counter_set(app, idx, 1, 4, 6);
									} else if (_kai == KEY_DIR_1) {
										stat_counter_set(app, idx, 5, 4, 6);
									}
								} else {
									dam_draw_req(app, idx, 0, 0, 10, 0);
									app.btl_pha = KEY_DIR_20; // 32
								}
							} else {
								// Plain damage items draw the precomputed btl_damage_point as it
								// is.
								dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, 0);
								snd_req_sub(app, KEY_DIR_10, 1);
							}
							app.btl_pha = KEY_DIR_20; // 32
						}
					} else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) {
						revival_set(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
						app.btl_pha = KEY_DIR_20; // 32
						btl_msg_log_clear(app);
						app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= -268435457; // 0xEFFFFFFF
						snd_req_sub(app, KEY_DIR_10, 1);
					} else {
						dam_draw_req(app, idx, 0, 0, 10, 0);
						app.btl_pha = KEY_DIR_20; // 32
					}
				}
			}
			break;
		// Weapon hit. j is the striker and flg the target; by default the acting character at the
		// queue front hits idx.
		case 13:
		case 20:
			_wait = 0;
			j = shared_data.btl_act_que_tbl[0];
			flg = idx;
			// With other_flg bit 8 set the roles are swapped: the Attack_Target stored by an
			// earlier call strikes the acting character. The call returns early unless that
			// striker is btl_counter_use_idx.
			if ((app.other_flg & 8) != 0) {
				j = app.Attack_Target;
				flg = shared_data.btl_act_que_tbl[0];
				if (j != app.btl_counter_use_idx) {
					return;
				}
			}
			app.other_flg &= -513; // 0xFFFFFDFF
			// && binds tighter than ||, so this is true when either draw flag is set, or when a
			// non-player striker is at animation step 6.
			if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || j >= shared_data.btl_ply_max && app.btlaniTime == 6) {
				// Emphasized hits set the SYS_KEY_BUTTON_OFF bit in other_flg and call
				// vib_time_set with 3. A player striker's atk_critical_flg is consumed here, so it
				// applies once.
				if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[flg]) {
					app.other_flg |= SYS_KEY_BUTTON_OFF;
					vib_time_set(app, 3);
					if (j < shared_data.btl_ply_max && app.atk_critical_flg) {
						app.atk_critical_flg = false;
					}
				}
			}
			if (app.btlaniTime == 0 || app.atk_hit_draw_flg2) {
				// Percent threshold compared with srnd(app) % 100 by the random equipment effects
				// below.
				_prb = KEY_DIR_21; // 0x21
				app.btl_damage_point = btl_damage_get(app, j /* act */, flg /* tag */, 0);
				app.atk_dam_late = 1;
				// A missed hit, or a target with any bit of mask 17301504, takes 0 damage. A
				// landed hit always does at least 1, so only values above 1 go through the extra
				// checks.
				if (!app.nor_atk_hit_flg[flg] ||
				    (app.btl_chr_flg[flg] & 17301504) != 0) {
					app.btl_damage_point = 0;
				} else if (app.btl_damage_point <= 0) {
					app.btl_damage_point = 1;
				}
				if (app.btl_damage_point > 1) {
					app.btl_damage_point = nor_atk_dam_chk_chk(app, j, flg, app.btl_damage_point);
					// In swapped-role mode the damage is multiplied by 5 or 9 depending on the
					// striker's flags, so 40 becomes 200 or 360. The 9x path also tries status 9
					// at chance 70 and, only if that lands, status 8 at chance 200.
					if ((app.other_flg & 8) != 0) {
						if ((app.btl_chr_flg[j] & 2048) != 0) {
							app.btl_damage_point *= 5;
						} else if ((app.btl_chr_flg[j] & 65536) != 0) {
							app.btl_damage_point *= 9;
							app.attack_hit_flg = false;
							kyoutuu_stat_set(app, flg, 9, 0, 70, _wait + 6, 1);
							if (app.attack_hit_flg) {
								kyoutuu_stat_set(app, flg, 8, 0, 200, _wait + KEY_DIR_0, 1);
							}
						}
					}
					if (!app.nor_atk_hit_flg[flg] ||
					    (app.btl_chr_flg[flg] & 17301504) != 0) {
						app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
					}
				}
				// _kai 2 is the normal popup style. Style 6 marks an emphasized hit and delays the
				// popups after it by 8 more.
				_kai = 2;
				if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 ||
				    app.renkei_atk_clr_flg[j] ||
				    app.nor_atk_cri_flg[flg]) {
					_kai = 6;
					animeTime += 8;
				}
				// Equipment 105 and accessory 278 hand the damage to plu_hit_dam_set. With 278,
				// damage of 3 or less is zeroed first: 3 becomes 0, but 4 passes.
				if (chr_wep_chk(app, j, 105) != 0) {
					plu_hit_dam_set(app, flg, app.btl_damage_point, animeTime, 6, 1, j, _kai);
				} else {
					if (ace_soubi_chk(app, j, 278) != 0) {
						if (app.btl_damage_point > 3) {
							plu_hit_dam_set(app, flg, app.btl_damage_point, animeTime, 4, 1, j, _kai);
						} else {
							app.btl_damage_point = 0;
							plu_hit_dam_set(app, flg, app.btl_damage_point, animeTime, 4, 1, j, _kai);
						}
					} else {
						// Takes the value dam_draw_req_sub returns, negates it and records it in
						// all_damage_point. dam_keep_tbl sums the damage dealt to the target, and
						// over_kill_num counts each hit after which that sum has reached the
						// target's HP.
						app.btl_damage_point = dam_draw_req_sub(app, flg, app.btl_damage_point, animeTime, _kai);
						app.btl_damage_point *= -1;
						app.all_damage_point = app.btl_damage_point;
						if (app.btl_damage_point != 0) {
							app.dam_keep_tbl[flg] += app.btl_damage_point;
							if (app.btl_chr_hp[flg] <= app.dam_keep_tbl[flg]) {
								app.over_kill_num[flg]++;
							}
							skl_combo_num_add(app, j);
						}
					}
					// The extra hit below overwrites btl_damage_point, so the main hit's value is
					// kept here and put back afterwards for the code that follows.
					int origin_damage = app.btl_damage_point;
					// fa_tuika_dam_flg is a one-shot request. It is cleared even when the main
					// damage is 0, and in that case no extra hit happens.
					if (app.fa_tuika_dam_flg) {
						app.fa_tuika_dam_flg = false;
						if (app.btl_damage_point != 0) {
							app.other_flg &= -257;
							app.renkei_atk_clr_flg[j] = false;
							app.btl_damage_point = btl_damage_get(app, j, flg, 1);
							// dam_draw_position cycles from 0 to 6 so successive popups use
							// different offsets; 6 plus 1 wraps back to 0.
							app.dam_draw_position++;
							if (app.dam_draw_position >= 7) {
								app.dam_draw_position = 0;
							}
							
							// The extra hit's number is delayed by animeTime + 117, so it appears
							// well after the main number.
							dam_draw_req_sub(app, flg, app.btl_damage_point, animeTime + 7 + 110, 0);
							
							if (app.btl_damage_point != 0) {
								app.dam_keep_tbl[flg] += app.btl_damage_point;
								if (app.btl_chr_hp[flg] <= app.dam_keep_tbl[flg]) {
									app.over_kill_num[flg]++;
								}
								if (app.btl_damage_point != 0 &&
								    app.btl_chr_def[flg] != -1 &&
								    skill_data_tbl[app.skillIdxSta][8] == 5) {
									kyoutuu_stat_set(app, flg, 5, skill_data_tbl[app.skillIdxSta][11]*-1, 0, animeTime + 5, 1);
									animeTime += 7;
								}
								skl_combo_num_add(app, j);
								// A target with the SYS_KEY_BUTTON_MOVE_END bit in flg2 gets the
								// sign bit set and a counter started, once per extra hit.
								if ((app.btl_chr_flg2[flg] & SYS_KEY_BUTTON_MOVE_END) != 0) {
									app.btl_chr_flg2[flg] |= int.MinValue;
									stat_counter_set(app, flg, KEY_DIR_3, 3, 3);
								}
							}
							app.attack_hit_flg = true;
						}
					}
					app.btl_damage_point = origin_damage; // restore
					app.dam_draw_position++;
					if (app.dam_draw_position >= 7) {
						app.dam_draw_position = 0;
					}
				}
				// Equipment side effects run only when btl_com_dat is 1.
				if (app.btl_com_dat == 1) {

					if (app.btl_damage_point != 0 &&
					    app.btlaniTime == 0 &&
					    chr_wep_chk(app, j, 84) != 0 &&
					    srnd(app) % 100 < _prb) {
						// The bonus is three times the last digit of the damage: 47 gives 7*3 =
						// 21, added to both combo counts. Each count is capped at 999.
						_add = app.btl_damage_point % 10 * 3;
						
						app.skl_combo_draw_num_sub += (short)_add;
						app.skl_combo_num += (short)_add;
						
						if (app.skl_combo_num > 999) {
							app.skl_combo_num = 999;
						}
						
						if (app.skl_combo_draw_num_sub > 999) {
							app.skl_combo_draw_num_sub = 999;
						}
						
						if (japan) {
							_s = string.Format(item_nam_tbl[84] + "の効果で{0}回コンボ数が増加！！", j);
						} else {
							_s = string.Format(e_item_nam_tbl[84] + "的效果发动，连击数增加！                                ", j);
						}
						
						btl_msg_log_set2(app, _s, KEY_DIR_13);
						
						app.attack_hit_flg = true;
						app.skl_combo_num_flg = true;
					}
					// Recoil-style draws on the striker. Equipment 82 draws a tenth of
					// all_damage_point in mode 1, so 95 gives 9. Equipment 102 or 180 draws half
					// in mode 0. Each result has a floor of 1, and 14 is added to the delay first
					// when btlaniTime is 0.
					if (app.all_damage_point != 0) {
						if (chr_wep_chk(app, j, 82) != 0) {
							_dam = app.all_damage_point / 10;
							if (_dam <= 0) {
								_dam = 1;
							}
							if (app.btlaniTime == 0) {
								animeTime += 14;
							}
							dam_draw_req(app, j, _dam, 1, 14, animeTime + 1);
						} else if (chr_wep_chk(app, j, 102) != 0 || chr_wep_chk(app, j, 180) != 0) {
							_dam = app.all_damage_point / 2;
							if (_dam <= 0) {
								_dam = 1;
							}
							if (app.btlaniTime == 0) {
								animeTime += 14;
							}
							dam_draw_req(app, j, _dam, 0, 14, animeTime + 1);
						} else if (srnd(app) % 100 < _prb) {
							if (chr_wep_chk(app, j, 122) != 0 && app.over_kill_num[flg] == 0) {
								_dam = app.all_damage_point / 2;
								if (_dam <= 0) {
									_dam = 1;
								}
								if (app.btlaniTime == 0) {
									animeTime += 14;
								}
								dam_draw_req(app, flg, _dam, 0, 14, animeTime + 1);
								if (japan) {
									btl_msg_log_set2(app, item_nam_tbl[122] + "の効果が発動してしまった", KEY_DIR_16);
								} else {
									btl_msg_log_set2(app, e_item_nam_tbl[122] + "的效果发动……                ", KEY_DIR_16);
								}
							} else if (chr_wep_chk(app, j, 143) != 0) {
								for (k = 0; k < shared_data.btl_ply_max; k++) {
									if (app.btl_chr_hp_write[k] > 0) {
										dam_draw_req(app, k, app.btl_chr_sp_write[k] * 3 / 10, 1, 14, animeTime + 1);
									}
								}
								item_kouka_msg_set(app, 143, 1);
							}
						}
					}
				}
				// On a living target that was hit, a striker with flg2 bit 134217728 adds a random
				// ailment. Otherwise a player-side striker clears attack_hit_flg.
				if (app.btl_chr_hp[flg] > 0) {
					if (app.nor_atk_hit_flg[flg] && app.btl_chr_def[flg] != -1) {
						if ((app.btl_chr_flg2[j] & 134217728) != 0) {
							rand_ijyou_set(app, flg);
						} else if (j < shared_data.btl_ply_max) {
							app.attack_hit_flg = false;
						}
					}
					app.dam_draw_position = 0;
				}
				// While strokes remain, the hit check is rolled again and stored in
				// nor_atk_hit_flg, so the next stroke uses that result. On the last stroke, flg2
				// bit 524288 calls renkei_dam_set instead.
				if (app.btlaniTime != 0) {
					app.dam_draw_position = 1;
					atk_hit_chk(app, j, flg, 1);
					app.nor_atk_hit_flg[flg] = app.attack_hit_flg;
				} else if ((app.btl_chr_flg2[j] & 524288) != 0 && app.btlaniTime == 0) {
					renkei_dam_set(app, flg);
				}
				// Stores the target for swapped-role mode on a later call. selUse gets its offset
				// into the non-player slots: flg 5 with btl_ply_max 3 gives 2.
				app.Attack_Target = (short)flg;
				if (flg >= shared_data.btl_ply_max) {
					app.selUse = flg - shared_data.btl_ply_max;
				}
			}
			// With btl_effect equal to KEY_DIR_1, the hit and miss sounds play for each drawn
			// stroke. Otherwise a miss marks the target with bit 0x20000000, which is cleared
			// again once btlaniTime reaches 0.
			if ( app.btl_effect == KEY_DIR_1) {
				if (app.nor_atk_hit_flg[flg]) {
					if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 ) {
						snd_req_sub(app, KEY_DIR_8, 1);
					}
				} else if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2) {
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			} else if (!app.nor_atk_hit_flg[flg]) {
				app.btl_chr_flg[flg] |= 536870912; // 0x20000000
			}
			// The last stroke plays the final hit or miss sound, skipped for KEY_DIR_1 since it
			// played per stroke, and moves the battle to phase KEY_DIR_20.
			if (app.btlaniTime == 0) {
				app.btl_chr_flg[flg] &= -536870913; // 0xDFFFFFFF
				if (app.btl_effect != KEY_DIR_1) {
					//打撃音;
					if (app.nor_atk_hit_flg[flg]) {
						snd_req_sub(app, KEY_DIR_7, 1);
						app.dam_ani_time = 4;
					} else {
						snd_req_sub(app, KEY_DIR_9, 1);
					}
				}
				app.btl_pha = KEY_DIR_20; // 32
			}
			break;
		}
	}

	/// <summary>
	/// Takes idx out of the battle: HP goes to zero, the slot leaves the action queue, and it is
	/// counted in btl_chr_death plus its side's own counter. For non-player slots btl_mst_max
	/// drops, and the front or back row count drops according to btl_chr_pos. btl_chr_pos must
	/// therefore match the row the slot was counted in.
	/// </summary>
	private void jyogai_set(GameLib app, int idx) {
		app.btl_chr_hp[idx] = 0;
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		if (idx < shared_data.btl_ply_max) {
			app.btl_ply_death++;
		} else {
			app.btl_mst_max--;
			if (shared_data.btl_chr_pos[idx] == 0) {
				// forward_position
				app.forward_cnt--;
			} else {
				// back_position
				app.back_cnt--;
			}
		}
		// Keeps only the bits in 129658880, clears the bits of the second mask, clears bits in
		// flg2, then sets 524288 on the slot.
		app.btl_chr_flg[idx] &= 129658880;
		app.btl_chr_flg[idx] &= -1111515137;
		app.btl_chr_flg2[idx] &= -1067265;
		app.btl_chr_flg[idx] |= 524288;
		app.bcombo_ply_flg = false;
		// The message depends on which side is acting: a queue front below btl_ply_max picks the
		// first wording in each language.
		if (shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max) {
			if (japan) {
				btl_msg_log_set2(app, "弾き飛ばした！", KEY_DIR_18);
			} else {
				btl_msg_log_set2(app, "打偏了！      ", KEY_DIR_18);
			}
		} else {
			if (japan) {
				btl_msg_log_set2(app, "弾き飛ばされた！", KEY_DIR_18);
			} else {
				btl_msg_log_set2(app, "打偏了！      ", KEY_DIR_18);
			}
		}
	}

	private void drain_dam_set(GameLib app, int wait, int mode) {
	}
	/// <summary>
	/// Applies one stat change or ailment of kind flg to tag. attack_hit_flg is cleared first, so
	/// after an ailment kind it tells the caller whether btl_status_set landed the effect. num is
	/// the change amount for kinds 4 to 7, and rnd is the chance for the ailment kinds. Unknown
	/// kinds do nothing beyond clearing the flag. On a miss, a zero popup is drawn after wait only
	/// when miss_flg is nonzero.
	/// </summary>
	private void kyoutuu_stat_set(GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg) {
		app.attack_hit_flg = false;
		int _r;
		// Kinds 4 to 7 share one pattern. The resistance argument is -50, softened to -25 for a
		// non-player target unless btl_esc_flg is set, and 5 replaces 8 when btl_com_dat is 8.
		if (flg == 4) {
			_r = -50;
			if (!app.btl_esc_flg && tag >= shared_data.btl_ply_max) {
				_r = -25;
			}
			if (app.btl_com_dat == 8) {
				para_chg_dat_set(app, tag, num, wait, 4, 5, 5, KEY_DIR_3, _r, miss_flg);
			} else {
				para_chg_dat_set(app, tag, num, wait, 4, 5, 8, KEY_DIR_3, _r, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		} else if (flg == 7) {
			_r = -50;
			if (!app.btl_esc_flg && tag >= shared_data.btl_ply_max) {
				_r = -25;
			}
			if (app.btl_com_dat == 8) {
				para_chg_dat_set(app, tag, num, wait, 7, 5, 5, KEY_DIR_6, _r, miss_flg);
			} else {
				para_chg_dat_set(app, tag, num, wait, 7, 5, 8, KEY_DIR_6, _r, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		} else if (flg == 6) {
			_r = -50;
			if (!app.btl_esc_flg && tag >= shared_data.btl_ply_max) {
				_r = -25;
			}
			if (app.btl_com_dat == 8) {
				para_chg_dat_set(app, tag, num, wait, 6, 5, 5, KEY_DIR_5, _r, miss_flg);
			} else {
				para_chg_dat_set(app, tag, num, wait, 6, 5, 8, KEY_DIR_5, _r, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		} else if (flg == 5) {
			_r = -50;
			if (!app.btl_esc_flg && tag >= shared_data.btl_ply_max) {
				_r = -25;
			}
			if (app.btl_com_dat == 8) {
				para_chg_dat_set(app, tag, num, wait, 5, 5, 5, KEY_DIR_4, _r, miss_flg);
			} else {
				para_chg_dat_set(app, tag, num, wait, 5, 5, 8, KEY_DIR_4, _r, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		} else if (flg == 11) { // syousin
			// Ailment kinds pass rnd as the chance. On success, kinds 11 and 13 also set bit
			// 262144 on the target and start counter 4 or 5.
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				app.btl_chr_flg[tag] |= 262144;
				stat_counter_set(app, tag, 4, 5, 8);
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		} else if (flg == 13) { // seijyou
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				app.btl_chr_flg[tag] |= 262144;
				stat_counter_set(app, tag, 5, 5, 8);
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		} else if (flg == 10) { // tedasi
			// When btl_com_dat is 8, the counter arguments become 4, 4 instead of 5, 8 (or 5, 5
			// for kinds 14 and 8).
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				if (app.btl_com_dat == 8) {
					stat_counter_set(app, tag, 2, 4, 4);
				} else {
					stat_counter_set(app, tag, 2, 5, 8);
				}
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		} else if (flg == 9) { // mazyutsu
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				stat_counter_set(app, tag, 1, 5, 8);
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		} else if (flg == 14) { // buccou
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				// If the bit checked for this kind (0x100 for kind 14, 0x4000 for kind 8) is
				// already set, both bits (mask 0x4100) are cleared and the speed adjustment
				// returns to 0. Otherwise the adjustment becomes KEY_DIR_3 or -15 and a counter
				// starts.
				if ((app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON) != 0) { // 0x100
					app.btl_chr_stat[tag] &= -16641; // 0xFFFFBEFF
					app.btl_chr_add_agl2[tag] = 0;
				} else {
					app.btl_chr_add_agl2[tag] = KEY_DIR_3;
					if (app.btl_com_dat == 8) {
						stat_counter_set(app, tag, 0, 4, 4);
					} else {
						stat_counter_set(app, tag, 0, 5, 5);
					}
				}
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		} else if (flg == 8) { // ramoku
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg) {
				if ((app.btl_chr_stat[tag] & 16384) != 0) { // 0x4000
					app.btl_chr_stat[tag] &= -16641; // 0xFFFFBEFF
					app.btl_chr_add_agl2[tag] = 0;
				} else {
					app.btl_chr_add_agl2[tag] = -15;
					if (app.btl_com_dat == 8) {
						stat_counter_set(app, tag, 3, 4, 4);
					} else {
						stat_counter_set(app, tag, 3, 5, 5);
					}				
				}
			} else if (miss_flg != 0) {
				dam_draw_req(app, tag, 0, 0, 14, wait);
			}
		}
	}
}
