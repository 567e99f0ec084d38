/*
 * Drives the player's in-race HUD. It builds one box per player cyclist and keeps those boxes
 * ordered by road position and matched to the cyclist the camera follows. It also animates coin
 * rewards, and opens and closes the ranking, help and settings panels while pausing the game.
 * Every widget is reached through the GameplayUI proxy passed to the constructor. Start has to run
 * before Update, because Start creates the cyclist boxes and the reward pool that later calls use.
 * Subclasses for race modes and tutorials override the virtual members, several of which are empty
 * hooks here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameplayUIGeneric
{
	protected GameplayUI Proxy;

	/// <summary>
	/// Set when the boxes have been closed because the camera left the player's cyclists, so that
	/// closing runs once instead of every frame.
	/// </summary>
	private bool allCyclistBoxesClosed;
	/// <summary>
	/// Player cyclist whose box was last opened to follow the camera. It is cleared when all boxes
	/// close, so returning to that same cyclist selects its box again.
	/// </summary>
	private Cyclist selectedCyclistBoxOpened;

	/// <summary>
	/// Seconds left before the coin label slides away; zero or below means no hide is pending.
	/// </summary>
	protected float HideCoinsLabelTimer;
	protected bool StageFinishHandled;
	protected bool HelpVisible;
	protected bool SettingsVisible;

	/// <summary>
	/// Next slot to use in the five-object reward pool, cycling from 0 to 4.
	/// </summary>
	private int instantRewardPoolIndex;
	/// <summary>
	/// Pause state captured as a ranking opens, so that BackFromRanking does not unpause a game
	/// that was already paused.
	/// </summary>
	protected bool WasPausedWhenShowingRankings;

	protected List<CyclistBox> CyclistBoxes = new List<CyclistBox>();
	/// <summary>
	/// Seconds until the next check of box order, reset to 5 after each check.
	/// </summary>
	protected float UpdateCyclistBoxOrderTimer = 5f;

	/// <summary>
	/// Five reward popups, created in Start and reused in turn by CreateInstantRewardUI.
	/// </summary>
	private GameObject[] instantRewardGO = new GameObject[5];
	/// <summary>
	/// Player cyclists in the order their boxes are stacked. It is filled on the first
	/// UpdateCyclistBoxes call and re-sorted only when the field order clearly changes.
	/// </summary>
	private List<Cyclist> OrderOfCyclistBoxes = new List<Cyclist>();

	public GameplayUIGeneric (GameplayUI proxy)

	{
		Proxy = proxy;
	}

	#region ***STATUS***

	public virtual void Start ()

	{
		CreateCyclistBoxes();
		Proxy.ConinsLabel.text = Singleton<GameDataManager>.Instance.PlayerStateData.Money.ToString();
		Proxy.FastForwardingButton.SetActive(false);
		Proxy.InfoBox.InfoBoxParent.SetActive(true);
		Proxy.InfoBox.InfoBoxButton.SetActive(false);

		// CreateCyclistBoxes has already selected the leader's box. Recording the leader here
		// stops UpdateCyclistBoxes from selecting it a second time when the camera follows the
		// leader.
		selectedCyclistBoxOpened = GameplayController.Instance.PlayerLeader;

		for(int i = 0; i < 5; i++)
		{
			// Each popup is parked at a far local position until CreateInstantRewardUI hands it to
			// InstantReward.Setup.
			instantRewardGO[i] = NGUITools.AddChild(Proxy.InstantRewardParent, Proxy.InstantRewardPrefab);
			instantRewardGO[i].transform.position = new Vector3(0f, 0f, 0f);
			instantRewardGO[i].transform.localPosition = new Vector3(20000f, 20000f, 0f);
		}

		Transform qtePanel = GameplayUI.Instance.QTEUI.MainPanel.transform;
		// Puts the QTE panel at x = 0 and keeps its current y and z.
		qtePanel.localPosition = new Vector3(0f, qtePanel.localPosition.y, qtePanel.localPosition.z);
	}
	#endregion

	#region ***MAIN UPDATE***

	public virtual void Update ()
	{
		UpdateCyclistBoxes();
		UpdateCoinsLabel();

		// The flag makes finish handling run once, on the first frame EtapeFinished is seen.
		if(!StageFinishHandled && GameplayController.Instance.EtapeFinished)
		{
			StageFinishHandled = true;
			HandleStageFinish();
		}

		// Escape works back through layers. An open ranking with a visible back button closes
		// first. Otherwise settings open. With settings open, a shown confirmation popup is
		// answered No, and only after that do the settings close.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(GameplayController.Instance != null &&
			   GameplayController.Instance.RankingPanelReference != null &&
			   GameplayController.Instance.RankingPanelReference.gameObject.activeSelf &&
			   GameplayController.Instance.RankingPanelReference.BackButton != null &&
			   GameplayController.Instance.RankingPanelReference.BackButton.activeSelf)
			{
				Proxy.BackFromRanking();
			}
			else if(!SettingsVisible)
			{
				ShowSettings();
			}
			else if(ConfirmationPopup.Instance.gameObject.activeInHierarchy)
			{
				ConfirmationPopup.Instance.NoBtnPressed(null);
			}
			else
			{
				HideSettings();
			}
		}
	}

	public void HandleStageFinish ()
	{
		Proxy.InfoBox.Open(false);
	}
	#endregion

	#region ***STATUS - RANKING***

	public virtual void ShowEndRanking ()

	{
		Proxy.EndRankingPanel.SetActive(true);
		RankingPanel panel = Proxy.EndRankingPanel.GetComponent<RankingPanel>();
		panel.ShowEndRanking();

		// The end ranking replaces the cyclist boxes, so every box is hidden.
		for(int i = 0; i < CyclistBoxes.Count; i++)
		{
			CyclistBoxes[i].gameObject.SetActive(false);
		}
	}

	public virtual void ShowIntermediateRanking ()

	{
		Singleton<SoundManager>.Instance.PlaySound("BUTTON", false);

		// Read before pausing, otherwise the stored value would always be true.
		WasPausedWhenShowingRankings = GameplayController.Instance.IsPaused();
		GameplayController.Instance.Pause(true);

		Proxy.EndRankingPanel.SetActive(true);
		RankingPanel panel = Proxy.EndRankingPanel.GetComponent<RankingPanel>();
		panel.ShowIntermediateRanking();
	}

	public virtual void BackFromRanking ()

	{
		Singleton<SoundManager>.Instance.PlaySound("BUTTON", false);

		if(!WasPausedWhenShowingRankings)
		{
			GameplayController.Instance.Pause(false);
		}

		Proxy.EndRankingPanel.SetActive(false);
	}
	#endregion

	#region ***HELP***

	public virtual void ShowHelp ()

	{
		HelpVisible = true;
		GameplayController.Instance.Pause(true);
		HelpController.Instance.ShowPanel(0);
	}

	public virtual void HideHelp ()

	{
		HelpVisible = false;
		GameplayController.Instance.Pause(false);
	}

	public virtual bool IsHelpVisible ()
	{
		return HelpVisible;
	}

	/// <summary>
	/// Disables all five action buttons and hides their cooldown timers, then re-enables only the
	/// group for the help page. Index 0 enables the pace buttons, 1 enables sprint, team attack and
	/// attack, and 2 enables gel and water; any other index leaves all five disabled. The pace
	/// buttons are changed only in case 0.
	/// </summary>
	public virtual void ActivateButtons (int helpIndex)
	{
		Proxy.ActionWheelUI.SprintButtonCooldownTimer.gameObject.SetActive(false);
		Proxy.ActionWheelUI.TeamAttackButtonCooldownTimer.gameObject.SetActive(false);
		Proxy.ActionWheelUI.AttackButtonCooldownTimer.gameObject.SetActive(false);
		Proxy.ActionWheelUI.GelButtonCooldownTimer.gameObject.SetActive(false);
		Proxy.ActionWheelUI.WaterButtonCooldownTimer.gameObject.SetActive(false);

		Proxy.ActionWheelUI.SprintButton.isEnabled = false;
		Proxy.ActionWheelUI.TeamAttackButton.isEnabled = false;
		Proxy.ActionWheelUI.AttackButton.isEnabled = false;
		Proxy.ActionWheelUI.GelButton.isEnabled = false;
		Proxy.ActionWheelUI.WaterButton.isEnabled = false;

		switch(helpIndex)
		{
		case 0:
			Proxy.ActionWheelUI.SlowPaceButton.isEnabled = true;
			Proxy.ActionWheelUI.RideAlongButton.isEnabled = true;
			Proxy.ActionWheelUI.FastPaceButton.isEnabled = true;
			Proxy.ActionWheelUI.SlowPaceButtonSprite.alpha = 1f;
			Proxy.ActionWheelUI.RideAlongButtonSprite.alpha = 1f;
			Proxy.ActionWheelUI.FastPaceButtonSprite.alpha = 1f;
			break;
		case 1:
			Proxy.ActionWheelUI.SprintButton.isEnabled = true;
			Proxy.ActionWheelUI.TeamAttackButton.isEnabled = true;
			Proxy.ActionWheelUI.AttackButton.isEnabled = true;
			Proxy.ActionWheelUI.SprintButtonIcon.SetActive(true);
			Proxy.ActionWheelUI.TeamAttackButtonIcon.SetActive(true);
			Proxy.ActionWheelUI.AttackButtonIcon.SetActive(true);
			Proxy.ActionWheelUI.SprintButtonIconSprite.alpha = 1f;
			Proxy.ActionWheelUI.TeamAttackButtonIconSprite.alpha = 1f;
			Proxy.ActionWheelUI.AttackButtonIconSprite.alpha = 1f;
			break;
		case 2:
			Proxy.ActionWheelUI.GelButton.isEnabled = true;
			Proxy.ActionWheelUI.WaterButton.isEnabled = true;
			Proxy.ActionWheelUI.GelButtonIcon.SetActive(true);
			Proxy.ActionWheelUI.WaterButtonIcon.SetActive(true);
			break;
		}
	}

	public virtual void ShowHelpResults ()

	{
		HelpVisible = true;
		GameplayController.Instance.Pause(true);
		HelpController.Instance.ShowPanel(3);
	}
	#endregion

	#region ***FAST FORWARD & PAUSE***

	public virtual void SetFastForwardingLabel (float value)
	{
		// Any speed above 1.9 counts as double, so 2 shows "x2" and 1 shows "x1", without an exact
		// float comparison.
		if(value > 1.9f)
		{
			Proxy.FastForwardingButtonLabel.text = "x2";
			Proxy.FastForwardingButtonSprite.spriteName = "speedx2";
		}
		else
		{
			Proxy.FastForwardingButtonLabel.text = "x1";
			Proxy.FastForwardingButtonSprite.spriteName = "speedx1";
		}
	}

	public virtual void OnFastForwardClick ()
	{
		// Toggles between 1 and 2; any speed above 1.9 drops back to 1.
		if(GameplayController.Instance.GetFastForwardingSpeed() > 1.9f)
		{
			GameplayController.Instance.SetFastForwardingSpeed(1f);
		}
		else
		{
			GameplayController.Instance.SetFastForwardingSpeed(2f);
		}
	}

	public virtual void OnPauseClick ()
	{
		if(GameplayController.Instance.IsPaused())
		{
			GameplayController.Instance.Pause(false);
		}
		else
		{
			GameplayController.Instance.Pause(true);
		}
	}
	#endregion

	#region ***SETTINGS***

	public virtual void ShowSettings ()
	{
		SettingsVisible = true;
		GameplayController.Instance.Pause(true);
		Proxy.SettingsPanel.gameObject.SetActive(true);
	}

	public virtual void HideSettings ()
	{
		SettingsVisible = false;

		// Resumes the game only when no end ranking, pause panel or help panel is shown, so
		// closing settings over one of them leaves the game paused.
		if(!Proxy.EndRankingPanel.activeSelf && !Proxy.PausePanel.activeSelf && !HelpController.Instance.HelpEnabled)
		{
			GameplayController.Instance.Pause(false);
		}

		Proxy.SettingsPanel.gameObject.SetActive(false);
	}

	public virtual bool AreSettingsVisible ()
	{
		return SettingsVisible;
	}
	#endregion

	#region ***INFO BOX***

	public void AddInfoBoxText (InfoSpeechesPriority priority, string title, string message, string buttonLabelLocId = null)
	{
		Proxy.InfoBox.AddInfoBoxText(priority, title, message, buttonLabelLocId, 0f);
	}

	public virtual void InfoBoxTapped ()
	{
		GameplayUI.Instance.InfoBox.InfoBoxTapped();
	}

	public virtual void InfoBoxButtonClick ()
	{
	}
	#endregion

	#region ***CYCLIST BOXES***

	protected virtual void CreateCyclistBoxes ()
	{
		// OrderByDescending on a bool puts true first, so leader boxes are created before the
		// others.
		foreach(Cyclist cyclist in GameplayController.Instance.PlayerCyclists.OrderByDescending(c => c.data.IsLeader()).ToList())
		{
			CyclistBoxes.Add(CreateCyclistBox(cyclist));
		}

		// Relies on PlayerCyclists holding a leader, because Find returns null when no box
		// matches.
		CyclistBoxes.Find(cb => cb.Cyclist.data.IsLeader()).Select(true);
	}

	/// <summary>
	/// Instantiates the prefab under CyclistBoxesParent and binds it to the cyclist. It does not
	/// add the box to CyclistBoxes; callers do that.
	/// </summary>
	protected CyclistBox CreateCyclistBox (Cyclist cyclist)
	{
		CyclistBox newCyclistBox = (Object.Instantiate(Proxy.CyclistBoxPrefab) as GameObject).GetComponent<CyclistBox>();
		newCyclistBox.gameObject.transform.parent = Proxy.CyclistBoxesParent.transform;
		newCyclistBox.Cyclist = cyclist;
		return newCyclistBox;
	}

	protected virtual void UpdateCyclistBoxes ()
	{
		// After the stage ends, the boxes stay as they were.
		if(GameplayController.Instance.EtapeFinished)
		{
			return;
		}

		UpdateCyclistBoxOrderTimer -= Time.deltaTime;

		if(OrderOfCyclistBoxes.Count == 0)
		{
			foreach(Cyclist cyclist in GameplayController.Instance.PlayerCyclists)
			{
				OrderOfCyclistBoxes.Add(cyclist);
			}
		}

		Cyclist selectedCyclist = null;
		// During a QTE only the selected player cyclist's box is kept on screen.
		if(Proxy != null && Proxy.QTEUI != null && Proxy.QTEUI.IsActiveQTE)
		{
			selectedCyclist = GameplayController.Instance.PlayerCyclists.Find(c => c.CyclistBoxUI != null && c.CyclistBoxUI.Selected);
		}

		if(Proxy.QTEUI.IsActiveQTE && selectedCyclist != null)
		{
			// Moves the selected box to slot 0 and hides every other box in the list.
			foreach(Cyclist cyclist in OrderOfCyclistBoxes)
			{
				if(cyclist == selectedCyclist)
				{
					selectedCyclist.CyclistBoxUI.BoxSlot = 0;
					selectedCyclist.CyclistBoxUI.PositionBox(true);
					selectedCyclist.CyclistBoxUI.gameObject.SetActive(true);
				}
				else
				{
					cyclist.CyclistBoxUI.gameObject.SetActive(false);
				}
			}

			// Zeroing the timer makes the reorder branch run on the first frame after the QTE
			// ends, which restores all boxes straight away.
			UpdateCyclistBoxOrderTimer = 0f;
		}
		else
		{
			if(UpdateCyclistBoxOrderTimer <= 0f)
			{
				UpdateCyclistBoxOrderTimer = 5f;

				bool orderChanged = false;
				// Scans pairs of unfinished cyclists for one listed earlier that trails a later
				// one by more than a road element width. For example, with a width of 1, x = 3
				// against x = 5 gives 3 + 1 < 5 and triggers a re-sort; a gap within one width
				// does not.
				for(int i = 0; i < OrderOfCyclistBoxes.Count; i++)
				{
					for(int j = i + 1; j < OrderOfCyclistBoxes.Count; j++)
					{
						if(!OrderOfCyclistBoxes[i].Finished && !OrderOfCyclistBoxes[j].Finished)
						{
							orderChanged = OrderOfCyclistBoxes[i].Position.x + MapHelpers.RoadElementWidthInSceneValues < OrderOfCyclistBoxes[j].Position.x;
							if(orderChanged)
							{
								break;
							}
						}
					}

					if(orderChanged)
					{
						break;
					}
				}

				if(orderChanged)
				{
					// Furthest-ahead cyclist first; each box slot becomes its cyclist's index in
					// this list.
					OrderOfCyclistBoxes = OrderOfCyclistBoxes.OrderByDescending(c => c.transform.localPosition.x).ToList();
				}

				bool selectedFound = false;
				foreach(Cyclist cyclist in OrderOfCyclistBoxes)
				{
					cyclist.CyclistBoxUI.BoxSlot = OrderOfCyclistBoxes.IndexOf(cyclist);
					// selectedFound is updated after positioning. The selected box and those above
					// it therefore get 5, and every box below it gets 0.
					cyclist.CyclistBoxUI.PositionBox(selectedFound ? 0 : 5);
					selectedFound = selectedFound || cyclist.CyclistBoxUI.Selected;
					cyclist.CyclistBoxUI.gameObject.SetActive(true);
				}
			}

			// When the camera moves to a non-player cyclist, all boxes are deselected once and the
			// remembered cyclist is cleared.
			if(!allCyclistBoxesClosed && !(GameplayController.Instance.GameCamera.CameraFollowedCyclist is CyclistPlayer))
			{
				allCyclistBoxesClosed = true;
				selectedCyclistBoxOpened = null;

				foreach(CyclistBox cyclistBox in CyclistBoxes)
				{
					cyclistBox.Select(false);
					cyclistBox.PositionBox(false);
				}
			}
			else
			{
				// Re-armed as soon as the camera is back on a player cyclist, so the next switch
				// away closes the boxes again.
				allCyclistBoxesClosed = !(GameplayController.Instance.GameCamera.CameraFollowedCyclist is CyclistPlayer);

				// Selects the box of a newly followed player cyclist. The check against
				// selectedCyclistBoxOpened keeps this from repeating every frame.
				if(GameplayController.Instance.GameCamera.CameraFollowedCyclist is CyclistPlayer &&
				   selectedCyclistBoxOpened != GameplayController.Instance.GameCamera.CameraFollowedCyclist)
				{
					selectedCyclistBoxOpened = GameplayController.Instance.GameCamera.CameraFollowedCyclist;

					foreach(CyclistBox cyclistBox in CyclistBoxes)
					{
						if(cyclistBox.Cyclist == selectedCyclistBoxOpened && !cyclistBox.Selected)
						{
							cyclistBox.Select(true);
						}
					}
				}
			}
		}
	}

	public void UpdateCyclistBoxesPositions (int selectedCyclistBoxSlot)
	{
		// Every box is passed the same selected slot and places itself from it.
		foreach(CyclistBox cyclistBox in CyclistBoxes)
		{
			cyclistBox.PositionBox(selectedCyclistBoxSlot);
		}
	}

	/// <summary>
	/// Deselects every box except the one in slot leftOut; if two boxes share that slot, both keep
	/// their selection.
	/// </summary>
	public void DeselectCyclistsBoxes (int leftOut)
	{
		foreach(CyclistBox cyclistBox in CyclistBoxes)
		{
			if(cyclistBox.BoxSlot != leftOut)
			{
				cyclistBox.Select(false);
			}
		}
	}

	public virtual void CyclistBoxClicked (CyclistBox cyclistBox)
	{
		Singleton<SoundManager>.Instance.PlaySound("BUTTON", false);
		cyclistBox.Select(true);
	}
	#endregion

	#region ***COINS***

	protected virtual void UpdateCoinsLabel ()
	{
		// The countdown runs only while positive, so HideCoinsLabel fires once for each
		// ShowCoinsLabel.
		if(HideCoinsLabelTimer > 0f)
		{
			HideCoinsLabelTimer -= Time.deltaTime;

			if(HideCoinsLabelTimer <= 0f)
			{
				HideCoinsLabel();
			}
		}
	}

	public void ShowInstantReward (Cyclist cyclistGainingCoins, int gainedCoins)
	{
		ShowCoinsLabel(gainedCoins);
		CreateInstantRewardUI(cyclistGainingCoins, gainedCoins);
	}

	/// <summary>
	/// Turns the label yellow and bounces its parent to y = 150 over 1.5 s. A reward arriving
	/// within 4 s restarts the countdown and delays the hide.
	/// </summary>
	private void ShowCoinsLabel (int gainedCoins)
	{
		Proxy.ConinsLabel.color = new Color32(253, 240, 55, 255);
		TweenPosition tween = TweenPosition.Begin(Proxy.ConinsLabelParent, 1.5f, new Vector3(0f, 150f, 0f));
		tween.method = UITweener.Method.BounceIn;
		HideCoinsLabelTimer = 4f;
	}

	private void HideCoinsLabel ()
	{
		// Slides the label parent to y = 300 over 1 s, then resets the label scale when the tween
		// finishes.
		TweenPosition tween = TweenPosition.Begin(Proxy.ConinsLabelParent, 1f, new Vector3(0f, 300f, 0f));
		tween.method = UITweener.Method.Linear;
		EventDelegate.Add(tween.onFinished, OnHideCoinsLabelFinished);
	}

	public void OnHideCoinsLabelFinished ()
	{
		Proxy.ConinsLabel.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	private void CreateInstantRewardUI (Cyclist cyclistGainingCoins, int gainedCoins)
	{
		// Round-robin pool: the sixth reward reuses the first popup, even if that popup is still
		// animating.
		GameObject rewardGO = instantRewardGO[instantRewardPoolIndex];

		instantRewardPoolIndex++;
		if(instantRewardPoolIndex > 4)
		{
			instantRewardPoolIndex = 0;
		}

		InstantReward instantReward = rewardGO.GetComponent<InstantReward>();
		instantReward.Setup(cyclistGainingCoins, gainedCoins, Proxy.InstantRewardParent.transform, Proxy.ConinsLabelParent.transform.parent.transform);
	}

	/// <summary>
	/// The label text must stay a plain integer for int.Parse. For example, "120" plus 15 becomes
	/// "135", and the yellow from ShowCoinsLabel fades back to white over 0.5 s.
	/// </summary>
	public void InstantRewardAnimationFinished (int coinsNumber)
	{
		TweenColor.Begin(Proxy.ConinsLabel.gameObject, 0.5f, Color.white);
		Proxy.ConinsLabel.text = (int.Parse(Proxy.ConinsLabel.text) + coinsNumber).ToString();
	}
	#endregion

	#region ***IN-GAME HUD***

	public virtual void MinimapViewShouldChange (MiniMap minimap, UIToggle buttonGroups)
	{
		// A toggle value of true shows groups; false shows the map.
		if(buttonGroups.value)
		{
			minimap.ShowGroups();
		}
		else
		{
			minimap.ShowMap();
		}
	}

	/// <summary>
	/// Empty hooks; the tutorial classes override some of them to advance their steps.
	/// </summary>
	public virtual void GroupsButtonClicked ()
	{
	}

	public virtual void MinimapButtonClicked ()
	{
	}
	#endregion

	#region ***ACTION WHEEL***

	public virtual void SomeActionWheelButtonClicked ()
	{
	}
	#endregion

	#region ***QTE***

	public virtual void QTEButtonClicked ()
	{
	}

	public virtual void QTEReachedSide ()
	{
	}
	#endregion

	public void OnQuitClick ()
	{
		GameplayController.Instance.Quit();
	}
}
