/*
 * Groups a symbol's last trade with its ask and bid tick lists; setters are internal.
 */
namespace GarteTia
{
    public class CALNENOMarketDepth
    {

        public int SymbolNo { get; internal set; }

        public CALNENOQuoteTick LastTrade { get; internal set; }

        public CALNENOQuoteTickList Ask { get; internal set; }

        public CALNENOQuoteTickList Bid { get; internal set; }



    }
}
