/*
 * Manages a user's watch lists. A dictionary keyed by list id creates, renames and deletes lists
 * on the server before it changes its own entries, and each watch list adds or removes symbols
 * through the server connection. Both reach that connection through a WeakReference, so every
 * operation first checks that the reference is alive and otherwise returns false or null without
 * contacting the server. Local state changes only after the server reports success. Renaming a
 * single list goes through the user info's dictionary, so the duplicate-name check there also
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteTia
{
	public class CALNENOWatchListDict : Dictionary<long, CALNENOWatchList>
	{
		/// <summary>
		/// Weak, so the dictionary does not keep the server connection alive; when it is null or
		/// its target has been collected, every server call here is skipped.
		/// </summary>
		internal WeakReference _connection;

		/// <summary>
		/// Fails without contacting the server if any list already has NewName; the check is an
		/// exact, case-sensitive ==, so renaming a list to its own current name also returns false.
		/// A server result of 0 counts as success, and only then is the local Name updated, and
		/// only if Id is a key. For example, renaming id 5 to a name held by id 7 returns false.
		/// </summary>
		public bool RenameWatchList(int Id, string NewName)
		{
			bool resProc = false;
			//new name already exists?
			if (this.Values.FirstOrDefault(x => x.Name == NewName) == null)
			{
				if (_connection != null && _connection.IsAlive)
				{
					var req = new CALNENOListenRequest((_connection.Target as CALNENOServerConnection).SessionInfo, ((_connection.Target as CALNENOServerConnection))._servEndPoint);
					resProc = req.RenameList(Id, NewName) == 0;
				}
				CALNENOWatchList list;
				if (resProc && this.TryGetValue(Id, out list))
				{
					list.Name = NewName;
				}
			}
			return resProc;
		}

		/// <summary>
		/// Returns the new list, or null on a duplicate name, a dead connection or a server
		/// failure. A nonzero CatalogID sets the show-in-tree-view flag, so IsKatalog becomes true;
		/// with 0, Flags stays 0. The new list gets its own weak reference to the same connection
		/// and is stored under the id from the server; Dictionary.Add throws if that id is already
		/// a key.
		/// </summary>
		public CALNENOWatchList AddWatchList(string NewName, int CatalogID = 0)
		{
			bool resProc = false;
			int newID = 0;
			CALNENOWatchList watchList = null;

			//new name already exists?
			if (this.Values.FirstOrDefault(x => x.Name == NewName) == null)
			{
				if (_connection != null && _connection.IsAlive)
				{
					var req = new CALNENOListenRequest((_connection.Target as CALNENOServerConnection).SessionInfo, ((_connection.Target as CALNENOServerConnection))._servEndPoint);
					newID = req.AddList(NewName, CatalogID);
					// The server's returned id serves as the success signal: 0 means failure, and
					// it also stays 0 when the connection is gone, so nothing is added.
					resProc = newID != 0;
				}
				if (resProc)
				{
					watchList = new CALNENOWatchList
					{
						Id = newID,
						Name = NewName,
						Flags = CatalogID == 0 ? 0 : (uint)WatchListFlags.CALNENO_LISTEN_FLAG_SHOW_IN_TREE_VIEW,
						KatalogID = CatalogID,
						_connection = new WeakReference(_connection.Target as CALNENOServerConnection)
					};
					this.Add(watchList.Id, watchList);
				}
			}
			return watchList;
		}

		/// <summary>
		/// Only ids already held locally are sent to the server. A server result of 0 means
		/// success, after which the entry is removed and the result of Remove becomes the return
		/// value.
		/// </summary>
		public bool DeleteWatchList(int Id)
		{
			bool resProc = false;
			CALNENOWatchList list;
			if (this.TryGetValue(Id, out list))
			{
				if (_connection != null && _connection.IsAlive)
				{
					var req = new CALNENOListenRequest((_connection.Target as CALNENOServerConnection).SessionInfo, ((_connection.Target as CALNENOServerConnection))._servEndPoint);
					resProc = req.DeleteList(Id) == 0;
				}
				if (resProc)
				{
					resProc = this.Remove(Id);
				}
			}
			return resProc;
		}
	}

	public class CALNENOWatchList
	{
		/// <summary>
		/// Each list holds its own weak reference to the connection, so a list outlives nothing it
		/// depends on and fails quietly once the connection is gone.
		/// </summary>
		internal WeakReference _connection;

		public int Id { get; internal set; }

		public string Name { get; internal set; }

		/// <summary>
		/// Delegates to the WatchLists dictionary of the current user info rather than to itself,
		/// so the duplicate-name check and the server call happen there; this object's Name changes
		/// only if it is the instance stored in that dictionary under its Id.
		/// </summary>
		public bool Rename(string NewName)
		{
			bool resProc = false;
			if (_connection != null && _connection.IsAlive)
			{
				CALNENOUserInfo userInfo = (_connection.Target as CALNENOServerConnection).GetUserInfo();
				if (userInfo != null)
				{
					resProc = userInfo.WatchLists.RenameWatchList(this.Id, NewName);
				}
			}
			return resProc;
		}

		internal uint Flags { get; set; }

		//Katalog
		public long KatalogID { get; internal set; }

		/// <summary>
		/// True when the show-in-tree-view bit is set in Flags, which AddWatchList sets for any
		/// nonzero CatalogID.
		/// </summary>
		public bool IsKatalog
		{
			get { return ((Flags & (uint)WatchListFlags.CALNENO_LISTEN_FLAG_SHOW_IN_TREE_VIEW) != 0); }
		}

		public bool IsTPW16
		{
			get { return ((Flags & (uint)WatchListFlags.CALNENO_LISTEN_FLAG_TPW_16) != 0); }
		}

		/// <summary>
		/// Adds a new symbol to an existing watchlist
		/// </summary>
		/// <param name="SymbolNo">The symbol's ID</param>
		/// <returns>A CALNENOSymbol object</returns>
		public CALNENOSymbol Add(int SymbolNo)
		{
			CALNENOSymbol result = null;
			if (_connection != null && _connection.IsAlive)
			{
				(_connection.Target as CALNENOServerConnection).AddToWatchListContent(this.Id, SymbolNo, out result);
			}
			return result;
		}

		public CALNENOSymbolList Add(List<int> symbolNoList) {
			CALNENOSymbolList result = null;
			if (_connection != null && _connection.IsAlive) {
				(_connection.Target as CALNENOServerConnection).AddToWatchListContent(this.Id, symbolNoList, out result);
			}
			return result;
		}

		/// <summary>
		/// Collects the SymbolNo of each symbol in order, duplicates included, and forwards the ids
		/// to the list overload.
		/// </summary>
		public CALNENOSymbolList Add(CALNENOSymbolList symbolList) {
			List<int> idList = new List<int>();
			foreach (CALNENOSymbol symbol in symbolList) {
				idList.Add(symbol.SymbolNo);
			}
			return this.Add(idList);
		}

		public bool Remove(long EntryNo) {
			bool result = false;
			if (_connection != null && _connection.IsAlive) {
				result = (_connection.Target as CALNENOServerConnection).DeleteFromWatchListContent(this.Id, EntryNo);
			}
			return result;
		}

		public bool Remove(List<long> EntryNoList) {
			bool result = false;
			if (_connection != null && _connection.IsAlive) {
				result = (_connection.Target as CALNENOServerConnection).DeleteFromWatchListContent(this.Id, EntryNoList);
			}
			return result;
		}

		/// <summary>
		/// Removes by WatchListEntryID, the entry's id within this list, not by SymbolNo.
		/// </summary>
		public bool Remove(CALNENOSymbol symbol) {
			return this.Remove(symbol.WatchListEntryID);
		}

		/// <summary>
		/// Skips symbols whose WatchListEntryID is 0; if all of them are skipped, an empty id list
		/// is still passed on.
		/// </summary>
		public bool Remove(CALNENOSymbolList symbolList) {
			List<long> entryIDList = new List<long>();
			foreach (CALNENOSymbol symbol in symbolList) {
				if (symbol.WatchListEntryID != 0) {
					entryIDList.Add(symbol.WatchListEntryID);
				}
			}
			return this.Remove(entryIDList);
		}

		/// <summary>
		/// Asks the connection to clear every entry of this list by its Id; returns false when the
		/// connection is gone.
		/// </summary>
		public bool RemoveAll() {
			bool result = false;
			if (_connection != null && _connection.IsAlive) {
				result = (_connection.Target as CALNENOServerConnection).DeleteAllWatchListContent(this.Id);
			}
			return result;
		}
	}
}
