using UnityEngine;

/// <summary>
/// Allows tile segments to randomly choose which sprite gets activated.
/// Pulls members from the object pool.
/// </summary>
public class TileDetailController : PoolableItem
{
	public UISprite[] sprites;

	public override void Init()
	{
	}

	/// <summary>
	/// Hidden and transparent while pooled; OnLeavePool shows all sprites again at full alpha.
	/// </summary>
	public override void OnEnterPool()
	{
		base.OnEnterPool();

		for (int i = 0; i < sprites.Length; ++i)
		{
			sprites[i].alpha = 0f;
			sprites[i].enabled = false;
		}
	}

	public override void OnLeavePool()
	{
		base.OnLeavePool();

		for (int i = 0; i < sprites.Length; ++i)
		{
			sprites[i].alpha = 1f;
			sprites[i].enabled = true;
		}
	}
}
