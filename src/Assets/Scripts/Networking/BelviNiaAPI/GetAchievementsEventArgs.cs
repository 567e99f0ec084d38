/*
 * Carries the result of reading achievements to its handler: success flag, achievements returned
 * and error message, printable in one line.
 */
using System;
using System.Text;

/// <summary>
/// Get achievements event arguments.
/// </summary>
public class GetAchievementsEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves Achievements null.
	/// </summary>
	public GetAchievementsEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetAchievementsEventArgs( CyvaTia.Achievement[] Achievements, bool IsSucceed = true )
	{
		this.Achievements = Achievements;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public CyvaTia.Achievement[] Achievements { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mAchievementsBuilder = new StringBuilder();

		// A null array prints as an empty field; elements are joined with no separator.
		if ( Achievements != null )
		{
			for( int i = 0; i < Achievements.Length; i++ )
				mAchievementsBuilder.Append( Achievements[i] );
		}

		return string.Format ("[GetAchievementsEventArgs: IsSucceed={0}, Achievements={1}, ErrorMessage={2}]", IsSucceed, mAchievementsBuilder.ToString(), ErrorMessage );
	}
}
