/*
 * Gathers the data for one numbered room. It holds monthly and aggregate loads, and series keyed
 * by name or held as separate heat-load and zone collections. It also holds surface temperature
 * series and an optional BoxPlot summary. Only MonthlyLoads starts non-null; every other
 * collection and dictionary is null until assigned.
 */
using System.Collections.ObjectModel;

namespace LANVANIX.CSVParser.Models;
public class Room
{
    public int No { get; set; }
    public List<MonthlyLoad> MonthlyLoads { get; set; } = [];
    public HeatLoad? HeatLoad { get; set; }
    public Dictionary<string, ObservableCollection<DoubleValue>> TimeSeriesDataDic { get; set; }

    #region Heat Loads

    public ObservableCollection<DoubleValue> HeatingSensibleLoad { get; set; }
    public ObservableCollection<DoubleValue> HeatingLatentLoad { get; set; }
    public ObservableCollection<DoubleValue> CoolingSensibleLoad { get; set; }
    public ObservableCollection<DoubleValue> CoolingLatentLoad { get; set; }
    #endregion

    #region Zone measurements
    public ObservableCollection<DoubleValue> Temperature { get; set; }
    public ObservableCollection<DoubleValue> RelHumidity { get; set; }
    public ObservableCollection<DoubleValue> AbsHumidity { get; set; }
    /// <summary>
    /// PMV and SET are declared nullable, so callers must check them before use.
    /// </summary>
    public ObservableCollection<DoubleValue>? PMV { get; set; }
    public ObservableCollection<DoubleValue>? SET { get; set; }
    #endregion

    #region Surface Temperatures
    public Dictionary<string, ObservableCollection<DoubleValue>> SurfaceTempDic { get; set; }
    #endregion

    #region Box Plots

    public BoxPlot? BoxPlot { get; set; }

    #endregion 
}
