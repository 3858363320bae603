/*
 * Creates fading afterimages of a set of source sprites. While it plays, every spawnDelay seconds
 * the next layer in a ring of layerCount layers copies the sources' atlas, sprite, color, size and
 * transform. That layer then fades from maximumAlpha toward minimumAlpha over layerCount steps,
 * dropping one depth per step, before being hidden. Copies are parented to the SegmentScroller's
 * transform rather than to the sources, so they do not follow the sources once placed. Layers
 * reuse their sprites on later cycles.
 */
using UnityEngine;
using System.Collections;

internal struct OnionSkinLayer
{
	internal UISprite[] sprites;
	float[] initialAlphas;


	internal void CopyFromSourceSprites(UISprite[] sources, Transform parent)
	{
		// Arrays are rebuilt only when missing or when the source count has changed. Otherwise
		// existing sprites are re-parented and retargeted.
		if (sprites == null || sprites.Length != sources.Length)
		{
			sprites = new UISprite[sources.Length];
			initialAlphas = new float[sources.Length];
		}

		for (int i = 0; i < sources.Length; i++)
		{
			UISprite source = sources[i];
			UISprite sprite;
			if (sprites[i] == null)
				sprite = sprites[i] = NGUITools.AddSprite(parent.gameObject, source.atlas, source.spriteName, source.depth + 50);
			else
			{
				sprite = sprites[i];
				sprite.transform.parent = parent;
				NGUITools.MarkParentAsChanged(sprite.cachedGameObject);
				sprite.atlas = source.atlas;
				sprite.spriteName = source.spriteName;
				sprite.depth = source.depth + 50;
			}

			sprite.color = source.color;
			// The source's alpha becomes the base that SetAlpha scales. An invisible source stores
			// 0, so its copy stays hidden.
			initialAlphas[i] = (source.isVisible ? source.alpha : 0f);

			sprite.width = source.width;
			sprite.height = source.height;

			sprite.cachedTransform.position = source.cachedTransform.position;
			sprite.cachedTransform.rotation = source.cachedTransform.rotation;
			sprite.cachedTransform.localScale = source.cachedTransform.localScale;
		}
	}

	internal void IncrementDepth(int increment)
	{
		for (int i = 0; i < sprites.Length; i++)
			sprites[i].depth += increment;
	}

	internal void SetAlpha(float alpha)
	{
		// A layer that has never been filled has no sprites, so it is skipped.
		if (sprites == null)
			return;

		for (int i = 0; i < sprites.Length; i++)
			sprites[i].alpha = initialAlphas[i] * alpha;
	}

	internal void SetEnabled(bool enabled)
	{
		for (int i = 0; i < sprites.Length; i++)
			sprites[i].enabled = enabled;
	}
}

public class OnionSkinEffectController : FlashableEffectController 
{
	public UISprite[] sourceSprites;
	public int layerCount;
	public float spawnDelay;
	public float minimumAlpha;
	public float maximumAlpha;

	OnionSkinLayer[] mLayers;
	Coroutine mUpdateRoutine;
	int mCurrentIndex;

	SegmentScroller mScroller;


	void Start()
	{
		mLayers = new OnionSkinLayer[layerCount];
		mScroller = FindObjectOfType<SegmentScroller>();
		for (int i = 0; i < mLayers.Length; i++)
		{
			// No layer has been filled yet at this point, so these calls return at once.
			mLayers[i].SetAlpha(0f);
		}
	}

	IEnumerator UpdateEffect()
	{
		Transform parent = mScroller.transform;

		while (true)
		{
			mLayers[mCurrentIndex].CopyFromSourceSprites(sourceSprites, parent);
			// OnionSkinLayer is a struct passed by value, but its arrays are shared, so the fade
			// acts on the same sprites. The fade runs on the first source sprite's coroutine host,
			// so StopEffects does not cut short fades already under way.
			sourceSprites[0].StartCoroutine(UpdateLayer(mLayers[mCurrentIndex++]));
			if (mCurrentIndex == mLayers.Length)
				mCurrentIndex = 0;
			yield return new WaitForSeconds(spawnDelay);
		}
	}

	IEnumerator UpdateLayer(OnionSkinLayer layer)
	{
		// Step i sets alpha to Lerp(min, max, 1 - i/(layerCount-1)). With layerCount 3 this gives
		// max, the midpoint and then min, followed by 0. layerCount must be at least 2.
		float countInverse = 1f / (layerCount - 1);
		for (int i = 0; i < layerCount; i++)
		{
			layer.SetAlpha(Mathf.Lerp(minimumAlpha, maximumAlpha, 1f - (i * countInverse)));
			layer.IncrementDepth(-1);
			yield return new WaitForSeconds(spawnDelay);
		}

		layer.SetAlpha(0f);
	}

	public override void PlayEffects()
	{
		mCurrentIndex = 0;
		mUpdateRoutine = StartCoroutine(UpdateEffect());
	}

	public override void StopEffects()
	{
		if (mUpdateRoutine != null)
			StopCoroutine(mUpdateRoutine);

		mUpdateRoutine = null;
	}

	public override void SetRenderersEnabled(bool enabled)
	{
		for (int i = 0; i < mLayers.Length; i++)
			mLayers[i].SetEnabled(enabled);
	}
}
