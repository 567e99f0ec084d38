// Stand-in for Easy Save 2 (ES2): one file per key under Application.persistentDataPath, holding the value as text.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static partial class ES2
{
	static string PathOf(string identifier)
	{
		return Path.Combine(Application.persistentDataPath, identifier);
	}

	public static void Save<T>(T data, string identifier)
	{
		string path = PathOf(identifier);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, Convert.ToString(data, CultureInfo.InvariantCulture));
	}

	public static T Load<T>(string identifier)
	{
		string text = File.ReadAllText(PathOf(identifier));
		return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}

	public static bool Exists(string identifier)
	{
		return File.Exists(PathOf(identifier));
	}

	public static void Delete(string identifier)
	{
		string path = PathOf(identifier);
		if (File.Exists(path))
			File.Delete(path);
	}

	// The names of the files in a folder under persistentDataPath ("" for persistentDataPath itself).
	public static string[] GetFiles(string path)
	{
		string folder = PathOf(path);
		if (!Directory.Exists(folder))
			return new string[0];
		string[] files = Directory.GetFiles(folder);
		for (int i = 0; i < files.Length; i++)
			files[i] = Path.GetFileName(files[i]);
		return files;
	}
}
