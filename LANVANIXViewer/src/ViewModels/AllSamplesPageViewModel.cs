namespace LANVANIXViewer.ViewModels;

/// <summary>
/// The view model AllSamplesPage takes; the page shows nothing of it.
/// </summary>
public partial class AllSamplesPageViewModel : ObservableObject
{
}
