/*
 * Chooses an AI strategy for each NPC cyclist. Init loads the objective list once, plus one neural
 * network per objective type stored at the type's enum value. GetStrategy walks the objectives in
 * list order and builds an AICyclistStrategy from the first one the cyclist qualifies for. It
 * pairs that objective with a point of interest from the map and a rival taken from the standings
 * or the controller's cyclist list. Init must run before GetStrategy, because objectives and nns
 * stay null until then.
 */
using System;
using System.Collections.Generic;
using Encog.Neural.Networks;
using Encog.Neural.Networks.Layers;

public class AIManager : Singleton<AIManager> 
{
	/// <summary>
	/// Kept in the builder's order. GetStrategy takes the first possible entry, so an objective's
	/// position sets its priority.
	/// </summary>
	private List <AIObjective> objectives;
	/// <summary>
	/// Indexed by (int)AIObjectiveType and sized to the number of enum values, so the enum values
	/// must run 0..n-1 without gaps.
	/// </summary>
	private BasicNetwork[]				nns;
    private bool initialized = false;

	protected AIManager()
	{
	}
	
	/// <summary>
	/// The initialized flag makes repeated calls return at once. It is set before loading, so a
	/// call that fails partway is not attempted again.
	/// </summary>
	public void Init()
	{
        if (initialized)
            return;

        this.initialized = true;
	    objectives = AIObjectivesBuilder.GetObjectives();

	    nns = new BasicNetwork[Enum.GetValues(typeof (AIObjectiveType)).Length];
	    foreach (AIObjectiveType type in Enum.GetValues(typeof (AIObjectiveType)))
	    {
	        // The file number is read from AIObjective_NNFile.nn_file at the type's value and
	        // formatted to two digits. For example, an entry of 3 gives "objective_03".
	        string filename = "objective_" + string.Format("{0:00}", AIObjective_NNFile.nn_file[(int)type]);
            BasicNetwork nn = EgReader.loadNeuralNetwork(filename);
	        nns[(int)type] = nn;
	    }
	}
	
	public void Update ()
	{
	}

	/// <summary>
	/// Returns null when no objective is possible for this cyclist.
	/// </summary>
	public CyclistStrategy GetStrategy(CyclistNPC c)
	{
		CyclistStrategy strategy = null;
        // In the tutorial, the objective at list index 19 is used for every NPC, with no
        // IsPossible check and no debug message. The list must therefore hold at least 20
        // objectives.
        if (GameplayController.Instance != null && GameplayController.Instance.IsTutorial)
        {
            AIObjective obj = objectives[19];
            AIPointOfInterest poi = GetPointOfInterest(obj, c);
            AIRival rival = GetRival(obj, c);

            return new AICyclistStrategy(obj, c, rival, poi, nns[(int)obj.Type]);
        }

		// The first objective whose IsPossible passes wins. The loop breaks there, so later
		// objectives are never checked.
		foreach(AIObjective obj in objectives)
		{
            if (obj.IsPossible(c))
            {
                AIPointOfInterest poi = GetPointOfInterest(obj, c);
                AIRival rival = GetRival(obj, c);
                // The network is chosen by the objective's type, so objectives of the same type
                // receive the same BasicNetwork reference.
                strategy = new AICyclistStrategy(obj, c, rival, poi, nns[(int) obj.Type]);
                if (Globals.AI_DEBUG)
                {
                    // Logged only when AI debugging is on. AddMessage refreshes the registered
                    // debug window, which must exist at that point.
                    AIDebugManager.Instance.AddMessage(c.AssignedId, "Objective " + obj.Type);
                }
                break;
            }
		}
		
		return strategy;
	}
	
	/// <summary>
	/// Finish-line objectives take map.FinishingLine, most of them with an assertion that it
	/// exists. Polka and green objectives look up the next valid gate from the cyclist's current x
	/// position, without a null check. SAVE_ENERGY, and any type not listed here, leaves poi null.
	/// </summary>
	public AIPointOfInterest GetPointOfInterest(AIObjective obj, CyclistNPC c)
	{
	    AIPointOfInterest poi = null;
        Map map = GameplayController.Instance.Map;
	    switch (obj.Type)
	    {
            case AIObjectiveType.WIN_THE_YELLOW_JERSEY:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_THE_YELLOW_JERSEY) (FinishingLine)");
	            break;

            case AIObjectiveType.DEFEND_THE_YELLOW_JERSEY:
	            poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (DEFEND_THE_YELLOW_JERSEY) (FinishingLine)");
	            break;

            case AIObjectiveType.WIN_THE_POLKA_JERSEY:
	            // The result depends on where the cyclist is when the strategy is built, so
	            // building it later can give a different gate.
	            poi = map.GetNextValidPolkaGate(c.Position.x);
	            break;

            case AIObjectiveType.DEFEND_THE_POLKA_JERSEY:
	            poi = map.GetNextValidPolkaGate(c.Position.x);
	            break;

            case AIObjectiveType.WIN_THE_GREEN_JERSEY:
	            poi = map.GetNextValidGreenGate(c.Position.x);
	            break;

            case AIObjectiveType.DEFEND_THE_GREEN_JERSEY:
                poi = map.GetNextValidGreenGate(c.Position.x);
	            break;

            case AIObjectiveType.WIN_THE_LAST_ETAPE:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_THE_LAST_ETAPE) (FinishingLine)");
	            break;

            case AIObjectiveType.WIN_SEVERAL_ETAPES:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_SEVERAL_ETAPES) (FinishingLine)");
	            break;

            case AIObjectiveType.BE_TOP_FIVE_YELLOW_JERSEY:
                poi = map.FinishingLine;
	            Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (BE_TOP_FIVE_YELLOW_JERSEY) (FinishingLine)");
                break;

            case AIObjectiveType.BE_TOP_FIVE_POLKA_JERSEY:
                poi = map.GetNextValidPolkaGate(c.Position.x);
	            break;

            case AIObjectiveType.BE_TOP_FIVE_GREEN_JERSEY:
                poi = map.GetNextValidGreenGate(c.Position.x);
	            break;

            case AIObjectiveType.WIN_MATCHING_ETAPE:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_MATCHING_ETAPE) (FinishingLine)");
	            break;

            case AIObjectiveType.WIN_MYTHICAL_ETAPE:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_MYTHICAL_ETAPE) (FinishingLine)");
	            break;

            case AIObjectiveType.WIN_THE_WHITE_JERSEY:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_THE_WHITE_JERSEY) (FinishingLine)");
                break;

	        case AIObjectiveType.DEFEND_THE_WHITE_JERSEY:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (DEFEND_THE_WHITE_JERSEY) (FinishingLine)");
	            break;

            case AIObjectiveType.WIN_CURRENT_ETAPE:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (WIN_CURRENT_ETAPE) (FinishingLine)");
	            break;

            // Unlike the other finish-line cases, this one has no assertion.
            case AIObjectiveType.BE_TOP_50_YELLOW_JERSEY:
                poi = map.FinishingLine;
	            break;

            case AIObjectiveType.BE_TOP_50_POLKA_JERSEY:
                poi = map.GetNextValidPolkaGate(c.Position.x);
	            break;

            case AIObjectiveType.BE_TOP_50_GREEN_JERSEY:
                poi = map.GetNextValidGreenGate(c.Position.x);
	            break;

            // No point of interest for this objective.
            case AIObjectiveType.SAVE_ENERGY:
	            break;

            case AIObjectiveType.DO_NOT_FINISH_LAST_ONE:
                poi = map.FinishingLine;
                Helpers.AssertError(poi != null, "AIManager::GetPointOfInterest - poi is null (DO_NOT_FINISH_LAST_ONE) (FinishingLine)");
	            break;
	    }

	    return poi;
	}
	
	/// <summary>
	/// "Win" jersey cases target position 0 of the matching standings and "defend" cases target
	/// position 1, each swapping to the other position when that one is the cyclist itself.
	/// Objectives without usable standings fall back to the first cyclist in the controller's list,
	/// or the second if that is the cyclist. Every fallback to index 1 needs at least two cyclists.
	/// </summary>
	public AIRival GetRival(AIObjective obj, CyclistNPC c)
	{
	    AIRival rival = null;
        StatisticsHelper helper = Singleton<StatisticsHelper>.Instance;
        // Shared by the top-five and top-50 cases. The -1 values are overwritten before they are
        // read.
        int yellowIndex = -1;
        int testIndex = -1;
	    switch (obj.Type)
	    {
            case AIObjectiveType.WIN_THE_YELLOW_JERSEY:
                rival = helper.GetYellowJersey(0);
                if (rival == c)
                {
                    rival = helper.GetYellowJersey(1);
                }
	            break;
            case AIObjectiveType.DEFEND_THE_YELLOW_JERSEY:
	            rival = helper.GetYellowJersey(1);
	            if (rival == c)
                {
                    rival = helper.GetYellowJersey(0);
                }
	            break;
            case AIObjectiveType.WIN_THE_POLKA_JERSEY:
                // When the polka leader has no points yet, the polka standings are bypassed and
                // the controller's list order is used instead. The green cases below follow the
                // same rule.
                if (helper.GetPolkaJersey(0).VirtualPolkaPoints > 0)
                {
                    rival = helper.GetPolkaJersey(0);
                    if (rival == c)
                    {
                        rival = helper.GetPolkaJersey(1);
                    }
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
            case AIObjectiveType.DEFEND_THE_POLKA_JERSEY:
                if (helper.GetPolkaJersey(0).VirtualPolkaPoints > 0)
                {
                    rival = helper.GetPolkaJersey(1);
                    if (rival == c)
                    {
                        rival = helper.GetPolkaJersey(0);
                    }
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
            case AIObjectiveType.WIN_THE_GREEN_JERSEY:
                if (helper.GetGreenJersey(0).VirtualGreenPoints > 0)
                {
                    rival = helper.GetGreenJersey(0);
                    if (rival == c)
                    {
                        rival = helper.GetGreenJersey(1);
                    }
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
			case AIObjectiveType.DEFEND_THE_GREEN_JERSEY:
	            if(helper.GetGreenJersey(0).VirtualGreenPoints > 0)
                {
	                rival = helper.GetGreenJersey(1);
                    if (rival == c)
                    {
                        rival = helper.GetGreenJersey(0);
                    }
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
            // Etape objectives compare against the first cyclist in the controller's list, or the
            // second if that is the cyclist, rather than against any standings.
            case AIObjectiveType.WIN_THE_LAST_ETAPE:
                rival = GameplayController.Instance.Cyclists[0];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[1];
                }
	            break;
            case AIObjectiveType.WIN_SEVERAL_ETAPES:
                rival = GameplayController.Instance.Cyclists[0];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[1];
                }
	            break;
			case AIObjectiveType.BE_TOP_FIVE_YELLOW_JERSEY:
				yellowIndex = helper.GetYellowIndex(c);
				// Targets the rank just ahead of the cyclist, capped at index 4. For example,
				// index 7 gives 4, index 3 gives 2 and index 1 gives 0. Index 0, or any index not
				// above 0, falls back to 2.
				testIndex = yellowIndex > 0 ? Math.Min(4, yellowIndex-1) : 2;
				rival = helper.GetYellowJersey(testIndex);
	            break;
			case AIObjectiveType.BE_TOP_FIVE_POLKA_JERSEY:
				if(helper.GetPolkaJersey(0).VirtualPolkaPoints > 0)
                {                    
                    // The same rule is applied to polka ranks. The variable yellowIndex is reused
                    // here for the polka index, and for the green index below.
                    yellowIndex = helper.GetPolkaIndex(c);
                    testIndex = yellowIndex > 0 ? Math.Min(4, yellowIndex - 1) : 2;
                    rival = helper.GetPolkaJersey(testIndex);
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
			case AIObjectiveType.BE_TOP_FIVE_GREEN_JERSEY:
				if(helper.GetGreenJersey(0).VirtualGreenPoints > 0)
                {
                    yellowIndex = helper.GetGreenIndex(c);
                    testIndex = yellowIndex > 0 ? Math.Min(4, yellowIndex - 1) : 2;
                    rival = helper.GetGreenJersey(testIndex);
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
            case AIObjectiveType.WIN_MATCHING_ETAPE:
                rival = GameplayController.Instance.Cyclists[0];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[1];
                }
	            break;
            case AIObjectiveType.WIN_MYTHICAL_ETAPE:
                rival = GameplayController.Instance.Cyclists[0];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[1];
                }
	            break;
            case AIObjectiveType.WIN_THE_WHITE_JERSEY:
                rival = helper.GetWhiteJersey(0);
	            if (rival == c)
	            {
	                rival = helper.GetWhiteJersey(1);
	            }
	            break;
            case AIObjectiveType.DEFEND_THE_WHITE_JERSEY:
                rival = helper.GetWhiteJersey(1);
                if (rival == c)
                {
                    rival = helper.GetWhiteJersey(0);
                }
	            break;
            case AIObjectiveType.WIN_CURRENT_ETAPE:
                rival = GameplayController.Instance.Cyclists[0];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[1];
                }
	            break;
			case AIObjectiveType.BE_TOP_50_YELLOW_JERSEY:
				yellowIndex = helper.GetYellowIndex(c);
				// Ranks up to index 5 target index 6. Higher ranks target the rank just ahead,
				// capped at 49. For example, index 30 gives 29, index 80 gives 49 and index 4
				// gives 6.
				testIndex = yellowIndex > 5 ? Math.Min(49, yellowIndex-1) : 6;
				rival = helper.GetYellowJersey(testIndex);
	            break;
			case AIObjectiveType.BE_TOP_50_POLKA_JERSEY:
				if(helper.GetPolkaJersey(0).VirtualPolkaPoints > 0)
                {
                    yellowIndex = helper.GetPolkaIndex(c);
                    testIndex = yellowIndex > 5 ? Math.Min(49, yellowIndex - 1) : 6;
                    rival = helper.GetPolkaJersey(testIndex);
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
			case AIObjectiveType.BE_TOP_50_GREEN_JERSEY:
				if(helper.GetGreenJersey(0).VirtualGreenPoints > 0)
                {
                    yellowIndex = helper.GetGreenIndex(c);
                    testIndex = yellowIndex > 5 ? Math.Min(49, yellowIndex - 1) : 6;
                    rival = helper.GetGreenJersey(testIndex);
                }
                else
                {
                    rival = GameplayController.Instance.Cyclists[0];
                    if (rival == c)
                    {
                        rival = GameplayController.Instance.Cyclists[1];
                    }
                }
	            break;
            // SAVE_ENERGY has no rival, so null is returned.
            case AIObjectiveType.SAVE_ENERGY:
	            break;
            case AIObjectiveType.DO_NOT_FINISH_LAST_ONE:
                // The rival is the last cyclist in the controller's list, or the second-to-last if
                // that is the cyclist, so the list needs at least two entries.
                rival = GameplayController.Instance.Cyclists[GameplayController.Instance.Cyclists.Count -1];
                if (rival == c)
                {
                    rival = GameplayController.Instance.Cyclists[GameplayController.Instance.Cyclists.Count-2];
                }
	            break;
	    }

	    return rival;
	}
}
