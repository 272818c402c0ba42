/*
 * Reads a message string one character at a time. Plain characters gather in put_str and are drawn
 * through code_string_draw. A '%' followed by a letter is a control code: it either changes how
 * text is drawn (color, deco, centering, font, pen position) or changes state on app (flags,
 * variables, items, msg_jmp requests, worp targets, efe calls, view layouts and queued move paths
 * for characters). The put_cnt argument picks the mode. 65534 runs the state-changing codes and
 * draws nothing. 65535 runs them and draws every character. Smaller values draw only that many
 * visible characters and skip most state changes. Number arguments are read through str_num_get
 * and msg_cmd_get, which the code relies on to advance app.str_num_idx, so each case puts idx back
 * to one before that index and the loop's increment lands on the next unread character.
 */
using System;
using System.Text;
public partial class gameSystem{
    /// <summary>
    /// Item ids are built as item_base_tbl[group] + index, so group 1 index 5 gives 75 and group 3
    /// index 10 gives 261. %i, %I, the IEQ/IDE/ISE conditions of %j and the EQU_SET command of %c
    /// all build ids this way. The condition codes also use 302 to decide which scr_flg block holds
    /// the count.
    /// </summary>
    int[] item_base_tbl = { 0, 70, 190, 251, 302 };	// first item id of each group: tools, weapons, armour, key items, end
    /// <summary>
    /// Read by %t only when the map_escape_tbl row for scr_hensu[260] has 9999 in its first column.
    /// That row's second and third columns give a start index and an entry count here, and the
    /// entry whose value plus one equals scr_hensu[268] (stored by the ESCNUM command) is the one
    /// chosen.
    /// </summary>
    int[] map_escape_ex_idx_tbl = { };
    /// <summary>
    /// Rows are read with the same index as the map_escape_ex_idx_tbl entry that matched: map, x
    /// and y in tiles, then a new name number, or a negative value to keep the current one.
    /// </summary>
    short[][] map_escape_ex_tbl = { };
    // By map name number (scr_hensu[260]: 0 none, 1 the field, 2 the town): where an escape leads, map, x, y (tiles) and the new name number (-1 keeps it); 9999 in the first column points into map_escape_ex_tbl.
    short[][] map_escape_tbl = {
        new short[] { 0, 20, 11, -1 },
        new short[] { 0, 20, 11, -1 },
        new short[] { 0, 20, 11, 1 },
    };
//文字コード列に従った文字描画
       int _code_drawString(gameSystem.GameLib app,String menustr,int start,int len
                            ,int x,int y
                            ,int put_flg
                            ,int put_cnt){
        // menustr is the coded text and start the first index read. len caps the loop steps (0 is
        // replaced below), and x and y are the pen position. put_flg packs centering, starting
        // color and an immediate-draw bit, and put_cnt sets the mode and visible-character limit.
        // The method returns 1 if an %E, %e or %T code was met, -1 if reading ran to the end of
        // the string, and 0 if len or put_cnt stopped it earlier.
        int idx, cnt, keta, work;
        char code, sub_code;
        int base_x, num1 = 0, num2 = 0, num3 = 0, num4 = 0, num5 = 0, num6 = 0, num7 = 0;
        int str_len, color_cod, ret_flg;
        string put_str;
        int center_flg, deco;
        char next_c;
        int j, k, l, chr, view_no, map_no, chr_no, pos_x, pos_y, pos_cnt, act_flg, loop_flg, slot, muki;
        bool pos_loop, search;
        // char_cnt counts only characters added to put_str; control codes and newlines do not
        // count, so put_cnt limits visible text rather than how far idx moves.
        int char_cnt = 0;
        int y_ofs = 0;
        int clr_mask = 32768;
        string ps;
        // One builder serves every append to put_str; each use clears it with Length = 0 so the
        // next append starts empty.
        StringBuilder sb = new StringBuilder();

        // A len of 0 is replaced by SYS_KEY_BUTTON_OFF as the loop cap. cnt rises once per loop
        // step, so a control code uses up one step of this cap just as a visible character does,
        // however many characters its argument spans.
        if (len == 0) {
            len = SYS_KEY_BUTTON_OFF;
        }
        ret_flg = 0;
        // base_x keeps the starting x so that each newline returns the pen to it.
        base_x = x;
        deco = 0;
        // put_flg packs three fields: bits 0-7 are the centering flag, bits 8-11 the starting
        // color and bit 15 the immediate-draw bit. For example 33281 (0x8201) gives center_flg 1,
        // color_cod 2 and put_flg 32768; the mask two lines down drops every other bit.
        center_flg = put_flg & 255;
        color_cod = (put_flg & 3840) >> 8;
        put_flg &= 32768;
        put_str = String.Empty;
        keta = 0;
        // The start moves left by half the width of all of menustr, measured from index 0 whatever
        // start is, and only when both the immediate-draw bit and a centering flag are present. %G
        // and %C place centered text around x 480 on their own.
        if (put_flg > 0 && center_flg != 0) {
            x -= get_str_width(menustr) >> 1;
        }
        str_len = menustr.Length;
        ps = menustr;
        idx = start;
        // idx walks menustr while cnt counts loop steps. A case that reads an argument list sets
        // idx to the last character it used, and the for increment then steps past it, so a whole
        // control code costs one step.
        for (cnt = 0; idx < str_len && cnt < len; idx++, cnt++) {
            code = ps[idx];
            switch (code) {
            // A newline draws the pending run at the current pen unless the mode is 65534, where
            // the run is simply dropped. The pen then drops by one font height and returns to
            // base_x.
            case '\n':
                if (put_cnt != 65534 && put_str.Length > 0) {
                    code_string_draw(app, put_str, x, y, color_cod, center_flg, deco);
                }
                y += app.fontHeight;
                x = base_x;
                put_str = String.Empty;
                break;
            case '%':
                // A '%' reads the next character as the code letter. If the character after the
                // letter is a digit, num1 becomes that character minus KEY_DIR_SHARP, otherwise 0;
                // %W, %w, %C and %B use this single digit as their argument. idx is then left on
                // the character after the letter, which is the first argument character or the '('
                // of a list.
                code = ps[++idx];
                if (ps.Length > idx + 1 && ps[idx + 1] >= '0' && ps[idx + 1] <= '9') {
                    num1 = ps[idx + 1] - KEY_DIR_SHARP;
                } else {
                    num1 = 0;
                }
                idx++;
                switch (code) {
                // %@ records a position in uin_posi: x is the pen plus the width of text still
                // pending. Each row holds two x,y pairs, so uin_cnt 3 writes uin_posi[1][2] and
                // [3]. When the count is even and its row equals sel_idx, deco becomes 2 for the
                // text that follows. Below 65534, put_cnt is raised to 990 and scr_msg_put_cnt
                // jumps to its maximum, so text after the marker is not held back by the old
                // limit.
                case '@':
                    if (put_cnt != 65534) {
                        y_ofs = 0;
                        int uin_pos = (app.uin_cnt & 1) * 2;
                        app.uin_posi[app.uin_cnt / 2][uin_pos] = (short)(get_str_width(put_str) + x);
                        app.uin_posi[app.uin_cnt / 2][uin_pos + 1] = (short)y;
                        if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2) {
                            deco = 2;
                        }
                        app.uin_cnt++;
                        if (put_cnt < 65535) {
                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            put_cnt = 990;
                        }
                    }
                    // %@ takes no argument, so idx steps back onto the letter and the loop
                    // increment moves to the character right after it.
                    idx--;
                    break;
                // %~ skips the three characters after the letter without using them.
                case '~':
                    idx += 2;
                    break;
                // Flag codes: %D(n) sets scr_flg[n] to 0, %U(n) sets it to 1, %F(n,v) sets it to v
                // and %f(n,v) adds v to the current value, so %f(40,2) with scr_flg[40] at 3
                // stores 5. The arguments are always parsed so idx advances. The flag changes only
                // when put_cnt is 65534 or above and the bit for the current mes_flg_cnt is clear.
                case 'D':
                case 'F':
                case 'U':
                case 'f':
                    app.str_num_idx = idx + 1;
                    num2 = 0;
                    if (code != 'F' && code != 'f') {
                        num1 = str_num_get(app, menustr, app.str_num_idx, ")");
                    } else {
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                    }
                    idx = app.str_num_idx - 1;
                    if (put_cnt >= 65534 && (app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0) {
                        if (code == 'U') {
                            num2 = 1;
                        } else if (code == 'f') {
                            num2 += app.scr_flg[num1];
                        }
                        // The bit is set and the counter moved only after a change, so the n-th
                        // flag code applied maps to bit n. If the counter is later reset while the
                        // bits are kept, a replayed message finds the bit set and leaves the flag
                        // alone; this matters most for %f, whose add would otherwise repeat.
                        scr_flg_set(app, num1, num2);
                        app.chrMakChk = true;
                        app.mes_flg_bit |= 1 << (app.mes_flg_cnt & KEY_DIR_19);
                        app.mes_flg_cnt++;
                    }
                    break;
                // %H(n,v) stores v in scr_hensu[n] and %A(n,v) adds v to it, so %A(300,-2) on a
                // value of 10 stores 8. Both go through scr_hensu_set and share the guard pair
                // mes_hen_bit/mes_hen_cnt, which works like the flag guard above.
                case 'A':
                case 'H':
                    app.str_num_idx = idx + 1;
                    num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                    num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                    idx = app.str_num_idx - 1;
                    if (put_cnt >= 65534 && (app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0) {
                        if (code == 'A') {
                            num2 += app.scr_hensu[num1];
                        }
                        scr_hensu_set(app, num1, num2);
                        app.chrMakChk = true;
                        app.mes_hen_bit |= 1 << (app.mes_hen_cnt & KEY_DIR_19);
                        app.mes_hen_cnt++;
                    }
                    break;
                // %W<d> appends the number held in code_put_work[d], formatted by NumKeta with
                // keta, which this method leaves at 0.
                case 'W':
                    sb.Append(put_str);
                    sb.Append(NumKeta(app, app.code_put_work[num1], keta));
                    put_str = sb.ToString();
                    sb.Length = 0;
                    break;
                // %w<d> appends text from code_put_work_str. Digits 2 and 3 pick slots 0 and 1 and
                // leave x alone. Digits 0 and 1 pick the same slots but move x left by half the
                // width of all pending text, so %w2 inserts slot 0 unshifted while %w0 inserts it
                // and shifts. When scr_hensu[318] is nonzero and drawing is on, the icon
                // item_col_idx2 is drawn just left of the pen, the color switches to item_col_idx
                // and x moves right by KEY_DIR_31.
                case 'w':
                    work = 0;
                    if (num1 >= 2) {
                        num1 -= 2;
                        work = 1;
                    }
                    sb.Append(put_str);
                    sb.Append(StrKeta(app, app.code_put_work_str[num1], keta));
                    put_str = sb.ToString();
                    sb.Length = 0;
                    if (work == 0) {
                        x -= get_str_width(put_str) >> 1;
                    }
                    if (app.scr_hensu[318] != 0 && put_cnt != 65534) {
                        draw_ptn(app, app.item_col_idx2, x - 8, y + y_ofs - KEY_DIR_13 + 10);
                        color_cod = app.item_col_idx;
                        x += KEY_DIR_31;
                    }
                    break;
                // %C<d> changes color. When drawing is on, the immediate bit is clear and text is
                // pending, that text is drawn first in the old color, because a run is drawn with
                // one color. With centering on, the run starts at 480 minus half of cur_msg_len,
                // cur_msg_len resets and centering ends, so later runs continue from its end. If
                // nothing is drawn now but centering is on, the same start x is set and centering
                // ends.
                case 'C':
                    if (put_cnt != 65534 && put_flg == 0 && put_str.Length > 0) {
                        if (center_flg != 0) {
                            x = 480 - app.cur_msg_len / 2;
                            if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                                x = 480 - app.cur_msg_len / 2;
                            }
                            app.cur_msg_len = 0;
                            center_flg = 0;
                        }
                        code_string_draw(app, put_str, x, y + y_ofs, color_cod, center_flg, deco);
                        x += get_str_width(put_str);
                        put_str = String.Empty;
                    } else if (center_flg != 0) {
                        center_flg = 0;
                        x = 480 - app.cur_msg_len / 2;
                        if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                            x = 480 - app.cur_msg_len / 2;
                        }
                        app.cur_msg_len = 0;
                    }
                    if (num1 == 7) {
                        if (app.scr_hensu[318] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1) {
                            draw_ptn(app, app.item_col_idx2, x - 8, y + y_ofs - KEY_DIR_3 + 10);
                            x += KEY_DIR_31;
                        }
                        color_cod = app.item_col_idx;
                    } else {
                        color_cod = num1;
                    }
                    put_flg = 32768;
                    break;
                // %G starts a centered block: the pen goes to x 480, put_flg is cleared and
                // center_flg is set. The per-character draw after the switch is then skipped, and
                // text gathers until %C, a newline or the end of the string draws it. Below 65534,
                // scr_msg_put_cnt is set to its maximum.
                case 'G':
                    x = 480;
                    if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2) {
                        x = 480;
                    }
                    put_flg = 0;
                    center_flg = 1;
                    app.cur_center_flg = 1;
                    if (put_cnt < 65534) {
                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                    }
                    break;
                // %B<d> changes deco the way %C changes color. Pending text is drawn first with
                // the old deco and the pen moves past it. deco then takes the digit, and immediate
                // drawing is switched on.
                case 'B':
                    if (put_cnt != 65534 && put_flg == 0 && put_str.Length > 0) {
                        code_string_draw(app, put_str, x, y + y_ofs, color_cod, center_flg, deco);
                        x += get_str_width(put_str);
                        put_str = String.Empty;
                    }
                    deco = num1;
                    put_flg = 32768;
                    break;
                // %K(n) adds n to scr_hensu[255], clamped to 0..9999, so 9990 plus 20 stores 9999.
                // A negative n also adds its absolute value to the value sint_add keeps at 1007,
                // capped at 99999999. Once mes_medal_flg is set, later %K codes change nothing
                // while it stays set.
                case 'K':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && app.mes_medal_flg == 0) {
                            app.scr_hensu[255] += (short)num1;
                            if (app.scr_hensu[255] >= 9999) {
                                app.scr_hensu[255] = 9999;
                            } else if (app.scr_hensu[255] < 0) {
                                app.scr_hensu[255] = 0;
                            }
                            if (num1 < 0) {
                                sint_add(app, app.scr_hensu, 1007, num1 * -1);
                                if (sint_get(app, app.scr_hensu, 1007) > 99999999) {
                                    sint_set(app, app.scr_hensu, 1007, 99999999);
                                }
                            }
                            app.mes_medal_flg = 1;
                        }
                    }
                    break;
                // %h<d><dd> calls bup_set with the two-digit number for the slot given by the
                // first digit. A slot digit above 3 also sets tere_type and is reduced by 4, so
                // %h512 means slot 1, number 12, tere_type 1. face_type and mouth_type reset to 0
                // even in drawing passes. When the slot is not 3 and bupOldNum already holds that
                // number, 513 is ORed into cptDrw instead of calling bup_set again.
                case 'h':
                    app.face_type = 0;
                    app.mouth_type = 0;
                    app.tere_type = 0;
                    if (put_cnt >= 65534) {
                        num1 = int.Parse(menustr.Substring(idx, 1));
                        num2 = int.Parse(menustr.Substring(idx + 1, 2));
                        if (num1 > 3) {
                            app.tere_type = 1;
                            num1 -= 4;
                        }
                        if (num1 == 3 || app.bupOldNum[num1] != num2) {
                            bup_set(app, num2, num1);
                        } else {
                            app.cptDrw |= 513;
                        }
                    }
                    idx += 2;
                    break;
                // %l extends %h with two more two-digit fields for face_type and mouth_type, seven
                // digits in all: %l1120304 means slot 1, number 12, face 3, mouth 4. Unlike %h,
                // the types are reset and reloaded only in command modes. idx += 6 leaves idx on
                // the last digit.
                case 'l':
                    if (put_cnt >= 65534) {
                        app.face_type = 0;
                        app.mouth_type = 0;
                        app.tere_type = 0;
                        num1 = int.Parse(menustr.Substring(idx, 1));
                        num2 = int.Parse(menustr.Substring(idx + 1, 2));
                        app.face_type = (sbyte)int.Parse(menustr.Substring(idx + 3, 2));
                        app.mouth_type = (sbyte)int.Parse(menustr.Substring(idx + 5, 2));
                        if (num1 > 3) {
                            app.tere_type = 1;
                            num1 -= 4;
                        }
                        if (num1 == 3 || app.bupOldNum[num1] != num2) {
                            bup_set(app, num2, num1);
                        } else {
                            app.cptDrw |= 513;
                        }
                    }
                    idx += 6;
                    break;
                // %E sets the return value to 1 whatever else happens. While efe_draw_flg is 0 it
                // reads five values, either as a list %E(a,b,c,d,e) or as nine fixed digits split
                // 1,2,2,2,2, and passes them to efe_set. The list's first two values land in num2
                // and num1 but are passed back in list order.
                case 'E':
                    ret_flg = 1;
                    next_c = ps[idx];
                    if (app.efe_draw_flg == 0) {
                        if (next_c == '(') {
                            app.str_num_idx = idx + 1;
                            num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            idx = app.str_num_idx - 1;
                            if (put_cnt >= 65534) {
                                efe_set(app, num2, num1, num3, num4, num5);
                            }
                        } else {
                            if (put_cnt >= 65534) {
                                num1 = int.Parse(menustr.Substring(idx, 1));
                                efe_set(app, num1, int.Parse(menustr.Substring(idx + 1, 2)), int.Parse(menustr.Substring(idx + 3, 2)), int.Parse(menustr.Substring(idx + 5, 2)), int.Parse(menustr.Substring(idx + 7, 2)));
                            }
                            idx += 8;
                        }
                        // After efe_set, an efe_draw_next_bg of 99 becomes 0 and one of 9 takes
                        // the value in scr_hensu[1090]; other values stay.
                        if (put_cnt >= 65534) {
                            if (app.efe_draw_next_bg == 99) {
                                app.efe_draw_next_bg = 0;
                            } else if (app.efe_draw_next_bg == 9) {
                                app.efe_draw_next_bg = app.scr_hensu[1090];
                            }
                        }
                    } else {
                        // When efe_draw_flg is nonzero, each command-mode pass calls disp_efe_ctrl
                        // until bit 128 of efe_draw_flg appears. If that bit comes up during this
                        // pass and efe_draw_key_wait is nonzero, the key wait becomes 2. The
                        // arguments are then read past unused so idx ends after them.
                        if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0) {
                            disp_efe_ctrl(app);
                            if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0) {
                                app.efe_draw_key_wait = 2;
                            }
                        }
                        if (next_c == '(') {
                            app.str_num_idx = idx + 1;
                            str_num_get(app, menustr, app.str_num_idx, ")");
                            idx = app.str_num_idx - 1;
                        } else {
                            idx += 8;
                        }
                    }
                    break;
                // %M<d><dd> calls scr_snd_req with the digit and the two-digit number. Digit 0
                // goes through the scr_bgm_req_flg guard and any other digit through
                // scr_snd_req_flg, so at most one request of each kind goes out while those flags
                // stay set. %M012 asks for kind 0, number 12.
                case 'M':
                    if (put_cnt >= 65534) {
                        num1 = int.Parse(menustr.Substring(idx, 1));
                        num2 = int.Parse(menustr.Substring(idx + 1, 2));
                        if (num1 == 0) {
                            if (app.scr_bgm_req_flg == 0) {
                                scr_snd_req(app, num1, num2);
                                app.scr_bgm_req_flg = 1;
                            }
                        } else if (app.scr_snd_req_flg == 0) {
                            scr_snd_req(app, num1, num2);
                            app.scr_snd_req_flg = 1;
                        }
                    }
                    idx += 2;
                    break;
                // %N<dd> acts only when the code differs from name_win_cod. Code 99 sets
                // bup_active_num to -1. Other codes become name_win_idx, and bup_active_num takes
                // the code when it is below 10, else KEY_DIR_1; %N05 gives 5 to both, and %N12
                // gives 12 and KEY_DIR_1.
                case 'N':
                    if (put_cnt >= 65534) {
                        num1 = int.Parse(menustr.Substring(idx, 2));
                        if (app.name_win_cod != num1) {
                            app.name_win_cod = (sbyte)num1;
                            if (app.name_win_cod != 99) {
                                app.name_win_idx = app.name_win_cod;
                                if (app.name_win_cod < 10) {
                                    app.bup_active_num = app.name_win_cod;
                                } else {
                                    app.bup_active_num = KEY_DIR_1;
                                }
                            } else {
                                app.bup_active_num = -1;
                            }
                        }
                    }
                    idx++;
                    break;
                // %i(group,index[,count]) builds the id item_base_tbl[group] + index. It stores
                // the icon in item_col_idx2, the color 10 + group in item_col_idx and the count in
                // item_chk_cnt; the count is 1 when str_end_cod is already ')'. The result of
                // item_chk with mode 1 goes into scr_flg[1]. %i(1,5) gives id 75 and color 11. The
                // short form %i<dd> takes a raw two-digit id and sets neither icon nor color.
                case 'i':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num2 = 1;
                        if (app.str_end_cod != ')') {
                            num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.item_set_flg & (1 << app.item_set_cnt)) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[num3] + num1);
                            app.item_col_idx = 10 + num3;
                            app.item_chk_cnt = num2;
                            app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[num3] + num1, 1);
                            app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_19);
                            app.item_set_cnt++;
                        }
                    } else {
                        if (put_cnt >= 65534 && (app.item_set_flg & (1 << app.item_set_cnt)) == 0) {
                            num1 = int.Parse(menustr.Substring(idx, 2));
                            app.scr_flg[1] = (sbyte)item_chk(app, num1, 1);
                            app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_19);
                            app.item_set_cnt++;
                        }
                        idx++;
                    }
                    break;
                case 'I':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num2 = 1;
                        if (app.str_end_cod != ')') {
                            num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.item_clr_flg & (1 << app.item_clr_cnt)) == 0) {
                            app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[num3] + num1);
                            app.item_col_idx = 10 + num3;
                            app.item_chk_cnt = num2;
                            app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[num3] + num1, 0);
                            app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_19);
                            app.item_clr_cnt++;
                        }
                    } else {
                        if (put_cnt >= 65534) {
                            num1 = int.Parse(menustr.Substring(idx, 2));
                            if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0) {
                                app.scr_flg[1] = (sbyte)item_chk(app, num1, 0);
                                app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_19);
                                app.item_clr_cnt++;
                            }
                        }
                        idx++;
                    }
                    break;
                // %j chooses a conditional target. Conditions are read by msg_cmd_get up to ':',
                // optionally joined by '&'. Each condition that does not hold sets num1 to 1, so
                // once the ':' is reached, num1 is 0 only when every condition held. num2 switches
                // from 0 (conditions) to 1 (targets).
                case 'j':
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = '\0';
                    num7 = num6 = num1 = num2 = 0;
                    // The choice is made only in command modes and while msg_if_jyoken is -1;
                    // otherwise the whole list is skipped up to ')'.
                    if (put_cnt >= 65534 && app.msg_if_jyoken == -1) {
                        app.msg_if_jmp_cnt = 0;
                        while (app.str_end_cod != ')') {
                            if (num2 == 0) {
                                msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                if (app.msg_num_cnt > 0) {
                                    // FON needs bit 0 of the flag set and FOF needs it clear. FEQ
                                    // needs equality, FDE a value at least the operand and FSE a
                                    // value at most the operand. The H codes run hen_calc_chk
                                    // first: HEQ and HNE compare through hensu_chk_data_get, HDE
                                    // and HSE compare scr_hensu directly, and HBIT tests a bit
                                    // read with the third operand plus one.
                                    if (app.msg_cmd_str == "FON") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) == 0) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FOF") {
                                        if ((app.scr_flg[app.msg_num[0]] & 1) != 0) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FEQ") {
                                        if (app.scr_flg[app.msg_num[0]] != app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FDE") {
                                        if (app.scr_flg[app.msg_num[0]] < app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "FSE") {
                                        if (app.scr_flg[app.msg_num[0]] > app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HEQ") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HNE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HDE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (app.scr_hensu[app.msg_num[0]] < app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HSE") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (app.scr_hensu[app.msg_num[0]] > app.msg_num[1]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "HBIT") {
                                        hen_calc_chk(app, app.msg_num[0]);
                                        if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IEQ") {
                                        // Item conditions turn the id into a scr_flg index: ids
                                        // below 302 use 590 + id and others 530 + id - 302. So
                                        // group 3 index 10 checks scr_flg[851] and group 4 index 2
                                        // checks scr_flg[532]; only the low 8 bits of the flag are
                                        // compared.
                                        k = app.msg_num[0];
                                        if (item_base_tbl[k] + app.msg_num[1] < 302) {
                                            num6 = 590 + item_base_tbl[k] + app.msg_num[1];
                                        } else {
                                            num6 = 530 + item_base_tbl[k] + app.msg_num[1] - 302;
                                        }
                                        if ((app.scr_flg[num6] & 255) != app.msg_num[2]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "IDE") {
                                        k = app.msg_num[0];
                                        if (item_base_tbl[k] + app.msg_num[1] < 302) {
                                            num6 = 590 + item_base_tbl[k] + app.msg_num[1];
                                        } else {
                                            num6 = 530 + item_base_tbl[k] + app.msg_num[1] - 302;
                                        }
                                        if ((app.scr_flg[num6] & 255) < app.msg_num[2]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "ISE") {
                                        k = app.msg_num[0];
                                        if (item_base_tbl[k] + app.msg_num[1] < 302) {
                                            num6 = 590 + item_base_tbl[k] + app.msg_num[1];
                                        } else {
                                            num6 = 530 + item_base_tbl[k] + app.msg_num[1] - 302;
                                        }
                                        if ((app.scr_flg[num6] & 255) > app.msg_num[2]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GEQ") {
                                        if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GDE") {
                                        if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "GSE") {
                                        if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0]) {
                                            num1 = 1;
                                        }
                                    } else if (app.msg_cmd_str == "SKLCHK") {
                                        if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1) == 0) {
                                            num1 = 1;
                                        }
                                    }
                                    // A ':' ends the condition group and switches to reading
                                    // targets.
                                    if (app.str_end_cod == ':') {
                                        num2 = 1;
                                    }
                                }
                            } else {
                                app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                if (menustr[app.str_num_idx] == '\'') {
                                    app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                }
                                num6 = app.scr_hensu[299];
                                num7 = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                num5 = num4 = num3 = -1;
                                if (app.str_end_cod == ',') {
                                    num6 = num7;
                                    num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num7 = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                }
                                app.msg_if_jmp_map[app.msg_if_jmp_cnt] = num6;
                                app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = num7;
                                app.msg_if_jmp_x[app.msg_if_jmp_cnt] = num5;
                                app.msg_if_jmp_y[app.msg_if_jmp_cnt] = num4;
                                app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = num3;
                                app.msg_if_jmp_cnt++;
                                // A '#' closes one alternative. If its conditions held and target
                                // 0 has a nonzero label, the rest of the list is skipped and only
                                // that target is kept. Otherwise everything resets and the next
                                // alternative's conditions are read, so with two alternatives the
                                // first target whose conditions hold is taken.
                                if (app.str_end_cod == '#') {
                                    if (num1 == 0) {
                                        if (app.msg_if_jmp_lavel[num1] != 0) {
                                            str_num_get(app, menustr, app.str_num_idx, ")");
                                            app.msg_if_jmp_cnt = 1;
                                        } else {
                                            num7 = num6 = num1 = num2 = 0;
                                            app.msg_if_jmp_cnt = 0;
                                        }
                                    } else {
                                        num7 = num6 = num1 = num2 = 0;
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                        }
                        // num1 now picks the target. A nonzero label stores its index in
                        // msg_if_jyoken. A zero label empties the table. When num1 is not below
                        // the count (a failed condition with no second target), nothing is chosen.
                        if (num1 < app.msg_if_jmp_cnt) {
                            if (app.msg_if_jmp_lavel[num1] != 0) {
                                app.msg_if_jyoken = num1;
                            } else {
                                app.msg_if_jmp_cnt = 0;
                            }
                        }
                    } else {
                        str_num_get(app, menustr, app.str_num_idx, ")");
                    }
                    idx = app.str_num_idx - 1;
                    break;
                // %J(label) and %R(label) set a msg_jmp request on the map scr_hensu[299], unless
                // the long form map,x,y,muki,label is used; missing x, y and muki stay -1. The
                // first request wins, since nothing changes while msg_jmp_flg is nonzero. The flag
                // records the kind: 3 for a quoted label, else 2 for %R and 1 for %J. So %R(7)
                // gives flag 2, label 7 and map scr_hensu[299].
                case 'J':
                case 'R':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        int adr_flg = 0;
                        app.str_num_idx = idx + 1;
                        num2 = app.scr_hensu[299];
                        if (menustr[app.str_num_idx] == '\'') {
                            adr_flg = 1;
                        }
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num5 = num4 = num3 = -1;
                        if (app.str_end_cod == ',') {
                            num2 = num1;
                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        }
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && app.msg_jmp_flg == 0) {
                            if (adr_flg != 0) {
                                app.msg_jmp_flg = 3;
                            } else if (code == 'R') {
                                app.msg_jmp_flg = 2;
                            } else {
                                app.msg_jmp_flg = 1;
                            }
                            app.msg_jmp_lavel = num1;
                            app.msg_jmp_map = num2;
                            app.msg_jmp_x = num5;
                            app.msg_jmp_y = num4;
                            app.msg_jmp_muki = num3;
                        }
                    }
                    break;
                // %c(...) runs a list of named commands read by msg_cmd_get, each with its numbers
                // in msg_num and their count in msg_num_cnt. The list is always read up to ')' so
                // that idx ends after it. Several commands carry their own guard flag so that
                // repeated passes do not repeat them.
                case 'c':
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                        // A command runs only in command modes and only when it carries at least
                        // one number, even commands such as MSG_UP and B_OFF that read none.
                        if (put_cnt >= 65534 && app.msg_num_cnt > 0) {
                            // YAD runs once while scr_yad_flg stays set. For ids in the six
                            // entries scr_hensu[269..274], where negative entries are skipped, it
                            // recomputes two values. 394+id becomes the sum of 402+id, 546+id and
                            // 722+id, 410+id becomes the sum of 418+id, 554+id and 730+id, and
                            // 864+id is masked. With a single number every listed id is done; with
                            // more, only the listed ids named from msg_num[1] on.
                            if (app.msg_cmd_str == "YAD") {
                                if (app.scr_yad_flg == 0) {
                                    if (app.msg_num_cnt == 1) {
                                        for (k = 0; k < 6; k++) {
                                            chr = app.scr_hensu[269 + k];
                                            if (chr >= 0) {
                                                app.scr_hensu[394 + chr] = (short)(app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]);
                                                app.scr_hensu[410 + chr] = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
                                                app.scr_hensu[864 + chr] &= (sbyte)clr_mask;
                                            }
                                        }
                                    } else {
                                        for (j = 1; j < app.msg_num_cnt; j++) {
                                            for (k = 0; k < 6; k++) {
                                                chr = app.scr_hensu[269 + k];
                                                if (chr >= 0 && chr == app.msg_num[j]) {
                                                    app.scr_hensu[394 + chr] = (short)(app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]);
                                                    app.scr_hensu[410 + chr] = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
                                                    app.scr_hensu[864 + chr] &= (sbyte)clr_mask;
                                                }
                                            }
                                        }
                                    }
                                    app.scr_yad_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "COF") {
                                for (k = 0; k < 6; k++) {
                                    if (app.scr_hensu[269 + k] == app.msg_num[0]) {
                                        break;
                                    }
                                }
                                if (k < 6) {
                                    for (j = k; j < 5; j++) {
                                        app.scr_hensu[269 + j] = app.scr_hensu[269 + j + 1];
                                    }
                                    app.scr_hensu[269 + j] = -1;
                                    j = 0;
                                    for (k = 0; k < 4; k++) {
                                        if (app.scr_hensu[269 + k] < 0) {
                                            break;
                                        }
                                        if (app.scr_hensu[394 + app.scr_hensu[269 + k]] <= 0) {
                                            j++;
                                        }
                                    }
                                    if (k == j) {
                                        app.scr_hensu[394 + app.scr_hensu[269]] = 1;
                                    }
                                }
                            } else if (app.msg_cmd_str == "CON") {
                                for (k = 0; k < 6; k++) {
                                    if (app.scr_hensu[269 + k] == app.msg_num[0]) {
                                        k = 6;
                                        break;
                                    }
                                    if (app.scr_hensu[269 + k] < 0) {
                                        break;
                                    }
                                }
                                if (k < 6) {
                                    int[] mini_item_name_tbl = new int[] {514, 522, 530};
                                    app.scr_hensu[269 + k] = (short)app.msg_num[0];
                                    for (k = 0; k < 3; k++) {
                                        if (app.scr_hensu[mini_item_name_tbl[k] + app.msg_num[0]] >= 0
                                            && get_have_item_num(app, app.scr_hensu[mini_item_name_tbl[k] + app.msg_num[0]], 0) > 99) {
                                            item_chk(app, app.scr_hensu[mini_item_name_tbl[k] + app.msg_num[0]], 0);
                                        }
                                    }
                                }
                            } else if (app.msg_cmd_str == "PSAV") {
                                if (app.msg_num[0] == 0) {
                                    for (k = 0; k < 6; k++) {
                                        app.scr_flg[KEY_DIR_29 + k] = (sbyte)app.scr_hensu[269 + k];
                                        if (app.scr_hensu[269 + k] >= 0) {
                                            app.scr_flg[KEY_DIR_ASTER + k] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + k]];
                                        }
                                    }
                                    app.scr_hensu[1073] = app.scr_hensu[1000];
                                } else if (app.msg_num[0] == 1) {
                                    for (k = 0; k < 6; k++) {
                                        app.scr_hensu[269 + k] = app.scr_flg[KEY_DIR_29 + k];
                                        if (app.scr_hensu[269 + k] >= 0) {
                                            app.scr_hensu[538 + app.scr_hensu[269 + k]] = app.scr_flg[KEY_DIR_ASTER + k];
                                        }
                                    }
                                    app.scr_hensu[1000] = app.scr_hensu[1073];
                                }
                            } else if (app.msg_cmd_str == "CSET") {
                                if (app.msg_num[0] < 8) {
                                    app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                } else {
                                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                }
                            } else if (app.msg_cmd_str == "VLOCK") {
                                if (app.scr_flg[KEY_DIR_1] != (sbyte)app.msg_num[0]) {
                                    if (app.scr_flg[KEY_DIR_1] == 0) {
                                        app.scr_flg[KEY_DIR_1] = 1;
                                        app.view_x = app.view_object_x = app.scr_x;
                                        app.view_y = app.view_object_y = app.scr_y;
                                    } else {
                                        app.scr_flg[KEY_DIR_1] = 0;
                                    }
                                }
                            } else if (app.msg_cmd_str == "VCHAR") {
                                view_no = 0;
                                if (app.msg_num_cnt >= 2) {
                                    view_no = app.msg_num[1];
                                }
                                if (app.scr_hensu[291 + view_no] != (short)app.msg_num[0]) {
                                    chr = app.msg_num[0];
                                    gctrl_map_stop_set(app, app.gchr_x[chr], app.gchr_y[chr]);
                                    gctrl_scroll_base_pos_get(app, app.gchr_x[chr], app.gchr_y[chr]);
                                    app.v2_scr_x[view_no] = app.scr_x;
                                    app.v2_scr_y[view_no] = app.scr_y;
                                    app.v2_mini_scr_x[view_no] = app.mini_scr_x;
                                    app.v2_mini_scr_y[view_no] = app.mini_scr_y;
                                    app.scr_hensu[291 + view_no] = (short)chr;
                                    v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                }
                            } else if (app.msg_cmd_str == "LSET") {
                                if (app.msg_num[0] < 8) {
                                    k = app.msg_num[2];
                                    if (app.msg_num[1] == 0) {
                                        l = app.scr_hensu[738 + app.msg_num[0]];
                                        for (j = 0; j < 6; j++) {
                                            if (app.scr_hensu[269 + j] >= 0 && l < app.scr_hensu[738 + app.scr_hensu[269 + j]]) {
                                                l = app.scr_hensu[738 + app.scr_hensu[269 + j]];
                                            }
                                        }
                                        if (l > app.scr_hensu[738 + app.msg_num[0]]) {
                                            l += k;
                                            if (l <= app.scr_hensu[738 + app.msg_num[0]]) {
                                                l = -1;
                                            } else if (l >= 98) {
                                                l = 98;
                                            }
                                            k = l;
                                        } else {
                                            k = -1;
                                        }
                                    } else if (app.msg_num[1] == 1) {
                                        k = app.scr_hensu[738 + k];
                                        if (k < app.scr_hensu[738 + app.msg_num[0]]) {
                                            k = -1;
                                        }
                                    } else {
                                        k--;
                                        if (k < app.scr_hensu[738 + app.msg_num[0]]) {
                                            k = -1;
                                        }
                                    }
                                    if (k >= 0) {
                                        app.scr_hensu[738 + app.msg_num[0]] = (short)k;
                                        lvup_dat_set(app, app.msg_num[0], 2);
                                        // magic_master_chk receives the id's position among the
                                        // six entries, or 6 when the id is not listed.
                                        for (k = 0; k < 6; k++) {
                                            if (app.scr_hensu[269 + k] == app.msg_num[0]) {
                                                break;
                                            }
                                        }
                                        magic_master_chk(app, k, 0);
                                    }
                                }
                            } else if (app.msg_cmd_str == "YDPLT") {
                                app.yad_plate_flg = (sbyte)app.msg_num[0];
                            } else if (app.msg_cmd_str == "MWIN") {
                                if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
                                    app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "MBIT") {
                                sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1);
                            } else if (app.msg_cmd_str == "CLRSAV") {
                                if (app.mes_clear_save_flg == 0) {
                                    for (k = 0; k < 2000; k++) {
                                        app.mem_flg[k] = app.scr_flg[k];
                                    }
                                    for (k = 0; k < 2000; k++) {
                                        app.mem_hensu[k] = app.scr_hensu[k];
                                    }
                                    for (k = 0; k < 4; k++) {
                                        app.mem_hensu[394 + k] = (short)(app.mem_hensu[402 + k] + app.mem_hensu[546 + k] + app.mem_hensu[722 + k]);
                                        app.mem_hensu[410 + k] = (short)(app.mem_hensu[418 + k] + app.mem_hensu[554 + k] + app.mem_hensu[730 + k]);
                                        app.mem_hensu[864 + k] &= (sbyte)clr_mask;
                                    }
                                    app.mem_hensu[3] = 0;
                                    app.mem_hensu[0] = 0;
                                    app.mem_hensu[2] = 0;
                                    app.mem_flg[KEY_DIR_24] = 0;
                                    app.mem_hensu[10] = 200;//ＢＧＭ音量：最大
                                    app.mem_hensu[11] = 200;//ＳＥ音量：最大
                                    app.mem_hensu[7] = 1;//BGM有
                                    app.mem_hensu[294] = 6000;
                                    app.mem_hensu[295] = 3780;
                                    app.mem_hensu[1110] = 1;
                                    app.mem_hensu[90] = 1;
                                    app.mes_clear_save_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "TKSAV") {
                                if (app.mes_clear_save_flg == 0) {
                                    for (k = 0; k < 2000; k++) {
                                        app.mem_flg[k] = app.scr_flg[k];
                                    }
                                    for (k = 0; k < 2000; k++) {
                                        app.mem_hensu[k] = app.scr_hensu[k];
                                    }
                                    app.mem_hensu[3] = 0;
                                    app.mem_hensu[0] = 0;
                                    app.mem_hensu[2] = 0;
                                    app.mem_flg[KEY_DIR_24] = 0;
                                    app.mem_hensu[10] = 200;//ＢＧＭ音量：最大
                                    app.mem_hensu[11] = 200;//ＳＥ音量：最大
                                    app.mem_hensu[7] = 1;//BGM有
                                    app.mem_hensu[294] = 1620;
                                    app.mem_hensu[295] = 1380;
                                    app.mem_hensu[1110] = 0;
                                    app.mes_clear_save_flg = 1;
                                }
                            } else if (app.msg_cmd_str == "SKLSET") {
                                if (sint_bit_get(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1) == 0) {
                                    sint_bit_set(app, app.scr_hensu, 602 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1, 1);
                                }
                            } else if (app.msg_cmd_str == "EQU_SET") {
                                chr = app.msg_num[0];
                                if (chr < 8) {
                                    int equ_item = app.msg_num[2];
                                    int equ_kind = app.msg_num[1];
                                    int equ_slot = -1;
                                    if (equ_kind == 1) {
                                        equ_slot = 0;
                                    } else if (equ_kind == 2) {
                                        equ_slot = 1;
                                    } else if (equ_kind == 3) {
                                        equ_slot = 2;
                                    } else if (equ_kind == 8) {
                                        equ_slot = 3;
                                        equ_kind = 3;
                                    }
                                    if (equ_slot != -1) {
                                        if (equ_item != 9999) {
                                            equ_item = item_base_tbl[equ_kind] + app.msg_num[2];
                                            item_soubi(app, equ_slot, -1, chr, equ_item, 0);
                                        } else {
                                            item_soubi(app, equ_slot, equ_item, chr, -1, 0);
                                        }
                                    }
                                }
                            } else if (app.msg_cmd_str == "MSG_UP") {
                                app.scr_msg_up_flg = 1;
                            } else if (app.msg_cmd_str == "HALF") {
                                if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0]
                                    || (app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)) {
                                    app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
                                    if (app.scr_flg[KEY_DIR_MAX] != 0) {
                                        sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                                    }
                                }
                            } else if (app.msg_cmd_str == "WIN_PUT") {
                                if (app.scr_msg_win_put_flg != app.msg_num[0]) {
                                    app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "SH_MSG") {
                                if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0]) {
                                    app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                    if (app.scr_msg_shop_msg_flg != 0) {
                                        shared_data.not_flip_cnt = 2;
                                    }
                                }
                                if (app.scr_msg_shop_msg_flg != 0) {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                }
                            } else if (app.msg_cmd_str == "ENC_LOK") {
                                if (app.scr_hensu[1088] != app.msg_num[0]) {
                                    app.scr_hensu[1088] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "TRE_LOK") {
                                if (app.scr_hensu[1089] != app.msg_num[0]) {
                                    app.scr_hensu[1089] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "ESCNUM") {
                                if (app.scr_hensu[268] != app.msg_num[0]) {
                                    app.scr_hensu[268] = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "B_OFF") {
                                if (app.scr_flg[KEY_DIR_25] != 0) {
                                    app.scr_flg[KEY_DIR_25] = 0;
                                    app.scr_flg[65] = 1;
                                    app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                                    app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                                    app.scr_flg[KEY_DIR_19] = 2;
                                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                                    app.chrMakChk = true;
                                }
                            } else if (app.msg_cmd_str == "FUKI") {
                                if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0) {
                                    chr = app.msg_num[0];
                                    if (chr < 115) {
                                        app.gchr_fuk[chr] = (sbyte)app.msg_num[1];
                                        app.gchr_fuk_mode[chr] = (sbyte)app.msg_num[2];
                                        app.gchr_fuk_move_cnt[chr] = KEY_DIR_0;
                                    }
                                    app.mes_fuki_bit |= 1 << (app.mes_fuki_cnt & KEY_DIR_19);
                                    app.mes_fuki_cnt++;
                                }
                            } else if (app.msg_cmd_str == "MCKL") {
                                if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1) {
                                    if (app.move_aft_eve == app.msg_num[0]) {
                                        app.move_aft_eve = -1;
                                    }
                                    move_chr_kill(app, app.msg_num[0]);
                                    if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
                                        app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                    }
                                    if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
                                        app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                    }
                                    if (app.gchr_old_z[app.msg_num[0]] != 0) {
                                        app.gchr_old_z[app.msg_num[0]] = 0;
                                        app.gchr_z[app.msg_num[0]] = 0;
                                        app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                    }
                                }
                            } else if (app.msg_cmd_str == "MYCS") {
                                if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1) {
                                    mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                }
                            } else if (app.msg_cmd_str == "MYCC") {
                                if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1) {
                                    mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                }
                            } else if (app.msg_cmd_str == "MSG_F_POS") {
                                if (app.msg_num[0] > 240) {
                                    app.scr_msg_fuki_cancel_flg = 1;
                                } else {
                                    app.scr_msg_fuki_cancel_flg = 0;
                                    app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                }
                            } else if (app.msg_cmd_str == "PTRST") {
                                app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                            } else if (app.msg_cmd_str == "ICH") {
                                int ich_chr = app.msg_num[0];
                                int ich_img = app.msg_num[1];
                                if (app.gchr_image_num[ich_chr] != ich_img) {
                                    app.gchr_image_num[ich_chr] = (sbyte)ich_img;
                                }
                            } else if (app.msg_cmd_str == "KP_ADD") {
                                if (app.mes_kakin_point_flg == 0) {
                                    sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
                                    if (sint_get(app, app.kakin_hensu, 0) >= 99999) {
                                        sint_set(app, app.kakin_hensu, 0, 99999);
                                    }
                                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                    app.mes_kakin_point_flg = 1;
                                }
                            }
                        }
                    }
                    // idx resumes just before the index that msg_cmd_get left after the final ')'.
                    idx = app.str_num_idx - 1;
                    break;
                // %V<dd> passes the two-digit number to vib_time_set once while mes_vib_flg stays
                // set; idx++ leaves idx on the second digit.
                case 'V':
                    if (put_cnt >= 65534) {
                        num1 = int.Parse(menustr.Substring(idx, 2));
                        if (app.mes_vib_flg == 0) {
                            vib_time_set(app, num1);
                            app.mes_vib_flg = 1;
                        }
                    }
                    idx++;
                    break;
                // %X<d> sets up views. Digit 0 makes a two-view split of characters 0 and 1, or of
                // the two given in an optional list after the digit. Any other digit makes a
                // single view of character 0 or the one given. Views are rebuilt only when
                // scr_hensu 290, 291 and 292 show a different layout, and each rebuild sets
                // map_rewrite_flg.
                case 'X':
                    num1 = int.Parse(menustr.Substring(idx, 1));
                    next_c = ps[idx + 1];
                    if (num1 == 0) {
                        int[] view_chr = new int[2];
                        view_chr[0] = 0;
                        view_chr[1] = 1;
                        if (next_c == '(') {
                            app.str_num_idx = idx + 2;
                            view_chr[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            view_chr[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
                            idx = app.str_num_idx - 1;
                        }
                        if (app.scr_hensu[290] == 0 || app.scr_hensu[291] != view_chr[0] || app.scr_hensu[292] != view_chr[1]) {
                            v2_scr_cnt_set(app, 1);
                            // Sizes are in 60-unit tiles rounded up: a screen_width of 960 gives
                            // (960+59)/60 = 16 tiles, so each half of the split gets (16+1)/2 = 8.
                            // A screen_height of 540 gives 9. The second view starts at an x of
                            // 140.
                            v2_scr_data_set(app, 0, view_chr[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            v2_scr_data_set(app, 1, view_chr[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
                            char_view_change(app, view_chr[0]);
                            char_view_change(app, view_chr[1]);
                            app.scr_flg[KEY_DIR_1] = 0;
                            app.map_rewrite_flg = 1;
                        }
                    } else {
                        int view_one = 0;
                        if (next_c == '(') {
                            app.str_num_idx = idx + 2;
                            view_one = str_num_get(app, menustr, app.str_num_idx, ",)");
                            idx = app.str_num_idx - 1;
                        }
                        if (app.scr_hensu[290] != 0 || app.scr_hensu[291] != view_one) {
                            v2_scr_cnt_set(app, 0);
                            v2_scr_data_set(app, 0, view_one, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
                            char_view_change(app, view_one);
                            app.map_rewrite_flg = 1;
                        }
                    }
                    break;
                // %e(a,b,c,d,e) returns 1 and uses the fifth value as a tefe_lock_tbl slot counted
                // from 1. With a first value of 9999, the efe held in that slot is killed,
                // shared_data.back_shake is reset and the slot is freed. Otherwise a positive
                // fifth value records battle_efe_idx there. %e(9999,0,0,0,2) frees
                // tefe_lock_tbl[1]. The code is guarded per occurrence by
                // tefe_set_flg/tefe_set_cnt.
                case 'e':
                    ret_flg = 1;
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0) {
                            if (num2 == 9999) {
                                if (app.tefe_lock_tbl[num5 - 1] >= 0) {
                                    efe_kill(app.tefe_lock_tbl[num5 - 1]);
                                    shared_data.back_shake = 0;
                                    app.tefe_lock_tbl[num5 - 1] = -1;
                                    app.tefe_lock_cnt--;
                                }
                            } else if (num5 > 0) {
                                app.tefe_lock_tbl[num5 - 1] = app.battle_efe_idx;
                                app.tefe_lock_cnt++;
                            }
                            app.tefe_set_flg |= 1 << (app.tefe_set_cnt & KEY_DIR_19);
                            app.tefe_set_cnt++;
                        }
                    }
                    break;
                // %t(...) sets a worp target. The defaults are map 207 and the tile and muki of
                // character plyIdx. Inside the list, X and Y give tile coordinates and R, U, L and
                // D set muki to 0, 1, 2 and 3. A token starting with '0' is read as a number from
                // that '0' and becomes the map only when 'x' follows it. Other characters are
                // passed over one at a time until ')'.
                case 't':
                    app.str_num_idx = idx + 1;
                    map_no = 207;
                    pos_x = app.gchr_x[app.plyIdx] / 60;
                    pos_y = app.gchr_y[app.plyIdx] / 60;
                    muki = app.gchr_muki[app.plyIdx];
                    app.str_end_cod = '\0';
                    while (app.str_end_cod != ')') {
                        app.str_end_cod = ps[app.str_num_idx];
                        app.str_num_idx++;
                        switch (app.str_end_cod) {
                        case '0':
                            next_c = ps[app.str_num_idx];
                            slot = str_num_get(app, menustr, app.str_num_idx - 1, ",)");
                            if (next_c == 'x') {
                                map_no = slot;
                            }
                            break;
                        case 'X':
                            pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                            break;
                        case 'Y':
                            pos_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                            break;
                        case 'R':
                            muki = 0;
                            app.str_end_cod = ps[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'U':
                            muki = 1;
                            app.str_end_cod = ps[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'L':
                            muki = 2;
                            app.str_end_cod = ps[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        case 'D':
                            muki = 3;
                            app.str_end_cod = ps[app.str_num_idx];
                            app.str_num_idx++;
                            break;
                        }
                    }
                    idx = app.str_num_idx - 1;
                    // In command modes, once while mes_worp_flg stays set, the target is stored
                    // with tiles multiplied by 60, so tile 12 becomes 720, and worpFlg becomes 2.
                    if (put_cnt >= 65534 && app.mes_worp_flg == 0) {
                        app.worpPosX = pos_x * 60;
                        app.worpPosY = pos_y * 60;
                        app.worpMuki = (sbyte)muki;
                        app.worpMap = map_no;
                        app.worpFlg = 2;
                        app.mes_worp_flg = 1;
                        // When scr_flg[KEY_DIR_ANA_ALL4] is 1, the list target is replaced by the
                        // escape entry for the name number scr_hensu[260]. Maps from the tables
                        // are shifted left by 2, while the map from the list is stored as given.
                        // With the rows above, number 2 leads to map 0 at (1200, 660) and changes
                        // the name number to 1; numbers 0 and 1 keep theirs.
                        if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1) {
                            if (map_escape_tbl[(int)app.scr_hensu[260]][0] == 9999) {
                                work = map_escape_tbl[(int)app.scr_hensu[260]][1];
                                for (j = 0; j < map_escape_tbl[(int)app.scr_hensu[260]][2]; j++) {
                                    if (map_escape_ex_idx_tbl[work + j] + 1 == app.scr_hensu[268]) {
                                        break;
                                    }
                                }
                                // When no extra entry matches scr_hensu[268], the target becomes
                                // the current position and muki of character plyIdx, on map
                                // scr_hensu[299] shifted left by 2.
                                if (j < map_escape_tbl[(int)app.scr_hensu[260]][2]) {
                                    app.worpMap = map_escape_ex_tbl[work + j][0] << 2;
                                    app.worpPosX = map_escape_ex_tbl[work + j][1] * 60;
                                    app.worpPosY = map_escape_ex_tbl[work + j][2] * 60;
                                    if (map_escape_ex_tbl[work + j][3] >= 0) {
                                        app.scr_hensu[260] = map_escape_ex_tbl[work + j][3];
                                        // A new name number that is nonzero and at most KEY_DIR_0
                                        // is also kept in scr_hensu[1114].
                                        if (app.scr_hensu[260] <= KEY_DIR_0 && app.scr_hensu[260] != 0) {
                                            app.scr_hensu[1114] = app.scr_hensu[260];
                                        }
                                    }
                                } else {
                                    app.worpPosX = app.gchr_x[app.plyIdx];
                                    app.worpPosY = app.gchr_y[app.plyIdx];
                                    app.worpMuki = app.gchr_muki[app.plyIdx];
                                    app.worpMap = app.scr_hensu[299] << 2;
                                }
                            } else {
                                app.worpMap = map_escape_tbl[(int)app.scr_hensu[260]][0] << 2;
                                app.worpPosX = map_escape_tbl[(int)app.scr_hensu[260]][1] * 60;
                                app.worpPosY = map_escape_tbl[(int)app.scr_hensu[260]][2] * 60;
                                if (map_escape_tbl[(int)app.scr_hensu[260]][3] >= 0) {
                                    app.scr_hensu[260] = map_escape_tbl[(int)app.scr_hensu[260]][3];
                                    if (app.scr_hensu[260] <= KEY_DIR_0 && app.scr_hensu[260] != 0) {
                                        app.scr_hensu[1114] = app.scr_hensu[260];
                                    }
                                }
                            }
                            // The flag moves to 2 after the escape is applied. If the flag is not
                            // 1 but scr_flg[62] is set, the position and muki come from scr_hensu
                            // 265 to 267, the map from the list is kept, and the flag becomes 3.
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                        } else if (app.scr_flg[62] != 0) {
                            app.worpPosX = app.scr_hensu[265];
                            app.worpPosY = app.scr_hensu[266];
                            app.worpMuki = (sbyte)app.scr_hensu[267];
                            app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
                        }
                        // Unless scr_hensu[275] holds 9999, flg_eve_sys_set runs with it whenever
                        // a worp target is stored here.
                        if (app.scr_hensu[275] != 9999) {
                            flg_eve_sys_set(app, app.scr_hensu[275]);
                        }
                    }
                    break;
                // %m<chr>(...) builds a move path for character chr as a list of points in the
                // wk_move_* arrays, then in command modes copies it into a slot. Parsing runs in
                // every mode, so idx always ends after the whole path. Points are joined by '+('.
                // A '+E', '+A' or '+L' skips four characters starting at the '+' and sets the
                // after-event, act or loop flag.
                case 'm':
                    int btl_idx = 0;
                    int[] para_cnt = new int[2];
                    int aft_eve_flg = 0;
                    int ply_pos_flg = 0;
                    int cmd_cnt = 0;
                    app.str_num_idx = idx;
                    loop_flg = act_flg = pos_cnt = 0;
                    chr_no = str_num_get(app, menustr, app.str_num_idx, "(");
                    pos_loop = true;
                    while (pos_loop) {
                        // The first point starts from the character itself. Ids 210 to 223 start
                        // from btl_chr_cen at speed 8: 210-219 through btl_narabi_idx_get, 220-223
                        // directly as index 0-3. Ids 200 and 201 start from v2_scr_x/y[0] at speed
                        // KEY_DIR_3, and the view snaps there too. Any other id starts from its
                        // gchr position and base speed. Later points start where the previous one
                        // ended, at its speed.
                        if (pos_cnt == 0) {
                            if (chr_no >= 210 && chr_no <= 223) {
                                if (chr_no < 220) {
                                    btl_idx = btl_narabi_idx_get(app, chr_no - 210);
                                } else {
                                    btl_idx = chr_no - 220;
                                }
                                app.wk_move_pos_x[pos_cnt] = shared_data.btl_chr_cen_x[btl_idx];
                                app.wk_move_pos_y[pos_cnt] = shared_data.btl_chr_cen_y[btl_idx];
                                app.wk_move_spd[pos_cnt] = 8;
                            } else if (chr_no == 200 || chr_no == 201) {
                                app.view_x = app.view_object_x = app.wk_move_pos_x[pos_cnt] = (short)app.v2_scr_x[0];
                                app.view_y = app.view_object_y = app.wk_move_pos_y[pos_cnt] = (short)app.v2_scr_y[0];
                                app.wk_move_spd[pos_cnt] = KEY_DIR_3;
                            } else {
                                app.wk_move_pos_x[pos_cnt] = app.gchr_x[chr_no];
                                app.wk_move_pos_y[pos_cnt] = app.gchr_y[chr_no];
                                app.wk_move_spd[pos_cnt] = app.gchr_bas_spd[chr_no];
                            }
                        } else {
                            app.wk_move_pos_x[pos_cnt] = app.wk_move_pos_x[pos_cnt - 1];
                            app.wk_move_pos_y[pos_cnt] = app.wk_move_pos_y[pos_cnt - 1];
                            app.wk_move_spd[pos_cnt] = app.wk_move_spd[pos_cnt - 1];
                        }
                        // Every other field of the point gets its default here, including muki
                        // 127, snd_para 99 and alpha -1, so a token only has to change what it
                        // sets.
                        app.wk_move_muki[pos_cnt] = 127;
                        app.wk_move_ang[pos_cnt] = 0;
                        app.wk_move_wait[pos_cnt] = 0;
                        app.wk_move_jmp[pos_cnt] = 0;
                        app.wk_move_flg_set[pos_cnt] = app.wk_move_flg_clr[pos_cnt] = 0;
                        app.wk_move_pyon_cnt[pos_cnt] = 0;
                        app.wk_move_pyon_rot[pos_cnt] = 0;
                        app.wk_move_ang_cnt[pos_cnt] = 0;
                        app.wk_move_pru_cnt[pos_cnt] = 0;
                        app.wk_move_efe_para[pos_cnt][0] = 0;
                        app.wk_move_snd_para[pos_cnt][0] = 99;
                        app.wk_move_alpha[pos_cnt] = -1;
                        app.wk_move_alpha_time[pos_cnt] = 0;
                        for (k = 0; k < 1; k++) {
                            app.wk_move_fset_para[pos_cnt][k][0] = -1;
                            app.wk_move_hset_para[pos_cnt][k][0] = -1;
                        }
                        for (k = 0; k < 2; k++) {
                            para_cnt[k] = 0;
                        }
                        for (k = 0; k < 1; k++) {
                            app.wk_move_cmd_para[pos_cnt][k][0] = 0;
                        }
                        cmd_cnt = 0;
                        app.wk_move_ptn_num[pos_cnt] = -1;
                        // After a PC token, the next point begins at (0,0) with the jump flag set
                        // and keeps the terminator PC read. If PC closed the list with ')', the
                        // new point gets no tokens; if a ',' followed, the remaining tokens go to
                        // the new point.
                        if (ply_pos_flg != 0) {
                            ply_pos_flg = 0;
                            app.wk_move_pos_x[pos_cnt] = 0;
                            app.wk_move_pos_y[pos_cnt] = 0;
                            app.wk_move_jmp[pos_cnt] = 1;
                        } else {
                            app.str_end_cod = '\0';
                        }
                        while (app.str_end_cod != ')') {
                            next_c = ps[app.str_num_idx];
                            app.str_num_idx++;
                            switch (next_c) {
                            // V<dir><n> aims beyond the view edge from scr_x and scr_y. R starts
                            // from scr_x + scr_put_dot_size_x and L from scr_x - 60, D from scr_y
                            // + scr_put_dot_size_y and U from scr_y - 60. The target then goes n
                            // tiles further out plus str_num_dec*60/str_num_car. With scr_x 600, a
                            // size of 960 and VR2 with str_num_dec 0, x is 1680.
                            case 'V':
                                next_c = ps[app.str_num_idx];
                                app.str_num_idx++;
                                num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                switch (next_c) {
                                case 'R':
                                    app.wk_move_pos_x[pos_cnt] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                    app.wk_move_pos_x[pos_cnt] += (short)(num2 * 60);
                                    app.wk_move_pos_x[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'U':
                                    app.wk_move_pos_y[pos_cnt] = (short)(app.scr_y - 60);
                                    app.wk_move_pos_y[pos_cnt] -= (short)(num2 * 60);
                                    app.wk_move_pos_y[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'L':
                                    app.wk_move_pos_x[pos_cnt] = (short)(app.scr_x - 60);
                                    app.wk_move_pos_x[pos_cnt] -= (short)(num2 * 60);
                                    app.wk_move_pos_x[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                case 'D':
                                    app.wk_move_pos_y[pos_cnt] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                    app.wk_move_pos_y[pos_cnt] += (short)(num2 * 60);
                                    app.wk_move_pos_y[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                    break;
                                }
                                break;
                            // G<dir>[n] sets wk_move_ang (U 0, R 1, D 2, L 3) and an optional
                            // count. Without a count it reads the terminator itself, so the token
                            // loop still sees ',' or ')'.
                            case 'G':
                                next_c = ps[app.str_num_idx];
                                app.str_num_idx++;
                                switch (next_c) {
                                case 'R':
                                    app.wk_move_ang[pos_cnt] = 1;
                                    break;
                                case 'U':
                                    app.wk_move_ang[pos_cnt] = 0;
                                    break;
                                case 'L':
                                    app.wk_move_ang[pos_cnt] = 3;
                                    break;
                                case 'D':
                                    app.wk_move_ang[pos_cnt] = 2;
                                    break;
                                }
                                if (ps[app.str_num_idx] != ',' && ps[app.str_num_idx] != ')') {
                                    app.wk_move_ang_cnt[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else {
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            // X and Y set absolute targets. For characters they are tiles times 60
                            // plus the fraction term; for ids 210-223 they are raw values. 255
                            // stands for the position of character plyIdx, or for btl_chr_cen with
                            // ids 210-223.
                            case 'X':
                                pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (chr_no >= 210 && chr_no <= 223) {
                                    if (pos_x != 255) {
                                        app.wk_move_pos_x[pos_cnt] = (short)pos_x;
                                    } else {
                                        app.wk_move_pos_x[pos_cnt] = shared_data.btl_chr_cen_x[btl_idx];
                                    }
                                } else if (pos_x != 255) {
                                    app.wk_move_pos_x[pos_cnt] = (short)(pos_x * 60);
                                    app.wk_move_pos_x[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_x[pos_cnt] = app.gchr_x[app.plyIdx];
                                }
                                break;
                            case 'Y':
                                pos_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (chr_no >= 210 && chr_no <= 223) {
                                    if (pos_y != 255) {
                                        app.wk_move_pos_y[pos_cnt] = (short)pos_y;
                                    } else {
                                        app.wk_move_pos_y[pos_cnt] = shared_data.btl_chr_cen_y[btl_idx];
                                    }
                                } else if (pos_y != 255) {
                                    app.wk_move_pos_y[pos_cnt] = (short)(pos_y * 60);
                                    app.wk_move_pos_y[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_pos_y[pos_cnt] = app.gchr_y[app.plyIdx];
                                }
                                break;
                            // S and W store the point's speed and wait directly.
                            case 'S':
                                app.wk_move_spd[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'W':
                                app.wk_move_wait[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            // R, U, L and D followed by a number move the target that many tiles,
                            // plus the fraction term, after view_in_hosei_get adjusts the start.
                            // With no number they set muki to 0, 1, 2 or 3 and read the
                            // terminator.
                            case 'R':
                                if (ps[app.str_num_idx] != ',' && ps[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[pos_cnt] += view_in_hosei_get(app, app.wk_move_pos_x[pos_cnt], 0);
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[pos_cnt] += (short)(pos_x * 60);
                                    app.wk_move_pos_x[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[pos_cnt] = 0;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'U':
                                if (ps[app.str_num_idx] != ',' && ps[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[pos_cnt] -= view_in_hosei_get(app, app.wk_move_pos_y[pos_cnt], 1);
                                    pos_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[pos_cnt] -= (short)(pos_y * 60);
                                    app.wk_move_pos_y[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[pos_cnt] = 1;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'L':
                                if (ps[app.str_num_idx] != ',' && ps[app.str_num_idx] != ')') {
                                    app.wk_move_pos_x[pos_cnt] -= view_in_hosei_get(app, app.wk_move_pos_x[pos_cnt], 2);
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_x[pos_cnt] -= (short)(pos_x * 60);
                                    app.wk_move_pos_x[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[pos_cnt] = 2;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            case 'D':
                                if (ps[app.str_num_idx] != ',' && ps[app.str_num_idx] != ')') {
                                    app.wk_move_pos_y[pos_cnt] += view_in_hosei_get(app, app.wk_move_pos_y[pos_cnt], 3);
                                    pos_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_pos_y[pos_cnt] += (short)(pos_y * 60);
                                    app.wk_move_pos_y[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                } else {
                                    app.wk_move_muki[pos_cnt] = 3;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                }
                                break;
                            // F takes the target and muki from scr_hensu 1111, 1112 and 316 and
                            // sets the jump flag; J sets only the jump flag. Both set
                            // quick_save_flg to 2.
                            case 'F':
                                app.wk_move_pos_x[pos_cnt] = app.scr_hensu[1111];
                                app.wk_move_pos_y[pos_cnt] = app.scr_hensu[1112];
                                app.wk_move_muki[pos_cnt] = (sbyte)app.scr_hensu[316];
                                app.wk_move_jmp[pos_cnt] = 1;
                                app.str_end_cod = ps[app.str_num_idx];
                                app.str_num_idx++;
                                app.quick_save_flg = 2;
                                break;
                            case 'J':
                                app.wk_move_jmp[pos_cnt] = 1;
                                app.str_end_cod = ps[app.str_num_idx];
                                app.str_num_idx++;
                                app.quick_save_flg = 2;
                                break;
                            // T, Q, C and H set their bit in wk_move_flg_set for the value 1 and
                            // in wk_move_flg_clr for any other value. Each letter has its own bit,
                            // so one point can set some bits and clear others.
                            case 'T':
                                pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (pos_x == 1) {
                                    app.wk_move_flg_set[pos_cnt] |= SYS_KEY_BUTTON_ON;
                                } else {
                                    app.wk_move_flg_clr[pos_cnt] |= SYS_KEY_BUTTON_ON;
                                }
                                break;
                            // P is followed by a sub-letter. PT sets a pattern number and PR sets
                            // pru_cnt. PC and PO move the target to character plyIdx: PC also
                            // starts a new point at once, and PO sets the jump flag. When a number
                            // follows P directly, it sets pyon_cnt.
                            case 'P':
                                sub_code = ps[app.str_num_idx];
                                if (sub_code == 'T') {
                                    app.str_num_idx++;
                                    app.wk_move_ptn_num[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else if (sub_code == 'C') {
                                    ply_pos_flg = 1;
                                    app.wk_move_pos_x[pos_cnt] = app.gchr_x[app.plyIdx];
                                    app.wk_move_pos_y[pos_cnt] = app.gchr_y[app.plyIdx];
                                    app.str_num_idx++;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (sub_code == 'O') {
                                    app.wk_move_pos_x[pos_cnt] = app.gchr_x[app.plyIdx];
                                    app.wk_move_pos_y[pos_cnt] = app.gchr_y[app.plyIdx];
                                    app.wk_move_jmp[pos_cnt] = 1;
                                    app.str_num_idx++;
                                    app.str_end_cod = ps[app.str_num_idx];
                                    app.str_num_idx++;
                                } else if (sub_code == 'R') {
                                    app.str_num_idx++;
                                    app.wk_move_pru_cnt[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                } else {
                                    app.wk_move_pyon_cnt[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                break;
                            case 'K':
                                app.wk_move_pyon_rot[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                break;
                            case 'Q':
                                pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (pos_x == 1) {
                                    app.wk_move_flg_set[pos_cnt] |= USER_KEY_BUTTON_MAX;
                                } else {
                                    app.wk_move_flg_clr[pos_cnt] |= USER_KEY_BUTTON_MAX;
                                }
                                break;
                            case 'C':
                                pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (pos_x == 1) {
                                    app.wk_move_flg_set[pos_cnt] |= KEY_DIR_20;
                                } else {
                                    app.wk_move_flg_clr[pos_cnt] |= KEY_DIR_20;
                                }
                                break;
                            // AL sets alpha clamped to 0..100, so AL150 stores 100; AS sets
                            // alpha_time clamped at 0. Other sub-letters are ignored and not
                            // consumed.
                            case 'A':
                                sub_code = ps[app.str_num_idx];
                                if (sub_code == 'L') {
                                    app.str_num_idx++;
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (pos_x > 100) {
                                        pos_x = 100;
                                    } else if (pos_x < 0) {
                                        pos_x = 0;
                                    }
                                    app.wk_move_alpha[pos_cnt] = (sbyte)pos_x;
                                } else if (sub_code == 'S') {
                                    app.str_num_idx++;
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    if (pos_x < 0) {
                                        pos_x = 0;
                                    }
                                    app.wk_move_alpha_time[pos_cnt] = (sbyte)pos_x;
                                }
                                break;
                            case 'H':
                                pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if (pos_x == 1) {
                                    app.wk_move_flg_set[pos_cnt] |= 1073741824;
                                } else {
                                    app.wk_move_flg_clr[pos_cnt] |= 1073741824;
                                }
                                break;
                            // '*' adds extended data. *E passes data to scr_eve_move_para_set with
                            // arguments 0 and 5. *M splits a value into value/100 and value%100,
                            // so 1203 gives 12 and 3. *D, *U and *F go to scr_eve_move_para_set
                            // counted by para_cnt[0], and *H counted by para_cnt[1]. *V stores a
                            // letter and number pair in wk_move_cmd_para.
                            case '*':
                                next_c = ps[app.str_num_idx];
                                app.str_num_idx++;
                                switch (next_c) {
                                case 'E':
                                    scr_eve_move_para_set(app, menustr, ps, next_c, pos_cnt, 0, 5);
                                    break;
                                case 'M':
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_snd_para[pos_cnt][0] = (sbyte)(pos_x / 100 & 255);
                                    app.wk_move_snd_para[pos_cnt][1] = (sbyte)(pos_x % 100 & 255);
                                    break;
                                case 'D':
                                case 'U':
                                    scr_eve_move_para_set(app, menustr, ps, next_c, pos_cnt, para_cnt[0], 1);
                                    para_cnt[0] += 1;
                                    break;
                                case 'F':
                                    scr_eve_move_para_set(app, menustr, ps, next_c, pos_cnt, para_cnt[0], 2);
                                    para_cnt[0] += 1;
                                    break;
                                case 'H':
                                    scr_eve_move_para_set(app, menustr, ps, next_c, pos_cnt, para_cnt[1], 2);
                                    para_cnt[1]++;
                                    break;
                                case 'V':
                                    pos_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    app.wk_move_cmd_para[pos_cnt][cmd_cnt][0] = (short)next_c;
                                    app.wk_move_cmd_para[pos_cnt][cmd_cnt][1] = (short)pos_x;
                                    cmd_cnt++;
                                    break;
                                }
                                break;
                            }
                        }
                        // For characters below 115, a point whose target differs from the current
                        // position but whose speed is 0, for example after an S0 token, gets speed
                        // KEY_DIR_3 instead.
                        if (chr_no < 115) {
                            if (app.wk_move_pos_x[pos_cnt] != app.gchr_x[chr_no] || app.wk_move_pos_y[pos_cnt] != app.gchr_y[chr_no]) {
                                if (app.wk_move_spd[pos_cnt] == 0) {
                                    app.wk_move_spd[pos_cnt] = KEY_DIR_3;
                                }
                            }
                        }
                        pos_cnt++;
                        search = true;
                        // After a point, the path continues on '+(' or straight after PC. It ends
                        // at the end of the string or at any character other than '+'.
                        while (search) {
                            if (ply_pos_flg != 0) {
                                search = false;
                            } else if (app.str_num_idx >= str_len) {
                                pos_loop = search = false;
                            } else {
                                next_c = ps[app.str_num_idx];
                                if (next_c == '+') {
                                    next_c = ps[app.str_num_idx + 1];
                                    switch (next_c) {
                                    case '(':
                                        app.str_num_idx += 2;
                                        search = false;
                                        break;
                                    case 'E':
                                        aft_eve_flg = 1;
                                        app.str_num_idx += 4;
                                        act_flg = 1;
                                        break;
                                    case 'A':
                                        app.str_num_idx += 4;
                                        act_flg = 1;
                                        break;
                                    case 'L':
                                        app.str_num_idx += 4;
                                        loop_flg = 1;
                                        break;
                                    }
                                } else {
                                    pos_loop = search = false;
                                }
                            }
                        }
                    }
                    // This leaves idx at str_num_idx - 1, the same resume rule the other cases
                    // follow.
                    idx += app.str_num_idx - idx - 1;
                    // The points are copied one by one into the slot only in command modes and
                    // only when move_chr_make_idx_get returns 0 or more. act_flg is ORed into
                    // move_act_flg, and a loop flag also stores this character in move_lop_chr.
                    // Characters below 115 save their current gchr_spd, and ids 200 and 201 set
                    // scr_flg[KEY_DIR_1].
                    if (put_cnt >= 65534) {
                        slot = move_chr_make_idx_get(app, chr_no);
                        if (slot >= 0) {
                            if (aft_eve_flg != 0) {
                                app.move_aft_eve = chr_no;
                            }
                            app.move_act_flg |= act_flg;
                            app.move_lop_flg[slot] = loop_flg;
                            if (loop_flg != 0) {
                                app.move_lop_chr = chr_no;
                            }
                            app.move_wait_time[slot] = 0;
                            app.move_pos_idx[slot] = 0;
                            app.move_pos_cnt[slot] = pos_cnt;
                            if (chr_no < 115) {
                                app.move_chr_spd_mem[slot] = app.gchr_spd[chr_no];
                            } else if (chr_no == 200 || chr_no == 201) {
                                app.scr_flg[KEY_DIR_1] = 1;
                            }
                            for (j = 0; j < pos_cnt; j++) {
                                app.move_pos_x[slot][j] = app.wk_move_pos_x[j];
                                app.move_pos_y[slot][j] = app.wk_move_pos_y[j];
                                app.move_spd[slot][j] = app.wk_move_spd[j];
                                app.move_ang[slot][j] = app.wk_move_ang[j];
                                app.move_ang_cnt[slot][j] = app.wk_move_ang_cnt[j];
                                app.move_muki[slot][j] = app.wk_move_muki[j];
                                app.move_wait[slot][j] = app.wk_move_wait[j];
                                app.move_jmp[slot][j] = app.wk_move_jmp[j];
                                app.move_flg_set[slot][j] = app.wk_move_flg_set[j];
                                app.move_flg_clr[slot][j] = app.wk_move_flg_clr[j];
                                app.move_pyon_cnt[slot][j] = app.wk_move_pyon_cnt[j];
                                app.move_pyon_rot[slot][j] = app.wk_move_pyon_rot[j];
                                app.move_pru_cnt[slot][j] = app.wk_move_pru_cnt[j];
                                app.move_ptn_num[slot][j] = app.wk_move_ptn_num[j];
                                app.move_alpha[slot][j] = app.wk_move_alpha[j];
                                app.move_alpha_time[slot][j] = app.wk_move_alpha_time[j];
                                for (k = 0; k < 7; k++) {
                                    app.move_efe_para[slot][j][k] = app.wk_move_efe_para[j][k];
                                }
                                for (k = 0; k < 2; k++) {
                                    app.move_snd_para[slot][j][k] = app.wk_move_snd_para[j][k];
                                }
                                for (l = 0; l < 1; l++) {
                                    for (k = 0; k < 2; k++) {
                                        app.move_fset_para[slot][j][l][k] = app.wk_move_fset_para[j][l][k];
                                    }
                                    for (k = 0; k < 2; k++) {
                                        app.move_hset_para[slot][j][l][k] = app.wk_move_hset_para[j][l][k];
                                    }
                                }
                                for (l = 0; l < 1; l++) {
                                    for (k = 0; k < 2; k++) {
                                        app.move_cmd_para[slot][j][l][k] = app.wk_move_cmd_para[j][l][k];
                                    }
                                }
                            }
                        }
                    }
                    break;
                // %y(n) passes n to hen_gold_add once while mes_gold_flg stays set.
                case 'y':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && app.mes_gold_flg == 0) {
                            hen_gold_add(app, num1);
                            app.mes_gold_flg = 1;
                        }
                    }
                    break;
                // %T(...) returns 1. In command modes it places seven values into the row that
                // get_top_msg_idx returns, the seventh value in both columns 6 and 7. When no row
                // is returned, neither the guard bit nor the counter changes, so that occurrence
                // stays unapplied.
                case 'T':
                    ret_flg = 1;
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num6 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num7 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        idx = app.str_num_idx - 1;
                        if (put_cnt >= 65534 && (app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0) {
                            slot = get_top_msg_idx(app);
                            if (slot >= 0) {
                                app.top_msg_tbl[slot][0] = (short)num2;
                                app.top_msg_tbl[slot][1] = (short)num1;
                                app.top_msg_tbl[slot][2] = (short)num3;
                                app.top_msg_tbl[slot][3] = (short)num4;
                                app.top_msg_tbl[slot][4] = (short)num5;
                                app.top_msg_tbl[slot][5] = (short)num6;
                                app.top_msg_tbl[slot][6] = app.top_msg_tbl[slot][7] = (short)num7;
                                app.top_msg_tbl_cnt++;
                                app.top_msg_set_flg |= 1 << (app.top_msg_set_cnt & KEY_DIR_19);
                                app.top_msg_set_cnt++;
                            }
                        }
                    }
                    break;
                // %d sets shared_data.gamPha to 5 in every mode, drawing passes included.
                case 'd':
                    shared_data.gamPha = 5;
                    break;
                // %O(n) calls setFont(0, n) in every mode except 65534, so later runs use that
                // font.
                case 'O':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt != 65534) {
                            setFont(0, num1);
                        }
                        idx = app.str_num_idx - 1;
                    }
                    break;
                // %p(x,y) stores the offset in scr_msg_user_x/y and, in command modes, moves the
                // pen to (x, 458 + y), so %p(20,4) draws from (20, 462).
                case 'p':                       //パーセントp
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534) {
                            app.scr_msg_user_x = num1;
                            app.scr_msg_user_y = num2;
                            x = 0 + num1;
                            y = 458 + num2;
                        }
                        idx = app.str_num_idx - 1;
                    }
                    break;
                // %o(n) calls voice_req_trans with "evoi" and n once while scr_voice_req_flg stays
                // set.
                case 'o':
                    next_c = ps[idx];
                    if (next_c == '(') {
                        app.str_num_idx = idx + 1;
                        num1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                        if (put_cnt >= 65534 && app.scr_voice_req_flg == 0) {
                            voice_req_trans("evoi", num1);
                            app.scr_voice_req_flg = 1;
                        }
                        idx = app.str_num_idx - 1;
                    }
                    break;
                }
                break;
            // Any other character joins the pending run and counts toward char_cnt.
            default:
                sb.Append(put_str);
                sb.Append(code);
                put_str = sb.ToString();
                sb.Length = 0;
                char_cnt++;
                break;
            }
            // Immediate drawing happens when centering is off and either the immediate bit is set
            // or put_cnt is below 65534. Each visible character is drawn as it arrives. With
            // put_cnt 5, characters 1 to 5 are drawn and the loop stops on the fifth with idx
            // still on it. put_cnt 0 draws nothing and stops at the first visible character.
            // put_cnt 65535 draws without a limit.
            if (put_flg > 0 && center_flg == 0 || put_cnt < 65534 && center_flg == 0) {
                if (put_cnt != 65534 && put_str.Length > 0) {
                    if (put_cnt == 65535 || char_cnt <= put_cnt) {
                        code_string_draw(app, put_str, x, y + y_ofs, color_cod, center_flg, deco);
                        x += get_str_width(put_str);
                        put_str = String.Empty;
                        if (put_cnt != 65535 && char_cnt == put_cnt) {
                            break;
                        }
                    } else if (char_cnt > put_cnt) {
                        put_str = String.Empty;
                        break;
                    }
                }
            }
        }
        // Text still pending, such as a centered block or text gathered with immediate drawing
        // off, is drawn here unless the mode is 65534.
        if (put_cnt != 65534 && put_str.Length > 0) {
            code_string_draw(app, put_str, x, y + y_ofs, color_cod, center_flg, deco);
        }
        // The result 1 from %E, %e or %T takes precedence. Otherwise -1 means idx ran off the end,
        // and 0 means len or put_cnt stopped the loop early; a pass that stopped on its fifth
        // character returns 0.
        if (ret_flg != 0) {
            return ret_flg;
        }
        if (idx >= str_len) {
            return -1;
        }
        return 0;
    }
}
