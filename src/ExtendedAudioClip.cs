/*
 * Serializable settings that pair a clip with its loop flag, lookup name, volume and pitch for
 * inspector editing.
 */
using UnityEngine;

[System.Serializable]
public class ExtendedAudioClip
{
	public AudioClip clip;
	public bool looping;
	public string referenceName = string.Empty;
	[Range(0f, 1f)] public float volume = 1f;
	[Range(0f, 3f)] public float pitch = 1f;
}
