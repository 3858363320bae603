/*
 * Opens a promotional billboard on press, disabling the button and fading in an error panel while
 * EstablishConnection runs. It first checks reachability with a web request, then prepares the
 * billboard and waits up to 10 seconds for its appear event. Once the billboard appears, it
 * rechecks connectivity about once a second until the dismiss event arrives or a check fails. It
 * then unsubscribes and closes the panel. Failures show a localized message in errorBox instead.
 */
using UnityEngine;
using System.Collections;

public class MoreNickButton : MonoBehaviour
{
	#region Variables
	private UIButton mButton;
	private bool mBillboardAppeared;
	private bool mBillboardDismissed;
    private bool mInternetReachable;

    /// <summary>
    /// A shared countdown, in unscaled seconds, for whichever wait is running; CheckConnection uses
    /// it up, so callers reset it before each call.
    /// </summary>
    private float mTimeout = 10;
	
	private const string mNoInternetLocalizationString = "NO_INTERNET";
	private const string mTimeoutLocalizationString = "CONNECTION_TIMEOUT";

	[SerializeField]
	private UIPanel errorPanel;
	[SerializeField]
	private UIWidget errorBox;
	[SerializeField]
	private UILabel errorLabel;
	
	private bool mPanelClosing = false;
	#endregion
	#region Protected
	#region Monobehaviour
	void Start() {
		mButton = GetComponent<UIButton>();
        Extra.Wrapper.DumpGameObject(this);
	}

	// Leaving while the billboard is awaited stops EstablishConnection before it unsubscribes.
	void OnDestroy() {
		UpsightManager.onBillboardAppearEvent -= OnBillboardAppeared;
		UpsightManager.onBillboardDismissEvent -= OnBillboardDismissed;
	}
	#endregion
	#endregion
	#region Public
	public void OnButtonPressed() {
		mButton.isEnabled = false;
		errorBox.alpha = 0f;
		// Clears onFinished so this fade-in carries no leftover completion callback.
		TweenAlpha.Begin(errorPanel.cachedGameObject, 0.2f, 1).onFinished.Clear();
		StartCoroutine(EstablishConnection());
	}

    IEnumerator EstablishConnection()
    {
        mTimeout = 10f;
		yield return StartCoroutine(CheckConnection());
		if (mInternetReachable) {
			mBillboardAppeared = false;
			mBillboardDismissed = false;
			UpsightManager.onBillboardAppearEvent += OnBillboardAppeared;
			UpsightManager.onBillboardDismissEvent += OnBillboardDismissed;
			Upsight.prepareBillboard("more_nick_click");

			Upsight.recordMilestoneEvent("more_nick_click", null);

			// Reset because CheckConnection may have used part of the first 10 seconds.
			mTimeout = 10f;
			while(!mBillboardAppeared && mTimeout > 0) {
				yield return 0;
				mTimeout  -= Time.unscaledDeltaTime;
			}
			if (!mBillboardAppeared) {
				errorLabel.text = Localization.Get(mTimeoutLocalizationString);
				errorBox.alpha = 1f;
				Upsight.destroyBillboard("more_nick_click");
				UpsightManager.onBillboardAppearEvent -= OnBillboardAppeared;
				UpsightManager.onBillboardDismissEvent -= OnBillboardDismissed;
			} else {
				float connectionCheckTimer = 1f;
				// Each recheck gets 5 seconds; an unreachable result leaves the loop and closes
				// the panel as if the billboard had been dismissed.
				while (!mBillboardDismissed) {
					if (connectionCheckTimer <= 0f) {
						mTimeout = 5f;
						yield return StartCoroutine(CheckConnection());
						if (!mInternetReachable)
							break;
						connectionCheckTimer = 1f;
					}
					yield return 0;
					connectionCheckTimer -= Time.unscaledDeltaTime;
				}
				UpsightManager.onBillboardAppearEvent -= OnBillboardAppeared;
				UpsightManager.onBillboardDismissEvent -= OnBillboardDismissed;

				ClosePanel();
			}
		} else {
			errorLabel.text = Localization.Get(mNoInternetLocalizationString);
			errorBox.alpha = 1f;
		}
    }
	void OnBillboardAppeared(string msg) {
		mBillboardAppeared = true;
	}

	void OnBillboardDismissed(string msg) {
		mBillboardDismissed = true;
	}
	
	IEnumerator CheckConnection() {
		WWW www = new WWW("https://www.google.com/blank.html");
		while(!www.isDone && mTimeout > 0) {
			yield return 0;
			mTimeout -= Time.unscaledDeltaTime;
		}
		// Counts as reachable only if the request finished before the timeout with no error and
		// zero bytes downloaded.
		mInternetReachable = mTimeout > 0 && www.error == null && www.bytesDownloaded == 0;
    }
		
	public void ClosePanel() {
		// mPanelClosing stops a second close from stacking tweens, and the button is re-enabled
		// only when the fade-out finishes.
		if(!mPanelClosing)
		{
			mPanelClosing = true;
			TweenAlpha.Begin(errorPanel.cachedGameObject, 0.2f, 0).SetOnFinished(new EventDelegate.Callback(() =>
			{
				mButton.isEnabled = true;
				mPanelClosing = false;
			}));
		}
	}
	#endregion
}
