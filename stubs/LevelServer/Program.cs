// Stand-in for the game's level-sharing server (not rebuilt): answers LevelFileManager's requests in the JSON of LevelFileManager.ServerData.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LevelServer;

public static class Program
{
    const int PageSize = 20;
    const int MaxBody = 32 * 1024 * 1024;

    // Error codes as the client reads m.e: 0 makes it log in again, the others it only logs.
    const int NoSession = 0;
    const int BadField = 1;
    const int BadCredentials = 2;
    const int NotActivated = 3;
    const int NoSuchFile = 4;

    static Store store;
    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body;
        public string Summary;
    }

    public static int Main()
    {
        string port = Environment.GetEnvironmentVariable("LEVEL_SERVER_PORT");
        if (!int.TryParse(port, out int portNumber))
            portNumber = 8642;
        string dataDir = Environment.GetEnvironmentVariable("LEVEL_SERVER_DATA");
        if (string.IsNullOrEmpty(dataDir))
            dataDir = Path.Combine(Path.GetTempPath(), "LevelServer");
        store = new Store(dataDir);

        var listener = new HttpListener();
        string prefix = "http://127.0.0.1:" + portNumber + "/";
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; listener.Stop(); };
        Console.WriteLine("Level server listening on " + prefix + " (data in " + dataDir + ")");

        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (HttpListenerException) { break; }
            catch (ObjectDisposedException) { break; }
            Handle(context);
        }
        return 0;
    }

    static void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        Reply reply;
        try
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            if (body.Length > MaxBody)
                reply = Error(BadField, "request too large");
            else
            {
                var form = Form.Read(request.ContentType, body.ToArray(), request.Url.Query);
                reply = Route(request.Url.AbsolutePath.Trim('/'), request, form);
            }
        }
        catch (Exception e)
        {
            reply = new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message), Summary = "500 " + e.Message };
        }

        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.Summary);
        try
        {
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = reply.Body.Length;
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine("  (client went away: " + e.Message + ")");
        }
    }

    static bool Is(string path, string route) =>
        path.Equals(route, StringComparison.OrdinalIgnoreCase) || path.EndsWith("/" + route, StringComparison.OrdinalIgnoreCase);

    static Reply Route(string path, HttpListenerRequest request, Form form)
    {
        if (Is(path, "player/register")) return Register(form);
        if (Is(path, "player/activate")) return Activate(form);
        if (Is(path, "player/login")) return Login(form);
        if (Is(path, "player/check_login")) return CheckLogin(request);
        if (Is(path, "file/catalog")) return Catalog(request, form);
        if (Is(path, "file/upload")) return Upload(request, form);
        if (Is(path, "file/vote")) return Vote(request, form);
        var m = Regex.Match(path, @"(?:^|/)files/([^/]+)$");
        if (m.Success) return Download(m.Groups[1].Value);
        return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found"), Summary = "404 unknown path" };
    }

    // ---- player ----

    static Reply Register(Form form)
    {
        string deviceId = form.Get("device-id");
        if (string.IsNullOrEmpty(deviceId))
            return Error(BadField, "device-id missing");
        var player = store.Register(deviceId);
        var d = D();
        d["uid"] = player.Uid;
        d["pass"] = player.Pass;
        return Answer(d, "registered", "registered uid=" + player.Uid);
    }

    static Reply Activate(Form form)
    {
        var player = FindPlayer(form, out var failure);
        if (player == null)
            return failure;
        if (player.DeviceId != form.Get("device-id"))
            return Error(BadCredentials, "device-id does not match uid " + player.Uid);
        store.Activate(player);
        var d = D();
        d["uid"] = player.Uid;
        d["u"] = player.Uid;
        return Answer(d, "activated", "activated uid=" + player.Uid);
    }

    static Reply Login(Form form)
    {
        var player = FindPlayer(form, out var failure);
        if (player == null)
            return failure;
        if (!player.Activated)
            return Error(NotActivated, "player " + player.Uid + " is not activated");
        var session = store.Login(player);
        var d = D();
        d["uid"] = player.Uid;
        d["u"] = player.Uid;
        d["sid"] = session.Sid;
        d["tkn"] = session.Tkn;
        d["session"] = new JsonObject { ["key"] = session.Sid };
        return Answer(d, "logged in", "logged in uid=" + player.Uid + " session " + session.Sid.Substring(0, 8) + "...");
    }

    static Reply CheckLogin(HttpListenerRequest request)
    {
        var session = SessionOf(request);
        if (session == null)
            return Error(NoSession, "no valid session");
        var d = D();
        d["u"] = session.Uid;
        return Answer(d, "logged in", "session valid for uid=" + session.Uid);
    }

    static Player FindPlayer(Form form, out Reply failure)
    {
        failure = null;
        if (!int.TryParse(form.Get("uid"), out int uid) || string.IsNullOrEmpty(form.Get("pass")))
        {
            failure = Error(BadField, "uid or pass missing");
            return null;
        }
        var player = store.FindPlayer(uid, form.Get("pass"));
        if (player == null)
            failure = Error(BadCredentials, "unknown uid " + uid + " or wrong pass");
        return player;
    }

    static Session SessionOf(HttpListenerRequest request)
    {
        string cookie = request.Headers["Cookie"];
        if (string.IsNullOrEmpty(cookie))
            return null;
        foreach (var piece in cookie.Split(';'))
        {
            var p = piece.Trim();
            if (p.StartsWith("session="))
                return store.FindSession(p.Substring(8));
        }
        return null;
    }

    // ---- files ----

    static Reply Catalog(HttpListenerRequest request, Form form)
    {
        if (SessionOf(request) == null)
            return Error(NoSession, "no valid session");

        int.TryParse(request.QueryString["page"] ?? form.Get("page"), out int page);
        if (page < 1)
            page = 1;

        IEnumerable<LevelFile> files = store.Files;
        string search = (form.Get("search") ?? string.Empty).Trim();
        if (search.Length > 0)
            files = files.Where(f => f.LevelName.Contains(search, StringComparison.OrdinalIgnoreCase));

        // order_by[N][column] = asc|desc, applied by N; newest first breaks ties.
        var orders = new List<(int n, string column, bool desc)>();
        foreach (var pair in form.Fields)
        {
            var m = Regex.Match(pair.Key, @"^order_by\[(\d+)\]\[(\w+)\]$");
            if (m.Success)
                orders.Add((int.Parse(m.Groups[1].Value), m.Groups[2].Value, !pair.Value.Equals("asc", StringComparison.OrdinalIgnoreCase)));
        }
        orders.Sort((a, b) => a.n.CompareTo(b.n));
        IOrderedEnumerable<LevelFile> sorted = null;
        foreach (var (_, column, desc) in orders)
        {
            Func<LevelFile, IComparable> key = column switch
            {
                "created" => f => f.Created,
                "vote" => f => f.Vote,
                "vote_qty" => f => f.VoteQty,
                "id" => f => f.Id,
                "level_name" => f => f.LevelName,
                _ => null,
            };
            if (key == null)
                continue;
            sorted = sorted == null
                ? (desc ? files.OrderByDescending(key) : files.OrderBy(key))
                : (desc ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
        }
        var list = (sorted == null ? files.OrderByDescending(f => f.Id) : sorted.ThenByDescending(f => f.Id)).ToList();

        int count = list.Count;
        int pages = (count + PageSize - 1) / PageSize;
        var pageFiles = list.Skip((page - 1) * PageSize).Take(PageSize).ToList();

        var d = D();
        d["pages"] = pages;
        d["page"] = page;
        d["limit"] = PageSize;
        d["count"] = count;
        d["files"] = FileArray(pageFiles);
        string order = string.Join(", ", orders.Select(o => o.column + (o.desc ? " desc" : " asc")));
        return Answer(d, "catalog", "page " + page + "/" + pages + ": " + pageFiles.Count + " of " + count + " files (order " +
            (order.Length == 0 ? "default" : order) + (search.Length > 0 ? ", search \"" + search + "\"" : string.Empty) + ")");
    }

    static Reply Upload(HttpListenerRequest request, Form form)
    {
        var session = SessionOf(request);
        if (session == null)
            return Error(NoSession, "no valid session");
        if (!form.Parts.TryGetValue("new-level", out var data) || data.Length == 0)
            return Error(BadField, "new-level file missing");
        string name = form.Get("level-name");
        if (string.IsNullOrWhiteSpace(name))
            name = form.Get("save_as");
        if (string.IsNullOrWhiteSpace(name))
            return Error(BadField, "level-name missing");
        var file = store.AddFile(session.Uid, name.Trim(), data);
        var d = D();
        d["count"] = store.Files.Count;
        d["files"] = FileArray(new[] { file });
        return Answer(d, "uploaded", "stored file " + file.Id + " \"" + file.LevelName + "\" (" + data.Length + " bytes) as " + file.Link);
    }

    static Reply Vote(HttpListenerRequest request, Form form)
    {
        var session = SessionOf(request);
        if (session == null)
            return Error(NoSession, "no valid session");
        if (!int.TryParse(form.Get("file_id"), out int id) || !int.TryParse(form.Get("vote"), out int vote))
            return Error(BadField, "file_id or vote missing");
        if (vote < 1 || vote > 5)
            return Error(BadField, "vote must be 1..5");
        var file = store.FindFile(id);
        if (file == null)
            return Error(NoSuchFile, "no file " + id);
        store.Vote(file, session.Uid, vote);
        var d = D();
        d["files"] = FileArray(new[] { file });
        return Answer(d, "voted", "uid=" + session.Uid + " voted " + vote + " on file " + id + ": now " +
            file.Vote.ToString("F2", CultureInfo.InvariantCulture) + " from " + file.VoteQty + " votes");
    }

    static Reply Download(string storedName)
    {
        var file = store.FindFileByStoredName(storedName);
        string path = file == null ? null : Path.Combine(store.FilesDir, file.StoredName);
        if (path == null || !File.Exists(path))
            return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("no such file"), Summary = "404 no file " + storedName };
        var bytes = File.ReadAllBytes(path);
        return new Reply { ContentType = "application/octet-stream", Body = bytes, Summary = "200 file " + file.Id + " (" + bytes.Length + " bytes)" };
    }

    // ---- JSON of LevelFileManager.ServerData ----

    static JsonObject D() => new JsonObject { ["fuckingUnity"] = 0 };

    static JsonArray FileArray(IEnumerable<LevelFile> files)
    {
        var array = new JsonArray();
        foreach (var f in files)
        {
            array.Add(new JsonObject
            {
                ["level_name"] = f.LevelName,
                ["level_ID"] = f.Id.ToString(CultureInfo.InvariantCulture),
                ["file_link"] = f.Link,
                ["votes_now"] = f.VoteQty.ToString(CultureInfo.InvariantCulture),
                ["id"] = f.Id,
                ["created"] = f.Created.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                ["author_id"] = f.AuthorId.ToString(CultureInfo.InvariantCulture),
                ["filename"] = f.Link,
                ["vote"] = f.Vote,
                ["vote_qty"] = f.VoteQty,
                ["filelink"] = f.Link,
                ["bestTime"] = 0f,
            });
        }
        return array;
    }

    static Reply Json(JsonObject d, int[] errors, string message, string summary)
    {
        var e = new JsonArray();
        foreach (int code in errors)
            e.Add(code);
        var root = new JsonObject
        {
            ["d"] = d,
            ["m"] = new JsonObject { ["fuckingUnity"] = 0, ["e"] = e, ["s"] = new JsonArray(message) },
        };
        return new Reply { Body = Encoding.UTF8.GetBytes(root.ToJsonString(JsonOptions)), Summary = summary };
    }

    static Reply Answer(JsonObject d, string message, string summary) => Json(d, new int[0], message, "ok: " + summary);

    static Reply Error(int code, string message) => Json(D(), new[] { code }, message, "error " + code + ": " + message);
}
