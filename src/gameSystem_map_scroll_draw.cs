/*
 * Scrolls and draws a tile field in 60-pixel cells, for one view or two side-by-side views.
 * gctrl_v2_scr_push and gctrl_v2_scr_pop copy one view's scroll state between the per-view v2_
 * arrays and the shared scroll fields on app, which every other method here reads and writes. For
 * each view, gctrl_scroll_map sets the target position scr_now_x/scr_now_y. gctrl_scr_map_write
 * then moves the drawn position scr_x/scr_y toward that target and passes it to gctrl_map_write,
 * once per tile layer, with characters drawn between the layers. mini_map_write reuses the same
 * shared fields for a scaled-down pass and restores every one it changes.
 */
using System;


using Texture2D = UnityEngine.Texture2D;

using Image = UnityEngine.UI.Image;
using Exception = System.Exception;

using Debug = UnityEngine.Debug;

using TextAlignment = UnityEngine.TextAlignment;

using Color = UnityEngine.Color;
using Mathf = UnityEngine.Mathf;

using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Rect = UnityEngine.Rect;

using KeyCode = UnityEngine.KeyCode;

using ASprInfo = SpriteUtil.ASprInfo;

public partial class gameSystem
{
    // By map_png_name_tbl entry and layer: animated tile runs (none).
    int[][][][] map_ani_ofs_tbl = { };
    // By map: the first tile id drawn over the characters (none below 600).
    int[] map_kabuse_start_tbl = { 600, 600 };
    // By map: the tile drawn for an empty (0xffff) cell.
    int[] map_null_parts_idx_tbl = { 1, 1 };
    // By map: pairs of scroll stop area and the tile drawn outside the map there.
    int[][] map_over_ptn_tbl = { new int[] { 0, 1 }, new int[] { 0, 1 } };
    // The transparency (percent) of the tapped-destination mark over ten steps of four frames: it blinks.
    int[] mark_alpha_tbl = { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10 };
    /// <summary>
    /// Set to -1 by gctrl_scroll_map and after each view is drawn; gctrl_v2_ctrl_draw copies it
    /// into mini_map_posi_w before drawing a view.
    /// </summary>
    int mini_map_posi;
    int mini_map_posi_w;
    /// <summary>
    /// Sets the target scroll position scr_now_x/scr_now_y. In mode 0 with scr_flg[KEY_DIR_1] set,
    /// it follows view_x/view_y. Otherwise it centres on xpos/ypos. It also sets map_rewrite_flg so
    /// that gctrl_scr_map_write redraws.
    /// </summary>
    void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
    {
  int a = 0, b = 0, f, g = 0, h = 0, i;

  // When following view_x/view_y, only the edge being moved toward is clamped: the far edge when
  // moving forward, scr_min when moving back.
  if(mode == 0 && app.scr_flg[KEY_DIR_1] != 0){
    i = app.scr_now_x;
    a = app.view_x - app.scr_now_x;
    if(a > 0){
      app.scr_now_x = app.view_x;
      if(app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x){
        app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
      }
    } else if(a < 0){
      app.scr_now_x = app.view_x;
      if(app.scr_now_x < app.scr_min_x){
        app.scr_now_x = app.scr_min_x;
      }
    }
    a = app.view_y - app.scr_now_y;
    if(a > 0){
      app.scr_now_y = app.view_y;
      if(app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y){
        app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
      }
    } else if(a < 0){
      app.scr_now_y = app.view_y;
      if(app.scr_now_y < app.scr_min_y){
        app.scr_now_y = app.scr_min_y;
      }
    }
  } else {
    i = app.scr_now_x;
    int r = app.scr_now_y;
    app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + KEY_DIR_18;
    app.scr_now_y = ypos - app.scr_put_dot_size_y / 2 + KEY_DIR_18;
    int u = 0;
    int v = 600;

    int w = app.gchr_x[app.plyIdx];
    int x = app.gchr_y[app.plyIdx];

    int y, z;

    // On a looping map the view is not clamped. Instead, a player within 600 pixels of an edge is
    // moved to the mirrored spot near the other edge. Example: min 0, max 6000, player x 500 gives
    // ah = 100 and new x = 5300. Bits 1 and 4 mark an x wrap, and bits 2 and 8 mark a y wrap.
    if(app.scr_loop_flg != 0)
        {
      if(w < app.scr_min_x + v){
        int ah = app.scr_min_x + v - w;
        w = app.scr_max_x - v - ah;
        u |= 1;
      } else if(w > app.scr_max_x - v){
        int @as = w - (app.scr_max_x - v);
        w = app.scr_min_x + v + @as;
        u |= 4;
      }
    } else if(app.scr_now_x < app.scr_min_x){
      app.scr_now_x = app.scr_min_x;
    } else if(app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x){
      app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
    }

    if(app.scr_loop_flg != 0)
        {
      if(x < app.scr_min_y + v){
        int aw = app.scr_min_y + v - x;
        x = app.scr_max_y - v - aw;
        u |= 2;
      } else if(x > app.scr_max_y - v){
        int bg = x - (app.scr_max_y - v);
        x = app.scr_min_y + v + bg;
        u |= 8;
      }
    } else if(app.scr_now_y < app.scr_min_y){
      app.scr_now_y = app.scr_min_y;
    } else if(app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y){
      app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
    }

    // After a wrap, objects drawn over the map are shifted by the same distance as the player, so
    // they keep their place relative to the player, and the player is warped with its facing kept.
    if(u != 0){
      y = z = 0;
      if((u & 5) != 0){
        y = w - app.gchr_x[app.plyIdx];
      }
      if((u & 10) != 0){
        z = x - app.gchr_y[app.plyIdx];
      }
      map_top_obj_ofs_add(app, y, z);
      gctrl_chara_worp(app, app.plyIdx, (short)w, (short)x, app.gchr_muki[app.plyIdx]);
    }
  }

  // b and f are how much the map is larger than the view. When the map is narrower, half of the
  // negative difference centres it. Example: a 600-pixel map in a 960-pixel view gives b = -360,
  // so scr_now_x = scr_min_x - 180.
  b = app.scr_max_x - app.scr_min_x - ssizex;
  f = app.scr_max_y - app.scr_min_y - ssizey;

  if(b <= 0){
    b /= 2;
    app.scr_now_x = app.scr_min_x + b;
  }
  if(f <= 0){
    f /= 2;
    app.scr_now_y = app.scr_min_y + f;
  }

  // The wind on top objects is reset only when the horizontal scroll actually moved this call.
  if(app.map_top_obj_wind_flg != 0 && i != app.scr_now_x){
    map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
  }

  g = h = 0;
  app.add_scr_x_work = 0;
  app.add_scr_y_work = 0;

  // A pending scroll initialisation discards the extra offset add_scr_x/add_scr_y.
  if(app.next_sroll_init > 0){
    app.add_scr_x = app.add_scr_y = 0;
  }

  mini_map_posi = -1;


  // Mode 0 keeps add_scr_x/add_scr_y. Any other mode clears them so the view sits exactly on the
  // computed target.
  if (mode == 0){
  } else {
    app.add_scr_x_work = 0;
    app.add_scr_y_work = 0;
    app.add_scr_x = 0;
    app.add_scr_y = 0;
  }

  app.map_rewrite_flg = 1;
}

/// <summary>
/// Moves the scroll only when xpos/ypos leaves a dead zone of half a cell around the view centre,
/// and only by the excess. Example: cell 60, view 960, scr_now_x 0, xpos 530 gives a = 50, so
/// scr_now_x becomes 20. The result is clamped to the map bounds.
/// </summary>
void gctrl_scroll_base_pos_get(GameLib app, int xpos, int ypos){
  int a;
  a = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
  if(a > app.map_cel_size / 2){
    app.scr_now_x += a - app.map_cel_size / 2;
    if(app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x){
      app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
    }
  }
  if(a < -app.map_cel_size / 2){
    // a - -map_cel_size / 2 adds half a cell, so only the part of a beyond -half a cell is
    // applied.
    app.scr_now_x += a - -app.map_cel_size / 2;
    if(app.scr_now_x < app.scr_min_x){
      app.scr_now_x = app.scr_min_x;
    }
  }

  a = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
  if(a > app.map_cel_size / 2){
    app.scr_now_y += a - app.map_cel_size / 2;
    if(app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y){
      app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
    }
  }
  if(a < -app.map_cel_size / 2){
    app.scr_now_y += a - -app.map_cel_size / 2;
    if(app.scr_now_y < app.scr_min_y){
      app.scr_now_y = app.scr_min_y;
    }
  }
}

/// <summary>
/// Returns a left scroll edge that centres a span siz pixels wide starting at xpos, clamped to the
/// map. Example: view 960, siz 60, xpos 600 gives 150.
/// </summary>
int gctrl_scroll_base_x_get(GameLib app, int xpos, int siz){
  int a;

  a = xpos - (app.scr_put_dot_size_x - siz) / 2;
  if(a > app.scr_max_x - app.scr_put_dot_size_x){
    a = app.scr_max_x - app.scr_put_dot_size_x;
  } else if(a < app.scr_min_x){
    a = app.scr_min_x;
  }
  return a;
}

/// <summary>
/// Same as gctrl_scroll_base_x_get, for the vertical axis.
/// </summary>
int gctrl_scroll_base_y_get(GameLib app, int ypos, int siz){
  int a;

  a = ypos - (app.scr_put_dot_size_y - siz) / 2;
  if(a > app.scr_max_y - app.scr_put_dot_size_y){
    a = app.scr_max_y - app.scr_put_dot_size_y;
  } else if(a < app.scr_min_y){
    a = app.scr_min_y;
  }
  return a;
}

/// <summary>
/// Nothing is drawn for an unloaded map with zero width. A redraw happens only for the mini map
/// (999), after a scroll change, or when bit 0 of cptDrw is set.
/// </summary>
void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode){
  if(app.map_size_x == 0){
    return;
  }
  if(put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0)
    {
    int a, b, f, g, h;

    // Only the base layer and the mini map move scr_x/scr_y. Overlay modes 1 and 2 reuse the
    // position already set this frame, so every layer lines up.
    if(put_mode == 0 || put_mode == 999){
      int i = a = app.scr_now_x + app.add_scr_x - app.scr_x;
      int r = b = app.scr_now_y + app.add_scr_y - app.scr_y;

      if(i < 0){
        i *= -1;
      }

      if(r < 0){
        r *= -1;
      }

      // The view jumps straight to the target on a pending initialisation, on the -9999 value in
      // scr_x, or when it is more than 300 pixels away on either axis. Each such jump uses up one
      // count of next_sroll_init.
      if(app.next_sroll_init != 0 || app.scr_x == -9999 || i > 300 || r > 300)
          {
        app.scr_x = app.scr_now_x + app.add_scr_x;
        app.scr_y = app.scr_now_y + app.add_scr_y;
        if(app.next_sroll_init > 0)
            app.next_sroll_init--;
      }else
    {
        int u;

        // u is the largest step per call: 600 while following view_x/view_y, otherwise KEY_DIR_3.
        // It is raised to KEY_DIR_18 on free single-step walking when at top speed or when
        // scr_flg[KEY_DIR_25] is set.
        if(put_mode == 0 && app.scr_flg[KEY_DIR_1] != 0)
        {
          u = 60 * 10;
        }else
        {
          u = KEY_DIR_3;
          if(app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1){//一歩づつ
            if(speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_25] != 0){
              u = KEY_DIR_18;
            }
          }
        }

        if(i + app.add_scr_x_work <= u){
          app.scr_x = app.scr_now_x + app.add_scr_x;
        }else{
          if(i + app.add_scr_x_work > u){
            i = u - app.add_scr_x_work;
          }
          if(a < 0){
            i *= -1;
          }
          app.scr_x += i + app.add_scr_y_work;
        }

        // A distance within the step lands exactly on the target. Otherwise the view moves u minus
        // the work offset toward it. Example: r = 100, work 0, u = 16, target above gives scr_y -=
        // 16.
        if(r + app.add_scr_y_work <= u){
          app.scr_y = app.scr_now_y + app.add_scr_y;
        }else{
          if(r + app.add_scr_y_work > u){
            r = u - app.add_scr_y_work;
          }
          if(b < 0){
            r *= -1;
          }
          app.scr_y += r + app.add_scr_y_work;

        }
      }
    }

    // f and g hold the shake offset. They are added only to the drawing position, so scr_x/scr_y
    // stay unshaken.
    f = g = 0;//地震中のオフセット座標記憶用

    if(put_mode == 0 || put_mode == 1 || put_mode == 2){
      //画面揺れ中
      if(app.efe_draw_flg == 7 && app.efe_draw_time > 1){
        h = (app.efe_draw_st_time - app.efe_draw_time) % 6;
        f = shake_pos_tbl[h][0];
        g = shake_pos_tbl[h][1];
        if(put_mode == 0){
          __setColor(app, 0x000000);
          shared_data.fill_tex_no = -1;
          _fillRect(-screen_ofx,0,screen_width,screen_height);
        }
      }
    }
    gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + f, app.scr_y + g, app.scr_put_size_x, app.scr_put_size_y, put_mode);
  }
}

/// <summary>
/// Draws one tile layer. sx/sy are a scroll position in pixels, and sizex/sizey are a view size in
/// cells. Put modes: 0 is the base layer, 2 is overlay tiles below the characters, 1 is overlay
/// tiles above them, and 999 is the scaled mini map.
/// </summary>
void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode){
  int a, b, f, g, h, i, r, u, v, w, x, y, z, ah, @as, aw, bg, by, ch, cw, cx, cy, @do, ed;
  int ev = 9999, ex = sizex;
  int ey;
  int hp = 0xffff;

  if(app.map_size_x == 0){
    return;
  }

  wx -= screen_ofx;
  // sizex and sizey become the right and bottom screen edges in pixels, and the loops run until
  // these edges.
  @as = sizex = wx + 60 * sizex;
  aw = sizey = wy + 60 * sizey;
  y = z = 60;
  // v/w is the pixel offset inside the first tile, kept non-negative for negative scroll. y/z is
  // the width/height drawn of that first tile. Example: sx = -70 gives v = 50 and y = 10.
  if(sx < 0){
    v = 60 - -sx % 60;
    v %= 60;
  } else {
    v = sx % 60;
  }
  if(v != 0){
    y = 60 - v;
  }
  if(sy < 0){
    w = 60 - -sy % 60;
    w %= 60;
  } else {
    w = sy % 60;
  }
  if(w != 0){
    z = 60 - w;
  }

  ah = z;

  // Rounds the cell index down for negative positions. Example: -70 gives (-70 - 59) / 60 = -2,
  // whose cell spans pixels -120 to -61.
  if(sx < 0){
    sx = (sx - (60 - 1)) / 60;
  } else {
    sx /= 60;
  }
  if(sy < 0){
    sy = (sy - (60 - 1)) / 60;
  } else {
    sy /= 60;
  }

  // f, g, x and ah keep the first row's screen y, cell y, source offset and height, so each column
  // restarts from them.
  f = wy;
  g = sy;
  x = w;

  h = app.scr_min_x / 60;
  i = app.scr_max_x / 60;
  r = app.scr_min_y / 60;
  u = app.scr_max_y / 60;

  __setColor(app, 0x000000);

  if (put_mode == 999)
    {
        sizex /= app.mini_map_zoom;
        sizey /= app.mini_map_zoom;
    }

  // sys_flag_3gs is saved in bg and restored at the end. The mini map keeps it as 1 or 0, and the
  // other modes clear it while drawing.
  bg = shared_data.sys_flag_3gs;
  if(put_mode == 999){
    if(bg != 0){
      shared_data.sys_flag_3gs = 1;
    } else {
      shared_data.sys_flag_3gs = 0;
    }
  } else {
    shared_data.sys_flag_3gs = 0;
    // Animation is looked up only when this layer has an entry in map_ani_ofs_tbl for the current
    // map image. With the table empty, ev stays 9999 and no tile animates.
    a = gctrl_map_png_idx_get(app);
    if(a >= 0 && a < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[a][put_mode][0][0] != -1){
      ev = a;
    }
  }

  // When zoomed, the area is widened by half the column count on the left and right, six rows
  // above and five rows plus 20 pixels below, so the scaled layer still covers the screen.
  if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
  {
    cw = (ex + 1) / 2;

    wx -= cw * 60;
    wy -= 60 * 6;
    sx -= cw;
    sy -= 6;
    sizex += cw * 60;
    sizey += 60 * 5 + 20;

    f = wy;
    g = sy;
  }

  // For the base layer, cells outside the map show the tile paired in map_over_ptn_tbl with the
  // player's current stop area. With no match, hp stays 0xffff and the null tile is used.
  if(put_mode == 0){
    ey = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
    for(cw = 0; cw < map_over_ptn_tbl[app.scr_hensu[299]].Length; cw += 2){
      if(map_over_ptn_tbl[app.scr_hensu[299]][cw] == ey){
        hp = map_over_ptn_tbl[app.scr_hensu[299]][cw + 1];
        break;
      }
    }
  }

  set_tex_pofs(0.5f);

  // Columns advance by cell index sx and screen x a. Rows restart from the saved first-row values
  // each column.
  for(a = wx; a < sizex; sx++){
    wy = f;
    sy = g;
    w = x;
    z = ah;

    for(b = wy; b < sizey; sy++){
      // Outside the map bounds, overlay layers draw nothing (-1) and the base layer uses hp.
      // Inside, overlays read map_ex_data's low byte and the base reads map_data_put's low 16
      // bits.
      if(sy < r || sy >= u || sx < h || sx >= i){
        if(put_mode == 1 || put_mode == 2)
        {
          by = -1;
        }else
        {
          by = hp;
        }
      } else if(put_mode == 1 || put_mode == 2){
        by = app.map_ex_data[sx][sy];
        if(by != -1){
          by &= 0xff;
        }
      } else {
        by = app.map_data_put[sx][sy] & 0xffff;
      }

      // An empty cell (0xffff) is replaced by the map's null tile.
      if(by == 0xffff){
        by = map_null_parts_idx_tbl[app.null_parts_map_num] & 0xff;
      }
      if(by == 0xffff){
        if(put_mode == 0){
          drawImageMap(app, -1, a, b, v, w, y, z);
        } else if(put_mode == 999){
          drawImageMapSml(app, -1, a, b, v, w, y, z);
        }
      } else {
        // Each animation entry is {tile, period, frames...}. The frame index is sysTim / period
        // modulo the frame count plus one, and index 0 keeps the original tile. Example: {10, 8,
        // 11, 12} at sysTim 20 gives 2 % 3 = 2, so tile 12.
        if(put_mode != 999 && ev != 9999){
          for(cx = 0; cx < map_ani_ofs_tbl[ev][put_mode].Length; cx++){
            cy = map_ani_ofs_tbl[ev][put_mode][cx].Length - 1;
            ed = map_ani_ofs_tbl[ev][put_mode][cx][0];
            @do = map_ani_ofs_tbl[ev][put_mode][cx][1];
            if(ed == by){
              cw = app.sysTim / @do % cy;
              if(cw != 0){
                by = map_ani_ofs_tbl[ev][put_mode][cx][2 + cw - 1];
                break;
              }
            }
          }
        }
        if(put_mode == 0){
          drawImageMap(app, by, a, b, v, w, y, z);
        } else if(put_mode == 999){
          drawImageMapSml(app, by, a, b, v, w, y, z);
        } else if(sx >= 0 && sy >= 0 && by != -1) {
          if(put_mode == 1 && by >= map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_5){
            drawImageMapUP(app, by, a, b, v, w, y, z);
          }else if(put_mode == 2 && by < map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_5){
            drawImageMapUP(app, by, a, b, v, w, y, z);
          }
        }
      }

      // After the first row, tiles start at offset 0. The last row's height is cut so it ends
      // exactly at sizey. On the mini map the overrun is in scaled pixels and is multiplied back
      // by the zoom, so with zoom 4 an overrun of 5 screen pixels cuts 20 source pixels.
      w = 0;
      if(put_mode == 999){
        b += z / app.mini_map_zoom;
        z = 60;
        if(b + 60 / app.mini_map_zoom > sizey){
          ch = b + 60 / app.mini_map_zoom - sizey;
          ch *= app.mini_map_zoom;
          z -= ch;
        }
      } else {
        b += z;
        z = 60;
        if(b + 60 > sizey){
          ch = b + 60 - sizey;
          z -= ch;
        }
      }
    }

    v = 0;
    if(put_mode == 999){
      a += y / app.mini_map_zoom;
      y = 60;
      if(a + 60 / app.mini_map_zoom > sizex){
        ch = a + 60 / app.mini_map_zoom - sizex;
        ch *= app.mini_map_zoom;
        y -= ch;
      }
    } else {
      a += y;
      y = 60;
      if(a + 60 > sizex){
        ch = a + 60 - sizex;
        y -= ch;
      }
    }
  }
  set_tex_pofs(0f);
  // The base layer's queued sprite requests are sorted and sent at once, so they lie below what is
  // drawn later.
  if(put_mode == 0){
    SprReqSort(0, shared_data.spr_req_cnt);
    SprReqTrans(0, shared_data.spr_req_cnt, 0);
  }
  shared_data.sys_flag_3gs = bg;
}

/// <summary>
/// Draws a scaled mini map centred on the view's character, only when the screen is not split. It
/// temporarily rewrites the shared scroll fields and restores all of them at the end.
/// </summary>
void mini_map_write(GameLib app, int x, int y, int szx, int szy){
  int a, b, f, g, h, i, r, u, v, w, z, ah, @as, aw, bg, by, ch, cw, cx;
  int[] cy = new int[2];
  int[] @do = new int[2];

  if(app.scr_hensu[290] != 0){
    return;
  }

  ch = app.scr_put_size_x;
  cw = app.scr_put_size_y;

  cy[0] = app.v2_scr_ofs_x[0];
  @do[0] = app.v2_scr_ofs_y[0];
  cy[1] = app.v2_scr_ofs_x[1];
  @do[1] = app.v2_scr_ofs_y[1];

  cx = app.next_sroll_init;
  a = app.view_x;
  b = app.view_y;
  f = app.scr_now_x;
  g = app.scr_now_y;
  r = app.scr_put_dot_size_x;
  u = app.scr_put_dot_size_y;
  h = app.scr_max_x;
  i = app.scr_max_y;
  v = app.scr_min_x;
  w = app.scr_min_y;

  z = app.add_scr_x;
  ah = app.add_scr_y;
  @as = app.add_scr_x_work;
  aw = app.add_scr_y_work;

  bg = app.scr_x;
  by = app.scr_y;

  app.scr_put_size_x = szx;app.scr_put_size_y = szy;
  app.scr_put_dot_size_x = szx * 60;app.scr_put_dot_size_y = szy * 60;

  app.add_scr_x = app.add_scr_y = 0;
  app.add_scr_x_work = app.add_scr_y_work = 0;

  // Centres on the character, and next_sroll_init = 1 makes gctrl_scr_map_write jump to the target
  // instead of easing toward it.
  app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
  app.scr_x = app.scr_now_x;app.scr_y = app.scr_now_y;
  gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
  app.next_sroll_init = 1;

  gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);

  app.scr_x = app.scr_now_x;app.scr_y = app.scr_now_y;

  // The 2D offset places the mini map at x, y on screen during the 999 pass and is cleared right
  // after.
  shared_data.sys_2d_ofs_x = x - 1;shared_data.sys_2d_ofs_y = y - 1;
  gctrl_scr_map_write(app, 0, 0, 999);
  shared_data.sys_2d_ofs_x = 0;shared_data.sys_2d_ofs_y = 0;
  SprReqSort(0, shared_data.spr_req_cnt);SprReqTrans(0, shared_data.spr_req_cnt, 1);

  int ed, ev;
  int ex = shared_data.fill_tex_no;

  // The character's cell is marked at its scaled position. Bit 2 of sysTim switches the colour
  // every four frames, so the mark blinks, and fill_tex_no is restored afterwards.
  ed = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x) / app.mini_map_zoom;
  ev = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y) / app.mini_map_zoom;

  if((app.sysTim >> 2 & 1) != 0){
    shared_data.fill_tex_no = -1;
    __setColor(app, 0xff19e7);
  } else {
    __setColor(app, 0x000000);
    shared_data.fill_tex_no = -1;
  }
  _fillRect(ed, ev, 60 / app.mini_map_zoom, 60 / app.mini_map_zoom);

  __setColor(app, 0x000000);
  shared_data.fill_tex_no = ex;

  int ey;

  // On the map named by scr_hensu[1402], cell (scr_hensu[1403], scr_hensu[1404]) is marked only if
  // its scaled box overlaps the view.
  if(app.mapNum == app.scr_hensu[1402]){
    int hp, ht, id;

    ey = app.scr_hensu[1403] * 60;hp = app.scr_hensu[1404] * 60;
    ht = ey - app.scr_x;
    id = hp - app.scr_y;
    if(ht + 60 / app.mini_map_zoom > 0 && ht < app.scr_put_dot_size_x && id + 60 / app.mini_map_zoom > 0 && id < app.scr_put_dot_size_y){
      ed = x + ht / app.mini_map_zoom;
      ev = y + id / app.mini_map_zoom;
      mini_map_obj_pos_draw(app, ed, ev, 60 / app.mini_map_zoom);
    }
  }

  app.next_sroll_init = cx;

  app.view_x = a;
  app.view_y = b;
  app.scr_now_x = f;
  app.scr_now_y = g;
  app.scr_put_dot_size_x = r;
  app.scr_put_dot_size_y = u;
  app.scr_max_x = h;
  app.scr_max_y = i;
  app.scr_min_x = v;
  app.scr_min_y = w;
  app.add_scr_x = z;
  app.add_scr_y = ah;
  app.add_scr_x_work = @as;
  app.add_scr_y_work = aw;
  app.scr_x = bg;
  app.scr_y = by;

  app.v2_scr_ofs_x[0] = cy[0];
  app.v2_scr_ofs_y[0] = @do[0];
  app.v2_scr_ofs_x[1] = cy[1];
  app.v2_scr_ofs_y[1] = @do[1];

  app.scr_put_size_x = ch;app.scr_put_size_y = cw;
}

/// <summary>
/// Per view, the draw order is: base layer, overlay tiles under the characters, characters, overlay
/// tiles over them, then balloons, top objects and top characters. Sprite requests are flushed
/// between these groups so each lies above the last.
/// </summary>
void gctrl_v2_ctrl_draw(GameLib app){
  top_draw_chr_init(app);//フィールド中のキャラを描画する前に呼び出し
  int a, b, f, g;
  for(a = 0; a <= app.scr_hensu[290]; a++){
    app.v2_scr_idx = a;
    app.v2_scr_chr = app.scr_hensu[291 + a];
    v2_scr_push(app, a);

    // While zoomed, clipping is off during the view and turned back on after it.
    if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0){
      clip_enable_flg = false;
    }

    // One view uses the full screen. With two views, each scrolls over half the screen width.
    if(app.scr_hensu[290] == 0){
      gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
    }else
    {
      gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], screen_width / 2, 0, screen_width / 2, screen_height, 0);
    }
    mini_map_posi_w = mini_map_posi;
    // scr_flg[59] skips all drawing for the view, but its scroll state is still computed and
    // saved.
    if(app.scr_flg[59] == 0){
      gctrl_scr_map_write(app, app.v2_scr_ofs_x[a], app.v2_scr_ofs_y[a], 0);
      gctrl_scr_map_write(app, app.v2_scr_ofs_x[a], app.v2_scr_ofs_y[a], 2);

      SprReqSort(0, shared_data.spr_req_cnt);
      SprReqTrans(0, shared_data.spr_req_cnt, 1);

      cobweb_draw(app);
      char_disp(app);
      gctrl_scr_map_write(app, app.v2_scr_ofs_x[a], app.v2_scr_ofs_y[a], 1);
      char_disp_sub(app);
      // The tapped-destination mark is drawn only with a target and a talk id other than 9999. Its
      // value steps every four frames, for example sysTim 20 gives table index 5, so 100 - 50 =
      // 50.
      if(app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999){
        b = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
        f = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy;
        draw_ptn_sub2(app, 219, b, f + KEY_DIR_20, 100, 100, 0, 100 - mark_alpha_tbl[app.sysTim / 4 % 10], 100, 0, 0, 0, 0, 0, 0);
      }
      // Pending requests are flushed with sys_flag_3gs cleared, then the flag is put back.
      if(shared_data.sys_flag_3gs != 0){
        int h = shared_data.sys_flag_3gs;
        shared_data.sys_flag_3gs = 0;
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);
        shared_data.sys_flag_3gs = h;
      }

      fukidasi_draw(app);

      map_top_obj_chk(app);
      map_top_obj_draw(app);

      top_draw_chr_disp(app);//フィールド中のキャラを描画する
      SprReqSort(0, shared_data.spr_req_cnt);
      SprReqTrans(0, shared_data.spr_req_cnt, 1);
      mini_map_posi = -1;
    }
    if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0){
      clip_enable_flg = true;
    }
    v2_scr_pop(app, a);
  }
  // With two views, a two-pixel white line is drawn at the left edge of view 1 as the divider.
  if(app.scr_hensu[290] != 0){
    __setColor(app, 0xffffff);
    _fillRect(app.v2_scr_ofs_x[1] - 1,app.v2_scr_ofs_y[1],2,app.v2_scr_put_dot_size_y[1]);
  }

  map_floor_num_sp_get(app);
  if(app.map_floor_num_flo != 0){
    map_floor_num_draw(app);
  }

  req_flush(1);
  g2d_req_init(layer_zoom[cam_layer]);

  // Draws a pulsing colour band down both screen edges, driven by scr_hensu[1106], only during
  // free field play with enemies on the map.
  if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.encounter_init_flg == 0 && app.map_emy_flg != 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && app.scr_flg[KEY_DIR_25] != 2 && app.scr_flg[KEY_DIR_25] != 3){
    int[] i = {100, 90, 80, 70, 80, 90};
    int r = 0;
    int u = 960;
    int v = 1;
    b = app.gchr_x[app.plyIdx] / app.map_cel_size;
    f = app.gchr_y[app.plyIdx] / app.map_cel_size;
    // The band is suppressed when the player's cell in map_emy_data is negative under the listed
    // flag conditions. The 250 bounds keep the array lookup in range.
    if(b >= 0 && b < 250 && f >= 0 && f < 250 && app.map_emy_data[b][f] < 0 && app.scr_flg[KEY_DIR_25] == 0 && app.scr_flg[KEY_DIR_16] >= KEY_DIR_4){
      v = 0;
    }
    g = 0;
    // Lower values give red, then orange, then yellow. Within the orange and yellow bands, the
    // green part drops by 0x2a00 per step of four. Example: 20 in the orange range gives 3 steps,
    // 0xff8000 becomes 0xff0200.
    if(app.scr_hensu[1106] <= KEY_DIR_8){
      g = 0xff0000;
    } else if(app.scr_hensu[1106] <= KEY_DIR_24){
      g = 0xff8000;
      if(app.scr_hensu[1106] <= KEY_DIR_20){
        g -= 0x2a00 * (8 - app.scr_hensu[1106] / 4);
      }
    } else if(app.scr_hensu[1106] <= KEY_DIR_MAX){
      g = 0xffff00;
      if(app.scr_hensu[1106] <= KEY_DIR_ANA_ALL3){
        g -= 0x2a00 * (KEY_DIR_1 - app.scr_hensu[1106] / 4);
      }
    }
    if(g != 0 && v != 0){
      if(screen_ofx != 0){
        r = -screen_ofx;
        u = screen_width;
      }
      // The opacity is 80 percent of a pulse of 100 down to 70 and back, stepping every four
      // frames. The right band mirrors the left gradient.
      fillRectGradationRGB(r, 0, KEY_DIR_28, 640, g, g, 80 * i[app.sysTim / 4 % 6] / 100, 0, 1);
      fillRectGradationRGB(r + u - KEY_DIR_28, 0, KEY_DIR_28, 640, g, g, 0, 80 * i[app.sysTim / 4 % 6] / 100, 1);
    }
  }
}

/// <summary>
/// Loads view idx's saved scroll state into the shared fields that the scroll and draw methods use.
/// scr_now_x comes from v2_scr_x.
/// </summary>
void gctrl_v2_scr_push(GameLib app, int idx){
  app.add_scr_x = app.v2_add_scr_x[idx];
  app.add_scr_y = app.v2_add_scr_y[idx];

  app.scr_x = app.scr_y = -1;

  app.scr_now_x = app.v2_scr_x[idx];
  app.scr_now_y = app.v2_scr_y[idx];

  app.scr_x = app.v2_old_scr_x[idx];
  app.scr_y = app.v2_old_scr_y[idx];

  app.scr_min_x = app.v2_scr_min_x[idx];
  app.scr_min_y = app.v2_scr_min_y[idx];
  app.scr_max_x = app.v2_scr_max_x[idx];
  app.scr_max_y = app.v2_scr_max_y[idx];
  app.scr_put_size_x = app.v2_scr_put_size_x[idx];
  app.scr_put_size_y = app.v2_scr_put_size_y[idx];
  app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
  app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
  app.scr_ofs_x = app.v2_scr_ofs_x[idx];
  app.scr_ofs_y = app.v2_scr_ofs_y[idx];
}

/// <summary>
/// Saves the shared scroll fields back for view idx. scr_now_x goes into both v2_scr_x and
/// v2_scr_now_x.
/// </summary>
void gctrl_v2_scr_pop(GameLib app, int idx){
  app.v2_old_scr_x[idx] = app.scr_x;
  app.v2_old_scr_y[idx] = app.scr_y;
  app.v2_scr_x[idx] = app.scr_now_x;
  app.v2_scr_y[idx] = app.scr_now_y;
  app.v2_add_scr_x[idx] = app.add_scr_x;
  app.v2_add_scr_y[idx] = app.add_scr_y;
  app.v2_scr_now_x[idx] = app.scr_now_x;
  app.v2_scr_now_y[idx] = app.scr_now_y;
  app.v2_scr_min_x[idx] = app.scr_min_x;
  app.v2_scr_min_y[idx] = app.scr_min_y;
  app.v2_scr_max_x[idx] = app.scr_max_x;
  app.v2_scr_max_y[idx] = app.scr_max_y;
  app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
  app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
  app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
  app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
  app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
  app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
}

/// <summary>
/// Sets the scroll bounds used the next time view idx is loaded.
/// </summary>
void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y){
  app.v2_scr_min_x[idx] = min_x;
  app.v2_scr_min_y[idx] = min_y;
  app.v2_scr_max_x[idx] = max_x;
  app.v2_scr_max_y[idx] = max_y;
}

/// <summary>
/// The followed character, sizes and screen offset change only when map_continue_flg is set or bit
/// 2048 of scr_hensu[1394] is clear. The start position always moves to the character.
/// </summary>
void gctrl_v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y){
  if(app.map_continue_flg != 0 || (app.scr_hensu[1394] & 2048) == 0){
    app.scr_hensu[291 + idx] = (short)chr;
    app.v2_scr_put_size_x[idx] = put_x;app.v2_scr_put_size_y[idx] = put_y;
    app.v2_scr_put_dot_size_x[idx] = put_dot_x;app.v2_scr_put_dot_size_y[idx] = put_dot_y;
    app.v2_scr_ofs_x[idx] = ofs_x;app.v2_scr_ofs_y[idx] = ofs_y;
  }
  app.v2_scr_x[idx] = app.gchr_x[chr];
  app.v2_scr_y[idx] = app.gchr_y[chr];
}

/// <summary>
/// Returns 1 only for a character followed by view 1 but not by view 0. Any other case gives 0.
/// </summary>
int gctrl_v2_chr_view_idx_get(GameLib app, int chr){
  if(app.scr_hensu[292] == chr && app.scr_hensu[291] != chr){
    return 1;
  }
  return 0;
}

/// <summary>
/// Returns the first view whose area, extended one cell left and up, overlaps the character's box,
/// or -1 when none does.
/// </summary>
int gctrl_v2_chr_view_idx_area_get(GameLib app, int chr){
  int a;
  int b = app.gchr_x[chr];
  int f = app.gchr_y[chr];
  int g = app.gchr_atr_size_x[chr];
  int h = app.gchr_atr_size_y[chr];
  for(a = 0; a <= app.scr_hensu[290]; a++){
    if(b + g > app.v2_scr_x[a] - 60 && b < app.v2_scr_x[a] + app.v2_scr_put_dot_size_x[a] && f + h > app.v2_scr_y[a] - 60 && f < app.v2_scr_y[a] + app.v2_scr_put_dot_size_y[a]){
      return a;
    }
  }
  return -1;
}
}
