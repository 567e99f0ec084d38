// Stand-in for NGUI 3 (Tasharen Entertainment): UIPanel, UIRoot and UICamera. Nothing is drawn.
using UnityEngine;

public partial class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// Rebuilds the draw calls: nothing to draw here.
	public void Refresh()
	{
	}
}

public partial class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;

	// Pixel-perfect scaling: the screen height within the minimum and NGUI's maximum (1536).
	public int activeHeight
	{
		get { return Mathf.Clamp(Screen.height, minimumHeight, 1536); }
	}
}

// The camera that sends the touch events; the player delivers them (OnClick) to the touched object.
public partial class UICamera : MonoBehaviour
{
	public bool useMouse = true;
	public bool useTouch = true;
}
