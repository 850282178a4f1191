using System;

namespace GarteTia;

/// <summary>
///     <para>Provides a static class for date and time transform functions.</para>
/// </summary>
internal static class DateTimeHelper
{
    /// <summary>
    ///     LP constant.
    ///     Difference between DateTime(30.12.1899) and LPDate(1)
    /// </summary>
    private const long MAGIC_VALUE = 693960;

    /// <summary>
    ///     LP constant describes DateTime(30.12.1899 00:00:00)
    /// </summary>
    public static DateTime MinDate
    {
        get { return _minDate; }
    }

    /// <summary>
    ///     Converts an:LPtime to an DateTime object (Time only). lpDate is set to TODAY by this call
    /// </summary>
    /// <param name="lpTime">the time in seconds from MIDNIGHT</param>
    /// <returns>DateTime object describes the date and TIME</returns>
    public static DateTime ToDateTime(long lpTime)
    {
        var now = DateTime.Now;
        // Uses the local clock, so the result depends on the machine's time zone.
        return new DateTime(now.Year, now.Month, now.Day).AddSeconds(lpTime);
    }

    /// <summary>
    ///     Converts an:LPtime to a DateTime object (Time only)
    /// </summary>
    /// <param name="lpTime">the time in seconds from MIDNIGHT</param>
    /// <param name="date">The date (time compound or not) where time should set to.</param>
    /// <returns>DateTime object describes the DATE and TIME</returns>
    public static DateTime ToDateTime(long lpTime, DateTime date)
    {
        return new DateTime(date.Year, date.Month, date.Day).AddSeconds(lpTime);
    }

    /// <summary>
    ///     Converts LP's date and time in a DateTime object
    /// </summary>
    /// <param name="lpDate">the date represents a count of days since the LPDate-MINDATE</param>
    /// <param name="lpTime">the time represents a count f seconds since MIDNIGHT</param>
    /// <returns>DateTime object describes DATE and TIME</returns>
    public static DateTime ToDateTime(long lpDate, long lpTime)
    {
        var day = lpDate;
        // Positive values are absolute LP day counts: 693961 becomes one day after MinDate. Values
        // from 1 to 366 land before year 1, and AddDays throws ArgumentOutOfRangeException.
        if (day > 0)
            day -= MAGIC_VALUE;
        var date = MinDate.AddDays(day);
        date = date.AddSeconds(lpTime);
        return date;
    }

    /// <summary>
    ///     Converts a <see cref="DateTime" /> into LP seconds dated at midnight.
    /// </summary>
    /// <param name="time">The <see cref="DateTime" /> object to Convert form.</param>
    /// <returns>The midnigth seconds of the time.</returns>
    public static long ToSeconds(DateTime time)
    {
        // The date part and milliseconds are ignored, so the result is always in the range 0 to
        // 86399.
        return time.Hour*60*60 + time.Minute*60 + time.Second;
    }

    /// <summary>
    ///     converts a LP date into a DateTime Object
    /// </summary>
    /// <param name="lpDate">the date as LP long value</param>
    /// <returns>a dotNET DateTime object</returns>
    public static DateTime LPDateToDateTime(long lpDate)
    {
        var day = lpDate;
        if (day > 0)
            day -= MAGIC_VALUE;
        return MinDate.AddDays(day);
    }

    /// <summary>
    ///     converts a Datetime to the LP date value
    /// </summary>
    /// <param name="date">the date represented by an .net DateTime object</param>
    /// <returns>The LP Datevalue</returns>
    public static int DateTimeToLPDate(DateTime date)
    {
        var ts = date - MinDate;
        // TimeSpan.Days truncates toward zero, so the time of day is dropped. Before MinDate this
        // rounds up: 29.12.1899 12:00 is -0.5 days, giving 0, the same value as 30.12.1899.
        return (int) MAGIC_VALUE + ts.Days;
    }

    /// <summary>
    ///     converts a Datetime to the LP date value as a long value
    /// </summary>
    /// <param name="date">the date represented by an .net DateTime object</param>
    /// <returns>The LP Datevalue</returns>
    public static long? DateTimeToLPDate(DateTime? date)
    {
        // Null passes through as null. Otherwise this matches the int overload, widened to long.
        return date == null ? (long?) null : MAGIC_VALUE + (date.Value - MinDate).Days;
    }

    /// <summary>
    /// This is the same base date DateTime.FromOADate uses for day 0.
    /// </summary>
    private static readonly DateTime _minDate = new DateTime(1899, 12, 30);
}
