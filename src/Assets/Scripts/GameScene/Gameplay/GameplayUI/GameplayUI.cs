/*
 * Acts as the scene-wide entry point for gameplay UI and hands almost every call to a
 * GameplayUIGeneric proxy chosen in Start from the game mode. It also holds the widget references
 * that the proxies and other components such as CyclistBox use. Instance is set in Start and
 * cleared in OnDestroy, so it is only usable while this object is alive and started. Quitting goes
 * through a confirmation popup, and only a confirmed answer reaches the proxy.
 */
using UnityEngine;

public class GameplayUI : MonoBehaviour, ConfirmationPopupDelegate
{
	public static GameplayUI Instance;
	/// <summary>
	/// Null until Start runs, so every forwarding method below depends on Start having been called
	/// first.
	/// </summary>
	private GameplayUIGeneric Proxy;
	
	public GameObject CyclistBoxPrefab;
	public GameObject CyclistBoxesParent;
	//
	public Actionwheel ActionWheelUI;
	public QTEUI QTEUI;
	public IngameHUD InGameHUD;
	
	public GameObject FastForwardingButton;
	public UISprite FastForwardingButtonSprite;
	public UILabel FastForwardingButtonLabel;
	public GameObject PauseButton;
	public UISprite PauseButtonSprite;
	public GameObject EndRankingPanel;
	public UIButton RankingButton;
	public Transform HelpPanelsContainer;
	
	public GameObject ConinsLabelParent;
	public UISprite CoinSprite;
	public UILabel ConinsLabel;
	
	public GameObject InstantRewardParent;
	public GameObject InstantRewardPrefab;
	//
	public InfoBox InfoBox;
	//
	public UIPanel BlackFade;
	//
	public GameObject SettingsButton;
	public UIPanel SettingsPanel;
	public GameObject PausePanel;
	public GameObject InfiniteLoadingPanel;
	//
	public ConfirmationPopup ConfirmationPopup;
	//DEBUG INFO
	public GameObject AIMainUI;
	public GameObject AIDebugWindow;
	//
	
	//for AI development purpose
	public void ShowHideAIWindow()
	{
		// Toggles the debug window, updates it for cyclist 0 when opened, and hides the info box
		// while the window is visible.
		AIDebugWindow.SetActive(!AIDebugWindow.activeSelf);
		if (AIDebugWindow.activeSelf)
		{
			AIDebugWindow.GetComponent<AIDebugWindow>().UpdateForCyclist(0);
		}
		InfoBox.gameObject.SetActive(!AIDebugWindow.activeSelf);
	}
	
	public void OnFastForwardClick()
	{
		Proxy.OnFastForwardClick();
	}
	public void OnPauseClick()
	{
		Proxy.OnPauseClick();
		// After the proxy handles the click, the pause panel is made to match the controller's
		// paused state.
		Instance.PausePanel.SetActive(GameplayController.Instance.IsPaused());
	}
	
	public void ShowSettings()
	{
		Proxy.ShowSettings();
	}
	public void HideSettings()
	{
		Proxy.HideSettings();
	}
		
	
	
	void Start () 
	{
		// Other components reach this UI through Instance from here on.
		Instance = this;
		// Sets the z position to -400.
		gameObject.transform.localPosition = new Vector3(0.0f,0.0f,-400.0f);
		
		// Modes are checked in order: multiplayer, then time trial or team time trial, then
		// tutorials for stages 1 to 4, and normal play for anything else; a tutorial on stage 5
		// therefore uses GameplayUINormal.
		if (GameplayController.Instance.IsMultiplayer)
		{
			Proxy = new GameplayUINormalMultiplayer(this);
		}
		else if (GameplayController.Instance.IsTimeTrial || GameplayController.Instance.IsTeamTimeTrial)
		{
			Proxy = new GameplayUITimetrial(this);
		}		
		else
		if (GameplayController.Instance.IsTutorial == true && Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId == 1)
		{
			Proxy = new GameplayUITutorial1(this);
		}
		else
		if (GameplayController.Instance.IsTutorial == true && Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId == 2)
		{
			Proxy = new GameplayUITutorial2(this);
		}
		else
		if (GameplayController.Instance.IsTutorial == true && Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId == 3)
		{
			Proxy = new GameplayUITutorial3(this);
		}
		else
		if (GameplayController.Instance.IsTutorial == true && Singleton<GameDataManager>.Instance.SingleplayerStateData.SelectedEtapeId == 4)
		{
			Proxy = new GameplayUITutorial4(this);
		}
		else
			Proxy = new GameplayUINormal(this);
			
		// The proxy is started once, right after creation; Update then forwards to it every frame.
		Proxy.Start();
		
		if (GameplayController.Instance != null)
		{
			// Gives the controller the RankingPanel found on the end ranking panel object.
			GameplayController.Instance.RankingPanelReference = EndRankingPanel.GetComponent<RankingPanel>();
		}
		
		// The AI debug UI appears only when both the debug build and AI debug flags are set.
		AIMainUI.SetActive(Globals.DEBUG_BUILD && Globals.AI_DEBUG);
	}
	
	void Update () 
	{
		Proxy.Update();
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void ShowHelp()
	{
		Proxy.ShowHelp();
	}
	public void HideHelp()
	{
		Proxy.HideHelp();
	}
	public bool IsHelpVisible()
	{
		return Proxy.IsHelpVisible();
	}
	public void ActivateButtons(int helpIndex)
	{
		Proxy.ActivateButtons(helpIndex);
	}
	public void ShowHelpResults()
	{
		Proxy.ShowHelpResults();
	}
	public void ShowEndRanking()
	{
		Proxy.ShowEndRanking();
		// The AI debug UI is hidden once the end ranking is shown.
		AIMainUI.SetActive(false);
	}
	public void ShowIntermediateRanking()
	{
		Proxy.ShowIntermediateRanking();
	}
	public void BackFromRanking()
	{
		Proxy.BackFromRanking();
	}
	public void ShowInstantReward(Cyclist cyclistGainingCoins, int gainedCoins)
	{
		Proxy.ShowInstantReward(cyclistGainingCoins,gainedCoins);
	}
	public void OnHideCoinsLabelFinished()
	{
		Proxy.OnHideCoinsLabelFinished();
	}
	public void InstantRewardAnimationFinished(int coinsNumber)
	{
		Proxy.InstantRewardAnimationFinished(coinsNumber);
	}
	public void AddInfoBoxText(InfoSpeechesPriority priority, string title, string message, string buttonLabelLocId = null)
	{
		Proxy.AddInfoBoxText(priority,title,message,buttonLabelLocId);
	}
	public void InfoBoxButtonClick()
	{
		Proxy.InfoBoxButtonClick();
	}
	public void InfoBoxTapped()
	{
		Proxy.InfoBoxTapped();
	}
	public void SetFastForwardingLabel(float value)
	{
		Proxy.SetFastForwardingLabel(value);
	}
	public void UpdateCyclistBoxesPositions(int selectedCyclistBoxSlot)
	{
		Proxy.UpdateCyclistBoxesPositions(selectedCyclistBoxSlot);
	}
	public void DeselectCyclistsBoxes(int leftOut)
	{
		Proxy.DeselectCyclistsBoxes(leftOut);
	}
	public void CyclistBoxClicked(CyclistBox cyclistBox)
	{
		Proxy.CyclistBoxClicked(cyclistBox);
	}
	public void MinimapViewShouldChange(MiniMap minimap, UIToggle buttonGroups)
	{
		Proxy.MinimapViewShouldChange(minimap, buttonGroups);
	}
	public void GroupsButtonClicked()
	{
		Proxy.GroupsButtonClicked();
	}
	public void MinimapButtonClicked()
	{
		Proxy.MinimapButtonClicked();
	}
	public void SomeActionWheelButtonClicked()
	{
		Proxy.SomeActionWheelButtonClicked();
	}
	public void QTEButtonClicked()
	{
		Proxy.QTEButtonClicked();
	}
	public void QTEReachedSide()
	{
		Proxy.QTEReachedSide();
	}
	
	public void OnQuitClick()
	{
		// This object is passed as the popup's delegate, so the answer comes back through
		// popupDismissedWithConfirmation.
		global::ConfirmationPopup.Instance.Show(Localization.Localize("ID_CONFIRMATION"), Localization.Localize("ID_QUIT_STAGE_CONFIRMATION"),this);
	}
	
	public void popupDismissedWithConfirmation(bool confirmed)
	{
		if(confirmed)
		{
			// Only a confirmed popup reaches the proxy's quit handling; a cancel does nothing.
			Proxy.OnQuitClick();
		}
	}
	
}
