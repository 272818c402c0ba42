/*
 * Battle presentation and setup helpers for the partial gameSystem class. Per-skill tables pick
 * hit effects and damage-sound timings, and a list marks skills whose timings are not queued.
 * plu_hit_dam_set splits a hit into several and applies it to damage, overkill and combo counters
 * on app. Both skill_draw_dam_wait_get and plu_hit_dam_set write frame times into
 * shared_data.req_dam_sound and raise app.snd_set_idx_max, and both queue only when
 * sys_save[KEY_DIR_10] is 1 and auto battle is off. The rest allocates the inner rows of jagged
 * arrays on app, shared_data and this class, sets SndDrv volumes and music, and draws window
 * frames from bits of a mode value.
 */
using UnityEngine;
using Slb;

public partial class gameSystem {
    /// <summary>
    /// Requests the hit effect for the skill in app.skillIdxSta on target tag. Nothing happens in
    /// auto battle or unless sys_save[KEY_DIR_10] is 1. The effect id, its lead time and its
    /// variant count come from the first table row whose first column matches the skill. The new
    /// effect's index goes to app.battle_efe_idx. With no matching row no request is made and
    /// battle_efe_idx keeps its old value.
    /// </summary>
    void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num) {
        if (app.btl_auto_flg == false) {
            if (shared_data.sys_save[KEY_DIR_10] == 1) {
                // Each row holds the skill number, base effect id, frames subtracted from wait,
                // and a variant count. Only the row for skill 97 has a fifth column: the first id
                // of its alternate effects.
                short[][] efe_set_tbl = {
                    /* skl_no, efe_no , wait, rand_num, efe_no */
                    new short[] { 4, 360, 60, 1 },
                    new short[] { KEY_DIR_1, KEY_DIR_15, KEY_DIR_3, 1 },
                    new short[] { KEY_DIR_23, KEY_DIR_25, KEY_DIR_13, 1 },
                    new short[] { 78, KEY_ALL_WORK_IDX, 0, 1 },
                    new short[] { 82, 159, 5, 1 },
                    new short[] { 91, 59, KEY_DIR_13, 1 },
                    new short[] { 93, 367, KEY_DIR_14, 1 },
                    new short[] { 97, 383, 3, 2, 384 },
                    new short[] { 104, 75, 10, 1 },
                    new short[] { 105, 76, 10, 1 },
                    new short[] { 112, 78, 6, 1 },
                    new short[] { 115, 85, 6, 1 },
                    new short[] { 118, 171, 6, 1 },
                    new short[] { 121, 88, 6, 1 },
                    new short[] { 124, 88, 6, 1 },
                    new short[] { 131, 381, 6, 1 },
                    new short[] { 135, 169, 0, 1 },
                    new short[] { 136, 112, 11, 1 },
                    new short[] { 149, 135, 6, 1 },
                    new short[] { 154, 140, 6, 1 },
                    new short[] { 155, 173, 6, 1 },
                    new short[] { 157, 161, 6, 1 },
                    new short[] { 158, 141, 6, 1 },
                    new short[] { 160, 145, 6, 1 },
                    new short[] { 162, 145, 6, 1 },
                    new short[] { 166, 148, 6, 1 },
                    new short[] { 180, 208, KEY_DIR_3, 1 },
                    new short[] { 182, 8, 6, 1 },
                    new short[] { 183, 8, 6, 1 },
                    new short[] { 196, 224, 6, 1 },
                    new short[] { 210, 238, 10, 1 },
                    new short[] { 224, 252, 6, 1 },
                    new short[] { 225, 253, 6, 1 },
                    new short[] { 259, 159, 5, 1 },
                    new short[] { 264, 367, KEY_DIR_14, 1 },
                    new short[] { 265, 145, 6, 1 },
                    new short[] { 271, 110, 6, 1 }
                };
                int[] vec = new int[3];

                // efe_pos_set fills vec with the x, y, z at which the effect is placed for target
                // tag.
                efe_pos_set(app, tag, 0, vec);
                // The loop stops at the first match, so each skill should appear in one row only.
                for (int u = efe_set_tbl.Length, b = 0; b < u; b++) {
                    if (efe_set_tbl[b][0] == app.skillIdxSta) {
                        // With a count of 1 every atk_num gives remainder 0, so column 1 is always
                        // used. For skill 97 (count 2) an even atk_num picks 383.
                        if ((atk_num % efe_set_tbl[b][3]) == 0) {
                            // The effect starts efe_set_tbl[b][2] frames before wait and is tagged
                            // with tag + 1. It also gets the size for the target and the positions
                            // of the acting unit (btl_act_que_tbl[0]) and the target.
                            app.battle_efe_idx = (short)effect_request(
                                efe_set_tbl[b][1], vec[0], vec[1], vec[2], tag + 1,
                                wait - efe_set_tbl[b][2], btl_efe_size_get(app, tag),
                                tag_pos_vec_get(app, shared_data.btl_act_que_tbl[0]), tag_pos_vec_get(app, tag));
                        } else {
                            // Odd atk_num for skill 97 gives remainder 1, so the id is 384 + 0 =
                            // 384. In general a remainder r picks column 4 plus r - 1.
                            app.battle_efe_idx = (short)effect_request(
                                efe_set_tbl[b][4] + ((atk_num % efe_set_tbl[b][3]) - 1), vec[0], vec[1], vec[2], tag + 1,
                                wait - efe_set_tbl[b][2], btl_efe_size_get(app, tag),
                                tag_pos_vec_get(app, shared_data.btl_act_que_tbl[0]), tag_pos_vec_get(app, tag));
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 when skl_idx is in the list and 0 otherwise. skill_draw_dam_wait_get uses it to
    /// stop those skills from filling the damage-sound queue.
    /// </summary>
    int non_plu_dam_snd_chk(int skl_idx) {
        int ret = 0;
        int[] list = { 4, 90, 92, 94, 98, 99, 104, 106, 138, 146, 149, 160, 162, 182, 183, 196, 262, 263, 265 };

        for(int i = list.Length, n = 0; n < i; n++) {
            if(list[n] == skl_idx) {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the frame of hit number wait_idx for skill skl_idx, plus shared_data.wait_ofs. On
    /// the first call (wait_idx 0) it can also copy the first max hit frames into
    /// shared_data.req_dam_sound. A skill with no row returns 0, and wait_ofs is not added.
    /// </summary>
    int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max) {
        int i;
        int ret = 0;
        int flg;
        // Each row is the skill number followed by one frame per hit, so rows differ in length.
        // wait_idx must be below the row's hit count, and when queuing, max must not exceed it.
        short[][] set_tbl ={
            /* skl_no, wait_idx */
            new short[] {    4,    60, 101 },
            new short[] {  KEY_DIR_1,    KEY_DIR_3,   KEY_DIR_18,   KEY_DIR_SC_DN,    60,    75 },
            new short[] {  KEY_DIR_23,   KEY_DIR_13,   KEY_DIR_28,   KEY_DIR_ALL,    70,
                            85,   100,   115,   130 },
            new short[] {  82,     5,    10,    KEY_DIR_3,     KEY_DIR_8,    KEY_DIR_13,    KEY_DIR_18,   KEY_DIR_23,    KEY_DIR_28,   KEY_DIR_SC_DN,
                        KEY_DIR_ANA_ALL,   KEY_DIR_ALL,    60,    65,    70,    75,    80,    85,    90 },
            new short[] {  90,   KEY_DIR_28,   KEY_DIR_ALL,    70 },
            new short[] {  91,   KEY_DIR_13,   KEY_DIR_28,   KEY_DIR_ALL,    70,
                            85,   100,   115,   130 },
            new short[] {  92,    KEY_DIR_3,   KEY_DIR_18,   KEY_DIR_SC_DN,    60,    75 },
            new short[] {  93,   KEY_DIR_14,   KEY_DIR_19,   KEY_DIR_24,   KEY_DIR_29,   KEY_DIR_MENU,   KEY_DIR_ANA_ALL2,   KEY_DIR_MAX,    61,    66,    71,
                            76,    81,    86,    91,    95,    99,   103,   107,   111,   114,
                            117,   KEY_ALL_WORK_IDX,   123,   126,   129,   132,   135,   138,   141,   144,   147,
                            150,   153,   156,   159,   162 },
            new short[] {  94,     3,     8,    KEY_DIR_9,    KEY_DIR_14 },
            new short[] {  97,     3,     8,    KEY_DIR_1,     KEY_DIR_6,    KEY_DIR_11,    KEY_DIR_16,    KEY_DIR_21,    KEY_DIR_26,    KEY_DIR_31 },
            new short[] {  98,    10,    KEY_DIR_14 },
            new short[] {  99,     3,     8 },
            new short[] { 104,    10,    KEY_DIR_5 },
            new short[] { 105,    10,     KEY_DIR_8,    KEY_DIR_18,    KEY_DIR_28,   KEY_DIR_ANA_ALL,    60,    70,    80,    90,   100,
                            110,   KEY_ALL_WORK_IDX,   130,   140,   150,   160,   170,   180 },
            new short[] { 106,     6,    KEY_DIR_18,    60 },
            new short[] { 112,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2 },
            new short[] { 115,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2,    KEY_DIR_MAX,    61,    66,    71,    76,    81,    86,    91 },
            new short[] { 118,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2,    KEY_DIR_MAX,    61,    66,    71,    76,    81,    86,    91,
                            95,    99,   103,   107,   111,   114,   117,   KEY_ALL_WORK_IDX,   123 },
            new short[] { 121,     6,     KEY_DIR_4,    KEY_DIR_14,    KEY_DIR_24,   KEY_DIR_MENU },
            new short[] { 124,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2,    KEY_DIR_MAX,    61,    66 },
            new short[] { 131,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2,    KEY_DIR_MAX,    61,    66,    71,    76,    81,    86,    91 },
            new short[] { 136,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,    KEY_DIR_ANA_ALL2,
                            KEY_DIR_MAX,    61,    66,    71 },
            new short[] { 138,   KEY_DIR_18 },
            new short[] { 146,     6,     KEY_DIR_6 },
            new short[] { 149,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14 },
            new short[] { 154,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU },
            new short[] { 155,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU },
            new short[] { 157,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU,
                        KEY_DIR_ANA_ALL2,    KEY_DIR_MAX,    61,    66,    71,    76,    81,    86,    91 },
            new short[] { 158,    75,    80,    85,    90,    95,   100,   105,   110,   115 },
            new short[] { 160,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14 },
            new short[] { 162,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29 },
            new short[] { 166,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14,    KEY_DIR_19,    KEY_DIR_24,    KEY_DIR_29,    KEY_DIR_MENU },
            new short[] { 180,   KEY_DIR_3,     KEY_DIR_8,    KEY_DIR_13,   KEY_DIR_18 },
            new short[] { 182,     6,    11 },
            new short[] { 183,     6,    11,     KEY_DIR_4 },
            new short[] { 196,     6,    11,     KEY_DIR_4 },
            new short[] { 210,    10,     KEY_DIR_8,    KEY_DIR_18,    KEY_DIR_28,   KEY_DIR_ANA_ALL,    60,    70,    80 },
            new short[] { 224,     6,    KEY_DIR_0,     KEY_DIR_6,    KEY_DIR_12 },
            new short[] { 225,     6,    KEY_DIR_0,     KEY_DIR_6,    KEY_DIR_12,    KEY_DIR_18,    KEY_DIR_24 },
            new short[] { 259,     5,    10,     KEY_DIR_3,     KEY_DIR_8,    KEY_DIR_13,    KEY_DIR_18,    KEY_DIR_23,    KEY_DIR_28,    KEY_DIR_SC_DN,
                            KEY_DIR_ANA_ALL,    KEY_DIR_ALL,    60,    65,    70,    75,    80,    85,    90 },
            new short[] { 262,   KEY_DIR_28,   KEY_DIR_ALL,    70 },
            new short[] { 263,    KEY_DIR_3,   KEY_DIR_18,   KEY_DIR_SC_DN,    60,    75 },
            new short[] { 264,   KEY_DIR_14,   KEY_DIR_19,   KEY_DIR_24,   KEY_DIR_29,   KEY_DIR_MENU,   KEY_DIR_ANA_ALL2,   KEY_DIR_MAX,    61,    66,    71,
                            76,    81,    86,    91,    95,    99,   103,   107,   111,   114,
                            117,   KEY_ALL_WORK_IDX,   123,   126,   129,   132,   135,   138,   141,   144,   147,
                            150,   153,   156,   159,   162 },
            new short[] { 265,     6,    11,     KEY_DIR_4,     KEY_DIR_9,    KEY_DIR_14 },
            new short[] { 266,    KEY_DIR_18 },
            new short[] { 271,     6,     KEY_DIR_4,    KEY_DIR_14,    KEY_DIR_24,   KEY_DIR_MENU }
        };

        flg = non_plu_dam_snd_chk(skl_idx);
        for(int b = set_tbl.Length, n = 0; n < b; n++) {
            if(set_tbl[n][0] == skl_idx) {
                // Queuing happens once per attack (wait_idx 0). It needs the sound setting on and
                // auto battle off, and the skill must be absent from the non_plu_dam_snd_chk list.
                if((wait_idx == 0) && (app.btl_auto_flg == false) && (shared_data.sys_save[KEY_DIR_10] == 1) && (flg == 0)) {
                    for(i = 0; i < max; i++) {
                        // For skill 158 with max 2 and wait_ofs 0, slots 0 and 1 become 75 and 80.
                        // Existing later slots are not touched.
                        shared_data.req_dam_sound[i] = (short)(set_tbl[n][1 + i] + shared_data.wait_ofs);
                    }
                    // After the loop i equals max, so snd_set_idx_max grows to cover the slots
                    // just written.
                    if(app.snd_set_idx_max < i) {
                        app.snd_set_idx_max = (short)i;
                    }
                }
                // This return value is computed whether or not queuing ran. For skill 158 and
                // wait_idx 2 it is 85 + wait_ofs.
                ret = set_tbl[n][1 + wait_idx] + shared_data.wait_ofs;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns 1 if unit idx must not be marked as falling, else 0. Three tests can each set it:
    /// accessory 277 through ace_soubi_chk, bit idx of btl_chr_no_death (&lt;&lt; binds tighter
    /// than &amp;), and an enemy whose btl_emy_no entry is 4.
    /// </summary>
    int non_death_chk(GameLib app, int idx) {
        int ret = 0;

        if(ace_soubi_chk(app, idx, 277) != 0) {
            ret = 1;
        }
        // A battle event's ND: this one doesn't fall.
        if((app.btl_chr_no_death & 1 << idx) != 0) {
            ret = 1;
        }
        /*敵*/
        if(idx >= shared_data.btl_ply_max) {
            // Enemy units follow the btl_ply_max player slots, so idx - btl_ply_max indexes the
            // enemy table.
            if(app.btl_emy_no[idx - shared_data.btl_ply_max] == 4) {
                ret = 1;
            }
        }

        return ret;
    }

    /// <summary>
    /// Applies a damage value as max separate hits on unit idx, or, when flg is 99, only schedules
    /// one hit sound per hit. In damage mode, all_damage_point is reset and then sums this call's
    /// hits. The last hit's frame is stored in keep_atk_wait, or in keep_snd_wait for sound mode.
    /// </summary>
    void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg) {
        int i;
        int keep = dam;
        if(flg != 99) {
            app.all_damage_point = 0;
        }
        // With max 0 the loop does nothing, and the stored wait becomes wait - 2.
        for(i = 0; i < max; i++) {
            if(flg != 99) {
                dam = keep;
                // Each hit is cut from the original value. With keep 7, mode 0 gives 3 per hit,
                // and mode 1 with max 3 gives 2. With keep 2, mode 1 and max 3 the result 0 is
                // raised to 1. A keep of 0 stays 0 on every hit.
                if(keep != 0) {
                    if(mode == 0) {
                        dam >>= 1;
                    } else {
                        dam /= max;
                    }

                    if(dam <= 0) {
                        dam = 1;
                    }
                }

                /* 見切り */
                if((app.btl_chr_def[idx] == -1) && (flg != 6) && ((srnd(app) % 100) < KEY_DIR_ANA_ALL)) {
                    // A dodge zeroes the hit when btl_chr_def[idx] is -1 and flg is not 6. The
                    // chance is srnd(app) % 100 falling below KEY_DIR_ANA_ALL, tested again on
                    // each hit.
                    dam = 0;
                }

                // Hits are drawn one frame apart, at wait, wait + 1 and so on. The value
                // dam_draw_req_sub returns is negated before it is added to the totals.
                dam = dam_draw_req_sub(app, idx, dam, wait + i, flg);
                app.all_damage_point += dam * -1;

                // Units protected by non_death_chk still show the hit and count in
                // all_damage_point. Their running damage, overkill count and skill chain are not
                // changed.
                if(non_death_chk(app, idx) == 0) {
                    app.dam_keep_tbl[idx] += dam * -1;

                    if(dam != 0) {
                        // Once the running damage reaches the unit's HP, every further nonzero hit
                        // adds one more overkill.
                        if(app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]) {
                            app.over_kill_num[idx]++;
                        }

                        /*スキルチェイン数加算*/
                        skl_combo_num_add(app, use_idx);
                    }
                }

                /*ダメージ座標の位置*/
                app.dam_draw_position++;
                // The damage-number slot cycles through 0 to 6 and then wraps.
                if(app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
            } else {
                // With the sound setting on and auto battle off, each hit's sound frame goes to a
                // free queue slot. Otherwise the sound plays at once through snd_req_sub.
                if((shared_data.sys_save[KEY_DIR_10] == 1) && (app.btl_auto_flg == false)) {
                    for(int n = 0; n < 180; n++) {
                        // A slot holding -1 counts as free. Sounds are spaced two frames apart
                        // (wait + 2i). If none of the 180 slots is free, the sound is dropped.
                        if(shared_data.req_dam_sound[n] == -1) {
                            shared_data.req_dam_sound[n] = (short)(wait + (i << 1));

                            if(app.snd_set_idx_max < n + 1) {
                                app.snd_set_idx_max = (short)(n + 1);
                            }
                            break;
                        }
                    }
                } else {
                    snd_req_sub(app, KEY_DIR_14, 1);
                }
            }
        }
        if(flg != 99) {
            // For wait 10 and max 3 this stores 14, the two-frame spacing of the last hit. The
            // value is cast to sbyte, so it must stay within -128..127 to be kept as is.
            app.keep_atk_wait = (sbyte)(wait + ((i - 1) << 1));
        } else {
            app.keep_snd_wait = (sbyte)(wait + ((i - 1) << 1));
        }
    }

    void chr_non_draw_req(GameLib app, int skl_no, int chr_no) {
        ;
    }

    void dam_sound_req(GameLib app, int skl_idx, int num, int wait) {
        ;
    }

    /// <summary>
    /// Allocates the inner rows of jagged arrays whose outer arrays must already exist with at
    /// least the lengths looped here. New rows start at zero or false, and string rows start null.
    /// Calling it again replaces every row and loses its contents. effect_work_init runs last.
    /// </summary>
    void app_mem_init(GameLib app) {
        int i, n, u;

        // Three map layers are 250 by 250 each. map_ex_data_hit holds short values, the other two
        // sbyte.
        for(i = 0; i < 250; i++) {
            app.map_emy_data[i] = new sbyte[250];
            app.map_ex_data[i] = new sbyte[250];
            app.map_ex_data_hit[i] = new short[250];
        }
        for(i = 0; i < KEY_DIR_ANA_ALL; i++) {
            app.scr_stop[i] = new short[4];
        }

        for(i = 0; i < 100; i++) {
            app.map_worp[i] = new sbyte[11];
        }

        for(i = 0; i < 3; i++) {
            app.sav_tmp_dat[i] = new short[89];
            app.sav_tmp_dat_name[i] = new string[6];
        }

        for(i = 0; i < 4; i++) {
            app.map_item_max_keep_tbl[i] = new sbyte[2];
            app.lvup_cnt[i] = new sbyte[4];
            app.lvup_ani[i] = new sbyte[4];
        }

        for(i = 0; i < 6; i++) {
            app.map_mon_put_dat[i] = new short[2];
        }

        for(i = 0; i < 3; i++) {
            app.map_mon_pat_tbl[i] = new short[6];
        }

        for(i = 0; i < 6; i++) {
            app.monster_dat_tbl[i] = new short[KEY_DIR_6];
            app.btl_emy_pos_ofs[i] = new short[2];
            app.btl_mon_ev_cnt[i] = new sbyte[KEY_DIR_8];
            app.steal_end_chk[i] = new bool[2];
            app.btl_mon_ev_chk[i] = new bool[KEY_DIR_8];
            app.btl_emy_skill[i] = new short[5];
        }

        for(i = 0; i < 300; i++) {
            app._tex_size[i] = new short[2];
        }

        for(i = 0; i < 4; i++) {
            app.btl_get_skill[i] = new short[KEY_DIR_18];
            app.btl_chr_jskill_per[i] = new short[KEY_DIR_3];
            app.jinkei_pos_buf[i] = new short[2];
            app.jinkei_mov_add[i] = new short[2];
        }

        for(i = 0; i < 7; i++) {
            app.ran_move_tag_pos[i] = new short[2];
        }

        // Each of the 180 damage request rows has 9 values. It also gets 6 damage-text entries of
        // 3 values each.
        for(i = 0; i < 180; i++) {
            app.req_dam_tbl[i] = new short[9];
            app.btl_dam_moji[i] = new sbyte[6][];
            for(n = 0; n < app.btl_dam_moji[i].Length; n++) {
                app.btl_dam_moji[i][n] = new sbyte[3];
            }
        }

        for(i = 0; i < KEY_DIR_0; i++) {
            app.btl_chr_move_req_pos[i] = new short[2];

            app.btl_chr_move_req_mode[i] = new sbyte[4];
            app.btl_chr_req_mov_dat[i] = new sbyte[3];
            app.btl_chr_stat_counter[i] = new sbyte[KEY_DIR_16];
            app.btl_stat_chk_start_cnt[i] = new sbyte[KEY_DIR_16];
            app.btl_stat_chk_max_cnt[i] = new sbyte[KEY_DIR_16];
        }

        // There are KEY_DIR_4 movement scripts with KEY_DIR_8 steps each. Every step has its own
        // position, speed, timing, angle, alpha, effect and sound fields.
        for(i = 0; i < KEY_DIR_4; i++) {
            app.move_pos_x[i] = new short[KEY_DIR_8];
            app.move_pos_y[i] = new short[KEY_DIR_8];
            app.move_spd[i] = new short[KEY_DIR_8];
            app.move_wait[i] = new short[KEY_DIR_8];
            app.move_muki[i] = new sbyte[KEY_DIR_8];
            app.move_jmp[i] = new sbyte[KEY_DIR_8];
            app.move_pyon_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_flg_set[i] = new int[KEY_DIR_8];
            app.move_flg_clr[i] = new int[KEY_DIR_8];
            app.move_pyon_rot[i] = new sbyte[KEY_DIR_8];
            app.move_pru_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_ptn_num[i] = new short[KEY_DIR_8];
            app.move_ang[i] = new sbyte[KEY_DIR_8];
            app.move_ang_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_alpha[i] = new sbyte[KEY_DIR_8];
            app.move_alpha_time[i] = new sbyte[KEY_DIR_8];
            app.move_efe_para[i] = new sbyte[KEY_DIR_8][];
            app.move_snd_para[i] = new sbyte[KEY_DIR_8][];
            for(n = 0; n < KEY_DIR_8; n++) {
                app.move_efe_para[i][n] = new sbyte[7];
                app.move_snd_para[i][n] = new sbyte[2];
            }
            // Each step holds exactly one fset, hset and cmd row (2, 2 and 6 values). The inner
            // loops with u < 1 allocate just that row.
            app.move_fset_para[i] = new short[KEY_DIR_8][][];
            app.move_hset_para[i] = new short[KEY_DIR_8][][];
            app.move_cmd_para[i] = new short[KEY_DIR_8][][];
            for(n = 0; n < KEY_DIR_8; n++) {
                app.move_fset_para[i][n] = new short[1][];
                app.move_hset_para[i][n] = new short[1][];
                app.move_cmd_para[i][n] = new short[1][];
                for(u = 0; u < 1; u++) {
                    app.move_fset_para[i][n][u] = new short[2];
                    app.move_hset_para[i][n][u] = new short[2];
                    app.move_cmd_para[i][n][u] = new short[6];
                }
            }
        }

        for(i = 0; i < 8; i++) {
            app.time_stop_data[i] = new short[4];
        }

        // The wk_ arrays repeat one script's step layout with a single set of KEY_DIR_8 steps.
        for(i = 0; i < KEY_DIR_8; i++) {
            app.wk_move_efe_para[i] = new sbyte[7];
            app.wk_move_snd_para[i] = new sbyte[2];
            app.wk_move_fset_para[i] = new short[1][];
            app.wk_move_hset_para[i] = new short[1][];
            app.wk_move_cmd_para[i] = new short[1][];
            for(n = 0; n < 1; n++) {
                app.wk_move_fset_para[i][n] = new short[2];
                app.wk_move_hset_para[i][n] = new short[2];
                app.wk_move_cmd_para[i][n] = new short[6];
            }
        }

        for(i = 0; i < 100; i++) {
            app.worp_para[i] = new int[4];
        }

        for(i = 0; i < 4; i++) {
            app.uin_posi[i] = new short[4];
        }

        for(i = 0; i < KEY_DIR_18; i++) {
            app.top_msg_tbl[i] = new short[8];
        }

        for(i = 0; i < 100; i++) {
            app.img_req_data[i] = new short[8];
        }

        for(i = 0; i < USER_KEY_BUTTON_MAX; i++) {
            app.si_req_data[i] = new short[KEY_DIR_0];
        }

        for(i = 0; i < 100; i++) {
            app.li_req_data[i] = new short[5];
        }

        for(i = 0; i < 90; i++) {
            app.en_req_data[i] = new short[11];
        }

        for(i = 0; i < 90; i++) {
            app.li_chk_buff[i] = new short[100];
            app.li_other_data[i] = new short[6];
        }

        for(i = 0; i < 100; i++) {
            app.req_chk_buff[i] = new short[2];
        }

        // These rows live in shared_data, not on app.
        for(i = 0; i < 4; i++) {
            shared_data.non_draw_count[i] = new sbyte[2];
        }

        for(i = 0; i < KEY_DIR_ANA_ALL; i++) {
            shared_data.btl_skl_snd_req[i] = new short[2];
            shared_data.btl_skl_snd_req_end[i] = new short[2];
        }

        for(i = 0; i < 11; i++) {
            shared_data.key_disp_ofs[i] = new KeyOfs();
        }

        // From here on the arrays belong to this gameSystem instance. The request buffers repeat
        // the sizes used for the matching fields on app.
        for(i = 0; i < 100; i++) {
            efe_ani_cnt[i] = new sbyte[KEY_DIR_29];
            efe_ani_idx[i] = new sbyte[KEY_DIR_29];
        }

        for(i = 0; i < 100; i++) {
            img_req_data[i] = new short[8];
        }

        for(i = 0; i < USER_KEY_BUTTON_MAX; i++) {
            si_req_data[i] = new short[KEY_DIR_0];
        }

        for(i = 0; i < 100; i++) {
            li_req_data[i] = new short[5];
        }

        for(i = 0; i < 90; i++) {
            en_req_data[i] = new short[11];
        }

        for(i = 0; i < 90; i++) {
            li_chk_buff[i] = new short[100];
        }

        for(i = 0; i < 90; i++) {
            li_other_data[i] = new short[6];
        }

        for(i = 0; i < 100; i++) {
            req_chk_buff[i] = new short[2];
        }

        effect_work_init();
    }

    void app_mem_free(GameLib app) {
        ;
    }

    /*メインSEの音量変更*/
    void snd_vol_chg(GameLib app) {
        // The setting is a percent cast to float before dividing, so 80 gives 0.8. The second and
        // third volumes come from sys_save[KEY_DIR_14] and sys_save[KEY_DIR_15].
        shared_data.sound_main_vol = (float)shared_data.sys_save[2] / 100;
        SndDrv.vol_set(shared_data.sound_main_vol, (float)shared_data.sys_save[KEY_DIR_14] / 100, (float)shared_data.sys_save[KEY_DIR_15] / 100);
    }

    //引数指定(BGMの音量を後で変える時)
    void snd_vol_chg_idx(int idx, float vol) {
        // Only slot idx (0 to 2) gets vol / 100, and the other two are passed as -1. An idx
        // outside 0..2 throws IndexOutOfRangeException.
        float[] data = { -1, -1, -1 };
        data[idx] = vol / 100;
        SndDrv.vol_set(data[0], data[1], data[2]);
    }

    /* Follows the sound on/off setting (sys_save[KEY_DIR_8]): the music stops when it turns off
       and plays again when it turns on; the volumes are set anew. */
    int snd_on_off_old;
    void snd_on_off_chk(GameLib app) {
        // The stored value starts at 0, so nothing happens until the setting first changes from 0.
        // After that, one pass runs per change and not per call.
        if (shared_data.sys_save[KEY_DIR_8] != snd_on_off_old) {
            snd_on_off_old = shared_data.sys_save[KEY_DIR_8];
            // A nonzero setting stops the music. A zero setting restarts the track stored in
            // shared_data.bgm_no.
            if (snd_on_off_old != 0) {
                SndDrv.bgm_stop();
            } else {
                bgm_req(app, shared_data.bgm_no);
            }
            // Volumes are reapplied from the saved settings on either change.
            snd_vol_chg(app);
        }
    }

    void bgm_stop(GameLib app) {
        SndDrv.bgm_stop();
    }

    /* Frees the voice clips of a battle. */
    void btl_voi_all_release() {
        SndDrv.voice_data = null;
        GSYS.res_unload_req_flg = 1;
    }

    /// <summary>
    /// Draws a pattern with draw_cut_bai_flg and draw_pos_bai_flg both at 0. The caller's values
    /// are restored afterward, so later draw_ptn calls see them again.
    /// </summary>
    void draw_ptn2(GameLib app, int ptn, int x, int y) {
        int back_cut = draw_cut_bai_flg;
        int back_pos = draw_pos_bai_flg;

        draw_cut_bai_flg = 0;
        draw_pos_bai_flg = 0;

        draw_ptn(app, ptn, x, y);

        draw_cut_bai_flg = back_cut;
        draw_pos_bai_flg = back_pos;
    }

    /// <summary>
    /// Doubles x and y, then shifts x left by half the low 16 bits of the pattern's third entry in
    /// all_ptn (four ints per pattern). For ptn 5, x 100 and all_ptn[22] low half 64, x becomes 200
    /// - 32 = 168. y is only doubled.
    /// </summary>
    void draw_ptn_center2(GameLib app, int ptn, int x, int y) {
        int ofs = ptn << 2;

        x <<= 1;
        y <<= 1;
        x -= (app.all_ptn[ofs + 2] & 0xffff) >> 1;

        draw_ptn2(app, ptn, x, y);
    }

    /// <summary>
    /// Draws a window frame chosen by bits of mode. The first matching group wins, in this order:
    /// bit 1, bit 4, mask 1688, mask 6240, then SYS_KEY_BUTTON_ON. A mode with none of them draws
    /// nothing.
    /// </summary>
    void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode) {
        int alp = 100;

        // The alpha starts at 100. Bit 8192 takes it from icade_col_par_get, and bit 16384 then
        // overrides it with KEY_DIR_18.
        if((mode & 8192) != 0) {
            alp = icade_col_par_get();
        }

        if((mode & 16384) != 0) {
            alp = KEY_DIR_18;
        }

        // The bit-1 style uses the alpha only when bit 8192 is set. Otherwise it draws pattern 231
        // plainly.
        if((mode & 1) != 0) {
            /*キャラ選択画面*/
            if((mode & 8192) != 0) {
                draw_ptn_sub2(app, 232, x, y, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
            } else {
                draw_ptn(app, 231, x, y);
            }
        } else if((mode & 4) != 0) {
            // Either alpha bit (24576 = 8192 | 16384) switches to pattern 234 with that alpha.
            // Otherwise pattern 233 is drawn as is.
            if((mode & 24576) != 0) {
                draw_ptn_sub2(app, 234, x, y, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
            } else {
                draw_ptn(app, 233, x, y);
            }
        } else if((mode & 1688) != 0) {
            // chk is the fill colour for this style. The KEY_DIR_4 bit picks the other colour, and
            // bit 128 replaces the fill with two gradient bands.
            int chk = unchecked((int)0xd8000000);

            if((mode & KEY_DIR_4) != 0) {
                chk = unchecked((int)0xd8ff0000);
            } else if((mode & 128) != 0) { /* 顔選択 */
                // The two bands meet at mid-height with colours mirrored. (ht - 4) / 2 is integer
                // division, so an odd ht - 4 leaves one row uncovered: ht 45 gives two 20-row
                // bands.
                fillRectGradationRGB(x + 2, y + 2, wh - 4, (ht - 4) / 2, 0x370034, 0xa200bb, 100, 100, 0);
                fillRectGradationRGB(x + 2, y + 2 + ((ht - 4) / 2), wh - 4, (ht - 4) / 2, 0xa200bb, 0x370034, 100, 100, 0);
            }

            if((mode & 128) == 0) {
                fillRectRGB(x, y, wh, ht, chk, 0, 1);
            }

            // Pattern 218 forms the four edges. The fifth or sixth argument grows as 100 * wh / 2
            // or 100 * ht / 2, so wh 200 passes 10000. Right and bottom edges sit 2 pixels in.
            draw_ptn_sub2(app, 218, x, y, 100 * wh / 2, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 218, x, y, 100, 100 * ht / 2, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 218, x + wh - 2, y, 100, 100 * ht / 2, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 218, x, y + ht - 2, 100 * wh / 2, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);

            // SYS_KEY_BUTTON_OFF hides corner pieces 183 and 186, and SYS_KEY_BUTTON_MOVE_END
            // hides 184 and 185.
            if((mode & SYS_KEY_BUTTON_OFF) == 0) {
                draw_ptn(app, 183, x, y);
                draw_ptn(app, 186, x + wh - 100, y + ht - 43);
            }

            if((mode & SYS_KEY_BUTTON_MOVE_END) == 0) {
                draw_ptn(app, 184, x + wh - 49, y);
                draw_ptn(app, 185, x, y + ht - 43);
            }
        } else if((mode & 6240) != 0) {
            /* キー選択  スキル選択  ステータス */
            float tmp_f_w = (wh - 10f) / 52f;
            // The 0.009 nudge keeps float error from cutting a percent short. For wh 114, (114 -
            // 10) / 52 is 2.0, and 2.009 * 100 truncates to 200 rather than possibly 199.
            float tmp_f_h = (ht - 10f) / 52f;
            int tmp_i_w = (int)((tmp_f_w + 0.009) * 100);
            int tmp_i_h = (int)((tmp_f_h + 0.009) * 100);
            /* キー選択 (808) */
            int idx = 0;
            int ptn_front = 181;

            // The USER_KEY_BUTTON_MAX bit shifts every frame pattern down by 8 and uses 180 for
            // the centre instead of 181.
            if((mode & USER_KEY_BUTTON_MAX) != 0) {
                idx = 8;
                ptn_front = 180;
            }

            // Bit 2048 skips the centre, drawn 5 pixels in and scaled from (wh - 10) / 52 and (ht
            // - 10) / 52.
            if((mode & 2048) == 0) {
                draw_ptn_sub2(app, ptn_front, x + 5, y + 5, tmp_i_w, tmp_i_h, 0, 100, alp, 0, 0, 0, 0, 0, 0);
            }

            // Bit 4096 skips the frame. The frame is four edges scaled by (wh - KEY_DIR_MAX) / 4
            // or (ht - KEY_DIR_MAX) / 4, plus four corner patterns.
            if((mode & 4096) == 0) {
                tmp_f_w = (wh - KEY_DIR_MAX) / 4f;
                tmp_i_w = (int)((tmp_f_w + 0.009) * 100);

                draw_ptn_sub2(app, 176 - idx, x + KEY_DIR_16, y, tmp_i_w, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 177 - idx, x + KEY_DIR_16, y + ht - KEY_DIR_16, tmp_i_w, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);

                tmp_f_h = (ht - KEY_DIR_MAX) / 4f;
                tmp_i_h = (int)((tmp_f_h + 0.009) * 100);

                draw_ptn_sub2(app, 178 - idx, x, y + KEY_DIR_16, 100, tmp_i_h, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 179 - idx, x + wh - KEY_DIR_16, y + KEY_DIR_16, 100, tmp_i_h, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 172 - idx, x, y, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 173 - idx, x + wh - KEY_DIR_16, y, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 174 - idx, x, y + ht - KEY_DIR_16, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 175 - idx, x + wh - KEY_DIR_16, y + ht - KEY_DIR_16, 100, 100, 0, 100, alp, 0, 0, 0, 0, 0, 0);
            }
        } else if((mode & SYS_KEY_BUTTON_ON) != 0) {
            /*window_draw_sub2*/
            /*画像無し*/
            __setColor(app, 0xffffff);
            // This style uses no images for its frame: a white 2-pixel border is drawn with
            // _fillRect on each side.
            _fillRect(x, y, wh, 2);
            _fillRect(x, y + ht - 2, wh, 2);
            _fillRect(x, y, 2, ht);
            _fillRect(x + wh - 2, y, 2, ht);

            // The fill uses the same mirrored two-band gradient as the face-select style, so an
            // odd ht - 4 again leaves one row unfilled. Pattern 183 is drawn on top at the
            // window's top-left.
            gradation(app, x + 2, y + 2, wh - 4, (ht - 4) / 2, unchecked((int)0xc8003ca8), unchecked((int)0xc80065dd));
            gradation(app, x + 2, y + 2 + ((ht - 4) / 2), wh - 4, (ht - 4) / 2, unchecked((int)0xc80065dd), unchecked((int)0xc8003ca8));
            draw_ptn(app, 183, x, y);
        }
    }
}
