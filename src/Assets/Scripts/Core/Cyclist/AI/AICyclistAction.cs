using System;


//This is the enum that defines an AI's Cyclist Action
public enum AICyclistActionType {
    SLOW_DOWN,  // the Cyclist slows a little (eg in order to stay in the peloton)
    RIDE,	// Ride normally
	RIDE_STRONG,  //Act as a rouler, for the first half of the stage (a rouler should never use this)
	ATTACK,	// can add about +60% energy to use...
	SPRINT,	// use only if VERY sure to win !  It adds about +80% of energy.
    /// <summary>
    /// These three share one comment but differ in the target spot their names give: the middle,
    /// the front, or ahead of the peloton.
    /// </summary>
    REPOSITION_PELOTON_MIDDLE, // instructs AI to move into the peloton
    REPOSITION_PELOTON_FRONT, // instructs AI to move into the peloton
    REPOSITION_PELOTON_AHEAD, // instructs AI to move into the peloton
	REGROUP // attempt to at least be within the team peloton
}

//This is the enum that defines the AI's Objective
public enum AIObjectiveType{
	/// <summary>
	/// No member has an explicit value, so reordering or inserting one changes the numbers of every
	/// member after it.
	/// </summary>
	WIN_THE_POLKA_JERSEY,
	DEFEND_THE_POLKA_JERSEY,
	WIN_THE_GREEN_JERSEY,
	DEFEND_THE_GREEN_JERSEY,
	WIN_THE_YELLOW_JERSEY,
	DEFEND_THE_YELLOW_JERSEY,
	WIN_THE_LAST_ETAPE,
	WIN_SEVERAL_ETAPES,
	BE_TOP_FIVE_POLKA_JERSEY,
	BE_TOP_FIVE_GREEN_JERSEY,
	BE_TOP_FIVE_YELLOW_JERSEY,
	WIN_MATCHING_ETAPE,
	WIN_MYTHICAL_ETAPE,
	WIN_THE_WHITE_JERSEY,
	DEFEND_THE_WHITE_JERSEY,
	WIN_CURRENT_ETAPE,
	BE_TOP_50_POLKA_JERSEY,
	BE_TOP_50_GREEN_JERSEY,
	BE_TOP_50_YELLOW_JERSEY,
	SAVE_ENERGY,
    DO_NOT_FINISH_LAST_ONE
};
