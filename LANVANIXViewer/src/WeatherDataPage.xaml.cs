/*
 * Code-behind for the weather data page; it only loads the XAML.
 */
using System.Windows.Controls;

namespace LANVANIXViewer;

internal partial class WeatherDataPage : Page
{
	public WeatherDataPage()
	{
		this.InitializeComponent();
	}
}
