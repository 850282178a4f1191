// Stand-in for the CALNENO feed server: not the real server.
using System;

namespace FeedServer
{
	class Program
	{
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
			var server = new Server();
			server.Start(port);
			Console.WriteLine("CALNENO stand-in server listening on 127.0.0.1:" + port + " (Ctrl+C ends it)");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
