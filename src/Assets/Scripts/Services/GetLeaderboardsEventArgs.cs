/*
 * Carries the result of a leaderboard lookup; BelviniaManager reads Leaderboards only when
 * IsSucceed is true, and takes the first entry when the array is not empty.
 */
using System;
using System.Text;

/// <summary>
/// Get leaderboards event arguments.
/// </summary>
public class GetLeaderboardsEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves Leaderboards null.
	/// </summary>
	public GetLeaderboardsEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetLeaderboardsEventArgs( Leaderboard[] Leaderboards, bool IsSucceed = true )
	{
		this.Leaderboards = Leaderboards;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public Leaderboard[] Leaderboards { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mLeaderboardsBuilder = new StringBuilder();

		// A null array prints as an empty field.
		if ( Leaderboards != null )
		{
			for( int i = 0; i < Leaderboards.Length; i++ )
				mLeaderboardsBuilder.Append( Leaderboards[i] );
		}

		return string.Format ("[GetLeaderboardsEventArgs: IsSucceed={0}, Leaderboards={1}, ErrorMessage={2}]", IsSucceed, mLeaderboardsBuilder.ToString(), ErrorMessage );
	}
}
