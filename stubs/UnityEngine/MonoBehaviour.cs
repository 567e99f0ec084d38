// Stand-in for the Unity engine (UnityEngine): MonoBehaviour's coroutines and Invoke, and the yield instructions.
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		// Runs the routine at once up to its first yield, then each frame after Update (see PlayerLoop).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time);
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
