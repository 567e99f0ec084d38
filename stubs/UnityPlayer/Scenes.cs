// Stand-in for the Unity player: the scene table. Each scene builds its root objects with the components that the code of
// that scene expects (type names, found in the game's assembly at run time); Build wires their fields as the saved scene did.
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
					Build.Root("OutTourView", "OutTourView");
				}
			},
			{ "Tour", () =>
				{
					UIRoot();
					Build.Root("MenuController", "MenuController");
					Build.Root("TeamOverviewPanel", "TeamOverviewPanel");
				}
			},
			{ "Tournament", () =>
				{
					UIRoot();
					Build.Root("TournamentController", "TournamentController");
					Build.Root("TournamentOverView", "TournamentOverView");
				}
			},
			{ "TourMap", () =>
				{
					UIRoot();
					Build.Root("TourMapSceneController", "TourMapSceneController");
				}
			},
			{ "Gameplay", () => Build.Root("GameplayController", "GameplayController") },
			{ "Podium", () =>
				{
					UIRoot();
					Build.Root("PodiumPanel", "PodiumPanel");
					Build.Root("RankingPanel", "RankingPanel");
					Build.Root("ChallengesPanel", "ChallengesPanel");
				}
			},
			{ "GUITest", () => Build.Root("GUITest", "GUITest") },
		};

		// NGUI's root with its camera, in every menu scene.
		public static GameObject UIRoot()
		{
			GameObject root = Build.Root("UI Root", "UIRoot");
			Build.Child(root, "Camera", "Camera", "UICamera");
			return root;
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
