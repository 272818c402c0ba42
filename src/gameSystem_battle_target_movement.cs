/*
 * Battle helpers that pick skill targets, set status and hit flags, update capped script counters,
 * shift enemy rows, pick the next cursor target and time sounds and character movement. Movement
 * works in three layers: chr_move_req stores one interpolated move per character, chr_move_set
 * advances every active move once per frame, and a finished move calls chr_mov_tbl_req_chk so that
 * a scripted sequence started by chr_mov_req_tbl_sub runs its next step. Random moves are staged
 * by rnd_mov_pos_set into up to seven slots, and rnd_mov_chk later turns them into one-frame moves
 * of the acting character. Sound and music requests are stored with a delay and fired by
 * snd_req_chk as it counts down.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Chooses the characters hit by a skill used from idx and calls btl_target_set once for each.
	/// g..h starts as the index range of idx's own side: players are 0..btl_ply_max-1, and enemies
	/// run from btl_ply_max up to btl_chr_max-1.
	/// </summary>
	private void skl_target_set(gameSystem.GameLib app, int idx, int tag)
        {
		int a, b;
		int h;
                int f=0;
                int g=0;
		h = shared_data.btl_ply_max;

		if(idx >= shared_data.btl_ply_max){
			g = shared_data.btl_ply_max;
			h = app.btl_chr_max;
		}

		// When btl_com_dat is 1 and the character at the head of the action queue is a player, the
		// caller's tag is replaced. The chr_wep_chk results are tested in order and the first
		// match wins; if none match, tag stays 0 and only idx is targeted.
		if(app.btl_com_dat == 1 && shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max){

			tag = 0;

			if(chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 83) != 0 || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 104) != 0){
				tag = 7;
			}
			else if(chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 107) != 0 || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 125) != 0 || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 167) != 0){
				tag = KEY_DIR_0;
			}
			else if(chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 123) != 0 || chr_wep_chk(app, shared_data.btl_act_que_tbl[0], 146) != 0){
				tag = 4;
			}
		}

		// Tags 0, 1, 2 and 5 hit idx alone. The branches below are tested in order, so an earlier
		// tag test takes precedence over the range test tag >= KEY_DIR_0.
		if(tag == 0 || tag == 2 || tag == 5 || tag == 1){
			btl_target_set(app, idx);
		}
/////////////////////////////////////////////////////////////////

		else if(tag == 14 || tag == KEY_DIR_3){

			// Covers both sides; zen_tag_chk decides per character whether it is included.
			for(a = 0 ; a < app.btl_chr_max ; a++){

				if(zen_tag_chk(app, a) != 0){
					btl_target_set(app, a);
				}
			}
		}
/////////////////////////////////////////////////////////////////
		else if(tag >= KEY_DIR_0){

			// A value of 9 or more in column 2 of the skill's table row restricts the loop to the
			// side idx belongs to.
			if(skill_data_tbl[app.skillIdxSta][2] >= 9){

				if(idx < shared_data.btl_ply_max){
					g = 0;
					h = shared_data.btl_ply_max;
				}
				else{
					g = shared_data.btl_ply_max;
					h = app.btl_chr_max;
				}
			}

			b = 0;
			for(a = g ; a < h ; a++){

				if(zen_tag_chk(app, a) != 0){
					btl_target_set(app, a);
				}
			}
		}
/////////////////////////////////////////////////////////////////

		else if(tag == 10 || tag == 11){
			// Targets characters that share idx's btl_chr_pos, plus any of size 4 or 2. Each must
			// also have HP above zero and none of the bits in mask 17301504 set in its flag word.
			for(a = g ; a < h ; a++){
				if(shared_data.btl_chr_pos[idx] == shared_data.btl_chr_pos[a] || app.btl_chr_size[a] == 4 || app.btl_chr_size[a] == 2){
					if(app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 17301504) == 0){
						btl_target_set(app, a);
					}
				}
			}
		}
/////////////////////////////////////////////////////////////////

		else if(tag == 7 || tag == 8){

			// A player idx targets only itself. An enemy idx targets the column (btl_chr_area - 4)
			// % 3 it stands in, plus size-3 characters whose column is one lower. Example: idx in
			// area 8 gives b = 1, so areas 5 and 8 match, and a size-3 character in area 4 or 7
			// also matches.
			if(idx < shared_data.btl_ply_max){
				btl_target_set(app, idx);
			}
			else if(tag == 7 || tag == 8){

				for(a = g ; a < h ; a++){

					b = (shared_data.btl_chr_area[idx] - 4) % 3;

					if(b == (shared_data.btl_chr_area[a] - 4) % 3
						|| (b != 0 && b - 1 == (shared_data.btl_chr_area[a] - 4) % 3 && app.btl_chr_size[a] == 3)){
						if(app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 17301504) == 0){
							btl_target_set(app, a);
						}
					}
				}
			}
		}
/////////////////////////////////////////////////////////////////

		else if(tag == 4 || tag == 6){

			// Targets characters at btl_chr_pos 0, plus any of size 4 or 2, with the same HP and
			// flag-mask test as above.
			for(a = g ; a < h ; a++){
				if(shared_data.btl_chr_pos[a] == 0 || app.btl_chr_size[a] == 4 || app.btl_chr_size[a] == 2){
					if(app.btl_chr_hp[a] > 0 && (app.btl_chr_flg[a] & 17301504) == 0){
						btl_target_set(app, a);
					}
				}
			}
		}
	}

        /// <summary>
        /// Mode 0 ORs flg into the status word and, for an enemy, restarts its status icon timer at
        /// KEY_DIR_28. That timer array is indexed from the first enemy, so the enemy at
        /// btl_ply_max uses slot 0. Any other mode clears the bits in flg.
        /// </summary>
        private void btl_stat_flg_set(gameSystem.GameLib app, int idx, int flg, int mode)
        {
            if (mode == 0)
            {
                app.btl_chr_stat[idx] = app.btl_chr_stat[idx] | flg;
                if (idx >= shared_data.btl_ply_max)
                {
                    app.stat_icon_draw_time[idx - shared_data.btl_ply_max] = KEY_DIR_28;
                }
            }
            else
            {
                app.btl_chr_stat[idx] = app.btl_chr_stat[idx] & (~flg);
            }
            
        }
/////////////////////////////////////////////////////////////////

	private int now_get_skill_max(gameSystem.GameLib app, int idx)
        {
		int a;

		// Counts the leading non-zero entries of btl_get_skill[idx], stopping at the first 0 or at
		// KEY_DIR_18. Example: {5, 7, 0, …} gives 2, and a full row gives KEY_DIR_18.
		for(a = 0 ; a < KEY_DIR_18 ; a++){

			if(app.btl_get_skill[idx][a] == 0){
				break;
			}
		}
		return a;
	}
/////////////////////////////////////////////////////////////////

	private int living_chr_get(gameSystem.GameLib app, int mode)
        {
		// Counts characters with HP above 0. Mode 1 counts enemies and every other mode counts
		// players. Mode 2 also skips any player whose status word has a bit of mask 265216 set.
		int a, b;
                int f=0;
		a = 0;
		b = shared_data.btl_ply_max;
		if(mode == 1){
			a = shared_data.btl_ply_max;
			b = app.btl_chr_max;
		}

		for(; a < b; a++){
			if(app.btl_chr_hp[a] > 0){
				if(mode != 2 || (app.btl_chr_stat[a] & 265216) == 0){
					f++;
				}
			}
		}
		return f;
	}
/////////////////////////////////////////////////////////////////

	private int eishou_back_pos_get(gameSystem.GameLib app)
        {
		// Returns a queue slot to move the acting character back to. f starts as the head's time
		// count, and g is column 4 of the skill row minus 10; if g is 0, slot 1 is returned.
		int a;
		int f = app.btl_act_que_time_cnt[shared_data.btl_act_que_tbl[0]];
		int g;

		g = skill_data_tbl[app.skillIdxSta][4] - 10;
		if(g == 0){
			return 1;
		}
		// Subtracts g tenths of btl_act_stn_time times the living count, using integer division.
		// Example: stn_time 10, five characters with one dead, g = 5 gives 5 × 40 / 10 = 20.
		f -= (g * (app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death))) / 10;
		// Scans from the last living slot back towards slot 1 and stops at the first slot whose
		// time count is at least f; the result is the slot after it. If no slot matches, a ends at
		// 0 and 1 is returned.
		for(a = app.btl_chr_max - app.btl_chr_death - 1; a > 0 ; a--){

			if(f <= app.btl_act_que_time_cnt[shared_data.btl_act_que_tbl[a]])
				break;
		}
		return a + 1;
	}
/////////////////////////////////////////////////////////////////

	private void Update_Counter(gameSystem.GameLib app, int idx, int data)
        {
		// idx selects a script variable in scr_hensu; any idx not listed leaves everything
		// unchanged.
		int a;

		switch(idx)
                {
                    // These cases add data through sint_add and then cap the stored value at
                    // 99999999 using sint_get and sint_set.
                    case 1097 :
			sint_add(app, app.scr_hensu ,1097, data);

			a = sint_get(app, app.scr_hensu ,1097);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1097, 99999999);
			}
			break;
		case 1099 :
			sint_add(app, app.scr_hensu ,1099, data);

			a = sint_get(app, app.scr_hensu ,1099);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1099, 99999999);
			}
			break;
		case 1101:
			sint_add(app, app.scr_hensu ,1101, data);

			a = sint_get(app, app.scr_hensu ,1101);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1101, 99999999);
			}
			break;
		case 1003:
			sint_add(app, app.scr_hensu ,1003, data);

			a = sint_get(app, app.scr_hensu ,1003);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1003, 99999999);
			}
			break;
		case 1007:
			sint_add(app, app.scr_hensu ,1007, data);

			a = sint_get(app, app.scr_hensu ,1007);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1007, 99999999);
			}
			break;
		case 1012:
			// Keeps the maximum seen: the variable is overwritten only by a larger data value and
			// is capped at 9999.
			if(data > app.scr_hensu[1012]){

				app.scr_hensu[1012] = (short)data;

				if(app.scr_hensu[1012] >= 9999){
					app.scr_hensu[1012] = 9999;
				}
			}
			break;
		case 1009:
			if(data > app.scr_hensu[1009]){

				app.scr_hensu[1009] = (short)data;

				if(app.scr_hensu[1009] >= 9999){
					app.scr_hensu[1009] = 9999;
				}
			}
			break;
		case 1085:
			sint_add(app, app.scr_hensu ,1085, data);

			a = sint_get(app, app.scr_hensu ,1085);
			if(a >= 99999999){
				sint_set(app, app.scr_hensu ,1085, 99999999);
			}
			break;
        case 1103:
			// data is clamped to 99999 first, then stored through sint_set only if it is larger
			// than the current value.
			if(data > 99999){
				data = 99999;
			}

			a = sint_get(app, app.scr_hensu ,1103);
			if(data > a){
				sint_set(app, app.scr_hensu ,1103, data);
			}
			break;
        case 1010:
			if(data > 99999){
				data = 99999;
			}
			if(data > sint_get(app, app.scr_hensu ,1010)){
				sint_set(app, app.scr_hensu ,1010, data);
			}
			break;
        case 1105:
			// Adds data directly to the short variable and caps it at 9999.
			app.scr_hensu[1105] += (short)data;

			if(app.scr_hensu[1105] >= 9999){
				app.scr_hensu[1105] = 9999;
			}
			break;
		}
	}

        /////////////////////////////////////////////////////////////////

	private void btl_chr_flg_set(gameSystem.GameLib app, int idx, int flg)
        {
		// ORs flg into the main flag word and marks the attack as hit. When the first entry of
		// req_dam_tbl is -1, it also resets the animation timer and moves btl_pha to 5.
		app.btl_chr_flg[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}
/////////////////////////////////////////////////////////////////

	private void btl_chr_flg_set2(gameSystem.GameLib app, int idx, int flg)
        {
		// Same steps as btl_chr_flg_set, applied to btl_chr_flg2.
		app.btl_chr_flg2[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}
/////////////////////////////////////////////////////////////////

	private void btl_chr_flg_set3(gameSystem.GameLib app, int idx, int flg)
        {
		// Same steps as btl_chr_flg_set, applied to btl_chr_flg3.
		app.btl_chr_flg3[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}
/////////////////////////////////////////////////////////////////

	private int btl_chr_kabau_get(gameSystem.GameLib app, int idx)
        {

		int a = -1;
		return a;
	}
        private void kabau_set(gameSystem.GameLib app, int target_idx, int k_idx)
        {
		
	}

/////////////////////////////////////////////////////////////////

	private void btl_emy_pos_chg_chk(gameSystem.GameLib app)
        {
		int a;
		// Runs only while back_cnt is non-zero and forward_cnt is 0. Copying back_cnt into
		// forward_cnt and zeroing back_cnt at the end keeps it from running again on the next
		// call.
		if(app.back_cnt != 0 && app.forward_cnt == 0){
			for(a = shared_data.btl_ply_max ; a < app.btl_chr_max ; a++){
				
				// Each enemy is removed from its old area before its area number changes, then
				// registered in the new one through area_emy_idx_set.
				area_data_del(app, a);
				// Areas of 7 and above move forward by 3 and set btl_chr_pos to 0; all others move
				// back by 3 and set it to 1. Example: area 8 becomes 5. The position request uses
				// area - 4 and adds the enemy's z offset.
				if(shared_data.btl_chr_area[a] >= 7){
					shared_data.btl_chr_pos[a] = 0;
					shared_data.btl_chr_area[a] -= 3;
					btl_chr_trans_req_set(app, a
					, new Vector3(emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 0)
					, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 1)
					, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 2) + app.btl_chr_pos_ofsz[a])
					, app.field_of_view, 8, 0);
					// When the monster table flag, enemy number and takara_op_end conditions all
					// hold, character slot btl_ply_max + 5 is also sent to this enemy's new
					// position.
					if((app.monster_dat_tbl[a - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[a - shared_data.btl_ply_max] >= 144 && app.takara_op_end == false){
						btl_chr_trans_req_set(app, shared_data.btl_ply_max + 5
						, new Vector3(emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 0)
						, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 1)
						, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 2) + app.btl_chr_pos_ofsz[a])
						, app.field_of_view, 8, 0);
					}
				}
				else{
					shared_data.btl_chr_pos[a] = 1;
					shared_data.btl_chr_area[a] += 3;
					btl_chr_trans_req_set(app, a
					, new Vector3(emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 0)
					, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4, 1)
					, emy_pos_get(app, a, shared_data.btl_chr_area[a] - 4,2) + app.btl_chr_pos_ofsz[a])
					, app.field_of_view, 8, 0);
				}
				area_emy_idx_set(app, shared_data.btl_chr_area[a], a, app.btl_chr_size[a]);
			}

			app.forward_cnt = app.back_cnt;
			app.back_cnt = 0;
		}
	}
/////////////////////////////////////////////////////////////////

	private int emy_pos_sel_get(gameSystem.GameLib app, int mode, int add)
        {
		// Returns the next cursor target; g keeps area_check - 1 if no living candidate is found.
		// Mode 0 steps through enemy columns ((area - 4) % 3) in the direction given by add; mode
		// 1 toggles between enemy rows ((area - 4) / 3); other modes search players by btl_chr_pos
		// % 3 starting next to selUse.
		int a=0;
		int f;
		int g = app.area_check - 1;
		int h;
		if(mode == 0){
			if(add != 1){	// ((-1)+3)%3
				a = 1;
				if(app.area_check%3 == 0){
					a = 2;
				}
				else if(app.area_check%3 == 1){
					a = 0;
				}
			}
			else{
				if(app.area_check%3 == 0){	// ((+1)+6)%3
					a = 1;
				}
				else if(app.area_check%3 == 1){
					a = 2;
				}
			}
			// Tries at most three columns and stops at the first column holding a living enemy.
			// Example: area_check 4 with add 1 gives 4 % 3 = 1, so a starts at 2, then tries 0,
			// then 1.
			for(f = 0 ; f < 3 ; f++){
				for(h = shared_data.btl_ply_max ; h < app.btl_chr_max ; h++){
					if((shared_data.btl_chr_area[h] - 4)%3 == a && app.btl_chr_hp[h] > 0){
						// For the first living enemy found in column a, add is applied to its
						// zero-based area.
						g = shared_data.btl_chr_area[h] - 4 + add;
						break;
					}
				}
				if(h != app.btl_chr_max){
					break;
				}
				if(add != 1){	// ((-1)+3)%3
					if(a%3 == 0){
						a = 2;
					}
					else if(a%3 == 1){
						a = 0;
					}
					else{
						a = 1;
					}
				}
				else{
					if(a%3 == 0){	// ((+1)+6)%3
						a = 1;
					}
					else if(a%3 == 1){
						a = 2;
					}
					else{
						a = 0;
					}
				}
			}
		}
		else if(mode == 1){
			a = 0;
			if(app.area_check/3 == 0){
				a = 1;
			}

			// Two tries cover both rows; the result is that enemy's area - 4 - 1.
			for(f = 0 ; f < 2 ; f++){
				for(h = shared_data.btl_ply_max ; h < app.btl_chr_max ; h++){
					if((shared_data.btl_chr_area[h] - 4)/3 == a && app.btl_chr_hp[h] > 0){
						g = shared_data.btl_chr_area[h] - 4 - 1;
						break;
					}
				}
				if(h != app.btl_chr_max){
					break;
				}
				if(a == 0){
					a = 1;
				}
				else if(a == 1){
					a = 0;
				}
			}
		}
		else if(mode == 2){
			if(add != 1){	// ((-1)+3)%3
				a = 1;
				if(shared_data.btl_chr_pos[app.selUse] == 0){
					a = 2;
				}
				else if(shared_data.btl_chr_pos[app.selUse] == 4){
					a = 0;
				}
			}
			else{

				a = 0;
				if(shared_data.btl_chr_pos[app.selUse] == 0){	// ((+1)+6)%3
					a = 1;
				}
				else if(shared_data.btl_chr_pos[app.selUse] == 4){
					a = 2;
				}
			}
			// The result is the index of the first living player in column a, not an area number.
			for(f = 0 ; f < 3 ; f++){
				for(h = 0 ; h < shared_data.btl_ply_max ; h++){
					if(shared_data.btl_chr_pos[h]%3 == a && app.btl_chr_hp[h] > 0){
						g = h;
						break;
					}
				}
				if(h != shared_data.btl_ply_max){
					break;
				}

				if(add != 1){	// ((-1)+3)%3
					if(a%3 == 0){
						a = 2;
					}
					else if(a%3 == 1){
						a = 0;
					}
					else{
						a = 1;
					}
				}
				else{
					if(a%3 == 0){	// ((+1)+6)%3
						a = 1;
					}
					else if(a%3 == 1){
						a = 2;
					}
					else{
						a = 0;
					}
				}
			}
		}
		else{
			if(add != 1){	// ((-1)+3)%3
				a = 1;
				if(shared_data.btl_chr_pos[app.selUse] == 0){
					a = 2;
				}
				else if(shared_data.btl_chr_pos[app.selUse] == 4){
					a = 0;
				}
			}
			else{

				a = 0;
				if(shared_data.btl_chr_pos[app.selUse] == 0){	// ((+1)+6)%3
					a = 1;
				}
				else if(shared_data.btl_chr_pos[app.selUse] == 4){
					a = 2;
				}
			}
			for(f = 0 ; f < 3 ; f++){
				for(h = 0 ; h < shared_data.btl_ply_max ; h++){
					if(shared_data.btl_chr_pos[h]%3 == a && app.btl_chr_hp[h] > 0){
						g = h;
						break;
					}
				}
				if(h != shared_data.btl_ply_max){
					break;
				}

				if(add != 1){	// ((-1)+3)%3
					if(a%3 == 0){
						a = 2;
					}
					else if(a%3 == 1){
						a = 0;
					}
					else{
						a = 1;
					}
				}
				else{
					if(a%3 == 0){	// ((+1)+6)%3
						a = 1;
					}
					else if(a%3 == 1){
						a = 2;
					}
					else{
						a = 0;
					}
				}
			}
		}
		return g;
	}
/////////////////////////////////////////////////////////////////

	private void snd_req_set(gameSystem.GameLib app, int no, int wait)
        {
		// In auto battle the delay is quartered with integer division, so 10 becomes 2. Only one
		// sound can be pending, and a newer request replaces an older one.
		if(app.btl_auto_flg){
			wait /= 4;
		}
		app.req_sound[0] = (sbyte)no;
		app.req_sound[1] = (sbyte)wait;
	}
/////////////////////////////////////////////////////////////////

	private void snd_req_chk(gameSystem.GameLib app)
        {
		// Called once per frame. With a wait of 2, the counter goes 2 → 1 → 0 and the sound plays
		// on the third call; slot 0 is then set back to -1 to mark it free.
		if(app.req_sound[0] != -1){
			if(app.req_sound[1] <= 0){
				app.req_sound[1] = 0;
				snd_req_sub(app, app.req_sound[0], 1);
				app.req_sound[0] = -1;
			}
			else{
				app.req_sound[1]--;
			}
		}
		// Music fires only on the call that takes keep_bgm_wait from 1 to 0.
		if(app.keep_bgm_wait != 0){
			app.keep_bgm_wait--;
			if(app.keep_bgm_wait == 0){
				bgm_req(app ,app.keep_bgm_no);
			}
		}
	}
/////////////////////////////////////////////////////////////////


	private void chr_mov_req_tbl_sub(gameSystem.GameLib app, int idx, int req_tbl_no, int mode, int wait)
        {
		// Starts a scripted sequence: it stores the mode, table number and step 0, runs the first
		// step at once with the given wait, and keeps the returned next step index.
		app.btl_chr_req_mov_dat[idx][0] = (sbyte)mode;
		app.btl_chr_req_mov_dat[idx][1] = (sbyte)req_tbl_no;
		app.btl_chr_req_mov_dat[idx][2] = 0;

		app.btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(app ,idx ,app.btl_chr_req_mov_dat[idx][1] ,app.btl_chr_req_mov_dat[idx][2] ,app.btl_chr_req_mov_dat[idx][0] ,wait);
					
	}
/////////////////////////////////////////////////////////////////

	private void chr_mov_tbl_req_chk(gameSystem.GameLib app, int idx)
        {
		// A sequence is active while slot 0 is not -1. Each call runs one step with no wait; when
		// chr_mov_req_tbl returns -1 the slots are reset. chr_move_set calls this when a move
		// ends, so steps follow each other back to back.
		if(app.btl_chr_req_mov_dat[idx][0] != -1){
			app.btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(app ,idx ,app.btl_chr_req_mov_dat[idx][1] ,app.btl_chr_req_mov_dat[idx][2] ,app.btl_chr_req_mov_dat[idx][0] ,0);
			if(app.btl_chr_req_mov_dat[idx][2] == -1){
				app.btl_chr_req_mov_dat[idx][0] = -1;
				app.btl_chr_req_mov_dat[idx][1] = 0;
				app.btl_chr_req_mov_dat[idx][2] = 0;
			}
		}
	}
/////////////////////////////////////////////////////////////////

	private int chr_mov_req_tbl(gameSystem.GameLib app, int idx, int req_tbl_no, int tbl_idx, int mode, int wait)
        {
		int a=0;
		int b,f,g,h,i;
		int r=0;
		// Each table starts with its step count, followed by five ints per step: x, y, mode
		// override (-1 keeps the mode), duration, and pattern offset (-1 means none).
		int[][] chr_move_tbl = new int[3][];

		// Table 0 reads btl_chr_width[mode - 1], so mode must be at least 1 here. Its three steps
		// approach character mode - 1, offset by half its width + 10 + idx's width - 1; a fourth
		// step with mode idx + 1 and offset 0,0 returns idx to its own centre.
		int[] tmp0 = new int[]{
		4,
		(app.btl_chr_width[mode-1]>>1)+10 +app.btl_chr_width[idx]-1,	 0, -1, 2, 3,
		(app.btl_chr_width[mode-1]>>1)+10 +app.btl_chr_width[idx]-1,	 0, -1, 1, 4,
		(app.btl_chr_width[mode-1]>>1)+10 +app.btl_chr_width[idx]-1,	 0, -1, 1, 5,
		0,															 0, idx + 1, 3, 3};

		int[] tmp1 = new int[]{
		3,
		0, 0, idx + 1, 1, 3,
		0, 0, idx + 1, 1, 4,
		0, 0, idx + 1, 1, 5};

		int[] tmp2 = new int[]{
		2,
		0,															 0, idx + 1, 1, 3,
		0,															 0, idx + 1, KEY_DIR_0, 4};


		chr_move_tbl[0] = tmp0;
		chr_move_tbl[1] = tmp1;
		chr_move_tbl[2] = tmp2;
		

		// a and r are idx's base offsets. They are subtracted from non-self targets so that the
		// same offset added for players in chr_move_set cancels out.
		a = pos_x_get(app ,idx ,0);
		r = pos_y_get(app ,idx ,0);

		// Any pattern change is cleared at the start of each step; only a step whose offset is not
		// -1 sets a new one.
		app.btl_chr_ptn_chg[idx] = -1;
		app.btl_chr_ptn_chg_req[idx] = -1;

		if(tbl_idx < chr_move_tbl[req_tbl_no][0] && req_tbl_no < 3){

            h = app.btl_chr_ptn[idx];
            i = get_wep_type(app, app.scr_hensu[269+idx], 0);
            // The offset is added to the base pattern. Offsets 4 and 5 also request g + 1.
            // Example: base 20 with offset 4 gives pattern 24 and request 5.
            g = chr_move_tbl[req_tbl_no][tbl_idx*5+5];
            if(g != -1)
            {
                app.btl_chr_ptn_chg_req[idx] = 0;
                app.btl_chr_ptn_chg[idx] = (short)(h + g);
                if(g == 4 || g == 5)
                {
                    app.btl_chr_ptn_chg_req[idx] = (sbyte)(g + 1);
                }
            }

			if(chr_move_tbl[req_tbl_no][tbl_idx*5 + 3] != -1){
				mode = chr_move_tbl[req_tbl_no][tbl_idx*5 + 3];
			}
			b = chr_move_tbl[req_tbl_no][tbl_idx*5+1];
			f = chr_move_tbl[req_tbl_no][tbl_idx*5+2];

			if(mode != (idx + 1)){
				b -= a;
				f -= r;
			}
			chr_move_req(app ,idx ,b ,f ,mode ,chr_move_tbl[req_tbl_no][tbl_idx*5 + 4] ,0 ,wait);
			
			tbl_idx++;
		}
		else{
			return -1;
		}
		// The incremented index is returned so that the caller stores the step to run next.
		return tbl_idx;
	}
/////////////////////////////////////////////////////////////////

	private void chr_move_req(gameSystem.GameLib app, int idx ,int x ,int y ,int mode ,int time ,int now_time, int wait)
        {
		// Mode 0 treats x,y as an absolute target; a mode n > 0 makes them an offset from
		// character n - 1's centre. The current move offset is saved as the starting point for the
		// interpolation.
		app.btl_chr_move_req_pos[idx][0] = (short)x;
		app.btl_chr_move_req_pos[idx][1] = (short)y;
		app.btl_chr_move_req_mode[idx][0] = (sbyte)mode;
		app.btl_chr_move_req_mode[idx][1] = (sbyte)time;
		app.btl_chr_move_req_mode[idx][2] = (sbyte)now_time;
		app.btl_chr_move_req_mode[idx][3] = (sbyte)wait;
		app.btl_chr_keep_move_x[idx] = shared_data.btl_chr_move_x[idx];
		app.btl_chr_keep_move_y[idx] = shared_data.btl_chr_move_y[idx];

	}
/////////////////////////////////////////////////////////////////

	private void chr_move_set(gameSystem.GameLib app)
        {
		int a,b;
		int f=0;
		int g=0;
		int h=0;
		int i=0;

		// A positive btl_move_wait holds back all movement but still counts as moving through
		// chr_move_flg.
		if(app.btl_move_wait <= 0){
			for(a = 0 ; a < app.btl_chr_max ; a++){
				if(app.btl_chr_move_req_mode[a][0] != -1){
					h = 0;
					i = 0;
					if(a < shared_data.btl_ply_max){
						h = pos_x_get(app ,a ,0);
						i = pos_y_get(app ,a ,0);
					}
					app.chr_move_flg = true;
					// f,g is the starting position: the centre, plus the base offset for players
					// only, plus the saved offset.
					f = shared_data.btl_chr_cen_x[a] + h + app.btl_chr_keep_move_x[a];
					g = shared_data.btl_chr_cen_y[a] + i + app.btl_chr_keep_move_y[a];
					if(app.btl_chr_move_req_mode[a][0] == 0){
						// Each frame the distance is divided by the duration with integer division
						// and multiplied by the frame number, so the duration must not be 0.
						// Example: start 40, target 100, duration 8 gives 7 per frame, which
						// reaches only 56 at frame 8.
						shared_data.btl_chr_move_x[a] = (short)(((app.btl_chr_move_req_pos[a][0] - f) / app.btl_chr_move_req_mode[a][1]) * app.btl_chr_move_req_mode[a][2]);
						shared_data.btl_chr_move_y[a] = (short)(((app.btl_chr_move_req_pos[a][1] - g) / app.btl_chr_move_req_mode[a][1]) * app.btl_chr_move_req_mode[a][2]);
						shared_data.btl_chr_move_x[a] += app.btl_chr_keep_move_x[a];
						shared_data.btl_chr_move_y[a] += app.btl_chr_keep_move_y[a];
						// On the final frame the offset is set exactly so that the character lands
						// on the target despite the rounding.
						if(app.btl_chr_move_req_mode[a][2] == app.btl_chr_move_req_mode[a][1]){
							shared_data.btl_chr_move_x[a] = (short)(app.btl_chr_move_req_pos[a][0] - (shared_data.btl_chr_cen_x[a] + h));
							shared_data.btl_chr_move_y[a] = (short)(app.btl_chr_move_req_pos[a][1] - (shared_data.btl_chr_cen_y[a] + i));
						}
					}
					else{
						// b is the reference character, and its centre plus the stored offset is
						// the target.
						b = app.btl_chr_move_req_mode[a][0] - 1;
						shared_data.btl_chr_move_x[a] = (short)(((shared_data.btl_chr_cen_x[b] + h + app.btl_chr_move_req_pos[a][0] - f ) / app.btl_chr_move_req_mode[a][1]) * app.btl_chr_move_req_mode[a][2]);
						shared_data.btl_chr_move_y[a] = (short)(((shared_data.btl_chr_cen_y[b] + i + app.btl_chr_move_req_pos[a][1] - g ) / app.btl_chr_move_req_mode[a][1]) * app.btl_chr_move_req_mode[a][2]);
						shared_data.btl_chr_move_x[a] += app.btl_chr_keep_move_x[a];
						shared_data.btl_chr_move_y[a] += app.btl_chr_keep_move_y[a];
						if(app.btl_chr_move_req_mode[a][2] == app.btl_chr_move_req_mode[a][1]){
							shared_data.btl_chr_move_x[a] = (short)(shared_data.btl_chr_cen_x[b] + h + app.btl_chr_move_req_pos[a][0] - (shared_data.btl_chr_cen_x[a] + h));
							shared_data.btl_chr_move_y[a] = (short)(shared_data.btl_chr_cen_y[b] + i + app.btl_chr_move_req_pos[a][1] - (shared_data.btl_chr_cen_y[a] + i));
						}
					}
					// A per-request wait counts down before the frame counter starts. The request
					// ends once the frame exceeds the duration, so a duration of T takes T + 1
					// frames counting frame 0.
					if(app.btl_chr_move_req_mode[a][3] == 0){
						app.btl_chr_move_req_mode[a][2]++;
						if(app.btl_chr_move_req_mode[a][2] > app.btl_chr_move_req_mode[a][1]){
							app.btl_chr_move_req_pos[a][0] = 0;
							app.btl_chr_move_req_pos[a][1] = 0;
							app.btl_chr_move_req_mode[a][0] = -1;
							app.btl_chr_move_req_mode[a][1] = 0;
							app.btl_chr_move_req_mode[a][2] = 0;
							app.btl_chr_move_req_mode[a][3] = 0;
							// ran_move_mode 1 sets the top bit of the acting character's flags,
							// which btl_chr_ptn_chg_chk consumes. Mode 2 queues a return to the
							// character's own centre over 8 frames.
							if(app.ran_move_mode == 1){
								app.btl_chr_flg[shared_data.btl_act_que_tbl[0]] |= int.MinValue;
							}
							else if(app.ran_move_mode == 2){
								chr_move_req(app ,a ,0 ,0 ,a + 1 ,8 ,0, 0);
							}
							if(app.flash_req_flg){
								app.other_flg |= SYS_KEY_BUTTON_OFF;
								app.flash_req_flg = false;
							}
							chr_mov_tbl_req_chk(app ,a);
						}
					}
					else{
						app.btl_chr_move_req_mode[a][3]--;
					}
				}
			}
		}
		else{
			app.chr_move_flg = true;
			app.btl_move_wait--;
		}

	}
/////////////////////////////////////////////////////////////////

	private void btl_chr_ptn_chg_chk(gameSystem.GameLib app)
        {
		// Acts on players whose top flag bit is set. Until the pattern change equals base + 4 or
		// base + 6 it keeps requesting 5; once it does, the change is cleared, the top bit is
		// removed and SYS_KEY_BUTTON_OFF is set in other_flg.
		int a;
		int b,f;
		for(a = 0; a < shared_data.btl_ply_max ; a++){
			if((app.btl_chr_flg[a] & int.MinValue) != 0){
				b = app.btl_chr_ptn[a];
				f = get_wep_type(app, app.scr_hensu[269 + a],0);

                if(app.btl_chr_ptn_chg[a] != b + 4 && app.btl_chr_ptn_chg[a] != b + 6)
                {
						app.btl_chr_ptn_chg_req[a] = 5;
				}
				else{
					app.btl_chr_ptn_chg[a] = -1;
					app.btl_chr_ptn_chg_req[a] = -1;
					app.btl_chr_flg[a] &= int.MaxValue;
					app.other_flg |= SYS_KEY_BUTTON_OFF;

				}
			}
		}
	}

	private void rnd_mov_pos_set(gameSystem.GameLib app, int idx, int tag, int wait)
        {
		// The random value mod 3 picks one of three y positions, while x is always tag's centre
		// plus half its width plus 5. These reads happen before idx is checked.
		int r = srnd(app) % 90;
		int mov = (app.btl_chr_width[tag] >> 1) + 5;
		int my_pos = shared_data.btl_chr_cen_y[tag] - (app.btl_chr_height[tag]>>2);
		if(idx < 0 || idx >= 7){ return;}
				// Case 0 uses tag's centre y. Case 1 uses down_y minus half the height, or centre
				// + KEY_DIR_4 in area 10. Case 2 uses centre y minus a quarter of the height.
				if(r%3 == 0){
					app.ran_move_tag_pos[idx][0] = (short)(shared_data.btl_chr_cen_x[tag] + mov);
					app.ran_move_tag_pos[idx][1] = shared_data.btl_chr_cen_y[tag];
				}
				else if(r%3 == 1){
					my_pos = shared_data.btl_chr_down_y[tag] - (app.btl_chr_height[tag]>>1);
					if(shared_data.btl_chr_area[tag] == 10){
						my_pos = shared_data.btl_chr_cen_y[tag] + KEY_DIR_4;
					}
					app.ran_move_tag_pos[idx][0] = (short)(shared_data.btl_chr_cen_x[tag] + mov);
					app.ran_move_tag_pos[idx][1] = (short)my_pos;
				}
				else{
					app.ran_move_tag_pos[idx][0] = (short)(shared_data.btl_chr_cen_x[tag] + mov);
					app.ran_move_tag_pos[idx][1] = (short)my_pos;
				}
	////////////
		app.ran_move_wait[idx] = (sbyte)wait;

	}

	private void rnd_mov_chk(gameSystem.GameLib app)
        {
		// Consumes one slot at a time, and only when ran_move_mode is 2 or no movement is active.
		int b = 1;
		int bb = shared_data.btl_act_que_tbl[0];
		if(app.ran_move_tag_tbl_idx != -1 && app.ran_move_tag_tbl_idx < 7){
			if(app.ran_move_mode == 2 || app.chr_move_flg == false){
				if(app.ran_move_tag_pos[app.ran_move_tag_tbl_idx][0] != -1){

					if(app.ran_move_wait[app.ran_move_tag_tbl_idx] <= 0){


						// Moves the acting character to the slot's position in a single frame
						// (duration b = 1), then marks the slot empty with -1.
						chr_move_req(app ,bb, app.ran_move_tag_pos[app.ran_move_tag_tbl_idx][0] ,app.ran_move_tag_pos[app.ran_move_tag_tbl_idx][1] ,0 ,b ,0 ,0);
						app.ran_move_tag_pos[app.ran_move_tag_tbl_idx][0] = -1;
						app.ran_move_tag_pos[app.ran_move_tag_tbl_idx][1] = -1;
						// Moves on to the next slot only if it is filled; slot 6 is the last, and
						// after it the index becomes -1.
						if(app.ran_move_tag_tbl_idx + 1 < 7){
							if(app.ran_move_tag_pos[app.ran_move_tag_tbl_idx + 1][0] == -1){
								app.ran_move_tag_tbl_idx = -1;
							}
							else{
								app.ran_move_tag_tbl_idx++;
							}
						}
						else{
								app.ran_move_tag_tbl_idx = -1;
						}
					}
					else{
						app.ran_move_wait[app.ran_move_tag_tbl_idx]--;
					}

				}
			}

		}
	}
/// //////////////////////////////////////////////
	private int damage_counter_stop(gameSystem.GameLib app, int damage, int mode)
        {
		// Caps damage at 99999. Any mode other than 1 also raises 0 or negative values to 1, while
		// mode 1 keeps them, so -5 stays -5.
		if(damage > 99999){
			damage = 99999;
		}
		if(mode != 1 && damage <= 0){
			damage = 1;
		}
		return damage;
	}

/////////////////////////////////////////////////////////////////////
}
