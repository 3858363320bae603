// Part of a plain stand-in of the Unity engine: MonoBehaviour, the base of the game's scripts.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of the game's scripts: receives the lifecycle messages, hosts coroutines and Invoke timers.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		/// <summary>Runs the routine up to its first yield now, then from frame to frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CanStartCoroutine() ? Begin(routine, null) : null;
		}

		/// <summary>Starts the method of that name (private ones too) as a coroutine, with one argument or none.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			if (!CanStartCoroutine()) return null;
			System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), methodName, value != null);
			IEnumerator routine = method == null ? null : Engine.Call(this, method, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(this, routine, methodName);
			c.Start();
			return c;
		}

		bool CanStartCoroutine()
		{
			if (gameObject.activeInHierarchy && !gameObject.isPrefab && !mDestroyed) return true;
			Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}

		/// <summary>Stops a coroutine that this behaviour started; a null routine throws.</summary>
		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) throw new System.NullReferenceException("routine is null");
			if (routine.mOwner == this) routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in mCoroutines.ToArray())
				if (c.mRoutine == routine) c.Stop();
		}

		/// <summary>Stops every coroutine of this behaviour started by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in mCoroutines.ToArray())
				if (c.mMethodName == methodName) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mCoroutines.ToArray())
				c.Stop();
		}

		/// <summary>Calls the method of that name after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		/// <summary>Cancels this behaviour's pending calls of the method of that name.</summary>
		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}
	}
}
