// Part of a plain stand-in of the Unity engine: the base of every engine object, with Unity's fake null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Flags that hide objects from the editor; kept, but they change nothing here.</summary>
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61,
	}

	/// <summary>
	/// Base of every engine object. Once destroyed it compares equal to null (Unity's fake null).
	/// </summary>
	public class Object
	{
		static int sNextId;

		readonly int mId = ++sNextId;
		string mName = "";
		internal bool mDestroyed;

		/// <summary>The object's name; a component's name is its GameObject's.</summary>
		public string name
		{
			get { return this is Component ? ((Component)this).gameObject.name : mName; }
			set
			{
				if (this is Component) ((Component)this).gameObject.name = value;
				else mName = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		/// <summary>A number unique to this object, growing in creation order.</summary>
		public int GetInstanceID()
		{
			return mId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>Destroys the object at the end of the frame (or after t seconds of scaled time).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		/// <summary>Keeps a GameObject (or a component's GameObject) through scene loads while it is a root.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.mDontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Serialization.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Serialization.Instantiate(original, null, true, position, rotation);
		}

		/// <summary>Clones under parent, keeping the original's local position, rotation and scale.</summary>
		public static Object Instantiate(Object original, Transform parent)
		{
			return Serialization.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>The first active scene object (or component on one) of that type, in creation order.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.Find(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.Find(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.Find(type)).ToArray();
		}
	}
}
