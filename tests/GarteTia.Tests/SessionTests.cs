/*
 * Checks the session of a CALNENOServerConnection against the shared server: login with the user's
 * data, logout, a refused and a failed login, the status query that needs no login, stored contact
 * data and the keep-alive request. LoginWithoutServerFails stops the shared server and restarts it
 * on port 5000 in finally, so the other tests of the collection find it running again.
 */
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
			// A positive LoginResult marks success, while the failures below are negative: -2 for
			// a wrong password and -20 when no server answers.
			Assert.True(connection.LoginResult > 0);
			Assert.Equal(DateTime.Today, connection.ServerDate);
			CALNENOUserInfo userInfo = connection.GetUserInfo();
			Assert.Equal("Xetra", userInfo.Exchanges[9].Name);
			Assert.Equal("ETR", userInfo.Exchanges[9].Contraction);
			Assert.Equal("Österreich", userInfo.Countries[2].Name);
			Assert.Contains(userInfo.WatchLists.Values, l => l.Name == "Favoriten");

			connection.Logout();
			// After Logout, queries return null instead of data.
			Assert.Null(connection.GetUserInfo());
			Assert.Null(connection.GetSymbol(1));
		}

		[Fact]
		public void ServerStatusTellsOfANewerClientVersion()
		{
			var info = new CALNENOConnectionClientInfo();
			// This query runs on a connection that never logged in.
			Assert.True(new CALNENOServerConnection("tests").GetConnectionClientInfo(ref info));
			Assert.StartsWith("Server erreichbar.", info.InfoText);
			Assert.True(info.bUpdateAvailable);   // the library is 1.0.0.0, the stand-in's data knows 1.1.0.0
			Assert.NotEmpty(info.StoreLink);
		}

		[Fact]
		public void AWrongPasswordIsRefused()
		{
			var connection = new CALNENOServerConnection("tests");
			Assert.False(connection.Login(ServerFixture.UserName, "wrong"));
			Assert.Equal(-2, connection.LoginResult);
			Assert.Equal("ungültige Angaben", connection.LoginResultText);
			Assert.Null(connection.GetUserInfo());
		}

		[Fact]
		public void LoginWithoutServerFails()
		{
			_server.Server.Stop();
			try
			{
				var connection = new CALNENOServerConnection("tests");
				Assert.False(connection.Login(ServerFixture.UserName, ServerFixture.Password));
				Assert.Equal(-20, connection.LoginResult);
				Assert.Equal("Keine Verbindung zum Server möglich", connection.LoginResultText);
			}
			finally
			{
				_server.Server.Start(5000);
			}
		}

		[Fact]
		public void EMailAndMobileAreStoredForTheUser()
		{
			CALNENOServerConnection connection = _server.Login();
			Assert.True(connection.GetUserInfo().doUpdateEMailMobil("neu@example.com", "+49 171 1", true, false));
			connection.GetUserInfo().UseSMS = true;   // the setter sends the change on its own
			connection.Logout();

			// A fresh login reads the values back from the server, so the checks show they were
			// stored and not only kept in the old connection.
			connection = _server.Login();
			CALNENOUserInfo userInfo = connection.GetUserInfo();
			Assert.Equal("neu@example.com", userInfo.EMail);
			Assert.Equal("+49 171 1", userInfo.Mobile);
			Assert.True(userInfo.UseEMail);
			Assert.True(userInfo.UseSMS);
			connection.Logout();
		}

		[Fact]
		public void KeepAliveIsAnsweredForAKnownSessionOnly()
		{
			CALNENOServerConnection connection = _server.Login();
			var session = new CALNENOSessionInfo { SessionID = connection.SessionInfo.SessionID, SessionSignature = connection.SessionInfo.SessionSignature };
			// A bare CALNENORequest carries the session ID and signature copied from the
			// connection and sends the Empty user command. A known session answers 0.
			var request = new CALNENORequest(session, connection._servEndPoint);
			Assert.True(request.OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.Empty));
			Assert.True(request.ReadData());
			Assert.Equal(0, request.DataIn.ReadInt32());

			connection.Logout();
			Assert.True(request.OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.Empty));
			// After Logout, the same session's request reads no data.
			Assert.False(request.ReadData());
			request.Close();
		}
	}
}
