using System;
using System.Collections.Generic;

namespace GarteTia;

/// <summary>
///     Provides an extentions class to the <see cref="Timespan" /> object.
/// </summary>
public static class TimespanExtensions
{
    /// <summary>
    ///     Calculates an array with the last date (<see cref="TimespanTypes.Latest" />) or the last dates in specified
    ///     timespan.
    /// </summary>
    /// <param name="timespan">The timspan that determines the last dates.</param>
    /// <returns>An array of last dates in the last period that spans the timespan (excluding weekend days).</returns>
    public static DateTime[] ToDates(this Timespan timespan)
    {
        // All and Latest both give the single latest market day.
        var dayCount = 1;
        var baseDate = DateTime.Today;
        // MinValue leaves only dayCount as the bound for Days, All and Latest. Months and Years
        // also stop at firstDate.
        var firstDate = DateTime.MinValue;
        switch (timespan.TimespanType)
        {
            case TimespanTypes.All:
                dayCount = 1;
                break;
            case TimespanTypes.Days:
                dayCount = timespan.Value;
                break;
            case TimespanTypes.Months:
                firstDate = baseDate.AddMonths(-timespan.Value);
                // Counts calendar days, so for Months and Years the loop usually ends at
                // firstDate. One month gives about 30 here but only the market days in it.
                dayCount = (int) baseDate.Subtract(firstDate).TotalDays;
                break;
            case TimespanTypes.Years:
                firstDate = baseDate.AddYears(-timespan.Value);
                dayCount = (int) baseDate.Subtract(firstDate).TotalDays;
                break;
            case TimespanTypes.Latest:
                dayCount = 1;
                break;
        }

        var days = new List<DateTime>();
        var c = 0;
        // A Value of 0 or less gives an empty array.
        while (c < dayCount && baseDate > firstDate)
        {
            // Today is included only when it is a market day.
            if (baseDate.IsStockMarketDay())
            {
                days.Add(baseDate);
                c++;
            }

            baseDate = baseDate.PrecedingStockMarketDay();
        }

        return days.ToArray();
    }
}
