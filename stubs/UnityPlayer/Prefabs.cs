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
					Build.Child(animation, "Outline");
					Build.Child(Build.Child(root, "SelectionIndicator"), "Sprite", "Animation");
					Build.Child(Build.Child(root, "Trail"), "Sprite", "tk2dSprite");
					Build.Child(Build.Child(root, "Shadow"), "Sprite", "tk2dSprite");
					Build.Child(root, "PointsAquiredAnimation", "CyclistPointsAquiredAnimation");
				}
			},
			{ "MapPrefab", root => Build.Add(root, "Map") },
			{ "GameplayUIPrefab", root => Build.Add(root, "GameplayUI") },
			{ "DynamicallyLoadedPrefabs/NotificationPanel", root => Build.Add(root, "NotificationPanel") },
			{ "ChallengesSubpanel.ItemPrefabObject", root => Build.Add(root, "ChallengesItem") },
			{ "CyclistCardPrefab", root =>
				{
					Component card = Card(root, "CyclistCard");
					Build.Input(card, "CyclistNameInput", "CyclistNameLabel", "NameChanged");
					Build.OnClick(Build.Child(root, "AddEnergyButton", "UIImageButton"), card, "OnEnergyAddClick");
				}
			},
			{ "JerseyCardPrefab", root => Card(root, "JerseyCard") },
			{ "FlagCardPrefab", root => Card(root, "FlagCard") },
		};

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
