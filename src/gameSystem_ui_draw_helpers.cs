public partial class gameSystem
{
	/// <summary>
	/// Horizontal shift for HUD parts: added to x for right-side items (776, 890 and 893 plus it)
	/// and subtracted for left-side ones (14 minus it), so raising it moves both groups outward.
	/// </summary>
	int disp_size_ofs;
	int[] image_file_size = {	// width, height of the system images sys_tex_font[0..6]: their files are not shipped, so the blank placeholder's 64 x 64
		64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64,
	};
	/// <summary>
	/// Holds a width and a height per monster index, in the paired layout that get_mon_image_size
	/// reads. Nothing here assigns it, so it has to be filled before that method runs.
	/// </summary>
	int[] monster_image_size;
	/// <summary>
	/// Each of the 32 entries is one bit, with entry i being 1L &lt;&lt; (i + 12). The long literal
	/// stops shifts of 32 and above from wrapping as they would on an int. get_sc_key_idx and
	/// tap_key_get convert between these bits and 0-based region offsets.
	/// </summary>
	long[] sc_key_tbl = {	// the key bits of the list entries: regions KEY_DIR_0.. in order
		1L << 12, 1L << 13, 1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19,
		1L << 20, 1L << 21, 1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27,
		1L << 28, 1L << 29, 1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35,
		1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41, 1L << 42, 1L << 43,
	};
	/// <summary>
	/// All seven st_bup tables hold the same values. menu_bup_img_set and menu_bup_img_reset pass
	/// them to image_ptn_set_name_png, one table per image id.
	/// </summary>
	short[] st_bup00_ptn = {	// 3 patterns of u, v, w, h (the blank placeholder art)
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup01_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup02_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup03_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup04_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup05_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	short[] st_bup06_ptn = {
		0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
	};
	/// <summary>
	/// Draws the on-screen control overlay and steps the shared fade value app.cock_draw_alpha.
	/// menu_ckpt_item_draw reads that same value, so its alpha follows whatever this method last
	/// stored. mode 1 selects the alternate layout for the menu-return items in the second half.
	/// </summary>
	void cock_waku_draw( GameLib app, int mode ) {
		int i, r;
		int a, b, wh, ht, ii, u;
		int tmp;
		int[] key_ptn_base = {
			118, 119,
		};

		i = 100;
		r = 0;
		a = b = 0;
		// && binds tighter than ||, so this passes in three cases: the phase is not KEY_DIR_1; the
		// script is unlocked with no message wait; or scr_hensu[3] is 14 or KEY_DIR_3, or an
		// effect wait is running.
		if( shared_data.gamPha != KEY_DIR_1 || ( !Scr_lock_chk( app ) && app.scr_msg_wait == 0 ||
			( app.scr_hensu[3] == 14 || app.scr_hensu[3] == KEY_DIR_3 || app.efe_wait_pha != 0 ) ) ) {
			if( shared_data.key_spr_not_draw == 0 ) {
				// Passes while syswindow_key_on_wait is positive. It also passes when
				// sys_window_flg has neither SYS_KEY_BUTTON_ON nor bit 1 set, and either
				// KEY_DIR_ASTER is clear or KEY_DIR_4 is set with KEY_DIR_20 clear.
				if( shared_data.syswindow_key_on_wait > 0 ||
					( shared_data.sys_window_flg & ( SYS_KEY_BUTTON_ON | 1 ) ) == 0 &&
					( ( shared_data.sys_window_flg & KEY_DIR_20 ) == 0 && ( shared_data.sys_window_flg & KEY_DIR_4 ) != 0 || ( shared_data.sys_window_flg & KEY_DIR_ASTER ) == 0 ) ) {
					// While cock_half_wait is below KEY_DIR_28, the alpha drops by 10 per call
					// down to a floor of KEY_DIR_28. Otherwise it climbs by 10 per call back to
					// 100, and i stays 100 once it gets there.
					if( app.cock_half_wait < KEY_DIR_28 ) {
						if( app.cock_draw_alpha > KEY_DIR_28 ) {
							app.cock_draw_alpha -= 10;
						} else {
							app.cock_draw_alpha = KEY_DIR_28;
						}
						i = app.cock_draw_alpha;
					} else {
						if( app.cock_draw_alpha != 100 ) {
							if( app.cock_draw_alpha < 100 ) {
								app.cock_draw_alpha += 10;
							} else {
								app.cock_draw_alpha = 100;
							}
							i = app.cock_draw_alpha;
						}
					}

					// A type of zero means no select button; any other type is drawn at 776 +
					// disp_size_ofs, 468.
					tmp = select_btn_typ_get( app );
					if( tmp != 0 ) {
						a = 776 + disp_size_ofs;
						b = 468;
						select_btn_draw( app, tmp, a, b, i );
					}

					float w;
					// The analog pad is shown when sys_save[KEY_DIR_16] is set and
					// sys_save[KEY_DIR_19] is clear. Its position comes from key_disp_ofs[0],
					// which key_pos_chg writes, and setting 2 swaps the size value 100 for
					// KEY_ALL_WORK_IDX.
					if( shared_data.sys_save[(int)KEY_DIR_16] != 0 && shared_data.sys_save[KEY_DIR_19] == 0 ) {
						a = 14 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
						b = 370 + shared_data.key_disp_ofs[0].ofsY;
						wh = 60;
						ht = 100;
						if( shared_data.sys_save[(int)KEY_DIR_16] == 2 ) {
							ht = KEY_ALL_WORK_IDX;
						}
						SprReqSub( shared_data.sys_tex_font[2], a, b, -1, -1, -1, -1, 0, 0, ht, ht, 0, -1, 0, i, 100 );
						if( shared_data.key_deg != -1 ) {
							ii = (int)KEY_DIR_28;
							// An overlay is drawn only when analog_key_dir_flg exactly matches one
							// of these eight values. Any other value, 0 included, draws no
							// overlay.
							long[] analog_key_dir_flg = {
								64L, 65L, 1L,
								129L, 128L,
								136L, 8L, 72L
							};
							for( ii = 0; ii < 8; ii++ ) {
								if( shared_data.analog_key_dir_flg == analog_key_dir_flg[ii] ) {
									// Bit 64 is tested before bit 1, and bit 1 before bit 128. So
									// 65 and 72 pick texture 3, 129 picks 4 and 136 picks 5, while
									// 8 has none of the three bits and falls through to 6.
									u = 6;
									if( ( analog_key_dir_flg[ii] & 64L ) != 0 ) {
										u = 3;
									} else if( ( analog_key_dir_flg[ii] & 1L ) != 0 ) {
										u = 4;
									} else if( ( analog_key_dir_flg[ii] & 128L ) != 0 ) {
										u = 5;
									}
									SprReqSub( shared_data.sys_tex_font[u], a, b, -1, -1, -1, -1,
											0, 0, ht, ht, 0, -1, 0, i, 100 );
									break;
								}
							}
						}
					}

					// Draws two zoom buttons at 80 percent, at y 250 and 350. Their hit regions
					// KEY_DIR_0 and KEY_DIR_1 use the same 80 percent of the pattern size, so each
					// touch area matches its drawing.
					if( shared_data.sys_save[KEY_DIR_18] != 0 ) {
						draw_ptn_sub2( app, key_ptn_base[(int)( 0 )] , 890 + disp_size_ofs , 250 , 80 , 80 , 0 , i , 100 , 0 , 0 , 0 , 0 , 0 , 0 );
						draw_ptn_sub2( app, key_ptn_base[(int)( 1 )] , 890 + disp_size_ofs , 350 , 80 , 80 , 0 , i , 100 , 0 , 0 , 0 , 0 , 0 , 0 );

						// Pattern 66 marks the upper button when layer_zoom[1] is exactly 2.0.
						// Otherwise it marks the lower button when the zoom equals the limit from
						// map_zoom_limit_chk: a limit of 10 gives 0.5, and any other n gives 1 - n
						// * 0.05, so 4 gives 0.8.
						if( layer_zoom[(int)( 1 )] == 2.0f ) {
							draw_ptn_sub2( app, 66 , 893 + disp_size_ofs , 254 , 60 , 60 , 0 , i , 100 , 0 , 0 , 0 , 0 , 0 , 0 );
						} else {
							tmp = map_zoom_limit_chk( app );
							if( tmp == 10 ) {
								w = 0.5f;
							} else {
								w = 1.0f - tmp * 0.05f;
							}
							if( layer_zoom[(int)( 1 )] == w ) {
								draw_ptn_sub2( app, 66 , 893 + disp_size_ofs , 354 , 60 , 60 , 0 , i , 100 , 0 , 0 , 0 , 0 , 0 , 0 );
							}
						}
						sys_key_req( KEY_DIR_0, 	890 + disp_size_ofs , 250 ,
							get_ptn_width( app, key_ptn_base[(int)( 0 )] ) * 80 / 100 ,
							get_ptn_height( app, key_ptn_base[(int)( 0 )] ) * 80 / 100 , 1 , 2 );
						sys_key_req( KEY_DIR_1, 	890 + disp_size_ofs , 350 ,
							get_ptn_width( app, key_ptn_base[(int)( 1 )] ) * 80 / 100 ,
							get_ptn_height( app, key_ptn_base[(int)( 1 )] ) * 80 / 100 , 1 , 2 );

						icase_joy_act_req( 107 , (int)( 0 ) );
						icase_joy_act_req( 108 , (int)( 0 ) );
					}
					// menu_ckpt_item_draw adds disp_size_ofs to this x of 900 itself, so it is not
					// added here.
					if( app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0 ) {
						menu_ckpt_item_draw( app, 2, 900, KEY_DIR_6, 3, 0, 14 );
						icase_joy_act_req( 106 , (int)( 0 ) );
					}
				}
			}
		}

		// c_menu_return[0] chooses the left item and c_menu_return[1] the right one; a 0 in either
		// slot draws nothing on that side.
		if( mode != (int)1 ) {
			if( app.c_menu_return[(int)( 0 )] != 0 ) {
				if( shared_data.gamPha != KEY_DIR_22 || shared_data.mnuFlg != (int)0 ) {
					if( app.c_menu_return[(int)( 0 )] == 3 ) {
						menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6, 2, 0, 8 );
					} else if( app.c_menu_return[(int)( 0 )] == 2 ) {
						menu_ckpt_item_draw( app, 1, 382, 612, 2, 0, 8 );
					} else if( app.c_menu_return[(int)( 0 )] == 4 ) {
						menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6, 0, 0, 8 );
					} else if( app.c_menu_return[(int)( 0 )] == 9 ) {
						menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6, 2, 0, 8 );
					}
				} else {
					// In phase KEY_DIR_22 with mnuFlg 0, the same items use type 0 in place of 2,
					// and the value 9 draws nothing.
					if( app.c_menu_return[(int)( 0 )] == 3 ) {
						menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6, 0, 0, 8 );
					} else if( app.c_menu_return[(int)( 0 )] == 2 ) {
						menu_ckpt_item_draw( app, 1, 382, 612, 0, 0, 8 );
					} else if( app.c_menu_return[(int)( 0 )] == 4 ) {
						menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6, 0, 0, 8 );
					}
				}
			}
			if( app.c_menu_return[(int)( 1 )] != 0 ) {
				if( app.c_menu_return[(int)( 1 )] == 5 ) {
					menu_ckpt_item_draw( app, KEY_DIR_23, 900, 118, 3, 0, 9 );
					icase_joy_act_req( 105 , (int)( 0 ) );
				} else if( app.c_menu_return[(int)( 1 )] == 6 ) {
					// menu_item 7 reaches the generic branch, where type 3 maps to -1 in
					// key_typ_base. So only a zero-size hit region is registered.
					menu_ckpt_item_draw( app, 7, 685, KEY_DIR_6, 3, 0, 9 );
				} else if( app.c_menu_return[(int)( 1 )] == KEY_DIR_4 ) {
					menu_ckpt_item_draw( app, 0, 685, KEY_DIR_6, 3, 0, 9 );
				}
			}
		} else {
			if( app.c_menu_return[(int)( 0 )] != 0 ) {
				if( app.c_menu_return[(int)( 0 )] == 3 ) {
					menu_ckpt_item_draw( app, 0, - disp_size_ofs , KEY_DIR_ANA_ALL , 2 , 0 , 8 );
				}
			}
			if( app.c_menu_return[(int)( 1 )] != 0 ) {
				if( app.c_menu_return[(int)( 1 )] == 6 ) {
					// Type 4 maps to glyph 0x101, so this call does draw a key glyph. The type 5
					// on the next branch is ignored, because menu_item 0 has a branch of its own.
					menu_ckpt_item_draw( app, 7, - screen_ofx + 9, 349, 4, 0, 9 );
				} else if( app.c_menu_return[(int)( 1 )] == KEY_DIR_4 ) {
					menu_ckpt_item_draw( app, 0, - screen_ofx + 9, 349, 5, 0, 9 );
				}
				// This is issued for every nonzero c_menu_return[1], including values that draw no
				// item in this layout.
				xplay_btn_act_req( KEY_DIR_18 , (int)( 1 ) );
			}
		}
    }
    /// <summary>
    /// Draws data as digits from right to left, starting at psX and moving 14 px left per digit,
    /// with pattern numbers 0 to 9 for the digits. zketa is a minimum digit count filled with
    /// zeros: data 7 with zketa 3 gives 007. With zketa 0, data 0 still draws one 0.
    /// </summary>
    void draw_kazu_big( GameLib app, int data, int zketa, int psX, int psY) {
		int a;

		do {
			a = data % 10;
			data /= 10;
			draw_ptn( app, (int)( 0 ) + (int)( a ), psX, psY );
			psX -= 14;
			if( zketa != 0 ) {
				zketa--;
			}
		} while( data != 0 || zketa != 0 );
    }

	/// <summary>
	/// Draws one menu-corner button and, for most items, registers a touch region key_req matching
	/// the drawn size. Its alpha a copies cock_draw_alpha the way cock_waku_draw chooses i, but
	/// this method never changes that value.
	/// </summary>
	void menu_ckpt_item_draw( GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req ) {
		int[] key_typ_base = { -1, -1, -1, -1, 0x101, 0x102, };
		// Rows are indexed by menu_item. Only rows 0 to 2 name real patterns, and row 1 is used
		// only while sys_save[KEY_DIR_17] is clear.
		int[,] menu_item_base = {
			{ 199, 199 },	// MENU_ITEM_CANCEL
			{ 146, 146 },	// MENU_ITEM_KEYLOCK
			{ 277, 277 },	// MENU_ITEM_MENU
			{ -1, -1 },		// MENU_ITEM_STEST
			{ -1, -1 },		// STR, HADOU, SPEED, PAU, XPLAY, AT_ACCEL
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
			{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
		};
		int wb, hb;
		int a;

		a = 100;
		if( app.cock_half_wait < KEY_DIR_28 ) {
			a = app.cock_draw_alpha;
		} else {
			if( app.cock_draw_alpha != 100 ) {
				a = app.cock_draw_alpha;
			}
		}
		if( menu_item == 0 ) {
			// This branch passes 100 where the others pass the faded a, so this button stays at
			// full alpha. Its white label is offset by KEY_DIR_28 and KEY_SENSOR_INIT, and the
			// text is chosen by japan.
			draw_ptn_sub2( app, menu_item_base[menu_item,0], x, y, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

			__setColor( app, 0xffffff );
			setHutiColor( app, (int)0 );
			if( japan ) {
				drawString_sub( app, "戻る", x + KEY_DIR_28, y + KEY_SENSOR_INIT, 5 );
			} else {
				drawString_sub( app, "  返回  ", x + KEY_DIR_28, y + KEY_SENSOR_INIT, 5 );
			}
			wb = get_ptn_width( app, menu_item_base[menu_item,0] ) * 80 / 100;
			hb = get_ptn_height( app, menu_item_base[menu_item,0] ) * 80 / 100;
			if( key_req != 0 ) {
				sys_key_req( key_req, x, y, wb, hb, 1, 2 );
			}
		} else if( menu_item == KEY_DIR_23 ) {
			draw_ptn_sub2( app, 125, x - KEY_DIR_8 + disp_size_ofs, y, 70, 70, 0, a, 100, 0, 0, 0, 0, 0, 0 );
			if( key_req != 0 ) {
				sys_key_req( key_req, x - KEY_DIR_8 + disp_size_ofs, y, get_ptn_width( app, 125 ) * 70 / 100, get_ptn_height( app, 125 ) * 70 / 100, 1, 2 );
			}
		} else if( menu_item == 2 ) {
			draw_ptn_sub2( app, menu_item_base[menu_item,0], x - KEY_DIR_8 + disp_size_ofs, y - KEY_DIR_8, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, a, 100, 0, 0, 0, 0, 0, 0 );
			if( key_req != 0 ) {
				sys_key_req( key_req, x - KEY_DIR_8 + disp_size_ofs, y - KEY_DIR_8, get_ptn_width( app, menu_item_base[menu_item,0] ) * KEY_DIR_ANA_ALL / 100, get_ptn_height( app, menu_item_base[menu_item,0] ) * KEY_DIR_ANA_ALL / 100, 1, 2 );
			}
		} else if( menu_item == 1 ) {
			if( shared_data.sys_save[KEY_DIR_17] != 0 ) {
				// With sys_save[KEY_DIR_17] set, pattern 124 goes to a fixed upper-left spot with
				// fixed key 8, ignoring x, y and key_req. Otherwise pattern 146 is drawn at x, y
				// with no touch region.
				draw_ptn_sub2( app, 124, 14 - disp_size_ofs, 4, 70, 70, 0, a, 100, 0, 0, 0, 0, 0, 0 );
				sys_key_req( 8, 14 - disp_size_ofs, 4, get_ptn_width( app, 124 ) * 70 / 100, get_ptn_height( app, 124 ) * 70 / 100, 1, 2 );
			} else {
				draw_ptn( app, menu_item_base[menu_item,0], x, y );
			}
		} else {
			wb = hb = 0;
			// menu_item_type indexes key_typ_base, so it must be 0 to 5. Types 0 to 3 draw nothing
			// and leave wb and hb at 0.
			if( key_typ_base[menu_item_type] >= 0 ) {
				draw_ptn( app, key_typ_base[menu_item_type], x, y );
				wb = get_ptn_width( app, key_typ_base[menu_item_type] );
				hb = get_ptn_height( app, key_typ_base[menu_item_type] );
			}
			if( key_req != 0 ) {
				sys_key_req( key_req, x, y, wb, hb, 1, 2 );
			}
		}
	}

    /// <summary>
    /// all_ptn stores four values per pattern (u, v, w, h), so the width sits at ptn * 4 + 2. The
    /// result is 0 when all_img holds -1 for the pattern's image index taken from all_idx.
    /// </summary>
    int get_ptn_width( GameLib app, int ptn ) {
		int s, img_idx;

		s = ptn * 4;
		img_idx = app.all_idx[ptn];
		if( shared_data.all_img[img_idx] == -1 ) {
			return 0;
		}
		return (int)( app.all_ptn[s + 2] * 1 );
    }
    /// <summary>
    /// Uses the same layout and the same -1 rule as get_ptn_width, reading the height at ptn * 4 +
    /// 3.
    /// </summary>
    int get_ptn_height( GameLib app, int ptn ) {
		int s, img_idx;

		s = ptn * 4;
		img_idx = app.all_idx[ptn];
		if( shared_data.all_img[img_idx] == -1 ) {
			return 0;
		}
		return (int)( app.all_ptn[s + 3] * 1 );
    }

	/// <summary>
	/// Draws a window frame and registers its area as a touch region. sys_key_req_hosei_flg is 0
	/// during the registration and is left at 1 afterwards, whatever it held before.
	/// </summary>
	void draw_win_cur_area( GameLib app, int x, int y, int wh, int ht, int mode, long key_req ) {
		window_draw3( app, x, y, wh, ht, mode );
		if( key_req != 0 ) {
			shared_data.sys_key_req_hosei_flg = (int)0;
			sys_key_req( (int)key_req, x, y, wh, ht, 1, 2 );
			shared_data.sys_key_req_hosei_flg = (int)1;
		}
	}

	/// <summary>
	/// Returns the number of status icons drawn. Only the SYS_KEY_BUTTON_OFF bit is checked, so the
	/// result is 0 or 1, and the x or y step after the icon changes only the local copy.
	/// </summary>
	int sys_stat_ico_draw_sub( GameLib app, int x, int y, int stat, int mode, int scale ) {
		int a;

		a = 0;
		if( ( stat & SYS_KEY_BUTTON_OFF ) != 0 ) {
			a++;
		}
		if( ( stat & SYS_KEY_BUTTON_OFF ) != 0 ) {
			draw_ptn_sub( app, 158, x, y, scale, scale, 0 );//疲労
			if( mode == 0 ) {
				x += KEY_DIR_22;
			} else {
				y += KEY_DIR_10;
			}
		}

		return a;
	}

	/// <summary>
	/// Returns the index of the lowest table bit set in key, or -1 when none is set; for example,
	/// key 1L &lt;&lt; 14 gives 2.
	/// </summary>
	int get_sc_key_idx( long key ) {
		int i;
		int a;

		a = -1;
		for( i = 0; i < sc_key_tbl.Length; i++ ) {
			if( ( key & sc_key_tbl[i] ) != 0 ) {
				a = i;
				break;
			}
		}
		return a;
	}

	/// <summary>
	/// keySta is a region constant counted from KEY_DIR_0. The mask ORs together keyCnt consecutive
	/// table bits, so keySta KEY_DIR_0 + 2 with keyCnt 3 gives bits 14, 15 and 16. keySta -
	/// KEY_DIR_0 + keyCnt must stay within the 32 entries.
	/// </summary>
	long tap_key_get( int keySta, int keyCnt ) {
		int i;
		long key;

		keySta -= KEY_DIR_0;
		key = 0;
		for( i = keySta; i < keySta + keyCnt; i++ ) {
			key |= sc_key_tbl[i];
		}

		return key;
	}

	/// <summary>
	/// Gives the pressed key's position within the range: keySta KEY_DIR_0 + 2 with bit 15 set
	/// gives 3 - 2 = 1. With no key in the range the result is -1 - (keySta - KEY_DIR_0), here -3,
	/// so it equals -1 only when keySta is KEY_DIR_0.
	/// </summary>
	int get_tap_key_idx( long trg, int keySta, int keyCnt ) {
		int a;

		a = get_sc_key_idx( trg & tap_key_get( keySta, keyCnt ) ) - ( keySta - KEY_DIR_0 );

		return a;
	}

	/// <summary>
	/// size_flg 1 selects the second value of the pair, at idx * 2 + 1; any other value selects idx
	/// * 2.
	/// </summary>
	int get_mon_image_size( int idx, int size_flg ) {
		int a;

		a = 0;
		if( size_flg == 1 ) {
			a = 1;
		}
		return monster_image_size[idx * 2 + a];
	}

	/// <summary>
	/// Applies the same pairing to image_file_size, whose 14 entries cover idx 0 to 6.
	/// </summary>
	int get_sys_image_size( int idx, int size_flg ) {
		int a;

		a = 0;
		if( size_flg == 1 ) {
			a = 1;
		}
		return image_file_size[idx * 2 + a];
	}

	/// <summary>
	/// Registers all seven bust images. These ids line up by position with the id table in
	/// menu_bup_sub_img_del, and menu_bup_img_reset can reload any one of them.
	/// </summary>
	void menu_bup_img_set( GameLib app ) {
		image_ptn_set_name_png( app, "set1", KEY_DIR_23, st_bup00_ptn, 301, KEY_DIR_0, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", KEY_DIR_24, st_bup01_ptn, 304, KEY_DIR_1, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", KEY_DIR_MENU, st_bup02_ptn, 307, 14, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 310, KEY_DIR_3, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", KEY_DIR_MAX, st_bup04_ptn, 313, KEY_DIR_4, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", 57, st_bup05_ptn, 316, KEY_DIR_5, KEY_ALL_WORK_IDX );
		image_ptn_set_name_png( app, "set1", 58, st_bup06_ptn, 319, KEY_DIR_6, KEY_ALL_WORK_IDX );
    }
	/// <summary>
	/// Frees the images of the members in party slots 4 and 5 (scr_hensu[273] and [274]); a
	/// negative entry is skipped. Member 3 maps to image 6 when party_col_chg_chk is true, and
	/// members must be 0 to 6 to index id.
	/// </summary>
	void menu_bup_sub_img_del( GameLib app ) {
		int j;
		int a;
		int[] id = {
			KEY_DIR_23, KEY_DIR_24, KEY_DIR_MENU, KEY_DIR_ASTER, KEY_DIR_MAX, 57, 58
		};

		for( j = 4; j < 6; j++ ) {
			a = app.scr_hensu[269 + j];
			if( a >= 0 ) {
				if( a == 3 && party_col_chg_chk( app, 0 ) ) {	// 通常仲間キャラカラーチェンジ参照
					a = 6;
				}
				image_delete( app, id[a] );
			}
		}
		// Also frees id[3] when the check is true and id[6] otherwise, which is the same choice
		// menu_bup_img_reset makes when it reloads.
		if( party_col_chg_chk( app, 0 ) ) {  //ダンジョン参照
			image_delete( app, id[3] );
		} else {
			image_delete( app, id[6] );
		}
	}

	/// <summary>
	/// Reloads what menu_bup_sub_img_del freed, using the same slot scan and the same mapping of
	/// member 3 to 6. Negative or out-of-range entries match no case and load nothing.
	/// </summary>
	void menu_bup_img_reset( GameLib app ) {
		int j;
		int a;

		for( j = 4; j < 6; j++ ) {
			a = app.scr_hensu[269 + j];
			if( a == 3 && party_col_chg_chk( app, 0 ) ) {	// 通常仲間キャラカラーチェンジ参照
				a = 6;
			}
			switch( a ) {
			case 0:
				image_ptn_set_name_png( app, "set1", KEY_DIR_23, st_bup00_ptn, 301, KEY_DIR_0, KEY_ALL_WORK_IDX );
				break;
			case 1:
				image_ptn_set_name_png( app, "set1", KEY_DIR_24, st_bup01_ptn, 304, KEY_DIR_1, KEY_ALL_WORK_IDX );
				break;
			case 2:
				image_ptn_set_name_png( app, "set1", KEY_DIR_MENU, st_bup02_ptn, 307, 14, KEY_ALL_WORK_IDX );
				break;
			case 3:
				
				image_ptn_set_name_png( app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 310, KEY_DIR_3, KEY_ALL_WORK_IDX );
				break;
			case 4:
				image_ptn_set_name_png( app, "set1", KEY_DIR_MAX, st_bup04_ptn, 313, KEY_DIR_4, KEY_ALL_WORK_IDX );
				break;
			case 5:
				image_ptn_set_name_png( app, "set1", 57, st_bup05_ptn, 316, KEY_DIR_5, KEY_ALL_WORK_IDX );
				break;
			case 6:
				image_ptn_set_name_png( app, "set1", 58, st_bup06_ptn, 319, KEY_DIR_6, KEY_ALL_WORK_IDX );
				break;
			}
		}
		if( party_col_chg_chk( app, 0 ) ) {  //ダンジョン参照
			image_ptn_set_name_png( app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 310, KEY_DIR_3, KEY_ALL_WORK_IDX );
		} else {
			image_ptn_set_name_png( app, "set1", 58, st_bup06_ptn, 319, KEY_DIR_6, KEY_ALL_WORK_IDX );
		}
	}

	void menu_bup_img_delete( GameLib app ) {
	}

	/// <summary>
	/// The touch region is the scaled pattern size plus the adjustments. A 100 px wide pattern at
	/// scale 80 with ofw 10 gives 90 px, and ofx, ofy move the region's corner away from the drawn
	/// x, y.
	/// </summary>
	void draw_menu_icon_button( GameLib app, int ptn, int x, int y, int scale, int key_req, int rgb_alpha,
		int ofx, int ofy, int ofw, int ofh ) {
		int wb, hb;

		draw_ptn_sub2( app, ptn, x, y, scale, scale, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
		if( key_req != 0 ) {
			wb = get_ptn_width( app, ptn ) * scale / 100;
			hb = get_ptn_height( app, ptn ) * scale / 100;
			sys_key_req( key_req, x + ofx, y + ofy, wb + ofw, hb + ofh, 1, 2 );
		}
	}

	/// <summary>
	/// mode 0 reads the vertical gauge value; any other mode reads the horizontal one minus
	/// screen_ofx. The result is clamped to 0..dist, so start 100, dist 50 and a reading of 170
	/// give 50.
	/// </summary>
	int get_analog_item_bar_cur_pos( GameLib app, int start, int dist, int mode, int ana_key_idx ) {
		int xpos;

		if( mode == 0 ) {
			xpos = shared_data.analog_gage_y_w[ana_key_idx] - start;
		} else {
			xpos = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
		}
		if( xpos < 0 ) {
			xpos = 0;
		} else if( xpos > dist ) {
			xpos = dist;
		}
		return xpos;
	}

	/// <summary>
	/// Draws a 10 px wide yellow bar with a black inside set 2 px in from each edge. The knob and
	/// arrows appear only when base_ht is greater than disp_ht.
	/// </summary>
	void draw_item_bar_analog( GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos ) {
		int num;
		int ht;

		ht = all_ht - 65;
		__setColor( app, 0xffd200 );
		_fillRect( x, y, 10, all_ht );
		__setColor( app, 0x000000 );
		_fillRect( x + 2, y + 2, 6, all_ht - 4 );
		if( base_ht > disp_ht ) {
			// Scales now_pos into the track using 16-bit fixed point, where ht is all_ht minus 65.
			// For example, all_ht 265, base_ht 300, disp_ht 100 and now_pos 100 give num 32767,
			// and 32767 * 200 / 65535 = 99 px down.
			num = now_pos * 65535 / ( base_ht - disp_ht );
			num *= ht;
			draw_ptn( app, 191, x - KEY_DIR_16, y + num / 65535 );

			// The arrows above and below the bar shift outward by app.curTim.
			draw_ptn( app, 192, x - 11, y - KEY_DIR_30 - app.curTim );
			draw_ptn( app, 193, x - 11, y + all_ht + 10 + app.curTim );

			// The touch region KEY_DIR_ANA_ALL3 is 65 px wide and the bar height plus 100 tall,
			// starting above and to the left of the bar.
			sys_key_req( KEY_DIR_ANA_ALL3, x - KEY_DIR_10, y - KEY_DIR_ANA_ALL , 65 , all_ht + 100, 1, 2 );
		}
	}
	/// <summary>
	/// Returns which of the first three ranges holds skill_no: [0, KEY_DIR_10), [KEY_DIR_10, 2 *
	/// KEY_DIR_10) or [KEY_DIR_SC_UP, KEY_DIR_SC_UP + KEY_DIR_10). Any other number gives 3, and a
	/// later range wins where two overlap.
	/// </summary>
	int skill_zoku_get( int skill_no ) {
		int i, zoku;
		int[] sta = { 0, KEY_DIR_10, KEY_DIR_SC_UP, 66 };
		int[] ofs = { KEY_DIR_10, KEY_DIR_10, KEY_DIR_10, KEY_DIR_16 };

		zoku = 3;
		for( i = 0; i < 3; i++ ) {
			if( sta[i] <= skill_no && sta[i] + ofs[i] > skill_no ) {
				zoku = i;
			}
		}
		return zoku;
	}

	/// <summary>
	/// A value of 9999 on either axis leaves that offset unchanged; other values are cast to short.
	/// </summary>
	void key_pos_chg( int ofx, int ofy ) {	//テーブルの方を書き換え、save dataへの保存はしない
		if( ofx != 9999 ) {
			shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if( ofy != 9999 ) {
			shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}
	/// <summary>
	/// Stores x and y low byte first in sys_save[200..203], so x 300 gives bytes 44 and 1, then
	/// writes the first 256 save bytes through data_idx_save. Bytes above 127 become negative
	/// sbytes, so a reader must mask with 0xff. key_disp_ofs is not changed.
	/// </summary>
	void key_pos_save( GameLib app, int x, int y ) {	//テーブルの方を書き換え、save dataへの保存をする
		shared_data.sys_save[200] = (sbyte)(x & 0xff);
		shared_data.sys_save[201] = (sbyte)(( x >> 8 ) & 0xff);
		shared_data.sys_save[202] = (sbyte)(y & 0xff);
		shared_data.sys_save[203] = (sbyte)(( y >> 8 ) & 0xff);
		data_idx_save( app, shared_data.sys_save, 0, 0, 256 );
	}

	/// <summary>
	/// For muki 0 and 3, the limit is 60 px before the view's left or top edge. For muki 2 and 1,
	/// it is the right or bottom edge itself. Past the limit the result is half of the view size
	/// minus 240, so 120 for a 480 px view; otherwise, and for any other muki, it is 0.
	/// </summary>
	short view_in_hosei_get( GameLib app, short pos, sbyte muki ) {
		short left;
		short ret;

		ret = 0;
		switch( muki ) {
		case 0:
			left = (short)( app.scr_x - 60 );
			if( pos <= left ) {
				ret = (short)( ( app.scr_put_dot_size_x - 240 ) / 2 );
			}
			break;
		case 2:
			left = (short)( app.scr_x + app.scr_put_dot_size_x );
			if( pos >= left ) {
				ret = (short)( ( app.scr_put_dot_size_x - 240 ) / 2 );
			}
			break;
		case 3:
			left = (short)( app.scr_y - 60 );
			if( pos <= left ) {
				ret = (short)( ( app.scr_put_dot_size_y - 240 ) / 2 );
			}
			break;
		case 1:
			left = (short)( app.scr_y + app.scr_put_dot_size_y );
			if( pos >= left ) {
				ret = (short)( ( app.scr_put_dot_size_y - 240 ) / 2 );
			}
			break;
		}
		return ret;
	}

	/// <summary>
	/// Frees image 4 and stores chr + 1, so chr 0 sets the flag to 1 and 0 stays distinct from
	/// every chr of 0 or more.
	/// </summary>
	void menu_stat_img_set( GameLib app, int chr ) {
		image_delete( app, 4 );
		menu_stat_img_set_flg = (sbyte)( chr + 1 );
	}

	/// <summary>
	/// With five players, the result depends only on the slot-4 member: 0 for members 0, 4 or 5,
	/// and 1 otherwise. With six players, it reads the symmetric table by the slot-4 and slot-5
	/// members, so members 1 and 3 give 8 and the same member twice gives -1. Any other player_max
	/// gives 0.
	/// </summary>
	int get_now_yell( GameLib app ) {
		int ret;
		int[,] tbl = {
			{- 1,2,3,4,5,6 },
			{2,- 1,7,8,9,10 },
			{3,7,- 1,11,KEY_DIR_0,KEY_DIR_1 },
			{4,8,11,- 1,14,KEY_DIR_3 },
			{5,9,KEY_DIR_0,14,- 1,KEY_DIR_4 },
			{6,10,KEY_DIR_1,KEY_DIR_3,KEY_DIR_4,- 1 },
		};

		ret = 0;
		if( app.player_max == 5 ) {
			if( app.scr_hensu[273] == 0 || app.scr_hensu[273] == 4 || app.scr_hensu[273] == 5 ) {
				ret = 0;
			} else {
				ret = 1;
			}
		} else if( app.player_max == 6 ) {
			ret = tbl[(int)( app.scr_hensu[273] ),(int)( app.scr_hensu[274] )];
		}
		return ret;
	}


	/// <summary>
	/// Adds chr's skill bonuses into base_per, which needs at least 8 entries. The element slots
	/// are scr_hensu[872 + chr * 3] to [874 + chr * 3]: the first is always read, and the other two
	/// are skipped when -1. Each element must be 0 to 2 to index lv and _ofs.
	/// </summary>
	void get_skill_per_up( GameLib app, int chr, int[] base_per ) {
		int skill_no, i, u;
		int[] key_ofs = { 0, KEY_DIR_10, KEY_DIR_SC_UP, 66 };
		int[] key_no = { KEY_DIR_0, KEY_DIR_1, 14, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5 };
		int[] _ofs = { 896, 904, 912 };	// [火][水][風]
		int[] lv = new int[3];	// 0:火 1:水 2:風
		int[] per = new int[8];
		int scores = 0;

		for( i = 0; i < 8; i++ ) {
			per[i] = 0;
		}

		// The element's level comes from _ofs[element] + chr and is capped at scr_hensu[450 +
		// chr]. The first slot, handled below, is not capped.
		if( app.scr_hensu[873 + chr * 3] != -1 ) {
			lv[(int)( app.scr_hensu[873 + chr * 3] )] = app.scr_hensu[_ofs[(int)( app.scr_hensu[873 + chr * 3] )] + chr];
			if( lv[app.scr_hensu[873 + chr * 3]] > app.scr_hensu[450 + chr] ) {
				lv[app.scr_hensu[873 + chr * 3]] = app.scr_hensu[450 + chr];	// 属性レベルがレベルを超えないように修正
			}
			// scores gets one bit per element present, so elements 0 and 2 give 0b101; the & 31
			// keeps the shift count in range.
			scores |= (1 << (app.scr_hensu[873 + chr * 3] & 31));
		}
		if( app.scr_hensu[874 + chr * 3] != -1 ) {
			lv[(int)( app.scr_hensu[874 + chr * 3] )] = app.scr_hensu[_ofs[(int)( app.scr_hensu[874 + chr * 3] )] + chr];
			if( lv[app.scr_hensu[874 + chr * 3]] > app.scr_hensu[450 + chr] ) {
				lv[app.scr_hensu[874 + chr * 3]] = app.scr_hensu[450 + chr];	// 属性レベルがレベルを超えないように修正
			}
			scores |= (1 << (app.scr_hensu[874 + chr * 3] & 31));
		}
		lv[(int)( app.scr_hensu[872 + chr * 3] )] = app.scr_hensu[_ofs[(int)( app.scr_hensu[872 + chr * 3] )] + chr];
		scores |= (1 << (app.scr_hensu[872 + chr * 3] & 31));

		for( i = 0; i < 3; i++ ) {
			if( ( scores & (1 << i) ) != 0 ) {
				// Scans element i's skill range from its top down. A skill counts when bit
				// skill_no + 1 is set in the bit set at scr_hensu[602 + chr * KEY_DIR_3], its
				// column 2 lies between KEY_DIR_0 and KEY_DIR_5, and lv[i] reaches its column 6.
				for( skill_no = key_ofs[i + 1] - 1; skill_no >= key_ofs[i]; skill_no-- ) {
					if( sint_bit_get( app, app.scr_hensu, 602 + chr * KEY_DIR_3, KEY_DIR_3, skill_no + 1 ) != 0 ) {
						if( skill_data_tbl[skill_no][2] >= KEY_DIR_0 && skill_data_tbl[skill_no][2] <= KEY_DIR_5 && lv[i] >= skill_data_tbl[skill_no][6] ) {
							for( u = 0; u < 6; u++ ) {
								if( key_no[u] == skill_data_tbl[skill_no][2] ) {
									// For each key type the largest column-7 value is kept, not
									// the sum. Only per[0..5] can be set, so per[6] and per[7]
									// always add 0.
									if( per[u] < skill_data_tbl[skill_no][7] ) {
										per[u] = skill_data_tbl[skill_no][7];
									}
								}
							}
						}
					}
				}
			}
		}

		for( i = 0; i < 8; i++ ) {
			base_per[i] += per[i];
		}
	}


	/// <summary>
	/// Returns the first party slot, 0 to 5 (scr_hensu[269..274]), that holds chr, or -1 when no
	/// slot holds it.
	/// </summary>
	int get_party_idx( GameLib app, int chr ) {
		int i, line;

		line = -1;
		for( i = 0; i < 6; i++ ) {
			if( app.scr_hensu[269 + i] == chr ) {
				line = i;
				break;
			}
		}
		return line;
	}

	/// <summary>
	/// The display pair starts equal to the target, and ply_next_pos_key is not reset here.
	/// </summary>
	void ply_next_pos_set( GameLib app, int x, int y, int talk_id ) {
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}

	/// <summary>
	/// Setting an axis to -1 makes ply_next_pos_key_get ignore that axis.
	/// </summary>
	void ply_next_pos_init( GameLib app ) {
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = (long)0;
	}
	/// <summary>
	/// Turns the distance to the stored target into direction bits. For x, it adds 128 when the
	/// target is lower by at least gSpd and USER_KEY_BUTTON_MAX when higher. For y, it adds 1 when
	/// lower and 8 when higher. With gSpd 4, a gap of 2 sets no bit.
	/// </summary>
	int ply_next_pos_key_get( GameLib app ) {
		int ret;
		int x, y;
		int gSpd;

		ret = 0;

		gSpd = app.gchr_spd[app.plyIdx];

		if( app.ply_next_pos_x >= 0 ) {
			x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
			if( x <= -gSpd ) {
				ret |= 128;
			} else if( x >= gSpd ) {
				ret |= USER_KEY_BUTTON_MAX;
			}
		}

		if( app.ply_next_pos_y >= 0 ) {
			y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
			if( y <= -gSpd ) {
				ret |= 1;
			} else if( y >= gSpd ) {
				ret |= 8;
			}
		}
		return ret;
	}
}
