/*
 * Plays a frame-by-frame animation on several sprites in lockstep, where each frame index picks a
 * name from a shared table and an alpha for every sprite. Play starts the coroutine only when none
 * is running, and Stop cancels it. OnValidate keeps each sprite's frame list the same length as
 * frameCount.
 */
using System;
using System.Collections;
using UnityEngine;

public class CustomSpriteAnimationSequence : MonoBehaviour
{
	[Serializable]
	public struct EnemyAnimationSequence
	{
		public UISprite sprite;
		public EnemyAnimationFrame[] frames;

		public void SetCurrentFrame( int index, string[] spriteNames, bool makePixelPerfect = false )
		{
			sprite.spriteName = spriteNames[frames[index].frameId];
			sprite.alpha = frames[index].alpha;
			if ( makePixelPerfect )
			{
				sprite.MakePixelPerfect();
			}
		}
	}

	[Serializable]
	public struct EnemyAnimationFrame
	{
		public int frameId;
		public float alpha;
	}

	[SerializeField, SpriteName]
	private string[] animationFrameNames;
	[SerializeField]
	private int frameCount;

	public float fps;
	public bool looping;
	public bool pixelSnap;

	[SerializeField]
	private EnemyAnimationSequence[] animations;

	private Coroutine mPlayRoutine;

	public float duration { get { return frameCount / fps; } }

	public void Play( Action onComplete = null )
	{
		if ( mPlayRoutine == null )
			mPlayRoutine = StartCoroutine( PlayAnimation( onComplete ) );
	}

	public void Stop()
	{
		if ( mPlayRoutine != null )
		{
			StopCoroutine( mPlayRoutine );
			mPlayRoutine = null;
		}
	}

	private IEnumerator PlayAnimation( Action onComplete = null )
	{
		float timer = 0f;
		// Leftover time carries into the next frame through timer -= frameTime, so frames keep
		// pace on average. At 10 fps, a frame reached at 0.13 s leaves 0.03 s toward the next one.
		float frameTime = 1f / fps;
		do
		{
			int currentFrame = 0;
			while ( currentFrame < frameCount )
			{
				SetCurrentFrame( currentFrame, animationFrameNames, pixelSnap );

				while ( timer < frameTime )
				{
					timer += Time.deltaTime;
					yield return 0;
				}
				timer -= frameTime;

				currentFrame++;
			}
		} while ( looping );

		// onComplete runs, and the routine clears its handle, only after a pass ends while looping
		// is false.
		if ( onComplete != null )
		{
			onComplete.Invoke();
		}

		mPlayRoutine = null;
	}

	private void SetCurrentFrame( int index, string[] spriteNames, bool makePixelPerfect = false )
	{
		for ( int i = 0; i < animations.Length; i++ )
		{
			animations[i].SetCurrentFrame( index, spriteNames, makePixelPerfect );
		}
	}

	private void OnValidate()
	{
		for ( int i = 0; i < animations.Length; i++ )
		{
			if ( animations[i].frames.Length != frameCount )
			{
				var frames = animations[i].frames;
				// Resizing keeps existing frames up to the new length. Added entries start with
				// frameId 0 and alpha 0.
				animations[i].frames = new EnemyAnimationFrame[frameCount];

				for ( int j = 0; j < frames.Length && j < animations[i].frames.Length; j++ )
				{
					animations[i].frames[j] = frames[j];
				}
			}
		}
	}
}
