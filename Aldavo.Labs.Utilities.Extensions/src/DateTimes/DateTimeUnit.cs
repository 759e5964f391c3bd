namespace Aldavo.Labs.Utilities.Extensions.DateTimes;

/// <summary>
/// Units of time, from the smallest to the largest.
/// </summary>
public enum DateTimeUnit
{
    Millisecond,
    Second,
    Minute,
    Hour,
    Day,
    Week,
    Month,
    Year,
    Decade,
    Century
}
