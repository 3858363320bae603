using UnityEngine;

/// <summary>
/// The "gameover" scene.
/// </summary>
public static class GameOverScene
{
	public static void Build()
	{
		Stage.Root();
		Assets.GameManager();
	}
}
