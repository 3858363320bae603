using UnityEngine;

/// <summary>
/// The "store" scene.
/// </summary>
public static class StoreScene
{
	public static void Build()
	{
		Stage.Root();
		Assets.GameManager();
	}
}
