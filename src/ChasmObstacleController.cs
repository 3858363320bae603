/*
 * An animated obstacle that adds its bridge collider to the scene's MarimbaWatcher while it is out
 * of the pool and removes it when it returns.
 */
using UnityEngine;

public class ChasmObstacleController : AnimatedObstacleController {
	[SerializeField]
	private Collider2D bridgeCollider;

	private MarimbaWatcher mWatcher;

	public override void Init() {
		base.Init();

		mWatcher = FindObjectOfType<MarimbaWatcher>();
	}

	public override void OnEnterPool() {
		mWatcher.watchedColliders.Remove(bridgeCollider);
		base.OnEnterPool();
	}

	public override void OnLeavePool() {
		base.OnLeavePool();
		mWatcher.watchedColliders.Add(bridgeCollider);
	}
}
