// Stand-in for iTween (Pixelplacement): MoveTo, ScaleTo and ValueTo with the Hashtable arguments the game passes.
// A tween is a component on the moved object; it runs over frames, sends its onupdate message each frame and its
// oncomplete message at the end (to onupdatetarget / oncompletetarget, else to its own object), then goes away.
using System;
using System.Collections;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutQuart,
		easeOutExpo,
		linear,
		easeOutBounce,
	}

	enum Kind
	{
		Move,
		Scale,
		Value,
	}

	Kind kind;
	Hashtable args;
	float time = 1f;
	float delay;
	bool ignoreTimeScale;
	EaseType easeType = EaseType.easeOutExpo;
	float percentage;
	bool started;
	Vector3 startVector;
	Vector3 endVector;
	double fromValue;
	double toValue;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Hashtable args = new Hashtable();
		args["scale"] = scale;
		args["time"] = time;
		Launch(target, args, Kind.Scale);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	// Stops and removes every tween of the object.
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
		{
			if (tween.gameObject == target)
			{
				tween.enabled = false;
				Destroy(tween);
			}
		}
	}

	// A new move or scale replaces the running one of the same kind on the object; values run side by side.
	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (kind != Kind.Value)
		{
			foreach (iTween running in target.GetComponentsInChildren<iTween>(true))
			{
				if (running.gameObject == target && running.kind == kind)
				{
					running.enabled = false;
					Destroy(running);
				}
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = (Hashtable)args.Clone();
		if (args.Contains("time"))
		{
			tween.time = Convert.ToSingle(args["time"]);
		}
		if (args.Contains("delay"))
		{
			tween.delay = Convert.ToSingle(args["delay"]);
		}
		if (args.Contains("ignoretimescale"))
		{
			tween.ignoreTimeScale = (bool)args["ignoretimescale"];
		}
		if (args.Contains("easetype"))
		{
			object ease = args["easetype"];
			tween.easeType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true);
		}
	}

	// The values are read when the tween starts (after its delay), as iTween does.
	void Begin()
	{
		if (kind == Kind.Value)
		{
			fromValue = Convert.ToDouble(args["from"]);
			toValue = Convert.ToDouble(args["to"]);
			return;
		}
		startVector = kind == Kind.Move ? transform.position : transform.localScale;
		endVector = startVector;
		object whole = kind == Kind.Move ? args["position"] : args["scale"];
		if (whole is Transform)
		{
			endVector = kind == Kind.Move ? ((Transform)whole).position : ((Transform)whole).localScale;
		}
		else if (whole is Vector3)
		{
			endVector = (Vector3)whole;
		}
		if (args.Contains("x"))
		{
			endVector.x = Convert.ToSingle(args["x"]);
		}
		if (args.Contains("y"))
		{
			endVector.y = Convert.ToSingle(args["y"]);
		}
		if (args.Contains("z"))
		{
			endVector.z = Convert.ToSingle(args["z"]);
		}
		if (args.Contains("speed"))
		{
			float speed = Convert.ToSingle(args["speed"]);
			time = speed > 0f ? Vector3.Distance(startVector, endVector) / speed : 0f;
		}
	}

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (delay > 0f)
		{
			delay -= delta;
			return;
		}
		if (!started)
		{
			started = true;
			Begin();
		}
		else
		{
			percentage = time > 0f ? percentage + delta / time : 1f;
		}
		if (time <= 0f || percentage >= 1f)
		{
			percentage = 1f;
			Apply();
			CallBack("onupdate");
			CallBack("oncomplete");
			enabled = false;
			Destroy(this);
			return;
		}
		Apply();
		CallBack("onupdate");
	}

	void Apply()
	{
		float eased = Ease(percentage);
		if (kind == Kind.Value)
		{
			return;
		}
		Vector3 current = startVector + (endVector - startVector) * eased;
		if (kind == Kind.Move)
		{
			transform.position = current;
		}
		else
		{
			transform.localScale = current;
		}
	}

	// iTween's easing curves, as the share of the way done.
	float Ease(float value)
	{
		switch (easeType)
		{
			case EaseType.easeOutQuart:
				value--;
				return -(value * value * value * value - 1f);
			case EaseType.easeOutExpo:
				return -Mathf.Pow(2f, -10f * value) + 1f;
			case EaseType.easeOutBounce:
				if (value < 1f / 2.75f)
				{
					return 7.5625f * value * value;
				}
				if (value < 2f / 2.75f)
				{
					value -= 1.5f / 2.75f;
					return 7.5625f * value * value + 0.75f;
				}
				if (value < 2.5f / 2.75f)
				{
					value -= 2.25f / 2.75f;
					return 7.5625f * value * value + 0.9375f;
				}
				value -= 2.625f / 2.75f;
				return 7.5625f * value * value + 0.984375f;
			default:
				return value;
		}
	}

	// onupdate carries the current value of a ValueTo; oncomplete carries oncompleteparams.
	void CallBack(string callbackType)
	{
		if (!args.Contains(callbackType))
		{
			return;
		}
		GameObject target = args[callbackType + "target"] as GameObject;
		if (target == null)
		{
			target = gameObject;
		}
		object parameter = args[callbackType + "params"];
		if (callbackType == "onupdate" && kind == Kind.Value)
		{
			parameter = fromValue + (toValue - fromValue) * Ease(percentage);
		}
		target.SendMessage((string)args[callbackType], parameter, SendMessageOptions.DontRequireReceiver);
	}
}
