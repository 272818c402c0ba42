public partial class gameSystem {
    // Voices of each character by row (0 entry, 1 attack, 5 hurt, 6 down): first number, count.
    int[,] btl_voi_start_tbl = {
		{ 1000, 2, 1010, 2, 1020, 2, 1030, 2, 1040, 2, 1050, 2, 1060, 2 },
		{ 1100, 2, 1110, 2, 1120, 2, 1130, 2, 1140, 2, 1150, 2, 1160, 2 },
		{ 1200, 2, 1210, 2, 1220, 2, 1230, 2, 1240, 2, 1250, 2, 1260, 2 },
		{ 1300, 2, 1310, 2, 1320, 2, 1330, 2, 1340, 2, 1350, 2, 1360, 2 },
		{ 1400, 2, 1410, 2, 1420, 2, 1430, 2, 1440, 2, 1450, 2, 1460, 2 },
		{ 1500, 2, 1510, 2, 1520, 2, 1530, 2, 1540, 2, 1550, 2, 1560, 2 },
		{ 1600, 2, 1610, 2, 1620, 2, 1630, 2, 1640, 2, 1650, 2, 1660, 2 }
	};
    /* ---------------------------------------------
    * 　行動終了
    * --------------------------------------------- */
    private void btl_act_end(GameLib app, int mode) {
        // The damage request table is read only when the combo count has reached its maximum or
        // the combo play flag is off; otherwise HP, SP and the table stay untouched until a later
        // call.
        int i,ii,u;
        // Holds the character index passed to btl_tuigeki_chk once the request loop ends. It stays
        // -1 when no entry picks a follow-up candidate, and then no follow-up check runs.
        int ret_idx = -1;
        // Tracks follow-up candidate selection across the 180 entries. 0 means none chosen yet. 1
        // means a first candidate is fixed, so later first-candidate branches skip. 2 means a
        // clinging target was chosen; it can still replace an earlier flg 1 choice, but blocks
        // further choices.
        sbyte flg = 0;
        // Set when an enemy entry ends in btl_death_set. When mode is not 1, this gives every
        // surviving enemy a 1-in-100 ikari_set roll at the end.
        sbyte rsg_flg = 0;

        /* ------ 戦闘フェーズ変更 ------ */
        app.btl_pha = 5;
        /* ---------------------------------------------------
        * 　連撃回数が最大値以内かつ行動が終了してない場合は
        * 　終了処理しない
        * --------------------------------------------------- */
        if (app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false) {
            /* ---------------------------------------------
            * 　要求テーブルの数だけループする
            * --------------------------------------------- */
            for (i = 0;i < 180;i++) {
                /* ---------------------------------------------
                * 　ダメージ要求にキャラが登録されていれば初期化
                * --------------------------------------------- */
                if (app.req_dam_tbl[i][0] != -1) {
                    /* ------ hpが０まだ、且つ死んでいないなら ------ */
                    if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 && 
                    (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072) == 0 && 
                    app.req_dam_tbl[i][2] != KEY_DIR_6) {
                        /* ------ 回復を除外------ */
                        if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10) {
                            /* ------ HPに加算し、valueを０にする ------ */
                            app.btl_chr_hp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            /* ------ hpを越えていたら直す ------ */
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]]) {
                                // Healing is capped at the maximum. For example, HP 90 with max
                                // 100 plus a +30 entry gives 120, which is stored as 100.
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
                            }
                            /* ------ ０以下なら０とする ------ */
                            if (app.btl_chr_hp[app.req_dam_tbl[i][0]] < 0) {
                                // Damage floors HP at 0. For example, HP 20 with a -50 entry gives
                                // -30, which is stored as 0, so the death check below sees 0.
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0;
                            }
                            /* ------ ダメージの場合 ------ */
                            if (app.req_dam_tbl_num[i] < 0) {
                                /* ------ 反撃状態でないなら ------ */
                                if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 262144) == 0) {
                                    /* ------ 念動用カウンターをリセットする ------ */
                                    btl_statu_reset(app,app.req_dam_tbl[i][0],10240);
                                }
                                /* ------ 死コマンドでないなら、ダウン要求で元に戻す------ */
                                if ((app.btl_chr_flg[app.req_dam_tbl[i][0]] & 32768) == 0 && 
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 && 
                                app.btl_chr_vector[app.req_dam_tbl[i][0]] != 0) {
                                    // btl_chr_hp_write still holds the HP from before this entry,
                                    // because it is synced only after the damage block. So this
                                    // reset and 180-degree turn apply only to characters that were
                                    // alive before the hit and had a nonzero vector.
                                    app.btl_chr_vector[app.req_dam_tbl[i][0]] = 0;
                                    if (app.req_dam_tbl[i][0] < shared_data.btl_ply_max) {
                                        // scr_hensu[269 + idx] maps a party slot to its
                                        // character/object number. The same mapping is used for
                                        // effects, voices and the scr_hensu HP/SP mirrors below.
                                        M_postRotate2(0 + app.scr_hensu[269 + app.req_dam_tbl[i][0]], 0.0f, 180, 0.0f);
                                    } else {
                                        // Enemy objects start at slot 8. For example, with
                                        // btl_ply_max 4, character index 5 rotates object 9.
                                        M_postRotate2(8 + app.req_dam_tbl[i][0] - shared_data.btl_ply_max,0.0f,180,0.0f);
                                    }
                                }

                                /* ------ 物理反射以外なら ------ */
                                if (app.req_dam_tbl[i][2] != 8) {
                                    /* ------ 反撃状態なら解除し、パラメータの値を初期化 ------ */
                                    if ((app.btl_chr_flg2[app.req_dam_tbl[i][0]] & SYS_KEY_BUTTON_OFF) != 0) {
                                        // Clears the same bit pair (flg2 512, flg 4) that the
                                        // end-of-action block clears on the acting character.
                                        app.btl_chr_flg2[app.req_dam_tbl[i][0]] &= ~512;
                                        app.btl_chr_flg[app.req_dam_tbl[i][0]] &= ~4;
                                        if(app.req_dam_tbl[i][0] < shared_data.btl_ply_max && app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]] != null)
                                        {
                                            // The effect object is destroyed and its slot nulled,
                                            // so the null check prevents a second Destroy on the
                                            // same slot. The unload flag then requests a resource
                                            // cleanup.
                                            UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]]);
                                            app.btl_efe_obj_id[app.scr_hensu[269+app.req_dam_tbl[i][0]]] = null;
                                            GSYS.res_unload_req_flg = 1;
                                        }
                                    }

                                    /* ------ 箱オープン状態ならギミックを参照 ------ */
                                    if (app.req_dam_tbl[i][0] >= shared_data.btl_ply_max && (app.monster_dat_tbl[app.req_dam_tbl[i][0] - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && !app.takara_op_end) {
                                        // The box check runs for an enemy whose monster data has
                                        // the SYS_KEY_BUTTON_ON bit, while takara_op_end is still
                                        // false. In that case the box check replaces the anger
                                        // roll for this hit.
                                        hako_break_chk(app,app.req_dam_tbl[i][0]);
                                    } else {
                                        if (app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0) {
                                            // Rolls anger with a threshold of 2, which compares
                                            // srnd % 100 against 2, for an enemy that had HP
                                            // before this hit (hp_write is not yet updated). Party
                                            // members are rejected inside ikari_set.
                                            ikari_set(app,app.req_dam_tbl[i][0],2);
                                        }
                                    }
                                    /* ------ 怒り処理 ------ */
                                }
                            }
                            /* ------ 書き込み用HPに値を渡す ------ */
                            app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp[app.req_dam_tbl[i][0]];
                        } else {
                            /* ------ 消費SPと比較し、最大超えてないならSP回復、０以下なら０に戻す ------ */
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                            /* ------ MAXなら直す ------ */
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]]) {
                                // The SP branch takes entry types 1 and 10. The signed value is
                                // added and clamped to 0..max, for example 40 + 30 with max 50
                                // gives 50.
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
                            }
                            /* ------ ０以下なら ------ */
                            if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0) {
                                app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
                            }
                            // Keeps the display copy of SP equal to the clamped value.
                            app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                        /* ------ HPが０以下なら死亡、物理反射以外なら死亡->ステータスをリセット ------ */
                        if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0) {
                            /* ------ 体力吸収ならダメージ量-1 ------ */
                            if (app.req_dam_tbl[i][2] == 8) {
                                /* ------ HP１で留まる -1 がアウトだった場合 ------ */
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
                                // A type 8 entry that would kill leaves the target at 1 HP
                                // instead, and both HP and its display copy are set.
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
                            } else if (non_death_chk(app,app.req_dam_tbl[i][0]) != 0) {
                                /* ------ HP１で留まる 致死以下のダメージがきてた場合 ------ */
                                app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
                                // If non_death_chk returns nonzero, the character also survives at
                                // 1 HP and no death processing happens.
                                app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
                            } else {
                                // The death is registered. For enemies this also arms the
                                // survivors' anger roll after the loop.
                                btl_death_set(app,app.req_dam_tbl[i][0],0);

                                /* ------ 敵が死んだら何かする？ ------ */
                                if (app.req_dam_tbl[i][0] >= shared_data.btl_ply_max) {
                                    // Any single enemy death is enough; the flag is never cleared
                                    // within this call.
                                    rsg_flg = 1;
                                }
                            }
                        }

                        /* ------ 変数EDITに解析用HPの書き込み ------ */
                        if (app.req_dam_tbl[i][0] < shared_data.btl_ply_max) {
                            // For party members, the final HP and SP are mirrored into scr_hensu
                            // at 394 and 410 plus the character number, cast to short.
                            app.scr_hensu[394+app.scr_hensu[269+app.req_dam_tbl[i][0]]] = (short)app.btl_chr_hp[app.req_dam_tbl[i][0]];
                            /* ------ 変数EDITに解析用SPの書き込み ------ */
                            app.scr_hensu[410+app.scr_hensu[269+app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                    } else if (app.req_dam_tbl[i][2] == KEY_DIR_6) {
                        /* ------ 始めに死亡以外の状態でくれば、もう一度加算してやる ------ */
                        app.btl_chr_sp[app.req_dam_tbl[i][0]] += app.req_dam_tbl_num[i];
                        // Every KEY_DIR_6 entry reaches this branch, whatever the target's HP or
                        // death flag. Here SP gets only a floor at 0, and there is no cap at the
                        // maximum.
                        if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0) {
                            // Entries that are neither KEY_DIR_6 nor aimed at a living character
                            // change neither HP nor SP, but they are still cleared below.
                            app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
                        }
                        // Only party members have the scr_hensu SP mirror, so enemies skip this
                        // write.
                        if (app.req_dam_tbl[i][0] < shared_data.btl_ply_max) {
                            app.scr_hensu[410+app.scr_hensu[269+app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
                        }
                    }

                    /* ------ 連撃追撃判定（死んでたら追撃しない） ------ */
                    if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6) {
                        /* ------ AIで見ている時にちょんぱを使われたら追撃処理はしない ------ */
                        if (app.btl_com_dat != 9) {
                            /* ------ 味方が味方を攻撃した場合強制的に味方を追撃する判定にする ------ */
                            if (((shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max && app.req_dam_tbl[i][0] >= shared_data.btl_ply_max)
                            || (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max && app.req_dam_tbl[i][0] < shared_data.btl_ply_max)
                            || app.atk_tuigeki_flg)) {
                                /* ------ 追撃では連撃可能です。と出さない 調整 (武器Ｃ判定)-------- */
                                if (chr_wep_chk(app,shared_data.btl_act_que_tbl[0],83) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],104) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],107) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],123) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],125) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],146) != 0 || 
                                chr_wep_chk(app,shared_data.btl_act_que_tbl[0],167) != 0) {
                                    /* ------ 追撃判定他で死んでいる状態で、追撃指定を受けた際の処理 ------ */
                                    if (flg == 0 && app.atk_tuigeki_flg) {
                                        // A follow-up left pending by an earlier pass
                                        // (atk_tuigeki_flg with keep_tuigeki_idx) takes the first
                                        // slot. It then consumes the pending flag, so it is used
                                        // once.
                                        ret_idx = app.keep_tuigeki_idx;
                                        app.other_flg &= ~32;
                                        flg = 1;
                                        app.atk_tuigeki_flg = false;
                                        /* ------ 追撃処理において既に死んでいる場合は次ターゲットを探して、追撃登録フラグをつける ------ */
                                    } else if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072) != 0) {
                                        if (flg == 0) {
                                            ret_idx = app.req_dam_tbl[i][0];
                                            app.other_flg &= ~32;
                                            flg = 1;
                                        }
                                        app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
                                        app.atk_tuigeki_flg = true;
                                    } else if (flg != 2) {
                                        /* ------ 他状態で追撃をしないか、ステータスで反射ブロック状態でなく、かつ張り付いている場合 ------ */
                                        if ((app.other_flg & 8) == 0 && (app.btl_chr_stat[app.req_dam_tbl[i][0]] & 3328) == 0 && (app.btl_chr_stat[app.req_dam_tbl[i][0]] & 16384) != 0) {
                                            // Attack_Target is set here, because btl_tuigeki_chk
                                            // saves it into keep_Target when it starts a counter.
                                            ret_idx = app.req_dam_tbl[i][0];
                                            app.Attack_Target = (short)ret_idx;
                                            app.other_flg &= ~32;
                                            /* ------ 追撃では必ず繰り返すのでflg2に上書き ------ */
                                            flg = 2;
                                        }
                                    }
                                } else {
                                    // When the acting character lacks all seven listed weapon ids,
                                    // only the first qualifying entry becomes ret_idx.
                                    if (flg == 0) {
                                        ret_idx = app.req_dam_tbl[i][0];
                                        app.other_flg &= ~32;
                                        flg = 1;
                                    }
                                }
                            }
                        }
                        // Cleared after the first entry that gets here, so nor_atk_heel_flg lets
                        // at most one entry into the follow-up check per call.
                        app.nor_atk_heel_flg = false;
                    } else if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
                        /* ------ 敵でなく、ちょんぱで追撃登録フラグありなら ------ */
                        if (skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][2] != 9 && 
                        (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 65536) != 0 && 
                        flg == 0 && 
                        shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max) {
                            // For btl_com_dat 9 or 2, the first entry is chosen when four
                            // conditions hold: skill column 2 is neither 9 nor 10, the target has
                            // flag 65536, no candidate exists yet, and the acting character is an
                            // enemy.
                            ret_idx = app.req_dam_tbl[i][0];
                            app.other_flg &= ~32;
                            flg = 1;
                        }
                    }
                    /* ------ 要求テーブルの初期化 ------ */
                    app.req_dam_tbl[i][0] = -1;
                    // Resetting the character to -1 marks the entry free, so the next call skips
                    // it; type and amount are zeroed too.
                    app.req_dam_tbl[i][1] = 0;
                    app.req_dam_tbl_num[i] = 0;

                    app.req_dam_tbl[i][2] = 0;
                }
            }
            /* ------ ダメージ要求最大値を０に戻しておりかえす ------ */
            app.dam_req_idx_max = 0;

            /* ------ 追撃判定 ------ */
            if (ret_idx != -1) {
                // The follow-up check runs once, after every entry is applied and cleared, so it
                // sees final HP and death flags.
                btl_tuigeki_chk(app,ret_idx);
            }
            /* ------ ピリピリアニメ判定 ------ */
            for (i = 0;i < shared_data.btl_ply_max;i++) {
                // Only party members still alive by the display HP are checked. Each check
                // compares against one fifth of max HP using integer division, for example max 153
                // gives 30, so HP 29 counts as low.
                if (app.btl_chr_hp_write[i] > 0) {
                    /* ------ ピリピリアニメ状態の時コーション音 ------ */
                    if (cobj_ani_type[app.scr_hensu[269+i]] == 1) {
                        /* ------ 状態異常・瀕死ならピリピリアニメを解除する ------ */
                        if ((app.btl_chr_stat[i] & 16128) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5) {
                            // A character in animation type 1 that now has a stat in mask 16128,
                            // or low HP, gets animation requests 11 and two stops, and then an end
                            // set to type 1.
                            btl_animation_req(app.scr_hensu[269+i],11,0.05f,1);
                            btl_animation_req(app.scr_hensu[269+i],KEY_DIR_0,0.00f,2);
                            btl_animation_req(app.scr_hensu[269+i],KEY_DIR_1,0.00f,2);
                            obj_ani_end_set(app,1,app.scr_hensu[269+i],0);
                        }
                    }

                    // The reverse change applies when the type is KEY_DIR_1, no 16128 stat is
                    // present and HP is at least one fifth of max. That switches to animation 14.
                    if (cobj_ani_type[app.scr_hensu[269+i]] == KEY_DIR_1 && 
                    (app.btl_chr_stat[i] & 16128) == 0 && 
                    app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5) {
                        btl_animation_req(app.scr_hensu[269+i],14,0,1);
                        btl_animation_req(app.scr_hensu[269+i],1,0.00f,2);
                        obj_ani_end_set(app,KEY_DIR_1,app.scr_hensu[269+i],0);
                    }
                }
            }
        }


        /* １度のループで実行を一周したら */
        if (mode != 1) {
            // btl_pha was set to 5 at the top, but btl_tuigeki_chk sets it to 4 when it starts a
            // counter. In that case this whole cleanup is skipped and the counter action keeps its
            // flags.
            if (app.btl_pha == 5) {
                /* ------ floowを変えずに追撃チェックに入った場合はフラグを落とさない */
                if ((app.other_flg & KEY_DIR_4) == 0) {
                    // The acting character's flg bit 4 and flg2 bit 512 are cleared, unless
                    // other_flg has the KEY_DIR_4 bit set.
                    app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= ~4;
                    app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] &= ~512;
                }

                /* ------ 状態異常リセット ------ */
                for (i = 0;i < app.btl_chr_max;i++) {
                    /* ------ AP異常状態ならclearさせる------- */
                    if ((app.btl_chr_flg[i] & 2) != 0) {
                        // If sys_save[KEY_DIR_10] is 1, the y offset is moved back by (down_y -
                        // cen_y) and a move request is issued; otherwise both offsets are zeroed.
                        if (shared_data.sys_save[KEY_DIR_10] == 1) {
                            /* swapでの移動分戻す */
                            if (shared_data.btl_chr_move_x[i] != 0 || shared_data.btl_chr_move_y[i] != 0) {
                                // The request is made only when an offset is nonzero, so a
                                // character that never moved gets no move request.
                                shared_data.btl_chr_move_y[i] -=  (short)(shared_data.btl_chr_down_y[i] - shared_data.btl_chr_cen_y[i]);
                                chr_move_req(app,i,0,0,(i + 1),4,1,0);
                            }
                        }else{
                            // With sys_save[KEY_DIR_10] not 1, offsets are dropped directly with
                            // no move animation.
                            shared_data.btl_chr_move_x[i] = 0;
                            shared_data.btl_chr_move_y[i] = 0;
                        }
                        // Marks that this character's offsets were already handled.
                        // btl_tuigeki_chk checks this bit before zeroing offsets and then clears
                        // it.
                        app.btl_chr_flg2[i] |= 8388608;
                    }
                    // 268435458 is 268435456 + 2, so this clears bit 2, whose offsets were just
                    // handled, together with bit 268435456, on every character.
                    app.btl_chr_flg[i] &= ~268435458;
                    app.btl_chr_flg2[i] &= ~524288;
                }

                // These resets follow the per-character loop and run whenever this block runs.
                app.other_flg &= ~256;
                // nor_atk_flg_reset is called once per completed action, after the per-character
                // flag clearing.
                nor_atk_flg_reset(app);

                /* 連撃回数-1(次の行動がない場合以外、または状態に異常がない場合は通しでいい) */
                if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg) {
                    /* ------ ダメージ要求最大値を０に戻しておりかえす ------ */
                    app.dam_req_idx_max = 0;
                }

                /* リングロール用 */
                app.boss_ring_roll_num2 = 1.0f;
            }

            /* ------ 敵が死んだ場合 ------ */
            if (rsg_flg != 0) {
                // Enemies occupy indices btl_ply_max up to btl_chr_max; only those with display HP
                // above 0 roll for anger.
                for (i = shared_data.btl_ply_max;i < app.btl_chr_max;i++) {
                    if (app.btl_chr_hp_write[i] > 0) {
                        // The threshold is 1 here, lower than the 2 used for a damaged enemy.
                        ikari_set(app,i,1);
                    }
                }
            }
        }
        // Requests a redraw of the party status on every call, whatever branch was taken.
        app.ply_stat_draw_flg = 1;
    }
    /// <summary>
    /// An anger roll affects only enemies without the SYS_KEY_BUTTON_ON stat bit. rnd acts as a
    /// percent threshold against srnd % 100, for example rnd 2 passes on 0 or 1.
    /// </summary>
    private void ikari_set(GameLib app, int idx, int rnd) {
        /* ------ 怒り状態判定------ */
        if (idx >= shared_data.btl_ply_max && 
        (app.btl_chr_stat[idx] & SYS_KEY_BUTTON_ON) == 0 && 
        srnd(app) % 100 < rnd) {
            // Applies status 14 through kyoutuu_stat_set with a value of 100.
            kyoutuu_stat_set(app,idx,14,0,100, 0, 0);
            // The effect appears only when attack_hit_flg is set; the status from the line above
            // is applied either way.
            if (app.attack_hit_flg) {
                // A three-element buffer that efe_pos_set fills with the x, y and z used for the
                // effect.
                int[] efe_pos = new int[3];
                // 座標をボスの上に
                efe_pos_set(app, idx, 0, efe_pos);
                // Effect 163 is placed at that position, tied to object idx + 1, and sized by
                // btl_efe_size_get; its handle replaces battle_efe_idx.
                app.battle_efe_idx = (short)effect_request(163,efe_pos[0],efe_pos[1],efe_pos[2],(idx + 1),0,btl_efe_size_get(app,idx),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0));
            }
        }
    }
    /// <summary>
    /// Picks the box drop once per battle by weighted roll, and replays that pick on a retry.
    /// </summary>
    private void get_kibako_item_set(GameLib app, int idx) {
        // 確率
        int i,u,rnd,sum;
        // One row per enemy number 138..143. Each row has 9 pairs of item index and weight out of
        // 1000, read in order as cumulative ranges.
        short[,] tbl = new short[, ]{{1,200,6,200,KEY_DIR_30,170,14,KEY_ALL_WORK_IDX,KEY_DIR_6,KEY_ALL_WORK_IDX,KEY_DIR_25,90,KEY_DIR_24,60,KEY_DIR_ANA_ALL,KEY_DIR_18,275,10
               /* --------------- 灰色ウサギ */},
                {1,200,6,200,KEY_DIR_16,170,KEY_DIR_3,KEY_ALL_WORK_IDX,KEY_SENSOR_INIT,KEY_ALL_WORK_IDX,58,90,KEY_DIR_17,60,KEY_DIR_MOVE                              ,KEY_DIR_18,268,10
                 /* --------------- 飛竜 */},
                {2,200,7,200,KEY_SENSOR_INIT,170,KEY_DIR_3,KEY_ALL_WORK_IDX,KEY_DIR_ALL,KEY_ALL_WORK_IDX,KEY_DIR_18,90,57,60,   KEY_DIR_SHARP                         ,KEY_DIR_18,297,10
                 /* ---------------スライムボス */},
                {2            ,200,7,200     ,KEY_DIR_7,170,KEY_DIR_17,KEY_ALL_WORK_IDX,KEY_DIR_MAX      ,KEY_ALL_WORK_IDX,KEY_DIR_19,90,KEY_DIR_18,60,KEY_DIR_ASTER          ,KEY_DIR_18,277,10
                 /* ---------------スケルトンボス */},
                {3,200,8,200  ,KEY_DIR_0,170,4,KEY_ALL_WORK_IDX,9,KEY_ALL_WORK_IDX,KEY_DIR_20,90,KEY_DIR_4,60,KEY_DIR_ANA_ALL2,KEY_DIR_18,287,10
                 /* ---------------ケンタウロスボス */},
                {KEY_DIR_0,200,4,200,9,158,KEY_DIR_4,KEY_ALL_WORK_IDX,KEY_DIR_7,KEY_ALL_WORK_IDX,KEY_DIR_ANA_ALL3,90,KEY_DIR_ALL,60,KEY_DIR_22,KEY_DIR_28,300,KEY_DIR_0
                /* ---------------Uボス */}};
        // The chance per row that any item drops; every row is 90, so srnd % 100 below 90 passes.
        short[] rand_tbl = new short[]{90, 90, 90, 90, 90, 90};
        sum = 0;
        // -1 means no item. It remains -1 for other enemy numbers, a failed 90 roll, or an rnd
        // beyond the summed weights.
        app.takara_item_idx = -1;
        /* ------ 出現モンスターごとにルートを変更する ------ */
        if (app.btl_emy_no[idx] >= 138 && app.btl_emy_no[idx] < 144) {
            u = app.btl_emy_no[idx] - 138;
            // rnd is drawn before the drop-chance roll, so each call consumes two random numbers
            // for a matching enemy.
            rnd = srnd(app) % 1000;
            if (srnd(app) % 100 < rand_tbl[u]) {
                // GetLength(1) is 18, so there are 9 pairs. For row 0 with rnd 350: after pair 0
                // the sum is 200, and 350 is not below it; after pair 1 the sum is 400, so
                // tbl[0,2] = 6 is chosen.
                for (i = 0;i < tbl.GetLength(1) / 2;i++) {
                    sum += tbl[u,i * 2 + 1];
                    if (rnd < sum) {
                        app.takara_item_idx = tbl[u,i * 2];
                        break; 
                    }
                }
            }
        }
        // On the first attempt the result is saved. On a retry (btl_retry_flg nonzero) the saved
        // pick is restored, so a retried battle yields the same box content.
        if (app.btl_retry_flg == 0) {
            app.takara_item_idx_kp = app.takara_item_idx;
        } else {
            app.takara_item_idx = app.takara_item_idx_kp;
        }
    }
    /// <summary>
    /// With mode 0, it only marks the box with flag 131072. Any other mode first copies all_ptn
    /// entry *4+2 into *4 and then reports the content.
    /// </summary>
    private void get_takara_set(GameLib app, int idx, int mode) {
        if (mode != 0) {
            // The pattern index is btl_chr_ptn[idx] * 4; for pattern 3, all_ptn[14] is copied into
            // all_ptn[12].
            app.all_ptn[app.btl_chr_ptn[idx] * 4] = app.all_ptn[app.btl_chr_ptn[idx] * 4 + 2];
        }
        if (app.takara_item_idx >= 0) {
            if (mode == 0) {
                // In mode 0 the flag is set whether or not an item exists, because both branches
                // do it.
                app.btl_chr_flg[idx] |= 131072;
            } else {
                if(japan){
                    // Message language follows the japan flag; the item name comes from the
                    // matching name table.
                    btl_msg_log_set(app,item_nam_tbl[app.takara_item_idx],"を手に入れた！",KEY_DIR_28);
                }else{
                    btl_msg_log_set(app,e_item_nam_tbl[app.takara_item_idx],"入手！    ",KEY_DIR_28);
                }
                // moji_time is set to KEY_DIR_8 when an item is found and to 10 when the box is
                // empty.
                app.moji_time = KEY_DIR_8;
                /* ------ 所持数がマックスを超えていなければ登録処理 ------ */
                if (app.takara_item_idx != -1 && get_have_item_num(app,app.takara_item_idx,0) < 99) {
                    // The item is registered only while the held count of that item is below 99;
                    // at 99 the message still shows but nothing is added.
                    item_chk(app,app.takara_item_idx,1);
                }
            }
        } else {
            if (mode == 0) {
                // Same flag set as the item branch, so mode 0 marks the box in both cases.
                app.btl_chr_flg[idx] |= 131072;
            } else {
                if(japan){
                    // An empty box logs through btl_msg_log_set2 with a single text.
                    btl_msg_log_set2(app, "からっぽだった‥",KEY_DIR_8);
                }else{
                    btl_msg_log_set2(app, "是空的……          ",KEY_DIR_8);
                }
                // The empty-box path uses 10, not KEY_DIR_8, for moji_time.
                app.moji_time = 10;
            }
        }
    }
    // btl_statu_reset's pairs of a status bit and its turn counter: poison, paralysis, stone, confusion.
    int[,] btl_stat_turn_tbl = { { 512, 1 }, { 1024, 2 }, { 2048, 4 }, { 8192, 5 } };
    /// <summary>
    /// First clears the requested stat bits via btl_stat_flg_set, then zeroes the matching turn
    /// counters and stat modifiers. Called with 10240 (8192 + 2048), it resets counters 4 and 5,
    /// and the 68 and 136 tests fail.
    /// </summary>
    private void btl_statu_reset(GameLib app, int idx, int flg) {
        /* ------ ある一定以上たったらキャンセルさせる ------ */
        btl_stat_flg_set(app,idx,flg,1);
        // Counter ids 1, 2, 4 and 5 follow btl_stat_turn_tbl's second column.
        if ((flg & SYS_KEY_BUTTON_OFF) != 0) {
            stat_counter_set(app,idx,1,0,0);
        }
        // Each test is independent, so one call can reset several counters.
        if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
            stat_counter_set(app,idx,2,0,0);
        }
        // Bit 2048 resets counter 4.
        if ((flg & 2048) != 0) {
            stat_counter_set(app,idx,4,0,0);
        }
        // Bit 8192 resets counter 5.
        if ((flg & 8192) != 0) {
            stat_counter_set(app,idx,5,0,0);
        }
        /* ------ 攻撃力上げ下げ用 ------ */
        if ((flg & KEY_DIR_22) != 0) {
            // Each stat modifier is zeroed when its mask shares a bit with flg; 68 is 64 + 4 and
            // 136 is 128 + 8.
            app.btl_chr_add_str[idx] = 0;
        }
        /* ------ 防御力上げ下げ用 ------ */
        if ((flg & 68) != 0) {
            // Defence modifier reset.
            app.btl_chr_add_def[idx] = 0;
        }
        /* ------ 魔法力上げ下げ用 ------ */
        if ((flg & 136) != 0) {
            // Mind modifier reset.
            app.btl_chr_add_mnd[idx] = 0;
        }
        /* ------ 速さ上げ下げ用 ------ */
        if ((flg & KEY_DIR_5) != 0) {
            // Agility modifier reset.
            app.btl_chr_add_agl[idx] = 0;
        }
    }
    /// <summary>
    /// Either starts a counter by idx against the acting character and returns early, or, if idx is
    /// dead, may redirect the acting character's normal attack to a new target.
    /// </summary>
    private void btl_tuigeki_chk(GameLib app, int idx) {
        // w receives living_chr_get's result, and tdx holds the target index once it is resolved.
        int i = 0,w = 0,tdx;
        // Holds the name part of the counter message.
        string title;
        /* ------一度対象のオートアタックフラグを落とし、反撃フラグがたっているのを確認する。 ------ */
        /* ------ 反射で野郎が死んでいるならオートアタックはしない ------ */
        // 攻撃反応
        if (app.btl_chr_hp[idx] > 0 ) 
        if((app.btl_chr_flg[idx] & 134219776) != 0 || 
        (app.btl_chr_stat[idx] & 16384) != 0 || 
        ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && (app.btl_chr_flg[idx] & 65536) != 0)) {
            /* ------ 他状態で反射位置スワップでない、反射ブロックでない ------ */
            if ((app.btl_chr_flg[idx] & 1048576) == 0 && 
            (app.other_flg & 8) == 0 && (app.btl_chr_stat[idx] & 3328) == 0) {
                /* ------ 追撃防止用 不具合元が先に会ったのでこっち調整 */
                for (i = 0;i < app.btl_chr_max;i++) {
                    // In swap mode, any character still flagged 2 with a nonzero offset is snapped
                    // back without animation, and bit 2 is dropped.
                    if ((app.btl_chr_flg[i] & 2) != 0 && shared_data.sys_save[KEY_DIR_10] == 1) {
                        // Only flagged characters with a nonzero offset are touched.
                        if (shared_data.btl_chr_move_x[i] != 0 || shared_data.btl_chr_move_y[i] != 0) {
                            // Zeroing the offsets here avoids the animated move-back that
                            // btl_act_end would otherwise request.
                            shared_data.btl_chr_move_x[i] = 0;
                            shared_data.btl_chr_move_y[i] = 0;
                            // Dropping bit 2 keeps btl_act_end from handling these offsets again.
                            app.btl_chr_flg[i] &= ~2;
                        }
                    }
                }
                /* ------ 初期化 ------ */
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
                // Phase 4 makes the btl_act_end cleanup block skip, because it requires phase 5.
                app.btl_pha = 4;
                // Setting other_flg bit 8 blocks a second counter, since both this function and
                // btl_act_end's candidate choice need that bit clear.
                app.other_flg |= 8;
                // Saves the target; the dead-target path restores it into idx.
                app.keep_Target = app.Attack_Target;
                // The counter's actor index is taken from Attack_Target.
                app.btl_act_chr_idx = app.Attack_Target;
                // btl_com_dat is forced to 1 for the counter.
                app.btl_com_dat = 1;
                // Sets moji_time to 6 for the counter.
                app.moji_time = 6;
                /* ------ 並び範囲攻撃 特殊判定を置く ------ */
                if (chr_wep_chk(app,idx,83) != 0 || chr_wep_chk(app,idx,104) != 0) {
                    // Weapons 83 and 104 hit every enemy in the acting character's column. The
                    // column is (area - 4) % 3, for example areas 4 and 7 both give 0.
                    for (i = shared_data.btl_ply_max;i < app.btl_chr_max;i++) {
                        // Every enemy's hit flag is reset first, so stale hits from an earlier
                        // attack are not drawn.
                        app.nor_atk_hit_flg[i] = false;
                        // Both column equality and zen_tag_chk must pass before the hit check
                        // runs.
                        if ((shared_data.btl_chr_area[shared_data.btl_act_que_tbl[0]] - 4) % 3 == (shared_data.btl_chr_area[i] - 4) % 3 && 
                        zen_tag_chk(app,i) != 0) {
                            // atk_hit_chk leaves its result in attack_hit_flg, which is copied out
                            // right after.
                            atk_hit_chk(app,idx,i,1);
                            // Recording each hit separately lets the effect loop below draw only
                            // enemies actually hit.
                            app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                        }
                    }
                } else if(chr_wep_chk(app,idx,107) != 0 || chr_wep_chk(app,idx,125) != 0 || chr_wep_chk(app,idx,167) != 0){
                    // Weapons 107, 125 and 167 test every enemy that passes zen_tag_chk.
                    for (i = shared_data.btl_ply_max;i < app.btl_chr_max;i++) {
                        app.nor_atk_hit_flg[i] = false;
                        if (zen_tag_chk(app,i) != 0) {
                            atk_hit_chk(app,idx,i,1);
                            app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                        }
                    }
                } else if(chr_wep_chk(app,idx,123) != 0 || chr_wep_chk(app,idx,146) != 0){
                    // Weapons 123 and 146 only reach enemies whose btl_chr_pos is 0.
                    for (i = shared_data.btl_ply_max;i < app.btl_chr_max;i++) {
                        app.nor_atk_hit_flg[i] = false;
                        if (shared_data.btl_chr_pos[i] == 0 && zen_tag_chk(app,i) != 0) {
                            // Hit result captured per enemy.
                            atk_hit_chk(app,idx,i,1);
                            app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                        }
                    }
                } else {
                    // Other weapons hit just the acting character, who becomes the target of the
                    // counter.
                    atk_hit_chk(app,idx,shared_data.btl_act_que_tbl[0],1);
                    // The single-target hit flag is stored at the acting character's index.
                    app.nor_atk_hit_flg[shared_data.btl_act_que_tbl[0]] = app.attack_hit_flg;
                }
                // Animation time is 8 normally, or 6 in auto battle.
                app.btlaniTime = app.startbtlaniTime = 8;
                /* ------ 高速戦闘 早送り ------ */
                if (app.btl_auto_flg == true) {
                    // Auto battle shortens the counter animation.
                    app.btlaniTime = 6;
                }
                /* ------ コマンド送り ------ */
                if (idx < shared_data.btl_ply_max) {
                    // A party counter sets flg bit 2 on the counterer, which the btl_act_end
                    // cleanup and the swap reset both key on.
                    app.btl_chr_flg[idx] |= 2;
                    // The party side uses effect KEY_DIR_1, the enemy side KEY_DIR_8.
                    app.btl_effect = KEY_DIR_1;
                    /* ------ 攻撃側の処理 ------ */
                    if (
                    app.attack_hit_flg && 
                    app.btl_auto_flg == false && 
                    app.btl_auto_flg_chg_chk_flg == false && 
                    shared_data.sys_save[KEY_DIR_10] == 1) {
                        /* ------ 攻撃側の行動を解析 且つ 通常攻撃ならエフェクトを出す ------ */
                        if (chr_wep_chk(app,idx,83) != 0 || 
                        chr_wep_chk(app,idx,104) != 0 || 
                        chr_wep_chk(app,idx,107) != 0 || 
                        chr_wep_chk(app,idx,123) != 0 || 
                        chr_wep_chk(app,idx,125) != 0 || 
                        chr_wep_chk(app,idx,146) != 0 || 
                        chr_wep_chk(app,idx,167) != 0) {
                            // For the listed spread weapons, one effect is made per enemy hit.
                            // battle_efe_idx keeps only the last handle.
                            for (i = shared_data.btl_ply_max;i < app.btl_chr_max;i++) {
                                if (app.nor_atk_hit_flg[i] == true) {
                                    // The target argument is the enemy index plus 1.
                                    app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,i + 1);
                                }
                            }
                        } else {
                            // Otherwise there is one effect on the acting character, offset by 1
                            // the same way.
                            app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,shared_data.btl_act_que_tbl[0] + 1);
                        }
                    }
                    // Saves the counterer's display SP before the counter proceeds.
                    app.btl_keep_sp = app.btl_chr_sp_write[idx];
                    // The counter message text depends on the japan flag.
                    if(japan){
                        // The name comes from the character number mapped through scr_hensu[269 +
                        // idx].
                        title = $"{get_chr_name(app,app.scr_hensu[269 + idx])}の";
                        btl_msg_log_set(app, title, "カウンター！",KEY_DIR_8);
                    }else{
                        // The non-japan branch puts a space after the name instead.
                        title = $"{get_chr_name(app,app.scr_hensu[269 + idx])} ";
                        // The text is padded with spaces.
                        btl_msg_log_set(app, title, "反击！       ",KEY_DIR_8);
                    }
                    // tr_gauge_add is called with 2 for each party counter.
                    tr_gauge_add(app,2);

                    // プレイヤー反撃ボイス
                    i = app.scr_hensu[269 + idx];
                    // Character 3 uses voice column 6 when party_col_chg_chk(app, 1) is true.
                    if(i == 3 && party_col_chg_chk(app, 1)){
                        // Column 6 exists in every row of btl_voi_start_tbl.
                        i = 6;
                    }
                    // Row 1 of the voice table is used. For i = 2, the base is 1120 and the count
                    // 2 (not 3), so the voice is 1120 + btl_voi_road_idx + srnd % 2.
                    voice_req(btl_voi_start_tbl[1,i * 2] + ((btl_voi_start_tbl[1,i * 2 + 1] == 3) ? app.btl_voi_road_idx % 2:app.btl_voi_road_idx) + srnd(app) % 2);
                    // Character 1 plays sound KEY_DIR_21, and every other character plays
                    // KEY_DIR_9.
                    if (app.scr_hensu[269 + idx] != 1) {
                        // The sound is requested alongside the voice.
                        snd_req_sub(app,KEY_DIR_9,1);
                    } else {
                        // Sound choice depends only on character 1.
                        snd_req_sub(app,KEY_DIR_21,1);
                    }
                } else {
                    // On an enemy counter, the acting party member's flg bit 2 is cleared.
                    app.btl_effect = KEY_DIR_8;
                    // The acting character is the one whose bit 2 is cleared, not the counterer.
                    app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] &= ~2;
                    /* ------ コマンド送り ------ */
                    app.btlemyTime = 4;
                    if (app.btl_auto_flg == true) {
                        // Auto battle shortens the enemy command delay.
                        app.btlemyTime = 2;
                    }

                    /* ------ 攻撃側の処理 ------ */
                    if (app.attack_hit_flg && 
                    !app.btl_auto_flg && 
                    !app.btl_auto_flg_chg_chk_flg) {
                        /* ------ 攻撃側の行動を解析 且つ 通常攻撃ならエフェクトを出す ------ */
                        app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,idx,shared_data.btl_act_que_tbl[0] + 1);
                    }
                    // The enemy name comes from emy_name_get with the full character index.
                    if(japan){
                        // The message format mirrors the party branch.
                        title = $"{emy_name_get(app,idx)}の";
                        btl_msg_log_set(app, title, "カウンター！",KEY_DIR_8);
                    }else{
                        // Non-japan format, as in the party branch.
                        title = $"{emy_name_get(app,idx)} ";
                        // Text padded the same way as the party branch.
                        btl_msg_log_set(app, title, "反击！       ",KEY_DIR_8);
                    }
                    // A boss voice plays only when a boss voice index is set. It also needs either
                    // btl_voi_boss_no to be -1 or the counterer's enemy number to match it.
                    if (app.btl_voi_boss_idx != -1) {
                        if (app.btl_voi_boss_no == -1 || 
                        app.btl_emy_no[idx - shared_data.btl_ply_max] == app.btl_voi_boss_no) {
                            // Voice = table base + (btl_voi_road_idx % 2) + (srnd % 2).
                            voice_req(btl_boss_voi_start_tbl[0,app.btl_voi_boss_idx] + (app.btl_voi_road_idx % 2) + (srnd(app) % 2));
                        }
                    }
                }
                // Registers the counter as a normal attack by idx.
                nor_atk_act_set(app,idx,0);
                // Records which character performed the counter.
                app.btl_counter_use_idx = (short)idx;
                // Returning here skips the dead-target redirection below.
                return;
            }
        }
        /* ------ 追撃対象が死んでいたなら死亡前提ではない行動をとらせるか判定する----- */
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
            // Redirection needs other_flg without the KEY_DIR_SHARP bit, plus a roll of srnd % 100
            // below datk_rand_get for the acting character.
            if ((app.other_flg & KEY_DIR_SHARP) == 0 && 
            srnd(app) % 100 < datk_rand_get(app,shared_data.btl_act_que_tbl[0])) {

                // The rest runs only when living_chr_get(app, 1) returns nonzero.
                w = living_chr_get(app,1);

                if (w != 0) {
                    // Clears every character's per-attack state before the retarget.
                    for (i = 0;i < app.btl_chr_max;i++) {
                        // Characters flagged 2 have their offsets zeroed unless flg2 8388608 shows
                        // btl_act_end already moved them back; that bit is then cleared either
                        // way.
                        if ((app.btl_chr_flg[i] & 2) != 0) {
                            if ((app.btl_chr_flg2[i] & 8388608) == 0) {
                                // Offset reset for characters not already handled.
                                shared_data.btl_chr_move_x[i] = 0;
                                shared_data.btl_chr_move_y[i] = 0;
                            }
                            // The marker is consumed, so it applies to one retarget only.
                            app.btl_chr_flg2[i] &= ~8388608;
                        }
                        /* ------ 対象のイベントダメージを初期化 ------- */
                        app.dam_keep_tbl[i] = 0;
                        /* ------ 超過撃時のkillnumを初期化 ------ */
                        app.over_kill_num[i] = 0;
                        // Cleared with the other per-attack counters for every character.
                        app.renkei_atk_chr_idx[i] = 0;           //連撃肩代わり判定を初期化
                        // The same flg2 bit btl_act_end clears in its per-character loop.
                        app.btl_chr_flg2[i] &= ~524288;
                    }
                    /* ------ 対象スワップしたのを戻す ------ */
                    btl_attack_dat_set(app);
                    // Sets the KEY_DIR_20 bit and clears bit 8, so a later counter is no longer
                    // blocked by bit 8.
                    app.other_flg |= KEY_DIR_20;
                    app.other_flg &= ~8;
                    // Drops any pending follow-up so btl_act_end does not replay it.
                    app.atk_tuigeki_flg = false;
                    //Attack_Targetを追撃判定でスワップ入れるのはおかしい処理だったので、保持用の方から引っ張ってくる
                    if (app.keep_Target != -1) {
                        // A saved keep_Target replaces idx as the starting target.
                        idx = app.keep_Target;
                    }
                    // Both waits are zeroed before the new attack is registered.
                    app.atk_btl_wait = 0;
                    app.damage_wait = 0;
                    // keep_Target is reset to -1 so the saved target is used once.
                    app.keep_Target = -1;
                    // tdx keeps the resolved target index.
                    tdx = idx;
                    /* ------ 追撃対象が１人目でないなら引っ張ってくる ------ */
                    if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
                        /* ------ 味方から追撃 ------ */
                        if (idx < shared_data.btl_ply_max) {
                            // If the start target is still dead, fast_tag_set picks from its own
                            // side. selUse is the party slot, or it is offset by btl_ply_max for
                            // enemies.
                            fast_tag_set(app,0);
                            // Party side: selUse is used as the index directly.
                            app.Attack_Target = (short)app.selUse;
                            /* ------ 敵から追撃 ------ */
                        } else {
                            // Enemy side uses mode 1 of fast_tag_set.
                            fast_tag_set(app,1);
                            // Enemy side: btl_ply_max is added to selUse.
                            app.Attack_Target = (short)(app.selUse + shared_data.btl_ply_max);
                        }
                    }
                    // Marks the acting character with flg bit 2 before it attacks again.
                    app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] |= 2;

                    //ターゲット判定
                    app.Attack_Target = (short)nor_atk_tag_set(app,shared_data.btl_act_que_tbl[0],app.Attack_Target);
                    /* ------ 行動させる(行動登録) ------ */
                    nor_atk_act_set(app,shared_data.btl_act_que_tbl[0],0);
                    // Shows message 276 after the retargeted attack is registered.
                    item_kouka_msg_set(app,276,0);    
                }
            }
        }
    }
    /* ------ 行動対象を変更する ------ */
    private short btl_target_set(GameLib app, int idx) {
        // kabau_idx receives the covering character, if any.
        int i, kabau_idx;
        // Set when a reflect redirects the target.
        bool DP_f = false;
        /* ------ 敵の攻撃判定 ------ */
        if (idx >= shared_data.btl_ply_max && shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max) {
            // emy_attack_flg is set only when an enemy is targeted by a party member.
            app.emy_attack_flg = true;
        }
        /* ------ 攻撃対象が重なったらはじく ------ */
        for (i = 0;i < 180;i++) {
            // Only the first -1 slot is written; if all 180 are used, nothing is recorded and idx
            // is returned unchanged.
            if (app.btl_tag_set_tbl[i] == -1) {
                // Phases 7, 6 and KEY_DIR_10 skip both cover and reflect redirection.
                if (app.btl_pha != 7 && 
                app.btl_pha != 6 && 
                app.btl_pha != KEY_DIR_10) {
                    // Cover applies only to party targets other than the acting character.
                    if (idx < shared_data.btl_ply_max && 
                    idx != shared_data.btl_act_que_tbl[0]) {
                        // Cover is considered only for btl_com_dat 9, 2 or 1.
                        if (app.btl_com_dat == 9 || 
                        app.btl_com_dat == 2 || 
                        app.btl_com_dat == 1)    /* 替わり人 */ {
                            // Command 1 always allows cover; skill commands allow it only when
                            // skill column 2 is below 9.
                            if (app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][2] < 9)  /* 貫通スキルでもない */ {


                                // Starts from the current target when looking for a coverer.
                                kabau_idx = idx;
                                // btl_chr_kabau_get returns the coverer, or -1.
                                kabau_idx = (short)btl_chr_kabau_get(app,kabau_idx);

                                /* ------ 同キャラでないか、パーティー体制では同じ名前を持ってきても意味がない ------ */
                                if (kabau_idx != -1 && idx != kabau_idx) {
                                    // The coverer records whom it protects before the target moves
                                    // to it.
                                    app.kabau_chr_idx[kabau_idx] = (short)idx;
                                    // kabau_set is called with the original target and the
                                    // coverer.
                                    kabau_set(app,idx,kabau_idx);
                                    // From here the coverer is the target.
                                    idx = kabau_idx;
                                }
                            }

                        }

                    }
                    /* ------ 反射以外での一時的なターゲット指定判定 ------ */
                    if (idx != shared_data.btl_act_que_tbl[0] && reflect_chk(app,idx) != 0) {
                        // A reflecting target sends the action back to the acting character, sets
                        // draw time 3 on the reflector and adds 5 to reflect_cnt.
                        app.btl_ref_draw_time[idx] = 3;
                        // The reflect test uses the target after cover.
                        idx = shared_data.btl_act_que_tbl[0];
                        // btl_target_reset zeroes this counter.
                        app.reflect_cnt += 5;
                        // Records that a reflect happened.
                        DP_f = true;
                    }
                }
                // The stored value is the target after all redirection.
                app.btl_tag_set_tbl[i] = (short)idx;
                // Tracks one past the highest used slot; writing slot 0 makes it 1.
                if (app.tag_set_idx_max < i + 1) {
                    // Kept as a short.
                    app.tag_set_idx_max = (short)(i + 1);
                }
                // top_tag_idx keeps the target with the smallest (area - 4) % 3. Areas 5 and 7
                // give 1 and 0, so area 7 wins; on a tie the first stays.
                if (app.top_tag_idx == -1 || (shared_data.btl_chr_area[idx] - 4) % 3 < (shared_data.btl_chr_area[app.top_tag_idx] - 4) % 3) {
                    // Stored as sbyte.
                    app.top_tag_idx = (sbyte)idx;
                }
                // Only one slot is filled per call.
                break;
            }
        }
        // Callers must use this return value, since cover or reflect can change it.
        return (short)idx;

    }
    /// <summary>
    /// Empties the target table and the reflect counters before a new targeting pass.
    /// </summary>
    private void btl_target_reset(GameLib app) {
        // Loop index for the 180 slots.
        int i;
        /* ------ 対反射用カウンタ----- */
        app.reflect_cnt = 0;
        // reflect_cnt_keep is cleared along with reflect_cnt.
        app.reflect_cnt_keep = 0;
        /* ------ 敵の攻撃判定リセット ------ */
        if (app.btl_pha != 5) {
            // During phase 5 the enemy-attack flag is kept.
            app.emy_attack_flg = false;
        }
        /* ------ 攻撃対象が重なったらはじく ------ */
        for (i = 0;i < 180;i++) {
            // -1 marks a slot free for btl_target_set.
            app.btl_tag_set_tbl[i] = -1;
        }
        // No slots are in use after the reset.
        app.tag_set_idx_max = 0;
        // -1 lets the next btl_target_set take its first target as the top target.
        app.top_tag_idx = -1;
    }
}
