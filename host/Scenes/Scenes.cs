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
		Application.RegisterLevel("game", Managed);
		Application.RegisterLevel("gameover", Managed);
		Application.RegisterLevel("powerupselect", Managed);
		Application.RegisterLevel("store", Managed);
	}

	/// <summary>
	/// A scene with only its UI root and the managers.
	/// </summary>
	private static void Managed()
	{
		Stage.Root();
		Assets.GameManager();
	}
}
