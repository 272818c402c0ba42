/*
 * Handles the end of battles and parts of the event script for the game class. q_select runs each
 * frame as a three-choice prompt: continue the battle for 100 AGP, restart it, or return to the
 * title. It reads keys or touch while efe_draw_flg is 0 and applies the choice once bit 128 of
 * efe_draw_flg is set. btl_retry_data_init and btl_retry save and restore the script flags and
 * variables, so a restart resumes from the battle's start. btl_escape_set and
 * btl_pha_result_ini_set step through fleeing and reward payout; scr_init, get_scr_code and
 * chk_hensu read the packed script bytes in app.scr_data.
 */
using System;
using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// selAsk indexes the options: 0 is continue, 1 is restart and 2 is title. The first pass only
	/// records input and may start effect 14. The result is applied on a later frame, and the menu
	/// is drawn at the end while q_active2 is 0.
	/// </summary>
	void q_select( GameLib app )
	{
		int i,old_select;
		// Both arrays are indexed by selAsk; the japan flag picks which array is drawn.
		string[] lastsave = new string[]
		{
			"この戦闘の続きから再挑戦（１００ＡＧＰ消費）",
            "この戦闘の始めから再挑戦",
			"タイトルへ戻る",
		};
		string[] s_lastsave=new string[]
		{
			"继续战斗（需要 100 AGP）             ",
            "重新开始战斗                     ",
			"回到标题           ",
		};

		// Integer division gives hhi = 13165982/65535 = 200 and hho = 2811382/65535 = 42. Both are
		// passed to draw_ptn_sub2 as size arguments for each row's background.
		int hhi = (131070 * 100 + 58982 ) / 65535;
		int hho = (27524 * 100 + 58982 ) / 65535;

		// c_flg is 0 when there is no shortcut input and 1 when the choice should be confirmed
		// (the same item was picked again, or touch mode is on). It is 2 when a shortcut just
		// moved the cursor, and then no confirm or up/down handling runs this frame.
		int c_flg;
		c_flg = 0;
		if( app.efe_draw_flg == 0 ) {
			// Shortcut bits in joyTrg (0x7000) are taken only while none of the joyCnt bits in
			// 0x4C9 are held.
			if( (app.joyCnt & 0x4C9L) == 0 && (shared_data.joyTrg & 0x7000L ) != 0 ) {
				old_select = app.selAsk;
				if( (shared_data.joyTrg & 0x7000L) != 0 ) {
					app.selAsk = get_sc_key_idx( (shared_data.joyTrg & 0x7000L) );
					if( old_select == app.selAsk ) {
						c_flg = 1;
					}else if( touch_mode == 0 ) {
						snd_req_sub( app, KEY_DIR_3, 1 );
						c_flg = 2;
					}else{
						c_flg = 1;
					}
				}
			}
			if( c_flg != 2 ) {
				if( (shared_data.joyTrg & _KEY_DIR_SELECT) != 0 || c_flg != 0 ) {
					// Continue needs the value in kakin_hensu slot 0 plus the pending
					// btl_shouhi_agp_num to be at least 100; otherwise the confirm is ignored.
					// Example: 80 stored with 0 pending gives 80, so nothing happens.
					if( app.selAsk == 0 &&  sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num < 100 ) {
					}else{
						// Clearing joyTrg stops the same press from being read again on the next
						// frame; not_flip_cnt is set to 2 at the same time.
						shared_data.joyTrg  = 0;	// リセット
						shared_data.not_flip_cnt = 2;
						snd_req_sub( app, KEY_DIR_4, 1 );
						if( app.selAsk != 0 ) {
							// Restart and title start effect 14 and leave selAsk as it is, so the
							// branch below acts on it once efe_draw_flg has bit 128.
							efe_set( app, 14, 5, 0, 0,  0 );
						}else{
							// Continue sets q_active2, which stops the menu from being drawn at
							// the bottom of this method.
							app.q_active2   = 1;
							shared_data.joyTrg &= ~0x3001L;
						}
					}
				}else if( (app.joyCnt & 1L) != 0 ) {
					snd_req_sub( app, KEY_DIR_3, 1 );
					app.selAsk--;
					if( app.selAsk < 0 ) {
						app.selAsk = 2;
					}
				}else if( (app.joyCnt & 8L) != 0 ) {
					snd_req_sub( app, KEY_DIR_3, 1 );
					app.selAsk++;
					if( app.selAsk > 2 ) {
						app.selAsk = 0;
					}
				}
			}
		}else if( (app.efe_draw_flg & 128 ) != 0 ) {
			// Restart first commits any pending AGP change into kakin_hensu slot 0 and saves it.
			// Then btl_retry restores the snapshot.
			if( app.selAsk == 1 ) {
				btl_end_fbx_mov_reset( app );
				if( app.btl_shouhi_agp_num != 0 ) {
					sint_add( app, app.kakin_hensu, 0, app.btl_shouhi_agp_num );
					data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length ); 
					app.btl_shouhi_agp_num = 0;
				}
				btl_retry( app );
			}else if( app.selAsk == 0 ) {
				// The balance is checked again here. Continue marks each player's btl_chr_flg3
				// with bit 128, clears zenmetu_flg, sets scr_flg[KEY_DIR_26] to 0, turns auto
				// battle off and restarts the kept BGM.
				if( sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num >= 100 ) {
					shared_data.gamPha = KEY_DIR_22;
					app.btl_pha = 5;
					btl_end_fbx_mov_reset( app );
					for( i = 0; i < shared_data.btl_ply_max ; i++ ) {
						app.btl_chr_flg3[i] |= 128;
					}
					tr_gauge_add( app, app.scr_hensu[762] );
					app.zenmetu_flg = false;
					app.battle_flg = true;
					app.battle_end_flg = false;
					app.scr_flg[KEY_DIR_26] = 0;	// バトル後イベント無し
					if (japan)
						btl_msg_log_set( app, "全回復で復活！！", string.Empty, 30 );
					else
						btl_msg_log_set( app, "满状态复活！                    ", string.Empty, 30 );
					app.btl_auto_flg = false;
					// The cost is held as a pending -100 rather than taken at once. Every balance
					// check adds it in: a stored 150 with -100 pending reads as 50, so continue is
					// greyed next time. The restart and title branches commit it with sint_add.
					app.btl_shouhi_agp_num = -100;
					bgm_stop( app );
					bgm_req( app, app.keep_bgm_no );

				}
			}else{
				// Title sets gamPha 5 with fade_cnt 5 and reloads the map image set if
				// map_op_del_flg says it was removed. The pending AGP is committed here as well.
				shared_data.gamPha = 5;
				app.fade_cnt = 5;
				if( app.map_op_del_flg ) {
					image_ptn_set_name_png( app, "set1",KEY_DIR_27, null,-1,26,120);	//mapOP.png
					menu_bup_img_reset( app );

					app_image_load();
					app.map_op_del_flg = false;
				}
				if( app.btl_shouhi_agp_num != 0 ) {
					sint_add( app, app.kakin_hensu, 0, app.btl_shouhi_agp_num );
					data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length ); 
					app.btl_shouhi_agp_num = 0;
				}
			}
			// Restart and title drop the battle's combo and reward counters and stop character
			// movement. Slot i at or past btl_ply_max maps to enemy object i-btl_ply_max, which is
			// destroyed and nulled, and a resource unload is requested.
			if( app.selAsk != 0 ) {
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
				app.btl_get_exp_bonus   = app.btl_get_gold_bonus  = app.btl_get_skill_point_bonus = 0;
				app.btl_get_exp  = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				for( i = 0; i < app.btl_chr_max ; i++ ) {
					shared_data.btl_chr_move_x[i]   = 0;
					shared_data.btl_chr_move_y[i]   = 0;
					if( i >= shared_data.btl_ply_max && app.btl_efe_obj_id_emy[i-shared_data.btl_ply_max] != null ) {
						Destroy( app.btl_efe_obj_id_emy[i-shared_data.btl_ply_max] );
						app.btl_efe_obj_id_emy[i-shared_data.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
				// バトル後ロゴ上りエフェクトが出たままなので
				efe_all_reset(0,0);
			}
			// Resetting efe_draw_flg makes the resolution run only once per effect.
			app.efe_draw_flg = 0;
		}

		// The selected row is drawn in yellow, with a black outline, the size from
		// icade_col_par_get and flg bit 4. When option 0 can't be afforded it is drawn grey, and
		// bit 4 is taken away even if it is selected.
		if( app.q_active2 == 0 ){
			setFont( 0,30 );
			for( i = 0 ; i < 3 ; i++ ) {
				int size = 30;
				int flg = 1;
				__setColor( app, 0xffffff );
				if( i == app.selAsk ) {
					size = icade_col_par_get();
					__setColor( app, 0xffff00 );
					setHutiColor( app, 0 );			// 黒ふち表示
					flg |= 4;
				}
				if( i == 0 && sint_get( app, app.kakin_hensu, 0 ) + app.btl_shouhi_agp_num < 100 ) {
					if( i == app.selAsk ) {
						flg &= ~4;
					}
					__setColor( app, 0x808080 );
				}
				// sys_key_req_hosei_flg is 0 only while the background and touch region for the
				// row are set, then it goes back to 1. Rows are 62 apart from y 250, so row 2 is
				// at y 374.
				shared_data.sys_key_req_hosei_flg = 0;
				draw_ptn_sub2(app,182,82,250+i*(62)-4,hhi-1,hho,0,100,size,0,0,0,0,0,0);
				sys_key_req(KEY_DIR_0+i,80,250+i*(62)-6,800,KEY_DIR_MENU,1,2);
				shared_data.sys_key_req_hosei_flg = 1;
				if (japan)
					drawString_sub( app, lastsave[i], 480, 250+i*(62), flg );
				else
					drawString_sub( app, s_lastsave[i], 480, 250+i*(62), flg );
			}
			// The font size is set back to KEY_DIR_12 after the menu's size 30.
			setFont( 0,KEY_DIR_12 );
		}
	}


	/// <summary>
	/// Copies the first 2000 script flags and variables and the battle field into the mem_ copies,
	/// and clears btl_retry_flg. btl_retry can only restore what this saved, so it has to run
	/// before the battle changes those values.
	/// </summary>
	void btl_retry_data_init( GameLib app )
	{
		int	i;

		for( i = 0; i < 2000; i++ ) {
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
		for( i = 0; i < 2000; i++ ) {
			app.mem_hensu_btl[i] = app.scr_hensu[i];
		}
		app.mem_scr_btl_field = app.scr_btl_field;
		app.btl_retry_flg = 0;
	}

	/// <summary>
	/// Does the reverse copy of btl_retry_data_init, sets gamPha 49, stops the BGM and sets
	/// btl_retry_flg to 1.
	/// </summary>
	void btl_retry( GameLib app )
	{
		int	i;

		for( i = 0; i < 2000; i++ ) {
			app.scr_flg[i] = app.mem_flg_btl[i];
		}
		for( i = 0; i < 2000; i++ ) {
			app.scr_hensu[i] = app.mem_hensu_btl[i];
		}
		shared_data.gamPha = 49;
		app.scr_btl_field = app.mem_scr_btl_field;
		bgm_stop( app );
		app.btl_retry_flg = 1;
		app.kp_big_emy_flg = app.big_emy_flg;
		// Index btl_ply_max is the first slot after the players. kp_big_emy_flg keeps big_emy_flg
		// only when that slot's btl_chr_flg2 has bit 0x400000.
		if( (app.btl_chr_flg2[shared_data.btl_ply_max] & 0x400000) == 0 ) {
			app.kp_big_emy_flg = false;
		}
	}

	//----------------------------------------------------------------------
	//--------------------------------------------------------- スキルの名前表示
	void skill_name_draw( GameLib app, int skill_no, int use_idx, int x, int y, int flg, int sel )
	{
		int[][] s_color = new int[][]	{
			new int[]{ (229<<16)|(241<<8)|(233<<0),		(255<<16)|(255<<8)|(0<<0),		(158<<16)|(11<<8)|(14<<0)	},
			new int[]{ (255<<16)|(81<<8)|(48<<0),		(255<<16)|(181<<8)|(140<<0),	(231<<16)|(0<<8)|(8<<0)	},
			new int[]{ (29<<16)|(166<<8)|(255<<0),		(115<<16)|(222<<8)|(255<<0),	(16<<16)|(99<<8)|(255<<0) 	},
			new int[]{ (195<<16)|(145<<8)|(255<<0),		(255<<16)|(196<<8)|(231<<0),	(159<<16)|(3<<8)|(218<<0)	},
			new int[]{ (148<<16)|(148<<8)|(148<<0),		(84<<16)|(84<<8)|(84<<0),		(0<<16)|(0<<8)|(0<<0)	},
		};
		string[] s_s_name = new string[]{"C","B","A","S"};
		string temp;

		int up,f;
		int buff_atr = 0;

		// A negative sel sets buff_atr to 4: -1 becomes sel 0, and any other negative becomes sel
		// 1.
		if( sel < 0 ) {
			buff_atr = 4;
			if( sel == -1 ) {
				sel = 0;
			}else{
				sel = 1;
			}
		}
		
		// With flg 0 the name goes to _drawString; otherwise flg is passed through to
		// drawString_sub.
		if( flg == 0 ) {
			// Skills 94 to 171 come in groups of four that share the name at each group's first
			// index, followed by a rank letter. Example: skill 101 gives (7/4)*4+94 = 98, and 7%4
			// = 3 picks "S".
			if( skill_no >= 94 && skill_no < 172 ) {
				if (japan)
					temp = String.Format("{0}{1}",skill_name_tbl[(skill_no-94) / 4 * 4 + 94] , s_s_name[(skill_no - 94) % 4]);	
				else
					temp = String.Format("{0}{1}",e_skill_name_tbl[(skill_no-94) / 4 * 4 + 94] , s_s_name[(skill_no - 94) % 4]);	

				_drawString( temp, x, y );


			}else{
			if (japan)
				_drawString( skill_name_tbl[skill_no], x, y );
			else
				_drawString( e_skill_name_tbl[skill_no], x, y );
			}
		}else{
			if( skill_no >= 94 && skill_no < 172 ) {
				if (japan)
					temp = String.Format("{0}{1}",skill_name_tbl[(skill_no-94) / 4 * 4 + 94] , s_s_name[(skill_no - 94) % 4]);	
				else
					temp = String.Format("{0}{1}",e_skill_name_tbl[(skill_no-94) / 4 * 4 + 94] , s_s_name[(skill_no - 94) % 4]);	
				
				drawString_sub( app, temp, x, y, flg );
			}else{
			if (japan)
				drawString_sub( app, skill_name_tbl[skill_no], x, y, flg );
			else
				drawString_sub( app, e_skill_name_tbl[skill_no], x, y, flg );
			}
		}
	}

	void jinkei_chg( GameLib app, int jinkei_no, int mode ) 
	{
	}
	//--------------------------------------------------------------------
	//--------------------------------------------------------- 陣形並びをソート
	void narabi_chk( GameLib app )
	{
		int i, num;
		// Counts party entries in scr_hensu[269..272] up to the first negative one, so a -1 ends
		// the list.
		for( i = 0; i < 4; i++ ) {
			if( app.scr_hensu[269+i] < 0 ) {
				break;
			}
		}
		num = i;
		// For each counted member, the value at 538 plus that member's id is lowered to 1 when it
		// is 2 or more.
		for( i = 0; i < num; i++ ) {
			if( app.scr_hensu[538+app.scr_hensu[269+i]] >= 2 ) {
				app.scr_hensu[538+app.scr_hensu[269+i]] = 1;
			}
		}
	}


	/* 追撃スキルチェック
	 */
	int tuigeki_skill_chk(GameLib app, int skill_no )
	{
		// Returns 0 when skill_no is 12, 15, 18 or 25, and 1 for any other skill. A match gives 0,
		// not 1.
		int[] tuigeki_skill = new int[]{
			12,15,18,25
		};

		int i, up;
		int ret_atr = 1;
		for( i = 0 , up = tuigeki_skill.Length ; i < up ; i++ ) {
			if( tuigeki_skill[i] == skill_no ) {
				ret_atr = 0;
				break;
			}
		}
		return ( ret_atr );
	}

	int get_eishou_efe( GameLib app, int chr_idx )
	{
		// Only player slots get an effect, 122 plus scr_hensu[269+chr_idx], so that value must be
		// in 0..3. Enemy slots return -1.
		int efe_no = -1;
		int[] eishou_efe_tbl = new int[]{
			122,123,124,125,
		};
		
		if( chr_idx < shared_data.btl_ply_max ) {
			efe_no = eishou_efe_tbl[app.scr_hensu[269+chr_idx]];
		}
		return ( efe_no );
	}

	// 逃走処理
	void btl_escape_set( GameLib app )
	{
		int i,num;
		string c_name;
		float att;

		// The actor is btl_act_que_tbl[0]. While its btl_chr_flg has neither bit 8 nor bit 16,
		// this call decides the escape. Later calls take the else branch and count btlaniTime
		// down.
		if( (app.btl_chr_flg[shared_data.btl_act_que_tbl[0]]&24) == 0 ) {
			// A successful escape clears all rewards and the per-character flags. Living players
			// still facing direction 0 are set to 1 and turned 180 degrees, and bit 8 on the actor
			// marks success.
			if( app.btl_esc_flg == true ) {
				// 逃げたら経験値　お金　アイテム無し
				app.btl_mst_max = 0;
				app.btl_get_exp  = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				app.btl_get_exp_bonus   = app.btl_get_gold_bonus  = app.btl_get_skill_point_bonus = 0;
				for( i = 0; i < app.btl_chr_max; ++i ) {
					app.btl_chr_flg[shared_data.btl_act_que_tbl[i]] = 0;
					// btl_chr_flg2 keeps only bits 4, 0x400, 0x400000, 0x1000000 and 0x4000000.
					app.btl_chr_flg2[shared_data.btl_act_que_tbl[i]] &= 4|0x400|0x400000|0x1000000|0x4000000;
					if( i < shared_data.btl_ply_max ) {
						num = app.scr_hensu[269+i];
						if( app.btl_chr_hp[i] > 0 && app.btl_chr_vector[i] == 0 ){
							app.btl_chr_vector[i] = 1;
							M_postRotate2( 0+app.scr_hensu[269+i],0,180,0 );
						}
					}
				}
				app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] |= 8;
				// The group form of the name is used when more than one player is in battle.
				if( shared_data.btl_ply_max != 1 ) {
					if (japan)
						c_name = String.Format("{0}たちは",get_chr_name( app, app.scr_hensu[269+shared_data.btl_act_que_tbl[0]] ));
					else
						c_name = String.Format("{0}他们         ",get_chr_name( app, app.scr_hensu[269+shared_data.btl_act_que_tbl[0]] ));
			   	}else{
					if (japan)
					   	c_name = String.Format("{0}は",get_chr_name( app, app.scr_hensu[269+shared_data.btl_act_que_tbl[0]] ));
					else
					   	c_name = String.Format("{0} ",get_chr_name( app, app.scr_hensu[269+shared_data.btl_act_que_tbl[0]] ));
			   	}
				if (japan)
				   	btl_msg_log_set( app, c_name, "逃げ出した", 30 );
				else
				   	btl_msg_log_set( app, c_name, "fled the battle!", 30 );
				efe_all_reset(0,0);
	
				app.sftKeyChg    = 0;
				app.sftKeyChg2   = 0;
				app.battle_flg   = false;

			}else{
				// A failed escape sets bit KEY_DIR_4 on the actor, which the countdown below reads
				// to pick the next phase.
				app.btlaniTime = 0;
				app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] |= KEY_DIR_4;
				if (japan)
					btl_msg_log_set( app, "", "まわりこまれた！", 30 );
				else
					btl_msg_log_set( app, "", "脱离了战场！                       ", 30 );
			}
			// The countdown lasts 24 frames after success, or moji_time-1 otherwise; moji_time
			// takes the same value.
			if( (app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] & 0x8) != 0 ) {
				app.btlaniTime = (sbyte)24;
			}else{
				app.btlaniTime = (sbyte)(app.moji_time-1);
			}
			app.moji_time = app.btlaniTime;
		}else{
			// When the timer reaches 0, btl_pha becomes KEY_DIR_4, or 5 if the actor has bit
			// KEY_DIR_4; in that case bits 0x10 and 4 are cleared.
			--app.btlaniTime;
			if( app.btlaniTime <= 0 ) {
				app.btlaniTime = 0;
				app.btl_pha = KEY_DIR_4;
				if( (app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] & KEY_DIR_4) != 0 ) {
					app.btl_pha = 5;
					app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= ~0x0010;
					app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= ~4;
				}
			}
			if( (app.btl_chr_flg[shared_data.btl_act_que_tbl[0]]&0x8) != 0 ) {
				// After success the players fade: att = 1 - (24-t)/24*2, floored at 0. t=24 gives
				// 1, t=18 gives 0.5, and from t=12 on it is 0.
				att = 1.0f - (((float)(24-app.btlaniTime))/24.0f)*2.0f;
				if( att < 0.0f ) {
					att = 0.0f;
				}
				for( i = 0; i < shared_data.btl_ply_max; ++i ) {
					g3d_col_set_chr( app, (int)i, app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],att,0);
				}
			}
		}
	}

	//================================================================
	//=========================================================================
	//------------------------------------------------ リザルト画面初期設定 
	void btl_pha_result_ini_set( GameLib app )
	{
		int i,num,k,idx,ex;

		app.sftKeyChg    = 0;
		app.sftKeyChg2   = 0;
		app.btl_pha = 19;

		btl_eve_work_init( app );

		// The rate multiplier is get_exp_late + get_exp_late2 - 1, so 1 and 1 give x1 and 2 and 1
		// give x2. The deb values then multiply by value+1.
		app.btl_get_exp     = app.btl_get_exp * (app.get_exp_late + app.get_exp_late2 - 1);
		app.btl_get_gold    = app.btl_get_gold * (app.get_gold_late + app.get_gold_late2 - 1);

		app.btl_get_exp *= app.debExpFlg + 1;
		app.btl_get_gold *= app.debGldNum + 1;
		app.btl_get_skill_point *= (short)(app.debSklExpFlg + 1);

		// Each active up-flag adds half of the base to its bonus, with integer division.
		if( app.btl_exp_up_flg ) {
			app.btl_get_exp_bonus += app.btl_get_exp/2;
		}
		if( app.btl_gold_up_flg ) {
			app.btl_get_gold_bonus += app.btl_get_gold/2;
		}
		if( app.btl_sp_up_flg ) {
			app.btl_get_skill_point_bonus += (short)(app.btl_get_skill_point/2);
		}

		// keep_get_sp is taken before the caps. Formation 10 raises exp and its bonus by half, and
		// formation 13 does the same for gold.
		app.keep_get_sp = app.btl_get_skill_point;
		if( app.btl_jinkei_type == 10 ) {
			app.btl_get_exp += app.btl_get_exp/2;
			app.btl_get_exp_bonus += app.btl_get_exp_bonus/2;
		}else if( app.btl_jinkei_type == 13 ) {
			app.btl_get_gold += app.btl_get_gold/2;
			app.btl_get_gold_bonus += app.btl_get_gold_bonus/2;
		}
		if( app.btl_get_exp > 999999 ) {
			app.btl_get_exp = 999999;
		}
		if( app.btl_get_gold > 999999 ) {
			app.btl_get_gold = 999999;
		}
		if( app.btl_get_skill_point > 999 ) {
			app.btl_get_skill_point = 999;
		}

		
		// ex counts how many of 20, 200, 2000 and 20000 fit into the exp. Example: 500 gives ex 2
		// and loop_exp_point 8*1*2+6 = 22; 0 exp gives 6.
		ex = 0;
		k = 10;
		for( i = 0; i < 4; i++ ) {
			if( app.btl_get_exp/(k*2) == 0 ) {
				break;
			}
			ex++;
			k *= 10;
		}
		app.loop_exp_point = (short)(8 * (ex-1) * ex + 6);

		// The six slots are scr_hensu[269..274], and -1 marks an empty slot. For slots in battle,
		// btl_chr_flg2 is cut down to bit 4. Only members whose value at 394+idx is positive gain
		// anything.
		for( i = 0; i < 6; i++ ) {
			idx = app.scr_hensu[269+i];
			if( idx != -1 ) {
				if( i < shared_data.btl_ply_max ) {
					app.btl_chr_flg2[i] &= 0x0004;		// 全回復アイテムを使われて生き返っていた時は経験値が入らないようにする
				}
				if( app.scr_hensu[394+idx] > 0 ) {
					if( i < shared_data.btl_ply_max ) {
						// Slots in battle get only the exp and bonus added at 808+idx*2, and only
						// when btl_chr_flg lacks bit 0x80000.
						if( (app.btl_chr_flg[i] & 0x80000) == 0 ) {
							sint_add( app, app.scr_hensu, 808+idx*2, app.btl_get_exp );
							// パシフィスの経験値が多くなるスキル
							if( app.btl_get_exp_bonus > 0 ) {
								sint_add( app, app.scr_hensu, 808+idx*2, app.btl_get_exp_bonus );
							}
						}
					}else{
						// Other slots lower their remaining amount at 746+idx*2 by exp plus bonus,
						// then level up below.
						sint_add( app, app.scr_hensu, 746+idx*2, (app.btl_get_exp + app.btl_get_exp_bonus)*(-1) );
						// Each pass raises the level at 738+idx and adds ply_next_lv for the new
						// level. Example: 50 remaining with 120 gained gives -70, then +200 gives
						// 130. At level 98 or above the remainder is set to 0 and the loop ends.
						while( sint_get( app, app.scr_hensu, 746+idx*2) <= 0 ) {
							if( app.scr_hensu[738+idx] >= 98 ) {
								sint_set( app, app.scr_hensu, 746+idx*2, 0);
								break;
							}
							app.scr_hensu[738+idx]++;
							lvup_dat_set( app, idx, 1 );
							sint_add( app, app.scr_hensu, 746+idx*2, ply_next_lv[app.scr_hensu[738+idx]] );
						}
						sint_add( app, app.scr_hensu, 808+idx*2, app.btl_get_exp + app.btl_get_exp_bonus );
						bskill_master_chk( app, i, 1 );
						int no1, no2;
						no1 = -1;
						no2 = -1;
						if( app.scr_hensu[872+idx*3] != -1 ) {
							no1 = app.scr_hensu[872+idx*3];
						}
						if( app.scr_hensu[873+idx*3] != -1 ) {
							no2 = app.scr_hensu[873+idx*3];
						}
						// One pass runs per skill point, base plus bonus. The second slot, no2, is
						// raised only when the item at 530+idx exists and its item_dat_tbl column
						// 1 is not 3. lv_up_cap_chk returning 0 allows the raise.
						for( k = 0; k < app.btl_get_skill_point + app.btl_get_skill_point_bonus; k++ ) {
							if( app.scr_hensu[530+idx] != -1 && item_dat_tbl[(int)app.scr_hensu[530+idx]][1] != 3 && no2 != -1 ) {
								if( lv_up_cap_chk( app, idx, app.scr_hensu[896+idx+no2*8]+1, 1 ) == 0 ) {
									app.scr_hensu[426+idx+ no2 *8]++;
									app.scr_hensu[896+idx+ no2 * 8] += (short)magic_lv_up_chk( app, idx, no2, 0, 1 );
								}
								magic_master_chk( app, i, no2 );
							}
							if( no1 != -1 ) {
								if( lv_up_cap_chk( app, idx, app.scr_hensu[896+idx+no1*8]+1, 0 ) == 0 ) {
									app.scr_hensu[426+idx+ no1 *8]++;
									app.scr_hensu[896+idx+ no1 * 8] += (short)magic_lv_up_chk( app, idx, no1, 0, 0 );
								}
								magic_master_chk( app, i, no1 );
							}
						}
					}
					// Total exp is capped at 9999999 and the remaining amount is kept at 0 or
					// above.
					if( sint_get( app, app.scr_hensu, 808+idx*2 ) > 9999999 ) {
						sint_set( app, app.scr_hensu, 808+idx*2, 9999999 );
					}
					if( sint_get( app, app.scr_hensu, 746+idx*2 ) < 0 ) {
						sint_set( app, app.scr_hensu, 746+idx*2, 0 );
					}

				}
			}
		}
		// Found items with negative ids are skipped, and an item is added only while fewer than 99
		// are held.
		for( i = 0; i < app.get_item_cnt; i++ ) {
			if( app.getItem[i] >= 0 && get_have_item_num( app, app.getItem[i], 0 ) < 99 ) {
				item_chk( app, app.getItem[i], 1 );
			}
		}
		
		hen_gold_add( app, app.btl_get_gold );
		hen_gold_add( app, app.btl_get_gold_bonus );
		
		// These counters start the result screen from its first phase.
		app.genCnt	= 0;
		app.result_phase	= 0;
		app.btl_result_flg  = true;
		app.btlaniTime2 = 0;
		app.result_skill_get_time = 0;
	}

	//*****************************************************************************
	//**  CScriptMes  ****
	//*****************************************************************************

	//-------------------------------------------------
	//  イベントデータ初期化処理

	void scr_init( GameLib app, int datIdx, int scr_size )
	{
		int i, j, size, remain, f;

		// The message state is cleared first; the rest resets script counters, per-event flags and
		// the tables before the label scan.
		scr_msg_clr( app );
		
		app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = 0;


		app.scr_idx = -1;							//!< 現在のインデックス
		app.scr_msg_idx_mem = app.scr_msg_idx = -1;					// メッセージの保持インデックス
		app.scr_msg_wait_cnt	= 0;						/*!<文字送りのWC*/
		app.scr_msg_wait		= app.old_scr_msg_wait = 0;
		app.scr_msg_spd			= 0;
		app.mes_fuki_bit	= 0;
		app.mes_fuki_cnt	= 0;
		app.mes_flg_bit 	= app.mes_hen_bit 	= app.mes_befe_cnt 	= app.item_set_cnt 	= app.item_clr_cnt 	= app.top_msg_set_cnt 	= app.tefe_set_cnt 	= 0;
		app.mes_flg_cnt 	= app.mes_hen_cnt 	= app.mes_befe_bit 	= app.item_set_flg 	= app.item_clr_flg 	= app.top_msg_set_flg 	= app.tefe_set_flg 	= 0;
		app.mes_vib_flg		= app.mes_gold_flg	= app.mes_medal_flg	= 0;
		app.scr_snd_req_flg = app.scr_bgm_req_flg= app.scr_voice_req_flg = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		for( i = 0; i < 100; i++ ) {
			app.tefe_lock_tbl[i] = -1;
		}
		app.tefe_lock_cnt = 0;
		for( i = 0; i < 30; i++ ) {
			app.top_msg_tbl[i][0] = 9999;
			app.top_msg[i] = string.Empty;
		}
		app.top_msg_tbl_cnt	= 0;
		app.top_msg_flg = 0; app.top_msg_id = 0;
		app.mes_worp_flg = 0;
		app.msg_null_flg	= 1;
		app.mini_map_wait = 0;

		txt_spd_chg( app );
		size = scr_size;
		for( i = 0; i < 200; i++ ) {
			app.scr_label[i] = 0;
		}
		// A label is the bytes 255, 252 and then its number, and scr_label stores the offset just
		// past those three bytes. Example: 255,252,5 at offset 10 gives scr_label[5] = 13. The
		// first label found becomes the start of scr_idx and scr_idxw.
		for( i = j = 0; i < size-3; i++ ) {
			if( ((app.scr_data[i] & 0xff) == 255) && (app.scr_data[i+1] & 0xff) == 252 ) {		//　ラベル
				f = (app.scr_data[i+1] & 0x03) * 256 + (app.scr_data[i+2] & 0xff);
				app.scr_label[f] = i+3;
				if( app.scr_idx == -1 ) {
					app.scr_idxw = app.scr_idx = i+3;
				}
				// i skips the two marker bytes it has already read; stopping at size-3 keeps i+2
				// inside the data.
				i += 2;
			}
		}
		app.chrMakChk = false;
		app.mov_next_chk = false;
		app.mov_next_flg = false;
		app.ret_cnt = 0;
		app.scr_flg[KEY_DIR_24] = app.scr_flg[0] = app.scr_flg[KEY_DIR_1] = app.scr_flg[KEY_DIR_4] = app.scr_flg[KEY_DIR_5] = 0;
		for( i = 6; i <= 9; i++ ) {
			app.scr_flg[i] = 0;
		}
		app.scr_hensu[0] = 0;
		app.scr_hensu[6] = 0;
		app.scr_hensu[7] = 0;
		app.scr_hensu[278] = 9999;		// ゲーム内の現在時間

		app.makParCnt = 0;
		app.set_par_flg = 0;
		app.name_win_cod = 99;
		app.yad_plate_flg = 0;
		app.scr_msg_disp_up_flg = 0;
		app.scr_msg_win_put_flg = 0;
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
		app.ply_atr_now_eve_set_flg = true;
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;

		app.scr_hensu[250]  = 0;			// 画面ズレ防止
		app.scr_unprotect_flg = 0;
		app.scr_work32 = 0;
		app.scr_hensu[318]  = 0;			// カウントダウン
	}

	// 2カラムのスクリプトを設定する
	void set_scr_work( GameLib app, int idx, int num )
	{
		// Stores the value as 16 bits, low byte first: 0x1234 becomes 0x34 and then 0x12.
		app.scr_data[idx] = (sbyte)(num & 0xFF);
		app.scr_data[idx+1] = (sbyte)((num>>8) & 0xFF);
	}

	int get_scr_code( GameLib app, int idx, int mode ) 
	{
		// Mode 0 returns 255 at the 255,252 pair, and otherwise a single byte. Mode 1 returns a
		// 16-bit value, low byte first. Mode 2 returns a label's target offset, or -1 if the bytes
		// are not a label reference. The results are also left in get_w, get_w2 and get_lidx.
		app.get_w = app.scr_data[idx] & 0xFF;
		app.get_w2 = app.scr_data[idx+1] & 0xFF;
		if( mode == 0 ) {
			if( app.get_w == 255 && app.get_w2 == 252 ) {		// last label == WW_EVE_END
				return 255;
			}
			// A first byte of 252 to 254 is a label reference: its low 2 bits are shifted up 8 and
			// the next byte is added, e.g. 252,7 is label 7. The code is then read at that label's
			// target.
			if( app.get_w != 255 && app.get_w >= 252 ) {		// label
				app.get_lidx = ((app.get_w & 0x03)<<8) + (app.get_w2);
				app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 0xFF;
			}
		}else{
			if( app.get_w != 255 && app.get_w >= 252 ) {		// label
				app.get_lidx = ((app.get_w & 0x03)<<8) + (app.get_w2);
				if( mode == 2 ) {
					return app.scr_label[app.get_lidx];
				}
				app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 0xFF;
				app.get_w += (app.scr_data[app.scr_label[app.get_lidx]+1] & 0xFF)<<8;
				app.get_w &= 0xFFFF;
			}else{
				if( mode == 2 ) {
					return -1;
				}
				app.get_w += app.get_w2<<8;
				app.get_w &= 0xFFFF;
			}
		}
		return app.get_w;
	}


	int get_byte_code( GameLib app, int idx )
	{
		int code = -1;
		// The & 0xFF turns the signed byte into 0 to 255.
		code = app.scr_data[idx] & 0xFF;
		return ( code );
	}

	/* Closes the page shown and lets the script go on (mode 1: after a key on a full page). */
	void next_msg_set( GameLib app, int mode ){
		// The old msgFlg bits are cleared before scr_msg_clr replaces msgFlg.
		app.cptDrw &= ~app.msgFlg;
		scr_msg_clr( app );
		app.scr_msg_wait = 0;
		app.old_scr_msg_wait = 0;
		msg_jmp_chk( app );		// a %j/%J/%R jump set on the closed page goes on at its target
		mes_worp_chk( app );	// a %t warp set on the closed page moves the party
	}

	void scr_msg_clr( GameLib app ){
		int i;

		// The layout tables are indexed by scr_hensu[7], which must be 0 or 1.
		int[] msgx = new int[]{64,76};
		int[] msgy = new int[]{186,191};
		short[] msgf = new short[]{1544, 1072};

		for( i = 0; i < 3; i++ ) {
			app.scr_msg[i] = string.Empty;
			app.scr_msg_cnt[i] = 0;
		}
		fukidasi_ctrl( app, 254 );
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		app.rnd_line_sta    = 10;
		app.rnd_line_end    = 0;
		app.rnd_idx = -1;
		app.can_idx = -1;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.uin_cnt = app.uin_cnt_max = app.sel_idx = 0;	// uin_sindo もはや不要
		app.scr_msg_wait_cnt = 0;		/*!<文字送りのWC*/
		app.scr_msg_wait = 0;
		app.scr_msg_line = 0;
		app.scr_msg_x = msgx[app.scr_hensu[7]];
		app.scr_msg_y = msgy[app.scr_hensu[7]];
		app.uin_posi[0][2] = 0;
		app.msgFlg = msgf[app.scr_hensu[7]];
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		app.scr_msg_up_flg = 0;
		app.a_msg[0].Length = 0; app.a_msg[1].Length = 0; app.a_msg[2].Length = 0;
		app.sync_time = 90;
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;
		app.scr_work32 = 0;
	}

	// hensu_chk_data_get == 判定対象の値を取得する
	int hensu_chk_data_get( GameLib app, int hensu_no, int num )
	{
		int i;
		int num2;

		// Most variables are returned as stored; variable 91 is a party check.
		num2 = app.scr_hensu[hensu_no];
		switch( hensu_no ) {
		case 91:		// パーティーに指定キャラがいるか
			// Variable 91 returns num when any of the six slots scr_hensu[269..274] holds num, and
			// -1 otherwise. A compare with mode 247 therefore tests whether that character is in
			// the party.
			num2 = -1;
			for( i = 0; i < 6; i++ ){
				if( app.scr_hensu[269+i] == num ) {
					num2 = num;
				}
			}
			break;
		}
		return ( num2 );
	}

	int chk_hensu( GameLib app, int hensu_no, int num, int mode )
	{
		int hensu_data = hensu_chk_data_get( app, hensu_no, num );
		// Modes 251 to 246 stand for >=, <=, >, <, == and !=, and a true compare returns 1. Any
		// other mode returns 0. Example: variable 91, num 3, mode 247, with character 3 in the
		// party gives 1.
		switch( mode ) {
		case 251:	// 以上
			if( hensu_data >= num ) return ( 1 );
			break;
		case 250:	// 以下
			if( hensu_data <= num ) return ( 1 );
			break;
		case 249:	// より大きい
			if( hensu_data >  num ) return ( 1 );
			break;
		case 248:	// より小さい
			if( hensu_data <  num ) return ( 1 );
			break;
		case 247:	// イコール
			if( hensu_data == num ) return ( 1 );
			break;
		case 246:	// ノットイコール
			if( hensu_data != num ) return ( 1 );
			break;
		}
		return ( 0 );
	}

	int chk_data( GameLib app, int chk_code, int param, int cnt )
	{
		int ret_val = 0;
		// item_chk_cnt is set before item_chk runs. The method returns 1 only when item_chk mode 2
		// returns exactly param.
		app.item_chk_cnt = cnt;
		if( item_chk( app, chk_code, 2 ) == param ) {
			ret_val = 1;
		}
		return ( ret_val );
	}
}
