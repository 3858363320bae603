/*
 * When BroadcastMessages is called, sends each configured event name through Messenger in array
 * order.
 */
using UnityEngine;

public class BroadcastMessage : MonoBehaviour
{
	[EventString]
	public string[] messages;
	
	public void BroadcastMessages()
	{
		for (int i = 0; i < messages.Length; i++)
		{
			Messenger.Broadcast(messages[i]);
		}
	}
}
