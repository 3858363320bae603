/*
 * Prepares a scene's UI art on Awake: every atlas the scene list requires for the current level
 * and each listed font go through AtlasManager, and each background texture is loaded from the
 * Resources folder of the current quality tier and set on its UITexture.
 */
using UnityEngine;

public class AssetLoader : MonoBehaviour
{
	[System.Serializable]
	public class Background
	{
		public UITexture	target;
		public string		textureName;
		[HideInInspector]
		public Texture2D	cachedTexture;
	}

	public Enums.Fonts[]	fonts;
	public Background[]		backgrounds;

	void Awake()
	{
		Enums.Atlases[] requiredAtlases = AtlasManager.Instance.sceneAtlasList.GetRequiredAtlases(Application.loadedLevelName);

		foreach(var atlas in requiredAtlases)
		{
			AtlasManager.Instance.LoadAtlas(atlas);
		}

		foreach(var font in fonts)
		{
			AtlasManager.Instance.LoadFont(font);
		}

		string	qualityFolder;

		if(AtlasManager.IsSHD)
		{
			qualityFolder = "SHD/Backgrounds/";
		}
		else if(AtlasManager.IsHD)
		{
			qualityFolder = "HD/Backgrounds/";
		}
		else
		{
			qualityFolder = "SD/Backgrounds/";
		}

		foreach(var back in backgrounds)
		{
			// Cached so OnDestroy can unload exactly the texture loaded here.
			back.cachedTexture = Resources.Load<Texture2D>(qualityFolder + back.textureName);
			back.target.mainTexture = back.cachedTexture;
		}
	}

	void OnDestroy()
	{
		foreach(var back in backgrounds)
		{
			Resources.UnloadAsset(back.cachedTexture);
			back.cachedTexture = null;
		}
	}
}
