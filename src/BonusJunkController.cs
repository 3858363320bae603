using System.Collections;
using UnityEngine;

[RequireComponent(typeof(JunkFlyingController), typeof(UISprite))]
public class BonusJunkController : ItemController
{
	[Header("Junk Controller")]
	public BurstPoolValues burstEffectPoolValues;
	public BurstPoolValues hitEffectPoolValues;
	
	[System.Serializable]
	public struct BurstPoolValues
	{
		public int capacity, increment;
	}
	
	public UISprite shadowSprite;
	
	[HideInInspector] public UIPanel uiPanel;
	
	
	public ExtendedAudioClip[] coinVOCallouts;
	
	
	private JunkFlyingController mFlyController;
	private string mSpriteName;
	private int mOriginalDepth;
	private bool mFrenzyMode;//used in JUNK FRENZY POWERUP
	private Coroutine mFrenzyRoutine;//used in JUNK FRENZY POWERUP
	
	public override void Init()
	{
		base.Init();
		
		mFlyController = GetComponent<JunkFlyingController>();
		mSpriteName = mSprites[0].spriteName;
		mOriginalDepth = mSprites[0].depth;
		
		AudioClipManager.Instance.AddEffect(coinVOCallouts);
		
		if(mFlyController != null && mFlyController.tweens.Length > 0)
		{
			// The end of the first fly tween marks the end of the flight. It is registered once
			// here, and reuse does not register it again.
			mFlyController.tweens[0].AddOnFinished(OnFlipComplete);
		}
	}
	
	public override void OnTriggerEnter2D(Collider2D other)
	{
		//ignore the trigger if it's a ComboBreaker
		if(other != null && other.name != "ComboBreaker")
			Collect();
	}
	
	private void Collect()
	{
		AudioClipManager.Instance.PlayEffect("nggs_collectcoinv1", true);
		float randomCalloutChance = Random.Range(0f, 1f);
		
		// About a 10% chance per coin of a voice callout.
		if(randomCalloutChance < 0.1f)
			Announcer.PlayAnnouncement(coinVOCallouts.GetRandomElement().referenceName);
		
		// Frenzy ends before the flight so its coroutine cannot also return the coin to the pool,
		// and the body gets its default settings back.
		if(mFrenzyMode)
			EndFrenzyMode();
		
		if(mFlyController != null)
		{
			//setup ui panel thingers
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("UI"));
			transform.parent = uiPanel.cachedTransform;
			NGUITools.MarkParentAsChanged(gameObject);
			
			// One above the character's depth, so the coin draws over the character while flying.
			mSprites[0].depth = Rope.Current.head.GetComponent<Character>().depth + 1;
			
			shadowSprite.alpha = 0;
			
			//remove from spawned items
			if(parentSegment != null)
				parentSegment.itemCollection.spawnedItems.Remove(this);
			
			mFlyController.SetEnabled(true);
			
			SetCollidersEnabled(false);
			spring.enabled = false;
		}else
			//otherwise, just return it like any other item
			base.OnTriggerEnter2D(null);
	}
	
	private void OnFlipComplete()
	{
		mFlyController.SetEnabled(false);
		
		//then return it to the spawner's object pool
		base.OnTriggerEnter2D(null);
		
		//announce the junk was collected
		Messenger.Broadcast("onCollectCoin");
	}
	
	public override void OnEnterPool()
	{
		base.OnEnterPool();
		
		spring.enabled = false;
		mFlyController.SetEnabled(false);
		
		//revert depth back to what it was
		mSprites[0].depth = mOriginalDepth;
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		mSprites[0].spriteName = mSpriteName;
		
		spring.enabled = true;
		
		shadowSprite.alpha = 1;
	}
	
	//for the junk frenzy powerup
	public void EnableFrenzyMode()
	{
		spring.enabled = false;
		mBody.gravityScale = 0.2f;
		mBody.mass = 1;
		mBody.drag = 0;
		mBody.interpolation = RigidbodyInterpolation2D.Interpolate;
		
		mFrenzyMode = true;
		
		mFrenzyRoutine = StartCoroutine(UpdateFrenzyMode());
	}
	
	//modify the item until it leaves the bottom of the screen.  After that, return to the object pool
	private IEnumerator UpdateFrenzyMode()
	{
		while(true)
		{
			//wait until the object is out of the player's view
			if(transform.position.y < -1.5f)
			{
				EndFrenzyMode();
				
				base.OnTriggerEnter2D(null);
				
				break;
			}
			else
				yield return 0;
		}
	}
	
	public void EndFrenzyMode()
	{
		// This can run from inside UpdateFrenzyMode itself. That coroutine then still finishes its
		// current step before stopping.
		if(mFrenzyRoutine != null)
			StopCoroutine(mFrenzyRoutine);
		
		mFrenzyRoutine = null;
		
		//reset body to default
		springSettings.rigidbody.ApplySettings(mBody);
		
		mFrenzyMode = false;
	}
}
