/*
 * Drives scripted battle movement and on-screen placement of battle characters. Each call of
 * btl_eve_ctrl maps every battle character to a move-script slot and steps through that script's
 * waypoints, issuing move requests, waits and pattern changes, and ends non-looping scripts once
 * they finish. btl_eve_reset clears each character's move offsets and pending pattern change.
 * btl_chr_2d_pos_set turns a character's object position into screen coordinates through the
 * camera viewport, with a fixed viewport table as the fallback. All state is shared through
 * shared_data and the GameLib arrays.
 */
using UnityEngine;

public partial class gameSystem {
    private void btl_eve_ctrl(GameLib app) {
        chr_move_set(app);
        for (int loop = 0; loop < app.btl_chr_max; ++loop) {
            int mv_idx;
            int force_idx;
            // Player slots come from scr_hensu starting at 269, and a negative value skips that
            // player; other characters use 220 plus their offset past btl_ply_max. For example,
            // with btl_ply_max 4, character 5 uses slot 221.
            if (loop < shared_data.btl_ply_max) {
                force_idx = app.scr_hensu[269 + loop];
                if (force_idx < 0) {
                    continue;
                }
                force_idx += 210;
            } else {
                force_idx = 220 + (loop - shared_data.btl_ply_max);
            }
            mv_idx = move_chr_chk(app, force_idx);
            if (mv_idx >= 0) {
                // The script only advances while this character's first move-request mode entry is
                // -1.
                if (app.btl_chr_move_req_mode[loop][0] == -1) {
                    // A waypoint's wait counts down by one per call before the next waypoint is
                    // read.
                    if (app.move_wait_time[mv_idx] > 0) {
                        --app.move_wait_time[mv_idx];
                    } else {
                        if (app.move_pos_idx[mv_idx] < app.move_pos_cnt[mv_idx]) {
                            int cplex;
                            int cmpty;
                            // The current position is the centre plus the accumulated move offset.
                            int now_x = shared_data.btl_chr_cen_x[loop] + shared_data.btl_chr_move_x[loop];
                            int now_y = shared_data.btl_chr_cen_y[loop] + shared_data.btl_chr_move_y[loop];
                            cplex = app.move_pos_x[mv_idx][app.move_pos_idx[mv_idx]];
                            cmpty = app.move_pos_y[mv_idx][app.move_pos_idx[mv_idx]];
                            int req_time;
                            int req_speed = app.move_spd[mv_idx][app.move_pos_idx[mv_idx]];
                            req_time = 1;
                            // Non-jump steps take distance divided by speed, with speed and the
                            // result both raised to at least 1. Distance 50 at speed 20 gives 2,
                            // and distance 5 at speed 20 gives 0, which becomes 1. Jump steps keep
                            // a duration of 1.
                            if (app.move_jmp[mv_idx][app.move_pos_idx[mv_idx]] == 0) {
                                int req_distance = sub_dis_get_light(app, cplex, cmpty, now_x, now_y);
                                if (req_speed <= 0) {
                                    req_speed = 1;
                                }
                                req_time = req_distance / req_speed;
                                if (req_time <= 0) {
                                    req_time = 1;
                                }
                            }
                            // No request is issued when the character already stands on the
                            // waypoint.
                            if ((now_x != cplex) || (now_y != cmpty)) {
                                chr_move_req(app, loop, cplex, cmpty, 0, req_time, 0, 0);
                            }
                            app.move_wait_time[mv_idx] = app.move_wait[mv_idx][app.move_pos_idx[mv_idx]];
                            int sprite = app.move_ptn_num[mv_idx][app.move_pos_idx[mv_idx]];
                            // A pattern value of -1 leaves the pattern alone. A value of 0 clears
                            // the change to -1, and any other value is added to the base pattern.
                            if (sprite != -1) {
                                if (sprite == 0) {
                                    app.btl_chr_ptn_chg[loop] = -1;
                                } else {
                                    app.btl_chr_ptn_chg[loop] = (short)(app.btl_chr_ptn[loop] + sprite);
                                }
                            }
                            ++app.move_pos_idx[mv_idx];
                            // A non-looping script is removed at once only if its last waypoint
                            // has no wait and needed no movement. Otherwise the else branch
                            // removes it on a later call.
                            if ((app.move_lop_flg[mv_idx] == 0) &&
                                (app.move_wait_time[mv_idx] == 0) &&
                                (app.move_pos_idx[mv_idx] >= app.move_pos_cnt[mv_idx]) &&
                                (now_x == cplex) &&
                                (now_y == cmpty)) {
                                {
                                    move_chr_kill(app, force_idx);
                                }
                            }
                        } else {
                            // Looping scripts restart from their first waypoint.
                            if (app.move_lop_flg[mv_idx] != 0) {
                                app.move_pos_idx[mv_idx] = 0;
                            } else {
                                {
                                    move_chr_kill(app, force_idx);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void btl_eve_reset(GameLib app) {
        for (int loop = 0; loop < app.btl_chr_max; ++loop) {
            shared_data.btl_chr_move_x[loop] = 0;
            shared_data.btl_chr_move_y[loop] = 0;
            app.btl_chr_ptn_chg[loop] = -1;
        }
    }

    /*------------------------------------------------------------------------------*/
    /* ２Ｄ画面位置設定                                                             */
    /*------------------------------------------------------------------------------*/
    private void btl_chr_2d_pos_set(GameLib app, int idx, int obj_idx) {
        Vector3 apos = new Vector3(0, 0, 0);

        if (GSYS.cobj_data_obj[obj_idx] != null) {
            apos = gcam.camera.WorldToViewportPoint(GSYS.cobj_data_obj[obj_idx].transform.position);
        } else {
            // These are fallback viewport x,y pairs. Players index them by slot, and other
            // characters index them by btl_chr_area.
            float[] test_pos = new float[] {
                0.8f, 0.3f,
                0.6f, 0.3f,
                0.4f, 0.3f,
                0.2f, 0.3f,
                0.25f, 0.25f,
                0f, 0f,
                0.75f, 0.25f,
                0.25f, 0.55f,
                0f, 0f,
                0.75f, 0.55f,
            };
            if (idx < shared_data.btl_ply_max) {
                apos.x = test_pos[idx * 2];
                apos.y = test_pos[(idx * 2) + 1];
            } else {
                apos.x = test_pos[shared_data.btl_chr_area[idx] * 2];
                apos.y = test_pos[(shared_data.btl_chr_area[idx] * 2) + 1];
            }
        }
        shared_data.btl_chr_down_x[idx] = (short)(apos.x * screen_width);
        // Viewport y grows upward while screen rows grow downward, so y is flipped. Viewport y 0.3
        // on a 480-high screen gives 336.
        shared_data.btl_chr_down_y[idx] = (short)((1f - apos.y) * screen_height);
        shared_data.btl_chr_cen_x[idx] = shared_data.btl_chr_down_x[idx];
        // The centre sits half the character height above the bottom point. A height of 64 lifts
        // it by 32.
        shared_data.btl_chr_cen_y[idx] = (short)(shared_data.btl_chr_down_y[idx] -
                                                  (app.btl_chr_height[idx] >> 1));
    }
}
