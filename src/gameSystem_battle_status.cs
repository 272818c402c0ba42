/*
 * Tracks, rolls and draws battle status effects, and holds lookups for party slots, equipment, the
 * action queue and timed top-of-screen messages. para_chg_dat_set changes one of four parameter
 * modifiers, flips a pair of up/down status bits, and starts a per-effect counter through
 * stat_counter_set. stat_counter_reset later advances that counter and uses srnd to decide when
 * the effect is cleared. For enemies, btl_stat_ptn_draw shows these bits and modifiers as icons
 * above the sprite, and it counts down stat_icon_draw_time, which para_chg_dat_set sets. Party
 * data is read from scr_hensu: the slots at 269 onward hold character numbers, which then offset
 * into the equipment blocks at 466 and 530.
 */
using System;

using UnityEngine;

public partial class gameSystem
{
	// By level: the six base stats lv_base_data_get scales (scr_hensu 402, 418, 474, 490, 498, 506).
	int[][] stat_tbl = {
		new int[] { 30, 10, 5, 5, 5, 5 },
		new int[] { 42, 14, 7, 7, 7, 7 },
		new int[] { 54, 18, 9, 9, 9, 9 },
		new int[] { 66, 22, 11, 11, 11, 11 },
		new int[] { 78, 26, 13, 13, 13, 13 },
		new int[] { 90, 30, 15, 15, 15, 15 },
		new int[] { 102, 34, 17, 17, 17, 17 },
		new int[] { 114, 38, 19, 19, 19, 19 },
		new int[] { 126, 42, 21, 21, 21, 21 },
		new int[] { 138, 46, 23, 23, 23, 23 },
		new int[] { 150, 50, 25, 25, 25, 25 },
		new int[] { 162, 54, 27, 27, 27, 27 },
		new int[] { 174, 58, 29, 29, 29, 29 },
		new int[] { 186, 62, 31, 31, 31, 31 },
		new int[] { 198, 66, 33, 33, 33, 33 },
		new int[] { 210, 70, 35, 35, 35, 35 },
		new int[] { 222, 74, 37, 37, 37, 37 },
		new int[] { 234, 78, 39, 39, 39, 39 },
		new int[] { 246, 82, 41, 41, 41, 41 },
		new int[] { 258, 86, 43, 43, 43, 43 },
		new int[] { 270, 90, 45, 45, 45, 45 },
		new int[] { 282, 94, 47, 47, 47, 47 },
		new int[] { 294, 98, 49, 49, 49, 49 },
		new int[] { 306, 102, 51, 51, 51, 51 },
		new int[] { 318, 106, 53, 53, 53, 53 },
		new int[] { 330, 110, 55, 55, 55, 55 },
		new int[] { 342, 114, 57, 57, 57, 57 },
		new int[] { 354, 118, 59, 59, 59, 59 },
		new int[] { 366, 122, 61, 61, 61, 61 },
		new int[] { 378, 126, 63, 63, 63, 63 },
		new int[] { 390, 130, 65, 65, 65, 65 },
		new int[] { 402, 134, 67, 67, 67, 67 },
		new int[] { 414, 138, 69, 69, 69, 69 },
		new int[] { 426, 142, 71, 71, 71, 71 },
		new int[] { 438, 146, 73, 73, 73, 73 },
		new int[] { 450, 150, 75, 75, 75, 75 },
		new int[] { 462, 154, 77, 77, 77, 77 },
		new int[] { 474, 158, 79, 79, 79, 79 },
		new int[] { 486, 162, 81, 81, 81, 81 },
		new int[] { 498, 166, 83, 83, 83, 83 },
		new int[] { 510, 170, 85, 85, 85, 85 },
		new int[] { 522, 174, 87, 87, 87, 87 },
		new int[] { 534, 178, 89, 89, 89, 89 },
		new int[] { 546, 182, 91, 91, 91, 91 },
		new int[] { 558, 186, 93, 93, 93, 93 },
		new int[] { 570, 190, 95, 95, 95, 95 },
		new int[] { 582, 194, 97, 97, 97, 97 },
		new int[] { 594, 198, 99, 99, 99, 99 },
		new int[] { 606, 202, 101, 101, 101, 101 },
		new int[] { 618, 206, 103, 103, 103, 103 },
		new int[] { 630, 210, 105, 105, 105, 105 },
		new int[] { 642, 214, 107, 107, 107, 107 },
		new int[] { 654, 218, 109, 109, 109, 109 },
		new int[] { 666, 222, 111, 111, 111, 111 },
		new int[] { 678, 226, 113, 113, 113, 113 },
		new int[] { 690, 230, 115, 115, 115, 115 },
		new int[] { 702, 234, 117, 117, 117, 117 },
		new int[] { 714, 238, 119, 119, 119, 119 },
		new int[] { 726, 242, 121, 121, 121, 121 },
		new int[] { 738, 246, 123, 123, 123, 123 },
		new int[] { 750, 250, 125, 125, 125, 125 },
		new int[] { 762, 254, 127, 127, 127, 127 },
		new int[] { 774, 258, 129, 129, 129, 129 },
		new int[] { 786, 262, 131, 131, 131, 131 },
		new int[] { 798, 266, 133, 133, 133, 133 },
		new int[] { 810, 270, 135, 135, 135, 135 },
		new int[] { 822, 274, 137, 137, 137, 137 },
		new int[] { 834, 278, 139, 139, 139, 139 },
		new int[] { 846, 282, 141, 141, 141, 141 },
		new int[] { 858, 286, 143, 143, 143, 143 },
		new int[] { 870, 290, 145, 145, 145, 145 },
		new int[] { 882, 294, 147, 147, 147, 147 },
		new int[] { 894, 298, 149, 149, 149, 149 },
		new int[] { 906, 302, 151, 151, 151, 151 },
		new int[] { 918, 306, 153, 153, 153, 153 },
		new int[] { 930, 310, 155, 155, 155, 155 },
		new int[] { 942, 314, 157, 157, 157, 157 },
		new int[] { 954, 318, 159, 159, 159, 159 },
		new int[] { 966, 322, 161, 161, 161, 161 },
		new int[] { 978, 326, 163, 163, 163, 163 },
		new int[] { 990, 330, 165, 165, 165, 165 },
		new int[] { 1002, 334, 167, 167, 167, 167 },
		new int[] { 1014, 338, 169, 169, 169, 169 },
		new int[] { 1026, 342, 171, 171, 171, 171 },
		new int[] { 1038, 346, 173, 173, 173, 173 },
		new int[] { 1050, 350, 175, 175, 175, 175 },
		new int[] { 1062, 354, 177, 177, 177, 177 },
		new int[] { 1074, 358, 179, 179, 179, 179 },
		new int[] { 1086, 362, 181, 181, 181, 181 },
		new int[] { 1098, 366, 183, 183, 183, 183 },
		new int[] { 1110, 370, 185, 185, 185, 185 },
		new int[] { 1122, 374, 187, 187, 187, 187 },
		new int[] { 1134, 378, 189, 189, 189, 189 },
		new int[] { 1146, 382, 191, 191, 191, 191 },
		new int[] { 1158, 386, 193, 193, 193, 193 },
		new int[] { 1170, 390, 195, 195, 195, 195 },
		new int[] { 1182, 394, 197, 197, 197, 197 },
		new int[] { 1194, 398, 199, 199, 199, 199 },
		new int[] { 1206, 402, 201, 201, 201, 201 },
		new int[] { 1218, 406, 203, 203, 203, 203 },
	};
	/// <summary>
	/// Packed 0xRRGGBB colours, indexed by top_msg_tbl[i][3]; top_msg_draw splits each one into
	/// channels to fade it.
	/// </summary>
	int[] top_msg_col_tbl;
	/// <summary>
	/// Draws status icons over each enemy (index btl_ply_max and up). With mode 0 it draws for
	/// every living enemy; with any other mode it draws only while that enemy's stat_icon_draw_time
	/// is nonzero, and counts that timer down by one per call.
	/// </summary>
	void btl_stat_ptn_draw( GameLib app, int mode ) {
		int	i, j;
		int	cnt, gyp_num;
		int	xp, yp, z;
		int	flg_ofs;
		int	draw_flg;
		int	top_ofs;
		int	stat_max;
		int	icon_num, add_cnt;
		int	icon_x;
		// Within this method the local stat_tbl hides the class field of the same name, so the
		// status loop below reads these seven masks; a -1 in the matching ptn_tbl entry means that
		// status has no icon.
		int[]	stat_tbl = { 0x200, 0x400, 0x800, 0x2000, 0x1000, 0x100, 0x4000 };
		Int16[]	ptn_tbl = { 158, -1, 155, 159, -1, 157, 156 };
		sbyte[]	x_dlt_tbl = { 11, KEY_DIR_10, KEY_DIR_21, KEY_DIR_SC_UP, 55, 66, 77 };
		Int16[]	joutai_dlt = { KEY_DIR_11, KEY_DIR_SC_DN, KEY_DIR_11, KEY_DIR_SC_DN };

		for ( i = shared_data.btl_ply_max; i < app.btl_chr_max; i++ ) {
			if ( (mode == 0 && app.btl_chr_hp[i] > 0) || (mode != 0 && i >= shared_data.btl_ply_max && app.stat_icon_draw_time[i-shared_data.btl_ply_max] != 0) )
			{
				xp = shared_data.btl_chr_down_x[i];
				// Lifts the anchor by the sprite's z offset scaled by 90, then by the height
				// scaled by emy_draw_rate_get as a percentage; the result is clamped to at least
				// KEY_DIR_ANA_ALL so icons stay on screen.
				yp = shared_data.btl_chr_down_y[i] - (int)(app.btl_chr_pos_ofsz[i]*90.0f);
				top_ofs = 0;
				yp = yp - (app.btl_chr_height[i]*emy_draw_rate_get( app, i )/100 + KEY_DIR_8) - top_ofs;
				if ( yp < KEY_DIR_ANA_ALL ) { yp = KEY_DIR_ANA_ALL; }
				yp += KEY_DIR_0;
				icon_num = 0;
				if ( i >= shared_data.btl_ply_max ) {
					// icon_num picks the joutai_dlt shift that centres the parameter icons;
					// joutai_dlt has four entries, so the blocks below need icon_num between 1 and
					// 4.
					icon_num = st_icon_draw_num_get( app, app.btl_chr_stat[i], 0 );
					add_cnt = st_icon_draw_num_get( app, app.btl_chr_stat[i], 1 );
					icon_x = 0;
					flg_ofs = 0;
					if ( add_cnt != 0 || (app.btl_chr_flg2[i] & 0x4000) != 0 || (app.btl_chr_flg[i] & 0x40404000) != 0 || (app.btl_chr_flg2[i] & 0x10000) != 0 ) {
						flg_ofs = KEY_DIR_18;	// プラス増減表示のオフセット
					}
					// Each parameter icon is a base pattern, a digit pattern from
					// abs(modifier/KEY_DIR_13), and an arrow. The arrow points up unless the
					// low-direction bit is set, in which case z=-1 flips both the arrow and its
					// bob. (sysTim&6) steps through 0, 2, 4 and 6.
					if ( (app.btl_chr_stat[i] & 0x11) != 0 ) {	// 火力
						z = 1;
						j = 116;	// 上矢印
						if ( (app.btl_chr_stat[i] & 0x10) != 0 ) { j = 117; z = -1; }	// 下矢印
						draw_ptn_sub( app, 0x72, xp-joutai_dlt[icon_num-1], yp + flg_ofs, KEY_DIR_30, KEY_DIR_30, 0 );
						draw_ptn_sub( app, 0 + abs( app, app.btl_chr_add_agl[i]/KEY_DIR_13 ), xp-joutai_dlt[icon_num-1]+KEY_DIR_3, yp + flg_ofs - 1, KEY_DIR_28, KEY_DIR_28, 0 );
						draw_ptn_sub( app, j, xp-joutai_dlt[icon_num-1]+KEY_DIR_16, yp + flg_ofs - 3*z + (app.sysTim&6)*z, KEY_DIR_20, KEY_DIR_20, 0 );
						icon_x++;
					}
					if ( (app.btl_chr_stat[i] & 0x22) != 0 ) {	// 素早
						z = 1;
						j = 116;	// 上矢印
						if ( (app.btl_chr_stat[i] & 0x20) != 0 ) { j = 117; z = -1; }	// 下矢印
						draw_ptn_sub( app, 0x70, xp-joutai_dlt[icon_num-1]+icon_x*KEY_DIR_31, yp + flg_ofs, KEY_DIR_30, KEY_DIR_30, 0 );
						draw_ptn_sub( app, 0 + abs( app, app.btl_chr_add_str[i]/KEY_DIR_13 ), xp-joutai_dlt[icon_num-1]+KEY_DIR_3+icon_x*KEY_DIR_31, yp + flg_ofs - 1, KEY_DIR_28, KEY_DIR_28, 0 );
						draw_ptn_sub( app, j, xp-joutai_dlt[icon_num-1]+icon_x*KEY_DIR_31+KEY_DIR_16, yp + flg_ofs - 3*z + (app.sysTim&6)*z, KEY_DIR_20, KEY_DIR_20, 0 );
						icon_x++;
					}
					// The third and fourth icons use icon_x%2 plus top_ofs, which forms a 2×2
					// grid: with two icons already placed, this one goes to column 0 of a second
					// row KEY_DIR_10 lower.
					if ( (app.btl_chr_stat[i] & 64+4) != 0 ) {	// 会心・知力
						z = 1;
						j = 116;	// 上矢印
						if ( (app.btl_chr_stat[i] & 0x40) != 0 ) { j = 117; z = -1; }	// 下矢印
						top_ofs = 0;
						if ( icon_x >= 2 ) { top_ofs = KEY_DIR_10; }
						draw_ptn_sub( app, 0x73, xp-joutai_dlt[icon_num-1]+icon_x%2*KEY_DIR_31, yp + flg_ofs + top_ofs, KEY_DIR_30, KEY_DIR_30, 0 );
						draw_ptn_sub( app, 0 + abs( app, app.btl_chr_add_def[i]/KEY_DIR_13 ), xp-joutai_dlt[icon_num-1]+KEY_DIR_3+icon_x%2*KEY_DIR_31, yp + flg_ofs + top_ofs - 1, KEY_DIR_28, KEY_DIR_28, 0 );
						draw_ptn_sub( app, j, xp-joutai_dlt[icon_num-1]+icon_x%2*KEY_DIR_31+KEY_DIR_16, yp + flg_ofs + top_ofs - 3*z + (app.sysTim&6)*z, KEY_DIR_20, KEY_DIR_20, 0 );
						icon_x++;
					}
					if ( (app.btl_chr_stat[i] & 128+8) != 0 ) {	// 精神
						z = 1;
						j = 116;	// 上矢印
						if ( (app.btl_chr_stat[i] & 128) != 0 ) { j = 117; z = -1; }	// 下矢印
						top_ofs = 0;
						if ( icon_x >= 2 ) { top_ofs = KEY_DIR_10; }
						draw_ptn_sub( app, 0x71, xp-joutai_dlt[icon_num-1]+icon_x%2*KEY_DIR_31, yp + flg_ofs + top_ofs, KEY_DIR_30, KEY_DIR_30, 0 );
						draw_ptn_sub( app, 0 + abs( app, app.btl_chr_add_mnd[i]/KEY_DIR_13 ), xp-joutai_dlt[icon_num-1]+KEY_DIR_3+icon_x%2*KEY_DIR_31, yp + flg_ofs + top_ofs - 1, KEY_DIR_28, KEY_DIR_28, 0 );
						draw_ptn_sub( app, j, xp-joutai_dlt[icon_num-1]+icon_x%2*KEY_DIR_31+KEY_DIR_16, yp + flg_ofs + top_ofs - 3*z + (app.sysTim&6)*z, KEY_DIR_20, KEY_DIR_20, 0 );
						icon_x++;
					}

					// The flag conditions that draw pattern 127 or 128 after the status row also
					// take one slot in the centring count.
					if ( (app.btl_chr_flg[i] & 0x40404000) != 0 || (app.btl_chr_flg2[i] & 0x14000) != 0 )
						add_cnt++;

					cnt = 0;
					stat_max = stat_tbl.Length;
					icon_num = 0;
					// add_cnt is clamped to 1..6 because it indexes x_dlt_tbl at add_cnt-1; with
					// zero icons it still uses the first shift.
					if ( add_cnt == 0 )
						add_cnt = 1;
					else if ( add_cnt > 6 )
						add_cnt = 6;
					for ( j = 0; j < stat_max; j++ ) {
						if ( (app.btl_chr_stat[i] & stat_tbl[j]) != 0 && ptn_tbl[j] != -1 ) {
							draw_ptn_sub( app, ptn_tbl[j], xp-x_dlt_tbl[add_cnt-1]+cnt*KEY_DIR_10, yp, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
							icon_num++;
							cnt++;
						}
					}
					if ( (app.btl_chr_flg[i] & 0x40404000) != 0 || (app.btl_chr_flg2[i] & 0x10000) != 0 ) {
						draw_ptn_sub( app, 127, xp-x_dlt_tbl[add_cnt-1]+cnt*KEY_DIR_10, yp, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
					} else if ( (app.btl_chr_flg2[i] & 0x4000) != 0 ) {
						draw_ptn_sub( app, 128, xp-x_dlt_tbl[add_cnt-1]+cnt*KEY_DIR_10, yp, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
					}
					if ( mode != 0 && app.stat_icon_draw_time[i-shared_data.btl_ply_max] != 0 )
						app.stat_icon_draw_time[i-shared_data.btl_ply_max]--;
				}
			}
		}
	}
	/// <summary>
	/// Has an empty body, so calls to it draw nothing.
	/// </summary>
	void stat_icon_draw( GameLib app, int idx, int stat, int x, int y ) {
	}
	/// <summary>
	/// Returns 1 when idx may be targeted by the skill in skillIdxSta, and 0 otherwise. Each nested
	/// test must pass in turn: the target is alive (unless column 8 allows HP 0), the target is not
	/// the current actor when column 11 is -6, and the flags in 0x1080000 are clear or the skill's
	/// columns 2/3 match an exempted kind.
	/// </summary>
	int zen_tag_chk( GameLib app, int idx ) {
		int	sts = 0;

		if ( app.btl_chr_hp[idx] > 0 || skill_data_tbl[app.skillIdxSta][8] == 20 || skill_data_tbl[app.skillIdxSta][8] == 92 ) {	// ＨＰ０でもワープ・無の時はＯＫ
			if ( skill_data_tbl[app.skillIdxSta][11] != -6 || idx != shared_data.btl_act_que_tbl[0] ) {
				if ( (app.btl_chr_flg[idx]&0x1080000) == 0 || (skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][2] != 9
				  && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != 15) ) {	// 消去状態でもワープ・逃げるならＯＫ
					// The rule about the acting character applies only to skill numbers below 172;
					// any skill from 172 up passes here unconditionally.
					if ( app.skillIdxSta < 172 ) {
						if ( skill_data_tbl[app.skillIdxSta][3] == 13 || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8
						  || skill_data_tbl[app.skillIdxSta][3] == 6 || (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 12) ) {	// 防御や魔攻撃は行動主のターン以外無理
							if ( skill_data_tbl[app.skillIdxSta][2] == 10 || idx != shared_data.btl_act_que_tbl[0] ) {	// 全体防御は動きが変わるのでＯＫ
								sts = 1;
							}
						} else {
							sts = 1;
						}
					}
					else
						sts = 1;
				}
			}
		}
		return sts;
	}
	/// <summary>
	/// Advances the counter cnt_flg for idx and may end its effect at random, returning 1 if it
	/// did. A max of 99 stops the counter from advancing. Example with start 2 and max 4:
	/// d=100/3=33. At count 2, percent=67, so rolls 68–100 clear it (33%). At count 3, percent=34.
	/// At count 4, percent=1.
	/// </summary>
	int stat_counter_reset( GameLib app, int idx, int cnt_flg, int stat_flg, int mode ) {
		int	d;
		int	sts = 0;
		int	percent = -1;

		if ( app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99 )
			app.btl_chr_stat_counter[idx][cnt_flg]++;
		if ( app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg] ) {
			d = 100/(app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg]+1);
			// If percent comes to 95 or more it is raised to 100; the roll ranges over 1..100, so
			// it can never exceed 100 and the effect stays.
			percent = 100 - (app.btl_chr_stat_counter[idx][cnt_flg]+1-app.btl_stat_chk_start_cnt[idx][cnt_flg])*d;
			if ( percent >= 95 )
				percent = 100;
		}
		// srnd is called only once the start count is reached, because the && stops first; before
		// that, the random sequence is not advanced.
		if ( percent != -1 && srnd( app )%100+1 > percent ) {	// 乱数で計算
			if ( mode == 0 )
				btl_statu_reset( app, idx, stat_flg );
			else if ( mode == 1 )
				app.btl_chr_flg[idx] &= ~stat_flg;
			else if ( mode == 2 )
				app.btl_chr_flg2[idx] &= ~stat_flg;
			else if ( mode == 3 )
				app.btl_chr_flg3[idx] &= ~stat_flg;
			// Both thresholds are zeroed, so until the effect is set again the next call rolls at
			// percent=100 − (count+1)·100 and clears almost surely.
			stat_counter_set( app, idx, cnt_flg, 0, 0 );	// カウントを終了し、カウンタをリセット
			sts = 1;
		}
		return sts;
	}
	/// <summary>
	/// Returns 1 when flags3 bit 0x40 is clear and either bit 0x20 is also clear or a 25% roll hits
	/// (srnd%100 values 0–24). srnd is drawn only when bit 0x20 is set.
	/// </summary>
	int fusegu_off_chk( GameLib app, int idx ) {
		int	sts = 0;
		if ( (app.btl_chr_flg3[idx] & 0x40) == 0 ) {		// 反撃、魔法返し効果がない
			if ( (app.btl_chr_flg3[idx] & 0x20) == 0 || srnd( app )%100 < 25 ) {		// 封魔１００％、封魔反撃かわりなら確率に設定
				sts = 1;
			}
		}
		return sts;
	}
	/// <summary>
	/// Returns 1 while a living idx has an entry in req_dam_tbl with column 3 not -1, column 4 zero
	/// and a negative req_dam_tbl_num. A character with HP 0 or less always gives 0.
	/// </summary>
	int dam_draw_now_chk( GameLib app, int idx, int mode ) {
		int	i;
		int	Enable = 0;

		if ( app.btl_chr_hp[idx] <= 0 )
			return 0;

		for ( i = 0; i < app.dam_req_idx_max; i++ ) {
			if ( app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0 ) {
				Enable = 1;
				break;
			}
		}
		return Enable;
	}
	/// <summary>
	/// Resets counter cnt_idx of idx and stores its start and end thresholds as sbyte. For an enemy
	/// counter numbered 0 or 2–6, any nonzero threshold is replaced: by 2 when escape is
	/// disallowed, or by 3 when flags2 bit 0x400000 is set. For example, 5 and 8 become 2 and 2.
	/// Zero stays zero.
	/// </summary>
	void stat_counter_set( GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time ) {
		if ( idx >= shared_data.btl_ply_max && cnt_idx != 1 && cnt_idx <= 6 ) {		// 敵で守れ以外
			if ( app.btl_esc_flg == false ) {	// 逃げ不可バトルなら長めに
				if ( chk_start_time != 0 ) chk_start_time = 2;
				if ( chk_end_time != 0 ) chk_end_time = 2;
			} else if ( (app.btl_chr_flg2[idx] & 0x400000) != 0 ) {														// 逃げバトルだがワープ・無効
				if ( chk_start_time != 0 ) chk_start_time = 3;
				if ( chk_end_time != 0 ) chk_end_time = 3;
			}
		}
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
	}
	/// <summary>
	/// Applies a parameter change to one of four modifiers, chosen by mode. Cases 0–3 only add a
	/// positive chg_num, trimmed so the modifier does not exceed max. Cases 4–7 only add a negative
	/// chg_num, trimmed so the modifier does not go below max. Example for case 0 with modifier 20,
	/// chg_num 10 and max 24: chg_num becomes 4 and the modifier becomes 24.
	/// </summary>
	void para_chg_dat_set( GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg ) {
		// attack_hit_flg is cleared first and set only when a change is actually applied; it
		// decides which damage display is requested below.
		app.attack_hit_flg = false;
		// When btl_chr_def is -1, no modifier changes and only the miss display (if asked for) is
		// requested.
		if ( app.btl_chr_def[idx] != -1 ) {	// ガード中はパラ変じゃないへ
			switch ( mode ) {
			case 0:										// 火力減少
				if ( app.btl_chr_add_agl[idx] + chg_num > max ) {	// 上限カット
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if ( chg_num > 0 ) {
					app.btl_chr_add_agl[idx] += (short)chg_num;
					if ( app.btl_chr_add_agl[idx] == 8 ) { app.btl_chr_add_agl[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_agl[idx] > 0 ) {
						// These bit pairs (1/16, 2/32, 4/64, 8/128) are the same ones
						// btl_stat_ptn_draw tests to draw up or down arrows; a result of zero
						// clears both bits.
						btl_stat_flg_set( app, idx, 1, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 16, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_agl[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, 16, 0 );
					} else {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, 16, 1 );
					}
					// The counter numbers used here (10, 8, 9, 11) are all above 6, so
					// stat_counter_set keeps the caller's s_tim and e_tim for enemies as well.
					stat_counter_set( app, idx, 10, s_tim, e_tim );
				}
				break;
			case 1:							// 素早さ減少
				if ( app.btl_chr_add_str[idx] + chg_num > max ) {	// 上限カット
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if ( chg_num > 0 ) {
					app.btl_chr_add_str[idx] += (short)chg_num;
					if ( app.btl_chr_add_str[idx] == 8 ) { app.btl_chr_add_str[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_str[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 2, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 32, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_str[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, 32, 0 );
					} else {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, 32, 1 );
					}
					stat_counter_set( app, idx, 8, s_tim, e_tim );	// 素早減少カウンター開始
				}
				break;
			case 2:							// 会心率減少
				if ( app.btl_chr_add_def[idx] + chg_num > max ) {	// 上限カット
					chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if ( chg_num > 0 ) {
					app.btl_chr_add_def[idx] += (short)chg_num;
					if ( app.btl_chr_add_def[idx] == 8 ) { app.btl_chr_add_def[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_def[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 4, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 64, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_def[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 0 );
					} else {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					stat_counter_set( app, idx, 9, s_tim, e_tim );
				}
				break;
			case 3:							// 知力減少
				if ( app.btl_chr_add_mnd[idx] + chg_num > max ) {	// 上限カット
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if ( chg_num > 0 ) {
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					if ( app.btl_chr_add_mnd[idx] == 8 ) { app.btl_chr_add_mnd[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_mnd[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 8, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 128, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_mnd[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 0 );
					} else {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					stat_counter_set( app, idx, 11, s_tim, e_tim );
				}
				// This copy runs even when no change was applied, so btl_chr_add_mdef is resynced
				// to btl_chr_add_mnd on every case 3 call.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];	// 知力と精神を同じ
				break;
			case 4:										// 火力増加
				if ( app.btl_chr_add_agl[idx] + chg_num < max ) {	// 上限カット
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if ( chg_num < 0 ) {
					app.btl_chr_add_agl[idx] += (short)chg_num;
					if ( app.btl_chr_add_agl[idx] == 8 ) { app.btl_chr_add_agl[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_agl[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 1, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 16, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_agl[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, 16, 0 );
					} else {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, 16, 1 );
					}
					stat_counter_set( app, idx, 10, s_tim, e_tim );
				}
				break;
			case 5:							// 素早さ増加
				if ( app.btl_chr_add_str[idx] + chg_num < max ) {	// 上限カット
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if ( chg_num < 0 ) {
					app.btl_chr_add_str[idx] += (short)chg_num;
					if ( app.btl_chr_add_str[idx] == 8 ) { app.btl_chr_add_str[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_str[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 2, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 32, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_str[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, 32, 0 );
					} else {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, 32, 1 );
					}
					stat_counter_set( app, idx, 8, s_tim, e_tim );	// 素早減少カウンター開始
				}
				break;
			case 6:							// 会心率増加
				if ( app.btl_chr_add_def[idx] + chg_num < max ) {	// 上限カット
					chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if ( chg_num < 0 ) {
					app.btl_chr_add_def[idx] += (short)chg_num;
					if ( app.btl_chr_add_def[idx] == 8 ) { app.btl_chr_add_def[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_def[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 4, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 64, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_def[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 0 );
					} else {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					stat_counter_set( app, idx, 9, s_tim, e_tim );
				}
				break;
			case 7:							// 知力増加
				if ( app.btl_chr_add_mnd[idx] + chg_num < max ) {	// 上限カット
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if ( chg_num < 0 ) {
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					if ( app.btl_chr_add_mnd[idx] == 8 ) { app.btl_chr_add_mnd[idx] = 0; }	// 8で割るとゼロになっちゃうので補正
					app.attack_hit_flg = true;
					if ( app.btl_chr_add_mnd[idx] > 0 ) {
						btl_stat_flg_set( app, idx, 8, 0 );				// 増加フラグを追加
						btl_stat_flg_set( app, idx, 128, 1 );			// 低下フラグを消去
					} else if ( app.btl_chr_add_mnd[idx] < 0 ) {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 0 );
					} else {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					stat_counter_set( app, idx, 11, s_tim, e_tim );
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];	// 知力と精神を同じ
				break;
			}
			if ( app.attack_hit_flg == false )
			{
				if ( miss_flg != 0 ) {
					dam_draw_req( app, idx, 0, 0, 10, wait );
				}
			} else {
				// Setting stat_icon_draw_time makes btl_stat_ptn_draw, in a nonzero mode, keep
				// drawing this enemy's icons until the timer runs out.
				dam_draw_req( app, idx, 0, d_flg, 10, wait );
				if ( idx >= shared_data.btl_ply_max ) {
					app.stat_icon_draw_time[idx - shared_data.btl_ply_max] = KEY_DIR_ANA_ALL;
				}
			}
		} else {
			if ( miss_flg != 0 ) {
				dam_draw_req( app, idx, 0, 0, 10, wait );
			}
		}
	}
	/// <summary>
	/// Returns 1 if idx is among the first tag_set_idx_max entries of btl_tag_set_tbl, and 0
	/// otherwise.
	/// </summary>
	int target_set_chk( GameLib app, int idx ) {
		int i;
		int sts = 0;
		for ( i = 0; i < app.tag_set_idx_max; i++ ) {
			if ( app.btl_tag_set_tbl[i] == idx ) {
				sts = 1;
				break;
			}
		}
		return sts;
	}
	/// <summary>
	/// Returns the first position of item_idx in have_item_list, or -1 if it is absent; mode has no
	/// effect.
	/// </summary>
	int have_item_list_idx_get( GameLib app, int item_idx, int mode ) {
		int i, up;
		int dat;

		dat = -1;
		for ( i = 0; i < app.have_item_list_max; i++ ) {
			if ( app.have_item_list[i] == item_idx ) {
				dat = i;
				break;
			}
		}
		return dat;
	}
	/// <summary>
	/// Adds up ace_soubi_chk for party indices 0 to end-1. mode 0 takes the count from
	/// player_num_get, and any other mode uses btl_ply_max.
	/// </summary>
	int all_ace_soubi_chk( GameLib app, int item_no, int mode ) {
		int	i, end;
		int	dat = 0;
		if ( mode == 0 ) end = player_num_get( app );
		else end = shared_data.btl_ply_max;
		for ( i = 0; i < end; i++ ) {
			dat += ace_soubi_chk( app, i, item_no );
		}
		return dat;
	}
	/// <summary>
	/// Checks the two slots scr_hensu[273] and [274], where -1 means empty, and counts how many of
	/// their two equipment entries (at 530+ and 466+) equal item_no; the result is 0 to 4.
	/// </summary>
	int sub_all_ace_soubi_chk( GameLib app, int item_no ) {
		int	up;
		int	dat = 0;
		if ( app.scr_hensu[273] != -1 ) {
			if ( app.scr_hensu[530+app.scr_hensu[273]] == item_no ) { dat++; }
			if ( app.scr_hensu[466+app.scr_hensu[273]] == item_no ) { dat++; }
		}
		if ( app.scr_hensu[274] != -1 ) {
			if ( app.scr_hensu[530+app.scr_hensu[274]] == item_no ) { dat++; }
			if ( app.scr_hensu[466+app.scr_hensu[274]] == item_no ) { dat++; }
		}
		return dat;
	}
	/// <summary>
	/// Counts 0 to 2 matches of item_no in the two equipment entries of the character in party slot
	/// idx. In battle, enemy indices return 0. Unless item_no is 297, bcombo_num_idx 2 or 3
	/// redirects the lookup to slot 4 or 5.
	/// </summary>
	int ace_soubi_chk( GameLib app, int idx, int item_no ) {
		int	dat = 0;
		if ( app.battle_flg == false || idx < shared_data.btl_ply_max ) {
			if ( app.battle_flg == true && item_no != 297 ) {
				if ( app.bcombo_num_idx == 2 ) { idx = 4; }
				else if ( app.bcombo_num_idx == 3 ) { idx = 5; }
			}
			if ( app.scr_hensu[530+app.scr_hensu[269+idx]] == item_no ) { dat++; }
			if ( app.scr_hensu[466+app.scr_hensu[269+idx]] == item_no ) { dat++; }
		}
		return dat;
	}
	/// <summary>
	/// Takes a snapshot of the first KEY_DIR_0 queue entries and zeroes each entry's mismatch age
	/// in column 1.
	/// </summary>
	void act_tbl_copy( GameLib app ) {
		for ( int i = 0; i < KEY_DIR_0; i++ ) {
			app.keep_act_que_tbl[i,0] = shared_data.btl_act_que_tbl[i];
			app.keep_act_que_tbl[i,1] = 0;
		}
	}
	/// <summary>
	/// Returns 1 if any slot of the snapshot differs from the live queue. In auto battle it resyncs
	/// and returns 0. With mode 1, each differing slot ages by one per call and takes the live
	/// value on the sixth such call; ages do not reset while a slot matches.
	/// </summary>
	int keep_act_tbl_chk( GameLib app, int mode ) {
		int	i;
		int	dat = 0;
		if ( app.btl_auto_flg == true ) {
			act_tbl_copy( app );
			return 0;
		}
		for ( i = 0; i < KEY_DIR_0; i++ ) {
			if ( app.keep_act_que_tbl[i,0] != shared_data.btl_act_que_tbl[i] ) {
				dat = 1;
				if ( mode == 1 ) {
					app.keep_act_que_tbl[i,1]++;
					if ( app.keep_act_que_tbl[i,1] >= 6 ) {
						app.keep_act_que_tbl[i,0] = shared_data.btl_act_que_tbl[i];
						app.keep_act_que_tbl[i,1] = 0;
					}
				}
			}
		}
		return dat;
	}
	/// <summary>
	/// Returns the snapshot slot holding dat, or KEY_DIR_0 when there is none, so callers must
	/// treat that value as not found.
	/// </summary>
	int keep_act_tbl_idx_get( GameLib app, int dat ) {
		int	i = 0;
		for ( ; i < KEY_DIR_0; i++ ) {
			if ( app.keep_act_que_tbl[i,0] == dat )
				break;
		}
		return i;
	}
	/// <summary>
	/// Returns x unchanged; pos_y_get below does the same for y.
	/// </summary>
	int pos_x_get( GameLib app, int idx, int x ) {
		return x;
	}
	int pos_y_get( GameLib app, int idx, int y ) {
		return y;
	}
	/// <summary>
	/// Updates and draws the KEY_DIR_18 top message slots; column 0 set to 9999 marks a free slot.
	/// Column 5 is a delay that counts down before drawing starts, and column 6 counts the frames
	/// left to show. Each frame the message is drawn once and column 6 drops by one, and at 0 the
	/// slot is freed.
	/// </summary>
	void top_msg_draw( GameLib app ) {
		int	i;
		int	up;
		int	r, g, b;
		int	col = 96;

		for ( i = 0; i < KEY_DIR_18; i++ ) {
			if ( app.top_msg_tbl[i][0] != 9999 ) {
				if ( app.top_msg_tbl[i][5] > 0 ) { app.top_msg_tbl[i][5]--; }
				else {
					if ( app.top_msg_tbl[i][6] > 0 ) {
						up = 4;
						setHutiColor( app, 0 );
						if ( (app.top_msg_tbl[i][4] & 2) != 0 ) { up = 0; }
						if ( (app.top_msg_tbl[i][4] & 1) == 1 ) { up |= 1; setHutiColor( app, 0 ); }
						// Elapsed frames are column 7 minus column 6. During the first three or
						// last three frames the text is at 33% and the band alpha is 31; during
						// the next three, or with six or fewer left, it is at 66% and alpha is 63;
						// otherwise it uses the full colour with alpha 96. Example: 0xFF8000 at
						// 33% gives r=84, g=42, b=0.
						if ( (app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6])/3 == 0 || app.top_msg_tbl[i][6] <= 3 ) {
							r = (top_msg_col_tbl[app.top_msg_tbl[i][3]]>>16&0xff) * 33/100;
							g = (top_msg_col_tbl[app.top_msg_tbl[i][3]]>>8&0xff) * 33/100;
							b = (top_msg_col_tbl[app.top_msg_tbl[i][3]]&0xff) * 33/100;
							__setColor( app, r << 16 | g << 8 | b );
							col = 31;
						} else if ( (app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6])/3 == 1 || app.top_msg_tbl[i][6] <= 6 ) {
							r = (top_msg_col_tbl[app.top_msg_tbl[i][3]]>>16&0xff) * 66/100;
							g = (top_msg_col_tbl[app.top_msg_tbl[i][3]]>>8&0xff) * 66/100;
							b = (top_msg_col_tbl[app.top_msg_tbl[i][3]]&0xff) * 66/100;
							__setColor( app, r << 16 | g << 8 | b );
							col = 63;
						} else {
							__setColor( app, top_msg_col_tbl[app.top_msg_tbl[i][3]] );
						}

						// When scr_flg[179] is 1, a black band with the fade alpha in the top byte
						// goes behind the text. It spans 960 pixels, or screen_width shifted by
						// -screen_ofx when the screen is offset.
						if ( app.scr_flg[179] == 1 ) {
							int	dx, wd;
							dx = 0;
							wd = 960;
							if ( screen_ofx != 0 ) {
								dx = -screen_ofx;
								wd = screen_width;
							}
							fillRectRGB( dx, app.top_msg_tbl[i][1]-4, wd, KEY_DIR_SC_UP, 0x000000 | (col&0xff) << 24, 0, 1 );
						}
						setFont( 0, 36 );
						drawString_sub( app, get_pname_chg(app,app.top_msg[app.top_msg_tbl[i][2]]), app.top_msg_tbl[i][0], app.top_msg_tbl[i][1], up );
						// The font is put back to size KEY_DIR_12 after the 36-size message, so
						// other text drawn later is not affected.
						setFont( 0, KEY_DIR_12 );
						app.top_msg_tbl[i][6]--;
					}
					// A slot whose delay has ended with column 6 already at 0 is freed on that
					// frame without being drawn.
					if ( app.top_msg_tbl[i][6] == 0 ) {
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i] = string.Empty;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns which of the four party slots (scr_hensu 269–272) holds chr. When chr is absent it
	/// returns 0, the same as slot 0; btl_narabi_idx_get2 returns -1 instead.
	/// </summary>
	int btl_narabi_idx_get( GameLib app, int chr ) {
		int i, dat = 0;
		for ( i = 0; i < 4; i++ ) {
			if ( app.scr_hensu[269+i] == chr ) {
				dat = i;
				break;
			}
		}
		return dat;
	}
	int btl_narabi_idx_get2( GameLib app, int chr ) {
		int i, dat = -1;
		for ( i = 0; i < 4; i++ ) {
			if ( app.scr_hensu[269+i] == chr ) {
				dat = i;
				break;
			}
		}
		return dat;
	}
	/// <summary>
	/// Stores the action and its data for the character in party slot idx, in two blocks that start
	/// at 984 and 992. While time_stop_flg is nonzero nothing is written. The blocks stay separate
	/// only while character numbers are below 8.
	/// </summary>
	void semi_auto_dat_set( GameLib app, int idx, int koudou, int dat ) {
		if ( app.time_stop_flg == 0 ) {
			app.scr_hensu[984+app.scr_hensu[269+idx]] = (short)koudou;
			app.scr_hensu[992+app.scr_hensu[269+idx]] = (short)dat;
		}
	}
	/// <summary>
	/// Gives the first visible row of a six-row item list so that itemIdx stays on screen; for
	/// example, itemIdx 8 gives 3. In mode 3 an odd start is raised to the next even number, so 3
	/// becomes 4.
	/// </summary>
	int item_idx_start_get( GameLib app, int mode ) {
		int	idx = 0;
		int	end = 6;
		if ( mode == 3 ) end = 6;	// 飴と鞭
		if ( app.itemIdx >= end ) {
			idx = app.itemIdx - end + 1;
			if ( mode == 3 && idx%2 == 1 ) idx++;
		}
		return idx;
	}
	/// <summary>
	/// Moves idx within the action queue after its time count has changed. Characters with HP below
	/// 0 are left alone; HP 0 is still sorted. The queue is kept in descending order of
	/// btl_act_que_time_cnt, and a character goes after others with an equal count.
	/// </summary>
	void btl_que_chr_sort( GameLib app, int idx ) {
		int	i, up;
		int	end_tbl_pos;
		if ( app.btl_chr_hp[idx] < 0 ) { return; }
		end_tbl_pos = que_tbl_pos_get( app, idx );
		btl_que_chr_del( app, idx );
		// The walk starts at the last live slot and shifts entries back by one until idx fits. It
		// stops at idx's old position, so idx can stay or move later but never earlier than where
		// it was.
		for (i = app.btl_chr_max-app.btl_chr_death-1; i > 0; i--) {
			if ( app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[shared_data.btl_act_que_tbl[i-1]] || i == end_tbl_pos ) {
				shared_data.btl_act_que_tbl[i] = (Int16)idx;
				break;
			}
			shared_data.btl_act_que_tbl[i] = shared_data.btl_act_que_tbl[i-1];
		}
		if ( i == 0 ) {
			shared_data.btl_act_que_tbl[0] = (Int16)idx;
		}
	}
	/// <summary>
	/// The heal amount is column 7 percent of use_chr_mnd, raised to the floor in column KEY_DIR_1,
	/// then capped by column 11 unless that is -1. The cap is applied last, so it wins: 150 and 40
	/// give 60, the floor 80 makes it 80, and a cap of 70 makes it 70.
	/// </summary>
	int heel_hp_damage_get( GameLib app, int use_chr_mnd, int skl_no ) {
		int	hp = skill_data_tbl[skl_no][7] * use_chr_mnd/100;
		if ( hp < skill_data_tbl[skl_no][KEY_DIR_1] ) { hp = skill_data_tbl[skl_no][KEY_DIR_1]; }
		if ( skill_data_tbl[skl_no][11] != -1 && hp > skill_data_tbl[skl_no][11] ) { hp = skill_data_tbl[skl_no][11]; }
		return hp;
	}
}
