/*
 * At Awake, scales the object uniformly by the screen aspect ratio, mapping 1.3–1.775 linearly
 * onto 1–1.4; for example, 1.5 gives 1+0.2×0.4/0.475≈1.17.
 */
using UnityEngine;

public class SizeController : MonoBehaviour {
	
	public float minAspectRatio = 1.3f;
	public float maxAspectRatio = 1.775f;
	public float minScale = 1f;
	public float maxScale = 1.4f;

	void Awake ()
	{
		float aspectRatio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;
		float scale = ((aspectRatio - minAspectRatio) * (maxScale - minScale) / (maxAspectRatio - minAspectRatio)) + minScale;
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
