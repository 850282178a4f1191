/*
 * Checks symbol search, batch search, lookup of symbols by number and price updates against the
 * shared server, comparing prices with the FeedServer Store. Symbols reduces a list to its symbol
 * strings in order, so each result is compared together with its order.
 */
using System.Collections.Generic;
using System.Linq;
using FeedServer;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class SymbolTests
	{
		private readonly ServerFixture _server;

		public SymbolTests(ServerFixture server)
		{
			_server = server;
		}

		private static string[] Symbols(CALNENOSymbolList list)
		{
			return list.Select(s => s.SymbolString).ToArray();
		}

		[Fact]
		public void SearchMatchesByTypeAndFiltersAndFindsNothingAsAnEmptyList()
		{
			CALNENOServerConnection connection = _server.Login();
			// The search text is lower case yet matches upper-case symbols.
			Assert.Equal(new[] { "SAP.ETR", "SAP.FFM" }, Symbols(connection.Search(CALNENOSearchTypes.Symbol, "sap")));
			Assert.Equal(new[] { "SAP.FFM" }, Symbols(connection.Search(CALNENOSearchTypes.Symbol_ISIN_Name, "DE0007164600", 1, 4)));
			// WPKMultiSearch takes several codes, each ended by " ;", and returns the matches for
			// all of them in one list.
			Assert.Equal(new[] { "SAP.ETR", "SAP.FFM", "BAS.ETR" }, Symbols(connection.Search(CALNENOSearchTypes.WPKMultiSearch, "716460 ;BASF11 ;")));
			Assert.Equal(new[] { "SAP.FFM" }, Symbols(connection.Search(CALNENOSearchTypes.Symbol_Equal, "SAP.FFM")));
			// Symbol_Equal needs the whole symbol string, and a search with no match gives an
			// empty list rather than null.
			Assert.Empty(connection.Search(CALNENOSearchTypes.Symbol_Equal, "SAP"));
			Assert.Empty(connection.Search(CALNENOSearchTypes.Name, "BASF", 6));
		}

		[Fact]
		public void BatchSearchAnswersEachSearch()
		{
			CALNENOServerConnection connection = _server.Login();
			var searches = new List<CALNENOBatchSearchRequestInfo>
			{
				new CALNENOBatchSearchRequestInfo { searchTyp = CALNENOSearchTypes.Name, searchText = "basf" },
				new CALNENOBatchSearchRequestInfo { searchTyp = CALNENOSearchTypes.ISIN, searchText = "EU0009652759", exchangeID = 30 },
			};
			// Search fills each entry's own searchResult.
			Assert.True(connection.Search(ref searches));
			Assert.Equal(new[] { "BAS.ETR" }, Symbols(searches[0].searchResult));
			Assert.Equal(new[] { "EURUSD.FX" }, Symbols(searches[1].searchResult));
		}

		[Fact]
		public void SymbolsAndPriceUpdatesByNumberCarryThePricesOfTheData()
		{
			CALNENOServerConnection connection = _server.Login();
			// Unknown number 99 is dropped, and the rest keep request order, 5 before 1.
			CALNENOSymbolList symbols = connection.GetSymbols(new List<int> { 5, 1, 99 });
			Assert.Equal(new[] { 5, 1 }, symbols.Select(s => s.SymbolNo));
			Assert.Equal("BASF SE", connection.GetSymbol(3).Name);
			List<CALNENOSymbolPriceUpdate> updates = connection.GetPriceUpdates(new List<int> { 1, 5 });
			Assert.Equal(new[] { 1, 5 }, updates.Select(u => u.SymbolNo));

			foreach (int symbolNo in new[] { 1, 5 })
			{
				Instrument data = Store.Find(symbolNo);
				Tick trade = data.Ticks.Last(t => t.Type == 'T'), ask = data.Ticks.Last(t => t.Type == 'A'), bid = data.Ticks.Last(t => t.Type == 'B');
				// The day's trades are the trades on the date of the last trade. Volume, open,
				// high, low and trade count are derived from them.
				List<Tick> dayTrades = data.Ticks.Where(t => t.Type == 'T' && t.Time.Date == trade.Time.Date).ToList();
				CALNENOSymbol symbol = symbols.Single(s => s.SymbolNo == symbolNo);
				CALNENOSymbolPriceUpdate update = updates.Single(u => u.SymbolNo == symbolNo);

				Assert.Equal(data.Symbol, symbol.SymbolString);
				// PrevClose is the close of the last daily bar before that day, compared to four
				// decimal places.
				Assert.Equal(data.Daily.Last(b => b.Date < trade.Time.Date).Close, symbol.PrevClose, 4);
				// The symbol and its price update must carry the same values, so one loop over the
				// two tuples checks both.
				foreach (var (last, lastAsk, lastBid, volume, open, high, low, trades) in new[]
				{
					(symbol.LastTrade, symbol.LastAsk, symbol.LastBid, symbol.DayVolume, symbol.DayOpen, symbol.DayHigh, symbol.DayLow, symbol.Trades),
					(update.Trade, update.Ask, update.Bid, update.DayVolume, update.DayOpen, update.DayHigh, update.DayLow, update.Trades),
				})
				{
					Assert.Equal(trade.Price, last.Quote, 4);
					Assert.Equal(trade.Volume, last.Volume);
					Assert.Equal(trade.Time, last.Time);
					Assert.Equal(ask.Price, lastAsk.Quote, 4);
					Assert.Equal(bid.Price, lastBid.Quote, 4);
					Assert.Equal(bid.Time, lastBid.Time);
					Assert.Equal((ulong)dayTrades.Sum(t => t.Volume), volume);
					Assert.Equal(dayTrades[0].Price, open, 4);
					Assert.Equal(dayTrades.Max(t => t.Price), high, 4);
					Assert.Equal(dayTrades.Min(t => t.Price), low, 4);
					Assert.Equal(dayTrades.Count, trades);
				}
			}
		}
	}
}
