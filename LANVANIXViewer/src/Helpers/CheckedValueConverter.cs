using System.Globalization;
using System.Windows.Data;

namespace LANVANIXViewer.Helpers
{
    /// <summary>
    /// Checks a radio button when the bound value is the one its ConverterParameter names ("True",
    /// "False" or an enum member), and sets that value when the button is checked.
    /// </summary>
    public sealed class CheckedValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value?.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not true) return Binding.DoNothing;
            return targetType.IsEnum
                ? Enum.Parse(targetType, (string)parameter)
                : System.Convert.ChangeType(parameter, targetType, CultureInfo.InvariantCulture);
        }
    }
}
