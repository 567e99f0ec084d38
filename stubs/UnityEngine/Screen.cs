// Stand-in for the Unity engine (UnityEngine): Screen, a fixed 1280x720 landscape display.
namespace UnityEngine
{
	public partial struct Resolution
	{
		public int width;
		public int height;
	}

	public static partial class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}
	}
}
