using UnityEngine;

/// <summary>
/// Marks a string field as holding a Messenger event name, for an event picker in the inspector.
/// </summary>
public class EventStringAttribute : PropertyAttribute
{
}
