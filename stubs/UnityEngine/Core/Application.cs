// Stand-in for Unity's Application, SystemInfo, PlayerPrefs and Debug: a data folder on disk and the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity's fixed per-platform folder, the path here is GAME_DATA_DIR or a
                // .bikegame folder in the home directory.
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bikegame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                // A random id kept in a file, not derived from the device as in Unity.
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(loadedFrom)
                    ? File.ReadAllLines(loadedFrom).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
                return values;
            }
        }

        static void Write() { File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value)); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
            // Saved to disk on every set, where Unity writes on Save or on quit.
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message)
        {
            Host.Errors.Add(message + "");
            Console.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception exception) { LogError(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
