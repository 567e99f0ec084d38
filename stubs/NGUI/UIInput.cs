// Stand-in for NGUI 3 (Tasharen Entertainment): UIInput, a text field shown by its label.
// No keyboard here: the player types with `set NAME TEXT`, which sets value and calls Submit().
using System.Collections.Generic;
using UnityEngine;

public partial class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label == null)
			{
				label = GetComponentInChildren<UILabel>();
			}
			if (label != null)
			{
				label.text = mValue;
			}
		}
	}

	// What the return key does: runs the onSubmit list.
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
