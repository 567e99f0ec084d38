/*
 * Drives an AI-controlled cyclist by periodically encoding its race situation into twelve numbers,
 * feeding them to a neural network, and turning the nine outputs into a new cyclist state. Update
 * counts down a timer scaled by fast-forward speed and calls TakeAction once per reaction
 * interval, which the constructor derives from the cyclist's reactiveness. TakeAction reads the
 * shared gameplay map, the peloton group, the optional rival and the optional point of interest,
 * and clears the point of interest once it has been passed. The remaining methods build display
 * strings about the objective, the point of interest and the rival.
 */
using UnityEngine;
using System;
using System.Linq;

using Encog.Neural.Networks;

public class AICyclistStrategy : CyclistStrategy {

	public AIObjective objective;
	private AIRival rival;
	public AIPointOfInterest Poi;
	
	private BasicNetwork nn;

	private float timerControl;
	private float reactingTime;

	public AICyclistStrategy (AIObjective objective, CyclistNPC cyclist, AIRival rival, AIPointOfInterest poi, BasicNetwork nn) : base(cyclist) 
	{
		this.objective = objective;
		this.rival = rival;
		
		this.Poi = poi;
		
		this.nn = nn;

		// Clamps 10 minus reactiveness into 1..10 and subtracts one, so reactingTime below runs
		// from 20 (t = 0) to 40 (t = 9). For example, reactiveness 4 gives t = 5 and reactingTime
		// = 5 × 20/9 + 20 ≈ 31.1.
		float t = Mathf.Min(10, Mathf.Max(1, 10 - cyclist.data.StaticData.Reactiveness)) - 1; //gets a value from 9 (less reactive) to 0 (more reactive)
		this.reactingTime = t * (20f / 9f) + 20f;
		this.timerControl = this.reactingTime; //control the time amount and make that the decision will be taken just after the controlTime is done
	}

	public override void Update () {
		//Accumulate time and call the action just after the reacting time is done (trying to control the amount of times that is called)
		this.timerControl -= cyclist.TimeAccumulator * GameplayController.Instance.GetFastForwardingSpeed();
		if (this.timerControl < 0) {
			// Adding the interval back instead of resetting keeps the overshoot, so the average
			// rate stays at one decision per interval. A step that overshoots by more than a whole
			// interval still triggers only one TakeAction.
			this.timerControl += this.reactingTime;
			this.TakeAction();
		}
	}

	public override void TakeAction () {
		//Get useful stuff
		Map map = GameplayController.Instance.Map;
		
		//Create the network input and output
		double[] input = new double[12];
		double[] output = new double[9];
		string inputString = "";
		string outputString = "";
		
		#region Fill the input fields
		#region Normalize energy to 0-1 range
		// Full energy of 10000 maps to 1. The same value is also folded into input[1] below.
		input[0] = cyclist.data.Energy / 10000f;
		#endregion
		
		#region Normalize distance to POI (if null an attribute above will decide) from 0-1. 
		//Up to 15 is 1, up to 35 is 0.83, up to 50 is 0.66, up to 75 is 0.5, up to 100 is 0.33, beyond is 0.16
		float distToPoi = 0;
		if (Poi != null) {
			distToPoi = Poi.GetPosition().x - cyclist.Position.x;
			// Only the x coordinate is compared, so a POI level with or behind the cyclist counts
			// as passed.
			if (distToPoi <= 0) {
				//Passed this POI already, remove the focus
				distToPoi = 0;
				input[1] = 0;
				// Clearing the field makes the finish-line input below, later calls and the POI
				// description helpers treat the POI as absent until a new one is assigned.
				this.Poi = null;
			} else {
				distToPoi = map.SceneDistanceInKmOrMiles(distToPoi);
				if (distToPoi <= 15) {
					distToPoi = 1f;
				} else if (distToPoi <= 35) {
					distToPoi = 0.83f;
				} else if (distToPoi <= 50) {
					distToPoi = 0.66f;
				} else if (distToPoi <= 75) {
					distToPoi = 0.5f;
				} else if (distToPoi <= 100) {
					distToPoi = 0.33f;
				} else {
					distToPoi = 0.16f;
				}
				
				// Adds energy to POI closeness and caps the result at 1. With energy 5000 (0.5)
				// and a POI 40 units away (0.66), the sum 1.16 becomes 1; a POI 120 away gives
				// 0.16 + 0.5 = 0.66.
				input[1] = Math.Min(1.0, distToPoi + input[0]);
			}
		} else {
			input[1] = 0;
		}
		// input[5] carries the closeness bucket alone, and is 0 when there is no POI or it was
		// just passed.
		input[5] = distToPoi;
		#endregion

		#region Normalize position relative to the Peloton Group:
		//Outside from peloton (or offensive): behind its beginning is 0.16, otherwise 1.
		//Ahead of the peloton's end is 0.83, inside the peloton goes from 0.33 to 0.66
		Group peleton = GameplayController.Instance.Groups.Find(delegate (Group p) { return (p.Type == GroupType.PELOTON); });
		// Riders outside the peloton, or flagged offensive, only get the two extreme values;
		// interpolation happens only for riders inside it. GroupEnding acts as the front edge,
		// since positions at or past it count as ahead.
		if (cyclist.Group == null || cyclist.Group.Type != GroupType.PELOTON || cyclist.IsOffensive()) {
			if (cyclist.gameObject.transform.localPosition.x <= peleton.GroupBegining) {
				input[6] = 0.16f;
			} else {
				input[6] = 1f;
			}
		}
		else if (cyclist.gameObject.transform.localPosition.x >= peleton.GroupEnding) {
			input[6] = 0.83f;
		} else {
			float min = .33f; 
			float max = .66f;
			float relPosition = Math.Min(peleton.GroupEnding, Math.Max(peleton.GroupBegining,
				cyclist.gameObject.transform.localPosition.x)) - peleton.GroupBegining;
			// Maps the clamped offset linearly onto 0.33..0.66. With GroupBegining 100,
			// GroupEnding 200 and x 150, relPosition is 50 and input[6] = 50 × 0.33 / 100 + 0.33 ≈
			// 0.495.
			input[6] = ((relPosition * (max - min)) / (peleton.GroupEnding - peleton.GroupBegining)) + min;
		}
		#endregion
		
		#region Normalize distance to Peloton Group outside from peloton
		//In peloton is 0. Otherwise the gap is compared with 30s at the terrain's peloton speeds:
		//within the first is 0.33, within the second is 0.66, beyond is 1
		if (cyclist.Group != null && cyclist.Group.Type == GroupType.PELOTON) {
			input[7] = 0;	
		} else {
			// Picks the row for the stage's terrain. Entries 0 and 1 are divided by 3600 and
			// multiplied by 30 to turn them into a distance covered in 30 seconds.
			int[] pelotonParams = Singleton<GameDataManager>.Instance.GapOverPelotonStaticParameters[(int)map.EtapeData.StaticData.TerrainType];
			// Measured from the peloton's front edge, so a rider still behind it gets a negative
			// gap and falls into the 0.33 bucket.
			float distToPeloton = cyclist.gameObject.transform.localPosition.x - (peleton.GroupEnding);
			distToPeloton = map.SceneDistanceInKmOrMiles(distToPeloton);
			// For a parameter of 45, the threshold is 45 / 3600 × 30 = 0.375 distance units.
			if (distToPeloton <= (pelotonParams[0] / 3600f) * 30) {
				input[7] = 0.33f;
			} else if (distToPeloton <= (pelotonParams[1] / 3600f) * 30) {
				input[7] = 0.66f;
			} else {
				input[7] = 1f;
			}
		}
		#endregion
		#endregion

		#region Normalize road type
		//FLAT = 0, LIGHT_ASC = 0.25, HARD_ASC = 0.5, LIGHT_DESC = 0.75, otherwise 1
		MapRoadType roadType = cyclist.GetCurrentAverageRoadType();
		if (roadType == MapRoadType.FLAT) {
			input[3] = 0;
		} else if (roadType == MapRoadType.LIGHT_ASC) {
			input[3] = .25f;
		} else if (roadType == MapRoadType.HARD_ASC) {
			input[3] = .5f;
		} else if (roadType == MapRoadType.LIGHT_DESC) {
			input[3] = .75f;
		} else {
			input[3] = 1;
		}
		#endregion
		
		#region Normalize track types
		//PLAINS = 0, ACCIDENTAL = 0.25, FLAT_MOUNTAINS = 0.5, MOUNTAINS_DESCENTS = 0.75, otherwise 1
		EtapeTerrainType eTapeType = map.EtapeData.StaticData.TerrainType;
		if (eTapeType == EtapeTerrainType.PLAINS) {
			input[4] = 0;
		} else if (eTapeType == EtapeTerrainType.ACCIDENTAL) {
			input[4] = .25f;
		} else if (eTapeType == EtapeTerrainType.FLAT_MOUNTAINS) {
			input[4] = .5f;
		} else if (eTapeType == EtapeTerrainType.MOUNTAINS_DESCENTS) {
			input[4] = .75f;
		} else {
			input[4] = 1;
		}
		#endregion

		#region Normalize rival state
		// input[8] to input[11] stay 0 unless their flag is set, because a new double array starts
		// zeroed. A null rival leaves all three rival inputs at 0.
		if (rival != null && rival.IsLeaderFromCyclist(cyclist)) {
			input[8] = 1;
		}
		if (rival != null && rival.IsPreparingToAttack()) {
			input[9] = 1;
		}
		if (rival != null && rival.IsOffensive()) {
			input[10] = 1;
		}
		#endregion

		#region Normalize POI types
		if (Poi != null && Poi.IsFinishingLine()) {
			input[11] = 1;
		}
		#endregion

		#region Normalize cyclist types
		//SPRINTER = 0, ROULEUR => 0.33, BAROUDEUR => 0.66, otherwise 1
		if (cyclist.data.StaticData.Type == CyclistType.SPRINTER) {
			input[2] = 0;
		} else if (cyclist.data.StaticData.Type == CyclistType.ROULEUR) {
			input[2] = .33f;
		} else if (cyclist.data.StaticData.Type == CyclistType.BAROUDEUR) {
			input[2] = .66f;
		} else {
			input[2] = 1;
		}
		#endregion
		
		// Builds a comma-separated, one-decimal copy of the inputs that is only sent to the debug
		// manager.
		for (int i = 0; i < 12; i++) {
			inputString += String.Format("{0:0.0}", input[i]);
			if (i < 11) inputString += ", ";
		}

		#region Create the computation and find the best action
		this.nn.Compute(input, output);
		// Clamps negative activations to zero so they cannot lower the sum or be picked.
		output = output.Select(d => (d < 0 ? 0 : d)).ToArray();
		for (int i = 0; i < output.Length; i++) {
			outputString += String.Format("{0:0.0}", output[i]);
			if (i < output.Length - 1) outputString += ", ";
		}

		if (Globals.AI_DEBUG) {
			Singleton<AIDebugManager>.Instance.AddNeuralInfo(this.cyclist.AssignedId, inputString, outputString);
		}

		// Index into AICyclistActionType. It is kept when the outputs carry almost no signal, or
		// when rounding leaves the running total below the random draw.
		int selectedOutput = 1; //default is RIDE

		double outputSum = output.Sum();
		// Outputs summing to 0.1 or less are treated as no preference, and the default stays.
		if (outputSum > 0.1d) {
			for (int i = 0; i < output.Length; i++) {
				output[i] = output[i] / outputSum;
			}

			double randomValue = UnityEngine.Random.value;
			double currentOffsetValue = 0;
			// Roulette selection over the normalized outputs. For outputs 0, 0.2, 0, 0.6 and zeros
			// elsewhere (sum 0.8), the shares are 0.25 and 0.75; a draw of 0.3 passes index 1
			// (running total 0.25) and stops at index 3 (total 1.0).
			for (int i = 0; i < output.Length; i++) {
				currentOffsetValue += output[i];
				if (randomValue <= currentOffsetValue) {
					selectedOutput = i;
					break;
				}
			}
		}

		if (Globals.AI_DEBUG) {
			Singleton<AIDebugManager>.Instance.AddMessage(this.cyclist.AssignedId, "Command " + (AICyclistActionType) selectedOutput);
		}
		#endregion
		
		switch((AICyclistActionType) selectedOutput) {
		case AICyclistActionType.SLOW_DOWN:
			this.cyclist.State = new CyclistSlowPaceState();
			break;
		case AICyclistActionType.RIDE:
			this.cyclist.State = new CyclistRideAlongState();
			break;
		case AICyclistActionType.RIDE_STRONG:
			this.cyclist.State = new CyclistFastPaceState();
			break;
		case AICyclistActionType.ATTACK:
			// Attack and sprint are only replaced when not already active, so a running attack or
			// sprint keeps its progress. The other actions always install a fresh state.
			if (!(this.cyclist.State is CyclistAttackState)) {
				this.cyclist.State = new CyclistAttackState();
			}
			break;
		case AICyclistActionType.SPRINT:
			if (!(this.cyclist.State is CyclistSprintState)) {
				this.cyclist.State = new CyclistSprintState();
			}
			break;
		case AICyclistActionType.REPOSITION_PELOTON_MIDDLE:
			this.cyclist.State = new CyclistRepositionInPelotonState(GroupPositioning.MIDDLE);
			break;
		case AICyclistActionType.REPOSITION_PELOTON_FRONT:
			this.cyclist.State = new CyclistRepositionInPelotonState(GroupPositioning.FRONT);
			break;
		case AICyclistActionType.REPOSITION_PELOTON_AHEAD:
			this.cyclist.State = new CyclistRepositionInPelotonState(GroupPositioning.AHEAD);
			break;
		case AICyclistActionType.REGROUP:
			this.cyclist.State = new CyclistRegroupState();
			break;
		// Any index without a case leaves the current state untouched.
		default:
			break;
		}
	}
	
	public string GetObjectiveDescription() {
		return objective.Type.ToString();
	}
	
	public string GetPoiTitleDescription() {
		if (Poi != null) {
			float distanceToPOI = GameplayController.Instance.Map.SceneDistanceInKmOrMiles(
				Poi.GetPosition().x - cyclist.transform.localPosition.x);
			// The distance is formatted with at least two integer digits, so 7.6 shows as 08.
			return "Current POI (" + String.Format("{0:00}", distanceToPOI) + " km):";
		} else {
			return "Current POI:";
		}
	}

	public string GetPoiDescription() {
		if (Poi != null) {
			// A gate reports the finish line by name, or else its static type; any other POI
			// reports its runtime type name.
			if (Poi is Gate) {
				Gate gate = (Gate) Poi;

				if (Poi.IsFinishingLine()) {
					return "Finish Line";
				}

				return "" + gate.Data.StaticData.Type;
			} else {
				return Poi.GetType().ToString();
			}
		}
		
		return "---";
	}

	public string GetRivalDescription() {
		if (rival != null) {
			if (rival is Cyclist) {
				// Rank is the rival's index in the gameplay cyclist list plus one, and the id is
				// zero-padded to three digits. AssignedId 7 at index 4 gives [007], then the name,
				// then #5.
				int rivalRank = GameplayController.Instance.Cyclists.IndexOf((Cyclist)rival) + 1;
				return "[" + string.Format("{0:000}", ((Cyclist)rival).AssignedId) +"] " + ((Cyclist)rival).data.StaticData.FullName + " #" + rivalRank;
			}
		
			return rival.GetType().ToString();
		}
		return "---";
	}
	
	public string GetRivalSpecialityDescription() {
		if (rival != null) {
			if (rival is Cyclist) {
				Cyclist c = (Cyclist)rival;
				string str = "" + c.data.StaticData.Type;
				if (c.data.IsLeader()) {
					str += " (LEADER)";
				}

				return str;
			}

			return rival.GetType().ToString();
		}
		return "---";
	}
}
