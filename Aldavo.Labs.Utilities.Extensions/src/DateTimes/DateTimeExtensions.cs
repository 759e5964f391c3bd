namespace Aldavo.Labs.Utilities.Extensions.DateTimes;

using System;
using System.Collections.Generic;
using System.Linq;

public static class DateTimeExtensions
{
    /// <summary>
    /// This is the Unix epoch in UTC, the zero point for all conversions below.
    /// </summary>
    internal static readonly DateTime EpochStart = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static Tuple<DateTime, DateTime> GetDayBoundaries(this DateTime dateTime) => new(
        dateTime.StartOfDay(),
        dateTime.EndOfDay()
    );

    /// <summary>
    /// ToUniversalTime treats both Local and Unspecified kinds as local time. For example,
    /// 1970-01-01T00:00:01Z gives 1000.
    /// </summary>
    public static long ToMillisecondsUnixTime(this DateTime dateTime) => (long) (dateTime.ToUniversalTime() - EpochStart).TotalMilliseconds;

    /// <summary>
    /// Integer division truncates toward zero, so before the epoch -1500 ms gives -1, not -2.
    /// </summary>
    public static long ToUnixTime(this DateTime dateTime) => dateTime.ToMillisecondsUnixTime() / 1000;

    /// <summary>
    /// The result always has Kind Utc.
    /// </summary>
    public static DateTime AsMillisecondsUnixTime(this long timestamp) => EpochStart.Add(TimeSpan.FromMilliseconds(timestamp));

    public static DateTime AsUnixTime(this long timestamp) => (timestamp * 1000).AsMillisecondsUnixTime();

    public static (int Value, DateTimeUnit Unit) AsLargestDateTimeUnit(
        this int value,
        DateTimeUnit? maxUnit = null,
        DateTimeUnit startingUnit = DateTimeUnit.Millisecond
    )
    {
        (double convertedValue, DateTimeUnit unit) = ((double) value).AsLargestDateTimeUnit(maxUnit, startingUnit);
        // The cast drops the fraction; for example 5400000 ms gives 1.5 hours, reported as 1 hour.
        return ((int) convertedValue, unit);
    }

    public static (double Value, DateTimeUnit Unit) AsLargestDateTimeUnit(
        this double value,
        DateTimeUnit? maxUnit = null,
        DateTimeUnit startingUnit = DateTimeUnit.Millisecond
    )
    {
        // Every input is first normalised to milliseconds. Month and larger units are rejected
        // because they have no fixed length.
        double milliseconds = startingUnit switch
        {
            DateTimeUnit.Millisecond => value,
            DateTimeUnit.Second => TimeSpan.FromSeconds(value).TotalMilliseconds,
            DateTimeUnit.Minute => TimeSpan.FromMinutes(value).TotalMilliseconds,
            DateTimeUnit.Hour => TimeSpan.FromHours(value).TotalMilliseconds,
            DateTimeUnit.Day => TimeSpan.FromDays(value).TotalMilliseconds,
            DateTimeUnit.Week => TimeSpan.FromDays(value * 7).TotalMilliseconds,
            _ => throw new ArgumentOutOfRangeException(nameof(startingUnit), startingUnit,
                "Starting Unit could be only below Week, because starting from Month there are not valid fixed unit length")
        };

        // Each step stops when the next unit would fall below 1 or maxUnit is reached. For
        // example, 5400000 ms gives 90 minutes, then 1.5 hours.
        if (milliseconds < 1000 || maxUnit == DateTimeUnit.Millisecond)
            return (milliseconds, DateTimeUnit.Millisecond);

        double seconds = milliseconds / 1000;
        if (seconds < 60 || maxUnit == DateTimeUnit.Second)
            return (seconds, DateTimeUnit.Second);

        double minutes = seconds / 60;
        if (minutes < 60 || maxUnit == DateTimeUnit.Minute)
            return (minutes, DateTimeUnit.Minute);

        double hours = minutes / 60;
        if (hours < 24 || maxUnit == DateTimeUnit.Hour)
            return (hours, DateTimeUnit.Hour);

        double days = hours / 24;
        if (days < 7 || maxUnit == DateTimeUnit.Day)
            return (days, DateTimeUnit.Day);

        double weeks = days / 7;
        // A year here is 52 weeks, which is 364 days.
        if (weeks < 52 || maxUnit == DateTimeUnit.Week)
            return (weeks, DateTimeUnit.Week);
        return (weeks / 52, DateTimeUnit.Year);
    }

    /// <summary>
    /// Prepares a list of date times between two datetime objects.
    /// <br />
    /// Reference: https://stackoverflow.com/questions/11337658
    /// </summary>
    /// <param name="startDate">First date</param>
    /// <param name="endDate">Last date</param>
    /// <returns>List of dates between those dates</returns>
    public static IEnumerable<DateTime> DatesTo(this DateTime startDate, DateTime endDate) => startDate.Date.TimeSlotsTo(endDate, TimeSpan.FromDays(1))
        .Select(interval => interval.Item1.Date)
        .ToHashSet();

    /// <summary>
    /// Create a list of time interval given a start and an end date.
    /// The <paramref name="length"/> parameter define the duration of each interval.
    /// </summary>
    /// <param name="startDate">Interval start date</param>
    /// <param name="endDate">Interval end date</param>
    /// <param name="length">Interval length</param>
    /// <param name="lowerLimit">Eventually lower limit for the repetition</param>
    /// <param name="higherLimit">Eventually higher limit for the repetition</param>
    /// <returns>A <see cref="List{T}"/> where <see cref="T"/> is a tuple of two <see cref="DateTime"/> properties which represent interval dates</returns>
    /// <exception cref="Exception">The length must be at least 00:00:00 to avoid loop exception</exception>
    /// <remarks>
    /// If the last interval cannot fully contained into the range,the date will be inclosed inside the end date.<br />
    /// <br />
    /// Example:<br />
    /// 'n' is a natural number<br />
    /// 'd' is the visite duration.<br />
    /// 'h' is an hour unit.<br />
    /// <br />
    /// Start Date = 2021-05-26T08:30:00.000Z (2021-05-26T10:30:00+02:00)<br />
    ///  End  Date = 2021-05-26T12:00:00.000Z (2021-05-26T14:00:00+02:00)
    /// <br />
    /// Range: {[ 0 , 1 ); [ 1 , 2 ); [ 2 , 3 ); ( 3 , 3+n ] }'h'
    /// <br />
    /// with: {[1 , 3+n ]}'d' ∪ {[3/2 , 3]}'h'
    /// </remarks>
    public static IEnumerable<(DateTime, DateTime)> TimeSlotsTo(
        this DateTime startDate,
        DateTime endDate,
        TimeSpan length,
        DateTime? lowerLimit = null,
        DateTime? higherLimit = null
    )
    {
        // Set default time interval
        lowerLimit ??= DateTime.MinValue;
        // Null limits become unbounded, so only startDate and endDate restrict the slots.
        higherLimit ??= DateTime.MaxValue;

        // Init the response list
        List<(DateTime, DateTime)> dateIntervalList = new();

        // If the start date is greater-equal then the dates list is an empty array
        if (startDate >= endDate)
            return dateIntervalList;

        // Check interval length not smaller then zero - this can cause an infinite loop
        if (length <= TimeSpan.Zero)
            throw new Exception($"Only valid {nameof(TimeSpan)} higher then 00:00:00 are accepted");

        // Generate intervals
        DateTime currentDate = startDate;
        // Slots are laid from startDate in steps of length, and the last one is cut at endDate.
        // For example, 08:30 to 12:00 with 1h gives 08:30–09:30, 09:30–10:30, 10:30–11:30 and
        // 11:30–12:00.
        while (currentDate < endDate)
        {
            // Evaluate the current interval
            DateTime intervalStartDate = currentDate;
            // The cursor advances by the full length whatever clipping follows, so slots stay
            // aligned to startDate.
            currentDate = currentDate.Add(length);
            DateTime intervalEndDate = intervalStartDate.Add(length);

            // Check if the current is outside the low range
            if (intervalEndDate <= lowerLimit)
                continue;

            // Check if the current interval is outside the restricted high range
            if (intervalStartDate >= higherLimit)
                continue;

            // Eventually crops the interval and prevent the current interval to avoid ranges outside the end date
            if (intervalEndDate > endDate)
                intervalEndDate = endDate;

            // A slot crossing higherLimit is cut at that limit instead of being dropped.
            if (intervalEndDate > higherLimit)
                // If this is the last high interval, use higher value as end date
                intervalEndDate = higherLimit.Value;

            // Check for lower interval limit
            if (intervalStartDate < startDate)
                intervalStartDate = startDate;

            // A slot crossing lowerLimit starts at that limit instead of being dropped.
            if (intervalStartDate < lowerLimit)
                // If this is the last low interval, use lower value as start date
                intervalStartDate = lowerLimit.Value;

            // Add the current interval to the result
            dateIntervalList.Add((intervalStartDate, intervalEndDate));
        }

        // The list is built eagerly, so later changes to the arguments do not affect it.
        return dateIntervalList;
    }

    /// <summary>
    /// Get the <a href="https://en.wikipedia.org/wiki/Easter">Easter sunday</a> day for provided year<br />
    /// The algorithm is valid from year <b>1582</b> to <b>4300 included</b>. outside this range no value will be returned.<br />
    /// <br />
    /// This function use the the <a href="https://en.wikipedia.org/wiki/Butcher%27s_algorithm">Butcher’s Algorithm</a> for dates evaluation.
    /// </summary>
    /// <param name="year">Year</param>
    /// <returns>the <a href="https://en.wikipedia.org/wiki/Easter">Easter sunday</a> date for provided year</returns>
    public static DateTime GetEasterSunday(int year)
    {
        // Evaluate easter sunday algorithm (Butcher’s Algorithm)
        int a = year % 19;
        // b is the century part of the year, used in the calendar corrections.
        int b = year / 100;
        int k = (b - b / 4 - (8 * b + 13) / 25 + 19 * a + 15) % 30;
        // This correction changes k only when k is 28 or 29.
        int m = k - k / 28 * (1 - k / 28 * (29 / (k + 1)) * ((21 - a) / 11));
        // c counts days from the start of March; for example a value of 35 means April 4.
        int c = (m - (year + year / 4 + m + 2 - b + b / 4) % 7) + 28;

        // Create the day of the month as a marker
        int monthOfTheYear = 3;
        // Values above 31 move into April.
        if (c > 31)
        {
            monthOfTheYear++;
            c -= 31;
        }

        // Return the Easter sunday date
        return new(year, monthOfTheYear, c);
    }

    /// <summary>
    /// This is a convenience overload for a single year. The list has duplicates whenever Easter
    /// Monday coincides with a fixed date.
    /// </summary>
    public static IEnumerable<DateTime> GetHolidays(int year, string? countryCode = null) => GetHolidays(new[] { year }, countryCode);

    public static IEnumerable<DateTime> GetHolidays(IEnumerable<int> years, string? countryCode = null)
    {
        // Init values
        List<DateTime> result = new();

        // Iterate collected years
        foreach (int year in years)
        {
            // Compute values
            result.AddRange(new DateTime[]
            {
                new DateTime(year, 1, 1),   // Capodanno
                new DateTime(year, 1, 6),   // Epifania
                new DateTime(year, 4, 25),  // Festa della liberazione
                new DateTime(year, 5, 1),   // Festa del lavoro
                new DateTime(year, 6, 2),   // Festa della repubblica
                new DateTime(year, 8, 15),  // Ferragosto
                new DateTime(year, 11, 1),  // Tutti i santi
                new DateTime(year, 12, 8),  // Immacolata
                new DateTime(year, 12, 25), // Natale
                new DateTime(year, 12, 26)  // Santo stefano
            });

            // Evaluate easter
            DateTime easterSunday = GetEasterSunday(year);
            // Easter Monday is added as well. All dates have no time part, so callers should
            // compare with .Date.
            result.Add(easterSunday);
            result.Add(easterSunday.AddDays(1));
        }

        // Return the result as an iterator
        return result;
    }

    /// <summary>
    /// The result is midnight of the same day, keeping Kind.
    /// </summary>
    public static DateTime StartOfDay(this DateTime dateTime) => dateTime.StartOf(DateTimeUnit.Day);

    public static DateTime EndOfDay(this DateTime dateTime) => dateTime.EndOf(DateTimeUnit.Day);

    public static DateTime Add(this DateTime dateTime, double value, DateTimeUnit unit) => unit switch
    {
        DateTimeUnit.Millisecond => dateTime.AddMilliseconds(value),
        DateTimeUnit.Second => dateTime.AddSeconds(value),
        DateTimeUnit.Minute => dateTime.AddMinutes(value),
        DateTimeUnit.Hour => dateTime.AddHours(value),
        DateTimeUnit.Day => dateTime.AddDays(value),
        DateTimeUnit.Week => dateTime.AddDays(value * 7),
        DateTimeUnit.Month => dateTime.AddMonths((int) value),
        DateTimeUnit.Year => dateTime.AddYears((int) value),
        DateTimeUnit.Decade => dateTime.AddYears((int) value * 10),
        DateTimeUnit.Century => dateTime.AddYears((int) value * 100),
        _ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null)
    };

    /// <summary>
    /// For Week, (7 + diff) % 7 keeps the step back within 0 to 6; for example a Wednesday with a
    /// Sunday start goes back 3 days. Month and larger cases build new values with Kind
    /// Unspecified.
    /// </summary>
    public static DateTime StartOf(this DateTime dateTime, DateTimeUnit unit, DayOfWeek startOfWeek = DayOfWeek.Sunday) => unit switch
    {
        DateTimeUnit.Millisecond => dateTime,
        DateTimeUnit.Second => dateTime.Date.AddHours(dateTime.Hour).AddMinutes(dateTime.Minute).AddSeconds(dateTime.Second),
        DateTimeUnit.Minute => dateTime.Date.AddHours(dateTime.Hour).AddMinutes(dateTime.Minute),
        DateTimeUnit.Hour => dateTime.Date.AddHours(dateTime.Hour),
        DateTimeUnit.Day => dateTime.Date,
        DateTimeUnit.Week => dateTime.Date.AddDays(-1 * ((7 + (dateTime.DayOfWeek - startOfWeek)) % 7)),
        DateTimeUnit.Month => new(dateTime.Year, dateTime.Month, 1),
        DateTimeUnit.Year => new(dateTime.Year, 1, 1),
        DateTimeUnit.Decade => new(dateTime.Year - dateTime.Year % 10, 1, 1),
        DateTimeUnit.Century => new(dateTime.Year - dateTime.Year % 100, 1, 1),
        _ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null)
    };

    /// <summary>
    /// Week uses the default Sunday start, because no start day is passed on.
    /// </summary>
    public static DateTime EndOf(this DateTime dateTime, DateTimeUnit unit)
    {
        DateTime startTime = dateTime.StartOf(unit);

        DateTime endTime = unit switch
        {
            DateTimeUnit.Millisecond => dateTime,
            DateTimeUnit.Second => startTime.AddSeconds(1),
            DateTimeUnit.Minute => startTime.AddMinutes(1),
            DateTimeUnit.Hour => startTime.AddHours(1),
            DateTimeUnit.Day => startTime.AddDays(1),
            DateTimeUnit.Week => startTime.AddDays(7),
            DateTimeUnit.Month => startTime.AddMonths(1),
            DateTimeUnit.Year => startTime.AddYears(1),
            DateTimeUnit.Decade => startTime.AddYears(10),
            DateTimeUnit.Century => startTime.AddYears(100),
            _ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null)
        };

        // The end is one millisecond before the next unit starts; for example EndOfDay gives
        // 23:59:59.999.
        return unit == DateTimeUnit.Millisecond
            ? endTime
            : endTime.AddMilliseconds(-1);
    }

    /// <summary>
    /// Evaluate if the current date is a business date<br />
    /// Business date are mot saturday, sunday and italian holidays
    /// </summary>
    /// <param name="dateTime">Date to evaluate</param>
    /// <param name="saturdayAsDayOf">Consider saturday as day off</param>
    /// <param name="holidays">
    /// Eventually computed Italian holidays.<br />
    /// If this value is not null the value will be used to evaluate the possible enqueue.<br />
    /// If is null holidays will be evaluated before use.<br />
    /// This value may be used to boost call multiple call to <see cref="AddBusinessDays(System.DateTime,double,bool)"/>
    /// </param>
    /// <returns>
    /// True if the date is a business date, otherwise false
    /// </returns>
    public static bool IsBusinessDay(
        this DateTime dateTime,
        bool saturdayAsDayOf = true,
        IEnumerable<DateTime>? holidays = null
    ) => dateTime.DayOfWeek is not DayOfWeek.Sunday &&
         (!saturdayAsDayOf || dateTime.DayOfWeek != DayOfWeek.Saturday) &&
         !(holidays ?? GetHolidays(dateTime.Year))
         .Contains(dateTime.Date);

    /// <summary>
    /// This method may be used to add Business days to current DateTime
    /// </summary>
    /// <param name="dateTime">DateTime to evaluate</param>
    /// <param name="timeSpan">
    /// Amount free day (Sunday and Italian holidays) to consider as working day.<br />
    /// If this day will fall on holidays the first available working day will be used instead
    /// </param>
    /// <param name="saturdayAsDayOf">Consider saturday as anon working day</param>
    /// <returns>The new <see cref="DateTime"/> value</returns>
    public static DateTime AddBusinessDays(this DateTime dateTime, TimeSpan timeSpan, bool saturdayAsDayOf = true)
        => dateTime.AddBusinessDays(timeSpan.TotalDays, saturdayAsDayOf);

    /// <summary>
    /// This method may be used to add Business days to current DateTime
    /// </summary>
    /// <param name="dateTime">DateTime to evaluate</param>
    /// <param name="days">
    /// Amount free day (Sunday and Italian holidays) to consider as working day.<br />
    /// If this day will fall on holidays the first available working day will be used instead
    /// </param>
    /// <param name="saturdayAsDayOf">Consider saturday as anon working day</param>
    /// <returns>The new <see cref="DateTime"/> value</returns>
    public static DateTime AddBusinessDays(this DateTime dateTime, double days, bool saturdayAsDayOf = true)
    {
        // Holidays are computed once per year and refreshed only when the loop crosses into
        // another year.
        int year = dateTime.Year;
        DateTime[] holidays = GetHolidays(year).ToArray();

        // Evaluate the sign of days and compute distance from floor days number
        int sign = Math.Sign(days);
        double absoluteTime = Math.Abs(days);
        // For example, 2.5 gives 2 whole business-day steps and a 0.5-day leftover. A negative
        // count walks backwards.
        int floorDays = (int) Math.Truncate(absoluteTime);
        double leftOver = absoluteTime - floorDays;

        // The decrement makes non-business days uncounted, so the loop ends after exactly
        // floorDays business days.
        for (int floorDay = 0; floorDay < floorDays; floorDay++)
        {
            // Increase of one days
            dateTime = dateTime.AddDays(sign);

            // If year last year refresh holidays
            if (dateTime.Year != year)
            {
                year = dateTime.Year;
                holidays = GetHolidays(year).ToArray();
            }

            // Reduce one day is not business day
            if (!dateTime.IsBusinessDay(saturdayAsDayOf, holidays))
                floorDay--;
        }

        // Add leftover and check if the evaluated day is a holiday
        dateTime = dateTime.AddDays(leftOver * sign);
        // If the leftover lands on a non-business day, one more business day is added forward.
        return dateTime.IsBusinessDay(saturdayAsDayOf)
            ? dateTime
            : dateTime.AddBusinessDays(1, saturdayAsDayOf);
    }
}
