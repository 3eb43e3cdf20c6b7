// Plain stand-in for DevExpress core WPF types (not served here): message boxes hand on to WPF's
// MessageBox, the wait indicator is a plain ContentControl, and ViewModelSource returns the object
// its factory makes.
namespace DevExpress.Xpf.Core
{
    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
            => MessageBox.Show(messageBoxText, caption, button, icon);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
            => MessageBox.Show(owner, messageBoxText, caption, button, icon);
    }

    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty = DependencyProperty.Register(
            nameof(DeferedVisibility), typeof(bool), typeof(WaitIndicator), new PropertyMetadata(false));

        public bool DeferedVisibility
        {
            get => (bool)GetValue(DeferedVisibilityProperty);
            set => SetValue(DeferedVisibilityProperty, value);
        }

        public Orientation ContentOrientation { get; set; }
    }
}

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>(Func<T> factory) => factory();
    }
}
