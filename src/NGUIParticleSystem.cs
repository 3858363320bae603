/*
 * Runs a 2D particle effect built from pooled NGUI sprites. Start creates maxParticles sprites
 * once and subscribes each enabled component's Enable, Update and Disable hooks to every
 * particle's delegates, so one component's behavior applies to all particles. Each frame, Update
 * ages the live particles and moves expired ones out of the live range. It then activates idle
 * ones, either all at once for oneShot or at emissionRate per second. The array keeps live
 * particles before mActiveIndex and idle ones after it, and particles are shown and hidden through
 * alpha rather than destroyed.
 */
using UnityEngine;

using Vectrosity;

[RequireComponent(typeof(UIWidget))]
public class NGUIParticleSystem : MonoBehaviour
{
	/// <summary>
	/// Wraps one pooled sprite; components affect it only through the onEnable, onUpdate and
	/// onDisable delegates, which Activate, Update and Deactivate invoke.
	/// </summary>
	private class NGUIParticle
	{
		public Transform transform;
		public UISprite sprite;
		/// <summary>
		/// Seconds since Activate; Deactivate sets it back to zero.
		/// </summary>
		private float timeAlive;
		public float lifetime;
		/// <summary>
		/// Cached 1/lifetime so percentComplete is a multiply; with lifetime 2 and timeAlive 0.5 it
		/// gives 0.25.
		/// </summary>
		private float lifetimeInverse;
		public Vector2 velocity;
		public Vector2 gravity {get; set; }
		public float gravityMultiplier;
		public float rotation;
		
		public NGUIParticle(global::UISprite sprite)
		{
			this.transform = sprite.transform;
			this.sprite = sprite;
			// Starts transparent so the sprite stays invisible until Activate.
			this.sprite.alpha = 0;
			this.velocity = Vector2.zero;
			this.gravityMultiplier = 1;
			this.rotation = 0;
			this.lifetime = 1;
			this.timeAlive = 0;
			
			// Empty delegates start each chain, so += can add to them and invoking them never
			// meets null.
			this.onEnable = delegate(NGUIParticle particle) {
			};
			this.onUpdate = delegate(NGUIParticle particle, float dt) {
			};
			this.onDisable = delegate(NGUIParticle particle) {
			};
		}
		
		public bool active
		{
			get{return this.sprite.enabled;}
		}
		
		public float percentComplete
		{
			get{return this.timeAlive * this.lifetimeInverse;}
		}
		
		public void Activate (float lifetime, string spriteName)
		{
			this.lifetime = lifetime;
			this.lifetimeInverse = 1/lifetime;
			this.sprite.spriteName = spriteName;
			// Alpha is set to 1 before onEnable runs, so components that set alpha or color in
			// Enable can replace it.
			this.sprite.alpha = 1;
			this.onEnable(this);
		}
		public void Deactivate ()
		{
			this.onDisable(this);
			this.sprite.alpha = 0;
			this.timeAlive = 0;
		}
		
		/// <summary>
		/// Returns false and deactivates once timeAlive reaches lifetime; on that frame onUpdate is
		/// skipped, so the particle keeps the look it had the frame before.
		/// </summary>
		public bool Update(float dt)
		{
			this.timeAlive += dt;
			
			if( this.timeAlive >= this.lifetime )
			{
				this.Deactivate();
				return false;
			}
			
			this.onUpdate(this, dt);
			
			return true;
		}
		
		public global::NGUIParticleSystem.ParticleDelegate onEnable;
		public global::NGUIParticleSystem.ParticleUpdateDelegate onUpdate;
		public global::NGUIParticleSystem.ParticleDelegate onDisable;
	}

	// Inner workings
	private delegate void ParticleDelegate(NGUIParticle particle);
	private delegate void ParticleUpdateDelegate(NGUIParticle particle, float delta);
	
	[System.Serializable]
	private abstract class NGUIParticleSystemComponent
	{
		/// <summary>
		/// Read only when Start or SetMaxParticles creates a particle; toggling it later does not
		/// rewire particles that already exist.
		/// </summary>
		public bool enabled;
		[HideInInspector]
		public NGUIParticleSystem system;
		[HideInInspector]
		public bool worldSpace;

		public virtual void Init () {;}
		public virtual void Enable (NGUIParticle particle) {;}
		public virtual void Disable (NGUIParticle particle) {;}
		public virtual void Update (NGUIParticle particle, float delta) {;}
		
		/// <summary>
		/// These flags tell the wiring loops which hooks to subscribe; a hook whose flag stays
		/// false is never called, even if it is overridden.
		/// </summary>
		public virtual bool addEnable {get{return false;}}
		public virtual bool addUpdate {get{return false;}}
		public virtual bool addDisable {get{return false;}}
	}
	
	[System.Serializable]
	private class NGUIParticleSystemEmitterComponent : NGUIParticleSystemComponent
	{
		[SerializeField]
		private UIWidget emitter;
		
		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			// Falls back to the system's own widget when no emitter widget is assigned; the point
			// is asked for in world or local coordinates to match how the particle is placed
			// below.
			var emitPoint = (this.emitter != null? this.emitter.GetRandomPointInside(this.worldSpace) : this.system.systemWidget.GetRandomPointInside(this.worldSpace));
			
			if(this.worldSpace)
				particle.transform.position = emitPoint;
			else
				particle.transform.localPosition = emitPoint;
		}

		public override bool addEnable {get{return true;}}
	}
	
	[System.Serializable]
	private class NGUIParticleSystemVelocityComponent : NGUIParticleSystemComponent
	{
		public Vector2 minimumVelocity;
		public Vector2 maximumVelocity;
		public float drag;

		public override void Init ()
		{
			if( this.worldSpace )
			{
				// In world space the range is read as a direction in the parent's local space:
				// transforming it as a point and subtracting the parent's world position drops the
				// translation and keeps rotation and scale. The fields are overwritten with the
				// world values.
				this.minimumVelocity = this.system.transform.parent.TransformPoint (this.minimumVelocity) - this.system.transform.parent.position;
				this.maximumVelocity = this.system.transform.parent.TransformPoint (this.maximumVelocity) - this.system.transform.parent.position;
			}
		}
		
		public override void Enable (NGUIParticle particle)
		{
			var velocity = particle.velocity;
			// Each axis is drawn on its own, so velocities fill the rectangle between the two
			// corner vectors.
			velocity.x = Random.Range (this.minimumVelocity.x, this.maximumVelocity.x);
			velocity.y = Random.Range (this.minimumVelocity.y, this.maximumVelocity.y);
			particle.velocity = velocity;
		}

		public override void Update (NGUIParticle particle, float delta)
		{
			// Drag scales speed by 1 - drag*delta each frame; with drag 2 and delta 0.1 the
			// velocity drops to 80 percent.
			particle.velocity.x *= 1 - this.drag * delta;
			particle.velocity.y *= 1 - this.drag * delta;
			
			if(this.worldSpace)
				particle.transform.position += (Vector3)particle.velocity * delta;
			else
				particle.transform.localPosition += (Vector3)particle.velocity * delta;
		}
		
		public override bool addEnable {get{return true;}}
		public override bool addUpdate {get{return true;}}
	}

	[System.Serializable]
	private class NGUIParticleSystemGravityComponent : NGUIParticleSystemComponent
	{
		public float minimumGravityMultiplier = 1;
		public float maximumGravityMultiplier = 1;
		
		/// <summary>
		/// Shared by all particles and recomputed on every Enable, so it follows changes to
		/// Physics2D.gravity or to the parent transform made between emissions.
		/// </summary>
		private Vector2 gravity = Vector2.zero;
		
		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			this.gravity = this.worldSpace? (Vector2)this.system.transform.parent.TransformPoint(Physics2D.gravity) - (Vector2)this.system.transform.parent.position : Physics2D.gravity;
			// particle.gravity holds the speed gained from gravity so far, so it restarts at zero
			// on each activation.
			particle.gravity = Vector2.zero;
			particle.gravityMultiplier = Random.Range (this.minimumGravityMultiplier, this.maximumGravityMultiplier);
		}

		public override void Update (NGUIParticle particle, float delta)
		{
			// Adds gravity times the particle's multiplier to that speed, then moves by it, giving
			// a steady acceleration on top of the velocity component's motion.
			particle.gravity += particle.gravityMultiplier * this.gravity * delta;
			
			if(this.worldSpace)
				particle.transform.position += (Vector3)particle.gravity * delta;
			else
				particle.transform.localPosition += (Vector3)particle.gravity * delta;
		}
		
		public override bool addEnable {get{return true;}}
		public override bool addUpdate {get{return true;}}
	}

	[System.Serializable]
	private class NGUIParticleSystemRotationComponent : NGUIParticleSystemComponent
	{
		public float minimumRotation;
		public float maximumRotation;
		public float drag;

		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			// rotation is an angular speed in degrees per second about the sprite's local z axis;
			// drag reduces it the same way velocity drag does.
			particle.rotation = Random.Range (this.minimumRotation, this.maximumRotation);
		}

		public override void Update (NGUIParticle particle, float delta)
		{
			particle.rotation *= 1 - this.drag * delta;
			particle.transform.Rotate(Vector3.forward, particle.rotation * delta);
		}
		
		public override bool addEnable {get{return true;}}
		public override bool addUpdate {get{return true;}}
	}
	
	[System.Serializable]
	private class NGUIParticleSystemColorComponent : NGUIParticleSystemComponent
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public AnimationCurve colorOverLifetime = AnimationCurve.Linear(0,0,1,1);

		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			particle.sprite.color = Color.Lerp(this.startColor, this.endColor, this.colorOverLifetime.Evaluate(0));
		}

		public override void Update (NGUIParticle particle, float delta)
		{
			// When both colors are equal the color set in Enable stays right, so the per-frame
			// lerp is skipped; Color.Lerp clamps t, so curve values outside 0 to 1 hold the end
			// colors.
			if( this.startColor != this.endColor )
				particle.sprite.color = Color.Lerp(this.startColor, this.endColor, this.colorOverLifetime.Evaluate(particle.percentComplete));
		}
		
		public override bool addEnable {get{return true;}}
		public override bool addUpdate {get{return true;}}
	}
	
	[System.Serializable]
	private class NGUIParticleSystemAlphaComponent : NGUIParticleSystemComponent
	{
		/// <summary>
		/// The default curve rises from 0 to 1, so particles fade in over their lifetime unless the
		/// curve is edited.
		/// </summary>
		public AnimationCurve alphaOverLifetime = AnimationCurve.Linear(0,0,1,1);

		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			particle.sprite.alpha = this.alphaOverLifetime.Evaluate(0);
		}

		public override void Update (NGUIParticle particle, float delta)
		{
			particle.sprite.alpha = this.alphaOverLifetime.Evaluate(particle.percentComplete);
		}
		
		public override bool addEnable {get{return true;}}
		public override bool addUpdate {get{return true;}}
	}
	
	[System.Serializable]
	private class NGUIParticleSystemSizeComponent : NGUIParticleSystemComponent
	{
		public Vector2 minimumSize = Vector2.zero;
		public Vector2 maximumSize = Vector2.zero;
		public bool interpolate;

		public override void Enable (global::NGUIParticleSystem.NGUIParticle particle)
		{
			int x,y;
			// With interpolate, one t serves both axes so sizes lie on the line from minimumSize
			// to maximumSize; min (10,20), max (30,60) and t 0.5 give (20,40).
			if( this.interpolate )
			{
				float t = Random.Range (0f, 1f);
				x = Mathf.RoundToInt(Mathf.Lerp (this.minimumSize.x, this.maximumSize.x, t));
				y = Mathf.RoundToInt(Mathf.Lerp (this.minimumSize.y, this.maximumSize.y, t));
			}
			else
			{
				x = Mathf.RoundToInt(Random.Range (this.minimumSize.x, this.maximumSize.x));
				y = Mathf.RoundToInt(Random.Range (this.minimumSize.y, this.maximumSize.y));
			}
			
			// Replaces, on every activation, the size that MakePixelPerfect set in Start.
			particle.sprite.width = x;
			particle.sprite.height = y;
		}
		
		public override bool addEnable {get{return true;}}
	}
	
	public SpriteInfo sprite;
	public int depth;
	public float minimumLifetime;
	public float maximumLifetime;
	[SerializeField]
	private float emissionRate;
	public bool forcePixelPerfect = true;
	[SerializeField]
	private int maxParticles;
	public bool playOnAwake = true;
	public bool worldSpace;
	public bool oneShot;

	[SerializeField]
	private NGUIParticleSystemEmitterComponent emitterComponent;
	[SerializeField]
	private NGUIParticleSystemVelocityComponent velocityComponent;
	[SerializeField]
	private NGUIParticleSystemGravityComponent gravityComponent;
	[SerializeField]
	private NGUIParticleSystemRotationComponent rotationComponent;
	[SerializeField]
	private NGUIParticleSystemColorComponent colorComponent;
	[SerializeField]
	private NGUIParticleSystemAlphaComponent alphaComponent;
	[SerializeField]
	private NGUIParticleSystemSizeComponent sizeComponent;

	private NGUIParticleSystemComponent[] mComponents;
	private UIWidget mWidget;
	private bool mActive = true;
	
	private NGUIParticle[] mParticles;
	/// <summary>
	/// Number of live particles; slots below this index are live and the rest are idle.
	/// </summary>
	private int mActiveIndex;
	private float mEmissionInverse;
	/// <summary>
	/// Time built up toward the next emission; each Update spends whole intervals from it.
	/// </summary>
	private float mTimer;

	public UIWidget systemWidget{get{return this.mWidget;}}
	
	void Start ()
	{
		this.mActive = playOnAwake;
		
		// Gather the components
		this.mComponents = new NGUIParticleSystemComponent[]
		{
			this.emitterComponent,
			this.velocityComponent,
			this.rotationComponent,
			this.colorComponent,
			this.alphaComponent,
			this.gravityComponent,
			this.sizeComponent,
		};
		
		this.mWidget = GetComponent<UIWidget>();
		
		mParticles = new NGUIParticle[this.maxParticles];
		this.mActiveIndex = 0;
		this.mTimer = 0;
		// A zero emissionRate makes the interval infinite, so timed emission never fires.
		this.mEmissionInverse = 1/this.emissionRate;
		
		// Generate all of our particles
		for( int i = 0; i < this.maxParticles; i++ )
		{
			// In world space sprites become children of the system's parent rather than of the
			// system, so moving the system does not drag particles already in flight; this needs a
			// parent. The depth argument is replaced by this.depth on the next line.
			UISprite sprite = global::NGUITools.AddSprite(this.worldSpace? this.transform.parent.gameObject : this.gameObject, this.sprite.atlas, this.sprite.name, int.MaxValue);
			sprite.depth = this.depth;
			
			if( this.forcePixelPerfect )
				sprite.MakePixelPerfect();
			
			// Hides the pooled sprites from the editor's hierarchy window.
			sprite.gameObject.hideFlags = HideFlags.HideInHierarchy;
			
			NGUIParticle particle = new NGUIParticle(sprite);
			this.mParticles[i] = particle;
			
			// Grab the components we need to affect this particle
			for( int j = 0; j < this.mComponents.Length; j++ )
			{
				// Subscriptions follow the order of mComponents, so for each event the color
				// component runs before the alpha component and gravity runs after velocity.
				var component = this.mComponents[j];
				
				if( component.enabled )
				{
					if( component.addUpdate )
						particle.onUpdate += component.Update;
					if( component.addEnable )
						particle.onEnable += component.Enable;
					if( component.addDisable )
						particle.onDisable += component.Disable;
				}
			}
		}
		
		// Every component gets its system reference before Init, even with no particles yet, so
		// that particles added by SetMaxParticles find it. The velocity conversion needs the parent
		// transform.
		for( int i = 0; i < this.mComponents.Length; i++ )
		{
			this.mComponents[i].worldSpace = this.worldSpace;
			this.mComponents[i].system = this;
			this.mComponents[i].Init();
		}
	}
	
	void Update()
	{
		for( int i = 0; i < this.mActiveIndex; i++ )
		{
			// Live particles keep aging after emission stops, so StopEmitting lets them finish.
			bool isStillActive = this.mParticles[i].Update(Time.deltaTime);
			if( !isStillActive )
			{
				// Shrinks the live range and moves the expired particle to its end; with live
				// [A,B,C] and B expiring at index 1, A and C stay live, B goes idle, and i steps
				// back so C is updated this frame.
				this.mActiveIndex --;
				this.mParticles.Swap(this.mActiveIndex, i);
				// The particle swapped in has not been updated this frame yet.
				i --;
			}
		}
		
		if( !this.mActive )
			return;

		if( this.oneShot )
		{
			// Fills every idle slot at once, then turns emission off; a later StartEmitting fires
			// another burst into whatever slots are free.
			while( this.mActiveIndex < this.mParticles.Length )
				this.mParticles[this.mActiveIndex++].Activate(Random.Range(this.minimumLifetime, this.maximumLifetime), this.sprite.name);
			
			this.mActive = false;
		}
		else
		{
			this.mTimer += Time.deltaTime;
			
			if( this.mTimer >= this.mEmissionInverse )
			{
				// Emits one particle per whole interval in mTimer; at rate 10 (interval 0.1) with
				// 0.35 seconds built up, three are emitted and 0.05 carries over. With the pool
				// full the time is still spent, so missed emissions are dropped rather than
				// queued.
				while( this.mTimer > this.mEmissionInverse )
				{
					if( this.mActiveIndex < this.mParticles.Length )
						this.mParticles[this.mActiveIndex++].Activate(Random.Range(this.minimumLifetime, this.maximumLifetime), this.sprite.name);
					
					this.mTimer -= this.mEmissionInverse;
				}
			}
		}
	}
	
	public void StartEmitting()
	{
		this.mActive = true;
	}
	
	public void StopEmitting()
	{
		this.mActive = false;
	}
	
	public void SetEmissionRate(float rate)
	{
		this.emissionRate = rate;
		// mTimer is kept, so leftover time carries over at the new rate.
		this.mEmissionInverse = 1/rate;
	}

	public void Reset ()
	{
		// Hides all live particles and empties the live range; emission state and mTimer are left
		// as they are.
		this.OnDisable();
	}
	
	public void SetMaxParticles(int newMax)
	{
		// Keeps the first slots, which hold the live particles, and needs Start to have run first,
		// since it reads mParticles and mComponents. New sprites are made and wired as in Start.
		// On shrinking, sprites past newMax are destroyed whether live or not, and mActiveIndex is
		// clamped to the new length.
		int oldMax = this.maxParticles;
		this.maxParticles = newMax;
		
		NGUIParticle[] newArray = new NGUIParticle[newMax];
		if(oldMax < newMax)
		{
			for( int i = 0; i < oldMax; i++ )
				newArray[i] = this.mParticles[i];
			
			for(int i = oldMax; i < newMax; i++)
			{
				UISprite sprite = global::NGUITools.AddSprite(this.worldSpace? this.transform.parent.gameObject : this.gameObject, this.sprite.atlas, this.sprite.name, int.MaxValue);
				sprite.depth = this.depth;
				
				if( this.forcePixelPerfect )
					sprite.MakePixelPerfect();
				
				sprite.gameObject.hideFlags = HideFlags.HideInHierarchy;
				
				NGUIParticle particle = new NGUIParticle(sprite);
				newArray[i] = particle;
				
				// Grab the components we need to affect this particle
				for( int j = 0; j < this.mComponents.Length; j++ )
				{
					var component = this.mComponents[j];
					if( component.enabled )
					{
						if( component.addUpdate )
							particle.onUpdate += component.Update;
						if( component.addEnable )
							particle.onEnable += component.Enable;
						if( component.addDisable )
							particle.onDisable += component.Disable;
					}
				}
			}
		}
		else if(oldMax > newMax)
		{
			for( int i = 0; i < newMax; i++ )
				newArray[i] = this.mParticles[i];
			
			for( int i = newMax; i < oldMax; i++ )
				NGUITools.Destroy(this.mParticles[i].sprite.gameObject);
		}
		
		this.mParticles = newArray;
		
		if( this.mActiveIndex > this.mParticles.Length )
			this.mActiveIndex = this.mParticles.Length;
	}

	void OnDisable ()
	{
		// Unity calls this when the component or its object is disabled; every live particle runs
		// its Deactivate hooks and goes transparent.
		for( int i = 0; i < this.mActiveIndex; i++ )
			this.mParticles[i].Deactivate();
		
		this.mActiveIndex = 0;
	}
}
