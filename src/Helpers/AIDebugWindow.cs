/*
 * Debug panel for inspecting the AI. The user submits a cyclist id, a '#'-prefixed list position
 * or part of a name, and the window shows that cyclist's log lines and last neural input/output
 * from AIDebugManager. It also points the camera at the cyclist and, for NPCs, refreshes a detail
 * panel every frame. AIDebugManager pushes updates through UpdateForCyclist, which does nothing
 * while the window's object is inactive. Two buttons toggle the game's pause and step the time
 * scale between 100%, 50% and 25%.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;

public class AIDebugWindow : MonoBehaviour 
{
    public UILabel			Output;
	public UIInput			Input;
	
	public UIPanel			PanelInfo;
	public UILabel			LabelAction;
	public UILabel			LabelEnergy;
	public UILabel			LabelHeartbeat;
	public UILabel			LabelName;
	public UILabel			LabelObjective;
	public UILabel			LabelPOI;
	public UILabel			LabelPOITitle;
	public UILabel			LabelRival;
	public UILabel			LabelState;
    public UILabel          LabelPolka;
    public UILabel          LabelGreen;
    public UILabel          LabelSpecialty;
    public UILabel          LabelBikeLevel;
    public UILabel          LabelRivalSpeciality;
    public UILabel          LabelNeuralInput;
    public UILabel          LabelNeuralOutput;

    public UIButtonMessage PauseBtn;
    public UILabel PauseLabel;

    public UIButtonMessage SpeedBtn;
    public UILabel SpeedLabel;

	private int				currentCyclistId;
	private Cyclist			currentCyclist;

	private bool			isDecreasing = true;

	/// <summary>
	/// Registers itself with the manager only when AI debugging is on, so AddMessage has a window
	/// to refresh. It hides the info panel and deactivates its own object, so it starts hidden. It
	/// wires both buttons by method name and clears all logs held by the manager.
	/// </summary>
	void Start ()
	{
		Output.text = string.Empty;
	    if (Globals.AI_DEBUG)
	    {
	        Singleton<AIDebugManager>.Instance.Window = this;
	    }

		PanelInfo.alpha = 0.0f;
        currentCyclist = null;

        gameObject.SetActive(false);

        PauseBtn.target = gameObject;
        PauseBtn.functionName = "PauseBtnPressed";

        SpeedBtn.target = gameObject;
        SpeedBtn.functionName = "SpeedBtnPressed";
        
        LabelNeuralInput.text = string.Empty;
        LabelNeuralOutput.text = string.Empty;
                
        Singleton<AIDebugManager>.Instance.Reset();
    }

	void Update ()
	{
		if(currentCyclist != null)
			SetCyclistInfo();
	}
	
	/// <summary>
	/// Resolves the text in this order: a plain integer, then empty text meaning 0 (the shared
	/// log), then '#n' meaning the n-th cyclist in list order, then the first cyclist whose full
	/// name contains the text. For example, '#3' reads Cyclists[2] and uses its AssignedId. If
	/// nothing matches, id stays -1 and the shared log is selected.
	/// </summary>
	public void onInputSubmit ()
	{
        int id = -1;
        try
        {
            id = int.Parse(Input.value);
        }
        catch (FormatException)
        {
        }

        if (Input.value == string.Empty)
        {
            id = 0;
        }

        if (Input.value.StartsWith("#"))
        {
            int index = int.Parse(Input.value.Substring(1));
            Cyclist c = GameplayController.Instance.Cyclists[index - 1];
            if (c != null)
            {
                id = c.AssignedId;
            }
        }

		if(id == -1)
		{
			List<Cyclist> cyclists = GameplayController.Instance.Cyclists;
			foreach(Cyclist cyclist in cyclists)
			{
				if(cyclist.data.StaticData.FullName.Contains(Input.value))
				{
					UnityEngine.Debug.LogWarning("found cyclist by name: " + Input.value + ", " + cyclist.data.StaticData.FullName);
					id = cyclist.AssignedId;
					break;
				}
			}
		}

		if(id != -1)
		{
            currentCyclistId = id;
		}
		else
		{
			currentCyclistId = 0;
		}

		// The id may still be -1 here. currentCyclistId is already 0 in that case, so
		// UpdateForCyclist passes its check and shows the shared log.
		UpdateForCyclist(id);
		
		// Only ids above 0 move the camera. The detail panel and per-frame refresh are enabled
		// only for NPCs; a player cyclist is followed but the panel is hidden.
		if(currentCyclistId > 0)
		{
            Cyclist c = GameplayController.Instance.GetCyclistById(currentCyclistId);
            GameplayController.Instance.GameCamera.SetCameraFollowedCyclist(c);
            if(c is CyclistNPC)
            {
                PanelInfo.alpha = 1.0f;
                currentCyclist = c;
            }
            else
            {
                PanelInfo.alpha = 0.0f;
            }
		}
		else
		{
            currentCyclist = null;
            PanelInfo.alpha = 0.0f;
		}
	}
	
	/// <summary>
	/// Refreshes only when the update concerns the shown cyclist, when the shared log is shown (0),
	/// or when the update itself is for id 0. Updates for other cyclists are ignored. The text
	/// always comes from currentCyclistId, not from the argument.
	/// </summary>
	public void UpdateForCyclist(int cyclistId)
	{
		if(!gameObject.activeSelf)
		{
			return;
		}

		if (Globals.AI_DEBUG)
		{
			if( currentCyclistId == cyclistId || currentCyclistId == 0 || cyclistId == 0 )
			{
				string output = Singleton<AIDebugManager>.Instance.GetLogsForCyclist(currentCyclistId);
				Output.text = output;

				List<string> neuralOutput = Singleton<AIDebugManager>.Instance.GetNeuralLogsForCyclist(currentCyclistId);
				// With no neural pair recorded yet the manager returns null, so both labels are
				// cleared.
				if (neuralOutput != null)
				{
					LabelNeuralInput.text = neuralOutput[0];
					LabelNeuralOutput.text = neuralOutput[1];
				}
				else
				{
					LabelNeuralInput.text = string.Empty;
					LabelNeuralOutput.text = string.Empty;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs every frame while an NPC is selected, so the labels track live values.
	/// </summary>
	public void SetCyclistInfo()
	{
        // This is the 1-based position in the controller's list, shown after '#' to match the '#n'
        // input form.
        int listOrder = GameplayController.Instance.Cyclists.IndexOf(currentCyclist) + 1;
		LabelName.text = "[" + string.Format("{0:000}", currentCyclist.AssignedId) + "] " + currentCyclist.data.StaticData.FullName + " #" + listOrder;
		
		string specialityStr = "" + currentCyclist.data.StaticData.Type;
		if (currentCyclist.data.IsLeader())
		{
			specialityStr += " (LEADER)";
		}
		LabelSpecialty.text = specialityStr;
		
		// A team without static data is labelled as the player's bike.
		LabelBikeLevel.text = "Bike: " + (Globals.ALL_CYCLIST_HAVING_THE_SAME_BIKE ? "AVG (5)" : currentCyclist.Team.data.StaticData != null ? "" + currentCyclist.Team.data.StaticData.DefaultBikeUpgrade : "player's bike");
		// Energy is shown as a share of 10000. For example, 7550 gives (int)75.5 = 75%.
		LabelEnergy.text = "Energy: " + (int)((currentCyclist.VirtualEnergy/10000.0f)*100f) + "%";
		LabelEnergy.text += "  ::  " + currentCyclist.LastTileEnergyDifferenceWithBike.ToString("0.000") + " ::  no bike: " + currentCyclist.LastTileEnergyDifferenceWithoutBike.ToString("0.000");
		LabelHeartbeat.text = "Heartbeat: " + (int)currentCyclist.Heartbeat;
		LabelHeartbeat.text += "  ::  " + currentCyclist.LastTileHeartbeatDifferenceWithBike.ToString("0.000") + " ::  no bike: " + currentCyclist.LastTileHeartbeatDifferenceWithoutBike.ToString("0.000");
		LabelPolka.text = "Polka Points: " + currentCyclist.VirtualPolkaPoints;
		LabelGreen.text = "Green Points: " + currentCyclist.VirtualGreenPoints;

		LabelAction.text = "" + currentCyclist.State.Action;
		LabelState.text = currentCyclist.State.GetType().ToString();
		
		// The cast requires the selected cyclist to be a CyclistNPC. A null strategy passes the
		// cast and gets placeholder text below.
		AICyclistStrategy strat = (AICyclistStrategy) ((CyclistNPC)currentCyclist).strategy;
		
		if (strat != null)
		{
			LabelObjective.text = strat.GetObjectiveDescription();
			LabelPOI.text = strat.GetPoiDescription();
			LabelPOITitle.text = strat.GetPoiTitleDescription();
			LabelRival.text = strat.GetRivalDescription();
			LabelRivalSpeciality.text = strat.GetRivalSpecialityDescription();
		}
		else
		{
			LabelObjective.text = "---";
			LabelPOI.text = "---";
			LabelPOITitle.text = string.Empty;
			LabelPOITitle.text = "Current POI:";
			LabelRival.text = "---";
			LabelRivalSpeciality.text = string.Empty;
		}
	}

    /// <summary>
    /// Toggles pause, then reads the state back, so the label shows what the controller reports
    /// after the call.
    /// </summary>
    public void PauseBtnPressed()
    {
        GameplayController.Instance.Pause(!GameplayController.Instance.IsPaused());
        if (GameplayController.Instance.IsPaused())
        {
            PauseLabel.text = "Resume";
        }
        else
        {
            PauseLabel.text = "Pause";
        }
    }

    /// <summary>
    /// Cycles the time scale 1 → 0.5 → 0.25 → 0.5 → 1, with isDecreasing holding the direction
    /// while at 0.5. Any scale other than 1 or 0.25 is treated as the midpoint, so it moves to 0.25
    /// or 1 depending on the last direction.
    /// </summary>
    public void SpeedBtnPressed()
    {
        float currentSpeed = Time.timeScale;
        if (currentSpeed == 1.0f)
        {
            isDecreasing = true;
            Time.timeScale = 0.5f;
            SpeedLabel.text = "50%";
        }
        else if (currentSpeed == 0.25f)
        {
            isDecreasing = false;
            Time.timeScale = 0.5f;
            SpeedLabel.text = "50%";
        }
        else
        {
            if (isDecreasing)
            {
                Time.timeScale = 0.25f;
                SpeedLabel.text = "25%";
            }
            else
            {
                Time.timeScale = 1f;
                SpeedLabel.text = "100%";
            }
        }
    }
}
