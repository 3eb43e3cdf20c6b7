/*
 * Hosts the dashboard page, storing the injected view model in ViewModel and making the page its
 * own DataContext for XAML bindings.
 */
using System.Windows.Controls;

using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    public partial class  DashboardPage : Page
    {
        public DashboardPage(DashboardPageViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            this.DataContext = this;
        }
        public DashboardPageViewModel ViewModel { get; }
    }
}
