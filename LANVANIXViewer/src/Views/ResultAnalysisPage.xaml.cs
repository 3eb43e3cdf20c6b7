using System.Windows.Controls;

using LANVANIXViewer.ViewModels;


namespace LANVANIXViewer.Views
{
    /// <summary>
    /// ResultAnalysisPage.xaml に対する相互作用ロジック
    /// </summary>
    public partial class ResultAnalysisPage : Page
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public ResultAnalysisPageViewModel ViewModel { get; }

        public ResultAnalysisPage(ResultAnalysisPageViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
            // The page, not the view model, is the DataContext, so every binding in the XAML must
            // begin with the ViewModel property.
            DataContext = this;
        }

    } // End of class ResultAnalysisPage
} // End of namespace LANVANIXViewer.Views
