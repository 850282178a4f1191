namespace GarteTia;

/// <summary>
///     Provides some kind of basic info about the quote updates and feed
/// </summary>
public struct CALNENOSymbolPriceUpdate
{
    /// <summary>
    ///     symbol server id
    /// </summary>
    public int SymbolNo;

    public CALNENOQuoteTick Trade;

    public CALNENOQuoteTick Ask;

    public CALNENOQuoteTick Bid;

    public double DayOpen;

    public double DayHigh;

    public double DayLow;

    /// <summary>
    /// Unlike the signed Volume of each CALNENOQuoteTick, DayVolume is unsigned. Moving values
    /// between them needs a sign and range check.
    /// </summary>
    public ulong DayVolume;

    public int Trades;

    public int OpenInterest;

    public CALNENOLastTradeUpdateTypes LastTradeUpdateType;
}
