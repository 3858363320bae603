// Stand-in for the Upsight ad and analytics SDK: records and logs each call; shows no billboard and
// sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detail of the SDK's own logging.
/// </summary>
public enum UpsightLoggerLevel
{
	UPSLoggerLevelVerbose
}

/// <summary>
/// The SDK's calls. Each call is added to <see cref="calls"/> as "name" or "name:argument" and
/// logged.
/// </summary>
public static class Upsight
{
	/// <summary>
	/// Every call made so far, oldest first, e.g. "prepareBillboard:app_start".
	/// </summary>
	public static readonly List<string> calls = new List<string>();

	public static void init()
	{
		Record("init");
	}

	public static void setLoggerLevel(UpsightLoggerLevel level)
	{
		Record("setLoggerLevel:" + level);
	}

	/// <summary>
	/// Asks for the billboard (ad) of a scope; none ever appears.
	/// </summary>
	public static void prepareBillboard(string scope)
	{
		Record("prepareBillboard:" + scope);
	}

	public static void destroyBillboard(string scope)
	{
		Record("destroyBillboard:" + scope);
	}

	/// <summary>
	/// Records an analytics milestone of a scope; the properties are not kept.
	/// </summary>
	public static void recordMilestoneEvent(string scope, Dictionary<string, object> properties = null)
	{
		Record("recordMilestoneEvent:" + scope);
	}

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("Upsight " + call);
	}
}

/// <summary>
/// Events the SDK raises about billboards. No billboard ever shows here, so they are never raised.
/// </summary>
public static class UpsightManager
{
#pragma warning disable CS0067 // never raised: no billboard shows
	public static event Action<string> onBillboardAppearEvent;
	public static event Action<string> onBillboardDismissEvent;
#pragma warning restore CS0067
}
