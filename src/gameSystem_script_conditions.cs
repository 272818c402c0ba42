public partial class gameSystem {

	// フラグ・データ判定関数
	
	private int chk_flg(GameLib app,int flg_no,int num,int mode){

		int	 flg_dat;
		int	 rtn;

		// Compares flag flg_no against num using the operator that mode encodes: 0xF5 is >=, 0xF4
		// <=, 0xF3 >, 0xF2 <, 0xF1 == and 0xF0 !=. It returns 1 when the comparison holds. Any
		// other mode leaves rtn at 0. Example: flag value 3, num 2, mode 0xF3 gives 1; mode 0xF2
		// gives 0.
		flg_dat=(int)app.scr_flg[flg_no];
		rtn=0;

		switch(mode){
		case 0xF5:
			if(flg_dat>=num){
				rtn=1;
			}
			break;
		case 0xF4:
			if(flg_dat<=num){
				rtn=1;
			}
			break;
		case 0xF3:
			if(flg_dat>num){
				rtn=1;
			}
			break;
		case 0xF2:
			if(flg_dat<num){
				rtn=1;
			}
			break;
		case 0xF1:
			if(flg_dat==num){
				rtn=1;
			}
			break;
		case 0xF0:
			if(flg_dat!=num){
				rtn=1;
			}
			break;
		}

		return rtn;
	}


	// 行動パターン判定
	
	private int scr_action_chk(GameLib app,int start_idx,int base_size,int makFlg){
		// chk_mode 0 lets the assignment opcodes (0xEB, 0xEA, 0xE9, 0xE8) and parameter capture
		// (0xEC) take effect while records are checked.
		return scr_action_chk_sub(app,start_idx,base_size,makFlg,0);
	}
	
	/// <summary>
	/// Walks a chain of records. Each record has a base_size-byte header followed by condition and
	/// action opcodes, and ends at the next 0xFF, 0xE6 or 0xFE. log_flg stays 1 only while every
	/// condition so far holds. With makFlg 1, every record's address, or 0 if it failed, goes into
	/// the make tables until 0xFE. Otherwise it returns the address of the first passing record, or
	/// -1. makFlg 2 resumes from the position saved in scr_hensu[2].
	/// </summary>
	private int scr_action_chk_sub(GameLib app,int start_idx,int base_size,int makFlg,
										   int chk_mode){
		int	act_cnt=0;
		int	chk_mode_mem=0;

		int	log_flg;
		int	f_no;
		int	cod;
		int	num;
		int	dat;
		int	mem_adr;
		int	base_adr;
		int	tmp_adr;
		int	rec_cod;
		int	foot_chk;
		bool	oneFlg;
		bool	hitFlg;
		int	i;
		int	j;
		int	tmp;
		int id_chr=0;
		int	id_map=0;
		int	f_no2;
		int	c;

		// スタートアドレスの下位16ビットを取得
		start_idx&=0xffff;
		// These counters are reset on every call, so the make tables are refilled from index 0
		// each time.
		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = app.makMstCnt = app.makMedalCnt = 0;

		// リセットの場合最後のチェックアドレスを取得
		if(makFlg==2){
			start_idx=((int)app.scr_hensu[2])&0xffff;

			// 判定開始アドレスのクリア
			app.scr_hensu[3]=0;

			// When the owner in scr_hensu[11] is neither the player index nor 200, a record only
			// passes if some opcode set act_cnt (0xEE, or 0xE8 mode 0). See the check at the
			// terminator below.
			if(app.scr_hensu[11]!=app.plyIdx && app.scr_hensu[11]!=200){
				chk_mode_mem=1;
			}

		}
		
		// スタートアドレスの解析開始
		mem_adr=start_idx;

		// 行動パターンサポート
		if(makFlg==2){
			f_no=get_byte_code(app,start_idx);
			// A saved resume position that already sits on 0xFE means the chain is exhausted.
			// Clearing scr_hensu[2] makes the next resume start from address 0.
			if(f_no==0xFE){
				app.scr_hensu[2]=0;
				return -1;
			}
		}else{
			f_no=get_byte_code(app,start_idx);
		}
		rec_cod=f_no;

		// 解析結果
		log_flg=1;
		oneFlg=false;
		// Header byte 1 equal to 13, together with nonzero flag 2, sets oneFlg. oneFlg blocks the
		// flag, variable, item and chip writes in this record while its conditions are still
		// tested.
		if(get_byte_code(app,start_idx+1)==13){	// if ONEを検出
			if(app.scr_flg[2]!=0){
				oneFlg=true;
			}
		}

		// 次のアドレスに移る
		start_idx+=base_size;

		// データの終わりまで解析をする
		while(true){
			// start_idx always points at an opcode here. List opcodes stop on a byte of 0xE6 or
			// more without consuming it, so that byte is read on the next pass as the next opcode
			// or record terminator.
			f_no=get_byte_code(app,start_idx);

			// データのチェック
			if(f_no==0xFF || f_no==0xFE || f_no==0xE6){

				// This applies the owner rule set up above. A record with no act_cnt-setting
				// opcode fails when chk_mode_mem is 1.
				if(log_flg==1 && chk_mode_mem==1 && act_cnt==0){
					log_flg=0;
				}

				
				// メイクフラグが設定されていたらフラグにアドレスを入れる
				if(makFlg==1 || (log_flg==0 && f_no!=0xFE)){

					if(makFlg == 1){

						// キャラクター生成

						if(rec_cod == 0xE6){

							// The upper nibble of header byte 3 of a character record (0xE6) picks
							// its table: 13 warp, 1 monster, 14 medal, anything else object. Warp
							// and medal records are always listed. The others are listed only if
							// an opcode set act_cnt.
							int btyp = get_byte_code(app,mem_adr+3);
							btyp >>= 4;

							if(act_cnt!=0 ||
							   btyp==13 ||
							   btyp==14){
								switch(btyp){
									case 13:
										app.makWorpIdx[app.makWorpCnt]=(log_flg==1)?mem_adr:0;
										app.makWorpCnt++;
									break;
									case 1:
										app.makMstIdx[app.makMstCnt]=(log_flg==1)?mem_adr:0;
										app.makMstCnt++;
									break;
									case 14:
										app.makMedalIdx[app.makMedalCnt]=(log_flg==1)?mem_adr:0;
										app.makMedalCnt++;
									break;
									default:
										app.makObjIdx[app.makObjCnt]=(log_flg==1)?mem_adr:0;
										app.makObjCnt++;
									break;
								}
							}
						}else if( app.makFlgCnt < 115 ){
							app.makFlgIdx[app.makFlgCnt++]=(log_flg==1)?mem_adr:0;
						}
					}

					if(f_no==0xFE){
						return 0;
					}

					log_flg=1;
					oneFlg=false;

					if(get_byte_code(app,start_idx+1)==13){	// if ONEを検出
						if(app.scr_flg[2]!=0){
							oneFlg=true;
						}
					}
					
					// The terminator byte is the first header byte of the following record.
					// mem_adr and rec_cod therefore switch to that record before its header is
					// skipped.
					mem_adr=start_idx;
					
					start_idx+=base_size;
					rec_cod=f_no;
				
					act_cnt=0;

					continue;
				}
				
				act_cnt=0;

				// リセットだったら最終位置とバックアップをする
				if(makFlg==2){
					// In resume mode the terminator position is saved, so the next call continues
					// with the record after the one returned here.
					app.scr_hensu[2]=(short)start_idx;

				}

				if(log_flg!=0){
					return mem_adr;
				}
				return -1;
			}

			// dat is the byte length of the current opcode, added to start_idx at the bottom of
			// the loop.
			dat=foot_chk=0;
			// チェックキャラクター
			switch(f_no){
			case 0xFD:	// '$$'
				foot_chk=1;
				goto case 0xFC;
			case 0xFC:	// '%%'
				if(f_no==0xFC){
					foot_chk=0;
				}

				// '$$' requires each listed flag to be 1 and '%%' requires 0. Flags 6 to 9 are bit
				// sets under '$$': the expected value is the flag ORed with bit scr_flg[10], so
				// equality means that bit is set. Example: flag 10 = 2, flag 7 = 5 gives 5|4 = 5,
				// a match. Flag 7 = 1 gives 5, which fails. Each index is checked on the pass
				// after it is read.
				c=-1;
				dat=1;
				do{
					if(c!=-1){
						if(foot_chk!=0){
							if(c>=6 && c<=9){
								foot_chk= app.scr_flg[c] |
										((int)1<<app.scr_flg[10]);
							}else{
								foot_chk=1;
							}
						}
						if((int)app.scr_flg[c]!=foot_chk){
							log_flg=0;
						}
					}

					cod=get_byte_code(app,start_idx+dat);
					if(cod<0xE6){
						c=get_byte_code(app,start_idx+dat);
						dat++;
					}
				}while(cod<0xE6);
				break;

			// フラグチェック
			case 0xF0:
			case 0xF1:
			case 0xF2:
			case 0xF3:
			case 0xF4:
			case 0xF5:
				// Three bytes: opcode, flag index and value. The opcode doubles as chk_flg's
				// comparison mode.
				cod=f_no;
				f_no=get_byte_code(app,start_idx+1);
				num=get_byte_code(app,start_idx+2);
				if(chk_flg(app,f_no,num,cod)==0){
					log_flg=0;
				}
				dat=3;
				break;

			// 変数チェック
			case 0xF6:
			case 0xF7:
			case 0xF8:
			case 0xF9:
			case 0xFA:
			case 0xFB:

				hitFlg=true;
				cod=f_no;
				f_no=get_byte_code(app,start_idx+1);
				num=get_byte_code(app,start_idx+2);
				// Variable 307 is recomputed before a '<=' style (0xF7) test. It is set to
				// chk_event's result for the current map (variable 299) when flag 230+num is 0,
				// otherwise to 9999.
				if( f_no == 307 && cod == 0xF7){
					if(app.scr_flg[230+num]==0){
						app.scr_hensu[307]=(short)chk_event(app,4,(int)app.scr_hensu[299]);
					}else{
						app.scr_hensu[307]=9999;
					}
				}
				if(hitFlg==true && chk_hensu(app,f_no,num,cod)==0){
					log_flg=0;
				}
				dat=3;
				break;

			// アイテムチェック	04/04/19
			case 0xEF:
				// Bytes: character id, item offset within that character's block of item_base_tbl,
				// and value. An optional fourth byte below 230 overrides the default mode 1 passed
				// to chk_data and lengthens the opcode from 4 to 5 bytes.
				tmp=1;
				id_chr=get_byte_code(app,start_idx+1);
				f_no=get_byte_code(app,start_idx+2);
				num=get_byte_code(app,start_idx+3);
				dat=4;
				cod=get_byte_code(app,start_idx+4);
				if(cod<230){
					tmp=cod;
					dat++;
				}

				if(chk_data(app,item_base_tbl[id_chr]+f_no,num,tmp)==0){
					log_flg=0;
				}
				break;

			// チャーキャラクターチェック
			case 0xEE:
				act_cnt=1;
				goto case 0xED;
			case 0xED:
				// 0xED tests variable 10 and 0xEE tests variable 11 against a list of values. The
				// test passes if any value matches. chkChrHit keeps the zero-based list position
				// of the last match, or -1. A record that already failed stays failed.
				i=f_no-0xED;
				dat=1;
				j=0;
				app.chkChrHit = -1;
				while(true){
					cod=get_byte_code(app,start_idx + dat);
					if(cod<230){
						if(app.scr_hensu[10+i] == cod){
							j = 1;
							app.chkChrHit = dat-1;
						}
					}else{
						if(log_flg!=0)log_flg=j;
						break;
					}
					dat++;
				}
				break;

			// 座標値判定
			case 0xE7:
				f_no=num=get_byte_code(app,start_idx+1);
				hitFlg=false;
				dat=4;
				// Coordinates are byte values scaled by 60 and compared with variables 294 and
				// 295. If the low nibble of the mode byte is 1, two more bytes give an inclusive
				// width and height. Example: bytes 1,2,3,4,5 accept x in 120..360 and y in
				// 180..480. Otherwise x and y must match exactly.
				f_no2=get_byte_code(app,start_idx+2)*60;
				tmp=get_byte_code(app,start_idx+3)*60;
				if((num&15)==1){
					dat=6;
					base_adr=get_byte_code(app,start_idx+4)*60;
					tmp_adr=get_byte_code(app,start_idx+5)*60;
					if(app.scr_hensu[294]>=f_no2 && app.scr_hensu[294]<=f_no2+base_adr && 
					   app.scr_hensu[295]>=tmp && app.scr_hensu[295]<=tmp+tmp_adr)
					{
						hitFlg=true;
					}
				}else{
					if(app.scr_hensu[294]==f_no2 && app.scr_hensu[295]==tmp){
						hitFlg=true;
					}
				}
				if(hitFlg==false){
					log_flg=0;
				}
				break;

			// パラメーター読み込み
			case 0xEC:
				// The parameter bytes are captured only when every preceding condition in the
				// record held. Conditions later in the same record cannot undo the capture.
				if(log_flg!=0){
					app.makParCnt = 0;
					app.set_par_flg = 1;
				}
				dat=1;
				while(true){
					cod=get_byte_code(app,start_idx + dat);
					if(cod<230){
						if(chk_mode==0 && log_flg!=0){
							app.makParDat[app.makParCnt++]=(sbyte)cod;
						}
					}else{
						break;
					}
					dat++;
				}
				break;

			// フラグ代入
			case 0xEB:
				if(chk_mode==0 && log_flg!=0 && oneFlg==false){
					f_no=get_byte_code(app,start_idx+1);
					tmp=get_byte_code(app,start_idx+2);

					// For bit-set flags 6 to 9, the value byte sets (nonzero) or clears (zero) bit
					// scr_flg[10] and leaves the other bits alone. Example: flag 10 = 3 and value
					// 1 ORs in 8. Any other flag is overwritten with the byte.
					if(f_no>=6 && f_no<=9){
						if(tmp!=0){
							tmp= app.scr_flg[f_no] |
								((int)1<<app.scr_flg[10]);
						}else{
							tmp= app.scr_flg[f_no] &
								~((int)1<<app.scr_flg[10]);
						}
					}
				
					app.scr_flg[f_no]=(sbyte)tmp;
					app.chrMakChk = true;
				}
				dat=3;
				break;

			// 変数代入
			case 0xEA:
				if(chk_mode==0 && log_flg!=0 && oneFlg==false){
					f_no=get_byte_code(app,start_idx+1);
					tmp=get_byte_code(app,start_idx+2);
				
					app.scr_hensu[f_no]=(short)tmp;
					app.chrMakChk = true;
				}
				dat=3;
				break;

			// アイテム代入
			case 0xE9:
				if(chk_mode==0 && log_flg!=0 && oneFlg==false){
					f_no2=get_byte_code(app,start_idx+1);
					tmp=get_byte_code(app,start_idx+2);
					
					item_chk(app,f_no2,tmp);
				}
				dat=3;
				break;

			// チップの描画フラグを変更
			case 0xE8:
				// The mode byte applies to each chip index that follows. Mode 0 clears bit 4,
				// resets the chip, requests a map redraw and sets act_cnt. Mode 1 sets bits 1, 6
				// and 7, and mode 2 clears them.
				id_map=get_byte_code(app,start_idx+1);
				dat=2;
				while(true){
					cod=get_byte_code(app,start_idx + dat);
					if(cod<230){
						if(chk_mode==0 && log_flg!=0 && oneFlg==false){
							if(id_map==0){
								app.gchr_flg[cod] &= ~(1<<4);
								gchr_Reset(app,cod);
								{
									int y_;
									y_ = chr_idx_search(app,cod,app.gchr_x[cod],app.gchr_y[cod],1);
								}
								app.map_rewrite_flg = 1;

								act_cnt = 1;

							}else if(id_map == 1){
								app.gchr_flg[cod] = (short)(app.gchr_flg[cod]|(1<<1|1<<6|1<<7));
							}else if(id_map == 2){
								app.gchr_flg[cod] = (short)(app.gchr_flg[cod]&~(1<<1|1<<6|1<<7));
							}
						}
					}else{
						break;
					}
					dat++;
				}
				break;
					
			}

			start_idx+=dat;
		}
	}
	
	// スクリプトから指定のデータを探す
	private int chk_scr_dat(GameLib app,int start_idx,int chk_dat){
		int	b;
		int	chkb;
		
		// Scans forward one byte at a time for the low 8 bits of chk_dat and returns the first
		// match. It returns -1 on reaching the end marker 0xFF followed by 0xFC.
		chkb=(chk_dat&0xff);

		do{
			b=get_scr_code(app, start_idx, 0);
			if( b == 0xff && (app.scr_data[start_idx+1]&0xff) == 0xFC ){
				return -1;
			}
			if(b==chkb){
				return start_idx;
			}
			start_idx++;
		}while(true);
	}


	// スクリプトから条件と一致するメッセージＩＤを探す
	private int chk_scr_msg(GameLib app,int start,int chknum){
		int		i;
		int	 j;
		int	 rtn;
		int	 dat;
		
		System.Text.StringBuilder str = new System.Text.StringBuilder("");
		
		rtn=-1;
		// A message marker is a backslash, decimal digits and a 0 byte. The result is the index
		// just past that 0. The id must equal chknum, or be 9999, which matches any request.
		// Example: backslash,'1','2',0 at S with chknum 12 returns S+4.
		app.scr_now_chk_msg=-1;
		if(start<0){
			// A negative start is reduced to its low 16 bits, the same masking that
			// scr_action_chk_sub applies to start addresses.
			start&=0xffff;
		}

		do{

			start=chk_scr_dat(app,start,'\\');

			if(start>=0){

				i=1;
				j=0;
				str.Length=0;

				do{
					dat=get_scr_code(app, start+i, 0);
					if(dat>=0x30 && dat<='9'){
						str.Append((char)dat);
						i++;
					}else{
						j=1;
					}
				}while(j==0);

				// Markers whose digits are not followed by a 0 byte are skipped. The search
				// resumes one byte after each marker.
				if(dat==0){

					int.TryParse(str.ToString(), out dat);
					str.Length=0;

					if(dat==chknum || dat==9999){
						rtn=start+i+1;
						app.scr_now_chk_msg=dat;
					}
				}

				start=start+1;
			}

		}while(rtn==-1 && start>=0);

		return rtn;
	}

	
	// スクリプトデータからキーワードと数値を取得
	
	private int cmd_dat_get(GameLib app,sbyte[] str,int idx){
		string buf_str="";
		int		i;
		int	 idx2;
		sbyte	chk;
		
		int	i2;
		
		// Parses one NAME=value pair of a list such as "(G=5,P=2)" followed by a backslash. It
		// returns 0 when another pair follows, leaving str_num_idx on the ',' or '('. It returns 1
		// after ')' once the backslash is reached, with str_num_idx on it. In the example, the
		// first call yields G and 5 and stops at the comma. The next call starts on that comma and
		// yields P and 2.
		app.str_num_idx=idx2=idx;
		app.str_end_cod = (char)0;


		// '$$CMD=data'の形で解析
		
		i=0;
		
		i2 = 1;

		while(i < 4){
			chk=str[idx];
			switch(i){
			case 0:
				// State 0 waits for '(' or ','. idx2 then points at the first character of the
				// command name.
				if(chk==40 || chk==44){
					idx2=idx;
					i=1;
				}
				idx2++;
				break;
				
			case 1:
				if(chk=='=')
				{
					app.get_cmd = sjis_to_unicode(str, idx2, idx - idx2);
					idx2=idx+1;
					i=2;
				}
				break;
				
			case 2:
				if(chk==44 || chk==41){
					// The slice includes the closing ',' or ')' and is parsed with those
					// characters as delimiters.
					buf_str = sjis_to_unicode(str, idx2, idx - idx2 + 1);
					app.get_dat = str_num_get(app,buf_str,0,",)");
					if(chk==44){
						app.str_num_idx=idx;
						i2 = 0;
						i=4;
					}else{
						i=3;
					}
					
				}
				break;
			case 3:
				if(chk==0x5c)
				{
					app.str_num_idx=idx;
					i=4;
				}
				else if ( chk == 40 )
				{
					app.str_num_idx=idx;
					i=4;
					i2 = 0;
				}
				break;
			}
			idx++;
		}

		return i2;
	}
	
	
	//..........................................................................
	//
	//	戦闘イベントワーク初期化
	//	
	//..........................................................................
	private void btl_eve_work_init(GameLib app)
	{
		// 攻略本フラグ
		app.btl_tut_flg = app.btl_last_flg = 0;
		
		// 連撃ロックフラグ
		app.scr_btl_sakusen_lock = 0;
		
		// スキル使用確定フラグ
		app.unipar_tenmetu_flg = app.unipar_tenmetu_cnt = 0;
		
		// スキル待機グラフィック表示フラグ
		app.gpst_disp_flg = 0;
		
		// 演出用変数
		btl_que_chr_pos_ini_init(app);
		
		//アイテム他が作ったキャラを入れ替えるかどうかの制御
		app.efe_tame_lock = (sbyte)(app.que_irekae_lock = (sbyte)0);
	}

	
	//..........................................................................
	//
	//	戦闘イベント待機条件ワークリセット
	//	
	//..........................................................................
	private void btl_wait_jyoken_reset(GameLib app)
	{
		// 判定バッファのリセット
		app.scr_btl_wait_idx=-1;
		int i = 0;
		int j = 0;
		// Four condition slots. Label -1 marks a slot with no jump target.
		for (; j < 4; j++) {
			app.scr_btl_wait[j]=0;
			app.scr_btl_wait_chr[j]=0;
			app.scr_btl_wait_dat[j]=0;
			app.scr_btl_wait_label[j]=-1;
		}
		
		// 判定情報ワークのリセット
		app.btl_act_ring_ico=0;
		app.btl_skl_use_select=-1;
			
		app.btl_chr_no_death=0;
		app.btl_chr_one_death=0;
		app.btl_end_chr=-1;

		app.btl_eve_target=-1;

		app.btl_menu_sel_chr=0;
		
		app.btl_toki_end_ok=0;
		app.btl_skl_exe_sel=0;
			
		// Twelve time-magic slots, matching the loop in condition 15 of btl_wait_jyoken_chk.
		for(i=0;i<12;i++)
		{
			app.toki_btl_act_ring_ico[i]=0;
			app.toki_btl_skl_use_select[i]=-1;
		}
	}
	
	
	//..........................................................................
	//
	//	戦闘イベント待機条件チェック	
	//	※１つだけ条件を満たすとチェックを抜ける
	//　　 条件を満たしたら1を返す
	//..........................................................................
	private int btl_wait_jyoken_chk(GameLib app,int trg)
	{
		int i;
		int n;
		int ret;
		int a;
		int b;
		int jyo;
		int chk;
		int num;
		int label;
		int dth;
		int m;

		// trg names the event being tested. The conditions' own comments show 0 for phase end, 1
		// normal attack, 2 skill and 3 for the death check. A slot with a label above 0 closes a
		// group of slots that must all hold. The first group that holds wins. A failed group
		// resets ret to 1 for the next group, but only if a slot remains. Returns 1 once, then
		// clears the work.
		m = 0;
		ret=0;
		// ワークが初期化されてなければアウト
		if(app.scr_btl_wait_idx>=0)	
		{
			ret=1;
			dth=-1;
			label=-1;
			// 条件をチェック
			for(i=0;i<=app.scr_btl_wait_idx;i++)
			{
				a=app.scr_btl_wait_chr[i];
				b=app.scr_btl_wait_dat[i];
				jyo=app.scr_btl_wait[i];
				num=app.btl_chr_hp[a];
				chk=app.btl_chr_hp_max[a];
				label=app.scr_btl_wait_label[i];
				switch(jyo)
				{
					// PHASE_END待機の場合
					case 1:
						if(trg!=0)
						{
							ret=0;
						}
						break;
					//	通常攻撃待機の場合
					case 2:
						// Attack waits hold only for the character at the head of the action
						// queue, and only on its turn count b.
						if(trg!=1 || a!=shared_data.btl_act_que_tbl[0] || app.btl_chr_turn[a]!=b)
						{
							ret=0;
						}
						break;
					//	スキル攻撃待機の場合
					case 3:
						if(trg!=2 || a!=shared_data.btl_act_que_tbl[0] || app.btl_chr_turn[a]!=b)
						{
							ret=0;
						}
						break;
					// カウンター待機の場合	
					case 13:
						if(trg!=2 || a!=shared_data.btl_act_que_tbl[0] || app.btl_chr_turn[a]!=b || (app.btl_chr_flg[a]&4)!=0)
						{
							ret=0;
						}
						break;
					// 一定値以下なら
					case 4:
						m = b;
						goto case 5;
					case 5:
						if(app.scr_btl_wait[i]==5){
							// Condition 4 uses b as an absolute HP limit. Condition 5 uses b
							// percent of max HP: max 200 and b 25 give 50.
							m = chk * b / 100;
						}
						
						if(num<=m)
						{
							if(num<=0)
							{
								// トドメ
								if(trg==3)
								{
									ret=0;
								}
								// 復活スキル
								else if(trg==2 && a==shared_data.btl_act_que_tbl[0])
								{
									dth=a;
								}
							}
						}
						else
						{
							ret=0;
						}
						break;
					case 6:
						// 自分死亡
						if(num>0 || trg!=3)
						{
							ret=0;
						}
						break;
					case 8:
						if(trg==3)
						{
							// Enemies occupy indices btl_ply_max up to btl_chr_max-1, and allies
							// the indices below btl_ply_max.
							for(a=shared_data.btl_ply_max;a<app.btl_chr_max;a++)
							{
								if(app.btl_chr_hp[a]>0)
								{
									ret=0;
									break;
								}
							}
						}
						else
						{
							ret=0;
						}
						break;
					// 敵全滅
					case 7:
						if(trg!=3)
						{
							for(n=shared_data.btl_ply_max;n<app.btl_chr_max;n++)
							{
								if(app.btl_chr_hp[n]>0)
								{
									ret=0;
									break;
								}
							}
							// 復活スキル
							if(ret!=0 && trg==2 && a==shared_data.btl_act_que_tbl[0])
							{
								dth=a;
							}
						}
						else
						{
							ret=0;
						}
						break;
					// 味方全滅
					case 9:
						if(trg==3)
						{
							for(a=0;a<shared_data.btl_ply_max;a++)
							{
								if(app.btl_chr_hp[a]>0)
								{
									ret=0;
									break;
								}
							}
						}
						else
						{
							ret=0;
						}
						break;
					case 12:
						if(trg!=6)
						{
							ret=0;
						}
						break;
					case 14:
						if(trg!=7)
						{
							ret=0;
						}
						break;
					case 15:
						if(trg==8)
						{
							for(a=0;a<12;a++)
							{
								if(app.toki_btl_act_ring_ico[a]!=0)
								{
									ret=0;
								}
							}
						}
						else
						{
							ret=0;
						}
						break;
					case 16:
						if(trg!=9)
						{
							ret=0;
						}
						break;
				}
				
				if(label>0)
				{
					if(ret!=0)break;
					// When this labeled slot's group failed, ret is reset only if a later slot
					// exists. A failure in the last group therefore still returns 0.
					if(i+1<=app.scr_btl_wait_idx)
					{
						ret=1;
					}
				}
			}
			
			// 条件を満たした場合はラベルを保存してワークをリセット
			if(ret!=0)
			{
				app.btl_eve_jmp_label=label;
				
				app.btl_dth_chr=-1;
				if(dth!=-1)
				{
					app.btl_dth_chr=(short)dth;
					app.btl_chr_hp[(int)app.btl_dth_chr]=1;
				}
				
				btl_wait_jyoken_reset(app);
			}
		}
		
		return ret;	
	}
	
	//	待機条件用インデックス取得処理
	private int btl_chr_idx_get(GameLib app,int num)
	{
		int i,n;

		n=0;
		
		// Values 220 and up count the leading non-negative entries of variables 269..272 and add
		// the offset. Values 210..219 return the position of the entry equal to num-210, or 0 if
		// none matches. Values below 210 return 0. Example: entries 3,1,-1,-1 give 4 for 222 and 1
		// for 211.
		if(num>=210+10)
		{
			for(i=0;i<4;i++)
			{
				if(app.scr_hensu[269+i]<0)
				{
					break;
				}
			}
			
			return i+(num-(210+10));
		}
		else if(num>=210)
		{
			for(i=0;i<4;i++)
			{
				if(app.scr_hensu[269+i]== (num-210))
				{
					n=i;
					break;
				}
			}
			if(n>=4)
			{
				n=0;
			}
		}

		return n;
	}
	
	
	// ビットで戦闘キャラクター全選択
	private int btl_chr_bit_mask_get(GameLib app,int typ)
	{
		int i,j;

		// 210 selects the low btl_ply_max bits (allies). Any other value selects btl_emy_max bits
		// above them. Example: 3 allies and 4 enemies give 0x78.
		if(typ==210)
		{
			j=0;
			for(i=0;i<shared_data.btl_ply_max;i++)
			{
				j<<=1;
				j|=1;
			}
		}
		else
		{
			j=0;
			for(i=0;i<app.btl_emy_max;i++)
			{
				j <<= 1;
				j |= 1;
			}
			j<<=shared_data.btl_ply_max;
		}
			
		return j;
	}
	
	
	// ビットで戦闘キャラクター番号取得（最下位）
	private int btl_chr_bit_num_get(GameLib app,int pbit)
	{
		int i,ret;
		
		// Returns the lowest set bit below btl_chr_max, or -1 if there is none.
		ret=(-1);
		for(i=0;i<app.btl_chr_max;i++)
		{
			if(((pbit>>i)&1)!=0)
			{
				ret=(short)i;
				break;
			}
		}
		
		return ret;
	}


	
	//..........................................................................
	//
	//	戦闘状態下のメッセージ設定		
	//	
	//..........................................................................
	private void msg_game_set(GameLib app)
	{
		int		i;
		int	 j;
		int	 g;

		btl_wait_jyoken_reset(app);
		// Steps past the current script byte so that cmd_dat_get starts scanning at the command
		// list.
		app.scr_msg_idx++;
		
		//	メッセージボックスのみ表示
		app.scr_hensu[276]=(short)2;
		
		//	ターゲットキャラクター番号
		//	１列目（通常）	１〜３の文字
		//	２〜４列目		味方（縦一列）	２２０−２２９（変数）
		//					敵（６体）		２３０−２３９（変数）
		//	ビットエレメント		味方（３体）	２１０−２１９（変数）
		//							敵（１０体）	２２０−２２９（変数）
		//	スキル								２９０
		
		j=0;
		while(j==0)
		{
			// Commands are applied in order until cmd_dat_get reports the last pair.
			j=cmd_dat_get(app,app.scr_data,app.scr_msg_idx);
			
			// ワーク表示位置
			if(app.get_cmd=="G")
			{
				app.scr_hensu[277]=(short)app.get_dat;
			}
			// ワーク名表示位置
			else if(app.get_cmd=="P")
			{
				app.scr_hensu[317]=(short)app.get_dat;
			}
			// フィールド指定
			else if(app.get_cmd=="F")
			{
				app.scr_btl_field=(short)app.get_dat;
			}
			// 発動条件（条件数加算）
			else if(app.get_cmd=="W")
			{
				// W opens a new condition slot. D, C and L write into the slot opened by the
				// latest W.
				app.scr_btl_wait_idx++;
				app.scr_btl_wait[(int)app.scr_btl_wait_idx]=(short)app.get_dat;
			}
			// 条件値
			else if(app.get_cmd=="D")
			{
				app.scr_btl_wait_dat[(int)app.scr_btl_wait_idx]=app.get_dat;
			}
			//	条件キャラクター
			else if(app.get_cmd=="C")
			{
				app.scr_btl_wait_chr[(int)app.scr_btl_wait_idx]
									=(short)btl_chr_idx_get(app,app.get_dat);
			}
			// 条件一致時ジャンプ先
			else if(app.get_cmd=="L")
			{
				app.scr_btl_wait_label[(int)app.scr_btl_wait_idx]
									=app.get_dat;
			}
			// アクションリングアイコン描画
			else if(app.get_cmd=="I")
			{
				short	sel;
				
				sel=(short)(1<<app.get_dat);
				app.btl_act_ring_ico|=sel;
				
				// カーソルを調整
				for(i=0;i<=6;i++)
				{
					if(((1<<i)&app.btl_act_ring_ico)!=0)
					{
						app.selBtlBk=app.selBtl=i;
						sel_ctrl_init(app,1,app.selBtl,3);
						break;
					}
				}
			}
			//	表示順後方移動（途中表示用）
			else if(app.get_cmd=="K"
				   || app.get_cmd=="TOP"
				   || app.get_cmd=="NXT")
			{
				// Only character values 210..223 are handled. NXT targets queue position 1 and the
				// others position 0. When btl_pha is 5, the position is shifted one place further.
				if(app.get_dat>=210 && app.get_dat<=210+13)
				{
					int type,id,pos;
					type=0;
					if(app.get_cmd=="K")
					{
						type=1;
					}
					id=btl_chr_idx_get(app,app.get_dat);

					pos=0;
					// 次のキャラクター
					if(app.get_cmd=="NXT"){
						pos=1;
					}

					if(app.btl_pha == 5){
						pos++;
					}

					app.btl_que_chr_pos_ini[pos]=id;
					btl_que_chr_pos_set(app,id,pos);
				}
			}
			//	キーセンス表示順後方移動制御（途中表示用）
			else if(app.get_cmd=="KS")
			{
			}
			//	コマンド指定
			else if(app.get_cmd=="COM")
			{
				switch(app.get_dat)
				{
					///////////////////
					// 連撃中ロックフレーム
					case 4:
						app.btl_tut_flg=(short)1;
						goto case 2;
					case 2:
						app.scr_btl_sakusen_lock=(short)1;
						break;
						
					///////////////////
					// 連撃中ロックフレーム解除
					case 9:
						app.btl_tut_flg=(short)0;
						goto case 3;
					case 3:
						app.scr_btl_sakusen_lock=(short)0;
						break;
						
					///////////////////
					// 最後の攻撃（ラストストライク、地味男）
					case 5:
					case 6:
						app.btl_last_flg=(short)app.get_dat;
						break;
					
					///////////////////
					// アイテムによるキャラ入れ替え禁止
					case 7:
						app.que_irekae_lock=(sbyte)1;
						break;
				}
			}
			//	スキル使用キャラクター指定
			else if(app.get_cmd=="US")
			{
				app.btl_skl_use_select=(short)app.get_dat;
			}
			//	死なないチャラクター
			else if(app.get_cmd=="ND")
			{
				i=btl_chr_idx_get(app,app.get_dat);
				// The character index is masked to 0..31 so the shift stays inside the int.
				app.btl_chr_no_death|=1<<(i&31);
			}
			//	死ぬと全滅
			else if(app.get_cmd=="OD")
			{
				i=btl_chr_idx_get(app,app.get_dat);
				app.btl_chr_one_death|=1<<(i&31);
			}
			//	終了キャラクター（ターンエンド・全滅判定）
			else if(app.get_cmd=="EC")
			{
				i=btl_chr_idx_get(app,app.get_dat);

				app.btl_end_chr=i;
			}
			//	スキルターゲットランダムエントリー制御
			else if(app.get_cmd=="TGT")
			{
				i=btl_chr_idx_get(app,app.get_dat);

				app.btl_eve_target=(short)i;
			}
			//	選択可能キャラクター指定
			else if(app.get_cmd=="SC")
			{
				i=btl_chr_idx_get(app,app.get_dat);
				app.btl_menu_sel_chr|=1<<(i&31);
			}
			//	ノンキャンセルスキル設定
			else if(app.get_cmd=="EX")
			{
				app.btl_skl_exe_sel|=(short)(1<<app.get_dat);
			}
			//	時魔セットアクションリングアイコン描画
			else if(app.get_cmd=="TK0I")
			{
				app.toki_btl_act_ring_ico[0]|=(short)(1<<app.get_dat|SYS_KEY_BUTTON_MOVE_END);
			}
			//	時魔セットアクションリングアイコン描画
			else if(app.get_cmd=="TK1I")
			{
				app.toki_btl_act_ring_ico[1]|=(short)(1<<app.get_dat|SYS_KEY_BUTTON_MOVE_END);
			}
			
			//	時魔スキル使用キャラクター指定
			else if(app.get_cmd=="TK0US")
			{
				app.toki_btl_skl_use_select[0]=(short)app.get_dat;
			}
			//	時魔スキル使用キャラクター指定
			else if(app.get_cmd=="TK1US")
			{
				app.toki_btl_skl_use_select[1]=(short)app.get_dat;
			}
			app.scr_msg_idx=app.str_num_idx;
		}

		// scr_msg_idx now sits on the backslash after the list. A following 'K' skips two bytes. A
		// following 'E' parks the index in scr_msg_idx_mem and sets it to -1, and msg_jmp_chk
		// restores it.
		g=app.scr_data[app.scr_msg_idx+1]&0xff;
		
		// 名前の表示
		
		if(g==0x4b){
			app.scr_msg_idx+=2;

		// ゲーム内ジャンプ
		}else if( g == 0x45 ){
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx=-1;
		}
		
		if(app.scr_hensu[277] != 5){
			app.name_win_cod = 99;
		}
		// メッセージボックスのセット
		bup_set(app,0,3);
		app.sftKeyChg=0;
		app.sftKeyChg2=0;
	}
	
	// 現在選択しているアクションリングアイコン取得
	private int btl_cmd_sel_get(GameLib app)
	{
		int i;
		int ret=0;

		// Returns the lowest set icon bit among 16. It returns 0 both when no icon is set and when
		// only icon 0 is set.
		if(app.btl_act_ring_ico!=0)
		{
			for(i=0;i<16;i++)
			{
				if((app.btl_act_ring_ico&(1<<i))!=0)
				{
					ret=(short)i;
					break;
				}
			}
		}
		return ret;
	}
	
	// 戦闘アクションリングカーソル（右下円）セット
	private void btl_cmd_sel_set(GameLib app,int sel)
	{
		if(sel<8)
		{
			sel_ctrl_init(app,1,sel,8);
		}
	}
	
	// スクリプトの影響をさせるかチェック
	
	private void msg_jmp_chk(GameLib app){
		int mapref,i;

		// メッセージのスクリプトジャンプ
		if(app.msg_if_jyoken != -1){

			// Only choices 0 and 1 with a positive label produce a jump. A nonzero label address
			// selects mode 3, where the label is a direct script index. Otherwise mode 1 searches
			// for the message id.
			if(app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1
			&& app.msg_if_jyoken < app.msg_if_jmp_cnt 
			&& app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
			{
				if(app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0){
					app.msg_jmp_flg = 3;
				}else{
					app.msg_jmp_flg = 1;
				}

				app.msg_jmp_lavel =(short)app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki=app.msg_if_jmp_muki[app.msg_if_jyoken];
			}

			app.msg_if_jyoken = -1;
			app.uin_sindo = (short)(app.sel_idx = (short)(app.uin_cnt = (short)(app.uin_cnt_max = (short)0)));
		}
		
		if(app.msg_jmp_flg != 0){
			mapref = app.scr_now_chk_msg;

			// Labels 10000 to 10169 also select event number label-10000. The previous event in
			// variable 275 is passed to flg_eve_sys_set before it is replaced.
			i = app.msg_jmp_lavel-10000;
			if(i>=0 && i<170){
				flg_eve_sys_set(app,app.scr_hensu[275]);
				app.map_msg_eve = app.scr_hensu[275] = (short)i;
			}
			
			app.scr_hensu[293]=(short)app.msg_jmp_lavel;

			if(app.msg_jmp_map == app.scr_hensu[299]){

				// Restores the index parked by the 'E' branch of msg_game_set. chk_scr_msg then
				// has a real position to search from.
				if(app.scr_msg_idx == -1){
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				
				if(app.msg_jmp_flg == 3){
					app.scr_msg_idx=app.msg_jmp_lavel;
				}else if(app.msg_jmp_flg == 2){
					app.scr_msg_idx = chk_scr_msg(app,app.scr_hensu[306],app.msg_jmp_lavel);
				}else{
					app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
				}
				
				if(app.msg_jmp_x >= 0){
					chara_worp(app,(short)(app.msg_jmp_x * 60),
							   (short)(app.msg_jmp_y * 60),
							   (sbyte)app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[293]=(short)9999;
			}else{
				// A target on another map is not resolved here. It is stored in the worp fields
				// with worpFlg 2, and the x and y values are scaled by 60 as in the same-map case.
				app.scr_hensu[6]=(sbyte)6;
				app.worpPosX = app.msg_jmp_x*60;
				app.worpPosY = app.msg_jmp_y*60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg=2;
				app.mes_worp_flg = 1;
			}

			app.msg_jmp_flg = 0;
			app.uin_sindo = (short)(app.sel_idx = (short)(app.uin_cnt = (short)(app.uin_cnt_max = (short)0)));
		}
	}
	
}
