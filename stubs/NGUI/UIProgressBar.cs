// Stand-in for NGUI 3 (Tasharen Entertainment): UIProgressBar and UISlider; they keep their value (0 to 1).
using UnityEngine;

public partial class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public partial class UISlider : UIProgressBar
{
}
