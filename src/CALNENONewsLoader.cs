using System.Collections.Generic;
using System.Net;

namespace GarteTia
{
    public class CALNENONewsLoader
    {
        /// <summary>
        /// news must not be null and must have Subscriptions, because both are dereferenced without
        /// a check. Any single match of the four codes is enough.
        /// </summary>
        internal static bool IsAllowedNews(CALNENONews news)
        {
            var rt = false;
            // only use news if subscription is 7 (Dow Jones), 8 (itmService), 21 (news studio) or 32 (CB Analysts Research)
                if (news.Subscriptions.Contains(7) || news.Subscriptions.Contains(8) || news.Subscriptions.Contains(21) || news.Subscriptions.Contains(32))
                    rt = true;
            return rt;
        }
        /// <summary>
        /// Assigned only in the constructor; both GetHeadlines overloads and the read methods share
        /// this one request.
        /// </summary>
        private readonly CALNENONewsRequest _request;

        /// <summary>
        /// Holt letzte Newsinformationen ab zu einem Startzeitpunkt (Startzeit) ab
        /// </summary>
        /// <param name="News">Ergebnis mit Informationen ab startzeit</param>
        /// <param name="dtFrom">Startzeit</param>
        public bool GetHeadlines(ref List<CALNENONews> News, System.DateTime dtFrom)
        {
            // Entries are appended to the caller's list, which is never cleared, so News must not
            // be null.
            CALNENONews Entry = null;
            if (_request.BeginLoadHeadlines(dtFrom))
            {
                // Reads until GetNextHeadline returns null. Entries that the filter rejects are
                // skipped but do not end the loop.
                do
                {
                    Entry = _request.GetNextHeadline();
                    if (Entry != null && IsAllowedNews(Entry))
                        News.Add(Entry);
                } while (Entry != null);
            }
            // Counts the whole list, including entries that were there before the call. A
            // non-empty list passed in therefore gives true even if no new headline arrived or the
            // request could not start.
            return News.Count > 0;
        }

        /// <summary>
        /// Holt die letzten Newinformationen ab ab einer bestimmten NewsID
        /// </summary>
        /// <param name="News">Ergebnis mit Informaionen ab NewsID</param>
        /// <param name="LastNewsID">Neueste NewsID des Clients (echt grösser Selektion)</param>
        public bool GetHeadlines(ref List<CALNENONews> News, long LastNewsID)
        {
            // Same flow as the date overload, but the selection starts after LastNewsID instead of
            // at a time.
            CALNENONews Entry = null;

            if (_request.BeginLoadHeadlines(LastNewsID))
            {
                do
                {
                    Entry = _request.GetNextHeadline();
                    if (Entry != null && IsAllowedNews(Entry))
                        News.Add(Entry);
                } while (Entry != null);
            }

            // As above, the result reflects the list size and not the number of headlines added in
            // this call.
            return News.Count > 0;
        }

        #region Konstruktoren

        /// <summary>
        /// Internal, so news loaders are only created inside this assembly, with the session and
        /// the endpoint.
        /// </summary>
        internal CALNENONewsLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
        {
            _request = new CALNENONewsRequest(sessionInfo, servEndPoint);
        }

        #endregion

        #region Lesemethoden

        /// <summary>
        /// Methode zum Abruf aktueller Headlines
        /// </summary>
        /// <param name="dateTime">Datum der letzten abgerufenen Headline</param>
        /// <returns>Gibt zurück, ob der Request erfolgreich gestartet werden konnte</returns>
        public bool BeginLoadHeadlines(System.DateTime dateTime)
        {
            return _request.BeginLoadHeadlines(dateTime);
        }

        /// <summary>
        /// Methode zum Abruf aktueller Headlines
        /// </summary>
        /// <param name="lastNewsId">Highest Id of the client</param>
        /// <returns>Gibt zurück, ob der Request erfolgreich gestartet werden konnte</returns>
        public bool BeginLoadHeadlines(long lastNewsId)
        {
            return _request.BeginLoadHeadlines(lastNewsId);
        }

        /// <summary>
        /// Methode zum Abruf von Headlines der übergebenen News-IDs
        /// </summary>
        /// <param name="arrNewsNr">Liste mit den News-IDs der gesuchten Headlines</param>
        /// <returns>Gibt zurück, ob der Request erfolgreich gestartet werden konnte</returns>
        public bool BeginLoadHeadlines(List<long> arrNewsNr)
        {
            return _request.BeginLoadHeadlines(arrNewsNr);
        }

        /// <summary>
        /// Gibt die nächste empfangene Headline zurück
        /// </summary>
        /// <returns>Headline aus dem Recieve-Buffer</returns>
        public CALNENONews GetNextHeadline()
        {
            // Unlike GetHeadlines, this returns entries without the subscription filter.
            return _request.GetNextHeadline();
        }

        /// <summary>
        /// Gibt die nächste empfangene Headline zurück
        /// </summary>
        /// <returns>true wenn eine Meldung im Recieve buffer vorhanden war</returns>
        public bool GetNextHeadline(ref CALNENONews entry)
        {
            // Reports a missing headline through the return value; entry is overwritten with null
            // in that case.
            entry = _request.GetNextHeadline();
            return entry != null;
        }

        /// <summary>
        /// Methode zum Abruf des Textes
        /// </summary>
        /// <param name="newsId">Nachrichten-ID</param>
        /// <param name="newsBody">Nachrichtentext</param>
        /// <returns>True, falls die Nachricht empfangen werden konnte</returns>
        public bool GetNewsBody(long newsId, ref string newsBody)
        {
            return _request.GetNewsBody(newsId, ref newsBody);
        }

        #endregion
    }
}
