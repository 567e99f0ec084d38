using System;

/// <summary>
/// Arguments of the post score event (only its handler is declared).
/// </summary>
public class PostScoreEventArgs : EventArgs
{
}
