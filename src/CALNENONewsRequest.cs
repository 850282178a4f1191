/*
 * Requests news headlines and story texts from the server and parses the replies. Headline loading
 * is split into two steps. A BeginLoadHeadlines overload sends the query, then the caller pulls
 * results one at a time with GetNextHeadline until it returns null. GetNewsBody does its whole
 * round trip in one call and concatenates every reply chunk. Each sending method returns false
 * without opening a request when the session is marked invalid.
 */
namespace GarteTia
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    /// <summary>
    /// Data container class for live news and headline handling.
    /// </summary>
    internal class CALNENONewsRequest : CALNENORequest
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the CALNENONewsRequest class.
        /// </summary>
        public CALNENONewsRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {

        }
        #endregion

        #region Headlines
        /// <summary>
        /// Send request to get all headlines the actual user has access to after the given 
        /// date-time value.
        /// </summary>
        public bool BeginLoadHeadlines(DateTime dateTime)
        {
            bool success = false;

            if (this.SessionInfo.Invalid)
            {
                success = false;
            }
            else
            {
                this.OpenRequest(CALNENORequests.News, (int)CALNENONewsRequestCommands.LoadHeadlines, false);
                // Date and time go out as two ints in the converter's LP date and time formats.
                this.DataOut.WriteInt32(TPRLPDateTimeConverter.DateTime2LPDate(dateTime));
                this.DataOut.WriteInt32(TPRLPDateTimeConverter.DateTime2LPTime(dateTime));
                this.WriteData();
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Send request to get all headlines the actual user can access. Indicate an id and only headlines after this
        /// id will be returned.
        /// </summary>
        public bool BeginLoadHeadlines(long lastNewsId)
        {
            bool success = false;

            if (this.SessionInfo.Invalid)
            {
                success = false;
            }
            else
            {
                this.OpenRequest(CALNENORequests.News, (int)CALNENONewsRequestCommands.LoadHeadlines, false);
                // The -1 fills the slot the DateTime overload uses for the date, and the id takes
                // the slot used for the time.
                this.DataOut.WriteInt32(-1);
                this.DataOut.WriteInt32((int)lastNewsId);
                this.WriteData();
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Loads headlines according to news-id list given as parameter.
        /// </summary>
        /// <param name="arrNewsNr">Contains the news-ids of the news which shall be down-loaded</param>
        public bool BeginLoadHeadlines(List<long> arrNewsNr)
        {
            bool success = false;

            if (this.SessionInfo.Invalid)
            {
                success = false;
            }
            else
            {
                this.OpenRequest(CALNENORequests.News, (int)CALNENONewsRequestCommands.LoadHeadlinesByIdList, false);
                // The count is flushed on its own before any ids are written.
                this.DataOut.WriteInt32(arrNewsNr.Count);
                this.WriteData();

                foreach (long newsnr in arrNewsNr)
                {
                    this.DataOut.WriteInt32Compress((int)newsnr);

                    // Flushes early whenever DataOut reports fewer than 4 bytes available, so a
                    // long id list is spread over several writes.
                    if (this.DataOut.BytesAvailable() < 4)
                    {
                        this.WriteData();
                    }
                }
                this.WriteData();
                // A trailing zero int32 follows the last flushed ids.
                this.WriteInt32(0);
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Returns the next parsed headline, or null when no data is left or a record fails to
        /// parse. The read order below is the wire layout.
        /// </summary>
        public CALNENONews GetNextHeadline()
        {
            CALNENONews news = null;
            // DataIn is refilled only once the current packet is used up, so several headlines can
            // come from one packet.
            if (!this.DataIn.DataAvailable())
            {
                this.ReadData();
            }

            if (this.DataIn.DataAvailable())
            {
                try
                {
                    news = new CALNENONews();

                    // Date and time arrive as compressed ints and are combined into a single
                    // DateTime.
                    long lpDate = this.DataIn.ReadInt32Compress();
                    long lpTime = this.DataIn.ReadInt32Compress();

                    news.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
                    news.Id = this.DataIn.ReadInt32Compress();
                    news.Subscriptions = new List<long>();
                    // Subscriptions, and Categories further down, arrive as 64-bit bit fields that
                    // BitFieldConverter expands into lists of numbers.
                    BitFieldConverter.FillListFromBitNumbers(news.Subscriptions, this.DataIn.ReadUInt64(), 0);
                    // A symbol count comes before that many fixed-size symbol strings.
                    int number = this.DataIn.ReadInt32Compress();
                    news.Symbols = new List<string>(number);

                    for (int i = 0; i < number; i++)
                    {
                        news.Symbols.Add(this.DataIn.ReadString(CALNENOConstant.SymbolSize));
                    }

                    news.Headline = this.DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);
                    news.Categories = new List<long>();
                    BitFieldConverter.FillListFromBitNumbers(news.Categories, this.DataIn.ReadUInt64(), 0);
                }
                catch (Exception)
                {
                    // A parse failure discards the partly filled object and returns null, the same
                    // result as end of data.
                    news = null;
                }
            }

            return news;
        }
        #endregion

        #region NewsBody
        /// <summary>
        /// Appends each chunk read with ReadStringLen(4096) to newsBody until ReadData returns
        /// false. The incoming value of newsBody stays as a prefix, so a caller wanting only the
        /// story passes an empty string. After an exception the method returns false, and newsBody
        /// may hold part of the story.
        /// </summary>
        public bool GetNewsBody(long newsId, ref string newsBody)
        {
            bool success = false;

            if (this.SessionInfo.Invalid)
            {
                success = false;
            }
            else
            {
                try
                {
                    this.OpenRequest(CALNENORequests.News, (int)CALNENONewsRequestCommands.GetNewsStory, false);
                    this.DataOut.WriteInt32((int)newsId);
                    this.WriteData();
                    while (this.ReadData())
                    {
                        newsBody = newsBody + this.DataIn.ReadStringLen(4096);
                    }
                    
                    success = true;
                }
                catch (Exception)
                {
                }
            }
           
            return success;
        }
        #endregion
    }
}
