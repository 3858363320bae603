// Part of a plain stand-in of the NGUI plug-in: UIEventTrigger, runs a list when its object is clicked.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs <see cref="onClick"/> when its object gets the OnClick message (from UICamera).</summary>
public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose list is running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		UIEventTrigger previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}
