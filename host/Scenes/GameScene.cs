using UnityEngine;

/// <summary>
/// The "game" scene.
/// </summary>
public static class GameScene
{
	public static void Build()
	{
		Stage.Root();
		Assets.GameManager();
	}
}
