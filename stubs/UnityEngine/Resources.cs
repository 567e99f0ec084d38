// Stand-in for the Unity engine (UnityEngine): Resources, reading the data files copied beside the program (Resources/<path>.<any extension>)
// as TextAssets, and prefabs from the player's prefab table (PlayerLoop.PrefabLoader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// A TextAsset where a file is found, a prefab where the player knows one, otherwise null (no art here).
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
					return new TextAsset(file);
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) && PlayerLoop.PrefabLoader != null)
				return PlayerLoop.PrefabLoader(path);
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// The data files of a folder.
		public static Object[] LoadAll(string path)
		{
			List<Object> found = new List<Object>();
			string dir = FindEntry(path);
			if (dir != null)
			{
				List<string> files = new List<string>(Directory.GetFiles(dir));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
						found.Add(new TextAsset(file));
				}
			}
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			op.progressValue = 1f;
			return op;
		}

		static string FindFile(string path)
		{
			string dir = FindEntry(Path.GetDirectoryName(path));
			if (dir == null)
				return null;
			string fileName = Path.GetFileName(path);
			List<string> files = new List<string>(Directory.GetFiles(dir));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(file), fileName, StringComparison.OrdinalIgnoreCase)
					&& !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					return file;
			}
			return null;
		}

		// The folder under PlayerLoop.ResourcesPath, matching names without regard to case as Unity's packed resources do.
		static string FindEntry(string path)
		{
			string current = PlayerLoop.ResourcesPath;
			if (!Directory.Exists(current))
				return null;
			foreach (string part in (path ?? string.Empty).Replace('\\', '/').Split('/'))
			{
				if (part.Length == 0)
					continue;
				string next = null;
				foreach (string d in Directory.GetDirectories(current))
				{
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
					{
						next = d;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}
	}

	public partial class TextAsset : Object
	{
		readonly byte[] content;

		internal TextAsset(string file)
		{
			content = File.ReadAllBytes(file);
			name = Path.GetFileNameWithoutExtension(file);
		}

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(content), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}
	}
}
