// Stand-in for the Unity engine (UnityEngine): Input. There is no keyboard, mouse or touch screen here: the keys are the
// ones the player presses (PlayerLoop.PressKey with the KeyCode's name: down and held for one frame, up the frame after);
// the mouse stays at the corner and the screen is never touched.

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Mouse0 = 323
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public partial struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static partial class Input
	{
		public static bool multiTouchEnabled = true;

		public static bool GetKeyDown(KeyCode key)
		{
			return PlayerLoop.KeysDown.Contains(key.ToString());
		}

		public static bool GetKey(KeyCode key)
		{
			return PlayerLoop.KeysHeld.Contains(key.ToString());
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return PlayerLoop.KeysUp.Contains(key.ToString());
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}
	}
}
