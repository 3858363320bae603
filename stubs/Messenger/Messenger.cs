// Stand-in for the messenger plug-in: a global event hub that calls typed listeners by event name.
using System;
using System.Collections.Generic;

/// <summary>
/// Global event hub. Listeners are kept per event name, all of one delegate type (the tree's
/// <c>Callback</c> or <c>Callback&lt;T&gt;</c>); adding, removing or broadcasting an event with
/// another type than its listeners is an error. A delegate added twice is called twice.
/// </summary>
public static class Messenger
{
	static readonly Dictionary<string, Delegate> mEvents = new Dictionary<string, Delegate>();
	static readonly HashSet<string> mPermanent = new HashSet<string>();

	/// <summary>
	/// Keeps the event's listeners through <see cref="Cleanup"/>.
	/// </summary>
	public static void MarkAsPermanent(string eventType)
	{
		mPermanent.Add(eventType);
	}

	/// <summary>
	/// Drops the listeners of every event not marked permanent (run between scenes).
	/// </summary>
	public static void Cleanup()
	{
		List<string> dropped = new List<string>();
		foreach (string eventType in mEvents.Keys)
		{
			if (!mPermanent.Contains(eventType))
			{
				dropped.Add(eventType);
			}
		}
		foreach (string eventType in dropped)
		{
			mEvents.Remove(eventType);
		}
	}

	public static void AddListener(string eventType, Callback handler)
	{
		Add(eventType, handler);
	}

	public static void AddListener<T>(string eventType, Callback<T> handler)
	{
		Add(eventType, handler);
	}

	/// <summary>
	/// Removes one registration of the handler; a handler that is not registered is ignored.
	/// </summary>
	public static void RemoveListener(string eventType, Callback handler)
	{
		Remove(eventType, handler);
	}

	/// <summary>
	/// Removes one registration of the handler; a handler that is not registered is ignored.
	/// </summary>
	public static void RemoveListener<T>(string eventType, Callback<T> handler)
	{
		Remove(eventType, handler);
	}

	/// <summary>
	/// Calls the event's listeners in the order they were added; nothing happens without listeners.
	/// </summary>
	public static void Broadcast(string eventType)
	{
		Callback callback = Find<Callback>(eventType);
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Calls the event's listeners with the argument; nothing happens without listeners.
	/// </summary>
	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> callback = Find<Callback<T>>(eventType);
		if (callback != null)
		{
			callback(arg1);
		}
	}

	static void Add(string eventType, Delegate handler)
	{
		Delegate listeners;
		mEvents.TryGetValue(eventType, out listeners);
		CheckType(eventType, listeners, handler.GetType(), "add a listener of type");
		mEvents[eventType] = Delegate.Combine(listeners, handler);
	}

	static void Remove(string eventType, Delegate handler)
	{
		Delegate listeners;
		if (!mEvents.TryGetValue(eventType, out listeners))
		{
			return;
		}
		CheckType(eventType, listeners, handler.GetType(), "remove a listener of type");
		listeners = Delegate.Remove(listeners, handler);
		if (listeners == null)
		{
			mEvents.Remove(eventType);
		}
		else
		{
			mEvents[eventType] = listeners;
		}
	}

	static T Find<T>(string eventType) where T : Delegate
	{
		Delegate listeners;
		if (!mEvents.TryGetValue(eventType, out listeners))
		{
			return null;
		}
		CheckType(eventType, listeners, typeof(T), "broadcast as");
		return (T)listeners;
	}

	static void CheckType(string eventType, Delegate listeners, Type type, string action)
	{
		if (listeners != null && listeners.GetType() != type)
		{
			throw new InvalidOperationException(string.Format("Messenger: cannot {0} {1} on event \"{2}\": its listeners are of type {3}.",
				action, TypeName(type), eventType, TypeName(listeners.GetType())));
		}
	}

	/// <summary>
	/// C#-like name of a delegate type, e.g. <c>Callback&lt;Enums.PickupType&gt;</c>.
	/// </summary>
	static string TypeName(Type type)
	{
		int tick = type.Name.IndexOf('`');
		string name = tick < 0 ? type.Name : type.Name.Substring(0, tick);
		if (type.IsNested)
		{
			name = TypeName(type.DeclaringType) + "." + name;
		}
		if (type.IsGenericType)
		{
			List<string> arguments = new List<string>();
			foreach (Type argument in type.GetGenericArguments())
			{
				arguments.Add(TypeName(argument));
			}
			name += "<" + string.Join(", ", arguments) + ">";
		}
		return name;
	}
}
