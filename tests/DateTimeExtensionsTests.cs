/*
 * Pins down the date and time extension methods with literal inputs and exact expected results. It
 * covers Unix time in seconds and milliseconds both ways and reducing a quantity to its largest
 * time unit. It also covers slicing a range into fixed-length slots, listing calendar days, and
 * the holiday calendar with business-day arithmetic. The last test covers start, end and add by
 * unit. The expected values serve as worked examples of each rule.
 */
using Aldavo.Labs.Utilities.Extensions.DateTimes;
using Xunit;

namespace Backend.Tests;

public class DateTimeExtensionsTests
{
    /// <summary>
    /// One second past the epoch, which is 1 in seconds and 1000 in milliseconds.
    /// </summary>
    private static readonly DateTime OneSecondAfterEpoch = new(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc);

    [Fact]
    public void UnixTimeConvertsBothWays()
    {
        Assert.Equal(1000, OneSecondAfterEpoch.ToMillisecondsUnixTime());
        Assert.Equal(1, OneSecondAfterEpoch.ToUnixTime());
        Assert.Equal(OneSecondAfterEpoch, 1000L.AsMillisecondsUnixTime());
        Assert.Equal(OneSecondAfterEpoch, 1L.AsUnixTime());
        Assert.Equal(DateTimeKind.Utc, 1L.AsUnixTime().Kind);
    }

    [Fact]
    public void UnixTimeBeforeTheEpochTruncatesTowardZero()
    {
        // 1.5 seconds before the epoch: milliseconds give -1500, while seconds truncate toward
        // zero to -1 instead of flooring to -2.
        DateTime before = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(-1500);

        Assert.Equal(-1500, before.ToMillisecondsUnixTime());
        Assert.Equal(-1, before.ToUnixTime());
    }

    [Fact]
    public void AsLargestDateTimeUnitStopsAtTheLargestUnitOrTheMaximum()
    {
        // 5400000 milliseconds are 90 minutes. As a double they become 1.5 hours; as an int only
        // whole units are kept, which yields 1 hour.
        Assert.Equal((1.5, DateTimeUnit.Hour), 5400000d.AsLargestDateTimeUnit());
        Assert.Equal((1, DateTimeUnit.Hour), 5400000.AsLargestDateTimeUnit());
        // The second argument caps the unit, so the value stops at 90 minutes.
        Assert.Equal((90, DateTimeUnit.Minute), 5400000.AsLargestDateTimeUnit(DateTimeUnit.Minute));
        Assert.Equal((2, DateTimeUnit.Week), 14.AsLargestDateTimeUnit(startingUnit: DateTimeUnit.Day));
        // Counting from days, 14 becomes 2 weeks and 364 already reaches one year, while Month is
        // refused as a starting unit.
        Assert.Equal((1, DateTimeUnit.Year), 364.AsLargestDateTimeUnit(startingUnit: DateTimeUnit.Day));
        Assert.Throws<ArgumentOutOfRangeException>(() => 1.AsLargestDateTimeUnit(startingUnit: DateTimeUnit.Month));
    }

    [Fact]
    public void TimeSlotsAreAlignedToTheStartAndCutAtTheEnd()
    {
        DateTime start = new(2021, 5, 26, 8, 30, 0);
        DateTime end = new(2021, 5, 26, 12, 0, 0);

        // Slots run from the start in one-hour steps: 8:30-9:30, 9:30-10:30, 10:30-11:30 and a
        // shortened 11:30-12:00, four in all.
        var slots = start.TimeSlotsTo(end, TimeSpan.FromHours(1)).ToList();

        Assert.Equal(4, slots.Count);
        Assert.Equal((start, start.AddHours(1)), slots[0]);
        Assert.Equal((new DateTime(2021, 5, 26, 11, 30, 0), end), slots[3]);
        // An end before the start yields nothing, while a zero step throws.
        Assert.Empty(end.TimeSlotsTo(start, TimeSpan.FromHours(1)));
        Assert.Throws<Exception>(() => start.TimeSlotsTo(end, TimeSpan.Zero));
    }

    [Fact]
    public void TimeSlotsAreClippedToTheLimits()
    {
        DateTime start = new(2021, 5, 26, 8, 0, 0);

        // The grid still starts at 8:00, but only the part between 9:30 and 10:30 is kept: the
        // 9:00-10:00 slot is cut to 9:30-10:00 and the 10:00-11:00 slot to 10:00-10:30.
        var slots = start.TimeSlotsTo(start.AddHours(4), TimeSpan.FromHours(1), start.AddMinutes(90), start.AddMinutes(150)).ToList();

        Assert.Equal(new[] { (start.AddMinutes(90), start.AddHours(2)), (start.AddHours(2), start.AddMinutes(150)) }, slots);
    }

    [Fact]
    public void DatesToListsEachDayOnce()
    {
        // Times of day are dropped, so an evening to a morning two days later gives three
        // midnights, the leap day among them.
        var dates = new DateTime(2024, 2, 28, 18, 0, 0).DatesTo(new DateTime(2024, 3, 1, 6, 0, 0));

        Assert.Equal(new[] { new DateTime(2024, 2, 28), new DateTime(2024, 2, 29), new DateTime(2024, 3, 1) }, dates);
    }

    [Fact]
    public void EasterAndHolidaysFollowTheCalendar()
    {
        Assert.Equal(new DateTime(2024, 3, 31), DateTimeExtensions.GetEasterSunday(2024));
        Assert.Equal(new DateTime(2025, 4, 20), DateTimeExtensions.GetEasterSunday(2025));
        Assert.Contains(new DateTime(2025, 4, 21), DateTimeExtensions.GetHolidays(2025));
        // Asks for two years at once and checks only their combined count.
        Assert.Equal(24, DateTimeExtensions.GetHolidays(new[] { 2024, 2025 }).Count());
    }

    [Fact]
    public void BusinessDaysSkipWeekendsAndHolidays()
    {
        Assert.False(new DateTime(2024, 12, 25).IsBusinessDay());
        Assert.False(new DateTime(2025, 6, 2).IsBusinessDay());
        // 25 April 2024 (Thursday) is a holiday, so one business day after 24 April is 26 April.
        Assert.Equal(new DateTime(2024, 4, 26), new DateTime(2024, 4, 24).AddBusinessDays(1));
        // A Saturday is not a business day by default, and passing saturdayAsDayOf as false makes
        // it one.
        Assert.False(new DateTime(2024, 5, 4).IsBusinessDay());
        Assert.True(new DateTime(2024, 5, 4).IsBusinessDay(saturdayAsDayOf: false));

        // 1 May is a holiday, so one business day after 30 April is 2 May.
        Assert.Equal(new DateTime(2024, 5, 2), new DateTime(2024, 4, 30).AddBusinessDays(1));
        // Friday plus one business day is Monday; backwards from Monday it is Friday.
        Assert.Equal(new DateTime(2024, 5, 13), new DateTime(2024, 5, 10).AddBusinessDays(TimeSpan.FromDays(1)));
        Assert.Equal(new DateTime(2024, 5, 10), new DateTime(2024, 5, 13).AddBusinessDays(-1));
        // Crossing into a new year refreshes the holidays: 1 January is skipped.
        Assert.Equal(new DateTime(2025, 1, 2), new DateTime(2024, 12, 31).AddBusinessDays(1));
    }

    [Fact]
    public void StartEndAndAddWorkByUnit()
    {
        // A Wednesday with 250 milliseconds, so each unit's start or end drops a different set of
        // fields.
        DateTime wednesday = new(2024, 5, 15, 13, 45, 30, 250);

        // Weeks start on Sunday unless a first day is passed: by default the result is the Sunday
        // before, and with Monday it is the Monday before.
        Assert.Equal(new DateTime(2024, 5, 12), wednesday.StartOf(DateTimeUnit.Week));
        Assert.Equal(new DateTime(2024, 5, 13), wednesday.StartOf(DateTimeUnit.Week, DayOfWeek.Monday));
        Assert.Equal(new DateTime(2024, 5, 15, 13, 45, 30), wednesday.StartOf(DateTimeUnit.Second));
        Assert.Equal(new DateTime(2020, 1, 1), wednesday.StartOf(DateTimeUnit.Decade));
        // Ends are inclusive, reaching the last millisecond of the day or of the month.
        Assert.Equal(new DateTime(2024, 5, 15, 23, 59, 59, 999), wednesday.EndOfDay());
        Assert.Equal(new DateTime(2024, 5, 31, 23, 59, 59, 999), wednesday.EndOf(DateTimeUnit.Month));
        // The value has no ticks below the millisecond, so the end of its millisecond is the value
        // itself.
        Assert.Equal(wednesday, wednesday.EndOf(DateTimeUnit.Millisecond));
        // One century adds 100 years and two weeks add 14 days.
        Assert.Equal(wednesday.AddYears(100), wednesday.Add(1, DateTimeUnit.Century));
        Assert.Equal(wednesday.AddDays(14), wednesday.Add(2, DateTimeUnit.Week));
        // GetDayBoundaries pairs midnight with EndOfDay in a Tuple.
        Assert.Equal(Tuple.Create(wednesday.Date, wednesday.EndOfDay()), wednesday.GetDayBoundaries());
    }
}
