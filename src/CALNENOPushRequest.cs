/*
 * Client for a server push feed. It opens a TCP connection, sends a realtime header carrying the
 * session id and signature, and then reads length-prefixed blocks from the stream. ReadBlock loads
 * one block into the shared DataIn buffer and reports its type; it answers ping blocks itself and
 * adjusts the receive timeout to the interval the server announces. The caller then picks the
 * Read… method that matches the block type. Each of those decodes fields from DataIn in a fixed
 * order, so it must be called after ReadBlock and in the order the block lays out its records. The
 * decoders return false instead of throwing when DataIn is exhausted or a read fails.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace GarteTia
{
    internal class CALNENOPushRequest
    {
        private System.Net.IPEndPoint _servEndPoint = null;

		/// <summary>
		/// These two bytes and SystemVersion go into the realtime header built by WriteHeader.
		/// </summary>
		private const byte VersionHigh = 6;
		private const byte VersionLow = 103;
		protected const byte SystemVersionDotNet = 13;

		/// <summary>
		/// Replaced by each ConnectToServer call; Connected and every send and receive go through
		/// it.
		/// </summary>
		private CALNENOSocket _socket = null;
		internal CALNENODataOutputStream DataOut;
        /// <summary>
        /// Holds the current block: ReadBlock refills it and the Read… methods consume from it, so
        /// its read position is state that all of them share.
        /// </summary>
        internal CALNENODataInputStream DataIn;
        /// <summary>
        /// Supplies the session id and signature for the header; the one-argument constructor
        /// passes a new, default CALNENOSessionInfo.
        /// </summary>
        private CALNENOSessionInfo SessionInfo = null;

        /// <summary>
        /// Set to SystemVersionDotNet (13) on construction and sent in the header.
        /// </summary>
        public byte SystemVersion { get; set; }
		public string Status { get; set; }
		public bool Connected { get { return _socket != null && _socket.Connected; } }

        public CALNENOPushRequest(IPEndPoint servEndPoint)
        {
            _servEndPoint = servEndPoint;
            DoInit(new CALNENOSessionInfo());
        }

        public CALNENOPushRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
            _servEndPoint = servEndPoint;
            DoInit(sessionInfo);
        }

		private void DoInit(CALNENOSessionInfo sessionInfo)
		{
			this.SystemVersion = SystemVersionDotNet;
			this.SessionInfo = sessionInfo;			
			this.DataIn = new CALNENODataInputStream();
			this.DataOut = new CALNENODataOutputStream();
		}

        /// <summary>
        /// Ping interval in seconds. The receive timeout is kept at twice this value, and ReadBlock
        /// replaces it with the interval carried by each ping.
        /// </summary>
        private long _pingIntervall = 15; // Secs

        public bool ConnectFeed()
        {
            return this.ConnectToServer();
        }

		public void CloseRequest()
		{
			if (_socket != null)
				_socket.Close();
		}

		/// <summary>
		/// If connecting fails with a SocketException, the method returns false and puts the
		/// message in Status; other exceptions reach the caller. The initial receive timeout is 2 ×
		/// 15 s = 30000 ms, so a blocking receive gives up after twice the default ping interval.
		/// </summary>
		public bool ConnectToServer()
		{
			try
			{
				// Verbindung aufnehmen
				this._socket = new CALNENOSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this._socket.Connect(_servEndPoint);
				this._socket.Blocking = true;

                // datenfeeds alle 15 sekunden (default)
                this._socket.ReceiveTimeout = (int)(2 * _pingIntervall * 1000); // 30 Sekunden

				this._socket.ReceiveBufferSize = 64000;
				// Header senden
				this.WriteHeader();
				this.DataIn.Reset();
				this.DataOut.Reset();
				return true;
			}
			catch (SocketException e)
			{
				Status = e.Message;
				return false;
			}
		}
        
        /// <summary>
        /// Builds the header from the session info and the version bytes, converts it with Swap and
        /// sends the whole buffer. SessionInfo must not be null here.
        /// </summary>
        public void WriteHeader()
		{
			// Erstelle und fülle Info(Id und Signature)
			RealtimeRequestHeader data = new RealtimeRequestHeader();
			data.Set(this.SystemVersion, VersionHigh, VersionLow, this.SessionInfo.SessionID, this.SessionInfo.SessionSignature);

			// Bytes tauschen
			data.Swap();

			// Header senden
			_socket.Send(data.Buffer, data.Buffer.Length, SocketFlags.None);
		}

        /// <summary>
        /// Each block starts with a 4-byte prefix that DataIn.ReadSize decodes into a type code and
        /// a payload size (ReceivedSize). Ping blocks are answered here and never reach the
        /// decoders. For any other block, the payload is read into DataIn after the prefix, at
        /// offset 4. CALNENOSocket.Receive returns 0 unless all requested bytes arrive, so a
        /// positive result means the full read succeeded. A timeout, a closed connection or a zero
        /// payload size makes the method return false.
        /// </summary>
        public bool ReadBlock(ref CALNENOPushBlockType blockType)
		{
			// Countainer leeren
			this.DataIn.Reset();

			// BlockGröße lesen
			int result = _socket.Receive(DataIn.Buffer, 0, 4, SocketFlags.None);

            byte blockTypeCode = 0;
            if (result > 0 && this.DataIn.ReadSize(ref blockTypeCode))
            {
                if (blockTypeCode == (byte)CALNENOPushBlockType.Ping) // Hostalive
                {
                    
                    // A ping carries 8 more bytes. The value DataIn reports as ReceivedSize after
                    // this read is taken as the server's interval in seconds.
                    if (_socket.Receive(this.DataIn.Buffer, 4, 8, SocketFlags.None) > 0)
                    {

                        long dataFeedIntervall = this.DataIn.ReceivedSize;

                        // Example: an interval of 20 sets the timeout to 2 × 20 × 1000 = 40000 ms.
                        if (dataFeedIntervall != _pingIntervall)
                        {
                            _pingIntervall = dataFeedIntervall;
                            _socket.ReceiveTimeout = (int)(2 * _pingIntervall * 1000); // seconds
                        }

                        // Hostalive Block senden
                        byte[] pingBuffer = new byte[1];
                        pingBuffer[0] = 0;
                        if (_socket.Send(pingBuffer, SocketFlags.None) != 1) // CALNENOConstant.SizeHostalive
                        {
                            return false;
                        }

                        blockType = CALNENOPushBlockType.Ping;

                        return true;
                    }
                }
                else
                {
                    // blockType is assigned only after the whole payload has arrived; on failure
                    // the caller's value stays as it was.
                    if (_socket.Receive(this.DataIn.Buffer, 4, this.DataIn.ReceivedSize, SocketFlags.None) > 0)
                    {
                        blockType = (CALNENOPushBlockType)blockTypeCode;
                        return true;
                    }
                }
            }
            return false;
			
		}

        /// <summary>
        /// Decodes one tick from DataIn as a correction of the given type. A tick with a time
        /// offset of 0 or less is rejected, as is any read failure. The tick time is serverDate
        /// plus the offset in seconds; for example, an offset of 3600 gives one hour after
        /// serverDate.
        /// </summary>
        public bool ReadCorrectionMessage(DateTime serverDate, CALNENOQuoteCorrectionTypes quoteCorrectionType, out CALNENOCorrectionMessage correctionMessage)
		{
			correctionMessage = null;

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			Int32 timeQuote = 0;
			try
			{
				int symbolId;
				double q;
				long v;
				if (DataIn.ReadRealtimeTick(out symbolId, out timeQuote, out q, out v) && timeQuote > 0)
				{
					CALNENOQuoteTick quoteTick = new CALNENOQuoteTick();
					quoteTick.Time = serverDate.AddSeconds(timeQuote);
					quoteTick.Quote = q;
					quoteTick.Volume = v;

					CALNENOCorrectionMessage message = new CALNENOCorrectionMessage();

                    message.QuoteCorrection = quoteCorrectionType;
					message.CorrectedQuoteTick = quoteTick;
					message.SymbolNo = symbolId;

					correctionMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return false;
		}

        /// <summary>
        /// Decodes one tick into the caller's message and creates a new one only when the reference
        /// is null, so one object can be reused across ticks. The offset is added to lastDateTime
        /// unless that is DateTime.MinValue, in which case serverDate is the base. With
        /// lastDateTime 09:00:00 and an offset of 5, the tick is stamped 09:00:05. Unlike
        /// ReadCorrectionMessage, an offset of 0 is accepted.
        /// </summary>
        public bool ReadQuoteTickMessage(DateTime serverDate, CALNENOQuoteTypes quoteType, ref CALNENOQuoteTickMessage quoteTickMessage, DateTime lastDateTime)
		{

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				Int32 timeQuote = 0;
				int symbolId;
				double q;
				long v;
				if (DataIn.ReadRealtimeTick(out symbolId, out timeQuote, out q, out v))
				{

					CALNENOQuoteTickMessage message = null;

					if (quoteTickMessage == null)
					{
						message = new CALNENOQuoteTickMessage();
					}
					else
					{
						message = quoteTickMessage;
					}

					CALNENOQuoteTick quoteTick = new CALNENOQuoteTick();
					if ( lastDateTime == DateTime.MinValue)
						quoteTick.Time = serverDate.AddSeconds(timeQuote);
					else
					   	quoteTick.Time = lastDateTime.AddSeconds(timeQuote);
				
					quoteTick.Quote = q;
					quoteTick.Volume = v;

					message.SymbolNo = symbolId;
					message.QuoteType = quoteType;
					message.QuoteTick = quoteTick;

					quoteTickMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return false;
		}

        /// <summary>
        /// Uses the work-node tick layout and, like ReadCorrectionMessage, skips ticks with a
        /// non-positive offset. It always returns a new message and always uses serverDate as the
        /// time base.
        /// </summary>
        public bool ReadQuoteTickNode(DateTime serverDate, CALNENOQuoteTypes quoteType, out CALNENOQuoteTickMessage quoteTickMessage)
		{
            quoteTickMessage = null;

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}
			try
			{
				int timeQuote, symbolId;
				double q;
				long v;
				if (DataIn.ReadRealtimeTickWorkNode(out symbolId, out timeQuote, out q, out v) && timeQuote > 0)
				{
					CALNENOQuoteTick quoteTick = new CALNENOQuoteTick();
					quoteTick.Quote = q;
					quoteTick.Volume = v;
				    quoteTick.Time = serverDate.AddSeconds(timeQuote);

					CALNENOQuoteTickMessage message = new CALNENOQuoteTickMessage();
					message.SymbolNo = symbolId;
					message.QuoteType = quoteType;
					message.QuoteTick = quoteTick;

					quoteTickMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

        /// <summary>
        /// Follows the same reuse and time-base rules as ReadQuoteTickMessage, plus the depth
        /// position read with each tick. A decode failure leaves the passed message untouched.
        /// </summary>
        public bool ReadMarketDepthMessage(DateTime serverDate, CALNENOQuoteTypes quoteType, ref CALNENOMarketDepthMessage marketDepthMessage, DateTime lastDateTime)
		{

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				int position;
				int symbolId;
				int timeQuote;
				double q;
				long v;
				if (DataIn.ReadMarktTiefeTick(out position, out symbolId, out timeQuote, out q, out v))
				{
					CALNENOQuoteTick quoteTick = new CALNENOQuoteTick();
					quoteTick.Quote = q;
					if ( lastDateTime == DateTime.MinValue)
						quoteTick.Time = serverDate.AddSeconds(timeQuote);
					else
						quoteTick.Time = lastDateTime.AddSeconds(timeQuote);
					quoteTick.Volume = v;

					CALNENOMarketDepthMessage message;

					if (marketDepthMessage == null)
					{
						message = new CALNENOMarketDepthMessage();
					}
					else
					{
						message = marketDepthMessage;
					}

					message.QuoteType = quoteType;
					message.Position = position;
					message.SymbolNo = symbolId;
					message.QuoteTick = quoteTick;

					marketDepthMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

        /// <summary>
        /// Reads the news fields in wire order: date and time (converted together into msg.Time),
        /// id, a 64-bit subscription bit field, the comma-separated symbol text, the headline, a
        /// 64-bit category bit field, and a trailing short that is read only to consume it.
        /// </summary>
        public bool ReadNewsMessage(out CALNENONewsMessage newsMessage)
		{
            newsMessage = null;
			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				// Datenlesen
				CALNENONews msg = new CALNENONews();
				long lpDate = DataIn.ReadInt32Compress();
				long lpTime = DataIn.ReadInt32Compress();
				msg.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
				msg.Id = DataIn.ReadInt32Compress();
				msg.Subscriptions = new List<long>();
				BitFieldConverter.FillListFromBitNumbers(msg.Subscriptions, DataIn.ReadUInt64(), 0);
				string symbols = DataIn.ReadString(CALNENOConstant.NewsWertpapierSize);
				string symbol = "";
				// The symbol text is split on commas: "A,B,C" gives A, B and C, and "A," gives A
				// and an empty string. For an empty text, msg.Symbols is not assigned here.
				if (symbols.Length > 0)
				{
					msg.Symbols = new List<string>();
					while (symbols.IndexOf(",") > -1)
					{
						symbol = symbols.Substring(0, symbols.IndexOf(","));
						msg.Symbols.Add(symbol);

						symbols = symbols.Substring(symbols.IndexOf(",") + 1);
					}
					msg.Symbols.Add(symbols);
				}
				msg.Headline = DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);
				msg.Categories = new List<long>();
				BitFieldConverter.FillListFromBitNumbers(msg.Categories, DataIn.ReadUInt64(), 0);

				DataIn.ReadShort(); // Dummy

				newsMessage = new CALNENONewsMessage();
				newsMessage.NewsMsg = msg;

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

        public bool ReadReconnect(out CALNENOReconnectMessage reconnectMessage)
		{
            reconnectMessage = null;
			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				// Lese reconnect Message
				CALNENOReconnectMessage msg = new CALNENOReconnectMessage();
				// A reconnect block carries two short intervals followed by a text field.
				msg.FirstIntervall = DataIn.ReadShort();
				msg.SecondIntervall = DataIn.ReadShort();
				msg.OptionalText = DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);

				reconnectMessage = msg;

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

        public bool ReadLimitTriggerMessage(out CALNENOAlertTriggerMessage alertTriggerMessage)
        {
            alertTriggerMessage = null;
            if (!this.DataIn.DataAvailable())
            {
                return false;
            }

            try
            {
                // Lese Limit-Auslösung
                CALNENOAlertTriggerMessage msg = new CALNENOAlertTriggerMessage();
                // Fields must be read in exactly this order, since each read advances the shared
                // DataIn position.
                msg.SymbolId = DataIn.ReadInt32Compress();
                msg.Symbol = DataIn.ReadString(CALNENOConstant.SymbolSize);
                msg.Name = DataIn.ReadString(CALNENOConstant.NameSize);
                msg.ISIN = DataIn.ReadString(CALNENOConstant.ISINSize);
                msg.FullSymbol = DataIn.ReadString(CALNENOConstant.SymbolSize);
                msg.EDV = DataIn.ReadString(CALNENOConstant.EDVSize);
                msg.Currency = DataIn.ReadString(CALNENOConstant.WaehrungSize);
                msg.BoerseNr = DataIn.ReadShort();
                msg.SecurityType = DataIn.ReadShort();
                msg.AktKurs = DataIn.ReadFloat();
                msg.LimitKurs = DataIn.ReadFloat();
                msg.LimitArt = DataIn.ReadByte();
                msg.Datum = DataIn.ReadInt32Compress();
                msg.Zeit = DataIn.ReadInt32Compress();
                msg.BenachrichtigungsId = DataIn.ReadInt32Compress();
                msg.Limittext = DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);

                alertTriggerMessage = msg;

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// A symbol id of 0 or less ends decoding early; the method still returns true, with an
        /// alert whose fields were not set from the stream. Otherwise, the layout after the common
        /// fields depends on AlertType.
        /// </summary>
        public bool ReadLimit(out CALNENOAlert alert)
        {
            alert = null;
            if (!this.DataIn.DataAvailable())
            {
                return false;
            }

            try
            {
                // Lese Limit
                CALNENOAlert tempAlert = new CALNENOAlert();
                int symbolId = DataIn.ReadInt32Compress();
                if (symbolId > 0)
                {
                    tempAlert.SymbolNo = symbolId;
                    tempAlert.LimitNo = DataIn.ReadInt32Compress();
                    tempAlert.AlertType = (CALNENOAlertTypes)DataIn.ReadByte();
                    tempAlert.Status = (CALNENOAlertStatusTypes)DataIn.ReadByte();
                    tempAlert.Value = DataIn.ReadFloatSigned();
                    tempAlert.AlertQuoteType = (CALNENOAlertQuoteTypes)DataIn.ReadByte();

                    // Guarding lines carry a start time and a slope. Every other type carries a
                    // difference, a next value and a next type, then a byte and two compressed
                    // integers that are read only so the user text after them is found at the
                    // right position.
                    if (tempAlert.AlertType == CALNENOAlertTypes.GuardingLine)
                    {
                        tempAlert.StartTime = DataIn.ReadInt32Compress();
                        tempAlert.Slope = DataIn.ReadFloatSigned();
                        tempAlert.CustomItemData = DataIn.ReadInt32Compress();
                        tempAlert.AlertAction = (CALNENOAlertActions)DataIn.ReadByte();
                    }
                    else
                    {
                        tempAlert.MaxDifference = DataIn.ReadFloat();
                        tempAlert.CustomItemData = DataIn.ReadInt32Compress();
                        tempAlert.AlertAction = (CALNENOAlertActions)DataIn.ReadByte();
                        tempAlert.NextValue = DataIn.ReadFloat();
                        tempAlert.NextType = (CALNENOAlertTypes)DataIn.ReadByte();
                        DataIn.ReadByte(); // Nextqutoetype
                        DataIn.ReadInt32Compress(); // Validtodate
                        DataIn.ReadInt32Compress(); // Validtotim
                    }

                    tempAlert.UserText = DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);
                }
                alert = tempAlert;

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Wraps ReadLimit. A non-positive symbol id still yields an update message, because
        /// ReadLimit reports success in that case.
        /// </summary>
        public bool ReadAlertUpdateMessage(out CALNENOAlertUpdateMessage alertUpdateMessage)
        {
            alertUpdateMessage = null;
            CALNENOAlert tempAlert = null;
            if (ReadLimit(out tempAlert) == true)
            {
                try
                {
                    CALNENOAlertUpdateMessage msg = new CALNENOAlertUpdateMessage();
                    msg.Alert = tempAlert;

                    alertUpdateMessage = msg;

                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public bool ReadMessage(out CALNENOInfoMessage infoMessage)
		{
            infoMessage = null;
			if ( ! this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				// Lese Info Message
				CALNENOInfoMessage msg = new CALNENOInfoMessage();
				msg.Message = DataIn.ReadString(CALNENOConstant.NewsHeadlineSize);
				infoMessage = msg;

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

        /// <summary>
        /// Outputs are written as they are read, so a failure part way through can leave symbolNo
        /// and correctionType set while the method returns false. UPC corrections carry a one-byte
        /// value; all other types carry a compressed integer.
        /// </summary>
        public bool ReadKorrekturSignatur(ref int symbolNo, ref CALNENOPushCorrectionType correctionType, ref int correctionValue)
		{
			if ( ! this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				// Lese korrektur
				symbolNo = DataIn.ReadInt32Compress();
				correctionType = (CALNENOPushCorrectionType)DataIn.ReadByte();
				if ( correctionType == CALNENOPushCorrectionType.UPC)
					correctionValue = DataIn.ReadByte();
				else
					correctionValue = DataIn.ReadInt32Compress();

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

        /// <summary>
        /// Same layout as ReadKorrekturSignatur, except that the symbol number is read with
        /// ReadInt32 rather than ReadInt32Compress and the value is consumed and discarded. On
        /// failure the outputs keep their defaults of 0 and Open, though symbolNr may already hold
        /// the number that was read.
        /// </summary>
        public bool ReadCorrectionSignature(out CALNENOPushCorrectionType korrectionArtType, out int symbolNr)
        {
            symbolNr = 0;
            korrectionArtType = CALNENOPushCorrectionType.Open;

            if (DataIn.DataAvailable())
            {
                try
                {
                    // Lese Signatur
                    symbolNr = DataIn.ReadInt32();
                    korrectionArtType = (CALNENOPushCorrectionType)DataIn.ReadByte();
                    if (korrectionArtType == CALNENOPushCorrectionType.UPC)
                    {
                        DataIn.ReadByte(); // Ignored
                    }
                    else
                    {
                        DataIn.ReadInt32Compress(); // Ignored
                    }
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public bool ReadSymbolCorrection(out CALNENOSymbolUpdateMessage symbolUpdateMessage)
		{
            symbolUpdateMessage = null;

            if (DataIn.DataAvailable())
			{
				try
				{
					// Lese Symbol
					CALNENOSymbol symbol = new CALNENOSymbol();
					// Symbol updates list type, exchange, ISIN, EDV, name, currency and decimal
					// count, in this order.
					symbol.SecurityType = DataIn.ReadShort();
					symbol.Exchange = DataIn.ReadShort(); // Board
					symbol.ISIN = DataIn.ReadString(CALNENOConstant.ISINSize);
					symbol.EDV= DataIn.ReadString(CALNENOConstant.EDVSize);
					symbol.Name= DataIn.ReadString(CALNENOConstant.NameSize);
					symbol.Currency = DataIn.ReadString(CALNENOConstant.WaehrungSize);
					symbol.Decimals = DataIn.ReadByte();

                    CALNENOSymbolUpdateMessage msg = new CALNENOSymbolUpdateMessage();
                    msg.Symbol = symbol;

                    symbolUpdateMessage = msg;

					return true;
				}
				catch (Exception)
				{
				}
			}

			return false;
		}

        /// <summary>
        /// Reads a tick with the same reuse and time-base rules as ReadQuoteTickMessage, then
        /// always marks it as indicative.
        /// </summary>
        public bool ReadAuctionTickMessage(DateTime serverDate, ref CALNENOAuctionTickMessage auctionTickMessage, DateTime lastDateTime)
		{

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				Int32 timeQuote = 0;
				int symbolId;
				double q;
				long v;
				if (DataIn.ReadRealtimeTick(out symbolId, out timeQuote, out q, out v))
				{

					CALNENOAuctionTickMessage message = null;

					if (auctionTickMessage == null)
					{
						message = new CALNENOAuctionTickMessage();
					}
					else
					{
						message = auctionTickMessage;
					}

					CALNENOQuoteTick quoteTick = new CALNENOQuoteTick();
					if ( lastDateTime == DateTime.MinValue)
						quoteTick.Time = serverDate.AddSeconds(timeQuote);
					else
						quoteTick.Time = lastDateTime.AddSeconds(timeQuote);
				
					quoteTick.Quote = q;
					quoteTick.Volume = v;

					message.SymbolNo = symbolId;
					message.QuoteType = CALNENOQuoteTypes.Indikativ;
					message.AuctionPhase = CALNENOAuctionPhases.Trade;

					// The volume field packs the auction phase into its last decimal digit. For
					// example, 12343 becomes volume 1234 in phase 3, IntradayAuction, and a digit
					// of 0 or above 4 maps to Trade. Values of 10 or less carry no volume, so they
					// become 0 with phase Trade.
					if (quoteTick.Volume > 10)
					{
						long auctionPhase = (quoteTick.Volume % 10);
						quoteTick.Volume = quoteTick.Volume / 10;
						CALNENOAuctionPhases tradePhase = CALNENOAuctionPhases.Trade;
						switch (auctionPhase)
						{
							case 1 : tradePhase = CALNENOAuctionPhases.VolaBreak; break;
							case 2 : tradePhase = CALNENOAuctionPhases.OpenAuction; break;
							case 3 : tradePhase = CALNENOAuctionPhases.IntradayAuction; break;
							case 4 : tradePhase = CALNENOAuctionPhases.CloseAuction; break;
							default: tradePhase = CALNENOAuctionPhases.Trade; break;
						}
						message.AuctionPhase = tradePhase;
					}
					else
						quoteTick.Volume = 0;

					message.QuoteTick = quoteTick;
					auctionTickMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return false;
		}

        /// <summary>
        /// Delegates decoding to DataIn.ReadPhaseMessage and wraps the symbol number, phase type
        /// and phase text in a new message.
        /// </summary>
        internal bool ReadPhaseMessage(out CALNENOTradePhaseMessage phaseMessage)
		{
            phaseMessage = null;

			if ( !this.DataIn.DataAvailable())
			{
				return false;
			}

			try
			{
				int nr;
				CALNENOTradePhaseMessage.CALNENOTradePhaseType type;
				string phase;
				if (DataIn.ReadPhaseMessage(out nr, out type, out phase))
				{
					
					CALNENOTradePhaseMessage message = new CALNENOTradePhaseMessage();
					message.SymbolNo = nr;
					message.PhaseType = type;
					message.Phase = phase;

                    phaseMessage = message;

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return false;

		}
	}

}
