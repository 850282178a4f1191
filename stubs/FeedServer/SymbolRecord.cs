// Stand-in for the CALNENO feed server: writes one symbol in the field order of the library's
// SymbolKursStreamHelper.LoadSymbol, up to TradingVolume, with the prices computed from the instrument's data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeedServer
{
	public static class SymbolRecord
	{
		/// <summary>The day of the instrument's last tick, or of its last daily bar where it has no ticks.</summary>
		public static DateTime LastDay(Instrument ins)
		{
			if (ins.Ticks.Count > 0)
				return ins.Ticks.Max(t => t.Time).Date;
			return ins.Daily.Count > 0 ? ins.Daily[ins.Daily.Count - 1].Date : DateTime.MinValue;
		}

		/// <summary>The close of the last daily bar before the day.</summary>
		public static double PrevClose(Instrument ins, DateTime day)
		{
			Bar prev = ins.Daily.LastOrDefault(b => b.Date < day.Date);
			return prev == null ? 0 : prev.Close;
		}

		/// <summary>The trades of the day.</summary>
		public static List<Tick> TradesOf(Instrument ins, DateTime day)
		{
			return ins.TicksOf('T').Where(t => t.Time.Date == day).ToList();
		}

		public static void Write(BlockWriter w, Instrument ins, long watchListEntryId = 0)
		{
			DateTime day = LastDay(ins);
			List<Tick> trades = TradesOf(ins, day);

			w.WriteInt64(watchListEntryId);
			w.WriteInt32(ins.SymbolNo);
			w.WriteShort(ins.SecurityType);
			w.WriteShort(ins.Exchange);
			w.WriteString(ins.Symbol);   // symbol column
			w.WriteString(ins.WKN);
			w.WriteString(ins.ISIN);
			w.WriteString(ins.Symbol);
			w.WriteString("");           // EDV
			w.Write(0);                  // UPC
			w.WriteString(ins.Name);
			w.WriteString(ins.Currency);
			w.Write(ins.Decimals);
			w.WriteInt32(day == DateTime.MinValue ? 0 : Wire.LPDate(day));
			w.WriteBytes(new byte[15]);  // mini chart
			WriteLastTicksAndDay(w, ins, day, trades);
			w.WriteFloat(PrevClose(ins, day));
			w.WriteInt32(trades.Count);
			w.WriteInt32(0);             // open interest
			w.WriteDouble(0);            // market cap
			w.WriteInt32(ins.TerminationDate == default ? 0 : Wire.LPDate(ins.TerminationDate));
			w.WriteFloat(1);             // conversion ratio 1
			w.WriteFloat(1);             // conversion ratio 2
			w.WriteFloat(ins.Strike);    // subscription price
			w.Write(ins.WarrantType);
			w.WriteInt32(0);             // issuer
			w.WriteString(ins.UnderlyingWPK);
			w.WriteInt32(ins.UnderlyingSymbolNo);
			Instrument underlying = Store.Find(ins.UnderlyingSymbolNo);
			w.WriteFloat(underlying == null ? 0 : LastTradePrice(underlying));
			w.WriteShort(underlying == null ? 0 : underlying.SecurityType);
			w.WriteInt32(ins.TerminationDate == default ? 0 : Wire.LPDate(ins.TerminationDate)); // last trading day
			w.WriteFloat(0);             // knock-out
			w.WriteFloat(0);             // cap
			w.WriteFloat(0);             // bonus level
			w.WriteFloat(0);             // security level
			w.WriteInt32(0);             // security level hit date
			w.Write(0);                  // stop price alert status
			w.WriteFloat(0);
			w.Write(0);                  // target price alert status
			w.WriteFloat(0);
			w.WriteInt32(0);             // insert date
			w.WriteDouble(trades.Sum(t => t.Price * t.Volume)); // trading volume
		}

		/// <summary>Last trade of the day (else the day's bar close), ask and bid as ticks, then the day's volume, open, low and high.</summary>
		public static void WriteLastTicksAndDay(BlockWriter w, Instrument ins, DateTime day, List<Tick> trades)
		{
			Bar bar = ins.Daily.LastOrDefault(b => b.Date == day);
			if (trades.Count == 0 && bar != null)
				w.WriteTick(bar.Close, bar.Volume, 0);
			else
				w.WriteTick(trades.LastOrDefault());
			w.WriteTick(ins.TicksOf('A').LastOrDefault());
			w.WriteTick(ins.TicksOf('B').LastOrDefault());
			if (trades.Count > 0)
			{
				w.WriteInt32((int)trades.Sum(t => t.Volume));
				w.WriteFloat(trades[0].Price);
				w.WriteFloat(trades.Min(t => t.Price));
				w.WriteFloat(trades.Max(t => t.Price));
			}
			else
			{
				w.WriteInt32(bar == null ? 0 : (int)bar.Volume);
				w.WriteFloat(bar == null ? 0 : bar.Open);
				w.WriteFloat(bar == null ? 0 : bar.Low);
				w.WriteFloat(bar == null ? 0 : bar.High);
			}
		}

		public static double LastTradePrice(Instrument ins)
		{
			Tick last = ins.TicksOf('T').LastOrDefault();
			if (last != null)
				return last.Price;
			return ins.Daily.Count > 0 ? ins.Daily[ins.Daily.Count - 1].Close : 0;
		}
	}
}
