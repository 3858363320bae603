using UnityEngine;

/// <summary>
/// How a finger takes hold of a goat, in the goat's local UI units.
/// </summary>
public class CharacterTouchSettings : ScriptableObject
{
	/// <summary>
	/// Radius of the goat's touch collider, wider than the goat so a finger finds it easily.
	/// </summary>
	public float touchRadius = 150f;
	/// <summary>
	/// Where a held goat sits relative to the finger; above it, so the finger does not hide it.
	/// </summary>
	public Vector2 offsetFromFingerPosition = new Vector2(0f, 100f);
}
