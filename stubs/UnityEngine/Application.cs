// Stand-in for the Unity engine (UnityEngine): Application, its scene loading through the player's scene table, and AsyncOperation.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		// Loaded at the end of the current frame, as in Unity.
		public static void LoadLevel(string name)
		{
			PlayerLoop.RequestLevel(name, false);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return PlayerLoop.RequestLevelAsync(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return PlayerLoop.RequestLevelAsync(levelName, true);
		}

		public static string loadedLevelName
		{
			get { return PlayerLoop.LoadedLevelName; }
		}

		public static void Quit()
		{
			PlayerLoop.RequestQuit();
		}

		// No browser here: the address is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			PlayerLoop.OpenedUrls.Add(url);
		}

		// The setting GAME_DATA_PATH, or a folder under the home directory.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tourmanager");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate { get; set; }

		public static bool isPlaying
		{
			get { return true; }
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}
	}

	// A scene load in progress: progress reaches 0.9 over two frames; the scene is switched at the end of the frame
	// in which allowSceneActivation is true, then isDone is true.
	public partial class AsyncOperation : YieldInstruction
	{
		internal string levelName;
		internal bool additive;
		internal bool done;
		internal float progressValue;

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return progressValue; }
		}

		public bool allowSceneActivation { get; set; } = true;
	}
}
