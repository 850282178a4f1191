/*
 * Builds binary requests for symbol lists, watchlists and security searches, sends them through
 * the request machinery inherited from CALNENORequest, and reads the replies back into symbols,
 * price updates and result codes. Each operation checks SessionInfo.Invalid, opens a request with
 * a request kind and a command number from one of the two enums, fills DataOut and pushes it with
 * WriteData, sometimes in several chunks. Some methods read their reply in the same call. The
 * Begin... methods only send, and their records are later pulled one at a time through
 * GetNextSymbol or GetSymbolPriceUpdate, which read a new block from DataIn only when the current
 * one is empty. The three certificate-style searches also turn a generic search record into a
 * filter flag word plus fixed-order fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;

namespace GarteTia
{
    /// <summary>
    /// Every method here uses the base class's SessionInfo, OpenRequest, DataOut, DataIn, WriteData
    /// and ReadData, so all traffic of one instance goes through one pair of buffers.
    /// </summary>
    internal class CALNENOSymbolListContentRequest : CALNENORequest
    {
        /// <summary>
        /// Command numbers for the WPSuche, OSSearch and SymbolListContent request kinds. Each
        /// value is cast to int and handed to OpenRequest, so it is what goes on the wire. The
        /// numbers are not consecutive, and renumbering a member changes the request sent.
        /// </summary>
        public enum CALNENOSymbolListeContentRequestCommands
        {
            LoadEntries = 1
            , AddSymbolToList = 2
            , UpdateListEntry = 3
            , DeleteSymbolFromList = 4
            , DeleteEntryFromList = 5
            , LoadSymbolNoList = 6
            , LoadListEntriesWithList = 7
            , LoadSymbolsBySymbolNoList = 132
            , LoadSymbolPriceUpdateBySymbolNoList = 133
            , AddSymbolToListBulk = 9
            , DeleteSymbolFromListBulk = 10

            , LoadOptionsMatrix = 50
            , OS = 110
            , Zertifikate = 108
            , BonusZertifikat = 106
            , SearchSymbols = 121
            , MultiSearchSymbols = 48
            , LoadSingleSymbol = 122

            , DeleteAllSymbolListContent = 12
        };

        /// <summary>
        /// Command numbers used with the Watch request kind. Names overlap with the other enum but
        /// the values differ: LoadEntries is 1 there and 6 here, so the enum must match the request
        /// kind passed to OpenRequest.
        /// </summary>
        public enum CALNENOWatchListeContentRequestCommands
        {
            LoadEntries = 6,
            AddSymbolToList = 24,
            DeleteEntryFromList = 5,
            DeleteAllSymbolListContent = 7,
        }
        /// <summary>
        /// Single-bit masks ORed with |= into the UInt32 filter word that the option-warrant,
        /// bonus-certificate and certificate searches write right after their type bytes. Each set
        /// bit tells the receiver to apply the matching range or value field.
        /// </summary>
        private const UInt32 FilterBit_Bezug = 0x00000002;
        private const UInt32 FilterBit_Faellig = 0x00000004;
        private const UInt32 FilterBit_RestLZ = 0x00000008;
        private const UInt32 FilterBit_ImGeld = 0x00000010;
        private const UInt32 FilterBit_AusDemGeld = 0x00000020;
        private const UInt32 FilterBit_GroesserBriefkurs = 0x00000040;
        private const UInt32 FilterBit_SpreadMaximalXProzent = 0x00000080;
        private const UInt32 FilterBit_AlleBoersenPlaetze = 0x00000100;
        private const UInt32 FilterBit_OSAlleEmittenten = 0x00000200;
        private const UInt32 FilterBit_RLZMin = 0x00000400;
        private const UInt32 FilterBit_RLZMax = 0x00000800;
        /// <summary>
        /// Has the same value as FilterBit_ImGeld (0x10), so setting either sets the same bit in
        /// the flag word.
        /// </summary>
        private const UInt32 FilterBit_KOProzent = 0x00000010;
        /// <summary>
        /// Has the same value as FilterBit_AusDemGeld (0x20). The certificate searches set it for
        /// the endless remaining-term filter.
        /// </summary>
        private const UInt32 FilterBit_RLZUnendlich = 0x00000020;
        private const UInt32 FilterBit_KOProzentGroeeser = 0x00001000;
        private const UInt32 FilterBit_EDG = 0x00002000;
        private const UInt32 FilterBit_EDGRating = 0x00004000;
        private const UInt32 FilterBit_Bonuslevel = 0x00008000;
        private const UInt32 FilterBit_BonuslevelGroesser = 0x00010000;
        private const UInt32 FilterBit_Sicherheitslevel = 0x00020000;
        private const UInt32 FilterBit_SicherheitslevelGroesser = 0x00040000;
        private const UInt32 FilterBit_Aufgeld = 0x00080000;
        private const UInt32 FilterBit_AufgeldGroesser = 0x00100000;
        private const UInt32 FilterBit_Hebel = 0x00200000;
        private const UInt32 FilterBit_HebelGroesser = 0x00400000;
        private const UInt32 FilterBit_Bonusrendite = 0x00800000;
        private const UInt32 FilterBit_BonusrenditeGroesser = 0x01000000;
        private const UInt32 FilterBit_Sicherheitslevelberuehrt = 0x02000000;
        private const UInt32 FilterBit_Tradeanzahl = 0x04000000;
        private const UInt32 FilterBit_Unused1 = 0x08000000;
        private const UInt32 FilterBit_Unused2 = 0x10000000;
        private const UInt32 FilterBit_Unused3 = 0x20000000;
        private const UInt32 FilterBit_Unused4 = 0x40000000;
        private const UInt32 FilterBit_Unused5 = 0x80000000;

        /// <summary>
        /// Passes the session and server endpoint straight to the base class; the constructor adds
        /// no state of its own.
        /// </summary>
        public CALNENOSymbolListContentRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {

        }

        /// <summary>
        /// Sends a Watch LoadEntries request for one list id and returns without reading any reply.
        /// True means only that the request was written; it says nothing about the server's answer.
        /// False comes only from an invalid session.
        /// </summary>
        public bool BeginContentLoad(Int32 listId)
        {
            bool sendResult = false;

            if (SessionInfo.Invalid)
            {
                sendResult = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.LoadEntries, false);
                // The list id goes out in the compressed Int32 form, not the fixed four-byte form
                // used by the SymbolListContent requests.
                DataOut.WriteInt32Compress(listId);
                WriteData();

                sendResult = true;
            }

            return sendResult;
        }

        /// <summary>Requests the options matrix items for the given symbolNo</summary>
        /// <param name="symbolNo">symbolNo which options matrix items are requested</param>
        /// <param name="OMEntries">returns the options matrix items as SymbolList</param>
        /// <param name="OMElementList"></param>
        /// <returns>true if call succeeded</returns>
        internal bool GetOptionsMatrixItems(int symbolNo, out List<CALNENOOptionsMatrixEntry> OMElementList, out CALNENOSymbolList OMEntries)
        {
            // Both outputs start as null, so a caller with an invalid session gets false and two
            // nulls, while a successful call always returns two non-null, possibly empty,
            // collections.
            OMElementList = null;
            OMEntries = null;

            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                // The reply holds two parts read one after the other: first fixed-width matrix
                // elements, then full symbol records.
                OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.LoadOptionsMatrix, false);

                DataOut.WriteInt32Compress(symbolNo);
                WriteData();

                OMElementList = new List<CALNENOOptionsMatrixEntry>();
                // Reads blocks until ReadData reports no more. Each block is drained completely of
                // elements before the next one is read.
                while (this.ReadData())
                {
                    while (DataIn.DataAvailable())
                    {
                        CALNENOOptionsMatrixEntry entry = new CALNENOOptionsMatrixEntry();
                        // Each element has four fixed-width strings in this order: two of
                        // CALNENOConstant.WPKSize characters, then 12, then 41. Changing a width
                        // shifts every later field of every later element.
                        entry.WPKBAS = DataIn.ReadString(CALNENOConstant.WPKSize);
                        entry.WPKVWD = DataIn.ReadString(CALNENOConstant.WPKSize);
                        entry.SYM = DataIn.ReadString(12);
                        entry.SYM_EX = DataIn.ReadString(41);
                        OMElementList.Add(entry);
                    }
                }

                // After the element loop ends, the remaining records are parsed as symbols until
                // GetNextSymbol returns null. An empty symbol part gives an empty list, not null.
                OMEntries = new CALNENOSymbolList();
                for (var symbol = this.GetNextSymbol(); symbol != null; symbol = this.GetNextSymbol())
                {
                    OMEntries.Add(symbol);
                }

                // True is returned however many elements and symbols arrived, including none.
                returnvalue = true;
            }

            return returnvalue;
        }

        /// <summary>
        /// Sends a LoadSymbolsBySymbolNoList request for the given symbol numbers and does not read
        /// the reply. A null list throws at Count before anything beyond the request header is
        /// written.
        /// </summary>
        public bool BeginSymbolLoad(List<Int32> arrSymbolNo)
        {
            bool sendResult = false;

            if (SessionInfo.Invalid)
            {
                sendResult = false;
            }
            else
            {
                OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.LoadSymbolsBySymbolNoList, false);
                // The count is written as a plain four-byte Int32 and sent alone, ahead of the
                // numbers, which use the compressed form.
                DataOut.WriteInt32(arrSymbolNo.Count);
                WriteData();

                foreach (Int32 symNo in arrSymbolNo)
                {
                    DataOut.WriteInt32Compress(symNo);
                    // Numbers are packed several per block; the block is sent whenever fewer than
                    // 4 bytes of room remain in DataOut, so a list of any length is split across
                    // several writes.
                    if (DataOut.BytesAvailable() < 4) //Restkapazitaet checken.
                        WriteData();
                }

                // Sends whatever numbers are still buffered after the loop.
                WriteData();

                // Written with the base-class WriteInt32 after the number list has been sent.
                WriteInt32(0); // Anzahl known SymbolNos

                sendResult = true;
            }

            return sendResult;
        }

        /// <summary>
        /// Sends one record per entry in batchSearchInfos, then reads back one result group per
        /// entry in the same order and stores it in that entry's searchResult. The list itself is
        /// not replaced; only its elements change.
        /// </summary>
        internal bool DoBatchSymbolSearch(ref List<CALNENOBatchSearchRequestInfo> batchSearchInfos)
        {
            bool returnValue = false;

            if (SessionInfo.Invalid)
            {
                returnValue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.MultiSearchSymbols, false);
                foreach (CALNENOBatchSearchRequestInfo requestInfo in batchSearchInfos)
                {
                    // Record layout: one byte search type, two 16-bit values for security type and
                    // exchange, then the search text. The (Int16) casts keep only the low 16 bits
                    // of wider values.
                    DataOut.WriteByte((Byte)requestInfo.searchTyp);
                    DataOut.WriteShort((Int16)requestInfo.sectypeID);
                    DataOut.WriteShort((Int16)requestInfo.exchangeID);
                    DataOut.WriteString(requestInfo.searchText);
                    // Each record is sent in its own WriteData call before the next one is
                    // written.
                    WriteData();
                }
                // After the real records comes a record with search type 200, two zero shorts and
                // an empty text.
                DataOut.WriteByte(200);
                DataOut.WriteShort(0);
                DataOut.WriteShort(0);
                DataOut.WriteString("");
                WriteData();

                // Results are matched to requests only by position. Each entry collects symbols
                // until GetNextSymbol returns null, and any entry reached after the data runs out
                // gets an empty list.
                foreach (CALNENOBatchSearchRequestInfo batchLoadInfo in batchSearchInfos)
                {
                    batchLoadInfo.searchResult = new CALNENOSymbolList();
                    for (CALNENOSymbol symbol = GetNextSymbol(); symbol != null; symbol = GetNextSymbol())
                    {
                        batchLoadInfo.searchResult.Add(symbol);
                    }
                }
                // True is returned whenever the session was valid, even if every result list is
                // empty.
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Sends a plain WPSuche search with command LoadEntries (1) and leaves the result symbols
        /// to be read with GetNextSymbol. LoadSymbol uses this with search type SymbolNo.
        /// </summary>
        public bool BeginSymbolSearch(CALNENOSearchTypes suchArt, string suchText, long wpArtId = 0, long boerseId = 0)
        {
            bool sendResult = false;

            if (SessionInfo.Invalid)
            {
                sendResult = false;
            }
            else
            {
                OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.LoadEntries, false);
                DataOut.WriteByte((Byte)suchArt);
                // The long ids are cast to Int16, which keeps the low 16 bits: wpArtId 70000 is
                // sent as 4464 (70000 minus 65536).
                DataOut.WriteShort((Int16)wpArtId);
                DataOut.WriteShort((Int16)boerseId);
                DataOut.WriteString(suchText);
                WriteData();

                sendResult = true;
            }

            return sendResult;
        }

        /// <summary>
        /// Chooses the request format from SecurityType. Option warrants, bonus certificates and
        /// the listed certificate types each get their own OSSearch record layout, Inline_Warrant
        /// is refused, and every other type falls back to a text search. Only the request is sent;
        /// the results are read afterwards with GetNextSymbol.
        /// </summary>
        public bool BeginSymbolSearch(CALNENOSearchRecord calnenoSearchRecord)
        {
            if (SessionInfo.Invalid)
            {
                return false;
            }

            switch (calnenoSearchRecord.SecurityType)
            {
                // The option-warrant search takes only the underlying from the search record. It
                // always sets the all-exchanges and all-issuers bits, and every other field goes
                // out with whatever value a new TPROSSearchRecord holds.
                case (long)TPRWKNTypes.Optionsschein:
                    {
                        TPROSSearchRecord osSearchRecord = new TPROSSearchRecord();
                        osSearchRecord.dwOScheineFilterFlags |= FilterBit_AlleBoersenPlaetze;
                        osSearchRecord.dwOScheineFilterFlags |= FilterBit_OSAlleEmittenten;

                        osSearchRecord.szBasisWPK = calnenoSearchRecord.UnderlyingAsset;

                        // The writes below form the wire layout. Their order and their types
                        // (string, byte, UInt32, float, Int32, UInt64) must stay exactly as they
                        // are, because nothing marks where one field ends and the next begins.
                        OpenRequest(CALNENORequests.OSSearch, (int)CALNENOSymbolListeContentRequestCommands.OS, false);
                        DataOut.WriteString(osSearchRecord.szBasisWPK);
                        DataOut.WriteString(osSearchRecord.szUSABasisWPK);
                        DataOut.WriteByte(osSearchRecord.nOSTyp);
                        DataOut.WriteUInt32(osSearchRecord.dwOScheineFilterFlags);
                        DataOut.WriteFloat(osSearchRecord.nBezugspreisMin);
                        DataOut.WriteFloat(osSearchRecord.nBezugspreisMax);
                        DataOut.WriteInt32(osSearchRecord.ExtDatumFaellMin);
                        DataOut.WriteInt32(osSearchRecord.ExtDatumFaellMax);
                        DataOut.WriteInt32(osSearchRecord.nRestLZMin);
                        DataOut.WriteInt32(osSearchRecord.nRestLZMax);
                        DataOut.WriteFloat(osSearchRecord.fImGeldProzent);
                        DataOut.WriteFloat(osSearchRecord.fAusDemGeldProzent);
                        DataOut.WriteFloat(osSearchRecord.fGroesserBriefkurs);
                        DataOut.WriteFloat(osSearchRecord.fSpreadMaxXProzent);
                        DataOut.WriteUInt64(osSearchRecord.ui64BoersenPlaetze);
                        DataOut.WriteUInt64(osSearchRecord.ul64Emittenten);
                        DataOut.WriteUInt32(osSearchRecord.dwEDGClass);
                        DataOut.WriteUInt32(osSearchRecord.dwEDGMinRating);
                        WriteData();

                        return true;
                    }
                // Maps the search record onto a bonus-certificate record. Each optional criterion
                // sets its filter bit only when a value is given, and absent bounds are sent as 0.
                case (long)TPRWKNTypes.Bonuszertifikat:
                    {
                        CALNENOBonusZertifikatSearchRecord bzSearchRecord = new CALNENOBonusZertifikatSearchRecord();
                        bzSearchRecord.szBasisWPK = calnenoSearchRecord.UnderlyingAsset;
                        // A missing ProductType falls back to bonus type 2.
                        if (calnenoSearchRecord.ProductType != null)
                        {
                            bzSearchRecord.nBonusArt = (byte)(calnenoSearchRecord.ProductType);
                        }
                        else
                        {
                            bzSearchRecord.nBonusArt = 2;
                        }

                        //Die Filter...
                        bzSearchRecord.dwZertifikateFilterFlags = 0;
                        // One bound is enough to switch the bonus-level filter on. For example,
                        // ValueFrom 50 and ValueTo null sets FilterBit_Bonuslevel (0x8000) with a
                        // lower bound of 50 and an upper bound of 0.
                        if ((calnenoSearchRecord.ValueFrom != null) || (calnenoSearchRecord.ValueTo != null))
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_Bonuslevel;
                            if (calnenoSearchRecord.ValueFrom != null)
                                bzSearchRecord.nBonuslevelVon = Convert.ToSingle(calnenoSearchRecord.ValueFrom);
                            else
                                bzSearchRecord.nBonuslevelVon = 0; // 0 bei LoadLastSearch für Bezugspreis von
                            if (calnenoSearchRecord.ValueTo != null)
                                bzSearchRecord.nBonuslevelBis = Convert.ToSingle(calnenoSearchRecord.ValueTo);
                            else
                                bzSearchRecord.nBonuslevelBis = 0;  // 0 bei LoadLastSearch für Bezugspreis bis
                        }

                        // The maturity range works the same way: either date turns on
                        // FilterBit_Faellig, and the missing side is sent as 0.
                        if ((calnenoSearchRecord.DueFrom != null) || (calnenoSearchRecord.DueTo != null))
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_Faellig;
                            if (calnenoSearchRecord.DueFrom != null)
                                bzSearchRecord.ExtDatumFaellMin = Convert.ToInt32(calnenoSearchRecord.DueFrom);
                            else
                                bzSearchRecord.ExtDatumFaellMin = 0; //Fälligkeit von
                            if (calnenoSearchRecord.DueTo != null)
                                bzSearchRecord.ExtDatumFaellMax = Convert.ToInt32(calnenoSearchRecord.DueTo);
                            else
                                bzSearchRecord.ExtDatumFaellMax = 0; //Fälligkeit bis
                        }

                        // The remaining-term filter is switched on only when both MinDays and
                        // MaxDays are given, or when Endless is set. Endless adds 0x08 and 0x20
                        // (flag word 0x28) and leaves the day fields untouched; MinDays 30 with
                        // MaxDays 365 adds 0x08, 0x400 and 0x800 (0xC08) and sends 30 and 365.
                        if (((calnenoSearchRecord.MinDays != null) && (calnenoSearchRecord.MaxDays != null)) || calnenoSearchRecord.Endless)
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_RestLZ;
                            if (calnenoSearchRecord.Endless)
                            {
                                bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZUnendlich;
                            }
                            else
                            {
                                if (calnenoSearchRecord.MinDays != null)
                                {
                                    bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZMin;
                                    bzSearchRecord.nRestLZMin = Convert.ToInt32(calnenoSearchRecord.MinDays);
                                }
                                else
                                    bzSearchRecord.nRestLZMin = 0;//Rest.Laufzeit von

                                if (calnenoSearchRecord.MaxDays != null)
                                {
                                    bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZMax;
                                    bzSearchRecord.nRestLZMax = Convert.ToInt32(calnenoSearchRecord.MaxDays);
                                }
                                else
                                    bzSearchRecord.nRestLZMax = 0; //Rest.Laufzeit bis
                            }
                        }

                        // A null or empty exchange list, or one that contains -1, sets the
                        // all-exchanges bit and leaves the exchange mask at its initial value.
                        // Otherwise each exchange number is run through
                        // BitFieldConverter.NumberToBitNumber and ORed into the 64-bit mask.
                        if ((calnenoSearchRecord.Exchanges != null) && (calnenoSearchRecord.Exchanges.Count > 0))
                        {
                            if (calnenoSearchRecord.Exchanges.Contains(-1))
                            {
                                bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_AlleBoersenPlaetze;
                            }
                            else
                            {
                                foreach (long exchange in calnenoSearchRecord.Exchanges)
                                {
                                    bzSearchRecord.ui64BoersenPlaetze |= Convert.ToUInt64(BitFieldConverter.NumberToBitNumber(exchange));
                                }
                            }
                        }
                        else
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_AlleBoersenPlaetze;
                        }

                        // Any issuer whose Id equals 0 selects all issuers. Otherwise the Flags of
                        // every issuer are ORed into the 64-bit issuer mask. A null or empty
                        // issuer list also selects all issuers.
                        if ((calnenoSearchRecord.Issuers != null) && (calnenoSearchRecord.Issuers.Count > 0))
                        {
                            if (calnenoSearchRecord.Issuers.Exists(issuer => issuer.Id.Equals(0)))
                            {
                                bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_OSAlleEmittenten;
                            }
                            else
                            {
                                foreach (CALNENOIssuer issuer in calnenoSearchRecord.Issuers)
                                {
                                    bzSearchRecord.ul64Emittenten |= issuer.Flags;
                                }
                            }
                        }
                        else
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_OSAlleEmittenten;
                        }

                        // Maximum spread, minimum ask price and minimum trade count each set their
                        // own bit when given and are sent as 0 otherwise.
                        if (calnenoSearchRecord.MaxSpread != null)
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_SpreadMaximalXProzent;
                            bzSearchRecord.fSpreadMaxXProzent = Convert.ToSingle(calnenoSearchRecord.MaxSpread);
                        }
                        else
                            bzSearchRecord.fSpreadMaxXProzent = 0; //Spread max. %

                        if (calnenoSearchRecord.TradeGreaterThan != null)
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_GroesserBriefkurs;
                            bzSearchRecord.fGroesserBriefkurs = Convert.ToSingle(calnenoSearchRecord.TradeGreaterThan);
                        }
                        else
                            bzSearchRecord.fGroesserBriefkurs = 0; //Briefkurs >=

                        // Convert.ToUInt32 throws OverflowException for a negative MinTrades,
                        // before any request is opened.
                        if (calnenoSearchRecord.MinTrades != null)
                        {
                            bzSearchRecord.dwZertifikateFilterFlags |= FilterBit_Tradeanzahl;
                            bzSearchRecord.nTradeAnzahl = Convert.ToUInt32(calnenoSearchRecord.MinTrades); //Tradeanzahl (min. 0)
                        }
                        else
                        {
                            bzSearchRecord.nTradeAnzahl = 0;
                        }

                        // The fields the generic search record cannot express are fixed at zero or
                        // an empty string.
                        bzSearchRecord.szUSABasisWPK = ""; //Underlying-Asset
                        bzSearchRecord.fAbstandSicherheitsLevelProzent = 0f; //Sicherheitslevel
                        bzSearchRecord.fAbstandBonusLevelProzent = 0f; //Bonuslevel
                        bzSearchRecord.fAbstandBonusRenditeProzent = 0f; //Bonusrendite
                        bzSearchRecord.fAufgeldProzent = 0f; //Aufgeld
                        bzSearchRecord.dwEDGClass = 0;          //EDG-Klasse
                        bzSearchRecord.dwEDGMinRating = 0;      //EDG-Rating

                        // Bonus-certificate layout: strings, one type byte, the flag word,
                        // bonus-level bounds, maturity and remaining-term ranges, four percentage
                        // floats, the exchange and issuer masks, then two EDG words. Both sides
                        // must keep this exact order.
                        OpenRequest(CALNENORequests.OSSearch, (int)CALNENOSymbolListeContentRequestCommands.BonusZertifikat, false);
                        DataOut.WriteString(bzSearchRecord.szBasisWPK);
                        DataOut.WriteString(bzSearchRecord.szUSABasisWPK);
                        DataOut.WriteByte(bzSearchRecord.nBonusArt);
                        DataOut.WriteUInt32(bzSearchRecord.dwZertifikateFilterFlags);
                        DataOut.WriteFloat(bzSearchRecord.nBonuslevelVon);
                        DataOut.WriteFloat(bzSearchRecord.nBonuslevelBis);
                        DataOut.WriteInt32(bzSearchRecord.ExtDatumFaellMin);
                        DataOut.WriteInt32(bzSearchRecord.ExtDatumFaellMax);
                        DataOut.WriteInt32(bzSearchRecord.nRestLZMin);
                        DataOut.WriteInt32(bzSearchRecord.nRestLZMax);
                        DataOut.WriteFloat(bzSearchRecord.fAbstandSicherheitsLevelProzent);
                        DataOut.WriteFloat(bzSearchRecord.fAbstandBonusLevelProzent);
                        DataOut.WriteFloat(bzSearchRecord.fAbstandBonusRenditeProzent);
                        DataOut.WriteFloat(bzSearchRecord.fAufgeldProzent);
                        DataOut.WriteUInt64(bzSearchRecord.ui64BoersenPlaetze);
                        DataOut.WriteUInt64(bzSearchRecord.ul64Emittenten);
                        DataOut.WriteUInt32(bzSearchRecord.dwEDGClass);
                        DataOut.WriteUInt32(bzSearchRecord.dwEDGMinRating);
                        WriteData();

                        return true;
                    }
                // Every security type listed here is searched with the same certificate record, so
                // the type itself travels in nZertifikateArt.
                case (long)TPRWKNTypes.Stop:
                case (long)TPRWKNTypes.ANCHOR_CW_CALL:
                case (long)TPRWKNTypes.ANCHOR_CW_PUT:
                case (long)TPRWKNTypes.CH_CALL_WARRANT:
                case (long)TPRWKNTypes.CH_PUT_WARRANT:
                case (long)TPRWKNTypes.Faktor:
                case (long)TPRWKNTypes.MINI_CALL_CW:
                case (long)TPRWKNTypes.MINI_PUT_CW:
                case (long)TPRWKNTypes.ANCHOR_CW_PUT_2:
                case (long)TPRWKNTypes.ANCHOR_CW_CALL_2:
                    {
                        // Built like the bonus-certificate record, with the certificate type byte
                        // defaulting to 2 when ProductType is missing.
                        CALNENOZertifikateSearchRecord zSearchRecord = new CALNENOZertifikateSearchRecord();
                        zSearchRecord.szBasisWPK = calnenoSearchRecord.UnderlyingAsset;
                        if (calnenoSearchRecord.ProductType != null)
                            zSearchRecord.nZertifikateTyp = (byte)(calnenoSearchRecord.ProductType);
                        else
                            zSearchRecord.nZertifikateTyp = 2;

                        // The explicit byte cast keeps only the low 8 bits of SecurityType; for
                        // example, 300 would be sent as 44.
                        zSearchRecord.nZertifikateArt = (byte)(calnenoSearchRecord.SecurityType);

                        // The value range sets the FilterBit_Bonuslevel bit (0x8000) but fills the
                        // Bezugspreis/Cap bounds, with a missing bound sent as 0.
                        if ((calnenoSearchRecord.ValueFrom != null) || (calnenoSearchRecord.ValueTo != null))
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_Bonuslevel;
                            if (calnenoSearchRecord.ValueFrom != null)
                                zSearchRecord.nBezugspreisCapMin = Convert.ToSingle(calnenoSearchRecord.ValueFrom);
                            else
                                zSearchRecord.nBezugspreisCapMin = 0;  // 0 bei LoadLastSearch für Bezugspreis von
                            if (calnenoSearchRecord.ValueTo != null)
                                zSearchRecord.nBezugspreisCapMax = Convert.ToSingle(calnenoSearchRecord.ValueTo);
                            else
                                zSearchRecord.nBezugspreisCapMax = 0;  // 0 bei LoadLastSearch für Bezugspreis bis
                        }

                        if ((calnenoSearchRecord.DueFrom != null) || (calnenoSearchRecord.DueTo != null))
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_Faellig;
                            if (calnenoSearchRecord.DueFrom != null)
                                zSearchRecord.ExtDatumFaellMin = Convert.ToInt32(calnenoSearchRecord.DueFrom);
                            else
                                zSearchRecord.ExtDatumFaellMin = 0; //Fälligkeit von

                            if (calnenoSearchRecord.DueTo != null)
                                zSearchRecord.ExtDatumFaellMax = Convert.ToInt32(calnenoSearchRecord.DueTo);
                            else
                                zSearchRecord.ExtDatumFaellMax = 0; //Fälligkeit bis
                        }

                        // The exchange and issuer handling matches the bonus-certificate case: -1
                        // or an empty list means all exchanges, and an issuer with Id 0 or an
                        // empty list means all issuers.
                        if ((calnenoSearchRecord.Exchanges != null) && (calnenoSearchRecord.Exchanges.Count > 0))
                        {
                            if (calnenoSearchRecord.Exchanges.Contains(-1))
                            {
                                zSearchRecord.dwZertifikateFilterFlags |= FilterBit_AlleBoersenPlaetze;
                            }
                            else
                            {
                                foreach (long exchange in calnenoSearchRecord.Exchanges)
                                {
                                    zSearchRecord.ui64BoersenPlaetze |= Convert.ToUInt64(BitFieldConverter.NumberToBitNumber(exchange));
                                }
                            }
                        }
                        else
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_AlleBoersenPlaetze;
                        }

                        if ((calnenoSearchRecord.Issuers != null) && (calnenoSearchRecord.Issuers.Count > 0))
                        {
                            if (calnenoSearchRecord.Issuers.Exists(issuer => issuer.Id.Equals(0)))
                            {
                                zSearchRecord.dwZertifikateFilterFlags |= FilterBit_OSAlleEmittenten;
                            }
                            else
                            {
                                foreach (CALNENOIssuer issuer in calnenoSearchRecord.Issuers)
                                {
                                    zSearchRecord.ul64Emittenten |= issuer.Flags;
                                }
                            }
                        }
                        else
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_OSAlleEmittenten;
                        }

                        // The same both-bounds-or-Endless rule as in the bonus case decides
                        // whether the remaining-term filter is sent.
                        if (((calnenoSearchRecord.MinDays != null) && (calnenoSearchRecord.MaxDays != null)) || calnenoSearchRecord.Endless)
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_RestLZ;
                            if (calnenoSearchRecord.Endless)
                            {
                                zSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZUnendlich;
                            }
                            else
                            {
                                if (calnenoSearchRecord.MinDays != null)
                                {
                                    zSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZMin;
                                    zSearchRecord.nRestLZMin = Convert.ToInt32(calnenoSearchRecord.MinDays);
                                }
                                else
                                    zSearchRecord.nRestLZMin = 0;//Rest.Laufzeit von

                                if (calnenoSearchRecord.MaxDays != null)
                                {
                                    zSearchRecord.dwZertifikateFilterFlags |= FilterBit_RLZMax;
                                    zSearchRecord.nRestLZMax = Convert.ToInt32(calnenoSearchRecord.MaxDays);
                                }
                                else
                                    zSearchRecord.nRestLZMax = 0; //Rest.Laufzeit bis
                            }
                        }


                        if (calnenoSearchRecord.MaxSpread != null)
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_SpreadMaximalXProzent;
                            zSearchRecord.fSpreadMaxXProzent = Convert.ToSingle(calnenoSearchRecord.MaxSpread);
                        }
                        else
                            zSearchRecord.fSpreadMaxXProzent = 0; //Spread max. %

                        if (calnenoSearchRecord.TradeGreaterThan != null)
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_GroesserBriefkurs;
                            zSearchRecord.fGroesserBriefkurs = Convert.ToSingle(calnenoSearchRecord.TradeGreaterThan);
                        }
                        else
                            zSearchRecord.fGroesserBriefkurs = 0; //Briefkurs >=

                        if (calnenoSearchRecord.MinTrades != null)
                        {
                            zSearchRecord.dwZertifikateFilterFlags |= FilterBit_Tradeanzahl;
                            zSearchRecord.nTradeAnzahl = Convert.ToUInt32(calnenoSearchRecord.MinTrades); //Tradeanzahl (min. 0)
                        }
                        else
                        {
                            zSearchRecord.nTradeAnzahl = 0;
                        }

                        zSearchRecord.szUSABasisWPK = ""; //Underlying-Asset
                        zSearchRecord.fAbstKOSchwelleProzent = 0f;
                        zSearchRecord.dwEDGClass = 0;          //EDG-Klasse
                        zSearchRecord.dwEDGMinRating = 0;      //EDG-Rating

                        // The certificate layout has two type bytes (kind, then type) and ends
                        // with the minimum trade count after the EDG words, so it differs from the
                        // bonus layout in both length and order.
                        OpenRequest(CALNENORequests.OSSearch, (int)CALNENOSymbolListeContentRequestCommands.Zertifikate, false);
                        DataOut.WriteString(zSearchRecord.szBasisWPK);
                        DataOut.WriteString(zSearchRecord.szUSABasisWPK);
                        DataOut.WriteByte(zSearchRecord.nZertifikateArt);
                        DataOut.WriteByte(zSearchRecord.nZertifikateTyp);
                        DataOut.WriteUInt32(zSearchRecord.dwZertifikateFilterFlags);
                        DataOut.WriteFloat(zSearchRecord.nBezugspreisCapMin);
                        DataOut.WriteFloat(zSearchRecord.nBezugspreisCapMax);
                        DataOut.WriteInt32(zSearchRecord.ExtDatumFaellMin);
                        DataOut.WriteInt32(zSearchRecord.ExtDatumFaellMax);
                        DataOut.WriteInt32(zSearchRecord.nRestLZMin);
                        DataOut.WriteInt32(zSearchRecord.nRestLZMax);
                        DataOut.WriteFloat(zSearchRecord.fAbstKOSchwelleProzent);
                        DataOut.WriteFloat(zSearchRecord.fGroesserBriefkurs);
                        DataOut.WriteFloat(zSearchRecord.fSpreadMaxXProzent);
                        DataOut.WriteUInt64(zSearchRecord.ui64BoersenPlaetze);
                        DataOut.WriteUInt64(zSearchRecord.ul64Emittenten);
                        DataOut.WriteUInt32(zSearchRecord.dwEDGClass);
                        DataOut.WriteUInt32(zSearchRecord.dwEDGMinRating);
                        DataOut.WriteUInt32(zSearchRecord.nTradeAnzahl);
                        WriteData();

                        return true;
                    }
                // Inline warrants are refused: false is returned and nothing is opened or sent, so
                // to the caller this looks the same as an invalid session.
                case (long)TPRWKNTypes.Inline_Warrant:
                    {
                        return false;
                    }
                default:
                    {
                        // Fallback text search with search type byte 0. SecurityType and Exchange
                        // are cast to Int16 like the ids in the simpler BeginSymbolSearch
                        // overload.
                        OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.SearchSymbols, false);
                        DataOut.WriteByte(0);
                        DataOut.WriteShort((Int16)calnenoSearchRecord.SecurityType);
                        DataOut.WriteShort((Int16)calnenoSearchRecord.Exchange);
                        DataOut.WriteString(calnenoSearchRecord.Term);

                        // An optional restriction to symbol lists: the count is sent first, then
                        // each list id as a full Int64 in its own write. With no lists, nothing
                        // extra is written before the closing WriteData.
                        if ((calnenoSearchRecord.SymbolListIds != null) && (calnenoSearchRecord.SymbolListIds.Count > 0))
                        {
                            DataOut.WriteInt32(calnenoSearchRecord.SymbolListIds.Count);
                            WriteData();

                            foreach (long listId in calnenoSearchRecord.SymbolListIds)
                            {
                                DataOut.WriteInt64(listId);
                                WriteData();
                            }
                        }

                        WriteData();
                        return true;
                    }
            }
        }

        //
        //Entweder wird nur eine SymbolPriceUpdate zurückgeliefert (bzw. die nächste) oder es wird false zurückgeliefdert, falls keine Daten mehr ausgelesen werden können<br/>
        // None Blocking, d.h. blockiert die Anwendung nicht - es wird entweder die nächste Update zurückgeliefert oder false - falls zurzeit keine Daten ausgelesen werden können<br/>
        //Es wird auf jeden Fall ein Kursaufruf zurückgeliefert, wenn in den Daten noch ein Kurs vorhanden ist
        //Die einzelnen Symbole/Value zeile werden auch einzeln zurückgegeben
        //
        internal bool GetSymbolPriceUpdate(out CALNENOSymbolPriceUpdate newSymbolPriceUpdate)
        {
            // On false the output stays at its default value, so callers must check the return
            // value before using any field.
            newSymbolPriceUpdate = default(CALNENOSymbolPriceUpdate);

            // Reads at most one new block, and only when the current one is used up. If that block
            // is empty too, false is returned without waiting for more.
            if (!DataIn.DataAvailable())
                ReadData();

            if (DataIn.DataAvailable())
            {
                // Record layout: symbol number, a packed date turned into a DateTime by
                // TPRLPDateTimeConverter, then trade, ask and bid ticks that share that date,
                // followed by day volume, open, low, high, trade count and open interest.
                newSymbolPriceUpdate.SymbolNo = DataIn.ReadInt32();
                DateTime changeDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
                newSymbolPriceUpdate.Trade = DataIn.ReadTick(changeDate);
                // A negative trade volume carries the update type in its last decimal digit and
                // the real volume in the digits before it. A non-negative volume is taken as it is
                // and marked Last.
                if (newSymbolPriceUpdate.Trade.Volume >= 0)
                {
                    newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
                }
                else
                {
                    CALNENOQuoteTick trade = newSymbolPriceUpdate.Trade;
                    trade.Volume = -trade.Volume;

                    // For example, -1234 becomes 1234; 1234 % 10 is 4, giving CloseAuction, and
                    // the volume becomes 123. A final digit of 0 or of 7 to 9 falls through to
                    // Last.
                    switch (trade.Volume % 10)
                    {
                        case 1:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.VolaBreak;
                            break;
                        case 2:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.OpenAuction;
                            break;
                        case 3:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.IntradayAuction;
                            break;
                        case 4:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.CloseAuction;
                            break;
                        case 5:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.OFF_MARKET;
                            break;
                        case 6:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Retail;
                            break;
                        default:
                            newSymbolPriceUpdate.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
                            break;
                    }
                    // Values up to 10 leave no volume digits: -7 gives Last with volume 0, and -10
                    // also gives Last with volume 0, because 10 is not greater than 10.
                    if (trade.Volume > 10)
                    {
                        trade.Volume = trade.Volume / 10;
                    }
                    else
                    {
                        trade.Volume = 0;
                    }

                    // The decoded copy is stored back so that Trade holds the positive, shortened
                    // volume and not the raw negative value.
                    newSymbolPriceUpdate.Trade = trade;
                }

                // The ask and bid ticks are read after the trade tick, so the trade decoding must
                // not consume any extra bytes from DataIn.
                newSymbolPriceUpdate.Ask = DataIn.ReadTick(changeDate);
                newSymbolPriceUpdate.Bid = DataIn.ReadTick(changeDate);
                newSymbolPriceUpdate.DayVolume = (ulong)DataIn.ReadInt32();
                newSymbolPriceUpdate.DayOpen = DataIn.ReadFloat();
                newSymbolPriceUpdate.DayLow = DataIn.ReadFloat();
                newSymbolPriceUpdate.DayHigh = DataIn.ReadFloat();
                newSymbolPriceUpdate.Trades = DataIn.ReadInt32Compress();
                newSymbolPriceUpdate.OpenInterest = DataIn.ReadInt32Compress();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Price-update counterpart of BeginSymbolLoad. It sends the same count, then compressed
        /// numbers, then a zero framing, under command LoadSymbolPriceUpdateBySymbolNoList, and
        /// reads no reply.
        /// </summary>
        internal bool BeginSymbolPriceUpdateLoad(List<Int32> arrSymbolNo)
        {
            bool sendResult = false;

            if (SessionInfo.Invalid)
            {
                sendResult = false;
            }
            else
            {
                OpenRequest(CALNENORequests.WPSuche, (int)CALNENOSymbolListeContentRequestCommands.LoadSymbolPriceUpdateBySymbolNoList, false);
                DataOut.WriteInt32(arrSymbolNo.Count);
                WriteData();

                foreach (Int32 symNo in arrSymbolNo)
                {
                    DataOut.WriteInt32Compress(symNo);
                    // Sends the current block whenever fewer than 4 bytes of room remain, so long
                    // lists go out in several writes.
                    if (DataOut.BytesAvailable() < 4) //Restkapazitaet checken.
                        WriteData();
                }

                WriteData();

                WriteInt32(0); // Anzahl known SymbolNos

                sendResult = true;
            }

            return sendResult;
        }

        /// <summary>
        /// Sends the whole of input.dat from the working directory as a blob under WPSuche command
        /// 200 and writes the blob that comes back to output.dat. Unlike the other requests, it
        /// does not check SessionInfo.Invalid.
        /// </summary>
        internal bool DoOptiemaatRequest()
        {
            OpenRequest(CALNENORequests.WPSuche, 200, false);

            //----------Eingabe umkopieren---------------------
            using FileStream fsinput = File.Open("input.dat", FileMode.Open, FileAccess.Read);
            // File.Open throws FileNotFoundException when input.dat is missing. output.dat is
            // created or truncated before anything is sent, so it exists but is empty whenever no
            // result data arrives.
            BinaryReader brinput = new BinaryReader(fsinput);

            using FileStream fsoutput = File.Open("output.dat", FileMode.Create, FileAccess.Write);
            BinaryWriter bwoutput = new BinaryWriter(fsoutput);

            // The buffer holds the whole input file and is later replaced with a new buffer sized
            // for the reply.
            Byte[] oibuffer = new Byte[fsinput.Length];
            brinput.Read(oibuffer, 0, (int)fsinput.Length);

            // The input length is sent first as a plain Int32 in its own block, so the receiver
            // knows how many blob bytes follow.
            DataOut.WriteInt32((int)fsinput.Length);
            WriteData();

            if ((int)fsinput.Length > 0)
            {
                int inputPos = 0;
                // WriteBlobData reports through written how many bytes it took from the buffer,
                // and inputPos advances by that amount. For a 10000-byte file taken 4000 bytes at
                // a time, the loop sends blocks at offsets 0, 4000 and 8000.
                while (inputPos < (int)fsinput.Length)
                {
                    int written = 0;
                    DataOut.WriteBlobData(oibuffer, inputPos, ref written);
                    WriteData();
                    inputPos = inputPos + written;
                }
            }

            // The first reply block carries the result length. If it is missing, or the length is
            // zero or negative, output.dat stays empty and the method still returns true.
            if (ReadData())
            {
                int resLen = DataIn.ReadInt32();
                if (resLen > 0)
                {
                    oibuffer = new Byte[resLen];
                    int outputPos = 0;
                    // Checking outputPos first stops the loop once resLen bytes have been
                    // collected, before another ReadData call. The loop also ends early if
                    // ReadData fails.
                    while ((outputPos < resLen) && ReadData())
                    {
                        int read = 0;
                        DataIn.ReadBlobData(oibuffer, outputPos, ref read);
                        outputPos = outputPos + read;
                    }
                    // The full resLen-byte buffer is written even if fewer bytes arrived; the part
                    // that was never filled stays zero.
                    bwoutput.Write(oibuffer);
                }
            }

            // The readers and writers are closed here explicitly; the using declarations dispose
            // the streams again when the method returns.
            bwoutput.Close();
            brinput.Close();
            fsinput.Close();
            fsoutput.Close();

            return true;
        }

        /// <summary>Load Symbol By SymbolId </summary>
        /// <param name="symbolId"></param>
        /// <returns></returns>
        public CALNENOSymbol LoadSymbol(int symbolId)
        {
            // Searches by symbol number sent as decimal text and takes only the first symbol of
            // the result. Any further records stay unread in DataIn. Null means an invalid
            // session, no data, or a record that could not be parsed.
            CALNENOSymbol returnSymbol = null;

            if (SessionInfo.Invalid)
            {
                returnSymbol = null;
            }
            else
            {
                BeginSymbolSearch(CALNENOSearchTypes.SymbolNo, symbolId.ToString(), 0, 0);
                returnSymbol = GetNextSymbol();
            }

            return returnSymbol;
        }

        /// <summary>
        /// Returns the next symbol of the current reply, or null when no data is left or
        /// SymbolKursStreamHelper.LoadSymbol rejects the record. The loops in this class rely on
        /// null to mark the end of a result group.
        /// </summary>
        public CALNENOSymbol GetNextSymbol()
        {
            CALNENOSymbol returnSymbol = null;

            // A new block is read only when the current one is used up, so repeated calls walk
            // through a multi-block reply one record at a time.
            if (!DataIn.DataAvailable())
                ReadData();

            if (DataIn.DataAvailable())
            {
                returnSymbol = new CALNENOSymbol();
                // When parsing fails the half-filled symbol is dropped, and null is returned just
                // as it is at the end of the data.
                if (!SymbolKursStreamHelper.LoadSymbol(returnSymbol, DataIn))
                    returnSymbol = null;
            }

            return returnSymbol;
        }

        /// <summary>Loads the no of symbols of the given symbollist</summary>
        /// <param name="symbolIds"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        public bool GetContentSymbolNoList(long listId, out List<int> symbolIds)
        {
            // symbolIds is always a list, never null, so even a false return hands back an empty
            // list.
            symbolIds = new List<int>();

            bool returnedValue = false;

            if (SessionInfo.Invalid)
            {
                returnedValue = false;
            }
            else if (this.OpenRequest(CALNENORequests.SymbolListContent, (int)CALNENOSymbolListeContentRequestCommands.LoadSymbolNoList, false))
            {
                // The list id goes out as a fixed Int64 through the base-class WriteInt64. The
                // reply is a stream of compressed Int32 symbol numbers spread over as many blocks
                // as ReadData delivers.
                WriteInt64(listId);
                while (this.ReadData())
                {
                    while (DataIn.DataAvailable())
                    {
                        int symbolNo = DataIn.ReadInt32Compress();
                        symbolIds.Add(symbolNo);
                    }
                }

                returnedValue = true;
            }

            return returnedValue;
        }

        /// <summary>
        /// Adds one symbol to a watchlist and reads back the added symbol. True requires both a
        /// parsed symbol and a positive result from ReadResultInfo; the delete methods, by
        /// contrast, treat only 0 as success.
        /// </summary>
        public bool AddSymbolToList(int listenId, int symbolNo, out CALNENOSymbol symbol)
        {
            symbol = null;
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.AddSymbolToList, false);

                DataOut.WriteInt32Compress(listenId);
                WriteData();

                DataOut.WriteInt32Compress(symbolNo);
                WriteData();

                // The zero Int32 ends the entry list, and it is sent before the reply is read.
                WriteInt32(0);

                symbol = this.GetNextSymbol();
                if (symbol != null)
                {
                    returnvalue = (DataIn.ReadResultInfo() > 0);
                }
            }

            return returnvalue;
        }

        /// <summary>Adds a List of SymbolNos to a given List</summary>
        /// <param name="listenId">List that the symbols will be added to</param>
        /// <param name="symbolNoList">New SymbolNo List</param>
        /// <param name="addedSymbols">Returns the symbols that were added</param>
        /// <returns></returns> 
        public bool AddSymbolToList(int listenId, List<int> symbolNoList, out CALNENOSymbolList addedSymbols)
        {
            // The list starts empty, so a false return still hands back an empty
            // CALNENOSymbolList.
            bool returnvalue = false;

            addedSymbols = new CALNENOSymbolList();

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.AddSymbolToList, false);
                DataOut.WriteInt32Compress(listenId);
                WriteData();

                foreach (Int32 symNo in symbolNoList)
                {
                    DataOut.WriteInt32Compress(symNo);
                    // Whenever the block is nearly full it is sent, and the symbols the server has
                    // returned so far are drained at once, before more numbers are written.
                    if (DataOut.BytesAvailable() < 4) //Restkapazitaet checken.
                    {
                        WriteData();
                        for (CALNENOSymbol symbol = GetNextSymbol(); symbol != null; symbol = GetNextSymbol())
                        {
                            addedSymbols.Add(symbol);
                        }
                    }
                }

                WriteData();
                // The symbols for the last partial block are collected after the final WriteData.
                // addedSymbols therefore lists the returned symbols in the order they arrived
                // across all blocks.
                for (CALNENOSymbol symbol = GetNextSymbol(); symbol != null; symbol = GetNextSymbol())
                {
                    addedSymbols.Add(symbol);
                }

                // Here the zero end marker is sent only after all replies have been drained, which
                // is the opposite order to the single-symbol overload.
                WriteInt32(0); // SymbolNo Terminator

                returnvalue = true;
            }

            return returnvalue;
        }

        /// <summary>
        /// Points an existing list entry at another symbol. The request carries a fixed Int64 entry
        /// id and a fixed Int32 symbol number, and success means the Int64 reply equals 0.
        /// </summary>
        public bool UpdateListEntry(long listEntryId, int symbolNo)
        {
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.SymbolListContent, (int)CALNENOSymbolListeContentRequestCommands.UpdateListEntry, false);
                DataOut.WriteInt64(listEntryId);
                DataOut.WriteInt32(symbolNo);
                WriteData();

                returnvalue = (ReadInt64() == 0);
            }

            return returnvalue;
        }

        /// <summary>
        /// Writes its arguments through the base-class WriteInt64 and WriteInt32 rather than
        /// DataOut and WriteData. As with UpdateListEntry, a reply of 0 means success.
        /// </summary>
        public bool DeleteSymbolFromList(long listenId, int symbolNo)
        {
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.SymbolListContent, (int)CALNENOSymbolListeContentRequestCommands.DeleteSymbolFromList, false);
                WriteInt64(listenId);
                WriteInt32(symbolNo);
                returnvalue = (ReadInt64() == 0);
            }

            return returnvalue;
        }

        /// <summary>Deletes all Symbols in the  symbollist given by listenId</summary>
        /// <param name="listenId">symbollist which will be cleared</param>
        /// <returns>true if operation succeeded</returns>
        public bool DeleteSymbolListContent(long listenId)
        {
            // This overload takes a long id and targets SymbolListContent. An int argument selects
            // the Watch overload further down instead, so the argument type decides which kind of
            // list is cleared.
            if (SessionInfo.Invalid)
            {
                return false;
            }
            else
            {
                OpenRequest(CALNENORequests.SymbolListContent, (int)CALNENOSymbolListeContentRequestCommands.DeleteAllSymbolListContent, false);

                WriteInt64(listenId);
                return (ReadInt64() == 0);

            }
        }

        /// <summary>Deletes all given Symbols in the symbollist given by listenId</summary>
        /// <param name="listenId">symbollist which will be cleared</param>
        /// <returns>true if operation succeeded</returns>
        /// 
        public bool DeleteSymbolFromList(long listenId, List<int> symbolNoList)
        {
            // The count goes first, then the list id, then every symbol number widened to Int64.
            // One Int64 reply is read per symbol and thrown away, so true means only that the
            // session was valid.
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.SymbolListContent, (int)CALNENOSymbolListeContentRequestCommands.DeleteSymbolFromListBulk, false);

                WriteInt32(symbolNoList.Count);
                WriteInt64(listenId);
                foreach (Int32 symNo in symbolNoList)
                {
                    WriteInt64(symNo);
                }
                foreach (Int32 symNo in symbolNoList)
                {
                    ReadInt64();
                }

                returnvalue = true;
            }

            return returnvalue;
        }

        /// <summary>Deletes only one selected entry from a watchlist</summary>
        /// <param name="listenId">watchlist ID</param>
        /// <returns>true if operation succeeded</returns>
        public bool DeleteEntryFromList(int listenId, long entryId)
        {
            // Sends the watchlist id as a compressed Int32, the entry id as a full Int64 and a
            // zero end marker, then reads one block and counts a result of 0 as success.
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.DeleteEntryFromList, false);

                DataOut.WriteInt32Compress(listenId);
                WriteData();

                DataOut.WriteInt64(entryId);
                WriteData();

                WriteInt32(0); // Entries Terminate

                ReadData();

                returnvalue = (DataIn.ReadResultInfo() == 0);
            }

            return returnvalue;
        }

        /// <summary>Deletes all given Entries from a watchlist given by listenId</summary>
        /// <param name="listenId">watchlist that contains entries to delete</param>
        /// <returns>true if operation succeeded</returns>
        /// 
        public bool DeleteEntryFromList(int listenId, List<long> entryIds)
        {
            // The bulk form packs Int64 entry ids into blocks and sends a block whenever fewer
            // than 8 bytes remain. It ends with the same zero marker and the same rule that a
            // result of 0 means success.
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.DeleteEntryFromList, false);

                DataOut.WriteInt32Compress(listenId);

                WriteData();

                foreach (Int64 theEntry in entryIds)
                {
                    DataOut.WriteInt64(theEntry);
                    if (DataOut.BytesAvailable() < 8) //Restkapazitaet checken.
                        WriteData();
                }

                WriteData();

                WriteInt32(0); // Entries Terminate

                ReadData();

                returnvalue = (DataIn.ReadResultInfo() == 0);
            }

            return returnvalue;
        }

        /// <summary>Deletes all Symbols in the watchlist given by listenId</summary>
        /// <param name="listenId">watchlist which will be cleared</param>
        /// <returns>true if operation succeeded</returns>
        public bool DeleteSymbolListContent(int listenId)
        {
            // Clears a watchlist through the Watch request kind. Because the id is an int here,
            // callers passing an int reach this overload, not the SymbolListContent one that takes
            // a long.
            bool returnvalue = false;

            if (SessionInfo.Invalid)
            {
                returnvalue = false;
            }
            else
            {
                OpenRequest(CALNENORequests.Watch, (int)CALNENOWatchListeContentRequestCommands.DeleteAllSymbolListContent, false);

                DataOut.WriteInt32Compress(listenId);
                WriteData();

                ReadData();

                returnvalue = (DataIn.ReadResultInfo() == 0);
            }

            return returnvalue;
        }

    }
}
