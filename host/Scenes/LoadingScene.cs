using UnityEngine;

/// <summary>
/// The scene every load passes through while the fader covers the screen.
/// </summary>
public static class LoadingScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		Stage.Label(root, "Loading", "...", 0f, 0f);
	}
}
