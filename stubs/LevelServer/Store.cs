// Stand-in for the level server's database: players, uploaded level files and votes, kept on disk; sessions in memory.
using System.Security.Cryptography;
using System.Text.Json;

namespace LevelServer;

public sealed class Player
{
    public int Uid { get; set; }
    public string Pass { get; set; }
    public string DeviceId { get; set; }
    public bool Activated { get; set; }
}

public sealed class LevelFile
{
    public int Id { get; set; }
    public string LevelName { get; set; }
    public int AuthorId { get; set; }
    public DateTime Created { get; set; }
    public string StoredName { get; set; }
    public Dictionary<int, int> Votes { get; set; } = new Dictionary<int, int>();

    public string Link => "files/" + StoredName;
    public int VoteQty => Votes.Count;
    public float Vote => Votes.Count == 0 ? 0f : (float)Votes.Values.Average();
}

public sealed class Session
{
    public string Sid;
    public string Tkn;
    public int Uid;
}

public sealed class Store
{
    sealed class Db
    {
        public int NextUid { get; set; } = 1;
        public int NextFileId { get; set; } = 1;
        public List<Player> Players { get; set; } = new List<Player>();
        public List<LevelFile> Files { get; set; } = new List<LevelFile>();
    }

    readonly string dbPath;
    public readonly string FilesDir;
    Db db = new Db();
    readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

    public Store(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        FilesDir = Path.Combine(dataDir, "files");
        Directory.CreateDirectory(FilesDir);
        dbPath = Path.Combine(dataDir, "db.json");
        if (File.Exists(dbPath))
            db = JsonSerializer.Deserialize<Db>(File.ReadAllText(dbPath));
    }

    public IReadOnlyList<LevelFile> Files => db.Files;

    void Save()
    {
        File.WriteAllText(dbPath, JsonSerializer.Serialize(db, new JsonSerializerOptions { WriteIndented = true }));
    }

    static string RandomHex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    public Player Register(string deviceId)
    {
        var player = new Player { Uid = db.NextUid++, Pass = RandomHex(16), DeviceId = deviceId };
        db.Players.Add(player);
        Save();
        return player;
    }

    public Player FindPlayer(int uid, string pass) =>
        db.Players.FirstOrDefault(p => p.Uid == uid && p.Pass == pass);

    public void Activate(Player player)
    {
        player.Activated = true;
        Save();
    }

    public Session Login(Player player)
    {
        var session = new Session { Sid = RandomHex(16), Tkn = RandomHex(16), Uid = player.Uid };
        sessions[session.Sid] = session;
        return session;
    }

    public Session FindSession(string sid) =>
        sid != null && sessions.TryGetValue(sid, out var s) ? s : null;

    public LevelFile AddFile(int authorId, string levelName, byte[] data)
    {
        var file = new LevelFile
        {
            Id = db.NextFileId++,
            LevelName = levelName,
            AuthorId = authorId,
            Created = DateTime.Now,
        };
        file.StoredName = file.Id + ".lvl";
        File.WriteAllBytes(Path.Combine(FilesDir, file.StoredName), data);
        db.Files.Add(file);
        Save();
        return file;
    }

    public LevelFile FindFile(int id) => db.Files.FirstOrDefault(f => f.Id == id);

    public void Vote(LevelFile file, int uid, int vote)
    {
        // One vote per player per file: voting again replaces the earlier vote.
        file.Votes[uid] = vote;
        Save();
    }
}
