using System;
using System.Collections.Generic;

namespace GarteTia
{
    public class CALNENOOptionsMatrix
    {
        
        // List Contains the Symbol IDs of the different Basis Entries
        public CALNENOSymbolList BasisEntries;
        //First Basis Entry is for the actual Tab, System.DateTime for Tabs
        public List<CALNENOOptionsMatrixEntry> Matrix;
    }

    /// <summary>
    /// One tab of the options matrix. OptionsMatrixElements is not created here and stays null
    /// until it is assigned.
    /// </summary>
    public class CALNENOOptionsMatrixEntry 
    {
        public string WPKBAS;
        public string WPKVWD;
        public string SYM;
        public string SYM_EX;
        public string TabLBL;
        public Int64 Exchange;
        public bool Used;
        public bool Weekly;
        public CALNENOOptionsMatrixElementList OptionsMatrixElements;
    }

    public class CALNENOOptionsMatrixElementList : List<CALNENOOptionsMatrixElement>
    {
    }

    public class CALNENOOptionsMatrixElement
    {
        /// <summary>
        /// Strikepreis der Option
        /// </summary>
        public float StrikePrice;

        /// <summary>
        /// Verfallsdatum der Option
        /// </summary>
        public DateTime TerminationDate;

        /// <summary>
        /// Nummer der Option (1-3)
        /// </summary>
        public int OptionsSequenceNo;

        /// <summary>
        /// Callsymbol, wo dieser Strike vorhaben ist
        /// </summary>
        public CALNENOSymbol CallOption;

        /// <summary>
        /// Putsymbol, wo dieser Strike vorhaben ist
        /// </summary>
        public CALNENOSymbol PutOption;

        /// <summary>
        /// Compares OptionMatrixElements
        /// </summary>
        /// <param name="om">OptionMatrixElement to compare with</param>
        /// <returns> 0 if it's same as om, -1 if om is higher, 1 if om is lower</returns>
        public int Compare(CALNENOOptionsMatrixElement om)
        {
            // Orders by TerminationDate first, then StrikePrice, then OptionsSequenceNo. The
            // result is 0 only when all three are equal. Example: same date, strikes 100 and 105
            // gives -1. om must not be null.
            int ret = 0;
            if (this.TerminationDate < om.TerminationDate)
                ret = -1;
            else if (this.TerminationDate > om.TerminationDate)
                ret = 1;
            else
            {
                // The float comparison treats a NaN strike as neither lower nor higher, so the
                // sequence number decides.
                if (this.StrikePrice < om.StrikePrice)
                    ret = -1;
                else if (this.StrikePrice > om.StrikePrice)
                    ret = 1;
                else
                {
                    if (this.OptionsSequenceNo < om.OptionsSequenceNo)
                        ret = -1;
                    else if (this.OptionsSequenceNo > om.OptionsSequenceNo)
                        ret = 1;
                }
            }

            return ret;
        }
        
    }
}
