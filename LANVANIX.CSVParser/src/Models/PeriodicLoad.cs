/*
 * Pairs per-room data with an optional total HeatLoad for one period.
 */
namespace LANVANIX.CSVParser.Models;
public class PeriodicLoad
{
        public List<Room> Rooms { get; set; } = [];
        public HeatLoad? TotalHeatLoad { get; set; }
}
