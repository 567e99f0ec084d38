/*
 * Shows and hides a rate-the-app prompt by fading its alpha over half a second; rating or
 * declining sets the saved rated flag before hiding, while the later button only hides it.
 */
using UnityEngine;

public class RateAppPopup : MonoBehaviour 
{
	public static RateAppPopup Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void Show(bool show = true)
	{
		TweenAlpha.Begin(this.gameObject, 0.5f, show ? 1f : 0f);
	}
	
	public void RateButtonClicked()
	{
		Singleton<GameDataManager>.Instance.PlayerStateData.RateAppPopupGameRated = true;
		Show(false);
		RateAppPopupManager.OpenStore();
	}
	
	public void RateLaterButtonClicked()
	{
		Show(false);
	}
	
	public void DeclineButtonClicked()
	{
		Singleton<GameDataManager>.Instance.PlayerStateData.RateAppPopupGameRated = true;
		Show(false);
	}
}
