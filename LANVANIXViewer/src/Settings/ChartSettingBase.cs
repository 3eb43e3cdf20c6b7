using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LANVANIXViewer.Settings
{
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
