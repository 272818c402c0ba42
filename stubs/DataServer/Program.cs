// Stand-in for the game's data-pack server: serves placeholder packs and their MD5 files on loopback.
// Command line: dotnet run --project stubs/DataServer -- [--port P] [--dir D] [--seconds N] [--quiet] [--no-stdin]
//               dotnet run --project stubs/DataServer -- --make-packs [--dir D]
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DataServer
{
    public static class Program
    {
        const string Usage =
            "usage: DataServer [--port P] [--dir D] [--seconds N] [--quiet] [--no-stdin]\n" +
            "       DataServer --make-packs [--dir D]\n" +
            "  --port P      port on 127.0.0.1 (default 0 = a free port, printed)\n" +
            "  --dir D       folder served (default stubs/DataServer/packs)\n" +
            "  --seconds N   stop after N seconds (default: run until Ctrl-C, SIGTERM or stdin close)\n" +
            "  --quiet       do not print a line per request\n" +
            "  --no-stdin    do not stop when a piped stdin closes\n" +
            "  --make-packs  write the placeholder packs data42_00..04.bin and their _hs.bin (raw MD5) into D, then exit";

        public static int Main(string[] args)
        {
            int port = 0;
            double seconds = 0;
            string dir = null;
            bool quiet = false, watchStdin = true, makePacks = false;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(a + " needs a value");
                try
                {
                    switch (a)
                    {
                        case "--port": port = int.Parse(Next()); if (port < 0 || port > 65535) throw new ArgumentException("bad port"); break;
                        case "--dir": dir = Next(); break;
                        case "--seconds": seconds = double.Parse(Next(), System.Globalization.CultureInfo.InvariantCulture); break;
                        case "--quiet": quiet = true; break;
                        case "--no-stdin": watchStdin = false; break;
                        case "--make-packs": makePacks = true; break;
                        case "-h": case "--help": Console.WriteLine(Usage); return 0;
                        default: throw new ArgumentException("unknown option " + a);
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    Console.Error.WriteLine("DataServer: " + e.Message);
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            if (makePacks)
            {
                dir ??= Server.DefaultDir ?? Path.Combine(Directory.GetCurrentDirectory(), "packs");
                foreach (string name in Server.MakePacks(dir)) Console.WriteLine(Path.Combine(dir, name));
                return 0;
            }

            var server = new Server();
            if (!quiet) server.Log = Console.Out;
            try { server.Start(dir, port); }
            catch (Exception e) when (e is DirectoryNotFoundException || e is System.Net.Sockets.SocketException)
            {
                Console.Error.WriteLine("DataServer: " + e.Message);
                return 1;
            }

            using var stop = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            if (watchStdin && StdinIsPipeOrFile())
                new Thread(() => { try { while (Console.In.ReadLine() != null) { } } catch (Exception) { } stop.Set(); }) { IsBackground = true }.Start();

            Console.WriteLine("DataServer listening on 127.0.0.1:" + server.Port);
            Console.Error.WriteLine($"DataServer: serving {server.Dir} (pid {Environment.ProcessId}; stops on Ctrl-C, SIGTERM, stdin close{(seconds > 0 ? ", or after " + seconds + " s" : "")})");
            Console.Out.Flush();

            if (seconds > 0) stop.Wait(TimeSpan.FromSeconds(seconds));
            else stop.Wait();

            server.Stop();
            Console.Error.WriteLine("DataServer: stopped");
            return 0;
        }

        // Stdin is watched for its end only when it is a pipe or a file: a terminal would stop a background
        // job (SIGTTIN), and /dev/null (a background job's stdin in a script) would end it at once.
        static bool StdinIsPipeOrFile()
        {
            if (!Console.IsInputRedirected) return false;
            try
            {
                FileSystemInfo t = File.ResolveLinkTarget("/proc/self/fd/0", false);
                if (t != null && t.FullName == "/dev/null") return false;
            }
            catch (Exception) { }
            return true;
        }
    }
}
