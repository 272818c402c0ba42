/*
 * Packs bit flags and 32-bit values into the short and sbyte script arrays, picks map BGM and
 * battle backgrounds, builds character slots and draws character frames. gchr_init clears the
 * per-map tables and sentinels that gchr_Chara then fills slot by slot, so it runs first.
 * gchr_Chara feeds chest, shop-character and minimap state, and it restores the player from
 * continue or warp data kept in scr_hensu. gchr_Reset returns a slot to the make_* values that
 * gchr_Chara saved. draw_chr and draw_chr_alpha cull and draw chr_ptn frames, and top_draw_chr_req
 * queues up to two frames for top_draw_chr_disp to draw later.
 */
using UnityEngine;

public partial class gameSystem
{
	// The battle background of each map after the field (scr_hensu[299] - 1): the town fights before background 3;
	// no point of it changes that.
	int[][] btl_btbg_chg_tbl = { new int[] { -1 } };
	int[] btl_btbg_tbl = { 3 };
	// Character patterns, six entries each (draw_chr, draw_chr_alpha): source x, source y, width, height and the
	// offset of the drawing point (a 32 x 48 chip drawn by its feet; a row of four frames for each facing).
	int[] chr_ptn = {
		0, 0, 32, 48, 16, 40, 32, 0, 32, 48, 16, 40, 64, 0, 32, 48, 16, 40, 96, 0, 32, 48, 16, 40,
		0, 48, 32, 48, 16, 40, 32, 48, 32, 48, 16, 40, 64, 48, 32, 48, 16, 40, 96, 48, 32, 48, 16, 40,
		0, 96, 32, 48, 16, 40, 32, 96, 32, 48, 16, 40, 64, 96, 32, 48, 16, 40, 96, 96, 32, 48, 16, 40,
		0, 144, 32, 48, 16, 40, 32, 144, 32, 48, 16, 40, 64, 144, 32, 48, 16, 40, 96, 144, 32, 48, 16, 40,
	};
	// By map - 1: the BGM of each map other than the field (map 0 picks its own).
	int[] map_bgm_tbl = { 2 };
	/// <summary>
	/// Treats the len shorts from sdat[idx] as one bit field of KEY_DIR_4 bits per short and clears
	/// (set 0) or sets bit number bit, counted from 1. After the decrements the short is bit /
	/// KEY_DIR_4 and the bit inside it is the remainder. A bit past the last short writes nothing.
	/// </summary>
	void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set)
	{
		int a = 0;
		// 初期値の調整
		bit--;
		len--;
		// サイズ調整
		a = bit / KEY_DIR_4;
		bit %= KEY_DIR_4;
		if (len < a)
		{
			return;
		}
		if (set == 0)
		{
			sdat[idx + a] &= (short)~(1 << bit);
		}
		else
		{
			sdat[idx + a] |= (short)(1 << bit);
		}
	}

	/// <summary>
	/// Uses the same 1-based numbering and layout as sint_bit_set and returns 1 or 0; a bit beyond
	/// the len shorts reads as 0. gchr_Chara calls it with len 2 on scr_hensu from 319 + map * 2 to
	/// see if a chest is open.
	/// </summary>
	int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit)
	{
		int a = 0;
		// 初期値の調整
		bit--;
		len--;
		// サイズ調整
		a = bit / KEY_DIR_4;
		bit %= KEY_DIR_4;
		if (len < a)
		{
			return 0;
		}
		if ((sdat[idx + a] & (1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Joins two shorts, low half first: the low short is masked to unsigned 16 bits and the high
	/// one keeps its sign, so -1 with a high short of 0 gives 65535, and a high short of -1 makes
	/// the result negative.
	/// </summary>
	int sint_get(GameLib app, short[] sdat, int idx)
	{
		int a = (sdat[idx] & 0xffff) + (sdat[idx + 1] * 0x10000);
		return a;
	}

	/// <summary>
	/// Splits dat into low and high 16 bits in the layout that sint_get reads back.
	/// </summary>
	void sint_set(GameLib app, short[] sdat, int idx, int dat)
	{
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx + 1] = (short)((dat >> 16) & 0xffff);
	}

	/// <summary>
	/// Reads the pair as sint_get does, adds, and writes both halves back, so a carry reaches the
	/// high short: 65535 plus 1 becomes low 0, high 1.
	/// </summary>
	void sint_add(GameLib app, short[] sdat, int idx, int add)
	{
		int a = (sdat[idx] & 0xffff) + (sdat[idx + 1] * 0x10000);
		a += add;
		sdat[idx] = (short)(a & 0xffff);
		sdat[idx + 1] = (short)((a >> 16) & 0xffff);
	}

	/// <summary>
	/// The sign of the result tells whether the stored value is below, equal to or above chk.
	/// </summary>
	int sint_cmp(GameLib app, short[] sdat, int idx, int chk)
	{
		int a = (sdat[idx] & 0xffff) + (sdat[idx + 1] * 0x10000);
		a -= chk;
		return a;
	}

	/// <summary>
	/// Reads siz bytes as a little-endian number: the loop starts at the last byte and shifts
	/// earlier bytes in below it, each masked to 0..255 so negative sbytes add no sign bits; bytes
	/// 0x34, 0x12 with siz 2 give 0x1234.
	/// </summary>
	int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz)
	{
		int a;
		int b = 0;
		for (a = siz - 1; a >= 0; a--)
		{
			b <<= 8;
			b |= bdat[idx + a] & 0xff;
		}
		return b;
	}

	void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz)
	{
		for (int a = 0; a < siz; a++)
		{
			bdat[idx] = (sbyte)(dat & 0xff);
			idx++;
			dat >>= 8;
		}
	}

	/// <summary>
	/// Sets or clears flag num in the scr_flg bytes from idx, eight per byte and counted from 0,
	/// unlike the 1-based sint_bit_set: num 10 is bit 2 of scr_flg[idx + 1].
	/// </summary>
	void bflg_set(GameLib app, int idx, int num, int bit)
	{
		int a = num / 8;
		num %= 8;
		if (bit != 0)
		{
			app.scr_flg[idx + a] |= (sbyte)(1 << num);
		}
		else
		{
			app.scr_flg[idx + a] &= (sbyte)~(1 << num);
		}
	}

	int bflg_chk(GameLib app, int idx, int num)
	{
		int a = num / 8;
		num %= 8;
		if ((app.scr_flg[idx + a] & (1 << num)) != 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Vibration starts only while shared_data.sys_save[3] is nonzero and time is not 99; every
	/// other time value gives the same start, because the length is not passed on.
	/// </summary>
	void vib_time_set(GameLib app, int time)
	{
		if (shared_data.sys_save[3] != 0)
		{
			if (time != 99)
			{
				vib_set();
			}
		}
	}

	void vib_set()
	{
		gameLibWork.vib_cnt = 1;
	}

	int warp_use_chk(GameLib app, int chr)
	{
		int a = 0;
		return a;
	}

	int all_warp_use_chk(GameLib app)
	{
		int a = 0;
		return a;
	}

	/// <summary>
	/// scr_hensu[88] is a one-shot request: 99 stops the BGM, any other value of 0 or more plays
	/// that track, and the request then resets to -1. Below 0 the map decides: scr_flg[100] nonzero
	/// gives track 1; the field (scr_hensu[299] 0) gives 9 while air_ship_ofy is above 0, else 0;
	/// other maps read map_bgm_tbl at map - 1.
	/// </summary>
	void map_bgm_req_set(GameLib app)
	{
		if (app.scr_hensu[88] < 0)
		{
			if (app.scr_flg[100] != 0)
			{
				bgm_req(app, 1);
			}
			else if (app.scr_hensu[299] == 0)
			{
				if (app.air_ship_ofy > 0)
				{
					bgm_req(app, 9);
				}
				else
				{
					bgm_req(app, 0);
				}
			}
			else
			{
				bgm_req(app, map_bgm_tbl[app.scr_hensu[299] - 1]);
			}
		}
		else
		{
			if (app.scr_hensu[88] == 99)
			{
				bgm_stop(app);
			}
			else
			{
				bgm_req(app, app.scr_hensu[88]);
			}
			app.scr_hensu[88] = -1;
		}
	}

	/// <summary>
	/// Returns the btl_btbg_tbl default unless the map's change row starts with 0 or more and the
	/// player stands in a listed stop point. A row holds records, each a background number followed
	/// by point numbers and ended by -1, and the first record that lists the player's point wins.
	/// </summary>
	int btl_map_num_set(GameLib app, int map_num)
	{
		int a, b;
		int f = btl_btbg_tbl[map_num];			// デフォのBGを採用する
		int g;
		int h = 9999;								// 現在いる場所の登録されたポイント番号
		// 強制イベント変更フラグ判定
		if (btl_btbg_chg_tbl[map_num][0] >= 0)
		{
			// 現在座標からポイント番号を得る
			for (a = 0; a < app.scr_stop_cnt; a++)			// point
			{
				// The first rectangle that holds the player is taken; the left and top edges count
				// as inside, the right and bottom edges do not.
				if (app.gchr_x[app.plyIdx] >= app.scr_stop[a][0] && app.gchr_x[app.plyIdx] < app.scr_stop[a][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[a][1] && app.gchr_y[app.plyIdx] < app.scr_stop[a][3])
				{
					h = a;
					break;
				}
			}
			// もし見つかった場合のみ条件に合うイベントを探す
			if (h < app.scr_stop_cnt)
			{
				a = 0;
				// Example: with a record 5, 2, 7, -1 and the player in point 7, the result is 5;
				// if no record lists the point, the default stays.
				while (a < btl_btbg_chg_tbl[map_num].Length)
				{
					b = 0;
					// 設定されているBGナンバー
					g = btl_btbg_chg_tbl[map_num][a++];
					// ポイント番号のチェック
					while (btl_btbg_chg_tbl[map_num][a++] != -1)			// point num
					{
						// マップナンバーとポイント番号が一致した場合BGナンバーを得る
						if (btl_btbg_chg_tbl[map_num][a - 1] == h)
						{
							f = g;
							b = 1;
							break;
						}
					}
					// マップナンバーにもポイント番号にも一致した場合
					if (b == 1)
					{
						break;
					}
				}
			}
		}
		return f;
	}

	/// <summary>
	/// Clears the character state that gchr_Chara fills next. 115 is the slot count, and gchr_Chara
	/// ignores numbers at or above it. tboxIdx -1 lets the first chest claim it, and mst_chr_idx
	/// and obj_chr_idx start at 115 so the lowest shop slot replaces them.
	/// </summary>
	void gchr_init(GameLib app)
	{
		app.mag_atk_cnt = 0;
		app.ply_atr_now_eve = -1;
		app.quick_save_flg = 0;
		app.movKey = app.magTrg = 0;
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = app.selMnu = app.selItm = 0;
		app.cptDrw = 0;
		shared_data.mnuFlg = 0;
		for (int a = 0; a < 115; a++)
		{
			app.gchr_flg[a] = app.gchr_flg2[a] = 0;
		}
		for (int a = 0; a < 4; a++)
		{
			app.map_item_max_keep_tbl[a][0] = app.map_item_max_keep_tbl[a][1] = 0;
		}
		for (int a = 0; a < KEY_DIR_20; a++)
		{
			app.tbox_map_idx_tbl[a] = 0;
		}
		app.pshChr = -1;
		app.player_walk_end_flg = 0;
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.map_tbox_idx = -1;
		app.mov_vec = app.mov_joy_old = 0;
		move_chr_init(app);
		for (int a = 0; a < 100; a++)
		{
			app.worp_flg[a] = 0;
		}
		app.worp_chr_idx = -1;
		app.worp_snd_flg = 0;
		app.mst_chr_idx = app.obj_chr_idx = 115;
		app.scr_hensu[84] = -1;
		fukidasi_ctrl(app, -1);
		for (int a = 0; a < 8; a++)
		{
			app.mimic_idx_tbl[a] = -1;
		}
		kakoi_init(app);
		kotei_flo_init(app);
		ship_btn_ctrl_init(app);
	}

	/// <summary>
	/// Builds slot num from map data: the tile position and hit size are multiplied by 60 and hp by
	/// 10. The generic setup runs first, and then at most one branch by slot, image or type
	/// overrides it.
	/// </summary>
	void gchr_Chara(GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		int uv, a, b, f;
		short h, i;
		// Flag pairs picked by char_think 1 to 7; the first value is ORed into gchr_flg and the
		// second into gchr_flg2.
		int[][] r = new int[][] {
			new int[]{USER_KEY_BUTTON_MAX, 0},
			new int[]{SYS_KEY_BUTTON_ON, 0},
			new int[]{128, 0},
			new int[]{128, 8},
			new int[]{192, 8},
			new int[]{0x200000, 0},
			new int[]{0x400000, 0}
		};
		if (num >= 115)
		{
			return;
		}
		x *= 60;
		y *= 60;
		// After a warp the map's own start point and facing go to scr_hensu[1111], [1112] and
		// [316]. Then, if worpPosX is 0 or more, the warp destination replaces them unscaled.
		// worpFlg is cleared so later slots skip this step.
		if (num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1111] = x;
			app.scr_hensu[1112] = y;
			app.scr_hensu[316] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = app.worpMuki;
			}
			if (app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}
		app.gchr_spc[num] = -1;
		// Type 5 keeps its move type in gchr_spc; move types 5 and 6 become type 4 with move 1 and
		// so reach the sp_chr_req branch.
		if (char_type == 5)
		{
			app.gchr_spc[num] = move_type;
			switch (move_type)
			{
			case 5:
			case 6:
				char_type = 4;
				move_type = 1;
				break;
			}
		}
		app.gchr_eve[num] = (sbyte)char_eve;
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		app.gchr_ofs_x[num] = 0;
		app.gchr_ofs_y[num] = 0;
		// Above 100, char_def2 and char_spd give a draw offset (105 gives 5); otherwise they shift
		// the stored position itself, where 30 is half a tile.
		if (char_def2 > 100)
		{
			app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
		}
		else
		{
			x += char_def2;
		}
		if (char_spd > 100)
		{
			app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
		}
		else
		{
			y += char_spd;
		}
		// The make_* copies hold the spawn point that gchr_Reset restores; h and i keep it for the
		// player's save below.
		app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = h = x;
		app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = i = y;
		app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
		app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang;
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_stp_cnt[num] = app.gchr_act_cnt[num] = app.gchr_muki_chg[num] = 0;
		app.gchr_char_type[num] = char_type;
		app.gchr_atr_type[num] = 1;
		app.gchr_atr_size_x[num] = char_str * 60;
		app.gchr_atr_size_y[num] = char_def1 * 60;
		if (char_think != 0)
		{
			app.gchr_flg[num] |= r[char_think - 1][0];
			app.gchr_flg2[num] |= r[char_think - 1][1];
		}
		// Alpha is read as an unsigned byte: a value over 100 sets flag 0x40000000 and drops by
		// 100, so 150 (sbyte -106) gives 50. After that, 0 or anything over 100 means 100, and 1
		// means 0, which is fully transparent.
		if (char_alp != 0)
		{
			uv = char_alp & 0xff;
			if (uv > 100)
			{
				char_alp = (sbyte)(uv - 100);
				app.gchr_flg[num] |= 0x40000000;
			}
		}
		if (char_alp <= 0 || char_alp > 100)
		{
			char_alp = 100;
		}
		else if (char_alp == 1)
		{
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;
		app.gchr_hp[num] = app.gchr_hp_max[num] = (short)(char_hp * 10);
		app.gchr_spd[num] = app.gchr_bas_spd[num] = (KEY_DIR_3);
		app.gchr_make_z[num] = app.gchr_old_z[num] = app.gchr_object_z[num] = app.gchr_z[num] = app.gchr_bef_z[num] = 0;
		app.gchr_add_pru[num] = 0;
		app.gchr_rot_add[num] = app.gchr_add_pru_cnt[num] = 0;
		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		// プレイヤーなら
		if (num == app.plyIdx)
		{
			app.con_mst_flg = 0;
			// Continue restores the position, spawn point and facing that an earlier call stored
			// in scr_hensu[294] to [297] and [1110].
			if (app.continue_flg != 0)
			{
				x = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[294];
				y = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[295];
				h = app.scr_hensu[296];
				i = app.scr_hensu[297];
				muki = app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)app.scr_hensu[1110];
				char_ang = app.gchr_make_ang[num] = app.gchr_ang[num] = 0;
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
			}
			// ワープ直後なら
			else if (app.worpWalk != 0)
			{
				// The player steps worpWalk / 4 tiles along the facing: even muki moves x by muki
				// - 1 and odd muki moves y by 2 - muki. With worpWalk 8, muki 0 moves x by -120
				// and muki 3 moves y by -120.
				if ((muki & 1) == 0)
				{
					x += (short)((muki - 1) * (app.worpWalk / 4) * 60);
					app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				}
				else
				{
					y += (short)((2 - muki) * (app.worpWalk / 4) * 60);
					app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				}
			}
			if (app.scr_hensu[299] == 0)
			{
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			// The final position, spawn point and facing are written to the scr_hensu slots that
			// the continue branch reads.
			app.gchr_hp[num] = app.gchr_hp_max[num] = 1;
			app.scr_hensu[294] = x;
			app.scr_hensu[295] = y;
			app.scr_hensu[296] = app.gchr_make_x[app.plyIdx] = h;
			app.scr_hensu[297] = app.gchr_make_y[app.plyIdx] = i;
			app.scr_hensu[1110] = muki;
			chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= 0x6000;
			app.gchr_atr_type[num] = 1;
			app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
			// 操作キャラ
			gctrl_play_make(app, num);
		}
		// ドリルモグラ
		else if (num == 1 && image_num == 95)
		{
			// Slots 1 and 2 take their position from scr_hensu and their facing from scr_flg in
			// place of the map data.
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = app.scr_hensu[253];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = app.scr_hensu[254];
			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = app.scr_flg[KEY_DIR_27];
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
		}
		// 飛空艇
		else if (num == 2 && image_num == 96)
		{
			// 追加機体
			if (airship_typ_get(app) == 3)
			{
				app.gchr_image_num[num] = image_num = 98;
			}
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = app.scr_hensu[93];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = app.scr_hensu[94];
			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = app.scr_flg[KEY_DIR_28];
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
		}
		// イベント
		else if (num == 999 && image_num == KEY_DIR_15)
		{
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = app.scr_hensu[95];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = app.scr_hensu[96];
			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = app.scr_flg[KEY_DIR_19];
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
		}
		// 花火キャラ
		else if (image_num == 94)
		{
			kakoi_req(app, num);
		}
		// 宝箱
		else if (image_num == KEY_DIR_MAX || image_num == 58)
		{
			// Chests need consecutive slots from tboxIdx: the offset plus the get_map_item_num
			// base gives the bit b + 1. A set bit shows the chest open with minimap mark -1;
			// otherwise the mark is 3. With a first slot of 40, slot 42 and a base of 5, bit 8 is
			// checked.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}
			a = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
			b = num - app.tboxIdx + a;
			f = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
			if (b < KEY_DIR_20 && num - app.tboxIdx < f && sint_bit_get(app, app.scr_hensu, 319 + (app.scr_hensu[299] * 2), 2, b + 1) != 0)
			{
				tbx_open_set(app, num);
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
			}
			else
			{
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
			}
			map_item_max_add(app, (char_dam - 1), b);
		}
		// ワープ
		else if (char_type == KEY_DIR_0)
		{
			mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
		}
		// お店の人
		else if (char_type == KEY_DIR_1)
		{
			// Shop characters get gchr_flg2 set to 2, which replaces any think bits. Move types 0
			// to 2 become type 2 with move 1: type 0 goes to worp_chr_idx, and types 1 and 2 keep
			// the lowest slot in mst_chr_idx or obj_chr_idx.
			app.gchr_flg2[num] = 2;
			switch (move_type)
			{
			case 0:
				app.worp_chr_idx = num;
				app.gchr_flg[num] |= KEY_DIR_4;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 1:
				if (app.mst_chr_idx > num)
				{
					app.mst_chr_idx = num;
				}
				app.gchr_flg[num] |= KEY_DIR_4;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 2:
				if (app.obj_chr_idx > num)
				{
					app.obj_chr_idx = num;
				}
				app.gchr_flg[num] |= KEY_DIR_4;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 3:
				break;
			}
		}
		else if (char_type == 4)
		{
			sp_chr_req(app, num);
		}
		else if (move_type == 5)
		{
			mov_flor_init(app, num);
		}
		else if (move_type >= 10 && move_type <= KEY_DIR_1)
		{
			app.gchr_hp[num] = 1;
			app.gchr_spd[num] = app.gchr_bas_spd[num] = (6);
		}
		gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
	}

	/// <summary>
	/// Swaps the closed chest image for its open one and sets flag 0x20000000; the -1 row ends the
	/// search, and an image not in the table becomes 0.
	/// </summary>
	void tbx_open_set(GameLib app, int num)
	{
		sbyte[][] a = new sbyte[][] {
			new sbyte[]{KEY_DIR_MAX, 57},
			new sbyte[]{58, 59},
			new sbyte[]{-1, 0}
		};
		int b = 0;
		sbyte f = 0;
		for (; a[b][0] != -1; b++)
		{
			if (app.gchr_image_num[num] == a[b][0])
			{
				f = a[b][1];
				break;
			}
		}
		app.gchr_image_num[num] = f;
		app.gchr_flg[num] |= 0x20000000;
	}

	/// <summary>
	/// Puts the map's second word KEY_DIR_4 bits above its first, each masked to 16 bits.
	/// </summary>
	int tbx_bit_data_get(GameLib app, int mapNum)
	{
		int a;
		int b = 0;
		for (a = 1; a >= 0; a--)
		{
			b <<= KEY_DIR_4;
			b |= app.scr_hensu[319 + a + (mapNum * 2)] & 0xffff;
		}
		return b;
	}

	/// <summary>
	/// True only if gchr_flg masked with KEY_DIR_5 equals exactly 1; gchr_Chara ORs 1 into the
	/// flags of every slot it builds.
	/// </summary>
	bool gchr_chk_life(GameLib app, int num)
	{
		if ((app.gchr_flg[num] & KEY_DIR_5) == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// set_hit_atr gets false at the current object position before the make_* values overwrite it,
	/// since that spot can't be named afterwards.
	/// </summary>
	void gchr_Reset(GameLib app, int num)
	{
		set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num];
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num];
		app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num];
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}

	void top_draw_chr_init(GameLib app)
	{
		app.top_draw_cnt = 0;
	}

	/// <summary>
	/// Only two entries fit; any later request is dropped until top_draw_chr_init resets the count.
	/// </summary>
	void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage)
	{
		if (app.top_draw_cnt < 2)
		{
			int a = app.top_draw_cnt;
			app.top_draw_idx[a] = idx;
			app.top_draw_x[a] = x;
			app.top_draw_y[a] = y;
			app.top_draw_pat[a] = pat;
			app.top_draw_alpha[a] = alpha;
			app.top_draw_rgb_alpha[a] = rgb_alpha;
			app.top_draw_kage[a] = kage;
			app.top_draw_cnt++;
		}
	}

	/// <summary>
	/// A frame whose two alphas are both 100 goes through draw_chr, and any other through
	/// draw_chr_alpha.
	/// </summary>
	void top_draw_chr_disp(GameLib app)
	{
		for (int a = 0; a < app.top_draw_cnt; a++)
		{
			if (app.top_draw_alpha[a] == 100 && app.top_draw_rgb_alpha[a] == 100)
			{
				draw_chr(app, app.top_draw_idx[a], app.top_draw_x[a], app.top_draw_y[a], app.top_draw_pat[a], app.top_draw_kage[a]);
			}
			else
			{
				draw_chr_alpha(app, app.top_draw_idx[a], app.top_draw_x[a], app.top_draw_y[a], app.top_draw_pat[a], app.top_draw_alpha[a], app.top_draw_rgb_alpha[a], app.top_draw_kage[a]);
			}
		}
	}

	/// <summary>
	/// Row pat * 6 gives width a, height b and anchor f, g, so the top-left is x - f, y - g.
	/// Culling uses -screen_ofx and scr_put_dot_size_x, each widened by half the screen width under
	/// zoom, and scr_ofs is added only afterwards.
	/// </summary>
	void draw_chr_alpha(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage)
	{
		int a, b, f, g;
		pat *= (6);
		b = chr_ptn[pat + 3] & 0xff;
		f = chr_ptn[pat + 4];
		g = chr_ptn[pat + 5];
		a = chr_ptn[pat + 2] & 0xff;
		// 画面からはみ出してないかの判定
		int i = -screen_ofx;
		int r = app.scr_put_dot_size_x;
		if (layer_zoom[1] != 1.0F || zoom_normal_flg != 0)
		{
			i = -screen_ofx - (screen_width / 2);
			r = app.scr_put_dot_size_x + (screen_width / 2);
		}
		// A frame that crosses the right bound is trimmed, and skipped when nothing is left; one
		// that ends at or before the left bound is skipped. With x 100, f 16, width 32 and bound
		// 110, the width becomes 26.
		if (x - f + a > r)
		{
			a = r - (x - f);
			if (a <= 0)
			{
				return;
			}
		}
		else if (x - f + a <= i)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		int u, v, w;
		// 影ONの場合
		if (kage != 0)
		{
			// The shadow is drawn first, with its 70 scaled by alpha: alpha 50 gives 35.
			int z = 70 * alpha / 100;
			draw_ptn_sub2(app, 222, x - f, y + (KEY_DIR_20), 100, 100, 0, z, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		// 転置チェック
		u = v = 0;
		w = app.trans_mode & 3;
		if (w != 0)
		{
			a = chr_ptn[pat + 2] & 0xff;
			w *= 90;
			u = a / 2;
			v = b / 2;
		}
		SprReqSub(shared_data.all_img[idx], x - f, y - g, chr_ptn[pat + 0], chr_ptn[pat + 1], chr_ptn[pat + 2], b, u, v, 100, 100, w, -1, 0, alpha, rgb_alpha);
		shared_data.sprite_hanten_flg = 0;
	}

	/// <summary>
	/// The same lookup, culling and shadow as draw_chr_alpha, at full opacity. img_type_tbl 1 draws
	/// through IdrawImageNumCut and 2 through drawTex_cut; any other value draws nothing.
	/// </summary>
	void draw_chr(GameLib app, int idx, int x, int y, short pat, int kage)
	{
		int a, b, f, g;
		int[] h = new int[4];
		pat *= (6);
		b = chr_ptn[pat + 3] & 0xff;
		f = chr_ptn[pat + 4];
		g = chr_ptn[pat + 5];
		a = chr_ptn[pat + 2] & 0xff;
		// 画面からはみ出してないかの判定
		int i, r, u, v;
		int w = -screen_ofx;
		int z = app.scr_put_dot_size_x;
		if (layer_zoom[1] != 1.0F || zoom_normal_flg != 0)
		{
			w = -screen_ofx - (screen_width / 2);
			z = app.scr_put_dot_size_x + (screen_width / 2);
		}
		if (x - f + a > z)
		{
			a = z - (x - f);
			if (a <= 0)
			{
				return;
			}
		}
		else if (x - f + a <= w)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		// 影ONの場合
		if (kage != 0)
		{
			draw_ptn_sub2(app, 222, x - f, y + (KEY_DIR_20), 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - f, y - g, chr_ptn[pat + 0], chr_ptn[pat + 1], chr_ptn[pat + 2], b);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			i = x - f;
			r = y - g;
			h[0] = (chr_ptn[pat + 0] & 0xff);
			h[1] = (chr_ptn[pat + 1] & 0xff);
			u = a;
			v = b;
			// The part past the left or top edge is taken from the visible size, and nothing is
			// drawn if none is left: a left edge at -10 leaves 22 of 32 columns.
			if (i < 0)
			{
				u += i;
				i = 0;
			}
			if (r < 0)
			{
				v += r;
				r = 0;
			}
			if (u > 0 && v > 0)
			{
				h[2] = (chr_ptn[pat + 2] & 0xff);
				h[3] = (chr_ptn[pat + 3] & 0xff);
				drawTex_cut(app, idx, x - f, y - g, 0, 0, 1, h);
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}
}
