// Stand-in for NGUI 3 (Tasharen Entertainment): EventDelegate, a callback or a script's method named in the scene,
// kept in the lists (onClick, onChange, onSubmit, onFinished) that NGUI runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public partial class EventDelegate
{
	public delegate void Callback();

	// Saved with the scene or prefab (a clone's delegate calls the clone's script).
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	// A method without parameters (public or not) of the target script, called by reflection.
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	bool Execute()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null && method.ReturnType == typeof(void))
				{
					mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
				}
			}
		}
		if (mCallback == null || (mTarget == null && (object)mTarget != null))
		{
			return false;
		}
		mCallback();
		return true;
	}

	// Runs each delegate of the list; a delegate may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null)
			{
				del.Execute();
			}
		}
	}

	// Adds the callback unless the list already holds it.
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del.mCallback != null && del.mCallback.Equals(callback))
			{
				return;
			}
		}
		list.Add(new EventDelegate(callback));
	}
}
