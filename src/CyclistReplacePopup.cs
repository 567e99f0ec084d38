using System;
using UnityEngine;

/// <summary>
/// Side-by-side comparison of the current rider and the rider that would replace it, used for both
/// buying and assigning. It is the delegate of the not-enough-money popup, so the answer comes back
/// to popupDismissedWithConfirmation.
/// </summary>
public class CyclistReplacePopup : MonoBehaviour, ConfirmationPopupDelegate
{
	/// <summary>
	/// background/ parent
	/// </summary>
	public CyclistShopPopup CyclistShopPopup;
	/// <summary>
	/// title label
	/// </summary>
	public UILabel TitleLabel;
	/// <summary>
	/// bonus money label (sell)
	/// </summary>
	public UILabel AdditionalBuyLabel;
	/// <summary>
	/// name label for new rider
	/// </summary>
	public UILabel NameLabelNew;
	/// <summary>
	/// value label for new rider
	/// </summary>
	public UILabel ValueLabelNew;
	/// <summary>
	/// speciality label for new rider
	/// </summary>
	public UILabel SpecialityLabelNew;
	/// <summary>
	/// flag sprite for new rider
	/// </summary>
	public UISprite FlagSpriteNew;
	/// <summary>
	/// age label for new rider
	/// </summary>
	public UILabel AgeLabelNew;
	/// <summary>
	/// power bar for new rider
	/// </summary>
	public TeamPanelProgressBar PowerBarNew;
	/// <summary>
	/// heart bar for new rider
	/// </summary>
	public TeamPanelProgressBar HeartrateBarNew;
	/// <summary>
	/// speed bar for new rider
	/// </summary>
	public TeamPanelProgressBar SpeedBarNew;
	/// <summary>
	/// endurance bar for new rider
	/// </summary>
	public TeamPanelProgressBar EnduranceBarNew;
	/// <summary>
	/// background for new rider
	/// </summary>
	public UISprite BackgroundNew;
	/// <summary>
	/// name label for current rider
	/// </summary>
	public UILabel NameLabel;
	/// <summary>
	/// value label for current rider
	/// </summary>
	public UILabel ValueLabel;
	/// <summary>
	/// speciality label for current rider
	/// </summary>
	public UILabel SpecialityLabel;
	/// <summary>
	/// flag sprite for current rider
	/// </summary>
	public UISprite FlagSprite;
	/// <summary>
	/// age label for current rider
	/// </summary>
	public UILabel AgeLabel;
	/// <summary>
	/// power bar for current rider
	/// </summary>
	public TeamPanelProgressBar PowerBar;
	/// <summary>
	/// heart bar for current rider
	/// </summary>
	public TeamPanelProgressBar HeartrateBar;
	/// <summary>
	/// speed bar for current rider
	/// </summary>
	public TeamPanelProgressBar SpeedBar;
	/// <summary>
	/// endurance bar for current rider
	/// </summary>
	public TeamPanelProgressBar EnduranceBar;
	/// <summary>
	/// background for current rider
	/// </summary>
	public UISprite Background;
	/// <summary>
	/// cost label
	/// </summary>
	public UILabel CostLabel;
	/// <summary>
	/// parent with buy button
	/// </summary>
	public GameObject BuyButtonParent;
	/// <summary>
	/// parent with assign button
	/// </summary>
	public GameObject AssignButtonParent;
	/// <summary>
	/// buy button glow for tutorial
	/// </summary>
	public GameObject BuyButtonGlow;
	/// <summary>
	/// new rider (one to buy or to assign)
	/// </summary>
	private CyclistStaticData newCyclist;
	/// <summary>
	/// old rider (one to replace)
	/// </summary>
	private CyclistStaticData currentCyclist;

	#region Unity functions

	/// <summary>
	/// Executed only once at the beggining
	/// </summary>
	private void Start()
	{
		// PingPong makes the tutorial glow pulse back and forth instead of stopping after one
		// play.
		BuyButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
	}

	/// <summary>
	/// Executed everytime the gameobject is enabled
	/// </summary>
	private void OnEnable()
	{
		// The glow and info box appear only on the REST_DAY_BUY_RIDER tutorial step. Without a
		// MenuController the tutorial check is skipped.
		if (MenuController.Instance != null && GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
		{
			MenuController.Instance.SetInfoBoxMessage(true, "ID_TUTORIAL_OUTGAME_INTOUR_REST_DAY_TEXT_6", null, string.Empty, string.Empty);
			this.BuyButtonGlow.SetActive(true);
		}
		else
		{
			this.BuyButtonGlow.SetActive(false);
		}
	}

	/// <summary>
	/// Executed everytime the gameobject is disabled
	/// </summary>
	private void OnDisable()
	{
		// The info box is cleared only on the tutorial step that opened it.
		if (MenuController.Instance != null && GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
		{
			MenuController.Instance.SetInfoBoxMessage(false, null, null);
		}
		// The glow is always turned off, so it can never stay lit the next time the popup opens on
		// another step.
		this.BuyButtonGlow.SetActive(false);
	}

	/// <summary>
	/// Executed once per frame
	/// </summary>
	private void Update()
	{
		
	}

	#endregion Unity functions

	/// <summary>
	/// Shows up the panel
	/// </summary>
	/// <param name="currentCyclistData"></param>
	/// <param name="newCyclistData"></param>
	/// <param name="toBuy"></param>
	public void Show(CyclistStaticData currentCyclistData, CyclistStaticData newCyclistData, bool toBuy = false)
	{
		// A null for either rider hides the popup, which is how Show(null, null) closes it.
		if (currentCyclistData != null && newCyclistData != null)
		{
			this.gameObject.SetActive(true);
			this.currentCyclist = currentCyclistData;
			this.newCyclist = newCyclistData;
			// "{1}" in the title is replaced with the current rider's name, looked up in
			// CyclistNames by CyclistId.
			this.TitleLabel.text = Localization.Localize("ID_CYCLIST_SHOP_POPUP_REPLACE_POPUP_TITLE").Replace("{1}", GameDataManager.Instance.PlayerStateData.CyclistNames[this.currentCyclist.CyclistId]);
			this.AdditionalBuyLabel.text = toBuy ? Localization.Localize("ID_CYCLIST_SHOP_POPUP_BUY_POPUP_ADDITIONAL_TEXT").Replace("{1}", GameDataManager.Instance.PlayerStateData.CyclistNames[this.newCyclist.CyclistId]) : string.Empty;
			// Digits are grouped by spaces, e.g. 1500000 becomes "1 500 000".
			this.CostLabel.text = newCyclistData.Cost.ToString("### ### ###");
			this.BuyButtonParent.SetActive(toBuy);
			this.AssignButtonParent.SetActive(!toBuy);
			// The new rider's bars are scaled to the higher of the two riders' values for each
			// stat.
			float maxStrenght = this.newCyclist.StrengthParam > this.currentCyclist.StrengthParam ? this.newCyclist.StrengthParam : this.currentCyclist.StrengthParam;
			float maxCardio = this.newCyclist.CardioParam > this.currentCyclist.CardioParam ? this.newCyclist.CardioParam : this.currentCyclist.CardioParam;
			float maxSpeed = this.newCyclist.SpeedParam > this.currentCyclist.SpeedParam ? this.newCyclist.SpeedParam : this.currentCyclist.SpeedParam;
			float maxStamina = this.newCyclist.StaminaParam > this.currentCyclist.StaminaParam ? this.newCyclist.StaminaParam : this.currentCyclist.StaminaParam;
			this.NameLabelNew.text = GameDataManager.Instance.PlayerStateData.CyclistNames[this.newCyclist.CyclistId];
			this.ValueLabelNew.text = this.newCyclist.CyclistOverallValue.ToString();
			this.SpecialityLabelNew.text = Helpers.GetLocalizedCyclistType(this.newCyclist.Type);
			this.FlagSpriteNew.spriteName = ((int)this.newCyclist.Nationality).ToString();
			this.AgeLabelNew.text = this.newCyclist.Age.ToString();
			// The first flag is true when the current rider is stronger, the second when the new
			// rider is. On a tie both are false.
			this.PowerBarNew.SetProgressBarWithoutBikeInfluence(newCyclist.StrengthParam, maxStrenght, maxStrenght > newCyclist.StrengthParam, newCyclist.StrengthParam > currentCyclist.StrengthParam);
			this.HeartrateBarNew.SetProgressBarWithoutBikeInfluence(newCyclist.CardioParam, maxCardio, maxCardio > newCyclist.CardioParam, newCyclist.CardioParam > currentCyclist.CardioParam);
			this.SpeedBarNew.SetProgressBarWithoutBikeInfluence(newCyclist.SpeedParam, maxSpeed, maxSpeed > newCyclist.SpeedParam, newCyclist.SpeedParam > currentCyclist.SpeedParam);
			this.EnduranceBarNew.SetProgressBarWithoutBikeInfluence(newCyclist.StaminaParam, maxStamina, maxStamina > newCyclist.StaminaParam, newCyclist.StaminaParam > currentCyclist.StaminaParam);
			LeagueCategory leagueCategoryNew = newCyclist.LeagueLevel;
			// Any league other than GOLD or SILVER falls back to the bronze background.
			this.BackgroundNew.spriteName = leagueCategoryNew == LeagueCategory.GOLD ? "gold_jersey_bg" : leagueCategoryNew == LeagueCategory.SILVER ? "silver_jersey_bg" : "bronze_jersey_bg";
			this.NameLabel.text = GameDataManager.Instance.PlayerStateData.CyclistNames[this.currentCyclist.CyclistId];
			this.ValueLabel.text = this.currentCyclist.CyclistOverallValue.ToString();
			this.SpecialityLabel.text = Helpers.GetLocalizedCyclistType(this.currentCyclist.Type);
			this.FlagSprite.spriteName = ((int)this.currentCyclist.Nationality).ToString();
			this.AgeLabel.text = this.currentCyclist.Age.ToString();
			// The current rider's bars use their own value as the maximum, so they always draw
			// full with no flags.
			this.PowerBar.SetProgressBarWithoutBikeInfluence(currentCyclist.StrengthParam, currentCyclist.StrengthParam, false, false);
			this.HeartrateBar.SetProgressBarWithoutBikeInfluence(currentCyclist.CardioParam, currentCyclist.CardioParam, false, false);
			this.SpeedBar.SetProgressBarWithoutBikeInfluence(currentCyclist.SpeedParam, currentCyclist.SpeedParam, false, false);
			this.EnduranceBar.SetProgressBarWithoutBikeInfluence(currentCyclist.StaminaParam, currentCyclist.StaminaParam, false, false);
			LeagueCategory leagueCategory = currentCyclist.LeagueLevel;
			this.Background.spriteName = leagueCategory == LeagueCategory.GOLD ? "gold_jersey_bg" : leagueCategory == LeagueCategory.SILVER ? "silver_jersey_bg" : "bronze_jersey_bg";
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Callback for the button to confirm the rider to be bought
	/// </summary>
	public void ConfirmButtonClicked()
	{
		SoundManager.Instance.PlaySound("MENU_SELECT");
		// An owned rider is assigned without buying, because the short-circuit skips BuyCyclist. A
		// false result from BuyCyclist is treated as not enough money.
		if (GameDataManager.Instance.PlayerStateData.BoughtCyclistsIds.Contains(this.newCyclist.CyclistId) || GameDataManager.Instance.BuyCyclist(this.newCyclist))
		{
			this.CyclistShopPopup.TeamPanel.ReplaceCyclistsInTeam(this.currentCyclist, this.newCyclist);
			// The team is updated first, then this popup and the shop close. Closing the shop
			// advances the REST_DAY_BUY_RIDER tutorial step.
			this.Show(null, null);
			this.CyclistShopPopup.Show(false);
		}
		else
		{
			string notEnough = Localization.instance.Get("ID_NOT_ENOUGH_MONEY");
			string getMore = Localization.instance.Get("ID_CONFIRMATION_GET_MORE");
			// Passing this makes popupDismissedWithConfirmation receive the player's answer.
			ConfirmationPopup.Instance.Show(notEnough, getMore, this, false);
		}
	}
	
	/// <summary>
	/// Closes the panel
	/// </summary>
	public void CloseButtonClicked()
	{
		SoundManager.Instance.PlaySound("MENU_SELECT");
		this.Show(null, null);
	}

	/// <summary>
	/// Callback of the confirm popup
	/// </summary>
	/// <param name="confirmed"></param>
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		if (confirmed)
		{
			SoundManager.Instance.PlaySound("MENU_SELECT");
			// The shop is opened through TeamOverviewPanel if it exists, else through OutTourView.
			// If neither exists, nothing happens.
			if (TeamOverviewPanel.Instance != null)
			{
				TeamOverviewPanel.Instance.ShopClicked();
			}
			else if (OutTourView.Instance != null)
			{
				OutTourView.Instance.ShopClicked();
			}
		}
	}
}
