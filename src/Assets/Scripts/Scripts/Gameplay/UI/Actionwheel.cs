/*
 * Drives the action wheel, a panel of riding actions for whichever cyclist the game camera
 * follows, and keeps its buttons, cooldown labels and current-action indicator in step with that
 * cyclist each frame. Click handlers first check that the panel is fully faded in. They then give
 * the cyclist a new State, or start drinking or eating, and pass through ButtonClicked, which may
 * hide the wheel and always notifies GameplayUI. Show fades the panel and switches the other
 * GameplayUI controls off while the wheel is up, then back on once it hides. In tutorial stages
 * other than GameplayControllerHandlerTutorial4, button enablement is left alone and any action
 * closes the wheel.
 */
using System;
using UnityEngine;
public class Actionwheel : MonoBehaviour
{
	public UIPanel ActionWheelPanel;
	/// <summary>
	/// Set by Show as soon as it is called, so it reflects the requested state rather than the
	/// panel's alpha; AreButtonsLocked uses alpha instead.
	/// </summary>
	private bool IsShown;
	public UISprite ActionDurationTimeIndicatorSprite;
	public UISprite CurrentActionBackgroundColor;
	public UISprite CurrentActionIcon;
	public UILabel TimerLabel;
	public UISprite TimerInfiniteSprite;
	public UIButton SprintButton;
	public GameObject SprintButtonIcon;
	public UISprite SprintButtonIconSprite;
	public UILabel SprintButtonCooldownTimer;
	public UISprite SprintButtonGlow;
	public UIButton TeamAttackButton;
	public GameObject TeamAttackButtonIcon;
	public UISprite TeamAttackButtonIconSprite;
	public UILabel TeamAttackButtonCooldownTimer;
	public UISprite TeamAttackButtonGlow;
	public UIButton AttackButton;
	public GameObject AttackButtonIcon;
	public UISprite AttackButtonIconSprite;
	public UILabel AttackButtonCooldownTimer;
	public UISprite AttackButtonGlow;
	public UIButton GelButton;
	public GameObject GelButtonIcon;
	public UILabel GelButtonCooldownTimer;
	public UILabel GelButtonCounterLabel;
	public UISprite GelButtonGlow;
	public UIButton WaterButton;
	public GameObject WaterButtonIcon;
	public UILabel WaterButtonCooldownTimer;
	public UILabel WaterButtonCounterLabel;
	public UISprite WaterButtonGlow;
	public UIButton SlowPaceButton;
	public UISprite SlowPaceButtonSprite;
	public UISprite SlowPaceButtonGlow;
	public UIButton RideAlongButton;
	public UISprite RideAlongButtonSprite;
	public UISprite RideAlongButtonGlow;
	public UIButton FastPaceButton;
	public UISprite FastPaceButtonSprite;
	public UISprite FastPaceButtonGlow;
	/// <summary>
	/// DisableHUDButtons re-enables these four so the wheel can still be dismissed while the rest
	/// of the HUD is switched off.
	/// </summary>
	public UIButtonMessage CloseButton1;
	public UIButtonMessage CloseButton2;
	public UIButtonMessage CloseButton3;
	public UIButtonMessage CloseButton4;
	public UIButton HelpButton;
	/// <summary>
	/// Makes the label setup in Update run only on the first frame.
	/// </summary>
	private bool LabelsInitialized;
	/// <summary>
	/// Each pace and attack handler replaces the followed cyclist's State with a new state object,
	/// then calls ButtonClicked(false), which keeps the wheel open outside the early tutorial
	/// stages.
	/// </summary>
	public void SlowPaceClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistSlowPaceState();
		this.ButtonClicked(false);
	}
	public void RideAlongClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistRideAlongState();
		this.ButtonClicked(false);
	}
	public void FastPaceClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistFastPaceState();
		this.ButtonClicked(false);
	}
	public void AttackClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySound("ATTACK", false);
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistAttackState();
		this.ButtonClicked(false);
	}
	public void SprintClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySound("SPRINT", false);
		// Sprint sets the fast-forwarding speed back to 1. For a CyclistPlayer it also resets the
		// QTE before the sprint state begins.
		GameplayController.Instance.SetFastForwardingSpeed(1f);
		if (GameplayController.Instance.GameCamera.CameraFollowedCyclist is CyclistPlayer)
		{
			(GameplayController.Instance.GameCamera.CameraFollowedCyclist as CyclistPlayer).QTE.Reset();
		}
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistSprintState();
		// Sprint is the only action that passes true, so it closes the wheel in every mode.
		this.ButtonClicked(true);
	}
	public void TeamAttackClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySound("ATTACK", false);
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.State = new CyclistTeamAttackState();
		this.ButtonClicked(false);
	}
	public void DrinkBottleClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		// Tutorial uses don't set the persisted first-use flag or bump the Flurry counter. The
		// flag is what Update reads to decide whether to show the water glow hint.
		if (!GameplayController.Instance.IsTutorial)
		{
			Singleton<GameDataManager>.Instance.PlayerStateData.UsedDrinkAtLeastOnce = true;
			Singleton<FlurryDataHelper>.Instance.WaterBottlesUsed++;
		}
		Singleton<SoundManager>.Instance.PlaySound("FEED_TAKE", false);
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.DrinkWater();
		this.ButtonClicked(false);
	}
	public void EatGelClicked()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		if (!GameplayController.Instance.IsTutorial)
		{
			Singleton<GameDataManager>.Instance.PlayerStateData.UsedGelAtLeastOnce = true;
			Singleton<FlurryDataHelper>.Instance.FoodUsed++;
		}
		Singleton<SoundManager>.Instance.PlaySound("FEED_TAKE", false);
		GameplayController.Instance.GameCamera.CameraFollowedCyclist.EatConsumableGel();
		this.ButtonClicked(false);
	}
	/// <summary>
	/// Hides the wheel when asked to, or in any tutorial stage except Tutorial4. GameplayUI is
	/// notified in both cases.
	/// </summary>
	private void ButtonClicked(bool closeActionWheel = false)
	{
		if (closeActionWheel || (GameplayController.Instance.IsTutorial && !(GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4)))
		{
			this.Show(false, false);
		}
		GameplayUI.Instance.SomeActionWheelButtonClicked();
	}
	public void OnCloseClick()
	{
		if (this.AreButtonsLocked())
		{
			return;
		}
		// Early tutorial stages ignore the close request, so the player can't dismiss the wheel
		// there.
		if (GameplayController.Instance.IsTutorial && !(GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4))
		{
			return;
		}
		this.Show(false, false);
	}
	private void Start()
	{
		// An alpha of zero hides the panel, makes AreButtonsLocked return true, and makes
		// UpdateActions and UpdateCurrentAction return early until Show fades it in.
		this.ActionWheelPanel.alpha = 0f;
		if (GameplayController.Instance.IsTutorial && !(GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4))
		{
			this.HelpButton.gameObject.SetActive(false);
		}
	}
	private void Update()
	{
		if (GameplayUI.Instance != null && !GameplayUI.Instance.IsHelpVisible())
		{
			this.UpdateActions();
			this.UpdateCurrentAction();
		}
		// The wheel closes itself once the followed cyclist has finished.
		if (this.IsShown && GameplayController.Instance.GameCamera.CameraFollowedCyclist.Finished)
		{
			this.Show(false, false);
		}
		if (!this.LabelsInitialized)
		{
			this.LabelsInitialized = true;
			// Splits the localized text on spaces: the first word goes on one line and the second
			// on a new line indented by five spaces. Any further words are dropped, and a single
			// word is used as is. The labels are then hidden anyway by the lines below.
			string[] array = Localization.Localize("ID_TEAM_ATTACK_ACTION").Split(new char[]
			{
				' '
			});
			this.TeamAttackButton.transform.FindChild("Label").GetComponent<UILabel>().text = array[0] + ((array.Length <= 1) ? string.Empty : ("\n     " + array[1]));
			this.SprintButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.TeamAttackButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.AttackButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.WaterButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.GelButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.SlowPaceButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.RideAlongButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.FastPaceButton.transform.FindChild("Label").gameObject.SetActive(false);
			this.TimerLabel.gameObject.SetActive(false);
			this.TimerInfiniteSprite.gameObject.SetActive(false);
		}
		if (this.IsShown && !GameplayController.Instance.IsTutorial)
		{
			Cyclist cameraFollowedCyclist = GameplayController.Instance.GameCamera.CameraFollowedCyclist;
			// The glow hints only run outside the tutorial. The gel button glows while gel has
			// never been used, the button is enabled and VirtualEnergy is at most 4000. The water
			// button glows under the same first-use and enabled rules when Heartbeat is above 120.
			this.GelButtonGlow.gameObject.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.UsedGelAtLeastOnce && this.GelButton.isEnabled && cameraFollowedCyclist.VirtualEnergy <= 4000f);
			this.WaterButtonGlow.gameObject.SetActive(!Singleton<GameDataManager>.Instance.PlayerStateData.UsedDrinkAtLeastOnce && this.WaterButton.isEnabled && cameraFollowedCyclist.Heartbeat > 120f);
		}
	}
	private void UpdateActions()
	{
		// Skips all work while the panel is fully transparent.
		if (this.ActionWheelPanel.alpha <= 0f)
		{
			return;
		}
		Cyclist cameraFollowedCyclist = GameplayController.Instance.GameCamera.CameraFollowedCyclist;
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.SPRINT, this.SprintButton, this.SprintButtonCooldownTimer, this.SprintButtonIcon, this.SprintButtonIconSprite);
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.TEAM_ATTACK, this.TeamAttackButton, this.TeamAttackButtonCooldownTimer, this.TeamAttackButtonIcon, this.TeamAttackButtonIconSprite);
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.ATTACK, this.AttackButton, this.AttackButtonCooldownTimer, this.AttackButtonIcon, this.AttackButtonIconSprite);
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.SLOW_PACE, this.SlowPaceButton, null, null, this.SlowPaceButtonSprite);
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.RIDE_ALONG, this.RideAlongButton, null, null, this.RideAlongButtonSprite);
		this.UpdateAction(cameraFollowedCyclist, CyclistActionType.FAST_PACE, this.FastPaceButton, null, null, this.FastPaceButtonSprite);
		// Early tutorial stages just show the consumable icons; enablement, counters and cooldowns
		// are not touched.
		if (GameplayController.Instance.IsTutorial && !(GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4))
		{
			this.GelButtonIcon.SetActive(true);
			this.WaterButtonIcon.SetActive(true);
		}
		else
		{
			float consumableGelRequestCooldownTimer = cameraFollowedCyclist.ConsumableGelRequestCooldownTimer;
			// Gel is enabled when the cyclist isn't on an offensive action, neither the drinking
			// nor the eating timer is running, and it either holds gel or its request cooldown has
			// dropped below zero. For example, with 0 gels and a cooldown of 3.2 the button is
			// disabled and the label shows 4.
			this.GelButton.isEnabled = (!cameraFollowedCyclist.IsOffensive() && (cameraFollowedCyclist.ConsumableGelCount > 0 || (cameraFollowedCyclist.ConsumableGelCount <= 0 && consumableGelRequestCooldownTimer < 0f)) && cameraFollowedCyclist.WaterBottleDrinkingTimer <= 0f && cameraFollowedCyclist.ConsumableGelEatingTimer <= 0f);
			this.GelButtonCounterLabel.text = cameraFollowedCyclist.ConsumableGelCount.ToString();
			this.GelButtonIcon.SetActive(cameraFollowedCyclist.ConsumableGelCount > 0);
			// With no gel left, the icon gives way to the cooldown label, which shows the cooldown
			// rounded up.
			this.GelButtonCooldownTimer.gameObject.SetActive(cameraFollowedCyclist.ConsumableGelCount <= 0);
			this.GelButtonCooldownTimer.text = Mathf.CeilToInt(consumableGelRequestCooldownTimer).ToString();
			float waterBottleRequestCooldownTimer = cameraFollowedCyclist.WaterBottleRequestCooldownTimer;
			// Water follows the same rules as gel, using its own count and request cooldown.
			this.WaterButton.isEnabled = (!cameraFollowedCyclist.IsOffensive() && (cameraFollowedCyclist.WaterBottleCount > 0 || (cameraFollowedCyclist.WaterBottleCount <= 0 && waterBottleRequestCooldownTimer < 0f)) && cameraFollowedCyclist.ConsumableGelEatingTimer <= 0f && cameraFollowedCyclist.WaterBottleDrinkingTimer <= 0f);
			this.WaterButtonCounterLabel.text = cameraFollowedCyclist.WaterBottleCount.ToString();
			this.WaterButtonIcon.SetActive(cameraFollowedCyclist.WaterBottleCount > 0);
			this.WaterButtonCooldownTimer.gameObject.SetActive(cameraFollowedCyclist.WaterBottleCount <= 0);
			this.WaterButtonCooldownTimer.text = Mathf.CeilToInt(waterBottleRequestCooldownTimer).ToString();
		}
	}
	/// <summary>
	/// Looks up the action by its enum value as an index into PossibleActions. Outside the early
	/// tutorial, the button is enabled when the action is possible and not already current, then
	/// narrowed by the rules below. The pace buttons pass null for the label and icon, which skips
	/// the cooldown display.
	/// </summary>
	private void UpdateAction(Cyclist cyclist, CyclistActionType action, UIButton button, UILabel cooldownTimerLabel, GameObject iconGameObject, UISprite iconGameObjectSprite)
	{
		CyclistAction cyclistAction = cyclist.PossibleActions[(int)action];
		if (!GameplayController.Instance.IsTutorial || GameplayController.Instance.GetAdaptee() is GameplayControllerHandlerTutorial4)
		{
			button.isEnabled = (cyclistAction.IsPossible() && !(cyclist.State.Action == action));
			if (action == CyclistActionType.TEAM_ATTACK)
			{
				// Team attack also needs CyclistTeamAttackState.CanLaunchTeamAttack to agree, and
				// sprint is refused on HARD_ASC road.
				button.isEnabled = (button.isEnabled && CyclistTeamAttackState.CanLaunchTeamAttack(cyclist));
			}
			if (action == CyclistActionType.SPRINT)
			{
				button.isEnabled = (button.isEnabled && cyclist.GetCurrentRoadType() != MapRoadType.HARD_ASC);
			}
			// Offensive actions are blocked while a drink or gel is being consumed.
			if (CyclistAction.IsOffensive(action) && (cyclist.WaterBottleDrinkingTimer > 0f || cyclist.ConsumableGelEatingTimer > 0f))
			{
				button.isEnabled = false;
			}
			// Team attack can't be started while the cyclist is supporting a team attack.
			if (action == CyclistActionType.TEAM_ATTACK && cyclist.State.Action == CyclistActionType.TEAM_ATTACK_SUPPORT)
			{
				button.isEnabled = false;
			}
		}
		// The cooldown display is only refreshed while the action isn't running (ActionTime at or
		// below zero). While it runs, the label and icon keep their last state.
		if (cooldownTimerLabel != null && iconGameObject != null && cyclistAction.ActionTime <= 0f)
		{
			float cooldownTime = cyclistAction.CooldownTime;
			if (cooldownTime > 0f)
			{
				cooldownTimerLabel.gameObject.SetActive(true);
				cooldownTimerLabel.text = Mathf.CeilToInt(cooldownTime).ToString();
				// Alpha is 1 minus the cooldown percentage, floored at 0.1: 0.3 gives 0.7, and
				// 0.95 gives 0.1.
				cooldownTimerLabel.alpha = Mathf.Max(0.1f, -cyclistAction.ActionCooldownTimePercentage + 1f);
				iconGameObject.SetActive(false);
			}
			else
			{
				cooldownTimerLabel.gameObject.SetActive(false);
				iconGameObject.SetActive(true);
			}
		}
		if (iconGameObjectSprite != null)
		{
			// Keeps the sprite's colour but sets alpha to 1 for an enabled button and 0.35 for a
			// disabled one. In the early tutorial this follows whatever isEnabled was last set.
			iconGameObjectSprite.color = new Color(iconGameObjectSprite.color.r, iconGameObjectSprite.color.g, iconGameObjectSprite.color.b, button.isEnabled ? 1f : 0.35f);
		}
	}
	private void UpdateCurrentAction()
	{
		if (this.ActionWheelPanel.alpha <= 0f)
		{
			return;
		}
		Cyclist cameraFollowedCyclist = GameplayController.Instance.GameCamera.CameraFollowedCyclist;
		CyclistActionType action = cameraFollowedCyclist.State.Action;
		// Durations above 999 seconds are shown as a full ring with "0". For example, an
		// ActionTime of 12.2 rounds up to 13, so the label reads 13 and the fill comes from
		// ActionTimePercentage.
		int actionSeconds = Mathf.CeilToInt(cameraFollowedCyclist.PossibleActions[(int)action].ActionTime);
		this.ActionDurationTimeIndicatorSprite.fillAmount = ((actionSeconds <= 999) ? cameraFollowedCyclist.PossibleActions[(int)action].ActionTimePercentage : 1f);
		this.TimerLabel.text = ((actionSeconds <= 999) ? actionSeconds.ToString() : 0.ToString());
		switch (action)
		{
		case CyclistActionType.SPRINT:
			this.CurrentActionBackgroundColor.color = new Color(0.9373f, 0.051f, 0f);
			this.CurrentActionIcon.spriteName = "icon_02";
			break;
		case CyclistActionType.TEAM_ATTACK:
		case CyclistActionType.TEAM_ATTACK_SUPPORT:
			this.CurrentActionBackgroundColor.color = new Color(0.9373f, 0.051f, 0f);
			this.CurrentActionIcon.spriteName = "icon_03";
			break;
		case CyclistActionType.ATTACK:
			this.CurrentActionBackgroundColor.color = new Color(0.9373f, 0.051f, 0f);
			this.CurrentActionIcon.spriteName = "icon_04";
			break;
		case CyclistActionType.SLOW_PACE:
			this.CurrentActionBackgroundColor.color = new Color(0f, 0.2353f, 0.9608f);
			this.CurrentActionIcon.spriteName = "icon_07";
			break;
		case CyclistActionType.RIDE_ALONG:
			this.CurrentActionBackgroundColor.color = new Color(0.106f, 0.7059f, 0.2f);
			this.CurrentActionIcon.spriteName = "icon_08";
			break;
		case CyclistActionType.FAST_PACE:
			this.CurrentActionBackgroundColor.color = new Color(1f, 0.502f, 0.2f);
			this.CurrentActionIcon.spriteName = "icon_01";
			break;
		}
		// Drinking or eating overrides the action display, with the fill scaled against 5 seconds:
		// 2.5 seconds left gives 0.5. The gel check runs last, so it wins if both timers are
		// running.
		if (cameraFollowedCyclist.WaterBottleDrinkingTimer > 0f)
		{
			this.CurrentActionBackgroundColor.color = new Color(0f, 0.7059f, 1f);
			this.CurrentActionIcon.spriteName = "icon_06";
			this.TimerLabel.text = Mathf.CeilToInt(cameraFollowedCyclist.WaterBottleDrinkingTimer).ToString();
			this.ActionDurationTimeIndicatorSprite.fillAmount = cameraFollowedCyclist.WaterBottleDrinkingTimer / 5f;
		}
		if (cameraFollowedCyclist.ConsumableGelEatingTimer > 0f)
		{
			this.CurrentActionBackgroundColor.color = new Color(0f, 0.7059f, 1f);
			this.CurrentActionIcon.spriteName = "icon_05";
			this.TimerLabel.text = Mathf.CeilToInt(cameraFollowedCyclist.ConsumableGelEatingTimer).ToString();
			this.ActionDurationTimeIndicatorSprite.fillAmount = cameraFollowedCyclist.ConsumableGelEatingTimer / 5f;
		}
		// Resizes the icon to fit the sprite that was just chosen.
		this.CurrentActionIcon.MakePixelPerfect();
	}
	private bool AreButtonsLocked()
	{
		// Buttons stay locked until the panel is fully opaque, which covers both fading in and
		// fading out.
		return this.ActionWheelPanel.alpha < 1f;
	}
	/// <summary>
	/// Showing fades the panel in with 18f and disables the HUD immediately. A normal hide fades
	/// out with 3f and re-enables the HUD only when the fade completes, through the callback.
	/// instantHide clears alpha and re-enables the HUD at once.
	/// </summary>
	public void Show(bool show = true, bool instantHide = false)
	{
		this.IsShown = show;
		if (show)
		{
			UIHelper.FadePanels(null, this.ActionWheelPanel, 18f, null, null);
			this.DisableHUDButtons();
		}
		else if (instantHide)
		{
			this.ActionWheelPanel.alpha = 0f;
			this.EnableHUDButtons();
		}
		else
		{
			UIHelper.FadePanels(this.ActionWheelPanel, null, 3f, null, new Action(this.EnableHUDButtons));
		}
	}
	/// <summary>
	/// Turns every UIButtonMessage, UIButton and UIToggle under GameplayUI back on, then keeps
	/// RankingButton disabled in time trials.
	/// </summary>
	public void EnableHUDButtons()
	{
		foreach (UIButtonMessage uIButtonMessage in GameplayUI.Instance.GetComponentsInChildren<UIButtonMessage>())
		{
			uIButtonMessage.enabled = true;
		}
		foreach (UIButton uIButton in GameplayUI.Instance.GetComponentsInChildren<UIButton>())
		{
			uIButton.isEnabled = true;
		}
		foreach (UIToggle uIToggle in GameplayUI.Instance.GetComponentsInChildren<UIToggle>())
		{
			uIToggle.enabled = true;
		}
		if (GameplayController.Instance.IsTimeTrial)
		{
			GameplayUI.Instance.RankingButton.isEnabled = false;
		}
	}
	/// <summary>
	/// Switches off every UIButtonMessage, UIButton and UIToggle under GameplayUI, except buttons
	/// on objects carrying a CyclistBox. It then enables the wheel's own action, help and close
	/// controls so they respond. UpdateActions narrows the action buttons again on the next frame
	/// the panel is visible.
	/// </summary>
	private void DisableHUDButtons()
	{
		foreach (UIButtonMessage uIButtonMessage in GameplayUI.Instance.GetComponentsInChildren<UIButtonMessage>())
		{
			uIButtonMessage.enabled = false;
		}
		foreach (UIButton uIButton in GameplayUI.Instance.GetComponentsInChildren<UIButton>())
		{
			uIButton.isEnabled = false;
			if (uIButton.gameObject.GetComponent<CyclistBox>() != null)
			{
				uIButton.isEnabled = true;
			}
		}
		foreach (UIToggle uIToggle in GameplayUI.Instance.GetComponentsInChildren<UIToggle>())
		{
			uIToggle.enabled = false;
		}
		this.SprintButton.isEnabled = true;
		this.TeamAttackButton.isEnabled = true;
		this.AttackButton.isEnabled = true;
		this.GelButton.isEnabled = true;
		this.WaterButton.isEnabled = true;
		this.SlowPaceButton.isEnabled = true;
		this.RideAlongButton.isEnabled = true;
		this.FastPaceButton.isEnabled = true;
		this.HelpButton.isEnabled = true;
		this.CloseButton1.enabled = true;
		this.CloseButton2.enabled = true;
		this.CloseButton3.enabled = true;
		this.CloseButton4.enabled = true;
	}
	public bool IsActionWheelShown()
	{
		return this.IsShown;
	}
}
