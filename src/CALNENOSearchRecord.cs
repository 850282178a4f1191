/*
 * Collects the criteria for a security search. Term and UnderlyingAsset start empty instead of
 * null, while the list properties start null and the nullable bounds start without a value, so an
 * unset bound can be told apart from zero.
 */
using System.Collections.Generic;

namespace GarteTia
{

	public class CALNENOSearchRecord
	{
		public string Term { get; set; }
		public long SecurityType { get; set; }
		public long Exchange { get; set; }
		public long Country { get; set; }
		public long BaseSecurityType { get; set; }
		public string UnderlyingAsset { get; set; }
		public List<CALNENOIssuer> Issuers { get; set; }
		public List<long> Exchanges { get; set; }
		public long? DueFrom { get; set; }
		public long? DueTo { get; set; }
		public long? MinDays { get; set; }
		public long? MaxDays { get; set; }
		public bool Endless { get; set; }
		public double? TradeGreaterThan { get; set; }
		public double? MaxSpread { get; set; }
		public long? MinTrades { get; set; }
		public double? ValueFrom { get; set; }
		public double? ValueTo { get; set; }

		public byte? ProductType { get; set; }

		public List<string> WKNs { get; set; }
		public List<long> SymbolListIds { get; set; }

		/// <summary>
		/// Only the two strings are preset; Issuers, Exchanges, WKNs and SymbolListIds stay null
		/// until assigned, so readers must check them before iterating.
		/// </summary>
		public CALNENOSearchRecord()
		{
			Term = string.Empty;
			UnderlyingAsset = string.Empty;
		}
	}
}
