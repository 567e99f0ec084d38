using System;
using System.Text;

/// <summary>
/// Notification event arguments.
/// </summary>
public class NotificationEventArgs : EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="NotificationEventArgs"/> class.
	/// </summary>
	public NotificationEventArgs ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="NotificationEventArgs"/> class.
	/// </summary>
	/// <param name='ErrorMessage'>
	/// Error message.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public NotificationEventArgs( string ErrorMessage, bool IsSucceed = false )
	{
		// This overload defaults IsSucceed to false and the array overload defaults it to true. A
		// bare null argument matches both and does not compile, so cast it to pick one.
		this.ErrorMessage = ErrorMessage;
		this.IsSucceed = IsSucceed;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="NotificationEventArgs"/> class.
	/// </summary>
	/// <param name='Notifications'>
	/// Notifications.
	/// </param>
	/// <param name='IsSucceed'>
	/// Is succeed.
	/// </param>
	public NotificationEventArgs( Notification[] Notifications, bool IsSucceed = true )
	{
		this.Notifications = Notifications;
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
	/// Gets or sets the notifications.
	/// </summary>
	/// <value>
	/// The notifications.
	/// </value>
	public Notification[] Notifications { get; set; }
	
	/// <summary>
	/// Gets or sets the error message.
	/// </summary>
	/// <value>
	/// The error message.
	/// </value>
	public String ErrorMessage { get; set; }
	
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="NotificationEventArgs"/>.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="NotificationEventArgs"/>.
	/// </returns>
	public override string ToString ()
	{
		// Each notification's ToString is appended with no separator. A null array leaves the slot
		// blank; an empty array prints its type name "Notification[]".
		if ( Notifications != null && Notifications.Length > 0 )
		{
			StringBuilder mNotificationBuilder = new StringBuilder();
			
			for( int i = 0; i < Notifications.Length; i++ )
				mNotificationBuilder.Append( Notifications[i] );
			
			return string.Format ("[NotificationEventArgs: IsSucceed={0}, Notifications={1}, ErrorMessage={2}]", IsSucceed, mNotificationBuilder.ToString(), ErrorMessage );
		}
		else
			return string.Format ("[NotificationEventArgs: IsSucceed={0}, Notifications={1}, ErrorMessage={2}]", IsSucceed, Notifications, ErrorMessage );
	}
}
