/*
 * Loads NGUI atlases and fonts at one of three quality tiers chosen from the screen size and swaps
 * them in by making them the replacement of reference atlases and fonts set in the inspector.
 * Instance creates an object on demand; Awake keeps only the first, normalises the directory paths
 * and keeps it across scene loads. The replacement doubles as a cache, so asking again for the
 * same tier skips the load, while the unload methods clear replacements and free their textures.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AtlasManager : MonoBehaviour 
{
	#region Classes
	[Serializable]
	public class AtlasInfo 
	{
		public UIAtlas	referenceAtlas;
		public string	SDAtlasName;
		public string	HDAtlasName;
		public string	SHDAtlasName;
	}

	[Serializable]
	public class FontInfo 
	{
		public UIFont	referenceFont;
		public string	SDFontName;
		public string	HDFontName;
		public string	SHDFontName;
	}

	[Serializable]
	public class AtlasDirectories 
	{
		public string		SD = "SD/Atlases/";
		public string		HD = "HD/Atlases/";
		public string		SHD = "SHD/Atlases/";
	}

	[Serializable]
	public class FontDirectories 
	{
		public string		SD = "SD/Fonts/";
		public string		HD = "HD/Fonts/";
		public string		SHD = "SHD/Fonts/";
	}
	#endregion


	static AtlasManager	_instance;

	[Header("Directories (Relative to Assets/Resources/)")]
	public AtlasDirectories	atlasDirectories;
	public FontDirectories	fontDirectories;

	[Header("Atlas Info")]
	public RequiredAtlases	sceneAtlasList;
	/// <summary>
	/// Indexed by the integer value of Enums.Atlases, and fonts by Enums.Fonts, so entry order must
	/// match enum order.
	/// </summary>
	public List<AtlasInfo>	atlases;
	public List<FontInfo>	fonts;

	/// <summary>
	/// With these values a screen counts as SD unless a side reaches 99999 pixels; both are public
	/// static and can be changed.
	/// </summary>
	public static int HDResolutionCutOff = 99999;
	public static int SHDResolutionCutOff = 99999;


	public static AtlasManager 			Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GameObject("AtlasManager").AddComponent<AtlasManager>();
			}
			return _instance;
		}
	}

	public static bool						IsSD
	{
		get{return !(AtlasManager.IsSHD || AtlasManager.IsHD);}
	}

	/// <summary>
	/// SHD wins when either side reaches its cutoff; below that, HD needs either side at the HD
	/// cutoff. With cutoffs of 1024 and 2048, a 1280 by 800 screen is HD and 2560 by 1440 is SHD.
	/// </summary>
	public static bool						IsHD
	{
		get{return !(AtlasManager.IsSHD) && (Screen.width >= HDResolutionCutOff || Screen.height >= HDResolutionCutOff);}
	}

	public static bool						IsSHD
	{
		get{return !(Screen.width < SHDResolutionCutOff && Screen.height < SHDResolutionCutOff);}
	}
	#region Unity
	void Awake()
	{
		// A later copy destroys its own GameObject and returns before touching paths or
		// persistence.
		if(_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		AppendSlash(ref atlasDirectories.SD);
		AppendSlash(ref atlasDirectories.HD);
		AppendSlash(ref atlasDirectories.SHD);
		AppendSlash(ref fontDirectories.SD);
		AppendSlash(ref fontDirectories.HD);
		AppendSlash(ref fontDirectories.SHD);
		
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Appends a slash to the atlas directory path if one doesn't exist
	/// </summary>
	private void AppendSlash(ref string s)
	{
		// Indexes the last character directly, so the path must be non-empty.
		if(s[s.Length-1] != '/') s = s + "/";
	}
	#endregion
	#region Atlas Management
	/// <summary>
	/// force picks a tier outright, and any forced value other than SHD or HD falls to SD;
	/// otherwise the screen tier decides. A replacement whose name equals the wanted tier's name is
	/// returned without loading; otherwise the prefab's UIAtlas is loaded and stored as the
	/// replacement.
	/// </summary>
	public UIAtlas LoadAtlas(Enums.Atlases p_atlas, Enums.AssetQuality? force = null)
	{
		if(atlases == null) return null;

		AtlasInfo	info = atlases[(int)p_atlas];
		UIAtlas		returnAtlas = null;

		if((!force.HasValue && AtlasManager.IsSHD) || (force.HasValue && force.Value == Enums.AssetQuality.SHD))
		{
			if(info.referenceAtlas.replacement != null && info.referenceAtlas.replacement.name.Equals(info.SHDAtlasName)) return info.referenceAtlas.replacement;

			returnAtlas = (Resources.Load(atlasDirectories.SHD + info.SHDAtlasName) as GameObject).GetComponent<UIAtlas>();
		}
		else if(!force.HasValue && AtlasManager.IsHD || (force.HasValue && force.Value == Enums.AssetQuality.HD))
		{
			if(info.referenceAtlas.replacement != null && info.referenceAtlas.replacement.name.Equals(info.HDAtlasName)) return info.referenceAtlas.replacement;

			returnAtlas = (Resources.Load(atlasDirectories.HD + info.HDAtlasName) as GameObject).GetComponent<UIAtlas>();
		}
		else
		{
			if(info.referenceAtlas.replacement != null && info.referenceAtlas.replacement.name.Equals(info.SDAtlasName)) return info.referenceAtlas.replacement;

			returnAtlas = (Resources.Load(atlasDirectories.SD + info.SDAtlasName) as GameObject).GetComponent<UIAtlas>();
		}

		info.referenceAtlas.replacement = returnAtlas;

		return info.referenceAtlas.replacement;
	}

	/// <summary>
	/// Clearing the replacement makes the next LoadAtlas load again.
	/// </summary>
	public void UnloadAtlas(Enums.Atlases p_atlas)
	{
		UIAtlas reference = atlases[(int)p_atlas].referenceAtlas;

		if(reference == null || reference.replacement == null)return;

		if(reference.replacement.texture != null)
		{
			Resources.UnloadAsset(reference.replacement.texture);
		}

		reference.replacement = null;
	}

	public void UnloadAll(Enums.Atlases[] exclude = null)
	{
		var values = (Enums.Atlases[])Enum.GetValues(typeof(Enums.Atlases));

		foreach(var val in values)
		{
			var atlas = val;
			if(exclude != null && Array.Exists(exclude, element => element == atlas)) continue;
			UnloadAtlas(atlas);
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Yields on the UnloadUnusedAssets operation so onComplete runs only after that sweep
	/// finishes; run it with StartCoroutine.
	/// </summary>
	public IEnumerator UnloadAllAsync(Enums.Atlases[] exclude = null, Action onComplete = null)
	{
		var values = (Enums.Atlases[])Enum.GetValues(typeof(Enums.Atlases));

		foreach(var val in values)
		{
			var atlas = val;
			if(exclude != null && Array.Exists(exclude, element => element == atlas)) continue;
			UnloadAtlas(atlas);
		}

		var unload = Resources.UnloadUnusedAssets();

		yield return unload;

		if(onComplete != null) onComplete.Invoke();
	}
	#endregion
	#region Font Management
	/// <summary>
	/// Same tier choice and replacement caching as LoadAtlas, applied to UIFont prefabs.
	/// </summary>
	public UIFont LoadFont(Enums.Fonts p_font, Enums.AssetQuality? force = null)
	{
		if(fonts == null) return null;
		
		FontInfo	info = fonts[(int)p_font];
		UIFont		returnFont = null;
		
		if((!force.HasValue && AtlasManager.IsSHD) || (force.HasValue && force.Value == Enums.AssetQuality.SHD))
		{
			if(info.referenceFont.replacement != null && info.referenceFont.replacement.name.Equals(info.SHDFontName)) return info.referenceFont.replacement;
			
			returnFont = (Resources.Load(fontDirectories.SHD + info.SHDFontName) as GameObject).GetComponent<UIFont>();
		}
		else if(!force.HasValue && AtlasManager.IsHD || (force.HasValue && force.Value == Enums.AssetQuality.HD))
		{
			if(info.referenceFont.replacement != null && info.referenceFont.replacement.name.Equals(info.HDFontName)) return info.referenceFont.replacement;
			
			returnFont = (Resources.Load(fontDirectories.HD + info.HDFontName) as GameObject).GetComponent<UIFont>();
		}
		else
		{
			if(info.referenceFont.replacement != null && info.referenceFont.replacement.name.Equals(info.SDFontName)) return info.referenceFont.replacement;
			
			returnFont = (Resources.Load(fontDirectories.SD + info.SDFontName) as GameObject).GetComponent<UIFont>();
		}
		
		info.referenceFont.replacement = returnFont;
		
		return info.referenceFont.replacement;
	}

	#endregion
}
