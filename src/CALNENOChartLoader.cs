using System.Collections.Generic;
using System.Net;

namespace GarteTia
{
    /// <summary>
    /// Thin facade over one CALNENOChartRequest: every public call forwards to it, so any state
    /// between a Begin call and the matching Get call lives in the request object, not here.
    /// </summary>
    public class CALNENOChartLoader
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so all loads started on one loader
        /// share this single request instance.
        /// </summary>
        private readonly CALNENOChartRequest _request;

        private CALNENOChartRequest Request
        {
            get { return _request; }
        }

        #region Konstruktoren
        /// <summary>
        /// Internal, so loaders are only created inside this assembly, which supplies the session
        /// and the server endpoint.
        /// </summary>
        internal CALNENOChartLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        {
            _request = new CALNENOChartRequest(sessionInfo, servEndPoint);
        }
        #endregion

        #region EoD-Chart Methoden
        /// <summary>
        /// Lädt Chartdaten zu einem Symbol der gewünschten Anzahl der gewünschten Kerzen.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="timeBase">Gewählte Zeitbasis 1=Tick, 2=1Min, 3=5Min, 4=10Min, 5=15Min, 6=30Min, 7=1H, 8=4H, 9=1H 20Min, 10=Tag, 11=Woche, 12=Monat</param>
        /// <param name="candleCount">Anzahl der angeforderten Candles</param>
        /// <param name="startDate">Das Datum ab dem Daten angefordert werden Startdate ist 1 Tag nach Endedate</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoadCandleCount(int symbolNo, int timeBase, int candleCount, System.DateTime startDate)
        {
            // Short overload: no filling after the weekend and the Bezahlt quote type are fixed
            // here.
            return Request.BeginCandleChartLoadCandleCount(symbolNo, timeBase, candleCount, startDate, false, CALNENOQuoteTypes.Bezahlt);
        }

        /// <summary>
        /// Lädt Chartdaten zu einem Symbol der gewünschten Anzahl der gewünschten Kerzen.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="timeBase">Gewählte Zeitbasis 1=Tick, 2=1Min, 3=5Min, 4=10Min, 5=15Min, 6=30Min, 7=1H, 8=4H, 9=1H 20Min, 10=Tag, 11=Woche, 12=Monat</param>
        /// <param name="candleCount">Anzahl der angeforderten Candles</param>
        /// <param name="startDate">Das Datum ab dem Daten angefordert werden Startdate ist 1 Tag nach Endedate</param>
        /// <param name="enableWeekend">Gibt an, ob die Kerzen nach dem Wochenende gefüllt werden dürfen. Gilt bei Monatschart nicht</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoadCandleCount(int symbolNo, int timeBase, int candleCount, System.DateTime startDate, bool enableWeekend)
        {
            // Same as the full overload, with the quote type fixed to Bezahlt.
            return Request.BeginCandleChartLoadCandleCount(symbolNo, timeBase, candleCount, startDate, enableWeekend, CALNENOQuoteTypes.Bezahlt);
        }

        /// <summary>
        /// Lädt Chartdaten zu einem Symbol der gewünschten Anzahl der gewünschten Kerzen.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="timeBase">Gewählte Zeitbasis 1=Tick, 2=1Min, 3=5Min, 4=10Min, 5=15Min, 6=30Min, 7=1H, 8=4H, 9=1H 20Min, 10=Tag, 11=Woche, 12=Monat</param>
        /// <param name="candleCount">Anzahl der angeforderten Candles</param>
        /// <param name="startDate">Das Datum ab dem Daten angefordert werden Startdate ist 1 Tag nach Endedate</param>
        /// <param name="enableWeekend">Gibt an, ob die Kerzen nach dem Wochenende gefüllt werden dürfen. Gilt bei Monatschart nicht</param>
        /// <param name="quoteType">Kursart</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoadCandleCount(int symbolNo, int timeBase, int candleCount, System.DateTime startDate, bool enableWeekend, CALNENOQuoteTypes quoteType)
        {
            // Full overload: all arguments are passed on unchanged, with no range check of
            // timeBase or candleCount at this level.
            return Request.BeginCandleChartLoadCandleCount(symbolNo, timeBase, candleCount, startDate, enableWeekend, quoteType);
        }

        /// <summary>
        /// Lädt Chartdaten zu einem Symbol zu einem mitgegeben Zeitraum.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="timeBase">Gewählte Zeitbasis 1=Tick, 2=1Min, 3=5Min, 4=10Min, 5=15Min, 6=30Min, 7=1H, 8=4H, 9=1H 20Min, 10=Tag, 11=Woche, 12=Monat</param>
        /// <param name="dayCount">Anzahl der angeforderten Tage</param>
        /// <param name="enableWeekend">Gibt an, ob die Kerzen nach dem Wochenende gefüllt werden dürfen. Gilt bei Monatschart nicht</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoadDayCount(int symbolNo, int timeBase, int dayCount, bool enableWeekend)
        {
            // The public name says DayCount but the request method is BeginCandleChartLoadDays;
            // both take the same arguments in the same order.
            return Request.BeginCandleChartLoadDays(symbolNo, timeBase, dayCount, enableWeekend);
        }

        /// <summary>
        /// Lädt EoD Chartdaten zu einem Symbol bis zum heutigen Datum.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="startDate">Das Startdatum der Chartdaten</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoadEoD(int symbolNo, System.DateTime startDate)
        {
            // Takes no time base or count, so the range runs from startDate up to today.
            return Request.BeginCandleChartLoadEoD(symbolNo, startDate);
        }

        /// <summary>
        /// Holt die Candlechart ab
        /// </summary>
        /// <param name="candleChartData">Enhält die Candlechartdaten die Quelle</param>
        public bool GetCandleChartData(out CALNENOCandleList candleChartData)
        {
            // Delivers the result of the last candle load started on this loader; whether data is
            // ready is reported only through the return value.
            return Request.GetCandleChartData(out candleChartData);
        }


        /// <summary>
        /// Läd die letzten Intraday Tick Chartdaten zum Symbol, bevorzugt Geldkurse
        /// </summary>
        /// <param name="symbolNo">angeforderte Sambolnummer</param>
        /// <param name="dayCount">Anzahl der Tage die zurückgeliefert werden sollen</param>
        /// <param name="enableBriefGeld">Gibt an ob die Geldkurse nach dem Briefkurs gefüllt werden dürfen, bevorzugt werden Geldkurse</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool BeginIntradayTickChartLoadDays(int symbolNo, byte dayCount, bool enableBriefGeld)
        {
            // dayCount is a byte, so at most 255 days can be requested through this overload.
            return Request.BeginIntradayTickChartLoadDays(symbolNo, dayCount, enableBriefGeld);
        }

        /// <summary>
        /// Leitet eine Anforderung für Ticks ein, jedoch wird hierbei die Kursfilterung mit TradeOption anstatt ohne enableBriefgeld berücksichtigt
        /// </summary>
        /// <param name="symbolNo">angeforderte Sambolnummer</param>
        /// <param name="dayCount">Anzahl der Tage die zurückgeliefert werden sollen</param>
        /// <param name="quoteType">Kursart, fest: Bezahlt(Geld)</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool BeginIntradayTickChartLoadDaysKursFlags(int symbolNo, byte dayCount, CALNENOQuoteTypes quoteType)
        {
            // Uses quote-type filtering instead of the enableBriefGeld switch; dayCount is again
            // limited to the byte range.
            return Request.BeginIntradayTickChartLoadDaysKursFlags(symbolNo, dayCount, quoteType);
        }

        /// <summary>
        /// Holt die Intraday Tickchart Daten ab
        /// </summary>
        /// <param name="lastTradeData">Enthält die TradeTicks.</param>
        /// <param name="lastAskData">Enthält die letzten Geldticks</param>
        /// <param name="lastBidData">Enthält die letzten Briefticks</param>
        /// <param name="chartDate">Startdatum</param>
        /// <param name="endDate">Enddatum</param>
        /// <param name="lastTradeTime">Zeit des letzten Tradetickes im LiveCache</param>
        /// <param name="lastAskTime">Zeit des letzten Briefticks im LiveCache</param>
        /// <param name="lastBidTime">Zeit des letzten Geldticks im LiveCache</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool GetIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, System.DateTime chartDate, System.DateTime endDate, System.DateTime lastTradeTime, System.DateTime lastAskTime, System.DateTime lastBidTime)
        {
            // Explicit end bound; the overload below takes no endDate and leaves the end to the
            // request.
            return Request.GetIntradayTickChartData(out lastTradeData, out lastAskData, out lastBidData, chartDate, endDate, lastTradeTime, lastAskTime, lastBidTime);
        }

        /// <summary>
        /// Holt die Intraday Tickchart Daten ab.Enddate ist in diesem aufruf Now
        /// </summary>
        /// <param name="lastTradeData">Enthält die TradeTicks.</param>
        /// <param name="lastAskData">Enthält die letzten Geldticks</param>
        /// <param name="lastBidData">Enthält die letzten Briefticks</param>
        /// <param name="chartDate">Startdatum</param>
        /// <param name="lastTradeTime">Zeit des letzten Tradetickes im LiveCache</param>
        /// <param name="lastAskTime">Zeit des letzten Briefticks im LiveCache</param>
        /// <param name="lastBidTime">Zeit des letzten Geldticks im LiveCache</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool GetIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, System.DateTime chartDate, System.DateTime lastTradeTime, System.DateTime lastAskTime, System.DateTime lastBidTime)
        {
            // Same as above but without endDate; all other arguments keep their order.
            return Request.GetIntradayTickChartData(out lastTradeData, out lastAskData, out lastBidData, chartDate, lastTradeTime, lastAskTime, lastBidTime);
        }


        /// <summary>
        /// Bereitet die Intraday Tickchart Daten vor ohne das response abzufragen. Enddate ist in diesem aufruf Now
        /// </summary>
        /// <param name="chartDate">Startdatum</param>
        /// <param name="lastTradeTime">Zeit des letzten Tradetickes im LiveCache</param>
        /// <param name="lastAskTime">Zeit des letzten Briefticks im LiveCache</param>
        /// <param name="lastBidTime">Zeit des letzten Geldticks im LiveCache</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool PrepareIntradayTickChartData(System.DateTime chartDate, System.DateTime lastTradeTime, System.DateTime lastAskTime, System.DateTime lastBidTime)
        {
            // Only starts the request and returns without reading data;
            // GetPreparedIntradayTickChartData picks the result up.
            return Request.PrepareIntradayTickChartData(chartDate, lastTradeTime, lastAskTime, lastBidTime);
        }

        /// <summary>
        /// Holt die Intraday Tickchart Daten ab. Den Aufruf ca 300-500 ms später mit PrepareIntradayTickChartData vorbereitet haben
        /// </summary>
        /// <param name="lastTradeData">Enthält die TradeTicks.</param>
        /// <param name="lastAskData">Enthält die letzten Geldticks</param>
        /// <param name="lastBidData">Enthält die letzten Briefticks</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool GetPreparedIntradayTickChartData(out CALNENOQuoteTickList lastTradeData, out CALNENOQuoteTickList lastAskData, out CALNENOQuoteTickList lastBidData, System.DateTime chartDate)
        {
            // chartDate is passed again here and is not remembered from
            // PrepareIntradayTickChartData, so callers should pass the same value.
            return Request.GetPreparedIntradayTickChartData(out lastTradeData, out lastAskData, out lastBidData, chartDate);
        }

        /// <summary>
        /// Läd bis zu 4 Kerzenchartdaten auf einmal von verschiedenen Symbolen mit verschiedenen Zeitbasen ab
        /// </summary>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool BeginIntradayCandleChartLoadBulk(System.Collections.Generic.List<CALNENOCandleChartBulkRequestInfo> bulkInfo)
        {
            // The list is passed on as is; the limit of four entries in the summary is not checked
            // here.
            return Request.BeginIntradayCandleChartLoadBulk(bulkInfo);
        }

        /// <summary>
        /// Startet den Aufruf von Ticks am Stück ohne Kursflags
        /// </summary>
        /// <param name="symbolNo">zu ladenes Symbol</param>
        /// <param name="StartDate">Beginn des Zeitraumes</param>
        /// <param name="enableWeekend">Gibt an ob die Daten nach dem Wochenende gefüllt werden dürfen (fest true)</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool BeginIntradayChartLoadBulk(int symbolNo, System.DateTime StartDate, bool enableWeekend)
        {
            // Bulk tick load without quote flags; results are read with
            // GetIntradayTickChartDataBulk.
            return Request.BeginIntradayChartLoadBulk(symbolNo, StartDate, enableWeekend);
        }

        /// <summary>
        /// Startet den Aufruf von Ticks am Stück mit Kursflags ohne Weekendtest
        /// </summary>
        /// <param name="symbolNo">zu ladenes Symbol</param>
        /// <param name="startDate">Beginn des Zeitraumes</param>
        /// <param name="endDate">Ende des Zeitraumes</param>
        /// <param name="quoteType">Kursart des Rückgabewertes (fest: Bezahlt)</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        internal bool BeginIntradayChartLoadBulkKursFlags(int symbolNo, System.DateTime startDate, System.DateTime endDate, CALNENOQuoteTypes quoteType)
        {
            // Internal, unlike the other Begin methods, so only this assembly can start the
            // quote-flag variant with an explicit endDate.
            return Request.BeginIntradayChartLoadBulkKursFlags(symbolNo, startDate, endDate, quoteType);
        }


        /// <summary>
        /// Liest ab sofort die vom Server kommenden Daten aus dem Stream, verarbeitet sie 
        /// und gibt false zurück, wenn KEINE Daten mehr da sind.
        /// Werden Daten gelesen, wird ChartDate auf den letzten Candle gesetzt.
        /// </summary>
        /// <param name="lastTradeData">Die ermittelten Daten</param>
        /// <param name="chartDate">Das geforderte Anfangsdatum</param>
        /// <param name="endDate">Ausstiegszeit: So würen Kurse bis Mitternacht geladen</param>
        /// <returns>True wenn weitere Daten vorliegen, false wenn Enddate erreicht oder überschritten ist</returns>
        public bool GetIntradayTickChartDataBulk(out CALNENOQuoteTickList lastTradeData, ref System.DateTime chartDate, System.DateTime endDate)
        {
            // chartDate is passed by ref and moved forward on each successful read, so a loop can
            // call this repeatedly with the same variable until it returns false.
            return Request.GetIntradayTickChartDataBulk(out lastTradeData, ref chartDate, endDate);
        }

        /// <summary>
        /// Liest ab sofort die vom Server kommenden Daten aus dem Stream, verarbeitet sie 
        /// und gibt false zurück, wenn KEINE Daten mehr da sind und entsprechenden Befehl schicken.
        /// Werden Daten gelesen, wird ChartDate auf den letzten Candle gesetzt.
        /// </summary>
        /// <param name="lastTradeData">Die ermittelten Daten</param>
        /// <param name="chartDate">Das geforderte Anfangsdatum</param>
        /// <returns>True wenn weitere Daten vorliegen, false wenn Enddate erreicht oder überschritten ist</returns>
        public bool GetIntradayTickChartDataBulk(out CALNENOQuoteTickList lastTradeData, ref System.DateTime chartDate)
        {
            // Same loop contract as above, but without a caller-supplied endDate.
            return Request.GetIntradayTickChartDataBulk(out lastTradeData, ref chartDate);

        }

        /// <summary>
        /// Holt weitere Candles ab
        /// </summary>
        /// <param name="candleChartData">Enthält die Candlechartdaten die Quelle</param>
        /// <param name="symbolNo">Ergebnis Symbolnummer</param>
        /// <param name="endDate">Für Zeitbasis 1 Minute Ticks umfangreiche Daten per Kurs ausschleifen bis zu diesem Termin</param>
        /// <returns>True wenn die Methode erfolgreich war und weitere Candles an den Candleofferer gesendet wurden</returns>
        public bool GetCandleChartDataBulk(out int symbolNo, System.DateTime endDate, out CALNENOCandleList candleChartData)
        {
            // The public signature puts endDate before the out parameter, but the request takes
            // both out parameters first; keep this order in mind when changing either side.
            return Request.GetCandleChartDataBulk(out symbolNo, out candleChartData, endDate);
        }

        /// <summary>
        /// Holt weitere Candles ab
        /// </summary>
        /// <param name="candleChartData">Enthält die Candlechartdaten die Quelle</param>
        /// <param name="symbolNo">Ergebnis Symbolnummer</param>
        /// <returns>True wenn die Methode erfolgreich war und weitere Candles an den Candleofferer gesendet wurden</returns>
        public bool GetCandleChartDataBulk(out int symbolNo, out CALNENOCandleList candleChartData)
        {
            // DateTime.MaxValue is passed as endDate, so no end bound applies to this overload.
            return Request.GetCandleChartDataBulk(out symbolNo, out candleChartData, System.DateTime.MaxValue);
        }

        /// <summary>
        /// Lädt EoD Chartdaten auf einmal zum Bereitstellen für alle Charts eines Tach-Blatts
        /// </summary>
        /// <param name="bulkInfo">Liste mit den Pairs, deren EoD angefordert werden muss</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginEodChartLoadBulk(System.Collections.Generic.List<CALNENOEoDChartBulkRequestInfo> bulkInfo)
        {
            // The whole list is sent in one request; results come back one symbol at a time
            // through GetEodChartDataBulk.
            return Request.BeginEodChartLoadBulk(bulkInfo);
        }


        /// <summary>
        /// Holt die Candlechart ab
        /// </summary>
        /// <param name="symbolNo">Das Ergebnis-Symbol</param>
        /// <param name="candleChartData">Enthält die Ergebnisdaten</param>
        /// <returns>True wenn das Entnehmen der Daten erfolgreich war</returns>
        public bool GetEodChartDataBulk(out int symbolNo, out CALNENOCandleList candleChartData)
        {
            // symbolNo tells which entry of the bulk request the returned candles belong to,
            // because results arrive one symbol at a time.
            return Request.GetEodChartDataBulk(out symbolNo, out candleChartData);
        }

        #endregion

        #region Intradaychartmethoden

        /// <summary>
        /// Fordert die Candlechart ab.
        /// </summary>
        /// <param name="symbolNo">Symbolnummer mit der die Candlechart geladen werden sollen</param>
        /// <param name="timeBase">Gewählte Zeitbasis 1=Tick, 2=1Min, 3=5Min, 4=10Min, 5=15Min, 6=30Min, 7=1H, 8=4H, 9=1H 20Min, 10=Tag, 11=Woche, 12=Monat</param>
        /// <param name="startDateTime">Das Datump ab dem Daten angefordert werden</param>
        /// <param name="enableWeekend">Gibt TRUE oder FALSE an, ob die Kursdaten nach Boerse-Offen-Zeit gefüllt weden dürfen oder nicht</param>
        /// <returns>True wenn der Aufruf erfolgreich war</returns>
        public bool BeginCandleChartLoad(int symbolNo, int timeBase, System.DateTime startDateTime, bool enableWeekend = false)
        {
            // enableWeekend defaults to false, so callers that omit it get no filling outside
            // trading hours.
            return Request.BeginCandleChartLoad(symbolNo, timeBase, startDateTime, enableWeekend);
        }

        /// <summary>
        /// Leitet die Anforderung der Market Depth ein
        /// </summary>
        /// <param name="symbolNo">angeforderte Symbolnummer</param>
        /// <returns>True wenn der Aufruf erfolreich war</returns>
        public bool BeginMarketDepthLoad(int symbolNo)
        {
            // The public name ends in Load, but it forwards to BeginMarketDepth; the data is read
            // with GetMarketDepthData.
            return Request.BeginMarketDepth(symbolNo);
        }

        /// <summary>
        /// Läd oder aktualisiert die Marketdepth daten.
        /// </summary>
        /// <param name="trade">Enthält den letzten Trade, Uhrzeit und Kurs geladen, Volumen 0</param>
        /// <param name="bid">Enhält den letzten Briefkurs, BriefAws und Uhrzeit</param>
        /// <param name="ask">Enhält den letzten Briefkurs, BriefAws und Uhrzeit</param>
        /// <returns>True falls der Aufruf erfolreich war,false falls ein Fehler beim auslesen der Daten auftrat 
        /// oder keine neuen Daten exisiteren</returns>
        public bool GetMarketDepthData(out CALNENOQuoteTick trade, out CALNENOQuoteTick bid, out CALNENOQuoteTick ask)
        {
            // All three out values come from one call, so trade, bid and ask belong to the same
            // read.
            return Request.GetMarketDepth(out trade, out bid, out ask);
        }
        #endregion

        #region Abruf des Operationsstatus vom Server

        /// <summary>
        /// Holt das Ergebnis der letzten serverbasierenden Operation am CALNENO ab. Dieses Ergebnis ist nur solange gültig,
        /// wie es keine erneuten Anforderungen am CALNENO gab.
        /// </summary>
        /// <returns>CALNENO-Fehlercode</returns>
        public int GetServerResult()
        {
            // Reads the code of the last server operation of the shared request, so it must be
            // called before the next request on this loader.
            return Request.GetServerResult();
        }
        #endregion

        #region Abruf der letzten 1 Jahreskurse des Basiswertes
        /// <summary>
        /// Holt die letzten Kurse für den Basiswert
        /// </summary>
        /// <param name="WPKBasis">Tradepair des Basiswertes</param>
        /// <param name="chartInfo">Gefüllt wird per WPKBasis. Hier wird ChartChunk = null gelassen</param>
        /// <returns>True wenn weitere Daten vorliegen, false wenn Enddate erreicht oder überschritten ist</returns>
        public bool GetOSBasisJahresDaten(string WPKBasis, ref CALNENOUnderlyingAssetChartInfo chartInfo)
        {
            // chartInfo is passed by ref so that the request can fill the caller's object or
            // replace it.
            return Request.GetOSBasisJahresDaten(WPKBasis, ref chartInfo);
        }

        /// <summary>
        /// Holt die letzten Kurse für den Basiswert
        /// </summary>
        /// <param name="WPKBasis">Tradepairs des Basiswertes</param>
        /// <param name="chartInfos">Gefüllt wird per WPKBasis. Hier wird ChartChunk = null gelassen</param>
        /// <returns>True wenn weitere Daten vorliegen, false wenn Enddate erreicht oder überschritten ist</returns>
        public bool GetOSBasisJahresDaten(List<string> WPKBasis, ref List<CALNENOUnderlyingAssetChartInfo> chartInfos)
        {
            // List overload: chartInfos is also passed by ref, so the request may replace the list
            // as well as fill it.
            return Request.GetOSBasisJahresDaten(WPKBasis, ref chartInfos);
        }

        #endregion
    }
}
