// Stand-in for the Unity engine (UnityEngine): MonoBehaviour's coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		// Runs the routine at once up to its first yield, then each frame after Update (see PlayerLoop).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = PlayerLoop.CallForResult(this, methodName, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			PlayerLoop.StopCoroutines(this, c => c.methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutines(this, c => ReferenceEquals(c.routine, routine));
		}

		public void StopCoroutine(Coroutine routine)
		{
			PlayerLoop.StopCoroutines(this, c => ReferenceEquals(c, routine));
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}
	}

	public partial class YieldInstruction
	{
	}

	// A running coroutine; yielding it waits until it has finished.
	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool finished;
		internal object waitingFor;
		internal float resumeTime;
		internal int lastStepFrame;

		internal Coroutine()
		{
		}
	}

	// Suspends a coroutine for the given seconds of game time (scaled by Time.timeScale).
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
