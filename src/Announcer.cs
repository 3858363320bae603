/*
 * Plays voice-over lines one at a time through shared static state. Each request names an effect
 * key that AudioClipManager turns into an AudioSource, which plays while a coroutine on the
 * singleton instance polls it until it stops. A PlayAnnouncement made while a line is sounding is
 * dropped, whereas PlayAnnouncementOverride cuts the current line and its pending callback first.
 * The Announce methods map game events to pools of keys and gate many of them with random chances,
 * so a call may play nothing. A callback given with a line runs only after that line ends, which
 * is how milestone lines chain into a follow-up.
 */
using UnityEngine;
using System.Collections;

public class Announcer : MonoBehaviourSingleton<Announcer>
{
	/// <summary>
	/// Source of the line now playing; cleared by WaitForAnnouncementToEnd and replaced when an
	/// override starts a new line.
	/// </summary>
	private static AudioSource currentSource;
	/// <summary>
	/// Handle to the polling coroutine, kept so PlayAnnouncementOverride can stop it before it
	/// resets state or runs the old callback.
	/// </summary>
	private static Coroutine mWaitRoutine;
	/// <summary>
	/// Gate for PlayAnnouncement: true from the moment a line starts until its wait coroutine sees
	/// it stop, and static so it spans every caller.
	/// </summary>
	private static bool isAnnouncing = false;
	
	#region ANNOUNCEMENT NAMES
	
	//Junk Collected
	public static string VO_10_JUNK = "VO-10Junk";
    public static string VO_25_JUNK = "VO-25Junk";
	public static string VO_50_JUNK = "VO-50Junk";
	public static string VO_75_JUNK = "VO-75Junk";
	public static string VO_100_JUNK = "VO-100Junk";
	public static string VO_200_JUNK = "VO-200Junk";
	public static string VO_300_JUNK = "VO-300Junk";
	public static string VO_400_JUNK = "VO-400Junk";
	public static string VO_500_JUNK = "VO-500Junk";
	public static string VO_600_JUNK = "VO-600Junk";
	public static string VO_700_JUNK = "VO-700Junk";
	public static string VO_800_JUNK = "VO-800Junk";
	public static string VO_900_JUNK = "VO-900Junk";
	public static string VO_1000_JUNK = "VO-1000Junk";


	//After Junk Collected
	public static string VO_EAT_IT_UP_GOAT = "VO-EatItUpGoat";
	public static string VO_GOAT_FOR_YOU = "VO-GoatForYou";
	public static string VO_IM_IMPRESSED = "VO-ImImpressed";
	public static string VO_IMPRESSIVE = "VO-Impressive";
	public static string VO_IM_PROUD_OF_YOU = "VO-ImProudOfYou";
	public static string VO_MMM_THATS_SOME_GOOD_GARBAGE = "VO-MmmThatsSomeGoodGarbage";
	public static string VO_THATS_INCREDIBLE = "VO-ThatsIncredible";
	public static string VO_WERE_GONNA_NEED_A_BIGGER_GOAT = "VO-WereGonnaNeedABiggerGoat";
	public static string VO_WHATEVER_FLOATS_YOUR_GOAT = "VO-WhateverFloatsYourGoat";
	public static string VO_GOOD_GOATING = "VO-GoodGoating";
	public static string VO_THE_KIDS_ALRIGHT = "VO-TheKidsAlright";
	public static string VO_GO_GO_GOATS = "VO-GoGoGoats";
	public static string VO_MAJIGGY = "VO-Majiggy";


	//High Score
	public static string VO_WAY_TO_GOAT_KID = "VO-WayToGoatKid";
	public static string VO_WOOO_YEAH = "VO-WoooYeah";
	public static string VO_BEST_SCORE_EVER = "VO-BestScoreEver";
	public static string VO_ANOTHER_BEST_SCORE = "VO-AnotherBestScore";

	
	//Score Tally Complete
	public static string VO_WELL_DONE = "VO-WellDone";
	public static string VO_WHAT_A_SCORE = "VO-WhatAScore";
	public static string VO_LETS_GET_GOATING = "VO-LetsGetGoating";
	public static string VO_GIVE_IT_ANOTHER_GOAT = "VO-GiveItAnotherGoat";
	public static string VO_GET_BACK_IN_THE_GAME = "VO-GetBackInTheGame";
	
	
	//Almost High Score
	public static string VO_AHH_SO_CLOSE = "VO-AhhSoClose";
	public static string VO_ALMOST_TOPPED_YOUR_BEST_SCORE = "VO-AlmostToppedYouBestScore";
	
	
	//Combo
    public static string VO_GOATALLY_AWESOME = "VO-GoatallyAwesome";
    public static string VO_YES_EAT_THAT_GARBAGE = "VO-YesEatThatGarbage";
    public static string VO_YOU_GOT_JUNK = "VO-YouGotJunk";
    public static string VO_YOURE_AMAZING_1 = "VO-YoureAmazing1";
    public static string VO_STREAK = "VO-Streak";
    public static string VO_STREAKTASTIC = "VO-Streaktastic";
    public static string VO_SUPER_STREAK = "VO-SuperStreak";
    public static string VO_WHAT_A_STREAK = "VO-WhatAStreak";
	
	
	//Pickup Callouts
	public static string VO_SUCK_IT_UP = "VO-SuckItUp";
	public static string VO_GHOST_POWER = "VO-GhostPower";
	public static string VO_LETS_GHOST = "VO-LetsGhost";
	public static string VO_WHOOSH = "VO-Woosh";
	public static string VO_FEELING_HOT = "VO-FeelingHot";
	public static string VO_FEEL_THE_HEAT = "VO-FeelTheHeat";
	public static string VO_GOAT_ON_A_ROPE = "VO-GoatOnARope";
	public static string VO_SOLID = "VO-Solid";
	public static string VO_UNBREAKABLE = "VO-Unbreakable";
	public static string VO_BRING_IT_ON = "VO-BringItOn";
	public static string VO_CATCH_YOU_LATER = "VO-CatchYouLater";
	public static string VO_NETS_OUT = "VO-NetsOut";
	public static string VO_NOTHING_BUT_NET = "VO-NothingButNet";
	public static string VO_DOUBLE_JUNK = "VO-DoubleJunk";
	public static string VO_DOUBLE_POINTS = "VO-DoublePoints";
    public static string VO_SWEET = "VO-Sweet";
	public static string VO_ZAP_ATTACK = "VO-ZapAttack";
	public static string VO_ZAP_IT = "VO-ZapIt";
	public static string VO_REAL_SLOW = "VO-RealSlow";
	public static string VO_SLOW_YOUR_ROLL = "VO-SlowYourRoll";
	public static string VO_GARBAGE_DAY = "VO-GarbageDay";
	public static string VO_GARBAGE_MAKER = "VO-GarbageMaker";
	public static string VO_THE_FUNNEL = "VO-TheFunnel";
	public static string VO_JUNK_FUNNEL = "VO-JunkFunnel";
    public static string VO_SLIP = "VO-Slip";
    public static string VO_SLIPPERY = "VO-Slippery";
    public static string VO_SQUEEZE_POWER = "VO-SqueezePower";
    public static string VO_DANCE_PARTY = "VO-DanceParty";
    public static string VO_DISCO = "VO-Disco";
    public static string VO_DISCO_FEVER = "VO-DiscoFever";
    public static string VO_LETS_DANCE = "VO-LetsDance";
    public static string VO_HAVE_A_NICE_TRIP = "VO-HaveANiceTrip";
    public static string VO_SEE_YA_LATER_KID = "VO-SeeYaLaterKid";

	#endregion

	/// <summary>
	/// Pools drawn from with GetRandomElement by the Announce methods; some keys sit in more than
	/// one pool, for example VO_GOAT_FOR_YOU here and in HIGH_SCORE, and VO_WOOO_YEAH in HIGH_SCORE
	/// and COMBO_20.
	/// </summary>
	public static string[] JUNK_MILESTONE_AFTER =			new string[]{VO_EAT_IT_UP_GOAT, VO_GOAT_FOR_YOU,VO_IM_IMPRESSED,VO_IMPRESSIVE,
																VO_IM_PROUD_OF_YOU, VO_MMM_THATS_SOME_GOOD_GARBAGE, VO_THATS_INCREDIBLE, VO_WERE_GONNA_NEED_A_BIGGER_GOAT,
																VO_WHATEVER_FLOATS_YOUR_GOAT, VO_GOOD_GOATING, VO_THE_KIDS_ALRIGHT, VO_GO_GO_GOATS, VO_MAJIGGY};
	public static string[] HIGH_SCORE =						new string[]{VO_GOAT_FOR_YOU,VO_IM_PROUD_OF_YOU,VO_THATS_INCREDIBLE,VO_WAY_TO_GOAT_KID,
																VO_WOOO_YEAH,VO_BEST_SCORE_EVER, VO_ANOTHER_BEST_SCORE};
	public static string[] SCORE_TALLY_COMPLETE = 			new string[]{VO_WELL_DONE, VO_WHAT_A_SCORE, VO_LETS_GET_GOATING, 
																VO_GIVE_IT_ANOTHER_GOAT, VO_GET_BACK_IN_THE_GAME};
	public static string[] ALMOST_HIGH_SCORE =				new string[]{VO_AHH_SO_CLOSE, VO_ALMOST_TOPPED_YOUR_BEST_SCORE};
	/// <summary>
	/// Combo pools by tier: AnnounceCombo uses COMBO below 20, COMBO_20 from 20 to 49, COMBO_50
	/// from 50 to 99 and COMBO_100 from 100 up.
	/// </summary>
	public static string[] COMBO = 							new string[]{VO_STREAK, VO_WAY_TO_GOAT_KID, VO_YOU_GOT_JUNK};
	public static string[] COMBO_20 = 						new string[]{VO_STREAKTASTIC, VO_GOATALLY_AWESOME, VO_WOOO_YEAH};
	public static string[] COMBO_50 = 						new string[]{VO_SUPER_STREAK,VO_YES_EAT_THAT_GARBAGE};
	public static string[] COMBO_100 = 						new string[]{VO_WHAT_A_STREAK, VO_YOURE_AMAZING_1};

	/// <summary>
	/// Per-pickup pools chosen by the switch in AnnouncePickup.
	/// </summary>
	public static string[] VO_VACUUM =						new string[]{VO_SUCK_IT_UP};
	public static string[] VO_GHOST =						new string[]{VO_GHOST_POWER, VO_LETS_GHOST};
	public static string[] VO_HOVER_BOARD =					new string[]{VO_WHOOSH};
	public static string[] VO_BOOST =						new string[]{VO_FEELING_HOT, VO_FEEL_THE_HEAT};
	public static string[] VO_ROPE_UPGRADE =				new string[]{VO_GOAT_ON_A_ROPE, VO_SOLID, VO_UNBREAKABLE};
	public static string[] VO_NET =							new string[]{VO_BRING_IT_ON, VO_CATCH_YOU_LATER, VO_NETS_OUT, VO_NOTHING_BUT_NET, VO_DOUBLE_JUNK};
	public static string[] VO_MINT =						new string[]{VO_DOUBLE_POINTS, VO_SWEET};
	public static string[] VO_LIGHTNING =					new string[]{VO_ZAP_ATTACK, VO_ZAP_IT};
	public static string[] VO_TURLE_SIGN =					new string[]{VO_REAL_SLOW, VO_SLOW_YOUR_ROLL};
	public static string[] VO_TRASH_BAG =					new string[]{VO_GARBAGE_DAY, VO_GARBAGE_MAKER};
	public static string[] VO_FUNNEL =						new string[]{VO_THE_FUNNEL, VO_JUNK_FUNNEL};
	public static string[] VO_SUNTAN_LOTION =				new string[]{VO_SLIP, VO_SLIPPERY, VO_SQUEEZE_POWER};
	public static string[] VO_DISCOS =						new string[]{VO_DANCE_PARTY,VO_DISCO, VO_DISCO_FEVER, VO_LETS_DANCE};
	public static string[] VO_OBSTACLE_CALLOUTS =			new string[]{VO_HAVE_A_NICE_TRIP, VO_SEE_YA_LATER_KID};

	/// <summary>
	/// Polls once per frame until the source stops, then clears all three shared fields before
	/// invoking the callback. That order matters: the callback may itself call PlayAnnouncement, as
	/// AnnounceJunkCollectedEncouragement does, and would be dropped if isAnnouncing were still
	/// true. If an override stops this routine, neither the reset nor the callback happens here.
	/// </summary>
	static IEnumerator WaitForAnnouncementToEnd(AudioSource announcement, Callback callback = null)
	{
		while(announcement.isPlaying)
		{
			yield return null;
		}
		isAnnouncing = false;
		currentSource = null;
		mWaitRoutine = null;
		if(callback != null){
			callback();
		}
	}
	
	/// <summary>
	/// Starts a line only when none is playing; otherwise the request and its callback are
	/// discarded, not queued. The singleton Instance hosts the wait coroutine.
	/// </summary>
	public static void PlayAnnouncement(string announcement, Callback callback = null){
		if(!isAnnouncing){

			isAnnouncing = true;
			currentSource = AudioClipManager.Instance.GetEffect(announcement);
			currentSource.Play();
			mWaitRoutine = Instance.StartCoroutine(WaitForAnnouncementToEnd(currentSource, callback));
		}
	}

	/// <summary>
	/// Forces a line through: the running wait coroutine is stopped first so its reset and callback
	/// never fire for the interrupted line, then the clip is stopped. Clearing isAnnouncing lets
	/// the normal PlayAnnouncement path start the new line, which reassigns currentSource and
	/// mWaitRoutine. The interrupted line's callback is lost.
	/// </summary>
	public static void PlayAnnouncementOverride(string announcement, Callback callback = null){

		if(isAnnouncing && currentSource != null){
			//Stop the Wait Routine and stop the clip
			Instance.StopCoroutine(mWaitRoutine);
			currentSource.Stop();
		}

		isAnnouncing = false;
		//Plays the Announcement
		PlayAnnouncement(announcement, callback);

	}
	
	/// <summary>
	/// Larger combos always request a line, smaller ones only sometimes: 120 or 60 always do, 35
	/// does about half the time, and 5, zero or a negative count about one time in ten. Every
	/// request still yields to a line already playing.
	/// </summary>
	public static void AnnounceCombo(int comboCount){

		//Say 100 Combo Phrase
		if(comboCount > 99){
			PlayAnnouncement(COMBO_100.GetRandomElement());
		}
		//Say 50 Combo Phrase
		else if(comboCount > 49){
			PlayAnnouncement(COMBO_50.GetRandomElement());
		}
		//Say 20 Combo Phrase
		else if(comboCount > 19){
			//Keep it fresh
			if(Random.Range(0f, 1f) < 0.5f){
				PlayAnnouncement(COMBO_20.GetRandomElement());
			}
		}
		//Say Regular Combo Phrase
		else{
			//Only say it on certain occasions
			if(Random.Range(0f, 1f) < 0.1f){
				PlayAnnouncement(COMBO.GetRandomElement());
			}
		}		

	}

	/// <summary>
	/// Compares for equality, so it must be called each time the count changes; a jump past a
	/// milestone skips it. The 10, 25, 50 and 75 lines play on a first play or by chance:
	/// Random.Range(0, 100) returns 0 to 99, so &lt; 40 passes 40 of 100 values, rising to 70 at
	/// 75. Each hundred up to 1000 is always requested; other counts play nothing. Each milestone
	/// passes the encouragement method as its callback, so a follow-up plays once it ends.
	/// </summary>
	public static void AnnounceJunkCollected(){
		if(GameData.collectedJunk == 10){
			if(GameData.firstPlay || Random.Range(0, 100) < 40){
				PlayAnnouncement(VO_10_JUNK, AnnounceJunkCollectedEncouragement);
			}
		}
		if(GameData.collectedJunk == 25){
			if(GameData.firstPlay || Random.Range(0, 100) < 50){
				PlayAnnouncement(VO_25_JUNK, AnnounceJunkCollectedEncouragement);
			}
		}
		if(GameData.collectedJunk == 50){
			if(GameData.firstPlay || Random.Range(0, 100) < 60){
				PlayAnnouncement(VO_50_JUNK, AnnounceJunkCollectedEncouragement);
			}
		}
		if(GameData.collectedJunk == 75){
			if(GameData.firstPlay || Random.Range(0, 100) < 70){
				PlayAnnouncement(VO_75_JUNK, AnnounceJunkCollectedEncouragement);
			}
		}

		//Play this one no matter what
		if(GameData.collectedJunk == 100){
			// The separate if blocks above and this else-if chain never match the same count, so
			// at most one milestone is requested per call.
			PlayAnnouncement(VO_100_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 200){
			PlayAnnouncement(VO_200_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 300){
			PlayAnnouncement(VO_300_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 400){
			PlayAnnouncement(VO_400_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 500){
			PlayAnnouncement(VO_500_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 600){
			PlayAnnouncement(VO_600_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 700){
			PlayAnnouncement(VO_700_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 800){
			PlayAnnouncement(VO_800_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 900){
			PlayAnnouncement(VO_900_JUNK, AnnounceJunkCollectedEncouragement);
		}
		else if(GameData.collectedJunk == 1000){
			PlayAnnouncement(VO_1000_JUNK, AnnounceJunkCollectedEncouragement);
		}
	}

	/// <summary>
	/// Runs as a milestone line's callback, after the shared state is cleared, so it normally
	/// starts at once.
	/// </summary>
	public static void AnnounceJunkCollectedEncouragement(){
		PlayAnnouncement(JUNK_MILESTONE_AFTER.GetRandomElement());
	}

	/// <summary>
	/// Score lines have no random gate but still yield to a line already playing.
	/// </summary>
	public static void AnnounceHighScore(){
		PlayAnnouncement(HIGH_SCORE.GetRandomElement());
	}
	
	public static void AnnounceAlmostHighScore(){
		PlayAnnouncement(ALMOST_HIGH_SCORE.GetRandomElement());
	}

	public static void AnnounceTallyComplete(){
		PlayAnnouncement(SCORE_TALLY_COMPLETE.GetRandomElement());
	}

	/// <summary>
	/// Types without a case get null and return silently. Random.Range(0, 100) &lt;= 60 passes 0
	/// through 60, 61 of 100 values, so about 61% of pickups are announced.
	/// </summary>
	public static void AnnouncePickup(Enums.PickupType pickup){
		string[] pickupAnnouncements;
		switch(pickup){
			case Enums.PickupType.BOOST:
				pickupAnnouncements = VO_BOOST;
				break;
			case Enums.PickupType.CONVERT:
				pickupAnnouncements = VO_LIGHTNING;
				break;
			case Enums.PickupType.FUNNEL:
				pickupAnnouncements = VO_FUNNEL;
				break;
			case Enums.PickupType.GHOST:
				pickupAnnouncements = VO_GHOST;
				break;
			case Enums.PickupType.HOVER:
				pickupAnnouncements = VO_HOVER_BOARD;
				break;
			case Enums.PickupType.ITEM_FRENZY:
				pickupAnnouncements = VO_DISCOS;
				break;
			case Enums.PickupType.KNOCKBACK:
				pickupAnnouncements = VO_SUNTAN_LOTION;
				break;
			case Enums.PickupType.MULTIPLIER:
				pickupAnnouncements = VO_MINT;
				break;
			case Enums.PickupType.NET:
				pickupAnnouncements = VO_NET;
				break;
			case Enums.PickupType.ROPE_UPGRADE:
				pickupAnnouncements = VO_ROPE_UPGRADE;
				break;
			case Enums.PickupType.SLOW:
				pickupAnnouncements = VO_TURLE_SIGN;
				break;
			case Enums.PickupType.SPAWN_ITEMS:
				pickupAnnouncements = VO_TRASH_BAG;
				break;
			case Enums.PickupType.VACUUM:
				pickupAnnouncements = VO_VACUUM;
				break;
			default:
				pickupAnnouncements = null;
				break;
		}
		if(pickupAnnouncements == null){
			return;
		}
		if(Random.Range(0, 100) <= 60){
			PlayAnnouncement(pickupAnnouncements.GetRandomElement());
		}
	}
}
