/*
 * Turns Unity's reported system language into a .NET culture and caches it for the rest of the
 * process, so later number formatting (for example "N0" coin totals) uses the player's separators.
 * The first read of CurrentCultureInfo picks one fixed culture code per language, builds the
 * culture, and stores it in mCurrentInfo. Every later read returns that same instance, so a
 * language change after the first read is not picked up. The static class shares its name with
 * System.Globalization.CultureInfo, which is why the framework type is reached through the
 * Globalization alias.
 */
using System;

using Globalization = System.Globalization;

public static class CultureInfo
{
    /// <summary>
    /// Null until the first read of CurrentCultureInfo. Once set, it is never cleared.
    /// </summary>
    private static Globalization.CultureInfo mCurrentInfo;

    /// <summary>
    /// Builds the culture lazily on first access. Each language maps to a single region, so English
    /// gives en-US (1,234 with "N0") and German gives de-DE (1.234).
    /// </summary>
    public static Globalization.CultureInfo CurrentCultureInfo
    {
        get 
        {
            if (mCurrentInfo != null)
                return mCurrentInfo;

            // Languages without a case keep this empty string. new CultureInfo("") gives the
            // invariant culture rather than throwing.
            string LanguageCode = string.Empty;
            switch (UnityEngine.Application.systemLanguage)
            {
                case UnityEngine.SystemLanguage.Afrikaans: LanguageCode = "af-ZA"; break;
                case UnityEngine.SystemLanguage.Arabic: LanguageCode = "ar-SA"; break;
                case UnityEngine.SystemLanguage.Basque: LanguageCode = "eu-ES"; break;
                case UnityEngine.SystemLanguage.Belarusian: LanguageCode = "be-BY"; break;
                case UnityEngine.SystemLanguage.Bulgarian: LanguageCode = "bg-BG"; break;
                case UnityEngine.SystemLanguage.Catalan: LanguageCode = "ca-ES"; break;
                // Plain Chinese and ChineseTraditional both map to zh-TW; only ChineseSimplified
                // gives zh-CN.
                case UnityEngine.SystemLanguage.Chinese: LanguageCode = "zh-TW"; break;
                case UnityEngine.SystemLanguage.ChineseSimplified: LanguageCode = "zh-CN"; break;
                case UnityEngine.SystemLanguage.ChineseTraditional: LanguageCode = "zh-TW"; break;
                case UnityEngine.SystemLanguage.Czech: LanguageCode = "cs-CZ"; break;
                case UnityEngine.SystemLanguage.Danish: LanguageCode = "da-DK"; break;
                case UnityEngine.SystemLanguage.Dutch: LanguageCode = "nl-NL"; break;
                case UnityEngine.SystemLanguage.English: LanguageCode = "en-US"; break;
                case UnityEngine.SystemLanguage.Estonian: LanguageCode = "et-EE"; break;
                case UnityEngine.SystemLanguage.Faroese: LanguageCode = "fo-FO"; break;
                case UnityEngine.SystemLanguage.Finnish: LanguageCode = "fi-FI"; break;
                case UnityEngine.SystemLanguage.French: LanguageCode = "fr-FR"; break;
                case UnityEngine.SystemLanguage.German: LanguageCode = "de-DE"; break;
                case UnityEngine.SystemLanguage.Greek: LanguageCode = "el-GR"; break;
                case UnityEngine.SystemLanguage.Hebrew: LanguageCode = "he-IL"; break;
                case UnityEngine.SystemLanguage.Hungarian: LanguageCode = "hu-HU"; break;
                case UnityEngine.SystemLanguage.Icelandic: LanguageCode = "is-IS"; break;
                case UnityEngine.SystemLanguage.Indonesian: LanguageCode = "id-ID"; break;
                case UnityEngine.SystemLanguage.Italian: LanguageCode = "it-IT"; break;
                case UnityEngine.SystemLanguage.Japanese: LanguageCode = "ja-JP"; break;
                case UnityEngine.SystemLanguage.Korean: LanguageCode = "ko-KR"; break;
                case UnityEngine.SystemLanguage.Latvian: LanguageCode = "lv-LV"; break;
                case UnityEngine.SystemLanguage.Lithuanian: LanguageCode = "lt-LT"; break;
                case UnityEngine.SystemLanguage.Norwegian: LanguageCode = "nn-NO"; break;
                case UnityEngine.SystemLanguage.Polish: LanguageCode = "pl-PL"; break;
                case UnityEngine.SystemLanguage.Portuguese: LanguageCode = "pt-BR"; break;
                case UnityEngine.SystemLanguage.Romanian: LanguageCode = "ro-RO"; break;
                case UnityEngine.SystemLanguage.Russian: LanguageCode = "ru-RU"; break;
                case UnityEngine.SystemLanguage.SerboCroatian: LanguageCode = "Cy-sr-SP"; break;
                case UnityEngine.SystemLanguage.Slovak: LanguageCode = "sk-SK"; break;
                case UnityEngine.SystemLanguage.Slovenian: LanguageCode = "sl-SI"; break;
                case UnityEngine.SystemLanguage.Spanish: LanguageCode = "es-ES"; break;
                case UnityEngine.SystemLanguage.Swedish: LanguageCode = "sv-SE"; break;
                case UnityEngine.SystemLanguage.Thai: LanguageCode = "th-TH"; break;
                case UnityEngine.SystemLanguage.Turkish: LanguageCode = "tr-TR"; break;
                case UnityEngine.SystemLanguage.Ukrainian: LanguageCode = "uk-UA"; break;
                // Unknown is treated like English.
                case UnityEngine.SystemLanguage.Unknown: LanguageCode = "en-US"; break;
                case UnityEngine.SystemLanguage.Vietnamese: LanguageCode = "vi-VN"; break;
            }

            // Any code the runtime cannot build a culture from throws here. The catch logs it and
            // falls back to en-US, so the property never returns null.
            try
            {
                mCurrentInfo = new Globalization.CultureInfo(LanguageCode);
            }
            catch (Exception e) 
            {
                UnityEngine.Debug.LogError(e.ToString());
                mCurrentInfo = new Globalization.CultureInfo("en-US");
            }

            return mCurrentInfo;
        }
    }
}
