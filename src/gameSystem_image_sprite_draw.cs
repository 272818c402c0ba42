using System.Runtime.InteropServices;
#if GBA_SHARP_UNITY
using UnityEngine;
#endif

public partial class gameSystem
{
    int[][] shake_pos_tbl;
    void map_write_ex(GameLib app)
    {
        int dx, dy, dst_y, dst_y_skip;
        int sx = app.scr_x / app.map_cel_size;
        int sy = app.scr_y / app.map_cel_size;
        int mx = app.scr_put_size_x;
        int my = app.scr_put_size_y;
        int x, y;
        int mx6;
        int ax = 0;
        int ay = 0;

        if (app.efe_draw_flg == 7
            && app.efe_draw_time > 1)
        {
            mx6 = (app.efe_draw_st_time - app.efe_draw_time) % 6;
            ax = shake_pos_tbl[mx6][0];
            ay = shake_pos_tbl[mx6][1];
        }
        else if (shared_data.back_shake != 0)
        {
            mx6 = app.sysTim % 6;
            ax = shake_pos_tbl[mx6][0];
            ay = shake_pos_tbl[mx6][1];
        }

        if (app.map_size_x == 0)
        {
            return;
        }

        if (sx < app.map_size_x - app.scr_put_size_x) mx++;
        if (sy < app.map_size_y - app.scr_put_size_y) my++;

        dst_y_skip = sx;
        dst_y_skip += mx;

        dx = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
        dy = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy;
        dst_y = dy;

        int ptno;
        int fi;

        /* 仮テクスチャを描画リストに入れる */
        shared_data.map_write_texture = shared_data.all_img[KEY_DIR_17] & 0x7fff;
        spr_req_font_set(shared_data.map_write_texture | 0x8000);
        set_tex_pofs(0.5f);

        tex_req_start(((shared_data.map_write_texture)));

        for (x = sx; x < dst_y_skip; x++)
        {
            dy = dst_y;
            for (y = sy; y < sy + my; y++)
            {
                {
                    {
                        if ((app.map_ex_data[x][y] & 0x3f) != 255)
                        {
                            ptno = 1230 + (app.map_ex_data[x][y] & 0x3f);
                            fi = ptno * 4;

                            if (app.all_idx[ptno] < 59)
                            {
                                drawAtPointMapBuff_Write((int)shared_data.map_write_texture,
                                    dx + ax, dy + ay,
                                    app.all_ptn[fi] & 0xffff, app.all_ptn[fi + 1] & 0xffff,
                                    app.all_ptn[fi + 2] & 0xffff, app.all_ptn[fi + 3] & 0xffff, 1);
                            }
                        }
                    }
                }
                dy += app.map_cel_size;
            }
            dx += app.map_cel_size;
        }

        tex_req_end();

        set_tex_pofs(0);
    }
    void v2_ctrl_draw(GameLib app)
    {
        for (int i = app.scr_hensu[290]; i >= 0; i--)
        {
            app.v2_scr_idx = (short)i;
            app.v2_scr_chr = app.scr_hensu[291 + i];
            gctrl_v2_scr_push(app, i);

            /*描画サイズの切り替え及び、連続描画の離れ部分のスクロール停止防止*/
            int old_size = app.map_put_size_x;
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = (short)app.map_stop_err_sizex;
                app.scr_put_size_x = (short)app.map_stop_err_sizex;
                app.scr_put_dot_size_x = (short)(app.map_stop_err_sizex * app.map_cel_size);
            }

            if (app.map_rewrite_flg != 0) // テレポートでスクロール先の中心にキャラを寄せない。したくないとき
            {
                if (app.scr_tobi_flg == 0)
                {
                    this.gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
                }
                else if (app.scr_tobi_flg == 2)
                {
                    app.scr_tobi_flg = 0;
                }
            }
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);
            char_disp(app);
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);
            fukidasi_draw(app);

            if (app.scr_hensu[299] > 0 && app.scr_stop_cnt > 0)
            {
                __setColor(app, 0x000000);

                int sx, sy;

                if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x)
                {
                    sx = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
                    sy = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    _fillRect(sx, sy, 960 - sx, 640);
                }
                if (app.scr_x <= app.scr_min_x)
                {
                    sx = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
                    sy = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    if (sx > 0)
                    {
                        _fillRect(0, sy, sx, 240);
                    }
                }
            }
            /*描画サイズの切り替え及び、連続描画の離れ部分のスクロール停止防止　色消し*/
            if (app.map_stop_err_flg == 1)
            {
                __setColor(app, 0x000000);
            }
            else if (app.map_stop_err_flg == 2)
            {
                __setColor(app, 0x000000);
            }

            /*描画サイズの切り替え及び、連続描画の離れ部分のスクロール停止防止　戻し*/
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = (short)old_size;
                app.scr_put_size_x = old_size;
                app.scr_put_dot_size_x = old_size * app.map_cel_size;
            }
            gctrl_v2_scr_pop(app, i);
        }
        if (app.scr_hensu[290] != 0)
        {
            __setColor(app, 0xffffff);
            _fillRect(((app.v2_scr_ofs_x[1] - 1)),
                (app.v2_scr_ofs_y[1] )
                , (2), app.v2_scr_put_dot_size_y[1]);
        }
    }
    void v2_scr_cnt_set(GameLib app, int cnt)
    {
        app.scr_hensu[290] = (short)(cnt & 0x01);
    }

    void v2_scr_push(GameLib app, int idx)
    {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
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

        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = (app.v2_mini_scr_put_size_x[
                idx]);
        app.mini_scr_put_size_y = (app.v2_mini_scr_put_size_y[
                idx]);
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[ idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[ idx];
    }

    void v2_scr_pop(GameLib app, int idx)
    {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx]= app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[ idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[ idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[
                idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[
                idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[ idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[ idx] = app.mini_scr_put_dot_size_y;
    }

    void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
        {
            if (max_x - min_x < app.map_put_size_x *
                app.map_cel_size)
            {
                app.map_stop_err_flg = 2;
                app.map_stop_err_sizex = (short)((screen_width + 59) / 60);
                app.map_stop_err_ofx = (short)((app.map_put_size_x
                    * app.map_cel_size - (max_x - min_x)) / 2);

                if (min_x != 0)
                {
                    app.map_stop_err_flg = 1;
                }
            }
        }
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }

    void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
    {
        app.scr_hensu[291 + idx] = (short)chr;
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
        app.v2_scr_put_size_x[idx] = put_x;
        app.v2_scr_put_size_y[idx] = put_y;
        app.v2_scr_put_dot_size_x[idx] = put_x *
            app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y *
            app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;

        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[ idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[ idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[ idx] = app.mini_map_put_size_x *
                app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[ idx] = app.mini_map_put_size_y *
                app.map_cel_size;
    }

    int v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int x = app.gchr_x[chr];
        int y = app.gchr_y[chr];
        int cx = app.gchr_atr_size_x[chr];
        int cy = app.gchr_atr_size_y[chr];

        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            if (x + cx > (app.v2_scr_x[i] - app.map_cel_size)
                && x < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i])
                && y + cy > (app.v2_scr_y[i] - app.map_cel_size)
                && y < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]))
            {
                return i;
            }
        }
        return -1;
    }
    void char_view_change(GameLib app, int num)
    {
        gctrl_char_view_change(app, num);
    }
    int v2_chr_view_chk(GameLib app, int chr)
    {
        if ((app.scr_hensu[291]) == (chr))
        {
            return 0;
        }
        if (app.scr_hensu[290] == 1 &&
                (app.scr_hensu[292]) == (chr))
        {
            return 1;
        }
        return -1;
    }
    void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }
    void image_ptn_setE(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string path;
        if (japan)
        {
            path = name;
        }
        else
        {
            path = "e";
            path += name;
        }

        image_ptn_set_name(app, path, imgIdx, ptnTbl, ptnIdx, num, pal);
    }

    void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string path = string.Format("{0}_{1:D3}", name, num);

        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file(app, path, imgIdx, ptnTbl, ptnIdx, pal, 1); /* csv形式で読み込む*/
        }
        else
        {
            java_image_ptn_set_file(app, path, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    void image_ptn_set_pngE(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string path;
        if (japan)
        {
            path = name;
        }
        else
        {
            path = "e";
            path += name;
        }

        image_ptn_set_name_png(app, path, imgIdx, ptnTbl, ptnIdx, num, pal);
    }

    void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string path = string.Format("{0}_{1:D3}", name, num);

        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file_png(app, path, imgIdx, ptnTbl, ptnIdx, pal, 1); /* csv形式で読み込む*/
        }
        else
        {
            java_image_ptn_set_file_png(app, path, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
    {
        int ret;

        ret = java_image_set(buf, imgIdx, size);
        if (ret != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return ret;
    }

    // imgIdxはSprite画像の連番
    int image_set_png(GameLib app, string name, int imgIdx)
    {
        java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        if (shared_data.all_img[imgIdx] != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return shared_data.all_img[imgIdx];
    }

    void image_delete(GameLib app, int imgIdx)
    {
        Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }

    // Loads a Resources texture into slot imgIdx (released with UnloadAsset, img_load_type 1).
    // pal and csv (the cut/centre table as CSV) have no use in this port.
    void java_image_ptn_set_file_png(GameLib app, string path, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int csv)
    {
        shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, path, 0);
        img_load_type[imgIdx] = 1;
        image_ptn_tbl_set(app, imgIdx, ptnTbl, ptnIdx);
    }
    // Makes the texture from the bundled data file (destroyed on free, img_load_type 2).
    void java_image_ptn_set_file(GameLib app, string path, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int csv)
    {
        shared_data.all_img[imgIdx] = makeTexture(imgIdx, path, 0);
        img_load_type[imgIdx] = 2;
        image_ptn_tbl_set(app, imgIdx, ptnTbl, ptnIdx);
    }
    // Copies the sheet's patterns (u, v, w, h each) to all_ptn from pattern ptnIdx on, all on imgIdx.
    void image_ptn_tbl_set(GameLib app, int imgIdx, short[] ptnTbl, int ptnIdx)
    {
        int i;

        if (ptnTbl == null || ptnIdx < 0)
        {
            return;
        }
        System.Array.Copy(ptnTbl, 0, app.all_ptn, ptnIdx * 4, ptnTbl.Length);
        for (i = 0; i < ptnTbl.Length / 4; i++)
        {
            app.all_idx[ptnIdx + i] = (short)imgIdx;
        }
    }
    // Makes the texture of slot imgIdx from size bytes of an image file in buf; returns the slot or -1.
    int java_image_set(sbyte[] buf, int imgIdx, int size)
    {
        byte[] data = new byte[size];

        System.Buffer.BlockCopy(buf, 0, data, 0, size);
        shared_data.all_img[imgIdx] = makeTexture(imgIdx, data, 0);
        img_load_type[imgIdx] = 2;
        return shared_data.all_img[imgIdx];
    }
    void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int p7, int p8)
    {
        java_image_ptn_set_file(app, string.Format("{0}_{1:D3}", name, num), imgIdx, ptnTbl, ptnIdx, pal, 0);
    }
    void Iimage_free(int img)
    {
        int tex = shared_data.all_img[img];

        if (tex != -1)
        {
            if (img_load_type[img] == 1)
            {
                deleteTexture2(tex);
            }
            else
            {
                deleteTexture(tex);
            }
        }
        shared_data.all_img[img] = -1;
        img_load_type[img] = 0;
    }
    // app_image_load reloads, after the "set"/"set1" sheets, what app_image_delate releases on the
    // way into battle. The only images map_img_free frees that nothing else reloads are the system
    // textures sys_tex_font[0..6], whose files and slots src does not name; they stay loaded in this
    // port, so both have nothing to do.
    void app_image_load()
    {
    }
    void app_image_delate(GameLib app)
    {
    }

    int get_image_size(GameLib app, int imgIdx, int get_size_flg)
    {
        int size = 0;

        if (get_size_flg == 0)
        {
            size = tex_getWidth(shared_data.all_img[imgIdx]);
        }
        else
        {
            size = tex_getHeight(shared_data.all_img[imgIdx]);
        }
        return size;
    }

    int chk_use_image(GameLib app, int imgIdx)
    {
        int ret = 0;

        if (shared_data.all_img[imgIdx] != -1)
        {
            ret = 1;
        }
        return ret;
    }

    int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size)
    {
        return 0;
    }

    // One sprite queued with pri >= 0: the drawImage arguments, held until SprReqTrans.
    class SprReqWork
    {
        public int tex, x, y, u, v, w, h, rcx, rcy, angle, pri, flg, hanten;
        public float scalex, scaley;
        public UnityEngine.Color col0, col1;
    }
    // The sprite queue; shared_data.spr_req_cnt is its length.
    System.Collections.Generic.List<SprReqWork> spr_req_buf = new System.Collections.Generic.List<SprReqWork>();

    void SprReq(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, int scalex, int scaley, int angle, int pri, int flg)
    {
        SprReqSub(tex, x, y, u, v, w, h, rcx, rcy, scalex, scaley, angle, pri, flg, 100, 100);
    }
    // Scales are percentages (200 = x2), angle is in degrees, alpha and rgb_alpha are percentages.
    void SprReqSub(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, int scalex, int scaley, int angle, int pri, int blend, int alpha, int rgb_alpha)
    {
        SprReqSubF(tex, x, y, u, v, w, h, rcx, rcy, scalex / 100f, scaley / 100f, angle, pri, blend, alpha, rgb_alpha);
    }
    void SprReqSubF(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float scalex, float scaley, int angle, int pri, int blend, int alpha, int rgb_alpha)
    {
        UnityEngine.Color col = new UnityEngine.Color(rgb_alpha / 100f, rgb_alpha / 100f, rgb_alpha / 100f, alpha / 100f);
        SprReqSubCol(tex, x, y, u, v, w, h, rcx, rcy, scalex, scaley, angle, pri, blend, col, col);
    }
    // rgb is a 0xRRGGBB tint.
    void SprReqSubRGB(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float scalex, float scaley, int angle, int pri, int blend, int alpha, int rgb)
    {
        UnityEngine.Color col = new UnityEngine.Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, alpha / 100f);
        SprReqSubCol(tex, x, y, u, v, w, h, rcx, rcy, scalex, scaley, angle, pri, blend, col, col);
    }
    // A vertical gradient: alpha0/rgb0 at the top edge, alpha1/rgb1 at the bottom edge (percentages).
    void SprReqSubGrad(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, int scalex, int scaley, int angle, int pri, int blend, int alpha0, int alpha1, int rgb0, int rgb1)
    {
        UnityEngine.Color col0 = new UnityEngine.Color(rgb0 / 100f, rgb0 / 100f, rgb0 / 100f, alpha0 / 100f);
        UnityEngine.Color col1 = new UnityEngine.Color(rgb1 / 100f, rgb1 / 100f, rgb1 / 100f, alpha1 / 100f);
        SprReqSubCol(tex, x, y, u, v, w, h, rcx, rcy, scalex / 100f, scaley / 100f, angle, pri, blend, col0, col1);
    }
    // u < 0 takes the whole texture. rcx,rcy is the rotation centre in source pixels. blend 0x1000
    // adds and 0x2000 subtracts. pri < 0 draws now; pri >= 0 queues the sprite for
    // SprReqSort/SprReqTrans. Position, 2D offset and mirror flag are taken now, pofs and clip when drawn.
    void SprReqSubCol(int tex, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float scalex, float scaley, int angle, int pri, int blend, UnityEngine.Color col0, UnityEngine.Color col1)
    {
        SprReqWork req = new SprReqWork();

        if (tex < 0)
        {
            return;
        }
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        if (u < 0)
        {
            u = 0;
            v = 0;
            w = tex_getWidth(tex);
            h = tex_getHeight(tex);
        }
        else if (draw_cut_bai_flg != 0)
        {
            u *= 2;
            v *= 2;
            w *= 2;
            h *= 2;
        }
        req.tex = tex;
        req.x = x + shared_data.sys_2d_ofs_x;
        req.y = y + shared_data.sys_2d_ofs_y;
        req.u = u;
        req.v = v;
        req.w = w;
        req.h = h;
        req.rcx = rcx;
        req.rcy = rcy;
        req.scalex = scalex;
        req.scaley = scaley;
        req.angle = angle;
        req.pri = pri;
        req.col0 = col0;
        req.col1 = col1;
        req.hanten = shared_data.sprite_hanten_flg;
        if ((blend & 0x1000) != 0)
        {
            req.flg = 0x10; /* 加算 (material blend 1) */
        }
        else if ((blend & 0x2000) != 0)
        {
            req.flg = 0x20; /* 減算 (material blend 2) */
        }

        if (pri < 0)
        {
            SprReqDraw(req);
            return;
        }
        if (shared_data.spr_req_cnt < spr_req_buf.Count)
        {
            spr_req_buf[shared_data.spr_req_cnt] = req;
        }
        else
        {
            spr_req_buf.Add(req);
        }
        shared_data.spr_req_cnt++;
    }
    void SprReqDraw(SprReqWork req)
    {
        drawImage(req.tex, req.x, req.y, req.u, req.v, req.w, req.h, req.scalex, req.scaley, req.angle, req.rcx, req.rcy, req.col0, req.col0, req.col1, req.col1, req.flg, req.hanten);
    }
    // Ascending pri (back to front); an insertion sort keeps equal pri in queued order.
    void SprReqSort(int start, int end)
    {
        int i, j;
        SprReqWork req;

        for (i = start + 1; i < end; i++)
        {
            req = spr_req_buf[i];
            for (j = i - 1; j >= start && spr_req_buf[j].pri > req.pri; j--)
            {
                spr_req_buf[j + 1] = spr_req_buf[j];
            }
            spr_req_buf[j + 1] = req;
        }
    }
    // Draws the queued sprites start..end-1 in order and drops them. mode is not used here.
    void SprReqTrans(int start, int end, int mode)
    {
        int i;

        for (i = start; i < end; i++)
        {
            SprReqDraw(spr_req_buf[i]);
        }
        shared_data.spr_req_cnt = start;
    }
    // Texture binds and per-texture batches of the original engine: drawImage carries the texture
    // and req_flush batches by texture, so there is nothing to do.
    void spr_req_font_set(int tex)
    {
    }
    void tex_req_start(int tex)
    {
    }
    void tex_req_end()
    {
    }

    void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom)
    {
        if (shared_data.all_img[img] != -1)
        {
            int p = ptn * 4;

            int px = app.all_ptn[p];
            int py = app.all_ptn[p + 1];
            int sw = app.all_ptn[p + 2];
            int sh = app.all_ptn[p + 3];

            SprReq(shared_data.all_img[img], x, y, px, py, sw, sh, 0, 0, zoom, zoom, 0, -1, 0);
        }
    }
    void draw_ptn(GameLib app, int ptn, int x, int y)
    {
        draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }
    void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
    {
        int ptnp;
        int angle = 0;
        int alpha = 0;
        int color = 100;

        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            ptnp = ptn * 4;

            switch (app.trans_mode)
            {
                case 5:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 1;
                case 1:
                    angle = 90;
                    break;
                case 6:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 2;
                case 2:
                    angle = 180;
                    break;
                case 7:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 3;
                case 3:
                    angle = 270;
                    break;
                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;
            }

            if (alpha_flg == 2) /* 通常の加算*/
            {
                alpha = 0x1000;
            }
            else if (alpha_flg == 1) /* αをいじった加算*/
            {
                color = KEY_DIR_ANA_ALL;
            }
            else if (alpha_flg == 4) /* 減算*/
            {
                alpha = 0x2000;
            }
            else if (alpha_flg == 5) /* カラー値、αを指定した描画*/
            {
                color = app.draw_req_alpha;
            }

            /* αBlendによる描画 */
            SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptnp], app.all_ptn[ptnp + 1], app.all_ptn[ptnp + 2], app.all_ptn[ptnp + 3], 0, 0, scalex, scaley, angle, -1, alpha, color, 100);

            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }
    // draw_ptn_sub with its own opacity (alpha %), brightness (rgb_alpha %) and an angle in degrees
    // turned about the pattern centre. blend_flg 2 adds, 4 subtracts. p9..p12 and p14 are always 0.
    void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int scalex, int scaley, int blend_flg, int alpha, float rgb_alpha, int p9, int p10, int p11, int p12, int angle, int p14)
    {
        int ptnp;
        int blend = 0;

        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            ptnp = ptn * 4;

            switch (app.trans_mode)
            {
                case 5:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 1;
                case 1:
                    angle += 90;
                    break;
                case 6:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 2;
                case 2:
                    angle += 180;
                    break;
                case 7:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 3;
                case 3:
                    angle += 270;
                    break;
                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;
            }

            if (blend_flg == 2) /* 通常の加算*/
            {
                blend = 0x1000;
            }
            else if (blend_flg == 4) /* 減算*/
            {
                blend = 0x2000;
            }

            SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptnp], app.all_ptn[ptnp + 1], app.all_ptn[ptnp + 2], app.all_ptn[ptnp + 3], app.all_ptn[ptnp + 2] / 2, app.all_ptn[ptnp + 3] / 2, scalex, scaley, angle, -1, blend, alpha, (int)rgb_alpha);

            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, blend_flg, scalex);
        }
    }
    void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht)
    {
        int ptnp = ptn * 4;

        if (cx < x)
        {
            cwh -= (x - cx);
            cx = x;
        }
        if (cy < y)
        {
            cht -= (y - cy);
            cy = y;
        }
        if (cx + cwh > (x + (app.all_ptn[ptnp + 2] & 0xffff)))
        {
            cwh -= ((cx + cwh)
                - (x + (app.all_ptn[ptnp + 2] & 0xffff)));
        }
        if (cy + cht > (y + (app.all_ptn[ptnp + 3] & 0xffff)))
        {
            cht -= ((cy + cht)
                - (y + (app.all_ptn[ptnp + 3] & 0xffff)));
        }

        if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy,
                    cwh, cht);
        }
        else
        {
            IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[ptnp] + (cx - x), app.all_ptn[ptnp + 1] + (cy - y), cwh, cht);
        }
    }

    void draw_ptn_center(GameLib app, int ptn, int x, int y)
    {
        int ptnp = ptn * 4;

        x -= (app.all_ptn[ptnp + 2] & 0xffff) / 2;

        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            draw_ptn(app, ptn, x, y);
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100);
        }
    }

    void draw_ptn_trans(GameLib app, int ptn, int x, int y, int flg, int alpha)
    {
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            int p = ptn * 4;
            IdrawImageNumCut(app.all_idx[ptn], x, y, app.all_ptn[p], app.all_ptn[p + 1], app.all_ptn[p + 2], app.all_ptn[p + 3]);
        }
        else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
        {
            switch (flg)
            {
                case 1:
                    app.trans_mode = 1;
                    break;
                case 2:
                    app.trans_mode = 2;
                    break;
                case 4:
                    app.trans_mode = 3;
                    break;
                case 8:
                    app.trans_mode = 4;
                    break;
                case 16:
                    app.trans_mode = 5;
                    break;
                case 32:
                    app.trans_mode = 6;
                    break;
                case 64:
                    app.trans_mode = 7;
                    break;
                default:
                    app.trans_mode = 0;
                    break;
            }
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);

            app.trans_mode = 0;
        }
    }
    void draw_chr_delete(GameLib app, int ptn, int x, int y, int img, int scale, int y2, int c_sizY)
    {
        int ptnp;
        int psizY;
        int angle = 0;
        ptnp = ptn * 4;
        psizY = app.all_ptn[ptnp + 3] & 0xffff;
        app.draw_chr_line = (y2 + c_sizY);
        app.draw_chr_line -= c_sizY / 5 * (5 - app.btldeathTime);
        if (app.btldeathTime <= 0)
        {
            app.draw_chr_line = 0;
        }
        if (y + (psizY) > app.draw_chr_line)
        {
            psizY -= (y + (psizY))
                - app.draw_chr_line;
            if (psizY <= 0)
            {
                return;
            }
        }

        if (img < 0)
        {
            img = app.all_idx[ptn];
        }

        app.draw_tex_scale = scale;
        app.cut_cancel_flg = 1;

        switch (app.trans_mode)
        {
            case 5:
                shared_data.sprite_hanten_flg = 1;
                goto case 1;
            case 1:
                angle = 90;
                break;
            case 6:
                shared_data.sprite_hanten_flg = 1;
                goto case 2;
            case 2:
                angle = 180;
                break;
            case 7:
                shared_data.sprite_hanten_flg = 1;
                goto case 3;
            case 3:
                angle = 270;
                break;
            case 4:
                shared_data.sprite_hanten_flg = 1;
                break;
        }

        psizY *= 2;
        if (psizY > (app.all_ptn[ptnp + 3]))
        {
            psizY = (app.all_ptn[ptnp + 3]);
        }
        /*3Dで描画せずとも半分になってれば動作的に問題ないかも知れないが
         * 半分にしているのは3Dだけなので
         * 見た目的に3Dにて描画する flgを立てておく
         * 何に対してはＺファイティングに対しての対処療法、
         * 本来なら画像の切り抜きで解決するのが良いと思われる。
         * Zファイティング npartsを描画中に半キャラなどを描画すると出るらしい*/
        set_tex_pofs(0.3f);
        SprReqSub(shared_data.all_img[img], x, y,
                app.all_ptn[ptnp], app.all_ptn[ptnp + 1], app.all_ptn[ptnp + 2], psizY,
                0, 0, app.draw_tex_scale, app.draw_tex_scale,
                angle, -1, 0, 100, 100);
        set_tex_pofs(0);

        shared_data.sprite_hanten_flg = 0;
        app.draw_tex_scale = 100;
    }

    void draw_kage_delete(GameLib app, int x, int y, int c_sizY, int idx)
    {
    }

    void draw_parts_delete(GameLib app, int ptn, int x, int y, int y2, int c_sizY)
    {
        int ptnp;
        int psizY;
        int w, h;
        int cutw = 0;
        int cuth = 0;
        int bx, by;
        int angle = 0;
        ptnp = ptn * 4;
        psizY = app.all_ptn[ptnp + 3] & 0xffff;
        if (app.trans_mode == 1 || app.trans_mode == 3 ||
                app.trans_mode == 5 || app.trans_mode == 7)
        {
            psizY = app.all_ptn[ptnp + 2] & 0xffff;
        }

        app.draw_chr_line = y2 + c_sizY;
        app.draw_chr_line -= c_sizY / 5 * (5 - app.btldeathTime);
        if (app.btldeathTime <= 0)
        {
            app.draw_chr_line = 0;
        }
        if (y + psizY > app.draw_chr_line)
        {
            psizY -= (y + psizY)	- app.draw_chr_line;
            if (psizY <= 0)
            {
                return;
            }
        }

        w = app.all_ptn[ptnp + 2] & 0xffff;
        h = app.all_ptn[ptnp + 3] & 0xffff;
        cutw = w;
        cuth = h;
        bx = x;
        by = y;
        if (x < 0)
        {
            cutw += x;
            x = 0;
        }
        if (y < 0)
        {
            cuth += y;
            y = 0;
        }
        if (app.trans_mode == 1 || app.trans_mode == 3 ||
                app.trans_mode == 5 || app.trans_mode == 7)
        {
            w = cutw;
            cutw = cuth;
            cuth = w;
        }

        switch (app.trans_mode)
        {
            case 5:
                shared_data.sprite_hanten_flg = 1;
                goto case 1;
            case 1:
                angle = 90;
                break;
            case 6:
                shared_data.sprite_hanten_flg = 1;
                goto case 2;
            case 2:
                angle = 180;
                break;
            case 7:
                shared_data.sprite_hanten_flg = 1;
                goto case 3;
            case 3:
                angle = 270;
                break;
            case 4:
                shared_data.sprite_hanten_flg = 1;
                break;
        }

        SprReqSub(shared_data.all_img[app.all_idx[ptn]], bx, by,
                app.all_ptn[ptnp], app.all_ptn[ptnp + 1], cutw, psizY,
                0, 0, 100, 100, angle, -1, 0, 100, 100);
        shared_data.sprite_hanten_flg = 0;

        i3d_flush(app);
    }
    void draw_ptn_img(GameLib app, int ptn, int x, int y, int img)
    {
        if (app.img_type_tbl[img] == 1)
        {
            int p = ptn * 4;
            IdrawImageNumCut(img, x, y, app.all_ptn[p], app.all_ptn[p + 1], app.all_ptn[p + 2], app.all_ptn[p + 3]);
        }
        else if (app.img_type_tbl[img] == 2)
        {
            drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
        }
    }

    void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int flg)
    {
        int ptnp;
        int angle = 0;
        int alpha = 0;

        if (app.img_type_tbl[img] == 1)
        {
            ptnp = ptn * 4;

            switch (app.trans_mode)
            {
                case 5:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 1;
                case 1:
                    angle = 90;
                    break;
                case 6:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 2;
                case 2:
                    angle = 180;
                    break;
                case 7:
                    shared_data.sprite_hanten_flg = 1;
                    goto case 3;
                case 3:
                    angle = 270;
                    break;
                case 4:
                    shared_data.sprite_hanten_flg = 1;
                    break;
            }

            if (flg == 2) /* 通常の加算*/
            {
                alpha = 0x1000;
            }
            else if (flg == 4) /* 減算*/
            {
                alpha = 0x2000;
            }

            SprReqSub(shared_data.all_img[img], x, y, app.all_ptn[ptnp], app.all_ptn[ptnp + 1], app.all_ptn[ptnp + 2],
                    app.all_ptn[ptnp + 3], 0, 0, scale, scale, angle, -1, alpha, 100, 100);
            shared_data.sprite_hanten_flg = 0;
        }
        else if (app.img_type_tbl[img] == 2)
        {
            drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
        }
    }

    void draw_kazu(GameLib app, int data, int zketa, int psX, int psY)
    {
        draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
    }
    void draw_kazu_img_sub(GameLib app, int data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
    {
        int c;
        int hugou = 0;
        int[] col_pos = new int[]{0, KEY_DIR_1, KEY_DIR_14, KEY_DIR_27, 52};
        int[,] w_size_tbl = new int[,] { { 50, 14 }, { 40, 12 }, { 100, KEY_DIR_16 }, };

        int minus_sensor_ptn = 11 + col * KEY_DIR_1;

        if (data < 0)
        {
            hugou = 1;
            data *= -1;
        }

        do
        {
            c = data % 10;
            data /= 10;

            if (w_size == 0)
            {
                draw_ptn_sub(app, col_pos[col] + c, psX, psY,
                    w_size_tbl[img_no, 0], w_size_tbl[img_no, 0], 0);

                psX -= (w_size_tbl[img_no, 1]);
            }
            else
            {

                draw_ptn_sub(app, col_pos[col] + c, psX, psY,
                scalex, scaley, 0);

                psX -= w_size;
            }

            if (zketa != 0)
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);

        if (hugou != 0 && minus_sensor_ptn >= 0)
        {
            draw_ptn_sub(app, minus_sensor_ptn, psX, psY,
               w_size_tbl[img_no, 0], w_size_tbl[img_no, 0], 0);
        }
    }

    void draw_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no)
    {
        draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
    }
    void draw_btl_kazu_img(GameLib app, int data, int zketa, int psX, int psY,
                          int col, int img_no, int ofs_size)
    {
        int c;

        int[] col_pos = new int[]{ KEY_DIR_1, KEY_DIR_27, 0, 26 };
        int[,] w_size_tbl = new int[,]{
            {100,32},{80,20}
        };

        psX += ((w_size_tbl[img_no, 1]) //画像サイズ
                * (kazu_keta_get(app, data) - 1) / 2)
                - (w_size_tbl[img_no, 1]) / 2
                - ofs_size * (w_size_tbl[img_no, 1]) / 2
            + ofs_size * (w_size_tbl[img_no, 1]) / 2 * (kazu_keta_get(app, data) - 1);

        do
        {
            c = data % 10;
            data /= 10;
            draw_ptn_sub(app, col_pos[col] + c, psX, psY,
             w_size_tbl[img_no, 0] + ofs_size,
              w_size_tbl[img_no, 0] + ofs_size, 0);
            psX -= (w_size_tbl[img_no, 1] + //画像サイズ
                    ofs_size * (w_size_tbl[img_no, 1]));


            if (zketa != 0)
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);
    }
    void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
    {
        int c;
        int hugou = 0;
        int w_size;

        if (data < 0)
        {
            hugou = 1;
            data *= -1;
        }

        w_size = get_str_width("1");

        do
        {
            c = data % 10;
            data /= 10;
            _drawString(""+c, psX, psY);

            psX -= (w_size);

            if (zketa != 0)
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);

        if (hugou != 0)
        {
            _drawString("-", psX, psY);
        }
    }
    void draw_kazu_str_sub(GameLib app, int data, int zketa, int psX, int psY, int type)
    {
        int c;
        int hugou = 0;

        if (data < 0)
        {
            hugou = 1;
            data *= -1;
        }

        do
        {
            c = data % 10;
            data /= 10;
            drawString_sub(app, ""+c, psX, psY, type);
            psX -= 13;

            if (zketa != 0)
            {
                zketa--;
            }
        } while (data != 0 || zketa != 0);

        if (hugou != 0)
        {
            drawString_sub(app, "-", psX, psY, type);
        }
    }

    // Pads to keta characters (numbers right-aligned); keta 0, what the callers pass, adds nothing.
    string NumKeta(GameLib app, int num, int keta)
    {
        return num.ToString().PadLeft(keta);
    }
    string StrKeta(GameLib app, string str, int keta)
    {
        return (str ?? "").PadRight(keta);
    }

    long get_game_time(GameLib app)
    {
        int i;
        short[] tmp = new short[4];

        for (i = 0; i < 4; i++)
        {
            tmp[i] = app.scr_hensu[280 + i];
        }

        long tim;
        tim = tmp[0] & 0xffff;
        tim &= 0xffff;
        tim |= ((tmp[1] & 0xffffL) << 16);
        tim |= ((tmp[2] & 0xffffL) << 32);
        tim |= ((tmp[3] & 0xffffL) << 48);
        return tim;
    }

    long now_get_game_time(GameLib app)
    {
        long tim = get_game_time(app); /* 経過時刻取得*/

        tim += (currentTimeMillis() - app.startGameTime);
        long max_time = 1000L * (999 * 3600 + 59 * 60 + 59);
        max_time &= 0xffffffffL;

        if (tim >= max_time)
        {
            /* 999時間59分59秒 以上は、表示しない。 */

            tim = max_time;
        }

        return tim;
    }

    void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
    {
        int j;

        len--;
        j = bit / 8;
        bit %= 8;

        if (len < j)
        {
            return;
        }

        if (set == 0)
        {
            sdat[idx + j] &= (sbyte)~(1 << bit);
        }
        else
        {
            sdat[idx + j] |= (sbyte)(1 << bit);
        }
    }

    int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit)
    {
        int j;

        len--;
        j = bit / 8;
        bit %= 8;

        if (len < j)
        {
            return 0;
        }

        if ((sdat[idx + j] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }
}
