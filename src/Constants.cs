/*
 * Holds global debug flags, the atlas list and the key names for saved player data.
 */
using UnityEngine;

public static class Constants
{
	/// <summary>
	/// Because this is a const, code that branches on DEBUG is settled at compile time.
	/// SHOW_DEBUG_LABELS below is a static field and can change at runtime.
	/// </summary>
	public const bool DEBUG = false;
	
	public static bool SHOW_DEBUG_LABELS = false;
	
	public static Enums.Atlases[] CONSISTENT_ATLASES = new Enums.Atlases[]
	{
		Enums.Atlases.Prelim
	};

	public const string SAVEDATA_PASSWORD = "SAVEDATA_PASSWORD_PLACEHOLDER";
	/// <summary>
	/// Keys under which high score, coins, the prize junk bank and the viewed flags for the
	/// tutorial and screens are stored.
	/// </summary>
	public const string SAVEDATA_HIGHSCORE = "high_score";
	public const string SAVEDATA_COINS = "coins_earned";
	public const string SAVEDATA_PRIZE_JUNK_BANK = "prize_junk_bank";
	public const string SAVEDATA_TUTORIAL_VIEWED = "tutorial_viewed";
	public const string SAVEDATA_POWERUPSCREEN_VIEWED = "powerup_select_screen_viewed";
	public const string SAVEDATA_GAMEOVERSCREEN_VIEWED = "powerup_gameover_screen_viewed";

    public const string OMNITURE_SUITE_NAME = "OMNITURE_SUITE_NAME_PLACEHOLDER";
}
