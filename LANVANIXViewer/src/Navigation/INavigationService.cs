namespace LANVANIXViewer.Navigation;

/// <summary>
/// Shows the page of the given type in the main window.
/// </summary>
public interface INavigationService
{
  void NavigateTo(Type pageType);
}
