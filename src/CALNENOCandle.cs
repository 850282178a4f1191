/*
 * Models price candles with open, high, low, close, volume and time, lists of candles with helpers
 * that return reordered or shifted copies, and a bulk result that pairs a symbol number with its
 * candle list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace GarteTia
{
	public class CALNENOCandleList : List<CALNENOCandle>
	{
		//Constructor
		public CALNENOCandleList() { }
		public CALNENOCandleList(IEnumerable<CALNENOCandle> collection) : base(collection) { }

		/// <summary>
		/// Returns a new list ordered ascending by Time and leaves this list as it was; OrderBy is
		/// stable, so candles with equal times keep their relative order.
		/// </summary>
		public CALNENOCandleList SortedByTime()
		{
			return new CALNENOCandleList(this.OrderBy(c => c.Time));
		}
		/// <summary>
		/// Creates new candle objects instead of editing the existing ones, so the source list and
		/// its candles stay unchanged and the order is kept; for example, minutes = -60 turns a
		/// 10:00 candle into 09:00.
		/// </summary>
		public CALNENOCandleList ShiftTimeBy(int minutes)
		{
			return new CALNENOCandleList(this.Select(c => new CALNENOCandle()
													 {
														 Open = c.Open,
														 High = c.High,
														 Low = c.Low,
														 Close = c.Close,
														 Volume = c.Volume,
														 Time = c.Time.AddMinutes(minutes)
													}));
		}

	}

	public class CALNENOCandle
	{
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public long Volume { get; set; }
		public DateTime Time { get; set; }
	}

	public class CALNENOBulkResult
	{
		public int SymbolNr;
		public CALNENOCandleList ChartData;

		public CALNENOBulkResult(int _SymbolNr, CALNENOCandleList _ChartData)
		{
		   SymbolNr = _SymbolNr;
		   ChartData = _ChartData;
		}
	}

	public class CALNENOBulkResultList : List<CALNENOBulkResult>
	{
	}
}
