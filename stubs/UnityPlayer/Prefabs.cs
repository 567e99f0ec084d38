// Stand-in for the Unity player: the prefab table. A prefab is found by the name of the GameObject field that holds it
// (MapPrefab, CyclistPrefab, ...) or by its Resources path ("DynamicallyLoadedPrefabs/NotificationPanel"); its builder fills
// the prefab's root with components and child objects (Build.Child / Build.Add), then the fields are wired.
// Without an entry, a field named "<Type>Prefab" or "<Type>PrefabObject" gets a prefab holding the game's component <Type>.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static class Prefabs
	{
		public static readonly Dictionary<string, Action<GameObject>> Table = new Dictionary<string, Action<GameObject>>
		{
			{ "CyclistPrefab", root =>
				{
					Build.Add(root, "Renderer");
					GameObject names = Build.Child(root, "NameLabel");
					Build.Child(names, "TextMesh", "TextMesh");
					Build.Child(names, "ShadowTextMesh", "TextMesh");
					GameObject animation = Build.Child(root, "Animation");
					Build.Child(animation, "Main", "CyclistAnimationMain");
					Build.Child(animation, "Jersey", "CyclistAnimationJersey", "Renderer");
					Build.Child(animation, "Outline", "tk2dSpriteAnimator");
					Build.Child(Build.Child(root, "SelectionIndicator"), "Sprite", "Animation");
					Build.Child(Build.Child(root, "Trail"), "Sprite", "tk2dSprite");
					Build.Child(Build.Child(root, "Shadow"), "Sprite", "tk2dSprite");
					Build.Child(root, "PointsAquiredAnimation", "CyclistPointsAquiredAnimation");
				}
			},
			{ "MapPrefab", root => Build.Add(root, "Map") },
			{ "GameplayUIPrefab", root =>
				{
					// The race's interface is an NGUI root of its own, with its panel.
					Build.Add(root, "UIRoot");
					Build.Add(root, "UIPanel");
					Component ui = Build.Add(root, "GameplayUI");
					// A tap on the commentary box opens or closes it.
					Build.OnClick(root.transform.Find("InfoBox").gameObject, ui, "InfoBoxTapped");
					// Pause, fast-forward, the in-race ranking; the pause menu's resume, settings and quit.
					Build.OnClick(Build.Child(root, "PauseButton", "UIButton"), ui, "OnPauseClick");
					Build.OnClick(Build.Child(root, "FastForwardingButton", "UIButton"), ui, "OnFastForwardClick");
					Build.OnClick(Build.Child(root, "RankingButton", "UIButton"), ui, "ShowIntermediateRanking");
					Build.OnClick(Build.Child(root, "SettingsButton", "UIButton"), ui, "ShowSettings");
					GameObject pause = Build.Child(root, "PausePanel");
					Build.OnClick(Build.Child(pause, "ResumeButton", "UIButton"), ui, "OnPauseClick");
					Build.OnClick(Build.Child(pause, "QuitButton", "UIButton"), ui, "OnQuitClick");
					pause.SetActive(false);
					// The race's own confirmation popup (quitting the stage) and its settings panel (shown by the settings button or
					// Escape; its close button, its help button).
					Build.Add(Build.Child(root, "ConfirmationPopup", "UIPanel"), "ConfirmationPopup");
					GameObject settings = Build.Child(root, "SettingsPanel", "UIPanel");
					Build.OnClick(Build.Child(settings, "CloseButton", "UIButton"), ui, "HideSettings");
					Build.OnClick(Build.Child(settings, "HelpButton", "UIButton"), ui, "ShowHelp");
					settings.SetActive(false);
					// The AI's debugging (a debug build with the AI's debugging on): its button opens the window; the window's rider field.
					Build.OnClick(Build.Child(Build.Child(root, "AIMainUI"), "AIButton", "UIButton"), ui, "ShowHideAIWindow");
					Component aiWindow = Build.Add(Build.Child(root, "AIDebugWindow"), "AIDebugWindow");
					Build.Input(aiWindow, "Input", "InputLabel", "onInputSubmit");
					// The race's help screens: the paces, the attacks, food and water (one group, a tap shows the next), the results.
					Component help = Build.Add(Build.Child(root, "HelpPanelsContainer"), "HelpController");
					System.Collections.IList helpPanels = (System.Collections.IList)Build.Get((object)help, "Panels");
					for (int i = 0; i < 4; i++)
						Build.Set(helpPanels[i], "GroupIndex", i < 3 ? 0 : 3);
					// The action wheel's orders and its close buttons.
					Component wheel = Build.Add(Build.Child(root, "ActionWheelUI"), "Actionwheel");
					string[] orders = { "SlowPace", "SlowPaceClicked", "RideAlong", "RideAlongClicked", "FastPace", "FastPaceClicked", "Attack", "AttackClicked",
						"TeamAttack", "TeamAttackClicked", "Sprint", "SprintClicked", "Water", "DrinkBottleClicked", "Gel", "EatGelClicked" };
					// (The buttons themselves are the wheel's parts, Build.Parts["Actionwheel"].)
					for (int i = 0; i < orders.Length; i += 2)
					{
						Transform order = wheel.transform.Find(orders[i] + "Button");
						Build.OnClick(order != null ? order.gameObject : Build.Child(wheel.gameObject, orders[i] + "Button", "UIButton"), wheel, orders[i + 1]);
					}
					for (int i = 1; i <= 4; i++)
						Build.OnClick(Build.Child(wheel.gameObject, "CloseButton" + i), wheel, "OnCloseClick");
					Build.OnClick(Build.Child(wheel.gameObject, "HelpButton", "UIButton"), ui, "ShowHelp");
					// The sprint's tap game: its two buttons and its cancel button.
					Component qte = Build.Add(Build.Child(root, "QTEUI"), "QTEUI");
					Build.OnClick(Build.Child(qte.gameObject, "LeftButton", "UIButton"), qte, "LeftButtonClicked");
					Build.OnClick(Build.Child(qte.gameObject, "RightButton", "UIButton"), qte, "RightButtonClicked");
					Build.OnClick(Build.Child(qte.gameObject, "CancelButton", "UIButton"), qte, "CancelQTE");
					// The HUD's two tabs (the profile or the groups), one toggle group; the minimap's group boxes follow a group.
					Component hud = Build.Add(Build.Child(root, "InGameHUD"), "IngameHUD");
					foreach (string tab in new string[] { "ButtonMap", "ButtonGroups" })
					{
						Component toggle = Build.Add(Build.Child(hud.gameObject, tab), "UIToggle");
						Build.Set(toggle, "group", 1000 + hud.GetInstanceID());
						Build.Set(toggle, "value", tab == "ButtonMap");
						Build.OnClick(toggle.gameObject, hud, "MinimapViewShouldChange");
						// The race's interface hears of the switch too (the fourth tutorial waits for it).
						Component message = Build.Add(toggle.gameObject, "UIButtonMessage");
						Build.Set(message, "target", root);
						Build.Set(message, "functionName", tab == "ButtonMap" ? "MinimapButtonClicked" : "GroupsButtonClicked");
					}
					Component minimap = Build.Add(Build.Child(hud.gameObject, "Minimap"), "MiniMap");
					foreach (Transform group in minimap.transform)
					{
						if (group.name.StartsWith("Groups"))
							Build.OnClick(group.gameObject, minimap, "GroupButtonPressed");
					}
					// The stage's rankings (in race and at the end), then the friends' ranking or the tournament's results: hidden
					// until asked for.
					GameObject ranking = Build.Child(root, "EndRankingPanel", "UIPanel", "RankingPanel");
					GameObject friends = Build.Child(root, "FriendsRankingPanel", "UIPanel", "FriendsRankingPanel");
					GameObject results = Build.Child(root, "TournamentResultsPanel", "UIPanel", "TournamentResultsPanel");
					Build.Set(Build.Get(ranking, "RankingPanel"), "FBRankingPanel", Build.Get(friends, "UIPanel"));
					Build.Set(Build.Get(ranking, "RankingPanel"), "TournamentResultsPanel", Build.Get(results, "UIPanel"));
					// The rankings tutorial's info box (a field hidden in the inspector, kept in the saved prefab), in tutorial mode.
					Component tutorialBox = Build.Add(Build.Child(ranking, "TutorialInfoBox"), "InfoBox");
					Build.Set(tutorialBox, "IsTutorialInfoBox", true);
					Build.Set(Build.Get(ranking, "RankingPanel"), "TutorialInfoBox", tutorialBox);
					// The "my team only" check box (the tutorial's second step).
					Build.OnClick(Build.Child(ranking, "SelectionToggle", "UIToggle"), Build.Get(ranking, "RankingPanel"), "SelectionButtonClicked");
					Build.OnClick(Build.Child(ranking, "ContinueButton", "UIButton"), Build.Get(ranking, "RankingPanel"), "ContinueButtonClicked");
					// The rankings' tabs, one toggle group (the code checks the stage's or the yellow one as it shows the panel).
					foreach (string tab in new string[] { "Yellow", "Green", "Polka", "White", "Team", "StageRanking" })
					{
						Component toggle = Build.Add(Build.Child(ranking, tab + "Toggle"), "UIToggle");
						Build.Set(toggle, "group", 1000 + ranking.GetInstanceID());
						Build.OnClick(toggle.gameObject, Build.Get(ranking, "RankingPanel"), tab == "StageRanking" ? "StageRankingClicked" : tab + "RankClicked");
					}
					Build.OnClick(Build.Child(ranking, "BackButton", "UIButton"), ui, "BackFromRanking");
					Build.OnClick(Build.Child(friends, "ContinueButton", "UIButton"), Build.Get(friends, "FriendsRankingPanel"), "ContinueButtonClicked");
					// The friends' stage times have their own list; of the boxes logged in (invite), logged out (login, with the
					// first login's reward) and coming soon, Start shows one.
					Component friendsPanel = Build.Get(friends, "FriendsRankingPanel");
					Build.Child(friends, "Ranking", "RankingList");
					GameObject loggedIn = Build.Child(friends, "PanelLoggedIn", "UIPanel");
					Build.OnClick(Build.Child(loggedIn, "InviteButton", "UIButton"), friendsPanel, "InviteButtonClicked");
					GameObject loggedOut = Build.Child(friends, "PanelLoggedOut", "UIPanel");
					Build.OnClick(Build.Child(loggedOut, "LoginButton", "UIButton"), friendsPanel, "LoginButtonClicked");
					GameObject loggedOutReward = Build.Child(friends, "PanelLoggedOutReward", "UIPanel");
					Build.OnClick(Build.Child(loggedOutReward, "LoginButton", "UIButton"), friendsPanel, "LoginButtonClicked");
					Build.Set(friendsPanel, "LabelReward1", Build.Add(Build.Child(loggedOutReward, "LabelReward1"), "UILabel"));
					Build.Set(friendsPanel, "LabelReward2", Build.Add(Build.Child(loggedOutReward, "LabelReward2"), "UILabel"));
					GameObject comingSoon = Build.Child(friends, "PanelComingSoon", "UIPanel");
					foreach (GameObject box in new GameObject[] { loggedIn, loggedOut, loggedOutReward, comingSoon })
						box.SetActive(false);
					Build.OnClick(Build.Child(results, "OkButton", "UIButton"), Build.Get(results, "TournamentResultsPanel"), "OkButtonClicked");
					ranking.SetActive(false);
					friends.SetActive(false);
					results.SetActive(false);
				}
			},
			{ "CyclistBoxPrefab", root =>
				{
					// A player rider's box: tapping it calls Clicked; its heart's animation holds the two clips the box plays.
					Component box = Build.Add(root, "CyclistBox");
					Build.Add(root, "BoxCollider");
					Build.OnClick(root, box, "Clicked");
					Animation heart = (Animation)Build.Add(Build.Child(root, "HeartSprite", "UISprite"), "Animation");
					Build.Set(box, "HeartSpriteAnimation", heart);
					Build.Set(box, "HeartSpriteAnimationClipNormal", heart.GetClip("HeartPumping"));
					Build.Set(box, "HeartSpriteAnimationClipRecovery", heart.GetClip("HeartRecovery"));
				}
			},
			{ "MiniMap.PrefabGate", root =>
				{
					// A gate's icon on the minimap, with its pillar down to the profile.
					Build.Add(root, "UISprite");
					Build.Child(root, "Pillar", "UISprite");
				}
			},
			{ "DynamicallyLoadedPrefabs/NotificationPanel", root =>
				{
					// The popup's button takes the reward (or closes it); a challenge's or an objective's toast takes the tap itself.
					Component panel = Build.Add(root, "NotificationPanel");
					Build.OnClick(Build.Child(root, "RewardButton", "UIButton"), panel, "RewardClicked");
					Build.OnClick(root, panel, "RewardClicked");
				}
			},
			{ "ChallengesSubpanel.ItemPrefabObject", ChallengesItem },
			{ "ChallangesCompletedSubPanel.ItemPrefabObject", ChallengesItem },
			{ "GatePolePrefab", root =>
				{
					// A gate's pole on the stage profile: its top icon and its dotted line are its first two children.
					Build.Child(root, "topSprite", "UISprite");
					Build.Child(root, "bottomSprite", "UISprite");
					Build.Add(root, "EtapeDetailsGatePole");
				}
			},
			{ "CyclistCardPrefab", root =>
				{
					Component card = Card(root, "CyclistCard");
					Build.Input(card, "CyclistNameInput", "CyclistNameLabel", "NameChanged");
					Component energy = Build.ImageButton(root, "AddEnergyButton");
					Build.Set(card, "EnergyButtonAnimation", energy);
					Build.OnClick(energy.gameObject, card, "OnEnergyAddClick");
				}
			},
			// The light that carries an energy point from the team's counter to a rider's card.
			{ "TeamPanel.LightPointPrefab", root => Build.Add(root, "EnergyLightAnimation") },
			{ "JerseyCardPrefab", root => Card(root, "JerseyCard") },
			// A stage of the tour's list: its Google Play button shows the stage's leaderboard.
			{ "EtapePanelPrefab", root =>
				{
					Component panel = Build.Add(root, "EtapePanel");
					Build.OnClick(Build.Child(root, "GameCenterButton", "UISprite", "UIButton"), panel, "OnGameCenterButtonClick");
				}
			},
			{ "IAPContainerPrefab", root =>
				{
					// A pack of the shop: its stacks of coins and of gold (hidden until SetProduct shows them by the pack's rank,
					// seven packs in all); a touch buys it.
					Component container = Build.Add(root, "IAPContainer");
					Build.Fill(container, "Coins", 4);
					Build.Fill(container, "Golds", 3);
					foreach (Transform stack in root.transform)
						stack.gameObject.SetActive(false);
					Build.OnClick(Build.Add(root, "UIButton").gameObject, container, "ProductClicked");
				}
			},
			{ "FlagCardPrefab", root => Card(root, "FlagCard") },
		};

		// A row of the challenges list: its claim button claims the reward.
		static void ChallengesItem(GameObject root)
		{
			Component item = Build.Add(root, "ChallengesItem");
			Build.OnClick(Build.Child(root, "ClaimButton", "UIButton"), item, "OnClaimClick");
		}

		// A card of a list: the root takes the touch (its UIButton, which the card's ButtonComponent is) and calls CardClicked.
		static Component Card(GameObject root, string type)
		{
			Component card = Build.Add(root, type);
			Build.OnClick(Build.Add(root, "UIButton").gameObject, card, "CardClicked");
			return card;
		}

		static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

		// Forgets the prefabs built so far (a new world).
		public static void Clear()
		{
			built.Clear();
		}

		// The prefab of a field name ("Type.field" first, then "field") or Resources path, built once; null when there is none.
		public static GameObject Find(string key)
		{
			return Find(key, true);
		}

		public static GameObject Find(string key, bool byDefault)
		{
			GameObject prefab;
			if (built.TryGetValue(key, out prefab) && prefab != null)
				return prefab;
			string name = key.Substring(Math.Max(key.LastIndexOf('/'), key.LastIndexOf('.')) + 1);
			Action<GameObject> fill;
			if (!Table.TryGetValue(key, out fill))
				fill = byDefault ? DefaultFor(name) : null;
			if (fill == null)
				return null;
			// Known before it is filled, so that a reference back to it inside finds it.
			return Build.Asset(name, root =>
			{
				built[key] = root;
				fill(root);
			});
		}

		static Action<GameObject> DefaultFor(string name)
		{
			foreach (string suffix in new string[] { "PrefabObject", "Prefab" })
			{
				if (name.EndsWith(suffix) && name.Length > suffix.Length)
				{
					string type = name.Substring(0, name.Length - suffix.Length);
					if (Build.FindType(type) != null)
						return root => Build.Add(root, type);
					return root => { };
				}
			}
			return null;
		}
	}
}
