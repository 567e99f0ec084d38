/*
 * Builds a horizontal strip of stage panels from the static stage list and lets the player scroll
 * between them with UICenterOnChild and two arrow buttons. Awake hooks the centering callbacks,
 * Start wires the arrow press handlers and calls LoadPanels, which may insert an extra rest-day
 * panel after some stages. Update repeats arrow steps while an arrow is held and turns off panels
 * that are far from view. ShowCurrent, CenterOnStage and CenterOnTutorialRestDayBox pick a panel
 * from the player's progress and center on it. Each panel's EtapePanelIndex must equal its
 * position in etapesPanels, because centering and arrow stepping index the list with it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The stages list.
/// </summary>
public class EtapesList : MonoBehaviour {
	public GameObject EtapePanelPrefab;
	public GameObject EnergyPopup;

	public GameObject LeftArrow;
	public GameObject RightArrow;

	private List<EtapePanel> etapesPanels;
	private UICenterOnChild centerOnChildComponent;

	private float leftArrowPressedTime = 0;
	private float rightArrowPressedTime = 0;

	/// <summary>
	/// Distance between panels in local units. CenterOnPanel also uses it to compute the
	/// SpringPanel target, so it must match the spacing used in CreateEtapePanelObject.
	/// </summary>
	private int etapePanelWidth = 900;

	/// <summary>
	/// Set only when the rest-day panel after stage 3 is built; it stays null if that stage was
	/// skipped.
	/// </summary>
	private EtapePanel tutorialRestDayPanel;

	/// <summary>
	/// Called when the script instance is being loaded.
	/// </summary>
	void Awake() {
		centerOnChildComponent = GetComponent<UICenterOnChild>();
		// Once centering ends, TeamOverviewPanel buttons are unlocked; when a target is chosen,
		// the arrows are shown or hidden for it.
		centerOnChildComponent.onFinished = UpdateButtons;
		centerOnChildComponent.onTarget = EnableArrows;
	}

	// Use this for initialization
	void Start () {
		UIEventListener.Get(LeftArrow).onPress += LeftArrowPressed;
		UIEventListener.Get(RightArrow).onPress += RightArrowPressed;

		LoadPanels();
	}

	void Update() {
		// Hold-to-repeat: zero means not held. A press steps once at once, and then one more step
		// follows each time half a second has passed. Pressed at 10.0, steps come at 10.0, just
		// after 10.5, just after 11.0.
		if(leftArrowPressedTime > 0 && Time.realtimeSinceStartup - leftArrowPressedTime > 0.5f) {
			leftArrowPressedTime = Time.realtimeSinceStartup;
			LeftArrowClicked();
		}

		if(rightArrowPressedTime > 0 && Time.realtimeSinceStartup - rightArrowPressedTime > 0.5f) {
			rightArrowPressedTime = Time.realtimeSinceStartup;
			RightArrowClicked();
		}

		
		foreach(EtapePanel etapePanel in etapesPanels) {
			// A panel stays active only while the container's x is within two screen widths of the
			// panel's negated x. With a width of 1000 and a panel at x 3600, it is active for
			// container x from -5600 to -1600.
			if(-etapePanel.gameObject.transform.localPosition.x + Screen.width * 2 < transform.localPosition.x ||
			   -etapePanel.gameObject.transform.localPosition.x > transform.localPosition.x + Screen.width * 2) {
				etapePanel.gameObject.SetActive(false);
			} else {
				etapePanel.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Loads the panels.
	/// </summary>
	private void LoadPanels() {
		etapesPanels = new List<EtapePanel>();
		
		for(int i = 0; i < Singleton<GameDataManager>.Instance.EtapeStaticDataList.Count; i++) {
			EtapeStaticData etapeStaticData = Singleton<GameDataManager>.Instance.EtapeStaticDataList[i];

			// With the rest-day special case chosen and the challenges not finished, stages with
			// id below 4 get no panel.
			if(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen && !Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished && etapeStaticData.EtapeId < 4) {
				continue;
			}

			EtapePanel etapePanel = CreateEtapePanelObject();
			etapePanel.gameObject.name = etapeStaticData.EtapeId.ToString();
			etapePanel.SetEtapeData(etapeStaticData, false);

			// The rest-day panel reuses the same stage data with the flag set, and it sits right
			// after its stage in the strip.
			if(Globals.REST_DAY_AFTER_STAGES.Contains(etapeStaticData.EtapeTourId) || etapeStaticData.EtapeId == 3) {
				EtapePanel restDayPanel = CreateEtapePanelObject();
				restDayPanel.gameObject.name = etapeStaticData.EtapeId.ToString() + ".restDay";
				restDayPanel.SetEtapeData(etapeStaticData, true);

				if(etapeStaticData.EtapeId == 3) {
					tutorialRestDayPanel = restDayPanel;
				}
			}
		}

		GetComponent<UIScrollView>().ResetPosition();
		

		int etapeId = Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId;

		// While still in the tutorial stages, the panel to animate is the one matching the
		// tutorial id. Otherwise it is the stage before the current one.
		if(Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId > 3 || Singleton<GameDataManager>.Instance.PlayerStateData.IngameTutorialStagesSkipped || Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen) {
			etapeId = Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1;
		}

		// Find returns the first match in list order; if nothing matches, no animation plays.
		EtapePanel etapePanel2 = etapesPanels.Find((EtapePanel e) => e.EtapeId == etapeId);

		if(etapePanel2 != null) {
			etapePanel2.StageButtonAnim.Play();
		}
	}

	private void ReloadPanels() {
		for(int i = 0; i < etapesPanels.Count; i++) {
			// The old panels go away at once. LoadPanels then starts a new list, so the new panels
			// are placed again from x 0.
			DestroyImmediate(etapesPanels[i].gameObject);
		}
		etapesPanels.Clear();
		LoadPanels();
		ShowCurrent ();
	}

	/// <summary>
	/// Creates the etape panel object.
	/// </summary>
	/// <returns>The etape panel object.</returns>
	private EtapePanel CreateEtapePanelObject() {
		GameObject etapePanelObject = Instantiate(EtapePanelPrefab) as GameObject;
		etapePanelObject.transform.parent = transform;
		// The index is the list count before adding, so the third panel sits at x 1800.
		etapePanelObject.transform.localPosition = new Vector3(etapesPanels.Count * etapePanelWidth, 0, 0);
		etapePanelObject.transform.localScale = Vector3.one;

		EtapePanel etapePanel = etapePanelObject.GetComponent<EtapePanel>();
		etapePanel.EtapePanelIndex = etapesPanels.Count;
		etapesPanels.Add(etapePanel);

		return etapePanel;
	}

	public void ShowCurrent() {
        // The default target is the stage after the current tutorial id.
        EtapePanel etapePanel = etapesPanels.Find((EtapePanel e) => e.EtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId + 1);

		// During the rest-day-end tutorial step, unless the special case was chosen, the default
		// target is kept.
		if(MenuController.Instance != null && Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialInTourCurrentStep == MenuController.TutorialTour_States.REST_DAY_END_REST_DAY && !Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen) {

		} else if(Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentTutorialId > 3 || Singleton<GameDataManager>.Instance.PlayerStateData.IngameTutorialStagesSkipped) {
			if (Singleton<GameDataManager>.Instance.SingleplayerStateData.RestDayEnabled) {
				// If a rest day is active, the target is the rest-day panel of the previous stage;
				// otherwise it is the current stage.
				etapePanel = etapesPanels.Find((EtapePanel e) => e.IsRestDay && e.EtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId - 1);

			} else {
				etapePanel = etapesPanels.Find((EtapePanel e) => e.EtapeId == Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId);
			}
		}

		CenterOnPanel (etapePanel);
	}

	private void CenterOnPanel(EtapePanel etapePanel) {
		if(etapePanel != null) {
			int panelIndex = etapePanel.EtapePanelIndex;
			
			centerOnChildComponent.CenterOn(etapesPanels[panelIndex].transform);

			SpringPanel springPanel = GetComponent<SpringPanel>();

			if(springPanel != null) {
				// The spring target is moved straight to the panel's slot, so index 5 gives x
				// -4500.
				springPanel.target = new Vector3(-etapePanelWidth * panelIndex, 0, 0);
			}
		}
	}
	
	public void AssignClicked() {
		EnergyPopup.SetActive(false);
		TeamOverviewPanel.Instance.TeamsToggle.value = true;
	}
	
	public void StartClicked() {
		EnergyPopup.SetActive(false);
		
		Singleton<SoundManager>.Instance.PlaySound("VALID", false);
		
		Singleton<SoundManager>.Instance.StopMusic("MENU_MUSIC", 1.0f, null);
		
		// The one-second delay matches the 1.0 passed to StopMusic.
		Invoke("GotoTourMapScene", 1.0f);
	}

	public void GotoTourMapScene() {
		SceneRedirector.LoadScene("TourMap");
	}

	public void RefreshEtapesPanels() {
		if(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialRestDaySpecialCaseChosen) {
			// The panels are rebuilt only when their count is on the wrong side of the stage count
			// plus 3 for the current tutorial state. Either way every panel is then refreshed and
			// recentered.
			if(etapesPanels.Count >= Singleton<GameDataManager>.Instance.EtapeStaticDataList.Count + 3) {
				ReloadPanels();
			}
		} else if(Singleton<GameDataManager>.Instance.PlayerStateData.OutgameTutorialChallengesFinished && etapesPanels.Count < Singleton<GameDataManager>.Instance.EtapeStaticDataList.Count + 3) {
			ReloadPanels();
		}

		for(int i = 0; i < etapesPanels.Count; i++) {
			etapesPanels[i].Refresh();
		}
		
		ShowCurrent();
	}

	private void UpdateButtons() {
		TeamOverviewPanel.Instance.UnlockButtons();
	}

	public void EnableArrows() {
		// The centered object must carry an EtapePanel.
		int etapePanelIndex = centerOnChildComponent.centeredObject.GetComponent<EtapePanel>().EtapePanelIndex;

		LeftArrow.SetActive(etapePanelIndex != 0);
		RightArrow.SetActive(etapePanelIndex != etapesPanels.Count - 1);

		// At either end of the strip the hold timers are cleared, so a held arrow stops repeating.
		if(etapePanelIndex == 0 || etapePanelIndex == etapesPanels.Count - 1) {
			rightArrowPressedTime = 0;
			leftArrowPressedTime = 0;
		}
	}

	public void LeftArrowClicked() {
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		int etapePanelIndex = centerOnChildComponent.centeredObject.GetComponent<EtapePanel>().EtapePanelIndex;
		etapePanelIndex--;
		// At index 0 the click only plays the sound.
		if(etapePanelIndex >= 0) {
			centerOnChildComponent.CenterOn(etapesPanels[etapePanelIndex].transform);
		}
	}
	
	public void RightArrowClicked() {
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		int etapePanelIndex = centerOnChildComponent.centeredObject.GetComponent<EtapePanel>().EtapePanelIndex;
		etapePanelIndex++;
		if(etapePanelIndex < etapesPanels.Count) {
			centerOnChildComponent.CenterOn(etapesPanels[etapePanelIndex].transform);
		}
	}

	public void LeftArrowPressed(GameObject go, bool pressed) {
		if(pressed) {
			leftArrowPressedTime = Time.realtimeSinceStartup;
			LeftArrowClicked();
		} else {
			leftArrowPressedTime = 0;
		}
	}
	
	public void RightArrowPressed(GameObject go, bool pressed) {
		if(pressed) {
			rightArrowPressedTime = Time.realtimeSinceStartup;
			RightArrowClicked();
		} else {
			rightArrowPressedTime = 0;
		}
	}

	/// <summary>
	/// Centers the on tutorial rest day box.
	/// </summary>
	public void CenterOnTutorialRestDayBox() {
		if(tutorialRestDayPanel != null) {
			CenterOnPanel(tutorialRestDayPanel);
		}
	}

	/// <summary>
	/// Centers the on stage.
	/// </summary>
	/// <param name="tourId">Tour identifier.</param>
	public void CenterOnStage(int tourId) {
		for(int i = 0; i < etapesPanels.Count; i++) {
			// The stage id is 4 plus the tour id, so tour 2 centers on stage 6. Only the first
			// matching panel is used.
			if(etapesPanels[i].EtapeId == 4 + tourId) {
				CenterOnPanel(etapesPanels[i]);
				break;
			}
		}
	}
}
