/*
 * Runs a bike shop panel where the player picks one of five part types, previews the stat gain of
 * the next part, and buys that part or a full upgrade. Picking a part starts a chain of iTween
 * steps: the part's line grows, then the shared line, then the selected panel opens, and
 * EndAnimationSelectedPanel returns the panel to IDLE. Input handlers ignore clicks unless the
 * state is IDLE. Purchases go through popups that call popupDismissedWithConfirmation, which reads
 * the stored state to choose between spending money and saving, or opening the shop.
 * UpdatePanelInfo rereads the player's bike data to refresh all bars, labels and badges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BikesUpgradePanel : MonoBehaviour, ConfirmationPopupDelegate 
{
	private const float VEL_LINES = 1500;
	/// <summary>
	/// Seconds between alpha toggles while blinking.
	/// </summary>
	private const float TIME_BLINK = 0.05f;
	/// <summary>
	/// Blinking ends once the panel has become visible this many times; starting from alpha 1 that
	/// is four toggles (0,1,0,1).
	/// </summary>
	private const int TIMES_BLINK = 2;
		
	public UIPanel PanelSelected;
	public UIPanel PanelSelectedInfo;
	public UIPanel PanelParts;
	
	public UILabel LabelPartName;
	public UILabel LabelPartLevel;
	public UILabel LabelPartDescription;
	public UISprite ImagePart;
	public UIPanel PanelButtonBuy;
	public UIPanel PanelMaxLevel;
	public UILabel LabelPrice;
	
	public UILabel BikeLevelNumberLabel;
	
	/// <summary>
	/// Index 0..3 is speed, stamina, cardio and strength; blue shows the current value and green
	/// shows the value after buying the previewed part.
	/// </summary>
	public List<UISprite> BlueFill = new List<UISprite>();
	public List<UISprite> GreenFill = new List<UISprite>();

	public List<UILabel> LabelPoints = new List<UILabel>();
	public List<UILabel> LabelExtraPoints = new List<UILabel>();
	/// <summary>
	/// Indexed in the order PEDAL, WHEEL, HANDLEBAR, FRAME, SHIFTER; UpdatePanelSelected also
	/// indexes it by (int)_currentPartType, so it relies on the enum values following this order.
	/// </summary>
	public List<UILabel> LabelAmount = new List<UILabel>();

	/// <summary>
	/// Button k selects part type (BikePartType)k; PartButtons is a parallel list that
	/// ButtonPartPressed maps onto this one by index.
	/// </summary>
	public List<BikesPartButton> BikeButtons = new List<BikesPartButton>();
	public List<GameObject> PartButtons = new List<GameObject>();
	
	/// <summary>
	/// Lines[0] is the shared line, and Lines[k + 1] belongs to BikeButtons[k].
	/// </summary>
	public List<UISprite> Lines = new List<UISprite>();
	
	/// <summary>
	/// Same order as LabelAmount; a badge shows when that part type can be purchased.
	/// </summary>
	public GameObject[] Badges = new GameObject[5];
	public UIWidget ButtonFullUpgrade;
	
	/// <summary>
	/// Gates input: clicks are handled only in IDLE, and popup callbacks read it to know which
	/// popup was answered.
	/// </summary>
	private BikesUpgradePanelState _state;
	
	private BikePartType _currentPartType;
	/// <summary>
	/// The next part to buy for _currentPartType; null while no part is selected, which clears the
	/// green preview bars.
	/// </summary>
	private BikePart _currentPart;
	
	private int _countBlinking;
	private float _timerBlinking;
	
	// For TEST purposses ONLY.
	public GameObject[] DebugButtons;

	/// <summary>
	/// Starts true so the first Update refreshes the panel again after Start; any caller can set it
	/// to request one refresh on the next frame.
	/// </summary>
	public bool ForceUpdate = true;

	private void Start () 
	{
		UpdatePanelInfo();
				
		_state = BikesUpgradePanelState.IDLE;

		// For TEST purposses ONLY.
		for (int i = 0; i < DebugButtons.Length; i++)
		{
			// Debug buttons are shown only in debug builds; the last one is the average-bike
			// toggle, whose colour and label are synced with the global flag.
			DebugButtons[i].SetActive(Globals.DEBUG_BUILD);

			if (Globals.DEBUG_BUILD && (i == (DebugButtons.Length - 1)))
			{
				UpdateTest_AverageButtonState(DebugButtons[i]);
			}
		}
	}
	
	public void Update() 
	{
		// Blinking panel selected
		if (_state == BikesUpgradePanelState.BLINKING_PANEL)
		{
			// Adding TIME_BLINK back keeps any leftover time, so toggles stay on a 0.05 s cadence,
			// but there is at most one toggle per frame.
			_timerBlinking -= Time.deltaTime;
			if (_timerBlinking <= 0)
			{
				_timerBlinking += TIME_BLINK;
				BlinkPanel();
			}
		}

		if (ForceUpdate)
		{
			UpdatePanelInfo();
			ForceUpdate = false;
		}
	}

	public void UpdatePanelInfo()
	{
		// Recalculated first so the stats read below reflect the current part levels.
		Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.RecalculateBikeParams();
		BikeLevelNumberLabel.text = "" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeLevel( Singleton<GameDataManager>.Instance.PlayerStateData.BikeData );
		
		// The casts avoid integer division; for example, Speed 30 with MAX_SPEED 120 gives a fill
		// of 0.25.
		BlueFill[0].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED;
		BlueFill[1].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA;
		BlueFill[2].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO;
		BlueFill[3].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;
		
		LabelPoints[0].text = "" + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed;
		LabelPoints[1].text = "" + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina;
		LabelPoints[2].text = "" + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio;
		LabelPoints[3].text = "" + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght;
	
		// Shows parts owned over parts available, for example "2/5".
		LabelAmount[0].text = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.PEDAL) + "/" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(BikePartType.PEDAL).Count;
		LabelAmount[1].text = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.WHEEL) + "/" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(BikePartType.WHEEL).Count;
		LabelAmount[2].text = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.HANDLEBAR) + "/" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(BikePartType.HANDLEBAR).Count;
		LabelAmount[3].text = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.FRAME) + "/" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(BikePartType.FRAME).Count;
		LabelAmount[4].text = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(BikePartType.SHIFTER) + "/" + Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(BikePartType.SHIFTER).Count;

		Badges[0].SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.IsPartPurchasable(BikePartType.PEDAL,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		Badges[1].SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.IsPartPurchasable(BikePartType.WHEEL,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		Badges[2].SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.IsPartPurchasable(BikePartType.HANDLEBAR,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		Badges[3].SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.IsPartPurchasable(BikePartType.FRAME,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));
		Badges[4].SetActive(Singleton<GameDataManager>.Instance.BikeStaticData.IsPartPurchasable(BikePartType.SHIFTER,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData));

		// The full upgrade button shows only while more than one part remains, so it is hidden
		// when one or no parts are left.
		ButtonFullUpgrade.gameObject.SetActive((Singleton<GameDataManager>.Instance.BikeStaticData.GetNumberOfRemainingParts(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData) > 1));
		
		// Refreshes the preview for the selected part; a null part clears it.
		UpdateGreenBars(_currentPart);
	}
	
	private void UpdateGreenBars(BikePart part)
	{
		// With no part, or a part type already at its last level, there is nothing to preview, so
		// all green bars and extra labels are cleared.
		if (part==null || Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(part.Type ) == Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(part.Type).Count)
		{
			for (int i=0; i<GreenFill.Count; i++)
			{
				GreenFill[i].fillAmount = 0;
				LabelExtraPoints[i].text = "";
			}
			return;
		}
		
		// Calculate greenbars
		if (part.Speed > 0)
		{
			// The green bar covers current plus gain; Speed 30 and part.Speed 10 with MAX_SPEED
			// 120 give 40/120 ≈ 0.33, so it extends past the blue 0.25.
			GreenFill[0].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed + part.Speed) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED;
			LabelExtraPoints[0].text = ""+part.Speed+" +";
		}
		else
		{
			GreenFill[0].fillAmount = 0;
			LabelExtraPoints[0].text = "";
		}
		
		if (part.Stamina > 0)
		{
			GreenFill[1].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina + part.Stamina) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA;
			LabelExtraPoints[1].text = ""+part.Stamina+" +";
		}
		else
		{
			GreenFill[1].fillAmount = 0;
			LabelExtraPoints[1].text = "";
		}
		
		if (part.Cardio > 0)
		{
			GreenFill[2].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio + part.Cardio) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO;
			LabelExtraPoints[2].text = ""+part.Cardio+" +";
		}
		else
		{
			GreenFill[2].fillAmount = 0;
			LabelExtraPoints[2].text = "";
		}
		
		if (part.Strenght > 0)
		{
			GreenFill[3].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght + part.Strenght) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;
			LabelExtraPoints[3].text = ""+part.Strenght+" +";
		}	
		else
		{
			GreenFill[3].fillAmount = 0;
			LabelExtraPoints[3].text = "";
		}
	}
	
	private void UpdatePanelSelected(BikePart part)
	{
		if (part==null)
		{
			// A null part leaves the panel showing whatever it showed before.
			return;
		}
		
		_currentPart = part;
		
		BikePartType currentSelectedPartType = _currentPart.Type;
		
		// Any type not matched earlier falls through to the shifters name.
		LabelPartName.text = currentSelectedPartType == BikePartType.PEDAL ? Localization.instance.Get("ID_BIKE_PEDALS") : currentSelectedPartType == BikePartType.WHEEL ? Localization.instance.Get("ID_BIKE_WHEELS") : currentSelectedPartType == BikePartType.HANDLEBAR ? Localization.instance.Get("ID_BIKE_HANDLEBARS") : currentSelectedPartType == BikePartType.FRAME ? Localization.instance.Get("ID_BIKE_FRAMES") : Localization.instance.Get("ID_BIKE_SHIFTERS");
		// Copies the "level/count" text from LabelAmount, so UpdatePanelInfo must run first for it
		// to be current; it also indexes by _currentPartType, not part.Type.
		LabelPartLevel.text = Localization.instance.Get("ID_LEVEL") + " " + LabelAmount[(int)_currentPartType].text;
		LabelPartDescription.text = _currentPart.Description;
		LabelPrice.text = "" + _currentPart.Price;
		
		// At max level the buy button is swapped for the max-level panel.
		bool isMaxLevel = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(currentSelectedPartType) == Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(currentSelectedPartType).Count;
		
		PanelMaxLevel.gameObject.SetActive(isMaxLevel);
		PanelButtonBuy.gameObject.SetActive(!isMaxLevel);

		string imageName = currentSelectedPartType == BikePartType.PEDAL ? "pedal" : currentSelectedPartType == BikePartType.WHEEL ? "wheel" : currentSelectedPartType == BikePartType.HANDLEBAR ? "handlebar" : currentSelectedPartType == BikePartType.FRAME ? "frame" : "shifter";
		// For example, wheel at level 2 gives "img_wheel_2"; the sprite names must exist in the
		// atlas under this pattern.
		imageName = "img_" + imageName + "_" + (isMaxLevel ? Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(currentSelectedPartType).Count : Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(currentSelectedPartType));
						
		ImagePart.spriteName = imageName;
	}
	
	private void ButtonPartPressed( GameObject button )
	{
		// The button must be in PartButtons; IndexOf gives -1 otherwise, and the lookup below
		// would then fail.
		int i = PartButtons.IndexOf(button);
		
		BikeButtonPressed(BikeButtons[i].gameObject);
	}
	
	public void BikeButtonPressed( GameObject button )
	{
		// Ignores clicks while lines animate, the panel blinks or a popup is waiting.
		if (_state != BikesUpgradePanelState.IDLE)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false); 
		_state = BikesUpgradePanelState.ANIMATING_LINES;
		// The preview is hidden during the animation and restored in EndAnimationSelectedPanel.
		UpdateGreenBars(null);
		
		int auxButton = 0;
		int countSelected = 0;
		
		foreach (BikesPartButton b in BikeButtons)
		{
			// auxButton is 1-based, so it indexes Lines directly, and auxButton - 1 is the part
			// type.
			auxButton ++;
				
			if (button == b.gameObject)
			{
				b.ShowYellow();
				countSelected= auxButton;
				_currentPartType = (BikePartType)(countSelected - 1);
				// The next part depends on the player's current level for this type.
				_currentPart = Singleton<GameDataManager>.Instance.BikeStaticData.GetNextPart(_currentPartType,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(_currentPartType));
							
				// Scale x = 0 so the line can grow from nothing to full width.
				Lines[countSelected].gameObject.transform.localScale = new Vector3(0,1,1);
				Lines[countSelected].gameObject.SetActive(true);

			}
			else
			{
				b.ShowBlue();
				Lines[auxButton].gameObject.SetActive(false);
			}
		}
		
		// The shared line is reset the same way and is grown by ShowLine0 after the part line.
		Lines[0].gameObject.transform.localScale = new Vector3(0,1,1);
		Lines[0].gameObject.SetActive(true);
		
		// Close the parts panel
		PanelParts.gameObject.SetActive(false);
		
		// Close the Selected panel
		PanelSelected.alpha = 0;
		// Zero alpha and y scale hide the panel until ShowSelectedPanel grows it open.
		PanelSelected.gameObject.transform.localScale = new Vector3(1, 0, 1);
		PanelSelectedInfo.gameObject.SetActive(false);
		
		// Fills in the panel's texts before it becomes visible.
		UpdatePanelSelected(_currentPart);
		
		// Each part type maps to a fixed panel index that is used for both PanelVisited and the
		// VisitedPanels lookup below, so both uses must keep the same value.
		int panelIndex = 0;
		
		if (_currentPart.Type == BikePartType.FRAME)
		{
			panelIndex = 7;
		}else if (_currentPart.Type == BikePartType.HANDLEBAR)
		{
			panelIndex = 10;
		}
		else if (_currentPart.Type == BikePartType.PEDAL)
		{
			panelIndex = 17;
		}
		else if (_currentPart.Type == BikePartType.SHIFTER)
		{
			panelIndex = 26;
		}
		else  // wheel
		{
			panelIndex = 31;
		}
		
		Singleton<FlurryDataHelper>.Instance.PanelVisited(panelIndex);
		
		Dictionary<string, string> shopItemBuyParams = new Dictionary<string, string>();
		shopItemBuyParams = FlurryDataHelper.AddParam(shopItemBuyParams,"stage_tour_ID");
		shopItemBuyParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[panelIndex].ToString());
		// The event name comes from the type, for example FRAME gives "nav_frames".
		FlurryPluginManager.LogEvent("nav_" + _currentPart.Type.ToString().ToLower() + "s", shopItemBuyParams);
		
		System.Collections.Hashtable animationLocation = new System.Collections.Hashtable();
		animationLocation.Add("x",1);
		animationLocation.Add("easetype","linear");
		// iTween calls the completion method on the target by its name string, so renaming
		// ShowLine0 would silently break the chain.
		animationLocation.Add("oncomplete","ShowLine0");
		animationLocation.Add("oncompletetarget",this.gameObject);
		// Capped at 0.2 s: a width of 450 would give 0.3 s but is clamped; the shared line in
		// ShowLine0 has no cap.
		animationLocation.Add("time",Mathf.Min(0.2f, Lines[countSelected].width/VEL_LINES));
		iTween.ScaleTo(Lines[countSelected].gameObject,animationLocation);
	}
	
	private void ShowLine0()
	{
		System.Collections.Hashtable animationLocation = new System.Collections.Hashtable();
		animationLocation.Add("x",1);
		animationLocation.Add("easetype","linear");
		animationLocation.Add("oncomplete","ShowSelectedPanel");
		animationLocation.Add("oncompletetarget",this.gameObject);
		animationLocation.Add("time",Lines[0].width/VEL_LINES);
		iTween.ScaleTo(Lines[0].gameObject,animationLocation);
	}
	
	private void ShowSelectedPanel()
	{		
		System.Collections.Hashtable animationLocation = new System.Collections.Hashtable();
		animationLocation.Add("y",1);
		animationLocation.Add("easetype","linear");
		animationLocation.Add("oncomplete","EndAnimationSelectedPanel");
		animationLocation.Add("oncompletetarget",this.gameObject);
		animationLocation.Add("time",0.2f);
		
		// Alpha goes back to 1 before the scale tween; the full-upgrade callback later reads alpha
		// == 1 as "panel open".
		PanelSelected.alpha = 1;
		iTween.ScaleTo(PanelSelected.gameObject,animationLocation);
	}
	
	private void StartBlinkingSelectedPanel()
	{
		_countBlinking = 0;
		_timerBlinking = 0;
		_state = BikesUpgradePanelState.BLINKING_PANEL;
	}

	private void BlinkPanel()
	{
		// Flips visibility on each tick; a count is taken only when it turns visible.
		PanelSelected.alpha = PanelSelected.alpha == 0 ? 1 : 0;
		
		if (PanelSelected.alpha == 1)
		{
			_countBlinking++;
			
			if (_countBlinking >= TIMES_BLINK)
			{
				// Ending here leaves the panel visible and returns the state to IDLE.
				EndAnimationSelectedPanel();
			}
		}
	}
	
	private void EndAnimationSelectedPanel()
	{
		// The final step of the chain: it restores the preview, shows the info panel and reopens
		// input.
		UpdateGreenBars(_currentPart);
		
		PanelSelectedInfo.gameObject.SetActive(true);
		_state = BikesUpgradePanelState.IDLE;
	}
	
	public void ClosePanelSelected(GameObject button )
	{
		if (_state != BikesUpgradePanelState.IDLE)
		{
			return;
		}
		
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false); 
		
		// Alpha 0 also tells the full-upgrade callback that no part is selected.
		PanelSelected.alpha = 0;
		Lines[0].gameObject.SetActive(false);
		
		// The +1 matches the 1-based line index used in BikeButtonPressed.
		Lines[(int)_currentPartType + 1].gameObject.SetActive(false);
		
		BikeButtons[(int)_currentPartType].ShowBlue();
		
		PanelParts.gameObject.SetActive(true);
		// Clearing the part makes later UpdatePanelInfo calls clear the green bars and makes
		// UpdatePanelSelected return early.
		_currentPart = null;
		UpdateGreenBars(null);
	}

	private void ButtonBuyClicked( GameObject button )
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		// The state set here records which popup is up, so the shared callback can tell a
		// confirmed purchase from a request to get more money.
		if (_currentPart.Price <= Singleton<GameDataManager>.Instance.PlayerStateData.Money)
		{
			_state = BikesUpgradePanelState.WAITING_CONFIRMATION;
			// The part popup reports back through popupDismissedWithConfirmation on this panel.
			BikesUpgradePopup.Instance.SetPart(_currentPart,this);
		}
		else
		{
			_state = BikesUpgradePanelState.WAITING_REAL_PURCHASE;
			
			string title = Localization.instance.Get("ID_NOT_ENOUGH_MONEY");
			string message = Localization.instance.Get("ID_CONFIRMATION_GET_MORE");
			
			ConfirmationPopup.Instance.Show(title, message, this);
		}
		
	}
	
	private void FullUpgradeButtonClicked( GameObject button )
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		Singleton<FlurryDataHelper>.Instance.PanelVisited(8);
		
		Dictionary<string, string> shopItemBuyParams = new Dictionary<string, string>();
		shopItemBuyParams = FlurryDataHelper.AddParam(shopItemBuyParams,"stage_tour_ID");
		shopItemBuyParams.Add("stages_played_till_first_time", Singleton<FlurryDataHelper>.Instance.VisitedPanels[8].ToString());
		FlurryPluginManager.LogEvent("nav_full_upgrade", shopItemBuyParams);

		// The cost is computed here only for display and the money check; it is computed again
		// when the player confirms.
		int cost = Singleton<GameDataManager>.Instance.BikeStaticData.GetFullUpgradeValue(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);
		
		if (cost <= Singleton<GameDataManager>.Instance.PlayerStateData.Money)
		{
			_state = BikesUpgradePanelState.WAITING_FULL_UPGRADE;
			
			string title = Localization.instance.Get("ID_FULL_UPGRADE");
			// For example, a cost of 5000 is shown as "$5000" between the two localized parts.
			string message = Localization.instance.Get("ID_CONFIRMATION_FULL_UPGRRADE1")+" $"+cost+" "+Localization.instance.Get("ID_CONFIRMATION_FULL_UPGRRADE2")+" 25%?";
			
			ConfirmationPopup.Instance.Show(title, message, this);
		}
		else
		{
			_state = BikesUpgradePanelState.WAITING_REAL_PURCHASE_FULL_UPGRADE;
			
			string title = Localization.instance.Get("ID_NOT_ENOUGH_MONEY");
			string message = Localization.instance.Get("ID_CONFIRMATION_FULL_UPGRRADE_MONEY1")+" "+cost+" "+Localization.instance.Get("ID_CONFIRMATION_FULL_UPGRRADE_MONEY2");
			
			ConfirmationPopup.Instance.Show(title, message, this);
		}
	}
	
	// -------------------------------------------------------------
	// ConfirmationPopupDelegate
	// -------------------------------------------------------------
	
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		// A cancel skips every branch and only resets the state to IDLE below.
		if (confirmed)
		{
			if (_state == BikesUpgradePanelState.WAITING_CONFIRMATION)
			{
				Singleton<SoundManager>.Instance.PlaySound("CASH", false);
				Singleton<GameDataManager>.Instance.PlayerStateData.Money -= _currentPart.Price;
				// Money is taken before the level rises, so the price paid is that of the part
				// that was previewed.
				Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.IncreaseLevel(_currentPartType,-1);
				// Fetches the following part for the new level, then refreshes the info before the
				// selected panel, because the level text is copied from LabelAmount.
				_currentPart = Singleton<GameDataManager>.Instance.BikeStaticData.GetNextPart(_currentPartType,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(_currentPartType));
				UpdatePanelInfo();
				UpdatePanelSelected(_currentPart);
				// Saved only after money and level have both changed.
				Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			}
			else if (_state == BikesUpgradePanelState.WAITING_REAL_PURCHASE)
			{
				Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
				
				// Opens the shop through whichever of the two views exists; if neither exists,
				// nothing opens.
				if (TeamOverviewPanel.Instance != null)
				{
					TeamOverviewPanel.Instance.ShopClicked();
				}else if (OutTourView.Instance != null)
				{
					OutTourView.Instance.ShopClicked();
				}
			}
			else if (_state == BikesUpgradePanelState.WAITING_FULL_UPGRADE)
			{
				Singleton<SoundManager>.Instance.PlaySound("CASH", false);
				// The cost is subtracted before FullUpgrade runs, because it is computed from the
				// bike data that the upgrade then changes.
				Singleton<GameDataManager>.Instance.PlayerStateData.Money -= Singleton<GameDataManager>.Instance.BikeStaticData.GetFullUpgradeValue(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);
				Singleton<GameDataManager>.Instance.BikeStaticData.FullUpgrade(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData);

				// Alpha 1 means the selected panel is open; only then is the previewed part
				// advanced, otherwise _currentPart stays null.
				if (PanelSelected.alpha == 1)
				{
					_currentPart = Singleton<GameDataManager>.Instance.BikeStaticData.GetNextPart(_currentPartType,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(_currentPartType));
				}
				UpdatePanelInfo();
				UpdatePanelSelected(_currentPart);
				Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			}
			else if (_state == BikesUpgradePanelState.WAITING_REAL_PURCHASE_FULL_UPGRADE)
			{
				Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
				
				if (TeamOverviewPanel.Instance != null)
				{
					TeamOverviewPanel.Instance.ShopClicked();
				}else if (OutTourView.Instance != null)
				{
					OutTourView.Instance.ShopClicked();
				}
			}
			
			// Runs after any confirmed popup, including the shop ones, so the event repeats each
			// time a confirmation happens while no parts remain.
			if (Singleton<GameDataManager>.Instance.BikeStaticData.GetNumberOfRemainingParts(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData) == 0)
			{
				Dictionary<string, string> shopStoreParams = new Dictionary<string, string>();
				shopStoreParams.Add("stages_played", Singleton<FlurryDataHelper>.Instance.StagesPlayed.ToString());
				FlurryPluginManager.LogEvent("upgrade_reached_full", shopStoreParams);
			}			
		}

		// Reached on both confirm and cancel, so the panel never stays locked after a popup.
		_state = BikesUpgradePanelState.IDLE;
	}
	
	// For TEST purposses ONLY.
	
	private void Test_AddExtraMoney(GameObject button)
	{
		if (Globals.DEBUG_BUILD)
		{
			// Debug only: adds money and saves it at once so it persists.
			Singleton<GameDataManager>.Instance.PlayerStateData.Money += 1000000;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}
	}
	
	private void Test_RemoveMoney(GameObject button)
	{
		if (Globals.DEBUG_BUILD)
		{
			Singleton<GameDataManager>.Instance.PlayerStateData.Money = 0;
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
		}
	}
	
	private void Test_ResetBike(GameObject button)
	{
		if (Globals.DEBUG_BUILD)
		{
			// Resets the bike, saves, then refreshes the info before the selected panel, so the
			// level label text is current.
			Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Reset();
			Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
			UpdatePanelInfo();
			// If no part type was chosen yet, _currentPartType keeps its default value.
			_currentPart = Singleton<GameDataManager>.Instance.BikeStaticData.GetNextPart(_currentPartType,Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(_currentPartType));
			UpdatePanelSelected(_currentPart);
		}
	}

	private void Test_SetAverageBike(GameObject button)
	{		
		// Toggles a global flag that other code reads; the button then shows the new mode.
		Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE = !Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE;
				
		UpdateTest_AverageButtonState(button);
	}
	
	private void UpdateTest_AverageButtonState(GameObject button)
	{
		button.SetActive(false);
		
		UISprite buttonSprite = button.GetComponent<UISprite>();
		
		if (buttonSprite != null)
		{
			// Magenta marks the average-bike mode and red the normal mode.
			buttonSprite.color = Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE ? Color.magenta : Color.red;
		}
		
		// Expects the label as the button's first child.
		Transform labelTransform = button.transform.GetChild(0);
		
		if (labelTransform != null)
		{
			UILabel label = labelTransform.gameObject.GetComponent<UILabel>();

			if (label != null)
			{
				label.text = Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE ? "Ingame Avg Bike" : "Ingame Normal Bike";
			}
		}
		
		button.SetActive(true);
	}
}
