// Stand-in for Unity's Resources and TextAsset: files under the Resources/ folder beside the built program.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".bytes", ".txt" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>
        /// Only a .bytes file and then a .txt file are looked for, and each loads as a TextAsset,
        /// so any other T gives null here, unlike Unity, which loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (var ext in extensions)
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return Asset(file) as T;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => extensions.Contains(Path.GetExtension(f))).OrderBy(f => f, StringComparer.Ordinal)
                .Select(Asset).OfType<T>().ToArray();
        }

        static Object Asset(string file) { return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)); }
    }
}
