/*
 * Holds a serializable sprite prefix, frame rate and timescale flag; the constructor defaults
 * ignoreTimescale to false.
 */
using UnityEngine;

[System.Serializable]
public struct UISpriteAnimationInfo
{
	public string animationPrefix;
	public int fps;
	public bool ignoreTimescale;
	
	public UISpriteAnimationInfo(string prefix, int fps, bool ignoreTimescale = false)
	{
		this.animationPrefix = prefix;
		this.fps = fps;
		this.ignoreTimescale = ignoreTimescale;
	}
}
