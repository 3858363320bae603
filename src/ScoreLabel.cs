/*
 * Displays the score and a growing combo counter in response to Messenger events. Each ADD_SCORE
 * adds one to the combo and to GameData.collectedJunk, and the score shown is that count, not the
 * event's value. ResetCombo shows a final combo banner and zeroes the combo. Game over copies the
 * score to GameData.score and disables the component.
 */
using System.Collections;
using UnityEngine;
using System.Globalization;

public class ScoreLabel : MonoBehaviour

{
	public UILabel scoreLabel;
	public UILabel comboLabel;
	public UILabel finalComboLabel;

	public TweenScale finalComboTween;

	public int showComboLabelAt;
	public float minComboScale;
	public float maxComboScale;
	public int maxComboForScale;

	public TweenScale comboTween;

	private string mComboLocalizationString = "COMBO";

	private float mComboInverse;
	private Vector3 mPreviousScale;

	private int mScore
	{
		get { return _score; }
		set
		{
			_score = value;
			scoreLabel.text = _score.ToString("N0", CultureInfo.CurrentCultureInfo);
		}
	}
	private int _score;

	private int mComboCounter
	{
		get { return _comboCounter; }
		set
		{
			_comboCounter = value;
			// The highest combo is recorded as soon as it is reached, not when the combo ends.
			if (_comboCounter > GameData.highestCombo)
			{
				GameData.highestCombo = _comboCounter;
			}

			if (_comboCounter >= showComboLabelAt)
			{
				comboLabel.text = string.Format("x{0}", _comboCounter);
				// Each step tweens from the previous scale, so the label grows step by step; below
				// the threshold the previous scale goes back to zero.
				comboTween.from = mPreviousScale;
				// With showComboLabelAt 5 and maxComboForScale 25, a combo of 15 gives t = 10 ×
				// 1/20 = 0.5, the midpoint scale; Mathf.Lerp clamps t to 1 beyond the cap.
				mPreviousScale = Vector3.one * Mathf.Lerp(minComboScale, maxComboScale, (_comboCounter - showComboLabelAt) * mComboInverse);
				comboTween.to = mPreviousScale;
				comboTween.ResetToBeginning();
				comboTween.PlayForward();
			}
			else
			{
				comboLabel.text = string.Empty;
				mPreviousScale = Vector3.zero;
			}
		}
	}
	private int _comboCounter;

	IEnumerator comboCoroutine;
	
	public static ScoreLabel Current = null;
    
	public int currentCombo
	{
		get
		{
			return _comboCounter;
		}
	}

	// Use this for initialization
	void Start()
	{
		Current = this;
		mScore = 0;
		mComboCounter = 0;

		mComboInverse = 1f / (maxComboForScale - showComboLabelAt);
		mPreviousScale = Vector3.zero;
	}

	void Awake()
	{
		Messenger.AddListener<int>(EventStrings.ADD_SCORE, AddScore);
		Messenger.AddListener(EventStrings.GAME_OVER, OnGameOver);
		Messenger.AddListener(EventStrings.GAME_PAUSED, OnPause);
		Messenger.AddListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}
    
	void OnDestroy()
	{
		Messenger.RemoveListener<int>(EventStrings.ADD_SCORE, AddScore);
		Messenger.RemoveListener(EventStrings.GAME_OVER, OnGameOver);
		Messenger.RemoveListener(EventStrings.GAME_PAUSED, OnPause);
		Messenger.RemoveListener(EventStrings.GAME_UNPAUSED, OnUnpause);
	}

	void AddScore(int score)
	{
		mComboCounter++;
		GameData.collectedJunk++;
		mScore = GameData.collectedJunk;
	}

	public void ResetCombo()
	{
		if (mComboCounter >= showComboLabelAt)
		{
			finalComboLabel.alpha = 1;
			finalComboLabel.text = string.Format("{0} x{1}!", Localization.Get(mComboLocalizationString), mComboCounter);
			// The banner is tilted randomly by up to 10 degrees either way.
			finalComboLabel.cachedTransform.rotation = Quaternion.Euler(0, 0, Random.Range(-10f, 10f));
			finalComboTween.ResetToBeginning();
			finalComboTween.PlayForward();
		}
		mComboCounter = 0;
	}

	void OnPause()
	{
		TweenAlpha.Begin(gameObject, 0.1f, 0.0f);
	}

	void OnUnpause()
	{
		TweenAlpha.Begin(gameObject, 0.1f, 1.0f);
	}

	void OnGameOver()
	{
		GameData.score = mScore;

		enabled = false;
	}

	public void OnTweenScaleZero(UILabel label)
	{
		label.alpha = 0.0f;
	}
}
