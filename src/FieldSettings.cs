using UnityEngine;

/// <summary>
/// Tuning of the playing field: the environment's tile set, the difficulty ramp, the scroll speed,
/// the bad-item slowdown and scoring. Distances are UI units, which are pixels of the 1080 x 1920
/// portrait screen.
/// </summary>
public class FieldSettings : ScriptableObject
{
	[Header("Environment")]
	public TileSetSettings tileSet;

	[Header("Difficulty")]
	public int minumumDifficulty = 1;
	public int maximumDifficulty = 5;
	/// <summary>
	/// Seconds of play (after the tutorial) until EvaluateDifficulty reaches maximumDifficulty.
	/// </summary>
	public float timeToMaxDifficulty = 120f;
	/// <summary>
	/// Chance that the next segment is one level harder than the current difficulty.
	/// </summary>
	public float chanceOfOneLevelLower = 0.25f;
	/// <summary>
	/// Chance that the next segment is two levels harder than the current difficulty.
	/// </summary>
	public float chanceOfTwoLevelsLower = 0.1f;

	/// <summary>
	/// Scroll speed at the start of a round, in UI units per second.
	/// </summary>
	[Header("Speed")]
	public float scrollSpeedStart = 400f;
	/// <summary>
	/// Scroll speed gained per second of play, in UI units per second per second.
	/// </summary>
	public float scrollSpeedAcceleration = 3f;
	/// <summary>
	/// Seconds each bad item adds to the slowdown.
	/// </summary>
	public float badItemSlowdownTime = 2f;
	/// <summary>
	/// Factor on the scroll speed while slowed down; the farmer runs 1 / this faster meanwhile.
	/// </summary>
	public float badItemSlowdownMultiplier = 0.6f;

	/// <summary>
	/// Coins earned per point of final score.
	/// </summary>
	[Header("Scoring")]
	public float pointToCoinRatio = 0.5f;
	public int scorePerJunk = 1;

	/// <summary>
	/// The difficulty at a point of the ramp, t01 = play time / timeToMaxDifficulty: a staircase of
	/// equal steps from minumumDifficulty at 0 to maximumDifficulty at 1 and after.
	/// </summary>
	public int EvaluateDifficulty(float t01)
	{
		return minumumDifficulty + Mathf.FloorToInt(Mathf.Clamp01(t01) * (maximumDifficulty - minumumDifficulty));
	}
}
