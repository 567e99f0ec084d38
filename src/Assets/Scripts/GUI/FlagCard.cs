/*
 * Shows one nationality card in the flag picker, with its localized name and a flag sprite. A card
 * matching the player's chosen team nationality is locked and shows the already-assigned info
 * instead of the assign button. Press animations and clicks apply only to cards that are neither
 * locked nor empty, and a click passes the nationality to TeamPanel.ReplacePlayerTeamNationality.
 */
using System;
using UnityEngine;

/// <summary>
/// Flag card.
/// </summary>
public class FlagCard : MonoBehaviour {
	public TeamPanel TeamPanel;

	public UILabel TitleLabel;
	public UISprite FlagSprite;
	public UISprite Background;
	public UIButton ButtonComponent;

	public GameObject AssignButton;
	public UISprite AssignButtonBackground;
	public UILabel AssignButtonLabel;

	public GameObject AlreadyAssignedInfoParent;
	public UISprite AlreadyAssignedInfoFade;
	public UILabel AlreadyAssignedInfoLabel;
	public UISprite AlreadyAssignedInfoIcon;

	public Animation CardContainerAnimationComponent;

	public Nationality CurrentNationality;

	/// <summary>
	/// When true, the card is hidden and ignores input until SetNationality is called.
	/// </summary>
	private bool isEmpty;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// Keeps the last frame of the pressed or released pose instead of snapping back.
		CardContainerAnimationComponent.wrapMode = WrapMode.ClampForever;
	}

	void OnEnable() {
		CardContainerAnimationComponent.gameObject.transform.localScale = Vector3.one;
	}
	
	public void SetEmpty() {
		isEmpty = true;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the nationality.
	/// </summary>
	/// <param name="nationality">Nationality.</param>
	public void SetNationality(Nationality nationality) {
		CurrentNationality = nationality;
		
		isEmpty = false;
		
		// The card is hidden while it is refilled and is shown again at the end. isEmpty was just
		// cleared, so it ends up active.
		gameObject.SetActive(false);

		TitleLabel.text = Helpers.GetLocalizedNationality(CurrentNationality).ToUpper();

		// The sprite name is the enum's integer value plus "_big", so value 7 gives "7_big".
		FlagSprite.spriteName = ((int)CurrentNationality) + "_big";

		bool playerDefinedNationalityLocked = Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamNationality == CurrentNationality;
	
		AlreadyAssignedInfoParent.SetActive(playerDefinedNationalityLocked);
		AssignButton.SetActive(!playerDefinedNationalityLocked);

		// Both flags are set so that a locked card neither reacts nor looks clickable.
		ButtonComponent.enabled = ButtonComponent.isEnabled = !playerDefinedNationalityLocked;
		
		HighlightCard();

		CardContainerAnimationComponent.gameObject.transform.localScale = Vector3.one;
		
		gameObject.SetActive(!isEmpty);
	}

	/// <summary>
	/// Ons the press.
	/// </summary>
	/// <param name="isPressed">If set to <c>true</c> is pressed.</param>
	public void OnPress(bool isPressed) {
		if(!AlreadyAssignedInfoParent.activeSelf && !isEmpty) {
			CardContainerAnimationComponent.Stop();
			
			if(isPressed) {
				CardContainerAnimationComponent.Play("CardPressed");
			} else {
				CardContainerAnimationComponent.Play("CardReleased");
			}
		}
	}

	/// <summary>
	/// Cards the clicked.
	/// </summary>
	public void CardClicked() {
		if(!AlreadyAssignedInfoParent.activeSelf && !isEmpty) {
			TeamPanel.ReplacePlayerTeamNationality(CurrentNationality);
		}
	}
	
	public bool IsEmpty() {
		return isEmpty;
	}
	
	/// <summary>
	/// Changes flag appearance to have a bright flag
	/// </summary>
	public void HighlightCard() {
		TitleLabel.color = Color.white;
		FlagSprite.color = Color.white;
		Background.color = Color.white;
		
		AssignButtonBackground.color = Color.white;
		AssignButtonLabel.color = Color.white;
		
		AlreadyAssignedInfoFade.color = new Color(0, 0, 0, 0.78f);
		AlreadyAssignedInfoLabel.color = new Color(0.96f, 0.886f, 0.2f);
		AlreadyAssignedInfoIcon.color = Color.white;
	}
}
