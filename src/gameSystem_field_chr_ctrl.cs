/*
 * Runs the field characters: it moves the scrolling views onto a chosen character, resets the
 * per-map character, shot and effect state, and places characters at their spawn points. It
 * creates the one projectile ("tama") slot and sets its position, direction and speed, and clips
 * and queues character sprites. Nearly all state lives on the shared GameLib fields, so the order
 * of calls matters. A shot slot must be reserved by tama_make before the *_tama_make helpers fill
 * it, and worp_char_make_set must run before gctrl_play_make to spawn at the warp point.
 * gctrl_char_disp queues sprites in groups and sorts and transfers each group as its own batch.
 */
using UnityEngine;

public partial class gameSystem 
{
    /// <summary>
    /// One row per damage attribute, holding an x and y offset that gctrl_char_disp subtracts from
    /// a damage effect's position. Row 5 is used whenever the damage pattern is 396, so each row
    /// needs at least two entries.
    /// </summary>
    int[][] dam_cen_tbl;
    /// <summary>
    /// Maps a brk_hit_atr value to the base sprite pattern drawn for a damage hit.
    /// </summary>
    int[] dam_ptn_tbl;
    /// <summary>
    /// Moves a view onto character num. When scr_hensu[290] is 0, view 0 always takes num.
    /// Otherwise only a view that is already following num is refreshed.
    /// </summary>
    private void gctrl_char_view_change( GameLib app, int num )
    {
        gctrl_map_stop_set( app, app.gchr_x[num], app.gchr_y[num] );

        if ( app.scr_hensu[ 290 ] == 0 )    // ２頭身ではないとき
        {
            // The base position comes back through app.scr_now_x/scr_now_y, not as a return value,
            // so it is copied into the slot for that view straight away.
            gctrl_scroll_base_pos_get( app, app.gchr_x[num], app.gchr_y[num] );
            app.v2_scr_x[0] = app.scr_now_x;  // ワークにも座標値をセットしておく
            app.v2_scr_y[0] = app.scr_now_y;
            // Records num as the character view 0 follows; gctrl_v2_chr_view_chk reads this slot.
            app.scr_hensu[ 291 ] = (short)num;

            // ｜ストップ位置までスクロールする
            gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y,
                                    app.scr_max_x, app.scr_max_y );
        }
        else
        {
            // Looks at slots 291 and 292. If neither holds num, no view moves, but next_sroll_init
            // is still raised below.
            for ( int i = 0; i < 2; i++ )
            {
                if ( app.scr_hensu[291+i] == num )    // さきほどのキャラでの描き直し
                {
                    gctrl_scroll_base_pos_get( app, app.gchr_x[num], app.gchr_y[num] );
                    app.v2_scr_x[i] = app.scr_now_x;  // ワークにも座標値をセットしておく
                    app.v2_scr_y[i] = app.scr_now_y;

                    // ｜ストップ位置までスクロールする
                    gctrl_v2_scr_stop_set( app, i, app.scr_min_x, app.scr_min_y,
                                            app.scr_max_x, app.scr_max_y );
                    // If both slots hold the same character, only view 0 is updated.
                    break;
                }
            }
        }
        // Raised by 5 on every call; gctrl_gchr_init sets it back to 2.
        app.next_sroll_init += 5;
    }

    // ある文字がどちらの画面に表示されているかをチェックする
    private int gctrl_v2_chr_view_chk( GameLib app, int chr )
    {
        // Slot 291 answers 0 in any mode, while slot 292 counts only when scr_hensu[290] is 1. For
        // example, with mode 0 and chr stored only in 292, the result is -1.
        if ( app.scr_hensu[ 291 ] == chr )   // 左
        {
            return ( 0 );
        }
        else if ( ( app.scr_hensu[ 290 ] == 1 ) && ( app.scr_hensu[ 292 ] == chr ) ) // 右
        {
            return ( 1 );
        }
        return( -1 );
    }       

    // 堀で使用する文字作成処理統合
    private void gctrl_gchr_init(GameLib app)
    {
        // Clears the per-field character state before a map is entered: movement, menus, player
        // sub and action characters, shots, warp and damage work. It also strips bit 0x2000 from
        // every map tile.
        int i;

        app.move_masu_flg = 0;
        app.chr_disp_off_y = app.chr_disp_off_x = 0;
        app.omori_wit_old = app.omori_wit = -1;
        app.not_worp_dialog_flg = 0;
        for (i = 0; i < 8; i ++)
        {
            app.itemDspCnt[i] = 0;
        }
        // The bound of 1 matches the single shot slot that tama_make searches.
        for (i = 0; i < 1; i ++)
        {
            app.tama_flg[i] = 0;
        }
        ply_efe_draw_clr(app);
        app.movKey = app.magTrg = app.play_lock_cnt =
            app.lif_idx_max = app.sikake_idx_max = 0;
        app.mst_idx_sta = 0;
        // A start of 0 with a max of -1 gives an empty range; the same holds for the brk pair
        // below.
        app.mst_idx_max = -1;
        app.brk_idx_sta = 0;
        app.brk_idx_max = -1;
        app.flo_idx_max = 0;
        app.flo_ply_sub_flg = 0;
        app.scr_flg[ KEY_DIR_3 ] = 0;
        app.iniMesFlg = 0;
        app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
        shared_data.mnuFlg = 0;
        app.plyDth = 0;
        app.magSelFlg = 0;
        app.squ_hit_cnt = 0;
        app.brkChrIdx = -1;
        app.item_chk_cnt = 1;
        for (i = 0; i < 2; i++)
        {
            app.ply_rep_pos_flg[i] = 0;
        }
        // Clears 115 character flag entries; index 114 is the one gctrl_play_make assigns to
        // ply_sub_num.
        for (i = 0; i < 115; i++)
        {
            app.gchr_flg[i] = 0;
            app.gchr_flg2[i] = 0;
        }
        app.draw_chr_zoom = 100;
        // Rounds screen_height up to a multiple of 60; for example, 1000 gives 1059/60 = 17, which
        // is 1020, and 1080 stays 1080. draw_chr_line is the bottom clip line for draw_chr_sub_sub
        // and draw_chr_cut.
        app.draw_chr_line = (short)((screen_height + 59) / 60) * 60;
        app.draw_fall_line = 0;

        app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] =
            (short)((screen_height + 59) / 60) * 60;
        app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
        app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
        app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

        app.pshChr = app.pshCnt = -1;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;

        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init(app);
        // Restores the walk-end flag from its backup, then clears the backup, so a saved value
        // applies to one init only.
        app.player_walk_end_flg = app.player_walk_end_flg_bk;
        app.player_walk_end_flg_bk = 0;
        int x, y;
        for (x = 0; x < app.map_size_x; x++)
        {
            for (y = 0; y < app.map_size_y; y++)
            {
                // Keeps every tile bit except 0x2000, across the whole map_size_x by map_size_y
                // grid.
                app.map_data[x][y] = (short)(app.map_data[x][y] & (~0x2000));
            }
        }

        // Starting value; each gctrl_char_view_change call adds 5.
        app.next_sroll_init = 2;

        // -9999 is far outside any real scroll coordinate.
        app.scr_x = app.scr_y = -9999;
        app.add_scr_x = app.add_scr_y = 0;

        app.ply_sub_jmp_flg_wait = 0;
        app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg =
          app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg =
        app.ply_srp_flg = app.ply_sub_srp_flg = app.ply_buf_chk = 0;

        app.ply_act_flg = app.ply_act_num = -1;
        app.old_ply_act_num = -1;
        app.ply_efe_dis = 0;
        app.chr_eve_num = app.chr_eve_num_sub = -1;

        app.ply_jmp_cnt = 0;
        app.ply_hit_mst = 0;
        app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
        app.chr_eve_fal_siz = 0;
        // An effect number of 5 survives this init with its count, level and direction; any other
        // effect is cleared.
        if (app.ply_efe_num != 5)
        {
            app.ply_efe_num = app.ply_efe_cnt = -1;
            app.ply_efe_level = app.ply_efe_vec = 0;
        }
        app.mag_atk_cnt = 0;
        app.not_mag_cnt = 0;

        app.worp_chr_idx = -1;
        app.ship_chr_idx = -1;
        app.ship_ori_idx = -1;
        app.bomb_chr_idx = -1;

        app.bom_act_pha = 0;
        // Uses the same scr_hensu[299]/[300] pair that gctrl_play_make packs into the saved
        // position.
        app.flo_start_idx = get_map_item_num2(app, app.scr_hensu[299], app.scr_hensu[300], 0);
        app.lif_thw_flg = 0;
        app.mst_eve_cnt = app.mst_eve_suc = 0;
        for (i = 0; i < 20; i++)
        {
            app.mst_eve_pat[i] = 0;
        }
        for (i = 0; i < 10; i++)
        {
            app.brk_hit_atr[i] = app.brk_hit_cnt[i] = 0;
        }
        for (i = 0; i < 100; i++)
        {
            app.worp_flg[i] = 0;
        }
        app.scr_hensu[ 84 ]  = -1;

        app.bk_talk_id = -1;

        app.now_hit_worp_idx = -1;
        app.now_hit_chr_num = -1;
        app.worpMukiSub = -1;
        app.worpPosXSub = app.worpPosYSub = -1;
        app.worpPosAddX = app.worpPosAddY = 0;

        ply_npc_init(app);
        app.worp_name_bk = -1;
        app.worp_bit_bk = -1;
        ply_next_pos_init(app);
    }

    // ゲームのデータをクリアする
    private void gctrl_game_init(GameLib app)
    {
        // Clears the game-level fields. chr_make_pos_typ 0 means the next gctrl_play_make uses the
        // character's own coordinates.
        app.mst_lok_fall = 0;
        app.map_png_num = -1;
        app.worpMuki2 = 3;
        app.local_map_jmp = 0;
        app.chr_make_pos_typ = 0;
    }

    private void gctrl_play_make(GameLib app, int num)
    {
        // When worp_char_make_set has set chr_make_pos_typ to 1, the warp position replaces the
        // character's own. The flag is cleared on every call, so it affects one spawn only.
        int posX = app.gchr_x[num];
        int posY = app.gchr_y[num];
        if ( app.chr_make_pos_typ == 1 )
        {
            posX = app.worpPosX;
            posY = app.worpPosY;
        }
        app.chr_make_pos_typ = 0;
	    // Integer division truncates toward zero, so a non-negative coordinate snaps down to a
	    // multiple of KEY_DIR_3.
	    posX = posX / KEY_DIR_3 * KEY_DIR_3;
	    posY = posY / KEY_DIR_3 * KEY_DIR_3;
        // All four copies hold the same value, so the character starts at rest. The make copy is
        // what gctrl_gchr_Reset later returns it to.
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)posX;
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)posY;			
        if (num == app.plyIdx)
        {
            app.ply_sub_num = 114;
        }
        // The movement work holds coordinates in 16.16 fixed point.
        app.ply_fmov_x[num] = app.gchr_x[num] << 16;
        app.ply_fmov_y[num] = app.gchr_y[num] << 16;		
        app.ply_fmov_muki[num] = app.gchr_muki[num];
        // Shift binds tighter than OR: the low six bits of [299] are shifted left by 2, then [300]
        // is OR'd in. For example, 5 and 2 give 20 | 2 = 22.
        int z = ( app.scr_hensu[ 299 ] & 0x3f ) << 2 | app.scr_hensu[ 300 ];
        // The three saved blocks start two entries apart (1424, 1426, 1428), so only num 0 and 1
        // keep them from overlapping.
        app.scr_hensu[1424 + num] = (short)z;
        app.scr_hensu[1426 + num] = app.gchr_x[num];
        app.scr_hensu[1428 + num] = app.gchr_y[num];
    }

    /* キャラ移動座標の初期設定 */
    private void gctrl_play_pos_set(GameLib app, int num)
    {
        // Only characters 0 and 1 have fixed-point move work; for any other index nothing happens.
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;
            gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
        }
    }

    /* キャラ移動向きの初期設定 */
    private void gctrl_play_muki_set(GameLib app, int num)
    {
        if (num < 2)
        {
            app.ply_fmov_muki[num] = app.gchr_muki[num];
        }
    }

    /* 魔法のワークにキャラのワーク値をセットする */
    private void worp_char_make_set(GameLib app )
    {
        // Read and cleared by the next gctrl_play_make.
        app.chr_make_pos_typ = 1;
    }

    /// <summary>
    /// Moves pos by size along one axis (cod) according to the direction bits. If the low bit of
    /// muki equals cod, muki 0 and 3 add size and 1 and 2 subtract it, because ((muki+1)&amp;2) is
    /// 0 only for 0 and 3. Otherwise, if bit 4 is set, bit 2 decides: clear subtracts, set adds. In
    /// all other cases pos comes back unchanged. For example, muki 5 with cod 0 takes the second
    /// test and subtracts.
    /// </summary>
    private short muki_pos_get2(GameLib app, int cod, short pos,
        sbyte muki, int size)
    {
        if ( ( muki & 1 ) == cod )
        {
            if ( ( (muki + 1) & 2 ) == 0 )
            {
                pos += (short)size;
            }
            else
            {
                pos -= (short)size;
            }
        }
        else if ( ( muki & 4 ) != 0 )
        {
            if ( ( muki & 2 ) == 0 )
            {
                pos -= (short)size;
            }
            else
            {
                pos += (short)size;
            }
        }
        return( pos );
    }
    /// <summary>
    /// City-block distance; the sign of each difference is dropped, so (0,0) and (3,-4) give 3 + 4
    /// = 7.
    /// </summary>
    private int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2)
    {
        int x = x1 - x2;
        if ( x < 0 )
        {
            x *= -1;
        }
        int y = y2 - y1;
        if ( y < 0 )
        {
            y *= -1;
        }	
        return( x + y );
    }
    /* 移動の速度計算 */
    private void chr_spd_set(GameLib app, int num, short deg, int spd)
    {
        // Speed is split with cosine for x and the negated sine for y, so an angle whose sine is
        // positive gives a negative y step.
        app.gchr_spd_x[num] = (short)mulFX(app, spd, (int)cos_get(deg));
        app.gchr_spd_y[num] = (short)(mulFX(app, spd, (int)sin_get(deg)) * -1);
    }
    private void tama_spd_set(GameLib app, int num, short deg, int sped)
    {
        app.tama_spd_x[num] = (short)mulFX(app, sped, (int)cos_get(deg));
        app.tama_spd_y[num] = (short)(mulFX(app, sped, (int)sin_get(deg)) * -1);
    }

    // 玉の初期値を作る
    private int tama_make(GameLib app)
    {
        // Only slot 0 is ever searched, so at most one shot exists at a time. It returns -1 while
        // that slot is busy, and every caller must check for -1 before indexing.
        int i, ret;

        ret = -1;                               // 空き無しをセット
        for (i = 0; i < 1; i++)
        {
            if (app.tama_flg[i] == 0)           // 空いている場合
            {
                ret = i;                    // そのナンバーをセット
                break;
            }
        }
        if (ret != -1)                          // 空きがあったとき
        {
            app.tama_near_search_cnt[ret] = 0;               // 玉の近くを索敵するフラグ
            app.tama_near_search_deg[ret] = -1;       // 近くを索敵したときの角度セット
            app.tama_lv[ret] = 0;                           // レベル
            // The value 1 marks the slot as taken; the *_tama_make callers OR further bits into
            // it.
            app.tama_flg[ret] = 1;                         // 玉が動くフラグをセット
            app.tama_next[ret] = 0;                        // 玉の次段作成
            app.tama_tim[ret] = 0;                         // 効果時間
            app.tama_sch[ret] = -1;                        // 敵キャラ識別用
            app.tama_ofs_chr[ret] = -1;                        // 親キャラ識別用
            app.tama_img[ret] = 59;                        // 玉で使うイメージ番号
            app.tama_zan_pat[ret] = -1;                    // 残像表示パターン（ＰＣだとDG009のパターン）
            app.tama_zan_pat2[ret] = -1;                    // 残像表示パターン（ＰＣだとDG009のパターン）
            app.tama_zof_x[ret] = 0;                         // 残像表示オフセット
            app.tama_zof_y[ret] = 0;                         // 残像表示オフセット
            app.tama_deg_add[ret] = 0;
            app.tama_blink[ret] = 0;
            app.tama_height[ret] = 0;
            app.tama_map_not_hit_cnt[ret] = 1;            // マップにヒットさせない
            app.tama_efe[ret] = 99;
            app.tama_img_pat_base[ret] = 0;
            app.tama_wait[ret] = 0;                // 移動しない 描画のみ
            app.tama_life_cnt[ret] = 0;                             // 移動無しでも出続ける時間
            app.tama_make_chr[ret] = 0;
            app.tama_alpha[ret] = 100;
            app.tama_zoom[ret] = 100;
            app.tama_search_wait[ret] = 0;
            app.tama_search_dis[ret] = 0;
            app.tama_data[ret] = 0;
        }
        return ( ret );
    }

    /* 道具攻撃の座標セットしたワークを作る */
    private int move_tama_make(GameLib app, 
        short posX, short posY, short sizX, short sizY, short str, int sped,
        sbyte hei, int flg)
    {
        // Same as move_tama_make_sub with a near-search count of 1 and a search distance of 0.
        return( move_tama_make_sub( app, posX, posY, sizX, sizY, str, sped,
                    hei, flg, 1, 0 ) );
    }

    private int move_tama_make_sub(GameLib app, 
        short posX, short posY, short sizX, short sizY, short str, int sped,
        sbyte hei, int flg, int search_cnt, int search_dis )
    {
        // Reserves the slot, then fills in position before direction, because tama_deg_get reads
        // tama_x/tama_y when aiming at the player.
        int        ret;

        ret = tama_make(app);
        if (ret != -1)
        {
            // Positions are stored times 32. Without flag 0x10000, the shot is centred in a
            // 60-unit cell: posX 120 with sizX 20 gives 120 + 20 = 140, stored as 4480.
            if ((flg & 0x00010000) != 0)     // 直接座標でセットする
            {
                app.tama_x[ret] = posX * 32;
                app.tama_y[ret] = posY * 32;
            }
            else
            {
                app.tama_x[ret] = (posX + (60 - sizX) / 2) * 32;
                app.tama_y[ret] = (posY + (60 - sizY) / 2) * 32;
            }
            app.tama_size_x[ret] = sizX;
            app.tama_size_y[ret] = sizY;
            app.tama_str[ret] = str;
            app.tama_deg[ret] = tama_deg_get( app, ret, flg );
            app.tama_spd[ret] = sped;
            tama_spd_set(app, ret, app.tama_deg[ret], app.tama_spd[ret]);
            // Keeps bit 1 from tama_make and adds the caller's flags plus 0x10 and 2.
            app.tama_flg[ret] |= (flg | 0x10 | 2);
            app.tama_ani_cnt[ret] = 0;
            app.tama_height[ret] = hei;
            app.tama_near_search_cnt[ret] = (sbyte)search_cnt;
            app.tama_near_search_deg[ret] = -1;
            app.tama_search_dis[ret] = (short)search_dis;
            // With 0x40 as well, the target is the nearest monster to the shot's unscaled
            // position; otherwise the player is targeted. Homing shots here also get a life count
            // of 60.
            if ( ( flg & 0x00000080 ) != 0 )   // ホーミング
            {
                if ( ( flg & 0x00000040 ) != 0 )
                {
                    app.tama_sch[ret] = near_mst_get( app, 
                        (short)( app.tama_x[ret] / 32 ),
                        (short)( app.tama_y[ret] / 32 ), hei, app.tama_search_dis[ret] );
                }
                else
                {
                    app.tama_sch[ret] = app.plyIdx;
                }
                app.tama_cnt[ret] = 2;
                app.tama_life_cnt[ret] = 60;
            }
            else if ( ( flg & 0x00002000 ) != 0 )   // 回転したやつ
            {
                short uw;
                // The rotating shot keeps tama_deg unchanged, but its velocity is redone 45
                // degrees further at speed sped + 512. This replaces the speed set above; for
                // example, 330 becomes 375, which wraps to 15.
                app.tama_cnt[ret] = 1;
                app.tama_deg_add[ret] = 45;
                uw = (short)(app.tama_deg[ret] + app.tama_deg_add[ret]);
                if ( uw >= 360 )
                {
                    uw -= 360;
                }
                else if ( uw < 0 )
                {
                    uw += 360;
                }
                tama_spd_set( app, ret, uw, 512 + sped );
            }
        }
        return ( ret );
    }

    /* 時間で消える道具攻撃で作る */
    private int time_tama_make(GameLib app, 
        short posX, short posY, short sizX, short sizY, short str,
        short tim, int flg)
    {
        int        ret;

        // Unlike move_tama_make_sub, the position is not centred. Height is the low four bits of
        // map_dat_height for cell (posX/60, posY/60); posX 130 reads column 2.
        ret = tama_make(app);
        if (ret != -1)
        {
            app.tama_x[ret] = posX * 32;
            app.tama_y[ret] = posY * 32;
            app.tama_size_x[ret] = sizX;
            app.tama_size_y[ret] = sizY;
            app.tama_str[ret] = str;
            app.tama_height[ret] = (sbyte)(app.map_dat_height[posX / 60][posY / 60] & 15);
            // Zero speed keeps the shot in place; its lifetime comes from tim, with 0x20 added to
            // the flags.
            app.tama_spd[ret] = app.tama_spd_x[ret] = app.tama_spd_y[ret] = 0;
            app.tama_tim[ret] = tim;
            app.tama_flg[ret] |= (flg | 0x10 | 2 | 0x0020);
            app.tama_near_search_cnt[ret] = 1;
            app.tama_near_search_deg[ret] = -1;
        }
        return ( ret );
    }

    /* キャラの位置を考慮して位置を肩代わりして攻撃する */
    private int ofs_tama_make(GameLib app, int oyaIdx, short deg, short han, int hanAdd, sbyte next,
        short sizX, short sizY, short str, int sped, int flg )
    {
        int        ret;
        int        uw;
        int        han_spd;

        // uw from soubi_status_chk acts as a percentage when non-zero. (v*uw+99)/100 rounds up:
        // han 10 becomes 320, and with uw 150 that gives 48099/100 = 480.
        ret = tama_make(app);             // ワークを予約  
        if (ret != -1)
        {
            uw = soubi_status_chk( app, app.plyIdx, 0xC000 );
            app.tama_ofs_chr[ret] = oyaIdx;
            app.tama_deg[ret] = deg;
            // tama_deg was stored before this, so only the velocity direction gets the random
            // spread. For a non-negative srnd, the offset lies in -70..69, and +360 then %360
            // wraps it into 0..359.
            if ( ( flg & 0x00020000 ) != 0 )     // 進行方向をランダムで変更する
            {
        	    deg = (short)( ( deg + ( srnd( app ) % 140 - 70 ) + 360 ) % 360 );
            }
            app.tama_han[ret] = han * 32;
            app.tama_han_add[ret] = hanAdd;
            han_spd = app.tama_han[ret];
            if (uw != 0)
            {
                han_spd = ( han_spd * uw + 99 ) / 100;
            }
            // Velocity comes from the scaled han value, not from sped; sped is kept separately in
            // tama_spd.
            tama_spd_set(app, ret, deg, han_spd);
            app.tama_next[ret] = next;
            app.tama_next_cnt[ret] = 0;
            app.tama_next_fre[ret] = 0;
            app.tama_next_spd[ret] = 0;
            app.tama_size_x[ret] = sizX;
            app.tama_size_y[ret] = sizY;
            app.tama_str[ret] = str;
            app.tama_near_search_cnt[ret] = 0;
            app.tama_near_search_deg[ret] = -1;
            // Height is taken from the parent's height table at the low two bits of its facing.
            app.tama_height[ret] = app.gchr_height[oyaIdx][app.gchr_muki[oyaIdx] & 3];
            if (uw != 0)
            {
                sped = (short)( ( sped * uw + 99 ) / 100);
            }
            app.tama_spd[ret] = sped;
            // The bullet starts one velocity step beyond the parent's centre. Because of that, the
            // speed must be set before this line, and the homing search below reads the position.
            app.tama_x[ret] = ( app.gchr_x[oyaIdx] + 
                ( app.gchr_atr_size_x[oyaIdx] - app.tama_size_x[ret] ) / 2 ) * 32 + app.tama_spd_x[ret];
            app.tama_y[ret] = ( app.gchr_y[oyaIdx] + 
                ( app.gchr_atr_size_x[oyaIdx] - app.tama_size_y[ret] ) / 2 ) * 32 + app.tama_spd_y[ret];
            // Unlike move_tama_make_sub, no life count is set here; the target search uses
            // tama_search_dis as tama_make left it.
            if ( ( flg & 0x00000080 ) != 0 )   // ホーミング
            {
                if ( ( flg & 0x00000040 ) != 0 )
                {
                    app.tama_sch[ret] = near_mst_get( app, 
                        (short)( app.tama_x[ret] / 32 ),
                        (short)( app.tama_y[ret] / 32 ),
                        app.tama_height[ret], app.tama_search_dis[ret] );
                }
                else
                {
                    app.tama_sch[ret] = app.plyIdx;
                }
                app.tama_cnt[ret] = 2;
            }
            // Only the caller's flags are added here; the 0x10 | 2 bits set by the other makers
            // are not.
            app.tama_flg[ret] |= flg;
        }
        return ( ret );
    }

    // ２個ある使用するキーの方向を４５の値をプラス（４５度傾ける）
    private short tama_deg_get(GameLib app, int num, int flg )
    {
        // Chooses between three sources. Flag 0x2000000 uses eve_mag_chr's facing (0, 90, 180 or
        // 270). Flag 0x40 follows the key or movement direction. Otherwise the shot aims at the
        // player's centre.
        short deg;
        if ( ( flg & 0x02000000 ) != 0 )        // キャラの向いている方向に発射
        {
            deg = (short)( ( app.gchr_muki[(int)app.eve_mag_chr] & 3 ) * 90 );
        }
        else if ( ( flg & 0x00000040 ) != 0 )   // キー押している方向に発射
        {
            short uw;
            if ( num < 2 && app.suberi_key[num] != 0 )
            {
                // A key vector with bit 4 set is a diagonal: 5 gives (5-4)*90+45 = 135, and 2
                // gives 180. The suberi_key array is read only for num 0 and 1.
                uw = (short)key_vect_get( app.suberi_key[num] );
                if ( ( uw & 4) != 0 )
                {
                    deg = (short)( ( uw - 4 ) * 90 + 45 );
                }
                else
                {
                    deg = (short)( uw * 90 );
                }
            }
            else if ( app.gchr_move_muki[app.plyIdx] >= 4 )
            {
                uw = (short)( app.gchr_move_muki[app.plyIdx] - 4 );
                deg = (short)( uw * 90 + 45 );
            }
            else
            {
                deg = (short)( ( app.gchr_muki[app.plyIdx] & 3 ) * 90 );
            }
        }
        else                                // 主人公に向かって発射
        {
            // The shot position is divided by 32 back to map units before the angle to the
            // player's centre is taken.
            deg = sub_deg_get( app, (short)( app.tama_x[num] / 32 ),
                (short)( app.tama_y[num] / 32 ),
                    (short)( app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2 ),
                    (short)( app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2 ) );
            if ( ( flg & 0x00020000 ) != 0 )     // 進行方向を変更する
            {
        		deg = (short)( ( deg + ( srnd( app ) % 140 - 70 ) + 360 ) % 360 );
            }
        }
        return ( deg );
    }

    // 移動情報や向きを本来の座標からここでセットする
    private void gctrl_gchr_Reset(GameLib app, int num)
    {
        // Returns the character to its make position with all copies equal. A make direction of
        // 127 becomes 3.
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num];
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num];
        sbyte uw = app.gchr_make_muki[num];
        if (uw == 127)
        {
            uw = 3;
        }
        app.gchr_muki[num] = app.gchr_move_muki[num] = uw;
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;
            app.ply_fmov_muki[num] = app.gchr_muki[num];
        }
    }

    //**************************************************************//**
    // 描画法処理群
    //**************************************************************//**
    // 描画基本ルーチン
    private void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri )
    {
        // Full opacity and 100% zoom.
        draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
    }

    // 中心描画
    private void draw_chr_center(GameLib app, 
        int idx, int x, int y, int pat, int pri, int alpha, int zoom )
    {
        int        sizX, sizY;
        int        pf;

        // Each pattern uses four chr_ptn entries. Entries 0 and 1 feed the source offset, and
        // entries 2 and 3 are half the width and height. A width byte of 16 gives 32 pixels, so x
        // moves left by 16.
        pf = pat * 4;
        // パターンサイズ取得。
        sizX = ( chr_ptn[pf + 2] & 0xff ) * 2;
        sizY = ( chr_ptn[pf + 3] & 0xff ) * 2;
        // 中心座標移動
        x -= sizX / 2;
        y -= sizY / 2;
        // 描画開始。
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    private void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
    {
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    private void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
    {
        // Priority 0 becomes the y coordinate before clipping, so sprites sort by height on
        // screen. Positive values gain 0x2400, values below -10000 become -1, and other negatives
        // pass through unchanged.
        int        sizX, sizY;
        int        sf, sg;
        int        lin;
        int        ys = app.chr_disp_off_x;
        int        yh = app.chr_disp_off_y;

        lin = app.draw_chr_line;

        if (pri < -10000)
        {
            pri = -1;
        }
        else if (pri >= 0)
        {
            if (pri == 0)
            {
                pri = y;
            }
            else
            {
                pri += 0x2400;
            }
        }
        // パターンサイズ取得。
        pat *= 4;
        sizX = chr_ptn[pat + 2] * 2;
        sf = 0;
        // はみ出ているかどうか調べる
        if (zoomFlg == 0)
        {
            if (x + sizX > app.scr_put_dot_size_x)
            {
                sizX = app.scr_put_dot_size_x - x;
                if (sizX <= 0)
                {
                    return;
                }
            }
            else if (x + sizX <= 0)
            {
                return;
            }
            sf = 0;
            if (x < 0)
            {
                sf = 0 - x;
                x = 0;
            }
        }
        sizY = chr_ptn[pat + 3] * 2;
        sg = 0;
        if (zoomFlg == 0)
        {
            if (y + sizY > lin)
            {
                sizY = lin - y;
                if (sizY <= 0)
                {
                    return;
                }
            }
            else if (y + sizY <= 0)
            {
                return;
            }
            sg = 0;
            if (y < 0)
            {
                sg = 0 - y;
                y = 0;
            }
        }
        // スクロール分移動。
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        // Zoom only moves the anchor when shrinking. The sprite stays centred horizontally and
        // bottom-aligned. For example, sizX 40, sizY 60 at zoom 50 shift x by 20 - 20*50/100 = 10
        // and y by 60 - 30 = 30.
        if (zoomX < 100 || zoomY < 100)
        {
            if (zoomX < 1 || zoomY < 1)
            {
                return;
            }
            if (zoomFlg == 0)
            {
                x += (sizX / 2) - ((sizX / 2 - sf) * zoomX) / 100;
                y += sizY - ((sizY - sg) * zoomY) / 100;
            }
        }
        // Nothing is queued when one pixel or less is left, when idx is -1, or when the image
        // table entry is -1. The source and size are passed at half scale with the zoom doubled.
        if (sf >= 0 && sg >= 0 && sizY - sg > 1 && sizX - sf > 1)
        {
            if (idx != -1)
            {
                if (shared_data.all_img[idx] != -1)
                {
                    SprReqSub(shared_data.all_img[idx], x, y, ((chr_ptn[pat] << 1) + sf + ys) / 2,
                        ((chr_ptn[pat + 1] << 1) + sg + yh) / 2, (sizX - sf) / 2, (sizY - sg) / 2, 0, 0,
                        zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
                }
            }
        }
    }

    private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom)
    {
        // Same clipping as draw_chr_sub_sub but with an explicit source rectangle, shifted by
        // ofsx/ofsy first. Here only -1 escapes the priority change: any other negative above
        // -10000 gains 0x2400.
        x -= ofsx;
        y -= ofsy;
        int        sf, sg;
        int        lin;
        lin = app.draw_chr_line;
        if (pri < -10000)
        {
            pri = -1;
        }
        else if (pri != -1)
        {
            if (pri == 0)
            {
                pri = y;
            }
            else
            {
                pri += 0x2400;
            }
        }
        // はみ出ているかどうか調べる
        if (x + sizX > app.scr_put_dot_size_x)
        {
            sizX = app.scr_put_dot_size_x - x;
            if (sizX <= 0)
            {
                return;
            }
        }
        else if (x + sizX <= 0)
        {
            return;
        }
        sf = 0;
        if (x < 0)
        {
            sf = 0 - x;
            x = 0;
        }
        if (y + sizY > lin)
        {
            sizY = lin - y;
            if (sizY <= 0)
            {
                return;
            }
        }
        else if (y + sizY <= 0)
        {
            return;
        }
        sg = 0;
        if (y < 0)
        {
            sg = 0 - y;
            y = 0;
        }
        // スクロール分移動。
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        // 特殊描画
        if (zoom < 100)
        {
            if (zoom < 1)
            {
                return;
            }
            x += (sizX / 2) - ((sizX / 2 - sf) * zoom) / 100;
            y += sizY - ((sizY - sg) * zoom) / 100;
        }
        if (sf >= 0 && sg >= 0 && sizY - sg > 1 && sizX - sf > 1)
        {
            if (idx != -1)
            {
                if (shared_data.all_img[idx] != -1)
                {
                    SprReq(shared_data.all_img[idx], x, y, (sx + sf) / 2, (sy + sg) / 2,
                        (sizX - sf) / 2, (sizY - sg) / 2, 0, 0,
                        zoom * 2, zoom * 2, 0, pri, 0);
                }
            }
        }
    }

    /*************************************************/
    /* 描画してよいキャラかチェック                  */
    /*************************************************/
    private bool obj_draw_chk(GameLib app, int num)
    {
        // Hides the acting character unless ply_act_flg is 4 or 11. While effect 3 or 4 runs
        // (ply_efe_cnt at least 0), it hides every character except index 1.
        if ( ( num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11 ) ||
            ( app.ply_efe_cnt >= 0 && num != 1 && ( app.ply_efe_num == 3 || app.ply_efe_num == 4 ) ) )
        {
            return ( false );
        }
        return ( true );
    }

    private int ply_disp_chk(GameLib app, int num)
    {
        // Returns 1 only for characters with flag bit 0 set and char type 1.
        if ((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1)
        {
            return -1;
        }
        return 1;
    }

    //
    // チャー
    //
    // スクローリング中は初期移動位置からカウントして
    // 描きはじめていい時は描く
    private void gctrl_char_disp(GameLib app, int mode)
    {
        int i, j;
        int        u = 0;
        int        uw;
        int        ux, uy;

        // Mode 0 runs the full pass: characters, the acting character, damage marks and item pops.
        // Each group is sorted and transferred as its own batch. Any other mode draws only the
        // stored up-display list and the checkpoint name.
        if ( mode == 0 )
        {
            app.gchr_up_disp_cnt = 0;
            // Walks indexes from eveChrCnt-1 down to 0.
            int under = app.eveChrCnt - 1;
            while ( under >= 0 )
            {
                int skip = 0;
			    // The sub character and the NPC are skipped in their own slots. When the player
			    // passes the checks, they are queued just before it instead; the NPC goes in
			    // without a life check.
			    if (under == app.plyIdx && app.ply_efe_num >= 3)
			    {
	                skip = 1;
			    }
                if (skip == 0 && under != app.ply_sub_num)
                {
                    if (ply_npc_chk(app) == 0 || under != ply_npc_get(app))
                    {
				        if (obj_draw_chk(app, under))
				        {
					        if (u == 0 && ply_disp_chk(app, under) > 0)
					        {
						        u = 1;
					        }
					        if ( under == app.plyIdx && ply_npc_chk(app) != 0)
					        {
						        gctrl_gchr_disp(app, ply_npc_get(app));
					        }
                            if (under == app.plyIdx && gchr_chk_life(app, app.ply_sub_num))
    					    {
		    				    gctrl_gchr_disp(app, app.ply_sub_num);
				    	    }
					        if (gchr_chk_life(app, under))
					        {
						        gctrl_gchr_disp(app, under);
					        }
				        }
                    }
                }
                under--;
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // While effect 3 or 4 runs, mode 0 stops here. The acting character, damage marks and
            // item pops are not drawn, and their counters do not change.
            if ( app.ply_efe_cnt >= 0 )
            {
                if ( app.ply_efe_num == 3 || app.ply_efe_num == 4 )
                {
                    return;
                }
            }
            // 攻撃主人公座標表示
            if ( app.ply_act_num > 0 ) 
            {
                // Index 0 is never treated as an acting character, because of the > 0 test.
                if ( app.ply_act_flg == 7 || app.ply_act_flg == 6 ||
                    ( app.scr_hensu[1394] & 0x0c ) != 0 )   // ユーザイベフラグ
                {
                    gctrl_gchr_disp(app, app.ply_act_num);
                }
            }

            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);

            // ダメージ表示
            for (j = 0; j < 10; j++)
            {
	            // For attribute 1, the pattern alternates with the parity of the count; count 7
	            // draws base + 1.
	            if (app.brk_hit_cnt[j] > 0)
		        {
                    uw = dam_ptn_tbl[app.brk_hit_atr[j]];
			        if (app.brk_hit_atr[j] == 1)
			        {
				        uw += app.brk_hit_cnt[j] & 1;
			        }
			        // Positions are offset by 30 to the cell centre, minus scroll, minus the table
			        // offset. Pattern 396 always uses row 5.
			        ux = app.brk_chr_x[j] + 30 - app.scr_x;
			        uy = app.brk_chr_y[j] + 30 - app.scr_y;
			        if (uw == 396)
			        {
				        ux -= dam_cen_tbl[5][0];
				        uy -= dam_cen_tbl[5][1];
			        }
			        else
			        {
				        ux -= dam_cen_tbl[app.gchr_dam_atb[j]][0];
				        uy -= dam_cen_tbl[app.gchr_dam_atb[j]][1];
			        }
			        draw_chr(app, 33, ux, uy, uw, uy);

			        if (app.scr_flg[KEY_DIR_24] == 0 || app.scr_flg[1212] != 0)     
			        {
				        // While a menu or magic selection is open, the count holds, so the mark
				        // stays on screen.
				        if (shared_data.mnuFlg == 0 && app.magSelFlg == 0)
				        {
					        app.brk_hit_cnt[j]--;
				        }
			        }
                }
	        }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);

            // アイテムの出現
            for (j = 0; j < 8; j++)
            {
                if (app.itemDspCnt[j] != 0)
                {
                    // Counts above 40 always draw; below that, only even counts draw, so the item
                    // blinks. Positions are stored times 16.
                    if (app.itemDspCnt[j] > 40 || ((app.itemDspCnt[j] & 1) == 0))
                    {
                        uw = (int)app.itemDspEfe[j];
                        draw_chr(app, 33, app.itemDspPosX[j] / 16 - app.scr_x, app.itemDspPosY[j] / 16 - app.scr_y, uw, app.itemDspPosY[j] / 16 - app.scr_y);
                    }
                }
            }
        }
        // This flush runs in both modes.
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);

        if (mode != 0)
        {
            // 上にだけ表示しておきたいキャラのみ表示するとき
            i = 0;
            // gctrl_char_disp resets gchr_up_disp_cnt to 0 at the start of each mode 0 pass.
            while (i < app.gchr_up_disp_cnt)
            {
                draw_chr_sub(app, app.gchr_up_disp_img[i], app.gchr_up_disp_x[i], app.gchr_up_disp_y[i], app.gchr_up_disp_pat[i], app.gchr_up_disp_pri[i], app.gchr_up_disp_alp[i], app.gchr_up_disp_zom[i]);
                i++;
            }
            // チェックポイント移動中の名前表示
            bos_war_item_ckpt_draw(app);
        }

    }

    //**************************************************************//**
    // チャーのパターンから幅・高さを取得
    //**************************************************************//**
    private int get_chr_ptn_size_w( int pat )
    {
        int        chr_siz_x;
        pat <<= 2;
	    // Width in pixels, the same as sizX in draw_chr_sub_sub.
	    chr_siz_x = (chr_ptn[pat + 2] * 2);
        return ( chr_siz_x );
    }
    private int get_chr_ptn_size_h( int pat )
    {
        int        chr_siz_y;
        pat <<= 2;
	    chr_siz_y = (chr_ptn[pat + 3] * 2);
        return ( chr_siz_y );
    }

    private int monster_shadow_disp_chk( GameLib app, int num )
    {
	    int		ret = 1;
        int        i;
        // The low 16 bits of gchr_stat_idx select the monster status. Bit 1 of status 13 turns the
        // shadow off.
        i = app.gchr_stat_idx[num] & 65535;
        if ( ( monster_status_get( app, i, 13 ) & 2 ) != 0 )	// 浮遊状態はやめる
        {
		    ret = 0;
        }
	    return( ret );
    }

    //***************************************************
    // 指定の２個が描いちゃいけないエリア内にいるかどうか
    // チェック
    // 戻り値 ：true（描き可；いる）false（描きなし；いない）
    //***************************************************
    bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod)
    {
        // With mod 0, characters 0 and 1 pass while scr_flg[KEY_DIR_3] is set, as do the acting
        // character and any character with flag 0x2000. A size of 0 or less falls back to 60 by
        // 60. Any other mod measures a shot.
        int i;
        int sizX, sizY;

        if (mod == 0)        // 座標
        {
            if ((num < 2 && app.scr_flg[KEY_DIR_3] != 0) || (app.ply_act_num == num) || ((app.gchr_flg[num] & 0x2000) != 0))
            {
                return true;
            }
            sizX = app.gchr_atr_size_x[num];
            sizY = app.gchr_atr_size_y[num];
            if (sizX <= 0)
            {
                sizX = sizY = 60;
            }
        }
        else                 // 玉
        {
            sizX = app.tama_size_x[num];
            sizY = app.tama_size_y[num];
        }
        // どちらかの画面にいるならＯＫ
        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            if (x + sizX > (app.v2_scr_x[i] - ofs - 60) &&
                x < (app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i]) &&
                y + sizY > (app.v2_scr_y[i] - ofs - 60) &&
                y < (app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i]))
            {
                return true;
            }
        }
        return false;
    }
}
