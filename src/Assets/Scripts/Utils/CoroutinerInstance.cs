/*
 * Runs a coroutine on its own host object and destroys that object when the coroutine finishes;
 * Coroutiner creates one host for each call.
 */
using UnityEngine;
using System.Collections;

public class CoroutinerInstance : MonoBehaviour
{
	public Coroutine ProcessWork(IEnumerator iterationResult)
	{
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}
	
	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
	{
		yield return StartCoroutine(iterationResult);
		Destroy(gameObject);
	}
}
