/*
 * Defines record types for orderlists, order entries, holdings, currency rates, search filters,
 * tree entries and stored user objects, plus the few classes that carry behavior. CALNENOSymbol
 * keeps an instrument's latest trade, ask and bid ticks with their trends, and its
 * HandleCALNENOQuoteTickMessage reads the stored tick before replacing it, so each trend compares
 * the old price with the new one. CALNENOSymbolList hands every incoming tick to each of its
 * symbols and returns the positions that changed, or null when none did. CALNENOUserInfo reaches
 * the server through a weakly referenced connection and sends the notification settings again on
 * each property assignment. CalculateDecimalPlaces picks display precision from the stored
 * Decimals value or, when that value is 255, from security type and price.
 */
using System;
using System.Collections.Generic;


namespace GarteTia
{
    /// <summary>
    /// Plain record of one orderlist: user and list numbers, its kind, a broker number, a name and
    /// a cash account string. It has no constructor, so the strings are null until set.
    /// </summary>
    internal class CALNENOOrderlist
    {
        // UserOrderlist
        public int UserNr { get; set; }
        // OrderlistNr
        public int ListeNr { get; set; }
        // Kontoart
        public CALNENOTypeOfOrderliste WhoAmI { get; set; }
        // KontonrBroker
        public int BrokerNr { get; set; }
        // OrderlistName
        public string Name { get; set; }
        // CashAccountNo
        public string CashAccountNo { get; set; }
    }

    /// <summary>
    /// One order entry that combines an instrument's price snapshot fields with order details such
    /// as side, quantities, limits and dates. Every member is a plain auto-property except Kurse,
    /// which the constructor allocates.
    /// </summary>
    internal class CALNENOBrokerlist
    {
        // PP_PPSymbolNo
        public long SymbolNo { get; set; }
        // PP_PPWPArt
        public short WPArt { get; set; }
        // PP_PPBoerse
        public short BoerseNr { get; set; }
        // PP_PPShortCut
        public string Symbol { get; set; }
        // PP_PPWKN
        public string WKN { get; set; }
        // PP_PPISIN
        public string ISIN { get; set; }
        // PP_PPSymbol
        public string FullSymbol { get; set; }
        // PP_PPEDV
        public string EDV { get; set; }
        // PP_PPUPC
        public byte UPC { get; set; }
        // PP_PPName
        public string Name { get; set; }
        // PP_PPWaehrung
        public string Waehrung { get; set; }
        // PP_PPNKServer
        public byte NKServer { get; set; }
        /// <summary>
        /// Allocated by the constructor to CALNENOConstant.CALNENOPapertraderChartDataLength bytes,
        /// so it is non-null on every new instance unless a caller replaces it through the public
        /// setter.
        /// </summary>
        public byte[] Kurse { get; set; }
        // PP_PPBezahltZeit
        public int BezahltZeit { get; set; }
        // PP_PPBezahltKurs
        public double BezahltKurs { get; set; }
        // PP_PPBezahltVolume
        public long BezahltVolume { get; set; }
        // PP_PPBriefZeit
        public int BriefZeit { get; set; }
        // PP_PPBriefKurs
        public double BriefKurs { get; set; }
        // PP_PPBriefVolume
        public long BriefVolume { get; set; }
        // PP_PPGeldZeit
        public int GeldZeit { get; set; }
        // PP_PPGeldKurs
        public double GeldKurs { get; set; }
        // PP_PPGeldVolume
        public long GeldVolume { get; set; }
        // PP_PPVolume
        public int Volume { get; set; }
        // PP_PPOpen
        public float Open { get; set; }
        // PP_PPLow
        public float Low { get; set; }
        // PP_PPHigh
        public float High { get; set; }
        // PP_PPPrev
        public float Prev { get; set; }
        // PP_PPHandel
        public int Handel { get; set; }
        // PP_PPOpenInterest
        public long OpenInterest { get; set; }
        // PP_PPMarktkapitalisierung
        public double Marktkapitalisierung { get; set; }
        // EntryNr
        public int EntryNr { get; set; }
        // StopStatus
        public byte StopStatus { get; set; }
        // Stop
        public float Stop { get; set; }
        // ZielStatus
        public byte ZielStatus { get; set; }
        // Ziel
        public float Ziel { get; set; }
        // OrderID
        public long OrderID { get; set; }
        // dummy1
        public long dummy1 { get; set; }
        // dummy2
        public long dummy2 { get; set; }
        // dummy3
        public long dummy3 { get; set; }
        // Side
        public long OrderSide { get; set; }
        // StueckExecuted
        public double StueckExecuted { get; set; }
        // KursExecuted
        public double KursExecuted { get; set; }
        // StueckNominal
        public double StueckNominal { get; set; }
        // OrderType
        public long OrderType { get; set; }
        // OrderExpireType
        public long OrderExpireType { get; set; }
        // LimitID
        public long LimitID { get; set; }
        // LimitKurs
        public double LimitKurs { get; set; }
        // StopKurs
        public double StopKurs { get; set; }
        // Creation Date
        public long CreationDate { get; set; }
        // ExecutionDate
        public long ExecutionDate { get; set; }
        // Expire Date
        public long ExpireDate { get; set; }
        // Cancellation Date
        public long CancellationDate { get; set; }
        // Status
        public long Status { get; set; }
        // Creation Time
        public long CreationTime { get; set; }
        // ExecutionTime
        public long ExecutionTime { get; set; }
        // Expire Time
        public long ExpireTime { get; set; }
        // Cancellation Time
        public long CancellationTime { get; set; }

        /// <summary>
        /// Only Kurse is prepared here. Numeric fields keep their zero defaults and string fields
        /// stay null until filled.
        /// </summary>
        public CALNENOBrokerlist()
        {
            // A fresh zero-filled array for each instance, so two entries never share one buffer.
            this.Kurse = new byte[CALNENOConstant.CALNENOPapertraderChartDataLength];
        }
    }


    /// <summary>
    /// One holding: instrument status fields first, then position values such as purchase price and
    /// date, quantity, profit or loss and a sellable flag. Kurse is a public field rather than a
    /// property, unlike every other member.
    /// </summary>
    internal class CALNENOBrokerBestand
    {
        // BestBestand_BestandSymbolNo
        public int SymbolNo { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_17_WPart
        public short WPArt { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_18_Boerse
        public short BoerseNr { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_1_Shortcut
        public string Symbol { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_4_WKN
        public string WKN { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_5_ISIN
        public string ISIN { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_2_Symbol
        public string FullSymbol { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_21_EDV
        public string EDV { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_15_UPC
        public byte UPC { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_7_Name
        public string Name { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_14_Waehrung
        public string Waehrung { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_16_NKServer
        public byte NKServer { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_9_AktDatum
        public int AktDatum { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_11_BezahltZeit
        public int BezahltZeit { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_10_BezahltKurs
        public double BezahltKurs { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_23_BezahltVolume
        public long BezahltVolume { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_13_BriefZeit
        public int BriefZeit { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_12_BriefKurs
        public double BriefKurs { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_24_BriefVolume
        public long BriefVolume { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_27_GeldZeit
        public int GeldZeit { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_26_GeldKurs
        public double GeldKurs { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_25_GeldVolume
        public long GeldVolume { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_3_Volume
        public int Volume { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_6_Open
        public float Open { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_8_Low
        public float Low { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_22_High
        public float High { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_20_Prev
        public float Prev { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_19_Handel
        public int Handel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_28_OpenInterest
        public int OpenInterest { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_29_Marktkapitalisierung
        public double Marktkapitalisierung { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_30_Laufzeit
        public int Laufzeit { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_31_Bezugsverh1
        public float Bezugsverh1 { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_32_Bezugsverh2
        public float Bezugsverh2 { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_33_Bezugspreis
        public float Bezugspreis { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_34_OSArt
        public byte OSArt { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_35_EmittentKuerzel
        public int EmittentKuerzel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_36_BasisWPK
        public string BasisWPK { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_37_BasisSymbolNo
        public int BasisSymbolNo { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_38_BasisKurs
        public float BasisKurs { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_39_BasisWPArt
        public short BasisWPArt { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_40_LetzterBoerslicherHandelstag
        public int LetzterBoerslicherHandelstag { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_41_EDGTopClass
        public short EDGTopClass { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_42_EDGBewertung
        public short EDGBewertung { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_43_KOLevel
        public float KOLevel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_44_ZFCap
        public float ZFCap { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_45_ZFBonusLevel
        public float ZFBonusLevel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_46_ZFSicherheitslevel
        public float ZFSicherheitslevel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_47_ZFSicherheitslevelDatum
        public int ZFSicherheitslevelDatum { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_52_StopStatus
        public byte StopStatus { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_53_Stop
        public float Stop { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_54_ZielStatus
        public byte ZielStatus { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_55_Ziel
        public float Ziel { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_56_SymbolInsertDatumServer
        public int SymbolInsertDatumServer { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_57_EDGBewertungsdatum
        public int EDGBewertungsdatum { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_58_SStueck
        public float nStueck { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_59_SEinstand
        public float nEinstand { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_60_SEinstDatum
        public int EinstDatum { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_61_SZeit
        public int Zeit { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_62_SEinstDev
        public float nEinstDev { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_63_SDevKurs
        public float nDevKurs { get; set; }
        // BestBestand_BestandSSYMBOLSTATUS_114_BlockedUntil
        public long BlockedUntil { get; set; }
        // BestBestand_BestandDatum
        public long Datum { get; set; }
        // BestBestand_BestandKaufkurs
        public double Kaufkurs { get; set; }
        // BestBestand_BestandKaufDatum
        public long KaufDatum { get; set; }
        // BestBestand_BestandKaufZeit
        public long KaufZeit { get; set; }
        // BestBestand_BestandStueck
        public double Stueck { get; set; }
        // BestBestand_BestandGuVAbsolut
        public double GuVAbsolut { get; set; }
        // BestBestand_BestandGuVProzent
        public double GuVProzent { get; set; }
        // BestBestand_BestandPositionValue
        public double PositionValue { get; set; }
        // BestBestand_BestandFlagKannVerkauftWerden
        public bool KannVerkauftWerden { get; set; }
        // BestBestand_BestandEntryNr
        public long EntryNr { get; set; }
        // BestBestand_BestandSymbol
        // Wird im Broker nicht Benutzt
        // BestBestand_BestandKurse
        public byte[] Kurse;

        /// <summary>
        /// As in CALNENOBrokerlist, the constructor only allocates Kurse with the same constant
        /// length. Every other member keeps its default value.
        /// </summary>
        public CALNENOBrokerBestand()
        {
            this.Kurse = new byte[CALNENOConstant.CALNENOPapertraderChartDataLength];
        }
    }

    /// <summary>
    /// Pairs a currency-pair string with its symbol number and a float rate. There is no
    /// constructor, so Dev is null until assigned.
    /// </summary>
    internal class TPRDEVISE
    {
        // DEV_Devisenpaar
        public string Dev { get; set; }
        // DEV_symbolNo
        public long SymbolNo { get; set; }
        // DEV_Devisenkurs
        public float DevKurs { get; set; }
    }

    /// <summary>
    /// Search filter record with Min/Max pairs for Bezugspreis, ExtDatumFaell and nRestLZ, several
    /// float percentage thresholds, and 64-bit and 32-bit flag masks. It is a plain public-field
    /// record with no validation, so a Min larger than its Max is not rejected here.
    /// </summary>
    public class TPROSSearchRecord
    {

        public string szBasisWPK;
        public string szUSABasisWPK;
        public byte nOSTyp;
        public uint dwOScheineFilterFlags;
        public float nBezugspreisMin;
        public float nBezugspreisMax;

        public int ExtDatumFaellMin;
        public int ExtDatumFaellMax;

        public int nRestLZMin;
        public int nRestLZMax;

        public float fImGeldProzent;
        public float fAusDemGeldProzent;
        public float fGroesserBriefkurs;
        public float fSpreadMaxXProzent;

        public ulong ui64BoersenPlaetze;
        public ulong ul64Emittenten;

        public uint dwEDGClass;
        public uint dwEDGMinRating;

        /// <summary>
        /// Only the two strings are initialized, to empty, so they are never null on a fresh
        /// record. Every numeric field starts at zero.
        /// </summary>
        public TPROSSearchRecord()
        {
            this.szBasisWPK = string.Empty;
            this.szUSABasisWPK = string.Empty;
        }
    }

    /// <summary>
    ///  List of Symbols (symbolNo) from publish list 
    /// </summary>
    public class CALNENOSymbolList : List<CALNENOSymbol>
    {
        /// <summary>
        ///  handle incomming quote tick messages
        /// </summary>
        /// <param name="calnenoPushFeedQuoteMessage"></param>
        /// <returns>index list of updated symbols or null</returns>
        public List<int> HandleCALNENOQuoteTickMessage(CALNENOQuoteTickMessage calnenoPushFeedQuoteMessage)
        {
            // Created only when the first symbol reports a change. An unmatched tick therefore
            // costs no allocation, and the caller receives null rather than an empty list.
            List<int> IndexList = null;

            // Every symbol is offered the tick, not just the first match. One trade of an
            // underlying can update its own entry and every entry whose UnderlyingSymbolNo points
            // at it. For example, the list [A(1), W(2, underlying 1), B(3)] given a trade for
            // symbol 1 yields [0, 1].
            for (int idx = 0; idx < Count; idx++)
            {
                var result = this[idx].HandleCALNENOQuoteTickMessage(calnenoPushFeedQuoteMessage);
                if (result != CALNENOSymbol.QuoteTickUpdateResult.None)
                {
                    if (IndexList == null)
                    {
                        IndexList = new List<int>();
                    }
                    // Indices are positions in this list at the time of the call. They no longer
                    // line up if the list is reordered or changed before the caller uses them.
                    IndexList.Add(idx);
                }
            }
            return IndexList;
        }

        /// <summary>
        /// Returns the SymbolNo of each entry in list order. Duplicates are kept, and an empty list
        /// gives an empty result, not null.
        /// </summary>
        public List<int> GetSymboNoList()
        {
            List<int> symbolNoList = new List<int>();
            foreach (CALNENOSymbol symbol in this)
            {
                symbolNoList.Add(symbol.SymbolNo);
            }
            return symbolNoList;
        }
    }

    /// <summary>
    /// Holds reference data and live quote state for one instrument. In this code the live fields
    /// (LastTrade, LastAsk, LastBid, the three trends, Trades, OpenInterest, LastTradeUpdateType,
    /// UnderlyingLastPrice) change only in HandleCALNENOQuoteTickMessage. Most other properties
    /// have internal setters.
    /// </summary>
    public class CALNENOSymbol
    {
        /// <summary>
        /// Sets only SymbolNo. The trends still start as QuoteTrend.None, because None is the
        /// enum's zero value.
        /// </summary>
        public CALNENOSymbol(int symbolNo)
        {
            this.SymbolNo = symbolNo;
        }
        /// <summary>
        /// Leaves SymbolNo at 0 and sets the three trends to None explicitly, which equals their
        /// default.
        /// </summary>
        public CALNENOSymbol()
        {
            TradeTrend = QuoteTrend.None;
            AskTrend = QuoteTrend.None;
            BidTrend = QuoteTrend.None;
        }


        public long WatchListEntryID { get; internal set; }

        /// <summary>Refers to SymbolListCALNENO. Primary key</summary>
        public int SymbolNo { get; internal set; }

        /// <summary>
        /// SecsType range is 0-12 see GarteTia.ProtoBuf.SecsType for comprehensive list
        /// </summary>
        public short SecurityType { get; internal set; }

        /// <summary>
        /// Exchange code (BoersenId)
        /// </summary>
        public int Exchange { get; internal set; }

        /// <summary>Unique symbol string</summary>
        public string SymbolString { get; internal set; }

        /// <summary>Decimal Places to display from reference data</summary>
        public int Decimals { get; internal set; }

        /// <summary>Full name</summary>
        public string Name { get; internal set; }

        /// <summary>Currency code (ISO 3)</summary>
        public string Currency { get; internal set; }

        /// <summary>ISIN</summary>
        public string ISIN { get; internal set; }

        /// <summary>Extended Symbol with feed informations</summary>
        public string SymbolColumnInCALNENOClient { get; internal set; }

        /// <summary>Special string for controlling of quote flow of EDV feeds</summary>
        public string EDV { get; internal set; }

        /// <summary>Country Code (Datasnap/Apollo)</summary>
        public int Country { get; internal set; }


        /// <summary>Last Trade Tick</summary>
        public CALNENOQuoteTick LastTrade { get; internal set; }

        /// <summary>The quote update type for last trade tick</summary>
        public CALNENOLastTradeUpdateTypes LastTradeUpdateType { get; internal set; }

        /// <summary>
        /// TradeTrend, AskTrend and BidTrend are each recomputed by BuildTrend from the previously
        /// stored tick's quote and the incoming one.
        /// </summary>
        public QuoteTrend TradeTrend { get; internal set; }


        /// <summary>Last Ask tick</summary>
        public CALNENOQuoteTick LastAsk { get; internal set; }

        public QuoteTrend AskTrend { get; internal set; }


        /// <summary>Last Bid tick</summary>
        public CALNENOQuoteTick LastBid { get; internal set; }

        public QuoteTrend BidTrend { get; internal set; }

        /// <summary>Open Price</summary>
        public double DayOpen { get; internal set; }

        /// <summary>day high</summary>
        public double DayHigh { get; internal set; }

        /// <summary>day low</summary>
        public double DayLow { get; internal set; }

        /// <summary>Previous close</summary>
        public double PrevClose { get; internal set; }

        /// <summary>Previous day last trade ask</summary>
        public CALNENOQuoteTick PrevAsk { get; internal set; }

        /// <summary>Previous day last trade bid</summary>
        public CALNENOQuoteTick PrevBid { get; internal set; }

        /// <summary>Previous day last Indikativ/Auction update</summary>
        public CALNENOQuoteTick PrevOff_Market { get; internal set; }

        /// <summary>SUM of trading volume</summary>
        public ulong DayVolume { get; internal set; }

        /// <summary>Number of trades</summary>
        public int Trades { get; internal set; }

        /// <summary>aka Daily interest</summary>
        public int OpenInterest { get; internal set; }

        /// <summary>Market capital</summary>
        public double MarketCap { get; set; }

        /// <summary>Branch</summary>
        public long Branch { get; internal set; }

        /// <summary>AGM Date (as DateTime).</summary>
        public System.DateTime AGMDate { get; internal set; }

        /// <summary>Earning</summary>
        public double Earning { get; internal set; }

        /// <summary>Divident</summary>
        public double Divident { get; internal set; }

        /// <summary>Cash Flow</summary>
        public double CashFlow { get; internal set; }

        /// <summary>Quote factor</summary>
        public int QuoteFactor { get; internal set; }

        /// <summary>Conversation ratio 1</summary>
        public float ConversionRatio1 { get; internal set; }

        /// <summary>Conversation ratio 2</summary>
        public float ConversionRatio2 { get; internal set; }

        /// <summary>Subscription price</summary>
        public double SubscriptionPrice { get; internal set; }

        /// <summary>Subscription cash account currency</summary>
        public string SubscriptionCurrency { get; internal set; }

        /// <summary>Optional number of underlying symbol</summary>
        public int UnderlyingSymbolNo { get; set; }

        /// <summary>Delayed last Trade Tick of underlying instrument</summary>
        public double UnderlyingLastPrice { get; set; }

        /// <summary>Security type of underlying instrument</summary>
        public short UnderlyingSecurityType { get; set; }

        /// <summary>Warrent type</summary>
        public CALNENOWarrtentType WarrentType { get; internal set; }

        /// <summary>Issuer</summary>
        public int IssuerShortCode { get; internal set; }

        /// <summary>Extended Toolbox - Underlying WPk</summary>
        public string UnderlyingWPK { get; internal set; }

        /// <summary>Last trading day of instrument </summary>
        public System.DateTime LastTradingDay { get; internal set; }

        /// <summary>Last quote tick of <LastTradingDay></summary>
        public System.DateTime LastActiveTickDate { get; internal set; }

        /// <summary>Termination Date</summary>
        public System.DateTime TerminationDate { get; internal set; }

        /// <summary>Cap or knock in</summary>
        public double Cap { get; internal set; }

        /// <summary>Knock out value</summary>
        public double KnockOutValue { get; internal set; }

        /// <summary>Bonus level</summary>
        public double BonusLevel { get; internal set; }

        /// <summary>Security level</summary>
        public double SecurityLevel { get; internal set; }

        /// <summary>Creation date</summary>
        public System.DateTime InsertDatum { get; internal set; }

        /// <summary>Corection Date</summary>
        public System.DateTime SecurityLevelHitDate { get; internal set; }

        /// <summary>Strategic stop level alert type</summary>
        public CALNENOAlertStatusTypes StopPriceAlertStatus { get; internal set; }

        ///<sumamry>Strategic stop level</summary>
        public float StopPrice { get; internal set; }

        /// <summary>Strategic target level alert type</summary>
        public CALNENOAlertStatusTypes TargetPriceAlertStatus { get; internal set; }

        ///<sumamry>Strategic target level</summary>
        public float TargetPrice { get; internal set; }

        /// <summary>Bezahlt Volumen Umsatz</summary>
        public double TradingVolume { get; internal set; }

        /// <summary>EDG data</summary>
        public CALNENOEdg EDG { get; internal set; }

        /// <summary>fund</summary>
        public long FundSegment { get; internal set; }

        /// <summary>fund</summary>
        public long InvestmentCompany { get; internal set; }
        /// <summary>fund</summary>
        public long InterestSector { get; internal set; }

        /// <summary>bond</summary>
        public long BondBranch { get; internal set; }

        /// <summary>Bond maturiy</summary>
        public System.DateTime BondMatury { get; internal set; }

        /// <summary>Bond intrest rate</summary>
        public double BondInterestRate { get; internal set; }

        /// <summary>Underlying price category</summary>
        public byte UPC { get; internal set; }

        /// <summary>German WKN</summary>
        public string WKN { get; internal set; }

        /// <summary>Extended Toolbox - FACTZ</summary>
        public double FactorCertificateFactor { get; internal set; }

        /// <summary>Extended Toolbox - QUANTO</summary>
        public bool Quanto { get; internal set; }

        /// <summary>Rating day</summary>
        public System.DateTime AssessmentDay { get; internal set; }

        /// <summary>Begin of trading hours</summary>
        /// <remarks>DateTime(0,0,0);</remarks>
        public System.DateTime BeginTrading { get; internal set; }

        /// <summary>End of trading hours</summary>
        /// <remarks>DateTime(0,0,0);</remarks>
        public System.DateTime EndTrading { get; internal set; }

        /// <summary>Delayed Mode</summary>
        public bool Delayed { get; internal set; }

        /// <summary>Delay in minutes</summary>
        public int PriceDelayInMinutes { get; internal set; }

        /// <summary>Contract size</summary>
        public float ContractSize { get; internal set; }

        /// <summary>Tick value</summary>
        public float TickValue { get; internal set; }

        /// <summary>Tick size</summary>
        public float TickSize { get; internal set; }

        /// <summary>Max. initial charge</summary>
        public float MaxInitialCharge { get; internal set; }

        /// <summary>FIX AuctionPhase</summary>
        public string AuctionPhase { get; internal set; }

        /// <summary>FIX TradingPhase</summary>
        public string TradingPhase { get; internal set; }

        /// <summary>FIX TradingStatus</summary>
        public string TradingStatus { get; internal set; }

        /// <summary>Next earning season</summary>
        public System.DateTime NextEarningDate;

        /// <summary>
        /// These and the tick fields below are public fields, so code outside the assembly can
        /// write them, unlike the properties above with internal setters.
        /// </summary>
        public bool MTAccess;
        public bool MTAvailable;

        public CALNENOQuoteTick MT_Ask0;

        public CALNENOQuoteTick MT_Bid0;

        /// <summary>
        /// HandleCALNENOQuoteTickMessage never touches PrevLastTrade or OffMarket; indicative ticks
        /// go into LastTrade instead.
        /// </summary>
        public CALNENOQuoteTick PrevLastTrade;

        public CALNENOQuoteTick OffMarket;

        public enum QuoteTrend
        {
            None = 0,   // no trend
            Up,         // new value > 0 && > old value
            Down,       // new value > 0 && < old value
            Equal       // new value == old value
        }

        /// <summary>
        /// Members are distinct powers of two, so they can be combined bitwise.
        /// HandleCALNENOQuoteTickMessage still returns exactly one of them per call, because each
        /// branch assigns rather than ORs.
        /// </summary>
        public enum QuoteTickUpdateResult
        {
            None = 0,
            Trade = 1,
            Ask = 2,
            Bid = 4,
            OpenInterest = 8,
            Auction = 16,
            UnderlyingTrade = 32    /* UnderlyingLastprice update */
        }


        /// <summary>
        /// Chooses display decimals. A stored Decimals other than 255 wins, clamped into 1..7. The
        /// value 255 makes the result depend on security type and price instead.
        /// </summary>
        public int CalculateDecimalPlaces(double Kurs)
        {
            // This fallback of 5 survives only when no branch below matches. For example, a NaN
            // Kurs fails every comparison.
            int NumhDecAnz = 5;

            int symbolND = this.Decimals;
            if ((symbolND != 255))
            {
                // Examples: Decimals 0 gives 1, Decimals 4 gives 4, and Decimals 9 gives 7.
                NumhDecAnz = Math.Min(Math.Max(symbolND, 1), 7);
            }
            else
            {
                // Type 10 always gets 5 decimals, whatever the price.
                if (this.SecurityType == 10)  // STPohMulti
                {
                    NumhDecAnz = 5;
                }
                else if (Kurs < 0.3)
                {
                    // Prices below 0.3, including zero and negatives, get 4; for example, 0.25
                    // gives 4.
                    NumhDecAnz = 4;
                }
                else if ((Kurs >= 0.3) && (Kurs < 1.0))
                {
                    // For example, 0.5 gives 3.
                    NumhDecAnz = 3;
                }
                else if (Kurs > 50.0)
                {
                    // Tested before the 1..50 band. A price of 75.0 gives 2, while exactly 50.0
                    // fails this strict test and falls to the next branch, giving 3.
                    NumhDecAnz = 2;
                }
                else if ((Kurs >= 1.0) && (Kurs <= 50.0))
                {
                    // For example, 20.0 gives 3, the same as the 0.3..1 band.
                    NumhDecAnz = 3;
                }
            }
            return NumhDecAnz;
        }


        /// <summary>
        /// An old value of zero or below, meaning no earlier tick, yields None whatever the new
        /// value is. Examples: 0 to 10 gives None, 10 to 12 gives Up, 10 to 9 gives Down, 10 to 10
        /// gives Equal. The new value itself is not checked, so 10 to 0 gives Down.
        /// </summary>
        internal QuoteTrend BuildTrend(double _OldValue, double _NewValue)
        {
            QuoteTrend trend = QuoteTrend.None;
            if (_OldValue > 0.0)
            {    // old value not empty
                if (_NewValue > _OldValue)
                {
                    trend = QuoteTrend.Up;
                }
                else if (_NewValue < _OldValue)
                {
                    trend = QuoteTrend.Down;
                }
                else
                {
                    trend = QuoteTrend.Equal;
                }
            }
            return trend;
        }

        /// <summary>
        /// Allocated per instance with CALNENOConstant.WatchListByteLen4MiniChart bytes. No method
        /// of this class writes to it.
        /// </summary>
        public byte[] MiniChartData = new byte[CALNENOConstant.WatchListByteLen4MiniChart];

        /// <summary>
        /// Applies one pushed tick in two independent steps: first as the symbol's own quote when
        /// SymbolNo matches, then as an underlying trade when UnderlyingSymbolNo matches.
        /// </summary>
        public QuoteTickUpdateResult HandleCALNENOQuoteTickMessage(CALNENOQuoteTickMessage calnenoPushFeedQuoteMessage)
        {
            var result = QuoteTickUpdateResult.None;

            if (SymbolNo == calnenoPushFeedQuoteMessage.SymbolNo)
            {
                switch (calnenoPushFeedQuoteMessage.QuoteType)
                {
                    case CALNENOQuoteTypes.Bezahlt:
                        {
                            // The trend must be computed before LastTrade is replaced, because
                            // BuildTrend reads the old tick's quote. Reversing these two lines
                            // would compare the new tick with itself and give only Equal or None.
                            this.TradeTrend = this.BuildTrend(this.LastTrade.Quote, calnenoPushFeedQuoteMessage.QuoteTick.Quote);
                            this.LastTrade = calnenoPushFeedQuoteMessage.QuoteTick;
                            this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
                            // Only Bezahlt ticks increase Trades. Indicative updates also replace
                            // LastTrade but leave the count unchanged.
                            this.Trades++;
                            result = QuoteTickUpdateResult.Trade;
                        }
                        break;
                    case CALNENOQuoteTypes.Brief:
                        {
                            // Same order as for trades: take the trend from the stored LastAsk
                            // first, then overwrite it.
                            this.AskTrend = this.BuildTrend(this.LastAsk.Quote, calnenoPushFeedQuoteMessage.QuoteTick.Quote);
                            this.LastAsk = calnenoPushFeedQuoteMessage.QuoteTick;
                            result = QuoteTickUpdateResult.Ask;
                        }
                        break;
                    case CALNENOQuoteTypes.Geld:
                        {
                            this.BidTrend = this.BuildTrend(this.LastBid.Quote, calnenoPushFeedQuoteMessage.QuoteTick.Quote);
                            this.LastBid = calnenoPushFeedQuoteMessage.QuoteTick;
                            result = QuoteTickUpdateResult.Bid;
                        }
                        break;
                    // An Indikativ tick overwrites LastTrade and TradeTrend just like a trade.
                    // LastTradeUpdateType then records the auction phase, so readers can tell the
                    // two kinds apart.
                    case CALNENOQuoteTypes.Indikativ:
                        {
                            this.TradeTrend = this.BuildTrend(this.LastTrade.Quote, calnenoPushFeedQuoteMessage.QuoteTick.Quote);
                            this.LastTrade = calnenoPushFeedQuoteMessage.QuoteTick;
                            // Indikativ messages are expected to be CALNENOAuctionTickMessage
                            // instances. For any other type the as-cast gives null, and the
                            // AuctionPhase read then throws.
                            switch ((calnenoPushFeedQuoteMessage as CALNENOAuctionTickMessage).AuctionPhase)
                            {
                                case CALNENOAuctionPhases.Trade:
                                    this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
                                    break;
                                case CALNENOAuctionPhases.VolaBreak:
                                    this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.VolaBreak;
                                    break;
                                case CALNENOAuctionPhases.OpenAuction:
                                    this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.OpenAuction;
                                    break;
                                case CALNENOAuctionPhases.IntradayAuction:
                                    this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.IntradayAuction;
                                    break;
                                case CALNENOAuctionPhases.CloseAuction:
                                    this.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.CloseAuction;
                                    break;
                                // An unlisted phase keeps the previous LastTradeUpdateType, even
                                // though LastTrade has already been replaced.
                                default:
                                    break;
                            }
                            result = QuoteTickUpdateResult.Auction;
                        }
                        break;
                    case CALNENOQuoteTypes.OpenInterest:
                        // Open interest arrives in the tick's Volume field and is cast to int
                        // before being stored.
                        this.OpenInterest = (int)calnenoPushFeedQuoteMessage.QuoteTick.Volume;
                        result = QuoteTickUpdateResult.OpenInterest;
                        break;
                    // Other quote types leave the state untouched. Unless the underlying check
                    // below matches, the result stays None.
                    default:
                        break;
                }
            }

            // If the QuoteTickMessage is a underlying updatetick send it to all warrants
            if (this.UnderlyingSymbolNo == calnenoPushFeedQuoteMessage.SymbolNo)
            {
                // Only trades of the underlying are taken. Its ask, bid and indicative ticks are
                // ignored here. A symbol with no underlying keeps UnderlyingSymbolNo at 0, so it
                // reaches this test only for a message whose SymbolNo is 0.
                if (calnenoPushFeedQuoteMessage.QuoteType == CALNENOQuoteTypes.Bezahlt)
                {
                    this.UnderlyingLastPrice = calnenoPushFeedQuoteMessage.QuoteTick.Quote;
                    // This overwrites any result set by the switch above. A message matching both
                    // SymbolNo and UnderlyingSymbolNo reports UnderlyingTrade, although the
                    // symbol's own quote state was updated as well.
                    result = QuoteTickUpdateResult.UnderlyingTrade;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Node record made of an id, a display name and an object type, all plain public fields.
    /// </summary>
    public class CALNENOTreeFolder
    {
        public long NodeId;
        public string Name;
        public CALNENOUserObjectType TreeType;
    }

    /// <summary>
    /// Links an item (ItemId, ItemTypeId) to a parent (ParentId) at a Position, with flags and a
    /// free Tag. Nothing here checks that the parent exists or that positions are unique.
    /// </summary>
    public class CALNENOTreeEntry
    {
        public long Id;
        public CALNENOUserObjectType TreeTypeId;
        public long ItemId;
        public CALNENOTreeEntryType ItemTypeId;
        public long ParentId;
        public int Position;
        public CALNENOTreeAttribute Flags;
        public long Tag;
    }

    /// <summary>
    /// Stored user object with an id, a name, a type, a tag and an opaque byte payload whose layout
    /// this class does not define.
    /// </summary>
    public class CALNENOUserObject
    {
        public Int64 Id { get; set; }
        public string Name { get; set; }
        public CALNENOUserObjectType ObjectTypeId { get; set; }
        public long Tag { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Filter record built like TPROSSearchRecord, with Min/Max pairs, percentage thresholds and
    /// flag masks, plus certificate kind and type bytes and nTradeAnzahl.
    /// </summary>
    public class CALNENOZertifikateSearchRecord
    {

        public byte nZertifikateArt;
        public byte nZertifikateTyp;
        public string szBasisWPK;
        public string szUSABasisWPK;
        public uint dwZertifikateFilterFlags;
        public float nBezugspreisCapMin;
        public float nBezugspreisCapMax;
        public int ExtDatumFaellMin;
        public int ExtDatumFaellMax;
        public int nRestLZMin;
        public int nRestLZMax;
        public float fAbstKOSchwelleProzent;
        public float fGroesserBriefkurs;
        public float fSpreadMaxXProzent;

        public ulong ui64BoersenPlaetze;
        public ulong ul64Emittenten;
        public uint dwEDGClass;
        public uint dwEDGMinRating;
        public uint nTradeAnzahl;

        /// <summary>
        /// As in TPROSSearchRecord, only the two strings are set to empty; every number starts at
        /// zero.
        /// </summary>
        public CALNENOZertifikateSearchRecord()
        {
            this.szBasisWPK = string.Empty;
            this.szUSABasisWPK = string.Empty;
        }
    }

    /// <summary>
    /// Every property has an internal setter, so code outside the assembly can read an instance but
    /// cannot fill one in. Zertifikateart starts as null, because nothing here allocates it.
    /// </summary>
    public class CALNENOUnderlyingAsset
    {
        public CALNENOUnderlyingAssetTypes UnderlyingAssetType { get; internal set; }

        /// <summary>
        /// German basis wpk, empty if algo w is possible
        /// </summary>
        public string BasisWPK { get; internal set; }

        public string BasisUSAWPK { get; internal set; }

        public int Land { get; internal set; }
        public int WPArt { get; internal set; }

        /// <summary>
        /// NON empty string if CALNENOUnderlyingAssetTypes == CALNENOUnderlyingAssetTypes.IKZ
        /// </summary>
        public List<long> Zertifikateart { get; internal set; }

        /// <summary>
        /// NON empty string if CALNENOUnderlyingAssetTypes == CALNENOUnderlyingAssetTypes.AlgoW
        /// </summary>
        public string BasisName { get; internal set; }

        /// <summary>
        /// Optional filter flags, 0 (default) contatins all issuers
        /// </summary>
        public ulong dwFlagsOSEmittenten { get; internal set; }

        /// <summary>
        /// Optional filter flags, 0 (default) contatins all issuers
        /// </summary>
        public ulong dwFlagsZertifikateEmittenten { get; internal set; }
    }

    public class CALNENOUnderlyingAssetChartInfo
    {
        public string UnderlyingWPK { get; internal set; }

        public CALNENOCandleList CandleChartData { get; internal set; }

        public float CurrencyValue { get; internal set; }

        /// <summary>
        /// These defaults keep every field usable on a new instance: an empty WPK string, an empty
        /// candle list and a currency value of 1.0.
        /// </summary>
        public CALNENOUnderlyingAssetChartInfo()
        {
            this.UnderlyingWPK = "";
            this.CandleChartData = new CALNENOCandleList();
            this.CurrencyValue = 1.0f;
        }
    }

    /// <summary>
    /// Holds the user's lookup tables and notification settings. The server connection is held
    /// through a WeakReference, so this object does not keep the connection alive.
    /// </summary>
    public class CALNENOUserInfo
    {
        /// <summary>
        /// Checked with IsAlive before every use. Once the connection has been collected, both
        /// update methods return false and the setters change only the local fields.
        /// </summary>
        internal WeakReference _connection;

        bool _UseEMail;
        bool _UseSMS;
        string _EMail;
        string _Mobile;

        /// <summary>
        /// Lookup tables keyed by long ids. None is allocated in this class, so each stays null
        /// until assigned.
        /// </summary>
        public Dictionary<long, CALNENOExchange> Exchanges;
        public Dictionary<long, CALNENOCountry> Countries;
        public Dictionary<long, CALNENOIssuer> Issuers;
        public Dictionary<long, CALNENONewsSubscription> NewsSubscriptions;
        public Dictionary<long, CALNENOSecurityType> SecurityTypes;
        public Dictionary<long, CALNENOBranch> Branches;
        public Dictionary<long, CALNENOFondSegment> FondSegments;
        public Dictionary<long, CALNENOAssetManagementCompany> AssetManagementCompanies;
        public Dictionary<long, CALNENOAssetManagementField> AssetManagementFields;
        public Dictionary<long, CALNENONewsCategory> NewsCatetories;
        public CALNENOWatchListDict WatchLists;

        internal int UserNr { get; set; }

        public List<long> NewsAbos { get; internal set; }

        /// <summary>
        /// Sends the current four notification values through a new CALNENOUserRequest built from
        /// the connection's session and endpoint. It returns true only when the connection is
        /// alive, a session exists and UpdateEMailMobilNo succeeds; every other case returns false
        /// with no retry.
        /// </summary>
        internal bool doUpdateEMailMobil()
        {
            if (_connection != null && _connection.IsAlive)
            {
                var connection = (_connection.Target as CALNENOServerConnection);
                var session = connection.SessionInfo;
                if (session != null)
                {
                    // A new request object is built on each call; nothing is cached between
                    // updates.
                    CALNENOUserRequest req = new CALNENOUserRequest(session, connection._servEndPoint);
                    // send updated EMail and Mobilenumber to the server
                    if (req.UpdateEMailMobilNo(session.UserNr, this.EMail, this.Mobile, this.UseEMail, this.UseSMS))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores all four values, then sends them. Each assignment goes through a property setter
        /// that calls the parameterless doUpdateEMailMobil. So up to four intermediate updates go
        /// out before the final one, each carrying the values assigned so far, for example the new
        /// EMail with the old Mobile.
        /// </summary>
        public bool doUpdateEMailMobil(string eMail, string MobilNo, bool enableEMail, bool enableMobilNo)
        {
            // this function sends a updated EMail and Mobilenumber to the server
            if (_connection != null && _connection.IsAlive)
            {
                // These assignments happen only inside the alive-connection branch. Without a live
                // connection this overload changes nothing and returns false.
                EMail = eMail;
                Mobile = MobilNo;
                UseEMail = enableEMail;
                UseSMS = enableMobilNo;

                var connection = (_connection.Target as CALNENOServerConnection);
                CALNENOUserRequest req = new CALNENOUserRequest(connection.SessionInfo, connection._servEndPoint);
                if (req.UpdateEMailMobilNo(connection.SessionInfo.UserNr, this.EMail, this.Mobile, this.UseEMail, this.UseSMS))
                {
                    return true;
                }
            }

            return false;
        }

        //Shortcut
        public bool UseEMail
        {
            get { return _UseEMail; }
            // Every assignment, even of an unchanged value, stores the value and then triggers a
            // server update. The update's result is discarded, so after a failed send the new
            // value remains stored locally.
            set { _UseEMail = value; doUpdateEMailMobil(); }
        }
        public bool UseSMS
        {
            get { return _UseSMS; }
            // Same store-then-send pattern as UseEMail.
            set { _UseSMS = value; doUpdateEMailMobil(); }
        }
        public string EMail
        {
            get { return _EMail; }
            // Same store-then-send pattern, so a null or empty address is stored and sent
            // unchanged.
            set { _EMail = value; doUpdateEMailMobil(); }
        }
        public string Mobile
        {
            get { return _Mobile; }
            // Same store-then-send pattern as the other three settings.
            set { _Mobile = value; doUpdateEMailMobil(); }
        }
        /// <summary>
        /// Username and Password have internal setters and play no part in the update calls shown
        /// here.
        /// </summary>
        public string Username { get; internal set; }
        public string Password { get; internal set; }
    }

    /// <summary>
    /// Bundles one search's inputs (search type, text, security type id and exchange id) with its
    /// result list, which stays null until assigned.
    /// </summary>
    public class CALNENOBatchSearchRequestInfo
    {
        public CALNENOSearchTypes searchTyp;
        public string searchText;
        public long sectypeID;
        public long exchangeID;
        public CALNENOSymbolList searchResult;
    }
}
