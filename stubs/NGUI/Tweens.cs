// Stand-in for the NGUI UI kit: tweens (alpha, scale, position, colour, rotation) that run over game time each frame.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>
	/// Kept as set; the easing comes from <see cref="method"/>. (An engine AnimationCurve in the kit;
	/// src only copies it from one tween to another, and the engine stand-in has no such type.)
	/// </summary>
	public object animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	int mDirection = 1;
	bool mStarted;
	float mDelayLeft;
	// Serialized so that a copy made by Instantiate keeps its from and to.
	[SerializeField] bool mCaptured;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// A new tween takes the current value as from and to, as one added in the editor has them; a copy
	/// made by Instantiate keeps the values of its original.
	/// </summary>
	protected virtual void Awake()
	{
		if (!mCaptured)
		{
			mCaptured = true;
			SetStartToCurrentValue();
			SetEndToCurrentValue();
		}
	}

	// A from or to that the asset's maker set (view data) stays: a copy made from the asset takes no current value.
	void OnValidate()
	{
		mCaptured = true;
	}

	protected virtual void OnDisable()
	{
		mStarted = false;
	}

	protected virtual void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f)
			{
				return;
			}
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}

		mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
		bool done = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 2f - mFactor;
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = -mDirection;
			}
		}
		else
		{
			// A small tolerance so that duration / deltaTime frames reach the end despite rounding.
			if (mFactor >= 1f - 1e-5f)
			{
				mFactor = 1f;
				done = mDirection > 0;
			}
			else if (mFactor <= 1e-5f)
			{
				mFactor = 0f;
				done = mDirection < 0;
			}
		}

		Sample(mFactor, done);
		if (done)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected void Sample(float factor, bool isFinished)
	{
		OnUpdate(Ease(Mathf.Clamp01(factor)), isFinished);
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn:
				return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
			case Method.EaseOut:
				return Mathf.Sin(f * Mathf.PI * 0.5f);
			case Method.EaseInOut:
				return (1f - Mathf.Cos(f * Mathf.PI)) * 0.5f;
			case Method.BounceIn:
				return 1f - Bounce(1f - f);
			case Method.BounceOut:
				return Bounce(f);
		}
		return f;
	}

	static float Bounce(float f)
	{
		if (f < 1f / 2.75f)
		{
			return 7.5625f * f * f;
		}
		if (f < 2f / 2.75f)
		{
			f -= 1.5f / 2.75f;
			return 7.5625f * f * f + 0.75f;
		}
		if (f < 2.5f / 2.75f)
		{
			f -= 2.25f / 2.75f;
			return 7.5625f * f * f + 0.9375f;
		}
		f -= 2.625f / 2.75f;
		return 7.5625f * f * f + 0.984375f;
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Toggle()
	{
		Play(mDirection < 0);
	}

	/// <summary>Back to the start of the current direction, value applied, delay counted again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected virtual void SetStartToCurrentValue()
	{
	}

	protected virtual void SetEndToCurrentValue()
	{
	}

	/// <summary>The tween of type T on go (added if missing), set to play forward from the start.</summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A zero-length tween shows its end value at once; it finishes on the next frame.</summary>
	protected void ApplyIfInstant()
	{
		if (duration <= 0f)
		{
			Sample(1f, false);
		}
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mValue = 1f;

	UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				UIRect[] rects = GetComponents<UIRect>();
				mRect = rects.Length > 0 ? rects[0] : null;
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : mValue; }
		set
		{
			mValue = value;
			if (rect != null)
			{
				rect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	protected override void SetStartToCurrentValue() { from = value; }

	protected override void SetEndToCurrentValue() { to = value; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Prepare<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mValue = Color.white;

	UIWidget widget
	{
		get
		{
			if (mWidget == null)
			{
				UIWidget[] widgets = GetComponents<UIWidget>();
				mWidget = widgets.Length > 0 ? widgets[0] : null;
			}
			return mWidget;
		}
	}

	public Color value
	{
		get { return widget != null ? widget.color : mValue; }
		set
		{
			mValue = value;
			if (widget != null)
			{
				widget.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	protected override void SetStartToCurrentValue() { from = value; }

	protected override void SetEndToCurrentValue() { to = value; }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Prepare<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.LerpUnclamped(from, to, factor);
	}

	protected override void SetStartToCurrentValue() { from = value; }

	protected override void SetEndToCurrentValue() { to = value; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Prepare<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.LerpUnclamped(from, to, factor);
	}

	protected override void SetStartToCurrentValue() { from = value; }

	protected override void SetEndToCurrentValue() { to = value; }
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles, in degrees.</summary>
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor));
	}

	protected override void SetStartToCurrentValue() { from = transform.localEulerAngles; }

	protected override void SetEndToCurrentValue() { to = transform.localEulerAngles; }
}
