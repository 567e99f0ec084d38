/*
 * Carries the result of reading the friends to its handler: success flag, the friends returned and
 * error message, printable in one line.
 */
using System;
using System.Text;

/// <summary>
/// Get friends event arguments.
/// </summary>
public class GetFriendEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves Friends null.
	/// </summary>
	public GetFriendEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetFriendEventArgs( Friend[] Friends, bool IsSucceed = true )
	{
		this.Friends = Friends;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public Friend[] Friends { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mFriendsBuilder = new StringBuilder();

		// A null array prints as an empty field.
		if ( Friends != null )
		{
			for( int i = 0; i < Friends.Length; i++ )
				mFriendsBuilder.Append( Friends[i] );
		}

		return string.Format ("[GetFriendEventArgs: IsSucceed={0}, Friends={1}, ErrorMessage={2}]", IsSucceed, mFriendsBuilder.ToString(), ErrorMessage );
	}
}
