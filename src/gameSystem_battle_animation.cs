/*
 * Battle-side helpers for the game system: they build equipment and item lists, count owned items,
 * work out how many hits a skill lands, and drive model animation, camera moves, transparency and
 * effect placement around each action. Most state lives on the GameLib app and on shared_data.
 * There, btl_act_que_tbl[0] is the acting character, indices below btl_ply_max are party members
 * and the rest are enemies. Animation requests queued by btl_obj_animation_req2 wait in
 * app.btl_obj_ani_req until repeated calls to btl_obj_animation_chk count them down and play them
 * through the Unity Animation component. skl_item_act_set sets up camera moves, actor moves, fades
 * and the atk_rot_req_flg and btl_efe_cam_roll_flg flags, and btl_cam_alpha_tra_reset later reads
 * those flags to undo the moves.
 */
using UnityEngine;

public partial class gameSystem
{
	// The party models' clips by animation number (1 idle, KEY_DIR_1 weak idle, 2 attack, ...).
	string[] anime_name_tbl = { "act00", "act01", "act02", "act03", "act04", "act05", "act06", "act07", "act08", "act09", "act10", "act11", "act12", "act13", "act14", "act15", "act16", "act17", "act18", "act19", "act20", "act21", "act22", "act23", "act24", "act25" };
	// Party places by battle slot: x, y, z, rotation x, y, z.
	float[,] btl_chr_pos_dat_sub = {
		{ 1.8f, 0f, 2f, 0f, 180f, 0f },
		{ 0.6f, 0f, 2f, 0f, 180f, 0f },
		{ -0.6f, 0f, 2f, 0f, 180f, 0f },
		{ -1.8f, 0f, 2f, 0f, 180f, 0f },
		{ -3.0f, 0f, 2f, 0f, 180f, 0f },
		{ -4.2f, 0f, 2f, 0f, 180f, 0f }
	};
	/// <summary>
	/// Yaw offsets indexed by acting party slot and by target area minus 4; skl_item_act_set adds a
	/// nonzero entry to the actor's base y rotation.
	/// </summary>
	float[,] btl_chr_tag_rot_dat;
    /// <summary>
    /// Rebuilds app.have_item_list for equipment slot type mode and party member soubi_chr. Entry 0
    /// is the fixed value 9999, followed by each item number below 302 that passes the filters, so
    /// the list is one longer than the number of matching items.
    /// </summary>
    void soubi_list_set_sub(GameLib app, int soubi_chr, int mode)
	{
		// アイテムリスト作成
		int flg = item_type_tbl[soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		app.have_item_list[app.have_item_list_max++] = 9999;
        for (int pp = 0; pp < 302; pp++)
        {
            // An item needs a nonzero count in scr_flg from 590 on, a type bit in common with flg,
            // and bit soubi_chr set in its column 3; for soubi_chr 2 that bit is 4.
            if (app.scr_flg[590 + pp] > 0 && ((item_dat_tbl[pp][0] & flg) != 0) && ((item_dat_tbl[pp][3] & (1 << soubi_chr)) != 0))
            {
                // For mode 0 and 1, when the member has something equipped there (a nonnegative
                // scr_hensu entry), only items whose column 1 matches the equipped item's column 1
                // are listed; with nothing equipped, or with mode above 1, this check passes.
                if ((mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[pp][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
                {
                    app.have_item_list[app.have_item_list_max++] = (short)pp;
                }
            }
        }
	}

	/// <summary>
	/// Returns -1 for every skill number; the arguments do not change the result.
	/// </summary>
	int get_mag_zoku(GameLib app, int skl_no)
	{
		int zoku = -1;

		return zoku;
	}

	/// <summary>
	/// Works out the hit count for skill skl_no from skill_data_tbl. Column 8 picks the rule, and
	/// column 11 is either the base count or a sub-rule selector; the rules use decimal digits of
	/// hp and sp.
	/// </summary>
	int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp)	// No.2134以降加算値等対応
	{
		// In combo states 2 and 3, the hp argument is replaced by the scr_hensu value at 394 plus
		// the member index stored at 273 or 274.
		if (app.bcombo_num_idx == 2)
		{
			hp = app.scr_hensu[394 + app.scr_hensu[273]];
		}
		else if (app.bcombo_num_idx == 3)
		{
			hp = app.scr_hensu[394 + app.scr_hensu[274]];
		}
		int atk_num = skill_data_tbl[skl_no][11];
		if (skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX)	// ランダム    // No.1947
		{
			// Adds a random value from 0 up to column KEY_DIR_1 inclusive to the base count from
			// column 11.
			atk_num += srnd(app) % (skill_data_tbl[skl_no][KEY_DIR_1] + 1);    // No.2076 // No.2131
		}
		else if (skill_data_tbl[skl_no][8] == 172)    // 現在HP回数    // No.1948
		{
			// Rule 172 reads the digits of hp. With hp 57 (tens 5, ones 7), sub-rule 0 gives 7, 1
			// gives 5/2+1 = 3, 2 gives 5, 6 gives (5+7)/2 = 6, and other values give 12; sub-rule
			// 5 gives the gap between 5 and the tens digit of sp.
			if(skill_data_tbl[skl_no][11] == 0){	// No.2156
				atk_num = hp % 10;
			}else if(skill_data_tbl[skl_no][11] == 1){
				atk_num = hp % 100 /10 / 2 + 1;
			}else if(skill_data_tbl[skl_no][11] == 2){
				atk_num = hp % 100 /10;
			}else if(skill_data_tbl[skl_no][11] == 5){
				atk_num = abs(app,hp % 100 /10 - sp % 100 / 10);
			}else if(skill_data_tbl[skl_no][11] == 6){
				atk_num = (hp % 100 /10 + hp % 10) / 2;
			}else{
				atk_num = hp % 100 / 10 + hp % 10;	// No.2158
			}
			// For this rule, results of zero or below become one.
			if(atk_num <= 0){
				atk_num = 1;
			}
		}
		else if (skill_data_tbl[skl_no][8] == 188)   // 自分以外のパーティーメンバーのMP    // No.1948
		{
			// No.2156
			int m_tmp = sp % 100 / 10;
			// m_tmp starts from the tens digit of sp. Sub-rules 0 and 5 add the sp tens digit of
			// each living member on the actor's side other than the actor; the other sub-rules use
			// only the actor's own digits.
			if (skill_data_tbl[skl_no][11] == 0 || skill_data_tbl[skl_no][11] == 5)
			{
				// The actor's side is the party when its index is below btl_ply_max or a party
				// combo is running; otherwise it is the enemy indices from btl_ply_max up to
				// btl_chr_max.
				if (shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max || app.bcombo_ply_flg)
				{
					for (int pp = 0; pp < shared_data.btl_ply_max; pp++)
					{
                        if (pp != shared_data.btl_act_que_tbl[0] && app.btl_chr_hp[(int)pp] > 0)
                        {
                            m_tmp += app.btl_chr_sp[pp] % 100 / 10;
                        }
					}
				}
				else
				{
					for (int pp = shared_data.btl_ply_max; pp < app.btl_chr_max; pp++)
					{
                        if (pp != shared_data.btl_act_que_tbl[0] && app.btl_chr_hp[pp] > 0)
                        {
                            m_tmp += app.btl_chr_sp[pp] % 100 / 10;
                        }
					}
				}
				
				// Example: own sp 234 and two living allies with sp 50 and 71 give m_tmp 3+5+7 =
				// 15, so sub-rule 0 yields 7 and sub-rule 5 yields 15.
				if (skill_data_tbl[skl_no][11] == 0)
				{
					atk_num = m_tmp / 2;
				}
				else
				{
					atk_num = m_tmp;
				}
			}else if(skill_data_tbl[skl_no][11] == 2){
				// With sp 234 this is 3 + 2 + 4 = 9; sub-rule 3 gives (4+3)/2 = 3 and sub-rule 4
				// gives 8.
				atk_num = m_tmp + sp % 1000 /100 + sp % 10;
			}else if(skill_data_tbl[skl_no][11] == 3){
				atk_num = (sp % 10 + m_tmp) / 2;
			}else if(skill_data_tbl[skl_no][11] == 4){
				atk_num = sp % 10 * 2;
			}else{
				atk_num = m_tmp;
			}
		}
		else if (skill_data_tbl[skl_no][8] == 163)    // 行動が早い敵の数    // No.1949
		{
			// Column 11 acts as a multiplier here: 3 fast enemies with column 11 set to 2 give 6.
			atk_num = app.fast_emy_num * skill_data_tbl[skl_no][11];
		}

		// This is a separate if, not part of the chain above. Rule 164 sets the count from
		// living_chr_get for the target's side and takes one off when the actor stands on that
		// same side.
		if (skill_data_tbl[skl_no][8] == 164)    // 単体の敵数-1    // No.1949
		{
            // An enemy target outside a party combo uses living_chr_get with 1; anything else uses
            // 0.
            if (app.Attack_Target >= shared_data.btl_ply_max && !app.bcombo_ply_flg)
            {
                atk_num = living_chr_get(app, 1);
                if (shared_data.btl_act_que_tbl[0] >= shared_data.btl_ply_max)
                {
                    atk_num--;
                }
            }
            else
            {
                atk_num = living_chr_get(app, 0);
                if (shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max)
                {
                    atk_num--;
                }
            }
		}

		// Only an exact zero is raised to one here; other values, negative ones included, are
		// returned as computed.
		if (atk_num == 0)
		{
			atk_num = 1;
		}

		return atk_num;
	}

	/// <summary>
	/// Rebuilds the battle item list and keeps the cursor app.itemIdx and the window top
	/// app.itemIdxSta inside it. dsp is the number of visible rows and retu the items per row, so a
	/// page holds dsp*retu entries.
	/// </summary>
	void item_reset(GameLib app, int dsp, int retu, int mode)
	{
		// app.selGrp must be 0 or 1; it picks list type 0 or 4.
		int[] type_tbl = { 0, 4 };
		app.have_item_list_max = 0;
		item_list_make(app, type_tbl[app.selGrp]);/*戦闘中*/
		if (mode == 0)
		{
			int max;
			if (retu == 1)
			{
				max = app.have_item_list_max;
			}
			else
			{
				// Rounds the count up to whole rows: 7 items in 2 columns gives (7+1)/2*2 = 8.
				max = (app.have_item_list_max + (retu - 1)) / retu * retu;
			}
			// When everything fits in one page, only a cursor left one past the end is pulled
			// back.
			if (max < dsp * retu)
			{
				if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
			else
			{
				// If the window reaches the end and the count fills its last row exactly, the
				// window and cursor scroll up one row together before the cursor is clamped.
				if (app.itemIdxSta + dsp * retu >= max)
				{
					if (app.itemIdxSta + dsp * retu != max && app.have_item_list_max % retu == 0)
					{
						app.itemIdxSta -= retu;
						app.itemIdx -= retu;
					}

					if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx--;
					}
				}
			}
		}
		else
		{
			// Any mode other than 0 scrolls by whole pages instead of rows.
			if (app.have_item_list_max <= dsp * retu)
			{
				app.itemIdxSta = 0;
			}
			else if (app.itemIdxSta + dsp * retu > app.have_item_list_max)
			{
				// Snaps the window to the page that holds the last item. With 16 items, an 8-entry
				// page and start 16, this first gives 16, which equals the count, so the window
				// steps back to 8 and the cursor moves up one.
				app.itemIdxSta = (app.have_item_list_max / (dsp * retu)) * (dsp * retu);
				if (app.itemIdxSta == app.have_item_list_max)
				{
					app.itemIdxSta -= dsp * retu;
					app.itemIdx--;
				}
			}
			// Clamps the cursor to the last item; with an empty list the cursor is left as it is.
			while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx--;
			}
		}
	}

    /// <summary>
    /// Returns how many of item item_no the party holds. It counts stock in scr_flg and, when flg
    /// is 0 and the item's type has any bit of 263, also counts copies equipped by party members;
    /// negative item numbers give 0.
    /// </summary>
    int get_have_item_num(GameLib app, int item_no, int flg)
	{
		if (item_no < 0)
		{
			return 0;
		}
		int num;
		// Numbers below 302 are read from scr_flg at 590 on, and higher numbers from scr_flg at
		// 530 on.
		if (item_no < 302)
		{
			num = app.scr_flg[590 + item_no];
		}
		else
		{
			num = app.scr_flg[530 + item_no - 302];
		}
		if ((item_dat_tbl[item_no][0] & 263) != 0 && flg == 0)
		{
			int option_work;
			// par_work is the scr_hensu base of the equip slot to check: 514 by default, otherwise
			// 522, 530 or 466, chosen by the first matching type bit in that order.
			int par_work = 514;
			if ((item_dat_tbl[item_no][0] & 2) != 0)
			{
				par_work = 522;
			}
			else if ((item_dat_tbl[item_no][0] & 4) != 0)
			{
				par_work = 530;
			}
			else if ((item_dat_tbl[item_no][0] & SYS_KEY_BUTTON_ON) != 0)
			{
				par_work = 466;
			}
			// Walks up to six member indices stored from scr_hensu 269 on and stops at the first
			// negative one, so entries after it are not counted.
			for (option_work = 0; option_work < 6; option_work++)
			{
				int character_work = app.scr_hensu[269 + option_work];
				if (character_work < 0)
				{
					break;
				}
				if (app.scr_hensu[par_work + character_work] == item_no)
				{
					num++;
				}
				// Base 530 also checks the 466 slot, so one member adds two if the item sits in
				// both.
				if (par_work == 530 && app.scr_hensu[466 + character_work] == item_no)
				{
					num++;
				}
			}
		}
		return num;
	}

    /// <summary>
    /// Groups skill numbers into blocks of KEY_DIR_1, starting at skill 94, by integer division.
    /// </summary>
    int get_skl_zoku(int skl_no)
	{
		return (skl_no-94)/KEY_DIR_1;
	}

    /// <summary>
    /// Queues an animation to play after wait calls of btl_obj_animation_chk. It takes the first
    /// free slot (obj_idx -1) among the KEY_DIR_15 slots of app.btl_obj_ani_req; when all slots are
    /// busy, the request is dropped.
    /// </summary>
    void btl_obj_animation_req2(GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
    {
        for (int pp = 0; pp < KEY_DIR_15; pp++)
        {
            if (app.btl_obj_ani_req[pp].obj_idx == -1)
            {
                app.btl_obj_ani_req[pp].obj_idx = obj_idx;
                app.btl_obj_ani_req[pp].mode = mode;
                app.btl_obj_ani_req[pp].wait = wait;
                app.btl_obj_ani_req[pp].fade_time = fade_time;
                app.btl_obj_ani_req[pp].ani_name = ani_name;
                break;
            }
        }
    }

	/// <summary>
	/// Runs the queue on each call: a slot with wait 0 is played and cleared back to free, and any
	/// other busy slot has its wait reduced by one, so a request with wait 2 plays on the third
	/// call.
	/// </summary>
	void btl_obj_animation_chk(GameLib app)
    {

        for (int pp = 0; pp < KEY_DIR_15; pp++)
        {
            if (app.btl_obj_ani_req[pp].obj_idx != -1)
            {
                if (app.btl_obj_ani_req[pp].wait == 0)
                {
                    btl_obj_animation_req(app.btl_obj_ani_req[pp].obj_idx, app.btl_obj_ani_req[pp].ani_name, app.btl_obj_ani_req[pp].fade_time, app.btl_obj_ani_req[pp].mode);
                    // Setting obj_idx to -1 frees the slot for btl_obj_animation_req2.
                    app.btl_obj_ani_req[pp].obj_idx = -1;
                    app.btl_obj_ani_req[pp].mode = 0;
                    app.btl_obj_ani_req[pp].wait = 0;
                    app.btl_obj_ani_req[pp].fade_time = 0.0f;
                    app.btl_obj_ani_req[pp].ani_name = string.Empty;
                }
                else
                {
                    app.btl_obj_ani_req[pp].wait--;
                }
            }
        }
	}

    /// <summary>
    /// Plays clip ani_name at once on the Animation component of GSYS.cobj_data_obj[obj_idx],
    /// skipping a null entry. Mode 0 plays, 2 queues after the current clip, 3 blends to full
    /// weight over fade_time, 4 rewinds, and any other mode, 1 included, cross-fades over
    /// fade_time.
    /// </summary>
    void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
    {

		if (GSYS.cobj_data_obj[obj_idx] != null) {
            if (mode == 0)
            {
                GSYS.cobj_data_obj[obj_idx].animation.Play(ani_name);
			}
            else if (mode == 2)
            {
                GSYS.cobj_data_obj[obj_idx].animation.PlayQueued(ani_name);
            }
            else if (mode == 3)
            {
                GSYS.cobj_data_obj[obj_idx].animation.Blend(ani_name, 1.0f, fade_time);
            }
            else if (mode == 4)
            {
                GSYS.cobj_data_obj[obj_idx].animation.Rewind(ani_name);
            }
            else
            {
                GSYS.cobj_data_obj[obj_idx].animation.CrossFade(ani_name, fade_time);
            }
		}
    }

    /// <summary>
    /// Delayed play for party member chr, whose model is at object index chr; the clip name comes
    /// from anime_name_tbl.
    /// </summary>
    void btl_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
    {
		btl_obj_animation_req2(app, (int)(/*ACB_GIGAZOMBI1P*/0 + chr), anime_name_tbl[ani_idx], fade_time, mode, wait);	// No.1834
        // cobj_ani_type stores the clip index only for looping clips, so a one-shot clip leaves
        // the looping state as it was; it is recorded when the request is queued, before the clip
        // plays.
        if (GSYS.cobj_data_obj[0 + chr] != null && GSYS.cobj_data_obj[0 + chr].animation[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop) {
			cobj_ani_type[(0 + chr)] = (byte)ani_idx;
		}
    }

    /// <summary>
    /// Same as btl_animation_req2, but plays at once instead of queuing.
    /// </summary>
    void btl_animation_req(int chr, int ani_idx, float fade_time, int mode)
    {
		btl_obj_animation_req((/*ACB_GIGAZOMBI1P*/0 + chr), anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[0 + chr] != null && GSYS.cobj_data_obj[0 + chr].animation[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop) {
			cobj_ani_type[(0 + chr)] = (byte)ani_idx;
		}
    }

    /// <summary>
    /// Enemy variant: enemy chr maps to object index 8 + chr, and clip names come from
    /// emy_anime_name_tbl.
    /// </summary>
    void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode)
    {
		btl_obj_animation_req((/*ACB_NINJABOT1P*/8 + chr), emy_anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[8 + chr] != null && GSYS.cobj_data_obj[8 + chr].animation[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop) {
			cobj_ani_type[(8 + chr)] = (byte)ani_idx;
		}
    }


	/// <summary>
	/// Writes the position of character idx into efe_pos as integers of the coordinates times 100,
	/// truncated toward zero; mode 0 also raises y by an amount tied to the model scale.
	/// </summary>
	void efe_pos_set(GameLib app, int idx, int mode, int[] efe_pos)
	{
		if (idx < shared_data.btl_ply_max)
		{
			efe_pos[0] = (int)(app.btl_chr_pos_dat[idx, 0] * 100.0f);	//pos_x
			efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1] * 100.0f);
			// Party z includes the forward offset btl_chr_pos[idx] * 0.5, the same offset
			// btl_cam_alpha_tra_reset uses.
			efe_pos[2] = (int)((app.btl_chr_pos_dat[idx, 2] + shared_data.btl_chr_pos[idx] * 0.5f) * 100.0f);
			if (mode == 0)
			{
				// With scale 1.0 this adds (int)(30 * 0.3) = 9.
				efe_pos[1] += (int)(30.0f * (app.btl_chr_scale[idx, 0] - 0.7f));
			}
		}
		else
		{
			// Enemy places come from emy_pos_get for the enemy's area minus 4, with
			// btl_chr_pos_ofsz added to z.
			efe_pos[0] = (int)(emy_pos_get(app, idx, shared_data.btl_chr_area[idx] - 4, 0) * 100.0f);
			efe_pos[1] = (int)(emy_pos_get(app, idx, shared_data.btl_chr_area[idx] - 4, 1) * 100.0f);
			efe_pos[2] = (int)((emy_pos_get(app, idx, shared_data.btl_chr_area[idx] - 4, 2) + app.btl_chr_pos_ofsz[idx]) * 100.0f);
			if (mode == 0)
			{
				// Scale 1.3 adds (int)(40 * 0.5) = 20; a scale below 0.8 lowers y.
				efe_pos[1] += (int)(40.0f * (app.btl_chr_scale[idx, 0] - 0.8f));
			}
		}
	}

	/// <summary>
	/// Puts models, transparency and the camera back after an action, undoing what skl_item_act_set
	/// set up. Mode 0 sets alpha 100 and resets the camera; other modes reapply the current alpha
	/// and leave the camera alone.
	/// </summary>
	void btl_cam_alpha_tra_reset(GameLib app, int mode)
    {

		for (int pp = 0; pp < app.btl_chr_max; pp++)
        {
            // Characters with any bit of 17301504 in btl_chr_flg are left out; dead enemies are
            // skipped, but party members are included even at 0 HP.
            if ((app.btl_chr_flg[pp] & 17301504) == 0)// No.1864
            {
                if (app.btl_chr_hp[pp] > 0 || pp < shared_data.btl_ply_max)
                {
                    if (mode == 0)
                    {
                        btl_chr_alpha_req_set(app, pp, 100, 1, 0);
                    }
                    else
                    {
                        btl_chr_alpha_req_set(app, pp, app.btl_chr_alpha[pp], 1, 0);
                    }
                }
            }
		}
        // Only party members whose alpha is not 0 return to their home place; the acting member is
        // also turned back if the camera roll was started.
        for (int pp = 0; pp < shared_data.btl_ply_max; pp++)
        {
            if (app.btl_chr_alpha[pp] != 0)
            {
                btl_chr_pos_reset(app, pp, 1, shared_data.btl_chr_pos[pp] * 0.5f, app.btl_chr_scale[pp, 0], app.btl_chr_scale[pp, 1], app.btl_chr_scale[pp, 2]);
                if (app.btl_efe_cam_roll_flg && pp == shared_data.btl_act_que_tbl[0])
                {
                    btl_chr_rotate_req_set(app, pp, new Vector3(app.btl_chr_pos_dat[pp, 3], app.btl_chr_pos_dat[pp, 4], app.btl_chr_pos_dat[pp, 5]), 8, 0);
                }
            }
        }
        for (int pp = shared_data.btl_ply_max; pp < app.btl_chr_max; pp++)
        {
            // Enemy pp maps to object 8 + pp - btl_ply_max, matching btl_emy_animation_req.
            M_postTranslate2(8 + pp - shared_data.btl_ply_max, emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 0), emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 1), emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 2) + app.btl_chr_pos_ofsz[pp]);// ACB_NINJABOT1P-btl_ply_max
            if ((app.monster_dat_tbl[pp - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[pp - shared_data.btl_ply_max] >= 144 && !app.takara_op_end)
            {
                // Object 13 follows this enemy under the same condition that colours the extra
                // object in skl_item_act_set mode 2.
                M_postTranslate2(/*ACB_KAZUKO1*/13, emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 0), emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 1), emy_pos_get(app, pp, shared_data.btl_chr_area[pp] - 4, 2) + app.btl_chr_pos_ofsz[pp]);
            }
            app.stat_icon_draw_time[pp - shared_data.btl_ply_max] = 0;

        }
        // Undoes once the turn requested by skl_item_act_set mode 0 and clears the flag; it is
        // skipped when bit KEY_DIR_4 of other_flg is set or the actor is an enemy.
        if ((app.other_flg & KEY_DIR_4) == 0 && app.atk_rot_req_flg && shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max)
        {
            btl_chr_rotate_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 5]), 5, 0);
            app.atk_rot_req_flg = false;
        }
		if (mode == 0)
		{
            // Camera preset by priority: KEY_DIR_5 for fuiuchi_flg, KEY_DIR_14 for boss_cam_flg, 0
            // for normal enemies and KEY_DIR_0 for big ones, the same choice as skl_item_act_set
            // mode 1.
            int cam_work;
            if (app.fuiuchi_flg)
            {
                cam_work = KEY_DIR_5;
            }
            else if (app.boss_cam_flg)
            {
                cam_work = KEY_DIR_14;
            }
            else if (!app.big_emy_flg)
			{
				cam_work = 0;
			}
			else
			{
				cam_work = KEY_DIR_0;
			}
            // After a rolled camera, the camera object KEY_DIR_10 is rotated back to the preset
            // instead of being snapped with set_3d_camera, and btl_gcam_type records the preset.
            if (app.btl_efe_cam_roll_flg)
            {
                btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[cam_work, 3], btl_cam_dat[cam_work, 4], btl_cam_dat[cam_work, 5]), 8, 0);
                app.btl_efe_cam_roll_flg = false;
                app.btl_gcam_type = cam_work;
            }else {
                set_3d_camera(app, cam_work, 0, 0, 0);
            }
		}
        // No.2585 最初に起動時ターン送りすると変になるので修正
        if (app.skl_effect_on)
        {
            app.ambient_light_chg_tim = 10;	// view.cs内で値が戻る。そのため次の処理まで確実に何らかの値を設定する必要あり(ターンの間、にする)
        }
        app.skl_effect_on = false;  // No.2584 スキルの効果が発生した事を知らせるスイッチ

	}

	/// <summary>
	/// Stages the camera and models for an action of btl_act_que_tbl[0]: mode 0 before it, mode 1
	/// to return the camera, mode 2 to restore transparency. wait delays the queued moves, and
	/// later steps use wait + KEY_DIR_18. Modes 0 and 1 do nothing while auto battle is on or
	/// sys_save[KEY_DIR_10] is not 1.
	/// </summary>
	void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait)
    {
		int work;
        float ofs;
		if (mode == 0)
		{
            // 本気? プレイヤー以外は動かさない！？仕様変更？？？
            if (shared_data.btl_act_que_tbl[0] < shared_data.btl_ply_max)
            {
                if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
                {
                    // The camera object KEY_DIR_10 moves to row 6 of btl_cam_dat while the actor
                    // steps to slot 0 of btl_chr_pos_dat_sub and, KEY_DIR_18 later, back to its
                    // own place.
                    set_3d_camera(app, 14, 0, 0, 0);
                    btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[6, 0], btl_cam_dat[6, 1], btl_cam_dat[6, 2]), btl_cam_dat[6, 6], 3, 1);
                    btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[6, 3], btl_cam_dat[6, 4], btl_cam_dat[6, 5]), 3, 1);
                    btl_chr_trans_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(btl_chr_pos_dat_sub[0, 0], btl_chr_pos_dat_sub[0, 1], btl_chr_pos_dat_sub[0, 2]), app.field_of_view/* 視野角に変更 */, 1, wait);
                    btl_chr_trans_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 0], app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 1], app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 2] + shared_data.btl_chr_pos[shared_data.btl_act_que_tbl[0]] * 0.5f), app.field_of_view/* 視野角に変更 */, 1, wait + KEY_DIR_18);

                    app.gcam_angle = 6;
                    // For skill types 0, 4, 5 and 7 aimed at an ordinary enemy, atk_rot_req_flg is
                    // set even when the offset is 0, so btl_cam_alpha_tra_reset will turn the
                    // actor back.
                    if (!app.btl_auto_flg && app.Attack_Target >= shared_data.btl_ply_max && !app.big_emy_flg2 && !app.boss_cam_flg)
                    {
                        if (skill_data_tbl[app.skillIdxSta][3] == 0 || skill_data_tbl[app.skillIdxSta][3] == 7 || skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 5)
                        {
                            app.atk_rot_req_flg = true;
                            ofs = btl_chr_tag_rot_dat[shared_data.btl_act_que_tbl[0], shared_data.btl_chr_area[app.Attack_Target] - 4];
                            if (ofs != 0)
                            {
                                btl_chr_rotate_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 4] + ofs, app.btl_chr_pos_dat[shared_data.btl_act_que_tbl[0], 5]), 1, wait + KEY_DIR_18);
                            }
                        }
                    }
                }
            }else{
                if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
                {
                    // Enemy actors get camera preset KEY_DIR_4 in big-enemy battles, KEY_DIR_10
                    // for size 4, and 8 otherwise.
                    if (app.big_emy_flg)
                    {
                        set_3d_camera(app, KEY_DIR_4, 0, 0, 0);
                    }
                    else if (app.btl_chr_size[shared_data.btl_act_que_tbl[0]] == 4)
                    {
                        set_3d_camera(app, KEY_DIR_10, 0, 0, 0);
                    }
                    else
                    {
                        set_3d_camera(app, 8, 0, 0, 0);
                    }
                    btl_chr_trans_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(emy_pos_get(app, shared_data.btl_act_que_tbl[0], 0, 0), emy_pos_get(app, shared_data.btl_act_que_tbl[0], 0, 1), emy_pos_get(app, shared_data.btl_act_que_tbl[0], 0, 2)), app.field_of_view/* 視野角に変更 */, 1, wait);
                    // The enemy goes to its area 0 place and returns to its own area later only
                    // when top_target_flg is 0.
                    if (top_target_flg == 0)
                    {
                        btl_chr_trans_req_set(app, shared_data.btl_act_que_tbl[0], new Vector3(emy_pos_get(app, shared_data.btl_act_que_tbl[0], shared_data.btl_chr_area[shared_data.btl_act_que_tbl[0]] - 4, 0), emy_pos_get(app, shared_data.btl_act_que_tbl[0], shared_data.btl_chr_area[shared_data.btl_act_que_tbl[0]] - 4, 1), emy_pos_get(app, shared_data.btl_act_que_tbl[0], shared_data.btl_chr_area[shared_data.btl_act_que_tbl[0]] - 4, 2)), app.field_of_view/* 視野角に変更 */, 1, wait + KEY_DIR_18);
                    }
                }
            }
            if (!app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
            {
                // Each character except the actor fades to alpha 0; mode 2 or
                // btl_cam_alpha_tra_reset brings them back.
                for (int pp = 0; pp < app.btl_chr_max; pp++)
                {
                    if (pp != shared_data.btl_act_que_tbl[0])
                    {
                        btl_chr_alpha_req_set(app, pp, 0, 1, wait);
                    }
                }
            }
		}else if (mode == 1)
		{
			if ( !app.btl_auto_flg && shared_data.sys_save[KEY_DIR_10] == 1)
			{
				if (app.fuiuchi_flg)
				{
					work = KEY_DIR_5;
				}else if (app.boss_cam_flg)
				{
					work = KEY_DIR_14;
                }
                else if (!app.big_emy_flg)
                {
                    work = 0;
                }else{
					work = KEY_DIR_0;
				}
				ofs = 0;
                // Only plain battles roll the camera. The yaw offset comes from the target's area:
                // 0 or 1 gives -3, 2 or 3 gives 5, 4 or 7 gives -5, 6 gives 3, and any other area
                // gives 0.
                if (!app.btl_auto_flg && !app.fuiuchi_flg && !app.big_emy_flg && !app.big_emy_flg2 && !app.boss_cam_flg)
				{
					if (skill_data_tbl[app.skillIdxSta][3] == 0 || skill_data_tbl[app.skillIdxSta][3] == 7 || skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 5)
					{
						if (shared_data.btl_chr_area[app.Attack_Target] == 0 || shared_data.btl_chr_area[app.Attack_Target] == 1)
						{
							ofs = -3.0f;
						}else if (shared_data.btl_chr_area[app.Attack_Target] == 2 || shared_data.btl_chr_area[app.Attack_Target] == 3)
						{
							ofs = 5.0f;
						}else if (shared_data.btl_chr_area[app.Attack_Target] == 4 || shared_data.btl_chr_area[app.Attack_Target] == 7)
						{
							ofs = -5.0f;
						}else if (shared_data.btl_chr_area[app.Attack_Target] == 6)
						{
							ofs = 3.0f;
						}
						// A nonzero roll sets btl_efe_cam_roll_flg, so btl_cam_alpha_tra_reset
						// rotates the camera back instead of snapping it.
						if (ofs != 0)
						{
							app.btl_efe_cam_roll_flg = true;
						}
					}
				}
			
				btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[work, 0], btl_cam_dat[work, 1], btl_cam_dat[work, 2]), btl_cam_dat[work, 6], 1, wait + KEY_DIR_18);
				btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[work, 3], btl_cam_dat[work, 4] + ofs, btl_cam_dat[work, 5]), 1, wait + KEY_DIR_18);
				
			}
		}else if (mode == 2)
		{
			for (int pp = 0; pp < app.btl_chr_max; pp++)
            {
                if ((app.btl_chr_flg[pp] & 17301504) == 0)// No.1864
                {
                    // wait 0 applies alpha 100 and the stored colour at once; otherwise a queued
                    // alpha request is made.
                    if (wait == 0)
                    {
                        // Party members, characters for which non_jaaku_mon_chk is nonzero and
                        // living characters are restored; flagged ones are skipped as in
                        // btl_cam_alpha_tra_reset.
                        if (pp < shared_data.btl_ply_max || non_jaaku_mon_chk(app, pp) != 0 || app.btl_chr_hp[(int)pp] > 0)
                        {
                            app.btl_chr_alpha[pp] = 100;
                            g3d_col_set_chr(app, pp, app.btl_chr_col[pp, 0], app.btl_chr_col[pp, 1], app.btl_chr_col[pp, 2], 1.0f, 0);
                            if (pp >= shared_data.btl_ply_max
                               && (app.monster_dat_tbl[pp - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[pp - shared_data.btl_ply_max] >= 144 && !app.takara_op_end)
                            {
                                // The extra object at btl_ply_max + 5 takes the colour of the
                                // enemy that meets this condition.
                                g3d_col_set_chr(app, shared_data.btl_ply_max + 5/*=ACB_KAZUKO1*/, app.btl_chr_col[pp, 0], app.btl_chr_col[pp, 1], app.btl_chr_col[pp, 2], 1.0f, 0);
                            }
                        }
                    }
                    else
                    {
                        if (pp < shared_data.btl_ply_max || non_jaaku_mon_chk(app, pp) != 0 || app.btl_chr_hp[(int)pp] > 0)
                        {
                            btl_chr_alpha_req_set(app, pp, 100, 1, wait);
                        }
                    }
                }
			}
		}
	}


	/// <summary>
	/// Scale for effects on character idx: party members get 1.0, while enemies get a factor by
	/// size class that big-enemy battles multiply further, capped at 3.5.
	/// </summary>
	float btl_efe_size_get(GameLib app, int idx)
	{
        float A_efe_size_tmp = 1.0f;
		if (idx >= shared_data.btl_ply_max)
		{
			if (app.btl_chr_size[idx] == 2)
			{
				A_efe_size_tmp = 5.0f;
			}else if (app.btl_chr_size[idx] == 4)
			{
				A_efe_size_tmp =2.5f;
			}else if (app.btl_chr_size[idx] == 1)
			{
				A_efe_size_tmp = 2.0f;
			}
			// Example: without big_emy_flg, size 2 gives 5.0, capped to 3.5. With it, sizes 1, 2
			// and 4 give 4.0, 8.0 and 6.25, all capped to 3.5, while other sizes give 3.0.
			if (app.big_emy_flg)
			{
				if (app.btl_chr_size[idx] == 1)
				{
					A_efe_size_tmp *= 2.0f;
				}else if (app.btl_chr_size[idx] == 4)
				{
					A_efe_size_tmp *= 2.5f;	// No.2379
                }else if(app.btl_chr_size[idx]==2){
					 A_efe_size_tmp *=1.6f;
                }else{
					A_efe_size_tmp *= 3.0f;
				}
			}
			if (A_efe_size_tmp > 3.5f)
			{
				A_efe_size_tmp = 3.5f;
			}
		}
        return A_efe_size_tmp;
	}
}
