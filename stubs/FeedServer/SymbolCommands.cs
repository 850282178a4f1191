// Stand-in for the CALNENO feed server: the symbol commands of request WPSuche (search, batch search,
// symbols and price updates by symbol number), answered as CALNENOSymbolListContentRequest reads them.
// LoadOptionsMatrix is served by OptionsCommands.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeedServer
{
	public static class SymbolCommands
	{
		public const byte LoadEntries = 1, MultiSearchSymbols = 48, LoadSymbolsBySymbolNoList = 132, LoadSymbolPriceUpdateBySymbolNoList = 133;
		// CALNENOSearchTypes
		public const byte Symbol_ISIN_Name = 0, Symbol = 1, Name = 2, ISIN = 4, SymbolNo = 6, Symbol_Equal = 11, WPKMultiSearch = 12;
		/// <summary>The search type that ends the searches of MultiSearchSymbols.</summary>
		public const byte EndOfSearches = 200;

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case LoadEntries:
					SendSymbols(c, Search(c.ReadBlock()));
					break;
				case MultiSearchSymbols: ServeMultiSearch(c); break;
				case LoadSymbolsBySymbolNoList:
					SendSymbols(c, ReadSymbolNos(c).Select(Store.Find).Where(i => i != null));
					break;
				case LoadSymbolPriceUpdateBySymbolNoList:
					c.SendList(ReadSymbolNos(c).Select(Store.Find).Where(i => i != null), WritePriceUpdate);
					break;
			}
		}

		/// <summary>One search a block (type, security type, exchange, text) up to the block of type 200, then one symbol list a search.</summary>
		private static void ServeMultiSearch(Connection c)
		{
			var results = new List<List<Instrument>>();
			for (BlockReader r = c.ReadBlock(); r != null; r = c.ReadBlock())
			{
				List<Instrument> found = Search(r);
				if (found == null)
					break;
				results.Add(found);
			}
			foreach (List<Instrument> found in results)
				SendSymbols(c, found);
		}

		/// <summary>The instruments that a search block asks for; null for the block that ends a batch search.</summary>
		private static List<Instrument> Search(BlockReader r)
		{
			byte type = r.ReadByte();
			short securityType = r.ReadShort();
			short exchange = r.ReadShort();
			string text = r.ReadString().Trim();
			if (type == EndOfSearches)
				return null;
			return Store.Instruments.Values
				.Where(i => Matches(i, type, text))
				.Where(i => securityType == 0 || i.SecurityType == securityType)
				.Where(i => exchange == 0 || i.Exchange == exchange)
				.ToList();
		}

		private static bool Matches(Instrument i, byte type, string text)
		{
			if (text.Length == 0)
				return false;
			switch (type)
			{
				case Symbol_ISIN_Name:
					return StartsWith(i.Symbol, text) || Same(i.ISIN, text) || Same(i.WKN, text)
						|| i.Name.Contains(text, StringComparison.OrdinalIgnoreCase);
				case Symbol: return StartsWith(i.Symbol, text);
				case Name: return i.Name.Contains(text, StringComparison.OrdinalIgnoreCase);
				case ISIN: return Same(i.ISIN, text);
				case SymbolNo: return int.TryParse(text, out int no) && i.SymbolNo == no;
				case Symbol_Equal: return i.Symbol == text;
				case WPKMultiSearch:
					return text.Split(';').Select(w => w.Trim()).Any(w => w.Length > 0 && Same(i.WKN, w));
				default: return false;
			}
		}

		private static bool StartsWith(string value, string text) { return value.StartsWith(text, StringComparison.OrdinalIgnoreCase); }
		private static bool Same(string value, string text) { return string.Equals(value, text, StringComparison.OrdinalIgnoreCase); }

		/// <summary>A block with the count, blocks of Int32 symbol numbers, then the empty block (the client's count of known symbols, 0).</summary>
		private static List<int> ReadSymbolNos(Connection c)
		{
			c.ReadBlock(); // count
			return c.ReadList(r => r.ReadInt32());
		}

		/// <summary>One symbol a block (the reader takes the rest of a block as the symbol's further sections), then the empty block.</summary>
		public static void SendSymbols(Connection c, IEnumerable<Instrument> instruments)
		{
			foreach (Instrument ins in instruments)
			{
				var w = new BlockWriter();
				SymbolRecord.Write(w, ins);
				c.Send(w);
			}
			c.SendEmpty();
		}

		/// <summary>A price update as GetSymbolPriceUpdate reads it, from the same data as SymbolRecord.</summary>
		private static void WritePriceUpdate(BlockWriter w, Instrument ins)
		{
			DateTime day = SymbolRecord.LastDay(ins);
			List<Tick> trades = SymbolRecord.TradesOf(ins, day);
			w.WriteInt32(ins.SymbolNo);
			w.WriteInt32(day == DateTime.MinValue ? 0 : Wire.LPDate(day));
			SymbolRecord.WriteLastTicksAndDay(w, ins, day, trades);
			w.WriteInt32(trades.Count);
			w.WriteInt32(0);             // open interest
		}
	}
}
