/*
 * Drives the team screen in three modes (multiplayer, singleplayer and team details). It builds
 * five cyclist cards plus one spare card used only for replacement animations, fills them from a
 * TeamData, and draws four averaged stat bars and an overall rating bar. Init must run before the
 * panel is useful: it stores the mode and team, creates the cards if Start has not yet done so,
 * and then shows or hides each edit control for that mode. Every frame, Update copies the energy
 * and replacement counters from GameDataManager into labels, lays the cards out while a counter
 * allows, and in singleplayer eases the bar values toward their targets. The shop, jersey and flag
 * popups call back into the public action methods, which change team or player state, refresh the
 * cards and save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TeamPanel : MonoBehaviour
{
	#region Inspector Properties

	public GameObject CyclistCardPrefab;
	public GameObject JerseyCardPrefab;
	public GameObject FlagCardPrefab;
	public GameObject LightPointPrefab;

	public GameObject HelpButton;

	public CyclistShopPopup CyclistShopPopup;
	public CyclistCard CyclistBeingReplaced;

	public JerseyShopPopup JerseyShopPopup;
	public FlagPickPopup FlagPickPopup;

	public UILabel ScreenTitleLabel;

	//BOTTOM PORTION
	public GameObject TeamSpecsParent;
	public UISprite TeamJerseySprite;
	public UIButton TeamJerseyButton;
	public UISprite TeamJerseyEditIcon;

	public UILabel TeamNameLabel;
	public UIInput TeamNameInputComponent;
	public BoxCollider TeamNameBoxCollider;
	public UISprite TeamNameEditIcon;

	public UISprite TeamCountryFlagSprite;
	public UILabel TeamCountryLabel;
	public UIButton TeamCountryButton;
	public UISprite TeamCountryEditIcon;

	public UILabel TourCyclistReplaceCountLabel;
	public UILabel TourCyclistReplaceDescriptionLabel;
	public UISprite TourCyclistReplaceLock;

	public UISprite[] OverallTeamRatingProgressBarElements;
	public UILabel OverallTeamRatingLabel;

	public TeamPanelProgressBar EnduranceBar;
	public TeamPanelProgressBar HeartRateBar;
	public TeamPanelProgressBar PowerBar;
	public TeamPanelProgressBar SpeedBar;
	
	public UILabel EnergyPointsLabel;
	public GameObject EnergyPointsObject;
	
	public UIImageButton AutoAssignButton;
	public ImageButtonCustomAnimation AutoAssignButtonAnimation;
	public UILabel AutoAssignButtonLabel;

	public UISprite EnergyFirstLine;

	#endregion // Inspector Properties

	#region Properties

	/// <summary>
	/// Set only by Init, and read by nearly every method to choose card type, visible controls, bar
	/// animation and which state object gets saved.
	/// </summary>
	public TeamPanelType Type { get; private set; }

	private TeamData _currentTeam;
	public TeamData CurrentTeam
	{
		get { return _currentTeam; }
	}

	/// <summary>
	/// TEAM_PICK_DETAILS shows a team read-only: Init disables the name input, jersey and country
	/// buttons and all edit icons for it, just as for singleplayer, but keeps the jersey and
	/// country buttons visible.
	/// </summary>
	public enum TeamPanelType { MULTIPLAYER, SINGLEPLAYER, TEAM_PICK_DETAILS };

	#endregion // Properties

	#region Fields
	
	public GameObject CyclistsCardsParent;
	/// <summary>
	/// Holds exactly the five visible card slots, filled in Start; the card at index 0 is treated
	/// as the leader slot by PopulateList and the replacement code.
	/// </summary>
	private List<CyclistCard> cyclistCards;
	
	/// <summary>
	/// Sixth card, never in cyclistCards, so layout, highlighting and energy updates skip it;
	/// ReplaceCyclistsInTeam places it over the replaced slot to fade out the old rider.
	/// </summary>
	private CyclistCard cyclistCardForAnimations;

	/// <summary>
	/// Starts at -1 so the first Update always writes the label, even when the energy count is 0.
	/// </summary>
	private int energyPointsLabelValue = -1;
	
	/// <summary>
	/// Same -1 sentinel as the energy label, forcing the first replacements counter write.
	/// </summary>
	private int replacementsLabelValue = -1;
	
	public UIWidget Container;
	
	/// <summary>
	/// Number of frames left in which Update repositions the cards; it starts at 2 and each
	/// PopulateList adds one more frame.
	/// </summary>
	private int forceUpdateCardsRepositioning = 2;

	/// <summary>
	/// Counts light animations between their start and end callbacks; public so other code can tell
	/// whether any are still flying.
	/// </summary>
	public int EnergyDistributionAnimationsRunning;
	
	/// <summary>
	/// Team averages of the raw static parameters, with no energy effect applied; they act as the
	/// full-length reference for each bar.
	/// </summary>
	private float defaultCardio;
	private float defaultSpeed;
	private float defaultStamina;
	private float defaultStrength;
	/// <summary>
	/// Targets for the singleplayer bar animation, averaged from energy-influenced parameters.
	/// </summary>
	private float avarageStamina;
	private float avarageSpeed;
	private float avarageCardio;
	private float avarageStrength;
	private float averageEnergy;
	/// <summary>
	/// Values the bars actually draw; in singleplayer Update moves them toward the avarage targets,
	/// in other modes they equal the defaults.
	/// </summary>
	private float currentAvarageStamina;
	private float currentAvarageSpeed;
	private float currentAvarageCardio;
	private float currentAvarageStrength;

	/// <summary>
	/// Energy count shown in the label; raised to the saved available count in Update and lowered
	/// by one as each light animation starts.
	/// </summary>
	private int energyPointsLeft;
	
	private bool initialized;
	/// <summary>
	/// Set by ShowCards(false) only before the cards exist, so that Start creates them hidden.
	/// </summary>
	private bool tutorialHidingEnabled;

	#endregion // Fields

	#region Unity Methods

	/// <summary>
	/// Guarded by initialized because Init can call this before Unity does; without the guard a
	/// second call would create another six cards.
	/// </summary>
	private void Start ()
	{
		if(initialized == false)
		{
			cyclistCards = new List<CyclistCard>();

			//we add +1 card for animations scene
			for (int i = 0; i < 6; i++)
			{
				// Six cards are created: indices 0 to 4 become the team slots, index 5 becomes the
				// animation card. All start inactive until PopulateList or ShowCards turns them
				// on.
				GameObject newCyclistCard = Instantiate(CyclistCardPrefab) as GameObject;
				newCyclistCard.transform.parent = CyclistsCardsParent.transform;
				newCyclistCard.transform.localScale = Vector3.one;
				newCyclistCard.transform.localPosition = Vector3.zero;
				newCyclistCard.SetActive(false);

				CyclistCard cyclistCardComponent = newCyclistCard.GetComponent<CyclistCard>();
				cyclistCardComponent.TeamPanel = this;

				if (i < 5)
				{
					cyclistCards.Add(cyclistCardComponent);
				}
				else
				{
					//card for animation
					cyclistCardForAnimations = cyclistCardComponent;
					cyclistCardForAnimations.gameObject.SetActive(false);				
				}

				//if tutorial hiding is enabled, then hide all cards - we will show them later when we need them.
				if (tutorialHidingEnabled == true)
				{
					cyclistCardComponent.gameObject.SetActive(false);
				}
			}

			initialized = true;
		}
	}
	
	/// <summary>
	/// When a team is already set, the bars jump straight to their targets instead of animating,
	/// and the local energy count is reset from the saved state.
	/// </summary>
	private void OnEnable()
	{
		if (CurrentTeam != null)
		{
			SetProgressBars(true);
			energyPointsLeft = GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable;
		}

		if (cyclistCardForAnimations != null)
		{
			//card for animation is set to false - it will be activated only on animations
			cyclistCardForAnimations.gameObject.SetActive(false);
		}

		// The energy area appears only in singleplayer after the rest-day tutorial feature is
		// finished; Init shows it for singleplayer without that check.
		EnergyPointsObject.SetActive(Type == TeamPanelType.SINGLEPLAYER && GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished);
		
		//adjust scale of bottom and top panel elements
		float standardScreenRatio = 1.3333f;
		// Ratio of 4:3 to the current aspect. For 1920x1080: 1.3333 / 1.7778 = 0.75, so the energy
		// line anchor becomes 112 and the bottom elements scale by 1 / 0.75, about 1.33.
		float currentScreenRatio = standardScreenRatio / ((float)Screen.width / (float)Screen.height);
		EnergyFirstLine.topAnchor.absolute = (int)(150f * currentScreenRatio);
		float topBottomScale = 1.0f / currentScreenRatio;
		TeamSpecsParent.transform.localScale = new Vector3(topBottomScale, topBottomScale, topBottomScale);
		TourCyclistReplaceCountLabel.transform.localScale = new Vector3(topBottomScale, topBottomScale, topBottomScale);
		// The description text and the lock icon both follow RestDayEnabled, so replacements are
		// shown as available only on a rest day.
		TourCyclistReplaceDescriptionLabel.text = Localization.Localize(GameDataManager.Instance.SingleplayerStateData.RestDayEnabled ? "ID_TEAM_TOUR_REPLACEMENTS_COUNTER_AVAILABLE_NOW" : "ID_TEAM_TOUR_REPLACEMENTS_COUNTER");
		TourCyclistReplaceLock.gameObject.SetActive(!GameDataManager.Instance.SingleplayerStateData.RestDayEnabled);
	}
	
	private void Update()
	{
		//labels update
		if (energyPointsLabelValue != energyPointsLeft)
		{		
			// The local count is only ever raised here, never lowered, so decrements from running
			// animations stay visible until the saved count moves above them.
			if (energyPointsLeft < GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable)
			{
				energyPointsLeft = GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable;
			}				
			
			energyPointsLabelValue = energyPointsLeft;
			EnergyPointsLabel.text = energyPointsLabelValue.ToString();
		}			
		
		if (replacementsLabelValue != GameDataManager.Instance.SingleplayerStateData.ReplacementsCounter)
		{
			replacementsLabelValue = GameDataManager.Instance.SingleplayerStateData.ReplacementsCounter;
			TourCyclistReplaceCountLabel.text = replacementsLabelValue.ToString();
		}		
		
		//buttons logic		
		HelpButton.SetActive(!CyclistShopPopup.gameObject.activeSelf && !JerseyShopPopup.gameObject.activeSelf && !FlagPickPopup.gameObject.activeSelf);
		
		//cyclist cards repositioning - if needed
		if (forceUpdateCardsRepositioning > 0)
		{
			// Cards are spaced at a fifth of the container width and centred on slot 2. With width
			// 1000 the step is 200, giving x = -400, -200, 0, 200, 400 at y = -147.
			float containerWidth = Container.localSize.x;
			float positionDelta = containerWidth / 5f;			
		
			for (int i = 0; i < cyclistCards.Count; i++)
		 	{
		 		cyclistCards[i].transform.localPosition = new Vector3((positionDelta * (float)i) - positionDelta * 2f, -147f, 0f);
		 	}		
			
			forceUpdateCardsRepositioning--;
		}
		
		//smooth animation of bar changes in single player version
		if (Type == TeamPanelType.SINGLEPLAYER)
		{
			// Each frame a value closes the fraction Time.deltaTime of its remaining gap, so at 60
			// fps about 1.7% of the distance. This repeats while any of the four differs from its
			// target by more than 0.01.
			float smoothingSpeed = 0.01f;
		 	if (Mathf.Abs(currentAvarageStamina - avarageStamina) > smoothingSpeed ||
		 		Mathf.Abs(currentAvarageSpeed - avarageSpeed) > smoothingSpeed ||
		 		Mathf.Abs(currentAvarageCardio - avarageCardio) > smoothingSpeed ||
		 		Mathf.Abs(currentAvarageStrength - avarageStrength) > smoothingSpeed)
		 	{		 				 		
		 		currentAvarageStamina += (avarageStamina - currentAvarageStamina) * Time.deltaTime;
		 		currentAvarageSpeed += (avarageSpeed - currentAvarageSpeed) * Time.deltaTime;				
		 		currentAvarageCardio += (avarageCardio - currentAvarageCardio) * Time.deltaTime;
				currentAvarageStrength += (avarageStrength - currentAvarageStrength) * Time.deltaTime;

		 		// All four snap to their targets once each is at most 0.01 below its target or
		 		// anywhere above it, which ends the easing loop on the next frame.
		 		if (currentAvarageStamina + smoothingSpeed >= avarageStamina &&
		 			currentAvarageSpeed + smoothingSpeed >= avarageSpeed &&
		 			currentAvarageCardio + smoothingSpeed >= avarageCardio &&
		 			currentAvarageStrength + smoothingSpeed >= avarageStrength)
				{
		 			currentAvarageStamina = avarageStamina;		 					 		
		 			currentAvarageSpeed = avarageSpeed;
		 			currentAvarageCardio = avarageCardio;
		 			currentAvarageStrength = avarageStrength;
		 		}
					 		
		 		//bars redraw
		 		SetProgressBars(false);						 		
		 	}	 	
		}
	}

	#endregion // Unity Methods

	#region Public Methods

	/// <summary>
	/// Entry point for showing a team; it must be called before any method that reads CurrentTeam,
	/// cyclistCards or Type.
	/// </summary>
	public void Init(TeamPanelType type, TeamData teamData)
	{
		Type = type;
		_currentTeam = teamData;
		if(initialized == false)
		{
			// Unity's Start may not have run yet if the panel is still inactive, so the cards are
			// created here first; PopulateList needs them.
			Start();
		}
		PopulateList();
		SetProgressBars();

		EnergyPointsObject.SetActive(Type == TeamPanelType.SINGLEPLAYER);

		// Singleplayer hides the name input, jersey button and country button. TEAM_PICK_DETAILS
		// keeps the buttons visible but disabled, and only multiplayer enables them and shows edit
		// icons.
		TeamNameInputComponent.gameObject.SetActive(!(Type == TeamPanelType.SINGLEPLAYER));
		TeamJerseyButton.gameObject.SetActive(Type != TeamPanelType.SINGLEPLAYER);
		TeamJerseyEditIcon.gameObject.SetActive(Type == TeamPanelType.MULTIPLAYER);
		TeamCountryButton.gameObject.SetActive(!(Type == TeamPanelType.SINGLEPLAYER));

		TeamNameInputComponent.enabled = TeamNameBoxCollider.enabled = (Type == TeamPanelType.MULTIPLAYER);
		TeamNameEditIcon.gameObject.SetActive(Type == TeamPanelType.MULTIPLAYER);
		TeamJerseyButton.enabled = TeamJerseyButton.isEnabled = (Type == TeamPanelType.MULTIPLAYER);
		TeamCountryButton.enabled = TeamCountryButton.isEnabled = (Type == TeamPanelType.MULTIPLAYER);
		TeamCountryEditIcon.gameObject.SetActive(Type == TeamPanelType.MULTIPLAYER);


		TourCyclistReplaceCountLabel.gameObject.SetActive(Type == TeamPanelType.SINGLEPLAYER);
		if (Type == TeamPanelType.MULTIPLAYER)
		{
			ScreenTitleLabel.text = Localization.Localize("ID_TEAM_MANAGE_YOUR_TEAM");
			// Multiplayer and team details place the card row at y 80.16, while singleplayer uses
			// 295.4; x and z are kept.
			CyclistsCardsParent.transform.localPosition = new Vector3(CyclistsCardsParent.transform.localPosition.x, 80.16f, CyclistsCardsParent.transform.localPosition.z);
		}
		else if (Type == TeamPanelType.SINGLEPLAYER)
		{
			ScreenTitleLabel.text = GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamName;
			CyclistsCardsParent.transform.localPosition = new Vector3(CyclistsCardsParent.transform.localPosition.x, 295.4f, CyclistsCardsParent.transform.localPosition.z);
		}
		else if (Type == TeamPanelType.TEAM_PICK_DETAILS)
		{
			ScreenTitleLabel.text = Localization.Localize("ID_TEAM_DETAILS");
			CyclistsCardsParent.transform.localPosition = new Vector3(CyclistsCardsParent.transform.localPosition.x, 80.16f, CyclistsCardsParent.transform.localPosition.z);
		}

		// For the player's own team, name, flag and jersey come from the player-defined settings
		// in PlayerStateData rather than from the TeamData.
		TeamNameLabel.text = CurrentTeam.IsPlayerTeam ? GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamName : CurrentTeam.FullName;

		Nationality teamNationality = CurrentTeam.IsPlayerTeam ? GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamNationality : CurrentTeam.Nationality;
		// Flag sprites are named by the numeric Nationality value.
		TeamCountryFlagSprite.spriteName = ((int)teamNationality).ToString();

		JerseyStaticData teamJersey = CurrentTeam.IsPlayerTeam ? GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamJersey : CurrentTeam.Jersey;
		TeamJerseySprite.spriteName = "team_icon_" + teamJersey.JerseyDataId;
	}

	/// <summary>
	/// Fills slot cards in team order, with the first cyclist marked as leader. More than five
	/// cyclists triggers the assert and then indexes past the list.
	/// </summary>
	private void PopulateList()
	{
		int listIndex = 0;
		// Slots beyond the team's cyclist count are not deactivated here, so they keep whatever
		// state they had.
		foreach(var cyclistData in CurrentTeam.Cyclists)
		{
			Helpers.AssertError(listIndex < 5, "TeamPanel::PopulateList - wrong number of cyclists in a team!");
			CyclistCard cyclistCard = cyclistCards[listIndex];
			cyclistCard.gameObject.SetActive(true);
			cyclistCard.SetCyclist(GetCardType(), cyclistData, listIndex == 0);
			listIndex++;
		}

		UpdateTeamParameters();
		UpdateEnergyDistribution();
		// One more layout frame is queued so the newly activated cards get positioned by Update.
		forceUpdateCardsRepositioning++;
	}

	/// <summary>
	/// Sums each parameter over the team in two forms, the static value and the energy-influenced
	/// value, and averages them along with energy.
	/// </summary>
	private void UpdateTeamParameters(bool withoutAnimation = false)
	{
		defaultCardio = 0;
		defaultSpeed = 0;
		defaultStamina = 0;
		defaultStrength = 0;
		avarageCardio = 0;
		avarageSpeed = 0;
		avarageStamina = 0;
		avarageStrength = 0;
		averageEnergy = 0;
		
		foreach (CyclistData cyclistData in CurrentTeam.Cyclists)
		{
 			defaultCardio += cyclistData.StaticData.CardioParam;
			defaultSpeed += cyclistData.StaticData.SpeedParam;
			defaultStamina += cyclistData.StaticData.StaminaParam;
			defaultStrength += cyclistData.StaticData.StrengthParam;

			avarageCardio += cyclistData.GetCardioParamInfluencedByEnergy();
 			avarageSpeed += cyclistData.GetSpeedParamInfluencedByEnergy();
 			avarageStamina += cyclistData.GetStaminaParamInfluencedByEnergy();
 			avarageStrength += cyclistData.GetStrengthParamInfluencedByEnergy();

			averageEnergy += cyclistData.Energy;
		}
		
		// Sums are divided by the five card slots, not by the number of cyclists in the team, so a
		// team of four would average over five.
		defaultCardio /= cyclistCards.Count;
		defaultSpeed /= cyclistCards.Count;
		defaultStamina /= cyclistCards.Count;
		defaultStrength /= cyclistCards.Count;
		avarageCardio /= cyclistCards.Count;
		avarageSpeed /= cyclistCards.Count;
		avarageStamina /= cyclistCards.Count;
		avarageStrength /= cyclistCards.Count;
		averageEnergy /= cyclistCards.Count;

		if (Type == TeamPanelType.SINGLEPLAYER)
		{
			// In singleplayer, current values are overwritten only when skipping animation;
			// otherwise they stay put and Update eases them toward the new targets.
			if(withoutAnimation == true)
			{
				currentAvarageStamina = avarageStamina;
				currentAvarageSpeed = avarageSpeed;
				currentAvarageCardio = avarageCardio;
				currentAvarageStrength = avarageStrength;
			}
		}
		else
		{
			// Outside singleplayer, energy has no visible effect: the bars show the static
			// averages directly.
			currentAvarageStamina = defaultStamina;
			currentAvarageSpeed = defaultSpeed;
			currentAvarageCardio = defaultCardio;
			currentAvarageStrength = defaultStrength;
		}
	}

	/// <summary>
	/// Recomputes averages, then draws each bar with its current value against the static reference
	/// and updates the overall rating label and segment bar.
	/// </summary>
	public void SetProgressBars(bool withoutAnimation = false)
	{
		UpdateTeamParameters(withoutAnimation);

		EnduranceBar.SetProgressBarWithoutBikeInfluence(currentAvarageStamina, defaultStamina, false);
		SpeedBar.SetProgressBarWithoutBikeInfluence(currentAvarageSpeed, defaultSpeed, false);
		PowerBar.SetProgressBarWithoutBikeInfluence(currentAvarageStrength, defaultStrength, false);
		HeartRateBar.SetProgressBarWithoutBikeInfluence(currentAvarageCardio, defaultCardio, false);

		//Calculation for Overall Team Rating Section
		float calculatedAverageForWholeTeam = (currentAvarageStamina + currentAvarageSpeed + currentAvarageStrength + currentAvarageCardio)/4.0f;
		float calculatedAverageForWholeTeamWOEnergy = (defaultStamina + defaultSpeed + defaultStrength + defaultCardio)/4.0f;
		float overallCalculatedAverageForWholeTeamWOEnergyInNormalized = calculatedAverageForWholeTeamWOEnergy / 10.0f;
		float overallCalculatedAverageForWholeTeamInNormalized = calculatedAverageForWholeTeam / 10.0f;

		OverallTeamRatingLabel.text = (overallCalculatedAverageForWholeTeamInNormalized * 100.0f).ToString("0");
		for (int i = 0; i < OverallTeamRatingProgressBarElements.Length; i++)
		{
			float elementAlpha = 1;
			// Segments are compared to normalized value times 10. In that example, segments 0 to 4
			// are opaque, 5 to 7 are at 0.25 alpha because only the static rating reaches them,
			// and 8 and above are hidden.
			if ((overallCalculatedAverageForWholeTeamWOEnergyInNormalized * 10.0f) <= i)
			{
				elementAlpha = 0;
			}
			else if ((overallCalculatedAverageForWholeTeamInNormalized * 10.0f) <= i)
			{
				elementAlpha = 0.25f;
			}
			else
			{
				elementAlpha = 1; 
			}

			// The gap between the static and drawn ratings picks one colour for every segment,
			// from orange at 0.8 or more to pure green below 0.1; the example gap of 0.3 falls in
			// the 0.2 band.
			float valueDelta = overallCalculatedAverageForWholeTeamWOEnergyInNormalized - overallCalculatedAverageForWholeTeamInNormalized;

			//This is awful but that is how designers have decided to color that bar
			if (valueDelta >= 0.8f)
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(1, 0.5f, 0, elementAlpha);
			}
			else if (valueDelta >= 0.6f)
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(1, 0.72f, 0, elementAlpha);
			}
			else if (valueDelta >= 0.4f)
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(1, 1, 0, elementAlpha);
			}
			else if (valueDelta >= 0.2f)
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(0.78f, 1, 0, elementAlpha);
			}
			else if (valueDelta >= 0.1f)
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(0.5f, 1, 0, elementAlpha);
			}
			else
			{
				OverallTeamRatingProgressBarElements[i].color = new Color(0.0f, 1, 0, elementAlpha);
			}
		}
	}

	/// <summary>
	/// Refreshes each card's add-energy button and disables auto-assign when nothing can be added.
	/// That happens when every filled card is at 10000 energy or no points are left.
	/// </summary>
	public void UpdateEnergyDistribution()
	{		
		bool max = true;
		foreach (CyclistCard cyclistCard in cyclistCards)
		{
			cyclistCard.UpdateAddEnergyButton();
			max = max && (cyclistCard.CyclistData == null || cyclistCard.CyclistData.Energy >= 10000f);
		}
		max = max || GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0;
		
		AutoAssignButton.isEnabled = !max;
		AutoAssignButtonLabel.effectColor = max ? new Color(0.5f, 0.5f, 0.5f, 1.0f) : new Color(0.427f, 0.749f, 0.0f, 1.0f);

		//update tutorial action
		if (max && MenuController.Instance != null)
		{	
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.INTERACT_ENERGY_BUTTONS);
		}
	}

	public void OnAutoAssignClick()
	{
		SoundManager.Instance.PlaySound("MENU_SELECT", false);
		// AutoAssignCyclistEnergy gets the team, the available points and this panel, and returns
		// the points still available, which are written back before bars, cards and the save are
		// updated.
		GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable = GameDataManager.AutoAssignCyclistEnergy(GameDataManager.Instance.SingleplayerStateData.PlayerTeam, GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable, this);
		SetProgressBars();
		foreach (CyclistCard cyclistCard in cyclistCards)
		{
			cyclistCard.UpdateEnergy();
		}

		GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();

		//button animation
		if (GameDataManager.Instance.SingleplayerStateData.EnergyPointsAvailable <= 0)
		{
			TeamOverviewPanel.Instance.StageButtonAnim.Play();
		}

		// The analytics event is sent only once, guarded by the AddedEnergyToCyclist flag.
		if (FlurryDataHelper.Instance.AddedEnergyToCyclist == false)
        {
            FlurryDataHelper.Instance.AddedEnergyToCyclist = true;

            Dictionary<string, string> eventParams = new Dictionary<string, string>();            
            eventParams.Add("add_option", "auto");
            FlurryPluginManager.LogEvent("energy_added", eventParams);
        }

		AutoAssignButtonAnimation.Play();
	}
	
	/// <summary>
	/// Spawns one light under the energy area that flies to the matching cyclist's card. The slot
	/// index comes from the singleplayer team's cyclist list, not from cyclistCards.
	/// </summary>
	public void CreateEnergyDistributionAnimation(int energyPointsLeft, CyclistData cyclistData, bool clickedOnCyclistCard)
	{
		//light is created as part of energy container
		GameObject energyLightPoint = Instantiate(LightPointPrefab) as GameObject;
		energyLightPoint.transform.parent = EnergyPointsObject.transform;
		energyLightPoint.transform.localPosition = new Vector3(0, 0, 0);
		energyLightPoint.transform.localScale = new Vector3(1, 1, 1);
		   
		// Auto-distributed lights are staggered by remaining points: 25 points left gives a delay
		// of 2.5. A click on a card starts its light at once.
		float animationDelay = clickedOnCyclistCard ? 0 : energyPointsLeft / 10f;	
		CyclistCard cyclistCard = cyclistCards.Find(delegate(CyclistCard c)
		                                                 {
			                                                 return c.CyclistData == cyclistData;
		                                                 });
		Helpers.AssertError(cyclistCard != null, "TeamPanel::CreateEnergyDistributionAnimation - cyclistCard is null!");
		if (cyclistCard != null)
		{
			// Three callbacks are wired in: start decrements the shown energy and counts the
			// animation, the card's callback handles arrival, and the end callback uncounts it.
			energyLightPoint.GetComponent<EnergyLightAnimation>().StartAnimation(animationDelay, GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists.IndexOf(cyclistData), EnergyFirstLine, EnergyDistributionAnimationStarted, cyclistCard.EnergyDistributionAnimationFinishedCallback, EnergyDistributionAnimationEnded);
		}
	}
	
	private void EnergyDistributionAnimationStarted()
	{
		energyPointsLeft--;
		EnergyDistributionAnimationsRunning++;
	}
	
	private void EnergyDistributionAnimationEnded()
	{
		EnergyDistributionAnimationsRunning--;
	}
	
	/// <summary>
	/// Before Start has built the cards, the request is stored as tutorialHidingEnabled instead;
	/// afterwards cards are toggled directly, with a show-up animation on show.
	/// </summary>
	public void ShowCards(bool show = true)
	{
		//if we are at startup, tutorialHidingEnabled is FALSE, and cards are not created yet. Therefore, we will not reach this
		if (cyclistCards != null && cyclistCards.Count > 0)
		{
			if (show == true)
			{
				for (int i = 0; i < cyclistCards.Count; i++)
				{
					cyclistCards[i].gameObject.SetActive(true);
					cyclistCards[i].PlayShowUpAnim(false);
				}
			}
			else
			{
				for (int i = 0; i < cyclistCards.Count; i++)
				{
					cyclistCards[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			//negation flag, to make it maintanable and understandable
			tutorialHidingEnabled = !show;
		}
	}
	
	#region Actions
	
	/// <summary>
	/// Opens the cyclist shop for this slot in multiplayer, on a singleplayer rest day, or during
	/// three rest-day tutorial steps; anywhere else it only shows the replacement-availability
	/// popup.
	/// </summary>
	public void ReplaceButtonClicked(CyclistCard cyclistCard)
	{		
		if (Type == TeamPanelType.MULTIPLAYER || (Type == TeamPanelType.SINGLEPLAYER && GameDataManager.Instance.SingleplayerStateData.RestDayEnabled) ||
			(Type == TeamPanelType.SINGLEPLAYER && MenuController.Instance != null &&
			 (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_PRESS_5TH_RIDER ||
			  GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER ||
			  GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)))
		{
			CyclistBeingReplaced = cyclistCard;
			CyclistShopPopup.Show(true);
		}
		else
		{
			TeamReplaceCounterClicked();
		}
	}
	
	/// <summary>
	/// Called when the player picks a cyclist in the shop, to replace CyclistBeingReplaced. Outside
	/// a rest day in singleplayer, only two tutorial steps let the choice go through.
	/// </summary>
	public void ReplacedCyclistCardClicked(CyclistCard cyclistCard)
	{
		if (Type == TeamPanelType.SINGLEPLAYER && !GameDataManager.Instance.SingleplayerStateData.RestDayEnabled)
		{
			if (MenuController.Instance == null || (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep != MenuController.TutorialTour_States.REST_DAY_BUY_RIDER &&
			    GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep != MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER))
			{
				TeamReplaceCounterClicked();
				return;
			}			
		}
		
		CyclistStaticData newCyclist = cyclistCard.GetCyclist();
		if (newCyclist != null)
		{
			if (GameDataManager.Instance.PlayerStateData.BoughtCyclistsIds.Contains(newCyclist.CyclistId))
			{
				//if we are choosing card from already bought cyclists we exchange this two cyclists without limits checking
				if (cyclistCards.Find(card => card.CyclistStaticData == newCyclist) != null)
				{
					CyclistCard currentCard = cyclistCards.Find(card => card.CyclistStaticData == newCyclist);
					CyclistCard secondCard = CyclistBeingReplaced;

					CyclistData currentCyclistData = CurrentTeam.Cyclists.Find(c => c.StaticData.CyclistId == newCyclist.CyclistId);
					CyclistData secondCyclistData = CurrentTeam.Cyclists.Find(c => c.StaticData.CyclistId == secondCard.CyclistStaticData.CyclistId);
					int currentCardInTeamIndex = CurrentTeam.Cyclists.IndexOf(currentCyclistData);
					int secondCardInTeamIndex = CurrentTeam.Cyclists.IndexOf(secondCyclistData);
					CurrentTeam.Cyclists[currentCardInTeamIndex] = secondCyclistData;
					CurrentTeam.Cyclists[secondCardInTeamIndex] = currentCyclistData;

					// Leader status follows the card slot, so whichever cyclist lands in slot 0 is
					// drawn as leader; the 0.2 delay lets the show-up animation begin first.
					currentCard.SetCyclistWithDelay(GetCardType(), secondCyclistData, cyclistCards.IndexOf(currentCard) == 0, 0.2f);
					secondCard.SetCyclistWithDelay(GetCardType(), currentCyclistData, cyclistCards.IndexOf(secondCard) == 0, 0.2f);
					currentCard.PlayShowUpAnim(true);
					secondCard.PlayShowUpAnim(true);

					if (Type == TeamPanelType.MULTIPLAYER)
					{
						GameDataManager.Instance.MultiplayerStateData.SaveDynamicData();
					}
					else if (Type == TeamPanelType.SINGLEPLAYER)
					{
						GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
					}

					CyclistShopPopup.Show(false);

					// The leader is found in the singleplayer player team regardless of mode; the
					// tutorial step is confirmed only if that leader is Silver or Gold.
					LeagueCategory leagueLevel = GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists.Find(c => c.IsLeader() == true).StaticData.LeagueLevel;

					//update tutorial action - only if the leader is Silver or Gold
					if (MenuController.Instance != null)
					{
						if (leagueLevel == LeagueCategory.SILVER ||
							leagueLevel == LeagueCategory.GOLD)
						{
							MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER);
						}
					}
				}
				else
				{
					//if we are dealing with a new cyclist, and it's the second card replacement, we want this limitation
					if (Type == TeamPanelType.SINGLEPLAYER && GameDataManager.Instance.SingleplayerStateData.ReplacementsCounter <= 0 &&
					    (MenuController.Instance == null || GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep != MenuController.TutorialTour_States.REST_DAY_BUY_RIDER))
					{
						//we are in SINGLE PLAYER, and we don't have any additional replaces available. Show confirmation popup.						
						if (GameDataManager.Instance.SingleplayerStateData.IsCustomizableTeamSelected == false)
						{
							ConfirmationPopup.Instance.Show(Localization.Localize("ID_TEAM_CYCLIST_REPLACE_UNAVAILABLE_DUE_TO_USING_PREDEFINED_TEAM_TITLE"), Localization.Localize("ID_TEAM_CYCLIST_REPLACE_UNAVAILABLE_DUE_TO_USING_PREDEFINED_TEAM_DESCRIPTION"));
						}
						else
						{
							ConfirmationPopup.Instance.Show(Localization.Localize("ID_TEAM_CYCLIST_REPLACE_UNAVAILABLE_DUE_TO_COUNTER_TITLE"), Localization.Localize("ID_TEAM_CYCLIST_REPLACE_UNAVAILABLE_DUE_TO_COUNTER_DESCRIPTION"));
						}
					}
					else
					{
						//in other cases show standard transfer popup
						CyclistShopPopup.CyclistReplacePopup.Show(CyclistBeingReplaced.GetCyclist(), newCyclist, false);
					}
				}
			}
			else
			{
				// An unbought cyclist opens the replace popup with true as its last argument; the
				// bought path above passes false.
				CyclistShopPopup.CyclistReplacePopup.Show(CyclistBeingReplaced.GetCyclist(), newCyclist, true);			
			}
		}
	}
	
	/// <summary>
	/// Swaps the cyclist in place: the old data is removed and a fresh CyclistData is inserted at
	/// the same index, keeping the slot order the cards rely on.
	/// </summary>
	public void ReplaceCyclistsInTeam(CyclistStaticData currentCyclist, CyclistStaticData newCyclist)
	{
		CyclistData currentCyclistData = CurrentTeam.Cyclists.Find(c => c.StaticData.CyclistId == currentCyclist.CyclistId);
		int index = CurrentTeam.Cyclists.IndexOf(currentCyclistData);
		CurrentTeam.Cyclists.Remove(currentCyclistData);
		
		CyclistData newCyclistData = new CyclistData(newCyclist, CurrentTeam);
		CurrentTeam.Cyclists.Insert(index, newCyclistData);
		
		//in singleplayer we have to relocate some data (bought cyclists contain energy and - in the next iteration - time gain data
		if (Type == TeamPanelType.SINGLEPLAYER)
		{
			// In singleplayer the newcomer inherits tour progress (energy, total time, points and
			// jersey flags) from the rider it replaces.
			newCyclistData.Energy = currentCyclistData.Energy;
			newCyclistData.TotalTime = currentCyclistData.TotalTime;
			newCyclistData.GreenPoints = currentCyclistData.GreenPoints;
			newCyclistData.PolkaPoints = currentCyclistData.PolkaPoints;
			newCyclistData.JerseyType = currentCyclistData.JerseyType;
			newCyclistData.IsYellowJersey = currentCyclistData.IsYellowJersey;
			newCyclistData.IsPolkaJersey = currentCyclistData.IsPolkaJersey;
			newCyclistData.IsGreenJersey = currentCyclistData.IsGreenJersey;
			newCyclistData.IsWhiteJersey = currentCyclistData.IsWhiteJersey;

			//update tutorial action - if we are not in tutorial (as we are getting those riders as a part of the first bundle purchase)
			if (MenuController.Instance == null || GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep != MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
			{
				// Outside the buy-rider tutorial step, each replacement uses up one from the
				// counter and records the old rider's id.
				GameDataManager.Instance.SingleplayerStateData.ReplacementsCounter--;
				GameDataManager.Instance.SingleplayerStateData.ReplacedCyclistsIds.Add(currentCyclistData.StaticData.CyclistId);
			}
			GameDataManager.Instance.SingleplayerStateData._tourCyclists = null;
		}
		
		SetProgressBars();
		
		// The replaced card stays leader only if it is slot 0. The spare card copies its position
		// and the old rider, then fades out over the newly drawn card.
		bool setToLeader = cyclistCards.IndexOf(CyclistBeingReplaced) == 0;
		CyclistBeingReplaced.SetCyclist(GetCardType(), newCyclistData, setToLeader);
		CyclistBeingReplaced.PlayShowUpAnim(false);
		
		//animate oldCyclistData moving to the right from replaced card position
		cyclistCardForAnimations.gameObject.SetActive(true);
		cyclistCardForAnimations.transform.localPosition = CyclistBeingReplaced.transform.localPosition; 
		cyclistCardForAnimations.SetCyclist(GetCardType(), currentCyclistData, setToLeader, true);
		cyclistCardForAnimations.FadeOut();		
		
		// Team-management challenges are checked after the team has changed and before saving.
		GameDataManager.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToTeamManagement(CurrentTeam);
		
		if (Type == TeamPanelType.MULTIPLAYER)
		{
			GameDataManager.Instance.MultiplayerStateData.SaveDynamicData();
		}
		else if (Type == TeamPanelType.SINGLEPLAYER)
		{	
			GameDataManager.Instance.SingleplayerStateData.SaveDynamicData();
		}
	}

	/// <summary>
	/// Maps the panel mode to the matching card mode; the final return is reached only by a value
	/// outside the three enum members.
	/// </summary>
	private CyclistCard.CyclistCardType GetCardType()
	{		
		switch (Type)
		{
		case TeamPanelType.MULTIPLAYER:
			return CyclistCard.CyclistCardType.MULTIPLAYER;

		case TeamPanelType.SINGLEPLAYER:
			return CyclistCard.CyclistCardType.SINGLEPLAYER;

		case TeamPanelType.TEAM_PICK_DETAILS:
			return CyclistCard.CyclistCardType.TEAM_PICK_DETAILS;
		}
		
		return CyclistCard.CyclistCardType.MULTIPLAYER;
	}
	
	public void TeamNameChanged()
	{
		// A name that trims to empty is replaced by the stored team name, so the input, label and
		// saved value never become blank.
		string name = TeamNameLabel.text.Trim();
		if(name.Equals(string.Empty) || name.Equals(" "))
		{
			name = GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamName;
		}

		TeamNameInputComponent.value = name;
		TeamNameLabel.text = name;
		GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamName = name;
		GameDataManager.Instance.PlayerStateData.SaveDynamicData();

		//update tutorial action
		if (OutTourController.Instance != null)
		{	
			// Naming the team confirms the out-of-tour naming tutorial step when an
			// OutTourController exists.
			OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.NAME_YOUR_TEAM);
		}
	}
	
	public void TeamFlagClicked()
	{
		FlagPickPopup.Show(true);
	}
	
	public void TeamJerseyClicked()
	{
		JerseyShopPopup.Show(true);
	}
	
	public void TeamReplaceCounterClicked()
	{
		//multiplayer won't have that popup as it will be visible only in singleplayer
		if (GameDataManager.Instance.SingleplayerStateData.RestDayEnabled)
		{
			ConfirmationPopup.Instance.Show(Localization.Localize("ID_TEAM_TOUR_REPLACEMENTS_AVAILABLE_NOW_POPUP_TITLE"), Localization.Localize("ID_TEAM_TOUR_REPLACEMENTS_AVAILABLE_NOW_POPUP_DESCRIPTION"));
		}
		else
		{
			ConfirmationPopup.Instance.Show(Localization.Localize("ID_TEAM_TOUR_REPLACEMENTS_NOT_AVAILABLE_NOW_POPUP_TITLE"), Localization.Localize("ID_TEAM_TOUR_REPLACEMENTS_NOT_AVAILABLE_NOW_POPUP_DESCRIPTION"));
		}			
	}
	
	/// <summary>
	/// A bought jersey is applied at once: the popup closes, the team icon and every card's jersey
	/// refresh, and the choice is saved. An unbought one opens the buy popup.
	/// </summary>
	public void ReplacedJerseyCardClicked(JerseyStaticData newJersey)
	{
		if (newJersey != null)
		{
			if (GameDataManager.Instance.PlayerStateData.BoughtJerseysIds.Contains(newJersey.JerseyDataId))
			{
				JerseyShopPopup.Show(false);
				GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamJersey = newJersey;
                TeamJerseySprite.spriteName = "team_icon_" + newJersey.JerseyDataId;
                for (var i = 0; i < cyclistCards.Count; ++i)
				{
					cyclistCards[i].RefreshJersey();
				}

				GameDataManager.Instance.PlayerStateData.SaveDynamicData();
			}
			else
			{
				JerseyShopPopup.JerseyBuyPopup.Show(newJersey);
			}
		}
	}
	
	/// <summary>
	/// Closes the flag picker, then stores and shows the new nationality, using its numeric value
	/// as the sprite name, and saves.
	/// </summary>
	public void ReplacePlayerTeamNationality(Nationality nationality)
	{
		FlagPickPopup.Show(false);		
		GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamNationality = nationality;
		TeamCountryFlagSprite.spriteName = (((int)nationality).ToString());
		TeamCountryLabel.text = Helpers.GetLocalizedNationality(nationality);
		GameDataManager.Instance.PlayerStateData.SaveDynamicData();
	}

	public bool AnyPopupDisplayed()
	{
		return CyclistShopPopup.gameObject.activeInHierarchy || JerseyShopPopup.gameObject.activeInHierarchy || FlagPickPopup.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Back closes the innermost open layer first: a replace or buy sub-popup before its shop, and
	/// the shops before the flag picker.
	/// </summary>
	public void HandleBackKey()
	{
		if (CyclistShopPopup.gameObject.activeInHierarchy)
		{
			if (CyclistShopPopup.CyclistReplacePopup.gameObject.activeInHierarchy)
			{
				CyclistShopPopup.CyclistReplacePopup.Show(null, null, false);
			}
			else
			{
				CyclistShopPopup.Show(false);
			}
		}
		else if (JerseyShopPopup.gameObject.activeInHierarchy)
		{
			if (JerseyShopPopup.JerseyBuyPopup.gameObject.activeInHierarchy)
			{
				JerseyShopPopup.JerseyBuyPopup.Show(null);
			}
			else
			{
				JerseyShopPopup.Show(false);
			}
		}
		else if (FlagPickPopup.gameObject.activeInHierarchy)
		{
			FlagPickPopup.Show(false);
		}
	}
	
	#endregion // Actions

	/// <summary>
	/// Slot 4 is the fifth card; the count check avoids indexing before the cards exist.
	/// </summary>
	public void GlowFifthCard(bool glow = true)
	{
		if (cyclistCards.Count >= 5)
		{
			cyclistCards[4].Glow(glow);
		}
	}

	public void HighlightCards(bool onlySpecialityParts = false)
	{
		for (int i = 0; i < cyclistCards.Count; ++i)
		{
			cyclistCards[i].Highlight(onlySpecialityParts);
		}
	}

	public void HighlightCardsEnergyForHelpScreen()
	{
		for (int i = 0; i < cyclistCards.Count; ++i)
		{
			cyclistCards[i].HighlightEnergyElements();
		}
	}
	#endregion // Public Methods
}
