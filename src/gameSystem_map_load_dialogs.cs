/*
 * Runs the gamepad (iCade) button setup screen, draws map pieces, patterns and message dialogs,
 * and loads the per-place map data that the field code reads. The setup screen keeps its cursor in
 * shared_data._selNum across frames, splits it into a row and a cell with selOpt_selOptNum_set,
 * and writes OFF/ON choices into sys_save from index 101. Each map loader turns a map and place
 * into a flat place number with gctrl_map_idx_get and reads one data type through map_data_read
 * into the shared scratch buffer app.any_buff. It then unpacks that data into app arrays.
 * gctrl_map_png_set builds the tile-to-attribute table chgWlk and loads the map and tile pictures,
 * so it has to run before gctrl_map_ptn_tbl_get and map_ex_ptn_tbl_get, which look tiles up in
 * chgWlk.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	string[] e_icade_opt_btn_str = { "Y", "H", "U", "J", "I", "K", "O", "L" };	// buttons 4-11 by their iCade keys
	/// <summary>
	/// Row labels drawn when japan is false, one for each of the three rows.
	/// </summary>
	string[] e_icade_opt_str = { "iCade", "确定", "取消" };
	/// <summary>
	/// Button names drawn when japan is true, indexed by the stored sys_save value minus 4.
	/// </summary>
	string[] icade_opt_btn_str = { "Y", "H", "U", "J", "I", "K", "O", "L" };
	sbyte[] icade_opt_idx_cnt = { 2, 1, 1 };	// cells per row: OFF/ON, then one button each
	/// <summary>
	/// Row labels drawn when japan is true.
	/// </summary>
	string[] icade_opt_str = { "iCade", "決定", "キャンセル" };
	sbyte[] icade_opt_syssave_idx = { 101, 102, 103, 0 };	// row -> sys_save index; 0 ends
	sbyte[] icade_opt_typ_tbl = { 0, 1, 1 };	// 0 OFF/ON, 1 a button
	/// <summary>
	/// Cleared to 0 on every map load in gctrl_map_png_set.
	/// </summary>
	int kumo_stop;
	// By map file number (map_file_tbl_idx_get): the tile attribute file, the map picture and the tile picture.
	string[][] map_atr_file_table = {
		new string[] { "map_00_atr", "map_00", "map_00_chip" },
		new string[] { "map_01_atr", "map_01", "map_01_chip" },
	};
	// (map << 2 | place, map file number) for places drawn from another map's files; -1 ends the table.
	short[][] map_file_chg_tbl = { new short[] { -1, 0 } };
	// Places in each map: map 0 the field, map 1 the town.
	int[] map_pla_cnt_tbl = { 1, 1 };
	/// <summary>
	/// Also cleared to 0 on every map load in gctrl_map_png_set.
	/// </summary>
	sbyte mini_map_wait;
	// The map_worp slot of each of the 11 bytes of a map warp record (-1 skips the byte): x, y, facing, width, height, height level, to x, to y, unused, to width, to height.
	short[] worp_data_get_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

	/// <summary>
	/// Called once per frame while the setup screen is shown. It draws the window, picks up the
	/// cursor, stores OFF/ON changes into sys_save and saves them, draws the rows, and registers
	/// one touch rectangle per cell. SOFT1 leaves the screen for phase KEY_DIR_5.
	/// </summary>
	private void icade_config_ctrl(GameLib app) {

		int i,j;
		int sx,sy,dx,dy;
		int sid;
		int par;

		shared_data.key_spr_not_draw = 0;


		// 設定画面タイトル
		__setColor(app, 16777215);
		if (japan)		drawString_sub(app, "ゲームパッド設定", screen_width / 2, gameSystem.KEY_DIR_12, 1);
		else		drawString_sub(app, "平板电脑设置           ", screen_width / 2, gameSystem.KEY_DIR_12, 1);

		// 設定Ｗｉｎｄｏｗ描画
		sx = 176;
		sy =  80;
		dx = 608;
		dy = 240;
		window_draw3(app, sx, sy, dx, dy, 8);

		//カーソル位置を初期化フラグをOFFに
		if(shared_data.menu_select_flg != 0){
			shared_data.menu_select_flg = 0;
		}

		int select_flg = 0;		//選択項目が切り替わっているかのフラグ
		// A _selNum of -1 marks the first frame of the screen, so the cursor is taken from
		// whatever app.selOption already holds.
		if(shared_data._selNum == -1){		//初回	
			shared_data._selNum = app.selOption;
			select_flg = 1;

			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		if(select_flg == 0){		//変更なし
			icade_opt_chk( icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);	//icade設定のチェック反映
			// On later frames, a selOption that differs from the previous frame's _selNum means
			// the cursor moved, so select_flg 2 sends the change to sys_save below.
			if(app.selOption != shared_data._selNum){	//カーソルを上下させた時
				select_flg = 2;
				this.snd_req_sub(app, gameSystem.KEY_DIR_3, 1);
			}
		}

		// From here on, app.selOption follows _selNum, the value kept across frames.
		app.selOption = shared_data._selNum;

		// selOpt is relative to this base. Row 0 maps to sys_save[101], row 1 to [102] and row 2
		// to [103].
		int bseidx = 0x65;//101
		// With cell counts {2,1,1}, selOption 1 gives row 0, selOpt 0 and selOptNum 1 (ON).
		// selOption 2 gives row 1, selOpt 1 and selOptNum 0.
		selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);

		//選択カーソルの変動を反映(システムセーブデータに書きこみ)
		if(select_flg != 0){	//カーソルを動かした時
			int ctyp = icade_opt_typ_tbl[app.selOptIdx];
			if(select_flg == 1){	//selOption変更
				switch(ctyp){
					// On the first frame on an OFF/ON row, the stored value is added so the cursor
					// starts on the current setting. For example, selOption 0 with sys_save[101] =
					// 1 becomes 1, the ON cell.
					case 0:             app.selOption += this.shared_data.sys_save[bseidx + app.selOpt];   break;
					case 1:   break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
			}else{	//sys_save変更
				switch(ctyp){
					// Only OFF/ON rows store the cell number (0 OFF, 1 ON). Button rows leave
					// sys_save as it is, yet the save request below still runs.
					case 0:     this.shared_data.sys_save[bseidx + app.selOpt] = (sbyte)app.selOptNum;   break;
					case 1:
						break;
				}

				data_idx_save(app, this.shared_data.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);	// セーブ処理要求[GCMP確認用]
			}
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}

		// idx counts cells over all rows in order, giving 2+1+1 = 4 cells, numbered 0 to 3.
		int idx = 0;
		sid = 0;
		int dir,ksy,ksz;
		int ox;
		int cur;
		// Labels are drawn at x 208. Rows start at y 112 and are 60 apart, so they sit at 112, 172
		// and 232.
		dir = 208;
		ksy = 112;
		ksz = 60;

		for(i=0;i<3;i++){
			// The stored setting for this row decides which word is greyed or which button name is
			// shown.
			cur = this.shared_data.sys_save[icade_opt_syssave_idx[i]];
			__setColor(app, 16580352);
			if (japan) {
				drawString_sub(app, icade_opt_str[i], dir, ksy, 0);
			}else{
				drawString_sub(app, e_icade_opt_str[i], dir, ksy, 0);
			}
			for(j=0;j<icade_opt_idx_cnt[i];j++){
				par = 100;
				switch(icade_opt_typ_tbl[i]){
				case 0:			// ON/OFF
					// The OFF and ON cells are 100 wide, at x 508 and 636.
					sx = dir + 300 + 128 * j;
					sy = ksy - gameSystem.KEY_DIR_4;
					dx = 100;
					dy = 60;
					ox = sx + dx / 2;
					sid = 11;
					__setColor(app, 16777215);
					// The cursor cell gets the highlight colour, but the grey set next overrides
					// it for the choice that is not the current setting.
					if(check_dim_key_csr_x == j && check_dim_key_csr_y == i){
						par = icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					int col = 0;
					if(j == 0){
						// OFF is drawn grey when the setting is on. ON is drawn grey below when it
						// is off. Only the active word stays bright.
						if(cur != 0){
							col = 1;
						__setColor(app, 8421504);
						}
						drawString_sub(app, "OFF", ox, ksy, 1);
					}else{
						if(cur == 0){
							col = 1;
							__setColor(app, 8421504);
						}
						drawString_sub(app, "ON", ox, ksy, 1);
					}
					break;
				case 1:			// 文字
					// A button row has one cell, 228 wide, at x 508.
					sx = dir + 300;
					sy = ksy - gameSystem.KEY_DIR_4;
					dx = 228;
					dy = 60;
					ox = sx + dx / 2;
					sid = 12;
					__setColor(app, 16777215);
					if(check_dim_key_csr_x == j && check_dim_key_csr_y == i){
						__setColor(app, icade_fnt_col_get());
					}
					// Only stored values 4 to 11 have names. A value of 6 shows "U" (index 2).
					// Other values leave the cell blank.
					if(cur >= 4 && cur <= 11){
						if(japan){
							drawString_sub(app, icade_opt_btn_str[cur - 4], ox, ksy, 1);
						}else{
							drawString_sub(app, e_icade_opt_btn_str[cur-4], ox, ksy, 1);
						}
					}
					break;
				}
				// Each cell rectangle is passed to sys_key_req under key KEY_DIR_0 + idx, so the
				// four cells get consecutive keys in row order. sid is 11 for OFF/ON cells and 12
				// for button cells.
				sys_key_req_num_tag(idx,sid);
				sys_key_req(gameSystem.KEY_DIR_0 + idx,sx,sy,dx,dy,1,1);
				idx++;
			}
			ksy += ksz;
		}

		menu_ckpt_item_draw( app, 0, 8, gameSystem.KEY_DIR_6, 2, 0, 0x08);

		// SOFT1 leaves the screen. It resets both cursor values and moves to phase KEY_DIR_5.
		if((shared_data.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L){
			this.snd_req_sub(app, gameSystem.KEY_DIR_3, 1);
			app.selOpt = app.selOption = 0;
			shared_data.gamPha = gameSystem.KEY_DIR_5;

			// キーの配置を変えたらタッチ操作であることの判定が難しいので、アイキャッチ表示の判定が難しくなる
			//自分の判定を少し強化してみた
			if(shared_data.sys_save[101] != 0){
				icade_active = true;
			}else{
				icade_active = false;
			}
		}
	}

	/// <summary>
	/// Walks the rows and adds up cell counts until selOption falls inside row i. It then sets
	/// selOptIdx to the row, selOpt to that row's sys_save index minus bseidx, and selOptNum to the
	/// cell within the row.
	/// </summary>
	private void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl){
		int i,total_cnt,cnt = 0,k;

		for(i=0,total_cnt=0;i<3;i++){
			cnt = idx_cnt_tbl[i];
			if(selOption < (total_cnt + cnt)){
				break;
			}
			total_cnt += cnt;
		}

		k = syssave_idx_tbl[i];
		app.selOptIdx  = i;
		app.selOpt    = k - bseidx;
		app.selOptNum = selOption - total_cnt;
	}


	/// <summary>
	/// Returns false unconditionally.
	/// </summary>
	private bool isCracked() {
		return false;
	}

	// マップ画像描画
	private void drawImageMap(GameLib app, int idx, int x, int y, int ofsx,int ofsy, int szx, int szy) {
		// Copies one szx by szy piece of map tile idx from the map picture into the map buffer at
		// (x, y). The piece is offset by (ofsx, ofsy) inside the tile. Tiles are 60 pixels square,
		// map_haba to a texture row.
		int ppx,ppy;
		int	haba2;
		int	boards;
		int	bsx,bsy;
		int	ip;

		int ele_x = -screen_ofx;
		int ele_y = 0;
		int eld_y = app.scr_put_dot_size_y;
		// While zoomed, the culling bounds widen by half a screen to the left and by 320 pixels
		// above and below, so tiles the zoom brings into view are still drawn.
		if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
			ele_x = -screen_ofx - screen_width/2;
			ele_y = -320;
			eld_y = app.scr_put_dot_size_y + 320;
		}

		// A negative idx means no tile. Pieces entirely left of, above or below the bounds are
		// skipped.
		if ( (idx<0) || (x+szx < ele_x) || (y+szy < ele_y) || (y >= eld_y) )	return;

		ppx = ppy = 0;
		haba2 = app.map_haba;
		boards = idx;

		ip = KEY_DIR_ANA_ALL;

		// With map_haba 17, tile 40 starts at (40 % 17 * 60, 40 / 17 * 60) = (360, 120) in the
		// texture.
		bsx = ppx + boards % haba2 * 60;
		bsy = ppy + boards / haba2 * 60;

		// Drawing happens only when the map picture slot is loaded. The texture number without bit
		// 15 is kept in map_write_texture, and spr_req_font_set gets it with bit 15 set.
		if(shared_data.all_img[ip] != -1){
			shared_data.map_write_texture = shared_data.all_img[ip] & 0x7fff;
			spr_req_font_set(shared_data.map_write_texture | 0x8000);
			this.drawAtPointMapBuff_Write(shared_data.map_write_texture, x + 0, y + 0, bsx + ofsx, bsy + ofsy, szx, szy, 1);
		}
	}

	/// <summary>
	/// Like drawImageMap, but with unwidened bounds and no check that the picture is loaded. The
	/// piece is drawn shrunk by app.mini_map_zoom, so a 60-pixel piece at zoom 4 becomes 15 pixels.
	/// </summary>
	private void drawImageMapSml(GameLib app, int idx, int x, int y, int ofsx,int ofsy, int szx, int szy) {
		int ppx,ppy;
		int	haba2;
		int	boards;
		int	bsx,bsy;
		int	ip;

		if ( (idx<0) || (x+szx < -screen_ofx) || (y+szy < 0) || (y >= app.scr_put_dot_size_y) )	return;
		boards = idx;
		ppx = ppy = 0;
		haba2 = app.map_haba;

		ip = KEY_DIR_ANA_ALL;

		bsx = ppx + boards % haba2 * 60;
		bsy = ppy + boards / haba2 * 60;

		shared_data.map_write_texture = shared_data.all_img[ip] & 0x7fff;
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		this.drawAtPointMapBuff_WriteScale(shared_data.map_write_texture, x + 0, y + 0, bsx + ofsx, bsy + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
	}


	/// <summary>
	/// Uses the same tile geometry and culling as drawImageMap but reads from the tile picture in
	/// slot KEY_DIR_ANA_ALL2. It draws through SprReq at 100 percent instead of writing into the
	/// map buffer.
	/// </summary>
	private void drawImageMapUP(GameLib app, int idx, int x, int y, int ofsx,int ofsy, int szx, int szy) {
		int ppx,ppy;
		int	haba2;
		int	boards;
		int	bsx,bsy;
		int	ip;

		int ele_x = -screen_ofx;
		int ele_y = 0;
		int eld_y = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
			ele_x = -screen_ofx - screen_width/2;
			ele_y = -320;
			eld_y = app.scr_put_dot_size_y + 320;
		}

		if ( (idx<0) || (x+szx < ele_x) || (y+szy < ele_y) || (y >= eld_y) )	return;
		ppx = ppy = 0;
		haba2 = app.map_haba;
		boards = idx;

		ip = KEY_DIR_ANA_ALL2;

		bsx = ppx + boards % haba2 * 60;
		bsy = ppy + boards / haba2 * 60;

		SprReq(shared_data.all_img[ip],
				x + 0, y + 0, bsx + ofsx, bsy + ofsy, szx, szy,
				0, 0, 100, 100, 0, y, 0);
	}


	/// <summary>
	/// Looks up which image holds pattern ptn in app.all_idx and draws it at the given percent
	/// zoom.
	/// </summary>
	private void draw_ptn_zoom( GameLib app, int ptn, int x, int y, int zoom ){
		draw_ptn_sub(app, ptn, x, y, (int)app.all_idx[(int)ptn], zoom);
	}

	/// <summary>
	/// Each pattern has four all_ptn entries: source x, source y, width and height. All four are
	/// divided by zoom / 100, so zoom 200 halves the source rectangle. Nothing is drawn if the
	/// image slot is -1.
	/// </summary>
	private void draw_ptn_sub( GameLib app, int ptn, int x, int y, int img, int zoom ){
		if(shared_data.all_img[img] != -1){
			int i = ptn * 4;
			int bsx, bsy, sx, sy;
			int page = zoom / 100;
			bsx = (int)app.all_ptn[i+0] / page;
			bsy = (int)app.all_ptn[i+1] / page;
			sx  = (int)app.all_ptn[i+2] / page;
			sy  = (int)app.all_ptn[i+3] / page;
			SprReq( shared_data.all_img[img],
				            x+0, y+0,
				            bsx, bsy,
				            sx, sy,
				            0, 0, zoom,zoom,
				            0, -1, 0 );
		}
	}

	/// <summary>
	/// chr_ptn holds four bytes per pattern. Byte 2 is the width stored halved and read unsigned,
	/// so a stored 30 returns 60.
	/// </summary>
	private int get_chr_ptn_width(GameLib app, int pat) {
		int temp = (int)pat * 4;
		int wd = (chr_ptn[temp + 2] & 0xff) * 2;
		return wd;
	}

	/// <summary>
	/// Same layout as the width: byte 3 is the height, doubled. A stored 0xC8 returns 400.
	/// </summary>
	private int get_chr_ptn_height(GameLib app, int pat) {
		int temp = (int)pat * 4;
		int wd = (chr_ptn[temp + 3] & 0xff) * 2;
		return wd;
	}


	/// <summary>
	/// Shows a plain dialog in mode 0, which uses the _drawString path in dialog_sub.
	/// </summary>
	private void gctrl_dialog(GameLib app, string bstr) {
		dialog_sub(app, bstr, 0);
	}

	/// <summary>
	/// Draws a message box with its y base chosen by dialogFlg from bs: 1 gives 186, 2 gives 90. A
	/// new string is saved in diaStr and diaMod so that "rewrite" can redraw it later. Drawing ends
	/// with the 2D offset left at (240, 0).
	/// </summary>
	private void dialog_sub(GameLib app, string bstr, int mode) {

		string s1 = "";
		string msg;
		int i, j, x, k, wi,
			type = 0;
		int[] bs = {186, 90};


		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		// A dialogFlg of 0 is raised to 1 so the bs lookups below never index -1.
		if (shared_data.dialogFlg == 0)
			shared_data.dialogFlg = 1;

		_setSoftLabel(app, 0, "");

		// "rewrite" redraws the saved dialog. Text after the first newline becomes the second line
		// s1. A new string is drawn whole, so its second line only appears on a rewrite.
		if (bstr.Equals("rewrite")) {
			if (app.diaStr.Contains("\n")){
				msg = app.diaStr.Substring(0, app.diaStr.IndexOf("\n"));
				s1 = app.diaStr.Substring(app.diaStr.IndexOf("\n")+1);
			} else
				msg = app.diaStr;
			mode = app.diaMod;
		}
		else {
			// A new dialog sets joy_wait to 5 and increments not_flip_cnt.
			shared_data.joy_wait = 5;
			shared_data.not_flip_cnt++;
			app.diaStr = bstr;
				app.diaMod = mode;
				msg = bstr;
		}
		// k grows from KEY_DIR_4 only when diaSubStr is non-empty. That change is what triggers
		// drawing diaSubStr one KEY_DIR_4 step below the message.
		k = KEY_DIR_4;
		if (app.diaSubStr.Length > 0)
			k += KEY_DIR_4;

		// In phase 0 the screen is cleared to black, the gauge is drawn if requested, and the text
		// is centred on the wider of the message and diaSubStr.
		if (shared_data.gamPha == 0){
			shared_data.sys_2d_ofs_x = 0;
			shared_data.sys_2d_ofs_y = 0;
			__setColor(app, 0x000000);
			_fillRect(0, 0, screen_width, screen_height);
			if(app.draw_gage_flg != 0){
				draw_gage(app,app.draw_gage_len);
				shared_data.sys_2d_ofs_x = 0;
				shared_data.sys_2d_ofs_y = 0;
			}
			wi = get_str_width(msg);
			if (k != KEY_DIR_SHARP) {
				x = get_str_width(app.diaSubStr);
				if (wi < x) wi = x;
			}

			j = (screen_width - wi) / 2;
			__setColor(app, 0xffffff);
		}else {
			// In other phases the game screen is drawn behind the box. Text starts at x 292, and
			// type 1 marks a dialog with no sub string.
			dialog_game_draw(app, 1);			// 各デモを表示
			j = 292;		//X座標
			if (app.diaSubStr.Length == 0)	type = 1;	// サブ文字がないとき
		}
		__setColor(app, 0xffffff);
		if (mode == 1) {
			// Mode 1 records the message width in cur_msg_len before drawing through
			// _code_drawString.
			app.cur_msg_len = (short)get_str_width(msg);
			_code_drawString(app, msg, 0, 0xFFFF, j, bs[(int)shared_data.dialogFlg - 1], 0, 0xFFFF);
		}else{
			if (type == 1) {		// サブ文字がないとき

				int w = get_str_width(msg);
				if (s1.Length > 0) {
					int flt = get_str_width(s1);
					if (flt > w) w = flt;
				}
				// Both lines are centred on the wider of the two in a 960-wide area. A width of
				// 400 gives x 280. The second line sits KEY_DIR_SC_UP lower.
				_drawString(msg,(960 - w) / 2,bs[shared_data.dialogFlg - 1]);
				if (s1.Length > 0)
					_drawString(s1, (960 - w) / 2, bs[(int)shared_data.dialogFlg - 1] + KEY_DIR_SC_UP);
			} else {
				_drawString(msg, j, bs[shared_data.dialogFlg - 1]);
			}
		}
		if (k != KEY_DIR_4) {
			_drawString(app.diaSubStr, j, bs[(int)shared_data.dialogFlg - 1] + KEY_DIR_4);
		}

		// The extra dia_sub_str lines are drawn in 0xFFD622 when dia_sub_str_col_num is 0, else in
		// white. They sit at y 186 + KEY_DIR_4 * (i + 2).
		if (app.dia_sub_str_col_num == 0)
			__setColor(app, 0xFFD622);
		else
			__setColor(app, 0xffffff);

		for (i = 0;i < 2;i++) {
			if (app.dia_sub_str[i].Length > 0)
				_drawString(app.dia_sub_str[i], j, 186 + KEY_DIR_4 * (i + 2));
		}

		shared_data.sys_2d_ofs_x = 240;
		shared_data.sys_2d_ofs_y = 0;

	}

	/// <summary>
	/// Draws the game behind a dialog. The map controls are redrawn only in phase KEY_DIR_1 with
	/// map_rewrite_flg set, cptDrw bit KEY_DIR_4 clear, and mnuFlg 0 or KEY_DIR_20. The menu flag
	/// is ORed into cptDrw, bit 4096 is added when scr_hensu[303] is set, and cock_disp runs at
	/// offset (240, 0).
	/// </summary>
	private void dialog_game_draw(GameLib app, int mode) {
		if (shared_data.gamPha == KEY_DIR_1 &&
			app.map_rewrite_flg != 0 &&
			(app.cptDrw & KEY_DIR_4) == 0) {
			shared_data.sys_2d_ofs_x = 240;
			shared_data.sys_2d_ofs_y = 0;

			if ((app.cptDrw & KEY_DIR_4) == 0) {
				if (shared_data.mnuFlg == KEY_DIR_20 || shared_data.mnuFlg == 0) {
					v2_ctrl_draw(app);
				}
			}

			shared_data.sys_2d_ofs_x = 0;
			shared_data.sys_2d_ofs_y = 0;
		}
		if (shared_data.mnuFlg != 0) {
			app.cptDrw |= shared_data.mnuFlg;
		}
		if (app.scr_hensu[303] != 0) {
			app.cptDrw |= 4096;
		}

		shared_data.sys_2d_ofs_x = 240;
		shared_data.sys_2d_ofs_y = 0;

		cock_disp(app);

		// Only mode 1 counts diaTim and leaves the offset at (0, 0). Mode 0, from
		// memo_dialog_mode_ctrl, leaves it at (240, 0).
		if (mode == 1) {
			shared_data.sys_2d_ofs_x = 240;
			shared_data.sys_2d_ofs_y = 0;
			shared_data.sys_2d_ofs_x = 0;
			shared_data.sys_2d_ofs_y = 0;

			app.diaTim++;
		}
	}

	/// <summary>
	/// Queues a memo dialog in frame 2 and stores its lines and mode for memo_dialog, which draws
	/// it later. It sets the same joy_wait and not_flip_cnt as a new plain dialog.
	/// </summary>
	private void memo_dialog_req(GameLib app, string[] str, int mode) {
		shared_data.dialogFlg = 2;			// 枠2 左側
		app.memo_dialog_str = str;
		app.memo_dialog_mode = (short)mode;
		shared_data.joy_wait = 5;
		shared_data.not_flip_cnt++;
	}

	private void memo_dialog(GameLib app) {

		memo_dialog_mode_ctrl( app, app.memo_dialog_mode );

		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		int i, x, y;
		int	cont_sx = 560, cont_sy = 400;

		// The 560 by 400 box is centred on 960 by 640, giving (200, 120).
		x = (960 - cont_sx) / 2;
		y = (640 - cont_sy) / 2;

		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;

		__setColor(app, 0xffffff);
		int dx = x + gameSystem.KEY_DIR_28;
		int dy = y + 80;
		int dg = gameSystem.KEY_DIR_6;
		// Lines are drawn from (x + KEY_DIR_28, y + 80), KEY_DIR_6 apart. Drawing stops at the
		// first null entry, so the array passed to memo_dialog_req must contain a null after its
		// last line.
		for (i = 0; app.memo_dialog_str[i] != null; i++) {
			app.cur_msg_len=(short)get_str_width(app.memo_dialog_str[i]);
			_code_drawString(app, app.memo_dialog_str[i], 0, 0xFFFF, dx, dy + dg * i, 0, 0xFFFF);
		}

		dx = x + cont_sx - 80;
		dy = y + cont_sy - 80;

		app.diaTim++;
	}


	/// <summary>
	/// Ignores mode and draws the game behind the memo with dialog_game_draw in mode 0, so diaTim
	/// is counted only by memo_dialog itself.
	/// </summary>
	private void memo_dialog_mode_ctrl( GameLib app, int mode ){
			dialog_game_draw( app, 0 );
	}




	/* ====================================================
			マップワーク操作プログラム
			├マップワーク作成/取得
			├マップ高さデータ取得
			├マップ停止座標データ取得
			└マップ占有ポインタテーブル取得
	   ====================================================
	*/

	private int gctrl_map_idx_get(GameLib app, int map_no, int pla_no) {

		// The flat place number is the sum of place counts of all earlier maps plus pla_no,
		// counting at most 32 maps. With map_pla_cnt_tbl {1,1}, map 1 place 0 gives 1.
		int  i,idx;

		idx=0;
		for(i=0;i<map_no;i++){
			if(i >= 32)	break;
			idx += map_pla_cnt_tbl[i];
		}
		idx += pla_no;

		return idx;
    }

	private void gctrl_map_stop_get(GameLib app, int map_no, int pla_no) {
		int i,j,idx,dimp;

		// Type 2 holds a count byte, then four 2-byte values per stop rectangle (left, top, right,
		// bottom) in tiles. Each value is multiplied by 60 into pixels, so 10 becomes 600.
		dimp = map_data_read(app, 2, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);

		app.map_stop_no = (sbyte)pla_no;
		app.scr_stop_cnt = 0;

		if(dimp > 0){
			app.scr_stop_cnt = app.any_buff[0];
			if(app.scr_stop_cnt <= KEY_DIR_ANA_ALL){
				idx = 1;
				for(i=0;i<app.scr_stop_cnt;i++){
					for(j=0;j<4;j++){
						app.scr_stop[i][j] = (short)bdat_get(app, app.any_buff, idx, 2);
						app.scr_stop[i][j] *= 60;
						idx += 2;
					}
				}
			}
		}

		// -1 means no stop rectangle has been chosen yet. The set functions below choose one.
		app.scr_stop_idx = -1;
	}

	/// <summary>
	/// Picks the first stop rectangle that holds (x, y), with left and top inclusive and right and
	/// bottom exclusive. Index 0 is used when none matches.
	/// </summary>
	private void gctrl_map_stop_set_sub(GameLib app, short x, short y) {
		int i;

		app.scr_stop_idx = 0;

		for (i = 0; i < app.scr_stop_cnt; i++){
			if( (x >= app.scr_stop[i][0]) && (x < app.scr_stop[i][2])){
				if( (y >= app.scr_stop[i][1]) && (y < app.scr_stop[i][3])){
					app.scr_stop_idx = (int)i;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Works like gctrl_map_stop_set_sub, but also copies the matched rectangle into the scroll
	/// limits.
	/// </summary>
	private void gctrl_map_stop_set(GameLib app, short x, short y) {
		int i;

		app.scr_stop_idx = 0;
		for (i = 0; i < app.scr_stop_cnt; i++){
			if( (x >= app.scr_stop[i][0]) && (x < app.scr_stop[i][2])){
				if( (y >= app.scr_stop[i][1]) && (y < app.scr_stop[i][3])){
					app.scr_stop_idx = i;
					app.scr_min_x    = app.scr_stop[i][0];
					app.scr_min_y    = app.scr_stop[i][1];
					app.scr_max_x    = app.scr_stop[i][2];
					app.scr_max_y    = app.scr_stop[i][3];
					break;
				}
			}
		}
		// With no match, the scroll limits cover the whole map in pixels. A 100 by 80 tile map
		// gives 6000 by 4800.
		if (i >= app.scr_stop_cnt) {
			app.scr_min_x = app.scr_min_y = 0;
			app.scr_max_x = app.map_size_x * 60;
			app.scr_max_y = app.map_size_y * 60;
		}
	}


	private void gctrl_map_worp_get(GameLib app, int map_no, int pla_no) {
	    int i, j, dimp, dat_idx, tbl_idx;

		// Type 3 holds a count byte (at most 100 are read), then 11 bytes per warp. Each byte goes
		// to the map_worp slot named by worp_data_get_tbl.
		dimp = map_data_read(app, 3, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);

		app.map_worp_make_flg = 0;
		app.map_worp_cnt      = 0;

		if(dimp > 0){
			app.map_worp_cnt = app.any_buff[0];
			if(app.map_worp_cnt <= 100){
				dat_idx = 1;
				for(i=0;i<app.map_worp_cnt;i++){
					for(j=0;j<11;j++){
						tbl_idx = (int)worp_data_get_tbl[j];
						if(tbl_idx >= 0){
							app.map_worp[i][tbl_idx] = app.any_buff[dat_idx];
							tbl_idx++;
						}
						dat_idx++;
					}
				}
			}
		}
	}

	// マップ高さ取得
	private void gctrl_map_height_get(GameLib app, int map_no, int pla_no) {
	    int		x, y, i;
		int		dimp  = 0, i_idx = 0;
		int      dat,idx = 0,bit = 0;
		int		size_x = 0, size_y = 0;


		i_idx = 0;
		// The read is retried up to KEY_DIR_ANA_ALL times while map_data_read answers 0. If it
		// never succeeds, the size stays 0 and no heights are written.
		while((dimp == 0) && (i_idx < KEY_DIR_ANA_ALL)){
			dimp = map_data_read(app, 5, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);

			if(dimp > 0){
				size_x = (int)app.any_buff[0] & 0xff;
				size_y = (int)app.any_buff[1] & 0xff;
			}else{										// てすと
				i_idx++;
			}
		}

		dat = 0;
		idx = 2;
		bit = 0;
		for(y=0;y<size_y;y++){
			for(x=0;x<size_x;x++) {
				// Heights are 4 bits each, two per byte, high half first. The bit counter is not
				// reset per row, so packing runs straight on across rows. A byte 0x30 yields 3 and
				// then 0.
				if((bit & 1) == 0){
					dat = (int)app.any_buff[idx++] & 0xff;
					i = dat >> 4;
				}else{
					i = dat & 0x0f;
				}
				bit++;

				// A stored height of 0 is kept as 14, so the 0x30 example gives 3 and 14.
				if(i == 0)	i = 14;
				app.map_dat_height[x][y] = (sbyte)i;
			}
		}
	}

	// 敵出現エリア取得
	// Type 4 holds the width and height (bytes 0 and 2), then one signed byte a cell, row by row: the
	// encounter area (a row of map_monster_group_tbl), or -1 for none. With no file there is none.
	private void map_emy_tbl_get(GameLib app, int map_no, int pla_no) {
		int x, y, dimp, idx = 4;
		int size_x = 0, size_y = 0;

		app.map_emy_flg = 0;
		dimp = map_data_read(app, 4, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		// The header needs more than 4 bytes. Otherwise the size stays 0 and every cell becomes
		// -1.
		if(dimp > 4){
			size_x = (int)app.any_buff[0] & 0xff;
			size_y = (int)app.any_buff[2] & 0xff;
		}
		// The whole 250 by 250 array is reset each load. Cells outside the file's size stay -1,
		// and map_emy_flg is set only if some cell holds an area of 0 or more.
		for(y=0;y<250;y++){
			for(x=0;x<250;x++){
				app.map_emy_data[x][y] = -1;
				if(x < size_x && y < size_y){
					app.map_emy_data[x][y] = app.any_buff[idx + y * size_x + x];
					if(app.map_emy_data[x][y] >= 0)	app.map_emy_flg = 1;
				}
			}
		}
	}
	// 重ねパーツ取得
	// Type 1 is laid out as type 4: one byte a cell, 0xff for none, else the overlay part (drawn as
	// pattern 1230 + the low 6 bits). Its walk value comes through chgWlk as the tiles' does. Read
	// after gctrl_map_ptn_tbl_get, which sets chgWlk.
	private void map_ex_ptn_tbl_get(GameLib app, int map_no, int pla_no) {
		int x, y, dimp, idx = 4;
		int size_x = 0, size_y = 0;

		dimp = map_data_read(app, 1, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		// map_data_read answers 1 without reading when the place has no file.
		if(dimp > 4){
			size_x = (int)app.any_buff[0] & 0xff;
			size_y = (int)app.any_buff[2] & 0xff;
		}
		for(y=0;y<250;y++){
			for(x=0;x<250;x++){
				app.map_ex_data[x][y] = -1;
				// Cells without an overlay keep walk value 0. An overlay's byte is read unsigned
				// as the chgWlk index.
				app.map_ex_data_hit[x][y] = 0;
				if(x < size_x && y < size_y){
					app.map_ex_data[x][y] = app.any_buff[idx + y * size_x + x];
					if(app.map_ex_data[x][y] != -1)	app.map_ex_data_hit[x][y] = app.chgWlk[app.map_ex_data[x][y] & 0xff];
				}
			}
		}
	}

	// マップ情報を変換テーブルに入れる
	private void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no) {
		int x, y, dimp = 0, iidx = 0, idx = 0;

		iidx = 0;
		// Type 0 is read with the same retry as the height loader. Bytes 0 and 2 give the width
		// and height in tiles.
		while((dimp == 0) && (iidx < KEY_DIR_ANA_ALL)){
			dimp = map_data_read(app, 0, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if(dimp > 0){
				app.map_size_x = (short)((int)app.any_buff[0] & 0xff);
				app.map_size_y = (short)((int)app.any_buff[2] & 0xff);
			}else{										// てすと
				iidx++;
			}
		}

		idx = 4;
		for (y = 0; y < app.map_size_y; y++) {
			for (x = 0; x < app.map_size_x; x++) {
				// Each cell is a 2-byte tile number, low byte first, starting at offset 4. Bytes
				// 0x2A 0x01 give 0x012A = 298.
				app.map_data_put[x][y] = (app.any_buff[idx + 1] & 0xff) << 8 | (app.any_buff[idx] & 0xff);


				// 0xffff marks an empty cell, which takes the attribute of slot 599. Any other
				// tile takes its own chgWlk entry.
				if (app.map_data_put[x][y] == 0xffff) {
					app.map_data[x][y] = app.chgWlk[599];
				}
				else {
					app.map_data[x][y] = app.chgWlk[app.map_data_put[x][y]];
				}
				idx += 2;
			}
		}
	}


	private int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no) {

		int i,no;

		no = map_no;

		// The key packs the place into the low two bits. Map 1 place 2 gives 6. With only the -1
		// terminator in the table, map_no is returned unchanged.
		int chk = (map_no << 2) | pla_no;

		for(i=0;this.map_file_chg_tbl[i][0] != -1;i++){
			if(chk == this.map_file_chg_tbl[i][0]){
				no = (int)this.map_file_chg_tbl[i][1];
				break;
			}
		}

		return no;
	}

    //マップ描画命令
	private void gctrl_map_png_set(GameLib app, int map_no, int pla_no) {
		// Prepares a map load. It reads the attribute file into chgWlk and gives every tile of
		// each listed attribute a running number. It records the last number of each attribute in
		// atrWlk, fills gaps, and loads the tile and map pictures. sys_flag_3gs is zeroed while
		// this runs and restored at the end.
		game_q_save_wait=3;
		int	idx;
		int	i, j, k, l;
		int map_fil_no;
		int sys_chk_sys = shared_data.sys_flag_3gs;

		// アトリビュートファイル描画準備
		app.scr_loop_flg = 0;
		// Only map 0 sets scr_loop_flg.
		if(map_no == 0){
			app.scr_loop_flg = 1;
		}

		shared_data.sys_flag_3gs = 0;
		shared_data.sys_spc_col_flg = 2;

		mini_map_wait = 0;
		kumo_stop     = 0;
		
		//[ｔａｌｋ]
		if(app.gchr_talk_id != -1){
			// An active talk is released before the new map loads.
			app.gchr_talk_flg[app.gchr_talk_id] = -1;		//EvTalk解放　	
			app.gchr_talk_id = -1;	
		}
		
		map_fil_no = map_file_tbl_idx_get(app, map_no, pla_no);
		idx = 0;

		app.map_png_num = (sbyte)map_fil_no;

		Iimage_free( KEY_DIR_ANA_ALL );

		short[] tkn_tbl = {
				gameSystem.KEY_DIR_11,0,2,gameSystem.KEY_DIR_9,3,4,5,6,7,1,
				gameSystem.KEY_DIR_8,gameSystem.KEY_DIR_10,8,9,10,11,gameSystem.KEY_DIR_0,gameSystem.KEY_DIR_1,14,gameSystem.KEY_DIR_3,gameSystem.KEY_DIR_4,gameSystem.KEY_DIR_5,gameSystem.KEY_DIR_6,gameSystem.KEY_DIR_7,-1
		};

		int max = 0;
		// When the attribute file is missing, img_no is -1, chgWlk stays all -1, and no tile gets
		// a number below.
		int img_no = file_cash_set(this.map_atr_file_table[map_fil_no][0]);
		sbyte[] buff = null;
		if(img_no != -1){
			max  = file_cash_size_get(img_no);
			buff = file_cash_buff_get(img_no);
		}

		app.chgWlkCnt = 0;
		for (i = 0; i < 600; i++) {
			app.atrWlk[i]    = 0;
			app.atrWlkCnt[i] = 0;
			app.chgWlk[i]    = -1;

			if(img_no != -1){
				// バッファの中身を格納するよ
				if(i < (max - 123)){
					app.chgWlk[app.chgWlkCnt] = (short)((int)buff[i + 123] & 0xff);
					app.chgWlkCnt++;
				}
			}
		}

		int ttyp = 0;
		int _idx;
		int tidx = 0;

		i = 0;
		// For each attribute k in tkn_tbl order, every slot holding k or k + 34 takes the next
		// running number with bit 15 set, so later passes cannot match it again. If earlier types
		// used numbers 0 to 2, two slots of k take 3 and 4, giving atrWlk[k] 4 and atrWlkCnt[k] 2.
		while(tkn_tbl[i] != -1){
			k = tkn_tbl[i];
			ttyp = k + 34;
			j = 0;
			_idx = -1;
			app.atrWlk[k]    = 0;
			app.atrWlkCnt[k] = 0;
			for (l = 0; l < 600; l++) {
				if((app.chgWlk[l] == k) || (app.chgWlk[l] == ttyp)){
					// The first time KEY_DIR_8 matches, atrWlk[1] is set to the current number,
					// provided it is still 0 and at least one number has been given out.
					if((k == gameSystem.KEY_DIR_8) && (app.atrWlk[1] == 0) && (tidx > 0)){
						app.atrWlk[1] = (short)tidx;
					}

					if(_idx == -1)	_idx = tidx;

					if(app.chgWlk[l] == ttyp){		//キャラとして認識するということで、キャラの絵があることに対して、キャラがないのに絵があるのは間違えている
						// Slots that held k + 34 also keep bit 0x4000 after bit 15 is dropped
						// below.
						app.chgWlk[l] = (short)(tidx | 0x8000 | 0x4000);
					}else{
						app.chgWlk[l] = (short)(tidx | 0x8000);
					}
					tidx++;
					j++;
				}
			}

			if(j > 0){
				switch(k){
				// Type 23 records its first number in atrWlkStiStart and one past its last in
				// atrWlk. Every other type records its last number.
				case 23:							// 通常ワーク
					app.atrWlkStiStart = (short)_idx;
					app.atrWlk[k] = (short)tidx;	// 最後のポインタ
					break;
				case 22:
				case 13:
					app.atrWlk[k] = (short)(tidx - 1);
					break;
				case 20:			// 右向き、左向き、上向き障害物
				case 21:
				case 1:
				case 17:
					app.atrWlk[k] = (short)(tidx - 1);
					break;
				case 8:			// 左側積み木
				case 9:
				case 10:
				case 11:
					app.atrWlk[k] = (short)(tidx - 1);
					break;
				case 19:			// 右向きBL
					app.atrWlk[k] = (short)(tidx - 1);
					break;
				default:
					app.atrWlk[k]    = (short)(tidx - 1);
					break;
				}
				app.atrWlkCnt[k] = (short)j;
			}else{

				// A KEY_DIR_10 with no tiles still gets the next unused number, which seeds the
				// gap filling further down.
				if(k == gameSystem.KEY_DIR_10){
					if(_idx != -1){
						app.atrWlk[k] = (short)_idx;
					}else{
						app.atrWlk[k] = (short)tidx;
					}
				}
			}
			i++;
		}
		// Zero entries fall back through a chain. KEY_DIR_9 takes atrWlk[3] - 1, then atrWlk[7],
		// then 599. KEY_DIR_8 takes atrWlk[7], then KEY_DIR_9. Entry 1 takes KEY_DIR_8, or entry 0
		// if that is 599, and entry 2 takes entry 1.
		if(app.atrWlk[gameSystem.KEY_DIR_9] == 0){
			app.atrWlk[gameSystem.KEY_DIR_9] = (short)(app.atrWlk[3] - 1);
			if(app.atrWlk[gameSystem.KEY_DIR_9] <= 0){
				app.atrWlk[gameSystem.KEY_DIR_9] = app.atrWlk[7];
				if(app.atrWlk[gameSystem.KEY_DIR_9] == 0){
					app.atrWlk[gameSystem.KEY_DIR_9] = 599;
				}
			}
		}
		if(app.atrWlk[gameSystem.KEY_DIR_8] == 0){
			app.atrWlk[gameSystem.KEY_DIR_8] = app.atrWlk[7];
			if(app.atrWlk[gameSystem.KEY_DIR_8] == 0){
				app.atrWlk[gameSystem.KEY_DIR_8] = app.atrWlk[gameSystem.KEY_DIR_9];
			}
		}
		if(app.atrWlk[1] == 0){
			app.atrWlk[1] = app.atrWlk[gameSystem.KEY_DIR_8];
			if(app.atrWlk[1] == 599){
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		if(app.atrWlk[2] == 0){
			app.atrWlk[2] = app.atrWlk[1];
		}
		// キャラの位置を判定した時の上位ビットを落とします
		for (i = 0; i < 600; i++) {
			// Drops bit 15 from numbered slots, leaving the running number plus any 0x4000 flag.
			// Unnumbered slots stay -1.
			if((app.chgWlk[i] != -1) && ( (app.chgWlk[i] & 0x8000) != 0 ) ){
				app.chgWlk[i] &= 0x7fff;
			}
		}

		// 縦壁がない場合、横壁のナンバーを縦壁にしてあげる
		if(app.atrWlk[gameSystem.KEY_DIR_0] > app.atrWlk[gameSystem.KEY_DIR_3]){
			// When the KEY_DIR_0 number exceeds the KEY_DIR_3 number, any zero among KEY_DIR_0 to
			// KEY_DIR_3 takes the largest of them.
			short max_num =-1,_i;
			for(_i=gameSystem.KEY_DIR_0;_i <= gameSystem.KEY_DIR_3;_i++){
				if(max_num < app.atrWlk[_i]){
					max_num = app.atrWlk[_i];
				}
			}
			for(_i=gameSystem.KEY_DIR_0;_i <= gameSystem.KEY_DIR_3;_i++){
				if(app.atrWlk[_i] == 0){
					app.atrWlk[_i] = max_num;
				}
			}
		}

		// 障害物がない場合、地面壁のナンバーを障害物にしてあげる
		short max_num2 = (short)(app.atrWlk[gameSystem.KEY_DIR_10] + 1);
		// Walking from 8 to KEY_DIR_7, each zero entry takes the last non-zero entry before it.
		// The first zeros take atrWlk[KEY_DIR_10] + 1.
		for(short _i=8;_i <= gameSystem.KEY_DIR_7;_i++){
			if(app.atrWlk[_i] == 0){
				app.atrWlk[_i] = max_num2;
			}else{
				max_num2 = app.atrWlk[_i];
			}
		}

		// アトリビュートチェック制御用に、パターン数を算出しておく
		app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
		// Three group sizes are summed from atrWlkCnt for attribute checks: slots 8 to 11, the
		// KEY_DIR_0/KEY_DIR_1/14/KEY_DIR_3 group, and KEY_DIR_4 to KEY_DIR_7.
		app.atrCnt_L_hit     = app.atrWlkCnt[gameSystem.KEY_DIR_0] + app.atrWlkCnt[gameSystem.KEY_DIR_1] + app.atrWlkCnt[14] + app.atrWlkCnt[gameSystem.KEY_DIR_3];
		app.atrCnt_blk_hit   = app.atrWlkCnt[gameSystem.KEY_DIR_4] + app.atrWlkCnt[gameSystem.KEY_DIR_5] + app.atrWlkCnt[gameSystem.KEY_DIR_6] + app.atrWlkCnt[gameSystem.KEY_DIR_7];


		// The tile picture (column 2) goes into KEY_DIR_ANA_ALL2 for drawImageMapUP. The map
		// picture (column 1) goes into KEY_DIR_ANA_ALL, which was freed above, for drawImageMap
		// and drawImageMapSml.
		Iimage_free( KEY_DIR_ANA_ALL2 );

		// 絵
		image_set_png(app, map_atr_file_table[map_fil_no][2 + idx], KEY_DIR_ANA_ALL2);

		// 地図
		image_set_png(app, map_atr_file_table[map_fil_no][1 + idx], KEY_DIR_ANA_ALL);

		// The drawing functions take 17 tiles per texture row when locating a tile in the
		// pictures.
		app.map_haba = 17;

		shared_data.sys_flag_3gs = sys_chk_sys;
		shared_data.sys_spc_col_flg = 0;
	}
}
