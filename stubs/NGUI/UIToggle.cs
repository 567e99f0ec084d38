// Stand-in for NGUI 3 (Tasharen Entertainment): UIToggle, a check box or, with a group, one of radio buttons.
using System.Collections.Generic;
using UnityEngine;

public partial class UIToggle : MonoBehaviour
{
	// The enabled toggles, among which a group is switched.
	static List<UIToggle> list = new List<UIToggle>();

	public int group;
	bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value)
			{
				Set(value);
			}
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	// As NGUI: the first state is set at Start, which runs the onChange list.
	void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled && !UIButton.IsDisabled(gameObject))
		{
			value = !value;
		}
	}

	public void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
		}
		else if (mIsActive != state)
		{
			if (group != 0 && state)
			{
				foreach (UIToggle toggle in list.ToArray())
				{
					if (toggle != null && toggle != this && toggle.group == group)
					{
						toggle.Set(false);
					}
				}
			}
			mIsActive = state;
			EventDelegate.Execute(onChange);
		}
	}
}
