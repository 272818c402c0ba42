/*
 * Draws one battle frame and advances the battle's per-frame timers and phase changes.
 * btl_char_disp builds a draw order of character indices in array2. Indices below
 * shared_data.btl_ply_max take the player branch and higher ones the enemy branch. It walks that
 * order twice: first to choose player poses, register tap areas and draw enemies, then to show or
 * hide the effect object attached to each character. After the 3D flush it overlays counters, HP
 * bars and target markers, and in btl_pha 4 or KEY_DIR_21 it steps attack, escape and effect
 * sequences that can move btl_pha on. Damage animation, animation timers, three screen-flash slots
 * and the tap-area delay tick last.
 */
using UnityEngine;

public partial class gameSystem
{
	// Tap area of each monster image: x and y offset, width, height.
	short[][] btl_mon_tap_aera_ofs_tbl = { new short[] { 0, 0, 120, 120 }, new short[] { 0, 0, 120, 120 }, new short[] { 0, 0, 140, 140 }, new short[] { 0, 0, 200, 200 } };
	/// <summary>
	/// Three independent flash slots. While cam_flush_flg is set for a slot, the screen is filled
	/// with cam_flush_col on every fourth tick of cam_flush_tim until cam_flush_num falls to zero.
	/// </summary>
	Color[] cam_flush_col = new Color[3];
	short[] cam_flush_num = new short[3];
	short[] cam_flush_tim = new short[3];
	/// <summary>
	/// Both draws and mutates state: many counters on app and this class are decremented here, so
	/// each call advances them by one frame.
	/// </summary>
	private void btl_char_disp(GameLib app)
	{
		int num;
		int num9;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num10 = 0;
		int num11 = 0;
		int num12 = 0;
		int num13 = 0;
		int num14 = 0;
		int num15 = 0;
		int num16 = 0;
		// num6 flips between 0 and 1 every tick and drives the one-pixel sideways shake applied to
		// hit players; num11 cycles 0..7 as sysTim grows.
		num6 = app.sysTim % 2;
		num11 = app.sysTim % 8;
		short[] array = new short[]
		{
			-2,
			-3,
			-4,
			-3,
			-2,
			-1,
			0,
			-1
		};
		short num17 = array[num11];
		// While the battle-end flag is set, sys_win_tim counts up each frame and wraps back to 0
		// on reaching KEY_DIR_4.
		if (app.btl_end_flg)
		{
			app.sys_win_tim++;
			if (app.sys_win_tim >= KEY_DIR_4)
			{
				app.sys_win_tim = 0;
			}
		}
		// Sets up 3D drawing in mode 1 before any g3d_req in this frame; draw3d_end and i3d_flush
		// run only after both character passes.
		this.gb_3d_init(app, 1);
		int num18 = 0;
		sbyte b = 0;
		// array2 holds the draw order and num18 its length, so it must have room for every queued
		// player and enemy.
		int[] array2 = new int[KEY_DIR_0];
		// Without fuiuchi_flg, enemies are queued first in area order 9,6,8,5,7,4, then players
		// from the highest index down. With it, players come first in ascending order and enemies
		// follow in area order 4,7,5,8,6,9. Example with three players and enemies in areas 4 and
		// 9: the normal order is [enemy in 9, enemy in 4, 2, 1, 0].
		if (!app.fuiuchi_flg)
		{
			// The area lookup only runs for several enemies or an escape; an enemy whose area is
			// none of the six listed values is never queued. With a single enemy and no escape,
			// index btl_ply_max is queued directly.
			if (app.btl_emy_max > 1 || app.btl_esc_flg)
			{
				short[] array3 = new short[]
				{
					9,
					6,
					8,
					5,
					7,
					4
				};
				while ((int)b < 6)
				{
					num = 0;
					while (num < app.btl_emy_max)
					{
						if ((int)shared_data.btl_chr_area[shared_data.btl_ply_max + num] == (int)array3[(int)b])
						{
							int num19 = num18;
							num18 = num19 + 1;
							array2[num19] = shared_data.btl_ply_max + num;
						}
						num++;
					}
					b += 1;
				}
			}
			else
			{
				int num19 = num18;
				num18 = num19 + 1;
				array2[num19] = shared_data.btl_ply_max;
			}
			num = shared_data.btl_ply_max - 1;
			while (num >= 0)
			{
				int num19 = num18;
				num18 = num19 + 1;
				array2[num19] = num;
				num--;
			}
		}
		else
		{
			for (num = 0; num < shared_data.btl_ply_max; num++)
			{
				int num19 = num18;
				num18 = num19 + 1;
				array2[num19] = num;
			}
			if (app.btl_emy_max > 1 || app.btl_esc_flg)
			{
				short[] array4 = new short[]
				{
					4,
					7,
					5,
					8,
					6,
					9
				};
				while ((int)b < 6)
				{
					num = 0;
					while (num < app.btl_emy_max)
					{
						if ((int)shared_data.btl_chr_area[shared_data.btl_ply_max + num] == (int)array4[(int)b])
						{
							int num19 = num18;
							num18 = num19 + 1;
							array2[num19] = shared_data.btl_ply_max + num;
						}
						num++;
					}
					b += 1;
				}
			}
			else
			{
				int num19 = num18;
				num18 = num19 + 1;
				array2[num19] = shared_data.btl_ply_max;
			}
		}
		// When the acting character (btl_act_que_tbl[0]) has the KEY_DIR_4 bit in btl_chr_flg2 and
		// yell_chr_del_flg is clear, the objects named in scr_hensu slots 273 and 274 are drawn at
		// 70% alpha; a slot value of -1 means nothing to draw.
		if ((app.btl_chr_flg2[(int)shared_data.btl_act_que_tbl[0]] & KEY_DIR_4) != 0 && !app.yell_chr_del_flg)
		{
			int[] array5 = new int[]
			{
				4,
				5
			};
			for (num = 0; num < 2; num++)
			{
				num10 = (int)app.scr_hensu[269 + array5[num]];
				if (num10 != -1)
				{
					this.g3d_col_set(KEY_DIR_24 + num10, new Color(1f, 1f, 1f, 0.7f));
					this.g3d_req(GSYS.cobj_data_obj[0 + num10]);
				}
			}
		}
		this.set_draw_ofs(0f, 0f);
		// First pass, in draw order. Players choose a pose pattern and register tap areas; enemies
		// are drawn through emy_draw_ptn_sub.
		for (int i = 0; i < num18; i++)
		{
			num = array2[i];
			if (num < shared_data.btl_ply_max)
			{
				bool drawn = false;
				// A player with bit 1048576 set is skipped entirely. non_draw_count[num][0] hides
				// the player while nonzero unless [1] is also nonzero. Each frame the player is
				// not drawn, [0] drops by one; each frame it is drawn, [1] drops by one.
				if ((app.btl_chr_flg[num] & 1048576) != 1048576)
				{
					if ((int)shared_data.non_draw_count[num][0] == 0 || shared_data.non_draw_count[num][1] != 0)
					{
						// With efe_chr_draw_flg set, the acting character is left out of this
						// pass.
						if (shared_data.efe_chr_draw_flg == 0 || (int)shared_data.btl_act_que_tbl[0] != num)
						{
							drawn = true;
							num5 = -1;
							num15 = (int)app.btl_chr_ptn[num];
							num12 = (int)app.scr_hensu[269 + num];
							num16 = (int)app.btl_chr_height[num];
							this.btl_chr_2d_pos_set(app, num, 0 + num12);
							// Screen position is pos_x_get/pos_y_get from the rest position plus
							// the horizontal scroll offset. Any move offset is added on top, but
							// flag bit 2 clears the move offsets first, so such a player stays at
							// rest.
							num2 = this.pos_x_get(app, num, (int)shared_data.btl_chr_down_x[num]) + shared_data.btl_scr_ofs_x;
							num3 = this.pos_y_get(app, num, (int)shared_data.btl_chr_down_y[num]);
							if ((app.btl_chr_flg[num] & 2) != 0)
							{
								shared_data.btl_chr_move_x[num] = 0;
								shared_data.btl_chr_move_y[num] = 0;
							}
							if ((int)shared_data.btl_chr_move_x[num] != 0 || (int)shared_data.btl_chr_move_y[num] != 0)
							{
								num2 += (int)shared_data.btl_chr_move_x[num];
								num3 += (int)shared_data.btl_chr_move_y[num];
							}
							num8 = 0;
							// num20 is the mode-1 damage check; mode 0 is checked separately for
							// the shake below.
							int num20 = this.dam_draw_now_chk(app, num, 1);
							sbyte later = 0;
							// A player being hit, outside the excluded cases, is lowered one pixel
							// and shifted left or right by one pixel on alternate ticks; later
							// then selects pose base+7.
							if (app.draw_dam_num_chk && ((int)shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max || (app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] & 8) == 0) && num20 == 0 && this.dam_draw_now_chk(app, num, 0) != 0 && (app.time_stop_flg == 0 || (int)shared_data.btl_act_que_tbl[0] != num))
							{
								later = 1;
								num3++;
								if (num6 == 1)
								{
									num2--;
								}
								else
								{
									num2++;
								}
							}
							// Pose selection for a living player: the first matching condition
							// wins. Most branches offset the base pattern num15 (+3, +7, +8, +9,
							// +10, +11); some leave num5 at the base and only move the player or
							// set a sound flag. If nothing matches, num5 becomes 0 and later2
							// hands control to btl_chr_ani_ctrl.
							if (app.btl_chr_hp[num] != 0)
							{
								num5 = num15;
								sbyte later2 = 0;
								if (app.btl_chr_ptn_chg[num] != -1)
								{
									num5 = (int)app.btl_chr_ptn_chg[num];
								}
								else if (num20 != 0)
								{
									num5 = num15 + 3;
								}
								else if ((app.btl_chr_flg[num] & 4) != 0 && (int)shared_data.btl_act_que_tbl[0] == num && app.btl_effect == KEY_DIR_3 && (app.btl_chr_flg[num] & 2) == 0)
								{
									num5 = num15 + 9;
								}
								else if ((int)later != 0)
								{
									num5 = num15 + 7;
								}
								else if ((app.btl_chr_flg[num] & 2) != 0)
								{
									this.btl_atk_snd_flg_set(app, num);
								}
								else if ((app.btl_chr_flg[num] & 134285313) != 0)
								{
									num5 = num15 + 3;
								}
								else if ((app.btl_chr_flg[num] & 268435456) != 0)
								{
									num5 = num15 + 9;
								}
								else if ((int)shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max && (app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] & 8) != 0)
								{
									// Slides the player sideways as btlaniTime counts down. At
									// btlaniTime 8 the offset is 0; at 5 it is 3 * KEY_DIR_13.
									num2 += KEY_DIR_13 * (8 - app.btlaniTime);
									app.ply_stat_draw_flg = 1;
								}
								else if (app.btl_end_flg)
								{
									num5 = num15;
									num5 = num15 + 11;
								}
								else if ((app.btl_chr_flg[num] & 536870912) != 0)
								{
									num2 += (int)app.btl_chr_width[num] / 2;
								}
								else if ((app.btl_chr_flg[num] & 4) != 0 && ((int)shared_data.btl_act_que_tbl[0] != num || !app.act_chr_flg || app.skill_eisyou_flg))
								{
									num5 = num15 + 8;
								}
								else if (((int)app.btl_chr_stat[num] & 15872) != 0 || (int)app.btl_chr_hp_max[num] / 5 > (int)app.btl_chr_hp[num] || ((int)app.btl_chr_stat[num] & 262144) != 0)
								{
									num5 = num15 + 10;
								}
								else
								{
									num5 = 0;
									later2 = 1;
								}
								int pos__x = num2;
								int pos__y = num3;
								num7 = 0;
								// The player's 3D object is queued whichever branch above was
								// taken.
								this.g3d_req(GSYS.cobj_data_obj[0 + num12]);
								if (later2 != 0)
								{
									this.btl_chr_ani_ctrl(app, num12);
								}
								this.nor_3d_init(app, 0);
								// Tap areas are registered only when none of the bits in 17301504
								// are set. In phase 6 every such player gets one. In phase 7 it
								// happens only for selBtl 1 or 2 with a skill whose column 3 is
								// KEY_DIR_3 or 14. The rectangle is centred on num2 with its
								// bottom at num3. Example: width 80 and height 120 at (400, 500)
								// give x 360, y 380, 80 by 120.
								if ((app.btl_chr_flg[num] & 17301504) == 0)
								{
									if ((int)app.btl_pha == 6)
									{
										this.sys_key_req(KEY_DIR_0 + num, num2 - ((int)app.btl_chr_width[num] >> 1), num3 - (int)app.btl_chr_height[num], (int)app.btl_chr_width[num], (int)app.btl_chr_height[num], 1, 2);
									}
									else if ((int)app.btl_pha == 7 && (app.selBtl == 1 || app.selBtl == 2) && (this.skill_data_tbl[(int)app.skillIdxSta][3] == KEY_DIR_3 || this.skill_data_tbl[(int)app.skillIdxSta][3] == 14))
									{
										this.sys_key_req(KEY_DIR_0 + num, num2 - ((int)app.btl_chr_width[num] >> 1), num3 - (int)app.btl_chr_height[num], (int)app.btl_chr_width[num], (int)app.btl_chr_height[num], 1, 2);
									}
								}
							}
							else
							{
								// A player at 0 HP is drawn with colour 0 and pattern base plus
								// KEY_DIR_0. In phase 6 it gets a fixed 170x110 tap area, shifted
								// left by KEY_DIR_23 and up by 60.
								num5 = (int)app.btl_chr_ptn[num] + KEY_DIR_0;
								this.__setColor(app, 0);
								this.g3d_req(GSYS.cobj_data_obj[0 + num12]);
								app.trans_mode = 0;
								if ((int)app.btl_pha == 6)
								{
									this.sys_key_req(KEY_DIR_0 + num, num2 - ((int)app.btl_chr_width[num] >> 1) - KEY_DIR_23, num3 - 60, 170, 110, 1, 2);
								}
							}
							if ((int)shared_data.non_draw_count[num][1] != 0)
							{
								shared_data.non_draw_count[num][1] = (sbyte)(shared_data.non_draw_count[num][1] - 1);
							}
						}
					}
				}
				// drawn stays false for every skipped or hidden case, so [0] counts down only on
				// frames when the player is not drawn.
				if (!drawn && (int)shared_data.non_draw_count[num][0] != 0)
				{
					shared_data.non_draw_count[num][0] = (sbyte)(shared_data.non_draw_count[num][0] - 1);
				}
			}
			else
			{
				// Enemies use 2D slot 8 plus the enemy index. x is the rest x minus half the width
				// scaled by emy_draw_rate_get as a percentage, plus move, scroll and the table x
				// offset. Example: width 120 at rate 50 gives 60*50/100 = 30 subtracted.
				this.btl_chr_2d_pos_set(app, num, 8 + num - shared_data.btl_ply_max);
				num2 = (int)shared_data.btl_chr_down_x[num] - ((int)app.btl_chr_width[num] >> 1) * this.emy_draw_rate_get(app, num) / 100 + (int)shared_data.btl_chr_move_x[num] + shared_data.btl_scr_ofs_x + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][0];
				num3 = (int)shared_data.btl_chr_down_y[num] - (int)app.btl_chr_height[num] * this.emy_draw_rate_get(app, num) / 100 + (int)shared_data.btl_chr_move_y[num] + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][1] + KEY_DIR_12;
				// btl_chr_img_no must be 0..3, because btl_mon_tap_aera_ofs_tbl has four rows;
				// num21 and num22 widen the tap area by that row's size.
				int num21 = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][2];
				int num22 = (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][3];
				if ((int)app.btl_chr_hp[num] > 0)
				{
					num5 = (int)app.btl_chr_ptn[num];
					num4 = num3;
					// In phase 7 a targeted enemy skips this normal draw and is drawn later with
					// the pulsing highlight instead.
					if ((int)app.btl_pha != 7 || this.target_set_chk(app, num) != 1)
					{
						this.emy_draw_ptn_sub(app, num, num5, (int)app.btl_chr_img_idx[num], num2, num4, 0, 0);
					}
					// Target tap areas wait until tag_area_draw_wait has counted down to zero at
					// the end of this method.
					if ((int)app.btl_pha == 7 && (int)app.tag_area_draw_wait <= 0)
					{
						// An unscaled enemy's tap area sits at num2, lifted by pos_ofsz*90. A
						// scaled enemy's area grows by (scale-1) times its size and shifts back by
						// half that growth to stay centred. Example: scale 1.5 with width+num21 =
						// 200 adds 100, moves x left by 50 and gives width 300. big_emy_flg lifts
						// it a further 80.
						if ((double)app.btl_chr_scale[num, 0] <= 1.0)
						{
							this.sys_key_req(KEY_DIR_4 + (int)shared_data.btl_chr_area[num] - 4, num2, num3 - (int)(app.btl_chr_pos_ofsz[num] * 90f), (int)(app.btl_chr_width[num] + (short)num21), (int)(app.btl_chr_height[num] + (short)num22), 1, 2);
						}
						else
						{
							num7 = 0;
							if (app.big_emy_flg)
							{
								num7 = 80;
							}
							this.sys_key_req(KEY_DIR_4 + (int)shared_data.btl_chr_area[num] - 4, num2 - (int)((app.btl_chr_scale[num, 0] - 1f) * (float)((int)app.btl_chr_width[num] + num21)) / 2, num3 - (int)((app.btl_chr_scale[num, 1] - 1f) * (float)((int)app.btl_chr_height[num] + num22)) / 2 - (int)(app.btl_chr_pos_ofsz[num] * 90f) - num7, (int)app.btl_chr_width[num] + num21 + (int)((app.btl_chr_scale[num, 0] - 1f) * (float)((int)app.btl_chr_width[num] + num21)), (int)app.btl_chr_height[num] + num22 + (int)((app.btl_chr_scale[num, 1] - 1f) * (float)((int)app.btl_chr_height[num] + num22)), 1, 2);
						}
					}
					if ((int)app.btl_pha == 7 && this.target_set_chk(app, num) == 1)
					{
						int[] array6 = new int[]
						{
							0,
							1,
							2,
							1
						};
						// The highlight strength cycles 1,2,3,2 over eight ticks. Example: sysTim
						// 13 gives (13&7)>>1 = 2, array6[2] = 2, so emy_draw_add_cnt is 3. It is
						// reset to 0 right after so other draws are unaffected.
						app.emy_draw_add_cnt = (short)(array6[(app.sysTim & 7) >> 1] + 1);
						this.emy_draw_ptn_sub(app, num, num5, (int)app.btl_chr_img_idx[num], num2, num4, 0, 1);
						app.emy_draw_add_cnt = 0;
					}
					this.nor_3d_init(app, 0);
				}
				else if ((app.btl_chr_flg[num] & KEY_DIR_20) != 0)
				{
					num14 = (int)app.btldeathTime;
					num5 = (int)app.btl_chr_ptn[num];
					num4 = num3;
					if (app.double_atk_death_time >= 0)
					{
						app.btldeathTime = app.double_atk_death_time;
					}
					num7 = this.emy_draw_rate_get(app, num);
					app.tex_draw_mode = 1;
					if (app.btl_emy_no[num - shared_data.btl_ply_max] != 189 && app.btl_emy_no[num - shared_data.btl_ply_max] != 190 && app.btl_emy_no[num - shared_data.btl_ply_max] != 194 && app.btl_emy_no[num - shared_data.btl_ply_max] != 195)
					{
						this.emy_draw_ptn_sub(app, num, num5, (int)app.btl_chr_img_idx[num], num2, num4, 0, 0);
					}
					app.trans_mode = 0;
					// When the death timer runs out, bit 32 is cleared and every Transform under
					// the enemy's object moves to layer KEY_DIR_8, unless non_jaaku_mon_chk
					// returns nonzero or the object is null.
					if ((int)app.btldeathTime <= 0)
					{
						app.btl_chr_flg[num] &= -33;
						if (this.non_jaaku_mon_chk(app, num) == 0 && GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max] != null)
						{
							Transform[] componentsInChildren = GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max].GetComponentsInChildren<Transform>();
							num8 = componentsInChildren.Length;
							for (num9 = 0; num9 < num8; num9++)
							{
								componentsInChildren[num9].gameObject.layer = KEY_DIR_8;
							}
						}
						app.btldeathTime = 0;
					}
					// The double-attack timer drops by 1 per frame, or by 4 in auto battle. If
					// auto takes it below zero, the same death cleanup runs at once.
					if (app.double_atk_death_time >= 0)
					{
						app.double_atk_death_time--;
						if (app.btl_auto_flg)
						{
							app.double_atk_death_time -= 3;
							if (app.double_atk_death_time < 0)
							{
								app.btl_chr_flg[num] &= -33;
								if (this.non_jaaku_mon_chk(app, num) == 0 && GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max] != null)
								{
									Transform[] componentsInChildren2 = GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max].GetComponentsInChildren<Transform>();
									num8 = componentsInChildren2.Length;
									for (num9 = 0; num9 < num8; num9++)
									{
										componentsInChildren2[num9].gameObject.layer = KEY_DIR_8;
									}
								}
							}
						}
						app.btldeathTime = (sbyte)num14;
					}
					app.tex_draw_mode = 0;
				}
			}
			// While either reflect bit is set, btl_ref_draw_time counts down one per frame and
			// trans_mode is reset.
			if ((app.btl_chr_flg[num] & 8192) != 0 || (app.btl_chr_flg2[num] & 16384) != 0)
			{
				if (app.btl_ref_draw_time[num] != 0)
				{
					app.trans_mode = 0;
					app.btl_ref_draw_time[num]--;
				}
			}
		}
		// Outside the result screen the effect layer is drawn with draw_3d_flg and draw_counter
		// zeroed first and draw_counter zeroed again after.
		if (!app.btl_result_flg)
		{
			shared_data.draw_3d_flg = 0;
			this.draw_req_effect(3, 500);
			shared_data.draw_counter = 0;
		}
		// Second pass: a character's effect object follows its 3D object and is queued only while
		// flag bit 4 is set and the phase is neither 6 nor 7; otherwise deletion is requested.
		// Player effects are keyed by scr_hensu slot, enemy effects by enemy index.
		for (int i = 0; i < num18; i++)
		{
			num = array2[i];
			if (num < shared_data.btl_ply_max)
			{
				if (app.btl_efe_obj_id[(int)app.scr_hensu[269 + num]] != null)
				{
					if ((app.btl_chr_flg[num] & 4) != 0 && (int)app.btl_pha != 7 && (int)app.btl_pha != 6)
					{
						if (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + num]] != null)
						{
							app.btl_efe_obj_id[(int)app.scr_hensu[269 + num]].transform.position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + num]].transform.position;
						}
						this.g3d_req(app.btl_efe_obj_id[(int)app.scr_hensu[269 + num]]);
					}
					else
					{
						this.g3d_del_req(app.btl_efe_obj_id[(int)app.scr_hensu[269 + num]]);
					}
				}
			}
			else if (app.btl_efe_obj_id_emy[num - shared_data.btl_ply_max] != null)
			{
				if ((app.btl_chr_flg[num] & 4) != 0 && (int)app.btl_pha != 7 && (int)app.btl_pha != 6)
				{
					if (GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max] != null)
					{
						app.btl_efe_obj_id_emy[num - shared_data.btl_ply_max].transform.position = GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max].transform.position;
					}
					this.g3d_req(app.btl_efe_obj_id_emy[num - shared_data.btl_ply_max]);
				}
				else
				{
					this.g3d_del_req(app.btl_efe_obj_id_emy[num - shared_data.btl_ply_max]);
				}
			}
		}
		if (app.lboss_gokou_id != null)
		{
			this.g3d_req(app.lboss_gokou_id);
		}
		// btlemyTime counts down only while an enemy is acting or other_flg bit 8 is set.
		if (app.btlemyTime != 0 && ((int)shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max || (app.other_flg & 8) != 0))
		{
			app.btlemyTime--;
			if (app.btlemyTime == 0 && app.btl_com_dat == 1)
			{
				num = 0;
				while (num < app.tag_set_idx_max)
				{
					if (app.btl_tag_set_tbl[num] != -1)
					{
						num8 = (int)app.btl_tag_set_tbl[num];
						break;
					}
					num++;
				}
			}
		}
		// Target markers show in phase 7, or in phase 6 when skill column 11 is not -2 and column
		// 3 is not 2. Each targeted character's marker moves to its 3D object; enemy markers are
		// also scaled evenly by btl_efe_size_get. In every other phase all markers are hidden.
		if ((int)app.btl_pha == 7 || ((int)app.btl_pha == 6 && this.skill_data_tbl[(int)app.skillIdxSta][11] != -2 && (int)this.skill_data_tbl[(int)app.skillIdxSta][3] != 2))
		{
			for (num = 0; num < app.btl_chr_max; num++)
			{
				if (this.target_set_chk(app, num) != 0)
				{
					if (num < shared_data.btl_ply_max)
					{
						if (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + num]] != null)
						{
							app.btl_efe_obj_id_tag[num].transform.position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + num]].transform.position;
						}
					}
					else
					{
						if (GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max] != null)
						{
							app.btl_efe_obj_id_tag[num].transform.position = GSYS.cobj_data_obj[8 + num - shared_data.btl_ply_max].transform.position;
						}
						float num32 = this.btl_efe_size_get(app, num);
						app.btl_efe_obj_id_tag[num].transform.localScale = new Vector3(num32, num32, num32);
					}
					app.btl_efe_obj_id_tag[num].active = true;
				}
				else
				{
					app.btl_efe_obj_id_tag[num].active = false;
				}
			}
		}
		else
		{
			for (num = 0; num < app.btl_chr_max; num++)
			{
				app.btl_efe_obj_id_tag[num].active = false;
			}
		}
		// Ends the 3D pass opened by gb_3d_init; the counters, bars and numbers below are drawn
		// after this flush.
		this.draw3d_end();
		this.i3d_flush(app);
		// Player counter numbers appear only when the scroll has settled (btl_scr_ofs_x equals
		// btl_scr_ofs_x_sub), outside phases KEY_DIR_20, 4, 6 and 7 and the battle start movement,
		// and while the actor lacks flag bit 4.
		if ((int)app.btl_pha != KEY_DIR_20 && (int)app.btl_pha != 4 && !app.btl_start_mov && shared_data.btl_scr_ofs_x == shared_data.btl_scr_ofs_x_sub && (int)app.btl_pha != 6 && (int)app.btl_pha != 7 && (app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] & 4) == 0)
		{
			for (num = 0; num < shared_data.btl_ply_max; num++)
			{
				if ((app.btl_chr_flg[num] & 67108864) != 0 && (app.btl_chr_flg[num] & 18350080) == 0 && (int)shared_data.btl_chr_move_x[num] == 0 && (int)shared_data.btl_chr_move_y[num] == 0)
				{
					num2 = this.pos_x_get(app, num, (int)shared_data.btl_chr_down_x[num]) + shared_data.btl_scr_ofs_x;
					num3 = this.pos_y_get(app, num, (int)shared_data.btl_chr_down_y[num]);
					// The shown value is the limit minus the current counter in slot KEY_DIR_4.
					// Its x is pulled left 7 pixels per digit to centre it; for example, three
					// digits move it 21 left.
					num13 = (int)(app.btl_stat_chk_max_cnt[num][KEY_DIR_4] - app.btl_chr_stat_counter[num][KEY_DIR_4]);
					if (app.fuiuchi_flg)
					{
						num3 += 70;
					}
					else if (app.boss_cam_flg)
					{
						num3 -= KEY_DIR_28;
					}
					else if (app.big_emy_flg)
					{
						num3 -= KEY_DIR_ANA_ALL;
					}
					if ((int)app.scr_hensu[269 + num] == 5)
					{
						num3 -= KEY_DIR_13;
					}
					this.draw_kazu_img_sub(app, num13, 1, num2 - 7 * this.kazu_keta_get(app, num13), num3 - (int)app.btl_chr_height[num], KEY_DIR_28, KEY_DIR_28, 0, 1, KEY_DIR_1);
				}
			}
		}
		// Enemy overlays: in phase 7 the HP bar shows while a player acts or the enemy's bar flag
		// is set; otherwise the counter number appears under the same settled-scroll and phase
		// limits as for players.
		for (num = shared_data.btl_ply_max; num < app.btl_chr_max; num++)
		{
			if (!app.btl_start_mov && ((int)app.btl_chr_hp[num] > 0 || (app.btl_chr_flg[num] & KEY_DIR_20) != 0))
			{
				if ((int)app.btl_pha == 7)
				{
					if ((int)shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max || app.dam_bar_write_flg[num - shared_data.btl_ply_max])
					{
						this.emy_hp_bar_draw(app, num, shared_data.btl_chr_down_x[num], shared_data.btl_chr_down_y[num] - (int)(app.btl_chr_pos_ofsz[num] * 90f));
					}
				}
				else if ((app.btl_chr_flg[num] & 67108864) != 0 && (app.btl_chr_flg[num] & 1048576) == 0 && (int)app.btl_pha != KEY_DIR_20 && (int)app.btl_pha != 4 && shared_data.btl_scr_ofs_x == shared_data.btl_scr_ofs_x_sub && (int)app.btl_pha != 6 && (int)app.btl_pha != 7)
				{
					num2 = (int)shared_data.btl_chr_down_x[num] - ((int)app.btl_chr_width[num] >> 1) * this.emy_draw_rate_get(app, num) / 100 + (int)shared_data.btl_chr_move_x[num] + shared_data.btl_scr_ofs_x + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][0];
					num3 = (int)shared_data.btl_chr_down_y[num] - (int)app.btl_chr_height[num] * this.emy_draw_rate_get(app, num) / 100 + (int)shared_data.btl_chr_move_y[num] + (int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][1] + KEY_DIR_12;
					num13 = (int)(app.btl_stat_chk_max_cnt[num][KEY_DIR_4] - app.btl_chr_stat_counter[num][KEY_DIR_4]);
					// Adds half the tap-table width so the number centres over the enemy's tap
					// area.
					this.draw_kazu_img(app, num13, 1, num2 - 7 * this.kazu_keta_get(app, num13) + ((int)this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[num]][2] >> 1), num3, 0, 1);
				}
			}
		}
		// Target selection is drawn with no offset; set_draw_ofs then restores the screen_ofx
		// offset for the phase-specific drawing below.
		this.tag_sel_draw(app);
		this.set_draw_ofs(screen_ofx, 0f);
		// Phase 4 runs the current action's sequence, chosen by btl_effect.
		if ((int)app.btl_pha == 4)
		{
			switch (app.btl_effect)
			{
			// Counts btlaniTime down unless bikubiku_flg is set. At zero the phase becomes 5, or 2
			// when btl_ranaway_flg is set.
			case 24:
				if (app.btlaniTime != 0 && app.bikubiku_flg == 0)
				{
					app.btlaniTime = (sbyte)((int)app.btlaniTime - 1);
				}
				if ((int)app.btlaniTime <= 0)
				{
					if (!app.btl_ranaway_flg)
					{
						app.btl_pha = 5;
					}
					else
					{
						app.btl_pha = 2;
					}
				}
				break;
			// Once btl_acm_mov_wait is zero, a hit effect is drawn for each slot of
			// btl_tag_set_tbl that is not -1.
			case 13:
			case 14:
			case 20:
				if ((int)app.btl_acm_mov_wait == 0)
				{
					num3 = 0;
					for (num = 0; num < app.tag_set_idx_max; num++)
					{
						num2 = 0;
						if ((int)app.btl_tag_set_tbl[num] != -1)
						{
							// num15 keeps the previous Attack_Target; the spread loops restore
							// Attack_Target to it after each btl_efe_draw.
							num15 = (int)app.Attack_Target;
							num14 = (num11 = (int)(app.Attack_Target = (short)((int)app.btl_tag_set_tbl[num])));
							if ((app.other_flg & 8) != 0)
							{
								if (this.chr_wep_chk(app, (int)app.Attack_Target, 83) != 0 || this.chr_wep_chk(app, (int)app.Attack_Target, 104) != 0)
								{
									num16 = (int)shared_data.btl_act_que_tbl[0];
									// With other_flg bit 8, certain weapon checks repeat the
									// effect on other enemies. btl_act_que_tbl[0] is swapped to
									// each enemy and restored after the loop. The first set limits
									// it to the same column, where (area-4)%3 matches: areas 4 and
									// 7 both give 0, area 5 gives 1. The second covers all enemies
									// passing zen_tag_chk, the third only those with btl_chr_pos
									// 0.
									for (num4 = shared_data.btl_ply_max; num4 < app.btl_chr_max; num4++)
									{
										if ((int)(shared_data.btl_chr_area[num15] - 4) % 3 == (int)(shared_data.btl_chr_area[num4] - 4) % 3 && this.zen_tag_chk(app, num4) != 0)
										{
											shared_data.btl_act_que_tbl[0] = (short)num4;
											this.btl_efe_draw(app, num11);
											app.Attack_Target = (short)num15;
										}
									}
									shared_data.btl_act_que_tbl[0] = (short)num16;
									num2 = 1;
								}
								else if (this.chr_wep_chk(app, (int)app.Attack_Target, 107) != 0 || this.chr_wep_chk(app, (int)app.Attack_Target, 125) != 0 || this.chr_wep_chk(app, (int)app.Attack_Target, 167) != 0)
								{
									num16 = (int)shared_data.btl_act_que_tbl[0];
									for (num4 = shared_data.btl_ply_max; num4 < app.btl_chr_max; num4++)
									{
										if (this.zen_tag_chk(app, num4) != 0)
										{
											shared_data.btl_act_que_tbl[0] = (short)num4;
											this.btl_efe_draw(app, num11);
											app.Attack_Target = (short)num15;
										}
									}
									shared_data.btl_act_que_tbl[0] = (short)num16;
									num2 = 1;
								}
								else if (this.chr_wep_chk(app, (int)app.Attack_Target, 123) != 0 || this.chr_wep_chk(app, (int)app.Attack_Target, 146) != 0)
								{
									num16 = (int)shared_data.btl_act_que_tbl[0];
									for (num4 = shared_data.btl_ply_max; num4 < app.btl_chr_max; num4++)
									{
										if ((int)shared_data.btl_chr_pos[num4] == 0 && this.zen_tag_chk(app, num4) != 0)
										{
											shared_data.btl_act_que_tbl[0] = (short)num4;
											this.btl_efe_draw(app, num11);
											app.Attack_Target = (short)num15;
										}
									}
									shared_data.btl_act_que_tbl[0] = (short)num16;
									num2 = 1;
								}
							}
							if (num2 == 0)
							{
								this.btl_efe_draw(app, num11);
							}
							// num3 counts targets handled; with other_flg bit 8 it counts only the
							// counter user.
							if ((app.other_flg & 8) == 0 || (int)app.Attack_Target == (int)app.btl_counter_use_idx)
							{
								num3++;
							}
							if ((app.other_flg & 8) != 0 && (int)app.Attack_Target == (int)app.btl_counter_use_idx)
							{
								num11 = (int)shared_data.btl_act_que_tbl[0];
								int num23 = this.chr_wep_chk(app, num11, 83);
								int num24 = this.chr_wep_chk(app, num11, 104);
								int num25 = this.chr_wep_chk(app, num11, 107);
								int num26 = this.chr_wep_chk(app, num11, 123);
								int num27 = this.chr_wep_chk(app, num11, 125);
								int num28 = this.chr_wep_chk(app, num11, 146);
								int num29 = this.chr_wep_chk(app, num11, 167);
								if (num23 != 0 || num24 != 0 || num25 != 0 || num26 != 0 || num27 != 0 || num28 != 0 || num29 != 0)
								{
									app.Attack_Target = (short)num15;
									break;
								}
							}
						}
					}
					// With no target in counter mode, the first player with hp_write above 0
					// becomes both Attack_Target and counter user. Without counter mode the phase
					// ends in KEY_DIR_20.
					if (num3 == 0)
					{
						if ((app.other_flg & 8) != 0)
						{
							for (num = 0; num < shared_data.btl_ply_max; num++)
							{
								if ((int)app.btl_chr_hp_write[num] > 0)
								{
									app.Attack_Target = (app.btl_counter_use_idx = (short)num);
									break;
								}
							}
						}
						else
						{
							app.btl_pha = KEY_DIR_20;
							app.atk_hit_draw_flg = (app.atk_hit_draw_flg2 = false);
						}
					}
					else
					{
						app.atk_hit_draw_flg = (app.atk_hit_draw_flg2 = false);
					}
					// After effect 14 ends, the actor gets animation KEY_DIR_11, then KEY_DIR_1 if
					// it has status bits 16128 or HP under a fifth, else 1, and an end hook is
					// set.
					if (app.btl_effect == 14 && (int)app.btl_pha == KEY_DIR_20 && (app.other_flg & KEY_DIR_4) == 0)
					{
						this.btl_animation_req((int)app.scr_hensu[269 + (int)shared_data.btl_act_que_tbl[0]], KEY_DIR_11, 0.05f, 1);
						if (((int)app.btl_chr_stat[(int)shared_data.btl_act_que_tbl[0]] & 16128) != 0 || (int)app.btl_chr_hp[(int)shared_data.btl_act_que_tbl[0]] < (int)app.btl_chr_hp_max[(int)shared_data.btl_act_que_tbl[0]] / 5)
						{
							this.btl_animation_req((int)app.scr_hensu[269 + (int)shared_data.btl_act_que_tbl[0]], KEY_DIR_1, 0f, 2);
						}
						else
						{
							this.btl_animation_req((int)app.scr_hensu[269 + (int)shared_data.btl_act_que_tbl[0]], 1, 0f, 2);
						}
						this.obj_ani_end_set(app, KEY_DIR_10, 0 + (int)app.scr_hensu[269 + (int)shared_data.btl_act_que_tbl[0]], 3);
						break;
					}
					break;
				}
				// While waiting, the counter drops by one; on reaching zero, not_flip_cnt is set
				// to 2.
				app.btl_acm_mov_wait--;
				if (app.btl_acm_mov_wait == 0)
				{
					shared_data.not_flip_cnt = 2;
					break;
				}
				break;
			// Fades the escaping actor, or every living enemy when btl_all_esc_flg is set. Alpha
			// is 1 - (KEY_DIR_12 - btlaniTime)*2/24 (0.041666668 is 1/24), clamped at 0. Example:
			// six ticks elapsed gives 1 - 12/24 = 0.5. Flag bit 8 is set on each faded character.
			case 21:
				if (app.btlaniTime != 0)
				{
					float num30 = 1f - 0.041666668f * (float)((KEY_DIR_12 - (int)app.btlaniTime) * 2);
					if (num30 < 0f)
					{
						num30 = 0f;
					}
					if (!app.btl_all_esc_flg)
					{
						this.g3d_col_set_chr(app, (int)shared_data.btl_act_que_tbl[0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 1], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 2], num30, 0);
						app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] |= 8;
					}
					else
					{
						for (num = shared_data.btl_ply_max; num < app.btl_chr_max; num++)
						{
							if ((int)app.btl_chr_hp[num] > 0)
							{
								this.g3d_col_set_chr(app, num, (int)app.btl_chr_col[num, 0], (int)app.btl_chr_col[num, 1], (int)app.btl_chr_col[num, 2], num30, 0);
								app.btl_chr_flg[num] |= 8;
							}
						}
					}
				}
				else
				{
					// At zero the escaper is removed. Its area data, HP, flags and status are
					// cleared, and btl_chr_flg2 keeps only bits in 88081408. The forward or back
					// count drops by its btl_chr_pos, its queue entry is deleted, and btl_mst_max
					// drops by one.
					if (app.btlaniTime == 0)
					{
						if (!app.btl_all_esc_flg)
						{
							this.area_data_del(app, (int)shared_data.btl_act_que_tbl[0]);
							app.btl_chr_hp[(int)shared_data.btl_act_que_tbl[0]] = 0;
							app.btl_chr_hp_write[(int)shared_data.btl_act_que_tbl[0]] = 0;
							app.btl_chr_flg[(int)shared_data.btl_act_que_tbl[0]] = 0;
							app.btl_chr_flg2[(int)shared_data.btl_act_que_tbl[0]] &= 88081408;
							app.btl_chr_stat[(int)shared_data.btl_act_que_tbl[0]] = 0;
							app.btl_chr_alpha[(int)shared_data.btl_act_que_tbl[0]] = 0;
							this.g3d_col_set_chr(app, (int)shared_data.btl_act_que_tbl[0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 0], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 1], (int)app.btl_chr_col[(int)shared_data.btl_act_que_tbl[0], 2], 0f, 0);
							if ((int)shared_data.btl_chr_pos[(int)shared_data.btl_act_que_tbl[0]] == 0)
							{
								app.forward_cnt -= 1;
							}
							else
							{
								app.back_cnt -= 1;
							}
							this.btl_emy_pos_chg_chk(app);
							this.btl_que_chr_del(app, (int)shared_data.btl_act_que_tbl[0]);
							app.btl_mst_max -= 1;
							app.btl_chr_death++;
							// When the only enemies left are the takara_num ones, the phase
							// becomes 5 and other_flg gains KEY_DIR_4; this break skips the
							// bar-flag reset below. Otherwise the phase returns to 1.
							if (app.btl_mst_max - (int)app.takara_num == 0)
							{
								app.btl_pha = 5;
								app.other_flg |= KEY_DIR_4;
								break;
							}
							app.btl_pha = 1;
						}
						else
						{
							for (num = shared_data.btl_ply_max; num < app.btl_chr_max; num++)
							{
								if ((int)app.btl_chr_hp[num] > 0)
								{
									this.area_data_del(app, num);
									app.btl_chr_hp[num] = 0;
									app.btl_chr_hp_write[num] = 0;
									app.btl_chr_flg[num] = 0;
									app.btl_chr_flg2[num] &= 88081408;
									app.btl_chr_stat[num] = 0;
									if ((int)shared_data.btl_chr_pos[num] == 0)
									{
										app.forward_cnt -= 1;
									}
									else
									{
										app.back_cnt -= 1;
									}
									this.btl_emy_pos_chg_chk(app);
									this.btl_que_chr_del(app, num);
									app.btl_mst_max -= 1;
									app.btl_chr_death++;
									app.btl_chr_alpha[num] = 0;
									this.g3d_col_set_chr(app, num, (int)app.btl_chr_col[num, 0], (int)app.btl_chr_col[num, 1], (int)app.btl_chr_col[num, 2], 0f, 0);
								}
							}
							app.btl_pha = 5;
							app.btl_all_esc_flg = false;
							app.takara_op_end = true;
							app.takara_num = 0;
						}
						// Clears every enemy's damage-bar flag after an escape.
						for (num = shared_data.btl_ply_max; num < app.btl_chr_max; num++)
						{
							app.dam_bar_write_flg[num - shared_data.btl_ply_max] = false;
						}
						break;
					}
					break;
				}
				break;
			// While btl_moji_flg's low two bits are clear, skill_effect_draw_end runs for each
			// target and the last nonzero result is kept in num8. With no targets and no buff
			// effect running, the phase becomes KEY_DIR_20.
			default:
			{
				num3 = 0;
				if ((app.btl_moji_flg & 3) == 0)
				{
					num8 = (num9 = 0);
					num = 0;
					while (num < app.tag_set_idx_max)
					{
						if ((int)app.btl_tag_set_tbl[num] != -1)
						{
							num11 = (int)(app.Attack_Target = (short)((int)app.btl_tag_set_tbl[num]));
							num3 = this.skill_effect_draw_end(app, (int)app.Attack_Target);
							if (num3 != 0)
							{
								num8 = num3;
							}
							num9++;
						}
						num++;
					}
					if (num9 == 0 && (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1))
					{
						app.btl_pha = KEY_DIR_20;
					}
				}
				// That result picks the sound: 1 plays KEY_DIR_14, 2 plays KEY_DIR_10, 3 plays
				// KEY_DIR_11.
				if (num8 == 1)
				{
					this.snd_req_sub(app, KEY_DIR_14, 1);
				}
				else if (num8 == 2)
				{
					this.snd_req_sub(app, KEY_DIR_10, 1);
				}
				else if (num8 == 3)
				{
					this.snd_req_sub(app, KEY_DIR_11, 1);
				}
				num8 = (num3 = 0);
				break;
			}
			}
		}
		else if ((int)app.btl_pha == KEY_DIR_21)
		{
			// Phase KEY_DIR_21 draws drain changes on targets passing ace_shade_chk, ticks
			// btlaniTime when movement is done, and moves to KEY_DIR_20 once no target qualifies.
			num3 = 0;
			app.damage_wait = 0;
			for (num = 0; num < app.tag_set_idx_max; num++)
			{
				if ((int)app.btl_tag_set_tbl[num] != -1 && this.ace_shade_chk(app, (int)app.btl_tag_set_tbl[num]) == 0)
				{
					this.stat_chg_draw(app, (int)app.btl_tag_set_tbl[num], (int)app.btl_chr_drain_damage[(int)app.btl_tag_set_tbl[num]]);
					num3++;
				}
			}
			if (app.btl_move_wait <= 0)
			{
				app.btlaniTime = (sbyte)((int)app.btlaniTime - 1);
			}
			if (num3 == 0)
			{
				app.btl_pha = KEY_DIR_20;
			}
		}
		else
		{
			// In other phases, with the screen unscrolled, status icons are drawn if any of the
			// six stat_icon_draw_time entries is nonzero.
			if (shared_data.btl_scr_ofs_x == 0)
			{
				num = 0;
				while (num < 6 && (int)app.stat_icon_draw_time[num] == 0)
				{
					num++;
				}
				if (num != 6)
				{
					this.set_draw_ofs(0f, 0f);
					this.btl_stat_ptn_draw(app, 1);
					this.set_draw_ofs(screen_ofx, 0f);
				}
			}
		}
		// For each living character with a pending damage request, a reflected hit is traced back
		// to the actor, a hit sound plays on tick 3 (or 4 in auto), and resolving to a player
		// stops the animation.
		if ((int)app.dam_ani_time != 0)
		{
			this.gb_3d_init(app, 1);
			for (num = 0; num < app.btl_chr_max; num++)
			{
				if ((int)app.btl_chr_hp[num] > 0)
				{
					int num22;
					// num22 ends equal to dam_req_idx_max when no request names this character
					// with a nonzero amount or count.
					for (num22 = 0; num22 < (int)app.dam_req_idx_max; num22++)
					{
						if (num == (int)app.req_dam_tbl[num22][0] && ((int)app.req_dam_tbl[num22][2] != 0 || (int)app.req_dam_tbl_num[num22] != 0))
						{
							break;
						}
					}
					if (num22 != (int)app.dam_req_idx_max)
					{
						int num31 = num;
						if (this.reflect_chk(app, num31) != 0)
						{
							num31 = (int)shared_data.btl_act_que_tbl[0];
						}
						if (app.btl_com_dat != 1 && this.ace_shade_chk(app, num31) == 0 && ((int)app.dam_ani_time == 3 || (app.btl_auto_flg && (int)app.dam_ani_time == 4)))
						{
							this.snd_req_sub(app, KEY_DIR_14, 1);
						}
						if (num31 < shared_data.btl_ply_max)
						{
							app.dam_ani_time = 0;
						}
					}
				}
			}
			this.i3d_flush(app);
			if ((int)app.dam_ani_time != 0)
			{
				app.dam_ani_time = (sbyte)((int)app.dam_ani_time - 1);
			}
			if (app.btl_auto_flg)
			{
				app.dam_ani_time = 0;
			}
		}
		// In phases 4 and KEY_DIR_18, atk_btl_wait must reach zero before btlaniTime ticks. During
		// kaiwa, auto doubles the speed, and once 10 ticks have passed since startbtlaniTime a
		// select press or a negative time ends it. Example: start 60, now 50, select pressed gives
		// 0.
		if (((int)app.btl_pha == 4 || (int)app.btl_pha == KEY_DIR_18) && (app.btlemyTime == 0 || (int)shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max || (int)app.btl_effect != KEY_DIR_12 || app.btl_auto_flg))
		{
			if (app.atk_btl_wait != 0)
			{
				app.atk_btl_wait--;
			}
			else
			{
				if ((int)app.btlaniTime > 0 && (int)app.btl_move_wait <= 0)
				{
					app.btlaniTime = (sbyte)((int)app.btlaniTime - 1);
					if (app.kaiwa_flg)
					{
						if (app.btl_auto_flg)
						{
							app.btlaniTime = (sbyte)((int)app.btlaniTime - 1);
						}
						if ((int)((int)app.startbtlaniTime - app.btlaniTime) >= 10 && ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L || (int)app.btlaniTime < 0))
						{
							app.btlaniTime = 0;
						}
					}
				}
				if (app.btlaniTime2 > -1)
				{
					app.btlaniTime2 = (sbyte)((int)app.btlaniTime2 - 1);
				}
			}
		}
		// The combo count shows only above 1 and is right-aligned 8 pixels per extra digit.
		// Example: 12 has two digits, so x is 150 minus disp_size_ofs.
		if (app.skl_combo_draw_num > 1)
		{
			this.draw_ptn(app, 81, 178 - this.disp_size_ofs, 59);
			this.draw_btl_kazu_img(app, (int)app.skl_combo_draw_num, 1, 158 - (this.kazu_keta_get(app, (int)app.skl_combo_draw_num) - 1) * 8 - this.disp_size_ofs, KEY_DIR_ANA_ALL, 2, 1, 0);
		}
		// Each flash slot fills the screen when cam_flush_tim is a multiple of 4, then decrements
		// cam_flush_num. Example: num 2 fills at tim 0 and tim 4, then clears the flag.
		num = 0;
		while (num < 3)
		{
			if (this.cam_flush_flg[num])
			{
				if (this.cam_flush_tim[num] % 4 == 0)
				{
					this.__setColor(app, (int)(this.cam_flush_col[num].r * 255f) << KEY_DIR_4 | (int)(this.cam_flush_col[num].g * 255f) << 8 | (int)(this.cam_flush_col[num].b * 255f));
					this._fillRect(-screen_ofx, 0, screen_width, 640);
					this.cam_flush_num[num] = (short)((int)this.cam_flush_num[num] - 1);
				}
				if ((int)this.cam_flush_num[num] != 0)
				{
					this.cam_flush_tim[num] = (short)((int)this.cam_flush_tim[num] + 1);
				}
				else
				{
					this.cam_flush_flg[num] = false;
				}
			}
			num++;
		}
		// Queue movement is checked every frame except once the result screen has started.
		if (!app.result_start_flg)
		{
			this.que_tbl_move_chk(app, 0);
		}
		// Counts down the delay that holds back phase-7 target tap areas.
		if ((int)app.tag_area_draw_wait > 0)
		{
			app.tag_area_draw_wait--;
		}
	}
}
