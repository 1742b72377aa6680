/*
 * Pins down by example when a BonusSchedule's sale is on: instants are built from whole days since
 * DateTime's tick zero and probed before, inside, at the end of and one cycle after a window.
 */
using System;
using Xunit;

public class BonusScheduleTests
{
    [Fact]
    public void ASaleRunsItsFirstHoursOfEveryIntervalDayCountedFromItsOffset()
    {
        var sale = new TechItem.LevelData.BonusSchedule { Factor = 1.5f, IntervalDays = 3, OffsetDays = 1, DurationHours = 8 };
        DateTime day = new DateTime(TimeSpan.TicksPerDay * 3002); // (3002 - 1) % 3 == 1
        Assert.False(sale.GetBonusData(day).IsActive);
        Assert.False(sale.GetBonusData(day.AddDays(1).AddHours(-0.5)).IsActive);

        // Day 3004 gives (3004 - 1) % 3 == 0, so at 02:30 the 8-hour window is on.
        var on = sale.GetBonusData(day.AddDays(2).AddHours(2.5));
        Assert.True(on.IsActive);
        Assert.Equal(1.5f, on.Factor);
        Assert.Equal(6, on.HoursLeft); // 5.5 h left, rounded up
        var off = sale.GetBonusData(day.AddDays(2).AddHours(8));
        Assert.False(off.IsActive);
        Assert.Equal(1f, off.Factor);
        Assert.Equal(-1, off.HoursLeft);
        Assert.True(sale.GetBonusData(day.AddDays(5)).IsActive);

        Assert.False(new TechItem.LevelData.BonusSchedule { Factor = 2, DurationHours = 24 }.GetBonusData(day).IsActive);
    }
}
