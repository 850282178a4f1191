using System;

namespace GarteTia;

/// <summary>
///     The exentions class for all CALNENO time conversion
/// </summary>
public static class DateTimeExtensions
{
    // seconds as LP time
    /// <summary>
    ///     Converts a <c>long</c> seconds since midnight into a midnight <see cref="T:System.DateTime" />
    /// </summary>
    /// <param name="lpTime">The seconds since midnight</param>
    /// <returns>the <c>System.DateTime</c> object</returns>
    public static DateTime ToTime(this long lpTime)
    {
        // The date part is today's local date, taken at the moment of the call. Two calls
        // straddling midnight give different dates for the same seconds value.
        return DateTimeHelper.ToDateTime(lpTime);
    }

    /// <summary>
    ///     Converts a <c>lpTime</c> seconds to a <c>DateTime</c> with the date from <c>date</c>'s date part.
    /// </summary>
    /// <param name="lpTime">The seconds since midnight.</param>
    /// <param name="date">The date where time should set to.</param>
    /// <returns>a date and time combined</returns>
    public static DateTime ToDateTime(this long lpTime, DateTime date)
    {
        // Any time part of date is discarded before lpTime is added.
        return DateTimeHelper.ToDateTime(lpTime, date);
    }

    /// <summary>
    ///     Converts LP's legacy date and time in a DateTime object
    /// </summary>
    /// <param name="lpDate">the date represents a count of days since the LPDate-MINDATE</param>
    /// <param name="lpTime">the time represents a count f seconds since MIDNIGHT</param>
    /// <returns>DateTime object describes DATE and TIME</returns>
    public static DateTime ToDateTime(this long lpDate, long lpTime)
    {
        // Only positive lpDate values are shifted by the LP offset. Zero and negative values count
        // days directly from 30.12.1899.
        return DateTimeHelper.ToDateTime(lpDate, lpTime);
    }

    /// <summary>
    ///     Extension method to convert a <c>DateTime</c> into LP seconds calculated as from midnight
    /// </summary>
    /// <param name="time">The date time object</param>
    /// <returns>a long value describing seconds as from midnight</returns>
    public static long ToSeconds(this DateTime time)
    {
        // Milliseconds and the date part are dropped. For example, 09:30:15 becomes 9*3600 + 30*60
        // + 15 = 34215.
        return DateTimeHelper.ToSeconds(time);
    }

    /// <summary>
    ///     converts a LP date into a <c>DateTime</c> without time information
    /// </summary>
    /// <param name="lpDate">The LP date as long value</param>
    /// <returns>a dotNET DateTime object with time part set to zero</returns>
    public static DateTime ToDate(this long lpDate)
    {
        return DateTimeHelper.LPDateToDateTime(lpDate);
    }

    /// <summary>
    ///     converts a <c>DateTime</c> to the LP date value
    /// </summary>
    /// <param name="date">this <c>DateTime</c> object</param>
    /// <returns>a LP compatible date value</returns>
    public static int ToLPDate(this DateTime date)
    {
        return DateTimeHelper.DateTimeToLPDate(date);
    }

    /// <summary>
    ///     converts a <c>DateTime</c> to the LP date value
    /// </summary>
    /// <param name="date">this <c>DateTime</c> object</param>
    /// <returns>a LP compatible date value with a long type or <c>null</c></returns>
    public static long? ToLPDate(this DateTime? date)
    {
        return DateTimeHelper.DateTimeToLPDate(date);
    }

    /// <summary>
    ///     Converts the <see cref="DateTime" /> to absolute day count.
    /// </summary>
    /// <param name="date">The <see cref="DateTime" />.</param>
    /// <returns>the absolute day count.</returns>
    public static long ToDayCount(this DateTime date)
    {
        // Identical to ToLPDate. For example, 31.12.1899 gives 693961, one day past the offset
        // 693960.
        return ToLPDate(date);
    }

    /// <summary>
    ///     Checks that <c>this</c> is a valid stock market date.
    /// </summary>
    /// <param name="testDate">The <c>DateTime</c> object to test.</param>
    /// <returns>a <c>bool</c> giving the result of the check.</returns>
    public static bool IsStockMarketDay(this DateTime testDate)
    {
        // Ticks == 0 is default(DateTime), which is rejected. Otherwise only the weekday is
        // checked; holidays are not considered.
        if (testDate.Ticks == 0)
            return false;

        return testDate.DayOfWeek >= DayOfWeek.Monday && testDate.DayOfWeek <= DayOfWeek.Friday;
    }

    /// <summary>
    ///     Gets the preceding date from <c>this date</c>.
    /// </summary>
    /// <param name="date">This date.</param>
    /// <returns>a <c>DateTime</c> with the preceding date related to <c>this date</c>.</returns>
    public static DateTime PrecedingStockMarketDay(this DateTime date)
    {
        // This skips weekends only. Monday goes back to Friday (-3) and Sunday to Friday (-2),
        // while Saturday falls to the default and also lands on Friday (-1).
        switch (date.DayOfWeek)
        {
            //7 Sonntag
            //1 Montag
            //6 Samstag
            case DayOfWeek.Sunday:
                return date.AddDays(-2);
            case DayOfWeek.Monday:
                return date.AddDays(-3);

            default:
                return date.AddDays(-1);
        }
    }

    /// <summary>
    ///     Gets the next date from <c>this</c> date
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>a <c>DateTime</c> representing the next date in the array.</returns>
    public static DateTime NextStockMarketDay(this DateTime date)
    {
        // Friday goes forward to Monday (+3), Saturday to Monday (+2), and Sunday reaches Monday
        // by the default (+1). Holidays are not considered.
        switch (date.DayOfWeek)
        {
            //7 Sonntag
            //1 Montag
            //6 Samstag
            case DayOfWeek.Friday:
                return date.AddDays(3);
            case DayOfWeek.Saturday:
                return date.AddDays(2);

            default:
                return date.AddDays(1);
        }
    }

    /// <summary>
    ///     Gets the calender quater for the given date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>the calender quater of the given date. First quater: 1, second quater: 2, third quater: 3, fourth quater: 4.</returns>
    public static int Quater(this DateTime date)
    {
        // Integer division groups the months in threes. For example, August gives (8 - 1) / 3 + 1
        // = 3.
        return (date.Month - 1)/3 + 1;
    }
}
