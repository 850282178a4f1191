/*
 * Implements the user commands of a request/response protocol on top of CALNENORequest. Each
 * method opens a request with a CALNENOUserRequestCommands code, writes its arguments into DataOut
 * and sends them with WriteData. It then parses the reply from DataIn after ReadData, or takes a
 * status integer through ReadInt32. Login produces the CALNENOSessionInfo that the second
 * constructor accepts for later requests. Replies must be read field by field in exactly the order
 * the server writes them. Multi-part replies arrive as blocks whose end is signalled by ReadData
 * returning false. Status and SessionInfo are state shared with the base class.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using GarteTia.Utilities;
using System.Security.Cryptography;

namespace GarteTia
{
    internal class CALNENOUserRequest : CALNENORequest
    {
        /// <summary>
        /// Set only by the first constructor; with the second one it stays null, and
        /// BuildLoginVersionInfo then appends nothing after its last separator.
        /// </summary>
        private String DeveloperID;
        /// <summary>
        /// Sent to the server by both GetConnectionClientInfo and Login, so it must be set before
        /// either is called.
        /// </summary>
        public int LanguageId = (int)CALNENOClientLanguages.German;

        public CALNENOUserRequest(System.Net.IPEndPoint servEndPoint, string aDeveloperID)
            : base(servEndPoint)
        {
            DeveloperID = aDeveloperID;
        }

        public CALNENOUserRequest(CALNENOSessionInfo sessionInfo, System.Net.IPEndPoint servEndPoint)
            : base(servEndPoint)
        {
            SessionInfo = sessionInfo;
        }

        private string BuildLoginVersionInfo()
        {
            string userAssemblyInfo = Assembly.GetExecutingAssembly().GetName().Version.ToString() + ";";
            CALNENOClientSignature clientSignature = CALNENOClientSignature.AgenaTrader;

            userAssemblyInfo += ((int)clientSignature).ToString() + ";";
            userAssemblyInfo += "NULL";
            userAssemblyInfo += ";";
            userAssemblyInfo += DeveloperID;
            return userAssemblyInfo;
        }

        /// <summary>
        /// Sends the client identification and LanguageId with the PreLogin command, passing the
        /// Connected flag to OpenRequest, and fills connectionClientInfo from the reply. Returns
        /// false when the request cannot be opened, when no reply block arrives, or on any
        /// exception. Fields read before a failure keep their new values.
        /// </summary>
        public bool GetConnectionClientInfo(ref CALNENOConnectionClientInfo connectionClientInfo)
        {
            try
            {
                // request server version number
                if (!OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.PreLogin, Connected))
                    return false; // no valid version

                DataOut.WriteString(BuildLoginVersionInfo());
                DataOut.WriteInt32(LanguageId);
                WriteData();

                if (ReadData())
                {
                    try
                    {
                        // The numbers are maximum lengths handed to ReadString; the seven fields
                        // must be read in this order to stay aligned with the reply.
                        connectionClientInfo.InfoText = DataIn.ReadString(2000);
                        connectionClientInfo.bUpdateAvailable = DataIn.ReadBool();
                        connectionClientInfo.bForceUpdate = DataIn.ReadBool();
                        connectionClientInfo.StoreLink = DataIn.ReadString(256);
                        connectionClientInfo.InfoLink = DataIn.ReadString(256);
                        connectionClientInfo.InfoLinkLabel = DataIn.ReadString(256);
                        connectionClientInfo.InfoIcon = DataIn.ReadInt32();

                    }
                    catch (System.Exception e)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a session info in every case, with LoginStatus carrying the outcome. On success
        /// it holds the server's positive user number. It is -20 when the request could not be
        /// opened, -21 for local or parsing failures, and otherwise the server's own code. Status
        /// holds a message where one is known.
        /// </summary>
        public CALNENOSessionInfo Login(String kennung, String kennwort, ref DateTime serverDate, CALNENOClientID clientID)
        {
            int result = -21;

            CALNENOSessionInfo aSessionInfo = new CALNENOSessionInfo();

            string passwd = kennwort;
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    // The password is upper-cased before hashing, so its case does not matter. The
                    // MD5 of its UTF-8 bytes is written as 32 hex digits and upper-cased again. If
                    // hashing throws, the plain password is sent instead.
                    byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(kennwort.ToUpper()));

                    // Create a new Stringbuilder to collect the bytes
                    // and create a string.
                    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

                    // Loop through each byte of the hashed data
                    // and format each one as a hexadecimal string.
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sBuilder.Append(hash[i].ToString("x2"));
                    }

                    passwd = sBuilder.ToString().ToUpper();
                }
            }
            catch (System.Exception e)
            {
                passwd = kennwort;
            }

            try
            {
                if (!OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.Login, Connected))
                {
                    Status = "Login fehlgeschlagen. Es konnte keine Verbindung zum Server hergestellt werden.";
                    aSessionInfo.LoginStatus = -20;
                    return aSessionInfo;
                }
                kennwort = kennwort.ToUpper();
                // The server reads these six fields in this order; the session ID slot is sent
                // empty.
                DataOut.WriteString(kennung); // UserName
                DataOut.WriteString(passwd);  // PW
                DataOut.WriteString(""); // SessionID
                DataOut.WriteString(BuildLoginVersionInfo()); // User
                DataOut.WriteInt32(LanguageId);
                DataOut.WriteString(clientID.ToString());
                WriteData();

                // The status arrives before the detail block; a positive value is both the success
                // flag and the user number.
                result = ReadInt32(); // Login Status

                if (result > 0) // success Login
                {
                    aSessionInfo.LoginStatus = result;

                    try
                    {
                        ReadData();

                        aSessionInfo.UserNr = result;
                        // The two strings and two shorts after the server date are read only to
                        // advance past them, so that the signature GUID is taken from the right
                        // offset.
                        aSessionInfo.SessionID = DataIn.ReadInt32();
                        serverDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
                        DataIn.ReadString(CALNENOConstant.SearchMaxTextLength);
                        DataIn.ReadString(CALNENOConstant.SearchMaxTextLength);
                        DataIn.ReadShort();
                        DataIn.ReadShort();
                        aSessionInfo.SessionSignature = DataIn.ReadGuid();
                        return aSessionInfo;
                    }
                    catch (System.Exception ex)
                    {
                        // further infos were not detectable
                        result = -21;
                    }
                }
                else
                {
                    // Both flags are read from the reply even on failure, which keeps the stream
                    // in step before the optional message block.
                    bool connected = ReadBool(); // connection fail?
                    bool relaisNotFound = ReadBool(); // no server found that can handle login... LOGIN_ERROR_RELAIS_NOT_FOUND

                    // Only status -20 is followed by a block holding a server message, which
                    // replaces Status.
                    if (result == -20)
                    {
                        ReadData();
                        Status = DataIn.ReadString(CALNENOConstant.CALNENOLoginMsgLen);
                    }
                } // if (result > 0)
            }
            catch (System.Exception e)
            {
                Status = "Login fehlgeschlagen. Internet Fehler 33.";
                result = -21;
            }
            // Also reached when parsing the details after a positive status failed, so the status
            // stored earlier is overwritten with -21.
            aSessionInfo.LoginStatus = result;
            return aSessionInfo;
        }//Login

        /// <summary>
        /// Sends Logout without the Connected flag, waits for a one-integer reply and then clears
        /// SessionInfo. Nothing is caught here, so an exception from the reads skips the reset and
        /// reaches the caller.
        /// </summary>
        public void Logout()
        {
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.Logout, false);
            ReadData();
            DataIn.ReadInt32();

            SessionInfo.Reset();
        }

        /// <summary>
        /// Sends the Empty command and reads its one-integer reply; errors while reading are
        /// swallowed, but OpenRequest runs outside the try.
        /// </summary>
        public void WatchDogRequest()
        {
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.Empty, false);
            try
            {
                ReadData();
                DataIn.ReadInt32();
            }
            catch (Exception e)
            {
            }
        }

        // loads information for requests
        public CALNENOUserInfo GetUserInfo()
        {
            // Returns null if the request cannot be opened, if any part of the reply or either
            // follow-up load fails, or on any exception. Because of the ||, LoadUserLists runs
            // only after LoadSystemLists has succeeded.
            if (!OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.GetUserInfo, false))
                return null;

            CALNENOUserInfo userinfo = new CALNENOUserInfo();

            try
            {
                ReadData();

                // Reply layout: two strings, three 32-bit alert words, one 64-bit news mask, four
                // 32-bit entitlement words and two flags. Only the strings, the news mask and the
                // flags are kept; the rest are read to stay aligned.
                userinfo.EMail = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                userinfo.Mobile = DataIn.ReadString(CALNENOConstant.ObjectNameSize);

                ulong AbosBitfield;
                // Alert Options
                for (int count = 0; count < 3; count++)
                    AbosBitfield = DataIn.ReadUInt32();

                // News subscriptions
                AbosBitfield = DataIn.ReadUInt64();
                userinfo.NewsAbos = new List<long>();
                // Turns the mask into 1-based numbers, so mask 5 becomes {1, 3}.
                BitFieldConverter.FillListFromBitNumbers(userinfo.NewsAbos, AbosBitfield);

                // Entitlement
                AbosBitfield = DataIn.ReadUInt32(); // kId
                AbosBitfield = DataIn.ReadUInt32(); // kid
                AbosBitfield = DataIn.ReadUInt32(); // kid
                AbosBitfield = DataIn.ReadUInt32(); // kid

                userinfo.UseEMail = DataIn.ReadBool();
                userinfo.UseSMS = DataIn.ReadBool();

                // load Exchanges, Country, Branches,...   from Server
                if (!this.LoadSystemLists(out userinfo.Exchanges, out userinfo.Countries, out userinfo.Issuers, out userinfo.NewsSubscriptions, out userinfo.SecurityTypes, out userinfo.Branches, out userinfo.FondSegments, out userinfo.AssetManagementCompanies, out userinfo.AssetManagementFields, out userinfo.NewsCatetories)
                    || !this.LoadUserLists(out userinfo.WatchLists))
                    userinfo = null;
            }
            catch (System.Exception e)
            {
                userinfo = null;
            }

            return userinfo;
        } // GetUserInfo

        /// <summary>
        /// Issues LoadUserLists and reads watch-list records packet by packet until ReadData
        /// returns false. It then drains three further blocks without using them, so nothing of
        /// this reply is left unread. On an exception, userlists becomes null and false is
        /// returned.
        /// </summary>
        internal bool LoadUserLists(out CALNENOWatchListDict userlists)
        {

            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.LoadUserLists, false);
            try
            {
                userlists = new CALNENOWatchListDict();
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        // Mappe einlesen
                        CALNENOWatchList tpruserlist = new CALNENOWatchList();
                        // Each record is a compressed id, a name, a flag word and a catalogue id;
                        // the id also keys the dictionary.
                        tpruserlist.Id = DataIn.ReadInt32Compress();
                        tpruserlist.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        tpruserlist.Flags = DataIn.ReadUInt32(); // OBJECT_LOCKED | WATCHLIST_DEFAULT_WATCHLIST | OBJECT_SHARED
                        tpruserlist.KatalogID = DataIn.ReadInt32();
                        userlists.Add(tpruserlist.Id, tpruserlist);
                    }

                while (ReadData())
                    ;
                while (ReadData())
                    ;
                while (ReadData())
                    ;
            }
            catch (System.Exception e)
            {
                userlists = null;

                return false;
            }

            return true;
        }//loadUserList

        /// <summary>
        /// Reads the reply to one LoadSystemLists request as a fixed sequence of blocks, each ended
        /// by ReadData returning false. The order is: security types, countries, exchanges,
        /// issuers, news subscriptions, news categories, one ignored block, two ignored id/name
        /// lists and a single header record. Then come branches, fund segments, asset management
        /// companies and asset management fields. Reordering any read shifts every later list. Any
        /// exception, including a duplicate key in Dictionary.Add, sets all outputs to null and
        /// returns false.
        /// </summary>
        public bool LoadSystemLists(out Dictionary<long, CALNENOExchange> exchanges, out Dictionary<long, CALNENOCountry> countries,
          out Dictionary<long, CALNENOIssuer> issuers, out Dictionary<long, CALNENONewsSubscription> newsSubscriptions, out Dictionary<long, CALNENOSecurityType> securityTypes,
          out Dictionary<long, CALNENOBranch> branches, out Dictionary<long, CALNENOFondSegment> fondSegments, out Dictionary<long, CALNENOAssetManagementCompany> assetManagementCompanies, out Dictionary<long, CALNENOAssetManagementField> anlagegebiete, out Dictionary<long, CALNENONewsCategory> newsCategories)
        {
            try
            {
                OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.LoadSystemLists, false);

                securityTypes = new Dictionary<long, CALNENOSecurityType>();
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOSecurityType securityType = new CALNENOSecurityType();
                        securityType.Id = DataIn.ReadShort();
                        securityType.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        securityTypes.Add(securityType.Id, securityType);
                    }

                countries = new Dictionary<long, CALNENOCountry>();
                // Most lists get a placeholder with Id 0 and an empty name before the server
                // entries, so id 0 can always be looked up. A server entry with id 0 then makes
                // Add throw.
                countries.Add(0, new CALNENOCountry { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOCountry country = new CALNENOCountry();
                        country.Id = DataIn.ReadShort();
                        country.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        countries.Add(country.Id, country);
                    }

                exchanges = new Dictionary<long, CALNENOExchange>();
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOExchange exchange = new CALNENOExchange();
                        exchange.Id = DataIn.ReadShort();
                        string val = DataIn.ReadString(CALNENOConstant.ObjectNameSize);

                        // Splits "CODE   Long Name" into Contraction "CODE" and Name "Long Name",
                        // skipping the whole run of spaces. A value with nothing after its spaces
                        // sets neither field; one with no space becomes the Name with an empty
                        // Contraction.
                        int firstspace = val.IndexOf(' ');
                        if (firstspace >= 0)
                        {
                            while (firstspace < val.Length && val[firstspace] == ' ')
                                firstspace++;

                            if (firstspace < val.Length)
                            {
                                exchange.Contraction = val.Substring(0, val.IndexOf(' '));
                                exchange.Name = val.Substring(firstspace);
                            }
                        }
                        else
                        {
                            exchange.Name = val;
                            exchange.Contraction = "";
                        }
                        exchange.Derivate = DataIn.ReadBool();
                        exchanges.Add(exchange.Id, exchange);
                    }

                issuers = new Dictionary<long, CALNENOIssuer>();
                issuers.Add(0, new CALNENOIssuer { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOIssuer issuer = new CALNENOIssuer();
                        issuer.Id = DataIn.ReadInt32Compress();
                        issuer.Flags = DataIn.ReadUInt64();
                        issuer.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        issuers.Add(issuer.Id, issuer);
                    }

                if (!issuers.ContainsKey(0))
                    issuers.Add(0, CALNENOIssuer.All);

                newsSubscriptions = new Dictionary<long, CALNENONewsSubscription>();
                newsSubscriptions.Add(0, new CALNENONewsSubscription { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENONewsSubscription newsSubscription = new CALNENONewsSubscription();
                        newsSubscription.Flags = DataIn.ReadUInt64();

                        List<long> list = new List<long>();
                        // A mask with exactly one bit set uses that bit's 1-based number as Id, so
                        // Flags 8 gives 4. With zero or several bits set, the raw mask is the Id,
                        // so Flags 0 maps to 0, collides with the placeholder and fails the whole
                        // load.
                        BitFieldConverter.FillListFromBitNumbers(list, newsSubscription.Flags);
                        if (list.Count == 1)
                            newsSubscription.Id = list[0];
                        else
                            newsSubscription.Id = (long)newsSubscription.Flags;

                        newsSubscription.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        newsSubscriptions.Add(newsSubscription.Id, newsSubscription);
                    }

                newsCategories = new Dictionary<long, CALNENONewsCategory>();
                newsCategories.Add(0, new CALNENONewsCategory { Id = 0, Name = "", Flags = 0 });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENONewsCategory newsCategory = new CALNENONewsCategory();
                        newsCategory.Flags = DataIn.ReadUInt64();

                        List<long> list = new List<long>();
                        // Same id rule as for the news subscriptions above.
                        BitFieldConverter.FillListFromBitNumbers(list, newsCategory.Flags);
                        if (list.Count == 1)
                            newsCategory.Id = list[0];
                        else
                            newsCategory.Id = (long)newsCategory.Flags;

                        newsCategory.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        newsCategories.Add(newsCategory.Id, newsCategory);
                    }

                // This block is drained without being parsed.
                while (ReadData())
                    ;

                // Two id/name lists follow that are read only to advance the stream.
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        DataIn.ReadInt32Compress();
                        DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                    }

                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        DataIn.ReadInt32Compress();
                        DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                    }

                // A single record of two integers and a string; one more ReadData call follows it
                // before the branch list starts.
                if (ReadData())
                {
                    DataIn.ReadInt32();
                    DataIn.ReadInt32();
                    DataIn.ReadString(512);
                }
                ReadData();

                branches = new Dictionary<long, CALNENOBranch>();
                branches.Add(0, new CALNENOBranch { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOBranch branch = new CALNENOBranch();
                        branch.Id = DataIn.ReadInt32Compress();
                        branch.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        branches.Add(branch.Id, branch);
                    }

                fondSegments = new Dictionary<long, CALNENOFondSegment>();
                fondSegments.Add(0, new CALNENOFondSegment { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOFondSegment fondSegment = new CALNENOFondSegment();
                        fondSegment.Id = DataIn.ReadInt32Compress();
                        fondSegment.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        fondSegments.Add(fondSegment.Id, fondSegment);
                    }

                assetManagementCompanies = new Dictionary<long, CALNENOAssetManagementCompany>();
                assetManagementCompanies.Add(0, new CALNENOAssetManagementCompany { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOAssetManagementCompany assetManagementCompany = new CALNENOAssetManagementCompany();
                        assetManagementCompany.Id = DataIn.ReadInt32Compress();
                        assetManagementCompany.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        assetManagementCompanies.Add(assetManagementCompany.Id, assetManagementCompany);
                    }

                anlagegebiete = new Dictionary<long, CALNENOAssetManagementField>();
                anlagegebiete.Add(0, new CALNENOAssetManagementField { Id = 0, Name = "" });
                while (ReadData())
                    while (DataIn.DataAvailable())
                    {
                        CALNENOAssetManagementField anlagegebiet = new CALNENOAssetManagementField();
                        anlagegebiet.Id = DataIn.ReadInt32Compress();
                        anlagegebiet.Name = DataIn.ReadString(CALNENOConstant.ObjectNameSize);
                        anlagegebiete.Add(anlagegebiet.Id, anlagegebiet);
                    }
                // Only reached when every list was read; the catch below falls through to nulling
                // all outputs.
                return true;
            }
            catch (Exception e)
            {
            }

            exchanges = null;
            countries = null;
            issuers = null;
            newsSubscriptions = null;
            securityTypes = null;
            branches = null;
            fondSegments = null;
            assetManagementCompanies = null;
            anlagegebiete = null;
            newsCategories = null;
            return false;
        } // LoadSystemLists

        /// <summary>
        /// Sends one symbol number in compressed form and reports success when the server answers
        /// 0.
        /// </summary>
        public bool SubscribeSymbol(int symbolNo)
        {
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.SubscribeSymbol, false);
            DataOut.WriteInt32Compress(symbolNo);
            WriteData();
            return ReadInt32() == 0;
        }

        public bool SubscribeSymbol(List<int> listSymbolNo)
        {
            // A null or empty list counts as success without contacting the server.
            if ((listSymbolNo == null) || (listSymbolNo.Count == 0))
                return true;
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.SubscribeSymbolList, false);

            foreach (int symbolNo in listSymbolNo)
            {
                DataOut.WriteInt32Compress(symbolNo);
                // Whenever BytesAvailable reports fewer than 4, the buffered values are sent with
                // WriteData, so a long list spans several packets. The final WriteData sends the
                // remainder, and WriteInt32(0) follows before the status is read.
                if (DataOut.BytesAvailable() < 4)
                    WriteData();
            }
            WriteData();
            WriteInt32(0);
            return ReadInt32() == 0;
        }

        public bool UnsubscribeSymbol(int symbolNo)
        {
            // Uses the same command and layout as the list overload: a one-element list followed
            // by the 0 integer.
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.UnsubscribeSymbols, false);
            DataOut.WriteInt32Compress(symbolNo);
            WriteData();
            WriteInt32(0);
            return ReadInt32() == 0;
        }

        public bool UnsubscribeSymbol(List<int> listSymbolNo)
        {
            // An empty list sends just the trailing 0 before the status is read.
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.UnsubscribeSymbols, false);

            foreach (int symbolNo in listSymbolNo)
            {
                DataOut.WriteInt32Compress(symbolNo);
                if (DataOut.BytesAvailable() < 4)
                    WriteData();
            }
            WriteData();
            WriteInt32(0);
            return ReadInt32() == 0;
        }

        public bool UnsubscribeAllSymbols()
        {
            // Carries no arguments; a reply of 0 means success.
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.UnsubscribeAllSymbols, false);
            return ReadInt32() == 0;
        }

        public bool UpdateEMailMobilNo(int UserNr, String EMail, String MobilNo, bool enableEMail, bool enableMobilNo)
        {
            OpenRequest(CALNENORequests.User, (int)CALNENOUserRequestCommands.ChangeEMailMobil, false);

            // The fields go out in this order, user number first, and a reply of 0 signals
            // success.
            DataOut.WriteInt32(UserNr);
            DataOut.WriteString(EMail);
            DataOut.WriteString(MobilNo);
            DataOut.WriteBool(enableEMail);
            DataOut.WriteBool(enableMobilNo);
            WriteData();

            return ReadInt32() == 0;
        }
    }
}
