using System;

/// <summary>
/// Session event arguments.
/// </summary>
public class SessionEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="SessionEventArgs"/> class.
	/// </summary>
	public SessionEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SessionEventArgs"/> class.
	/// </summary>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public SessionEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		// This failure overload leaves every ID null and defaults IsSucceed to false.
		// CreateSessionEventArgs uses it with the raw reply text.
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SessionEventArgs"/> class.
	/// </summary>
	/// <param name='AccountID'>
	/// Account identifier.
	/// </param>
	/// <param name='ApplicationID'>
	/// Application identifier.
	/// </param>
	/// <param name='SessionID'>
	/// Session identifier.
	/// </param>
	/// <param name='ExpirationTime'>
	/// Expiration time.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public SessionEventArgs( string AccountID, string ApplicationID, string SessionID, string ExpirationTime, bool IsSucceed = true )
	{
		// The order is AccountID, ApplicationID, SessionID, ExpirationTime, which differs from the
		// Session constructor. All are strings, so positional mix-ups are not caught.
		this.AccountID = AccountID;
		this.ApplicationID = ApplicationID;
		this.SessionID = SessionID;
		this.ExpirationTime = ExpirationTime;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is succeed.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is succeed; otherwise, <c>false</c>.
	/// </value>
	public bool IsSucceed { get; set; }
	
	/// <summary>
	/// Gets or sets the account identifier.
	/// </summary>
	/// <value>
	/// The account identifier.
	/// </value>
	public string AccountID { get; set; }
	
	/// <summary>
	/// Gets or sets the application identifier.
	/// </summary>
	/// <value>
	/// The application identifier.
	/// </value>
	public string ApplicationID { get; set; }
	
	/// <summary>
	/// Gets or sets the session identifier.
	/// </summary>
	/// <value>
	/// The session identifier.
	/// </value>
	public string SessionID { get; set; }
	
	/// <summary>
	/// Gets or sets the expiration time.
	/// </summary>
	/// <value>
	/// The expiration time.
	/// </value>
	public string ExpirationTime { get; set; }
	
	/// <summary>
	/// Gets or sets the error message.
	/// </summary>
	/// <value>
	/// The error message.
	/// </value>
	public string ErrorMessage { get; set; }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="SessionEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="SessionEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		// Null fields format as empty text. Every property here has a public setter, unlike
		// Session.
		return string.Format ("[SessionEventArgs: IsSucceed={0}, AccountID={1}, ApplicationID={2}, SessionID={3}, ExpirationTime={4}, ErrorMessage={5}]", IsSucceed, AccountID, ApplicationID, SessionID, ExpirationTime, ErrorMessage );
	}
}
