using System;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	/// <summary>Starts the stand-in server once for the test run, in-process, and points the library at it.</summary>
	public class ServerFixture : IDisposable
	{
		public const string UserName = "demo", Password = "demo";
		private readonly FeedServer.Server _server = new FeedServer.Server();

		public ServerFixture()
		{
			Environment.SetEnvironmentVariable("CALNENO_SERVER", "127.0.0.1");
			_server.Start(5000);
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
			_server.Stop();
		}
	}

	[CollectionDefinition("Server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
