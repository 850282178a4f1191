// Stand-in for the CALNENO feed server: the symbol commands of request WPSuche.
// (Minimal: only LoadSymbolsBySymbolNoList, for the push feed tests.)
using System.Collections.Generic;

namespace FeedServer
{
	public static class SymbolCommands
	{
		public const byte LoadSymbolsBySymbolNoList = 132;

		public static void Serve(Connection c)
		{
			switch (c.Command)
			{
				case LoadSymbolsBySymbolNoList: ServeSymbolsBySymbolNoList(c); break;
			}
		}

		/// <summary>The count block, the numbers in blocks up to the empty block; one symbol a block back, then the empty block.</summary>
		private static void ServeSymbolsBySymbolNoList(Connection c)
		{
			c.ReadBlock().ReadInt32(); // count
			var symbols = new List<int>();
			for (BlockReader r = c.ReadBlock(); r != null; r = c.ReadBlock())
				while (r.HasData)
					symbols.Add(r.ReadInt32());
			foreach (int symbolNo in symbols)
			{
				Instrument ins = Store.Find(symbolNo);
				if (ins == null)
					continue;
				var w = new BlockWriter();
				SymbolRecord.Write(w, ins);
				c.Send(w);
			}
			c.SendEmpty();
		}
	}
}
