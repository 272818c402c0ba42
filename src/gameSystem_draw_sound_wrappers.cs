public partial class gameSystem {
    /// <summary>
    /// When nonzero, drawAtPointMapBuff_Write and drawAtPointMapBuff_WriteScale double the source
    /// rectangle (wx, wy, szx, szy) before drawing, so cut coordinates given at half scale address
    /// the texture at full scale.
    /// </summary>
    int draw_cut_bai_flg;
    /// <summary>
    /// When nonzero, the 2D wrappers here double screen positions before adding sys_2d_ofs_x/y.
    /// _fillRect, fillRectRGB and fillRectGradationRGB also double sizes, and drawTriangle_col
    /// doubles every point.
    /// </summary>
    int draw_pos_bai_flg;
    /// <summary>
    /// Per-slot countdown used by draw_req_effect: a slot spawns its particle only when this
    /// reaches 0, so a wait of 3 spawns on the fourth pass.
    /// </summary>
    static sbyte[] efe_buff_data_mk_wait = new sbyte[100];
    /// <summary>
    /// Per-slot start and target vectors, passed to efe_particle_set as tag and tag2.
    /// </summary>
    UnityEngine.Vector3[] efe_buff_hatudou_pos = new UnityEngine.Vector3[100];
    UnityEngine.Vector3[] efe_buff_target_pos = new UnityEngine.Vector3[100];
    /// <summary>
    /// The rows of these request tables start out null and request_img_data_clear writes into them,
    /// so each row must be allocated, at least as long as the column counts in request_data_reset,
    /// before that reset runs.
    /// </summary>
    static short[][] en_req_data = new short[90][];
    static short[][] img_req_data = new short[100][];
    static short[][] li_chk_buff = new short[90][];
    static short[][] li_other_data = new short[90][];
    static short[][] li_req_data = new short[100][];
    // Particle effects by number (0..399): offset x, y, z, size x, y, z, speed; all one plain effect here.
    float[,] pefe_dat_tbl = pefe_dat_tbl_make();
    string[] pefe_name_tbl = new string[400];	// the effect's file under efe/ (none shipped)
    /// <summary>
    /// Fills columns 3 to 6 (sizes and speed) with 1 and leaves offsets 0 to 2 at 0.
    /// efe_particle_set therefore adds nothing to positions and passes size through, so size 2
    /// gives scale 2, 2, 2.
    /// </summary>
    static float[,] pefe_dat_tbl_make()
    {
        float[,] tbl = new float[400, 7];
        for (int i = 0; i < 400; i++) { tbl[i, 3] = tbl[i, 4] = tbl[i, 5] = tbl[i, 6] = 1f; }
        return tbl;
    }
    static short[][] req_chk_buff = new short[100][];
    /// <summary>
    /// Only written, in efe_particle_set: the table size times the requested size, and the table
    /// speed of the last effect spawned.
    /// </summary>
    float req_efe_size;
    float req_efe_speed;
    /// <summary>
    /// Rows are cleared over KEY_DIR_0 columns by request_data_reset.
    /// </summary>
    static short[][] si_req_data = new short[USER_KEY_BUTTON_MAX][];
    /// <summary>
    /// sin_get reads indices 0 to 90, so this must hold at least 91 entries before any sin_get or
    /// cos_get call.
    /// </summary>
    int[] sin90_tbl;
 /// <summary>
 /// Scans all 100 effect slots. A slot is live while both its effect number and its file number are
 /// not -1; its wait counts down one per call, and at zero it spawns once.
 /// </summary>
 private void draw_req_effect(int mode, int z_mode)
 {
   for (int i = 0; i < 100; ++i) {
       if (this.shared_data.efe_buff_data_efe_no[i] != -1 && gameSystem.efe_buff_data_efe_file_no[i] != -1) {
           if (gameSystem.efe_buff_data_mk_wait[i] == 0) {
               if (this.shared_data.efe_buff_data_efe_no[i] < 300) {
                   // efe_buff_data_mode holds a 1-based character tag: tag - 1 below btl_ply_max
                   // spawns facing forward (rot 0, z_vec 1), any other spawns turned 180 with
                   // z_vec -1. Positions are stored in hundredths, so x 250 becomes 2.5f.
                   if (gameSystem.efe_buff_data_mode[i] - 1 < this.shared_data.btl_ply_max) {
                       this.efe_particle_set(this.shared_data.efe_buff_data_efe_no[i], (float) this.shared_data.efe_buff_data_x[i] / 100f, (float) this.shared_data.efe_buff_data_y[i] / 100f, (float) this.shared_data.efe_buff_data_z[i] / 100f, 0.0f, 1.0f, gameSystem.efe_buff_data_size[i], this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], "");
                   }else {
                       this.efe_particle_set(this.shared_data.efe_buff_data_efe_no[i], (float) this.shared_data.efe_buff_data_x[i] / 100f, (float) this.shared_data.efe_buff_data_y[i] / 100f, (float) this.shared_data.efe_buff_data_z[i] / 100f, 180.0f, -1.0f, gameSystem.efe_buff_data_size[i], this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], "");
                   }
               } else {
               }
               // Clearing the file number ends the slot, so each request spawns at most once;
               // numbers 300 and above are cleared without spawning.
               gameSystem.efe_buff_data_efe_file_no[i] = -1;
           } else {
               --gameSystem.efe_buff_data_mk_wait[i];
           }
       }
   }
   // draw_counter is reset after the whole pass, whether or not anything spawned.
   this.shared_data.draw_counter = 0;
 }
 /// <summary>
 /// Clears every row of each request table to -1 (idx -1 selects all rows); the row and column
 /// counts here must fit each table's allocated size.
 /// </summary>
 private void request_data_reset()
 {
   this.request_img_data_clear(gameSystem.img_req_data, -1, 100, 8);
   this.request_img_data_clear(gameSystem.si_req_data, -1, gameSystem.USER_KEY_BUTTON_MAX, gameSystem.KEY_DIR_0);
   this.request_img_data_clear(gameSystem.req_chk_buff, -1, 100, 2);
   this.request_img_data_clear(gameSystem.li_req_data, -1, 100, 5);
   this.request_img_data_clear(gameSystem.li_chk_buff, -1, 90, 100);
   this.request_img_data_clear(gameSystem.li_other_data, -1, 90, 6);
   this.request_img_data_clear(gameSystem.en_req_data, -1, 90, 11);
 }
 /// <summary>
 /// With idx -1, clears req_max rows of data_max entries each; with any other idx, clears only the
 /// first data_max entries of that one row, and req_max is ignored.
 /// </summary>
 private void request_img_data_clear(short[][] req_data, int idx, int req_max, int data_max)
 {
   int i4;
   if (idx == -1) {
       i4 = 0;
       for (; i4 < req_max; ++i4) {
           for (int k = 0; k < data_max; ++k) {
               req_data[i4][k] = -1;
           }
       }
   }else {
       i4 = 0;
       for (; i4 < data_max; ++i4) {
           req_data[idx][i4] = -1;
       }
   }
 }
 /// <summary>
 /// Coordinates arrive at half scale and are doubled here. Nonzero nflg fills, zero outlines; alpha
 /// 0 draws opaque, other values use half-transparent draws.
 /// </summary>
 private void draw_sikaku_3d(int x, int y, int z, int w, int h, int color, int nflg, int alpha, int ang)
 {
   x *= 2;
   y *= 2;
   w *= 2;
   h *= 2;
   // The check runs after doubling, so an input width of 240 becomes 480 and is then widened to
   // 960.
   if (w == 480) {
       w = 960;
   }
   // alpha 2 selects alpha_mode 1, which fillRectRGB treats as additive blending; alpha 3 selects
   // mode 2. The mode is reset to 0 at the end so it does not leak into later draws.
   if (alpha == 2) {
       this.shared_data.alpha_mode = 1;
   } else if (alpha == 3) {
       this.shared_data.alpha_mode = 2;
   }
   if (nflg != 0) {
       if (alpha != 0) {
           this.fillRectHalfAng(Glb.Wk.game_system.gameLibWork, x, y, z, w, h, color, ang);
           this.shared_data.draw_3d_flg = 1;
       } else {
           this.__setColor(Glb.Wk.game_system.gameLibWork, color);
           if (ang == 0) {
               // After a half-alpha or angled draw has set draw_3d_flg, the first plain 2D draw
               // calls i3d_flush and clears the flag, so consecutive plain draws flush only once.
               if (this.shared_data.draw_3d_flg == 1) {
                   this.i3d_flush();
                   this.shared_data.draw_3d_flg = 0;
               }
               // fillRect passes straight to __fillRect, so the 2D offset is added here by hand.
               this.fillRect(x + this.shared_data.sys_2d_ofs_x, y + this.shared_data.sys_2d_ofs_y, w, h);
           } else {
               // The angled opaque fill keeps the low 24 colour bits and forces the alpha byte to
               // 0xff. fillRectRGB then applies its own scaling and offset.
               this.fillRectRGB(x, y, w, h, (color & 16777215) | unchecked((int) 0xff000000), 0, 1);
               this.shared_data.draw_3d_flg = 1;
           }
       }
   } else if (alpha != 0) {
       this.drawRectHalf(Glb.Wk.game_system.gameLibWork, x, y, z, w, h, color, ang);
       this.shared_data.draw_3d_flg = 1;
   } else {
       this.__setColor(Glb.Wk.game_system.gameLibWork, color);
       if (ang == 0) {
           if (this.shared_data.draw_3d_flg == 1) {
               this.i3d_flush();
               this.shared_data.draw_3d_flg = 0;
           }
           this.drawRect(x, y, w, h);
       } else {
           this.drawRectPolyAng(Glb.Wk.game_system.gameLibWork, x, y, z, w, h, color, 0, ang);
           this.shared_data.draw_3d_flg = 1;
       }
   }
   this.shared_data.alpha_mode = 0;
 }
 /// <summary>
 /// Same pattern as draw_sikaku_3d: doubles radii and centre, maps alpha 2 and 3 to alpha_mode,
 /// uses half-alpha calls over 0 to 359 degrees, and flushes pending 3D work before plain circles.
 /// </summary>
 private void draw_circle_3d(int rx, int ry, int cen_x, int cen_y, int z, int color, int nflg, int alpha)
 {
   rx *= 2;
   ry *= 2;
   cen_x *= 2;
   cen_y *= 2;
   if (alpha == 2) {
       this.shared_data.alpha_mode = 1;
   } else if (alpha == 3) {
       this.shared_data.alpha_mode = 2;
   }
   if (nflg != 0) {
       if (alpha != 0) {
           this.fillCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
           this.shared_data.draw_3d_flg = 1;
       }else {
           if (this.shared_data.draw_3d_flg == 1) {
               this.i3d_flush();
               this.shared_data.draw_3d_flg = 0;
           }
           this.__setColor(Glb.Wk.game_system.gameLibWork, color);
           this._fillCircle(cen_x, cen_y, rx, ry);
       }
   } else if (alpha != 0) {
       this.drawCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
       this.shared_data.draw_3d_flg = 1;
   } else {
       if (this.shared_data.draw_3d_flg == 1) {
           this.i3d_flush();
           this.shared_data.draw_3d_flg = 0;
       }
       this.__setColor(Glb.Wk.game_system.gameLibWork, color);
       this._drawCircle(cen_x, cen_y, rx, ry);
   }
   this.shared_data.alpha_mode = 0;
 }
 /// <summary>
 /// Same scaling, alpha and flush rules as draw_sikaku_3d, applied to rounded rectangles with
 /// corner sizes rw and rh.
 /// </summary>
 private void draw_kadomaru_3d(int w, int h, int rw, int rh, int x, int y, int z, int color, int nflg, int alpha)
 {
   x *= 2;
   y *= 2;
   w *= 2;
   h *= 2;
   rw *= 2;
   rh *= 2;
   if (alpha == 2) {
       this.shared_data.alpha_mode = 1;
   } else if (alpha == 3) {
       this.shared_data.alpha_mode = 2;
   }
   if (nflg != 0) {
       if (alpha != 0) {
           this.fillRoundRectHalf(w, h, rw, rh, x, y, z, color);
           this.shared_data.draw_3d_flg = 1;
       }else {
           if (this.shared_data.draw_3d_flg == 1) {
               this.i3d_flush();
               this.shared_data.draw_3d_flg = 0;
           }
           this.__setColor(Glb.Wk.game_system.gameLibWork, color);
           this.fillRoundRect(x, y, w, h, rw, rh);
       }
   } else if (alpha != 0) {
       this.drawRoundRectHalf(w, h, rw, rh, x, y, z, color);
       this.shared_data.draw_3d_flg = 1;
   } else {
       if (this.shared_data.draw_3d_flg == 1) {
           this.i3d_flush();
           this.shared_data.draw_3d_flg = 0;
       }
       this.__setColor(Glb.Wk.game_system.gameLibWork, color);
       this.drawRoundRect(x, y, w, h, rw, rh);
   }
   this.shared_data.alpha_mode = 0;
 }
 /// <summary>
 /// Endpoints are doubled first, so any rotation happens in the doubled space.
 /// </summary>
 private void draw_line_3d(int x, int y, int x2, int y2, int z, int color, int alpha, int ang)
 {
   int[] pos;
   int cx;
   int cy;
   pos = new int[2];
   x *= 2;
   y *= 2;
   x2 *= 2;
   y2 *= 2;
   if (ang != 0) {
       // Normalises ang into 0 to 359, so -90 becomes 270 and 725 becomes 5.
       while (ang >= 360) {
           ang -= 360;
       }
       while (ang < 0) {
           ang += 360;
       }
       // The midpoint uses an arithmetic shift, which floors: x 0 and x2 5 give cx 2.
       cx = x + ((x2 - x) >> 1);
       cy = y + ((y2 - y) >> 1);
       pos[0] = x;
       pos[1] = y;
       // spr_rotate2 reads and overwrites pos in place, so pos is reloaded with the second
       // endpoint before the second call. Both ends turn about the same midpoint.
       this.spr_rotate2(ang, cx, cy, pos);
       x = pos[0];
       y = pos[1];
       pos[0] = x2;
       pos[1] = y2;
       this.spr_rotate2(ang, cx, cy, pos);
       x2 = pos[0];
       y2 = pos[1];
   }
   if (alpha == 2) {
       this.shared_data.alpha_mode = 1;
   } else if (alpha == 3) {
       this.shared_data.alpha_mode = 2;
   }
   if (alpha != 0) {
       this.drawLineHalf(x, y, x2, y2, z, color);
       this.shared_data.draw_3d_flg = 1;
   } else {
       if (this.shared_data.draw_3d_flg == 1) {
           this.i3d_flush();
           this.shared_data.draw_3d_flg = 0;
       }
       this.__setColor(Glb.Wk.game_system.gameLibWork, color);
       this._drawLine(x, y, x2, y2);
   }
   this.shared_data.alpha_mode = 0;
 }
 /// <summary>
 /// Resets all effect state, then puts every request table back to -1.
 /// </summary>
 private void effect_work_init()
 {
   this.efe_all_reset(0, 0);
   this.request_data_reset();
 }
 /// <summary>
 /// one_draw_efe_idx holds five (effect, wait) pairs, and a pair is free while its effect entry is
 /// -1. The new pair goes into the first free one, and when all five are taken the request is
 /// dropped without notice.
 /// </summary>
 private void one_draw_efe_no_set(int no, int wait)
 {
   for (int i = 0; i < 5; ++i) {
       if (this.shared_data.one_draw_efe_idx[i * 2] == -1) {
           this.shared_data.one_draw_efe_idx[i * 2] = (short) no;
           this.shared_data.one_draw_efe_idx[i * 2 + 1] = (short) wait;
           break;
       }
   }
 }
 /// <summary>
 /// Returns 1 only when one stored pair matches both the effect number and the wait exactly; the
 /// same effect with a different wait counts as new.
 /// </summary>
 private int one_draw_efe_chk(int no, int wait)
 {
   int ret;
   ret = 0;
   for (int i = 0; i < 5; ++i) {
       if (this.shared_data.one_draw_efe_idx[i * 2] == no && this.shared_data.one_draw_efe_idx[i * 2 + 1] == wait) {
           ret = 1;
           break;
       }
   }
   return ret;
 }
 /// <summary>
 /// tag is the 1-based character tag, so 0 or less leaves efe_pos unchanged. Only the first row
 /// matching efe_idx is used, and an effect number not in the table also leaves efe_pos unchanged.
 /// </summary>
 private void pos_mov_efe_chk(int efe_idx, int tag, int[] efe_pos)
 {
   int m;
   int[][] pef_sock_set;
   int n;
   int l;
   pef_sock_set = new int[][] {
       new int[] {
           gameSystem.KEY_DIR_4,
           2
       },
       new int[] {
           gameSystem.KEY_DIR_19,
           2
       },
       new int[] {
           gameSystem.KEY_DIR_ANA_ALL4,
           2
       },
       new int[] {
           gameSystem.KEY_DIR_ALL,
           2
       },
       new int[] {
           gameSystem.KEY_DIR_MAX,
           2
       },
       new int[] {
           57,
           2
       },
       new int[] {
           60,
           2
       },
       new int[] {
           61,
           2
       },
       new int[] {
           118,
           2
       },
       new int[] {
           114,
           2
       },
       new int[] {
           152,
           2
       },
       new int[] {
           155,
           2
       }
   };
   // Every row here carries mode 2, so a match writes the fixed point (-30, 0, -120). Modes 0 and
   // 1 would take a btl_mon_pos_dat entry chosen from the character's area, scaled by 100 to the
   // hundredths used for positions.
   if (tag > 0) {
       --tag;
       l = pef_sock_set.Length;
       for (m = 0; m < l; ++m) {
           if (pef_sock_set[m][0] == efe_idx) {
               if (pef_sock_set[m][1] == 0) {
                   if (tag >= this.shared_data.btl_ply_max) {
                       // Mode 0 applies only to tags at or beyond btl_ply_max. It picks the column
                       // within a group of three: area 8 gives (8 - 4) % 3 = 1.
                       n = (this.shared_data.btl_chr_area[tag] - 4) % 3;
                       efe_pos[0] = (int)(this.btl_mon_pos_dat[n, 0] * 100f);
                       efe_pos[1] = (int)(this.btl_mon_pos_dat[n, 1] * 100f) + gameSystem.KEY_DIR_28;
                       efe_pos[2] = (int)(this.btl_mon_pos_dat[n, 2] * 100f);
                   }
               } else if (pef_sock_set[m][1] == 1) {
                   // Mode 1 picks the first entry of the area's group: area 8 gives (8 - 4) / 3 *
                   // 3 = 3.
                   n = (this.shared_data.btl_chr_area[tag] - 4) / 3 * 3;
                   efe_pos[0] = (int)(this.btl_mon_pos_dat[n, 0] * 100f);
                   efe_pos[1] = (int)(this.btl_mon_pos_dat[n, 1] * 100f) + gameSystem.KEY_DIR_28;
                   efe_pos[2] = (int)(this.btl_mon_pos_dat[n, 2] * 100f);
               } else if (pef_sock_set[m][1] == 2) {
                   efe_pos[0] = -30;
                   efe_pos[1] = 0;
                   efe_pos[2] = -120;
               }
               break;
           }
       }
   }
 }
 /// <summary>
 /// Expands one linked animation into several effect requests. ani_no minus 360 selects a row, so
 /// only 360 to 390 are valid. A row is (effect, delay) pairs ended by -1 in an effect position,
 /// and each effect is requested with its row delay plus wait.
 /// </summary>
 private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2)
 {
   int ret;
   int i;
   int[][] ary;
   int save_mode;
   int ef;
   int work_idx;
   int[] pos;
   ret = -1;
   ary = new int[][] {
       new int[] {
           gameSystem.KEY_DIR_3,
           0,
           3,
           gameSystem.KEY_DIR_SC_DN,
           -1
       },
       new int[] {
           14,
           0,
           10,
           gameSystem.KEY_DIR_ANA_ALL,
           -1
       },
       new int[] {
           -61,
           0,
           -61,
           gameSystem.KEY_DIR_18,
           -60,
           60,
           -1
       },
       new int[] {
           0,
           0,
           1,
           5,
           0,
           gameSystem.KEY_DIR_6,
           1,
           gameSystem.KEY_DIR_11,
           -1
       },
       new int[] {
           100,
           0,
           101,
           0,
           -1
       },
       new int[] {
           103,
           0,
           104,
           0,
           -1
       },
       new int[] {
           gameSystem.KEY_DIR_0,
           0,
           gameSystem.KEY_DIR_5,
           0,
           -1
       },
       new int[] {
           160,
           0,
           62,
           gameSystem.KEY_DIR_18,
           -1
       },
       new int[] {
           124,
           0,
           gameSystem.KEY_DIR_SC_DN,
           60,
           -1
       },
       new int[] {
           -152,
           0,
           153,
           75,
           -1
       },
       new int[] {
           -155,
           0,
           156,
           60,
           -1
       },
       new int[] {
           96,
           0,
           97,
           0,
           -1
       },
       new int[] {
           149,
           0,
           1,
           gameSystem.KEY_DIR_ANA_ALL,
           -1
       },
       new int[] {
           74,
           0,
           194,
           0,
           -1
       },
       new int[] {
           196,
           0,
           195,
           0,
           -1
       },
       new int[] {
           137,
           0,
           -1
       },
       new int[] {
           162,
           0,
           -1
       },
       new int[] {
           157,
           0,
           77,
           0,
           -1
       },
       new int[] {
           133,
           0,
           6,
           gameSystem.KEY_DIR_18,
           -1
       },
       new int[] {
           1167,
           0,
           -1
       },
       new int[] {
           -114,
           0,
           115,
           60,
           -1
       },
       new int[] {
           103,
           0,
           107,
           0,
           -1
       },
       new int[] {
           0,
           0,
           1,
           0,
           65,
           0,
           -1
       },
       new int[] {
           0,
           0,
           67,
           0,
           -1
       },
       new int[] {
           1,
           0,
           68,
           0,
           -1
       },
       new int[] {
           0,
           0,
           1,
           gameSystem.KEY_DIR_18,
           69,
           60,
           -1
       },
       new int[] {
           178,
           0,
           178,
           gameSystem.KEY_DIR_8,
           -1
       },
       new int[] {
           11,
           0,
           230,
           0,
           -1
       },
       new int[] {
           235,
           0,
           231,
           0,
           -1
       },
       new int[] {
           -31,
           0,
           181,
           0,
           -1
       },
       new int[] {
           -118,
           0,
           180,
           0,
           -1
       }
   };
   save_mode = mode;
   ani_no -= 360;
   work_idx = (int)this.shared_data.efe_req_idx_start;
   // The terminator is checked only at even positions, so a 0 or negative effect number is a real
   // entry; for example, {103, 0, 104, 0, -1} issues effects 103 and 104 both at delay wait.
   for (i = 0; ary[ani_no][0 + i * 2] != -1; ++i) {
       ef = ary[ani_no][0 + i * 2];
       // A negative entry marks a one-shot effect: its absolute value is used, and it is recorded
       // with wait so a later request for the same effect and wait is skipped by one_draw_efe_chk.
       if (ef < 0) {
           ef *= -1;
       }
       if (this.one_draw_efe_chk(ef, wait) == 0) {
           if (ary[ani_no][0 + i * 2] < 0) {
               this.one_draw_efe_no_set(ef, wait);
           }
           mode = save_mode;
           pos = new int[3];
           pos[0] = x;
           pos[1] = y;
           pos[2] = z;
           this.pos_mov_efe_chk(ef, mode, pos);
           // Entries at or above these bases have the base subtracted. The MOVE_END form is placed
           // at tag scaled to hundredths, the OFF form at the adjusted pos, and both are skipped
           // when mode - 1 equals btl_act_que_tbl[0].
           if (ary[ani_no][0 + i * 2] >= gameSystem.SYS_KEY_BUTTON_MOVE_END) {
               ef = ary[ani_no][0 + i * 2] - gameSystem.SYS_KEY_BUTTON_MOVE_END;
               if (mode - 1 != this.shared_data.btl_act_que_tbl[0]) {
                   ret = this.efe_req(0, ef, (int)(tag.x * 100f), (int)(tag.y * 100f), (int)(tag.z * 100f), mode, ary[ani_no][1 + i * 2] + wait, 0, size, tag, tag2);
               }
           } else if (ary[ani_no][0 + i * 2] >= gameSystem.SYS_KEY_BUTTON_OFF) {
               ef = ary[ani_no][0 + i * 2] - gameSystem.SYS_KEY_BUTTON_OFF;
               if (mode - 1 != this.shared_data.btl_act_que_tbl[0]) {
                   ret = this.efe_req(0, ef, pos[0], pos[1], pos[2], mode, ary[ani_no][1 + i * 2] + wait, 0, size, tag, tag2);
               }
           } else {
               ret = this.efe_req(0, ef, pos[0], pos[1], pos[2], mode, ary[ani_no][1 + i * 2] + wait, 0, size, tag, tag2);
           }
       }
       // The request start index is restored after every pair and cleared to 0 on exit.
       // effect_data_num grows once per pair, including skipped ones. The method returns the last
       // efe_req result, or -1 if none was issued.
       this.shared_data.efe_req_idx_start = (short) work_idx;
       ++this.shared_data.effect_data_num;
   }
   this.shared_data.efe_req_idx_start = (short) 0;
   return ret;
 }
 /// <summary>
 /// Looks up the Particle2 object and its ParticleScript2 on every call, applies the table offsets
 /// and sizes for effect no, and asks it to build the particle from efe/ plus the table name.
 /// </summary>
 private void efe_particle_set(int no, float x, float y, float z, float rot_y, float z_vec, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, string par_name)
 {
   ParticleScript2 ss;
   ss = (ParticleScript2)UnityEngine.GameObject.Find("Particle2").GetComponent("ParticleScript2");
   this.req_efe_speed = this.pefe_dat_tbl[no, 6];
   this.req_efe_size = this.pefe_dat_tbl[no, 3] * size;
   // Vector3 is a struct passed by value, so these additions change only the local tag and tag2,
   // not the caller's stored vectors. The y offset is scaled by size for tag2 and the spawn
   // position but not for tag.
   tag.x += this.pefe_dat_tbl[no, 0];
   tag.y += this.pefe_dat_tbl[no, 1];
   tag.z += this.pefe_dat_tbl[no, 2];
   tag2.x += this.pefe_dat_tbl[no, 0];
   tag2.y += this.pefe_dat_tbl[no, 1] * size;
   tag2.z += this.pefe_dat_tbl[no, 2];
   ss.make_particle2("efe/" + this.pefe_name_tbl[no], x + this.pefe_dat_tbl[no, 0], y + this.pefe_dat_tbl[no, 1] * size, z + this.pefe_dat_tbl[no, 2], this.pefe_dat_tbl[no, 3] * size, this.pefe_dat_tbl[no, 4] * size, this.pefe_dat_tbl[no, 5] * size, rot_y, z_vec, tag, tag2, par_name);
 }
 private void _setColor(int col)
 {
   this.setColor(col);
 }
 /// <summary>
 /// An all_img entry of -1 means no texture and is skipped. Otherwise the whole texture draws at
 /// scale 1, untinted, mirrored by sprite_hanten_flg.
 /// </summary>
 private void java__drawImageNum(int idx, int x, int y)
 {
   UnityEngine.Color col;
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
   }
   x += this.shared_data.sys_2d_ofs_x;
   y += this.shared_data.sys_2d_ofs_y;
   if (this.shared_data.all_img[idx] != -1) {
       col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
       this.drawImage(this.shared_data.all_img[idx], x, y, 0.0f, 0.0f, this.tex_getWidth(this.shared_data.all_img[idx]), this.tex_getHeight(this.shared_data.all_img[idx]), 1.0f, 1.0f, 0.0f, 0, 0, col, col, col, col, 0, this.shared_data.sprite_hanten_flg);
   }
 }
 /// <summary>
 /// Draws the cut u,v,w,h of image img now, at full size and mirrored while sprite_hanten_flg is set.
 /// SprReqSub applies the bai flags and the 2D offset, and skips a slot without texture (-1).
 /// </summary>
 private void IdrawImageNumCut(int img, int x, int y, int u, int v, int w, int h)
 {
   this.SprReqSub(this.shared_data.all_img[img], x, y, u, v, w, h, 0, 0, 100, 100, 0, -1, 0, 100, 100);
 }
 private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
 {
   return;
 }
 private void fillRect(int x1, int y1, int sx, int dankai_sz)
 {
   this.__fillRect(x1, y1, sx, dankai_sz);
 }
 /// <summary>
 /// Uses cos(a) = sin(90 - a), wrapping a negative result once: ang 180 gives -90, then 270, which
 /// sin_get returns as the negated value for 90.
 /// </summary>
 private int cos_get(int ang)
 {
   ang = 90 - ang;
   if (ang < 0) {
       ang += 360;
   }
   return this.sin_get(ang);
 }
 /// <summary>
 /// Wraps one turn either way, so inputs from -360 to 719 work. Angles above 180 are mirrored with
 /// a minus sign, and 91 to 180 fold onto 180 - ang: 210 gives -sin90_tbl[30], and 120 gives
 /// sin90_tbl[60].
 /// </summary>
 private int sin_get(int ang)
 {
   int flg;
   flg = 1;
   if (ang < 0) {
       ang += 360;
   } else if (ang >= 360) {
       ang -= 360;
   }
   if (ang > 180) {
       ang -= 180;
       flg = -1;
   }
   if (ang <= 90) {
       flg *= this.sin90_tbl[ang];
   } else if (ang <= 180) {
       flg *= this.sin90_tbl[180 - ang];
   }
   return flg;
 }
 private void _fillRect(int x, int y, int sx, int sy)
 {
   // A request for the whole 960 by 640 area while screen_ofx is nonzero is widened to start at
   // -screen_ofx and span screen_width, covering the side margins too.
   if (screen_ofx != 0 && x == 0 && y == 0 && sx == 960 && sy == 640) {
       x = -screen_ofx;
       sx = screen_width;
   }
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
       sx *= 2;
       sy *= 2;
   }
   x += this.shared_data.sys_2d_ofs_x;
   y += this.shared_data.sys_2d_ofs_y;
   this.__fillRect(x, y, sx, sy);
 }
 private void _drawLine(int sx, int sy, int ex, int ey)
 {
   this.drawLine(sx, sy, ex, ey);
 }
 /// <summary>
 /// Reads the whole file, returns -1 if it could not be read, and copies min(data_size, file size)
 /// raw bytes into data from sta_idx. A 10-byte file asked for 16 copies 10 and returns 10. data
 /// must have room from sta_idx on, or BlockCopy throws.
 /// </summary>
 private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
 {
   int size;
   byte[] work;
   work = sysFile.fread_buff(fname, out size);
   if (work == null) {
       return -1;
   }
   if (data_size > size) {
       data_size = size;
   }
   System.Buffer.BlockCopy(work, 0, data, sta_idx, data_size);
   return data_size;
 }
 /// <summary>
 /// Returns -1, as file_read does for a file it cannot read: the names of the numbered resource
 /// files are not in src (LoadEffectData, the only caller, is itself never called).
 /// </summary>
 private int res_data_read(gameSystem.GameLib app, int file_no, sbyte[] data, int sta_idx)
 {
   return -1;
 }
 /// <summary>
 /// Always returns 0 after drawing.
 /// </summary>
 private int _drawStringWidthCenter(string str, int x, int y)
 {
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
   }
   x += this.shared_data.sys_2d_ofs_x;
   y += this.shared_data.sys_2d_ofs_y;
   this._drawStringCenter(str, x, y);
   return 0;
 }
 private void _drawStringWidth(string str, int x, int y)
 {
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
   }
   x += this.shared_data.sys_2d_ofs_x;
   y += this.shared_data.sys_2d_ofs_y;
   this.drawString(str, x, y);
 }
 /// <summary>
 /// Shifts y down by the font height before scaling, so with draw_pos_bai_flg set, y 10 and fonty
 /// 12 end up at 44 plus the offset.
 /// </summary>
 private void _drawString(string str, int x, int y)
 {
   this._drawStringWidth(str, x, y + this.gameLibWork.fonty);
 }
 private void drawStringCenter(string str, int x, int y)
 {
   this._drawStringWidthCenter(str, x, y + this.gameLibWork.fonty);
 }
 /// <summary>
 /// Position and cut sizes scale independently through the two flags. The 2D offset plus offwidth
 /// and offheight is added only when mode is nonzero, and tex_idx -1 draws nothing.
 /// </summary>
 private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
 {
   UnityEngine.Color col1;
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
   }
   if (this.draw_cut_bai_flg != 0) {
       wx *= 2;
       wy *= 2;
       szx *= 2;
       szy *= 2;
   }
   if (mode != 0) {
       x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
       y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
   }
   if (tex_idx != -1) {
       col1 = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
       this.drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0.0f, 0, 0, col1, col1, col1, col1, 0, 0);
   }
 }
 private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
 {
   float sx;
   float sy;
   UnityEngine.Color col1;
   if (this.draw_pos_bai_flg != 0) {
       x *= 2;
       y *= 2;
   }
   if (this.draw_cut_bai_flg != 0) {
       wx *= 2;
       wy *= 2;
       szx *= 2;
       szy *= 2;
   }
   if (mode != 0) {
       x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
       y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
   }
   if (tex_idx != -1) {
       sx = sy = 1.0f;
       // The scale is target size over source size, compared after any cut doubling: szx 32 drawn
       // into dsx 64 gives sx 2, but with draw_cut_bai_flg set szx becomes 64 and the scale is 1.
       if (szx != dsx || szy != dsy) {
           sx = (float)dsx / (float)szx;
           sy = (float)dsy / (float)szy;
       }
       col1 = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
       this.drawImage(tex_idx, x, y, wx, wy, szx, szy, sx, sy, 0.0f, 0, 0, col1, col1, col1, col1, 0, 0);
   }
 }
 /// <summary>
 /// Takes its colour from shared_data.now_col rather than from an argument.
 /// </summary>
 private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
 {
   this.drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, this.shared_data.now_col, 1);
 }
 /// <summary>
 /// flg 1 draws the low 24 colour bits at alpha 0x80 (128) with the current alpha_mode. flg 2 draws
 /// them opaque under alpha_mode 1, which fillRectRGB turns into additive blending. Any other flg
 /// draws nothing.
 /// </summary>
 private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
 {
   if (flg == 1) {
       this.fillRectRGB(x, y, wh, ht, ((color & 255 | ((color >> 8 & 255) << 8)) | ((color >> 16 & 255) << 16)) | unchecked((int) 0x80000000), 0, 1);
   }else if (flg == 2) {
       this.shared_data.alpha_mode = 1;
       this.fillRectRGB(x, y, wh, ht, ((color & 255 | ((color >> 8 & 255) << 8)) | ((color >> 16 & 255) << 16)) | unchecked((int) 0xff000000), 0, 1);
       this.shared_data.alpha_mode = 0;
   }
 }
 /// <summary>
 /// Same rule as fillRectPolyAng, using only col[0].
 /// </summary>
 private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
 {
   if (blend_mode == 1) {
       this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 | ((col[0] >> 8 & 255) << 8)) | ((col[0] >> 16 & 255) << 16)) | unchecked((int) 0x80000000), 0, 1);
   }else if (blend_mode == 2) {
       this.shared_data.alpha_mode = 1;
       this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 | ((col[0] >> 8 & 255) << 8)) | ((col[0] >> 16 & 255) << 16)) | unchecked((int) 0xff000000), 0, 1);
       this.shared_data.alpha_mode = 0;
   }
 }
 private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
 {
   int i;
   UnityEngine.Color col2;
   int sprite_blendmode;
   int alpha;
   alpha = 100;
   sprite_blendmode = Glb.Def.SPR_BLEND_NORMAL;
   // Doubles the caller's point array in place, so the same array passed twice is doubled twice.
   if (this.draw_pos_bai_flg != 0) {
       for (i = 0; i < point_cnt; ++i) {
           point[i] *= 2;
       }
   }
   // Mode 1 gives a partial alpha, taken from KEY_DIR_ANA_ALL as a percentage of 100; mode 2
   // switches to additive blending at full alpha.
   if (blend_mode == 1) {
       alpha = gameSystem.KEY_DIR_ANA_ALL;
   }else if (blend_mode == 2) {
       sprite_blendmode = Glb.Def.SPR_BLEND_ADD;
   }
   // col[0] is read as 0xRRGGBB and split into 0 to 1 channels. Only the first six entries of
   // point are used, as three x, y pairs.
   col2 = new UnityEngine.Color((float)(col[0] >> 16 & 255) / 255f, (float)(col[0] >> 8 & 255) / 255f, (float)(col[0] & 255) / 255f, (float)alpha / 100f);
   this.fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], sprite_blendmode, col2, col2, col2);
 }
 private void setColor(int r, int g, int b, int a)
 {
   // Packs g into bits 8 to 15 and b into bits 0 to 7, and shifts r by KEY_DIR_4.
   this.setColor((r & 255) << gameSystem.KEY_DIR_4 | (g & 255) << 8 | (b & 255));
 }
 public long currentTimeMillis()
 {
   return (long)(UnityEngine.Time.realtimeSinceStartup * 1000f);
 }
 private void setFont(int fno, int size)
 {
   this.set_font_type2(size);
 }
 /// <summary>
 /// Mode 0 sets the left label (index 0) and any other mode sets index 1. The label's position
 /// among the first KEY_DIR_29 entries of the current language table goes to c_menu_return, and
 /// with no exact match the previous value stays.
 /// </summary>
 private void _setSoftLabel(gameSystem.GameLib app, int mode, string msg)
 {
   int i;
   string info;
   if (mode == 0) {
       app.soft_label[0] = msg;
       for (i = 0; i < gameSystem.KEY_DIR_29; ++i) {
           if (gameSystem.japan) {
               info = gameSystem.sftKeyTbl[i];
           } else {
               info = gameSystem.e_sftKeyTbl[i];
           }
           if (msg == info) {
               app.c_menu_return[0] = (sbyte) i;
               break;
           }
       }
   } else {
       app.soft_label[1] = msg;
       for (i = 0; i < gameSystem.KEY_DIR_29; ++i) {
           if (gameSystem.japan) {
               info = gameSystem.sftKeyTbl[i];
           } else {
               info = gameSystem.e_sftKeyTbl[i];
           }
           if (msg == info) {
               app.c_menu_return[1] = (sbyte) i;
               break;
           }
       }
   }
 }
 /// <summary>
 /// The BGM channel is gated by sys_save[2] and all other channels by sys_save[KEY_DIR_14]. Either
 /// plays only while sys_save[KEY_DIR_8] is 0.
 /// </summary>
 private void snd_req_sub(gameSystem.GameLib app, int no, int ch)
 {
   int code;
   code = 2;
   if (ch != Slb.AudioTable.CH_BGM) {
       code = gameSystem.KEY_DIR_14;
   }
   if (this.shared_data.sys_save[code] != 0 && this.shared_data.sys_save[gameSystem.KEY_DIR_8] == 0) {
       Slb.SndDrv.se_req(no, ch);
   }
 }
 /// <summary>
 /// col is 0xAARRGGBB, split into rgb and alpha: 0x80FF0000 draws red at alpha 128. alpha_mode 1
 /// selects additive blending, and any other mode normal blending.
 /// </summary>
 public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
 {
   if (screen_ofx != 0 && sx == 0 && sy == 0 && szx == 960 && szy == 640) {
       sx = -screen_ofx;
       szx = screen_width;
   }
   if (this.draw_pos_bai_flg != 0) {
       sx *= 2;
       sy *= 2;
       szx *= 2;
       szy *= 2;
   }
   sx += this.shared_data.sys_2d_ofs_x;
   sy += this.shared_data.sys_2d_ofs_y;
   if (this.shared_data.alpha_mode == 1) {
       this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_ADD);
   }else {
       this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_NORMAL);
   }
 }
 /// <summary>
 /// Scales and offsets like fillRectRGB, but without the full-screen widening.
 /// </summary>
 private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
 {
   if (this.draw_pos_bai_flg != 0) {
       sx *= 2;
       sy *= 2;
       szx *= 2;
       szy *= 2;
   }
   sx += this.shared_data.sys_2d_ofs_x;
   sy += this.shared_data.sys_2d_ofs_y;
   if (this.shared_data.alpha_mode == 1) {
       this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
   } else {
       this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
   }
 }
 private void java_string_field_get(string field_name, int static_flg, string data)
 {
 }
 private void snd_stop(gameSystem.GameLib app, int ch)
 {
   Slb.SndDrv.se_stop(ch);
 }
 private void bgm_req(gameSystem.GameLib app, int no)
 {
   // bgm_no is stored even when the request is suppressed by the sound settings.
   if (this.shared_data.sys_save[2] != 0 && this.shared_data.sys_save[gameSystem.KEY_DIR_8] == 0) {
       Slb.SndDrv.bgm_req(no);
   }
   this.shared_data.bgm_no = no;
 }
 private void voi_stop(gameSystem.GameLib app)
 {
   Slb.SndDrv.voice_stop();
 }
 private void voice_req(int no)
 {
   if (this.shared_data.sys_save[gameSystem.KEY_DIR_15] != 0 && this.shared_data.sys_save[gameSystem.KEY_DIR_8] == 0) {
       Slb.SndDrv.voice_req(no);
   }
 }
 /// <summary>
 /// Stops the current voice first, under the same settings gate as voice_req.
 /// </summary>
 private void voice_req_trans(string name, int no)
 {
   string str;
   string item_path;
   string head;
   UnityEngine.AssetBundle assetBundle;
   if (this.shared_data.sys_save[gameSystem.KEY_DIR_15] != 0 && this.shared_data.sys_save[gameSystem.KEY_DIR_8] == 0) {
       Slb.SndDrv.voice_stop();
       if (name == "evoi") {
           // Voices are grouped 200 per bundle: no 437 loads bundle suffix 02 and asset evoi_437.
           // The base path is sdcard_path when storage_mode is 1, otherwise mem_path.
           item_path = string.Format("{0}{1:D2}.bin", this.dl_fname, no / 200);
           head = string.Format("evoi_{0:D3}", no);
           if (this.storage_mode == 1) {
               str = this.sdcard_path;
           } else {
               str = this.mem_path;
           }
           assetBundle = UnityEngine.AssetBundle.CreateFromFile(str + item_path);
           try {
               // voice_data is cleared before loading, so an exception before the clip is assigned
               // leaves it null. The exception is swallowed, and voice_req(-1) is still issued.
               Slb.SndDrv.voice_data = null;
               GSYS.res_unload_req_flg = 1;
               Slb.SndDrv.voice_data = assetBundle.Load(head) as UnityEngine.AudioClip;
               assetBundle.Unload(false);
           } catch (System.Exception) {
           }
           Slb.SndDrv.voice_req(-1);
       } else {
           // Other names go by name and a three-digit number, such as name_007, played through
           // voice_req(-2).
           Slb.SndDrv.voi_trans_name(string.Format("{0}_{1:D3}", name, no));
           Slb.SndDrv.voice_req(-2);
       }
   }
 }
 private void voice_play_chk()
 {
   if (this.shared_data.sys_save[gameSystem.KEY_DIR_15] != 0 && this.shared_data.sys_save[gameSystem.KEY_DIR_8] == 0) {
       Slb.SndDrv.voice_play_chk();
   }
 }
}
