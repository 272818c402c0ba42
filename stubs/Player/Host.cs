// Stand-in for the host (the Unity player): builds the scene, runs frames, feeds input from a file, prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
    // One input event of a script: on frame Frame (1 = the first frame), a key press (released the next
    // frame), a tap at screen pixels (origin top-left), the Android back key or the menu key.
    public sealed class InputEvent
    {
        public enum Kinds { Key, Tap, Back, Menu, Touch }
        public int Frame;
        public Kinds Kind;
        public KeyCode Key;
        public float X, Y;
        public float[] Fingers;     // touch: x, y of each finger held on this frame

        public override string ToString() =>
            Frame + " " + (Kind == Kinds.Key ? "key " + Key : Kind == Kinds.Tap ? "tap " + X + " " + Y : Kind.ToString().ToLowerInvariant());

        // "FRAME key NAME" | "FRAME tap X Y" | "FRAME back" | "FRAME menu" | "FRAME touch X Y [X Y]"
        // (fingers held on that frame: down on the first of consecutive frames, moved on the next ones,
        // lifted on the first frame without a touch line); '#' starts a comment.
        // Returns null for a blank or comment-only line; throws FormatException on a bad one.
        public static InputEvent ParseLine(string line)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return null;
            if (w.Length < 2 || !int.TryParse(w[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int frame) || frame < 1)
                throw new FormatException("expected: FRAME key NAME | FRAME tap X Y | FRAME back | FRAME menu (frames count from 1)");
            var e = new InputEvent { Frame = frame };
            switch (w[1].ToLowerInvariant())
            {
                case "key":
                    if (w.Length != 3) throw new FormatException("key needs one KeyCode name");
                    e.Kind = Kinds.Key; e.Key = Host.ParseKey(w[2]);
                    break;
                case "tap":
                    if (w.Length != 4 || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out e.X)
                        || !float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out e.Y))
                        throw new FormatException("tap needs X Y (screen pixels, origin top-left)");
                    e.Kind = Kinds.Tap;
                    break;
                case "touch":
                    e.Kind = Kinds.Touch;
                    e.Fingers = new float[w.Length - 2];
                    for (int i = 2; i < w.Length; i++)
                        if (!float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out e.Fingers[i - 2])) e.Fingers = null;
                    if (e.Fingers == null || (w.Length != 4 && w.Length != 6)) throw new FormatException("touch needs X Y [X Y] (screen pixels, origin top-left)");
                    break;
                case "back": if (w.Length != 2) throw new FormatException("back takes no argument"); e.Kind = Kinds.Back; break;
                case "menu": if (w.Length != 2) throw new FormatException("menu takes no argument"); e.Kind = Kinds.Menu; break;
                default: throw new FormatException("unknown event '" + w[1] + "' (key, tap, back, menu)");
            }
            return e;
        }

        // A whole script; errors name the line.
        public static List<InputEvent> Parse(string text, string source = "input")
        {
            var list = new List<InputEvent>();
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                try { InputEvent e = ParseLine(lines[i]); if (e != null) list.Add(e); }
                catch (FormatException ex) { throw new FormatException(source + ":" + (i + 1) + ": " + ex.Message + ": " + lines[i].Trim()); }
            }
            return list;
        }
        public static List<InputEvent> Load(string path) => Parse(File.ReadAllText(path), path);
    }

    // The host: the scene (a "Main Camera" with Camera + gameSystem, and "Particle2" with ParticleScript2),
    // the frame loop and the input. One Host at a time: the engine stand-in is static, and the constructor
    // resets it (objects, behaviours, input, quit flag, exception count).
    public class Host
    {
        readonly SortedDictionary<int, List<InputEvent>> schedule = new SortedDictionary<int, List<InputEvent>>();
        ScreenShot shot;
        int shotFrame = -1;

        public GameObject MainCamera { get; }
        public Camera Camera { get; }
        public gameSystem Game { get; }
        public GameObject Particle2 { get; }
        public ParticleScript2 Particles { get; }

        // Frames run so far (the next Frame() is number FrameCount + 1).
        public int FrameCount { get; private set; }
        // The game asked to quit (Application.Quit); Run stops there.
        public bool Quit => Application.quitRequested;
        // Exceptions thrown in game code, as counted by the engine stand-in, since this host was built.
        public int ExceptionCount => Engine.exceptionCount;
        // The first exception in game code since this host was built, where it was thrown ("Type.Method") and its frame.
        public Exception FirstException { get; private set; }
        public string FirstExceptionWhere { get; private set; }
        public int FirstExceptionFrame { get; private set; }
        // Exceptions in game code become fatal: Frame() throws instead of logging and going on.
        public bool Strict { get => Engine.throwExceptions; set => Engine.throwExceptions = value; }
        // Called with the exception and its frame the first time one is seen (the Player prints it).
        public Action<Exception, int> OnFirstException;

        // storage: the save folder (env GAME_STORAGE); hostMap: "host=ip:port,..." (env UNITY_WWW_HOSTMAP).
        // Both are set before the game starts; null leaves the environment as it is.
        public Host(int width = 960, int height = 640, bool strict = false, string storage = null, string hostMap = null)
        {
            Engine.Reset();
            current = this;
            if (!listening) { Engine.exceptionLogged += Logged; listening = true; }
            Screen.width = width;
            Screen.height = height;
            Strict = strict;
            if (storage != null) Environment.SetEnvironmentVariable("GAME_STORAGE", Path.GetFullPath(storage));
            if (hostMap != null) Environment.SetEnvironmentVariable("UNITY_WWW_HOSTMAP", hostMap);

            MainCamera = new GameObject("Main Camera");
            Camera = MainCamera.AddComponent<Camera>();
            Game = MainCamera.AddComponent<gameSystem>();
            Particle2 = new GameObject("Particle2");
            Particles = Particle2.AddComponent<ParticleScript2>();
        }

        // ---- input: each call queues for the next frame ----
        public static KeyCode ParseKey(string name)
        {
            if (!string.IsNullOrEmpty(name) && !char.IsDigit(name[0]) && name[0] != '-'
                && Enum.TryParse(name, true, out KeyCode k) && Enum.IsDefined(typeof(KeyCode), k)) return k;
            throw new FormatException("unknown KeyCode '" + name + "'");
        }
        // Pressed in the next frame, released in the one after.
        public void Key(KeyCode key) { Input.SetKey(key, true); Input.SetKey(key, false); }
        public void Key(string name) => Key(ParseKey(name));
        // A finger down in the next frame and lifted in the one after; x, y in screen pixels, origin top-left.
        public void Tap(float x, float y) => Input.Tap(x, Screen.height - y);
        public void Back() => Key(KeyCode.Escape);      // the Android back key
        public void Menu() => Key(KeyCode.Menu);        // the Android menu key
        // The application goes to the background (true) or comes back (false).
        public void Pause(bool paused) => Engine.Pause(paused);

        // Events to apply at their frames (before that frame runs).
        public void Schedule(IEnumerable<InputEvent> events)
        {
            foreach (InputEvent e in events)
            {
                if (!schedule.TryGetValue(e.Frame, out var list)) schedule[e.Frame] = list = new List<InputEvent>();
                list.Add(e);
            }
        }
        public void Schedule(string script) => Schedule(InputEvent.Parse(script));

        void Apply(InputEvent e)
        {
            switch (e.Kind)
            {
                case InputEvent.Kinds.Key: Key(e.Key); break;
                case InputEvent.Kinds.Tap: Tap(e.X, e.Y); break;
                case InputEvent.Kinds.Back: Back(); break;
                case InputEvent.Kinds.Menu: Menu(); break;
                case InputEvent.Kinds.Touch:
                    var touches = new Touch[e.Fingers.Length / 2];
                    for (int i = 0; i < touches.Length; i++)
                        touches[i] = new Touch(i, new Vector2(e.Fingers[i * 2], Screen.height - e.Fingers[i * 2 + 1]), i < fingersHeld ? TouchPhase.Moved : TouchPhase.Began);
                    Input.SetTouches(touches);
                    fingersHeld = touches.Length;
                    lastFingers = touches;
                    break;
            }
        }
        int fingersHeld;
        Touch[] lastFingers;

        // ---- the loop ----
        // One frame: the scheduled input for it, then Start (first time), Update, coroutines, OnGUI.
        public void Frame()
        {
            int n = FrameCount + 1;
            bool touched = false;
            if (schedule.TryGetValue(n, out var events)) { schedule.Remove(n); foreach (InputEvent e in events) { Apply(e); touched |= e.Kind == InputEvent.Kinds.Touch; } }
            if (!touched && fingersHeld > 0)
            {
                // The fingers held on the frame before are lifted.
                var up = new Touch[lastFingers.Length];
                for (int i = 0; i < up.Length; i++) up[i] = new Touch(i, lastFingers[i].position, TouchPhase.Ended);
                Input.SetTouches(up);
                fingersHeld = 0;
            }
            FrameCount = n;
            Engine.Frame();     // in Strict mode an exception in game code comes out here
        }

        // The engine tells of each exception as it logs it; the newest Host is the one listening.
        static Host current;
        static bool listening;
        static void Logged(Exception ex, string where)
        {
            Host h = current;
            if (h == null || h.FirstException != null) return;
            h.FirstException = ex;
            h.FirstExceptionWhere = where;
            h.FirstExceptionFrame = h.FrameCount;
            h.OnFirstException?.Invoke(ex, h.FrameCount);
        }

        // Runs up to `frames` frames, stopping early when the game quits; afterFrame (if given) is
        // called with the frame number after each one. Returns the number of frames run.
        public int Run(int frames, Action<int> afterFrame = null)
        {
            int ran = 0;
            while (ran < frames && !Quit)
            {
                Frame();
                ran++;
                afterFrame?.Invoke(FrameCount);
            }
            return ran;
        }

        // ---- the screen ----
        // What the last frame drew (read from the scene now, once per frame).
        public ScreenShot Screenshot()
        {
            if (shot == null || shotFrame != FrameCount) { shot = ScreenShot.Capture(); shotFrame = FrameCount; }
            return shot;
        }
        public string ScreenText() => Screenshot().ToString();
        public IReadOnlyList<string> ScreenLines() => Screenshot().Lines;
    }
}
