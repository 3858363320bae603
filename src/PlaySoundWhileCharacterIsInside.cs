/*
 * Plays a sound effect while any Character-layer collider is inside this object's triggers,
 * counting entries and exits so overlapping colliders start it once and stop it only when the
 * count reaches zero.
 */
using UnityEngine;

public class PlaySoundWhileCharacterIsInside : MonoBehaviour
{
	[SerializeField]
	private string sound;
	
	private int triggersInside;
	private LayerMask characterLayer;
	
	private void Awake ()
	{
		this.characterLayer = LayerMask.NameToLayer("Character");
	}
	
	public void OnTriggerEnter2D( Collider2D other )
	{
		if( other.gameObject.layer != characterLayer )
			return;

		if( this.triggersInside <= 0)
		{
			this.triggersInside = 0;
			AudioClipManager.Instance.PlayEffect(this.sound, true);
		}
		
		this.triggersInside++;
	}
	
	public void OnTriggerExit2D( Collider2D other )
	{
		if( other.gameObject.layer != characterLayer )
			return;

		this.triggersInside--;
		
		if( this.triggersInside <= 0 )
			AudioClipManager.Instance.StopEffect(this.sound);
	}
}
