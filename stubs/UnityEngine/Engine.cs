// Part of a plain stand-in of the Unity engine: the player loop the host drives, and the lifecycle of components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the game's scripts as the Unity player would: the host calls Step() once per frame.
	/// Not part of Unity's API.
	/// </summary>
	public static partial class Engine
	{
		/// <summary>Unscaled seconds per frame.</summary>
		public static float frameTime = 1f / 60f;

		class Timer
		{
			public Object target;
			public string method;
			public double due;
		}

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Component> sComponents = new List<Component>();
		static readonly List<KeyValuePair<int, AsyncOperation>> sLoads = new List<KeyValuePair<int, AsyncOperation>>();
		static readonly List<Timer> sInvokes = new List<Timer>();
		static readonly List<Timer> sDestroys = new List<Timer>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static List<Component> sPending = new List<Component>();
		static int sDefer;
		static bool sInStep;
		static bool sQuit;

		/// <summary>Physics: runs once per fixed step, after FixedUpdate.</summary>
		static partial void OnFixedStep(float step);

		/// <summary>Audio and particles: run once per frame, after LateUpdate.</summary>
		static partial void OnFrame(float unscaledDelta);

		/// <summary>Clears the registries of the physics, audio and particle parts.</summary>
		static partial void OnReset();

		/// <summary>
		/// Runs one frame: time; pending scene loads; fixed steps (FixedUpdate, physics,
		/// WaitForFixedUpdate); Start; Update; coroutines; Invoke timers; LateUpdate; audio and
		/// particles; WaitForEndOfFrame; deferred Destroy; key presses cleared; a quit asked for
		/// during the frame.
		/// </summary>
		public static void Step()
		{
			sInStep = true;
			Time.Advance(frameTime);
			KeyValuePair<int, AsyncOperation>[] loads = sLoads.ToArray();
			sLoads.Clear();
			foreach (KeyValuePair<int, AsyncOperation> load in loads)
			{
				LoadLevelNow(load.Key);
				load.Value.isDone = true;
			}
			while (Time.sFixedTime + Time.fixedDeltaTime <= Time.sTime)
			{
				Time.sFixedTime += Time.fixedDeltaTime;
				Time.sInFixedStep = true;
				CallAll("FixedUpdate");
				OnFixedStep(Time.fixedDeltaTime);
				Coroutine.ResumeFixed();
				Time.sInFixedStep = false;
			}
			foreach (Component c in sComponents.ToArray())
			{
				if (c.mDestroyed || !c.mEnabledSent || c.mStarted) continue;
				c.mStarted = true;
				Message(c, "Start", null);
			}
			CallAll("Update");
			Coroutine.ResumeFrame();
			foreach (Timer t in sInvokes.ToArray())
			{
				if (t.due > Time.sTime) continue;
				sInvokes.Remove(t);
				if (t.target == null) continue;
				MethodInfo m = FindMethod(t.target.GetType(), t.method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.target.GetType().Name + "." + t.method + " couldn't be called.");
				else Call(t.target, m, null);
			}
			CallAll("LateUpdate");
			OnFrame(Time.unscaledDeltaTime);
			Coroutine.ResumeEndOfFrame();
			for (Timer t; (t = sDestroys.Find(d => d.due <= Time.sTime)) != null; )
			{
				sDestroys.Remove(t);
				DestroyNow(t.target);
			}
			Input.EndFrame();
			sInStep = false;
			if (Application.quitRequested) Quit();
		}

		/// <summary>
		/// Ends the player as Unity's quit does, once: OnApplicationQuit to every behaviour, every
		/// scene and DontDestroyOnLoad object destroyed (OnDisable, OnDestroy), then PlayerPrefs
		/// written. Asked for during a frame, it waits for the frame's end.
		/// </summary>
		internal static void Quit()
		{
			if (sInStep || sQuit) return;
			sQuit = true;
			MessageAll("OnApplicationQuit");
			// Objects made by OnDestroy handlers (a singleton asked for) go in the next pass.
			for (List<GameObject> left; (left = new List<GameObject>(SceneObjects())).Count > 0; )
				foreach (GameObject go in left)
					if (go.transform.parent == null) DestroyNow(go);
			PlayerPrefs.Save();
		}

		/// <summary>Steps until that many seconds of unscaled time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>
		/// Drops every object (scene, DontDestroyOnLoad, prefabs) with no message, as a new start of
		/// the player finds none, and clears pending loads, coroutines, timers, input, time,
		/// registered assets and the PlayerPrefs held in memory. Registered levels stay.
		/// </summary>
		public static void Reset()
		{
			foreach (Component c in sComponents)
				c.mDestroyed = true;
			foreach (GameObject go in sObjects)
				go.mDestroyed = true;
			sComponents.Clear();
			sObjects.Clear();
			sPending.Clear();
			sDefer = 0;
			sInStep = false;
			sQuit = false;
			sLoads.Clear();
			sInvokes.Clear();
			sDestroys.Clear();
			Coroutine.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			OnReset();
		}

		internal static void AddObject(GameObject go)
		{
			sObjects.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			sComponents.Add(c);
			return c;
		}

		/// <summary>Live scene objects (prefabs left out), in creation order.</summary>
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && !go.isPrefab) yield return go;
		}

		/// <summary>Active scene objects and components of that type (FindObjectsOfType), in creation order.</summary>
		internal static IEnumerable<Object> Find(Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (GameObject go in SceneObjects())
					if (go.activeInHierarchy) yield return go;
			foreach (Component c in sComponents.ToArray())
				if (type.IsInstanceOfType(c) && !c.mDestroyed && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab)
					yield return c;
		}

		/// <summary>Holds back Awake/OnEnable until the matching EndDefer (scene builders, Instantiate).</summary>
		internal static void BeginDefer()
		{
			sDefer++;
		}

		/// <summary>Sends the held-back Awake/OnEnable, in creation order, once the outermost deferral ends.</summary>
		internal static void EndDefer()
		{
			if (--sDefer > 0) return;
			List<Component> pending = sPending;
			sPending = new List<Component>();
			pending.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
			Component last = null;
			foreach (Component c in pending)
			{
				if (!ReferenceEquals(c, last)) Refresh(c);
				last = c;
			}
		}

		/// <summary>
		/// Brings a component's lifecycle in line with its state: Awake the first time its object is
		/// active in a scene, OnEnable/OnDisable as it becomes enabled or not, and its coroutines
		/// stopped when its object is deactivated.
		/// </summary>
		internal static void Refresh(Component c)
		{
			if (sDefer > 0)
			{
				sPending.Add(c);
				return;
			}
			if (c.mDestroyed || c is Transform) return;
			GameObject go = c.gameObject;
			if (!c.mAwoken && go.activeInHierarchy && !go.isPrefab)
			{
				c.mAwoken = true;
				Message(c, "Awake", null);
			}
			bool live = !c.mDestroyed && go.activeInHierarchy && !go.isPrefab;
			bool enabled = live && c.mAwoken && (!(c is Behaviour) || ((Behaviour)c).enabled);
			if (enabled && !c.mEnabledSent)
			{
				c.mEnabledSent = true;
				Message(c, "OnEnable", null);
			}
			else if (!enabled && c.mEnabledSent)
			{
				c.mEnabledSent = false;
				Message(c, "OnDisable", null);
			}
			if (!live && c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
		}

		/// <summary>Refresh for every component of the object and of its descendants, parents first.</summary>
		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				Refresh(c);
			foreach (Transform child in go.transform.mChildren.ToArray())
				RefreshTree(child.gameObject);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			sDestroys.Add(new Timer { target = obj, due = Time.sTime + t });
		}

		/// <summary>
		/// Destroys at once: for a GameObject, OnDisable then OnDestroy on every component of its
		/// tree, which is then taken out of the scene.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			GameObject go = obj as GameObject;
			List<Component> doomed = new List<Component>();
			if (go != null) CollectTree(go, doomed);
			else if (obj is Component) doomed.Add((Component)obj);
			foreach (Component c in doomed)
			{
				if (c.mDestroyed || !c.mEnabledSent) continue;
				c.mEnabledSent = false;
				Message(c, "OnDisable", null);
			}
			foreach (Component c in doomed)
				if (!c.mDestroyed && c.mAwoken) Message(c, "OnDestroy", null);
			if (go != null && go.transform.parent != null) go.transform.parent.mChildren.Remove(go.transform);
			foreach (Component c in doomed)
			{
				c.mDestroyed = true;
				if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
				c.gameObject.mComponents.Remove(c);
				if (c is Transform) c.gameObject.mDestroyed = true;
			}
			obj.mDestroyed = true;
			sComponents.RemoveAll(c => c.mDestroyed);
			sObjects.RemoveAll(o => o.mDestroyed);
		}

		static void CollectTree(GameObject go, List<Component> list)
		{
			list.AddRange(go.mComponents);
			foreach (Transform child in go.transform.mChildren)
				CollectTree(child.gameObject, list);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			sInvokes.Add(new Timer { target = target, method = method, due = Time.sTime + time });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			sInvokes.RemoveAll(t => t.target == target && t.method == method);
		}

		/// <summary>Registers a load for the next Step.</summary>
		internal static void QueueLoad(int index, AsyncOperation op)
		{
			sLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
		}

		/// <summary>
		/// Destroys the scene but DontDestroyOnLoad roots, builds the level with Awake/OnEnable held
		/// back to the end, then sends OnLevelWasLoaded(index).
		/// </summary>
		static void LoadLevelNow(int index)
		{
			foreach (GameObject go in new List<GameObject>(SceneObjects()))
				if (go.transform.parent == null && !go.mDontDestroyOnLoad) DestroyNow(go);
			Application.sLoadedLevel = index;
			Time.sLevelLoadTime = Time.sTime;
			BeginDefer();
			try
			{
				Application.sLevels[index].Value();
			}
			finally
			{
				EndDefer();
			}
			foreach (Component c in sComponents.ToArray())
				if (!c.mDestroyed && c.mAwoken && c.gameObject.activeInHierarchy) Message(c, "OnLevelWasLoaded", index);
		}

		/// <summary>Sends a message to every awake component of every scene object (Application.Quit).</summary>
		internal static void MessageAll(string name)
		{
			foreach (Component c in sComponents.ToArray())
				if (!c.mDestroyed && c.mAwoken) Message(c, name, null);
		}

		static void CallAll(string name)
		{
			foreach (Component c in sComponents.ToArray())
				if (c.mStarted && c.mEnabledSent && !c.mDestroyed) Message(c, name, null);
		}

		/// <summary>
		/// The method a message of that name calls: declared (private ones too) on the most derived
		/// class that declares one, taking one parameter or none. The engine's base classes declare none.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!sMethods.TryGetValue(type, out byName)) sMethods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				found = new MethodInfo[0];
				for (Type t = type; found.Length == 0 && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
					found = Array.FindAll(t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
						m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
				byName[name] = found;
			}
			if (found.Length == 0) return null;
			foreach (MethodInfo m in found)
				if (m.GetParameters().Length == (withArgument ? 1 : 0)) return m;
			return found[0];
		}

		/// <summary>Calls the method with the argument if it takes one; an exception is logged, as Unity does.</summary>
		internal static object Call(Object target, MethodInfo method, object argument)
		{
			object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
			try
			{
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		/// <summary>Calls the message method if the component has one; a returned IEnumerator runs as a coroutine.</summary>
		static bool Message(Component c, string name, object argument)
		{
			MethodInfo m = FindMethod(c.GetType(), name, argument != null);
			if (m == null) return false;
			IEnumerator routine = Call(c, m, argument) as IEnumerator;
			if (routine != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(routine);
			return true;
		}

		/// <summary>SendMessage: every MonoBehaviour of an active object that has the method. True if any had it.</summary>
		internal static bool Send(GameObject go, string name, object argument)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour && !c.mDestroyed) received |= Message(c, name, argument);
			return received;
		}
	}
}
