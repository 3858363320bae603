using UnityEngine;

/// <summary>
/// The first scene: the logo animation, then the menu music and the main scene.
/// </summary>
public static class SplashScene
{
	public static void Build()
	{
		GameObject root = Stage.Root();
		Assets.AtlasManager();
		Assets.AssetLoader();
		Stage.Child(null, "Upsight").AddComponent<UpsightInit>();

		AudioLoader audio = Stage.Child(null, "Audio").AddComponent<AudioLoader>();
		Stage.Set(audio, "music", new ExtendedAudioClip[] { Assets.MenuMusic });
		Stage.Set(audio, "soundEffects", new ExtendedAudioClip[0]);

		// The logo shows nothing until the splash turns it on; the last of its 55 frames stays.
		UISprite logo = Stage.Sprite(root, "Logo", "splash_logo_001", 0f, 0f, 800, 800);
		logo.enabled = false;
		UISpriteAnimation animation = logo.gameObject.AddComponent<UISpriteAnimation>();
		animation.namePrefix = "splash_logo_";
		animation.framesPerSecond = 30;
		animation.loop = false;
		animation.frameCount = 55;
		animation.enabled = false;

		SplashScreen splash = Stage.Child(root, "SplashScreen").AddComponent<SplashScreen>();
		Stage.Set(splash, "logoSprite", logo);
		Stage.Set(splash, "spriteAnimation", animation);
	}
}
