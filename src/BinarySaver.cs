using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Saves and loads [Serializable] objects as binary files under the persistent data path, and
/// reads them back from TextAssets in Resources.
/// </summary>
public static class BinarySaver {

	public static string pathForDocumentsFile(string fileName) {
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	public static bool Exist(string path) {
		return File.Exists(path);
	}

	public static void Save(object obj, string path) {
		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
			Directory.CreateDirectory(directory);

		File.WriteAllBytes(path, GetBinary(obj));
	}

	public static object Load(string path) {
		return GetObject(File.ReadAllBytes(path));
	}

	public static byte[] GetBinary(object obj) {
		using (MemoryStream stream = new MemoryStream()) {
			new BinaryFormatter().Serialize(stream, obj);
			return stream.ToArray();
		}
	}

	public static object GetObject(byte[] data) {
		using (MemoryStream stream = new MemoryStream(data)) {
			return new BinaryFormatter { Binder = new GameDataBinder() }.Deserialize(stream);
		}
	}

	// Lets the formatter build only the game's own data classes and the lists, arrays and plain
	// values they hold, so a downloaded file can't make it create any other object.
	class GameDataBinder : SerializationBinder {
		public override System.Type BindToType(string assemblyName, string typeName) {
			System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsGameData(type))
				throw new SerializationException("Not a game data type: " + typeName);
			return type;
		}

		static bool IsGameData(System.Type type) {
			if (type.IsArray)
				return IsGameData(type.GetElementType());
			if (type.IsGenericType)
				return type.GetGenericTypeDefinition() == typeof(List<>) && IsGameData(type.GetGenericArguments()[0]);
			return type.Assembly == typeof(BinarySaver).Assembly || type.IsPrimitive || type == typeof(string);
		}
	}

	// name is a path inside Resources without extension, e.g. "Levels/Def/default".
	public static object LoadResources(string name) {
		TextAsset asset = Resources.Load<TextAsset>(name);
		if (asset == null) {
			Debug.LogError("BinarySaver: no resource " + name);
			return null;
		}
		return GetObject(asset.bytes);
	}

	public static void Delete(string path) {
		if (File.Exists(path))
			File.Delete(path);
	}

	public static void Rename(string from, string to) {
		if (from == to || !File.Exists(from))
			return;

		File.Move(from, to, true);
	}

	// File names with extension ("name-date...D.lvl"), sorted, of the files in directory that
	// match pattern.
	public static List<string> GetFiles(string directory, string pattern) {
		List<string> files = new List<string>();
		if (!Directory.Exists(directory))
			return files;

		foreach (string file in Directory.GetFiles(directory, pattern))
			files.Add(Path.GetFileName(file));

		files.Sort(System.StringComparer.Ordinal);
		return files;
	}

	// Names without extension ("easy1-D") of the TextAssets in a Resources folder.
	public static List<string> GetTextResources(string folder) {
		List<string> names = new List<string>();
		foreach (TextAsset asset in Resources.LoadAll<TextAsset>(folder.TrimEnd('/')))
			names.Add(asset.name);

		return names;
	}
}
