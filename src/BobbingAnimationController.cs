/*
 * Bobs a set of sprites up and down around their starting heights in an endless coroutine tied to
 * pooling. Init records the starting heights and has to run before OnLeavePool starts the motion,
 * and OnEnterPool stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BobbingAnimationController : MonoBehaviour
{
	[SerializeField]
	private UISprite[] bobbingSprites;

	[SerializeField]
	private float bobDistance;
	[SerializeField]
	private float bobDuration;
	private float[] mOriginalYPositions;

	private Coroutine mAnimateRoutine;

	public void Init()
	{
		mOriginalYPositions = new float[bobbingSprites.Length];
		for ( int i = 0; i < bobbingSprites.Length; i++ )
		{
			mOriginalYPositions[i] = bobbingSprites[i].cachedTransform.localPosition.y;
		}
	}

	public void OnEnterPool()
	{
		if ( mAnimateRoutine != null )
			StopCoroutine( mAnimateRoutine );
	}

	public void OnLeavePool()
	{
		mAnimateRoutine = StartCoroutine( AnimateBobbing() );
	}

	private IEnumerator AnimateBobbing()
	{
		float speed = bobDistance / bobDuration;
		// Starting the timer halfway makes the first leg half a duration long. With bobDistance 10
		// and bobDuration 1, speed is 10 per second: up 5 from the start height in 0.5 s, then
		// down 10 over 1 s, then up 10, and so on.
		float timer = bobDuration * 0.5f;
		while ( true )
		{
			timer += Time.deltaTime;
			if ( timer >= bobDuration )
			{
				for ( int i = 0; i < bobbingSprites.Length; i++ )
				{
					Vector3 pos = bobbingSprites[i].cachedTransform.localPosition;
					// Snapping to the exact turning point stops per-frame steps from drifting.
					// Positive speed means the leg that just ended went upward.
					pos.y = mOriginalYPositions[i] + ( ( speed > 0 ) ? bobDistance * 0.5f : 
					                                             bobDistance * -0.5f );
					bobbingSprites[i].cachedTransform.localPosition = pos;
				}
				speed *= -1;
				timer = 0;
			}
			else
			{
				for ( int i = 0; i < bobbingSprites.Length; i++ )
				{
					Vector3 pos = bobbingSprites[i].cachedTransform.localPosition;
					pos.y += speed * Time.deltaTime;
					bobbingSprites[i].cachedTransform.localPosition = pos;
				}
			}

			yield return 0;
		}
	}
}
