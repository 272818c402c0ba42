/*
 * Connects the game's drawing and input code to Unity. It turns screen-space line requests into
 * world-space quads queued in the req_* arrays, gives 3D objects a camera layer and render queue,
 * and tints, seeks and moves the objects in GSYS.cobj_data_obj. It also places the camera with
 * optional shake and letterboxing. draw3d_start and draw3d_end flush pending requests and switch
 * between 3D and 2D request setup, so 3D drawing calls belong between them. onTouchEvent maps up
 * to three Unity touches into game coordinates, gives each contact one of three slots, and reports
 * down, move and up through onTouchEventSub, which writes them into the sys_touch_on_buff ring
 * buffer.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
    bool _disp_turn_flg;
    /// <summary>
    /// Offset for the 180-degree canvas mapping in onTouchEventSub; it is worked out there the
    /// first time it reads -9999.
    /// </summary>
    int calac_key_x;
    int calac_key_y;
    /// <summary>
    /// While set, shake_cam_chk nudges the camera each time draw3d_camera2 runs; cam_shake_time
    /// advances only during a shake and drives the pattern.
    /// </summary>
    bool cam_shake_flg;
    int cam_shake_time;
    /// <summary>
    /// canvas_rotate equal to 180 selects the mirrored touch mapping in onTouchEventSub; every
    /// touch coordinate is then divided by canvas_scale.
    /// </summary>
    float canvas_rotate;
    float canvas_scale = 1f;
    /// <summary>
    /// Per-object animation state for 64 object numbers: M_animate2 plays frame cobj_ani_st plus
    /// cobj_ani_tim, stops at cobj_ani_ed when cobj_ani_stop is nonzero, and wraps when
    /// cobj_ani_loop_flg is set.
    /// </summary>
    int[] cobj_ani_ed = new int[64];
    bool[] cobj_ani_loop_flg = new bool[64];
    int[] cobj_ani_st = new int[64];
    int[] cobj_ani_stop = new int[64];
    int[] cobj_ani_tim = new int[64];
    /// <summary>
    /// Upper bounds used to clamp touch_pos and last_touch_pos; the lower bound is 0.
    /// </summary>
    int disp_height;
    int disp_width;
    /// <summary>
    /// Next render queue value handed out by g3d_req; each object requested later gets a higher
    /// queue than the ones before it.
    /// </summary>
    int g3d_req_cnt;
    GameObject gcam;
    /// <summary>
    /// Texture-name cache with 200 slots, indexed by the texture index each name was loaded into;
    /// set_material_sub searches it and keep_read_tex_name_reset clears it.
    /// </summary>
    string[] keep_read_tex_name = new string[200];
    /// <summary>
    /// Scratch arrays for the three possible contacts in one onTouchEvent call: converted x/y,
    /// assigned slot and a per-pass flag.
    /// </summary>
    int[] key_flgp = new int[3];
    int[] key_newidx = new int[3];
    int[] key_newx = new int[3];
    int[] key_newy = new int[3];
    /// <summary>
    /// Clamped release point per slot, set only in the call where that contact ends; -1 otherwise.
    /// </summary>
    int[] last_touch_pos_x = new int[3];
    int[] last_touch_pos_y = new int[3];
    /// <summary>
    /// Last raw position reported per slot through onTouchEventSub; -1 means the slot has no active
    /// contact, so the next contact seen there is sent as a down.
    /// </summary>
    int[] old_mv_x = new int[3];
    int[] old_mv_y = new int[3];
    /// <summary>
    /// Distance in raw screen pixels between the first two touches; pinch_old_dist equal to 9999
    /// means there is no baseline yet.
    /// </summary>
    float pinch_dist;
    int pinch_flg;
    float pinch_old_dist;
    /// <summary>
    /// Holds 2000 quads of four vertices; ConvertAll gives each row its own array, so req_cnt must
    /// stay below 2000 when drawLine writes a row.
    /// </summary>
    Vector3[][] req_vert = System.Array.ConvertAll(new Vector3[2000][], r => new Vector3[4]);
    int sys_height;
    /// <summary>
    /// Number of contacts that onTouchEvent counts as down; the end-of-touch logic compares it with
    /// the current touch count.
    /// </summary>
    long sys_key_old_cnt;
    /// <summary>
    /// Write positions for the two sys_touch_on_buff buffers; sys_touch_swap selects which one
    /// onTouchEventSub writes to.
    /// </summary>
    int[] sys_touch_on_cnt = new int[2];
    int sys_touch_swap;
    int sys_width;
    /// <summary>
    /// Origin and size of the touch area within sys_width by sys_height, used to move raw
    /// coordinates onto the canvas.
    /// </summary>
    int touch_offheight;
    int touch_offwidth;
    /// <summary>
    /// Clamped current position per slot, refreshed on down and move for the first two contacts; -1
    /// when not set in this call.
    /// </summary>
    int[] touch_pos_x = new int[3];
    int[] touch_pos_y = new int[3];
    int touch_screen_height;
    int touch_screen_width;
    /// <summary>
    /// Queues a line from ver0 to ver1 as one coloured quad h pixels thick. Both ends are projected
    /// to screen pixels with y growing downward. An axis-aligned strip as long as the segment is
    /// built at the first point, rotated to the segment's angle, and projected back to world space.
    /// It uses the request slot req_cnt and then advances it.
    /// </summary>
    private void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h)
    {
        ver0 = gcam.camera.WorldToViewportPoint(ver0);
        ver1 = gcam.camera.WorldToViewportPoint(ver1);

        float x0 = ver0.x * screen_width;
        // Viewport y grows upward, so 1 minus y gives a pixel row counted from the top; the
        // reverse mapping is applied when projecting back.
        float y0 = (1.0f - ver0.y) * screen_height;
        float x1 = ver1.x * screen_width;
        float y1 = (1.0f - ver1.y) * screen_height;

        // Shifts the start so the strip is centred on the line across its thickness; roll_vert
        // gets the unshifted point back as its pivot.
        x0 -= 0.5f;
        x1 -= 0.5f;
        y0 -= h / 2;
        y1 -= h / 2;

        // Adding 1 makes the strip cover the end pixel. Example: ends 3 px apart in x and 4 px in
        // y give d = 5 + 1 = 6, and a zero-length line still gets width 1.
        float d = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1;
        float x2 = x0 + d;
        float y2 = y0 + h;
        // Uses y0 - y1 because screen rows grow downward, which turns the angle into the usual
        // counterclockwise sense; with dx 3 and dy 4 down the screen, a is atan2(-4, 3), about
        // -53.13 degrees.
        float a = (float)(Math.Atan2(y0 - y1, x1 - x0) / (Math.PI / 180));

        set_vert(req_vert[req_cnt],
            x0, y0,
            x2, y0,
            x2, y2,
            x0, y2);
        // A horizontal segment needs no rotation, so roll_vert is skipped.
        if (a != 0) roll_vert(req_vert[req_cnt], a, x0 + 0.5f, y0 + h / 2);
        // Corners 0 and 3 sit at the start and keep ver0's depth; corners 1 and 2 sit at the end
        // and keep ver1's depth, so the quad follows the line in depth.
        req_vert[req_cnt][0] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width, 1.0f - req_vert[req_cnt][0].y / screen_height, ver0.z));
        req_vert[req_cnt][1] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width, 1.0f - req_vert[req_cnt][1].y / screen_height, ver1.z));
        req_vert[req_cnt][2] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width, 1.0f - req_vert[req_cnt][2].y / screen_height, ver1.z));
        req_vert[req_cnt][3] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width, 1.0f - req_vert[req_cnt][3].y / screen_height, ver0.z));

        // Start corners get col0 and end corners get col1, which gives a gradient along the line.
        req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
        req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
        req_vcnt[req_cnt] = 4;
        req_flg[req_cnt] = 0;
        req_cnt++;
    }

    /// <summary>
    /// Puts the object and every descendant on cam_layer and sets all their materials to the
    /// current g3d_req_cnt, then advances the counter. Later calls therefore draw after earlier
    /// ones. A null object is ignored and does not use up a queue value.
    /// </summary>
    private void g3d_req(GameObject gobj)
    {
        if (gobj != null)
        {
            gobj.layer = cam_layer;
            // GetComponentsInChildren also returns gobj's own Transform, so the root is visited
            // again here.
            Transform[] chldn = gobj.GetComponentsInChildren<Transform>();
            int n = chldn.Length;
            for (int i = 0; i < n; i++)
            {
                chldn[i].gameObject.layer = cam_layer;
            }

            Renderer[] rs = gobj.GetComponentsInChildren<Renderer>();
            n = rs.Length;
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < rs[i].materials.Length; j++)
                {
                    rs[i].materials[j].renderQueue = g3d_req_cnt;
                }
            }
            g3d_req_cnt++;
        }
    }

    /// <summary>
    /// Undoes g3d_req: it moves the object tree to layer KEY_DIR_8 and sets every material's queue
    /// to 200. g3d_req_cnt is left unchanged. Null is ignored.
    /// </summary>
    private void g3d_del_req(GameObject gobj)
    {
        if (gobj != null)
        {
            gobj.layer = gameSystem.KEY_DIR_8;
            Transform[] chldn = gobj.GetComponentsInChildren<Transform>();
            int n = chldn.Length;
            for (int i = 0; i < n; i++)
            {
                chldn[i].gameObject.layer = gameSystem.KEY_DIR_8;
            }

            Renderer[] rs = gobj.GetComponentsInChildren<Renderer>();
            n = rs.Length;
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < rs[i].materials.Length; j++)
                {
                    rs[i].materials[j].renderQueue = 200;
                }
            }
        }
    }

    /// <summary>
    /// Tints the object for battle character chr_idx. Indexes below btl_ply_max + max_ofs use the
    /// slot stored in app.scr_hensu[269 + chr_idx]; the others use 8 + chr_idx - btl_ply_max.
    /// Example: btl_ply_max 4, chr_idx 5, max_ofs 0 gives object 9. Only when max_ofs is 0 does it
    /// also tint a companion object, move the object when it becomes invisible or visible again,
    /// and record the alpha.
    /// </summary>
    private void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs)
    {
        int i;
        int addidx;
        // Keeps the requested alpha before any halving; the visibility checks below and
        // btl_chr_alpha_now use this value.
        float target_alpha = a;
        if (chr_idx < (shared_data.btl_ply_max + max_ofs))
        {
            i = 0 + app.scr_hensu[269 + chr_idx];
        }
        else
        {
            i = 8 + chr_idx - shared_data.btl_ply_max;
            // The int.MinValue mask tests the sign bit; alpha is halved only when the
            // SYS_KEY_BUTTON_MOVE_END bit is set and the sign bit is clear.
            if (((app.btl_chr_flg2[chr_idx] & gameSystem.SYS_KEY_BUTTON_MOVE_END) != 0) && ((app.btl_chr_flg2[chr_idx] & int.MinValue) == 0))
            {
                a /= 2;
            }
        }
        g3d_col_set(i, new Color(r, g, b, a));

        // The companion object is white. It is fully transparent under the same flag test, and
        // otherwise gets 0.7 of a; for non-player indexes a may already be halved at this point.
        if (max_ofs == 0 && chr_idx < app.btl_chr_max)
        {
            if (chr_idx < (shared_data.btl_ply_max + max_ofs))
            {
                addidx = gameSystem.KEY_DIR_24 + app.scr_hensu[269 + chr_idx];
            }
            else
            {
                addidx = gameSystem.KEY_DIR_SC_UP + chr_idx - shared_data.btl_ply_max;
            }

            if (((app.btl_chr_flg2[chr_idx] & gameSystem.SYS_KEY_BUTTON_MOVE_END) != 0) && ((app.btl_chr_flg2[chr_idx] & int.MinValue) == 0))
            {
                g3d_col_set(addidx, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            }
            else
            {
                g3d_col_set(addidx, new Color(1.0f, 1.0f, 1.0f, a * 0.7f));
            }
        }

        // Target alpha 0 lifts the object to y = 7. A change from a stored alpha of 0 to a nonzero
        // one puts it back at y = 0. Only y changes.
        if (max_ofs == 0 && target_alpha == 0.0f)
        {
            if (GSYS.cobj_data_obj[i] != null)
            {
                Vector3 pos = GSYS.cobj_data_obj[i].transform.position;
                pos.y = 7.0f;
                GSYS.cobj_data_obj[i].transform.position = pos;
            }
        }
        else if (max_ofs == 0 && app.btl_chr_alpha_now[chr_idx] == 0 && target_alpha != 0.0f)
        {
            if (GSYS.cobj_data_obj[i] != null)
            {
                Vector3 pos = GSYS.cobj_data_obj[i].transform.position;
                pos.y = 0.0f;
                GSYS.cobj_data_obj[i].transform.position = pos;
            }
        }
        if (max_ofs == 0)
        {
            // Written last so that the check above compares against the alpha from the previous
            // call.
            app.btl_chr_alpha_now[chr_idx] = target_alpha;
        }
    }

    private void g3d_col_set(int gobj_idx, Color col)
    {
        g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
    }

    /// <summary>
    /// Gives every material of every renderer under obj the same colour, alpha included; a null
    /// object is ignored.
    /// </summary>
    private void g3d_col_set_sub(GameObject obj, Color col)
    {
        if (obj != null)
        {
            int j;
            Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
            int n0 = rs.Length;
            for (int i = 0; i < n0; i++)
            {
                int n = rs[i].materials.Length;
                for (j = 0; j < n; j++)
                {
                    rs[i].materials[j].color = col;
                }
            }
        }
    }

    /// <summary>
    /// Seeks the object's default animation clip to time seconds without starting playback. With
    /// loop set, time wraps by the clip length: a 2.0 s clip asked for 5.0 s is set to 1.0 s.
    /// </summary>
    private void g3d_animation(GameObject gobj, float time, bool loop)
    {
        if (gobj != null)
        {
            if (loop)
            {
                time = time % gobj.animation[gobj.animation.clip.name].length;
            }
            gobj.animation[gobj.animation.clip.name].time = time;
        }
    }

    /// <summary>
    /// Frame is start plus elapsed. With stop set it is held at the end: st 10, tim 25, ed 30 gives
    /// 30 instead of 35. Without stop it passes through, and any looping is done in g3d_animation.
    /// </summary>
    private void M_animate2(int cobj_num)
    {
        int t = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];
        if (cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num] >= cobj_ani_ed[cobj_num] && cobj_ani_stop[cobj_num] != 0)
        {
            t = cobj_ani_ed[cobj_num];
        }
        M_animate2_sub(cobj_num, t, cobj_ani_loop_flg[cobj_num]);
    }

    private void M_animate2_sub(int cobj_num, int time, bool loop)
    {
        // Frame counts run at 30 per second, so frame 45 becomes 1.5 s.
        float tim = (float)time / 30.0f;
        g3d_animation(GSYS.cobj_data_obj[cobj_num], tim, loop);
    }

    /// <summary>
    /// Flushes queued requests before the 3D viewport is set up, so requests already queued are
    /// flushed first rather than under the new setup.
    /// </summary>
    private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        req_flush(1);
        if (_disp_turn_flg)
        {
        }
        g3d_req_init(x, y, w, h, c_near, c_far);
    }

    private void draw3d_start(int x, int y, int w, int h)
    {

        draw3d_start_sub(x, y, w, h, 0.1f, 1000f);
    }

    /// <summary>
    /// Flushes the 3D requests, then returns request setup to 2D with factor 1.0.
    /// </summary>
    private void draw3d_end()
    {
        req_flush(1);
        g2d_req_init(1.0f);
    }

    private Vector3 draw3d_camera_pos_get()
    {
        return gcam.camera.transform.position;
    }

    private Quaternion draw3d_camera_rot_get()
    {
        return gcam.camera.transform.rotation;
    }

    /// <summary>
    /// Gives an offset that repeats every 8 calls: (time / 2) &amp; 3 goes 0,0,1,1,2,2,3,3. Phase 0
    /// raises the camera by 0.1, phase 2 moves it 0.2 in x and 0.1 down, and phases 1 and 3 leave
    /// it unchanged. Example: time 4 gives phase 2.
    /// </summary>
    private Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        if (cam_shake_flg)
        {
            int val = (cam_shake_time / 2) & 3;
            if (val == 0)
            {
                cam_vec.y += 0.1f;
            }
            else if (val == 2)
            {
                cam_vec.x += 0.2f;
                cam_vec.y -= 0.1f;
            }
            cam_shake_time++;
        }
        return cam_vec;
    }

    /// <summary>
    /// Fits the game's screen_width by screen_height into the window, centred. A taller game gets
    /// side bars and a wider one gets top and bottom bars.
    /// </summary>
    private void cam_aspect_chk()
    {
        float @as = screen_height / (float)screen_width;
        // Resets to the full window first, so pixelWidth and pixelHeight below measure the whole
        // window and not the previous rect.
        gcam.camera.rect = new Rect(0, 0, 1, 1);
        float as2 = (float)gcam.camera.pixelHeight / (float)gcam.camera.pixelWidth;
        if (@as > as2)
        {
            // Example: game 800x480 (0.6) in a 1920x1080 window (0.5625) gives as3 = 0.9375, so
            // the rect starts at x 0.03125 and is 0.9375 wide, 1800x1080 pixels, again 0.6.
            float as3 = as2 / @as;
            gcam.camera.rect = new Rect((1 - as3) * 0.5f, 0, as3, 1);
        }
        else
        {
            float as3 = @as / as2;
            gcam.camera.rect = new Rect(0, (1 - as3) * 0.5f, 1, as3);
        }
    }
    /// <summary>
    /// The only camera setter that applies shake and refits the aspect rect. rot is assigned after
    /// up, so rot sets the final orientation.
    /// </summary>
    private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {
        gcam.camera.transform.position = shake_cam_chk(cam);
        gcam.camera.transform.up = up;
        gcam.camera.transform.rotation = rot;
        gcam.camera.fieldOfView = fov;

        cam_aspect_chk();
    }

    /// <summary>
    /// LookAt runs last and sets the final orientation; this overload applies no shake and no
    /// aspect refit.
    /// </summary>
    private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {
        gcam.camera.transform.position = cam;
        gcam.camera.transform.up = up;
        gcam.camera.transform.LookAt(look);
    }

    /// <summary>
    /// Replaces the view matrix directly, so later transform changes do not affect the view until
    /// Unity's matrix is reset.
    /// </summary>
    private void draw3d_camera(Matrix4x4 mat)
    {
        gcam.camera.worldToCameraMatrix = mat;
    }

    /// <summary>
    /// Sets an absolute world position rather than adding to the current one; a missing object is
    /// skipped.
    /// </summary>
    private void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Transform.Rotate adds these Euler degrees to the current rotation, so repeated calls build
    /// up, unlike the translate and scale setters.
    /// </summary>
    private void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 vec3 = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(vec3);
        }
    }

    private void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 vec3 = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.localScale = vec3;
        }
    }

    /// <summary>
    /// Empties all 200 names, so the next set_material_sub call for any texture loads it again.
    /// </summary>
    private void keep_read_tex_name_reset()
    {
        for (int i = 0; i < 200; i++)
        {
            keep_read_tex_name[i] = string.Empty;
        }
    }

    /// <summary>
    /// Reuses a loaded texture when its name is already in any of the 200 slots; otherwise it loads
    /// the texture into tex_idx and records the name. The material then gets the slot where the
    /// name was found, which can differ from tex_idx. Example: a name cached in slot 3, requested
    /// with tex_idx 7, uses slot 3 and loads nothing.
    /// </summary>
    private void set_material_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
    {
        int i;
        int read_flg = -1;
        for (i = 0; i < 200; i++)
        {
            if (string.Compare(keep_read_tex_name[i], tex_name) == 0)
            {
                read_flg = i;
                break;
            }
        }

        if (read_flg == -1)
        {
            makeTexture(tex_idx, tex_name, 1); // テクスチャーの読み込み
            keep_read_tex_name[tex_idx] = tex_name;
            read_flg = tex_idx;
        }

        GSYS.set_material(obj_idx, read_flg, dblend, flg, reset_mode);
    }

    /**
     * タッチイベント時に呼ばれる
     */
    public void onTouchEvent()
    {
        int c, k, kcnt;
        int x = 0;
        int y = -1;

        // Clears per-call results; touch_pos and last_touch_pos keep values only for contacts seen
        // in this call, and -1 marks none.
        for (int b = 0; b < 3; b++)
        {
            touch_pos_x[b] = -1;
            touch_pos_y[b] = -1;
            last_touch_pos_x[b] = -1;
            last_touch_pos_y[b] = -1;
        }

        flick_end_flg = 0;

        // Only one key path runs per call: Escape goes to the back handler, Menu to the menu
        // handler, and otherwise the icade check runs.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            onKeyEventBack(0);
        }
        else if (Input.GetKeyDown(KeyCode.Menu) == true)
        {
            onKeyEventMenu();
        }
        else
        {
            icade_key_event_chk();
        }

        if (x == 0)
        { // android iPhone
            int max_touch_count = Input.touchCount;
            // The slot arrays hold three entries, so only the first three touches are processed.
            if (max_touch_count > 3)
            {
                max_touch_count = 3;
            }

            // タッチ座標を直す
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (i >= 3)
                {
                    break;
                }

                Touch t = Input.GetTouch(i);

                int mk_idx = i;

                int x0, y0;
                x0 = (int)t.position.x;
                y0 = (int)t.position.y;
                // Unity counts y from the bottom, so y is flipped and the view offset and scale
                // are removed. Example: pixelHeight 1080, touch y 1000, view_y 0, view_scale 2
                // gives 40.
                y0 = (int)(camera.pixelHeight - y0);
                key_newx[i] = (int)((x0 - view_x) / view_scale);
                key_newy[i] = (int)((y0 - view_y) / view_scale);

                int ck = 0;
                int ck2 = 80;

                // The sizes passed to getPointerId are 0 and 80 for moving touches and KEY_DIR_14
                // for both in every other phase.
                if (t.phase != TouchPhase.Moved)
                {
                    ck = gameSystem.KEY_DIR_14; // サイズに見た目合わせ
                    ck2 = gameSystem.KEY_DIR_14; // サイズに見た目合わせ
                }

                // タッチデータから何番目のボタンかを計算する
                if (shared_data.sys_save[gameSystem.KEY_DIR_6] == 0)
                {
                    key_newidx[i] = t.fingerId; // 同時入力に対応
                    if (key_newidx[i] >= 3)
                    {
                        int k8 = 1;
                        key_newidx[i] = -1;
                        for (; key_newidx[i] == -1 && k8 < 3; k8++)
                        {
                            key_newidx[i] = getPointerId(key_newx[i], key_newy[i], ck * k8, ck2 * k8);
                        }
                    }
                    if (key_newidx[i] == -1)
                    {
                        key_newidx[i] = 2; // 予備
                    }
                }
                else
                {
                    key_newidx[i] = getPointerId(key_newx[i], key_newy[i], ck, ck2);
                }
            }

            // Handles each touch's phase. Moved is not a case in the switch and only reaches the
            // move pass below.
            for (int i = 0; i < max_touch_count; i++)
            {
                int t_idx2 = i;
                Touch t = Input.GetTouch(i);
                switch (t.phase)
                {

                    case TouchPhase.Began://start iPhone
                    case TouchPhase.Stationary://stationary iPhone
                        // Flags the contacts that have a slot, then sends a down for each flagged
                        // contact whose slot has no active position; a contact that is already
                        // active gets no second down.
                        for (int j = 0; j < 3; j++)
                        {
                            key_flgp[j] = 0;
                        }

                        // 下にフリックしたときに上からタッチイベントが来なくて何もできなくなる事があるので見つける
                        for (int j = 0; j < max_touch_count; j++)
                        {
                            k = key_newx[j];

                            kcnt = key_newy[j];

                            c = key_newidx[j];
                            if (c != -1)
                            {
                                key_flgp[j] = 1;
                            }
                        }
                        if (sys_key_old_cnt < 0)
                        {
                            sys_key_old_cnt = 0;
                        }

                        for (int j = 0; j < 3; j++)
                        {
                            if (key_flgp[j] != 0)
                            {
                                if (old_mv_x[key_newidx[j]] == -1)
                                {
                                    onTouchEventSub(key_newidx[j], key_newx[j], key_newy[j], 0);
                                    sys_key_old_cnt += 1;
                                }
                            }
                        }

                        // Only the first two touches update touch_pos, clamped to 0..disp_width
                        // and 0..disp_height.
                        if (i < 2)
                        {
                            int idx = key_newidx[i];
                            touch_pos_x[idx] = key_newx[i];
                            touch_pos_y[idx] = key_newy[i];

                            if (touch_pos_x[idx] < 0)
                            {
                                touch_pos_x[idx] = 0;
                            }
                            else if (touch_pos_x[idx] > disp_width)
                            {
                                touch_pos_x[idx] = disp_width;
                            }
                            if (touch_pos_y[idx] < 0)
                            {
                                touch_pos_y[idx] = 0;
                            }
                            else if (touch_pos_y[idx] > disp_height)
                            {
                                touch_pos_y[idx] = disp_height;
                            }
                        }
                        break;

                    case TouchPhase.Canceled:
                    case TouchPhase.Ended://end iPhone
                        // Saves the count, because the loop below lowers max_touch_count once for
                        // each up it sends; the value is restored after sys_key_old_cnt is set.
                        int mkc = max_touch_count;

                        // If at least as many downs were counted as touches are present now, an up
                        // is sent for each flagged slot that is still active: the contacts with no
                        // slot plus the ending touch. Otherwise only the ending touch's slot gets
                        // an up. Each up uses the slot's last reported position.
                        if (sys_key_old_cnt >= max_touch_count)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                key_flgp[j] = 1;
                            }

                            for (int j = 0; j < max_touch_count; j++)
                            {
                                k = key_newx[j];

                                kcnt = key_newy[j];

                                c = key_newidx[j];
                                if (c != -1)
                                {
                                    key_flgp[j] = 0;
                                }
                            }
                            if (key_newidx[t_idx2] != -1)
                            {
                                key_flgp[key_newidx[t_idx2]] = 1;
                            }

                            // 物理脳
                            for (int j = 0; j < 3; j++)
                            {
                                if (key_flgp[j] != 0)
                                {
                                    if (key_newidx[j] != -1)
                                    {
                                        if (old_mv_x[key_newidx[j]] != -1)
                                        {
                                            onTouchEventSub(key_newidx[j], old_mv_x[key_newidx[j]], old_mv_y[key_newidx[j]], 1);
                                            max_touch_count--;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            c = key_newidx[t_idx2];
                            if (c != -1)
                            {
                                if (old_mv_x[c] != -1)
                                {
                                    onTouchEventSub(c, old_mv_x[c], old_mv_y[c], 1);
                                }
                            }
                        }

                        // The release point is stored clamped in last_touch_pos for the ending
                        // touch's slot.
                        int idx2 = key_newidx[i];
                        last_touch_pos_x[idx2] = key_newx[i];
                        last_touch_pos_y[idx2] = key_newy[i];

                        if (last_touch_pos_x[idx2] < 0)
                        {
                            last_touch_pos_x[idx2] = 0;
                        }
                        else if (last_touch_pos_x[idx2] > disp_width)
                        {
                            last_touch_pos_x[idx2] = disp_width;
                        }
                        if (last_touch_pos_y[idx2] < 0)
                        {
                            last_touch_pos_y[idx2] = 0;
                        }
                        else if (last_touch_pos_y[idx2] > disp_height)
                        {
                            last_touch_pos_y[idx2] = disp_height;
                        }

                        // The down count becomes the number of contacts left after the ups.
                        // Example: a lone touch with count 1 sends its up and leaves 0, if no
                        // other slot is active.
                        sys_key_old_cnt = max_touch_count;
                        max_touch_count = mkc;
                        break;
                }
                // For a Moved phase every contact is checked. For other phases touch i is skipped,
                // because its down or up was handled above.
                if (t.phase == TouchPhase.Moved)
                {
                    t_idx2 = -1; // 解除時は除く
                }
                // Sends a move for each active slot whose position differs from its last report.
                // This pass runs once for each touch in the outer loop, but a sent move updates
                // old_mv_x and old_mv_y, so the same position is not sent again.
                for (int j = 0; j < max_touch_count; j++)
                {
                    if (key_newidx[j] != -1)
                    {
                        k = key_newx[j];

                        kcnt = key_newy[j];

                        c = key_newidx[j];
                        if (j != t_idx2)
                        {
                            if (old_mv_x[c] != -1)
                            {
                                if (old_mv_x[c] != k || old_mv_y[c] != kcnt)
                                {
                                    onTouchEventSub(c, k, kcnt, 2);

                                    if (j < 2)
                                    {
                                        int idx3 = key_newidx[j];
                                        touch_pos_x[idx3] = key_newx[j];
                                        touch_pos_y[idx3] = key_newy[j];

                                        if (touch_pos_x[idx3] < 0)
                                        {
                                            touch_pos_x[idx3] = 0;
                                        }
                                        else if (touch_pos_x[idx3] > disp_width)
                                        {
                                            touch_pos_x[idx3] = disp_width;
                                        }
                                        if (touch_pos_y[idx3] < 0)
                                        {
                                            touch_pos_y[idx3] = 0;
                                        }
                                        else if (touch_pos_y[idx3] > disp_height)
                                        {
                                            touch_pos_y[idx3] = disp_height;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Pinch state uses the first two touches in raw pixels. The first frame only stores a
            // baseline. Until the change from that baseline exceeds 50, pinch_flg stays 0. After
            // that it is 3 when the distance grows by more than 3 since the last call, 2 when it
            // shrinks by more than 3, and 1 otherwise. Example: baseline 200, then 260 starts the
            // pinch; then 265 gives 3.
            if (Input.touchCount >= 2)
            {
                Touch t1 = Input.GetTouch(0);
                Touch t2 = Input.GetTouch(1);

                pinch_dist = Vector2.Distance(t1.position, t2.position);

                if (pinch_old_dist != 9999)
                {
                    float ym = pinch_dist - pinch_old_dist;

                    if (pinch_flg == 0)
                    {
                        if (ym < 0) ym *= -1;
                        if (ym > 50)
                        {
                            pinch_flg = 1;

                            // Starting a pinch clears the touch positions, so the two fingers are
                            // not also read as taps.
                            for (int i = 0; i < 3; i++)
                            {
                                touch_pos_x[i] = -1;
                                touch_pos_y[i] = -1;
                                last_touch_pos_x[i] = -1;
                                last_touch_pos_y[i] = -1;
                            }
                        }
                    }
                    else
                    {
                        if (ym > 3)
                        {
                            pinch_flg = 3;
                        }
                        else if (ym < -3)
                        {
                            pinch_flg = 2;
                        }
                        else
                        {
                            pinch_flg = 1;
                        }
                    }
                }
                // The baseline stays fixed until a pinch starts, so a slow drift can add up to the
                // 50 threshold; once pinching, it moves every call.
                if (pinch_flg != 0 || pinch_old_dist == 9999)
                {
                    pinch_old_dist = pinch_dist;
                }
            }
            else
            {
                // Fewer than two touches ends any pinch: positions are cleared if one was active,
                // and the baseline goes back to 9999.
                if (pinch_flg != 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        touch_pos_x[i] = -1;
                        touch_pos_y[i] = -1;
                        last_touch_pos_x[i] = -1;
                        last_touch_pos_y[i] = -1;
                    }
                }
                pinch_flg = 0;
                pinch_old_dist = 9999;
            }
        }
        else if (Input.GetMouseButtonDown(0) | Input.GetMouseButtonUp(0) | Input.GetMouseButton(0))
        {
            int j, k8, i, c2, cm;
            int c1 = j = 0;
            int kcnt2 = 1;
            int flg = 0;
            int flg2 = 80;

            if (!Input.GetMouseButton(0))
            {
                flg = gameSystem.KEY_DIR_14;
                flg2 = gameSystem.KEY_DIR_14;
            }

            int x0, y0;
            x0 = (int)Input.mousePosition.x;
            y0 = (int)Input.mousePosition.y;
            y0 = (int)(camera.pixelHeight - y0);

            key_newx[j] = (int)((x0 - view_x) / view_scale);
            key_newy[j] = (int)((y0 - view_y) / view_scale);

            if (shared_data.sys_save[gameSystem.KEY_DIR_6] == 0)
            {
                key_newidx[j] = 0; // 同時入力に対応なし
                if (key_newidx[j] >= 3)
                {
                    key_newidx[j] = getPointerId(key_newx[j], key_newy[j], flg, flg2);
                }
            }
            else
            {
                key_newidx[j] = getPointerId(key_newx[j], key_newy[j], flg, flg2);
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                // iPhone はマルチタッチに対応してます

                for (j = 0; j < 3; j++)
                {
                    key_flgp[j] = 0;
                }

                // 下にフリックしたときに上からタッチイベントが来なくて何もできなく事がある
                // 探す
                for (j = 0; j < kcnt2; j++)
                {
                    k8 = key_newx[j];

                    i = key_newy[j];

                    c2 = key_newidx[j];
                    if (c2 != -1)
                    {
                        // Unlike the touch path, key_flgp is indexed here by slot, and the down
                        // check below uses the slot number directly.
                        key_flgp[c2] = 1;
                    }
                }
                if (sys_key_old_cnt < 0)
                {
                    sys_key_old_cnt = 0;
                }

                for (j = 0; j < 3; j++)
                {
                    if (key_flgp[j] != 0)
                    {
                        if (old_mv_x[j] == -1)
                        {
                            onTouchEventSub(j, key_newx[j], key_newy[j], 0);
                            sys_key_old_cnt += 1;
                        }
                    }
                }

                int idx = key_newidx[0];
                touch_pos_x[idx] = key_newx[0];
                touch_pos_y[idx] = key_newy[0];

                if (touch_pos_x[idx] < 0)
                {
                    touch_pos_x[idx] = 0;
                }
                else if (touch_pos_x[idx] > disp_width)
                {
                    touch_pos_x[idx] = disp_width;
                }
                if (touch_pos_y[idx] < 0)
                {
                    touch_pos_y[idx] = 0;
                }
                else if (touch_pos_y[idx] > disp_height)
                {
                    touch_pos_y[idx] = disp_height;
                }

            }
            else if (Input.GetMouseButtonUp(0))
            {
                cm = kcnt2;
                // Same up rule as for touches, with kcnt2 (1) as the contact count and c1 (0) as
                // the ending contact.
                if (sys_key_old_cnt >= kcnt2)
                {
                    for (j = 0; j < 3; j++)
                    {
                        key_flgp[j] = 1;
                    }

                    for (j = 0; j < kcnt2; j++)
                    {
                        k8 = key_newx[j];

                        i = key_newy[j];

                        c2 = key_newidx[j];
                        if (c2 != -1)
                        {
                            key_flgp[c2] = 0;
                        }
                    }
                    if (key_newidx[c1] != -1)
                    {
                        key_flgp[key_newidx[c1]] = 1;
                    }

                    // 物理脳
                    for (j = 0; j < 3; j++)
                    {
                        if (key_flgp[j] != 0)
                        {
                            if (old_mv_x[j] != -1)
                            {
                                onTouchEventSub(j, old_mv_x[j], old_mv_y[j], 1);
                                kcnt2--;
                            }
                        }
                    }
                }
                else
                {
                    c2 = key_newidx[c1];
                    if (c2 != -1)
                    {
                        if (old_mv_x[c2] != -1)
                        {
                            onTouchEventSub(c2, old_mv_x[c2], old_mv_y[c2], 1);
                        }
                    }

                }

                int idx = key_newidx[0];
                last_touch_pos_x[idx] = key_newx[0];
                last_touch_pos_y[idx] = key_newy[0];

                if (last_touch_pos_x[idx] < 0)
                {
                    last_touch_pos_x[idx] = 0;
                }
                else if (last_touch_pos_x[idx] > disp_width)
                {
                    last_touch_pos_x[idx] = disp_width;
                }
                if (last_touch_pos_y[idx] < 0)
                {
                    last_touch_pos_y[idx] = 0;
                }
                else if (last_touch_pos_y[idx] > disp_height)
                {
                    last_touch_pos_y[idx] = disp_height;
                }

                sys_key_old_cnt = kcnt2;
                kcnt2 = cm;
            }

            // While the button is held, c1 becomes -1, so contact 0 takes part in the move pass;
            // after a release it stays 0 and is skipped.
            if (Input.GetMouseButton(0))
            {
                c1 = -1;
            }
            for (j = 0; j < kcnt2; j++)
            {
                if (key_newidx[j] != -1)
                {
                    k8 = key_newx[j];

                    i = key_newy[j];

                    c2 = key_newidx[j];
                    if (j != c1)
                    {
                        if (old_mv_x[c2] != -1)
                        {
                            if (old_mv_x[c2] != k8 || old_mv_y[c2] != i)
                            {
                                onTouchEventSub(c2, k8, i, 2);

                                if (j == 0)
                                {
                                    int idx = key_newidx[j];
                                    touch_pos_x[idx] = key_newx[0];
                                    touch_pos_y[idx] = key_newy[0];

                                    if (touch_pos_x[idx] < 0)
                                    {
                                        touch_pos_x[idx] = 0;
                                    }
                                    else if (touch_pos_x[idx] > disp_width)
                                    {
                                        touch_pos_x[idx] = disp_width;
                                    }
                                    if (touch_pos_y[idx] < 0)
                                    {
                                        touch_pos_y[idx] = 0;
                                    }
                                    else if (touch_pos_y[idx] > disp_height)
                                    {
                                        touch_pos_y[idx] = disp_height;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Records one slot event: ev 0 is down, 1 is up and 2 is move. The raw position is kept in
    /// old_mv_x and old_mv_y for onTouchEvent to compare against. The position is then mapped to
    /// canvas coordinates and written to the current ring buffer.
    /// </summary>
    public void onTouchEventSub(int idx, int x, int y, int ev)
    {
        if (ev == 2)
        {
            int x1 = old_mv_x[idx] - x;
            int y1 = old_mv_y[idx] - y;
            if (x1 < 0)
            {
                x1 *= -1;
            }
            if (y1 < 0)
            {
                y1 *= -1;
            }
            // Moves under 3 units on both axes return before old_mv is updated, so slow drags
            // build up: from (100,100), (102,101) is dropped and (103,100) is sent.
            if (x1 < 3 && y1 < 3)
            {
                return; // 何もしない
            }
        }
        old_mv_x[idx] = x;
        old_mv_y[idx] = y;

        // For a canvas turned 180 degrees, both axes are mirrored inside the touch area. Example:
        // sys_width 1000, touch_offwidth 20, touch_screen_width 960 gives calac_key_x 20, so x 100
        // becomes 960 - 80 = 880.
        if (canvas_rotate == 180.0f)
        { // スマートフォン用
            if (calac_key_x == -9999)
            { // 初期化
                calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
                calac_key_y = sys_height - (touch_offheight + touch_screen_height);
            }
            x -= calac_key_x;
            y -= calac_key_y;
            x = touch_screen_width - x;
            y = touch_screen_height - y;
        }
        else
        {
            x -= touch_offwidth;
            y -= touch_offheight;
        }
        // Integer division by the scale: offset 20 and canvas_scale 2 turn raw x 100 into 40.
        x = (int)((float)x / canvas_scale);
        y = (int)((float)y / canvas_scale);

        old_mv_x2[idx] = x;
        old_mv_y2[idx] = y;

        // k is the write slot. The counter wraps modulo SYS_TOUCH_MAX, so older unread entries are
        // overwritten once it wraps. An ev other than 0-2 still advances the counter but writes
        // nothing.
        int k = sys_touch_on_cnt[sys_touch_swap];
        sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
        switch (ev)
        {
            case 0: // ダウン
                shared_data.touch_sensor_flg = 1;
                // Buffer codes differ from ev numbers: 0 is down, 1 is move and 2 is up.
                sys_touch_on_buff[sys_touch_swap, k, 0] = 0;
                sys_touch_on_buff[sys_touch_swap, k, 1] = x;
                sys_touch_on_buff[sys_touch_swap, k, 2] = y;
                break;
            case 1: // アップ
                sys_touch_on_buff[sys_touch_swap, k, 0] = 2;
                sys_touch_on_buff[sys_touch_swap, k, 1] = x;
                sys_touch_on_buff[sys_touch_swap, k, 2] = y;
                // Clearing both position pairs marks the slot free, so the next contact in this
                // slot is reported as a down by onTouchEvent.
                old_mv_x[idx] = -1; // リセット
                old_mv_y[idx] = -1;
                old_mv_x2[idx] = -1; // リセット
                old_mv_y2[idx] = -1;
                break;
            case 2: // 移動
                sys_touch_on_buff[sys_touch_swap, k, 0] = 1;
                sys_touch_on_buff[sys_touch_swap, k, 1] = x;
                sys_touch_on_buff[sys_touch_swap, k, 2] = y;
                break;
            default: // わからないものはでん
                break;
        }
    }
}
