/*
 * Battle helpers on the shared game class: they draw the skill-target banner, split a damage value
 * into per-digit animation state and draw it rising, request attack effects and their delayed
 * sounds, revive a fallen combatant, choose which skills can be used and listed, push a raw damage
 * value through a long chain of modifiers, and fill placeholder tokens in name strings. State is
 * shared through app (GameLib) and shared_data. damage_bunkai_set fills btl_dam_moji, and
 * btl_kazu_ani_draw then advances it each frame. efe_snd_req_sound queues timed entries in
 * btl_skl_snd_req, which snd_req_sound_set counts down and plays. btl_skl_snd_req_end blocks a
 * repeat request until snd_req_sound_reset clears both tables; dam_sound_reset and dam_sound_set
 * drive req_dam_sound the same way.
 */
using UnityEngine;


public partial class gameSystem
{
    /// <summary>
    /// Japanese name table read by get_chr_name when japan is set, indexed by chr_no; get_chr_name
    /// only reaches it for chr_no 6 and up, and the result still passes through get_pname_chg.
    /// </summary>
    static string[] chr_name_tbl = { "アレン", "リナ", "カール", "ミア", "レオ", "ノラ", "セラ" };
    /// <summary>
    /// Non-Japanese counterpart of chr_name_tbl, read by get_chr_name with the same chr_no index
    /// when japan is false.
    /// </summary>
    static string[] e_chr_name_tbl = { "艾伦", "莉娜", "卡尔", "米娅", "雷欧", "诺拉", "塞拉" };
    /// <summary>
    /// Sound script per effect number, read by efe_snd_req_sound. A row whose first value is -1 has
    /// no sound. Otherwise a row is a run of (se, wait) pairs, or repeat groups written as se, -2,
    /// startWait, step, count.
    /// </summary>
    short[][] efe_snd_req_tbl;
    /// <summary>
    /// Draws a dark banner with fading edges, then a label for what the current skill hits. The
    /// label starts as a side word chosen by language and by whether btl_pha is 7. Under gravity it
    /// may replace the passed target code with one derived from the acting player's weapon. A
    /// target code that matches no branch leaves the banner without text.
    /// </summary>
    void skill_target_name_draw(GameLib app, int target)
    {
        // Horizontal text anchor, shifted by the screen scroll and display-size offsets so the
        // label follows the view.
        int px = -screen_ofx + 480 + disp_size_ofs;
        int py = 560;
        int dy = KEY_DIR_6;
        Color saveCol;
        string drawName;
        string name = string.Empty;
        int tilt = 1;

        py += dy;
        // req_col2 is saved here and put back after the fills, so whatever setColor(0) and the
        // fill calls leave there is undone before the text colour is set.
        saveCol = req_col2;
        setColor(0);
        // The solid centre spans x 280..680; the two gradients cover 140..280 and 680..820, so the
        // banner fades out on both sides.
        fillRect_half(280, 550, 400, 90, 70);
        fillRectGradationRGB(140, 550, 140, 90, 0, 0, 0, 70, 1);
        fillRectGradationRGB(680, 550, 140, 90, 0, 0, 70, 0, 1);
        req_col2 = saveCol;
        __setColor(app, 0xffffff);
        if (japan)
        {
            drawName = "味方";
        }
        else
        {
            drawName = "己方  ";
        }
        // In phase 7 the side word switches from the ally label to the enemy label; every later
        // branch appends to or replaces this word.
        if (app.btl_pha == 7/*7.戦闘相手フェイズ*/)
        {
            if (japan)
            {
                drawName = "敵";
            }
            else
            {
                drawName = "敌人   ";
            }
        }
        // Only applies when gravity is active and the first actor in the queue is a player (index
        // below btl_ply_max); enemy actors keep the passed target.
        if (app.btl_com_dat == 1/*1.グラビティ有効*/ && shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max)
        {
            // Reset first, so a player with none of the listed weapons falls into the
            // single-target branch.
            target = 0;
            if (chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 83/*83.グラビテイト・ロッドを装備している*/) != 0
                    || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 104/*104.グラビテイト・ランスを装備している*/) != 0)
            {
                target = 7;
            }
            else if (chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 107/*107.グラビテイト・ブーメランを装備し*/) != 0
                     || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 125/*125.グラビィテト・パラソルを装備し*/) != 0
                     || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 167/*167.グラビテイト・ソードを装備してい*/) != 0)
            {
                target = KEY_DIR_0;
            }
            else if (chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 123/*123.グラビテイト・スピアーを装備し*/) != 0
                     || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 146/*146.グラビティー・ナイフを装備してい*/) != 0)
            {
                target = 4;/*4.前列*/
            }
        }
        // Single-target codes show only the target's name and drop the side word, because name is
        // empty. In phase 6 the player character comes from scr_hensu[269 + selUse]; otherwise the
        // enemy at selUse + btl_ply_max is used, since enemies follow the players in the combatant
        // index.
        if (target == 0/*0.敵単体*/ || target == 5/*5.単体*/ || target == 1/*1.範囲対象*/)
        {
            if (app.btl_pha == 6/*6.味方発全体フェイズ*/)
            {
                drawName = string.Format("{0}{1}", name, get_chr_name(app, app.scr_hensu[269 + app.selUse]));
                drawString_sub(app, drawName, px, py, tilt);
            }
            else
            {
                drawName = name;
                drawName += emy_name_get(app, app.selUse + shared_data.btl_ply_max);
                drawString_sub(app, drawName, px, py, tilt);
            }
        }
        else if (target == KEY_DIR_0/*12.敵全体*/ || target == KEY_DIR_1/*13.範囲全体*/)
        {
            if (japan)
            {
                drawName += "全体";
            }
            else
            {
                drawName += "全体 ";
            }
            drawString_sub(app, drawName, px, py, tilt);
        }
        else if (target == 14/*14.敵味方全体(対象ＬＯＡＤ)*/ || target == KEY_DIR_3/*15.敵味方全体(対象ＰＯＷ)*/)
        {
            if (japan)
            {
                drawName = string.Format("{0}敵味方全体", name);
            }
            else
            {
                drawName = string.Format("{0}己方/敌方全体           ", name);
            }
            drawString_sub(app, drawName, px, py, tilt);
        }
        else if (target == 4/*4.前列*/ || target == 6/*6.前列*/)
        {
            if (japan)
            {
                drawName += "前列";
            }
            else
            {
                drawName += "   前排   ";
            }
            drawString_sub(app, drawName, px, py, tilt);
        }
        else if (target == 10/*10.横列*/ || target == 11/*11.横列*/)
        {
            if (japan)
            {
                drawName += "横列";
            }
            else
            {
                drawName += " 横排 ";
            }
            drawString_sub(app, drawName, px, py, tilt);
        }
        else if (target == 7/*7.縦列（GD用）*/ || target == 8/*8.縦列*/)
        {
            if (japan)
            {
                drawName += "縦列";
            }
            else
            {
                drawName += "  纵列  ";
            }
            drawString_sub(app, drawName, px, py, tilt);
        }
    }

    /// <summary>
    /// Splits |dam| into decimal digits, least significant first, into btl_dam_moji[idx][n] as
    /// {digit, frame, delay}, and returns the digit count. The first digit starts at frame 1 with
    /// no delay; digit n starts at frame 0 with delay n-1. Example: -305 writes [5,1,0], [0,0,0],
    /// [3,0,1] and returns 3. A dam of 0 writes nothing and returns 0.
    /// </summary>
    int damage_bunkai_set(GameLib app, int idx, int dam)
    {
        int fig, fign;
        fign = 0;
        // The sign is dropped; only the magnitude is shown.
        if (dam < 0)
        {
            dam *= -1;
        }
        while (dam != 0)
        {
            fig = dam % 10;
            dam /= 10;
            app.btl_dam_moji[idx][fign][0] = (sbyte) fig;
            app.btl_dam_moji[idx][fign][1] = 0;
            app.btl_dam_moji[idx][fign][2] = (sbyte)(fign - 1);
            if (fign == 0/*最初の1桁目の時*/)
            {
                app.btl_dam_moji[idx][fign][1] = 1;
                app.btl_dam_moji[idx][fign][2] = 0;
            }
            fign++;
        }
        return fign;
    }

    /// <summary>
    /// Counts the decimal digits of |num| the same way damage_bunkai_set does, so the two agree.
    /// For example, -4096 gives 4 and 0 gives 0.
    /// </summary>
    int kazu_keta_get(GameLib app, int num)
    {
        int keta = 0;
        if (num < 0)
        {
            num *= -1;
        }
        while (num != 0)
        {
            num /= 10;
            keta++;
        }
        return keta;
    }

    /// <summary>
    /// Draws the digits stored by damage_bunkai_set from right to left and advances each digit's
    /// frame and delay by one step per call. no[] maps a frame (0..14) to a vertical lift, and
    /// col_no[col] is the first pattern of colour set col, to which the digit value is added.
    /// </summary>
    void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
    {
        int fign;
        int fig;
        int up_place;
        int uptimer;
        sbyte[] no = { KEY_DIR_0/*12:A12*/, KEY_DIR_12/*24:A24*/, KEY_DIR_15/*27:A27*/, KEY_DIR_18/*30:A30*/, KEY_DIR_11/*23:A23*/, KEY_DIR_4/*16:A16*/, 8/*8:A8*/, 0/*0:A0*/, 3/*3:A3*/, 6/*6:A6*/, 2/*2:A2*/, 0/*0:A0*/, 1/*1:A1*/, 0/*0:A0*/, 0/*0:A0*/ };
        int[] col_no = { KEY_DIR_1/*13:OBJ(I23,PAT13)*/, KEY_DIR_27/*39:OBJ(I23,PAT39)*/, 0/*0:OBJ(I23,PAT0)*/, KEY_DIR_14/*26:OBJ(I23,PAT26)*/ };
        fign = 0;
        up_place = 0;
        uptimer = 1;
        // Moves the start right by half the total width so the number is centred on psX. With keta
        // = 3 the shift is exactly one digit pitch (KEY_DIR_20), and the rightmost digit is drawn
        // there.
        psX += (KEY_DIR_20/*32*/ * (keta - 1)) >> 1; //座標設定

        do
        {
            // Digits still on frame 0 get an extra offset that grows with each such digit in this
            // call: 0, then 1, then 3, then 7, because uptimer doubles each time.
            if (app.btl_dam_moji[idx][fign][1] == 0)
            {
                draw_ptn(app, col_no[col] + app.btl_dam_moji[idx][fign][0], psX - KEY_DIR_4/*16*/, psY - no[app.btl_dam_moji[idx][fign][1]] + up_place);
                up_place += uptimer;
                uptimer += uptimer;
            }
            else
            {
                draw_ptn(app, col_no[col] + app.btl_dam_moji[idx][fign][0], psX - KEY_DIR_4/*16*/, psY - no[app.btl_dam_moji[idx][fign][1]]);
            }
            // A digit's frame advances only while it is below 14 (the last no[] index), is not -1
            // (which freezes it), and its delay has run out. In the same call a positive delay is
            // counted down instead.
            if (app.btl_dam_moji[idx][fign][1] < 14 && app.btl_dam_moji[idx][fign][1] != -1 && app.btl_dam_moji[idx][fign][2] <= 0)
            {
                app.btl_dam_moji[idx][fign][1]++;
            }
            if (app.btl_dam_moji[idx][fign][2] > 0)
            {
                app.btl_dam_moji[idx][fign][2]--;
            }
            psX -= KEY_DIR_20/*32*/;
            // keta counts the digits still to draw. Because the loop is do-while, keta 0 still
            // draws one digit.
            if (keta != 0)
            {
                keta--;
            }
            fign++;
            // Hard limit of six digits per number, whatever keta says.
            if (fign == 6)
            {
                break;
            }
        } while (keta != 0);
    }

    /// <summary>
    /// With mode 0, copies the first KEY_DIR_6 values of monster row tag into row idx element by
    /// element, so the two rows stay separate arrays. Any other mode copies nothing.
    /// </summary>
    void monster_data_copy(GameLib app, int idx, int tag, int mode)
    {
        if (mode == 0)/*0:全てコピー*/
        {
            for (int i = 0; i < KEY_DIR_6/*18*/; i++)
            {
                app.monster_dat_tbl[idx][i] = app.monster_dat_tbl[tag][i];
            }
        }
    }

    /// <summary>
    /// Maps a battle area to a combatant index. Areas 4..9 are the six enemy slots read through
    /// area_emy_idx_tbl. An area below 4 that is also below btl_ply_max is its own player index, so
    /// a negative area is returned as is. Anything else returns btl_ply_max.
    /// </summary>
    int area_emy_idx_get(GameLib app, int area)
    {
        if (area >= 4 && area < 10)
        {
            return app.area_emy_idx_tbl[area - 4];
        }
        else if (area < 4 && area < shared_data.btl_ply_max)
        {
            return area;
        }
        return shared_data.btl_ply_max;
    }

    /// <summary>
    /// Returns 1 when the area holds a combatant. For areas 4 and up this is true when
    /// area_emy_idx_tbl has a value other than -1; every area below 4 reports 1.
    /// </summary>
    int area_chr_chk(GameLib app, int area, int mode)
    {
        int chr = 0;
        if (area >= 4)
        {
            if (app.area_emy_idx_tbl[area - 4] != -1)
            {
                chr = 1;
            }
            return chr;
        }
        return 1;
    }

    /// <summary>
    /// Requests the normal-attack effect at the target's position and returns the index of the last
    /// effect requested. tag_idx is one-based: tag_idx - 1 is the target combatant, and tag_idx
    /// itself is passed as the tag run when the effect ends. Branches that request several effects
    /// return only the last index.
    /// </summary>
    int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx)
    {
        int eff_idx = -1;
        int wep_type;
        int wait = 10;
        int eff_wait = 10;

        int[] pos = new int[3];
        efe_pos_set(app, tag_idx - 1, 0, pos);

        if (use_idx < shared_data.btl_ply_max)
        {
            // Players choose the effect from their weapon type through get_btl_atk_efe_no; their
            // timing is app.atk_btl_wait plus a fixed wait.
            wep_type = get_wep_type(app, app.scr_hensu[269 + use_idx], 0);
            eff_idx = effect_request(get_btl_atk_efe_no(app, wep_type), pos[0], pos[1], pos[2], tag_idx/*エフェクト終了時実行タグNo*/
                                     , app.atk_btl_wait + wait, btl_efe_size_get(app, tag_idx - 1)
                                     , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            // Character 0 gets a second effect, number 1, five ticks after the first.
            if (app.scr_hensu[269 + use_idx] == 0 /*0:リュオン*/)   /*なぎ払いを追加*/
            {
                eff_idx = effect_request(1, pos[0], pos[1], pos[2], tag_idx/*エフェクト終了時実行タグNo*/
                                     , app.atk_btl_wait + wait + 5, btl_efe_size_get(app, tag_idx - 1)
                                     , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
            }
        }
        else if (app.btl_chr_img_no[use_idx] == KEY_DIR_8/*20*/)     /*スケープドール*/
        {
            // For the enemy drawn with image KEY_DIR_8, an odd turn count or bit 8 of other_flg
            // gives the single effect 386 with sound 277. Otherwise three copies of effect 179 are
            // placed at fixed x positions with staggered waits, along with sound 278.
            if ((app.btl_chr_turn[use_idx] % 2) != 0/*ターン数が偶数*/ || (app.other_flg & 8) != 0)
            {
                eff_idx = effect_request(386/*386.モンスター単体攻撃（ダールボルン）*/, pos[0], pos[1], pos[2], tag_idx/*エフェクト終了時実行タグNo*/
                                         , eff_wait + 11, btl_efe_size_get(app, tag_idx - 1)
                                         , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
                efe_snd_req_sound(277/*277.ダールボルン攻撃*/, 0);
            }
            else
            {
                eff_idx = effect_request(179/*179:チャイル：巨体による攻撃*/, 0, 0, 250, tag_idx/*エフェクト終了時実行タグNo*/
                                         , eff_wait + KEY_DIR_8, btl_efe_size_get(app, tag_idx - 1)
                                         , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
                eff_idx = effect_request(179/*179:チャイル：巨体による攻撃*/, KEY_ALL_WORK_IDX, 0, 250, tag_idx/*エフェクト終了時実行タグNo*/
                                         , eff_wait + KEY_DIR_11, btl_efe_size_get(app, tag_idx - 1)
                                         , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
                eff_idx = effect_request(179/*179:チャイル：巨体による攻撃*/, -120, 0, 250, tag_idx/*エフェクト終了時実行タグNo*/
                                         , eff_wait + KEY_DIR_14, btl_efe_size_get(app, tag_idx - 1)
                                         , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
                efe_snd_req_sound(278/*278.チャイルド攻撃*/, 0);
            }
        }
        else
        {
            // Every other enemy uses the generic effect 8 with the base wait of 10.
            eff_idx = effect_request(8/*8.キャラ単体攻撃*/, pos[0], pos[1], pos[2], tag_idx/*エフェクト終了時実行タグNo*/
                                     , eff_wait, btl_efe_size_get(app, tag_idx - 1)
                                     , tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1));
        }
        return eff_idx;
    }

    /// <summary>
    /// Converts the value passed as ply (btl_nor_atk_efe_set passes a weapon type) into an attack
    /// effect number through atk_no_tbl. Values at or above btl_ply_max fall back to 8.
    /// </summary>
    int get_btl_atk_efe_no(GameLib app, int ply)
    {
        int atk_no = 8;/*8:班員共通*/
        short[] atk_no_tbl = { 0/*0:リュオン*/, 2/*2:エッジ*/, 4/*4:ソフィア*/, 5/*5:カルナス*/, 6/*6:グリミス*/, 1/*1:レナ*/ };
        if (ply < shared_data.btl_ply_max)
        {
            if (ply >= shared_data.btl_ply_max)
            {
                atk_no = 8;/*8:班員共通*/
            }
            else
            {
                atk_no = atk_no_tbl[ply];
            }
        }
        return atk_no;
    }

    /// <summary>
    /// Clears all 180 damage-sound timers to -1 (idle) and resets snd_set_idx_max; run it before
    /// timers are loaded.
    /// </summary>
    void dam_sound_reset(GameLib app)
    {
        int i;
        for (i = 0; i < 180/*180*/; i++)
        {
            shared_data.req_dam_sound[i] = -1;
        }
        app.snd_set_idx_max = 0;
    }

    /// <summary>
    /// Called once per tick. Each timer at 0 or above is decremented, and the sound plays on the
    /// call where it reads 0; after that it reaches -1 and goes idle. A timer loaded with 2 plays
    /// on the third call. Several timers reaching 0 together each request the sound.
    /// </summary>
    void dam_sound_set(GameLib app)
    {
        int i;
        for (i = 0; i < 180/*180*/; i++)
        {
            if (shared_data.req_dam_sound[i] >= 0)
            {
                if (shared_data.req_dam_sound[i] == 0)
                {
                    snd_req_sub(app, KEY_DIR_14/*26*/, 1);
                }
                shared_data.req_dam_sound[i]--;
            }
        }
    }

    /// <summary>
    /// Empties all 50 queued-sound slots and all 50 already-requested records, which lets
    /// efe_snd_req_sound queue any effect's sounds again.
    /// </summary>
    void snd_req_sound_reset()
    {
        int i;
        int i2;
        for (i = 0; i < KEY_DIR_ANA_ALL/*50*/; i++)
        {
            for (i2 = 0; i2 < 2; i2++)
            {
                shared_data.btl_skl_snd_req[i][i2] = -1;
            }
            shared_data.btl_skl_snd_req_end[i][0] = -1;
            shared_data.btl_skl_snd_req_end[i][1] = -1;
        }
    }

    /// <summary>
    /// Returns 1 if this exact (no, wait) pair was already queued since the last reset, otherwise
    /// 0; efe_snd_req_sound uses it to avoid queueing twice.
    /// </summary>
    int efe_snd_req_end_chk(int no, int wait)
    {
        int i;
        int ret = 0;
        for (i = 0; i < KEY_DIR_ANA_ALL/*50*/; i++)
        {
            if (shared_data.btl_skl_snd_req_end[i][0] == no && shared_data.btl_skl_snd_req_end[i][1] == wait)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Records the pair in the first free slot. When all 50 slots are taken, the pair is not
    /// recorded.
    /// </summary>
    void efe_snd_req_end_set(int no, int wait)
    {
        int i;
        for (i = 0; i < KEY_DIR_ANA_ALL/*50*/; i++)
        {
            if (shared_data.btl_skl_snd_req_end[i][0] == -1)
            {
                shared_data.btl_skl_snd_req_end[i][0] = (short) no;
                shared_data.btl_skl_snd_req_end[i][1] = (short) wait;
                break;
            }
        }
    }

    /// <summary>
    /// Queues the sound script of row no once per (no, skl_wait) pair; skl_wait serves only as part
    /// of that key and is not added to the waits. Each entry takes the first free of the 50 slots,
    /// and entries are dropped when none is free. Example: the row {10,5, 11,-2,0,4,3} queues
    /// (10,5), then (11,0), (11,4) and (11,8).
    /// </summary>
    void efe_snd_req_sound(int no, int skl_wait)
    {
        int idx;
        int num;
        int cnt;
        int se;
        short snd_wait;
        int i;
        if (efe_snd_req_tbl[no][0] != -1 && efe_snd_req_end_chk(no, skl_wait) == 0)
        {
            int j = efe_snd_req_tbl[no].Length;
            i = 0;
            for (; i < j; i++)
            {
                se = efe_snd_req_tbl[no][i];
                // i now points at the value after se: either its wait, or -2, which starts a
                // repeat group.
                i++;
                if (efe_snd_req_tbl[no][i] == -2)
                {
                    // In a group, i points at the start wait, i+1 at the step added after each
                    // copy, and i+2 at the copy count.
                    i++;
                    num = efe_snd_req_tbl[no][i + 2];
                    snd_wait = (short) efe_snd_req_tbl[no][i];
                    for (cnt = 0; cnt < num; cnt++)
                    {
                        idx = 0;
                        for (; idx < KEY_DIR_ANA_ALL/*50*/; idx++)
                        {
                            if (shared_data.btl_skl_snd_req[idx][0] == -1)
                            {
                                shared_data.btl_skl_snd_req[idx][0] = (short) se;
                                shared_data.btl_skl_snd_req[idx][1] = (short) snd_wait;
                                snd_wait += (short) efe_snd_req_tbl[no][i + 1];
                                break;
                            }
                        }
                    }
                    // Skips past step and count; the loop's i++ then lands on the next se.
                    i += 2;
                }
                else
                {
                    idx = 0;
                    for (; idx < KEY_DIR_ANA_ALL/*50*/; idx++)
                    {
                        if (shared_data.btl_skl_snd_req[idx][0] == -1)
                        {
                            shared_data.btl_skl_snd_req[idx][0] = (short) se;
                            shared_data.btl_skl_snd_req[idx][1] = efe_snd_req_tbl[no][i];
                            break;
                        }
                    }
                }
            }
            // Marked as done even if some entries found no free slot, so a later call with the
            // same pair queues nothing.
            efe_snd_req_end_set(no, skl_wait);
        }
    }

    /// <summary>
    /// Per-tick player for the skill-sound queue. A nonzero wait is counted down; at 0 the sound is
    /// requested and the slot freed, so an entry with wait w plays on call w+1.
    /// </summary>
    void snd_req_sound_set(GameLib app)
    {
        int i;
        for (i = 0; i < KEY_DIR_ANA_ALL/*50*/; i++)
        {
            if (shared_data.btl_skl_snd_req[i][0] != -1)
            {
                if (shared_data.btl_skl_snd_req[i][1] != 0)
                {
                    shared_data.btl_skl_snd_req[i][1]--;
                }
                else
                {
                    snd_req_sub(app, shared_data.btl_skl_snd_req[i][0], 1);
                    shared_data.btl_skl_snd_req[i][0] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Brings combatant idx back to life. dat &gt; 0 sets HP to that percent of max, so max 5000
    /// with dat 25 gives 1250. dat &lt;= 0 sets 12000, capped at max. The method then clears
    /// status, keeps only the btl_chr_flg2 bits in 88081408, and appends idx to the live section of
    /// the action queue.
    /// </summary>
    void revival_set(GameLib app, int idx, int dat)
    {
        if (dat > 0)
        {
            app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
        }
        else
        {
            app.btl_chr_hp[idx] = 12000/*固定で 12000*/;
            if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
            {
                app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
            }
        }
        app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 88081408;
        app.btl_chr_flg3[idx] = 0;
        app.btl_chr_stat[idx] = 0;
        // Uses the live count before the decrement below: with btl_chr_max 8 and btl_chr_death 3,
        // the wait becomes btl_act_stn_time * 5.
        app.btl_act_que_time_cnt[idx] = (short) (app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death));
        app.btl_chr_death--;

        // After the decrement this is the last slot of the live section. In the example above,
        // death becomes 2 and the slot is 8 - 2 - 1 = 5, right after the five combatants already
        // alive.
        shared_data.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short) idx;

        if (idx < shared_data.btl_ply_max) //味方
        {
            // A combatant left turned around is rotated 180 degrees about y and its facing is
            // reset. Players use object number = character number; enemies use object 8 + enemy
            // slot.
            if (app.btl_chr_vector[idx] != 0)
            {
                app.btl_chr_vector[idx] = 0;
                M_postRotate2(0 + app.scr_hensu[269 + idx], 0.0f, 180.0f, 0.0f);
            }
            int chr = app.scr_hensu[269 + idx];
            // The restored HP is also written to the character's script variable at 394 + chr.
            app.scr_hensu[394 + chr] = (short) app.btl_chr_hp[idx];
            btl_animation_req(chr,  14,  0.05f,  1);
            btl_animation_req(chr, 1, 0.0f, 2);
            obj_ani_end_set(app, KEY_DIR_3/*15*/, 0 + chr, 5);
            app.btl_ply_death--;
        }
        else//敵
        {
            if (app.btl_chr_vector[idx] != 0)
            {
                app.btl_chr_vector[idx] = 0;
                M_postRotate2(8 + idx - shared_data.btl_ply_max, 0.0f, 180.0f, 0.0f);
            }
            // Enemies count again as present monsters. Their death-turn counter is reset, their
            // attribute is restored from column 10 of their monster data, and they are counted in
            // the front row (btl_chr_pos 0) or back row.
            app.btl_mst_max++;
            app.btl_chr_death_turn[idx - shared_data.btl_ply_max] = 0;
            app.btl_mst_zoku[idx - shared_data.btl_ply_max] = (sbyte) app.monster_dat_tbl[idx - shared_data.btl_ply_max][10];
            if (shared_data.btl_chr_pos[idx] == 0)
            {
                app.forward_cnt++;
            }
            else
            {
                app.back_cnt++;
            }
        }

        //to set addition 'btl_act_que_tbl_back[ ]
        app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short) idx;

        // Runs last, after HP, flags and both queue tables already hold the revived combatant.
        jskill_chk(app, idx);
    }

    /// <summary>
    /// Returns 0 when the skill may be used and 1 when it may not. A forced selection
    /// (btl_skl_use_select not -1) rejects every other skill. Mode 1 checks SP only. Otherwise
    /// skills 94 and up are rejected, then SP is checked, and mode 0 also requires skill type 9 or
    /// 11. The cost comes from ace_shouhi_sp_get using the character's position index and the
    /// skill's base cost in column 0.
    /// </summary>
    int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode)
    {
        int shouhi_sp;
        int ret = 0;

        if (app.btl_skl_use_select != -1 && app.btl_skl_use_select != skill_no)
        {
            return 1;
        }

        if (ret == 0)
        {
            if (mode == 1)/*1.非戦闘系スキル*/
            {
                shouhi_sp = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no);
                if (sp < shouhi_sp)
                {
                    ret = 1;
                }
            }
            else if (skill_no >= 94)
            {
                ret = 1;/*94:キーアイテムスキル */
            }
            else if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no))
            {
                ret = 1;/*SP不足*/
            }
            if (ret == 0 && mode == 0/*0.戦闘系スキル*/ && skill_data_tbl[skill_no][2] != 9/*9.非戦闘可能で戦闘時の効果をもつスキル*/ && skill_data_tbl[skill_no][2] != 11/*11.SP回復など使用後消費系(MP早く回復しないと使えないスキルがなくなるため)*/)
            {
                ret = 1;/*範囲外*/
            }
        }
        return ret;
    }

    /// <summary>
    /// Fills have_item_list with the numbers of the skills chr owns that pass the mode filter.
    /// Ownership is bit idx2+1 of the bit field starting at scr_hensu[602 + chr*KEY_DIR_3]. Groups
    /// 0..2 are scanned only when their bit is set in zoku; group 3 is always scanned. A chr below
    /// 0 leaves the list empty.
    /// </summary>
    void use_skill_list_set(GameLib app, int zoku, int chr, int mode)
    {
        int idx;
        int idx2;
        int wk_idx;
        int wk_max;
        int[] zoku_begin = { 0, KEY_DIR_10/*22*/, KEY_DIR_SC_UP/*44*/, 66, 94/*94.キーアイテムスキル*/, 107, KEY_ALL_WORK_IDX/*120*/, 133, 146, 159 };
        int[] zoku_max = { KEY_DIR_10/*22*/, KEY_DIR_10/*22*/, KEY_DIR_10/*22*/, KEY_DIR_16/*28*/, KEY_DIR_1/*13*/, KEY_DIR_1/*13*/, KEY_DIR_1/*13*/, KEY_DIR_1/*13*/, KEY_DIR_1/*13*/, KEY_DIR_1/*13*/ };
        int[] bag_pos = { 896, 904, 912 };
        // Usable count per group; group 3 is fixed at 99, so its skills pass any use-count
        // requirement up to 99.
        int[] bag_cnt = { 0, 0, 0, 99 };

        // Reset first, so a rejected chr or no matches leaves an empty list and stale entries are
        // never counted.
        app.have_item_list_max = 0;
        if (chr >= 0/*他のキャラに使うのは無いのでチェック*/)
        {
            if (mode <= 2/*0, 1, 2*/)
            {
                // The second and third of the character's three slots at 872 + chr*3 name a group
                // (0..2) unless they are -1. That group's count is read from bag_pos[group] + chr,
                // capped at scr_hensu[450 + chr], then raised by one. For example, a stored 5 with
                // a cap of 3 becomes 4.
                if (app.scr_hensu[873 + chr * 3] != -1)
                {
                    bag_cnt[app.scr_hensu[873 + chr * 3]] = app.scr_hensu[bag_pos[app.scr_hensu[873 + chr * 3]] + chr];
                    if (bag_cnt[app.scr_hensu[873 + chr * 3]] > app.scr_hensu[450/*450.HP*/ + chr])
                    {
                        bag_cnt[app.scr_hensu[873 + chr * 3]] = app.scr_hensu[450/*450.HP*/ + chr];
                    }
                    bag_cnt[app.scr_hensu[873 + chr * 3]]++;
                }
                if (app.scr_hensu[874 + chr * 3] != -1)
                {
                    bag_cnt[app.scr_hensu[874 + chr * 3]] = app.scr_hensu[bag_pos[app.scr_hensu[874 + chr * 3]] + chr];
                    if (bag_cnt[app.scr_hensu[874 + chr * 3]] > app.scr_hensu[450/*450.HP*/ + chr])
                    {
                        bag_cnt[app.scr_hensu[874 + chr * 3]] = app.scr_hensu[450/*450.HP*/ + chr];
                    }
                    bag_cnt[app.scr_hensu[874 + chr * 3]]++;
                }
                // The first slot is written last, without the -1 check or the cap, so it overrides
                // a group also named by the other two slots.
                bag_cnt[app.scr_hensu[872 + chr * 3]] = app.scr_hensu[bag_pos[app.scr_hensu[872 + chr * 3]] + chr] + 1;
                for (idx = 0; idx < 4; idx++)
                {
                    if (idx == 3 || (zoku & (1 << idx)) != 0)
                    {
                        wk_idx = zoku_begin[idx];
                        wk_max = wk_idx + zoku_max[idx];
                        for (idx2 = wk_idx; idx2 < wk_max; idx2++)
                        {
                            if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_3, KEY_DIR_3, idx2 + 1) != 0)
                            {
                                // A skill is listed only if its group's count is at least its use
                                // count in column 6. Mode 2 then takes every skill, mode 1 takes
                                // types below 11, and mode 0 takes types 9 or 11 whose column 8 is
                                // not KEY_DIR_5.
                                if (bag_cnt[idx] >= skill_data_tbl[idx2][6]/*6.使用回数*/)
                                {
                                    if (mode == 2
                                            || (mode == 1 && skill_data_tbl[idx2][2]/*スキルタイプ*/ < 11)
                                            || (mode == 0 && (skill_data_tbl[idx2][2] == 9 || skill_data_tbl[idx2][2] == 11) && skill_data_tbl[idx2][8] != KEY_DIR_5))
                                    {
                                        /*もっているスキル*/
                                        app.have_item_list[app.have_item_list_max++] = (short) idx2;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else/*mode=3*/
            {
                // Mode 3 lists every owned skill from 94 to 171 with no count or type check.
                for (idx2 = 94; idx2 < 172; idx2++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_3, KEY_DIR_3, idx2 + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short) idx2;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies every damage modifier in a fixed order to dam and returns the result. Each step
    /// works on the running value with integer truncation, so reordering steps changes results.
    /// Mode 0 is physical and mode 1 magical; later steps apply to both. Attacker-side bonuses
    /// apply only when bcombo_num_idx &lt;= 1. skillIdxSta selects the skill row whose columns 2,
    /// 3, 8 and 9 switch special cases.
    /// </summary>
    int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode)
    {
        if (mode == 0)//物理
        {
            if (app.bcombo_num_idx <= 1)/*先頭または単体*/
            {
                if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) != 0)
                {
                    if ((app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) > 0)
                    {
                        // A positive total counts the first strength bonus twice: add_str 10 and
                        // add_str2 5 give +25%, so 200 becomes 250. A negative total is applied as
                        // a plain sum.
                        dam += dam * ((app.btl_chr_add_str[use_idx] << 1) + app.btl_chr_add_str2[use_idx]) / 100;
                    }
                    else
                    {
                        dam += dam * (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) / 100;
                    }
                }
                if ((app.btl_chr_flg2[use_idx] & 33554432/*27.混乱*/) != 0)
                {
                    dam /= 2;
                }
            }

            // Skills with column 8 equal to 174 ignore the target's defence bonus, but a negative
            // defence total still applies and raises damage.
            if (skill_data_tbl[app.skillIdxSta][8] != 174/*174.効果無効スキル反射(物理：攻撃側)正*/ || ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) < 0))
            {
                if ((app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) != 0)
                {
                    dam -= dam * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) / 100;
                }
            }

            // The same flag bit halves damage when the attacker has it and doubles it when the
            // target has it.
            if ((app.btl_chr_flg2[target_idx] & 33554432/*27.混乱*/) != 0)
            {
                dam <<= 1;
            }

            //個別
            if (app.btl_com_dat == 1/*1.グラビティ有効*/)
            {
                if (ace_soubi_chk(app, target_idx, 300) != 0)
                {
                    dam += dam / 2;
                }
            }
        }
        else if (mode == 1)//魔法
        {
            if (app.bcombo_num_idx <= 1/*先頭または単体*/ && (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) != 0)
            {
                if ((app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) > 0)
                {
                    dam += dam * ((app.btl_chr_add_mnd[use_idx] << 1) + app.btl_chr_add_mnd2[use_idx]) / 100;
                }
                else
                {
                    dam += dam * (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) / 100;
                }
            }
            if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0)
            {
                if (skill_data_tbl[app.skillIdxSta][8] != 220/*220.効果無効スキル反射(魔法：攻撃側)*/ || ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0))
                {
                    // A negative magic-defence total counts the first bonus twice, so add_mdef -10
                    // raises damage by 20%; a positive total is a plain percentage cut.
                    if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0)
                    {
                        dam -= dam * ((app.btl_chr_add_mdef[target_idx] << 1) + app.btl_chr_add_mdef2[target_idx]) / 100;
                    }
                    else
                    {
                        dam -= dam * (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) / 100;
                    }
                }
            }
        }

        if (target_idx >= shared_data.btl_ply_max/*対象が敵側*/)
        {
            if ((mode == 0) && ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_MOVE_END/*進行不能*/) != 0) && ((app.btl_chr_flg2[target_idx] & 0x80000000) == 0))
            {
                // Subtracting dam >> 1 keeps the odd remainder, so 101 becomes 51.
                dam -= (dam >> 1);
            }
            if (((app.monster_dat_tbl[target_idx - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_MOVE_END/*進行不能*/) != 0) && skill_data_tbl[app.skillIdxSta][8] == 219/*クリティカル成功*/)
            {
                dam = (dam * 150) / 100;
            }
        }

        if (skill_data_tbl[app.skillIdxSta][9] == 179/*179.倍率設定*/)
        {
            // Column 9 equal to 179 makes the value in column KEY_DIR_0 a percentage multiplier,
            // so 150 means x1.5.
            dam = dam * skill_data_tbl[app.skillIdxSta][KEY_DIR_0] / 100;
        }

        if (app.bcombo_num_idx <= 1/*先頭または単体*/)
        {
            //ボタン攻撃
            if ((app.btl_chr_flg2[use_idx] & 2048) != 0)
            {
                dam += dam * 30/*30.*/ / 100;
            }

            if ((app.btl_chr_flg2[use_idx] & SYS_KEY_BUTTON_ON/*ボタンON*/) != 0)
            {
                dam += dam;
            }
        }

        if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_ON/*ボタンON*/) != 0)
        {
            dam += dam;
        }

        if (app.bcombo_num_idx <= 1/*先頭または単体*/ && (app.btl_chr_flg2[use_idx] & 1048576/*22.ビックポルヂェイス*/) != 0)
        {
            // dam += dam * 3 quadruples damage; the attacker's bit counts only for a lead or solo
            // hit, while the target's bit always counts.
            dam += dam * 3;
        }

        if ((app.btl_chr_flg2[target_idx] & 1048576/*22.ビックポルヂェイス*/) != 0)
        {
            dam += dam * 3;
        }

        if (app.bcombo_num_idx <= 1/*先頭または単体*/)
        {
            if ((app.btl_chr_stat[use_idx] & 16384/*14.テッカマンかにせんちょー*/) != 0)
            {
                dam += dam * 30/*30.*/ / 100;
            }
            else if ((app.btl_chr_stat[use_idx] & 256/*8.仲魔攻撃*/) != 0)
            {
                dam -= (dam >> 2);
            }
        }

        if ((app.btl_chr_stat[target_idx] & 16384/*14.テッカマンかにせんちょー*/) != 0)
        {
            dam += dam * 30/*30.*/ / 100;
        }

        // Only cross-side hits, player on enemy or enemy on player, double against a target whose
        // facing flag is set.
        if (target_idx < shared_data.btl_ply_max && use_idx >= shared_data.btl_ply_max
                || target_idx >= shared_data.btl_ply_max && use_idx < shared_data.btl_ply_max)
        {
            if (app.btl_chr_vector[target_idx] != 0)
            {
                dam <<= 1;/*食切り*/
            }
        }

        if (app.nakama_kougeki_flg)
        {
            dam >>= 1;
        }

        if (app.skl_combo_num > 0)
        {
            // Adds 10% per full five combo hits: skl_combo_num 12 gives 12 / 5 = 2, so 500 becomes
            // 600.
            dam += (dam * (app.skl_combo_num / 5)) / 10;
        }

        if (app.btl_com_dat == 9/*9.ライトアイ(味方へのダメージは半分)*/ || app.btl_com_dat == 2/*2.光と闇(2回行動で１回目ソフィア、2回目リュオンを狙う)*/)
        {
            if ((app.btl_chr_flg2[target_idx] & 131072) != 0)
            {
                dam >>= 1;
            }
            if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg)
            {
                dam >>= 1;
            }
        }

        // Halves damage against the back row (btl_chr_pos not 0) when either column 8 or column 9
        // is 189.
        if (skill_data_tbl[app.skillIdxSta][8] == 189/*189.後列半減の指定*/ || skill_data_tbl[app.skillIdxSta][9] == 189/*189.後列半減の指定*/)
        {
            if (shared_data.btl_chr_pos[target_idx] != 0)
            {
                dam >>= 1;
            }
        }

        if (app.bcombo_num_idx <= 1/*先頭または単体*/ && (app.btl_chr_flg[use_idx] & 8388608) != 0 && shared_data.btl_act_que_tbl[0] == use_idx)
        {
            dam += dam;
        }

        if (chr_wep_chk(app, use_idx, 165/*165.グラビテイトナックルを*/) != 0)
        {
            dam *= 4;
        }

        if (chr_amr_chk(app, use_idx, 197/*197.ピアス装備している*/) != 0 || chr_amr_chk(app, target_idx, 197/*197.ピアス装備している*/) != 0)
        {
            dam += dam * 3 / 10;
        }
        if (ace_soubi_chk(app, use_idx, 296) != 0)
        {
            dam <<= 1;
        }
        if (app.bcombo_ply_flg)
        {
            dam = dam * 8 / 10;
            // Player combos first cut damage to 80%, then multiply by one plus the number of
            // equipped 297 accessories. With one accessory the total is x1.6 of the incoming
            // value.
            dam += dam * (ace_soubi_chk(app, use_idx, 297) + sub_all_ace_soubi_chk(app, 297));
        }

        // Formation 5 adds 20% to player attacks; otherwise formation 6 cuts damage taken by
        // players by 10%.
        if (use_idx < shared_data.btl_ply_max && app.btl_jinkei_type == 5)
        {
            dam += dam / 5;
        }
        else if (target_idx < shared_data.btl_ply_max && app.btl_jinkei_type == 6)
        {
            dam -= dam / 10;
        }

        // Hit-order decay for multi-target and attack-magic skills is skipped when column 8 or 9
        // is 187. app.dam_req_num carries the count of hits already dealt across calls, and some
        // cases increment it here.
        if (skill_data_tbl[app.skillIdxSta][8] != 187/*187.回数によりダメージ減衰無し*/ && skill_data_tbl[app.skillIdxSta][9] != 187/*187.回数によりダメージ減衰無し*/)
        {//プラチナフレア専用の減衰を処理しない
            if (skill_data_tbl[app.skillIdxSta][3]/*範囲*/ == KEY_DIR_1/*13.範囲全体*/ || skill_data_tbl[app.skillIdxSta][3]/*範囲*/ == KEY_DIR_3/*15.敵味方全体*/ || skill_data_tbl[app.skillIdxSta][3]/*範囲*/ == 11/*11.横列*/ || skill_data_tbl[app.skillIdxSta][3]/*範囲*/ == 6/*6.前列*/ || skill_data_tbl[app.skillIdxSta][2]/*分類*/ == 1/*1.攻撃魔法*/)
            {
                if (skill_data_tbl[app.skillIdxSta][9] == 192/*192.クアトロ・オブ・ブレードとトゥリナ・オブ・ソーサリー*/)
                {
                    // Divides by the hit number: the first target takes full damage, the second
                    // half, the third a third.
                    dam /= app.dam_req_num + 1;
                    app.dam_req_num++;
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == 226/*226.TTT回数増加付き*/)
                {
                    // Adds half damage per hit beyond the first without incrementing the count:
                    // with dam_req_num 3 the result is dam + dam, and with 0 it is dam - dam/2.
                    dam += (dam >> 1) * (app.dam_req_num - 1);
                }
                else
                {
                    // Cuts 5% per earlier hit, so the fifth hit (count 4) loses 20%. For column 9
                    // value 197, and for attack magic with range 7, the count advances only when
                    // the target equals dam_req_idx.
                    dam -= dam * (app.dam_req_num * 5) / 100;
                    if (skill_data_tbl[app.skillIdxSta][9] == 197/*197.グリミシルド専用攻撃*/ || (skill_data_tbl[app.skillIdxSta][2]/*分類*/ == 1/*1.攻撃魔法*/ && skill_data_tbl[app.skillIdxSta][3]/*範囲*/ == 7))
                    {
                        if (app.dam_req_idx == target_idx)
                        {
                            app.dam_req_num++;
                        }
                    }
                    else
                    {
                        app.dam_req_num++;
                    }
                }
            }
            else if (skill_data_tbl[app.skillIdxSta][8] == 214/*214.縦列の距離に対し範囲減衰あり*/)
            {
                // Scales by column distance from the first target, using (area - 4) % 3 for each.
                // With the target in area 9 (column 2) and top_tag_idx in area 4 (column 0),
                // damage drops 10%; a negative distance raises it.
                dam -= dam * (((shared_data.btl_chr_area[target_idx] - 4) % 3 - (shared_data.btl_chr_area[(int)app.top_tag_idx] - 4) % 3) * 5) / 100;
            }
        }
        return dam;
    }

    string get_pname_chg(GameLib app, string name)
    {
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
        string name2 = string.Empty;
        string nameSub;
        int wk = -1;

        if (name != string.Empty)
        {
            int i;
            int iwk1 = name.Length;
            for (i = 0; i < iwk1; i++)
            {
                nameSub = name.Substring(i, 1);
                if (nameSub == "%")
                {
                    i++;
                    switch (name[i])
                    {
                        case 'P':
                            i++;
                            wk = int.Parse(name.Substring(i, 1));
                            // A %P digit of 4 or more consumes the digit and emits just "%", so
                            // "%P7" becomes "%".
                            if (wk < 4)
                            {
                                if (wk == 3 && party_col_chg_chk(app, 1))	//リュオン(旅人)
                                {
                                    wk = 6;	//リュオン(モブ)
                                }
                                nameSub = app.ply_name_tbl[wk];
                            }
                            break;
                        case 'I':
                            i++;
                            wk = int.Parse(name.Substring(i, 1));
                            if (wk < app.player_max)
                            {
                                wk = app.scr_hensu[269 + wk];
                                nameSub = app.ply_name_tbl[wk];
                            }
                            break;
                        default:
                            // Any other letter after % is stepped back onto, so it is copied
                            // normally and the "%" is kept: "100%!" stays "100%!".
                            i--;
                            break;
                    }
                }
                strBuilder.Append(nameSub);
            }
            name2 = strBuilder.ToString();
        }
        return name2;
    }

    /// <summary>
    /// Names below 6 come straight from ply_name_tbl, with 3 swapped to 6 under the same party
    /// check as get_pname_chg. Higher numbers come from the language's local table and pass through
    /// get_pname_chg.
    /// </summary>
    string get_chr_name(GameLib app, int chr_no)		/*0:リュオン .. 51:ブーストビートル*/
    {
        if (chr_no < 6)
        {
            if (chr_no == 3 && party_col_chg_chk(app, 1))	//リュオン(旅人)
            {
                chr_no = 6;	//リュオン(モブ)
            }
            return app.ply_name_tbl[chr_no];
        }

        string name;
        if (japan)
        {
            name = get_pname_chg(app, chr_name_tbl[chr_no]);
        }
        else
        {
            name = get_pname_chg(app, e_chr_name_tbl[chr_no]);
        }
        return name;
    }

    /// <summary>
    /// Returns name unchanged; no substitution is done.
    /// </summary>
    string get_quest_setumei_chg(GameLib app, string name)
    {
        return name;	/*Warning対策*/
    }

    /// <summary>
    /// Tutorial variant of get_pname_chg: &amp;P followed by one digit d becomes ply_name_tbl[d]
    /// only when title_jump is 0, d &lt;= scr_hensu[KEY_DIR_19] and d &lt; 4. Every other case
    /// becomes a three-question-mark placeholder, full-width for Japanese and ASCII otherwise.
    /// </summary>
    string get_tut_pname_chg(GameLib app, string name)
    {
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
        string name2 = string.Empty;
        string nameSub;
        int wk = 0;

        if (name != string.Empty)
        {
            int i;
            int iwk1 = name.Length;
            for (i = 0; i < iwk1; i++)
            {
                nameSub = name.Substring(i, 1);
                if (nameSub == "&")
                {
                    i++;
                    // When & is followed by anything other than P, that character is still
                    // consumed, and the last parsed digit (0 before any) decides the replacement.
                    if (name[i] == 'P')
                    {
                        i++;
                        wk = int.Parse(name.Substring(i, 1));
                    }
                    if (app.title_jump == 0 && wk <= app.scr_hensu[KEY_DIR_19 /*31*/])
                    {
                        if (wk < 4)
                        {
                            nameSub = app.ply_name_tbl[wk];
                        }
                        else
                        {
                            if (japan)
                            {
                                nameSub = "？？？";
                            }
                            else
                            {
                                nameSub = "???";
                            }
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            nameSub = "？？？";
                        }
                        else
                        {
                            nameSub = "???";
                        }
                    }
                }
                strBuilder.Append(nameSub);
            }
            name2 = strBuilder.ToString();
        }
        return name2;
    }

    void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
    {
    }
}
