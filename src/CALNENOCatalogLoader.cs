using System;
using System.Collections.Generic;
using System.Net;

namespace GarteTia
{
    /// <summary>
    /// Public entry point for catalog data. It can only be created inside the assembly, and all
    /// calls go through one CALNENOCatalogRequest.
    /// </summary>
    public class CALNENOCatalogLoader
    {
        private readonly CALNENOCatalogRequest _request;

        private CALNENOCatalogRequest Request
        {
            get { return _request; }
        }

        #region Methoden auf Ganzen Katalog

        /// <summary>
        ///  Holt alle Kataloge mit ihren Strukturen
        /// </summary>
        /// <param name="CatStuct">Enthält alle Strukturen</param>
        /// <param name="CatFolder">Enthält alle Strukturen</param>
        /// <param name="CatItems">Enthält alle Strukturen</param>
        /// <returns>Wenn true, dann war die Anfrage erfolgreich</returns>
        public bool GetCatalogStructure(ref List<CALNENOCatalogEntry> CatStuct, ref Dictionary<Int64, CALNENOCatalogFolder> CatFolder, ref Dictionary<Int64, CALNENOCatalogItem> CatItems)
        {
            // Structure, folders and items are read in this order from one server response. Each
            // later phase starts only if the earlier ones read without an exception. Results are
            // appended to the passed collections, which must not be null and are not cleared.
            bool rt = false;
            if (_request.BeginGetCatalogStructure())
            {
                CALNENOCatalogEntry entry = _request.GetNextCatalogStructure();
                while (entry != null)
                {
                    CatStuct.Add(entry);
                    entry = _request.GetNextCatalogStructure();
                }

            }
            if (_request.BeginGetCatalogFolder())
            {
                CALNENOCatalogFolder folder = _request.GetNextCatalogFolder();
                while (folder != null)
                {
                    // A duplicate folder Id makes Dictionary.Add throw, and the exception leaves
                    // this method.
                    CatFolder.Add(folder.Id, folder);
                    folder = _request.GetNextCatalogFolder();
                }

            }
            if (_request.BeginGetCatalogItem())
            {
                CALNENOCatalogItem i = this._request.GetNextCatalogItem();
                while (i != null)
                {
                    CatItems.Add(i.Id, i);
                    i = _request.GetNextCatalogItem();
                }
                // GetNextCatalogItem clears the request's flags on every call that does not throw.
                // So BeginGetCatalogItem is false here, and rt true, unless the last read threw.
                rt = !_request.BeginGetCatalogItem(); // erst am Ende der Elemente sind die Flags zurückgesetzt
            }
            return rt;
        }

        /// <summary>
        /// Returns an empty list when the request cannot be started. A symbol that fails to load
        /// ends the list early.
        /// </summary>
        public CALNENOSymbolList GetCatalogContent(Int64 catalogID)
        {
            CALNENOSymbolList list = new CALNENOSymbolList();
            // Uses the default -1 for exchange and security type, so no filter is applied.
            if (_request.BeginGetCatalogContent(catalogID))
            {
                CALNENOSymbol sym = _request.GetNextCatalogContent();
                while (sym != null)
                {
                    list.Add(sym);
                    sym = _request.GetNextCatalogContent();
                }
            }

            return list;
        }

        #endregion


        #region Methoden auf Details

        internal CALNENOCatalogLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        {
            _request = new CALNENOCatalogRequest(sessionInfo, servEndPoint);
        }

        /// <summary>
        /// Must be called first; folder and item reads only succeed after the tree was read without
        /// an exception.
        /// </summary>
        public bool BeginGetCatalogStructure()
        {
            return this.Request.BeginGetCatalogStructure();
        }

        /// <summary>
        /// Holt Informationen zur Katalogstruktur
        /// </summary>
        /// <param name="catalogEntry">Enthällt die angefragte Information</param>
        /// <returns>Gibt an, ob der Aufruf erfolgreich war</returns>
        public bool GetNextCatalogStructure(out CALNENOCatalogEntry catalogEntry)
        {
            // Null, and so false, comes both at the end of the data and after a read error. The
            // request's flags tell these apart.
            catalogEntry = this.Request.GetNextCatalogStructure();
            return catalogEntry != null;
        }

        public bool BeginGetCatalogFolder()
        {
            return this.Request.BeginGetCatalogFolder();
        }

        /// <summary>
        /// Holt Informationen zu einem Katalogordner
        /// </summary>
        /// <param name="catalogFolder">Enthält die angefragten Informationen zum Ordner</param>
        /// <returns>Gibt an, ob der Aufruf erfolgreich war</returns>
        public bool GetNextCatalogFolder(out CALNENOCatalogFolder catalogFolder)
        {
            catalogFolder = this.Request.GetNextCatalogFolder();
            return catalogFolder != null;
        }

        /// <summary>
        /// Leitet die Abfrage weiterer KatalogItems ein
        /// </summary>
        /// <returns>Gibt an, ob der Aufruf erfolgreich war</returns>
        public bool BeginGetCatalogItem()
        {
            return this.Request.BeginGetCatalogItem();
        }

        /// <summary>
        /// Holt Informationen zu einem Katalogelement
        /// </summary>
        /// <param name="catalogItem">Enthält die angefragten Informationen</param>
        /// <returns>Gibt an, ob der Aufruf erfolgreich war</returns>
        public bool GetNextCatalogItem(out CALNENOCatalogItem catalogItem)
        {
            catalogItem = this.Request.GetNextCatalogItem();
            return catalogItem != null;
        }

        /// <summary>
        /// Leitet den Abruf des Inhaltes eines Katalogordners ein.
        /// </summary>
        /// <param name="catalogId">Die ID des Katalogs, dessen Inhalt geladen werden soll</param>
        /// <param name="exchangeId">Ist der Parameter auf 0 gesetzt, so werden nur die Handelsplatzunabhängigen Symbole zurückgegeben. Ist der Parameter auf -1 gesetzt, so wird der Parameter nicht berücksichtigt und alle Symbole werden zurückgegeben. Ist der Parameter größer als 0, so werden die Symbole am entsprechenden Handelsplatz zurückgegeben.</param>
        /// <param name="securityTypeId">Ist der Parameter auf 0 gesetzt, so werden nur die SecuritygruppenId unabhängigen Symbole zurückgegeben. Ist der Parameter auf -1 gesetzt, so wird der Parameter nicht berücksichtigt und alle Symbole werden zurückgegeben. Ist der Parameter größer als 0, so werden die Symbole mit der entsprechenden Gruppenzughörigkeit zurückgegeben.</param>
        /// <returns>True bei Erfolg</returns>
        internal bool BeginGetCatalogContent(Int64 catalogId, short exchangeId = -1, short securityTypeId = -1)
        {
            return _request.BeginGetCatalogContent(catalogId, exchangeId, securityTypeId);
        }

        /// <summary>
        /// Holt Informationen zu einem Symbol   im Katalogordner
        /// </summary>
        /// <returns>Das angeforderte Symbol oder null</returns>
        internal CALNENOSymbol GetNextCatalogContent()
        {
            return _request.GetNextCatalogContent();
        }

        #endregion
    }

}
