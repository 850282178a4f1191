using System;
using System.Net;

namespace GarteTia
{
    /// <summary>
    /// The tree structure, then folders, then items arrive in one response stream. The two flags
    /// record how far reading got without an exception.
    /// </summary>
    internal class CALNENOCatalogRequest : CALNENORequest
    {
        private bool _groupStructureWasSuccessfull;
        private bool _catalogueFolderWereSuccessfull;

        private bool GroupStructureWasSuccessfull
        {
            get { return _groupStructureWasSuccessfull; }
            set { _groupStructureWasSuccessfull = value; }
        }

        private bool CatalogueFolderWereSuccessfull
        {
            get { return _catalogueFolderWereSuccessfull; }
            set { _catalogueFolderWereSuccessfull = value; }
        }

        /// <summary>
        /// Fixed widths passed to ReadString; they must match the server's record layout.
        /// </summary>
        private const byte SIZE_FOLDER_NAME = 51; //Stringlänge des Strings für den Ordner-Namen
        private const int SIZE_FOLDER_DESCRIPTION = 1024; //Stringlänge des Strings für die Ordner-Beschreibung

        private const byte SIZE_ITEM_NAME = 51; //Stringlänge des Strings für Name
        private const int SIZE_ITEM_DESCRIPTION = 1024; //Stringlänge des Strings für die Description
        private const int SIZE_ITEM_TAG = 1024; //Stringlänge des Strings für Tag



        #region Konstruktoren
        public CALNENOCatalogRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {
        }


        #endregion

        #region Globale Kataloginformationen

        /// <summary>
        /// Abruf der Kataloge im Tree (Baumstruktur)
        /// </summary>
        public bool BeginGetCatalogStructure()
        {
            // Resetting both flags here means folders and items cannot be read on from an earlier,
            // half-read response.
            if (SessionInfo.Invalid)
                return false;

            GroupStructureWasSuccessfull = false;
            CatalogueFolderWereSuccessfull = false;

            OpenRequest(CALNENORequests.Catalog, (int)CALNENOCatalogRequestCommands.TreeStructure);
            return true;
        }

        /// <summary>
        /// Lesen der Daten aus dem Catalog Tree systeminern
        /// </summary>
        public CALNENOCatalogEntry GetNextCatalogStructure()
        {
            CALNENOCatalogEntry Entry = null;
            try
            {
                // ReadData fetches the next packet only once the current one is used up. No data
                // afterwards marks the end, and null is returned.
                if (!DataIn.DataAvailable())
                    ReadData();

                if (DataIn.DataAvailable())
                {
                    Entry = new CALNENOCatalogEntry();

                    Entry.Id = DataIn.ReadInt32();
                    Entry.ParentId = DataIn.ReadInt32();
                    Entry.EntryType = (CALNENOCatalogTreeEntryTypes)DataIn.ReadByte();
                    Entry.Position = DataIn.ReadInt32();
                }
            }
            catch (Exception) { GroupStructureWasSuccessfull = false; return null; }

            // Also set when null is returned at the end, so a finished tree counts as success.
            // Only an exception clears it.
            GroupStructureWasSuccessfull = true;
            return Entry;
        }

        #endregion

        #region Informationen zum Katalogornder

        public bool BeginGetCatalogFolder()
        {

            // Sends nothing. Folders are read on from the response opened by
            // BeginGetCatalogStructure.
            return (SessionInfo.Valid && GroupStructureWasSuccessfull);
        }

        public CALNENOCatalogFolder GetNextCatalogFolder()
        {
            CALNENOCatalogFolder Folder = null;
            try
            {
                if (!DataIn.DataAvailable())
                    ReadData();

                if (DataIn.DataAvailable())
                {
                    Folder = new CALNENOCatalogFolder();

                    Folder.Id = DataIn.ReadInt32();
                    Folder.Name = DataIn.ReadString(SIZE_FOLDER_NAME);
                    // Description is not read from the stream and is always empty.
                    Folder.Description = "";
                }
            }
            catch (Exception) { CatalogueFolderWereSuccessfull = false; return null; }

            CatalogueFolderWereSuccessfull = true;
            return Folder;
        }

        #endregion

        #region Informationen zu den Katalogelementen

        public bool BeginGetCatalogItem()
        {
            // Items need both earlier phases to have finished without an exception.
            return (SessionInfo.Valid && GroupStructureWasSuccessfull && CatalogueFolderWereSuccessfull);
        }

        public CALNENOCatalogItem GetNextCatalogItem()
        {
            CALNENOCatalogItem Item = null;
            try
            {
                if (!DataIn.DataAvailable())
                    ReadData();

                if (DataIn.DataAvailable())
                {
                    Item = new CALNENOCatalogItem();

                    // The Id is read as an unsigned short. The first name-sized string is skipped
                    // and only the second becomes Name.
                    Item.Id = DataIn.ReadShortUnsigned();
                    DataIn.ReadString(SIZE_ITEM_NAME);
                    Item.Name = DataIn.ReadString(SIZE_ITEM_NAME);
                    Item.Description = "";
                    Item.Tag = "";
                }
            }
            catch (Exception) { return null; } // die Flags bleiben gesetzt: die Elemente wurden nicht bis zum Ende gelesen

            // Reached on every normal return, including one that yields an item, so the flags are
            // cleared after the first read that does not throw.
            GroupStructureWasSuccessfull = false;
            CatalogueFolderWereSuccessfull = false;
            return Item;
        }
        #endregion

        #region Katalogordner Inhalt

        /// <param name="catalogId">Die ID des Katalogs, dessen Inhalt geladen werden soll</param>
        /// <param name="exchangeId">Ist der Parameter auf 0 gesetzt, so werden nur die Handelsplatzunabhängigen Symbole zurückgegeben. Ist der Parameter auf -1 gesetzt, so wird der Parameter nicht berücksichtigt und alle Symbole werden zurückgegeben. Ist der Parameter größer als 0, so werden die Symbole am entsprechenden Handelsplatz zurückgegeben.</param>
        /// <param name="securityTypeId">Ist der Parameter auf 0 gesetzt, so werden nur die SecuritygruppenId unabhängigen Symbole zurückgegeben. Ist der Parameter auf -1 gesetzt, so wird der Parameter nicht berücksichtigt und alle Symbole werden zurückgegeben. Ist der Parameter größer als 0, so werden die Symbole mit der entsprechenden Gruppenzughörigkeit zurückgegeben.</param>
        public bool BeginGetCatalogContent(Int64 catalogId, short exchangeId = -1, short securityTypeId = -1)
        {
            if (SessionInfo.Invalid)
                return false;

            try
            {
                OpenRequest(CALNENORequests.Catalog, (int)CALNENOCatalogRequestCommands.GetCatalogContent);
                // The catalog id is written as a short.
                DataOut.WriteShort((short)catalogId);
                // Filter encoding on the wire: caller -1 (no filter) is sent as 0, caller 0 is
                // sent as -1, and any other value is sent unchanged. securityTypeId below follows
                // the same rule.
                if (exchangeId == -1)
                    DataOut.WriteShort(0);
                else
                {
                    if (exchangeId == 0)
                        DataOut.WriteShort(-1);
                    else
                        DataOut.WriteShort(exchangeId);
                }
                if (securityTypeId == -1)
                    DataOut.WriteShort(0);
                else
                {
                    if (securityTypeId == 0)
                        DataOut.WriteShort(-1);
                    else
                        DataOut.WriteShort(securityTypeId);
                }
                WriteData();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nächstes Katalog Symbol auslesen
        /// </summary>
        public CALNENOSymbol GetNextCatalogContent()
        {
            if (!DataIn.DataAvailable())
                ReadData();

            if (DataIn.DataAvailable())
            {
                CALNENOSymbol symTemp = new CALNENOSymbol();

                // A symbol that fails to load is returned as null, which the loader's loop treats
                // as the end of the list.
                if (!SymbolKursStreamHelper.LoadSymbol(symTemp, DataIn))
                    symTemp = null;

                return symTemp;
            }
            else
            {
                return null;
            }
        }

        #endregion

    }
}
