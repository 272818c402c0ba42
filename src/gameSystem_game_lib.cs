/*
 * Keeps the game's shared runtime state as public fields of the nested GameLib class, covering
 * input, scrolling, dialogs and menus, the script interpreter, battle, field characters, effects
 * and the camera. GameLib declares no methods, so every field is read and written directly by the
 * code that holds a GameLib instance. Any order those writes need is kept by that code, not by
 * this class. Scalar fields start at their C# defaults. Field initializers allocate the
 * fixed-length arrays again for every new GameLib. Jagged arrays get only their outer level here
 * and need their rows allocated before use, while rectangular arrays come fully allocated.
 */
using UnityEngine;

/// <summary>
/// The outer class has no members of its own here. All shared runtime state lives in the nested
/// GameLib, reached as gameSystem.GameLib. GameLib is a class, so every holder of the same instance
/// sees each write at once, while two separate instances share nothing.
/// </summary>
public partial class gameSystem {
	//ゲーム内システム用
	public class GameLib {
		/// <summary>
		/// No constructor is shown, so every field without an initializer starts at its C# default.
		/// That is 0 for numbers, false for bool, '\0' for char, null for strings, arrays and the
		/// GameObject, and all-zero for Vector3 and Quaternion. Every field is public and writable,
		/// and this class checks no range or order, so each writer must keep values within what
		/// readers expect. The sbyte fields hold -128 to 127, and in the default unchecked context
		/// incrementing 127 gives -128 rather than throwing.
		/// </summary>
		public sbyte lock_flg;
		/// <summary>
		/// Both string buffers start as null. Reading a member such as Length before the first
		/// assignment throws NullReferenceException.
		/// </summary>
		public string num_str_buff;
		public short next_not_flip_cnt;
		/// <summary>
		/// Concatenating onto the null starting value does not throw, because C# treats a null
		/// operand of string + as if it were empty, so null + "x" gives "x". Each += builds a new
		/// string, so growing this buffer one character at a time in a loop costs time that rises
		/// with the square of its length. The StringBuilder entries in a_msg grow in place instead.
		/// </summary>
		public string str_buff;
		/// <summary>
		/// The key and joy_ values are 64-bit. Storing one into an int field such as KeyBuff,
		/// ONKeyBuff or mov_joy_old needs an explicit cast that keeps only the low 32 bits, so
		/// (int)0x100000001L is 1.
		/// </summary>
		public long key;
		/// <summary>
		/// Combining a long with an int mask widens the mask with sign extension, so joy_chk &amp;
		/// -1 keeps all 64 bits and joy_chk &amp; 0x7FFFFFFF keeps only the low 31. A literal such
		/// as 0x80000000 is a uint, which widens without sign extension, so it tests bit 31 alone.
		/// </summary>
		public long joy_chk;
		public long joy_memo;
		public long joyCnt;
		public long joySripKey;
		public long joy_mem;

		public int _not_key_cnt;
		/// <summary>
		/// If a newly pressed bit is found with key &amp; ~_joyOld, the copy into _joyOld must come
		/// after that test in each frame. Copying first makes the two values equal, the expression
		/// becomes 0, and no press is seen. For example, key 0b0110 against _joyOld 0b0100 gives
		/// 0b0010, the one new bit.
		/// </summary>
		public long _joyOld;

		//初期化系
		public int fontHeight;
		public int fonty;           //フォントのY位置

		/// <summary>
		/// As an int, endFlg can hold values other than the 1 its comment names. A test written as
		/// endFlg != 0 treats any nonzero value as an end request, while endFlg == 1 ignores them.
		/// </summary>
		public int endFlg;                  // 終了時1にする

		public int _cur_before;         // select_curのミニ関数
		/// <summary>
		/// Nothing here ties this remembered selection to the size of a menu. A value saved while a
		/// longer menu was shown can point past the end of a shorter one, so it must be compared
		/// with the current item count before it is restored as a cursor.
		/// </summary>
		public int menu_one_select_cnt; // １つ前に選択した数値
		public int _offwidth;           // バックバッファバッファオフスクリーン
		public int _offheight;          // バックバッファバッファオフスクリーン

		public int bold_flg;            // ボールド
		public int bold_col;            // ボールドの色
		public int bold_flg_type;       // ボールドのタイプ(0:自動 1:外側の枠色 2:内側の挿入色)

		/// <summary>
		/// Both sizes start at 0. An integer division such as x / width before they are assigned
		/// throws DivideByZeroException, while the same division done in float returns infinity or
		/// NaN instead of throwing.
		/// </summary>
		public int width;               // バックバッファバッファの幅
		public int height;              // バックバッファバッファの高
		public int _sensor_pause_flg;
		/// <summary>
		/// C# names are case-sensitive, so _sensor_pause_flg, _pause_flg, Pause_flg and
		/// btl_pause_flg are four separate ints. Setting one leaves the others untouched, and a
		/// reader that checks only one of them does not see the rest.
		/// </summary>
		public int _pause_flg;
		/// <summary>
		/// In the default unchecked context, multiplying or shifting these 64-bit values drops
		/// carries past bit 63 instead of throwing. A right shift of a negative long copies the
		/// sign bit, so -8L &gt;&gt; 1 is -4, while ((ulong)x &gt;&gt; 1) shifts in a zero.
		/// </summary>
		public long srnd_num;
		public long srnd2_num;
		/// <summary>
		/// vib_cnt and vib_time_cnt further down are separate ints, so counting one down leaves the
		/// other as it was.
		/// </summary>
		public int vib_cnt;
		/// <summary>
		/// As a byte this holds 0 to 255 and cannot go negative. The default 0 matches neither
		/// listed value, so a new instance starts with no end request.
		/// </summary>
		public byte game_end_flg;	/* ゲーム終了フラグ 1:ポーズ後タイトルへ 2:最初のロゴへ */
		/// <summary>
		/// Byte arithmetic runs in int, so end_idx + 1 is an int and needs a cast to be stored
		/// back, and (byte)256 wraps to 0. A byte can never drop below 0, so a countdown on it that
		/// waits for a value below 0 never ends.
		/// </summary>
		public byte end_idx;		/* 終了画像 */
		/// <summary>
		/// Shorts cap at 32767, but C# widens short operands to int, so map_size_x * map_size_y is
		/// computed as an int. For example 300 * 300 gives 90000, which fits back into a short
		/// field only through a cast that wraps it to 24464.
		/// </summary>
		public short map_size_x;		// マップのサイズ(タイル数)
		/// <summary>
		/// Tile counts above 250 in either direction go past the 250 outer slots of map_data and
		/// the other map grids near the end of the class. There, any index of 250 or more throws
		/// IndexOutOfRangeException.
		/// </summary>
		public short map_size_y;		// マップのサイズ(タイル数)
		public short map_put_size_x;	// マップ表示サイズ横
		public short map_put_size_y;	// マップ表示サイズ縦
		/// <summary>
		/// The default cell size of 0 makes any integer division or modulo by it throw
		/// DivideByZeroException, so it must be set before a pixel position is turned into a tile
		/// index. With a size of 16, pixel 40 falls in tile 40 / 16 = 2.
		/// </summary>
		public short map_cel_size;		// マップのセルサイズ
		public short map_cel_line_x;	// マップセルの折り返し
		public short mini_map_put_size_x;	// ミニマップ表示サイズ横
		public short mini_map_put_size_y;	// ミニマップ表示サイズ縦
		public short mini_map_pos;		// ミニマップのどこから描画するか(2,3百めぐり人マップのときに1:右下 2:左下等に書き換える予定)
		/// <summary>
		/// Being an sbyte, this interval can be at most 127; counting past that wraps to -128.
		/// </summary>
		public sbyte mini_map_wait;	// 敵かどうか見る間隔を調整する変数
		public short map_emy_flg;		// マップの敵の場所記憶変数
		public int map_rewrite_flg;	// マップを書き換えた場合
		public int map_reload_flg;	// マップ再読み込み
		public int scr_tobi_flg;		// 瞬間移動させるかどうかのフラグ
		public int scr_loop_flg;		// 画面ループのフラグ
		/// <summary>
		/// The scroll bounds below are plain fields. Nothing in this class keeps scr_x and scr_y
		/// between scr_min_* and scr_max_*, so code that writes the scroll position must clamp it
		/// itself.
		/// </summary>
		public int scr_x;				// マップスクロールの位置x
		public int scr_y;				// マップスクロールの位置y
		/// <summary>
		/// All four bounds start at 0, so clamping before they are set pins the position to 0; for
		/// example Math.Clamp(37, 0, 0) returns 0. Math.Clamp throws ArgumentException when the
		/// minimum is larger than the maximum. UnityEngine.Mathf.Clamp does not check this and
		/// returns the minimum for any value below it.
		/// </summary>
		public int scr_min_x;			// スクロールできる左端
		public int scr_min_y;			// スクロールできる上端
		public int scr_max_x;			// スクロールできる右端
		public int scr_max_y;			// スクロールできる下端
		public int scr_put_size_x;		// マップ表示のタイル数横
		public int scr_put_size_y;		// マップ表示のタイル数横
		/// <summary>
		/// These signed shorts can hold a negative tile step. Integer division of a negative value
		/// truncates toward zero, so -7 / 2 is -3, not -4, and halving a step keeps a smaller size
		/// on the negative side than rounding down would.
		/// </summary>
		public short map_addx;			// 移動タイル数横
		public short map_addy;			// 移動タイル数縦
		public short map_next_x;		// 移動先の画面スクロール数
		public short map_next_y;		// 移動先の画面スクロール数
		/// <summary>
		/// As an sbyte, the step count per tile can be at most 127.
		/// </summary>
		public sbyte map_mov_cnt;		// タイルを何回で動かすかのカウント
		public sbyte map_ask_flg;		// スクロール依頼有り
		public int map_tim_cnt;		// マップ動きタイマー
		public sbyte enco_chk_flg;
		/// <summary>
		/// Multiplying two short fields, such as a tile count of 20 by a cell size of 16, yields
		/// the int 320, which fits here without a cast. Storing the same product into a short field
		/// would need one.
		/// </summary>
		public int scr_put_dot_size_x;	// マップ表示のタイル数横
		public int scr_put_dot_size_y;	// マップ表示のタイル数横
		/// <summary>
		/// The C# % operator keeps the sign of the dividend, so -5 % 16 is -5, not 11. An offset
		/// taken from a negative scroll position needs ((x % n) + n) % n to land in 0 to n - 1;
		/// with n = 16 that maps -5 to 11.
		/// </summary>
		public int scr_ofs_x;			// マップ切れ目オフセット 横
		public int scr_ofs_y;			// マップ切れ目オフセット 縦
		public int btl_scr_mode;		// バトルシーンの処理
		public int mini_scr_x;			// マップスクロールの位置x
		public int mini_scr_y;			// マップスクロールの位置y
		public int mini_scr_put_size_x;		// マップ表示サイズ横
		public int mini_scr_put_size_y;		// マップ表示サイズ横
		public int mini_scr_put_dot_size_x;	// ミニマップ中心に移動する用
		public int mini_scr_put_dot_size_y;	// ミニマップ中心に移動する用
		/// <summary>
		/// When v2_scr_idx indexes the two-element v2_ arrays near the end of the class, only 0 and
		/// 1 are valid, and any other value throws IndexOutOfRangeException.
		/// </summary>
		public int v2_scr_idx;
		public int v2_scr_chr;          // 会話主用
		public sbyte scr_stop_cnt;		// スクリプト停止カウント
		public sbyte genFlg;			// 初期化フラグ
		/// <summary>
		/// genFlg and delFlg are independent sbytes, so nothing here stops both being set at the
		/// same time. genCnt is a separate int and does not change when either flag does.
		/// </summary>
		public sbyte delFlg;			// 削除フラグ
		public int genCnt;				// 初期化回数
		public int ONKeyBuff;			// １回のみのキー入力
		public int KeyBuff;				// ２回以上のキー処理
		/// <summary>
		/// The three key buffers are separate ints, so a bit cleared in ONKeyBuff stays set in
		/// KeyBuff and UNKeyBuff until each is written. A test such as (KeyBuff &amp; mask) != 0 is
		/// true if any masked bit is set, while (KeyBuff &amp; mask) == mask needs every masked
		/// bit.
		/// </summary>
		public int UNKeyBuff;			// 同じキーの再処理10フレーム以内
		public short draw_gage_flg;
		public short draw_gage_len;

		public int _init_flg;			// デバッグ初期化フラグ(起動後OFF)
		/// <summary>
		/// This is an int timer. If it advances once per frame at 60 frames per second, it passes
		/// int.MaxValue after about 414 days and wraps to a negative value. After that, comparisons
		/// that assume it only grows give wrong results.
		/// </summary>
		public int sysTim;				// ゲーム全体のタイマー
		public int curTim;				// カーソルタイマー
		public int curTim2;				// カーソルタイマー2
		public int gamMod;				// メインフェイズ
		/// <summary>
		/// Writing gamModNext does not change gamMod. A pending phase stays in gamModNext until it
		/// is copied across, and bk_gamPha keeps its own copy only when assigned.
		/// </summary>
		public int gamModNext;			// 次のフェイズの通信
		public int errNum;				// エラー表示用
		public int bk_gamPha;			// 1つ前のフェイズ保存
		public int bk_bgm;				// 戦闘前のBGM
		public int bk_bgm2;				// 戦闘前のBGM
		/// <summary>
		/// _jump_url and _jump_url2 start as null. string.IsNullOrEmpty returns true for both null
		/// and a zero-length string, so it covers both before either value is used.
		/// </summary>
		public string _jump_url;			// 移動先のサイトURL
		public string _jump_url2;
		public int mov_vec;				// 連続移動方向
		public int mov_joy_old;			// 1つ前の入力(ビット)
		/// <summary>
		/// Counting this sbyte past 127 wraps it to -128, so a repeat counter compared with a
		/// positive threshold must be reset before it reaches 127 or the comparison stops firing.
		/// </summary>
		public sbyte joyCnt_cnt;			// 連続処理カウント
		public int key_stat;			// キー状態
		public bool intFlg;				//割り込み(固体アラーム等ON時)
		public bool _intEve;				//割り込み用(固体アラーム等ON時)
		/// <summary>
		/// These colors are int. A color whose high byte is 0x80 or more is negative here; for
		/// example unchecked((int)0xFF000000) is -16777216. Range tests must therefore not assume
		/// positive values, and extracting the high byte needs a mask, as in (c &gt;&gt; 24) &amp;
		/// 0xFF.
		/// </summary>
		public int now_col;				// 現在の色
		public int huti_col;			// 縁取りの色
		public int shadow_col;			// 文字の下の色
		public int paint_flg;			// カーソル点滅用カウント
		public int paint_mode;			// 上の動き用パターン決定フラグ==0:黄色 1:白
		public bool now_not_flip_flg;
		public int Pause_flg;			// ゲーム画面ロック
		public int ret_title;			// ゲーム画面から復活する時にどの画面に戻すか
		public sbyte paint_sub_flg;		// カーソルの強制色変えフラグ
		public sbyte spr_trew_flg;		// キーアラーム禁止（vr用）
		public sbyte key_pause_flg;		// キーアラームからのポーズ禁止（vr用）
		/// <summary>
		/// quick_save_flg and quick_save_cansel are independent sbytes, and this class does not
		/// keep them from both being set at once.
		/// </summary>
		public sbyte quick_save_flg;	// クイックセーブを行うかのフラグ
		public sbyte quick_save_cansel;	// クイックセーブを行わないフラグ
		public sbyte dialog_disp_flg;	// ダイアログボックスを表示するかのフラグ
		public int btl_pause_flg;		// バトル画面と別にポーズが必要な処理用
		public int dia_sub_str_col_num;	// ダイアログボックス文字色番号
		public int diaTim;				// ダイアログの動き
		public int selNum;				// ダイアログ数値変数
		/// <summary>
		/// The bk_ fields are plain value copies. Assigning selNum to bk_selNum copies the int, and
		/// later changes to selNum leave bk_selNum as it was until it is saved again. The same
		/// holds for the other bk_ pairs.
		/// </summary>
		public int bk_selNum;			// 以前の数値変数
		/// <summary>
		/// selMax and bk_selMax start at 0, so a wrap written as selNum % selMax throws
		/// DivideByZeroException until a maximum is set. With selMax 5, stepping down from 4 gives
		/// (4 + 1) % 5 = 0.
		/// </summary>
		public int selMax;				// 最大数値
		public int bk_selMax;			// 以前の最大数値
		public int selVec;				// 向き
		public int bk_selVec;			// 以前の向き
		public int selXlen;				// ダイアログボックスの横位置
		public int bk_selXlen;			// 以前のダイアログボックスの横位置
		/// <summary>
		/// These are plain ints, and values other than the 0 and 1 named in the comment are stored
		/// as given. A reader that tests == 1 treats any other value like 0.
		/// </summary>
		public int selLoopMode;			// ループの決定２==0下がらない 1=下がる
		public int bk_selLoopMode;		// 以前のループの決定２==0下がらない 1=下がる
		public int selOpt;				// 表示オプション
		public int selOptSta;           // オプション最初空く(0なら空ける)
		public int menu_sel;			// メニュー番号
		public int snd_wait;			//音待ち
		public int pause_bgm_flg;		// ポーズ中にBGM止めるか
		public int vib_time_cnt;		// バイブレーション時間
		/// <summary>
		/// offWidth and offHeight are separate from _offwidth, _offheight, width and height above.
		/// Writing one pair does not update the others.
		/// </summary>
		public int offWidth;			// オフスクリーンの大きさを保存
		public int offHeight;			// オフスクリーンの大きさを保存
		//for Time
		public long startGameTime;		//ゲーム開始時から経過した時間[ミリ秒]
		/// <summary>
		/// suspendTime is a separate long and is never folded into startGameTime here. The length
		/// of a suspension measured against it, such as 8000 - 5000 = 3000, must be applied by
		/// whoever reads both.
		/// </summary>
		public long suspendTime;		//サスペンド開始時間
		public bool snow_btl_map_flg;	//伊達用戦闘で指定マップごとのアイコンあり
		public int draw_tex_scale;		//描画スケール

		public sbyte taiken_save_flg;	//体験版用システムセーブフラグ

		//シフトキー設定用
		public int sftKeyChg;		//変更サイトで使用
		public int sftKeyNum;		//識別番号
		public int sftKeyChg2;
		public int sftKeyNum2;
		public int bk_sftKeyChg;
		public int bk_sftKeyChg2;

		public sbyte shpFlg;			//ショップフラグ
		public sbyte datLodFlg;			//戦闘用データロードフラグ
		public sbyte ttlDsp;			// タイトルに戻る直前のロゴ画面表示制御
		//2015/10/10 ADD START
		public bool cut_cen_data_flg;   // カットシーン動画スキップOK
		/// <summary>
		/// cut_cancel_flg is an sbyte, while cut_cen_data_flg above is a bool. The sbyte can hold
		/// values other than 0 and 1, so each test on it must pick between != 0 and == 1.
		/// </summary>
		public sbyte cut_cancel_flg;	// カットシーンキャンセルフラグ
		//2015/10/10 ADD END
		public bool map_op_del_flg;
		//画面が荒いケースに対応するための設定フラグ(*1.2) 1:クリア検査(追加) 2:落下用地形()
		public sbyte get_res_mode;
		public sbyte get_res_mode_idx;
		/// <summary>
		/// These are ints. If progress is formed by integer division, such as (time - start) / spd,
		/// a speed of 0, the default, throws DivideByZeroException, and the quotient drops any
		/// fraction, so 25 / 10 gives 2.
		/// </summary>
		public int efe_draw_time;
		public int efe_draw_st_time;
		public int efe_draw_flg;
		public int efe_draw_spd;
		public int efe_draw_next_bg;
		public int efe_draw_key_wait;
		public short map_effect_mode;
		public short draw_req_alpha;

		public int credit_timer;		// クレジット用タイマー
		public int credit_idx;			// クレジット用時間判別用
		/// <summary>
		/// Used as an index, an sbyte can reach at most 127, and a negative value throws
		/// IndexOutOfRangeException on any array.
		/// </summary>
		public sbyte credit_img_idx;	// クレジット用画像ID
		public sbyte credit_img_idx2;	// クレジット裏面用画像ID

		/// <summary>
		/// mapNum, fldNum and plaNum are three independent ints. Changing the current map number
		/// leaves the field and source map numbers as they were until each is written.
		/// </summary>
		public int mapNum;				// マップキャラのマップ
		public int fldNum;				// マップキャラのフィールドマップ
		public int plaNum;				// マップキャラの元マップ

		//share
		public sbyte proPha;			// プロローグのフェイズ
		public short pro_fill_ht;		// プロローグの半透明塗り潰し
		public short pro_str_idx;		// プロローグの文章が入る文字列の配列数
		public int shop_all_price;		// if(処理_key_idx_shop_allにて扱うパーティ全体の価格（最大二六億）

		//2015/12/24 ADD START
		public sbyte datIni;				//ゲーム中に更新

		//アイテム所持数を保存する用
		public short have_item_list_max;

		/// <summary>
		/// These limits are stored apart from the arrays they count. have_item_list has 303 entries
		/// and bh_item_list has 302, so a limit used as an exclusive bound on one of them must not
		/// exceed that array's length.
		/// </summary>
		public short now_list_cnt_max;

		//成仏コンティニューフラグ
		public sbyte continue_flg;

		//マスターロスト是非フラグ
		public sbyte con_mst_flg;

		//地形の場所で使用
		public sbyte worpFlg;			//是非フラグ
		/// <summary>
		/// worpPosX, Y and Z are int, while efe_wait_worp_x and efe_wait_worp_y are short. Copying
		/// a warp position into those needs a cast, and coordinates outside -32768 to 32767 wrap.
		/// </summary>
		public int worpPosX;
		public int worpPosY;
		public int worpPosZ;
		public sbyte worpMuki;
		public int worpMap;
		public sbyte worpWalk;				//NPCがスクリプトで歩く処理を使うか

		// マップを作ったときのワープ
		public sbyte map_worp_cnt;
		/// <summary>
		/// As an sbyte this count can pass 99. When it indexes the 100-entry map_worp or worp_
		/// arrays, only 0 to 99 are valid.
		/// </summary>
		public sbyte map_worp_make_flg;

		//ヘルプ用の変数
		public sbyte help_idx;			//現在の配列位置
		/// <summary>
		/// help_idx is an sbyte, while help_idx_sta is a short. Adding them yields an int, so
		/// storing the sum back into either needs a cast.
		/// </summary>
		public sbyte help_sub_idx;		//説明文表示用
		public short help_idx_sta;
		//セーブアイテム個別
		public short save_item_hp;
		/// <summary>
		/// The current value and its maximum are separate shorts, and nothing here keeps the first
		/// at or below the second. A writer must clamp it; for example Math.Min(120, 100) gives
		/// 100.
		/// </summary>
		public short save_item_hp_max;
		public short save_item_stat;

		//名前記録用
		public short save_item_chr_idx;

		//2015/06/18 ADD START
		public sbyte clr_save_flg;	//クリアセーブフラグ
									//2015/06/18 ADD END

		//2016/08/12 ADD START
		public int scrn_width;				//初期スクリーンのサイズを保存しておく用
		/// <summary>
		/// These startup sizes are separate from width, height, offWidth and offHeight. Restoring
		/// the screen from them writes nothing else unless each field is copied explicitly.
		/// </summary>
		public int scrn_height;				// 〃
		/// <summary>
		/// An explicit "= 0" here and on later fields equals the default value, so it changes
		/// nothing at run time. Field initializers like these run each time a GameLib is created.
		/// </summary>
		public int k_skl_idx = 0;
		public int bh_item_list_max = 0;

		//名前入力（ドラクエ外伝2使用）
		public short input_chr_no;	// 選択文字
		/// <summary>
		/// Each value is a short. When the input length counts characters placed into a name
		/// buffer, it must stay below that buffer's capacity before the next character is written.
		/// </summary>
		public short name_input_idx;	// 入力文字数
		public short name_input_mode;	// 決定カーソル
		public short name_input_end;	// 名前入力終了
		public short name_input_csr_x;	// カーソルx座標
		public short name_input_csr_y;	// カーソルy座標

		public sbyte efe_wait_pha;			//ロード時の移動中パターン
		public sbyte efe_wait_worp_muki;
		public short efe_wait_worp_x;
		public short efe_wait_worp_y;

		public sbyte ply_stat_draw_flg;	//テクスチャ表示変更(公式対応)
		public sbyte gage_disp_flg;		//フィールドでゲージ表示実装

		public bool atk_hit_draw_flg;       //被ダメモーション表示切替
		public bool atk_hit_draw_flg2;          //味方同士の当たり判定
		public bool atk_hit_draw_flg_chk;
		public bool atk_hit_draw_flg_chk2;

		/// <summary>
		/// camera_num is an sbyte, so a remembered camera index can be at most 127. Copying a
		/// larger int index into it needs a cast that wraps.
		/// </summary>
		public sbyte camera_num;		// camIdxをゲーム中に更新する場合に記憶しておく

		public int tex_draw_mode;

		//エフェクト
		public int efe_cam_idx;
		public int efe_cam_time;
		
		public short trans_mode;

		public int nearest_mode;		//テクスチャ切替え用（オリジナル）
		
		//エンカウント線のタイプ(0:今まで通り 1:傾き0,-100で腕全開,1開位置で動く 2:ZXつばぜり合い)
		public short color_kye_mode;
					
		public int logo_idx;
		/// <summary>
		/// logo_idx and logo_cnt are independent ints, and advancing the counter does not move the
		/// index unless code does so.
		/// </summary>
		public int logo_cnt;

		public int fade_cnt;				//フェードアウト
		public int sync_time;
		public int init_flg;

		/// <summary>
		/// These four longs are not the same fields as srnd_num and srnd2_num above, so writing one
		/// set leaves the other unchanged. In unchecked context their shifts and xors discard bits
		/// past bit 63 without error.
		/// </summary>
		public long srnd_x;					//渦巻きに使ったｘの結果
		public long srnd_y;					//渦巻きに使ったｙの結果
		public long srnd_z;					//渦巻きに使ったｚの結果
		public long srnd_w;					//渦巻きに使ったｗの結果

		public short recordstore_err;			//ダメ元 ダウンロード成功=0 復元OK=0

		public int crc_table_computed;			//XOR処理

		public int gamPhaMem;
		//デバッグ用フェイズ結果記録
		public int debIdx;              // デバッグメニュー構造
		public int debExpFlg;           // 経験値獲得停止フラグ
		public int debSklExpFlg;        // スキル経験値獲得停止フラグ
		public int debBtlFlg;           // 戦闘開始フラグ
		public int debGldNum;           // 強制获得金额
		public int debBsklNum;          // 強制獲得SP
		public int debComIdx;           // 戦闘コマンド表示用
		public int debRituMax;          // デバッグ開始画面人数
		public int debItemMax;          // アイテム最大所持数
		public int debIdxSta;           // デバッグ上下限
		/// <summary>
		/// player_walk_end_flg and player_walk_end_flg_bk further down are separate ints. The saved
		/// copy changes only when it is assigned.
		/// </summary>
		public int player_walk_end_flg;         // デバッグ自動移動終了時のフラグ保存
		public short eveChrCnt;
		public int pshChr;
		/// <summary>
		/// scr_btl_field, keep_btl_field and mem_scr_btl_field are three separate shorts. Copying
		/// one into another copies the number, and later writes to the source do not reach the
		/// copy.
		/// </summary>
		public short scr_btl_field;						//バトル背景切り替えマップ番号
		public short keep_btl_field;						//バトルフィールドで参照する変数(元)
		public short gousei_kekka_item;					//アイテム合成結果
		public short gousei_kingaku;						//合成料金
		public sbyte keep_data_chk_start;				//データ整合性チェックフラグ

		//戦闘関連
		public int btl_pha;							//戦闘シーンフェイズ
		/// <summary>
		/// ret_btl_pha_idx is separate from the ret_btl_pha array near the end of the class. When
		/// it indexes that two-element array, only 0 and 1 are valid.
		/// </summary>
		public int ret_btl_pha_idx;					//戦闘スキル使用時の行動フェイズ保護用
		/// <summary>
		/// These accumulators are int. In the default unchecked context, a sum past 2147483647
		/// wraps to a negative number instead of throwing.
		/// </summary>
		public int btl_get_exp;						//獲得経験貯蔵
		public int btl_get_gold;						//獲得ゴールド貯蔵
		public int btl_get_exp_bonus;					//獲得経験貯蔵(ボーナス)
		public int btl_get_gold_bonus;					//獲得ゴールド貯蔵(ボーナス)
		public int btl_effect;						//戦闘エフェクト用変数
		public int skillIdxSta;						//スキルの取得数減らし
		public int moji_time;                          //バトル内エフェクト中のメッセージ用
		public int dam_ani_time;						//バトルのダメージ値の表示時間
		public int btl_damage_point;					//ダメージ合算
		public int all_damage_point;					//被ダメージ合算
		/// <summary>
		/// The short accumulators accept "+=" without a cast, because compound assignment narrows
		/// back to short implicitly. It wraps silently, so 32000 plus 1000 is stored as -32536.
		/// Writing "x = x + y" instead needs an explicit cast.
		/// </summary>
		public short btl_get_skill_point;				//獲得スキルポイント貯蔵
		public short btl_get_skill_point_bonus;			//獲得スキルポイント貯蔵(ボーナス)
		public short keep_get_sp;						//記録しておいた次職ボーナスの剰余値
		/// <summary>
		/// Several per-enemy arrays further down hold six entries. A count kept here that is used
		/// as a loop bound over them must stay at or below 6, or the loop indexes past the end and
		/// throws.
		/// </summary>
		public short btl_mst_max;						//敵の最大数
		public short Attack_Target;						//ターゲット指定するめっせーじに使う
		public short keep_Target;						//保留にするターゲット
		public short renkei_chr_idx;					//連携攻撃用(味方)
		public short now_turn_chr;						//連携されたものが現在ターンの敵か味方
		public short btl_chr_death;						//戦闘で倒れた仲間ID
		public short btl_ply_death;						//仲間が死んだ時に被せるID
		public short btl_act_stn_time;					//バトルアニメの発生確率
		public short other_flg;							//戦闘終了イベント用固有フラグ
		public short battle_efe_idx;					//バトルエフェクトのIdx
		public short takara_spd;						//宝箱用バトルアイテム台座アイドルアニメ用
		public short takara_item_idx;					//宝箱用台座配置アイテムIdx
		public short takara_item_idx_kp;					//アイテム取得用Idx
		public short loop_exp_point;					//マップループしている時のEXP加算ポイント
		public short rare_percentage_up;				//宝箱レア度アップ用変数
		public short speak_tbl_idx;			//バトル中のチェンジで使用
		public short btl_shouhi_hp;			//アイテムの消費HPを保持
		public short btl_shouhi_ep;			//アイテムの消費EPを保持
		/// <summary>
		/// As a short, a turn count can reach 32767. One more turn, written as ++ or +=, wraps it
		/// to -32768 without any error.
		/// </summary>
		public short btl_all_trun;			//全体のターンカウンタ
		public short advice_str_max;						//アドバイスの登録数
		public short result_ani_time;						//リザルト表示時間
		public short get_bskill_num;						//バトルスキル取得時の配列数
		public short skl_combo_num;						// 通常攻撃最大空中連続技の数値
		public short skl_combo_draw_num;					// 通常攻撃最大空中連続技の描画用変数
		public short skl_combo_draw_num_sub;
		public short keep_use_item_no;						//アイテムロスト用バトルアイテム(品)
		public short keep_use_item_chr;						//アイテムロスト用バトルアイテム(人)
		public short act_chr_idx;							//センタードット基準点位置
		public short dam_req_idx_max;						// ダメージリクエストの最大数
		public short dam_req_idx_max_kp;					// ダメージリクエストの最大数保護用
		public short tag_set_idx_max;						//ダメージ指定用タグセットの最大数
		public short snd_set_idx_max;					//ダメージ指定用効果音再生の最大数
		public short skl_combo_draw_num_max;				// スキル最大値で出る基本発動数保存
		/// <summary>
		/// Counting an sbyte down with -- passes from 0 to -1, keeps going to -128, then wraps to
		/// 127. A countdown that tests == 0 misses its target once it has stepped past it, while a
		/// test of &lt;= 0 still catches it.
		/// </summary>
		public sbyte btl_acm_mov_wait;						//戦闘アクション後の入力受付カウント
		public sbyte keep_atk_wait;							//モード切替前に被せる予約ダメージ
		public sbyte keep_snd_wait;							//モード切替前に被せる効果音予約
		public sbyte keep_act_chr_idx;								//記録中の攻撃者Idx
		public sbyte dam_req_idx;							// ダメージリクエスト
		public sbyte btlaniTime;							//戦闘時のアニメーションカウント
		public sbyte btlaniTime2;							//戦闘時のアニメーションカウント
		public sbyte btlemyTime;							//戦闘時のアニメーションカウント
		public sbyte startbtlaniTime;						//戦闘データ構築初期のアニメーション
		public sbyte btldeathTime;							// 戦闘死亡フラグ
		public sbyte result_wait;							//リザルト表示時の待ち時間
		public sbyte get_item_wait;							//リザルト表示中の渡した装備の流れる配列番号
		public sbyte win_ani_wait;							//アニメーション表示待ち
		public sbyte com_ani_wait;							//コマンド表示待ち
		public sbyte sys_win_tim;							//バトルシステムウインドFrame制御
		public sbyte atk_btl_wait;							//連続攻撃待ち
		public sbyte forward_cnt;							//前方安置位置に移動中
		public sbyte back_cnt;								//後方安置位置に移動中
		public sbyte get_item_cnt;							//戦果置き場からデータを取り出してる最中
		public sbyte area_check;							//センターボタン取得範囲のチェックの挙動用
		public sbyte keep_ev_no;							//予約イベント番号
		public sbyte keep_ev_chr;							//予約イベント対象キャラ
		public sbyte result_phase;							//リザルト表示動作フェイズ
		public sbyte btl_renkei_target;						//味方連携の場合のターゲットを保管
		public sbyte ran_move_tag_tbl_idx;					//ランダムで入るエフェクト配列
		public sbyte ran_move_mode;							//発生パターン番号(0で発動ON)
		public sbyte btl_move_wait;							//戦闘シーケンスの挙動3種用
		public sbyte dam_draw_position;						//ダメージの表示位置に関する変数
		public sbyte double_atk_death_time;					//死亡確定時の追加打撃
		/// <summary>
		/// reflect_cnt and reflect_cnt_keep are independent sbytes, and nothing here keeps the
		/// running count at or below the kept total.
		/// </summary>
		public sbyte reflect_cnt;							//現在消化中のリフレクションの団数を記録
		public sbyte reflect_cnt_keep;						//リフレクションに相当するスキルの団数を記録
		public sbyte atk_dam_late;							//火属性の攻撃後のダメージ遅延時間
		public sbyte sub_win_idx;							//戦果ウィンドウの副変数
		public sbyte kakuri_chr_idx;						//かくれみの使用者を記録
		public sbyte efe_chk_cnt;							//エフェクトのチェックケース数を記録
		public sbyte mov_chk_cnt;							//エフェクトのチェックケース数を記録
		public sbyte btl_warp_flg;							//戦闘退出ローカルマップの移動フラグ
		public sbyte dice_set_num;							//サイコロの目の最大値を設定する
		/// <summary>
		/// These late-payout values are sbyte, so each can carry at most 127 before wrapping.
		/// </summary>
		public sbyte get_exp_late;							//2ターン目に渡す経験値
		public sbyte get_gold_late;							//2ターン目に渡すGOLD
		public sbyte get_exp_late2;							//2ターン目に渡す経験値
		public sbyte get_gold_late2;						//2ターン目に渡すGOLD
		public sbyte tate_fast_tag;							//相手の何人いても手前に来る奴
		public sbyte damage_wait;							//ダメージ表示キープタイムの通常version
		public sbyte keep_bgm_no;							//バトル中に変わったBGMをきおくするよう
		/// <summary>
		/// These floats keep about seven significant digits. A rotation that only ever grows loses
		/// small steps once the value is large; at 16777216f, adding 1f leaves it unchanged.
		/// Wrapping the value with Mathf.Repeat(angle, 360f) keeps it small, so 370 becomes 10.
		/// </summary>
		public float boss_ring_roll_num;					//ボス戦の時にサークルがぐるぐるまわる。①
		public float boss_ring_roll_num2;					//ボス戦の時にサークルがぐるぐるまわる。②
		public sbyte keep_bgm_wait;							//BGM演奏時間保存
		public sbyte sp_win_flg;							//SP値が１００％になってその後０ポイントに
		public sbyte bcombo_num_max;						// B連携の最終回数を保存
		public sbyte bcombo_num_idx;						//カウント処理のみ
		public sbyte rand_inori_no;							// リーディングダークネスののではるんの確率を決める(0:0% 1:85% 2:55% 3:25% 4:0%)
		public sbyte livera_draw_idx;						//リビラの特大スベェ
		public sbyte livera_chr_idx;						//リビラ者
		public sbyte takara_num;							//表示する宝箱は何こ？
		public sbyte takara_op_ani_wait;					//開く時の時間
		public sbyte tag_area_draw_wait;					//ダメージ直後の効果用

		//戦闘フラグ
		public bool yell_chr_del_flg;						//助けを呼んだオオカミを消す用  
		public bool drain_cam_set_flg;						//ドレインソング用
		public bool fa_tuika_dam_flg;						//プレミアム通常攻撃追加効果のセット
		public bool btl_sp_up_flg;							//コードユニテット持ち用
		public bool btl_gold_up_flg;						//コードユニテット持ち用
		public bool btl_exp_up_flg;							//コードユニテット持ち用
		public bool emy_wlong_flg;							//敵吹き飛ばない
		public bool takara_op_end;							//戦の台座アニメ終了
		public bool skl_combo_num_flg;						// 通常攻撃用総発動数調節フラグ
		public bool attack_hit_flg;							// 攻撃が当たっていたらTrue(0.ダメージ無効去り 1.ミラーや無効 2.回康を取る)
		/// <summary>
		/// btl_end_flg and battle_end_flg are two separate bools. Setting one leaves the other
		/// false, and a reader must test the one its writer sets.
		/// </summary>
		public bool btl_end_flg;							//戦闘終了
		public bool back_draw;								//戦闘背景画像を思い出す位置に調整
		public bool ncall_flg;								//エネミーコールフラグ
		public bool effect_draw_end;						//ダメージエフェクトの終了
		public bool btl_menu_flg;							//戦闘時システム画面表示中
		public bool btl_esc_flg;							//戦闘逃げモーション
		public bool btl_all_esc_flg;						//戦闘全員逃げ
		public bool draw_dam_num_chk;						//文字表示を重複排除よう
		public bool battle_flg;								//戦闘中はTrue
		public bool jskl_set_flg;							//戦闘中にジョブスキルの習得確認済みならTrue
		/// <summary>
		/// btl_auto_flg, btl_auto_flg_chg_chk_flg and btl_auto_chg_flg are independent bools. To
		/// notice a switch of the auto flag, the current value must be compared with a remembered
		/// one, and each of these changes only when written.
		/// </summary>
		public bool btl_auto_flg;							// オート戦闘フラグ
		public bool btl_auto_flg_chg_chk_flg;				//オート戦闘(切り替わりを検知)
		public bool battle_end_flg;							//戦闘終了フラグ
		public bool btl_auto_chg_flg;
		public bool chr_move_flg;							//戦闘描画に必要な情報ロード完了フラグ
		public bool flash_req_flg;							//反転描画中
		public bool btl_ranaway_flg;						//敵の逃げ失敗したフラグ
		public bool result_start_flg;						//勝利表示直後のフラグ
		public bool kaiwa_flg;								//会話フラグ
		public bool inferno_flg;							//死の宣告(ソードフォーメーション用)
		public bool draw_name_flg;							//ソキエル用
		public bool skill_end_keep_flg;						//スキル使用後のターン保留のため
		public bool rengeki_flg;							//ターン単独フラグ（戦闘切り上げの対応）
		public bool esc_win_flg;							//バトル終了時(逃走勝ち)
		public bool death_set_flg;							//死亡セットフラグ
		public bool kakure_end_flg;							//かくれ終了フラグ
		public bool emy_attack_flg;							//敵が攻撃予約してる時だけTrue
		public bool non_act_flg;							//スキル外の表示拡張用
		public bool mahi_sleep_flg;							//戦闘中にマヒか眠り
		public bool sensei_flg;								//戦闘中先制フラグ
		public bool fuiuchi_flg;							//戦闘中不意打ちフラグ
		public bool boss_cam_flg;							//ボスカメラを搬入するかどうか
		public bool dam_limit_flg;							//戦闘でダメージ1を保障フラグ
		public bool kabau_flg;								//かばう特技用
		public bool dam_ref_flg;							//戦闘終了時に一部スキルのカウンタをやめる用
		/// <summary>
		/// atk_auto_flg is a different field from btl_auto_flg above, so turning one on leaves the
		/// other as it was.
		/// </summary>
		public bool atk_auto_flg;							//戦闘の自動モードのON OFF
		public bool action_two_flg;							//2回攻撃フラグ
		public bool heel_flg;								//回復してたらTrue
		public bool kakuri_chk_flg;							//戦闘終了時に、なぜか防がれた時のスキル
		public bool ran_dam_flg;							//ランダム属性攻撃
		public bool nor_atk_heel_flg;						//通常攻撃の後半が回復して全体に出る
		public bool tag_set_flg;							//点滅中に返事をしたら、ダメージが出る時だけTrue
		public bool win_ret_ani_flg;						//勝利直後戻らないアニメーション
		public bool nakama_kougeki_flg;						//仲間の攻撃に含まれるか？
		public bool btl_result_flg;							//戦闘終了時リザルト用システムウィンドウ
		public bool res_bonus_end_flg;						//ボーナス反応処理の終了
		public bool act_chr_flg;							//残りHPで対象者の強化が変わるの）
		public bool bcombo_ply_flg;							//B連携の場合
		public bool hoshoku_flg;							//捕食フラグ
		public bool semi_auto_flg;							//オートコンフューズ対応
		/// <summary>
		/// repeat_flg and repeat_end_flg are independent bools, so the last-turn flag can be true
		/// while repeat_flg is false unless writers keep them in step.
		/// </summary>
		public bool repeat_flg;								//リピート状態の時にTrue
		public bool repeat_end_flg;							//リピート状態ラストターンの時True
		public bool trust_skill_flg;						//信用シグルド専用オートモード
		public bool she_hit_flg;							//チェンジオブシェード被弾フラグ
		public bool she_miss_flg;							//チェンジオブシェードミスフラグ
		public bool jyogai_flg;								//連続チェンジ判定
		public bool zenmetu_flg;							//コレット専用タグ
		public bool subsuteyu_flg;							//29のスベユ専用（10%以下の時、即死率70％）
		public bool skill_execute_flg;						//一部スキルの実行を阻害
		public bool skill_eisyou_flg;						//一部スキル専用の是非
		public bool non_pos_reset_flg;						//ダメージで戻らない用
		public bool auto_lock_flg;							//オートでセンターCPを出させない用
		public bool btl_main_loop_flg;						//バトル描画専用ループ
		public bool skill_dam_up_flg;						//バンデット専用
		public bool atk_critical_flg;						//クリティカル専用ダメージ
		public bool repeat_cancel_flg;						//定期行動キャンセル
		/// <summary>
		/// When steal_msg_idx selects from the six-entry steal_msg array further down, only 0 to 5
		/// are valid. Those strings start as null until they are filled.
		/// </summary>
		public sbyte steal_msg_idx;							//スティール成功時の表示メッセージ
		public sbyte steal_msg_draw_idx;					//スティール成功時のメッセージ0<wait<2<time
		public bool steal_msg_flg;							//スティール成功時のフラグTrueで表示
		public sbyte btl_retry_flg;							// リトライフラグ

		/// <summary>
		/// An average taken with integer division truncates toward zero. Levels 10, 11, 12 and 14
		/// sum to 47, and 47 / 4 gives 11. The int quotient needs a cast to be stored in this
		/// short.
		/// </summary>
		public short ply_lv_ave;
		public sbyte skill_exec_pha;						//2526連携スキルで使用
		public short dam_ref_cnt;							//通算のカウンタ
		public short btl_jinkei_type;						//戦闘陣形
		public short btl_item_show_flg;						//敵が所持してるアイテムを表示してみるテスト
		public short result_skill_get_time;						//スキル獲得中の設置時間
		public short btl_turn_cnt;							//戦闘オートスキルに使うターン管理変数
		public sbyte senjyutu_efe_draw_flg;					//戦術のシールドのエフェクトフラグ
		/// <summary>
		/// The starting value of 99 in the comment is not applied by this class. A new instance
		/// holds 0 here until a writer sets it.
		/// </summary>
		public short command_ini_wait_time;					//インフェルノ（初期値99 上限100）
		public int btl_damage_sp_point;						//与ダメ合算SP貯蔵
		public bool death_fast_flg;							//死亡時金額がおんなじ時
		public short ncall_idx;								//エネミーコール用
		public short bikubiku_flg;							//びくびくモーション
		public bool tokkou_flg;								//バトル特攻
		public short tokkou_call_idx;							//バトル特攻回数記録
		public short tokkou_skill_no;							//バトル特攻回数記録
		public short tokkou_escape_per;							//バトル特攻回数記録
		public int btl_moji_flg;							//バトルメッセージ
		public int btl_com_dat;								//センターコマンド用
		/// <summary>
		/// This holds a Unity GameObject reference and is null until assigned. Unity overrides ==
		/// for destroyed objects, so after Destroy the field compares equal to null while still
		/// holding a reference. The ?. and ?? operators bypass that override and do not treat it as
		/// null.
		/// </summary>
		public GameObject lboss_gokou_id;						// ラストボス出囃子
		public short use_zoku_max;							//仲間の属性体数
		public bool skl_effect_on;							//スキル連発したら、描画長めに
		public sbyte ambient_light_chg_tim;					//ターン変わるたびに背景を揺らすように
		public short yell_skill2;							//助けを呼ぶ時専用
		public short yell_skill3;							//助けを呼ぶ時専用
		public short yell_tag2;							//助けを呼ぶ時専用
		public short yell_tag3;							//助けを呼ぶ時専用
		public short yell_tag_keep;							//助けを呼ぶ時専用
		/// <summary>
		/// These totals are shorts stored apart from the arrays they describe. Many enemy tables
		/// further down have 6 entries and character tables have 12, so a total used as an index
		/// bound must not exceed the array it walks.
		/// </summary>
		public short btl_emy_max;							//敵の総数
		public short btl_chr_max;							//全キャラ数
		public sbyte senjyutu_cancel_flg;					//戦術カウンタ一日１回制限
		public bool atk_tuigeki_flg;						//連続攻撃
		public sbyte keep_tuigeki_idx;						//連続攻撃
		public sbyte top_tag_idx;							//人型判定用
		public sbyte dam_req_num;							// ダメージリクエストID
		public bool btl_efe_cam_roll_flg;					// カメラロール使う人
		public short btl_in_voi_idx;						//ボス戦直前の声
		public sbyte btl_voi_road_idx;
		public sbyte btl_voi_road_idx2;
		public sbyte btl_voi_boss_idx;
		public short btl_voi_boss_no;
		public bool btl_in_voi_req_flg;						//クリティカル専用ダメージ
		public sbyte fast_emy_num;							//確定先制持ち
		public short btl_counter_use_idx;					//タゲ完全固定キャラの特定
		public int btl_emy_sum_damage;						//敵攻撃に与えたダメージ記録
		public short btl_act_chr_idx;						//味方攻撃の使用者
		public short btl_skill_idx_bak;						//戦闘中のレジストに使うスキル記録
		/// <summary>
		/// Both log strings start as null. Each append made with += creates a new string, and the
		/// first one starts from the null value without throwing.
		/// </summary>
		public string btl_msg_log_tbl;						//BG文字ログ
		public string btl_msg_log_tbl2;						//BG文字色
		public int btl_shouhi_agp_num;						//攻撃スキル消費倍率用
		public short btl_msg_log_time;						//BG文字ログ記録時間
		public short btl_msg_log_time2;					//BG文字ログ経過時間
		public bool btl_skl_msg_flg;						//ダメージログに変わる文字列
		public bool half_dam_hit_flg;						//戦闘HSモード、被弾1と3を消す
		public bool rand_dam_req_flg;						//ランダム属性の最終ダメージが大きいと、他のダメージを0に
		/// <summary>
		/// big_emy_flg, big_emy_flg2 and middle_emy_flg are independent bools, and nothing here
		/// makes them exclusive. An enemy above every threshold can have all three set, so the
		/// order a reader tests them in decides which one applies.
		/// </summary>
		public bool big_emy_flg;							//HP 68万以上の敵
		public bool big_emy_flg2;							//HP 23万以上の敵
		public bool kp_big_emy_flg;							//HP 決定役倒せない
		public bool middle_emy_flg;							//HP 10万以上の敵
		public bool btl_in_boss_voi_flg;					//戦闘中2戦目の声同時発生できない用
		public bool atk_rot_req_flg;						//ダメージリクエスト時にキャラの向き変えない
		public sbyte btl_start_mov_wait;					// レベルアップの処理
		public sbyte btl_com_roll;							// レベルアップの処理
		public sbyte btl_com_roll_time;						// レベルアップの処理
		public int btl_keep_sp;								//攻撃時にSP値を保存
		public int ref_dam_pt;								//反射で跳ね返ってきたダメージを記録
		public int move_chr_cnt;							//戦闘中NPCの移動処理を止めたき時
		public int move_act_flg;							//行動中かどうか
		public int move_lop_chr;							//ループ動作
		public int move_aft_eve;							//行動後の状態
		public int npc_eve_req;								//イベント記録


		/// <summary>
		/// time_stop_flg is an sbyte, while the idx and max values are shorts. Comparing them
		/// widens both sides to int, so time_stop_idx &lt; time_stop_idx_max works without a cast.
		/// </summary>
		public sbyte time_stop_flg;		//達人の手
		public short time_stop_idx;		//達人の手・ターン用
		public short time_stop_idx_max;	//達人の手・上限用
		public short tag_cur_pos_max;	//センタードット上の縦最大幅

		//パーティーモードで使用
		public short turn_command_pha;
		public short turn_command_idx;
		public short turn_stat_chk_cnt;
		public short turn_command_ret_flg;
		public short turn_end_flg;
		/// <summary>
		/// gcam_angle and gcam_angle_add are floats. Adding the step every frame lets the angle
		/// grow without bound. Mathf.Repeat(gcam_angle, 360f) keeps a degree angle in 0 to 360, so
		/// 370 becomes 10, which also keeps float precision from drifting.
		/// </summary>
		public float gcam_angle;					//パーティー戦でのゲームキャラカメラ値
		public float gcam_angle_add;			// 〃
		public int btl_gcam_type;			// パーティーモードの視点を切り替える
		public bool btl_start_mov;			// パーティーモードでセンターマーク右回転終了

		//獲得ゴールド数値保護用
		public short bk_HenMsgGamNum;
		public short btl_dth_chr;						//ゲームオーバー時に死んだキャラ
		public int btl_eve_jmp_label;
		public short scr_btl_wait_idx;
		public short btl_act_ring_ico;					//行動リングアイコン
		public short scr_btl_sakusen_lock;				//作戦行動ロック
		public short btl_skl_use_select;				//使用スキルを選択してる最中だけ
		/// <summary>
		/// These are plain ints with no tie to any character table. A value used as a character
		/// index must be checked against that table's length before use.
		/// </summary>
		public int btl_chr_no_death;					//死なない人
		public int btl_chr_one_death;					//死なない人オブジェクト用
		public short btl_tut_flg;
		/// <summary>
		/// Test each bit with a mask. A value of 3 has both bit0 and bit1 set, 2 has only bit1, and
		/// (btl_last_flg &amp; 1) != 0 checks bit0. The short widens to int for the &amp;
		/// operation.
		/// </summary>
		public short btl_last_flg;										// bit0:戦闘中にカットインを入れる用 bit1:最後の戦闘用専用異常無効
		public int btl_end_chr;											// 最終戦闘で指定キャラを即死させる
		public short btl_eve_target;									// 戦闘中イベントに、決まりきってないキャラのターゲット入れる
		public int btl_menu_sel_chr;									// メニューの対象
		public short unipar_tenmetu_flg;                                //主砲反撃で使用
		public short unipar_tenmetu_cnt;                                //海賊討伐ユニパルへの点滅
		public short gpst_disp_flg;				// ゲームプレイングサービス対応
		public sbyte que_irekae_lock;			// 戦闘中の装備入れ変えを制限する
		public sbyte efe_tame_lock;				// 溜め状態を安定させる
		public short btl_toki_end_ok;			// たった今、戦闘終了フラグを判定した人を指定しとく

		//戦闘再開用
		public short btl_skl_exe_sel;						//コマンド選択 特技選択状態
		/// <summary>
		/// The bk_ copies are values, not links. After a restore they hold whatever was saved last,
		/// and writes to btl_act_ring_ico or btl_skl_use_select in between do not reach them.
		/// </summary>
		public short bk_btl_act_ring_ico;				//行動リングアイコン（再開時用）
		public short bk_btl_skl_use_select;				//使用スキルを選択してる最中だけ（再開時用））;

		/// <summary>
		/// The previous-position pair only means something if it is copied before the current
		/// position changes in a frame. Copying after the move makes old and new equal, and the
		/// step, for example 11 - 10 = 1, reads as 0.
		/// </summary>
		public short ply_old_x;				//1つ前のプレイヤーx座標
		public short ply_old_y;				//1つ前のプレイヤーy座標
		
		//エンカウント線ちょい太さ
		public int draw_chr_line;
		public int mag_atk_cnt;              // 魔法攻撃からできる限界数
		public int cptDrw;
		public short msgFlg;						//メッセージ1:ローカル、2：ワールド、3：シールド(オーブ)描画

		public int selMnu;				// メインメニュー
		public int selItm;				// アイテムメニュー
		public int selUse;				// 選択した道具(アイテムメニュー)
		public int selSys;				// サブメニュー
		public int selAsk;				// サブメニューを選んだ時に何処になってるか
		public int selBtl;				// 戦闘シーンの選択位置
		public int selBtlBk;			// 戦闘シーンの選択位置保存
		public int selEqu;				// 装備用メニュー
		public int selOdr;				//スキルの並び変え
		public int selSubMnu;           //スキルメニューの下のコマンド
		public int selGrp;              // 使用したい人	
		public short sub_menu_flg;					//サブコマンドメニュー
		//ドラクエ風用
		public short map_ply_x;				// マップでの主人公の位置座標
		public short map_ply_y;				// マップでの主人公の位置座標
		public short map_ship_x;			// マップでの船の位置座標
		public short map_ship_y;			// マップでの船の位置座標
		public short map_airship_x;			// マップでの主人公の位置座標
		public short map_airship_y;			// マップでの主人公の位置座標
		public short map_rikka_x;			//大陸移動用マップ番号保存(通信対戦)
		public short map_rikka_y;
		public sbyte map_jump_flg;		// マップ切り替え特技用フラグ
		/// <summary>
		/// This int map scale is separate from the float map_scale_f and map_scale_f2 further down;
		/// writing one does not change the others.
		/// </summary>
		public int map_scale;			// マップ拡大率
		public sbyte title_jump;		//タイトルに戻るとき用
		public sbyte btl_jump;			//Botoにとどく便り跳び出する用
		public sbyte menu_act_time;		//メニュー開いてる間は戦闘開始しない用
		// シェードカットシーンで基本セーブ禁止してる用の解禁用
		public sbyte scut_save_flg;
		/// <summary>
		/// The bup arrays near the end of the class have three entries each. A count kept here that
		/// indexes them must stay in 0 to 2 for reads and at most 3 as a loop bound.
		/// </summary>
		public short bup_active_num;	//ブートしたNPC個数を記録しておく
		public sbyte face_type;		//表情変更（未解決）
		public sbyte mouth_type;		//リップシンク
		public sbyte tere_type;		//照れ記録
		public int tboxIdx;			//宝箱用
		public int map_tbox_idx;	//前進マス？保存
		/// <summary>
		/// itemIdx, itemIdxKeep and itemIdxBk are separate ints, as are their Sta partners. Saving
		/// into the Keep or Bk pair copies the numbers once, and a restore brings back only what
		/// was saved.
		/// </summary>
		public int itemIdx;			//道具選択用(上から何個目か)
		public int itemIdxSta;		//道具選択用(上何個消したか)
		public sbyte item_csr_mode;		//アイテム選択カーソルの処理分け
		public int itemIdxKeep;			//道具選択用(上から何個目か)
		public int itemIdxStaKeep;		//道具選択用(上何個消したか)
		public int itemIdxBk;			//道具選択用(上から何個目か)
		public int itemIdxStaBk;		//道具選択用(上何個消したか)
		public sbyte item_use_mode;		//戦闘状態中にアイテムを使う（協力技）
		public short use_item_num;		//使用品	
		public short use_item_chr;		//使用者	
		public short use_item_wait_cnt;		//時間経過とアイテムメッセージ消し
		public sbyte item_show_mode;		//バトル中のアイテム表示	

		/// <summary>
		/// player_max is an sbyte, so it counts at most 127. Several per-player arrays further down
		/// hold only 4 or 12 entries, which limits the valid index range far more tightly.
		/// </summary>
		public sbyte player_max;			// プレイヤー最大値

		// 選択したしてない
		public short selCurPos;					//ポインタ位置
		public short selCurSubPos;				//サブポインタ位置
		public short selPos;                       //選択位置（orig）
		public short selSubPos;                    //サブ選択位置（orig）

		public int eve_chr_num;			//マップイベント用人数
		public short air_ship_ofy;		//飛空艇表示オフセット
		public sbyte air_ship_addy;		//飛空艇表示オフセット
		public sbyte movKey;				//移動のキー記録
		public sbyte magTrg;				//アプリから入る初期設定

		public sbyte iniMesFlg;			//スキル複数行メッセージ用
		public int ply_atr_now_eve;	// 地形の上のイベントナンバー保存
		public bool ply_atr_now_eve_set_flg;	// 特定無視フラグ

		/// <summary>
		/// last_cur_col keeps a cursor color only when cur_col is copied into it. After that,
		/// changes to cur_col leave the saved color intact, which lets a later write restore it.
		/// </summary>
		public int cur_col;		// カーソルの色
		public int last_cur_col;	// カーソルの色(保存用)

		//カットシーンにいる仲間になる人専用
		public sbyte kaiwa_sel_flg; //カットシーンの会話用
		/// <summary>
		/// Adding a short speed to this int timer widens the short, so kaiwa_time += kaiwa_time_add
		/// needs no cast. An add value of 0, the default, never advances the timer.
		/// </summary>
		public int kaiwa_time;                  // カットシーンの会話のオート送り
		public short kaiwa_time_add;                // カットシーンの会話のオート送りの速度

		//行動選択用
		public sbyte show_stat_sel;       // パーティメンバー選択 1:味方 0 :敵
		public sbyte show_chr;			//メンバー選択番号
		public sbyte show_skill_flg;		//1なら技リスト表示
		public sbyte show_chr_sel;		//選択位置
		public sbyte show_equ_sel;		//装備場所決定
		public sbyte show_quest;		//クエスト情報確認
		public sbyte show_item_sel;		//アイテム選択
		public sbyte show_quest_sel;		//クエスト情報内部
		public sbyte command_sel_flg;		//戦闘用コマンドは選択待機中は何もいらない
		public sbyte item_chg_flg;		//交換としてだけ使う時

		public sbyte keep_mon_idx;		//クイック擬態用フラグ確認
		public short item_chg_sel;

		//☆ワールドで使う人
		public sbyte name_win_idx;		// ウインド番号
		public sbyte name_win_cod;		// 見方変更

		//プロモ版だけ
		public int worp_chr_idx;			//出現しているキャラの数
		/// <summary>
		/// Each count has a previous-value partner. Comparing worp_chr_idx with worp_chr_cnt shows
		/// whether the number changed only if the previous value is stored after that comparison in
		/// each pass.
		/// </summary>
		public int worp_chr_cnt;			//出現しているキャラの数(前回)
		public int worp_hit_idx;			//主人公がキャラに接触をするようになり
		public sbyte worp_snd_flg;			//ワープ中
		public int mst_chr_idx;			//敵キャラの数
		public int mst_chr_cnt;			//敵キャラの数(前回)
		public int obj_chr_idx;			//オブジェキャラの数
		public int obj_chr_cnt;			//オブジェキャラの数(前回)

		public short jinkei_sel;		// 陣形選択（地図の開放数）01 陣形02
		public int zukan_hp;			// GETしたキャラのHP
		public int zukan_mp;			// GETしたキャラのMP
		public int zukan_gold;		// GETしたキャラのGOLD
		public int zukan_mst_wh;		// GETしたキャラの大きさ横
		public int zukan_mst_ht;		// GETしたキャラの大きさ縦
		public short zukan_weak;		// GETしたキャラの耐性
		public short zukan_item;		// GETしたキャラのアイテム
		public short zukan_rare;		// GETしたキャラの希少価値
		public short now_turn_death;	// ターン死判定フラグ
		public bool kibako_set_flg;	// サムウォルツの金庫
		public bool kibako_open_flg;	// サムウォルツの金庫の開けかた
		public sbyte kibako_idx;
		public bool ev_atk_flg;		// slwでイベント戦闘始める用
		public int zukan_emy_no;

		public sbyte map_half_poly_flg;	// マップ半透明
		public int map_half_poly_col;	// マップ半透過色

		/// <summary>
		/// As an sbyte this flag can hold more values than the 1 and 2 its comment describes. A
		/// reader that switches on it must decide what other values do.
		/// </summary>
		public sbyte encounter_init_flg; //  1 : 0 すべてのエンカウントの初期化（メニューアイテムからすぐに起動は戻らない） 2：Plのエンカウントのカウントの初期化

		public sbyte niku_reset_cancel_flg;

		public short hitX;
		public short hitY;
		public int item_chk_cnt;	// くさのかさ等
		/// <summary>
		/// view_x, view_y and their object partners are ints separate from scr_x and scr_y above,
		/// and nothing here links them.
		/// </summary>
		public int view_x;			// マップスクロールでモベヤを基準にしない
		public int view_y;
		public int view_object_x;	// オブジェクト分類
		public int view_object_y;
		public int view_spd;

		public short map_name_x;		// ダイアログマップ名x
		public short map_name_x2;	// ダイアログマップ名x
		public short map_name_y;	// ダイアログマップ名y
		public int map_disp_col;			// ダイアログマップ名色
		public short map_disp_col_time;	// ダイアログマップ名色
		public short map_name_pos_x;		// ダイアログマップ発生位置(stat板)
		public short map_name_pos_x2;	// ダイアログマップ発生位置(stat板)
		public int map_name_idx;		// ダイアログマップ名決定配列
					   
		public sbyte map_name_pha;		// ダイアログマップ名出力フェイズ
		public sbyte map_name_cnt;		// ダイアログマップ名移動カウント
		public sbyte map_name_cancel;	// ダイアログマップ名キャンセル
		public short map_name_width;		// 半井ッド

		/// <summary>
		/// makFlgCnt is a short, while the makFlgIdx array further down has 115 slots. A count used
		/// to append into that array must stay below 115, or the next write throws
		/// IndexOutOfRangeException.
		/// </summary>
		public short makFlgCnt;
		public int makWorpCnt;
		public int makMstCnt;
		public int makObjCnt;
		public int makMedalCnt;
		public int chkChrHit;		
		public int makParCnt;
		public bool chrMakChk;		
		public bool mov_next_chk;		
		public bool mov_next_flg;		

		public int set_par_flg;	
		public sbyte chr_mov_flg;			//キャラ移動用フラグ
		public sbyte chr_mov_num;			//キャラ移動用番号
		public sbyte chr_mov_cod;			//キャラ移動用番号
		public sbyte chr_mov_ply;			//キャラ移動用に止まるかどうか
		public sbyte chr_mov_spd;			//キャラ移動用スピード
		public short chr_mov_dis;			//キャラ移動用距離
		public int chr_mov_idx;			//キャラ移動用ルート選択番号
		public bool q_save_flg;			//マスターが許可したセーブは1回のみ
		public short q_active;			//Iセーブアクティブ情報
		public short q_active2;		//Iセーブアクティブ情報
		public sbyte q_selAsk;			//共通質問

		// 通信用渦処理用と毒壷処理用
		public bool skill_act_flg;	// マスター側が入ってこない用

		//script関係
		public short mem_scr_btl_field;			//スクリプトでバトルフィールドを変えた時の為の保存

		//マルチシナリオ
		public int scr_idx;			// スクリプトIndex
		/// <summary>
		/// scr_idx and scr_idxw are independent ints. Moving one position in the script data does
		/// not move the other, and either can be restored only from a copy saved earlier.
		/// </summary>
		public int scr_idxw;					//マップ専用
		public int scr_msg_idx;   //マッハクーデレルのIdx
		public int scr_msg_idx_mem;				// マルチスクリプト内でマップを戻した際に前回の読込場所を記録
		public int scr_msg_line;					// メッセージの行数
		public int scr_msg_wait_cnt;
		/// <summary>
		/// scr_msg_wait, old_scr_msg_wait and scr_msg_spd are separate ints. A per-character delay
		/// of 0, the default, means no wait unless a writer sets one.
		/// </summary>
		public int scr_msg_wait;				// 1文字表示する時間
		public int old_scr_msg_wait;				// 1文字前に止まった時間
		public int scr_msg_spd;					// 1文字表示する時間
		public int scr_msg_x;					// メッセージ描画位置x
		public int scr_msg_y;					// メッセージ描画位置y
		public int ret_cnt;					// マルチシナリオ戻り処理
		public short uin_cnt;				//うん●フィーバータイムカウンタ
		public short uin_cnt_max;			//フィーバー上限
		public short uin_sindo;				//フィーバー地震数
		public short uin_cnt_copy;			//ストップがかかった時に残り時間を保存しておく用
		public short sel_idx;				//選択肢処理

		public short cur_center_flg;	//中央寄せ癖
		public short cur_msg_len;		//何文字まで出力するか
		public int scr_now_chk_msg;			// 今チェックしてる番号
		public int can_idx;					//キャンセル番号
		public int sel_cnt;					//選択肢数
		/// <summary>
		/// rnd_line_sta and rnd_line_end are separate ints. If a line is drawn between them with
		/// UnityEngine.Random.Range(sta, end) or System.Random.Next(sta, end), the upper bound is
		/// excluded in both, so a range of 3 to 6 yields 3, 4 or 5.
		/// </summary>
		public int rnd_line_sta;  //ランダム発動
		public int rnd_line_end;							//ページ単位で発生する先頭行と最終行を記録
		public int rnd_idx;								//ランダムの乱数処理全部を記録
		/* mes_flg_cnt 比較フラグ単位
		 * mes_flg_bit ビット単位の記録変数
		 * mes_hen_cnt 変更単位
		 * mes_hen_bit ビット単位の記録変数
		 * mes_befe_cnt 比較の右側数値単位
		 * mes_befe_bit ビット単位の記録変数
		 */
		public int mes_flg_cnt;
		/// <summary>
		/// mes_flg_bit and its sibling _bit fields are int, so each holds 32 one-bit flags. C# uses
		/// only the low five bits of an int shift count, so 1 &lt;&lt; 33 equals 1 &lt;&lt; 1,
		/// which is 2. A bit number of 32 or more therefore lands silently on a low bit.
		/// </summary>
		public int mes_flg_bit;
		public int mes_hen_cnt;
		public int mes_hen_bit;
		public int mes_befe_cnt;
		public int mes_befe_bit;
		public int mes_fuki_cnt;
		public int mes_fuki_bit;
		public int mes_worp_flg;
		public sbyte mes_vib_flg;
		public sbyte mes_gold_flg;
		public sbyte mes_medal_flg;
		public sbyte mes_kakin_point_flg;
		public short scr_snd_req_flg;		// 音一回再生用フラグ保存場所
		public short scr_bgm_req_flg;		// BGM一回再生用フラグ保存場所
		public short scr_voice_req_flg;	// 声一回再生用フラグ保存場所
		/* 処理ファンクション専用
		 * 
		 * 	scr_msg_nullで初期化しないとマルチシナリオがバグる
		 * 	scr_msg_setでファンクションとして、アイテムなどが特定条件でセットされている間
		 * 	scr_msg_clrでそのフラグを開放して、ファンクションから抜ける処理
		 * 	セット中はメッセージ送りで表示されない（スクリプト制御的な処理）
		 */
		public int msg_null_flg;					// ファンクション初期化
		/// <summary>
		/// Each set or clear flag has an int counter partner further down. The flag and its counter
		/// change only when each is written, so one can be nonzero while the other is 0.
		/// </summary>
		public int item_set_flg;					// アイテムセットフラグ
		public int item_clr_flg;					// アイテム解除フラグ
		public int top_msg_set_flg;				// 真上にメッセージ表示フラグ
		public int tefe_set_flg;					// 手前にメッセージ表示フラグ
		public int item_set_cnt;					// アイテムセットフラグ（カウンタ）
		public int item_clr_cnt;					// アイテム解除フラグ（カウンタ）
		public int top_msg_set_cnt;				// 真上にメッセージ表示フラグ（カウンタ）
		public int tefe_set_cnt;					// 手前にメッセージ表示フラグ（カウンタ）
		public sbyte tefe_lock_cnt;		// 手前リセット
		public sbyte fairy_end_flg;		// 妖精鍵専用修正
		public sbyte yad_plate_flg;		// やどりぎの実用プレート
		public sbyte top_msg_tbl_cnt;		// 真上メッセージの配列記録
		public sbyte top_msg_flg;					// 真上にメッセージ描画する奴ら
		public sbyte top_msg_id;					// 真上にメッセージ描画する奴ら

		/* ０のHNUMの場合
		 * 先頭から0を3桁まで補完する｜｜５桁以下を強引に右詰めで記載する
		 */
		public int str_num_idx;					//数値表示用パラメーターがさっき入ったNUMアドレスの記憶
		public int str_num_dec;					//数値表示用パラメーターがさっき入ったNUMアドレスの記憶
		public int str_num_car;					//桁の記録
		/// <summary>
		/// This char starts as '\0' until a terminator character is stored.
		/// </summary>
		public char str_end_cod;					//真上メッセージ情報終了時に"が入る位置
		/// <summary>
		/// msg_jmp_flg is an sbyte, and the label, map, position and direction saved with it are
		/// ints. A pending jump needs all of them written before the flag is read, or it runs with
		/// stale values from the last jump.
		/// </summary>
		public sbyte msg_jmp_flg;					// 別マップスクリプトへの移動するイベントを読んだ時
		public int msg_jmp_lavel;					// ジャンプすると決まった時のラベル番号記録
		public int msg_jmp_map;					// 移動するマップ番号記録
		public int msg_jmp_x;						// 移動するマップ番号記録
		public int msg_jmp_y;						// 移動するマップ番号記録
		public int msg_jmp_muki;					// 移動するマップ番号記録
		public string msg_cmd_str;				// コマンドで出たセリフ記録

		/// <summary>
		/// When msg_num_cnt indexes the three-entry msg_num array further down, only 0 to 2 are
		/// valid.
		/// </summary>
		public int msg_num_cnt;					//数値変換メッセージ記録
		public int msg_if_jmp_cnt;				// ビットを数えたジャンプ条件
		public int msg_if_jyoken;					// ビットを数えたジャンプ条件
		public int map_msg_eve;					//マップを離れた4フレーム後にダイアログ音入ってくる用

		//派生定義用singleの埋め込み入り
		public int scr_msg_cnt_max;				//スクリプトの文字数のカウント
		/// <summary>
		/// bk_scr_msg_put_cnt is a value copy. Saving and later restoring brings back the base
		/// position as it was at the time of saving.
		/// </summary>
		public int scr_msg_put_cnt;				//y座標のベース値
		public int bk_scr_msg_put_cnt;			// 座標のベース値
		public int scr_msg_cnt_add;				// 1度再定義したら加算するパターン
		public int scr_msg_disp_up_flg;			//ダイアログボックスを持ち上げる
		public sbyte scr_msg_up_flg;					//持ち上げるかどうか
		public sbyte scr_msg_win_put_flg;				// ウィンドウを隆起処理
		public sbyte scr_msg_shop_msg_flg;				// ショップメッセージのように降りてくる
		public sbyte mes_clear_save_flg;				// システムセーブ記録するかどうか
		public sbyte scr_msg_fuki_cancel_flg;				//吹き出しキャンセル
		public short scr_msg_fuki_pos_x;			// 左右フキダシ位置保存

		public sbyte scr_yad_flg;			// やどりぎの実
		public sbyte scr_tp_add_flg;			//TPが１なら変数指定

		//コマンド取得
		public int get_w;
		public int get_w2;
		public int get_lidx;
		/// <summary>
		/// get_cmd starts as null. Calling a string method on it, such as Equals or StartsWith,
		/// before it is set throws NullReferenceException, while the static string.Equals(a, b)
		/// accepts null.
		/// </summary>
		public string get_cmd;
		public int get_dat;

		public int item_col_idx2;			//道具箱カーソル位置
		public int item_col_idx;				//道具箱カーソル位置

		public sbyte shop_mode;			//カーソルを出してるところ
		public sbyte shop_sel_flg;			//カーソル処理待ち用
		public sbyte shop_sel_wait;			//カーソル処理待ち用

		/// <summary>
		/// menu_csr and menu_idx_start are independent ints. If the visible row count is n, a
		/// cursor that stays in view satisfies menu_idx_start &lt;= menu_csr &lt; menu_idx_start +
		/// n, and nothing here enforces that.
		/// </summary>
		public int menu_csr;				//サブ（メイン）メニューのカーソル位置保存用
		public int menu_idx_start;		//サブ（メイン）メニューの最初に表示してる行数（0位置対応）

		public short mnuMax;
		public int next_control_free;

		public bool linesrotor_flg;			// ダミー

		//共通キャラMAP処理
		public short efe_mov_ani_Fx;
		/// <summary>
		/// These animation coordinates are shorts, so arithmetic on them runs in int. An
		/// interpolated point stored back needs a cast, and anything outside -32768 to 32767 wraps.
		/// </summary>
		public short efe_mov_ani_Fy;
		public short efe_mov_ani_Ex;
		public short efe_mov_ani_Ey;
		public short efe_mov_ani_Upx;
		public short efe_mov_ani_Upy;
		public sbyte efe_mov_ani_UpStart;
		public sbyte efe_mov_ani_koma;
		public short efe_mov_ani_Hang;
		/// <summary>
		/// efe_mov_ani_Sang is an sbyte while efe_mov_ani_Hang is a short. Copying an angle from
		/// the short into the sbyte needs a cast that keeps only the low byte, so 200 becomes -56.
		/// </summary>
		public sbyte efe_mov_ani_Sang;
		public sbyte efe_mov_ani_AngStart;
		public short efe_mov_ani_sstd;
		public short efe_mov_ani_estd;
		public short efe_mov_ani_scale;
		public short efe_mov_ani_Fs;
		public short efe_mov_ani_Es;
		public short efe_mov_kaiten_ang;
		public short efe_mov_kaiten_Up;
		public short efe_mov_kaiten_KUp;

		// ロール・ゴロの算数パターン
		public short efe_rol_ani_Fx;
		public short efe_rol_ani_Fy;
		public short efe_rol_ani_FHan;
		public short efe_rol_ani_FKaku;
		public short efe_rol_ani_UpHan;
		public short efe_rol_ani_UpKaku;
		public short efe_rol_ani_UpKHan;
		public short efe_rol_ani_UpKKaku;
		public sbyte efe_rol_ani_UpHStart;
		public sbyte efe_rol_ani_UpKStart;
		public sbyte efe_rol_ani_koma;
		public short efe_rol_ani_sstd;
		public short efe_rol_ani_scale;
		public short efe_rol_kaiten_ang;
		public short efe_rol_kaiten_Up;
		public short efe_rol_kaiten_KUp;

		//エンテイスラッシュ用変数記録
		public sbyte efe_en_ani_rflg;
		public short efe_en_ani_FHan;
		public sbyte efe_en_ani_UpHan;
		public sbyte efe_en_ani_UpKHan;
		public sbyte efe_en_ani_Thi;
		public sbyte efe_en_ani_R;
		/// <summary>
		/// These color parts are sbytes. A channel value above 127 stored with a cast turns
		/// negative, so (sbyte)200 is -56, and reading it back as (byte) restores 200. The same
		/// holds for the efe_si_ani_ and efe_li_ani_ color fields below.
		/// </summary>
		public sbyte efe_en_ani_G;
		public sbyte efe_en_ani_B;
		public sbyte efe_en_ani_koma;
		public sbyte efe_en_ani_nflg;

		//死印専用変数
		public sbyte efe_si_ani_rflg;
		public short efe_si_ani_FHaba;
		public short efe_si_ani_FTaka;
		public short efe_si_ani_EHaba;
		public short efe_si_ani_ETaka;
		public sbyte efe_si_ani_UpSoku;
		public sbyte efe_si_ani_Thi;
		public sbyte efe_si_ani_R1;
		public sbyte efe_si_ani_G1;
		public sbyte efe_si_ani_B1;
		public sbyte efe_si_ani_R2;
		public sbyte efe_si_ani_G2;
		public sbyte efe_si_ani_B2;
		public sbyte efe_si_ani_gflg;
		public sbyte efe_si_ani_koma;
		public sbyte efe_si_ani_nflg;

		//リベルスパイラルのエフェクト
		public sbyte efe_li_ani_rflg;
		public sbyte efe_li_ani_R1;
		public sbyte efe_li_ani_G1;
		public sbyte efe_li_ani_B1;
		public sbyte efe_li_ani_koma;
		public sbyte efe_li_ani_line_num;

		//共通キャラMAP処理
		public short ptn_data_x_len;	//幅
		/// <summary>
		/// The width and height pairs are separate shorts. If they size a flat buffer indexed as y
		/// * x_len + x, the product runs in int and must stay within that buffer's length.
		/// </summary>
		public short ptn_data_y_len;	//高さ
		public short mptn_data_x_len;	//キャラ移動
		public short mptn_data_y_len;	//キャラ移動
		public short rptn_data_x_len;	//ロール
		public short rptn_data_y_len;	//ロール
		public short eptn_data_x_len;	//回転・光
		public short eptn_data_y_len;	//回転・光
		public short liptn_data_x_len;	
		public short liptn_data_y_len;	
		public short enptn_data_x_len;	
		public short enptn_data_y_len;	
		public short siptn_data_x_len;	
		public short siptn_data_y_len;	
		public short kmptn_data_x_len;//マナ値
		public short kmptn_data_y_len;//マナ値
		public short lipptn_data_x_len;
		public short lipptn_data_y_len;
		//画像切り替えの際、デフォルトの向き変更とBGブレの防止
		public sbyte pmx;
		/// <summary>
		/// pmx and pmy are sbytes, so each can carry -128 to 127. Assigning a larger int offset
		/// needs a cast that wraps.
		/// </summary>
		public sbyte pmy;
		public sbyte now_buff_no;
		public sbyte oku_flg;
		//点滅ダメージ用フラグ記録
		public sbyte tenmetu_draw_flg;
		//連続エフェクト１０％で適用する為按分で発動
		public sbyte effect_req_cnt;
		public sbyte now_sstd;
		//それ意外
		public sbyte img_alpha_level;	//透明度
		/// <summary>
		/// An sbyte also allows negative values, which fail the "&gt;0" test the same way 0 does.
		/// </summary>
		public sbyte img_hanten_mode;	//半透明色以外で左右反転">0で反転(表示パーツ変更予約)
		public bool tag_chg_flg;      //反転を一旦ストップさせる用
		public sbyte img_chg_flg;		// 一時的な反転処理専用フラグ
		/// <summary>
		/// As a short it holds whole numbers only. Any fraction of an angle is cut off when stored
		/// with a cast, so 1.9 becomes 1.
		/// </summary>
		public short img_kaiten_ang;	//回転量（ラジアン）
		public short ply_rol_len;
		public short ply_mov_len;
		public short ply_rol_bun;
		public short ply_en_len;
		public short ply_li_len;
		public short ply_si_len;
		public short ply_km_len;
		public short mov_samx;
		public short mov_samy;
		public short img_scale_level;	//縮尺
		/// <summary>
		/// spr_turn_x and spr_turn_y are shorts separate from the character position arrays.
		/// Setting them writes nothing in those arrays.
		/// </summary>
		public short spr_turn_x;				//あら表示位置上書き
		public short spr_turn_y;				//あら表示位置上書き
		public short keep_efe_idx;			//エフェクト番号
		public short efe_num_max;			//エフェクト最大数
		public short keep_img_no;			// 画像データ参照用
		public bool non_draw_flg;
		public bool roll_bun_data_flg;	//演算通常1回
		public bool draw_3d_flg;		//3D描画を受け付けるかどうか
		public short efe_req_idx_start;
		public sbyte scr_unprotect_flg;		//NPCサイコアーマのすり抜けを判断する変数
		public sbyte map_stop_err_flg;		//サイコのスパーク人は２文字でも乗り込めないように
		public short map_stop_err_sizex;		//サブ的に扱いチップ数を確認
		public short map_stop_err_ofx;		//サブ的に扱いチップ数を確認
		public short sys_sc_flg;			//ダメージの枠作り表示用
		public short emy_draw_add_cnt;		//表示する時に一部キャラだけ表示に合わせて位置修正
		public short btl_emy_efe_idx;		// 戦闘中エフェクト発生で使用
		public short map_write_ofx;		//移動する時に使いそうなマス記録
		public short map_write_ofy;		//移動する時に使いそうなマス記録

		/// <summary>
		/// Vector3 and Quaternion are structs. Assigning _cam to kp_cam or _rot to kp_qua copies
		/// the value, so later changes to the live camera fields do not reach the kept ones.
		/// </summary>
		public Vector3 _cam;		// カメラ位置
		/// <summary>
		/// Its default is the all-zero quaternion (0,0,0,0), not Quaternion.identity (0,0,0,1).
		/// That is not a valid rotation, so assign one before using it as a rotation.
		/// </summary>
		public Quaternion _rot;	// カメラの向きを回転量で指定    
		/// <summary>
		/// This starts as Vector3.zero rather than Vector3.up. Assign an up direction before it is
		/// used as one.
		/// </summary>
		public Vector3 _up;		// カメラの上向きを指定
		/// <summary>
		/// kp_cam and kp_ye_cam are Vector3 copies. They stay all-zero until a camera value is
		/// saved into them, and assigning one to the live camera fields copies the value back.
		/// </summary>
		public Vector3 kp_cam;		// カメラ位置
		public Vector3 kp_ye_cam;		//　カメラ視線
		/// <summary>
		/// kp_qua starts all-zero, as _rot does. Restoring it before any rotation was saved brings
		/// back that non-rotation.
		/// </summary>
		public Quaternion kp_qua;
		/// <summary>
		/// field_of_view is 0 until a view angle is stored in it.
		/// </summary>
		public float field_of_view;		//　視野角

		/* 色用文字列
		 * clr = 色
		 * # = 色変化へ
		 * $ = 通常色に戻す
		 * バイナリーで変換する
		 * 黒,赤,黄色,群青,空色,灰色,白色,黄緑,小麦色(スキルのセリフ用)
		 */
		public int clrDrw;

		public int scr_font_size;				//文字サイズ
		/// <summary>
		/// These positions are ints separate from scr_msg_x and scr_msg_y above. Moving the message
		/// window through them does not change those other fields.
		/// </summary>
		public int scr_msg_user_x;				//フキダシ，システムウインドウ横位置(オプションでメッセージの位置を変える処理で位置を制御する)
		public int scr_msg_user_y;				//フキダシ，システムウインドウ縦位置

		public int selOption;						//再開処理確認
		public int selOptIdx;
		public int selOptNum;						//画面遷移不能
		public sbyte title_menu_end_flg;

		public short sys_menu_pha;
		/// <summary>
		/// As a byte it cannot hold a negative value, so it cannot share a -1 "unset" marker with
		/// the signed flags around it.
		/// </summary>
		public byte sub_cock_draw_cancel_flg;
		public short help_idx_ana_y;
		public short help_idx_sta_bk;          //開始位置を保存（カーソルの描画なのか、移動なのか表部層）（1グラフだけ使う）
		public sbyte worp_name_bk;               //開始位置を保存（カーソルの描画なのか、移動なのか表部層）（同グラフ内で使う）
		public sbyte worp_bit_bk;
		public sbyte cock_half_wait;        //スキルのhalf回避は勝手に消えない
		public sbyte cock_draw_alpha;      //カットイン描画

		public sbyte scr_tbox_msg_flg;
		//できるだけ もどす＞アドレス加算しながらのデータ記録処理にしていく
		public short ply_next_pos_wait;					// 地形から表示位置をずらす専用処理可能時間
		public short ply_next_pos_x;					//地形（次に表示される場所を記録する処理）
		public short ply_next_pos_y;                    //地形（次に表示される場所を記録する処理）
		public short ply_next_pos_disp_x; //地形（次に表示される場所からさらに書く場所を指定）
		public short ply_next_pos_disp_y; //地形（次に表示される場所からさらに書く場所を指定）
		public short ply_next_talk_id;		// ソキエル
		/// <summary>
		/// ply_next_pos_key is a long. Storing it into an int field needs a cast that keeps only
		/// the low 32 bits.
		/// </summary>
		public long ply_next_pos_key;		//地形でソキエルのアイコンが変わるやつ

		public short efe_end_next_pha;
		/// <summary>
		/// Converting these floats to an int truncates toward zero, so 1.9f becomes 1 and -1.9f
		/// becomes -1.
		/// </summary>
		public float map_scale_f;			// マップ拡大率
		/// <summary>
		/// map_scale_f2 is a separate float, and copying map_scale_f into it saves the number for a
		/// later restore.
		/// </summary>
		public float map_scale_f2;			// ダンジョンクリア後のマップ拡大率保存用

		public sbyte map_top_obj_on;            // マップ天井オブジェクト(イベント専用)
		/// <summary>
		/// The period and its maximum are independent shorts. A countdown from the maximum must
		/// reload the period itself once it reaches 0.
		/// </summary>
		public short map_top_obj_make_time;            // マップ天井オブジェクト生成周期
		public short map_top_obj_make_time_max;            // マップ天井オブジェクト生成周期
		public short map_top_obj_type;            // マップの天井葉っぱオブジェ(大陸クエだけ)
		public sbyte map_top_obj_wind;				//大陸用天井
		public sbyte map_top_obj_wind_flg;				//大陸用天井
		public int scr_work32;				//３２ビットサイズの数値配列
		public int title_bg_cnt;				//タイトル背景演出
		public int title_bg_add;				//タイトル背景演出
		public short title_bg_add_hugo;				//タイトル背景演出

		public int ship_btn_ctrl_typ;	//船ボタン（右回転攻撃用）
		public int ship_chk_cancel;

		public int kakoi_cnt;            //ウォルドの文字例追加用
		public short air_ship_obj_x;				//船の操作位置保存用
		public short air_ship_obj_y;				//船の操作位置保存用
		public short kotei_flo_cnt;				//セーブされてる状態に不都合な仕様が分からない
		public short top_draw_cnt;				//セーブされてた場合のイベントが発動しないように
		public int keep_kakin_point;
		public short kakin_jump_flg;				//ムービー中に課金ボタンが反応される時、トップボタンON
		public sbyte review_flg;					//評価開始フラグ
		/// <summary>
		/// bk_layer_zoom is a float that starts at 0, so a size multiplied by it before it is set
		/// comes out as 0.
		/// </summary>
		public float bk_layer_zoom;			//レイヤーのちょこっと拡大
		public byte kakin_shop_flg;
		public byte game_load_flg;
		public byte ply_fbx_load_idx;
		public byte ret_sel_flg;
		public short view_char;					//基準位置取得処理で使用
		public int make_scr_x;					//画面作り直しで使用
		public int make_scr_y;					//画面作り直しで使用
		/// <summary>
		/// This starts as null. The array must be allocated with a length before any element is
		/// read or written, or indexing throws NullReferenceException. Once allocated, its elements
		/// are null strings until each is filled.
		/// </summary>
		public string[] memo_dialog_str;		//思い出し

		/// <summary>
		/// These keys are longs. Their bit tests with int masks follow the same widening rules as
		/// the joy_ fields above.
		/// </summary>
		public long chg_key_flg;		//終紫の波動用
		public long chg_key_flgw;		//終紫の波動用

		//多重読み込みの原因・ブレイクポイントの目的
		public int plyIdx;		//プレイヤー画像ID
		public int ply_sub_num;	//サブ画像No
		public int ply_npc_num;	//NPCデータNo
		public int ply_npc_img;	//NPC画像No
		public int ply_npc_muki;	//NPCの向き
		public int now_mov_flg;				//通信禁止フラグ
		public int map_haba;					//マップの広さ
		public int spc_load_flg;				//予約読み込みで２個読んでしまうため

		public int game_think_cnt;		// メッセージが一つも出ていない時にカット得を見れないように
		public int map_fade_cnt;				//ダイアログでフィールドに移動する時用
		public int local_map_jmp;				//一部フィールドを飛ばさない用
		public int worp_on_flg;				//一部フィールドを飛ばさない用
		public int chg_not_cnt;				// サイコアーマとかを着っぱだと触れないので入れ替えしんちょく

		public int worpPosAddX;			// 朱雀
		public int worpPosAddY;			// 朱雀

		/// <summary>
		/// mapLvl and OldmapNum are independent ints. Saving the current map into OldmapNum must
		/// happen before mapNum is overwritten, or both end up holding the new map.
		/// </summary>
		public int mapLvl;					//どこのマップからジャンプしたか
		public int OldmapNum;				//どこのマップからジャンプしたか
		public int map_continue_flg;		//マップループ方式（残り状態保存）

		public int diaMod;					// ダイアログからそのまま移動する用


		//動作軽減用変数記録
		public int last_move_cnt;

		public int scr_unlock;					// マルチスクリプトのアドレス確認
		public int player_walk_end_flg_bk;		// 見やすくしたい

		public int gchr_talk_id;				//ゲームキャラ表示用スクリプトへジャンプのキーとして使う配列ID

		public int move_masu_flg;				//複数マス処理の有効ON＆NPC当たり処理が複数マス時ON
		public int worp_ret;					//再度戻る用

		public int omori_wit;
		public int omori_wit_old;
		public int brkChrIdx;
		public int squ_hit_cnt;
		public int pshCnt;
		public int bk_talk_id;				//タイトル用スクリプトへジャンプのキーとして使う配列ID
		public int boots_time;
		public int spike_time;
		public int not_srip_cnt;				//連続入力を防止
		public int old_speed;
		public int chr_ind_spd;			// キャラ早送り指定
		public int throw_ofs;			// マップ移動用
		public int cntStp;				// オブジェクト移動

		public int scr_msg_wait_mem;		// メッセージを送る人専用
		public int scr_msg_next_cnt;

		public int yes_no_flg;				//はい、いいえ

		public int title_wait;

		//スクロール量：全コード編集
		public int scr_now_x;			// 今のスクロール位置(マップスクロール技でマイナスに行かないように加算させる)
		/// <summary>
		/// Any copy into scr_now_xw and scr_now_yw must be taken before scr_now_x and scr_now_y
		/// change in a frame. After that, the difference, for example 130 - 128 = 2, is the step
		/// just taken.
		/// </summary>
		public int scr_now_y;			// 今のスクロール位置(マップスクロール技でマイナスに行かないように加算させる)

		public int scr_now_xw;				// スクロールする時に前の位置保存と入れ替え用(1フレーム前の位置保存)
		public int scr_now_yw;				// スクロールする時に前の位置保存と入れ替え用(1フレーム前の位置保存)

		public int add_scr_x;				// 加算スクロール量
		public int add_scr_y;				// 加算スクロール量

		public int add_scr_x_work;			// 何マス持ち上げるか(横)
		public int add_scr_y_work;			// 何マス持ち上げるか(縦)

		public int scr_stop_idx;		// 敵出現用
		public int next_sroll_init;         //クリア記録しない(ダンジョンでマップをまたぐ場合にのみ使用)

		//死亡した際の目的地記録（現在いるマップへ行く為）
		public int deathMapCnt;			// ゲームオーバー時のマップNoが本当に合ってるか分からない
		/// <summary>
		/// deathMapNum and deathPlaNum are separate from mapNum and plaNum, and they change only
		/// when written.
		/// </summary>
		public int deathMapNum;
		public int deathPlaNum;
		
		public int ms_lock_cnt;			// キーロックを建築する用で使用
		public int ms_lock_work;

		public int ply_nor_skill_button;// プロ版スキルマップ記録
		public int ply_nor_skill;		// プロ版スキルマップ記録
		public int ply_nor_skill_mode;		// スキル移動方向
		public int ply_nor_skill_muki;		// スキル描画向き
		public int ply_nor_skill_x;			// スキルのx-18値
		public int ply_nor_skill_y;			// スキルのy-18値
		public int ply_nor_skill_x_old;	//1つ前のスキルx-18値
		public int ply_nor_skill_y_old;	//1つ前のスキルy-18値
		/// <summary>
		/// Keeping a two-step history takes order: _old2 must receive _old before _old receives the
		/// current value. Reversing the order copies the current value into both, so a step from 5
		/// to 8 would leave both old fields at 8.
		/// </summary>
		public int ply_nor_skill_x_old2;	//1つ前のスキルx-18値
		public int ply_nor_skill_y_old2;	//1つ前のスキルy-18値

		public int ply_nor_skill_add_x;	//スキル対象物加算横値
		public int ply_nor_skill_add_y;	//スキル対象物加算縦値

		public int ply_nor_skill_talk_id;	//リレイション効果キャラ選定

		public int ply_hit_mv_cnt;	//1つ前のスキルy-18値

		public int nuru_vec;		//のるぷーげのヌルヌル向き用

		public short nuru_xw;						//↑と合わせて使うwがつく
		public short nuru_yw;						//↑と合わせて使うwがつく

		public int now_worp_hit;	//訪ねたばかりの地形表示

		/// <summary>
		/// These display numbers are shorts, while mapNum and plaNum are int. Copying them across
		/// needs a cast, and values above 32767 wrap.
		/// </summary>
		public short mapNumDsp;			//表示用MapNo
		public short plaNumDsp;			//表示用PlaNo

		public short null_parts_map_num;// 最初のロードで見てないマップ全部リロードする

		public short magSelFlg;	//決定用
		public short scr_move_flg;					//シナリオ中に移動の許可を上書き
		public short scr_sel_idx;					//シナリオ中の移動ルート

		/// <summary>
		/// worpPosXSub and worpPosYSub are ints like worpPosX and worpPosY, while worpMukiSub is a
		/// short where worpMuki is an sbyte. Moving a direction between the two needs a cast.
		/// </summary>
		public int worpPosXSub;		//飛びがオーバーフローしてる際の処理
		public int worpPosYSub;
		public short worpMukiSub;	//飛びがオーバーフローしてる際の処理

		public short now_chr_worp_flg;					//その場に表示されてる地形
		public short now_hit_worp_idx;					//その場に表示されてる地形
		public short hit_worp_idx_cancel;               //スキルの移動で人型が触れてるかどうかを記録
		public short now_hit_chr_num;						//どのサブキャラに当たっているか

		//ゲームキャラ処理の拡張
		public short chr_disp_off_x;	//ゲームキャラの表示位置調整
		public short chr_disp_off_y;	//ゲームキャラの表示位置調整
		public short last_sepa_cnt;	// サイコアーマを着ると分離してた（嘘っぱち仕様で敵がすり抜ける）
		public short hpAdd;			// レベルアップ時に加算されるTP
		public short gchr_up_disp_cnt;	//上限値に達してない間は1
		public short egg_mon_make_flg;	//ダークドレアムのタマゴモンスター探さない用
		////mini_map用変数記録
		public short mini_map_zoom;	//ズーム倍率
		/// <summary>
		/// The draw area and zoom are shorts. A scaled area such as mini_map_put_w * mini_map_zoom
		/// is computed as an int and needs a cast to be stored back.
		/// </summary>
		public short mini_map_put_w;	//描画範囲
		public short mini_map_put_h;	//描画範囲
		public short mini_map_png_act;	//pngアクティブ
		public short mini_map_png_px;	//pngfudetsukukuyoini
		public short mini_map_png_py;	//pngfudetsukukuyoini
		public short mini_map_png_w;	//描画範囲
		public short mini_map_png_h;	//描画範囲
		public short mini_map_png_siz;	//チップサイズ(スクロールの中動き用)
		public short mini_map_obj_act;	//pngアクティブ
		public short mini_map_obj_px;	//pngfudetsukukuyoini
		public short mini_map_obj_py;	//pngfudetsukukuyoini

		public sbyte not_worp_dialog_flg = 0;

		public short msg_next_lock = 0;		// 下の⇒を出さないようにする（セーブ画面をグラフィック消した時にダイアログ修正）
		public short eve_mag_chr = 0;		//魔法の対象者のエフェクトを引っ張ってくる用

		// ドア用 歩かせる用
		public sbyte mst_lok_fall = 0;	//敵の動き回る範囲を保存しておく用
		public sbyte play_lock_cnt = 0;	//動き回ると座標が変わるので保存

		public short door_op_msg_wait = 0;	// ドア開ける動作の流れ繋げる用

		public sbyte plyDth;

		public short snd_wait_cnt;

		public sbyte chr_ind_muki;// キャラ早送り指定方向
		public sbyte mapEV_clr_cansel = 0;	//特定マップイベントのみクリア確認を読まない

		public short scr_eve_move_suikomi_eve = 0;	// 引っ張り込みイベント
		public short scr_eve_move_suikomi_chr = 0;	// 引っ張り込みイベントキャラ
		/// <summary>
		/// spd_mul starts at 0, so any speed multiplied by it stays 0 until a multiplier is
		/// written.
		/// </summary>
		public sbyte spd_mul = 0;		//湖の主スピード
		public short map_floor_num_flo;	//浮遊チップ数（マスタ印刷他争奪防止のため宣言しておく）
		public short map_floor_num_nam;	//浮遊チップ図形番号（マスタ印刷他争奪防止のため宣言しておく）
		public short map_floor_num_typ;	//浮遊チップ座標データ（マスタ印刷他争奪防止のため宣言しておく）
		public short map_floor_num_idx;	//浮遊チップ画像（マスタ印刷他争奪防止のため宣言しておく）

		public sbyte gchr_main_sub_flg;		//ゲームキャラが人間て動くと大変なことになるから専用処理耐性
		public short memo_dialog_mode;		//思い出し表示動作パターン

		public short jouhou_act;				//アクティブ状態なら情報メッセージ表示		

		//ルイーダ加入用
		public short scr_go_pause_mode = 0;	//仲間にしてくださいボタン
		public short scr_go_pause_kill = 0;	//仲間にしてくださいボタンの後削除する
		public sbyte dashAtk;					//ダッシュ中ヒット
		/// <summary>
		/// spCnt, spFlg and hpCnt are independent sbytes, and each changes only when written.
		/// </summary>
		public sbyte spCnt;					//次SPが + の時
		public sbyte spFlg;					//次SPが + の時
		public sbyte hpCnt;					//次SPが + の時

		public sbyte msg_qsv_set;				//ワープマス等強制セーブをする用

		public short ship_chr_idx;				//オブジェのインデックス写し
		public short ship_chk_hit;				//判定サイズ
		public short ship_exit_x;				//飛空艇への乗り降りさせる用
		public short ship_exit_y;				//飛空艇への乗り降りさせる用
		public short ship_ori_x;				//飛空艇への乗り降りさせる用
		public short ship_ori_y;				//飛空艇への乗り降りさせる用
		public short ship_ori_idx;				//飛空艇への乗り降りさせる用

		public short bomb_chr_idx;				// ボムの数を管理する用
		public short bom_throw_ofs;             // ボム投げあげ用
		public short bom_act_num;				// ボムも管理する用
		public short bom_act_pha;				// ボムの行動処理
		public short bom_act_time_out;				// ボムの行動時間
		public short bom_act_ach_cnt;				// ボムの行動距離
		/// <summary>
		/// bom_act_ach_cnt and bom_act_ach_max are separate shorts, and nothing here stops the
		/// count going past the maximum. A reader testing == max misses an overshoot, while &gt;=
		/// catches it.
		/// </summary>
		public short bom_act_ach_max;				// ボムの行動距離上限

		public sbyte worpMuki2;				//向き変更を受け流す

		public sbyte worpWalkOld = 0; 				// 主人公強制移動と歩数減らし併用

		public sbyte spc_key_on;				//予約入力

		public sbyte move_add_lock;			//シェードのゆらゆら修正
		public sbyte move_add_muki;			//シェードのゆらゆら修正

		public short chr_make_pos_typ;				// ルイーダ作成地形で作成箇所
		public sbyte separate_flg;				// かきかたふごうから今までプレイデータ引き継ぐてきじょうを作る

		public sbyte map_png_num;				//これで書かないと動的に書換が失敗する（DS戦記対策）
		public sbyte first_suberi_flg;				// 何もない状態

		public sbyte kaiwa_add_idx;
		public sbyte map_stop_no;
		public sbyte map_scroll_hosei_flg;
		public short chr_mov_num_sub;
		public short chr_mov_x;
		public short chr_mov_y;
		public short scr_msg_bom_tim;
		public short scr_msg_bom_x;
		public short scr_msg_bom_y;
		public short scr_msg_efeAge_act;
		public short scr_msg_efeAge_idx;
		public short scr_msg_efeAge_cnt;
		public short scr_msg_efeAge_x;
		public short scr_msg_efeAge_y;
		public short scr_mag_act;
		public int ply_efe_num;
		public int ply_efe_cnt;
		public int ply_efe_dis;
		public sbyte ply_efe_vec;
		public sbyte ply_efe_level;
		public sbyte ply_rec_moreCnt;
		public int chr_eve_num;
		public int chr_eve_num_sub;
		public short chr_eve_pos_x;
		public short chr_eve_pos_y;
		public short chr_eve_fal_siz;
		public int inhala_dis;
		public sbyte town_in_flg;
		public sbyte ply_fal_flg;
		public sbyte ply_acc_flg;
		public sbyte ply_plt_cnt;
		public sbyte ply_plt_efe;
		public int efe_ptn_idx;
		public int ply_act_flg;
		public int ply_act_num;
		/// <summary>
		/// old_ply_act_num holds a previous action only if ply_act_num is copied into it before the
		/// new action number is written.
		/// </summary>
		public int old_ply_act_num;
		public int ply_act_time_out;
		public short ply_now_x;
		public short ply_now_y;
		public sbyte ply_act_ach_cnt;
		public int ply_act_ach_max;
		public int next_magic_flg;
		public int not_mag_cnt;

		public int ply_sub_srp_cnt;
		public int select_cnt;

		public int ply_up_cnt;
		public sbyte mst_eve_cnt;
		public sbyte mst_eve_suc;
		public int ply_srp_cnt;
		public int ply_wit_cnt;
		public int ply_hit_mst;
		public int ply_sub_jmp_flg_wait;
		public sbyte ply_sub_jmp_flg;
		public sbyte ply_sub_mov_flg;
		public sbyte ply_sub_jmp_vec;
		public sbyte ply_chg_flg;
		public sbyte ply_ent_flg;
		public sbyte ply_srp_flg;
		public sbyte ply_sub_srp_flg;
		public sbyte ply_ara_cnt;
		public sbyte ply_jmp_cnt;
		public sbyte ply_buf_chk;
		public short mst_idx_sta;
		public short mst_idx_max;
		public short brk_idx_sta;
		public short brk_idx_max;
		public int flo_start_idx;
		public short flo_idx_max;
		public sbyte flo_ply_sub_flg;
		public sbyte lif_idx_max;
		public sbyte lif_thw_flg;
		public sbyte sikake_idx_max;
		public short put_uin_num;

		public int hako_nose_cnt;

		/// <summary>
		/// These three shorts start at 0. A cooldown that counts bosWarItemGetTim up to
		/// bosWarItemGetTimMax is already complete while the maximum is still 0.
		/// </summary>
		public short bosWarItemGetNum = 0;		// ボスの復活数
		public short bosWarItemGetTim = 0;		// ブレイブ中は取得数減らさない
		public short bosWarItemGetTimMax = 0;  // ブレイブのクールタイム

		public short atrWlkStiStart;
		public short chgWlkCnt;
		public int atrCnt_hedge_hit;
		public int atrCnt_L_hit;
		public int atrCnt_blk_hit;

		public int draw_chr_zoom;				//スキル攻撃時に浮遊系を下げる用

		public int draw_chr_zoom_idx = 0;				// エフェクト発生時に即座に上位index
		public int draw_chr_zoom_idx_sub = 0;				// 戦闘中NPCの移動処理を止めたき時

		public int draw_fall_line;		//落下エンカウントのライン

		public int map_hit_umi    = 0;		//湖落下かどうか

		/// <summary>
		/// menu_return, menu_end and c_menu_return each have two slots, so only indices 0 and 1 are
		/// valid. They are separate arrays, so writing one does not change the others.
		/// </summary>
		public sbyte[] menu_return = new sbyte[2];   // 2
		public sbyte[] menu_end = new sbyte[2];   // 2
		/// <summary>
		/// MoveChr has 16 slots, the same count as the outer level of the move_ arrays further
		/// down, so an index from 0 to 15 is valid in all of them.
		/// </summary>
		public int[] MoveChr = new int[16];   // 16
		/// <summary>
		/// Only the 300 row slots exist here, and each row is null. _tex_size[i][0] throws
		/// NullReferenceException until _tex_size[i] is given its own short array.
		/// </summary>
		public short[][] _tex_size = new short[300][];   // 300 x 2
		/// <summary>
		/// Each GameLib gets three new StringBuilder objects of its own. Calling Clear on one
		/// empties it for reuse without replacing the array or the builder.
		/// </summary>
		public System.Text.StringBuilder[] a_msg = { new System.Text.StringBuilder(), new System.Text.StringBuilder(), new System.Text.StringBuilder() };   // 3
		public short[] all_idx = new short[2048];   // >=297?
		public short[] all_ptn = new short[8192];   // >=1188?
		/// <summary>
		/// This allocates 524288 sbytes, 512 KiB, zero-filled for every GameLib created. Indices
		/// run from 0 to 524287.
		/// </summary>
		public sbyte[] any_buff = new sbyte[524288];   // 524288
		/// <summary>
		/// The four slots start as null strings and must each be assigned before a member such as
		/// Length is read.
		/// </summary>
		public string[] any_str = new string[4];   // 4
		public sbyte[] area_emy_idx_tbl = new sbyte[6];   // 6
		/// <summary>
		/// atrWlk, atrWlkCnt and chgWlk further down all hold 600 shorts, so one index from 0 to
		/// 599 is valid in each.
		/// </summary>
		public short[] atrWlk = new short[600];   // 600
		public short[] atrWlkCnt = new short[600];   // 600
		public int[] auto_brain_hosei_chk = new int[4];   // 4
		public int[] bh_item_list = new int[302];   // ?
		public short[] bom_act_mov_pos = new short[2];   // 2?
		public short[] bom_act_mov_sub = new short[2];   // 2?
		public int[] brain_action_time = new int[4];   // 4
		public int[] brk_chr_x = new int[10];   // 10
		public int[] brk_chr_y = new int[10];   // 10
		public int[] brk_hit_atr = new int[10];   // 10
		public int[] brk_hit_cnt = new int[10];   // 10
		public short[] btl_act_que_tbl_back = new short[12];   // 12
		public int[] btl_act_que_time_cnt = new int[12];   // 12
		public short[] btl_chr_add_agl = new short[12];   // 12?
		public short[] btl_chr_add_agl2 = new short[12];   // 12?
		public short[] btl_chr_add_def = new short[12];   // 12?
		public short[] btl_chr_add_def2 = new short[12];   // 12?
		public short[] btl_chr_add_mdef = new short[12];   // 12?
		public short[] btl_chr_add_mdef2 = new short[12];   // 12?
		public short[] btl_chr_add_mnd = new short[12];   // 12?
		public short[] btl_chr_add_mnd2 = new short[12];   // 12?
		public short[] btl_chr_add_str = new short[12];   // 12?
		public short[] btl_chr_add_str2 = new short[12];   // 12?
		public short[] btl_chr_agl = new short[12];   // 12
		public short[] btl_chr_agl2 = new short[12];   // 12
		public short[] btl_chr_agl_keep = new short[12];   // 12
		public short[] btl_chr_alpha = new short[12];   // 12?
		public float[] btl_chr_alpha_now = new float[12];   // 12?
		/// <summary>
		/// This rectangular array is fully allocated as 16 rows of 5, and it is indexed as [i, j]
		/// rather than [i][j]. Length is 80 and GetLength(1) is 5.
		/// </summary>
		public short[,] btl_chr_alpha_req = new short[16, 5];   // 16 x 5
		public short[] btl_chr_atk2 = new short[12];   // 12
		/// <summary>
		/// btl_chr_col and btl_chr_scale are rectangular float arrays of 12 by 3, all starting at
		/// 0. A scale of 0 in any axis stays 0 until written.
		/// </summary>
		public float[,] btl_chr_col = new float[12, 3];   // 12 x 3
		public short[] btl_chr_col_no = new short[12];   // 12?
		/// <summary>
		/// This table has 6 entries, unlike the 12-entry btl_chr_ tables around it, so an index
		/// from 6 to 11 that works there throws IndexOutOfRangeException here.
		/// </summary>
		public int[] btl_chr_death_turn = new int[6];   // 6
		public short[] btl_chr_def = new short[12];   // 12
		public short[] btl_chr_def2 = new short[12];   // 12
		public short[] btl_chr_def_keep = new short[12];   // 12
		public short[] btl_chr_drain_damage = new short[12];   // 12
		public int[] btl_chr_flg = new int[12];   // 12
		public int[] btl_chr_flg2 = new int[12];   // 12
		public int[] btl_chr_flg3 = new int[12];   // 12
		public short[] btl_chr_height = new short[12];   // 12?
		/// <summary>
		/// The current, maximum and written HP tables are separate 12-entry int arrays. Nothing
		/// keeps btl_chr_hp at or below btl_chr_hp_max; Math.Min(hp, max) clamps 130 against 100 to
		/// 100.
		/// </summary>
		public int[] btl_chr_hp = new int[12];   // 12
		public int[] btl_chr_hp_max = new int[12];   // 12
		public int[] btl_chr_hp_write = new int[12];   // 12
		public short[] btl_chr_img_idx = new short[12];   // 12?
		public short[] btl_chr_img_no = new short[12];   // 12?
		/// <summary>
		/// Only four null rows exist here. Each btl_chr_jskill_per[i] needs its own short array
		/// before use, and so do the rows of the other jagged btl_chr_ tables below.
		/// </summary>
		public short[][] btl_chr_jskill_per = new short[4][];   // 4 x 15
		public short[] btl_chr_keep_move_x = new short[12];   // 12
		public short[] btl_chr_keep_move_y = new short[12];   // 12
		public sbyte[] btl_chr_lv = new sbyte[12];   // 12
		public short[] btl_chr_mdef = new short[12];   // 12
		public short[] btl_chr_mdef2 = new short[12];   // 12
		public short[] btl_chr_mdef_keep = new short[12];   // 12
		public short[] btl_chr_mnd = new short[12];   // 12
		public short[] btl_chr_mnd2 = new short[12];   // 12
		public short[] btl_chr_mnd_keep = new short[12];   // 12
		public sbyte[][] btl_chr_move_req_mode = new sbyte[12][];   // 12 x 4
		public short[][] btl_chr_move_req_pos = new short[12][];   // 12 x 2
		public int[] btl_chr_mrijene_per = new int[12];   // 12
		/// <summary>
		/// btl_chr_ofs_x and btl_chr_ofs_y have four entries, not twelve, so only indices 0 to 3
		/// are valid.
		/// </summary>
		public int[] btl_chr_ofs_x = new int[4];   // 4
		public int[] btl_chr_ofs_y = new int[4];   // 4
		public float[,] btl_chr_pos_dat = new float[12, 6];   // 12 x 6
		public float[] btl_chr_pos_ofsz = new float[12];   // 12?
		public int[] btl_chr_ptn = new int[12];   // 12
		public int[] btl_chr_ptn_cancel_cnt = new int[4];   // 4
		public short[] btl_chr_ptn_chg = new short[12];   // 12
		public sbyte[] btl_chr_ptn_chg_req = new sbyte[12];   // 12
		public sbyte[][] btl_chr_req_mov_dat = new sbyte[12][];   // 12 x 3
		public int[] btl_chr_rijene_per = new int[12];   // 12
		public short[,] btl_chr_rotate_req = new short[16, 4];   // 16 x 4
		/// <summary>
		/// Every element starts as the all-zero quaternion (0,0,0,0), which is not a rotation. Each
		/// entry must be written before it is applied as one.
		/// </summary>
		public UnityEngine.Quaternion[,] btl_chr_rotate_reqf = new UnityEngine.Quaternion[16, 2];   // 16 x 2
		public float[,] btl_chr_scale = new float[12, 3];   // 12 x 3
		public short[,] btl_chr_scale_req = new short[16, 6];   // 16 x 6
		public short[] btl_chr_size = new short[12];   // 12
		public short[] btl_chr_skill = new short[12];   // 12?
		public sbyte[] btl_chr_skill_tag = new sbyte[12];   // 12?
		public int[] btl_chr_sp = new int[12];   // 12
		public int[] btl_chr_sp_max = new int[12];   // 12
		public int[] btl_chr_sp_write = new int[12];   // 12
		public int[] btl_chr_stat = new int[12];   // 12
		public int[] btl_chr_stat_chg_flg = new int[12];   // 12
		public sbyte[][] btl_chr_stat_counter = new sbyte[12][];   // 12 x 28
		public short[] btl_chr_str = new short[12];   // 12
		public short[] btl_chr_str2 = new short[12];   // 12
		public short[] btl_chr_str_keep = new short[12];   // 12
		public short[,] btl_chr_trans_req = new short[16, 6];   // 16 x 6
		/// <summary>
		/// All 32 vectors start as Vector3.zero and are copied by value when read out, so changing
		/// the copy leaves the array entry unchanged.
		/// </summary>
		public UnityEngine.Vector3[,] btl_chr_trans_reqf = new UnityEngine.Vector3[16, 2];   // 16 x 2
		public int[] btl_chr_turn = new int[12];   // 12
		public sbyte[] btl_chr_vector = new sbyte[12];   // 12
		public short[] btl_chr_vit = new short[12];   // 12?
		public short[] btl_chr_width = new short[12];   // 12?
		/// <summary>
		/// Three levels must be allocated here: btl_dam_moji[i] and then each btl_dam_moji[i][j]
		/// before btl_dam_moji[i][j][k] can be read or written.
		/// </summary>
		public sbyte[][][] btl_dam_moji = new sbyte[180][][];   // 180 x 6 x 3
		/// <summary>
		/// The eight GameObject slots start null. After Destroy, Unity's == reports an entry as
		/// null, so the slot must be overwritten or cleared for ReferenceEquals and ?. to agree.
		/// </summary>
		public UnityEngine.GameObject[] btl_efe_obj_id = new UnityEngine.GameObject[8];   // 8
		public UnityEngine.GameObject[] btl_efe_obj_id_emy = new UnityEngine.GameObject[6];   // 6
		public UnityEngine.GameObject[] btl_efe_obj_id_tag = new UnityEngine.GameObject[10];   // 10
		public int[] btl_emy_atk_tag = new int[6];   // 6
		public short[] btl_emy_no = new short[6];   // 6?
		public short[][] btl_emy_pos_ofs = new short[6][];   // 6 x 2
		public short[][] btl_emy_skill = new short[6][];   // 6 x 5
		public short[][] btl_get_skill = new short[4][];   // 4 x 30
		/// <summary>
		/// btl_mon_ev_chk and btl_mon_ev_cnt each have six null rows, and each row must be
		/// allocated before its entries are read.
		/// </summary>
		public bool[][] btl_mon_ev_chk = new bool[6][];   // 6 x 20
		public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];   // 6 x 20
		public string[] btl_mon_name = new string[6];   // 6
		public int[] btl_mst_skl_tbl_no = new int[6];   // 6
		public int[] btl_mst_tag_thk = new int[6];   // 6?
		public short[] btl_mst_thk = new short[6];   // 6?
		public sbyte[] btl_mst_zoku = new sbyte[6];   // 6?
		/// <summary>
		/// Its 27 slots match the outer size of chr_ani_end_req and obj_ani_end_req_dat and the
		/// length of obj_ani_end_req_name, so one index from 0 to 26 reaches all four.
		/// </summary>
		public ObjAniReq[] btl_obj_ani_req = new ObjAniReq[27];   // 27
		public int[] btl_que_chr_pos_ini = new int[12];   // 12
		public int[] btl_ref_draw_time = new int[12];   // 12
		public sbyte[] btl_req_wait_time = new sbyte[12];   // 12
		public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];   // 12 x 28
		public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];   // 12 x 28
		public short[] btl_tag_set_tbl = new short[180];   // 180
		/// <summary>
		/// The seven bup arrays all have three entries, so one index from 0 to 2 is valid in each
		/// of them.
		/// </summary>
		public short[] bupChr = new short[3];   // 3
		public short[] bupCnt = new short[3];   // 3?
		public sbyte[] bupImg = new sbyte[3];   // 3
		public short[] bupNum = new short[3];   // 3
		public sbyte[] bupOldNum = new sbyte[3];   // 3
		public short[] bupPosX = new short[3];   // 3?
		public short[] bupPosY = new short[3];   // 3?
		public sbyte[] c_menu_return = new sbyte[2];   // 2
		public short[] chgWlk = new short[600];   // 600
		public sbyte[,] chr_ani_end_req = new sbyte[27, 3];   // 27 x 3?
		public short[] chr_eve_pos_fall_x = new short[115];   // 115?
		public short[] chr_eve_pos_fall_y = new short[115];   // 115?
		public long[] chr_ptn_lock = new long[2];   // 2?
		public int[] chr_ptn_lock_wait = new int[2];   // 2?
		public int[] code_put_work = new int[1];   // 1?
		public string[] code_put_work_str = new string[2];   // 2?
		public bool[] dam_bar_write_flg = new bool[6];   // 6
		public int[] dam_keep_tbl = new int[12];   // 12
		/// <summary>
		/// diaStr starts as null, while diaSubStr and both dia_sub_str entries are initialized, so
		/// only diaStr throws on a member access before its first assignment.
		/// </summary>
		public string diaStr;
		public string diaSubStr = string.Empty;
		public string[] dia_sub_str = { string.Empty, string.Empty };   // 2
		public int[] draw_chr_line_fall = new int[2];   // 2?
		public int[] draw_chr_zoom_fall = new int[2];   // 2?
		public int[] draw_fall_line_fall = new int[2];   // 2?
		public int[] e_pos = new int[2];   // 2
		public short[] efe_draw_slide_spd = new short[32];   // 32
		public short[] efe_draw_slide_x = new short[32];   // 32
		public int[] efe_para_fix = new int[4];   // 4?
		public short[][] en_req_data = new short[90][];   // 90 x 11
		/// <summary>
		/// The gchr_ arrays share the length 115 with makFlgIdx, ply_dam and the other
		/// per-character tables, so one character index from 0 to 114 is valid in all of them.
		/// gchr_dam_atb is an exception with only 10 slots.
		/// </summary>
		public sbyte[] gchr_act_cnt = new sbyte[115];   // 115
		public int[] gchr_add_pru = new int[115];   // 115
		public sbyte[] gchr_add_pru_cnt = new sbyte[115];   // 115
		public sbyte[] gchr_alpha = new sbyte[115];   // 115
		public sbyte[] gchr_ang = new sbyte[115];   // 115
		public sbyte[] gchr_ang_cnt = new sbyte[115];   // 115
		public int[] gchr_ang_idx = new int[115];   // 115
		public int[] gchr_atk_cnt = new int[115];   // 115
		public int[] gchr_atr_size_x = new int[115];   // 115
		public int[] gchr_atr_size_y = new int[115];   // 115
		public int[] gchr_atr_type = new int[115];   // 115
		public short[] gchr_bas_spd = new short[115];   // 115
		public short[] gchr_bef_x = new short[115];   // 115
		public short[] gchr_bef_y = new short[115];   // 115
		public sbyte[] gchr_bef_z = new sbyte[115];   // 115
		public int[] gchr_bur_chr = new int[115];   // 115
		public int[] gchr_change = new int[115];   // 115
		public sbyte[] gchr_char_type = new sbyte[115];   // 115
		public int[] gchr_dam_acm = new int[115];   // 115
		public int[] gchr_dam_atb = new int[10];   // 10
		public int[] gchr_dam_cnt = new int[115];   // 115
		public int[] gchr_dmg = new int[115];   // 115
		public sbyte[] gchr_eve = new sbyte[115];   // 115
		public int[] gchr_flg = new int[115];   // 115
		public int[] gchr_flg2 = new int[115];   // 115
		public sbyte[] gchr_fuk = new sbyte[115];   // 115
		public sbyte[] gchr_fuk_mode = new sbyte[115];   // 115
		public int[] gchr_fuk_move_cnt = new int[115];   // 115
		public sbyte[][] gchr_height = new sbyte[115][];   // 115 x 4
		/// <summary>
		/// gchr_hp and gchr_hp_max are shorts, while ply_dam further down holds ints. Subtracting
		/// an int damage value from an HP entry yields an int that needs a cast, and a value below
		/// -32768 wraps.
		/// </summary>
		public short[] gchr_hp = new short[115];   // 115
		public short[] gchr_hp_max = new short[115];   // 115
		public sbyte[] gchr_image_num = new sbyte[115];   // 115
		public sbyte[] gchr_make_ang = new sbyte[115];   // 115
		public sbyte[] gchr_make_muki = new sbyte[115];   // 115
		public short[] gchr_make_x = new short[115];   // 115
		public short[] gchr_make_y = new short[115];   // 115
		public int[] gchr_make_z = new int[115];   // 115
		public sbyte[] gchr_move_muki = new sbyte[115];   // 115
		public short[] gchr_move_type = new short[115];   // 115
		public sbyte[] gchr_mtk_cnt = new sbyte[115];   // 115
		public sbyte[] gchr_muki = new sbyte[115];   // 115
		public sbyte[] gchr_muki_chg = new sbyte[115];   // 115
		public short[] gchr_object_x = new short[115];   // 115
		public short[] gchr_object_y = new short[115];   // 115
		public int[] gchr_object_z = new int[115];   // 115
		public sbyte[] gchr_ofs_x = new sbyte[115];   // 115
		public sbyte[] gchr_ofs_y = new sbyte[115];   // 115
		public sbyte[] gchr_old_move = new sbyte[115];   // 115
		public short[] gchr_old_x = new short[115];   // 115
		public short[] gchr_old_y = new short[115];   // 115
		public int[] gchr_old_z = new int[115];   // 115
		public int[] gchr_out_cnt = new int[115];   // 115
		public sbyte[] gchr_ptn_cnt = new sbyte[115];   // 115
		public sbyte[] gchr_rot_add = new sbyte[115];   // 115
		public int[] gchr_rot_cnt = new int[115];   // 115
		public sbyte[] gchr_rot_muki = new sbyte[115];   // 115
		public sbyte[] gchr_spc = new sbyte[115];   // 115
		public short[] gchr_spd = new short[115];   // 115
		public short[] gchr_spd_x = new short[115];   // 115
		public short[] gchr_spd_y = new short[115];   // 115
		public short[] gchr_stat_idx = new short[115];   // 115
		public sbyte[] gchr_stp_cnt = new sbyte[115];   // 115
		public short[] gchr_str = new short[115];   // 115
		public sbyte[] gchr_talk_flg = new sbyte[115];   // 115
		public sbyte[] gchr_think_cnt = new sbyte[115];   // 115
		public short[] gchr_think_val = new short[115];   // 115
		public short[] gchr_up_disp_alp = new short[8];   // 8
		public short[] gchr_up_disp_img = new short[8];   // 8
		public short[] gchr_up_disp_pat = new short[8];   // 8
		public short[] gchr_up_disp_pri = new short[8];   // 8
		public short[] gchr_up_disp_x = new short[8];   // 8
		public short[] gchr_up_disp_y = new short[8];   // 8
		public short[] gchr_up_disp_zom = new short[8];   // 8
		public sbyte[] gchr_weight = new sbyte[115];   // 115
		/// <summary>
		/// gchr_x and gchr_y are shorts, but gchr_z is an int. Copying a height into a short field
		/// needs a cast.
		/// </summary>
		public short[] gchr_x = new short[115];   // 115
		public short[] gchr_y = new short[115];   // 115
		public int[] gchr_z = new int[115];   // 115
		public short[] getItem = new short[12];   // 12
		public int[] get_mon_img_idx = new int[2];   // 2?
		public short[] get_skill_tbl_idx = new short[4];   // 4
		public int[] guilty_amr_cnt = new int[12];   // 12?
		public sbyte[][] hako_nose_chr = new sbyte[2][];   // 2 x 9
		/// <summary>
		/// have_item_list holds 303 shorts, one more than bh_item_list above. An index valid in one
		/// is not always valid in the other.
		/// </summary>
		public short[] have_item_list = new short[303];   // 303?
		public short[] image_ptn = new short[64];   // ?
		public short[][] img_req_data = new short[100][];   // 100 x 8
		/// <summary>
		/// With 256 slots, an index taken from a byte is always in range. An sbyte index widens
		/// with its sign, so (sbyte)-1 indexes -1 and throws, while casting it to byte first gives
		/// 255.
		/// </summary>
		public int[] img_type_tbl = new int[256];   // 256?
		public int[] itemDspBseX = new int[8];   // 8?
		public int[] itemDspBseY = new int[8];   // 8?
		public int[] itemDspCnt = new int[8];   // 8
		public short[] itemDspEfe = new short[8];   // 8
		public short[] itemDspIdx = new short[8];   // 8?
		public int[] itemDspPosX = new int[8];   // 8
		public int[] itemDspPosY = new int[8];   // 8
		public short[] itemDspSpdX = new short[8];   // 8?
		public int[] itemDspSpdY = new int[8];   // 8?
		public int[] itemDspTch = new int[8];   // 8?
		public short[][] jinkei_mov_add = new short[4][];   // 4 x 2
		public short[][] jinkei_pos_buf = new short[4][];   // 4 x 2
		/// <summary>
		/// This rectangular table is fully allocated with 8 rows of 14 ints, 112 in total, all 0.
		/// It is read as job_brain_tbl[row, col].
		/// </summary>
		public int[,] job_brain_tbl = new int[8, 14];   // by character id (8) x 14
		public short[] kabau_chr_idx = new short[4];   // 4
		public int[] kabau_dam_draw_wait = new int[4];   // 4
		public int[] kabau_target_idx = new int[4];   // 4
		public short[] kakin_hensu = new short[20];   // 20
		public int[] kakoi_num = new int[32];   // ?
		public int[] kasan_sp_num = new int[4];   // 4
		public short[] keep_ace_tbl = new short[6];   // 6
		public short[,] keep_act_que_tbl = new short[12, 2];   // 12 x 2?
		public short[] keep_amr_tbl = new short[6];   // 6
		public sbyte[] keep_chr_narabi = new sbyte[4];   // 4
		public short[] keep_msg_game = new short[3];   // 3
		public string[] keep_res_msg = new string[4];   // 4?
		public short[] keep_wep_tbl = new short[6];   // 6
		public short[] kotei_flo_num = new short[16];   // 16
		public short[] kotei_flo_sx = new short[16];   // 16
		public short[] kotei_flo_sy = new short[16];   // 16
		public short[] kotei_flo_x = new short[16];   // 16
		public short[] kotei_flo_y = new short[16];   // 16
		public bool[] kp_small_emy_flg = new bool[6];   // 6?
		/// <summary>
		/// li_chk_buff has 90 null rows. Once every row is allocated at the noted width of 100, it
		/// holds 9000 shorts.
		/// </summary>
		public short[][] li_chk_buff = new short[90][];   // 90 x 100
		public short[][] li_other_data = new short[90][];   // 90 x 6
		public short[][] li_req_data = new short[100][];   // 100 x 5
		public int[] lift_chr_flg = new int[10];   // 10
		public int[] lift_chr_num = new int[10];   // 10
		public sbyte[][] lvup_ani = new sbyte[4][];   // 4 x 4
		public sbyte[][] lvup_cnt = new sbyte[4][];   // 4 x 4
		public int[] makFlgIdx = new int[115];   // 115
		public int[] makMedalIdx = new int[115];   // 115?
		public int[] makMstIdx = new int[115];   // 115?
		public int[] makObjIdx = new int[115];   // 115?
		public int[] makParDat = new int[5];   // 5?
		public int[] makWorpIdx = new int[100];   // 100?
		/// <summary>
		/// Each map grid has 250 null rows. Once every row is allocated at width 250, an int grid
		/// such as map_data holds 62500 ints, about 250 KB, and an sbyte grid holds 62500 bytes.
		/// </summary>
		public sbyte[][] map_atr_cnt = new sbyte[250][];   // 250 x 250
		public sbyte[][] map_dat_height = new sbyte[250][];   // 250 x 250
		public int[][] map_data = new int[250][];   // 250 x 250
		public int[][] map_data_put = new int[250][];   // 250 x 250
		public sbyte[][] map_emy_data = new sbyte[250][];   // 250 x 250
		public sbyte[][] map_ex_data = new sbyte[250][];   // 250 x 250
		public short[][] map_ex_data_hit = new short[250][];   // 250 x 250
		public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];   // 4 x 2
		public short[][] map_mon_pat_tbl = new short[3][];   // 3 x 6
		public short[][] map_mon_put_dat = new short[6][];   // 6 x 2
		public short[] map_mon_use_img = new short[3];   // 3
		/// <summary>
		/// The seven map_top_obj_ arrays all hold 400 entries, so one object index from 0 to 399
		/// reaches the same slot in each.
		/// </summary>
		public int[] map_top_obj_ptn = new int[400];   // 400
		public int[] map_top_obj_spdx = new int[400];   // 400
		public int[] map_top_obj_spdy = new int[400];   // 400
		public int[] map_top_obj_time = new int[400];   // 400
		public sbyte[] map_top_obj_use = new sbyte[400];   // 400
		public int[] map_top_obj_x = new int[400];   // 400
		public int[] map_top_obj_y = new int[400];   // 400
		public sbyte[][] map_worp = new sbyte[100][];   // 100 x 11
		/// <summary>
		/// mem_flg, mem_flg_btl and mem_flg_q are separate arrays of 2000. Assigning one array
		/// field to another makes both names share one array, while Array.Copy copies the values
		/// into a separate one.
		/// </summary>
		public sbyte[] mem_flg = new sbyte[2000];   // 2000
		public sbyte[] mem_flg_btl = new sbyte[2000];   // 2000
		public sbyte[] mem_flg_q = new sbyte[2000];   // 2000
		/// <summary>
		/// The hensu arrays hold shorts, so a stored value must fit -32768 to 32767. Adding to an
		/// entry with += narrows back silently and wraps.
		/// </summary>
		public short[] mem_hensu = new short[2000];   // 2000
		public short[] mem_hensu_btl = new short[2000];   // 2000
		public short[] mem_hensu_q = new short[2000];   // 2000
		/// <summary>
		/// menu_one_page_data and the three shop_ arrays all have 334 entries, so an index from 0
		/// to 333 is valid in each. The strings here start as null.
		/// </summary>
		public string[] menu_one_page_data = new string[334];   // 334
		public string menu_title;
		public int[] mimic_idx_tbl = new int[8];   // 8
		public short[] mon_set_area_tbl = new short[6];   // 6
		public short[][] monster_dat_tbl = new short[6][];   // 6 x 18
		public short[] mov_yuka_chk_chr = new short[2];   // 2
		public short[] mov_yuka_x = new short[2];   // 2
		public short[] mov_yuka_y = new short[2];   // 2
		/// <summary>
		/// The move_ tables have 16 null rows each, and each row must be allocated before its
		/// entries can be used.
		/// </summary>
		public sbyte[][] move_alpha = new sbyte[16][];   // 16 x 20
		public int[] move_alpha_now = new int[16];   // 16
		public int[] move_alpha_obj = new int[16];   // 16
		public int[] move_alpha_spd = new int[16];   // 16
		public sbyte[][] move_alpha_time = new sbyte[16][];   // 16 x 20
		public sbyte[][] move_ang = new sbyte[16][];   // 16 x 20
		public sbyte[][] move_ang_cnt = new sbyte[16][];   // 16 x 20
		public short[] move_chr_spd_mem = new short[16];   // 16
		/// <summary>
		/// Four levels must be allocated before move_cmd_para[a][b][c][d] can be reached. Only the
		/// outer 16 slots exist here.
		/// </summary>
		public short[][][][] move_cmd_para = new short[16][][][];   // 16 x 20 x 1 x 6
		public sbyte[][][] move_efe_para = new sbyte[16][][];   // 16 x 20 x 7
		public int[][] move_flg_clr = new int[16][];   // 16 x 20
		public int[][] move_flg_set = new int[16][];   // 16 x 20
		public short[][][][] move_fset_para = new short[16][][][];   // 16 x 20 x 1 x 2
		public short[][][][] move_hset_para = new short[16][][][];   // 16 x 20 x 1 x 2
		public sbyte[][] move_jmp = new sbyte[16][];   // 16 x 20
		public int[] move_lop_flg = new int[16];   // 16
		public sbyte[][] move_muki = new sbyte[16][];   // 16 x 20
		public int[] move_pos_cnt = new int[16];   // 16
		public int[] move_pos_idx = new int[16];   // 16
		public short[][] move_pos_x = new short[16][];   // 16 x 20
		public short[][] move_pos_y = new short[16][];   // 16 x 20
		public sbyte[][] move_pru_cnt = new sbyte[16][];   // 16 x 20
		public short[][] move_ptn_num = new short[16][];   // 16 x 20
		public sbyte[][] move_pyon_cnt = new sbyte[16][];   // 16 x 20
		public sbyte[][] move_pyon_rot = new sbyte[16][];   // 16 x 20
		public sbyte[][][] move_snd_para = new sbyte[16][][];   // 16 x 20 x 2
		public short[][] move_spd = new short[16][];   // 16 x 20
		public short[][] move_wait = new short[16][];   // 16 x 20
		public short[] move_wait_time = new short[16];   // 16
		/// <summary>
		/// The msg_if_jmp_ arrays each have two entries, so a condition index must be 0 or 1.
		/// </summary>
		public int[] msg_if_jmp_lavel = new int[2];   // 2?
		public int[] msg_if_jmp_lavel_adr = new int[2];   // 2?
		public int[] msg_if_jmp_map = new int[2];   // 2?
		public int[] msg_if_jmp_muki = new int[2];   // 2?
		public int[] msg_if_jmp_x = new int[2];   // 2?
		public int[] msg_if_jmp_y = new int[2];   // 2?
		public int[] msg_num = new int[3];   // 3?
		public int[] mst_eve_num = new int[20];   // 20?
		public int[] mst_eve_pat = new int[20];   // 20
		public sbyte[] mst_eve_thk = new sbyte[20];   // 20?
		public short[] mst_img_tbl = new short[6];   // 6
		public int[] mst_mov_typ = new int[115];   // 115?
		public bool[] nor_atk_cri_flg = new bool[12];   // 12
		public bool[] nor_atk_hit_flg = new bool[12];   // 12
		public short[] now_monster_group_tbl = new short[6];   // 6
		public int[,] obj_ani_end_req_dat = new int[27, 2];   // 27 x 2?
		public string[] obj_ani_end_req_name = new string[27];   // 27
		public int[] oldMapX = new int[2];   // 2
		public int[] oldMapY = new int[2];   // 2
		public int[] opt_sound_chg_flg = new int[3];   // 3
		public int[] over_kill_num = new int[12];   // 12
		public short[] ply_act_mov_pos = new short[6];   // 6?
		public short[] ply_act_mov_sub = new short[6];   // 6
		public int[] ply_dam = new int[115];   // 115?
		public sbyte[] ply_fmov_muki = new sbyte[115];   // 115?
		public int[] ply_fmov_spd = new int[115];   // 115?
		public int[] ply_fmov_x = new int[115];   // 115?
		public int[] ply_fmov_y = new int[115];   // 115?
		/// <summary>
		/// ply_name_tbl has seven null strings until each name is stored.
		/// </summary>
		public string[] ply_name_tbl = new string[7];   // 7
		public short[][] ply_pos_buf = new short[12][];   // 12 x 2
		public int[] ply_rep_pos_flg = new int[2];   // 2
		public int[] ply_slw_cnt = new int[2];   // 2?
		public short[] ply_spd_chg = new short[2];   // 2?
		public short[][] ran_move_tag_pos = new short[7][];   // 7 x 2
		public sbyte[] ran_move_wait = new sbyte[7];   // 7
		public sbyte[] renkei_atk_chr_idx = new sbyte[12];   // 12
		public bool[] renkei_atk_clr_flg = new bool[12];   // 12
		public bool[] renkei_atk_hit_flg = new bool[12];   // 12
		public short[][] req_chk_buff = new short[100][];   // 100 x 2
		public short[][] req_dam_tbl = new short[180][];   // 180 x 9
		public int[] req_dam_tbl_num = new int[180];   // 180
		public sbyte[] req_sound = new sbyte[2];   // 2?
		public int[] ret_btl_pha = new int[2];   // 2?
		public int[] ret_idx = new int[7];   // 7
		public string[] rnd_msg_tmp = new string[8];   // 8?
		/// <summary>
		/// sav_tmp_dat and sav_tmp_dat_name each have three null rows, and each row must be
		/// allocated before its values are read.
		/// </summary>
		public short[][] sav_tmp_dat = new short[3][];   // 3 x 89
		public string[][] sav_tmp_dat_name = new string[3][];   // 3 x 6
		public short[] scr_btl_wait = new short[4];   // 4
		public short[] scr_btl_wait_chr = new short[4];   // 4
		public int[] scr_btl_wait_dat = new int[4];   // 4
		public int[] scr_btl_wait_label = new int[4];   // 4
		/// <summary>
		/// With 65536 slots, any ushort is a valid index, while an int index must stay in 0 to
		/// 65535.
		/// </summary>
		public sbyte[] scr_data = new sbyte[65536];   // ?
		/// <summary>
		/// scr_flg and scr_hensu are separate from mem_flg and mem_hensu even though all four have
		/// 2000 entries. Writing one set leaves the other unchanged.
		/// </summary>
		public sbyte[] scr_flg = new sbyte[2000];   // 2000
		public short[] scr_hensu = new short[2000];   // 2000
		public int[] scr_label = new int[200];   // 200
		/// <summary>
		/// scr_msg and scr_msg_cnt both have three entries. The strings start as null until each is
		/// assigned.
		/// </summary>
		public string[] scr_msg = new string[3];   // 3
		public int[] scr_msg_cnt = new int[3];   // 3
		/// <summary>
		/// scr_stop has 50 null rows, and each needs its own short array before its values can be
		/// read.
		/// </summary>
		public short[][] scr_stop = new short[50][];   // 50 x 4
		public sbyte[] shop_buy_num_list = new sbyte[334];   // 334
		public short[] shop_item_list = new short[334];   // 334
		public int[] shop_price_list = new int[334];   // 334
		/// <summary>
		/// A field initializer cannot read instance members, so USER_KEY_BUTTON_MAX is a static or
		/// constant member reachable from this nested class. Its value sets the number of row
		/// slots, each starting null.
		/// </summary>
		public short[][] si_req_data = new short[USER_KEY_BUTTON_MAX][];   // ? x 12
		public short[] sikake_chk_y = new short[16];   // ?
		public int[] sikake_num = new int[16];   // ?
		public int[] skill_fore_use_flg = new int[6];   // 6
		public string[] soft_label = new string[2];   // 2
		public sbyte[] sort_chr_tbl = new sbyte[6];   // 6?
		public short[] stat_icon_draw_time = new short[6];   // 6
		public bool[][] steal_end_chk = new bool[6][];   // 6 x 2
		public short[] steal_item_no = new short[6];   // 6
		public string[] steal_msg = new string[6];   // 6
		public long[] suberi_key = new long[2];   // 2?
		/// <summary>
		/// Each tama_ array has exactly one element. Only index 0 is valid, and index 1 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int[] tama_alpha = new int[1];   // 1
		public int[] tama_ani_cnt = new int[1];   // 1
		public int[] tama_blink = new int[1];   // 1
		public int[] tama_cnt = new int[1];   // 1
		public int[] tama_data = new int[1];   // 1
		public short[] tama_deg = new short[1];   // 1
		public int[] tama_deg_add = new int[1];   // 1
		public short[] tama_efe = new short[1];   // 1
		public int[] tama_flg = new int[1];   // 1
		public int[] tama_han = new int[1];   // 1
		public int[] tama_han_add = new int[1];   // 1
		public sbyte[] tama_height = new sbyte[1];   // 1
		public int[] tama_img = new int[1];   // 1
		public int[] tama_img_pat = new int[1];   // 1
		public int[] tama_img_pat_base = new int[1];   // 1
		public int[] tama_life_cnt = new int[1];   // 1
		public int[] tama_lv = new int[1];   // 1
		public int[] tama_make_chr = new int[1];   // 1
		public int[] tama_map_not_hit_cnt = new int[1];   // 1
		public sbyte[] tama_near_search_cnt = new sbyte[1];   // 1
		public int[] tama_near_search_deg = new int[1];   // 1
		public sbyte[] tama_next = new sbyte[1];   // 1
		public int[] tama_next_cnt = new int[1];   // 1
		public int[] tama_next_fre = new int[1];   // 1
		public int[] tama_next_spd = new int[1];   // 1
		public int[] tama_ofs_chr = new int[1];   // 1
		public int[] tama_sch = new int[1];   // 1
		public short[] tama_search_dis = new short[1];   // 1
		public int[] tama_search_wait = new int[1];   // 1
		public short[] tama_size_x = new short[1];   // 1
		public short[] tama_size_y = new short[1];   // 1
		public int[] tama_spd = new int[1];   // 1
		public short[] tama_spd_x = new short[1];   // 1
		public short[] tama_spd_y = new short[1];   // 1
		public short[] tama_str = new short[1];   // 1
		public short[] tama_tim = new short[1];   // 1
		public int[] tama_wait = new int[1];   // 1
		public int[] tama_x = new int[1];   // 1
		public int[] tama_y = new int[1];   // 1
		public int[] tama_zan_pat = new int[1];   // 1
		public int[] tama_zan_pat2 = new int[1];   // 1
		public int[] tama_zof_x = new int[1];   // 1
		public int[] tama_zof_y = new int[1];   // 1
		public int[] tama_zoom = new int[1];   // 1
		public sbyte[] tbox_map_idx_tbl = new sbyte[32];   // 32
		public short[] tefe_lock_tbl = new short[100];   // 100
		/// <summary>
		/// texture_load_flg has 300 entries, the same as the outer level of _tex_size, so one index
		/// from 0 to 299 fits both.
		/// </summary>
		public bool[] texture_load_flg = new bool[300];   // 300?
		public short[] throw_chk_pos = new short[2];   // 2?
		public short[][] time_stop_data = new short[8][];   // 8 x 4
		public short[] tmp_hensu = new short[267];   // 267
		public short[] toki_btl_act_ring_ico = new short[12];   // 12
		public short[] toki_btl_skl_use_select = new short[12];   // 12
		public int[] tokkou_exec_idx = new int[6];   // 6
		public int[] top_draw_alpha = new int[2];   // 2
		public int[] top_draw_idx = new int[2];   // 2
		public int[] top_draw_kage = new int[2];   // 2
		public short[] top_draw_pat = new short[2];   // 2
		public int[] top_draw_rgb_alpha = new int[2];   // 2
		public int[] top_draw_x = new int[2];   // 2
		public int[] top_draw_y = new int[2];   // 2
		/// <summary>
		/// top_msg has 30 strings, starting null, and top_msg_tbl has 30 null rows. An index from 0
		/// to 29 is valid for both.
		/// </summary>
		public string[] top_msg = new string[30];   // 30
		public short[][] top_msg_tbl = new short[30][];   // 30 x 8
		public short[][] uin_posi = new short[4][];   // 4 x 4
		/// <summary>
		/// Each v2_ array has two entries, which fits v2_scr_idx values of 0 and 1.
		/// </summary>
		public int[] v2_add_scr_x = new int[2];   // 2
		public int[] v2_add_scr_y = new int[2];   // 2
		public int[] v2_mini_scr_put_dot_size_x = new int[2];   // 2
		public int[] v2_mini_scr_put_dot_size_y = new int[2];   // 2
		public int[] v2_mini_scr_put_size_x = new int[2];   // 2
		public int[] v2_mini_scr_put_size_y = new int[2];   // 2
		public int[] v2_mini_scr_x = new int[2];   // 2
		public int[] v2_mini_scr_y = new int[2];   // 2
		public int[] v2_old_scr_x = new int[2];   // 2
		public int[] v2_old_scr_y = new int[2];   // 2
		public int[] v2_scr_max_x = new int[2];   // 2
		public int[] v2_scr_max_y = new int[2];   // 2
		public int[] v2_scr_min_x = new int[2];   // 2
		public int[] v2_scr_min_y = new int[2];   // 2
		public int[] v2_scr_now_x = new int[2];   // 2
		public int[] v2_scr_now_y = new int[2];   // 2
		public int[] v2_scr_ofs_x = new int[2];   // 2
		public int[] v2_scr_ofs_y = new int[2];   // 2
		public int[] v2_scr_put_dot_size_x = new int[2];   // 2
		public int[] v2_scr_put_dot_size_y = new int[2];   // 2
		public int[] v2_scr_put_size_x = new int[2];   // 2
		public int[] v2_scr_put_size_y = new int[2];   // 2
		public int[] v2_scr_x = new int[2];   // 2
		public int[] v2_scr_y = new int[2];   // 2
		/// <summary>
		/// The wk_move_ arrays have one level fewer than their move_ counterparts, and their length
		/// of 20 matches the inner width noted for those rows.
		/// </summary>
		public sbyte[] wk_move_alpha = new sbyte[20];   // 20?
		public sbyte[] wk_move_alpha_time = new sbyte[20];   // 20?
		public sbyte[] wk_move_ang = new sbyte[20];   // 20?
		public sbyte[] wk_move_ang_cnt = new sbyte[20];   // 20?
		/// <summary>
		/// wk_move_cmd_para has 20 null rows, and each row needs its own inner arrays before
		/// wk_move_cmd_para[b][c][d] can be read.
		/// </summary>
		public short[][][] wk_move_cmd_para = new short[20][][];   // 20 x 1 x 6
		public sbyte[][] wk_move_efe_para = new sbyte[20][];   // 20 x 7
		public int[] wk_move_flg_clr = new int[20];   // 20?
		public int[] wk_move_flg_set = new int[20];   // 20?
		public short[][][] wk_move_fset_para = new short[20][][];   // 20 x 1 x 2
		public short[][][] wk_move_hset_para = new short[20][][];   // 20 x 1 x 2
		public sbyte[] wk_move_jmp = new sbyte[20];   // 20?
		public sbyte[] wk_move_muki = new sbyte[20];   // 20?
		public short[] wk_move_pos_x = new short[20];   // 20?
		public short[] wk_move_pos_y = new short[20];   // 20?
		public sbyte[] wk_move_pru_cnt = new sbyte[20];   // 20?
		public short[] wk_move_ptn_num = new short[20];   // 20?
		public sbyte[] wk_move_pyon_cnt = new sbyte[20];   // 20?
		public sbyte[] wk_move_pyon_rot = new sbyte[20];   // 20?
		public sbyte[][] wk_move_snd_para = new sbyte[20][];   // 20 x 2
		public short[] wk_move_spd = new short[20];   // 20?
		public short[] wk_move_wait = new short[20];   // 20?
		/// <summary>
		/// The worp_ arrays all hold 100 entries, so one index from 0 to 99 reaches the same slot
		/// in each.
		/// </summary>
		public short[] worp_atr_size_x = new short[100];   // 100?
		public short[] worp_atr_size_y = new short[100];   // 100?
		public sbyte[] worp_bit_num = new sbyte[100];   // 100?
		public sbyte[] worp_flg = new sbyte[100];   // 100
		public sbyte[] worp_height = new sbyte[100];   // 100?
		public sbyte[] worp_image_num = new sbyte[100];   // 100?
		public sbyte[] worp_map_name = new sbyte[100];   // 100?
		public sbyte[] worp_muki = new sbyte[100];   // 100?
		/// <summary>
		/// worp_para has 100 null rows, and each needs its own int array before worp_para[i][j] can
		/// be used.
		/// </summary>
		public int[][] worp_para = new int[100][];   // 100 x 4
		public sbyte[] worp_para_cnt = new sbyte[100];   // 100?
		public short[] worp_x = new short[100];   // 100?
		public int[] worp_x_ofs = new int[100];   // 100?
		public short[] worp_y = new short[100];   // 100?
		public int[] worp_y_ofs = new int[100];   // 100?
	}
}
