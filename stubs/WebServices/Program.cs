// Stand-in for the game's web services: command line entry, serves until Ctrl-C (or kill).
using System;
using System.Threading;

namespace WebServices
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = string.IsNullOrEmpty(p) ? 8123 : int.Parse(p);
			Server server = new Server(port);
			server.Start();
			Console.WriteLine("web services on http://127.0.0.1:" + server.Port + "/");

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				quit.Set();
			};
			// Standard input is not read: a program started in the background (`&`) that reads the
			// terminal is stopped by the shell.
			quit.WaitOne();
			server.Stop();
		}
	}
}
