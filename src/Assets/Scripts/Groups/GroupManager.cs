/*
 * Rebuilds the race groups from scratch. Walking the cyclists list, which must be non-empty and
 * ordered front to back, it starts a new group wherever the gap to the previous rider reaches
 * GROUPS_SPLITTING_GAP. It then recomputes each group's acceleration, assigns group types and
 * reverses the list, so the rearmost group comes first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GroupManager {

	public static List<Group> UpdateGroups(List<Group> groups, List<Cyclist> cyclists) {
		RecalculateGroups(groups, cyclists);
		return groups;
	}

	private static void RecalculateGroups(List<Group> groups, List<Cyclist> cyclists) {
		groups.Clear();
		Group group = new Group(GroupType.UNKNOWN);
		groups.Add(group);
		group.Cyclists.Add(cyclists[0]);
		cyclists[0].Group = group;
		for (int i = 1; i < cyclists.Count; i++) {
			float gap = cyclists[i - 1].Position.x - cyclists[i].Position.x;
			if (gap < Globals.GROUPS_SPLITTING_GAP) {
				group.Cyclists.Add(cyclists[i]);
				cyclists[i].Group = group;
			} else {
				group = new Group(GroupType.UNKNOWN);
				groups.Add(group);
				group.Cyclists.Add(cyclists[i]);
				cyclists[i].Group = group;
			}
		}

		foreach (Group grp in groups) {
			grp.RecalculateAcceleration();
		}
		AssignGroupTypes(groups);
		groups.Reverse();
	}

	private static void AssignGroupTypes(List<Group> groups) {
		//Peloton is the group with the most Cyclists
		Group peloton = groups [0];
		// The largest group with at least one unfinished rider wins; strict > keeps the earlier
		// group on ties, and groups[0] stays the choice when no larger group qualifies.
		int peletonCyclistsCount = peloton.Cyclists.Count;
		foreach (Group group in groups) {
			if (group.CyclistsCount > peletonCyclistsCount) {
				List<Cyclist> activeCyclists = group.Cyclists.FindAll (c => !c.Finished);
				if (activeCyclists.Count > 0) {
					peloton = group;
					peletonCyclistsCount = group.CyclistsCount;
				}	
			}
		}

		if (peloton == null) {
			Debug.Log ("Couldn't find the Peloton");
			return;
		}
		peloton.Type = GroupType.PELOTON;

		bool laggerFound = false;
		// Groups after the peloton become laggers and the others before it followers, except the
		// front one; if the front group is itself the peloton, no group gets ECHAPE.
		foreach (Group group in groups) {
			if (group.Type == GroupType.PELOTON) {
				laggerFound = true;
			} else if (laggerFound) {
				group.Type = GroupType.LAGGERS;
			} else if (ReferenceEquals(group, groups [0])) {
				//The first group before Peloton is Escape group
				group.Type = GroupType.ECHAPE;
			} else {
				group.Type = GroupType.FOLLOWERS;
			}
		}
	}
}
