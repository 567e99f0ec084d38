/*
 * Wraps the leaderboard REST endpoints. Each public static method builds a service path, and for
 * some a Hashtable of parameters, then passes them with an HTTP verb and onError to
 * ServiceManager.Instance.ProcessRequest. Its success lambda turns the response text into typed
 * event args through one of the private To...EventArgs converters. These decode JSON with
 * MiniJSON, read the top-level "response" member, and fill Leaderboard or Score objects through
 * the ServiceManager Decode helpers. Any exception while parsing is caught, logged and returned as
 * failure args that carry the raw response text. No state is kept between calls.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Assets.Scripts.Tools;

//
// 	RESTAPI Events and their event handlers
//

// PostScore Event
public delegate void PostScoreEventHandler(object sender, PostScoreEventArgs e);

// GetLeaderboards Events
public delegate void GetLeaderboardsEventHandler(object sender, GetLeaderboardsEventArgs e);
public delegate void GetLeaderboardsScoreCountEventHandler(object sender, GetLeaderboardsScoreCountEventArgs e);

// GetLeaderboardScore Event
public delegate void GetScoresEventHandler(object sender, GetScoresEventArgs e);

// CreateLeaderboard Event
public delegate void CreateLeaderboardEventHandler(object sender, CreateLeaderboardEventArgs e);


//
// Data definitions
//

public class Leaderboard
{
    /// <summary>
    /// The parameterless constructor lets ToGetLeaderboardsEventArgs create an empty instance and
    /// then assign each property from its decoded JSON key.
    /// </summary>
    public Leaderboard() { }

    public Leaderboard(string UpdateTime, string Name, string CreationTime, string ApplicationID, string LeaderboardID, string SortOrder, int ScoreCount, int ObjectStatus, bool WorseScoresAccepted, bool IsVisible, KeyValue[] Names)
    {
        this.UpdateTime = UpdateTime;
        this.Name = Name;
        this.CreationTime = CreationTime;
        this.ApplicationID = ApplicationID;
        this.LeaderboardID = LeaderboardID;
        this.SortOrder = SortOrder;
        this.ScoreCount = ScoreCount;
        this.ObjectStatus = ObjectStatus;
        this.WorseScoresAccepted = WorseScoresAccepted;
        this.IsVisible = IsVisible;
        this.Names = Names;

    }

    /// <summary>
    /// Times are kept as the decoded strings and are never parsed into dates.
    /// </summary>
    public string UpdateTime { get; set; }
    public string Name { get; set; }
    public string CreationTime { get; set; }
    public string ApplicationID { get; set; }
    public string LeaderboardID { get; set; }
    /// <summary>
    /// Holds the raw string from the "sort_order" key, such as the "asc" that Create sends by
    /// default.
    /// </summary>
    public string SortOrder { get; set; }
    public bool WorseScoresAccepted { get; set; }
    public bool IsVisible { get; set; }
    public int ScoreCount { get; set; }
    public int ObjectStatus { get; set; }
    /// <summary>
    /// Each pair is built from the "locale" and "content" keys of an entry in the "names" array.
    /// </summary>
    public KeyValue[] Names { get; set; }

    public override string ToString()
    {
        // Names is an array, so string.Format prints its type name rather than the locale/content
        // pairs.
        return string.Format("[Leaderboard: UpdateTime={0}, Name={1}, CreationTime={2}, ApplicationID={3}, LeaderboardID={4}, SortOrder={5}, ScoreCount={6}, ObjectStatus={7}, Names={8}, WorseScoresAccepted={9}, IsVisible={10}]", UpdateTime, Name, CreationTime, ApplicationID, LeaderboardID, SortOrder, ScoreCount, ObjectStatus, Names, WorseScoresAccepted, IsVisible);
    }
}

public class Score 
{
    public Score() { }

    public Score(string AccountID, string AccountName, int Rank, int Value)
    {
        this.AccountID = AccountID;
        this.AccountName = AccountName;
        this.Rank = Rank;
        this.Value = Value;
    }

    public string AccountID { get; set; }
    public string AccountName { get; set; }
    public int Rank { get; set; }
    public int Value { get; set; }

	/// <summary>
	/// Time, Picture and Level are not read by ToGetScoresEventArgs and are not printed by
	/// ToString, so after parsing they keep their defaults of 0 or null.
	/// </summary>
	public int Time { get; set; }

	public string Picture { get; set; }
	public int Level { get; set; }
	
    public override string ToString()
    {
        return string.Format("[Score: AccountID={0}, AccountName={1}, Rank={2}, Value={3}]", AccountID, AccountName, Rank, Value);
    }
}

public class LeaderboardServices 
{
	//
	// Private wrapper methods called by RESTAPI Event Callbacks
	//

	private static CreateLeaderboardEventArgs ToCreateLeaderboardEventArgs(string data)
	{
		// Declared outside the try so the decoded table would be reachable in both branches.
		Hashtable result = null;
		
		try
		{
			// The "as" cast yields null when the top-level JSON is not an object. The next line
			// then throws a NullReferenceException, which the catch turns into a failure result.
			result = MiniJSON.JsonDecode(data) as Hashtable;

			// fetch and return the error on failure, otherwise return id of created leaderboard
			Hashtable r = result["response"] as Hashtable;

			// A reply whose "response" object lacks "leaderboard_id" counts as a failure, and the
			// whole raw reply is returned as the error.
			if (r.ContainsKey("leaderboard_id"))
			{
				return new CreateLeaderboardEventArgs(r["leaderboard_id"].ToString(), true, null);
			}
			else
			{
				return new CreateLeaderboardEventArgs(false, data);
			}
		}
		catch (Exception e)
		{
			Utils.Log(e.ToString());
			
			// The same failure shape as the missing-id case, so callers see one form for both bad
			// JSON and a server error body.
			return new CreateLeaderboardEventArgs(false, data);
		}
	}

	// convert data response to getLeaderboards response
	private static GetLeaderboardsEventArgs ToGetLeaderboardsEventArgs(string data)
	{
		try
		{
			Debug.Log("LEADERBOARDS RESPONSE = "+data);
			
			Hashtable result = MiniJSON.JsonDecode(data) as Hashtable;
			ArrayList response = result["response"] as ArrayList;

			// The array is sized from the JSON array, so an empty "response" yields a successful
			// result holding zero leaderboards.
			Leaderboard[] leaderboards = new Leaderboard[response.Count];
			for(int i = 0; i < response.Count; i++)
			{
				Hashtable l = response[i] as Hashtable;

				Leaderboard leaderboard = new Leaderboard();

				leaderboard.UpdateTime = ServiceManager.Instance.DecodeString(l, "update_time");
				leaderboard.Name = ServiceManager.Instance.DecodeString(l, "name");
				leaderboard.CreationTime = ServiceManager.Instance.DecodeString(l, "creation_time");
				leaderboard.ApplicationID = ServiceManager.Instance.DecodeString(l, "app_id");
				leaderboard.LeaderboardID = ServiceManager.Instance.DecodeString(l, "leaderboard_id");
				leaderboard.SortOrder = ServiceManager.Instance.DecodeString(l, "sort_order");
				leaderboard.ScoreCount = ServiceManager.Instance.DecodeInteger(l, "score_count");
				leaderboard.ObjectStatus = ServiceManager.Instance.DecodeInteger(l, "object_status");
				leaderboard.IsVisible = ServiceManager.Instance.DecodeBool(l, "is_visible");
				leaderboard.WorseScoresAccepted = ServiceManager.Instance.DecodeBool(l, "worse_scores_accepted");
				// Each element of "names" becomes a KeyValue, using "locale" as the key field and
				// "content" as the value field.
				leaderboard.Names = ServiceManager.Instance.DecodeKeyValueArray(l, "names", "locale", "content");
				
				leaderboards[i] = leaderboard;
			}
			
			return new GetLeaderboardsEventArgs(leaderboards, true);
		}
		catch (Exception e)
		{
			Utils.Log(e.Message);
			
			// Failure keeps the raw response text so the caller can inspect what the server sent.
			return new GetLeaderboardsEventArgs(data, false);
		}
	}

	// convert data response to GetLeaderboardsScoreCount response
	private static GetLeaderboardsScoreCountEventArgs ToGetLeaderboardsScoreCountEventArgs(string data)
	{
		try
		{
			Debug.Log("LEADERBOARDS SCORE COUNT RESPONSE = "+data);
			
			Hashtable result = MiniJSON.JsonDecode(data) as Hashtable;	
		
			// Gets the data Hashtable
			Hashtable response = result["response"] as Hashtable;

			// Here "response" is an object, not an array, and the count is read from its "data"
			// key.
			int scoreCount = ServiceManager.Instance.DecodeInteger(response, "data");		
			
			Debug.Log("LEADERBOARDS SCORE COUNT RESPONSE PARSED = "+scoreCount);
			
			return new GetLeaderboardsScoreCountEventArgs(scoreCount, true);
		}
		catch (Exception e)
		{
			Utils.Log(e.Message);
			
			return new GetLeaderboardsScoreCountEventArgs(data, false);
		}
	}

	// convert data response to getScore response
	private static GetScoresEventArgs ToGetScoresEventArgs(string data)
	{
		try
		{
			Hashtable result = MiniJSON.JsonDecode(data) as Hashtable;
			ArrayList response = result["response"] as ArrayList;

			// Only account id, name, rank and value are filled. An empty JSON array gives a
			// successful, empty Score array.
			Score[] scores = new Score[response.Count];
			for(int i = 0; i < response.Count; i++)
			{
				Hashtable s = response[i] as Hashtable;

				Score score = new Score();
				
				score.AccountID = ServiceManager.Instance.DecodeString(s, "account_id");
				score.AccountName = ServiceManager.Instance.DecodeString(s, "account_name");
				score.Rank = ServiceManager.Instance.DecodeInteger(s, "rank");
				score.Value = ServiceManager.Instance.DecodeInteger(s, "value");
				
				scores[i] = score;
			}
			
			return new GetScoresEventArgs(scores, true);
		}
		catch (Exception e)
		{
			Utils.Log(e.Message);
			
			return new GetScoresEventArgs(data, false);
		}
	}

	//
	// functions - RESTAPI calls
	//
	// Create leaderboard
	public static void Create(CreateLeaderboardEventHandler onSuccess, BelviNiaEventHandler onError, string appID, KeyValue[] names, string sortOrder = "asc", bool acceptWorseScore = true, bool isVisible = true)
	{
		// Creates the webservice to call
		string service = "/leaderboard";
		
		// Gets the parameters
		Hashtable parameters = new Hashtable();
		
		// Sets the parameters
		parameters.Add("app_id", appID);
		// sortOrder is sent unchecked, so any string besides the default "asc" reaches the server
		// as given.
		parameters.Add("sort_order", sortOrder.ToString());
		// bool.ToString() yields "True" or "False", so it is lowercased to send "true" or "false".
		parameters.Add("worse_scores_allowed", acceptWorseScore.ToString().ToLower()); // IT NEEDS LOWER
		parameters.Add("is_visible", isVisible.ToString().ToLower());
		// The KeyValue pairs are turned into a list of objects keyed "locale" and "content",
		// matching the shape that DecodeKeyValueArray reads back.
		parameters.Add("names", ServiceManager.Instance.CreateKeyValueArrayList(names, "locale", "content"));
		
		// Fetch the response
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			// With a null onSuccess, the response is dropped without being converted.
			if (onSuccess != null)
				onSuccess(s, ToCreateLeaderboardEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       parameters,
		                                       true, 
		                                       "POST");
	}
	
	// post Score. Send a score to be set to a leaderboard
	public static void PostScore(BooleanEventHandler onSuccess, BelviNiaEventHandler onError, string leaderboardID, int _value)
	{
		// Creates the webservice to call
		string service = "/leaderboard/score";
		
		// Gets the parameters
		Hashtable parameters = new Hashtable();
		
		// Sets the parameters
		parameters.Add("leaderboard_id", leaderboardID);
		// The score is sent as its decimal string, for example 1500 becomes "1500".
		parameters.Add("value", _value.ToString());
		
		// Fetch the response
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ServiceManager.Instance.ToBooleanEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       parameters,
		                                       true, 
		                                       "POST");
	}

	// Query leaderboards
	public static void GetLeaderboards(GetLeaderboardsEventHandler onSuccess, BelviNiaEventHandler onError, string ids, int limit = -1, int offset = -1, string locale = null)
	{
		// Creates the webservice to call
		string service = "/leaderboard?ids="+ids;
		
		// Gets the parameters
		Hashtable parameters = new Hashtable();
		
		// Sets the parameters
		parameters.Add("ids", ids);
		// Only positive values are sent, so the defaults of -1, and also 0, leave limit, offset
		// and locale out and let the server apply its own.
		if (limit > 0) parameters.Add("limit", limit.ToString());
		if (offset > 0) parameters.Add("offset", offset.ToString());
		if (locale != null) parameters.Add("locale", locale);
		
		// Fetch the response
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ToGetLeaderboardsEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       parameters,
		                                       true, 
		                                       "GET");
	}

	// Retrieves the leaderboards scores count
	public static void GetLeaderboardsScoresCount(GetLeaderboardsScoreCountEventHandler onSuccess, BelviNiaEventHandler onError, string ids)
	{
		// Creates the webservice to call
		string service = "/leaderboard/score/count?leaderboard_id="+ids;
		
		// Gets the parameters
		Hashtable parameters = new Hashtable();
		
		// Sets the parameters
		parameters.Add("leaderboard_id", ids);
		
		// Fetch the response
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ToGetLeaderboardsScoreCountEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       parameters,
		                                       true, 
		                                       "GET");
	}


	// Query leaderboard score by filter - for filtering by ranking or score of the leaderboard
	public static void GetLeaderboardScores(GetScoresEventHandler onSuccess, BelviNiaEventHandler onError, string leaderboardID, string filter = null, int limit = -1, int offset = -1)
	{
		// This call passes null parameters and builds every argument into the query string
		// instead.
		string service = "/leaderboard/score?leaderboard_id="+leaderboardID;
		
		// sets filters
		if (filter != null) service += ("&"+filter);
		if (limit > 0) service += ("&limit="+limit);
		if (offset > 0) service += ("&offset="+offset);
		
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			if (onSuccess != null)
				onSuccess(s, ToGetScoresEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       null,
		                                       true, 
		                                       "GET");
	}

	// Retrieve list of players' scores by their oauth ids
	public static void GetFriendsLeaderboardScores(GetScoresEventHandler onSuccess, BelviNiaEventHandler onError, string leaderboardID, string providerName, string[] oauthIDs)
	{
		// leaderboardID and providerName are concatenated into the query as given, and the id list
		// is appended after the final "=".
		string service = "/leaderboard/score/oauthIdlist?leaderboard_id="+leaderboardID+"&provider_name="+providerName+"&oauth_account_id_list=";
		
		// sets filters
		var b = new StringBuilder();
		
		// Every id except the last is appended with a trailing comma. For {"a","b","c"} this loop
		// writes "a,b," and the line after it adds "c", giving "a,b,c".
		for (int i = 0; i < oauthIDs.Length-1; i++)
		{
			b.Append(oauthIDs[i]);
			b.Append(",");
		}
		// An empty array skips both the loop (its bound is -1) and this append, leaving
		// oauth_account_id_list empty. A null array throws at oauthIDs.Length before any request
		// is made.
		if(oauthIDs.Length != 0)
			b.Append(oauthIDs[oauthIDs.Length-1]);
		
		service += b.ToString();
		
		ServiceManager.Instance.ProcessRequest((s, e) =>
		{
			// The raw response is logged before conversion, even when onSuccess is null.
			Debug.Log(e.ToString());
			if (onSuccess != null)
				onSuccess(s, ToGetScoresEventArgs(e.ToString()));
		},
		                                       onError,
		                                       service,
		                                       null,
		                                       true, 
		                                       "GET");
	}
}
