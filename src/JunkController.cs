using System.Collections;
using UnityEngine;

[RequireComponent(typeof(JunkEatingController), typeof(UISprite))]
public class JunkController : ItemController 
{
	[Header("Junk Controller")]
	public ParticleBurstController hitEffect;
	public BurstPoolValues hitEffectPoolValues;
	
	[System.Serializable]
	public struct BurstPoolValues
	{
		public int capacity, increment;
	}
	
	public UISprite shadowSprite;
	
	[HideInInspector] public UIPanel uiPanel;
	
	private JunkEatingController mEatController;
	private string mSpriteName;
	private int mOriginalDepth;
	private bool mFrenzyMode;//used in JUNK FRENZY POWERUP
	private Coroutine mFrenzyRoutine;//used in JUNK FRENZY POWERUP
	
	public override void Init()
	{
		base.Init();
		
		// Hit burst pool, keyed by the effect's name.
		PoolEffect(hitEffect, hitEffectPoolValues.capacity, hitEffectPoolValues.increment);
		
		mEatController = GetComponent<JunkEatingController>();
		mSpriteName = mSprites[0].spriteName;
		mOriginalDepth = mSprites[0].depth;
		
		if(mEatController != null && mEatController.tweens.Length > 0)
		{
			mEatController.tweens[0].AddOnFinished(OnFlipComplete);
		}
	}
	
	public override void OnTriggerEnter2D(Collider2D other)
	{
		//ignore the trigger if it's a ComboBreaker
		if(other != null && other.name == "ComboBreaker")
		{
			//announce the combo has ended
			Announcer.AnnounceCombo(ScoreLabel.Current.currentCombo);
			ScoreLabel.Current.ResetCombo();
		}else
		{
			// other must be non-null here.
			RopeLineSource rls = other.GetComponent<RopeLineSource>();
			
			Messenger.Broadcast("onItemCollected");
			
			// A net rope's source makes it stick to the net. Otherwise it is eaten only while the
			// main rope's net is off, and is left alone when that net is on.
			if(rls != null && rls.sourceRope.netActive)
				StartCoroutine(AttachToNet(rls.sourceRope));
			else if(!Rope.Current.netActive)
				EatJunk();
		}
	}
	
	protected virtual void EatJunk()
	{
		//add to player's score
		Messenger.Broadcast<int>("onScoreAdded", GameManager.Instance.fieldSettings.scorePerJunk);
		
		if(mFrenzyMode)
			EndFrenzyMode();
		
		if(mEatController != null)
		{
			//setup ui panel thingers
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("UI"));
			transform.parent = uiPanel.cachedTransform;
			NGUITools.MarkParentAsChanged(gameObject);
			
			// One above the character's depth, so it draws over the character while flying in.
			mSprites[0].depth = Rope.Current.head.GetComponent<Character>().depth + 1;
			
			shadowSprite.alpha = 0;
			
			//remove from spawned items
			if(parentSegment != null)
				parentSegment.itemCollection.spawnedItems.Remove(this);
			
			mEatController.SetEnabled(true);
			
			SetCollidersEnabled(false);
			spring.enabled = false;
		}else
			//otherwise, just return it like any other item
			base.OnTriggerEnter2D(null);
	}
	
	//for the net powerup
	private IEnumerator AttachToNet(Rope rope)
	{
		//get closest node of the net
		int closestIndex = rope.GetClosestNodeIndex(transform.position);
		
		// Parented to the nearest node so it moves with the net.
		transform.parent = rope.nodes[closestIndex];
		
		//figure out where the net is if the other rope will attach to it
		Rope otherRope = rope == Rope.Current ? NetPowerupRope.Current : Rope.Current;
		// Uses the same node index on the other rope, so both ropes need more than closestIndex
		// nodes.
		Vector3 toOtherRope = otherRope.nodes[closestIndex].position - rope.nodes[closestIndex].position;

		//force the object onto the net a bit
		transform.position += toOtherRope * Random.Range(0.2f, 0.45f);
		
		//stop updating with spring or physics
		spring.enabled = false;
		mBody.isKinematic = true;
		SetCollidersEnabled(false);
		
		//remove from spawned items
		parentSegment.itemCollection.spawnedItems.Remove(this);
		
		GameData.currentCollectedInNet++;
		
		//not bothering with cancel if the rope goes off the screen
		
		//wait until the net is done
		while(rope.netActive)	yield return 0;
		
		// Every item in the net runs this. The first to get here records the count and resets it,
		// so the rest compare 0.
		if(GameData.currentCollectedInNet > GameData.mostCollectedInNetAtOnce)
			GameData.mostCollectedInNetAtOnce = GameData.currentCollectedInNet;
		
		GameData.currentCollectedInNet = 0;
		
		//then eat it
		EatJunk();
	}
	
	private void OnFlipComplete()
	{
		SpawnEffectFromObjectPool<ParticleBurstController>(hitEffect.name);
		mEatController.SetEnabled(false);
		
		//then return it to the spawner's object pool
		base.OnTriggerEnter2D(null);
	}
	
	public override void OnEnterPool()
	{
		base.OnEnterPool();
		
		spring.enabled = false;
		mEatController.SetEnabled(false);
		
		//revert depth back to what it was
		mSprites[0].depth = mOriginalDepth;
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		// Scale and native sprite size are restored because the tweens change size.
		transform.localScale = Vector3.one;
		mSprites[0].spriteName = mSpriteName;
		mSprites[0].MakePixelPerfect();
		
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
		if(mFrenzyRoutine != null)
			StopCoroutine(mFrenzyRoutine);
		
		mFrenzyRoutine = null;
		
		//reset body to default
		springSettings.rigidbody.ApplySettings(mBody);
		
		mFrenzyMode = false;
	}
	
	public void PlayPopInAnimation(bool playForward = true, bool returnToPoolOnComplete = false)
	{
		float maxDuration = 0;
		
		//reset tween properties and play a tween
		for(int i = 0; i < mEatController.tweens.Length; i++)
		{
			UITweener tween = mEatController.tweens[i];
			
			// Only size tweens. playForward rewinds them to factor 1 and plays in reverse; false
			// plays them from 0 forward.
			if(tween is TweenHeight || tween is TweenWidth)
			{
				//actually PLAY the tweens
				if(playForward)
				{
					tween.tweenFactor = 1;
					tween.PlayReverse();
				}
				else
				{
					tween.tweenFactor = 0;
					tween.PlayForward();
				}
				
				if(tween.duration > maxDuration)
					maxDuration = tween.duration;
			}
		}
		
		//return the item to the pool if requested
		if(returnToPoolOnComplete)
			StartCoroutine(Extensions.DelayedAction(maxDuration, () => PoolableItem.ReturnCopyToPool<ItemController>(this)));
	}
}
