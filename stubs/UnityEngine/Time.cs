// Stand-in for the Unity engine (UnityEngine): Time, advanced by the frame loop in fixed steps (PlayerLoop.FrameStep).
namespace UnityEngine
{
	public static partial class Time
	{
		internal static float timeValue;
		internal static float realtimeValue;
		internal static int frameCountValue;
		internal static float timeScaleValue = 1f;

		// The step of the frame being run, times timeScale.
		public static float deltaTime
		{
			get { return PlayerLoop.FrameStep * timeScaleValue; }
		}

		public static float time
		{
			get { return timeValue; }
		}

		// Unscaled: frames run times the frame step.
		public static float realtimeSinceStartup
		{
			get { return realtimeValue; }
		}

		public static int frameCount
		{
			get { return frameCountValue; }
		}

		public static float timeScale
		{
			get { return timeScaleValue; }
			set { timeScaleValue = value; }
		}
	}
}
