// The replacement of the app's content server: serves a content folder on 127.0.0.1.
// Content folder:
//   projects.json      JSON array of projects {"id","version","status","name","download_address","main_image",
//                      "subInfo":[{"id","version","status","name","main_image","databaseName","TrackableName","downLoadAndFile","downLoadIosFile"}]}
//   banners.json       JSON array of banners {"id","status","download_address","image","hy_project_id","projectInfo":{a project}}
//   version.json       {"id":1,"name":"...","mark":"...","limitVersion":"1.0.0"}
//   databases/NAME.zip recognition databases (NAME.xml and NAME.dat inside)
//   files/...          images and content packages, any relative path
//   feedback.txt       written by the server: one JSON line {"equId","text","time"} per feedback
// Endpoints: /api/projectList, /api/bannerInfo, /api/comVersion (version.json plus "json": the databases' names, MD5 and sizes),
//   /api/sendSuggest (form fields equId, text), /files/PATH, /databases/NAME.
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentServer
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dir;

        public string Url { get; }

        Server(string contentDir, int port)
        {
            dir = Path.GetFullPath(contentDir);
            if (port == 0)
            {
                var t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                port = ((IPEndPoint)t.LocalEndpoint).Port;
                t.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            _ = Loop();
        }

        public static Server Start(string contentDir, int port = 0) => new Server(contentDir, port);

        public void Stop() => listener.Close();

        public void Dispose() => Stop();

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Handle(c));
            }
        }

        void Handle(HttpListenerContext c)
        {
            try
            {
                var path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
                Func<JToken> api = path switch
                {
                    "/api/projectList" => () => Read("projects.json"),
                    "/api/bannerInfo" => () => Read("banners.json"),
                    "/api/comVersion" => Version,
                    "/api/sendSuggest" => () => Suggest(c.Request),
                    _ => null
                };
                if (api != null)
                {
                    int code = 1;
                    string msg = "success";
                    JToken data = null;
                    try { data = api(); } catch (Exception e) { code = 0; msg = e.Message; }
                    var time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    Write(c, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code, msg, time, data })));
                }
                else if (path.StartsWith("/files/")) SendFile(c, "files", path[7..]);
                else if (path.StartsWith("/databases/")) SendFile(c, "databases", path[11..]);
                else NotFound(c);
            }
            catch { try { c.Response.Abort(); } catch { } }
        }

        JToken Read(string name)
        {
            var p = Path.Combine(dir, name);
            return File.Exists(p) ? JToken.Parse(File.ReadAllText(p)) : throw new Exception(name + " not found");
        }

        JToken Version()
        {
            var v = Read("version.json");
            var d = Path.Combine(dir, "databases");
            var infos = (Directory.Exists(d) ? Directory.GetFiles(d, "*.zip") : []).OrderBy(f => f, StringComparer.Ordinal).Select(f =>
            {
                var b = File.ReadAllBytes(f);
                return new { DatabaseName = Path.GetFileName(f), DatabaseMD5 = Convert.ToHexStringLower(MD5.HashData(b)), FileSize = b.Length };
            });
            v["json"] = JsonConvert.SerializeObject(new { DatabaseInfos = infos });
            return v;
        }

        JToken Suggest(HttpListenerRequest r)
        {
            var f = Form(r);
            if (string.IsNullOrEmpty(f["text"])) throw new Exception("text is empty");
            var line = JsonConvert.SerializeObject(new { equId = f["equId"], text = f["text"], time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            lock (listener) File.AppendAllText(Path.Combine(dir, "feedback.txt"), line + "\n");
            return null;
        }

        static NameValueCollection Form(HttpListenerRequest r)
        {
            var body = new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd();
            var type = r.ContentType ?? "";
            var f = HttpUtility.ParseQueryString(r.Url.Query);
            if (!type.StartsWith("multipart/form-data")) f.Add(HttpUtility.ParseQueryString(body));
            else
                foreach (var part in body.Split("--" + type.Split("boundary=")[^1].Trim('"')))
                {
                    var i = part.IndexOf("\r\n\r\n");
                    var m = Regex.Match(part, "name=\"?([^\";\r\n]+)");
                    if (i > 0 && m.Success && part.Length >= i + 6) f[m.Groups[1].Value] = part[(i + 4)..^2];
                }
            return f;
        }

        void SendFile(HttpListenerContext c, string sub, string rel)
        {
            var root = Path.Combine(dir, sub) + Path.DirectorySeparatorChar;
            var p = Path.GetFullPath(Path.Combine(root, rel));
            if (p.StartsWith(root) && File.Exists(p)) Write(c, 200, "application/octet-stream", File.ReadAllBytes(p));
            else NotFound(c);
        }

        static void NotFound(HttpListenerContext c) => Write(c, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));

        static void Write(HttpListenerContext c, int status, string type, byte[] b)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = b.Length;
            c.Response.OutputStream.Write(b);
            c.Response.Close();
        }
    }
}
