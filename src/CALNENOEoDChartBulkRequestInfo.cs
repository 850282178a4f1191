/*
 * Describes one entry of a bulk end-of-day chart request: the symbol number, the Amount value and
 * the start date, all set by the constructor and still publicly writable.
 */
using System;

namespace GarteTia
{
	
	public class CALNENOEoDChartBulkRequestInfo
	{
		//Public attributes
		public int SymbolNo { set; get; }
		public int Amount { set; get; }
		public DateTime StartDate { set; get; }
		
		//Constructor
		public CALNENOEoDChartBulkRequestInfo(int _SymbolNo, int _Amount, DateTime _StartDate)
		{
		  SymbolNo = _SymbolNo;
		  Amount = _Amount;
		  StartDate = _StartDate;
		}
	}
}
