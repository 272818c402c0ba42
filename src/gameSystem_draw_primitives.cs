/*
 * Drawing and setup helpers for the game system: most primitive wrappers turn
 * shared_data.alpha_mode into a blend flag (0 gives 1, 1 gives 2, any other value gives 3) and
 * forward to a matching routine that builds lines, triangle fans or textured quads. Outlines,
 * rotated rectangles, ellipses, rounded rectangles and banded gradients are all assembled from
 * _drawLine, _fillRect and the triangle and polygon calls. alphaKCanvas resets app and shared_data
 * to their start values and must run before paint draws anything, because paint returns early
 * while _init_flg is 0. paint is the per-frame entry: it adjusts timing after a suspend, handles
 * pause, end and error screens, then masks the border. The battle helpers place the 3D camera from
 * btl_cam_dat and keep a six-slot table of enemy positions.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	// Battle cameras by type: position x, y, z, rotation x, y, z, field of view (all types one view).
	float[,] btl_cam_dat = {
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f },
		{ 0f, 2.5f, 6f, 15f, 180f, 0f, 45f }
	};
	/// <summary>
	/// Sixteen packed 0xRRGGBB values, indexed by colour code; fillRectPoly declares a local array
	/// with the same name that hides this field inside that method.
	/// </summary>
	int[] col_tbl = {	// text colours by colour code
		0xffffff, 0xffff00, 0xff6060, 0x60c0ff, 0x60ff60, 0xffa040, 0xc080ff, 0x808080,
		0x000000, 0xff60c0, 0x40ffff, 0xc0c0c0, 0x804000, 0x004080, 0x408000, 0x800000,
	};
	/// <summary>
	/// Has 256 entries; alphaKCanvas zeroes the first SYS_KEY_BUTTON_ON of them, so that constant
	/// must not exceed 256.
	/// </summary>
	int[] img_load_type = new int[256];
	/// <summary>
	/// Set to 0 by alphaKCanvas.
	/// </summary>
	int ios_flg;

    /// <summary>
    /// Mode 0 maps to flag 1, mode 1 to flag 2, and any other value, negatives included, to flag 3;
    /// app is not passed on.
    /// </summary>
    private void fillRectHalfAng(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color, int ang) {
		if (shared_data.alpha_mode == 0) {
			this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		} else if (shared_data.alpha_mode == 1) {
			this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		} else {
			this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

	/// <summary>
	/// drawPoly_col takes a colour table plus its length, so the single colour is wrapped in a
	/// one-element array that gives one solid colour.
	/// </summary>
	private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg) {
		int[] col_tbl = new int[1];
		col_tbl[0] = color;
		this.drawPoly_col(x, y, wh, ht, 0, col_tbl, col_tbl.Length, flg);
	}

	/// <summary>
	/// Same alpha_mode to flag mapping as fillRectHalfAng.
	/// </summary>
	private void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color) {
		if (shared_data.alpha_mode == 0) {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
		} else if (shared_data.alpha_mode == 1) {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
		} else {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
		}
	}

	/// <summary>
	/// Vertices are packed as x1, y1, x2, y2, x3, y3, hence the count 6, with a one-entry colour
	/// table.
	/// </summary>
	private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg) {
		this.drawTriangle_col(new int[] {x1, y1, x2, y2, x3, y3}, 6, 0, new int[] {color}, 1, flg);
	}

	/// <summary>
	/// app.all_idx maps an image index to the texture that holds it; the clip rectangle passed on
	/// is all zeros.
	/// </summary>
	private void drawTex3D(gameSystem.GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		this.drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
	}

	private void drawTex3D_img(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		this.drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}

	/// <summary>
	/// all_ptn stores four values per image (source x, source y, width, height), each masked to its
	/// low 16 bits; size is a percentage, so a 64 by 32 pattern at size 50 gives draw_w 32 and
	/// draw_h 16, and integer division truncates.
	/// </summary>
	private void drawTex3D_img_sub(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch) {
		int index = img_idx * 4;
		int ptn_w = 65535 & (int)app.all_ptn[index + 2];
		int ptn_h = 65535 & (int)app.all_ptn[index + 3];
		int draw_w = ptn_w * size / 100;
		int draw_h = ptn_h * size / 100;
		// Nothing is drawn or flushed when tex_idx is negative or the texture has not finished
		// loading.
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
			int draw_x = x;
			int draw_y = y;
			// Odd trans_mode values 1, 3, 5 and 7 swap the drawn width and height; ptn_w is the
			// temporary, so it no longer holds the pattern width after the swap.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
				ptn_w = draw_w;
				draw_w = draw_h;
				draw_h = ptn_w;
			}
			if (x < 0) {
				draw_w += x;
				x = 0;
			}
			if (y < 0) {
				draw_h += y;
				y = 0;
			}
			// drawTex_base receives the position saved before any clamping and the unscaled source
			// rectangle, with size as its scale percent.
			this.drawTex_base(app, tex_idx, draw_x, draw_y, z, alpha_flg, 65535 & (int)app.all_ptn[index], 65535 & (int)app.all_ptn[index + 1], 65535 & (int)app.all_ptn[index + 2], 65535 & (int)app.all_ptn[index + 3], size);
			this.i3d_flush(app);
		}
	}

	/// <summary>
	/// Width and height come from app._tex_size; a nonzero center_flg treats x, y as the centre, so
	/// a 64 by 32 texture at (100, 100) starts at (68, 84). The scale is app.draw_tex_scale, which
	/// alphaKCanvas sets to 100.
	/// </summary>
	private void drawTex(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg) {
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
			int w = app._tex_size[tex_idx][0];
			int h = app._tex_size[tex_idx][1];
			if (center_flg != 0) {
				x -= w / 2;
				y -= h / 2;
			}
			this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, w, h, app.draw_tex_scale);
			// With clip_flg 2 the flush is left to the caller, so several draws can go out
			// together.
			if (clip_flg != 2) {
				this.i3d_flush(app);
			}
		}
	}

	/// <summary>
	/// cut_tbl is {source x, source y, width, height}; centring uses the cut size rather than the
	/// whole texture, and the scale is fixed at 100.
	/// </summary>
	private void drawTex_cut(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl) {
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx]) {
			if (center_flg != 0) {
				x -= cut_tbl[2] / 2;
				y -= cut_tbl[3] / 2;
			}
			this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
			this.i3d_flush(app);
		}
	}

	private void drawTex_base(gameSystem.GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size )
	{
		// nothing to do here
	}

	/// <summary>
	/// Only when ang and hanten are both zero does the plain quad path run; otherwise the angle
	/// variant gets both values. The flag comes from alpha_mode as in the other helpers.
	/// </summary>
	private void drawTexHalf(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten) {
		if (ang == 0 && hanten == 0) {
			if (shared_data.alpha_mode == 0) {
				this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
			} else if (shared_data.alpha_mode == 1) {
				this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
			} else {
				this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
			}
		} else if (shared_data.alpha_mode == 0) {
			this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
		} else if (shared_data.alpha_mode == 1) {
			this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
		} else {
			this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
		}
	}

	/// <summary>
	/// Same alpha_mode to flag mapping, with no angle or flip variant.
	/// </summary>
	private void drawTexNorHalf(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th) {
		if (shared_data.alpha_mode == 0) {
			this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
		} else if (shared_data.alpha_mode == 1) {
			this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
		} else {
			this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
		}
	}

	private void drawTexPoly(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg) {
		// nothing to do here
	}

	private void drawTexPolyAng(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten) {
		// nothing to do here
	}

	private void drawTexNorPoly(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg) {
		// nothing to do here
	}

	/// <summary>
	/// Outline version: ang 0 takes the axis-aligned path and any other angle builds rotated
	/// corners.
	/// </summary>
	private void drawRectHalf(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int ang) {
		if (ang == 0) {
			if (shared_data.alpha_mode == 0) {
				this.drawRectPoly(app, x, y, z, w, h, color, 1);
			} else if (shared_data.alpha_mode == 1) {
				this.drawRectPoly(app, x, y, z, w, h, color, 2);
			} else {
				this.drawRectPoly(app, x, y, z, w, h, color, 3);
			}
		} else if (shared_data.alpha_mode == 0) {
			this.drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
		} else if (shared_data.alpha_mode == 1) {
			this.drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
		} else {
			this.drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
		}
	}

	/// <summary>
	/// Edges run clockwise from the top-left corner, and the right and bottom edges lie at x + w
	/// and y + h.
	/// </summary>
	private void drawRectPoly(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg) {
		this.drawLinePoly(x, y, x + w, y, z, color, flg);
		this.drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		this.drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		this.drawLinePoly(x, y + h, x, y, z, color, flg);
	}

	/// <summary>
	/// Corners are kept in a ring, so each edge joins point k to point k+1 and the last edge closes
	/// back to point 0.
	/// </summary>
	private void drawRectPolyAng(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// create a ring array of points, where each is x,y
		// Note: we want the ability to rotate, so we must create this array prior to rotating
		int[] points = new int[] { x + 0, y + 0, 		// left-top
								   x + w, y + 0, 		// right-top
								   x + w, y + h,		// right-bottom
								   x + 0, y + h};		// left-bottom
		
		// The angle is negated and wrapped into 0..359 before rotation: 30 becomes 330, and -400
		// becomes 40.
		if (ang != 0) {
			ang *= -1;
			while (ang >= 360) {
				ang -= 360;
			}
			while (ang < 0) {
				ang += 360;
			}
			
			// for each x,y we will rotate as a unit
			app.e_pos[0] = points[0];
			// app.e_pos is the in/out buffer for spr_rotate2: each corner is loaded, rotated in
			// place and read back, which overwrites whatever e_pos held before. w >> 1 truncates,
			// so a width of 5 puts the pivot 2 pixels in.
			app.e_pos[1] = points[1];
			// The pivot is the rectangle's centre, (x + w/2, y + h/2). This matches the corner
			// list, where the bottom edge sits at y + h.
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), app.e_pos);
			points[0] = app.e_pos[0];
			points[1] = app.e_pos[1];
			
			app.e_pos[0] = points[2];
			app.e_pos[1] = points[3];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), app.e_pos);
			points[2] = app.e_pos[0];
			points[3] = app.e_pos[1];
			
			app.e_pos[0] = points[4];
			app.e_pos[1] = points[5];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), app.e_pos);
			points[4] = app.e_pos[0];
			points[5] = app.e_pos[1];
			
			app.e_pos[0] = points[6];
			app.e_pos[1] = points[7];
			this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), app.e_pos);
			points[6] = app.e_pos[0];
			points[7] = app.e_pos[1];
		}
		
		// Draw 4 sides of the rect.  Each side has a start and end x,y
		this.drawLinePoly(points[0], points[1], points[2], points[3], z, color, flg);
		this.drawLinePoly(points[2], points[3], points[4], points[5], z, color, flg);
		this.drawLinePoly(points[4], points[5], points[6], points[7], z, color, flg);
		this.drawLinePoly(points[6], points[7], points[0], points[1], z, color, flg);
	}

	/// <summary>
	/// Same alpha_mode to flag mapping, drawing one line.
	/// </summary>
	private void drawLineHalf(gameSystem.GameLib app, int x, int y, int x2, int y2, int z, int color) {
		if (shared_data.alpha_mode == 0) {
			this.drawLinePoly(x, y, x2, y2, z, color, 1);
		} else if (shared_data.alpha_mode == 1) {
			this.drawLinePoly(x, y, x2, y2, z, color, 2);
		} else {
			this.drawLinePoly(x, y, x2, y2, z, color, 3);
		}
	}

	/// <summary>
	/// The packed colour is split into three channel bytes and set before every line, so the
	/// current colour afterwards is the last line's colour.
	/// </summary>
	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg) {
		setColor( (color >> KEY_DIR_4) & 255, (color >> 8) & 255, color & 255, 0);
		this._drawLine(x, y, x2, y2);
	}

	/// <summary>
	/// Same alpha_mode to flag mapping, drawing an elliptical arc outline.
	/// </summary>
	private void drawCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (shared_data.alpha_mode == 0) {
			this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (shared_data.alpha_mode == 1) {
			this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		} else {
			this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}

	/// <summary>
	/// Steps from fast_angle in increments of KEY_DIR_6 while i &lt;= angle_max and draws the chord
	/// from i to i + KEY_DIR_6, so the last chord can pass angle_max by up to one step; nothing is
	/// drawn if fast_angle &gt; angle_max. cos_get and sin_get are fixed-point, with _KEY_DIR_4 as
	/// their unit. Separate rx and ry give an ellipse, and the int cast truncates toward zero.
	/// </summary>
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg) {
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_6) {
			int next_angle = i + KEY_DIR_6;
			var px1 = (int)(this.cos_get(i) * rx / _KEY_DIR_4);
			var py1 = (int)(this.sin_get(i) * ry / _KEY_DIR_4);
			var px2 = (int)(this.cos_get(next_angle) * rx / _KEY_DIR_4);
			var py2 = (int)(this.sin_get(next_angle) * ry / _KEY_DIR_4);
			this.drawLinePoly(px1 + cen_x, py1 + cen_y, px2 + cen_x, py2 + cen_y, z, color, flg);
		}
	}

	/// <summary>
	/// Same alpha_mode to flag mapping, drawing a filled wedge.
	/// </summary>
	private void fillCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (shared_data.alpha_mode == 0) {
			this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (shared_data.alpha_mode == 1) {
			this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		} else {
			this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}

	/// <summary>
	/// Same stepping as drawCirclePoly, but each step fills a triangle from the centre, forming a
	/// fan.
	/// </summary>
	private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg) {
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_6) {
			int next_angle = i + KEY_DIR_6;
			var px1 = (int)(this.cos_get(i) * rx / _KEY_DIR_4);
			var py1 = (int)(this.sin_get(i) * ry / _KEY_DIR_4);
			var px2 = (int)(this.cos_get(next_angle) * rx / _KEY_DIR_4);
			var py2 = (int)(this.sin_get(next_angle) * ry / _KEY_DIR_4);
			this.fillTrianglePoly(px1 + cen_x, py1 + cen_y, px2 + cen_x, py2 + cen_y, cen_x, cen_y, z, color, flg);
		}
	}

	/// <summary>
	/// Two-colour wedge fill: the channels of col and col2 are unpacked with the same shifts that
	/// later repack them. Both angles are moved back by 90 degrees, so the sweep starts a quarter
	/// turn earlier in cos_get/sin_get terms.
	/// </summary>
	private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg) {
		int r1 = col >> KEY_DIR_4 & 255;
		int g1 = col >> 8 & 255;
		int b1 = col & 255;
		int r2 = col2 >> KEY_DIR_4 & 255;
		int g2 = col2 >> 8 & 255;
		int b2 = col2 & 255;
		fast_angle -= 90f;
		angle_max -= 90f;
		// The range is cut into 20 steps: 0 to 360 becomes -90 to 270 in steps of 18.
		float step = (angle_max - fast_angle) / 20f;
		float angle = fast_angle;
		int cnt = 0;
		while (angle <= angle_max) {
			float next_angle = angle + step;
			// Keeps the last wedge from going past angle_max.
			if (next_angle > angle_max) {
				next_angle = angle_max;
			}
			// The colour moves from col toward col2 using cnt / KEY_DIR_8, not the wedge count, so
			// it reaches col2 exactly when cnt equals KEY_DIR_8.
			int r = r1 + (r2 - r1) * cnt / KEY_DIR_8;
			int g = g1 + (g2 - g1) * cnt / KEY_DIR_8;
			int b = b1 + (b2 - b1) * cnt / KEY_DIR_8;
			// Angles are truncated to whole degrees before the table lookup.
			var px1 = (int)(this.cos_get((int)angle) * rx / _KEY_DIR_4);
			var py1 = (int)(this.sin_get((int)angle) * ry / _KEY_DIR_4);
			var px2 = (int)(this.cos_get((int)next_angle) * rx / _KEY_DIR_4);
			var py2 = (int)(this.sin_get((int)next_angle) * ry / _KEY_DIR_4);
			this.fillTrianglePoly(px1 + cen_x, py1 + cen_y, px2 + cen_x, py2 + cen_y, cen_x, cen_y, z, (r << KEY_DIR_4) + (g << 8) + b, flg);
			angle += step;
			cnt++;
		}
	}

	/// <summary>
	/// The corner size is clamped to the box, then three rectangles form a cross: a top strip
	/// between the corners, a full-width middle band and a bottom strip. Four quarter-ellipses with
	/// radii half_rw and half_rh fill the corners. With w 100, h 40 and rw = rh = 20, the strips
	/// are 80 by 10 at y and y + 30, and the band is 100 by 20 at y + 10.
	/// </summary>
	private void fillRoundRectPoly(gameSystem.GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg) {
		if (rw > w) {
			rw = w;
		}
		if (rh > h) {
			rh = h;
		}
		int half_rw = rw / 2;
		int half_rh = rh / 2;
		this.fillRectPoly(x + half_rw, y, z, w - rw, half_rh, color, flg);
		this.fillRectPoly(x, y + half_rh, z, w, h - rh, color, flg);
		this.fillRectPoly(x + half_rw, y + h - half_rh, z, w - rw, half_rh, color, flg);
		this.fillCirclePoly(half_rw, half_rh, x + half_rw, y + half_rh, z, color, 180, 269, flg);
		this.fillCirclePoly(half_rw, half_rh, x + w - half_rw, y + half_rh, z, color, 270, 359, flg);
		// The two bottom corner centres are raised by one pixel compared with the bottom strip.
		this.fillCirclePoly(half_rw, half_rh, x + w - half_rw, y + h - half_rh - 1, z, color, 0, 89, flg);
		this.fillCirclePoly(half_rw, half_rh, x + half_rw, y + h - half_rh - 1, z, color, 90, 179, flg);
	}

	private void i3d_flush(gameSystem.GameLib app)
	{
		// nothing to do here
	}

	/// <summary>
	/// Sets the drawing colour and records it in shared_data.now_col, so later code can read the
	/// current colour.
	/// </summary>
	private void __setColor(gameSystem.GameLib app, int col) {
		this._setColor(col);
		shared_data.now_col = col;
	}

	/// <summary>
	/// Only stores the value; nothing is drawn here.
	/// </summary>
	private void setHutiColor(gameSystem.GameLib app, int col) {
		app.huti_col = col;
	}

	private void setShadowColor(gameSystem.GameLib app, int col) {
		app.shadow_col = col;
	}

	/// <summary>
	/// Vertical gradient from col at the top row to col2 at the bottom row, with each row's
	/// channels interpolated by integer division over h - 1; h of 0 draws nothing.
	/// </summary>
	private void gradation(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int gradient_rs = col >> KEY_DIR_4 & 255;
		int gradient_gs = col >> 8 & 255;
		int gradient_bs = col & 255;
		int gradient_re = col2 >> KEY_DIR_4 & 255;
		int gradient_ge = col2 >> 8 & 255;
		int gradient_be = col2 & 255;
		int prev = -1;
		int prev_start_y = 0;
		int draw_h = 0;
		int small_drew_h_cnt = 0;
		int gradient_r = 0;
		int gradient_g = 0;
		int gradient_b = 0;
		// Rows are merged into bands: small_drew_h_cnt counts colour changes since the last fill,
		// and a rectangle is filled at the second change. It runs from prev_start_y through the
		// current row in the colour just before the change. With every channel going from 0 to 4
		// over h = 5, rows 0–1 get level 0, rows 2–3 level 2, and row 4 is left for the tail fill.
		for (int i = 0; i < h; i++) {
			gradient_r = gradient_rs + (gradient_re - gradient_rs) * i / (h - 1);
			gradient_g = gradient_gs + (gradient_ge - gradient_gs) * i / (h - 1);
			gradient_b = gradient_bs + (gradient_be - gradient_bs) * i / (h - 1);
			draw_h++;
			// Packed colours are compared, so any channel change counts.
			if (prev != (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b) {
				if (small_drew_h_cnt >= 1) {
					if (prev != -1) {
						this.__setColor(app, prev);
						this._fillRect(x, y + prev_start_y, w, draw_h);
					} else {
						this.__setColor(app, (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b);
						this._drawLine(x, y, x + w - 1, y);
					}
					prev_start_y = i + 1;
					draw_h = 0;
					small_drew_h_cnt = 0;
				} else {
					small_drew_h_cnt++;
				}
				prev = (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b;
			}
		}
		// Fills the rows left over since the last band with the final row's colour.
		if (draw_h != 0) {
			this.__setColor(app, (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b);
			this._fillRect(x, y + prev_start_y, w, draw_h);
		}
	}

	/// <summary>
	/// Horizontal counterpart of gradation: the same band merging over columns, from col at the
	/// left to col2 at the right, with widths in place of heights.
	/// </summary>
	private void gradationV(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		int gradient_rs = col >> KEY_DIR_4 & 255;
		int gradient_gs = col >> 8 & 255;
		int gradient_bs = col & 255;
		int gradient_re = col2 >> KEY_DIR_4 & 255;
		int gradient_ge = col2 >> 8 & 255;
		int gradient_be = col2 & 255;
		int prev = -1;
		int prev_start_x = 0;
		int draw_w = 0;
		int small_drew_w_cnt = 0;
		int gradient_r = 0;
		int gradient_g = 0;
		int gradient_b = 0;
		for (int i = 0; i < w; i++) {
			gradient_r = gradient_rs + (gradient_re - gradient_rs) * i / (w - 1);
			gradient_g = gradient_gs + (gradient_ge - gradient_gs) * i / (w - 1);
			gradient_b = gradient_bs + (gradient_be - gradient_bs) * i / (w - 1);
			draw_w++;
			if (prev != (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b) {
				if (small_drew_w_cnt >= 1) {
					if (prev != -1) {
						this.__setColor(app, prev);
						this._fillRect(x + prev_start_x, y, draw_w, h);
					} else {
						this.__setColor(app, (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b);
						this._drawLine(x, y, x, y + h - 1);
					}
					prev_start_x = i + 1;
					draw_w = 0;
					small_drew_w_cnt = 0;
				} else {
					small_drew_w_cnt++;
				}
				prev = (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b;
			}
		}
		// Fills the columns left over since the last band with the final column's colour.
		if (draw_w != 0) {
			this.__setColor(app, (gradient_r << KEY_DIR_4) + (gradient_g << 8) + gradient_b);
			this._fillRect(x + prev_start_x, y, draw_w, h);
		}
	}
	/// <summary>
	/// Size comes from pattern 231. When this key is the cursor key (csr == idx) and
	/// sys_save[KEY_DIR_19] is set, bit 8192 is added to the window priority. The label is centred
	/// at x + key_w / 2 in font size KEY_DIR_24, then the font goes back to KEY_DIR_12 before the
	/// key is registered with its rectangle.
	/// </summary>
	private void draw_ptn_key(GameLib app, String str, int x, int y, int key, int idx, int csr) {
		int key_w = this.get_ptn_width(app, 231);
		int key_h = this.get_ptn_height(app, 231);
		int img = 100;
		this.__setColor(app, 0xFFFFFF);
		if (this.icade_active && csr == idx && this.shared_data.sys_save[KEY_DIR_19] != 0) {
			img = this.icade_col_par_get();
		}
		int pri = 1;
		if (csr == idx && this.shared_data.sys_save[KEY_DIR_19] != 0) {
			pri |= 8192;
		}
		this.window_draw3(app, x, y, 0, 0, pri);
		this.setFont(0, KEY_DIR_24);
		this.drawStringCenter(str, x + key_w / 2, y + KEY_DIR_4 + 2);
		this.setFont(0, KEY_DIR_12);
		this.sys_key_req_num_tag(idx, 1);
		this.sys_key_req(key, x, y, key_w, key_h, 1, 2);
	}

	/// <summary>
	/// The memory init calls run first, so the field assignments below overwrite anything they set.
	/// </summary>
	public void alphaKCanvas(gameSystem.GameLib app) {
		app.init_flg = 0;
		this.app_mem_init(app);
		this.gctrl_mem_init(app);
		app.offWidth = app._offwidth;
		app.offHeight = app._offheight;
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		this._setSoftLabel(app, 0, string.Empty);
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		this._setSoftLabel(app, 1, string.Empty);
		shared_data.joy = shared_data.joyTrg = shared_data.joyOld = app.joyCnt = shared_data.joy_wait = app.joy_mem = 0L;
		app.key_stat = 0;
		// The random state is set to fixed constants, so whatever reads srnd_* starts from the
		// same state after every reset.
		app.srnd_num = 13L;
		app.srnd_x = 123456789L;
		app.srnd_y = 362436069L;
		app.srnd_z = 521288629L;
		app.srnd_w = 88675123L;
		app.sysTim = 0;
		shared_data.gamPha = 0;
		app.gamMod = 0;
		app.errNum = 0;
		app.datIni = 0;
		app.fonty = 0;
		app.fontHeight = KEY_DIR_3;
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		this.setHutiColor(app, 0);
		this.setFont(0, KEY_DIR_12);
		app.scrn_width = app.width;
		app.scrn_height = app.height;
		app.trans_mode = 0;
		app.nearest_mode = 0;
		app.color_kye_mode = 1;
		app.sync_time = 90;
		app.cut_cancel_flg = 0;
		for (int i = 0; i < 59; i++) {
			app.img_type_tbl[i] = 0;
		}
		app.intFlg = (app._intEve = false);
		// All system save entries below SYS_KEY_BUTTON_ON are cleared first, then the listed ones
		// get their default values.
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			this.shared_data.sys_save[i] = 0;
		}
		this.shared_data.sys_save[2] = KEY_DIR_ANA_ALL;
		this.shared_data.sys_save[KEY_DIR_14] = KEY_DIR_ANA_ALL;
		this.shared_data.sys_save[KEY_DIR_15] = 75;
		this.shared_data.sys_save[4] = 0;
		this.shared_data.sys_save[3] = 1;
		this.shared_data.sys_save[6] = 1;
		this.shared_data.sys_save[KEY_DIR_7] = 0;
		this.shared_data.sys_save[KEY_DIR_8] = 0;
		this.shared_data.sys_save[KEY_DIR_9] = 1;
		this.shared_data.sys_save[KEY_DIR_10] = 1;
		this.shared_data.sys_save[KEY_DIR_11] = 0;
		this.shared_data.sys_save[KEY_DIR_12] = 0;
		this.shared_data.sys_save[KEY_DIR_13] = 1;
		this.shared_data.sys_save[KEY_DIR_25] = 1;
		this.icade_btn_data_init();
		app._init_flg = 1;
		app.item_chk_cnt = 1;
		app.map_reload_flg = 0;
		app.draw_tex_scale = 100;
		app.enco_chk_flg = 0;
		app.keep_data_chk_start = 0;
		app.gage_disp_flg = 0;
		app.map_op_del_flg = false;
		app.gamPhaMem = 0;
		app.btl_voi_road_idx = 0;
		// -1 in all_img marks an image slot as empty.
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			this.shared_data.all_img[i] = -1;
			this.img_load_type[i] = 0;
		}
		this.font_init();
		app.efe_end_next_pha = 0;
		// Seven player names come from chr_name_tbl when gameSystem.japan is set, and from
		// e_chr_name_tbl otherwise.
		for (int i = 0; i < 7; i++) {
			if (gameSystem.japan) {
				app.ply_name_tbl[i] = gameSystem.chr_name_tbl[i];
			} else {
				app.ply_name_tbl[i] = gameSystem.e_chr_name_tbl[i];
			}
		}
		this.movie_loop_cnt = 0;
		this.back_draw_cnt = 0;
		this.menu_stat_img_set_flg = 0;
		// Paths are read between the plugin init and end calls.
		Binding.exe_plugin_init();
		this.sdcard_path = Binding.sdcard_path;
		this.mem_path = Binding.mem_path;
		Binding.exe_plugin_end();
		this.g2d_init(screen_width, screen_height);
		this.ios_flg = 0;
		this.news_window_init();
	}

	/// <summary>
	/// When resuming after a suspend, startGameTime moves forward by the time spent suspended, so
	/// elapsed time leaves out the pause. For example, a start of 1000, a suspend at 5000 and a
	/// resume at 8000 give a new start of 4000, and elapsed time stays 4000.
	/// </summary>
	public void paint(gameSystem.GameLib app) {
		if (app.startGameTime != 0L && app.suspendTime != 0L) {
			long now = this.currentTimeMillis();
			now -= app.suspendTime;
			// Guards against negative values from clock changes or overflow by falling back to the
			// old start or to the current time.
			if (now < 0L) {
				now = 0L;
			}
			now += app.startGameTime;
			if (now < 0L) {
				now = app.startGameTime;
				if (now < 0L) {
					now = this.currentTimeMillis();
				}
			}
			app.startGameTime = now;
			app.suspendTime = 0L;
			// Input state is cleared, so keys held across the suspend do not fire.
			this.key_buf_clear();
			this.shared_data.joy = (this.shared_data.joyTrg = (this.shared_data.joyOld = (app.joyCnt = (this.shared_data.joy_wait = (app.joy_mem = 0L)))));
		}
		// Past the first end frame, only a black 960 by 640 screen and the end dialog are drawn.
		if (app.game_end_flg > 1) {
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			this.req_flush(1);
			this.g2d_req_init(this.layer_zoom[this.cam_layer]);
			this.draw_end_dialog(app);
			return;
		}
		// The first frame after a pause sets joy_wait to 5 and sets the map redraw flag; it draws
		// black only when no return-to-title, gauge or dialog is active, and it always returns.
		if (this.shared_data.err_code == 0 && app.Pause_flg != 0) {
			app.map_rewrite_flg = 1;
			this.shared_data.joy_wait = 5L;
			app.Pause_flg = 0;
			if (this.shared_data.gamPha == 10) {
				app.pause_bgm_flg = 1;
			}
			this.vib_time_set(app, 99);
			if (app.ret_title != 0 || app.draw_gage_flg != 0 || this.shared_data.dialogFlg != 0) {
				if (app.ret_title != 0) {
					app.ret_title = 2;
				}
				return;
			}
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			return;
		}
		// Until alphaKCanvas has set _init_flg, frames draw nothing unless an error is pending.
		if (this.shared_data.err_code == 0 && app._init_flg == 0) {
			return;
		}
		if (this.shared_data.err_code == 0) {
			if (this.shared_data.dialogFlg != 0 || app.draw_gage_flg == 0) {
				// paint_sub_flg blocks re-entry if paint runs again while paint_sub is still
				// working.
				if (app.paint_sub_flg == 0) {
					app.paint_sub_flg = 1;
					this.paint_sub(app);
					app.paint_sub_flg = 0;
				}
			} else {
				this.draw_gage(app, app.draw_gage_len);
			}
		} else {
			this.shared_data.not_flip_cnt = 0;
			this._paint_err(app);
		}
		// End flag 1 draws one full-screen fill and becomes 2, so later frames take the end-dialog
		// path.
		if (app.game_end_flg == 1) {
			this.fillRectRGB(0, 0, 960, 640, int.MinValue, 0, 1);
			app.game_end_flg = 2;
		}
		// With clipping off, black bars are drawn just outside the 960 by 640 area, widened by
		// screen_ofx on each side, before clipping is turned back on.
		this.clip_enable_flg = false;
		this.__setColor(app, 0);
		this._fillRect(-screen_ofx - 10, -10, screen_width + KEY_DIR_8, 10);
		this._fillRect(-screen_ofx - 10, 640, screen_width + KEY_DIR_8, 10);
		this._fillRect(-screen_ofx - 10, 0, 11, 640);
		this._fillRect(960 + screen_ofx, 0, 10, 640);
		this.clip_enable_flg = true;
	}

	/// <summary>
	/// Runs only when type differs from app.btl_gcam_type. Mode 0 places the camera at once from
	/// the type's btl_cam_dat row; any other mode queues timed move and rotate requests. Note that
	/// bias_z is added to the x component and bias_x to the z component.
	/// </summary>
	private void set_3d_camera(gameSystem.GameLib app, int type, int mode, int time, int wait) {
		if (app.btl_gcam_type != type) {
			int emy_sum_l = 0;
			int emy_sum_r = 0;
			float bias_x = 0f;
			float bias_y = bias_x;
			float bias_z = bias_x;
			if (mode == 0) {
				app._cam = new Vector3(this.btl_cam_dat[type, 0] + bias_z, this.btl_cam_dat[type, 1] + bias_y, this.btl_cam_dat[type, 2] + bias_x);
				app._rot = Quaternion.Euler(this.btl_cam_dat[type, 3], this.btl_cam_dat[type, 4], this.btl_cam_dat[type, 5]);
				app.field_of_view = this.btl_cam_dat[type, 6];
				this.mov_rol_req_reset(app);
			} else {
				// For type 2, the first and last columns 0..2 that hold a live enemy in areas 4–6
				// or 7–9 set emy_sum_l and emy_sum_r as column - 1. With only column 0 occupied
				// the sum is -2, which moves the camera by +1.2 in x and +0.2 in y and z.
				if (type == 2) {
					if (app.forward_cnt != 3 && app.back_cnt != 3) {
						// When this flag bit is set on the btl_ply_max entry, the enemy scan is
						// skipped and only an x offset of 1.9 applies.
						if ((app.btl_chr_flg2[(int)this.shared_data.btl_ply_max] & 0x04000000) == 0) {
							for (int i = 0; i < 3; i++) {
								if (this.area_chr_chk(app, 4 + i, 1) != 0 && app.btl_chr_hp[(int)this.area_emy_idx_get(app, 4 + i)] > 0 || this.area_chr_chk(app, 7 + i, 1) != 0 && app.btl_chr_hp[(int)this.area_emy_idx_get(app, 7 + i)] > 0) {
									emy_sum_l = i - 1;
									break;
								}
							}
							for (int i = 2; i >= 0; i--) {
								if (this.area_chr_chk(app, 4 + i, 1) != 0 && app.btl_chr_hp[(int)this.area_emy_idx_get(app, 4 + i)] > 0 || this.area_chr_chk(app, 7 + i, 1) != 0 && app.btl_chr_hp[(int)this.area_emy_idx_get(app, 7 + i)] > 0) {
									emy_sum_r = i - 1;
									break;
								}
							}
							if (app.back_cnt == 0) {
								bias_z = 0.03f;
								bias_y = 0.6f;
								bias_x = 2.3f;
							}
						} else {
							bias_z = 1.9f;
						}
					}
				}
				if (emy_sum_l + emy_sum_r != 0) {
					this.btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(this.btl_cam_dat[type, 0] + -0.6f * (emy_sum_l + emy_sum_r) + bias_z, this.btl_cam_dat[type, 1] + -0.1f * (emy_sum_l + emy_sum_r) + bias_y, this.btl_cam_dat[type, 2] + -0.1f * (emy_sum_l + emy_sum_r) + bias_x), this.btl_cam_dat[type, 6], time, wait);
				} else {
					this.btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(this.btl_cam_dat[type, 0] + bias_z, this.btl_cam_dat[type, 1] + bias_y, this.btl_cam_dat[type, 2] + bias_x), this.btl_cam_dat[type, 6], time, wait);
				}
				// The rotation always comes straight from the table, with no bias.
				this.btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(this.btl_cam_dat[type, 3], this.btl_cam_dat[type, 4], this.btl_cam_dat[type, 5]), time, wait);
			}
			app.btl_gcam_type = type;
		}
	}

	/// <summary>
	/// Area 10 maps to 4 and higher areas drop by 6, then 4 is subtracted to give a slot: area 7
	/// goes to slot 3, and area 11 to slot 1. Sizes 4 and 2 fill the same column in both rows, so
	/// area 8 with size 2 sets slots 1 and 4.
	/// </summary>
	private void area_emy_idx_set(gameSystem.GameLib app, int area, int idx, int size) {
		if (area == 10) {
			area = 4;
		} else if (area >= 10) {
			area -= 6;
		}
		area -= 4;
		if (size == 4 || size == 2) {
			app.area_emy_idx_tbl[area % 3] = (sbyte) idx;
			app.area_emy_idx_tbl[area % 3 + 3] = (sbyte) idx;
		} else {
			app.area_emy_idx_tbl[area] = (sbyte) idx;
		}
	}

	/// <summary>
	/// Returns 1 if a free spot exists, else 0, skipping the middle column (i % 3 == 1). Sizes 4, 2
	/// and 1 check only areas 4 and 6, with sizes 4 and 2 also needing areas 7 and 9 free. Other
	/// sizes check areas 4, 6, 7 and 9.
	/// </summary>
	private int area_free_chk(gameSystem.GameLib app, int size) {
		int result = 0;
		int max = 6;
		if (size == 4 || size == 2 || size == 1) {
			max = 3;
		}
		int i;
		for (i = 0; i < max; i++) {
			if (i % 3 != 1) {
				if (size == 4 || size == 2) {
					if (this.area_chr_chk(app, 4 + i, 1) == 0 && this.area_chr_chk(app, 4 + i + 3, 1) == 0) {
						break;
					}
				}else if (this.area_chr_chk(app, 4 + i, 1) == 0) {
					break;
				}
			}
		}
		if (i != max) {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Clears every slot holding idx; an idx of -1 clears all six.
	/// </summary>
	private void area_data_del(gameSystem.GameLib app, int idx) {
		for (int i = 0; i < 6; i++) {
			if (app.area_emy_idx_tbl[i] == idx || idx == -1) {
				app.area_emy_idx_tbl[i] = -1;
			}
		}
	}

	/// <summary>
	/// Uses the first of KEY_DIR_4 rows whose first column is -1, stores the values as shorts and
	/// sets column 4 to 0. If every row is busy, the request is dropped.
	/// </summary>
	private void btl_chr_alpha_req_set(gameSystem.GameLib app, int idx, int alpha, int time, int wait) {
		for (int i = 0; i < KEY_DIR_4; i++) {
			if (app.btl_chr_alpha_req[i, 0] == -1) {
				app.btl_chr_alpha_req[i, 0] = (short) idx;
				app.btl_chr_alpha_req[i, 1] = (short) alpha;
				app.btl_chr_alpha_req[i, 2] = (short) time;
				app.btl_chr_alpha_req[i, 3] = (short) wait;
				app.btl_chr_alpha_req[i, 4] = 0;
				break;
			}
		}
	}
}
