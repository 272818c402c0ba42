public partial class gameSystem
{
	/// <summary>
	/// Jump speed table, indexed by the tens digit of gchr_old_z. In gchr_think, column 0 is the
	/// launch value copied into gchr_object_z and gchr_make_z, and column 1 is subtracted from
	/// gchr_object_z every frame while the character is in the air.
	/// </summary>
	int[][] pyon_spd_tbl;

	/// <summary>
	/// tbl holds six entries, each masked to 0..255: source x, source y, width, height, then the x
	/// and y anchor offsets that are subtracted from the draw point. flg is one of the single bits
	/// 1 to 64, which selects a transform; any other value draws untransformed.
	/// </summary>
	void draw_chr_trans(GameLib app, int idx, int x, int y, short [] tbl, int flg, int alpha)
	{
		
		int w, ofs_x, ofs_y;
		int [] src = new int[4];
		
		w = tbl[3] & 0xFF;
		ofs_x = tbl[4] & 0xFF;
		ofs_y = tbl[5] & 0xFF;
		
		// flg 8 also raises the shared mirror flag for the length of this call. It is cleared
		// again at the end on every path.
		if( flg == 8 )
		{
			shared_data.sprite_hanten_flg = 1;
		}
		
		// Type 1 images go through IdrawImageNumCut with the raw table values. Type 2 images go
		// through drawTex_cut. Any other type draws nothing.
		if( app.img_type_tbl[idx] == 1 )
		{
			IdrawImageNumCut( idx, x - ofs_x, y - ofs_y, tbl[0], tbl[1], tbl[2], w );
			
		}else if( app.img_type_tbl[idx] == 2 )
		{


			// Maps the flag bit to trans_mode 1..7. For example, flg 8 gives mode 4 and flg 16
			// gives mode 5. trans_mode is reset to 0 after the draw so that later draws are not
			// transformed.
			switch( flg )
			{
			case 1:	app.trans_mode = 1; break;
			case 2:	app.trans_mode = 2; break;
			case 4:	app.trans_mode = 3; break;
			case 8:	app.trans_mode = 4; break;
			case 16:	app.trans_mode = 5; break;
			case 32:	app.trans_mode = 6; break;
			case 64:	app.trans_mode = 7; break;
			default:		app.trans_mode = 0; break;
			}



			

			int	dstX = x - ofs_x;
			int	dstY = y - ofs_y;
			src[0] = tbl[0] & 0xFF;
			src[1] = tbl[1] & 0xFF;

			int	src_w,src_h;
			src_w = src[2] = tbl[2] & 0xFF;
			src_h = src[3] = tbl[3] & 0xFF;
			
			// A negative destination trims the width or height by the amount off screen. For
			// example, x - ofs_x = -10 with width 30 leaves src_w 20. The trimmed sizes only
			// decide whether anything is drawn: drawTex_cut gets the position x-ofs_x, y-ofs_y
			// rather than the clamped dstX/dstY.
			if( dstX < 0 )
			{
				src_w += dstX;
				dstX = 0;
			}
			if( dstY < 0 )
			{
				src_h += dstY;
				dstY = 0;
			}
			
			
			//反転が入っている場合はWHを逆に再設定
			if(app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				// src[2] is used as the swap temporary, so in the odd modes src[2] handed to
				// drawTex_cut holds the trimmed width.
				src[2] = src_w;
				src_w = src_h;
				src_h = src[2];
			}
			
			// A sprite whose visible width or height is zero or negative is skipped entirely.
			if( src_w > 0 && src_h > 0 )
			{
				drawTex_cut( app, idx, x-ofs_x, y-ofs_y, alpha, 0, 1, src );

			}
			app.trans_mode = 0;
				
		}
		shared_data.sprite_hanten_flg = 0;
		
	}







	
	/// <summary>
	/// Same table layout and anchor handling as draw_chr_trans, but with no transform and 0 in the
	/// fourth drawTex_cut argument. It leaves trans_mode and the mirror flag untouched.
	/// </summary>
	void draw_chr_tbl(GameLib app, int idx, int x, int y, short [] tbl)
	{

		int w;



		int ofs_x, ofs_y;
		int [] src = new int[4];
		
		w = tbl[3] & 0xFF;
		
		ofs_x = tbl[4] & 0xFF;
		ofs_y = tbl[5] & 0xFF;
		

		
		if( app.img_type_tbl[idx] == 1 )
		{
			IdrawImageNumCut( idx, x - ofs_x, y - ofs_y, tbl[0], tbl[1], tbl[2], w );
			
		}else if( app.img_type_tbl[idx] == 2 )
		{
		


			int	dstX = x - ofs_x;
			int	dstY = y - ofs_y;
			src[0] = tbl[0] & 0xFF;
			src[1] = tbl[1] & 0xFF;
			int	src_w,src_h;
			src_w = src[2] = tbl[2] & 0xFF;
			src_h = src[3] = tbl[3] & 0xFF;
			

			if( dstX < 0 )
			{
				src_w += dstX;
				dstX = 0;
			}
			if( dstY < 0 )
			{
				src_h += dstY;
				dstY = 0;
			}
			

			if( src_w > 0 && src_h > 0 )
			{
				drawTex_cut( app, idx, x - ofs_x, y - ofs_y, 0, 0, 1, src );
			}
			
			
		}
		
	}

	/// <summary>
	/// chr_pat_get
	/// </summary>
	int chr_pat_get(GameLib app, int chr, int muki, int cnt)
	{

		// Resolves the character's base pattern entry, then turns it into a concrete frame for the
		// facing and animation counter.
		int pat = app.image_ptn[chr];

		pat = chr_pat_get_sub(app, pat, muki, cnt);
		
		return pat;
	}
	
	/// <summary>
	/// chr_pat_get_sub
	/// </summary>
	int chr_pat_get_sub(GameLib app, int pat, int muki, int cnt)
	{

		// With bit 0x8000 clear, pat is a row of chr_ptn_tbl holding four frames per facing, and
		// the frame is cnt/6. For example, muki 2 and cnt 13 give column 8 + 2 = 10. With the bit
		// set, the low 15 bits are already the single pattern to draw.
		if( (pat & 0x8000) == 0 )
		{
			pat = chr_ptn_tbl[pat][muki * 4 + (cnt / 2) / 3];
		}else
		{
			pat &= 0x7fff;
		}
	
		return pat;
		
	}

	void gchr_draw_chr(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage)
	{

		// Only a sprite that is fully opaque in both alpha values takes the plain path, which also
		// honours the shadow flag. Anything below 100 in either value goes through draw_chr_alpha.
		if( alpha == 100 && rgb_alpha == 100)
		{
			draw_chr( app, idx, x, y, pat, kage );
			
		}else{

	
			draw_chr_alpha( app, idx, x, y, pat, alpha, rgb_alpha, kage);

		}
		
	
	}



	/// <summary>
	/// gchr_disp
	/// </summary>
	void gchr_disp(GameLib app, int num)
	{
		
		int img;
		int ptn;
		short ptn2;
		int mx,my,my2,scrx, scry;


		img = app.gchr_image_num[num];
		
		// A character is skipped when flag KEY_DIR_20 is set, when it has no image, or when it
		// sits at world position (0,0).
		if( (app.gchr_flg[num] & gameSystem.KEY_DIR_20) != 0 )return;

		
		if( img == 0 ) return;
	
	
		if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 ) return;
	
		// With SYS_KEY_BUTTON_ON set, the character is drawn only on frames where sysTim is odd,
		// so it blinks.
		if( (app.gchr_flg[num] & SYS_KEY_BUTTON_ON ) != 0 && (int)( app.sysTim & 0x01 )== 0 )return;
		
		
		// World to screen: subtract the scroll position and add the map write offsets. x also
		// takes the stop correction and the screen shift. fukidasi_draw repeats this formula.
		scrx = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		scry = app.gchr_y[num] - app.scr_y + app.map_write_ofy;
		
		
		mx = scrx;
		my = scry;
		
		// gchr_z is height in 1/4096 pixel units and lifts the sprite upward. For example, 40960
		// raises it by 10 pixels.
		my2 = (int)( app.gchr_z[num] / 4096.0f);
		my -= my2;
		
		
		// Per-character offsets are read as unsigned bytes, so they only push the sprite right and
		// down.
		mx += app.gchr_ofs_x[num] & 0xFF;
		my += app.gchr_ofs_y[num] & 0xFF;

		
		// gchr_add_pru alternates between 3 and 0 in gchr_think, producing a horizontal shake
		// while its counter runs.
		if( app.gchr_add_pru_cnt[num] != 0 )
		{
			mx += app.gchr_add_pru[num];
		}
				
		int alpha;
		int yure_idx;
		
		alpha = app.gchr_alpha[num] & 0xFF;
		yure_idx = 100;
		



		// Flag 0x400000 draws the character faintly at alpha 10. It becomes more visible as layer
		// 1 zooms in. For example, a zoom of 1.25 gives 10 + 50 = 60, and 1.5 gives 110, which is
		// capped at 100.
		if ((app.gchr_flg[num] & 0x400000) != 0)
		{
			alpha = 10;
			
			if(layer_zoom[1] >= 1.1f)
			{
				alpha += (int)((layer_zoom[1] - 1) * 200);
				if(alpha > 100)
				{
					alpha = 100;
				}
			}

		}			
		
		// Images from KEY_DIR_MAX upward are objects. Their sheet comes from chr_ptn_idx_tbl, and
		// they are never shadowed.
		if( img >= gameSystem.KEY_DIR_MAX  )
		{

			ptn2 = chr_ptn_idx_tbl[img][1];




			ptn = chr_pat_get(app,  img, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
			if(img >= 69 && img <= 73 )
			{
				// Images 69..73 are tiled in 60-pixel steps over their attribute size. For
				// example, a 120x60 size draws two copies, at +0 and +60 in x.
				for( int hh = 0; hh < app.gchr_atr_size_x[num]; hh+=60 )
				{
					for( int jj = 0; jj < app.gchr_atr_size_y[num]; jj+=60 )
					{
						gchr_draw_chr(app,  ptn2, mx+hh, my+jj, (short) ptn, alpha, yure_idx, 0 );
					}
				}
			}else
			{
				// For images 63 and 75, the animated pattern only picks the colour level passed as
				// rgb_alpha: 291 gives 70, 292 gives 40, and any other gives 100. The pattern
				// drawn is then fixed at 219 or 202.
				if(img == 63 || img == 75)
				{
					yure_idx = 100;
					
					if( ptn == 291)
					{
						yure_idx = 70;
					}else if( ptn == 292)
					{
						yure_idx = 40;
					}
					
					if(img== 75)
					{
						ptn = 219;
						
					}else
					{
						ptn = 202;
					}
				}


				gchr_draw_chr(app,  ptn2, mx, my, (short) ptn, alpha, yure_idx, 0 );
			}			

		
		}else
		{

			if( img >= gameSystem.KEY_DIR_ANA_ALL3 )
			{
	
				// Images from KEY_DIR_ANA_ALL3 upward index map_mon_put_dat. A first value of 9999
				// marks an empty slot, which draws nothing.
				int index = img - gameSystem.KEY_DIR_ANA_ALL3;
				if(app.map_mon_put_dat[index][0] != 9999)
				{
					int set_img = 0;
					int mono_index = 0;
					int flip_flg = 0;
					
					set_img = app.map_mon_put_dat[index][0];
					// The low byte of the second value selects plain or transformed drawing, and
					// the high byte is the flip setting.
					mono_index = app.map_mon_put_dat[index][1] & 0xFF;
					flip_flg  = app.map_mon_put_dat[index][1] & 0xFF00;
					
					

					ptn = -1;


					if( ptn < 0 )
					{
						// map_mon_pat_tbl rows start at image 14, so set_img must be at least 14.
						short [] src = app.map_mon_pat_tbl[set_img - 14];
						
						if(mono_index == 0)
						{
							draw_chr_tbl(app, set_img, mx, my, src );
						
						
						}else
						{
							if(flip_flg == 0)
							{
								// flg 8 gives trans_mode 4 plus the mirror flag. The flip setting
								// arrives as 0 or 1 in the value forwarded to drawTex_cut.
								draw_chr_trans(app, set_img, mx, my, src, 8, 0);
								
							}else
							{
								draw_chr_trans(app, set_img, mx, my, src, 8, 1);
							}
						}
					}else
					{


						ptn = chr_pat_get(app, app.image_ptn[gameSystem.KEY_DIR_ANA_ALL3]+ptn, app.gchr_muki[num], app.gchr_ptn_cnt[num] );
				
						
	
						gchr_draw_chr(app ,set_img , mx, my, (short) ptn, alpha, yure_idx, 0 );
						
					}
				}
				
				
				// These map objects return here, so they skip facing, shadow and talk-point
				// handling.
				return;
		
			}else{

				ptn2 = chr_ptn_idx_tbl[img][1];
			}			
			




			int mon_muki_set;
			int kage;
			
			kage = 0;
			
			mon_muki_set = app.gchr_muki[num];
			
			// While a talk facing is set (not -1), it overrides the walking direction for the
			// pattern.
			if (app.gchr_talk_flg[num] != -1)
			{
				mon_muki_set = app.gchr_talk_flg[num];
			}
			
			ptn = chr_pat_get(app, img, mon_muki_set, app.gchr_ptn_cnt[num]);
			
			// The player in one of the vehicle modes held in scr_flg[KEY_DIR_25] is drawn from
			// sheet 11 with its own body patterns. This branch skips the talk-point update below.
			if( num == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_25] != 0)
			{
				
				if( app.scr_flg[gameSystem.KEY_DIR_25] == 1 || app.scr_flg[gameSystem.KEY_DIR_25] == 4)
				{
					int body_pat = 95;
					
					if( app.scr_flg[gameSystem.KEY_DIR_25] == 4)
					{
						body_pat = 98;
					}
					
					ptn2 = 11;
					ptn = chr_pat_get(app, body_pat, mon_muki_set, app.gchr_ptn_cnt[num]);
					
					draw_chr(app, ptn2, mx, my, (short) ptn, 0);
					
				}else if( app.scr_flg[gameSystem.KEY_DIR_25] == 2 || app.scr_flg[gameSystem.KEY_DIR_25] == 3)
				{
					int fuel_pat = 281;
					
					// The base pattern switches to 282 once the ship's lift exceeds KEY_DIR_24.
					// The body is then drawn air_ship_ofy pixels above that base.
					if( app.air_ship_ofy > gameSystem.KEY_DIR_24 )
					{
						fuel_pat = 282;
					}
					
					int body_pat = 96;
					
					if( app.scr_flg[gameSystem.KEY_DIR_25] == 3)
					{
						body_pat = 97;
					}
					
					ptn2 = 11;
					ptn = chr_pat_get(app, body_pat, mon_muki_set, app.gchr_ptn_cnt[num]);
					
					app.trans_mode = 0;
					
					// When airship_top_chk holds, both parts go through top_draw_chr_req rather
					// than being drawn immediately.
					if( airship_top_chk(app) )
					{
						top_draw_chr_req(app, ptn2, mx, my, (short) fuel_pat, 100, 100, 0);
						top_draw_chr_req(app, ptn2, mx, my - app.air_ship_ofy, (short) ptn, 100, 100, 0);
						
					}else
					{
						draw_chr(app, ptn2, mx, my, (short) fuel_pat, 0);
						draw_chr(app, ptn2, mx, my - app.air_ship_ofy, (short) ptn, 0);
					}
				}
				
			}else
			{
				app.trans_mode = 0;
				
				// A nonzero gchr_ang becomes the transform mode for this draw.
				if(app.gchr_ang[num] != 0)
				{
					app.trans_mode = app.gchr_ang[num];
				}
				
				// For images 1..37 facing direction 0, image 2 (or image 1 while image_ptn[1] is
				// 59) switches to sheet 12. All others are drawn with mode 4, or with gchr_ang + 4
				// when turned. For example, ang 1 gives mode 5.
				if(mon_muki_set == 0 && img >= 1 && img <= 37)
				{
					if((app.gchr_image_num[num] == 1 && app.image_ptn[1] == 59) || app.gchr_image_num[num] == 2) 
					{
						ptn2 = 12;
						
					}else
					{
						app.trans_mode = 4;
						
						if(app.gchr_ang[num] != 0)
						{
							app.trans_mode = (short) (app.gchr_ang[num] + 4);
						}
					}
					
				}
				
				
				if( img <= 11 )
				{
					// Images up to 11 standing on their target use the idle row image_ptn[img]+11,
					// except image 1 while mini_map_wait is nonzero.
					if( app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] )
					{
						if( app.gchr_image_num[num] != 1 || app.mini_map_wait == 0 )
						{
							ptn = chr_pat_get_sub(app, app.image_ptn[img]+11 , mon_muki_set, app.gchr_ptn_cnt[num]);
						}
					}
				}
				
				// Images 1..34 get a shadow unless flag 0x40000000 suppresses it.
				if( (img >= 1 && img <= 34) && (app.gchr_flg[num] & 0x40000000) == 0)
				{
					kage = 1;
				}
				
				

				gchr_draw_chr(app,ptn2, mx, my, (short) ptn, alpha, yure_idx, kage);
				// Resetting trans_mode prevents this character's transform leaking into the next
				// draw.
				app.trans_mode = 0;
				
				
				//主人公だったら話しかける座標情報を書きこむ
				if(num == app.plyIdx)
				{
					// The talk point is 30 pixels into the sprite, pushed 60 pixels toward the
					// facing: 0 is +x, 1 is -y, 2 is -x, and 3 is +y. For example, (100,200)
					// facing 3 stores (130,290).
					app.scr_hensu[265] = (short)(mx + 30);
					app.scr_hensu[266] = (short)(my + 30);
					
					if( app.gchr_muki[app.plyIdx] == 3)
					{
						app.scr_hensu[266] += 60;
					}else if( app.gchr_muki[app.plyIdx] == 1)
					{
						app.scr_hensu[266] -= 60;
					}else if(  app.gchr_muki[app.plyIdx] == 0)
					{
						app.scr_hensu[265] += 60;
					}else if(  app.gchr_muki[app.plyIdx] == 2)
					{
						app.scr_hensu[265] -= 60;
					}
					
					
				}
				
			}
		}
	
	}




	/// <summary>
	/// チャーごとのループカウンタをいじる
	/// </summary>
	void gchr_cnt_ctrl( GameLib app, int num ){
		
		
		// Flag 0x20 freezes the character's animation counter.
		if( (app.gchr_flg[num] & 0x20) == 0 ){
			
			gchr_ptn_add(app, num, 1);
		} 
	}
	
	void gchr_ptn_add(GameLib app, int num, int add)
	{


		// Only multi-frame entries (bit 0x8000 clear) on characters without flag 0x40 animate.
		int ptn = app.image_ptn[app.gchr_image_num[num]];
		
		//キャラチップが単一のチップじゃない＆動けない時はアニメしない例）主人公　ｻｲ
		if( ( ptn & 0x8000) == 0 && (app.gchr_flg[num] & 0x40) == 0 )
		{
			
			//動くの倍で処理スピードアップ
			if( (app.gchr_flg[num] & 0x1000000) != 0 )
			{
				// Flag 0x1000000 doubles the step, making the animation twice as fast.
				add *= 2;
			}
			
			// The counter cycles through 0..23, which is four frames of six ticks each. For
			// example, 23 + 2 wraps to 1.
			app.gchr_ptn_cnt[num] = (sbyte) ( (app.gchr_ptn_cnt[num] + add) % 24 );
			
			//アニメーターが終わったら０に戻す
			if( chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num] * 4 + (app.gchr_ptn_cnt[num] / 2) / 3] == -1 )
			{
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}
	

	/// <summary>
	/// Handles all 115 balloon slots. mode -1 clears every slot and any other mode clears the slots
	/// set with that mode. Mode 100 also counts down active timed balloons (modes below 100) and
	/// their appear counters.
	/// </summary>
	void fukidasi_ctrl(GameLib app, int mode)
	{
		for(int i=0; i<115; i++)
		{
			
			if(app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1)
			{
				app.gchr_fuk[i] = -1;
				app.gchr_fuk_move_cnt[i] = 0;
				
			}else if( mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100)
			{
				// Modes whose low byte is 254 or 253 do not time out.
				if( (app.gchr_fuk_mode[i] & 0xff) != 254 && (app.gchr_fuk_mode[i] & 0xff) != 253 )
				{
					app.gchr_fuk_mode[i]--;
					
					// A timed balloon that counts past 0 is removed.
					if(app.gchr_fuk_mode[i] < 0)
					{
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i] = -1;
					}
				}
				
				if(app.gchr_fuk_move_cnt[i] > 0)
				{
					app.gchr_fuk_move_cnt[i]--;
				}
				
			}
		}
		
	}


	void fukidasi_draw(GameLib app)
	{
		// pat_y maps the appear-animation step to a balloon frame. pat_ofs raises frame 2 by 4
		// pixels. pat_src holds the two idle frames, 3 and 4, which alternate.
		int [] pat_y = new int[]{ 0, 1,	2, 3 };
		
		int [][] pat_ofs = new int[][]{ 
											new int[2],
											new int[2],
											new int[]{ 0, 4 },
											new int[2],
											new int[2],
										};

		int [] pat_src = new int[]{ 3, 4, 3, 2 };
		
		int j;
		// Walks the characters from the highest index down. Only live, on-screen and non-frozen
		// characters get balloons.
		for( j = app.eveChrCnt-1; j >= 0; j-- )
		{
			if( gchr_chk_life(app, j) )
			{
				if( chk_scr_area(app, j, app.gchr_x[j], app.gchr_y[j], 0) )
				{
					if((app.gchr_flg[j] & 0x20) == 0)
					{
						if( app.gchr_image_num[j] != 0 )
						{
							int fuk;
							// check_up_ptn returns the icon number, or -1 when there is none.
							fuk = check_up_ptn(app, j);
							
							//表示する
							if( fuk != -1 )
							{
								
								int ax, ay, ofs, src_y, src_id;
								
								ax = app.gchr_x[j] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
								ay = app.gchr_y[j] - app.scr_y + app.map_write_ofy;
								ay -= (int) (app.gchr_z[j] / 4096.0f);
								
								
								ofs = 0;
								
								
								
								
								//点滅中
								if( app.gchr_fuk_move_cnt[j] > 0 )
								{
									// Counter 12 down to 1 plays the frames 0 to 3. For example,
									// 12 gives frame 3 - 3 = 0, 4 gives frame 2, and 1..3 give
									// frame 3. Sprites start at 93.
									src_y = pat_y[3 - app.gchr_fuk_move_cnt[j] / 4 % 4];
									
									draw_ptn(app, 93 + src_y, ax -  pat_ofs[src_y][0], ay - 60 - ofs - pat_ofs[src_y][1]);
									
								}else
								{

									
									// Once settled, the balloon swaps between frames 3 and 4 every
									// 4 ticks of sysTim.
									src_y = pat_src[app.sysTim / 4 % 2 ];
									
									draw_ptn(app, 93 + src_y, ax -  pat_ofs[src_y][0], ay - 60 - ofs - pat_ofs[src_y][1]);
									
									
								}
								
								//アイコン部分書くよ
								//点滅中はアイコン部分は3フレーム以降に
								if( src_y >= 3 || app.gchr_fuk_move_cnt[j] == 0 )
								{
									// The icon sprite is 82 + fuk - 1. Icon 8 alternates with the
									// next sprite every 4 ticks.
									src_id = 82 + fuk - 1;
									
									//音符は被るょ
									if( fuk == 8 )
									{
										src_id += app.sysTim / 4 % 2 ;
									}

									draw_ptn(app, src_id, ax , ay - 60 - ofs );
									
								}
							}
						}
						
						
						//チェック機能が必要なら吹き出しにチェック機能を反映する
						if( (app.gchr_flg[j] & 0x200000 ) != 0 )
						{
							//調べる場所にプレイヤー座標が近かったらチェック実行
							if( get_distance(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[j], app.gchr_y[j]) < 120 )
							{
								
								// Counter 0 starts the 12-step appear animation. When it runs out
								// it parks at -1, so the balloon stays settled instead of
								// replaying.
								if( app.gchr_fuk_move_cnt[j] == 0 )
								{
									app.gchr_fuk_move_cnt[j] = 12;
									
								}else if( app.gchr_fuk_move_cnt[j] > 0)
								{
									app.gchr_fuk_move_cnt[j]--;
									
									if(app.gchr_fuk_move_cnt[j] == 0)
									{
										app.gchr_fuk_move_cnt[j] = -1;
									}
								}
								
								int ax, ay, src_y;
								
								ax = app.gchr_x[j] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
								ay = app.gchr_y[j] - app.scr_y + app.map_write_ofy;
								ay -= (int)(app.gchr_z[j] / 4096.0f);
								
								
								//点滅中
								if( app.gchr_fuk_move_cnt[j] > 0 )
								{
									src_y = pat_y[3 - app.gchr_fuk_move_cnt[j] / 4 % 4];
									
									draw_ptn(app, 93 + src_y, ax -  pat_ofs[src_y][0], ay - 60 - pat_ofs[src_y][1]);
									
									
									
								}else
								{
									
									src_y = pat_src[app.sysTim / 4 % 2 ];
									
									draw_ptn(app, 93 + src_y, ax -  pat_ofs[src_y][0], ay - 60 - pat_ofs[src_y][1]);
								}
								
								
								//アイコン部分書くよ、点滅中はアイコン部分は3フレーム以降に
								if( src_y >= 3 || app.gchr_fuk_move_cnt[j] <= 0 )
								{
									draw_ptn(app, 91, ax , ay - 60 );
								}
								
							}else
							{
								// Moving out of range resets the counter, so the animation replays
								// on the next approach.
								app.gchr_fuk_move_cnt[j] = 0;
							}
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// The event number selects scr_hensu[61 + eve - 1], where 0 means no icon. For example, eve 3
	/// reads scr_hensu[63]. An explicit gchr_fuk value other than -1 overrides it. A negative index
	/// returns -1.
	/// </summary>
	int check_up_ptn(GameLib app, int chr_num)
	{
		
		int up;
		
		up = -1;
		
		if(chr_num >= 0)
		{
			
			if(app.gchr_eve[chr_num] != 0)
			{
				up = app.scr_hensu[61 + app.gchr_eve[chr_num] - 1];
				
				if(up == 0)
				{
					up = -1;
				}
			}
			
			if(app.gchr_fuk[chr_num] != -1)
			{
				up = app.gchr_fuk[chr_num];
			}
			
		}
		
		return up;
	}
		
	
	
	/// <summary>
	/// キャラの移動を考える
	/// </summary>
	int gchr_think(GameLib app, int num, int flg){
		
		
		int add;
		int mc;
		int ax, ay, x, y, mx, my;
		
		int msk = 6;
		
		int f1, f2, f3, f4, f5, f6;
		int f7, f8, f9;
		
		int chkdt;
		int chkdt2;
		int ax2;
		int ay2;
		int a, b;
		
		int sx, sy;
		
		int nobj;
		int mc_idx;
		
		short tile;
		short tile2;
		
		short ax2_lf;
		short ay2_lf;
		short ax2_ri;
		short ay2_ri;
		
		int b1,b2,b3,b4,b5,b6,b7,b8,b9, yokoflg,tateflg;
		sbyte c1,c9;
		
		int bbb;
		
		// b stays 1 when the character is idle and may take its next route step. Any ongoing
		// motion clears it.
		b = 1;
		
		// mc is the character's route controller index, or -1 when it has none.
		mc = move_chr_chk(app, num);
		
		// The position is saved before this frame's movement.
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];
		
		
		add = 0;
		
		int msb = 1;
		
		if( app.gchr_move_type[num] == 9 ){
			msb = 2;
		}
		
		int sdis;
		
		sdis = sub_dis_get(app,app.gchr_x[num],app.gchr_y[num],app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx]);
		
		int gdis;
		
		// Activity means any of these: not yet at the target, a jump, a shake, a turn, a spin, or
		// an alpha fade.
		if( app.gchr_x[num] != app.gchr_object_x[num] ||
			app.gchr_y[num] != app.gchr_object_y[num] ||
			app.gchr_old_z[num] != 0 ||
			app.gchr_add_pru_cnt[num] != 0 ||
			app.gchr_rot_add[num] != 0 ||
			app.gchr_ang_idx[num] != 0 ||
			move_char_exec_chk(app, mc, num) != 0
		)
		{

			b = 0;
			
			// The value from gchr_move_add is what this method returns, unless a push event fires
			// first.
			add = gchr_move_add(app, num);
			
			app.gchr_stp_cnt[num] = 0;
			
			// A pushed character that has just arrived runs its arrival setup and sets b again, so
			// the push event below fires this frame.
			if( app.pshChr == num &&
				app.gchr_x[num] == app.gchr_object_x[num] &&
				app.gchr_y[num] == app.gchr_object_y[num] )
			{

				if( app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6 )
				{
					sai_change_set(app , num);
				}


				sp_chr_hensu_set(app, num);
				b = 1;
			}
			
			// The shake offset toggles between 3 and 0 each frame, and the count drops only on
			// frames when it was 0. For example, count 2 gives offsets 0, 3, 0 and then ends.
			if( app.gchr_add_pru_cnt[num] != 0 )
			{
				
				if( app.gchr_add_pru[num] == 0 )
				{
					app.gchr_add_pru_cnt[num]--;
					
					if( app.gchr_add_pru_cnt[num] == 0 )
					{
						app.gchr_add_pru[num] = 0;
						
					}else
					{
						app.gchr_add_pru[num] = 3;
					}
					
				}else
				{
					app.gchr_add_pru[num] = 0;
				}
			}
			
			
			// rot_add 1 turns backward and any other value turns forward, with muki wrapped to
			// 0..3. rot_muki is set to the starting facing at 1234, so the spin makes a full turn
			// of four steps.
			if( app.gchr_rot_add[num] != 0 )
			{
				
				a = 1;
				if( app.gchr_rot_add[num] == 1 )
				{
					a = -1;
				}
				
				app.gchr_muki[num] += (sbyte)a;
				app.gchr_muki[num] &= 3;
				
				if( app.gchr_talk_flg[num] != -1 )
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				
				if( app.gchr_muki[num] == app.gchr_rot_muki[num] )
				{
					app.gchr_rot_add[num] = 0;
				}
				
				
			}
			
			// Spins gchr_ang through 0..3, forward for idx 1 and backward otherwise. Each return
			// to 0 uses one count. For example, a count of 2 stops after 8 steps.
			if( app.gchr_ang_idx[num] != 0 )
			{
				a = 1;
				if( app.gchr_ang_idx[num] != 1)
				{
					a = -1;
				}				
				
				app.gchr_ang[num] += (sbyte)a;
				app.gchr_ang[num] &= 3;
				
				if( app.gchr_ang[num] == 0 )
				{
					app.gchr_ang_cnt[num]--;
					
					if(app.gchr_ang_cnt[num] <= 0)
					{
							app.gchr_ang_idx[num] = 0;
					}
				}
			}
			
			//実際の動きを制御
			move_char_exec(app, mc, num);
			
			// gchr_old_z packs the table row times 10 plus the hops left. For example, 23 means
			// row 2 with 3 hops. Each frame the velocity drops by the row's decrement and is added
			// to the height.
			if( app.gchr_old_z[num] != 0)
			{
				int pm;
				int pc;
				pm = (int)(app.gchr_old_z[num] / 10);
				pc = (int)(app.gchr_old_z[num] % 10);



				// A nonzero gchr_bef_z turns the character one facing per frame during the jump:
				// backward for 1 and forward for other values.
				if( app.gchr_bef_z[num] != 0 )
				{
					a = 1;
					if( app.gchr_bef_z[num] == 1 )
					{
						a = -1;
					}
	
					app.gchr_muki[num] += (sbyte)a;
					app.gchr_muki[num] &= 3;
				}
				
	
				
				app.gchr_object_z[num] -= pyon_spd_tbl[pm][1];
				app.gchr_z[num] += app.gchr_object_z[num];
				// On landing the hop count drops. Any remaining hop relaunches with the stored
				// launch speed, and otherwise the jump data is cleared.
				if( app.gchr_z[num] <= 0 )
				{
					app.gchr_z[num] = 0;
					
					pc--;
					
					if( pc > 0 )
					{
						app.gchr_object_z[num] = app.gchr_make_z[num];
						
					}else
					{
						pm = pc = 0;
					}
					
					app.gchr_old_z[num] = pm * 10 + pc;
				}
				
				
				
			}else if( mc != -1 && app.gchr_x[num] == app.gchr_object_x[num] 
			         && app.gchr_y[num] == app.gchr_object_y[num] 
			         && app.gchr_add_pru_cnt[num] == 0 
			         && app.gchr_rot_add[num] == 0 
			         && app.gchr_ang_idx[num] == 0) 
			{
				
				int yuka;
	
				// On a moving floor with nonzero movement, the current waypoint is overwritten
				// with the present target before the next step reads it.
				yuka = mov_yuka_ctrl_idx_get( app, num );
				if(yuka != -1)
				{
					if(app.mov_yuka_x[yuka] != 0 || app.mov_yuka_y[yuka] != 0)
					{
						app.move_pos_x[mc][app.move_pos_idx[mc]] = app.gchr_object_x[num];
						app.move_pos_y[mc][app.move_pos_idx[mc]] = app.gchr_object_y[num];
					}
				}					
	
				// An idle controlled character becomes ready for its next step only once no alpha
				// fade is running.
				if(move_char_exec_chk(app, mc, num) == 0)
				{
					b = 1;
					
				}
				
			}

					
			
			// Encounters are checked only for the player standing on its target and off moving
			// floors.
			if( num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] 
			   && app.gchr_y[num] == app.gchr_object_y[num] 
			   && mov_yuka_chk(app, app.plyIdx) == 0 )
			{

				encounter_chk(app);
			}
		}
		
		// Flag 2 blocks route stepping and push events.
		if( b != 0 && (app.gchr_flg[num] & 2) == 0 )
		{
			
			
			//宇宙遊泳中で、動きが指定ムキ滑りの場合
			if( app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13 )
			{
				gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
			}

			
			if( app.pshChr == num )
			{
				//「上」でチビ状態にしても、調べた時に戻るのをさける
				if( app.gchr_muki[num] == 1 )
				{
					app.gchr_muki[num] = 0;
				}
					
				app.pshChr = -1;
				// Looks up what sits at the pushed character's target. A hit records the event
				// context in scr_flg[10] and scr_hensu[11] and [13]. For special types 5 and 6,
				// the value in [13] is 5 plus the image's distance from 81.
				ax = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				
				if( ax != -1 ){
					
					app.scr_flg[10] = 2;
					
					if( app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6 )
					{
						
						ay = app.gchr_image_num[num] - 81;
						app.scr_hensu[13] = (short) (5 + ay);
						
					}else
					{
						app.scr_hensu[13] = 3;
					}
					
					app.scr_hensu[11] = (short) num;
					
					// When the event starts, 2 is returned at once and the route step is skipped
					// for this frame.
					if( Scr_event_go_chk(app, (short)ax ) )
					{
						return 2;
					}
				}		
				
			}
			
			app.gchr_flg[num] &= ~512;


			
			// Route steps pause while the character is on a moving floor and while the wait timer
			// runs.
			if( mc != -1 &&  mov_yuka_chk(app, num) == 0 ){
				
				if( app.move_wait_time[mc] > 0 ){
					app.move_wait_time[mc]--;
					
				}else if( app.move_pos_idx[mc] < app.move_pos_cnt[mc] ){
					
					
					
					
					int alpha_eve_flg;
					
					alpha_eve_flg = 0;
					
					app.gchr_object_x[num] = app.move_pos_x[mc][app.move_pos_idx[mc]];
					app.gchr_object_y[num] = app.move_pos_y[mc][app.move_pos_idx[mc]];
					
					if(num == app.plyIdx)
					{
						app.ply_old_x = app.gchr_object_x[num];
						app.ply_old_y = app.gchr_object_y[num];
					}
					
					
					// A jump waypoint teleports the character. For the player it also sets
					// q_save_flg when scr_hensu[261] is 0, and refreshes the view when
					// v2_chr_view_chk finds an area. scr_flg[13] is cleared if the new position
					// lies outside that area.
					if( app.move_jmp[mc][app.move_pos_idx[mc]] != 0 )
					{
						app.gchr_x[num] = app.move_pos_x[mc][app.move_pos_idx[mc]];
						app.gchr_y[num] = app.move_pos_y[mc][app.move_pos_idx[mc]];
						
						gctrl_play_pos_set(app, num);
						
						if(num == app.plyIdx && app.scr_hensu[261] == 0)
						{
							app.q_save_flg = true;	
						}
						
						
						b = v2_chr_view_chk(app, num);
						if(b != -1)
						{
							
							if( app.v2_scr_min_x[b] >  app.gchr_x[num] || 
							    app.v2_scr_max_x[b] <  app.gchr_x[num] || 
							    app.v2_scr_min_y[b] >  app.gchr_y[num] || 
							    app.v2_scr_max_y[b] <  app.gchr_y[num])
							{
								app.scr_flg[13] = 0;
							}
							
							
							char_view_change(app,num);
							
							alpha_eve_flg = 1;
						}
					}
					
					app.gchr_spd[num] = app.move_spd[mc][app.move_pos_idx[mc]];
					
					
					
					app.gchr_ang[num] = app.move_ang[mc][app.move_pos_idx[mc]];
					
					if( ( app.gchr_flg[num] & 128) == 0  || ( app.gchr_flg2[num] & 8) != 0)
					{
						// Facing 127 means "face the target", computed from the angle as (deg +
						// 45) / 90 masked to 0..3. For example, 100 degrees gives 1 and 350 gives
						// 0. It is applied only when the target differs from the current position.
						if( app.move_muki[mc][app.move_pos_idx[mc]] == 127 )
						{
							if( app.gchr_x[num] != app.move_pos_x[mc][app.move_pos_idx[mc]] || 
							    app.gchr_y[num] != app.move_pos_y[mc][app.move_pos_idx[mc]] )
							{
								
								short sx3,sy3;
								
								sx3 = sub_deg_get( app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num] );
								app.gchr_muki[num] = (sbyte) ( ( sx3 + 45) / 90 & 3);


								// The talk facing, when in use, is kept in step with the new
								// facing.
								if( app.gchr_talk_flg[num] != -1 )
								{
									app.gchr_talk_flg[num] = app.gchr_muki[num];
								}
							

								gctrl_play_muki_set(app, num);
								
								
								alpha_eve_flg = 1;
								
							}
							
						}else
						{
						
							app.gchr_muki[num] = (sbyte) app.move_muki[mc][app.move_pos_idx[mc]];


							if( app.gchr_talk_flg[num] != -1 )
							{
								app.gchr_talk_flg[num] = app.gchr_muki[num];
							}
							
							
							gctrl_play_muki_set(app, num);
							
				
							
							alpha_eve_flg = 1;
						}
						
					}
					

					//////////////////////////////////////////////
				
					app.move_wait_time[mc] = app.move_wait[mc][app.move_pos_idx[mc]];
					
					
					
					if( app.move_flg_set[mc][app.move_pos_idx[mc]] != 0 )
					{
						
						app.gchr_flg[num] |= app.move_flg_set[mc][app.move_pos_idx[mc]];
					
	
						//OBJ動かす系のフラグだった場合の処理_
						if( (app.move_flg_set[mc][app.move_pos_idx[mc]] & 32) != 0 )
						{
							
							//新新座標の古い座標にヒットを回復する
							set_hit_atr( app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
							
							alpha_eve_flg = 1;

						}
						
					}

					if( app.move_flg_clr[mc][app.move_pos_idx[mc]] != 0 )
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[mc][app.move_pos_idx[mc]];
						
						alpha_eve_flg = 1;
					}
					
					if( app.move_pyon_cnt[mc][app.move_pos_idx[mc]] != 0)
					{
						// Starting a jump: the row is the tens digit of the hop value, and launch
						// speed and spin come from the waypoint.
						app.gchr_old_z[num] = app.move_pyon_cnt[mc][app.move_pos_idx[mc]];
						
						int pm = app.gchr_old_z[num] / 10;
						
						app.gchr_object_z[num] = app.gchr_make_z[num] = pyon_spd_tbl[pm][0];
						app.gchr_bef_z[num] = app.move_pyon_rot[mc][app.move_pos_idx[mc]];
						
						alpha_eve_flg = 1;
						
					}else if( app.move_pyon_rot[mc][app.move_pos_idx[mc]] != 0)
					{
						// A spin without a jump runs until the facing returns to where it started.
						app.gchr_rot_add[num] = app.move_pyon_rot[mc][app.move_pos_idx[mc]];
						app.gchr_rot_muki[num] = app.gchr_muki[num];
						
						alpha_eve_flg = 1;
					}
					
					if( app.move_ang_cnt[mc][app.move_pos_idx[mc]] != 0)
					{

						app.gchr_ang_cnt[num] = app.move_ang_cnt[mc][app.move_pos_idx[mc]];
						app.gchr_ang_idx[num] = 1;
						
						// An angle value of 3 spins the angle backward. Any other value spins it
						// forward.
						if( app.move_ang[mc][app.move_pos_idx[mc]] == 3 )
						{
							app.gchr_ang_idx[num] = 2;
						}
						
						app.gchr_ang[num] = 0;
						
						alpha_eve_flg = 1;
					}
					
					if( app.move_pru_cnt[mc][app.move_pos_idx[mc]] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[mc][app.move_pos_idx[mc]];
						app.gchr_add_pru[num] = 3;
						
						alpha_eve_flg = 1;
					}
					
					
					// -1 means the alpha is left unchanged. A time of 0 or less applies the alpha
					// instantly. Otherwise the fade works in units of 1/4096. For example, going
					// from 100 to 0 over 20 frames gives a step of -20480, or 5 per frame.
					if( app.move_alpha[mc][app.move_pos_idx[mc]] != -1)
					{
						sbyte alpha,alpha_time;
						alpha = app.move_alpha[mc][app.move_pos_idx[mc]];
						alpha_time = app.move_alpha_time[mc][app.move_pos_idx[mc]];
						
						app.move_alpha_spd[mc] = 0;
						
						if( alpha_time <= 0 )
						{
							app.gchr_alpha[num] = alpha;
							
						}else if( app.gchr_alpha[num] != alpha )
						{
							app.move_alpha_obj[mc] = alpha  << 12;
							app.move_alpha_now[mc] = app.gchr_alpha[num] << 12;
							
							app.move_alpha_spd[mc] = (app.move_alpha_obj[mc] - app.move_alpha_now[mc]) / alpha_time;
							alpha_eve_flg = 1;
						}
					}
						
	
					if( app.move_efe_para[mc][app.move_pos_idx[mc]][0] != 0 )
					{
						// Effect type 17 packs parameters 6, 5 and 3 into one 24-bit value. For
						// example, 1, 2 and 3 give 0x010203. Other types pass parameter 3 alone.
						if( (app.move_efe_para[mc][app.move_pos_idx[mc]][0] & 0xff) == 17 )
						{
							a = ((app.move_efe_para[mc][app.move_pos_idx[mc]][6] & 0xff) << 16) |
									((app.move_efe_para[mc][app.move_pos_idx[mc]][5] & 0xff) << 8) |
										(app.move_efe_para[mc][app.move_pos_idx[mc]][3] & 0xff) ;
							
						}else
						{
							a = app.move_efe_para[mc][app.move_pos_idx[mc]][3] & 0xff;
						}
						
						efe_set(app, 
						        app.move_efe_para[mc][app.move_pos_idx[mc]][0] & 0xff, 
						        app.move_efe_para[mc][app.move_pos_idx[mc]][1] & 0xff, 
								app.move_efe_para[mc][app.move_pos_idx[mc]][2] & 0xff, 
								a, 
								app.move_efe_para[mc][app.move_pos_idx[mc]][4] & 0xff 
						       );
					}
					
					// Sound 99 means no sound.
					if( app.move_snd_para[mc][app.move_pos_idx[mc]][0] != 99 )
					{
						scr_snd_req(app, app.move_snd_para[mc][app.move_pos_idx[mc]][0] & 0xff , app.move_snd_para[mc][app.move_pos_idx[mc]][1] & 0xff);
					}
					
					
					// Only slot 0 of the flag and variable assignments is read. -1 means unused.
					for( a = 0; a < 1; a++ )
					{
						if(app.move_fset_para[mc][app.move_pos_idx[mc]][a][0] != -1)
						{
							scr_flg_set(app, app.move_fset_para[mc][app.move_pos_idx[mc]][a][0], app.move_fset_para[mc][app.move_pos_idx[mc]][a][1]);
						}
						
						if(app.move_hset_para[mc][app.move_pos_idx[mc]][a][0] != -1)
						{
							scr_hensu_set(app, app.move_hset_para[mc][app.move_pos_idx[mc]][a][0], app.move_hset_para[mc][app.move_pos_idx[mc]][a][1]);
						}
					}
					
					for( a = 0; a < 1; a++ )
					{
						switch( app.move_cmd_para[mc][app.move_pos_idx[mc]][a][0] )
						{
						case 86:	//86:vc 有効範囲（振動）
							vib_time_set(app, app.move_cmd_para[mc][app.move_pos_idx[mc]][a][1]);
							break;
						}
					}						

					
					
					// The index advances only after every field of the current waypoint has been
					// read.
					app.move_pos_idx[mc]++;
					
					
					
					
					
					
					
					// If the step started no timed action, a finished non-looping route with no
					// wait, whose character already stands on its target, releases its controller
					// now rather than on a later frame.
					if( alpha_eve_flg == 0 )
					{
						
						if( app.move_lop_flg[mc] == 0 && 
							app.move_wait_time[mc] == 0 && 
							app.move_pos_idx[mc] >= app.move_pos_cnt[mc] && 
							app.gchr_object_x[num] == app.gchr_x[num] && 
							app.gchr_object_y[num] == app.gchr_y[num] )
						{
							
							move_chr_kill(app, num);
						}
					}
					
				}else
				{
					// A route past its last step restarts from 0 if it loops. Otherwise its
					// controller is released.
					if( app.move_lop_flg[mc] != 0 )
					{
						app.move_pos_idx[mc] = 0;
					}else
					{
						
						move_chr_kill(app, num);
					}
				}
			}
		}
		
		return add;
		
	}



	int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
	{
			// Returns 1 only while the controller's alpha fade has a nonzero step, which keeps the
			// character counted as active in gchr_think.
			int ret = 0;
		
		if( moveChrIdx != -1 )
		{
			
			if( app.move_alpha_spd[moveChrIdx] != 0 )
			{	
				ret = 1;
			}
		}
		
		return ret;
		
	}
}
