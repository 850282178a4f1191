// Stand-in for the CALNENO feed server: the live push feed. Subscriptions arrive as User commands and are kept
// per session; the push connection of a session gets pings and, for the subscribed symbols only, trade, ask and
// bid ticks taken in turn from each instrument's tick data, sent as a market sends them: at the time they go out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace FeedServer
{
	public static class PushCommands
	{
		// User commands (CALNENOUserRequestCommands)
		public const byte SubscribeSymbol = 3, SubscribeSymbolList = 7, UnsubscribeSymbols = 122, UnsubscribeAllSymbols = 123;
		// Push block types (CALNENOPushBlockType)
		public const byte Last = 0, Ask = 1, Bid = 2, Ping = 10;
		public const int PingIntervalSeconds = 15, PaceMilliseconds = 250, NodeNo = 1;

		public static bool IsSubscription(byte command)
		{
			return command == SubscribeSymbol || command == SubscribeSymbolList || command == UnsubscribeSymbols || command == UnsubscribeAllSymbols;
		}

		/// <summary>Changes the session's subscriptions and answers a raw Int32: 0 = done, -1 = a symbol is unknown.</summary>
		public static void ServeSubscription(Connection c)
		{
			HashSet<int> subscriptions = c.Session.Subscriptions;
			bool ok = true;
			switch (c.Command)
			{
				case SubscribeSymbol:
				case SubscribeSymbolList:
					// SubscribeSymbol sends one block with the number, the list a row of blocks and then the empty block
					List<int> symbols = c.Command == SubscribeSymbol ? new List<int> { c.ReadBlock().ReadInt32() } : c.ReadList(r => r.ReadInt32());
					lock (subscriptions)
						foreach (int symbolNo in symbols)
						{
							if (Store.Find(symbolNo) != null)
								subscriptions.Add(symbolNo);
							else
								ok = false;
						}
					break;
				case UnsubscribeSymbols:
					List<int> removed = c.ReadList(r => r.ReadInt32());
					lock (subscriptions)
						subscriptions.ExceptWith(removed);
					break;
				case UnsubscribeAllSymbols:
					lock (subscriptions)
						subscriptions.Clear();
					break;
			}
			c.SendRawInt32(ok ? 0 : -1);
		}

		/// <summary>Serves the push connection of a session until the client goes away or the session ends.</summary>
		public static void ServeFeed(Connection c)
		{
			Session session = c.Session;
			c.Socket.ReceiveTimeout = 2 * PingIntervalSeconds * 1000;
			var next = new Dictionary<int, int>(); // symbol no -> index of its next tick
			DateTime serverDate = DateTime.MinValue, nextPing = DateTime.MinValue;
			while (true)
			{
				if (c.Socket.Poll(0, SelectMode.SelectRead) && c.Socket.Available == 0)
					return; // the client closed the connection
				lock (Store.Sessions)
					if (!Store.Sessions.ContainsKey(session.Id))
						return; // the session ended
				if (DateTime.Now >= nextPing)
				{
					serverDate = DateTime.Today;
					SendPing(c, serverDate);
					nextPing = DateTime.Now.AddSeconds(PingIntervalSeconds);
				}

				List<int> subscribed;
				lock (session.Subscriptions)
					subscribed = session.Subscriptions.OrderBy(s => s).ToList();
				int seconds = (int)(DateTime.Now - serverDate).TotalSeconds;
				var records = new Dictionary<byte, List<(int SymbolNo, Tick Tick)>> { [Last] = new(), [Ask] = new(), [Bid] = new() };
				foreach (int symbolNo in subscribed)
				{
					Instrument ins = Store.Find(symbolNo);
					if (ins.Ticks.Count == 0)
						continue;
					int i = next.TryGetValue(symbolNo, out int n) ? n : 0;
					Tick tick = ins.Ticks[i];
					next[symbolNo] = (i + 1) % ins.Ticks.Count;
					records[tick.Type == 'T' ? Last : tick.Type == 'A' ? Ask : Bid].Add((symbolNo, tick));
				}
				foreach (var block in records.Where(b => b.Value.Count > 0))
				{
					var w = new BlockWriter();
					int time = 0;
					foreach (var (symbolNo, tick) in block.Value)
					{
						// the first record counts from the server date's midnight, each next one from the record before
						w.WriteInt64(symbolNo).WriteInt32Signed(seconds - time);
						time = seconds;
						WriteQuote(w, tick.Price, tick.Volume);
					}
					SendBlock(c, block.Key, w.Length, w);
				}
				Thread.Sleep(PaceMilliseconds);
			}
		}

		/// <summary>The price as a float whose top bit set means that no volume follows, else the Int64 volume.</summary>
		private static void WriteQuote(BlockWriter w, double price, long volume)
		{
			int bits = BitConverter.SingleToInt32Bits((float)price) & 0x7FFFFFFF;
			w.WriteInt32(volume > 0 ? bits : bits | unchecked((int)0x80000000));
			if (volume > 0)
				w.WriteInt64(volume);
		}

		/// <summary>The ping: its length field is the interval; the LP server date and the node number follow. The client answers one byte.</summary>
		private static void SendPing(Connection c, DateTime serverDate)
		{
			SendBlock(c, Ping, PingIntervalSeconds, new BlockWriter().WriteInt32(Wire.LPDate(serverDate)).WriteInt32(NodeNo));
			c.ReadExactly(1);
		}

		/// <summary>One push block: the type byte, a 3-byte big-endian length field, then the data.</summary>
		private static void SendBlock(Connection c, byte type, int length, BlockWriter data)
		{
			var all = new BlockWriter().Write(type).Write((byte)(length >> 16)).Write((byte)(length >> 8)).Write((byte)length);
			c.Socket.Send(all.WriteBytes(data.ToArray()).ToArray());
		}
	}
}
