/*
 * Holds one client session with a remote market-data server. Login picks a reachable server
 * endpoint through CALNENOConnectionHelper, logs in with CALNENOUserRequest, keeps the returned
 * SessionInfo and server date, loads the user info, and starts a keep-alive timer. Nearly every
 * data call gets a new loader or request object built from SessionInfo and _servEndPoint. Most go
 * through helpers that return null while the session is invalid, so before a successful Login
 * those calls return null, false or an empty list. Loaders follow a begin-then-iterate pattern:
 * one Begin… call starts the request, then a Get…/GetNext… call is repeated until it returns
 * false. Logout stops the push feed and watchdog, tells the server the session ends if it is still
 * valid, then resets SessionInfo.
 */
using System;
using System.Linq;

using System.Net;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using GarteTia.Utilities;

namespace GarteTia
{
    /// <summary>
    /// Instances hand themselves to CALNENOPushFeed and, as WeakReferences, to the user info and
    /// its watch lists. Those objects can reach back to this connection without keeping it from
    /// being collected.
    /// </summary>
    public class CALNENOServerConnection
    {
        #region Properties
        /// <summary>
        /// Set by Login after the login attempt, even one the server rejected, unless an exception
        /// was thrown. Login copies it into the user info, and Logout empties it.
        /// </summary>
        private string LoginName { get; set; }
        /// <summary>
        /// Stored next to LoginName by Login, copied into the user info on a valid session, and
        /// emptied by Logout.
        /// </summary>
        private string LoginPassword { get; set; }
        private string ConnectionID { get; set; }
        /// <summary>
        /// Given by the constructor and passed only to the CALNENOUserRequest objects built before
        /// a session exists, in GetConnectionClientInfo and Login.
        /// </summary>
        private string DeveloperID { get; set; }
        // Sprache des Clients 
        public CALNENOClientLanguages ClientLanguage { get; set; }

        /// <summary>
        /// Starts as Offline. Login resets it after every attempt that does not throw: OnBackup or
        /// Online for a valid session, Offline otherwise.
        /// </summary>
        public CALNENOPushFeedOnlineStatusTypes OnlineStatus;

        /// <summary>
        /// ClientID (wird für Login benötigt) 
        /// </summary>
        private CALNENOClientID ClientID;

        // private int _loginResult, returned from server
        private int _loginResult;

        /// <summary>
        /// Replaced by the object returned from each server login and reset by Logout. Its
        /// Valid/Invalid flags decide whether the loader helpers return anything. Every post-login
        /// request is built from it.
        /// </summary>
        internal CALNENOSessionInfo SessionInfo { get; set; }

        /// <summary>
        /// Benutzerinformationen, werden bei Login geladen ( Punkt 10 ) 
        /// </summary>
        private CALNENOUserInfo _userInfo;

        // private string _sLoginResult
        private string _sLoginResult;

        // private DateTime _serverDate
        private DateTime _serverDate;

        // private IPEndPoint _servEndPoint, CALNENO-Server IP Adresse
        internal IPEndPoint _servEndPoint;

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Creates the session object up front so SessionInfo is not null and the Invalid checks in
        /// the loader helpers can run before any Login. The client language defaults to German.
        /// </summary>
        public CALNENOServerConnection(string developerID)
        {
            OnlineStatus = CALNENOPushFeedOnlineStatusTypes.Offline;
            // Address 0, port 0. TestConnectionAndSetServEndPoint writes the endpoint actually
            // used through its ref parameter.
            this._servEndPoint = new IPEndPoint(0, 0);
            ClientLanguage = CALNENOClientLanguages.German;
            DeveloperID = developerID;
            ClientID = new CALNENOClientID();
            SessionInfo = new CALNENOSessionInfo();
        }

        /// <summary>
        /// Runs Logout when the garbage collector finalizes an instance. This stops the push feed
        /// and timer and sends a server logout if the session is still valid.
        /// </summary>
        ~CALNENOServerConnection()
        {
            Logout();
        }
        #endregion

        #region connection
        /// <summary>
        /// Vor dem Login kann kurz der Status der Verbindungen geprüft werden.
        /// </summary>
        /// <param name="connectionClientInfo"></param>
        /// <returns></returns>
        public bool GetConnectionClientInfo(ref CALNENOConnectionClientInfo connectionClientInfo)
        {
            // Stays false unless the endpoint test reports OK and the server request itself
            // succeeds. Any exception along the way is swallowed, so it also yields false.
            bool ret = false;
            try
            {
                // Unlike Login, this does not call BuildCALNENOServerIPList before testing. The
                // endpoint chosen here is written into _servEndPoint and so also affects later
                // requests.
                CALNENOConnectionHelper.ServerEndPointResult serverEndPointResult = CALNENOConnectionHelper.TestConnectionAndSetServEndPoint(ref _servEndPoint);
                switch (serverEndPointResult)
                {
                    case CALNENOConnectionHelper.ServerEndPointResult.OK://Verbindung funktioniert -> Login aufbauen
                        CALNENOUserRequest userReq = new CALNENOUserRequest(_servEndPoint, DeveloperID);
                        // The language enum's numeric value is what the request carries as
                        // LanguageId.
                        userReq.LanguageId = (int)ClientLanguage;
                        ret = userReq.GetConnectionClientInfo(ref connectionClientInfo);
                        break;
                    // Both failure results fall through to the shared break and leave ret false.
                    case CALNENOConnectionHelper.ServerEndPointResult.IPListEmpty://IP-List fail
                    case CALNENOConnectionHelper.ServerEndPointResult.ConnectTestFail://Keine Verbindung zum Server möglich -> Abbruch
                        break;
                }
            }
            catch (Exception) { }
            return ret;
        }
        #endregion

        #region login/logout
        /// <summary>
        /// Return Status des Logins 
        /// </summary>
        public int LoginResult
        {
            // Raw status code of the last Login call. Login sets it to 0 at the start, then writes
            // it from SessionInfo.LoginStatus or sets -20 when no server is reachable.
            get { return _loginResult; }
        }

        /// <summary>
        /// Return Status des Logins als Text
        /// Hinweise bei + 20, die vorhandenen Rechte entsprechen der Anzahl der verfügbaren Produkte.
        ///        Diese Meldung ist aber auch immer gültig, wenn KEIN Produkt verfügbar ist.
        ///        In diesem Fall sollte dem Anwender entweder ein eigenes Gültigkeitsdatum, oder ein Kennwortwechsel angeboten werden, (je nach den Rahmenbedingungen der Zugangsüberwachung)
        ///        ferner sollten die Besonderheiten dieser Meldung erklärt, bzw. ein Ansprechpartner genannt werden.
        /// </summary>
        public string LoginResultText
        {
            get
            {
                // Codes with no case, including -17 and any positive value, return this empty
                // string.
                string ret = "";

                // Maps the fixed negative codes and 0 to German messages. For example,
                // _loginResult -19 yields the "access blocked" text, and -20 yields the free text
                // stored by Login.
                switch (_loginResult)
                {
                    #region Fehlermeldungen
                    case 0: ret = "ungültiges Datum vom Server"; break;
                    case -1: ret = "interner Fehler"; break;
                    case -2: ret = "ungültige Angaben"; break;
                    case -16: ret = "veraltete Programmversion"; break;
                    case -18: ret = "Demo abgelaufen"; break;
                    case -19: ret = "Zugang gesperrt"; break;
                    #endregion
                    // -20 is the only code whose text comes from outside this switch. It is either
                    // the server's status string or one of the two local connection messages set
                    // in Login.
                    case -20: ret = _sLoginResult; break;
                    #region Hinweismeldungen
                    // -17 is deliberately listed under the notice messages and returns an empty
                    // string rather than an error text.
                    case -17: break;
                    #endregion
                }
                return ret;
            }
        }

        public DateTime ServerDate
        {
            // Filled by reference during the server login and passed to the push feed when
            // GetPushFeed creates it.
            get { return _serverDate; }
        }

        /// <summary>
        /// Login an dem CALNENO-Server 
        /// </summary>
        /// <param name="kennung"></param>
        /// <param name="kennwort"></param>
        /// <returns></returns>
        public bool Login(string kennung, string kennwort)
        {
            // Clears both result fields so a failed attempt cannot show the code or text of a
            // previous login.
            this._loginResult = 0;
            this._sLoginResult = "";

            // Only exceptions from resolving the endpoint and the login request itself are caught
            // here. The user-info load further down runs outside this try.
            try
            {
                // Rebuilds the server list first, so each login tests a freshly built list before
                // writing the chosen endpoint into _servEndPoint.
                CALNENOConnectionHelper.BuildCALNENOServerIPList();
                CALNENOConnectionHelper.ServerEndPointResult serverEndPointResult = CALNENOConnectionHelper.TestConnectionAndSetServEndPoint(ref _servEndPoint);
                switch (serverEndPointResult)
                {
                    case CALNENOConnectionHelper.ServerEndPointResult.OK://Verbindung funktioniert -> Login aufbauen
                        CALNENOUserRequest userReq = new CALNENOUserRequest(_servEndPoint, DeveloperID);
                        userReq.LanguageId = (int)ClientLanguage;
                        // The server login fills _serverDate through the ref argument and returns
                        // the new session, which replaces the previous SessionInfo object.
                        SessionInfo = userReq.Login(kennung, kennwort, ref this._serverDate, ClientID);
                        // Keeps the server's status text so LoginResultText can show it when the
                        // code is -20.
                        _sLoginResult = userReq.Status;
                        _loginResult = SessionInfo.LoginStatus;
                        break;
                    case CALNENOConnectionHelper.ServerEndPointResult.IPListEmpty://IP-List fail
                        // No server list: the code -20 makes LoginResultText return the message
                        // set on the next line. SessionInfo is not replaced in this branch.
                        _loginResult = -20;
                        _sLoginResult = "IP-List fail";
                        break;
                    case CALNENOConnectionHelper.ServerEndPointResult.ConnectTestFail://Keine Verbindung zum Server möglich -> Abbruch
                        // Same handling as an empty list, with a message saying no connection to
                        // the server was possible.
                        _loginResult = -20;
                        _sLoginResult = "Keine Verbindung zum Server möglich";
                        break;
                }

            }
            catch (Exception ex)
            {
                // Wraps any failure with the current LoginResult in the message and rethrows. In
                // that case the credentials below are not stored, and OnlineStatus and the
                // watchdog stay unchanged.
                throw new Exception(string.Format("Login fehlgeschlagen. Der Server meldete einen Fehler ({0}).", LoginResult), ex);
            }
            // Reached after every non-throwing attempt, so the name and password are kept even
            // when SessionInfo came back invalid.
            LoginName = kennung;
            LoginPassword = kennwort;

            // Valid session on a backup endpoint gives OnBackup, valid on any other endpoint gives
            // Online, and an invalid session gives Offline.
            OnlineStatus = SessionInfo.Valid ? (CALNENOConnectionHelper.IsServEndPointOnBackup(_servEndPoint) ? CALNENOPushFeedOnlineStatusTypes.OnBackup : CALNENOPushFeedOnlineStatusTypes.Online) : CALNENOPushFeedOnlineStatusTypes.Offline;

            if (SessionInfo.Valid)
            {
                // Loads the user's info with the fresh session. The loaded object gets the
                // credentials and back-links to this connection.
                CALNENOUserRequest userRequest = new CALNENOUserRequest(SessionInfo, _servEndPoint);
                _userInfo = userRequest.GetUserInfo();
                _userInfo.Username = LoginName;
                _userInfo.Password = LoginPassword;
                // WeakReference does not keep its target alive. The user info and watch lists can
                // call back into this connection while the finalizer can still run once the caller
                // drops it.
                _userInfo._connection = new WeakReference(this);
                _userInfo.WatchLists._connection = new WeakReference(this);
                // Each watch list entry's Value gets its own back-link, besides the
                // collection-level one set just above.
                foreach (var list in _userInfo.WatchLists)
                {
                    list.Value._connection = new WeakReference(this);
                }

                // A repeated successful Login disposes the old timer, so only one keep-alive timer
                // is active per connection.
                if (_WatchDogTimer != null)
                    _WatchDogTimer.Dispose();
                // Must be set before the timer starts; the Elapsed handler sends nothing while
                // this flag is false.
                _watchDogRun = true;
                // Fires every 15000 ms and, with AutoReset, keeps firing until Logout disposes it.
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the caller's
                // thread.
                _WatchDogTimer = new System.Timers.Timer(15000);
                _WatchDogTimer.Elapsed += WatchDogTimer_Elapsed;
                _WatchDogTimer.AutoReset = true;
                _WatchDogTimer.Enabled = true;
            }

            // A false return can come with LoginResult and LoginResultText explaining why. The
            // stored credentials are still set in that case.
            return SessionInfo.Valid;
        }

        /// <summary>
        /// Created per successful Login and disposed and cleared by Logout.
        /// </summary>
        private System.Timers.Timer _WatchDogTimer;
        private void WatchDogTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // Sends a keep-alive only while the watchdog flag is set and the session is valid, and
            // only when no push feed exists or the existing one reports it is not connected. While
            // a push feed is connected, each tick does nothing.
            if (_watchDogRun)
                if (SessionInfo.Valid)
                    if (_PushFeedLoader == null || (_PushFeedLoader != null && !(_PushFeedLoader.Connected)))
                    {
                        // Each tick builds a new request object from the current SessionInfo and
                        // endpoint, so it uses whatever session the last Login produced.
                        CALNENOUserRequest userRequest = new CALNENOUserRequest(SessionInfo, _servEndPoint);
                        userRequest.WatchDogRequest();
                    }
        }

        /// <summary>
        /// Logout vom CALNENO-Server
        /// </summary>
        public void Logout()
        {
            // The push feed is disconnected and dropped first. After that the watchdog condition
            // no longer sees a connected feed, but the run flag cleared next stops any further
            // keep-alive.
            if (_PushFeedLoader != null)
            {
                _PushFeedLoader.DisconnectFeed();
                _PushFeedLoader = null;
            }
            //== beende Watch-Dog-Thread ==
            _watchDogRun = false;
            // Disposing and clearing the timer lets a later Login start a new one; _watchDogRun is
            // already false for any callback still in flight.
            if (_WatchDogTimer != null)
                _WatchDogTimer.Dispose();
            _WatchDogTimer = null;
            // DoWatchDogWork checks _watchDogRun between 100 ms sleeps. Once the flag is false,
            // the join waits at most about one sleep step plus any request already under way.
            if (_watchDogThread != null)
            {
                if (_watchDogThread.ThreadState == ThreadState.Running)
                {
                    _watchDogThread.Join();
                }
            }

            // The server logout must come before SessionInfo.Reset, because the request is built
            // from the still-valid session.
            if (SessionInfo.Valid)
            {
                CALNENOUserRequest userRequest = new CALNENOUserRequest(SessionInfo, _servEndPoint);
                userRequest.Logout();
            }
            LoginName = String.Empty;
            LoginPassword = String.Empty;
            // After this, GetUserInfo returns null until the next successful Login.
            _userInfo = null;
            // The session object is reset in place, not replaced, so the loader helpers see it as
            // invalid from here on.
            SessionInfo.Reset();
        }

        /// <summary>
        /// Benutzerinformationen (Punkt 10)
        /// </summary>
        /// <returns></returns>
        public CALNENOUserInfo GetUserInfo()
        {
            // Returns the object cached by the last successful Login, or null before one and after
            // Logout.
            return _userInfo;
        }
        #endregion

        #region symbolSearch
        /// <summary>
        /// Batch Suche eines oder mehrerer Instrumente
        /// </summary>
        /// <param name="batchSearchInfos">Liste mit Suchbegriffen</param>
        /// <returns>true bei Erfolg</returns>
        public bool Search(ref List<CALNENOBatchSearchRequestInfo> batchSearchInfos)
        {
            // The search terms and results travel in the same list, passed by ref to the loader.
            CALNENOSymbolListContentLoader symbolLoader = GetSymbolListContentLoader();
            if (symbolLoader != null)
            {
                // Returns true only with a valid session and a successful batch search; otherwise
                // false.
                if (symbolLoader.DoBatchSymbolSearch(ref batchSearchInfos))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Symbolsuche
        /// </summary>
        /// <param name="searchTyp">Such-Typ: 0 = Symbol, 1 = ISIN, 2 = WKN, 3 = VWD, 4 = REUTERS, 5 = Produktname, 6 = Nuterspez.</param>
        /// <param name="searchText">Suchstring</param>
        /// <param name="sectypeID">Filter: Secktyp (0 = Filter inaktiv)</param>
        /// <param name="exchangeID">Filter: Börsenplatz (0 = Filter inaktiv)</param>
        /// <returns>Symbollist mit Suchertgebnissen</returns>
        public CALNENOSymbolList Search(CALNENOSearchTypes searchTyp, string searchText, long sectypeID = 0, long exchangeID = 0)
        {
            // Returns null when there is no valid session or the search could not start. It
            // returns a possibly empty list when the search started but found nothing.
            CALNENOSymbolListContentLoader symbolLoader = GetSymbolListContentLoader();
            CALNENOSymbolList symbolList = null;
            if (symbolLoader != null)
            {
                if (symbolLoader.BeginSymbolSearch(searchTyp, searchText, sectypeID, exchangeID))
                {
                    symbolList = new CALNENOSymbolList();
                    CALNENOSymbol symbol;
                    // Drains the loader one symbol at a time; the loop ends when GetNextSymbol
                    // reports no further symbol.
                    while (symbolLoader.GetNextSymbol(out symbol))
                    {
                        symbolList.Add(symbol);
                    }
                }
            }
            return symbolList;
        }
        #endregion

        #region symbol content
        /// <summary>
        /// Erweiterte Symbol-Information zu mehreren Symbole
        /// </summary>
        /// <param name="arrSymbolNo">Liste der Symbol-Nummer für die erweiterte Symbol-Informationen geladen werden sollen</param>
        /// <returns>CALNENOSymbolList mit den Instrumenten zu jeder Symbol-Nummer</returns>
        public CALNENOSymbolList GetSymbols(List<int> arrSymbolNo)
        {
            // Same null-versus-empty contract as the search above, but the request asks for
            // details of the given symbol numbers.
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            CALNENOSymbolList symbolList = null;
            if (symbolListLoader != null)
            {
                if (symbolListLoader.BeginSymbolLoad(arrSymbolNo))
                {
                    symbolList = new CALNENOSymbolList();
                    CALNENOSymbol symbol;
                    while (symbolListLoader.GetNextSymbol(out symbol))
                    {
                        symbolList.Add(symbol);
                    }
                }
            }
            return symbolList;
        }

        /// <summary>
        /// Symbol-Preisupdate für mehre Symbole anfordern
        /// </summary>
        /// <param name="arrSymbolNo">Liste aus Symbol-Nummer (NO)</param>
        /// <returns>CALNENOSymbolPriceUpdate </returns>
        public List<CALNENOSymbolPriceUpdate> GetPriceUpdates(List<int> arrSymbolNo)
        {
            // Returns null without a valid session or when the request cannot start. Otherwise it
            // returns one entry per update the loader yields.
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            List<CALNENOSymbolPriceUpdate> symbolPriceUpdates = null;
            if (symbolListLoader != null)
            {
                if (symbolListLoader.BeginSymbolPriceUpdateLoad(arrSymbolNo))
                {
                    // Capacity is set from the number of requested symbols only to size the list;
                    // the loop adds as many updates as the loader returns.
                    symbolPriceUpdates = new List<CALNENOSymbolPriceUpdate>(arrSymbolNo.Count);
                    CALNENOSymbolPriceUpdate symbolPriceUpdate;
                    while (symbolListLoader.GetSymbolPriceUpdate(out symbolPriceUpdate))
                    {
                        symbolPriceUpdates.Add(symbolPriceUpdate);
                    }
                }
            }
            return symbolPriceUpdates;
        }

        /// <summary>
        /// Watchlist Inhalt abfragen
        /// </summary>
        /// <param name="nWatchListID"></param>
        /// <returns>CALNENOSymbolList</returns>
        public CALNENOSymbolList GetWatchListContent(int nWatchListID)
        {
            // Returns null when not logged in or the request for this list ID fails, otherwise the
            // list's symbols in loader order.
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            CALNENOSymbolList symbolList = null;
            if (symbolListLoader != null)
            {
                if (symbolListLoader.BeginGetSymbolListContent(nWatchListID))
                {
                    symbolList = new CALNENOSymbolList();
                    CALNENOSymbol symbol;
                    while (symbolListLoader.GetNextSymbol(out symbol))
                    {
                        symbolList.Add(symbol);
                    }
                }
            }
            return symbolList;
        }

        /// <summary>
        /// Der Inhalt der Watchliste/Portfolio wird um ein weiteres Instrument erweitert
        /// </summary>
        /// <param name="listenId"></param>
        /// <param name="symbolNo"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        internal bool AddToWatchListContent(int listenId, int symbolNo, out CALNENOSymbol symbol)
        {
            // The out symbol is null and the result false when there is no valid session;
            // otherwise both come from the loader's add call.
            bool retRes = false;
            symbol = null;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                retRes = symbolListLoader.AddSymbolToList(listenId, symbolNo, out symbol);
            }
            return retRes;
        }

        /// <summary>
        /// Der Inhalt der Watchliste/Portfolio wird um weitere Instrumente erweitert
        /// </summary>
        /// <param name="listenId"></param>
        /// <param name="symbolNoList"></param>
        /// <returns></returns>
        internal bool AddToWatchListContent(int listenId, List<int> symbolNoList, out CALNENOSymbolList addedSymbols)
        {
            // Batch form of the single add. addedSymbols stays null unless a loader exists and
            // fills it.
            bool retRes = false;
            addedSymbols = null;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                retRes = symbolListLoader.AddSymbolToList(listenId, symbolNoList, out addedSymbols);
            }
            return retRes;
        }

        /// <summary>
        /// Ein Instrument aus der Watchliste/Portfolio wird gelöscht
        /// </summary>
        /// <param name="listenId"></param>
        /// <param name="entryId"></param>
        /// <returns></returns>
        internal bool DeleteFromWatchListContent(int listenId, long entryId)
        {
            // Returns false without a valid session; otherwise passes the loader's result through
            // for the single entry ID.
            bool ret = false;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                ret = symbolListLoader.DeleteEntryFromList(listenId, entryId);
            }
            return ret;
        }

        /// <summary>
        /// Mehrere Instrumente aus der Watchliste/Portfolio werden gelöscht
        /// </summary>
        /// <param name="listenId"></param>
        /// <param name="entryIds"></param>
        /// <returns></returns>
        internal bool DeleteFromWatchListContent(int listenId, List<long> entryIds)
        {
            // Deletes several entries of one list in one loader call; false when not logged in.
            bool ret = false;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                ret = symbolListLoader.DeleteEntryFromList(listenId, entryIds);
            }
            return ret;
        }

        /// <summary>
        /// Alle Instrumente aus der Watchliste/Portfolio werden gelöscht
        /// </summary>
        /// <param name="listenId"></param>
        /// <returns></returns>
        internal bool DeleteAllWatchListContent(int listenId)
        {
            // Clears a whole list in one loader call; false without a valid session.
            bool ret = false;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                ret = symbolListLoader.DeleteAllEntriesFromList(listenId);
            }
            return ret;
        }
        #endregion

        #region candleChart
        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolList"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public CALNENOBulkResultList GetCandleChart(CALNENOSymbolList symbolList, System.DateTime startDate, System.DateTime endDate)
        {
            // Forwards only the symbol numbers, so the date-range bulk overload below does the
            // work.
            return GetCandleChart(symbolList.GetSymboNoList(), startDate, endDate);
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolList"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public CALNENOBulkResultList GetCandleChart(CALNENOSymbolList symbolList, System.DateTime startDate)
        {
            // Forwards the symbol numbers to the start-date-only bulk overload.
            return GetCandleChart(symbolList.GetSymboNoList(), startDate);
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolNoList">List of Requested Symbolno +</param>
        /// <param name="startDate">Erster abzurufende Tag des Charts.</param>
        /// <returns>CALNENOBulkResultList</returns>
        public CALNENOBulkResultList GetCandleChart(System.Collections.Generic.List<int> symbolNoList, System.DateTime startDate, System.DateTime endDate)
        {
            // Unlike the symbol methods, the bulk chart methods return an empty result list, not
            // null, when there is no valid session or the bulk request cannot start.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOBulkResultList returnList = new CALNENOBulkResultList();//Dictionary<int, CALNENOCandleList>
            if (chartLoader != null)
            {
                List<CALNENOEoDChartBulkRequestInfo> bulkReqInfos = new List<CALNENOEoDChartBulkRequestInfo>();
                foreach (int nSymNo in symbolNoList)
                {
                    // One request entry per symbol, all with the same start date and 0 in the
                    // second argument. Duplicate symbol numbers are passed through as separate
                    // entries.
                    bulkReqInfos.Add(new CALNENOEoDChartBulkRequestInfo(nSymNo, 0, startDate));
                }
                if (chartLoader.BeginEodChartLoadBulk(bulkReqInfos))
                {
                    int nSymNo = 0;
                    CALNENOCandleList candleList;
                    // The end date is applied while reading each symbol's candles, not in the
                    // request entries. Each loop pass yields one symbol number with its candle
                    // list.
                    while (chartLoader.GetCandleChartDataBulk(out nSymNo, endDate, out candleList))
                    {
                        returnList.Add(new CALNENOBulkResult(nSymNo, candleList));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolNoList">List of Requested Symbolno +</param>
        /// <param name="startDate">Erster abzurufende Tag des Charts.</param>
        /// <returns>CALNENOBulkResultList</returns>
        public CALNENOBulkResultList GetCandleChart(List<int> symbolNoList, DateTime startDate)
        {
            // Same flow as the date-range bulk overload, but the reader is called without an end
            // date.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOBulkResultList returnList = new CALNENOBulkResultList();//Dictionary<int, CALNENOCandleList>
            if (chartLoader != null)
            {
                List<CALNENOEoDChartBulkRequestInfo> bulkReqInfos = new List<CALNENOEoDChartBulkRequestInfo>();
                foreach (int nSymNo in symbolNoList)
                {
                    bulkReqInfos.Add(new CALNENOEoDChartBulkRequestInfo(nSymNo, 0, startDate));
                }
                if (chartLoader.BeginEodChartLoadBulk(bulkReqInfos))
                {
                    int nSymNo = 0;
                    CALNENOCandleList candleList;
                    // Each returned pair becomes one CALNENOBulkResult; the order is the loader's
                    // order.
                    while (chartLoader.GetCandleChartDataBulk(out nSymNo, out candleList))
                    {
                        returnList.Add(new CALNENOBulkResult(nSymNo, candleList));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolNoList">List of Requested Symbolno +</param>
        /// <param name="timeBaseInMinutes">Timebase in Minuten des XOHLC Datensatzes. 1 intraday candle ist eproduct abhängig
        ///  (TBOHLC bei trade candles) das gleiche gilt für QBOHLC bei quote candles</param>
        /// <param name="startDate">Erster abzurufende Tag des Charts.</param>
        /// <returns>Dictionary<int,CALNENOCandleList></returns>
        public CALNENOBulkResultList GetCandleChart(List<int> symbolNoList, int timeBaseInMinutes, DateTime startDate)
        {
            // Intraday bulk request where every symbol shares one time base and start date.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOBulkResultList returnList = new CALNENOBulkResultList();//Dictionary<int, CALNENOCandleList>
            if (chartLoader != null)
            {
                List<CALNENOCandleChartBulkRequestInfo> bulkReqInfos = new List<CALNENOCandleChartBulkRequestInfo>();
                foreach (int nSymNo in symbolNoList)
                {
                    // The second constructor argument is 1 here. The count-based overload below
                    // passes its amount in the same position.
                    bulkReqInfos.Add(new CALNENOCandleChartBulkRequestInfo(nSymNo, 1, timeBaseInMinutes, startDate));
                }
                if (chartLoader.BeginIntradayCandleChartLoadBulk(bulkReqInfos))
                {
                    int nSymNo = 0;
                    CALNENOCandleList candleList;
                    while (chartLoader.GetCandleChartDataBulk(out nSymNo, out candleList))
                    {
                        returnList.Add(new CALNENOBulkResult(nSymNo, candleList));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolNoList">List of Requested Symbolno +</param>
        /// <param name="timeBaseInMinutesList">Timebase in Minuten des XOHLC Datensatzes. 1 intraday candle ist eproduct abhängig
        ///  (TBOHLC bei trade candles) das gleiche gilt für QBOHLC bei quote candles</param>
        /// <param name="startDateList">Erster abzurufende Tag des Charts.</param>
        /// <returns>Dictionary<int,CALNENOCandleList></returns>
        public CALNENOBulkResultList GetCandleChart(List<int> symbolNoList, List<int> timeBaseInMinutesList, List<DateTime> startDateList)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOBulkResultList returnList = new CALNENOBulkResultList();//Dictionary<int, CALNENOCandleList>
            // The three lists are read in parallel by index, so their lengths must match. For
            // example, 3 symbols, 3 time bases and 2 start dates skip the request entirely and
            // return an empty list.
            if (chartLoader != null && symbolNoList.Count == timeBaseInMinutesList.Count &&
                timeBaseInMinutesList.Count == startDateList.Count)
            {
                List<CALNENOCandleChartBulkRequestInfo> bulkReqInfos = new List<CALNENOCandleChartBulkRequestInfo>();
                for (int i = 0; i < symbolNoList.Count; i++)
                {
                    // Entry i combines symbolNoList[i], timeBaseInMinutesList[i] and
                    // startDateList[i], with the same fixed 1 as the single-time-base overload.
                    bulkReqInfos.Add(new CALNENOCandleChartBulkRequestInfo(symbolNoList[i], 1, timeBaseInMinutesList[i],
                        startDateList[i]));
                }
                if (chartLoader.BeginIntradayCandleChartLoadBulk(bulkReqInfos))
                {
                    int nSymNo = 0;
                    CALNENOCandleList candleList;
                    while (chartLoader.GetCandleChartDataBulk(out nSymNo, out candleList))
                    {
                        returnList.Add(new CALNENOBulkResult(nSymNo, candleList));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="SymbolList"></param>
        /// <param name="timeBaseInMinutes"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public CALNENOBulkResultList GetCandleChart(CALNENOSymbolList SymbolList, System.Int32 timeBaseInMinutes, System.DateTime startDate)
        {
            // Resolves to the List<int>, int, DateTime overload because the third argument is a
            // DateTime.
            return GetCandleChart(SymbolList.GetSymboNoList(), timeBaseInMinutes, startDate);
        }
        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert - Da bei dieser Funktion elementweises kopieren stattfinden muss, wird nur die Symbolnummer an die Subfunktion übergeben, um keine unnötigen Kopien zu erstellen
        /// </summary>
        /// <param name="SymbolList"></param>
        /// <param name="timeBaseInMinutes"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public CALNENOBulkResultList GetCandleChart(CALNENOSymbolList SymbolList, System.Int32 timeBaseInMinutes, System.Int32 amount)
        {
            // Resolves to the List<int>, int, int overload, which asks for a count of candles
            // instead of a start date.
            return GetCandleChart(SymbolList.GetSymboNoList(), timeBaseInMinutes, amount);
        }

        /// <summary>
        /// GetCandleChart Result nach Symbol Anzahl sortiert
        /// </summary>
        /// <param name="symbolNoList"></param>
        /// <param name="timeBaseInMinutes"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public CALNENOBulkResultList GetCandleChart(List<int> symbolNoList, int timeBaseInMinutes, int amount)
        {
            // Count-based intraday bulk load: every symbol asks for the same number of candles at
            // the same time base.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOBulkResultList returnList = new CALNENOBulkResultList();//Dictionary<int, CALNENOCandleList>
            if (chartLoader != null)
            {
                List<CALNENOCandleChartBulkRequestInfo> bulkReqInfos = new List<CALNENOCandleChartBulkRequestInfo>();
                foreach (int nSymNo in symbolNoList)
                {
                    // The amount goes where the other intraday overloads pass 1, and
                    // DateTime.MinValue is passed as the start date.
                    bulkReqInfos.Add(new CALNENOCandleChartBulkRequestInfo(nSymNo, amount, timeBaseInMinutes, DateTime.MinValue));
                }
                if (chartLoader.BeginIntradayCandleChartLoadBulk(bulkReqInfos))
                {
                    int nSymNo = 0;
                    CALNENOCandleList candleList;
                    while (chartLoader.GetCandleChartDataBulk(out nSymNo, out candleList))
                    {
                        returnList.Add(new CALNENOBulkResult(nSymNo, candleList));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// EoDCandlechart abrufen
        /// </summary>
        /// <param name="symbolNo"></param>
        /// <param name="startDate"></param>
        /// <returns></returns>
        public CALNENOCandleList GetCandleChart(int symbolNo, DateTime startDate)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            // Starts as an empty list. No valid session or a failed begin returns it empty, while
            // a started load whose data read fails returns null, so callers see three outcomes.
            CALNENOCandleList candleList = new CALNENOCandleList();
            if (chartLoader != null && chartLoader.BeginCandleChartLoadEoD(symbolNo, startDate))
            {
                // GetCandleChartData replaces the empty list through its out parameter, and a
                // false result turns the return value into null.
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;

        }
        /// <summary>
        /// EoDCandleChart abrufen
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="timeBaseInMinutes">Timebase in Minuten</param>
        /// <param name="startDate">Anfangsdatum</param>
        /// <returns></returns>
        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, DateTime startDate)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // Same three-outcome contract, with false passed as the loader's last argument; the
            // overload below passes true instead.
            if (chartLoader != null && chartLoader.BeginCandleChartLoad(symbolNo, timeBaseInMinutes, startDate, false))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }

        /// <summary>
        /// CandleChart abrufen
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="timeBaseInMinutes">Timebase in Minuten</param>
        /// <param name="startDate">Anfangsdatum</param>
        /// <returns></returns>
        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, DateTime startDate, bool enableWeekend)
        {
            // With enableWeekend false this simply delegates to the overload above, which sends
            // false.
            if (!enableWeekend)
            {
                return GetCandleChart(symbolNo, timeBaseInMinutes, startDate);
            }

            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // The only difference from the delegated path is true as the loader's last argument.
            if (chartLoader != null && chartLoader.BeginCandleChartLoad(symbolNo, timeBaseInMinutes, startDate, true))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }

        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, int RequestedBars)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // Count-based load: RequestedBars candles at the given time base, with
            // DateTime.MinValue as the start date.
            if (chartLoader != null && chartLoader.BeginCandleChartLoadCandleCount(symbolNo, timeBaseInMinutes, RequestedBars, DateTime.MinValue))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }

        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, int RequestedBars, System.DateTime startDate)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // Same count-based load with a caller-supplied start date in place of
            // DateTime.MinValue.
            if (chartLoader != null && chartLoader.BeginCandleChartLoadCandleCount(symbolNo, timeBaseInMinutes, RequestedBars, startDate))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }

        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, int RequestedBars, System.DateTime startDate, Boolean enableWeekend)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // Count-based load that also forwards the weekend flag to the loader.
            if (chartLoader != null && chartLoader.BeginCandleChartLoadCandleCount(symbolNo, timeBaseInMinutes, RequestedBars, startDate, enableWeekend))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }

        public CALNENOCandleList GetCandleChart(int symbolNo, int timeBaseInMinutes, System.DateTime startDate, CALNENOQuoteTypes quoteType)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOCandleList candleList = new CALNENOCandleList();
            // Asks for a count of 1 with the weekend flag set to true and the given quote type.
            // The result follows the same empty/null contract as the other single-symbol
            // overloads.
            if (chartLoader != null && chartLoader.BeginCandleChartLoadCandleCount(symbolNo, timeBaseInMinutes, 1, startDate, true, quoteType))
            {
                if (!chartLoader.GetCandleChartData(out candleList))
                {
                    candleList = null;
                }
            }
            return candleList;
        }
        #endregion

        #region Intradaychart
        /// <summary>
        /// GetIntradayChart .. benutzte vorallendingen für die Erstellung des Charts aus dem CALNENO-Server
        ///  zusätzlich finden  optische Anpassungen statt
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="startDate">StartDatum.  Achtung Uhrzeit im Datum beachten.  Ist die angegebene Uhrzeit z.b. 21:00 und noch nicht gekommen
        /// wird der ChartZeitraum um einen Tag nach hinten gesetzt
        ///  z.b   Datum  = 01.3.2009 0:00   Berichtszeitraum 00:00-23.59   Abstand 1 Tag  als Bericht vom 28.2.09 0:00 - 28.2.09 23.59      </param>
        /// <param name="RequestedDays">Anzahl der maximal angeforderten Tage.   (wird berachnet wenn parameteranzahl genutzt wird)</param>
        public CALNENOQuoteTickList GetIntradayChart(System.Int32 symbolNo, System.DateTime startDate, System.DateTime endDate, System.Int32 RequestedDays = -1)
        {
            // Returns null without a valid session or when the load cannot start. Only trade ticks
            // are returned; ask and bid lists from each day are discarded.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOQuoteTickList ret_TradeData = null;

            if (chartLoader != null)
            {
                // A start on a non-trading day is moved back to the preceding trading day before
                // the day count is taken.
                if (!startDate.IsStockMarketDay())
                    startDate = startDate.PrecedingStockMarketDay();

                // Counts calendar days inclusive: a start on Monday the 3rd and an end on Friday
                // the 7th give 7−3+1 = 5.
                int RequestedDaysTmp = (endDate.Date - startDate.Date).Days + 1;
                // An end date before the start date gives a zero or negative count, which is
                // raised to a single day.
                if (RequestedDaysTmp <= 0) RequestedDaysTmp = 1;
                // A positive RequestedDays only ever shrinks the count. In the example above,
                // RequestedDays 2 turns 5 into 2, while RequestedDays 9 leaves 5.
                if ((RequestedDays > 0) && (RequestedDays < RequestedDaysTmp)) RequestedDaysTmp = RequestedDays;   //  (RequestedDays ist wichtiger)
                // Below 30 days the per-day tick load is used, and the byte cast cannot overflow.
                // From 30 days on, the bulk path below is taken.
                if (RequestedDaysTmp < 30)
                {
                    if (chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)RequestedDaysTmp, false))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        // Runs once per counted day and steps dt by calendar day, not by trading
                        // day. A Saturday start moved back to Friday with a Monday end gives 4
                        // passes: Friday, Saturday, Sunday and Monday.
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData, AskData, BidData;
                            // A day whose read fails adds nothing, and the loop still moves on to
                            // the next date.
                            if (chartLoader.GetIntradayTickChartData(out TradeData, out AskData, out BidData, dt, endDate, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                                ret_TradeData.AddRange(TradeData);
                            dt = dt.AddDays(1);
                        }
                    }
                }
                else
                {
                    // The bulk load is started from the start date only; the end date is applied
                    // when each block is read.
                    if (chartLoader.BeginIntradayChartLoadBulk(symbolNo, startDate.Date, true))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        // Runs RequestedDaysTmp times. GetIntradayTickChartDataBulk moves dt
                        // forward itself through the ref argument, so this loop never changes dt
                        // directly.
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData;
                            chartLoader.GetIntradayTickChartDataBulk(out TradeData, ref dt, endDate);
                            if (TradeData != null)
                                ret_TradeData.AddRange(TradeData);
                        }
                    }
                }
            }
            return ret_TradeData;
        }

        /// <summary>
        /// GetIntradayChart Quotes with KursFlags
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="startDate">StartDatum.  Achtung Uhrzeit im Datum beachten.  Ist die angegebene Uhrzeit z.b. 21:00 und noch nicht gekommen
        /// wird der ChartZeitraum um einen Tag nach hinten gesetzt
        ///  z.b   Datum  = 01.3.2009 0:00   Berichtszeitraum 00:00-23.59   Abstand 1 Tag  als Bericht vom 28.2.09 0:00 - 28.2.09 23.59      </param>
        /// <param name="quoteType">Typ der zurückgegebenen Quotes</param>
        /// <returns></returns>
        public CALNENOQuoteTickList GetIntradayChart(System.Int32 symbolNo, System.DateTime startDate, System.DateTime endDate, CALNENOQuoteTypes quoteType)
        {
            // Variant with a quote-type filter. It does not take a RequestedDays cap, so the span
            // is set only by startDate and endDate.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOQuoteTickList ret_TradeData = null;

            if (chartLoader != null)
            {
                if (!startDate.IsStockMarketDay())
                    startDate = startDate.PrecedingStockMarketDay();

                // Inclusive calendar-day count as in the overload above, raised to at least 1.
                int RequestedDaysTmp = (endDate.Date - startDate.Date).Days + 1;
                if (RequestedDaysTmp <= 0)
                    RequestedDaysTmp = 1;
                if (RequestedDaysTmp < 30)
                {
                    // Uses the quote-type load for spans under 30 days and casts the count to
                    // byte, as the other overload does.
                    if (chartLoader.BeginIntradayTickChartLoadDaysKursFlags(symbolNo, (byte)RequestedDaysTmp, quoteType))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData, AskData, BidData;
                            if (chartLoader.GetIntradayTickChartData(out TradeData, out AskData, out BidData, dt, endDate, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                            {
                                ret_TradeData.AddRange(TradeData);
                            }
                            // Here dt advances by trading day, not by calendar day. It takes
                            // RequestedDaysTmp passes starting from startDate.Date.
                            dt = dt.NextStockMarketDay();
                        }
                    }
                }
                else
                {
                    // The quote-type bulk load receives both the start and the end date up front.
                    if (chartLoader.BeginIntradayChartLoadBulkKursFlags(symbolNo, startDate.Date, endDate.Date, quoteType))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData;
                            // As in the other bulk path, the reader advances dt through the ref
                            // argument; a null block is skipped.
                            chartLoader.GetIntradayTickChartDataBulk(out TradeData, ref dt, endDate);
                            if (TradeData != null)
                            {
                                ret_TradeData.AddRange(TradeData);
                            }
                        }
                    }
                }
            }
            return ret_TradeData;
        }

        /// <summary>
        /// GetIntradayChart .. benutzte vorallendingen für die Erstellung des Charts aus dem CALNENO-Server
        ///  zusätzlich finden  optische Anpassungen statt
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="startDate">StartDatum.  Achtung Uhrzeit im Datum beachten.  Ist die angegebene Uhrzeit z.b. 21:00 und noch nicht gekommen
        /// wird der ChartZeitraum um einen Tag nach hinten gesetzt
        ///  z.b   Datum  = 01.3.2009 0:00   Berichtszeitraum 00:00-23.59   Abstand 1 Tag  als Bericht vom 28.2.09 0:00 - 28.2.09 23.59      </param>
        /// <param name="RequestedDays">Anzahl der maximal angeforderten Tage.   (wird berachnet wenn parameteranzahl genutzt wird)</param>
        public CALNENOQuoteTickList GetIntradayChart(System.Int32 symbolNo, System.DateTime startDate, System.Int32 RequestedDays = -1)
        {
            // Same as the end-date overload, but the span runs from the (moved-back) start date to
            // today's date.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOQuoteTickList ret_TradeData = null;

            if (chartLoader != null)
            {
                if (!startDate.IsStockMarketDay())
                    startDate = startDate.PrecedingStockMarketDay();

                // Counted against DateTime.Now, so the result changes with the day the call is
                // made.
                int RequestedDaysTmp = (DateTime.Now.Date - startDate.Date).Days + 1;
                if (RequestedDaysTmp <= 0) RequestedDaysTmp = 1;
                if ((RequestedDays > 0) && (RequestedDays < RequestedDaysTmp)) RequestedDaysTmp = RequestedDays;   //  (RequestedDays ist wichtiger)
                if (RequestedDaysTmp < 30)
                {
                    if (chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)RequestedDaysTmp, false))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData, AskData, BidData;
                            // No end date is passed here, so each day is read without an upper
                            // time limit.
                            if (chartLoader.GetIntradayTickChartData(out TradeData, out AskData, out BidData, dt, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                            {
                                ret_TradeData.AddRange(TradeData);
                            }
                            dt = dt.AddDays(1);
                        }
                    }
                }
                else
                {
                    if (chartLoader.BeginIntradayChartLoadBulk(symbolNo, startDate.Date, true))
                    {
                        ret_TradeData = new CALNENOQuoteTickList();
                        System.DateTime dt = startDate.Date;
                        while (RequestedDaysTmp-- > 0)
                        {
                            CALNENOQuoteTickList TradeData;
                            // Bulk read without an end date; dt is again advanced by the reader.
                            chartLoader.GetIntradayTickChartDataBulk(out TradeData, ref dt);
                            if (TradeData != null)
                                ret_TradeData.AddRange(TradeData);
                        }
                    }
                }
            }
            return ret_TradeData;
        }

        /// <summary>
        /// GetMarketDepth .. letzter Trade sowie Ask- und Bid-Quotes der Markttiefe
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        public CALNENOMarketDepth GetMarketDepth(System.Int32 symbolNo)
        {
            // Returns null without a valid session, when the load cannot start, or when the server
            // reports a negative result after reading.
            CALNENOChartLoader chartLoader = GetChartLoader();
            CALNENOMarketDepth ret_marketDepth = null;

            if (chartLoader != null)
            {
                if (chartLoader.BeginMarketDepthLoad(symbolNo))
                {
                    ret_marketDepth = new CALNENOMarketDepth();
                    ret_marketDepth.SymbolNo = symbolNo;
                    ret_marketDepth.Ask = new CALNENOQuoteTickList();
                    ret_marketDepth.Bid = new CALNENOQuoteTickList();
                    CALNENOQuoteTick symQuote;
                    CALNENOQuoteTick bidQuote;
                    CALNENOQuoteTick askQuote;
                    int counter = 0;
                    // Every row returned by the loader adds one ask and one bid quote, so Ask and
                    // Bid always have the same length.
                    while (chartLoader.GetMarketDepthData(out symQuote, out bidQuote, out askQuote))
                    {
                        // Only the trade quote from the first row is kept as LastTrade; the trade
                        // quotes of later rows are ignored.
                        if (counter == 0)
                        {
                            ret_marketDepth.LastTrade = symQuote;
                        }
                        ret_marketDepth.Ask.Add(askQuote);
                        ret_marketDepth.Bid.Add(bidQuote);
                        counter++;
                    }
                    // Checked after all rows are read, so a negative server result discards the
                    // depth even when rows were collected.
                    if (chartLoader.GetServerResult() < 0)
                    {
                        ret_marketDepth = null;
                    }
                }
                else
                {
                    ret_marketDepth = null;
                }
            }
            return ret_marketDepth;
        }

        /// <summary>
        /// obsolete (deprecated)
        /// </summary>
        /// <param name="symbolNo"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="TradeData"></param>
        /// <param name="AskData"></param>
        /// <param name="BidData"></param>
        /// <param name="RequestedDays"></param>
        public Boolean GetIntradayChart(int symbolNo, DateTime startDate, System.DateTime endDate,
                                        out CALNENOQuoteTickList TradeData, out CALNENOQuoteTickList AskData, out CALNENOQuoteTickList BidData,
                                        int RequestedDays = -1)
        {
            // Deprecated form that returns trade, ask and bid lists separately. All three are null
            // unless the load starts.
            CALNENOChartLoader chartLoader = GetChartLoader();
            TradeData = null;
            AskData = null;
            BidData = null;

            if (chartLoader != null)
            {
                // The day count runs to today, not to endDate. endDate only limits each day's
                // read.
                int RequestedDaysTmp = (DateTime.Now.Date - startDate.Date).Days + 1;
                if (RequestedDaysTmp <= 0) RequestedDaysTmp = 1;
                if ((RequestedDays > 0) && (RequestedDays < RequestedDaysTmp)) RequestedDaysTmp = RequestedDays;   //  (RequestedDays ist wichtiger)
                // Clamps before the byte cast so large spans do not wrap: 300 days become 255
                // rather than 300−256 = 44.
                if (RequestedDaysTmp > byte.MaxValue) RequestedDaysTmp = byte.MaxValue;

                // Passes true as the flag where the list-returning overloads pass false.
                if (chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)RequestedDaysTmp, true))
                {
                    TradeData = new CALNENOQuoteTickList();
                    AskData = new CALNENOQuoteTickList();
                    BidData = new CALNENOQuoteTickList();
                    System.DateTime dt = startDate.Date;
                    while (RequestedDaysTmp-- > 0)
                    {
                        CALNENOQuoteTickList TradeDataTmp, AskDataTmp, BidDataTmp;
                        if (chartLoader.GetIntradayTickChartData(out TradeDataTmp, out AskDataTmp, out BidDataTmp, dt, endDate, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                        {
                            TradeData.AddRange(TradeDataTmp);
                            AskData.AddRange(AskDataTmp);
                            BidData.AddRange(BidDataTmp);
                        }
                        // Steps by trading day, so the passes cover RequestedDaysTmp trading days
                        // starting from startDate.Date.
                        dt = dt.NextStockMarketDay();
                    }
                    // Returns true once the load started, even if every day's read failed and the
                    // three lists are empty.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// obsolete (deprecated)
        /// </summary>
        /// <param name="symbolNo"></param>
        /// <param name="startDate"></param>
        /// <param name="TradeData"></param>
        /// <param name="AskData"></param>
        /// <param name="BidData"></param>
        /// <param name="RequestedDays"></param>
        public Boolean GetIntradayChart(System.Int32 symbolNo, System.DateTime startDate, out CALNENOQuoteTickList TradeData, out CALNENOQuoteTickList AskData, out CALNENOQuoteTickList BidData, int RequestedDays = -1)
        {
            // Same as the deprecated overload above, but each day is read without an end date.
            CALNENOChartLoader chartLoader = GetChartLoader();
            TradeData = null;
            AskData = null;
            BidData = null;

            if (chartLoader != null)
            {
                int RequestedDaysTmp = (DateTime.Now.Date - startDate.Date).Days + 1;
                if (RequestedDaysTmp <= 0) RequestedDaysTmp = 1;
                if ((RequestedDays > 0) && (RequestedDays < RequestedDaysTmp)) RequestedDaysTmp = RequestedDays;   //  (RequestedDays ist wichtiger)
                // Same clamp to 255 days before the cast to byte.
                if (RequestedDaysTmp > byte.MaxValue) RequestedDaysTmp = byte.MaxValue;

                if (chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)RequestedDaysTmp, true))
                {
                    TradeData = new CALNENOQuoteTickList();
                    AskData = new CALNENOQuoteTickList();
                    BidData = new CALNENOQuoteTickList();
                    System.DateTime dt = startDate.Date;
                    while (RequestedDaysTmp-- > 0)
                    {
                        CALNENOQuoteTickList TradeDataTmp, AskDataTmp, BidDataTmp;
                        if (chartLoader.GetIntradayTickChartData(out TradeDataTmp, out AskDataTmp, out BidDataTmp, dt, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                        {
                            TradeData.AddRange(TradeDataTmp);
                            AskData.AddRange(AskDataTmp);
                            BidData.AddRange(BidDataTmp);
                        }
                        dt = dt.NextStockMarketDay();
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// GetIntradayChart .. benutzte vorallendingen für die Erstellung des Charts aus dem CALNENO-Server
        ///  zusätzlich finden  optische Anpassungen statt
        /// </summary>
        /// <param name="symbolNo">Symbolnummer</param>
        /// <param name="chartDates">Liste von Handelstagen</param>
        /// <param name="TradeData"> Rückgabepointer auf die von der Methode erstellte QuoteList</param>
        /// <param name="AskData">  Rückgabepointer auf die von der Methode erstellte QuoteList</param>
        /// <param name="BidData">Rückgabepointer auf die von der Methode erstellte QuoteList</param>
        public Boolean GetIntradayChart(System.Int32 symbolNo, System.DateTime[] chartDates, out CALNENOQuoteTickList TradeData, out CALNENOQuoteTickList AskData, out CALNENOQuoteTickList BidData)
        {
            // Loads exactly the given trading dates and returns trade, ask and bid ticks for each.
            // The outs stay null and the result false when there is no session or the date count
            // is out of range.
            CALNENOChartLoader chartLoader = GetChartLoader();
            TradeData = null;
            AskData = null;
            BidData = null;

            if (chartLoader != null)
            {

                int requestedDaysTmp = chartDates.Length;
                // Accepts 1 to 179 dates. An empty array returns false before any request, and the
                // upper bound keeps the byte cast exact.
                if (requestedDaysTmp > 0 && requestedDaysTmp < 180 &&
                    chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)requestedDaysTmp, true))
                {
                    TradeData = new CALNENOQuoteTickList();
                    AskData = new CALNENOQuoteTickList();
                    BidData = new CALNENOQuoteTickList();

                    // Every date is prepared before any data is collected. The second loop then
                    // reads the prepared data for each date in the array's order.
                    for (int i = 0; i < requestedDaysTmp; i++)
                    {
                        chartLoader.PrepareIntradayTickChartData(chartDates[i], DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
                    }

                    for (int i = 0; i < requestedDaysTmp; i++)
                    {
                        CALNENOQuoteTickList TradeDataTmp, AskDataTmp, BidDataTmp;
                        // A date whose prepared data cannot be read is skipped; the result is
                        // still true.
                        if (chartLoader.GetPreparedIntradayTickChartData(out TradeDataTmp, out AskDataTmp, out BidDataTmp, chartDates[i]))
                        {
                            TradeData.AddRange(TradeDataTmp);
                            AskData.AddRange(AskDataTmp);
                            BidData.AddRange(BidDataTmp);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same bounds and outputs as the public overload, but reads each date directly with
        /// GetIntradayTickChartData, without the prepare pass.
        /// </summary>
        private Boolean GetIntradayChart_(System.Int32 symbolNo, System.DateTime[] chartDates, out CALNENOQuoteTickList TradeData, out CALNENOQuoteTickList AskData, out CALNENOQuoteTickList BidData)
        {
            CALNENOChartLoader chartLoader = GetChartLoader();
            TradeData = null;
            AskData = null;
            BidData = null;

            if (chartLoader != null)
            {

                Int32 requestedDaysTmp = chartDates.Length;
                if (requestedDaysTmp > 0 && requestedDaysTmp < 180 && chartLoader.BeginIntradayTickChartLoadDays(symbolNo, (byte)requestedDaysTmp, true))
                {
                    TradeData = new CALNENOQuoteTickList();
                    AskData = new CALNENOQuoteTickList();
                    BidData = new CALNENOQuoteTickList();

                    for (int i = 0; i < requestedDaysTmp; i++)
                    {
                        CALNENOQuoteTickList TradeDataTmp, AskDataTmp, BidDataTmp;
                        if (chartLoader.GetIntradayTickChartData(out TradeDataTmp, out AskDataTmp, out BidDataTmp, chartDates[i], DateTime.MinValue, DateTime.MinValue, DateTime.MinValue))
                        {
                            TradeData.AddRange(TradeDataTmp);
                            AskData.AddRange(AskDataTmp);
                            BidData.AddRange(BidDataTmp);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        #region utils
        /// <summary>
        /// Ladet Userobject Loader für weitere Funktionen
        /// </summary>
        /// <returns></returns>
        internal CALNENOUserObjectsLoader GetUserObjectLoader()
        {
            // Each call returns a new loader bound to the current session and endpoint, or null
            // while the session is invalid.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENOUserObjectsLoader(SessionInfo, _servEndPoint);
        }

        internal CALNENOTreeStructLoader GetTreeStructLoader()
        {
            // Same pattern: null while the session is invalid, otherwise a new tree-structure
            // loader.
            if (SessionInfo.Invalid) return null;
            return new CALNENOTreeStructLoader(SessionInfo, _servEndPoint);
        }

        internal CALNENOTreeFolderLoader GetTreeFolderLoader()
        {
            // Same pattern for the tree-folder loader.
            if (SessionInfo.Invalid) return null;
            return new CALNENOTreeFolderLoader(SessionInfo, _servEndPoint);
        }

        /// <summary>
        /// Merges one object type's folders, tree entries and user objects into the caller's
        /// collections. Keys or IDs already present are left alone, so repeated calls only add what
        /// is new. It builds its loaders directly rather than through the helpers above and returns
        /// true after all three passes.
        /// </summary>
        internal Boolean GetUserObjectFolderStructure(CALNENOUserObjectType lObjectType, ref List<CALNENOTreeEntry> treeStructs, ref Dictionary<long, CALNENOTreeFolder> treeFolders, ref Dictionary<long, CALNENOUserObject> treeItems)
        {
            CALNENOTreeFolderLoader treeFolderLoader = new CALNENOTreeFolderLoader(SessionInfo, _servEndPoint);
            if (treeFolderLoader != null)
            {
                treeFolderLoader.BeginGetTreeNodes((int)lObjectType);
                CALNENOTreeFolder folder = treeFolderLoader.GetNextFolder();
                while (folder != null)
                {
                    CALNENOTreeFolder folderTmp;//find
                    // When a folder ID is already in the dictionary, the existing folder is kept
                    // and the new one is dropped.
                    if (!treeFolders.TryGetValue(folder.NodeId, out folderTmp))
                    {
                        treeFolders.Add(folder.NodeId, folder);
                    }
                    folder = treeFolderLoader.GetNextFolder();
                }
            }

            CALNENOTreeStructLoader treeStructLoader = new CALNENOTreeStructLoader(SessionInfo, _servEndPoint);
            if (treeStructLoader != null)
            {
                treeStructLoader.BeginGetTreeStruct((int)lObjectType);
                CALNENOTreeEntry structElement = treeStructLoader.GetNextTreeStruct();
                while (structElement != null)
                {
                    // List.Find returns null when no entry matches, so an entry is added only when
                    // no entry with the same Id is present yet. Each check scans the whole list.
                    if (treeStructs.Find(sElement => sElement.Id == structElement.Id) == null)
                    {
                        treeStructs.Add(structElement);
                    }
                    structElement = treeStructLoader.GetNextTreeStruct();
                }
            }

            CALNENOUserObjectsLoader userObjLoader = new CALNENOUserObjectsLoader(SessionInfo, _servEndPoint);
            if (userObjLoader != null)
            {
                // Requests user objects of the same type as the folders and tree entries, with the
                // fixed arguments false and 0.
                userObjLoader.BeginGetUserObjects((int)lObjectType, false, 0);
                CALNENOUserObject userObj = userObjLoader.GetNextUserObject();
                while (userObj != null)
                {
                    CALNENOUserObject userObjTmp;//find
                    // As with folders, the first object stored under an Id wins.
                    if (!treeItems.TryGetValue(userObj.Id, out userObjTmp))
                    {
                        treeItems.Add(userObj.Id, userObj);
                    }
                    userObj = userObjLoader.GetNextUserObject();
                }
            }
            return true;
        }

        #region PushFeed
        /// <summary>
        /// Created lazily by GetPushFeed and dropped by Logout. The watchdog timer reads it to
        /// decide whether a keep-alive is needed.
        /// </summary>
        private CALNENOPushFeed _PushFeedLoader { get; set; }

        public CALNENOPushFeed GetPushFeed()
        {
            if (_PushFeedLoader == null)
            {
                // While the session is invalid the field stays null, so a later call tries again.
                // Once created, the same feed is returned until Logout clears it.
                _PushFeedLoader = SessionInfo.Invalid ? null : new CALNENOPushFeed(SessionInfo, _servEndPoint, _serverDate, this);
            }
            return _PushFeedLoader;
        }
        #endregion

        public Boolean GetSymbol(System.Int32 symbolNo, out CALNENOSymbol symbol)
        {
            // Bool-returning wrapper: true exactly when the lookup below produced a non-null
            // symbol.
            symbol = GetSymbol(symbolNo);
            if (symbol != null)
                return true;
            else
                return false;
        }
        public CALNENOSymbol GetSymbol(System.Int32 symbolNo)
        {
            CALNENOSymbol retSymbol = null;
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                // The loader's return value is not checked; retSymbol holds whatever the loader
                // wrote to its out parameter.
                symbolListLoader.GetSymbol(symbolNo, out retSymbol);
            }
            return retSymbol;
        }

        #region Catalog
        public Boolean GetCatalogStructure(ref List<CALNENOCatalogEntry> CatStuct, ref Dictionary<long, CALNENOCatalogFolder> CatFolder, ref Dictionary<long, CALNENOCatalogItem> CatItems)
        {
            // Fills the caller's three catalog collections through the loader; false without a
            // valid session.
            CALNENOCatalogLoader catalogLoader = GetCatalogLoader();
            if (catalogLoader != null)
            {
                return catalogLoader.GetCatalogStructure(ref CatStuct, ref CatFolder, ref CatItems);
            }
            return false;
        }
        #endregion

        #region News
        public List<CALNENONews> GetHeadlines(System.DateTime dtFrom)
        {
            // Returns an empty list, not null, when there is no valid session.
            List<CALNENONews> ret_entryList = new List<CALNENONews>();
            CALNENONewsLoader newsLoader = GetNewsLoader();
            if (newsLoader != null)
            {
                newsLoader.GetHeadlines(ref ret_entryList, dtFrom);
            }
            return ret_entryList;
        }

        public List<CALNENONews> GetHeadlines(long lastNewsID)
        {
            // Same as the date overload, but the loader is given a news ID instead of a start
            // date.
            List<CALNENONews> ret_entryList = new List<CALNENONews>();
            CALNENONewsLoader newsLoader = GetNewsLoader();
            if (newsLoader != null)
            {
                newsLoader.GetHeadlines(ref ret_entryList, lastNewsID);
            }
            return ret_entryList;
        }

        public string GetNewsBody(long NewsID)
        {
            // Returns an empty string without a valid session; otherwise the loader writes the
            // body into it by reference.
            string news = "";
            CALNENONewsLoader newsLoader = GetNewsLoader();
            if (newsLoader != null)
            {
                newsLoader.GetNewsBody(NewsID, ref news);
            }
            return news;
        }
        #endregion

        /// <summary>
        /// Abrufen der CatalogContent nach CatID
        /// </summary>
        /// <param name="catalogueID"></param>
        /// <returns></returns>
        public CALNENOSymbolList GetCatalogContent(long catalogueID)
        {
            // Returns null without a valid session; otherwise whatever the catalog loader returns
            // for this ID.
            CALNENOCatalogLoader catalogLoader = GetCatalogLoader();
            if (catalogLoader != null)
            {
                return catalogLoader.GetCatalogContent(catalogueID);
            }
            return null;
        }

        #region Katalog/Orderboard
        /// <summary>
        /// Die Funktion holt für ein das in aContent angegebene Future Put/Call ORDERBOARD-DATEN Zum entsprechenden basiswert Und Datum. 
        /// </summary>
        /// <param name="symbolNo">Content Object</param>
        /// <returns></returns>
        public CALNENOOptionsMatrix GetOptionsMatrix(int symbolNo)
        {
            // Besides the session, this reads _userInfo.Exchanges. Login fills _userInfo for every
            // valid session it creates.
            CALNENOSymbolListContentLoader symbolListLoader = GetSymbolListContentLoader();
            if (symbolListLoader != null)
            {
                return symbolListLoader.GetOptionsMatrix(symbolNo, _userInfo.Exchanges);
            }
            return null;
        }

        #endregion

        #region Watchlist
        /// <summary>
        /// WatchList bei CALNENO-Server anlegen
        /// </summary>
        /// <param name="name"></param>
        /// <param name="CatalogID"></param>
        /// <returns></returns>
        public Int32 AddWatchList(System.String name, System.Int32 CatalogID)
        {
            // Builds the list request directly, without the session check the loader helpers
            // perform, and returns the server's integer result unchanged.
            CALNENOListenRequest listRequest = new CALNENOListenRequest(SessionInfo, _servEndPoint); 
            return listRequest.AddList(name, CatalogID);
        }

        /// <summary>
        /// WatchList bei CALNENO-Server umbennenen
        /// </summary>
        /// <param name="ListID">Watchlist/Portfolio-ID</param>
        /// <param name="name">Neuer Name für die Watchlist</param>
        /// <returns></returns>
        public Int32 RenameWatchList(System.Int32 ListID, System.String name)
        {
            // Same direct request; the return value is the server's result for the rename.
            CALNENOListenRequest listRequest = new CALNENOListenRequest(SessionInfo, _servEndPoint); 
            return listRequest.RenameList(ListID, name);
        }

        /// <summary>
        /// WatchList vom CALNENO-Server löschen
        /// </summary>
        /// <param name="ListID"></param>
        /// <returns></returns>
        public Int32 DeleteWatchList(System.Int32 ListID)
        {
            // Same direct request; the return value is the server's result for the delete.
            CALNENOListenRequest listRequest = new CALNENOListenRequest(SessionInfo, _servEndPoint); 
            return listRequest.DeleteList(ListID);
        }
        #endregion
        #endregion

        #region modular loader/request
        internal CALNENOSymbolListContentLoader GetSymbolListContentLoader()
        {
            // Every data method goes through helpers like this one. The session check here is why
            // those methods return null, false or empty results before Login.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENOSymbolListContentLoader(SessionInfo, _servEndPoint);
        }

        internal CALNENOCatalogLoader GetCatalogLoader()
        {
            // Same pattern for catalog requests.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENOCatalogLoader(SessionInfo, _servEndPoint);
        }

        internal CALNENONewsLoader GetNewsLoader()
        {
            // Same pattern for news requests.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENONewsLoader(SessionInfo, _servEndPoint);
        }

        internal CALNENOChartLoader GetChartLoader()
        {
            // Same pattern for all chart, intraday and market-depth requests.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENOChartLoader(SessionInfo, _servEndPoint);
        }

        private CALNENOAlertLoader GetAlertLoader()
        {
            // Same pattern for alert requests.
            if (SessionInfo.Invalid)
                return null;
            return new CALNENOAlertLoader(SessionInfo, _servEndPoint);
        }
        #endregion modular loader/request

        #region CALNENOUnderlyingAssetChartInfo
        public Boolean GetDerivateUnderlyingAssetChartInfo(string WPKBasis, ref CALNENOUnderlyingAssetChartInfo chartInfo)
        {
            // Fills the ref chart info for one underlying key; true only when the loader succeeds.
            CALNENOChartLoader chartLoader = GetChartLoader();
            if (chartLoader != null)
            {
                if (chartLoader.GetOSBasisJahresDaten(WPKBasis, ref chartInfo))
                {
                    return true;
                }
            }
            return false;
        }

        public Boolean GetDerivateUnderlyingAssetChartInfo(List<String> WPKBasis, ref List<CALNENOUnderlyingAssetChartInfo> chartInfos)
        {
            // List form: one call fills the ref list for all given keys.
            CALNENOChartLoader chartLoader = GetChartLoader();
            if (chartLoader != null)
            {
                if (chartLoader.GetOSBasisJahresDaten(WPKBasis, ref chartInfos))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion CALNENOUnderlyingAssetChartInfo

        #region watchdog
        /// <summary>
        /// Read by both the timer callback and the watchdog loop. Login sets it to true and Logout
        /// to false, which stops both from sending further keep-alives.
        /// </summary>
        Boolean _watchDogRun;
        /// <summary>
        /// Logout joins this thread when it is running; WatchDogProc sets it back to null when its
        /// loop ends.
        /// </summary>
        Thread _watchDogThread;

        /// <summary>
        /// Total pause in milliseconds between keep-alive requests in DoWatchDogWork.
        /// </summary>
        Int32 WatchDogSleepTime = 10000;
        /// <summary>
        /// Static thread entry point: the connection arrives as the context object, runs its loop,
        /// then clears its own thread reference.
        /// </summary>
        private static void WatchDogProc(Object context)
        {
            CALNENOServerConnection target = (CALNENOServerConnection)context;
            target.DoWatchDogWork();
            target._watchDogThread = null;
        }
        private void DoWatchDogWork()
        {
            // The pause is split into 100 ms steps: 10000 / 100 = 100 sleeps. Clearing
            // _watchDogRun stops the wait within about 100 ms rather than after the full 10 s.
            int bis = WatchDogSleepTime / 100;
            while (_watchDogRun)
            {
                for (int i = 0; _watchDogRun && i < bis; i++)
                {
                    Thread.Sleep(100);
                }
                // Checked again after the wait so no request goes out once Logout has cleared the
                // flag during the sleep.
                if (_watchDogRun)
                {
                    CALNENOUserRequest userRequest = new CALNENOUserRequest(SessionInfo, _servEndPoint);
                    userRequest.WatchDogRequest();
                }
            }
        }
        #endregion
    }
}
