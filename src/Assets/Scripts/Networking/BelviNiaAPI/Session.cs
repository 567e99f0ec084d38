using System;

/// <summary>
/// Session.
/// </summary>
public class Session
{
	/// <summary>
	/// Initializes a new instance of the <see cref="Session"/> class.
	/// </summary>
	/// <param name='SessionID'>
	/// Session identifier.
	/// </param>
	/// <param name='AccountID'>
	/// Account identifier.
	/// </param>
	/// <param name='ApplicationID'>
	/// Application identifier.
	/// </param>
	/// <param name='ExpirationTime'>
	/// Expiration time.
	/// </param>
	public Session (string SessionID, string AccountID, string ApplicationID, string ExpirationTime = null )
	{
		// The order here is SessionID, AccountID, ApplicationID, while SessionEventArgs takes
		// AccountID first; all are strings, so a mix-up compiles. The three IDs can only be set
		// here or by subclasses, while ExpirationTime stays publicly settable and may be null.
		this.SessionID = SessionID;
		this.AccountID = AccountID;
		this.ApplicationID = ApplicationID;
		this.ExpirationTime = ExpirationTime;
	}
	
	/// <summary>
	/// Gets the account identifier.
	/// </summary>
	/// <value>
	/// The account identifier.
	/// </value>
	public String AccountID { get; protected set; }

	/// <summary>
	/// Gets the application identifier.
	/// </summary>
	/// <value>
	/// The application identifier.
	/// </value>
	public String ApplicationID { get; protected set; }
	
	/// <summary>
	/// Gets the session identifier.
	/// </summary>
	/// <value>
	/// The session identifier.
	/// </value>
	public String SessionID { get; protected set; }
	
	/// <summary>
	/// Gets or sets the expiration time.
	/// </summary>
	/// <value>
	/// The expiration time.
	/// </value>
	public String ExpirationTime { get; set; }
}
