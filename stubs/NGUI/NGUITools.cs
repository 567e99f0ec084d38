// Stand-in for NGUI 3 (Tasharen Entertainment): NGUITools helpers and RealTime, the time that timeScale does not slow.
using UnityEngine;

public static partial class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	// A copy of the prefab under the parent, at its origin, unrotated and unscaled.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	// Takes a GameObject out of its parent at once, then destroys it.
	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.parent = null;
			}
			Object.Destroy(obj);
		}
	}

	// The component on the object or on the closest of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	// The camera that draws the layer: the UI camera (the one with UICamera), else the first active camera.
	public static Camera FindCameraForLayer(int layer)
	{
		Camera found = null;
		foreach (Object obj in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = obj as Camera;
			if (cam.GetComponent<UICamera>() != null)
			{
				return cam;
			}
			if (found == null)
			{
				found = cam;
			}
		}
		return found;
	}
}

public static partial class RealTime
{
	// One frame of the player loop, whatever Time.timeScale is.
	public static float deltaTime
	{
		get { return PlayerLoop.FrameStep; }
	}
}
