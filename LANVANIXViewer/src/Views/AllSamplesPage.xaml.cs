/*
 * Hosts the all-samples page, keeping the injected view model in ViewModel and binding the page to
 * itself so XAML reaches it through that property.
 */
using System.Windows.Controls;

using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    public partial class AllSamplesPage : Page
    {
        public AllSamplesPageViewModel ViewModel { get; }

        public AllSamplesPage(AllSamplesPageViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            DataContext = this;
        }
    }
}
