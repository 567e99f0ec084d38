using System;

/// <summary>
/// Arguments of the get notification event (only its handler is declared).
/// </summary>
public class GetNotificationEventArgs : EventArgs
{
}
