/*
 * Runs the player's field control and a set of drawing, animation-queue and battle-texture helpers
 * on the shared gameSystem partial class, all reading and writing state held on the GameLib object
 * and on shared_data. player_main first handles calls that must pause or end early: a move in
 * progress, the air_ship offset animation, or a pending opening message. After that it runs, in
 * order, the arrival event check, the menu and action buttons, and movement through gchr_move. The
 * quick-save flag armed by chara_worp is written back in the idle branch of player_main. The two
 * animation-stop queues each hold 27 slots, use -1 to mark a free slot, and count down one step
 * per call. btl_fbx_tex_release sets GSYS.btl_release_tex_flg so that btl_fbx_tex_reset reloads
 * the battle models and materials later, then clears the flag.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
    /// <summary>
    /// Current animation type of each battle object, indexed by the object number stored in
    /// scr_hensu[269 + i]. The value indexes anime_name_tbl and 0 means no special animation, so
    /// object numbers must stay below 64.
    /// </summary>
    byte[] cobj_ani_type = new byte[64];
    /// <summary>
    /// Counts movement-key presses since the last automatic save; player_main saves with mode 3
    /// once this is positive and the one-call wait below has run out while no direction is pressed.
    /// </summary>
    long game_q_save_flg;
    /// <summary>
    /// One-call delay before the automatic save. A press sets it to 1, the next idle call lowers it
    /// to 0, and the idle call after that saves.
    /// </summary>
    long game_q_save_wait;
    /// <summary>
    /// Hit values from hit_chk2 are compared against entries of this table as an upper bound for
    /// walkable ground. It and map_png_tbl must be filled before player_main reaches the air_ship
    /// landing check or the examine-ahead check.
    /// </summary>
    int[][] map_hit_tbl;
    int[][] map_png_tbl;
    /// <summary>
    /// chk_scr_area declares locals with these same names, which hide these fields inside that
    /// method.
    /// </summary>
    float view_x;
    float view_y;
    ///////////////////////////////////////////////////////////////////////
    //     Ｍａｉｎ

    /*----------------------------------------------------------*/
    /*   プレイヤー制御						    */
    /*----------------------------------------------------------*/
    private void player_main(GameLib app)
    {
        bool ret;

        int col_chr_no, ii, xx, yy, Zz, flg, draw_type, j, k, i3,
            chk_x, chk_y, chk_img, key, av, key_sa, key_ana_sft, put_flg,
            one, i, hit, player_width;
        // eveChk holds the index of a character whose event was found on arrival, with -1 meaning
        // none. The input and movement block only runs while it is still -1.
        int genFlg = 0, eveChk = -1;
        int x, y, m, deb_push_cnt = 0, moveSpeed, chkx, chky, mk_x, mk_y, mk_m;
        int add_x, jump_chk_pos, jump_chk, adx, ady, ax, ay;
        int tt, chipy, chipx;

        // Set before any early return, so the map is flagged for rewrite on every call whatever
        // path is taken below.
        app.map_rewrite_flg = 1;


        // While move_play_chk reports a move in progress, the player gets no events, input or
        // movement on this call.
        if (move_play_chk(app, app.plyIdx))
        {
            return;
        }

        // After a move that has a follow-up event and a single moving character, control waits
        // while scr_msg_wait is 3 or the next-move flag is set.
        if (app.move_aft_eve != (-1) && app.move_chr_cnt == 1)
        {
            if (app.scr_msg_wait == 3 || app.mov_next_flg == true)
            {
                return;
            }
        }

        // One-shot refresh of ply_atr_now_eve, using search mode 4 at the player's own tile. That
        // value is compared against later event hits, so the event the player already stands on is
        // not started again.
        if (app.ply_atr_now_eve_set_flg)
        {
            app.ply_atr_now_eve = chr_idx_search(
                app,
                app.plyIdx,
                app.gchr_x[app.plyIdx],
                app.gchr_y[app.plyIdx],
                4
                );
            app.ply_atr_now_eve_set_flg = false;
        }


        // While air_ship_addy is nonzero, air_ship_ofy moves by that step each call and this
        // branch always returns, so events, menus and walking are suspended. Both soft-key labels
        // are cleared during the motion.
        if (app.air_ship_addy != 0)
        {
            // Example: with a step of -12 starting from the top value 96, the offset reaches 0
            // after eight calls (96, 84 … 12, 0), and the landing check below then runs.
            app.air_ship_ofy += app.air_ship_addy;
            app.sftKeyChg = (sbyte)0;
            app.sftKeyChg2 = (sbyte)0;

            // At the bottom the spot under the player is tested. It must hold no character
            // (chr_idx_search mode 0) and have a hit value below the table bound, at or above
            // KEY_DIR_0, and outside the KEY_DIR_25 to KEY_DIR_26 range. Only then is put_flg set.
            if (app.air_ship_ofy <= 0)
            {
                eveChk = chr_idx_search(
                    app,
                    app.plyIdx,
                    app.gchr_x[app.plyIdx],
                    app.gchr_y[app.plyIdx],
                    0
                    );

                put_flg = 0;

                if (eveChk < 0)
                {
                    hit = hit_chk2(
                        app,
                        app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                        (sbyte)(0),
                        (short)(0)
                        );

                    if (hit < map_hit_tbl[map_png_tbl[(int)(0)][0]][(int)(0)])
                    {
                        if (hit >= gameSystem.KEY_DIR_0)
                        {
                            if (hit < gameSystem.KEY_DIR_25 ||
                                hit > gameSystem.KEY_DIR_26)
                            {
                                put_flg = 1;
                            }
                        }
                    }
                }

                // Spot rejected: the offset is pinned at 0 and air_ship_addy gets KEY_DIR_0
                // instead of 0. This is the same pair of assignments as the one made when the
                // scr_flg[58] branch starts this motion.
                if (put_flg == 0)
                {
                    app.air_ship_ofy = 0;
                    app.air_ship_addy = gameSystem.KEY_DIR_0;
                }
                else
                {
                    // Spot accepted: motion stops and script KEY_DIR_17 is requested through
                    // scr_hensu[3] with scr_hensu[0] = 1, the same request pattern used by every
                    // other script start in this method.
                    app.air_ship_addy = 0;
                    app.air_ship_ofy = 0;
                    app.scr_hensu[3] = (short)(
                        gameSystem.KEY_DIR_17);
                    app.scr_hensu[0] = (short)(
                        1);
                    // The chained assignments copy the player's tile into character 2 first and
                    // then into scr_hensu[93] and scr_hensu[94].
                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];

                    bgm_req(app, (int)(8));
                }
            }
            else if (app.air_ship_ofy >= 96)
            {
                // The other end of the motion: the offset is clamped at 96 and the step cleared,
                // which ends the branch on the following call.
                app.air_ship_ofy = 96;
                app.air_ship_addy = 0;
            }
            return;
        }

        // Soft-key labels are reset only when neither bit of the 3072 mask is set on the player.
        // scr_flg[138] picks the alternate second label.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0)
        {
            app.sftKeyChg = (sbyte)(2);
            app.sftKeyChg2 = (sbyte)(0);
            if (app.scr_flg[138] != 0)
            {
                app.sftKeyChg2 = (sbyte)(5);
            }
        }

        // Nothing below runs unless gchr_think returns 0 for the player. When it returns nonzero,
        // magTrg is also left untouched for a later call.
        if (gchr_think(app, (int)app.plyIdx, 1) == 0)
        {
            // The player's position is recorded in scr_hensu[251] and [252] only while
            // scr_hensu[299] is 0. The same variable later picks the walking speed value and
            // whether the examine branch runs.
            if (app.scr_hensu[299] == 0)
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            app.gchr_flg[app.plyIdx] &= ~128;
            app.scr_flg[10] = 0;

            // A pending opening message takes the whole call: value 1 requests script 4, and any
            // other nonzero value requests KEY_DIR_10 and calls eve_msg_go_chk. The flag is then
            // consumed and the method returns.
            if (app.iniMesFlg != 0)
            {
                if (app.iniMesFlg == 1)
                {
                    app.scr_hensu[3] = 4;
                }
                else
                {
                    app.scr_hensu[3] = gameSystem.KEY_DIR_10;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = (short)1;
                app.iniMesFlg = 0;
                return;
            }

            // Any quick-save state left over is cleared here. The arrival code below re-arms it
            // when a forced walk ends.
            if (app.quick_save_flg != 0)
            {
                app.quick_save_flg = (sbyte)0;
                app.quick_save_cansel = (sbyte)0;
            }


            // Arrival handling runs only when no character is being pushed and bit 2 (value 4) of
            // player_walk_end_flg is set. The flag is cleared right after, and the walking code
            // further down only ever writes 1 to it.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 1 << 2) != 0)
            {
                // worpWalk counts the remaining forced steps. Example: from 2, the second arrival
                // brings it to 0 and arms quick_save_flg = 1, and event checks resume only on that
                // arrival.
                if (app.worpWalk != 0)
                {
                    app.worpWalk--;
                    if (app.worpWalk == 0)
                    {
                        app.quick_save_flg = 1;
                    }
                }
                app.player_walk_end_flg = 0;

                // A player with no HP returns here after the walk flag is cleared, so no event,
                // menu or movement happens and magTrg is not reset.
                if (app.gchr_hp[app.plyIdx] <= 0)
                {
                    return;
                }

                if (app.worpWalk == 0)
                {
                    eveChk = talk_chk(
                        app,
                        app.gchr_x[app.plyIdx],
                        app.gchr_y[app.plyIdx],
                        app.gchr_muki[app.plyIdx],
                        0
                        );

                    if (eveChk != -1)
                    {
                        // Character type 11 is special: while scr_flg[37] is 2 or 3 only type 11
                        // hits count, and otherwise type 11 hits are dropped. Example: scr_flg[37]
                        // = 0 with a type 11 hit gives eveChk = -1.
                        if ((app.scr_flg[37] != 2) && (app.scr_flg[37] != 3) &&
                            app.gchr_char_type[eveChk] == 11)
                        {
                            eveChk = -1;
                        }
                        else if ((app.scr_flg[37] == 2) ||
                            (app.scr_flg[37] == 3))
                        {
                            if (app.gchr_char_type[eveChk] != 11)
                            {
                                eveChk = -1;
                            }
                        }
                    }
                }

                if (eveChk != -1)
                {
                    // scr_hensu[11] is given the player index before the event check, whether or
                    // not the event starts.
                    app.scr_hensu[11] = (short)app.plyIdx;

                    // Because of short-circuit evaluation, Scr_event_go_chk is not called for the
                    // event the player already stands on, which stops it from firing on every
                    // arrival.
                    if (app.ply_atr_now_eve != eveChk &&
                        Scr_event_go_chk(app, (short)eveChk))
                    {
                        // scr_flg[KEY_DIR_22] ends as 1 only when the player and the event
                        // character face the same direction, and as 0 otherwise.
                        app.scr_flg[gameSystem.KEY_DIR_22] = 0;
                        if (app.gchr_muki[app.plyIdx] == app.gchr_muki[eveChk])
                        {
                            app.scr_flg[gameSystem.KEY_DIR_22] = 1;
                        }

                        // A quick save armed by the end of a forced walk is switched to state 2
                        // when an event starts on that same arrival.
                        if (app.quick_save_flg != 0)
                        {
                            app.quick_save_flg = (sbyte)(2);
                        }
                        app.mini_map_wait = 0;
                        app.ply_atr_now_eve = eveChk;
                    }
                    else
                    {
                        // Event not started: type 9 keeps eveChk set, which skips the movement
                        // block for this call. Other types reset it to -1 so walking goes on.
                        // ply_atr_now_eve is cleared only for a different character, so the one
                        // stood on stays suppressed.
                        if (app.gchr_char_type[eveChk] != 9)
                        {
                            if (app.ply_atr_now_eve != eveChk)
                            {
                                app.ply_atr_now_eve = -1;
                            }
                            eveChk = -1;
                        }
                    }

                    app.worp_snd_flg = 0;
                }
                else
                {
                    // Nothing found on arrival, so the suppression is lifted and stepping back
                    // onto an event tile can start it again.
                    app.ply_atr_now_eve = -1;

                    genFlg = 0;
                }
            }

            if (eveChk == -1)
            {
                // Input is read only when no effect is drawing, or when bit 128 of efe_draw_flg is
                // set.
                if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
                {
                    // && binds tighter than ||, so this reads think_cnt == 0 || (tnk_act_chk &&
                    // pshChr == -1). tnk_act_chk, which lowers the action counter, is called only
                    // when think_cnt is nonzero.
                    if (app.gchr_think_cnt[app.plyIdx] == 0 ||
                        tnk_act_chk(app, (int)app.plyIdx) && app.pshChr == -1)
                    {
                        // genFlg starts as 1, but inside the check below it is cleared again and
                        // set back to 1 only in the branch with no action key. During a forced
                        // walk the check is skipped and it stays 1, so the walk goes on.
                        app.genFlg = (sbyte)1;

                        if (deb_push_cnt == 0 && app.worpWalk == 0)
                        {
                            int flipCk;

                            // A flick result of 1 is treated the same as the soft menu key.
                            flipCk = flick_chk(gameSystem.KEY_DIR_ANA_ALL, 382,
                                312, 195, 328, 382, 590, 195,
                                gameSystem.KEY_DIR_ANA_ALL);

                            app.genFlg = (sbyte)(app.delFlg = (sbyte)0);

                            // The menu opens only while movKey is 0, on a newly triggered soft key
                            // or a flick.
                            if ((app.movKey == 0 &&
                                    (shared_data.joyTrg &
                                        gameSystem._KEY_DIR_SOFT1) != 0L) ||
                                    flipCk == 1)
                            {
                                snd_req_sub(app,
                                    (int)(gameSystem.KEY_DIR_4), (int)(1));
                                shared_data.mnuFlg =
                                    (sbyte)(gameSystem.KEY_DIR_20);
                                app.sftKeyChg = (sbyte)3;
                                app.sftKeyChg2 = (sbyte)0;
                                app.scr_hensu[7] = (short)1;    // メニュー
                                app.selMnu = (sbyte)0;
                                sel_ctrl_sub_init(app, 2, app.selMnu,
                                    10, 5, 1);
                                // The player's object position and facing are stored in
                                // scr_hensu[294], [295] and [1110] before the menu sub-state is
                                // reset and player_max is refreshed from player_num_get.
                                app.scr_hensu[294] =
                                    app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] =
                                    app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] =
                                    app.gchr_muki[app.plyIdx];

                                app.cur_col = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.show_skill_flg = 0;
                                app.show_chr_sel = 0;
                                app.sub_menu_flg = 0;
                                app.item_chg_flg = 0;
                                app.player_max = (sbyte)(player_num_get(app));
                                app.map_name_pha = 0;
                                app.show_item_sel = 0;
                                app.show_quest_sel = 0;

                                if (flipCk == 1)
                                {
                                    // フリックメニュー
                                    app.menu_act_time = -5;
                                }
                            }
                            else
                            {
                                // key is 1 when movKey is 0 and select, magTrg or a running magic
                                // attack count is present.
                                key = (app.movKey == 0 &&
                                        ((shared_data.joyTrg &
                                        gameSystem._KEY_DIR_SELECT) != 0L ||
                                        app.magTrg != 0 ||
                                        app.mag_atk_cnt != 0))
                                        ? 1 : 0;

                                if (key == 1)
                                {
                                    // key becomes a character index from talk_chk mode 1 only when
                                    // select itself was triggered. Magic triggers alone leave it
                                    // at -1 and fall through to the examine checks.
                                    key = -1;

                                    if ((shared_data.joyTrg &
                                        gameSystem._KEY_DIR_SELECT) != 0L)
                                    {
                                        key = talk_chk(app,
                                            app.gchr_x[app.plyIdx],
                                            app.gchr_y[app.plyIdx],
                                            app.gchr_muki[app.plyIdx],
                                            1);

                                    }
                                    app.mini_map_wait = 0;

                                    ret = false;
                                    // A type 8 target is started only while scr_flg[37] is 0. If
                                    // the event starts, the target has neither bit of the 192
                                    // mask, and its image number is 0 to KEY_DIR_25, it turns to
                                    // face the player.
                                    if (app.scr_flg[37] == 0 && key != -1 &&
                                        app.gchr_char_type[key] == 8)
                                    {
                                        ret = Scr_event_go_chk(app,
                                            (short)key);

                                        if (ret && (app.gchr_flg[key] &
                                            192) == 0 &&
                                            app.gchr_image_num[key] >= 0 &&
                                            app.gchr_image_num[key] <=
                                                gameSystem.KEY_DIR_25)
                                        {
                                            // Opposite of four directions: (muki + 2) & 3.
                                            // Example: player facing 1 turns the target to 3, and
                                            // facing 3 gives (5 & 3) = 1.
                                            app.gchr_muki[key] = (sbyte)((
                                                app.gchr_muki[app.plyIdx] +
                                                2) & 0x3);
                                        }

                                        // The sound plays even when the event did not start,
                                        // unless bit 536870912 is set on the target.
                                        if ((app.gchr_flg[key] &
                                            536870912) == 0)
                                        {
                                            snd_req_sub(app,
                                                (int)(gameSystem.KEY_DIR_4),
                                                (int)1);
                                        }
                                    }
                                    else if (app.scr_hensu[299] == 0)
                                    {
                                        // With nothing to talk to and scr_flg[37] at 0, talk_chk
                                        // mode 3 is tried at the player's tile and then, if x is
                                        // at least 60, one 60-unit step to the left.
                                        if (app.scr_flg[37] == 0)
                                        {
                                            one = 0;
                                            key = talk_chk(app,
                                                app.gchr_x[app.plyIdx],
                                                app.gchr_y[app.plyIdx],
                                                app.gchr_muki[app.plyIdx],
                                                3);

                                            if (key < 0 &&
                                                app.gchr_x[app.plyIdx] >= 60)
                                            {
                                                key = talk_chk(app,
                                                    (short)(app.gchr_x[app.plyIdx]-60),
                                                    app.gchr_y[app.plyIdx],
                                                    app.gchr_muki[app.plyIdx],
                                                    3);
                                                one = 1;
                                            }

                                            // Only a talk_chk result of 2, together with
                                            // scr_flg[58], does anything here: it requests script
                                            // KEY_DIR_16 and loads the same air_ship pair used by
                                            // the rejected-landing case.
                                            if (key == 2 &&
                                                app.scr_flg[58] != 0)
                                            { // 来れる場所
                                                app.scr_hensu[3] =
                                                    (short)gameSystem.KEY_DIR_16; // スクリプト起動恒例
                                                app.scr_hensu[0] = (short)1;
                                                app.air_ship_ofy = 0;
                                                app.air_ship_addy = gameSystem.KEY_DIR_0;
                                            }
                                        }
                                        else
                                        {
                                            if (app.scr_flg[37] == 1 ||
                                                app.scr_flg[37] == 4)
                                            {
                                                // The tile one 60-unit step ahead is computed per
                                                // axis (0 for x, 1 for y) from the player's facing.
                                                x = muki_pos_get(app, 0,
                                                    app.gchr_x[app.plyIdx],
                                                    app.gchr_muki[app.plyIdx],
                                                    60);
                                                y = muki_pos_get(app, 1,
                                                    app.gchr_y[app.plyIdx],
                                                    app.gchr_muki[app.plyIdx],
                                                    60);

                                                one = hit_chk2(app,
                                                    (short)x, (short)y,
                                                        0, 0);
                                                // The step ahead must have a hit value below
                                                // map_hit_tbl[0][0]. It must also be free of
                                                // characters, or hold only type 11 or image 96 or
                                                // 27, before script KEY_DIR_15 starts and the
                                                // player's tile is copied to character 1 and
                                                // scr_hensu[253]/[254].
                                                if (one < map_hit_tbl[0][0])
                                                {
                                                    one = chr_idx_search(app,
                                                        (int)app.plyIdx,
                                                        (short)x, (short)y, 1);
                                                    if (one < 0 ||
                                                        app.gchr_char_type[one]
                                                            == 11 ||
                                                        app.gchr_image_num[one]
                                                            == 96 ||
                                                        app.gchr_image_num[one]
                                                            == 27)
                                                    {
                                                        app.scr_hensu[3] = (short)gameSystem.KEY_DIR_15;
                                                        app.scr_hensu[0] = 1;
                                                        app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                        app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                    }
                                                }
                                            }
                                            else if (app.scr_flg[37] == 2 ||
                                                app.scr_flg[37] == 3)
                                            {
                                                // Starting the downward motion: from the next call
                                                // the air_ship branch lowers the offset by 12 per
                                                // call until the landing check at 0.
                                                app.air_ship_addy = -12;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No action input: movement is allowed only when neither bit
                                    // of the 3072 mask is set. A quick save armed by chara_worp is
                                    // written here once, with the current tile and facing.
                                    if ((app.gchr_flg[app.plyIdx] &
                                        3072) == 0)
                                    {
                                        app.genFlg = (sbyte)1;

                                        if (app.q_save_flg == true)
                                        {
                                            q_save(app,
                                                app.gchr_x[app.plyIdx],
                                                app.gchr_y[app.plyIdx],
                                                app.gchr_muki[app.plyIdx]);
                                            app.q_save_flg = false;
                                        }
                                    }
                                }
                            }
                        }

                        if (app.genFlg == 1)
                        {
                            // m is the chosen direction (-1 for none) and j is the speed value
                            // passed to gchr_move. It is KEY_DIR_3, or 6 while scr_hensu[299] is
                            // 0, and may be changed below.
                            app.gchr_think_cnt[app.plyIdx] = 0;
                            m = -1;
                            j = gameSystem.KEY_DIR_3;

                            if (app.scr_hensu[299]==0)
                            {
                                j = 6;
                            }

                            if (app.worpWalk != 0)
                            {
                                // During a forced walk the player keeps walking in the current
                                // facing and keys are ignored.
                                m = app.gchr_muki[app.plyIdx];
                            }
                            else if (deb_push_cnt == 0 && app.movKey == 0)
                            {
                                // av keeps only movement bits that were up last call and are down
                                // now. Example: old 64, now 64|1 gives av = 1.
                                av = (int)((shared_data.joy ^ app.mov_joy_old) &
                                    shared_data.joy &
                                    (gameSystem.DEF_KEY_MOVE));

                                // When nothing new was pressed but the held movement set is the
                                // same as before, the previous direction is kept. Example: holding
                                // 64 and adding 1 picks direction 1, and later calls still holding
                                // 65 stay on 1.
                                if ((av & gameSystem.DEF_KEY_MOVE) == 0 &&
                                    (shared_data.joy &
                                        gameSystem.DEF_KEY_MOVE) != 0 &&
                                    (app.mov_joy_old &
                                        gameSystem.DEF_KEY_MOVE) == (shared_data.joy &
                                        gameSystem.DEF_KEY_MOVE))
                                {
                                    m = app.mov_vec;
                                }
                                else
                                {
                                    key_sa = (int)((app.mov_joy_old &
                                        shared_data.joy | av) &
                                        gameSystem.DEF_KEY_MOVE);

                                    // New presses are ranked 128, 64, 1, 8, mapping to directions
                                    // 2, 0, 1, 3. If two keys go down on the same call, the
                                    // higher-ranked one wins.
                                    if ((av & 128L) != 0)
                                    {
                                        m = 2;
                                    }
                                    else if ((av & 64L) != 0)
                                    {
                                        m = 0;
                                    }
                                    else if ((av & 1L) != 0)
                                    {
                                        m = 1;
                                    }
                                    else if ((av & 8L) != 0)
                                    {
                                        m = 3;
                                    }

                                    // No new direction, for example after all keys are released:
                                    // the auto-save wait runs down, and the save is made only when
                                    // scr_hensu[261] is 0. Each new press adds to the count and
                                    // restarts the one-call wait.
                                    if (m == -1)
                                    {
                                        if (game_q_save_wait > 0)
                                        {
                                            game_q_save_wait--;
                                        }
                                        else if (game_q_save_flg > 0 &&
                                            app.scr_hensu[261] == 0)
                                        {
                                            game_q_save_flg = 0;
                                            game_save(app, now_get_game_time(app), 3);
                                        }
                                    }
                                    else
                                    {
                                        game_q_save_flg++;
                                        game_q_save_wait = 1;
                                    }
                                }

                                // Fallback when the held set changed without a new press, such as
                                // releasing one of two keys. The keys still held are mapped with
                                // the same ranking.
                                if (m == -1)
                                {
                                    if ((shared_data.joy & 128L) != 0)
                                    {
                                        m = 2;
                                    }
                                    else if ((shared_data.joy & 64L) != 0)
                                    {
                                        m = 0;
                                    }
                                    else if ((shared_data.joy & 1L) != 0)
                                    {
                                        m = 1;
                                    }
                                    else if ((shared_data.joy & 8L) != 0)
                                    {
                                        m = 3;
                                    }
                                }

                                // The raw input and the chosen direction are stored for comparison
                                // on the next call.
                                app.mov_joy_old = (int)(shared_data.joy);
                                app.mov_vec = m;
                            }

                            if (m >= 0)
                            {
                                if (app.scr_flg[16] != 0)
                                {
                                    // A direction with scr_flg[16] set latches movKey, which
                                    // blocks the menu and action checks above since they require
                                    // movKey to be 0.
                                    app.movKey = 1;
                                }
                            }
                            else if (app.movKey == 1 || deb_push_cnt != 0)
                            {
                                // With movKey latched and no direction, the player keeps the
                                // current facing, bits of the 192 mask are set, and the speed
                                // value is doubled, for example 6 becoming 12.
                                app.gchr_flg[app.plyIdx] |= 192;
                                m = app.gchr_muki[app.plyIdx];
                                j *= 2;
                            }

                            if (m >= 0)
                            {
                                app.debComIdx = 0;
                                // xx is the step distance of 60 units. The sys_save option bit
                                // overrides the speed value with KEY_DIR_18.
                                xx = 60;
                                if ((shared_data.sys_save[gameSystem.KEY_DIR_12]
                                    & gameSystem.KEY_DIR_3) != 0)
                                {
                                    j = gameSystem.KEY_DIR_18;
                                }
                                // mini_map_wait is set to 8 while stepping, whereas menus, talks
                                // and events reset it to 0.
                                app.mini_map_wait = 8;

                                if (app.mag_atk_cnt == 0)
                                {
                                    // scr_flg[KEY_DIR_5] halves the speed value with integer
                                    // division, for example 6 to 3 or 3 to 1.
                                    if (app.scr_flg[gameSystem.KEY_DIR_5] != 0)
                                    {
                                        j /= 2;
                                    }

                                    // Value 1 marks that a step was issued, and the previous tile
                                    // is kept in ply_old_x/ply_old_y.
                                    app.player_walk_end_flg = (sbyte)1;

                                    app.ply_old_x = app.gchr_x[app.plyIdx];
                                    app.ply_old_y = app.gchr_y[app.plyIdx];

                                    if (app.scr_flg[37] != 0)
                                    {
                                        // A nonzero scr_flg[37] forces KEY_DIR_18 and a 60-unit
                                        // step, overriding any halving above.
                                        j = gameSystem.KEY_DIR_18;
                                        if ((shared_data.sys_save[gameSystem.KEY_DIR_12]
                                            & gameSystem.KEY_DIR_3) != 0)
                                        {
                                            j = gameSystem.KEY_DIR_18;
                                        }
                                        xx = 60;
                                    }

                                    x = app.gchr_object_x[app.plyIdx];
                                    y = app.gchr_object_y[app.plyIdx];
                                    Zz = app.gchr_muki[app.plyIdx];

                                    gchr_move(app, app.plyIdx, ((sbyte)(m)),
                                        ((short)(xx)), ((sbyte)0),
                                        ((sbyte)(j)), 1);

                                    key = 0;

                                    if (key == 0)
                                    {
                                        // The facing after the move is published to scripts
                                        // through scr_hensu[92].
                                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
                                    }
                                }
                                else
                                {
                                    // During a magic attack, directions above 3 are folded back: 4
                                    // and 7 become 0, and other values become 2. Bit 16 is added
                                    // to the direction passed to gchr_move.
                                    if (m > 3)
                                    {
                                        if (m == 4 || m == 7)
                                        {
                                            m = 0;
                                        }
                                        else
                                        {
                                            m = 2;
                                        }
                                    }
                                    gchr_move(app, app.plyIdx,
                                        (sbyte)(m | 16),
                                        ((short)(xx)),
                                        ((sbyte)0), ((sbyte)(j)), 1);
                                }
                            }
                        }
                    }
                }
            }
            // The magic trigger is consumed at the end of every call that passed gchr_think,
            // whether or not it was used.
            app.magTrg = 0;
        }
    }

    /*----------------------------------------------------------*/
    /*	キャラ行動可能チェック					    */
    /*----------------------------------------------------------*/
    private bool tnk_act_chk(GameLib app, int num)
    {
        bool chk = false;

        // The action counter is lowered on each call before the checks. Example: from 3 the
        // character is first ready on the third call, provided the script lock is off.
        if (app.gchr_act_cnt[num] != 0)
        {
            app.gchr_act_cnt[num]--;
        }
        // A character with bit 16384 set and exactly 0 HP is never ready.
        if ((app.gchr_flg[num] & 16384) != 0 &&
            app.gchr_hp[num] == 0)
        {
            return chk;
        }

        // Bit 8192 makes the character ready regardless of the counter. Otherwise the counter must
        // be 0 and Scr_lock_chk must return false.
        if ((app.gchr_flg[num] & 8192) != 0 ||
            app.gchr_act_cnt[num] == 0 && Scr_lock_chk(app) == false)
        {
            chk = true;
        }

        return chk;
    }

    /*----------------------------------------------------------*/
    /*	paint用						    */
    /*----------------------------------------------------------*/
    private void paint_scr(GameLib app)
    {
        int i;
        // Default order draws the 3D effects and character layer first, then cock_disp on top.
        int[] work_order = new int[]{
                                1,/* chara_draw                               */
                                0   /* cock_disp                                */
        };

        // Nothing is drawn while there are no event characters.
        if (app.eveChrCnt == 0) return;

        gctrl_v2_ctrl_draw(app);

        if (msg_game_ctrl(app) != 0)
        {
            // With a menu open the order is swapped, so cock_disp runs first and the 3D flush
            // draws over it. Without the message result only cock_disp runs.
            if (shared_data.mnuFlg != 0)
            {
                work_order[0] = 0;
                work_order[1] = 1;
            }
            for (i = 0; i < 2; i++)
            {
                if (work_order[i] == 0)
                {
                    cock_disp(app);
                }
                else
                {
                    efe_control();
                    shared_data.draw_3d_flg = 0;
                    // Effects are processed, two draw requests are queued, and i3d_flush submits
                    // them. The 3D flag and draw counter are reset after each flush.
                    draw_req_effect(0, 500);
                    draw_req_effect(3, 500);
                    i3d_flush(app);
                    shared_data.draw_counter = 0;
                }
            }
        }
        else
        {
            cock_disp(app);
        }
    }

    /*----------------------------------------------------------*/
    /*	キャラ表示処理					    */
    /*----------------------------------------------------------*/
    private void char_disp(gameSystem.GameLib app)
    {
        int i, j, k, num, len, a, area, muki, hit, flg, obj_num, draw_type;
        int size,org_flg;
        int x, y, keep;
        int up, uv, ux, uy, uaa, uab, uac, uad, uae;
        int i_0, uaf;
        // Holds the deferred characters, so at most 115 of them may qualify in one pass.
        short[] char_order = new short[115];

        a = 0;
        // Characters are scanned from the last index down. Only living, on-screen characters whose
        // image is not 80 are drawn; image 80 is left to char_disp_sub.
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (gchr_chk_life(app, i))
            {
                if (chk_scr_area(app, (int)i,
                    (int)(app.gchr_x[i]),
                    (int)(app.gchr_y[i]), 0))
                {
                    if (app.gchr_image_num[i] != 80)
                    {
                        // A width of 60 to 119 gives 1 after integer division. Such characters,
                        // unless of type 2 or KEY_DIR_0, are deferred for sorting, while all
                        // others are drawn at once and so end up beneath them. Example: width 90
                        // is deferred and width 120 is drawn immediately.
                        if ((app.gchr_atr_size_x[i] / 60 == 1) &&
                        (app.gchr_char_type[i] != 2) &&
                        (app.gchr_char_type[i] != gameSystem.KEY_DIR_0))
                        {
                            char_order[a++] = (short)(i);
                            continue;
                        }
                        else
                        {
                            gchr_disp(app, (int)(i));
                        }
                    }
                }
            }
        }

        {
            // Bubble sort by ascending gchr_y, so characters higher on the map are drawn first and
            // overlapped by those lower down. Example: y values 300, 120 become 120, 300. Equal y
            // keeps the scan order.
            for (i = 0; i < a - 1; i++)
            {
                for (j = a - 1; j > i; j--)
                {
                    x = app.gchr_y[(int)char_order[(int)(j)]];
                    y = app.gchr_y[(int)char_order[(int)(j - 1)]];

                    if (x < y ||
                        app.gchr_image_num[(int)char_order[(int)(j - 1)]] == 80)
                    {
                        i_0 = char_order[(int)j];
                        char_order[(int)(j)]
                            = char_order[(int)(j - 1)];
                        char_order[(int)(j - 1)]
                            = (short)(i_0);
                    }
                }
            }
        }

        for (i = 0; i < a; i++)
        {
            gchr_disp(app, (int)char_order[(int)i]);
        }
    }

    /*----------------------------------------------------------*/
    /*	キャラ表示処理						    */
    /*----------------------------------------------------------*/
    private void char_disp_sub(gameSystem.GameLib app)
    {
        int i, j, k, num, len, a, area, muki, hit, flg, obj_num, draw_type;
        int size, org_flg;
        int x, y, keep;
        int up, uv, ux, uy, uaa, uab, uac, uad, uae;
        int uaf, uag, uah, uai, uaj;

        a = 0;
        {
            // Draws only the characters with image 80, which char_disp skips, still requiring them
            // to be alive and on screen.
            for (i = app.eveChrCnt - 1; i >= 0; i--)
            {
                if (app.gchr_image_num[i] == 80)
                {
                    if (gchr_chk_life(app, (int)(i)))
                    {
                        if (chk_scr_area(app, (int)i,
                            (int)(app.gchr_x[i]),
                            (int)(app.gchr_y[i]), 0))
                        {
                            gchr_disp(app, (int)(i));
                        }
                    }
                }
            }
        }
    }

    /*----------------------------------------------------------*/
    /*	キャラ瞬間移動						    */
    /*----------------------------------------------------------*/
    private void chara_worp(gameSystem.GameLib app, short chipx, short chipy, sbyte muki)
    {
        // A quick save after the warp is armed only while scr_hensu[261] is 0, the same condition
        // that gates the automatic save. player_main writes it later in its idle branch.
        if (app.scr_hensu[261] == 0)
        {
            app.q_save_flg = true;
        }

        // While the effect wait phase is 1, the destination is only stored and the player is not
        // moved on this call.
        if (app.efe_wait_pha == 1)
        {
            app.efe_wait_worp_x = chipx;
            app.efe_wait_worp_y = chipy;
            app.efe_wait_worp_muki = muki;
            return;
        }

        // The player is placed at once, the next-position state is reset, and scr_flg[KEY_DIR_16]
        // is set.
        gctrl_chara_worp(app, (int)app.plyIdx, chipx, chipy, muki);
        ply_next_pos_init(app);
        app.scr_flg[gameSystem.KEY_DIR_16] = gameSystem.KEY_DIR_4;
    }

    /*----------------------------------------------------------*/
    /*	重力関係のパラメタを入れる				    */
    /*----------------------------------------------------------*/
    private void worp_pos_para_set(gameSystem.GameLib app)
    {
        // Packs the player's gchr_make position and facing as three parameters, with makParCnt
        // giving how many entries of makParDat are valid.
        app.makParCnt = 3;
        app.makParDat[0] = app.gchr_make_x[app.plyIdx];
        app.makParDat[1] = app.gchr_make_y[app.plyIdx];
        app.makParDat[2] = (short)(
            app.gchr_make_muki[app.plyIdx]);
    }

    /*----------------------------------------------------------*/
    /*	表示範囲チェック					    */
    /*----------------------------------------------------------*/
    private bool chk_scr_area(gameSystem.GameLib app,
        int num, int x, int y, int ofs)
    {
        int i, j, k, si_x, si_y;

        long view_x;
        long view_y;
        long view_dot_x;
        long view_dot_y;

        si_x = app.gchr_atr_size_x[num];
        si_y = app.gchr_atr_size_y[num];
        // A missing or zero width makes the box 60 by 60 and also replaces the height.
        if (si_x <= 0) si_x = si_y = 60;

        // The loop is inclusive, so scr_hensu[290] = 0 checks one view and 1 checks two. The first
        // overlap returns true.
        for (k = 0; k <= app.scr_hensu[290]; k++)
        {
            view_x = app.v2_scr_x[k];
            view_y = app.v2_scr_y[k];
            view_dot_x = app.v2_scr_put_dot_size_x[k];
            view_dot_y = app.v2_scr_put_dot_size_y[k];

            // When zoomed, the view rectangle is widened by half the screen width on the left and
            // 380 units upward, grown by one screen width and 640 units, then clamped to the
            // scroll limits.
            if ((layer_zoom[(int)(1)] != 1f ||
                zoom_normal_flg != 0))
            {
                view_x = app.v2_scr_x[k]
                        - (screen_width)/2;
                view_y = app.v2_scr_y[k] - (480-100);
                view_dot_x = app.v2_scr_put_dot_size_x[k]
                            + (screen_width);
                view_dot_y = app.v2_scr_put_dot_size_y[k] + 640;

                if (view_x < app.scr_min_x)
                {
                    view_x = app.scr_min_x;
                }
                if (view_y < app.scr_min_y)
                {
                    view_y = app.scr_min_y;
                }
                if (view_x + view_dot_x > app.scr_max_x)
                {
                    view_dot_x = app.scr_max_x - view_x;
                }
                if (view_y + view_dot_y > app.scr_max_y)
                {
                    view_dot_y = app.scr_max_y - view_y;
                }
            }

            // Overlap test with a 60-unit margin plus ofs on every side. Example: view_x 600,
            // width 480, ofs 0, si_x 60 → visible horizontally when x > 480 and x < 1140.
            if (x + si_x > view_x - ofs - 60 &&
                x < view_x + ofs + view_dot_x + 60 &&
                y + si_y > view_y - ofs - 60 &&
                y < view_y + ofs + view_dot_y + 60)
            {
                return (true);
            }
        }
        // When scr_flg[KEY_DIR_1] is set, the main scroll rectangle is tested as a fallback after
        // every view has failed.
        if (app.scr_flg[gameSystem.KEY_DIR_1] != 0)
        {
            if (x + si_x > app.scr_x - ofs - 60 &&
                x < app.scr_x + ofs + app.scr_put_dot_size_x + 60 &&
                y + si_y > app.scr_y - ofs - 60 &&
                y < app.scr_y + ofs + app.scr_put_dot_size_y + 60)
            {
                return (true);
            }
        }

        return false;
    }

    /*----------------------------------------------------------*/
    /*	小物ｱﾆﾒｰｼｮﾝｴﾝﾄﾞ待ち(ﾀｲﾏｰ追加)			    */
    /*----------------------------------------------------------*/
    private void obj_ani_end_set2(gameSystem.GameLib app, int obj_idx,
        string ani_name, int wait)
    {
        int i;

        // Takes the first free slot of 27. When all are in use the request is dropped without
        // notice.
        for (i = 0; i < 27; i++)
        {
            if (app.obj_ani_end_req_dat[i, 0] == -1)
            {
                app.obj_ani_end_req_dat[i, 0] = obj_idx;
                app.obj_ani_end_req_dat[i, 1] = (int)wait;
                app.obj_ani_end_req_name[i] = ani_name;
                break;
            }
        }
    }

    /*----------------------------------------------------------*/
    /*	小物ｱﾆﾒｰｼｮﾝｴﾝﾄﾞ待ちチェック(ﾀｲﾏｰ追加)		    */
    /*----------------------------------------------------------*/
    private void obj_ani_end_set_chk(gameSystem.GameLib app)
    {
        int i;
        for (i = 0; i < 27; i++)
        {
            if (app.obj_ani_end_req_dat[i, 0] != -1)
            {
                // The named animation is stopped once the wait has counted down to 0, so a wait of
                // 2 stops on the third call. The slot is freed even if the object no longer
                // exists.
                if (app.obj_ani_end_req_dat[i, 1] == 0)
                {
                    if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i, 0]] != null)
                    {
                        GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i, 0]
                        ].animation.Stop(app.obj_ani_end_req_name[i]);
                    }

                    app.obj_ani_end_req_dat[i, 0] = -1;
                    app.obj_ani_end_req_dat[i, 1] = 0;
                    app.obj_ani_end_req_name[i] = "";
                }
                else
                {
                    app.obj_ani_end_req_dat[i, 1]--;
                }
            }
        }

    }

    /*----------------------------------------------------------*/
    /*	敵キャラアニメーション再生				    */
    /*----------------------------------------------------------*/
    private void chr_ani_chg_chk(gameSystem.GameLib app)
    {
        int i, j, change_flg = 0;
        int id, w_anim_id;
        int[] key_1 = new int[4] {
                    1,
                    13,
                    22,
                    25
                };

        for (i = 0; i < shared_data.btl_ply_max; i++)
        {

            // Only battle players that are not flagged with bit 4, still have HP, and have a
            // nonzero animation type are handled.
            if ((app.btl_chr_flg[i] & 4) == 0 &&
                app.btl_chr_hp[i] > 0 &&
                cobj_ani_type[app.scr_hensu[269 + i]] > 0)
            {
                change_flg = 0;
                j = app.scr_hensu[269 + i];
                /* 通常・警戒（交互）・元気・運び休止 以外のモーション状態 */

                for (id = 0; id < 4; id++)
                {
                    // An end request with a delay of 3 is queued for each of the four listed types
                    // that differs from the current one. Example: current type 13 queues 1, 22 and
                    // 25.
                    if (key_1[id] != cobj_ani_type[j])
                    {
                        obj_ani_end_set(
                            app,
                            /* 特殊なアニメーション */
                            key_1[id],
                            /* 対象のオブジェクト番号 */
                            j,
                            3
                        );

                        change_flg++;
                    }
                }

                // At most one of the four values can match, so change_flg ends at 3 or 4 and the
                // current animation is requested again with a 0.05 blend value whenever this point
                // is reached.
                if (change_flg != 0 ||
                (GSYS.cobj_data_obj[j] != null
                    && !GSYS.cobj_data_obj[j].animation.IsPlaying(
                        anime_name_tbl[(int)cobj_ani_type[j]]
                    )
                ))
                {
                    /* モーション再開 */
                    btl_obj_animation_req(
                        j, anime_name_tbl[cobj_ani_type[j]], 0.05f, 0
                    );
                }
            }
        }
    }


    /*----------------------------------------------------------*/
    /*	小物アニメーション						*/
    /*----------------------------------------------------------*/
    private void obj_ani_end_set(
        GameLib app, int obj_idx, string ani_name)
    {
        // Stops the named clip on the object's Animation component when the object exists; a
        // missing object is skipped.
        if (GSYS.cobj_data_obj[obj_idx] != null)
        {
            GSYS.cobj_data_obj[obj_idx].animation.Stop(ani_name);
        }
    }


    /*----------------------------------------------------------*/
    /*	小物ｱﾆﾒｰｼｮﾝｴﾝﾄﾞ終了待ちチｪｯｸ				    */
    /*----------------------------------------------------------*/
    private void obj_ani_end_chk(GameLib app)
    {
        int i, w_ani;

        for (i = 0; i < 27; i++)
        {
            // Each slot holds the animation type, the object number and a delay. A delay of 3
            // stops the clip taken from anime_name_tbl on the fourth call, and the slot is then
            // zeroed and freed.
            if (app.chr_ani_end_req[i, 0] != -1)
            {
                /* ディレイが０じゃないとき */
                if (app.chr_ani_end_req[i, 2] != 0)
                {
                    app.chr_ani_end_req[i, 2]--;
                }
                else
                {
                    obj_ani_end_set(app,
                        /* 対象のオブジェクト番号 */
                        app.chr_ani_end_req[i, 1],
                        anime_name_tbl[(int)(app.chr_ani_end_req[i, 0])]
                    );

                    app.chr_ani_end_req[i, 0] = -1;
                    app.chr_ani_end_req[i, 1] =
                        app.chr_ani_end_req[i, 2] = 0;
                }
            }
        }
    }


    /*----------------------------------------------------------*/
    /*	小物ｱﾆﾒｰｼｮﾝｴﾝﾄﾞ待ちリクエスト				    */
    /*----------------------------------------------------------*/
    private void obj_ani_end_set(
        GameLib app, int no, int obj_idx,
        int wait
    )
    {
        int i;

        for (i = 0; i < 27; i++)
        {
            if (app.chr_ani_end_req[i, 0] == -1)
            {
                // The sbyte casts keep only values from -128 to 127, so type, object and delay
                // numbers must fit that range.
                app.chr_ani_end_req[i, 0] = (sbyte)no;
                app.chr_ani_end_req[i, 1] = (sbyte)obj_idx;
                app.chr_ani_end_req[i, 2] = (sbyte)wait;

                // If the object's current type is the one being ended, it is reset to 0, which
                // also stops chr_ani_chg_chk from handling the object.
                if (cobj_ani_type[obj_idx] == no)
                {
                    cobj_ani_type[obj_idx] = 0;
                }
                break;
            }
        }
    }

    /*----------------------------------------------------------*/
    /*	ｵﾌﾞｼﾞｪｸﾄ座標再設定ﾙｰﾁﾝとその他処理			    */
    /*----------------------------------------------------------*/
    private void btl_chr_pos_reset(gameSystem.GameLib app,
            int idx, int mode, float ofsz, float sx, float sy, float sz)
    {
        // The object number comes from scr_hensu[269 + idx] as in chr_ani_chg_chk. ofsz shifts
        // only the stored z position.
        M_postTranslate2(app.scr_hensu[269 + idx],
            app.btl_chr_pos_dat[idx, 0],
            app.btl_chr_pos_dat[idx, 1],
        app.btl_chr_pos_dat[idx, 2]+ofsz
        );

        // Rotation from stored entries 3 to 5 is applied only in mode 0, and the scale is applied
        // in every mode.
        if (mode == 0)
            M_postRotate2(app.scr_hensu[269 + idx],
                app.btl_chr_pos_dat[idx, 3],
        app.btl_chr_pos_dat[idx, 4],
        app.btl_chr_pos_dat[idx, 5]
        );

        M_postScale(app.scr_hensu[269 + idx], sx, sy, sz);
    }

    /*----------------------------------------------------------*/
    /*	バトルでのFBX画像の開放ルーチン             */
    /*----------------------------------------------------------*/
    public void btl_fbx_tex_release()
    {
        // Does nothing outside battle. Slots 100–107, 114–121 and 145 are unloaded as Resources
        // assets, while 108–113 and 151–152 are destroyed as runtime objects.
        if (GSYS.game_btl_flg)
        {
            int i;
            for (i = 100; i < 108; i++)
            {
                if (tex_tbl[i] != null)
                {
                    Resources.UnloadAsset(tex_tbl[i]);
                    tex_tbl[i] = null;
                }
            }

            for (i = 108; i < 114; i++)
            {
                if (tex_tbl[i] != null)
                {
                    // When emy_tex_png_flg is set, slots 109 and 151 are unloaded as assets
                    // instead of destroyed, and the flag is cleared below.
                    if (GSYS.emy_tex_png_flg && i == 109)
                    {
                        Resources.UnloadAsset(tex_tbl[i]);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(tex_tbl[i]);
                    }
                    tex_tbl[i] = null;
                }
            }

            for (i = 114; i < 122; i++)
            {
                if (tex_tbl[i] != null)
                {
                    Resources.UnloadAsset(tex_tbl[i]);
                    tex_tbl[i] = null;
                }
            }

            for (i = 151; i < 153; i++)
            {
                if (tex_tbl[i] != null)
                {
                    if (GSYS.emy_tex_png_flg && i == 151)
                    {
                        Resources.UnloadAsset(tex_tbl[i]);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(tex_tbl[i]);
                    }
                    tex_tbl[i] = null;
                }
            }
            if (tex_tbl[145] != null)
            {
                Resources.UnloadAsset(tex_tbl[145]);
                tex_tbl[145] = null;
            }

            keep_read_tex_name_reset();
            // btl_release_tex_flg tells btl_fbx_tex_reset to rebuild. The second collect runs
            // after the pending finalizers, so objects they freed can also be reclaimed.
            GSYS.btl_release_tex_flg = true;
            GSYS.btl_release_tex_flg2 = false;
            GSYS.emy_tex_png_flg = false;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }

    /*----------------------------------------------------------*/
    /*	バトルでのFBX画像の再読み込みルーチン             */
    /*----------------------------------------------------------*/
    public void btl_fbx_tex_reset(GameLib app)
    {
        int i;

        // Runs only after a release and clears the flag at the end, so each release is matched by
        // one rebuild.
        if (GSYS.btl_release_tex_flg)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            /* メインキャラ */
            btl_chr_fbx_road(app, 1);

            /* 主人公マテリアル */
            for (i = 0; i < shared_data.btl_ply_max; i++)
            {
                g3d_col_set_chr(app,
                    i,
                    app.btl_chr_col[i, 0],
                    app.btl_chr_col[i, 1],
                    app.btl_chr_col[i, 2],
                    app.btl_chr_alpha_now[i],
                    0
                );
            }

            /* 汎用ランダムモンスター */
            for (i = shared_data.btl_ply_max; i < app.btl_chr_max; i++)
            {
                // Monsters are reloaded with a local index counted from btl_ply_max. Example: with
                // 3 players, battle character 5 becomes monster 2.
                btl_mon_fbx_road(app,
                    app.btl_chr_img_no[i],
                    app.btl_chr_col_no[i],
                    i - shared_data.btl_ply_max,
                    -1
                );

                /* 敵だけエネルギーはあるので */
                GSYS.set_material(
                    gameSystem.KEY_DIR_SC_UP + (i - shared_data.btl_ply_max),
                    145,
                    0, 1, 1
                );
                g3d_col_set_chr(app,
                    i,
                    app.btl_chr_col[i, 0],
                    app.btl_chr_col[i, 1],
                    app.btl_chr_col[i, 2],
                    app.btl_chr_alpha_now[i],
                    0
                );
                /* 通常敵は、マテリアルを置き換えする */
                if (app.btl_emy_no[i - shared_data.btl_ply_max] >= 144 &&
                    app.btl_emy_no[i - shared_data.btl_ply_max] < 150)
                {
                    set_material_sub(
                        13,
                        113,
                        "mon/mon18p" + app.btl_chr_col_no[i] + ".bytes",
                        0,
                        1, 1
                    );
                    g3d_col_set_chr(app,
                        shared_data.btl_ply_max + 5,
                        app.btl_chr_col[i, 0],
                        app.btl_chr_col[i, 1],
                        app.btl_chr_col[i, 2],
                        app.btl_chr_alpha_now[i], 0
                    );
                }
            }


            // The flag is cleared before the alpha reset, which the existing comment places ahead
            // of show_nobj.
            GSYS.btl_release_tex_flg = false;
            /* show_nobjの前にα値リセット処理 */
            btl_cam_alpha_tra_reset(app, 1);
        }
    }

}
