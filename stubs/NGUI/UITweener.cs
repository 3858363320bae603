// Part of a plain stand-in of the NGUI plug-in: UITweener, the base of every tween.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value from a start to an end over <see cref="duration"/> seconds, driven by its own
/// Update: scaled time, or unscaled time (<see cref="RealTime"/>) when
/// <see cref="ignoreTimeScale"/> is set. After <see cref="delay"/> the factor runs 0 to 1 (or
/// back when played in reverse) and is passed through <see cref="animationCurve"/> to
/// <see cref="OnUpdate"/>. A Once run ends by sampling its end, disabling itself and running
/// <see cref="onFinished"/> with <see cref="current"/> set.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose <see cref="onFinished"/> is running.</summary>
	public static UITweener current;

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mDelayLeft;
	float mFactor;
	int mDirection = 1;

	/// <summary>The current factor, 0 to 1, before the curve is applied.</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>Writes the tweened value for <paramref name="factor"/> (curve already applied).</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// The tween of type <typeparamref name="T"/> on <paramref name="go"/> (added when missing),
	/// rewound to a forward Once run with a linear curve over <paramref name="duration"/> and
	/// enabled. Its <see cref="onFinished"/> list is kept.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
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
		comp.style = Style.Once;
		comp.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		comp.enabled = true;
		return comp;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
			{
				return;
			}
			delta = -mDelayLeft;
		}

		mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (duration <= 0f || (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>
	/// Runs <see cref="onFinished"/> with <see cref="current"/> set. Entries added by the handlers
	/// wait for the next finish; one-shot entries that ran are dropped.
	/// </summary>
	void Finish()
	{
		UITweener previous = current;
		current = this;
		List<EventDelegate> running = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(running);
		for (int i = 0; i < running.Count; ++i)
		{
			if (running[i] != null && !running[i].oneShot)
			{
				EventDelegate.Add(onFinished, running[i]);
			}
		}
		current = previous;
	}

	/// <summary>Applies the curve to <paramref name="factor"/> (clamped to 0..1) and writes the value.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float value = Mathf.Clamp01(factor);
		if (animationCurve != null)
		{
			value = animationCurve.Evaluate(value);
		}
		OnUpdate(value, isFinished);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Enables the tween running towards 1 (forward) or towards 0, from its current factor.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction (0 forward, 1 in reverse) and samples it.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Plays back towards 0 when past the start, otherwise forward.</summary>
	public void Toggle()
	{
		mDirection = mFactor > 0f ? -mDirection : 1;
		enabled = true;
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void AddOnFinished(EventDelegate del)
	{
		EventDelegate.Add(onFinished, del);
	}
}
