/*
 * A poolable decoration sprite that is hidden when it enters the pool and shown when it leaves.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class ClutterController : PoolableItem 
{
	private UISprite mSprite;
	 
	public override void Init()
	{
		mSprite = GetComponent<UISprite>();
	}
	
	public override void OnEnterPool()
	{
		base.OnEnterPool();
		
		mSprite.alpha = 0;
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		mSprite.alpha = 1;
	}
}
