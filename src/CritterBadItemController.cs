using UnityEngine;
using System.Collections;

/// <summary>
/// Bad item whose face blinks and chomps by swapping sprite names. On a hit it pops off, flashes
/// the screen and plays hit sounds.
/// </summary>
public class CritterBadItemController : BadItemController
{
	[SerializeField] private UISprite bodySprite, eyesSprite, mouthSprite;
	[SerializeField] private UISpriteAnimation mouthSpriteAnimation;
	[SerializeField] private float screenFlashDuration;
	[SerializeField] private Color screenFlashColor;
	[SerializeField] private ExtendedAudioClip[] hitSounds;
	
	public float minimumBlinkDelay;
	public float maximumBlinkDelay;
	public float unblinkDelay;
	
	public float minimumChompDelay;
	public float maximumChompDelay;
	public float stopChompDelay;
	
	private bool mBlinkActive, mChompActive, mPopoffActive;
	private float mBlinkDelay, mChompDelay;
	private string critterPrefix = string.Empty;
	private string bodyPrefix {get{return critterPrefix + "_body";}}
	private string eyesPrefix {get{return critterPrefix + "_eyes";}}
	private string mouthPrefix {get{return critterPrefix + "_mouth";}}
	private VignettePulse vignettePulse;
	
	private void Awake()
	{
		// The body sprite name needs at least three '_'-separated parts, e.g. "x_y_z_bodydefault"
		// gives "x_y_z". With fewer parts this throws.
		string[] spriteNameParts = bodySprite.spriteName.Split(new []{'_'}, System.StringSplitOptions.RemoveEmptyEntries);
		
		// Set in Awake so the prefix exists before Init calls ResetState, which builds every
		// sprite name from it.
		critterPrefix = spriteNameParts[0] + "_" + spriteNameParts[1] + "_" + spriteNameParts[2];
	}
	
	#region Animations
	
	public void StartBlinking()
	{
		//if popping off, don't continue
		if(mPopoffActive)
			return;
		
		// Coroutines cannot start on an inactive object, so the loop is not started then.
		if(!gameObject.activeInHierarchy)
			return;
		
		//if not already blinking, then start blinking at the end of the delay in seconds
		if(!mBlinkActive)
		{
			//pick blink delay between min and max
			mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
			
			mBlinkActive = true;
			
			StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
		}
	}
	
	public void StopBlinking()
	{
		//if popping off, don't stop the blink or it'll cause problems
		if(mPopoffActive)
			return;
		
		if(mBlinkActive)
		{
			mBlinkActive = false;
			
			//stop all blink coroutines
			StopAllCoroutines();
			
			//set eye spriteName back
			eyesSprite.spriteName = eyesSprite.spriteName.Replace( "blink", mouthSprite.spriteName.Contains("chomp")? "chomp" : "open");
		}
	}
	
	//blink after seconds
	private IEnumerator BlinkAfterSeconds(float seconds)
	{
		//delay for some seconds before blinking
		yield return new WaitForSeconds(seconds);
		
		//set eye spriteName to the blink version
		eyesSprite.spriteName = eyesSprite.spriteName.Replace( eyesSprite.spriteName.Contains("open") ? "open" : "chomp", "blink");
		
		StartCoroutine(ResetBlinkDelayed());
	}
	
	//set eye spriteName back to open or chomp version
	private IEnumerator ResetBlinkDelayed()
	{
		yield return new WaitForSeconds(unblinkDelay);
		
		//set eye spriteName back
		eyesSprite.spriteName = eyesSprite.spriteName.Replace( "blink", mouthSprite.spriteName.Contains("chomp") ? "chomp" : "open");
		
		//calculate a new blink delay
		mBlinkDelay = Random.Range(minimumBlinkDelay, maximumBlinkDelay);
		
		//blink again
		StartCoroutine(BlinkAfterSeconds(mBlinkDelay));
	}
	
	
	public void StartChomping()
	{
		//if popping off, don't start the chomp
		if(mPopoffActive)
			return;
		
		if(!gameObject.activeInHierarchy)
			return;
		
		//if not already chomping, then start chomping at the end of the delay in seconds
		if(!mChompActive)
		{
			//pick chomp delay between min and max
			mChompDelay = Random.Range(minimumChompDelay, maximumChompDelay);
			
			mChompActive = true;
			
			StartCoroutine(ChompAfterSeconds(mChompDelay));
		}
	}
	
	public void StopChomping()
	{
		//if popping off, don't stop the chomp or it will cause problems
		if(mPopoffActive)
			return;
		
		if(mChompActive)
		{
			mChompActive = false;
			
			//stop all chomp coroutines
			StopAllCoroutines();
			
			mouthSpriteAnimation.enabled = false;
			
			//set mouth spriteName back if it's currently chomping
			if(mouthSprite.spriteName.Contains("chomp"))
				mouthSprite.spriteName = mouthSprite.spriteName.Remove(mouthSprite.spriteName.IndexOf("chomp")) + "closed";
		}
	}
	
	//chomp after seconds
	private IEnumerator ChompAfterSeconds(float seconds)
	{
		//delay for some seconds before chomping
		yield return new WaitForSeconds(seconds);
		
		//set eye spriteName to the chomping version if eyes are open
		eyesSprite.spriteName = eyesSprite.spriteName.Replace( "open", "chomp");
		
		//play animation
		mouthSprite.spriteName = mouthSprite.spriteName.Replace("closed", "chomp01");
		
		mouthSpriteAnimation.enabled = true;
		
		StartCoroutine(ResetChompDelayed());
	}
	
	//reset that chomping, mate
	private IEnumerator ResetChompDelayed()
	{
		yield return new WaitForSeconds(stopChompDelay);
		
		//disable animator
		mouthSpriteAnimation.enabled = false;
		
		//set mouth and eye spriteName back to normal
		eyesSprite.spriteName = eyesSprite.spriteName.Replace("chomp", "open");
		// Rebuilt from the prefix because the animation may have stopped on any chomp frame.
		mouthSprite.spriteName = mouthPrefix + "closed";
		
		//calculate a new chomp delay
		mChompDelay = Random.Range(minimumChompDelay, maximumChompDelay);
		
		//chomp again
		StartCoroutine(ChompAfterSeconds(mChompDelay));
	}
	
	#endregion
	
	public override void Init()
	{
		base.Init();
		
		AudioClipManager.Instance.AddEffect(hitSounds);
		
		vignettePulse = GameObject.Find("Vignette").GetComponent<VignettePulse>();
		ResetState();
		
		//don't call again on enter pool, because it has already started happening
		StartBlinking();
		StartChomping();
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		ResetState();
		
		StartBlinking();
		StartChomping();
	}
	
	public override void OnEnterPool()
	{
		// Loops stop before pooling so no coroutine swaps sprites while the critter is pooled.
		StopChomping();
		StopBlinking();
		
		base.OnEnterPool();
	}
	
	private void ResetState()
	{
		// Clears popoff so the Start and Stop methods work again after reuse.
		mPopoffActive = false;
		mBlinkActive = false;
		mChompActive = false;
		
		mouthSpriteAnimation.enabled = false;
		
		bodySprite.spriteName = bodyPrefix + "default";
		eyesSprite.spriteName = eyesPrefix + "open";
		mouthSprite.spriteName = mouthPrefix + "closed";
	}
	
	public override void OnTriggerEnter2D(Collider2D other)
	{
		//ignore the trigger if it's a ComboBreaker
		if(other != null && other.name == "ComboBreaker")
			return;
		
		//only kill Low Brow if his girlfriend isn't the one you're controlling
		if(!isDisabledByPowerup && !CharacterSpawner.Current.spawnedCharacter1.ignoresCritterCollisions)
			//if the rope is being used as a chain, then break it and keep going!
			if(Rope.Current.chainActive)
				Rope.Current.BreakChain();
			else
			{
				Messenger.Broadcast("onBadItemCollected");
				// These calls come before mPopoffActive is set, since both return early once it is
				// true.
				StopBlinking();
				StopChomping();
				KnockOffScreen();
				
				//flash screen bright red
				vignettePulse.PlayPulse(screenFlashDuration, screenFlashColor, false, false);
			
				// From here on Start and Stop calls are ignored, so the popoff sprites stay until
				// ResetState.
				mPopoffActive = true;
				
				//critter is now popping off itself instead of others popping off him!
				bodySprite.spriteName = bodyPrefix + "popoff";
				eyesSprite.spriteName = eyesPrefix + "popoff";
				mouthSprite.spriteName = mouthPrefix + "popoff";
				
				//character being played is the subject of the critters disapproval
				CharacterSpawner.Current.spawnedCharacter1.PlayHitSound();
				
				AudioClipManager.Instance.PlayRandomEffect(hitSounds, true);
			}
	}
}
