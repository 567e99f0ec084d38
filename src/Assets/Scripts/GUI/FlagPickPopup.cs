using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Flag pick popup.
/// </summary>
public class FlagPickPopup : PaginatedScrollview {
	public TeamPanel TeamPanel;
	public GameObject FlagCardsParent;
	public GameObject CloseButton;

	private List<Nationality> currentlyDisplayedFlags = new List<Nationality>();

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected void Start() {
		Init();
		
		UpdateFiltering();
		
		// Cards must exist and be filled before the base scroll view starts.
		base.Start();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	protected void Update() {
		base.Update();
	}
	
	/// <summary>
	/// Init this instance. we add 2* to create the panning effect..
	/// </summary>
	private void Init() {
		scrollableElementsList = new List<MonoBehaviour>();

		int amount = PageColumnsCount * PageRowsCount;

		// Two pages of cards are built, so one page can be filled while the other is visible
		// during panning.
		for(int i = 0; i < amount * 2; i++) {
			GameObject cardContainerObject = Instantiate(TeamPanel.FlagCardPrefab) as GameObject;
			cardContainerObject.transform.parent = FlagCardsParent.transform;
            cardContainerObject.transform.localPosition = Vector3.zero;
			cardContainerObject.transform.localScale = Vector3.one;
			
			FlagCard flagCard = cardContainerObject.GetComponent<FlagCard>();
			flagCard.TeamPanel = TeamPanel;
			
			scrollableElementsList.Add(flagCard);
		}
	}

	/// <summary>
	/// Show the specified show.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void Show(bool show = true) {
		gameObject.SetActive(show);

		if(show) {
			UpdateFiltering();
		}

		if(show && OutTourController.Instance != null) {
			OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.SET_TEAM_NATIONALITY);
		}

		if(!show && OutTourController.Instance != null) {
			OutTourController.Instance.VerifyTutorialAction(OutTourController.TutorialOutTour_States.SET_TEAM_NATIONALITY_PICKING_FLAG);
		}

		// Close is shown outside the out-tour scene, and inside it only once that tutorial is
		// finished or past step 4.
		CloseButton.SetActive(OutTourController.Instance == null || Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourFinished || (int)Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialOutTourCurrentStep > 4);
	}
	
	/// <summary>
	/// Updates the filtering.
	/// </summary>
	private void UpdateFiltering() {
		ResetPositions();

		// The flag list is built once, sorted by localized name, and reused on every later call.
		if(currentlyDisplayedFlags == null || currentlyDisplayedFlags.Count == 0) {
			currentlyDisplayedFlags = new List<Nationality>();

			foreach (Nationality nationality in Enum.GetValues(typeof(Nationality))) {
				if(nationality != Nationality.QUESTIONMARK) {
					currentlyDisplayedFlags.Add(nationality);
				}
			}
			
			currentlyDisplayedFlags = currentlyDisplayedFlags.OrderBy(n => Localization.Localize(n.ToString().ToUpper())).ToList();
		}

		bool panningNeeded = currentlyDisplayedFlags.Count % 2 != 0;

		for(int i = 0; i < scrollableElementsList.Count; i++) {
			// Cards map cyclically onto the flags, with one empty padding slot when the count is
			// odd. When all flags fit on one page, the card index is used directly and the extra
			// cards stay empty.
			int index = i % (currentlyDisplayedFlags.Count + (panningNeeded ? 1 : 0));

			if(currentlyDisplayedFlags.Count <= PageColumnsCount * PageRowsCount) {
				index = i;
			}

			if(index >= 0 && index < currentlyDisplayedFlags.Count) {
				(scrollableElementsList[i] as FlagCard).SetNationality(currentlyDisplayedFlags[index]);
			} else {
				(scrollableElementsList[i] as FlagCard).SetEmpty();
			}
		}
		
		// For example, 13 flags on a 3x2 page give 3 pages.
		int pages = Mathf.CeilToInt((float)currentlyDisplayedFlags.Count / (float)(PageColumnsCount * PageRowsCount));
		SetNumberOfPages(pages);
	}

	/// <summary>
	/// Updates the state of the cards. called when one card has changed.
	/// </summary>
	public void UpdateCardsState() {
		for(int i = 0; i < scrollableElementsList.Count; i++) {
			FlagCard flagCard = scrollableElementsList[i] as FlagCard;

			if(flagCard.IsEmpty()) {
				flagCard.SetEmpty();
			} else {
				// Reapplying the nationality refreshes the lock state after the player's
				// nationality changes.
				flagCard.SetNationality(flagCard.CurrentNationality);
			}
		}
	}

	/// <summary>
	/// Replaces the element with different data.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="panningLeft">If set to <c>true</c> panning left.</param>
	protected override void ReplaceElementWithDifferentData(MonoBehaviour data, bool panningLeft) {
		FlagCard card = data as FlagCard;

		int amount = PageColumnsCount * PageRowsCount;
		int pages = Mathf.CeilToInt((float)currentlyDisplayedFlags.Count / (float)amount);
		int index = scrollableElementsList.IndexOf(data);//index of the cell on scrool view
		// This is half the flag count rounded up, so twice it is the count padded to even. For
		// example, 13 flags give 7 and a wrap of 14.
		int panningOffset = currentlyDisplayedFlags.Count % 2 == 0 ? currentlyDisplayedFlags.Count / 2 : (currentlyDisplayedFlags.Count + 1) / 2;//what panning to do update a cell base on the number of cells to display
		int elementIndexToDisplay = 0;

		if(pages != 1) {
			// The neighbour is the card one column (PageRowsCount slots) away in the ring of card
			// objects.
			int prevCardIndexInScrollView = (index + (panningLeft ? -PageRowsCount : PageRowsCount) + scrollableElementsList.Count) % (scrollableElementsList.Count);
			FlagCard prevCard = scrollableElementsList[prevCardIndexInScrollView] as FlagCard;
			
			int prevCardDataIndex = prevCard.IsEmpty() ? -1 : currentlyDisplayedFlags.IndexOf(prevCard.CurrentNationality);
			
			if(prevCardDataIndex < 0) {
				// An empty neighbour counts as the padding slot just past the last flag.
				prevCardDataIndex = currentlyDisplayedFlags.Count;
			}
			
			// For example, with 13 flags, 2 rows, a neighbour at 12 and panning left: (12 + 2 +
			// 14) % 14 = 0.
			elementIndexToDisplay = (prevCardDataIndex + (panningLeft ? PageRowsCount : - PageRowsCount) + panningOffset * 2) % (panningOffset * 2);
		} else {
			elementIndexToDisplay = (index % amount);
		}

		if(elementIndexToDisplay >= 0 && elementIndexToDisplay < currentlyDisplayedFlags.Count) {
			card.SetNationality(currentlyDisplayedFlags[elementIndexToDisplay]);
		} else {
			card.SetEmpty();
		}
	}

	/// <summary>
	/// Gets the element page.
	/// </summary>
	/// <returns>The element page.</returns>
	/// <param name="element">Element.</param>
	protected override int GetElementPage(MonoBehaviour element) {
		int amount = PageColumnsCount * PageRowsCount;
		int pages = GetPagesCount();

		FlagCard card = element as FlagCard;
		int index = card.IsEmpty() ? -1 : currentlyDisplayedFlags.IndexOf(card.CurrentNationality);
		// Empty cards report a page one past the last.
		int page = index < 0 ? pages : GetPageFromElementIndex(index, amount, pages);

		return page;
	}
	
	/// <summary>
	/// Gets the page count.
	/// </summary>
	/// <returns>The page count.</returns>
	protected override int GetPagesCount() {
		int amount = PageColumnsCount * PageRowsCount;
		int pages = Mathf.CeilToInt((float)currentlyDisplayedFlags.Count / (float)amount);

		return pages;
	}

	/// <summary>
	/// Closes the button clicked.
	/// </summary>
	public void CloseButtonClicked() {
		Show(false);
	}

	/// <summary>
	/// Shows the help window.
	/// </summary>
	public void ShowHelp() {
		HelpController.Instance.ShowPanel(20);
	}

	/// <summary>
	/// Highlights the cards.
	/// </summary>
	public void HighlightCards() {
		for(int i = 0; i < scrollableElementsList.Count; i++) {
			(scrollableElementsList[i] as FlagCard).HighlightCard();
		}
	}
}
