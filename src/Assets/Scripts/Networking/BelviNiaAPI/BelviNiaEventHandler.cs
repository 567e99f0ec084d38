using System;

/// <summary>
/// Handler of a raw answer (or an error) of the BelviNia server.
/// </summary>
public delegate void BelviNiaEventHandler( object sender, BelviNiaEventArgs e );
