/*
 * Sends watchlist add, rename and delete commands to the server and returns the integer the server
 * replies with. Each call runs the same steps in order: check the session, call OpenRequest with
 * the command, write the arguments, call WriteData, then call ReadInt32.
 */
using System.Net;


namespace GarteTia {
	internal class CALNENOListenRequest : CALNENORequest {
		#region Constructor/Destructor -----------------------

		public CALNENOListenRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
			: base(sessionInfo, servEndPoint) {
		}
		#endregion

		#region Watchlist Methods ----------------------------
		public int AddList(string name, int CatalogID) {
			int newListId = -1;

			// With an invalid session, -1 is returned and nothing is sent.
			if (SessionInfo.Invalid)
				newListId = -1;
			else {
				OpenRequest(CALNENORequests.WatchListen, (int)CALNENOListenRequestCommands.AddList, false);
				DataOut.WriteString(name);
				DataOut.WriteInt32(CatalogID);
				WriteData();
				newListId = ReadInt32();
			}

			return newListId;
		}

		public int RenameList(int ListID, string name) {
			int Error = -1;

			if (SessionInfo.Invalid)
				Error = -1;
			else {
				OpenRequest(CALNENORequests.WatchListen, (int)CALNENOListenRequestCommands.RenameList, false);
				// ListID is sent in compressed form here and in DeleteList, while CatalogID in
				// AddList is sent as a plain 32-bit integer.
				DataOut.WriteInt32Compress(ListID);
				DataOut.WriteString(name);
				WriteData();
				Error = ReadInt32();
			}

			return Error;
		}

		public int DeleteList(int ListID) {
			int Error = -1;

			if (SessionInfo.Invalid)
				Error = -1;
			else {
				OpenRequest(CALNENORequests.WatchListen, (int)CALNENOListenRequestCommands.DeleteList, false);
				DataOut.WriteInt32Compress(ListID);
				WriteData();
				Error = ReadInt32();
			}

			return Error;
		}

		#endregion
	}
}
