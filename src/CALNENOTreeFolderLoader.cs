using System.Net;

namespace GarteTia
{
	/// <summary>
	/// Struktur für einen Baumordner
	/// </summary>
	class CALNENOTreeFolderLoader
	{
		/// <summary>
		/// Every call goes through this one request object, so a load and the reads that follow
		/// share one stream.
		/// </summary>
		private readonly CALNENOTreeFolderRequest _request;

		internal CALNENOTreeFolderLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
			_request = new CALNENOTreeFolderRequest(sessionInfo, servEndPoint);
		}

		/// <summary>
		/// Lädt alle alle Bäume eines gegebenen Types vom Server...
		/// </summary>
		/// <param name="objectTypeId">Typ...</param>
		/// <returns>Ein Erfolgswert</returns>
		public bool BeginGetTreeNodes(int objectTypeId)
		{
			// Only opens the load and writes the type id. The folders are then pulled one at a
			// time through GetNextFolder.
			return _request.BeginNodeLoad(objectTypeId);
		}

		/// <summary>
		/// fordert den nächsten <see cref="CALNENOTreeFolder">Ordner</see> an...
		/// </summary>
		/// <returns>Der nächste Ordner</returns>
		public CALNENOTreeFolder GetNextFolder()
		{
			return _request.GetNextNodeEntry();
		}

		/// <summary>
		/// fordert die nächste <see cref="CALNENOTreeFolder">Baumstruktur</see> an...
		/// </summary>
		/// <param name="treeFolder">Optionale Benutzerdaten</param>
		/// <returns>Ein Erfolgswert</returns>
		public bool GetNextFolder(out CALNENOTreeFolder treeFolder)
		{
			treeFolder = _request.GetNextNodeEntry();
			// A null folder means either the end of the data or a failed read. Both cases return
			// false.
			return treeFolder != null;
		}

		/// <summary>
		/// Fügt einen neuen Baumordner hinzu
		/// </summary>
		/// <param name="treeFolder">Parameter für den neuen Baumordner</param>
		/// <returns></returns>
		public bool AddTreeFolder(ref CALNENOTreeFolder treeFolder)
		{
			// On success the id assigned by the server is written back into treeFolder.NodeId.
			return _request.AddTreeFolder(ref treeFolder);
		}

		/// <summary>
		/// Updated einen Baumordner
		/// </summary>
		/// <param name="treeFolder"></param>
		/// <returns></returns>
		public bool UpdateTreeFolder(CALNENOTreeFolder treeFolder)
		{
			return _request.UpdateTreeFolder(treeFolder);
		}

		/// <summary>
		/// Löscht einen Eintrag im Baum
		/// </summary>
		/// <param name="entryId">Die ID des betreffenden Eintrags</param>
		public bool DeleteTreeFolder(long entryId)
		{
			return _request.DeleteTreeNode(entryId);
		}

		/// <summary>
		/// Erzeugt einen neuen vorbelegten <see cref="CALNENOTreeFolder">Baumeintrag</see>.
		/// </summary>
		/// <returns>Der neue Eintrag</returns>
		public CALNENOTreeFolder CreateTreeFolder()
		{
			// Only builds the object locally. Nothing reaches the server until AddTreeFolder is
			// called.
			return new CALNENOTreeFolder();
		}
	}
}
