// Stand-in for the Unity player: the host. It sets the engine's hooks (scene table, prefab table), loads the first scene and
// runs frames and commands. Tests use it as well: Player.Boot(), Player.Frames(n), Player.Click("Button"), Player.Show().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
	public static class Player
	{
		public const string FirstScene = "Loading";

		// The most frames `until` runs when no limit is given.
		public const int DefaultUntilFrames = 3000;

		static readonly Dictionary<Type, MemberInfo> textMembers = new Dictionary<Type, MemberInfo>();

		// A fresh world: everything before is dropped, the hooks are set and the scene (by default "Loading") is loaded.
		public static void Boot(string scene = FirstScene)
		{
			// This only notes the game's static fields and never resets them, so a second Boot
			// keeps the last world's static values unless ResetStatics is called, unlike a new
			// process of the Unity player, where every static field starts over.
			NoteStatics();
			PlayerLoop.Reset();
			Prefabs.Clear();
			// As in a new process: no plugin event has a handler of the last world.
			foreach (Type plugin in new Type[] { typeof(Prime31.GoogleIABManager), typeof(Prime31.FlurryAndroidManager) })
			{
				foreach (FieldInfo handler in plugin.GetFields(BindingFlags.Static | BindingFlags.Public))
				{
					if (typeof(Delegate).IsAssignableFrom(handler.FieldType))
						handler.SetValue(null, null);
				}
			}
			PlayerLoop.SceneLoader = Scenes.Loader;
			PlayerLoop.PrefabLoader = Prefabs.Find;
			PlayerLoop.ComponentProvider = Build.Provide;
			if (scene != null)
				PlayerLoop.LoadScene(scene);
		}

		// The game's static fields as the process began, by field (noted once, before the game's code changes them).
		static Dictionary<FieldInfo, object> firstStatics;

		public static void NoteStatics()
		{
			if (firstStatics != null)
				return;
			firstStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in Assembly.Load("Game").GetTypes())
			{
				if (t.ContainsGenericParameters)
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Readonly and const fields are not noted, and neither is any field of a type
					// whose static constructor throws. ResetStatics leaves these as the last world
					// set them, so a readonly static keeps its object and that object's contents,
					// unlike a new process.
					if (f.IsLiteral || f.IsInitOnly)
						continue;
					try
					{
						firstStatics[f] = f.GetValue(null);
					}
					catch (TypeInitializationException)
					{
					}
				}
			}
		}

		// As in a new process, the game's static fields take their first values again (a tour picked before closing the app,
		// Globals.SCENE_TO_LOAD, is not loaded at the next start).
		public static void ResetStatics()
		{
			NoteStatics();
			foreach (KeyValuePair<FieldInfo, object> field in firstStatics)
				field.Key.SetValue(null, field.Value);
		}

		public static void Frames(int count)
		{
			PlayerLoop.Frames(count);
		}

		// Runs frames until text shows in the log or on a label, at most maxFrames; true when it showed.
		public static bool Until(string text, int maxFrames = DefaultUntilFrames)
		{
			int logStart = PlayerLoop.LogLines.Count;
			for (int i = 0; i <= maxFrames; i++)
			{
				for (int l = logStart; l < PlayerLoop.LogLines.Count; l++)
				{
					if (PlayerLoop.LogLines[l].Contains(text))
						return true;
				}
				logStart = PlayerLoop.LogLines.Count;
				if (Texts().Any(t => t.Value.Contains(text)))
					return true;
				if (i == maxFrames || PlayerLoop.QuitRequested)
					break;
				PlayerLoop.Frame();
			}
			return false;
		}

		// An active object by name or path "a/b/c"; "name#N" is the N-th active one of that name or path (from 1, in the
		// order `show all` lists them), for the cards of a list that all bear their prefab's name.
		public static GameObject Find(string name)
		{
			int hash = name.LastIndexOf('#');
			int nth;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
			{
				string path = "/" + name.Substring(0, hash).TrimStart('/');
				foreach (GameObject go in PlayerLoop.AllObjects())
				{
					if (go.activeInHierarchy && ("/" + PathOf(go)).EndsWith(path) && --nth == 0)
						return go;
				}
				return null;
			}
			return PlayerLoop.FindActive(name);
		}

		// The first running component of that type name.
		public static Component FindComponent(string type)
		{
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				Component c = go.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		// An NGUI click: UICamera sends OnClick to the object under the finger; then one frame runs.
		public static bool Click(string name)
		{
			GameObject go = Find(name);
			return go != null && Click(go);
		}

		// The same on an object a test holds (one card of a list).
		public static bool Click(GameObject go)
		{
			string name = go.name;
			// NGUI delivers nothing while its cameras take no input (UIHelper.EnableTouch(false)), to a disabled button, or to an
			// object under a cover or out of view.
			if (!AcceptsInput() || !IsEnabledButton(go) || !Build.TakesTouch(go))
			{
				Console.WriteLine("click: " + name + " takes no click now");
				PlayerLoop.Frame();
				return true;
			}
			// As NGUI's UICamera: the press, the release, then the click.
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			PlayerLoop.Frame();
			return true;
		}

		static bool AcceptsInput()
		{
			bool any = false;
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				Component camera = go.activeInHierarchy ? go.GetComponent("UICamera") : null;
				if (camera == null)
					continue;
				any = true;
				if (!false.Equals(Build.Get(camera, "useMouse")) || !false.Equals(Build.Get(camera, "useTouch")))
					return true;
			}
			return !any;
		}

		static bool IsEnabledButton(GameObject go)
		{
			foreach (string type in new string[] { "UIButton", "UIImageButton" })
			{
				Component button = go.GetComponent(type);
				if (button != null && false.Equals(Build.Get(button, "isEnabled")))
					return false;
			}
			return true;
		}

		// SendMessage(method, arg) to the active object of that name, or to the object of the first active component of
		// that type; the argument is converted to the parameter's type (a GameObject parameter takes an active object's name).
		public static bool Send(string name, string method, string arg = null)
		{
			GameObject go = Find(name);
			if (go == null)
			{
				Component c = FindComponent(name);
				if (c != null)
					go = c.gameObject;
			}
			if (go == null)
				return false;
			go.SendMessage(method, ConvertArgument(go, method, arg), SendMessageOptions.RequireReceiver);
			PlayerLoop.Frame();
			return true;
		}

		static object ConvertArgument(GameObject go, string method, string arg)
		{
			if (arg == null)
				return null;
			foreach (MonoBehaviour mb in PlayerLoop.ComponentsOf(go).OfType<MonoBehaviour>())
			{
				for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = m.GetParameters();
						if (m.Name != method || ps.Length != 1)
							continue;
						Type pt = ps[0].ParameterType;
						if (pt == typeof(GameObject))
							return Find(arg);
						if (pt.IsEnum)
							return Enum.Parse(pt, arg, true);
						if (pt != typeof(string) && typeof(IConvertible).IsAssignableFrom(pt))
							return Convert.ChangeType(arg, pt, CultureInfo.InvariantCulture);
						return arg;
					}
				}
			}
			return arg;
		}

		// Types into the UIInput of that object and submits it.
		public static bool Set(string name, string text)
		{
			GameObject go = Find(name);
			Component input = go == null ? null : go.GetComponent("UIInput");
			if (input == null)
				return false;
			Build.Set(input, "value", text);
			MethodInfo submit = input.GetType().GetMethod("Submit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (submit != null)
				submit.Invoke(input, null);
			else
				go.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
			PlayerLoop.Frame();
			return true;
		}

		// A key down for one frame, up in the next.
		public static void Key(string key)
		{
			PlayerLoop.PressKey(key);
			PlayerLoop.Frame();
			PlayerLoop.Frame();
		}

		// Presses the immediate-mode GUI button with that caption during the next frame.
		public static void Gui(string caption)
		{
			PlayerLoop.GuiButtonPressed = caption;
			PlayerLoop.Frame();
		}

		// The app goes to the background and comes back: OnApplicationPause(true), then (false), as Unity sends them (no frame
		// runs in the background); then one frame.
		public static void Pause()
		{
			PlayerLoop.ApplicationPause(true);
			PlayerLoop.ApplicationPause(false);
			PlayerLoop.Frame();
		}

		// The player stops: OnApplicationQuit, once (not again after Application.Quit).
		public static void Quit()
		{
			PlayerLoop.ApplicationQuit();
		}

		public static bool Load(string scene)
		{
			return PlayerLoop.LoadScene(scene);
		}

		// The texts on screen: every active object's label text (a component's public string `text`), and the GUI texts.
		public static List<KeyValuePair<string, string>> Texts()
		{
			List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in PlayerLoop.ComponentsOf(go))
				{
					string text = TextOf(c);
					if (!string.IsNullOrEmpty(text))
						texts.Add(new KeyValuePair<string, string>(PathOf(go), text));
				}
			}
			foreach (string text in PlayerLoop.GuiTexts)
				texts.Add(new KeyValuePair<string, string>("GUI", text));
			return texts;
		}

		// What `show` prints: the scene, then each shown text under the path of its object.
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene ").Append(Application.loadedLevelName).Append(", frame ").Append(Time.frameCount).Append('\n');
			foreach (KeyValuePair<string, string> text in Texts())
				sb.Append("  ").Append(text.Key).Append(": ").Append(text.Value.Replace("\n", "\\n")).Append('\n');
			return sb.ToString();
		}

		// Every active object with its components (`show all`).
		public static string ShowAll()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				sb.Append("  ").Append(PathOf(go)).Append(" [");
				sb.Append(string.Join(", ", PlayerLoop.ComponentsOf(go).Where(c => !(c is Transform)).Select(c => c.GetType().Name)));
				sb.Append("]\n");
			}
			return sb.ToString();
		}

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				path = t.name + "/" + path;
			return path;
		}

		static string TextOf(Component c)
		{
			MemberInfo member;
			Type type = c.GetType();
			if (!textMembers.TryGetValue(type, out member))
			{
				member = (MemberInfo)type.GetProperty("text", BindingFlags.Instance | BindingFlags.Public, null, typeof(string), Type.EmptyTypes, null)
					?? type.GetField("text", BindingFlags.Instance | BindingFlags.Public);
				if (member is FieldInfo && ((FieldInfo)member).FieldType != typeof(string))
					member = null;
				textMembers[type] = member;
			}
			try
			{
				if (member is PropertyInfo)
					return (string)((PropertyInfo)member).GetValue(c);
				if (member is FieldInfo)
					return (string)((FieldInfo)member).GetValue(c);
			}
			catch (TargetInvocationException)
			{
			}
			return null;
		}

		// Runs one command line; false once the game should stop (quit, or Application.Quit).
		public static bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			Console.WriteLine("> " + line);
			string[] words = line.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string command = words[0];
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (command)
			{
				case "frames":
					Frames(ParseInt(rest, 1));
					break;
				case "until":
				{
					string text = rest;
					int max = DefaultUntilFrames;
					int space = rest.LastIndexOf(' ');
					int parsed;
					if (space > 0 && int.TryParse(rest.Substring(space + 1), out parsed))
					{
						text = rest.Substring(0, space);
						max = parsed;
					}
					int start = Time.frameCount;
					bool found = Until(text, max);
					Console.WriteLine(found ? "until: \"" + text + "\" after " + (Time.frameCount - start) + " frames" : "until: \"" + text + "\" not seen in " + max + " frames");
					break;
				}
				case "click":
					if (!Click(rest))
						Console.WriteLine("click: no active object " + rest);
					break;
				case "send":
				{
					string[] parts = rest.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length < 2 || !Send(parts[0], parts[1], parts.Length > 2 ? parts[2] : null))
						Console.WriteLine("send: no active object or component " + (parts.Length > 0 ? parts[0] : string.Empty));
					break;
				}
				case "set":
				{
					string[] parts = rest.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length < 1 || !Set(parts[0], parts.Length > 1 ? parts[1] : string.Empty))
						Console.WriteLine("set: no active UIInput " + rest);
					break;
				}
				case "key":
					Key(rest);
					break;
				case "gui":
					Gui(rest);
					break;
				case "show":
					Console.Write(rest == "all" ? ShowAll() : Show());
					break;
				case "load":
					Load(rest);
					break;
				case "pause":
					Pause();
					break;
				case "quit":
					Quit();
					return false;
				default:
					Console.WriteLine("unknown command: " + command);
					break;
			}
			return !PlayerLoop.QuitRequested;
		}

		static int ParseInt(string text, int fallback)
		{
			int value;
			return int.TryParse(text, out value) ? value : fallback;
		}
	}
}
