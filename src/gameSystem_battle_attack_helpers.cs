/*
 * Battle and field helpers for one part of the game system class: queuing the attacker's motion
 * for a normal attack, resolving its targets and rolling per-weapon bonus effects, resetting
 * per-action battle state, checking and snapshotting equipment, totalling stats with a cap,
 * counting treasure per map, tallying gold, and quick save/load of script variables.
 * nor_atk_tag_set fills btl_tag_set_tbl, rolls a hit on each target, and finally calls
 * nor_atk_act_set to queue the attacker's animation and movement. Many helpers address
 * app.scr_hensu by fixed offsets (269 + slot, 514/522/530 + slot for equipment), so these offsets
 * must agree across methods. ijyou_soubi_chk restores from the tables that chr_soubi_keep fills,
 * so the snapshot must be taken first.
 */
using UnityEngine;

// ゲームシステム

public partial class gameSystem {
	/// <summary>
	/// Indexes below btl_ply_max are party slots and the rest are enemies, offset by btl_ply_max.
	/// In auto battle the animation plays at double speed, and both wait and the movement frame
	/// counts are halved through speed_div. With integer division a wait of 7 becomes 3.
	/// </summary>
	private void nor_atk_act_set(GameLib app, int idx, int wait) {
		AnimationState anim;
		int speed_div = 1;
		if (idx < shared_data.btl_ply_max) {
			// The object index comes from scr_hensu[269 + idx]. When that object is null, auto
			// battle still halves the timing, so the queued requests stay in step with the
			// animation.
			if (GSYS.cobj_data_obj[app.scr_hensu[269 + idx]] != null) {
				anim = GSYS.cobj_data_obj[app.scr_hensu[269 + idx]].animation[anime_name_tbl[2]];
				anim.speed = 1f;
				if (app.btl_auto_flg) {
					anim.speed = 2f;
					speed_div = 2;
					wait /= 2;
				}
			} else if (app.btl_auto_flg) {
				speed_div = 2;
				wait /= 2;
			}
			// With a wait of zero the animation starts at once through btl_animation_req.
			// Otherwise btl_animation_req2 receives the delay.
			if (wait == 0) {
				btl_animation_req(app.scr_hensu[269 + idx], 2, 0.2f, 1);
			} else {
				btl_animation_req2(app, app.scr_hensu[269 + idx], 2, 0.2f, 1, wait);
			}
			// A slot holding the value 1 gets no lunge. Any other value steps 0.4 back along z and
			// then returns to a base z that is shifted by half of btl_chr_pos[idx].
			if (app.scr_hensu[269 + idx] != 1) {
				float pos_x = app.btl_chr_pos_dat[idx, 0];
				float pos_y = app.btl_chr_pos_dat[idx, 1];
				float pos_z = app.btl_chr_pos_dat[idx, 2] + shared_data.btl_chr_pos[idx] * 0.5f;
				// Two moves are queued, with modes 3 and 4: out, then back. Their frame counts are
				// divided by speed_div, so 10 becomes 5 in auto battle.
				btl_chr_trans_req_set(app, idx, new Vector3(pos_x, pos_y, pos_z - 0.4f), btl_cam_dat[11, 6], 3, 10 / speed_div);
				btl_chr_trans_req_set(app, idx, new Vector3(pos_x, pos_y, pos_z), btl_cam_dat[11, 6], 4, KEY_DIR_16 / speed_div);
			}
		} else {
			int emy_idx = idx - shared_data.btl_ply_max;
			if (GSYS.cobj_data_obj[8 + emy_idx] != null) {
				anim = GSYS.cobj_data_obj[8 + emy_idx].animation[emy_anime_name_tbl[3]];
				anim.speed = 1f;
				// Enemies get btlaniTime 6, or 3 in auto battle, whether or not their object
				// exists.
				app.btlaniTime = 6;
				if (app.btl_auto_flg) {
					app.btlaniTime = 3;
					anim.speed = 2f;
					speed_div = 2;
					wait /= 2;
				}
			} else {
				app.btlaniTime = 6;
				if (app.btl_auto_flg) {
					app.btlaniTime = 3;
					speed_div = 2;
					wait /= 2;
				}
			}
			// Enemies whose image number is KEY_DIR_8 stay in place. They play animation 3 on odd
			// turns or when bit 8 of other_flg is set, and animation 7 otherwise, and they get a
			// longer btlaniTime.
			if (app.btl_chr_img_no[idx] == KEY_DIR_8) {
				if (app.btl_chr_turn[idx] % 2 != 0 || (app.other_flg & 8) != 0) {
					btl_emy_animation_req(emy_idx, 3, 0.2f, 1);
				} else {
					btl_emy_animation_req(emy_idx, 7, 0.2f, 1);
				}
				app.btlaniTime = KEY_DIR_ANA_ALL;
				if (app.btl_auto_flg) {
					app.btlaniTime = KEY_DIR_13;
				}
			} else {
				btl_emy_animation_req(emy_idx, 3, 0.2f, 1);
				// Enemy areas start at 4, so subtracting 4 gives the area number that emy_pos_get
				// expects. Enemies step +0.4 on z, the opposite direction to party members.
				int area = shared_data.btl_chr_area[idx] - 4;
				float pos_x = emy_pos_get(app, idx, area, 0);
				float pos_y = emy_pos_get(app, idx, area, 1);
				float pos_z = emy_pos_get(app, idx, area, 2);
				btl_chr_trans_req_set(app, idx, new Vector3(pos_x, pos_y, pos_z + 0.4f), btl_cam_dat[11, 6], 3, 10 / speed_div);
				btl_chr_trans_req_set(app, idx, new Vector3(pos_x, pos_y, pos_z), btl_cam_dat[11, 6], 4, KEY_DIR_14 / speed_div);
			}
		}
	}

	/// <summary>
	/// Clears sound and target state and may redirect the target through konran_skl_tag_chk when
	/// status bit 8192 is set. It then picks a range from weapon checks, fills the target table
	/// with skl_target_set, and processes each target. Returns the target index, which may have
	/// been redirected.
	/// </summary>
	private int nor_atk_tag_set(GameLib app, int act_chr_idx, int tag_idx) {
		dam_sound_reset(app);
		snd_req_sound_reset();
		btl_target_reset(app);
		if ((app.btl_chr_stat[act_chr_idx] & 8192) != 0) {
			// The short cast truncates the result before it is widened back to int.
			tag_idx = (short)konran_skl_tag_chk(app, act_chr_idx, tag_idx, 0);
		}
		// The range weapons are checked on the character at the head of the action queue. The hit
		// checks and bonus weapons below use act_chr_idx.
		int act_chr = shared_data.btl_act_que_tbl[0];
		// The first matching weapon group sets the range. If no group matches, the range stays 0.
		int tag_range = 0;
		if (chr_wep_chk(app, act_chr, 83) != 0 || chr_wep_chk(app, act_chr, 104) != 0) {
			tag_range = 7;
		} else if (chr_wep_chk(app, act_chr, 107) != 0 || chr_wep_chk(app, act_chr, 125) != 0 || chr_wep_chk(app, act_chr, 167) != 0) {
			tag_range = KEY_DIR_0;
		} else if (chr_wep_chk(app, act_chr, 123) != 0 || chr_wep_chk(app, act_chr, 146) != 0) {
			tag_range = 4;
		}
		skl_target_set(app, tag_idx, tag_range);
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			int tag = app.btl_tag_set_tbl[i];
			// Entries of -1 in btl_tag_set_tbl are empty slots.
			if (tag == -1) {
				continue;
			}
			atk_hit_chk(app, act_chr_idx, tag, 0);
			// atk_hit_chk reports its result through the shared attack_hit_flg, so the result is
			// copied per target before the next call overwrites it.
			app.nor_atk_hit_flg[tag] = app.attack_hit_flg;
			if (!app.nor_atk_hit_flg[tag]) {
				continue;
			}
			// Effects are drawn only outside auto battle, outside the auto-change check, and when
			// sys_save[KEY_DIR_10] is 1. The bonus effects below and tag_req_wait_set use the same
			// condition.
			bool efe_draw = !app.btl_auto_flg_chg_chk_flg && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg;
			if (efe_draw) {
				app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, tag + 1);
			}
			// srnd % 100 below KEY_DIR_21 gives a KEY_DIR_21 percent chance. Weapon 106 takes
			// precedence over 147. The damage flag, message and sound are set even when the effect
			// is not drawn.
			if (srnd(app) % 100 < KEY_DIR_21) {
				if (chr_wep_chk(app, act_chr_idx, 106) != 0) {
					if (!app.btl_auto_flg_chg_chk_flg && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg) {
						int[] efe_pos = new int[3];
						efe_pos_set(app, tag, 0, efe_pos);
						app.battle_efe_idx = (short)effect_request(KEY_DIR_ASTER, efe_pos[0], efe_pos[1], efe_pos[2], tag + 1, 10, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
					}
					app.fa_tuika_dam_flg = true;
					item_kouka_msg_set(app, 106, 1);
					// skillIdxSta is overwritten here, and that value selects the sound passed to
					// efe_snd_req_sound.
					app.skillIdxSta = 59;
					efe_snd_req_sound(app.skillIdxSta, 10);
				} else if (chr_wep_chk(app, act_chr_idx, 147) != 0) {
					if (!app.btl_auto_flg_chg_chk_flg && shared_data.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg) {
						int[] efe_pos = new int[3];
						efe_pos_set(app, tag, 0, efe_pos);
						app.battle_efe_idx = (short)effect_request(KEY_DIR_26, efe_pos[0], efe_pos[1], efe_pos[2], tag + 1, 10, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
					}
					app.fa_tuika_dam_flg = true;
					item_kouka_msg_set(app, 147, 1);
					app.skillIdxSta = 65;
					efe_snd_req_sound(app.skillIdxSta, 10);
				}
			}
		}
		// The attacker's motion is queued with no wait, once every target has been processed.
		nor_atk_act_set(app, act_chr_idx, 0);
		return tag_idx;
	}

	/// <summary>
	/// Gives each targeted character on the same side as tag a staggered reaction wait. It does
	/// nothing when effects are hidden. Party areas run from 0 to btl_ply_max - 1 and enemy areas
	/// from 4 to 9. Targets get 0, 6, 12 and so on, in area order, and untargeted areas do not
	/// advance the counter. For example, targets in areas 4 and 6 get waits of 0 and 6.
	/// </summary>
	private void tag_req_wait_set(GameLib app, int tag) {
		if (app.btl_auto_flg_chg_chk_flg || shared_data.sys_save[KEY_DIR_10] != 1 || app.btl_auto_flg) {
			return;
		}
		int wait_time = 0;
		int area_start = 0;
		int area_end = shared_data.btl_ply_max;
		if (tag >= shared_data.btl_ply_max) {
			area_start = 4;
			area_end = 10;
		}
		for (int area = area_start; area < area_end; area++) {
			// An area with no character returns -1 and is skipped.
			int chr_idx = area_emy_idx_get(app, area);
			if (chr_idx == -1) {
				continue;
			}
			for (int i = 0; i < app.tag_set_idx_max; i++) {
				if (app.btl_tag_set_tbl[i] == chr_idx) {
					app.btl_req_wait_time[chr_idx] = (sbyte)wait_time;
					wait_time += 6;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 when the target may be switched to another character and 0 when it may not. For
	/// items (selBtl 3), bits 1769984 of the item's effect word block the switch. For skills
	/// (selBtl 1, 2 or 7) the checks run in order: self-side skills numbered 94 to 171 are blocked
	/// while at most one character lives; then the listed skl[8] values and target type 2 are
	/// blocked. Any other selBtl returns 1.
	/// </summary>
	private int tag_emy_chr_chg_chk(GameLib app) {
		int chg_ok = 1;
		if (app.selBtl == 3) {
			if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1769984) != 0) {
				chg_ok = 0;
			}
		} else if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 7) {
			short[] skl = skill_data_tbl[app.skillIdxSta];
			bool self_side = skl[3] == KEY_DIR_1 || skl[3] == KEY_DIR_3 || skl[3] == 11 || skl[3] == 8 || skl[3] == 6 || skl[2] == 1 && skl[3] == KEY_DIR_0;
			// A self-side skill that fails this test still goes on to the following checks.
			if (self_side && living_chr_get(app, 0) <= 1 && app.skillIdxSta >= 94 && app.skillIdxSta < 172) {
				chg_ok = 0;
			} else if (skl[8] == KEY_DIR_8 || skl[8] == 60 || skl[8] == 147 || skl[8] == 85 || skl[8] == 176 || skl[8] == 92 || skl[8] == 67 || skl[3] == 2 || skl[8] == 224 || skl[8] == 166 || skl[8] == 94 || skl[8] == 92 || skl[8] == KEY_DIR_25) {
				chg_ok = 0;
			} else if (skl[3] == 4 || skl[3] == 6 || skl[3] == 5) {
				chg_ok = 0;
				for (int i = 0; i < shared_data.btl_ply_max; i++) {
					if (shared_data.btl_chr_pos[i] == 0 && app.btl_chr_hp[i] > 0) {
						chg_ok = 1;
						break;
					}
				}
			}
		}
		return chg_ok;
	}

	/// <summary>
	/// For each of six slots, checks weapon ids against 70 to 189, armour ids against 190 to 249,
	/// and accessory ids against 250 to 301. A non-negative id outside its range is replaced by the
	/// kept value when that value is in range, and set to -1 otherwise. Negative ids are left
	/// unchanged.
	/// </summary>
	private void ijyou_soubi_chk(GameLib app) {
		for (int i = 0; i < 6; i++) {
			if (app.scr_hensu[514 + i] >= 0 && (app.scr_hensu[514 + i] < 70 || app.scr_hensu[514 + i] >= 190)) {
				if (app.keep_wep_tbl[i] < 70 || app.keep_wep_tbl[i] >= 190) {
					app.scr_hensu[514 + i] = -1;
				} else {
					app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
				}
			}
			if (app.scr_hensu[522 + i] >= 0 && (app.scr_hensu[522 + i] < 190 || app.scr_hensu[522 + i] >= 250)) {
				if (app.keep_amr_tbl[i] < 190 || app.keep_amr_tbl[i] >= 250) {
					app.scr_hensu[522 + i] = -1;
				} else {
					app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
				}
			}
			if (app.scr_hensu[530 + i] >= 0 && (app.scr_hensu[530 + i] < 250 || app.scr_hensu[530 + i] >= 302)) {
				if (app.keep_ace_tbl[i] < 250 || app.keep_ace_tbl[i] >= 302) {
					app.scr_hensu[530 + i] = -1;
				} else {
					app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
				}
			}
		}
	}

	/// <summary>
	/// Copies every equipment slot into the keep tables that ijyou_soubi_chk restores from.
	/// </summary>
	private void chr_soubi_keep(GameLib app) {
		for (int i = 0; i < 6; i++) {
			app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
			app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
			app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
		}
	}

	/// <summary>
	/// Sums three scr_hensu entries for one stat. Modes 0 and 2 read 474/562/928, modes 1 and 3
	/// read 490/570/936, mode 4 reads 498/586/952, and mode 5 reads 506/578/944. Modes 0 and 1 also
	/// add the equipped weapon or armour value. Every mode is capped at 9999 and negative sums are
	/// not clamped. Any other mode returns 0. For example, 3000 + 4000 + 2500 plus a weapon value
	/// of 600 gives 10100, which is capped to 9999.
	/// </summary>
	private int chr_full_para_get(GameLib app, int chr, int mode) {
		int para = 0;
		if (mode == 0 || mode == 2) {
			para = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr];
			// Checking for 70 or more skips an empty slot (-1). Weapon id 70 reads wep_str_tbl[0].
			if (mode == 0 && app.scr_hensu[514 + chr] >= 70) {
				para += wep_str_tbl[app.scr_hensu[514 + chr] - 70];
			}
		} else if (mode == 1 || mode == 3) {
			para = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[936 + chr];
			if (mode == 1 && app.scr_hensu[522 + chr] >= 190) {
				para += amr_def_tbl[app.scr_hensu[522 + chr] - 190];
			}
		} else if (mode == 4) {
			para = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[952 + chr];
		} else if (mode == 5) {
			para = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[944 + chr];
		}
		if (mode == 2 || mode == 3 || mode == 4 || mode == 5) {
			if (para > 9999) {
				para = 9999;
			}
		} else if (para > 9999) {
			para = 9999;
		}
		return para;
	}

	/// <summary>
	/// Passes fixed extra arguments of 0 and 100.
	/// </summary>
	private int sys_stat_ico_draw(GameLib app, int x, int y, int stat) {
		return sys_stat_ico_draw_sub(app, x, y, stat, 0, 100);
	}

	/// <summary>
	/// map_item_max_keep_tbl holds four pairs of place number and count. The first row that is free
	/// (0), matches tbox_pla_no, or, when tbox_pla_no is -1, matches the current place
	/// scr_hensu[260] gets the box. That row records the place and increments its count. If all
	/// four rows hold other places, nothing is recorded.
	/// </summary>
	private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx) {
		for (int i = 0; i < 4; i++) {
			if (app.map_item_max_keep_tbl[i][0] == 0 || app.map_item_max_keep_tbl[i][0] == tbox_pla_no || tbox_pla_no == -1 && app.map_item_max_keep_tbl[i][0] == app.scr_hensu[260]) {
				if (tbox_pla_no == -1) {
					tbox_pla_no = app.scr_hensu[260];
				}
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][1]++;
				break;
			}
		}
	}

	/// <summary>
	/// Returns 0 when the place is not in the table.
	/// </summary>
	private int map_item_max_get(GameLib app, int sav_pla_no) {
		int item_max = 0;
		for (int i = 0; i < 4; i++) {
			if (app.map_item_max_keep_tbl[i][0] == sav_pla_no) {
				item_max = app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		return item_max;
	}

	/// <summary>
	/// Resets per-action battle state for the actor at btl_act_que_tbl[0]. selBtl becomes the
	/// lowest bit from 0 to 6 set in btl_act_ring_ico: 0b1100 gives 2. If no bit is set, it stays
	/// 0.
	/// </summary>
	private void btl_data_ini(GameLib app) {
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;
		app.selBtl = 0;
		app.selBtlBk = 0;
		for (int i = 0; i <= 6; i++) {
			if (((1 << i) & app.btl_act_ring_ico) != 0) {
				app.selBtlBk = app.selBtl = i;
				break;
			}
		}
		app.other_flg = 0;
		app.btlemyTime = 0;
		// Bit 4 of the actor's btl_chr_flg skips turn counting, and combo play also skips it. Dead
		// enemies' death turns advance only when the actor is btl_ply_max + 1. Party actors add to
		// the gauge.
		if ((app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] & 4) == 0) {
			if (!app.bcombo_ply_flg) {
				app.btl_chr_turn[shared_data.btl_act_que_tbl[0]]++;
				if (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max) {
					if (shared_data.btl_act_que_tbl[0] == shared_data.btl_ply_max + 1) {
						for (int i = shared_data.btl_ply_max; i < app.btl_chr_max; i++) {
							if (app.btl_chr_hp[i] <= 0) {
								app.btl_chr_death_turn[i - shared_data.btl_ply_max]++;
							}
						}
					}
				} else {
					tr_gauge_add(app, 1);
				}
				app.btl_all_trun++;
			}
			// Combo counts are cleared unless skl_combo_num_flg is set. On the skip path they are
			// cleared only when the actor has changed.
			if (!app.skl_combo_num_flg) {
				app.skl_combo_num = 0;
				app.skl_combo_draw_num = 0;
				app.skl_combo_draw_num_sub = 0;
			}
		} else if (app.keep_act_chr_idx != shared_data.btl_act_que_tbl[0] && !app.skl_combo_num_flg) {
			app.skl_combo_num = 0;
			app.skl_combo_draw_num = 0;
			app.skl_combo_draw_num_sub = 0;
		}
		// Records the actor for the comparison made on the next call.
		app.keep_act_chr_idx = (sbyte)shared_data.btl_act_que_tbl[0];
		for (int i = 0; i < 4; i++) {
			app.kabau_chr_idx[i] = -1;
			app.renkei_atk_clr_flg[i] = false;
			app.btl_chr_ptn_cancel_cnt[i] = 0;
		}
		for (int i = 0; i < KEY_DIR_0; i++) {
			app.btl_chr_drain_damage[i] = 0;
			app.btl_chr_stat_chg_flg[i] = 0;
			app.btl_req_wait_time[i] = 0;
		}
		// Damage and overkill tallies survive combo play. During a combo, animation and text
		// timers are preset instead.
		if (!app.bcombo_ply_flg) {
			for (int i = 0; i < KEY_DIR_0; i++) {
				app.dam_keep_tbl[i] = 0;
				app.over_kill_num[i] = 0;
			}
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.skill_act_flg = false;
			app.bcombo_num_idx = 0;
		} else {
			app.btlaniTime = KEY_DIR_18;
			app.moji_time = KEY_DIR_18;
		}
		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.damage_wait = 0;
		app.sub_win_idx = 0;
		app.ran_move_tag_tbl_idx = -1;
		app.ran_move_mode = 0;
		app.btl_move_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;
		app.mov_chk_cnt = 0;
		app.efe_chk_cnt = 0;
		app.dice_set_num = 0;
		app.btlaniTime2 = -1;
		app.btl_shouhi_ep = 0;
		app.btl_shouhi_hp = 0;
		for (int i = 0; i < 6; i++) {
			app.steal_item_no[i] = -1;
			app.steal_msg[i] = string.Empty;
		}
		app.sys_win_tim = 0;
		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.sp_win_flg = 0;
		app.com_ani_wait = 0;
		app.rand_inori_no = 0;
		app.livera_draw_idx = 0;
		app.livera_chr_idx = 0;
		app.steal_msg_draw_idx = 0;
		app.steal_msg_idx = 0;
		app.keep_use_item_no = 0;
		app.keep_use_item_chr = 0;
		app.tate_fast_tag = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = 0;
		app.fa_tuika_dam_flg = false;
		app.btl_menu_flg = false;
		app.atk_auto_flg = false;
		app.kaiwa_flg = false;
		app.inferno_flg = false;
		app.esc_win_flg = false;
		app.death_set_flg = false;
		app.non_act_flg = false;
		app.mahi_sleep_flg = false;
		app.rand_dam_req_flg = false;
		app.dam_limit_flg = false;
		app.dam_ref_flg = false;
		app.heel_flg = false;
		app.non_pos_reset_flg = false;
		app.ran_dam_flg = false;
		app.nor_atk_heel_flg = false;
		app.tag_set_flg = false;
		app.rengeki_flg = false;
		app.nakama_kougeki_flg = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.trust_skill_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = shared_data.btl_act_que_tbl[0];
		app.item_show_mode = 0;
		app.skl_combo_num_flg = false;
		// Initialises the command menu for party actors. With bit 1073741824 of btl_chr_flg2 set,
		// the cursor is forced to 0.
		if (shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max) {
			if ((app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] & 1073741824) == 0) {
				sel_ctrl_init(app, 1, app.selBtl, 3);
			} else {
				sel_ctrl_init(app, 1, 0, 1);
				app.selBtlBk = 0;
			}
		}
		if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg) {
			btl_msg_log_clear(app);
		}
		for (int i = 0; i < 10; i++) {
			shared_data.one_draw_efe_idx[i] = -1;
		}
		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;
		app.btl_item_show_flg = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.senjyutu_efe_draw_flg = 0;
		app.btl_damage_sp_point = 0;
		app.death_fast_flg = false;
		app.hoshoku_flg = false;
		app.half_dam_hit_flg = false;
		app.ncall_idx = 0;
		app.bikubiku_flg = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.btl_com_roll_time = 0;
		app.btl_com_roll = 0;
		app.drain_cam_set_flg = false;
		app.yell_tag_keep = -1;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;
		snd_req_sound_reset();
	}

	/// <summary>
	/// Returns 0 only if a party slot holding chr has HP above 0. A chr that is not in the party
	/// counts as dead.
	/// </summary>
	private int chr_death_get(GameLib app, int chr) {
		int death = 1;
		for (int i = 0; i < shared_data.btl_ply_max; i++) {
			if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr) {
				death = 0;
				break;
			}
		}
		return death;
	}

	/// <summary>
	/// The draw type defaults to KEY_DIR_8, is replaced by a nonzero dam_flg, and is forced to 0
	/// for negative damage. An enemy with overkill that takes positive damage gets two requests: a
	/// KEY_DIR_7 request with 0, then the damage 4 frames later. The damage is negated for
	/// dam_draw_req, and that call's result is returned.
	/// </summary>
	private int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg) {
		int draw_type = KEY_DIR_8;
		if (dam_flg != 0) {
			draw_type = dam_flg;
		}
		if (app.over_kill_num[idx] != 0 && dam > 0 && idx >= shared_data.btl_ply_max) {
			dam_draw_req(app, idx, 0, KEY_DIR_7, 10, wait);
			dam = dam_draw_req(app, idx, -dam, KEY_DIR_8, 14, wait + 4);
		} else {
			if (dam < 0) {
				draw_type = 0;
			}
			dam = dam_draw_req(app, idx, -dam, draw_type, 14, wait);
		}
		return dam;
	}

	/// <summary>
	/// Tries several statuses through btl_status_set, which reports through attack_hit_flg, so the
	/// flag is cleared before each try. Mode 0 tries 9, 11, 8 and KEY_DIR_1; mode 2 tries 9, 11, 14
	/// and KEY_DIR_1; other modes try 11, 14 and KEY_DIR_1. Counters use minimum 5 and random 8 in
	/// mode 0, and 4 and 4 otherwise. The flag ends true if any try hit.
	/// </summary>
	private void all_stat_set(GameLib app, int idx, int mode, int rnd) {
		int hit = 0;
		int counter_min = 5;
		int counter_rnd = 8;
		if (mode != 0) {
			counter_min = 4;
			counter_rnd = 4;
		}
		app.attack_hit_flg = false;
		if (mode == 0 || mode == 2) {
			btl_status_set(app, idx, 9, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 1, counter_min, counter_rnd);
			}
		}
		app.attack_hit_flg = false;
		btl_status_set(app, idx, 11, rnd);
		if (app.attack_hit_flg) {
			hit = 1;
			stat_counter_set(app, idx, 4, counter_min, counter_rnd);
			app.btl_chr_flg[idx] |= 262144;
		}
		app.attack_hit_flg = false;
		// Bits 0x4100 are cleared every time, before the third status is tried.
		app.btl_chr_stat[idx] &= ~0x4100;
		if (mode == 0) {
			btl_status_set(app, idx, 8, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 3, counter_min, counter_rnd);
			}
		} else {
			btl_status_set(app, idx, 14, rnd);
			if (app.attack_hit_flg) {
				hit = 1;
				stat_counter_set(app, idx, 0, counter_min, counter_rnd);
			}
		}
		app.attack_hit_flg = false;
		btl_status_set(app, idx, KEY_DIR_1, rnd);
		if (app.attack_hit_flg) {
			hit = 1;
			stat_counter_set(app, idx, 5, counter_min, counter_rnd);
			app.btl_chr_flg[idx] |= 262144;
		}
		if (hit == 1) {
			app.attack_hit_flg = true;
		}
	}

	/// <summary>
	/// With an rnd percent chance, lowers four parameters by dat with staggered waits. The floor is
	/// -50, or -25 for enemies while btl_esc_flg is clear. attack_hit_flg is set only on success.
	/// </summary>
	private void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode) {
		if (srnd(app) % 100 < rnd) {
			int limit = -50;
			if (!app.btl_esc_flg && idx >= shared_data.btl_ply_max) {
				limit = -25;
			}
			int down = -dat;
			para_chg_dat_set(app, idx, down, wait, 4, 5, 8, KEY_DIR_3, limit, 1);
			para_chg_dat_set(app, idx, down, wait + 6, 5, 5, 8, KEY_DIR_4, limit, 1);
			para_chg_dat_set(app, idx, down, wait + KEY_DIR_0, 6, 5, 8, KEY_DIR_5, limit, 1);
			para_chg_dat_set(app, idx, down, wait + KEY_DIR_6, 7, 5, 8, KEY_DIR_6, limit, 1);
			app.attack_hit_flg = true;
		}
	}

	/// <summary>
	/// Raises the four parameters without a chance roll. The limit is KEY_DIR_ANA_ALL and the waits
	/// are staggered the same way.
	/// </summary>
	private void para_all_up_set(GameLib app, int idx, int dat, int wait) {
		para_chg_dat_set(app, idx, dat, wait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set(app, idx, dat, wait + 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_6, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
	}

	private int fly_down_chk(GameLib app, int idx) {
		return 1;
	}

	/// <summary>
	/// Returns 1 when btl_com_dat is 2 and either the flag bits or armour 213 apply. It also
	/// returns 1 when accessory 300 is equipped and the skill index is 172 or more, outside 246 to
	/// 266.
	/// </summary>
	private int ace_shade_chk(GameLib app, int idx) {
		int shade = 0;
		if (app.btl_com_dat == 2) {
			if ((app.btl_chr_flg[idx] & 17317888) != 0 || chr_amr_chk(app, idx, 213) != 0) {
				shade = 1;
			}
		}
		if (ace_soubi_chk(app, idx, 300) != 0 && app.skillIdxSta >= 172) {
			if (app.skillIdxSta < 246 || app.skillIdxSta > 266) {
				shade = 1;
			}
		}
		return shade;
	}

	private void btl_skl_act_req(GameLib app, int tag, int skl_idx) {
	}

	/// <summary>
	/// Gold at 308 is capped at 99999999, with no lower clamp. Spending adds its amount to the
	/// total at 1005, under the same cap.
	/// </summary>
	private void hen_gold_add(GameLib app, int gold) {
		sint_add(app, app.scr_hensu, 308, gold);
		if (sint_get(app, app.scr_hensu, 308) >= 99999999) {
			sint_set(app, app.scr_hensu, 308, 99999999);
		}
		if (gold < 0) {
			sint_add(app, app.scr_hensu, 1005, -gold);
			if (sint_get(app, app.scr_hensu, 1005) > 99999999) {
				sint_set(app, app.scr_hensu, 1005, 99999999);
			}
		}
	}

	/// <summary>
	/// Resets only negative stat modifiers to 0, then sets four status flags in mode 1.
	/// </summary>
	private void bad_stat_del(GameLib app, int idx) {
		if (app.btl_chr_add_agl[idx] < 0) {
			app.btl_chr_add_agl[idx] = 0;
		}
		if (app.btl_chr_add_str[idx] < 0) {
			app.btl_chr_add_str[idx] = 0;
		}
		if (app.btl_chr_add_def[idx] < 0) {
			app.btl_chr_add_def[idx] = 0;
		}
		if (app.btl_chr_add_mnd[idx] < 0) {
			app.btl_chr_add_mnd[idx] = 0;
		}
		btl_stat_flg_set(app, idx, KEY_DIR_4, 1);
		btl_stat_flg_set(app, idx, KEY_DIR_20, 1);
		btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
		btl_stat_flg_set(app, idx, 128, 1);
	}

	/// <summary>
	/// Copies 2000 flags and 2000 variables, then writes x, y and muki into the copy only.
	/// scr_hensu itself is unchanged, and the values are truncated to short.
	/// </summary>
	private void q_save(GameLib app, int x, int y, int muki) {
		for (int i = 0; i < 2000; i++) {
			app.mem_flg_q[i] = app.scr_flg[i];
		}
		for (int i = 0; i < 2000; i++) {
			app.mem_hensu_q[i] = app.scr_hensu[i];
		}
		app.mem_hensu_q[294] = (short)x;
		app.mem_hensu_q[295] = (short)y;
		app.mem_hensu_q[1110] = (short)muki;
	}

	/// <summary>
	/// Restores both arrays, including the position stored by q_save, and then calls load_set.
	/// </summary>
	private void q_load(GameLib app) {
		for (int i = 0; i < 2000; i++) {
			app.scr_flg[i] = app.mem_flg_q[i];
		}
		for (int i = 0; i < 2000; i++) {
			app.scr_hensu[i] = app.mem_hensu_q[i];
		}
		load_set(app, true);
	}
}
