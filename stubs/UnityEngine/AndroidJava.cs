// Part of a plain stand-in of the Unity engine: the Android Java bridge, as a stand-in of the device
// that answers from this machine's culture. Only java.util.Locale is known.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// A Java object. The stand-in knows only java.util.Locale: made with (language, country), or
	/// by Locale.getDefault() from CultureInfo.CurrentCulture; it answers getLanguage, getCountry
	/// and getDisplayName(Locale) for an English display locale. Any other class or call throws.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		protected const string LocaleClass = "java.util.Locale";

		private readonly string mClassName;
		private readonly string mLanguage;
		private readonly string mCountry;
		private bool mDisposed;

		/// <summary>new java.util.Locale(language, country).</summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			if (className != LocaleClass || args.Length != 2 || !(args[0] is string) || !(args[1] is string))
				throw Unsupported("new " + className, args);
			mClassName = className;
			mLanguage = ((string)args[0]).ToLowerInvariant();
			mCountry = ((string)args[1]).ToUpperInvariant();
		}

		/// <summary>A class object (AndroidJavaClass) or a locale made from a culture.</summary>
		internal AndroidJavaObject(string className, string language, string country)
		{
			mClassName = className;
			mLanguage = language;
			mCountry = country;
		}

		/// <summary>Calls a method of this Java object.</summary>
		public T Call<T>(string methodName, params object[] args)
		{
			CheckLive();
			if (mClassName == LocaleClass && typeof(T) == typeof(string))
			{
				if ((methodName == "getLanguage" || methodName == "getCountry") && args.Length == 0)
					return (T)(object)(methodName == "getLanguage" ? mLanguage : mCountry);
				AndroidJavaObject inLocale = args.Length == 1 ? args[0] as AndroidJavaObject : null;
				if (methodName == "getDisplayName" && inLocale != null && inLocale.mClassName == LocaleClass && inLocale.mLanguage == "en")
					return (T)(object)EnglishName();
			}
			throw Unsupported(mClassName + "." + methodName, args);
		}

		public void Dispose()
		{
			mDisposed = true;
		}

		protected void CheckLive()
		{
			if (mDisposed)
				throw new ObjectDisposedException(mClassName);
		}

		protected static Exception Unsupported(string call, object[] args)
		{
			return new NotSupportedException("The Android stand-in does not support " + call + " with " + args.Length + " argument(s)");
		}

		/// <summary>The locale's name in English, e.g. "French (France)" (empty for the root locale).</summary>
		private string EnglishName()
		{
			if (mLanguage.Length == 0)
				return "";
			string name = mCountry.Length > 0 ? mLanguage + "-" + mCountry : mLanguage;
			return CultureInfo.GetCultureInfo(name).EnglishName;
		}
	}

	/// <summary>A Java class, for its static methods: java.util.Locale.getDefault() only.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		private readonly string mName;

		public AndroidJavaClass(string className)
			: base("java.lang.Class", "", "")
		{
			if (className != LocaleClass)
				throw Unsupported("class " + className, new object[0]);
			mName = className;
		}

		/// <summary>Calls a static method of the class.</summary>
		public T CallStatic<T>(string methodName, params object[] args)
		{
			CheckLive();
			if (methodName != "getDefault" || args.Length != 0 || typeof(T) != typeof(AndroidJavaObject))
				throw Unsupported(mName + "." + methodName, args);
			CultureInfo culture = CultureInfo.CurrentCulture;
			string language = culture.Name.Length == 0 ? "" : culture.TwoLetterISOLanguageName;
			string country = culture.Name.Length == 0 || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
			return (T)(object)new AndroidJavaObject(LocaleClass, language, country);
		}
	}
}
