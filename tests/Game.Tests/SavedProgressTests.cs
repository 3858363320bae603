/*
 * Saves progress through GameData, simulates a restart, and checks that the values come back. It
 * then shows that coins are kept in the prefs file as an encrypted string under a hashed key, not
 * as the plain number. A second test checks the values a new profile starts with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class SavedProgressTests
{
	[Fact]
	public void ProgressSavedThroughGameDataComesBackAfterARestart()
	{
		string folder = Fresh.Start();
		GameData.coins = 120;
		GameData.highScore = 4500;
		GameData.prizeJunkBank = 73;
		GameData.tutorialViewed = true;
		GameData.Save();

		// The asserts below come after the restart, so they pass only if Save reached storage and
		// not just the static fields.
		Fresh.Restart();

		Assert.Equal(120, GameData.coins);
		Assert.Equal(4500, GameData.highScore);
		Assert.Equal(73, GameData.prizeJunkBank);
		Assert.True(GameData.tutorialViewed);

		// Stored under the upper-case MD5 of the name, DES-encrypted with the password the code names.
		string key = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("coins_earned")));
		JsonElement strings = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "playerprefs.json"))).RootElement.GetProperty("strings");
		string stored = strings.GetProperty(key).GetString();
		// A raw value of "120" would mean the coins were stored in clear, so it must differ before
		// the decrypt below succeeds.
		Assert.NotEqual("120", stored);
		string plain;
		Assert.True(new DESEncryption().TryDecrypt(stored, "SECURE_PREFS_PASSWORD_PLACEHOLDER", out plain));
		Assert.Equal("120", plain);
	}

	[Fact]
	public void ANewPlayerStartsWithThirtyFiveCoinsAndNoTutorial()
	{
		Fresh.Start();

		// With no saved data, a new player has 35 coins, a high score of 0 and the tutorial not
		// yet viewed.
		Assert.Equal(35, GameData.coins);
		Assert.Equal(0, GameData.highScore);
		Assert.False(GameData.tutorialViewed);
	}
}
