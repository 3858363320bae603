/*
 * Sets up music for one scene. It registers backgroundMusic with AudioClipManager and marks
 * whether that clip is kept when all music is stopped. After musicDelay it plays the clip with a
 * fade-in. Current points at the most recently awakened instance.
 */
using System.Collections;
using UnityEngine;

public class MusicLoader : MonoBehaviour
{
	#region Variables
	private static MusicLoader _current = null;
	public static MusicLoader Current
	{
		get
		{
			return _current;
		}
	}
	#endregion

	public bool keepPlayingBetweenLoads, dontPlayIfAlreadyPlaying;
	public float musicDelay, fadeInTime;
	public ExtendedAudioClip backgroundMusic;

	void Awake()
	{
		_current = this;
	}

	void Start()
	{
		AudioClipManager.Instance.AddMusic(backgroundMusic);

		if (keepPlayingBetweenLoads)
			AudioClipManager.Instance.SaveWhenStoppingAllMusic(backgroundMusic.referenceName);
		else
			AudioClipManager.Instance.StopSavingWhenStoppingAllMusic(backgroundMusic.referenceName);

		StartCoroutine(PlayMusic());
	}

	IEnumerator PlayMusic()
	{
		yield return new WaitForSeconds(musicDelay);

		// Compares by referenceName rather than by clip, so any playing entry with the same name
		// stops this one from starting.
		if (dontPlayIfAlreadyPlaying)
		{
			ExtendedAudioClip[] playingMusic = AudioClipManager.Instance.GetPlayingMusic();
			for (int i = 0; i < playingMusic.Length; i++)
				if (playingMusic[i].referenceName == backgroundMusic.referenceName)
					yield break;
		}

		AudioClipManager.Instance.PlayMusic(backgroundMusic, fadeInTime);
	}
}
