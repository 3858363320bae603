/*
 * Runs the net powerup. A second rope is built beside the current rope, a mesh is stretched
 * between their node lines, and a particle waterfall falls from the net while a counter shows the
 * junk it holds. Init builds these parts once, only if the pickup is available. OnActivate narrows
 * and recolours the main rope, turns on the second rope's line and collider, and starts UpdateNet,
 * which each frame emits particles, refreshes the counter and rebuilds the mesh. The expire
 * warning blinks the renderers through FlashNet; StopExpireWarning and OnReset stop it and show
 * them again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class NetController : TimedPowerupController
{
	[SerializeField] [Header("Net Controller")] private MeshFilter meshFilter;
	[SerializeField] private MeshRenderer meshRenderer;
	[SerializeField] private RopeSettings secondRopeSettings;
	[SerializeField] private GameObject waterfallPrefab;
	[SerializeField] private int renderQueue;
	
	[SerializeField] private UIPanel counterPanel;
	[SerializeField] private UISprite counterSprite;
	[SerializeField] [SpriteName] private string counterSpriteName;
	[SerializeField] private UILabel counterLabel;
	
	[SerializeField] private ExtendedAudioClip effectSoundLoop;
	
	private NetMesh mNetMesh;
	private NetPowerupRope mNetRope;
	
	private Coroutine mUpdateRoutine;
	private Coroutine mFlashRoutine;
	
	private ParticleSystem mWaterfall;
	private ParticleSystemRenderer mWaterfallRenderer;
	
	private int mCurrentJunkInNet;
	
	
	protected override void Init()
	{
		base.Init();
		
		mPickupType = Enums.PickupType.NET;
		
		if ((GameData.availablePickups & mPickupType) == mPickupType)
		{
			mNetRope = gameObject.AddComponent<NetPowerupRope>();
			mNetRope.settings = secondRopeSettings;
			// The second rope and the waterfall use renderQueue + 1, so they draw after the net
			// mesh, which uses renderQueue.
			mNetRope.renderQueue = renderQueue + 1;
			mNetRope.InitRope();
			mNetRope.line.collider = false;
			mNetRope.netActive = true;
			mNetMesh = new NetMesh();
			// The mesh's top line is the current rope's nodes and its bottom line the second
			// rope's nodes, with the current rope's head and tail closing the ends.
			mNetMesh.InitMesh(meshFilter, meshRenderer, Rope.Current.nodes, mNetRope.nodes, Rope.Current.head, Rope.Current.tail, renderQueue);
			meshRenderer.enabled = false;

			mWaterfall = ((GameObject)Instantiate(waterfallPrefab)).GetComponent<ParticleSystem>();
			mWaterfallRenderer = mWaterfall.GetComponent<ParticleSystemRenderer>();
			mWaterfallRenderer.material.renderQueue = renderQueue + 1;
			mWaterfall.Stop();
			
			AudioClipManager.Instance.AddEffect(effectSoundLoop);
		}
	}
	
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		// Unless a chain is active, the main rope is narrowed to 30% of its set width, the same
		// width given to the second rope.
		if (!Rope.Current.chainActive)
		{
			Rope.Current.SetPixelWidth(Rope.Current.settings.width*0.3f);
		}
		
		Rope.Current.line.color = Rope.Current.settings.netColor;
		
		Rope.Current.netActive = true;
		mNetRope.line.active = true;
		mNetRope.line.collider = true;
		
		mNetRope.line.color = Rope.Current.settings.netColor;
		mNetRope.SetPixelWidth(Rope.Current.settings.width*0.3f);
		
		mUpdateRoutine = StartCoroutine(UpdateNet());
		meshRenderer.enabled = true;
		
		TweenAlpha.Begin(counterPanel.cachedGameObject, 0.3f, 1f);
		counterSprite.spriteName = counterSpriteName;
		counterSprite.MakePixelPerfect();
		// The label and mCurrentJunkInNet restart together at 0, so UpdateNet rewrites the label
		// as soon as the game count differs.
		counterLabel.text = "0";
		mCurrentJunkInNet = 0;
		
		AudioClipManager.Instance.PlayEffect(effectSoundLoop, 0.3f);
		
		mWaterfall.Play();
	}
	
	
	protected override void OnDeactivate()
	{
		Rope.Current.SetPixelWidth(Rope.Current.settings.width);
		// Width returns to the full set width; the colour is the chain colour when the chain
		// texture is in use, and the default colour otherwise.
		Rope.Current.line.color = Rope.Current.line.texture == Rope.Current.settings.chainTexture ? Rope.Current.settings.chainColor : Rope.Current.settings.defaultColor;
		
		Rope.Current.netActive = false;
		
		StopCoroutine(mUpdateRoutine);
		if (mFlashRoutine != null)
		{
			StopCoroutine(mFlashRoutine);
			mFlashRoutine = null;
		}
		
		base.OnDeactivate();
		meshRenderer.enabled = false;
		
		mNetRope.line.active = false;
		mNetRope.line.collider = false;
		mNetRope.netActive = false;
		
		TweenAlpha.Begin(counterPanel.cachedGameObject, 0.3f, 0f);
		
		AudioClipManager.Instance.StopEffect(effectSoundLoop, 0.3f);
		
		mWaterfall.Stop();
	}
	
	
	protected override void OnReset()
	{
		base.OnReset();
		
		if (mFlashRoutine != null)
		{
			StopCoroutine(mFlashRoutine);
			mFlashRoutine = null;
		}
		
		// FlashNet may have been stopped mid-blink with the renderers off, so they are shown
		// again.
		SetRenderersEnabled(true);
	}
	
	
	protected override void StartExpireWarning()
	{
		base.StartExpireWarning();
		mFlashRoutine = StartCoroutine(FlashNet());
	}
	
	
	protected override void StopExpireWarning()
	{
		base.StopExpireWarning();
		if (mFlashRoutine != null)
		{
			StopCoroutine(mFlashRoutine);
			mFlashRoutine = null;
		}
		SetRenderersEnabled(true);
	}
	
	
	private IEnumerator UpdateNet()
	{
		while (true)
		{
			// Four particles per frame start at random second-rope nodes, with X and Y velocity
			// each in [-1, 1] times startSpeed, so their speed reaches up to √2 times startSpeed.
			int count = 0;
			
			while (count < 4)
			{
				Vector3 randPos = mNetRope.nodes.GetRandomElement().position;
				mWaterfall.Emit(randPos, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * mWaterfall.startSpeed, mWaterfall.startSize, mWaterfall.startLifetime, mWaterfall.startColor);
				count++;
			}
			
			// The label is rebuilt only when the count has changed.
			if (GameData.currentCollectedInNet != mCurrentJunkInNet)
			{
				counterLabel.text = GameData.currentCollectedInNet.ToString("N0", CultureInfo.CurrentCultureInfo);
				mCurrentJunkInNet = GameData.currentCollectedInNet;
			}
			
			// The mesh is refreshed every frame to follow the nodes' current positions.
			mNetMesh.UpdateMesh();
			
			yield return 0;
		}
	}
	
	
	/// <summary>
	/// Hidden for 0.1 s, then shown for 0.1 s: five blinks a second until stopped.
	/// </summary>
	private IEnumerator FlashNet()
	{
		while (true)
		{
			SetRenderersEnabled(false);
			yield return new WaitForSeconds(0.1f);
			SetRenderersEnabled(true);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	
	private void SetRenderersEnabled(bool enabled)
	{
		Rope.Current.line.active = enabled;
		mNetRope.line.active = enabled;
		meshRenderer.enabled = enabled;
		mWaterfallRenderer.enabled = enabled;
	}
}
