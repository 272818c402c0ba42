public partial class gameSystem {
    /// <summary>
    /// Incremented at the start of every call. In the zoom and input block it can also gain one
    /// extra tick when it has moved more than one tick past game_synch_timer_old.
    /// </summary>
    int game_synch_timer;
    /// <summary>
    /// Copied from game_synch_timer only in the zoom and input block. The difference between the
    /// two therefore counts the calls since that block last ran.
    /// </summary>
    int game_synch_timer_old;
    /// <summary>
    /// Only index 1 is read or written here. It stays between minZoom and 2 and is forced to
    /// exactly 1 when close to it. Any value other than 1 makes the movement, touch, flick and
    /// action-button branches reset the zoom through efe_set instead of doing their normal work.
    /// </summary>
    float[] layer_zoom = new float[3];
    /// <summary>
    /// Advances once per completed select cycle, meaning a trigger followed by a frame with select
    /// neither held nor triggered. It saturates at 2 and is never lowered in this method.
    /// </summary>
    int mag_trg_cnt;
    /// <summary>
    /// Set to 1 on a select trigger and cleared on the first later frame with no select bit in joy
    /// or joyTrg. That clearing frame is the one that advances mag_trg_cnt.
    /// </summary>
    int mag_trg_flg;
    /// <summary>
    /// Only ever reset to 0 here; its value is not read in this method.
    /// </summary>
    int old_select_out_flg;
    /// <summary>
    /// Read only. When it is 0, a frame whose new direction differs from gchr_move_muki turns the
    /// player without moving.
    /// </summary>
    int player_old_mov;
    /// <summary>
    /// Set to 1 every time the zoom is forced back to exactly 1. This method never clears it.
    /// </summary>
    int zoom_normal_flg;
    /// <summary>
    /// Runs once per frame for the controlled member. Returns 10 after a member switch; every other
    /// return gives 0.
    /// </summary>
    private int gctrl_player_main(gameSystem.GameLib app) {
        // Assigned only in the action-button branch, where it starts as false. It tells the
        // fallback act-target code whether Scr_event_go_chk started an event for the touched
        // character.
        bool eventStarted;
        // Stays 0 on every path except a successful member switch. All early returns before that
        // branch therefore return 0.
        int result = 0;
        // Set only when movKey carries the player forward with no direction input. At the end it
        // allows ply_srp_cnt to count down by one.
        int autoMoved = 0;
        // Holds -1 for no contact, a character index for a contact, or -2 when a floor attribute
        // started an action. Because the talk_chk and input branch requires exactly -1, a value of
        // -2 skips all input handling for this frame.
        int talkTarget = -1;
        // Starts at -1. It is set to the touched character by a bit 24 press that meets the type
        // and weight tests; otherwise the fallback rules choose it.
        int actTarget = -1;
        // Set when map_fal_chk reports a hit, no fall flag was raised, and mov_flo_dis_chk is
        // negative. It then starts action 11 in place of normal input.
        sbyte fallPending = 0;
        // Set when mov_flo_dis_chk reports a positive distance. It blocks the bit 22 action-9
        // start in the switch branch.
        sbyte onMovingFloor = 0;
        // Counts every call, including calls that return early below.
        game_synch_timer++;
        // Reset every frame before any early return.
        app.map_top_obj_wind = 0;
        // Only positive values are reset, so a negative value stays as it is.
        if (old_select_out_flg > 0) {
            old_select_out_flg = 0;
        }
        // mag_trg_cnt counts completed select press-release cycles, capped at 2.
        if (((shared_data.joyTrg | shared_data.joy) & _KEY_DIR_SELECT) == 0L) {
            // A release counts only when a trigger was seen before it. Holding select from an
            // earlier trigger without releasing it adds nothing.
            if (mag_trg_flg != 0) {
                mag_trg_flg = 0;
                mag_trg_cnt++;
                if (mag_trg_cnt > 1) {
                    mag_trg_cnt = 2;
                }
            }
        } else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) {
            // A trigger sets the flag. A select that is held but not newly triggered leaves the
            // flag unchanged, so the release test above waits for both bits to drop.
            mag_trg_flg = 1;
        }
        // chg_key_flg is cleared only after its countdown ends and the switch block counters are
        // idle. A negative countdown clears both at once.
        if (app.chg_key_flgw == 0L) {
            if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0) {
                app.chg_key_flg = 0L;
            }
        } else if (app.chg_key_flgw > 0L) {
            app.chg_key_flgw--;
        } else {
            app.chg_key_flgw = 0L;
            app.chg_key_flg = 0L;
        }
        // Counts down to 0 and pulls any negative value up to 0. While it is positive, the push
        // limit in the blocked-move code is 1.
        if (app.now_mov_flg > 0) {
            app.now_mov_flg--;
        } else {
            app.now_mov_flg = 0;
        }
        // A countdown that stops at 0. Only positive values change.
        if (app.first_suberi_flg > 0) {
            app.first_suberi_flg--;
        }
        // Reset before the frame runs, so the sub-member move near the end runs only when
        // chr_ind_spd becomes nonzero during this frame.
        app.chr_ind_spd = 0;
        // Defaults to 0 and becomes 2 when bits 2 and 128 of scr_hensu[1394] are both set. The
        // same two bits later make the sub member copy the player's move. The forced push sets it
        // to 1 for one call and then restores it.
        app.move_masu_flg = 0;
        if ((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
            app.move_masu_flg = 2;
        }
        // select_cnt is cleared whenever select is not held this frame. It is never incremented
        // here.
        if ((shared_data.joy & _KEY_DIR_SELECT) == 0L) {
            app.select_cnt = 0;
        }
        // Values 1 to 3 swallow input; on reaching 3 the dialog is shown once. Values of 4 or more
        // reset to 0.
        if (app.not_worp_dialog_flg != 0) {
            if (app.not_worp_dialog_flg < 4) {
                if (app.not_worp_dialog_flg < 3) {
                    shared_data.joy = shared_data.joyTrg = 0L;
                    app.not_worp_dialog_flg++;
                } else if (app.not_worp_dialog_flg == 3) {
                    shared_data.joy = shared_data.joyTrg = 0L;
                    app.not_worp_dialog_flg++;
                    // japan chooses which of the two fixed message strings the dialog shows. Input
                    // has already been cleared for this frame.
                    if (japan) {
                        dialog(app, "この先は、物を持ち上げている状態では進めません！");
                    } else {
                        dialog(app, "拿着这个无法进行！                          ");
                    }
                }
            } else {
                app.not_worp_dialog_flg = 0;
            }
        }
        // Set to 1 on every frame, before any early return can skip it.
        app.map_rewrite_flg = 1;
        // Counts down the lockout armed by separation, the bit 22 action and member switches.
        // While it is nonzero, the separation and switch branches are blocked and chg_key_flg
        // cannot be cleared.
        if (app.last_sepa_cnt > 0) {
            app.last_sepa_cnt--;
        }
        // While this countdown is positive, a new touch is discarded instead of setting a
        // destination.
        if (app.ply_next_pos_wait > 0) {
            app.ply_next_pos_wait--;
        }
        // The controlled member is reread from scr_hensu[1395] every frame, and every
        // per-character array below is indexed with it. A value outside the range of sbyte wraps
        // when cast.
        app.plyIdx = (sbyte)app.scr_hensu[1395];
        // Defaults to KEY_DIR_3. It changes only when movKey drives the player, taking the value
        // mov_srp_chk returns. It is passed to gctrl_gchr_move as the step argument.
        int stepSize = KEY_DIR_3;
        // Starts as town_in_flg and is forced to 1 when chk_ply_spc in mode 0 or 4 is nonzero. It
        // is read only when deciding whether select sets magTrg in the non-thinking branch.
        int inTown = app.town_in_flg;
        if (chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0) {
            inTown = 1;
        }
        // When move_play_chk is true, the frame ends here. The counters and input filters above
        // have already been updated.
        if (move_play_chk(app, app.plyIdx)) {
            return result;
        }
        // The frame also ends while a post-move event is pending with move_chr_cnt at 1 and
        // scr_msg_wait at 3.
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3) {
            return result;
        }
        if (app.scr_flg[59] != 0) {
            app.scr_flg[59] = 0;
        }
        // A one-shot flag. The character already under the player (mode 4 search) is recorded in
        // now_hit_chr_num, so the contact code below treats it as touched and does not fire on it
        // again. When that character is the warp character, the warp index is recorded and a
        // second search finds any other character on the spot.
        if (app.ply_atr_now_eve_set_flg) {
            int hitChr = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (hitChr == app.worp_chr_idx) {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                hitChr = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            // A negative search result leaves now_hit_chr_num as it was. The flag is cleared
            // whether or not anything was found.
            if (hitChr >= 0) {
                app.now_hit_chr_num = (short)hitChr;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }
        // Airship vertical motion takes the whole frame and always returns. The offset is clamped
        // to 0..96. At 0 the player is walked toward the pending target by at most KEY_DIR_3 per
        // axis per frame, snapping onto it when closer. A target of 0 on an axis means none is
        // pending.
        if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0) {
            app.air_ship_ofy += app.air_ship_addy;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            // air_ship_addy is added every frame. Reaching or passing 0 clamps the offset and
            // starts the horizontal walk toward the target; reaching 96 clamps it and stops the
            // motion.
            if (app.air_ship_ofy <= 0) {
                app.air_ship_ofy = 0;
                if (app.air_ship_obj_x != 0) {
                    // With step s = KEY_DIR_3 and a distance of -5s, stepX becomes -s and x moves
                    // by -s. Once the remaining distance is s or less, x snaps onto the target and
                    // air_ship_obj_x is cleared to 0, meaning no x target is pending.
                    int distX = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                    int newX;
                    int stepX = KEY_DIR_3;
                    if (distX < 0) {
                        distX *= -1;
                        stepX *= -1;
                    }
                    if (distX <= KEY_DIR_3) {
                        newX = app.air_ship_obj_x;
                        app.air_ship_obj_x = 0;
                    } else {
                        newX = app.gchr_x[app.plyIdx] + stepX;
                    }
                    // Both the tile position and the object position get the same value, so later
                    // code that compares them sees no offset.
                    app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)newX;
                    // ply_fmov_x holds 16.16 fixed point, so 120 becomes 7864320.
                    app.ply_fmov_x[app.plyIdx] = newX * 65536;
                }
                if (app.air_ship_obj_y != 0) {
                    int distY = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                    int newY;
                    int stepY = KEY_DIR_3;
                    if (distY < 0) {
                        distY *= -1;
                        stepY *= -1;
                    }
                    if (distY <= KEY_DIR_3) {
                        newY = app.air_ship_obj_y;
                        app.air_ship_obj_y = 0;
                    } else {
                        newY = app.gchr_y[app.plyIdx] + stepY;
                    }
                    app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)newY;
                    app.ply_fmov_y[app.plyIdx] = newY * 65536;
                }
                // Landing is checked only after both axis targets are reached. A result of 0 sets
                // addy to KEY_DIR_0, and a nonzero addy makes the test above keep this block
                // running on later frames. Any other result stops the motion, updates
                // scr_flg[KEY_DIR_25], and requests the map BGM and encounter reset.
                if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
                    int landResult = airship_oriru_chk(app, 0);
                    if (landResult == 0) {
                        app.air_ship_addy = KEY_DIR_0;
                    } else {
                        app.air_ship_addy = 0;
                        // Result 2 queues script KEY_DIR_17 and copies the player's position into
                        // character 2 and scr_hensu[93] and [94]. The ship-exit branch does the
                        // same for state 4.
                        if (landResult == 2) {
                            app.gchr_muki[app.plyIdx] = 3;
                            app.scr_hensu[3] = KEY_DIR_17;
                            app.scr_hensu[0] = 1;
                            app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                        }
                        if (app.scr_flg[KEY_DIR_25] == 3) {
                            app.scr_flg[KEY_DIR_25] = 4;
                        }
                        map_bgm_req_set(app);
                        encounter_init(app);
                    }
                }
            } else if (app.air_ship_ofy >= 96) {
                // At the top of the range, the offset is clamped and addy is cleared. While a
                // target is still pending, the block keeps consuming frames.
                app.air_ship_ofy = 96;
                app.air_ship_addy = 0;
            }
            return result;
        }
        // When neither bit 10 nor bit 11 (3072) of the member's flags is set, sftKeyChg is set to
        // 2. sftKeyChg2 is set to 5 when scr_flg[138] is nonzero and to 0 otherwise. Standing on a
        // moving floor later clears sftKeyChg2 again.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0) {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if (app.scr_flg[138] != 0) {
                app.sftKeyChg2 = 5;
            }
        }
        // The main path needs gctrl_gchr_think in mode 1 to return 0 and the member to have HP
        // left. Otherwise only the magTrg and sub-member code in the else branch runs.
        if (gctrl_gchr_think(app, app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0) {
            // Track the player's position in scr_hensu[251] and [252], but only while
            // scr_hensu[299] is 0.
            if (app.scr_hensu[299] == 0) {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            // A negative ply_efe_cnt clears bits 64 and 128 of the member's flags.
            if (app.ply_efe_cnt < 0) {
                app.gchr_flg[app.plyIdx] &= -193;
            }
            // Stores 1 + plyIdx, so member 0 is recorded as 1 and 0 never appears.
            app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
            // Cleared before map_fal_chk, so any nonzero value tested below was set after this
            // line in the same frame.
            app.ply_fal_flg = 0;
            // A one-shot opening message. Flag 1 queues script 4, and any other nonzero value
            // calls eve_msg_go_chk and queues KEY_DIR_10. Both set scr_hensu[0] to 1, clear the
            // flag and end the frame.
            if (app.iniMesFlg != 0) {
                if (app.iniMesFlg == 1) {
                    app.scr_hensu[3] = 4;
                } else {
                    app.scr_hensu[3] = KEY_DIR_10;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return result;
            }
            // The moving-floor check runs only when floors exist and ply_status_chk(2) holds. A
            // positive distance marks the player as on a floor.
            if (app.flo_idx_max > 0 && ply_status_chk(app, 2)) {
                int floorDist = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                if (floorDist > 0) {
                    onMovingFloor = 1;
                    app.sftKeyChg2 = 0;
                }
            }
            // When a fall flag was raised, it is raised to 2, and SYS_KEY_BUTTON_ON is set unless
            // bit 2 of scr_hensu[1394] is set. Without a fall flag, a negative floor distance only
            // marks a fall as pending.
            if (map_fal_chk(app, app.plyIdx) != 0) {
                if (app.ply_fal_flg != 0) {
                    app.ply_fal_flg = 2;
                    if ((app.scr_hensu[1394] & 2) == 0) {
                        app.scr_hensu[1394] |= SYS_KEY_BUTTON_ON;
                    }
                } else if (mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0) {
                    fallPending = 1;
                }
            } else if (app.ply_fal_flg != 0 || app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0) {
                // The operator && binds tighter than ||, so this runs when a fall flag is set or
                // when the slow count is spent while scr_flg[KEY_DIR_5] is set. With s =
                // KEY_DIR_3, a position of 7s + r snaps down to 7s.
                int offsetX = app.gchr_x[app.plyIdx] % KEY_DIR_3;
                int offsetY = app.gchr_y[app.plyIdx] % KEY_DIR_3;
                if (offsetX != 0) {
                    // The object position is reduced first and then copied to the tile position,
                    // so both end equal.
                    app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)offsetX;
                }
                if (offsetY != 0) {
                    app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)offsetY;
                }
            }
            // The same slow-count test as above also clears scr_flg[2].
            if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0) {
                app.scr_flg[2] = 0;
            }
            // worpWalkOld keeps this frame's value before the step-end code can lower worpWalk.
            app.worpWalkOld = app.worpWalk;
            // This block runs only while no push is active and bit 4 of player_walk_end_flg is
            // set. Assigning 0 consumes the flag, so the contact, floor, encounter and counter
            // work below runs once per completed step.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0) {
                if (app.worpWalk != 0) {
                    app.worpWalk--;
                }
                app.player_walk_end_flg = 0;
                // A member with no HP ends the frame here. The walk flag has already been
                // consumed.
                if (app.gchr_hp[app.plyIdx] <= 0) {
                    return result;
                }
                app.worp_on_flg = 0;
                // While ms_lock_cnt is positive, contacts are ignored. The remembered-hit
                // bookkeeping below still runs with -1.
                if (app.ms_lock_cnt > 0) {
                    talkTarget = -1;
                } else {
                    // Mode 0 probes along the movement direction rather than the facing direction.
                    talkTarget = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    // Type 11 characters respond only in vehicle states 2 and 3, other types only
                    // outside them, and move type KEY_DIR_5 never.
                    if (talkTarget > 0) {
                        if (app.scr_flg[KEY_DIR_25] != 2 && app.scr_flg[KEY_DIR_25] != 3 && app.gchr_char_type[talkTarget] == 11) {
                            talkTarget = -1;
                        } else if ((app.scr_flg[KEY_DIR_25] == 2 || app.scr_flg[KEY_DIR_25] == 3) && app.gchr_char_type[talkTarget] != 11) {
                            talkTarget = -1;
                        } else if (app.gchr_move_type[talkTarget] == KEY_DIR_5) {
                            talkTarget = -1;
                        }
                    }
                }
                // hitTarget keeps the raw contact, so the remembered-hit tests below can still see
                // it after talkTarget has been filtered.
                int hitTarget = talkTarget;
                // Standing on the warp already recorded does not fire it again. Any contact other
                // than the recorded character clears the recorded warp.
                if (talkTarget == app.worp_chr_idx) {
                    if (app.now_hit_worp_idx == app.worp_hit_idx) {
                        talkTarget = -1;
                    }
                } else if (hitTarget < 0 || hitTarget != app.now_hit_chr_num) {
                    app.now_hit_worp_idx = -1;
                }
                // A contact equal to now_hit_chr_num is suppressed. The record is cleared unless
                // the contact is still the same warp. For example, after 110 records character 7,
                // touching 7 gives -1, and stepping onto nothing clears the record so that
                // returning to 7 fires again.
                if (talkTarget == app.now_hit_chr_num) {
                    talkTarget = -1;
                } else if (hitTarget < 0 || hitTarget != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx) {
                    app.now_hit_chr_num = -1;
                }
                // bk_talk_id keeps the same contact from firing on consecutive steps. Touching
                // nothing resets it, so leaving and coming back re-triggers the contact.
                if (talkTarget < 0) {
                    app.bk_talk_id = talkTarget;
                    app.makParCnt = 0;
                } else {
                    // Any real contact sets scr_move_flg to 4, even one suppressed as a repeat or
                    // by swt_on_off_chr_chk.
                    app.scr_move_flg = 4;
                    if (talkTarget == app.bk_talk_id || swt_on_off_chr_chk(app, talkTarget, app.bk_talk_id) != 0) {
                        talkTarget = -1;
                    }
                }
                // A new contact becomes bk_talk_id before it is classified. A move-type 5
                // character that is not image 8 never talks, and one with positive speed sets
                // flo_ply_sub_flg to 2. A map_floor_chk hit in mode 2 also drops the contact.
                if (talkTarget != -1 && talkTarget != app.bk_talk_id) {
                    app.bk_talk_id = talkTarget;
                    if (app.gchr_move_type[talkTarget] == 5 && app.gchr_image_num[talkTarget] != 8) {
                        if (app.gchr_spd[talkTarget] > 0) {
                            app.flo_ply_sub_flg = 2;
                        }
                        talkTarget = app.bk_talk_id = -1;
                    } else if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0) {
                        talkTarget = app.bk_talk_id = -1;
                    } else {
                        // The acting member is recorded in scr_hensu[11]. Move type KEY_DIR_4
                        // queues script 58 with the target in scr_hensu[10]; other types go
                        // through Scr_event_go_chk.
                        app.scr_hensu[11] = (short)app.plyIdx;
                        if (app.gchr_move_type[talkTarget] == KEY_DIR_4) {
                            app.scr_hensu[10] = (short)talkTarget;
                            app.scr_hensu[3] = 58;
                            app.scr_hensu[0] = 1;
                        } else if (Scr_event_go_chk(app, (short)talkTarget)) {
                            // After an event starts, message advance is locked and ply_plt_cnt and
                            // map_name_pha are reset. Only a non-warp target is asked to move
                            // toward the player.
                            app.msg_next_lock = 1;
                            app.ply_plt_cnt = 0;
                            app.map_name_pha = 0;
                            if (talkTarget != app.worp_chr_idx) {
                                scr_eve_move_suikomi_req(app, talkTarget, app.plyIdx);
                            }
                        } else {
                            talkTarget = app.bk_talk_id = -1;
                        }
                    }
                } else if (app.ply_fal_flg == 2) {
                    // In fall state 2, action 9 starts when bit 4 of scr_hensu[1394] is set and
                    // bit 1 is clear, or when bit 8 is set. The -2 then skips the input branch.
                    if ((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0) {
                        ply_act_init(app, app.plyIdx, 9);
                        talkTarget = -2;
                    }
                } else {
                    // Mode 3 returns a floor attribute. Up to atrWlk[3] starts action 9 or 11; up
                    // to atrWlk[5] starts a slip unless spike_chk holds. -32769 clears bit 15.
                    int floorAttr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                    // Bit 15 of the member's flags is cleared on every completed step, whatever
                    // attribute is found.
                    app.gchr_flg[app.plyIdx] &= -32769;
                    if (floorAttr >= 0) {
                        if (app.atrWlk[3] > 0 && floorAttr <= app.atrWlk[3]) {
                            // While fall state is 1, the same bit test picks action 9. In any
                            // other state, action 11 starts unconditionally.
                            if (app.ply_fal_flg == 1) {
                                if ((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0) {
                                    ply_act_init(app, app.plyIdx, 9);
                                    talkTarget = -2;
                                }
                            } else {
                                ply_act_init(app, app.plyIdx, 11);
                                talkTarget = -2;
                            }
                        } else if (app.atrWlk[5] > 0 && floorAttr <= app.atrWlk[5] && !spike_chk(app)) {
                            srip_spc_key_set(app);
                        }
                    }
                    // encounter_chk runs only while ply_act_flg is -1.
                    if (app.ply_act_flg == -1) {
                        encounter_chk(app);
                    }
                }
                // Every fifth completed step triggers spc_key_set mode 2.
                app.not_srip_cnt++;
                // The count wraps at 5: values 0 to 4 rise by one, and the fifth step resets to 0
                // and calls spc_key_set.
                if (app.not_srip_cnt > 4) {
                    app.not_srip_cnt = 0;
                    spc_key_set(app, 0L, 0, 2);
                }
                // The collision center is used: x 120 with a width of 60 gives 150.
                int centerX = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                int centerY = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                cobweb_timer_chk(app, centerX, centerY);
                boots_ctrl(app);
            }
            // While bit KEY_DIR_SHARP of scr_hensu[1394] is set or a sub jump is active, the
            // member follows through ply_trace, unless bit KEY_DIR_20 is set. This chain then
            // skips all input handling for the frame.
            if ((app.scr_hensu[1394] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0) {
                if ((app.scr_hensu[1394] & KEY_DIR_20) == 0) {
                    ply_trace(app);
                    app.ply_buf_chk = 0;
                }
            } else if (fallPending != 0) {
                // The fall start position is stored in chr_eve_pos, and action 11 replaces input
                // handling for this frame.
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                ply_act_init(app, app.plyIdx, 11);
            } else if (talkTarget == -1 && app.map_effect_mode == 0) {
                // Input runs only without a contact this step and with map_effect_mode 0. The
                // previous talk partner's flag is reset first, so at most one character keeps a
                // talk flag.
                if (app.gchr_talk_id != -1) {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // Mode 1 probes the movement direction first. When no slide count remains and
                // nothing is found, it probes the facing direction. ship_btn_ctrl receives
                // whatever was found, including -1.
                talkTarget = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                if (app.ply_srp_cnt == 0 && talkTarget == -1) {
                    talkTarget = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                ship_btn_ctrl(app, talkTarget);
                // Either think_cnt is 0, or tnk_act_chk holds and nothing is being pushed.
                if (app.gchr_think_cnt[app.plyIdx] == 0 || tnk_act_chk(app, app.plyIdx) && app.pshChr == -1) {
                    // On a loop-moving character during message wait 3, a select trigger uses
                    // chr_touch_chk instead. Touching move_lop_chr itself ends its loop, and
                    // genFlg 0 prevents walking this frame.
                    if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) {
                        talkTarget = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if (talkTarget == app.move_lop_chr) {
                            move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    } else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && app.ply_efe_cnt < 0) {
                        // 1225 covers direction bits 1, 8, 64 and 128 plus bit 10, so zoom changes
                        // only while none of them is held.
                        if ((shared_data.joy & 1225L) == 0L) {
                            // The minimum zoom is 1 - limit × 0.05, so a limit of 4 gives 0.8 and
                            // a limit of 0 allows no zoom-out. A limit of 10 gives 0.5.
                            int zoomLimit = map_zoom_limit_chk(app);
                            // minZoom is derived every frame, so a zoom limit that changes takes
                            // effect on the next pinch or key step.
                            float minZoom;
                            if (zoomLimit == 10) {
                                minZoom = 0.5f;
                            } else {
                                minZoom = 1f - zoomLimit * 0.05f;
                            }
                            // In pinch mode, pinch_flg 3 zooms in and 2 zooms out; otherwise held
                            // keys in joyCnt do. Steps are 0.1 above 1 and 0.05 below, capped at 2
                            // and at minZoom.
                            if (shared_data.sys_save[KEY_DIR_18] == 0) {
                                if (pinch_flg == 3) {
                                    // At exactly 1, zooming in uses the larger step: 1.0 becomes
                                    // 1.1, then 1.2, and so on up to 2. From 0.95, the smaller
                                    // step gives about 1.0, which the check below forces to 1.
                                    if (layer_zoom[1] >= 1f) {
                                        layer_zoom[1] += 0.1f;
                                    } else {
                                        layer_zoom[1] += 0.05f;
                                    }
                                    if (layer_zoom[1] > 2f) {
                                        layer_zoom[1] = 2f;
                                    }
                                    // Float steps of 0.1 and 0.05 do not add up exactly. Any value
                                    // strictly between 0.99 and 1.05 is forced to exactly 1,
                                    // because later code compares layer_zoom[1] with 1f by
                                    // equality to tell whether the view is zoomed.
                                    if (layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f) {
                                        layer_zoom[1] = 1f;
                                        zoom_normal_flg = 1;
                                    }
                                } else if (pinch_flg == 2) {
                                    // At exactly 1, zooming out uses the smaller step: 1.0 becomes
                                    // 0.95, then 0.9, and stops at minZoom. From 1.1, the larger
                                    // step lands near 1 and is forced to 1.
                                    if (layer_zoom[1] > 1f) {
                                        layer_zoom[1] -= 0.1f;
                                    } else {
                                        layer_zoom[1] -= 0.05f;
                                    }
                                    if (layer_zoom[1] < minZoom) {
                                        layer_zoom[1] = minZoom;
                                    }
                                    if (layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f) {
                                        layer_zoom[1] = 1f;
                                        zoom_normal_flg = 1;
                                    }
                                }
                                // Any pinch cancels a pending tap-to-walk destination.
                                if (pinch_flg != 0) {
                                    if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                        ply_next_pos_init(app);
                                    }
                                }
                            } else if ((app.joyCnt & _KEY_DIR_0) != 0L) {
                                // This key path is used only when sys_save[KEY_DIR_18] is nonzero.
                                // _KEY_DIR_0 in joyCnt takes priority over _KEY_DIR_1, and both
                                // use the same steps and clamps as the pinch path.
                                if (layer_zoom[1] >= 1f) {
                                    layer_zoom[1] += 0.1f;
                                } else {
                                    layer_zoom[1] += 0.05f;
                                }
                                if (layer_zoom[1] > 2f) {
                                    layer_zoom[1] = 2f;
                                }
                                if (layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f) {
                                    layer_zoom[1] = 1f;
                                    zoom_normal_flg = 1;
                                }
                            } else if ((app.joyCnt & _KEY_DIR_1) != 0L) {
                                if (layer_zoom[1] > 1f) {
                                    layer_zoom[1] -= 0.1f;
                                } else {
                                    layer_zoom[1] -= 0.05f;
                                }
                                if (layer_zoom[1] < minZoom) {
                                    layer_zoom[1] = minZoom;
                                }
                                if (layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f) {
                                    layer_zoom[1] = 1f;
                                    zoom_normal_flg = 1;
                                }
                            }
                        }
                        // Set every frame that reaches this branch, and again when direction
                        // reading runs.
                        shared_data.sys_window_flg |= KEY_DIR_4;
                        // If more than one tick has passed since this point was last reached, one
                        // extra tick is added. The old value is then re-synced.
                        int timerDelta = (int)(game_synch_timer - game_synch_timer_old);
                        if (timerDelta > 1) {
                            game_synch_timer++;
                        }
                        game_synch_timer_old = game_synch_timer;
                        app.genFlg = 0;
                        // Member 1 turns a bit 24 or 25 trigger into _KEY_DIR_17 and clears its
                        // skill button count. This happens before the block below strips bits 24
                        // and 25.
                        if (app.plyIdx == 1 && (shared_data.joyTrg & 50331648L) != 0L && app.move_add_lock == 0) {
                            app.ply_nor_skill_button = 0;
                            shared_data.joyTrg |= _KEY_DIR_17;
                        }
                        // Hold-versus-tap handling of the bit 24 input (16777216) while
                        // sys_save[KEY_DIR_1] is 0. While bit 24 is held, bits 24 and 25 are
                        // stripped from all four masks and ply_up_cnt climbs toward KEY_DIR_8.
                        // Reaching that count injects bit 22 (4194304), but only when
                        // scr_flg[KEY_DIR_25] is 0. Any release with a nonzero count resets the
                        // count and, for member 0, re-injects bit 24.
                        if (shared_data.sys_save[KEY_DIR_1] == 0) {
                            if ((shared_data.joy & 16777216L) != 0L || (shared_data.joyTrg & 16777216L) != 0L || (shared_data.joyAddTrg & 16777216L) != 0L || (shared_data.joyAdd & 16777216L) != 0L) {
                                shared_data.joy &= -50331649L;
                                shared_data.joyTrg &= -50331649L;
                                shared_data.joyAddTrg &= -50331649L;
                                shared_data.joyAdd &= -50331649L;
                                // With n = KEY_DIR_8, the first n - 1 held frames only count.
                                // Frame n injects bit 22 into all four masks once. After that the
                                // count stays at n and nothing more is injected until a release
                                // resets it.
                                if (app.ply_up_cnt < KEY_DIR_8) {
                                    app.ply_up_cnt++;
                                    if (app.ply_up_cnt == KEY_DIR_8 && app.scr_flg[KEY_DIR_25] == 0) {
                                        shared_data.joy |= 4194304L;
                                        shared_data.joyTrg |= 4194304L;
                                        shared_data.joyAddTrg |= 4194304L;
                                        shared_data.joyAdd |= 4194304L;
                                    }
                                }
                            } else if (app.ply_up_cnt > 0) {
                                app.ply_up_cnt = 0;
                                // Only member 0 gets bit 24 back on release, so its press still
                                // acts through the action-button branch after the hold ends. Other
                                // members lose that press.
                                if (app.plyIdx == 0) {
                                    shared_data.joyTrg |= 16777216L;
                                    shared_data.joy |= 16777216L;
                                }
                            }
                        } else {
                            // When sys_save[KEY_DIR_1] is nonzero, bit 24 is always stripped and
                            // then rebuilt only from a bit 25 trigger. Without a bit 25 trigger, a
                            // _KEY_DIR_14 trigger injects bit 22 instead.
                            shared_data.joy &= -16777217L;
                            shared_data.joyTrg &= -16777217L;
                            shared_data.joyAddTrg &= -16777217L;
                            shared_data.joyAdd &= -16777217L;
                            if ((shared_data.joyTrg & 33554432L) != 0L) {
                                shared_data.joy |= 16777216L;
                                shared_data.joyTrg |= 16777216L;
                                shared_data.joyAddTrg |= 16777216L;
                                shared_data.joyAdd |= 16777216L;
                            } else if ((shared_data.joyTrg & _KEY_DIR_14) != 0L) {
                                shared_data.joy |= 4194304L;
                                shared_data.joyTrg |= 4194304L;
                                shared_data.joyAddTrg |= 4194304L;
                                shared_data.joyAdd |= 4194304L;
                            }
                        }
                        // For member 0, with bit KEY_DIR_0 of scr_hensu[1394] set, a select
                        // trigger is turned into a bit 24 trigger (-1025 clears bit 10). Because
                        // this runs after the stripping above, the new bit reaches the action
                        // branch this frame.
                        if (app.plyIdx == 0 && (shared_data.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[1394] & KEY_DIR_0) != 0) {
                            shared_data.joyTrg &= -1025L;
                            shared_data.joyTrg |= 16777216L;
                        }
                        // Bits 4, 8 and 64 of scr_hensu[1394] (76), ply_act_flg 2 or 3, or
                        // scr_flg[1211] remove bits 20, 21, 22 and 27 from the trigger and add
                        // masks. joy keeps them. chg_not_cnt is set to 5.
                        if ((app.scr_hensu[1394] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1211] != 0) {
                            shared_data.joyTrg &= -141557761L;
                            shared_data.joyAddTrg &= -141557761L;
                            shared_data.joyAdd &= -141557761L;
                            app.chg_not_cnt = 5;
                        }
                        // Arming on frame f clears those bits on f and the next four frames: the
                        // counter goes 5 to 4 on f and reaches 0 four frames later. While it is
                        // nonzero, chg_key_flg also cannot be cleared at the top.
                        if (app.chg_not_cnt > 0) {
                            shared_data.joyTrg &= -141557761L;
                            shared_data.joyAddTrg &= -141557761L;
                            shared_data.joyAdd &= -141557761L;
                        }
                        if (app.chg_not_cnt > 0) {
                            app.chg_not_cnt--;
                        }
                        // menuKeyChk is set only on idle frames: no movKey, no warp walk and no
                        // move key held.
                        if (app.movKey == 0 && app.worpWalk == 0 && (shared_data.joy & DEF_KEY_MOVE) == 0L) {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                        int flickResult = -1;
                        // flickResult stays -1 while sys_save[KEY_DIR_17] is nonzero. Only a
                        // result of 1 is acted on below.
                        if (shared_data.sys_save[KEY_DIR_17] == 0) {
                            flickResult = flick_chk(KEY_DIR_ANA_ALL, -screen_ofx, 490, screen_width, 150, -screen_ofx, 590, screen_width, 70);
                        }
                        // While zoomed, a flick or a trigger of bits 8, 9 or 14 (17152) is
                        // consumed, so the menu branches below do not fire this frame.
                        if (layer_zoom[1] != 1f) {
                            if (flickResult == 1 || (shared_data.joyTrg & 17152L) != 0L) {
                                efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                                pinch_flg = 0;
                                flickResult = -1;
                                shared_data.joyTrg &= -17153L;
                            }
                        }
                        // A flick opens the menu even while movKey is set, because the movKey
                        // check applies only to the soft key.
                        if (app.movKey == 0 && (shared_data.joyTrg & _KEY_DIR_SOFT1) != 0L || flickResult == 1) {
                            // Opening the main menu saves the position and facing in
                            // scr_hensu[294], [295] and [1110]. It resets every menu selection to
                            // its first entry, clears any tap destination, and saves the special
                            // characters.
                            snd_req_sub(app, KEY_DIR_4, 1);
                            shared_data.mnuFlg = KEY_DIR_20;
                            app.sftKeyChg2 = 0;
                            app.sftKeyChg = 0;
                            app.scr_hensu[7] = 1;
                            app.selMnu = 0;
                            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                            app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                            app.cur_col = 0;
                            app.show_stat_sel = 0;
                            app.show_chr = 0;
                            app.show_skill_flg = 0;
                            app.show_chr_sel = 0;
                            app.sub_menu_flg = 0;
                            app.item_chg_flg = 0;
                            app.player_max = (sbyte)player_num_get(app);
                            app.map_name_pha = 0;
                            app.show_item_sel = 0;
                            app.show_quest_sel = 0;
                            app.menu_act_time = -5;
                            app.sub_cock_draw_cancel_flg = 0;
                            app.menu_title = "菜单  ";
                            shared_data.key_spr_not_draw = 1;
                            cock_half_wait_init(app);
                            ply_next_pos_init(app);
                            sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                        } else if (app.movKey == 0 && (shared_data.joyTrg & _KEY_DIR_2) != 0L) {
                            // The second menu opens only when scr_flg[KEY_DIR_3], scr_hensu[261]
                            // and btl_jump are all 0. Otherwise the press is consumed with no
                            // effect, because the else-if chain skips the other branches.
                            if (app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0) {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                shared_data.mnuFlg = KEY_DIR_SHARP;
                                app.sftKeyChg2 = 0;
                                app.scr_hensu[7] = 1;
                                app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                // This menu starts on entry 9 with cleared item, equipment and use
                                // selections, and menu_save_init prepares its save state.
                                app.selMnu = 9;
                                app.selSys = 0;
                                app.player_max = (sbyte)player_num_get(app);
                                app.map_name_pha = 0;
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.selGrp = 0;
                                app.selCurPos = -1;
                                app.selCurSubPos = -1;
                                app.item_use_mode = 0;
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.selEqu = 0;
                                app.selUse = 0;
                                app.selSubMnu = 0;
                                app.menu_act_time = -5;
                                app.sub_cock_draw_cancel_flg = 0;
                                app.scut_save_flg = 1;
                                shared_data.key_spr_not_draw = 1;
                                cock_half_wait_init(app);
                                ply_next_pos_init(app);
                                menu_save_init(app);
                                app.sftKeyChg = 0;
                            }
                        } else if (app.movKey == 0 && (app.scr_hensu[1394] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 && ((shared_data.joyAddTrg | shared_data.joyAdd) & 4194304L) == 4194304L) {
                            // Needs scr_hensu[269] and [270] both in 0..1, fall state other than
                            // 2, and no lockout. With bit 2 set, the pair is split only within 60
                            // units of the sub member (-3 clears bit 2), and ply_buf_chg records
                            // the current position.
                            if ((app.scr_hensu[1394] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60) {
                                app.scr_hensu[1394] &= -3;
                                app.ply_sub_mov_flg = 0;
                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                                app.last_sepa_cnt = 7;
                                snd_req_sub(app, KEY_DIR_4, 1);
                            } else if ((app.scr_hensu[1394] & 2) == 0) {
                                // With bit 2 clear, action 8 starts and the sub member faces 3.
                                // With bit 2 set and the sub member 60 or more away, nothing
                                // happens except the key-flag reset below.
                                ply_act_init(app, app.plyIdx, 8);
                                app.gchr_muki[app.ply_sub_num] = 3;
                                app.last_sepa_cnt = 7;
                                snd_req_sub(app, KEY_DIR_4, 1);
                            }
                            // Every path through this branch sets chg_key_flg to 0 and starts a
                            // 7-frame countdown on chg_key_flgw.
                            app.chg_key_flg = 0L;
                            app.chg_key_flgw = 7L;
                        } else if (app.movKey == 0 && (shared_data.joyTrg & _KEY_DIR_MENU) != 0L) {
                            snd_req_sub(app, KEY_DIR_3, 1);
                            // Sets magSelFlg, clears the player's effect drawing, resets _selNum
                            // to -1 and clears bit 16 of sys_window_flg (-17).
                            app.magSelFlg = 1;
                            ply_efe_draw_clr(app);
                            app.map_name_pha = 0;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            shared_data._selNum = -1;
                            shared_data.syswindow_key_on_wait = 1;
                            shared_data.sys_window_flg &= -17;
                        } else if (app.movKey == 0 && (shared_data.joyTrg & 512L) != 0L) {
                            // gamPha is stored in bk_gamPha, and efe_end_next_pha is set to
                            // KEY_DIR_28 when the effect starts.
                            snd_req_sub(app, KEY_DIR_4, 1);
                            efe_set(app, 14, 5, 0, 0, 0);
                            app.efe_end_next_pha = KEY_DIR_28;
                            app.bk_gamPha = shared_data.gamPha;
                        } else if (app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 && ((shared_data.joyAddTrg & 141557760L) == _KEY_DIR_8 || (shared_data.joyAddTrg & 141557760L) == _KEY_DIR_9 || (shared_data.joyAddTrg & 141557760L) == _KEY_DIR_15)) {
                            // The masked trigger must equal exactly _KEY_DIR_8, _KEY_DIR_9 or
                            // _KEY_DIR_15, so two of these pressed together match nothing.
                            // Matching arms a 5-frame chg_key_flgw countdown.
                            app.chg_key_flg = 0L;
                            app.chg_key_flgw = 5L;
                            // Member actions here need no USER_KEY_BUTTON_MAX bits in
                            // scr_hensu[1394], scr_hensu[269] and [270] both in 0..1, and
                            // scr_flg[1211] at 0.
                            if ((app.scr_hensu[1394] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1211] == 0) {
                                // A bit 22 trigger with the same bit test as the fall case starts
                                // action 9, unless the player stands on a moving floor. All input
                                // is cleared, so nothing else acts on it this frame.
                                if ((shared_data.joyTrg & 4194304L) != 0L && ((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0)) {
                                    if (onMovingFloor == 0) {
                                        app.last_sepa_cnt = 6;
                                        ply_act_init(app, app.plyIdx, 9);
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        shared_data.joyTrg = shared_data.joy = shared_data.joyAdd = shared_data.joyAddTrg = 0L;
                                    }
                                } else if ((app.scr_hensu[1394] & 1) == 0) {
                                    // _KEY_DIR_9 switches from member 0, _KEY_DIR_8 from member 1,
                                    // and _KEY_DIR_15 from either. All inputs are cleared so that
                                    // the new member does not act on them, and the caller receives
                                    // 10.
                                    if (app.plyIdx == 0 && (shared_data.joyAddTrg & _KEY_DIR_9) != 0L || (app.plyIdx == 1 && (shared_data.joyAddTrg & _KEY_DIR_8) != 0L || (shared_data.joyAddTrg & _KEY_DIR_15) != 0L)) {
                                        app.last_sepa_cnt = 6;
                                        ply_main_chg(app);
                                        // When continue_flg is 2 the lockout is longer (KEY_DIR_8
                                        // frames) and no character save is made.
                                        if (app.continue_flg != 2) {
                                            sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                        } else {
                                            app.last_sepa_cnt = KEY_DIR_8;
                                        }
                                        shared_data.joyTrg = shared_data.joy = shared_data.joyAdd = shared_data.joyAddTrg = 0L;
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        result = 10;
                                    }
                                }
                            }
                        } else if (app.movKey == 0 && ((shared_data.joyTrg & 587202560L) != 0L || (shared_data.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkTarget && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0 || (app.magTrg != 0 || app.mag_atk_cnt != 0)))) {
                            // While zoomed, the press only starts the zoom-reset effect and
                            // cancels any tap destination. No talk, act or vehicle code runs.
                            if (layer_zoom[1] != 1f) {
                                efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                                pinch_flg = 0;
                                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                    app.ply_next_pos_x = -1;
                                    app.ply_next_pos_y = -1;
                                    app.ply_next_pos_disp_x = -1;
                                    app.ply_next_pos_disp_y = -1;
                                    app.ply_next_talk_id = -1;
                                    app.ply_next_pos_key = 0L;
                                }
                            } else {
                                // genFlg 1 lets the walking block run after the press unless an
                                // event starts. The key-flag countdown restarts at 5.
                                eventStarted = false;
                                app.genFlg = 1;
                                app.chg_key_flg = 0L;
                                app.chg_key_flgw = 5L;
                                // A bit 24 press by member 0 targets the contacted character if it
                                // is type 3 or 8, or type 1 with flag bit 8 clear and dmg equal to
                                // -1. In every case, weight % 10 must be above 0.
                                if ((shared_data.joyTrg & 16777216L) != 0L) {
                                    if (talkTarget != -1 && app.plyIdx == 0) {
                                        // Weight 20 gives 20 % 10 = 0, which fails. Weight 23
                                        // gives 3, which passes.
                                        if (app.gchr_char_type[talkTarget] == 3 || app.gchr_char_type[talkTarget] == 8 || app.gchr_char_type[talkTarget] == 1 && (app.gchr_flg[talkTarget] & 8) == 0 && app.gchr_dmg[talkTarget] == -1) {
                                            if (app.gchr_weight[talkTarget] % 10 > 0) {
                                                actTarget = talkTarget;
                                            }
                                        }
                                    }
                                } else if ((shared_data.joyTrg & _KEY_DIR_SELECT) != 0L || app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkTarget) {
                                    // Talk needs scr_flg[KEY_DIR_25] to be 0. A started event sets
                                    // genFlg back to 0, so the player does not walk on the same
                                    // frame.
                                    if (talkTarget != -1 && app.scr_flg[KEY_DIR_25] == 0) {
                                        app.scr_hensu[11] = (short)app.plyIdx;
                                        eventStarted = Scr_event_go_chk(app, (short)talkTarget);
                                        if (eventStarted) {
                                            app.genFlg = 0;
                                            app.gchr_talk_id = talkTarget;
                                            app.gchr_talk_flg[talkTarget] = (sbyte)talk_dir_chk(app, talkTarget, app.plyIdx);
                                            if (app.gchr_talk_flg[talkTarget] != -1) {
                                                // The player faces the opposite of the direction
                                                // talk_dir_chk returned, using four directions: 0
                                                // becomes 2, 1 becomes 3, and 3 becomes 1.
                                                app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[talkTarget] + 2 & 3);
                                            } else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx]) {
                                                // When talk_dir_chk gives no direction and the
                                                // movement and facing directions differ, both are
                                                // set from move_muki_get, toward the target's
                                                // position.
                                                sbyte faceToTarget = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talkTarget], app.gchr_y[talkTarget]);
                                                app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = faceToTarget;
                                            }
                                            app.map_name_pha = 0;
                                        }
                                    } else if (app.scr_hensu[299] == 0) {
                                        // Runs only without a contact and while scr_hensu[299] is
                                        // 0. Vehicle state 1 or 4 exits the vehicle when
                                        // ship_oriru_chk allows it: state 1 copies the position to
                                        // character 1 and scr_hensu[253] and [254], and state 4 to
                                        // character 2.
                                        if (app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 4) {
                                            if (ship_oriru_chk(app) != 0) {
                                                if (app.scr_flg[KEY_DIR_25] == 1) {
                                                    app.scr_hensu[3] = KEY_DIR_15;
                                                    app.scr_hensu[0] = 1;
                                                    app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                } else {
                                                    app.scr_hensu[3] = KEY_DIR_17;
                                                    app.scr_hensu[0] = 1;
                                                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                                                }
                                            } else if (app.scr_flg[KEY_DIR_25] == 4) {
                                                // When the exit is refused in state 4, the state
                                                // becomes 3 with offset 0 and addy KEY_DIR_0, and
                                                // BGM 9 is requested. A nonzero addy makes the
                                                // airship block at the top take over later frames.
                                                app.scr_flg[KEY_DIR_25] = 3;
                                                app.air_ship_ofy = 0;
                                                app.air_ship_addy = KEY_DIR_0;
                                                bgm_req(app, 9);
                                            }
                                        } else if (app.scr_flg[KEY_DIR_25] == 2 || app.scr_flg[KEY_DIR_25] == 3) {
                                            airship_ori_pos_hosei(app);
                                            // States 2 and 3 descend by 12 per frame, so from the
                                            // top offset of 96 they reach 0 in 8 frames.
                                            app.air_ship_addy = -12;
                                        }
                                    }
                                }
                                // Fallback act target: ply_act_num when positive, otherwise the
                                // contact picked above, otherwise the sub member. The action check
                                // itself runs only for a bit 24 press by a member other than 1,
                                // with no magic attack count.
                                if (!eventStarted && app.ply_fal_flg != 2) {
                                    // A positive ply_act_num overrides the character chosen by the
                                    // bit 24 press. When neither is set, the sub member is used.
                                    if (app.ply_act_num > 0) {
                                        actTarget = app.ply_act_num;
                                    } else if (actTarget < 0) {
                                        actTarget = app.ply_sub_num;
                                    }
                                    if ((shared_data.joyTrg & 16777216L) != 0L && app.plyIdx != 1 && app.mag_atk_cnt == 0) {
                                        // A nonpositive action type starts nothing. spCnt is
                                        // cleared either way.
                                        int actType = ply_act_chk(app, actTarget);
                                        if (actType > 0) {
                                            ply_act_init(app, actTarget, actType);
                                        }
                                    }
                                    app.spCnt = 0;
                                }
                            }
                        } else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
                            // Without a button press, walking is allowed unless
                            // SYS_KEY_BUTTON_MOVE_END is set. A pending quick save records the
                            // position and facing once.
                            app.genFlg = 1;
                            if (app.q_save_flg) {
                                q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                app.q_save_flg = false;
                            }
                        }
                    } else {
                        // Walking is also enabled when messages, play lock or effects block input.
                        // A quick save then needs bits 10 and 11 clear, no play lock and no
                        // movKey.
                        app.genFlg = 1;
                        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0) {
                            if (app.movKey == 0 && app.q_save_flg) {
                                q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                app.q_save_flg = false;
                            }
                        }
                    }
                    if (app.genFlg == 1) {
                        // The think count is cleared whenever the walking block runs.
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        int moveDir = -1;
                        int moveSpeed = KEY_DIR_3;
                        // Speed doubles from s to 2s only without a warp walk, script lock or
                        // push, and only when speed_max_chk allows it. It never doubles while bits
                        // 2 and 128 of scr_hensu[1394] are both set.
                        if ((app.scr_hensu[1394] & 2) == 0 || (app.scr_hensu[1394] & 128) == 0) {
                            if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1 && speed_max_chk(app) != 0) {
                                moveSpeed *= 2;
                            }
                        }
                        // Any vehicle state overrides the doubling: states 1 and 4 (low byte) use
                        // KEY_DIR_3, and the others use KEY_DIR_18.
                        if (app.scr_flg[KEY_DIR_25] != 0) {
                            moveSpeed = KEY_DIR_18;
                            if ((app.scr_flg[KEY_DIR_25] & 255) == 1 || (app.scr_flg[KEY_DIR_25] & 255) == 4) {
                                moveSpeed = KEY_DIR_3;
                            }
                        }
                        app.ply_srp_cnt = 0;
                        // A warp walk moves along the facing direction whatever the input.
                        // joy_wait is raised to at least 3.
                        if (app.worpWalk != 0) {
                            moveDir = app.gchr_muki[app.plyIdx];
                            if (shared_data.joy_wait < 3L) {
                                shared_data.joy_wait = 3L;
                            }
                        } else if (app.play_lock_cnt == 0) {
                            // Holding bit 10, 12 or 13 (13312) blocks direction reading.
                            if (app.movKey == 0 && pinch_flg == 0 && (shared_data.joy & 13312L) == 0L) {
                                // Direction reading needs no movKey and no pinch, and bits 10, 12
                                // and 13 (13312) must not be held. Item cursors and the saved walk
                                // flag are reset here.
                                app.itemIdx = app.itemIdxSta = 0;
                                app.player_walk_end_flg_bk = 0;
                                chk_ply_spc_ctrl(app);
                                shared_data.sys_window_flg |= KEY_DIR_4;
                                int newKeys;
                                // newKeys keeps the move bits pressed now but not last time. With
                                // mov_joy_old 1 and joy 1 | 128, it is 128.
                                if (shared_data.sys_save[KEY_DIR_16] != 0) {
                                    newKeys = (int)((shared_data.joy ^ app.mov_joy_old) & shared_data.joy & DEF_KEY_MOVE);
                                } else {
                                    newKeys = (int)((shared_data.joy ^ app.mov_joy_old) & shared_data.joy & DEF_KEY_MOVE);
                                    app.ply_next_pos_key = 0L;
                                    // When a flick has ended and the touch is gone, the last touch
                                    // position is restored so that it still sets a destination.
                                    if (flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1) {
                                        touch_pos_x[0] = last_touch_pos_x[0];
                                        touch_pos_y[0] = last_touch_pos_y[0];
                                    }
                                    if (touch_pos_x[0] != -1 && flick_start_x[0] == -1) {
                                        // The touch is turned into world pixels and snapped down
                                        // to the 60-pixel tile: a touch at 130 with scr_x 250
                                        // gives 380, then 360, then tile 6.
                                        int touchX = (touch_pos_x[0] + app.scr_x) / 60 * 60;
                                        int touchY = (touch_pos_y[0] + app.scr_y) / 60 * 60;
                                        int tileHit = map_hit_get(app, app.plyIdx, touchX / 60, touchY / 60);
                                        int touchTarget = chr_hit_chk(app, app.plyIdx, (short)touchX, (short)touchY, 0);
                                        // touchTarget is a character index, 9999 for a tile whose
                                        // hit value is at least atrWlk[1], or 1000 plus the worp
                                        // index. While ply_next_pos_wait runs, the touch is
                                        // discarded instead.
                                        if (touchTarget < 0) {
                                            if (tileHit >= app.atrWlk[1]) {
                                                touchTarget = 9999;
                                            } else {
                                                int worpIdx = gctrl_worp_idx_search(app, app.plyIdx, (short)touchX, (short)touchY);
                                                if (worpIdx >= 0) {
                                                    touchTarget = 1000 + worpIdx;
                                                }
                                            }
                                        }
                                        // A target of -1 means an empty tile with no character or
                                        // warp.
                                        if (app.ply_next_pos_wait == 0) {
                                            ply_next_pos_set(app, touchX, touchY, touchTarget);
                                        } else {
                                            touch_pos_x[0] = -1;
                                            touch_pos_y[0] = -1;
                                        }
                                    }
                                    // Tap-to-walk steering builds direction bits when no key was
                                    // newly pressed. On each axis, a difference of at least the
                                    // move speed presses 128 or USER_KEY_BUTTON_MAX for x, and 1
                                    // or 8 for y. A smaller difference counts as arrived and
                                    // clears that axis to -1. A real key press cancels the
                                    // destination.
                                    if (newKeys == 0) {
                                        if (app.ply_next_pos_x >= 0) {
                                            // With move speed 6, a target x of 360 and a position
                                            // of 357 differ by 3, so x counts as arrived even
                                            // though it does not match exactly.
                                            int diffX = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
                                            if (diffX <= -moveSpeed) {
                                                newKeys |= 128;
                                            } else if (diffX >= moveSpeed) {
                                                newKeys |= USER_KEY_BUTTON_MAX;
                                            } else {
                                                app.ply_next_pos_x = -1;
                                            }
                                        }
                                        if (app.ply_next_pos_y >= 0) {
                                            int diffY = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
                                            if (diffY <= -moveSpeed) {
                                                newKeys |= 1;
                                            } else if (diffY >= moveSpeed) {
                                                newKeys |= 8;
                                            } else {
                                                app.ply_next_pos_y = -1;
                                            }
                                        }
                                    } else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                        // A real move key cancels the whole destination.
                                        ply_next_pos_init(app);
                                    }
                                    // When both axes have arrived, the display marker and the talk
                                    // target are cleared. Otherwise the synthesized keys are kept
                                    // in ply_next_pos_key.
                                    if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
                                        app.ply_next_pos_disp_x = -1;
                                        app.ply_next_pos_disp_y = -1;
                                        app.ply_next_talk_id = -1;
                                    } else {
                                        app.ply_next_pos_key = newKeys;
                                    }
                                }
                                // Moving or touching while zoomed clears joy and any destination
                                // for this frame.
                                if ((newKeys != 0 || shared_data.sys_save[KEY_DIR_16] == 0 && touch_pos_x[0] != -1) && layer_zoom[1] != 1f) {
                                    // joy is cleared, so this frame's movement comes only from
                                    // key_vect_get on an empty joy.
                                    shared_data.joy = 0L;
                                    efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                                    pinch_flg = 0;
                                    if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
                                        app.ply_next_pos_x = -1;
                                        app.ply_next_pos_y = -1;
                                        app.ply_next_pos_disp_x = -1;
                                        app.ply_next_pos_disp_y = -1;
                                        app.ply_next_talk_id = -1;
                                        app.ply_next_pos_key = 0L;
                                    }
                                } else if ((newKeys & DEF_KEY_MOVE) == 0L && (shared_data.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (shared_data.joy & DEF_KEY_MOVE)) {
                                    // When no new key was pressed and the held move bits match
                                    // last frame, the previous direction is reused. This keeps a
                                    // diagonal from falling back to one axis.
                                    moveDir = app.mov_vec;
                                } else {
                                    // heldKeys combines move bits held since last frame with new
                                    // ones. Diagonals are checked first, so holding 64 and then
                                    // pressing 1 gives 4. Single keys follow in the order 128, 64,
                                    // 1, 8.
                                    int heldKeys = (int)((app.mov_joy_old & shared_data.joy | newKeys) & DEF_KEY_MOVE);
                                    if ((heldKeys & 128L) != 0L && (heldKeys & 1L) != 0L) {
                                        moveDir = 5;
                                    } else if ((heldKeys & 128L) != 0L && (heldKeys & 8L) != 0L) {
                                        moveDir = 6;
                                    } else if ((heldKeys & 64L) != 0L && (heldKeys & 1L) != 0L) {
                                        moveDir = 4;
                                    } else if ((heldKeys & 64L) != 0L && (heldKeys & 8L) != 0L) {
                                        moveDir = 7;
                                    } else if ((newKeys & 128L) != 0L) {
                                        moveDir = 2;
                                    } else if ((newKeys & 64L) != 0L) {
                                        moveDir = 0;
                                    } else if ((newKeys & 1L) != 0L) {
                                        moveDir = 1;
                                    } else if ((newKeys & 8L) != 0L) {
                                        moveDir = 3;
                                    }
                                    // The quick save fires on the second idle frame after
                                    // movement. A moving frame increments game_q_save_flg and sets
                                    // the wait to 1. The first idle frame counts the wait down to
                                    // 0. The second idle frame saves with mode 3, but only while
                                    // scr_hensu[261] is 0.
                                    if (moveDir == -1) {
                                        if (game_q_save_wait > 0L) {
                                            game_q_save_wait--;
                                        } else if (game_q_save_flg > 0L && app.scr_hensu[261] == 0) {
                                            game_q_save_flg = 0L;
                                            game_save(app, now_get_game_time(app), 3);
                                        }
                                    } else {
                                        // Any move increments the save counter and sets the wait
                                        // to 1, so only a stop lasting two frames saves.
                                        game_q_save_flg++;
                                        game_q_save_wait = 1L;
                                    }
                                }
                                if (moveDir == -1) {
                                    // key_vect_get is the fallback when no direction has been
                                    // chosen yet.
                                    moveDir = key_vect_get(shared_data.joy);
                                }
                                // mov_joy_old is updated only in this block, so edges are measured
                                // against the last frame that reached it.
                                app.mov_joy_old = (int)shared_data.joy;
                                app.mov_vec = moveDir;
                            }
                        }
                        if (moveDir >= 0) {
                            // scr_flg[KEY_DIR_4] latches movKey, which keeps the player moving
                            // along its facing on frames without direction input.
                            if (app.scr_flg[KEY_DIR_4] != 0) {
                                app.movKey = 1;
                            }
                            app.ply_srp_flg = 0;
                            if (app.ply_fal_flg == 2) {
                                // In fall state 2, diagonals 4 to 7 become 0 to 3 (5 becomes 1),
                                // and the facing is not updated.
                                if (moveDir > 3) {
                                    moveDir -= 4;
                                }
                                // Script KEY_DIR_MENU or ply_ent_flg cancels movement in both the
                                // fall and normal cases.
                                if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
                                    moveDir = -1;
                                }
                            } else if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) {
                                moveDir = -1;
                            } else if (app.gchr_move_muki[app.plyIdx] != moveDir) {
                                // Diagonals 4 and 7 face 0, and 5 and 6 face 2. The eight-way
                                // value is kept in the movement direction, and only the four-way
                                // value goes to gchr_muki.
                                int faceDir = moveDir;
                                if (moveDir > 3) {
                                    switch (moveDir) {
                                    case 4:
                                        faceDir = 0;
                                        break;
                                    case 5:
                                        faceDir = 2;
                                        break;
                                    case 6:
                                        faceDir = 2;
                                        break;
                                    case 7:
                                        faceDir = 0;
                                        break;
                                    }
                                }
                                app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)moveDir;
                                app.gchr_muki[app.plyIdx] = (sbyte)faceDir;
                                // When player_old_mov is 0, the frame that changes direction only
                                // turns the player and does not move.
                                if (player_old_mov == 0) {
                                    moveDir = -1;
                                    app.movKey = 0;
                                }
                            }
                        } else {
                            if (app.movKey == 1) {
                                // The movKey glide sets bits 64 and 128 on the member's flags. It
                                // moves along the facing, using mov_srp_chk's result as both step
                                // and speed.
                                app.gchr_flg[app.plyIdx] |= 192;
                                autoMoved = 1;
                                moveDir = app.gchr_muki[app.plyIdx];
                                moveSpeed = KEY_DIR_3;
                                stepSize = mov_srp_chk(app, app.plyIdx, moveSpeed, 1);
                                moveSpeed = stepSize;
                            }
                            // With no movement, the step and jump counters are reset.
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }
                        // scr_hensu[92] receives the facing after any turn made above.
                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
                        if (moveDir >= 0) {
                            if (cobweb_ctrl_cnt > 0 && cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1) {
                                // Even speeds halve and odd speeds divide by 3: 6 becomes 3, 9
                                // becomes 3, and 1 becomes 0.
                                if (moveSpeed / 2 * 2 == moveSpeed) {
                                    moveSpeed /= 2;
                                } else {
                                    moveSpeed /= 3;
                                }
                            }
                            // Marks a step in progress. A later frame's step-end check then
                            // depends on bit 4 of this flag.
                            app.player_walk_end_flg = 1;
                            if (app.ply_fal_flg == 0) {
                                // Position correction runs only when not falling.
                                ply_pos_correct(app, app.plyIdx, moveSpeed);
                            }
                            // The starting position is kept so that a blocked push can put the
                            // player back exactly.
                            int startX = app.gchr_x[app.plyIdx];
                            int startY = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)moveDir;
                            int moveResult = gctrl_gchr_move(app, app.plyIdx, (sbyte)moveDir, (short)stepSize, 0, moveSpeed, 1);
                            if (moveResult == 0) {
                                // When the move returned 0 and the position did not change,
                                // spc_key_set runs in mode 4.
                                if (app.gchr_x[app.plyIdx] == startX && app.gchr_y[app.plyIdx] == startY) {
                                    spc_key_set(app, 0L, 0, 4);
                                }
                                // A horizontal move stores direction + 1, so a stored 0 never
                                // stands for direction 0.
                                if (app.gchr_x[app.plyIdx] != startX) {
                                    app.map_top_obj_wind_flg = (sbyte)(moveDir + 1);
                                }
                                if (app.scr_move_flg == 0) {
                                    // The front probe runs only while scr_move_flg is 0. During
                                    // fall state 2 it runs only in action 11.
                                    if (app.ply_fal_flg != 2 || app.ply_act_flg == 11) {
                                        // gchr_x and gchr_y are moved to the object position and
                                        // the speed is replaced just for the mode 99 probe. The
                                        // speed is restored right after. Every branch below
                                        // restores x and y, either from savedX and savedY or from
                                        // startX and startY.
                                        int savedSpeed = app.gchr_spd[app.plyIdx];
                                        int savedX = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        int savedY = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        int probeDir = moveDir;
                                        int probeSpeed;
                                        switch (app.move_add_muki) {
                                        case 6:
                                        case 7:
                                            probeSpeed = (short)KEY_DIR_SC_DN;
                                            break;
                                        default:
                                            probeSpeed = (short)KEY_DIR_18;
                                            break;
                                        }
                                        app.gchr_spd[app.plyIdx] = (short)probeSpeed;
                                        int frontHit = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)probeDir, 99);
                                        app.gchr_spd[app.plyIdx] = (short)savedSpeed;
                                        if (frontHit >= 0) {
                                            if (app.atrWlk[3] > 0 && frontHit <= app.atrWlk[3]) {
                                                // pushLimit is 1 while now_mov_flg is running;
                                                // otherwise it is 6 or 7 depending on the japan
                                                // flag. It gains 10 while a special key is active
                                                // and is then doubled: 6 gives 12, 6+10 gives 32,
                                                // and 1 gives 2. Each blocked frame adds one to
                                                // ply_hit_mv_cnt. Once the count reaches the limit,
                                                // the next frame forces the object through.
                                                int pushLimit;
                                                if (app.now_mov_flg > 0) {
                                                    pushLimit = 1;
                                                } else if (japan) {
                                                    pushLimit = 6;
                                                } else {
                                                    pushLimit = 7;
                                                }
                                                if (spc_key_info(app) != 0) {
                                                    pushLimit += 10;
                                                }
                                                // The pushing player does not advance. Both the tile
                                                // position and the 16.16 fixed-point position go
                                                // back to where this frame's move started.
                                                app.gchr_x[app.plyIdx] = (short)startX;
                                                app.gchr_y[app.plyIdx] = (short)startY;
                                                app.ply_fmov_x[app.plyIdx] = startX * 65536;
                                                app.ply_fmov_y[app.plyIdx] = startY * 65536;
                                                pushLimit *= 2;
                                                // Below the limit, each blocked frame only counts.
                                                // Reaching the limit makes the next blocked frame
                                                // take the forced-push branch.
                                                if (app.ply_hit_mv_cnt < pushLimit) {
                                                    app.ply_hit_mv_cnt++;
                                                    // After more than KEY_DIR_0 blocked frames, a srnd
                                                    // draw with no KEY_DIR_3 bits set lets spc_key_set
                                                    // mode 4 run while a special key is active.
                                                    if (app.ply_hit_mv_cnt > KEY_DIR_0 && (srnd(app) & KEY_DIR_3) == 0) {
                                                        if (spc_key_info(app) != 0) {
                                                            spc_key_set(app, 0L, 0, 4);
                                                            // If spc_key_set cleared the special key, the +10 it
                                                            // added to the limit is taken back from the counter,
                                                            // floored at 0.
                                                            if (spc_key_info(app) == 0) {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if (app.ply_hit_mv_cnt < 0) {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    } else if (app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0) {
                                                        // Without that draw, after more than 6 blocked
                                                        // frames, spc_key_chk runs with the same take-back
                                                        // and floor at 0.
                                                        spc_key_chk(app);
                                                        if (spc_key_info(app) == 0) {
                                                            app.ply_hit_mv_cnt -= 10;
                                                        }
                                                        if (app.ply_hit_mv_cnt < 0) {
                                                            app.ply_hit_mv_cnt = 0;
                                                        }
                                                    }
                                                    // While counting, the object position is held at the
                                                    // start as well, so the push does not creep forward.
                                                    app.gchr_object_x[app.plyIdx] = (short)startX;
                                                    app.gchr_object_y[app.plyIdx] = (short)startY;
                                                } else {
                                                    app.gchr_object_x[app.plyIdx] = (short)startX;
                                                    app.gchr_object_y[app.plyIdx] = (short)startY;
                                                    // The forced push moves twice the probe speed with
                                                    // move_masu_flg set to 1 for this one call. The
                                                    // previous flag is restored afterwards and the
                                                    // counter restarts from 0.
                                                    int savedMasu = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    gctrl_gchr_move(app, app.plyIdx, (sbyte)probeDir, (short)(probeSpeed * 2), 0, KEY_DIR_3, 1);
                                                    app.move_masu_flg = savedMasu;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            } else if (app.atrWlk[5] > 0 && frontHit <= app.atrWlk[5]) {
                                                // In the slip range, spc_key_set starts with the
                                                // held move bits when no special key is on and
                                                // spike_chk is false. The player goes back to the
                                                // pre-probe position.
                                                if (app.spc_key_on == 0 && !spike_chk(app)) {
                                                    spc_key_set(app, shared_data.joy & DEF_KEY_MOVE, 8, 1);
                                                }
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)savedX;
                                                app.gchr_y[app.plyIdx] = (short)savedY;
                                            } else {
                                                // Any other attribute just resets the push counter
                                                // and restores the position.
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)savedX;
                                                app.gchr_y[app.plyIdx] = (short)savedY;
                                            }
                                        } else {
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)savedX;
                                            app.gchr_y[app.plyIdx] = (short)savedY;
                                            // With nothing in front, mini_map_wait is set to
                                            // KEY_DIR_4.
                                            app.mini_map_wait = KEY_DIR_4;
                                        }
                                    } else {
                                        // Every path that skips the probe resets the push counter,
                                        // so blocked frames count only while they follow one
                                        // another.
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                } else {
                                    app.ply_hit_mv_cnt = 0;
                                }
                            } else {
                                app.ply_hit_mv_cnt = 0;
                            }
                            // When bits 2 and 128 are both set, the sub member repeats the
                            // player's move with the same direction, step and speed, then runs its
                            // own update.
                            if ((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
                                gctrl_gchr_move(app, app.ply_sub_num, (sbyte)moveDir, (short)stepSize, 0, moveSpeed, 1);
                                player_main_sub(app, app.ply_sub_num);
                            }
                            if ((app.scr_hensu[1394] & SYS_KEY_BUTTON_ON) != 0) {
                                // While SYS_KEY_BUTTON_ON is set, each moving frame records the
                                // object position through ply_buf_chg.
                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                            }
                        }
                        // The countdown runs for member 0 only while ply_nor_skill is 0, and for
                        // other members whenever the button count is nonzero.
                        if (app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0 || app.ply_nor_skill_button != 0 && app.plyIdx != 0) {
                            if (app.ply_nor_skill_button > 0) {
                                app.ply_nor_skill_button--;
                            }
                        }
                    }
                }
            }
            // magTrg is set only in the non-thinking branch and is read by the action-button test
            // above. Clearing it here makes it last until the next main-path frame uses it.
            app.magTrg = 0;
            // Only indices 0 and 1 are paired here: ply_sub_num & 1 and its partner, so 0 pairs
            // with 1. -193 clears bits 64 and 128.
            if ((app.scr_hensu[1394] & 6) == 0) {
                app.gchr_flg[app.ply_sub_num] &= -193;
                int subIdx = app.ply_sub_num & 1;
                // subIdx + 1 & 1 parses as (subIdx + 1) & 1, so 0 gives 1 and 1 gives 0.
                int otherIdx = subIdx + 1 & 1;
                if ((app.gchr_flg[otherIdx] & 8) != 0) {
                    app.gchr_flg[subIdx] |= 192;
                    app.gchr_muki[subIdx] = app.gchr_muki[otherIdx];
                }
                // A remaining slide count also sets bits 64 and 128 on the sub member.
                if (app.ply_srp_cnt > 0) {
                    app.gchr_flg[app.ply_sub_num] |= 192;
                }
            }
        } else {
            // Outside towns, a select trigger while a walk flag is set raises magTrg for the next
            // main-path frame.
            if (inTown == 0 && app.player_walk_end_flg != 0 && (shared_data.joyTrg & _KEY_DIR_SELECT) != 0L) {
                app.magTrg = 1;
            }
            // The sub member moves along chr_ind_muki, with chr_ind_spd used as both step and
            // speed.
            if (app.chr_ind_spd != 0) {
                gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
                player_main_sub(app, app.ply_sub_num);
            }
        }
        // The slide count drops only on frames where movKey moved the player.
        if (autoMoved != 0 && app.ply_srp_cnt > 0) {
            app.ply_srp_cnt--;
        }
        return result;
    }
}
