/*
 * Fills a CALNENOSymbol from a CALNENODataInputStream by reading a fixed sequence of fields, then
 * up to two optional trailing sections, each read only while DataAvailable reports more data. The
 * read order must match the stream layout exactly, because every field is read positionally and
 * one skipped or extra read shifts all later values. Negative trade volumes carry a packed
 * trading-phase code, which is split off here into LastTradeUpdateType. Several quote ticks share
 * one reused CALNENOQuoteTick local that is refilled and copied into the symbol one after another.
 * Any exception ends the read and returns false, leaving the symbol partly filled.
 */
using System;

namespace GarteTia;

internal class SymbolKursStreamHelper
{
    /// <summary>
    /// Returns true only if every read up to the end completed without throwing; a false result
    /// means the symbol's fields hold whatever was read before the failure.
    /// </summary>
    public static bool LoadSymbol(CALNENOSymbol symbol, CALNENODataInputStream DataIn)
    {
        var bResult = false;
        try
        {
            
            symbol.WatchListEntryID = DataIn.ReadInt64();
            symbol.SymbolNo = DataIn.ReadInt32();
            symbol.SecurityType = DataIn.ReadShort();
            symbol.Exchange = DataIn.ReadShort();
            symbol.SymbolColumnInCALNENOClient = DataIn.ReadString(CALNENOConstant.SymbolColumnInCALNENOClientSize);
            symbol.WKN = DataIn.ReadString(CALNENOConstant.WKNSize);
            symbol.ISIN = DataIn.ReadString(CALNENOConstant.ISINSize);
            symbol.SymbolString = DataIn.ReadString(CALNENOConstant.SymbolSize);
            symbol.EDV = DataIn.ReadString(CALNENOConstant.EDVSize);
            symbol.UPC = DataIn.ReadByte();
            symbol.Name = DataIn.ReadString(CALNENOConstant.NameSize);
            symbol.Currency = DataIn.ReadString(CALNENOConstant.WaehrungSize);
            symbol.Decimals = DataIn.ReadByte();
            symbol.LastActiveTickDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
            DataIn.ReadChartData(ref symbol.MiniChartData);
            symbol.LastTrade = DataIn.ReadTick(symbol.LastActiveTickDate);
            // A non-negative volume is a plain trade; a negative one encodes a phase code in its
            // last decimal digit and the real volume in the remaining digits.
            if (symbol.LastTrade.Volume >= 0)
                symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
            else
            {
                // Works on a local tick so the decoded volume can be written back to the symbol
                // afterwards.
                var last = symbol.LastTrade;
                last.Volume = -last.Volume;
                // Example: a read volume of -123 becomes 123, and 123 % 10 = 3 selects
                // IntradayAuction; digits 0 and 7–9 fall back to Last.
                switch (last.Volume % 10)
                {
                    case 1:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.VolaBreak;
                        break;
                    case 2:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.OpenAuction;
                        break;
                    case 3:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.IntradayAuction;
                        break;
                    case 4:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.CloseAuction;
                        break;
                    case 5:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.OFF_MARKET;
                        break;
                    case 6:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Retail;
                        break;
                    default:
                        symbol.LastTradeUpdateType = CALNENOLastTradeUpdateTypes.Last;
                        break;
                }

                // Drops the phase digit: 123 becomes 12. Values of 10 or less carry no volume
                // digits and become 0, so 7 gives volume 0 with type Last.
                if (last.Volume > 10)
                    last.Volume /= 10;
                else
                    last.Volume = 0;
                // Writes the adjusted tick back to the symbol; the changes to the local are not
                // seen there until this assignment.
                symbol.LastTrade = last;
            }

            // Ask and bid ticks are read as-is with no phase decoding, both dated with
            // LastActiveTickDate.
            symbol.LastAsk = DataIn.ReadTick(symbol.LastActiveTickDate);
            symbol.LastBid = DataIn.ReadTick(symbol.LastActiveTickDate);
            symbol.DayVolume = (ulong)DataIn.ReadInt32();
            symbol.DayOpen = DataIn.ReadFloat();
            symbol.DayLow = DataIn.ReadFloat();
            symbol.DayHigh = DataIn.ReadFloat();
            symbol.PrevClose = DataIn.ReadFloat();
            symbol.Trades = DataIn.ReadInt32Compress();
            symbol.OpenInterest = DataIn.ReadInt32Compress();
            symbol.MarketCap = DataIn.ReadDouble();
            symbol.TerminationDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
            symbol.ConversionRatio1 = DataIn.ReadFloat();
            symbol.ConversionRatio2 = DataIn.ReadFloat();
            symbol.SubscriptionPrice = DataIn.ReadFloat();
            symbol.WarrentType = (CALNENOWarrtentType)DataIn.ReadByte();
            symbol.IssuerShortCode = DataIn.ReadInt32();
            symbol.UnderlyingWPK = DataIn.ReadString(CALNENOConstant.WPKSize);
            symbol.UnderlyingSymbolNo = DataIn.ReadInt32();
            symbol.UnderlyingLastPrice = DataIn.ReadFloat();
            symbol.UnderlyingSecurityType = DataIn.ReadShort();
            symbol.LastTradingDay = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
            // EDG gets a fresh empty instance here; nothing is read from the stream for it.
            symbol.EDG = new CALNENOEdg();
            
            symbol.KnockOutValue = DataIn.ReadFloat();
            symbol.Cap = DataIn.ReadFloat();
            symbol.BonusLevel = DataIn.ReadFloat();
            symbol.SecurityLevel = DataIn.ReadFloat();
            symbol.SecurityLevelHitDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
            symbol.StopPriceAlertStatus = (CALNENOAlertStatusTypes)DataIn.ReadByte();
            symbol.StopPrice = DataIn.ReadFloat();
            symbol.TargetPriceAlertStatus = (CALNENOAlertStatusTypes)DataIn.ReadByte();
            symbol.TargetPrice = DataIn.ReadFloat();
            symbol.InsertDatum = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32Compress());
            symbol.TradingVolume = DataIn.ReadDouble();

            // First optional section, present only if the stream still holds data; if absent,
            // these fields keep their previous values.
            if (DataIn.DataAvailable())
            {
                symbol.Branch = DataIn.ReadInt32();
                symbol.Country = DataIn.ReadInt32();
                symbol.AGMDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
                symbol.Earning = DataIn.ReadFloat();
                symbol.Divident = DataIn.ReadFloat();
                symbol.CashFlow = DataIn.ReadFloat();
                symbol.QuoteFactor = DataIn.ReadInt32();
                symbol.FundSegment = DataIn.ReadInt32();
                symbol.InvestmentCompany = DataIn.ReadInt32();
                symbol.InterestSector = DataIn.ReadInt32();
                symbol.BondBranch = DataIn.ReadInt32();
                symbol.BondMatury = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
                symbol.BondInterestRate = DataIn.ReadFloat();
            }

            // One tick value is reused for every previous and market tick below, and each
            // assignment to the symbol stores a copy. lpTime and lpDate stay 0 if their sections
            // are absent.
            var quoteTick = new CALNENOQuoteTick(); // 11
            var lpTime = 0;
            int lpDate = 0;
            if (DataIn.DataAvailable())
            {
                symbol.FactorCertificateFactor = DataIn.ReadFloat();
                symbol.Quanto = DataIn.ReadBool();
                symbol.AssessmentDay = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());
                symbol.SubscriptionCurrency = DataIn.ReadStringLen(8);
                symbol.BeginTrading = TPRLPDateTimeConverter.LPTime2DateTime2(DataIn.ReadInt32());
                symbol.EndTrading = TPRLPDateTimeConverter.LPTime2DateTime2(DataIn.ReadInt32());
                symbol.Delayed = DataIn.ReadByte() == 1;
                symbol.PriceDelayInMinutes = DataIn.ReadByte();
                // Consumes two bytes that are not stored, to keep later reads aligned.
                DataIn.ReadShort();
                symbol.ContractSize = DataIn.ReadFloatSigned();
                symbol.TickValue = DataIn.ReadFloatSigned();
                symbol.TickSize = DataIn.ReadFloatSigned();
                symbol.MaxInitialCharge = DataIn.ReadFloatSigned();

                symbol.NextEarningDate = TPRLPDateTimeConverter.LPDate2DateTime(DataIn.ReadInt32());

                //17
                quoteTick.Quote = DataIn.ReadFloatSigned();
                // Negative prices are clamped to 0; the same rule is applied to every signed quote
                // read below.
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();

                // The blob read only advances the stream; its content is discarded.
                var blob = new Byte[2];
                var blobsize = 0;
                DataIn.ReadBlobData(blob, 0, ref blobsize);
            }

            // PrevBid is set even when the optional section above was absent, then holding price
            // 0, volume 0 and a time built from lpTime 0.
            quoteTick.Time = TPRLPDateTimeConverter.LPTime2DateTime(lpTime);
            symbol.PrevBid = quoteTick;

            #region // 25
            // Second optional section. It completes the PrevBid tick begun above with volume and
            // date, then reads the further previous ticks in a fixed order.
            if (DataIn.DataAvailable())
            {
                //Prev Bid
                //Prev Ask
                //Prev Off_Market
                //MTAccess
                //MTAvailable
                //Prev_MT_Ask0
                //Prev_MT_Bid0
                //Prev_Last_Trade

                quoteTick.Volume = DataIn.ReadInt32();
                lpDate = DataIn.ReadInt32();
                // The PrevBid time combines this date with the lpTime read in the previous
                // section, so that section's time stays paired with this date.
                quoteTick.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
                symbol.PrevBid = quoteTick;

                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                lpDate = DataIn.ReadInt32();
                quoteTick.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
                symbol.PrevAsk = quoteTick;

                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                lpDate = DataIn.ReadInt32();
                quoteTick.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
                symbol.PrevOff_Market = quoteTick;

                symbol.MTAccess = DataIn.ReadBool();
                symbol.MTAvailable = DataIn.ReadBool();

                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                // The MT ticks carry no date in the stream, so only the time-of-day conversion is
                // used.
                quoteTick.Time = TPRLPDateTimeConverter.LPTime2DateTime2(lpTime);
                symbol.MT_Ask0 = quoteTick;
                
                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                quoteTick.Time = TPRLPDateTimeConverter.LPTime2DateTime2(lpTime);
                symbol.MT_Bid0 = quoteTick;

                
                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                lpDate = DataIn.ReadInt32();
                quoteTick.Time = TPRLPDateTimeConverter.LPDateAndTime2DateTime(lpDate, lpTime);
                symbol.PrevLastTrade = quoteTick;

                #region // 26
                // Prev Off Market (ohne Catch 26)
                // Off Market (ohne Catch 26)

                quoteTick.Quote = DataIn.ReadFloatSigned();
                if (quoteTick.Quote < 0)
                    quoteTick.Quote = 0;
                lpTime = DataIn.ReadInt32();
                quoteTick.Volume = DataIn.ReadInt32();
                // A negative time is clamped to 0, so the off-market tick falls at the start of
                // LastActiveTickDate.
                if (lpTime < 0)
                    lpTime = 0;
                quoteTick.Time = symbol.LastActiveTickDate.AddSeconds(lpTime);
                symbol.OffMarket = quoteTick;
                #endregion
                #region // 27
                // V1_Accept
                symbol.AuctionPhase = DataIn.ReadStringLen(4);
                symbol.TradingPhase = DataIn.ReadStringLen(2);
                symbol.TradingStatus = DataIn.ReadStringLen(4);
                // Consumes a trailing blob of up to 40 bytes whose content is not kept.
                var blob = new Byte[40];
                var blobsize = 0;
                DataIn.ReadBlobData(blob, 0, ref blobsize);
                #endregion
            }
            #endregion
            // Set only after the last read, so any exception above leaves the result false.
            bResult = true;
        }
        catch (Exception)
        {
        }

        return bResult;
    }
}
