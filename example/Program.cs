using System;
using GarteTia;

// Logs in at the server that CALNENO_SERVER names (the stand-in: 127.0.0.1) and shows what a program sees first.
class Program
{
	static int Main()
	{
		var connection = new CALNENOServerConnection("example");
		bool ok = connection.Login("demo", "demo");
		Console.WriteLine("LoginResult: " + connection.LoginResult + " " + connection.LoginResultText);
		if (!ok)
			return 1;
		Console.WriteLine("ServerDate: " + connection.ServerDate.ToShortDateString());
		CALNENOUserInfo userInfo = connection.GetUserInfo();
		foreach (var exchange in userInfo.Exchanges.Values)
			Console.WriteLine("Exchange " + exchange.Id + ": " + exchange.Contraction + " " + exchange.Name);
		foreach (var list in userInfo.WatchLists.Values)
			Console.WriteLine("Watch list " + list.Id + ": " + list.Name);
		connection.Logout();
		return 0;
	}
}
