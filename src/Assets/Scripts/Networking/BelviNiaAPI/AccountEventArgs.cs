/*
 * Carries the result of an account request to its event handlers. On success the account's fields
 * are filled one by one through the properties. On failure the error message is set through the
 * two-argument constructor.
 */
using System;

/// <summary>
/// Account event arguments.
/// </summary>
public class AccountEventArgs : EventArgs
{
	public AccountEventArgs ()
	{
	}

	/// <summary>
	/// IsSucceed defaults to false, so an instance built from an error message alone reads as a
	/// failure; the account fields stay null.
	/// </summary>
	public AccountEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}

	public bool IsSucceed { get; set; }

	public string AccountID { get; set; }

	public string PhoneNumber { get; set; }

	public string UpdateTime { get; set; }

	public string PictureID { get; set; }

	public string Locale { get; set; }

	public string PictureUrl { get; set; }

	public string CreationTime { get; set; }

	public string FullName { get; set; }

	public string EmailAddress { get; set; }

	public bool IsConnected { get; set; }

	public string ErrorMessage { get; set; }

	public override string ToString ()
	{
		return string.Format ("[AccountEventArgs: IsSucceed={0}, AccountID={1}, FullName={2}, EmailAddress={3}, Locale={4}, PictureUrl={5}, CreationTime={6}, IsConnected={7}, ErrorMessage={8}]", IsSucceed, AccountID, FullName, EmailAddress, Locale, PictureUrl, CreationTime, IsConnected, ErrorMessage );
	}
}
