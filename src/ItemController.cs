/*
 * Base for pooled items held by a spring. Init runs once, from Start if no one called it, and
 * caches sprites, colliders, body and spring. Entering the pool hides the item, disables
 * colliders, sleeps the body and drops its segment. Leaving reverses each of those steps. A
 * trigger hit returns the item to the pool under its object name unless the other collider is a
 * ComboBreaker, and helpers register and spawn pooled one-shot effects.
 */
using UnityEngine;

public class ItemController : PoolableItem
{
	[Header("Item Controller")]
	public SpringAttacher springSettings;
	
	protected UISprite[] mSprites;
	protected Collider2D[] mColliders;
	protected Rigidbody2D mBody;
	protected SpringJoint2D mSpring;
	
	private bool mInitialized;
	
	public Collider2D[] colliders{get{return mColliders;}}
	public Rigidbody2D body{get{return mBody;}}
	public SpringJoint2D spring{get{return mSpring;}}
	/// <summary>
	/// Returns the first sprite found by GetComponentsInChildren, which may belong to this object
	/// or any child.
	/// </summary>
	public UISprite sprite{get{return mSprites[0];}}
	
	private void Start()
	{
		if(!mInitialized)
			Init();
	}
	
	public override void Init()
	{
		mInitialized = true;
		
		//get sprites and colliders
		mSprites = GetComponentsInChildren<UISprite>();
		mColliders = GetComponentsInChildren<Collider2D>();
		
		//attach spring to rigidbody
		springSettings.AttachSpring(gameObject);
		
		// Read after AttachSpring so the spring joint it adds can be found.
		mBody = GetComponent<Rigidbody2D>();
		mSpring = GetComponent<SpringJoint2D>();
	}
	
	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		//ignore the trigger if it's a ComboBreaker
		if(other != null && other.name == "ComboBreaker")
			return;
		
		// The pool key is the object's name, so a renamed instance would go back under a different
		// key.
		ObjectPool.Instance.ReturnObject(gameObject.name, this);
	}
	
	public override void OnEnterPool()
	{
		base.OnEnterPool();
		
		//fade gameObject
		SetSpritesAlpha(0);
		
		//turn off colliders
		SetCollidersEnabled(false);
		
		//turn off rigidbody
		mBody.Sleep();
		
		// Cleared so a pooled item keeps no link to the segment that spawned it.
		parentSegment = null;
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		//show gameObject
		SetSpritesAlpha(1);
		
		//turn on colliders
		SetCollidersEnabled(true);
		
		//turn on rigidbody
		mSpring.enabled = true;
		
		mBody.isKinematic = false;
		
		mBody.WakeUp();
	}
	
	protected T SpawnEffectFromObjectPool<T>(string name, Transform parent = null) where T : MonoBehaviour
	{
		T effect = ObjectPool.Instance.GetObject<T>(name);
		// With no parent given, the effect goes under the item's segment, so parentSegment must be
		// set in that case.
		effect.transform.parent = parent != null ? parent : parentSegment.cachedTransform;
		NGUITools.MarkParentAsChanged(effect.gameObject);
		effect.transform.position = transform.position;
		
		return effect;
	}
	
	/// <summary>
	/// Registers a pool named after the effect. The factory clones it under this item's parent and
	/// runs Init, each get plays it, and destroying removes its object.
	/// </summary>
	protected void PoolEffect<T>(T effect, int capacity, int increment) where T : OneShotEffectController
	{
		//create new pool for this object
		ObjectPool.Instance.PoolNewObject(effect.name, () =>
		{
			//instantiate the effect as a non-prefab so we don't have to revert it
			T clone = NGUITools.AddChild(transform.parent.gameObject, effect.gameObject).GetComponent<T>();
			// Gives the clone the effect's name so it matches the pool key.
			clone.name = effect.name;
			
			clone.Init();
			
			return clone;
		}, (t) =>
		{
			t.Play();
		}, null, 
		(t) =>
		{
			NGUITools.Destroy(t.gameObject);
		}, capacity, increment);
	}
	
	public void SetCollidersEnabled(bool enabled)
	{
		for(int i = 0; i < mColliders.Length; i++)
			mColliders[i].enabled = enabled;
	}
	
	public void SetSpritesAlpha(float alpha)
	{
		for(int i = 0; i < mSprites.Length; i++)
			mSprites[i].alpha = alpha;
	}
}
