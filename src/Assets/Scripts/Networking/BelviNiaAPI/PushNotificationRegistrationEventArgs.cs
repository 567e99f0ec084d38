using System;

/// <summary>
/// Push notification registration event arguments.
/// </summary>
public class PushNotificationRegistrationEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PushNotificationRegistrationEventArgs"/> class.
	/// </summary>
	public PushNotificationRegistrationEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PushNotificationRegistrationEventArgs"/> class.
	/// </summary>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	public PushNotificationRegistrationEventArgs( bool IsSucceed, string ErrorMessage )
	{
		// This overload takes IsSucceed first with no default and leaves ID null. The other takes
		// ID first and defaults to success, so a single string argument always builds a success
		// result.
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PushNotificationRegistrationEventArgs"/> class.
	/// </summary>
	/// <param name='ID'>
	/// Identifier.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	public PushNotificationRegistrationEventArgs( string ID, bool IsSucceed = true, string ErrorMessage = null )
	{
		this.IsSucceed = IsSucceed;
		this.ID = ID;
		this.ErrorMessage = ErrorMessage;
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is succeed.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is succeed; otherwise, <c>false</c>.
	/// </value>
	public bool IsSucceed { get; set; }
	
	/// <summary>
	/// Gets or sets the identifier.
	/// </summary>
	/// <value>
	/// The identifier.
	/// </value>
	public string ID { get; set; }
	
	/// <summary>
	/// Gets or sets the error message.
	/// </summary>
	/// <value>
	/// The error message.
	/// </value>
	public string ErrorMessage { get; set; }

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="PushNotificationRegistrationEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="PushNotificationRegistrationEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		// A null ID or ErrorMessage formats as empty text.
		return string.Format ("[PushNotificationRegistrationEventArgs: IsSucceed={0}, ID={1}, ErrorMessage={2}]", IsSucceed, ID, ErrorMessage );
	}
}
