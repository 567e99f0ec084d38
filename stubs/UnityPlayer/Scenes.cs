// Stand-in for the Unity player: the scene table. Each scene builds its root objects with the components that the code of
// that scene expects (type names, found in the game's assembly at run time); Build wires their fields as the saved scene did.
// Children made here under the name of a field are the ones the wiring uses for that field (with their extra components).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static class Scenes
	{
		public static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
		{
			{ "Loading", () =>
				{
					UIRoot();
					GameObject controller = Build.Root("LoadingController", "LoadingController");
					GameObject bar = Build.Root("LoadingBar", "LoadingBar");
					Build.Wire();
					// One progress sprite for both, as in the scene.
					Component loading = Build.Get(controller, "LoadingController");
					Component loadingBar = Build.Get(bar, "LoadingBar");
					if (loading != null && loadingBar != null)
						Build.Set(loading, "LoadingBar", Build.Get(loadingBar, "LoadingBarSprite"));
				}
			},
			{ "Blank", () => Build.Root("SceneRedirector", "SceneRedirector") },
			{ "OutTour", () =>
				{
					UIRoot();
					Build.Root("OutTourController", "OutTourController");
					GameObject view = Build.Root("OutTourView", "OutTourView");
					GameObject play = Build.Child(view, "OutTourPlayPanel", "UIPanel", "OutTourPlayPanel");
					// The tiles: the tour's start and resume buttons, the tournament tile.
					Component outTourView = Build.Get(view, "OutTourView");
					GameObject tour = Build.Child(play, "OutTourTourButton", "OutTourTourButton");
					Build.OnClick(Build.Child(tour, "StartParent", "UIButton"), outTourView, "TourSelected");
					Build.OnClick(Build.Child(tour, "ResumeParent", "UIButton"), outTourView, "TourSelected");
					Build.OnClick(Build.Child(play, "OutTourMultiplayerButton", "UIButton", "OutTourMultiplayerButton"), outTourView, "MultiplayerSelected");
					Build.Child(view, "TeamPanel", "UIPanel", "TeamPanel");
					Build.Child(view, "BikesPanel", "UIPanel", "BikesUpgradePanel");
					Build.Child(view, "ChallengesPanel", "UIPanel", "ChallengesPanel");
					Build.Child(view, "OptionsPanel", "UIPanel", "SettingsPanel");
					// The tournaments' login (Facebook, then the game's server).
					GameObject tournaments = Build.Child(view, "TournamentPanel", "UIPanel", "TournamentPanel");
					Build.OnClick(Build.Child(tournaments, "LoginButton", "UIButton"), Build.Get(tournaments, "TournamentPanel"), "LoginButtonClicked");
					Build.Child(view, "PartnersPanel", "UIPanel", "PartnersPanel");
					Build.Child(view, "CreditsPanel", "UIPanel", "Credits");
					Build.Child(view, "ShopPanel", "UIPanel", "ShopPanel");
					Build.Child(view, "InfiniteLoading", "InfiniteLoading");
					// The coins counter's button opens the shop.
					Build.OnClick(Build.Child(view, "ShopButton", "UIButton"), Build.Get(view, "OutTourView"), "ShopClicked");
					// The tabs start hidden but the first (OutTourView.Start shows it).
					foreach (string tab in new string[] { "TeamPanel", "BikesPanel", "ChallengesPanel", "OptionsPanel", "TournamentPanel", "PartnersPanel", "CreditsPanel", "ShopPanel" })
						view.transform.Find(tab).gameObject.SetActive(false);
					// The bike part popup of the bikes tab: always there, hidden by its alpha (BikesUpgradePopup.Instance).
					Build.Set(Build.Get(Build.Root("BikesUpgradePopup", "UIPanel", "BikesUpgradePopup"), "UIPanel"), "alpha", 0f);
					Popups();
				}
			},
			{ "Tour", () =>
				{
					UIRoot();
					GameObject menu = Build.Root("MenuController", "MenuController");
					GameObject overview = Build.Root("TeamOverviewPanel", "UIPanel", "TeamOverviewPanel");
					Background(overview);
					Build.Child(overview, "RankingPanel", "UIPanel", "RankingPanel");
					Build.Child(overview, "ChallengesPanel", "UIPanel", "ChallengesPanel");
					Build.Child(overview, "BikesPanel", "UIPanel", "BikesUpgradePanel");
					Build.Child(overview, "TeamPanel", "UIPanel", "TeamPanel");
					GameObject etapes = Build.Child(overview, "EtapesPanel", "UIPanel", "UIScrollView", "EtapesList");
					GameObject details = Build.Child(overview, "EtapeDetails", "UIPanel", "EtapeDetailPanel");
					Build.Child(overview, "ShopPanel", "UIPanel", "ShopPanel");
					// The coins counter's button opens the shop.
					Build.OnClick(Build.Child(overview, "ShopButton", "UIButton"), Build.Get(overview, "TeamOverviewPanel"), "ShopClicked");
					Component controller = Build.Get(menu, "MenuController");
					if (controller != null)
					{
						Build.Set(controller, "TeamOverview", Build.Get(overview, "UIPanel"));
						Build.Set(controller, "MainPanel", Build.Get(overview, "UIPanel"));
						Build.Set(controller, "EtapeSelectionPanel", Build.Get(etapes, "UIPanel"));
						Build.Set(controller, "EtapeDetail", Build.Get(details, "UIPanel"));
						Build.Set(controller, "ChallengesPanel", Build.Get(overview.transform.Find("ChallengesPanel").gameObject, "UIPanel"));
					}
					// The tabs start hidden (TeamOverviewPanel.Start shows the team or the subscreen asked for); the stages tab
					// stays active, hidden by its alpha, as TeamOverviewPanel.SetCurrentPanel hides it; so do the stage details
					// (EtapeDetailPanel.Instance is set in its Awake and used before the details are first shown).
					foreach (string tab in new string[] { "RankingPanel", "ChallengesPanel", "BikesPanel", "TeamPanel", "ShopPanel" })
						overview.transform.Find(tab).gameObject.SetActive(false);
					// The whole screen fades in from transparent (MenuController.Start, then ReadyToInteract).
					foreach (GameObject tab in new GameObject[] { overview, etapes, details })
					{
						Component tabPanel = Build.Get(tab, "UIPanel");
						if (tabPanel != null)
							Build.Set(tabPanel, "alpha", 0f);
					}
					// The bike part popup of the bikes tab: always there, hidden by its alpha (BikesUpgradePopup.Instance).
					GameObject bikePopup = Build.Root("BikesUpgradePopup", "UIPanel", "BikesUpgradePopup");
					Build.Set(Build.Get(bikePopup, "UIPanel"), "alpha", 0f);
					Popups();
					// On the stage details, the stages tab button goes back to the list (its message is enabled there only).
					Component overviewPanel = Build.Get(overview, "TeamOverviewPanel");
					Build.Wire();
					Component stagesToggle = overviewPanel == null ? null : (Component)Build.Get(overviewPanel, "StagesToggle");
					if (stagesToggle != null)
					{
						Component message = Build.Add(stagesToggle.gameObject, "UIButtonMessage");
						Build.Set(message, "target", overview);
						Build.Set(message, "functionName", "BackFromEtapeDetails");
					}
				}
			},
			{ "Tournament", () =>
				{
					UIRoot();
					GameObject controller = Build.Root("TournamentController", "TournamentController");
					GameObject view = Build.Root("TournamentOverView", "UIPanel", "TournamentOverView");
					Build.Child(view, "RewardsPanel", "UIPanel", "RewardsPanel").SetActive(false);
					// The ranking tab and the matched opponents each show their own list.
					GameObject rankingTab = Build.Child(view, "TournamentRankingPanel", "UIPanel", "TournamentRankingPanel");
					Build.Child(rankingTab, "Ranking", "RankingList");
					rankingTab.SetActive(false);
					GameObject play = Build.Child(view, "PlayPanel", "UIPanel", "TournamentPlayPanel");
					Build.Child(view, "ShopPanel", "UIPanel", "ShopPanel").SetActive(false);
					Build.OnClick(Build.Child(view, "ShopButton", "UIButton"), Build.Get(view, "TournamentOverView"), "ShopClicked");
					// The play tab: the difficulties (shown first); the matched opponents with the Go button, and the play pass
					// offer (out of passes), hidden until chosen.
					Component playPanel = Build.Get(play, "TournamentPlayPanel");
					GameObject difficulties = Build.Child(play, "DifficultySelection");
					foreach (string difficulty in new string[] { "Easy", "Medium", "Hard" })
						Build.OnClick(Build.Child(difficulties, difficulty + "Button", "UIButton"), playPanel, difficulty + "ButtonClicked");
					GameObject matchmaking = Build.Child(play, "TournamentMatchmakingPanel", "TournamentMatchmakingPanel");
					Build.OnClick(Build.Child(matchmaking, "GoButton", "UIButton"), playPanel, "GoClicked");
					Build.Child(matchmaking, "Ranking", "RankingList");
					GameObject refill = Build.Child(play, "PlayPassRefill");
					Build.OnClick(Build.Child(refill, "BuyButton", "UIButton"), playPanel, "BuyButtonClicked");
					Build.OnClick(Build.Child(refill, "WaitButton", "UIButton"), playPanel, "WaitButtonClicked");
					matchmaking.SetActive(false);
					refill.SetActive(false);
					// The prize popup of a finished tournament, hidden by its alpha; its button takes the prize.
					GameObject popup = Build.Root("RewardPopupPanel", "UIPanel", "RewardPopupPanel");
					Build.Set(Build.Get(popup, "UIPanel"), "alpha", 0f);
					Build.OnClick(Build.Child(popup, "Button", "UIButton"), Build.Get(popup, "RewardPopupPanel"), "ButtonClicked");
					Component tournament = Build.Get(controller, "TournamentController");
					if (tournament != null)
						Build.Set(tournament, "MainPanel", Build.Get(view, "UIPanel"));
					// The play tab is the one shown first.
					Component overView = Build.Get(view, "TournamentOverView");
					if (overView != null)
						Build.Set(overView, "CurrentPanel", Build.Get(play, "UIPanel"));
					Popups();
				}
			},
			{ "TourMap", () =>
				{
					GameObject root = UIRoot();
					GameObject controller = Build.Root("TourMapSceneController", "TourMapSceneController");
					Component tourMap = Build.Get(controller, "TourMapSceneController");
					if (tourMap != null)
					{
						Build.Set(tourMap, "UIRoot", Build.Get(root, "UIRoot"));
						// The loading panel's start button (enabled once the race is ready) lets the race begin.
						Build.Wire();
						Component loadingPanel = (Component)Build.Get(tourMap, "LoadingPanel");
						Component start = loadingPanel == null ? null : (Component)Build.Get(loadingPanel, "StartButton");
						if (start != null)
							Build.OnClick(start.gameObject, tourMap, "ActivateScene");
					}
				}
			},
			{ "Gameplay", () =>
				{
					GameObject controller = Build.Root("GameplayController", "GameplayController");
					Background(controller);
					// The end-of-stage screens are in the race's interface (GameplayUIPrefab).
				}
			},
			{ "Podium", () =>
				{
					UIRoot();
					GameObject screen = Build.Root("PodiumScreen");
					Background(screen);
					GameObject podium = Build.Child(screen, "PodiumPanel", "UIPanel", "PodiumPanel");
					GameObject ranking = Build.Child(screen, "RankingPanel", "UIPanel", "RankingPanel");
					GameObject challenges = Build.Child(screen, "ChallengesPanel", "UIPanel", "ChallengesPanel");
					// The podium's final stats and challenges are its sibling panels; the stats start hidden.
					Component podiumPanel = Build.Get(podium, "PodiumPanel");
					if (podiumPanel != null)
					{
						Build.Set(podiumPanel, "RankingPanel", ranking);
						Build.Set(podiumPanel, "ChallengesPanel", Build.Get(challenges, "UIPanel"));
						// The back button and the top bar start hidden (FinalStatsClicked / EndOfTourClicked show them).
						Build.Set(podiumPanel, "TopUI", Build.Child(podium, "TopUI"));
						Build.Set(podiumPanel, "BackButton", Build.Child(podium, "BackButton"));
						Build.Set(podiumPanel, "LeftChallengeBorder", Build.Child(podium, "LeftChallengeBorder"));
						foreach (string hidden in new string[] { "TopUI", "BackButton", "LeftChallengeBorder" })
							podium.transform.Find(hidden).gameObject.SetActive(false);
						Build.OnClick(Build.Child(podium, "FinalStatsButton", "UIButton"), podiumPanel, "FinalStatsClicked");
						Build.OnClick(podium.transform.Find("BackButton").gameObject, podiumPanel, "BackButtonClicked");
						Build.OnClick(Build.Child(podium, "EndOfTourButton", "UIButton"), podiumPanel, "EndOfTourClicked");
					}
					ranking.SetActive(false);
					Popups();
				}
			},
			{ "GUITest", () => Build.Root("GUITest", "GUITest") },
		};

		// NGUI's root with its camera.
		public static GameObject UIRoot()
		{
			GameObject root = Build.Root("UI Root", "UIRoot");
			Build.Child(root, "Camera", "Camera", "UICamera");
			return root;
		}

		// The popups and helpers that the menu screens reach through their static Instance.
		static void Popups()
		{
			// With its help screens (HelpPanelEnum / the indices HelpController uses, 0..20), hidden until shown: see Build.Parts.
			Build.Root("HelpController", "HelpController");
			Build.Root("ConfirmationPopup", "ConfirmationPopup");
			Build.Root("RateAppPopup", "RateAppPopup");
			Build.Root("CoinAnimation", "CoinAnimation");
		}

		// Panels look up a sibling named "Background" (transform.parent.FindChild("Background")).
		static void Background(GameObject parent)
		{
			Build.Child(parent, "Background", "UISprite");
		}

		// The builder of a scene for PlayerLoop.SceneLoader, or null for a scene the table does not hold.
		public static Action Loader(string name)
		{
			Action body;
			if (!Table.TryGetValue(name, out body))
				return null;
			return () => Build.Scene(body);
		}
	}
}
