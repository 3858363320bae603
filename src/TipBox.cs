/*
 * Tip panel that moves with its segment. Once it drops below world y 1.0 it plays a tutorial voice
 * line once, provided an index was set. Once below worldSlideTriggerHeight it reparents to the
 * scroller and tweens 1500 units right. When the tween finishes, Reset puts it back in its
 * segment, hidden. Updates stop for good once the tutorial has been viewed.
 */
using UnityEngine;

// Used for showing tips about how to play the game.
[RequireComponent(typeof(UIWidget))]
public class TipBox : MonoBehaviour 
{
	public Transform cachedTransform { get { return mTransform; } }

	[SerializeField] Segment parentSegment;
	[SerializeField] UILabel label;
	[SerializeField] float worldSlideTriggerHeight;
	[SerializeField] TweenPosition tweenPosition;

	UIWidget mWidget;
	Vector3 mStartPos;
	Transform mTransform = null;
	Transform mScrollerTransform;
	bool mPlayedVO = false;
	int mTutorialIndex = -1;

	public ExtendedAudioClip[] tutorialVO;

    void Awake()
	{
		mWidget = GetComponent<UIWidget>();
		mTransform = transform;
		mStartPos = mTransform.localPosition;
        mScrollerTransform = FindObjectOfType<SegmentScroller>().transform;
		mPlayedVO = false;
		tweenPosition.SetOnFinished(Reset);
		AudioClipManager.Instance.AddEffect(tutorialVO);
	}

	void Update()
	{
		if(GameData.tutorialViewed == true)
		{
			enabled = false;
			return;
		}

		if(mTransform.position.y < worldSlideTriggerHeight)
		{
			// Moves the panel under the scroller and tells NGUI its parent changed, then tweens
			// from its new local position.
			mTransform.parent = mScrollerTransform;
			NGUITools.MarkParentAsChanged(gameObject);
			tweenPosition.from = mTransform.localPosition;
			tweenPosition.to = mTransform.localPosition + Vector3.right * 1500f;
			tweenPosition.tweenFactor = 0f;
			tweenPosition.PlayForward();
			enabled = false;
		}
		else if(mTransform.position.y < 1.0f && !mPlayedVO && mTutorialIndex > -1)
		{	
			Announcer.PlayAnnouncementOverride(tutorialVO[mTutorialIndex].referenceName);	
			
			mPlayedVO = true;	
		}
	}

	void Reset()
	{
		mTransform.parent = parentSegment.transform;
        NGUITools.MarkParentAsChanged(gameObject);
        mTransform.localPosition = mStartPos;
		mPlayedVO = false;

		mWidget.alpha = 0;
		// Clearing the index stops any voice line until SetTutorialIndex is called again.
		mTutorialIndex = -1;
	}

	public void SetAlpha(float alpha)
	{
		mWidget.alpha = alpha;
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void SetTutorialIndex(int index)
	{
		mTutorialIndex = index;
	}
}
