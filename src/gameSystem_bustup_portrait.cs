/*
 * Keeps up to three bust-up portrait slots (0 to 2) in parallel GameLib arrays: bupNum, bupChr,
 * bupOldNum, bupImg, bupCnt, bupPosX and bupPosY. bup_set maps a requested number through
 * bup_num_tbl to a pattern number and a character index, loads the art into image 4 when needed,
 * and works out where the slot is drawn. bup_clr and bup_init empty slots, and bup_disp_chk
 * reports whether a portrait is up while the screen is locked or text waits. Bit 512 of cptDrw
 * follows whether any slot is in use. Every load deletes image 4 first, so only one loaded
 * portrait art exists at a time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class gameSystem
{
    short[] bup00_ptn = {	// 30 patterns of u, v, w, h (the blank placeholder art)
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// Same u, v, w, h layout, but 72 patterns; bup_set loads it for num 2.
    /// </summary>
    short[] bup01_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns of u, v, w, h; loaded for num 3.
    /// </summary>
    short[] bup02_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 4.
    /// </summary>
    short[] bup03_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 5.
    /// </summary>
    short[] bup04_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 58 patterns, more than its neighbours; loaded for num 6.
    /// </summary>
    short[] bup05_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 7.
    /// </summary>
    short[] bup06_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 8.
    /// </summary>
    short[] bup07_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 9.
    /// </summary>
    short[] bup08_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 10.
    /// </summary>
    short[] bup09_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 11.
    /// </summary>
    short[] bup10_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// 30 patterns; loaded for num 12, the last num with its own table.
    /// </summary>
    short[] bup11_ptn = {
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64, 0, 0, 64, 64,
        0, 0, 64, 64, 0, 0, 64, 64,
    };
    /// <summary>
    /// Indexed by num - 1 for nums 1 to 12, and at 12 for every larger num, so it needs thirteen
    /// rows. bup_set reads column 0 of a row as the slot's pattern number and column 2 as its
    /// character index, so each row needs at least three entries.
    /// </summary>
    short[][] bup_num_tbl;
    // Token: 0x060005C2 RID: 1474 RVA: 0x000B1B70 File Offset: 0x000AFD70
    private void ctl_img_free(gameSystem.GameLib app)
    {
        // Resets every slot before the images are freed, so bupImg no longer names art in image 4
        // once that image is gone; image 3 is freed too.
        bup_init(app);
        // Runs once, freeing image 4.
        for (int i = 0; i < 1; ++i)
        {
            image_delete(app, 4 + i);
        }
        image_delete(app, 3);
    }

    // Token: 0x060005C3 RID: 1475 RVA: 0x000B1BA4 File Offset: 0x000AFDA4
    private void bup_init(gameSystem.GameLib app)
    {
        // All three slots get the empty values that bup_clr also uses (number 0, character 30),
        // with bupImg and bupOldNum zeroed as well; bupCnt, the positions and cptDrw are not
        // touched here.
        for (int i = 0; i < 3; ++i)
        {
            app.bupNum[i] = 0;
            // Zeroing bupImg makes the next bup_set with any nonzero number reload.
            app.bupOldNum[i] = app.bupImg[i] = 0;
            app.bupChr[i] = 30;
        }
        // With face, mouth and tere types back at 0, the portrait draw in cock_wrt adds no
        // face_type or mouth_type offset until they are set again.
        app.bup_active_num = 99;
        app.face_type = 0;
        app.mouth_type = 0;
        app.tere_type = 0;
    }

    // Token: 0x060005C4 RID: 1476 RVA: 0x000B1C24 File Offset: 0x000AFE24
    private void bup_set(gameSystem.GameLib app, int num, int pos)
    {
        int stu = 255;
        // Centre x per slot, so num other than 0 needs pos 0 to 2; pos 3 would index past this
        // table.
        int[] scrTbl = new int[]
        {
            480,
            176,
            785
        };
        // Set on every call, including the ones that only clear slots.
        app.map_rewrite_flg = 1;
        // A num of 0 clears instead of loading: pos 3 clears all three slots, any other pos only
        // that slot.
        if (num != 0)
        {
            // num must be 1 or more here; for nums from 13 up this index goes unused and row 12 is
            // read instead.
            int tblIdx = num - 1;
            // Read before the overwrite below so the pattern comparison sees the previous value.
            int oldNum = (int)app.bupNum[pos];
            // Every number from 13 up shares table entry 12.
            if (num < 13)
            {
                // cock_wrt later draws the pattern in bupNum and finds face offsets in
                // face_pos_tbl by the character in bupChr.
                app.bupNum[pos] = this.bup_num_tbl[tblIdx][0];
                app.bupChr[pos] = this.bup_num_tbl[tblIdx][2];
            }
            else
            {
                app.bupNum[pos] = this.bup_num_tbl[12][0];
                app.bupChr[pos] = this.bup_num_tbl[12][2];
            }
            // The image is reloaded only when this slot's number changed, and then only if the
            // pattern number also differs from the one held before.
            if (app.bupImg[pos] != (sbyte)num)
            {
                // For nums up to 12, art is loaded only if the new pattern number differs from the
                // one this slot held before the call. If it is the same, bupImg still takes num
                // and the load is skipped.
                if (num <= 12)
                {
                    if (oldNum != (int)app.bupNum[pos])
                    {
                        // Every portrait loads into image 4, so the previous one is freed first.
                        this.image_delete(app, 4);
                        // num 1 loads with bup00_ptn, num 2 with bup01_ptn and so on up to num 12
                        // with bup11_ptn. The number after each table counts up from 0 with num,
                        // and the number before it differs per num.
                        if (num <= 1)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup00_ptn, 560, 0, 120);
                        }
                        else if (num <= 2)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup01_ptn, 590, 1, 120);
                        }
                        else if (num <= 3)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup02_ptn, 662, 2, 120);
                        }
                        else if (num <= 4)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup03_ptn, 692, 3, 120);
                        }
                        else if (num <= 5)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup04_ptn, 722, 4, 120);
                        }
                        else if (num <= 6)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup05_ptn, 752, 5, 120);
                        }
                        else if (num <= 7)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup06_ptn, 810, 6, 120);
                        }
                        else if (num <= 8)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup07_ptn, 840, 7, 120);
                        }
                        else if (num <= 9)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup08_ptn, 870, 8, 120);
                        }
                        else if (num <= 10)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup09_ptn, 900, 9, 120);
                        }
                        else if (num <= 11)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup10_ptn, 930, 10, 120);
                        }
                        else if (num <= 12)
                        {
                            this.image_ptn_set_name_png(app, "set1", 4, this.bup11_ptn, 960, 11, 120);
                        }
                    }
                }
                else if (num >= 13)
                {
                    // Numbers from 13 up map to patterns 29 onward (13 gives 29); 35 and 36 (num
                    // 19 and 20) use the setE loader.
                    int ptnNum = 29 + num - 13;
                    // No pattern comparison guards this branch: any num from 13 up that differs
                    // from bupImg loads again. Only pattern numbers 35 and 36 take the setE
                    // loader.
                    if (ptnNum == 35 || ptnNum == 36)
                    {
                        this.image_ptn_setE(app, "set1", 4, null, -1, ptnNum, 120);
                    }
                    else
                    {
                        this.image_ptn_set_name(app, "set1", 4, null, -1, ptnNum, 120);
                    }
                }
                // Recording num in bupImg lets the next call with the same num skip this whole
                // block. bupCnt restarts, so the 158-frame portrait cycle in cock_wrt begins again
                // from 0.
                app.bupImg[pos] = (sbyte)num;
                app.bupCnt[pos] = 0;
            }
            // bupOldNum takes num whether or not any art was loaded.
            app.bupOldNum[pos] = (sbyte)num;
            if (num < 13)
            {
                if (num <= 12)
                {
                    // Centres the portrait on its slot's x and bottom-aligns it at y 640; all_ptn
                    // holds four values per pattern, with width at +2 and height at +3. Example:
                    // slot 0, width 200, height 500 gives x 480-100 = 380, y 140.
                    app.bupPosX[pos] = (short)((long)scrTbl[pos] - ((long)((int)app.all_ptn[(int)app.bupNum[pos] * 4 + 2]) / 2L & 65535L));
                    app.bupPosY[pos] = (short)(640L - ((long)((int)app.all_ptn[(int)app.bupNum[pos] * 4 + 3]) & 65535L));
                }
                else
                {
                    app.bupPosY[pos] = 64;
                }
            }
            else
            {
                // Centred on x 480 using the loaded image's width.
                app.bupPosX[pos] = (short)(480 - this.tex_getWidth(4) / 2);
                app.bupPosY[pos] = 0;
            }
            // Bit 512 stays set while any slot holds a portrait.
            app.cptDrw |= 512;
        }
        else if (pos == 3)
        {
            // pos 3 only has a meaning with num 0. Each slot is cleared in turn, and the last
            // bup_clr call drops bit 512 once all are empty.
            for (int i = 0; i < 3; i++)
            {
                this.bup_clr(app, i);
            }
        }
        else
        {
            this.bup_clr(app, pos);
        }
    }

    // Token: 0x060005C5 RID: 1477 RVA: 0x000B1FCC File Offset: 0x000B01CC
    private void bup_clr(gameSystem.GameLib app, int pos)
    {
        // Empties one slot with the same values bup_init uses, but leaves bupImg as it was. A
        // later bup_set with the same num on this slot therefore skips the load and goes straight
        // to positioning.
        app.bupNum[pos] = 0;
        app.bupChr[pos] = 30;
        app.bupOldNum[pos] = 0;
        // Leaves bit 512 set while another slot is still in use.
        for (int i = 0; i < 3; i++)
        {
            if (app.bupNum[i] != 0)
            {
                return;
            }
        }
        // -513 has every bit set except 512, so this clears only that bit, and only after all
        // three slots are found empty.
        app.cptDrw &= -513;
    }

    // Token: 0x060005C6 RID: 1478 RVA: 0x000B2008 File Offset: 0x000B0208
    private int bup_disp_chk(gameSystem.GameLib app)
    {
        // Stays 0 when no slot holds a portrait, even while locked; the first non-empty slot ends
        // the scan.
        int result = 0;
        // Reports 1 only while the screen is locked or a message waits.
        if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
        {
            for (int i = 0; i < 3; ++i)
            {
                if ((int)app.bupNum[i] != 0)
                {
                    result = 1;
                    break;
                }
            }
        }
        return result;
    }
}
