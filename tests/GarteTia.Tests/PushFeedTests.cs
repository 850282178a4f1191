/*
 * Exercises the push feed of a logged-in connection: connecting, the status messages and first
 * ping, subscribing and unsubscribing symbols, applying quote messages to a symbol list, and
 * disconnecting. It also reads blocks from a raw socket. Next polls the queue length every 10 ms
 * before taking a message, so it never waits past its time. Quotes copies each quote into a Quote
 * record because every message goes back through ReturnFeedMessage. ConnectedFeed drops messages
 * until the first ping, so later tests start after the connection statuses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarteTia;
using Xunit;

namespace GarteTia.Tests
{
	[Collection("Server")]
	public class PushFeedTests
	{
		private readonly ServerFixture _server;

		public PushFeedTests(ServerFixture server)
		{
			_server = server;
		}

		/// <summary>A quote as it was received (the message itself goes back to the feed for reuse).</summary>
		private record Quote(int SymbolNo, CALNENOQuoteTypes Type, DateTime Time, double Price);

		/// <summary>The next message, or null when none comes within the time.</summary>
		private static CALNENOPushFeedMessage Next(CALNENOPushFeed feed, TimeSpan within)
		{
			var watch = Stopwatch.StartNew();
			while (feed.GetMessageQueueLen() == 0)
			{
				if (watch.Elapsed > within)
					return null;
				Thread.Sleep(10);
			}
			return feed.GetNextPushFeedMessage();
		}

		/// <summary>The quotes that come within the time; each message is handed to the action and returned to the feed.</summary>
		private static List<Quote> Quotes(CALNENOPushFeed feed, TimeSpan within, Action<CALNENOQuoteTickMessage> action = null)
		{
			var quotes = new List<Quote>();
			var watch = Stopwatch.StartNew();
			// Each wait gets only the time still left, within minus elapsed, and the loop also
			// stops once elapsed passes within. This keeps a steady stream from running it longer.
			for (var m = Next(feed, within); m != null && watch.Elapsed < within; m = Next(feed, within - watch.Elapsed))
			{
				if (m is CALNENOQuoteTickMessage q)
				{
					quotes.Add(new Quote(q.SymbolNo, q.QuoteType, q.QuoteTick.Time, q.QuoteTick.Quote));
					action?.Invoke(q);
				}
				// Every message goes back to the feed, whether it is a quote or not.
				feed.ReturnFeedMessage(m);
			}
			return quotes;
		}

		/// <summary>The connection's feed, connected: its first ping has come.</summary>
		private static CALNENOPushFeed ConnectedFeed(CALNENOServerConnection connection)
		{
			CALNENOPushFeed feed = connection.GetPushFeed();
			feed.ConnectFeed();
			CALNENOPushFeedMessage m;
			// Messages before the ping are returned and dropped. If nothing comes within 15
			// seconds, m is null and the assert fails.
			while ((m = Next(feed, TimeSpan.FromSeconds(15))) != null && !(m is CALNENOPingMessage))
				feed.ReturnFeedMessage(m);
			Assert.NotNull(m);
			return feed;
		}

		[Fact]
		public void ConnectGivesConnectingOnlineAndAPing()
		{
			CALNENOServerConnection connection = _server.Login();
			CALNENOPushFeed feed = connection.GetPushFeed();
			feed.ConnectFeed();
			var messages = new List<CALNENOPushFeedMessage>();
			for (var m = Next(feed, TimeSpan.FromSeconds(15)); m != null; m = Next(feed, TimeSpan.FromSeconds(15)))
			{
				messages.Add(m);
				if (m is CALNENOPingMessage)
					break;
			}
			var statuses = messages.OfType<CALNENOPushFeedConnectionMessage>().Select(m => m.Status).ToList();
			// Exactly two statuses come before the ping, Connecting and then Online.
			Assert.Equal(new[] { CALNENOPushFeedOnlineStatusTypes.Connecting, CALNENOPushFeedOnlineStatusTypes.Online }, statuses);
			CALNENOPingMessage ping = messages.OfType<CALNENOPingMessage>().Single();
			Assert.Equal(DateTime.Today, ping.ServerDate);
			Assert.Equal(CALNENOPushFeedOnlineStatusTypes.Online, connection.OnlineStatus);
			Assert.True(feed.Connected);
			connection.Logout();
		}

		[Fact]
		public void SubscribedSymbolsOnlyGetQuotesUntilUnsubscribed()
		{
			CALNENOServerConnection connection = _server.Login();
			CALNENOPushFeed feed = ConnectedFeed(connection);
			DateTime start = DateTime.Now.AddSeconds(-1);
			Assert.True(feed.SubscribeSymbol(new List<int> { 1, 3 }));
			// Subscribing an unknown symbol returns false, while the list call succeeds for two
			// known symbols.
			Assert.False(feed.SubscribeSymbol(999));
			List<Quote> quotes = Quotes(feed, TimeSpan.FromSeconds(1.5));
			Assert.Equal(new[] { 1, 3 }, quotes.Select(q => q.SymbolNo).Distinct().OrderBy(s => s));
			Assert.Contains(quotes, q => q.Type == CALNENOQuoteTypes.Bezahlt);
			Assert.Contains(quotes, q => q.Type == CALNENOQuoteTypes.Brief);
			Assert.Contains(quotes, q => q.Type == CALNENOQuoteTypes.Geld);
			foreach (var symbol in quotes.GroupBy(q => q.SymbolNo))
			{
				List<DateTime> times = symbol.Select(q => q.Time).ToList();
				Assert.Equal(times.OrderBy(t => t), times);
				// start lies one second before subscribing, so the quote times must be current
				// times rather than the times of the stored ticks.
				Assert.InRange(times.First(), start, DateTime.Now.AddSeconds(1));
				Assert.InRange(times.Last(), start, DateTime.Now.AddSeconds(1));
			}

			// quotes already under way may still come for symbol 1, then only symbol 3 for several rounds
			Assert.True(feed.UnsubscribeSymbol(1));
			quotes = Quotes(feed, TimeSpan.FromSeconds(1.5));
			// At least three quotes must follow the last one for symbol 1. If none came for symbol
			// 1, FindLastIndex gives -1 and every quote counts, so Count minus 1 plus 1 equals
			// Count.
			Assert.True(quotes.Count - 1 - quotes.FindLastIndex(q => q.SymbolNo == 1) >= 3);
			Assert.All(quotes, q => Assert.Contains(q.SymbolNo, new[] { 1, 3 }));

			Assert.True(feed.UnsubscribeAllSymbols());
			Quotes(feed, TimeSpan.FromSeconds(0.75)); // quotes already under way
			// After 0.75 seconds of draining, a full second has to pass with no quote at all.
			Assert.Empty(Quotes(feed, TimeSpan.FromSeconds(1)));
			connection.Logout();
		}

		[Fact]
		public void QuotesUpdateASymbolList()
		{
			CALNENOServerConnection connection = _server.Login();
			CALNENOSymbolList list = connection.GetSymbols(new List<int> { 1, 3 });
			Assert.Equal(new[] { 1, 3 }, list.Select(s => s.SymbolNo));
			CALNENOPushFeed feed = ConnectedFeed(connection);
			Assert.True(feed.SubscribeSymbol(3));
			var trends = new List<(double Before, double After, CALNENOSymbol.QuoteTrend Trend)>();
			List<Quote> quotes = Quotes(feed, TimeSpan.FromSeconds(1.5), q =>
			{
				// list[1] is symbol 3. HandleCALNENOQuoteTickMessage returns the indexes of the
				// entries it updated, which is only 1 here.
				double before = list[1].LastTrade.Quote;
				Assert.Equal(new List<int> { 1 }, list.HandleCALNENOQuoteTickMessage(q));
				if (q.QuoteType == CALNENOQuoteTypes.Bezahlt)
					trends.Add((before, list[1].LastTrade.Quote, list[1].TradeTrend));
			});
			// Once the stream ends, the list holds the last price of each quote type.
			Assert.Equal(quotes.Last(q => q.Type == CALNENOQuoteTypes.Bezahlt).Price, list[1].LastTrade.Quote);
			Assert.Equal(quotes.Last(q => q.Type == CALNENOQuoteTypes.Brief).Price, list[1].LastAsk.Quote);
			Assert.Equal(quotes.Last(q => q.Type == CALNENOQuoteTypes.Geld).Price, list[1].LastBid.Quote);
			// The trend compares the new last trade with the one before it: higher gives Up, lower
			// gives Down, and the same price gives Equal.
			Assert.All(trends, t => Assert.Equal(t.After > t.Before ? CALNENOSymbol.QuoteTrend.Up : t.After < t.Before ? CALNENOSymbol.QuoteTrend.Down : CALNENOSymbol.QuoteTrend.Equal, t.Trend));
			connection.Logout();
		}

		[Fact]
		public void ABlockIsReadWholeAcrossSegmentsAndNotWhenTheConnectionDropsWithinIt()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				// A local listener on a free port serves the CALNENOPushRequest, so the test can
				// send raw bytes.
				var request = new CALNENOPushRequest((IPEndPoint)listener.LocalEndpoint);
				Assert.True(request.ConnectToServer());
				using (Socket server = listener.AcceptSocket())
				{
					CALNENOPushBlockType blockType = CALNENOPushBlockType.Ping;
					// After the type byte, the bytes 0, 0, 4 announce four data bytes, but only
					// two arrive in this segment. ReadBlock waits for the rest, and DataIn then
					// reads 0, 1, 2, 3 with the most significant byte first as 0x010203.
					server.Send(new byte[] { (byte)CALNENOPushBlockType.Ask, 0, 0, 4, 0, 1 });
					Thread.Sleep(100);
					server.Send(new byte[] { 2, 3 });
					Assert.True(request.ReadBlock(ref blockType));
					Assert.Equal(CALNENOPushBlockType.Ask, blockType);
					Assert.Equal(0x010203, request.DataIn.ReadInt32());

					// This block announces 20 data bytes, but only 3 arrive before the sender
					// shuts down, so ReadBlock returns false.
					server.Send(new byte[] { (byte)CALNENOPushBlockType.Last, 0, 0, 20, 1, 2, 3 });
					server.Shutdown(SocketShutdown.Send);
					Assert.False(request.ReadBlock(ref blockType));
				}
				request.CloseRequest();
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void DisconnectEndsTheFeed()
		{
			CALNENOServerConnection connection = _server.Login();
			CALNENOPushFeed feed = ConnectedFeed(connection);
			feed.SubscribeSymbol(1);
			Assert.NotEmpty(Quotes(feed, TimeSpan.FromSeconds(1.5)));

			Assert.True(feed.DisconnectFeed());
			var watch = Stopwatch.StartNew();
			// After DisconnectFeed, GetNextPushFeedMessage returns null within a second instead of
			// waiting.
			Assert.Null(feed.GetNextPushFeedMessage());
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(1));
			Assert.Equal(CALNENOPushFeedOnlineStatusTypes.Offline, connection.OnlineStatus);
			// the feed thread ends and the session's keep-alive takes over (it runs while no feed is connected)
			while (feed.Connected && watch.Elapsed < TimeSpan.FromSeconds(5))
				Thread.Sleep(10);
			Assert.False(feed.Connected);
			Assert.Equal(CALNENOPushFeedOnlineStatusTypes.Offline, connection.OnlineStatus);
			connection.Logout();
		}
	}
}
