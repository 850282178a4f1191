using System.Collections.Generic;
using System.Net;

namespace GarteTia
{
	/// <summary>
	/// Thin wrapper: every call goes to a single request object built in the constructor.
	/// </summary>
	class CALNENOUserObjectsLoader
	{
		private readonly CALNENOUserObjectsRequest _request;

		private CALNENOUserObjectsRequest Request
		{
			get { return _request; }
		}

		internal CALNENOUserObjectsLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
			_request = new CALNENOUserObjectsRequest(sessionInfo, servEndPoint);
		}

		/// <summary>
		/// Fordert ein oder mehrere Chartobjekt vom Server an...
		/// </summary>
		/// <param name="objectTypeId">Die TypId der <see cref="CALNENOUserObject">Chartobjekte</see></param>
		/// <param name="withTag"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		public bool BeginGetUserObjects(int objectTypeId, bool withTag = false, long tag = 0)
		{
			// With the defaults, withTag false and tag 0, no tag filter is asked for.
			return Request.BeginObjectLoad(objectTypeId, withTag, tag);
		}

		/// <summary>
		/// Same arguments as BeginGetUserObjects, but it calls the request's full load instead.
		/// </summary>
		public bool BeginGetFullUserObjects(int objectTypeId, bool withTag = false, long tag = 0)
		{
			return Request.BeginFullObjectLoad(objectTypeId, withTag, tag);
		}


		/// <summary>
		/// Fordert einen einzelnen <see cref="CALNENOUserObject">Chartstil</see> vom Server an...
		/// </summary>
		/// <param name="objectId">Die Id des <see cref="CALNENOUserObject">Chartstils</see></param>
		/// <returns></returns>
		public CALNENOUserObject GetUserObject(long objectId)
		{
			// Returns the request's result for one id; a separate Begin call is not used.
			return Request.GetSingleObject(objectId);
		}

		/// <summary>
		/// Liefert das nächste <see cref="CALNENOUserObject">Chartobjekt</see>.
		/// </summary>
		/// <returns></returns>
		public CALNENOUserObject GetNextUserObject()
		{
			return Request.GetNextObjectEntry();
		}

		/// <summary>
		/// Liefert das nächste <see cref="CALNENOUserObject">Chartobjekt</see>.
		/// </summary>
		/// <param name="userObject">Optionale Benutzerdaten</param>
		/// <returns></returns>
		public bool GetNextUserObject(out CALNENOUserObject userObject)
		{
			// A null object means there are no more objects, so a loop ends when this returns
			// false.
			userObject = Request.GetNextObjectEntry();
			return userObject != null;
		}

		/// <summary>
		/// Fügt ein neues Chartobjekt hinzu
		/// </summary>
		/// <param name="userObject">Parameter für das neue Chartobjekt...</param>
		/// <returns></returns>
		public bool AddUserObject(ref CALNENOUserObject userObject)
		{
			// Passed by ref, so the request may replace the caller's object.
			return Request.AddUserObject(ref userObject);
		}

		/// <summary>
		/// Fügt ein neu Chartobjekt und einen korrespondierenden Baumeintrag hinzu
		/// </summary>
		/// <param name="userObject">Parameter für das neue Chartobjekt...</param>
		/// <param name="treeEntry">Parameter für den neuen Baumeintrag...</param>
		/// <returns></returns>
		public bool AddUserObjectAndTree(ref CALNENOUserObject userObject, ref CALNENOTreeEntry treeEntry)
		{
			// Both arguments are passed by ref and may be replaced by the request.
			return Request.AddUserObjectAndTree(ref userObject, ref treeEntry);
		}

		/// <summary>
		/// Fügt eine neu Chartobjekte und korrespondierende Baumeinträge hinzu
		/// </summary>
		/// <param name="userObjects">Parameter für die neuen Chartobjekte...</param>
		/// <param name="treeEntries">Parameter für die neuen Baumeinträge..</param>
		/// <returns></returns>
		public bool AddUserObjectAndTree(List<CALNENOUserObject> userObjects, List<CALNENOTreeEntry> treeEntries)
		{
			// The list overload gets no ref, so results can only come back through the list
			// contents.
			return Request.AddUserObjectAndTree(userObjects, treeEntries);
		}

		/// <summary>
		/// Updated einen Chartobjekt
		/// </summary>
		/// <param name="userObject"></param>
		/// <returns></returns>
		public bool UpdateUserObject(CALNENOUserObject userObject)
		{
			return Request.UpdateUserObject(userObject);
		}

		/// <summary>
		/// Overloads: a string argument changes the name, a long changes the tag. An int literal
		/// picks the long overload.
		/// </summary>
		public bool UpdateUserObject(long objectId, string newName)
		{
			return Request.UpdateUserObject(objectId, newName);
		}

		public bool UpdateUserObject(long objectId, long newTag)
		{
			return Request.UpdateUserObject(objectId, newTag);
		}

		/// <summary>
		/// Löscht einen Eintrag im Baum
		/// </summary>
		/// <param name="entryId">Die ID des betreffenden Eintrags</param>
		public bool DeleteUserObject(long entryId)
		{
			return Request.DeleteUserObject(entryId);
		}

		/// <summary>
		/// Erzeugt einen neuen vorbelegten <see cref="CALNENOUserObject">Eintrag</see>.
		/// </summary>
		/// <returns>Der neue Eintrag</returns>
		public CALNENOUserObject CreateUserObject()
		{
			// Built locally; nothing is sent until AddUserObject is called.
			return new CALNENOUserObject();
		}

		/// <summary>
		/// Erzeugt einen neuen vorbelegten <see cref="CALNENOTreeEntry">Baumeintrag</see>.
		/// </summary>
		/// <returns>Der neue Eintrag</returns>
		public CALNENOTreeEntry CreateTreeEntry()
		{
			// Same as the tree loader's CreateTreeEntry, so callers of this loader need no second
			// loader.
			return new CALNENOTreeEntry();
		}
	}
}
