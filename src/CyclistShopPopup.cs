/*
 * Runs the full-screen rider shop as a paged, swipeable grid that reuses a fixed pool of two pages
 * of cards. Start builds the pool, and UpdateFiltering then picks, orders and adjusts the rider
 * list for the tutorial before filling every card. While the player swipes, the base scroll view
 * calls ReplaceElementWithDifferentData, GetElementPage and GetPagesCount, and all three read the
 * same currentlyDisplayedCyclists list. Leader flags compare against the first rider of the
 * single- or multiplayer team, chosen by TeamPanel.Type. Show and ShowHelp refilter before
 * display, and several steps depend on the current in-tour tutorial step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CyclistShopPopup : PaginatedScrollviewFullScreen
{
	/// <summary>
	/// team panel (the one to update with newly bought/assigned rider (if bought from team screen))
	/// </summary>
	public TeamPanel TeamPanel;
	/// <summary>
	/// parent of rider cars
	/// </summary>
	public GameObject CyclistsCardsParent;
	/// <summary>
	/// replace rider popup
	/// </summary>
	public CyclistReplacePopup CyclistReplacePopup;
	/// <summary>
	/// close button parent
	/// </summary>
	public GameObject CloseButton;
	/// <summary>
	/// cyclists in list when player pannes
	/// </summary>
	private List<CyclistStaticData> currentlyDisplayedCyclists = new List<CyclistStaticData>();

	#region Unity functions

	/// <summary>
	/// Executed only once, at the beggining
	/// </summary>
	protected override void Start()
	{
		// Init must come first: it fills scrollableElementsList, which UpdateFiltering walks to
		// assign a rider to each card.
		this.Init();
		this.UpdateFiltering();
		this.UpdateFilterButtonsState();
		base.Start();
	}

	/// <summary>
	/// Executed once per frame
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// Swiping is blocked while every shown rider fits on one page or while the replace popup
		// is open over the grid. It is recomputed each frame, so it follows filter changes.
		this.forcingBlockSwiping = this.currentlyDisplayedCyclists.Count <= PageColumnsCount * PageRowsCount || this.CyclistReplacePopup.gameObject.activeSelf;
	}

	#endregion Unity functions

	/// <summary>
	/// Inits the needed variables and creates two pages of cards to actualize their info 
	/// </summary>
	private void Init()
	{
		scrollableElementsList = new List<MonoBehaviour>();
		int cardsCount = PageColumnsCount * PageRowsCount;
		// The pool holds exactly two pages of cards. With a 3x2 page, for example, 12 cards are
		// built once, and afterwards only their data changes.
		int totalCards = cardsCount + cardsCount;
		for (int i = 0; i < totalCards; i++)
		{
			GameObject rowObject = (GameObject)UnityEngine.Object.Instantiate(this.TeamPanel.CyclistCardPrefab);
			// The card is reparented, then its local position and scale are reset so it sits at
			// the parent's origin at unit scale.
			rowObject.transform.parent = this.CyclistsCardsParent.transform;
			rowObject.transform.localPosition = Vector3.zero;
			rowObject.transform.localScale = Vector3.one;
			CyclistCard card = rowObject.GetComponent<CyclistCard>();
			card.TeamPanel = this.TeamPanel;
			scrollableElementsList.Add(card);
		}
	}

	/// <summary>
	/// Shows up the panel
	/// </summary>
	/// <param name="show"></param>
	public void Show(bool show = true)
	{
		gameObject.SetActive(show);
		if (show)
		{
			// The list is refiltered on each opening, so changes to bought riders and to the team
			// since the last visit show up.
			this.UpdateFiltering();
		}
		if (MenuController.Instance != null && show)
		{
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_PRESS_5TH_RIDER);
            MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_TAP_BOUGHT_RIDER);
		}
		// Closing counts as the buy-rider tutorial action. This covers CloseButtonClicked and the
		// close that follows a purchase in the replace popup.
		if (MenuController.Instance != null && !show)
		{
			MenuController.Instance.VerifyTutorialAction(MenuController.TutorialTour_States.REST_DAY_BUY_RIDER);
		}
		// The close button stays hidden until the rest-day tutorial feature is finished, but it is
		// always shown when there is no MenuController.
		this.CloseButton.SetActive(MenuController.Instance == null || GameDataManager.Instance.PlayerStateData.OutgameTutorialRestDayFeatureFinished);
	}

	/// <summary>
	/// Updates the list depending of the current filter and the current team
	/// </summary>
	protected override void UpdateFiltering()
	{
		ResetPositions();
		if (filtering == ShopFilteringType.ALL)
		{
			// ALL shares the manager's list reference. The OrderBy(...).ToList() below builds a
			// new list, so the later RemoveAt and Insert calls never change the shared list.
			currentlyDisplayedCyclists = GameDataManager.Instance.CyclistsStaticDataList;
		}
		else
		{
			currentlyDisplayedCyclists = GameDataManager.Instance.CyclistsStaticDataList.FindAll(c => ((filtering == ShopFilteringType.GOLD && c.LeagueLevel == LeagueCategory.GOLD)
				 || (filtering == ShopFilteringType.SILVER && c.LeagueLevel == LeagueCategory.SILVER) || (filtering == ShopFilteringType.BRONZE && c.LeagueLevel == LeagueCategory.BRONZE) || (filtering == ShopFilteringType.OWNED && GameDataManager.Instance.PlayerStateData.BoughtCyclistsIds.Contains(c.CyclistId))));
		}
		TeamData playerTeam = this.TeamPanel.Type == global::TeamPanel.TeamPanelType.SINGLEPLAYER ? GameDataManager.Instance.SingleplayerStateData.PlayerTeam : GameDataManager.Instance.MultiplayerStateData.PlayerTeam;
		// Riders are sorted ascending by overall value, with 1000 added for riders outside the
		// player's team. A team rider at 70 gets the key 70 and a shop rider at 40 gets 1040, so
		// team riders come first as long as values stay under 1000.
		currentlyDisplayedCyclists = currentlyDisplayedCyclists.OrderBy(c => c.CyclistOverallValue + (playerTeam.Cyclists.Find(cc => cc.StaticData == c) != null ? 0 : 1000)).ToList();
		if (MenuController.Instance != null && GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_PRESS_SILVER_FILTER)
		{
			// During the silver-filter tutorial step, owned riders are dropped and the rest are
			// sorted best first. The sixth entry (index 5) then moves to the front; with five or
			// fewer riders, nothing moves.
			currentlyDisplayedCyclists = currentlyDisplayedCyclists.FindAll(c => !GameDataManager.Instance.PlayerStateData.BoughtCyclistsIds.Contains(c.CyclistId)).ToList();
			currentlyDisplayedCyclists = currentlyDisplayedCyclists.OrderByDescending(c => c.CyclistOverallValue).ToList();
			if (currentlyDisplayedCyclists.Count > 5)
			{
				CyclistStaticData tutorialSilverRider = currentlyDisplayedCyclists[5];
				currentlyDisplayedCyclists.RemoveAt(5);
				currentlyDisplayedCyclists.Insert(0, tutorialSilverRider);
			}
		}
		if (MenuController.Instance != null)
		{
			if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER_MSG || GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_BUY_RIDER)
			{
				// During both buy-rider tutorial steps, bronze riders are hidden.
				currentlyDisplayedCyclists = currentlyDisplayedCyclists.FindAll(c => c.LeagueLevel != LeagueCategory.BRONZE).ToList();
			}
		}
		// An odd count is padded with one empty slot so the pool wraps over an even length. With 7
		// riders and 12 cards, cards 0..11 map to indices 0..7 and then 0..3, and index 7 becomes
		// null, an empty card.
		bool odd = currentlyDisplayedCyclists.Count % 2 != 0;
		for (int i = 0; i < scrollableElementsList.Count; i++)
		{
			int index = i % Mathf.Max(1, currentlyDisplayedCyclists.Count + (odd ? 1 : 0));
			// When every rider fits on one page there is no wrapping: card i shows rider i, and
			// the rest of the pool stays empty.
			if (currentlyDisplayedCyclists.Count <= PageColumnsCount * PageRowsCount)
			{
				index = i;
			}
			CyclistStaticData csd = index >= 0 && index < currentlyDisplayedCyclists.Count ? currentlyDisplayedCyclists[index] : null;
			// A card is the leader when its rider is the team's first cyclist, so Cyclists must
			// hold at least one entry.
			bool leader = playerTeam.Cyclists[0].StaticData == csd;
			(scrollableElementsList[i] as CyclistCard).SetCyclist(CyclistCard.CyclistCardType.SHOP, csd, leader);
		}
		// The page count is ceil(count / cards per page): 7 riders on 6-card pages give 2 pages,
		// and no riders give 0.
		this.SetNumberOfPages(Mathf.CeilToInt((float)currentlyDisplayedCyclists.Count / (float)(PageColumnsCount * PageRowsCount)));
		this.UpdateFilterButtonsState();
	}

	/// <summary>
	/// Re-sets each card with the rider it already shows. Only the leader flag is recomputed, from
	/// the current first team rider.
	/// </summary>
	public void UpdateCardsState()
	{
		for (int i = 0; i < this.scrollableElementsList.Count; i++)
		{
			CyclistCard card = scrollableElementsList[i] as CyclistCard;
			CyclistStaticData cyclist = card.GetCyclist();
			bool leader = this.TeamPanel.Type == global::TeamPanel.TeamPanelType.SINGLEPLAYER ? GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData == cyclist : GameDataManager.Instance.MultiplayerStateData.PlayerTeam.Cyclists[0].StaticData == cyclist;
			card.SetCyclist(CyclistCard.CyclistCardType.SHOP, cyclist, leader);
		}
	}

	/// <summary>
	/// Updates the element on data depending on wich direction is the panning 
	/// </summary>
	/// <param name="data"></param>
	/// <param name="panningLeft"></param>
	protected override void ReplaceElementWithDifferentData(MonoBehaviour data, bool panningLeft)
	{
		CyclistCard cyclist = data as CyclistCard;
		int cardsCount = PageColumnsCount * PageRowsCount;
		int total = Mathf.CeilToInt((float)currentlyDisplayedCyclists.Count / (float)cardsCount);
		int pos = scrollableElementsList.IndexOf(data);
		// doubleList is half the count, rounded up. So doubleList * 2 is the count padded to an
		// even number, which matches the padding in UpdateFiltering.
		int doubleList = currentlyDisplayedCyclists.Count % 2 == 0 ? currentlyDisplayedCyclists.Count / 2 : (currentlyDisplayedCyclists.Count + 1) / 2;
		int elIndex = 0;
		if (total == 1)
		{
			// With a single page, the card takes the slot given by its pool position modulo one
			// page.
			elIndex = pos % cardsCount;
		}
		else
		{
			// The neighbour card sits PageRowsCount pool slots behind when panning left, or ahead
			// otherwise, wrapping around the pool. Its rider's index is the point to step from.
			int oppositePos = (pos + (panningLeft ? -PageRowsCount : PageRowsCount) + scrollableElementsList.Count) % scrollableElementsList.Count;
			CyclistCard oppositeCard = scrollableElementsList[oppositePos] as CyclistCard;
			int oppositeCardDataIndex = currentlyDisplayedCyclists.IndexOf(oppositeCard.CyclistStaticData);
			if (oppositeCardDataIndex < 0)
			{
				// A neighbour with no listed rider counts as the padding slot at index Count.
				oppositeCardDataIndex = currentlyDisplayedCyclists.Count;
			}
			// Steps PageRowsCount from the neighbour's index and wraps over the padded length.
			// With 7 riders (padded to 8), 2 rows and a neighbour at 6 while panning left, the
			// result is (6 + 2 + 8) % 8 = 0. A result of 7 becomes an empty card.
			elIndex = (oppositeCardDataIndex + (panningLeft ? PageRowsCount : -PageRowsCount) + (doubleList * 2)) % (doubleList * 2);
		}
		CyclistStaticData csd = elIndex >= 0 && elIndex < currentlyDisplayedCyclists.Count ? currentlyDisplayedCyclists[elIndex] : null;
        // On a single page, cards in the second half of the pool always stay empty.
        csd = total == 1 && scrollableElementsList.IndexOf(cyclist) >= cardsCount ? null : csd;
		bool leader = this.TeamPanel.Type == global::TeamPanel.TeamPanelType.SINGLEPLAYER ? GameDataManager.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData == csd : GameDataManager.Instance.MultiplayerStateData.PlayerTeam.Cyclists[0].StaticData == csd;
		cyclist.SetCyclist(CyclistCard.CyclistCardType.SHOP, csd, leader);
	}

	/// <summary>
	/// Need for pannign support, calculates in wich panel we need to build this object
	/// </summary>
	/// <param name="element"></param>
	protected override int GetElementPage(MonoBehaviour element)
	{
		int cardsPerPage = PageColumnsCount * PageRowsCount;
		int totalPages = GetPagesCount();
		CyclistCard el = element as CyclistCard;
		int index = currentlyDisplayedCyclists.IndexOf(el.CyclistStaticData);
		// A card whose rider is not in the list is placed on page totalPages, one past the last
		// page.
		int page = index < 0 ? totalPages : PaginatedScrollview.GetPageFromElementIndex(index, cardsPerPage, totalPages);
		return page;
	}

	/// <summary>
	/// Get the pages counts
	/// </summary>
	/// <returns></returns>
	protected override int GetPagesCount()
	{
		int cardsPerPage = PageColumnsCount * PageRowsCount;
		int totalPages = Mathf.CeilToInt((float)currentlyDisplayedCyclists.Count / (float)cardsPerPage);
		return totalPages;
	}

	public void CloseButtonClicked()
	{
		this.Show(false);
	}

	public void ShowHelp()
	{
		// ShowHelp does nothing during the exchange-with-leader tutorial step.
		if (GameDataManager.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_EXCHANGE_WITH_LEADER)
		{
			return;
		}
		// Help is shown over the gold filter. UpdateFiltering also resets positions and refills
		// every card.
		this.filtering = ShopFilteringType.GOLD;
		this.UpdateFiltering();
		HelpController.Instance.ShowPanel(15);
	}

	public void HighlightForHelpScreen(bool forCyclistParams)
	{
		// The rider-stats highlight uses pool card 2. Other help highlights use card 0 and the
		// card two slots before the end of the first page, and each is guarded by a bounds check.
		if (forCyclistParams)
		{
			if (this.scrollableElementsList.Count > 2)
			{
				(this.scrollableElementsList[2] as CyclistCard).HighlightParamsElements();
			}
		}
		else
		{
			if (this.scrollableElementsList.Count > 0)
			{
				(this.scrollableElementsList[0] as CyclistCard).HighlightForHelpScreen(true);
			}
			if (this.scrollableElementsList.Count > PageRowsCount * PageColumnsCount - 2)
			{
				(this.scrollableElementsList[PageRowsCount * PageColumnsCount - 2] as CyclistCard).HighlightForHelpScreen(false);
			}

		}
	}

	/// <summary>
	/// Clears the same pool cards that HighlightForHelpScreen marks, for the same flag.
	/// </summary>
	public void UnhiglightForHelpScreen(bool forCyclistParams)
	{
		if (forCyclistParams)
		{
			if (this.scrollableElementsList.Count > 2)
			{
				(this.scrollableElementsList[2] as CyclistCard).UnhiglightForHelpScreen();
			}
		}
		else
		{
			if (this.scrollableElementsList.Count > 0)
			{
				(this.scrollableElementsList[0] as CyclistCard).UnhiglightForHelpScreen();
			}
			if (this.scrollableElementsList.Count > PageRowsCount * PageColumnsCount - 2)
			{
				(this.scrollableElementsList[PageRowsCount * PageColumnsCount - 2] as CyclistCard).UnhiglightForHelpScreen();
			}

		}
	}
}
