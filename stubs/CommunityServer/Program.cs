// Stand-in for the game's community server (the BRATEVEL community server): the console program.
// Usage: dotnet run --project stubs/CommunityServer [port]   (default 8080); runs until stdin closes or Ctrl-C.
using System;
using System.Threading;

namespace CommunityServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Server server = new Server();
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
			Console.WriteLine("Community server stand-in listening on " + server.Url);
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
			stop.WaitOne();
			server.Stop();
		}
	}
}
