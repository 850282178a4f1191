/*
 * Decodes one broker-list record from the request's incoming data stream into a CALNENOBrokerlist.
 * Fields are read in a fixed order that must match the sender's byte layout. An instrument block
 * with symbol, quote, chart and stop/target data is present only when the leading symbol number is
 * positive. The order block after it is read whenever data is available.
 */
using System;
using System.Net;

namespace GarteTia {
	internal class CALNENOBrokerRequest : CALNENORequest {
        public string LastError { get; private set; }


		/// <summary>
		/// Holds the same session object that is handed to the base constructor.
		/// </summary>
		CALNENOSessionInfo _sessionInfo;
		public CALNENOBrokerRequest(CALNENOSessionInfo sessionInfo, System.Net.IPEndPoint servEndPoint)
			: base (sessionInfo, servEndPoint) {
			_sessionInfo = sessionInfo;
		}

		/// <summary>
		/// Returns false and leaves brokerLst untouched when no data is waiting; otherwise it
		/// consumes one full record and returns true. When SymbolNo is zero or negative, the
		/// instrument-block fields keep whatever values brokerLst already had.
		/// </summary>
		private bool ReadData(ref CALNENOBrokerlist brokerLst) {
			if (DataIn.DataAvailable()) {
				Int32 zeit = 0;
				double kurs = 0;
				Int64 volume = 0;
				// Scratch buffer for the chart bytes; brokerLst.Kurse needs at least this many
				// slots or the copy loop below throws.
				Byte[] chartdata = new Byte[CALNENOConstant.CALNENOPapertraderChartDataLength];

				brokerLst.SymbolNo = DataIn.ReadInt32();
				if (brokerLst.SymbolNo > 0) {
					brokerLst.WPArt = DataIn.ReadShort();
					brokerLst.BoerseNr = DataIn.ReadShort();
					brokerLst.Symbol = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderSymbolSize);
					brokerLst.WKN = DataIn.ReadString(CALNENOConstant.WPKSize);
					brokerLst.ISIN = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderISINSize);
					brokerLst.FullSymbol = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderFullSymbolSize);
					brokerLst.EDV = DataIn.ReadString(CALNENOConstant.EDVSize);
					brokerLst.UPC = DataIn.ReadByte();
					brokerLst.Name = DataIn.ReadString(CALNENOConstant.CALNENOPapertraderNameSize);
					brokerLst.Waehrung = DataIn.ReadString(CALNENOConstant.WaehrungSize);
					brokerLst.NKServer = DataIn.ReadByte();

					// Chart data arrives as raw bytes and is copied one by one into Kurse, so each
					// entry holds a single byte value.
					DataIn.ReadChartData(ref chartdata);
					for (int i = 0; i < CALNENOConstant.CALNENOPapertraderChartDataLength; i++) {
						brokerLst.Kurse[i] = chartdata[i];
					}

					// The three ReadTick calls fill the Bezahlt, Brief and Geld fields in that
					// wire order; the locals are zeroed before each call so one tick never starts
					// from the previous tick's values.
					zeit = 0;
					kurs = 0;
					volume = 0;
					DataIn.ReadTick(ref zeit, ref kurs, ref volume);
					brokerLst.BezahltZeit = zeit;
					brokerLst.BezahltKurs = kurs;
					brokerLst.BezahltVolume = volume;

					zeit = 0;
					kurs = 0;
					volume = 0;
					DataIn.ReadTick(ref zeit, ref kurs, ref volume);
					brokerLst.BriefZeit = zeit;
					brokerLst.BriefKurs = kurs;
					brokerLst.BriefVolume = volume;

					zeit = 0;
					kurs = 0;
					volume = 0;
					DataIn.ReadTick(ref zeit, ref kurs, ref volume);
					brokerLst.GeldZeit = zeit;
					brokerLst.GeldKurs = kurs;
					brokerLst.GeldVolume = volume;

					brokerLst.Volume = DataIn.ReadInt32();
					brokerLst.Open = DataIn.ReadFloat();
					brokerLst.Low = DataIn.ReadFloat();
					brokerLst.High = DataIn.ReadFloat();
					brokerLst.Prev = DataIn.ReadFloat();

					// Compressed and plain integer reads consume different byte patterns, so each
					// call must match the encoding the sender used for that field.
					brokerLst.Handel = DataIn.ReadInt32Compress();
					brokerLst.OpenInterest = DataIn.ReadInt32Compress();
					brokerLst.Marktkapitalisierung = DataIn.ReadDouble();
					brokerLst.EntryNr = DataIn.ReadInt32Compress();

					brokerLst.StopStatus = DataIn.ReadByte();
					brokerLst.Stop = DataIn.ReadFloat();
					brokerLst.ZielStatus = DataIn.ReadByte();
					brokerLst.Ziel = DataIn.ReadFloat();
				}
				// Order fields are read whether or not an instrument block was present, so a
				// record with SymbolNo 0 still carries a full order section.
				brokerLst.OrderID = DataIn.ReadInt32();
				brokerLst.dummy1 = DataIn.ReadInt32();
				brokerLst.dummy2 = DataIn.ReadInt32();
				brokerLst.dummy3 = DataIn.ReadInt32();
				brokerLst.OrderSide = DataIn.ReadInt32();
				brokerLst.StueckExecuted = DataIn.ReadDouble();
				brokerLst.KursExecuted = DataIn.ReadDouble();
				brokerLst.StueckNominal = DataIn.ReadDouble();
				brokerLst.OrderType = DataIn.ReadInt32();
				brokerLst.OrderExpireType = DataIn.ReadInt32();
				brokerLst.LimitID = DataIn.ReadInt32();
				brokerLst.LimitKurs = DataIn.ReadDouble();
				brokerLst.StopKurs = DataIn.ReadDouble();
				brokerLst.CreationDate = DataIn.ReadInt32();
				brokerLst.ExecutionDate = DataIn.ReadInt32();
				brokerLst.ExpireDate = DataIn.ReadInt32();
				brokerLst.CancellationDate = DataIn.ReadInt32();
				brokerLst.Status = DataIn.ReadInt32();
				brokerLst.CreationTime = DataIn.ReadInt32();
				brokerLst.ExecutionTime = DataIn.ReadInt32();
				brokerLst.ExpireTime = DataIn.ReadInt32();
				brokerLst.CancellationTime = DataIn.ReadInt32();
				return true;
			}
			return false;
		}
	}
}
