/*
 * Builds a grid of tinted tile sprites, a background sprite and roaming spotlight sprites, then
 * runs them as a looping light show. Start creates everything with alpha 0 and loads the animation
 * data, so it must run before Activate. Activate plays the transition-in animation on the grid,
 * fades in the background, starts its color tween and sends the spotlights moving. Each finished
 * grid animation chains into a different random animation with a random color through
 * OnTransitionInComplete. Deactivate plays the transition-out animation toward transparent black,
 * fades the background, freezes and hides the spotlights, and calls the caller's callback once
 * when the grid finishes.
 */
using UnityEngine;

public class DiscoFloor : MonoBehaviour 
{
	[SerializeField]
	[Header("Grid Settings")]
	int gridWidth;
	[SerializeField]
	int gridHeight;
	[SerializeField]
	Enums.Atlases tileAtlas;
	[SerializeField]
	string tileSpriteName;
	[SerializeField]
	string defaultTileSpriteName;
	[SerializeField]
	int tileWidth;
	[SerializeField]
	int tileHeight;


	[SerializeField]
	UISprite backgroundSprite;
	[SerializeField]
	TweenColor backgroundColorTween;

	[SerializeField]
	GameObject spotlightPrefab;
	[SerializeField]
	int numSpotlights;
	public Color defaultColor;
	[SerializeField]
	Color[] colors;
	UISprite[,] mTileGrid;
	DiscoAnimation mCurrentAnimation;
	System.Action mOnTransitionOutComplete;

	float mBgAlpha;
	Color mLastBgColor;
	Spotlight[] mSpotlights;
	float mSpotlightAlpha;

	internal struct Spotlight
	{
		internal UISprite sprite;
		internal TweenCirclePosition tween;
	}


	void Start()
	{
		mTileGrid = new UISprite[gridWidth, gridHeight];

		// The background's authored alpha is kept as the target alpha for later color tweens, and
		// the sprite then starts hidden.
		mBgAlpha = backgroundSprite.alpha;
		mLastBgColor = GetRandomColor();
		backgroundSprite.color = mLastBgColor;
		backgroundSprite.alpha = 0f;

		for (int i = 0; i < gridWidth; i++)
		{
			for (int j = 0; j < gridHeight; j++)
			{
				// Tiles are spaced by their size minus one, so neighbours overlap by a pixel, and
				// the grid is centred on the origin. For example, gridWidth 3 and tileWidth 11
				// give x = -10, 0 and 10. Rows run downward from the top as j rises.
				float posX = (tileWidth - 1) * ((gridWidth - 1) * -0.5f) + i * (tileWidth - 1);
				float posY = (tileHeight - 1) * ((gridHeight - 1) * 0.5f) - j *  (tileHeight - 1);

				UISprite tile = NGUITools.AddSprite(gameObject, AtlasManager.Instance.atlases[(int)tileAtlas].referenceAtlas, defaultTileSpriteName);
				tile.MakePixelPerfect();
				tile.cachedTransform.localPosition = new Vector3(posX, posY, 0f);
				tile.color = defaultColor;
				tile.alpha = 0f;

				mTileGrid[i,j] = tile;
			}
		}

		mSpotlights = new Spotlight[numSpotlights];
		mSpotlightAlpha = spotlightPrefab.GetComponent<UISprite>().alpha;
		for (int i = 0; i < numSpotlights; i++)
		{
			mSpotlights[i] = new Spotlight();
			mSpotlights[i].tween = NGUITools.AddChild(gameObject, spotlightPrefab).GetComponent<TweenCirclePosition>();
			mSpotlights[i].tween.enabled = false;
			mSpotlights[i].sprite = mSpotlights[i].tween.GetComponent<UISprite>();
			mSpotlights[i].sprite.alpha = 0f;
		}


		DiscoAnimationData.LoadData();
	}

	public void SetTileColor(int x, int y, Color color)
	{
		// A tile set to defaultColor shows the default sprite, and any other color switches it to
		// tileSpriteName.
		mTileGrid[x,y].spriteName = (color == defaultColor) ? defaultTileSpriteName : tileSpriteName;
		mTileGrid[x, y].color = color;
	}

	/// <summary>
	/// Draws up to 21 random colors and returns the first one not in exclusions. If every draw is
	/// excluded, for example when colors holds only the excluded value, the last draw is returned
	/// anyway.
	/// </summary>
	public Color GetRandomColor(Color[] exclusions)
	{
		Color output = defaultColor;
		int count = 0;
		do
		{
			output = colors.GetRandomElement();
			if (!exclusions.Contains(output))
				return output;
		} while (count++ < 20);

		return output;
	}

	public Color GetRandomColor()
	{
		return colors.GetRandomElement();
	}

	public void Activate()
	{
		mCurrentAnimation = DiscoAnimationData.TransitionIn;
		mCurrentAnimation.RunAnimationOnGrid(this, defaultColor, OnTransitionInComplete);
		TweenAlpha.Begin(backgroundSprite.cachedGameObject, 0.3f, 1f);
		// Called directly so the first background color tween starts at once.
		OnBackgroundColorFadeComplete();
		EnableSpotlights();
	}

	public void Deactivate(System.Action onTransitionComplete = null)
	{
		// Coroutines on this object are stopped before the out transition starts.
		StopAllCoroutines();
		mCurrentAnimation = DiscoAnimationData.TransitionOut;
		mOnTransitionOutComplete = onTransitionComplete;
		mCurrentAnimation.RunAnimationOnGrid(this, new Color(0f, 0f, 0f, 0f), OnTransitionOutComplete);
		TweenAlpha.Begin(backgroundSprite.cachedGameObject, 0.3f, 0f);
		backgroundColorTween.enabled = false;
		DisableSpotlights();
	}

	/// <summary>
	/// Keeps drawing until the animation differs from the current one, so none plays twice in a
	/// row. Animations needs at least one entry other than the current one, or the loop never ends.
	/// </summary>
	void OnTransitionInComplete()
	{
		DiscoAnimation nextAnimation;
		do
		{
			nextAnimation = DiscoAnimationData.Animations.GetRandomElement();
		} while (nextAnimation == mCurrentAnimation);

		mCurrentAnimation = nextAnimation;
		mCurrentAnimation.RunAnimationOnGrid(this, GetRandomColor(), OnTransitionInComplete);
	}

	void OnTransitionOutComplete()
	{
		if (mOnTransitionOutComplete != null)
		{
			mOnTransitionOutComplete();
			// The stored callback is cleared after use, so a later out transition made without a
			// callback cannot call it again.
			mOnTransitionOutComplete = null;
		}
	}

	public void OnBackgroundColorFadeComplete()
	{
		// The new color avoids the last one where possible and takes the stored alpha. The tween
		// starts from the sprite's present color, so each fade begins where the last one ended.
		mLastBgColor = GetRandomColor(new[] { mLastBgColor });
		Color col = mLastBgColor;
		col.a = mBgAlpha;
		backgroundColorTween.from = backgroundSprite.color;
		backgroundColorTween.to = col;
		backgroundColorTween.ResetToBeginning();
		backgroundColorTween.PlayForward();
	}

	void EnableSpotlights()
	{
		// The horizontal range is half the UIRoot manual width, scaled by the current aspect ratio
		// relative to 9x16, so wider screens give wider paths. The vertical range is plus or minus
		// Screen.height.
		float rangeX = UIRoot.list[0].manualWidth * 0.5f;
		if (AspectRatio.ratio != AspectRatio.Ratio.r9x16)
			rangeX *= AspectRatio.floatValue / AspectRatio.GetFloatValue(AspectRatio.Ratio.r9x16);
		for (int i = 0; i < mSpotlights.Length; i++)
		{
			mSpotlights[i].tween.from = new Vector3(Random.Range(-rangeX, rangeX), Random.Range(-Screen.height, Screen.height), 0f);
			mSpotlights[i].tween.to = new Vector3(Random.Range(-rangeX, rangeX), Random.Range(-Screen.height, Screen.height), 0f);

			// Each spotlight randomly starts either forward from its start point or in reverse
			// from its end point.
			if (Extensions.CoinFlip())
			{
				mSpotlights[i].tween.ResetToBeginning();
				mSpotlights[i].tween.PlayForward();
			}
			else
			{
				mSpotlights[i].tween.tweenFactor = 1f;
				mSpotlights[i].tween.PlayReverse();
			}

			mSpotlights[i].sprite.color = GetRandomColor();
			mSpotlights[i].sprite.alpha = mSpotlightAlpha;
		}
	}

	void DisableSpotlights()
	{
		for (int i = 0; i < mSpotlights.Length; i++)
		{
			// Disabling the tween freezes the spotlight where it is, and alpha 0 hides it until
			// EnableSpotlights picks new paths.
			mSpotlights[i].tween.enabled = false;
			mSpotlights[i].sprite.alpha = 0f;
		}
	}
}
