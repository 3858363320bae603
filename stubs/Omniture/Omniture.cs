// Stand-in for the Omniture analytics SDK: records and logs each tracked action; sends nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics calls. Each call is added to <see cref="calls"/> as "TrackAction:action" and logged
/// with its data.
/// </summary>
public static class Omniture
{
	/// <summary>
	/// Every call made so far, oldest first, e.g. "TrackAction:Item Purchased".
	/// </summary>
	public static readonly List<string> calls = new List<string>();

	public static void TrackAction(string action, Dictionary<string, string> data)
	{
		string call = "TrackAction:" + action;
		calls.Add(call);
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in data)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Omniture " + call + " {" + string.Join(", ", pairs) + "}");
	}
}
