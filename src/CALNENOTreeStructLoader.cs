using System.Net;

namespace GarteTia
{
	/// <summary>
	/// Thin wrapper: every call goes to a single request object built in the constructor.
	/// </summary>
	class CALNENOTreeStructLoader
	{
		private readonly CALNENOTreeStructRequest _request;

		private CALNENOTreeStructRequest Request
		{
			get { return _request; }
		}

		internal CALNENOTreeStructLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
			// The session and endpoint go only to the request; the loader keeps no copy.
			_request = new CALNENOTreeStructRequest(sessionInfo, servEndPoint);
		}

		/// <summary>
		/// Fordert eine oder mehrere Baumstruktur vom Server an...
		/// </summary>
		/// <param name="objectTypeId">Typ der Baumstruktur(en)</param>
		/// <returns></returns>
		public bool BeginGetTreeStruct(int objectTypeId)
		{
			// Returns the request's result; callers read entries with GetNextTreeStruct
			// afterwards.
			return Request.BeginTreeLoad(objectTypeId);
		}

		/// <summary>
		/// Liefert den nächsten Eintrag einer <see cref="CALNENOTreeEntry">TreeStruktur</see>.
		/// </summary>
		public CALNENOTreeEntry GetNextTreeStruct()
		{
			return Request.GetNextTreeEntry();
		}

		/// <summary>
		/// Liefert den nächsten Eintrag einer <see cref="CALNENOTreeEntry">TreeStruktur</see>.
		/// </summary>
		/// <param name="treeEntry">Optionale Benutzerdaten</param>
		/// <returns></returns>
		public bool GetNextTreeStruct(out CALNENOTreeEntry treeEntry)
		{
			// A null entry means there are no more entries, so a loop ends when this returns
			// false.
			treeEntry = Request.GetNextTreeEntry();
			return treeEntry != null;
		}

		/// <summary>
		/// Fügt einen neuen Eintrag im Baum hinzu
		/// </summary>
		/// <param name="treeEntry">Parameter für den neuen Eintrag..</param>
		/// <returns></returns>
		public bool AddTreeStruct(ref CALNENOTreeEntry treeEntry)
		{
			// Passed by ref, so the request may replace the caller's entry.
			return Request.AddTreeEntry(ref treeEntry);
		}

		/// <summary>
		/// Updated einen Eintrag im Baum
		/// </summary>
		/// <param name="treeEntry"></param>
		/// <returns></returns>
		public bool UpdateTreeStruct(CALNENOTreeEntry treeEntry)
		{
			return Request.UpdateTreeEntry(treeEntry);
		}

		/// <summary>
		/// Löscht einen Eintrag im Baum
		/// </summary>
		/// <param name="entryId">Die ID des betreffenden Eintrags</param>
		public bool DeleteTreeStruct(long entryId)
		{
			return Request.DeleteTreeEntry(entryId);
		}

		/// <summary>
		/// Erzeugt einen neuen vorbelegten <see cref="CALNENOTreeEntry">Baumeintrag</see>.
		/// </summary>
		/// <returns>Der neue Eintrag</returns>
		public CALNENOTreeEntry CreateTreeEntry()
		{
			// Built locally; nothing is sent to the server until AddTreeStruct is called.
			return new CALNENOTreeEntry();
		}
	}
}
