using System;

/// <summary>
/// Handler of a push notification registration on the BelviNia server.
/// </summary>
public delegate void PushNotificationRegistrationEventHandler( object sender, PushNotificationRegistrationEventArgs e );
