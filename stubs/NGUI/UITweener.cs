// Stand-in for NGUI 3 (Tasharen Entertainment): UITweener and the tweens TweenAlpha, TweenColor, TweenPosition,
// TweenScale and TweenTransform. A tween moves its value frame by frame (in real time, as NGUI's default), then runs
// its onFinished list.
using System.Collections.Generic;
using UnityEngine;

public abstract partial class UITweener : MonoBehaviour
{
	/// <summary>
	/// This stub has only Linear, EaseIn and BounceIn, while NGUI's Method also has EaseOut,
	/// EaseInOut and BounceOut.
	/// </summary>
	public enum Method
	{
		Linear,
		EaseIn,
		BounceIn,
	}

	/// <summary>
	/// This stub has no PingPong style, which NGUI's Style also offers.
	/// </summary>
	public enum Style
	{
		Once,
		Loop,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	/// <summary>
	/// This field is private here, so only Begin sets it; in NGUI, duration is a public field that
	/// can also be set in the Inspector.
	/// </summary>
	float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	void Start()
	{
		Update();
	}

	void Update()
	{
		// This stub always uses real time, while NGUI can also run a tween on scaled time when
		// ignoreTimeScale is cleared.
		float time = Time.realtimeSinceStartup;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
		{
			return;
		}
		mFactor += amountPerDelta * RealTime.deltaTime;
		if (style == Style.Loop && mFactor > 1f)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		}
		else if (method == Method.BounceIn)
		{
			val = BounceLogic(val);
		}
		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val)
	{
		if (val < 0.363636f)
		{
			val = 7.5685f * val * val;
		}
		else if (val < 0.727272f)
		{
			val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
		}
		else if (val < 0.90909f)
		{
			val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
		}
		else
		{
			val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
		}
		return val;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		enabled = true;
		Update();
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The tween of that type on the object (added if missing), restarted from the beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	// A tween of no duration jumps to its end at once.
	protected void EndNowIfInstant(float duration)
	{
		if (duration <= 0f)
		{
			Sample(1f, true);
			enabled = false;
		}
	}
}

public partial class TweenAlpha : UITweener
{
	/// <summary>
	/// The endpoints are private here and are set only by Begin, while NGUI exposes from and to as
	/// public fields.
	/// </summary>
	float from = 1f;
	float to = 1f;

	UIRect mRect;

	// The alpha of the widget or panel of the object (else of the first one below it).
	float value
	{
		get
		{
			Cache();
			return mRect != null ? mRect.alpha : 1f;
		}
		set
		{
			Cache();
			if (mRect != null)
			{
				mRect.alpha = value;
			}
		}
	}

	void Cache()
	{
		if (mRect == null)
		{
			mRect = GetComponent<UIRect>();
			if (mRect == null)
			{
				mRect = GetComponentInChildren<UIRect>();
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.EndNowIfInstant(duration);
		return comp;
	}
}

public partial class TweenColor : UITweener
{
	Color from = Color.white;
	Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;

	// The colour of the widget of the object (else of the first one below it).
	Color value
	{
		get
		{
			Cache();
			return mWidget != null ? mWidget.color : mColor;
		}
		set
		{
			Cache();
			mColor = value;
			if (mWidget != null)
			{
				mWidget.color = value;
			}
		}
	}

	void Cache()
	{
		if (mWidget == null)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.EndNowIfInstant(duration);
		return comp;
	}
}

public partial class TweenPosition : UITweener
{
	Vector3 from;
	Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.transform.localPosition;
		comp.to = pos;
		comp.EndNowIfInstant(duration);
		return comp;
	}
}

public partial class TweenScale : UITweener
{
	Vector3 from = Vector3.one;
	Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.transform.localScale;
		comp.to = scale;
		comp.EndNowIfInstant(duration);
		return comp;
	}
}

public partial class TweenTransform : UITweener
{
	/// <summary>
	/// Unlike NGUI, this stub has no parentWhenFinished option, so the object is never parented to
	/// `to` when the tween ends.
	/// </summary>
	Transform from;
	Transform to;

	Vector3 mPos;
	Quaternion mRot;
	Vector3 mScale;
	bool mCached;

	// From where the object was (when from is unset) to the place, rotation and scale of `to`.
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
		{
			return;
		}
		if (!mCached)
		{
			mCached = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		if (from != null)
		{
			transform.position = from.position * (1f - factor) + to.position * factor;
			transform.localScale = from.localScale * (1f - factor) + to.localScale * factor;
			transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
		}
		else
		{
			transform.position = mPos * (1f - factor) + to.position * factor;
			transform.localScale = mScale * (1f - factor) + to.localScale * factor;
			transform.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
		}
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform to)
	{
		TweenTransform comp = UITweener.Begin<TweenTransform>(go, duration);
		comp.from = null;
		comp.to = to;
		comp.EndNowIfInstant(duration);
		return comp;
	}
}
