/*
 * Concrete AbstractValue built either from a date-time and number, or empty.
 */
namespace LANVANIX.CSVParser.Models;

public class DoubleValue : AbstractValue
{
    public DoubleValue(DateTime dt, double val)
    {
        DateTime = dt;
        Value = val;
    }
    public DoubleValue() { }
}
