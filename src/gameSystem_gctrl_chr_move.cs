public partial class gameSystem{
	int move_time_cnter;
	int move_time_cnter_w;
	/// <summary>
	/// Moves character num one step in direction code and returns 0 on every path. Codes 0 to 3
	/// move along one axis; 4 to 7 move along both axes, and code is then folded to 0 or 2 for
	/// facing. The target is checked against the map and other characters, and a slide from
	/// chr_nuru_move_chk may replace it. If the move is allowed, the target goes to gchr_object_x/y
	/// and gctrl_gchr_move_add takes the first step; otherwise the blocked case is handled by move
	/// type. A negative code repeats gchr_old_move, and -2 also zeroes movesize and speed so
	/// nothing moves.
	/// </summary>
	private int gctrl_gchr_move( GameLib app, int num,sbyte code,short movesize,
											int flg,int speed,int chrSiz){
		int i_ret = 0;
		int trace_flg = 0;
		int bitwalk,hitFlg;
		sbyte bfr;
		short nextX,nextY;
		int chkX,chkY;
		sbyte local_code;
		int corner = 0;
		if ( num == 0 ){
			// Only the call for character 0 copies move_time_cnter into move_time_cnter_w.
			move_time_cnter_w = move_time_cnter;
		}
		int flor_flg = 0;
		local_code = code;

		// If any of the 1032 flag bits is set, the target is snapped to KEY_DIR_3 multiples in the
		// direction switch below.
		if ( ( app.gchr_flg[num]&1032 ) != 0 ){
			flor_flg = 1;
		}
		if ( num < 2 ){
			player_move_flg = 1;
		}

		int use_diagonal = 0;
		
		if ( num < 2 ){
			if ( app.chr_ptn_lock_wait[num] == -1 ){
				app.chr_ptn_lock_wait[num] = 6;
			}
		}

		if ( code < 0 ){
			if ( code == -2 ){
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
			local_code = code;
		}
		// gchr_spd receives the speed as passed in, before the rounding steps below change the
		// local speed; a code of -2 stores 0.
		app.gchr_spd[num] = (short)( speed );
		app.gchr_move_muki[num] = (sbyte)( code&KEY_DIR_3 );
		short nowPosX = app.gchr_x[num];
		short nowPosY = app.gchr_y[num];
		// Map attribute of the cell the character stands in now, using 60-unit cells offset by
		// KEY_DIR_18; later tests compare it with atrWlk thresholds.
		int nowMapPos = map_hit_get( app,num,(nowPosX+KEY_DIR_18)/60,(nowPosY+KEY_DIR_18)/60 );
		app.now_worp_hit = 0;
		if ( num == app.plyIdx && gctrl_ex_worp_hit_chk(app,num,nowPosX,nowPosY) == 0 ){
			app.now_worp_hit = 1;
		}
		short	CvrX,CvrY;
		int tmp;
		CvrX=CvrY=0;
		// Resets the slide target so that stale coordinates are never used if chr_nuru_move_chk
		// finds no slide.
		app.nuru_yw = (short)(app.nuru_xw = -1);

		int ckWalk;
		int hit_idx;
		int ret_plyhit;
		
		ret_plyhit = 0;

		 // A zero speed or zero size zeroes both, which skips the whole collision and move block
		 // below; only facing and stored speed are updated.
		 if ( speed == 0 || movesize == 0 ){
			movesize = 0;
			speed = 0;
		}
		else if ( use_diagonal == 0 && flg != 4 && movesize == speed ){
			// Rounds an equal size and speed up to a multiple of KEY_DIR_3.
			speed = movesize = (short)((movesize+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
		}
		if ( app.move_masu_flg == 0 && flg != 4) {
			// A speed that is not a multiple of KEY_DIR_3 is split evenly: movesize is rounded up
			// to a multiple, then speed becomes movesize divided by the number of frames needed.
			// For example, movesize 12 with speed 5 gives (12+4)/5 = 3 frames and a speed of 12/3
			// = 4.
			if ( (speed%KEY_DIR_3) != 0 ){
				movesize = (short)((speed+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
				speed = ( movesize + speed-1)/speed;
				speed = movesize/speed;
			}else{
				movesize = (short)( speed );
			}
		}
		if ( ( code&KEY_DIR_4 ) == 0 ){
			if ( num < 2 ){
				app.ply_fmov_muki[num] = code;
				// The sub character takes ply_spd_chg as both size and speed only when bits 2 and
				// 128 of scr_hensu[1394] are both set.
				if ( num == app.ply_sub_num && app.ply_spd_chg[num] != 0
				&& (app.scr_hensu[1394] &(2|128)) == (2|128)
				){
					movesize = app.ply_spd_chg[num];
					speed = app.ply_spd_chg[num];
				}
			}


			// 0 moves +x, 1 moves -y, 2 moves -x and 3 moves +y. When snapping applies, the
			// coordinate on the moving side is rounded up for a positive step and down for a
			// negative one, and the other coordinate is truncated down to a multiple of KEY_DIR_3.
			switch ( code ){
			case 0:
				nowPosX += movesize;
				CvrX += movesize;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					// (v+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3 rounds v up to the next multiple: a
					// value one above a multiple m lands on m+KEY_DIR_3, and an exact multiple
					// stays as it is.
					nowPosX = (short)((nowPosX+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)(nowPosY/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 1:
				nowPosY -= movesize;
				CvrY -= movesize;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)(nowPosX/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)(nowPosY/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 2:
				nowPosX -= movesize;
				CvrX -= movesize;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)(nowPosX/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)(nowPosY/KEY_DIR_3*KEY_DIR_3);
				}
			
				break;
			case 3:
				nowPosY += movesize;
				CvrY += movesize;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)(nowPosX/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)((nowPosY+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 4:
				nowPosX += movesize;
				nowPosY -= movesize;
				CvrX += movesize;
				CvrY -= movesize;
				// Diagonals keep both offsets but fold code to 0 (+x) or 2 (-x), so the facing,
				// gchr_old_move and later checks use the horizontal direction.
				code = 0;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)((nowPosX+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)(nowPosY/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 5:
				nowPosX -= movesize;
				nowPosY -= movesize;
				CvrX -= movesize;
				CvrY -= movesize;
				code = 2;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)(nowPosX/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)(nowPosY/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 6:
				nowPosX -= movesize;
				nowPosY += movesize;
				CvrX -= movesize;
				CvrY += movesize;
				code = 2;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)(nowPosX/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)((nowPosY+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
				}
				break;
			case 7:
				nowPosX += movesize;
				nowPosY += movesize;
				CvrX += movesize;
				CvrY += movesize;
				if ( flor_flg != 0 
				 || ( app.move_masu_flg == 2 && num < 2 )
				 || ( use_diagonal != 0 && num == app.plyIdx )
				){
					nowPosX = (short)((nowPosX+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
					nowPosY = (short)((nowPosY+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
				}
				code = 0;
				break;
			}
			
		}
		// A player slot with a speed change and an unaligned speed has both target coordinates
		// rounded up to KEY_DIR_3 multiples.
		if ( num < 2 && app.ply_spd_chg[num] != 0 
		&& speed%KEY_DIR_3 != 0
		){
			nowPosX = (short)((nowPosX+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
			nowPosY = (short)((nowPosY+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3);
		}
		if ( movesize != speed && movesize%KEY_DIR_3 != 0 ){
			movesize = (short)(movesize/KEY_DIR_3*KEY_DIR_3);
		}
		
		// Collision is tested only when the target lies on KEY_DIR_3 multiples; an off-grid target
		// counts as free (hitFlg 0).
		bitwalk =1;
		if ( nowPosX%KEY_DIR_3 != 0 || nowPosY%KEY_DIR_3 != 0 ){
			bitwalk = 0;
		}
		// Facing is left alone while flag bit 128 is set.
		if ( ( app.gchr_flg[num]&128 ) == 0 ){
			app.gchr_muki[num] = (sbyte)(code&KEY_DIR_3);
		}

		if ( ( code&KEY_DIR_4 ) == 0 && speed != 0  ){
			if ( bitwalk == 0 ){
				hitFlg = 0;
			}else{
				hitFlg = mov_hit_chk( app,num,nowPosX,nowPosY,local_code,0 );
				// When a fast step (speed above KEY_DIR_3) starts from a cell above
				// atrWlk[KEY_DIR_10] and the target is free, the point nuru_chk_tbl gives for this
				// direction is also tested. A block there is turned into the hard-block bit 8192.
				if ( speed > KEY_DIR_3 && nowMapPos > app.atrWlk[KEY_DIR_10] && hitFlg < app.atrWlk[1] ){
					chkX = (app.gchr_x[num]+nuru_chk_tbl[(int)local_code][0][0])/KEY_DIR_3*KEY_DIR_3;
					chkY = (app.gchr_y[num]+nuru_chk_tbl[(int)local_code][0][1])/KEY_DIR_3*KEY_DIR_3;
					hitFlg = mov_hit_chk( app,num,(short)chkX,(short)chkY,local_code,0 );
					if ( hitFlg >= app.atrWlk[1] ) {
						hitFlg = 8192;
					}
				}
			}
			if ( hitFlg >= app.atrWlk[1] || ( hitFlg&8192 ) != 0 ){
				// A pending ply_hit_mst on the player is used up, so this blocked call gets no
				// slide.
				if ( num == app.plyIdx && app.ply_hit_mst != 0 ){
					app.ply_hit_mst = 0;
				}else if ( use_diagonal != 2 || num >= 2 ){
					if( use_diagonal == 0 || num != app.plyIdx )
					{
						// A nonzero result means a slide was found and nuru_xw/nuru_yw/nuru_vec
						// were filled. It is used only if the current cell is at or below
						// atrWlk[3] or above atrWlk[5]; otherwise the move becomes a hard block.
						if ( ( ret_plyhit = chr_nuru_move_chk( app,num,local_code,speed ) ) != 0 ){
							if ( nowMapPos <= app.atrWlk[3] || nowMapPos > app.atrWlk[5] ){
								if ( ( app.scr_hensu[1394]&12 ) != 0 ){
									// With bit 4 or 8 of scr_hensu[1394] set, CvrX/CvrY are
									// recomputed from the slide distance.
									CvrX= (short)ply_mov_add_get( app,app.nuru_xw-app.gchr_x[num],speed );
									CvrY= (short)ply_mov_add_get( app,app.nuru_yw-app.gchr_y[num],speed );
								}
								nowPosX = app.nuru_xw;
								nowPosY = app.nuru_yw;
								// corner 2 is passed to gctrl_gchr_move_add as mode, so the
								// fixed-point position is resynced when the slide ends.
								if ( speed > KEY_DIR_3 && num < 2 && hitFlg >= app.atrWlk[1] ){
									corner = 2;
								}
								app.move_add_muki = (sbyte)app.nuru_vec;
								if( ( app.gchr_flg[num]&1160 ) == 0 ){
									app.gchr_muki[num] = (sbyte)(app.nuru_vec&3);
								}
								// A slide that was taken sets hitFlg to 3, and a slide result of 2
								// still counts as a hard block.
								hitFlg=3;
								if ( ret_plyhit == 2 ){
									hitFlg = 8192;
								}
							}else{
								hitFlg=8192;
							}
						}
					}
				}
			}
			
			if ( app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && ( hitFlg&8192 ) == 0 ){
				hit_idx = gctrl_chr_idx_search( app,num,nowPosX,nowPosY,0 );
				// A type 1 character is blocked at atrWlk[1] by another character of type 2 or 9
				// on the target, or when the search returns SYS_KEY_BUTTON_ON.
				if ( hit_idx == SYS_KEY_BUTTON_ON || hit_idx != -1 && ( app.gchr_char_type[hit_idx] == 2 || app.gchr_char_type[hit_idx] == 9 ) ){
					hitFlg = app.atrWlk[1];
				}
			}

			// Without bit 8192 (or when flg is 2, or the mover is type 2 or 9), a passable target
			// is committed. Flag bit 262144 or flg 3 commits even a blocked one.
			if ( ( hitFlg&8192 ) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 ){
				if ( hitFlg < app.atrWlk[1] || ( app.gchr_flg[num]&262144 ) != 0 || flg == 3 ){
					if ( app.gchr_move_type[num] == 0 && app.plyIdx == num ){
						app.ply_old_x = app.gchr_x[num];
						app.ply_old_y = app.gchr_y[num];
						app.ply_now_x = nowPosX;
						app.ply_now_y = nowPosY;
						trace_flg=1;
					}
					if ( app.gchr_move_type[num] == 5 ){
						mov_flor_hit_chk( app,num,app.gchr_x[num],app.gchr_y[num],0 );
					}
					// gchr_object_x/y hold the destination, which gctrl_gchr_move_add moves toward
					// one step per call. The height is set first, and the call here takes the
					// first step.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = nowPosX;
					app.gchr_object_y[num] = nowPosY;
					chr_height_set( app,num );
					
					gctrl_gchr_move_add( app,num, corner,-1 );
				
					if ( app.gchr_move_type[num] == 5 ){
						mov_flor_think( app,num,nowPosX,nowPosY );
					}

				}else{
					if ( app.gchr_move_type[num] == 10 ){
						// Type 10 travels backwards from its destination, one 60-unit cell per
						// pass, until hit_chk reaches atrWlk[2]. The loop relies on hit_chk
						// returning that value at some point. It then settles on the last cell
						// before that point and looks up who is standing there.
						bfr = (sbyte)(( app.gchr_move_muki[num]+2 )&3);
						nextX = app.gchr_object_x[num];
						nextY = app.gchr_object_y[num];
						for ( ;; ){
							if ( hit_chk( app,nextX,nextY,bfr,60 ) >= app.atrWlk[2] ){
								break;
							}
							nextX = (short)app.hitX;
							nextY = (short)app.hitY;
						}
						app.gchr_x[num] = (short)nextX;
						app.gchr_object_x[num] = (short)nextX;
						app.gchr_y[num] = (short)nextY;
						app.gchr_object_y[num] = (short)nextY;
						app.genCnt = gctrl_chr_idx_search( app,num,nextX,nextY,1 );
					}else if ( app.gchr_move_type[num] == 11 ){
						// Type 11 reverses its travel direction: adding 2 and masking with 3 maps
						// 0 to 2, 1 to 3, 2 to 0 and 3 to 1.
						app.gchr_move_muki[num] = (sbyte)(( app.gchr_move_muki[num]+2 )&3);
					}else if ( app.gchr_move_type[num] == 12 ){
						app.gchr_flg[num] |= 16;
						app.map_rewrite_flg = 1;
					}else if ( app.gchr_move_type[num] == 13 ){
						// Type 13 becomes type 1 with hp 0 and atr type 2, and flag bits 33554432
						// and 128 are cleared.
						app.gchr_atr_type[num] = 2;
						app.gchr_move_type[num] = 1;
						app.gchr_hp[num] = 0;
						app.gchr_flg[num] &= ~(33554432|128);
					}else{
						// gchr_stp_cnt counts blocked calls and is capped at 80.
						if ( app.gchr_stp_cnt[num] < 80 ){
							app.gchr_stp_cnt[num]++;
						}
						if ( num == app.plyIdx ){
							app.movKey = 0;
							if ( app.worpWalk != 0 ){
								app.worpWalkOld = app.worpWalk = 1;
								app.player_walk_end_flg |= 4;
							}else{
								if ( ( app.scr_hensu[1394]&16 ) == 0 ){
									// ply_jmp_cnt goes 0, 1, 2 on blocked calls, so the third call
									// in a row tries ply_jump_chk and resets the counter to 0
									// whatever the result.
									if ( app.ply_jmp_cnt > 1 ){
										tmp = app.gchr_muki[num]&3;
										app.ply_jmp_cnt = 0;
										if ( ply_jump_chk( app,nowPosX,nowPosY,(sbyte)tmp ) > 0 ){
											app.gchr_muki[num] = (sbyte)tmp;
											app.scr_hensu[1394] |= 16;
											app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
											if ( ( app.scr_hensu[1394]&4 ) != 0 ){
												app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
											}
											app.ply_sub_jmp_vec = app.gchr_muki[num];
											ply_status_init( app );
											ply_act_init( app,app.plyIdx,10 );
										}
									}else{
										app.ply_jmp_cnt++;
									}
								}
							}
						}else if ( ( app.gchr_flg[num]&16777216 ) != 0 ){
							// gchr_out_cnt is set to KEY_DIR_4 unless the mover is type 9 or flag
							// 67108864 is set; the flags are then cleared and the damage total is
							// reset.
							if ( app.gchr_move_type[num] != 9 && ( app.gchr_flg[num]&67108864 ) == 0 ){
								app.gchr_out_cnt[num] = KEY_DIR_4;
							}
							app.gchr_flg[num] &= ~(16777216|67108864|524288|64);
							app.gchr_dam_acm[num] = 0;
							app.mst_mov_typ[num] = 0;
						}
					}
				}
			}else{
				if ( app.gchr_hp[num] > 0 ){ 
					if ( app.gchr_stp_cnt[num] < 80 ){
						app.gchr_stp_cnt[num]++;
					}
					if ( num == app.plyIdx ){
						app.movKey = 0;
						if ( ( hitFlg&8192 ) != 0 ){
							if ( app.worpWalk > 0 ){
								app.worpWalkOld = app.worpWalk = 0;
							}
						}
						// After a slide result of 2, the slide direction is checked for a
						// character to talk to, not the move direction.
						ckWalk = (ret_plyhit == 2 ? app.nuru_vec: app.gchr_move_muki[num]);
						tmp = talk_chk( app,app.plyIdx,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],(sbyte)ckWalk,1 );

						if ( tmp != -1 && ( app.gchr_flg[app.plyIdx]&192 ) == 0 ){
							if ( app.gchr_char_type[tmp] == 1 && app.gchr_hp[tmp] > 0 ){
								// A loop that runs once so each failed condition can break out. If
								// every test passes, the NPC turns to a random side of the
								// player's facing (+1 or -1, masked with 3) and its step count is
								// reset.
								while( true ){
									if ( num != 0 ){break;}
									if ( ( app.scr_hensu[1394]&12 ) == 0 && char_atr_chk( app,num,ckWalk,tmp ) ){break;}
									if ( app.gchr_stp_cnt[tmp] == 0 ){break;}
									if ( app.gchr_out_cnt[tmp] != 0 ){break;}
									if ( app.gchr_move_type[tmp] == 9 ){break;}
									app.gchr_muki[tmp] = (sbyte)(app.gchr_muki[app.plyIdx]+(( srnd( app )&1 ) != 0 ? 1:-1 )&3 );
									app.gchr_flg[tmp] |= 1024;
									app.gchr_stp_cnt[tmp] = 0;
									break;
								}
							}else if ( num == 0 && app.ply_efe_num < 0 && ( app.scr_hensu[1394]&12 ) == 0
							 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[tmp] == 4 && app.gchr_muki[tmp] != 0
							){
								if ( app.pshChr == -1 || app.pshChr == tmp ){
									// Push speed is capped at KEY_DIR_3.
									if ( speed > KEY_DIR_3 ){
										speed = KEY_DIR_3;
									}
									nowPosX = muki_pos_get( app,0,app.gchr_x[tmp],code,speed );
									nowPosY = muki_pos_get( app,1,app.gchr_y[tmp],code,speed );
									hitFlg = mov_hit_chk( app,tmp,nowPosX,nowPosY,code,0 );
									// If the block's next spot is blocked or psh_chk fails, any
									// push in progress is cancelled by setting pshChr and pshCnt
									// to -1.
									if ( hitFlg >= app.atrWlk[1] || ( hitFlg&8192 ) != 0 || psh_chk( app,tmp ) == false ){
										if ( app.pshChr >= 0 ){
											app.pshChr = app.pshCnt = -1;
										}
									}else{
										// The block and the player each aim one 60-unit cell
										// ahead, and the player's shown position moves by speed.
										// On the cross axis, all positions take the block's new
										// coordinate, which keeps the player lined up with the
										// block.
										short psh_tmx,psh_tmy,psh_plx,psh_ply,psh_pox,psh_poy;
										psh_tmx = muki_pos_get( app,0,app.gchr_x[tmp],code,60 );
										psh_tmy = muki_pos_get( app,1,app.gchr_y[tmp],code,60 );
										psh_pox = muki_pos_get( app,0,app.gchr_x[num],code,60 );
										psh_poy = muki_pos_get( app,1,app.gchr_y[num],code,60 );
										psh_plx = muki_pos_get( app,0,app.gchr_x[num],code,speed );
										psh_ply = muki_pos_get( app,1,app.gchr_y[num],code,speed );
										
										if ( (code&1) == 0 ){
											psh_ply = psh_tmy = psh_poy = nowPosY;
											}else{
											psh_plx = psh_tmx = psh_pox = nowPosX;
										}								
									 	ply_trace( app );
										if ( app.pshChr == -1 ){
											snd_req_sub( app,KEY_DIR_4,3 );
										}
										app.player_walk_end_flg |= 2;
										
										app.gchr_old_move[num] = code;
										app.gchr_object_x[num] = psh_pox;
										app.gchr_object_y[num] = psh_poy;
										app.gchr_x[num] = (short)psh_plx;
										app.gchr_y[num] = (short)psh_ply;
										// The player's 16.16 fixed-point accumulators are resynced
										// to the new shown position.
										app.ply_fmov_x[num] = (int)psh_plx*65536;
										app.ply_fmov_y[num] = (int)psh_ply*65536;
										app.gchr_think_cnt[num] = 1;
										app.gchr_spd[num] = (short)( speed );

										app.pshChr = tmp;
										app.gchr_old_move[app.pshChr] = code;
										app.gchr_x[app.pshChr] = nowPosX;
										app.gchr_y[app.pshChr] = nowPosY;
										app.gchr_object_x[app.pshChr] = psh_tmx;
										app.gchr_object_y[app.pshChr] = psh_tmy;
										// think_cnt 1 makes gctrl_gchr_move_add skip the pushed
										// block once, returning 255 while it decrements.
										app.gchr_think_cnt[app.pshChr] = 1;
										app.gchr_spd[app.pshChr] = (short)( speed );
										
										chr_height_set( app, num );
										chr_height_set( app, app.pshChr );

										if ( app.pshCnt < 0 ){
											if ( speed > 0 ){
												// The push frame count is 60/speed, so speed 7 gives
												// 8 frames; it is never below 1.
												app.pshCnt = 60/speed;
											}
											if ( app.pshCnt < 1 ){
												app.pshCnt = 1;
											}
										}
									}
								}else if ( app.pshChr >= 0 ){
									app.pshChr = app.pshCnt = -1;
								}
							}
						}
					}else if ( ( app.gchr_flg[num]&16777216 ) != 0 ){
						if ( app.gchr_move_type[num] != 9 && ( app.gchr_flg[num]&67108864 ) == 0 ){
							app.gchr_out_cnt[num] = KEY_DIR_4;
						}
						app.gchr_flg[num] &= ~(16777216|67108864|524288|64);
						app.mst_mov_typ[num] = 0;
					}else if ( app.gchr_move_type[num] >= 10  && app.gchr_move_type[num] <= 13 ){
						app.worp_on_flg = 1;
						app.genCnt = gctrl_chr_idx_search( app,num,nowPosX,nowPosY,1 );
						if ( app.genCnt != -1 ){
							if ( app.gchr_char_type[app.genCnt] == 4 ){
								app.gchr_move_type[num] = 1;
								app.gchr_hp[num] = 0;
								app.gchr_flg[num] &= ~(33554432|128);
							}
							if ( app.gchr_hp[app.genCnt] > 0 ){
								app.scr_hensu[11] = (short)( app.genCnt );
								Scr_event_go_chk( app,(short)num );
							}
						}
						if ( app.gchr_move_type[num] == 13 ){
							app.gchr_move_type[num] = 1;
							app.gchr_hp[num] = 0;
							app.gchr_flg[num] &= ~(33554432|128);
						}
					}
				}
			}
		}
		if ( trace_flg != 0 ){
			ply_trace( app );
		}
		return i_ret;
	}
	
	/// <summary>
	/// Moves character num one step from gchr_x/y toward gchr_object_x/y. It returns 255 while
	/// still under way, 2 on arrival, and 0 when the next cell has an event or a fall. The player
	/// slot with eve -1 uses 16.16 fixed-point accumulators, ply_fmov_x/y; all other cases clamp
	/// integer deltas to new_speed. A call with eve other than -1 returns right after stepping.
	/// </summary>
	private int gctrl_gchr_move_add( GameLib app, int num,int mode,int eve){
		short dif_x,dif_y,dif2_x,dif2_y;
		int old_x = 0;
		int old_y = 0;
		int tw = 0;
		int ply_fwork_x=0;
		int ply_fwork_y=0;
		int diffx = 0;
		int diffy = 0;
		int move_speed;
	
		if ( eve == -1 && num == app.plyIdx ){
			player_old_mov = 2;
		}

		int addx = 0;
		int addy = 0;
		int new_speed = app.gchr_spd[num];
		if ( eve == -1 ){
			if ( app.plyIdx == num ){
				app.old_speed = new_speed;
			}
			// When the script is not locked, no characters are moving and bits 1 and 2 of
			// scr_hensu[1394] are clear, the sub character follows the player's last speed, or 7
			// if none was stored; ply_spd_chg overrides both.
			if ( app.ply_sub_num == num && !Scr_lock_chk( app ) 
			 && app.move_chr_cnt == 0 
			 && (app.scr_hensu[1394]&3) == 0
			){
				if ( app.old_speed != -1 ){
					new_speed = app.old_speed;
				}else{
					new_speed = 7;
				}
			}
			if ( num < 2 && app.ply_spd_chg[num] != 0 ){
				new_speed = app.ply_spd_chg[num];
			}
		}
		
		int i_ret = 2;
		// A block being pushed skips one call per think_cnt and reports 255.
		if ( app.pshChr == num && app.gchr_think_cnt[num] != 0 ){
			app.gchr_think_cnt[num]--;
			return 255;
		}
		
		dif2_x  = dif_x  = (short)(app.gchr_object_x[num]-app.gchr_x[num]);
		dif2_y  = dif_y  = (short)(app.gchr_object_y[num]-app.gchr_y[num]);
		if ( dif_x < 0 ) {dif_x*=-1;}
		if ( dif_y < 0 ) {dif_y*=-1;}
	
		if ( num == app.plyIdx && eve == -1 ){	//プレーヤー用
			ply_fwork_x = (app.gchr_object_x[num]*65536);
			ply_fwork_y = (app.gchr_object_y[num]*65536);
			old_x = app.ply_fmov_x[num];	// 加速度前(x)
			old_y = app.ply_fmov_y[num];	// 加速度前(y)
			int int_datax = diffx = ply_fwork_x-app.ply_fmov_x[num];	//現在地から目的地までの距離を算出 (x)
			int int_datay = diffy = ply_fwork_y-app.ply_fmov_y[num];	//現在地から目的地までの距離を算出 (y)
			if ( app.ply_fmov_spd[num] != 0 ){
				move_speed = app.ply_fmov_spd[num];
			}else{
				move_speed = new_speed*65536;
			}
			// For a diagonal step, the speed is scaled by 49152/_KEY_DIR_4 in 64-bit arithmetic so
			// the product cannot overflow, and never drops below 49152, three quarters of a unit
			// in 16.16.
			if ( app.chg_key_flg == 0 && (app.ply_efe_num < 3 || app.ply_efe_num > 5 || app.ply_efe_cnt < 0 )){
				if ( diffx != 0 && diffy != 0 ){ //ななめ移動
					long	lw;
					lw = (long)move_speed*49152;
					lw /= _KEY_DIR_4;
					move_speed = (int)lw;
					if ( move_speed < 49152 ){
						move_speed = 49152;
					}
					app.ply_buf_chk = 0;
				}
			}
			if ( diffx > 0 ){
				addx = move_speed;
			}else if ( diffx < 0 ){
				addx = move_speed*-1;
			}
			if ( diffy > 0 ){
				addy = move_speed;
			}else if ( diffy < 0 ){
				addy = move_speed*-1;
			}
			

			// The accumulator moves by the full speed and may overshoot, but the shown position
			// adds only the clamped distance. From 0 to a target 10 away at speed 7: the first
			// call shows 7, the second shows 10 while the accumulator reaches 14, and the extra 4
			// is carried into the next step.
			app.ply_fmov_x[num] += addx;
			app.ply_fmov_y[num] += addy;
			if ( int_datax < 0 ) int_datax *= -1;
			if ( int_datay < 0 ) int_datay *= -1;
			if ( int_datax > move_speed ) int_datax = move_speed;
			if ( int_datay > move_speed ) int_datay = move_speed;
			if ( diffx < 0 ) int_datax *= -1;
			if ( diffy < 0 ) int_datay *= -1;
			old_x += int_datax;
			old_y += int_datay;
			app.gchr_x[num] = (short)(old_x/65536);
			app.gchr_y[num] = (short)(old_y/65536);

			// Not arrived: returns 255, and while atrWlk[5] is positive, a tile ahead in
			// (atrWlk[3], atrWlk[5]] without spikes triggers srip_spc_key_set.
			if ( old_x != ply_fwork_x || old_y != ply_fwork_y ){
				shared_data.sys_window_flg |= KEY_DIR_4;
				i_ret = 255;
				if ( app.atrWlk[5] > 0 ){
					tw = talk_chk( app,num,app.gchr_x[num],app.gchr_y[num],app.ply_fmov_muki[num],3 );
					if ( tw > app.atrWlk[3] && tw <= app.atrWlk[5] ){
						if ( !spike_chk( app) ){		
								srip_spc_key_set( app );
						}
					}
				}
			}else{
				// Mode 2, from a corner slide, resyncs the accumulators to the shown position on
				// arrival.
				if ( mode == 2 ){
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
				if ( app.chg_key_flg != 0 ){
					app.chg_key_flgw = -1;
				}
			}
	
		}else{
			// Clamps each delta's size to new_speed, then restores its sign: a delta of -10 at
			// speed 4 becomes -4.
			if ( dif_x > new_speed ){
				dif_x = (short)( new_speed );
			}
			if ( dif_y > new_speed ){
				dif_y = (short)( new_speed );
			}
			if ( dif2_x < 0 ){
				dif_x *= -1;
			}
			if ( dif2_y < 0 ){
				dif_y *= -1;
			}
			app.gchr_x[num] += dif_x;
			app.gchr_y[num] += dif_y;
			if ( app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] ){
				if ( num == app.ply_sub_num && eve == -1 ){
					app.old_speed = -1;
				}
				i_ret = 255;
			}

			if ( num < 2 ){
				app.ply_fmov_x[num] = (int)app.gchr_x[num]*65536;
				app.ply_fmov_y[num] = (int)app.gchr_y[num]*65536;
			}
		}
	
		if ( eve != -1 ){
			return i_ret;
		}
	
		// Arrival handling. Bit 4 of player_walk_end_flg marks that the player's walk has ended.
		if ( i_ret == 2 ){
			if ( num == app.ply_sub_num && app.move_masu_flg == 2 ){
				player_main_sub( app,app.ply_sub_num );
			}
			if ( num == app.plyIdx ){
				app.player_walk_end_flg |= 4;
				// An overshoot in the accumulator means the step could carry on. The next
				// direction comes from the held keys (any queued next position is then cleared) or
				// from the queued position.
				if ( old_x != app.ply_fmov_x[num] || old_y != app.ply_fmov_y[num] ){
					int nextMuki;
					//プレイヤー用
					if ( ( shared_data.sys_save[KEY_DIR_16]|shared_data.joy&DEF_KEY_MOVE ) != 0 ){
						nextMuki = key_vect_get( shared_data.joy );
						if ( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 ){
							ply_next_pos_init( app );
						}
					}else{
						nextMuki = key_vect_get( ply_next_pos_key_get( app ) );
					}
					if ( nextMuki == app.ply_fmov_muki[num] ){
						int tmx,tmy,ply_span_x,ply_span_y;
						int ply_span_pre_x,ply_span_pre_y;
						bool ck_flg;
						int index;
						// tmx/tmy is the overshoot position rounded onward to a KEY_DIR_3
						// multiple, and ply_span_pre is the current accumulator rounded the same
						// way.
						ply_span_pre_x = ply_span_x = app.ply_fmov_x[num];
						if ( addx != 0 ){
							ply_span_x += addx;
							tmx = ply_span_x/65536;
						}else{
							tmx = ply_span_x/65536;
						}
						ply_span_pre_x  /= 65536;
						if ( diffx > 0 ){
							tmx = (tmx+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3;
							ply_span_pre_x = (ply_span_pre_x+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3;
						}else if ( diffx < 0 ){
							tmx = tmx/KEY_DIR_3*KEY_DIR_3;
							ply_span_pre_x = ply_span_pre_x/KEY_DIR_3*KEY_DIR_3;
						}
						ply_span_pre_y = ply_span_y = app.ply_fmov_y[num];
						if ( addy != 0 ){
							ply_span_y += addy;
							tmy = ply_span_y/65536;
						}else{
							tmy = ply_span_y/65536;
						}
						ply_span_pre_y  /= 65536;
						if ( diffy > 0 ){
							tmy = (tmy+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3;
							ply_span_pre_y = (ply_span_pre_y+KEY_DIR_3-1)/KEY_DIR_3*KEY_DIR_3;
						}else if ( diffy < 0 ){
							tmy = tmy/KEY_DIR_3*KEY_DIR_3;
							ply_span_pre_y = ply_span_pre_y/KEY_DIR_3*KEY_DIR_3;
						}
						
						ck_flg = false;
						// Walking stops (i_ret 0) when the next cell has a type 16 character, an
						// event that starts, a fall from map_fal_chk, or a talk_chk index from 1
						// to atrWlk[3].
						index = talk_chk( app,num,(short)tmx,(short)tmy,(sbyte)nextMuki,0 );
						if ( index != -1 ){
							if ( app.gchr_move_type[index] == 16 ){
								ck_flg = true;
							}else{
								ck_flg = Scr_event_go_chk_sub( app,(short)index,1 );
							}
						}
						if ( ck_flg == false ){
							if ( map_fal_chk( app,num ) != 0 ){
								ck_flg = true;
							}else{
								index = talk_chk( app,num,(short)tmx,(short)tmy,(sbyte)nextMuki,99 );
								if ( index >= 0 && app.atrWlk[3] > 0 && index <= app.atrWlk[3] ){
									ck_flg = true;
								}
							}
						}
						if ( ck_flg == false ){
							tw = mov_hit_chk( app,num,(short)tmx,(short)tmy,app.ply_fmov_muki[num],0 );
							if ( tw < app.atrWlk[1] && ( tw&8192 ) == 0 ){
								// With the cell free, walking goes on without a stop when the
								// script is locked, or when no skill button or selection exit is
								// pending and slot 1 has none of the 50331648 trigger bits. The
								// shown position keeps the carried overshoot, and the destination
								// becomes the next grid cell.
								if ( 
									Scr_lock_chk( app ) || ( app.ply_nor_skill_button == 0 && old_select_out_flg == 0 
										&& ( app.plyIdx != 1 || ( shared_data.joyTrg&50331648L ) == 0 ))
								){
									app.gchr_x[num] = (short)(app.ply_fmov_x[num]/65536);
									app.gchr_y[num] = (short)(app.ply_fmov_y[num]/65536);;	
									app.gchr_object_x[num] = (short)ply_span_pre_x;
									app.gchr_object_y[num] = (short)ply_span_pre_y;
									app.player_walk_end_flg &= ~4;
									shared_data.sys_window_flg |= KEY_DIR_4;
									i_ret = 255;
									if ( app.atrWlk[5] > 0 ){
										tw = talk_chk( app,num,(short)tmx,(short)tmy,app.ply_fmov_muki[num],3 );
										if ( tw > app.atrWlk[3] && tw <= app.atrWlk[5] ){
											if ( !spike_chk( app ) ){
													srip_spc_key_set( app );
												}
										}
									}
									boots_ctrl(app);
								}
							}
						}else{
							i_ret = 0;
						}
					}
				}
				// When walking does not go on, the accumulators snap to the shown position, and
				// mode 1 runs the slip and boots checks at rest.
				if ( i_ret != 255 ){
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					if ( mode == 1 ){
						if ( app.atrWlk[5] > 0 ){
							tw = talk_chk( app,num,app.gchr_x[num],app.gchr_y[num],app.ply_fmov_muki[num],3 );
							if ( tw > app.atrWlk[3] && tw <= app.atrWlk[5] ){
								if ( !spike_chk( app ) ){
									srip_spc_key_set( app );
								}
							}
						}
						boots_ctrl(app);
					}
				}
			}else if ( app.gchr_char_type[num] == 4 && ( app.gchr_flg[num]&33554432 ) != 0 ){
				// A type 4 character with flag 33554432 that stops on a cell at or above atrWlk[5]
				// is ended: move type 1 and hp 0.
				tw = hit_chk( app,app.gchr_x[num],app.gchr_y[num],0,0 );
				if ( tw >= app.atrWlk[5] ){
					app.gchr_move_type[num] = 1;
					app.gchr_hp[num] = 0;
					app.gchr_flg[num] &= ~(33554432|128);
				}
			}
		}

		// With bits 2 and 128 of scr_hensu[1394] both set, the player's speed and direction while
		// moving are stored in chr_ind_spd/chr_ind_muki.
		if ( i_ret == 255 && num == app.plyIdx && (app.scr_hensu[1394]&130) == 130 ){
			app.chr_ind_spd = new_speed;
			app.chr_ind_muki = app.ply_fmov_muki[num];
		}
		if ( app.gchr_move_type[num] == 0 && num == app.plyIdx ){
			ply_buf_update( app );
			app.ply_buf_chk = 0;
		}
		return i_ret;
	}
}
