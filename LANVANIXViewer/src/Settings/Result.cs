/*
 * Groups one settings object for each result chart into a single observable container, so the
 * whole set can be bound or replaced as one unit.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings;

public partial class Result : ObservableObject
{
    /// <summary>
    /// Each entry starts as a fresh default instance, so none is null after construction.
    /// </summary>
    [ObservableProperty] private RoomTempAndHumidity _roomTempAndHumidity = new();
    [ObservableProperty] private HeatingAndCoolingLoad _heatingAndCoolingLoad = new();
    [ObservableProperty] private PMVSET _pMVSET = new();
    [ObservableProperty] private Heatmap _heatmap = new();
    [ObservableProperty] private ResultBoxPlot _resultBoxPlot = new();
    [ObservableProperty] private MonthlyHeatLoad _monthlyHeatLoad = new();
    [ObservableProperty] private PeriodicHeatLoad _periodicHeatLoad = new();
    [ObservableProperty] private IntegratedLoad _integratedLoad = new();
}
