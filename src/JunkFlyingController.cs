/*
 * Flies a collected item to the coin bank sprite. Enabling aims the position tween from the
 * current spot to the bank's transform and the width and height tweens from the sprite's size to
 * the bank's size, then plays every tween. It also hooks the pause and unpause messages so the
 * flight freezes with the game. Disabling rewinds and stops the tweens and removes those hooks.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class JunkFlyingController : MonoBehaviour 
{
	public UITweener[] tweens;
	
	private Transform mCachedTransform;
	private UISprite mCachedSprite;
	
	private void Awake()
	{
		mCachedTransform = transform;
		mCachedSprite = GetComponent<UISprite>();
	}
	
	#region Public Methods
	
	public void SetEnabled(bool enabled)
	{
		if(enabled)//player collects the item
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				//set up tween i to go towards the coin bank
				if(tweens[i] is TweenTransformPosition)
				{
					TweenTransformPosition tween = (TweenTransformPosition)tweens[i];
					// The start is read at enable time, so the flight begins wherever the item
					// currently is.
					tween.from = mCachedTransform.position;
					
					tween.to = CoinBankCoinSprite.Current.transform;
				}else if(tweens[i] is TweenWidth)
				{
					TweenWidth tween = (TweenWidth)tweens[i];
					tween.from = mCachedSprite.width;
					
					tween.to = CoinBankCoinSprite.Current.width;
				}else if(tweens[i] is TweenHeight)
				{
					TweenHeight tween = (TweenHeight)tweens[i];
					tween.from = mCachedSprite.height;
					
					tween.to = CoinBankCoinSprite.Current.height;
				}
				
				tweens[i].PlayForward();
			}
			
			// Turns the component and tweens on at once, since the flight begins while the game is
			// running.
			OnUnpause();
			
			Messenger.AddListener("onGamePaused", OnPause);
			Messenger.AddListener("onGameUnpaused", OnUnpause);
		}else//puts item can back in original position
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				// Rewinding before disabling makes the next flight start from its start values.
				tweens[i].ResetToBeginning();
				tweens[i].enabled = false;
			}
			
			// Leaves the component and tweens disabled until the next SetEnabled(true).
			OnPause();
			
			Messenger.RemoveListener("onGamePaused", OnPause);
			Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		}
	}

	#endregion
	
	#region Private Methods
	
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
