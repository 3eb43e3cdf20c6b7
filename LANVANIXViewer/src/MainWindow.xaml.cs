/*
 * Restores the window's size, position and maximized state from Settings.Settings.Instance, and
 * writes them back and saves when the window closes. One NavigationService shows pages in the
 * frame. Before each page change, its Navigating handler checks the menu item at any depth whose
 * Tag equals the new page type and unchecks all others. The handler is attached before the
 * dashboard is opened, so the dashboard's item is checked too.
 */
using System.ComponentModel;
using System.Windows.Controls;
using LANVANIXViewer.Navigation;
using LANVANIXViewer.Views;

namespace LANVANIXViewer;

/// <summary>
/// The menu of the viewer's pages and the frame that shows the current one; the window keeps its
/// size, position and maximized state in the settings.
/// </summary>
public partial class MainWindow : Window
{
    private readonly NavigationService navigationService;

    public MainWindow()
    {
        InitializeComponent();

        var settings = Settings.Settings.Instance;
        Width = settings.WindowWidth;
        Height = settings.WindowHeight;
        // The position is applied only when both Left and Top were stored; otherwise the XAML
        // startup location stays.
        if (settings.WindowLeft is double left && settings.WindowTop is double top)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = left;
            Top = top;
        }
        if (settings.WindowIsMaximized)
            WindowState = WindowState.Maximized;

        navigationService = new NavigationService(frame);
        navigationService.Navigating += (_, e) =>
        {
            foreach (var item in MenuItems(menu.Items))
                item.IsChecked = Equals(item.Tag, e.PageType);
        };
        navigationService.NavigateTo(typeof(DashboardPage));
    }

    /// <summary>
    /// Walks the menu depth-first, putting each item before its children, so that submenu items are
    /// found too; entries that are not MenuItems are skipped.
    /// </summary>
    private static IEnumerable<MenuItem> MenuItems(ItemCollection items)
        => items.OfType<MenuItem>().SelectMany(item => MenuItems(item.Items).Prepend(item));

    private void Menu_Click(object sender, RoutedEventArgs e)
    {
        // Clicks bubble up from any item, so items without a Type in Tag, such as parent menus,
        // fall through and do nothing.
        if (e.OriginalSource is MenuItem { Tag: Type pageType })
            navigationService.NavigateTo(pageType);
    }

    private void Window_Closing(object? sender, CancelEventArgs e)
    {
        var settings = Settings.Settings.Instance;
        settings.WindowIsMaximized = WindowState == WindowState.Maximized;
        // RestoreBounds holds the normal-state bounds even while the window is maximized, so a
        // later restore is not the full screen size. Width and height are cut to whole numbers.
        settings.WindowWidth = (int)RestoreBounds.Width;
        settings.WindowHeight = (int)RestoreBounds.Height;
        settings.WindowLeft = RestoreBounds.Left;
        settings.WindowTop = RestoreBounds.Top;
        settings.Save();
    }
}
