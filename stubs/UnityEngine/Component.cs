// Part of a plain stand-in of the Unity engine: Component and Behaviour, the parts a GameObject is made of.
using System;

namespace UnityEngine
{
	/// <summary>A part of a GameObject; the GetComponent and SendMessage family forward to it.</summary>
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mEnabledSent;
		internal bool mStarted;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			// This stub stores any string as the tag, because GameObject.tag is a plain field with
			// no check, unlike Unity, which throws a UnityException when the tag is not defined in
			// the project's tag list.
			set { mGameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return mGameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return mGameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return mGameObject.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return mGameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type type)
		{
			return mGameObject.GetComponentInParent(type);
		}

		public void SendMessage(string methodName)
		{
			mGameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			mGameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			mGameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			mGameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			mGameObject.SendMessageUpwards(methodName, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.BroadcastMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			mGameObject.BroadcastMessage(methodName, options);
		}
	}

	/// <summary>A component that can be enabled and disabled; toggling sends OnEnable/OnDisable.</summary>
	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				Engine.Refresh(this);
			}
		}

		/// <summary>True once OnEnable has run and until OnDisable runs.</summary>
		public bool isActiveAndEnabled
		{
			get { return mEnabledSent; }
		}
	}
}
