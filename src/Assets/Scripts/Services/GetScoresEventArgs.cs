/*
 * Carries the scores read from a leaderboard; BelviniaManager turns them into leaderboard values
 * with the players' profiles only when IsSucceed is true.
 */
using System;
using System.Text;

/// <summary>
/// Get scores event arguments.
/// </summary>
public class GetScoresEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves Scores null.
	/// </summary>
	public GetScoresEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetScoresEventArgs( Score[] Scores, bool IsSucceed = true )
	{
		this.Scores = Scores;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public Score[] Scores { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mScoresBuilder = new StringBuilder();

		// A null array prints as an empty field.
		if ( Scores != null )
		{
			for( int i = 0; i < Scores.Length; i++ )
				mScoresBuilder.Append( Scores[i] );
		}

		return string.Format ("[GetScoresEventArgs: IsSucceed={0}, Scores={1}, ErrorMessage={2}]", IsSucceed, mScoresBuilder.ToString(), ErrorMessage );
	}
}
