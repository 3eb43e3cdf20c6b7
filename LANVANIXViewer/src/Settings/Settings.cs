/*
 * Keeps the viewer's application settings in one lazily created instance, loaded from a JSON file
 * under the local application data folder on the first read of Instance. LoadSettings also records
 * the file path in a static field, which Save uses to write the current values back as indented
 * JSON. Nested settings groups are observable properties and are serialized along with the flat
 * values. The animation option list and the derived enabled flag are left out of the JSON. Any
 * read or parse failure falls back to default values, and save failures are written to the console
 * instead of being thrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Xpf.Charts;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LANVANIXViewer.Settings
{
    public partial class Settings : ObservableObject
    {
        /// <summary>
        /// Lazy runs LoadSettings once, on the first read of Instance, and every later read returns
        /// that same object.
        /// </summary>
        private static readonly Lazy<Settings> _instance = new(LoadSettings);

        [ObservableProperty]
        private string _theme = DefaultTheme;
        
        private const string DefaultTheme = "System";

        [JsonConstructor] // デシリアライズ時にこのコンストラクタを使用
        private Settings() { }

        public static Settings Instance => _instance.Value;

        public int WindowWidth { get; set; } = DefaultWindowWidth;
        public int WindowHeight { get; set; } = DefaultWindowHeight;
        /// <summary>
        /// Null until a position is stored; Reset returns both to null.
        /// </summary>
        public double? WindowLeft { get; set; }
        public double? WindowTop { get; set; }
        public bool WindowIsMaximized { get; set; }

        private const int DefaultWindowWidth = 800;
        private const int DefaultWindowHeight = 600;

        [ObservableProperty]
        private int _maxFontSize = DefaultMaxFontSize;

        [ObservableProperty]
        private int _minFontSize = DefaultMinFontSize;

        private const int DefaultMaxFontSize = 50;
        private const int DefaultMinFontSize = 10;

        [ObservableProperty]
        private int _exportImageDPI = DefaultExportImageDPI;

        [ObservableProperty]
        private string _exportImageFormat = DefaultExportImageFormat;

        private const int DefaultExportImageDPI = 300;
        private const string DefaultExportImageFormat = "Png";

        [ObservableProperty]
        private double _notificationDuration = DefaultNotificationDuration;
        private const double DefaultNotificationDuration = 3.0; // デフォルト値を秒単位で設定

        // JSONシリアライズ・デシリアライズから除外。AnimationModeOptionsの内容が変更された場合、UIと設定ファイルの不整合を防ぐため
        [ObservableProperty]
        [property: JsonIgnore]
        private ObservableCollection<ChartAnimationMode> _animationModeOptions = new ObservableCollection<ChartAnimationMode> { ChartAnimationMode.None, ChartAnimationMode.Dynamic };

        [ObservableProperty]
        private ChartAnimationMode _selectedAnimationMode = DefaultAnimationMode;

        /// <summary>
        /// Computed from SelectedAnimationMode and never stored: it is true for Dynamic and false
        /// for None.
        /// </summary>
        [JsonIgnore]
        public bool IsAnimationComboBoxEnabled => SelectedAnimationMode != ChartAnimationMode.None;

        // SelectedAnimationModeが変更された時に呼ばれる (CommunityToolkit.Mvvm.SourceGeneratorsのパーシャルメソッド)
        partial void OnSelectedAnimationModeChanged(ChartAnimationMode value)
        {
            // IsAnimationComboBoxEnabledも更新通知
            OnPropertyChanged(nameof(IsAnimationComboBoxEnabled));
        }

        private const ChartAnimationMode DefaultAnimationMode = ChartAnimationMode.Dynamic;

        [ObservableProperty]
        private Weather _weather = new();

        [ObservableProperty]
        private Result _result = new();

        [ObservableProperty]
        private UserSettings _userSettings = new();

        /// <summary>
        /// Set by LoadSettings, which runs on the first read of Instance, so Save on the shared
        /// instance writes to that path.
        /// </summary>
        private static string? FilePath;

        private static Settings LoadSettings()
        {
            string jsonPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LANVANIX UI"), "viewer_settings.json");
            FilePath = jsonPath;

            if (File.Exists(jsonPath))
            {
                try
                {
                    string json = File.ReadAllText(jsonPath);
                    // A file holding the JSON literal null deserializes to null, so the ?? keeps
                    // the result non-null.
                    return JsonSerializer.Deserialize<Settings>(json) ?? new Settings(); 
                }
                catch
                {
                    // An unreadable or malformed file is replaced by defaults without notice, and
                    // the file on disk stays as it is until the next Save overwrites it.
                    return new Settings(); 
                }
            }
            return new Settings();
        }

        public void Save()
        {
            try
            {
                string? directoryPath = Path.GetDirectoryName(FilePath);
                // The folder may not exist on first run, and WriteAllText does not create missing
                // folders.
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };
                string json = JsonSerializer.Serialize(this, options);
                File.WriteAllText(FilePath, json);
            }
            catch (Exception ex)
            {
                // The failure is only logged, so callers cannot tell whether the write succeeded.
                Console.WriteLine($"設定の保存に失敗しました: {ex.Message}");
            }
        }

        public void Reset()
        {
            Theme = DefaultTheme;
            WindowWidth = DefaultWindowWidth;
            WindowHeight = DefaultWindowHeight;
            WindowLeft = null;
            WindowTop = null;
            WindowIsMaximized = false;
            MaxFontSize = DefaultMaxFontSize;
            MinFontSize = DefaultMinFontSize;
            ExportImageDPI = DefaultExportImageDPI;
            ExportImageFormat = DefaultExportImageFormat;
            NotificationDuration = DefaultNotificationDuration;
            SelectedAnimationMode = DefaultAnimationMode;
            // Weather and Result become new default groups, while UserSettings is not replaced and
            // keeps its values through a reset.
            Weather = new();
            Result = new();
            // Save runs last so the file matches the defaults just set.
            Save();
        }
    }
}
