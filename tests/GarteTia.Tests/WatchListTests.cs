/*
 * Integration tests that run watch list operations against the shared server fixture, once through
 * list objects from the user info and once through the raw connection calls. Results are checked
 * by reading the content back from the server or by logging in again, so the assertions reflect
 * what the server stored rather than local objects. The first test is one ordered sequence:
 * create, rename, fill, empty, then delete, after which list operations fail.
 */
using System.Collections.Generic;
using System.Linq;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class WatchListTests
	{
		private readonly ServerFixture _server;

		public WatchListTests(ServerFixture server)
		{
			_server = server;
		}

		private static int[] SymbolNos(CALNENOSymbolList list)
		{
			return list.Select(s => s.SymbolNo).ToArray();
		}

		[Fact]
		public void WatchListIsCreatedRenamedFilledEmptiedAndDeleted()
		{
			CALNENOServerConnection connection = _server.Login();
			CALNENOWatchListDict lists = connection.GetUserInfo().WatchLists;
			CALNENOWatchList list = lists.AddWatchList("Test Chemie");
			Assert.True(list.Id > 0);
			// A second list with an existing name is not created and comes back null.
			Assert.Null(lists.AddWatchList("Test Chemie"));
			Assert.False(lists.RenameWatchList(list.Id, "Favoriten"));
			Assert.True(list.Rename("Test Dax"));

			CALNENOSymbol sap = list.Add(1);
			Assert.Equal("SAP.ETR", sap.SymbolString);
			Assert.True(sap.WatchListEntryID > 0);
			CALNENOSymbolList added = list.Add(new List<int> { 3, 4, 5, 99 });
			Assert.Equal(new[] { 3, 4, 5 }, SymbolNos(added));
			// Adding symbols already in the list appends them again rather than skipping them.
			Assert.Equal(new[] { 1, 3 }, SymbolNos(list.Add(connection.GetSymbols(new List<int> { 1, 3 }))));
			Assert.Equal(new[] { 1, 3, 4, 5, 1, 3 }, SymbolNos(connection.GetWatchListContent(list.Id)));
			// Each duplicate gets its own entry ID, which is why removal works by entry ID rather
			// than by symbol number.
			Assert.Equal(6, connection.GetWatchListContent(list.Id).Select(s => s.WatchListEntryID).Distinct().Count());

			Assert.True(list.Remove(sap));
			// The entry was already removed through the symbol object, so removing its ID again
			// reports false.
			Assert.False(list.Remove(sap.WatchListEntryID));
			Assert.True(list.Remove(new List<long> { added[0].WatchListEntryID, added[1].WatchListEntryID }));
			// Entries 3 and 4 are gone, which leaves 5 and then the duplicated 1 and 3 in
			// insertion order.
			Assert.Equal(new[] { 5, 1, 3 }, SymbolNos(connection.GetWatchListContent(list.Id)));
			Assert.True(list.Remove(new CALNENOSymbolList { added[2] }));
			Assert.True(list.RemoveAll());
			Assert.Empty(connection.GetWatchListContent(list.Id));
			// The symbol list that Add returns is passed straight to Remove, so all 600 entries go
			// again.
			Assert.True(list.Remove(list.Add(Enumerable.Repeat(1, 600).ToList())));   // more entries than one block holds
			Assert.Empty(connection.GetWatchListContent(list.Id));

			// A fresh login shows that the rename reached the server and is not only held by the
			// local object.
			CALNENOWatchList fresh = _server.Login().GetUserInfo().WatchLists[list.Id];
			Assert.Equal("Test Dax", fresh.Name);
			Assert.True(lists.DeleteWatchList(list.Id));
			// Once the list is deleted, the object still exists but every operation on it fails.
			Assert.False(list.RemoveAll());
			Assert.False(list.Remove(new List<long> { 1 }));
			Assert.DoesNotContain((long)list.Id, _server.Login().GetUserInfo().WatchLists.Keys);
		}

		[Fact]
		public void WatchListCallsOnTheConnectionAnswerTheServersResult()
		{
			CALNENOServerConnection connection = _server.Login();
			// The connection calls return plain codes: a positive ID or 0 from AddWatchList, and 0
			// for success or -1 from rename and delete.
			int id = connection.AddWatchList("Test Verbindung", 0);
			Assert.True(id > 0);
			Assert.Equal(0, connection.AddWatchList("Test Verbindung", 0));
			Assert.Equal(0, connection.RenameWatchList(id, "Test Verbindung 2"));
			Assert.Equal("Test Verbindung 2", _server.Login().GetUserInfo().WatchLists[id].Name);
			Assert.Equal(0, connection.DeleteWatchList(id));
			Assert.Equal(-1, connection.DeleteWatchList(id));
			Assert.Equal(-1, connection.RenameWatchList(id, "Test Verbindung 3"));
		}
	}
}
