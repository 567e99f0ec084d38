/*
 * MonoBehaviour whose Start and Update methods are empty; it does no work.
 */
using UnityEngine;

public class WP8CameraTouchFix : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{

	}
	
}
