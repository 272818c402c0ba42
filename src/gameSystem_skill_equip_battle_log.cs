/*
 * Covers skill and equipment menus plus battle targeting and the battle message log. Most state
 * sits on the GameLib instance (scr_hensu, scr_flg, have_item_list, the btl_chr_* arrays) and on
 * shared_data, so these methods talk to each other through those fields rather than through return
 * values. The message log works in three steps: btl_msg_log_set or btl_msg_log_set2 fills a line
 * and arms its timer, btl_msg_log_ctrl counts the timers down once per call, and btl_msg_log_draw
 * shows every line whose timer is non-zero. The equipment preview works by trial: it equips a
 * candidate, reads the stat sums, then equips the previous item again. The skill grid reads
 * have_item_list as already filled with skill ids.
 */
using UnityEngine;

public partial class gameSystem
{
	// Skill descriptions, two lines per skill id; icons by skill id.
	string[] e_skill_setumei_tbl = {
		"为一名同伴恢复", "最大HP的30%", "以火焰攻击", "一名敌人", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "",
	};
	/// <summary>
	/// Icon cell per skill id: chr_skill_draw reads the value w as a cell in a 14-column atlas with
	/// a 73-pixel pitch, so w = 16 gives source (146, 73). As allocated, every entry is 0, which
	/// selects the top-left cell.
	/// </summary>
	int[] skill_icon_tbl = new int[277];
	/// <summary>
	/// Japanese counterpart of e_skill_setumei_tbl with the same layout; the japan flag picks the
	/// table, and skill id 1 reads entries 2 and 3.
	/// </summary>
	string[] skill_setumei_tbl = {
		"味方一人のHPを", "最大値の30%回復する", "敵一体を", "炎で攻撃する", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "", "", "", "", "",
	};
	// The scr_hensu base of each equipment slot (weapon, armour, accessory, second accessory), plus the character.
	short[] soubi_idx_tbl = { 514, 522, 530, 466 };
	/// <summary>
	/// Declared without an initializer, so it stays null until something assigns it;
	/// saikyou_soubi_set indexes it by slot 0 to 2 to get the type passed to item_soubi.
	/// </summary>
	int[] soubi_type_tbl2;
	/// <summary>
	/// Gives each living character in a range a random ailment, drawn without repeats from six
	/// outcomes until all six are used; after that every remaining character gets outcome 0. The
	/// range is one character for idx &gt;= 0, the enemy slots btl_ply_max to btl_chr_max for idx
	/// == -2, and the player slots 0 to btl_ply_max for any other negative idx.
	/// </summary>
	void rand_ijyou_set( GameLib app, int idx) //ランダム　異常表示				Ver1.60新規
	{
		int a;
		int b;
		int f, g, h;
		// One flag per outcome 0 to 5; 1 means still available for this call. The flags are local,
		// so a new call starts with all six available again.
		int[] ary_chk = new int[]{ 1, 1, 1, 1, 1, 1 };

		// Example: idx = 2 gives a = 2, g = 3, so only character 2 is processed; idx = -1 keeps a
		// = 0, g = btl_ply_max.
		a = 0;
		g = shared_data.btl_ply_max;
		if (idx >= 0) {
			a = idx;
			g = idx + 1;
		} else if (idx == -2) {
			a = shared_data.btl_ply_max;
			g = app.btl_chr_max;
		}
		h = ary_chk.Length;
		for (; a < g; a++) {
			if (app.btl_chr_hp[a] > 0) {
				//空き数
				f = 0;
				// Finds the first outcome still available; f reaching h (6) means all six have
				// been handed out.
				do {
					if (ary_chk[f] != 0) break;
					f++;
				} while(f != h);
				if (f == h) {
					// 任意の番号をセット
					b = 0;
				} else {
					// Draws until srnd hits an outcome still marked 1. The scan above has already
					// shown at least one exists, so this loop can end.
					do {
						// 乱数を出す
						b = (int)srnd(app) % h;
						if (ary_chk[b] != 0) {
							ary_chk[b] = 0;
							break;
						}
					} while(true);
				}
				
				// Cleared before each btl_status_set so the counter is set only when this call's
				// status attempt reports a hit, not a leftover from an earlier one.
				app.attack_hit_flg = false;
				if (b == 0) {
					btl_status_set( app, a, 9, 100 );	// 毒
					if (app.attack_hit_flg) {
						stat_counter_set( app, a, 1, 3, 5 );	// 毒
					}
				} else if (b == 1) {
					btl_status_set( app, a, 10, 100 );	// 麻痺
					if (app.attack_hit_flg) {
						stat_counter_set( app, a, 2, 3, 5 );	// 麻痺
					}
				} else if (b == 2) {
					btl_status_set( app, a, 11, 100 );	// 石化
					if (app.attack_hit_flg) {
						stat_counter_set( app, a, 4, 3, 5 );	// 石化
					}
				} else if (b == 3) {
					// Outcome 5 matches no branch either, so both 3 and 5 leave the character
					// unchanged.
					continue;	//恐怖
				} else if (b == 4) {
					btl_status_set( app, a, KEY_DIR_1, 100 );	// 混乱
					if (app.attack_hit_flg) {
						stat_counter_set( app, a, 5, 3, 5 );	// 混乱	:異常
						// Confusion also sets bit 262144 in btl_chr_flg alongside the counter.
						app.btl_chr_flg[a] |= 262144;		// :フラグ
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws one page of the learned-skill grid from have_item_list, starting at itemIdxSta. Above
	/// the grid, a panel shows the selected skill's name, its two description lines and its EP
	/// cost. Mode 4 allows KEY_DIR_16 icons per page and moves the panel down by 140; other modes
	/// allow KEY_DIR_9. Icons are dimmed by passing KEY_DIR_ANA_ALL as the brightness.
	/// </summary>
	void chr_skill_draw( GameLib app, int m_mode )
	{
		int a, b;
		int ux, uy, x, y;
		int chr_ofs = 0;
		int idx, up, uaa, f, g, uv, h, i, r, u, v, w;


		//-----スキル--
		h = app.scr_hensu[ 269 + app.show_chr ];
		g = app.show_chr;
		f = app.itemIdxSta;
		u = KEY_DIR_9;
		if( m_mode == 0 || m_mode == 1 ){
			u = KEY_DIR_9;
		}
		else if( m_mode == 4 ){		// パーティメンバー編集時
			u = KEY_DIR_16;
			chr_ofs = 140;
		}
		
		// With show_skill_flg at 2 or more, neither the panel nor the grid is drawn; only the
		// empty-list message below can appear.
		if( app.show_skill_flg < 2 )
		{
			//説明
			fillRectRGB( -screen_ofx, 420+chr_ofs, screen_width, 80, unchecked((int)0x80000000), 0, 1 );

			// Guards the reads of have_item_list[itemIdx], which are only valid when the list has
			// entries.
			if( app.have_item_list_max > 0 )
			{
				setFont( 0, KEY_DIR_12 );
				__setColor( app, 0xfffe00 );
				if( japan ){
					drawStringCenter( skill_name_tbl[  app.have_item_list[ app.itemIdx ]], 480, 420+chr_ofs );
				}
				else{
					drawStringCenter( e_skill_name_tbl[  app.have_item_list[ app.itemIdx ]], 480, 420+chr_ofs );
				}
				__setColor( app, 0xffffff );
				for( b=0 ; b<2 ; b++ )
				{
					if( japan ){
						// Two lines per skill: skill 5 reads entries 10 and 11, drawn KEY_DIR_12
						// apart.
						drawStringCenter( skill_setumei_tbl[ app.have_item_list[ app.itemIdx]*2+b ], 480, 446+b*KEY_DIR_12+chr_ofs );
					}
					else{
						drawStringCenter( e_skill_setumei_tbl[ app.have_item_list[ app.itemIdx]*2+b ], 480, 446+b*KEY_DIR_12+chr_ofs );
					}
				}
				// Column 0 of the skill's data row is the cost input; a zero there hides the EP
				// line. A non-zero value goes to ace_shouhi_sp_get with the slot g and the skill
				// id, and the result is right-aligned to three digits.
				if( skill_data_tbl[  app.have_item_list[ app.itemIdx ]][0] != 0x0 )
				{
					string str;
					if( japan ){
						str = string.Format( "消費EP:{0,3}",
							 ace_shouhi_sp_get(app, g, skill_data_tbl[  app.have_item_list[ app.itemIdx ]][0],
							 app.have_item_list[app.itemIdx]) );
					}
					else{
						str = string.Format( "EP 消耗： {0,3}  ",
							 ace_shouhi_sp_get(app, g, skill_data_tbl[ app.have_item_list[ app.itemIdx ]][0],
							 app.have_item_list[app.itemIdx]) );
					}
					_drawString( str, 838+disp_size_ofs, 420+chr_ofs );
				}
			}

			
			// f walks the list from the first entry on this page; the loop stops early when the
			// list runs out.
			f = app.itemIdxSta;
			// Seven columns on a 110-pixel pitch from (113, 103): page position a = 8 is column 1,
			// row 1, so it lands at (223, 213).
			for( a=0 ; a<u ; a++ )
			{
				if( f >= app.have_item_list_max ){
					break;
				}
				
				idx = x = 113 + a%7 * 110;
				uaa = y = 103 + a/7 * 110;
				up = app.have_item_list[ f ];

				w = skill_icon_tbl[ up ];
				uy = 100;
				b = 100;
				uaa = ux = 72;
				uv = 72;
				// The selected icon is scaled to 130 instead of 100, shifted 11 pixels up and
				// left, and gets a hit area enlarged by KEY_DIR_10.
				if( f == app.itemIdx )
				{
					uy = 130;
					x -= 11;
					y -= 11;
					ux += KEY_DIR_10;
					uv += KEY_DIR_10;
					
					if( shared_data.sys_save[ KEY_DIR_19 ] != 0 ){	//アイキャッチシステム
						b = icade_col_par_get(  );
					}
					
					// mnuFlg bit 8192 restores full brightness even when the sys_save flag gave a
					// pulsing value.
					if(( shared_data.mnuFlg & 8192 ) != 0 ){
						b = 100;
					}
				}
				
				// Only modes 0 and 1 ask skill_use_chk. Mode 0 passes scr_hensu[410+h]; mode 1
				// passes the battle SP of the character at the head of btl_act_que_tbl. A non-zero
				// result dims the icon only while selGrp is 0.
				i = 0;
				if( m_mode == 0 ){
					i = skill_use_chk( app, h, up, app.scr_hensu[410+h], 0 );//		//消費SP
				}
				else if( m_mode == 1 ){
					i = skill_use_chk( app, h, up, app.btl_chr_sp_write[shared_data.btl_act_que_tbl[0]], 1 );
				}
				if( i != 0 && app.selGrp == 0 ){
					b = KEY_DIR_ANA_ALL;
				}
				
				if( app.battle_flg )
				{
					// In battle, skills whose column 8 is KEY_DIR_8 or 92 are also dimmed when
					// living_chr_get(app, 0) equals btl_ply_max.
					if( skill_data_tbl[ up ][8]==KEY_DIR_8 || skill_data_tbl[ up ][8]==92 ){					//自分自身，TサークルのHP回復
						if( living_chr_get(app, 0) == shared_data.btl_ply_max ){
							b = KEY_DIR_ANA_ALL;
						}
					}
				}
				
				SprReqSub(	shared_data.all_img[KEY_DIR_22],
					x, y, (w%14)*73, (w/14)*73, 72, 72, 0, 0, uy, uy, 0, -1, 0, 100, b );


				
				// 8320 is 8192 + 128, so the tap area is registered only when both of those mnuFlg
				// bits are clear.
				if(( shared_data.mnuFlg & 8320 ) == 0 )
				{
					// The key id is KEY_DIR_0 plus the position on the page, not the list index f.
					sys_key_req( KEY_DIR_0+a, x, y, ux, uv, 1, 2 );
				}

				
				f++;
			}
			// Scroll arrows appear only when the list is longer than one page. Both tap areas take
			// their size from pattern 189, placed at the left edge and at x 874.
			if( app.have_item_list_max > u )
			{
				ux = get_ptn_width( app, 189 );
				uv = get_ptn_height( app, 189 );
				draw_ptn( app, 189, 0 - disp_size_ofs, 213 );
				sys_key_req( KEY_DIR_SC_UP, 0 - disp_size_ofs, 213, ux, uv, 1, 2 );
				u = 874;
				draw_ptn( app, 190, u + disp_size_ofs, 213 );
				sys_key_req( KEY_DIR_SC_DN, u + disp_size_ofs, 213, ux, uv, 1, 2 );
			}
		}
		else
		{
		}
		//-----スキル--

		if( app.have_item_list_max == 0 )
		{
			// Reached whenever the list is empty, including when show_skill_flg skipped the grid.
			__setColor( app, 0xffffff );
			if( japan ){
				drawStringCenter( "何も習得していません", 480, 240 );
			}
			else{
				drawStringCenter( "什么都没习得。                  ", 480, 240 );
			}
		}
	}

	/// <summary>
	/// Counts the six party slots scr_hensu[269..274] holding a value of 0 or more; for example {3,
	/// 0, -1, 5, -1, -1} gives 3. A negative value counts as an empty slot.
	/// </summary>
	int player_num_get( GameLib app )
	{
		int a;
		int ret_val;
	
		ret_val = 0;
		for( a=0 ; a<6 ; a++ ) {
			if( app.scr_hensu[269 + a] >= 0 ) {
				ret_val ++;
			}
		}
		return ret_val;
	}

	/// <summary>
	/// Preview for item i_idx in slot mode of character chr. If the item is already in that slot,
	/// it shows an equipment label. If bit chr of item_dat_tbl[i_idx][3] is clear, it draws pattern
	/// 66. Otherwise, for modes 0 and 1, it draws the character sprite and one row per stat change,
	/// measured by equipping the item for a moment and then restoring the previous one.
	/// </summary>
	void soubi_para_draw( GameLib app, int chr, int i_idx, int x, int y, int mode )	// mode 0=wep, 1=aamr
	{
		int a;
		int b;
		int f, g, up, uv, h, i, ux, r, uy, u, uaa, v, w, z;
		int[] cntTbl = new int[]{2, 3, 4, 5, 6, 7, 8} ;

		// cntTbl has seven entries, so chr must be 0 to 6. For chr 3, v becomes cntTbl[6] = 8 when
		// party_col_chg_chk returns true.
		v = cntTbl[chr];
		if (chr == 3) {		//Ero-chan
			if (party_col_chg_chk(app, 0) == true) {
				v = cntTbl[6];					// Va.4.20
			}
		}

		if( i_idx == app.scr_hensu[ soubi_idx_tbl[mode]+chr ] ) {
			__setColor( app, 0xffffff );
			setHutiColor(  app, 0 );
			if( japan ){
				drawString_sub( app, "EQUIPMENT", x + 75, y + KEY_DIR_ALL, 5 );
			}
			else{
				drawString_sub( app, "装备       ", x + 75, y + KEY_DIR_ALL, 5 );
			}
		}
		else{
			// Bit test per character: chr = 2 tests bit value 4 of column 3.
			if( ( item_dat_tbl[ i_idx ][3] & (1<<chr) )==0 ) {
				draw_ptn( app, 66, x+KEY_DIR_29 , y+KEY_DIR_25 );
			}
			else {
				// Modes 2 and 3 pass the checks above but draw nothing more.
				if( mode < 2 ) {
					z = chr_ptn_idx_tbl[ v ][1];
					// chr_ptn holds six values per frame, so the frame number is multiplied by 6;
					// the first four values give the sprite's source rectangle.
					w = chr_pat_get_sub( app, app.image_ptn[ v ]+11, 3, 0 );
					w *=6;
					SprReqSub(	shared_data.all_img[ z ],
					          x+(4), y+KEY_DIR_16, chr_ptn[ w+0 ], chr_ptn[ w+1 ], chr_ptn[ w+2 ], chr_ptn[ w+3],
					          0, 0, 100, 100,
					          0, -1, 0, 100, 100 );

					r=u=i=h=0;
					// Attack before the swap is four scr_hensu sums, plus wep_str_tbl[id-70] for
					// weapon ids 70 and above; weapon 75 adds wep_str_tbl[5], and ids below 70 add
					// nothing.
					h = app.scr_hensu[474+chr] + app.scr_hensu[562+chr] + app.scr_hensu[928+chr] + app.scr_hensu[968+chr];
					if( app.scr_hensu[514+chr] >= 70 ) {
						h += wep_str_tbl[ app.scr_hensu[514+chr]-70 ];
					}
					// Defence works the same way, adding amr_def_tbl[id-190] when the armour id is
					// 190 or more.
					i = app.scr_hensu[490+chr] + app.scr_hensu[570+chr] + app.scr_hensu[936+chr] + app.scr_hensu[976+chr];
					if( app.scr_hensu[522+chr] >= 190 ){
						i += amr_def_tbl[ app.scr_hensu[522+chr]-190 ];
					}

					// These two stats are plain sums of three bases and get no table bonus.
					u  = app.scr_hensu[506+chr] + app.scr_hensu[578+chr] + app.scr_hensu[944+chr];
					r  = app.scr_hensu[498+chr] + app.scr_hensu[586+chr] + app.scr_hensu[952+chr];

					// The current item is saved here so it can be equipped again after the trial.
					g = app.scr_hensu [soubi_idx_tbl[mode]+chr];
					// Trial equip of the candidate; the sums recomputed below read the values it
					// leaves in scr_hensu.
					item_soubi( app, mode, i_idx, chr, -1, 1 );
					a=0;

					b  = app.scr_hensu[474+chr] + app.scr_hensu[562+chr] + app.scr_hensu[928+chr] + app.scr_hensu[968+chr];
					if( app.scr_hensu[514+chr] >= 70 ) {
						b += wep_str_tbl[ app.scr_hensu[514+chr]-70 ];
					}
					// The attack row is drawn when attack changes, and always when previewing the
					// slot based at 514, even if the change is 0. f is 1 for a drop and 3
					// otherwise. Example: 40 before and 34 after gives b = -6, so the KEY_DIR_12
					// arrow is drawn with style 1 and the number 6.
					if( b - h != 0 || soubi_idx_tbl[mode] == 514 ) {
					if( b < h ) {
						f = 1;
						draw_ptn_sub( app, KEY_DIR_12, x+135-KEY_DIR_24, y+KEY_DIR_21, KEY_DIR_28, KEY_DIR_28, 0 );
					}
					else {
						f = 3;
						draw_ptn_sub( app, KEY_DIR_MOVE, x+135-KEY_DIR_24, y+KEY_DIR_21, KEY_DIR_28, KEY_DIR_28, 0 );
					}
					b -= h;
					if( b < 0 ) {
						b *= - 1;
					}
					draw_kazu_img( app, b, 1, x+135, y+KEY_DIR_21, f, 1 );
					draw_ptn_sub( app, 0x90, x+57, y+KEY_DIR_24, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
					// a counts the rows drawn so far; each later row is moved down by a times
					// KEY_DIR_8.
					a++;
					}

					b = app.scr_hensu[490+chr] + app.scr_hensu[570+chr] + app.scr_hensu[936+chr] + app.scr_hensu[976+chr];
					if( app.scr_hensu[522+chr] >= 190 ){
						b += amr_def_tbl[ app.scr_hensu[522+chr]-190 ];
					}
					// Defence follows the same rule, with its row forced when previewing the slot
					// based at 522.
					if( b - i != 0 || soubi_idx_tbl[mode] == 522 ) {
					if( b < i ) {
						f = 1;
						draw_ptn_sub( app, KEY_DIR_12, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
					}
					else {
						f = 3;
						draw_ptn_sub( app, KEY_DIR_MOVE, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
					}
					b -= i;
					if( b < 0 ) {
						b *= - 1;
					}
					draw_kazu_img( app, b, 1, x+135, y+KEY_DIR_21+a*KEY_DIR_8, f, 1 );
					draw_ptn_sub( app, 0x91, x+57, y+KEY_DIR_24+a*KEY_DIR_8, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
					a++;
					}

					b = app.scr_hensu[506+chr] + app.scr_hensu[578+chr]+ app.scr_hensu[944+chr];
					// The remaining two stats are shown only when they actually change.
					if( b - u != 0 ) {
						if( b < u ) {
							f = 1;
							draw_ptn_sub( app, KEY_DIR_12, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
						}
						else {
							f = 3;
							draw_ptn_sub( app, KEY_DIR_MOVE, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
						}
						b -= u;
						if( b < 0 ) {
							b *= - 1;
						}
						draw_kazu_img( app, b, 1, x+135, y+KEY_DIR_21+a*KEY_DIR_8, f, 1 );
						draw_ptn_sub( app, 0x8e, x+57, y+KEY_DIR_24+a*KEY_DIR_8, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
						a++;
					}
					b = app.scr_hensu[498+chr] + app.scr_hensu[586+chr]+ app.scr_hensu[952+chr];
					if( b - r != 0 ) {
						if( b < r ) {
							f = 1;
							draw_ptn_sub( app, KEY_DIR_12, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
						}
						else {
							f = 3;
							draw_ptn_sub( app, KEY_DIR_MOVE, x+135-KEY_DIR_24, y+KEY_DIR_21+a*KEY_DIR_8, KEY_DIR_28, KEY_DIR_28, 0 );
						}
						b -= r;
						if( b < 0 ) {
							b *= - 1;
						}
						draw_kazu_img( app, b, 1, x+135, y+KEY_DIR_21+a*KEY_DIR_8, f, 1 );
						draw_ptn_sub( app, 0x8D, x+57, y+KEY_DIR_24+a*KEY_DIR_8, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0 );
					}


					// Without this re-equip the preview would leave the candidate equipped. An
					// empty slot (g negative) is restored by passing 9999.
					if( g >= 0 ) {
						item_soubi( app, mode, g, chr, -1, 1 );
					}
					else {
						item_soubi( app, mode, 9999, chr, -1, 1 );
					}

				}

			}
		}
	}

	/// <summary>
	/// Auto-equip: for slots 0 to 2 (slots 0 and 1 only when mode is non-zero), it builds the
	/// candidate list and scores the current item with get_soubi_dat. It then equips the first
	/// candidate scoring strictly higher than every earlier one. Ties keep the current item, and a
	/// slot is left alone when nothing beats it.
	/// </summary>
	void saikyou_soubi_set( GameLib app, int chr, int mode )
	{
		int a;
		int b;
		int f, g, h;
		int cnt;

		cnt = 3;
		if( mode != 0 ) {
			cnt--;
		}

		for( a = 0; a < cnt; a++ ) {
			soubi_list_set_sub( app, chr, a );
			if( app.have_item_list_max > 0 ) {
				g = get_soubi_dat( app, app.scr_hensu[ soubi_idx_tbl[a]+chr ] );
				b=-1;
				for( f = 0; f < app.have_item_list_max; f++ ) {
					// Entries of 9999 in the list are skipped and never scored.
					if( app.have_item_list[ f ] != 9999 ) {
						h = get_soubi_dat( app, app.have_item_list[ f ] );
						if( h > g ) {
							b=f;
							g=h;
						}
					}
				}
				if( b >= 0 ) {
					item_soubi( app, soubi_type_tbl2[a], app.have_item_list[ b ], chr, -1, 0 );
				}
			}
		}
	}

	/// <summary>
	/// Draws the main menu background, ten icon buttons in a 5-by-2 grid and the party status
	/// panel, and registers tap areas. While menu_act_time is non-zero, drawing is clipped to the
	/// part of the screen uncovered so far.
	/// </summary>
	void menu_main_draw(GameLib app, int mode, int flg)
	{
		int idx;
		int a, b;
		int i, up, uv, g, h, uaa, r, ux;
		int[] MNUImgCnt = new int[]{ 235, 236, 238, 244, 245, 240, 241, 242, 280, 243 };

		//背景
		if( app.menu_act_time < 0 ) {
			setClipPush();
			// Negative t: the top edge is KEY_DIR_1 + 119*|t| + KEY_DIR_16 and the height is 640
			// minus that. Positive t below uses 5 - t instead, so t = 5 starts at KEY_DIR_1 +
			// KEY_DIR_16, and each step toward 0 moves the edge down 119.
			setClip( -screen_ofx, KEY_DIR_1+119*app.menu_act_time*-1+KEY_DIR_16, screen_width, 640-(KEY_DIR_1+119*app.menu_act_time*-1+KEY_DIR_16) );
		}
		else if( app.menu_act_time > 0 ) {
			setClipPush();
			setClip( -screen_ofx, KEY_DIR_1+119*(5-app.menu_act_time)+KEY_DIR_16, screen_width, 640-(KEY_DIR_1+119*(5-app.menu_act_time)+KEY_DIR_16) );
		}
		fillRectGradationRGB( -screen_ofx, KEY_DIR_28, screen_width, 600, 127, 0, 70, 70, 0);
		if( app.menu_act_time == 0 )
		{
			// The side strips are stretched by (margin / 3 + 0.009) * 100 percent, truncated to an
			// int.
			draw_ptn_sub( app, 226, -screen_ofx, KEY_DIR_1, (int)( ( ( KEY_DIR_10+screen_ofx )/3.0f + 0.009)*100), 100, 0);
			draw_ptn_sub( app, 227, 960-22, KEY_DIR_1, (int)( ( ( screen_width-(960-22) )/3.0f + 0.009)*100), 100, 0);
			draw_ptn( app, 225, KEY_DIR_10, KEY_DIR_1 );
			draw_ptn( app, 146, 382, KEY_DIR_1 );
		}

		g = h = 0;
		// The buttons are drawn only when none of the bits in mask 532496 are set in flg.
		if( ( flg & 532496 ) == 0 )
		{
			// アイコンのボタンの登録
			for( a = 0; a < 10; a ++ ){
				// Example: a = 7 is column 2, second row, so x = KEY_DIR_MENU + 360 and y = 286.
				i = KEY_DIR_MENU + a%5 * 180;
				r = 106;
				if( a >= 5 ){
					r += 180;
				}
				b = 100;
				// Only the selected icon is highlighted, and only once the slide has finished.
				// While character selection is open it is dimmed instead, and button ids shift
				// from KEY_DIR_0+a to KEY_DIR_6+a.
				if( a == app.selMnu && app.menu_act_time == 0 ){
					if( shared_data.sys_save[ KEY_DIR_19 ] != 0 )	//アイキャッチシステム
					{
						b = icade_col_par_get(  );
					}
					if( app.show_chr_sel == 1 ){
						b = KEY_DIR_ANA_ALL;
					}
				}
				draw_menu_icon_button( app, MNUImgCnt[a], i, r,
				                       100, ( (app.show_chr_sel==0) ? KEY_DIR_0+a : KEY_DIR_6+a ),
				                       b, 0, 0, 0, 0 );
			}
		}

		// a and b default to -1. a becomes show_chr during character selection, and for the status
		// menu (selMnu 1) with mnuFlg bit KEY_DIR_4 set, b gets the same value.
		b = a = -1;
		if( app.show_chr_sel != 0 ) {
			a = app.show_chr;
			if( app.selMnu == 1 && ( shared_data.mnuFlg & KEY_DIR_4 ) != 0 ) {	//	「ステータス」の表示は左右で違う
				b = a;
			}
		}
		if( mode == 0 && app.sub_cock_draw_cancel_flg == 0 ) {
			if( ( flg & KEY_DIR_4 ) == 0 || app.selMnu == 9 ) {
				// Time and gold are shown unless flg has bit KEY_DIR_4; selMnu 9 shows them either
				// way.
				time_gold_draw( app, KEY_DIR_10, 452 );
			}

			if( ( flg & KEY_DIR_4 ) == 0 ) {
				party_stat_draw( app, a, b, 0, app.selMnu, h );
				if( app.menu_act_time == 0 && app.show_chr_sel != 0 ) {
					// Member tap areas are 150 by 136 at y 502, starting at x KEY_DIR_8 and spaced
					// 154 apart.
					for( b=0 ; b< app.player_max ; b++) {
						i = KEY_DIR_8 + b*154 ;
						r = 502;
						sys_key_req( KEY_DIR_0+b, i, r, 150, 136, 1, 2 );
					}
				}
			}
			else
			{
				// パーティー編集メニュー
				if( ( shared_data.mnuFlg & 8320 ) != 0 && shared_data.dialogFlg == 0 ) {
					// Item use modes 6 and 2 pass 99 as the highlighted member instead of selUse.
					if( app.item_use_mode == 6 || app.item_use_mode == 2 ) {
						a = 99;
					}
					else {
						a = app.selUse;
					}
					for( b=0 ; b< app.player_max ; b++) {
						i = KEY_DIR_8 + b*154 ;
						r = 502;
						sys_key_req( KEY_DIR_0+b, i, r, 150, 136, 1, 2 );
					}
				}
				// The second argument is b as left by the code above: -1 or show_chr, or
				// player_max if the tap-area loop ran.
				party_stat_draw( app, a, b, 0, app.selMnu, 0 );
			}
		}

	}

	/// <summary>
	/// Returns the list position, not the quest id, of the first entry whose scr_flg[400+id] is 1.
	/// Failing that it takes the first with 3, then the first with 2, and returns -1 when there is
	/// none or the list is empty.
	/// </summary>
	short get_top_quest_no( GameLib app )		//お題のどこから表示するか
	{
		int a;
		short ret_val;
	
		ret_val = -1;
		for( a = 0; a < app.have_item_list_max; a++ ) {
			if( app.scr_flg[ 400+app.have_item_list[ a ] ] == 1 ) {
				ret_val = (short)a;
				break;
			}
		}
		if( ret_val == -1 ) {
			for( a = 0; a < app.have_item_list_max; a++ ) {
				if( app.scr_flg[ 400+app.have_item_list[ a ] ] == 3 ) {
					ret_val = (short)a;
					break;
				}
			}
		}
		if( ret_val == -1 ) {
			for( a = 0; a < app.have_item_list_max; a++ ) {
				if( app.scr_flg[ 400+app.have_item_list[ a ] ] == 2 ) {
					ret_val = (short)a;
					break;
				}
			}
		}
		
		return ret_val;
	}

	/// <summary>
	/// Walks quest_narabi_tbl over positions 0 to 83, or 84 to 104 when mode is non-zero, and
	/// returns the first quest id whose flag in the given array is 1, or -1. Unlike
	/// get_top_quest_no it returns an id and reads the array passed in.
	/// </summary>
	short get_now_quest( GameLib app, sbyte[] flg, int mode )
	{
		int st;
		int ed;
		int a;
		short sRetVal;
		// ｓｔからｅｄ番までのお題を検索する
		
		st = 0;
		ed = 84;
		if( mode != 0 )
		{
			st = 84;
			ed = 105;
		}
		sRetVal = -1;
		for( a = st; a < ed; a++ ) {
			if( flg[ 400+quest_narabi_tbl[a] ] == 1 ) {
				sRetVal = quest_narabi_tbl[a];
				break;
			}
		}
		return sRetVal;
	}

	void btl_msg_log_set(GameLib app, string msg,string msg2, int time)
	{
		// Concatenates the two parts into the first log line.
		app.btl_msg_log_tbl = string.Format("{0}{1}", msg, msg2);
	    app.btl_msg_log_time = ( short )time;
	    // A positive time gets five extra frames (60 becomes 65). Zero or negative is stored as
	    // given, and btl_msg_log_ctrl never counts a negative time down.
	    if( time > 0 ) {
	    	app.btl_msg_log_time += 5;
	    }
		// Reset on every set, so a caller wanting the yellow skill colour must set btl_skl_msg_flg
		// after this call.
		app.btl_skl_msg_flg = false;
	    app.moji_time = time + 5;
	}

	/// <summary>
	/// In auto battle the message clears both lines and takes the first line; otherwise it fills
	/// the second line with its own timer, padded by five frames like the first.
	/// </summary>
	void btl_msg_log_set2(GameLib app, string msg, int time)
	{
		int uv;
		if( app.btl_auto_flg  ) {
			btl_msg_log_clear(app);
			btl_msg_log_set(app, msg, "", time);
			return;
		}
		app.btl_msg_log_tbl2 = msg;
		app.btl_msg_log_time2 = ( short )time;
		if( time > 0 ) {
			app.btl_msg_log_time2 += 5;
		}
		uv = time + 5;
		app.moji_time = uv;
	}

	/// <summary>
	/// Decrements each positive timer once per call and blanks its text when the timer reaches 0.
	/// Negative timers are left alone, so their text stays until btl_msg_log_clear or a new set.
	/// </summary>
	void btl_msg_log_ctrl(GameLib app)
	{
		if( app.btl_msg_log_time > 0 )
		{
			app.btl_msg_log_time--;
			if( app.btl_msg_log_time == 0 )
			{
				app.btl_msg_log_tbl = "";
				app.btl_skl_msg_flg = false;
			}
		}
		if( app.btl_msg_log_time2 > 0 )		// Va.4.20
		{
			app.btl_msg_log_time2--;
			if( app.btl_msg_log_time2 == 0 )
			{
				app.btl_msg_log_tbl2 = "";
			}
		}

	}

	void btl_msg_log_draw(GameLib app)
	{
		int up;
		UnityEngine.Color uz;

		// Va.4.20
		if( app.btl_msg_log_time != 0 )	//戦闘システムメッセージ	( 何かしら掲示されている時は純粋なシステムメッセージ )
		{
			// req_col2 is saved before setColor(0) and put back after the fill, so the colour
			// state after the bar matches what it was before.
			uz = req_col2;
			setColor(0);
			fillRect_half( -screen_ofx, 550, screen_width+10, 100, 70);
			req_col2 = uz;     //don't fill white!!
			
			__setColor( app, 0xffffff );
		    if( app.btl_skl_msg_flg ){
		    	__setColor( app, 0xffff00 );
			}

			up = 0;
			if( app.btl_msg_log_time2 == 0 ){
				up = KEY_DIR_6;
			}
			drawStringCenter( app.btl_msg_log_tbl, -screen_ofx + 480 + disp_size_ofs, 560+up );
		}


	    // The second line sits KEY_DIR_24 down under a visible first line and reuses its 100-high
	    // bar. Alone, it draws its own 90-high bar and sits KEY_DIR_6 down.
	    if( app.btl_msg_log_time2 != 0 )	//ミッションメッセージ	( 繰り返し掲示表示がミッションのもの )
	    {
			up = KEY_DIR_6;
	    	if( app.btl_msg_log_time != 0 ) {
	    		up = KEY_DIR_24;
	    	}
	    	else {//important!!
	    		uz = req_col2;
				setColor(0);
				fillRect_half( -screen_ofx, 550, screen_width, 90, 70);
				req_col2 = uz;
	    	}
	    	__setColor( app, 0xffffff );
			drawStringCenter( app.btl_msg_log_tbl2, -screen_ofx + 480 + disp_size_ofs, 560 + up );
		}

	}

	/// <summary>
	/// Resets the pending move and rotate requests for the first KEY_DIR_4 characters: six ints to
	/// -1, two vectors to zero, four ints to -1 and two rotations to identity.
	/// </summary>
	void mov_rol_req_reset( GameLib app )
	{
		int a;
		int b;
		
		for( a=0 ; a<KEY_DIR_4; a ++ ) {
			for( b =0 ; b<6; b++ ) {
				app.btl_chr_trans_req[a, b] = -1;
			}
			for( b=0; b<2; b++ ) {
				app.btl_chr_trans_reqf[a, b].x = 0.0f;
				app.btl_chr_trans_reqf[a, b].y = 0.0f;
				app.btl_chr_trans_reqf[a, b].z = 0.0f;
			}
		}
		for( a =0 ; a<KEY_DIR_4; a++ ) {
			for( b=0; b<4; b++ ) {
				app.btl_chr_rotate_req[a, b] = -1;
			}
			for( b =0 ; b<2; b++ ) {
				app.btl_chr_rotate_reqf[a, b] = UnityEngine.Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// Unlike btl_msg_log_ctrl, this also ends messages set with a negative time.
	/// </summary>
	void btl_msg_log_clear(GameLib app)
	{
	    app.btl_msg_log_tbl = "";
	    app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = "";
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
	}

	/// <summary>
	/// Preselects a target for the current skill, using column 3 of its data row as the target
	/// type.
	/// </summary>
	void fast_tag_set( GameLib app, int mode )
	{
		fast_tag_set_sub( app, mode, 0, skill_data_tbl[app.skillIdxSta][3] );
	}
	/// <summary>
	/// Mode 0 picks an ally and any other mode picks an enemy. sel_mode 0 searches for the target;
	/// any other value keeps the current selUse and only applies the area. The choice is stored in
	/// selUse and expanded by btl_target_set or skl_target_set, and area_check records the chosen
	/// character's area.
	/// </summary>
	void fast_tag_set_sub( GameLib app, int mode, int sel_mode, int target )
	{
		int a;
		a = 0;
		btl_target_reset( app );
		app.area_check = 0;
		if( mode == 0 ) {
			if( sel_mode == 0 ) {
				do {
					// Target type 2, or column 11 equal to -2, selects the acting character at the
					// head of btl_act_que_tbl.
					if( target == 2 || skill_data_tbl[ app.skillIdxSta ][11] == -2 ) {
						app.selUse = (sbyte)shared_data.btl_act_que_tbl[0];
						break;
					}
					// Characters with any bit of 17301504 in their flags are skipped.
					if( a >= 0 && ( app.btl_chr_flg[a] & 17301504 ) == 0 ) {	// Ver1.53 変身中以外
						// Two cases count as revival: an item command (3) whose item type is
						// KEY_DIR_13 or KEY_DIR_14, and a skill command (2) whose column 8 is
						// KEY_DIR_8. These look for the first character with HP 0 or less; every
						// other case takes the first living one.
						if( ( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[ app.itemIdx ]][2] == KEY_DIR_13 || item_dat_tbl[ app.have_item_list[ app.itemIdx ] ][2]==KEY_DIR_14 ) ) || (app.btl_com_dat == 2 && skill_data_tbl[ app.skillIdxSta ][8] == KEY_DIR_8) ) {
							if( app.btl_chr_hp[a] <= 0 ) {							// 蘇生アイテムは、死んでいる対象
								app.selUse = a;
								break;
							}
						}
						else if( app.btl_chr_hp[a] > 0 ) {								// 蘇生系以外は生きている対象
							// Target types 4, 5 and 6 also require the front row (btl_chr_pos 0),
							// so a living back-row character is passed over.
							if( target == 4 || target == 6 || target == 5 ) {					// 前列・縦同列・横同列
								if( shared_data.btl_chr_pos[a] == 0 ) {
									app.selUse = a;								// 前列であれば対象に決定
									break;
								}
							}
							else {												// Ver1.12
								app.selUse = a;									// その他であれば対象に決定
								break;
							}
						}
					}
					// If the scan runs past the last player slot, the first living, unflagged
					// player is taken. If there is none, selUse keeps its previous value.
					if( ++a >= shared_data.btl_ply_max ) {
						a = 0;
						// ありえない選択時の、安全装置（何が起こるか分からんので）
						for( a=0 ; a<shared_data.btl_ply_max ; a ++ ) {
							if( app.btl_chr_hp[a] > 0 && ( app.btl_chr_flg[a] & 17301504 ) == 0 )	// Ver1.53 変身中は除く
							{
								app.selUse = a;
								break;
							}
						}
						break;
					}
				} while( true );
			}
			if( ( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[ app.itemIdx ]][2] == KEY_DIR_13 || item_dat_tbl[ app.have_item_list[ app.itemIdx ] ][2]==KEY_DIR_14 ) ) || (app.btl_com_dat == 2 && skill_data_tbl[ app.skillIdxSta ][8] == KEY_DIR_8) )
				btl_target_set( app, app.selUse );
			else
				skl_target_set( app, app.selUse, target );
			app.area_check = (sbyte)( shared_data.btl_chr_area[app.selUse] );
		}
		else {
			int b;
			if( sel_mode == 0 ) {
				// Scans enemy areas 4 to 10 for the first occupied one. If all are empty, a falls
				// back to btl_ply_max and the scan ends.
				b=4;
				a = -1;
				do {
					a=area_emy_idx_get( app, b ); // エリアにいるキャラクタのインデックス
					b++;
					if( b > 10 ){
						b = 4;
						a=shared_data.btl_ply_max;
						break;//ありえない選択時の、安全装置（何が起こるか分からんので）
					}
				} while( a == -1 );
				// target_reset's result minus btl_ply_max makes a an enemy-relative index, so
				// enemy a lives at slot a + btl_ply_max.
				a=target_reset( app, a, 0 )-shared_data.btl_ply_max; // ターゲットを決定
				do {
					// Once areas run out, the loop stops without changing selUse.
					if( b > 10 ) {
						a = 0;
						break;
					}
					if( a >= 0 && app.btl_chr_hp[a+shared_data.btl_ply_max] > 0 && ( app.btl_chr_flg[ a+shared_data.btl_ply_max ] & 131072 ) == 0 ) {	// Ver1.61 眷属の時は対象にしない
						// An enemy is accepted if it is in the front row or has size 4 or 2. A
						// back-row enemy is also accepted when the target type is not 4, 5 or 6.
						// Enemies with flag 131072 are never chosen.
						if( shared_data.btl_chr_pos[a+shared_data.btl_ply_max] == 0 || app.btl_chr_size[a+shared_data.btl_ply_max] == 4 || app.btl_chr_size[a+shared_data.btl_ply_max] == 2 || target != 4 && target != 6 && target != 5 && shared_data.btl_chr_pos[a+shared_data.btl_ply_max] == 1 ) // Ver1.12 大モンスターは眷属以外チェックを外す
						{
							app.selUse = a;
							break;
						}
					}
					b++;
					// An empty area returns -1, which stays negative after the subtraction, so the
					// a >= 0 test rejects it and the scan moves on.
					a=area_emy_idx_get( app, b )-shared_data.btl_ply_max; // エリアにいるキャラクタのインデックス
				} while( true );
			}
			skl_target_set( app, app.selUse+shared_data.btl_ply_max, target );
			// Enemy areas are the numbers 4 to 10 scanned above; subtracting 4 makes area 4 read
			// as 0.
			app.area_check = (sbyte)( shared_data.btl_chr_area[app.selUse+shared_data.btl_ply_max]-4 );
		}
	}


	/// <summary>
	/// Redraws the target highlight for the current battle phase and then sets tag_set_flg. Phase 6
	/// marks the ally area of the selected skill or item. Phase 7 first darkens the enemies that
	/// cannot be chosen, then marks the area. Phase 4 only redraws the area.
	/// </summary>
	void tag_sel_draw( GameLib app )
	{
		int a;

		switch( app.btl_pha )
		{
		case 6:		// ターゲット選択中	// Ver1.15
			btl_target_reset( app );
			btl_chr_icade_reset(  app );
			// skill target set
			if( app.btl_com_dat == 3 ) {
				skl_target_set( app, app.selUse, item_effect_no_tbl[ app.have_item_list[ app.itemIdx ] ][1] );
				tag_area_draw_sub( app );
			}
			else {
				skl_target_set( app, app.selUse, skill_data_tbl[ app.skillIdxSta ][3] );
				tag_area_draw_sub( app );
			}
			break;

		case 7:
			btl_target_reset( app );
			btl_chr_icade_reset(  app );
			if( app.btl_com_dat == 3 ) {
				// For items with target type 4 to 6, back-row enemies of a size other than 4 or 2
				// are darkened.
				for( a=shared_data.btl_ply_max; a<app.btl_chr_max; a++ ) {
					if( app.btl_chr_size[a] != 4 && app.btl_chr_size[a] != 2 && item_effect_no_tbl[ app.have_item_list[ app.itemIdx ] ][1] >= 4 && item_effect_no_tbl[ app.have_item_list[ app.itemIdx ] ][1] <= 6  && shared_data.btl_chr_pos[a] == 1 ) {	// Ver1.12大モンスターを除く
						// Darkening multiplies the stored RGB by 0.2 and keeps the current alpha.
						g3d_col_set_chr( app, a, app.btl_chr_col[a, 0]*0.2f, app.btl_chr_col[a, 1]*0.2f, app.btl_chr_col[a, 2]*0.2f, app.btl_chr_alpha_now[a], 0 );
						// When the enemy's monster data bit is set, its number is 144 or more and
						// takado_op_end is false, slot btl_ply_max+5 is darkened with the same
						// colour.
						if( ( app.monster_dat_tbl[a-shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON ) != 0 && app.btl_emy_no[a-shared_data.btl_ply_max] >= 144 && !app.takara_op_end )
						{//橙雪狼
							g3d_col_set_chr( app, shared_data.btl_ply_max+5, app.btl_chr_col[a, 0]*0.2f, app.btl_chr_col[a, 1]*0.2f, app.btl_chr_col[a, 2]*0.2f, app.btl_chr_alpha_now[a], 0 );
						}
					}
				}
				skl_target_set( app, app.selUse+shared_data.btl_ply_max, item_effect_no_tbl[ app.have_item_list[ app.itemIdx ] ][1] );
			}
			else {
				for( a=shared_data.btl_ply_max; a<app.btl_chr_max; a++ ) {
					// For a plain attack (command 1), an enemy is darkened when btl_atk_chk
					// returns 0 and the attacker has none of weapons 83, 104, 107, 125 or 167.
					// Skills use the same back-row rule as items, with the skill's column 3 as the
					// target type.
					if(	( app.btl_com_dat == 1 && btl_atk_chk( app, a ) == 0 &&
						chr_wep_chk( app, shared_data.btl_act_que_tbl[0], 83 ) == 0 &&
						chr_wep_chk( app, shared_data.btl_act_que_tbl[0], 104 ) == 0 &&
						chr_wep_chk( app, shared_data.btl_act_que_tbl[0], 107 ) == 0 &&
						chr_wep_chk( app, shared_data.btl_act_que_tbl[0], 125 ) == 0 &&
						chr_wep_chk( app, shared_data.btl_act_que_tbl[0], 167 ) == 0 ) ||
						( app.btl_com_dat != 1 && app.btl_chr_size[a] != 4 && app.btl_chr_size[a] != 2 && skill_data_tbl[ app.skillIdxSta ][3] >= 4 && skill_data_tbl[ app.skillIdxSta ][3] <= 6  && shared_data.btl_chr_pos[a] == 1 ) ) {	// Ver1.12大モンスターを除く
							g3d_col_set_chr( app, a, app.btl_chr_col[a, 0]*0.2f, app.btl_chr_col[a, 1]*0.2f, app.btl_chr_col[a, 2]*0.2f, app.btl_chr_alpha_now[a], 0 );
						if( ( app.monster_dat_tbl[a-shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON ) != 0 && app.btl_emy_no[a-shared_data.btl_ply_max] >= 144 && !app.takara_op_end )
						{//橙雪狼
							g3d_col_set_chr( app, shared_data.btl_ply_max+5, app.btl_chr_col[a, 0]*0.2f, app.btl_chr_col[a, 1]*0.2f, app.btl_chr_col[a, 2]*0.2f, app.btl_chr_alpha_now[a], 0 );
						}

						}
				}
				skl_target_set( app, app.selUse+shared_data.btl_ply_max, skill_data_tbl[ app.skillIdxSta ][3] );
			}
			tag_area_draw_sub( app );
			break;

		case 4:	// モンスターターゲット選択中表示	// Ver1.15
			tag_area_draw_sub( app );
			break;
		}

		app.tag_set_flg = true;
	}
}
