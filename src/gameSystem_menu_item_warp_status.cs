public partial class gameSystem {
	short[][] air_ship_jump_pos_tbl = { new short[] { 14, 13 } };	// the same for the airship
	// By world point: its name on the world map view (point 0 the town; the rest unused).
	static string[] e_mini_map_str = { "Rill Town", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
	short[][] map_bit_tbl = { new short[] { 0, -1 } };	// by warp destination: the visited-place bits (scr_hensu 312) that list it, -1 none
	short[][] map_jump_pos_tbl = { new short[] { 14, 13 } };	// by warp destination: the field cell arrived at (before the town)
	static string[] mini_map_str = { "リルの町", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
	short[] mini_map_town_point = { 0 };	// by warp destination: its world point
	// By point colour: the pattern drawn for a point (a town, a dungeon, the current place).
	int[] point_col_tb = { 211, 215, 210 };
	short[][] ship_jump_pos_tbl = { new short[] { 14, 13 } };	// the same for the ship
	// By world point (shown once bit point + 1 of scr_hensu[312..] is set): x, y on the world map view
	// ((field pixel - 600) / 19.125), point colour, name shown. Point 0 is the town at field tile (20, 10).
	int[][] world_point_tbl = {
		new int[] { 31, 0, 0, 1 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
		new int[] { -1, -1, 0, 0 },
	};
	/// <summary>
	/// Renders the inventory, or a skill list built the same way, as a grid of up to 21 icons.
	/// Above it go the name and two-line text of the focused item. While mnuFlg bit 1048576 is set,
	/// the warp map overlay is drawn on top, and menu_item_warp_ctrl and menu_item_warp_ret drive
	/// it through genCnt, genFlg, selOpt and selAsk.
	/// </summary>
	private void menu_item_draw(gameSystem.GameLib app) {
		this.fillRectRGB(-screen_ofx, 422, screen_width, 80, int.MinValue, 0, 1);
		int num = -1;
		if (app.have_item_list_max > 0) {
			// The focused item shows only when its count is nonzero. Ids below 302 keep their
			// count in scr_flg[590 + id] and higher ids in scr_flg[530 + id - 302], so item 305
			// reads scr_flg[533].
			if (((int)app.have_item_list[(int)app.itemIdx] < 302 && app.scr_flg[590 + (int)app.have_item_list[(int)app.itemIdx]] != 0) || ((int)app.have_item_list[(int)app.itemIdx] >= 302 && app.scr_flg[530 + (int)app.have_item_list[(int)app.itemIdx] - 302] != 0)) {
				// With mnuFlg bit 128 set, the text describes use_item_num rather than the item
				// under the cursor.
				if ((this.shared_data.mnuFlg & 128) == 0) {
					num = (int)app.have_item_list[(int)app.itemIdx];
				} else {
					num = (int)app.use_item_num;
				}
			}
		} else if (app.use_item_num >= 0) {
			num = (int)app.use_item_num;
		}
		// The bound keeps num inside the name tables; the description table holds two lines per
		// item, at num * 2 and num * 2 + 1.
		if (num >= 0 && num < 334) {
			this.setFont(0, 24);
			this.__setColor(app, 16776704);
			if (gameSystem.japan) {
				this.drawStringCenter(gameSystem.item_nam_tbl[num], 480, 422);
			} else {
				this.drawStringCenter(gameSystem.e_item_nam_tbl[num], 480, 422);
			}
			this.__setColor(app, 16777215);
			for (int i = 0; i < 2; i++) {
				if (gameSystem.japan) {
					this._code_drawString2(app, gameSystem.item_setumei_tbl[num * 2 + i], 480, 448 + i * 24, 0, 1);
				} else {
					this._code_drawString2(app, gameSystem.e_item_setumei_tbl[num * 2 + i], 480, 448 + i * 24, 0, 1);
				}
			}
		}
		this.setFont(0, 24);
		this.__setColor(app, 12024320);
		int i2 = (int)app.itemIdxSta;
		// Slots run 7 columns by 3 rows from itemIdxSta. Slot i sits at x 113 + (i % 7) * 110, y
		// 103 + (i / 7) * 110, so slot 9 is column 2, row 1 at (333, 213).
		for (int i = 0; i < 21; i++) {
			if (i2 >= (int)app.have_item_list_max) {
				break;
			}
			int num2;
			// num2 and num4 keep the slot's unshifted origin for the count label; num3 and num5
			// may be moved for the focused slot.
			int num3 = num2 = 113 + i % 7 * 110;
			int num4;
			int num5 = num4 = 103 + i / 7 * 110;
			int num6 = (int)item_icon_tbl[(int)app.have_item_list[i2]];
			int num7 = 100;
			int col = 100;
			int num8 = 72;
			int num9 = 72;
			// The focused icon is drawn at 130% scale, moved 11 pixels up and left, and its touch
			// area grows by 22 pixels each way.
			if (i2 == (int)app.itemIdx) {
				num7 = 130;
				num3 -= 11;
				num5 -= 11;
				num8 += 22;
				num9 += 22;
				col = 100;
				if (this.shared_data.sys_save[31] != 0) {
					col = this.icade_col_par_get();
				}
				// This mask covers bit 128 and the overlay bit 1048576, so the pulse stops while
				// the warp map or the use-item mode is up.
				if ((this.shared_data.mnuFlg & 1048704) != 0) {
					col = 100;
				}
			}
			// In the field menu's group 0, items whose item_dat_tbl flags lack bit 16 are drawn
			// dimmed at 50.
			if ((item_dat_tbl[(int)app.have_item_list[i2]][0] & 16) == 0 && app.selGrp == 0 && !app.battle_flg) {
				col = 50;
			}
			if (app.battle_flg) {
				// In battle, items of kind 25 or 26 are dimmed when living_chr_get returns
				// btl_ply_max.
				if (item_dat_tbl[(int)app.have_item_list[i2]][2] == 25 || item_dat_tbl[(int)app.have_item_list[i2]][2] == 26) {
					int num10 = this.living_chr_get(app, 0);
					if (num10 == (int)this.shared_data.btl_ply_max) {
						col = 50;
					}
				}
				// Items with effect bit 2048 are also dimmed in battle when scr_hensu[317] is one
				// of the four listed values or scr_flg[137] is set.
				if ((this.item_effect_no_tbl[(int)app.have_item_list[i2]][2] & 2048) != 0 && (app.scr_hensu[317] == 89 || app.scr_hensu[317] == 92 || app.scr_hensu[317] == 90 || app.scr_hensu[317] == 78 || app.scr_flg[137] != 0)) {
					col = 50;
				}
			}
			// Icons below 196 come from image 34 and the rest from image 8 after subtracting 196.
			// Each sheet has 14 icons per row at a 73-pixel pitch, so icon 200 becomes 4 in image
			// 8 and is cut at (292, 0).
			if (num6 < 196) {
				this.SprReqSub(this.shared_data.all_img[34], num3, num5, num6 % 14 * 73, num6 / 14 * 73, 72, 72, 0, 0, num7, num7, 0, -1, 0, 100, col);
			} else {
				num6 -= 196;
				this.SprReqSub(this.shared_data.all_img[8], num3, num5, num6 % 14 * 73, num6 / 14 * 73, 72, 72, 0, 0, num7, num7, 0, -1, 0, 100, col);
			}
			// The count uses the same split storage as above and is placed from the unshifted
			// origin.
			if ((int)app.have_item_list[i2] < 302) {
				this.draw_kazu(app, (int)app.scr_flg[590 + (int)app.have_item_list[i2]], 1, num2 + 56, num4 + 50);
			} else {
				this.draw_kazu(app, (int)app.scr_flg[530 + (int)app.have_item_list[i2] - 302], 1, num2 + 56, num4 + 50);
			}
			// Slot touch keys 12 to 32 are registered only when no dialog is open and no bit of
			// this mask, which includes the overlay bit, is set. This keeps the grid from taking
			// touches under the warp map.
			if ((this.shared_data.mnuFlg & 1056896) == 0 && this.shared_data.dialogFlg == 0) {
				this.sys_key_req(12 + i, num3, num5, num8, num9, 1, 2);
			}
			i2++;
		}
		if (app.have_item_list_max == 0) {
			this.__setColor(app, 16777215);
			if (gameSystem.japan) {
				this.drawStringCenter("何も持っていません", 480, 240);
			} else {
				this.drawStringCenter("没有任何物品！      ", 480, 240);
			}
		} else if (app.have_item_list_max > 21) {
			int ptn_width = this.get_ptn_width(app, 189);
			int ptn_height = this.get_ptn_height(app, 189);
			this.draw_ptn(app, 189, 0 - this.disp_size_ofs, 213);
			this.draw_ptn(app, 190, 874 + this.disp_size_ofs, 213);
			if ((this.shared_data.mnuFlg & 1056896) == 0) {
				this.sys_key_req(45, 874 + this.disp_size_ofs, 213, ptn_width, ptn_height, 1, 2);
				this.sys_key_req(44, 0 - this.disp_size_ofs, 213, ptn_width, ptn_height, 1, 2);
			}
		}
		if ((this.shared_data.mnuFlg & 1048576) != 0) {
			this.setFont(0, 36);
			this.__setColor(app, 16777215);
			this.drawStringCenter(app.menu_title, 480, 45);
			this.setFont(0, 24);
			// The flick hint shows only while sys_save[29] is zero.
			if (this.shared_data.sys_save[29] == 0) {
				this.setFont(0, 18);
				this.draw_ptn(app, 194, 764 + this.disp_size_ofs, 49);
				if (gameSystem.japan) {
					this._drawString("を下にフリックで", 815 + this.disp_size_ofs, 47);
					this._drawString("メニューを閉じます", 815 + this.disp_size_ofs, 67);
				} else {
					this._drawString("划动打开菜单。            ", 815 + this.disp_size_ofs, 47);
				}
				this.setFont(0, 24);
			}
			this.draw_ptn_sub2(app, 194, 452, 16, 100, 80, 0, 100, this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
			// genCnt is set to 3 by menu_item_warp_init and lowered once per frame by
			// menu_item_warp_ctrl. At 2 the map opacity is 30 and the backdrop alpha 255 * 30 /
			// 100 = 76; at 1 they are 60 and 153; at 0 they are fixed at 100 and 178.
			if (app.genCnt < 3) {
				int num11 = (3 - app.genCnt) * 30;
				int num2 = 255 * num11 / 100;
				if (app.genCnt == 0) {
					num2 = 178;
					num11 = 100;
				}
				this.fillRectRGB(0, 0, 960, 640, 0 | (num2 & 255) << 24, 0, 1);
				// The world map is image 1, loaded by menu_item_warp_init, drawn from x 160 at
				// map_scale_f.
				this.SprReqSubF(this.shared_data.all_img[1], 160, 0, -1, -1, -1, -1, 0, 0, app.map_scale_f, app.map_scale_f, 0, -1, 0, num11, 100);
				this.setFont(0, 24);
				this.__setColor(app, 16777215);
				this.setHutiColor(app, 0);
				// sys_key_req_hosei_flg stays 0 while the map markers register their touch keys
				// and is set back to 1 afterwards.
				this.shared_data.sys_key_req_hosei_flg = 0;
				int num12 = 0;
				int num13 = this.world_point_tbl.Length;
				int num14;
				int num15;
				// A world point is drawn only if visited bit point + 1 is set and both table
				// coordinates are non-negative, and only if some destination in shop_item_list
				// maps to it.
				for (num2 = 0; num2 < num13; num2++) {
					if (this.sint_bit_get(app, app.scr_hensu, 312, 3, num2 + 1) != 0 && (int)this.world_point_tbl[num2][0] >= 0 && (int)this.world_point_tbl[num2][1] >= 0) {
						// The search starts at num12, the count of markers drawn so far, and
						// marker k gets key 12 + k. Key k matches list entry k only while
						// shop_item_list runs in rising world-point order.
						for (int i = num12; i < (int)app.mnuMax; i++) {
							if (num2 == this.mini_map_town_point[(int)app.shop_item_list[i]]) {
								// Table coordinates are scaled by map_scale_f (1 from init); 160
								// is added to x, the map's left edge.
								num14 = (int)(0f + (float)this.world_point_tbl[num2][0] * app.map_scale_f) + 160;
								num15 = (int)(0f + (float)this.world_point_tbl[num2][1] * app.map_scale_f);
								num11 = 100;
								// The marker of the selected destination pulses when sys_save[29]…
								// sys_save[31] is nonzero.
								if (num2 == this.mini_map_town_point[(int)app.shop_item_list[(int)app.selOpt]] && this.shared_data.sys_save[31] != 0) {
									num11 = this.icade_col_par_get();
								}
								// Column 2 of world_point_tbl picks the pattern from point_col_tb,
								// and the marker is centred on the point.
								this.draw_ptn_sub2(app, this.point_col_tb[this.world_point_tbl[num2][2]], num14 - this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[num2][2]]) / 2, num15 - this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[num2][2]]) / 2, 100, 100, 0, 100, num11, 0, 0, 0, 0, 0, 0);
								// A name is drawn only when column 3 is nonzero, offset per point
								// by the language's position table.
								if ((int)this.world_point_tbl[num2][3] != 0) {
									if (gameSystem.japan) {
										this.drawString_sub(app, gameSystem.mini_map_str[num2], num14 + (int)this.world_point_str_pos_tbl[num2, 0], num15 + (int)this.world_point_str_pos_tbl[num2, 1], 5);
									} else {
										this.drawString_sub(app, gameSystem.e_mini_map_str[num2], num14 + (int)this.e_world_point_str_pos_tbl[num2, 0], num15 + (int)this.e_world_point_str_pos_tbl[num2, 1], 5);
									}
								}
								// The touch area is twice the marker's width and height, centred
								// on the point.
								this.sys_key_req(12 + num12, num14 - this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[num2][2]]), num15 - this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[num2][2]]), this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[num2][2]]) * 2, this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[num2][2]]) * 2, 1, 2);
								num12++;
								break;
							}
						}
					}
				}
				this.shared_data.sys_key_req_hosei_flg = 1;
				this.setFont(0, 24);
				// When scr_hensu[258] holds a valid world point, an animated marker is drawn
				// there. It steps through patterns 212 to 214 every 3 ticks of sysTim, so sysTim 7
				// gives 214.
				if ((int)app.scr_hensu[258] >= 0 && (int)app.scr_hensu[258] < num13) {
					num14 = (int)(this.world_point_tbl[(int)app.scr_hensu[258]][0] * app.map_scale_f) + 160;
					num15 = (int)(this.world_point_tbl[(int)app.scr_hensu[258]][1] * app.map_scale_f);
					num2 = 212 + app.sysTim / 3 % 3;
					this.draw_ptn(app, num2, 0 + num14 - this.get_ptn_width(app, num2) / 2, 0 + num15 - this.get_ptn_height(app, num2) / 2);
				}
				// The same animated marker marks world point 19 while scr_hensu[33] is nonzero,
				// and point 20 below while scr_hensu[34] is.
				if ((int)app.scr_hensu[33] != 0) {
					num14 = (int)(this.world_point_tbl[19][0] * app.map_scale_f) + 160;
					num15 = (int)(this.world_point_tbl[19][1] * app.map_scale_f);
					num2 = 212 + app.sysTim / 3 % 3;
					this.draw_ptn(app, num2, 0 + num14 - this.get_ptn_width(app, num2) / 2, 0 + num15 - this.get_ptn_height(app, num2) / 2);
				}
				if ((int)app.scr_hensu[34] != 0) {
					num14 = (int)(this.world_point_tbl[20][0] * app.map_scale_f) + 160;
					num15 = (int)(this.world_point_tbl[20][1] * app.map_scale_f);
					num2 = 212 + app.sysTim / 3 % 3;
					this.draw_ptn(app, num2, 0 + num14 - this.get_ptn_width(app, num2) / 2, 0 + num15 - this.get_ptn_height(app, num2) / 2);
				}
				// The party's marker comes from its field pixel position. Field x 1200 (tile 20 at
				// 60 pixels a tile) gives (1200 - 600) * 0.0523 ≈ 31, then 191 on screen, which
				// lands on the town's point.
				num14 = (short)(0f + (float)((int)app.scr_hensu[251] - 600) * app.map_scale_f2) + 160;
				num15 = (short)(0f + (float)((int)app.scr_hensu[252] - 600) * app.map_scale_f2);
				this.draw_ptn(app, 210, num14 - this.get_ptn_width(app, 210) / 2, num15 - this.get_ptn_height(app, 210) / 2);
				this.fillRectGradationRGB(-screen_ofx, 0, screen_width, 30, 0, 0, 100, 0, 0);
				if (gameSystem.japan) {
					this.drawString_sub(app, "移動したい場所のマークをタップしてください。", 480, 8, 5);
				} else {
					this.drawString_sub(app, "点击落脚点的标志传送过去。                       ", 480, 8, 5);
				}
				this.setFont(0, 24);
				// genFlg 1 is the confirm dialog opened by menu_item_warp_ctrl. Its two buttons
				// sit at x 280 and 580 on keys 12 and 13, and button 0 (selAsk 0) starts the warp.
				if (app.genFlg != 0) {
					this.window_draw3(app, 80, 160, 800, 240, 8);
					this.__setColor(app, 16777215);
					if (gameSystem.japan) {
						this.drawStringCenter(gameSystem.mini_map_str[(int)this.mini_map_town_point[(int)app.shop_item_list[(int)app.selOpt]]] + "へ移動しますか？", 480, 188);
					} else {
						this.drawStringCenter(gameSystem.e_mini_map_str[(int)this.mini_map_town_point[(int)app.shop_item_list[(int)app.selOpt]]] + "——确定要去那里吗？          ", 480, 188);
					}
					for (num2 = 0; num2 < 2; num2++) {
						num11 = 100;
						if (num2 == (int)app.selAsk && this.shared_data.sys_save[31] != 0) {
							num11 = this.icade_col_par_get();
						}
						this.draw_menu_icon_button(app, 198 + num2, 280 + num2 * 300, 260, 100, 12 + num2, num11, 0, 0, 0, 0);
					}
				}
			}
			// The warp effect started by menu_item_warp_ctrl is drawn over everything else.
			if (app.efe_draw_flg != 0) {
				this.efe_draw(app);
			}
		}
	}
	/// <summary>
	/// Returns to the main menu with its cursor on selSys. It frees both icon sheets that
	/// menu_item_draw reads, asks for a resource unload and pops this menu.
	/// </summary>
	private void menu_item_ret(gameSystem.GameLib app) {
		app.selMnu = app.selSys;
		this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
		app.sftKeyChg2 = 0;
		if (gameSystem.japan) {
			app.menu_title = "菜单  ";
		} else {
			app.menu_title = "菜单  ";
		}
		this.image_delete(app, 34);
		this.image_delete(app, 8);
		this.GSYS.res_unload_req_flg = 1;
		this.kill_menu();
	}
	/// <summary>
	/// Prepares the warp map: it loads the map image, sets both scales, starts the 3-frame fade and
	/// builds the destination list. Then it pushes menu_item_warp_ctrl, menu_item_draw and
	/// menu_item_warp_ret. menu_item_draw shows the map only while mnuFlg bit 1048576 is set, which
	/// is not set here, and menu_item_warp_ret clears it.
	/// </summary>
	private void menu_item_warp_init(gameSystem.GameLib app) {
		this.image_ptn_set_name(app, "set", 1, null, -1, 11, 120);
		app.map_scale_f = 1f;
		app.map_scale_f2 = 0.052287582f;
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.mnuMax = 0;
		// A destination goes into shop_item_list once if either of its two visited bits is set.
		// Entries of -1 are skipped, and the break stops a destination with both bits set from
		// being added twice.
		for (int i = 0; i < this.map_bit_tbl.Length; i++) {
			for (int j = 0; j < 2; j++) {
				if ((int)this.map_bit_tbl[i][j] >= 0 && this.sint_bit_get(app, app.scr_hensu, 312, 3, (int)(this.map_bit_tbl[i][j] + 1)) != 0) {
					app.shop_item_list[(int)app.mnuMax++] = (short)i;
					break;
				}
			}
		}
		this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
		this.add_menu(new gameSystem.Delegate(this.menu_item_warp_ctrl), new gameSystem.Delegate(this.menu_item_draw), new gameSystem.Delegate(this.menu_item_warp_ret));
	}
	/// <summary>
	/// Holds off input until genCnt has counted down to 0, the frame the map is fully shown. It
	/// then works in two modes: genFlg 0 picks a destination, genFlg 1 asks yes or no. Once the
	/// warp effect ends, it sets up the jump and closes every menu.
	/// </summary>
	private void menu_item_warp_ctrl(gameSystem.GameLib app) {
		int num = 0;
		if (app.genCnt == 0) {
			if (app.efe_draw_flg == 0) {
				// Touch and confirm input are taken only while none of the joyCnt bits in 1225 are
				// held.
				if ((app.joyCnt & 1225L) == 0L) {
					if (app.genFlg == 0) {
						if ((this.shared_data.joyTrg & 1099511623680L) != 0L) {
							int sc_key_idx = this.get_sc_key_idx(this.shared_data.joyTrg & 1099511623680L);
							// Tapping a new marker selects it. With touch_mode nonzero that tap
							// also confirms, while with touch_mode 0 it only plays the cursor
							// sound. A second tap on the selected marker confirms in both modes.
							if ((int)app.selOpt != sc_key_idx) {
								app.selOpt = (byte)sc_key_idx;
								this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
								if ((int)this.touch_mode == 0) {
									this.snd_req_sub(app, 15, 1);
								} else {
									num = 1;
								}
							} else {
								num = 1;
							}
						}
					} else if ((this.shared_data.joyTrg & 12288L) != 0L) {
						int sc_key_idx2 = this.get_sc_key_idx(this.shared_data.joyTrg & 12288L);
						if ((int)app.selAsk != sc_key_idx2) {
							app.selAsk = sc_key_idx2;
							this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
							if ((int)this.touch_mode == 0) {
								this.snd_req_sub(app, 15, 1);
							} else {
								num = 1;
							}
						} else {
							num = 1;
						}
					}
				}
				// Confirming in pick mode opens the dialog with selAsk at 0. Confirming in the
				// dialog closes it, and answer 0 starts effect 14 while the other answer puts the
				// cursor back on the destinations.
				if ((this.shared_data.joyTrg & 1024L) != 0L || num != 0) {
					this.snd_req_sub(app, 16, 1);
					if (app.genFlg == 0) {
						app.genFlg = 1;
						app.selAsk = 0;
						this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
					} else {
						app.genFlg = 0;
						if ((int)app.selAsk == 0) {
							this.efe_set(app, 14, 10, 0, 0, 0);
							app.sftKeyChg = 0;
						} else {
							this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
						}
					}
				} else if (num == 0) {
					if (app.genFlg == 0) {
						app.selOpt = this.sel_ctrl(app);
					} else {
						app.selAsk = this.sel_ctrl(app);
					}
				}
			} else {
				this.disp_efe_ctrl(app);
				// Bit 128 of efe_draw_flg marks the end of the effect. The warp item is then used
				// up through item_chk, all menus are closed and game phase 11 takes over.
				if ((app.efe_draw_flg & 128) != 0) {
					app.efe_draw_flg = 0;
					this.item_chk(app, (int)app.use_item_num, 0);
					this.kill_menu_ret_all(app);
					this.shared_data.gamPha = 11;
					// Destination cells are scaled by 60 into field pixels, so cell (14, 13)
					// becomes (840, 780).
					app.worpPosX = (int)this.map_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] * 60;
					app.worpPosY = (int)this.map_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] * 60;
					app.worpMuki = 3;
					app.scr_hensu[260] = 0;
					app.worpMap = 0;
					app.worpFlg = 2;
					app.scr_hensu[6] = 6;
					this.efe_set(app, 13, 10, 0, 0, 0);
					app.map_effect_mode = 2;
					// When the ship is in use, it and the leader are moved to the ship cell. The
					// position is mirrored into gchr slot 1 and scr_hensu[253..254].
					if (app.scr_flg[54] != 0 || (int)app.scr_flg[37] == 1) {
						app.scr_flg[39] = 3;
						app.scr_flg[54] = 1;
						app.scr_hensu[253] = (short)(app.gchr_x[1] = (app.gchr_x[(int)app.plyIdx] = (short)((int)this.ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] * 60)));
						app.scr_hensu[254] = (short)(app.gchr_y[1] = (app.gchr_y[(int)app.plyIdx] = (short)((int)this.ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] * 60)));
					}
					// When the airship is in use, its offsets are reset and it and the leader move
					// to the airship cell, mirrored into gchr slot 2 and scr_hensu[93..94].
					if (app.scr_flg[58] != 0 || (int)app.scr_flg[37] == 2 || (int)app.scr_flg[37] == 3 || (int)app.scr_flg[37] == 4) {
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[40] = 3;
						app.scr_flg[58] = 1;
						app.scr_hensu[93] = (short)(app.gchr_x[2] = (app.gchr_x[(int)app.plyIdx] = (short)((int)this.air_ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] * 60)));
						app.scr_hensu[94] = (short)(app.gchr_y[2] = (app.gchr_y[(int)app.plyIdx] = (short)((int)this.air_ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] * 60)));
					}
					// scr_flg[37] is cleared only after both vehicle checks have read it.
					app.scr_flg[37] = 0;
					app.scr_flg[65] = 0;
					this.shared_data.key_spr_not_draw = 0;
				}
			}
		} else {
			app.genCnt -= 1;
		}
	}
	/// <summary>
	/// Backing out of the dialog only returns to picking. Backing out of the map frees image 1,
	/// clears the overlay bit and use_item_num, then pops the menu.
	/// </summary>
	private void menu_item_warp_ret(gameSystem.GameLib app) {
		if (app.genFlg == 0) {
			this.image_delete(app, 1);
			this.shared_data.mnuFlg &= ~1048576;
			app.use_item_num = -1;
			this.kill_menu();
		} else {
			app.genFlg = 0;
			this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
		}
	}
	/// <summary>
	/// Runs in two calls. The first, with show_chr_sel at 0, switches on character selection and
	/// returns without pushing a menu. The next call loads the chosen character, whose id is
	/// scr_hensu[269 + show_chr], and pushes the status menu.
	/// </summary>
	private void menu_stat_init(gameSystem.GameLib app) {
		if (app.show_chr_sel == 0) {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			// Clearing bit 16 of mnuFlg (-17 is ~16) before character selection starts.
			this.shared_data.mnuFlg &= -17;
			this.sel_ctrl_sub_init(app, 1, (int)app.show_chr, (int)app.player_max, 1, 1);
			return;
		}
		int num = (int)app.scr_hensu[269 + (int)app.show_chr];
		app.selGrp = 0;
		app.genCnt = 0;
		app.sub_cock_draw_cancel_flg = 1;
		this.menu_stat_img_set(app, num);
		if (gameSystem.japan) {
			app.menu_title = "STATUS";
		} else {
			app.menu_title = "角色状态  ";
		}
		this.add_menu(new gameSystem.Delegate(this.menu_stat_ctrl), new gameSystem.Delegate(this.menu_stat_draw), new gameSystem.Delegate(this.menu_stat_ret));
	}
	/// <summary>
	/// Does nothing while scr_hensu[305] is 1. Otherwise genCnt rises 20 a frame to 100, reaching
	/// it in five frames, and restarts from 0 on each character switch.
	/// </summary>
	private void menu_stat_ctrl(gameSystem.GameLib app) {
		int num = 0;
		if ((int)app.scr_hensu[305] == 1) {
			return;
		}
		if (app.genCnt < 100) {
			app.genCnt += 20;
		}
		if (app.show_skill_flg == 0) {
			if ((app.joyCnt & 1225L) == 0L) {
				// The two tabs are touch keys under mask 12288. A tap selects a tab, and a tap on
				// the selected tab opens it, or any tap does when touch_mode is nonzero. The page
				// keys set num to 2 or 3 to switch character.
				if ((this.shared_data.joyTrg & 12288L) != 0L) {
					int sc_key_idx = this.get_sc_key_idx(this.shared_data.joyTrg & 12288L);
					if ((int)app.selSys != sc_key_idx) {
						app.selSys = (byte)sc_key_idx;
						if ((int)this.touch_mode == 0) {
							this.snd_req_sub(app, 15, 1);
						} else {
							num = 1;
						}
					} else {
						num = 1;
					}
				} else if ((this.shared_data.joyTrg & 17592186044416L) != 0L) {
					num = 2;
				} else if ((this.shared_data.joyTrg & 35184372088832L) != 0L) {
					num = 3;
				}
			}
			// With item_chg_flg clear, joyCnt bits 9 flip selSys between 0 and 1. Other held bits,
			// or the page keys, cycle the character when the party has more than one member.
			if (app.item_chg_flg == 0 && (((app.joyCnt & 201L) != 0L) || num >= 2)) {
				if ((app.joyCnt & 9L) != 0L) {
					this.snd_req_sub(app, 15, 1);
					app.selSys = (byte)(app.selSys + 1 & 1);
				} else if (this.player_num_get(app) > 1) {
					this.snd_req_sub(app, 15, 1);
					if ((app.joyCnt & 128L) != 0L || num == 2) {
						// Stepping back wraps through the party size: with 3 members, show_chr 0
						// becomes -1 and then 2.
						app.show_chr = (sbyte)(app.show_chr - 1);
						if ((int)app.show_chr < 0) {
							app.show_chr = (sbyte)((int)app.show_chr + this.player_num_get(app));
						}
					} else if ((app.joyCnt & 64L) != 0L || num == 3) {
						app.show_chr = (sbyte)(app.show_chr + 1);
						if ((int)app.show_chr >= this.player_num_get(app)) {
							app.show_chr = (sbyte)((int)app.show_chr - this.player_num_get(app));
						}
					}
					this.menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
					app.genCnt = 0;
				}
			} else if ((this.shared_data.joyTrg & 1024L) != 0L || num == 1) {
				app.show_skill_flg = 1;
				this.snd_req_sub(app, 16, 1);
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.selGrp = 0;
				app.have_item_list_max = 0;
				if ((int)app.selSys == 0) {
					if (gameSystem.japan) {
						app.menu_title = "ENERGI";
					} else {
						app.menu_title = " 能量技  ";
					}
					this.use_skill_list_set(app, 7, (int)app.scr_hensu[269 + (int)app.show_chr], 2);
				} else {
					if (gameSystem.japan) {
						app.menu_title = "BREAK SKILL";
					} else {
						app.menu_title = "特技         ";
					}
					this.use_skill_list_set(app, 7, (int)app.scr_hensu[269 + (int)app.show_chr], 3);
				}
				this.image_ptn_set_name_png(app, "set", 34, null, -1, 9, 120);
			}
			return;
		}
		// In the list, a touched slot sets itemIdx to itemIdxSta plus the key index. The page keys
		// move the list by 16.
		if ((app.joyCnt & 1225L) == 0L) {
			if ((this.shared_data.joyTrg & 1099511623680L) != 0L) {
				int num5 = (int)app.itemIdxSta + this.get_sc_key_idx(this.shared_data.joyTrg & 1099511623680L);
				if ((int)app.itemIdx != num5) {
					app.itemIdx = (byte)num5;
					this.snd_req_sub(app, 15, 1);
				}
			} else if ((this.shared_data.joyTrg & 17592186044416L) != 0L) {
				this.snd_req_sub(app, 15, 1);
				this.menu_page_up(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 16);
			} else if ((this.shared_data.joyTrg & 35184372088832L) != 0L) {
				this.snd_req_sub(app, 15, 1);
				this.menu_page_down(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 16);
			}
		}
		// num is set only in the tab branch, which returns first, so here it is still 0 and cursor
		// control runs on every frame in list mode.
		if (num == 0) {
			this.item_csr_ctrl2(app, 4, app.have_item_list_max, 7);
		}
	}
}
