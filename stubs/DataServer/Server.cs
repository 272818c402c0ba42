// Stand-in for the game's data-pack server: serves placeholder packs and their MD5 files on loopback.
// A minimal HTTP/1.1 server (GET and HEAD, one request per connection) on 127.0.0.1 only. A request is
// answered with the file of the served folder named by the last segment of its path, whatever comes
// before it (the game asks for /apk_files/AD00570000/<name>); anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DataServer
{
    /// <summary>One request as the server saw it: method, path as sent, file name asked for, status.</summary>
    public sealed class Request
    {
        public Request(string method, string path, string name, int status, long length)
        {
            Method = method; Path = path; Name = name; Status = status; Length = length;
        }
        public string Method { get; }
        public string Path { get; }
        public string Name { get; }     // the last path segment, decoded (null if the request was malformed)
        public int Status { get; }
        public long Length { get; }     // body bytes sent (0 for HEAD and errors)
        public override string ToString() => $"{Method} {Path} {Status} {Length}";
    }

    /// <summary>
    /// The data-pack server. <c>var s = new Server(); int port = s.Start(dir, 0); ... s.Stop();</c>
    /// Files are read at request time, so a test may change the folder while the server runs.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>The pack-name prefix the game uses (its dl_fname).</summary>
        public const string PackPrefix = "data42_";
        /// <summary>Number of packs the game asks for (data42_00 .. data42_04).</summary>
        public const int PackCount = 5;
        /// <summary>The path the game's URL puts before the file name.</summary>
        public const string GamePath = "/apk_files/AD00570000/";

        readonly object gate = new object();
        readonly List<Request> requests = new List<Request>();
        TcpListener listener;
        CancellationTokenSource cancel;
        Task acceptLoop;

        /// <summary>Where request lines are written (null = silent).</summary>
        public TextWriter Log { get; set; }
        /// <summary>The folder served (full path), set by Start.</summary>
        public string Dir { get; private set; }
        /// <summary>The port listened on, 0 when stopped.</summary>
        public int Port { get; private set; }
        /// <summary>The value for UNITY_WWW_HOSTMAP / WWW.hostMap that sends the game's host here.</summary>
        public string HostMapTarget => "127.0.0.1:" + Port;

        /// <summary>A copy of the requests answered so far, in order.</summary>
        public IReadOnlyList<Request> Requests { get { lock (gate) return requests.ToArray(); } }

        /// <summary>Starts listening on 127.0.0.1:port (0 = a free port) serving the folder dir (null = DefaultDir). Returns the port.</summary>
        public int Start(string dir = null, int port = 0)
        {
            if (listener != null) throw new InvalidOperationException("DataServer already started");
            if (port < 0 || port > 65535) throw new ArgumentOutOfRangeException(nameof(port));
            dir = Path.GetFullPath(dir ?? DefaultDir ?? throw new DirectoryNotFoundException("no packs folder found (give one)"));
            if (!Directory.Exists(dir)) throw new DirectoryNotFoundException(dir);
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start(64);
            Dir = dir;
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            cancel = new CancellationTokenSource();
            listener = l;
            acceptLoop = Task.Run(() => AcceptLoop(l, cancel.Token));
            return Port;
        }

        /// <summary>Stops listening; waits briefly for the connections being served.</summary>
        public void Stop()
        {
            TcpListener l = listener;
            if (l == null) return;
            listener = null;
            cancel.Cancel();
            try { l.Stop(); } catch (SocketException) { }
            try { acceptLoop.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
            cancel.Dispose();
            Port = 0;
        }

        public void Dispose() => Stop();

        /// <summary>
        /// The packs folder beside DataServer.csproj (stubs/DataServer/packs): found by walking up from the
        /// program's folder, else the folder recorded at build time, else by walking up from the current
        /// directory. Null if none exists.
        /// </summary>
        public static string DefaultDir => FindUp(AppContext.BaseDirectory) ?? BuiltDir() ?? FindUp(Directory.GetCurrentDirectory());

        static string FindUp(string start)
        {
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "DataServer.csproj")) && Directory.Exists(Path.Combine(d.FullName, "packs")))
                    return Path.Combine(d.FullName, "packs");
                string p = Path.Combine(d.FullName, "stubs", "DataServer", "packs");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        static string BuiltDir()
        {
            foreach (var m in typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
                if (m.Key == "DataServer.PacksDir" && Directory.Exists(m.Value)) return Path.GetFullPath(m.Value);
            return null;
        }

        /// <summary>The content of placeholder pack n: "placeholder pack NN\n".</summary>
        public static byte[] PackContent(int n) => Encoding.ASCII.GetBytes($"placeholder pack {n:d2}\n");

        /// <summary>
        /// Writes the placeholder packs into dir: data42_NN.bin (PackContent) and data42_NN_hs.bin (its raw
        /// 16-byte MD5 digest), NN = 00..count-1. Returns the file names written.
        /// </summary>
        public static string[] MakePacks(string dir, int count = PackCount)
        {
            Directory.CreateDirectory(dir);
            var names = new List<string>();
            for (int n = 0; n < count; n++)
            {
                byte[] pack = PackContent(n);
                string bin = $"{PackPrefix}{n:d2}.bin", hs = $"{PackPrefix}{n:d2}_hs.bin";
                File.WriteAllBytes(Path.Combine(dir, bin), pack);
                File.WriteAllBytes(Path.Combine(dir, hs), MD5.HashData(pack));
                names.Add(bin); names.Add(hs);
            }
            return names.ToArray();
        }

        async Task AcceptLoop(TcpListener l, CancellationToken ct)
        {
            var open = new List<Task>();
            while (!ct.IsCancellationRequested)
            {
                TcpClient c;
                try { c = await l.AcceptTcpClientAsync(ct); }
                catch (OperationCanceledException) { break; }
                catch (ObjectDisposedException) { break; }
                catch (SocketException) { if (ct.IsCancellationRequested) break; continue; }
                open.RemoveAll(t => t.IsCompleted);
                open.Add(Task.Run(() => Serve(c, ct)));
            }
            try { await Task.WhenAll(open).WaitAsync(TimeSpan.FromSeconds(5)); } catch (Exception) { }
        }

        async Task Serve(TcpClient client, CancellationToken ct)
        {
            using (client)
            {
                try
                {
                    client.NoDelay = true;
                    NetworkStream s = client.GetStream();
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    timeout.CancelAfter(TimeSpan.FromSeconds(30));
                    string head = await ReadHead(s, timeout.Token);
                    if (head == null) return;                               // closed, too long, or timed out
                    await Answer(s, head, timeout.Token);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                }
            }
        }

        // Reads up to the blank line that ends the request head. Null if the peer closes first or the head is over 16 KiB.
        static async Task<string> ReadHead(NetworkStream s, CancellationToken ct)
        {
            var buf = new byte[16384];
            int len = 0;
            while (len < buf.Length)
            {
                int n = await s.ReadAsync(buf.AsMemory(len), ct);
                if (n == 0) return null;
                len += n;
                int end = IndexOfBlankLine(buf, len);
                if (end >= 0) return Encoding.Latin1.GetString(buf, 0, end);
            }
            return null;
        }

        static int IndexOfBlankLine(byte[] b, int len)
        {
            for (int i = 0; i + 1 < len; i++)
            {
                if (b[i] == '\n' && b[i + 1] == '\n') return i;
                if (i + 3 < len && b[i] == '\r' && b[i + 1] == '\n' && b[i + 2] == '\r' && b[i + 3] == '\n') return i;
            }
            return -1;
        }

        async Task Answer(NetworkStream s, string head, CancellationToken ct)
        {
            string line = head.Split('\n')[0].TrimEnd('\r');
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1."))
            {
                await Send(s, 400, "Bad Request", null, false, ct);
                Record(parts.Length > 0 ? parts[0] : "", line, null, 400, 0);
                return;
            }
            string method = parts[0], target = parts[1];
            bool head_only = method == "HEAD";
            if (method != "GET" && !head_only)
            {
                await Send(s, 405, "Method Not Allowed", null, false, ct, "Allow: GET, HEAD\r\n");
                Record(method, target, null, 405, 0);
                return;
            }
            string name = FileNameOf(target);
            byte[] body = null;
            string file = name == null ? null : Path.Combine(Dir, name);
            if (file != null && string.Equals(Path.GetDirectoryName(Path.GetFullPath(file)), Dir.TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal))
            {
                try { body = File.ReadAllBytes(file); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { body = null; }
            }
            if (body == null)
            {
                await Send(s, 404, "Not Found", null, head_only, ct);
                Record(method, target, name, 404, 0);
                return;
            }
            await Send(s, 200, "OK", body, head_only, ct);
            Record(method, target, name, 200, head_only ? 0 : body.Length);
        }

        // The last segment of the request target's path, percent-decoded; null if it cannot name a file of the folder.
        static string FileNameOf(string target)
        {
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                if (!Uri.TryCreate(target, UriKind.Absolute, out Uri u)) return null;
                target = u.AbsolutePath;
            }
            int cut = target.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) target = target.Substring(0, cut);
            if (!target.StartsWith("/")) return null;
            string seg = target.Substring(target.LastIndexOf('/') + 1);
            string name;
            try { name = Uri.UnescapeDataString(seg); } catch (UriFormatException) { return null; }
            if (name.Length == 0 || name == "." || name == ".." || name.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            return name;
        }

        static async Task Send(NetworkStream s, int status, string reason, byte[] body, bool headOnly, CancellationToken ct, string extra = "")
        {
            byte[] content = body ?? Encoding.ASCII.GetBytes(status + " " + reason + "\n");
            string type = body != null ? "application/octet-stream" : "text/plain; charset=us-ascii";
            string h = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {type}\r\nContent-Length: {content.Length}\r\n{extra}Connection: close\r\nServer: DataServer-standin\r\n\r\n";
            await s.WriteAsync(Encoding.ASCII.GetBytes(h), ct);
            if (!headOnly) await s.WriteAsync(content, ct);
            await s.FlushAsync(ct);
        }

        void Record(string method, string path, string name, int status, long length)
        {
            var r = new Request(method, path, name, status, length);
            lock (gate) requests.Add(r);
            TextWriter log = Log;
            if (log != null) { try { lock (log) log.WriteLine(r.ToString()); } catch (Exception) { } }
        }
    }
}
