/*
 * Base shape for a numeric reading paired with its date and time.
 */
namespace LANVANIX.CSVParser.Models;

public abstract class AbstractValue
{
    public double Value { get; set; }
    public DateTime DateTime { get; set; }
}
