using UnityEngine;
using System.Collections;

public class Coroutiner
{
	public static Coroutine StartCoroutine(IEnumerator iterationResult)
	{
		// Each call makes its own host object, which destroys itself when the routine ends.
		GameObject go = new GameObject("Coroutiner");
		CoroutinerInstance coroutiner = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
		return coroutiner.ProcessWork(iterationResult);
	} //starts an IEnumerator and returns a Coroutine to be kept an eye on
}
