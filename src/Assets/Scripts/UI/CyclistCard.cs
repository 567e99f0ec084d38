/*
 * A UI card that shows one cyclist in one of four modes (team slot in multiplayer or singleplayer,
 * team-pick details, shop) and adapts its layout, sprites and buttons to that mode. SetCyclist is
 * the entry point: it stores the mode and data, sizes the card for the screen aspect, and fills
 * labels and sprites. It also decides from the game's player, team and tutorial state which
 * buttons and overlays appear. Update runs a pending delayed SetCyclist, spins the replace arrows
 * and toggles tutorial glows. Presses and clicks are forwarded to the owning TeamPanel, and
 * singleplayer cards also draw a ten-segment energy bar that grows as distribution animations
 * finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CyclistCard : MonoBehaviour
{
	public enum CyclistCardType
	{
		MULTIPLAYER = 0,
		SINGLEPLAYER = 1,
		TEAM_PICK_DETAILS = 2,
		SHOP = 3,
	}
	
	/// <summary>
	/// Runtime data of the shown cyclist; only the CyclistData overload of SetCyclist sets it, and
	/// the energy code reads it.
	/// </summary>
	public CyclistData CyclistData;
	public CyclistStaticData CyclistStaticData;
	/// <summary>
	/// Owning panel; clicks, energy distribution updates and the replaced-card and panel-type
	/// checks in SetCyclist all go through it, so it must be assigned before the card is used.
	/// </summary>
	public TeamPanel TeamPanel;
	
	public UILabel CyclistTypeLabel;
	public UILabel CyclistNameLabel;
	public UIInput CyclistNameInput;
	public UISprite CyclistNameChangeLineSprite;
	public UISprite CyclistNameChangePencilSprite;
	public UILabel CyclistValueLabel;
	public UISprite LeaderStarSprite;
	public UISprite Background;  
	public UISprite BackgroundWithSpaceForReplaceButton; 
	public UISprite FadeSprite;
	public UISprite Fade2Sprite;
	public UIButton ButtonComponent;
	public UISprite ReplaceButtonSprite;
	public UISprite FlagSprite;
	public UISprite FlagBackgroundSprite;
	public UISprite FlagGlowSprite;
	public UISprite JerseySprite;
	public UILabel AgeLabel;
	public UILabel AgeLabelDescription;
	public UILabel PowerValueLabel;
	public UILabel SpeedValueLabel;
	public UILabel HeartbeatValueLabel;
	public UILabel EnduranceValueLabel;
	public UILabel PowerValueLabelDescription;
	public UILabel SpeedValueLabelDescription;
	public UILabel HeartbeatValueLabelDescription;
	public UILabel EnduranceValueLabelDescription;
	public UISprite ParametersBackground;
	
	public GameObject AssignButton;
	public UISprite AssignButtonBackground;
	public UILabel AssignButtonLabel;

	public GameObject BuyButton;
	public UISprite BuyButtonBackground;
	public UISprite BuyButtonIcon;
	public UILabel BuyButtonCostLabel;
	
	public GameObject AlreadyAssignedInfoParent;
	
	public GameObject AlreadyReplacedInTheTourParentObject;
	public UISprite AlreadyReplacedInTheTourBackground;
	public UILabel AlreadyReplacedInTheTourLabel;
	public GameObject EnergyDistributionAnimationFadeParent;
	public UISprite EnergyDistributionAnimationFadeSprite;
	public Animation EnergyDistributionAnimationFadeAnimation;
	public Animation EnergyDistributionAnimationScaleAnimation;
	
	public UISprite TutorialGlow;
	public UISprite TutorialGlowShop;
	public GameObject BuyButtonGlow;
	public GameObject EnergyButtonGlow;
	
	public GameObject EnergyElementsParent;
	public UIImageButton AddEnergyButton;
	public UISprite AddEnergyButtonBackground;
	
	public UISprite EnergyBarFillPart1;
	public UISprite EnergyBarFillPart2;
	public UISprite EnergyBarFillPart3;
	public UISprite EnergyBarFillPart4;
	public UISprite EnergyBarFillPart5;
	public UISprite EnergyBarFillPart6;
	public UISprite EnergyBarFillPart7;
	public UISprite EnergyBarFillPart8;
	public UISprite EnergyBarFillPart9;
	public UISprite EnergyBarFillPart10;
	public UISprite EnergyDistributionBackground;
	public UISprite EnergyDistributionProgressBar;
	public UISprite EnergyDistributionProgressBarLight;
	public ImageButtonCustomAnimation EnergyButtonAnimation;
	
	/// <summary>
	/// Number of visible energy segments, 0 to 10; SetCyclist seeds it from energy in steps of 1000
	/// and each finished distribution animation adds one.
	/// </summary>
	private int filledEnergyPoints = 0;
	
	public Animation CardAnimationComponent;
	public Animation CardContainerAnimationComponent;
	
	public UISprite SeparatorLine;
	
	/// <summary>
	/// Current mode; every branch in Update, the arrow logic, energy handling and click routing
	/// reads it, so it is only meaningful after the first SetCyclist call.
	/// </summary>
	private CyclistCardType Type;
	
	/// <summary>
	/// Seconds left before a queued SetCyclist runs; -1 or any value at or below zero means nothing
	/// is pending.
	/// </summary>
	private float delayTime = -1;
	
	private CyclistCardType typeAfterDelay;
	private CyclistData cyclistDataAfterDelay;
	private bool isLeaderAfterDelay = false;
	
	/// <summary>
	/// Desired arrow state from game rules, compared with replacementArrowsAreSpinning so colour
	/// changes are applied only on a state change.
	/// </summary>
	private bool replacementArrowsShouldSpin = false;
	/// <summary>
	/// Starts true, so the first non-spinning check turns the arrows semi-transparent; OnEnable
	/// also forces the update.
	/// </summary>
	private bool replacementArrowsAreSpinning = true;
	
	void Start()
	{
		//don't know why but doing it this way helps to interpolate it better
		CardContainerAnimationComponent.wrapMode = WrapMode.ClampForever;
		
		// Tutorial glows and button glows pulse in a loop for as long as Update keeps them active.
		TutorialGlow.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		TutorialGlowShop.gameObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		
		BuyButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		EnergyButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.Loop;
	}
	
	void OnEnable()
	{
		// Forced so the arrow opacity matches the current rules at once, even if the tracked
		// spinning flag already agrees.
		UpdateCardReplaceArrows(true);
		
		// Card press animations scale this container; resetting it keeps a card that was disabled
		// mid-press from reappearing shrunken.
		CardContainerAnimationComponent.gameObject.transform.localScale = Vector3.one;
		
		if(Type == CyclistCardType.SINGLEPLAYER)
		{
			// Energy segments are reset to full scale on each enable so they start at normal size;
			// only singleplayer cards show the bar.
			EnergyBarFillPart1.transform.localScale = Vector3.one;
			EnergyBarFillPart2.transform.localScale = Vector3.one;
			EnergyBarFillPart3.transform.localScale = Vector3.one;
			EnergyBarFillPart4.transform.localScale = Vector3.one;
			EnergyBarFillPart5.transform.localScale = Vector3.one;
			EnergyBarFillPart6.transform.localScale = Vector3.one;
			EnergyBarFillPart7.transform.localScale = Vector3.one;
			EnergyBarFillPart8.transform.localScale = Vector3.one;
			EnergyBarFillPart9.transform.localScale = Vector3.one;
			EnergyBarFillPart10.transform.localScale = Vector3.one;
		}
	}
	
	void Update()
	{
		// The countdown only runs while positive, so SetCyclist fires exactly once, on the frame
		// the timer reaches zero or below.
		if(delayTime > 0)
		{
			delayTime -= Time.deltaTime;
			
			if(delayTime <= 0)
			{
				SetCyclist(typeAfterDelay, cyclistDataAfterDelay, isLeaderAfterDelay);
			}
		}
		
		UpdateCardReplaceArrows();
		
		if(Type == CyclistCardType.SHOP)
		{			
			// The buy glow shows only in the tutorial's buy step and only when the player has at
			// least this cyclist's cost in money.
			BuyButtonGlow.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER &&
				this.CyclistStaticData != null && this.CyclistStaticData.Cost <= Singleton<GameDataManager>.Instance.PlayerStateData.Money);
			// During the exchange tutorial step, only the shop card whose leader star is showing
			// glows.
			TutorialGlowShop.gameObject.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER &&
				LeaderStarSprite.gameObject.activeSelf);
		}
		else if(Type == CyclistCardType.SINGLEPLAYER)
		{
			// The energy button glows in its tutorial step until all ten segments are filled.
			EnergyButtonGlow.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.INTERACT_ENERGY_BUTTONS &&
				filledEnergyPoints < 10);
		}
	}
	
	private void UpdateCardReplaceArrows(bool forceUpdate = false)
	{
		// Singleplayer arrows spin when the rest day is enabled and replacements remain, or when
		// the tutorial asks the player to press the fifth rider.
		if(Type == CyclistCardType.SINGLEPLAYER)
		{
			replacementArrowsShouldSpin = ( Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled && Singleton<GameDataManager>.Instance.SingleplayerStateData.ReplacementsCounter > 0) || Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_PRESS_5TH_RIDER;
		}
		else if(Type == CyclistCardType.MULTIPLAYER)
		{
			replacementArrowsShouldSpin = !Singleton<GameDataManager>.Instance.PlayerStateData.CyclistReplacementsLockedBecauseOfOutgameTutorial;
		}
		else
		{
			// Shop and details cards never spin; clearing both flags means only a forced update
			// touches the colour below.
			replacementArrowsShouldSpin = false;
			replacementArrowsAreSpinning = false;
		}
		
		if(replacementArrowsShouldSpin)
		{
			// Colour is set only on a transition or a forced update, leaving the per-frame work to
			// the rotation alone.
			if(!replacementArrowsAreSpinning || forceUpdate)
			{
				replacementArrowsAreSpinning = true;
				ReplaceButtonSprite.color = new Color(1, 1, 1, 1);
			}
			// Rotates 180 degrees per second by decreasing the z angle, so a full turn takes two
			// seconds.
			ReplaceButtonSprite.transform.localEulerAngles -= new Vector3(0, 0, 180 * Time.deltaTime);
		}
		else if(replacementArrowsAreSpinning || forceUpdate)
		{
			replacementArrowsAreSpinning = false;
			// Half alpha signals that replacement is unavailable.
			ReplaceButtonSprite.color = new Color(1, 1, 1, 0.5f);
		}
	}
	
	public CyclistStaticData GetCyclist()
	{
		return CyclistStaticData;
	}
	
	/// <summary>
	/// With a positive delay the arguments are parked and Update applies them later; a second call
	/// before expiry overwrites the parked values and restarts the timer. Zero or negative applies
	/// immediately.
	/// </summary>
	public void SetCyclistWithDelay(CyclistCardType type, CyclistData cyclistData, bool isLeader = false, float _delayTime = 0)
	{
		if(_delayTime > 0)
		{
			typeAfterDelay = type;
			cyclistDataAfterDelay = cyclistData;
			isLeaderAfterDelay = isLeader;
			
			delayTime = _delayTime;
		}
		else
		{
			SetCyclist(type, cyclistData, isLeader);
		}
	}
	
	/// <summary>
	/// Stores the runtime data first so the later energy and tutorial code can read it, then
	/// delegates to the static-data overload.
	/// </summary>
	public void SetCyclist(CyclistCardType type, CyclistData cyclistData, bool isLeader = false, bool onlyForAnimation = false)
	{
		CyclistData = cyclistData;
		
		SetCyclist(type, CyclistData.StaticData, isLeader, onlyForAnimation);
	}
	
	public void SetCyclist(CyclistCardType type, CyclistStaticData cyclistStaticData, bool isLeader = false, bool onlyForAnimation = false)
	{
		Type = type;
		CyclistStaticData = cyclistStaticData;
		
		// Team cards scale with how much wider the screen is than 4:3, reduced by 1.18 and capped.
		// At 1920x1080: 1.778 / 1.3333 = 1.333, / 1.18 = 1.13; singleplayer clamps this to 1.03,
		// other modes keep 1.13 (cap 1.44). At 4:3 the result is about 0.85.
		if(Type != CyclistCardType.SHOP)
		{
			float widthInCinemaFormat = 1.3333f;
			float scale = (float)Screen.width / (float)Screen.height;
			scale = scale / widthInCinemaFormat;
			scale /= 1.18f;
			
			if(Type == CyclistCardType.SINGLEPLAYER)
			{
				if(scale > 1.03f)
				{
					scale = 1.03f;
				}
			}
			else
			{
				if(scale > 1.44f)
				{
					scale = 1.44f;
				}
			}
			
			gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			// Shop cards use one of two fixed scales: 1.18 when the aspect exceeds 1.5 (16:9 gives
			// 1.18), otherwise 1.1.
			float scale = ((float)Screen.width / (float)Screen.height) > 1.5f  ? 1.18f : 1.1f;
			gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}
		
		// With no static data the card's contents are left as they were; only highlighting runs
		// and, for shop cards, the card hides.
		if(CyclistStaticData != null)
		{
			// Display name comes from the player's name table keyed by cyclist id, not from the
			// static data, so renames made in NameChanged show here.
			CyclistNameLabel.text = Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[CyclistStaticData.CyclistId].ToUpper();
			
			// Only multiplayer cards keep the name editable; the others centre the label
			// horizontally and disable the input and its collider so taps don't open the editor.
			if(Type != CyclistCardType.MULTIPLAYER)
			{
				CyclistNameLabel.transform.localPosition = new Vector3(0, CyclistNameLabel.transform.localPosition.y, CyclistNameLabel.transform.localPosition.z);
				CyclistNameChangeLineSprite.gameObject.SetActive(false);
				CyclistNameChangePencilSprite.gameObject.SetActive(false);
				CyclistNameInput.enabled = false;
				CyclistNameInput.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			
			CyclistValueLabel.text = CyclistStaticData.CyclistOverallValue.ToString();
			
			CyclistTypeLabel.text = Helpers.GetLocalizedCyclistType(CyclistStaticData.Type);
			
			// The flag sprite is named by the numeric value of the nationality enum.
			FlagSprite.spriteName = ((int)CyclistStaticData.Nationality).ToString();
			
			LeaderStarSprite.gameObject.SetActive(isLeader);
			
			// Stats are shown multiplied by ten, so a StrengthParam of 7 displays as 70.
			PowerValueLabel.text = (CyclistStaticData.StrengthParam * 10).ToString();
			SpeedValueLabel.text = (CyclistStaticData.SpeedParam * 10).ToString();
			HeartbeatValueLabel.text = (CyclistStaticData.CardioParam * 10).ToString();
			EnduranceValueLabel.text = (CyclistStaticData.StaminaParam * 10).ToString();
			
			RefreshJersey();
			
			// Team cards show a jersey icon where shop and details cards show the age instead; the
			// age description follows the age label's visibility.
			JerseySprite.gameObject.SetActive(Type != CyclistCardType.SHOP && Type != CyclistCardType.TEAM_PICK_DETAILS);
			AgeLabel.gameObject.SetActive(Type == CyclistCardType.SHOP || Type == CyclistCardType.TEAM_PICK_DETAILS);
			AgeLabelDescription.gameObject.SetActive(AgeLabel.gameObject.activeSelf);
			AgeLabel.text = CyclistStaticData.Age.ToString();
			
			LeagueCategory leagueLevel = CyclistStaticData.LeagueLevel;
			
			// Both backgrounds are hidden first so exactly one ends up active for the chosen mode.
			Background.gameObject.SetActive(false);
			BackgroundWithSpaceForReplaceButton.gameObject.SetActive(false);
			
			if(Type == CyclistCardType.MULTIPLAYER || Type == CyclistCardType.SINGLEPLAYER)
			{
				BackgroundWithSpaceForReplaceButton.gameObject.SetActive(true);
				
				// Any league other than gold or silver falls through to the bronze sprites; the
				// fade and tutorial glow sprite names are built from the background name plus a
				// "_fade" suffix.
				BackgroundWithSpaceForReplaceButton.spriteName = leagueLevel == LeagueCategory.GOLD ? "gold_team_bg" : (leagueLevel == LeagueCategory.SILVER ? "silver_team_bg" : "bronze_team_bg");
				EnergyDistributionAnimationFadeSprite.spriteName = BackgroundWithSpaceForReplaceButton.spriteName + "_fade";
				TutorialGlow.spriteName = BackgroundWithSpaceForReplaceButton.spriteName + "_fade";
				CyclistNameChangeLineSprite.spriteName = leagueLevel == LeagueCategory.GOLD ? "card_edit_stroke_gold" : (leagueLevel == LeagueCategory.SILVER ? "card_edit_stroke_silverpng" : "card_edit_stroke_bronze");
				
				ReplaceButtonSprite.gameObject.SetActive(true);
			}
			else
			{
				Background.gameObject.SetActive(true);
				
				// Shop and details cards use the jersey backgrounds and hide the replace arrows.
				Background.spriteName = leagueLevel == LeagueCategory.GOLD ? "gold_jersey_bg" : (leagueLevel == LeagueCategory.SILVER ? "silver_jersey_bg" : "bronze_jersey_bg");
				FadeSprite.spriteName = Fade2Sprite.spriteName = Background.spriteName + "_fade";
				
				TutorialGlowShop.spriteName = Background.spriteName + "_fade";
				
				ReplaceButtonSprite.gameObject.SetActive(false);
			}
			
			ParametersBackground.spriteName = leagueLevel == LeagueCategory.GOLD ? "rating_gold_bg" : (leagueLevel == LeagueCategory.SILVER ? "rating_silver_bg" : "rating_bronze_bg");
			
			FlagBackgroundSprite.spriteName = leagueLevel == LeagueCategory.GOLD  ? "cyclist_card_flag bg_gold" : (leagueLevel == LeagueCategory.SILVER ? "cyclist_card_flag bg_silver" : "cyclist_card_flag bg_bronze");
			
			EnergyDistributionAnimationFadeParent.SetActive(Type == CyclistCardType.SINGLEPLAYER);
			// Energy is converted to whole segments by truncation, e.g. 7500 gives 7; when no
			// runtime data was given the previous count is kept.
			if(CyclistData != null)
			{
				filledEnergyPoints = (int)(CyclistData.Energy/1000);
			}
			// The energy controls also stay hidden until the rest-day tutorial feature is
			// finished.
			EnergyElementsParent.SetActive(Type == CyclistCardType.SINGLEPLAYER && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished);
			UpdateEnergy();
			
			bool isCyclistBought = Singleton<GameDataManager>.Instance.PlayerStateData.BoughtCyclistsIds.Contains(CyclistStaticData.CyclistId);
			
			//already assigned check
			bool isCyclistAlreadyInPlayerTeam = ((TeamPanel.Type == TeamPanel.TeamPanelType.SINGLEPLAYER && 
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists.Find((CyclistData c) => {return c.StaticData.CyclistId == cyclistStaticData.CyclistId;}) != null)
				|| (TeamPanel.Type == TeamPanel.TeamPanelType.MULTIPLAYER && 
				Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists.Find((CyclistData c) => {return c.StaticData.CyclistId == cyclistStaticData.CyclistId;}) != null));
			// The team check searches the team matching the owning panel's type by cyclist id, and
			// only counts for shop cards.
			isCyclistAlreadyInPlayerTeam = isCyclistAlreadyInPlayerTeam && Type == CyclistCardType.SHOP;
			
			//is this cyclist being replaced at this time?
			bool isCyclistBeingReplaced = isCyclistAlreadyInPlayerTeam && TeamPanel.CyclistBeingReplaced.CyclistStaticData != null && TeamPanel.CyclistBeingReplaced.CyclistStaticData != cyclistStaticData; 
			// onlyForAnimation suppresses the assigned and already-replaced overlays.
			AlreadyAssignedInfoParent.SetActive(isCyclistAlreadyInPlayerTeam && !isCyclistBeingReplaced && !onlyForAnimation);
			
			BuyButton.SetActive(Type == CyclistCardType.SHOP && !isCyclistBought);
			// Cost is grouped with spaces every three digits, e.g. 1250000 becomes "1 250 000".
			BuyButtonCostLabel.text = CyclistStaticData.Cost.ToString("### ### ###");
			// Clicks are allowed except on details cards, on team members not being replaced, and
			// on singleplayer cards when a non-customizable team is selected. Both the behaviour's
			// enabled flag and the button's isEnabled take this value.
			ButtonComponent.enabled = ButtonComponent.isEnabled = Type != CyclistCardType.TEAM_PICK_DETAILS && (!isCyclistAlreadyInPlayerTeam || isCyclistBeingReplaced) && !(Type == CyclistCardType.SINGLEPLAYER && !Singleton<GameDataManager>.Instance.SingleplayerStateData.IsCustomizableTeamSelected);
			// Must follow the previous line because it reads ButtonComponent.enabled; the assign
			// button needs the cyclist bought and clickable.
			AssignButton.SetActive(Type == CyclistCardType.SHOP && (!isCyclistAlreadyInPlayerTeam || isCyclistBeingReplaced) && isCyclistBought && ButtonComponent.enabled);
			AssignButtonLabel.text = Localization.Localize(isCyclistBeingReplaced ? "ID_CYCLIST_CARD_EXCHANGE_BUTTON_LABEL" : "ID_FLAG_CARD_BUTTON_LABEL");
			
			// Marks cyclists already replaced during the tour, but only when a team overview panel
			// exists.
			AlreadyReplacedInTheTourParentObject.SetActive(TeamOverviewPanel.Instance != null
				&& Singleton<GameDataManager>.Instance.SingleplayerStateData.ReplacedCyclistsIds.Contains(CyclistStaticData.CyclistId) && !onlyForAnimation);
		}
		
		// Restores normal colours on every refresh, which undoes any help-screen or dimmed state.
		Highlight();
		
		CardContainerAnimationComponent.gameObject.transform.localScale = Vector3.one;
		
		if(Type == CyclistCardType.SHOP)
		{
			// Shop slots without a cyclist disappear entirely.
			gameObject.SetActive(CyclistStaticData != null);
		}
	}
	
	public void RefreshJersey()
	{
		// Team cards show the player's own jersey; shop and details cards use the cyclist's team
		// jersey, so those need TeamStaticData set.
		JerseyStaticData jerseyStaticData = (Type == CyclistCardType.SINGLEPLAYER || Type == CyclistCardType.MULTIPLAYER) ? Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamJersey :
			CyclistStaticData.TeamStaticData.JerseyStaticData;
		
		JerseySprite.spriteName = "team_icon_" + jerseyStaticData.JerseyDataId.ToString();
	}
	
	public void NameChanged()
	{
		// Reads the label the input writes into; a blank result reverts to the stored name, so
		// names can never be saved as empty.
		string newName = CyclistNameLabel.text.Trim();
		
		if(newName.Equals(string.Empty) || newName.Equals(" "))
		{
			newName = Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[CyclistStaticData.CyclistId];
		}
		
		CyclistNameInput.value = newName;
		CyclistNameLabel.text = newName;
		
		// The name table is written and persisted at once, so the name survives a restart and
		// SetCyclist shows it later.
		Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[CyclistStaticData.CyclistId] = newName;
		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
	}
	
	public void OnPress(bool isPressed)
	{
		// Input is ignored while any energy distribution animation runs or while the tutorial
		// locks replacements; CardClicked applies the same guards.
		if(TeamPanel.EnergyDistributionAnimationsRunning > 0)
			return;
		
		if(Singleton<GameDataManager>.Instance.PlayerStateData.CyclistReplacementsLockedBecauseOfOutgameTutorial)
		{
			return;
		}
		
		// Press feedback plays only on cards that CardClicked would act on; shop cards with an
		// assigned or already-replaced overlay stay still.
		if(Type == CyclistCardType.SINGLEPLAYER || Type == CyclistCardType.MULTIPLAYER || (Type == CyclistCardType.SHOP && !AlreadyAssignedInfoParent.activeSelf && !AlreadyReplacedInTheTourParentObject.activeSelf))
		{
			// Stopping first lets a release interrupt a press animation still in progress.
			CardContainerAnimationComponent.Stop();
			
			if(isPressed)
			{
				CardContainerAnimationComponent.Play("CardPressed");
			}
			else
			{
				CardContainerAnimationComponent.Play("CardReleased");
			}
		}
	}
	
	public void CardClicked()
	{
		if(TeamPanel.EnergyDistributionAnimationsRunning > 0)
			return;
		
		if(Singleton<GameDataManager>.Instance.PlayerStateData.CyclistReplacementsLockedBecauseOfOutgameTutorial)
		{
			return;
		}
		
		// During the exchange-with-leader tutorial step, only the shop card showing the leader
		// star reacts.
		if(Type == CyclistCardType.SHOP && MenuController.Instance != null && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER && !LeaderStarSprite.gameObject.activeSelf)
		{
			return;
		}
		
		if(Type == CyclistCardType.SINGLEPLAYER || Type == CyclistCardType.MULTIPLAYER)
		{
			// Team cards start a replacement; eligible shop cards complete it by supplying the new
			// cyclist.
			TeamPanel.ReplaceButtonClicked(this);
		}
		else if(Type == CyclistCardType.SHOP && !AlreadyAssignedInfoParent.activeSelf && !AlreadyReplacedInTheTourParentObject.activeSelf)
		{
			TeamPanel.ReplacedCyclistCardClicked(this);
		}
	}
	
	public void FadeOut()
	{
		// Alpha is reset to full before the card's own animation plays, so the fade always starts
		// from a visible card.
		GetComponent<UIWidget>().alpha = 1;
		CardAnimationComponent.Stop();
		CardAnimationComponent.Play();		
	}
	
	public void PlayShowUpAnim(bool withoutWaitingForFadeOut = false)
	{
		CardContainerAnimationComponent.Stop();
		
		// Exchange show-ups skip the fade wait; otherwise gold cyclists get their own show-up
		// clip.
		if(withoutWaitingForFadeOut)
		{
			CardContainerAnimationComponent.Play("CyclistExchangeShowUp");
		}
		else
		{
			if(CyclistStaticData.LeagueLevel == LeagueCategory.GOLD)
			{
				CardContainerAnimationComponent.Play("CyclistReplaceForGoldShowUp");
			}
			else
			{
				CardContainerAnimationComponent.Play("CyclistReplaceShowUp");
			}
		}
	}
	
	public void EnergyDistributionAnimationFinishedCallback()
	{
		// Each finished distribution animation adds one segment and then plays the pop animation
		// of just that segment; going from 3 to 4 plays part 4, and counts above 10 play none.
		filledEnergyPoints++;
		UpdateEnergy();
		
		if(filledEnergyPoints == 1)
		{
			EnergyBarFillPart1.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 2)
		{
			EnergyBarFillPart2.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 3)
		{
			EnergyBarFillPart3.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 4)
		{
			EnergyBarFillPart4.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 5)
		{
			EnergyBarFillPart5.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 6)
		{
			EnergyBarFillPart6.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 7)
		{
			EnergyBarFillPart7.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 8)
		{
			EnergyBarFillPart8.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 9)
		{
			EnergyBarFillPart9.gameObject.GetComponent<Animation>().Play();
		}
		
		if(filledEnergyPoints == 10)
		{
			EnergyBarFillPart10.gameObject.GetComponent<Animation>().Play();
		}
		
		// Both card-wide pulses are restarted so overlapping callbacks replay them from the start.
		EnergyDistributionAnimationFadeAnimation.Stop();
		EnergyDistributionAnimationFadeAnimation.Play();
		EnergyDistributionAnimationScaleAnimation.Stop();
		EnergyDistributionAnimationScaleAnimation.Play("CyclistCardEnergyDistributionAnimationScale");
	}
	
	public void UpdateEnergy()
	{
		// Segments are shown as a prefix of the count: with 4, parts 1 to 4 are on and 5 to 10
		// off. The panel is then asked to recompute its distribution.
		if(Type == CyclistCardType.SINGLEPLAYER)
		{
			EnergyBarFillPart1.gameObject.SetActive(filledEnergyPoints >= 1);
			EnergyBarFillPart2.gameObject.SetActive(filledEnergyPoints >= 2);
			EnergyBarFillPart3.gameObject.SetActive(filledEnergyPoints >= 3);
			EnergyBarFillPart4.gameObject.SetActive(filledEnergyPoints >= 4);
			EnergyBarFillPart5.gameObject.SetActive(filledEnergyPoints >= 5);
			EnergyBarFillPart6.gameObject.SetActive(filledEnergyPoints >= 6);
			EnergyBarFillPart7.gameObject.SetActive(filledEnergyPoints >= 7);
			EnergyBarFillPart8.gameObject.SetActive(filledEnergyPoints >= 8);
			EnergyBarFillPart9.gameObject.SetActive(filledEnergyPoints >= 9);
			EnergyBarFillPart10.gameObject.SetActive(filledEnergyPoints >= 10);
			
			UpdateAddEnergyButton();
			
			TeamPanel.UpdateEnergyDistribution();
		}
	}
	
	public void UpdateAddEnergyButton()
	{
		if(Type == CyclistCardType.SINGLEPLAYER)
		{
			float energy = CyclistData != null ? CyclistData.Energy : 0;
			int playerEnergyPointsAvailable = Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable;
			
			// Adding is possible only below 10000 energy and while the player has points left;
			// with no runtime data energy counts as 0.
			AddEnergyButton.isEnabled = energy < 10000 && playerEnergyPointsAvailable > 0;
		}
	}
	
	public void OnEnergyAddClick()
	{
		if(Type == CyclistCardType.SINGLEPLAYER)
		{
			Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
			
			// AddEnergyForCyclist receives the pool and returns what remains, which becomes the
			// new pool; the state is saved afterwards.
			Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable = GameDataManager.AddEnergyForCyclist(CyclistData, Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable, TeamPanel, true);
			TeamPanel.SetProgressBars(false);
			UpdateEnergy();
			Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();
			
			// The analytics event is sent only the first time, tracked by the helper's flag.
			if(!Singleton<FlurryDataHelper>.Instance.AddedEnergyToCyclist)
			{
				Dictionary<string, string> flurryParams = new Dictionary<string, string>();
				flurryParams.Add("add_option", "manual");
				FlurryPluginManager.LogEvent("energy_added", flurryParams);
				
				Singleton<FlurryDataHelper>.Instance.AddedEnergyToCyclist = true;
			}
			
			// An empty pool triggers the stage button animation; this reads
			// TeamOverviewPanel.Instance directly.
			if(Singleton<GameDataManager>.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0)
			{
				TeamOverviewPanel.Instance.StageButtonAnim.Play();
			}
			
			EnergyButtonAnimation.Play();
		}
	}
	
	public void Glow(bool glow = true)
	{
		TutorialGlow.gameObject.SetActive(glow);
	}
	
	public void Highlight(bool onlySpecialityParts = false)
	{
		HighlightSpecialityElements(onlySpecialityParts);
		
		// With onlySpecialityParts only the type label, value label and leader star are touched,
		// and the type label turns white instead of black.
		if(!onlySpecialityParts)
		{
			CyclistNameLabel.color = Color.black;
			CyclistNameChangeLineSprite.color = Color.white;
			CyclistNameChangePencilSprite.color = Color.white;
			CyclistNameLabel.effectColor = new Color(1, 1, 1, 0.64f);
			
			Background.color = Color.white;
			BackgroundWithSpaceForReplaceButton.color = Color.white;
			JerseySprite.color = Color.white;
			AgeLabel.color = AgeLabelDescription.color = Color.black;
			AgeLabel.effectColor = AgeLabelDescription.effectColor = new Color(0.612f, 0.612f, 0.612f);
			FlagSprite.color = Color.white;
			FlagBackgroundSprite.color = Color.white;
			FlagGlowSprite.color = Color.white;
			
			HighlightParamsElements();
			HighlightEnergyElements();
			
			ReplaceButtonSprite.color = Color.white;
			AssignButtonBackground.color = Color.white;
			SeparatorLine.color = new Color(0, 0, 0, 0.41f);
			
			BuyButtonBackground.color = Color.white;
			BuyButtonIcon.color = Color.white;
			BuyButtonCostLabel.color = Color.white;
			BuyButtonCostLabel.effectColor = Color.black;
			
			AlreadyReplacedInTheTourBackground.color = new Color(0, 0, 0, 0.69f);
			AlreadyReplacedInTheTourLabel.color = new Color(248/255f, 22/255f, 22/255f);
			AlreadyReplacedInTheTourLabel.effectColor = Color.black;
			
			// Fully transparent green, so the energy fade overlay is invisible until its animation
			// raises the alpha.
			EnergyDistributionAnimationFadeSprite.color = new Color(0, 1, 0, 0);
		}
	}
	
	public void HighlightEnergyElements()
	{
		EnergyBarFillPart1.color = Color.white;
		EnergyBarFillPart2.color = Color.white;
		EnergyBarFillPart3.color = Color.white;
		EnergyBarFillPart4.color = Color.white;
		EnergyBarFillPart5.color = Color.white;
		EnergyBarFillPart6.color = Color.white;
		EnergyBarFillPart7.color = Color.white;
		EnergyBarFillPart8.color = Color.white;
		EnergyBarFillPart9.color = Color.white;
		EnergyBarFillPart10.color = Color.white;
		EnergyDistributionBackground.color = Color.white;
		EnergyDistributionProgressBar.color = Color.white;
		EnergyDistributionProgressBarLight.color = Color.white;
		AddEnergyButtonBackground.color = Color.white;
	}
	
	public void HighlightForHelpScreen(bool forceAssignButton)
	{
		// Starts from normal colours, then forces the buy or assign button and a fixed cost label
		// while hiding both overlays, whatever the real state is.
		Highlight();
		AlreadyAssignedInfoParent.SetActive(false);
		BuyButton.SetActive(!forceAssignButton);
		BuyButtonCostLabel.text = "400 000";
		AssignButton.SetActive(forceAssignButton);
		AssignButtonLabel.text = Localization.Localize("ID_FLAG_CARD_BUTTON_LABEL");
		AlreadyReplacedInTheTourParentObject.SetActive(false);
	}
	
	void HighlightSpecialityElements(bool onlySpecialityParts)
	{
		// The type label is white for the speciality-only highlight and black for the full one.
		CyclistTypeLabel.color = onlySpecialityParts ? Color.white : Color.black;
		CyclistTypeLabel.effectColor = new Color(0.45f, 0.45f, 0.45f, 1);
		
		CyclistValueLabel.color = Color.white;
		CyclistValueLabel.effectColor = new Color(0, 0, 0, 0.76f);
		
		LeaderStarSprite.color = Color.white;
	}
	
	public void HighlightParamsElements()
	{
		ParametersBackground.color = Color.white;
		PowerValueLabel.color = PowerValueLabelDescription.color = Color.white;
		PowerValueLabel.effectColor = PowerValueLabelDescription.effectColor = new Color(0, 0, 0, 0.5f);
		SpeedValueLabel.color = SpeedValueLabelDescription.color = Color.white;
		SpeedValueLabel.effectColor = SpeedValueLabelDescription.effectColor = new Color(0, 0, 0, 0.5f);
		HeartbeatValueLabel.color = HeartbeatValueLabelDescription.color = Color.white;
		HeartbeatValueLabel.effectColor = HeartbeatValueLabelDescription.effectColor = new Color(0, 0, 0, 0.5f);
		EnduranceValueLabel.color = EnduranceValueLabelDescription.color = Color.white;
		EnduranceValueLabel.effectColor = EnduranceValueLabelDescription.effectColor = new Color(0, 0, 0, 0.5f);
	}
	
	public void UnhiglightForHelpScreen()
	{
		// Rebuilding with the current mode, data and leader state undoes the forced help-screen
		// buttons and texts.
		SetCyclist(Type, CyclistStaticData, LeaderStarSprite.gameObject.activeSelf);
	}
}
