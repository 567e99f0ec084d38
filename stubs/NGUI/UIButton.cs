// Stand-in for NGUI 3 (Tasharen Entertainment): UIButton, UIImageButton and UIButtonMessage.
// A click arrives as the OnClick message (what NGUI's UICamera sends to the touched object).
using System.Collections.Generic;
using UnityEngine;

public partial class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Stands for the button's collider: a disabled button receives no touch.
	bool mColliderEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mColliderEnabled; }
		set { mColliderEnabled = value; }
	}

	// Tints the button's widget with the colour of its state: nothing is drawn, the colours are kept.
	public void UpdateColor(bool immediate, bool force)
	{
	}

	protected virtual void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}

	// True when the object is a disabled button (UIButton or UIImageButton), which NGUI's camera never touches.
	internal static bool IsDisabled(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			return true;
		}
		UIImageButton imageButton = go.GetComponent<UIImageButton>();
		return imageButton != null && !imageButton.isEnabled;
	}
}

public partial class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	// Stands for the button's collider.
	bool mColliderEnabled = true;

	public bool isEnabled
	{
		get { return mColliderEnabled; }
		set
		{
			mColliderEnabled = value;
			if (target != null)
			{
				target.spriteName = value ? normalSprite : disabledSprite;
			}
		}
	}
}

public partial class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !UIButton.IsDisabled(gameObject))
		{
			Send();
		}
	}

	// NGUI sends the message with the clicked object as its argument (handlers without a parameter get none).
	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
