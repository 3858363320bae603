using UnityEngine;

/// <summary>
/// The "powerupselect" scene.
/// </summary>
public static class PowerupSelectScene
{
	public static void Build()
	{
		Stage.Root();
		Assets.GameManager();
	}
}
