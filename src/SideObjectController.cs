/*
 * Pooled decoration sprite. It turns transparent when pooled and shows a randomly chosen sprite
 * name on leaving the pool.
 */
using UnityEngine;

public class SideObjectController : PoolableItem {

	[SerializeField, SpriteName]
	string[] randomSprites;

	UISprite mSprite;

	public override void Init() {
		mSprite = GetComponent<UISprite>();
	}

	public override void OnEnterPool() {
		base.OnEnterPool();
		mSprite.alpha = 0f;
	}

	public override void OnLeavePool() {
		base.OnLeavePool();
		mSprite.alpha = 1f;
		mSprite.spriteName = randomSprites.GetRandomElement();
	}
}
