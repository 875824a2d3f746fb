// Stand-in for the game's server: loopback HTTP, the client's AES request/reply envelope, and dispatch to the API handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandInServer
{
    /// <summary>An answer with a non-zero status (the client opens the dialog that status maps to).</summary>
    public class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    public partial class GameServer
    {
        // The literal key the client encrypts with (APIBase.Encrypt): AES-128-CBC, PKCS7.
        static readonly byte[] Key = Encoding.UTF8.GetBytes("YOUR_16BYTE_KEY_");
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions Saved = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true, PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };

        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        readonly object gate = new object();
        readonly string playersFile;
        HttpListener listener;
        Thread thread;

        /// <summary>Method names served, in order (appended under a lock on the list itself).</summary>
        public List<string> Served { get; } = new List<string>();
        /// <summary>Raised with the method name once each API request has been answered.</summary>
        public event Action<string> OnServed;
        /// <summary>The base URL returned by Start ("http://127.0.0.1:port/"), null before.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>A server on the data files in dataDir (default: "data" beside it), keeping its players in playersFile across starts when one is given.</summary>
        public GameServer(string dataDir = null, string playersFile = null)
        {
            if (dataDir == null)
            {
                string here = Path.GetDirectoryName(typeof(GameServer).Assembly.Location);
                dataDir = Path.Combine(string.IsNullOrEmpty(here) ? AppContext.BaseDirectory : here, "data");
            }
            LoadData(dataDir);
            api = BuildApi();
            this.playersFile = playersFile;
            if (playersFile != null && File.Exists(playersFile))
                foreach (var u in JsonSerializer.Deserialize<List<User>>(File.ReadAllText(playersFile), Saved)) users[u.Guid] = u;
            nextContactId = Math.Max(nextContactId, users.Values.Select(u => u.ContactId + 1).DefaultIfEmpty().Max());
        }

        /// <summary>Listens on 127.0.0.1 on a free port (started again after Stop, on the same port); returns the base URL ending in "/".</summary>
        public string Start()
        {
            if (listener != null) return BaseUrl;
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = BaseUrl != null ? new Uri(BaseUrl).Port : ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); }
                catch (HttpListenerException) when (attempt < 10) { l.Close(); continue; }
                listener = l;
                BaseUrl = "http://127.0.0.1:" + port + "/";
                break;
            }
            thread = new Thread(Loop) { IsBackground = true, Name = "StandInServer" };
            thread.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
            thread?.Join(2000);
        }

        void Loop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { break; }
                try { Handle(ctx); }
                catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path.StartsWith("/resource/banner/") && path.EndsWith(".png"))
            {
                // Banner images (APIBase.LoadBannerTexture): every banner is one blank pixel.
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "image/png";
                ctx.Response.ContentLength64 = BlankPng.Length;
                ctx.Response.OutputStream.Write(BlankPng, 0, BlankPng.Length);
                ctx.Response.Close();
                return;
            }
            if (!path.StartsWith("/api/"))
            {
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
                return;
            }
            string method = path.Substring(5).Trim('/');
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            JsonObject envelope;
            try
            {
                JsonObject p = DecodeRequest(body);
                lock (gate)
                {
                    envelope = Envelope(0, "", Dispatch(method, p));
                    if (playersFile != null) File.WriteAllText(playersFile, JsonSerializer.Serialize(users.Values, Saved));
                }
            }
            catch (ApiError e) { envelope = Envelope(e.Status, e.Message, null); }
            catch (Exception e) { envelope = Envelope(1001, "stand-in server: " + e.Message, null); }

            byte[] bytes = Encoding.UTF8.GetBytes(EncryptReply(envelope.ToJsonString(Json)));
            lock (Served) Served.Add(method);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
            try { OnServed?.Invoke(method); } catch (Exception) { }
        }

        static JsonObject Envelope(int status, string message, JsonNode data)
        {
            return new JsonObject { ["status"] = status, ["message"] = message, ["data"] = data ?? new JsonObject() };
        }

        // ---- the client's envelope: form field "data" = Base64(UTF-8 {"value": Base64(AES), "iv": Base64(IV)}) ----

        static JsonObject DecodeRequest(string body)
        {
            string field = FormField(body, "data") ?? throw new ApiError(1002, "no form field 'data'");
            field = field.Trim().Replace(' ', '+'); // a '+' sent without percent-encoding reads back as a space
            var wrap = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(field)));
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] plain = aes.DecryptCbc(Convert.FromBase64String(Str(wrap, "value")), Convert.FromBase64String(Str(wrap, "iv")), PaddingMode.PKCS7);
                return JsonNode.Parse(Encoding.UTF8.GetString(plain)) as JsonObject ?? throw new ApiError(1002, "params are not an object");
            }
        }

        static string FormField(string body, string name)
        {
            if (body.StartsWith("--")) // multipart/form-data
            {
                var m = Regex.Match(body, "name=\"?" + Regex.Escape(name) + "\"?[;\r\n]");
                int s = m.Success ? body.IndexOf("\r\n\r\n", m.Index, StringComparison.Ordinal) : -1;
                if (s < 0) return null;
                int e = body.IndexOf("\r\n--", s + 4, StringComparison.Ordinal);
                return e < 0 ? body.Substring(s + 4) : body.Substring(s + 4, e - s - 4);
            }
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (Unescape(eq < 0 ? pair : pair.Substring(0, eq)) == name) return eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            return null;
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        static string EncryptReply(string json)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV, PaddingMode.PKCS7);
                var wrap = new JsonObject { ["value"] = Convert.ToBase64String(cipher), ["iv"] = Convert.ToBase64String(aes.IV) };
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(wrap.ToJsonString(Json)));
            }
        }

        static string Md5Hex(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(s))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        // ---- small JSON helpers ----

        static int Int(JsonNode n, string key, int fallback = 0)
        {
            if (!(n?[key] is JsonValue v)) return fallback;
            if (v.TryGetValue(out int i)) return i;
            if (v.TryGetValue(out long l)) return (int)l;
            if (v.TryGetValue(out double d)) return (int)d;
            if (v.TryGetValue(out bool b)) return b ? 1 : 0;
            if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            return fallback;
        }

        static double Num(JsonNode n, string key, double fallback = 0)
        {
            return n?[key] is JsonValue v && v.TryGetValue(out double d) ? d : Int(n, key, (int)fallback);
        }

        static string Str(JsonNode n, string key)
        {
            var v = n?[key];
            if (v == null) return null;
            return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
        }

        static List<int> Ints(JsonNode n, string key)
        {
            var list = new List<int>();
            if (n?[key] is JsonArray a)
                foreach (var x in a) list.Add(x is JsonValue v && v.TryGetValue(out int i) ? i : int.TryParse(x?.ToString(), out i) ? i : 0);
            return list;
        }

        static void Add(JsonObject o, string key, int delta) { o[key] = Int(o, key) + delta; }

        static string Time(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss"); }
    }
}
