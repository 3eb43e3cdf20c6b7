/*
 * Holds one file's optional time series and its separate heating and cooling period loads under a
 * stack group name.
 */
namespace LANVANIX.CSVParser.Models;

public class PeriodicLoadCase
{
    public string FilePath { get; set; }
    public string StackGroupName { get; set; }
    public TimeSeriesData? TimeSeriesData { get; set; }
    public PeriodicLoad? HeatingPeriodLoad { get; set; }
    public PeriodicLoad? CoolingPeriodLoad { get; set; }
}
