/*
 * Popup that offers one jersey for purchase. Show fills the labels and background from the
 * jersey's data and activates the popup, or hides it when given null. A successful purchase hands
 * the jersey to the team panel and closes the popup. A failed one opens a confirmation, and if the
 * player confirms, this class, acting as its delegate, sends them to the shop through whichever
 * overview screen instance exists.
 */
using UnityEngine;

public class JerseyBuyPopup : MonoBehaviour, ConfirmationPopupDelegate
{
	public JerseyShopPopup JerseyShopPopup;
	public UILabel JerseyNameLabel;
	public UILabel CostLabel;
	public UISprite JerseySprite;
	public UISprite Background;
	
    private JerseyStaticData currentJersey;
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void Show(JerseyStaticData jerseyStaticData)
	{
		currentJersey = jerseyStaticData;
		if (currentJersey != null)
		{
			gameObject.SetActive(true);
			JerseyNameLabel.text = jerseyStaticData.Name.ToUpper();
			// Groups the cost's digits in threes separated by spaces.
			CostLabel.text = currentJersey.Cost.ToString("### ### ###");
			JerseySprite.spriteName = "team_jersey_" + currentJersey.JerseyDataId;
			// Any league other than gold or silver gets the bronze background.
			Background.spriteName = (jerseyStaticData.League == LeagueCategory.GOLD 
				? "gold_jersey_bg" : (jerseyStaticData.League == LeagueCategory.SILVER ? "silver_jersey_bg" : "bronze_jersey_bg"));
		}
		else{
			gameObject.SetActive(false);
		}
	}
	
	public void BuyButtonClicked()
	{
		SoundManager.Instance.PlaySound("MENU_SELECT", false);
        if(GameDataManager.Instance.BuyJersey(currentJersey, true))
        {
			// Passes the bought jersey to the team panel as if its card had been clicked.
			JerseyShopPopup.TeamPanel.ReplacedJerseyCardClicked(currentJersey);
			Show(null);
        }
        else
        {
            string titleMessage = Localization.instance.Get("ID_NOT_ENOUGH_MONEY");
			string mainMessage = Localization.instance.Get("ID_CONFIRMATION_GET_MORE");
			ConfirmationPopup.Instance.Show(titleMessage, mainMessage, this);
        }
	}
	
	public void CloseButtonClicked()
	{
		SoundManager.Instance.PlaySound("MENU_SELECT", false);
		Show(null);
	}	
	
	#region ConfirmationPopupDelegate
	
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		if (confirmed){
			SoundManager.Instance.PlaySound("MENU_SELECT", false);
			if (TeamOverviewPanel.Instance != null)
			{
				TeamOverviewPanel.Instance.ShopClicked();
			}
			else
			{
				if (OutTourView.Instance != null)
				{
					OutTourView.Instance.ShopClicked();
				}	
			}
		}	
	}
	#endregion
}
