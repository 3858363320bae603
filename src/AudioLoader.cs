/*
 * Registers the inspector-assigned music and sound effect clips with AudioClipManager on Start,
 * each list through its own add method.
 */
using UnityEngine;

public class AudioLoader : MonoBehaviour
{
	[SerializeField]
	ExtendedAudioClip[] music, soundEffects;

	void Start ()
	{
		foreach (ExtendedAudioClip clip in music)
			AudioClipManager.Instance.AddMusic(clip);

		foreach (ExtendedAudioClip clip in soundEffects)
			AudioClipManager.Instance.AddEffect(clip);
	}
}
