using UnityEngine;

/// <summary>
/// Which powerups spawn during a round and how often. Times are in seconds.
/// </summary>
public class PowerupSettings : ScriptableObject
{
	/// <summary>
	/// Powerup prefabs, each carrying a PickupType; only unlocked ones spawn.
	/// </summary>
	public GameObject[] generalPowerups;
	/// <summary>
	/// Spawned on its own timer while the farmer is close.
	/// </summary>
	public GameObject knockbackPowerup;

	/// <summary>
	/// Mean wait between general powerups.
	/// </summary>
	public float generalSpawnTime = 12f;
	/// <summary>
	/// The wait varies by up to this much either way.
	/// </summary>
	public float generalSpawnTimeVariance = 3f;
	/// <summary>
	/// Added to every wait per powerup already spawned, so they thin out as a round goes on.
	/// </summary>
	public float increasePerPowerupSpawned = 1f;
	/// <summary>
	/// Shortest wait between knockback powerups.
	/// </summary>
	public float minimumKnockbackDelay = 20f;
	/// <summary>
	/// Farmer height (local UI units; the screen runs from -960 to 960) above which a knockback
	/// may spawn.
	/// </summary>
	public float knockBackSpawnThresholdPosition = -700f;
}
