/*
 * Base for powerups that last for a set distance. While the powerup is active, a per-frame
 * coroutine adds how far the tracked segment has moved down since the last frame. It calls OnEnd
 * once the total reaches distance. Each newly loaded segment becomes the tracked one.
 */
using UnityEngine;
using System.Collections;

public abstract class DistancePowerupController : PowerupController {
	public int distance;
	public SegmentScroller scroller;

	protected override void OnActivate() {
		mUpdate = StartCoroutine(UpdateDistance());
		Messenger.AddListener<Segment>("onNewSegmentLoaded", OnSegmentLoaded);
	}

	protected override void OnReset() {
		mDistanceTravelled = 0f;
		mTrackedSegment = scroller.CurrentSegment;
		mLastYPos = mTrackedSegment.transform.localPosition.y;
	}

	protected override void OnDeactivate() {
		if(mUpdate != null) {
			StopCoroutine(mUpdate);
		}
		mUpdate = null;
		Messenger.RemoveListener<Segment>("onNewSegmentLoaded", OnSegmentLoaded);
	}

	private float mDistanceTravelled;
	private float mLastYPos;

	Coroutine mUpdate;
	IEnumerator UpdateDistance() {
		while(true) {
			yield return null;
			if(mPaused) {
				continue;
			}
			mDistanceTravelled += mLastYPos - mTrackedSegment.transform.localPosition.y;
			mLastYPos = mTrackedSegment.transform.localPosition.y;
			if(mDistanceTravelled >= distance) {
				mUpdate = null;
				OnEnd();
				break;
			}
		}
	}

	Segment mTrackedSegment;
	void OnSegmentLoaded(Segment segment) {
		// Shifts the last position by the old segment's height before switching segments, so the
		// next frame's difference is measured against the new segment.
		mLastYPos += mTrackedSegment.field.height;
		mTrackedSegment = scroller.CurrentSegment;
	}
}
