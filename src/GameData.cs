/*
 * Holds the game's shared session state and saved progress as static members. Coins, the prize
 * junk bank, the high score and the tutorial flag are read lazily from SecurePlayerPrefs on their
 * first get. A sentinel of -1 or null marks a value that has not been loaded yet, and these values
 * are written back only when Save runs. The other fields are in-memory session counters and
 * choices. ResetAll restores defaults for both groups and then saves.
 */
using UnityEngine;

public static class GameData {

	private static Enums.PickupType _availablePickups;
	private static int _difficulty;
	public static bool coinsEarned;
	private static bool? _tutorialViewed;
	public static bool forcedTutorial;
	public static bool firstPlay = true;
	
	// Integers are -1 until data is requested
	// If they are still -1 at the time of the request, they'll be
	// loaded from save data. This should prevent some problems :)
	private static int _coins = -1;
	private static int _prizeJunkBank = -1;
	private static int _highScore = -1;

	public static Enums.PickupType availablePickups { get { return _availablePickups; } set { _availablePickups = value; } }
	public static int currentDifficulty {
		get {
			return _difficulty;
		} set {
			// Out-of-range values are clamped rather than rejected, so 12 becomes 10 and -3
			// becomes 0.
			_difficulty = Mathf.Clamp(value, 0, 10);
		}
	}
	public static int coins {
		get {
			// With no saved value the balance defaults to 35, the same amount ResetAll restores.
			_coins = _coins == -1 ? SecurePlayerPrefs.GetInt("coins_earned", 35, "SECURE_PREFS_PASSWORD_PLACEHOLDER") : _coins;
			return _coins;
		} set {
			_coins = value;
		}
	}
	public static int prizeJunkBank {
		get {
			_prizeJunkBank = _prizeJunkBank == -1 ? SecurePlayerPrefs.GetInt("prize_junk_bank", 0, "SECURE_PREFS_PASSWORD_PLACEHOLDER") : _prizeJunkBank;
			return _prizeJunkBank;
		} set {
			_prizeJunkBank = value;
		}
	}
	public static int highScore {
		get {
			_highScore = _highScore == -1 ? SecurePlayerPrefs.GetInt("high_score", 0, "SECURE_PREFS_PASSWORD_PLACEHOLDER") : _highScore;
			return _highScore;
		} set {
			_highScore = value;
		}
	}
	public static int collectedJunk;
	public static int collectedCandy;
	public static CharacterData.CharacterInfo currentCharacter1;
	public static CharacterData.CharacterInfo currentCharacter2;
  public static int startingDifficulty = 1;
	public static int score;

	public static bool? tutorialViewed {
		get {
			// When the field is null it is replaced by the stored value or false, so this getter
			// never returns null.
			_tutorialViewed = _tutorialViewed == null ? SecurePlayerPrefs.GetBool("tutorial_viewed", false, "SECURE_PREFS_PASSWORD_PLACEHOLDER") : _tutorialViewed;
			return _tutorialViewed;
		} set {
			// Assigning null stores false, so a null field can only mean the value has not been
			// loaded.
			_tutorialViewed = value ?? false;
		}
	}
	public static int currentCollectedInNet;
	public static int mostCollectedInNetAtOnce;
	public static int highestCombo;

	/// <summary>
	/// Reads each value through its getter, so a value never requested is loaded from storage and
	/// written back unchanged instead of saving the -1 sentinel.
	/// </summary>
	public static void Save() {
		SecurePlayerPrefs.SetInt("high_score", highScore, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
		SecurePlayerPrefs.SetInt("coins_earned", coins, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
		SecurePlayerPrefs.SetInt("prize_junk_bank", prizeJunkBank, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
		SecurePlayerPrefs.SetBool("tutorial_viewed", tutorialViewed ?? false, "SECURE_PREFS_PASSWORD_PLACEHOLDER");
		// Flushes the values written through PlayerPrefs to disk in one step.
		PlayerPrefs.Save();
	}

	public static void ResetAll() {
		availablePickups = Enums.PickupType.NONE;
		currentDifficulty = 0;
		coins = 35;
		highScore = 0;
		tutorialViewed = false;
		prizeJunkBank = 0;
		coinsEarned = false;
		firstPlay = true;
		collectedJunk = 0;
		collectedCandy = 0;
		currentCollectedInNet = 0;
		mostCollectedInNetAtOnce = 0;
		highestCombo = 0;
		score = 0;
    startingDifficulty = 1;
		// Persists the reset values immediately so the defaults survive a restart.
		Save();
	}
}
