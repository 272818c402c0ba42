/*
 * Animates battle characters and the camera with fixed-size request slots kept in GameLib: each
 * *_req_set call fills the first free slot with a target, a length in frames and a start delay,
 * and the matching *_req_chk, run once per call cycle, counts the delay down, captures the start
 * value on the first active frame, interpolates, writes the result to a scene object or the
 * camera, and frees the slot when done. A value of -1 in column 0 marks a free slot throughout.
 * The file also orbits the battle camera, looks up enemy placement values, sets up a repeat
 * counter and deletes old downloaded resource files.
 */
using UnityEngine;
using System.IO;

public partial class gameSystem {
	// Enemy places by area 0..6 (three sets: normal, middle, big): x, y, z, rotation x, y, z.
	float[,] btl_mon_pos_dat = {
		{ 1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -1.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -2.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -3.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -1.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -2.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -3.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -1.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -1.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 0.0f, 0f, -2.5f, 0f, 0f, 0f },
		{ -1.4f, 0f, -2.5f, 0f, 0f, 0f },
		{ 1.4f, 0f, -3.5f, 0f, 0f, 0f }
	};
    // ------------------------------------------------------------------------------------------------ 
    // 連続アニメーション関数
    // 
    // @param  app   ゲームアプリクラスのポインタ                        
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_alpha_req_chk(GameLib app) {
	int i;
	// Each of the KEY_DIR_4 slots is a fade: column 0 holds the character index or -1 when free, 1
	// the target alpha in percent, 2 the length in frames, 3 a delay counted down before the fade
	// starts, and 4 the frames done so far.
	for(i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_alpha_req[i, 0] != -1) {
		if(app.btl_chr_alpha_req[i, 3] == 0) {
		    int sa, idx = app.btl_chr_alpha_req[i, 0];
		    float alpha;
		    if(idx < app.btl_chr_max) {
			// The stored alpha is only updated at the end, so this always interpolates from the
			// same start; e.g. current 100, target 0, length 10, frame 3 gives (0-100)*3/10 = -30
			// in integer maths, so alpha 0.70.
			sa = (app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
			alpha = (app.btl_chr_alpha[idx] + sa) / 100.0f;
		    }
		    else {
			// Indexes at or above btl_chr_max have no stored alpha and are treated as starting
			// fully opaque at 100.
			sa = (app.btl_chr_alpha_req[i, 1] - 100) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
			alpha = (100 + sa) / 100.0f;
		    }
		    // On the last frame the exact target replaces the interpolated value, and the slot is
		    // cleared so it can be reused.
		    if(app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2]) {
			alpha = app.btl_chr_alpha_req[i, 1] / 100.0f;
			if(idx < app.btl_chr_max) {
			    app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[i, 1];
			}
			app.btl_chr_alpha_req[i, 0] = -1;
			app.btl_chr_alpha_req[i, 1] = -1;
			app.btl_chr_alpha_req[i, 2] = -1;
			app.btl_chr_alpha_req[i, 3] = -1;
			// The frame counter goes back to zero rather than -1, because the fade step above
			// increments it from its current value.
			app.btl_chr_alpha_req[i, 4] = 0;
		    }
		    else {
			app.btl_chr_alpha_req[i, 4]++;
		    }
		    // Only the alpha changes here; the character's stored RGB colour is passed through
		    // unchanged.
		    g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], alpha, 0);
		    // For an enemy whose monster_dat_tbl entry has the SYS_KEY_BUTTON_ON bit set, whose
		    // enemy number is 144 or more and while takara_op_end is false, the same alpha is also
		    // applied to the character at btl_ply_max + 5.
		    if(idx >= shared_data.btl_ply_max && (app.monster_dat_tbl[idx - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - shared_data.btl_ply_max] >= 144 && app.takara_op_end == false) {
			g3d_col_set_chr(app, shared_data.btl_ply_max + 5, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], alpha, 0);
		    }
		}
		else {
		    // Still in the start delay: no colour change this frame.
		    app.btl_chr_alpha_req[i, 3]--;
		}
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発移動関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  idx  キャラのメモリ配列番号
    // @param  vec  移動先の座標位置(ワールド座標)
    // @param  fov  移動後の視野角
    // @param  time    逆数で数えるフレーム数の設定( 10 だと 1 / 10 だけ１フレームに移動する
    // @param  wait    移動開始までの待ち時間
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_trans_req_set(GameLib app, int idx, UnityEngine.Vector3 vec, float fov, int time, int wait) {
	// Takes the first free slot; if all KEY_DIR_4 slots are busy the request is dropped without
	// notice.
	for(int i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_trans_req[i, 0] == -1) {
		app.btl_chr_trans_req[i, 0] = (short)idx;
		app.btl_chr_trans_req[i, 1] = (short)time;
		app.btl_chr_trans_req[i, 2] = (short)wait;
		// The field of view is stored in hundredths as a short, e.g. 60.5 becomes 6050.
		app.btl_chr_trans_req[i, 4] = (short)(fov * 100.0f);
		// A frame counter of zero tells btl_chr_trans_req_chk to capture the start position on its
		// first active frame.
		app.btl_chr_trans_req[i, 3] = 0;
		app.btl_chr_trans_reqf[i, 0] = vec;
		// The start position is only a placeholder here; it is read from the object or camera when
		// the move actually begins, after the delay.
		app.btl_chr_trans_reqf[i, 1].x = 0.0f;
		app.btl_chr_trans_reqf[i, 1].y = 0.0f;
		app.btl_chr_trans_reqf[i, 1].z = 0.0f;
		app.chr_move_flg = true;
		break;
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発移動関数
    // 
    // @param  app   ゲームアプリクラスのポインタ                        
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_trans_req_chk(GameLib app) {
	int i, j, idx;
	int o_ptr = 0;
	float rate, t_rate;
	UnityEngine.Vector3 vec = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);
	for(i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_trans_req[i, 0] != -1) {
		app.chr_move_flg = true;
		if(app.btl_chr_trans_req[i, 2] == 0) {
		    idx = app.btl_chr_trans_req[i, 0];
		    // Index KEY_DIR_10 addresses the camera instead of a character: it starts from kp_cam
		    // and writes to _cam.
		    if(idx == KEY_DIR_10) {
			if(app.btl_chr_trans_req[i, 3] == 0) {
			    app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
			    // Per-frame field of view step in hundredths, truncated to a short; e.g. target
			    // 6000, current 50.0 and 10 frames give (6000-5000)/10 = 100, so +1.0 per frame.
			    app.btl_chr_trans_req[i, 5] = (short)((app.btl_chr_trans_req[i, 4] - app.field_of_view * 100.0f) / app.btl_chr_trans_req[i, 1]);
			}
		    }
		    else {
			if(idx < shared_data.btl_ply_max) {
			    // Players map to their scene object through scr_hensu from entry 269 on; enemies
			    // map to object 8 onward in screen order.
			    o_ptr = app.scr_hensu[269 + idx];
			}
			else {
			    o_ptr = 8 + idx - shared_data.btl_ply_max;
			}
			if(app.btl_chr_trans_req[i, 3] == 0 && GSYS.cobj_data_obj[o_ptr] != null) {
			    app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[o_ptr].transform.position;
			}
		    }
		    rate = 0.0f;
		    // Eased start: step n adds 1.5/T - n/T², so moves slow down toward the end; for T = 10
		    // the rate is 0.15 after one frame, 0.29 after two and 0.99 after nine.
		    t_rate = 1.0f / app.btl_chr_trans_req[i, 1];
		    for(j = 0; j < app.btl_chr_trans_req[i, 3]; j++) {
			rate += t_rate * 1.5f - t_rate * j / app.btl_chr_trans_req[i, 1];
		    }
		    // Vector3.Lerp clamps the rate to 0..1, so the overshoot the sum reaches on the last
		    // frame (1.05 for T = 10) never shows.
		    vec = UnityEngine.Vector3.Lerp(app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], rate);
		    // The camera's field of view changes linearly while its position eases; the final
		    // frame replaces the accumulated value with the exact target.
		    if(idx == KEY_DIR_10 && app.btl_chr_trans_req[i, 5] != 0) {
			t_rate = app.btl_chr_trans_req[i, 5] / 100.0f;
			app.field_of_view += t_rate;
		    }
		    // Finished: snap to the destination and clear the slot; columns 4 and 5 keep their old
		    // values until the next request overwrites them.
		    if(app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1]) {
			vec = app.btl_chr_trans_reqf[i, 0];
			app.field_of_view = app.btl_chr_trans_req[i, 4] / 100.0f;
			app.btl_chr_trans_req[i, 0] = -1;
			app.btl_chr_trans_req[i, 1] = -1;
			app.btl_chr_trans_req[i, 2] = -1;
			app.btl_chr_trans_req[i, 3] = -1;
			app.btl_chr_trans_reqf[i, 0].x = 0.0f;
			app.btl_chr_trans_reqf[i, 0].y = 0.0f;
			app.btl_chr_trans_reqf[i, 0].z = 0.0f;
			app.btl_chr_trans_reqf[i, 1].x = 0.0f;
			app.btl_chr_trans_reqf[i, 1].y = 0.0f;
			app.btl_chr_trans_reqf[i, 1].z = 0.0f;
		    }
		    else {
			app.btl_chr_trans_req[i, 3]++;
		    }
		    // Objects that are null in cobj_data_obj are skipped, but their slot still advances
		    // and finishes.
		    if(idx == KEY_DIR_10) {
			app._cam = vec;
		    }
		    else if(GSYS.cobj_data_obj[o_ptr] != null) {
			GSYS.cobj_data_obj[o_ptr].transform.position = vec;
		    }
		}
		else {
		    // Still waiting: the start position is not captured until the delay reaches zero.
		    app.btl_chr_trans_req[i, 2]--;
		}
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発回転関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  idx  キャラのメモリ配列番号
    // @param  vec  回転後の角度(オイラー角)
    // @param  time    逆数で数えるフレーム数の設定( 10 だと 1 / 10 だけ１フレームに回転する
    // @param  wait    回転開始までの待ち時間
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_rotate_req_set(GameLib app, int idx, UnityEngine.Vector3 vec, int time, int wait) {
	// Same slot handling as btl_chr_trans_req_set, but the target is given as Euler angles in
	// degrees.
	for(int i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_rotate_req[i, 0] == -1) {
		app.btl_chr_rotate_req[i, 0] = (short)idx;
		app.btl_chr_rotate_req[i, 1] = (short)time;
		app.btl_chr_rotate_req[i, 2] = (short)wait;
		app.btl_chr_rotate_req[i, 3] = 0;
		app.btl_chr_rotate_reqf[i, 0] = UnityEngine.Quaternion.Euler(vec);
		// Placeholder start rotation, replaced by the real rotation on the first active frame.
		app.btl_chr_rotate_reqf[i, 1] = UnityEngine.Quaternion.identity;
		app.chr_move_flg = true;
		break;
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発回転関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  idx  キャラのメモリ配列番号
    // @param  qua  回転後の向き
    // @param  time    逆数で数えるフレーム数の設定( 10 だと 1 / 10 だけ１フレームに回転する
    // @param  wait    回転開始までの待ち時間
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_rotate_req_set2(GameLib app, int idx, UnityEngine.Quaternion qua, int time, int wait) {
	// Same as btl_chr_rotate_req_set, but takes the target orientation directly as a quaternion.
	for(int i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_rotate_req[i, 0] == -1) {
		app.btl_chr_rotate_req[i, 0] = (short)idx;
		app.btl_chr_rotate_req[i, 1] = (short)time;
		app.btl_chr_rotate_req[i, 2] = (short)wait;
		app.btl_chr_rotate_req[i, 3] = 0;
		app.btl_chr_rotate_reqf[i, 0] = qua;
		app.btl_chr_rotate_reqf[i, 1] = UnityEngine.Quaternion.identity;
		app.chr_move_flg = true;
		break;
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発回転関数
    // 
    // @param  app   ゲームアプリクラスのポインタ                        
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_rotate_req_chk(GameLib app) {
	int i, j, idx;
	int o_ptr = 0;
	float rate, t_rate;
	UnityEngine.Quaternion qua = UnityEngine.Quaternion.identity;
	for(i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_rotate_req[i, 0] != -1) {
		app.chr_move_flg = true;
		if(app.btl_chr_rotate_req[i, 2] == 0) {
		    idx = app.btl_chr_rotate_req[i, 0];
		    if(idx == KEY_DIR_10) {
			if(app.btl_chr_rotate_req[i, 3] == 0) {
			    // For the camera the start orientation is kp_qua and the result goes to _rot.
			    app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;
			}
		    }
		    else {
			if(idx < shared_data.btl_ply_max) {
			    o_ptr = app.scr_hensu[269 + idx];
			}
			else {
			    o_ptr = 8 + idx - shared_data.btl_ply_max;
			}
			if(app.btl_chr_rotate_req[i, 3] == 0 && GSYS.cobj_data_obj[o_ptr] != null) {
			    app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[o_ptr].transform.rotation;
			}
		    }
		    rate = 0.0f;
		    t_rate = 1.0f / app.btl_chr_rotate_req[i, 1];
		    for(j = 0; j < app.btl_chr_rotate_req[i, 3]; j++) {
			rate += t_rate * 1.5f - t_rate * j / app.btl_chr_rotate_req[i, 1];
		    }
		    // Uses the same eased rate as the move; Quaternion.Lerp clamps it to 0..1 and returns
		    // a normalised result.
		    qua = UnityEngine.Quaternion.Lerp(app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], rate);
		    // On the last frame the exact target orientation is used and the slot is cleared.
		    if(app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1]) {
			qua = app.btl_chr_rotate_reqf[i, 0];
			app.btl_chr_rotate_req[i, 0] = -1;
			app.btl_chr_rotate_req[i, 1] = -1;
			app.btl_chr_rotate_req[i, 2] = -1;
			app.btl_chr_rotate_req[i, 3] = -1;
			app.btl_chr_rotate_reqf[i, 0] = UnityEngine.Quaternion.identity;
			app.btl_chr_rotate_reqf[i, 1] = UnityEngine.Quaternion.identity;
		    }
		    else {
			app.btl_chr_rotate_req[i, 3]++;
		    }
		    if(idx == KEY_DIR_10) {
			app._rot = qua;
		    }
		    else if(GSYS.cobj_data_obj[o_ptr] != null) {
			GSYS.cobj_data_obj[o_ptr].transform.rotation = qua;
		    }
		}
		else {
		    app.btl_chr_rotate_req[i, 2]--;
		}
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発拡大関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  idx  キャラのメモリ配列番号
    // @param  scale    拡大縮小値(%単位)
    // @param  time    逆数で数えるフレーム数の設定( 10 だと 1 / 10 だけ１フレームに移動する
    // @param  wait    移動開始までの待ち時間
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait) {
	for(int i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_scale_req[i, 0] == -1) {
		app.btl_chr_scale_req[i, 0] = (short)idx;
		app.btl_chr_scale_req[i, 1] = (short)time;
		app.btl_chr_scale_req[i, 2] = (short)wait;
		app.btl_chr_scale_req[i, 3] = 0;
		// The target scale is given in percent, e.g. 150 for one and a half times.
		app.btl_chr_scale_req[i, 4] = (short)scale;
		// Unlike move and rotate, the start scale is taken now from the X axis at request time, in
		// hundredths.
		app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0] * 100.0f);
		app.chr_move_flg = true;
		break;
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 単発拡大関数
    // 
    // @param  app   ゲームアプリクラスのポインタ                        
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void btl_chr_scale_req_chk(GameLib app) {
	int i, j;
	int idx = 0;
	float rate, r;
	for(i = 0; i < KEY_DIR_4; i++) {
	    if(app.btl_chr_scale_req[i, 0] != -1) {
		app.chr_move_flg = true;
		if(app.btl_chr_scale_req[i, 2] == 0) {
		    j = app.btl_chr_scale_req[i, 0];
		    if(j < shared_data.btl_ply_max) {
			// j is the character index used for btl_chr_scale; idx is the scene object index,
			// mapped the same way as in the move code.
			idx = app.scr_hensu[269 + j];
		    }
		    else {
			idx = 8 + j - shared_data.btl_ply_max;
		    }
		    // Linear growth per frame: start 100, target 150 and 10 frames give 0.05, so frame 4
		    // adds 0.2.
		    rate = (app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / (float)app.btl_chr_scale_req[i, 1] / 100.0f;
		    r = rate * app.btl_chr_scale_req[i, 3];
		    if(app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1]) {
			// The stored scale is only committed at the end: the offset still missing on X is
			// added to all three axes, so different base scales on each axis stay apart by the
			// same amount.
			r = (app.btl_chr_scale_req[i, 4] / 100.0f) - app.btl_chr_scale[j, 0];
			app.btl_chr_scale[j, 0] += r;
			app.btl_chr_scale[j, 1] += r;
			app.btl_chr_scale[j, 2] += r;
			r = 0.0f;
			app.btl_chr_scale_req[i, 0] = -1;
			app.btl_chr_scale_req[i, 1] = -1;
			app.btl_chr_scale_req[i, 2] = -1;
			app.btl_chr_scale_req[i, 3] = -1;
			app.btl_chr_scale_req[i, 4] = 0;
			app.btl_chr_scale_req[i, 5] = 0;
		    }
		    else {
			app.btl_chr_scale_req[i, 3]++;
		    }
		    // During the run the offset r is added on top of the stored scale without changing it.
		    M_postScale(idx, app.btl_chr_scale[j, 0] + r, app.btl_chr_scale[j, 1] + r, app.btl_chr_scale[j, 2] + r);
		}
		else {
		    app.btl_chr_scale_req[i, 2]--;
		}
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 戦闘用のカメラ回転
    // 
    // @param  app   ゲームアプリクラスのポインタ                        
    //
    // @return       なし     
    // ------------------------------------------------------------------------------------------------
    private void gcam_rotate_ctrl(GameLib app) {
	UnityEngine.Ray ray;
	UnityEngine.Vector3 vec = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);
	// The orbit is skipped while bcombo_ply_flg is set.
	if(app.bcombo_ply_flg == false) {
	    // The pivot is the point 10 units ahead of the screen centre, so the camera circles what
	    // it is looking at.
	    ray = gcam.camera.ViewportPointToRay(new UnityEngine.Vector3(0.5f, 0.5f, 0.0f));
	    vec = ray.GetPoint(10.0f);
	    // RotateAround takes degrees; with gcam_angle between 0 and 3 the camera turns by about -6
	    // to -3 degrees on each call.
	    gcam.camera.transform.RotateAround(vec, app._up, app.gcam_angle - 6.0f);
	    gcam.camera.transform.LookAt(vec);
	    // For these camera types the angle drifts by 0.01 per call and reverses at the bounds,
	    // swinging between about 0 and 3; for other types it stays fixed and the orbit speed is
	    // constant.
	    if(app.btl_gcam_type == 0 ||
	       app.btl_gcam_type == 3 ||
	       app.btl_gcam_type == KEY_DIR_0 ||
	       app.btl_gcam_type == KEY_DIR_5 ||
	       app.btl_gcam_type == KEY_DIR_14) {
		app.gcam_angle += app.gcam_angle_add;
		if(app.gcam_angle < 0.0f) {
		    app.gcam_angle_add = 0.01f;
		}
		else if(app.gcam_angle > 3.0f) {
		    app.gcam_angle_add = -0.01f;
		}
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------ 
    // 敵の座標位置移動判定関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  emy_idx  敵の画面配列番号
    // @param  area  btl_mon_pos_dat配列のエリア
    // @param  pos   btl_mon_pos_dat配列の内容
    //
    // @return       float値
    // ------------------------------------------------------------------------------------------------
    private float emy_pos_get(GameLib app, int emy_idx, int area, int pos) {
	// Column 1 of the enemy's monster_dat_tbl entry chooses which set of btl_mon_pos_dat rows is
	// used (values 1, 2, 4 and 6 are handled).
	int idx = app.monster_dat_tbl[emy_idx - shared_data.btl_ply_max][1];
	float r;
	r = btl_mon_pos_dat[area, pos];
	// Flag 67108864 is the value dcount_dat_set passes to btl_chr_flg_set; it sends the enemy to a
	// fixed slot except when the phase is 2 or 4, the first queued actor has bit 4 set in
	// btl_chr_flg and KEY_DIR_4 clear in btl_chr_flg2.
	if((app.btl_chr_flg2[emy_idx] & 67108864) != 0 && 
	    ((app.btl_pha != 2 && app.btl_pha != 4) ||
	     (app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] & 4) == 0 || 
	     ((app.btl_pha == 2 || app.btl_pha == 4) && (app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] & KEY_DIR_4) != 0))) {
	    // Row 6 is the default fixed slot; sets 4 and 6 use row KEY_DIR_1 and set 2 uses row
	    // KEY_DIR_8 instead.
	    r = btl_mon_pos_dat[6, pos];
	    if(idx == 6 || idx == 4) {
		r = btl_mon_pos_dat[KEY_DIR_1, pos];
	    }
	    else if(idx == 2) {
		r = btl_mon_pos_dat[KEY_DIR_8, pos];
	    }
	}
	else {
	    // Set 4 reads rows 7..13 and set 2 rows 14..20; area values of 7 or more fall back to the
	    // base row.
	    if(pos >= 3 || idx != 1 || area >= 3) {
		if(idx == 4 && area < 7) {
		    r = btl_mon_pos_dat[area + 7, pos];
		}
		else if(idx == 2 && area < 7) {
		    r = btl_mon_pos_dat[area + 14, pos];
		}
	    }
	    else {
		if(pos == 2) {
		    // For set 1 in the front three areas only Z moves, half a unit further forward; e.g.
		    // area 0 gives -1.5 + 0.5 = -1.0.
		    r += 0.5f;
		}
	    }
	}
	return r;
    }

    // ------------------------------------------------------------------------------------------------ 
    // ディフェンダー回数カウンターセット関数
    // 
    // @param  app   ゲームアプリクラスのポインタ
    // @param  idx   画面配列番号
    // @param  num   回数
    //
    // @return       なし
    // ------------------------------------------------------------------------------------------------
    private void dcount_dat_set(GameLib app, int idx, int num) {
	// If ace_soubi_chk returns non-zero for 288, the count is five times larger, e.g. 3 becomes
	// 15.
	if(ace_soubi_chk(app, idx, 288) != 0) {
	    num *= 5;
	}
	btl_chr_flg_set(app, idx, 67108864);
	// The count is passed twice, as both arguments after the KEY_DIR_4 slot.
	stat_counter_set(app, idx, KEY_DIR_4, num, num);
    }

    // ------------------------------------------------------------------------------------------------
    // sdcardとmemory両方の古いres_verを削除する
    //
    // @param  なし
    //
    // @return なし
    // ------------------------------------------------------------------------------------------------
    private void old_ver_res_file_delete() {
	int i;
	// Only the base name "data" is cleared; more names added here would be deleted the same way.
	string[] str = { "data" };
	for(i = 0; i < str.Length; i++) {
	    res_file_delete(this.mem_path, str[i]);
	    //sdcardは初期化されないので、sdcardからのダウンロードデータも削除する
	    if(sdcard_path != null) {
		res_file_delete(this.sdcard_path, str[i]);
	    }
	}
    }

    // ------------------------------------------------------------------------------------------------
    // res_verファイル削除関数
    //
    // @param  str       ファイル存在パス
    // @param  dl_fname  検索ファイル名
    //
    // @return なし
    // ------------------------------------------------------------------------------------------------
    private void res_file_delete(string str, string dl_fname) {
	int i, j;
	string dl_tempname0, dl_tempname1;
	// download_file_ext_tbl must have at least as many entries as sub_download_file_tbl, since it
	// is indexed with the same i.
	for(i = 0; i < this.sub_download_file_tbl.Length; i++) {
	    // Format {1, 2:d2} zero-pads to two digits, so i = 3 gives "data03." plus that entry's
	    // extension and "data03_hs.bin".
	    dl_tempname0 = string.Format("{0}{1, 2:d2}.{2}", dl_fname, i, this.download_file_ext_tbl[i]);
	    dl_tempname1 = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, i);
	    // The folder and file name are joined directly, so str must already end with a path
	    // separator.
	    if(System.IO.File.Exists(str + dl_tempname0)) {
		// Any failure to delete is ignored so the remaining files are still tried.
		try {
		    System.IO.File.Delete(str + dl_tempname0);
		}
		catch(System.Exception) {
		}
	    }
	    if(System.IO.File.Exists(str + dl_tempname1)) {
		try {
		    System.IO.File.Delete(str + dl_tempname1);
		}
		catch(System.Exception) {
		}
	    }

	    // Entries with more than one part also have numbered part files, deleted along with their
	    // _hs.bin partners.
	    if(this.sub_download_file_tbl[i] > 1) {
		for(j = 0; j < this.sub_download_file_tbl[i]; j++) {
		    // E.g. for i = 3 with two parts: "X00data03.bin" and "X01data03.bin".
		    dl_tempname0 = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", j, dl_fname, i);
		    dl_tempname1 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", j, dl_fname, i);
		    if(System.IO.File.Exists(str + dl_tempname0)) {
			try {
			    System.IO.File.Delete(str + dl_tempname0);
			}
			catch(System.Exception) {
			}
		    }
		    if(System.IO.File.Exists(str + dl_tempname1)) {
			try {
			    System.IO.File.Delete(str + dl_tempname1);
			}
			catch(System.Exception) {
			}
		    }
		}
	    }
	}
    }
}
