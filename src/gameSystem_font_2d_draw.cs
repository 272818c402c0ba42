/*
 * Builds the per-frame draw request list for 2D sprites, rectangles, lines, triangles and text,
 * plus a few 3D camera and quad helpers. Each draw call writes one numbered slot (vertices,
 * colors, UVs, vertex count, flags) at req_cnt and then advances req_cnt, so slot order is draw
 * order. Text glyphs only reserve a slot in font_str_req_dict, and dynamic_font_pos_recalc fills
 * those slots later once every character has been requested from the font. The clip rectangle,
 * draw offsets, current color req_col2 and font_size are shared state read by most calls.
 * tex_font_get and tex_font_dat_read build and reload a per-character metrics table saved as
 * font_dat.bytes.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	int bold_col;
	bool bold_flg;
	int bold_type;
	int clip_h;
	int clip_w;
	int clip_x;
	int clip_y;
	float draw_ofx;
	float draw_ofy;
	float draw_pofs;
	int end_cam_layer;
	int font_render_flg;
	int font_size;
	/// <summary>
	/// Glyph requests waiting for geometry, keyed by the request slot each one reserved;
	/// dynamic_font_pos_recalc empties it after filling those slots.
	/// </summary>
	System.Collections.Generic.Dictionary<int,FontStrReqPos> font_str_req_dict = new System.Collections.Generic.Dictionary<int,FontStrReqPos>();
	float pofs;
	int req_cnt;
	/// <summary>
	/// Per-slot corner colors and UVs exist for 2000 slots, so req_cnt must stay below 2000 between
	/// resets.
	/// </summary>
	Color[][] req_col = System.Array.ConvertAll(new Color[2000][], r => new Color[4]);
	Color req_col2;
	Vector2[][] req_uv = System.Array.ConvertAll(new Vector2[2000][], r => new Vector2[4]);
	/// <summary>
	/// Clip stack for setClipPush and setClipPop, holding at most 10 saved rectangles of x, y, w,
	/// h.
	/// </summary>
	int[][] save_clip = System.Array.ConvertAll(new int[10][], r => new int[4]);
	int save_clip_idx;
	Font tex_font_res;
	int tex_font_st;
	string tex_font_str = "";	// the characters tex_font_put lays out (none)
	/// <summary>
	/// Per-character metrics, 8 ints each: [0] left edge and [1] top edge inside the cell, [6] ink
	/// width, [7] ink height, [4] and [5] atlas x and y. [2] is read as each cell's width and
	/// [0][3] as the shared cell height.
	/// </summary>
	int[][] tex_font_tbl = System.Array.ConvertAll(new int[8192][], r => new int[8]);
	public void tex_font_get(){
		int i, j, k;
		int sy = 1;
		int sx = 1;
	
		// Every cell shares the height stored for character 0.
		int font_w = tex_font_tbl[0][3];
	
		Texture2D _texture = new Texture2D( (int)camera.pixelWidth , (int)camera.pixelHeight , TextureFormat.ARGB32, false); 
	
		// Copies what the camera has just rendered; the glyphs for characters tex_font_st up to
		// tex_font_ed must already be drawn in a grid starting at pixel (1,1).
		_texture.ReadPixels(new Rect(0 , 0 , camera.pixelWidth , camera.pixelHeight) , 0 , 0); 
		_texture.Apply();
		Color[] data = _texture.GetPixels(0);
		i = tex_font_st;
		// Cells run left to right with a 2 pixel gap and wrap to a new row when the next cell
		// would pass the right edge, so i only advances when a cell fits.
		while (i < tex_font_ed){
			string key= tex_font_str.Substring(i, 1);

			int font_w2 = tex_font_tbl[i][2];
			// GetPixels rows run bottom-up, so screen row sy from the top maps to row
			// pixelHeight-1-sy. Subtracting pixelWidth from an index moves one row further down
			// the screen.
			int pic_no = ((int)camera.pixelHeight - 1 - sy) * (int)camera.pixelWidth + sx;

			if (sx <= camera.pixelWidth - (font_w2 + 1)){
				// Finds the leftmost column holding a lit pixel, starting one column left of the
				// cell. Setting k past the end and breaking leaves both loops at the first hit.
				for (k = -1; k < font_w2; k++){
					int index = pic_no + k;
					for (j = 0; j < font_w; j++){
						if (data[index].r > 0) {
							tex_font_tbl[i][0] = k;
							k = font_w2;
							break;
						}
						index -= (int)camera.pixelWidth;
					}
				}
				// Scans from the right for the last lit column. If the left hit is 2 and the right
				// hit is 9, the stored width is 9+1-2 = 8.
				for (k = font_w2; k >= 0; k--){
					int index = pic_no + k;
					for (j = 0; j < font_w; j++){
						if (data[index].r > 0) {
							tex_font_tbl[i][6] = k + 1 - tex_font_tbl[i][0];
							k = -1;
							break;
						}
						index -= (int)camera.pixelWidth;
					}
				}

				// Same search by rows gives the top edge in [1] and, from the bottom, the height
				// in [7].
				for (j = -1; j < font_w; j++){
					int index = pic_no - j * (int)camera.pixelWidth;
					for (k = 0; k < font_w2; k++){
						if (data[index].r > 0 && data[index].r > 0.01f){
							tex_font_tbl[i][1] = j;
							j = font_w;
							break;
						}
						index++;
					}
				}
				for (j = font_w; j >= 0; j--){
					int index = pic_no - j * (int)camera.pixelWidth;
					for (k = 0; k < font_w2; k++){
						if (data[index].r > 0) {
							tex_font_tbl[i][7] = j + 1 - tex_font_tbl[i][1];
							j = -1;
							break;
						}
						index++;
					}
				}
				sx += font_w2 + 2;
				i++;
			} else {
				sx = 1;
				sy += font_w + 2;
			}
		}
		
		// Lets later calls pick up where this one stopped, so the table can be filled over several
		// frames. The atlas pass below runs only once the last character is measured.
		tex_font_st = tex_font_ed;
	
		_texture = null;
		data = null;

		if (tex_font_st == tex_font_str.Length){
			int save_height = 0;
			// Second pass locates each glyph inside the font material's texture by its alpha,
			// walking the atlas in the same order as the characters.
			_texture = (Texture2D)tex_font_res.material.mainTexture;
			
			data = _texture.GetPixels(0);
			
			sx = 1;
			sy = 1;
			i = 0;
			while (i < tex_font_str.Length){
				int tmp_hei = tex_font_tbl[i][6];
				int tmp_hei2 = tex_font_tbl[i][7];

				// Characters measured with zero width get no atlas position.
				if (tmp_hei > 0){
					bool ib_fg = false;
					// Scans columns right of sx for the first one with any alpha over the glyph's
					// height, then moves sx onto it.
					if (sx <= _texture.width - (tmp_hei + 1)){
							int pic_no = (_texture.height - 1 - sy) * _texture.width + sx;
							for (k = 0; k < tmp_hei; k++){
							int index = pic_no + k;
							for (j = 0; j < tmp_hei2 + 1; j++){
								if (data[index].a > 0) {
									sx += k;
									k = tmp_hei;
									ib_fg = true;
									break;
								}
								index -= _texture.width;
							}
						}
					}
					// Records the atlas x, then the first row with alpha gives the atlas y in [5].
					if (ib_fg) {
						int up_fg = 0;
						tex_font_tbl[i][4] = sx;
						int pic_no = (_texture.height - 1 - sy) * _texture.width + sx;
							for (j = 0; j < tmp_hei2; j++){
							int index = pic_no - j * _texture.width;
							for (k = 0; k < tmp_hei; k++){
								if (data[index].a > 0) {
									up_fg = j;
									j = tmp_hei2;
									break;
								}
								index++;
							}
						}
						tex_font_tbl[i][5] = sy + up_fg;

						// Steps past this glyph plus one pixel and keeps the lowest bottom seen on
						// the row, so the next row starts below the tallest glyph.
						sx += tmp_hei + 1;
						
						//文字列縦幅で大きいものを保存
						if (sy + tmp_hei2 + 1 > save_height){
							save_height = sy + tmp_hei2 + 1;
						}
						i++;
					} else {
						// No ink found to the right, so this glyph is on the next atlas row.
						// Restart at the left below the tallest glyph, skip empty rows, and retry
						// the same character.
						sx = 1;
						sy = save_height;
						int pic_no = (_texture.height - 1 - sy) * _texture.width;
						for (j = 0; j < _texture.height - sy; j++){
							int index = pic_no - j * _texture.width;
							for (k = 0; k < _texture.width; k++){
								if (data[index].a > 0) {
									sy += j;
									j = _texture.height;
									break;
								}
								index++;
							}
						}
					}
				} else {
				i++;
				}
			}
			// 8 entries per character at 2 bytes each; a 100 character string gives 1600 bytes.
			// tex_font_dat_read expects this exact size.
			int buf_size = tex_font_str.Length * 8 * 2;

			byte[] wtdata = new byte[buf_size];

			int p = 0;

			for (i = 0; i < tex_font_str.Length; i++){

				for (j = 0; j < 8; j++){

					set_s_data_buff(tex_font_tbl[i][j], wtdata, p);

					p += 2;
				}

			}
			sysFile.fwrite("Assets/Resources/font/font_dat.bytes",wtdata,buf_size);
		}
	}
	
	/// <summary>
	/// Reloads the table written by tex_font_get.
	/// </summary>
	private void tex_font_dat_read(){
		int i, j;
		int p = 0;

		int buf_size = tex_font_str.Length * 8 * 2 ;   

		byte[] rdata = new byte[buf_size];

		rdata = sysFile.fread("font/font_dat");

		int max = rdata.Length;
		
		// The table is filled only if the file holds exactly 16 bytes per character of
		// tex_font_str; any other size leaves tex_font_tbl as it was.
		if (buf_size == max){

			for (i = 0; i < tex_font_str.Length; i++){

				for (j = 0; j < 8; j++){

					tex_font_tbl[i][j] = get_s_data_buff(rdata, p);

					p += 2;
				}
			}

		}

	}

	/// <summary>
	/// Queues one glyph request per character at the baseline position x, y. Sizes are relative to
	/// 24, so font_size 12 gives scale 0.5.
	/// </summary>
	private void tex_font_req(string str, float x, float y, Color col){
		int i;
		float scale = font_size / 24f;
		for (i = 0; i < str.Length; i++){
			// With font_render_flg 0 each character is requested into the font texture before its
			// metrics are read.
			if (font_render_flg == 0) {
				tex_font_res.RequestCharactersInTexture(str.Substring(i, 1));
			}

			CharacterInfo  ci;
			if (	tex_font_res.GetCharacterInfo(str[i], out ci)) {
				draw_dynamic_str_tex(199, x, y, scale, scale, col, 0, ci);

				// The full-width space advances a fixed 24 units times scale instead of its
				// reported width.
				if (str[i] == '　') {
					x += 24f * scale;
				} else {
					x += ci.width * scale;
				}
			} else {
				x += ci.width * scale;
			}
		}
	}

	/// <summary>
	/// Sums unscaled advances, scales once and rounds half up. Widths 10 and 12 at font_size 12
	/// give 22*0.5 = 11. The full-width space is counted here by its ci.width.
	/// </summary>
	private int str_getWidth(string str){
		int i;
		float scale = font_size / 24f;
		float wid = 0;
		for (i = 0; i < str.Length; i++){
			if (font_render_flg == 0) {
				tex_font_res.RequestCharactersInTexture(str.Substring(i, 1));
			}

			CharacterInfo  ci;
			if (	tex_font_res.GetCharacterInfo(str[i], out ci)) {
				wid += ci.width;
			}
		}
		return (int)(wid * scale + 0.5f);
	}

	private int get_str_width(string str){
		return str_getWidth(str);
	}

	// Glyphs already hold their request slots in order and are placed in req_flush, so there is
	// nothing to push here (like i3d_flush).
	private void str_canvas_flush(){
	}

	/// <summary>
	/// Equals font_size rounded; font_size 20 gives 20.
	/// </summary>
	private int str_getHeight() {
		float scale = font_size / 24f;
		return (int)(24f * scale + 0.5f);
	}

	//四角形描画用の右回りの座標を格納
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3){
		// Adds the draw offset to each corner and stores the slot number as z, so each vertex
		// carries its request order.
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, (float)req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, (float)req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, (float)req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, (float)req_cnt);
	}
	
	//rcx, rcyを回転中心にして各頂点を回転する
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy){
		// The vertices already include the draw offset, so the centre is moved by the same offset
		// before rotating.
		rcx += draw_ofx;
		rcy += draw_ofy;
		for (int i = 0; i < 4; i++){
			float x0 = (vert[i].x - rcx);
			float y0 = (vert[i].y - rcy);
			
			// Angle in degrees goes through toRadians. With roll 90 a point 1 right of the centre
			// moves to 1 above it.
			float x1 =(float)(rcx + (x0 * Math.Cos(toRadians(roll)) + y0 * Math.Sin(toRadians(roll))));
			float y1 =(float)(rcy - (x0 * Math.Sin(toRadians(roll)) - y0 * Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(x1, y1, vert[i].z);
		}
	}
	
	//画像で描画するフィールドの割合をUV値に変換
	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten){
		// pofs trims each edge inward by that many texels. V is flipped because texture
		// coordinates grow upward while source y grows downward. On a 256-wide texture, x 32 and w
		// 32 give u from 0.125 to 0.25.
		float x0 = (x + pofs) / tex_tbl[tno].width;
		float y0 = 1 - (y + pofs)/ tex_tbl[tno].height;
		float x1 = (x + w - pofs) / tex_tbl[tno].width;
		float y1 = 1 - (y + h - pofs)/ tex_tbl[tno].height;
		// A non-zero hanten swaps left and right UVs, mirroring the image horizontally.
		if (hanten == 0) {
			uv[0] = new Vector2(x0, y0);
			uv[1] = new Vector2(x1, y0);
			uv[2] = new Vector2(x1, y1);
			uv[3] = new Vector2(x0, y1);
		} else {
			uv[0] = new Vector2(x1, y0);
			uv[1] = new Vector2(x0, y0);
			uv[2] = new Vector2(x0, y1);
			uv[3] = new Vector2(x1, y1);
		}
	}
	
	/// <summary>
	/// u, v, w, h are in source texels and sx, sy scale them onto the screen. Textures missing from
	/// tex_tbl queue nothing.
	/// </summary>
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten){
		if (tex_tbl[tno] == null) {
			return;
		}
		
		// Moves the origin back and grows the size by draw_pofs.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;
		// Clipping is skipped for rotated images. Screen overshoot is divided by the scale to trim
		// source texels: x 10, clip_x 20 and sx 2 cut 5 texels from w.
		if (clip_enable_flg && roll == 0) {
			if (x < clip_x) {
				w -= (clip_x - x) / sx;
				// When mirrored, the left screen edge shows the right side of the source, so a
				// left trim leaves u alone and a right trim moves u instead.
				if (hanten == 0) {
					u += (clip_x - x) / sx;
				}
				x = clip_x;
			}
			if (y < clip_y) {
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w) {
				if (hanten != 0) {
					u += (w - (clip_x + clip_w - x) / sx);
				}
				w = (clip_x + clip_w - x) / sx;
			}
			if (y + h * sy > clip_y + clip_h) {
				h = (clip_y + clip_h - y) / sy;
			}
			// An image lying fully outside the clip queues nothing.
			if (w <= 0 || h <= 0){
				return;
			}
		}
		float x2 = x + w * sx;
		float y2 = y + h * sy;
		
		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		if (roll != 0) {
			// Reverses the direction before roll_vert. The centre rcx, rcy is in source pixels,
			// scaled onto the screen.
			roll = 360 - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		// Bit 1 of the flags is set for textured requests; untextured fills below combine their
		// flags with 0.
		req_flg[req_cnt] = flg | 1;
		req_cnt++;
	}
	
	/// <summary>
	/// Like drawImage clipping but without scale. A rectangle clipped away entirely adds no slot.
	/// </summary>
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3){
		if (clip_enable_flg) {
			if (x < clip_x) {
				w -= clip_x - x;
				x = clip_x;
			}
			if (y < clip_y) {
				h -= clip_y - y;
				y = clip_y;
			}
			if (x + w > clip_x + clip_w){
				w = clip_x + clip_w - x;
			}
			if (y + h > clip_y + clip_h){
				h = clip_y+ clip_h - y;
			}
		if (w <= 0 || h <= 0){
			return;
		    }
        }
		float x2 = x + w;
		float y2 = y + h;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}
	
	private void drawRect(float x, float y, float w, float h, Color col){
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}
	
	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2){
		// The additive blend mode becomes the KEY_DIR_4 flag value.
		if (flg == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}
		// The fourth corner is unused; vcnt 3 marks the slot as a triangle.
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}
	
	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col){
		if (flg == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}
		drawLine(x0, y0, x1, y1, col, 1,flg);
		drawLine(x1, y1, x2, y2, col, 1,flg);
		drawLine(x0, y0, x2, y2, col, 1,flg);
	}
	
	/// <summary>
	/// Draws a line as a rectangle h thick laid along +x from (x0,y0) and then rotated onto the
	/// target direction.
	/// </summary>
	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg){
		
		// Centres the thickness on the line; for h 1 the shift is zero.
		y0 -= h / 2 - 0.5f;
		y1 -= h / 2 - 0.5f;
		
		int i;

		// Length is the distance plus 1.4 so the end pixels are covered. For (0,0) to (0,10) it is
		// 11.4.
		float w = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
			
		float x2 = x0 + w;
		float y2 = y0 + h;
		// Angle in degrees with y negated because screen y grows downward; (0,0) to (0,10) gives
		// -90.
		float roll = (float)(Math.Atan2(y0 - y1, x1 - x0) / 0.0174532925199432958);
		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0) {
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}

		for (i = 0; i < 4; i++) {
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}
	
	private void drawLine(float x0, float y0, float x1, float y1, Color col){
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}
	
	/// <summary>
	/// Clamps to the screen: left bound -screen_ofx, top 0, right screen_width, bottom
	/// screen_height. x -5 with screen_ofx 0 gives x 0 and a width 5 smaller. A clip outside the
	/// screen can end with zero or negative size, after which clipped draws return early.
	/// </summary>
	private void setClip(int x, int y, int sx, int sy){
		if (x < -screen_ofx) {
			sx += x - -screen_ofx;
			x = -screen_ofx;
		}
		if (y < 0) {
			sy += y;
			y = 0;
		}
		if (x + sx > screen_width) {
			sx = screen_width - x;
		}
		if (y + sy > screen_height){
			sy = screen_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	
	/// <summary>
	/// Stores the rectangle without clamping.
	/// </summary>
	private void setClip2(int x, int y, int sx, int sy){
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	
	/// <summary>
	/// No bound check; at most 10 pushes may be outstanding, and each must be matched by one
	/// setClipPop.
	/// </summary>
	private void setClipPush(){
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}
	
	private void setClipPop(){
		save_clip_idx--;
		// Restores through setClip, so the popped rectangle is clamped again.
		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1], save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}

	public void req_end() {
		// Stores one below the current camera layer, but never below 1.
		int ncam_layer = cam_layer;
		if (ncam_layer > 1) {
			ncam_layer--;
		}
		end_cam_layer = ncam_layer;
	}

	private void setColor(int rgb) {
		// Green comes from bits 8 to 15 and blue from bits 0 to 7. Alpha is 1 here and a/255 in
		// the overload below.
		req_col2 = new Color(((rgb >> KEY_DIR_4) & 255) / 255.0f, ((rgb >> 8) & 255) / 255.0f, (rgb & 255) / 255.0f, 1);
	}
	
	private void setColor(int rgb, int a){
		req_col2 = new Color(((rgb >> KEY_DIR_4) & 255) / 255.0f, ((rgb >> 8) & 255) / 255.0f,(rgb & 255) / 255.0f, a / 255.0f);
	}
	
	private int ptn_getWidth(int num){
		// Numbers from 200 up select a pattern in gameLibWork.all_ptn, which holds u, v, w, h per
		// pattern. 203 selects pattern 3 and reads its width from entry 14. Lower numbers are
		// texture slots.
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}
	
	private int ptn_getHeight(int num){
		if (num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}
	
	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha){
		
		//画像の表示情報を取得
		int img_no;
		// Patterns draw a sub-rectangle of the image at all_img[all_idx[pattern]]; texture slots
		// draw the whole texture from 0,0.
		if (num >= 200){
			num -= 200;
			img_no = shared_data.all_img[(int)(gameLibWork.all_idx[num])];
			float w = gameLibWork.all_ptn[num * 4 + 2];
			float h = gameLibWork.all_ptn[num * 4 + 3];
			float u = gameLibWork.all_ptn[num * 4];
			float v = gameLibWork.all_ptn[num * 4 + 1];
			
			// rgb_alpha scales all three color channels alike, darkening the image; alpha sets
			// opacity.
			Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
			
			drawImage(img_no, x, y, u, v, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
			
		} else {
			img_no = num;
			float w = ptn_getWidth(num);
			float h = ptn_getHeight(num);
			float u = 0;
			float v = 0;
			
			Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
			drawImage(img_no, x, y, u, v, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
		}
	}
								
	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha){
		// Percent arguments: 100 becomes 1.0 for scale, opacity and brightness.
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	
	private void _drawImage(int num, int x, int y, int perx, int pery){
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	
	private void _drawImage(int num, int x, int y){
		_drawImage(num, x, y, 100, 100);
	}
	
	private void _drawImageCenter(int num,int x, int y){
		// Centres horizontally only; y stays the top edge.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}
	
	private void fillRect(int x, int y, int w, int h, int flg){
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}
	
	//drawImage系じゃなくて、fillRect系は、旧バージョンのdrawRectを参考に
	private void __fillRect(int x, int y, int w, int h){
		fillRect(x, y, w, h, 0);
	}
	
	private void fillRect_half(int x, int y, int w, int h, int alpha) {
		// alpha is a percent, 0 to 100.
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha / 100.0f);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}

	private void fillRect_halfRGB(int x, int y, int w, int h,int rgb, int alpha,int blend) {
		
		// alpha here is 0 to 255, unlike fillRect_half.
		float r = (((rgb & 0xff0000) >> 16) / 255.0f);
		float g = (((rgb & 0x00ff00) >>  8) / 255.0f);
		float b = (((rgb & 0x0000ff) >>  0) / 255.0f);
		Color col = new Color(r,g,b,alpha / 255.0f);
		int xv = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) {
			xv = KEY_DIR_4;
		}
		fillRect(x,y,w,h,xv, col, col, col, col);
	}

	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1,int blend, int vec) {
		Color col0 = new Color(((rgb0 >> KEY_DIR_4) & 255) / 255.0f, ((rgb0 >> 8) & 255) / 255.0f, (rgb0 & 255) / 255.0f, alpha0 / 100.0f);
		Color col1 = new Color(((rgb1 >> KEY_DIR_4) & 255) / 255.0f, ((rgb1 >> 8) & 255) / 255.0f, (rgb1 & 255) / 255.0f, alpha1 / 100.0f);
		int xv = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD) {
			xv = KEY_DIR_4;
		}
		// vec 0 puts col0 on the top corners and col1 on the bottom; any other value puts col0 on
		// the left and col1 on the right. Alphas are percents.
		if (vec == 0) {
			fillRect(x, y, w, h,xv, col0, col0, col1, col1);
		} else {
			fillRect(x, y, w, h,xv, col0, col1, col1, col0);
		}
	}

	private void drawRect(int x, int y, int w, int h){
		drawRect(x, y, w, h, req_col2);
	}
	
	private void drawLine(int x0, int y0, int x1, int y1){
		drawLine(x0, y0, x1, y1, req_col2);
	}
	
	private void drawLineWidth(int x, int y, int w){
		// Ends at x+w-1 so the line covers exactly w pixels.
		drawLine(x, y, x + w - 1, y);
	}
	
	private void drawLineHeight(int x, int y, int h){
		drawLine(x, y, x, y + h - 1);	
	}

	private void font_init(){
		set_font_type(0);
	}
	
	/// <summary>
	/// Type 0 and 1 pick a size by the japan flag; other types leave font_size as it is.
	/// </summary>
	private void set_font_type(int type) {
		switch (type) {
		case 0:
			if (japan) {
				font_size = KEY_DIR_8;
			} else {
				font_size = KEY_DIR_6;
			}
			break;
		case 1:
			if (japan ) {
				font_size = 14;
			} else {
				font_size = KEY_DIR_1;
			}
			break;
		}
	}

	private void set_font_type_eng(int size) {
		if (!(japan)) {
			font_size = size;
		}
	}
	
	private void set_font_type2(int size) {
		font_size = size;
	}

	/// <summary>
	/// Takes at most moji_max characters from str and returns x advanced by their measured width. A
	/// null string returns 0; with write_flg false it only measures.
	/// </summary>
	private int drawString_sub(string str, int x, int y , bool write_flg, int moji_max){
		string wk_str = System.String.Empty;
		int wk_cnt = 0;
		Color save_col = req_col2;

		if (str == null){
			return 0;
		}

		for(int i = 0; i < str.Length; i ++){
			char key = str[i];
			
			char ch = key;

			if (wk_cnt < moji_max){
				wk_str = wk_str + key;
				wk_cnt ++;
				continue;
			}
			
			if (wk_cnt >= moji_max){
				break;
			}
		}
		if (wk_str != System.String.Empty){
			//描画位置変更(正確にはサイズ計算をして移動)
			
			//表示
			if(write_flg){
				drawString_wt(wk_str,x,y);
			}

			//描画移動
			x += str_getWidth(wk_str);
		}
		// Restores the current color, so colors set while drawing do not leak to later calls.
		req_col2 = save_col;
		
		return x;
	}

	private void drawString(string str, int x, int y){
			drawString_sub(str, x, y, true,255);
	}
	
	private void drawString_wt(string str, int x, int y){
		// Moves y by fonty so the passed y becomes the baseline used by tex_font_req.
		y += fonty;

		// Bold type 1 draws an outline in bold_col as four copies shifted by one pixel. They are
		// queued first, so the main text gets later slots.
		if (bold_flg && (bold_type == 1)){
			Color col1= new Color((((bold_col >> KEY_DIR_4) & 255) / 255.0f), (((bold_col >> 8) & 255) / 255.0f), ((bold_col & 255) / 255.0f), 1);
			tex_font_req(str, x - 1, y, col1);
			tex_font_req(str, x + 1, y, col1);
			tex_font_req(str, x, y- 1, col1);
			tex_font_req(str, x, y+ 1, col1);
		}
		tex_font_req(str, x, y,req_col2);
	}

	private void _drawStringCenter(string str,int x, int y){
		x -= str_getWidth(str) / 2;
		drawString(str, x, y);
	}

	private void drawStringRight(string str,int x, int y){
		x -= str_getWidth(str);
		drawString(str, x, y);
	}
	
	/// <summary>
	/// Fills no geometry yet. It records the glyph's screen rectangle, color, flags, character and
	/// the current clip under the slot it reserves, and dynamic_font_pos_recalc turns that into
	/// vertices and UVs.
	/// </summary>
	private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo){
		Rect cuv = cinfo.uv;
		Rect cvert = cinfo.vert;
		bool cflip = cinfo.flipped;
	
		float beer = 0.5f;
	
		float cmargin_left = cvert.x;
		float cmargin_top = cvert.y;
		float cadvance = cinfo.width;
		float cmax_ascent = 24;

	
		x -= draw_pofs;
		y -= draw_pofs;
		cadvance += draw_pofs;
		cmax_ascent += draw_pofs;

		x += (cvert.x * sx);
		// The glyph's vertical offset is scaled by sx, the horizontal scale.
		y -= (cvert.y * sx);
	
		float w2 = x + (float)(cvert.width) * sx;
		float h2 = y - (float)(cvert.height) * sy;


		FontStrReqPos fstrreqwork = new FontStrReqPos();
		fstrreqwork.x = x;
		fstrreqwork.y = y;
		fstrreqwork.r = w2;
		fstrreqwork.b = h2;
		fstrreqwork.col = col;
		fstrreqwork.flg = flg;
		// Keeps the character itself so its metrics can be fetched again later.
		fstrreqwork.str = ((char)(cinfo.index)).ToString();
		fstrreqwork.cx = clip_x;
		fstrreqwork.cy = clip_y;
		fstrreqwork.cw = clip_w;
		fstrreqwork.ch = clip_h;

		font_str_req_dict.Add(req_cnt,fstrreqwork);

		//ここで請求番号をすすめているので、Imageと被ると思われる。
		req_cnt++;
	}

	private void dynamic_font_pos_recalc(){
		CharacterInfo ci;
		float beer;
		float diffleft;
		float diffup;
		float diffright;
		float diffdown;
	
		// All pending characters are requested before any UVs are read, because requesting
		// characters can rebuild the font texture and move glyphs already placed.
		if (font_render_flg == 0) {
			foreach (FontStrReqPos fsrp in font_str_req_dict.Values) {
				tex_font_res.RequestCharactersInTexture(fsrp.str);
			}
		}

		foreach (int fsrpkey  in font_str_req_dict.Keys) {
			FontStrReqPos fstr = font_str_req_dict[fsrpkey];

			if (tex_font_res.GetCharacterInfo(fstr.str[0], out ci)) {

				Rect uv = ci.uv;
				beer = 0.5f;

				diffright = 0;
				diffleft = 0;
				diffup = 0;
				diffdown = 0;
				// Clips each glyph to the clip rectangle stored when it was queued and keeps the
				// trimmed screen pixels on each side.
				if (fstr.x < fstr.cx) {
					diffleft = fstr.cx - fstr.x;
					fstr.x = fstr.cx;
				}
				if (fstr.y < fstr.cy) {
					diffup = fstr.cy - fstr.y;
					fstr.y = fstr.cy;
				}
				if (fstr.r > fstr.cx + fstr.cw) {
					diffright = fstr.r - (fstr.cx + fstr.cw);
					fstr.r = fstr.cx + fstr.cw;
				}
				if (fstr.b > fstr.cy + fstr.ch) {
					diffdown = fstr.b - (fstr.cy + fstr.ch);
					fstr.b = fstr.cy + fstr.ch;
				}

				// Glyph slots use texture slot 199 for their size in the UV math below.
				req_tno[fsrpkey] = 199;

				// The 0.5 pixel extra lowers the bottom edge; the UVs get a matching half-texel.
				set_vert(req_vert[fsrpkey], fstr.x, fstr.y, fstr.r, fstr.y, fstr.r, fstr.b+beer, fstr.x, fstr.b+beer);

				// Flipped glyphs lie rotated in the font texture, so a left or right trim divides
				// by the texture height and moves v, and a top or bottom trim divides by the width
				// and moves u.
				if (ci.flipped) { 
					beer = beer / tex_tbl[199].width;
					if (diffleft != 0) {
						diffleft = diffleft / tex_tbl[199].height;
					}
					if (diffup != 0) {
						diffup = diffup / tex_tbl[199].width;
					}
					if (diffright != 0) {
						diffright = diffright / tex_tbl[199].height;
					}
					if (diffdown != 0) {
						diffdown = diffdown / tex_tbl[199].width;
					}

					req_uv[fsrpkey][0] = new Vector2((uv.x + uv.width) - diffup, uv.y - diffleft);
					req_uv[fsrpkey][1] = new Vector2((uv.x + uv.width) - diffup, uv.y + uv.height + diffright);
					req_uv[fsrpkey][2] = new Vector2((uv.x - beer) + diffdown, uv.y + uv.height + diffright);
					req_uv[fsrpkey][3] = new Vector2((uv.x - beer) + diffdown, uv.y  - diffleft);
				} else {
					beer = beer / tex_tbl[199].height;
					if (diffleft != 0) {
						diffleft = diffleft / tex_tbl[199].width;
					}
					if (diffup != 0) {
						diffup = diffup / tex_tbl[199].height;
					}
					if (diffright != 0) {
						diffright = diffright / tex_tbl[199].width;
					}
					if (diffdown != 0) {
						diffdown = diffdown / tex_tbl[199].height;
					}

					req_uv[fsrpkey][0] = new Vector2(uv.x + diffleft, uv.y + uv.height + diffup);
					req_uv[fsrpkey][1] = new Vector2(uv.x + uv.width - diffright, uv.y + uv.height + diffup);
					req_uv[fsrpkey][2] = new Vector2(uv.x + uv.width - diffright, uv.y + beer - diffdown);
					req_uv[fsrpkey][3] = new Vector2(uv.x + diffleft, uv.y + beer - diffdown);
				}

				for (int i = 0; i < 4; i++){
					req_col[fsrpkey][i] = fstr.col;
				}
				req_vcnt[fsrpkey] = 4;
				req_flg[fsrpkey] = fstr.flg | 1;
			}

		}
		// Clearing here means each reserved slot is filled only once; it must run after every
		// glyph for the frame is queued.
		font_str_req_dict.Clear();
	}
			

	private void g3d_init() {
	}
	
	private void g3d_camera_init(float x, float y, float w, float h, float near, float far){
		// Renders only objects on the layer numbered cam_layer and orders this camera by the same
		// number.
		gcam.camera.depth = cam_layer;
		gcam.camera.cullingMask = 1 << cam_layer;
		// Viewport is given in pixels and converted to fractions of the main camera's pixel size.
		gcam.camera.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
		gcam.camera.orthographic = false;
		gcam.camera.nearClipPlane = near;
		gcam.camera.farClipPlane = far;
		gcam.camera.transform.position = new Vector3(0,0,0);
		gcam.camera.transform.rotation = new Quaternion(0,0,0,0);

	}
	
	private void g3d_req_init(float x, float y, float w, float h,float near, float far){
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		// Converts a top-down y to the bottom-up viewport origin. With screen_height 480, y 0 and
		// h 100 it becomes 380.
		y = screen_height - (y + h);
		// Maps screen units to pixels through view_scale and view_x, view_y.
		g3d_camera_init(view_x + x * view_scale,  view_y + y * view_scale, w * view_scale, h * view_scale, near, far);

		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/// <summary>
	/// 3D overload: uses the coordinates as given, with no draw offset and no slot number in z.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3){
		vert[0] = new Vector3(x0, y0, z0);
		vert[1] = new Vector3(x1, y1, z1);
		vert[2] = new Vector3(x2, y2, z2);
		vert[3] = new Vector3(x3, y3, z3);
	}
	
	/// <summary>
	/// 3D quad with no clipping and no draw offset; the slot is still taken at req_cnt.
	/// </summary>
	private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg, Color col0, Color col1, Color col2, Color col3){
		set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);

		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}
	
	/// <summary>
	/// The fourth vertex is zeroed and vcnt 3 marks a triangle.
	/// </summary>
	private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2){
		set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0, 0,0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}
}
