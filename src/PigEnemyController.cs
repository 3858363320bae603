/*
 * Charger enemy that also bobs. The bobbing starts after the charger leaves the pool and stops
 * before it goes back in.
 */
using UnityEngine;

[RequireComponent( typeof( BobbingAnimationController ) )]
public class PigEnemyController : ChargerEnemyController
{
	private BobbingAnimationController mAnim;

	public override void Init()
	{
		base.Init();
		mAnim = GetComponent<BobbingAnimationController>();
		mAnim.Init();
	}

	public override void OnEnterPool()
	{
		mAnim.OnEnterPool();
		base.OnEnterPool();
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();
		mAnim.OnLeavePool();
	}
}
