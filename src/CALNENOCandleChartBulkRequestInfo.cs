/*
 * Describes one entry of a bulk candle chart request: the symbol number, the Amount value, the
 * time base in minutes and the minimum start date, all passed to the constructor and still
 * writable afterwards.
 */
using System;

namespace GarteTia
{	
	public class CALNENOCandleChartBulkRequestInfo
	{
		//Public attributes
		public int SymbolNo { set; get; }
		public int Amount { set; get; }
		public int TimeBaseInMinutes { set; get; }
		public DateTime MinimumStartDate { set; get; }

		//Constructor
		public CALNENOCandleChartBulkRequestInfo(int _SymbolNo, int _Amount, int _TimeBaseInMinutes, DateTime _MinimumStartDate)
		{
		  SymbolNo = _SymbolNo;
		  Amount = _Amount;
		  TimeBaseInMinutes = _TimeBaseInMinutes;
		  MinimumStartDate = _MinimumStartDate;
		}
	}
}
