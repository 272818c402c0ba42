// Stand-in for the Unity engine (UnityEngine): time, application, device, bundled assets and HTTP (WWW); see README.md.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly double startOffset = SinceProcessStart();
        static double SinceProcessStart()
        {
            try { return Math.Max(0, (DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds); } catch (Exception) { return 0; }
        }
        // Real seconds since the process started, unless the host fixes a value (null = real clock again).
        public static float realtimeSinceStartup => (float)(startOffset + clock.Elapsed.TotalSeconds);
        public static int frameCount => Engine.frameCount;
    }

    public sealed class Application
    {
        public static bool quitRequested { get; set; }           // the host's loop ends when this is set
        public static string lastURL { get; private set; }
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// This only sets quitRequested and logs. Unity closes the running player here.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.Error.WriteLine("[UnityEngine] Application.Quit"); }
        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged. Unity opens it in the system browser.
            lastURL = url; openedURLs.Add(url);
            Console.Error.WriteLine("[UnityEngine] Application.OpenURL " + url);
        }
    }

    // The device only counts and logs.
    public sealed class Handheld
    {
        public static int movieCount { get; set; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            movieCount++;
            Console.Error.WriteLine("[UnityEngine] Handheld.PlayFullScreenMovie " + path);
            return true;
        }
        public static void Vibrate() { Console.Error.WriteLine("[UnityEngine] Handheld.Vibrate"); }
    }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static class Debug { }   // named by a using alias only

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }

    // Reads Assets/Resources: the folder in `root`, else the env var UNITY_RESOURCES, else the first
    // Assets/Resources found walking up from the current directory. A name is matched without its
    // extension and without regard to case ("sjis" finds sjis.bytes or sjis.txt).
    public sealed class Resources
    {
        public const string FontPath = "font/ume-pgc5";
        static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>(StringComparer.OrdinalIgnoreCase);
        public static string root { get; set; }

        public static string RootFolder()
        {
            if (!string.IsNullOrEmpty(root)) return root;
            string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
            if (!string.IsNullOrEmpty(env)) return env;
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Assets", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        // The file behind a Resources path, or null.
        public static string FindFile(string path)
        {
            string dir = RootFolder();
            if (dir == null || string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Match(Directory.GetDirectories(dir), parts[i], false);
            return dir == null || parts.Length == 0 ? null : Match(Directory.GetFiles(dir), parts[parts.Length - 1], true);
        }
        static string Match(string[] entries, string name, bool file)
        {
            Array.Sort(entries, StringComparer.Ordinal);
            string best = null;
            foreach (string e in entries)
            {
                string n = Path.GetFileName(e);
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return e;
                if (file && best == null && string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase)) best = e;
            }
            return best;
        }

        // Font for font files (and for "font/ume-pgc5" even without a file), Texture2D for images,
        // TextAsset for other files; null when nothing is there.
        static Object LoadFound(string path)
        {
            string file = FindFile(path);
            string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".ttf" || ext == ".otf" || ext == ".ttc" || string.Equals(path, FontPath, StringComparison.OrdinalIgnoreCase))
            {
                if (!fonts.TryGetValue(path, out Font f) || f == null) fonts[path] = f = new Font { name = Path.GetFileName(path), isAsset = true };
                return f;
            }
            if (file == null) return null;
            byte[] data;
            try { data = File.ReadAllBytes(file); } catch (IOException) { return null; } catch (UnauthorizedAccessException) { return null; }
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var t = new Texture2D(2, 2) { name = name, isAsset = true };
                t.LoadImage(data);
                return t;
            }
            return new TextAsset { name = name, bytes = data, isAsset = true };
        }
        static Texture2D Placeholder(string path) => new Texture2D(64, 64) { name = path, isAsset = true };

        // Art that is not there comes back as a blank 64x64 placeholder texture named after the path.
        public static Object Load(string path) => LoadFound(path) ?? Placeholder(path);
        // Null when nothing of that type is there (a missing texture still gives the placeholder).
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Unity returns null for a missing asset. Here, a type that Texture2D is assignable
            // to, such as Object, gets a blank placeholder instead.
            Object o = LoadFound(path);
            if (o == null && systemTypeInstance != null && systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) o = Placeholder(path);
            return o != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(o)) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// This does nothing. Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// This does nothing and returns no AsyncOperation. Unity unloads unreferenced assets and
        /// returns one.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public sealed class AssetBundle : Object
    {
        public string path { get; private set; }
        /// <summary>
        /// Any existing file gives a bundle, and its contents are never read. Unity returns null
        /// for a file that is not a valid bundle.
        /// </summary>
        public static AssetBundle CreateFromFile(string path) =>
            path != null && File.Exists(path) ? new AssetBundle { path = path, name = Path.GetFileName(path) } : null;
        /// <summary>
        /// Any name gives a new AudioClip named after it. Unity returns null for a name the bundle
        /// does not hold, and otherwise returns the stored asset of its own type.
        /// </summary>
        public Object Load(string name) => new AudioClip { name = name };    // placeholder clip
        /// <summary>
        /// This does nothing. Unity frees the bundle and, when the argument is true, also the
        /// objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
    public class AudioClip : Object { }

    // HTTP GET started at construction. Only loopback is reached: the URL's host (or host:port) is
    // first rewritten by the map in `hostMap` / env var UNITY_WWW_HOSTMAP ("files.example=127.0.0.1:8765,...").
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };
        public static readonly Dictionary<string, string> hostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float progressValue;
        byte[] body = new byte[0];
        string errorText;

        public WWW(string url)
        {
            this.url = url;
            Interlocked.Increment(ref pendingCount);
            Task.Run(() => Fetch(url));
        }
        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : progressValue;                 // 0..1
        public string error => done ? errorText : null;                       // null on success
        public byte[] bytes => done ? body : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { try { cancel.Cancel(); } catch (ObjectDisposedException) { } }

        public static string MapUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
            var map = new Dictionary<string, string>(hostMap, StringComparer.OrdinalIgnoreCase);
            foreach (string pair in (Environment.GetEnvironmentVariable("UNITY_WWW_HOSTMAP") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && !map.ContainsKey(pair.Substring(0, eq).Trim())) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            if (!map.TryGetValue(u.Host + ":" + u.Port, out string to) && !map.TryGetValue(u.Host, out to)) return url;
            var b = new UriBuilder(u);
            int colon = to.LastIndexOf(':');
            if (colon > 0 && !to.EndsWith("]") && int.TryParse(to.Substring(colon + 1), out int port)) { b.Host = to.Substring(0, colon); b.Port = port; }
            else b.Host = to;
            return b.Uri.ToString();
        }
        static bool IsLoopback(Uri u) =>
            u.IsLoopback || (IPAddress.TryParse(u.Host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip));

        async Task Fetch(string original)
        {
            try
            {
                string mapped = MapUrl(original);
                if (!Uri.TryCreate(mapped, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https"))
                    throw new InvalidOperationException("unsupported URL " + original);
                if (!IsLoopback(u))
                    throw new InvalidOperationException("host " + u.Host + " is not mapped to this machine (set UNITY_WWW_HOSTMAP)");
                using HttpResponseMessage resp = await client.GetAsync(u, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                long? total = resp.Content.Headers.ContentLength;
                using Stream s = await resp.Content.ReadAsStreamAsync(cancel.Token);
                var ms = new MemoryStream();
                var buf = new byte[65536];
                int n;
                while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (total > 0) progressValue = Math.Min(0.99f, (float)ms.Length / total.Value);
                }
                body = ms.ToArray();
                if (!resp.IsSuccessStatusCode) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                errorText = e is OperationCanceledException && cancel.IsCancellationRequested ? "aborted" : e.Message;
                body = new byte[0];
            }
            done = true;
            Interlocked.Decrement(ref pendingCount);
        }
        static int pendingCount;
        public static int pending => pendingCount;                           // requests in flight
    }

    namespace UI { public class Image { } }                     // only named in a using alias
}
