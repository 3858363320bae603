/*
 * Boots the splash scene and the expansion build's "obb" scene from a fresh start. It checks that
 * each reaches the main menu, with localization, data tables, tile set, ads call and atlases set
 * up along the way.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void TheSplashPlaysItsLogoThenBootsTheGameIntoTheMainMenu()
	{
		Fresh.Start();
		GameHost host = new GameHost();
		host.Boot("splash");
		UISpriteAnimation logo = GameObject.Find("Logo").GetComponent<UISpriteAnimation>();
		// Half a second in, the logo animates and the menu music has not started yet.
		host.Wait(0.5f);
		Assert.True(logo.isPlaying);
		Assert.False(AudioClipManager.Instance.GetMusic(Assets.MenuMusic.referenceName).isPlaying);

		// Three more seconds take the splash over to the "main" scene.
		host.Wait(3f);

		Assert.Equal("main", Application.loadedLevelName);
		Assert.True(AudioClipManager.Instance.GetMusic(Assets.MenuMusic.referenceName).isPlaying);
		Assert.Equal("English", Localization.language);
		Assert.NotEmpty(CharacterData.Characters);
		Assert.NotEmpty(PowerupData.Powerups);
		Assert.NotEmpty(StoreData.Goats);
		Assert.NotEmpty(PrizeData.Prizes);
		Assert.Equal("AlaskaTileSet", GameManager.Instance.fieldSettings.tileSet.name);
		Assert.Contains("prepareBillboard:app_start", Upsight.calls);
		// After the splash the splash atlas has no replacement, while the prelim atlas has one.
		Assert.Null(AtlasManager.Instance.atlases[(int)Enums.Atlases.Splash_Screen].referenceAtlas.replacement);
		Assert.NotNull(AtlasManager.Instance.atlases[(int)Enums.Atlases.Prelim].referenceAtlas.replacement);
		Assert.Contains("PlayButton [btn_play]", host.Show());
	}

	[Fact]
	public void TheExpansionBuildReachesTheMenuThroughTheLoadingScene()
	{
		Fresh.Start();
		GameHost host = new GameHost();
		host.Boot("obb");
		// Early on, the loading scene shows its panel clone.
		host.Wait(0.2f);
		Assert.NotNull(GameObject.Find("loadingPanel(Clone)"));

		host.Wait(2f);

		Assert.Equal("main", Application.loadedLevelName);
		// The panel is gone once "main" has loaded.
		Assert.Null(GameObject.Find("loadingPanel(Clone)"));
		Assert.Contains("StoreButton [btn_store]", host.Show());
	}
}
