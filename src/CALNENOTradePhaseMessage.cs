using System;

namespace GarteTia
{
    public class CALNENOTradePhaseMessage : CALNENOPushFeedMessage
    {
        /// <summary>
        /// Values start at 1; 0 is not a named member of this byte enum.
        /// </summary>
        public enum CALNENOTradePhaseType : byte
        {
            TradePhase = 1,
            AuctionPhase = 2,
            TradeStatus = 3
        }

        /// <summary>
        /// Indicates PhaseType 
        /// </summary>
        public CALNENOTradePhaseType PhaseType { get; internal set; }

        /// <summary>
        /// SymbolNo of the Symbol
        /// </summary>
        public int SymbolNo { get; internal set; }

        /// <summary>
        /// String representation of Tradepahse
        /// </summary>
        public String Phase { get; internal set; }

        public CALNENOTradePhaseMessage()
        {
            // Set here so that consumers dispatching on MessageType identify this as a trade phase
            // message without a type check.
            MessageType = CALNENOPushFeedMessageTypes.TradePhase;
        }
    }
}
