/*
 * Runs the rope-upgrade power-up as an animation. Loose chain-link sprites fly in from all four
 * screen edges to the rope's nodes, then the rope turns into a chain. Init builds two link sprites
 * per rope node and subscribes to "onChainBroken". When the chain breaks, each link is thrown from
 * its node with a random impulse and hidden two seconds later. mRoutine holds at most one pending
 * timed step; each new step stops the one before it.
 */
using UnityEngine;
using System.Collections;

public class RopeUpgradeController : PowerupController 
{
	[SerializeField, Header("Rope Upgrade Controller")] GameObject[] chainLinkSprites;
	[SerializeField] GameObject animationParent;

	/// <summary>
	/// Wraps one link sprite together with its tweens and its 2D body. The constructor leaves the
	/// link idle: tweens off and the body kinematic.
	/// </summary>
	struct LinkObject
	{
		public UISprite sprite;
		public TweenRotation tweenRotation;
		public TweenTransformPosition tweenTransformPosition;
		public Rigidbody2D body;

		public LinkObject(UISprite sprite)
		{
			this.sprite = sprite;
			tweenRotation = sprite.GetComponent<TweenRotation>();
			tweenTransformPosition = sprite.GetComponent<TweenTransformPosition>();
			body = sprite.GetComponent<Rigidbody2D>();

			tweenRotation.enabled = false;
			tweenTransformPosition.enabled = false;
			body.isKinematic = true;
		}

		public void PlayTweens(Transform target)
		{
			// Kinematic with no interpolation so physics does not fight the position tween, which
			// runs from where the sprite is now to the target node's Transform.
			body.isKinematic = true;
			body.interpolation = RigidbodyInterpolation2D.None;
			tweenRotation.ResetToBeginning();
			tweenRotation.PlayForward();
			tweenTransformPosition.from = sprite.cachedTransform.position;
			tweenTransformPosition.to = target;
			tweenTransformPosition.ResetToBeginning();
			tweenTransformPosition.PlayForward();
		}

		public void Deactivate()
		{
			tweenRotation.enabled = false;
			tweenTransformPosition.enabled = false;
			body.isKinematic = true;
			body.interpolation = RigidbodyInterpolation2D.None;
			sprite.alpha = 0f;
		}

		public void LaunchInRandomDirection(Vector3 position, float force)
		{
			sprite.alpha = 1f;
			sprite.cachedTransform.position = position;
			tweenTransformPosition.enabled = false;
			tweenRotation.ResetToBeginning();
			tweenRotation.PlayForward();
			Vector3 direction = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), 0f);
			// Physics takes over here: the position tween is off and the body becomes dynamic,
			// then gets one impulse in a random direction.
			body.isKinematic = false;
			body.interpolation = RigidbodyInterpolation2D.Interpolate;
			body.AddForce(direction.normalized * force, ForceMode2D.Impulse);
		}
	}

	/// <summary>
	/// The pending ActivateChain or DisableLinks coroutine, or null when neither is waiting.
	/// </summary>
	Coroutine mRoutine;

	LinkObject[] mLinks;

	protected override void Init()
	{
		base.Init();

		mPickupType = Enums.PickupType.ROPE_UPGRADE;

		InitLinkSprites();
		Messenger.AddListener("onChainBroken", OnChainBroken);
	}

	protected override void OnActivate ()
	{
		base.OnActivate();

		StartAnimation();
	}

	protected override void OnDestroy()
	{
		Messenger.RemoveListener("onChainBroken", OnChainBroken);
		base.OnDestroy();
	}

	/// <summary>
	/// Waits until the fly-in tween ends, then hides the links at once, switches the rope to its
	/// chain and ends the power-up.
	/// </summary>
	IEnumerator ActivateChain(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		StartCoroutine(DisableLinks(0f));

		Rope.Current.ActivateChain();
		OnEnd();

		mRoutine = null;
	}

	void InitLinkSprites()
	{
		// Two links per node. For example, 6 nodes give 12 links, and with 3 prefabs they cycle as
		// prefab 0,1,2,0,1,2,….
		mLinks = new LinkObject[Rope.Current.nodes.Length * 2];

		int linkNum = 0;
		int linkSpriteNum = 0;
		while(linkNum < mLinks.Length)
		{
			UISprite sprite = NGUITools.AddChild(animationParent, chainLinkSprites[linkSpriteNum]).GetComponent<UISprite>();
			sprite.alpha = 0f;
			mLinks[linkNum] = new LinkObject(sprite);
			
			linkSpriteNum++;
			if(linkSpriteNum == chainLinkSprites.Length)
				linkSpriteNum = 0;
			
			linkNum++;
		}
	}

	void StartAnimation()
	{
		// Splits the links into four equal groups; the leftover (0 to 3) goes one each to the
		// first groups. For example, 14 links give 3 per side with 2 left over: left 4, right 4,
		// top 3, bottom 3.
		int linksPerSide = Mathf.FloorToInt((float)mLinks.Length * 0.25f);
		int remainder = mLinks.Length - linksPerSide * 4;

		// Horizontal start distance is 55% of the UI root's width in world units. It is widened by
		// the aspect-ratio quotient when the screen is not 9:16.
		float screenEdge = UIRoot.list[0].manualWidth * 0.55f * UIRoot.list[0].transform.localScale.x;
		if(AspectRatio.ratio != AspectRatio.Ratio.r9x16)
			screenEdge *= (AspectRatio.floatValue / AspectRatio.GetFloatValue(AspectRatio.Ratio.r9x16));

		int linkNum = 0;

		int max = linksPerSide;
		if(remainder > 0)
		{
			max++;
			remainder--;
		}

		while( linkNum < max )
		{
			mLinks[linkNum].sprite.cachedTransform.position = new Vector3(-screenEdge, Random.Range(-1.1f, 1.1f), 0f);
			mLinks[linkNum].sprite.alpha = 1f;
			// RepeatIndex wraps the link number over the nodes, so with twice as many links each
			// node receives two links.
			mLinks[linkNum].PlayTweens(Rope.Current.nodes[NGUIMath.RepeatIndex(linkNum, Rope.Current.nodes.Length)]);
			linkNum++;
		}

		max += linksPerSide;
		if(remainder > 0)
		{
			max++;
			remainder--;
		}
		
		// Left then right -1,0 to 1,0
		while( linkNum < max )
		{
			mLinks[linkNum].sprite.cachedTransform.position = new Vector3(screenEdge, Random.Range(-1.1f, 1.1f), 0f);
			mLinks[linkNum].sprite.alpha = 1f;
			mLinks[linkNum].PlayTweens(Rope.Current.nodes[NGUIMath.RepeatIndex(linkNum, Rope.Current.nodes.Length)]);
			linkNum++;
		}
		
		max += linksPerSide;
		if(remainder > 0)
		{
			max++;
			remainder--;
		}
		
		// Top then bottom 0,1 to 0,-1
		while( linkNum < max )
		{
			mLinks[linkNum].sprite.cachedTransform.position = new Vector3(Random.Range(-screenEdge, screenEdge), 1.1f, 0f);
			mLinks[linkNum].sprite.alpha = 1f;
			mLinks[linkNum].PlayTweens(Rope.Current.nodes[NGUIMath.RepeatIndex(linkNum, Rope.Current.nodes.Length)]);
			linkNum++;
		}
		
		max += linksPerSide;
		if(remainder > 0)
		{
			max++;
			remainder--;
		}
		
		while( linkNum < max )
		{
			mLinks[linkNum].sprite.cachedTransform.position = new Vector3(Random.Range(-screenEdge, screenEdge), -1.1f, 0f);
			mLinks[linkNum].sprite.alpha = 1f;
			mLinks[linkNum].PlayTweens(Rope.Current.nodes[NGUIMath.RepeatIndex(linkNum, Rope.Current.nodes.Length)]);
			linkNum++;
		}

		if(mRoutine != null)
			StopCoroutine( mRoutine );
		
		// Uses the first link's tween duration as the wait for every link.
		mRoutine = StartCoroutine(ActivateChain(mLinks[0].tweenTransformPosition.duration));
	}

	/// <summary>
	/// Stopping mRoutine here cancels a pending ActivateChain. If the chain breaks mid-animation,
	/// Rope.Current.ActivateChain and OnEnd are not reached from this controller.
	/// </summary>
	void OnChainBroken()
	{
		for(int linkNum = 0; linkNum < mLinks.Length; linkNum++)
			mLinks[linkNum].LaunchInRandomDirection(Rope.Current.nodes[NGUIMath.RepeatIndex(linkNum, Rope.Current.nodes.Length)].position, Random.Range(0.5f,1f));

		if(mRoutine != null)
			StopCoroutine( mRoutine );

		mRoutine = StartCoroutine(DisableLinks(2f));
	}

	IEnumerator DisableLinks(float delay)
	{
		yield return new WaitForSeconds(delay);

		for(int linkNum = 0; linkNum < mLinks.Length; linkNum++)
			mLinks[linkNum].Deactivate();
		
		mRoutine = null;
	}
}
