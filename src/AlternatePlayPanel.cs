/*
 * Drives a small play-options panel. It switches the DebugSettings follow mode between two values
 * and shows the active one by fading two X labels. It slides the panel in and out with a tween
 * while hiding or showing a companion panel. When a banner-loaded message arrives, it shifts that
 * tween upward.
 */
using UnityEngine;

public class AlternatePlayPanel : MonoBehaviour
{
	//==============
	// Labels
	//==============
	[Header("Labels")]
	public UILabel followX;
	public UILabel anchorX;

	//==============
	// Other
	//==============
	[Header("Other")]
	public TweenPosition showHideTween;
	public GameObject otherPanel;

	private bool mVisible;


	//==========================
	// Initialization
	//==========================
    void Start()
    {
        Messenger.AddListener<Vector2>("onAdBannerLoaded", OnBannerAdLoaded);

		NGUITools.Destroy(gameObject);
    }

	//==========================
	// Public
	//==========================
	public void ToggleShown()
	{
		// mVisible starts false, so the first call hides otherPanel and runs the tween once; each
		// later call reverses both.
		mVisible = !mVisible;

		otherPanel.SetActive(!mVisible);
		showHideTween.Toggle();
	}

	public void OnFollowSelected()
	{
		// Only switches when the mode is ANCHOR_IN_PLACE; any other mode leaves the mode and the
		// labels untouched.
		if (DebugSettings.followMode == DebugSettings.CharacterFollowMode.ANCHOR_IN_PLACE)
		{
			DebugSettings.followMode      		= DebugSettings.CharacterFollowMode.FOLLOW_BEHIND;

			anchorX.alpha						= 0;
			followX.alpha						= 1;
		}
	}

	public void OnAnchorSelected()
	{
		if (DebugSettings.followMode == DebugSettings.CharacterFollowMode.FOLLOW_BEHIND)
		{
			DebugSettings.followMode			= DebugSettings.CharacterFollowMode.ANCHOR_IN_PLACE;

			anchorX.alpha						= 1;
			followX.alpha						= 0;
		}
	}

	private void OnBannerAdLoaded(Vector2 bannerSize)
	{
		//Create a banner that is at least half the size of the screen
		bannerSize.y += Screen.height * 0.5f;

		// Example: a 100 px banner on a 1920 px screen gives y = 1060 px. That screen value goes
		// through the UI camera into world space, then into the tween's local space. Its y is
		// added to the current position, from and to alike, so the whole tween path moves up
		// together.
		Vector2 worldBannerSize					= showHideTween.cachedTransform.InverseTransformVector( UICamera.mainCamera.ScreenToWorldPoint(bannerSize) );

		Vector3 bannerPosition					= showHideTween.cachedTransform.localPosition;
		bannerPosition.y						+= worldBannerSize.y;
		showHideTween.cachedTransform.localPosition     			= bannerPosition;

		bannerPosition							= showHideTween.from;
		bannerPosition.y                                            += worldBannerSize.y;
		showHideTween.from                                          = bannerPosition;

		bannerPosition							= showHideTween.to;
		bannerPosition.y                                            += worldBannerSize.y;
		showHideTween.to                                            = bannerPosition;
	}
}
