// Part of a plain stand-in of the Unity engine: Application (levels, paths, language, quitting).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>The languages Unity reports as the system language.</summary>
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
		English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
		Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
		Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}

	/// <summary>
	/// The running player. Levels are scene builders the host registers (Not Unity's: RegisterLevel,
	/// quitRequested, and setters of the paths and the language).
	/// </summary>
	public static class Application
	{
		internal static readonly List<KeyValuePair<string, Action>> sLevels = new List<KeyValuePair<string, Action>>();
		internal static int sLoadedLevel = -1;

		static string sPersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer");

		/// <summary>Where saved data lives; as in Unity, the folder exists when it is read.</summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(sPersistentDataPath);
				return sPersistentDataPath;
			}
			set { sPersistentDataPath = value; }
		}

		public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static SystemLanguage systemLanguage = LanguageOf(System.Globalization.CultureInfo.CurrentUICulture);
		public static int targetFrameRate = -1;

		/// <summary>Set by Quit().</summary>
		public static bool quitRequested { get; private set; }

		/// <summary>Registers a scene builder; a level's index is its place in registration order.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			sLevels.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>Loads the level at the next Engine.Step.</summary>
		public static void LoadLevel(string name)
		{
			LoadLevelAsync(name);
		}

		/// <summary>Loads the level at the next Engine.Step; the operation is done after the load.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			int index = sLevels.FindIndex(l => l.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			Engine.QueueLoad(index, op);
			return op;
		}

		public static string loadedLevelName
		{
			get { return sLoadedLevel < 0 ? "" : sLevels[sLoadedLevel].Key; }
		}

		public static int loadedLevel
		{
			get { return sLoadedLevel; }
		}

		/// <summary>Sets quitRequested and ends the player (Engine.Quit), at the end of the frame if one is running.</summary>
		public static void Quit()
		{
			quitRequested = true;
			Engine.Quit();
		}

		/// <summary>The language of a culture's English name ("Chinese (Simplified)" is ChineseSimplified), else Unknown.</summary>
		static SystemLanguage LanguageOf(System.Globalization.CultureInfo culture)
		{
			string name = culture.IsNeutralCulture ? culture.EnglishName : culture.Parent.EnglishName;
			SystemLanguage language;
			foreach (string s in new[] { name.Replace(" ", "").Replace("(", "").Replace(")", ""), name.Split(' ')[0] })
				if (Enum.TryParse(s, out language)) return language;
			return SystemLanguage.Unknown;
		}

		internal static void Reset()
		{
			sLoadedLevel = -1;
			quitRequested = false;
		}
	}
}
