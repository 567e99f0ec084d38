/*
 * Turns a button with a child named "Switch" into an on/off slider for music, sound effects or
 * push notifications. The setting is chosen by whether the object's name contains "Music", "SFX"
 * or neither. SetButton must run first: it finds the switch, hooks its press, drag and click
 * events and places it without animation. Clicks and releases slide the switch to one end with
 * iTween, then apply and save the setting. Push changes are saved and rescheduled only after a
 * half-second countdown driven from Update.
 */
using UnityEngine;
using System.Collections;

public class SettingsToggle : UIButton
{
	Camera ButtonCamera;
	GameObject Switch;
	float border = 53.2f;
	/// <summary>
	/// Holds the state the next click will apply; SetPosition stores the opposite of the state it
	/// just set.
	/// </summary>
	bool turnedOn = true;
	float updatePushSetupTimer = 0.5f;
	
	void Update()
	{
		if (Switch != null)
		{
			// Keeps a dragged switch between -border and +border on local x.
			if (Switch.transform.localPosition.x < -border)
				Switch.transform.localPosition = new Vector3(-border, 0, 0);
			if (Switch.transform.localPosition.x > border)
				Switch.transform.localPosition = new Vector3(border, 0, 0);
		}		
		
		UpdatePushSetup();
	}
	
	protected override void OnClick()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		
		base.OnClick();
		SetPosition(turnedOn, true);
	}
	
	void ClickSwitch(GameObject sender)
	{
		SetPosition(turnedOn, true);
	}
	
	void DragSwitch(GameObject sender, Vector2 delta)
	{
		// Follows the pointer: the mouse position is projected through ButtonCamera into this
		// button's local space, and only its x is kept.
		sender.transform.localPosition = new Vector3(transform.InverseTransformPoint(ButtonCamera.ScreenToWorldPoint(Input.mousePosition)).x, 0, 0);
	}
	
	void PressSwitch(GameObject sender, bool isPressed)
	{
		if (!isPressed)
		{		
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
			
			// On release the switch snaps to the side it is on: negative x turns it off, zero or
			// positive turns it on.
			SetPosition(sender.transform.localPosition.x < 0 ? false : true, true);
		}
	}

	public void SetButton(bool enable, Camera camera)
	{
		Switch = transform.FindChild("Switch").gameObject;
		
		UIEventListener.Get(Switch).onPress += PressSwitch;
		UIEventListener.Get(Switch).onDrag += DragSwitch;
		UIEventListener.Get(Switch).onClick += ClickSwitch;

		ButtonCamera = camera;
		turnedOn = enable;
		SetPosition(enable, false);
	}
	
	private void SetPosition(bool isOn, bool isAniamted)
	{
		if (isAniamted)
		{
			Hashtable parameters = new Hashtable();
			parameters["position"] = transform.TransformPoint(isOn ? border : -border, 0, 0);
			parameters["time"] = 0.3f;
			parameters["ignoretimescale"] = true;
			iTween.MoveTo(Switch, parameters);
		} 
		else
		{
			Switch.transform.localPosition = new Vector3(isOn ? border : -border, 0, 0);
		}
		
		if (name.Contains("Music"))
		{
			SetMusic(isOn);
		}
		else if (name.Contains("SFX"))
		{
			SetSound(isOn);
		}
		else
		{
			SetPush(isOn);
		}
		turnedOn = !isOn;
	}
	
	private void SetMusic(bool enable)
	{
		Singleton<SoundManager>.Instance.SetMusicsVolume(enable ? 1f : 0f, 0f);
		Singleton<GameDataManager>.Instance.PlayerStateData.MusicOn = enable;
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
	}
	
	private void SetSound(bool enable)
	{
		Singleton<SoundManager>.Instance.SoundsVolume = enable ? 1 : 0;
		Singleton<GameDataManager>.Instance.PlayerStateData.SoundOn = enable;
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
	}
	
	private void SetPush(bool enable)
	{
		Singleton<GameDataManager>.Instance.PlayerStateData.PushNotificationsOn = enable;
		// Restarting the timer means several changes within half a second lead to a single save
		// and reschedule.
		updatePushSetupTimer = 0.5f;
	}
	
	private void UpdatePushSetup()
	{		
		if (updatePushSetupTimer > 0)
		{
			updatePushSetupTimer -= Time.deltaTime;
				
			// Only the push toggle acts when the countdown ends; the music and sound toggles run
			// the timer too but do nothing.
			if (updatePushSetupTimer <= 0 && !name.Contains("Music") && !name.Contains("SFX"))
			{
				Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
				Singleton<LocalNotificationManager>.Instance.RescheduleAllNotifications();
                Singleton<UpsightPluginManager>.Instance.RegisterAgainIfNeededForPushNotifications();
			}
		}
	}
}
