/*
 * Holds one numeric value with its date and time of day kept separately.
 */
namespace LANVANIX.CSVParser.Models;

public class CellData
{
    public DateOnly Date { get; set; }
    public TimeOnly Hour { get; set; }
    public double Value { get; set; }
}
