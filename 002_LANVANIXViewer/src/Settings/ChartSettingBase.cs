using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LANVANIXViewer.Settings
{
    /// <summary>
    /// new FontSize() below is the enum default, Small, the first member.
    /// </summary>
    public enum FontSize
    {
        Small,
        Medium,
        Large
    };
    public abstract partial class ChartSettingBase : ObservableValidator
    {
        #region 文字サイズ
        /// <summary>
        /// フォントサイズ種類
        /// </summary>
        [ObservableProperty]
        private FontSize _fontSize = new FontSize();
        #endregion
    }
}
