/*
 * Year-and-month key for monthly totals that compares by value, so separately created keys for the
 * same month reach the same dictionary entry.
 */
namespace LANVANIX.CSVParser.Models
{
    // 月別集計用のキー（年月）
    public class YearMonthKey
    {
        public int Year { get; set; }
        public int Month { get; set; }

        public override bool Equals(object? obj)
        {
            if (obj is YearMonthKey other)
            {
                return Year == other.Year && Month == other.Month;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same pair that Equals compares, so equal keys always hash alike.
            return (Year, Month).GetHashCode();
        }
    }
}
