/*
 * Wraps a CALNENOSymbolListContentRequest built from session info and a server endpoint, and
 * passes list, symbol, search and price-update calls on to it, mostly handing back its success
 * flag as is. Searches and loads follow a begin-then-drain pattern: a Begin call starts the
 * request, and GetNextSymbol is then called until it yields null or false, as GetOptionsMatrix
 * itself does. GetOptionsMatrix is the one method with logic of its own. It fetches the matrix
 * rows and their warrants, looks up the underlying symbols in batches, and groups each row's
 * warrants into strike and expiry elements that each hold a call and a put.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace GarteTia
{
    internal class CALNENOSymbolListContentLoader
    {
        /// <summary>
        /// Created once in the constructor and used by every method that passes a call on; Request
        /// and _request refer to this same instance.
        /// </summary>
        private readonly CALNENOSymbolListContentRequest _request;

        // ------------------------------------------------------------------------
        private CALNENOSymbolListContentRequest Request
        {
            get { return _request; }
        }

        // ------------------------------------------------------------------------
        internal CALNENOSymbolListContentLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        {
            _request = new CALNENOSymbolListContentRequest(sessionInfo, servEndPoint);
        }

        // ------------------------------------------------------------------------
        public bool BeginGetSymbolListContent(int symbolListId)
        {
            return Request.BeginContentLoad(symbolListId);
        }

        // ------------------------------------------------------------------------
        public bool BeginSymbolLoad(List<int> arrSymbolNo)
        {
            return (Request.BeginSymbolLoad(arrSymbolNo));
        }

        // ------------------------------------------------------------------------
        public bool BeginSymbolSearch(CALNENOSearchTypes searchTyp, string searchText, long sectypeID=0, long exchangeID=0)
        {
            return _request.BeginSymbolSearch(searchTyp, searchText, sectypeID, exchangeID);
        }
        
        // ------------------------------------------------------------------------
        public bool DoBatchSymbolSearch(ref List<CALNENOBatchSearchRequestInfo> batchSearchInfos)
        {
            // The list is passed by ref, so the request may fill in or replace it, and the caller
            // reads the results from the same variable afterwards.
            return _request.DoBatchSymbolSearch(ref batchSearchInfos);
        }
        
        // ------------------------------------------------------------------------
        private bool BeginSymbolSearch(CALNENOSearchRecord searchRecord)
        {
            return (Request.BeginSymbolSearch(searchRecord));
        }

        // ------------------------------------------------------------------------
        public bool GetSymbol(int symbolNo, out CALNENOSymbol symbol)
        {
            // A null from LoadSymbol is reported as false, with symbol left null.
            symbol = _request.LoadSymbol(symbolNo);
            return symbol != null;
        }

        // ------------------------------------------------------------------------
        public CALNENOSymbol GetNextSymbol()
        {
            return Request.GetNextSymbol();
        }

        // ------------------------------------------------------------------------
        public bool GetNextSymbol(out CALNENOSymbol symbol)
        {
            // Returns false once the request yields null, which is what ends the drain loops in
            // GetOptionsMatrix.
            symbol = (Request.GetNextSymbol());

            return (symbol != null);
        }

        // ------------------------------------------------------------------------
        public bool AddSymbolToList(int listenId, int symbolNo, out CALNENOSymbol symbol)
        {
            return (Request.AddSymbolToList(listenId, symbolNo, out symbol));
        }

        // ------------------------------------------------------------------------
        public bool AddSymbolToList(int listenId, List<int> symbolNoList, out CALNENOSymbolList addedSymbols)
        {
            return (Request.AddSymbolToList(listenId, symbolNoList, out addedSymbols));
        }

        // -----------------------------------------------------------------
        public bool UpdateListEntry(long listenEntryId, int symbolNo)
        {
            return (_request.UpdateListEntry(listenEntryId, symbolNo));
        }

        // ------------------------------------------------------------------------
        public bool DeleteSymbolFromList(long listenId, int symbolNo)
        {
            return (_request.DeleteSymbolFromList(listenId, symbolNo));
        }

        // ------------------------------------------------------------------------
        public bool DeleteSymbolFromList(long listenId, List<int> symbolNoList)
        {
            return (_request.DeleteSymbolFromList(listenId, symbolNoList));
        }

        // ------------------------------------------------------------------------
        public bool DeleteSymbolsFromList(long listenId)
        {
            // This and DeleteAllEntriesFromList both map to DeleteSymbolListContent; they differ
            // only in taking a long or an int id.
            return (_request.DeleteSymbolListContent(listenId));
        }

        // ------------------------------------------------------------------------
        public bool DeleteEntryFromList(int listenId, long entryId)
        {
            return (_request.DeleteEntryFromList(listenId, entryId));
        }

        // ------------------------------------------------------------------------
        public bool DeleteEntryFromList(int listenId, List<long> entryIds)
        {
            return (_request.DeleteEntryFromList(listenId, entryIds));
        }

        // ------------------------------------------------------------------------
        public bool DeleteAllEntriesFromList(int listenId)
        {
            return (_request.DeleteSymbolListContent(listenId));
        }

        // ------------------------------------------------------------------------
        public bool GetContentSymbolNoList(long listId, out List<int> arrSymbolNo)
        {
            return (_request.GetContentSymbolNoList(listId, out arrSymbolNo));
        }

        // ------------------------------------------------------------------------
        public CALNENOSearchRecord CreateSearchRecord()
        {
            // Returns a new record without involving the request.
            return new CALNENOSearchRecord();
        }

        // ------------------------------------------------------------------------
        internal CALNENOOptionsMatrix GetOptionsMatrix(int symbolNo, Dictionary<long, CALNENOExchange> exchanges)
        {
            CALNENOOptionsMatrix result = new CALNENOOptionsMatrix();
            CALNENOSymbolList warrents;
            // Matrix rows and warrant symbols come from one request. If it fails, result is
            // returned with BasisEntries unset and no grouping done.
            if (_request.GetOptionsMatrixItems(symbolNo, out result.Matrix, out warrents))
            {
                NumberStyles ns = NumberStyles.AllowDecimalPoint;
                // Strike fields use '_' as the decimal mark. It is replaced by ',' and parsed with
                // German culture, so "12_5" becomes 12.5.
                CultureInfo provider = CultureInfo.CreateSpecificCulture("de-DE");

                string basisWpkSearchText = "";
                string frankfurtSymbol = "";
                string xetraSymbol = "";
                string WPK2add;
                // Collects every basis code already queued across all batches, each followed by "
                // ;", so a basis shared by many rows is searched only once.
                string WPK2used = "";
                result.BasisEntries = new CALNENOSymbolList();
                
                // Rows are handled in batches of 34, and each batch becomes one WPKMultiSearch
                // over its concatenated codes; 70 rows give batches of 34, 34 and 2.
                for(int i=0; i < result.Matrix.Count; i+=34)
                {
                    basisWpkSearchText = "";
                    for (int j=0; j < 34 && (i+j) < result.Matrix.Count; j++)
                    { 
                        WPK2add = result.Matrix[i+j].WPKBAS;
                        WPK2add += " ;";

                        if(!WPK2used.Contains(WPK2add))
                        { 
                            basisWpkSearchText += WPK2add ;
                            WPK2used += WPK2add;
                        }
                    }

                    // A batch whose codes were all seen before yields empty text and no search.
                    if (basisWpkSearchText.Length > 0) { 

                        this.BeginSymbolSearch(CALNENOSearchTypes.WPKMultiSearch, basisWpkSearchText);
                        CALNENOSymbol sm;
                        // Drains the search. Only the last Xetra and the last Frankfurt symbol
                        // seen in any batch are kept for the fallback below.
                        while (GetNextSymbol(out sm))
                        {
                            result.BasisEntries.Add(sm);
                            if (sm.Exchange == 9) //xetra
                                xetraSymbol = sm.SymbolString;
                            if (sm.Exchange == 4) //xfra
                                frankfurtSymbol = sm.SymbolString;
                        }
                    }
                }

                // If the underlying turned up on only one of the two venues, its suffix is swapped
                // (.ETR to .FFM or back) and searched exactly, and any hits are appended to
                // BasisEntries.
                if(frankfurtSymbol.Length == 0 && xetraSymbol.Length != 0)
                { //not found in frankfurt

                    xetraSymbol = xetraSymbol.Replace(".ETR", ".FFM" );
                    this.BeginSymbolSearch(CALNENOSearchTypes.Symbol_Equal, xetraSymbol);
                    CALNENOSymbol sm;
                    while (GetNextSymbol(out sm))
                    {
                        result.BasisEntries.Add(sm);
                    }
                }
                
                // Mirror case; the two conditions exclude each other, so at most one fallback
                // runs.
                if(frankfurtSymbol.Length != 0 && xetraSymbol.Length == 0 )
                { //not found in xetra
                    frankfurtSymbol = frankfurtSymbol.Replace(".FFM", ".ETR");
                    this.BeginSymbolSearch(CALNENOSearchTypes.Symbol_Equal, frankfurtSymbol);
                    CALNENOSymbol sm;
                    while (GetNextSymbol(out sm))
                    {
                        result.BasisEntries.Add(sm);
                    }
                }

                // Sorting by ascending SymbolNo makes the row lookup below pick the
                // lowest-numbered matching warrant for the exchange and tab label.
                warrents.Sort(
                    delegate (CALNENOSymbol A, CALNENOSymbol B)
                    {
                        int retVal = 0;
                        if (A.SymbolNo < B.SymbolNo)
                        {
                            retVal = -1;
                        }
                        else if (A.SymbolNo > B.SymbolNo)
                        {
                            retVal = 1;
                        }
                        return retVal;
                    }
                );

                // For each row, the first pass finds a warrant whose root (the text before the
                // first '.') equals WPKVWD, which marks the row used and labels it. The second
                // pass groups every matching warrant into elements.
                for (int mc = 0; mc < result.Matrix.Count; mc++)
                {

                    CALNENOOptionsMatrixEntry matrixEntry = result.Matrix[mc];
                    matrixEntry.Used = false;
                    string mname = "";
                    bool found = false;
                    int i = 0;
                    while (!found && i < warrents.Count)
                    {
                        CALNENOSymbol tsm = warrents[i];
                        string spr = tsm.SymbolString.Split('.')[0];
                        if (spr == matrixEntry.WPKVWD)
                        {
                            found = true;
                            matrixEntry.Used = true;
                            // exchanges must contain the warrant's exchange id, because the
                            // dictionary indexer throws on a missing key.
                            mname = exchanges[tsm.Exchange].Name;
                            matrixEntry.Exchange = tsm.Exchange;
                            // The row counts as weekly when the matched root contains '_'.
                            matrixEntry.Weekly = spr.Contains("_");
                        }
                        else
                        {
                            i = i + 1;
                        }
                    }

                    // Unused rows keep a null OptionsMatrixElements. No warrant matches their
                    // WPKVWD, so the grouping loop below never reaches that list.
                    if (!matrixEntry.Used)
                    {
                        matrixEntry.TabLBL = string.Format("Unused ({0})", matrixEntry.SYM);
                    }
                    else
                    {
                        matrixEntry.OptionsMatrixElements = new CALNENOOptionsMatrixElementList();
                        if (mname.Length > 0)
                        {
                            matrixEntry.TabLBL = string.Format("{0} ({1})", mname, matrixEntry.SYM);
                        }
                        else
                        {
                            matrixEntry.TabLBL = string.Format("{0}", matrixEntry.SYM);
                        }
                    }
                    for (int wt = 0; wt < warrents.Count; wt++)
                    {
                        CALNENOSymbol tsm = warrents[wt];
                        string[] spr = tsm.SymbolString.Split('.');
                        float strikePrice;
                        // Symbol strings are read as dot-separated fields: [0] is the root, [2]
                        // the strike and [3] the expiry code. A warrant whose strike does not
                        // parse is skipped.
                        if (spr[0] == matrixEntry.WPKVWD && float.TryParse(spr[2].Replace('_', ','), ns, provider, out strikePrice))
                        {
                            string expiryCode = spr[3];
                            char[] expiryChars = expiryCode.ToCharArray();
                            // Letters A to L map to months 1 to 12, and M to X repeat 1 to 12 to
                            // mark puts. Code "7C" gives month 3 and a call, while "7O" gives
                            // month 3 and a put.
                            int[] monthOfLetter = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
                            
                            //Number
                            int year = (expiryChars[0] - '0');

                            // The year digit stays in the current decade unless it is more than
                            // one below the current year's last digit, in which case it moves to
                            // the next decade. In a year ending in 8, digit 7 stays in this decade
                            // and digit 2 moves to the next.
                            if (year < DateTime.Now.Year % 10 - 1)
                            {//On this Year
                                year += 10;
                            }

                            year += DateTime.Now.Year / 10 * 10;
                            int month = 0;
                            if (expiryChars[1] - 'A' >= 0)
                            {
                                month = monthOfLetter[expiryChars[1] - 'A'];
                            }

                            bool put = (expiryChars[1] - 'A') > 11;
                            
                            int optionsSequenceNo = 0;
                            
                            // An optional "_n" suffix, as in "7C_2", sets the sequence number to
                            // 2; without it the sequence number is 0.
                            if (expiryCode.Length > 2 && expiryChars[2] == '_')
                            {
                                optionsSequenceNo = (expiryChars[3] - '0');
                            }
                            
                            if (tsm.Exchange == 142) //Wiener Boerse
                                strikePrice = strikePrice / 100;
                            
                            // Expiry is taken as the first day of the decoded month.
                            DateTime terminationDate = new DateTime(year, month, 1);

                            // Keeps warrants whose first-of-month date lies less than 30 days in
                            // the past. One 29 days back (Days = -29) is kept; one 30 days back is
                            // dropped.
                            if ((terminationDate - DateTime.Now.Date).Days > -30)
                            {
                                CALNENOOptionsMatrixElement element = new CALNENOOptionsMatrixElement();
                                element.StrikePrice = strikePrice;
                                element.TerminationDate = terminationDate;
                                element.OptionsSequenceNo = optionsSequenceNo;
                                // These assignments change the warrant object itself, so the
                                // warrant list shows the type and strike afterwards.
                                tsm.WarrentType = put ? CALNENOWarrtentType.Put : CALNENOWarrtentType.Call;
                                tsm.SubscriptionPrice = strikePrice;

                                // A call and a put whose elements Compare to 0 share one element.
                                // A later warrant of the same side replaces the earlier one in
                                // that element.
                                bool fnd = false;
                                int ent = -1;
                                for (int ele = 0; !fnd && ele < matrixEntry.OptionsMatrixElements.Count; ele++)
                                {
                                    CALNENOOptionsMatrixElement existingElement = matrixEntry.OptionsMatrixElements[ele];
                                    if (element.Compare(existingElement) == 0)
                                    {
                                        fnd = true;
                                        ent = ele;
                                    }
                                }

                                if (fnd)
                                {
                                    if (put)
                                        matrixEntry.OptionsMatrixElements[ent].PutOption = tsm;
                                    else
                                        matrixEntry.OptionsMatrixElements[ent].CallOption = tsm;
                                }
                                else
                                {
                                    if (put)
                                        element.PutOption = tsm;
                                    else
                                        element.CallOption = tsm;
                                    matrixEntry.OptionsMatrixElements.Add(element);
                                }
                            }
                        }
                    }

                    if (matrixEntry.Used && matrixEntry.OptionsMatrixElements != null)
                    {
                        matrixEntry.OptionsMatrixElements.Sort(delegate (CALNENOOptionsMatrixElement A, CALNENOOptionsMatrixElement B)
                        {
                            return (A.Compare(B));
                        });
                    }

                }
            }
            return result;
        }
        // ------------------------------------------------------------------------
        internal bool DoOptiemaatRequest()
        {
            return _request.DoOptiemaatRequest();
        }

        // ------------------------------------------------------------------------
        internal bool BeginSymbolPriceUpdateLoad(List<int> arrSymbolNo)
        {
            return (Request.BeginSymbolPriceUpdateLoad(arrSymbolNo));
        }

        // ------------------------------------------------------------------------
        internal bool GetSymbolPriceUpdate(out CALNENOSymbolPriceUpdate newSymbolPriceUpdate)
        {
            return (Request.GetSymbolPriceUpdate(out newSymbolPriceUpdate));
        }
    }
}
