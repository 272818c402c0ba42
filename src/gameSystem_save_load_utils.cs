using UnityEngine;

public partial class gameSystem{
	// Per character: level, the three element slots (872..874), the first weapon, armour and accessory (-1 none), seven first skills (-1 none).
	short[][] ini_ply_data = {
		new short[] { 1, 0, 1, 2, -1, -1, -1, 0, 1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[] { 1, 0, 1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
	};
	// Per character: the starting skill level of each of its three elements (an index into ply_next_skill_lv).
	short[][] ini_zoku_data = {
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
		new short[] { 1, 1, 1 },
	};
	static string[][] opt_dat_str = {	// the Japanese twin of e_opt_dat_str; row 10 also names the difficulty in a save summary
		null, null, null, new string[] { "実行" }, new string[] { "表示しない", "表示する", "大きく表示" }, new string[] { "設定" },
		new string[] { "ON", "OFF" }, new string[] { "ピンチ", "ボタン" }, new string[] { "OFF", "ON" }, new string[] { "実行" }, new string[] { "NORMAL", "EASY" },
	};

  void btl_end_fbx_mov(GameLib app){

	// Lowers every fighter by 60 on Y. btl_end_fbx_mov_reset uses the same targets without the
	// offset, so the two must stay in step.
	M_postTranslate2(KEY_DIR_15 , 0.0f, -60.0f, 0.0f);
	for( int i = 0 ; i < shared_data.btl_ply_max ; i++ ){
		// Only visible party members are moved. Their node number comes from the party seat in
		// scr_hensu[269+i].
		if(app.btl_chr_alpha[i] != 0) {
			M_postTranslate2(0 + app.scr_hensu[269+i], app.btl_chr_pos_dat[i ,0],app.btl_chr_pos_dat[i ,1]-60.0f,	app.btl_chr_pos_dat[i ,2] + shared_data.btl_chr_pos[i]*0.5f );
		}
	}
	for( int i = shared_data.btl_ply_max ; i < app.btl_chr_max ; i++ ){
		// Enemies use node 8 onward, one node per enemy index.
		M_postTranslate2(	 8 + i - shared_data.btl_ply_max,	emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 0 ), emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 1 )-60.0f, emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 2 )+app.btl_chr_pos_ofsz[i] );
		if( 0<(app.monster_dat_tbl[ i-shared_data.btl_ply_max ][ KEY_DIR_5 ] & SYS_KEY_BUTTON_ON)
					 && app.btl_emy_no[ i-shared_data.btl_ply_max ] >= 144  ){
			if( !app.takara_op_end ){
				M_postTranslate2(KEY_DIR_1,	emy_pos_get(app, i, shared_data.btl_chr_area[i]-4, 0 ), emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 1 )-60.0f,	emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 2 ) +app.btl_chr_pos_ofsz[i]);
			}
		}
	}
	
  }
  
  void btl_end_fbx_mov_reset(GameLib app){

	M_postTranslate2(KEY_DIR_15 , 0.0f, 0.0f, 0.0f);
	for( int i = 0 ; i < shared_data.btl_ply_max ; i++ ){
		if(app.btl_chr_alpha[i] != 0) {
			M_postTranslate2(0 + app.scr_hensu[269+i], app.btl_chr_pos_dat[i ,0],app.btl_chr_pos_dat[i ,1],	app.btl_chr_pos_dat[i ,2] + shared_data.btl_chr_pos[i]*0.5f );
		}
	}
	for( int i = shared_data.btl_ply_max ; i < app.btl_chr_max ; i++ ){
		M_postTranslate2(	 8 + i - shared_data.btl_ply_max,	emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 0 ), emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 1 )	, emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 2 )+app.btl_chr_pos_ofsz[i] );
		if( 0<(app.monster_dat_tbl[ i-shared_data.btl_ply_max ][ KEY_DIR_5 ] & SYS_KEY_BUTTON_ON)
					 && app.btl_emy_no[ i-shared_data.btl_ply_max ] >= 144  ){
			if( !app.takara_op_end ){
				M_postTranslate2(KEY_DIR_1,	emy_pos_get(app, i, shared_data.btl_chr_area[i]-4, 0 ), emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 1 ),	emy_pos_get(app,	 i, shared_data.btl_chr_area[i]-4, 2 ) +app.btl_chr_pos_ofsz[i]);
			}
		}
	}
	
  }

  void load_set(GameLib app, bool qflg){

	app.fldNum=-1;
	app.plaNum=-1;
	app.continue_flg=1;
	shared_data.gamPha=11;
	
	app.mini_map_pos = 255;
	app.mini_map_wait = 0;

	// Snapshot of flags and variables right after loading. clear_save_make restores from it, so it
	// must precede any change below.
	for(int i=0;i<2000;i++)	app.mem_flg[i]=app.scr_flg[i];
	for(int i=0;i<2000;i++)	app.mem_hensu[i]=app.scr_hensu[i];

	app.sftKeyChg=0;
	app.btl_jump = app.title_jump = 0;
	app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
	app.startGameTime = currentTimeMillis();
	app.suspendTime = 0;
	app.map_name_idx=-1;
	app.map_name_cancel=0;
	app.battle_flg=false;

	if( !qflg ){
		// Only a normal load stores the chosen slot and writes the 256-byte system block.
		shared_data.sys_save[ 4 ] = (sbyte)app.menu_sel;
		data_idx_save(app, shared_data.sys_save, 0,0,256);
		if(app.bk_gamPha == KEY_DIR_22) app.bk_gamPha = KEY_DIR_9;
	}
	shared_data.sys_save[KEY_DIR_13]=app.scr_flg[140];
	app.keep_data_chk_start=1;
	app.debComIdx=0;

  }

  int soft_all_chg_chk(GameLib app){
	int flg=0;
	if( app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg ) flg++;
	if( app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2 ) flg++;
	// Returns 1 only when both soft keys have a pending change. A value of -1 means that key has
	// no change.
	if(flg>1)	return 1;
	return 0;

  }
    void dialog(GameLib app, string bstr){

	string str=string.Empty;
	int i,x,w,h,v,ff;
	int hasSubFlg = 0;
	int[] sy= {260,260,260};
	int syofs = 0;
	int col = 16777215;
	if( shared_data.dialogFlg == 0 ) {
		app.now_not_flip_flg = true;
		shared_data.dialogFlg = 1;
	}
				_setSoftLabel(app,1,string.Empty);
				_setSoftLabel(app,0,string.Empty);
	if(bstr =="rewrite") {
		str = app.diaStr;
		app.dialog_disp_flg = 1;
	} else {
		// Any text other than "rewrite" is only stored. Drawing happens on a later "rewrite" call.
		app.diaStr = bstr;
		return;
	}
	v = KEY_DIR_4;
	if(app.diaSubStr.Length>0) v += KEY_DIR_4;
	if(shared_data.gamPha==0) {
		__setColor( app ,0);
		_fillRect(0,0,960,640);
		if(app.draw_gage_flg != 0) {
			draw_gage( app,app.draw_gage_len);
		}
		w = get_str_width( str );
		if( v != KEY_DIR_12 ) {
			h = get_str_width( app.diaSubStr );
			if( w < h ) w = h;
		}
		// On the black full screen the text is centred on the wider of the two lines.
		x = (960 - w)/2;
		__setColor( app , 16777215);
	} else {
		if(shared_data.gamPha==KEY_DIR_1) gctrl_v2_ctrl_draw(app);
		if(shared_data.mnuFlg!=0) app.cptDrw |= shared_data.mnuFlg;
		if(app.scr_hensu[301]!=0) select_shop_item(app, app.scr_hensu[301]);
		cock_disp(app);
		str_canvas_flush();
		if( shared_data.dialogFlg == 1 ) {
			window_draw3(app, 80, 160, 800, 240, 8);
			draw_ptn(app, 196, 790, 328+ app.diaTim/4%5);
			x = 480;
			hasSubFlg = 1;
		} else if( shared_data.dialogFlg == 2 ) {
			window_draw3(app, 80, 160, 800, 240, 8);
			draw_ptn(app, 196, 790, 328+ app.diaTim/4%5);
			x = 480;
			hasSubFlg = 1;
			col = 16711680;
			sys_key_req(KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2);
		} else {
			window_draw3(app, 80, 160, 800, 240, 8);
			draw_ptn(app, 196, 790, 328+ app.diaTim/4%5);
			x = 70;
			hasSubFlg = 0;
			sys_key_req(KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2);
		}
		app.diaTim++;
	}
	setFont(0,KEY_DIR_24);
	__setColor(app,col);
	// sy is indexed by dialogFlg-1, so dialogFlg must be 1..3 here.
	drawString_sub(app,str,x,sy[shared_data.dialogFlg-1]+syofs,hasSubFlg);
	
	if( v == KEY_DIR_4 ) {

	} else {
		drawString_sub(app, app.diaSubStr, x,sy[shared_data.dialogFlg-1]+KEY_DIR_24,hasSubFlg);
	}
	if( app.dia_sub_str_col_num == 0 ) {
		__setColor(app,  0xffd622);
	} else {
		__setColor(app,16777215);
	}
	for(i=0;i<2;i++){
		if(app.dia_sub_str[i].Length > 0) {
			drawString_sub(app, app.dia_sub_str[i], x, sy[shared_data.dialogFlg-1]+(i+2)*KEY_DIR_24,hasSubFlg);
		}
	}
	// Restores the default font size for later drawing.
	setFont(0,KEY_DIR_12);

  }

  void game_data_init(GameLib app){
	int i;
	app.plyIdx=0;
	for(i=0;i<2000;i++) app.scr_flg[i]=0;
	for(i=0;i<2000;i++) app.scr_hensu[i]=0;
	sint_set(app,app.scr_hensu, 308,300);
	for(i=0;i<8;i++){
		app.scr_hensu[738+i] = ini_ply_data[i][0];
		app.scr_hensu[514+i] = -1;
		app.scr_hensu[522+i] = -1;
		app.scr_hensu[530+i] = -1;
		app.scr_hensu[466+i] = -1;
		app.scr_hensu[872+i*3] = ini_ply_data[i][1];
		app.scr_hensu[873+i*3] = ini_ply_data[i][2];
		app.scr_hensu[874+i*3] = ini_ply_data[i][3];
		app.scr_hensu[538+i] = 0;
		app.scr_hensu[800+i] = 400;//体技法
		app.scr_hensu[984+i]=0;
		app.scr_hensu[992+i]=0;
		lvup_dat_set(app,i,2);
		// A negative initial equipment entry means nothing is equipped.
		if( ini_ply_data[i][4]>=0 )item_soubi(app,0,-1,i,ini_ply_data[i][4],0);
		if( ini_ply_data[i][5]>=0 )item_soubi(app,1,-1,i,ini_ply_data[i][5],0);
		if( ini_ply_data[i][6]>=0 )item_soubi(app,2,-1,i,ini_ply_data[i][6],0);
		//skill Setting
		int j=0;
		// Runs from 7 to KEY_DIR_1 inclusive. Negative entries mean no skill and are skipped.
		for(j=7;j<=KEY_DIR_1;j++){
			if( ini_ply_data[i][j]>=0 ) sint_bit_set(app,app.scr_hensu, 602 + i*KEY_DIR_3, KEY_DIR_3 , ini_ply_data[i][j]+1 ,1);
		}
		app.scr_hensu[394+i]=(short)(app.scr_hensu[402+i]+app.scr_hensu[546+i]+app.scr_hensu[722+i]);//ATK
		app.scr_hensu[410+i]=(short)(app.scr_hensu[418+i]+app.scr_hensu[554+i]+app.scr_hensu[730+i]);//DEP

		//lv2の戦闘終了時のLVUPの経験値
		int []tmp = { 896,904, 912};
		for(j=0;j<3;j++){
			app.scr_hensu[tmp[j] + i] = ini_zoku_data[i][j];
			app.scr_hensu[426 +i+j*8]= ply_next_skill_lv[app.scr_hensu[tmp[j] +i]];
		}

		//起床の値
		app.scr_hensu[1013+i]=2;

	}
	app.scr_hensu[275]=9999;//WalkPoint
	app.scr_hensu[293]=9999;
	app.scr_hensu[299]=0;
	app.scr_flg[140]=0;
	// sys_save[KEY_DIR_13] mirrors scr_flg[140] and is written at once with the system block.
	shared_data.sys_save[KEY_DIR_13]=app.scr_flg[140];
	data_idx_save(app, shared_data.sys_save, 0,0,256);
	app.scr_hensu[260]=1;
	app.scr_hensu[1114]=app.scr_hensu[260]; 
	sint_bit_set(app,app.scr_hensu, 312, 3, 1 ,1);
	// Party seats 269..274 start empty (-1), and seat 0 holds character 0.
	for(i=0;i<6;i++) app.scr_hensu[269+i]=-1;
	app.scr_hensu[269] = 0;

	app.encounter_init_flg = 1;
	app.scr_hensu[88]=99;
	app.scr_hensu[258]=-1;
	app.scr_hensu[98]=-1;
	app.scr_hensu[393]=0;
	app.scr_hensu[762]=101;
	app.scr_hensu[1000] = 0;
	// The first items: three herbs, a warp wing, a sword and an armour (counts at scr_flg 590 + item id).
	app.scr_flg[590]=3; app.scr_flg[591]=1; app.scr_flg[660]=1; app.scr_flg[780]=1;

	have_item_list_init(app);
	effect_work_init();

	app.scr_flg[60]=1;app.scr_flg[111]=0;
	app.keep_data_chk_start=1;
	app.ship_chk_cancel=0;
	get_kakin_event_flg(app);
	if( shared_data.crack_flg == 0 ) {
		app.scr_flg[KEY_DIR_17]=0;
	} else {
		app.scr_flg[KEY_DIR_17]=1;
	}
	app.scr_hensu[59]=0;

  }

  int save_data_info_save(GameLib app, int save_idx, short[] hensu, sbyte[] flg){

	data_idx_load_short(app,app.tmp_hensu,1,534);
	// Each slot is 89 shorts. Three slots give the 267 shorts written back below.
	int ofs=save_idx*89;
	// Bit 0 marks the slot as used. hensu[90] is stored from bit 1 upward, and the loader keeps
	// only bits 1 and 2.
	app.tmp_hensu[ofs]=(short)(1|hensu[90]<<1);
	app.tmp_hensu[ofs+1]=hensu[260];
	app.tmp_hensu[ofs+2]=hensu[284];
	// Splits hensu[285] into quotient and remainder by 60. For example, 125 is stored as 2 and 5.
	app.tmp_hensu[ofs+3]=(short)(hensu[285]/60);
	app.tmp_hensu[ofs+4]=(short)(hensu[285]%60);
	app.tmp_hensu[ofs+6]=hensu[308];
	app.tmp_hensu[ofs+7]=hensu[309];
	app.tmp_hensu[ofs+USER_KEY_BUTTON_MAX]=flg[140];
	app.tmp_hensu[ofs+5]=0;
	if( party_col_chg_chk_sub(app, hensu , 0) ) app.tmp_hensu[ofs+5]=1;
	if( party_col_chg_chk_sub(app, hensu , 1) ) app.tmp_hensu[ofs+5]|=256;
	for(int i=0;i<6;i++){
		int zok=app.tmp_hensu[ofs+8+i]=hensu[269+i];
		// A party entry of -1 is an empty seat, and its stat words are left as loaded.
		if(zok >=0 ){
			app.tmp_hensu[ofs+KEY_DIR_4+i]=hensu[738+zok];
			app.tmp_hensu[ofs+KEY_DIR_12+i]=hensu[394+zok];
			app.tmp_hensu[ofs+KEY_DIR_20+i]=hensu[410+zok];
			app.tmp_hensu[ofs+KEY_DIR_28+i]=hensu[864+zok];
			// ATK and DEF are recomputed as the same three-part sums used in game_data_init.
			app.tmp_hensu[ofs+KEY_DIR_SHARP+i]=(short)(hensu[402+zok]+hensu[546+zok]+hensu[722+zok]);
			app.tmp_hensu[ofs+KEY_DIR_MAX+i]=(short)(hensu[418+zok]+hensu[554+zok]+hensu[730+zok]);
		}
	}

	return data_idx_save_short(app,app.tmp_hensu,1,0,267);
  }

  void save_item_make(GameLib app){
	data_idx_load_short(app,app.tmp_hensu,1,534);
	for(int i=0;i<3;i++){
		int ofs=i*89;
		if(japan){
      app.menu_one_page_data[i] = string.Format("DATA.{0}",i+1);
		}else{
			app.menu_one_page_data[i]=string.Format("Data. {0}", i+1);
		}
	// Word 0 of zero means an empty slot. The map index is set to KEY_DIR_26, which draws as the
	// label.
	if(app.tmp_hensu[ofs]==0){
			app.sav_tmp_dat[i][0]=0;
			app.sav_tmp_dat[i][1]=KEY_DIR_26;
			app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX]=1;
			continue;
		}
		app.sav_tmp_dat[i][0]=(short)(1|app.tmp_hensu[ofs] &6);
		app.sav_tmp_dat[i][1]= (sbyte)app.tmp_hensu[ofs+1]; 
		app.sav_tmp_dat[i][2]= app.tmp_hensu[ofs+2];
		app.sav_tmp_dat[i][3]= app.tmp_hensu[ofs+3];
		app.sav_tmp_dat[i][4]= app.tmp_hensu[ofs+4];
		app.sav_tmp_dat[i][5]= app.tmp_hensu[ofs+5];
		app.sav_tmp_dat[i][6]= app.tmp_hensu[ofs+6];
		app.sav_tmp_dat[i][7]= app.tmp_hensu[ofs+7];
		app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX]= app.tmp_hensu[ofs+USER_KEY_BUTTON_MAX];
		for(int l=0;l<6;l++){
			int ser =app.sav_tmp_dat[i][8+l]= app.tmp_hensu[ofs+8+l];
			if(ser>=0){
				app.sav_tmp_dat[i][KEY_DIR_4+l]= app.tmp_hensu[ofs+KEY_DIR_4+l];
				app.sav_tmp_dat[i][KEY_DIR_12+l]= app.tmp_hensu[ofs+KEY_DIR_12+l];
				app.sav_tmp_dat[i][KEY_DIR_20+l]= app.tmp_hensu[ofs+KEY_DIR_20+l];
				app.sav_tmp_dat[i][KEY_DIR_28+l]= app.tmp_hensu[ofs+KEY_DIR_28+l];
				app.sav_tmp_dat[i][KEY_DIR_SHARP+l]= app.tmp_hensu[ofs+KEY_DIR_SHARP+l];
				app.sav_tmp_dat[i][KEY_DIR_MAX+l]= app.tmp_hensu[ofs+KEY_DIR_MAX+l];
			}
		}
	}
  }

  void save_item_draw(GameLib app, int idx, int x, int y, int sel){
	int i,j,_x,_y,idt_ptn;
	int col = KEY_DIR_20;
	if(idx == sel){
		if(app.selGrp != 0 || app.title_jump != 0){
			if( (
			(shared_data.gamPha == KEY_DIR_9 || shared_data.gamPha == KEY_DIR_1 || shared_data.gamPha == KEY_DIR_22)
			&& app.sys_menu_pha == KEY_DIR_9 
			)||(
			 (shared_data.gamPha == KEY_DIR_13 || shared_data.gamPha == KEY_DIR_1)
			&& app.sys_menu_pha == KEY_DIR_13 
			) || shared_data.gamPha == KEY_DIR_4 ){
				if(app.genCnt == 0) col = 8256;
			}
			if(col != 8256)
				col = USER_KEY_BUTTON_MAX;
		}
	}
	if( (
	(shared_data.gamPha == KEY_DIR_9 || shared_data.gamPha == KEY_DIR_1 || shared_data.gamPha == KEY_DIR_22)
	&& app.sys_menu_pha == KEY_DIR_9 
	)||(
	 (shared_data.gamPha == KEY_DIR_13 || shared_data.gamPha == KEY_DIR_1)
	&& app.sys_menu_pha == KEY_DIR_13 
	) || shared_data.gamPha == KEY_DIR_4 ){
		if(app.genCnt == 0) {
			draw_win_cur_area(app,x,y, 880,100, col, KEY_DIR_4+idx);
		} else {
			draw_win_cur_area(app,x,y, 880,100, col, 0);
		}
	} else {
		draw_win_cur_area(app,x,y, 880,100, col, 0);
	}

	__setColor(app,16777215);
	int flg=0;
	if(idx == sel){
		if(app.sav_tmp_dat[sel][0] != 0) {
			for(i=0;i<6;i++){
				_x=KEY_DIR_8+i*154;
				_y=502;
				j = app.sav_tmp_dat[idx][8+i];
				if(j>=0){
					fillRectGradationRGB(_x,_y,150,136, 0x3F00DE, 0, 100,100,0);
					app.save_item_chr_idx=(short)i;
					ply_stat_one_draw(app,_x,_y,j,10,0);
				} else {
					idt_ptn=65;
					draw_ptn(app,idt_ptn,_x,_y);
				}
			}
		} else {
			for(i=0;i<6;i++){
				_x=KEY_DIR_8+i*154;
				_y=502;
				idt_ptn=65;
				draw_ptn(app,idt_ptn,_x,_y);
			}
		}
		if(app.selGrp != 0 || app.title_jump != 0){
			__setColor(app,16776960);
			setHutiColor(app,0);
			flg=4;
		} else {
			__setColor(app,16777215);
		}
	}

	drawString_sub(app,app.menu_one_page_data[idx],x+KEY_DIR_3,y+8,flg);
  setFont(0,KEY_DIR_24);
	if(app.sav_tmp_dat[idx][0] != 0) {
		if(japan) {
			drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]], x+125, y+KEY_DIR_20,flg);
		} else {
			drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]], x+125, y+KEY_DIR_20,flg);
		}
		if((app.sav_tmp_dat[idx][0] &6) != 0) {
			drawString_sub(app,"◆", x+125-KEY_DIR_24, y+KEY_DIR_20,flg);
		}
		setFont(0,KEY_DIR_12);
		drawString_sub(app,opt_dat_str[10][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]],
			x+780-get_str_width(opt_dat_str[10][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]]), y+68,flg);
		if(japan) {
			drawString_sub(app," MODE",
			x+780, y+68,flg);
		} else {
			drawString_sub(app," 模式  ",
			x+780, y+68,flg);
		}
	} else {
		if(japan) {
			drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]], x+440, y+KEY_DIR_20, flg | 1);
		} else {
			drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]], x+440, y+KEY_DIR_20, flg | 1);
		}
	}
	setFont(0,KEY_DIR_12);

  }

  void clear_save_make(GameLib app){
	for(int i=0;i<2000;i++){
		// Restores the snapshot taken in load_set before applying the clear-save values.
		app.scr_flg[i] = app.mem_flg[i];
	}
	for(int i=0;i<2000;i++){
		app.scr_hensu[i] = app.mem_hensu[i];
	}
	app.scr_flg[60] = 1;//village_fld_Pre	;キパ表示に必要
	app.scr_hensu[294] = 13680;
	app.scr_hensu[295] = 13560;
	app.scr_hensu[1110]=1;
	// With hensu[90] = 1 the slot's word 0 becomes 3, so the ◆ mark is drawn for this save.
	app.scr_hensu[90] = 1;

  }

  void game_end_chk(GameLib app){
	if(app.efe_wait_pha==1){
		return;
	}
	// Code 8 becomes 3 and is handled on a later call.
	if(app.scr_hensu[6]==8){/*脱出*/
		app.scr_hensu[6]=3;
	} else if(app.scr_hensu[6] != 0){
		//戦闘中にゲームオーバーになった場合の処理。
		_setSoftLabel(app,1,string.Empty);
		app.sftKeyChg2=-1;app.sftKeyNum2=0;
		_setSoftLabel(app,0,string.Empty);
		app.sftKeyChg=-1;app.sftKeyNum=0;
		
		// && binds tighter than ||, so the sound stops in every case except phase KEY_DIR_1 with
		// code 10 or 6.
		if(shared_data.gamPha!=KEY_DIR_1 || app.scr_hensu[6]!=10 && app.scr_hensu[6]!=6) snd_stop(app,0);

		__setColor( app,0);
		_fillRect(0,0,960,640);
		ctl_img_free( app);
		if(shared_data.gamPha == KEY_DIR_1  && app.scr_hensu[6] != 6 ) {
			app.fldNum=-1;
			app.plaNum=-1;
			app.scr_flg[KEY_DIR_3]=0;
		}
		if( app.scr_hensu[6]==7 ){/*最初からやり直すそのまま*/
			shared_data.gamPha=5;
		}else if( app.scr_hensu[6]==10 ){/*タイトルに戻る*/
			shared_data.gamPha=KEY_DIR_31;
			app.proPha=0;
			app.scr_hensu[299]=8;
			app.scr_hensu[300]=0;
			shared_data.key_spr_not_draw = 1;
			image_ptn_set_name(app,"set1",1,null,-1 ,KEY_DIR_16,KEY_ALL_WORK_IDX);		
		}else if( app.scr_hensu[6]==1 ){/*最初からやり直すそのまま*/
			shared_data.gamPha=5;
		}else if( app.scr_hensu[6]==2 ){/*村に戻る*/
			app.worpWalk=4;
			shared_data.gamPha=11;
		}else if( app.scr_hensu[6] == 6) {/*ワープ*/
			// The low 2 bits of worpMap give the field and the next 6 bits give the place. For
			// example, 41 gives field 1 and place 10.
			short fldNo= (short)(app.worpMap & 3);
			short plaNo=(short)(app.worpMap>> 2 & 63);
			worp_char_make_set(app);
			// If the warp lands on the current place and field and no reload is flagged, the map
			// is kept and only the characters are repositioned.
			if( app.scr_hensu[299] == plaNo && app.scr_hensu[300] == fldNo && app.map_reload_flg == 0) {
				shared_data.gamPha= KEY_DIR_0;
				app.niku_reset_cancel_flg = 1;
				coroutine_make_flg=2;
			} else {
				app.scr_flg[KEY_DIR_3] = 0;
				app.scr_hensu[299]=plaNo;
				app.scr_hensu[300]=fldNo;
				shared_data.gamPha = 11;
				app.map_reload_flg = 0;
				if( app.worp_name_bk != -1) {
					app.scr_hensu[260] = app.worp_name_bk;
					if( app.scr_hensu[260] <= KEY_DIR_0 && app.scr_hensu[260] != 0 ) {
						app.scr_hensu[1114]=app.scr_hensu[260]; 
					}
				}
				if( app.worp_bit_bk > 0 ) {
					app.scr_hensu[268] = app.worp_bit_bk;
					if( sint_bit_get(app,app.scr_hensu,312, 3, app.worp_bit_bk ) == 0 ) {
						sint_bit_set(app,app.scr_hensu,312, 3, app.worp_bit_bk ,1);
					}
				}
			}
			app.worp_name_bk = -1;
			app.worp_bit_bk = -1;

			app.scr_flg[59] = 0;
			app.scr_flg[KEY_DIR_MAX] = 0;
			app.worpWalk=4;
		} else {
			shared_data.not_flip_cnt=0;
		}
	}
  }

  int msg_game_ctrl(GameLib app){

	int ret=1;
	switch(app.scr_hensu[276]){
		case 2://init
		{
			switch(app.scr_hensu[277]){
				case 0:
				case 2:
				{
					app.map_rewrite_flg = 1;
					efe_set(app, KEY_DIR_10, KEY_DIR_0, 0, 0, 0);
					app.cptDrw &= ~8;
					snd_req_sub(app, KEY_DIR_6, 1);
					app.bk_HenMsgGamNum = app.scr_hensu[277];
					break;
				}
				case 7:
				{
					app.map_rewrite_flg = 1;
					app.cptDrw &= ~8;
					// Code 7 restores the code saved at init, and the call returns 0.
					app.scr_hensu[277] = app.bk_HenMsgGamNum;
					ret = 0;
					break;
				}
				case 1:
				{
					shop_menu_make(app, app.scr_hensu[317], 0);
					break;
				}
				case 5://Tougi
				{
					app.selGrp = 0;
					app.selMnu = 0;
					app.selEqu = 0;
					int max = 5;
					if( app.scr_flg[128] == 0 ) max = 4;
					sel_ctrl_init(app, 1, app.selEqu, max);
					app.sftKeyChg = 3;
					break;
				}
				case 8://StatBtn
				{
					app.selGrp = 0;
					app.selSys = 0;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.sftKeyChg = 4;
					app.sftKeyChg2 = 0;
					app.player_max = (sbyte)player_num_get(app);
					if( shared_data.crack_flg == 0 ) {
						sel_ctrl_init(app, 0, 0, 4);
					} else {
						sel_ctrl_init(app, 0, 0, 3);
					}
					break;
				}
				case 9://リストボタン（走缶）
				{
					if( shared_data.crack_flg == 0 ) {
						app.selGrp = 3;
						app.selSys = 1;
						app.sftKeyChg = 4;
						app.sftKeyChg2 = 0;
						app.player_max = (sbyte)player_num_get(app);
					} else {
						// In this mode the list button does not open. The state is reset and the
						// ctrl step is skipped.
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
						return ret;
					}
					break;
				}
			}
			app.scr_hensu[276]=3;
			// Init runs the ctrl step in the same call, with 276 already set to 3.
			goto case 3;
		}
		case 3://ctrl
		{
			switch(app.scr_hensu[277]){
				case 0:
				case 2:
				{
					disp_efe_ctrl(app);
					if( (app.efe_draw_flg & 0x80) != 0 ) {
						shared_data.gamPha=KEY_DIR_20;
						app.sftKeyChg=0;app.sftKeyChg2=0;
					}
					app.cptDrw &= ~8;
					break;
				}
				case 1:
				{
					app.sftKeyChg = 3;
					select_shop_item(app,app.scr_hensu[301]);
					break;
				}
				case 5: {
					tougijyou_ctrl(app);
					break;
				}
				case 8: {
					kakin_chk_ctrl(app);
					break;
				}
				case 9: {
					kakin_chk_ctrl(app);
					break;
				}
			}
			break;
		}
	}

	return ret;
  }

  /* The keys are already made once a frame by key_ctrl (_key_make); nothing more to do here. */
  void key_make(GameLib app){
  }

  void key_proc(GameLib app){

	app.key_stat = 1;
	key_make(app);
	app.key_stat = 0;
        app.joyCnt = shared_data.joyTrg;
	// While the same key is held, repeats are generated. Keys with _KEY_DIR_SELECT set repeat
	// every 3 frames once the count reaches 4.
	if( shared_data.joy != 0 && shared_data.joy == app.joy_mem  ){
		app.joyCnt_cnt++;
		if(( shared_data.joy & _KEY_DIR_SELECT) != 0 ) {
			if(app.joyCnt_cnt >= 4) {
				app.joyCnt_cnt = 1;
				app.joyCnt = shared_data.joy;
			}
		} else if(app.joyCnt_cnt >= KEY_DIR_0 ) {
			// The count restarts at 4, so later repeats take effect from that value.
			app.joyCnt_cnt = 4;
			app.joyCnt = shared_data.joy;
		}
    
	} else if(shared_data.not_flip_cnt == 0 && shared_data.joy_wait == 0) {
		app.joy_mem = shared_data.joy;
		app.joyCnt_cnt = 0;
	}

  }

  void draw_gage(GameLib app, int len){
	int y = 280;
	// Clears the screen and shows the wait text only when no dialog is open.
	if(shared_data.dialogFlg == 0) {
		__setColor(  app ,0);
		_fillRect(0,0,960,640);
		__setColor( app ,16777215);
		drawStringCenter("Please wait...",480,320);
  }
	__setColor( app ,16777215);
	_fillRect(296,	y,	366,	14);
	__setColor( app ,0);
	_fillRect(298, y+2,362,10);
	__setColor( app ,255);
	// Clamps the bar to 360 so it stays inside the 362-wide inner frame at x 298.
	if(len > 360 ) len = 360;
	_fillRect(300, y+4, len, 8 );

  }

  int mulFX(GameLib app, int a1w, int a2w){//a1w = 座標系, a2w = 三角関数

	int ans =0;

	// Both operands are scaled by 8 so low bits survive the integer divisions. The final /8
	// removes the scale, and the cast to short wraps out-of-range results.
	int a1wo = a1w<<3   ;
	int a2wo = a2w<<3 ;
	ans = a1wo *( a2wo / SYS_KEY_BUTTON_ON	);
	// A negative a2w whose whole part truncates to zero still contributes -a1wo.
	if( ans == 0 && a2wo < 0 ) ans = a1wo*-1;
	ans += a1wo /KEY_DIR_4 * ( (a2wo & 255)  ) / KEY_DIR_4 ;
	return (short)(ans/8);

  }

  short sub_deg_get(GameLib app, int x1 , int y1, int x2, int y2){
	long sb = ( (long)x1-(long)x2 )*( (long)x1-(long)x2 ) + (   (long)y1-(long)y2  )*( (long)y1-(long)y2  ) ;
	// Equal points return 0 early so the division below never sees a zero length.
	if(sb == 0 ) return 0;
	sb = get_sqrt(sb);
	// Sine of the angle, scaled to 65535. The long arithmetic keeps the squared terms and this
	// product from overflowing int.
	int tsin_int =(int)( System.Math.Abs( (long)y2-y1 )*65535/sb );
	int k = tsin_int;
	int i;
	for(i=0;i<90;i++){
		// Takes the first table interval holding k and moves to its nearer end. If no interval
		// holds k, i ends at 90.
		if( k >= sin90_tbl[i] && k <= sin90_tbl[i+1]  ){
			if( (k-sin90_tbl[i]) > (sin90_tbl[i+1] - k)  ) i++;
			break;
		}
	}
	
	int ans;
	// Maps the 0..90 index into one of four quadrants by the signs of dx and dy. The result is
	// kept in 0..359.
	if( y1 > y2 ) {
		if( x1 < x2 ) {
			ans = i;
		} else {
			ans = 90-i + 90;
		}
	} else if( x1 > x2  ) {
		ans = i+180;
	} else {
		ans = 90-i+270;
	}
	if(ans >= 360 ) ans -=360;
	return (short)ans;

  }

  int sub_dis_get(GameLib app, int x1 , int y1, int x2, int y2){
	long tmp,c;
	long a = ( 
	(long)x1-(long)x2 )*((long)x1-(long)x2) + 
	((long)y1-(long)y2)*((long)y1-(long)y2) ;

	//aはa2乗の値。aに入る値はa*aにすること。
	if(a == 0 ) return 0;
	c= a -1;
	// A squared distance of 1 gives c = 0, so the loop is skipped and 1 is returned.
	if(c > 0){
	long next;
	do{
		tmp = a;
		// This is a Newton step toward the square root of c. The loop stops at the first step that
		// no longer falls. For (0,0) to (3,4), a is 25 and the estimates run 12, 7, 5, 4, 5, so 5
		// is returned.
		next = (c/a + a )/2;
		a = next;
	}while(tmp >next);
	}
	return (int)a;
  }

  int sub_dis_get_light(GameLib app, int x1 , int y1, int x2, int y2){
	int a =x2-x1;if(a<0)a*=-1;
	int b =y2-y1;if(b<0)b*=-1;
	// A cheap estimate: half the Manhattan distance. For (0,0) to (3,4) it gives 3, against a true
	// distance of 5.
	return (a+b)/2;

  }

  void sel_ctrl_init(GameLib app, int vec, int sel, int max) {
	sel_ctrl_sub_init(app, vec, sel, max, 1, 0);

  }

  void sel_ctrl_sub_init(GameLib app, int vec, int sel, int max, int xlen, int loop_mode) {
	app.selVec = vec;
	app.selNum = sel;
	app.selMax = max;
	app.selXlen = xlen;
	app.selLoopMode = loop_mode;
  }

  /* Moves selNum with the keys (1 up, 8 down, 128 left, 64 right) and returns it.
     selVec 0: a row, 1: a column, 2: a grid of selXlen columns; the cursor wraps around. */
  int sel_ctrl(GameLib app) {
	int old = app.selNum;
	int x = (app.selVec == 2) ? app.selXlen : 1;
	int step = 0;
	if (app.selMax <= 0) return app.selNum;
	if (app.selVec != 1 && (app.joyCnt & 128L) != 0) step = -1;
	else if (app.selVec != 1 && (app.joyCnt & 64L) != 0) step = 1;
	else if (app.selVec != 0 && (app.joyCnt & 1L) != 0) step = -x;
	else if (app.selVec != 0 && (app.joyCnt & 8L) != 0) step = x;
	if (step == 1 || step == -1) {
		if (app.selVec == 2 && app.selLoopMode == 0) {
			// Left and right stay in the row.
			int top = app.selNum / x * x;
			int len = System.Math.Min(x, app.selMax - top);
			app.selNum = top + (app.selNum - top + step + len) % len;
		} else {
			app.selNum = (app.selNum + step + app.selMax) % app.selMax;
		}
	} else if (step != 0) {
		int n = app.selNum + step;
		if (n < 0) {
			n = (app.selMax - 1) / x * x + app.selNum % x;
			if (n >= app.selMax) n -= x;
		} else if (n >= app.selMax) {
			n = app.selNum % x;
		}
		app.selNum = n;
	}
	if (old != app.selNum) snd_req_sub(app, 15, 1);
	return app.selNum;
  }

  /* xorshift random number from the seeds alphaKCanvas sets; never negative. */
  int srnd(GameLib app) {
	long t = (app.srnd_x ^ (app.srnd_x << 11)) & 0xffffffffL;
	app.srnd_x = app.srnd_y;
	app.srnd_y = app.srnd_z;
	app.srnd_z = app.srnd_w;
	app.srnd_w = ((app.srnd_w ^ (app.srnd_w >> 19)) ^ (t ^ (t >> 8))) & 0xffffffffL;
	return (int)(app.srnd_w & 0x7fffffff);
  }
}
