/* gameSystem クラス宣言 */
using UnityEngine;


/*-----< クラス宣言 >---------------------------------------------------------*/
public partial class gameSystem

/*----------------------------------------------------------------------< end >-*/
{
	// Map names by name number (scr_hensu[260]): 0 none, 1 the field, 2 the town; 38 (KEY_DIR_26) labels an empty save slot.
	string[] e_map_str = { "", "Green Plains", "Rill Town", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "无数据" };
	// By map: triples of monster image, pattern and palette work shown on the map, -1 ends.
	short[][] map_mon_png_tbl = { new short[] { -1 }, new short[] { -1 } };
	// By encounter area (map_emy_data): the monster_group_tbl rows a random encounter picks from.
	short[][] map_monster_group_tbl = { new short[] { 0 }, new short[] { 0, 1 } };
	string[] map_str = { "", "みどりの草原", "リルの町", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "NO DATA" };
 
	/// <summary>
	/// Runs one idle-frame encounter step. It first bumps counter 1097. Then, only when map_emy_flg
	/// is set and KEY_DIR_25 is not 2 or 3, it handles three cases. Standing on a type-4 character
	/// skips everything. A negative encounter tile counts steps into scr_flg[KEY_DIR_16]. Any other
	/// tile runs the step countdowns and, when armed, rolls a monster group into scr_hensu[317].
	/// Last comes the separate scr_hensu[1094] countdown.
	/// </summary>
	void encounter_chk(GameLib app){

    int idx;
    int dist;
    int debug = 0;
    int loop_cnt = 0;
    int encounter = 0;
    int i_frm = 0;

    // In modes 1 and 4 the negative-tile branch is skipped, and groups come from fixed rows chosen
    // by the player's column instead of from map_emy_data.
    bool rever;

    if(app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 4)
        rever = true;
    else
        rever = false;

    // Only element 0 is written, to hold the row position picked by srnd.
    int[] group_num = {0, 0};

    int debMonNo = 0;

    idx = 0;

    if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
    { Update_Counter(app, 1097, 1); }

    if(debMonNo == 9999)
        debMonNo = 1;
    else
        debMonNo = 0;

	if(debug == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0
		&& app.scr_flg[KEY_DIR_25] != 2 && app.scr_flg[KEY_DIR_25] != 3 && debMonNo == 0){

		// i_frm is set only when both x and y changed since the last position, so a straight
		// horizontal or vertical move keeps numChk at 1.
		if(app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx]){
            i_frm = 1;
		}

		app.enco_chk_flg = 1;
		// A hit here sets loop_cnt to 1, which skips both the tile test and the countdown and
		// leaves scr_flg[KEY_DIR_16] untouched.
		idx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
		if(idx >= 0)
			loop_cnt = 1;
		
		if(loop_cnt == 0)
		{
			// idx and dist are reused as the tile column and row: pixel position divided by
			// map_cel_size, e.g. x = 300 with 16-pixel cells gives column 18.
			idx = app.gchr_x[app.plyIdx]/app.map_cel_size; 
			dist = app.gchr_y[app.plyIdx]/app.map_cel_size;
			// A negative tile value marks a tile with no encounter group; loop_cnt 2 then bypasses
			// the countdown below.
			if(0 > app.map_emy_data[idx][dist] && rever == false)
			{
				loop_cnt = 2;
                if(app.scr_flg[KEY_DIR_16] < KEY_DIR_4){
                    int numChk = 1;
                    if(i_frm != 0)
                    {
                        // Steps are estimated as whole 15-pixel units moved on each axis, summed.
                        // Moving from (100,100) to (130,145) gives 2 + 3 = 5; a move under 15
                        // pixels on both axes gives 0, so nothing is counted.
                        int dummyR = (app.gchr_x[app.plyIdx] - app.ply_old_x)/15;
                        if(dummyR < 0) dummyR *= -1;
                        int dummyU = (app.gchr_y[app.plyIdx] - app.ply_old_y)/15;
                        if(dummyU < 0) dummyU *= -1;
                        numChk = dummyR + dummyU;
                    }

                    // The cap is tested once before the loop, so a multi-step move can push the
                    // counter past KEY_DIR_4.
                    for(int d=0; d<numChk; d++)
                    {
                        app.scr_flg[KEY_DIR_16]++;
                    }
                }
            }
        }

        if(loop_cnt == 0)
		{
			// Reaching an ordinary tile resets the step count gathered on negative tiles.
			app.scr_flg[KEY_DIR_16] = 0;

            // With equipment 273 worn, the protection counter 310 and both countdowns are zeroed.
            // The loop below then finds 1106 at 0 and drops 1092 to -1, so encounter_init runs and
            // a group is rolled on this step.
            if(all_ace_soubi_chk(app, 273, 0) != 0){
                app.scr_hensu[310] = 0;
                app.scr_hensu[1106] = 0;
                app.scr_hensu[1092] = 0;
            }

            // While scr_hensu[310] is positive it is spent instead of the encounter countdown, two
            // per call on a diagonal move, e.g. 3 becomes 1.
            if(app.scr_hensu[310] > 0)
            {
                app.scr_hensu[310]--;
                if(i_frm != 0){
					if(app.scr_hensu[310] > 0)
						app.scr_hensu[310]--;
				}
            }
            else if(app.debBtlFlg == 0)
            {
                idx = 0;
                dist = 0;
                int numChk = 1;
                if(i_frm != 0)
                {
      		    	int dummyR = (app.gchr_x[app.plyIdx] - app.ply_old_x)/15;
        			if(dummyR < 0) dummyR *= -1;
        			int dummyU = (app.gchr_y[app.plyIdx] - app.ply_old_y)/15;
        			if(dummyU < 0) dummyU *= -1;
        			numChk = dummyR + dummyU;
                }

                // Per step, 1106 at exactly 0 arms a roll (dist = 1) and then drops to -1, where
                // it stops decrementing. 1092 falling to 0 or below calls encounter_init and ends
                // the loop early.
                for(int d=0; d<numChk; d++)
                {
					if(app.scr_hensu[1106] == 0)
						dist = 1;
					if(app.scr_hensu[1106] >= 0)
						app.scr_hensu[1106]--;

                    app.scr_hensu[1092]--;
                    if(app.scr_hensu[1092] <= 0)
					{
						encounter_init(app);
                        break;
                    }
               }

                // dist is nonzero only if the loop armed a roll; it is then overwritten with the
                // tile row.
                if(dist != 0)
			    {
			        idx = app.gchr_x[app.plyIdx]/app.map_cel_size; 
        			dist = app.gchr_y[app.plyIdx]/app.map_cel_size;
                    // -1 means no group, and it stays so when the tile value is negative outside
                    // modes 1 and 4.
                    app.scr_hensu[317] = -1;
                    if(app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 4)
                    {
                        
                        app.scr_hensu[1107] = 0;
                        int group_idx;
                        // Columns below 154 use the KEY_DIR_MOVE row; further right,
                        // KEY_DIR_ANA_ALL is used, with a 5% chance (srnd % 100 below 5) of
                        // KEY_DIR_ANA_ALL2.
                        if(idx < 154)
                        {
                            group_idx = KEY_DIR_MOVE;
                        }
                        else
                        {
                            group_idx = KEY_DIR_ANA_ALL;
                            if(srnd(app) % 100 < 5)
                                group_idx = KEY_DIR_ANA_ALL2;
                        }

                        // The row position is srnd modulo the row length, e.g. a row {0, 1} with
                        // srnd 7 gives position 1.
                        group_num[0] = srnd(app) % map_monster_group_tbl[group_idx].Length;
                        app.scr_hensu[317] = map_monster_group_tbl[group_idx][group_num[0]];
                    }
			        else if(0 <= app.map_emy_data[idx][dist])
			        {
				        app.scr_hensu[1107] = 0;
				        // A non-negative tile value is itself the row of map_monster_group_tbl to
				        // pick from.
				        int group_idx = app.map_emy_data[idx][dist];
				        group_num[0] = srnd(app) % map_monster_group_tbl[group_idx].Length;
				        app.scr_hensu[317] = map_monster_group_tbl[group_idx][group_num[0]];
			        }

			        // A running 1094 countdown cancels any group just chosen.
			        if(app.scr_hensu[1094] != 0)
						app.scr_hensu[317] = -1;

			        // On success the effect and sound start, and encounter = 1 keeps the 1094
			        // countdown below from also ticking this call.
			        if(0 <= app.scr_hensu[317])
			        {
				        efe_set(app, 0x16,0xc,0,0,0);
				        app.map_effect_mode = 1;
				        snd_req_sub(app, 0x12,1);
				        encounter = 1;
				        ply_next_pos_init(app);
			        }
                }
            }
        }
    }

	// scr_hensu[1094] falls by one per idle call without an encounter, and encounter_init runs
	// only when it reaches exactly 0.
	if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0 &&
		0 < app.scr_hensu[1094] && encounter == 0)
	{
		app.scr_hensu[1094]--;
		if(app.scr_hensu[1094] == 0)
		{
			encounter_init(app);
		}
    }
    }
 
    /// <summary>
    /// Must be called on a change of map, not every frame: calling again with the same idx takes
    /// the else branch and stops the banner. A set map_name_cancel absorbs one change, recording
    /// idx with no banner and clearing the flag. idx 0 records the map and shows nothing.
    /// </summary>
    void map_name_chk(GameLib app, int idx){

    if(app.map_name_idx != idx && app.map_name_cancel == 0){
        app.map_name_idx = idx;
        if(idx > 0){
            // map_name_cnt starts at KEY_DIR_ANA_ALL and is run down through phases 1 to 3 by
            // map_name_ctrl.
            app.map_name_pos_x = 480;
            app.map_name_pos_x2 = 0;
            app.map_disp_col = 0;
            app.map_disp_col_time = 0;
            app.map_name_x = 240;
            app.map_name_x2 = 420;
            app.map_name_y = 200;
            app.map_name_pha = 1;
            app.map_name_cnt = KEY_DIR_ANA_ALL;
            // The name is measured in the KEY_DIR_18 font used for drawing, then the font goes
            // back to KEY_DIR_12. Every plate shape in map_name_draw is sized from this width plus
            // 68.
            setFont(0,KEY_DIR_18);
            if(japan)
                app.map_name_width = (short)(get_str_width(map_str[idx]) + 68);
			else
                app.map_name_width = (short)(get_str_width(e_map_str[idx]) + 68);
            setFont(0,KEY_DIR_12);
        }
        else{
            app.map_name_pha = 0;
        }

    }
    else{
        app.map_name_pha = 0;
        app.map_name_idx = idx;
        app.map_name_cancel = 0;
    }

    }

    /// <summary>
    /// Advances the banner once per frame, only while a phase is active and eveChrCnt is positive.
    /// Each positive scr_flg[74] frame is spent as a delay with no drawing. Phase 1 ends when the
    /// count drops below KEY_DIR_SHARP, phase 2 below 14, and phase 3 below 0, which ends the
    /// banner. On the frame a phase changes, the count is not decremented.
    /// </summary>
    void map_name_ctrl(GameLib app){

    if(app.map_name_pha != 0 && 0 < app.eveChrCnt){
        if(0 < app.scr_flg[74]){
            app.scr_flg[74]--;
            return;
        }
        if(app.map_name_pha == 1){
            if(app.map_name_cnt < KEY_DIR_SHARP)
                app.map_name_pha = 2;
            else
                app.map_name_cnt--;
        }
        else if(app.map_name_pha == 2){
            if(app.map_name_cnt < 14)
                app.map_name_pha = 3;
            else
                app.map_name_cnt--;
        }
        else if(app.map_name_pha == 3){
            if(app.map_name_cnt < 0)
                app.map_name_pha = 0;
            else
                app.map_name_cnt--;
        }
        if(app.map_name_pha != 0){
            // The plate is centred at map_name_x + 240, i.e. 480 from the start value 240;
            // map_rewrite_flg asks for the map to be redrawn under it.
            map_name_draw(app, app.map_name_idx, app.map_name_x + 240, app.map_name_x2, app.map_name_y);
            app.map_rewrite_flg = 1;
        }
    }

    }

    /// <summary>
    /// Nothing is drawn in phase 1 or once the count is below 1. The count selects one of three
    /// plate shapes. Only the middle and full shapes draw the name; the first draws end pieces and
    /// a striped bar. All three finish with the shared bottom strip.
    /// </summary>
    void map_name_draw(GameLib app, int idx, int x, int x2, int y){

	setFont(0, KEY_DIR_18);

	if(1 <= app.map_name_cnt && 1 < app.map_name_pha){

	int loop_idx;
	int w = app.map_name_width;
	int dx;
	int dy;

    if(app.map_name_cnt >= KEY_DIR_SC_UP || app.map_name_cnt <= 4)
    {
	    dx = x - w/2 - KEY_DIR_6;
    	dy = y;
	    draw_ptn(app, 100,dx,dy);
    	draw_ptn(app, 102,dx + KEY_DIR_6 + w,dy);
	    dx = x - w/2;
    	dy = y + 2;
    	__setColor(app, 5386500);
    	_fillRect(dx,dy,w,14);
   		__setColor(app, 10256961);
    	_fillRect(dx + 2,dy + 2,w - 4,2);
    	_fillRect(dx + 2,dy + 10,w - 4,2);
   		__setColor(app, 12889969);
    	_fillRect(dx + 2,dy + 4,w - 4,2);
    	_fillRect(dx + 2,dy + 8,w - 4,2);
   		__setColor(app, 16247224);
    	_fillRect(dx + 2,dy + 6,w - 4,2);

    	// dx and dy here place the bottom strip drawn after the branches.
    	dx = x - w/2 - 6;
    	dy = y + KEY_DIR_4;
    }
    else if(app.map_name_cnt >= KEY_DIR_28 || app.map_name_cnt <= 8)
    {
	    dx = x - w/2 - KEY_DIR_6;
    	dy = y;
	    draw_ptn(app, 101,dx,dy);
    	draw_ptn(app, 103,dx + KEY_DIR_6 + w,dy);

		// Tiled patterns are drawn with a 0.5 texture offset, and each branch sets it back to 0.0
		// before plain rectangles and text.
		set_tex_pofs(0.5f);

	    draw_ptn(app, 105,dx + KEY_DIR_8,dy + KEY_DIR_4);

        // The span w - KEY_DIR_12 is filled with whole 106 tiles. Any remainder is drawn clipped
        // right after the last tile, since loop_idx already points past it. For example, a span of
        // 47 with 10-wide tiles gives 4 tiles and a 7-wide clip.
        for(loop_idx = 0; loop_idx < (w - KEY_DIR_12)/KEY_DIR_10; loop_idx++)
    	{
    		draw_ptn(app, 106,dx + KEY_DIR_18 + loop_idx*KEY_DIR_10,dy + KEY_DIR_4);
    	}

		if(((w - KEY_DIR_12)%KEY_DIR_10) != 0)
		{
			draw_ptn_clip(app, 106, dx + KEY_DIR_18 + loop_idx*KEY_DIR_10, dy + KEY_DIR_4,
				dx + KEY_DIR_18 + loop_idx*KEY_DIR_10, dy + KEY_DIR_4,
				((w - KEY_DIR_12)%KEY_DIR_10), KEY_DIR_10);
		}

    	draw_ptn(app, 107,dx + KEY_DIR_8 + w - 14,dy + KEY_DIR_4);

		set_tex_pofs(0.0f);

    	dx = x;
    	dy = y + 6 - 6;
    	__setColor(app, 16777215);
        setHutiColor(app, 5457729);
        if(japan)
		    drawString_sub(app, map_str[idx], dx, dy, 5);
		else
			drawString_sub(app, e_map_str[idx], dx, dy, 5);
		str_canvas_flush();

	    dx = x - w/2;
    	dy = y + 4;
    	__setColor(app, 5386500);
    	_fillRect(dx,dy,w,KEY_DIR_0);
   		__setColor(app, 10256961);
    	_fillRect(dx + 2,dy + 8,w - 4,2);
   		__setColor(app, 12889969);
    	_fillRect(dx + 2,dy + 2,w - 4,2);
    	_fillRect(dx + 2,dy + 6,w - 4,2);
   		__setColor(app, 16247224);
    	_fillRect(dx + 2,dy + 4,w - 4,2);

    	dx = x - w/2 - 6;
    	dy = y + KEY_DIR_26;
    }
    else
    {
	    dx = x - w/2 - KEY_DIR_6;
    	dy = y;
	    draw_ptn(app, 100,dx,dy);
    	draw_ptn(app, 102,dx + KEY_DIR_6 + w,dy);

		set_tex_pofs(0.5f);

        // The full plate repeats the middle shape's tile row twice, KEY_DIR_10 apart, with end
        // caps 105 and 107 on each row.
        for(int ver_idx = 0; ver_idx < 2; ver_idx++)
        {
        	for(loop_idx = 0; loop_idx < (w - KEY_DIR_12)/KEY_DIR_10; loop_idx++)
    		{
    			draw_ptn(app, 106,dx + KEY_DIR_18 + loop_idx*KEY_DIR_10,dy + KEY_DIR_4 + ver_idx*KEY_DIR_10);
    		}

			if(((w - KEY_DIR_12)%KEY_DIR_10) != 0)
			{
				draw_ptn_clip(app, 106,
					dx + KEY_DIR_18 + loop_idx*KEY_DIR_10, dy + KEY_DIR_4 + ver_idx*KEY_DIR_10,
					dx + KEY_DIR_18 + loop_idx*KEY_DIR_10, dy + KEY_DIR_4 + ver_idx*KEY_DIR_10,
					((w - KEY_DIR_12)%KEY_DIR_10), KEY_DIR_10);
			}

    		draw_ptn(app, 105,dx + KEY_DIR_8,dy + KEY_DIR_4 + ver_idx*KEY_DIR_10);
    		draw_ptn(app, 107,dx + KEY_DIR_8 + w - 14,dy + KEY_DIR_4 + ver_idx*KEY_DIR_10);
        }

		set_tex_pofs(0.0f);

	    dx = x - w/2;
    	dy = y + 6;
    	__setColor(app, 5386500);
    	_fillRect(dx,dy,w,10);
   		__setColor(app, 12889969);
    	_fillRect(dx + 2,dy + 2,w - 4,2);
    	_fillRect(dx + 2,dy + 6,w - 4,2);
   		__setColor(app, 16247224);
    	_fillRect(dx + 2,dy + 4,w - 4,2);

    	dx = x;
    	dy = y + KEY_DIR_14 - 6;
    	__setColor(app, 16777215);
        setHutiColor(app, 5457729);
        if(japan)
		    drawString_sub(app, map_str[idx], dx, dy, 5);
		else
			drawString_sub(app, e_map_str[idx], dx, dy, 5);
        // The bottom strip sits below both tile rows.
        dx = x - w/2 - 6;
    	dy = y + 4 + 2 + 16 + 4 + 4 + 28;
    }

    	// The strip is w + 12 wide, and pattern 104 is centred on it at (w + 12) / 2 - 14.
    	__setColor(app, 2108463);
    	_fillRect(dx,dy,w + 12,8);
   		__setColor(app, 9908748);
    	_fillRect(dx + 10,dy,w - 8,2);
    	_fillRect(dx + 2,dy + 4,w + 8,2);
   		__setColor(app, 14246474);
    	_fillRect(dx + 2,dy + 2,w + 8,2);

    	draw_ptn(app, 104,dx + (w + 12)/2 - 14,dy);

    }

	// The font is restored on every path, including when nothing was drawn.
	setFont(0, KEY_DIR_12);

    }

    /// <summary>
    /// Releases the image slots used on the map, slot 14 being the first monster slot filled by
    /// map_chr_img_set.
    /// </summary>
    void map_chr_img_free(GameLib app){

    image_delete(app, 0);
    image_delete(app, KEY_DIR_0);
    image_delete(app, KEY_DIR_1);
    image_delete(app, 14);
    image_delete(app, KEY_DIR_3);
    image_delete(app, KEY_DIR_4);

    }

    /// <summary>
    /// Loads a map's monster images without the two base images map_chr_img_set loads first. It
    /// reads map_mon_png_tbl[map_num] as triples until -1, six placements, or no free slot. Each
    /// distinct image-and-palette pair gets one of slots 14 to 16, and placements sharing a pair
    /// share its slot.
    /// </summary>
    void map_chr_img_set2(GameLib app, int map_num){

    int loop_idx;

    // 9999 marks unused placement rows and free image slots.
    for(loop_idx = 0; loop_idx < 6; loop_idx++)
        app.map_mon_put_dat[loop_idx][0] = 9999;

    for(loop_idx = 0; loop_idx < 3; loop_idx++)
        app.map_mon_use_img[loop_idx] = 9999;

    loop_idx = 0;

    while(loop_idx/3 < 6 && map_mon_png_tbl[map_num][loop_idx] != -1){
        int wk, pal_num;
        // The table image number is offset by 9999 for loading; subtracting it back gives the
        // number used for palettes and sizes.
        int img_no = 9999 + map_mon_png_tbl[map_num][loop_idx];
		wk = map_mon_png_tbl[map_num][loop_idx + 2];
		// The slot key is image | pal_num << 8, with pal_num 0 for no palette and work + 1
		// otherwise, e.g. image 5 with work 2 gives 5 | 3 << 8 = 773.
		if(wk == KEY_ALL_WORK_IDX)
			pal_num = 0;
		else
			pal_num = wk+1;
        int sub_loop_idx =0;
        for(; sub_loop_idx < 3; sub_loop_idx++)
        {
            // Takes the first free slot or the slot already holding the same key; when all three
            // hold other keys, the whole scan stops.
            if(app.map_mon_use_img[sub_loop_idx] == 9999 ||
				app.map_mon_use_img[sub_loop_idx] == (map_mon_png_tbl[map_num][loop_idx] | pal_num << 8))
                break;
        }
        if(sub_loop_idx < 3)
        {
        	if(wk != KEY_ALL_WORK_IDX)
        	{
            	// Images below KEY_DIR_4 use image + work * KEY_DIR_4. Images below KEY_DIR_17 ask
            	// bos_pal_num_get, where -1 means no palette. Higher images never get a palette.
            	// The result matters only when the slot is loaded.
            	if(map_mon_png_tbl[map_num][loop_idx] < KEY_DIR_4)
            	    wk = 0 + (img_no - 9999) + wk*KEY_DIR_4;
            	else if(map_mon_png_tbl[map_num][loop_idx] < KEY_DIR_17)
            	{
					wk = bos_pal_num_get(app, map_mon_png_tbl[map_num][loop_idx] - KEY_DIR_4, wk);
					if(wk == -1)
						wk = KEY_ALL_WORK_IDX;
            	}
            	else
            		wk = KEY_ALL_WORK_IDX;
            }

            if(app.map_mon_use_img[sub_loop_idx] == 9999)
            {
            	image_ptn_set_name(app, "set", 14 + sub_loop_idx, null, -1, img_no, wk);
            	app.map_mon_use_img[sub_loop_idx] = (short)(map_mon_png_tbl[map_num][loop_idx] | pal_num << 8);
            }

            // Placement row loop_idx / 3 gets the slot number and the pattern from the triple's
            // second value.
            app.map_mon_put_dat[loop_idx/3][0] = (short)(14 + sub_loop_idx);
            app.map_mon_put_dat[loop_idx/3][1] = map_mon_png_tbl[map_num][loop_idx + 1];

            // The slot's pattern covers the whole image, sized by get_mon_image_size on axes 0 and
            // 1.
            app.map_mon_pat_tbl[sub_loop_idx][0] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][1] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][2] = (short)get_mon_image_size(img_no - 9999, 0);
            app.map_mon_pat_tbl[sub_loop_idx][3] = (short)get_mon_image_size(img_no - 9999, 1);
            app.map_mon_pat_tbl[sub_loop_idx][4] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][5] = 0;
            loop_idx += 3;
        }
        else
            break;
    }

    }

    /// <summary>
    /// Loads base images 0 and KEY_DIR_0, then fills monster slots 14 to 16 and the placement rows
    /// exactly as map_chr_img_set2 does.
    /// </summary>
    void map_chr_img_set(GameLib app, int map_num){

    image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
    image_ptn_set_name_png(app, "set1", KEY_DIR_0, null, -1, KEY_DIR_8, KEY_ALL_WORK_IDX);

	int loop_idx;

    for(loop_idx = 0; loop_idx < 6; loop_idx++)
        app.map_mon_put_dat[loop_idx][0] = 9999;

    for(loop_idx = 0; loop_idx < 3; loop_idx++)
        app.map_mon_use_img[loop_idx] = 9999;

    loop_idx = 0;

    while(loop_idx/3 < 6 && map_mon_png_tbl[map_num][loop_idx] != -1){
        int wk, pal_num;
        int img_no = 9999 + map_mon_png_tbl[map_num][loop_idx];
		wk = map_mon_png_tbl[map_num][loop_idx + 2];
		if(wk == KEY_ALL_WORK_IDX)
			pal_num = 0;
		else
			pal_num = wk+1;
        int sub_loop_idx =0;
        for(; sub_loop_idx < 3; sub_loop_idx++)
        {
            if(app.map_mon_use_img[sub_loop_idx] == 9999 ||
				app.map_mon_use_img[sub_loop_idx] == (map_mon_png_tbl[map_num][loop_idx] | pal_num << 8))
                break;
        }
        if(sub_loop_idx < 3)
        {
        	if(wk != KEY_ALL_WORK_IDX)
        	{
            	if(map_mon_png_tbl[map_num][loop_idx] < KEY_DIR_4)
            	    wk = 0 + (img_no - 9999) + wk*KEY_DIR_4;
            	else if(map_mon_png_tbl[map_num][loop_idx] < KEY_DIR_17)
            	{
					wk = bos_pal_num_get(app, map_mon_png_tbl[map_num][loop_idx] - KEY_DIR_4, wk);
					if(wk == -1)
						wk = KEY_ALL_WORK_IDX;
            	}
            	else
            		wk = KEY_ALL_WORK_IDX;
            }

            if(app.map_mon_use_img[sub_loop_idx] == 9999)
            {
            	image_ptn_set_name(app, "set", 14 + sub_loop_idx, null, -1, img_no, wk);
            	app.map_mon_use_img[sub_loop_idx] = (short)(map_mon_png_tbl[map_num][loop_idx] | pal_num << 8);
            }

            app.map_mon_put_dat[loop_idx/3][0] = (short)(14 + sub_loop_idx);
            app.map_mon_put_dat[loop_idx/3][1] = map_mon_png_tbl[map_num][loop_idx + 1];

            app.map_mon_pat_tbl[sub_loop_idx][0] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][1] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][2] = (short)get_mon_image_size(img_no - 9999, 0);
            app.map_mon_pat_tbl[sub_loop_idx][3] = (short)get_mon_image_size(img_no - 9999, 1);
            app.map_mon_pat_tbl[sub_loop_idx][4] = 0;
            app.map_mon_pat_tbl[sub_loop_idx][5] = 0;
            loop_idx += 3;
        }
        else
            break;
    }

    }

    /// <summary>
    /// Rebuilds the owned-item list at scr_hensu[1118 onward], with its count in scr_hensu[1117].
    /// It first adds items 0 to 301 with a nonzero count and any of bits 176 set in item_dat_tbl.
    /// It then adds each set scr_flg[530 + i] as number 302 + i. This pass does not apply the 450
    /// cap.
    /// </summary>
    void have_item_list_init(GameLib app){

    short i2;
    short i;

    app.scr_hensu[1117] = (short)(i2 = 0);

    for(i = i2; i < 302; i++){
        if(app.scr_flg[590 + i] != 0 && (item_dat_tbl[i][0] & 176) != 0){
            app.scr_hensu[1118 + i2] = i;
            app.scr_hensu[1117]++;
            i2++;
        }
    }
    for(i = 0; i < KEY_DIR_20; i++){
        if(app.scr_flg[530 + i] != 0){
            app.scr_hensu[1118 + i2] = (short)(i + 70 + 232);
            app.scr_hensu[1117]++;
            i2++;
        }
    }
    }

    /// <summary>
    /// Linear search of the owned-item list; returns 1 on a match, else 0.
    /// </summary>
    int have_item_list_chk(GameLib app, int item_no){

    int i;

    for(i = 0; i < app.scr_hensu[1117]; i++){
        if(app.scr_hensu[1118 + i] == item_no)
            return 1;
    }
    return 0;

    }

    /// <summary>
    /// Appends without a duplicate check, keeping the count within the 450 entries
    /// have_item_list_reset can hold.
    /// </summary>
    void have_item_list_add(GameLib app, int item_no){

    if(app.scr_hensu[1117] < 450){
        app.scr_hensu[1118 + app.scr_hensu[1117]] = (short)item_no;
        app.scr_hensu[1117]++;
    }

    }

    /// <summary>
    /// Compacts the list in order, dropping entries whose count is 0 or less. Numbers below 302
    /// read scr_flg[590 + n], others scr_flg[530 + n - 302]. For example, {5, 303} with
    /// scr_flg[595] = 0 and scr_flg[531] = 1 leaves {303} and a count of 1.
    /// </summary>
    void have_item_list_reset(GameLib app){

    int i;
    int i2;
    int cnt;

    short[] all_item = new short[450];

    for(i2 = 0, i = 0; i < app.scr_hensu[1117]; i++){
        if(app.scr_hensu[1118 + i] < 302)
            cnt = app.scr_flg[590 + app.scr_hensu[1118 + i]];
        else
            cnt = app.scr_flg[530 + (app.scr_hensu[1118 + i] - 302)];
        if(cnt > 0){
            all_item[i2] = app.scr_hensu[1118 + i];
            i2++;
        }
    }
    for(i = 0; i < i2; i++)
        app.scr_hensu[1118 + i] = all_item[i];
    app.scr_hensu[1117] = (short)i2;

    }

    /// <summary>
    /// Fills have_item_list for one menu group. Group 0 takes items 0 to 69 plus the 302-based
    /// extras, 4 takes the extras only, and 1 takes items 70 to 301. Any other group takes the
    /// item_base_tbl[grp] to item_base_tbl[grp + 1] - 1 range. Groups 0 and 1 need a positive
    /// count, the range case any nonzero one.
    /// </summary>
    void item_list_make(GameLib app, int item_grp){

    int i;
    int g_top;
    int g_end;

    app.have_item_list_max = 0;

    if(item_grp == 0){
        for(i = 0; i < 70; i++){
            if(app.scr_flg[590 + i] > 0)
                app.have_item_list[app.have_item_list_max++] = (short)i;
        }
        for(i = 0; i < KEY_DIR_20; i++){
            if(app.scr_flg[530 + i] != 0)
                app.have_item_list[app.have_item_list_max++] = (short)(i + 302);
        }
    }
    else if(item_grp == 4){
        for(i = 0; i < KEY_DIR_20; i++){
            if(app.scr_flg[530 + i] != 0)
                app.have_item_list[app.have_item_list_max++] = (short)(i + 302);
        }
    }
    else if(item_grp == 1){
        for(i = 70; i < 302; i++){
            if(app.scr_flg[590 + i] > 0)
                app.have_item_list[app.have_item_list_max++] = (short)i;
        }
    }
    else{
        g_top = item_base_tbl[item_grp];
        g_end = item_base_tbl[item_grp + 1];
        for(i = g_top; i < g_end; i++){
            if(app.scr_flg[590 + i] != 0){
                app.have_item_list[app.have_item_list_max] = (short)i;
                app.have_item_list_max++;
            }
        }
    }

    }

    /// <summary>
    /// Rolls status bit status_idx on combatant idx with rnd as a percent. A roll succeeds when
    /// srnd % 100 is below rnd, so any rnd of 100 or more, such as 200, always succeeds unless set
    /// to 0.
    /// </summary>
    void btl_status_set(GameLib app, int idx, int status_idx, int rnd){

    // Except for 200, equipment 269 halves the chance, and a player in formation type 4 halves it
    // again, e.g. 40 becomes 10.
    if(rnd != 200){
        if(ace_soubi_chk(app, idx, 269) != 0)
            rnd /= 2;
        if(idx < shared_data.btl_ply_max && app.btl_jinkei_type == 4)
            rnd /= 2;
    }
    // Enemies use 10 when btl_esc_flg is false and rnd is not 200. Flagged monsters with
    // btl_emy_no below 144 are immune even to 200.
    if(idx >= shared_data.btl_ply_max){
        if(!app.btl_esc_flg && rnd != 200)
            rnd = 10;
        if((app.monster_dat_tbl[idx - shared_data.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - shared_data.btl_ply_max] < 144)
            rnd = 0;
    }
    if(srnd(app) % 100 < rnd){
        btl_stat_flg_set(app, idx, 1 << status_idx, 0);
        app.attack_hit_flg = true;
    }

    }
}
