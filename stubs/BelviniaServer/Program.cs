// Stand-in for the game's server (BelviNia): the console program. Usage: BelviniaServer [--port N] (default 5080).
using System;
using System.Threading;

namespace BelviniaServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
			}

			BelviniaServerHost host = BelviniaServerHost.Start(port);
			Console.WriteLine("BelviniaServer listening on http://127.0.0.1:" + host.Port + "/");

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			host.Stop();
		}
	}
}
