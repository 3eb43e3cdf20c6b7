using System.Collections.ObjectModel;

namespace LANVANIX.CSVParser.Models;

public class BoxPlot
{
    // Constructor ensures all collections are non-null.
    public BoxPlot()
    {
        Temperature = new ObservableCollection<BoxPlotData>();
        RelHumidity = new ObservableCollection<BoxPlotData>();
        AbsHumidity = new ObservableCollection<BoxPlotData>();
        SurfaceTempDic = new Dictionary<string, ObservableCollection<BoxPlotData>>();
    }

    public ObservableCollection<BoxPlotData> Temperature { get; set; }
    public ObservableCollection<BoxPlotData> RelHumidity { get; set; }
    public ObservableCollection<BoxPlotData> AbsHumidity { get; set; }

    /// <summary>
    /// Each key is a surface name (e.g. floor, ceiling, wall_0, etc.)
    /// and each value is a collection of boxplot statistics computed for each row (room).
    /// </summary>
    public Dictionary<string, ObservableCollection<BoxPlotData>> SurfaceTempDic { get; set; }
}

public class BoxPlotData
{
    /// <summary>
    /// The Argument represents the room (or category) this boxplot is for.
    /// </summary>
    public string Argument { get; }
    public double Min { get; }
    public double Q1 { get; }
    public double Median { get; }
    public double Q3 { get; }
    public double Max { get; }
    public double Mean { get; }
    public List<double> Outliers { get; }

    /// <summary>
    /// Sorts the caller's list in place, so the caller sees it reordered. An empty list makes Min
    /// and Max throw. Outliers holds the values below Q1 - 1.5 IQR or above Q3 + 1.5 IQR.
    /// </summary>
    public BoxPlotData(string category, List<double> values)
    {
        Argument = category;
        values.Sort();

        Min = values.Min();
        Max = values.Max();

        Q1 = GetPercentile(values, 25);
        Median = GetPercentile(values, 50);
        Q3 = GetPercentile(values, 75);
        Mean = values.Average();
        Outliers = values.Where(v => v < Q1 - 1.5 * (Q3 - Q1) || v > Q3 + 1.5 * (Q3 - Q1)).ToList();
    }

    /// <summary>
    /// Computes the percentile for a sorted list of values.
    /// </summary>
    /// <param name="values">A sorted list of numbers.</param>
    /// <param name="percentile">Percentile to compute (0-100).</param>
    /// <returns>The value at the given percentile.</returns>
    private double GetPercentile(List<double> values, int percentile)
    {
        int n = values.Count;
        // Linear interpolation between closest ranks. For example, with 5 values and the 25th
        // percentile, 0.25 * 4 = 1.0, which gives values[1] exactly.
        double positionIndex = (percentile / 100.0) * (n - 1);
        int floorIndex = (int)positionIndex;
        int ceilIndex = floorIndex + 1;

        // Reached only at the 100th percentile, or when there is a single value; for n = 1 every
        // percentile returns values[0].
        if (ceilIndex >= n)
        {
            // If the ceiling index is out of bounds, return the last value.
            return values[floorIndex];
        }

        // Compute the fractional part
        double fraction = positionIndex - floorIndex;
        return values[floorIndex] + fraction * (values[ceilIndex] - values[floorIndex]);
    }
}
