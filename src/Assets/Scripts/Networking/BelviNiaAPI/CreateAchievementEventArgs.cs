/*
 * Carries the result of creating an achievement to its handler: whether it succeeded, the new
 * achievement's id and an error message, all settable after construction.
 */
using System;

/// <summary>
/// Create achievement event arguments.
/// </summary>
public class CreateAchievementEventArgs : EventArgs
{
	/// <summary>
	/// AchievementID stays null with this constructor.
	/// </summary>
	public CreateAchievementEventArgs( bool IsSucceed, string ErrorMessage )
	{
		this.IsSucceed = IsSucceed;
		this.ErrorMessage = ErrorMessage;
	}

	/// <summary>
	/// Given only an id, the result is a success with no error message.
	/// </summary>
	public CreateAchievementEventArgs( string AchievementID, bool IsSucceed = true, string ErrorMessage = null )
	{
		this.AchievementID = AchievementID;
		this.IsSucceed = IsSucceed;
		this.ErrorMessage = ErrorMessage;
	}

	public bool IsSucceed { get; set; }

	public string AchievementID { get; set; }

	public string ErrorMessage { get; set; }

	public override string ToString ()
	{
		return string.Format ("[CreateAchievementEventArgs: IsSucceed={0}, AchievementID={1}, ErrorMessage={2}]", IsSucceed, AchievementID, ErrorMessage );
	}
}
