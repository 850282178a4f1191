/*
 * Compares the chart data a logged-in connection receives with the bars and ticks the FeedServer
 * Store holds for the same symbol. This covers daily and intraday candles, raw ticks, market depth
 * and the year data of underlyings. The helpers rebuild the expectation from the Store: Ticks
 * picks one tick type within a half-open time range, and AssertCandleOfTicks derives open, high,
 * low, close and volume from such a list. Prices are compared as float, so they only need to agree
 * to single precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeedServer;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class ChartTests
	{
		private static readonly DateTime Day1 = new DateTime(2026, 12, 2), Day2 = new DateTime(2026, 12, 3), Day3 = new DateTime(2026, 12, 4);
		private readonly ServerFixture _server;

		public ChartTests(ServerFixture server)
		{
			_server = server;
		}

		/// <summary>The stand-in's ticks of the type in [from, to).</summary>
		private static List<Tick> Ticks(int symbolNo, char type, DateTime from, DateTime to)
		{
			// The calls below pair 'T' with the default quote type, 'A' with Brief and 'B' with
			// Geld. The range includes from and excludes to, and the result is sorted by time.
			return Store.Find(symbolNo).TicksOf(type).Where(t => t.Time >= from && t.Time < to).OrderBy(t => t.Time).ToList();
		}

		private static void AssertCandle(Bar expected, CALNENOCandle candle)
		{
			Assert.Equal(expected.Date, candle.Time);
			Assert.Equal((float)expected.Open, (float)candle.Open);
			Assert.Equal((float)expected.High, (float)candle.High);
			Assert.Equal((float)expected.Low, (float)candle.Low);
			Assert.Equal((float)expected.Close, (float)candle.Close);
			Assert.Equal(expected.Volume, candle.Volume);
		}

		private static void AssertCandleOfTicks(List<Tick> ticks, CALNENOCandle candle)
		{
			Assert.NotEmpty(ticks);
			// Open is the first tick and close is the last, so this relies on the time order that
			// Ticks gives. High and low are the extremes, and volume is the sum.
			Assert.Equal((float)ticks[0].Price, (float)candle.Open);
			Assert.Equal((float)ticks.Max(t => t.Price), (float)candle.High);
			Assert.Equal((float)ticks.Min(t => t.Price), (float)candle.Low);
			Assert.Equal((float)ticks[ticks.Count - 1].Price, (float)candle.Close);
			Assert.Equal(ticks.Sum(t => t.Volume), candle.Volume);
		}

		private static void AssertTicks(List<Tick> expected, CALNENOQuoteTickList ticks)
		{
			Assert.Equal(expected.Count, ticks.Count);
			Assert.Equal(expected.Select(t => t.Time), ticks.Select(t => t.Time));
			Assert.Equal(expected.Select(t => (float)t.Price), ticks.Select(t => (float)t.Quote));
			Assert.Equal(expected.Select(t => t.Volume), ticks.Select(t => t.Volume));
		}

		[Fact]
		public void DailyCandlesFromAndBetweenDates()
		{
			CALNENOServerConnection connection = _server.Login();
			DateTime start = new DateTime(2026, 11, 2), end = new DateTime(2026, 11, 9);

			// Without an end date, the chart runs from start to the last daily bar, with start
			// included.
			CALNENOCandleList candles = connection.GetCandleChart(1, start);
			List<Bar> bars = Store.Find(1).Daily.Where(b => b.Date >= start).ToList();
			Assert.Equal(bars.Count, candles.Count);
			AssertCandle(bars[0], candles[0]);
			AssertCandle(bars[bars.Count - 1], candles[candles.Count - 1]);

			// Unknown symbol 999 yields no entry at all rather than an empty one, so the results
			// hold only 1 and 3, in request order. The end date itself is excluded here.
			CALNENOBulkResultList results = connection.GetCandleChart(new List<int> { 1, 3, 999 }, start, end);
			Assert.Equal(new[] { 1, 3 }, results.Select(r => r.SymbolNr));
			foreach (CALNENOBulkResult result in results)
			{
				bars = Store.Find(result.SymbolNr).Daily.Where(b => b.Date >= start && b.Date < end).ToList();
				Assert.Equal(bars.Count, result.ChartData.Count);
				for (int i = 0; i < bars.Count; i++)
					AssertCandle(bars[i], result.ChartData[i]);
			}
		}

		[Fact]
		public void FifteenMinuteCandlesAreAggregatedFromTheTicks()
		{
			CALNENOServerConnection connection = _server.Login();

			// Fifteen-minute candles from Day2 run through Day3, the last day with ticks. Each
			// candle's time is the start of its period, so its minute is a multiple of 15.
			CALNENOCandleList candles = connection.GetCandleChart(1, 15, Day2);
			Assert.Equal(Day2, candles[0].Time.Date);
			Assert.Equal(Day3, candles[candles.Count - 1].Time.Date);
			Assert.All(candles, c => Assert.Equal(0, c.Time.Minute % 15));
			// one candle with several trades: its period's ticks
			CALNENOCandle candle = candles.First(c => Ticks(1, 'T', c.Time, c.Time.AddMinutes(15)).Count > 1);
			AssertCandleOfTicks(Ticks(1, 'T', candle.Time, candle.Time.AddMinutes(15)), candle);

			// The Geld overload builds its candles from bid ticks instead of trades.
			CALNENOCandleList bidCandles = connection.GetCandleChart(1, 15, Day3, CALNENOQuoteTypes.Geld);
			Assert.Equal(Day3, bidCandles[0].Time.Date);
			AssertCandleOfTicks(Ticks(1, 'B', bidCandles[0].Time, bidCandles[0].Time.AddMinutes(15)), bidCandles[0]);
		}

		[Fact]
		public void LastBarsAndBulkOfTwoSymbols()
		{
			CALNENOServerConnection connection = _server.Login();

			// The third argument counts bars back from the end of the data. Four 30-minute candles
			// are asked for, and the last one is the final trading period of Day3, since no trade
			// follows its end.
			CALNENOCandleList candles = connection.GetCandleChart(3, 30, 4);
			Assert.Equal(4, candles.Count);
			CALNENOCandle last = candles[3];
			Assert.Equal(Day3, last.Time.Date);
			AssertCandleOfTicks(Ticks(3, 'T', last.Time, last.Time.AddMinutes(30)), last);
			Assert.Empty(Ticks(3, 'T', last.Time.AddMinutes(30), DateTime.MaxValue));

			var symbols = new CALNENOSymbolList { new CALNENOSymbol(1), new CALNENOSymbol(5) };
			// The results follow the order of the symbol list, and every 60-minute candle from
			// Day3 falls on Day3. Each symbol's first candle is checked against the trades of its
			// hour.
			CALNENOBulkResultList results = connection.GetCandleChart(symbols, 60, Day3);
			Assert.Equal(new[] { 1, 5 }, results.Select(r => r.SymbolNr));
			foreach (CALNENOBulkResult result in results)
			{
				Assert.All(result.ChartData, c => Assert.Equal(Day3, c.Time.Date));
				CALNENOCandle first = result.ChartData[0];
				AssertCandleOfTicks(Ticks(result.SymbolNr, 'T', first.Time, first.Time.AddHours(1)), first);
			}

			// one loader: an end-of-day bulk, then an intraday bulk
			CALNENOChartLoader loader = connection.GetChartLoader();
			Assert.True(loader.BeginEodChartLoadBulk(new List<CALNENOEoDChartBulkRequestInfo> { new CALNENOEoDChartBulkRequestInfo(1, 0, Day1) }));
			// Every end-of-day result is read before the intraday bulk begins on the same loader,
			// so the first result read after that is the intraday one for symbol 5.
			while (loader.GetEodChartDataBulk(out _, out _)) { }
			Assert.True(loader.BeginIntradayCandleChartLoadBulk(new List<CALNENOCandleChartBulkRequestInfo> { new CALNENOCandleChartBulkRequestInfo(5, 1, 60, Day3) }));
			Assert.True(loader.GetCandleChartDataBulk(out int symbolNo, out CALNENOCandleList bulkCandles));
			Assert.Equal(5, symbolNo);
			Assert.Equal(Day3, bulkCandles[0].Time.Date);
		}

		[Fact]
		public void TicksDayByDay()
		{
			CALNENOServerConnection connection = _server.Login();

			// The overload with two dates includes its end day, so ticks from Day1 through Day2
			// match Ticks with an exclusive bound of Day3.
			AssertTicks(Ticks(1, 'T', Day1, Day3), connection.GetIntradayChart(1, Day1, Day2));
			AssertTicks(Ticks(1, 'B', Day1, Day3), connection.GetIntradayChart(1, Day1, Day2, CALNENOQuoteTypes.Geld));

			// The overload with out parameters gives trades, asks and bids for a count of days. A
			// count of 2 from Day2 covers Day2 and Day3, so the expected range ends one day after
			// Day3.
			Assert.True(connection.GetIntradayChart(1, Day2, out var trades, out var asks, out var bids, 2));
			AssertTicks(Ticks(1, 'T', Day2, Day3.AddDays(1)), trades);
			AssertTicks(Ticks(1, 'A', Day2, Day3.AddDays(1)), asks);
			AssertTicks(Ticks(1, 'B', Day2, Day3.AddDays(1)), bids);

			// more days than a byte holds: as many as it holds, from the start date on
			DateTime longAgo = Day2.AddDays(-300);
			Assert.True(connection.GetIntradayChart(1, longAgo, out trades, out asks, out bids));
			// The expected ticks reach the end of the data, so the days served from longAgo
			// include the newest tick.
			AssertTicks(Ticks(1, 'T', longAgo, DateTime.MaxValue), trades);

			// The dates are served in the order given, not sorted: Day3's ticks come before
			// Day1's, and each date covers one day.
			Assert.True(connection.GetIntradayChart(2, new[] { Day3, Day1 }, out trades, out asks, out bids));
			AssertTicks(Ticks(2, 'T', Day3, Day3.AddDays(1)).Concat(Ticks(2, 'T', Day1, Day2)).ToList(), trades);
			AssertTicks(Ticks(2, 'A', Day3, Day3.AddDays(1)).Concat(Ticks(2, 'A', Day1, Day2)).ToList(), asks);
		}

		[Fact]
		public void TicksInBulkOverThirtyDays()
		{
			CALNENOServerConnection connection = _server.Login();
			DateTime start = new DateTime(2026, 11, 3), end = Day3;

			// Both calls include their end day, Day3 for trades and Day2 for asks. Ticks expresses
			// this with an exclusive bound one day later.
			AssertTicks(Ticks(4, 'T', start, end.AddDays(1)), connection.GetIntradayChart(4, start, end));
			AssertTicks(Ticks(4, 'A', start, end), connection.GetIntradayChart(4, start, Day2, CALNENOQuoteTypes.Brief));
		}

		[Fact]
		public void MarketDepthOfAKnownAndAnUnknownSymbol()
		{
			CALNENOServerConnection connection = _server.Login();

			// Depth level 0 on each side holds the last ask tick or bid tick. Only the time of day
			// of the last trade is compared, not its date.
			CALNENOMarketDepth depth = connection.GetMarketDepth(1);
			Assert.Equal(1, depth.SymbolNo);
			Tick trade = Store.Find(1).TicksOf('T').Last(), ask = Store.Find(1).TicksOf('A').Last(), bid = Store.Find(1).TicksOf('B').Last();
			Assert.Equal((float)trade.Price, (float)depth.LastTrade.Quote);
			Assert.Equal(trade.Time.TimeOfDay, depth.LastTrade.Time.TimeOfDay);
			Assert.Equal((float)ask.Price, (float)depth.Ask[0].Quote);
			Assert.Equal(ask.Volume, depth.Ask[0].Volume);
			Assert.Equal((float)bid.Price, (float)depth.Bid[0].Quote);
			// Levels with quote 0 are empty and are filtered out. The remaining asks rise and the
			// remaining bids fall, moving away from the best price.
			var asks = depth.Ask.Where(t => t.Quote > 0).Select(t => t.Quote).ToList();
			var bids = depth.Bid.Where(t => t.Quote > 0).Select(t => t.Quote).ToList();
			Assert.True(asks.Count > 1 && bids.Count > 1);
			Assert.Equal(asks.OrderBy(p => p), asks);
			Assert.Equal(bids.OrderByDescending(p => p), bids);

			// An unknown symbol yields null, not an empty depth.
			Assert.Null(connection.GetMarketDepth(999));
		}

		[Fact]
		public void YearDataOfOneAndOfTwoUnderlyings()
		{
			CALNENOServerConnection connection = _server.Login();
			List<Bar> sap = Store.Find(1).Daily;
			Bar lastRate = Store.Find(5).Daily.Last();

			var info = new CALNENOUnderlyingAssetChartInfo();
			// For this underlying, info is filled by ref with daily candles going back one year
			// from its last bar, strictly after the same date a year earlier, and a currency value
			// of 1.
			Assert.True(connection.GetDerivateUnderlyingAssetChartInfo("716460", ref info));
			Assert.Equal(1f, info.CurrencyValue);
			Assert.Equal(sap.Count(b => b.Date > sap.Last().Date.AddYears(-1)), info.CandleChartData.Count);
			AssertCandle(sap.Last(), info.CandleChartData.Last());

			var infos = new List<CALNENOUnderlyingAssetChartInfo>();
			// Unknown WPKs are left out of the list. The second underlying's currency value is the
			// reciprocal of symbol 5's last close, so a close of 1.25 would give 0.8.
			Assert.True(connection.GetDerivateUnderlyingAssetChartInfo(new List<string> { "716460", "NOSUCH", "965275" }, ref infos));
			Assert.Equal(new[] { "716460", "965275" }, infos.Select(i => i.UnderlyingWPK));
			Assert.Equal(1f / (float)lastRate.Close, infos[1].CurrencyValue);
			AssertCandle(lastRate, infos[1].CandleChartData.Last());
		}
	}
}
