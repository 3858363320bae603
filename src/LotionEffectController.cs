/*
 * A lotion hazard that, once activated, plays its tweens and checks each frame whether it overlaps
 * the farmer's collider. On the first hit it disables the farmer's collider, stops him with zero
 * speed multipliers, shows a shocked animation and taunt, and carries him at a fixed offset. When
 * the lotion falls below y = -1, it removes those multipliers and knocks the farmer back,
 * re-enabling his collider afterwards. It then hides itself. Game over disables the component,
 * which also turns its collider off.
 */
using UnityEngine;

public class LotionEffectController : MonoBehaviour 
{
	[SerializeField]
	UITweener[] tweens;
	[SerializeField]
	Collider2D collider;

	UISprite mSprite;
	bool mColliderActive;

	FarmerController mFarmer;
	Collider2D mFarmerCollider;
	bool mFarmerHit;
	Vector3 mHitOffset;


	void Start()
	{
		// The component starts disabled. Activate enables it, and OnEnable then turns the collider
		// on and registers the game-over listener.
		enabled = false;
		mSprite = GetComponent<UISprite>();
		mSprite.alpha = 0f;
		mFarmer = FindObjectOfType<FarmerController>();
		mFarmerCollider = mFarmer.GetComponent<Collider2D>();
	}

	void OnEnable()
	{
		collider.enabled = true;
		mColliderActive = true;
		Messenger.AddListener("onGameOver", OnGameOver);
	}

	void OnDisable()
	{
		collider.enabled = false;
		mColliderActive = false;
		Messenger.RemoveListener("onGameOver", OnGameOver);
	}

	void OnGameOver()
	{
		enabled = false;
	}

	public void Activate()
	{
		mSprite.alpha = 1f;
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
		enabled = true;
	}

	void Update()
	{
		if (mColliderActive)
		{
			if (collider.bounds.Intersects(mFarmerCollider.bounds))
			{
				mFarmer.collider.enabled = false;
				// One zero is added per axis here and one is removed per axis when the lotion
				// falls, so List.Remove takes out exactly one matching entry.
				mFarmer.speedMultipliersX.multipliers.Add(0f);
				mFarmer.speedMultipliersY.multipliers.Add(0f);
				mFarmer.StopPopUpAnimation();
				mFarmer.StopBadItemSpeedUp();
				mFarmer.SetAnimationShocked();
				mFarmerHit = true;
				// The offset is captured once so the farmer keeps his position relative to the
				// lotion while it moves.
				mHitOffset = mFarmer.transform.position - transform.position;
				mFarmer.LotionTaunt();
				mColliderActive = false;
			}
		}

		if (mFarmerHit)
			mFarmer.transform.position = transform.position + mHitOffset;

		if (transform.position.y < -1f)
		{
			if (mFarmerHit)
			{
				mFarmer.speedMultipliersX.multipliers.Remove(0f);
				mFarmer.speedMultipliersY.multipliers.Remove(0f);
				mFarmer.KnockbackFully(() => mFarmer.collider.enabled = true, true);
				mFarmerHit = false;
			}
			mSprite.alpha = 0f;
			enabled = false;
		}
	}
}
