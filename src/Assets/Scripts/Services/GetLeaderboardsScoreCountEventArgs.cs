/*
 * Carries the number of scores on a leaderboard; BelviniaManager stores it as the tournament's
 * ScoreCount and bases the opponents' range on it.
 */
using System;

/// <summary>
/// Get leaderboards score count event arguments.
/// </summary>
public class GetLeaderboardsScoreCountEventArgs : EventArgs
{
	/// <summary>
	/// A failure leaves ScoreCount at 0, so IsSucceed must be checked before reading it.
	/// </summary>
	public GetLeaderboardsScoreCountEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	public GetLeaderboardsScoreCountEventArgs( int ScoreCount, bool IsSucceed = true )
	{
		this.ScoreCount = ScoreCount;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public int ScoreCount { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		return string.Format ("[GetLeaderboardsScoreCountEventArgs: IsSucceed={0}, ScoreCount={1}, ErrorMessage={2}]", IsSucceed, ScoreCount, ErrorMessage );
	}
}
