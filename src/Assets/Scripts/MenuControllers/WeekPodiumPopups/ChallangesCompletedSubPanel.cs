/*
 * Reuses ChallengesSubpanel unchanged; the subpanel checks for this type to show only claimed
 * challenges.
 */
using UnityEngine;

public class ChallangesCompletedSubPanel : ChallengesSubpanel {
}
