/*
 * Groups one file's rooms, monthly totals and time series under a stack group name. Only Rooms
 * starts non-null.
 */
namespace LANVANIX.CSVParser.Models;

public class MonthlyLoadCase
{
    public string FilePath { get; set; }
    public string StackGroupName { get; set; }
    public List<Room> Rooms { get; set; } = [];
    public List<MonthlyLoad> MonthlyTotalLoads { get; set; }
    public TimeSeriesData TimeSeriesData { get; set; }
}
