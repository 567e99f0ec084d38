// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout). Nothing is drawn: the texts that
// the OnGUI pass shows go to PlayerLoop.GuiTexts (the player's `show`), and GUI.Button answers true for the caption the
// player pressed (PlayerLoop.GuiButtonPressed, its `gui CAPTION` command).

namespace UnityEngine
{
	public static partial class GUI
	{
		public static bool Button(Rect position, string text)
		{
			PlayerLoop.GuiTexts.Add(text);
			return PlayerLoop.ConsumeGuiPress(text);
		}

		public static void Box(Rect position, string text)
		{
			if (!string.IsNullOrEmpty(text))
				PlayerLoop.GuiTexts.Add(text);
		}

		// Nobody types here: the text comes back as it was given.
		public static string TextArea(Rect position, string text)
		{
			if (!string.IsNullOrEmpty(text))
				PlayerLoop.GuiTexts.Add(text);
			return text;
		}
	}

	public sealed partial class GUILayoutOption
	{
		internal readonly string type;
		internal readonly float value;

		internal GUILayoutOption(string type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}

	public static partial class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption("Width", width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption("Height", height);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		// Nothing scrolls here.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			if (!string.IsNullOrEmpty(text))
				PlayerLoop.GuiTexts.Add(text);
		}
	}
}
