using System;

/// <summary>
/// Arguments of the delete notification event (only its handler is declared).
/// </summary>
public class DeleteNotificationEventArgs : EventArgs
{
}
