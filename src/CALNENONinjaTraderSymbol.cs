/*
 * Defines a record of instrument-related fields and a list type that holds such records. Every
 * setter is internal, so only code in the same assembly can fill in the values. A new record
 * starts from the defaults that init sets.
 */
using System;
using System.Collections.Generic;


namespace GarteTia
{
    
    /// <summary>
    /// Adds no members to List, so it behaves exactly like a list of symbol records.
    /// </summary>
    public class CALNENONinjaTraderSymbolListe : List<CALNENONinjaTraderSymbol>
    {
        public CALNENONinjaTraderSymbolListe()
        {

        }

    }

    public class CALNENONinjaTraderSymbol
    {
        public int SymbolNo
        {
            get;
            internal set;
        }
        public int InstrumentType
        {
            get;
            internal set;
        }
        public int Exchange
        {
            get;
            internal set;
        }
        public string Name
        {
            get;
            internal set;
        }
        public string NameLP
        {
            get;
            internal set;
        }
        public string Symbol
        {
            get;
            internal set;
        }
        public string Instrument
        {
            get;
            internal set;
        }
        public string MasterInstrument
        {
            get;
            internal set;
        }
        /// <summary>
        /// init never resets this, so a new record holds DateTime.MinValue and a reused record
        /// keeps its earlier value.
        /// </summary>
        public DateTime InsertDate
        {
            get;
            internal set;
        }
        public int AngelegtVon
        {
            get;
            internal set;
        }

        public int Waehrung
        {
            get;
            internal set;
        }
        public int NK
        {
            get;
            internal set;
        }
        public CALNENONinjaTraderSymbol()
        {
            init();
        }

        /// <summary>
        /// Callers outside the assembly can use it to return a record to empty strings and zeros,
        /// with strings set to "" rather than null.
        /// </summary>
        public void init()
        {
            SymbolNo = 0;
            InstrumentType = 0;
            Exchange = 0;
            Name = "";
            NameLP = "";
            Symbol = "";
            Instrument = "";
            MasterInstrument = "";
            AngelegtVon = 0;
            Waehrung = 0;
            NK = 0;
        }
    }
}
