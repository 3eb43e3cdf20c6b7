namespace LANVANIXViewer.Models;

/// <summary>
/// One navigation card: the page's caption, its description and the page type it opens.
/// </summary>
public class ControlInfoDataItem(string caption, string content, Type controlType)
{
    public string Caption { get; } = caption;
    public string Content { get; } = content;
    public Type ControlType { get; } = controlType;
}
