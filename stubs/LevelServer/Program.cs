// Stand-in for the game's level-sharing server (not rebuilt): answers LevelFileManager's requests in the JSON of LevelFileManager.ServerData.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LevelServer;

public static class Program
{
    const int PageSize = 20;

    // Error codes as the client reads m.e: 0 makes it log in again, the others it only logs.
    const int NoSession = 0;
    const int BadField = 1;
    const int BadCredentials = 2;
    const int NotActivated = 3;
    const int NoSuchFile = 4;

    static Store store;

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
        Console.WriteLine("Level server listening on " + prefix + " (data in " + dataDir + ")");

        while (true)
            Handle(listener.GetContext());
    }

    static void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        Reply reply;
        try
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var form = Form.Read(request.ContentType, body.ToArray(), request.Url.Query);
            reply = Route(request.Url.AbsolutePath.Trim('/'), request, form);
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

    static Reply Route(string path, HttpListenerRequest request, Form form)
    {
        if (path == "player/register") return Register(form);
        if (path == "player/activate") return Activate(form);
        if (path == "player/login") return Login(form);
        if (path == "player/check_login") return CheckLogin(request);
        if (path == "file/catalog") return Catalog(request, form);
        if (path == "file/upload") return Upload(request, form);
        if (path == "file/vote") return Vote(request, form);
        var m = Regex.Match(path, @"^files/([^/]+)$");
        if (m.Success && File.Exists(Path.Combine(store.FilesDir, m.Groups[1].Value))) return Download(m.Groups[1].Value);
        return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found"), Summary = "404 unknown path" };
    }

    // ---- player ----

    static Reply Register(Form form)
    {
        var player = store.Register(form.Get("device-id"));
        var d = D();
        d["uid"] = player.Uid;
        d["pass"] = player.Pass;
        return Answer(d, "registered", "registered uid=" + player.Uid);
    }

    static Reply Activate(Form form)
    {
        if (FindPlayer(form, out var player) is Reply failure)
            return failure;
        if (player.DeviceId != form.Get("device-id"))
            return Error(BadCredentials, "device-id does not match uid " + player.Uid);
        store.Activate(player);
        return Answer(PlayerD(player), "activated", "activated uid=" + player.Uid);
    }

    static Reply Login(Form form)
    {
        if (FindPlayer(form, out var player) is Reply failure)
            return failure;
        if (!player.Activated)
            return Error(NotActivated, "player " + player.Uid + " is not activated");
        var session = store.Login(player);
        var d = PlayerD(player);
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

    // The player that uid and pass name, or else the error to answer.
    static Reply FindPlayer(Form form, out Player player)
    {
        player = null;
        if (!int.TryParse(form.Get("uid"), out int uid) || string.IsNullOrEmpty(form.Get("pass")))
            return Error(BadField, "uid or pass missing");
        player = store.FindPlayer(uid, form.Get("pass"));
        return player == null ? Error(BadCredentials, "unknown uid " + uid + " or wrong pass") : null;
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

        int page = int.Parse(form.Get("page"));

        IEnumerable<LevelFile> files = store.Files;
        string search = form.Get("search") ?? string.Empty;
        if (search.Length > 0)
            files = files.Where(f => f.LevelName.Contains(search, StringComparison.OrdinalIgnoreCase));

        // The game asks order_by[N][created] or order_by[N][vote], always desc; newest first breaks ties.
        bool byVote = form.Fields.Keys.Any(k => Regex.IsMatch(k, @"^order_by\[\d+\]\[vote\]$"));
        var list = (byVote ? files.OrderByDescending(f => f.Vote) : files.OrderByDescending(f => f.Created)).ThenByDescending(f => f.Id).ToList();

        int count = list.Count;
        int pages = (count + PageSize - 1) / PageSize;
        var pageFiles = list.Skip((page - 1) * PageSize).Take(PageSize).ToList();

        var d = D();
        d["pages"] = pages;
        d["page"] = page;
        d["limit"] = PageSize;
        d["count"] = count;
        d["files"] = FileArray(pageFiles);
        return Answer(d, "catalog", "page " + page + "/" + pages + ": " + pageFiles.Count + " of " + count + " files (order " +
            (byVote ? "vote" : "created") + (search.Length > 0 ? ", search \"" + search + "\"" : string.Empty) + ")");
    }

    static Reply Upload(HttpListenerRequest request, Form form)
    {
        var session = SessionOf(request);
        if (session == null)
            return Error(NoSession, "no valid session");
        var data = form.Parts["new-level"];
        string name = form.Get("level-name");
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
        int id = int.Parse(form.Get("file_id")), vote = int.Parse(form.Get("vote"));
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
        var bytes = File.ReadAllBytes(Path.Combine(store.FilesDir, storedName));
        return new Reply { ContentType = "application/octet-stream", Body = bytes, Summary = "200 file " + storedName + " (" + bytes.Length + " bytes)" };
    }

    // ---- JSON of LevelFileManager.ServerData ----

    static JsonObject D() => new JsonObject { ["fuckingUnity"] = 0 };

    // d of an activated or logged-in player.
    static JsonObject PlayerD(Player player) => new JsonObject { ["fuckingUnity"] = 0, ["uid"] = player.Uid, ["u"] = player.Uid };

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
        return new Reply { Body = Encoding.UTF8.GetBytes(root.ToJsonString()), Summary = summary };
    }

    static Reply Answer(JsonObject d, string message, string summary) => Json(d, new int[0], message, "ok: " + summary);

    static Reply Error(int code, string message) => Json(D(), new[] { code }, message, "error " + code + ": " + message);
}
