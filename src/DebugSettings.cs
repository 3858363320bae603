/// <summary>
/// Switches meant for trying out play styles during development.
/// </summary>
public static class DebugSettings
{
	/// <summary>
	/// What a goat does once no finger holds it: stay where it was let go, or trail its partner.
	/// </summary>
	public enum CharacterFollowMode
	{
		ANCHOR_IN_PLACE,
		FOLLOW_BEHIND
	}

	/// <summary>
	/// Starts as FOLLOW_BEHIND, so one finger can steer both goats; the options panel that could
	/// switch it removes itself at start.
	/// </summary>
	public static CharacterFollowMode followMode = CharacterFollowMode.FOLLOW_BEHIND;
}
