// Stand-in for NGUI 3 (Tasharen Entertainment): UIScrollView, UIGrid, UICenterOnChild and SpringPanel.
// Nothing is drawn or dragged: the grid places its children, the centring moves the scroll view over frames.
using System.Collections.Generic;
using UnityEngine;

public partial class UIScrollView : MonoBehaviour
{
	// Back to the start of the content; without drawn bounds the content stays where it is.
	public void ResetPosition()
	{
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
	}

	// No scroll bars are drawn.
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}

public partial class UIGrid : MonoBehaviour
{
	// NGUI's defaults: one horizontal line of 200 x 200 cells.
	const float cellWidth = 200f;

	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Places the active children one cell apart, in the order of their names.
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = new Vector3(cellWidth * i, 0f, children[i].localPosition.z);
		}
	}
}

public partial class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	// Called when a child is chosen to be centred.
	public SpringPanel.OnFinished onTarget;

	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	// Springs the scroll view so that the target comes to its centre, then calls onFinished.
	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			mCenteredObject = null;
		}
		else
		{
			mCenteredObject = target.gameObject;
			Vector3 offset = transform.InverseTransformPoint(target.position);
			SpringPanel.Begin(gameObject, new Vector3(-offset.x, -offset.y, transform.localPosition.z), 8f).onFinished = onFinished;
		}
		if (onTarget != null)
		{
			onTarget();
		}
	}
}

public partial class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public OnFinished onFinished;

	float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	// NGUI's spring: each millisecond of the frame moves the position strength thousandths of the way.
	void Update()
	{
		int ms = Mathf.RoundToInt(Mathf.Min(RealTime.deltaTime, 1f) * 1000f);
		float step = 0.001f * strength;
		float amount = 0f;
		for (int i = 0; i < ms; i++)
		{
			amount = Mathf.Lerp(amount, 1f, step);
		}
		Vector3 after = Vector3.Lerp(transform.localPosition, target, amount);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			transform.localPosition = after;
			if (onFinished != null)
			{
				onFinished();
			}
			return;
		}
		transform.localPosition = after;
	}
}
