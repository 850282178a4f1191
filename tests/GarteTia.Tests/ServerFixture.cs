using System;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	/// <summary>Starts the stand-in server once for the test run, in-process, and points the library at it.</summary>
	public class ServerFixture : IDisposable
	{
		public const string UserName = "demo", Password = "demo";
		public readonly FeedServer.Server Server = new FeedServer.Server();

		public ServerFixture()
		{
			// Set before the first connection of the run is made.
			Environment.SetEnvironmentVariable("CALNENO_SERVER", "127.0.0.1");
			// Port 5000; LoginWithoutServerFails restarts the server on the same port.
			Server.Start(5000);
		}

		/// <summary>A new connection, logged in with the stand-in's user.</summary>
		public CALNENOServerConnection Login()
		{
			var connection = new CALNENOServerConnection("tests");
			Assert.True(connection.Login(UserName, Password), connection.LoginResultText);
			return connection;
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}

	/// <summary>
	/// xUnit creates the fixture once for all classes marked [Collection("Server")] and runs them
	/// one at a time.
	/// </summary>
	[CollectionDefinition("Server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
