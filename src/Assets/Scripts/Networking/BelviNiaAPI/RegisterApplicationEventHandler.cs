using System;

/// <summary>
/// Handler of an application registered on the BelviNia server.
/// </summary>
public delegate void RegisterApplicationEventHandler( object sender, RegisterApplicationEventArgs e );
