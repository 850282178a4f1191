using System;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class SessionTests
	{
		private readonly ServerFixture _server;

		public SessionTests(ServerFixture server)
		{
			_server = server;
		}

		[Fact]
		public void LoginLoadsUserInfoAndLogoutEndsTheSession()
		{
			CALNENOServerConnection connection = _server.Login();
			Assert.True(connection.LoginResult > 0);
			Assert.Equal(DateTime.Today, connection.ServerDate);
			CALNENOUserInfo userInfo = connection.GetUserInfo();
			Assert.Equal("Xetra", userInfo.Exchanges[9].Name);
			Assert.Equal("ETR", userInfo.Exchanges[9].Contraction);
			Assert.Equal("Österreich", userInfo.Countries[2].Name);
			Assert.Contains(userInfo.WatchLists.Values, l => l.Name == "Favoriten");

			connection.Logout();
			Assert.Null(connection.GetUserInfo());
			Assert.Null(connection.GetSymbol(1));
		}
	}
}
