using UnityEngine;

/// <summary>
/// The sound each kind of powerup makes when picked up, shared by the pickup prefabs.
/// </summary>
public class PickupSoundSettings : ScriptableObject
{
	public ExtendedAudioClip boostPickupSound;
	public ExtendedAudioClip convertPickupSound;
	public ExtendedAudioClip funnelPickupSound;
	public ExtendedAudioClip ghostPickupSound;
	public ExtendedAudioClip hoverPickupSound;
	public ExtendedAudioClip KnockbackPickupSound;
	public ExtendedAudioClip MultiplierPickupSound;
	public ExtendedAudioClip netPickupSound;
	public ExtendedAudioClip ropeUpgradePickupSound;
	public ExtendedAudioClip slowPickupSound;
	public ExtendedAudioClip spawnItemsPickupSound;
	public ExtendedAudioClip unlockPickupSound;
	public ExtendedAudioClip vacuumPickupSound;
}
