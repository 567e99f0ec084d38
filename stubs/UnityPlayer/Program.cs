// Stand-in for the Unity player: the start. `dotnet run --project stubs/UnityPlayer [-- SCRIPT]` loads the scene "Loading"
// and runs the commands of SCRIPT (or of standard input), one a line; see Player.Run for the commands.
using System;
using System.IO;

namespace UnityPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Player.Boot();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Player.Run(line))
					break;
			}
			Player.Quit();
			return 0;
		}
	}
}
