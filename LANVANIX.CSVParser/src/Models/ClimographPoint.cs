/*
 * Holds one month number with its RH and Tamb values as one point.
 */
namespace LANVANIX.CSVParser.Models;

public class ClimographPoint
{
    public int Month { get; set; }
    public double RH { get; set; }
    public double Tamb { get; set; }
}
