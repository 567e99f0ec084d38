using System;

/// <summary>
/// Handler of the profile sections read from the BelviNia server.
/// </summary>
public delegate void ProfileEventHandler( object sender, ProfileEventArgs e );
