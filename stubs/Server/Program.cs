// Stands in for the game's server: the console entry point, `Server <port> [seed file]`.
using System;
using System.Threading;

namespace Server
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = new GameServer(args.Length > 1 ? args[1] : null).Start(int.Parse(args[0]));
			Console.WriteLine("server listening on loopback port " + port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
