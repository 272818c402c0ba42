/*
 * Runs the game's per-frame main loop as a Unity component and declares the data holders shared
 * across the partial class. Start registers the component and camera, sizes the screen, then
 * resets system state. Each Update first settles the not-render counter, resets draw requests and
 * runs game_exec. It then starts at most one coroutine requested during the frame and finally
 * flushes drawing. game_exec polls touch, sound and keys, drives the point-request state in
 * kakin_req_flg, and steps gameWork.gameMode from 0 to 4 once. From mode 4 on it registers the
 * on-screen key areas every frame through sys_key_req, with shared_data, gameWork and gameLibWork
 * as the shared state.
 */
using UnityEngine;
using System;

public partial class gameSystem {
    bool[] cam_flush_flg = new bool[3];
    int cam_shake_set_id;
    int kakin_ans_flg;
    int kakin_cancel_flg;
    /// <summary>
    /// Point-request state read by game_exec: 0 is idle; 8 means a point dialog is open, and
    /// game_exec returns early each frame while it stays open. The two kakin_req values open a
    /// dialog, and any other nonzero value ends the plugin and resets to 0.
    /// </summary>
    int kakin_req_flg;
    int last_mv_timer;
    int last_mv_x;
    int last_mv_y;
    /// <summary>
    /// Set by not_flip_cnt_ctrl at the start of each Update; while it is nonzero, game_exec skips
    /// onTouchEvent for that frame.
    /// </summary>
    int not_render_flg;
    /// <summary>
    /// Frames left before xplay_ctrl polls xplay_key_chk again; only used while xplay_flg is
    /// nonzero.
    /// </summary>
    int xplay_chk_cnt;
    int xplay_flg;
    class PTN_DRAW {
        public Int16 cnt;
        public Int16[] ptn = new Int16[2];

        /// <summary>
        /// Each int is narrowed to Int16 with an unchecked cast, so out-of-range values wrap: 40000
        /// becomes -25536.
        /// </summary>
        public PTN_DRAW ( int _cnt , int ptn1 , int ptn2 ) {
            cnt = (Int16)_cnt;
            ptn[0] = (Int16)ptn1;
            ptn[1] = (Int16)ptn2;
        }
    }
    class GCHR_PTN_CTRL {
        public PTN_DRAW[] tbl;
        public Int16[] cut;
        public Int16   num;
        public Int16   img;
        public Int16   ptn_idx;
        public Int16   ptn_cnt;
    }
    class COBWEB_DAT {
        public SByte typ;
        public SByte ini;
        public Int16 posX;
        public Int16 posY;
        public Int16 sizX;
        public Int16 sizY;
        public Int16 ptntyp;

        /// <summary>
        /// Same narrowing as PTN_DRAW: typ and ini keep only their low 8 bits as SByte, so 200
        /// becomes -56.
        /// </summary>
        public COBWEB_DAT ( int _typ , int _ini , int _posX , int _posY , int _sizX , int _sizY , int _ptntyp ) {
            typ = (SByte)_typ;
            ini = (SByte)_ini;
            posX = (Int16)_posX;
            posY = (Int16)_posY;
            sizX = (Int16)_sizX;
            sizY = (Int16)_sizY;
            ptntyp = (Int16)_ptntyp;
        }
    }
    class COBWEB_TBL {
        public COBWEB_DAT[] adr;
        public Int16   mapNum;

        public COBWEB_TBL ( COBWEB_DAT[] _adr , int _mapNum ) {
            adr = _adr;
            mapNum = (Int16)_mapNum;
        }
    }
    class COBWEB_TCB {
        public SByte act;
        public Int16 ptn;
        public Int16 ptn_mem;
        public SByte par;
        public Int16  timer;
    }
    class COBWEB_CTRL {
        public COBWEB_TCB[] tcb;
        public SByte typ;
        public SByte ini;
        public Int16 ptntyp;
        public Int16 posX;
        public Int16 posY;
        public Int16 sizX;
        public Int16 sizY;
        public Int16 mapX;
        public Int16 mapY;
        public Int16 cntX;
        public Int16 cntY;
    }
    /// <summary>
    /// Held in the single shared_data instance. Input bits, sound, menu, window, effect and battle
    /// state live here, and game_exec reads and writes them every frame.
    /// </summary>
    class SHARED_DATA {
        public int[]  all_img = new int [256];
        public Int64  menuKeyChk;
        public Int64  analog_key_dir_flg; // チルトキーの押しているキー
        public Int64  analog_key_dir_flg_old;
        public Int64  joyKeyOld;
        public Int64  joy;
        public Int64  joyTrg;
        public Int64  joyAdd;
        public Int64  joyAddTrg;
        public Int64  joyAddOld;
        public Int64  joy_wait;
        public Int64  joyOld;
        public Single sound_main_vol;
        public Int32  sound_init_flg;
        public Int32  se_not_req;
        public Int32  sound_all_stop_flg;
        public Int32  _soundFlg;
        public Int32  bgm_no;	// 現在鳴らしているBGM番号
        public Int32  bgm_wait;
        public Int32  offwidth;
        public Int32  offheight;
        public Int32  err_code;
        public Int32  enable_vol;
        public Int32  dialog_put_flg;
        public Int32  crack_flg;
        public Int32  spc_record_flg;
        public Int32  touch_sensor_flg;
        public Int32  sys_key_req_wait;
        public Int32  analog_gage_y; // チルトキーの深さ
        public Int32[] analog_gage_x_w = new Int32[4];// チルトキーの深さを見た目に出すもの
        public Int32[] analog_gage_y_w = new Int32[4];// チルトキーの深さを見た目に出すもの
        public Int32  analog_key_dir_idx_old;
        public Int32  spr_req_cnt;
        public Int32  frate_high;
        public Int32  system_nor_font;
        public Int32  system_small_font;
        public Int32[] sys_tex_font = new Int32[8];
        public Int32  system_font;
        public Int32  sys_window_flg;  // システムウィンドウ表示フラグ(bit)
        public Int32  syswindow_key_on_wait;  // システムウィンドウ出して入力受付け可能になるまでのウエイト
        public Int32  chr_key_icon_flg;
        public Int32  key_spr_not_draw;
        public Int32  not_chg_bgm;
        public Int32  menu_select_flg;
        public Int32  StringEdgeFlg;
        public Int32  texture_spr_zoom;
        public Int32  main_menu_flg;
        public Int32  menu_str_num;
        public Int32  menu_spr_start_no;
        public Int32  sys_spc_col_flg;
        public Int32  sys_2d_ofs_x;
        public Int32  sys_2d_ofs_y;
        public Int32  fill_tex_no;
        public Int32  map_write_texture;
        public Int32  old_color_r;
        public Int32  old_color_g;
        public Int32  old_color_b;
        public Int32  old_color_a;
        public Int32  now_col;
        public Int32  draw_string_add_x;
        public Int32  code_string_add_x_w;
        public Int32  sys_flag_3gs;
        public Int32  dl_file_per;
        public Int32  dl_file_mode;
        public Int32  gamPha;
        public Int32  chg_bgm;
        public Int32  scr_bgm_stop;
        public Int32  menu_one_select;
        public Int32  _cur_sel_wait;
        public Int32  _selNum;
        public Int32  _cur_next;
        public Int32  _cur;
        public Int32  not_sel_cnt;
        public Int32  dialogFlg;
        public Int32  key_off_stop_cnt;
        public Int32  menu_timer;
        public Int32  key_deg;
        public Int32  efe_pri;
        public Int32  eve_skip_adr;
        public Int32  kyu_timer;
        public Int32  mnuFlg;
        public Int32  btl_scr_ofs_x;
        public Int32  btl_scr_ofs_x_sub;
        public Int32  btl_scr_ofs_spd;
        public Int16  not_flip_cnt;// 画面のチラつき低減のため、
        public Int16  not_flip_cnt_w;// NOT_FLIP_CNTネグがはいってるときに、
        public Int16  menu_ply_idx;
        public Int16  cut_cen_idx;
        public Int16  btl_ply_max;
        public Int16  draw_counter;
        public Int16  efe_req_idx_start;

        public Int16[] efe_tex_center = new Int16[436];
        public Int16[] efe_buff_data_x = new Int16 [100];
        public Int16[] efe_buff_data_y = new Int16 [100];
        public Int16[] efe_buff_data_z = new Int16 [100];
        public Int16[] efe_buff_data_efe_no = new Int16 [100];
        public Int16[] efe_buff_data_flg = new Int16 [100];
        public Int16[,] menu_spr_ptn = new Int16[4,4];
        /// <summary>
        /// Only the array of 11 references is created here; game_exec reads key_disp_ofs[0] in mode
        /// 4, so element 0 must be assigned before then.
        /// </summary>
        public KeyOfs[] key_disp_ofs = new KeyOfs[11];
        public Int16[]  one_draw_efe_idx = new Int16[10];
        public SByte   alpha_mode;
        public SByte   back_shake;
        public SByte   precious_menu_flg;
        public SByte   result_menu_flg;
        public SByte   pause_flg;
        public SByte   scr_bgm_set_flg;
        public SByte   system_key_wait;
        public SByte   sys_key_req_hosei_flg;
        public Boolean gamIniFlg;
        public SByte   sprite_hanten_flg;
        public SByte   effect_data_num; // 今描画してるパーティクル数
        public SByte   now_effect_draw_flg;
        public SByte   efe_chr_draw_flg;
        public SByte[] sys_save = new SByte[256]; // システムセーブデータ
        public int     key_mode = KEY_DIR_19; // sys_save index: hardware pad in use

        /// <summary>
        /// Only the outer array of 4 is created; each row starts null. The same holds for
        /// btl_skl_snd_req and btl_skl_snd_req_end below.
        /// </summary>
        public SByte[][] non_draw_count = new SByte[4][]; // 連続非描画カウンタ、２次元よくわからんよくない？
                                            // non_draw_count[4*6]バトル用の各エフェクトが付加してる奥行き情報かな、敵
        public Int16[]   btl_act_que_tbl = new Int16[12];
        public Int16[]   btl_chr_pos = new Int16[12];
        public Int16[]   btl_chr_area = new Int16[12];
        public Int16[]   btl_chr_down_x = new Int16[12];
        public Int16[]   btl_chr_down_y = new Int16[12];
        public Int16[]   btl_chr_top_y = new Int16[12];
        public Int16[]   btl_chr_cen_x = new Int16[12];
        public Int16[]   btl_chr_cen_y = new Int16[12];
        public Int16[]   btl_chr_move_x = new Int16[12];
        public Int16[]   btl_chr_move_y = new Int16[12];

        public Int16[]   req_dam_sound = new Int16[180]; // ダメージ音の状態を格納する

        public Int16[][] btl_skl_snd_req = new Int16[50][]; // 呪文音声用リクエスト[50][]
        public Int16[][] btl_skl_snd_req_end = new Int16[50][]; // 呪文音声終了コールバックリクエスト[50][]

        public SByte     wait_ofs; // デバック　めじるし
        public SByte     draw_3d_flg;
        public SByte     effect_req_cnt; // エフェクト管理用カウンタ
    }

    class KeyOfs {
        public Int16   ofsX;
        public Int16   ofsY;
    }
    class KeyPos {
        public Int16   posX;
        public Int16   posY;
        public Int16   sizX;
        public Int16   sizY;
        public Int16   ofsX;
        public Int16   ofsY;
        public Int16   hitX;
        public Int16   hitY;
        public Int16   minX;
        public Int16   minY;
        public Int16   maxX;
        public Int16   maxY;
        public Int16   areaL;
        public Int16   areaR;
        public Int16   areaU;
        public Int16   areaD;
        public Int16[] rendou;

        /// <summary>
        /// Each int argument is cast to Int16 with the same wrapping; rendou is kept as the same
        /// array reference, not a copy.
        /// </summary>
        public KeyPos ( int posX , int posY , int sizX , int sizY , int ofsX , int ofsY ,
                        int hitX , int hitY , int minX , int minY , int maxX , int maxY ,
                        int areaL , int areaR , int areaU , int areaD , Int16[] rendou ) {
            this.posX = (Int16)posX;
            this.posY = (Int16)posY;
            this.sizX = (Int16)sizX;
            this.sizY = (Int16)sizY;
            this.ofsX = (Int16)ofsX;
            this.ofsY = (Int16)ofsY;
            this.hitX = (Int16)hitX;
            this.hitY = (Int16)hitY;
            this.minX = (Int16)minX;
            this.minY = (Int16)minY;
            this.maxX = (Int16)maxX;
            this.maxY = (Int16)maxY;
            this.areaL = (Int16)areaL;
            this.areaR = (Int16)areaR;
            this.areaU = (Int16)areaU;
            this.areaD = (Int16)areaD;
            this.rendou = rendou;
        }
    }

    class FontStrReqPos {
		public float  x;
		public float  y;
		public float  r;
		public float  b;
		public Color  col = new Color();
		public int    flg;
		public string str;
		public int    cx;
		public int    cy;
		public int    cw;
		public int    ch;		
	}

    public class KATAMUKI {
        public float    x=0.0f , y=0.0f , z=0.0f;
        public int      init_wait=0;
    }

    public class KATAMUKI_KEY_WORK {
        public long     _katamuki_key;
        public int      now_degx, now_degy, now_degz, base_degx, base_degy, base_degz;
        public int      mv_degx, mv_degy, mv_degz, nor_degx, nor_degy, nor_degz;
        public int      _key_asobix, _key_asobiy;
        public short    _katamuki_power_right_left, _katamuki_power_up_down;
        public KATAMUKI _katamuki_key_pos = new KATAMUKI(), _katamuki_key_pos_old = new KATAMUKI(), _katamuki_key_move_spd = new KATAMUKI();
    }
    /// <summary>
    /// One tilt-key work area per gameSystem, with its three KATAMUKI vectors created eagerly so
    /// none is null.
    /// </summary>
    KATAMUKI_KEY_WORK _katamuki_key_work = new KATAMUKI_KEY_WORK();

    public class GameWork {
        // 念のためコピーもここに
        public Int64   analog_key_dir_flg; // チルトキーの押しているキー
        public Int64   analog_key_dir_flg_old; // 前回押されているキー
        public Int32   analog_key_dir_idx;
        public Int32   analog_key_dir_idx_old;
        public Int32   key_deg; // 十字キー方向
        public Int32   key_dis;
        public Int32   analog_gage_x; // チルトキーの深さＸ
        public Int32   analog_gage_y; // チルトキーの深さＹ
        public Int32   analog_gage_x_w; // チルトキーの深さを見た目に出すものＸ
        public Int32   analog_gage_y_w; // チルトキーの深さを見た目に出すものＹ
        public String  msg;
        public Int64   key_buff; // キー情報
        public Int64   key;
        public Int64   key_trg;
        public Int64   key_cnter;
        public Int64   key_cnt;
        public Int32   gameMode; // ゲームモード

		/// <summary>
		/// Only the analog fields are set here, and they are already zero by C# defaults; msg stays
		/// null.
		/// </summary>
		public GameWork() {
            analog_key_dir_flg = 0;
            analog_key_dir_flg_old = 0;
            analog_key_dir_idx = 0;
            analog_key_dir_idx_old = 0;
            analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
        }
    }

    public class ObjAniReq {
        public int      obj_idx;
        public int      mode;
        public int      wait;
        public float    fade_time;
        public string   ani_name;
    }

	/// <summary>
	/// A return during the wait for a point dialog skips painting, vibration, mode handling and
	/// sys_key_ctrl_end for that frame. tilt_key_flg records whether the move pad was registered
	/// this frame, and decides below whether key_deg survives.
	/// </summary>
	public void	game_exec(){
		int		tilt_key_flg = 0;

        // While not_render_flg is set, touch events are not processed.
        if( not_render_flg == 0 ) {
            onTouchEvent();
        }
        
		Slb.SndDrv.snd_drv_ctrl();			// ＢＧＭ管理

        sys_touch_ctrl();

        key_ctrl();
        icade_key_ctrl();
        sys_key_req ( -2 , -1 , -1 , -1 , -1 , 0 , 0 ); // 押しキー解除

        // The dialog is finished only when priritec_point_dialog returns -1; any other value
        // returns from the whole frame. On finishing, the points are added, the plugin is ended
        // and the flag goes back to 0, so the check below paints in the same frame.
        if ( kakin_req_flg == 8 ) {
            if ( Binding.priritec_point_dialog() != -1 ) { return; }	// ポイント消費？ｃｏｍｍａｎｄ待ち

            kakin_point_set ( gameLibWork , Binding.user_priritec_point_add_get() );

            Binding.priritec_plugin_end();
            kakin_req_flg = 0;
        }

        // Painting happens when idle or once an answer or cancel flag is set; while a request is
        // pending with neither flag, paint is skipped.
        if ( kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0 ) {
            paint ( gameLibWork );
        }
        else if ( kakin_req_flg == (int)kakin_req.GAMESAIKADO_OFFERWALL ) {
            // The flag is set to 8 before the plugin starts, so from the next frame the
            // early-return wait above takes over.
            kakin_req_flg = 8;  // 課金限定コマンド待ち
            Binding.priritec_plugin_init();
            Binding.priritec_point_buy();
        }
        else if ( kakin_req_flg == (int)kakin_req.GAMESAIKADO_CHECK ) {
            kakin_req_flg = 8;
            Binding.priritec_plugin_init();
            Binding.priritec_point_chk();
        }
        else if ( kakin_req_flg != 0 ) {
            Binding.priritec_plugin_end();
            kakin_req_flg = 0;
        }
        
        vib_ctrl();

        voice_play_chk();

	    // Start-up takes three frames: mode 0 runs the one-time setup and moves to 1, mode 1 moves
	    // to 3, and mode 3 moves to 4. Mode 4 and any higher value run the default branch every
	    // frame after that.
	    switch ( gameWork.gameMode ) {
    	case 0:
            shared_data.sys_window_flg = KEY_DIR_20;
    		shared_data.syswindow_key_on_wait = 0;
            shared_data.crack_flg = crack_chk();
            model_name = Binding.model_name_get();
            xplay_ctrl_init ();
    		gameWork.gameMode = 1;
    		break;
            
        case 1:
        case 2:
            gameWork.gameMode = 3;
    		break;
    	
        case 3:  // 初　期　化　
            // In the next Update, not_flip_cnt_ctrl turns this 2 into not_flip_cnt_w = 3 and marks
            // the next three frames with not_render_flg = 1.
            shared_data.not_flip_cnt = 2; // 初回起動時にカクカクしない用
    		gameWork.gameMode = 4;
    		break;
    	
        default:
            xplay_ctrl ();

    		// 十字キー方向フラグとアナログ
            tilt_key_flg = 0; // キー押し無し
            if ( shared_data.key_spr_not_draw == 0 ) {
                // Any bit of 545 in sys_window_flg cancels the remaining key-on wait before the
                // test below.
                if ( ( shared_data.sys_window_flg & 545 ) != 0 ) {
                    shared_data.syswindow_key_on_wait = 0;
                }
                // Since && binds tighter than ||, the inner part reads (no KEY_DIR_20 bit && both
                // menu flags 0 && KEY_DIR_4 bit set) || no KEY_DIR_ASTER bit. That whole part is
                // required along with no bit of 257, and a positive key-on wait alone also passes.
                if ( shared_data.syswindow_key_on_wait > 0 ||
                     ( ( shared_data.sys_window_flg & 257 ) == 0 &&
                       ( (shared_data.sys_window_flg & KEY_DIR_20) == 0 &&
                         shared_data.precious_menu_flg == 0 &&
                         shared_data.result_menu_flg == 0 &&
                         (shared_data.sys_window_flg & KEY_DIR_4) != 0 ||
                         ( shared_data.sys_window_flg & KEY_DIR_ASTER ) == 0 ) ) ) {
                    Int32  w;
                    int    selTyp = select_btn_typ_get(gameLibWork);
                    if ( selTyp != 0 ) {
                        // ウインドウの開閉スイッチ
                        w = 100;
                        // With w fixed at 100 the scaling leaves the size unchanged. The x
                        // position moves right by disp_size_ofs on wide screens, as set by
                        // set_screen_size.
                        sys_key_req ( 10 ,
                                      756 + disp_size_ofs ,
                                      448 ,
                                      ( ( get_sys_image_size ( 0 , 0 ) + KEY_DIR_28 ) * w / 100 ) ,
                                      ( ( get_sys_image_size ( 0 , 1 ) + KEY_DIR_28 ) * w / 100 ) , 1 , 2 );
                    }
                    // The move pad is registered only while sys_save[KEY_DIR_16] is nonzero and
                    // sys_save[KEY_DIR_19] is 0. xplay_ctrl sets the latter to 1 when hardware
                    // keys are seen, which hides the pad.
                    if ( shared_data.sys_save[KEY_DIR_16] != 0 && shared_data.sys_save[KEY_DIR_19] == 0 ) {
                        if ( ( shared_data.sys_window_flg & KEY_DIR_4 ) != 0 && shared_data.syswindow_key_on_wait < KEY_DIR_1 ) {
                            shared_data.syswindow_key_on_wait = KEY_DIR_1;
                        }

                        // チルトキー
                        if ( ( shared_data.joy & DEF_KEY_MOVE ) == 0 ) {
                            // Without any DEF_KEY_MOVE bit in joy there is no direction, so
                            // key_deg is cleared even though the pad stays registered.
                            shared_data.key_deg = -1;
                        }
                        int x = 14 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
                        int y = 370 + shared_data.key_disp_ofs[0].ofsY;
                        // The hit area grows by ofs/2 = 30 on every side; an image 100 wide gives
                        // an area of 160 starting 30 left of x.
                        int ofs = 60;
                        int sizX = get_sys_image_size ( 2 , 0 );
                        int sizY = get_sys_image_size ( 2 , 1 );
                        if ( shared_data.sys_save[KEY_DIR_16] == 2 ) {
                            // Setting 2 scales the pad image by KEY_ALL_WORK_IDX percent, using
                            // integer division.
                            sizX = sizX * KEY_ALL_WORK_IDX / 100;
                            sizY = sizY * KEY_ALL_WORK_IDX / 100;
                        }
                        // Keeps key_deg from being reset after the switch.
                        tilt_key_flg = 1;
                        sys_key_req_num_tag ( 0 , 6 );
                        sys_key_req ( KEY_DIR_MOVE , x - ofs / 2 , y - ofs / 2 , sizX + ofs , sizY + ofs , 1 , 3 );

                        if ( gameLibWork.menu_return[0] == 0 ) {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }

                    }
                }
                else if ( ( shared_data.sys_window_flg & 1 ) != 0 ) {
                    // 表示時閉じるスイッチ
                    sys_key_req ( 10 , -screen_ofx , 0 , screen_width , 640 , 2 , 2 );
                }

                if ( gameLibWork.menu_return[0] == 1 ) {
                    shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                }
            }
            else {
                // 閉じさせる
                shared_data.menuKeyChk = _KEY_DIR_SOFT1;
            }

            // Clears the bits of 913 at the end of every default-mode frame, so those window bits
            // must be set again each frame to count.
            shared_data.sys_window_flg &= ~913;
    	    // Counts the key-on wait down by one per frame, stopping at 0.
    	    if ( shared_data.syswindow_key_on_wait > 0 ) {
        	    shared_data.syswindow_key_on_wait -= (int)1;
    	    }
    		break;
    	}

        // ここでひっかかる何かがある
        if ( tilt_key_flg == 0 ) {
            // This also runs in modes 0 to 3 and whenever the move pad was not registered.
            shared_data.key_deg = -1;
        }

        // キーの動き禁止中なら上セットの指定キーを解除、ただし外部キーは禁止しない
        if ( shared_data.key_off_stop_cnt > 0 ) {
            shared_data.key_off_stop_cnt -= (int)1;
        }
        else {
            sys_key_req ( -3 , -1 , -1 , -1 , -1 , 0 , 0 );
        }

        sys_key_ctrl_end();
    }

	/// <summary>
	/// Turns a request in not_flip_cnt into a run of flagged frames: a request of n sets
	/// not_flip_cnt_w to n+1 and decrements it in the same call. That gives n+1 calls with
	/// not_render_flg = 1 (2 gives 3 calls) before it returns to 0. The request is consumed, and a
	/// new request restarts the run.
	/// </summary>
	public void	not_flip_cnt_ctrl () {
        not_render_flg = 0;
        if ( shared_data.not_flip_cnt > 0 ) {
            shared_data.not_flip_cnt_w = (Int16)( shared_data.not_flip_cnt + 1 );
            shared_data.not_flip_cnt = 0;
        }

        if ( shared_data.not_flip_cnt_w > 0 ) {
            shared_data.not_flip_cnt_w -= (Int16)1;
            not_render_flg = 1;
        }
    }

	// プレス座標を初期化して離した時用に
	void	key_old_posi_work_init () {
        // Assumes old_mv_x and old_mv_y hold at least 3 entries; every tracked position goes to -1
        // and the time and last-move timer go to 0.
        for ( int i = 0; i < 3; i++ ) {
            old_mv_x[i] = old_mv_y[i] = -1;
        }
        old_ev_time = 0;
        sys_key_old_cnt = -1;
		last_mv_x = last_mv_y = -1;
        last_mv_timer = 0;
	}

	void	obj_del_flg_ini () {
		int		i;
		// Clears the first KEY_DIR_23 object-data flags and 200 texture flags, then the three
		// battle flags in GSYS.
		for ( i = 0; i < KEY_DIR_23; i++ ) {
        	cobj_data_del_flg[i] = false;
        }
		for ( i = 0; i < 200; i++ ) {
	        cobj_tex_del_flg[i] = false;
        }
        GSYS.btl_release_tex_flg  = false;
        GSYS.btl_release_tex_flg2 = false;
        GSYS.game_btl_flg         = false;
    }

    // The engine's entry points: start once, then a frame each Update, the text in OnGUI.
    void Start () {
        // Glb.Wk.main_camera must be set before set_screen_size, which reads its pixel size.
        Glb.Wk.game_system = this;
        Glb.Wk.main_camera = camera;
        set_screen_size();
        game_sys_init();
    }

    void Update () {
        // Runs first so not_render_flg is settled before game_exec reads it; draw requests are
        // reset before game_exec queues new ones.
        not_flip_cnt_ctrl();
        req_init();
        g2d_req_init( layer_zoom[cam_layer] );
        game_exec();
        // Coroutine requests made during game_exec are started here, one per frame; the flag is
        // cleared afterwards, so each request starts exactly one coroutine.
        if ( coroutine_make_flg == 1 || coroutine_make_flg == 2 ) {
            // 1 reloads the map, 2 only its characters.
            coroutine_pha = coroutine_make_flg;
            StartCoroutine( coroutine_map_res_read( gameLibWork ) );
        }
        else if ( coroutine_make_flg == 3 ) {
            StartCoroutine( coroutine_data_download( gameLibWork ) );
        }
        else if ( coroutine_make_flg == 4 ) {
            StartCoroutine( coroutine_data_chk( gameLibWork ) );
        }
        coroutine_make_flg = 0;
        // Flushes after game_exec so this frame's queued draw requests are output.
        req_flush( 0 );
    }

    void OnGUI () {
        tex_font_put();
    }

    /// <summary>
    /// Pausing records the time in suspendTime; resuming only sets Pause_flg to 1.
    /// </summary>
    void OnApplicationPause ( bool pause ) {
        if ( pause ) {
            gameLibWork.suspendTime = currentTimeMillis();
        }
        else {
            gameLibWork.Pause_flg = 1;
        }
    }

    public void   game_sys_init () {
        backKeyTrg = backKeyChk = 0;
        touch_time = 0;
        req_efe_idx = 0;
        cam_shake_time = 0;
        cam_shake_set_id = -1;
        cam_shake_flg = false;
        cam_flush_flg[0] = false;
        cam_flush_flg[1] = false;
        cam_flush_flg[2] = false;
        menuKeyTrg = 0;
        shared_data.menuKeyChk = 0;

        key_old_posi_work_init();

        // Registers a 640 by 960 key area before sys_key_req_init and the menu set-up.
        sys_key_init ( 640 , 960 );
        sys_key_req_init();
        obj_del_flg_ini();
        gameLibWork.vib_cnt = 0;
        sjis_tbl_set();
        alphaKCanvas(gameLibWork);
        menu_init();
        pinch_flg = 0;
    }

    public void   vib_ctrl () {
        // Vibrates once per frame while vib_cnt is positive: a count of 3 gives three calls over
        // three frames.
        if ( gameLibWork.vib_cnt > 0 ) {
            UnityEngine.Handheld.Vibrate();
            gameLibWork.vib_cnt--;
        }
    }

    // ワイド画面対応で変える値
    void  set_screen_size () {
        screen_width = 960;
        screen_height = 640;
        screen_ofx = 0;
        disp_size_ofs = 0;

        set_draw_ofs ( 0 , 0 );

        // pixelWidth is cast to float before dividing, so the ratio is not truncated to a whole
        // number.
        float drtio = (float)Glb.Wk.main_camera.pixelWidth / Glb.Wk.main_camera.pixelHeight;
        if ( 1.5f >= drtio ) {
            //画角が1.5:1ならデフォ
        }
        else if ( 5.0f / 3.0f >= drtio ) {
            //画角が5:3まで
            screen_width = 1067;
            screen_height = 640;
            screen_ofx = ( screen_width - 960 ) / 2;
            disp_size_ofs = KEY_DIR_18;
            set_draw_ofs ( screen_ofx , 0 );
        }
        else {
            //WXGA
            screen_width = 1136;
            screen_height = 640;
            screen_ofx = ( screen_width - 960 ) / 2;
            disp_size_ofs = 80;
            set_draw_ofs ( screen_ofx , 0 );
        }
    }

    // xperia play 接続時はDIR４にならないキーの押し放し
    void  xplay_ctrl_init () {
        // The xplay_chk result is read once, in mode 0; a counter of 0 makes the first xplay_ctrl
        // call poll at once.
        xplay_flg = xplay_chk();
        xplay_chk_cnt = 0;
    }

    /// <summary>
    /// With xplay_flg set, it polls xplay_key_chk once every KEY_DIR_18 + 1 frames. Activity sets
    /// sys_save[KEY_DIR_19] to 1 and icade_btn_on_cnt to 99999, and no activity clears both.
    /// Without it, a positive icade_btn_on_cnt sets sys_save[KEY_DIR_19] to 1 and a zero count
    /// clears it. In both cases the flag hides the on-screen move pad in game_exec.
    /// </summary>
    void  xplay_ctrl () {
        if ( xplay_flg != 0 ) {
            // 接続してる
            if ( xplay_chk_cnt == 0 ) {
                if ( xplay_key_chk () != 0 ) {
                    // キー操作あった
                    if ( shared_data.sys_save[KEY_DIR_19] == 0 ) {
                        shared_data.sys_save[KEY_DIR_19] = 1;
                    }
                    icade_btn_on_cnt = 99999;
                }
                else {
                    if ( shared_data.sys_save[KEY_DIR_19] != 0 ) {
                        shared_data.sys_save[KEY_DIR_19] = 0;
                    }
                    icade_btn_on_cnt = 0;
                }
                xplay_chk_cnt = KEY_DIR_18;
            }
            else {
                xplay_chk_cnt--;
            }
        }
        else if ( icade_btn_on_cnt > 0 ) {
            if ( shared_data.sys_save[KEY_DIR_19] == 0 ) {
                shared_data.sys_save[KEY_DIR_19] = 1;
            }
        }
        else if ( shared_data.sys_save[KEY_DIR_19] != 0 ) {
            shared_data.sys_save[KEY_DIR_19] = 0;
        }
    }
}
