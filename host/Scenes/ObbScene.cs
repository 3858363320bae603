using UnityEngine;

/// <summary>
/// The first scene of the Android expansion build: it goes on to the main scene through the game
/// manager's fading load.
/// </summary>
public static class ObbScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		Assets.GameManager();
		OBBLoadingManager loader = Stage.Child(root, "OBBLoadingManager").AddComponent<OBBLoadingManager>();
		loader.displayLabel = Stage.Label(root, "Status", "", 0f, 0f);
	}
}
