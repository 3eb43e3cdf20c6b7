/*
 * Carries a page type, set by the constructor or afterwards, for navigation event handlers.
 */
namespace LANVANIXViewer.Navigation;

public class NavigatingEventArgs
{
  public Type PageType { get; set; }

  public NavigatingEventArgs()
  {
  }

  public NavigatingEventArgs(Type pageType)
  {
    PageType = pageType;
  }
}
