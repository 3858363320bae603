/*
 * Runs volume fades on audio sources as coroutines on an object that persists across scenes,
 * keeping at most one fade per source in mActiveFades. FadeClip first cancels any fade already
 * running on the same source and fires that fade's callback early. It then either sets the volume
 * at once or starts FadeClipVolume. When the coroutine finishes, OnFadeComplete fires the callback
 * and drops the entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class AudioClipContainerHelper : MonoBehaviour
{
	#region Variables
	private Dictionary<AudioSource, FadeInfo> mActiveFades;
	#endregion

	#region Protected
	void OnDestroy()
	{
		AudioClipManager.Instance.CleanUp();
	}

	void Awake()
	{
		// Keeps fades running across scene loads; destroying this object makes the manager run
		// CleanUp.
		DontDestroyOnLoad(gameObject);

		mActiveFades = new Dictionary<AudioSource, FadeInfo>();
	}
	#endregion

	#region Public
	public void FadeClip(AudioSource source, float fadeTime, float targetVolume, string callbackClipName = "", Callback<string> callback = null)
	{
		if (mActiveFades.ContainsKey(source))
		{
			FadeInfo tempInfo = mActiveFades[source];
			// The old coroutine must be stopped first, or it would later reach OnFadeComplete and
			// fire and remove the new fade stored under the same key.
			StopCoroutine(mActiveFades[source].coroutine);
			mActiveFades.Remove(source);
			tempInfo.SendOnComplete();
		}

		if (fadeTime <= 0f)
		{
			source.volume = targetVolume;

			if (callback != null)
				callback(callbackClipName);
		}
		else
			mActiveFades[source] = new FadeInfo(StartCoroutine(FadeClipVolume(source, fadeTime, targetVolume, OnFadeComplete)), callback, callbackClipName);
	}

	private void OnFadeComplete(AudioSource key)
	{
		mActiveFades[key].SendOnComplete();
		mActiveFades.Remove(key);
	}

	private IEnumerator FadeClipVolume(AudioSource source, float fadeTime, float to, Callback<AudioSource> onComplete = null)
	{
		float from = source.volume;

		if (fadeTime <= 0f)
			source.volume = to;
		else
		{
			float timer = 0f;
			float fadeInverse = 1f / fadeTime;
			while (timer < 1f)
			{
				// timer is normalized progress from 0 to 1; with fadeTime 2 and 0.1 s frames it
				// gains 0.05 per frame and finishes after 20 frames.
				timer += RealTime.deltaTime * fadeInverse;
				source.volume = Mathf.Lerp(from, to, timer);
				yield return null;
			}
			// Guarantees the exact target once timer has passed 1.
			source.volume = to;
		}

		if (onComplete != null)
			onComplete(source);
	}
	#endregion

	#region Utility Structs
	private struct FadeInfo
	{
		#region Variables
		public Coroutine coroutine;
		Callback<string> callback;
		string callbackString;
		#endregion

		#region Public
		public FadeInfo(Coroutine coroutine, Callback<string> callback = null, string callbackString = "")
		{
			this.coroutine = coroutine;
			this.callback = callback;
			this.callbackString = callbackString;
		}

		public void SendOnComplete()
		{
			if (callback != null)
				callback(callbackString);
		}
		#endregion
	}
	#endregion
}
