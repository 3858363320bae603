/*
 * Moves a boat once both rope characters are inside its collided flag. Enable starts a coroutine
 * that checks every 0.2 s until the head and tail both collide. It then hands over to a coroutine
 * that plays the loop sound and raises the boat at the scroller's current speed until it reaches
 * endYPosition. Disable, also hooked to onGameOver, stops the running coroutine and the sound.
 */
using System.Collections;
using UnityEngine;

public class RiverBoat : MonoBehaviour {

	[SerializeField]
	private CharacterCollidedFlag collidedFlag;

	[SerializeField]
	private float endYPosition;

	[SerializeField]
	private ExtendedAudioClip audioLoop;

	private Character mCharacter1;
	private Character mCharacter2;
	
	private Coroutine mUpdateRoutine;
	
	private SegmentScroller mScroller;

	void Start() {
		mCharacter1 = Rope.Current.head.GetComponent<Character>();
		mCharacter2 = Rope.Current.tail.GetComponent<Character>();

		mScroller = FindObjectOfType<SegmentScroller>();
		AudioClipManager.Instance.AddEffect(audioLoop);
	}

	public void Enable() {
		if(mUpdateRoutine != null) {
			// Stops any earlier run so repeated Enable calls do not start two polling loops.
			StopCoroutine(mUpdateRoutine);
		}
		
		mUpdateRoutine = StartCoroutine(CheckForGoats());
		
		// Paired with RemoveListener in Disable.
		Messenger.AddListener("onGameOver", Disable);
	}

	public void Disable() {
		if(mUpdateRoutine != null) {
			StopCoroutine(mUpdateRoutine);
		}
		
		AudioClipManager.Instance.StopEffect(audioLoop);
		
		Messenger.RemoveListener("onGameOver", Disable);
	}
	
	IEnumerator CheckForGoats() {
		while(true) {
			yield return new WaitForSeconds(0.2f);
			if(collidedFlag.IsCharacterColliding(mCharacter1) && collidedFlag.IsCharacterColliding(mCharacter2)) {
				break;
			}
		}
		
		// The move coroutine is stored in the same field, so Disable stops whichever phase is
		// running.
		mUpdateRoutine = StartCoroutine(MoveBoat());
	}

	IEnumerator MoveBoat() {
		AudioClipManager.Instance.PlayEffect(audioLoop, true);
		
		while(transform.localPosition.y < endYPosition) {
			transform.localPosition += Vector3.up * mScroller.CurrentSpeed * Time.deltaTime;
			yield return null;
		}
		
		AudioClipManager.Instance.StopEffect(audioLoop);
		
		mUpdateRoutine = null;
	}
}
