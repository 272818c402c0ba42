// Stand-in for the host (the Unity player): builds the scene, runs frames, feeds input from a file, prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Player
{
    public static class Program
    {
        const string Usage =
@"usage: dotnet run --project stubs/Player -- [options]
  --frames N          frames to run (default 600); stops early when the game quits
  --input FILE        input script, one event a line: FRAME key NAME | FRAME tap X Y | FRAME back | FRAME menu
                      | FRAME touch X Y [X Y] (fingers held that frame; lifted on the next frame without one)
                      (frames count from 1; NAME a UnityEngine.KeyCode; X Y screen pixels, origin top-left;
                      '#' comments and blank lines allowed)
  --print LIST        frames whose screen to print: comma-separated numbers, 'last' (default) or 'all'
  --size WxH          screen size in pixels (default 960x640)
  --storage DIR       the save folder (sets GAME_STORAGE)
  --hostmap MAP       host=ip:port[,host=ip:port...] for WWW (sets UNITY_WWW_HOSTMAP); may repeat
  --packs             serve the placeholder data packs on loopback (the stand-in data server) and map
                      the game's pack host (files.example) to it
  --strict            an exception in game code stops the run (exit code 1)";

        public static int Main(string[] args)
        {
            int frames = 600, width = 960, height = 640;
            string input = null, storage = null, print = "last";
            var hostMaps = new List<string>();
            bool strict = false, packs = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(a + " needs a value");
                    switch (a)
                    {
                        case "--frames":
                            if (!int.TryParse(Next(), NumberStyles.Integer, CultureInfo.InvariantCulture, out frames) || frames < 0)
                                throw new ArgumentException("--frames needs a number >= 0");
                            break;
                        case "--input": input = Next(); break;
                        case "--print": print = Next(); break;
                        case "--storage": storage = Next(); break;
                        case "--hostmap": hostMaps.Add(Next()); break;
                        case "--strict": strict = true; break;
                        case "--packs": packs = true; break;
                        case "--size":
                            string[] wh = Next().ToLowerInvariant().Split('x');
                            if (wh.Length != 2 || !int.TryParse(wh[0], out width) || !int.TryParse(wh[1], out height) || width <= 0 || height <= 0)
                                throw new ArgumentException("--size needs WxH, e.g. 960x640");
                            break;
                        case "-h": case "--help": Console.WriteLine(Usage); return 0;
                        default: throw new ArgumentException("unknown option " + a);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine("player: " + ex.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            bool all = false, last = false;
            var printFrames = new HashSet<int>();
            foreach (string p in print.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (p == "all") all = true;
                else if (p == "last") last = true;
                else if (int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out int f) && f >= 1) printFrames.Add(f);
                else { Console.Error.WriteLine("player: --print takes frame numbers, 'last' or 'all', not '" + p + "'"); return 2; }
            }

            List<InputEvent> events = null;
            if (input != null)
            {
                try { events = InputEvent.Load(input); }
                catch (Exception ex) when (ex is FormatException || ex is System.IO.IOException || ex is UnauthorizedAccessException)
                {
                    Console.Error.WriteLine("player: " + ex.Message);
                    return 2;
                }
            }

            if (packs)
            {
                var server = new DataServer.Server { Log = null };
                hostMaps.Add("files.example=127.0.0.1:" + server.Start(null, 0));
            }
            string hostMap = null;
            if (hostMaps.Count > 0)
            {
                string env = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTMAP");
                if (!string.IsNullOrEmpty(env)) hostMaps.Insert(0, env);
                hostMap = string.Join(",", hostMaps);
            }

            var host = new Host(width, height, strict, storage, hostMap);
            host.OnFirstException = (ex, frame) =>
                Console.Error.WriteLine("player: first exception, frame " + frame + ", in " + host.FirstExceptionWhere + ":\n" + ex);
            if (events != null) host.Schedule(events);

            int printed = -1;
            void Show(int f)
            {
                Console.WriteLine("--- frame " + f + " ---");
                // The screen is written out as text for the chosen frames rather than drawn in a
                // window as a Unity player does.
                Console.Write(host.ScreenText());
                printed = f;
            }

            int code = 0;
            try
            {
                // Frames run a fixed number of times here, by default 600, and stop early only
                // when the game quits. A Unity player instead keeps running frames until the
                // application quits.
                host.Run(frames, f => { if (all || printFrames.Contains(f)) Show(f); });
            }
            catch (Exception ex) when (strict)
            {
                Console.Error.WriteLine("player: stopped at frame " + host.FrameCount + " (--strict): " + (ex.InnerException ?? ex).GetType().Name
                    + ": " + (ex.InnerException ?? ex).Message);
                code = 1;
            }
            if (host.Quit) Console.WriteLine("quit at frame " + host.FrameCount);
            if (last && printed != host.FrameCount && host.FrameCount > 0) Show(host.FrameCount);
            if (host.ExceptionCount > 0)
                Console.Error.WriteLine("player: " + host.ExceptionCount + " exception(s) in game code; the first at frame "
                    + host.FirstExceptionFrame + " in " + host.FirstExceptionWhere + ": " + host.FirstException.GetType().Name + ": " + host.FirstException.Message);
            return code;
        }
    }
}
