/*
 * Turns the raw inputs each frame (queued touch events, an on-screen analog pad, device tilt and a
 * grid cursor driven by key-style buttons) into the bit masks kept in shared_data: joy, joyTrg,
 * joyAdd and joyAddTrg. key_ctrl is the per-frame driver: it flags soft labels, reads the analog
 * pad and the tilt sensor, merges the result of sys_key_ctrl, then calls _key_set and _key_make to
 * derive the edge triggers. sys_touch_ctrl replays touch events buffered for the frame into the
 * button handlers. Back and menu events only queue trigger bits, which _key_make folds in once and
 * then clears. The dim_key group moves a cursor over a 10-column table of button indices and adds
 * the keys it produces to the same shared masks.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
public partial class gameSystem {
    KATAMUKI _sys_katamuki = new KATAMUKI();
    KATAMUKI _sys_now_katamuki = new KATAMUKI();
    int back_enable_flg;
    long backKeyChk;
    long backKeyTrg;
    int check_dim_key_csr_x;
    int check_dim_key_csr_y;
    int check_key_dim_min_x;
    int check_key_dim_sx;
    int check_key_dim_sy;
    int[][] check_key_dim_tbl = new int[10][];
    int dim_key_flg;
    int flick_end_flg;
    int[] flick_start_x = new int[4];
    int[] flick_start_y = new int[4];
    int[] flick_time = new int[4];
    GameLib gameLibWork = new GameLib();
    GameWork gameWork = new GameWork();
    int icade_btn_num;
    int icade_btn_on_cnt;
    int icade_cur_loop_typ;
    int icade_cur_snd_ok;
    long icade_joy_mem;
    int icade_page_over;
    int icade_page_over_x;
    int icade_page_over_y;
    int key_ctrl_move_flg;
    int key_reset_buff_idx;
    int key_up_down_flg;
    long menuKeyTrg;
    int old_ev_time;
    long old_key;
    int[] old_mv_x2 = new int[3];
    int[] old_mv_y2 = new int[3];
    int sensor_data_in;
    int sys_key_flg;
    int sys_key_wait;
    int sys_menu_csr_add_x;
    int sys_menu_csr_add_x_old;
    int sys_menu_csr_add_y;
    int sys_menu_csr_add_y_old;
    int sys_menu_csr_select;
    int sys_menu_csr_select_idx;
    int sys_move_key_timer;
    int sys_touch_now_idx;
    int[] sys_touch_off_cnt = new int[2];
    /// <summary>
    /// Two event buffers that are used in turn, indexed by sys_touch_swap; each entry holds an
    /// event kind (0 on, 1 move, 2 off) and its two coordinates.
    /// </summary>
    int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
    int tag_typ_flg;
/// <summary>
/// Derives tilt key bits from the difference between the current sensor angles and a stored base
/// angle; with no sensor data the tilt key stays 0.
/// </summary>
public void sys_katamui_sensor_ctrl (){
int nowx;
int ofsx;
int ofsy;
int ofsz;
int degx;
int degz;
short[] now_deg_tbl = new short[3]{(short)(0), (short)(0), (short)(0)};
this._katamuki_key_work._katamuki_key = 0L;
if(this.sensor_data_in == 0L)
return;
// When x holds 9999.0 or init_wait is still pending, the current reading becomes the new base, so
// base and now angles are equal and no tilt key can fire on this frame.
if((double) this._sys_katamuki.x == 9999.0 || (int) this._sys_katamuki.init_wait > 0)
{
this._sys_katamuki = this._sys_now_katamuki;
this.sys_katamuki_deg_calc(this._sys_katamuki, now_deg_tbl);
this._katamuki_key_work.base_degx = now_deg_tbl[0];
this._katamuki_key_work.base_degy = now_deg_tbl[1];
this._katamuki_key_work.base_degz = now_deg_tbl[2];
this.sys_katamuki_deg_calc(this._sys_now_katamuki, now_deg_tbl);
this._katamuki_key_work.now_degx = now_deg_tbl[0];
this._katamuki_key_work.now_degy = now_deg_tbl[1];
this._katamuki_key_work.now_degz = now_deg_tbl[2];
this._katamuki_key_work.mv_degx = this._katamuki_key_work.now_degx;
this._katamuki_key_work.mv_degy = this._katamuki_key_work.now_degy;
this._katamuki_key_work.mv_degz = this._katamuki_key_work.now_degz;
this.sys_katamuki_deg_calc2(this._sys_now_katamuki, now_deg_tbl);
this._katamuki_key_work.nor_degx = now_deg_tbl[0];
this._katamuki_key_work.nor_degy = now_deg_tbl[1];
this._katamuki_key_work.nor_degz = now_deg_tbl[2];
this.chk_sensor_deg(this._katamuki_key_work.nor_degx, this._katamuki_key_work.nor_degy, this._katamuki_key_work.nor_degz);
}
// Only once init_wait has counted down to zero are offsets measured, so tilt keys are held off for
// init_wait frames after a rebase.
if((int) this._sys_katamuki.init_wait > 0)
this._sys_katamuki.init_wait--;
else if((double) this._sys_katamuki.x != 9999.0)
{
this.sys_katamuki_deg_calc(this._sys_now_katamuki, now_deg_tbl);
this._katamuki_key_work.now_degx = now_deg_tbl[0];
this._katamuki_key_work.now_degy = now_deg_tbl[1];
this._katamuki_key_work.now_degz = now_deg_tbl[2];
// Signed offsets are kept in degx and degz to choose the bit; ofsx, ofsy and ofsz are turned into
// magnitudes for the threshold tests.
degx = ofsx = this.deg_ofs_calc(this._katamuki_key_work.now_degx, this._katamuki_key_work.base_degx);
ofsy = this.deg_ofs_calc(this._katamuki_key_work.now_degy, this._katamuki_key_work.base_degy);
degz = ofsz = this.deg_ofs_calc(this._katamuki_key_work.now_degz, this._katamuki_key_work.base_degz);
if(ofsx < 0)
ofsx *= -1;
if(ofsy < 0)
ofsy *= -1;
if(ofsz < 0)
ofsz *= -1;
this._katamuki_key_work._katamuki_key = 0L;
// A z offset of at least _key_asobiy sets bit 1 when it is negative and bit 8 when it is positive,
// and stores the magnitude as the power.
if(ofsz >= (int) this._katamuki_key_work._key_asobiy)
{
if(degz < 0)
this._katamuki_key_work._katamuki_key |= 1L;
else
this._katamuki_key_work._katamuki_key |= 8L;
if(degz < 0)
this._katamuki_key_work._katamuki_key |= 1L;
else
this._katamuki_key_work._katamuki_key |= 8L;
this._katamuki_key_work._katamuki_power_up_down = (short) ofsz;
}
// When a z bit is already set, the x threshold is scaled by KEY_ALL_WORK_IDX percent of
// _key_asobix, so a combined tilt uses a different x threshold than a pure x tilt.
nowx = (int) this._katamuki_key_work._key_asobix;
if((this._katamuki_key_work._katamuki_key & 9L) != 0L)
nowx = nowx * KEY_ALL_WORK_IDX / 100;
// An x offset at or above the threshold sets bit 128 when negative and bit 64 when positive.
if(ofsx >= nowx)
{
if(degx < 0)
this._katamuki_key_work._katamuki_key |= 128L;
else
this._katamuki_key_work._katamuki_key |= 64L;
this._katamuki_key_work._katamuki_power_right_left = (short) ofsx;
}
}
else
this._katamuki_key_work._katamuki_key = 0L;
}

/// <summary>
/// For key modes 256 and 768 on a key in the KEY_DIR_ANA_ALL to KEY_DIR_ANA_ALL4 range, copies that
/// key's third set_move point into the analog gauge slot indexed by its offset from
/// KEY_DIR_ANA_ALL; modes 512 and 1024 change nothing.
/// </summary>
public void key_on_proc (int key_idx, int key_mode){
int proc_flg;
int dir_idx;
dir_idx = 0;
this.gameWork.msg = string.Empty;
proc_flg = 0;
switch(key_mode)
{
case 256:
		if(key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
{
proc_flg = 1;
dir_idx = key_idx - KEY_DIR_ANA_ALL;
}
	break;
case 512:
case 1024:
	break;
case 768:
		if(key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
{
proc_flg = 1;
dir_idx = key_idx - KEY_DIR_ANA_ALL;
}
	break;
}
if(proc_flg != 0)
{
this.shared_data.analog_gage_x_w[dir_idx] = this.sys_button_set_move[key_idx, 2, 0];
this.shared_data.analog_gage_y_w[dir_idx] = this.sys_button_set_move[key_idx, 2, 1];
}
}

public void key_on_proc_menu (int key_idx, int key_mode){
}

/// <summary>
/// Converts a touch on an analog pad button into direction bits in analog_key_dir_flg, using the
/// button's stored rectangle and its set_move reference point.
/// </summary>
public void key_on_proc_ana (int key_idx, int key_mode){
int proc_flg;
int dir_idx;
int dx;
int dy;
int len;
int nowdeg;
int min_dis;
int divcnt;
long mode;
proc_flg = 0;
dir_idx = 0;
mode = key_mode;
// Mode _KEY_DIR_SOFT1 measures against reference point 0, mode 768 against point 2; modes 512 and
// _KEY_DIR_SELECT only clear the analog direction state.
if(mode == _KEY_DIR_SOFT1)
{
proc_flg = 1;
dir_idx = 0;
}
else if(mode == 512L)
{
this.shared_data.analog_key_dir_flg = 0L;
this.shared_data.analog_key_dir_flg_old = 0L;
this.shared_data.analog_key_dir_idx_old = 0;
}
else if(mode == 768L)
{
proc_flg = 2;
dir_idx = 2;
}
else if(mode == _KEY_DIR_SELECT)
{
this.shared_data.analog_key_dir_flg = 0L;
this.shared_data.analog_key_dir_flg_old = 0L;
this.shared_data.analog_key_dir_idx_old = 0;
}
if(proc_flg != 0)
{
// Columns 4 to 9 of sys_button_key give position, size and padding, and dx and dy are worked out
// from them: for example x 100, padding 10 and width 80 give 100 - 10 + (80 + 10) / 2 = 135.
dx = (int) (this.sys_button_key[key_idx, 4] - this.sys_button_key[key_idx, 8] + (this.sys_button_key[key_idx, 6] + this.sys_button_key[key_idx, 8]) / 2L);
dy = (int) (this.sys_button_key[key_idx, 5] - this.sys_button_key[key_idx, 9] + (this.sys_button_key[key_idx, 7] + this.sys_button_key[key_idx, 9]) / 2L);
len = this.sys_button_set_move[key_idx, dir_idx, 0] - dx;
if(len < 0)
len *= -1;
nowdeg = this.sys_button_set_move[key_idx, dir_idx, 1] - dy;
if(nowdeg < 0)
nowdeg *= -1;
min_dis = (int) Mathf.Sqrt((float)(len * len + nowdeg * nowdeg));
// The touch counts only within a radius of the button's width column from the reference point;
// outside it, the else branch clears all analog direction state and marks the index -1.
if(min_dis >= 0 && min_dis <= this.sys_button_key[key_idx, 6])
{
int deg;
long data;
data = 0L;
divcnt = 8;
min_dis = this.get_distance(dx, dy, this.sys_button_set_move[key_idx, dir_idx, 0], this.sys_button_set_move[key_idx, dir_idx, 1]);
if(japan)
{
// Within the dead zone (KEY_DIR_8 when japan, KEY_DIR_10 otherwise) the previous old_key is
// republished and old_key is cleared, so the next dead-zone frame reports no direction.
if(min_dis < KEY_DIR_8)
{
this.shared_data.analog_key_dir_flg = this.old_key;
this.shared_data.analog_key_dir_flg_old = this.old_key;
this.old_key = 0L;
return;
}
}
else if(min_dis < KEY_DIR_10)
{
this.shared_data.analog_key_dir_flg = this.old_key;
this.shared_data.analog_key_dir_flg_old = this.old_key;
this.old_key = 0L;
return;
}
// The angle from search_deg4096 runs on a 4096-step circle and is stored raw in key_deg before
// being bucketed.
deg = this.search_deg4096(dx, dy, this.sys_button_set_move[key_idx, dir_idx, 0], this.sys_button_set_move[key_idx, dir_idx, 1]);
this.shared_data.key_deg = deg;
this.gameWork.key_dis = 1000;
if(divcnt == 4)
{
deg += 4096 / divcnt / 2;
while(deg < 0)
deg += 4096;
while(deg >= 4096)
deg -= 4096;
deg /= 4096 / divcnt;
if(divcnt == 4)
deg *= 2;
switch(deg)
{
case 0:
data |= 64L;
break;
case 1:
data |= 72L;
break;
case 2:
data |= 8L;
break;
case 3:
data |= 136L;
break;
case 4:
data |= 128L;
break;
case 5:
data |= 129L;
break;
case 6:
data |= 1L;
break;
case 7:
data |= 65L;
break;
}
}
else
{
int div4 = E_DIR_4DIR;
int div8 = E_DIR_8DIR;
// Shifting by half of div4 centres the first sector on angle 0; after wrapping into 0..4095,
// sectors of width div4 and div8 alternate, giving 64, 72 (64|8), 8, 136 (128|8), 128, 129
// (128|1), 1 and 65 (64|1) in turn.
deg += div4 / 2;
while(deg < 0)
deg += 4096;
while(deg >= 4096)
deg -= 4096;

if(deg < div4)
data |= 64L;
else if(deg < div4 + div8)
data |= 72L;
else if(deg < div4 + div8 + div4)
data |= 8L;
else if(deg < div4 + div8 + div4 + div8)
data |= 136L;
else if(deg < div4 + div8 + div4 + div8 + div4)
data |= 128L;
else if(deg < div4 + div8 + div4 + div8 + div4 + div8)
data |= 129L;
else if(deg < div4 + div8 + div4 + div8 + div4 + div8 + div4)
data |= 1L;
else
data |= 65L;
}
// The bucketed mask is stored in old_key as well, so a later dead-zone touch can report it again
// once.
this.old_key = data;
this.shared_data.analog_key_dir_flg = data;
this.shared_data.analog_key_dir_flg_old = data;
this.shared_data.analog_key_dir_idx_old = deg;
}
else
{
if(this.shared_data.analog_key_dir_idx_old != -1)
this.shared_data.analog_key_dir_flg = this.shared_data.analog_key_dir_flg_old;
this.old_key = 0L;
this.shared_data.analog_key_dir_idx_old = -1;
this.shared_data.analog_key_dir_flg = 0L;
this.shared_data.analog_key_dir_flg_old = 0L;
}
}
}

/// <summary>
/// Returns 1 when any of the three tracked points in old_mv_x2/old_mv_y2 lies inside the half-open
/// rectangle from (sx, sy) to (ex, ey); otherwise returns 0.
/// </summary>
private int last_move_chk (int sx, int sy, int ex, int ey){
int ptr;
int ret;
ptr = 0;
ret = 0;
for(; ptr < 3; ptr++)
{
if(this.old_mv_x[ptr] != -1 && sx <= this.old_mv_x2[ptr] && ex > this.old_mv_x2[ptr] && sy <= this.old_mv_y2[ptr] && ey > this.old_mv_y2[ptr])
{
return 1;
}
}
return ret;
}

/// <summary>
/// Matches a touch position to one of three tracked pointer slots. (0, 0) gives -1. A slot is
/// returned at once when both axis distances are within ofs + ofs_add; for example, with ofs 10 and
/// ofs_add 5, a slot at (100, 100) matches a touch at (110, 112). With no match, ofs 0 returns the
/// nearest slot by x plus y distance, otherwise the first empty slot, or the nearest slot when none
/// is empty.
/// </summary>
private int getPointerId (int x, int y, int ofs, int ofs_add){
int i;
int ofsx;
int ofsy;
int ofsmin;
int ofs_len;
int dis;
int near_idx;
int empty_idx;
if(x == 0 && y == 0)
return -1;
ofsmin = 9999;
near_idx = -1;
empty_idx = -1;
ofs_len = ofs + ofs_add;
for(i = 0; i < 3; i++)
{
if(this.old_mv_x[i] == -1)
{
if(empty_idx == -1)
empty_idx = i;
}
else
{
ofsx = this.old_mv_x[i] - x;
if(ofsx < 0)
ofsx *= -1;
ofsy = this.old_mv_y[i] - y;
if(ofsy < 0)
ofsy *= -1;
if(ofsx <= ofs_len && ofsy <= ofs_len)
{
return i;
}
dis = ofsx + ofsy;
if(ofsmin > dis)
{
near_idx = i;
ofsmin = dis;
}
}
}
if(ofs == 0)
return near_idx;
if(empty_idx == -1)
return near_idx;
return empty_idx;
}

/// <summary>
/// Replays the events queued for this frame, then clears the analog pad direction if no tracked
/// point is left inside the move pad.
/// </summary>
private void sys_touch_ctrl (){
int i;
this.old_ev_time++;
this.key_up_down_flg = 0;
this.key_ctrl_move_flg = 1;
// The buffers are double-buffered: when sys_touch_swap is 0, buffer 0 is replayed and buffer 1 is
// emptied to collect new events, and the next call swaps them.
this.sys_touch_now_idx = this.sys_touch_swap;
this.sys_touch_swap = this.sys_touch_swap + 1 & 1;
this.sys_touch_on_cnt[this.sys_touch_swap] = 0;
this.sys_touch_off_cnt[this.sys_touch_swap] = 0;
this.in_key_work = this.out_key_work = 0L;
this.key_reset_buff_idx = 0;
int ptr = i = 0;
for(; ptr < this.sys_touch_on_cnt[this.sys_touch_now_idx]; ptr++)
{
if(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 0] == 0)
this.sys_key_button_on(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 1], this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 2], 1);
else if(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 0] == 1)
this.sys_key_button_move(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 1], this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 2], 1);
else if(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 0] == 2)
this.sys_key_button_off(this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 1], this.sys_touch_on_buff[this.sys_touch_now_idx, ptr, 2], 1);
}
// Column 4 holding -1 means no move pad is set, so this check is skipped.
if(this.sys_button_key[KEY_DIR_MOVE, 4] != -1L)
{
int ax;
int ay;
int sx;
int sy;
ax = (int) this.sys_button_key[KEY_DIR_MOVE, 4];
ay = (int) this.sys_button_key[KEY_DIR_MOVE, 5];
sx = ax + (int) this.sys_button_key[KEY_DIR_MOVE, 6];
sy = ay + (int) this.sys_button_key[KEY_DIR_MOVE, 7];
i = this.last_move_chk(ax, ay, sx, sy);
// If the move pad shows a direction but no tracked point remains inside it, the direction and both
// sys_on_key_buff entries are cleared.
if(i == -1 || (i == 0 && this.shared_data.analog_key_dir_flg != 0L))
{
this.shared_data.analog_key_dir_flg = 0L;
this.shared_data.analog_key_dir_flg_old = 0L;
this.shared_data.analog_key_dir_idx_old = 0;
i = 0;
for(; i < 2; i++)
{
this.sys_on_key_buff[i] = 0L;

}
}
}
this.key_ctrl_move_flg = 0;
}

/// <summary>
/// Per-frame key update. The order matters: analog and tilt results form gameWork.key before
/// sys_key_ctrl is merged, and _key_make must run after _key_set so that triggers compare against
/// the previous frame.
/// </summary>
private void key_ctrl (){
int chg_idx;
long key_tmp;
this.shared_data.analog_gage_y = this.shared_data.analog_gage_y_w[0];
this.gameLibWork.menu_return[0] = (sbyte) (this.gameLibWork.menu_return[1] = (sbyte) 0);
this.gameLibWork.menu_end[0] = (sbyte) (this.gameLibWork.menu_end[1] = (sbyte) 0);
// Compares each soft label against fixed strings to set the menu_return or menu_end flag for that
// slot; onKeyEventBack reads these flags.
if(this.gameLibWork.soft_label[0] != null)
{
if(this.gameLibWork.soft_label[0] == "戻る" || this.gameLibWork.soft_label[0] == "やめる")
this.gameLibWork.menu_return[0] = (sbyte) 1;
if(this.gameLibWork.soft_label[0] == "終了")
this.gameLibWork.menu_end[0] = (sbyte) 1;
if(this.gameLibWork.soft_label[0] == "  返回  " || this.gameLibWork.soft_label[0] == "离开   ")
this.gameLibWork.menu_return[0] = (sbyte) 1;
if(this.gameLibWork.soft_label[0] == "结束 ")
this.gameLibWork.menu_end[0] = (sbyte) 1;
}
if(this.gameLibWork.soft_label[1] != null)
{
if(this.gameLibWork.soft_label[1] == "戻る")
this.gameLibWork.menu_return[1] = (sbyte) 1;
if(this.gameLibWork.soft_label[1] == "終了")
this.gameLibWork.menu_end[1] = (sbyte) 1;
if(this.gameLibWork.soft_label[1] == "  返回  ")
this.gameLibWork.menu_return[1] = (sbyte) 1;
if(this.gameLibWork.soft_label[1] == "结束 ")
this.gameLibWork.menu_end[1] = (sbyte) 1;
}
chg_idx = this.sys_key_buff_idx_chg();
if(this.chk_key_req_ana() == 0)
this.shared_data.analog_key_dir_flg = 0L;
this.sys_katamui_sensor_ctrl();
this.gameWork.key = this.shared_data.analog_key_dir_flg;
key_tmp = this.sys_key_ctrl(chg_idx);
// A result of -1 from sys_key_ctrl discards this frame's analog key, combined key and triggers.
if(key_tmp == -1L)
{
this.shared_data.analog_key_dir_flg = 0L;
this.gameWork.key = 0L;
this.gameWork.key_trg = 0L;
this.shared_data.joyTrg = 0L;
key_tmp = 0L;
}
this.gameWork.key |= key_tmp;
this._key_set(this.gameLibWork, this.gameWork.key);
this._key_make(this.gameLibWork);
this.gameWork.key_trg = this.shared_data.joyTrg;
if(this.shared_data.not_sel_cnt > 0)
this.shared_data.not_sel_cnt += -1;
// Any DEF_KEY_MOVE bit in joy drops old_key, so a dead-zone touch on the pad cannot replay a stale
// direction.
if((this.shared_data.joy & DEF_KEY_MOVE) != 0L)
this.old_key = 0L;
}

/// <summary>
/// Keeps the previous joy in joyKeyOld before it is replaced with the new mask.
/// </summary>
public void _key_set (gameSystem.GameLib app, long now_key){
this.shared_data.joyKeyOld = this.shared_data.joy;
this.shared_data.joy = now_key;
}

/// <summary>
/// Derives edge masks from joy: joyTrg holds bits that are new this frame, e.g. previous 1001 and
/// current 1100 give (1100 ^ 1001) &amp; 1100 = 0100. joyAdd ORs the current and previous masks,
/// and joyAddTrg is the new bits of joyAdd.
/// </summary>
public void _key_make (gameSystem.GameLib app){
long key;
key = this.shared_data.joy;
this.shared_data.joyTrg = (key ^ this.shared_data.joyOld) & key;
this.shared_data.joyAdd = key | this.shared_data.joyOld;
this.shared_data.joyAddTrg = (this.shared_data.joyAdd ^ this.shared_data.joyAddOld) & this.shared_data.joyAdd;
// Pending back and menu triggers are added once and then zeroed, so each queued event fires on
// exactly one frame.
this.shared_data.joyTrg = this.shared_data.joyTrg | this.backKeyTrg;
this.backKeyTrg = 0L;
this.shared_data.joyTrg = this.shared_data.joyTrg | this.menuKeyTrg;
this.menuKeyTrg = 0L;
// While a not_flip counter is nonzero, all masks are zeroed and joy_wait is set to 2, which masks
// two more frames after the counters clear.
if(this.shared_data.not_flip_cnt != 0 || this.shared_data.not_flip_cnt_w != 0)
{
this.shared_data.joyTrg = 0L;
this.shared_data.joy = 0L;
this.shared_data.joy_wait = 2L;
this.shared_data.joyAdd = 0L;
this.shared_data.joyAddTrg = 0L;
}
else if(this.shared_data.joy_wait > 0L)
{
this.shared_data.joy_wait += -1L;
this.shared_data.joyTrg = 0L;
this.shared_data.joy = 0L;
this.shared_data.joyAdd = 0L;
this.shared_data.joyAddTrg = 0L;
}
this.shared_data.joyAddOld = this.shared_data.joyAdd;
// joyOld stores the unmasked key, so a key held through a masked frame does not produce a trigger
// when the masking ends.
this.shared_data.joyOld = key;
}

/// <summary>
/// Queues a back trigger in priority order: soft slot 0 return, soft slot 1 return, an open dialog
/// or ret_sel_flg, a pending backKeyChk mask; failing those, for mode 0 with back enabled, it sets
/// game_end_flg and masks input for three frames.
/// </summary>
public void onKeyEventBack (int mode){
if(this.gameLibWork.menu_return[0] == 1)
this.backKeyTrg |= _KEY_DIR_SOFT1;
else if(this.gameLibWork.menu_return[1] == 1)
this.backKeyTrg |= 512L;
else if(this.shared_data.dialogFlg != 0 || this.gameLibWork.ret_sel_flg != 0)
this.backKeyTrg |= _KEY_DIR_SELECT;
else if(this.backKeyChk != 0L)
{
this.backKeyTrg |= this.backKeyChk;
this.backKeyChk = 0L;
}
else if(mode == 0 && this.gameLibWork.game_end_flg == 0 && this.back_enable_flg != 0)
{
this.gameLibWork.game_end_flg = 1;
this.shared_data.joy_wait = 3L;
}
}

/// <summary>
/// Moves a pending menuKeyChk mask into menuKeyTrg for the next _key_make.
/// </summary>
public void onKeyEventMenu (){
if(this.shared_data.menuKeyChk != 0L)
{
this.menuKeyTrg |= this.shared_data.menuKeyChk;
this.shared_data.menuKeyChk = 0L;
}
}

/// <summary>
/// Detects a flick for one of four analog keys (index key_idx - KEY_DIR_ANA_ALL). It returns -1 for
/// no flick, 0 or 2 for a horizontal flick and 1 or 3 for a vertical one, and sets flick_end_flg
/// when a tracked touch is released.
/// </summary>
public int flick_chk (int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht){
int flick_idx;
int tx;
int ty;
int lenx;
int leny;
int flick_sts;
flick_sts = -1;
flick_idx = key_idx - KEY_DIR_ANA_ALL;
this.flick_end_flg = 0;
// Any DEF_KEY_MOVE bit held in joy cancels tracking for this key.
if((this.shared_data.joy & DEF_KEY_MOVE) != 0L)
{
this.flick_start_x[flick_idx] = -1;
this.flick_start_y[flick_idx] = -1;
this.flick_time[flick_idx] = 0;
return -1;
}
if(this.touch_pos_x[0] != -1)
{
tx = this.touch_pos_x[0];
ty = this.touch_pos_y[0];
// A touch inside the start rectangle (x corrected by screen_ofx) records the start point on first
// contact and keeps flick_time at 1; a touch outside it counts up to 10, so only touches that
// leave the start area within 10 calls can flick.
if(tx - screen_ofx > st_x && tx - screen_ofx < st_x + st_wh && ty > st_y && ty < st_y + st_ht)
{
if(this.flick_time[flick_idx] == 0)
{
this.flick_start_x[flick_idx] = tx;
this.flick_start_y[flick_idx] = ty;
}
this.flick_time[flick_idx] = 1;
}
else if(this.flick_time[flick_idx] < 10)
this.flick_time[flick_idx]++;
}
else
{
if(this.flick_start_x[flick_idx] >= 0 && this.flick_time[flick_idx] < 10 && this.last_touch_pos_x[0] != -1)
{
lenx = this.flick_start_x[flick_idx] - this.last_touch_pos_x[0];
if(lenx < 0)
lenx *= -1;
leny = this.flick_start_y[flick_idx] - this.last_touch_pos_y[0];
if(leny < 0)
leny *= -1;
// The move must exceed KEY_DIR_8 on one axis and the larger axis decides the direction; for
// example, start (100, 200) and end (150, 205) give lenx 50 and leny 5, and a negative
// start-minus-end x selects 0, provided 50 exceeds KEY_DIR_8.
if(lenx > KEY_DIR_8 || leny > KEY_DIR_8)
{
if(lenx >= leny)
{
flick_sts = 2;
if(this.flick_start_x[flick_idx] - this.last_touch_pos_x[0] < 0)
flick_sts = 0;
}
else
{
flick_sts = 1;
if(this.flick_start_y[flick_idx] - this.last_touch_pos_y[0] < 0)
flick_sts = 3;
}
}
this.flick_end_flg = 1;
}
// Release always resets the start point and timer, whether or not a flick was detected.
this.flick_start_x[flick_idx] = -1;
this.flick_start_y[flick_idx] = -1;
this.flick_time[flick_idx] = 0;
}
return flick_sts;
}

/// <summary>
/// Resets every button, analog and pointer tracking table to the empty marker (-1 or 0) and clears
/// the key buffers, so later code treats all slots as unset.
/// </summary>
private void key_buf_clear (){
int i;
this.shared_data.analog_key_dir_flg = 0L;
this.shared_data.analog_key_dir_flg_old = 0L;
this.shared_data.analog_key_dir_idx_old = 0;
this.sys_key_old_cnt = 0L;
this.sys_key_old_cnt_w = 0L;
this.touch_ctrl_init();
this.sys_on_key_buff[0] = 0L;
this.sys_off_key_buff[0] = -1L;
this.sys_on_key_buff[1] = 0L;
this.sys_off_key_buff[1] = -1L;
this.last_sys_key_buff[0] = 0L;
this.last_sys_key_buff[1] = 0L;
this.sys_key_buff_idx = 0L;
i = 0;
for(; i < KEY_ALL_WORK_IDX; i++)
{
int j = 0;
for(; j < 8; j++)
{
this.sys_button_key[i, j] = -1L;

}
this.sys_key_ana[i, 0] = 0;
this.sys_key_ana[i, 1] = 0;
j = 0;
for(; j < 3; j++)
{
int k = 0;
for(; k < 2; k++)
{
this.sys_button_set_move[i, j, k] = -1;
}
}
this.sys_key_proc[i] = 0;
this.sys_key_draw_proc[i] = 0;
this.sys_button_set_idx[i] = -1;
this.sys_button_key[i, KEY_DIR_0] = -1L;
}
i = 0;
for(; i < 3; i++)
{
this.old_mv_x[i] = -1;
this.old_mv_y[i] = -1;
this.old_mv_x2[i] = -1;
this.old_mv_y2[i] = -1;
}
}

/// <summary>
/// Allocates the 10 by 10 cursor table; check_key_dim_tbl must be allocated before any dim_key
/// cursor code indexes it.
/// </summary>
private void dim_key_work_init (){
int i;
i = 0;
for(; i < 10; i++)
{
this.check_key_dim_tbl[i] = new int[10];
}
}

private void dim_key_work_free (){
int i;
i = 0;
for(; i < 10; i++)
{
this.check_key_dim_tbl[i] = null;
}
}

private void dim_key_reset (){
this.sys_key_flg = this.sys_key_wait = 0;
this.sys_menu_csr_add_x = this.sys_menu_csr_add_y = 0;
this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_y_old = 0;
}

/// <summary>
/// Resets cursor search bounds to 9999 and -1, clears cursor selection and add values, and sets the
/// icade button numbers to -1.
/// </summary>
private void check_dim_key_init (){
this.check_key_dim_sx = this.check_key_dim_sy = 0;
this.check_key_dim_min_x = 9999;
this.check_key_dim_min_y = 9999;
this.check_key_dim_min_idx = -1;
this.sys_menu_csr_select = 0;
this.sys_menu_csr_add_x = 0;
this.sys_menu_csr_add_y = 0;
this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_y_old = 0;
this.check_dim_key_csr_init();
this.dim_key_flg = 0;
this.icade_btn_num = this.icade_btn_num_trg = -1;
this.icade_cur_snd_ok = 1;
this.icade_cur_loop_typ = 0;
}

private void check_dim_key_csr_init (){
this.check_dim_key_csr_x = this.check_dim_key_csr_y = 0;
this.check_dim_key_csr_num = -1;
this.check_dim_key_csr_num_chg_wait = 0;
}

private void check_dem_key_csr_pos_set (int num, int wait){
this.check_dim_key_csr_num = num;
this.check_dim_key_csr_num_chg_wait = wait;
}

/// <summary>
/// Reads the button index stored at the cursor cell and returns that button's KEY_DIR_0 column.
/// </summary>
private int check_dim_csr_idx (){
int num;
num = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
num = (int) this.sys_button_key[num, KEY_DIR_0];
return num;
}

/// <summary>
/// Per-frame handler for the grid cursor and for the key-style buttons. sys_key_flg runs in stages:
/// 1 means a new press that is handled once and becomes 2, and 3 returns to 0. It also confirms or
/// cancels a selection and adds the resulting bits to joy, joyTrg and joyAdd.
/// </summary>
private void dim_key_move_ctrl (){
int on_flg;
int idx;
int type;
long key;
on_flg = this.dim_key_flg;
this.icade_opt_chg_btn = -1;
this.icade_page_over = 0;
this.icade_joy_mem = 0L;
// With tag bit 4096 and a new press of button number 4 or higher, the cell's KEY_DIR_0 value is
// recorded as the option change and the press is consumed.
if((this.tag_typ_flg & 4096) != 0 && this.sys_key_flg == 1 && this.icade_btn_num >= 4)
{
idx = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
if(idx != -1)
{
int subidx = (int) this.sys_button_key[idx, KEY_DIR_1];
if(subidx == KEY_DIR_0)
{
type = (int) this.sys_button_key[idx, KEY_DIR_0];
this.icade_opt_chg_num = type;
this.icade_opt_chg_btn = this.icade_btn_num;
this.sys_key_flg = 0;
}
}
}
// Select state 1 confirms: the chosen cell is sent to sys_key_chk with mode 1 when dim_key_flg is
// set, otherwise the icade button's key is used. State 2 then holds until a negative value cancels
// through sys_key_chk mode 2 with the stored index.
if(this.sys_menu_csr_select == 1)
{
this.sys_key_flg = 0;
this.sys_menu_csr_select = 2;
if(on_flg != 0)
{
this.sys_menu_csr_select_idx = idx = this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
this.sys_key_chk((int) this.sys_button_key[idx, 0], (int) this.sys_button_key[idx, 1], 1);
}
else
{
key = this.icade_joy_data_get(this.icade_btn_num);
if(this.icade_btn_on_cnt > 0)
this.shared_data.joyTrg |= key;
this.icade_joy_mem |= key;
}
this.sys_menu_csr_add_x = this.sys_menu_csr_add_y = 0;
}
else if(this.sys_menu_csr_select < 0)
{
this.sys_key_flg = 0;
this.sys_menu_csr_select = 0;
if(on_flg != 0)
this.sys_key_chk((int) this.sys_button_key[this.sys_menu_csr_select_idx, 0], (int) this.sys_button_key[this.sys_menu_csr_select_idx, 1], 2);
this.sys_menu_csr_add_x = this.sys_menu_csr_add_y = 0;
}
if(this.sys_key_flg == 1)
{
this.sys_move_key_timer = 0;
this.sys_key_flg = 2;
key = this.icade_joy_data_get(this.icade_btn_num);
// Tag bits 8192, 16384, 32768 and 65536 remove key bits 64, 128, 8 and 1 respectively (-65 is the
// complement of 64, and so on).
if((this.tag_typ_flg & 8192) != 0)
key &= -65L;
if((this.tag_typ_flg & 16384) != 0)
key &= -129L;
if((this.tag_typ_flg & 32768) != 0)
key &= -9L;
if((this.tag_typ_flg & 65536) != 0)
key &= -2L;
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
this.btntrg_tag_typ_set();
if(this.code_escape_on)
this.onKeyEventBack(1);
if(this.code_menu_on)
this.onKeyEventMenu();
}
key = this.icade_joy_data_get(KEY_DIR_0);
key |= this.dim_key_tag_dir_btn_get(1920);
if((this.tag_typ_flg & 8192) != 0)
key &= -65L;
if((this.tag_typ_flg & 16384) != 0)
key &= -129L;
if((this.tag_typ_flg & 32768) != 0)
key &= -9L;
if((this.tag_typ_flg & 65536) != 0)
key &= -2L;
this.shared_data.joy |= key;
this.shared_data.joyAdd |= key;
this.icade_joy_mem |= key;
if(this.sys_key_flg != 0)
{
// The cursor moves when the timer is 0, which is the frame of a new press, and again when it
// reaches KEY_DIR_0; a repeat resets it to 4 and replays the saved step, so later repeats come
// every KEY_DIR_0 - 4 frames.
if(this.sys_move_key_timer == 0 || this.sys_move_key_timer >= KEY_DIR_0)
{
if(this.sys_move_key_timer >= KEY_DIR_0)
{
this.sys_move_key_timer = 4;
this.sys_menu_csr_add_x = this.sys_menu_csr_add_x_old;
this.sys_menu_csr_add_y = this.sys_menu_csr_add_y_old;
this.btntrg_tag_typ_set();
}
else
{
this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_x;
this.sys_menu_csr_add_y_old = this.sys_menu_csr_add_y;
}
this.dim_key_csr_move(this.sys_menu_csr_add_x, this.sys_menu_csr_add_y);
this.sys_menu_csr_add_x = this.sys_menu_csr_add_y = 0;
}
}
if(this.sys_key_flg == 3)
this.sys_key_flg = 0;
if(this.sys_key_flg == 0 && this.sys_key_wait > 0)
this.sys_key_wait--;
this.sys_move_key_timer++;
// dim_key_flg and tag_typ_flg are cleared at the end of every call, so they must be set again each
// frame before this runs.
this.dim_key_flg = 0;
this.tag_typ_flg = 0;
this.icade_cur_snd_ok = 1;
this.icade_cur_loop_typ = 0;
this.icase_joy_act_clr();
// icade_btn_on_cnt becomes 99999 on any frame that produced keys; other positive values drop by
// one per frame.
if(this.icade_joy_mem != 0L)
this.icade_btn_on_cnt = 99999;
else if(this.icade_btn_on_cnt > 0 && this.icade_btn_on_cnt != 99999)
this.icade_btn_on_cnt--;
}

/// <summary>
/// Maps the pending cursor step to a type (x &lt; 0 gives 3, x &gt; 0 gives 1, y &lt; 0 gives 0, y
/// &gt; 0 gives 2, with x taking precedence). It then adds the tag-selected button keys for that
/// type as triggers.
/// </summary>
private void btntrg_tag_typ_set (){
long key;
int type;
type = -1;
if(this.sys_menu_csr_add_x < 0)
type = 3;
else if(this.sys_menu_csr_add_x > 0)
type = 1;
else if(this.sys_menu_csr_add_y < 0)
type = 0;
else if(this.sys_menu_csr_add_y > 0)
type = 2;
if((this.tag_typ_flg & 2048) != 0)
{
if(type == 3 || type == 1 || type == 0 || type == 2)
{
this.icade_btn_num_trg = type;
}
}
if((this.tag_typ_flg & 128) != 0 && type == 0)
{
key = this.dim_key_tag_dir_btn_get(128);
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
}
else if((this.tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && type == 2)
{
key = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
}
if((this.tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && type == 3)
{
key = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
}
else if((this.tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && type == 1)
{
key = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
}
}

/// <summary>
/// Moves the grid cursor by (addx, addy) over a table of check_key_dim_y rows; nothing happens with
/// no rows or a zero step.
/// </summary>
private void dim_key_csr_move (int addx, int addy){
int over_x;
int over_y;
int snd_ok;
int picx;
int picy;
long key;
if(this.check_key_dim_y > 0)
{
if(addx != 0 || addy != 0)
{
picx = this.check_dim_key_csr_x;
picy = this.check_dim_key_csr_y;
this.check_dim_key_csr_x += addx;
this.check_dim_key_csr_y += addy;
// Rows wrap from below to the last row but reset to 0 past the end; columns wrap modulo 10, so
// column 9 plus 1 becomes 0.
while(this.check_dim_key_csr_y < 0)
this.check_dim_key_csr_y += this.check_key_dim_y;
while(this.check_dim_key_csr_y >= this.check_key_dim_y)
this.check_dim_key_csr_y = 0;
while(this.check_dim_key_csr_x < 0)
this.check_dim_key_csr_x += 10;
while(this.check_dim_key_csr_x >= 10)
this.check_dim_key_csr_x -= 10;
over_x = over_y = 0;
// Empty cells (-1) are skipped: a rightward move wraps to column 0, a leftward move (or any move
// when icade_cur_loop_typ is 0) steps left, and loop type 1 also adjusts the row. The loop stops
// if the column drops below 0, and that column is then clamped to 0.
while(this.check_dim_key_csr_x >= 0 && this.check_dim_key_csr_y >= 0 && this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y] == -1)
{
if(addx > 0)
{
this.check_dim_key_csr_x = 0;
over_x = 1;
}
else if(addx < 0 || this.icade_cur_loop_typ == 0)
{
this.check_dim_key_csr_x--;
over_x = -1;
}
if(this.icade_cur_loop_typ == 1)
{
if(addy > 0)
{
this.check_dim_key_csr_y = 0;
over_y = 1;
}
else if(addy < 0)
{
this.check_dim_key_csr_y--;
over_y = -1;
}
}
}
if(this.check_dim_key_csr_x < 0)
this.check_dim_key_csr_x = 0;
if(this.check_dim_key_csr_y < 0)
this.check_dim_key_csr_y = 0;
snd_ok = this.icade_cur_snd_ok;
// When skipping wrapped past the grid edge and the matching tag bit is set, a page-over key (64,
// 128, 8 or 1) is triggered, the position is recorded and the cursor sound is suppressed.
if(over_x != 0 || over_y != 0)
{
key = 0L;
if(over_x > 0 && (this.tag_typ_flg & 8192) != 0)
key |= 64L;
else if(over_x < 0 && (this.tag_typ_flg & 16384) != 0)
key |= 128L;
if(over_y > 0 && (this.tag_typ_flg & 32768) != 0)
key |= 8L;
else if(over_y < 0 && (this.tag_typ_flg & 65536) != 0)
key |= 1L;
if(key != 0L)
{
this.shared_data.joyTrg |= key;
this.shared_data.joyAddTrg |= key;
this.icade_joy_mem |= key;
this.icade_page_over = 1;
this.icade_page_over_x = this.check_dim_key_csr_x;
this.icade_page_over_y = this.check_dim_key_csr_y;
snd_ok = 0;
}
}
// icade_csr_move_num_set is called only when the cell actually changed and dim_key_flg is set.
if(picx != this.check_dim_key_csr_x || picy != this.check_dim_key_csr_y)
{
if(this.dim_key_flg != 0)
this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, snd_ok);
}
}
}
}
}
