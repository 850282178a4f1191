namespace GarteTia;

/// <summary>
///     Defines the units of a <see cref="Timespan" />.
/// </summary>
public enum TimespanTypes
{
    Latest = 0,
    Days = 1,
    Months = 2,
    Years = 3,
    All = 4
}

/// <summary>
///     Defines a time span.
/// </summary>
public class Timespan
{
    /// <summary>
    ///     Constructor
    /// </summary>
    public Timespan()
    {
        // The parameterless form means one day.
        TimespanType = TimespanTypes.Days;
        Value = 1;
    }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="timespanType">The <see cref="TimespanTypes" /> of this instance.</param>
    /// <param name="value">The value of the timespan in the type unit.</param>
    public Timespan(TimespanTypes timespanType, int value)
    {
        TimespanType = timespanType;
        // Value is not checked, so zero or negative counts are stored as given.
        Value = value;
    }

    /// <summary>
    ///     The type unit of the timespan.
    /// </summary>
    public TimespanTypes TimespanType { get; set; }

    /// <summary>
    ///     The value of the timespan in the type unit.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    ///     Returns the instance of this class as string.
    /// </summary>
    /// <returns>The string that represents this instance.</returns>
    public override string ToString()
    {
        // For example, new Timespan(TimespanTypes.Months, 3) prints "3 Months". Latest and All
        // still print their Value.
        return string.Format("{0} {1}", Value, TimespanType);
    }
}
