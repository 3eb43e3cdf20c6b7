/*
 * Small interfaces, each naming one flag or one group of bounds. Code can reach the same setting
 * on any chart settings class that implements one of them, whatever the class. Each range pair has
 * a Max and a Min, but nothing here enforces their order.
 */
namespace LANVANIXViewer.Settings;

// What the chart settings classes share, each under the same name in every class that implements it.

public interface INavigation
{
    bool XNavigation { get; set; }
}

public interface ITooltip
{
    bool ShowTooltip { get; set; }
}

public interface ILegend
{
    bool ShowLegend { get; set; }
}

/// <summary>
/// Six dates in three start/end pairs: limits, whole range and visual range. Only the names pair
/// them.
/// </summary>
public interface IDateTimeRange
{
    DateTime WholeRangeStartLimit { get; set; }
    DateTime WholeRangeEndLimit { get; set; }
    DateTime WholeRangeStart { get; set; }
    DateTime WholeRangeEnd { get; set; }
    DateTime VisualRangeStart { get; set; }
    DateTime VisualRangeEnd { get; set; }
}

public interface IAmbientRange
{
    double AmbientMax { get; set; }
    double AmbientMin { get; set; }
}

public interface IRelHumidityRange
{
    double RelHumidityMax { get; set; }
    double RelHumidityMin { get; set; }
}

public interface IAbsHumidityRange
{
    double AbsHumidityMax { get; set; }
    double AbsHumidityMin { get; set; }
}

public interface ISolarRadiationRange
{
    double SolarRadiationMax { get; set; }
    double SolarRadiationMin { get; set; }
}

public interface IWindSpeedRange
{
    double WindSpeedMax { get; set; }
    double WindSpeedMin { get; set; }
}

public interface IMonthlyDataFilter
{
    bool FullMonthCoverage { get; set; }
    int FixedDaysThreshold { get; set; }
}
