/*
 * Saves and loads game state through numbered record files under mem_path, rebuilds map resources
 * over several frames after a load or map change, and fetches data files over HTTP. game_save
 * packs scr_flg (2000 bytes) and scr_hensu (2000 shorts as low/high byte pairs) into the 6000
 * bytes of any_buff and writes record 2 + slot; game_load reads the same layout back and hands off
 * to load_set. coroutine_map_res_read yields a frame after each heavy step, forcing garbage
 * collection and asset unloading in between, and coroutine_pha gates its image stage. The download
 * coroutines report through data_download_end_flg and data_download_progress_add, which the caller
 * polls. Files fetched in parts are joined by sub_download_file_make, and chk_md5 checks a file
 * against its stored hash file.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System;
using System.IO;
using System.Security.Cryptography;
/// <summary>
///     ゲームシステム
/// </summary>
public partial class gameSystem {
	/// <summary>
	/// Download status, set by down_file_write and ver_file_write: 1 after a file is written, 2 on
	/// a network error or a version file of the wrong length, 3 on a file error. The coroutines
	/// reset it to 0 before the next request.
	/// </summary>
	int data_download_end_flg;
	short data_download_progress_add;
	// By place index (gctrl_map_idx_get), the files map_data_read reads by type: 0 tiles, 1 overlay, 2 scroll stop areas, 3 warps, 4 encounter areas, 5 heights.
	string[][] map_ptn_file_tbl = {
		new string[] { "map_00_ptn", "", "map_00_stp", "map_00_wrp", "map_00_emy", "map_00_hgt" },
		new string[] { "map_01_ptn", "", "map_01_stp", "map_01_wrp", "map_01_emy", "map_01_hgt" },
	};
	// By map - 1: pairs of (scroll stop area, smallest zoom) for the maps other than the field.
	int[][] map_zoom_limit_tbl = { new int[] { } };
	/// <summary>
	/// Used with screen_width to count 60-pixel cells as (size + 59) / 60, which rounds up. For
	/// example, 640 gives 11.
	/// </summary>
	static int screen_height;
	
	/// <summary>
	/// セーブ
	/// </summary>
	private int game_save(GameLib app, long timew, int save_no)
	{
		int i;
		// Starts at 1 so that a slot write which fails, and so skips the summary save, is judged
		// on ret alone.
		int ch = 1;
		int ret;
		
		app.startGameTime = currentTimeMillis();
		// The 64-bit timew is split into four 16-bit pieces, lowest first, in scr_hensu[280..283],
		// so the whole value fits in the short array.
		app.scr_hensu[280] = (short)(timew & 0xffff);
		app.scr_hensu[281] = (short)(((timew >> 16) & 0xffff));
		app.scr_hensu[282] = (short)(((timew >> 32) & 0xffff));
		app.scr_hensu[283] = (short)(((timew >> 48) & 0xffff));
		
		// The milliseconds become hours and seconds within the hour. For example, 7,384,000 ms is
		// 7384 s, which gives 2 in [284] and 184 in [285]; [285] stays in 0..3599.
		timew /= 1000; //mS→S
		app.scr_hensu[284] = (short)(timew / 3600);
		timew %= 3600;
		
		app.scr_hensu[285] = (short)timew;
		
		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
		
		// The mem_ arrays are made to mirror the state being saved.
		for (i = 0; i < 2000; i++) 
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (i = 0; i < 2000; i++) 
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}

		// Slot 3 (record 5) stores the player's live position and facing into both arrays at 294,
		// 295 and 1110. These writes must land in scr_hensu before it is packed below, or the
		// record would hold stale values.
		if (save_no == 3) 
		{
			app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
		} 
		else 
		{
			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}
		
		// Buffer layout: bytes 0..1999 are the flags, and 2000..5999 are the 2000 shorts, low byte
		// first. This is the 6000-byte size that _initRecordStore gives each slot record.
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 2000);

		// Returns 6000 on success and -1 if the write threw.
		ret = data_idx_save(app, app.any_buff, (2 + save_no), 0, 6000);
		// For regular slots 0..2, the summary is written only after a good slot write. The slot
		// number is kept in sys_save[4], record 0 is rewritten, and kakin_hensu is written to
		// record 6 in every case.
		if (save_no < 3) 
		{
			if (ret > 0)
			{
				ch = save_data_info_save(app, save_no, app.scr_hensu, app.scr_flg);
			}
			
			shared_data.sys_save[4] = (sbyte)save_no;
			data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
		} 
		else 
		{
			// The marker in sys_save[KEY_DIR_5] is what quick_save_chk reads; it is set only if
			// the suspend record was written.
			if (ret > 0)
			{
				shared_data.sys_save[KEY_DIR_5] = 1;
				data_idx_save(app, shared_data.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
		}
		// Any failure gives -1; otherwise the caller gets the 6000 bytes written.
		if (ret < 0 || ch < 0) 
		{
			ret = -1;
		}
		
		return ret;
	}

	private void game_load(GameLib app, int load_no)
	{
		int i;
		// Both arrays start at zero. data_idx_load also clears the buffer, so a missing or short
		// record leaves the missing part as zeros rather than old state.
		for (i = 0; i < 2000; i++) {
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for (i = 0; i < 2000; i++) {
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}
		
		data_idx_load(app, app.any_buff, (2 + load_no), 6000);

		// Unpacks the layout that game_save wrote: flags from bytes 0..1999, shorts from byte 2000
		// on.
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 2000);
		
		// Overwrites flags 185..190, 201..229 and 66 and scr_hensu[KEY_DIR_23] with the values
		// packed in kakin_hensu, so these come from that array and not from the slot record.
		get_kakin_event_flg(app);
	
		if (shared_data.crack_flg == 0) {
			app.scr_flg[KEY_DIR_17] = 0;
		} else {
			app.scr_flg[KEY_DIR_17] = 1;
		}
		
		app.scr_hensu[59] = 0;
		// Regular slots leave the mem_ arrays at zero. The suspend slot copies the loaded state
		// into them first and then calls load_set with true.
		if (load_no < 3) {

			load_set(app, false);
		} 
		else 
		{
			for (i = 0; i < 2000; i++) {
				app.mem_flg[i] = app.scr_flg[i];
			}
			for (i = 0; i < 2000; i++) {
				app.mem_hensu[i] = app.scr_hensu[i];
			}
			load_set(app, true);
		}
		
		// Marks the load as done and resets the layer zoom.
		game_q_save_flg = 1;
		app.bk_layer_zoom = 0;
		app.game_load_flg = 1;
	}

	private int quick_save_chk(GameLib app)
	{
		int ret = 0;
		// Returns 1 while the marker that game_save sets after a successful slot 3 write is
		// non-zero.
		if (shared_data.sys_save[KEY_DIR_5] != 0) {
			ret = 1;
		}
		return ret;
	}
	
	private void cock_half_wait_init(GameLib app)
	{
		// When a direction is held (key_deg other than -1) or icade_move_key_on reports a key, the
		// wait is 0. Otherwise it is set to KEY_DIR_28, with the draw alpha at 100.
		if((shared_data.key_deg != -1) || (icade_move_key_on()))
		{
			app.cock_half_wait = 0;
		} 
		else 
		{
			app.cock_half_wait = KEY_DIR_28;
			app.cock_draw_alpha = 100;
		}
	}
	
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int result = -1;
		
		// An empty name (the overlay column in both rows) skips reading and returns 1, so the
		// caller sees it as a success. idx must be 0 or 1, the table's only rows. Reads are capped
		// at 524288 bytes.
		if(map_ptn_file_tbl[idx][type].Length > 0)
		{
			result = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
		} 
		else 
		{
			result = 1;
		}
		
		return result;
	}

	/// <summary>
	/// パーティの色チェンジ中のチェック
	/// </summary>
	/// <returns>true:1人以上がカラーチェンジ中 false:カラーチェンジ中でない</returns>
	/// <param name="mode">0:本来の意味のとおりのチェック 1:変身中でないかどうか</param>
	private bool party_col_chg_chk(GameLib app, int mode)
	{
		return party_col_chg_chk_sub(app, app.scr_hensu, mode);
	}
	/// <summary>
	/// パーティの色チェンジ中のチェック
	/// </summary>
	/// <returns>true:1人以上がカラーチェンジ中 false:カラーチェンジ中でない</returns>
	/// <param name="mode">0:本来の意味のとおりのチェック 1:変身中でないかどうか</param>
	private bool party_col_chg_chk_sub(GameLib app, short[] hensu, int mode)
	{
		bool ret = false;

		// True once hensu[KEY_DIR_10] reaches 190. With a non-zero mode, a hensu[KEY_DIR_12] of 30
		// or more turns it back to false. For example, 200 and 40 give true for mode 0 and false
		// for mode 1.
		if(hensu[KEY_DIR_10] >= 190)
		{
			ret = true;
		}
		
		if((ret) && (mode != 0) && (hensu[KEY_DIR_12] >= 30))
		{
			ret = false;
		}
		
		return ret;
	}
	
	private int map_zoom_limit_chk(GameLib app)
	{
		int i;
		// The field (scr_hensu[299] == 0) always gets 10. Other maps search row map - 1 for the
		// player's stop area, and the first matching pair wins; with no match the result stays 10.
		// With the single empty row, map 1 always gets 10.
		int min = 10;

		if(app.scr_hensu[299] != 0)
		{
			int map_stop_area_id = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			
			for(i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; i += 2)
			{
				if(map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 0] == map_stop_area_id)
				{
					min = map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 1];
					break;
				}
			}
		}
		
		return min;
	}

	public IEnumerator coroutine_map_res_read(GameLib app)
	{
		// This pattern repeats after each heavy step: collect, wait for finalizers, collect again,
		// unload unused assets, then yield one frame, so memory is freed before the next load.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;

		// Images and fonts are reloaded only when the caller has set coroutine_pha to 1. The rest
		// runs on every pass.
		if(coroutine_pha == 1) 
		{
			// マップ変更かつ別マップへ
			if(app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300]) 
			{
				// The field and the other maps differ only in mini-map size. The cell counts round
				// up, so a 960-pixel width gives 16 cells.
				if (0 == app.scr_hensu[299])
				{
					
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);
					
					app.mini_map_put_size_x = KEY_DIR_12;
					app.mini_map_put_size_y = KEY_DIR_12;
				}
				else
				{
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);

					app.mini_map_put_size_x = KEY_DIR_SHARP;
					app.mini_map_put_size_y = KEY_DIR_SHARP;
				}
				
				mov_yuka_chk_init(app);
				app.enco_chk_flg = 0;
				
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect(); // 2回呼ばないと開放されない事がある
				Resources.UnloadUnusedAssets();
				yield return 0;
				
				map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);
				
				// Updated only after the map images and enemy table are loaded, so the next
				// comparison above sees the map as loaded.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];
				
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect(); // 2回呼ばないと開放されない事がある
				Resources.UnloadUnusedAssets();
				yield return 0;
				
				if(app.scr_hensu[299] == 0) 
				{
					char_font_set(app, KEY_DIR_20);
					
				} else {
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				
				app.map_op_del_flg = false; // 1「■」が表示された時、他マップから帰ってきたときに、2「 」のフォントを読まないように。
			} else {
				if(app.map_op_del_flg) 
				{ // 1で何も起きずに2の時入る。
					if(app.scr_hensu[299] == 0) {
						char_font_set(app, KEY_DIR_20);
					} else {
						char_font_set(app, USER_KEY_BUTTON_MAX);
					}
					app.map_op_del_flg = false; // ここも必要。送って帰るとON状態だから、1で、何も起きなかった場合2で確実にOFFにしたい。また戻ってきたときONならフォント特殊化を行ってしまうため。
				}
			}
			
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect(); // 2回呼ばないと開放されない事がある
			Resources.UnloadUnusedAssets();
			yield return 0;
			
			image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
			
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect(); // 2回呼ばないと開放されない事がある
			Resources.UnloadUnusedAssets();
			yield return 0;
			
			image_ptn_set_name_png(app, "set1", KEY_DIR_0, null, -1, KEY_DIR_8, KEY_ALL_WORK_IDX);
			
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect(); // 2回呼ばないと開放されない事がある
			Resources.UnloadUnusedAssets();
			yield return 0;

			map_chr_img_set2(app, app.scr_hensu[299]);

			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect(); // 2回呼ばないと開放されない事がある
			Resources.UnloadUnusedAssets();
			yield return 0;
		}

		coroutine_pha = 2;
		
		// mapNum packs field and place as field * 4 + place. For example, field 1 and place 2 give
		// 6.
		app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
		
		gctrl_gchr_init(app);

		gchr_init(app);
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		// The script is two files joined in scr_data: the common file with number 000, then the
		// file numbered field + 1 appended at the end of the first. japan picks the prefix.
		// scr_init gets the total size.
		string fname = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", 0);
		int scr_size = file_read(fname, app.scr_data, 0, app.scr_data.Length);
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
	
		fname = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", app.scr_hensu[299] + 1);
		scr_size += file_read(fname, app.scr_data, scr_size, app.scr_data.Length);
		scr_init(app, 0, scr_size);
		app.scr_hensu[0] = 3;

		effect_work_init();
		
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		
		// After a flight that ends on the field (flag 62), the airship offset is 96 and the
		// airship type is set. A pending effect state of 3 plays its effect once and is cleared.
		if(app.scr_flg[62] != 0 && app.scr_hensu[299] == 0) {
			app.air_ship_ofy = 96;

			app.scr_flg[62] = 0;
			app.scr_flg[KEY_DIR_25] = (sbyte)airship_typ_get(app);
			app.scr_flg[58] = 0;

			if(app.scr_flg[KEY_DIR_ANA_ALL4] == 3) {
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			}
		}
		
		// When continuing, airship types 2 and 3 keep the offset, and flag 60 suppresses the map
		// name.
		if(app.continue_flg != 0) {
			if(app.scr_flg[KEY_DIR_25] == 2 || app.scr_flg[KEY_DIR_25] == 3) {
				app.air_ship_ofy = 96;
			}
			if(app.scr_flg[60] != 0) {
				app.map_name_cancel = 1;
			}
		}
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		map_bgm_req_set(app);
		
		// On a fresh entry, scr_hensu[100..] is cleared for KEY_DIR_8 entries. The first two are
		// kept while niku_reset_cancel_flg is set, and that flag is cleared later in this pass, so
		// it affects only one load.
		if(app.continue_flg == 0) {
			int i;
			for(i = 0; i < KEY_DIR_8; i++) {
				if(app.niku_reset_cancel_flg != 0 && i < 2) continue;
				app.scr_hensu[100 + i] = 0;
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[763] = 0;
			sp_chr_init(app);
		} else {
			// When continuing, if 310 and 1094 are zero and 1106 is in 0..3, 310 gets srnd modulo
			// 4 plus 1.
			if(app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && app.scr_hensu[1106] + 1 <= 4) {
				app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
			}
		}
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		app.scr_hensu[261] = 0;
		shared_data.mnuFlg = 0;
		app.selMnu = 0;
		app.map_rewrite_flg = 1;
		shared_data.joy_wait = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];
		
		// Tables are looked up by the place masked with KEY_DIR_3, while mapNum keeps the full
		// value.
		int idx = app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		idx &= KEY_DIR_3;
		
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], idx);
		map_ex_ptn_tbl_get(app, app.scr_hensu[299], idx);		
		app.scr_min_x = app.scr_min_y = 0;
		// Scroll limits are in pixels: cell counts times 60, so 40 cells give 2400.
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		// A zero scr_hensu[290] gives one scroll view over the whole screen. Otherwise there are
		// two half-width views side by side, each with (cells + 1) / 2 columns (16 gives 8), and
		// the second starts at x = width / 2.
		if(app.scr_hensu[290] == 0) {
			gctrl_v2_scr_data_set(app, 0, app.scr_hensu[1395], 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60), screen_width, screen_height);
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		} else {
			v2_scr_cnt_set(app, 1);
			gctrl_v2_scr_data_set(app, 0, 0, 0, 0, (short)(((((short)((screen_width + 59) / 60)) + 1)) / 2), (short)((screen_height + 59) / 60), screen_width / 2, screen_height);
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			gctrl_v2_scr_data_set(app, 1, 1, (ushort)(screen_width / 2), 0, (short)(((((short)((screen_width + 59) / 60)) + 1)) / 2), (short)((screen_height + 59) / 60), screen_width / 2, screen_height);
			gctrl_v2_scr_stop_set(app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		gctrl_v2_scr_push(app, 0);
		
		gctrl_map_height_get(app, app.scr_hensu[299], idx);
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;
		gctrl_map_stop_get(app, app.scr_hensu[299], idx);
		gctrl_map_worp_get(app, app.scr_hensu[299], idx);
		
		app.map_scroll_hosei_flg = 1;
		
		// Flag 60 moves into 59 and is cleared, so it applies to this one load only.
		if(app.scr_flg[60] == 0) {
			app.scr_flg[59] = 0;
		} else {
			app.scr_flg[59] = 1;
			app.scr_flg[60] = 0;
		}
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
		yield return 0;

		app.scr_btl_field = -1;
		
		// Clears a 960 by 640 area to colour 0 before the map is drawn.
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		
		map_name_chk(app, app.scr_hensu[260]);
		
		if(app.scr_flg[KEY_DIR_ANA_ALL4] >= 2) {
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
		}
		
		if(map_escape_tbl[app.scr_hensu[260]][0] != 9999) { // 0はダミー、逃げられる敵がいるのか
			app.scr_hensu[268] = 0;
		}
		
		app.niku_reset_cancel_flg = 0;
		btl_wait_jyoken_reset(app);
		btl_eve_work_init(app);
		cock_half_wait_init(app);
		
		map_top_obj_init(app);
		
		// Marks the load as finished.
		coroutine_pha = 0;
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
	}
	
	public IEnumerator coroutine_data_download(GameLib app)
	{
		// Requests go to a fixed base address with the file name appended.
		string url = "http://files.example/apk_files/AD00570000/";
		string path;
		
		// storage_mode 1 writes to sdcard_path, any other value to mem_path.
		if(storage_mode == 1)
		{
			path = sdcard_path; 
		} else {
			path = mem_path;
		}
		
		string fname;
		WWW www;

		// A file split into parts (more than one in sub_download_file_tbl) first gets its
		// whole-file hash file "_hs.bin", but only before part 0. Any failure ends the coroutine
		// with end_flg left at 2 or 3.
		if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1)
		{
			if(data_download_sub_idx[data_download_tbl[data_download_idx]] == 0)
			{
				fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
				www = new WWW(url + fname);
				yield return www;
				
				if (www.error == null) 
				{
					down_file_write(path+fname, www.bytes);
					
				} else {
					data_download_end_flg = 2;
				}
				
				www.Dispose();
				www = null;

				if(data_download_end_flg == 1)
				{
					data_download_end_flg = 0;
				} else {
					yield break;
				}
			}
			
			// Names a part's hash file. The "{n, 2:d2}" fields pad to two digits, so part 3 of
			// file 7 is X03, then dl_fname, then 07_hs.bin.
			fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", 
				data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], 
				dl_fname, 
				data_download_tbl[data_download_idx] 
			);
		} else {

			fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
		}
		
		// Fetches the hash file of the part or single file, then the data file only if that hash
		// file was written (end_flg 1).
		www = new WWW(url + fname);
		yield return www;
		
		if (www.error == null) 
		{
			down_file_write(path+fname, www.bytes);
			if(data_download_end_flg == 1)
			{
				data_download_end_flg = 0;
				if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1)
				{
					fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", 
							data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], 
							dl_fname, 
							data_download_tbl[data_download_idx] 
					);
				} else {
					// Single files use the extension from download_file_ext_tbl; parts always end
					// in .bin.
					fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				}
				www = new WWW(url + fname);
				// Polls every frame so the progress can be shown while the data file downloads.
				while (!www.isDone)
				{
					if (www.error == null)
					{
						data_download_progress_add = (short)(100 * www.progress);
					}
					yield return 0;
				}
				if (www.error == null)
				{
					data_download_progress_add = (short)(100 * www.progress);
				}
				
				yield return www;
				
				if (www.error == null) 
				{
					// Shows 100 for one frame before writing. down_file_write then leaves end_flg
					// at 1 or 3 for the caller.
					data_download_progress_add = 100;
					yield return 0;

					down_file_write(path+fname, www.bytes);
				} 
				else 
				{
					data_download_end_flg = 2;
					data_download_progress_add = 0;
				}
			} else {
				data_download_end_flg = 3;
				data_download_progress_add = 0;
			}
		} else {
			data_download_end_flg = 2;
			data_download_progress_add = 0;
		}
		www.Dispose();
		www = null;
	}
	
	public IEnumerator coroutine_data_chk(GameLib app)
	{
		string url = "http://files.example/apk_files/AD00570000/";
		// Uses data_download_idx directly as the file number, not through data_download_tbl.
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
		WWW www = new WWW(url + fname);
		while (!www.isDone)
		{
			if (www.error == null)
			{
				data_download_progress_add = (short)(100 * www.progress);
			}

			yield return 0;
		}
		if (www.error == null)
		{
			data_download_progress_add = (short)(100 * www.progress);
		}

		yield return www;
		
		if (www.error == null) 
		{
			data_download_progress_add = 100;
			yield return 0;
			string path;
			
			if(storage_mode == 1)
			{
				path = sdcard_path; 
			} else {
				path = mem_path;
			}
			
			// Only a file exactly KEY_DIR_4 bytes long is accepted; any other length counts as
			// error 2.
			if(www.bytes.Length == KEY_DIR_4)
			{
				ver_file_write(path+fname, www.bytes);
			} else {
				data_download_end_flg = 2;
				data_download_progress_add = 0;
			}
		} else {
			data_download_end_flg = 2;
			data_download_progress_add = 0;
		}
		www.Dispose();
		www = null;
	}

	private void down_file_write(string path, byte[] data)
	{
		try 
		{
			// Replaces any existing file and reports 1 or 3 through data_download_end_flg.
			System.IO.File.WriteAllBytes(path, data);
			data_download_end_flg = 1;
		} 
		catch (Exception)
		{
			data_download_end_flg = 3;
		}
	}

	private void ver_file_write(string path, byte[] data)
	{
		byte[] byte_data = null;
		try 
		{
			// Compares the stored file with the new data byte by byte. A mismatch, or a stored
			// file longer than KEY_DIR_4, sets i to 9999 and forces a rewrite; matching contents
			// leave the file untouched. Either way the result is 1.
			byte_data = System.IO.File.ReadAllBytes(path);
	
			int i;
			for(i = 0; i < byte_data.Length; i++)
			{
				if(i >= KEY_DIR_4 || byte_data[i] != data[i])
				{
					i = 9999;
					break;
				}
			}
			
			data_download_end_flg = 1;
			
			if(i == 9999)
			{
				System.IO.File.WriteAllBytes(path, data);
			}
		}
		catch (Exception)
		{
			// A null byte_data means the stored file could not be read (for example, it is
			// missing), so the data is written fresh. A failure after reading gives 3.
			if(byte_data == null) {
				try 
				{
					System.IO.File.WriteAllBytes(path, data);
					data_download_end_flg = 1;
				}
				catch (Exception)
				{
					data_download_end_flg = 3;
				}
			} else {
				data_download_end_flg = 3;
			}
		}
	}
	
	private bool chk_md5(string fname, string fname_hs)
	{
		bool ret = false;
		
		// Both files must exist. The 16-byte MD5 of fname must match the first 16 bytes of
		// fname_hs, and later bytes are ignored. A read error, or a hash file shorter than 16
		// bytes, throws and gives false.
		if((System.IO.File.Exists(fname)) && System.IO.File.Exists(fname_hs))
		{
			try 
			{
				byte[] input = System.IO.File.ReadAllBytes(fname);
				byte[] input_hs = System.IO.File.ReadAllBytes(fname_hs);
				
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				
				byte[] output = md5.ComputeHash(input);
				
				ret = true;
				
				int i;
				for(i = 0; i < output.Length; i++)
				{
					if(input_hs[i] != output[i])
					{
						ret = false;
						break;
					}
				}
			}
			catch (Exception)
			{
				ret = false;
			}
		}
		
		return ret;
	}
	
	private int get_all_data_download_max()
	{
		int i;
		
		// Counts each split file as its number of parts. For example, three files where one has 4
		// parts give 3 + 4 - 1 = 6.
		int all_data_download_max = data_download_max;
		
		for(i = 0; i < data_download_max; i++)
		{
			if(sub_download_file_tbl[data_download_tbl[i]] > 1)
			{
				all_data_download_max += data_download_sub_max[data_download_tbl[i]];
				all_data_download_max--;
			}
		}
		
		return all_data_download_max;
	}
	
	private int get_all_data_download_idx(int mode)
	{
		int i;
		
		// The overall position is the file index plus the parts done for every split file in the
		// list. With a non-zero mode, one is taken off when the current split file has all its
		// parts done. For example, index 1 on a file with 4 of 4 parts done gives 5, or 4 with
		// mode 1.
		int all_data_download_idx = data_download_idx;
		
		for(i = 0; i < data_download_max; i++)
		{
			if(sub_download_file_tbl[data_download_tbl[i]] > 1)
			{
				all_data_download_idx += data_download_sub_idx[data_download_tbl[i]];
			}
		}

		if((mode != 0) && (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1))
		{
			if(data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
			{
				all_data_download_idx--;
			}
		}
		
		return all_data_download_idx;
	}
	
	private int sub_download_file_make(string str, int idx)
	{
		int i;
		int ret = 0;
		int fssize;
		string dst_fname;
		string src_fname;
		FileStream dstram = null;
		FileStream srcram = null;
		// Copies in 1 MiB chunks (512 * 2048 bytes).
		byte[] p_recvBuff = new byte[512 * 2048];
		
		dst_fname = string.Format("{0}{1}{2, 2:d2}.{3}",
			str, 
			dl_fname, 
			idx, 
			download_file_ext_tbl[idx]
		);
		
		try 
		{
			dstram = new FileStream(dst_fname, FileMode.Create, FileAccess.Write); 

			// Joins parts X00 to X(n-1) in order into one file with the table's extension, where n
			// is sub_download_file_tbl[idx].
			for (i = 0; i < sub_download_file_tbl[idx]; i++)
			{
				src_fname = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin",
					str, 
					i, 
					dl_fname, 
					idx 
				);
				
				srcram = System.IO.File.OpenRead(src_fname);
				
				while ((fssize = srcram.Read(p_recvBuff, 0, p_recvBuff.Length)) != 0) 
				{
					dstram.Write(p_recvBuff, 0, fssize);
				}
				srcram.Close();
				srcram.Dispose();
				srcram = null;
			}
		}
		catch (Exception)
		{
			ret = -1;
		}
		finally 
		{
			if(dstram != null)
			{
				dstram.Close();
				dstram.Dispose();
			}
			if(srcram != null)
			{
				srcram.Close();
				srcram.Dispose();
			}
			// On any error both streams are closed and the partial output file is deleted, so a
			// failed join returns -1 and leaves no output file.
			if((ret != 0) && (System.IO.File.Exists(dst_fname)))
			{
				try 
				{
					System.IO.File.Delete(dst_fname);
				}
				catch (Exception)
				{
				}
			}
		}
		return ret;
	}
	
	private void get_kakin_event_flg(GameLib app)
	{
		int i;

		// Each of kakin_hensu[2..19] packs two flag bytes: the high byte goes to the first flag of
		// a pair, the low byte to the second. Entries 0..2 fill flags 185..190 and entries 3..16
		// fill 201..228. Entry 17 splits its bytes: flag 229 gets the low four bits of the high
		// byte, flag 66 gets bits 4..7 of the low byte, and scr_hensu[KEY_DIR_23] gets bits 0..3.
		for(i = 0; i < 18; i++)
		{
			sbyte now  = (sbyte)((app.kakin_hensu[2 + i] >> 8) & 0x00ff);
			sbyte past = (sbyte)((app.kakin_hensu[2 + i]) & 0x00ff);
			
			if(i < 3) {
				app.scr_flg[185 + (i * 2) + 0] = now;
				app.scr_flg[185 + (i * 2) + 1] = past;
			} else if(i < 17) {
				app.scr_flg[201 + ((i - 3) * 2) + 0] = now;
				app.scr_flg[201 + ((i - 3) * 2) + 1] = past;
			} else {
				app.scr_flg[201 + ((i - 3) * 2) + 0] = (sbyte)((now) & 0x0f);
				app.scr_flg[66]                      = (sbyte)((past >> 4) & 0x0f);
				app.scr_hensu[KEY_DIR_23] = (short)((past) & 0x0f);
			}
		}
	}
	
	private void set_kakin_event_flg(GameLib app)
	{
		int i;
		
		short set;
		
		for(i = 0; i < 18; i++)
		{
			
			if(i < 3) {
				// Masking each sbyte with 0xff stops sign extension; a flag of -1 packs as 0xff,
				// not as all ones in the short. This is the reverse of get_kakin_event_flg, and
				// the result is then written to record 6.
				set = (short)(((app.scr_flg[185 + (i * 2) + 0] & 0xff) << 8) | (app.scr_flg[185 + (i * 2) + 1] & 0xff));
			} else if(i < 17) {
				set = (short)(((app.scr_flg[201 + ((i - 3) * 2) + 0] & 0xff) << 8) | (app.scr_flg[201 + ((i - 3) * 2) + 1] & 0xff));
			} else {
				set = (short)((((app.scr_flg[201 + ((i - 3) * 2) + 0]) & 0xff) << 8) | ((app.scr_flg[66] & 0xff) << 4) | ((app.scr_hensu[KEY_DIR_23]) & 0x0f));
			}
			
			app.kakin_hensu[2 + i] = set;
		}
		data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
	}
	
	public void map_img_free(GameLib app)
	{
		image_delete(app, KEY_DIR_27);
		image_delete(app, KEY_DIR_ANA_ALL4);
		image_delete(app, KEY_DIR_ANA_ALL3);
		image_delete(app, KEY_SENSOR_INIT);
		
		// Phase 13 also destroys the seven font textures in sys_tex_font and sets each index to
		// -1, so a later load does not use freed entries.
		if(shared_data.gamPha == 13){
			int i;
			for (i = 0;i < 7;i ++){
				if (tex_tbl[shared_data.sys_tex_font[i]] != null){
					UnityEngine.Object.Destroy(tex_tbl[shared_data.sys_tex_font[i]]);
					tex_tbl[shared_data.sys_tex_font[i]] = null;
					shared_data.sys_tex_font[i] = -1;
				} 
			} 
		} 


		image_delete(app, KEY_DIR_23);
		image_delete(app, KEY_DIR_24);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		image_delete(app, KEY_DIR_MAX);
		image_delete(app, 57);
		image_delete(app, 58);
		
		if(shared_data.gamPha == 13){
			
			image_delete(app,0);
			image_delete(app,12);
			image_delete(app,11);
			image_delete(app,KEY_DIR_MOVE);
			image_delete(app,KEY_DIR_ANA_ALL2);
			image_delete(app,KEY_DIR_ANA_ALL);
			
			
		} 
		
		// The font resource and its texture in tex_tbl[199] are released together; map_img_set
		// loads both again.
		Resources.UnloadAsset(tex_font_res);
		tex_font_res = null;
		tex_tbl[199] = null;
		
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
	}
	
	public void map_img_set(GameLib app)
	{
		// Reloads what map_img_free released. The font at the end must come last, because
		// tex_tbl[199] is taken from the loaded font's material.
		image_ptn_set_name_png(app, "set", KEY_SENSOR_INIT, new_sys01_ptn, 0, 5, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, new_sys00_ptn, 134, 6, KEY_ALL_WORK_IDX);
		image_ptn_set_pngE(app, "set", KEY_DIR_ANA_ALL4, new_sys02_ptn, 225, 7, KEY_ALL_WORK_IDX);
		
		image_ptn_set_name_png(app, "set1", KEY_DIR_27, null, -1, KEY_DIR_14, KEY_ALL_WORK_IDX);
		
		if(shared_data.gamPha == 13){
			app_image_load();
		} 
		
		menu_bup_img_set(app);
		
		
		if(shared_data.gamPha == 13){
			map_chr_img_set(app,app.scr_hensu[299]);

			if(app.scr_hensu[299] == 0) {
				char_font_set(app, KEY_DIR_20);
			} else {
				char_font_set(app, USER_KEY_BUTTON_MAX);
			}

			gctrl_map_png_set(app,app.scr_hensu[299], app.scr_hensu[300]);
			
		} 
		
		
		tex_font_res = Resources.Load("font/ume-pgc5") as Font;
		tex_tbl[199] = (Texture2D)tex_font_res.material.mainTexture;

		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect(); // 2回呼ばないと開放されない事がある
		Resources.UnloadUnusedAssets();
	}
	
	private int check_free_size(GameLib app, int size)
	{
		// Always reports room: returns 1 for any size.
		return 1;
	}
	
	private void clip_display(GameLib app, int x, int y, int wh, int ht)
	{
	}
	
	private void reset_clip_display(GameLib app)
	{
	}
	
	private int file_free_size(GameLib app)
	{
		return 1;
	}

	/// <summary>
	/// The record store: record idx is the file "rec{idx}" under mem_path (0 system save, 1 slot
	/// summaries, 2..5 slots and the suspend save, 6 points). Missing records are made empty.
	/// </summary>
	private void _initRecordStore(GameLib app)
	{
		// Sizes in bytes by record number. The four 6000-byte slots match game_save's buffer, and
		// record 6 has room for 20 shorts.
		int[] size = { 256, 534, 6000, 6000, 6000, 6000, 40 };
		try {
			for (int i = 0; i < size.Length; i++) {
				// Existing records are kept as they are, even if their size differs.
				if (!File.Exists(mem_path + "rec" + i)) File.WriteAllBytes(mem_path + "rec" + i, new byte[size[i]]);
			}
		} catch (Exception) {
			app.recordstore_err = 1;
			shared_data.err_code = 3;
		}
	}

	private int data_idx_save(GameLib app, sbyte[] buf, int idx, int start, int size)
	{
		byte[] data = new byte[size];
		// An out-of-range start or size throws here, before the try, so it is not turned into -1.
		// The whole file is replaced.
		Buffer.BlockCopy(buf, start, data, 0, size);
		try {
			File.WriteAllBytes(mem_path + "rec" + idx, data);
		} catch (Exception) {
			return -1;
		}
		return size;
	}

	private int data_idx_load(GameLib app, sbyte[] buf, int idx, int size)
	{
		byte[] data;
		// The first size bytes are cleared first, so a failed read leaves zeros and returns -1.
		Array.Clear(buf, 0, size);
		try {
			data = File.ReadAllBytes(mem_path + "rec" + idx);
		} catch (Exception) {
			return -1;
		}
		// Copies no more than the file holds. For example, 6000 requested from a 534-byte file
		// returns 534.
		size = Math.Min(size, data.Length);
		Buffer.BlockCopy(data, 0, buf, 0, size);
		return size;
	}

	private int data_idx_save_short(GameLib app, short[] buf, int idx, int start, int count)
	{
		// count shorts become count * 2 bytes, low byte first.
		sbyte[] work = new sbyte[count * 2];
		data_move_short2byte(work, buf, 0, start, count);
		return data_idx_save(app, work, idx, 0, count * 2);
	}

	private int data_idx_load_short(GameLib app, short[] buf, int idx, int size)
	{
		sbyte[] work = new sbyte[size];
		int ret = data_idx_load(app, work, idx, size);
		// size is in bytes, so size / 2 shorts are converted, and an odd last byte is dropped.
		data_move_byte2short(buf, work, 0, 0, size / 2);
		return ret;
	}

	private void data_move_byte2byte(sbyte[] dst, sbyte[] src, int dst_idx, int src_idx, int cnt)
	{
		Array.Copy(src, src_idx, dst, dst_idx, cnt);
	}

	private void data_move_short2byte(sbyte[] dst, short[] src, int dst_idx, int src_idx, int cnt)
	{
		for (int i = 0; i < cnt; i++) {
			// Little-endian split: 0x1234 becomes 0x34 then 0x12. The arithmetic shift keeps -2 as
			// the pair 0xFE, 0xFF.
			dst[dst_idx + i * 2] = (sbyte)(src[src_idx + i] & 0xff);
			dst[dst_idx + i * 2 + 1] = (sbyte)(src[src_idx + i] >> 8);
		}
	}

	private void data_move_byte2short(short[] dst, sbyte[] src, int dst_idx, int src_idx, int cnt)
	{
		for (int i = 0; i < cnt; i++) {
			// The low byte is masked to stop sign extension; the signed high byte carries the
			// sign. For example, 0xFE, 0xFF gives -2.
			dst[dst_idx + i] = (short)((src[src_idx + i * 2] & 0xff) | (src[src_idx + i * 2 + 1] << 8));
		}
	}
	
	private void _paint_err(GameLib app)
	{
	}
	
	private void icade_config_init(GameLib app)
	{
		// Resets the key setup to 3 and clears the option selection before the iCade input is
		// switched on.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		
		app.selOption = 0;
		shared_data._selNum = -1;
		
		icade_active = true;
	}
}
