// Stand-in for the Unity engine (UnityEngine): cameras, meshes, materials and textures as plain data, no GPU; see README.md.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Screen size in pixels; the host may set it (default 960x640).
    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
    }

    public sealed class Camera : Behaviour
    {
        Matrix4x4? explicitView;

        // Float as in Unity 4: the screen size times the viewport rect.
        public float pixelWidth => Screen.width * rect.width;
        public float pixelHeight => Screen.height * rect.height;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float near { get => nearClipPlane; set => nearClipPlane = value; }   // Unity-4 legacy
        public float far { get => farClipPlane; set => farClipPlane = value; }
        public float fieldOfView { get; set; } = 60f;
        public float aspect => pixelHeight > 0 ? pixelWidth / pixelHeight : (float)Screen.width / Math.Max(1, Screen.height);

        // Enabled cameras on active objects, by depth (for a host that draws the frame).
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (GameObject g in GameObject.all)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy) list.Add(c);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        // Unity convention: camera space looks down -z. Setting it fixes the view.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (explicitView.HasValue) return explicitView.Value;
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                Vector3 r = inv * Vector3.right, u = inv * Vector3.up, f = inv * Vector3.forward;
                Vector3 t = inv * -transform.position;
                return new Matrix4x4 {
                    m00 = r.x, m01 = u.x, m02 = f.x, m03 = t.x,
                    m10 = r.y, m11 = u.y, m12 = f.y, m13 = t.y,
                    m20 = -r.z, m21 = -u.z, m22 = -f.z, m23 = -t.z, m33 = 1 };
            }
            set => explicitView = value;
        }

        // World point in camera space with +z forward.
        Vector3 ToLocal(Vector3 p)
        {
            if (explicitView.HasValue) { Vector3 v = explicitView.Value.MultiplyPoint3x4(p); return new Vector3(v.x, v.y, -v.z); }
            return Quaternion.Inverse(transform.rotation) * (p - transform.position);
        }
        Vector3 FromLocal(Vector3 l)
        {
            if (explicitView.HasValue)
            {   // invert the rigid part of the explicit matrix
                Matrix4x4 m = explicitView.Value;
                Vector3 v = new Vector3(l.x - m.m03, l.y - m.m13, -l.z - m.m23);
                return new Vector3(m.m00 * v.x + m.m10 * v.y + m.m20 * v.z, m.m01 * v.x + m.m11 * v.y + m.m21 * v.z, m.m02 * v.x + m.m12 * v.y + m.m22 * v.z);
            }
            return transform.rotation * l + transform.position;
        }
        // Half the view height at depth z (in world units).
        float HalfHeight(float z) => orthographic ? orthographicSize : Math.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Viewport: (0,0) bottom-left, (1,1) top-right, z = depth in world units in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float z = orthographic || Math.Abs(l.z) > 1e-6f ? l.z : 1e-6f;
            float hh = Math.Max(HalfHeight(z), 1e-6f), hw = hh * aspect;
            if (!orthographic && z < 0) { hh = -hh; hw = -hw; }
            return new Vector3(0.5f + l.x / (2 * hw), 0.5f + l.y / (2 * hh), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            return FromLocal(new Vector3((position.x - 0.5f) * 2 * hw, (position.y - 0.5f) * 2 * hh, position.z));
        }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
    }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // Submesh i uses material i. As in Unity, reading `materials` first turns the assigned (shared)
    // materials into this renderer's own copies; `sharedMaterials` reads them as assigned (for a host).
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool own;
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => mats; set { mats = value == null ? new Material[0] : (Material[])value.Clone(); own = false; } }
        public Material[] materials
        {
            get
            {
                if (!own) { own = true; for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; }
                return mats;
            }
            set => sharedMaterials = value;
        }
        public Material material { get => materials.Length > 0 ? mats[0] : null; set => sharedMaterials = new[] { value }; }
    }
    public class MeshRenderer : Renderer { }
    public sealed class MeshFilter : Component { public Mesh mesh { get; set; } }

    // Vertex data and one triangle list per submesh; arrays are copied in and out, as in Unity.
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        readonly List<int[]> subs = new List<int[]> { new int[0] };

        public Mesh() { }
        public void Clear() { verts = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; subs.Clear(); subs.Add(new int[0]); }
        public int subMeshCount
        {
            get => subs.Count;
            set { while (subs.Count < value) subs.Add(new int[0]); if (value >= 0 && subs.Count > value) subs.RemoveRange(value, subs.Count - value); }
        }
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = value == null ? new Color[0] : (Color[])value.Clone(); }
        public int[] triangles { get => GetTriangles(0); set { subMeshCount = 1; SetTriangles(value, 0); } }
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0) return;
            if (submesh >= subs.Count) subMeshCount = submesh + 1;
            subs[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
        }
        public int[] GetTriangles(int submesh) => submesh >= 0 && submesh < subs.Count ? (int[])subs[submesh].Clone() : new int[0];
    }

    public class Material : Object
    {
        public Material(string contents) { }    // ShaderLab source: no shaders here
        public Material(Material source)
        {
            mainTexture = source.mainTexture; color = source.color; renderQueue = source.renderQueue; name = source.name;
        }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
    }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width => w;
        public virtual int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    // Pixels are allocated only when asked for (GetPixels); LoadImage reads the size from the header.
    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = Math.Max(0, width); h = Math.Max(0, height); }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { EnsurePixels(); }   // no frame buffer: stays blank
        public Color[] GetPixels(int miplevel) { EnsurePixels(); return (Color[])pixels.Clone(); }
        public Color[] GetPixels() => GetPixels(0);
        void EnsurePixels() { if (pixels == null || pixels.Length != w * h) pixels = new Color[w * h]; }

        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int iw, out int ih)) return false;
            w = iw; h = ih; pixels = null;
            return true;
        }
        // PNG: IHDR right after the signature; JPEG: the first SOFn segment.
        internal static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return width > 0 && height > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    int m = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        height = (d[i + 5] << 8) | d[i + 6]; width = (d[i + 7] << 8) | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public sealed class RenderSettings { public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f); }

    // ---------------- dynamic font + immediate-mode GUI ----------------

    // Every character has a fixed cell in one virtual atlas: cell index = char code, 256 x 256 cells of
    // 16 x 16 pixels in a 4096 x 4096 texture, row 0 at the top. A glyph's UV thus tells its character
    // back (CharAtUV). Glyph boxes are 24 pixels high (the code's base size), 24 wide or 12 for half-width;
    // a space advances 6, as a proportional font's space (about a quarter of the line height).
    public sealed class Font : Object
    {
        public const int CellPixels = 16, Cells = 256, LineHeight = 24;
        static Texture2D atlasTex;
        public static Texture2D atlas => atlasTex ??= new Texture2D(Cells * CellPixels, Cells * CellPixels) { name = "font atlas", filterMode = FilterMode.Bilinear, isAsset = true };

        public Font() { material = new Material("font") { mainTexture = atlas, name = "font material", isAsset = true }; }
        public Material material { get; set; }

        public static float Advance(char ch) =>
            ch == ' ' ? LineHeight / 4 : ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F) ? LineHeight / 2 : LineHeight;

        // Unity-4 fields. uv: the glyph lies upside down in v (as Unity's font textures hold it), so
        // uv.y is the v of the glyph's bottom (the cell's upper v edge) and uv.height is negative;
        // the code clips on that understanding. vert: x = 0, y = top (0 = the pen's y), width =
        // advance, height negative (-24). flipped = false (never rotated).
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            int col = ch % Cells, row = ch / Cells;
            float cell = 1f / Cells, adv = Advance(ch);
            info = new CharacterInfo {
                index = ch,
                uv = new Rect(col * cell, 1f - row * cell, cell, -cell),
                vert = new Rect(0, 0, adv, -LineHeight),
                width = adv,
                flipped = false,
            };
            return true;
        }
        public void RequestCharactersInTexture(string characters) { }

        // The character whose cell holds this UV point (use a point inside the glyph, e.g. the quad's UV centre).
        public static char CharAtUV(float u, float v)
        {
            int col = (int)Math.Floor(u * Cells), row = (int)Math.Floor((1f - v) * Cells);
            col = Math.Clamp(col, 0, Cells - 1); row = Math.Clamp(row, 0, Cells - 1);
            return (char)(row * Cells + col);
        }
        public static bool IsAtlas(Texture t) => (object)t != null && ReferenceEquals(t, atlasTex);
    }
    public struct CharacterInfo                                   // Unity-4 legacy fields
    {
        public int index; public Rect uv; public Rect vert; public float width; public bool flipped;
    }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public class GUI
    {
        public sealed class LabelRecord { public Rect position; public string text; public Color color; }
        // Labels drawn in this frame's OnGUI (cleared by the frame loop before OnGUI).
        public static readonly List<LabelRecord> labels = new List<LabelRecord>();
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text) => labels.Add(new LabelRecord { position = position, text = text, color = color });
    }
    public sealed class GUISkin : Object { public GUIStyle label { get; set; } = new GUIStyle(); }
    public sealed class GUIStyle
    {
        // Fixed cells: the sum of the font advances by the line height.
        public Vector2 CalcSize(GUIContent content)
        {
            float w = 0;
            foreach (char c in content?.text ?? "") w += Font.Advance(c);
            return new Vector2(w, Font.LineHeight);
        }
        public Font font { get; set; }
        public RectOffset margin { get; set; } = new RectOffset(0, 0, 0, 0);
        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
    }
    public class GUIContent { public string text; public GUIContent(string text) { this.text = text; } }
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}
