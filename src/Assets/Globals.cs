using System.Collections.Generic;

/// <summary>
/// The game's global settings and the values carried from one scene to the next.
/// </summary>
public static class Globals
{
	// build flags (a debug build is asked for with the setting GAME_DEBUG_BUILD=1, the AI's debugging with GAME_AI_DEBUG=1)
	public static bool DEBUG_BUILD = System.Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1";
	public static bool AI_DEBUG = System.Environment.GetEnvironmentVariable("GAME_AI_DEBUG") == "1";
	public static bool ALL_CYCLIST_HAVING_THE_SAME_BIKE = false;

	// the scene the Loading scene loads next (null: "OutTour") and the sub-screen it opens on
	public static string SCENE_TO_LOAD = null;
	public static string SUBSCREEN_TO_LOAD = null;

	// full-screen advertisement while loading (never on the first loading)
	public static bool DISPLAY_INTERSTICIAL_ADVERTISEMENT = false;
	public static bool FIRST_LOADING_DONE = false;

	// store identity
	public const string BUNDLE_ID_OR_PACKAGE_NAME = "fr.selrolor.fenvalin2015";
	public const string RATE_APP_LINK = "https://play.google.com/store/apps/details?id=" + BUNDLE_ID_OR_PACKAGE_NAME;

	// replaces the spaces of names put into localized texts, so that a name is never broken over two lines
	public const char GENERIC_TEXT_HARD_SPACE = '\u00A0';

	// screens taller than this (in pixels) use the HD assets
	public const int MAX_SCREEN_HEIGHT_FOR_SD_ASSETS = 768;

	// the tour stages (EtapeTourId) followed by a rest day
	public static readonly List<int> REST_DAY_AFTER_STAGES = new List<int>() { 5, 8 };

	// race tuning, in scene units (the screen is 20 units high: 1536 pixels; a road tile is 256 pixels, 3.33 units; a rider
	// rides half his velocity, 7.5 - 50, per second)
	public const float SCREEN_TOP_POS = 10f;
	public const float CAMERA_SPEED = 20f;
	// a gap of 3 tiles splits the riders into groups: tutorial 4 starts the player's leader up to 2.5 tiles ahead of his
	// domestiques and wants them in one group behind the peloton; a team attack rides in a line 4 units apart
	public const float GROUPS_SPLITTING_GAP = 10f;
	// at the finish, a rider at most this far behind the one ahead gets his group's time (a team attack's line too)
	public const float GROUPS_MERGING_GAP = 5f;
	public const float CYCLIST_FORCE_LANE_CHANGE_TRESHOLD = 1.5f;
	public const float CYCLIST_TEAM_ATTACK_RANGE = 10f;
}
