using System;

namespace GarteTia;

/// <summary>
///     requests aka Command-IDs
/// </summary>
public enum CALNENORequests : byte
{
    /// <summary>
    /// The numeric values are the command IDs, so declaration order is irrelevant. Entries may be
    /// moved, but their values must not change.
    /// </summary>
    Catalog = 3,
    PushConnect = 0, // FeedClient
    User = 1,
    WPSuche = 2,
    OSSearch = 4,
    Chart = 9,
    WatchListen = 5,
    Watch = 7,
    Depot = 8,
    News = 10,
    Continue = 13,
    Limit = 22,
    Broker = 26,
    TreeStruct = 51,
    TreeFolder = 52,
    UserObjects = 53,
    SymbolListContent = 54,
    ServerCommand = 100
}

public enum CALNENOClientLanguages
{
    German = 0x7,
    English = 0x9
}

/// <summary>
/// German and English names are aliases of one value. Enum.ToString may return either name, and a
/// switch cannot list two aliases of the same value.
/// </summary>
public enum CALNENOQuoteTypes : byte // die selben wie QUOTE
{
    Bezahlt = 0,
    Last = 0,
    Brief = 1,
    Ask = 1,
    Geld = 2,
    Bid = 2,
    Indikativ = 3,
    Auction = 3,
    OpenInterest = 4,
    OFF_MARKET = 5,
    Retail = 6
}

#region Symbol search

/// <summary>
/// Default and Symbol_ISIN_Name are the same value 0. Numbers 10, 13, 14 and 16 to 34 are unused
/// here.
/// </summary>
public enum CALNENOSearchTypes : byte
{
    Default = 0,
    Symbol_ISIN_Name = 0,
    Symbol = 1,
    Name = 2,
    TaiPanEODDBID = 3,
    ISIN = 4,
    EDV = 5,
    SymbolNo = 6,
    LimitSymbolen = 7,
    MMQuoteId = 8,
    QuickSuggestion = 9,
    Symbol_Equal = 11,
    WPKMultiSearch = 12,
    SucheSymbolKuerzel = 15,
    Derivates = 35,
    DayVolumenGroesser0 = 37
}

#endregion Symbol search

#region ClientSignature

/// <summary>
///     All available client signatures.
/// </summary>
internal enum CALNENOClientSignature // 21
{
    Invalid = 0,
    Mac = 11,
    NinjaTrader = 12,
    Common = 13,
    Internal = 14,
    AgenaTrader = 16,
    REST_API_Only_LP = 17,
    ATAS = 18,
    ELWAVE = 19,
    WEALTHLAB = 20,
    Sino = 21,
    Quantower = 22,
    TaiPanDownloader = 23
}

#endregion

#region CatalogResult

public enum CALNENOCatalogTreeEntryTypes : byte
{
    Folder = 0,
    Item = 1
}

#endregion

#region UserObjects

/// <summary>
///     Provides all known user object types
/// </summary>
public enum CALNENOUserObjectType
{
    /// <summary>
    /// Invalid and None are both 0, so a zero-initialised field reads as either name.
    /// </summary>
    CALNENOObjectTypeInvalid = 0,
    CALNENOObjectTypeNone = 0,
    CALNENOBrokerResentList = 1001,
    CALNENOFilterFolge = 1002,
    CALNENOChartLayout = 1003,
    CALNENODrawingFiles = 1004,
    CALNENOLayoutFiles = 1005,
    CALNENOSignalFiles = 1006,
    CALNENOSignale = 1007,
    TPRcfgFiles = 1008,
    CALNENOListenSpalte = 1009,

    // LEGACY
    CALNENOListenLayout = 1010,
    CALNENOBrokerWKNSymNrList = 1011,
    IBBrokerIndividualMapping = 1012, // IB-Extension -> use extension geKonto-dll

    CALNENOFilterResult = 1013, // Negativ Voting customization
    CALNENOStartLayout = 1014,
    CALNENOUserConfigBackup = 1015,
    MAC_Start = 20000,
    /// <summary>
    /// These resolve to 20010, 20020 and 20030, inside the MAC range 20000 to 39999.
    /// </summary>
    MAC_ListenSpalte = MAC_Start + 10, // LEGACY List Column (IPRList32.inc)
    MAC_ListenLayout = MAC_Start + 20, // LEGACY Tagesbericht Liste
    MAC_AnalyseLayout = MAC_Start + 30, // LEGACY ChartChart
    MAC_Ende = 39999,
    MAC_ObjectTypeGlobalOffset = 1000000, // LEGACY

    // ALL _GLOBAL_ read from pool of objectType = -UserObjectType
    GlobalCALNENOFilterFolge = 100001,
    GlobalCALNENOChartLayout = 100002,
    GlobalCALNENOSignale = 100003,
    GlobalCALNENOListenSpalten = 100004,
    GlobalCALNENOListenLayout = 100005,
    GlobalCALNENOStartLayout = 100014,
    /// <summary>
    /// 1 &lt;&lt; 28 is 268,435,456. Every other member is below 2^20, so OR-ing this bit into a
    /// type value leaves the type bits intact and it can be masked off again.
    /// </summary>
    ObjectTypeFolderBit = 1 << 28
}

#endregion

#region Transfer

/// <summary>
///     Definition of the live managed transfers by the protocol push server<br />
///     Every request must be answered by one of these push blocks or in error case by
///     <see cref="F:GarteTia.CALNENOPushBlockType.Messages" /><br />
///     Some check operationes use a push block like a notification
/// </summary>
public enum CALNENOPushBlockType
{
    HandelsPhase = 18,
    Last = 0,
    Ask = 1,
    Bid = 2,
    Auktion = 3,
    BestAsk = 4,
    BestBid = 5,
    Messages = 6,
    News = 7,
    LimitUpdate = 8,
    LimitTrigger = 9,
    Ping = 10,
    SymbolUpdate = 11,
    Korrektur = 12,
    Reconnect = 13,
    OpenInterest = 14,
    OFF_MARKET = 16,
    Retail = 17
}

/// <summary>
///     The messages that can appear in the response to the FeedClient login request.
/// </summary>
public enum CALNENOPushFeedMessageTypes
{
    Quote = 0,
    MarketDepth = 1,
    News = 2,
    SymbolUpdate = 3,
    Message = 4,
    LimitUpdate = 5,
    LimitTrigger = 6,
    Reconnect = 7,
    Correction = 8,
    Ping = 9,
    Info = 10,
    ConnectionStatus = 11,
    TradePhase = 12
}

/// <summary>
/// These names overlap with CALNENOPushCorrectionType, but the values differ (Open is 0 here and
/// 0x0A there). Converting between them needs an explicit mapping.
/// </summary>
public enum CALNENOQuoteCorrectionTypes
{
    Open = 0,
    High = 1,
    Low = 2,
    Close = 3,
    Volume = 4,
    UpdateNotificationOpen = 5,
    UpdateNotificationHigh = 6,
    UpdateNotificationLow = 7
}

/// <summary>
/// Stored as a byte. Values are sparse (0x04, 0x0A to 0x0F, 0x12 to 0x14), so a cast from an
/// unlisted byte yields an unnamed value.
/// </summary>
public enum CALNENOPushCorrectionType : byte
{
    /// <summary>
    ///     Raised of client login with present update notification.
    /// </summary>
    UPC = 0x04,

    Open = 0x0A,

    /// <summary>
    ///     Indicates the update of the day high price.
    /// </summary>
    High = 0x0B,

    /// <summary>
    ///     Indicates the update of the day low price.
    /// </summary>
    Low = 0x0C,

    /// <summary>
    ///     Indicates the update of the day volume.
    /// </summary>
    Volume = 0x0D,

    /// <summary>
    ///     Indicates the update of the symbol column.
    /// </summary>
    Symbol = 0x0E,
    SymbolNightShift2NewDate = 0x0F,
    UpdateNotification_Open = 0x12,
    UpdateNotification_High = 0x13,
    UpdateNotification_Low = 0x14
}

/// <summary>
/// CALNENOLastTradeUpdateTypes holds the same phases shifted by two. For example, IntradayAuction
/// is 3 here and 5 there, and Trade (0) corresponds to Last (0).
/// </summary>
public enum CALNENOAuctionPhases : byte
{
    Trade = 0,
    VolaBreak = 1,
    OpenAuction = 2,
    IntradayAuction = 3,
    CloseAuction = 4
}

/// <summary>
///     The connectivity status of the feed connection.
/// </summary>
public enum CALNENOPushFeedOnlineStatusTypes
{
    /// <summary>
    ///     Connected and online.
    /// </summary>
    Online = 0,

    /// <summary>
    ///     Lost connection with no auto reconnect.
    /// </summary>
    Offline = 1,

    /// <summary>
    ///     Lost connection and waiting for auto reconnect.
    /// </summary>
    Offline_AutoReconnect_Pending = 2,

    /// <summary>
    ///     Serveral connections failed and the client is now connected to a backup server.
    /// </summary>
    OnBackup = 3,
    Connecting = 4
}

/// <summary>
/// Values 0 to 2 match CALNENOQuoteTypes Last, Ask and Bid. From 3 on they differ: OFF_MARKET is 7
/// here but 5 in CALNENOQuoteTypes.
/// </summary>
public enum CALNENOLastTradeUpdateTypes : byte
{
    Last = 0,
    Ask = 1,
    Bid = 2,
    VolaBreak = 3,
    OpenAuction = 4,
    IntradayAuction = 5,
    CloseAuction = 6,
    OFF_MARKET = 7,
    Retail = 8
}

#endregion

#region Chart

/// <summary>
/// A value type, so assigning it or storing it in CALNENOSymbolPriceUpdate copies all three fields.
/// </summary>
public struct CALNENOQuoteTick
{
    public double Quote;
    public long Volume;
    public DateTime Time;
}

#endregion

#region Alert

public enum CALNENOAlertTypes
{
    StaticStop = 0,
    DynamicStop = 1,
    StaticTarget = 2,
    DynamicTarget = 3,
    DynamicStopPercent = 4,
    DynamicTargetPercent = 5,
    GuardingLine = 6
}

/// <summary>
///     The 3 possible alert actions for an existing alert
/// </summary>
public enum CALNENOAlertActions
{
    /// <summary>
    /// Delete and Reset take the implicit values 1 and 2. Inserting a member before them would
    /// shift both.
    /// </summary>
    Deactivate = 0,
    Delete,
    Reset
}

public enum CALNENOAlertQuoteTypes
{
    Last = 0, // NOTE: Code implies that Last == 0
    Ask = 1,
    Bid = 2,
    KursWert = 3
}

public enum CALNENOAlertStatusTypes : byte
{
    Reached = 0,
    InAktiv = 1,
    Aktiv = 2,
    Deleted = 3
}

#endregion

#region LimitOrders

/// <summary>
///     The savailable modes for a limit order
/// </summary>
public enum CALNENOLimitOrderAktion // 20
{
    Nothing = 0,
    Kauf = 1,
    Verkauf = 2
}

#endregion

#region RequestCommands

/// <summary>
///     Definition of the WatchlistImport commands
/// </summary>
internal enum ImportRequestCommands // 130
{
    WatchlistsImport = 0x82
}

/// <summary>
///     Definition of the Fundamentals commands
/// </summary>
internal enum FundamentalDataRequestCommands // 0
{
    FundamentalData = 0
}

/// <summary>
///     Definition of the Brokerd commands
/// </summary>
internal enum CALNENOBrokerRequestCommands // 26
{
    /// <summary>
    /// Each command enum's trailing number equals the CALNENORequests id it belongs to (Broker 26,
    /// Catalog 3, Chart 9, Depot 8). Command values repeat across enums, so they are only unique
    /// within one request.
    /// </summary>
    CMInitialFill_Historisch = 0x15,
    CMInitialFill_Offen = 0x16
}

/// <summary>
///     Definition of the catalog commands
/// </summary>
internal enum CALNENOCatalogRequestCommands // 3
{
    GetCatalogContent = 0x0A,
    TreeStructure = 3,
    TreeStruct_WealthLabOnly = 12
}

/// <summary>
///     Definition of the Chart commands
/// </summary>
internal enum CALNENOChartRequestCommands // 9
{
    LoadIntradayTickChart = 3,
    LoadIntradayTickChartQuoteType = 0x30,
    LoadIntradayChartBulkQuoteType = 0x31,
    LoadIntradayChartBulkQuoteTypeEnableWeekend = 0x32,
    LoadEoDChartBulk = 4,
    LoadOSBasisChartDaten = 5,
    LoadEoDChart = 6,
    LoadPeriodenChartBulk = 0x39,
    LoadIntradayChartBulk = 0x2E,
    LoadIntradayChartBulkEnableWeekend = 0x2F,
    LoadOSBasisChartDatenBulk = 0x58,
    LoadPeriodenChart = 0x18,
    LoadPeriodenChartEnableWeekend = 0x1B,
    LoadPeriodenChartDelta = 0x16,
    /// <summary>
    /// 28 is 0x1C, which sits between LoadPeriodenChartEnableWeekend (0x1B) and
    /// LoadPeriodenChartBulk (0x39).
    /// </summary>
    LoadPeriodenChartDeltaEnableWeekend = 28,
    LoadMarketDepth = 8
}

/// <summary>
///     Definition of the Depot commands
/// </summary>
internal enum CALNENODepotRequestCommands // 8
{
    CMInitialFill_VDepot = 0x1E
}

/// <summary>
///     Definition of the Limit commands
/// </summary>
internal enum CALNENOLimitRequestCommands // 22
{
    LoadAll = 0,
    Load4Symbol = 8,
    Add = 5,
    Delete = 6,
    Update = 11
}

/// <summary>
///     Definition of the WatchLists commands
/// </summary>
internal enum CALNENOListenRequestCommands // 5
{
    AddList = 3,
    RenameList = 4,
    UpdateList = 7,
    DeleteList = 5
}

/// <summary>
///     Definition of the News commands
/// </summary>
internal enum CALNENONewsRequestCommands // 10
{
    /// <summary>
    /// 0x65 is 101, one above LoadHeadlinesByIdList (100), so the two must not be confused when
    /// written in different bases.
    /// </summary>
    LoadHeadlines = 0x65,
    GetNewsStory = 6,
    LoadHeadlinesByIdList = 100
}

/// <summary>
///     Definition of the WatchSymbol massive list commands
/// </summary>
public enum CALNENOTreeNodeRequestCommands
{
    LoadNodes = 1,
    AddTreeNode = 2,
    UpdateTreeNode = 3,
    DeleteTreeNode = 4
}

/// <summary>
///     Definition of the WatchSymbol massive list commands
/// </summary>
public enum CALNENOTreeStructRequestCommands
{
    LoadTree = 1,
    AddTreeEntry = 2,
    UpdateTreeEntry = 3,
    DeleteTreeEntry = 4
}

/// <summary>
///     Provides commands for the UserObjects request
/// </summary>
internal enum CALNENOUserObjectsRequestCommands
{
    LoadObjects = 1,
    AddObjects = 2,
    UpdateObjects = 3,
    DeleteObjects = 4,
    LoadFullObjects = 5,
    LoadSingleObject = 6,
    AddObjectAndTree = 7,
    RenameObject = 8,
    UpdateObjectTag = 9,
    LoadObjectsWithTag = 10,
    LoadFullObjectsWithTag = 11,
    AddObjectAndTreeBulk = 12
}

/// <summary>
///     Definition of the User commands
/// </summary>
internal enum CALNENOUserRequestCommands // 1
{
    Empty = 0,
    SubscribeSymbol = 0x03,
    ChangeEMailMobil = 0x04,
    SubscribeSymbolList = 0x07,
    Login = 120,
    PreLogin = 43,
    Logout = 15,
    LoadUserLists = 20,
    LoadSystemLists = 125,
    UnsubscribeSymbols = 122,
    UnsubscribeAllSymbols = 123,
    GetUserInfo = 124,
    Relogin = 126,
    GetOrderlists = 127
}

#endregion RequestCommands

#region Quote details

[Flags]
public enum CALNENOExchangeTypes
{
    Undefined = 0,
    Normal = 1,
    DepositReceipts = 2,
    StockPurchaseWarrents = 3,
    Options = 4
}

public enum CALNENOWarrtentType
{
    Call = 0,
    Put = 1
}

public enum CALNENOUnderlyingAssetTypes
{
    Derivates = 0,
    Eurex = 1,
    Euronext = 2
}

internal enum _CALNENOSearchTypes
{
    Undefined = 0,
    Normal = 1,
    Optionsschein = 2,
    Zertifikat = 3,
    Option = 4,
    AktienAnleihe = 5,
    Anleihe = 6
}

/// <summary>
///     Definition of the Order list types
/// </summary>
public enum CALNENOTypeOfOrderliste
{
    TYPE_OF_ORDERLISTE_UNDEFINED = 0,
    TYPE_OF_ORDERLISTE_BESTANDSLISTE = 1,
    TYPE_OF_ORDERLISTE_HISTORISCHELISTE = 2, // Orderlog
    TYPE_OF_ORDERLISTE_OFFENEORDERLISTE = 3,
    TYPE_OF_ORDERLISTE_INTERESSENLISTE = 4, // Broker Liste
    TYPE_OF_ORDERLISTE_KONTOINFO = 5 // KontoInfo list
}

/// <summary>
///     Security type ids of the symbol search
/// </summary>
internal enum TPRWKNTypes : long
{
    /// <summary>
    /// These two take their values from CALNENOSecurityType.CALNENOWertpapierArt, so changing that
    /// enum changes these ids too.
    /// </summary>
    Optionsschein = CALNENOSecurityType.CALNENOWertpapierArt.Optionsscheine,
    Bonuszertifikat = CALNENOSecurityType.CALNENOWertpapierArt.BonusZertifikat,
    Stop = 101,
    ANCHOR_CW_CALL = 102,
    ANCHOR_CW_PUT = 103,
    CH_CALL_WARRANT = 104,
    CH_PUT_WARRANT = 105,
    Faktor = 106,
    MINI_CALL_CW = 107,
    MINI_PUT_CW = 108,
    ANCHOR_CW_PUT_2 = 109,
    ANCHOR_CW_CALL_2 = 110,
    Inline_Warrant = 111
}

/// <summary>
///     Flags of a watch list
/// </summary>
[Flags]
internal enum WatchListFlags : uint
{
    /// <summary>
    /// Bit flags, so a list can carry both, giving the value 3.
    /// </summary>
    CALNENO_LISTEN_FLAG_SHOW_IN_TREE_VIEW = 1,
    CALNENO_LISTEN_FLAG_TPW_16 = 2
}

public interface ITPRExchange
{
}

#endregion Quote details

#region TreeStructure

public enum CALNENOTreeEntryType
{
    /// <summary>
    /// Folder and Item match CALNENOCatalogTreeEntryTypes. Root (-1) has no counterpart in that
    /// byte enum and cannot be cast into it.
    /// </summary>
    Root = -1,
    Folder = 0,
    Item = 1
}

public enum CALNENOTreeAttribute : uint
{
    NothingProhibited = 0,
    ReadOnly = 1, // catalog or system catalogs
    NoMove = 2, // system catalogs
    NoDrop = 4, // system catalogs
    Sealed = 8, // owner case
    /// <summary>
    /// 0x0F is ReadOnly, NoMove, NoDrop and Sealed combined (1 + 2 + 4 + 8). The two hidden bits
    /// lie outside that mask, so System does not include them.
    /// </summary>
    System = 0x0F, // admin/owner case
    TreeStructAttrHidden4User = 0x100, //  e.g. admin folder for the owner
    TreeStructAttrHidden4UserTreeOnly = 0x01000000
}

#endregion TreeStructure
