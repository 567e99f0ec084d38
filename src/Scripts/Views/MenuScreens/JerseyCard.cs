/*
 * Card showing one team jersey in the jersey picker. SetJersey fills the card and picks one of
 * three states: assigned (info shown, buttons hidden, card not clickable), bought but not assigned
 * (assign button), or not bought (buy button). Presses and clicks are ignored while the assigned
 * info is showing; otherwise a click passes the jersey to TeamPanel. During the SELECT_TEAM_JERSEY
 * tutorial step the button glows are switched on. The help-screen methods force a demo state,
 * which UnhiglightForHelpScreen undoes by rebuilding the card.
 */
using UnityEngine;

public class JerseyCard : MonoBehaviour 
{
	public JerseyStaticData JerseyStaticData;
	public TeamPanel TeamPanel;
	
	// UI Components
	public UILabel JerseyTitleLabel;
	public UISprite JerseySprite;
	public UISprite Background, Fade;
	public UIButton ButtonComponent;
	
	public GameObject AssignButton;
	public UISprite AssignButtonBackground;
	public UILabel AssignButtonLabel;
	
	public GameObject BuyButton;
	public UISprite BuyButtonBackground, BuyButtonIcon;
	public UILabel BuyButtonCostLabel;
	
	public GameObject AlreadyAssignedInfoParent;
	
	public Animation AnimationComponent;
	public GameObject BuyButtonGlow;
	public GameObject AssignButtonGlow;
	
	#region Unity API
    // Use this for initialization
	void Start () 
	{
		// ClampForever holds the last frame of the press and release animations, while the glows
		// loop.
		AnimationComponent.wrapMode = WrapMode.ClampForever;
		BuyButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.Loop;
		AssignButtonGlow.GetComponent<Animation>().wrapMode = WrapMode.Loop;
	}
    
    void OnEnable() 
	{
		// Undoes any scale left over from the press animation each time the card is shown.
		AnimationComponent.gameObject.transform.localScale = Vector3.one;
	}
	
	void Update()
	{
		// The buy glow also needs the jersey to be affordable with the player's current money.
		BuyButtonGlow.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep == OutTourController.TutorialOutTour_States.SELECT_TEAM_JERSEY 
			&& this.JerseyStaticData != null && this.JerseyStaticData.Cost <= Singleton<GameDataManager>.Instance.PlayerStateData.Money) ;
		AssignButtonGlow.SetActive(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep == OutTourController.TutorialOutTour_States.SELECT_TEAM_JERSEY);
	}
    #endregion
	
	public void SetJersey(JerseyStaticData jerseyStaticData){
		JerseyStaticData = jerseyStaticData;
		
		// The card is switched off while it is being filled and switched back on only for a
		// non-null jersey, which runs OnEnable again.
		gameObject.SetActive(false);
		// Wider screens get a larger card: 1920x1080 gives a ratio of about 1.78 and a scale of
		// 1.18, while 1024x768 gives about 1.33 and a scale of 1.1.
		float scale = (float)Screen.width / (float)Screen.height > 1.5f ? 1.18f : 1.1f;
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
		
		if (JerseyStaticData != null){
			JerseyTitleLabel.text = JerseyStaticData.Name.ToUpper();
			JerseySprite.spriteName = "team_jersey_" + JerseyStaticData.JerseyDataId.ToString();
	
			var league = JerseyStaticData.League;
			Background.spriteName = league == LeagueCategory.GOLD ? "gold_jersey_bg" : (league == LeagueCategory.SILVER ? "silver_jersey_bg" : "bronze_jersey_bg");
			Fade.spriteName = Background.spriteName + "_fade";
			
			bool isBought = GameDataManager.Instance.PlayerStateData.BoughtJerseysIds.Contains(JerseyStaticData.JerseyDataId);
			bool isAssigned = GameDataManager.Instance.PlayerStateData.PlayerDefinedTeamJersey.JerseyDataId == jerseyStaticData.JerseyDataId;
			
			AlreadyAssignedInfoParent.SetActive(isAssigned);
			BuyButton.SetActive(!isAssigned && !isBought);
			BuyButtonCostLabel.text = JerseyStaticData.Cost.ToString("### ### ###");
			// An assigned card has its button turned off through both the component's enabled flag
			// and the button's isEnabled.
			ButtonComponent.enabled = ButtonComponent.isEnabled = !isAssigned;			
			AssignButton.SetActive(!isAssigned && isBought);
		}
		
		HighlightElements();
		AnimationComponent.gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(JerseyStaticData != null);
	}
	
	public void OnPress(bool isPressed)
	{
		if (!AlreadyAssignedInfoParent.activeSelf)
		{
			AnimationComponent.Stop();
			if (isPressed)
			{
				AnimationComponent.Play("CardPressed");
			}
			else
			{
				AnimationComponent.Play("CardReleased");
			}
		}
	}
	
	public void CardClicked()
	{
		if (!AlreadyAssignedInfoParent.activeSelf)
		{
			TeamPanel.ReplacedJerseyCardClicked(JerseyStaticData);
		}
	}
	
	#region Help Screen
	
	public void HighlightForHelpScreen(bool forceAssignButton)
	{
		HighlightElements();
		
		// Shows a fixed sample cost and either the buy or the assign button, whatever the jersey's
		// real state.
		AlreadyAssignedInfoParent.SetActive(false);
		BuyButton.SetActive(!forceAssignButton);
		BuyButtonCostLabel.text = "20 000";
		AssignButton.SetActive(forceAssignButton);
	}
	
	private void HighlightElements()
	{
		// Set elements as enabled
		JerseyTitleLabel.color = Color.black;
		JerseyTitleLabel.effectColor = new Color(1, 1, 1, 0.64f);
		JerseySprite.color = Color.white;
		Background.color = Color.white;
	
		BuyButtonCostLabel.color = Color.white;
		BuyButtonCostLabel.effectColor = Color.black;
		
		AssignButtonBackground.color = Color.white;
		AssignButtonLabel.color = Color.white;
		
		BuyButtonBackground.color = Color.white;
		BuyButtonIcon.color = Color.white;
		BuyButtonCostLabel.color = Color.white;
		BuyButtonCostLabel.effectColor = Color.black;
	}
	
	public void UnhiglightForHelpScreen()
	{
		SetJersey(JerseyStaticData);
	}
	
	#endregion
}
