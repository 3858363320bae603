using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the marimba while a goat is on a bridge. The chasm obstacles list their bridges in
/// watchedColliders while they are out of the pool; the tune starts when either rope end is over
/// one of them and stops once both have left.
/// </summary>
public class MarimbaWatcher : MonoBehaviour
{
	public List<Collider2D> watchedColliders = new List<Collider2D>();
	public ExtendedAudioClip marimbaSound;

	private bool mPlaying;

	private void Awake()
	{
		AudioClipManager.Instance.AddEffect(marimbaSound);
	}

	private void Update()
	{
		bool onBridge = IsOnBridge(Rope.Current.head.position) || IsOnBridge(Rope.Current.tail.position);

		if (onBridge == mPlaying)
			return;

		mPlaying = onBridge;

		if (onBridge)
			AudioClipManager.Instance.PlayEffect(marimbaSound);
		else
			AudioClipManager.Instance.StopEffect(marimbaSound);
	}

	private bool IsOnBridge(Vector2 position)
	{
		for (int i = 0; i < watchedColliders.Count; i++)
		{
			if (watchedColliders[i].enabled && watchedColliders[i].OverlapPoint(position))
				return true;
		}

		return false;
	}
}
