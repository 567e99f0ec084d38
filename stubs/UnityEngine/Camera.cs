// Stand-in for the Unity engine (UnityEngine): Camera, an orthographic camera over the 1280x720 screen; nothing is drawn.
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// Screen pixels (0,0 bottom left) to the world point under them; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
			return new Vector3(c.x + x, c.y + y, c.z + position.z);
		}
	}
}
