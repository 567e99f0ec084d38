using System;

/// <summary>
/// Handler of the notifications read from the BelviNia server.
/// </summary>
public delegate void NotificationEventHandler( object sender, NotificationEventArgs e );
