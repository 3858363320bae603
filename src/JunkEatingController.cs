using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an eaten item to the nearer rope end with its tweens, and follows game pause.
/// </summary>
public class JunkEatingController : MonoBehaviour 
{
	public UITweener[] tweens;
	public Transform targetCharacter{get;private set;}
	
	private Transform mCachedTransform;
	
	private void Awake()
	{
		mCachedTransform = transform;
	}
	
	#region Public Methods
	
	public void SetEnabled(bool enabled)
	{
		if(enabled)//player collects the item
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				//set up tween i to go towards the closest character's head
				if(tweens[i] is TweenTransformPosition)
				{
					TweenTransformPosition tween = (TweenTransformPosition)tweens[i];
					
					Vector3 toHead = Rope.Current.head.position - mCachedTransform.position;
					Vector3 toTail = Rope.Current.tail.position - mCachedTransform.position;
					
					tween.from = mCachedTransform.position;
					
					// Squared lengths compare the same way as lengths without a square root; a tie
					// goes to the tail.
					if(toHead.sqrMagnitude < toTail.sqrMagnitude)
					{
						tween.to = Rope.Current.head;
						targetCharacter = Rope.Current.head;
						// Head pairs with character 1 and tail with character 2.
						StartCoroutine(JunkAte(tweens[i].duration, CharacterSpawner.Current.spawnedCharacter1));
					}
					else
					{
						tween.to = Rope.Current.tail;
						targetCharacter = Rope.Current.tail;
						StartCoroutine(JunkAte(tweens[i].duration, CharacterSpawner.Current.spawnedCharacter2));
					}
				}
				
				tweens[i].PlayForward();
			}
			
			// Tweens run at once. Pause listeners exist only while enabled, so pooled items ignore
			// pauses.
			OnUnpause();
			
			Messenger.AddListener("onGamePaused", OnPause);
			Messenger.AddListener("onGameUnpaused", OnUnpause);
		}else//puts item can back in original position
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				// Resetting and disabling leaves every tween at its start values.
				tweens[i].ResetToBeginning();
				tweens[i].enabled = false;
			}
			
			OnPause();
			
			Messenger.RemoveListener("onGamePaused", OnPause);
			Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		}
	}

	#endregion
	
	#region Private Methods
	
	//the character doesn't eat the junk until it reaches the character's mouth, so a delay is needed
	private IEnumerator JunkAte(float duration, Character character)
	{
		//announce that junk has been collected
		Announcer.AnnounceJunkCollected();
		
		yield return new WaitForSeconds(duration);
		
		//then broadcast the message that junk has been eaten
		Messenger.Broadcast("onJunkAte", character);
	}
	
	private void OnPause()
	{
		enabled = false;
		
		for(int i = 0; i < tweens.Length; i++)
			tweens[i].enabled = false;
	}
	
	private void OnUnpause()
	{
		enabled = true;
		
		for(int i = 0; i < tweens.Length; i++)
			tweens[i].enabled = true;
	}
	
	#endregion
}
