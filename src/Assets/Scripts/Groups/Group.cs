/*
 * A group of cyclists ordered front first: GroupBegining reads index 0 as the front, and
 * PositioningForCyclist expects it ahead of GroupEnding. It keeps pairwise lane matrices indexed
 * by each cyclist's GroupIndex, which UpdateLaneInfo must build before UpdateLanesForCyclist can
 * adjust them, plus per-lane counters on each cyclist for 16 lanes. It also derives the group's
 * extent and the average acceleration of ride-along members, which non-peloton groups hand out as
 * the group acceleration.
 */
using UnityEngine;
using System.Collections.Generic;

public class Group {
	
	public GroupType Type;
	private Vector2 AvgAcceleration;

	private int AccelerationsCount;

	public List<Cyclist> Cyclists = new List<Cyclist>();
    
	public bool[,] LaneControlThreshold;
	public bool[,] LaneControlShouldSlowDown;

	public Group(GroupType groupType) {
		Type = groupType;
		Reset();
	}

	public void ResetLaneInfo() {
		LaneControlThreshold = new bool[Cyclists.Count, Cyclists.Count];
		LaneControlShouldSlowDown = new bool[Cyclists.Count, Cyclists.Count];
		foreach (Cyclist c in Cyclists) {
			for (int i = 0; i < 16; i++) {
				c.BlockedRoadLanes [i] = 0;
				c.NotMovableOntoRoadLanes [i] = 0;
			}
		}
	}

	/// <summary>
	/// When a cyclist moves lanes, every other member flagged as close to it shifts one count from
	/// fromLane to toLane in both its blocked and not-movable counters.
	/// </summary>
	public void UpdateLanesForCyclist(Cyclist cyclist, int fromLane, int toLane) {
		Cyclist[] copyCyclists = Cyclists.ToArray();
		int cyclistIndex = cyclist.GroupIndex;
		for (int otherIndex = copyCyclists.Length - 1; otherIndex >= 0; otherIndex--) {
            
			Cyclist otherCyclist = copyCyclists[otherIndex];
			int otherCyclistIndex = otherCyclist.GroupIndex;
			if (otherCyclist != null && cyclist != null && otherCyclist.AssignedId != cyclist.AssignedId && LaneControlThreshold != null && LaneControlThreshold[otherCyclistIndex, cyclistIndex]) {
				otherCyclist.BlockedRoadLanes [fromLane]--;
				otherCyclist.BlockedRoadLanes [toLane]++;
                
				otherCyclist.NotMovableOntoRoadLanes [fromLane]--;
				otherCyclist.NotMovableOntoRoadLanes [toLane]++;
			}
		}
	}
    
	public void UpdateLaneInfo() {
		ResetLaneInfo();
		Cyclist[] copyCyclists = Cyclists.ToArray();
		for (int i = copyCyclists.Length - 1; i >= 0; i--) {

			Cyclist c = copyCyclists [i];
			c.GroupIndex = i;

			for (int j = i - 1; j >= 0; j--) {
				Cyclist o = copyCyclists [j];
				// Closeness is symmetric but slow-down is directional: [i,j] is true when o is
				// ahead of c or c is faster. Only close pairs add to the lane counters; for
				// example, c at x 10 and o at 12 within the threshold makes c count o's lane as
				// blocked and not movable.
				LaneControlThreshold [i, j] = Mathf.Abs (o.Position.x - c.Position.x) <= Globals.CYCLIST_FORCE_LANE_CHANGE_TRESHOLD;
				LaneControlThreshold [j, i] = LaneControlThreshold [i, j];
				LaneControlShouldSlowDown [i, j] = o.Position.x > c.Position.x || c.Velocity.x > o.Velocity.x;
				LaneControlShouldSlowDown [j, i] = c.Position.x > o.Position.x || o.Velocity.x > c.Velocity.x;
				// Lanes 16 and above are not counted.
				if (o.RoadLane < 16) {
					if (LaneControlThreshold [i, j]) {
						c.BlockedRoadLanes [o.RoadLane]++;
					}
					if (LaneControlShouldSlowDown [i, j] && LaneControlThreshold [i, j]) {
						c.NotMovableOntoRoadLanes [o.RoadLane]++;
					}
				}

				if (c.RoadLane < 16) {
					if (LaneControlThreshold [j, i]) {
						o.BlockedRoadLanes [c.RoadLane]++;
					}
					if (LaneControlShouldSlowDown [j, i] && LaneControlThreshold [j, i]) {
						o.NotMovableOntoRoadLanes [c.RoadLane]++;
					}
				}

			}
		}
	}

	public float GroupBegining {
		get {
			if (Cyclists.Count == 0)
				return 0;
			return Cyclists[0].transform.localPosition.x;
		}
	}

	public float GroupEnding {
		get {
			if (Cyclists.Count == 0)
				return 0;
			// Scans from the back, stopping before index 0, for the last non-offensive rider; if
			// all of those are offensive, or there is one cyclist, the front position is returned.
			for (int i = Cyclists.Count - 1; i > 0; i--) {
				Cyclist c = Cyclists[i];
				if (!c.IsOffensive()) {
					return c.transform.localPosition.x;
				}
			}
			return Cyclists[0].transform.localPosition.x;
		}
	}

	public float GroupCenter {
		get {
			if (Cyclists.Count == 0)
				return 0;
			if (Cyclists.Count == 1)
				return Cyclists[0].transform.localPosition.x;
			return (GroupEnding + GroupBegining) * 0.5f;
		}
	}

	public int CyclistsCount {
		get {
			return Cyclists.Count;
		}
	}
	
	public void Reset() {
		Cyclists.Clear();

		// Seeding the average with the ride-along default and a count of 1 gives a fresh group a
		// usable acceleration.
		AvgAcceleration = new Vector2 (GameDataManager.Instance.ActionStaticDataArray [(int)CyclistActionType.RIDE_ALONG].AccelerationDefault[0], 0);
		AccelerationsCount = 1; 
	}

	public GroupPositioning PositioningForCyclist(Cyclist cyclist) {
		float cyclistX = cyclist.transform.localPosition.x;
		if (cyclistX < this.GroupEnding)
			return GroupPositioning.BEHIND;
		// The span is cut into 20 parts from the back: with front 100 and end 80 each part is 1,
		// so below 80 is BEHIND, below 82 BACK, below 91 MIDDLE, below 95 FRONT, and anything else
		// AHEAD.
		float onePart = (this.GroupBegining - this.GroupEnding) / 20;
		if (cyclistX < this.GroupEnding + onePart * 2)
			return GroupPositioning.BACK;
		if (cyclistX < this.GroupEnding + onePart * 11)
			return GroupPositioning.MIDDLE;
		if (cyclistX < this.GroupEnding + onePart * 15)
			return GroupPositioning.FRONT;
		return GroupPositioning.AHEAD;
	}

	public void RecalculateAcceleration() {
		AvgAcceleration = new Vector2 (0, 0);
		AccelerationsCount = 0;
		foreach (Cyclist cyclist in Cyclists) {
			if (cyclist.State.Action == CyclistActionType.RIDE_ALONG) {
				// Running mean over ride-along members: accelerations 2 then 4 give 2, then
				// (2*1+4)/2 = 3; with no such members it stays zero.
				AvgAcceleration *= AccelerationsCount;
				AvgAcceleration += cyclist.CalculateAcceleration(true);
				AccelerationsCount++;
				AvgAcceleration /= AccelerationsCount;
			}
		}
	}

	public Vector2 GetGroupAcceleration(Vector2 currentCyclistAcceleration) {
		if (Type == GroupType.PELOTON)
			return currentCyclistAcceleration;
		else
			return AvgAcceleration;
	}

	public static int CompareByType(Group group, Group other) {
		// Nulls sort first; otherwise groups order by GroupType enum value.
		if (group == null) {
			if (other == null) {
				return 0;
			} else {
				return -1;
			}
		} else {
			if (other == null) {
				return 1;
			}
			if (group.Type == other.Type)
				return 0;
			if (group.Type > other.Type)
				return 1;
			return -1;
		}
	}

	public bool HasJersey(JerseyType jersey) {
		foreach (Cyclist cyclist in Cyclists) {
			if (cyclist.data.JerseyType == jersey)
				return true;
		}
		return false;
	}

	public bool HasImportantJersey() {
		foreach (Cyclist cyclist in Cyclists) {
			if (cyclist.data.JerseyType != JerseyType.NONE && cyclist.data.JerseyType != JerseyType.UNKNOWN)
				return true;
		}
		return false;
	}
}
