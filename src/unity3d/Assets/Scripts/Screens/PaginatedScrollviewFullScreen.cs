/*
 * Runs a full-screen shop list on top of the paginated scroll view, with five filter tabs and a
 * live money readout. Start scales the element width to the device aspect ratio before the base
 * setup runs. Each filter click first checks the current tutorial step, then may return early or
 * report a tutorial action, and otherwise stores the filter and calls the virtual UpdateFiltering
 * hook. UpdateFilterButtonsState reads the stored filter and the same tutorial steps, then draws
 * each tab as highlighted, normal or locked through SetButtonState.
 */
using UnityEngine;

public class PaginatedScrollviewFullScreen : PaginatedScrollview
{
	public UIImageButton AllButton;
	public UIImageButton GoldButton;
	public UIImageButton SilverButton;
	public UIImageButton BronzeButton;
	public UIImageButton OwnedButton;

	public UIButton AllButtonLabelButtonComponent;
	public UIButton GoldButtonLabelButtonComponent;
	public UIButton SilverButtonLabelButtonComponent;
	public UIButton BronzeButtonLabelButtonComponent;
	public UIButton OwnedButtonLabelButtonComponent;

	public UILabel AllButtonLabel;
	public UILabel GoldButtonLabel;
	public UILabel SilverButtonLabel;
	public UILabel BronzeButtonLabel;
	public UILabel OwnedButtonLabel;
	public UILabel CurrencyLabel;

	/// <summary>
	/// The current filter, set by the click handlers and read by UpdateFilterButtonsState to choose
	/// the highlighted tab.
	/// </summary>
	protected ShopFilteringType filtering;
	/// <summary>
	/// The money value last written to CurrencyLabel; starting at -1 makes the first Update write
	/// the label unless the balance is itself -1.
	/// </summary>
	private int currencyLabelValue = -1;

	protected override void Start()
	{
		// Element width is scaled by how much wider the screen is than this reference ratio: for
		// 1920x1080, 1.778 / 1.34 ≈ 1.327, so a width of 300 becomes 398 after the int cast
		// truncates.
		float aspectRatio = 1.34f;
		float deviceAspectRatio = (float)Screen.width / (float)Screen.height;
		float deviceOver = deviceAspectRatio / aspectRatio;
		
		ElementWidth = (int)(ElementWidth * deviceOver);

		// This runs after the width change, so the base Start sees the scaled ElementWidth.
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
		
		// The label is only rewritten when the balance differs from the cached value.
		if (currencyLabelValue != Singleton<GameDataManager>.Instance.PlayerStateData.Money)
		{
			CurrencyLabel.text = Singleton<GameDataManager>.Instance.PlayerStateData.Money.ToString();
			currencyLabelValue = Singleton<GameDataManager>.Instance.PlayerStateData.Money;
		}
	}

	/// <summary>
	/// This filter is ignored during both the buy-rider and exchange-with-leader tutorial steps;
	/// steps are only checked when a MenuController exists.
	/// </summary>
	public void AllFilterButtonClicked()
	{
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
				return;
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
				return;

		filtering = ShopFilteringType.ALL;
		UpdateFiltering();
	}

	/// <summary>
	/// Gold stays usable during the buy-rider step and is blocked only during exchange-with-leader.
	/// </summary>
	public void GoldFilterButtonClicked()
	{
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
				return;
		filtering = ShopFilteringType.GOLD;
		UpdateFiltering();
	}

	public void SilverFilterButtonClicked()
	{
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
				return;
		// The press is reported to the tutorial before the filter changes.
		if (MenuController.Instance != null)
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_PRESS_SILVER_FILTER);

		filtering = ShopFilteringType.SILVER;
		UpdateFiltering();
	}

	public void BronzeFilterButtonClicked()
	{
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
				return;
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
				return;
		
		filtering = ShopFilteringType.BRONZE;
		UpdateFiltering();
	}

	public void OwnedFilterButtonClicked()
	{
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
				return;
		if (MenuController.Instance != null)
			if (Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
				return;
		if (MenuController.Instance != null)
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_PRESS_OWNED_FILTER);
		
		filtering = ShopFilteringType.OWNED;
		UpdateFiltering();
	}

	/// <summary>
	/// Forwards to whichever shop host exists, preferring TeamOverviewPanel; if neither exists,
	/// nothing happens.
	/// </summary>
	public void ShopButtonClicked()
	{
		if (TeamOverviewPanel.Instance != null)
			TeamOverviewPanel.Instance.ShopClicked();
		else if (OutTourView.Instance != null)
			OutTourView.Instance.ShopClicked();
	}

	protected virtual void UpdateFiltering()
	{
	}

	/// <summary>
	/// Lock rules mirror the click handlers: during buy-rider, All, Bronze and Owned are locked
	/// while Gold and Silver stay open; during exchange-with-leader, all five are locked.
	/// </summary>
	public void UpdateFilterButtonsState()
	{
		bool disableAll = MenuController.Instance != null && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER;
		bool disableGold = MenuController.Instance != null && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER;

		SetButtonState(AllButton, AllButtonLabel, AllButtonLabelButtonComponent, filtering == ShopFilteringType.ALL, disableAll || disableGold);
		SetButtonState(GoldButton, GoldButtonLabel, GoldButtonLabelButtonComponent, filtering == ShopFilteringType.GOLD, disableGold);
		SetButtonState(SilverButton, SilverButtonLabel, SilverButtonLabelButtonComponent, filtering == ShopFilteringType.SILVER, disableGold);
		SetButtonState(BronzeButton, BronzeButtonLabel, BronzeButtonLabelButtonComponent, filtering == ShopFilteringType.BRONZE, disableAll || disableGold);
		SetButtonState(OwnedButton, OwnedButtonLabel, OwnedButtonLabelButtonComponent, filtering == ShopFilteringType.OWNED, disableAll || disableGold);
	}

	/// <summary>
	/// The object is switched off first and back on last, so its enable callbacks run again with
	/// the new sprites and colors in place.
	/// </summary>
	private void SetButtonState(UIImageButton button, UILabel label, UIButton buttonComponent, bool isHighlighted, bool isLocked = false)
	{
		button.gameObject.SetActive(false);

		// A locked tab is never drawn highlighted, even when it is the current filter.
		if (isLocked)
		{
			isHighlighted = false;
		}

		button.normalSprite = isHighlighted ? "shop_top_menu_yellow-button" : "shop_top_menu_bg_2";
		// Locked tabs keep the plain background on hover and press, so they give no visual
		// feedback.
		button.hoverSprite = isLocked ? "shop_top_menu_bg_2" : "shop_top_menu_yellow-button";
		button.pressedSprite = isLocked ? "shop_top_menu_bg_2" : "shop_top_menu_yellow-button";
		button.disabledSprite = isHighlighted ? "shop_top_menu_yellow-button" : "shop_top_menu_bg_2";

		Color texLockedColor = new Color(0.443f, 0.443f, 0.443f);

		// Text is black on the highlighted tab, grey when locked and white otherwise; hover and
		// press turn it black unless the tab is locked.
		label.color = isHighlighted ? Color.black : isLocked ? texLockedColor : Color.white;
		buttonComponent.defaultColor = isHighlighted ? Color.black : isLocked ? texLockedColor : Color.white;
		buttonComponent.hover = isLocked ? texLockedColor : Color.black;
		buttonComponent.pressed = isLocked ? texLockedColor : Color.black;
		buttonComponent.disabledColor = isHighlighted ? Color.black : isLocked ? texLockedColor : Color.white;

		button.gameObject.SetActive(true);
	}
}
