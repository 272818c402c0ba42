/*
 * Loads a binary effect file into lookup tables and manages a pool of 100 effect slots.
 * LoadEffectData reads the resource into the shared any_buff and passes it to readb_efe_data. That
 * method decodes an eight-entry header and then each section into the ply_* tables, indexed by
 * file number; efe_buff_reset releases those tables. efe_all_reset clears the slot pool,
 * effect_request and efe_req fill it, efe_kill empties single slots, and efe_control sweeps it,
 * freeing every occupied slot once req_efe_idx has dropped to zero. The remaining helpers wrap
 * angles, pack colours, and turn, rotate or offset sprite positions, dividing sin_get/cos_get
 * products by 4096 and honouring the mirror signs pmx and pmy.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Per-slot timer, zeroed by efe_init; the per-slot arrays in this file have 100 entries, one
	/// per effect slot.
	/// </summary>
	int[] all_efe_time = new int[100];
	/// <summary>
	/// Per-slot animation arrays; only the outer level is created here, while efe_init and
	/// efe_end_check index each inner array up to KEY_DIR_29 entries. An efe_ani_idx entry that
	/// reads 255 when masked unsigned counts as finished in efe_end_check.
	/// </summary>
	sbyte[][] efe_ani_cnt = new sbyte[100][];
	sbyte[][] efe_ani_idx = new sbyte[100][];
	/// <summary>
	/// Number of finished tracks needed to end the slot; efe_init sets it to -1.
	/// </summary>
	int[] efe_buff_data_efe_ani_end_idx = new int[100];
	/// <summary>
	/// The static per-slot arrays are shared by every gameSystem instance, unlike the other
	/// per-slot arrays here.
	/// </summary>
	static short[] efe_buff_data_efe_file_no = new short[100];
	int[] efe_buff_data_end_flg = new int[100];
	static sbyte[] efe_buff_data_mode = new sbyte[100];
	/// <summary>
	/// Size factor per slot: 1 after efe_init, then overwritten by the size argument of efe_req.
	/// </summary>
	static float[] efe_buff_data_size = new float[100];
	int[] efe_buff_data_wait_cnt = new int[100];
	/// <summary>
	/// Effect camera state, reset by effect_request before every request.
	/// </summary>
	int efe_cam_idx;
	bool efe_cam_idx_off_flg;
	int efe_cam_time;
	/// <summary>
	/// Animation scales where 4096 leaves values unchanged; spr_turn multiplies by
	/// efe_rol_ani_scale and then shifts right by 12.
	/// </summary>
	short efe_mov_ani_scale;
	/// <summary>
	/// Record count of the whole-effect section from the last decoded file.
	/// </summary>
	short efe_num_max;
	short efe_rol_ani_scale;
	/// <summary>
	/// Record counts per decoded file. These and all ply_* tables have one entry, so efe_file_cnt
	/// must be 0. efe_buff_reset uses them as loop bounds but does not clear them.
	/// </summary>
	short[] EnPtnDataCnt = new short[1];
	short[] EPtnDataCnt = new short[1];
	short[] KmPtnDataCnt = new short[1];
	/// <summary>
	/// For each line record, the line count of each segment, filled only when the line section is
	/// decoded.
	/// </summary>
	short[][][] line_cnt_keep = new short[1][][];
	short[] LiPtnDataCnt = new short[1];
	short[] MPtnDataCnt = new short[1];
	/// <summary>
	/// Reset to 0 by efe_all_reset.
	/// </summary>
	int next_control_free;
	/// <summary>
	/// Slot whose animation efe_end_check inspects.
	/// </summary>
	sbyte now_buff_no;
	/// <summary>
	/// Decoded tables per file: each *_size array holds per-record counts and each *_data array one
	/// short array per record, laid out by readb_efe_data.
	/// </summary>
	sbyte[][] ply_cut_no = new sbyte[1][];
	short[][][] ply_efe_data = new short[1][][];
	sbyte[][] ply_efe_size = new sbyte[1][];
	short[][][] ply_en_data = new short[1][][];
	sbyte[][] ply_en_size = new sbyte[1][];
	short[][][] ply_img_data = new short[1][][];
	sbyte[][] ply_img_no = new sbyte[1][];
	sbyte[][] ply_img_size = new sbyte[1][];
	short[][][] ply_km_data = new short[1][][];
	sbyte[][] ply_km_size = new sbyte[1][];
	short[][][] ply_li_data = new short[1][][];
	sbyte[][] ply_li_size = new sbyte[1][];
	short[][][] ply_lip_data = new short[1][][];
	sbyte[][] ply_lip_size = new sbyte[1][];
	short[][][] ply_mov_data = new short[1][][];
	sbyte[][] ply_mov_size = new sbyte[1][];
	short[][][] ply_rol_data = new short[1][][];
	sbyte[][] ply_rol_size = new sbyte[1][];
	short[][][] ply_si_data = new short[1][][];
	sbyte[][] ply_si_size = new sbyte[1][];
	/// <summary>
	/// Mirror signs: a negative value flips that axis in set_mov_xy, and together the two signs
	/// pick the rotation direction in spr_rotate.
	/// </summary>
	sbyte pmx;
	sbyte pmy;
	short[] PtnDataCnt = new short[1];
	internal int req_efe_idx;	// battle effects still playing (ParticleScript2 counts them down)
	short[] RPtnDataCnt = new short[1];
	short[] SiPtnDataCnt = new short[1];
	/// <summary>
	/// Outputs of spr_turn.
	/// </summary>
	short spr_turn_x;
	short spr_turn_y;
	/// <summary>
	/// Decodes one effect file starting at buff_idx into table slot efe_file_cnt. The header is
	/// eight pairs of little-endian 16-bit words, a record count then a section offset, so it takes
	/// 32 bytes. A section is decoded only when the bytes consumed so far, counted from
	/// save_buff_idx, equal that section's offset. A section that fails this test is skipped
	/// without advancing: its record arrays stay allocated but hold nulls, and the next section is
	/// tested against the same position. Nothing is checked after the last section.
	/// </summary>
	private void readb_efe_data( sbyte[] buff, int buff_idx, int efe_file_cnt )
	{
		int		roop;
		int[ ]	Ptn_size = new  int[8];	//ｴﾌｪｸﾄﾃﾞｰﾀのデータサイズ
		int[ ]	Ptn_num = new  int[8];		//ｴﾌｪｸﾄﾃﾞｰﾀのデータ個数
		int		save_buff_idx = buff_idx;	
        int e = 0;
		
		// Little-endian 16-bit read: the low byte is masked to 0..255 and the sign-extended high
		// byte is shifted and masked into bits 8..15. So bytes 0x34, 0x12 give 0x1234 = 4660; the
		// short casts turn values above 32767 negative.
		Ptn_num[0] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		EPtnDataCnt[ efe_file_cnt ] = ( short )( Ptn_num[0] );
		efe_num_max = ( short )( Ptn_num[0] );
		
		// Outer tables are sized from the header counts before any section is tested, so a skipped
		// section still leaves arrays of the right length whose entries are null.
		ply_efe_data[ efe_file_cnt ] = new short[  Ptn_num[0] ][ ];
		ply_efe_size[ efe_file_cnt ] = new sbyte[  Ptn_num[0] ];
		buff_idx += 2;
		// Ptn_size[0] must be 32, the header length, for the first section to be decoded.
		Ptn_size[0] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[1] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		PtnDataCnt[ efe_file_cnt ] = ( short )( Ptn_num[1] );

		ply_img_data[ efe_file_cnt ] = new short[  Ptn_num[1] ][ ];
		ply_img_no[ efe_file_cnt ] = new sbyte[  Ptn_num[1] ];
		ply_cut_no[ efe_file_cnt ] = new sbyte[  Ptn_num[1] ];
		ply_img_size[ efe_file_cnt ] = new sbyte[  Ptn_num[1] ];
		buff_idx += 2;
		Ptn_size[1] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[2] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		MPtnDataCnt[ efe_file_cnt ] = ( short )( Ptn_num[2] );

		ply_mov_data[ efe_file_cnt ] = new short[  Ptn_num[2] ][ ];
		ply_mov_size[ efe_file_cnt ] = new sbyte[  Ptn_num[2] ];
		buff_idx += 2;
		Ptn_size[2] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[3] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		RPtnDataCnt[ efe_file_cnt ] = ( short )( Ptn_num[3] );

		ply_rol_data[ efe_file_cnt ] = new short[  Ptn_num[3] ][ ];
		ply_rol_size[ efe_file_cnt ] = new sbyte[  Ptn_num[3] ];
		buff_idx += 2;
		Ptn_size[3] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[4] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		LiPtnDataCnt[ efe_file_cnt ]	= ( short )( Ptn_num[4] );
						
		ply_li_data[ efe_file_cnt ] = new short[  Ptn_num[4] ][ ];
		ply_li_size[ efe_file_cnt ] = new sbyte[  Ptn_num[4] ];
		ply_lip_data[ efe_file_cnt ] = new short[  Ptn_num[4] ][ ];
		ply_lip_size[ efe_file_cnt ] = new sbyte[  Ptn_num[4] ];
		buff_idx += 2;
		Ptn_size[4] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[5] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		EnPtnDataCnt[ efe_file_cnt ]	= ( short )( Ptn_num[5] );
						
		ply_en_data[ efe_file_cnt ] = new short[  Ptn_num[5] ][ ];
		ply_en_size[ efe_file_cnt ] = new sbyte[  Ptn_num[5] ];
		buff_idx += 2;
		Ptn_size[5] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[6] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		SiPtnDataCnt[ efe_file_cnt ]	= ( short )( Ptn_num[6] );
						
		ply_si_data[ efe_file_cnt ] = new short[  Ptn_num[6] ][ ];
		ply_si_size[ efe_file_cnt ] = new sbyte[  Ptn_num[6] ];
		buff_idx += 2;
		Ptn_size[6] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
		Ptn_num[7] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		KmPtnDataCnt[ efe_file_cnt ] = ( short )( Ptn_num[7] );

		ply_km_data[ efe_file_cnt ] = new short[  Ptn_num[7] ][ ];
		ply_km_size[ efe_file_cnt ] = new sbyte[  Ptn_num[7] ];
		buff_idx += 2;
		Ptn_size[7] = ( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
		buff_idx += 2;
// ==========================================================================
		if( ( buff_idx - save_buff_idx ) == Ptn_size[0] ){
			/*--- ｴﾌｪｸﾄ(このEFEファイルの全体動作ﾊﾟﾀｰﾝ) ---*/
			for( roop = 0; roop < Ptn_num[0]; roop++ ){
				// Each whole-effect record is a one-byte count n followed by n 16-bit words; the
				// array has n+1 slots and the last stays 0. A record with n=3 uses 7 bytes.
				ply_efe_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff );
				ply_efe_data[ efe_file_cnt ][ roop ] = new short[ ply_efe_size[ efe_file_cnt ][ roop ] + 1 ];
				buff_idx ++;
				for( e = 0; e < ply_efe_size[ efe_file_cnt ][ roop ]; e++ ){
					ply_efe_data[ efe_file_cnt ][ roop ][ e ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) );
					buff_idx += 2;
				}
			}
		}
		
		// Image records start with three bytes: cut number, image number and point count n.
		if( ( buff_idx - save_buff_idx ) == Ptn_size[1] ){
			/*--- イメージ(この画像の動作ﾊﾟﾀｰﾝ) ---*/
			for( roop = 0; roop < Ptn_num[1]; roop++ ){
			// ｺﾏ番号
				ply_cut_no[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff ) ;
			// 画像番号
				ply_img_no[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx + 1 ] & 0xff ) ;
			// ﾃﾞｰﾀ・サイズ・単位
				ply_img_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx + 2 ] & 0xff ) ;
				// Points are stored interleaved, X at 2e and Y at 2e+1. Each takes three bytes, a
				// 16-bit X and an unsigned 8-bit Y, so a record with n=4 consumes 3+12 bytes.
				ply_img_data[ efe_file_cnt ][ roop ] = new short[ ply_img_size[ efe_file_cnt ][ roop ] * 2 ];
				buff_idx += 3;
				for( e = 0; e < ply_img_size[ efe_file_cnt ][ roop ]; e++ ){
				// X座標
					ply_img_data[ efe_file_cnt ][ roop ][ ( 0 ) + ( e * 2 ) ] = ( short )( ( buff[ buff_idx	] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) );
				// Y座標
					ply_img_data[ efe_file_cnt ][ roop ][ ( 1 ) + ( e * 2 ) ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff ) );
					buff_idx += 3;
				}
			}
		}
			
		if( ( buff_idx - save_buff_idx ) == Ptn_size[2] ){
			/*--- 移動(１動作分の移動情報) ---*/
			for( roop = 0; roop < Ptn_num[2]; roop++ ){
			// ｻｲｽﾞ・単位
				ply_mov_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff ) ;
				// Move record: count n, two 16-bit scale words in slots 0 and 1, then n steps of
				// 20 bytes, each unpacked into 14 slots starting at 2+14e, hence 14n+2 slots.
				ply_mov_data[ efe_file_cnt ][ roop ] = new short[ ply_mov_size[ efe_file_cnt ][ roop ] * 14 + 2 ];
				buff_idx ++;
			// ｽｹｰﾙX
				ply_mov_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
				buff_idx += 2;
			// ｽｹｰﾙY
				ply_mov_data[ efe_file_cnt ][ roop ][ 1 ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
				buff_idx += 2;

				for( e = 0; e < ply_mov_size[ efe_file_cnt ][ roop ]; e++ ){
				// 移動X座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 2 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx	] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) );
				// 移動Y座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 3 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff ) | ( buff[ buff_idx + 3 ] << 8 & 0xff00 ) );
				// 回転X座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 4 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 4 ] & 0xff ) | ( buff[ buff_idx + 5 ] << 8 & 0xff00 ) );
				// 回転Y座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 5 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 6 ] & 0xff ) | ( buff[ buff_idx + 7 ] << 8 & 0xff00 ) );
				// 移動縮尺X倍率
					ply_mov_data[ efe_file_cnt ][ roop ][ 6 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 8 ] );
				// 移動縮尺Y倍率
					ply_mov_data[ efe_file_cnt ][ roop ][ 7 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 9 ] );
				// 回転拡縮X座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 8 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 10 ] & 0xff ) );
				// 回転拡縮Y座標
					ply_mov_data[ efe_file_cnt ][ roop ][ 9 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 11 ] & 0xff ) );
				// 回転角度
					ply_mov_data[ efe_file_cnt ][ roop ][ 10 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 12 ] & 0xff ) | ( buff[ buff_idx + 13 ] << 8 & 0xff00 ) );
				// 拡大率Ｘ
					ply_mov_data[ efe_file_cnt ][ roop ][ 11 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 14 ] & 0xff ) );
				// 拡大率Ｙ
					ply_mov_data[ efe_file_cnt ][ roop ][ 12 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 15 ] & 0xff ) );
				// 移動明度
					ply_mov_data[ efe_file_cnt ][ roop ][ 13 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 16 ] & 0xff ) | ( buff[ buff_idx + 17 ] << 8 & 0xff00 ) );
				// 明度変化率
					ply_mov_data[ efe_file_cnt ][ roop ][ 14 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 18 ] & 0xff ) );
				// 参照する批評
					ply_mov_data[ efe_file_cnt ][ roop ][ 15 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 19 ] & 0xff ) );

					// A move step holds six 16-bit words and eight single bytes. Bytes read as
					// (short)buff[] or cast through sbyte keep their sign (-128..127); the two
					// masked with 0xff into short stay 0..255.
					buff_idx += 20;
				}
			}
		}
			
		if( ( buff_idx - save_buff_idx ) == Ptn_size[3] ){
			/*--- 回転(１動作分の移動情報) ---*/
			for( roop = 0; roop < Ptn_num[3]; roop++ ){
			// ｻｲｽﾞ・単位
				ply_rol_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff ) ;
				// Rotate records follow the move layout but begin with a one-byte centre X and a
				// 16-bit centre Y, three bytes in all. Each step is 19 bytes because the angle is
				// a single signed byte instead of a 16-bit word.
				ply_rol_data[ efe_file_cnt ][ roop ] = new short[ ply_rol_size[ efe_file_cnt ][ roop ] * 14 + 2 ];
				buff_idx ++;
			// 中心X座標
				ply_rol_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( ( buff[ buff_idx ] & 0xff ) ) ;
			// 中心Y座標
				ply_rol_data[ efe_file_cnt ][ roop ][ 1 ] = ( short )( ( buff[ buff_idx + 1 ] & 0xff ) | ( buff[ buff_idx + 2 ] << 8 & 0xff00 ) );
				buff_idx += 3;
				for( e = 0; e < ply_rol_size[ efe_file_cnt ][ roop ]; e++ ){
				// 移動X座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 2 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx	] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) );
				// 移動Y座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 3 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff ) | ( buff[ buff_idx + 3 ] << 8 & 0xff00 ) );
				// 回転X座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 4 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 4 ] & 0xff ) | ( buff[ buff_idx + 5 ] << 8 & 0xff00 ) );
				// 回転Y座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 5 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 6 ] & 0xff ) | ( buff[ buff_idx + 7 ] << 8 & 0xff00 ) );
				// 移動縮尺X倍率
					ply_rol_data[ efe_file_cnt ][ roop ][ 6 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 8 ] );
				// 移動縮尺Y倍率
					ply_rol_data[ efe_file_cnt ][ roop ][ 7 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 9 ] );
				// 回転拡縮X座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 8 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 10 ] );
				// 回転拡縮Y座標
					ply_rol_data[ efe_file_cnt ][ roop ][ 9 + ( e * 14 ) ] = ( short )( buff[ buff_idx + 11 ] );
				// 回転角度
					ply_rol_data[ efe_file_cnt ][ roop ][ 10 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 12 ] & 0xff ) );
				// 拡大率Ｘ
					ply_rol_data[ efe_file_cnt ][ roop ][ 11 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 13 ] & 0xff ) );
				// 拡大率Ｙ
					ply_rol_data[ efe_file_cnt ][ roop ][ 12 + ( e * 14 ) ] = ( sbyte )( ( buff[ buff_idx + 14 ] & 0xff ) );
				// 移動明度
					ply_rol_data[ efe_file_cnt ][ roop ][ 13 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 15 ] & 0xff ) | ( buff[ buff_idx + 16 ] << 8 & 0xff00 ) );
				// 明度変化率
					ply_rol_data[ efe_file_cnt ][ roop ][ 14 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 17 ] & 0xff ) );
					// Slot 15 of each step takes the last byte, unsigned.
					ply_rol_data[ efe_file_cnt ][ roop ][ 15 + ( e * 14 ) ] = ( short )( ( buff[ buff_idx + 18 ] & 0xff ) );

					// 19 bytes per rotate step. If the bytes consumed here differ from the next
					// offset in the header, every later section fails its offset test and is
					// skipped.
					buff_idx += 19;
				}
			}
		}
			
		if( ( buff_idx - save_buff_idx ) == Ptn_size[4] ){
			/*--- ライン(この画像の動作ﾊﾟﾀｰﾝ) ---*/
			int		work;
            int f;

            // line_cnt_keep is only allocated when this section is decoded; if it is skipped, this
            // file's entry stays null.
            line_cnt_keep[ efe_file_cnt ] = new short[  Ptn_num[4] ][ ];

			for( roop = 0; roop < Ptn_num[4]; roop++ ){
			// サイズ
				ply_li_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff );
				// Line record: segment count n, then total line count m, then four unsigned
				// parameter bytes in slots 0..3. Each segment adds a line-count byte and a reserve
				// byte at 4+2e and 5+2e, hence 2n+4 slots.
				ply_li_data[ efe_file_cnt ][ roop ] = new short[ ply_li_size[ efe_file_cnt ][ roop ] * 2 + 4 ];
				buff_idx += 1;
			// param2 line_size
				ply_lip_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff );
				// lip_data holds four values per line across all segments of the record, so the
				// segment line counts must add up to at most m.
				ply_lip_data[ efe_file_cnt ][ roop ] = new short[ ply_lip_size[ efe_file_cnt ][ roop ] * 4 ];
                line_cnt_keep[ efe_file_cnt ][ roop ] = new short[ ( int )ply_li_size[ efe_file_cnt ][ roop ] ];
				buff_idx += 1;
			// 画素強さ
				ply_li_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( ( buff[ buff_idx ] & 0xff ) ) ;
			// 太さ１
				ply_li_data[ efe_file_cnt ][ roop ][ 1 ] = ( short )( ( buff[ buff_idx + 1 ] & 0xff ) ) ;
			// 太さ２
				ply_li_data[ efe_file_cnt ][ roop ][ 2 ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff ) ) ;
			// GL_LINESかGL_LINE_LOOP
				ply_li_data[ efe_file_cnt ][ roop ][ 3 ] = ( short )( ( buff[ buff_idx + 3 ] & 0xff ) ) ;
				buff_idx += 4;
                // work counts the lines already written by earlier segments of this record, so the
                // quads of all segments are packed back to back.
                work = 0;

				for( e = 0; e < ply_li_size[ efe_file_cnt ][ roop ]; e++ ){
				// 線数
					ply_li_data[ efe_file_cnt ][ roop ][ 4 + ( e * 2 ) ] = ( short )( ( buff[ buff_idx ] & 0xff ) );
				// 予約数
					ply_li_data[ efe_file_cnt ][ roop ][ 5 + ( e * 2 ) ] = ( short )( ( buff[ buff_idx + 1 ] & 0xff ) );
					buff_idx += 2;
					line_cnt_keep[ efe_file_cnt ][ roop ][ e ] = ply_li_data[ efe_file_cnt ][ roop ][ 4 + ( e * 2 ) ];
					for( f = 0; f < ply_li_data[ efe_file_cnt ][ roop ][ 4 + ( e * 2 ) ]; f++ ){
						// Line quads are copied as raw signed bytes, so values above 127 come out
						// negative. Example: segment line counts 2 and 3 put the first segment at
						// lip indices 0..7 and, with work=2, the second at 8..19.
						ply_lip_data[ efe_file_cnt ][ roop ][ 0 + ( f * 4 ) + ( work * 4 ) ] = buff[ buff_idx ];		// line_cnt
						ply_lip_data[ efe_file_cnt ][ roop ][ 1 + ( f * 4 ) + ( work * 4 ) ] = buff[ buff_idx + 1 ];	// line_size
						ply_lip_data[ efe_file_cnt ][ roop ][ 2 + ( f * 4 ) + ( work * 4 ) ] = buff[ buff_idx + 2 ];	// kaiten
						ply_lip_data[ efe_file_cnt ][ roop ][ 3 + ( f * 4 ) + ( work * 4 ) ] = buff[ buff_idx + 3 ];	// type
						buff_idx += 4;
					}

					work += line_cnt_keep[ efe_file_cnt ][ roop ][ e ];
				}
			}
		}
			
		if( ( buff_idx - save_buff_idx ) == Ptn_size[5] ){
			/*--- エネ(全体に重複する拡張ｴﾌｪｸﾄﾃﾞｰﾀ) ---*/
			for( roop = 0; roop < Ptn_num[5]; roop++ ){
			// サイズ
				ply_en_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff );
				// Ene record: count n and one header byte in slot 0, then n steps of 10 bytes
				// unpacked into nine slots at 1+9e. The array is sized 10n+1, so slots past 9n
				// stay 0.
				ply_en_data[ efe_file_cnt ][ roop ] = new short[ ply_en_size[ efe_file_cnt ][ roop ] * 10 + 1 ];
				buff_idx++;
				ply_en_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( buff[ buff_idx ] & 0xff ) ;
				buff_idx++;
				for( e = 0; e < ply_en_size[ efe_file_cnt ][ roop ]; e++ ){
				// エネ時間
					ply_en_data[ efe_file_cnt ][ roop ][ 1 + ( e * 9 ) ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
				// エフェクト動作
					ply_en_data[ efe_file_cnt ][ roop ][ 2 + ( e * 9 ) ] = ( short )( buff[ buff_idx + 2 ] );
				// エフェクト行番号
					ply_en_data[ efe_file_cnt ][ roop ][ 3 + ( e * 9 ) ] = ( short )( buff[ buff_idx + 3 ] ) ;
				// エフェクトＸ座標
					ply_en_data[ efe_file_cnt ][ roop ][ 4 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 4 ] & 0xff ) ) ;
				// エフェクトＹ座標
					ply_en_data[ efe_file_cnt ][ roop ][ 5 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 5 ] & 0xff ) ) ;
				// エフェクトＺ座標
					ply_en_data[ efe_file_cnt ][ roop ][ 6 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 6 ] & 0xff ) ) ;
				// エフェクト効果
					ply_en_data[ efe_file_cnt ][ roop ][ 7 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 7 ] & 0xff ) );
				// エフェクト角度
					ply_en_data[ efe_file_cnt ][ roop ][ 8 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 8 ] & 0xff ) ) ;
				// エフェクト倍率
					ply_en_data[ efe_file_cnt ][ roop ][ 9 + ( e * 9 ) ] = ( sbyte )( ( buff[ buff_idx + 9 ] & 0xff ) ) ;
					// Each step is 10 bytes: a 16-bit time, two bytes cast straight to short and
					// six cast through sbyte, all keeping their sign.
					buff_idx += 10;
				}
			}
		}

		if( ( buff_idx - save_buff_idx ) == Ptn_size[6] ){
			/*--- 注視(１動作分の注視情報) ---*/
			for( roop = 0; roop < Ptn_num[6]; roop++ ){
			// サイズ
				ply_si_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff ) ;
				// Gaze record: count n and a default flag byte in slot 0, then n steps of 19 bytes
				// in 15 slots at 1+15e: four 16-bit words followed by eleven signed bytes.
				ply_si_data[ efe_file_cnt ][ roop ] = new short[ ply_si_size[ efe_file_cnt ][ roop ] * 15 + 1 ];
				buff_idx ++;
			// デフォルトフラグ
				ply_si_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( buff[ buff_idx ] & 0xff ) ;
				buff_idx ++;
				for( e = 0; e < ply_si_size[ efe_file_cnt ][ roop ]; e++ ){
				// 注視時間
					ply_si_data[ efe_file_cnt ][ roop ][ 1 + ( e * 15 ) ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00 ) ) ;
				// 注視X座標
					ply_si_data[ efe_file_cnt ][ roop ][ 2 + ( e * 15 ) ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff ) | ( buff[ buff_idx + 3 ] << 8 & 0xff00 ) ) ;
				// 注視Y座標
					ply_si_data[ efe_file_cnt ][ roop ][ 3 + ( e * 15 ) ] = ( short )( ( buff[ buff_idx + 4 ] & 0xff ) | ( buff[ buff_idx + 5 ] << 8 & 0xff00 ) ) ;
				// 注視Z座標
					ply_si_data[ efe_file_cnt ][ roop ][ 4 + ( e * 15 ) ] = ( short )( ( buff[ buff_idx + 6 ] & 0xff ) | ( buff[ buff_idx + 7 ] << 8 & 0xff00 ) ) ;
				// 視線点の上下
					ply_si_data[ efe_file_cnt ][ roop ][ 5 + ( e * 15 ) ] = ( short )( buff[ buff_idx + 8 ] );
				// カメラＸ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 6 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 9 ] & 0xff ) );
				// カメラＹ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 7 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 10 ] & 0xff ) );
				// カメラＺ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 8 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 11 ] & 0xff ) );
				// 視線移動Ｘ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 9 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 12 ] & 0xff ) );
				// 視線移動Ｙ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 10 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 13 ] & 0xff ) );
				// 視線移動Ｚ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 11 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 14 ] & 0xff ) );
				// 視線回転Ｘ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 12 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 15 ] & 0xff ) );
				// 視線回転Ｙ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 13 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 16 ] & 0xff ) );
				// 視線回転Ｚ座標
					ply_si_data[ efe_file_cnt ][ roop ][ 14 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 17 ] & 0xff ) );
					ply_si_data[ efe_file_cnt ][ roop ][ 15 + ( e * 15 ) ] = ( sbyte )( ( buff[ buff_idx + 18 ] & 0xff ) );
					
					buff_idx += 19;

				}
			}
		}
		
		if( ( buff_idx - save_buff_idx ) == Ptn_size[7] ){
			/*--- カメラ(１動作分の地図の動作情報) ---*/
			for( roop = 0; roop < Ptn_num[7]; roop++ ){
			// サイズ
				ply_km_size[ efe_file_cnt ][ roop ] = ( sbyte )( buff[ buff_idx ] & 0xff);
				// Camera record: count n and a default flag in slot 0, then n steps of 19 bytes in
				// 13 slots at 1+13e: six 16-bit words followed by seven signed bytes.
				ply_km_data[ efe_file_cnt ][ roop ] = new short[ ply_km_size[ efe_file_cnt ][ roop ] * 13 + 1 ];
				buff_idx ++;
			// デフォルトフラグ
				ply_km_data[ efe_file_cnt ][ roop ][ 0 ] = ( short )( buff[ buff_idx ] & 0xff ) ;
				buff_idx ++;
				for( e = 0; e < ply_km_size[ efe_file_cnt ][ roop ]; e++ ){
				// カメラ時間
					ply_km_data[ efe_file_cnt ][ roop ][ 1 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx ] & 0xff ) | ( buff[ buff_idx + 1 ] << 8 & 0xff00) );
				// カメラＸ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 2 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx + 2 ] & 0xff) | ( buff[ buff_idx + 3 ] << 8 & 0xff00) );
				// カメラＹ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 3 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx + 4 ] & 0xff) | ( buff[ buff_idx + 5 ] << 8 & 0xff00) );
				// カメラＺ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 4 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx + 6 ] & 0xff) | ( buff[ buff_idx + 7 ] << 8 & 0xff00) );
				// 視線点Ｘ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 5 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx + 8 ] & 0xff) | ( buff[ buff_idx + 9] << 8 & 0xff00) );
				// 視線点Ｙ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 6 + ( e * 13 ) ] = ( short )( ( buff[ buff_idx + 10 ] & 0xff) | ( buff[ buff_idx + 11 ] << 8 & 0xff00));
				// 視線点Ｚ座標
					ply_km_data[ efe_file_cnt ][ roop ][ 7 + ( e * 13 ) ] = ( short )( buff[ buff_idx + 12 ] );
				// タイプ
					ply_km_data[ efe_file_cnt ][ roop ][ 8 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 13 ] & 0xff ) );
				// 角度
					ply_km_data[ efe_file_cnt ][ roop ][ 9 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 14 ] & 0xff ) );
				// 拡大率X
					ply_km_data[ efe_file_cnt ][ roop ][ 10 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 15 ] & 0xff ) );
				// 拡大率Y
					ply_km_data[ efe_file_cnt ][ roop ][ 11 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 16 ] & 0xff ) );
				// 拡大率Z
					ply_km_data[ efe_file_cnt ][ roop ][ 12 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 17 ] & 0xff ) );
					ply_km_data[ efe_file_cnt ][ roop ][ 13 + ( e * 13 ) ] = ( sbyte )( ( buff[ buff_idx + 18 ] & 0xff ) );

				// Advances past the 19-byte step; any bytes after this last section are ignored.
				buff_idx += 19;

				}
			}
		}
	}

	/// <summary>
	/// Reads resource file_name into the shared any_buff from offset 0. The data is decoded into
	/// table slot efe_file_cnt only when res_data_read returns a positive value; otherwise the
	/// tables keep their previous contents.
	/// </summary>
	private void LoadEffectData( int file_name, int efe_file_cnt )
	{
      int ret;
		
		ret = res_data_read( Glb.Wk.game_system.gameLibWork,file_name, Glb.Wk.game_system.gameLibWork.any_buff, 0 );
		if( ret > 0 ){
			readb_efe_data( Glb.Wk.game_system.gameLibWork.any_buff, 0, efe_file_cnt );
		}

	}

	/// <summary>
	/// Drops every decoded table for the single file slot, clearing each record array before its
	/// container; the loop bound of 1 matches the one-entry tables. The lip tables are cleared
	/// using the line count, since they share it. The cut and image number arrays are nulled
	/// whether or not image data existed.
	/// </summary>
	private void efe_buff_reset()
	{
		int roop;

		for ( roop = 0; roop < 1; roop++ ) {
			if ( ply_efe_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < EPtnDataCnt[ roop ]; bunkai++ ){
					ply_efe_data[ roop ][ bunkai ] = null;
				}
				ply_efe_size[ roop ] = null;
				ply_efe_data[ roop ] = null;
			}
			
			if ( ply_rol_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < RPtnDataCnt[ roop ]; bunkai++ ){
					ply_rol_data[ roop ][ bunkai ] = null;
				}
				ply_rol_size[ roop ] = null;
				ply_rol_data[ roop ] = null;
			}

			if ( ply_mov_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < MPtnDataCnt[ roop ]; bunkai++ ){
					ply_mov_data[ roop ][ bunkai ] = null;
				}
				ply_mov_size[ roop ] = null;
				ply_mov_data[ roop ] = null;
			}

			if ( ply_img_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < PtnDataCnt[ roop ]; bunkai++ ){
					ply_img_data[ roop ][ bunkai ] = null;
				}
				ply_img_size[ roop ] = null;
				ply_img_data[ roop ] = null;
			}

			if ( ply_li_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < LiPtnDataCnt[ roop ]; bunkai++ ){
					ply_li_data[ roop ][ bunkai ] = null;
				}
				ply_li_size[ roop ] = null;
				ply_li_data[ roop ] = null;
			}

			if ( ply_lip_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < LiPtnDataCnt[ roop ]; bunkai++ ){
					ply_lip_data[ roop ][ bunkai ] = null;
				}
				ply_lip_size[ roop ] = null;
				ply_lip_data[ roop ] = null;
			}

			if ( ply_en_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < EnPtnDataCnt[ roop ]; bunkai++ ){
					ply_en_data[ roop ][ bunkai ] = null;
				}
				ply_en_size[ roop ] = null;
				ply_en_data[ roop ] = null;
			}
			
			if ( ply_km_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < KmPtnDataCnt[ roop ]; bunkai++ ){
					ply_km_data[ roop ][ bunkai ] = null;
				}
				ply_km_size[ roop ] = null;
				ply_km_data[ roop ] = null;
			}

			if ( ply_si_data[ roop ] != null ){
				int bunkai;

				for( bunkai = 0; bunkai < SiPtnDataCnt[ roop ]; bunkai++ ){
					ply_si_data[ roop ][ bunkai ] = null;
				}
				ply_si_size[ roop ] = null;
				ply_si_data[ roop ] = null;
			}
		
			ply_cut_no[ roop ] = null;
			ply_img_no[ roop ] = null;
		
		}
	}

	/// <summary>
	/// Counts the leading entries of efe_ani_idx for slot now_buff_no that read 255 (an sbyte -1),
	/// and returns 1 when that count is nonzero and at least efe_buff_data_efe_ani_end_idx.
	/// Example: end index 3 with the first three entries at 255 gives a count of 3, so 1. If the
	/// first entry is not 255 the count is 0 and the result is 0. With the end index at -1, a
	/// single leading 255 ends the effect.
	/// </summary>
	private int efe_end_check()
	{
		int	roop;

		roop = 0;
	// ｴﾌｪｸﾄ終了の位置を検出
		while( ( efe_ani_idx[ now_buff_no ][ roop ] & 0xff ) == 255 ){
			roop++;
			// The cap keeps the scan inside the KEY_DIR_29 entries of each slot.
			if ( roop == KEY_DIR_29 ) { break; }
		}
	// ｴﾌｪｸﾄ終了かオート動作の処理を行う
		if ( ( efe_buff_data_efe_ani_end_idx[ now_buff_no ] <= roop ) && ( roop != 0 ) ){
		// エフェクト終了
			return 1;
		}
	// エフェクト継続
		return 0;
	}

	/// <summary>
	/// Returns slot buff_no to its free state; efe_no -1 is the free marker that efe_req and
	/// efe_control test. It also resets the image drawing state (scale 100, alpha, rotation, flip,
	/// blink and depth flags) and sets both animation scales to 4096. Those fields are single
	/// values, not per slot, so initialising or killing any one slot resets them. The inner arrays
	/// of efe_ani_cnt and efe_ani_idx must already hold at least KEY_DIR_29 entries.
	/// </summary>
	private void efe_init( int buff_no )
	{
	int roop;

		shared_data.efe_buff_data_efe_no[ buff_no ]	 = -1;		// 使われていないバッファあり
		shared_data.efe_buff_data_x[ buff_no ]		 = 0;
		shared_data.efe_buff_data_y[ buff_no ]		 = 0;
		shared_data.efe_buff_data_z[ buff_no ]		 = 0;

		for( roop = 0; roop < KEY_DIR_29; roop++ ){
			efe_ani_cnt[ buff_no ][ roop ]			 = ( sbyte )( 0 );
			efe_ani_idx[ buff_no ][ roop ]			 = ( sbyte )( 0 );		// 使われていないバッファあり
		}
		efe_buff_data_efe_ani_end_idx[ buff_no ]	 = ( short )( -1 );
		efe_buff_data_wait_cnt[ buff_no ]			 = ( short )( 0 );
		efe_buff_data_end_flg[ buff_no ]	 		 = ( short )( 0 );
		efe_buff_data_mode[ buff_no ]				 = ( sbyte )( 0 );		// 使われていないバッファあり
		efe_buff_data_efe_file_no[ buff_no ]		 = ( short )( -1 );		// 使われていないバッファあり
		efe_buff_data_size[ buff_no ]				 = 1;
		all_efe_time[ buff_no ]			 			 = 0;
		oku_flg							 			 = 0;
		tenmetu_draw_flg				 			 = 0;
		img_scale_level					 			 = 100;
		img_kaiten_ang					 			 = 0;
		img_alpha_level					 			 = 0;
		img_hanten_mode					 			 = 0;
		efe_mov_ani_scale				 			 = 4096;
		efe_rol_ani_scale					 		 = 4096;
	}

	/// <summary>
	/// Runs efe_hen_init with the bitmap and cut start values first, then frees all 100 slots. Last
	/// it zeroes the request count and the search start index used by efe_req.
	/// </summary>
	private void efe_all_reset( int bmp_st, int cut_st )
	{
	int roop;

		efe_hen_init( bmp_st, cut_st );

		for( roop = 0; roop < 100; roop++ ){
			efe_init( roop );
		}
		next_control_free = 0;
		shared_data.effect_req_cnt			=	0;
		shared_data.efe_req_idx_start		=	0;
	}

	/// <summary>
	/// Claims the first free slot at or after efe_req_idx_start and fills it. The start index is
	/// reset to 0 on every call, so it affects one request only. The search does not wrap: with
	/// start 90 and slots 90..99 busy, the result is -1 even if lower slots are free. Coordinates
	/// are truncated to short. Only effect numbers below 300 add to req_efe_idx, the counter
	/// efe_control checks.
	/// </summary>
	private int efe_req( int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2 )
	{
	int roop;
	int	buffno_start;

		buffno_start = shared_data.efe_req_idx_start;
		shared_data.efe_req_idx_start	  = 0;
		for ( roop = buffno_start; roop < 100; roop++ ) {
			if ( shared_data.efe_buff_data_efe_no[ roop ] == -1 ){
				// Clears whatever the slot held from its previous use before the new values are
				// written; this also resets the shared drawing state.
				efe_init( roop );
				shared_data.efe_buff_data_efe_no[ roop ]		= ( short )( efe_no );
				shared_data.efe_buff_data_x[ roop ]		 		= ( short )( x );
				shared_data.efe_buff_data_y[ roop ]			 	= ( short )( y );
				shared_data.efe_buff_data_z[ roop ]			 	= ( short )( z );
				efe_buff_data_mode[ roop ]			 			= ( sbyte )( mode );
				efe_buff_data_efe_file_no[ roop ]			 	= ( short )( efe_file_no );
				efe_buff_data_mk_wait[ roop ]					= ( sbyte )( wait );
				efe_buff_hatudou_pos[ roop ]					= tag;
				efe_buff_target_pos[ roop ]						= tag2;
				efe_buff_data_size[ roop ]						= size;
				shared_data.efe_buff_data_flg[ roop ]			= 0;
				shared_data.effect_req_cnt++;
				if( efe_no < 300 ) { req_efe_idx++; }
				return roop;
			}
		}
		// -1 means no free slot; efe_kill ignores -1, so the result can be passed to it directly.
		return -1;
	}

	/// <summary>
	/// Frees one slot, ignoring -1. effect_req_cnt is decremented but never below 0, even when the
	/// slot was already free.
	/// </summary>
	private void efe_kill( int buff_no )
	{
		if ( buff_no != -1 ) {
			efe_init( buff_no );
			if( shared_data.effect_req_cnt > 0 ) shared_data.effect_req_cnt -= 1;
		}
	}

	/// <summary>
	/// Sweeps the pool. Both draw flags are cleared, then each occupied slot either sets
	/// now_effect_draw_flg while req_efe_idx is positive or is killed once req_efe_idx is zero or
	/// less. With req_efe_idx at 0, every occupied slot is freed in one call, and a negative value
	/// is clamped back to 0. efe_chr_draw_flg is only cleared here.
	/// </summary>
	private void efe_control()
	{
		int	roop;
		
		shared_data.now_effect_draw_flg	= 0;
		shared_data.efe_chr_draw_flg	= 0;
		
		for ( roop = 0; roop < 100; roop++ ) {
			if ( shared_data.efe_buff_data_efe_no[ roop ] != -1 ) {
				if( req_efe_idx <= 0 ) { efe_kill( roop ); req_efe_idx = 0; }
				else{ shared_data.now_effect_draw_flg = 1; }//ｴﾌｪｸﾄ使用中	
			}
		}
	}
	/// <summary>
	/// Wraps an angle in degrees into 0..359 by repeatedly adding or subtracting 360: -30 gives 330
	/// and 725 gives 5.
	/// </summary>
	private short hosei_ang_return( short ang )
	{
		while( ang < 0 ){ ang += 360; }
		while( ang >= 360 ){ ang -= 360; }
		return ang;
	}

	/// <summary>
	/// Packs the low eight bits of each channel as 0xRRGGBB: rgb(255, 128, 0) is 0xFF8000, and a
	/// channel of 256 contributes 0.
	/// </summary>
	private int rgb( int r, int g, int b )
	{
		return ( ( r & 0xff ) << 16 ) | ( ( g & 0xff ) << 8 ) | ( ( b & 0xff ) );
	}
/*==============================下準備部品終了===============================*/
	private void spr_turn( int dis, int ang )
	{
	// Converts distance dis at angle ang into the offsets spr_turn_x and spr_turn_y, scaled by
	// efe_rol_ani_scale. With scale 4096 the >>12 cancels the scale, leaving
	// cos_get(ang)*dis/4096, the same divisor spr_rotate applies to sin_get and cos_get results. A
	// scale of 2048 halves both offsets. The results are truncated to short.
	long	scale;
		
		scale  = efe_rol_ani_scale;
		spr_turn_x		= ( short )( ( ( ( cos_get( ( short )( ang ) ) * dis * scale ) >> 12 ) / 4096 ) );
		spr_turn_y		= ( short )( ( ( ( sin_get( ( short )( ang ) ) * dis * scale ) >> 12 ) / 4096 ) );
	}

	/// <summary>
	/// Rotates pos in place about (cx, cy) by rt degrees after wrapping rt into 0..359. rt is
	/// negated when pmx and pmy have the same sign and kept when exactly one axis is mirrored, so a
	/// single flip reverses the turn. Each product is divided by 4096 on its own, truncating toward
	/// zero. Given co=0 and si=4096, the point (10, 0) about (0, 0) becomes (0, 10).
	/// </summary>
	private void spr_rotate( int rt, int cx, int cy, int[] pos )
	{  // rotate
	int	si;
	int	co;
	int	xwk;
	int	ywk;

		while ( rt >= 360 ) { rt -= 360; }
		while ( rt <   0  ) { rt += 360; }
		if ( pmy  >= 0 ) { if ( pmx  <  0 ) { rt =  rt; } else { rt = -rt; } }
		else             { if ( pmx  >= 0 ) { rt =  rt; } else { rt = -rt; } }
		si   = sin_get( rt );
		co   = cos_get( rt );
		
		xwk = ( pos[ 0 ] - cx );
		ywk = ( pos[ 1 ] - cy );
		pos[ 0 ]  = ( int )( ( ( ( xwk * co ) / 4096 ) - ( ( ywk * si ) / 4096 ) + cx ) );
		pos[ 1 ]  = ( int )( ( ( ( xwk * si ) / 4096 ) + ( ( ywk * co ) / 4096 ) + cy ) );
	}

	/// <summary>
	/// Same rotation as spr_rotate, but rt is neither wrapped nor adjusted for the mirror signs; it
	/// goes to sin_get and cos_get exactly as given.
	/// </summary>
	private void spr_rotate2( int rt, int cx, int cy, int[] pos )
	{  // rotate
	int	si;
	int	co;
	int	xwk;
	int	ywk;

		si   = sin_get( rt );
		co   = cos_get( rt );
		
		xwk = ( pos[ 0 ] - cx );
		ywk = ( pos[ 1 ] - cy );
		pos[ 0 ]  = ( int )( ( ( ( xwk * co ) / 4096 ) - ( ( ywk * si ) / 4096 ) + cx ) );
		pos[ 1 ]  = ( int )( ( ( ( xwk * si ) / 4096 ) + ( ( ywk * co ) / 4096 ) + cy ) );
	}

  /// <summary>
  /// Adds the offset (ux, uy) to pos in place, subtracting instead on any axis whose mirror sign is
  /// negative: with pmx = -1 and ux = 5, pos[0] drops by 5.
  /// </summary>
  private void set_mov_xy( int[] pos, int ux, int uy )
  {  // set_mov_xy
  int	mov_x;
  int	mov_y;

  	mov_x = ux;
  	mov_y = uy;
	if ( pmx  <  0 ) { pos[ 0 ] -= mov_x; } else { pos[ 0 ] += mov_x; }
	if ( pmy  <  0 ) { pos[ 1 ] -= mov_y; } else { pos[ 1 ] += mov_y; }
  }
	

	/// <summary>
	/// Starts an effect. It first resets the effect camera state (index -1, time 2, off flag
	/// cleared) and effect_data_num. Effect numbers of 360 and up go to ani_link_req, leaving
	/// effect_data_num at 0. Lower numbers set effect_data_num to 1 and go to efe_req against file
	/// table 0 with pal 0, returning the slot index or -1.
	/// </summary>
	private int effect_request( int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
	{
		efe_cam_idx = -1;
		efe_cam_time = 2;
		efe_cam_idx_off_flg = false;
		shared_data.effect_data_num = 0;
		if( efe_no >= 360 ){ return ani_link_req( efe_no, x, y, z, mode, wait, size, tag, tag2 ); }
		shared_data.effect_data_num++;
		return efe_req( 0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2  );
	}

}
