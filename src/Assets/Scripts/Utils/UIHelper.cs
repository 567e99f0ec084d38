/*
 * Static helpers that run timed UI work as coroutines on Coroutiner host objects: a delayed
 * callback, and a cross-fade between two NGUI panels with input turned off during the fade.
 */
using UnityEngine;
using System.Collections;

public static class UIHelper
{
	public static void Delay(float seconds, System.Action callback)
	{
		Coroutiner.StartCoroutine(DelayEnumerator(seconds, callback));
	}
	
	public static void FadePanels(UIPanel fromPanel, UIPanel toPanel, float speed, System.Action midAnimationEvent = null, System.Action endAnimationEvent = null)
	{
		// No fade happens if the target panel is already fully opaque.
		if(toPanel != null && toPanel.alpha >= 1)
		{
			return;
		}
		
		Coroutiner.StartCoroutine(FadePanelsEnumerator(fromPanel, toPanel, speed, midAnimationEvent, endAnimationEvent));
	}
	/// <summary>
	/// Fades fromPanel out at speed alpha per second (speed 2 takes 0.5 s), then calls the mid
	/// event and waits 0.1 s. It then fades toPanel in, calls the end event and turns input back
	/// on. Either panel may be null, and its phase is then skipped.
	/// </summary>
	private static IEnumerator FadePanelsEnumerator(UIPanel fromPanel, UIPanel toPanel, float speed, System.Action midFadeEvent, System.Action endFadeEvent)
	{
		EnableTouch(false);

		if(fromPanel != null)
		{			
			while (fromPanel.alpha > 0)
			{
				yield return true;
				fromPanel.alpha -= Time.deltaTime * speed;
			}
		}
		
		if(midFadeEvent != null)
		{
			midFadeEvent();
		}

		yield return new WaitForSeconds(.1f);
		
		if(toPanel != null)
		{			
			while (toPanel.alpha < 1)
			{
				yield return true;
				toPanel.alpha += Time.deltaTime * speed;
			}
		}
		
		if(endFadeEvent != null)
		{
			endFadeEvent();
		}
		
		EnableTouch(true);
	}
	
	private static IEnumerator DelayEnumerator(float seconds, System.Action callback)
	{
		yield return new WaitForSeconds(seconds);
		
		callback();
	}
	
	public static void EnableTouch(bool enabled)
	{
		// Switches both mouse and touch input on the first UICamera found.
		UICamera cam = GameObject.FindObjectOfType(typeof(UICamera)) as UICamera;
		cam.useMouse = cam.useTouch = enabled;
	}
}
