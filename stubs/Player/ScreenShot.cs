// Stand-in for the host (the Unity player): reads the frame's drawing back from the scene as text (glyph lines, textures, GUI labels).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Player
{
    // One character drawn from the font atlas, its box in screen pixels (origin top-left).
    public struct Glyph
    {
        public char Char;
        public float Left, Top, Right, Bottom;
        public float Height => Bottom - Top;
        public override string ToString() => "'" + Char + "' @" + (int)Left + "," + (int)Top;
    }

    // What a frame drew, read from the live scene: every enabled camera (by depth) draws the active
    // objects on its layers that have a MeshFilter and an enabled MeshRenderer; submesh i uses
    // material i. A submesh textured with the font atlas holds glyph quads (4 vertices, 2 triangles);
    // its character is the atlas cell at the centre of its UVs. Other textured submeshes are listed by
    // texture name. Nothing is occluded or blended: fully transparent quads are left out, nothing else.
    public sealed class ScreenShot
    {
        public List<Glyph> Glyphs { get; } = new List<Glyph>();
        public List<string> Lines { get; } = new List<string>();        // text lines, top to bottom
        public List<string> Textures { get; } = new List<string>();     // other textures, draw order, once each
        public List<string> Labels { get; } = new List<string>();       // GUI.labels of the last OnGUI, as lines

        public static ScreenShot Capture()
        {
            var s = new ScreenShot();
            foreach (Camera cam in Camera.allCameras)
                foreach (GameObject go in GameObject.all)
                {
                    if (!go.activeInHierarchy || (cam.cullingMask & (1 << go.layer)) == 0) continue;
                    MeshFilter mf = go.GetComponent<MeshFilter>();
                    MeshRenderer mr = go.GetComponent<MeshRenderer>();
                    if (mf == null || mr == null || !mr.enabled || mf.mesh == null) continue;
                    s.ReadMesh(cam, go.transform, mf.mesh, mr.sharedMaterials);
                }
            s.Lines.AddRange(ToLines(s.Glyphs));
            s.Labels.AddRange(LabelLines());
            return s;
        }

        void ReadMesh(Camera cam, Transform tr, Mesh mesh, Material[] mats)
        {
            Vector3[] verts = mesh.vertices;
            Vector2[] uvs = mesh.uv;
            Color[] cols = mesh.colors;
            for (int sub = 0; sub < mesh.subMeshCount; sub++)
            {
                int[] tris = mesh.GetTriangles(sub);
                Material mat = sub < mats.Length ? mats[sub] : null;
                Texture tex = mat == null ? null : mat.mainTexture;
                if (tris.Length < 3 || tex == null) continue;
                bool font = Font.IsAtlas(tex);
                bool seen = false;
                int i = 0;
                while (i + 2 < tris.Length)
                {
                    // A quad is a triangle followed by one sharing two of its vertices.
                    var idx = new List<int> { tris[i], tris[i + 1], tris[i + 2] };
                    int step = 3;
                    if (i + 5 < tris.Length)
                    {
                        int shared = 0;
                        for (int k = 3; k < 6; k++) if (idx.Contains(tris[i + k])) shared++;
                        if (shared >= 2) { for (int k = 3; k < 6; k++) if (!idx.Contains(tris[i + k])) idx.Add(tris[i + k]); step = 6; }
                    }
                    i += step;
                    if (idx.Exists(v => v < 0 || v >= verts.Length)) continue;
                    if (cols.Length == verts.Length && idx.TrueForAll(v => cols[v].a <= 0.004f)) continue;   // invisible
                    if (!font) { seen = true; continue; }
                    if (uvs.Length != verts.Length || idx.Count != 4) continue;
                    if (MakeGlyph(cam, tr, verts, uvs, idx, out Glyph g)) Glyphs.Add(g);
                }
                if (!font && seen)
                {
                    string name = string.IsNullOrEmpty(tex.name) ? "(unnamed " + tex.width + "x" + tex.height + ")" : tex.name;
                    if (!Textures.Contains(name)) Textures.Add(name);
                }
            }
        }

        static bool MakeGlyph(Camera cam, Transform tr, Vector3[] verts, Vector2[] uvs, List<int> idx, out Glyph g)
        {
            g = default;
            float u = 0, v = 0;
            float l = float.MaxValue, t = float.MaxValue, r = float.MinValue, b = float.MinValue;
            Rect rc = cam.rect;
            foreach (int k in idx)
            {
                u += uvs[k].x / idx.Count; v += uvs[k].y / idx.Count;
                Vector3 vp = cam.WorldToViewportPoint(tr.TransformPoint(verts[k]));
                float x = (rc.x + vp.x * rc.width) * Screen.width;
                float y = Screen.height - (rc.y + vp.y * rc.height) * Screen.height;
                l = Math.Min(l, x); r = Math.Max(r, x); t = Math.Min(t, y); b = Math.Max(b, y);
            }
            // Clipped away, or outside the screen.
            if (r - l < 0.5f || b - t < 0.5f) return false;
            float cx = (l + r) / 2, cy = (t + b) / 2;
            if (cx < 0 || cy < 0 || cx > Screen.width || cy > Screen.height) return false;
            g = new Glyph { Char = Font.CharAtUV(u, v), Left = l, Top = t, Right = r, Bottom = b };
            return true;
        }

        // Glyphs into lines: a glyph joins the line whose top is within half a glyph height of its own;
        // in a line, left to right; a gap wider than 0.4 glyph height becomes a space. The same character
        // drawn again within a few pixels (outlines, shadows) is dropped.
        public static List<string> ToLines(IEnumerable<Glyph> glyphs)
        {
            var sorted = new List<Glyph>(glyphs);
            sorted.Sort((a, b) => a.Top != b.Top ? a.Top.CompareTo(b.Top) : a.Left.CompareTo(b.Left));
            var lines = new List<List<Glyph>>();
            foreach (Glyph g in sorted)
            {
                List<Glyph> line = lines.Find(ln => Math.Abs(ln[0].Top - g.Top) <= ln[0].Height / 2);
                if (line == null) lines.Add(line = new List<Glyph>());
                line.Add(g);
            }
            var result = new List<string>();
            foreach (List<Glyph> line in lines)
            {
                line.Sort((a, b) => a.Left.CompareTo(b.Left));
                float h = line[0].Height;
                var sb = new StringBuilder();
                var kept = new List<Glyph>();
                foreach (Glyph g in line)
                {
                    if (kept.Exists(k => k.Char == g.Char && Math.Abs(k.Left - g.Left) <= h / 8 + 1 && Math.Abs(k.Top - g.Top) <= h / 8 + 1)) continue;
                    if (kept.Count > 0 && g.Left - kept[kept.Count - 1].Right > 0.4f * h) sb.Append(' ');
                    sb.Append(g.Char);
                    kept.Add(g);
                }
                string text = sb.ToString().TrimEnd();
                if (text.Length > 0) result.Add(text);
            }
            return result;
        }

        // GUI.labels as lines: rows by their top, left to right, a space between labels that do not touch.
        static List<string> LabelLines()
        {
            var labels = new List<GUI.LabelRecord>(GUI.labels);
            labels.Sort((a, b) => a.position.y != b.position.y ? a.position.y.CompareTo(b.position.y) : a.position.x.CompareTo(b.position.x));
            var rows = new List<List<GUI.LabelRecord>>();
            foreach (GUI.LabelRecord lb in labels)
            {
                List<GUI.LabelRecord> row = rows.Find(r => Math.Abs(r[0].position.y - lb.position.y) <= Font.LineHeight / 2);
                if (row == null) rows.Add(row = new List<GUI.LabelRecord>());
                row.Add(lb);
            }
            var result = new List<string>();
            var style = new GUIStyle();
            foreach (var row in rows)
            {
                row.Sort((a, b) => a.position.x.CompareTo(b.position.x));
                var sb = new StringBuilder();
                float end = float.MinValue;
                foreach (var lb in row)
                {
                    if (sb.Length > 0 && lb.position.x - end > Font.LineHeight / 2) sb.Append(' ');
                    sb.Append(lb.text);
                    end = lb.position.x + style.CalcSize(new GUIContent(lb.text ?? "")).x;
                }
                result.Add(sb.ToString());
            }
            return result;
        }

        // The lines, then "[textures: ...]" and "[gui: ...]" when there are any.
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (string line in Lines) sb.Append(line).Append('\n');
            if (Textures.Count > 0) sb.Append("[textures: ").Append(string.Join(", ", Textures)).Append("]\n");
            if (Labels.Count > 0) sb.Append("[gui: ").Append(string.Join(" / ", Labels)).Append("]\n");
            if (sb.Length == 0) sb.Append("(nothing drawn)\n");
            return sb.ToString();
        }
    }
}
