/*
 * Plays the selection sound effect when Play is called.
 */
using UnityEngine;
public class PlayButtonClick : MonoBehaviour {
	
	public void Play(){
		AudioClipManager.Instance.PlayEffect("nggs_selectionv7", true);
	}
}
