/*
 * Reads the Android device's default java.util.Locale through JNI, returning its country code,
 * language code or display name. Each call creates and disposes its own Java class and object
 * references in using blocks. These calls only work where AndroidJavaClass is backed by an Android
 * runtime.
 */
using UnityEngine;

public static class NativeLocale
{
    public static string GetCountryCode()
    {
        string countryCode = string.Empty;

        using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
            {
                countryCode = obj_Locale.Call<string>("getCountry");
            }
        }

        return countryCode;
    }

    public static string GetLanguageCode()
    {
        string languageCode = string.Empty;

        using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
            {
                languageCode = obj_Locale.Call<string>("getLanguage");
            }
        }

        return languageCode;
    }

    /// <summary>
    /// Passes an en-US locale to getDisplayName, so the name is written in English (for example
    /// "French (France)") whatever the device language is.
    /// </summary>
    public static string GetDisplayName()
    {
        string displayName = string.Empty;

        using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
            {
                using (var obj_Locale_US = new AndroidJavaObject("java.util.Locale", "en", "US"))
                {
                    displayName = obj_Locale.Call<string>("getDisplayName", obj_Locale_US);
                }
            }
        }

        return displayName;
    }
}
