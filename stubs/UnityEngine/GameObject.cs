// Part of a plain stand-in of the Unity engine: GameObject, the holder of components in the scene tree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Whether SendMessage logs an error when no component has the method.</summary>
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}

	/// <summary>
	/// An object of the scene tree. Its first component is its Transform (a RectTransform when asked
	/// for at creation).
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mDontDestroyOnLoad;
		internal bool mPrefabRoot;
		Transform mTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		/// <summary>A GameObject with these components; typeof(RectTransform) makes its transform a RectTransform.</summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			mTransform = (Transform)Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
			Engine.AddObject(this);
			if (components == null) return;
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		/// <summary>A prefab root: it and everything parented under it stay out of the scene.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.mPrefabRoot = true;
			return go;
		}

		/// <summary>True for a prefab root and everything under it.</summary>
		public bool isPrefab
		{
			get
			{
				Transform t = mTransform;
				while (t.parent != null) t = t.parent;
				return t.gameObject.mPrefabRoot;
			}
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.parent)
					if (!t.gameObject.mActiveSelf) return false;
				return true;
			}
		}

		[Obsolete("Use activeSelf, activeInHierarchy or SetActive")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			Engine.RefreshTree(this);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component (and the ones its RequireComponent attributes name, if missing).</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = Engine.CreateComponent(this, componentType);
			Engine.Refresh(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return mComponents.FindAll(type.IsInstanceOfType).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		/// <summary>Depth first from this object; inactive objects count only when includeInactive.</summary>
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
				list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform child in mTransform.mChildren.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		/// <summary>This object first, then its parents; only active objects count.</summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method on every MonoBehaviour of this (active) object that has it.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = mTransform; t != null; t = t.parent)
				received |= Engine.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		bool Broadcast(string methodName, object value)
		{
			bool received = Engine.Send(this, methodName, value);
			foreach (Transform child in mTransform.mChildren.ToArray())
				received |= child.gameObject.Broadcast(methodName, value);
			return received;
		}

		/// <summary>
		/// The first active scene object of that name. A name with '/' is a path that ends at the
		/// object ("a/b": a b whose parent is an a); a leading '/' makes its first name a root.
		/// </summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.mTransform;
				int i = parts.Length - 2;
				while (i >= 0 && t.parent != null && t.parent.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 && (name[0] != '/' || t.parent == null)) return go;
			}
			return null;
		}
	}
}
