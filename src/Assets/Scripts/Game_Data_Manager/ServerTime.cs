using System;
using System.Diagnostics;

/// <summary>
/// The time the tournaments and the play-pass refills go by. The game has no time service, so it is taken from the
/// device's clock when updated (at launch and when the game comes back from the background), and then runs on a
/// monotonic stopwatch: changing the device's clock while the game runs does not move it.
/// </summary>
public static class ServerTime
{
	private static DateTime timeAtUpdate;
	private static Stopwatch sinceUpdate = new Stopwatch();

	public static bool IsUpdated { get; private set; }

	public static DateTime Now
	{
		get
		{
			return IsUpdated ? timeAtUpdate.Add(sinceUpdate.Elapsed) : DateTime.Now;
		}
	}

	public static void Update()
	{
		timeAtUpdate = DateTime.Now;
		sinceUpdate.Reset();
		sinceUpdate.Start();
		IsUpdated = true;
	}

	// the time may be wrong once the game has been in the background: it must be updated again
	public static void InvalidateServerTime()
	{
		IsUpdated = false;
	}
}
