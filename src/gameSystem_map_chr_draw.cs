/*
 * Draws map characters and advances their per-frame counters, all through state held on the shared
 * GameLib object. gctrl_gchr_disp decides whether a character is shown, turns its map position
 * into screen coordinates and picks a sprite pattern, either through image_ptn and chr_ptn_tbl or
 * through an override. It then draws with draw_chr_sub or queues the draw with gchr_up_disp.
 * gctrl_gchr_cnt_ctrl counts down the timers and calls gchr_ptn_add, which moves gchr_ptn_cnt; the
 * draw divides that counter by 6 to pick the walking frame. mon_item_drop_set rolls a drop from a
 * monster's weight rank and places it in a free item-display slot.
 */
using UnityEngine;

/// <summary>
/// ゲーム側固有設定
/// </summary>
public partial class gameSystem {
    // By character image number (at most 64, the size of image_ptn): the chr_ptn_tbl row and the image slot
    // (12, the map characters loaded by coroutine_map_res_read).
    short[][] chr_ptn_idx_tbl = {
        new short[] { 0, 12 }, new short[] { 1, 12 }, new short[] { 2, 12 }, new short[] { 3, 12 }, new short[] { 4, 12 }, new short[] { 5, 12 }, new short[] { 6, 12 }, new short[] { 7, 12 },
        new short[] { 8, 12 }, new short[] { 9, 12 }, new short[] { 10, 12 }, new short[] { 11, 12 }, new short[] { 12, 12 }, new short[] { 13, 12 }, new short[] { 14, 12 }, new short[] { 15, 12 },
        new short[] { 16, 12 }, new short[] { 17, 12 }, new short[] { 18, 12 }, new short[] { 19, 12 }, new short[] { 20, 12 }, new short[] { 21, 12 }, new short[] { 22, 12 }, new short[] { 23, 12 },
        new short[] { 24, 12 }, new short[] { 25, 12 }, new short[] { 26, 12 }, new short[] { 27, 12 }, new short[] { 28, 12 }, new short[] { 29, 12 }, new short[] { 30, 12 }, new short[] { 31, 12 },
        new short[] { 32, 12 }, new short[] { 33, 12 }, new short[] { 34, 12 }, new short[] { 35, 12 }, new short[] { 36, 12 }, new short[] { 37, 12 }, new short[] { 38, 12 }, new short[] { 39, 12 },
        new short[] { 40, 12 }, new short[] { 41, 12 }, new short[] { 42, 12 }, new short[] { 43, 12 }, new short[] { 44, 12 }, new short[] { 45, 12 }, new short[] { 46, 12 }, new short[] { 47, 12 },
        new short[] { 48, 12 }, new short[] { 49, 12 }, new short[] { 50, 12 }, new short[] { 51, 12 }, new short[] { 52, 12 }, new short[] { 53, 12 }, new short[] { 54, 12 }, new short[] { 55, 12 },
        new short[] { 56, 12 }, new short[] { 57, 12 }, new short[] { 58, 12 }, new short[] { 59, 12 }, new short[] { 60, 12 }, new short[] { 61, 12 }, new short[] { 62, 12 }, new short[] { 63, 12 },
    };
    // By pattern row: four walking frames for each facing (muki * 4 + frame), as chr_ptn pattern numbers; -1 ends a shorter cycle.
    int[][] chr_ptn_tbl = {
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
        new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
    };
    /// <summary>
    /// Indexed by dropped item number; the value goes to itemDspEfe and is passed to
    /// get_chr_ptn_width to centre the item.
    /// </summary>
    short[] item_drp_efe;
    /// <summary>
    /// Indexed by dropped item number; gives the value stored in itemDspIdx.
    /// </summary>
    short[] item_get_tbl;
    /// <summary>
    /// Row is the monster's weight rank (weight / 10, only 1 to 9 used); the low 8 bits of each of
    /// the first 9 columns are a drop chance in percent.
    /// </summary>
    int[][] item_mst_tbl;
    /// <summary>
    /// Only entry 0 is read, as the initial horizontal speed of a dropped item.
    /// </summary>
    int[] itemDspSpdX_tbl;

  /**
   * 書き込み予約設定
   */
  private void gchr_up_disp(GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom) {
    // The queue holds 8 entries; once gchr_up_disp_cnt reaches 8, further requests are dropped
    // without notice, and this method only ever raises the count.
    int up = app.gchr_up_disp_cnt;
    if (up >= 0 && up < 8) {
      (app.gchr_up_disp_img)[up] = (short) img;
      (app.gchr_up_disp_pat)[up] = (short) pat;
      (app.gchr_up_disp_x)[up] = (short) x;
      (app.gchr_up_disp_y)[up] = (short) y;
      (app.gchr_up_disp_pri)[up] = (short) pri;
      (app.gchr_up_disp_alp)[up] = (short) alp;
      (app.gchr_up_disp_zom)[up] = (short) zom;
      // Every field is narrowed to short, so values outside the short range wrap.
      app.gchr_up_disp_cnt++;
    }
  }

  /**
   * キャラクター描画
   */
  private void gctrl_gchr_disp(GameLib app, int num) {
    int dispFlg;
    int dx;
    int dy;
    int ptn;
    int muki;
    int zoom;
    int drawMode = 2;
    int plyNum;
    int inScreen;
    int halfAlpha;
    int margin;
    int fallLine;
    int shadowChk;
    bool musicDrawn;

    int upDisp = 0;

    musicDrawn = false;
    dx = dy = 0;
    /*
     * 消失チェック
     */
    if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) {
      return;
    }

    if (num < 2) {
      // Characters 0 and 1 are hidden while their scr_hensu entry (269 + num) is negative.
      if (app.scr_hensu[(269 + num)] < 0) {
        return;
      }
    }

    /*
     * ボタン点滅
     */
    if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && ((app.sysTim & 1) == 0)) {
      // With the button flag set, the character is skipped on every frame where sysTim is even, so
      // it blinks on alternate frames.
      return;
    }
    /*
     * 変数初期化
     */
    app.chr_disp_off_y = 0;
    app.chr_disp_off_x = 0;
    // The returned value is not read later in this method.
    shadowChk = monster_shadow_disp_chk(app, num);
    inScreen = 0;
    halfAlpha = 0;
    plyNum = -1;
    muki = app.gchr_muki[num];
    int evZoom;
    int fallIdx;
    int imgNum;
    int imgIdx;
    int priOff;
    int npcNum;
    int musImg;
    int musIdx;
    int actBit;
    int fallZoom;
    int sinkFlg;
    int dispImg;
    int vect;
    int lockKey;
    int drawType;

    int alpha;
    int ctrlIdx;
    int ptnIdx;
    // A facing of 127 is treated as 3, so muki * 4 + frame stays within the 16 columns of
    // chr_ptn_tbl.
    if (muki == 127) {
      muki = 3;
    }

    zoom = 100;
    dispFlg = 0;
    margin = 0;
    if (num < 2) {
      // The pattern-lock wait of characters 0 and 1 counts down by one on each draw and stops at
      // 0.
      if (app.chr_ptn_lock_wait[num] > 0) {
        app.chr_ptn_lock_wait[num]--;
      }
      // Characters 0 and 1 each have their own fall line; all others share draw_fall_line.
      fallLine = app.draw_fall_line_fall[num];
    } else {
      fallLine = app.draw_fall_line;
    }
    if (app.ply_act_num == num) {
      // The character given by ply_act_num gets a 60-pixel margin, so it counts as on screen a
      // little beyond the edges.
      margin = 60;
    }
    if (app.draw_chr_line != 0) {
      // Zoom applies only while draw_chr_line is nonzero, and only to the two zoom indexes, or to
      // characters 0 and 1 when bit 4096 of scr_hensu[1394] is set.
      if (app.draw_chr_zoom_idx == num || app.draw_chr_zoom_idx_sub == num || num < 2 && (app.scr_hensu[1394] & 4096) != 0) {
        if (num < 2) {
          zoom = app.draw_chr_zoom_fall[num];
        } else {
          zoom = app.draw_chr_zoom;
        }
      }
    }
    if (app.gchr_talk_flg[num] != -1) {
      // A talk facing other than -1 overrides the stored facing for this draw only; gchr_muki
      // itself is not changed.
      muki = app.gchr_talk_flg[num];
    }
    // x is tested against [scr_min_x - margin, scr_max_x + margin), but y gets the margin only at
    // the top. For example, with margin 60 and scr_min_y 0, y = -60 passes and y = scr_max_y
    // fails.
    if (app.gchr_x[num] >= app.scr_min_x - margin && app.gchr_x[num] < app.scr_max_x + margin) {
      if (app.gchr_y[num] >= app.scr_min_y - margin && app.gchr_y[num] < app.scr_max_y) {
        inScreen = 1;
      }
    }
    if (num < 2) {
      plyNum = num;
      // Half transparency is chosen from the state of app.plyIdx, not of num, so both characters 0
      // and 1 follow the controlled character.
      if (chk_ply_spc(app, app.plyIdx, 0) != 0) {
        halfAlpha = 1;
      }
    }
    /*
     * キャラクター消失判定
     */
    if ((app.gchr_flg[num] & KEY_DIR_20) == 0) {
      if (app.gchr_image_num[num] != 0) {
        if (chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 60, 0)) {
          // Screen coordinates relative to the scroll position; height gchr_z lifts the sprite by
          // z / KEY_DIR_20 pixels.
          dx = app.gchr_x[num] - app.scr_x;
          dy = app.gchr_y[num] - app.scr_y;
          dy -= app.gchr_z[num] / KEY_DIR_20;
          // The gchr_add_pru offset is added only while its counter is nonzero.
          if (app.gchr_add_pru_cnt[num] != 0) {
            dx += app.gchr_add_pru[num];
          }
          if (gchr_shadow_disp(app, num, app.gchr_x[num], app.gchr_y[num]) > 0) {
            // When a shadow is drawn, drawMode becomes 1, so the sprite is drawn even if it would
            // not be otherwise.
            drawMode = 1;
          }
          // Image numbers of at least KEY_DIR_MAX are drawn here directly; lower numbers go
          // through the player and NPC path below.
          if (app.gchr_image_num[num] >= KEY_DIR_MAX) {
            ptn = app.image_ptn[app.gchr_image_num[num]];
            // Bit 15 clear: the low 15 bits pick a chr_ptn_tbl row and the frame comes from facing
            // and animation counter. For example, with muki 2 and gchr_ptn_cnt 13, 13 / 2 / 3 = 2
            // gives column 10. Bit 15 set: the low 15 bits are used as a fixed pattern.
            if ((ptn & 32768) == 0) {
              ptn = chr_ptn_tbl[(ptn & 32767)][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
            } else {
              ptn &= 32767;
            }
            /*
             * イベントキャラの屈折描画
             */
            if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
              // While an event character has a fall line, its damage blink is cleared and its zoom
              // shrinks each frame. The shrink is 7 when it is the sub event character and
              // chr_eve_num is 0, and 3 otherwise, and happens only while the zoom is above 10.
              // For example, 100 becomes 97 and then 94.
              if (fallLine != 0) {
                fallIdx = -1;
                evZoom = app.draw_chr_zoom;
                if (num == app.chr_eve_num_sub) {
                  if (app.chr_eve_num == 0) {
                    fallIdx = app.chr_eve_num;
                    evZoom = app.draw_chr_zoom_fall[fallIdx];
                  }
                  app.draw_chr_zoom_idx_sub = num;
                } else {
                  app.draw_chr_zoom_idx = num;
                }
                // This value is replaced straight away by one of the two assignments below.
                app.draw_chr_line = fallLine - (app.scr_y + app.chr_eve_fal_siz);
                app.gchr_dam_cnt[num] = 0;
                if (fallIdx != -1) {
                  app.draw_chr_line = fallLine - app.scr_y;
                  if (evZoom > 10) {
                    evZoom -= 7;
                  }
                } else {
                  app.draw_chr_line = fallLine - app.scr_y;
                  if (evZoom > 10) {
                    evZoom -= 3;
                  }
                }
                // The shrunken zoom is stored in draw_chr_zoom in both cases, even when it was
                // read from draw_chr_zoom_fall.
                app.draw_chr_zoom = evZoom;
                drawMode = 1;
              }
            }
            /*
             * 画面内なら描画
             */
            if (inScreen != 0) {
              imgNum = app.gchr_image_num[num];
              imgIdx = chr_ptn_idx_tbl[imgNum][1];
              // Priority -100 and full alpha 100.
              draw_chr_sub(app, imgIdx, dx, dy, ptn, -100, 100, zoom);
            }
            // draw_chr_line is put back to scr_put_dot_size_y, so the line set for this character
            // does not carry over to the next one.
            app.draw_chr_line = app.scr_put_dot_size_y;
          } else {
            npcNum = ply_npc_get(app);
            priOff = 0;
            // The sub player, and the companion NPC when ply_npc_get returns a positive index, get
            // priority offset -2, so they sort behind characters at the same dy.
            if (num == app.ply_sub_num || npcNum > 0 && npcNum == num) {
              priOff = -2;
            }
            /*
             * ダメージカウンタが偶数以外はキャラクタ点滅
             */
            if (app.gchr_char_type[num] == 1 || app.gchr_move_type[num] == 9 || app.gchr_char_type[num] == 3 || app.gchr_char_type[num] == 8 || (app.gchr_dam_cnt[num] & 1) == 0) {
              /*
               * 音楽家の演奏中
               */
              if (num < 2 && app.scr_flg[KEY_DIR_25] != 0) {
                // This performance branch is used when the character is the controlled one or bit
                // 2 of scr_hensu[1394] is clear. Only the controlled character draws the performer
                // sprite; both set drawMode 0, so the normal sprite below is skipped.
                if (num == app.plyIdx || (app.scr_hensu[1394] & 2) == 0) {
                  if (num == app.plyIdx) {
                    musImg = 95;

                    // The frame comes from row KEY_DIR_25 and is drawn KEY_DIR_18 pixels up and
                    // left of the character.
                    ptn = chr_ptn_tbl[KEY_DIR_25][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
                    musIdx = chr_ptn_idx_tbl[musImg][1];
                    draw_chr_sub(app, musIdx, dx - KEY_DIR_18, dy - KEY_DIR_18, ptn, dy + priOff, 100, zoom);
                  }
                  drawMode = 0;
                  if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num) {
                    dispFlg |= 1;
                  }
                  if (app.gchr_change[num] >= 0) {
                    dispFlg |= 2;
                  }
                  if (plyNum != -1) {
                    dispFlg |= 4;
                  }
                  musicDrawn = true;
                }
              }
              /*
               * 演奏中
               */
              if (!musicDrawn && app.scr_flg[KEY_DIR_25] != 0 && npcNum > 0 && npcNum == num && ply_npc_act_chk(app) != 0) {
                // During a performance, the companion NPC is hidden while ply_npc_act_chk reports
                // it active.
                drawMode = 0;
              }

              else if (!musicDrawn && app.gchr_move_type[num] == 0) {

                // Slot 1 of image_ptn is shared and rewritten for each character just before it is
                // read through image_ptn[gchr_image_num] further down. It is set to row KEY_DIR_20
                // + num, KEY_DIR_22 + num or KEY_DIR_24 + num.
                app.image_ptn[1] = (short) (KEY_DIR_20 + num);

                actBit = KEY_DIR_0;

                if (num == 1) {
                  // Character 0 tests bit KEY_DIR_0 of scr_hensu[1394] and character 1 tests bit
                  // 4.
                  actBit = 4;
                }

                if ((app.scr_hensu[1394] & actBit) != 0) {

                  app.image_ptn[1] = (short) (KEY_DIR_22 + num);

                  if (num == app.ply_act_num) {

                    // The acting character copies the controlled character's animation counter, so
                    // both walk in step.
                    app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];

                    drawMode = 1;
                  }
                } else if ((app.ply_fmov_muki[num] & 4) != 0) {
                  // When bit 4 of ply_fmov_muki is set, the low two bits give the facing, 0 to 3.
                  app.image_ptn[1] = (short) (KEY_DIR_24 + num);
                  muki = app.ply_fmov_muki[num] & 3;
                }

                /*
                 * イベントキャラの屈折描画
                 */
                if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
                  if (fallLine != 0) {
                    // Same shrinking as the event branch above, except that characters 0 and 1
                    // shrink by 7 and keep their zoom in draw_chr_zoom_fall, while others shrink
                    // by 3 and use draw_chr_zoom.
                    fallZoom = app.draw_chr_zoom;
                    if (num < 2) {
                      fallZoom = app.draw_chr_zoom_fall[num];
                    }
                    if (num == app.chr_eve_num_sub) {
                      app.draw_chr_zoom_idx_sub = num;
                    } else {
                      app.draw_chr_zoom_idx = num;
                    }
                    app.gchr_dam_cnt[num] = 0;
                    if (num < 2) {
                      app.draw_chr_line = fallLine - app.scr_y;
                      if (fallZoom > 10) {
                        fallZoom -= 7;
                      }
                    } else {
                      app.draw_chr_line = fallLine - app.scr_y;
                      if (fallZoom > 10) {
                        fallZoom -= 3;
                      }
                    }
                    if (num < 2) {
                      app.draw_chr_zoom_fall[num] = fallZoom;
                    } else {
                      app.draw_chr_zoom = fallZoom;
                    }
                    drawMode = 1;
                  }
                }
              }
              /*
               * 描画可能なら描画する
               */
              if (drawMode > 0) {
                sinkFlg = 0;
                /*
                 * 画面内なら描画
                 */
                if (inScreen != 0) {
                  dispImg = app.gchr_image_num[num];
                  ptn = app.image_ptn[dispImg];
                  /*
                   * ザル乗ってる時
                   */
                  if (num >= 2) {
                    if (dispImg < KEY_DIR_MAX) {
                      // An NPC with gchr_spc 9 uses chr_ptn_tbl row 1 while ply_npc_chk is nonzero
                      // and bit 4 of ply_npc_muki is set.
                      if (app.gchr_spc[num] == 9 && ply_npc_chk(app) != 0) {
                        if ((app.ply_npc_muki & 4) != 0) {
                          ptn = 1;
                        }
                      }
                    }
                  }
                  if (sinkFlg != 0) {
                    if (chk_ply_spc(app, app.plyIdx, 4) != 0) {
                      app.gchr_ptn_cnt[num] = 0;
                      muki = 3;
                    }
                  }
                  /*
                   * 一時的な方向制御
                   */
                  if (num < 2) {
                    // suberi_key takes priority over chr_ptn_lock. A lock of -1 is ignored unless
                    // suberi_key is set, and key_vect_get returning -1 leaves the facing
                    // unchanged.
                    if (app.chr_ptn_lock[num] != 0 || app.suberi_key[num] != 0) {
                      if (app.chr_ptn_lock[num] != -1 || app.suberi_key[num] != 0) {
                        if (app.suberi_key[num] != 0) {
                          lockKey = (int) app.suberi_key[num];
                        } else {
                          lockKey = (int) app.chr_ptn_lock[num];
                        }
                        vect = key_vect_get(lockKey);
                        if (vect != -1) {
                          // With bit KEY_DIR_0 of scr_hensu[1394] set, only the direction is kept.
                          // Otherwise, bit 4 of the vector selects row KEY_DIR_24 + num instead of
                          // KEY_DIR_20 + num.
                          if ((app.scr_hensu[1394] & KEY_DIR_0) != 0) {
                            vect &= 3;
                          } else if ((vect & 4) != 0) {
                            app.image_ptn[1] = (short) (KEY_DIR_24 + num);
                            vect &= 3;
                          } else {
                            app.image_ptn[1] = (short) (KEY_DIR_20 + num);
                          }
                          ptn = app.image_ptn[app.gchr_image_num[num]];
                          muki = vect & KEY_DIR_3;
                          // The forced facing is written back to gchr_muki, so it stays after this
                          // frame.
                          app.gchr_muki[num] = (sbyte) muki;
                        }
                      }
                    }
                  }


                  if ((ptn & 32768) == 0) {
                    ptn = chr_ptn_tbl[(ptn & 32767)][muki * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
                  } else {
                    ptn &= 32767;
                  }
                  alpha = 100;
                  // Alpha starts at 100, or KEY_DIR_ANA_ALL when the controlled character is in
                  // the special state tested above.
                  if (halfAlpha != 0) {
                    alpha = KEY_DIR_ANA_ALL;
                  }
                  // ずり移動の場合、アルファにする
                  if (app.gchr_mtk_cnt[num] > 0 && (app.sysTim >> 1 & 1) != 0) {
                    // While the move timer runs, alpha drops to 75% on alternate pairs of frames
                    // (bit 1 of sysTim). For example, 100 becomes 75.
                    alpha = alpha * 75 / 100;
                  }
                  drawType = 1;
                  if (sinkFlg != 0) {
                    if (chk_ply_spc(app, app.plyIdx, 4) > 0 && chk_ply_spc(app, app.plyIdx, 4) < 10 && (app.sysTim >> 1 & 1) != 0) {
                      dy++;
                    }
                  }
                  if (drawType != 0) {
                    if (drawType == 2) {
                      draw_chr_sub(app, -1, dx, dy, ptn, dy + priOff, 100, zoom);
                    } else {
                      ctrlIdx = -1;

                      if (num == app.plyIdx) {
                        // Only the controlled character can have a pattern-control entry; -1 falls
                        // back to the normal sprite draw.
                        ctrlIdx = gchr_ptn_ctrl_idx_get(app, num);
                      }
                      if (ctrlIdx != -1) {
                        // The control sprite is drawn with a fixed offset of KEY_DIR_18 across and
                        // 59 down, at full alpha.
                        gchr_ptn_ctrl_draw(app, ctrlIdx, dx + KEY_DIR_18, dy + 59, dy + priOff, 100, zoom);
                      } else {

                        ptnIdx = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
                        
                          // With bit KEY_DIR_20 of gchr_flg2 set, the character's own gchr_alpha
                          // replaces the computed alpha.
                          if ((app.gchr_flg2[num] & KEY_DIR_20) != 0) {
                            draw_chr_sub(app, ptnIdx, dx, dy, ptn, dy + priOff, app.gchr_alpha[num], zoom);
                          } else {
                            if (upDisp != 0) {
                              // A nonzero upDisp queues the draw through gchr_up_disp instead of
                              // drawing it now.
                              gchr_up_disp(app, ptnIdx, dx, dy, ptn, dy + priOff, alpha, zoom);
                            } else {
                              draw_chr_sub(app, ptnIdx, dx, dy, ptn, dy + priOff, alpha, zoom);
                            }
                          }
                        
                      }
                    }
                  }
                  if (app.gchr_dmg[num] >= 0 && app.scr_hensu[11] != num) {
                    dispFlg |= 1;
                  }
                  if (app.gchr_change[num] >= 0) {
                    dispFlg |= 2;
                  }
                  if (plyNum != -1) {
                    dispFlg |= 4;
                  }
                }

              }
              // Reset after every character that gets this far, so a fall line set above affects
              // only this character.
              app.draw_chr_line = app.scr_put_dot_size_y;
            }
          }
        }
      }
    }
    // The display offsets are cleared on every exit that reaches this point.
    app.chr_disp_off_x = 0;
    app.chr_disp_off_y = 0;
    return;

  }

  /// <summary>
  /// クリアパレットエフェクト クリア
  /// </summary>
  private void ply_efe_draw_clr(GameLib app) {
    // Sets the palette effect counter back to 0.
    app.ply_plt_cnt = 0;
  }
  
  /**
   * 味方レベルアップアニメーション
   */
  private void lv_up_anim_draw(GameLib app, int x, int y, int wsx, int wsy, int pidx, int typ) {}
  /// <summary>
  /// キャラＴＭ，ＡＣ，ＭＴ，ＥＦ，分身，アニメカウンタ制御
  /// </summary>
  private void gctrl_gchr_cnt_ctrl(GameLib app, int num) {

    if (num < 2) {
      // Characters 0 and 1 with a negative scr_hensu entry (269 + num) keep all their counters
      // unchanged.
      if (app.scr_hensu[(269 + num)] < 0) {
        return;
      }
    }

    if ((app.gchr_flg[num] & KEY_DIR_20) == 0) {
      /*
       * 移動タイマーの制御
       */
      if (app.gchr_mtk_cnt[num] != 0) {
        // Each timer below counts down by one per call and stops at 0.
        app.gchr_mtk_cnt[num]--;
      }

      /*
       * 攻撃タイマーの制御
       */
      if (app.gchr_atk_cnt[num] != 0) {
        app.gchr_atk_cnt[num]--;
      }

      /*
       * 麻痺カウンタ
       */
      if (app.gchr_char_type[num] == 0) {
        // The slow counter runs only for char_type 0 and never goes below 0.
        if (app.ply_slw_cnt[num] > 0) {
          app.ply_slw_cnt[num]--;
        }
      }

      /*
       * 出現カウンタ
       */
      if (app.gchr_out_cnt[num] != 0) {
        app.gchr_out_cnt[num]--;
      }

      if (app.gchr_image_num[num] != 0) {
        if (app.gchr_image_num[num] < KEY_DIR_MAX) {
          // Damage counters only exist for image numbers below KEY_DIR_MAX; a negative counter is
          // clamped to 0.
          if (app.gchr_dam_cnt[num] > 0) {
            app.gchr_dam_cnt[num]--;
          } else {
            app.gchr_dam_cnt[num] = 0;
          }
          if ((app.gchr_flg[num] & 8) != 0) {
            // When the damage counter reaches 0 with flag 8 set, the hit state ends. A char_type 0
            // character with bit 1048576 set first copies its facing to gchr_move_muki.
            if (app.gchr_dam_cnt[num] == 0) {

              if (app.gchr_char_type[num] == 0) {
                if ((app.gchr_flg[num] & 1048576) != 0) {
                  app.gchr_move_muki[num] = app.gchr_muki[num];
                }
              }


              // -1049609 is ~1049608, which clears bits 8, 1024 and 1048576 together.
              app.gchr_flg[num] &= -1049609;
              if (app.gchr_hp[num] == 0) {
                // HP 0 at the end of the hit state sets plyDth and scr_hensu[0] to 1, but only for
                // the controlled character.
                if (num == app.plyIdx) {
                  app.plyDth = 1;
                  app.scr_hensu[0] = 1;
                }
              }
            }
          }
        }

        // Advances the animation counter that the draw divides by 6 to pick the walking frame.
        gchr_ptn_add(app, num, 1);
      }
    }
  }
  /// <summary>
  /// モンスターのアイテムをドロップの値設定
  /// </summary>
  private void mon_item_drop_set(GameLib app, int num) {
    int slot;
    int itemNo;
    int spdIdx;
    int rnd;
    int dropItem;

    int rateAdd = 0;
    dropItem = -1;
    // Weights 10 to 99 give ranks 1 to 9. Any other weight gives no drop.
    int rank = app.gchr_weight[num] / 10;
    if (rank > 0 && rank < 10) {
      for (itemNo = 0; itemNo < 9; itemNo++) {
        // A roll from 1 to 100 is made for each of the 9 items in turn, and the first item whose
        // chance is at least the roll drops. For example, with chances 0 and 30, a roll of 25 on
        // item 1 drops item 1. A chance of 0 never drops because the roll is at least 1.
        rnd = srnd(app) % 100 + 1;
        int rate = item_mst_tbl[rank][itemNo] & 255;
        if (rate > 0) {
          // rateAdd is 0 here, so the cap at 100 only matters for table values above 100.
          rate += rateAdd;
        }
        if (rate > 100) {
          rate = 100;
        }
        if (rnd <= rate) {
          dropItem = itemNo;
          break;
        }
      }

    }
    if (dropItem >= 0) {
      slot = spdIdx = 0;
      // Finds the first free slot, one whose itemDspCnt is 0. If all 8 are in use, the drop is
      // lost.
      for (; slot < 8; slot++) {
        if (app.itemDspCnt[slot] == 0) {
          break;
        }
      }
      if (slot < 8) {
        app.itemDspCnt[slot] = SYS_KEY_BUTTON_ON;
        app.itemDspTch[slot] = 0;
        app.itemDspIdx[slot] = item_get_tbl[dropItem];
        app.itemDspEfe[slot] = item_drp_efe[dropItem];
        // Positions are stored multiplied by KEY_DIR_4, with the base line KEY_DIR_4 below the
        // character's y.
        app.itemDspBseY[slot] = (app.gchr_y[num] + KEY_DIR_4) * KEY_DIR_4;
        // Centres the item on the character: with attribute width 32 and item width 16, it starts
        // (32 - 16) / 2 = 8 to the right of gchr_x.
        app.itemDspPosX[slot] = ((app.gchr_x[num] + ((app.gchr_atr_size_x[num] - get_chr_ptn_width(app, item_drp_efe[dropItem])) / 2)) * KEY_DIR_4);
        app.itemDspPosY[slot] = (app.gchr_y[num] * KEY_DIR_4);
        app.itemDspSpdX[slot] = ((short) (itemDspSpdX_tbl[spdIdx]));
        // The negative vertical speed starts the item moving toward smaller y.
        app.itemDspSpdY[slot] = -32;
      }
    }
  }
}
