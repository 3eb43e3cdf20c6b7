/*
 * Checks the rules of the CSV time-series parser by building small files with the CsvFile helpers,
 * passing them through TimeSeriesDataFactory, BoxPlotData or Utility, and asserting on the results
 * or on the exceptions raised. Each test builds its own rows from Jan1, so no test depends on
 * another's data. The cases cover month trimming for box plots, periods that cross the year end,
 * column names that are refused, empty and non-numeric cells, concurrent loads, quartile
 * interpolation and the preconditions of the time-interval calculation.
 */
using LANVANIX.CSVParser.Models;
using Microsoft.Data.Analysis;
using static LANVANIX.CSVParser.Tests.CsvFile;

namespace LANVANIX.CSVParser.Tests;

/// <summary>
/// The rules and error paths the parser's jobs rest on.
/// </summary>
public class ParserRuleTests
{
    private static readonly TimeSpan Hour = TimeSpan.FromHours(1);

    /// <summary>
    /// Keeps only the ResultPrefixDic entries whose keys are named, so each factory call sees just
    /// the prefixes under test; a key missing from the dictionary is simply dropped.
    /// </summary>
    private static Dictionary<string, string> Prefixes(params string[] keys)
        => DataFileColumns.ResultPrefixDic.Where(kv => keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);

    // Half-daily rows from 20 January 12:00 to 5 March 00:00: January has 12 days, of which 11
    // are complete (two rows), and March has 5 days.
    [Theory]
    [InlineData(true, 15, new[] { "2023/2" })]
    [InlineData(false, 11, new[] { "2023/1", "2023/2" })]
    [InlineData(false, 12, new[] { "2023/2" })]
    [InlineData(false, 5, new[] { "2023/1", "2023/2", "2023/3" })]
    public void FirstAndLastMonth_TrimmedByCoverageOrThreshold(bool fullMonthCoverage, int threshold, string[] months)
    {
        // The 88th row lands at 20 January 12:00 + 87 × 12 h = 5 March 00:00; each value is its
        // row index.
        var df = Load("date and time,otm", Rows(Jan1.AddDays(19).AddHours(12), TimeSpan.FromHours(12), 88, (i, _) => $"{i}")).DataFrame;

        // With the coverage rule off, the thresholds bracket the day counts: 11 keeps January and
        // 12 drops it, while 5 also keeps March.
        var boxes = TimeSeriesDataFactory.CreateBoxPlotData(df, "otm", fullMonthCoverage, threshold);

        // Month labels are year/month with no zero padding, as the expected values show.
        Assert.Equal(months, boxes.Select(b => b.Argument));
    }

    // Ten daily rows from 10 January: the only month is incomplete under either rule.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PartOfOneMonth_LeavesNoMonth(bool fullMonthCoverage)
    {
        // The rows run from 10 to 19 January.
        var df = Load("date and time,otm", Rows(Jan1.AddDays(9), TimeSpan.FromDays(1), 10, (i, _) => $"{i}")).DataFrame;

        Assert.Empty(TimeSeriesDataFactory.CreateBoxPlotData(df, "otm", fullMonthCoverage, 15));
    }

    [Fact]
    public void PeriodFilter_StartAfterEnd_WrapsTheYearEnd()
    {
        // One row a day through 2023 at 1000 W: one day is 24000 Wh = 0.0864 GJ.
        var ts = Load("date and time,shl-r01", Rows(Jan1, TimeSpan.FromDays(1), 365, (_, _) => "1000"));

        // 1 November to 31 March: November and December (61 days), January to March (90 days).
        var loads = TimeSeriesDataFactory.CreatePeriodicHeatLoadData(ts, Prefixes("Sensible Heat"),
            new Period(new DateTime(2023, 11, 1), new DateTime(2023, 3, 31)), new Period(Jan1, Jan1));

        // 151 × 0.0864 = 13.0464 GJ, compared to nine decimals; Rooms[0] is room 1 from the
        // shl-r01 column.
        Assert.Equal(151 * 0.0864, loads.HeatingPeriodLoad!.Rooms[0].HeatLoad!.HeatingSensibleLoad, 9);
    }

    [Theory]
    [InlineData("aco-r01,vhl-r01,vhl-r02", "1,1,1", "exceed the definition of the air conditioner mode")]
    [InlineData("aco-r01,vhl-r02", "1,1", "no air conditioner mode corresponding to the room. Room No. : 2")]
    [InlineData("aco-r01,shg-r01", "1,-5", "The Solar Load is negative. Room No. : 1")]
    public void IntegratedLoad_RefusesUnmatchedRoomsAndNegativeSolarGain(string columns, string cells, string message)
    {
        // Every row carries the same cells, and the period below covers all five hourly rows,
        // 00:00 to 04:00.
        var ts = Load("date and time," + columns, Rows(Jan1, Hour, 5, (_, _) => cells));

        var error = Assert.Throws<InvalidDataException>(() => TimeSeriesDataFactory.CreateIntegratedLoadData(ts,
            Prefixes("Ventilation Load", "Solar Heat Gain"), new Period(Jan1, Jan1.AddHours(4))));

        Assert.Contains(message, error.Message);
    }

    [Fact]
    public void ColumnWithoutRoomNumber_IsRefused()
    {
        // After "r", neither suffix is a plain number; each factory is checked against the column
        // that matches its own prefix.
        var df = Load("date and time,tem-rab,shl-r1x", Rows(Jan1, Hour, 5, (_, _) => "1,1")).DataFrame;

        var error = Assert.Throws<InvalidDataException>(() => TimeSeriesDataFactory.CreateRoomTempAndHumidityData(df, Prefixes("Temperature")));
        Assert.Contains("tem-rab", error.Message);
        error = Assert.Throws<InvalidDataException>(() => TimeSeriesDataFactory.CreateHeatingAndCoolingLoadData(df, Prefixes("Sensible Heat")));
        Assert.Contains("shl-r1x", error.Message);
    }

    [Fact]
    public void NonNumericCell_FailsTheLoad()
    {
        // Only row 2 holds a non-numeric value, and the error must name the column it came from.
        var path = Write("date and time,otm", Rows(Jan1, Hour, 5, (i, _) => i == 2 ? "warm" : "1"));

        var error = Assert.Throws<InvalidDataException>(() => TimeSeriesDataFactory.Load(path));

        Assert.Contains("otm", error.Message);
    }

    [Fact]
    public void EmptyCell_BecomesNaNAndKeepsTheRowsAfterIt()
    {
        var ts = Load("date and time,otm,orh", Rows(Jan1, Hour, 5, (i, _) => i == 1 ? ",3" : $"{i},{i + 2}"));

        Assert.Equal(5, ts.DataFrame.Rows.Count);
        // xUnit treats NaN as equal to NaN here, so the gap is checked in place.
        Assert.Equal([0.0, double.NaN, 2, 3, 4], ts.DataColumnsDic["otm"].Select(v => v.Value));
    }

    [Fact]
    public void FileShorterThanFiveRows_Loads()
    {
        var ts = Load("date and time,otm", Rows(Jan1, Hour, 2, (i, _) => $"{i}"));

        Assert.Equal([0.0, 1], ts.DataColumnsDic["otm"].Select(v => v.Value));
    }

    [Fact]
    public async Task LoadsRunningAtOnce_EachReadTheirOwnFile()
    {
        // Each file repeats its own index k, so the first otm value shows which file a load
        // actually read.
        var paths = Enumerable.Range(0, 6).Select(k => Write("date and time,otm", Rows(Jan1, Hour, 48, (_, _) => $"{k}"))).ToArray();

        // The loads are run for five rounds so that concurrent reads get more chances to
        // interleave.
        for (var round = 0; round < 5; round++)
        {
            // Task.WhenAll returns results in the order of paths, so they line up with 0..5.
            var loads = await Task.WhenAll(paths.Select(path => Task.Run(() => TimeSeriesDataFactory.Load(path))));

            Assert.Equal([0.0, 1, 2, 3, 4, 5], loads.Select(ts => ts.DataColumnsDic["otm"][0].Value));
        }
    }

    [Fact]
    public void BoxPlotData_InterpolatedQuartilesAndOutliers()
    {
        List<double> values = [5, 1, 100, 4, 2, 3];

        var box = new BoxPlotData("2023/1", values);

        // The constructor sorts the list it is given in place.
        Assert.Equal([1.0, 2, 3, 4, 5, 100], values);
        // The quartiles interpolate at position (n − 1)p: for n = 6, Q1 sits at 1.25, giving 2 +
        // 0.25 × 1 = 2.25, and Q3 sits at 3.75, giving 4.75; Max keeps the outlier 100.
        Assert.Equal((1.0, 2.25, 3.5, 4.75, 100.0), (box.Min, box.Q1, box.Median, box.Q3, box.Max));
        Assert.Equal(115.0 / 6, box.Mean, 9);
        // IQR 2.5: only values outside -1.5 .. 8.5 are outliers.
        Assert.Equal([100.0], box.Outliers);

        var single = new BoxPlotData("2023/2", [7]);
        // With a single value, every interpolation position falls on that value.
        Assert.Equal((7.0, 7.0, 7.0), (single.Q1, single.Median, single.Q3));
        Assert.Empty(single.Outliers);
    }

    [Fact]
    public void CalcTimeInterval_NeedsTwoRowsAndADateTimeColumn()
    {
        var oneRow = new DataFrame(new DateTimeDataFrameColumn("DateTime", new[] { Jan1 }));
        var noDates = new DataFrame(new DoubleDataFrameColumn("otm", new[] { 1.0, 2.0 }));

        // One row gives no interval, and a frame with no DateTime column has no times to use.
        Assert.Throws<ArgumentException>(() => Utility.CalcTimeInterval(oneRow));
        Assert.Throws<ArgumentException>(() => Utility.CalcTimeInterval(noDates));
    }
}
