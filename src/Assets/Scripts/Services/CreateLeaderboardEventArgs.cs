/*
 * Carries the result of creating a leaderboard; BelviniaManager caches LeaderboardID as a stage's
 * leaderboard only when IsSucceed is true.
 */
using System;

/// <summary>
/// Create leaderboard event arguments.
/// </summary>
public class CreateLeaderboardEventArgs : EventArgs
{
	/// <summary>
	/// LeaderboardID stays null with this constructor.
	/// </summary>
	public CreateLeaderboardEventArgs( bool IsSucceed, string ErrorMessage )
	{
		this.IsSucceed = IsSucceed;
		this.ErrorMessage = ErrorMessage;
	}

	/// <summary>
	/// Given only an id, the result is a success with no error message.
	/// </summary>
	public CreateLeaderboardEventArgs( string LeaderboardID, bool IsSucceed = true, string ErrorMessage = null )
	{
		this.LeaderboardID = LeaderboardID;
		this.IsSucceed = IsSucceed;
		this.ErrorMessage = ErrorMessage;
	}

	public bool IsSucceed { get; set; }

	public string LeaderboardID { get; set; }

	public string ErrorMessage { get; set; }

	public override string ToString ()
	{
		return string.Format ("[CreateLeaderboardEventArgs: IsSucceed={0}, LeaderboardID={1}, ErrorMessage={2}]", IsSucceed, LeaderboardID, ErrorMessage );
	}
}
