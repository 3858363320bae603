// Part of a plain stand-in of the NGUI plug-in: RealTime, time that ignores the time scale.
using UnityEngine;

/// <summary>The engine's unscaled time: it runs on while <c>Time.timeScale</c> is 0.</summary>
public static class RealTime
{
	/// <summary>Unscaled seconds since the start.</summary>
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	/// <summary>Unscaled seconds of the current frame.</summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
