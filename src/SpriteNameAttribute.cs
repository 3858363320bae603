using UnityEngine;

/// <summary>
/// Marks a string field (or string array) as holding NGUI sprite names, for a sprite picker in the
/// inspector.
/// </summary>
public class SpriteNameAttribute : PropertyAttribute
{
}
