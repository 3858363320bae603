// Part of a plain stand-in of the NGUI plug-in: UISpriteAnimation, flips a sprite through frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a run of frames on the UISprite of its object at <see cref="framesPerSecond"/>. Atlas
/// art is blank, so there are no sprite names to read frames from: a run has
/// <see cref="frameCount"/> frames (10 unless set), named <see cref="namePrefix"/> followed by
/// the frame number from 1 (prefix "walk_" gives walk_1 … walk_10). A run of n frames at f
/// frames per second lasts n / f seconds, each frame showing for 1 / f. A looping run starts
/// over; otherwise it stops on its last frame and calls <see cref="onComplete"/>.
/// <see cref="onUpdateFrame"/> gets the index (from 0) of each frame shown while playing.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected int mFrameCount = 10;

	/// <summary>Advances on unscaled time (true) or on scaled time.</summary>
	public bool ignoreTimeScale = true;
	/// <summary>Called when a run that does not loop reaches its end.</summary>
	public System.Action onComplete;
	/// <summary>Called with the frame index each time the playing animation shows a new frame.</summary>
	public System.Action<int> onUpdateFrame;

	List<string> mSpriteNames;
	int mIndex;
	float mDelta;
	bool mActive = true;

	/// <summary>Frames shown per second; 0 holds the current frame.</summary>
	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	/// <summary>The start of the frame names; changing it changes the frames.</summary>
	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix != value)
			{
				mPrefix = value;
				mSpriteNames = null;
			}
		}
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	/// <summary>How many frames a run has.</summary>
	public int frameCount
	{
		get { return mFrameCount; }
		set
		{
			if (mFrameCount != value)
			{
				mFrameCount = value;
				mSpriteNames = null;
			}
		}
	}

	/// <summary>The number of frames in the current run.</summary>
	public int frames
	{
		get { return spriteNames.Count; }
	}

	/// <summary>True from Play (or ResetToBeginning) until Pause or the end of a run that does not loop.</summary>
	public bool isPlaying
	{
		get { return mActive; }
	}

	List<string> spriteNames
	{
		get
		{
			if (mSpriteNames == null)
			{
				RebuildSpriteList();
			}
			return mSpriteNames;
		}
	}

	/// <summary>Makes the frame names again from <see cref="namePrefix"/> and <see cref="frameCount"/>.</summary>
	public void RebuildSpriteList()
	{
		mSpriteNames = new List<string>();
		for (int i = 1; i <= mFrameCount; ++i)
		{
			mSpriteNames.Add(mPrefix + i);
		}
	}

	public void Play()
	{
		mActive = true;
	}

	public void Pause()
	{
		mActive = false;
	}

	/// <summary>Plays from the first frame, showing it at once.</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		ShowFrame();
	}

	/// <summary>Switches to the animation <paramref name="info"/> describes and plays it from its first frame.</summary>
	public void SetAnimation(UISpriteAnimationInfo info)
	{
		namePrefix = info.animationPrefix;
		framesPerSecond = info.fps;
		ignoreTimeScale = info.ignoreTimescale;
		ResetToBeginning();
	}

	void Update()
	{
		if (!mActive || mFPS <= 0 || spriteNames.Count == 0)
		{
			return;
		}
		mDelta += ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		while (mActive && mFPS > 0 && mDelta >= 1f / mFPS)
		{
			mDelta -= 1f / mFPS;
			if (mIndex + 1 < spriteNames.Count)
			{
				++mIndex;
				ShowFrame();
			}
			else if (mLoop)
			{
				mIndex = 0;
				ShowFrame();
			}
			else
			{
				// The last frame stays on screen; a later Play starts a new run.
				mIndex = 0;
				mActive = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}

	void ShowFrame()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && mIndex < spriteNames.Count)
		{
			sprite.spriteName = spriteNames[mIndex];
		}
		if (onUpdateFrame != null)
		{
			onUpdateFrame(mIndex);
		}
	}
}
