// Part of a plain stand-in of the NGUI plug-in: EventDelegate, a callback kept in a list.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback for lists such as <c>UITweener.onFinished</c> or <c>UIButton.onClick</c>: either a
/// delegate, or a target behaviour and a method name (the inspector's form, which clones keep).
/// A method named this way is found on the target's class or its bases, private ones included,
/// and takes no parameters.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>Removed from its list by <see cref="Execute(List{EventDelegate})"/> after it has run once.</summary>
	public bool oneShot;

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[NonSerialized] private Callback mCallback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// Calls the delegate, or the named method on the target. Returns false when there is nothing
	/// to call: no delegate, a destroyed target, or no such method.
	/// </summary>
	public bool Execute()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
			if (method == null)
			{
				Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
				return false;
			}
			mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
		}
		if (mCallback == null || (mTarget is MonoBehaviour && mTarget == null))
		{
			return false;
		}
		mCallback();
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (; type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null && method.ReturnType == typeof(void))
			{
				return method;
			}
		}
		return null;
	}

	/// <summary>True when both call the same delegate, or the same method on the same target.</summary>
	bool SameAs(EventDelegate other)
	{
		if (mCallback != null || other.mCallback != null)
		{
			return mCallback != null && mCallback.Equals(other.mCallback);
		}
		return mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	/// <summary>
	/// Runs every entry in order and removes the one-shot entries that ran. Entries added while
	/// the list runs are run too if they land after the current one.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i < list.Count && list[i] == del && del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>Replaces the list's entries with one for <paramref name="callback"/>.</summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		Set(list, new EventDelegate(callback));
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>
	/// Adds an entry for <paramref name="callback"/> unless the list already has one for it, and
	/// returns the entry in the list.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		return Add(list, new EventDelegate(callback), oneShot);
	}

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
	{
		return Add(list, del, del.oneShot);
	}

	/// <summary>Adds <paramref name="del"/> unless an entry calling the same thing is there already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del, bool oneShot)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].SameAs(del))
			{
				return list[i];
			}
		}
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}
