using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's assets as the host builds them in code, in place of the project's asset files:
/// sound clips, settings, the atlas and font prefabs that Resources hands out, and the manager
/// objects that the scenes hold. Art is a blank placeholder. Prefabs live until Engine.Reset,
/// after which the next scene builds them again.
/// </summary>
public static partial class Assets
{
	/// <summary>
	/// The start of the names of the title music clips, as the game's code names them.
	/// </summary>
	public const string Title = "Nasty Goat";

	private static readonly Dictionary<string, ExtendedAudioClip> mClips = new Dictionary<string, ExtendedAudioClip>();
	private static GameObject mLoadingPrefab;
	private static FieldSettings mFieldSettings;
	private static CharacterTouchSettings mTouchSettings;
	private static PowerupSettings mPowerupSettings;
	private static RequiredAtlases mSceneAtlases;
	private static List<AtlasManager.AtlasInfo> mAtlases;
	private static List<AtlasManager.FontInfo> mFonts;

	/// <summary>
	/// The clip with that reference name, made once with a blank sound of the given length.
	/// </summary>
	public static ExtendedAudioClip Clip(string name, float seconds = 1f, bool looping = false)
	{
		ExtendedAudioClip clip;
		if (!mClips.TryGetValue(name, out clip))
		{
			clip = new ExtendedAudioClip();
			clip.clip = AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
			clip.referenceName = name;
			clip.looping = looping;
			mClips[name] = clip;
		}
		return clip;
	}

	/// <summary>
	/// Clips for each name.
	/// </summary>
	public static ExtendedAudioClip[] Clips(params string[] names)
	{
		return Array.ConvertAll(names, name => Clip(name));
	}

	/// <summary>
	/// A prefab root; build its parts under it before adding their components.
	/// </summary>
	public static GameObject Prefab(string name)
	{
		GameObject prefab = GameObject.CreatePrefab(name);
		prefab.layer = Stage.UILayer;
		return prefab;
	}

	/// <summary>
	/// Makes the shared assets again when Engine.Reset has destroyed the last ones.
	/// </summary>
	private static void EnsureBuilt()
	{
		if (mLoadingPrefab != null)
		{
			return;
		}
		mClips.Clear();

		// FinalScoreDisplay finds the fader by this name.
		mLoadingPrefab = Prefab("loadingPanel");
		UIPanel fader = mLoadingPrefab.AddComponent<UIPanel>();
		fader.alpha = 0f;
		fader.depth = 100;
		Stage.Sprite(mLoadingPrefab, "Black", "loading_black", 0f, 0f, 1080, 1920);

		mFieldSettings = ScriptableObject.CreateInstance<FieldSettings>();
		mTouchSettings = ScriptableObject.CreateInstance<CharacterTouchSettings>();
		mPowerupSettings = ScriptableObject.CreateInstance<PowerupSettings>();
		BuildAtlases();
		BuildRoundAssets();
	}

	/// <summary>
	/// One reference atlas per Enums.Atlases value and one reference font per Enums.Fonts value,
	/// with the SD prefabs that AtlasManager loads for them registered in Resources.
	/// </summary>
	private static void BuildAtlases()
	{
		mAtlases = new List<AtlasManager.AtlasInfo>();
		foreach (Enums.Atlases atlas in Enum.GetValues(typeof(Enums.Atlases)))
		{
			AtlasManager.AtlasInfo info = new AtlasManager.AtlasInfo();
			info.referenceAtlas = Prefab(atlas + "Reference").AddComponent<UIAtlas>();
			info.SDAtlasName = info.HDAtlasName = info.SHDAtlasName = atlas.ToString();
			UIAtlas loaded = Prefab(atlas.ToString()).AddComponent<UIAtlas>();
			loaded.texture = Resources.Load<Texture2D>("SD/Atlases/" + atlas + "Texture");
			Resources.Register("SD/Atlases/" + atlas, loaded.gameObject);
			mAtlases.Add(info);
		}
		mFonts = new List<AtlasManager.FontInfo>();
		foreach (Enums.Fonts font in Enum.GetValues(typeof(Enums.Fonts)))
		{
			AtlasManager.FontInfo info = new AtlasManager.FontInfo();
			info.referenceFont = Prefab(font + "FontReference").AddComponent<UIFont>();
			info.SDFontName = info.HDFontName = info.SHDFontName = font.ToString();
			Resources.Register("SD/Fonts/" + font, Prefab(font.ToString()).AddComponent<UIFont>().gameObject);
			mFonts.Add(info);
		}
		mSceneAtlases = ScriptableObject.CreateInstance<RequiredAtlases>();
		SceneAtlases("splash", Enums.Atlases.Splash_Screen, Enums.Atlases.Prelim);
		SceneAtlases("main", Enums.Atlases.Prelim, Enums.Atlases.Goats1MainScreen, Enums.Atlases.Wearables);
		SceneAtlases("loading", Enums.Atlases.Prelim);
		SceneAtlases("game", Enums.Atlases.Prelim, Enums.Atlases.Ingame1, Enums.Atlases.Goats1, Enums.Atlases.Wearables, Enums.Atlases.Environment_Animation);
		SceneAtlases("gameover", Enums.Atlases.Prelim, Enums.Atlases.Goats1MainScreen, Enums.Atlases.Wearables);
		SceneAtlases("powerupselect", Enums.Atlases.Prelim);
		SceneAtlases("store", Enums.Atlases.Prelim, Enums.Atlases.Goats1MainScreen, Enums.Atlases.Wearables);
	}

	private static void SceneAtlases(string scene, params Enums.Atlases[] atlases)
	{
		RequiredAtlases.SceneAtlases entry = new RequiredAtlases.SceneAtlases();
		entry.scene = scene;
		entry.atlases = atlases;
		mSceneAtlases.scenes.Add(entry);
	}

	/// <summary>
	/// The atlas manager, as the first scene object every scene holds; a second one destroys
	/// itself and the first lives on.
	/// </summary>
	public static AtlasManager AtlasManager()
	{
		EnsureBuilt();
		AtlasManager manager = Stage.Child(null, "AtlasManager").AddComponent<AtlasManager>();
		manager.atlasDirectories = new AtlasManager.AtlasDirectories();
		manager.fontDirectories = new AtlasManager.FontDirectories();
		manager.sceneAtlasList = mSceneAtlases;
		manager.atlases = mAtlases;
		manager.fonts = mFonts;
		return manager;
	}

	/// <summary>
	/// The game manager with its clips and settings and the announcer, after the atlas manager, as
	/// the scenes after the splash hold them; a second one destroys itself and the first lives on.
	/// </summary>
	public static GameManager GameManager()
	{
		AtlasManager();
		GameObject managers = Stage.Child(null, "GameManager");
		GameManager manager = managers.AddComponent<GameManager>();
		// The announcer lives on with the game manager, so a line playing through a scene load
		// still ends.
		managers.AddComponent<Announcer>();
		manager.loadingPrefab = mLoadingPrefab;
		manager.buttonClickSound = Clip("nggs_buttonclickv1", 0.5f);
		manager.gameOverSound = Clip("nggs_gameoverv1", 2f);
		manager.lightningSound = Clip("nggs_lightningv1");
		manager.chainBreakSound = Clip("nggs_chainbreakv1");
		manager.vacuumLoopSound = Clip("nggs_vacuumloopv1", 2f, true);
		manager.hoverLoopSound = Clip("nggs_hoverloopv1", 2f, true);
		manager.whooshSound = Clip("whoosh", 0.5f);
		manager.environmentHazardTundra = Clip("nggs_hazard_tundrav1");
		manager.environmentHazardJurassic = Clip("nggs_hazard_jurassicv1");
		manager.environmentHazardPit = Clip("nggs_hazard_pitv1");
		manager.environmentHazardMoon = Clip("nggs_hazard_moonv1");
		manager.environmentHazardTokyo = Clip("nggs_hazard_tokyov1");
		manager.discoLoops = new ExtendedAudioClip[] { Clip("nggs_discoloop1v1", 4f, true), Clip("nggs_discoloop2v1", 4f, true) };
		manager.fieldSettings = mFieldSettings;
		manager.touchSettings = mTouchSettings;
		manager.powerupSettings = mPowerupSettings;
		return manager;
	}

	/// <summary>
	/// The loader of the scene's atlases and fonts (blank placeholders from SD/...).
	/// </summary>
	public static AssetLoader AssetLoader()
	{
		AssetLoader loader = Stage.Child(null, "AssetLoader").AddComponent<AssetLoader>();
		loader.fonts = (Enums.Fonts[])Enum.GetValues(typeof(Enums.Fonts));
		loader.backgrounds = new AssetLoader.Background[0];
		return loader;
	}

	/// <summary>
	/// The menu music, kept playing from the splash through the menus.
	/// </summary>
	public static ExtendedAudioClip MenuMusic
	{
		get
		{
			return Clip(Title + "s alt version v1", 30f, true);
		}
	}

	/// <summary>
	/// The stinger that plays on the way into the power-up select screen and the store.
	/// </summary>
	public static ExtendedAudioClip SplashStinger
	{
		get
		{
			return Clip(Title + " splash stingerv1", 2f);
		}
	}
}
