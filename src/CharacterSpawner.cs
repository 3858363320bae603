/*
 * Spawns the two player characters as children of this object when it awakes, picking them from
 * names saved in SecurePlayerPrefs or, on first run, a stored-or-random character and its partner.
 * Each spawned Character gets its info from GameData (loaded from the saved name only when still
 * null), the shared movable area, a spawn point's position and depth, and three saved wearables.
 * The two instance transforms then become the head and tail of Rope.Current before InitRope runs,
 * so Rope.Current must already exist. Current exposes the most recently awoken spawner.
 */
using UnityEngine;
using System.Linq;

public class CharacterSpawner : MonoBehaviour
{
	public GameObject characterPrefab;
	public UIWidget character1SpawnPoint;
	public UIWidget character2SpawnPoint;
	public UIWidget movableArea;

	private static CharacterSpawner _current = null;
	public static CharacterSpawner Current {
		get {
			return _current;
		}
	}

	Character mCharacter1;
	Character mCharacter2;

	public Character spawnedCharacter1 {
		get {
			return mCharacter1;
		}
	}

	public Character spawnedCharacter2 {
		get {
			return mCharacter2;
		}
	}

	void Awake ()
	{
		// assign singleton
		_current = this;
		// first-run initializer
		bool firstRun = SecurePlayerPrefs.GetBool("first_run", true, "PREFS_HASH_KEY_PLACEHOLDER");
		string actualCharacter1 = string.Empty;
		string actualCharacter2 = string.Empty;
		// On first run, character 2 is derived from character 1's partner instead of being read,
		// so the pair matches. Later runs read both, each with its own random fallback.
		if (firstRun) {
			// if it is first run, fill both player's data with random values
			actualCharacter1 = SecurePlayerPrefs.GetString("character1", CharacterData.GetRandomCharacterInfo().name, "PREFS_HASH_KEY_PLACEHOLDER");
			// Takes the key of the first Characters entry whose value equals character 1's partner
			// info.
			actualCharacter2 = (from x in CharacterData.Characters where x.Value == CharacterData.GetCharacterInfo(actualCharacter1).partner select x).FirstOrDefault().Key;
			SecurePlayerPrefs.SetBool("first_run", false, "PREFS_HASH_KEY_PLACEHOLDER");
		} else {
			// else, fill them with currently saved values
			actualCharacter1 = SecurePlayerPrefs.GetString("character1", CharacterData.GetRandomCharacterInfo().name, "PREFS_HASH_KEY_PLACEHOLDER");
			actualCharacter2 = SecurePlayerPrefs.GetString("character2", CharacterData.GetRandomCharacterInfo().name, "PREFS_HASH_KEY_PLACEHOLDER");
		}
		// lock character data in database
		SecurePlayerPrefs.SetString("character1", actualCharacter1, "PREFS_HASH_KEY_PLACEHOLDER");
		// Saving both names persists any random fallback, so later runs get the same pair.
		SecurePlayerPrefs.SetString("character2", actualCharacter2, "PREFS_HASH_KEY_PLACEHOLDER");

		// spawn character 1
		Transform nun = NGUITools.AddChild(gameObject, characterPrefab).transform;
		// The Character may sit on a child of the prefab instance, so it is found with
		// GetComponentInChildren, while positioning and the rope use the instance root.
		mCharacter1 = nun.GetComponentInChildren<Character>();
		// A value already in GameData wins over the stored name.
		if (GameData.currentCharacter1 == null)
			GameData.currentCharacter1 = CharacterData.GetCharacterInfo(actualCharacter1);
		mCharacter1.info = GameData.currentCharacter1;
		mCharacter1.movableArea = movableArea;
		nun.position = character1SpawnPoint.transform.position;
		mCharacter1.SetCharacterDepth(character1SpawnPoint.depth);
		// equip par 1's wearables
		mCharacter1.SetHeadwearWearable(SecurePlayerPrefs.GetString("character1-headwear", "acc_hat01", "PREFS_HASH_KEY_PLACEHOLDER"), false);
		mCharacter1.SetEyewearWearable(SecurePlayerPrefs.GetString("character1-eyewear", "acc_glasses01", "PREFS_HASH_KEY_PLACEHOLDER"), false);
		mCharacter1.SetMiscWearable(SecurePlayerPrefs.GetString("character1-misc", "acc_mask01", "PREFS_HASH_KEY_PLACEHOLDER"), false);

		// spawn character 2
		Transform dan = NGUITools.AddChild(gameObject, characterPrefab).transform;
		mCharacter2 = dan.GetComponentInChildren<Character>();
		if (GameData.currentCharacter2 == null)
			GameData.currentCharacter2 = CharacterData.GetCharacterInfo(actualCharacter2);
		mCharacter2.info = GameData.currentCharacter2;
		mCharacter2.movableArea = movableArea;
		dan.position = character2SpawnPoint.transform.position;
		mCharacter2.SetCharacterDepth(character2SpawnPoint.depth);
		// equip par 2's wearables
		mCharacter2.SetHeadwearWearable(SecurePlayerPrefs.GetString("character2-headwear", "acc_hat01", "PREFS_HASH_KEY_PLACEHOLDER"), false);
		mCharacter2.SetEyewearWearable(SecurePlayerPrefs.GetString("character2-eyewear", "acc_glasses01", "PREFS_HASH_KEY_PLACEHOLDER"), false);
		mCharacter2.SetMiscWearable(SecurePlayerPrefs.GetString("character2-misc", "acc_mask01", "PREFS_HASH_KEY_PLACEHOLDER"), false);

		// set base references to characters for rope physics to work
		Rope.Current.head = nun;
		// Head must be character 1's root and tail character 2's, both assigned before InitRope.
		Rope.Current.tail = dan;
		Rope.Current.InitRope();
	}

	void OnDestroy ()
	{
		// Cleared unconditionally, even if a newer spawner has since replaced _current.
		_current = null;
	}
}
