/*
 * Builds chart requests over the inherited request channel and decodes their replies into ticks
 * and candles. Each Begin method opens a Chart request, writes its parameters to DataOut and
 * flushes with WriteData; the matching Get method then pulls reply blocks with ReadData and
 * decodes running tick or candle values from DataIn until no more blocks arrive. Begin methods
 * leave state in the fields (tick list mode, EoD mode, start date, candle count, bulk infos by
 * symbol), and Get methods use it to decode and trim. A Get call therefore depends on the Begin
 * call made before it on the same instance. Most failures come back as false, with exceptions
 * caught and dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GarteTia
{
	internal class CALNENOChartRequest : CALNENORequest
	{
		/// <summary>
		/// Candle count from the last BeginCandleChartLoadCandleCount call, and only that method
		/// sets it after construction. When positive, GetCandleChartData trims the result to at
		/// most this many candles.
		/// </summary>
		private int _requestedCandleCount;

		/// <summary>
		/// Set by BeginIntradayTickChartLoadDays and cleared by the quote-type variant. When true,
		/// the tick Get methods read three lists in the order trade, ask, bid; otherwise they read
		/// only the trade list.
		/// </summary>
		private bool _tickChartMitBriefGeld;

		/// <summary>
		/// Bulk candle request infos keyed by SymbolNo, rebuilt by
		/// BeginIntradayCandleChartLoadBulk. GetCandleChartDataBulk looks up the symbol of each
		/// reply here. A missing key throws, which is caught and turns into false.
		/// </summary>
		private Dictionary<long, CALNENOCandleChartBulkRequestInfo> _bulkInfos = new Dictionary<long, CALNENOCandleChartBulkRequestInfo>();

		/// <summary>
		/// Chooses how GetCandleChartData decodes time. When true, each candle's running value is
		/// an LP date. When false, each block starts with a day and candle times are second offsets
		/// into that day. EoD begin methods set it and intraday ones clear it.
		/// </summary>
		private bool _eodRequest;

		/// <summary>
		/// Seeds the running date for EoD decoding in GetCandleChartData. The bulk Get methods
		/// overwrite it from each symbol's reply header before decoding that symbol's candles.
		/// </summary>
		private DateTime _EoDStartDate;

		/// <summary>
		/// Start date for trimming in GetCandleChartData. DateTime.MinValue turns date-based
		/// trimming off, and only BeginCandleChartLoadCandleCount sets another value.
		/// </summary>
		private DateTime _startDate;

		/// <summary>
		/// EoD counterpart of _bulkInfos, rebuilt by BeginEodChartLoadBulk and read by
		/// GetEodChartDataBulk.
		/// </summary>
		private Dictionary<long, CALNENOEoDChartBulkRequestInfo> _bulkInfosEod = new Dictionary<long, CALNENOEoDChartBulkRequestInfo>();

		public CALNENOChartRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
			: base(sessionInfo, servEndPoint)
		{
			// -1 means no count limit, because every trim in GetCandleChartData first checks that
			// the count is greater than zero.
			_requestedCandleCount = -1;
		}

		/// <summary>
		/// Sends the market depth command for one symbol. It returns false without sending when the
		/// session is invalid. There is no try/catch here, so a write failure propagates to the
		/// caller.
		/// </summary>
		public bool BeginMarketDepth(int symbolNo)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadMarketDepth);
				base.DataOut.WriteInt32Compress(symbolNo);
				WriteData();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Reads three ticks in the order trade, bid, ask. If nothing is buffered it fetches one
		/// block first. It returns false with default ticks when there is still no data or when any
		/// read throws, so a caller never gets a partial set.
		/// </summary>
		public bool GetMarketDepth(out CALNENOQuoteTick trade, out CALNENOQuoteTick bid, out CALNENOQuoteTick ask)
		{
			if (!base.DataIn.DataAvailable())
			{
				ReadData();
			}
			if (base.DataIn.DataAvailable())
			{
				try
				{
					// The date is taken once, so all three ticks are read against the same local
					// date even if midnight passes between reads.
					DateTime date = DateTime.Now.Date;
					trade = base.DataIn.ReadTick(date);
					bid = base.DataIn.ReadTick(date);
					ask = base.DataIn.ReadTick(date);
					return true;
				}
				catch (Exception)
				{
					trade = default(CALNENOQuoteTick);
					ask = default(CALNENOQuoteTick);
					bid = default(CALNENOQuoteTick);
					return false;
				}
			}
			trade = default(CALNENOQuoteTick);
			ask = default(CALNENOQuoteTick);
			bid = default(CALNENOQuoteTick);
			return false;
		}

		/// <summary>
		/// Writes the symbol, then flag byte 3 when enableBriefGeld is true (1 otherwise), then the
		/// day count. Any exception while writing is swallowed and the method returns false.
		/// </summary>
		public bool BeginIntradayTickChartLoadDays(int symbolNo, byte dayCount, bool enableBriefGeld)
		{
			bool result = false;
			if (dayCount < 0 || base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadIntradayTickChart);
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteByte((byte)(enableBriefGeld ? 3 : 1));
					base.DataOut.WriteByte(dayCount);
					WriteData();
					// The mode is stored only after WriteData succeeds, so a failed send leaves
					// the previous list mode in place.
					_tickChartMitBriefGeld = enableBriefGeld;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Maps the quote type to a flag byte: Bezahlt 1, Brief 2, Geld 4, and both OFF_MARKET and
		/// Retail 8. Any other type returns false before a request is opened. This command always
		/// yields a single tick list.
		/// </summary>
		public bool BeginIntradayTickChartLoadDaysKursFlags(int symbolNo, byte dayCount, CALNENOQuoteTypes quoteType)
		{
			bool result = false;
			if (dayCount < 0 || base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					byte flags = 0;
					switch (quoteType)
					{
					case CALNENOQuoteTypes.Bezahlt:
						flags = 1;
						break;
					case CALNENOQuoteTypes.Brief:
						flags = 2;
						break;
					case CALNENOQuoteTypes.Geld:
						flags = 4;
						break;
					case CALNENOQuoteTypes.OFF_MARKET:
						flags = 8;
						break;
					case CALNENOQuoteTypes.Retail:
						flags = 8;
						break;
					default:
						return false;
					}
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadIntradayTickChartQuoteType);
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteByte(flags);
					base.DataOut.WriteByte(dayCount);
					WriteData();
					_tickChartMitBriefGeld = false;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// A negative dayCount returns false without sending. The count is sent negated and offset:
		/// dayCount 10 becomes -10 and is written as -300010, and 0 is written as -300000. Date
		/// trimming and EoD mode are turned off. _requestedCandleCount is left as it is, so a count
		/// from an earlier candle-count request still applies in GetCandleChartData.
		/// </summary>
		public bool BeginCandleChartLoadDays(int symbolNo, int timeBase, int dayCount, bool enableWeekend = false)
		{
			bool result = false;
			if (dayCount < 0)
			{
				return result;
			}
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)(enableWeekend ? CALNENOChartRequestCommands.LoadPeriodenChartEnableWeekend : CALNENOChartRequestCommands.LoadPeriodenChart));
					base.DataOut.WriteInt32Compress(symbolNo);
					// timeBase is scaled by 60 before sending, so 5 is written as 300.
					base.DataOut.WriteInt32Compress(timeBase * 60);
					dayCount = -dayCount;
					base.DataOut.WriteInt32CompressSigned(dayCount - 300000);
					WriteData();
					_eodRequest = false;
					_startDate = DateTime.MinValue;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the start date and the start time as plain 32-bit ints, each followed by its own
		/// WriteData. A third flush carries the symbol, the timebase scaled by 60 and a signed 0.
		/// Exceptions are swallowed and the method returns false.
		/// </summary>
		public bool BeginCandleChartLoad(int symbolNo, int timeBase, DateTime startDateTime, bool enableWeekend = false)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)(enableWeekend ? CALNENOChartRequestCommands.LoadPeriodenChartDeltaEnableWeekend : CALNENOChartRequestCommands.LoadPeriodenChartDelta));
					int lpDate = TPRLPDateTimeConverter.DateTime2LPDate(startDateTime);
					int lpTime = TPRLPDateTimeConverter.DateTime2LPTime(startDateTime);
					base.DataOut.WriteInt32(lpDate);
					WriteData();
					base.DataOut.WriteInt32(lpTime);
					WriteData();
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteInt32Compress(timeBase * 60);
					base.DataOut.WriteInt32CompressSigned(0);
					WriteData();
					_eodRequest = false;
					_startDate = DateTime.MinValue;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the symbol, the bytes 1 and 2, then the start date as a plain int. None of the
		/// decoding or trimming fields change, so they keep the values from earlier requests.
		/// </summary>
		internal bool BeginIntradayChartLoadBulk(int symbolNo, DateTime startDate, bool enableWeekend)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)(enableWeekend ? CALNENOChartRequestCommands.LoadIntradayChartBulkEnableWeekend : CALNENOChartRequestCommands.LoadIntradayChartBulk));
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteByte(1);
					base.DataOut.WriteByte(2);
					base.DataOut.WriteInt32(startDate.ToLPDate());
					WriteData();
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same quote-type bit mapping as BeginIntradayTickChartLoadDaysKursFlags. Here
		/// the switch runs after OpenRequest and the symbol write, so an unsupported type returns
		/// false with the request opened but not flushed.
		/// </summary>
		internal bool BeginIntradayChartLoadBulkKursFlags(int symbolNo, DateTime startDate, DateTime endDate, CALNENOQuoteTypes quoteType)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadIntradayChartBulkQuoteType);
					base.DataOut.WriteInt32Compress(symbolNo);
					byte flags = 0;
					switch (quoteType)
					{
					case CALNENOQuoteTypes.Bezahlt:
						flags = 1;
						break;
					case CALNENOQuoteTypes.Brief:
						flags = 2;
						break;
					case CALNENOQuoteTypes.Geld:
						flags = 4;
						break;
					case CALNENOQuoteTypes.OFF_MARKET:
						flags = 8;
						break;
					case CALNENOQuoteTypes.Retail:
						flags = 8;
						break;
					default:
						return false;
					}
					base.DataOut.WriteByte(flags);
					base.DataOut.WriteByte(2);
					base.DataOut.WriteInt32(startDate.ToLPDate());
					base.DataOut.WriteInt32(endDate.ToLPDate());
					WriteData();
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the day's LP date from data already buffered in DataIn (it does not call ReadData
		/// first) and returns it through chartDate. It then decodes ticks block by block until
		/// ReadData fails.
		/// </summary>
		public bool GetIntradayTickChartDataBulk(out CALNENOQuoteTickList lastTradeData, ref DateTime chartDate, DateTime endDate)
		{
			lastTradeData = null;
			double quote = 0.0;
			long volume = 0L;
			// A separate running time keeps chartDate at the header date instead of the last tick
			// time.
			DateTime tickTime = chartDate;
			bool result = false;
			try
			{
				CALNENOQuoteTickList tickList = null;
				quote = 0.0;
				volume = 0L;
				tickList = (lastTradeData = new CALNENOQuoteTickList());
				int lpDate = base.DataIn.ReadInt32();
				chartDate = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
				// result becomes true once any block arrives. If an exception is thrown,
				// lastTradeData still holds the ticks decoded before it.
				while (ReadData())
				{
					result = true;
					// ReadKursTick updates time, quote and volume by ref, so each tick builds on
					// the previous values. Ticks dated after endDate are still decoded, which
					// keeps the running values right, but they are not added.
					while (base.DataIn.ReadKursTick(ref tickTime, ref quote, ref volume))
					{
						if (endDate.Date >= tickTime.Date)
						{
							CALNENOQuoteTick tick = default(CALNENOQuoteTick);
							tick.Quote = quote;
							tick.Time = tickTime;
							tick.Volume = volume;
							if (tickList != null)
							{
								tickList.Add(tick);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Works like the overload above but without the end-date filter. chartDate itself is the
		/// running time, so on return it holds the last tick's time, or the header date when there
		/// are no ticks.
		/// </summary>
		public bool GetIntradayTickChartDataBulk(out CALNENOQuoteTickList lastTradeData, ref DateTime chartDate)
		{
			lastTradeData = null;
			double quote = 0.0;
			long volume = 0L;
			bool result = false;
			try
			{
				CALNENOQuoteTickList tickList = null;
				quote = 0.0;
				volume = 0L;
				tickList = (lastTradeData = new CALNENOQuoteTickList());
				int lpDate = base.DataIn.ReadInt32();
				chartDate = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
				while (ReadData())
				{
					result = true;
					while (base.DataIn.ReadKursTick(ref chartDate, ref quote, ref volume))
					{
						CALNENOQuoteTick tick = default(CALNENOQuoteTick);
						tick.Quote = quote;
						tick.Time = chartDate;
						tick.Volume = volume;
						if (tickList != null)
						{
							tickList.Add(tick);
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Requests EoD candles from startDate and stores that date for decoding. EoD mode makes
		/// GetCandleChartData treat each candle's running value as an LP date, and _startDate is
		/// reset so no date trim happens.
		/// </summary>
		public bool BeginCandleChartLoadEoD(int symbolNo, DateTime startDate)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadEoDChart);
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPDate(startDate));
					base.DataOut.WriteInt32Compress(0);
					WriteData();
					_EoDStartDate = startDate;
					_eodRequest = true;
					_startDate = DateTime.MinValue;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false without sending on a negative count or a quote type outside the five
		/// listed. The quote byte here is an index (Bezahlt 0, Brief 1, Geld 2, OFF_MARKET and
		/// Retail 3), unlike the bit flags used by the tick requests. startDate and candleCount are
		/// stored for the trimming in GetCandleChartData.
		/// </summary>
		public bool BeginCandleChartLoadCandleCount(int symbolNo, int timeBase, int candleCount, DateTime startDate, bool enableWeekend = false, CALNENOQuoteTypes quoteType = CALNENOQuoteTypes.Bezahlt)
		{
			bool result = false;
			if (candleCount < 0)
			{
				return result;
			}
			if (!new CALNENOQuoteTypes[5]
			{
				CALNENOQuoteTypes.Bezahlt,
				CALNENOQuoteTypes.Geld,
				CALNENOQuoteTypes.Brief,
				CALNENOQuoteTypes.OFF_MARKET,
				CALNENOQuoteTypes.Retail
			}.Contains(quoteType))
			{
				return result;
			}
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)(enableWeekend ? CALNENOChartRequestCommands.LoadPeriodenChartEnableWeekend : CALNENOChartRequestCommands.LoadPeriodenChart));
					base.DataOut.WriteInt32Compress(symbolNo);
					base.DataOut.WriteInt32Compress(timeBase * 60);
					// The count is sent as a plain signed value, unlike the negated and offset day
					// count in BeginCandleChartLoadDays.
					base.DataOut.WriteInt32CompressSigned(candleCount);
					base.DataOut.WriteInt32Compress(0);
					base.DataOut.WriteInt32Compress(0);
					base.DataOut.WriteInt32Compress(0);
					base.DataOut.WriteInt32Compress(0);
					int lpDate = TPRLPDateTimeConverter.DateTime2LPDate(startDate);
					base.DataOut.WriteInt32Compress(lpDate);
					switch (quoteType)
					{
					case CALNENOQuoteTypes.Bezahlt:
						base.DataOut.WriteByte(0);
						break;
					case CALNENOQuoteTypes.Brief:
						base.DataOut.WriteByte(1);
						break;
					case CALNENOQuoteTypes.Geld:
						base.DataOut.WriteByte(2);
						break;
					case CALNENOQuoteTypes.OFF_MARKET:
						base.DataOut.WriteByte(3);
						break;
					case CALNENOQuoteTypes.Retail:
						base.DataOut.WriteByte(3);
						break;
					}
					WriteData();
					_eodRequest = false;
					_startDate = startDate;
					_requestedCandleCount = candleCount;
					result = true;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Decodes the candle reply of the last candle Begin call, then trims it by start date, by
		/// count and by end date. It returns false when no block arrived or when decoding threw. In
		/// that case no trimming runs, and the out list holds whatever was decoded.
		/// </summary>
		public bool GetCandleChartData(out CALNENOCandleList candleChartData, DateTime endDate)
		{
			candleChartData = new CALNENOCandleList();
			CALNENOCandle lastCandle = new CALNENOCandle();
			lastCandle.Close = (lastCandle.Low = (lastCandle.High = (lastCandle.Open = 0.0)));
			lastCandle.Volume = 0L;
			DateTime day = default(DateTime);
			DateTime lastDay = default(DateTime);
			int timeValue = 0;
			bool result = false;
			try
			{
				// In EoD mode one block is fetched before the loop, and the running date is seeded
				// from the request's start date.
				if (_eodRequest)
				{
					ReadData();
					timeValue = TPRLPDateTimeConverter.DateTime2LPDate(_EoDStartDate);
				}
				while (ReadData())
				{
					result = true;
					if (!_eodRequest)
					{
						// Each intraday block begins with its day. The second counter restarts
						// only when the day changes, so blocks for the same day continue the
						// running time.
						day = TPRLPDateTimeConverter.LPDate2DateTime(base.DataIn.ReadInt32());
						if (lastDay != day)
						{
							timeValue = 0;
							lastDay = day;
						}
					}
					while (base.DataIn.DataAvailable())
					{
						// Values are seeded from the last candle because ReadCandle updates them
						// by ref as running values across entries and blocks.
						double open = lastCandle.Open;
						double high = lastCandle.High;
						double low = lastCandle.Low;
						double close = lastCandle.Close;
						long volume = lastCandle.Volume;
						while (base.DataIn.ReadCandle(ref timeValue, ref open, ref high, ref low, ref close, ref volume))
						{
							lastCandle.Open = open;
							lastCandle.High = high;
							lastCandle.Low = low;
							lastCandle.Close = close;
							lastCandle.Volume = volume;
							// A new candle is created for each entry, because lastCandle is reused
							// and adding it directly would make every list entry share one object.
							CALNENOCandle newCandle = new CALNENOCandle();
							newCandle.Open = lastCandle.Open;
							newCandle.High = lastCandle.High;
							newCandle.Low = lastCandle.Low;
							newCandle.Close = lastCandle.Close;
							newCandle.Volume = lastCandle.Volume;
							if (_eodRequest)
							{
								newCandle.Time = TPRLPDateTimeConverter.LPDate2DateTime(timeValue);
								candleChartData.Add(newCandle);
							}
							else
							{
								// The running value counts seconds into the day, so 34200 gives
								// 09:30 on that day.
								newCandle.Time = day.AddSeconds(timeValue);
								candleChartData.Add(newCandle);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			if (result)
			{
				// Example with 100 candles, 20 requested, and the first candle on or after the
				// start date at index 90: 100-20=80 and 90>80, so index becomes 80. Removing 80
				// leaves 20 candles. With index 50 instead, 50 are removed and 50 remain. With no
				// matching candle, index is -1 and nothing is removed.
				if (_startDate > DateTime.MinValue)
				{
					int index = candleChartData.FindIndex((CALNENOCandle candle) => candle.Time.Date >= _startDate.Date);
					if (index >= 0 && candleChartData.Count - _requestedCandleCount > 0 && index > candleChartData.Count - _requestedCandleCount)
					{
						index = candleChartData.Count - _requestedCandleCount;
					}
					if (_requestedCandleCount > 0 && index > 0)
					{
						candleChartData.RemoveRange(0, index);
					}
				}
				else if (_requestedCandleCount > 0 && candleChartData.Count > _requestedCandleCount)
				{
					candleChartData.RemoveRange(0, candleChartData.Count - _requestedCandleCount);
				}
				// Runs only for an endDate in the past. Candles are removed when their date is on
				// or after endDate. If endDate has a time of day, its own date sorts before it and
				// is kept.
				if (endDate < DateTime.Now)
				{
					candleChartData.RemoveAll((CALNENOCandle c) => c.Time.Date >= endDate);
				}
			}
			return result;
		}

		/// <summary>
		/// Works like the overload above but without the end-date filter. GetEodChartDataBulk uses
		/// it for each symbol's candles.
		/// </summary>
		public bool GetCandleChartData(out CALNENOCandleList candleChartData)
		{
			candleChartData = new CALNENOCandleList();
			CALNENOCandle lastCandle = new CALNENOCandle();
			lastCandle.Close = (lastCandle.Low = (lastCandle.High = (lastCandle.Open = 0.0)));
			lastCandle.Volume = 0L;
			DateTime day = default(DateTime);
			DateTime lastDay = default(DateTime);
			int timeValue = 0;
			bool result = false;
			try
			{
				if (_eodRequest)
				{
					ReadData();
					timeValue = TPRLPDateTimeConverter.DateTime2LPDate(_EoDStartDate);
				}
				while (ReadData())
				{
					result = true;
					if (!_eodRequest)
					{
						day = TPRLPDateTimeConverter.LPDate2DateTime(base.DataIn.ReadInt32());
						if (lastDay != day)
						{
							timeValue = 0;
							lastDay = day;
						}
					}
					while (base.DataIn.DataAvailable())
					{
						double open = lastCandle.Open;
						double high = lastCandle.High;
						double low = lastCandle.Low;
						double close = lastCandle.Close;
						long volume = lastCandle.Volume;
						while (base.DataIn.ReadCandle(ref timeValue, ref open, ref high, ref low, ref close, ref volume))
						{
							lastCandle.Open = open;
							lastCandle.High = high;
							lastCandle.Low = low;
							lastCandle.Close = close;
							lastCandle.Volume = volume;
							CALNENOCandle newCandle = new CALNENOCandle();
							newCandle.Open = lastCandle.Open;
							newCandle.High = lastCandle.High;
							newCandle.Low = lastCandle.Low;
							newCandle.Close = lastCandle.Close;
							newCandle.Volume = lastCandle.Volume;
							if (_eodRequest)
							{
								newCandle.Time = TPRLPDateTimeConverter.LPDate2DateTime(timeValue);
								candleChartData.Add(newCandle);
							}
							else
							{
								newCandle.Time = day.AddSeconds(timeValue);
								candleChartData.Add(newCandle);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			if (result)
			{
				if (_startDate > DateTime.MinValue)
				{
					int index = candleChartData.FindIndex((CALNENOCandle candle) => candle.Time.Date >= _startDate.Date);
					if (index >= 0 && candleChartData.Count - _requestedCandleCount > 0 && index > candleChartData.Count - _requestedCandleCount)
					{
						index = candleChartData.Count - _requestedCandleCount;
					}
					if (_requestedCandleCount > 0 && index > 0)
					{
						candleChartData.RemoveRange(0, index);
					}
				}
				else if (_requestedCandleCount > 0 && candleChartData.Count > _requestedCandleCount)
				{
					candleChartData.RemoveRange(0, candleChartData.Count - _requestedCandleCount);
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the chart date and the three last times, and nothing else. The reply is read
		/// afterwards by GetPreparedIntradayTickChartData.
		/// </summary>
		public bool PrepareIntradayTickChartData(DateTime chartDate, DateTime lastTradeTime, DateTime lastAskTime, DateTime lastBidTime)
		{
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPDate(chartDate));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastTradeTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastAskTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastBidTime));
			WriteData();
			return true;
		}

		/// <summary>
		/// Sends the same four values as PrepareIntradayTickChartData, then reads one or three
		/// lists depending on _tickChartMitBriefGeld. Each list is read until ReadData returns
		/// false. Quote and volume restart at zero for each list, but the running time in chartDate
		/// carries over from one list to the next.
		/// </summary>
		public bool GetIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, DateTime chartDate, DateTime endDate, DateTime lastTradeTime, DateTime lastAskTime, DateTime lastBidTime)
		{
			lastTradeData = null;
			lastAskData = null;
			lastBidData = null;
			double quote = 0.0;
			long volume = 0L;
			bool result = false;
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPDate(chartDate));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastTradeTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastAskTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastBidTime));
			WriteData();
			try
			{
				int listCount = 1;
				if (_tickChartMitBriefGeld)
				{
					listCount = 3;
				}
				CALNENOQuoteTickList tickList = null;
				for (int i = 0; i < listCount; i++)
				{
					quote = 0.0;
					volume = 0L;
					switch (i)
					{
					case 0:
						tickList = (lastTradeData = new CALNENOQuoteTickList());
						break;
					case 1:
						tickList = (lastAskData = new CALNENOQuoteTickList());
						break;
					case 2:
						tickList = (lastBidData = new CALNENOQuoteTickList());
						break;
					}
					while (ReadData())
					{
						result = true;
						while (base.DataIn.ReadKursTick(ref chartDate, ref quote, ref volume))
						{
							// Ticks dated after endDate are decoded to keep the running values
							// right, but they are not added to the list.
							if (endDate.Date >= chartDate.Date)
							{
								CALNENOQuoteTick tick = default(CALNENOQuoteTick);
								tick.Quote = quote;
								tick.Time = chartDate;
								tick.Volume = volume;
								if (tickList != null)
								{
									tickList.Add(tick);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Works like the overload above but keeps every decoded tick.
		/// </summary>
		public bool GetIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, DateTime chartDate, DateTime lastTradeTime, DateTime lastAskTime, DateTime lastBidTime)
		{
			lastTradeData = null;
			lastAskData = null;
			lastBidData = null;
			double quote = 0.0;
			long volume = 0L;
			bool result = false;
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPDate(chartDate));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastTradeTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastAskTime));
			base.DataOut.WriteInt32Compress(TPRLPDateTimeConverter.DateTime2LPTime(lastBidTime));
			WriteData();
			try
			{
				int listCount = 1;
				if (_tickChartMitBriefGeld)
				{
					listCount = 3;
				}
				CALNENOQuoteTickList tickList = null;
				for (int i = 0; i < listCount; i++)
				{
					quote = 0.0;
					volume = 0L;
					switch (i)
					{
					case 0:
						tickList = (lastTradeData = new CALNENOQuoteTickList());
						break;
					case 1:
						tickList = (lastAskData = new CALNENOQuoteTickList());
						break;
					case 2:
						tickList = (lastBidData = new CALNENOQuoteTickList());
						break;
					}
					while (ReadData())
					{
						result = true;
						while (base.DataIn.ReadKursTick(ref chartDate, ref quote, ref volume))
						{
							CALNENOQuoteTick tick = default(CALNENOQuoteTick);
							tick.Quote = quote;
							tick.Time = chartDate;
							tick.Volume = volume;
							if (tickList != null)
							{
								tickList.Add(tick);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The read-only half of the prepared path: it writes nothing and decodes the reply to an
		/// earlier PrepareIntradayTickChartData call in the same way as GetIntradayTickChartData.
		/// </summary>
		public bool GetPreparedIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, DateTime chartDate)
		{
			lastTradeData = null;
			lastAskData = null;
			lastBidData = null;
			double quote = 0.0;
			long volume = 0L;
			bool result = false;
			try
			{
				int listCount = 1;
				if (_tickChartMitBriefGeld)
				{
					listCount = 3;
				}
				CALNENOQuoteTickList tickList = null;
				for (int i = 0; i < listCount; i++)
				{
					quote = 0.0;
					volume = 0L;
					switch (i)
					{
					case 0:
						tickList = (lastTradeData = new CALNENOQuoteTickList());
						break;
					case 1:
						tickList = (lastAskData = new CALNENOQuoteTickList());
						break;
					case 2:
						tickList = (lastBidData = new CALNENOQuoteTickList());
						break;
					}
					while (ReadData())
					{
						result = true;
						while (base.DataIn.ReadKursTick(ref chartDate, ref quote, ref volume))
						{
							CALNENOQuoteTick tick = default(CALNENOQuoteTick);
							tick.Quote = quote;
							tick.Time = chartDate;
							tick.Volume = volume;
							if (tickList != null)
							{
								tickList.Add(tick);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns false on a null list or an invalid session. A duplicate SymbolNo makes
		/// Dictionary.Add throw before anything is sent, which also gives false. It sends the
		/// count, then for each entry the symbol, the start date and four zeros. It then reads one
		/// reply int, and any nonzero value counts as accepted.
		/// </summary>
		public bool BeginEodChartLoadBulk(List<CALNENOEoDChartBulkRequestInfo> bulkInfos)
		{
			bool result = false;
			if (bulkInfos == null)
			{
				return result;
			}
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					_bulkInfosEod.Clear();
					foreach (CALNENOEoDChartBulkRequestInfo bulkInfo in bulkInfos)
					{
						_bulkInfosEod.Add(bulkInfo.SymbolNo, bulkInfo);
					}
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadEoDChartBulk);
					base.DataOut.WriteInt32(bulkInfos.Count);
					WriteData();
					foreach (CALNENOEoDChartBulkRequestInfo requestInfo in bulkInfos)
					{
						base.DataOut.WriteInt32(requestInfo.SymbolNo);
						base.DataOut.WriteInt32(TPRLPDateTimeConverter.DateTime2LPDate(requestInfo.StartDate));
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						// The buffer is flushed whenever fewer than 30 bytes remain, so the next
						// entry's fields always have that much room.
						if (base.DataOut.BytesAvailable() < 30)
						{
							WriteData();
						}
					}
					WriteData();
					ReadData();
					_eodRequest = true;
					result = base.DataIn.ReadInt32() != 0;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Works like BeginEodChartLoadBulk, with per-symbol amount, timebase and minimum start
		/// date. TimeBaseInMinutes is sent as given, without the scaling by 60 used by the
		/// single-symbol candle requests.
		/// </summary>
		public bool BeginIntradayCandleChartLoadBulk(List<CALNENOCandleChartBulkRequestInfo> bulkInfos)
		{
			bool result = false;
			if (bulkInfos == null)
			{
				return result;
			}
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					_bulkInfos.Clear();
					foreach (CALNENOCandleChartBulkRequestInfo bulkInfo in bulkInfos)
					{
						_bulkInfos.Add(bulkInfo.SymbolNo, bulkInfo);
					}
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadPeriodenChartBulk);
					base.DataOut.WriteInt32(bulkInfos.Count);
					WriteData();
					foreach (CALNENOCandleChartBulkRequestInfo requestInfo in bulkInfos)
					{
						base.DataOut.WriteInt32(requestInfo.SymbolNo);
						base.DataOut.WriteInt32CompressSigned(requestInfo.Amount);
						base.DataOut.WriteInt32(requestInfo.TimeBaseInMinutes);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(0);
						base.DataOut.WriteInt32(TPRLPDateTimeConverter.DateTime2LPDate(requestInfo.MinimumStartDate));
						if (base.DataOut.BytesAvailable() < 30)
						{
							WriteData();
						}
					}
					WriteData();
					ReadData();
					_eodRequest = false;
					result = base.DataIn.ReadInt32() != 0;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the reply header for one symbol: the symbol, the start date (stored so candle
		/// decoding starts from it), two ignored ints and a flag. Candles are decoded only when the
		/// flag is nonzero. A symbol missing from _bulkInfosEod throws, which gives false.
		/// </summary>
		public bool GetEodChartDataBulk(out int symbolNo, out CALNENOCandleList candleChartData)
		{
			symbolNo = int.MinValue;
			candleChartData = null;
			bool result = false;
			try
			{
				if (ReadData())
				{
					symbolNo = base.DataIn.ReadInt32();
					int lpDate = base.DataIn.ReadInt32();
					_EoDStartDate = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
					base.DataIn.ReadInt32();
					base.DataIn.ReadInt32();
					if (base.DataIn.ReadInt32() != 0)
					{
						GetCandleChartData(out candleChartData);
					}
					result = true;
				}
				if (result)
				{
					CALNENOEoDChartBulkRequestInfo bulkInfo = _bulkInfosEod[symbolNo];
					// A start candle is found only when its date equals StartDate exactly, so a
					// StartDate with a time part finds none. Example: start candle at index 30 and
					// Amount 10, so 20 are removed, leaving 10 candles before the start date.
					// Without a StartDate, only the last Amount candles are kept.
					if (bulkInfo.StartDate > DateTime.MinValue)
					{
						int index = candleChartData.FindIndex((CALNENOCandle candle) => candle.Time.Date == bulkInfo.StartDate);
						if (bulkInfo.Amount > 0 && index > bulkInfo.Amount)
						{
							candleChartData.RemoveRange(0, index - bulkInfo.Amount);
						}
					}
					else if (bulkInfo.Amount > 0 && candleChartData.Count > bulkInfo.Amount)
					{
						candleChartData.RemoveRange(0, candleChartData.Count - bulkInfo.Amount);
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The header layout depends on the mode set by the Begin call. EoD mode reads a date and
		/// two ints; intraday mode reads one ignored int. Trimming by the bulk info then applies
		/// only in intraday mode, after GetCandleChartData's own end-date filter.
		/// </summary>
		public bool GetCandleChartDataBulk(out int symbolNo, out CALNENOCandleList candleChartData, DateTime endDate)
		{
			symbolNo = int.MinValue;
			candleChartData = null;
			bool result = false;
			try
			{
				if (ReadData())
				{
					symbolNo = base.DataIn.ReadInt32();
					if (_eodRequest)
					{
						int lpDate = base.DataIn.ReadInt32();
						_EoDStartDate = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
						base.DataIn.ReadInt32();
						base.DataIn.ReadInt32();
					}
					else
					{
						base.DataIn.ReadInt32();
					}
					if (base.DataIn.ReadInt32() != 0)
					{
						GetCandleChartData(out candleChartData, endDate);
					}
					result = true;
				}
				if (result && !_eodRequest)
				{
					CALNENOCandleChartBulkRequestInfo bulkInfo = _bulkInfos[symbolNo];
					if (bulkInfo.MinimumStartDate > DateTime.MinValue)
					{
						// Same exact-date match and trim as in GetEodChartDataBulk, using
						// MinimumStartDate and Amount.
						int index = candleChartData.FindIndex((CALNENOCandle candle) => candle.Time.Date == bulkInfo.MinimumStartDate);
						if (bulkInfo.Amount > 0 && index > bulkInfo.Amount)
						{
							candleChartData.RemoveRange(0, index - bulkInfo.Amount);
						}
					}
					else if (bulkInfo.Amount > 0 && candleChartData.Count > bulkInfo.Amount)
					{
						candleChartData.RemoveRange(0, candleChartData.Count - bulkInfo.Amount);
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns DataIn.RecvSize() unchanged.
		/// </summary>
		public int GetServerResult()
		{
			return base.DataIn.RecvSize();
		}

		/// <summary>
		/// Sends every code, flushing whenever fewer than 15 bytes remain in the buffer, then reads
		/// one reply per code in the same order. chartInfos is appended to and never cleared.
		/// result is true once any code has received data, even if a later code fails.
		/// </summary>
		internal bool GetOSBasisJahresDaten(List<string> WPKBasis, ref List<CALNENOUnderlyingAssetChartInfo> chartInfos)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadOSBasisChartDatenBulk);
					base.DataOut.WriteInt32(WPKBasis.Count);
					WriteData();
					foreach (string wpk in WPKBasis)
					{
						base.DataOut.WriteString(wpk);
						if (base.DataOut.BytesAvailable() < 15)
						{
							WriteData();
						}
					}
					WriteData();
					// Called on this request itself, not on DataOut, after the code list has been
					// flushed.
					WriteInt32(0);
					foreach (string underlyingWpk in WPKBasis)
					{
						CALNENOCandleList candleList = new CALNENOCandleList();
						CALNENOUnderlyingAssetChartInfo chartInfo = new CALNENOUnderlyingAssetChartInfo();
						if (ReadData())
						{
							float rate = base.DataIn.ReadFloat();
							// The rate is inverted, so 0.8 gives 1.25. A rate of 0 gives 1 instead
							// of dividing by zero.
							chartInfo.CurrencyValue = ((rate != 0f) ? (1f / rate) : 1f);
							CALNENOCandle lastCandle = new CALNENOCandle();
							lastCandle.Close = (lastCandle.Low = (lastCandle.High = (lastCandle.Open = 0.0)));
							lastCandle.Volume = 0L;
							int lpDate = 0;
							while (ReadData())
							{
								while (base.DataIn.DataAvailable())
								{
									double open = lastCandle.Open;
									double low = lastCandle.Low;
									double high = lastCandle.High;
									double close = lastCandle.Close;
									long volume = lastCandle.Volume;
									// Dates are running LP values starting from 0 for each code,
									// and every candle takes its time from the current value.
									while (base.DataIn.ReadCandle(ref lpDate, ref open, ref high, ref low, ref close, ref volume))
									{
										lastCandle.Open = open;
										lastCandle.High = high;
										lastCandle.Low = low;
										lastCandle.Close = close;
										lastCandle.Volume = volume;
										CALNENOCandle newCandle = new CALNENOCandle();
										newCandle.Open = lastCandle.Open;
										newCandle.High = lastCandle.High;
										newCandle.Low = lastCandle.Low;
										newCandle.Close = lastCandle.Close;
										newCandle.Volume = lastCandle.Volume;
										newCandle.Time = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
										candleList.Add(newCandle);
									}
								}
							}
							chartInfo.CandleChartData = candleList;
							chartInfo.UnderlyingWPK = underlyingWpk;
							// An entry is added only when the first ReadData for that code
							// succeeds, so codes without a reply are left out.
							chartInfos.Add(chartInfo);
							result = true;
						}
					}
				}
				catch (Exception)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Single-code form of the bulk method. chartInfo.CandleChartData must already be a list,
		/// because candles are appended to it. Exceptions are swallowed, so result is true only
		/// after every block has been decoded.
		/// </summary>
		internal bool GetOSBasisJahresDaten(string WPKBasis, ref CALNENOUnderlyingAssetChartInfo chartInfo)
		{
			bool result = false;
			if (base.SessionInfo.Invalid)
			{
				result = false;
			}
			else
			{
				try
				{
					OpenRequest(CALNENORequests.Chart, (int)CALNENOChartRequestCommands.LoadOSBasisChartDaten);
					base.DataOut.WriteString(WPKBasis);
					WriteData();
					if (ReadData())
					{
						float rate = base.DataIn.ReadFloat();
						chartInfo.CurrencyValue = ((rate != 0f) ? (1f / rate) : 1f);
						chartInfo.UnderlyingWPK = WPKBasis;
						CALNENOCandle lastCandle = new CALNENOCandle();
						lastCandle.Close = (lastCandle.Low = (lastCandle.High = (lastCandle.Open = 0.0)));
						lastCandle.Volume = 0L;
						int lpDate = 0;
						while (ReadData())
						{
							while (base.DataIn.DataAvailable())
							{
								double open = lastCandle.Open;
								double low = lastCandle.Low;
								double high = lastCandle.High;
								double close = lastCandle.Close;
								long volume = lastCandle.Volume;
								while (base.DataIn.ReadCandle(ref lpDate, ref open, ref high, ref low, ref close, ref volume))
								{
									lastCandle.Open = open;
									lastCandle.High = high;
									lastCandle.Low = low;
									lastCandle.Close = close;
									lastCandle.Volume = volume;
									CALNENOCandle newCandle = new CALNENOCandle();
									newCandle.Open = lastCandle.Open;
									newCandle.High = lastCandle.High;
									newCandle.Low = lastCandle.Low;
									newCandle.Close = lastCandle.Close;
									newCandle.Volume = lastCandle.Volume;
									newCandle.Time = TPRLPDateTimeConverter.LPDate2DateTime(lpDate);
									chartInfo.CandleChartData.Add(newCandle);
								}
							}
						}
						result = true;
					}
				}
				catch (Exception)
				{
				}
			}
			return result;
		}
	}
}
