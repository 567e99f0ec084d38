// Stand-in for NGUI 3 (Tasharen Entertainment): UIRect, the base of widgets and panels, with its anchors.
using UnityEngine;

public abstract partial class UIRect : MonoBehaviour
{
	public partial class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	// The closest UIRect above this one.
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
				{
					return rect;
				}
			}
			return null;
		}
	}
}
