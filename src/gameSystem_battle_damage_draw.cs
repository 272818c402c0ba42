/*
 * Shows queued battle number pop-ups each frame and applies their effects to the pending HP and SP
 * values. dam_draw walks every slot of req_dam_tbl and waits out the slot's delay. It then draws
 * the number or picture for the slot's kind and counts the slot's frame timer down. Counters, hit
 * animations, voices, the combo count and the HP or SP change run only on the slot's first shown
 * frame. These changes go into btl_chr_hp_write and btl_chr_sp_write, except for the kind 19 SP
 * bonus, which also writes btl_chr_sp. hako_break_chk is a separate check that starts a fixed
 * animation sequence when an enemy's data flags and state allow it.
 */
using UnityEngine;
using U = UtilFunc;

public partial class gameSystem
{
	/// <summary>
	/// The array has three rows of one entry each. dam_draw reads row 2 with btl_voi_boss_idx as
	/// the column, so that index must be 0 for the read to stay in range. The value read is a base,
	/// to which btl_voi_road_idx2 and srnd(app) % 3 are added.
	/// </summary>
	int[,] btl_boss_voi_start_tbl = { { 1900 }, { 1910 }, { 1920 } };	// per boss: attack, entry, hurt voice
	/// <summary>
	/// Each req_dam_tbl row is used as: [0] target battle index, [1] index passed to ace_soubi_chk,
	/// [2] kind, [3] frames left (-1 when idle), [4] delay frames, [5] ofsTbl pair index, [7]
	/// frames already shown (0 marks the first). req_dam_tbl_num holds the signed amount: negative
	/// is damage, positive is recovery.
	/// </summary>
	private void dam_draw(gameSystem.GameLib app)
	{
		int posX = 0;
		int posY = 0;
		int ofsX = 0;
		int ofsY = 0;
		// Bounce offsets read as popTbl[14 - frames left]: 14 frames left reads 0, 10 left reads
		// the peak of 30, and 0 left reads 0 again.
		sbyte[] popTbl = new sbyte[]
		{
			0,
			10,
			21,
			26,
			30,
			24,
			18,
			9,
			0,
			5,
			9,
			4,
			0,
			2,
			0
		};
		// Read as riseTbl[10 - frames left] for kinds 11 to 14, so those slots must start with at
		// most 10 frames left.
		sbyte[] riseTbl = new sbyte[]
		{
			-2,
			-4,
			1,
			6,
			13,
			20,
			28,
			36,
			48,
			55,
			62
		};
		// Holds x,y pairs chosen by req_dam_tbl[i][5], seven pairs for indices 0 to 6. For numbers
		// the x value is divided by 4 and scaled by digit count; pictures use it whole.
		sbyte[] ofsTbl = new sbyte[]
		{
			0,
			0,
			-40,
			18,
			48,
			-18,
			48,
			24,
			32,
			-18,
			-18,
			-20,
			40,
			8
		};
		// The offset is zeroed while pop-ups are drawn and set to screen_ofx on exit.
		this.set_draw_ofs(0f, 0f);
		// Cleared here and set again by any active slot, so after the loop it tells whether any
		// pop-up remains.
		app.draw_dam_num_chk = false;
		for (int i = 0; i < (int)app.dam_req_idx_max; i++)
		{
			// A slot is active only when it has a target and its frame counter is not -1.
			if (app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1)
			{
				app.draw_dam_num_chk = true;
				// A target already at 0 HP ends the slot at once without drawing. [0] is left as
				// is, but [3] = -1 keeps the slot out of later frames.
				if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0)
				{
					// A nonzero [4] is a start delay, spent one per frame before anything is
					// drawn. [3] and [7] do not move until it reaches 0.
					if (app.req_dam_tbl[i][4] == 0)
					{
						// Kind 9 draws nothing. It sets bit 512 of other_flg and empties the slot,
						// but still passes through the frame count below.
						if ((int)app.req_dam_tbl[i][2] == 9)
						{
							app.other_flg |= 512;
							app.req_dam_tbl[i][0] = -1;
							app.req_dam_tbl_num[i] = 0;
							app.req_dam_tbl[i][2] = 0;
						}
						else
						{
							// The screen point is the character's center plus its movement offset,
							// shifted by the battle scroll.
							posX = this.pos_x_get(app, (int)app.req_dam_tbl[i][0], this.shared_data.btl_chr_cen_x[(int)app.req_dam_tbl[i][0]] + this.shared_data.btl_chr_move_x[(int)app.req_dam_tbl[i][0]]) + this.shared_data.btl_scr_ofs_x;
							// Lifted by half the character's height times its first scale factor.
							// When bit 0x2000000 of btl_chr_flg2 is set, the unscaled half height
							// is used instead.
							posY = this.pos_y_get(app, (int)app.req_dam_tbl[i][0], this.shared_data.btl_chr_down_y[(int)app.req_dam_tbl[i][0]] + this.shared_data.btl_chr_move_y[(int)app.req_dam_tbl[i][0]]) - ((int)(app.btl_chr_height[(int)app.req_dam_tbl[i][0]] * app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0]) >> 1);
							if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 33554432) != 0)
							{
								posY = this.pos_y_get(app, (int)app.req_dam_tbl[i][0], this.shared_data.btl_chr_down_y[(int)app.req_dam_tbl[i][0]] + this.shared_data.btl_chr_move_y[(int)app.req_dam_tbl[i][0]]) - (app.btl_chr_height[(int)app.req_dam_tbl[i][0]] >> 1);
							}
							// The magnitude is what gets drawn; the sign of req_dam_tbl_num
							// chooses the branch below.
							int damage = (int)app.req_dam_tbl_num[i];
							if (damage < 0)
							{
								damage *= -1;
							}
							if (app.req_dam_tbl_num[i] < 0)
							{
								// Runs on every shown frame of the slot, not only the first, for
								// enemy targets of any kind but 22.
								if ((int)app.req_dam_tbl[i][2] != 22 && (int)app.req_dam_tbl[i][0] >= this.shared_data.btl_ply_max)
								{
									app.dam_bar_write_flg[(int)app.req_dam_tbl[i][0] - this.shared_data.btl_ply_max] = true;
									this.Update_Counter(app, 1103, damage);
								}
								int digits = this.kazu_keta_get(app, damage);
								// Example: [5] = 1 with 3 digits gives ofsX = -40 / 4 * 3 = -30
								// and ofsY = 18. The integer division happens before the multiply.
								ofsX = (int)(ofsTbl[app.req_dam_tbl[i][5] * 2] / 4 * digits);
								ofsY = (int)ofsTbl[app.req_dam_tbl[i][5] * 2 + 1];
								int colorType = 0;
								if ((int)app.req_dam_tbl[i][2] == 6)
								{
									colorType = 2;
								}
								// Kind 22 changes values but shows no number.
								if ((int)app.req_dam_tbl[i][2] != 22)
								{
									// Numbers under four digits, or any number in auto battle, use
									// the static bouncing draw. Longer numbers use
									// btl_kazu_ani_draw with slot i.
									if (digits < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg)
									{
										// Clamping to 14 keeps popTbl's index at 0 or more, and
										// [6] records the clamped length.
										if ((int)app.req_dam_tbl[i][3] > 14)
										{
											app.req_dam_tbl[i][3] = 14;
											app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
										}
										this.draw_btl_kazu_img(app, damage, 1, posX + ofsX, posY - 30 - (int)popTbl[14 - (int)app.req_dam_tbl[i][3]] + ofsY, colorType, 0, 0);
									}
									else
									{
										this.btl_kazu_ani_draw(app, i, posX + ofsX, posY + 5 + ofsY, digits, colorType, 0);
									}
								}
								// In auto battle, a slot at 2 frames left jumps to 0. The
								// decrement below then ends it this frame, so its last two frames
								// are skipped.
								if (app.btl_auto_flg && (int)app.req_dam_tbl[i][3] == 2)
								{
									app.req_dam_tbl[i][3] = 0;
								}
								// Everything in this block runs once, on the slot's first shown
								// frame.
								if (app.req_dam_tbl[i][7] == 0)
								{
									if (app.req_dam_tbl[i][0] < this.shared_data.btl_ply_max)
									{
										if ((int)app.req_dam_tbl[i][2] != 22)
										{
											this.Update_Counter(app, 1010, damage);
										}
										// scr_hensu[269 + index] gives the character number for a
										// party slot. Objects of type 6 play animation 7 in place.
										// Others play animation 4 and get two transform requests:
										// one moves z by half of btl_chr_pos plus 0.2, the other
										// back to half without the 0.2.
										if ((int)this.cobj_ani_type[app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]] == 6)
										{
											this.btl_animation_req(app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]], 7, 0.05f, 1);
										}
										else
										{
											this.btl_animation_req(app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]], 4, 0.05f, 1);
											this.btl_chr_trans_req_set(app, (int)app.req_dam_tbl[i][0], new UnityEngine.Vector3(app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 2] + this.shared_data.btl_chr_pos[(int)app.req_dam_tbl[i][0]] * 0.5f + 0.2f), this.btl_cam_dat[11, 6], 1, 0);
											this.btl_chr_trans_req_set(app, (int)app.req_dam_tbl[i][0], new UnityEngine.Vector3(app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_pos_dat[(int)app.req_dam_tbl[i][0], 2] + this.shared_data.btl_chr_pos[(int)app.req_dam_tbl[i][0]] * 0.5f), this.btl_cam_dat[11, 6], 3, 21);
										}
										int chrNo = app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]];
										// Character 3 uses character 6's voice entry when
										// party_col_chg_chk(app, 1) is nonzero.
										if (chrNo == 3 && this.party_col_chg_chk(app, 1))
										{
											chrNo = 6;
										}
										// Picks one of three voices from a row-5 base, offset by
										// btl_voi_road_idx2 and srnd(app) % 3.
										this.voice_req(this.btl_voi_start_tbl[5, chrNo * 2] + (int)app.btl_voi_road_idx2 + this.srnd(app) % 3);
									}
									else
									{
										this.btl_emy_animation_req((int)(app.req_dam_tbl[i][0] - this.shared_data.btl_ply_max), 6, 0.05f, 1);
										// A boss voice plays only when a boss voice index is set,
										// and either no boss number is set or this enemy's number
										// matches it.
										if (app.btl_voi_boss_idx != -1 && (app.btl_voi_boss_no == -1 || (int)app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - this.shared_data.btl_ply_max)] == (int)app.btl_voi_boss_no))
										{
											this.voice_req(this.btl_boss_voi_start_tbl[2, (int)app.btl_voi_boss_idx] + (int)app.btl_voi_road_idx2 + this.srnd(app) % 3);
										}
									}
									// Kinds 21, 8 and 18 do not add to the combo count.
									if ((int)app.req_dam_tbl[i][2] != 21 && (int)app.req_dam_tbl[i][2] != 8 && (int)app.req_dam_tbl[i][2] != 18)
									{
										app.skl_combo_draw_num_sub++;
										// The 999 cap applies before the +3 bonus, so the count
										// can reach 1002.
										if (app.skl_combo_draw_num_sub > 999)
										{
											app.skl_combo_draw_num_sub = 999;
										}
										if (this.ace_soubi_chk(app, (int)app.req_dam_tbl[i][1], 284) != 0)
										{
											app.skl_combo_draw_num_sub += 3;
										}
										app.skl_combo_num_flg = true;
										// The record max and its counter update only while the
										// first queued actor is a party member.
										if (this.shared_data.btl_act_que_tbl[0] < this.shared_data.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub)
										{
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											this.Update_Counter(app, 1012, app.skl_combo_draw_num_max);
										}
									}
									// Kinds 1, 18 and 10 leave HP alone. A target whose pending HP
									// is already 0 or less is also skipped.
									if ((int)app.req_dam_tbl[i][2] != 1 && (int)app.req_dam_tbl[i][2] != 18 && (int)app.req_dam_tbl[i][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
										if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
										{
											// Kind 8 and targets passing non_death_chk stop at 1
											// HP. If the target dropping to 0 is the current
											// actor, bcombo_num_idx is set to bcombo_num_max.
											if ((int)app.req_dam_tbl[i][2] == 8 || this.non_death_chk(app, (int)app.req_dam_tbl[i][0]) != 0)
											{
												app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
											}
											else if (app.req_dam_tbl[i][0] == this.shared_data.btl_act_que_tbl[0])
											{
												app.bcombo_num_idx = app.bcombo_num_max;
											}
										}
									}
									else if ((int)app.req_dam_tbl[i][2] == 1 || (int)app.req_dam_tbl[i][2] == 18)
									{
										// Kinds 1 and 18 drain SP instead, floored at 0. A
										// negative kind 10 changes neither value.
										app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
										if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] < 0)
										{
											app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = 0;
										}
									}
								}
							}
							else if (app.req_dam_tbl_num[i] > 0)
							{
								// Recovery of kinds 1 and 10 shows SP in color 3; other kinds show
								// HP in color 1. Both rise 2 pixels per frame: 10 frames left
								// gives 0, 4 left gives 12.
								if ((int)app.req_dam_tbl[i][2] == 1 || (int)app.req_dam_tbl[i][2] == 10)
								{
									this.draw_btl_kazu_img(app, damage, 1, posX, posY - ((10 - (int)app.req_dam_tbl[i][3]) << 1), 3, 0, 0);
									if (app.req_dam_tbl[i][7] == 0)
									{
										app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
										if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
										{
											app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
										}
									}
								}
								else
								{
									this.draw_btl_kazu_img(app, damage, 1, posX, posY - ((10 - (int)app.req_dam_tbl[i][3]) << 1), 1, 0, 0);
									if (app.req_dam_tbl[i][0] >= this.shared_data.btl_ply_max && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.dam_bar_write_flg[(int)app.req_dam_tbl[i][0] - this.shared_data.btl_ply_max] = true;
									}
									// The max HP clamp after the branches bounds this addition.
									if (app.req_dam_tbl[i][7] == 0 && (int)app.req_dam_tbl[i][2] != 1 && (int)app.req_dam_tbl[i][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
									}
								}
							}
							else if ((int)app.req_dam_tbl[i][2] == 3)
							{
								// An amount of 0 shows a picture chosen by kind. Kind 3 uses
								// pattern 289, applies the ofsTbl pair whole and rises 4 per
								// frame.
								this.draw_ptn_sub(app, 289, posX - 110 + (int)ofsTbl[app.req_dam_tbl[i][5] * 2], posY + 8 - ((10 - (int)app.req_dam_tbl[i][3]) * 4) + (int)ofsTbl[app.req_dam_tbl[i][5] * 2 + 1], 65, 65, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 11)
							{
								// Kinds 11 to 14 share pattern 116, plus a second pattern 28 to
								// the left, both following riseTbl.
								this.draw_ptn_sub(app, 116, posX, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 62, 62, 0);
								this.draw_ptn_sub(app, 114, posX - 28, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 12)
							{
								this.draw_ptn_sub(app, 116, posX, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 62, 62, 0);
								this.draw_ptn_sub(app, 112, posX - 28, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 13)
							{
								this.draw_ptn_sub(app, 116, posX, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 62, 62, 0);
								this.draw_ptn_sub(app, 115, posX - 28, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 14)
							{
								this.draw_ptn_sub(app, 116, posX, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 62, 62, 0);
								this.draw_ptn_sub(app, 113, posX - 28, posY - (int)riseTbl[10 - (int)app.req_dam_tbl[i][3]], 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 15)
							{
								// Kinds 15 to 18 share pattern 117. Their y starts 30 above posY
								// and grows by 3 per frame, the opposite direction to the other
								// kinds.
								this.draw_ptn_sub(app, 117, posX, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 62, 62, 0);
								this.draw_ptn_sub(app, 114, posX - 28, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 16)
							{
								this.draw_ptn_sub(app, 117, posX, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 62, 62, 0);
								this.draw_ptn_sub(app, 112, posX - 28, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 17)
							{
								this.draw_ptn_sub(app, 117, posX, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 62, 62, 0);
								this.draw_ptn_sub(app, 115, posX - 28, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 18)
							{
								this.draw_ptn_sub(app, 117, posX, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 62, 62, 0);
								this.draw_ptn_sub(app, 113, posX - 28, posY - 30 + (10 - (int)app.req_dam_tbl[i][3]) * 3, 72, 72, 0);
							}
							else if ((int)app.req_dam_tbl[i][2] == 19)
							{
								this.draw_ptn_sub(app, 110, posX - 85 + (int)ofsTbl[app.req_dam_tbl[i][5] * 2], posY + 8 - ((10 - (int)app.req_dam_tbl[i][3]) * 3) + (int)ofsTbl[app.req_dam_tbl[i][5] * 2 + 1], 55, 55, 0);
								// On kind 19's last frame, if the first queued actor is a party
								// member, this calls tr_gauge_add with 1. It then adds a twentieth
								// of that actor's max SP, e.g. 10 for a max of 200, capped at max.
								// The result goes straight to btl_chr_sp and to scr_hensu[410 +
								// character number].
								if (app.req_dam_tbl[i][3] == 0 && this.shared_data.btl_act_que_tbl[0] < this.shared_data.btl_ply_max)
								{
									this.tr_gauge_add(app, 1);
									app.btl_chr_sp_write[(int)this.shared_data.btl_act_que_tbl[0]] += app.btl_chr_sp_max[(int)this.shared_data.btl_act_que_tbl[0]] / 20;
									if (app.btl_chr_sp_write[(int)this.shared_data.btl_act_que_tbl[0]] > app.btl_chr_sp_max[(int)this.shared_data.btl_act_que_tbl[0]])
									{
										app.btl_chr_sp_write[(int)this.shared_data.btl_act_que_tbl[0]] = app.btl_chr_sp_max[(int)this.shared_data.btl_act_que_tbl[0]];
									}
									app.btl_chr_sp[(int)this.shared_data.btl_act_que_tbl[0]] = app.btl_chr_sp_write[(int)this.shared_data.btl_act_que_tbl[0]];
									app.scr_hensu[410 + app.scr_hensu[269 + (int)this.shared_data.btl_act_que_tbl[0]]] = (short)((int)app.btl_chr_sp[(int)this.shared_data.btl_act_que_tbl[0]]);
								}
							}
							else
							{
								// Any other zero-amount kind uses pattern 288.
								this.draw_ptn_sub(app, 288, posX - 90 + (int)ofsTbl[app.req_dam_tbl[i][5] * 2], posY - ((10 - (int)app.req_dam_tbl[i][3]) * 2) + (int)ofsTbl[app.req_dam_tbl[i][5] * 2 + 1], 60, 60, 0);
							}
							// Every kind but 9 ends with pending HP kept between 0 and max, and
							// non_death_chk lifts 0 to 1.
							if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
							{
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 0;
								if (this.non_death_chk(app, (int)app.req_dam_tbl[i][0]) != 0)
								{
									app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
								}
							}
							if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
						}
						// [3] counts down and [7] counts up. Once [3] passes 0, the slot goes idle
						// and its six btl_dam_moji entries are reset.
						app.req_dam_tbl[i][3]--;
						app.req_dam_tbl[i][7]++;
						if (app.req_dam_tbl[i][3] < 0)
						{
							app.req_dam_tbl[i][3] = -1;
							app.req_dam_tbl[i][7] = 0;
							app.req_dam_tbl[i][4] = 0;
							for (int j = 0; j < 6; j++)
							{
								app.btl_dam_moji[i][j][0] = -1;
								app.btl_dam_moji[i][j][1] = -1;
								app.btl_dam_moji[i][j][2] = 0;
							}
						}
					}
					else
					{
						app.req_dam_tbl[i][4]--;
					}
				}
				else
				{
					app.req_dam_tbl[i][3] = -1;
					app.req_dam_tbl[i][6] = -1;
					app.req_dam_tbl[i][4] = 0;
				}
			}
		}
		// Stat change flags are cleared only once no pop-up is active, and only for characters
		// whose pending HP is above 0.
		if (!app.draw_dam_num_chk)
		{
			for (int k = 0; k < app.btl_chr_max; k++)
			{
				if (app.btl_chr_hp_write[k] > 0 && app.btl_chr_stat_chg_flg[k] != 0)
				{
					app.btl_chr_stat_chg_flg[k] = 0;
				}
			}
		}
		this.set_draw_ofs((float)screen_ofx, 0f);
	}

	/// <summary>
	/// Acts only on an enemy index whose monster_dat_tbl entry 5 has bit 256 and whose enemy number
	/// is 144 or more, and only while takara_op_end is false. Otherwise nothing changes.
	/// </summary>
	private void hako_break_chk(gameSystem.GameLib app, int idx)
	{
		if (idx >= this.shared_data.btl_ply_max && (app.monster_dat_tbl[idx - this.shared_data.btl_ply_max][5] & 256) != 0 && !app.takara_op_end && app.btl_emy_no[idx - this.shared_data.btl_ply_max] >= 144)
		{
			// Enemy slot 5 is animated, and battle index btl_ply_max + 5 is faded, whatever idx
			// is. Object 8 + enemy index belongs to idx itself.
			this.btl_emy_animation_req(5, 7, 0f, 0);
			if (GSYS.cobj_data_obj[8 + idx - this.shared_data.btl_ply_max] != null)
			{
				// wait00 is played directly, and act01 is then registered through obj_ani_end_set.
				GSYS.cobj_data_obj[8 + idx - this.shared_data.btl_ply_max].animation.Play("wait00");
			}
			this.obj_ani_end_set(app, 8 + idx - this.shared_data.btl_ply_max, "act01");
			this.btl_emy_animation_req(idx - this.shared_data.btl_ply_max, 7, 0f, 0);
			this.btl_chr_alpha_req_set(app, this.shared_data.btl_ply_max + 5, 0, 5, 10);
			// btl_chr_agl of idx takes takara_spd, takara_num restarts at 0, and
			// takara_op_ani_wait is set to 30.
			app.btl_chr_agl[idx] = app.takara_spd;
			app.takara_num = 0;
			app.takara_op_ani_wait = 30;
		}
	}
}
