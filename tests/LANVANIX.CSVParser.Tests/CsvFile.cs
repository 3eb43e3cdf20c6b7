using System.Globalization;
using LANVANIX.CSVParser.Models;

// TimeSeriesDataFactory.Load empties one shared temp folder on every call, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANVANIX.CSVParser.Tests;

/// <summary>
/// Writes the small CSV files the tests load, in the LANVANIX layout: the date column first, then
/// the columns the test names.
/// </summary>
internal static class CsvFile
{
    public static readonly DateTime Jan1 = new(2023, 1, 1);

    public static string Write(string header, IEnumerable<string> rows)
    {
        var folder = Path.Combine(Path.GetTempPath(), "lanvanix-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, "case.csv");
        File.WriteAllLines(path, rows.Prepend(header));
        return path;
    }

    /// <summary>
    /// One row per step from start, each "yyyy-MM-dd HH:mm" followed by the cells values(i, time) gives.
    /// </summary>
    public static IEnumerable<string> Rows(DateTime start, TimeSpan step, int count, Func<int, DateTime, string> values)
        => Enumerable.Range(0, count).Select(i => start + step * i)
            .Select((t, i) => t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + "," + values(i, t));

    public static TimeSeriesData Load(string header, IEnumerable<string> rows)
        => TimeSeriesDataFactory.Load(Write(header, rows));
}
