/*
 * Checks how the main menu follows the system language: the localization language, number
 * formatting, title fonts and art, and the fallback to English. It also checks what NativeLocale
 * reports from the .NET culture, and how the privacy button seeds and refreshes its saved page
 * from a local HTTP server. Each test starts fresh and restores the global it changed (system
 * language, culture, environment variable) in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Globalization = System.Globalization;

public class LanguageTests
{
	/// <summary>
	/// A new player's main menu on a system in that language, booted through the host.
	/// </summary>
	private static GameHost Menu(SystemLanguage language)
	{
		// The fresh start comes before the language is set, because its restart puts the system
		// language back to English.
		Fresh.Start();
		GameHost host = new GameHost();
		// Set after the host is made but before Boot, so the scene's startup reads it.
		Application.systemLanguage = language;
		host.Boot("main");
		return host;
	}

	private static UILabel Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>();
	}

	/// <summary>
	/// Runs the host until something done on the wall clock (a request) is done, for at most 10 s.
	/// </summary>
	private static void RunUntil(GameHost host, Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// Polls the wall clock, not game time, because the request completes in real time. At 0.1
		// s of game time per turn, the 10 s cap ends the loop so the asserts after it fail instead
		// of hanging.
		while (!done() && clock.Elapsed.TotalSeconds < 10)
		{
			host.Wait(0.1f);
		}
	}

	/// <summary>
	/// Receives what PageUpdater sends up from the privacy button.
	/// </summary>
	private class PageListener : MonoBehaviour
	{
		/// <summary>
		/// Null until an answer arrives, then true for a saved refresh and false for a failed one.
		/// </summary>
		public bool? updated;

		/// <summary>
		/// Nothing here calls this; it is reached by its name, so renaming it would leave updated
		/// unset.
		/// </summary>
		private void OnPageUpdated(bool success)
		{
			updated = success;
		}
	}

	[Fact]
	public void TheGameTakesTheSystemLanguageWhenItHasItElseEnglish()
	{
		SystemLanguage before = Application.systemLanguage;
		try
		{
			Menu(SystemLanguage.French);
			Assert.Equal("French", Localization.language);
			Assert.Equal("Turbo", PowerupData.GetPowerupdata(Enums.PickupType.BOOST).name);
			// Compared with .NET's own fr-FR formatting rather than a written string, so grouping
			// follows the French culture.
			Assert.Equal(1234567.ToString("N0", new Globalization.CultureInfo("fr-FR")), 1234567.ToString("N0", CultureInfo.CurrentCultureInfo));

			// German has no localization, so the language falls back to English. Numbers still
			// group the German way, as in 1234567 becoming "1.234.567", so number culture follows
			// the system language on its own.
			Menu(SystemLanguage.German);
			Assert.Equal("English", Localization.language);
			Assert.Equal("Boost", PowerupData.GetPowerupdata(Enums.PickupType.BOOST).name);
			Assert.Equal("1.234.567", 1234567.ToString("N0", CultureInfo.CurrentCultureInfo));
		}
		finally
		{
			Application.systemLanguage = before;
		}
	}

	[Fact]
	public void TitleFontsAndArtFollowTheLanguageAndMissingArtFallsBackToEnglish()
	{
		SystemLanguage before = Application.systemLanguage;
		try
		{
			Menu(SystemLanguage.French);
			// French swaps in named fonts for title and body labels.
			Assert.Equal("FrenchTitle", Label("CreditsText").trueTypeFont.name);
			Assert.Equal("FrenchBody", Label("ErrorLabel").trueTypeFont.name);
			UITexture title = GameObject.Find("TitleImage").GetComponent<UITexture>();
			Assert.Same(Resources.Load<Texture2D>("SD/Localized/French/title"), title.mainTexture);
			// French art sits at 610, while English art sits at 650.
			Assert.Equal(610f, title.transform.localPosition.y);

			Menu(SystemLanguage.English);
			// English sets no font, so the label keeps its default.
			Assert.Null(Label("CreditsText").trueTypeFont);
			title = GameObject.Find("TitleImage").GetComponent<UITexture>();
			Assert.Same(Resources.Load<Texture2D>("SD/Localized/English/title"), title.mainTexture);
			Assert.Equal(650f, title.transform.localPosition.y);

			// A project without French title art: the English art, in the English place.
			Fresh.Start();
			GameHost host = new GameHost();
			// Registering null under the French title path leaves nothing to load. The title then
			// uses the English art and its 650 position while the system language stays French.
			Resources.Register("SD/Localized/French/title", null);
			Application.systemLanguage = SystemLanguage.French;
			host.Boot("main");
			title = GameObject.Find("TitleImage").GetComponent<UITexture>();
			Assert.Same(Resources.Load<Texture2D>("SD/Localized/English/title"), title.mainTexture);
			Assert.Equal(650f, title.transform.localPosition.y);
		}
		finally
		{
			Application.systemLanguage = before;
		}
	}

	[Fact]
	public void NativeLocaleAnswersFromTheDeviceLocale()
	{
		// The culture is kept and restored so later tests format numbers as before.
		Globalization.CultureInfo before = Globalization.CultureInfo.CurrentCulture;
		try
		{
			Globalization.CultureInfo.CurrentCulture = new Globalization.CultureInfo("fr-CA");
			// "fr-CA" gives region "CA", two-letter language "fr" and the English display name
			// "French (Canada)".
			Assert.Equal("CA", NativeLocale.GetCountryCode());
			Assert.Equal("fr", NativeLocale.GetLanguageCode());
			Assert.Equal("French (Canada)", NativeLocale.GetDisplayName());
		}
		finally
		{
			Globalization.CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void ThePrivacyButtonSeedsThePageThenRefreshesItFromTheSetAddressKeepingItOnFailure()
	{
		// Binding to port 0 lets the system pick a free port, which is read and then released for
		// HttpListener to take.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string before = Environment.GetEnvironmentVariable("GAME_PAGE_URL");
		using (HttpListener server = new HttpListener())
		{
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			try
			{
				// Points the page updater at the local server, set before the fresh start and
				// boot.
				Environment.SetEnvironmentVariable("GAME_PAGE_URL", "http://127.0.0.1:" + port + "/pages");
				Fresh.Start();
				GameHost host = new GameHost();
				host.Boot("main");
				// The saved copy lives in this start's new save folder.
				string saved = Path.Combine(Application.persistentDataPath, "privacy.html");
				PageListener listener = GameObject.Find("OptionsPanel").AddComponent<PageListener>();
				host.Click("OptionsButton");

				// The first update seeds the shipped page; the server has no page yet.
				Task<HttpListenerContext> request = server.GetContextAsync();
				host.Click("PrivacyButton");
				// Checked right after the click, before the server answers: seeding has already
				// copied the shipped page from streaming assets.
				Assert.Equal(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "privacy.html")), File.ReadAllText(saved));
				RunUntil(host, () => request.IsCompleted);
				HttpListenerContext context = request.Result;
				Assert.Equal("/pages/privacy.html", context.Request.Url.AbsolutePath);
				// A 404 makes the refresh fail: updated turns false and the seeded page is kept.
				context.Response.StatusCode = 404;
				context.Response.Close();
				RunUntil(host, () => listener.updated.HasValue);
				Assert.False(listener.updated);
				Assert.Contains("<h1>Privacy</h1>", File.ReadAllText(saved));

				// Reset so the wait below waits for the second answer, not the first.
				listener.updated = null;
				request = server.GetContextAsync();
				host.Click("PrivacyButton");
				RunUntil(host, () => request.IsCompleted);
				context = request.Result;
				// A normal answer with this body replaces the saved file word for word.
				byte[] page = Encoding.UTF8.GetBytes("<p>The new page.</p>");
				context.Response.OutputStream.Write(page, 0, page.Length);
				context.Response.Close();
				RunUntil(host, () => listener.updated.HasValue);
				Assert.True(listener.updated);
				Assert.Equal("<p>The new page.</p>", File.ReadAllText(saved));
			}
			finally
			{
				// The server itself is closed by the using block.
				Environment.SetEnvironmentVariable("GAME_PAGE_URL", before);
			}
		}
	}
}
