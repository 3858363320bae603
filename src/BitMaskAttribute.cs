using UnityEngine;

/// <summary>
/// Shows an enum field as a set of flags of the given [Flags] enum type in the inspector.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
	public System.Type propType;

	public BitMaskAttribute(System.Type aType)
	{
		propType = aType;
	}
}
