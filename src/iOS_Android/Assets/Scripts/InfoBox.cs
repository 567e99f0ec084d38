/*
 * Runs a sliding message panel. Callers queue messages with AddInfoBoxText. While the race is
 * running and not paused, or always for a tutorial info box, Update measures unscaled frame time
 * and updates the auto-close and animation timers. It then displays the next queued message once
 * the box is closed, its close animation time has passed and the delay has run out. Open moves the
 * box with TweenPosition and resets the timers. In tutorial mode the arrows are hidden and there
 * is no timed close: the box closes only when another message is waiting, which lets the next one
 * slide in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InfoBox : MonoBehaviour
{
	public GameObject InfoBoxParent;
	
	//Labels and buttons:
	public UILabel InfoBoxTitleLabel;
	public UILabel InfoBoxMessageLabel;
	public GameObject InfoBoxButton;
	public UILabel InfoBoxButtonLabel;
	
	//Other assets:
	public UISprite ArrowUp;		//Needed to hide the close arrow at the start
	public UISprite ArrowDown;		//Needed to hide the openning arrow at the start
	/// <summary>
	/// Called once per assignment: OnPress clears the field before invoking it, so the callback may
	/// set a new one.
	/// </summary>
	public Action ButtonCallback = null;
	
	//Advisors:
	public UISprite AdvisorSprite;
	
	//Backgrounds:
	public UISprite Background1;
	public UISprite Background2;
	
	/// <summary>
	/// Serves both as the tween duration and as the value loaded into openingTimer.
	/// </summary>
	private const float OpenAnimationTime = 0.4f;
	
	/// <summary>
	/// Time left on the current slide animation; counted down with unscaled time, and a new message
	/// can only appear once it reaches zero or below while the box is closed.
	/// </summary>
	private float openingTimer = 0.0f;
	private bool isOpening = false;
	private bool isTutorial = false;
	/// <summary>
	/// A previous time of zero marks the first measured frame, which then gets a delta of zero
	/// instead of the whole time since startup.
	/// </summary>
	private float unscaledDeltaTimePreviousTime = 0.0f;
	private float unscaledDeltaTime = 0.0f;
	/// <summary>
	/// Each AddInfoBoxText call overwrites this delay. Unlike the other timers it counts down with
	/// scaled Time.deltaTime.
	/// </summary>
	private float delayTimer = 0.0f;
	public bool IsTutorialInfoBox = false;	//if true, then the info box will be always in tutorial mode
	
	public float OpenedOffset = -337.0f;
	public float DefaultPos = 212.0f;
	/// <summary>
	/// Seconds an opened non-tutorial box stays up; reset to the same value whenever Open changes
	/// state.
	/// </summary>
	private float BeingAutoClosedTimer = 5.4f;
	
	public  void Start ()
	{
		// Tutorial mode applies outside gameplay (no controller), during tutorial games, or when
		// forced by IsTutorialInfoBox.
		if ( GameplayController.Instance == null || GameplayController.Instance.IsTutorial || IsTutorialInfoBox) 
		{
			ArrowUp.gameObject.SetActive(false);
			ArrowDown.gameObject.SetActive(false);
			isTutorial = true;
		}
	}
	
	public  void Update ()
	{
		if (GameplayController.Instance == null || (!GameplayController.Instance.EtapeFinished && !GameplayController.Instance.IsPaused() ) || IsTutorialInfoBox )
		{
			// With realtimeSinceStartup the timers keep running whatever Time.timeScale is.
			unscaledDeltaTime = ( unscaledDeltaTimePreviousTime == 0.0f ? 0.0f : Time.realtimeSinceStartup - unscaledDeltaTimePreviousTime );
			unscaledDeltaTimePreviousTime = Time.realtimeSinceStartup;
			UpdateAutoClose();
			UpdatePosition();		
			CheckForNewMessage();
		}
	}
	
	public void AddInfoBoxText( InfoSpeechesPriority priority, string title, string message, string buttonLabelLocId = null, float delay = 0.0f)
	{
		// Messages are shown in arrival order; the priority is stored with them but does not
		// change that order.
		MessagesQueue.Enqueue (new InfoBoxMessage(priority, title, message, buttonLabelLocId));
		delayTimer = delay;
	}
	
	public void SetActionForButton( Action callbackAction )
	{
		ButtonCallback = callbackAction;
	}
	
	public void Clicked()
	{
		OnPress(true);
	}
	
	public void OnPress( bool pressed )
	{
		if( pressed && ButtonCallback != null ) 
		{
			Action callback = ButtonCallback;
			ButtonCallback = null;
			callback();
		}
	}
	
	public void InfoBoxTapped()
	{
		// Toggles the box, so a tap on an open box closes it and a tap on a closed one opens it.
		Open(!isOpening);
	}
	
	public void Open ( bool open = true)
	{
		// Tweens and timers are only restarted on a real state change, but the arrow and button
		// updates below run on every call.
		if (isOpening != open)
		{
			isOpening = open;
			
			if (open)
			{
				// If the box is reopened with 0.3 s of its close animation left, openingTimer
				// becomes 0.4 - 0.3 = 0.1.
				openingTimer = OpenAnimationTime-openingTimer;
				TweenPosition.Begin ( gameObject, OpenAnimationTime, new Vector3 (transform.localPosition.x, (IsTutorialInfoBox) ? 0 : -127, transform.localPosition.z));
			}
			else
			{
				openingTimer = OpenAnimationTime;
				if (GameplayController.Instance != null && !IsTutorialInfoBox) 
				{
					// In-game boxes close to y 212; otherwise a tutorial box closes to -390 and a
					// box outside gameplay to 270.
					TweenPosition.Begin ( gameObject, OpenAnimationTime, new Vector3 (transform.localPosition.x, 212.0f, transform.localPosition.z));
				}
				else
				{
					TweenPosition.Begin ( gameObject, OpenAnimationTime, new Vector3 (transform.localPosition.x, (IsTutorialInfoBox) ? -390 : 270, transform.localPosition.z));
				}
			}
			
			BeingAutoClosedTimer = 5.4f;
		}
		
		ArrowUp.gameObject.SetActive(isOpening && !isTutorial);
		ArrowDown.gameObject.SetActive(!isOpening && !isTutorial);
		
		if (!open)
		{
			// Closing always hides the button; CheckForNewMessage turns it back on only for
			// messages that carry a button label id.
			InfoBoxButton.SetActive(false);
		}
	}

	protected class InfoBoxMessage
	{
		public InfoBoxMessage(InfoSpeechesPriority priority, string title, string message, string buttonLabelLocId = null)
		{
			Priority = priority;
			Title = title;
			Message = message;
			ButtonLabelLocId = buttonLabelLocId;
		}
		
		public InfoSpeechesPriority Priority;
		public string Title;
		public string Message;
		public string ButtonLabelLocId;
	}
	private Queue<InfoBoxMessage> MessagesQueue = new Queue<InfoBoxMessage>();

	private void CheckForNewMessage ()
	{
		if(delayTimer > 0.0f)
		{
			delayTimer -= Time.deltaTime;
		}
		
		// A message is only shown once the box is closed, its close animation time has run out and
		// any delay has elapsed.
		if ( !isOpening && openingTimer <= 0.0f && delayTimer <= 0 && MessagesQueue.Count > 0 )
		{
			InfoBoxMessage infoMessage = MessagesQueue.Dequeue();
			InfoBoxTitleLabel.text = infoMessage.Title;
			InfoBoxMessageLabel.text = infoMessage.Message;
			InfoBoxButton.SetActive( infoMessage.ButtonLabelLocId != null );
			InfoBoxButtonLabel.text = infoMessage.ButtonLabelLocId != null ? Localization.Localize(infoMessage.ButtonLabelLocId) : string.Empty;
			// Colours are reset for every message, so any recolouring done elsewhere lasts only
			// until the next message.
			InfoBoxTitleLabel.color = new Color(1f, 0.93f, 0f);
			InfoBoxMessageLabel.color = Color.white;
			if (AdvisorSprite != null) AdvisorSprite.color = Color.white;
			if (Background1 != null) Background1.color = Color.white;
			if (Background2 != null) Background2.color = Color.white;
			
			Open (true);
		}	
	}
	
	private void UpdatePosition()
	{
		openingTimer -= unscaledDeltaTime;
	}	
	
	private void UpdateAutoClose()
	{
		if( isTutorial )
		{
			// In tutorial mode the open box waits for the next queued message instead of a timer,
			// closes, and CheckForNewMessage opens it again once openingTimer runs out.
			if ( MessagesQueue.Count > 0 )
			{
				Open ( false );
			}
		}
		else if( isOpening )
		{
			// A non-tutorial box closes after 5.4 s open, counted in unscaled time.
			BeingAutoClosedTimer -= unscaledDeltaTime;
			if ( BeingAutoClosedTimer <= 0.0f)
			{
				Open ( false );
			}
		}
	}
}
