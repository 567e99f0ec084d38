using System;

/// <summary>
/// Register application event arguments.
/// </summary>
public class RegisterApplicationEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="RegisterApplicationEventArgs"/> class.
	/// </summary>
	public RegisterApplicationEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RegisterApplicationEventArgs"/> class.
	/// </summary>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public RegisterApplicationEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		// A single string picks this overload and means failure, leaving ApplicationID, ApiKey and
		// SecretKey null. Three strings pick the other overload and mean success unless IsSucceed
		// is passed.
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RegisterApplicationEventArgs"/> class.
	/// </summary>
	/// <param name='ApplicationID'>
	/// Application identifier.
	/// </param>
	/// <param name='ApiKey'>
	/// Api key.
	/// </param>
	/// <param name='SecretKey'>
	/// Secret key.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public RegisterApplicationEventArgs( string ApplicationID, string ApiKey, string SecretKey, bool IsSucceed = true )
	{
		// The three keys are all strings, so swapping them by position compiles without notice.
		this.ApplicationID = ApplicationID;
		this.ApiKey = ApiKey;
		this.SecretKey = SecretKey;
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
	/// Gets or sets the application identifier.
	/// </summary>
	/// <value>
	/// The application identifier.
	/// </value>
	public string ApplicationID { get; set; }
	
	/// <summary>
	/// Gets or sets the api key.
	/// </summary>
	/// <value>
	/// The api key.
	/// </value>
	public string ApiKey { get; set; }
	
	/// <summary>
	/// Gets or sets the secret key.
	/// </summary>
	/// <value>
	/// The secret key.
	/// </value>
	public string SecretKey { get; set; }
	
	/// <summary>
	/// Gets or sets the error message.
	/// </summary>
	/// <value>
	/// The error message.
	/// </value>
	public string ErrorMessage { get; set; }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="RegisterApplicationEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="RegisterApplicationEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		return string.Format ("[RegisterApplicationEventArgs: IsSucceed={0}, ApplicationID={1}, ApiKey={2}, SecretKey={3}, ErrorMessage={4}]", IsSucceed, ApplicationID, ApiKey, SecretKey, ErrorMessage );
	}
}
