/*
 * Sends limit alert commands over the base request channel and turns the replies into CALNENOAlert
 * objects. Public methods open a Limit request with their command code, serialize any arguments
 * into DataOut and flush them with WriteData. They then either drain reply packets through
 * FillLimitListWithServerResult or read a single int32 status, where 0 means success.
 * SendLimitToDataOut and LoadLimitFromDataIn share one field layout that branches on GuardingLine,
 * so the two must change together. The load methods replace the caller's list reference with a
 * fresh list.
 */
namespace GarteTia
{
    using System;
	using System.Net;
	using System.Collections.Generic;

    /// <summary>
    /// Data container class for limit handling
    /// </summary>
    internal class CALNENOLimitRequest : CALNENORequest
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the CALNENOLimitRequest class.
        /// </summary>
        public CALNENOLimitRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {
        }
        #endregion

        #region Limit request
        public bool LoadAll(ref CALNENOAlertList limitList)
        {
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.LoadAll, false);
            limitList = new CALNENOAlertList();
            return this.FillLimitListWithServerResult(limitList);
        }

        /// <summary>
        /// Sends one compressed symbol number, then collects every alert in the reply into a new
        /// list. Returns false if parsing threw.
        /// </summary>
        public bool Load4Symbol(int symbolNo, ref CALNENOAlertList limitList)
        {
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Load4Symbol, false);
            this.DataOut.WriteInt32Compress(symbolNo);
            this.WriteData();
            limitList = new CALNENOAlertList();
            return this.FillLimitListWithServerResult(limitList);
        }

        /// <summary>
        /// Reuses the Load4Symbol command for each symbol within one opened request. For each one
        /// it writes and flushes the number, then drains that symbol's reply into the shared list.
        /// </summary>
        public bool Load4SymbolList(List<int> symbolList, ref CALNENOAlertList limitList)
        {
            // An empty symbol list yields false, since no reply is ever read.
            bool success = symbolList.Count > 0;
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Load4Symbol, false);
            limitList = new CALNENOAlertList();
            foreach (int symbolNo in symbolList)
            {
                this.DataOut.WriteInt32Compress(symbolNo);
                this.WriteData();
                // The fill call sits before the && so each symbol's reply is still drained after
                // an earlier failure; results true, false, true give false overall.
                success = this.FillLimitListWithServerResult(limitList) && success;
            }
            return success;
        }

        /// <summary>
        /// Sends the alert and, when a reply packet arrives, overwrites the caller's limit with the
        /// fields the server returns. Returns false if no reply packet is read.
        /// </summary>
        public bool Add(ref CALNENOAlert limit)
        {
            bool success = false;

            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Add, false);

            this.SendLimitToDataOut(limit);

            this.WriteData();
            // A zero int32 follows the flushed alert data, the same sequence Update and Delete
            // use.
            this.WriteInt32(0);

            if (this.ReadData())
            {
                success = this.LoadLimitFromDataIn(ref limit);
            }

            return success;
        }

        public bool Update(CALNENOAlert limit)
        {
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Update, false);

            this.SendLimitToDataOut(limit);

            this.WriteData();
            this.WriteInt32(0);

            // Only a reply int32 of 0 counts as success; any other value returns false.
            return (ReadInt32() == 0);
        }

        public bool Delete(int limitId)
        {
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Delete, false);

            // The int id is widened to a 64-bit value on the wire.
            this.DataOut.WriteInt64(limitId);

            this.WriteData();
            this.WriteInt32(0);

            return (ReadInt32() == 0);
        }

        /// <summary>
        /// Writes and flushes each id separately, then sends one trailing zero and reads a single
        /// status reply. An empty list sends only the zero.
        /// </summary>
        public bool Delete(List<int> limitIds)
        {
            this.OpenRequest(CALNENORequests.Limit, (int)CALNENOLimitRequestCommands.Delete, false);

            foreach (int limitId in limitIds)
            {
                this.DataOut.WriteInt64(limitId);
                this.WriteData();
            }
            
            this.WriteInt32(0);

            return (ReadInt32() == 0);
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Reads reply packets until ReadData reports no more and parses alerts back to back within
        /// each packet. Any exception returns false, but alerts added before it stay in the list.
        /// </summary>
        private bool FillLimitListWithServerResult(List<CALNENOAlert> limitList)
        {
            try
            {
                while (ReadData())
                {
                    while (this.DataIn.DataAvailable())
                    {
                        CALNENOAlert limit = new CALNENOAlert();
                        // LoadLimitFromDataIn returns true in every case, so every parsed record
                        // is added, including ones whose SymbolNo is 0 or negative.
                        if (this.LoadLimitFromDataIn(ref limit))
                        {
                            limitList.Add(limit);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one alert in the layout SendLimitToDataOut writes. A SymbolNo of 0 or below ends
        /// the record after those four bytes and leaves the other fields as constructed.
        /// </summary>
        private bool LoadLimitFromDataIn(ref CALNENOAlert limit)
        {
            limit.SymbolNo = this.DataIn.ReadInt32();
            if (limit.SymbolNo > 0)
            {
                limit.LimitNo = this.DataIn.ReadInt32();
                limit.AlertType = (CALNENOAlertTypes)this.DataIn.ReadByte();
                limit.Status = (CALNENOAlertStatusTypes)this.DataIn.ReadByte();
                limit.Value = this.DataIn.ReadFloatSigned();
                limit.AlertQuoteType = (CALNENOAlertQuoteTypes)this.DataIn.ReadByte();

                if (limit.AlertType == CALNENOAlertTypes.GuardingLine)
                {
                    limit.StartTime = this.DataIn.ReadInt32Compress();
                    limit.Slope = this.DataIn.ReadFloatSigned();
                    limit.CustomItemData = this.DataIn.ReadInt32Compress();
                    limit.AlertAction = (CALNENOAlertActions)this.DataIn.ReadByte();
                }
                else
                {
                    limit.MaxDifference = this.DataIn.ReadFloat();
                    limit.CustomItemData = this.DataIn.ReadInt32Compress();
                    limit.AlertAction = (CALNENOAlertActions)this.DataIn.ReadByte();
                    limit.NextValue = this.DataIn.ReadFloat();
                    limit.NextType = (CALNENOAlertTypes)this.DataIn.ReadByte();
                    // A byte and two compressed ints are read and discarded here; they line up
                    // with the zero placeholders SendLimitToDataOut writes in the same position.
                    this.DataIn.ReadByte();
                    this.DataIn.ReadInt32Compress();
                    this.DataIn.ReadInt32Compress();
                }

                limit.UserText = this.DataIn.ReadString(CALNENOConstant.MaxLimitUserText);
            }
            return true;
        }

        /// <summary>
        /// Writes the alert fields in wire order, narrowing each value to the int, float or byte
        /// width of its protocol field. Returns false if any write throws.
        /// </summary>
        private bool SendLimitToDataOut(CALNENOAlert limit)
        {
            try
            {
                this.DataOut.WriteInt32(limit.SymbolNo);
                this.DataOut.WriteInt32((int)limit.LimitNo);
                this.DataOut.WriteByte((byte)limit.AlertType);
                this.DataOut.WriteByte((byte)limit.Status);
                this.DataOut.WriteFloatSigned((float)limit.Value);
                this.DataOut.WriteByte((byte)limit.AlertQuoteType);

                // GuardingLine alerts carry a start time and a slope in place of the difference
                // and next-value fields the other types send.
                if (limit.AlertType == CALNENOAlertTypes.GuardingLine)
                {
                    this.DataOut.WriteInt32Compress((int)limit.StartTime);
                    this.DataOut.WriteFloatSigned((float)limit.Slope);
                    this.DataOut.WriteInt32Compress(limit.CustomItemData);
                    this.DataOut.WriteByte((byte)limit.AlertAction);
                }
                else
                {
                    this.DataOut.WriteFloat((float)limit.MaxDifference);
                    this.DataOut.WriteInt32Compress(limit.CustomItemData);
                    this.DataOut.WriteByte((byte)limit.AlertAction);
                    this.DataOut.WriteFloat((float)limit.NextValue);
                    this.DataOut.WriteByte((byte)limit.NextType);
                    this.DataOut.WriteByte(0);
                    this.DataOut.WriteInt32Compress(0);
                    this.DataOut.WriteInt32Compress(0);
                }
                
                this.DataOut.WriteString(limit.UserText);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
