/*
 * Detects which warp zone or character a probe point or box lands on in a tile-based map, and
 * provides small direction and distance helpers. gctrl_chr_idx_search_sub first asks
 * gctrl_worp_hit_chk about warps. A hit loads the warp's destination into the warp character's
 * slot and into makParDat, and sets worp_on_flg, worp_hit_idx and worp_ret. Otherwise it scans
 * event characters for an overlap, re-probing one pixel over when the player grazes the edge of a
 * type 2 or 9 character. All state lives in GameLib arrays indexed by character or warp number.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns worp_chr_idx on a hit, the warp index itself for a type 1 character, or -1. Warps
	/// are scanned from the highest index down, so the highest matching index is used.
	/// </summary>
	int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		int i, j;
		int flg=0;

		if(num != app.plyIdx && app.gchr_char_type[num] != 1){
		 	app.gchr_flg[app.worp_chr_idx] = KEY_DIR_5;
			return -1;
		}
		for(i=app.worp_chr_cnt-1; i>=0; i--){
			if(app.worp_flg[i] != 0){
				flg =1;
				// The rectangle test is half-open, so worp_x+size is already outside. Because &&
				// binds tighter than ||, a mode 1 call passing worp_hani_chk matches even outside
				// the rectangle.
				if(x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] && y >= app.worp_y[i] && 
					 y<app.worp_y[i]+app.worp_atr_size_y[i] 
					&& (app.worp_para_cnt[i] == 3 || (app.scr_hensu[1394]&8) == 0 || app.gchr_char_type[num] == 1) || (mode == 1 && worp_hani_chk(app,x,y,i))){
					if(app.gchr_char_type[num] == 1) return i;
					if(!worp_area_in_chk(app, num, i)) return -1;
					// Before a player warp, a live gchr_spc 2 character covering the point can
					// block it, depending on its facing and the player's move direction. The j
					// loop stops at 2, so slots 0 and 1 are never considered.
					if(num == app.plyIdx && app.scr_flg[KEY_DIR_25] != 0 && app.scr_hensu[1611] > 0)
					{
						for(j=app.eveChrCnt-1;j>=2;j--)
						{
							if(app.gchr_spc[j] == 2 && gchr_chk_life(app, j) && (app.gchr_flg[j]&KEY_DIR_20) == 0)
							{
								if(x >= app.gchr_x[j] && x < app.gchr_x[j]+app.gchr_atr_size_x[j] && 
								   y >= app.gchr_y[j] && y < app.gchr_y[j]+app.gchr_atr_size_y[j])
								{
									int hit_f = 0;
									
									// Using the axis signs from muki_spd_x_get and muki_spd_y_get,
									// facing 0 (+x) blocks moves 2, 5 and 6, each of which has a
									// negative x component; the other cases follow the same
									// pattern for their axes.
									switch(app.gchr_muki[j]&3)
									{
									case 0:
										if(app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 ||
										   app.gchr_move_muki[num] == 6) hit_f = 1;
										break;
									case 2:
										if(app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 ||
										   app.gchr_move_muki[num] == 7) hit_f = 1;
										break;
									case 3:
										if(app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 ||
										   app.gchr_move_muki[num] == 4) hit_f = 1;
										break;
									case 1:
										if(app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 ||
										   app.gchr_move_muki[num] == 7) hit_f = 1;
										break;
									}
									
									if(hit_f == 1)
									{
										return -1;
									}
									
									// The first overlapping character ends the scan even when it
									// does not block.
									break;
								}
							}
						}
					}
					int chr_id = app.worp_chr_idx;
					app.worp_on_flg = 1;
					app.worp_hit_idx = i;
					// Mode 4 records the hit without relocating the warp character.
					if(mode != 4){
						app.gchr_flg[chr_id] = 1;
						// All four position copies are set, so old, make and object positions
						// agree with the destination.
						app.gchr_make_x[chr_id] = app.gchr_old_x[chr_id] = app.gchr_object_x[chr_id] = app.gchr_x[chr_id] = app.worp_x[i];
						app.gchr_make_y[chr_id] = app.gchr_old_y[chr_id] = app.gchr_object_y[chr_id] = app.gchr_y[chr_id] = app.worp_y[i];
						app.gchr_muki[chr_id] = app.worp_muki[i];
						// Facings 4 to 7 are folded to 0 to 3.
						if(app.gchr_muki[chr_id] > 3) app.gchr_muki[chr_id] -= 4;
						if(chr_id < 2){
							// Player slots also keep 16.16 fixed-point positions; x=120 gives
							// 120<<16 = 7864320.
							app.ply_fmov_x[chr_id] = app.gchr_x[chr_id] << 16;
							app.ply_fmov_y[chr_id] = app.gchr_y[chr_id] << 16;
							app.ply_fmov_muki[chr_id] = app.gchr_muki[chr_id];
						}
						for(j=0; j<4; j++) app.gchr_height[chr_id][j] = app.worp_height[i];
						app.makParCnt = app.worp_para_cnt[i];
		 				for(j=0; j<app.makParCnt; j++){
			     			app.makParDat[j] = app.worp_para[i][j];
						}
						if(app.worp_para[i][2] > 3) app.makParDat[2] -= 4;
						// Only one flag applies, checked in the order 2, 4, 8. Flag 2 keeps the
						// character's current column (object_x 300 / 60 = 5), flag 4 keeps its
						// row, and flag 8 offsets both destination coordinates along direction
						// makParDat[2] by a step of 60.
						if((app.worp_flg[i]&2) != 0) app.makParDat[0] = app.gchr_object_x[num]/60;
						else if((app.worp_flg[i]&4) != 0) app.makParDat[1] = app.gchr_object_y[num]/60;
						else if((app.worp_flg[i]&8) != 0){
							app.makParDat[0] = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], 60);
							app.makParDat[1] = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], 60);
						}
						app.gchr_atr_size_x[chr_id] = app.worp_atr_size_x[i];
						app.gchr_atr_size_y[chr_id] = app.worp_atr_size_y[i];
						app.worpPosAddX = app.worp_x_ofs[i];
						app.worpPosAddY = app.worp_y_ofs[i];
						// Name and bit numbers are stored 1-based, and 0 leaves the previous
						// backup untouched; worp_map_name 3 stores 2.
						if(app.worp_map_name[i] > 0) app.worp_name_bk = (sbyte)(app.worp_map_name[i]-1);
						if(app.worp_bit_num[i] > 0) app.worp_bit_bk = app.worp_bit_num[i];
					}
					return chr_id;
				}
				// Reached when the point is inside an active rectangle that failed the hit test.
				// It raises not_worp_dialog_flg only when it is still 0.
				if(app.not_worp_dialog_flg == 0 && x >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] && y >= app.worp_y[i] && 
					 y<app.worp_y[i]+app.worp_atr_size_y[i]) {
					if(app.worp_para_cnt[i] == 3 || (app.scr_hensu[1394]&8) != 0) app.not_worp_dialog_flg = 1;
				}
			}
		}
		// When no warp is active at all, a dialog flag of 4 or more is cleared.
		if(flg == 0) {
			if(app.not_worp_dialog_flg >= 4) app.not_worp_dialog_flg = 0;
		}
		return -1;
	}
	
	/// <summary>
	/// Returns 0 only when no warp is in progress, the box touches a warp whose muki is above 3, no
	/// movement key is held, and ply_next_talk_id minus 1000 is not that warp index; otherwise -1.
	/// </summary>
	int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
	{
		int ret = -1, i;
		if(app.now_worp_hit != 0) return -1;
		i = gctrl_worp_idx_search(app, num, x, y);
		if(i >= 0 && app.worp_muki[i] > 3 && (shared_data.joy&DEF_KEY_MOVE) == 0 && app.ply_next_talk_id-1000 != i) ret = 0;
		return ret;
	}
	
	int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
	{
		int i;
		for(i=app.worp_chr_cnt-1;i>=0;i--){
			// Unlike gctrl_worp_hit_chk, this test uses the character's box and counts touching
			// edges as overlap.
			if(app.worp_flg[i] != 0 && x+app.gchr_atr_size_x[num] >= app.worp_x[i] && x < app.worp_x[i]+app.worp_atr_size_x[i] && 
			   y+app.gchr_atr_size_y[num] >= app.worp_y[i] && y < app.worp_y[i]+app.worp_atr_size_y[i])
				return i;
		}
		return -1;
	}
	
	int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode)
	{
		return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
	}
	
	/// <summary>
	/// Result is a character index, a warp result, or -1. Bit 128 of mode makes the probe a single
	/// point, and sub bits 1, 2, 4 and 8 shift the probe center by +x, -x, +y and -y one pixel on
	/// recursive calls.
	/// </summary>
	int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
	{
		int chr_id, st, fn, add, wf, cx, cy, f;
		int f1 = 0;
		int rx, ry, tyr, tlr, tly, dir_f = 0;
		int tlx, tzx, x3;
		rx = x3 = x;
		ry = y;
		tyr = mode;
		// f and chr_id are reused here as the probe center coordinates, not as flags or ids.
		f = app.gchr_x[num]+KEY_DIR_18;
		chr_id = app.gchr_y[num]+KEY_DIR_18;
		if((mode&128) != 0){
			mode &= ~128;
			f1= 1;
		} 
		// Only the top-level call checks warps; a warp hit for a type 1 character reports
		// SYS_KEY_BUTTON_ON.
		if(sub == 0){ 
			wf = gctrl_worp_hit_chk(app, num, x, y, 0);
			if(wf >= 0){
				if(app.gchr_char_type[num] == 1) wf = SYS_KEY_BUTTON_ON;
				app.worp_ret = 1;
				return wf;
			}
		}
		// Mode 1 scans ascending, so the lowest overlapping index wins; other modes scan
		// descending.
		if(mode == 1){
		 	st = 0;
			add = 1;
			fn = app.eveChrCnt;
		}
		else{ 
			st = app.eveChrCnt-1;
			add = -1;
			fn = -1;
		}
		tlx = x;
		tzx = y;
		if(f1 == 0){
			tlx += app.gchr_atr_size_x[num]-1;
			tzx += app.gchr_atr_size_y[num]-1;
		} 
		// tlr and tly are the center of num, used for move_type 5 characters.
		tlr = app.gchr_x[num]+app.gchr_atr_size_x[num]/2;
		tly = app.gchr_y[num]+app.gchr_atr_size_y[num]/2;
		if((sub&1) != 0) f ++;
		else if((sub&2) != 0) f --;
		if((sub&4) != 0) chr_id ++;
		else if((sub&8) != 0) chr_id --;
		do{
			// Skips num itself, ply_act_num, the warp character, dead characters and those flagged
			// KEY_DIR_20.
			if(st != num && st != app.ply_act_num && st != app.worp_chr_idx && gchr_chk_life(app, st) && (app.gchr_flg[st]&KEY_DIR_20) == 0){
				if(app.gchr_move_type[st] == 5){
					if(sub == 0 && tlr >= app.gchr_x[st] && tlr <= app.gchr_x[st]+(app.gchr_atr_size_x[st]-1) && tly >= app.gchr_y[st] && tly <= app.gchr_y[st]+(app.gchr_atr_size_y[st]-1)) return st;
				}else if(app.gchr_char_type[st] == 2 || app.gchr_char_type[st] == 9){
					// For player slots the probe center is compared with the target's center and
					// half-size; with a 60-wide target (cx 30), offsets of 20 and 10 are a strict
					// hit.
					if(num < 2){
						int slx, slz, shby, shz, shn, shy;
						cx = app.gchr_atr_size_x[st]/2;
						slx = app.gchr_x[st]+cx;
						shy = shn = f-slx;
						if(shn < 0) shn *= -1;
						cy = app.gchr_atr_size_y[st]/2;
						slz = app.gchr_y[st]+cy;
						shz = shby = chr_id-slz;
						if(shby < 0) shby *= -1;
						if(shn < cx && shby < cy) return st;
						if(sub == 0){
							// Landing exactly on an edge sets dir_f bits by the sign of each
							// offset. The bits always shift the probe one pixel away from this
							// character's center, for example shy=30 sets bit 1 and f+1.
							if(shn <= cx && shby <= cy){
								if(shn == cx || shby == cy){
									if(shn == cx && shby == cy){
										if(shy < 0) dir_f |= 2;
										else dir_f |= 1;
										if(shz < 0){
											dir_f |= 8;
										}else{
											dir_f |= 4;
										}
									} else if(shn == cx){
										if(shy < 0){
											dir_f |= 2;
										}else{
											dir_f |= 1;
										}
									} else if(shz < 0){
										dir_f |= 8;
									}else{
										dir_f |= 4;
									}
								}
							}
							if(dir_f != 0 && sub == 0){
								// With sub nonzero, only the strict player-slot test can return a
								// character, so the recursion finds only type 2 or 9 neighbours.
								int a1 = gctrl_chr_idx_search_sub(app, num,(short) rx,(short) ry, tyr, dir_f);
								if(a1 != -1 && a1 != st) return a1;
								dir_f = 0;
							}
						}
					}else if(sub == 0 && f >= app.gchr_x[st] && f <= app.gchr_x[st]+(app.gchr_atr_size_x[st]-1) && chr_id >= app.gchr_y[st] && chr_id <= app.gchr_y[st]+(app.gchr_atr_size_y[st]-1)) return st;
				}else if(x3 <= app.gchr_x[st]+(app.gchr_atr_size_x[st]-1) && tlx >= app.gchr_x[st] && ry <= app.gchr_y[st]+(app.gchr_atr_size_y[st]-1) && tzx >= app.gchr_y[st] && sub == 0) return st;
			}
			st += add;
		} while(st != fn);
		return -1;
	}
	
	//一番近い敵キャラのインデックスを検索
	int near_mst_get(GameLib app, short posX, short posY, int height, short disChk)
	{
		int i;
		int ret, las;
		int cn;
		int chk_flg;
		int height2;
		
		// The KEY_DIR_4 bit turns off height matching; KEY_DIR_3 masks the height level.
		chk_flg = height&KEY_DIR_4;
		height &= KEY_DIR_3;
		ret = -1;
		las = int.MaxValue;
		// A positive disChk admits only characters strictly closer than it.
		if(disChk > 0)las = disChk;
		for(i=app.mst_idx_sta;i<=app.mst_idx_max;i++)
		{
			if(gchr_chk_life(app, i) && 
			   scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0 && 
			   chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && 
			   app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1)
			{
				if((chk_flg != 0 || app.gchr_height[i][app.gchr_muki[i]&3] == height))
				{
					// Uses Manhattan distance: a character at (100,40) from (70,80) scores
					// 30+40=70. Ties keep the lower index because the comparison is strict.
					cn = app.gchr_x[i]-posX;
					height2 = app.gchr_y[i]-posY;
					if(cn < 0) cn *= -1;
					if(height2 < 0) height2 *= -1;
					cn += height2;
					if(las > cn)
					{
						las = cn;
						ret = i;
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// True only if chk has zero gchr_mtk_cnt, num has zero gchr_act_cnt, and both sit at the same
	/// height for their facings. A muki of 9999 skips the range check.
	/// </summary>
	bool char_atr_chk(GameLib app, int num, int muki, int chk)
	{
		bool ret=false;
		sbyte mtk = app.gchr_mtk_cnt[chk];
		if(mtk == 0 && app.gchr_act_cnt[num] == 0){
			if(app.gchr_height[num][app.gchr_muki[num]&3] != app.gchr_height[chk][app.gchr_muki[chk]&3]) return false;
			if(muki == 9999) return true;
			if(chr_wid_range_chk(app, num, chk, muki, 8) != 0) return true; 
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the first matching type 1 index scanning downward, or -1 when the loop runs out.
	/// </summary>
	int char_atr_chk2(GameLib app, int num, int tarDis)
	{
		int i;
		for(i=app.eveChrCnt-1; i>=0; i--){
			if(app.gchr_char_type[i] != 1 || i == num || i == app.ply_act_num || i == app.ply_sub_num) continue;
			if(app.gchr_height[i][app.gchr_muki[i]&3] == app.gchr_height[num][app.gchr_muki[num]&3] 
			   && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) 
				 && (app.gchr_flg[i]&KEY_DIR_20) == 0 && chr_wid_range_chk(app, num, i, 127, tarDis) != 0) break;
		}
		return i;
	}
	
	void run_scr_work_clr(GameLib app)
	{
		int i, j;
		app.spd_mul = 0;
		app.gchr_main_sub_flg = 0;
		if(app.scr_move_flg > 0) app.scr_move_flg --;
		if(app.move_add_lock > 0) app.move_add_lock --;
		for(i=0;i<app.map_size_x;i++){
			for(j=0;j<app.map_size_y;j++){
				// The 8192 bit is tested before the count is reset, so it survives only on cells
				// whose count was nonzero during the last frame.
				if((app.map_data[i][j]&8192) != 0 && app.map_atr_cnt[i][j] == 0) app.map_data[i][j] &= ~8192;
				app.map_atr_cnt[i][j] = 0;
			}
		}
		app.map_top_obj_wind_flg = 0;
		ship_btn_ctrl_init(app);
	}

	//一番近いキャラが主人公のどの方向にいるか
	int talk_dir_chk(GameLib app, int chr_id, int ply_id)
	{
		int ret=-1,xa;
		int yb=0,yg=0,cx;
		
		if((app.gchr_flg[chr_id]&128) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 37){
			if(app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60){
				xa = cx = app.gchr_x[chr_id]-app.gchr_x[ply_id];
				yg = yb = app.gchr_y[chr_id]-app.gchr_y[ply_id];
				if(cx < 0) cx *= -1;
				if(yg < 0) yg *= -1;
				if(cx > yg){
					yb = 0;
				}else{
					xa = 0;
				}
				if(xa > 0){
					ret=2;
				}else if(xa < 0){
					ret=0;
				}
				if(yb > 0){
					ret=1;
				}else if(yb < 0){
					ret=3;
				}
			}
			else ret = app.gchr_muki[chr_id];
		}
		return ret;
	}
	
	/// <summary>
	/// 49152/65536 is 0.75 with truncation, so spd 8 gives 6 and spd 5 gives 3.
	/// </summary>
	int muki_spd_x_get(GameLib app, int muki, int spd)
	{
		int ret=0;
		switch(muki){
			case 0:
				ret = spd;
				break;
			case 2:
				ret = 0 - spd;
				break;
			case 4:
			case 7:
				ret = spd*49152/65536; //0.75倍
				break;
			case 5:
			case 6:
				ret = 0 - spd*49152/65536; //0.75倍
				break;
		}
		return ret;
	}

	int muki_spd_y_get(GameLib app, int muki, int spd)
	{
		int ret;
		ret = 0;
		switch(muki){
			case 3:
				ret = spd;
				break;
			case 1:
				ret = 0 - spd;
				break;
			case 6:
			case 7:
				ret = spd*49152/65536; //0.75倍
				break;
			case 4:
			case 5:
				ret = 0 - spd*49152/65536; //0.75倍
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// Returns 1 when images 60 and 61 appear in either order at the same position; a -1 id gives
	/// 0.
	/// </summary>
	int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
	{
		int ret=0;
		if(talk_id != -1 && bk_talk_id != -1){
			if(app.gchr_image_num[talk_id] == 60 && app.gchr_image_num[bk_talk_id] == 61 || (app.gchr_image_num[talk_id] == 61 && app.gchr_image_num[bk_talk_id] == 60)){
				if(app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]){
					ret=1;
				}
			}
		}
		return ret;
	}
}
