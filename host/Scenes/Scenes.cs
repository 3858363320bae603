using UnityEngine;

/// <summary>
/// The builder of every scene the game loads, registered under the scene's name.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Application.RegisterLevel("splash", SplashScene.Build);
		Application.RegisterLevel("obb", ObbScene.Build);
		Application.RegisterLevel("main", MainScene.Build);
		Application.RegisterLevel("loading", LoadingScene.Build);
		Application.RegisterLevel("game", GameScene.Build);
		Application.RegisterLevel("gameover", GameOverScene.Build);
		Application.RegisterLevel("powerupselect", PowerupSelectScene.Build);
		Application.RegisterLevel("store", StoreScene.Build);
	}
}
