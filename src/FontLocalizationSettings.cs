using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dynamic fonts that replace a label's own font in languages other than English.
/// </summary>
public class FontLocalizationSettings : ScriptableObject
{
	[Serializable]
	public class LanguageFont
	{
		/// <summary>
		/// A Localization language name, e.g. "French".
		/// </summary>
		public string language;
		public Font font;
		/// <summary>
		/// Display font for title-screen style labels; when unset they use font.
		/// </summary>
		public Font titleScreenFont;
	}

	public List<LanguageFont> languages = new List<LanguageFont>();

	/// <summary>
	/// The font for a language, or null when it has none. Labels that take the title-screen look
	/// (includeTitleScreen) get its title-screen font when it has one.
	/// </summary>
	public Font GetFontForLanguage(string lang, bool includeTitleScreen)
	{
		for (int i = 0; i < languages.Count; i++)
		{
			LanguageFont entry = languages[i];
			if (entry.language == lang)
			{
				return includeTitleScreen && entry.titleScreenFont != null ? entry.titleScreenFont : entry.font;
			}
		}
		return null;
	}
}
