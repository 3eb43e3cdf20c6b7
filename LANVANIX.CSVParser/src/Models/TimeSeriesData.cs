using Microsoft.Data.Analysis;
using System.Collections.ObjectModel;

namespace LANVANIX.CSVParser.Models;

public class TimeSeriesData
{
    public TimeSeriesData()
    {
        // The collections start empty rather than null. DataFrame itself starts null, which the
        // date getters guard against.
        DateTimes = new ObservableCollection<DateTime>();
        DataColumnsDic = new Dictionary<string, ObservableCollection<DoubleValue>>();
    }

    #region Properties

    /// <summary>
    /// [Weather station data] Points of time in the input/output data of LANVANIX.
    /// </summary>
    public ObservableCollection<DateTime> DateTimes { get; set; }

    /// <summary>
    /// [Weather station data] Numeric input/output data per unit time of LANVANIX.
    /// </summary>
    public Dictionary<string, ObservableCollection<DoubleValue>> DataColumnsDic { get; set; }

    #region DataFrame Relevant

    /// <summary>
    /// [Weather station data] DataFrame which holds simulation results of LANVANIX.
    /// </summary>
    public DataFrame DataFrame { get; set; }
    
    public DateTime? StartDate
    {
        get
        {
            if (DataFrame is null || DataFrame.Rows.Count == 0)
                return null;

            // This assumes a column named "DateTime" holding DateTime values in chronological
            // order. The first row is taken as the start.
            return ((DateTime)DataFrame["DateTime"][0]);
        }
    }

    public DateTime? EndDate
    {
        get
        {
            if (DataFrame is null || DataFrame.Rows.Count == 0)
                return null;

            // The last row is taken as the end, so this also relies on the rows being sorted by
            // time.
            return ((DateTime)DataFrame["DateTime"][DataFrame.Rows.Count - 1]);
        }
    }

    public double? TimeStep
    {
        get
        {
            if (DataFrame is null || DataFrame.Rows.Count == 0)
                return null;

            // Recomputed on every access; it returns null when no rows are loaded.
            return Utility.CalcTimeInterval(DataFrame);
        }
    }

    #endregion

    #endregion
}
