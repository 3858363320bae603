// Part of a plain stand-in of the Unity engine: coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of the instructions a coroutine can yield.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine once this much scaled time has passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	/// <summary>Resumes the coroutine after the next fixed step (FixedUpdate and physics).</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A background operation (a level load, an unload); a coroutine yielding it waits until it is done.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}
	}

	/// <summary>
	/// A yield that waits while keepWaiting is true. It is an IEnumerator, so a coroutine runs it as a
	/// nested routine that yields one frame at a time.
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and the
	/// instruction it waits for. Yielding null, a number or any other value waits one frame.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		enum Phase { Frame, Fixed, EndOfFrame }

		static readonly List<Coroutine> sRunning = new List<Coroutine>();
		static int sFixedSteps;

		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoutine;
		internal readonly string mMethodName;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		readonly List<Coroutine> mWaiters = new List<Coroutine>();
		bool mDone;
		object mWait;
		int mWaitFrame;
		int mWaitFixed;
		double mWaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			mOwner = owner;
			mRoutine = routine;
			mMethodName = methodName;
		}

		internal void Start()
		{
			mStack.Push(mRoutine);
			mOwner.mCoroutines.Add(this);
			sRunning.Add(this);
			Advance();
		}

		/// <summary>Ends the coroutine; coroutines waiting for it go on at their next check.</summary>
		internal void Stop()
		{
			if (mDone) return;
			mDone = true;
			mOwner.mCoroutines.Remove(this);
			sRunning.Remove(this);
		}

		void Advance()
		{
			while (mStack.Count > 0)
			{
				IEnumerator e = mStack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Stop();
					return;
				}
				if (mDone) return;
				if (!more)
				{
					mStack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator)
				{
					mStack.Push((IEnumerator)y);
					continue;
				}
				mWait = y;
				mWaitFrame = Time.frameCount;
				mWaitFixed = sFixedSteps;
				if (y is WaitForSeconds) mWaitUntil = Time.sTime + ((WaitForSeconds)y).mSeconds;
				if (y is Coroutine && !((Coroutine)y).mDone) ((Coroutine)y).mWaiters.Add(this);
				return;
			}
			Stop();
			// A finished coroutine lets those waiting for it go on at once, as in Unity.
			foreach (Coroutine w in mWaiters)
				if (!w.mDone && w.mWait == this) w.Advance();
		}

		bool IsReady(Phase phase)
		{
			if (mWait is WaitForFixedUpdate) return phase == Phase.Fixed && sFixedSteps > mWaitFixed;
			if (mWait is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Frame || Time.frameCount <= mWaitFrame) return false;
			if (mWait is WaitForSeconds) return Time.sTime >= mWaitUntil;
			if (mWait is AsyncOperation) return ((AsyncOperation)mWait).isDone;
			if (mWait is Coroutine) return ((Coroutine)mWait).mDone;
			return true;
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in sRunning.ToArray())
				if (!c.mDone && c.IsReady(phase)) c.Advance();
		}

		/// <summary>After Update: coroutines waiting for a frame, seconds, an operation or another coroutine.</summary>
		internal static void ResumeFrame()
		{
			Resume(Phase.Frame);
		}

		/// <summary>After each fixed step's FixedUpdate and physics.</summary>
		internal static void ResumeFixed()
		{
			sFixedSteps++;
			Resume(Phase.Fixed);
		}

		internal static void ResumeEndOfFrame()
		{
			Resume(Phase.EndOfFrame);
		}

		internal static void Reset()
		{
			foreach (Coroutine c in sRunning.ToArray())
				c.Stop();
		}
	}
}
