/*
 * Component that tags its game object with a pickup type.
 */
using UnityEngine;

public class PickupType : MonoBehaviour {
	public Enums.PickupType type;
}
