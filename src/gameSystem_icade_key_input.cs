/*
 * Turns button, touch and keyboard input into the joy bit masks and cursor moves used by on-screen
 * controls. Hardware buttons arrive as single-bit codes through icade_buttonDown/Up, which update
 * per-button held state. icade_joy_data_get then turns that state into bits through rows of
 * icade_joy_tbl, and icade_joy_data_work_set rebuilds those rows from the assignments saved in
 * sys_save[102..108]. Touch points are hit-tested by sys_key_chk against the rectangles in
 * sys_button_key, after sys_key_resize grows each rectangle into free space. check_dim_key_get
 * arranges the registered buttons into the row grid check_key_dim_tbl, which the cursor helpers
 * and icade_opt_chk move over.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Button number (the value in column KEY_DIR_0) that the grid cursor should be placed on; -1
	/// means no move is pending, and check_dim_key_get sets it back to -1 once resolved.
	/// </summary>
	int check_dim_key_csr_num;
	/// <summary>
	/// Calls of check_dim_key_get to wait before resolving the pending cursor move: a negative
	/// value becomes 0 once the grid has cells, and a positive value counts down by one per call.
	/// </summary>
	int check_dim_key_csr_num_chg_wait;
	/// <summary>
	/// While the grid is built, the sys_button_key index placed last (-1 before the first); the
	/// grid lookup loop also uses it as scratch.
	/// </summary>
	int check_key_dim_min_idx;
	/// <summary>
	/// Quarter-scale y of the button placed last; a following button with a larger value starts a
	/// new grid row.
	/// </summary>
	int check_key_dim_min_y;
	/// <summary>
	/// Column and row of the cell being filled, plus the widest row and the row count, written by
	/// check_dim_key_get.
	/// </summary>
	int check_key_dim_x;
	int check_key_dim_x_max;
	int check_key_dim_y;
	int check_key_dim_y_max;
	/// <summary>
	/// Set by icade_joy_data_get when a held button maps to -2 or -3; both are cleared at the start
	/// of every call.
	/// </summary>
	bool code_escape_on;
	bool code_menu_on;
	/// <summary>
	/// Consumed by icade_opt_chk and reset to -1 there: 1 and 3 wrap the cursor across the row
	/// ends, 0 and 2 reload the cursor column.
	/// </summary>
	int icade_btn_num_trg;
	/// <summary>
	/// Held state per button index from icade_setState: 0-3 are the directions, 4 and up the other
	/// buttons.
	/// </summary>
	bool[] icade_button_selected = new bool[12];
	/// <summary>
	/// Bits of each icade_button_type_now value seen while the button was held; cleared when it is
	/// released.
	/// </summary>
	short[] icade_button_type = new short[12];
	short icade_button_type_now;
	/// <summary>
	/// Requested action per button, stored as type + 1 so that 0 means none; it selects the column
	/// of icade_joy_tbl.
	/// </summary>
	sbyte[] icade_joy_act = new sbyte[12];
	/// <summary>
	/// Nonzero when a button's row is read only after an action request; zero means the row's first
	/// entry is used whenever the button is held.
	/// </summary>
	sbyte[] icade_joy_act_chk = new sbyte[12];
	/// <summary>
	/// Row of icade_joy_tbl that each button index reads.
	/// </summary>
	sbyte[] icade_joy_data_idx = new sbyte[12];
	// The keys of each button: rows 0-3 the directions, rows 4-10 the buttons saved in
	// sys_save[102..108] (decide, back, menu, then the soft keys and zoom; column = action - 1).
	// -2 is the back key, -3 the menu key.
	long[][] icade_joy_tbl = {
		new long[] { 1 }, new long[] { 64 }, new long[] { 8 }, new long[] { 128 },
		new long[] { _KEY_DIR_SELECT, _KEY_DIR_SELECT }, new long[] { -2, -2 }, new long[] { -3, -3 },
		new long[] { 512, 512 }, new long[] { _KEY_DIR_2, _KEY_DIR_2 }, new long[] { _KEY_DIR_0, _KEY_DIR_0 }, new long[] { _KEY_DIR_1, _KEY_DIR_1 },
	};
	/// <summary>
	/// While nonzero, icade_joy_data_get returns 0 and sys_key_chk sends no bits.
	/// </summary>
	int icade_not_flip_flg;
	/// <summary>
	/// Button to assign in icade_opt_chk (-1 means none), and the flat index of the option cell it
	/// goes to.
	/// </summary>
	int icade_opt_chg_btn;
	int icade_opt_chg_num;
	/// <summary>
	/// Last num and tag passed to sys_key_req_num_tag.
	/// </summary>
	int sys_key_req_num;
	int sys_key_req_tag;
	/// <summary>
	/// Calls chk_dim_near_idx again and again, each time from the button placed last, so buttons
	/// come out in ascending order of their quarter-scale key. Each one goes into the next column
	/// of the current row until a button has a larger y, which closes the row. Example: buttons a
	/// (2,1), b (5,1), c (3,4) give row 0 = a, b and row 1 = c, so x_max = 2 and y_max = 2. A
	/// pending cursor move is then resolved against the new grid.
	/// </summary>
	void check_dim_key_get(){
		int x,y,ret;
		int fin = 0;
		
		check_key_dim_min_idx = -1;
		
		check_key_dim_x = check_key_dim_y = 0;
		check_key_dim_x_max = check_key_dim_y_max = 0;
		
		while(fin == 0){
			ret = chk_dim_near_idx(check_key_dim_min_idx);
			// First button found: start the scroll offsets at 0 and fill cell (0,0).
			if(check_key_dim_min_idx == -1 && ret != -1){
				check_key_dim_sx = 0;
				check_key_dim_sy = 0;
				check_key_dim_min_idx = ret;
			}
			else if(ret != -1){
				x = (int)sys_button_key[ret , 0] / 4;
				y = (int)sys_button_key[ret , 1] / 4;
				// A larger y starts a new row: pad the rest of the current row with -1 up to
				// column 10, advance the row and keep the widest row count.
				if(y > check_key_dim_min_y){
					for(int i = check_key_dim_x;i < 10;i++){
						check_key_dim_tbl[i][check_key_dim_y] = -1;
					}
					check_key_dim_y++;
					check_key_dim_y_max = check_key_dim_y;
					if(check_key_dim_x_max < check_key_dim_x){
						check_key_dim_x_max = check_key_dim_x;
					}
					check_key_dim_x = 0;
				}
				check_key_dim_min_idx = ret;
			}
			else{
				fin = 1;
			}
			// Store the button in the current cell and keep its position, so the next search
			// starts just after it.
			if(fin == 0 && check_key_dim_min_idx != -1){
				check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
				check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx , 0] / 4;
				check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx , 1] / 4;
				check_key_dim_x++;
			}
		}
		// Close the last row in the same way; with no button found both maxima stay 0 and no row
		// is written.
		if(check_key_dim_x > 0){
			for(int i = check_key_dim_x;i < 10;i++){
				check_key_dim_tbl[i][check_key_dim_y] = -1;
			}
			check_key_dim_y++;
			check_key_dim_y_max = check_key_dim_y;
			if(check_key_dim_x_max < check_key_dim_x){
				check_key_dim_x_max = check_key_dim_x;
			}
		}
		// Search the rows in order for the first cell whose button number matches; if none
		// matches, the cursor goes to (0,0). The request is cleared either way.
		if(check_dim_key_csr_num != -1){
			if(check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0){
				check_dim_key_csr_num_chg_wait = 0;
			}
			if(check_dim_key_csr_num_chg_wait == 0){
				if(check_key_dim_x_max > 0 && check_key_dim_y_max > 0){
					int rx , ry;
					int fig = 0;
					rx = ry = 0;
					for(y = 0;y < check_key_dim_y_max;y++){
						for(x = 0;x < check_key_dim_x_max;x++){
							check_key_dim_min_idx = check_key_dim_tbl[x][y];
							if(check_key_dim_min_idx != -1){
								int num;
								num = (int)sys_button_key[check_key_dim_min_idx , KEY_DIR_0];
								if(num == check_dim_key_csr_num){
									rx = x;
									ry = y;
									fig = 1;
									break;
								}
							}
						}
						if(fig != 0){
							break;
						}
					}
					check_dim_key_csr_x = rx;
					check_dim_key_csr_y = ry;
				}
				else{
					check_dim_key_csr_x = check_dim_key_csr_y = 0;
				}
				check_dim_key_csr_num = -1;
			}
			else if(check_dim_key_csr_num_chg_wait > 0){
				check_dim_key_csr_num_chg_wait--;
			}
		}
	}
	/// <summary>
	/// Returns the index of the live button whose key yy * SYS_KEY_BUTTON_MOVE_END + xx is the
	/// smallest one strictly greater than the key of idx. With idx -1 the start key is -1, so any
	/// button qualifies; -1 is returned when none is left. Because the test is strictly greater, a
	/// second button with the same key as an earlier one is never returned, and so never enters the
	/// grid.
	/// </summary>
	int chk_dim_near_idx(int idx){
		int i;
		int num;
		int n_near = 9999999;
		int xx,yy;
		xx = yy = 0;
		int ret = -1;
		if(idx != -1){
			xx = (int)sys_button_key[idx , 0] / 4;
			yy = (int)sys_button_key[idx , 1] / 4;
			idx = yy * SYS_KEY_BUTTON_MOVE_END + xx;
		}
		for(i = 0;i < KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i , KEY_DIR_0] != -1){
				// Only buttons whose column 11 holds 10 or a value from 12 to 42 take part in the
				// grid.
				switch((int)sys_button_key[i , 11]){
				case 10:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
				case 28:
				case 29:
				case 30:
				case 31:
				case 32:
				case 33:
				case 34:
				case 35:
				case 36:
				case 37:
				case 38:
				case 39:
				case 40:
				case 41:
				case 42:
					xx = (int)sys_button_key[i , 0] / 4;
					yy = (int)sys_button_key[i , 1] / 4;
					num = yy * SYS_KEY_BUTTON_MOVE_END + xx;
					if(num < n_near && num > idx){
						n_near = num;
						ret = i;
					}
					break;
				}
			}
		}
		return(ret);
	}
	/// <summary>
	/// Each live rectangle (columns 0-3: x, y, width, height) is first reset from its base copy in
	/// columns 4-7. Then KEY_DIR_3 passes try to grow each one by one pixel on the left, top, right
	/// and bottom in turn. A side is kept only if the grown rectangle overlaps no other live
	/// rectangle of a type other than 5. Example: right edge 100 facing a left edge 104 meet at 102
	/// after two passes; the half-open test lets them touch, so they stop there.
	/// </summary>
	void sys_key_resize(){
		for(int i = 0;i < KEY_ALL_WORK_IDX;i++){
			int num = (int)sys_button_key[i , KEY_DIR_0];
			if(num != -1){
				sys_button_key[i , 0] = sys_button_key[i , 4];
				sys_button_key[i , 1] = sys_button_key[i , 5];
				sys_button_key[i , 2] = sys_button_key[i , 6];
				sys_button_key[i , 3] = sys_button_key[i , 7];
			}
		}
		for(int bb = 0;bb < KEY_DIR_3;bb++){
			for(int i = 0;i < KEY_ALL_WORK_IDX;i++){
				int num = (int)sys_button_key[i , KEY_DIR_0];
				if(num != -1){
					for(int ii = 0;ii < 4;ii++){
						int mx = (int)sys_button_key[i , 0];
						int my = (int)sys_button_key[i , 1];
						int lx = (int)sys_button_key[i , 0] + (int)sys_button_key[i , 2];
						int ly = (int)sys_button_key[i , 1] + (int)sys_button_key[i , 3];
						bool fig = false;
						switch(ii){
						case 0:
							mx--;
							break;
						case 1:
							my--;
							break;
						case 2:
							lx++;
							break;
						case 3:
							ly++;
							break;
						}
						for(int j = 0;j < KEY_ALL_WORK_IDX;j++){
							int num_j = (int)sys_button_key[j , KEY_DIR_0];
							int typ_j = (int)sys_button_key[j , KEY_DIR_1];
							if(num_j != -1 && i != j && typ_j != 5){
								int mx_j = (int)sys_button_key[j , 0];
								int my_j = (int)sys_button_key[j , 1];
								int lx_j = (int)sys_button_key[j , 0] + (int)sys_button_key[j , 2];
								int ly_j = (int)sys_button_key[j , 1] + (int)sys_button_key[j , 3];
								if(mx < lx_j && lx > mx_j && my < ly_j && ly > my_j){
									fig = true;
									break;
								}
							}
						}
						if(fig == false){
							sys_button_key[i , 0] = mx;
							sys_button_key[i , 1] = my;
							sys_button_key[i , 2] = lx - mx;
							sys_button_key[i , 3] = ly - my;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Actions other than 1, 2 and 3 return at once, and action 2 only resizes. For 1 and 3, every
	/// live rectangle containing (x, y) is handled: type 1 also sets the selection, and the bit 1L
	/// &lt;&lt; column 11 goes into icade_joy_mem. That bit is also added to joy and joyAdd when
	/// icade_btn_on_cnt is positive, and action 1 adds the trigger masks too. Once a bit has been
	/// sent, reaching a type-5 rectangle ends the scan.
	/// </summary>
	void sys_key_chk(int x , int y , int action){
		int i;
		int bb = 0;
		gameSystem.GameLib work = this.gameLibWork;
		
		if(action == 1 || action == 3 || action == 2){
			
		}
		else{
			return;
		}
		// The hit test uses the grown rectangles, so sys_key_resize has to run first.
		sys_key_resize();
		for(i = 0;i < KEY_ALL_WORK_IDX;i++){
			int num = (int)sys_button_key[i , KEY_DIR_0];
			if(num != -1){
				if(x >= sys_button_key[i , 0] && x < sys_button_key[i , 0] + sys_button_key[i , 2] && y >= sys_button_key[i , 1] && y < sys_button_key[i , 1] + sys_button_key[i , 3]){
					if(action == 1 || action == 3){
						bool snd_req;
						long cn;
						int typ;
						typ = (int)sys_button_key[i , KEY_DIR_1];
						switch(typ){
						case 1:
							work.selNum = shared_data._selNum = num;
							snd_req = true;
							break;
						default:
							snd_req = true;
							break;
						}
						if(bb > 0 && sys_button_key[i , KEY_DIR_1] == 5){
							break;
						}
						if(snd_req && icade_not_flip_flg == 0){
							cn = (1L << (int)(sys_button_key[i , 11]));
							if(icade_btn_on_cnt > 0){
								shared_data.joy |= cn;
								shared_data.joyAdd |= cn;
								if(action == 1){
									shared_data.joyTrg |= cn;
									shared_data.joyAddTrg |= cn;
									shared_data.menu_select_flg = 1;
								}
								bb++;
							}
							icade_joy_mem |= cn;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Column 14 is a lifetime counter lowered by one per call; at zero or below the entry is freed
	/// by setting column KEY_DIR_0 to -1.
	/// </summary>
	void sys_key_time_chk(){
		for(int i = 0;i < KEY_ALL_WORK_IDX;i++){
			int num = (int)sys_button_key[i , KEY_DIR_0];
			if(num != -1){
				sys_button_key[i , 14]--;
				if(sys_button_key[i , 14] <= 0){
					sys_button_key[i , KEY_DIR_0] = -1;
				}
			}
		}
	}
	/// <summary>
	/// A nonzero tag sets bit (tag &amp; KEY_DIR_19) of tag_typ_flg, and tag 1 also sets
	/// dim_key_flg.
	/// </summary>
	void sys_key_req_num_tag(int num , int tag){
		if(tag != 0){
			switch(tag){
			case 1:
				dim_key_flg = 1;
				break;
			}
			tag_typ_flg |= (1 << (tag & KEY_DIR_19));
		}
		sys_key_req_num = num;
		sys_key_req_tag = tag;
	}
	/// <summary>
	/// Writes the seven defaults to sys_save[102..108]; the -1 ends the copy.
	/// </summary>
	void icade_btn_data_init(){
		int i;
		gameSystem.GameLib work = this.gameLibWork;
		short[] icade_btn_default = {9,11,4,8,10,7,5,-1};
		for(i = 0;icade_btn_default[i] != -1;i++){
			shared_data.sys_save[102 + i] = (sbyte)icade_btn_default[i];
		}
		
	}
	/// <summary>
	/// True when any of the slots 102-108 still holds 0, which means the button assignments need
	/// their defaults.
	/// </summary>
	bool icade_btn_data_init_chk(){
		bool ret = false;
		if(shared_data.sys_save[102] == 0){
			ret = true;
		}
		else{
			for(int i = 102;i <= 108;i++){
				if(shared_data.sys_save[i] == 0){
					ret = true;
					break;
				}
			}
		}
		return(ret);
	}
	/// <summary>
	/// The grid is rebuilt before dim_key_move_ctrl runs in the same call.
	/// </summary>
	void icade_key_ctrl(){
		check_dim_key_get();
		dim_key_move_ctrl();
	}
	void icase_joy_act_clr(){
		for(int i = 0;i < KEY_DIR_0;i++){
			icade_joy_act[i] = 0;
		}
	}
	/// <summary>
	/// Key code to table row to button index; a -1 at either step drops the request.
	/// </summary>
	void xplay_btn_act_req(int keyCode , int type){
		int tbl_idx = icade_key_code_tbl_idx_get(keyCode);
		if(tbl_idx != -1){
			int btnIdx = icade_key_code_idx_get(tbl_idx);
			if(btnIdx != -1){
				this.icase_joy_act_req_set(btnIdx , type);
			}
		}
	}
	/// <summary>
	/// idx is a sys_save slot from 102 to 108; the button assigned to that slot receives the
	/// request.
	/// </summary>
	void icase_joy_act_req(int idx , int type){
		if(idx >= 102 && idx <= 108){
			int btnIdx = shared_data.sys_save[idx];
			icase_joy_act_req_set(btnIdx , type);
		}
	}
	/// <summary>
	/// Applies only to buttons 4 and up whose row needs an action; for example, type 1 stores 2,
	/// which reads column 1 of the row.
	/// </summary>
	void icase_joy_act_req_set(int idx , int type){
		if(idx >= 4 && idx < KEY_DIR_0){
			if(icade_joy_act_chk[idx] != 0){
				icade_joy_act[idx] = (sbyte)(type + 1);
			}
		}
	}
	/// <summary>
	/// Rows without an action check always give entry 0. Other rows give 0 until an action is
	/// requested, and since those rows have two entries, only types 0 and 1 resolve.
	/// </summary>
	long icase_joy_act_chk(int idx){
		int btn;
		long ret = 0;
		btn = icade_joy_data_idx[idx];
		if(icade_joy_act_chk[idx] != 0){
			int act = icade_joy_act[idx];
			if(act > 0){
				ret = icade_joy_tbl[btn][act - 1];
			}
		}
		else{
			ret = icade_joy_tbl[btn][0];
		}
		return(ret);
	}
	/// <summary>
	/// Directions 0-3 read rows 0-3 with no action check. Each other button is looked up in slots
	/// 102-108: slot offset k gives it row 4 + k and the check flag joy_act_day[k]. Example with
	/// the defaults: button 11 sits in slot 103, so it reads row 5, whose entries are -2. A button
	/// found in no slot keeps its earlier entries. Pending actions are cleared at the end.
	/// </summary>
	void icade_joy_data_work_set(){
		int i,j , idx , code;
		gameSystem.GameLib work = this.gameLibWork;
		sbyte[] joy_act_day = {0,0,0,1,1,1,1};//0,ドラッグ操作可  1,ドラッグ操作不可

		icade_joy_data_idx[0] = 0;
		icade_joy_data_idx[1] = 1;
		icade_joy_data_idx[2] = 2;
		icade_joy_data_idx[3] = 3;
		icade_joy_act_chk[0] = 0;
		icade_joy_act_chk[1] = 0;
		icade_joy_act_chk[2] = 0;
		icade_joy_act_chk[3] = 0;
		for(i = 4;i < KEY_DIR_0;i++){
			idx = -1;
			for(j = 102;j <= 108;j++){
				if(shared_data.sys_save[j] == i){
					idx = j;
					break;
				}
			}
			if(idx != -1){
				code = idx - 102;
				icade_joy_data_idx[i] = (sbyte)(4 + code);
				icade_joy_act_chk[i] = joy_act_day[code];
			}
		}
		icase_joy_act_clr();
	}
	/// <summary>
	/// A btnNum of KEY_DIR_0 or more selects all buttons (4095 covers bits 0-11); otherwise only
	/// bit btnNum. Each held button in the mask gives its table entry: -2 and -3 only raise the
	/// flags, and any other nonzero value is ORed into the result.
	/// </summary>
	long icade_joy_data_get(int btnNum){
		long ret = 0;
		code_escape_on = code_menu_on = false;
		if(btnNum < 0 || icade_not_flip_flg != 0){
			return(0);
		}
		int i,n;
		if(btnNum >= KEY_DIR_0){
			n = 4095;
		}
		else{
			n = (1 << btnNum);
		}
		for(i = 0;i < KEY_DIR_0;i++){
			if((n & (1 << i)) != 0 && icade_button_selected[i]){
				long cn = icase_joy_act_chk(i);
				if(cn == -2){
					code_escape_on = true;
				}
				else if(cn == -3){
					code_menu_on = true;
				}
				else if(cn != 0){
					ret |= cn;
				}
			}
		}
		return(ret);
	}
	/// <summary>
	/// Returns the first live entry whose column typ equals dat, or -1.
	/// </summary>
	int sys_button_key_idx_get(int typ , int dat){
		int i;
		int no = -1;
		for(i = 0;i < KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i , KEY_DIR_0] != -1){
				if(sys_button_key[i , typ] == dat){
					no = i;
					break;
				}
			}
		}
		return(no);
	}
	/// <summary>
	/// Looks up the button registered with this tag in column KEY_DIR_1 and returns the bit for its
	/// column 11; tag 0, an unknown tag or a column value of 0 give 0.
	/// </summary>
	long dim_key_tag_joy_get(int tag){
		long ret = 0;
		if(tag != 0){
			
			int idx = sys_button_key_idx_get(KEY_DIR_1 , tag);
			if(idx != -1){
				int key_data = (int)sys_button_key[idx , 11];
				if(key_data != 0){
					ret = (1L << key_data);
				}
			}
		}
		return(ret);
	}
	/// <summary>
	/// Yields at most one tag per axis, and the first test wins: bit 128 with button 0 held gives
	/// tag 7, otherwise SYS_KEY_BUTTON_OFF with button 2 gives 9; then SYS_KEY_BUTTON_MOVE_END with
	/// button 3 gives 10, otherwise SYS_KEY_BUTTON_ON with button 1 gives 8.
	/// </summary>
	long dim_key_tag_dir_btn_get(int tagFlg){
		long ret = 0;
		int key_data;
		key_data = 0;
		if((tagFlg & 128) != 0 && icade_button_selected[0]){
			key_data = 7;
		}else
		if((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2]){
			key_data = 9;
		}
		ret |= dim_key_tag_joy_get(key_data);
		key_data = 0;
		if((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3]){
			key_data = 10;
		}else
		if((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1]){
			key_data = 8;
		}
		ret |= dim_key_tag_joy_get(key_data);
		return(ret);
	}
	/// <summary>
	/// Returns the button number in grid cell (x, y), or -1 for an empty cell; x and y are used
	/// unchecked, so they must lie inside the table.
	/// </summary>
	int icade_pos_num_get(int x , int y){
		int idx;
		int ret;
		gameSystem.GameLib work = this.gameLibWork;
		idx = check_key_dim_tbl[x][y];
		ret = -1;
		if(idx != -1){
			ret = (int)sys_button_key[idx , KEY_DIR_0];
		}
		return(ret);
	}
	/// <summary>
	/// Empty cells leave the selection unchanged; a nonzero snd also requests a sound.
	/// </summary>
	void icade_csr_move_num_set(int x , int y , int snd){
		int ret;
		gameSystem.GameLib work = this.gameLibWork;
		ret = icade_pos_num_get(x , y);
		if(ret >= 0){
			work.selNum = shared_data._selNum = ret;
			if(snd != 0){
				snd_req_sub(work , KEY_DIR_3 , 1);
			}
		}
	}
	/// <summary>
	/// Each option row has a cell count in idx_cnt_tbl, a sys_save slot in syssave_idx_tbl (the
	/// list ends with 0) and a type in typ_tbl. Trigger 1 jumps from column 0 to the last column of
	/// the row, and trigger 3 from the last column to 0; otherwise the selection follows the
	/// current cell. Triggers 0 and 2 set the column to 0 for type-1 rows and otherwise to the
	/// row's saved value, then update the selection.
	/// </summary>
	void icade_opt_chk(sbyte[] idx_cnt_tbl , sbyte[] syssave_idx_tbl , sbyte[] typ_tbl){
		int typ;
		int idx;
		int syssave_idx;
		gameSystem.GameLib work;
		int i;
		int amari_and , syssave_idx_num;
		int btn_now;
		int syssave_idx2;
		int btn_now2;
		if(icade_btn_num_trg != -1){
			if(icade_btn_num_trg == 1){
				if(check_dim_key_csr_x == 0){
					check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y] - 1;
				}
				else{
					icade_csr_move_num_set(check_dim_key_csr_x , check_dim_key_csr_y , 0);
				}
			}
			else if(icade_btn_num_trg == 3){
				if(check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y] - 1){
					check_dim_key_csr_x = 0;
				}
				else{
					icade_csr_move_num_set(check_dim_key_csr_x , check_dim_key_csr_y , 0);
				}
			}
			if(icade_btn_num_trg == 0 || icade_btn_num_trg == 2){
				work = this.gameLibWork;
				typ = 0;
				if(typ_tbl != null){
					typ = typ_tbl[check_dim_key_csr_y];
				}
				syssave_idx = syssave_idx_tbl[check_dim_key_csr_y];
				switch(typ){
				case 1:
					check_dim_key_csr_x = 0;
					break;
				default:
					check_dim_key_csr_x = shared_data.sys_save[syssave_idx];
					break;
				}
				icade_csr_move_num_set(check_dim_key_csr_x , check_dim_key_csr_y , 0);
			}
			icade_btn_num_trg = -1;
		}
		// Finds the row of the flat cell index by subtracting row counts; icade_opt_chg_num must
		// be below the total. Example: counts 3, 2 and index 4 give row 1, because 4 < 3 + 2.
		if(icade_opt_chg_btn != -1 && typ_tbl != null){
			work = this.gameLibWork;
			 i = 0;
			amari_and = syssave_idx_num = 0;
			for(;;){
				syssave_idx_num = idx_cnt_tbl[i];
				if(icade_opt_chg_num < amari_and + syssave_idx_num){
					break;
				}
				amari_and += syssave_idx_num;
				i++;
			}
			idx = i;
			syssave_idx = syssave_idx_tbl[idx];
			btn_now = shared_data.sys_save[syssave_idx];
			// The new button is taken from another type-1 row that holds it: the two slots swap
			// values, then a sound is played, the data is saved and the mapping is rebuilt. If no
			// other row holds it, nothing changes.
			if(btn_now != icade_opt_chg_btn){
				
				//全体をチェック
				i = 0;
				for(;syssave_idx_tbl[i] != 0;i++){
					if(idx != i && typ_tbl[i] == 1){
						syssave_idx2 = syssave_idx_tbl[i];
						btn_now2 = shared_data.sys_save[syssave_idx2];
						if(btn_now2 == icade_opt_chg_btn){
							shared_data.sys_save[syssave_idx2] = (sbyte)btn_now;
							shared_data.sys_save[syssave_idx] = (sbyte)icade_opt_chg_btn;
							snd_req_sub(work , KEY_DIR_4 , 1);
							data_idx_save(work , shared_data.sys_save , 0 , 0 , SYS_KEY_BUTTON_ON);
							icade_joy_data_work_set();
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Counts the 12 entries before -1 and picks one by sysTim modulo that count, so the value
	/// steps up and back down once per tick; sysTim 14 gives entry 2, which is 102.
	/// </summary>
	int icade_csr_zoom_get(){
		int i;
		int[] code = {
		100,
		101,
		102,
		103,
		104,
		105,
		105,
		104,
		103,
		102,
		101,
		100,
		-1,
		};
		gameSystem.GameLib work = this.gameLibWork;
		for(i = 0;code[i] != -1;i++){
		}
		return(code[work.sysTim % i]);
	}
	/// <summary>
	/// Same cycling lookup over its 10 entries.
	/// </summary>
	int icade_col_par_get(){//ティラノ、アプリー　カーソル色
		int i;
		int[] code = {
		100,
		87,
		75,
		62,
		KEY_DIR_ANA_ALL,
		KEY_DIR_ANA_ALL,
		62,
		75,
		87,
		100,
		-1,
		};
		gameSystem.GameLib work = this.gameLibWork;
		for(i = 0;code[i] != -1;i++){
		}
		return(code[work.sysTim % i]);
	}
	/// <summary>
	/// Same cycling lookup, over 10 color values.
	/// </summary>
	int icade_fnt_col_get(){//ティラノ、アプリー　カーソル色
		int i;
		int[] code = {
		0x00ffffff,
		0x00e0e0e0,
		0x00c0c0c0,
		0x00a0a0a0,
		0x00808080,
		0x00808080,
		0x00a0a0a0,
		0x00c0c0c0,
		0x00e0e0e0,
		0x00ffffff,
		-1,
		};
		gameSystem.GameLib work = this.gameLibWork;
		for(i = 0;code[i] != -1;i++){
		}
		return(code[work.sysTim % i]);
	}
	/// <summary>
	/// True while any of the direction buttons 0-3 is held.
	/// </summary>
	bool icade_move_key_on(){
		bool ret = false;
		for(int i = 0;i <= 3;i++){
			if(icade_button_selected[i]){
				ret = true;
				break;
			}
		}
		return(ret);
	}
	void icade_key_csr_init(){ shared_data._selNum = -1; }
	/// <summary>
	/// A selection of -1 counts as unset; the first call stores csr through icade_key_csr_set,
	/// which also places the grid cursor.
	/// </summary>
	int icade_key_csr_get(int csr){
		if(shared_data._selNum == -1){
			icade_key_csr_set(csr);
		}
		return(shared_data._selNum);
	}
	void icade_key_csr_set(int csr){
		shared_data._selNum = csr;
		check_dem_key_csr_pos_set(csr , -1);
	}
	/// <summary>
	/// icade_button_type_now = -1 stops icade_setState from recording type bits until it is set.
	/// </summary>
	void icade_init(){
		for(int i = 0;i < KEY_DIR_0;i++){
			icade_button_selected[i] = false;
			icade_button_type[i] = 0;
		}
		dim_key_reset();
		code_escape_on = code_menu_on = false;
		icade_button_type_now = -1;
		
		icade_btn_on_cnt = 0;
		icade_joy_mem = 0;
	}
	/// <summary>
	/// Only the single-bit codes 1 to 2048 map to button indices 0 to 11; any other value,
	/// including combined bits, is ignored, as is every call while icade_active is false. Only a
	/// change of held state goes further.
	/// </summary>
	void icade_setState(bool state  , int button){
		int btnNum;
		btnNum = -1;
		switch(button){
		case 1:
			btnNum = 0;
			break;
		case 2:
			btnNum = 1;
			break;
		case 4:
			btnNum = 2;
			break;
		case 8:
			btnNum = 3;
			break;
		case 16:
			btnNum = 4;
			break;
		case 32:
			btnNum = 5;
			break;
		case 64:
			btnNum = 6;
			break;
		case 128:
			btnNum = 7;
			break;
		case 256:
			btnNum = 8;
			break;
		case 512:
			btnNum = 9;
			break;
		case 1024:
			btnNum = 10;
			break;
		case 2048:
			btnNum = 11;
			break;
		}
		if(btnNum >= 0 && icade_active == true){
			if(icade_button_type_now != -1){
				if(state){
					icade_button_type[btnNum] |= (short)(1 << icade_button_type_now);
				}
				else{
					icade_button_type[btnNum] = 0;
				}
			}
			if(icade_button_selected[btnNum] != state){
				icade_button_selected[btnNum] = state;
				// A press starts a key cycle only when none is running (sys_key_flg 0): it sets an
				// 8-step wait, and the decide button (slot 102) arms the menu selection.
				// Directions set the cursor step: 0 gives (0,-1), 2 (0,1), 3 (-1,0), 1 (1,0).
				if(state && sys_key_flg == 0){
					sys_key_flg = 1;
					sys_key_wait = 8;
					icade_btn_num = btnNum;
					if(btnNum >= 4){
						gameSystem.GameLib work = this.gameLibWork;
						if(btnNum == shared_data.sys_save[102]){
							sys_menu_csr_select = 1;
						}
					}
					else{
						switch(btnNum){
						case 0:
							sys_menu_csr_add_x = 0;
							sys_menu_csr_add_y = -1;
							break;
						case 2:
							sys_menu_csr_add_x = 0;
							sys_menu_csr_add_y = 1;
							break;
						case 3:
							sys_menu_csr_add_x = -1;
							sys_menu_csr_add_y = 0;
							break;
						case 1:
							sys_menu_csr_add_x = 1;
							sys_menu_csr_add_y = 0;
							break;
						}
					}
				}
				else{
					// This branch runs on a release and also on a press during a running cycle;
					// either one moves a running cycle to state 3.
					if(sys_key_flg != 0){
						sys_key_flg = 3;
					}
					if(btnNum >= 4){
						if(sys_menu_csr_select == 2){
							sys_menu_csr_select = -1;
						}
						else{
							sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}
	void icade_buttonDown(int button){
		icade_setState(true  , button);
	}
	
	void icade_buttonUp(int button){
		icade_setState(false , button);
	}
	/// <summary>
	/// Linear search of icade_key_code_tbl for keyCode in column 0; the row with -1 there ends the
	/// table.
	/// </summary>
	int icade_key_code_tbl_idx_get(int keyCode){
		int ix;
		int ret;
		ret = -1;
		for(ix = 0;icade_key_code_tbl[ix][0] != -1;ix++){
			if(icade_key_code_tbl[ix][0] == keyCode){
				ret = ix;
				break;
			}
		}
		return(ret);
	}
	/// <summary>
	/// Codes 0-39 map to Unity keys, and any other code gives false; GetKeyDown is true only in the
	/// frame the key goes down. W, D, S, A and Up, Right, Down, Left follow the step order of
	/// buttons 0-3.
	/// </summary>
	bool key_code_event_down_chk(int code){
		bool ret = false;
		switch(code){
		case 0:
			ret = Input.GetKeyDown(KeyCode.W);
			break;
		case 1:
			ret = Input.GetKeyDown(KeyCode.D);
			break;
		case 2:
			ret = Input.GetKeyDown(KeyCode.S);
			break;
		case 3:
			ret = Input.GetKeyDown(KeyCode.A);
			break;
		case 4:
			ret = Input.GetKeyDown(KeyCode.Y);
			break;
		case 5:
			ret = Input.GetKeyDown(KeyCode.H);
			break;
		case 6:
			ret = Input.GetKeyDown(KeyCode.U);
			break;
		case 7:
			ret = Input.GetKeyDown(KeyCode.J);
			break;
		case 8:
			ret = Input.GetKeyDown(KeyCode.I);
			break;
		case 9:
			ret = Input.GetKeyDown(KeyCode.K);
			break;
		case 10:
			ret = Input.GetKeyDown(KeyCode.O);
			break;
		case 11:
			ret = Input.GetKeyDown(KeyCode.L);
			break;
		case 12:
			ret = Input.GetKeyDown(KeyCode.E);
			break;
		case 13:
			ret = Input.GetKeyDown(KeyCode.C);
			break;
		case 14:
			ret = Input.GetKeyDown(KeyCode.Z);
			break;
		case 15:
			ret = Input.GetKeyDown(KeyCode.Q);
			break;
		case 16:
			ret = Input.GetKeyDown(KeyCode.T);
			break;
		case 17:
			ret = Input.GetKeyDown(KeyCode.R);
			break;
		case 18:
			ret = Input.GetKeyDown(KeyCode.F);
			break;
		case 19:
			ret = Input.GetKeyDown(KeyCode.N);
			break;
		case 20:
			ret = Input.GetKeyDown(KeyCode.M);
			break;
		case 21:
			ret = Input.GetKeyDown(KeyCode.P);
			break;
		case 22:
			ret = Input.GetKeyDown(KeyCode.G);
			break;
		case 23:
			ret = Input.GetKeyDown(KeyCode.V);
			break;
		case 24:
			ret = Input.GetKeyDown(KeyCode.UpArrow);
			break;
		case 25:
			ret = Input.GetKeyDown(KeyCode.RightArrow);
			break;
		case 26:
			ret = Input.GetKeyDown(KeyCode.DownArrow);
			break;
		case 27:
			ret = Input.GetKeyDown(KeyCode.LeftArrow);
			break;
		case 28:
			ret = Input.GetKeyDown(KeyCode.JoystickButton0);
			break;
		case 29:
			ret = Input.GetKeyDown(KeyCode.JoystickButton1);
			break;
		case 30:
			ret = Input.GetKeyDown(KeyCode.JoystickButton2);
			break;
		case 31:
			ret = Input.GetKeyDown(KeyCode.JoystickButton3);
			break;
		case 32:
			ret = Input.GetKeyDown(KeyCode.LeftShift);
			break;
		case 33:
			ret = Input.GetKeyDown(KeyCode.RightShift);
			break;
		case 34:
			ret = Input.GetKeyDown(KeyCode.Tab);
			break;
		case 35:
			ret = Input.GetKeyDown(KeyCode.F1);
			break;
		case 36:
			ret = Input.GetKeyDown(KeyCode.F2);
			break;
		case 37:
			ret = Input.GetKeyDown(KeyCode.F3);
			break;
		case 38:
			ret = Input.GetKeyDown(KeyCode.F4);
			break;
		case 39:
			ret = Input.GetKeyDown(KeyCode.F5);
			break;
		}
		return(ret);
	}
	/// <summary>
	/// Same code table as the down check, but GetKeyUp is true only in the frame the key is
	/// released.
	/// </summary>
	bool key_code_event_up_chk(int code){
		bool ret = false;
		switch(code){
		case 0:
			ret = Input.GetKeyUp(KeyCode.W);
			break;
		case 1:
			ret = Input.GetKeyUp(KeyCode.D);
			break;
		case 2:
			ret = Input.GetKeyUp(KeyCode.S);
			break;
		case 3:
			ret = Input.GetKeyUp(KeyCode.A);
			break;
		case 4:
			ret = Input.GetKeyUp(KeyCode.Y);
			break;
		case 5:
			ret = Input.GetKeyUp(KeyCode.H);
			break;
		case 6:
			ret = Input.GetKeyUp(KeyCode.U);
			break;
		case 7:
			ret = Input.GetKeyUp(KeyCode.J);
			break;
		case 8:
			ret = Input.GetKeyUp(KeyCode.I);
			break;
		case 9:
			ret = Input.GetKeyUp(KeyCode.K);
			break;
		case 10:
			ret = Input.GetKeyUp(KeyCode.O);
			break;
		case 11:
			ret = Input.GetKeyUp(KeyCode.L);
			break;
		case 12:
			ret = Input.GetKeyUp(KeyCode.E);
			break;
		case 13:
			ret = Input.GetKeyUp(KeyCode.C);
			break;
		case 14:
			ret = Input.GetKeyUp(KeyCode.Z);
			break;
		case 15:
			ret = Input.GetKeyUp(KeyCode.Q);
			break;
		case 16:
			ret = Input.GetKeyUp(KeyCode.T);
			break;
		case 17:
			ret = Input.GetKeyUp(KeyCode.R);
			break;
		case 18:
			ret = Input.GetKeyUp(KeyCode.F);
			break;
		case 19:
			ret = Input.GetKeyUp(KeyCode.N);
			break;
		case 20:
			ret = Input.GetKeyUp(KeyCode.M);
			break;
		case 21: 
			ret = Input.GetKeyUp(KeyCode.P);
			break;
		case 22:
			ret = Input.GetKeyUp(KeyCode.G);
			break;
		case 23:
			ret = Input.GetKeyUp(KeyCode.V);
			break;
		case 24:
			ret = Input.GetKeyUp(KeyCode.UpArrow);
			break;
		case 25:
			ret = Input.GetKeyUp(KeyCode.RightArrow);
			break;
		case 26:
			ret = Input.GetKeyUp(KeyCode.DownArrow);
			break;
		case 27:
			ret = Input.GetKeyUp(KeyCode.LeftArrow);
			break;
		case 28:
			ret = Input.GetKeyUp(KeyCode.JoystickButton0);
			break;
		case 29:
			ret = Input.GetKeyUp(KeyCode.JoystickButton1);
			break;
		case 30:
			ret = Input.GetKeyUp(KeyCode.JoystickButton2);
			break;
		case 31:
			ret = Input.GetKeyUp(KeyCode.JoystickButton3);
			break;
		case 32:
			ret = Input.GetKeyUp(KeyCode.LeftShift);
			break;
		case 33:
			ret = Input.GetKeyUp(KeyCode.RightShift);
			break;
		case 34:
			ret = Input.GetKeyUp(KeyCode.Tab);
			break;
		case 35:
			ret = Input.GetKeyUp(KeyCode.F1);
			break;
		case 36:
			ret = Input.GetKeyUp(KeyCode.F2);
			break;
		case 37:
			ret = Input.GetKeyUp(KeyCode.F3);
			break;
		case 38:
			ret = Input.GetKeyUp(KeyCode.F4);
			break;
		case 39:
			ret = Input.GetKeyUp(KeyCode.F5);
			break;
		}
		return(ret);
	}
}
