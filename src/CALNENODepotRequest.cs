/*
 * Decodes server replies for a request type whose constructor fixes its protocol version at 6 and
 * 91. Both ReadData overloads first ask DataIn whether bytes remain. If none remain they return
 * false and leave the target unchanged. Otherwise they fill one record field by field in exact
 * wire order, so reading any field out of sequence shifts every field after it.
 */
using System;
using System.Net;

namespace GarteTia
{
    internal class CALNENODepotRequest : CALNENORequest
    {
        #region fields
        private CALNENOSessionInfo _sessionInfo;
        public String LastError { get; private set; }
        #endregion

        #region Construction
        public CALNENODepotRequest(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
            : base(sessionInfo, servEndPoint)
        {
            _sessionInfo = sessionInfo;
            // Sets the base request's VersionHigh and VersionLow to 6 and 91 for instances of this
            // class.
            VersionHigh = 6;
            VersionLow = 91;
        }
        #endregion

        #region Server-Client data reading
        /// <summary>
        /// Reads one currency record: a fixed-width Dev string, a symbol number and a rate. Returns
        /// false and leaves devise untouched when DataIn has nothing left.
        /// </summary>
        private bool ReadData(ref TPRDEVISE devise)
        {
            if (DataIn.DataAvailable())
            {
                devise.Dev = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderDevisenSize);
                devise.SymbolNo = DataIn.ReadInt32();
                devise.DevKurs = DataIn.ReadFloat();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one holding record in strict wire order. Returns false without changing bestand
        /// when DataIn is empty.
        /// </summary>
        private bool ReadData(ref CALNENOBrokerBestand bestand)
        {
            if (DataIn.DataAvailable())
            {
                int zeit = 0;
                double kurs = 0.0;
                long volume = 0;
                // Scratch buffer sized to the chart data length. Its bytes are copied one by one
                // into bestand.Kurse, which must hold at least that many entries.
                byte[] chartBuffer = new byte[CALNENOConstant.CALNENOPapertraderChartDataLength];

                bestand.EntryNr = DataIn.ReadInt64();
                bestand.SymbolNo = DataIn.ReadInt32();
                bestand.WPArt = DataIn.ReadShort();
                bestand.BoerseNr = DataIn.ReadShort();
                bestand.Symbol = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderSymbolSize);
                bestand.WKN = DataIn.ReadString(CALNENOConstant.WPKSize);
                bestand.ISIN = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderISINSize);
                bestand.FullSymbol = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderFullSymbolSize);
                bestand.EDV = DataIn.ReadString(CALNENOConstant.EDVSize);
                bestand.UPC = DataIn.ReadByte();
                bestand.Name = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderNameSize);
                bestand.Waehrung = DataIn.ReadString(CALNENOConstant.WaehrungSize);
                bestand.NKServer = DataIn.ReadByte();
                bestand.AktDatum = DataIn.ReadInt32();
                
                DataIn.ReadChartData(ref chartBuffer);
                for (int i = 0; i < CALNENOConstant.CALNENOPapertraderChartDataLength; i++)
                {
                    bestand.Kurse[i] = chartBuffer[i];
                }

                // Three ticks follow in the order Bezahlt, Brief, Geld, each as time, price and
                // volume. The locals are reset before each ReadTick, so a value ReadTick leaves
                // unset becomes zero instead of carrying over from the previous tick.
                zeit = 0;
                kurs = 0.0;
                volume = 0;
                DataIn.ReadTick(ref zeit, ref kurs, ref volume);
                bestand.BezahltZeit = zeit;
                bestand.BezahltKurs = kurs;
                bestand.BezahltVolume = volume;

                zeit = 0;
                kurs = 0.0;
                volume = 0;
                DataIn.ReadTick(ref zeit, ref kurs, ref volume);
                bestand.BriefZeit = zeit;
                bestand.BriefKurs = kurs;
                bestand.BriefVolume = volume;

                zeit = 0;
                kurs = 0.0;
                volume = 0;
                DataIn.ReadTick(ref zeit, ref kurs, ref volume);
                bestand.GeldZeit = zeit;
                bestand.GeldKurs = kurs;
                bestand.GeldVolume = volume;

                bestand.Volume = DataIn.ReadInt32();
                bestand.Open = DataIn.ReadFloat();
                bestand.Low = DataIn.ReadFloat();
                bestand.High = DataIn.ReadFloat();
                bestand.Prev = DataIn.ReadFloat();
                bestand.Handel = DataIn.ReadInt32Compress();
                bestand.OpenInterest = DataIn.ReadInt32Compress();
                bestand.Marktkapitalisierung = DataIn.ReadDouble();
                bestand.Laufzeit = DataIn.ReadInt32();
                bestand.Bezugsverh1 = DataIn.ReadFloat();
                bestand.Bezugsverh2 = DataIn.ReadFloat();
                bestand.Bezugspreis = DataIn.ReadFloat();
                bestand.OSArt = DataIn.ReadByte();
                bestand.EmittentKuerzel = DataIn.ReadInt32();
                bestand.BasisWPK = DataIn.ReadString(CALNENOConstant.WPKSize);
                bestand.BasisSymbolNo = DataIn.ReadInt32();
                bestand.BasisKurs = DataIn.ReadFloat();
                bestand.BasisWPArt = DataIn.ReadShort();
                bestand.LetzterBoerslicherHandelstag = DataIn.ReadInt32();

                // Five rating floats precede EDGTopClass. The class is sent as a float, truncated
                // to short, and used as a 1-based index into them: class 3 gives
                // editionssterne[2]. A class of 0 or below stores -1 in EDGBewertung.
                float[] editionssterne = new float[5];
                for (int iType = 0; iType < 5; ++iType)
                {
                    editionssterne[iType] = DataIn.ReadFloat();
                }
                bestand.EDGTopClass = (short)DataIn.ReadFloat();
                if (bestand.EDGTopClass > 0)
                    bestand.EDGBewertung = (short)editionssterne[bestand.EDGTopClass - 1];
                else
                    bestand.EDGBewertung = -1;

                bestand.EDGBewertungsdatum = DataIn.ReadInt32Signed();
                bestand.KOLevel = DataIn.ReadFloat();
                bestand.ZFCap = DataIn.ReadFloat();
                bestand.ZFBonusLevel = DataIn.ReadFloat();
                bestand.ZFSicherheitslevel = DataIn.ReadFloat();
                bestand.ZFSicherheitslevelDatum = DataIn.ReadInt32();
                bestand.StopStatus = DataIn.ReadByte();
                bestand.Stop = DataIn.ReadFloat();
                bestand.ZielStatus = DataIn.ReadByte();
                bestand.Ziel = DataIn.ReadFloat();
                // SymbolInsertDatumServer is read only when DataIn still has bytes at this point;
                // otherwise the field keeps its earlier value.
                if (DataIn.DataAvailable())
                    bestand.SymbolInsertDatumServer = DataIn.ReadInt32Compress();

                // The position values close the record; nStueck uses the signed float reader, the
                // values after it the plain one.
                bestand.nStueck = DataIn.ReadFloatSigned();
                bestand.nEinstand = DataIn.ReadFloat();
                bestand.EinstDatum = DataIn.ReadInt32Compress();
                bestand.Zeit = DataIn.ReadInt32Compress();
                bestand.nEinstDev = DataIn.ReadFloat();
                bestand.nDevKurs = DataIn.ReadFloat();

                return true;
            }
            return false;
        }

        #endregion
    }
}
