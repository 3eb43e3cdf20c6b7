/*
 * Keeps one page per type. The first NavigateTo for a type builds the page and its view model
 * through CreatePage, and later calls reuse that instance, so a page keeps its loaded file and
 * charts while the user is elsewhere. Each call raises Navigating with the type before the frame
 * navigates. Only the view models of the dashboard and the two group pages receive this service.
 */
using System.Windows.Controls;
using LANVANIXViewer.ViewModels;
using LANVANIXViewer.Views;

namespace LANVANIXViewer.Navigation;

/// <summary>
/// Creates each page once, with its view model, keeps it, and shows it in the main window's frame.
/// </summary>
public class NavigationService(Frame frame) : INavigationService
{
  /// <summary>
  /// Never emptied, so each page that is created lives as long as the service.
  /// </summary>
  private readonly Dictionary<Type, Page> pages = [];

  public event EventHandler<NavigatingEventArgs>? Navigating;

  public void NavigateTo(Type pageType)
  {
    if (!pages.TryGetValue(pageType, out var page))
    {
      page = CreatePage(pageType);
      pages[pageType] = page;
    }
    // Raised after the page exists but before the frame shows it; MainWindow compares the type
    // with its menu tags.
    Navigating?.Invoke(this, new NavigatingEventArgs(pageType));
    frame.Navigate(page);
  }

  /// <summary>
  /// Matches on the type's simple Name. Any other name throws ArgumentException before pages is
  /// written, so nothing is cached for it. WeatherDataPage gets its view model through DataContext
  /// instead of its constructor, and SettingsPage gets none here.
  /// </summary>
  private Page CreatePage(Type pageType) => pageType.Name switch
  {
    nameof(DashboardPage) => new DashboardPage(new DashboardPageViewModel(this)),
    nameof(WeatherDataPage) => new WeatherDataPage { DataContext = new WeatherDataPageViewModel(this) },
    nameof(AnnualPage) => new AnnualPage(new AnnualPageViewModel()),
    nameof(DailyAveragePage) => new DailyAveragePage(new DailyAveragePageViewModel()),
    nameof(BoxPlotPage) => new BoxPlotPage(new BoxPlotPageViewModel()),
    nameof(ClimographPage) => new ClimographPage(new ClimographPageViewModel()),
    nameof(WindRosePage) => new WindRosePage(new WindRosePageViewModel()),
    nameof(ResultAnalysisPage) => new ResultAnalysisPage(new ResultAnalysisPageViewModel(this)),
    nameof(RoomTempAndHumidityPage) => new RoomTempAndHumidityPage(new RoomTempAndHumidityPageViewModel()),
    nameof(HeatingAndCoolingLoadPage) => new HeatingAndCoolingLoadPage(new HeatingAndCoolingLoadPageViewModel()),
    nameof(PMVSETPage) => new PMVSETPage(new PMVSETPageViewModel()),
    nameof(HeatmapPage) => new HeatmapPage(new HeatmapPageViewModel()),
    nameof(ResultBoxPlotPage) => new ResultBoxPlotPage(new ResultBoxPlotPageViewModel()),
    nameof(MonthlyHeatLoadPage) => new MonthlyHeatLoadPage(new MonthlyHeatLoadPageViewModel()),
    nameof(PeriodicHeatLoadPage) => new PeriodicHeatLoadPage(new PeriodicHeatLoadPageViewModel()),
    nameof(IntegratedLoadPage) => new IntegratedLoadPage(new IntegratedLoadPageViewModel()),
    nameof(SettingsPage) => new SettingsPage(),
    _ => throw new ArgumentException($"There is no page {pageType.Name}.", nameof(pageType))
  };
}
