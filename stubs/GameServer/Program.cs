// Runs the game server's stand-in alone: dotnet run --project stubs/GameServer [-- --port N] [--state FILE]
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = 5123;
			string state = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--state") state = args[i + 1];
			}
			Server s = Server.Start(port, Server.FindDataDir(), state);
			Console.WriteLine("GameServer listening on " + s.Url + " (set GAME_SERVER_URL=" + s.Url + " for the client)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
