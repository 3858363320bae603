// Part of a plain stand-in of the Unity engine: the serialized-field rules behind Instantiate and JSON assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Which fields Unity serializes (public or [SerializeField] instance fields that are not
	/// [NonSerialized], readonly, delegates, dictionaries or other unserializable types), how
	/// Instantiate copies them, and how a JSON asset fills them.
	/// </summary>
	static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The serialized fields of a type and of its base classes.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (sFields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
						list.Add(f);
			return sFields[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		/// <summary>
		/// Clones a GameObject's hierarchy (or a component's, returning the matching component), or
		/// copies an asset. Awake/OnEnable of the clone run once it is complete.
		/// </summary>
		internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (ReferenceEquals(source, null))
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			Engine.BeginDefer();
			try
			{
				GameObject clone = CloneTree(source, map, pairs);
				clone.name = source.name + "(Clone)";
				Transform t = clone.transform;
				if (parent != null)
				{
					t.SetParent(parent, false);
				}
				else
				{
					t.localPosition = source.transform.position;
					t.localRotation = source.transform.rotation;
				}
				if (placed)
				{
					t.position = position;
					t.rotation = rotation;
				}
				for (int i = 0; i < pairs.Count; i += 2)
					CopyFields(pairs[i], pairs[i + 1], map);
			}
			finally
			{
				Engine.EndDefer();
			}
			return map[original];
		}

		/// <summary>New objects and components for the tree; pairs gets (original, clone) of each component.</summary>
		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			clone.layer = source.layer;
			clone.tag = source.tag;
			clone.mActiveSelf = source.mActiveSelf;
			map[source] = clone;
			Transform t = clone.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
			{
				Component copy = c is Transform ? t : Engine.CreateComponent(clone, c.GetType());
				map[c] = copy;
				pairs.Add(c);
				pairs.Add(copy);
				Engine.Refresh(copy);
			}
			foreach (Transform child in source.transform.mChildren)
				CloneTree(child.gameObject, map, pairs).transform.SetParent(t, false);
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map));
		}

		/// <summary>
		/// A deep copy of a serialized value: arrays, lists and [Serializable] classes and structs are
		/// copied; an Object inside the cloned tree becomes its clone, any other is kept.
		/// </summary>
		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string) return value;
			if (value.GetType().IsValueType)
			{
				if (!value.GetType().IsDefined(typeof(SerializableAttribute), false)) return value;
				// A [Serializable] struct is copied field by field, so references in it are remapped too.
				object box = RuntimeHelpers.GetObjectValue(value);
				CopyFields(value, box, map);
				return box;
			}
			if (value is Object)
			{
				Object clone;
				return map != null && map.TryGetValue((Object)value, out clone) ? clone : value;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(value.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(Copy(source.GetValue(i), map), i);
				return copy;
			}
			if (value is IList)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					copy.Add(Copy(item, map));
				return copy;
			}
			object result = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, result, map);
			return result;
		}

		/// <summary>Fills the serialized fields of target from the JSON object's members of the same names.</summary>
		internal static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JsonElement value;
				if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(value, f.FieldType));
			}
		}

		/// <summary>
		/// A value of the type from JSON: numbers, bools, strings, enums by name, arrays and lists,
		/// objects for structs and classes, and a Resources path for a field of an Object type.
		/// </summary>
		static object Read(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(json.GetString(), type);
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray())
					array.SetValue(Read(item, type.GetElementType()), i++);
				return array;
			}
			object result = Activator.CreateInstance(type, true);
			if (result is IList)
			{
				foreach (JsonElement item in json.EnumerateArray())
					((IList)result).Add(Read(item, type.GetGenericArguments()[0]));
				return result;
			}
			Fill(result, json);
			return result;
		}
	}
}
