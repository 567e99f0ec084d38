using System;

/// <summary>
/// Boolean event arguments: the server answered true, or the error.
/// </summary>
public class BooleanEventArgs : EventArgs
{
	/// <summary>
	/// ToBooleanEventArgs passes the raw server text as the message on failure and null on success.
	/// </summary>
	public BooleanEventArgs( bool IsSucceed, string ErrorMessage = null )
	{
		this.IsSucceed = IsSucceed;
		this.ErrorMessage = ErrorMessage;
	}

	public bool IsSucceed { get; set; }

	public String ErrorMessage { get; set; }

	public override string ToString ()
	{
		return string.Format ("[BooleanEventArgs: IsSucceed={0}, ErrorMessage={1}]", IsSucceed, ErrorMessage );
	}
}
