using UnityEngine;
using System.Collections;

/// <summary>
/// Harmful item. Unless a powerup has faded it, touching it breaks an active chain or knocks the
/// item off screen.
/// </summary>
public class BadItemController : ItemController
{
	private bool mIsFaded;
	
	public bool isFadedOut
	{
		get{return mIsFaded;}
		set{SetIsFaded(value);}
	}
	
	public bool isDisabledByPowerup{get;set;}
	
	[HideInInspector] public UIPanel uiPanel;
	
	public override void OnTriggerEnter2D(Collider2D other)
	{
		if(other != null && other.name == "ComboBreaker")
			return;
		
		//only knock it off if it isn't disabled by a powerup
		if(!isDisabledByPowerup)
			//if the rope is being used as a chain, then break it and keep going!
			if(Rope.Current.chainActive)
				Rope.Current.BreakChain();
			else
			{
				Messenger.Broadcast("onBadItemCollected");
				KnockOffScreen();
			}
	}
	
	private void SetIsFaded(bool faded)
	{
		if(faded)
		{
			SetSpritesAlpha(0.4f);
			SetCollidersEnabled(false);
		}
		else 
		{
			SetSpritesAlpha(1);
			SetCollidersEnabled(true);
		}
		
		// The faded state and the powerup flag always change together, so a faded item ignores
		// triggers until it is unfaded.
		mIsFaded = isDisabledByPowerup = faded;
	}
	
	public void KnockOffScreen()
	{
		//disable spring and reduce gravity affect
		spring.enabled = false;
		mBody.gravityScale = 0.2f;
		mBody.mass = 1;
		mBody.drag = 0;
		mBody.interpolation = RigidbodyInterpolation2D.Interpolate;
		
		//turn off colliders
		SetCollidersEnabled(false);
		
		//remove from spawned items
		if(parentSegment != null)
			parentSegment.badItemCollection.spawnedItems.Remove(this);
		
		//blast it off!
		Vector2 direction = Vector2.zero;
		// Pushes away from the screen centre; an item at exactly x = 0 goes left.
		direction.x = transform.position.x > 0 ? 1 : -1;
		// The push tilts upward by 0 to 40 degrees on either side. For example, (1,0) turned by 30
		// degrees becomes about (0.87, 0.5).
		direction = Quaternion.AngleAxis(Random.Range(direction.x > 0 ? 40f : -40f, 0f), Vector3.forward) * direction;
		mBody.AddForce(direction, ForceMode2D.Impulse);
		
		//setup UI panel thingers
		NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("UI"));
		// Moved under the UI panel for the flight out. MarkParentAsChanged makes NGUI pick up the
		// new panel.
		transform.parent = uiPanel.cachedTransform;
		NGUITools.MarkParentAsChanged(gameObject);
		
		//start the despawn process
		StartCoroutine(DelayDespawn());
	}
	
	private IEnumerator DelayDespawn()
	{
		// Default body settings are restored before pooling, so the next spawn does not keep the
		// low gravity.
		yield return new WaitForSeconds(2);//wait enough time for it to leave the player's view
		
		//reset body to default
		springSettings.rigidbody.ApplySettings(mBody);
		
		//return it to the pool for reuse
		PoolableItem.ReturnCopyToPool<ItemController>(this);
	}
}
