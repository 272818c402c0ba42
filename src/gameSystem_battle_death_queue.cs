/*
 * Handles a battle character's death and keeps the battle's action queue in step with it.
 * btl_death_set zeroes the character's HP and resets its battle state through btl_chr_clear, which
 * keeps a few flag bits. It then takes the character out of both action queues with
 * btl_que_chr_del before raising the death count. For a fallen enemy it also adds experience,
 * gold, skill points, item drops and quest kill counts to the battle totals. The queue helpers
 * move or remove entries in a table whose live length is btl_chr_max minus btl_chr_death, and
 * jskill_chk sets a character's start-of-battle flags from equipment and monster data.
 */
using UnityEngine;

public partial class gameSystem
{
	// Per kill quest: the quest number, its flag (1 = taken), the kills asked, the flag that counts them, the monster number.
	int[,] sub_quest_mon_cnt = { { 84, 484, 3, 1999, 30 } };

	private void btl_death_set(GameLib app,int idx,int mode){
		int gold=0,exp=0,mons_skill_point=0, i;
		int first_gold=0,first_exp=0,rank_gold=0,rank_exp=0;
		int first_skill_point=0,rank_skill_point=0;
		int exp_bonus=1,gold_bonus=1,skill_point_bonus=1;
		bool get_item_flg=false;
		bool kibako_flg=false,mist_flg=false;
		bool death_end_flg=false;
		bool sblade_end_flg=false, area_cover_flg=false;
		// These flags are read now because btl_chr_clear wipes them. They are written back after
		// the clear.
		if(idx>=shared_data.btl_ply_max && (app.btl_chr_flg2[idx]&4) != 0)death_end_flg=true;
		if((app.btl_chr_flg2[idx]&0x02000000)!=0)area_cover_flg=true;
		if(idx==shared_data.btl_act_que_tbl[0]){
			app.other_flg |= 0x0010;
			app.bcombo_ply_flg=false;
		}
		if((app.btl_chr_flg[idx]&0x02000000)!=0)sblade_end_flg=true;
		if((app.btl_chr_flg3[idx]&0x00000080)!=0)mist_flg=true;


		// In mode 0, a monster with bit 0x0100 in its data word 17 goes down a separate path that
		// depends on its enemy number.
		if(mode==0 && idx>=shared_data.btl_ply_max && (app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0100)!=0){
			// Below 144, the first such kill calls get_takara_set, leaves the enemy at 1 HP and
			// returns before any death handling; kibako_open_flg stops this from happening a
			// second time.
			if(app.btl_emy_no[idx-shared_data.btl_ply_max] < 144){
				if(!app.kibako_open_flg){
					get_takara_set(app,idx,0);
					app.btl_chr_hp[idx]=1;
					app.kibako_open_flg=true;
					app.kibako_set_flg=false;
					app.kibako_idx=(sbyte)idx;
					return;
				}
			}
			else{
				hako_break_chk(app,idx);
			}
		}
		app.btl_chr_hp[idx]=0;
		app.btl_chr_hp_write[idx]=0;
		// Order matters: btl_que_chr_del uses btl_chr_max - btl_chr_death as the queue length, so
		// it must run before btl_chr_death is raised. For example, with 6 characters and no
		// deaths, a character at position 2 causes positions 3 to 5 to shift down.
		btl_chr_clear(app,idx);
		btl_que_chr_del(app,idx);
		app.btl_chr_death++;
		if(idx<shared_data.btl_ply_max){
			app.btl_ply_death++;
			// scr_hensu[269+idx] holds the party member number for this battle slot, and it is
			// used as an offset into the 800, 824 and 394 blocks.
			app.scr_hensu[800+app.scr_hensu[269+idx]]=0;
            app.scr_hensu[824 + app.scr_hensu[269 + idx]] = 0;
			// Because && binds tighter than ||, the result is (queue-head flag and the skill test)
			// or the acting character's flg2 bit 0x10; either case picks animation 25.
			if((app.other_flg&0x0010)!=0 && (app.skillIdxSta >= 94 && skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][2] != 9) || (app.btl_chr_flg2[shared_data.btl_act_que_tbl[0]] & 0x10) != 0){
				obj_ani_end_set(app,25,0+app.scr_hensu[269+idx],5);
			}
			else{
				obj_ani_end_set(app,cobj_ani_type[0+app.scr_hensu[269+idx]],0+app.scr_hensu[269+idx],5);
			}
			btl_animation_req(app.scr_hensu[269+idx],15,0.05f,1);
			int j = app.scr_hensu[269+idx];
			// Member 3 switches to voice column 6 when party_col_chg_chk passes, and the table is
			// read at column j*2.
			if( j == 3 && party_col_chg_chk(app,1) )
				j=6;
			voice_req( btl_voi_start_tbl[ 6 , j*2 ]+app.btl_voi_road_idx );
			if((app.btl_efe_obj_id[app.scr_hensu[269+idx]] != null)){
				GameObject.Destroy(app.btl_efe_obj_id[app.scr_hensu[269+idx]]);
				app.btl_efe_obj_id[app.scr_hensu[269+idx]]=null;
				GSYS.res_unload_req_flg=1;
			}
			app.guilty_amr_cnt[ idx ]=0;
			if(area_cover_flg)btl_chr_scale_req_set(app,idx,70,30,10);
		}
		else{
			// Death effects are played only when non_jaaku_mon_chk returns 0 and the enemy number
			// lies outside 138 to 143.
			if(non_jaaku_mon_chk(app,idx)==0){
				if(app.btl_emy_no[idx-shared_data.btl_ply_max] < 138 || app.btl_emy_no[idx-shared_data.btl_ply_max] >=144 ){
					int[] pos = new int[3];
					efe_pos_set(app,idx,0,pos);
					if(app.btl_chr_img_no[idx]==20){
						if((GSYS.cobj_data_obj[8] != null)){
							AnimationState ani_tr = GSYS.cobj_data_obj[8].animation[emy_anime_name_tbl[5]];
							ani_tr.speed=0.5f;
						}
						// Image 20 gets six effects with delays of 0, 10, 10, 20, 20 and 30 at
						// offset positions, and only the last effect's id is kept in
						// battle_efe_idx.
						effect_request(168,pos[0],pos[1],pos[2],idx+1,0,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
						effect_request(167,pos[0],pos[1],pos[2],idx+1,10,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
						effect_request(168,pos[0]+20,pos[1],pos[2],idx+1,10,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
						effect_request(168,pos[0]+10,pos[1]-20,pos[2],idx+1,20,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
						effect_request(167,pos[0],pos[1],pos[2],idx+1,20,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
						app.battle_efe_idx=(short)effect_request(168,pos[0]-10,pos[1]+20,pos[2],idx+1,30,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
					}
					else{
						app.battle_efe_idx=(short)effect_request(165,pos[0],pos[1],pos[2],idx+1,0,btl_efe_size_get(app,idx),new Vector3(0, 0, 0),new Vector3(0, 0, 0));
					}
				}
			}
			app.btl_mst_max--;
			// btl_chr_pos 0 counts toward forward_cnt, and any other value counts toward back_cnt.
			if(shared_data.btl_chr_pos[idx]==0){
				app.forward_cnt--;
			}
			else{
				app.back_cnt--;
			}
			area_data_del(app,idx);
			if(!app.hoshoku_flg){
				gold = exp = mons_skill_point = 0;
				if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0800)!=0){
					// Monster word 11 is exp and word 12 is gold, with gold raised to 120% by
					// integer math. For example, 7 gold gives 840/100 = 8, and bit 0x0800
					// multiplies both values by 10.
					exp = (int)(app.monster_dat_tbl[idx-shared_data.btl_ply_max][11]*100/100 * 10);
					gold += (int)(app.monster_dat_tbl[idx-shared_data.btl_ply_max][12]*120/100 * 10);
				}
				else{
					exp = (int)(app.monster_dat_tbl[idx-shared_data.btl_ply_max][11]*100/100);
					gold += (int)(app.monster_dat_tbl[idx-shared_data.btl_ply_max][12]*120/100);
				}
				// This flg2 bit survives btl_chr_clear because of its keep mask, so it can still
				// be read here.
				if(app.btl_esc_flg && (app.btl_chr_flg2[idx]&0x00400000) != 0 ){
					exp=exp*150/100;
					gold=gold*150/100;
				}
				// Each kill past the first adds 5% as bonus, with a minimum of 1. For example, 200
				// exp with over_kill_num 3 gives 200*10/100 = 20.
				if(app.over_kill_num[idx]>1){
					first_exp = exp*(5*(app.over_kill_num[idx]-1))/100;
					if(first_exp <= 0)first_exp=1;
					app.btl_get_exp_bonus+=first_exp;
					first_gold = gold*(5*(app.over_kill_num[idx]-1))/100;
					if(first_gold <= 0)first_gold=1;
					app.btl_get_gold_bonus+=first_gold;
				}
                
				app.btl_get_exp+=exp;
				app.btl_get_gold+=gold;
				app.btl_get_exp_bonus+=(int)exp*(exp_bonus-1);
				app.btl_get_gold_bonus+=(int)gold*(gold_bonus-1);
				// Skill points come in tiers by agility: 10 (bit 0x0002) or 30 (bit 0x0004 or
				// enemy number under 30) as a base, plus 10, 20, 30 or 40 at agility 70, 130, 190
				// or 250.
				if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0002)!=0){
					mons_skill_point=10;
					if(app.btl_chr_agl[idx]>=250){
						mons_skill_point+=40;
					}
					else if(app.btl_chr_agl[idx]>=190){
						mons_skill_point+=30;
					}
					else if(app.btl_chr_agl[idx]>=130){
						mons_skill_point+=20;
					}
					else if(app.btl_chr_agl[idx]>=70){
						mons_skill_point+=10;
					}
				}
				else if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0004)!=0 || app.btl_emy_no[idx-shared_data.btl_ply_max] < 30 ){
					mons_skill_point=30;
					if(app.btl_chr_agl[idx]>=250){
						mons_skill_point+=40;
					}
					else if(app.btl_chr_agl[idx]>=190){
						mons_skill_point+=30;
					}
					else if(app.btl_chr_agl[idx]>=130){
						mons_skill_point+=20;
					}
					else if(app.btl_chr_agl[idx]>=70){
						mons_skill_point+=10;
					}
				}
				else if(!app.btl_esc_flg){
					mons_skill_point=15;
				}
				else{
					mons_skill_point=1;
					if(app.btl_chr_agl[idx]>=250){
						mons_skill_point=5;
					}
					else if(app.btl_chr_agl[idx]>=190){
						mons_skill_point=4;
					}
					else if(app.btl_chr_agl[idx]>=130){
						mons_skill_point=3;
					}
					else if(app.btl_chr_agl[idx]>=70){
						mons_skill_point=2;
					}
					if(app.btl_chr_size[idx]==4){
						mons_skill_point *= 3;
					}
					else if(app.btl_chr_size[idx]==2){
						mons_skill_point *= 5;
					}
				}
				if(app.btl_esc_flg && (app.btl_chr_flg2[idx]&0x00400000) != 0 ){
					mons_skill_point*=8;
				}
				if( ( app.btl_chr_flg2[ idx ]&0x400 ) != 0 ){
					mons_skill_point ++;
				}
				if(app.over_kill_num[idx]>0)
					app.btl_get_skill_point_bonus+=(short)(app.over_kill_num[idx]-1);
				// Skill points are credited at 150%. For example, base 30 plus 20 for agility 130
				// gives 50, which becomes 75.
				app.btl_get_skill_point+=(short)(mons_skill_point*150/100);
				app.btl_get_skill_point_bonus+=(short)((mons_skill_point)*(skill_point_bonus-1));

				// getItem holds at most 12 entries, and every add below checks this limit or sits
				// inside this block.
				if(app.get_item_cnt<12){
					// Without btl_esc_flg, word 14 drops if it is set, otherwise word 13; a value
					// of -1 means that slot has no item.
					if(!app.btl_esc_flg){
						if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][14]!=-1){
							app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][14];
							get_item_flg=true;
						}
						else if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][13]!=-1){
							app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][13];
							get_item_flg=true;
						}
					}
					else{
						// The drop roll is 10% plus one per extra kill, so 12% at over_kill_num 3.
						// Half of the hits then try word 14 at only 10%, and the other half give
						// word 13.
						int j2=10;
						if(app.over_kill_num[idx]>1){
							j2+=app.over_kill_num[idx]-1;
						}
						if((srnd(app)%100) < j2){
							if((srnd(app)%100) < 50){
								if((srnd(app)%100) < 10 && app.monster_dat_tbl[idx-shared_data.btl_ply_max][14]!=-1){
									app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][14];
									get_item_flg=true;
								}
							}
							else if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][13]!=-1){
								app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][13];
								get_item_flg=true;
							}
						}
					}
					if(!get_item_flg && app.get_item_cnt<12){
						// Each count from the equipment checks for 291 adds 10 to the rare chance.
						// A hit gives word 13 at 75%, otherwise word 14.
						app.rare_percentage_up+=(short)((all_ace_soubi_chk(app,291,1)+sub_all_ace_soubi_chk(app,291))*10);
						if((srnd(app)%100) < app.rare_percentage_up){
							if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][13]!=-1 && (srnd(app)%100) < 75){
								app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][13];
								get_item_flg=true;
							}
							else if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][14]!=-1){
								app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][14];
								get_item_flg=true;
							}
						}
					}
					if(app.btl_jinkei_type==11 && !get_item_flg && app.get_item_cnt<12 && (srnd(app)%100) < 50){
						if(app.monster_dat_tbl[idx-shared_data.btl_ply_max][13]!=-1){
							app.getItem[app.get_item_cnt++]=app.monster_dat_tbl[idx-shared_data.btl_ply_max][13];
							get_item_flg=true;
						}
					}
					Update_Counter(app,1099,1);
					// Resetting here keeps the rare bonus from carrying over to the next kill.
					app.rare_percentage_up=0;
				}
			}
			app.btl_chr_flg[idx]|=0x00000020;
			// Enemies with image 20 wait twice as long, and death_fast_flg skips the wait and is
			// used up by this kill.
			app.btldeathTime = 21;
			if(app.btl_chr_img_no[idx]==20){
				app.btldeathTime = 42;
			}
			if(app.death_fast_flg){
				app.btldeathTime = 0;
				app.death_fast_flg=false;
			}
			// Only the first tokkou_exec_idx slot that points at this enemy is freed.
			for(i=0;i<6;i++){
				if(app.tokkou_exec_idx[i]==idx){
					app.tokkou_exec_idx[i]=-1;
					break;
				}
			}
			for(int j=0;j<sub_quest_mon_cnt.GetLength(0);j++){
				// When the quest flag equals 1 and the enemy number matches, the counter flag goes
				// up but stops at the kills asked. With 3 kills asked, it goes 0, 1, 2, 3 and then
				// stays at 3. The loop stops at the first matching row.
				if(app.scr_flg[sub_quest_mon_cnt[j,1]]==1 && app.btl_emy_no[idx-shared_data.btl_ply_max]==sub_quest_mon_cnt[j,4]){
					if(app.scr_flg[sub_quest_mon_cnt[j,3]] < sub_quest_mon_cnt[j,2]){
						app.scr_flg[sub_quest_mon_cnt[j,3]]++;
					}
					break;
				}
			}
			btl_emy_animation_req(idx-shared_data.btl_ply_max,5,0.05f,1);
			// Enemy animation objects start at index 8 plus the enemy slot.
			obj_ani_end_set(app,1,8+idx-shared_data.btl_ply_max,5);
			if((app.btl_efe_obj_id_emy[idx-shared_data.btl_ply_max] != null)){
				GameObject.Destroy(app.btl_efe_obj_id_emy[idx-shared_data.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx-shared_data.btl_ply_max]=null;
				GSYS.res_unload_req_flg=1;
			}
			// lboss_gokou_id is destroyed whenever any enemy dies, not only a particular one.
			if((app.lboss_gokou_id != null)){
				GameObject.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id=null;
				GSYS.res_unload_req_flg=1;
			}
		}
		shared_data.btl_chr_move_x[idx] = 0;
		shared_data.btl_chr_move_y[idx] = 0;
		// HP has already been set to 0, so the member's value in the 394 block becomes 0.
		if(idx<shared_data.btl_ply_max)app.scr_hensu[394+app.scr_hensu[269+idx]]=(short)app.btl_chr_hp[idx];
		if(sblade_end_flg)app.btl_chr_flg[idx]|=0x02000000;
		if(mist_flg)app.btl_chr_flg3[idx]=0x00000080;
		if(death_end_flg){
			app.btl_chr_flg2[idx]|=0x00000004;
			app.btl_chr_stat[idx]|= 0x00008000;
		}
		// The over-kill counter gets the extra kills for enemies only, and over_kill_num is
		// cleared for every death.
		if(app.over_kill_num[idx]>1 && idx>=shared_data.btl_ply_max)Update_Counter(app,1009,app.over_kill_num[idx]-1);
		app.over_kill_num[idx]=0;
	}

	/// <summary>
	/// Shifts the entries after idx down by one in both queues, which leaves the last live entry
	/// duplicated. The caller must not have counted this death yet.
	/// </summary>
	private void btl_que_chr_del(GameLib app,int idx){
		int i;
		i = que_tbl_pos_get(app,idx);
		i ++;
		for( ; i < app.btl_chr_max-app.btl_chr_death ; i ++ ){
			shared_data.btl_act_que_tbl[i-1] = shared_data.btl_act_que_tbl[i];
		}
		i = que_tbl_pos_get2(app,idx);
		i ++;
		for( ; i < app.btl_chr_max-app.btl_chr_death ; i ++ ){
			app.btl_act_que_tbl_back[i-1] = app.btl_act_que_tbl_back[i];
		}
	}

	/// <summary>
	/// Returns 12 when idx is not found, and the shift loop then starts past the end.
	/// </summary>
	private int que_tbl_pos_get(GameLib app,int idx){
		int i = 0;
		for( ; i < 12 && shared_data.btl_act_que_tbl[i] != idx ; i ++)
			;
		return i;
	}

	private int que_tbl_pos_get2(GameLib app,int idx){
		int i = 0;
		for( ; i < 12 && app.btl_act_que_tbl_back[i] != idx ; i ++)
			;
		return i;
	}

	/// <summary>
	/// Moves idx to queue position set_idx. For example, with [A,B,C,D] and D moved to 1, deletion
	/// gives [A,B,C,C], the loop shifts entries up from the end and places D at 1, which gives
	/// [A,D,B,C].
	/// </summary>
	private void btl_que_chr_pos_set(GameLib app,int idx,int set_idx){
		int i,j;
		if(app.btl_chr_hp[idx] < 0){
			return;
		}
		i = que_tbl_pos_get(app,idx);
		// A character that is not in the queue is left untouched.
		if(i >= 12){
			return;
		}
		btl_que_chr_del(app,idx);
		i = app.btl_chr_max-app.btl_chr_death-1;
		for( ; i >= 0 ; i --){
			if(i <= set_idx){
				shared_data.btl_act_que_tbl[i] = (short)idx;
				break;
			}
			if(i > 0){
				shared_data.btl_act_que_tbl[i] = shared_data.btl_act_que_tbl[i-1];
			}
		}
		// In a tutorial battle, every queue time count is reset after a move.
		if(app.btl_tut_flg != 0){
			for(i=0;i<12;i++){
				app.btl_act_que_time_cnt[i]=0;
			}
		}
	}

	/// <summary>
	/// A value of -1 marks a slot with no pending queue position.
	/// </summary>
	private void btl_que_chr_pos_ini_init(GameLib app){
		int i;
		for(i=0;i<12;i++){
			app.btl_que_chr_pos_ini[i]=-1;
		}
	}

	private void btl_que_chr_pos_ini_chk(GameLib app){
		int i;
		for(i=0;i<12;i++){
			// Slot i is the target position, and its value is the character to move there.
			if(app.btl_que_chr_pos_ini[i]!=-1){
				btl_que_chr_pos_set(app,app.btl_que_chr_pos_ini[i],i);
			}
		}
	}

	private void btl_chr_clear(GameLib app,int idx){
		app.btl_chr_flg[idx]=0;
		// flg2 keeps only the bits in mask 0x05400400, which btl_death_set reads after this call
		// for its reward and skill point checks.
		app.btl_chr_flg2[idx]&=0x05400400;
		app.btl_chr_flg3[idx]=0;
		app.btl_chr_stat[idx]=0;
		app.btl_chr_add_str[idx]=0;
		app.btl_chr_add_def[idx]=0;
		app.btl_chr_add_agl[idx]=0;
		app.btl_chr_add_mnd[idx]=0;
		app.btl_chr_add_mdef[idx]=0;
		app.btl_chr_add_str2[idx]=0;
		app.btl_chr_add_def2[idx]=0;
		app.btl_chr_add_agl2[idx]=0;
		app.btl_chr_add_mnd2[idx]=0;
		app.btl_chr_add_mdef2[idx]=0;
		app.btl_chr_alpha[idx]=100;
		app.btl_chr_alpha_now[idx]=1;
		// Base stats go back to their _keep copies, and all 28 status counters are zeroed.
		app.btl_chr_str[idx]=app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx]=app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx]=app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx]=app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx]=app.btl_chr_agl_keep[idx];
		for(int i=0;i<28;i++)
			stat_counter_set(app,idx,i,0,0);
	}

	private void jskill_chk(GameLib app,int idx){
		app.jskl_set_flg=true;
		
		if(idx<shared_data.btl_ply_max){
			int j2 = app.scr_hensu[269+idx];
			// These are the same flg2 and stat bits that btl_death_set restores when death_end_flg
			// is set.
			if(fly_down_chk(app,idx)==0 ){
				app.btl_chr_flg2[idx]|=0x00000004;
				app.btl_chr_stat[idx]|= 0x00008000;
				app.scr_hensu[824+app.scr_hensu[269+idx]] = 150;
			}
			// Only the first matching source sets the count: 3 to 5 for 245 or 246, 5 to 8 for
			// 293, 4 to 6 for 247, or a fixed 5 for the script flag case.
			if(chr_amr_chk(app,idx,245) != 0 || chr_amr_chk(app,idx,246) != 0 ){
				dcount_dat_set(app,idx,3+srnd(app)%3);
			}
			else if(ace_soubi_chk(app,idx,293) != 0 ){
				dcount_dat_set(app,idx,5+srnd(app)%4);
			}
			else if(chr_amr_chk(app,idx,247) != 0 ){
				dcount_dat_set(app,idx,4+srnd(app)%3);
			}
			else if(app.scr_flg[137] != 0 && app.scr_hensu[18]*3+app.scr_hensu[19] == 11 ){
				dcount_dat_set(app,idx,5);
			}
		}
		else{
			// Bits in monster word 17 turn into flg or flg2 bits, and bit 0x0020 also sets status
			// counter 7.
			if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0010)!=0){
				app.btl_chr_flg2[idx] |= 0x00040000;
			}
			if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0020)!=0){
				app.btl_chr_flg[idx] |= 0x00002000;
				stat_counter_set(app,idx,7,4,6);
			}
			if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x0008)!=0){
				app.btl_chr_flg2[idx] |= 0x08000000;
			}
			if((app.monster_dat_tbl[idx-shared_data.btl_ply_max][17]&0x4000)!=0){
				app.btl_chr_flg2[idx] |= 0x00000400;
			}
		}
		app.jskl_set_flg=false;
	}
}
