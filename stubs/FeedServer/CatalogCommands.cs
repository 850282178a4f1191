// Stand-in for the CALNENO feed server: the catalog commands of request Catalog (the tree of folders and
// catalogs, and a catalog's symbols) from data/catalogs.txt, answered as CALNENOCatalogRequest reads them.
using System.Collections.Generic;
using System.Linq;

namespace FeedServer
{
	public static class CatalogCommands
	{
		public const byte TreeStructure = 3, GetCatalogContent = 0x0A;
		private const byte EntryFolder = 0, EntryItem = 1;

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case TreeStructure: ServeTreeStructure(c); break;
				case GetCatalogContent: ServeContent(c); break;
			}
		}

		private static List<string[]> Lines(string kind)
		{
			return Store.Read("catalogs.txt").Where(f => f[0] == kind).ToList();
		}

		/// <summary>The tree entries, then the folders, then the catalogs: three lists in one conversation.</summary>
		private static void ServeTreeStructure(Connection c)
		{
			List<string[]> folders = Lines("folder"), items = Lines("item");
			var entries = folders.Select(f => (Line: f, Type: EntryFolder)).Concat(items.Select(f => (Line: f, Type: EntryItem)));
			c.SendList(entries, (w, e) => w.WriteInt32(int.Parse(e.Line[1])).WriteInt32(int.Parse(e.Line[2])).Write(e.Type).WriteInt32(int.Parse(e.Line[3])));
			c.SendList(folders, (w, f) => w.WriteInt32(int.Parse(f[1])).WriteString(f[4]));
			c.SendList(items, (w, f) => w.WriteShort(int.Parse(f[1])).WriteString(f[4]).WriteString(f[5]));
		}

		/// <summary>
		/// The catalog's symbols, one a block. Exchange and security type: 0 = any, -1 = only the symbols
		/// without one, else only the symbols with that one.
		/// </summary>
		private static void ServeContent(Connection c)
		{
			BlockReader r = c.ReadBlock();
			int catalogId = r.ReadShort();
			short exchange = r.ReadShort(), securityType = r.ReadShort();
			string[] item = Lines("item").FirstOrDefault(f => int.Parse(f[1]) == catalogId);
			IEnumerable<int> symbolNos = item == null ? Enumerable.Empty<int>() : item[6].Split(',').Select(int.Parse);
			SymbolCommands.SendSymbols(c, symbolNos.Select(Store.Find)
				.Where(ins => ins != null && Matches(ins.Exchange, exchange) && Matches(ins.SecurityType, securityType)));
		}

		private static bool Matches(short value, short filter)
		{
			return filter == 0 || (filter == -1 ? value == 0 : value == filter);
		}
	}
}
