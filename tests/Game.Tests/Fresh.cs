using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test the state a new start of the player finds: the engine reset, the game's static
/// fields back at their first values, and its own empty folder for saved data.
/// </summary>
public static class Fresh
{
	private static readonly List<KeyValuePair<FieldInfo, object>> mInitial = new List<KeyValuePair<FieldInfo, object>>();
	private static readonly List<object> mEmptied = new List<object>();
	private static readonly bool mTaken = Snapshot();

	/// <summary>
	/// A new start with no saved data.
	/// </summary>
	public static string Start()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart();
		return Application.persistentDataPath;
	}

	/// <summary>
	/// A new start with no saved data, booted at a scene through the host.
	/// </summary>
	public static GameHost Boot(string scene)
	{
		Start();
		GameHost host = new GameHost();
		host.Boot(scene);
		return host;
	}

	/// <summary>
	/// A new start that keeps the saved data of the one before, as a restart of the player does.
	/// </summary>
	public static void Restart()
	{
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> pair in mInitial)
		{
			pair.Key.SetValue(null, Copy(pair.Value));
		}
		foreach (object collection in mEmptied)
		{
			collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
		}
		Application.systemLanguage = SystemLanguage.English;
		UnityEngine.Random.InitState(1);
	}

	/// <summary>
	/// Keeps the first value of every static field; a read-only collection is emptied instead.
	/// </summary>
	private static bool Snapshot()
	{
		foreach (Type type in StaticTypes())
		{
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral)
				{
					continue;
				}
				object value = field.GetValue(null);
				if (!field.IsInitOnly)
				{
					mInitial.Add(new KeyValuePair<FieldInfo, object>(field, Copy(value)));
				}
				else if (value is IEnumerable && !(value is Array) && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null)
				{
					mEmptied.Add(value);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The game assembly's types, with the closed generic bases (singletons) that hold statics of their own.
	/// </summary>
	private static IEnumerable<Type> StaticTypes()
	{
		HashSet<Type> types = new HashSet<Type>();
		foreach (Type type in typeof(GameData).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters)
			{
				continue;
			}
			for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
			{
				types.Add(t);
			}
		}
		return types;
	}

	/// <summary>
	/// Collections are copied, so that what a test adds to them is gone at the next start.
	/// </summary>
	private static object Copy(object value)
	{
		if (value is IDictionary dictionary)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in dictionary)
			{
				copy.Add(entry.Key, entry.Value);
			}
			return copy;
		}
		if (value is IList list && !value.GetType().IsArray)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list)
			{
				copy.Add(item);
			}
			return copy;
		}
		return value;
	}
}
