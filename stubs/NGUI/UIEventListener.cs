// Stand-in for NGUI 3 (Tasharen Entertainment): UIEventListener, delegates called by the touch messages of its object.
using UnityEngine;

public partial class UIEventListener : MonoBehaviour
{
	/// <summary>
	/// Passes its object's click, press and drag messages to set delegates unless
	/// UIButton.IsDisabled reports it disabled.
	/// </summary>
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick()
	{
		if (onClick != null && !UIButton.IsDisabled(gameObject))
		{
			onClick(gameObject);
		}
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null && !UIButton.IsDisabled(gameObject))
		{
			onPress(gameObject, isPressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null && !UIButton.IsDisabled(gameObject))
		{
			onDrag(gameObject, delta);
		}
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}
}
