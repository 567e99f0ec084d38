using System.Collections;
using UnityEngine;
using Assets.Scripts.Tools;

//NOTE: When using the methods here be sure to reference the TurnBasedCardGame documentation for how to parse the responses from gamedata, profile data, and the tournament
/// <summary>
/// Provides access to Belvinia Turn Based Game services.
/// </summary>
public class TurnBasedGameServices
{
	#region GetGameData

	/// <summary>
	/// Gets the game data.
	/// </summary>
	public static void GetGameData(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError)
	{
		// Build Request.
		string requestURI = "/tbg/gamedata/get";

		// The raw response is passed to onSuccess; callers parse it themselves.
		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}

	#endregion

	#region GetProfileData

	/// <summary>
	/// Gets the profile data.
	/// </summary>
	public static void GetProfileData(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError)
	{
		// Build Request.
		string requestURI = "/tbg/profiledata/get";

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}

	#endregion

	#region AddRewardData

	/// <summary>
	/// Adds the reward data.
	/// </summary>
	public static void AddRewardData(int XP, int tokens, BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError)
	{
		// Build Request.
		string requestURI = "/tbg/rewardplayer";

		// xp
		// money:{}
		Hashtable tokensHashTable = new Hashtable();
		// Only this one currency slot is sent, so a call rewards tokens and no other currency.
		tokensHashTable.Add("0", tokens.ToString()); // 0 will represent tokens, 1 gold coins, and 2 gems

		Hashtable rewardsHashTable = new Hashtable();
		// Numbers are sent as strings, e.g. XP 150 becomes "150".
		rewardsHashTable.Add("xp", XP.ToString());
		rewardsHashTable.Add("money", tokensHashTable);

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, rewardsHashTable, true, "POST");
	}

	#endregion

	#region GetTournament

	/// <summary>
	/// Gets the tournament.
	/// </summary>
	public static void GetTournament(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError)
	{
		// Build Request.
		string requestURI = "/tbg/gamedata/get";

		// Uses the same endpoint as GetGameData, so both calls receive the same response.
		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}

	#endregion

	#region GetMatchList

	/// <summary>
	/// Gets the match list.
	/// </summary>
	public static void GetMatchList(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, int tournament)
	{
		// Build Request.
		string requestURI = "/tbg/match/list?TournamentID=" + tournament;

		// The tournament ID travels as a query parameter, not in a body.
		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}

	#endregion

	#region GetMatchInfo

	/// <summary>
	/// Gets the match info.
	/// </summary>
	public static void GetMatchInfo(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, int matchID)
	{
		// Build Request.
		string requestURI = "/tbg/match/info?match_id=" + matchID;

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, null, true, "GET");
	}

	#endregion

	#region CreateMatch

	/// <summary>
	/// Creates a match.
	/// </summary>
	public static void CreateMatch(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, int tournament, string deviceUniqueIdentifier)
	{
		// Build Request.
		string requestURI = "/tbg/match/create";

		Hashtable hashtable = new Hashtable();

		// These settings are fixed for every match. Only the tournament and the device ID vary per
		// call, and all values are sent as strings.
		hashtable.Add("min_players", "1");
		hashtable.Add("max_players", "1");
		hashtable.Add("host_preferred_team", "-1");
		// Concatenating with an empty string turns the int into text, e.g. 7 becomes "7".
		hashtable.Add("tournament", "" + tournament);
		hashtable.Add("is_open", "0");

		Hashtable app_specific_data = new Hashtable();
		// Nested under app_specific_data rather than placed at the top level of the body.
		app_specific_data.Add("device_id", deviceUniqueIdentifier); // unique player id for iPhone or Android
		hashtable.Add("app_specific_data", app_specific_data);

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, hashtable, true, "POST");
	}
	#endregion

	#region EndTurn

	/// <summary>
	/// Ends the turn.
	/// </summary>
	public static void EndTurn(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string matchID, string playerID, string score, string timeMS)
	{
		// Build Request.
		string requestURI = "/tbg/match/endturn";

		Hashtable hashtable = new Hashtable();
		hashtable.Add("match_id", matchID);
		hashtable.Add("player_id", playerID);

		// Score and time go in a nested app_specific_data table and are passed through as the
		// caller's strings unchanged.
		Hashtable appSpecificData = new Hashtable();
		appSpecificData.Add("score", score);
		appSpecificData.Add("time_ms", timeMS);

		hashtable.Add("app_specific_data", appSpecificData);

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, hashtable, true, "POST");
	}
	#endregion

	#region StartTurn

	/// <summary>
	/// Starts the turn.
	/// </summary>
	public static void StartTurn(BelviNiaEventHandler onSuccess, BelviNiaEventHandler onError, string matchID, string playerID)
	{
		// Build Request.
		string requestURI = "/tbg/match/startturn";

		// StartTurn sends only the match and player IDs, with no app_specific_data.
		Hashtable hashtable = new Hashtable();
		hashtable.Add("match_id", matchID);
		hashtable.Add("player_id", playerID);

		ServiceManager.Instance.ProcessRequest(onSuccess, onError, requestURI, hashtable, true, "POST");
	}
	#endregion
}
