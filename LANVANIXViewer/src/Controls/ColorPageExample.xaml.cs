/*
 * Defines a user control that takes a title, a description and one UI element as its example
 * content. All three are dependency properties, so markup can set them, bind them or style against
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LANVANIXViewer.Controls
{
    /// <summary>
    /// Lets markup place a single element directly between the control's tags; the XAML parser
    /// assigns it to ExampleContent instead of the user control's own Content.
    /// </summary>
    [ContentProperty("ExampleContent")]
    public class ColorPageExample : UserControl
    {
        public readonly static DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(ColorPageExample),
            new PropertyMetadata(""));
        public readonly static DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(ColorPageExample),
            new PropertyMetadata(""));
        public readonly static DependencyProperty ExampleContentProperty = DependencyProperty.Register(nameof(ExampleContent), typeof(UIElement), typeof(ColorPageExample),
            new PropertyMetadata(null));

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public UIElement ExampleContent
        {
            get { return (UIElement)GetValue(ExampleContentProperty); }
            set { SetValue(ExampleContentProperty, value); }
        }
    }
}
