namespace LANVANIX.CSVParser.Models;

/// <summary>
/// Both ends are inclusive, so a range ending on a date must include that whole day.
/// </summary>
public class Period
{
        
        /// <summary>
        /// Construct a new Period for heating or cooling periods.
        /// </summary>
        /// <param name="PeriodRangeStart">Start date of the period (note this is inclusive of the date given).</param>
        /// <param name="PeriodRangeEnd">The end date of the period (not this is also INCLUSIVE of the date given).</param>
        public Period(DateTime PeriodRangeStart, DateTime PeriodRangeEnd)
        {
                StartDate = PeriodRangeStart;
                EndDate = PeriodRangeEnd;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
}
