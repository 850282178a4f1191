// Stand-in for the CALNENO feed server: the watch lists of request WatchListen (add, rename, delete, answered
// as CALNENOListenRequest reads them) and their content of request Watch (load, add, remove entries, remove all,
// answered as CALNENOSymbolListContentRequest reads them). The lists live in memory per user.
using System.Collections.Generic;
using System.Linq;

namespace FeedServer
{
	public static class WatchListCommands
	{
		// Request WatchListen
		public const byte AddList = 3, RenameList = 4, DeleteList = 5;
		// Request Watch
		public const byte DeleteEntryFromList = 5, LoadEntries = 6, DeleteAllSymbolListContent = 7, AddSymbolToList = 24;

		public static void Serve(Connection c)
		{
			if (c.RequestId == Server.WatchListen)
				ServeLists(c);
			else
				ServeContent(c);
		}

		/// <summary>Each answer is a raw Int32: the new list's id (0 = refused) for AddList, 0 = done or -1 = refused otherwise.</summary>
		private static void ServeLists(Connection c)
		{
			BlockReader r = c.ReadBlock();
			User user = c.Session.User;
			int result;
			lock (user)
			{
				switch (c.Command)
				{
					case AddList:
					{
						string name = r.ReadString();
						int catalogId = r.ReadInt32();
						result = 0;
						if (name.Length > 0 && !user.WatchLists.Any(l => l.Name == name))
						{
							var list = new WatchList { Id = Store.NextId(), Name = name, CatalogId = catalogId, Flags = catalogId == 0 ? 0u : 1u }; // 1: shown in the tree view
							user.WatchLists.Add(list);
							result = list.Id;
						}
						break;
					}
					case RenameList:
					{
						WatchList list = Find(user, r.ReadInt32());
						string name = r.ReadString();
						result = -1;
						if (list != null && name.Length > 0 && !user.WatchLists.Any(l => l != list && l.Name == name))
						{
							list.Name = name;
							result = 0;
						}
						break;
					}
					case DeleteList:
						result = user.WatchLists.Remove(Find(user, r.ReadInt32())) ? 0 : -1;
						break;
					default:
						return;
				}
			}
			c.SendRawInt32(result);
		}

		private static void ServeContent(Connection c)
		{
			User user = c.Session.User;
			WatchList list;
			lock (user)
				list = Find(user, c.ReadBlock().ReadInt32());
			switch (c.Command)
			{
				case LoadEntries:
					SendEntries(c, user, list, null);
					break;
				case AddSymbolToList:
					// Each block of symbol numbers is answered with the entries it added, then the empty block;
					// the empty block from the client ends the request.
					for (BlockReader r = c.ReadBlock(); r != null; r = c.ReadBlock())
					{
						var added = new List<long>();
						lock (user)
							while (r.HasData)
							{
								int symbolNo = r.ReadInt32();
								if (list != null && Store.Find(symbolNo) != null && user.WatchLists.Contains(list))
								{
									long entryId = Store.NextId();
									list.Entries[entryId] = symbolNo;
									added.Add(entryId);
								}
							}
						SendEntries(c, user, list, added);
					}
					break;
				case DeleteEntryFromList:
				{
					List<long> entryIds = c.ReadList(r => r.ReadInt64());
					bool done;
					lock (user)
					{
						done = list != null && user.WatchLists.Contains(list) && entryIds.All(list.Entries.ContainsKey);
						if (done)
							foreach (long entryId in entryIds)
								list.Entries.Remove(entryId);
					}
					SendResult(c, done);
					break;
				}
				case DeleteAllSymbolListContent:
				{
					bool done;
					lock (user)
					{
						done = list != null && user.WatchLists.Contains(list);
						if (done)
							list.Entries.Clear();
					}
					SendResult(c, done);
					break;
				}
			}
		}

		private static WatchList Find(User user, int listId) { return user.WatchLists.FirstOrDefault(l => l.Id == listId); }

		/// <summary>The entries (all of the list where entryIds is null) as symbols, one a block, with their entry ids; then the empty block.</summary>
		private static void SendEntries(Connection c, User user, WatchList list, List<long> entryIds)
		{
			List<KeyValuePair<long, int>> entries;
			lock (user)
				entries = list == null ? new List<KeyValuePair<long, int>>()
					: list.Entries.Where(e => entryIds == null || entryIds.Contains(e.Key)).ToList();
			foreach (KeyValuePair<long, int> entry in entries)
			{
				var w = new BlockWriter();
				SymbolRecord.Write(w, Store.Find(entry.Value), entry.Key);
				c.Send(w);
			}
			c.SendEmpty();
		}

		/// <summary>The client tests ReadResultInfo() == 0: the empty block is success, a block with the error code (-1) a failure.</summary>
		private static void SendResult(Connection c, bool done)
		{
			if (done)
				c.SendEmpty();
			else
				c.Send(new BlockWriter().WriteInt32(-1));
		}
	}
}
