/*
 * Holds the fixed catalogue of pages that the navigation cards show. There are two named groups,
 * each a list of ControlInfoDataItem giving a caption, a description and a page type, plus one
 * card per group that opens the group's own page. Every page type listed here has a case in
 * NavigationService.CreatePage. One shared instance is reached through Instance.
 */
using LANVANIXViewer.Views;

namespace LANVANIXViewer.Models;

/// <summary>
/// The viewer's pages by group, as the navigation cards show them.
/// </summary>
public class ControlsInfoDataSource
{
    /// <summary>
    /// Created once, when the type is first used; every caller then shares these same lists.
    /// </summary>
    public static ControlsInfoDataSource Instance { get; } = new();

    /// <summary>
    /// The keys are the group captions. GetControlsInfo looks lists up by these exact strings,
    /// which match the captions that GetGroupedControlsInfo returns.
    /// </summary>
    private readonly Dictionary<string, List<ControlInfoDataItem>> groups = new()
    {
        ["Weather Data"] =
        [
            new("Annual", "Charts time-series of temperature, humidity, solar/atmospheric radiation, wind direction and speed.", typeof(AnnualPage)),
            new("Daily Average", "Charts annual trends of daily mean, max, min weather values and solar radiation.", typeof(DailyAveragePage)),
            new("Box Plot", "Monthly box plots of temperature, relative and absolute humidity.", typeof(BoxPlotPage)),
            new("Climograph", "Charts site-specific climate to support comfort analysis and design considerations across regions.", typeof(ClimographPage)),
            new("Wind Rose", "Charts annual and monthly wind direction and speed frequency by azimuth.", typeof(WindRosePage)),
        ],
        ["Result Analysis"] =
        [
            new("Room Temp and Humidity", "Charts time-series of room temperature, humidity, and surface temperature.", typeof(RoomTempAndHumidityPage)),
            new("Heating and Cooling Load", "Charts sensible/latent heating and cooling loads over time for selected rooms.", typeof(HeatingAndCoolingLoadPage)),
            new("PMV/SET", "Charts time-series of PMV and SET* for room-level comfort assessment.", typeof(PMVSETPage)),
            new("Heatmap", "Annual heat map of indoor temperature, humidity, PMV, and SET* for thermal comfort assessment.", typeof(HeatmapPage)),
            new("Result Box Plot", "Monthly boxplots of room temperature and humidity for indoor thermal analysis.", typeof(ResultBoxPlotPage)),
            new("Monthly Heat Load", "Charts monthly/annual sensible and latent heating and cooling loads per room or building.", typeof(MonthlyHeatLoadPage)),
            new("Periodic Heat Load", "Charts total sensible and latent heating/cooling loads over selected periods.", typeof(PeriodicHeatLoadPage)),
            new("Integrated Load", "Charts integrated heating/cooling loads from transmission, solar gain, and ventilation.", typeof(IntegratedLoadPage)),
        ],
    };

    /// <summary>
    /// Returns the stored list itself, not a copy, so anything added through it is seen by later
    /// callers. A group name that is not a key throws KeyNotFoundException.
    /// </summary>
    public ICollection<ControlInfoDataItem> GetControlsInfo(string group) => groups[group];

    /// <summary>
    /// One card per group, opening the group's page.
    /// </summary>
    public ICollection<ControlInfoDataItem> GetGroupedControlsInfo() =>
    [
        new("Weather Data", "Charting weather data.", typeof(WeatherDataPage)),
        new("Result Analysis", "Analyze and chart the results.", typeof(ResultAnalysisPage)),
    ];
}
