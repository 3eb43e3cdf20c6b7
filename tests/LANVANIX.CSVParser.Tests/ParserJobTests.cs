/*
 * Each test writes a small CSV through CsvFile, loads it with one of the parser's factories,
 * passes the frame or the loaded series to a single method, and checks the output against values
 * traced by hand. Steps are whole hours or days, so sums and means stay exact. Result columns pair
 * a prefix from DataFileColumns.ResultPrefixDic with a room number, as in tem-r01 or shl-r02.
 * Prefixes hands each method only the kinds the test covers.
 */
using LANVANIX.CSVParser.Annual;
using LANVANIX.CSVParser.Models;
using Microsoft.Data.Analysis;
using static LANVANIX.CSVParser.Tests.CsvFile;

namespace LANVANIX.CSVParser.Tests;

/// <summary>
/// One test for each job of the parser, on files the tests write, with values worked out by hand.
/// </summary>
public class ParserJobTests
{
    private static readonly TimeSpan Hour = TimeSpan.FromHours(1);
    private static readonly TimeSpan Day = TimeSpan.FromDays(1);

    /// <summary>
    /// Keeps the ResultPrefixDic entries whose key is named. A key the dictionary lacks is dropped
    /// without error, so a misspelt key only leaves that column kind out of the call.
    /// </summary>
    private static Dictionary<string, string> Prefixes(params string[] keys)
        => DataFileColumns.ResultPrefixDic.Where(kv => keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);

    [Fact]
    public void Load_BuildsFrameSeriesAndDates()
    {
        // The header is mixed case, yet the asserted names show the first column renamed to
        // DateTime and the others lower-cased. Rows are hourly, with otm = 1 + 2i and orh = 50 +
        // 10i for i = 0..4.
        var ts = Load("Date and Time,OTM,orh", Rows(Jan1, Hour, 5, (i, _) => $"{1 + 2 * i},{50 + 10 * i}"));

        Assert.IsType<DateTimeDataFrameColumn>(ts.DataFrame.Columns[0]);
        Assert.Equal(["DateTime", "otm", "orh"], ts.DataFrame.Columns.Select(c => c.Name));
        Assert.Equal(Jan1, ts.StartDate);
        Assert.Equal(Jan1.AddHours(4), ts.EndDate);
        // TimeStep is in hours, so one-hour rows give 1.0.
        Assert.Equal(1.0, ts.TimeStep);
        // Every series starts at the file's first time step, as StartDate does.
        Assert.Equal([1.0, 3, 5, 7, 9], ts.DataColumnsDic["otm"].Select(v => v.Value));
        Assert.Equal(Jan1, ts.DataColumnsDic["otm"][0].DateTime);
        Assert.Equal([50.0, 60, 70, 80, 90], ts.DataColumnsDic["orh"].Select(v => v.Value));
    }

    [Fact]
    public void DailyLists_AverageMaxMinAndSolarSum()
    {
        var otm = new[] { 1, 3, 5, 7, 2, 2, 2, 14 };
        var gsr = new[] { 0, 100, 50, 10, 0, 0, 0, 20 };
        // There are four 6-hour rows per day. Day one has otm 1, 3, 5, 7 (mean 4, max 7, min 1)
        // and day two has 2, 2, 2, 14 (mean 5, max 14, min 2). Each daily value is stamped at
        // midnight.
        var df = Load("date and time,otm,gsr", Rows(Jan1, TimeSpan.FromHours(6), 8, (i, _) => $"{otm[i]},{gsr[i]}")).DataFrame;

        Assert.Equal([4.0, 5], TimeSeriesDataFactory.CreateDailyAverageList(df, "otm").Select(v => v.Value));
        Assert.Equal([7.0, 14], TimeSeriesDataFactory.CreateDailyMaxList(df, "otm").Select(v => v.Value));
        var min = TimeSeriesDataFactory.CreateDailyMinList(df, "otm");
        Assert.Equal([1.0, 2], min.Select(v => v.Value));
        Assert.Equal([Jan1, Jan1.AddDays(1)], min.Select(v => v.DateTime));
        // Rates times the 6 h step: (0 + 100 + 50 + 10) x 6 and 20 x 6.
        Assert.Equal([960.0, 120], TimeSeriesDataFactory.CreateCumulativeSolarRadiationList(df, "gsr").Select(v => v.Value));
    }

    [Fact]
    public void CreateBoxPlotData_GivesMonthlyStatistics()
    {
        // January holds the days 1..31, February the value 100 every day.
        var df = Load("date and time,otm", Rows(Jan1, Day, 59, (_, t) => t.Month == 1 ? $"{t.Day}" : "100")).DataFrame;

        // The last two arguments are the full-month-coverage flag and the fixed-days threshold.
        // All 59 days = 31 + 28 fill both months, so both months are kept.
        var boxes = TimeSeriesDataFactory.CreateBoxPlotData(df, "otm", true, 15);

        Assert.Equal(["2023/1", "2023/2"], boxes.Select(b => b.Argument));
        var jan = boxes[0];
        Assert.Equal(1, jan.Min);
        // Quartiles interpolate between ranks. For 31 sorted values, Q1 sits at index 0.25 x 30 =
        // 7.5, halfway between 8 and 9, and Q3 at index 22.5, between 23 and 24.
        Assert.Equal(8.5, jan.Q1);
        Assert.Equal(16, jan.Median);
        Assert.Equal(23.5, jan.Q3);
        Assert.Equal(31, jan.Max);
        Assert.Equal(16, jan.Mean);
        Assert.Equal(100, boxes[1].Median);
    }

    [Fact]
    public void CreateClimographList_MonthlyMeansClosedIntoALoop()
    {
        // 90 days cover January (31), February (28) and March (31). otm alternates between month
        // and month + 1 with the row index, and orh is 40 + 10 x month.
        var df = Load("date and time,otm,orh", Rows(Jan1, Day, 90, (i, t) => $"{t.Month + (i % 2)},{40 + 10 * t.Month}")).DataFrame;

        // The humidity column is passed before the temperature column.
        var points = TimeSeriesDataFactory.CreateClimographList(df, "orh", "otm", true, 15);

        Assert.Equal([1, 2, 3, 1], points.Select(p => p.Month));
        Assert.Equal([50.0, 60, 70, 50], points.Select(p => p.RH));
        // January has 16 rows of 1 and 15 of 2; February 14 of each; March 15 of 3 and 16 of 4.
        Assert.Equal(46.0 / 31, points[0].Tamb, 9);
        Assert.Equal(2.5, points[1].Tamb, 9);
        Assert.Equal(109.0 / 31, points[2].Tamb, 9);
        // The fourth point is the January object itself, which closes the list into a loop.
        Assert.Same(points[0], points[3]);
    }

    [Fact]
    public void CreateRoomTempAndHumidityData_SplitsRoomsAndSurfaces()
    {
        // Room 1 has temperature, relative and absolute humidity, and a surface column r01-Floor
        // whose key comes back lower-cased without the room part. Room 2 has temperature only, 25
        // + i.
        var df = Load("date and time,tem-r01,rhm-r01,ahm-r01,r01-Floor,tem-r02",
            Rows(Jan1, Hour, 5, (i, _) => $"{20 + i},{50 + i},{8 + i},{18 + i},{25 + i}")).DataFrame;

        var result = TimeSeriesDataFactory.CreateRoomTempAndHumidityData(df,
            Prefixes("Temperature", "Relative Humidity", "Absolute Humidity", "Surface Temperature"));

        Assert.Equal([1, 2], result.Rooms.Select(r => r.No));
        var room1 = result.Rooms[0];
        Assert.Equal([20.0, 21, 22, 23, 24], room1.Temperature.Select(v => v.Value));
        Assert.Equal([50.0, 51, 52, 53, 54], room1.RelHumidity.Select(v => v.Value));
        Assert.Equal([8.0, 9, 10, 11, 12], room1.AbsHumidity.Select(v => v.Value));
        Assert.Equal(["floor"], room1.SurfaceTempDic.Keys);
        Assert.Equal([18.0, 19, 20, 21, 22], room1.SurfaceTempDic["floor"].Select(v => v.Value));
        Assert.Equal(Jan1.AddHours(4), result.Rooms[1].Temperature[4].DateTime);
        Assert.Equal(29, result.Rooms[1].Temperature[4].Value);
        // A kind with no column for the room gives null, while a room without surfaces gives an
        // empty dictionary.
        Assert.Null(result.Rooms[1].RelHumidity);
        Assert.Empty(result.Rooms[1].SurfaceTempDic);
    }

    [Fact]
    public void CreateHeatingAndCoolingLoadData_SplitsSignsAndSumsTheBuilding()
    {
        var shl1 = new[] { 100, -300, 0, 0, 40 };
        var lhl1 = new[] { 10, -20, 0, 0, 0 };
        var shl2 = new[] { 50, 0, 0, -60, 40 };
        var df = Load("date and time,shl-r01,lhl-r01,shl-r02",
            Rows(Jan1, Hour, 5, (i, _) => $"{shl1[i]},{lhl1[i]},{shl2[i]}")).DataFrame;

        // Positive steps count as heating and negative ones as cooling, turned positive. A zero
        // step goes to neither.
        var result = TimeSeriesDataFactory.CreateHeatingAndCoolingLoadData(df, Prefixes("Sensible Heat", "Latent Heat"));

        var room1 = result.Rooms.Single(r => r.No == 1);
        Assert.Equal([100.0, 0, 0, 0, 40], room1.HeatingSensibleLoad.Select(v => v.Value));
        Assert.Equal([0.0, 300, 0, 0, 0], room1.CoolingSensibleLoad.Select(v => v.Value));
        Assert.Equal([10.0, 0, 0, 0, 0], room1.HeatingLatentLoad.Select(v => v.Value));
        Assert.Equal([0.0, 20, 0, 0, 0], room1.CoolingLatentLoad.Select(v => v.Value));
        // Room 2 has no lhl column, so its latent series is null, yet the building latent series
        // still has all five steps.
        Assert.Null(result.Rooms.Single(r => r.No == 2).HeatingLatentLoad);
        // Building series add the rooms step by step: heating is 100 + 50 and 40 + 40, and cooling
        // is 300 from room 1 and 60 from room 2.
        Assert.Equal([150.0, 0, 0, 0, 80], result.BuildingHeatingSensibleLoad.Select(v => v.Value));
        Assert.Equal([0.0, 300, 0, 60, 0], result.BuildingCoolingSensibleLoad.Select(v => v.Value));
        Assert.Equal([0.0, 20, 0, 0, 0], result.BuildingCoolingLatentLoad.Select(v => v.Value));
        Assert.Equal(Jan1.AddHours(4), result.BuildingHeatingLatentLoad[4].DateTime);
    }

    [Fact]
    public void CreatePMVSETData_ReadsBothSeriesPerRoom()
    {
        // PMV runs i - 2 = -2..2 and SET* runs 24 + i, both for room 1.
        var df = Load("date and time,pmv-r01,set-r01", Rows(Jan1, Hour, 5, (i, _) => $"{i - 2},{24 + i}")).DataFrame;

        var result = TimeSeriesDataFactory.CreatePMVSETData(df, Prefixes("PMV", "SET*"));

        var room = Assert.Single(result.Rooms);
        Assert.Equal(1, room.No);
        Assert.Equal([-2.0, -1, 0, 1, 2], room.PMV!.Select(v => v.Value));
        Assert.Equal([24.0, 25, 26, 27, 28], room.SET!.Select(v => v.Value));
    }

    [Fact]
    public void CreateHeatMapData_CellsPerStepOrHourlyAverages_DropsPartialDays()
    {
        // Half-hourly for one whole day, then two steps of the next day, which is incomplete.
        var df = Load("date and time,tem-r01", Rows(Jan1, TimeSpan.FromMinutes(30), 50, (i, _) => $"{i}")).DataFrame;

        // Without averaging, each step is one cell keyed by date and time of day. The 48 half-hour
        // steps of 1 January are kept and the two of 2 January are not.
        var cells = TimeSeriesDataFactory.CreateHeatMapData(df, "tem-r")["tem-r01"];
        Assert.Equal(48, cells.Count);
        Assert.All(cells, c => Assert.Equal(new DateOnly(2023, 1, 1), c.Date));
        Assert.Equal((new TimeOnly(0, 30), 1.0), (cells[1].Hour, cells[1].Value));

        // With averaging, each hour is the mean of its two half-hour steps: hour 0 is (0 + 1) / 2
        // = 0.5 and hour 23 is (46 + 47) / 2 = 46.5.
        var hourly = TimeSeriesDataFactory.CreateHeatMapData(df, "tem-r", average: true)["tem-r01"];
        Assert.Equal(24, hourly.Count);
        Assert.Equal((new TimeOnly(0, 0), 0.5), (hourly[0].Hour, hourly[0].Value));
        Assert.Equal((new TimeOnly(23, 0), 46.5), (hourly[23].Hour, hourly[23].Value));
    }

    [Fact]
    public void CreateResultBoxPlotData_MonthlyBoxesPerRoomAndSurface()
    {
        // Temperature runs 1..31 through January and the ceiling runs 101..131, so the medians are
        // 16 and 116 and the quartiles match the box plot test.
        var df = Load("date and time,tem-r01,r01-ceiling", Rows(Jan1, Day, 31, (_, t) => $"{t.Day},{t.Day + 100}")).DataFrame;

        var result = TimeSeriesDataFactory.CreateResultBoxPlotData(df, Prefixes("Temperature", "Surface Temperature"), true, 15);

        var room = Assert.Single(result.Rooms);
        var box = Assert.Single(room.BoxPlot!.Temperature);
        Assert.Equal(("2023/1", 16.0, 8.5, 23.5), (box.Argument, box.Median, box.Q1, box.Q3));
        Assert.Equal(116, Assert.Single(room.BoxPlot.SurfaceTempDic["ceiling"]).Median);
    }

    [Fact]
    public void MonthlyHeatLoad_MonthlyRoomLoadsTotalsAndAnnualSum()
    {
        // Room 1 heats at 1000 W through January and cools at 1000 W through February; room 2
        // heats at 500 W every day. One day of 1000 W is 24000 Wh = 0.0864 GJ.
        var df = Load("date and time,shl-r01,lhl-r01,shl-r02",
            Rows(Jan1, Day, 59, (_, t) => (t.Month == 1 ? "1000,100" : "-1000,0") + ",500")).DataFrame;

        var loads = TimeSeriesDataFactory.CreateMonthlyHeatLoadData(df, Prefixes("Sensible Heat", "Latent Heat"), true);

        // Loads are monthly sums in GJ. Unlike CreateHeatingAndCoolingLoadData, cooling keeps its
        // negative sign.
        var room1 = loads.Rooms.Single(r => r.No == 1).MonthlyLoads;
        Assert.Equal([(2023, 1), (2023, 2)], room1.Select(m => (m.Year, m.Month)));
        Assert.Equal(31 * 0.0864, room1[0].HeatingSensibleLoad, 9);
        Assert.Equal(31 * 0.00864, room1[0].HeatingLatentLoad, 9);
        Assert.Equal(-28 * 0.0864, room1[1].CoolingSensibleLoad, 9);

        // Totals add only the listed rooms. January heating is 31 x 0.0864 from room 1 plus 31 x
        // 0.0432 from room 2, and February heating comes from room 2 alone.
        var both = TimeSeriesDataFactory.CalcMonthlyTotalLoads(loads, [1, 2]);
        Assert.Equal(31 * 0.0864 + 31 * 0.0432, both[0].HeatingSensibleLoad, 9);
        Assert.Equal(28 * 0.0432, both[1].HeatingSensibleLoad, 9);
        var onlyRoom2 = TimeSeriesDataFactory.CalcMonthlyTotalLoads(loads, [2]);
        Assert.Equal(31 * 0.0432, onlyRoom2[0].HeatingSensibleLoad, 9);
        // Room 2 never cools, so its cooling total is exactly zero.
        Assert.Equal(0, onlyRoom2[1].CoolingSensibleLoad);

        // The annual total adds the monthly totals: 31 heating days of room 1 and 59 of room 2.
        var annual = TimeSeriesDataFactory.CalcAnnualTotalLoad(both);
        Assert.Equal(31 * 0.0864 + 59 * 0.0432, annual.HeatingSensibleLoad, 9);
        Assert.Equal(-28 * 0.0864, annual.CoolingSensibleLoad, 9);
        Assert.Equal(31 * 0.00864, annual.HeatingLatentLoad, 9);
    }

    [Fact]
    public void PeriodicHeatLoad_IntegratesEachPeriodInclusively()
    {
        // 1,000,000 W for one hour is 3.6 GJ.
        var shl = new[] { 1000000, 1000000, 1000000, -2000000, -2000000, -2000000 };
        // Room 1 heats at 1 MW in hours 0 to 2 and cools at 2 MW in hours 3 to 5. Room 2 heats at
        // 1 MW every hour.
        var ts = Load("date and time,shl-r01,shl-r02", Rows(Jan1, Hour, 6, (i, _) => $"{shl[i]},1000000"));

        // Both ends of a period are included. 0 h to 2 h covers three rows, giving 3 x 3.6 = 10.8
        // GJ, and 3 h to 5 h covers three rows, giving 3 x 7.2 = 21.6 GJ.
        var loads = TimeSeriesDataFactory.CreatePeriodicHeatLoadData(ts, Prefixes("Sensible Heat"),
            new Period(Jan1, Jan1.AddHours(2)), new Period(Jan1.AddHours(3), Jan1.AddHours(5)));

        var heating = loads.HeatingPeriodLoad!.Rooms.Single(r => r.No == 1).HeatLoad!;
        // Rounding to nine places absorbs floating-point error in the sums. This method returns
        // cooling as a positive value.
        Assert.Equal([10.8, 0], new[] { heating.HeatingSensibleLoad, heating.CoolingSensibleLoad }.Select(v => Math.Round(v, 9)));
        var cooling = loads.CoolingPeriodLoad!.Rooms.Single(r => r.No == 1).HeatLoad!;
        Assert.Equal([0, 21.6], new[] { cooling.HeatingSensibleLoad, cooling.CoolingSensibleLoad }.Select(v => Math.Round(v, 9)));

        Assert.Equal(6 * 3.6, TimeSeriesDataFactory.CalcPeriodicTotalLoad(loads.HeatingPeriodLoad, [1, 2]).HeatingSensibleLoad, 9);
        // Room 9 has no columns and adds nothing, so only room 2's 3 x 3.6 GJ remains.
        Assert.Equal(3 * 3.6, TimeSeriesDataFactory.CalcPeriodicTotalLoad(loads.HeatingPeriodLoad, [2, 9]).HeatingSensibleLoad, 9);
    }

    [Fact]
    public void CreateIntegratedLoadData_SplitsLoadsByAirConditioningMode()
    {
        // Rows 0 and 1 heat (mode 1), rows 2 and 3 cool (mode 2), row 4 is off.
        var aco = new[] { 1, 1, 2, 2, 0 };
        var vhl = new[] { 1000000, -1000000, 2000000, -2000000, 5000000 };
        var thl = new[] { -1000000, 1000000, 0, 0, 5000000 };
        var shg = new[] { 1000000, 0, 1000000, 1000000, 5000000 };
        var ts = Load("date and time,aco-r01,vhl-r01,thl-r01,shg-r01",
            Rows(Jan1, Hour, 5, (i, _) => $"{aco[i]},{vhl[i]},{thl[i]},{shg[i]}"));

        // The period spans all five rows, yet row 4 (mode 0) adds none of its 5 MW values, so the
        // mode decides which rows count.
        var loads = TimeSeriesDataFactory.CreateIntegratedLoadData(ts,
            Prefixes("Ventilation Load", "Transmitted Heat Load", "Solar Heat Gain"), new Period(Jan1, Jan1.AddHours(4)));

        var heating = Assert.Single(loads.HeatingPeriodLoad!.Rooms).HeatLoad!;
        // In heating rows 0 and 1, ventilation +1 MW and -1 MW give 3.6 and -3.6 GJ, and
        // transmission gives the same in reverse order. Solar is 1 MW + 0 = 3.6 GJ. Negative parts
        // keep their sign.
        Assert.Equal([3.6, -3.6, 3.6, -3.6, 3.6],
            new[] { heating.VentilationPositiveLoad, heating.VentilationNegativeLoad, heating.HeatTransPositiveLoad, heating.HeatTransNegativeLoad, heating.SolarLoad }.Select(v => Math.Round(v, 9)));
        var cooling = Assert.Single(loads.CoolingPeriodLoad!.Rooms).HeatLoad!;
        // Cooling rows 2 and 3 double the ventilation to 7.2 and -7.2 GJ and have no transmission.
        // Two 1 MW solar hours give 7.2 GJ.
        Assert.Equal([7.2, -7.2, 0, 0, 7.2],
            new[] { cooling.VentilationPositiveLoad, cooling.VentilationNegativeLoad, cooling.HeatTransPositiveLoad, cooling.HeatTransNegativeLoad, cooling.SolarLoad }.Select(v => Math.Round(v, 9)));
    }

    [Fact]
    public void AnnualCsvDataFactory_LoadCsvData_ColumnsByHeader()
    {
        var path = Write("date and time,otm", ["2023-01-01 00:00,1.5", "2023-01-01 01:00,n/a"]);

        var data = AnnualCsvDataFactory.LoadCsvData(path);

        // Keys are the header cells as written, not renamed as Load renames them. Dates become
        // DateTime and numbers become double, and a cell that parses as neither stays a string.
        Assert.Equal(["date and time", "otm"], data.Keys);
        Assert.Equal(new object[] { Jan1, Jan1.AddHours(1) }, data["date and time"]);
        Assert.Equal(new object[] { 1.5, "n/a" }, data["otm"]);
    }

    [Fact]
    public void TimeSeriesDataFactory00_LoadAndDailyAverages()
    {
        var path = Write("date and time,otm,orh",
            ["2023-01-01 00:00,1,x", "2023-01-01 12:00,3,40", "2023-01-02 00:00,10,60", "not a date,99,99"]);

        var ts = TimeSeriesDataFactory00.Load(path);
        // The row whose date does not parse is dropped, and the unreadable orh cell x becomes NaN.
        Assert.Equal([Jan1, Jan1.AddHours(12), Jan1.AddDays(1)], ts.DateTimes);
        Assert.True(double.IsNaN(ts.DataColumnsDic["orh"][0]));

        var days = TimeSeriesDataFactory00.GetDailyAverages(ts);
        Assert.Equal([Jan1, Jan1.AddDays(1)], days.Select(d => d.Date));
        // Daily averages skip NaN: on 1 January, otm is (1 + 3) / 2 = 2 and orh is 40 alone.
        Assert.Equal((2.0, 40.0), (days[0].Averages["otm"], days[0].Averages["orh"]));
        Assert.Equal((10.0, 60.0), (days[1].Averages["otm"], days[1].Averages["orh"]));
    }
}
