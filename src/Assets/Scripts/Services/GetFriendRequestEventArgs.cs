/*
 * Carries the result of reading the incoming friend requests to its handler: success flag, the
 * requests returned and error message, printable in one line.
 */
using System;
using System.Text;

/// <summary>
/// Get friend requests event arguments.
/// </summary>
public class GetFriendRequestEventArgs : EventArgs
{
	/// <summary>
	/// Defaults to failure and leaves FriendRequests null.
	/// </summary>
	public GetFriendRequestEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	/// <summary>
	/// Defaults to success with a null ErrorMessage.
	/// </summary>
	public GetFriendRequestEventArgs( IncomingFriendRequest[] FriendRequests, bool IsSucceed = true )
	{
		this.FriendRequests = FriendRequests;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public IncomingFriendRequest[] FriendRequests { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		StringBuilder mFriendRequestsBuilder = new StringBuilder();

		// A null array prints as an empty field; elements are joined with no separator.
		if ( FriendRequests != null )
		{
			for( int i = 0; i < FriendRequests.Length; i++ )
				mFriendRequestsBuilder.Append( FriendRequests[i] );
		}

		return string.Format ("[GetFriendRequestEventArgs: IsSucceed={0}, FriendRequests={1}, ErrorMessage={2}]", IsSucceed, mFriendRequestsBuilder.ToString(), ErrorMessage );
	}
}
