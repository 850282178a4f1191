// Stand-in for the CALNENO feed server: the commands of request Chart (candle charts, tick charts, market depth,
// year data of underlyings), computed from the instruments' daily bars and ticks as CALNENOChartRequest reads them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeedServer
{
	public static class ChartCommands
	{
		// CALNENOChartRequestCommands
		public const byte LoadIntradayTickChart = 3, LoadEoDChartBulk = 4, LoadOSBasisChartDaten = 5, LoadEoDChart = 6,
			LoadMarketDepth = 8, LoadPeriodenChartDelta = 22, LoadPeriodenChart = 24, LoadPeriodenChartEnableWeekend = 27,
			LoadPeriodenChartDeltaEnableWeekend = 28, LoadIntradayChartBulk = 46, LoadIntradayChartBulkEnableWeekend = 47,
			LoadIntradayTickChartQuoteType = 48, LoadIntradayChartBulkQuoteType = 49, LoadPeriodenChartBulk = 57,
			LoadOSBasisChartDatenBulk = 88;

		/// <summary>Levels of the market depth: the latest quote of each price of the last day, best first.</summary>
		private const int DepthLevels = 5;

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case LoadEoDChart: ServeEoDChart(c); break;
				case LoadEoDChartBulk: ServeEoDChartBulk(c); break;
				case LoadPeriodenChartDelta:
				case LoadPeriodenChartDeltaEnableWeekend: ServePeriodenChartDelta(c); break;
				case LoadPeriodenChart:
				case LoadPeriodenChartEnableWeekend: ServePeriodenChart(c); break;
				case LoadPeriodenChartBulk: ServePeriodenChartBulk(c); break;
				case LoadIntradayTickChart:
				case LoadIntradayTickChartQuoteType: ServeTickChartDays(c); break;
				case LoadIntradayChartBulk:
				case LoadIntradayChartBulkEnableWeekend:
				case LoadIntradayChartBulkQuoteType: ServeTickChartBulk(c); break;
				case LoadMarketDepth: ServeMarketDepth(c); break;
				case LoadOSBasisChartDaten: ServeOSBasisJahresDaten(c); break;
				case LoadOSBasisChartDatenBulk: ServeOSBasisJahresDatenBulk(c); break;
			}
		}

		// --- daily candles -------------------------------------------------------------------------------------

		/// <summary>Symbol no, LP start date, 0: a head block (the reader skips it), the daily candles, the empty block.</summary>
		private static void ServeEoDChart(Connection c)
		{
			BlockReader r = c.ReadBlock();
			int symbolNo = r.ReadInt32();
			List<Bar> bars = DailyFrom(Store.Find(symbolNo), Date(r.ReadInt32()));
			SendDailyCandles(c, symbolNo, bars);
		}

		/// <summary>A block with the count, then records of symbol no, LP start date and four zeros. The answer: the number
		/// of symbols answered; per symbol a block (symbol no, first and last date, count, 1) and its daily candles as for
		/// LoadEoDChart; then the empty block. Symbols without candles are left out.</summary>
		private static void ServeEoDChartBulk(Connection c)
		{
			var requests = ReadRecords(c, r =>
			{
				var request = (SymbolNo: r.ReadInt32(), Start: Date(r.ReadInt32()));
				for (int i = 0; i < 4; i++)
					r.ReadInt32();
				return request;
			});
			var answers = requests.Select(q => (q.SymbolNo, Bars: DailyFrom(Store.Find(q.SymbolNo), q.Start)))
				.Where(a => a.Bars.Count > 0).ToList();
			c.Send(new BlockWriter().WriteInt32(answers.Count));
			if (answers.Count == 0)
				return;
			foreach (var a in answers)
			{
				c.Send(new BlockWriter().WriteInt32(a.SymbolNo).WriteInt32(Wire.LPDate(a.Bars[0].Date))
					.WriteInt32(Wire.LPDate(a.Bars[a.Bars.Count - 1].Date)).WriteInt32(a.Bars.Count).WriteInt32(1));
				SendDailyCandles(c, a.SymbolNo, a.Bars);
			}
			c.SendEmpty();
		}

		private static List<Bar> DailyFrom(Instrument ins, DateTime start)
		{
			return ins == null ? new List<Bar>() : ins.Daily.Where(b => b.Date >= start.Date).ToList();
		}

		/// <summary>The head block (symbol no, count), the candles with their LP date as time, the empty block.</summary>
		private static void SendDailyCandles(Connection c, int symbolNo, List<Bar> bars)
		{
			c.Send(new BlockWriter().WriteInt32(symbolNo).WriteInt32(bars.Count));
			c.SendList(bars, (w, b) => WriteCandle(w, Wire.LPDate(b.Date), b));
		}

		// --- intraday candles ----------------------------------------------------------------------------------

		/// <summary>Three blocks: LP date, LP time, then symbol no, time base in seconds, candle count (signed, 0 = all).
		/// The candles from that date and time on.</summary>
		private static void ServePeriodenChartDelta(Connection c)
		{
			DateTime start = Date(c.ReadBlock().ReadInt32());
			start = start.AddSeconds(c.ReadBlock().ReadInt32());
			BlockReader r = c.ReadBlock();
			Instrument ins = Store.Find(r.ReadInt32());
			int timeBase = r.ReadInt32();
			int count = r.ReadInt32Signed();
			SendIntradayCandles(c, Select(Candles(ins, timeBase, 'T'), timeBase, start, count));
		}

		/// <summary>Symbol no, time base in seconds, candle count (signed), four zeros, LP start date (0 = the last candles),
		/// quote type (0 trade, 1 ask, 2 bid). The candles from the start date on, or at least the count.</summary>
		private static void ServePeriodenChart(Connection c)
		{
			BlockReader r = c.ReadBlock();
			Instrument ins = Store.Find(r.ReadInt32());
			int timeBase = r.ReadInt32();
			int count = r.ReadInt32Signed();
			for (int i = 0; i < 4; i++)
				r.ReadInt32();
			DateTime start = Date(r.ReadInt32());
			char type = QuoteTypeTick(r.ReadByte());
			SendIntradayCandles(c, Select(Candles(ins, timeBase, type), timeBase, start, count));
		}

		/// <summary>A block with the count, then records of symbol no, amount (signed), time base in minutes, four zeros,
		/// LP minimum start date. The answer: the number of symbols answered; per symbol a block (symbol no, time base,
		/// 1) and its trade candles as for LoadPeriodenChart; then the empty block. Symbols without candles are left out.</summary>
		private static void ServePeriodenChartBulk(Connection c)
		{
			var requests = ReadRecords(c, r =>
			{
				int symbolNo = r.ReadInt32();
				int amount = r.ReadInt32Signed();
				int timeBase = r.ReadInt32();
				for (int i = 0; i < 4; i++)
					r.ReadInt32();
				return (SymbolNo: symbolNo, Amount: amount, TimeBase: timeBase, Start: Date(r.ReadInt32()));
			});
			var answers = requests.Select(q => (q.SymbolNo, q.TimeBase,
					Candles: Select(Candles(Store.Find(q.SymbolNo), q.TimeBase * 60, 'T'), q.TimeBase * 60, q.Start, q.Amount)))
				.Where(a => a.Candles.Count > 0).ToList();
			c.Send(new BlockWriter().WriteInt32(answers.Count));
			if (answers.Count == 0)
				return;
			foreach (var a in answers)
			{
				c.Send(new BlockWriter().WriteInt32(a.SymbolNo).WriteInt32(a.TimeBase).WriteInt32(1));
				SendIntradayCandles(c, a.Candles);
			}
			c.SendEmpty();
		}

		/// <summary>The candles of the time base (seconds) from the ticks of the type; a candle's time is the start of its period.</summary>
		public static List<Bar> Candles(Instrument ins, int timeBase, char type)
		{
			if (ins == null || timeBase <= 0)
				return new List<Bar>();
			return ins.TicksOf(type).OrderBy(t => t.Time)
				.GroupBy(t => t.Time.Date.AddSeconds(Wire.LPTime(t.Time) / timeBase * timeBase))
				.Select(g => new Bar
				{
					Date = g.Key, Open = g.First().Price, Close = g.Last().Price,
					High = g.Max(t => t.Price), Low = g.Min(t => t.Price), Volume = g.Sum(t => t.Volume)
				}).ToList();
		}

		/// <summary>The candles whose period ends after the start, or the last count candles where these are more.</summary>
		private static List<Bar> Select(List<Bar> candles, int timeBase, DateTime start, int count)
		{
			int from = start == DateTime.MinValue ? candles.Count : candles.FindIndex(b => b.Date.AddSeconds(timeBase) > start);
			if (from < 0)
				from = candles.Count;
			if (count > 0)
				from = Math.Min(from, Math.Max(0, candles.Count - count));
			else if (start == DateTime.MinValue)
				from = 0;
			return candles.Skip(from).ToList();
		}

		/// <summary>Per day blocks of the LP date and that day's candles with the seconds since midnight as time, then the empty block.</summary>
		private static void SendIntradayCandles(Connection c, List<Bar> candles)
		{
			foreach (var day in candles.GroupBy(b => b.Date.Date))
			{
				var block = new BlockWriter().WriteInt32(Wire.LPDate(day.Key));
				foreach (Bar b in day)
				{
					if (block.Length + 24 > Wire.MaxBlockData)
					{
						c.Send(block);
						block = new BlockWriter().WriteInt32(Wire.LPDate(day.Key));
					}
					WriteCandle(block, Wire.LPTime(b.Date), b);
				}
				c.Send(block);
			}
			c.SendEmpty();
		}

		/// <summary>As ReadCandle reads it: time, close, open, low, high, volume.</summary>
		private static void WriteCandle(BlockWriter w, int time, Bar b)
		{
			w.WriteInt32(time).WriteFloat(b.Close).WriteFloat(b.Open).WriteFloat(b.Low).WriteFloat(b.High).WriteInt32((int)b.Volume);
		}

		// --- ticks ---------------------------------------------------------------------------------------------

		/// <summary>Symbol no, flags, day count. Then per day a block of LP date and the LP times of the last trade, ask and
		/// bid the client has (0 = none), answered with the day's ticks after these times: for LoadIntradayTickChart
		/// the trades, or with flags 3 the trade, ask and bid lists; for the quote type command the list the flags name
		/// (1 trade, 2 ask, 4 bid).</summary>
		private static void ServeTickChartDays(Connection c)
		{
			BlockReader r = c.ReadBlock();
			Instrument ins = Store.Find(r.ReadInt32());
			byte flags = r.ReadByte();
			int dayCount = r.ReadByte();
			char[] types = c.Command == LoadIntradayTickChartQuoteType ? new[] { FlagsTick(flags) }
				: flags == 3 ? new[] { 'T', 'A', 'B' } : new[] { 'T' };
			for (int d = 0; d < dayCount; d++)
			{
				r = c.ReadBlock();
				DateTime day = Date(r.ReadInt32());
				var lastTimes = new Dictionary<char, int> { ['T'] = r.ReadInt32(), ['A'] = r.ReadInt32(), ['B'] = r.ReadInt32() };
				foreach (char type in types)
				{
					int after = lastTimes.TryGetValue(type, out int t) ? t : 0;
					SendTicks(c, TicksOf(ins, type, day).Where(k => after == 0 || Wire.LPTime(k.Time) > after));
				}
			}
		}

		/// <summary>Symbol no, flags (1 trade, 2 ask, 4 bid), 2, LP start date (and LP end date for the quote type
		/// command). One list of ticks a day, from the start to the end or else to the instrument's last tick.</summary>
		private static void ServeTickChartBulk(Connection c)
		{
			BlockReader r = c.ReadBlock();
			Instrument ins = Store.Find(r.ReadInt32());
			char type = FlagsTick(r.ReadByte());
			r.ReadByte();
			DateTime start = Date(r.ReadInt32());
			DateTime end = r.HasData ? Date(r.ReadInt32())
				: ins != null && ins.Ticks.Count > 0 ? ins.Ticks.Max(t => t.Time).Date : start;
			for (DateTime day = start; day <= end; day = day.AddDays(1))
				SendTicks(c, TicksOf(ins, type, day));
		}

		private static IEnumerable<Tick> TicksOf(Instrument ins, char type, DateTime day)
		{
			return ins == null ? Enumerable.Empty<Tick>() : ins.TicksOf(type).Where(t => t.Time.Date == day).OrderBy(t => t.Time);
		}

		/// <summary>Records as ReadKursTick reads them: LP date, LP time, price, volume; then the empty block.</summary>
		private static void SendTicks(Connection c, IEnumerable<Tick> ticks)
		{
			c.SendList(ticks, (w, t) => w.WriteInt32(Wire.LPDate(t.Time)).WriteInt32(Wire.LPTime(t.Time)).WriteFloat(t.Price).WriteInt32((int)t.Volume));
		}

		// --- market depth --------------------------------------------------------------------------------------

		/// <summary>Symbol no. Rows of three ticks (trade, bid, ask): the last trade in the first row, then the bid and ask
		/// levels; then the empty block. An unknown symbol gets a negative length (the error answer).</summary>
		private static void ServeMarketDepth(Connection c)
		{
			Instrument ins = Store.Find(c.ReadBlock().ReadInt32());
			if (ins == null)
			{
				c.SendRawInt32(-1);
				return;
			}
			Tick trade = ins.TicksOf('T').LastOrDefault();
			List<Tick> bids = Levels(ins, 'B', (a, b) => b.CompareTo(a));
			List<Tick> asks = Levels(ins, 'A', (a, b) => a.CompareTo(b));
			int rows = Math.Max(1, Math.Max(bids.Count, asks.Count));
			c.SendList(Enumerable.Range(0, rows), (w, i) =>
			{
				w.WriteTick(i == 0 ? trade : null);
				w.WriteTick(i < bids.Count ? bids[i] : null);
				w.WriteTick(i < asks.Count ? asks[i] : null);
			});
		}

		/// <summary>The latest quote of each price on the last day, from the last quote's price on away from the market.</summary>
		private static List<Tick> Levels(Instrument ins, char type, Comparison<double> best)
		{
			Tick last = ins.TicksOf(type).LastOrDefault();
			if (last == null)
				return new List<Tick>();
			var levels = ins.TicksOf(type).Where(t => t.Time.Date == last.Time.Date)
				.GroupBy(t => t.Price).Select(g => g.Last())
				.Where(t => best(last.Price, t.Price) <= 0).ToList();
			levels.Sort((a, b) => best(a.Price, b.Price));
			return levels.Take(DepthLevels).ToList();
		}

		// --- year data of underlyings --------------------------------------------------------------------------

		/// <summary>The underlying's WPK. Its year data, or the empty block for an unknown WPK.</summary>
		private static void ServeOSBasisJahresDaten(Connection c)
		{
			SendJahresDaten(c, c.ReadBlock().ReadString());
		}

		/// <summary>A block with the count, blocks of WPKs, the empty block. The year data of each WPK in order.</summary>
		private static void ServeOSBasisJahresDatenBulk(Connection c)
		{
			c.ReadBlock().ReadInt32();
			foreach (string wpk in c.ReadList(r => r.ReadString()))
				SendJahresDaten(c, wpk);
		}

		/// <summary>A block with the rate of the currency to the euro (1 for euro), the daily candles of the last year
		/// of the instrument whose WKN is the WPK, the empty block; or only the empty block where there is none.</summary>
		private static void SendJahresDaten(Connection c, string wpk)
		{
			Instrument ins = Store.Instruments.Values.FirstOrDefault(i => i.WKN == wpk && i.Daily.Count > 0);
			if (ins == null)
			{
				c.SendEmpty();
				return;
			}
			DateTime last = ins.Daily[ins.Daily.Count - 1].Date;
			c.Send(new BlockWriter().WriteFloat(EuroRate(ins.Currency)));
			c.SendList(ins.Daily.Where(b => b.Date > last.AddYears(-1)), (w, b) => WriteCandle(w, Wire.LPDate(b.Date), b));
		}

		/// <summary>Units of the currency for one euro: the last price of EUR{currency}.FX, 1 for the euro, 0 if unknown.</summary>
		private static double EuroRate(string currency)
		{
			if (currency == "EUR")
				return 1;
			Instrument fx = Store.Instruments.Values.FirstOrDefault(i => i.Symbol == "EUR" + currency + ".FX");
			return fx == null ? 0 : SymbolRecord.LastTradePrice(fx);
		}

		// --- helpers -------------------------------------------------------------------------------------------

		/// <summary>A block with the count, then the records, several a block.</summary>
		private static List<T> ReadRecords<T>(Connection c, Func<BlockReader, T> read)
		{
			int count = c.ReadBlock().ReadInt32();
			var records = new List<T>();
			while (records.Count < count)
			{
				BlockReader r = c.ReadBlock();
				while (r.HasData && records.Count < count)
					records.Add(read(r));
			}
			return records;
		}

		/// <summary>An LP date; 0 (DateTime.MinValue on the client) is DateTime.MinValue.</summary>
		private static DateTime Date(int lpDate)
		{
			return lpDate > 693960 ? Wire.FromLPDate(lpDate) : DateTime.MinValue;
		}

		/// <summary>The quote type byte of LoadPeriodenChart: 0 trade, 1 ask, 2 bid, else none.</summary>
		private static char QuoteTypeTick(byte quoteType)
		{
			return quoteType == 0 ? 'T' : quoteType == 1 ? 'A' : quoteType == 2 ? 'B' : ' ';
		}

		/// <summary>The flags of the tick commands: 1 trade, 2 ask, 4 bid, else none.</summary>
		private static char FlagsTick(byte flags)
		{
			return flags == 1 ? 'T' : flags == 2 ? 'A' : flags == 4 ? 'B' : ' ';
		}
	}
}
