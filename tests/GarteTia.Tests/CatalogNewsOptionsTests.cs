/*
 * Checks, against the server shared through the Server collection, that a logged-in connection
 * reads the catalog tree and the symbols of one catalog item, news headlines filtered by time or
 * by id, a whole news body, and an options matrix. Each test logs in its own connection through
 * the fixture and compares what comes back with values fixed in the server's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class CatalogNewsOptionsTests
	{
		private readonly ServerFixture _server;

		public CatalogNewsOptionsTests(ServerFixture server)
		{
			_server = server;
		}

		[Fact]
		public void CatalogStructureAndContent()
		{
			CALNENOServerConnection connection = _server.Login();
			var entries = new List<CALNENOCatalogEntry>();
			var folders = new Dictionary<long, CALNENOCatalogFolder>();
			var items = new Dictionary<long, CALNENOCatalogItem>();

			// GetCatalogStructure fills all three collections passed by ref: a flat list of
			// entries, each with its id, type and parent id, plus folders and items keyed by id.
			// Here item 101 sits under folder 2.
			Assert.True(connection.GetCatalogStructure(ref entries, ref folders, ref items));
			Assert.Equal("Deutschland", folders[2].Name);
			Assert.Equal("DAX-Werte", items[101].Name);
			CALNENOCatalogEntry dax = entries.Single(e => e.Id == 101);
			Assert.Equal(CALNENOCatalogTreeEntryTypes.Item, dax.EntryType);
			Assert.Equal(2, dax.ParentId);
			Assert.Equal(CALNENOCatalogTreeEntryTypes.Folder, entries.Single(e => e.Id == 2).EntryType);

			// The array comparison depends on order, so the content has to keep the server's
			// symbol order.
			CALNENOSymbolList content = connection.GetCatalogContent(101);
			Assert.Equal(new[] { "SAP.ETR", "SAP.FFM", "BAS.ETR" }, content.Select(s => s.SymbolString));
		}

		[Fact]
		public void HeadlinesSinceTimeAndSinceIdLeaveOutOtherSubscriptions()
		{
			CALNENOServerConnection connection = _server.Login();

			List<CALNENONews> all = connection.GetHeadlines(new DateTime(2026, 12, 1));
			// The time passed is a lower bound, and news that belongs to none of the user's
			// subscriptions is left out even when its time fits.
			Assert.Equal(new long[] { 1001, 1003, 1004, 1005 }, all.Select(n => n.Id));  // 1002 is Regionalpresse only
			CALNENONews dax = all.Single(n => n.Id == 1003);
			Assert.Equal(new DateTime(2026, 12, 3, 9, 15, 0), dax.Time);
			Assert.Equal("DAX eröffnet fester, Chemiewerte gefragt", dax.Headline);
			Assert.Equal(new[] { "DAX.ETR" }, dax.Symbols);
			Assert.Equal(new long[] { 5, 8 }, dax.Subscriptions);

			// Both overloads exclude their bound. Starting from the time of news 1003 gives only
			// later news, and starting from id 1004 gives only higher ids.
			Assert.Equal(new long[] { 1004, 1005 }, connection.GetHeadlines(dax.Time).Select(n => n.Id));
			Assert.Equal(new long[] { 1005 }, connection.GetHeadlines(1004L).Select(n => n.Id));
		}

		[Fact]
		public void NewsBodyLongerThanOneBlockIsReadWhole()
		{
			CALNENOServerConnection connection = _server.Login();

			string body = connection.GetNewsBody(1003);
			// The name of the test ties the length above 200 to a body that takes more than one
			// block. The start and end checks show that neither the first part nor the last part
			// was dropped.
			Assert.True(body.Length > 200);
			Assert.StartsWith("Der deutsche Leitindex", body);
			Assert.EndsWith("Konjunkturdaten aus den USA.", body);
		}

		[Fact]
		public void OptionsMatrixPairsCallAndPutSortedByDateAndStrike()
		{
			CALNENOServerConnection connection = _server.Login();

			CALNENOOptionsMatrix matrix = connection.GetOptionsMatrix(1);
			CALNENOOptionsMatrixEntry entry = Assert.Single(matrix.Matrix);
			Assert.True(entry.Used);
			Assert.Equal("Eurex (SAP)", entry.TabLBL);
			List<CALNENOOptionsMatrixElement> elements = entry.OptionsMatrixElements;
			Assert.Equal(15, elements.Count);  // 3 months, 5 strikes
			// The list has to be in order already: termination date first, then strike.
			Assert.Equal(elements.OrderBy(e => e.TerminationDate).ThenBy(e => e.StrikePrice), elements);
			DateTime next = DateTime.Today.AddMonths(1);
			// This expectation is derived from today. A run on the 20th of any month expects the
			// 1st of the following month, and AddMonths also carries a December run into January
			// of the next year.
			Assert.Equal(new DateTime(next.Year, next.Month, 1), elements[0].TerminationDate);
			foreach (CALNENOOptionsMatrixElement element in elements)
			{
				Assert.Equal(CALNENOWarrtentType.Call, element.CallOption.WarrentType);
				Assert.Equal(CALNENOWarrtentType.Put, element.PutOption.WarrentType);
				// Each element pairs a call with a put at its strike, and the put's subscription
				// price equals that strike.
				Assert.Equal(element.StrikePrice, element.PutOption.SubscriptionPrice);
			}
		}
	}
}
