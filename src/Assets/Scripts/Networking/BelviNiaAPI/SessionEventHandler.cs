using System;

/// <summary>
/// Handler of a session opened on the BelviNia server.
/// </summary>
public delegate void SessionEventHandler( object sender, SessionEventArgs e );
