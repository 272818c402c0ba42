/*
 * Implements the 2D rendering back end of gameSystem on Unity. Shape helpers break rounded
 * rectangles, ellipses and lines into primitive draw requests. req_flush packs the queued requests
 * (vertices, uvs, colours, flags and texture numbers) into one mesh, and each submesh gets a
 * material that makeMaterial builds from ShaderLab text and caches. Drawing uses the camera/mesh
 * pairs in slots 1 and 2: req_init clears the queue and selects layer 1, g2d_req_init activates
 * the pair for the current layer, and each non-empty flush moves on to the next layer. The file
 * also keeps the texture table and converts Shift_JIS text through a loaded table, and it holds
 * the exit dialog, screen capture and plugin calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Glb;
//----------------------------------------------------------------------------------------
public partial class gameSystem : MonoBehaviour
{
    string[] bind_tbl = { "", "Bind \"TexCoord\", texcoord" };	// the shader parts of makeMaterial, by index
    /// <summary>
    /// Indexed by the blend code in bits 4-7 of a request flag: 0 is alpha blending, 1 is additive,
    /// 2 is reverse-subtract additive.
    /// </summary>
    string[] blend_tbl = { "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha One", "BlendOp RevSub Blend SrcAlpha One" };
    int cam_layer;
    /// <summary>
    /// Deferred-delete marks, set by deleteGameObjectRec for occupied slots of GSYS.cobj_data_obj.
    /// </summary>
    bool[] cobj_data_del_flg = new bool[64];
    /// <summary>
    /// Deferred-delete marks for tex_tbl slots, set by deleteTexRec and cleared whenever
    /// makeTexture fills the slot again.
    /// </summary>
    bool[] cobj_tex_del_flg = new bool[200];
    string[] combine_tbl = { "combine texture * primary", "combine primary, texture * primary" };
    string[] cull_tbl = { "Cull Back", "Cull Off" };
    Dictionary<int,string> dynamic_font_tex_dict = new Dictionary<int,string>();
    int fonty;
    GameObject[] gcam_tbl = new GameObject[3];
    GameObject gobj2d;
    GameObject[] gobj2d_tbl = new GameObject[3];
    string[] lighting_tbl = { "Lighting Off", "Lighting On" };
    /// <summary>
    /// Maps the packed key built in makeMaterial to a slot in mtl_tbl, so each state combination is
    /// compiled only once.
    /// </summary>
    Dictionary<long,int> mtl_dict = new Dictionary<long,int>();
    /// <summary>
    /// Per-submesh data that req_flush fills on its first pass and reads when it builds materials;
    /// 200 entries cap a flush at 200 submeshes.
    /// </summary>
    int[] mtl_flg = new int[200];
    int mtl_idx;
    int[] mtl_s = new int[200];
    Material[] mtl_tbl = new Material[200];
    int[] mtl_tcnt = new int[200];
    int[] mtl_tno = new int[200];
    int news_flg;
    string[] properties_tbl = { "" };
    /// <summary>
    /// Per-request queue of 2000 entries: the low nibble of req_flg is 1 for textured requests, and
    /// the high nibble holds the blend code; req_vcnt is 3 or 4 vertices.
    /// </summary>
    int[] req_flg = new int[2000];
    int[] req_mtl = new int[2000];
    int[] req_tno = new int[2000];
    int[] req_vcnt = new int[2000];
    int tex_font_ed;
    Texture2D[] tex_tbl = new Texture2D[200];
    /// <summary>
    /// Shift_JIS code to Unicode character table, loaded by sjis_tbl_set and read by
    /// sjis_to_unicode.
    /// </summary>
    Dictionary<int,char> uni = new Dictionary<int,char>();
    float view_scale;
    /// <summary>
    /// Indexed by the z_on value from req_flush: 0 selects ZWrite Off and 1 selects ZWrite On.
    /// </summary>
    string[] zwrite_tbl = { "ZWrite Off", "ZWrite On" };
    //楕円
    private void fillCircleHalf ( int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        // alpha_mode 0 draws with flag 1 and alpha_mode 1 draws with flag 2; any other mode draws
        // nothing.
        if ( shared_data.alpha_mode == 0 )
        {
            //加算
            fillCirclePoly ( rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1 );
        }
        else if ( shared_data.alpha_mode == 1 )
        {
            //減算
            fillCirclePoly ( rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2 );
        }

        return;
    }
    //楕円
    private void _fillCircle ( int x, int y, int rx, int ry )
    {
        // Passing the full box size as the corner size makes fillRoundRect draw one ellipse, 2*rx
        // by 2*ry, centred on (x, y).
        fillRoundRect(x-rx,y-ry,rx*2,ry*2,rx*2,ry*2);
        return;
    }
    //楕円
    private void drawCircleHalf ( int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if ( shared_data.alpha_mode == 0 )
        {
            //加算
            drawCirclePoly ( rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1 );
        }
        else if ( shared_data.alpha_mode == 1 )
        {
            //減算
            drawCirclePoly ( rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2 );
        }

        return;
    }
    //楕円
    private void _drawCircle ( int x, int y, int rx, int ry )
    {
        drawRoundRect(x-rx,y-ry,rx*2,ry*2,rx*2,ry*2);
        return;
    }
    //四角形
    private void fillRoundRectHalf ( int w, int h, int rw, int rh, int x, int y, int z, int color )
    {
        // Always uses flag 1, whatever alpha_mode is.
        fillRoundRectPoly ( w, h, rw, rh, x, y, z, color, 1 );
        return;
    }
    //四角形
    private void fillRoundRectPoly ( int w, int h, int rw, int rh, int x, int y, int z, int color, int flg )
    {
        int px, py;

        // Clamps the corner sizes so the straight strips never get a negative length.
        if ( rw > w )
        {
            rw = w;
        }

        if ( rh > h )
        {
            rh = h;
        }

        // The corner radii are half the corner sizes. Example: w=100, h=60, rw=rh=20 gives
        // px=py=10.
        px = rw / 2;
        py = rh / 2;
        // The shape is built from three rectangles: a top strip between the corners, a full-width
        // middle band and a bottom strip. In the example these are 80x10 at (x+10,y), 100x40 at
        // (x,y+10) and 80x10 at (x+10,y+50).
        fillRectPoly ( x + px, y,      z, w - rw, py    , color, flg );
        fillRectPoly ( x     , y + py, z, w,      h - rh, color, flg );
        fillRectPoly ( x + px, y + h - py, z, w - rw, py    , color, flg );

        // Each quarter ellipse fills one corner, with angles counted so that 0-89 is the
        // lower-right quarter. The bottom centres sit one pixel higher (y+h-py-1), so in the
        // example they are at y+49.
        fillCirclePoly ( px, py, x + px        , y + py        , z, color, 180, 269, flg );
        fillCirclePoly ( px, py, x + w - px    , y + py        , z, color, 270, 359, flg );
        fillCirclePoly ( px, py, x + w - px    , y + h - py - 1, z, color,   0,  89, flg );
        fillCirclePoly ( px, py, x + px        , y + h - py - 1, z, color,  90, 179, flg );

        return;
    }
    //四角形
    private void drawRoundRectHalf ( int w, int h, int rw, int rh, int x, int y, int z, int color )
    {
        drawRoundRectPoly ( w, h, rw, rh, x, y, z, color, 1 );
        return;
    }
    //四角形
    private void drawRoundRectPoly ( int w, int h, int rw, int rh, int x, int y, int z, int color, int flg )
    {
        int px, py;

        if ( rw > w )
        {
            rw = w;
        }

        if ( rh > h )
        {
            rh = h;
        }

        px = rw / 2;
        py = rh / 2;
        // The outline is four straight edges between the corner arcs. The right and bottom edges
        // sit at x+w and y+h, so the outline spans w+1 by h+1 pixels.
        drawLinePoly ( x + px       , y           , x + w - px   , y            , z, color, flg );
        drawLinePoly ( x + w        , y + py      , x + w        , y + h - py  , z, color, flg );
        drawLinePoly ( x + w - px   , y + h       , x + px       , y + h       , z, color, flg );
        drawLinePoly ( x            , y + h - py  , x            , y + py      , z, color, flg );

        // The corner arcs use the same centres and angle ranges as fillRoundRectPoly.
        drawCirclePoly ( px, py, x + px        , y + py        , z, color, 180, 269, flg );
        drawCirclePoly ( px, py, x + w - px    , y + py        , z, color, 270, 359, flg );
        drawCirclePoly ( px, py, x + w - px    , y + h - py - 1, z, color,   0,  89, flg );
        drawCirclePoly ( px, py, x + px        , y + h - py - 1, z, color,  90, 179, flg );

        return;
    }
    //線
    private void drawLineHalf ( int x, int y, int x2, int y2, int z, int color )
    {
        // The colour is unpacked as 0xRRGGBB; for example, 0xFF8000 gives (1, 0.502, 0).
        // alpha_mode 0 draws it at half alpha with normal blending.
        if ( shared_data.alpha_mode == 0 )
        {
            //加算
            drawLine ( x , y , x2, y2, new Color( ( (color >> 16) & 0xff ) / 255f ,( (color >>  8) & 0xff ) / 255f,( color & 0xff ) / 255f, 0.5f ), 1.0f, Glb.Def.SPR_BLEND_NORMAL );
        }
        else
        {
            //減算 or 通常
            drawLine ( x , y , x2, y2, new Color( ( (color >> 16) & 0xff ) / 255f ,( (color >>  8) & 0xff ) / 255f,( color & 0xff ) / 255f, 1f ), 1.0f, Glb.Def.SPR_BLEND_ADD );
        }

        return;

    }
    //四角形
    private void _drawRect ( float x, float y, float w, float h )
    {
        // Doubles position and size before the system 2D offset is added, so the offset itself is
        // not doubled. Example: x=10 becomes 20 plus sys_2d_ofs_x.
        if ( draw_pos_bai_flg != 0 )
        {
            x = x * 2f;
            y = y * 2f;
            w = w * 2f;
            h = h * 2f;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;
        // Draws with the current colour held in req_col2.
        drawRect(x,y,w,h,req_col2);
    }
    //トラックバッファから値を取り出す
    private short get_s_data_buff( Byte[] buff ,int pos )
    {
        //intにしない。Byte collectionにするとintになる
        return ( short )( ( buff[ pos ] & 0xff ) + ( buff[ pos+1 ] << 8 ) );
    }
    //トラックバッファに値を入れる
    private void set_s_data_buff( int data , Byte[] buff, int pos )
    {
        // Writes the low 16 bits of data in little-endian order, the mirror of get_s_data_buff;
        // the higher bits are dropped.
        for ( int i = 0; i < 2; i++ )
        {
            buff[ pos + i ] = (byte)( data >> ( i * 8 ) & 0xff );
        }
        return;
    }
    //トラックバッファから値を取り出す
    private int get_i_data_buff( Byte[] buff ,int pos )
    {
        //intにしない。Byte collectionにするとintになる
        return ( ( buff[ pos ] & 0xff ) + ( (buff[ pos+1 ] & (0xff)) << 8 ) | ( ( buff[pos+2] & 0xff) << 16 ) | (buff[pos+3] << 24));
    }
    //トラックバッファに値を入れる
    private void set_i_data_buff(int data , Byte[] buff, int pos )
    {
        // Writes all four bytes in little-endian order, low byte at pos.
        for ( int i = 0; i < 4; i++ )
        {
            buff[ pos + i ] = (byte)( data >> ( i * 8 ) & 0xff );
        }
        return;
    }
    private float toRadians ( float f )
    {
        // Converts degrees to radians in double precision and then narrows the result to float.
        return (float)(f * System.Math.PI / 180.0);
    }
    //絶対値計算
    private int j_abs ( int num )
    {
        // Negating int.MinValue overflows back to int.MinValue in an unchecked context, so that
        // one input stays negative.
        if ( num < 0 )
        {
            num *= -1;
        }
        return num;
    }
    public void sjis_tbl_set ()
    {
        int i;
        int num = 0;
        int ret;

        // Loads the whole "sjis" file. ret is the number of bytes read and bounds the scan below.
        Byte[] buff = sysFile.fread_buff("sjis", out ret );

        System.Text.StringBuilder str = new System.Text.StringBuilder();

        int sjis = 0;
        char unic = (char)0;
        // The file is read as hex tokens separated by tabs, CR or LF, taken in pairs: first a
        // Shift_JIS code, then its Unicode value. Runs of separators only end the current token,
        // so empty tokens are skipped.
        for ( i = 0; i < ret; i++ )
        {
            if ( buff[i] != '\t' && buff[i] != '\r' && buff[i] != '\n' )
            {
                // Each byte is taken as one char, so tokens must be ASCII hex digits;
                // Convert.ToInt32 throws FormatException on anything else.
                str.Append( (char)buff[i] );
            }
            else if ( str.Length > 0 )
            {
                if ( num == 0 )
                {
                    //コンバート文字コード
                    sjis = System.Convert.ToInt32( str.ToString() ,16);
                    num = 1;
                }
                else
                {
                    //ユニコード
                    unic = (char)System.Convert.ToInt32( str.ToString(), 16 );
                    // Dictionary.Add throws on a repeated Shift_JIS code, so the table must hold
                    // unique keys, and this method can run only once per uni contents.
                    uni.Add( sjis, unic );
                    num = 0;
                }
                //クリア
                str.Length = 0;
            }
        }
        // A final token with no separator after it is taken as the Unicode value for the last key
        // read.
        if ( str.Length > 0 )
        {
            unic = (char)System.Convert.ToInt32( str.ToString() ,16);
            uni.Add( sjis, unic );
        }
    }

    private string sjis_to_unicode( sbyte[] buff, int start, int length )
    {
        int i, code;
        byte c1;
        byte c2;

        System.Text.StringBuilder text = new System.Text.StringBuilder();

        // The loop stops at length bytes or at the end of the buffer, whichever comes first.
        for ( i = 0; i < length && ( start + i < buff.Length ); i++ )
        {
            // The sbyte is reinterpreted as an unsigned byte, so -1 becomes 0xFF.
            c1 = (byte)buff[start + i];

            // シフトJISが0x80未満、または0xA0以上～0xDF以下の場合は1バイトで出力
            if ( ( c1 & 0x80 ) == 0 || ( 0xa0 <= c1 && c1 <= 0xdf ) )
            {
                // 対象がASCII文字の場合(= 1byte目が0x80未満)
                //   コード体系が同じなので、そのまま設定する。
                code = c1;
                if ( uni.ContainsKey( code ) )
                {
                    text.Append( uni[ code ] );
                }
            }
            else
            {
                // 2byte目を読み込む
                c2 = (byte)buff[start + i + 1];
                // 読み込みポインタ(Index)を 1byte分(c2データ分)進める
                i++;
                // 検査する値の作成
                code = c1 << 8 | c2;
                if ( uni.ContainsKey( code ) )
                {
                    char c = (char)uni[ code ];
                    text.Append( c );
                }
            }
        }
        // 成果物として、文字列を作成して返す。
        return text.ToString();

    }

    void draw_end_dialog( GameLib app )
    {
        int i, j;
        int key_one = 0;

        // State 2 is the first frame of the dialog. It closes the news window, puts the cursor on
        // index 1 and falls through to the else branch below, which moves to state 3 without
        // drawing.
        if ( gameLibWork.game_end_flg == 2 )
        {
            news_window_release();
            gameLibWork.end_idx = 1;
            icade_key_csr_init();
        }

        if ( gameLibWork.game_end_flg >= 2 )
        {
            // curTim cycles 0, 1, 2 with each dialog frame.
            app.sysTim++;
            app.curTim = app.sysTim % 3;
            if ( gameLibWork.game_end_flg > 2 )
            {
                setFont( 0, 24 );
                __setColor( app, 0x000000 );
                // Blacks out the whole 960x640 logical screen before drawing the dialog window
                // over it.
                _fillRect ( 0, 0, 960, 640 );

                window_draw3 ( app, 80, 160, 800, 240, 0x80 );

                app.end_idx = (byte)icade_key_csr_get( app.end_idx );
                __setColor( app, 0xffffff );
                if ( japan )
                {
                    drawStringCenter(  "ゲームを終了しますか？", 480,188 );
                }else{
                    drawStringCenter(  "要结束游戏吗？  ", 480,188 );
                }

                for (i = 0; i < 2; i++ )
                {
                    j = 100;
                    // Only the selected button gets the blinking value from icade_col_par_get, and
                    // only while the current key mode's sys_save entry is non-zero; otherwise the
                    // value is 100.
                    if ( i == app.end_idx && shared_data.sys_save[shared_data.key_mode] != 0 )
                    {
                        j = icade_col_par_get();
                    }
                    sys_key_req_num_tag(i , 1 );
                    draw_menu_icon_button ( app, 198 + i, 280 + i * 300, 260, 100, 12 + i, j, 0, 0, 0, 0 );
                }

                // In this dialog, a press on a button moves the cursor when it hits a different
                // button. With touch_mode 0, key_one then stops the same press from also
                // confirming, so a second press is needed; in other touch modes one press both
                // selects and confirms.
                if ( ( shared_data.joyTrg & 0x3000L ) != 0 )
                {
                    i = get_sc_key_idx( shared_data.joyTrg & 0x3000L );
                    if ( app.end_idx != i )
                    {
                        app.end_idx = (byte)i;
                        icade_key_csr_set( app.end_idx );
                        if ( touch_mode == 0 )
                        {
                            snd_req_sub( app, 15, 1 );
                            key_one = 1;
                        }
                    }
                    //決定チェック
                    if ( app.end_idx == i && key_one == 0 )
                    {
                        //同じ文字を選択したら実行

                        snd_req_sub( app, 16, 1 );

                        //yes
                        if ( i == 0 )
                        {
                            //待ち決済終了
                            if ( app.battle_flg && app.btl_shouhi_agp_num != 0 )
                            {
                                sint_add( app, app.kakin_hensu ,0 , app.btl_shouhi_agp_num );
                                data_idx_save_short( app, app.kakin_hensu , 6 ,0, app.kakin_hensu.Length );
                                app.btl_shouhi_agp_num = 0;
                            }
                            //プログラム終了
                            UnityEngine.Application.Quit();

                        }else{
                            //最後の終了コマンド終了返り値
                            app.game_end_flg = 4;
                            if ( shared_data.gamPha == 7 )
                            {
                                sys_key_work_init();
                                //起動位置計算
                                check_dem_key_csr_pos_set( app.selNum , -1 );
                            }
                        }
                    }
                }
            }
            else
            {
                gameLibWork.game_end_flg = 3;
            }
        }

        return;
    }
    //文字の上下位置を指定
    private void set_draw_pofs ( float _pofs )
    {
        draw_pofs = _pofs;
    }

    //プログラム起動時
    public void init_start_draw()
    {
        // Draws a black screen, then turns clipping off for the startup image in sys_tex_font[7]
        // and turns it back on after the request.
        __setColor( gameLibWork , 0x000000 );
        _fillRect ( 0, 0, 960, 640 );
        clip_enable_flg = false;
        // x = 480 - width*2/2 = 480 - width in integer maths; for example, a 300-pixel-wide
        // texture gives x=180.
        SprReq ( shared_data.sys_tex_font[ 7 ] , 480 - ( tex_getWidth( shared_data.sys_tex_font[ 7 ] ) * 2 / 2 ), 0, -1, -1, -1, -1, 0, 0, 200 , 200 ,0, -1, 0  );
        clip_enable_flg = true;
        return;
    }
    //プログラム起動時
    public void init_start_end()
    {
        // Frees the startup texture and stores -1, so later deleteTexture and tex_getWidth calls
        // on this slot skip it or return 0. It then raises the global resource unload request.
        deleteTexture(shared_data.sys_tex_font[7]);
        shared_data.sys_tex_font[7] = (int)-1;
        GSYS.res_unload_req_flg = 1;
        return;
    }

    //ムービー再生
    public void play_movie( string fname )
    {
        Wk.mv_req_flg = 1;
        Handheld.PlayFullScreenMovie ( fname, Color.black , FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
        Handheld.PlayFullScreenMovie ( fname, Color.black , FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );

        return;
    }
    //スクリーンショット
    public void screen_capture ()
    {
        // Copies the current render target, at the camera's pixel size, into a new ARGB32 texture,
        // and Apply uploads it. It should run after the frame has been drawn.
        Texture2D tmp_tex2d = new Texture2D((int)camera.pixelWidth, (int)camera.pixelHeight,TextureFormat.ARGB32,false);
        tmp_tex2d.ReadPixels(new Rect(0,0,camera.pixelWidth, camera.pixelHeight),0,0);
        tmp_tex2d.Apply();
        //独自テクスチャ管理
        tex_tbl[ 198 ] = tmp_tex2d;
        return;
    }
    //カメラ移動
    public void capture_draw_start ()
    {
        // Switches the active 2D camera to a full-window, pixel-for-pixel view. The ortho size is
        // half the pixel height and the camera is centred on the window, so one world unit equals
        // one screen pixel.
        gcam.camera.rect = new Rect( 0,0,1,1 );
        gcam.camera.orthographicSize = camera.pixelHeight / 2f;
        gcam.camera.transform.position = new Vector3( camera.pixelWidth / 2f ,camera.pixelHeight / 2f, 2000 );
        setClip2( 0, 0, (int)camera.pixelWidth, (int)camera.pixelHeight );

        return;
    }
    //カメラを戻す
    public void capture_draw_end ()
    {
        float zx,zy,temp_width,temp_height;
        int i = 0;

        //残っている描画を描画
        req_flush(1);

        g2d_req_init( layer_zoom[cam_layer] );

        //標準画面サイズに合わせて固定
        temp_width  = screen_width  * view_scale;
        temp_height = screen_height * view_scale;
        zx = (camera.pixelWidth  - temp_width ) / 2;
        zy = (camera.pixelHeight - temp_height) / 2;

        gcam.camera.rect = new UnityEngine.Rect( zx / camera.pixelWidth  ,zy / camera.pixelHeight, temp_width / camera.pixelWidth, temp_height / camera.pixelHeight );
        gcam.camera.orthographicSize =  (int) ( screen_height / 2 );
        gcam.camera.transform.position = new Vector3( (int)(screen_width/2),(int)(screen_height/2), 2000 );

        setClip( i, 0, screen_width, screen_height );

        return;
    }
    /// <summary>
    /// Only drops the reference in slot 198; the Texture2D object is not destroyed here.
    /// </summary>
    public void screen_capture_delete ()
    {
        //独自テクスチャ管理
        tex_tbl[ 198 ] = null;
        return;
    }
    //------------------------------------------------------------------------------
    // プラグイン呼出し関数（iPhone）
    //------------------------------------------------------------------------------
    private int crack_chk ()
    {
        // Each plugin call here is wrapped in a reset call before it and an end call after it,
        // except for the two xplay checks.
        Binding.priritec_plugin_reset();
        int ret = Binding.crack_chk();
        Binding.priritec_plugin_end();
        return ret;
    }
    private int xplay_chk ()
    {
        int ret = Binding.xplay_chk();
        return ret;
    }
    private int xplay_key_chk ()
    {
        int ret = Binding.xplay_key_chk();
        return ret;
    }
    private int jump_web_page2 ( String url, String err_url )
    {
        Binding.priritec_plugin_reset();
        int ret = Binding.jump_web_page2(url,err_url);
        Binding.priritec_plugin_end();
        return ret;
    }
    private void otoiawase_req ()
    {
        Binding.priritec_plugin_reset();
        Binding.otoiawase_req("YOUR_APP_ID");
        Binding.priritec_plugin_end();
    }
    private void news_window_init ()
    {
        // news_flg tracks whether the native news window is shown, which keeps news_window_ctrl
        // from asking for it more than once.
        news_flg = 0;
    }
    private void news_window_ctrl ()
    {
        int x,y;
        if ( news_flg == 0 )
        {
            // The window is placed 4 pixels inside the left edge of the letterboxed view and 40
            // pixels above the bottom of the window.
            x = (int)(view_x + 4);
            y = (int)(camera.pixelHeight - 40);
            news_flg = 1;
            // The plugin session opened here stays open until news_window_release ends it.
            Binding.priritec_plugin_reset();
            Binding.news_req(x,y);
        }
    }
    private void news_window_release ()
    {
        // Does nothing unless a window was requested, so calling it twice, or calling it before
        // news_window_ctrl, is harmless.
        if ( news_flg != 0 )
        {
            Binding.news_release();
            Binding.priritec_plugin_end();
            news_flg = 0;
        }
    }
    //カメラ機能を有効にする
    public void g2d_camera_enable ()
    {
        // Only slots 1 and 2 hold cameras; slot 0 is always null.
        int i = 0;
        for ( i = 1; i < 3; i++ )
        {
            if ( gcam_tbl[ i ] != null )
            {
                gcam_tbl[ i ].camera.enabled = true;
            }
        }
        return;
    }
    //カメラ機能を無効にする
    public void g2d_camera_disable ()
    {
        int i = 0;
        for ( i = 1; i < 3; i++ )
        {
            if ( gcam_tbl[ i ] != null )
            {
                gcam_tbl[ i ].camera.enabled = false;
            }
        }
        return;
    }
    private void g2d_init ( int w, int h )
    {
        int i;

        // The main camera's culling mask is set to 0, so it renders no layer and the two created
        // cameras draw everything.
        camera.cullingMask = 0;
        gcam_tbl[ 0 ] = null;
        for ( i = 1; i < 3; i++ )
        {
            //カメラオブジェクト作成
            gcam_tbl[ i ] = new UnityEngine.GameObject();
            gcam_tbl[ i ].name = "camera " + i;
            gcam_tbl[ i ].AddComponent< Camera >();
            // Depth-only clearing lets camera 2 draw on top of camera 1's picture without erasing
            // it.
            gcam_tbl[ i ].camera.clearFlags = CameraClearFlags.Depth;

            gobj2d_tbl[ i ] = new UnityEngine.GameObject();
            gobj2d_tbl[ i ].name = "mesh " + i;
            gobj2d_tbl[ i ].AddComponent< MeshFilter >();
            gobj2d_tbl[ i ].AddComponent< MeshRenderer >();
            MeshFilter mfil = gobj2d_tbl[ i ].GetComponent< MeshFilter >();
            mfil.mesh = new Mesh();

            layer_zoom[ i ] = 1.0f;
        }

        //マテリアル
        mtl_dict = new Dictionary<long, int>();
        mtl_idx = 0;

        // Each of the 2000 request slots gets room for a quad (4 vertices); triangles use only the
        // first 3.
        for ( i = 0; i < 2000; i++ )
        {
            req_vert[ i ] = new Vector3[ 4 ];
            req_uv  [ i ] = new Vector2[ 4 ];
            req_col [ i ] = new Color[ 4 ];
        }

        pofs = 0;

        draw_pofs = 0;

        //文字の縦拡大倍率(不具合がでるため変更しない)
        fonty = 2;

        tex_font_init();

        for ( i = 0; i < 10; i++ )
        {
            save_clip[ i ] = new int[ 4 ];
        }

        disp_width  = w;
        disp_height = h;

        // The first clip rectangle starts at -screen_ofx, so it covers the full logical screen
        // width.
        setClip(-screen_ofx, 0, screen_width, screen_height );
        save_clip_idx = 0;

        clip_enable_flg = true;

        return;
    }
    private void g2d_camera_init ( float zoom)
    {
        // view_scale is the smaller of the two pixel-to-display ratios, so the whole display area
        // fits. Example: a 1136x640 window and a 960x640 display give ratios 1.18 and 1.0, so
        // scale 1.0.
        float width  = camera.pixelWidth  / disp_width;
        float height = camera.pixelHeight / disp_height;
        float zx,zy,temp_width,temp_height;
        bool auto_flg = true;

        // Each camera gets depth equal to its layer and sees only that layer. Layer 2 therefore
        // draws after layer 1, and only its own mesh.
        gcam.camera.depth = (float)cam_layer;
        gcam.camera.cullingMask = 1 << cam_layer;

        //縦横比率を元に描画の拡大率を決める
        if ( width < height )
        {
            view_scale = width;
        }else{
            view_scale = height;
        }

        //標準画面サイズに合わせて固定
        temp_width  = disp_width  * view_scale;
        temp_height = disp_height * view_scale;
        // The leftover space is split evenly to centre the view. In the example,
        // zx=(1136-960)/2=88 and zy=0, so the viewport rect is (0.077, 0, 0.845, 1).
        zx = (camera.pixelWidth  - temp_width ) / 2;
        zy = (camera.pixelHeight - temp_height) / 2;


        if ( auto_flg )
        {
            gcam.camera.rect = new UnityEngine.Rect( zx / camera.pixelWidth  ,zy / camera.pixelHeight, temp_width / camera.pixelWidth, temp_height / camera.pixelHeight );
            // Half the display height divided by zoom, so zoom 2 shows half as much; with 640 and
            // zoom 1 the size is 320.
            gcam.camera.orthographicSize =  disp_height / 2 / zoom;
        }

        //ビューポイントを記録
        view_x = zx;
        view_y = zy;



        //直角モード
        gcam.camera.orthographic = true;
        gcam.camera.near = 0.3f;
        gcam.camera.far  = 2001;
        // The half-pixel offset lines pixel centres up with texel centres. The quaternion
        // (1,0,0,0) turns the camera 180 degrees about X, so from z=2000 it looks down -Z with y
        // growing downward, like screen coordinates.
        gcam.camera.transform.position=new UnityEngine.Vector3( disp_width/2 + 0.5f, disp_height/2 + 0.5f, 2000 );
        gcam.camera.transform.rotation=new UnityEngine.Quaternion(1,0,0,0);

        return;
    }
    public void req_init ()
    {
        //カメラ、オブジェクトを非アクティブ状態にする
        int j;
        // Assumes g2d_init has already created both pairs; a null slot here throws.
        for ( j = 1; j < 3; j++ )
        {
            gcam_tbl[ j ].SetActiveRecursively(false);
            gobj2d_tbl[ j ].SetActiveRecursively(false);
        }

        //リクエストカウンタ初期化
        req_cnt = 0;
        g3d_req_cnt = 0;

        cam_layer = 1;

        if ( gameLibWork.game_end_flg == 4 )
        {
            gameLibWork.game_end_flg = 0;
        }

        return;

    }
    /// <summary>
    /// cam_layer must be 1 or 2: slot 0 is null and the tables have only 3 entries.
    /// </summary>
    public void g2d_req_init(float zoom)
    {
        gcam = gcam_tbl[ cam_layer ];
        gobj2d = gobj2d_tbl[ cam_layer ];

        g2d_camera_init( zoom );

        //使用するレイヤーの割当
        gobj2d.layer = cam_layer;

        //使用するカメラ、オブジェクトを アクティブ状態にする
        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
        return;
    }
    //合算値のマテリアルチェック
    public int KasanMaterialChk( string mat_name )
    {
        int i;
        int ret = 0;
        string[] cnpc_tbl = new string[] {
            "mon08_2 (Instance)",
            "mon08_g_2 (Instance)"
        };

        // Unity names an instantiated material after its source plus " (Instance)", so the code
        // matches the names of two specific material instances; it returns 1 for a match and 0
        // otherwise.
        for ( i = 0; i < cnpc_tbl.Length; i++ )
        {
            if ( cnpc_tbl[ i ] == mat_name )
            {
                ret = 1;
            }
        }

        return ret;
    }

    public Material makeMaterial ( int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx,  int light_idx, int tno, int reset_mode  )
    {
        Material mat = null;
        long ofs, dict_idx;
        int  mtl_idx2;

        // Packs every state index into one decimal digit, then shifts by 1000 and adds the texture
        // number. Each index must be 0-9 and tno 0-999 for keys to stay distinct. Example: zwrite
        // 1, blend 1, cull 1, bind 1, tno 5 gives 11110*1000+5 = 11110005.
        ofs = ( (long)properties_idx + ( (long)zwrite_idx * 10 ) + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000 ) * 1000 + tno;
        mtl_idx2 = -1;
        //リセット
        if ( reset_mode != 0 )
        {
            if ( mtl_dict.ContainsKey( ofs ) )
            {
                //存在した場合だけ削除
                mtl_idx2 = mtl_dict[ ofs ];
                mtl_tbl[ mtl_idx2 ] = null;
                //リストから削除
                mtl_dict.Remove( ofs );
            }
        }
        if ( mtl_dict.ContainsKey( ofs ) )
        {
            dict_idx = mtl_dict[ ofs ];
            mat = mtl_tbl[ dict_idx ];
        }else{
            string mtl_tbl_str1,mtl_tbl_str3;
            // Builds a fixed-function ShaderLab shader as text, using tabs as whitespace. A
            // _MainTex property is declared only for textured materials, and properties_tbl has
            // one entry, so properties_idx must be 0.
            mtl_tbl_str1 = "Shader \"Material\" {";
            if ( bind_idx == 1 )
            {
                mtl_tbl_str1 += "\tProperties {\t\t_MainTex (\"Texture\", 2D) = \"white\" {}\t" + properties_tbl[properties_idx] + "\t}";
            }
            mtl_tbl_str3 =
                "\tSubShader {"+

                "\t\tPass {\t\t" + zwrite_tbl[zwrite_idx] + "\t\t" + blend_tbl[dblend_idx] + "\t\t" + cull_tbl[cull_idx] + "\t\t"  +lighting_tbl[light_idx] +

                "\tZTest Less"+
                "\tAlphaTest Greater 0"+

                "\t\t\tBindChannels {\t\t\t\tBind \"Vertex\", vertex\t\t\t\tBind \"Color\", color\t\t\t" + bind_tbl[bind_idx]+

                "\t\t\t}";
            if ( bind_idx == 1 )
            {
                // With combine index 1 ("combine primary, texture * primary"), colour comes from
                // the vertex alone and alpha is texture alpha times vertex alpha, which is how the
                // font texture is tinted.
                mtl_tbl_str3 += "\t\t\tSetTexture [_MainTex] {\t\t\t" + combine_tbl[combine_idx] +

                                "\t\t\t}";
            }
            mtl_tbl_str3 += "} } }";

            if ( mtl_idx2 == -1 )
            {
                // New keys take the next free slot; mtl_idx only grows, and mtl_tbl has 200 slots.
                mtl_dict.Add( ofs, mtl_idx );
                mat = mtl_tbl[ mtl_idx ] = new Material( mtl_tbl_str1 + mtl_tbl_str3 );
                mtl_idx++;
            }else{
                mtl_dict.Add( ofs, mtl_idx2 );
                mat = mtl_tbl[ mtl_idx2 ] = new Material( mtl_tbl_str1 + mtl_tbl_str3 );
            }
        }

        //マテリアルにテクスチャ番号登録

        if ( bind_idx == 1 )
        {
            // The texture is set again on every call, so a cached material picks up whatever
            // texture is in tex_tbl[tno] now.
            mat.mainTexture =  tex_tbl[ tno ];
        }

        return mat;
    }
    public void deleteGameObjectRec ( int no )
    {
        if ( GSYS.cobj_data_obj[ no ] != null )
        {
            cobj_data_del_flg[ no ] = true;
        }
        return;
    }
    //テクスチャーが有るとき、リアルタイムで削除はしない
    public void deleteTexRec ( int no )
    {
        if ( tex_tbl[no] != null )
        {
            cobj_tex_del_flg[ no ] = true;
        }
        return;
    }
    private void deleteMaterial ()
    {
        // Clears every slot's reference to its material.
        for ( int i = 0; i < 200; i++)
        {
            if ( mtl_tbl[ i ] != null )
            {
                mtl_tbl[ i ] = null;
            }
        }
    }
    //2D・3Dにかかわらず一括描画
    public void req_flush( int mode )
    {
        int i,j;
        int k = 0;
        MeshRenderer mrd = gobj2d.GetComponent< MeshRenderer >();
        MeshFilter mfil = gobj2d.GetComponent< MeshFilter >();
        Mesh mesh = mfil.mesh;
        Vector3[] vert;
        Vector2[] uv;
        Color[] col;
        int[][] subMeshTriangles;
        Material[] mats;
        int draw_all_num = 0;
        int draw_all_tri_num = 0;
        int sub_mesh_cnt = 0;
        int mtl_flg_old = -1;
        int vert_ofs = 0;
        int sub_mesh_ofs = 0;
        int[] sort = new int[ 1 ];
        // Uses a local one-element placeholder for sort; mode 0 replaces it with a properly sized
        // array below.
        dynamic_font_pos_recalc();

        mesh.Clear();

        // Mode 0 reorders requests by a sort key; mode 1 keeps submission order.
        if ( mode == 0 )
        {
            sort = new int[ req_cnt ];
            for ( i = 0; i < req_cnt; i++ )
            {
                int sort_val = 0;
                int tex_on   = req_flg[ i ] & 0x0f;
                int blend_on = req_flg[ i ] & 0xf0;

                for ( j = 0; j < req_vcnt[ i ]; j++ )
                {
                    // Any vertex with alpha below 1 sets bit 0x02000000, which sorts the request
                    // after the opaque ones.
                    if ( req_col[ i ][ j ].a != 1 )
                    {
                        sort_val |= 0x02000000;
                        break;
                    }
                }

                // Requests with blend code 0x10 are sorted with the translucent group, whatever
                // their vertex alpha is.
                if ( blend_on == 0x10 )
                {
                    //減算
                    sort_val |= 0x02000000;
                }

                // Textured requests set bit 0x01000000 and put their texture number in bits 12-23,
                // so equal textures end up next to each other.
                if ( tex_on == 1 )
                {
                    sort_val |= 0x01000000;
                    sort_val |= ( req_tno[ i ] << 12 );
                }

                // The request index fills the low 12 bits, which keeps the keys unique, keeps
                // submission order within a group and lets the index be read back with & 0xFFF.
                // This limits a flush to 4096 requests.
                sort_val |= i;
                sort[ i ] = sort_val;
            }

            // The ascending order is opaque untextured, then opaque textured grouped by texture,
            // then translucent or 0x10-blend requests.
            System.Array.Sort( sort );
        }

        for (i = 0; i < req_cnt; i++)
        {
            if ( mode == 0)
            {
                // k is the next request in draw order. On the last element k is left stale, but
                // the boundary test below short-circuits before it is read.
                j = sort[ i ] & 0xFFF;
                if ( i < req_cnt - 1 )
                {
                    k = sort[ i + 1 ] & 0xFFF;
                }
            }else{
                j = i;
                k = i + 1;
            }
            int tex_on   = req_flg[ j ] & 0x0f;
            // Records which submesh each request belongs to, for the second pass.
            req_mtl[ j ] = sub_mesh_cnt;
            draw_all_num += req_vcnt[j ];
            // A triangle (3 vertices) needs 3 indices and a quad (4 vertices) needs 6.
            draw_all_tri_num += ( req_vcnt[ j ] - 2 ) * 3;
            //同じフラグまたはテクスチャ番号が最終要素ならサブメッシュ化
            if ( i == req_cnt - 1 || req_flg[ j ] != req_flg[ k ] || ( tex_on == 1 && req_tno[ j ] != req_tno[ k ] )  )
            {
                //マテリアル生成にフラグが必要
                mtl_tcnt[ sub_mesh_cnt ] = draw_all_tri_num;
                mtl_flg [ sub_mesh_cnt ] = req_flg[ j ];
                mtl_tno [ sub_mesh_cnt ] = req_tno[ j ];
                if ( mode == 0 )
                {
                    // Only the state bits of the key are kept. Mode 1 always uses 0x02000000, so
                    // all its materials get z_on 1.
                    mtl_s [ sub_mesh_cnt ] = sort[ i ] & 0x7f000000;
                }
                else
                {
                    mtl_s [ sub_mesh_cnt ] = 0x02000000;
                }
                sub_mesh_cnt++;
                draw_all_tri_num = 0;
            }
        }

        mesh.subMeshCount = sub_mesh_cnt;
        vert = new Vector3[ draw_all_num ];
        uv   = new Vector2[ draw_all_num ];
        col  = new Color[ draw_all_num ];
        subMeshTriangles = new int[ sub_mesh_cnt ][ ];
        for (i=0;i<sub_mesh_cnt;i++)
        {
            subMeshTriangles[i] = new int[ mtl_tcnt[ i ] ];
        }
        mats = new Material[ sub_mesh_cnt ];

        for ( i = 0; i < req_cnt; i++)
        {
            if ( mode == 0 )
            {
                j = sort[ i ] & 0xFFF;
            }else{
                j = i;
            }
            int tex_on   = req_flg[ j ] & 0x0f;
            int blend_on = req_flg[ j ] & 0xf0;

            // The second pass visits requests in the same order, so a change of submesh index
            // means the write position within that submesh starts again at 0.
            if ( mtl_flg_old != req_mtl[ j ] )
            {
                sub_mesh_ofs = 0;
                mtl_flg_old = req_mtl[ j ];
            }

            //インデックスリストで指定するとき
            for ( k = 0; k < req_vcnt[ j ]; k++)
            {
                vert[ vert_ofs + k ] = req_vert[ j ][ k ];
            }
            // Untextured requests leave their uv entries at the default zero.
            if ( tex_on == 1 )
            {
                for ( k = 0; k < req_vcnt[ j ]; k++)
                {
                    uv[ vert_ofs + k ] = req_uv[ j ][ k ];
                }
            }
            for ( k = 0; k < req_vcnt[ j ]; k++)
            {
                col[ vert_ofs + k ] = req_col[j][k];
            }

            // Every request adds the triangle (0,1,2); a quad also adds (2,3,0). Only 3- and
            // 4-vertex requests are laid out this way.
            subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs     ] = vert_ofs;
            subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs + 1 ] = vert_ofs + 1;
            subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs + 2 ] = vert_ofs + 2;

            if ( req_vcnt[ j ] == 4 )
            {
                subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs + 3 ] = vert_ofs + 2;
                subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs + 4 ] = vert_ofs + 3;
                subMeshTriangles[ mtl_flg_old ][ sub_mesh_ofs + 5 ] = vert_ofs    ;
            }

            vert_ofs     += req_vcnt[ j ];
            sub_mesh_ofs += ( req_vcnt[ j ] - 2 ) * 3;
        }

        mesh.vertices = vert;
        mesh.uv = uv;
        mesh.colors = col;

        //サブメッシュに、三角形のインデックスを登録
        for ( j = 0; j < sub_mesh_cnt; j++)
        {
            int tex_on   = mtl_flg[ j ] &     0x0f;
            int blend_on = mtl_flg[ j ] &     0xf0;
            // Bits 4-7 of the flag select the blend_tbl line.
            int blend_id = ( blend_on >> 4 ); //単体モードマイマテリアル番号
            Material mat;

            mesh.SetTriangles(subMeshTriangles[ j ],j);

            //マテリアルの生成
            int z_on;
            // z_on picks the zwrite_tbl line: 0 (ZWrite Off) for submeshes without bit 0x02000000,
            // and 1 (ZWrite On) for the translucent group.
            if ( ( mtl_s[ j ] & 0x02000000 ) == 0 )
            {
                z_on = 0;
            }else{
                z_on = 1;
            }
            if ( tex_on == 1 )
            {
                int combine_mode;
                // The font texture uses combine mode 1 (colour from the vertex, alpha from the
                // texture); every other texture is multiplied by the vertex colour.
                if ( mtl_tno[ j ] == gameSystem.FONT_TEX_NO )
                {
                    combine_mode = 1;
                }else{
                    combine_mode = 0;
                }
                mat = makeMaterial( 0, z_on, blend_id, 1, 1, combine_mode, 0, mtl_tno[ j ], 0 );
            }else{
                // Untextured materials always use texture number 0 in the key, so there is one
                // material per state combination.
                mat = makeMaterial( 0, z_on, blend_id, 1 , 0, 0, 0 , 0, 0 );
            }

            //マテリアルにセット
            mats[ j ] = mat;
        }

        mrd.materials = mats;

        //リクエストクリア
        if ( req_cnt > 0 || g3d_req_cnt > 0)
        {
            req_cnt = 0;
            g3d_req_cnt = 0;
            cam_layer++;
        }


    }
    private int makeTexture ( int no, string name , int type )
    {
        int ret = -1;
        try
        {
            //例外処理を行うコード
            deleteTexture ( no );
            // Type 0 gives point filtering for crisp pixel art; any other type gives bilinear
            // filtering.
            if ( type == 0 )
            {
                tex_tbl[ no ] = new Texture2D(4,4, TextureFormat.ARGB32 ,false);
                tex_tbl[ no ].filterMode = FilterMode.Point ;
            }else{
                tex_tbl[ no ] = new Texture2D(4,4, TextureFormat.ARGB32 ,false);
                tex_tbl[ no ].filterMode = FilterMode.Bilinear ;
            }
            int readsize;
            tex_tbl[ no ].LoadImage(sysFile.fread_buff( name ,out readsize ));
            cobj_tex_del_flg[ no ] = false;
            ret = no;

        }
        catch ( System.Exception )
        {
            //例外が起こったときの処理を行うコード
        }
        return ret;

    }
    private int makeTexture ( int no, Byte[] buff , int type )
    {
        int ret = -1;
        try
        {
            // Same as the name-based overload, but decodes PNG or JPG bytes the caller supplies.
            deleteTexture ( no );
            if ( type == 0 )
            {
                tex_tbl[ no ] = new Texture2D(4,4, TextureFormat.ARGB32 ,false);
                tex_tbl[ no ].filterMode = FilterMode.Point ;
            }else{
                tex_tbl[ no ] = new Texture2D(4,4, TextureFormat.ARGB32 ,false);
                tex_tbl[ no ].filterMode = FilterMode.Bilinear ;
            }

            tex_tbl[ no ].LoadImage( buff );
            cobj_tex_del_flg[ no ] = false;
            ret = no;

        }
        catch ( System.Exception )
        {
            //例外が起こったときの処理を行うコード
        }

        return ret;
    }
    private int makeTexture_png ( int no, string name , int type )
    {
        int ret = -1;
        try
        {
            // Resource textures are released with Resources.UnloadAsset, not Destroy, so slots
            // filled here must be freed through deleteTexture2.
            deleteTexture2 ( no );

            // The as cast yields null when the resource is missing or is not a Texture2D; the slot
            // number is still returned in that case.
            tex_tbl[ no ] = Resources.Load(name) as Texture2D;

            cobj_tex_del_flg[ no ] = false;

            ret = no;
        }
        catch ( System.Exception )
        {
            //例外が起こったときの処理を行うコード
        }
        return ret;

    }
    public void deleteTexture ( int no )
    {
        // Negative numbers, such as the -1 left by init_start_end, and empty slots are ignored.
        if ( no >= 0 && tex_tbl[no] != null )
        {
            GameObject.Destroy(tex_tbl[no]);
            tex_tbl[ no ] = null;
        }
        return;
    }
    public void deleteTexture2 ( int no )
    {
        if ( no >= 0 && tex_tbl[no] != null )
        {
            Resources.UnloadAsset((UnityEngine.Object)tex_tbl[no]);
            tex_tbl[ no ] = null;
        }
        return;
    }
    private int tex_getWidth( int no )
    {
        // Returns 0 for negative or empty slots, which lets callers lay out around textures that
        // are not loaded.
        if ( no >= 0 && tex_tbl[no] != null )
        {
            return tex_tbl[no].width;
        }else{
            return 0;
        }
    }
    private int tex_getHeight( int no )
    {
        if ( no >= 0 && tex_tbl[no] != null )
        {
            return tex_tbl[no].height;
        }else{
            return 0;
        }
    }

    private void set_tex_pofs ( float ofs )
    {
        pofs = ofs;
    }
    private void set_draw_ofs( float ofx, float ofy )
    {
        draw_ofx = ofx;
        draw_ofy = ofy;
    }
    private void tex_font_init()
    {
        // Clears the dynamic font bookkeeping and both font range markers before the font is
        // loaded again.
        dynamic_font_tex_dict = new Dictionary<int, string>();
        font_str_req_dict = new Dictionary< int, gameSystem.FontStrReqPos >();


        tex_font_st = 0;
        tex_font_ed = 0;



        tex_font_res = Resources.Load("font/ume-pgc5") as Font;
        // The font's material texture is registered under FONT_TEX_NO, so text requests batch like
        // any other numbered texture.
        tex_tbl[ FONT_TEX_NO ] = (Texture2D)tex_font_res.material.mainTexture;

        font_render_flg = (int)0;
        //情報取得テスト
        CharacterInfo info;
        // font_render_flg becomes 1 only if the font can already report glyph data for 'A'.
        if ( tex_font_res.GetCharacterInfo( 'A', out info ) )
        {
            font_render_flg=(int)1;
        }

        return;
    }
    //GUIで書き込み
    //GUIでフォントは別テクスチャ
    //自由にテキストテクスチャを切り替えるには、キャンバスならぬ第二テクスチャを用意するしかないようだ
    public void tex_font_put ()
    {
        //GUIスタイルの取得
        GUIStyle style = GUI.skin.label;
        int i;
        int tmp_x = 1;
        int tmp_y = 1;
        // Row height is taken from the measured height of "W", with a 2-pixel gap between rows and
        // between glyphs.
        int h = (int)style.CalcSize( new GUIContent( "W" ) ).y;

        // GUI calls only work inside OnGUI, so this method must run from there.
        GUI.color = new Color( 1,1,1,1 );
        style.font = tex_font_res;
        style.margin = new RectOffset(0,0,0,0);
        style.padding=new RectOffset(0,0,0,0);

        i = tex_font_st;
        // Lays out characters from tex_font_st in a grid until the string ends or the next row
        // would pass the bottom of the window.
        while ( i < tex_font_str.Length && tmp_y <= camera.pixelHeight - ( h + 1 ) )
        {
            string sub_tex = tex_font_str.Substring( i, 1 );
            int w = (int)style.CalcSize( new GUIContent( sub_tex ) ).x;

            //そもそもないとき幅の都合上表現できないフォント等Iがありえる
            if ( w == 0 )
            {
                w = (int)style.CalcSize( new GUIContent( "I" ) ).x;
            }

            // On wrapping, i is not advanced, so the same character is measured again on the new
            // row.
            if ( tmp_x > camera.pixelWidth - ( w + 1 ) )
            {
                tmp_x = 1;
                tmp_y += h + 2;
                continue;
            }

            GUI.Label(new Rect( tmp_x , tmp_y , tmp_x + w , tmp_y + h ), sub_tex  );

            tmp_x += w + 2;

            // Stores each glyph's measured cell width and height in columns 2 and 3 of
            // tex_font_tbl.
            tex_font_tbl[ i ][ 2 ] = w;
            tex_font_tbl[ i ][ 3 ] = h;
            i++;
        }

        // tex_font_ed is the first index that was not laid out, so a later pass can continue from
        // there.
        tex_font_ed = i;

        return;
    }
}
