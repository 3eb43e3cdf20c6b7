/*
 * Loads a LANVANIX results CSV on a background task and turns its PMV and SET* columns into one
 * chart series per room and quantity. Each room gets a tree node with check boxes that show or
 * hide its series. PMV values are clamped to -3..3 before plotting, and the settings' whole and
 * visible date ranges are reset to the file's span. The tree, chart, diagram and axis properties
 * must be assigned before any command or load runs, because every method dereferences them. Each
 * load clears the previous file's series and nodes, so only one file is charted at a time.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using LANVANIX.CSVParser;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Helpers;
using Utility = LANVANIXViewer.Helpers.Utility;

namespace LANVANIXViewer.ViewModels;

public partial class PMVSETPageViewModel : BasePageViewModel {
    /// <summary>
    /// Every tree command calls this control directly, so a command run before it is assigned
    /// throws a NullReferenceException.
    /// </summary>
    [ObservableProperty]
    private TreeViewControl _treeViewControl;

    [ObservableProperty]
    private ChartControl _chartControl;

    [ObservableProperty]
    private XYDiagram2D _pMVSETDiagram;

    [ObservableProperty]
    private AxisX2D _axisX;

    /// <summary>
    /// PMV and SET* are plotted against separate Y axes, because their scales differ.
    /// </summary>
    [ObservableProperty]
    private Axis2D _axisyPMV;

    [ObservableProperty]
    private Axis2D _axisySET;

    private TimeSeriesCase currentCase;
    /// <summary>
    /// Holds only the PMV and SET* entries of the shared prefix table and is passed to the factory
    /// so it extracts just those columns.
    /// </summary>
    private Dictionary<string, string> resultPrefixDic;

    /// <summary>
    /// Holds one node per room that has at least one series, and is rebuilt on every load.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<RoomTreeNode> _nodes;

    public PMVSETPageViewModel() {
        Settings = LANVANIXViewer.Settings.Settings.Instance;
        PageTitle = "PMV, SET*";
        PageDescription = "Charts time-series of PMV and SET* for room-level comfort assessment.";

        Nodes = new ObservableCollection<RoomTreeNode>();
    }

    /// <summary>
    /// Room parent nodes are created without a series and are skipped here. isChecked must be a
    /// boxed bool, because the unboxing cast throws on null.
    /// </summary>
    public void OnCheckStateChanged(RoomTreeNode node, object isChecked) {
        if (node.Series is null)
            return;

        node.Series.Visible = (bool)isChecked;
    }

    private bool CanCheckAll() => true;

    [RelayCommand(CanExecute = nameof(CanCheckAll))]
    private void CheckAll() {
        // The call goes through the dispatcher so the control is touched on the UI thread.
        Application.Current.Dispatcher.Invoke(() => TreeViewControl.CheckAllNodes());
    }

    private bool CanUncheckAll() => true;

    [RelayCommand(CanExecute = nameof(CanUncheckAll))]
    private void UncheckAll() {
        Application.Current.Dispatcher.Invoke(() => TreeViewControl.UncheckAllNodes());
    }

    private bool CanExpandAll() => true;

    [RelayCommand(CanExecute = nameof(CanExpandAll))]
    private void ExpandAll() {
        TreeViewControl.ExpandAllNodes();
    }

    private bool CanCollapseAll() => true;

    [RelayCommand(CanExecute = nameof(CanExpandAll))]
    private void CollapseAll() {
        TreeViewControl.CollapseAllNodes();
    }

    /// <summary>
    /// Only null disables the command. An empty path still runs and is reported by the message box
    /// below.
    /// </summary>
    private bool CanLoadFileAsync(string parameter) {
        if (parameter == null) return false;
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
    private async Task LoadFileAsync(string filePath) {
        if (string.IsNullOrEmpty(filePath)) {
            MessageBoxService?.Show("Please select a file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // The matching hide is in the finally block inside the task, so the indicator clears on
        // success and on every caught error.
        WaitIndicatorVisibility = Visibility.Visible;

        // 辞書作成
        resultPrefixDic = DataFileColumns.ResultPrefixDic.Where(kv => kv.Key == "PMV" || kv.Key == "SET*")
            .ToDictionary(kv => kv.Key, kv => kv.Value);
        var filename = Path.GetFileNameWithoutExtension(filePath);
        // Parsing and clamping run off the UI thread. AddChart marshals its own chart and tree
        // changes back to the dispatcher.
        await Task.Run(() => {
            try {
                // CSV→TimeSeriesDataに変換をここで行う
                var tsData = TimeSeriesDataFactory.Load(filePath);

                if (tsData is null) {
                    // A null result is raised as ArgumentNullException so it reaches the catch
                    // that shows the "no calculation results" message.
                    throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                }

                // 取得
                var currentCase = TimeSeriesDataFactory.CreatePMVSETData(tsData.DataFrame, resultPrefixDic);

                // A file with no rooms is treated the same as unreadable data.
                if (currentCase.Rooms is null || currentCase.Rooms.Count == 0) {
                    throw new ArgumentNullException(nameof(currentCase.Rooms), "The data could not be loaded.");
                }
                var startDateTime = tsData.StartDate;
                var endDateTime = tsData.EndDate;
                var timeStep = tsData.TimeStep;
                currentCase.StartDate = startDateTime;
                currentCase.EndDate = endDateTime;
                // A missing time step throws InvalidOperationException here, which the general
                // catch reports.
                currentCase.TimeStep = timeStep!.Value;

                // PMV items are changed in place before charting, so -4.2 becomes -3.0 and 3.5
                // becomes 3.0.
                foreach (var room in currentCase.Rooms) {
                    if (room.PMV is not null && room.PMV.Count > 0) {
                        foreach (var item in room.PMV) {
                            if (item.Value < -3.0)
                                item.Value = -3.0;
                            if (item.Value > 3.0)
                                item.Value = 3.0;
                        }
                    }
                }

                // The whole, limit and visible ranges are all reset to the file's full start and
                // end, replacing any zoom from a previous file.
                Settings.Result.PMVSET.WholeRangeStart = startDateTime!.Value;
                Settings.Result.PMVSET.WholeRangeEnd = endDateTime!.Value;
                Settings.Result.PMVSET.WholeRangeStartLimit = startDateTime!.Value;
                Settings.Result.PMVSET.WholeRangeEndLimit = endDateTime!.Value;
                Settings.Result.PMVSET.VisualRangeStart = startDateTime!.Value;
                Settings.Result.PMVSET.VisualRangeEnd = endDateTime!.Value;

                // 凡例ラベル用にStackGroupNameを設定する
                currentCase.StackGroupName = filename;
                // ファイルデータをチャコンに追加
                AddChart(currentCase);


                // The path is recorded only after AddChart succeeds, so a failed load leaves the
                // previous path in place.
                CurrentFilePath = filePath;
            }
            catch (ArgumentNullException ex) {
                string message = "No LANVANIX calculation results were found in the file." + "\r" + ex.ToString();
                MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            catch (Exception ex) {
                MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally {
                WaitIndicatorVisibility = Visibility.Hidden;
            }
        });


    }

    /// <summary>
    /// Room numbers must be unique. For rooms numbered 1, 2, 2 this throws "Room.No 2 is
    /// duplicated." before the existing chart is cleared.
    /// </summary>
    private void AddChart(TimeSeriesCase currentCase) {
        // 部屋番号の重複を検出する
        List<int> duplicates = currentCase.Rooms.GroupBy(x => x.No).Where(x => x.Count() > 1).Select(x => x.Key)
            .ToList();

        if (duplicates.Count() > 0) {
            throw new ArgumentException($"Room.No {string.Join(", ", duplicates)} is duplicated.");
        }

        Application.Current.Dispatcher.Invoke(() => {
            var options = Utility.CreateManualDateTimeScaleOptions(currentCase.TimeStep);
            AxisX.DateTimeScaleOptions = options;

            // The old series and nodes are cleared together so the tree never refers to series
            // that are no longer on the diagram.
            PMVSETDiagram.Series.Clear();
            Nodes.Clear();
            // The crosshair labels show the series name and the value to one decimal place, and
            // SET* adds a C unit.
            string pmvTemplate = "{S}\t {V: #0.0} ";
            string setTemplate = "{S}\t {V: #0.0} C";

            // DevExpress の XYDiagram2D は、直交座標系 (X、Y) に基づくチャート描画に使用されます。
            int paletteIndex = 0;
            // paletteIndex advances per added series, not per room, and wraps by modulo. With four
            // colours, room 1 PMV and SET* take 0 and 1, room 2 takes 2 and 3, and room 3 PMV
            // takes 0 again.
            Palette palette = ChartControl.Palette;
            foreach (var room in currentCase.Rooms) {
                bool visible = false;
                // Only the first room's series start visible.
                if (room == currentCase.Rooms.First()) {
                    visible = true;
                }

                // The parent has a null series, so toggling it is ignored by OnCheckStateChanged
                // and only its children drive visibility.
                var roomNode = RoomTreeNode.CreateWithCheckState($"Room {room.No}", null);

                if (room.PMV != null && room.PMV.Count > 0) {
                    SolidColorBrush brush = palette[paletteIndex % palette.Count].ToSolidColorBrush();

                    Utility.AddSeries(roomNode, room.PMV, PMVSETDiagram, AxisyPMV, "PMV", visible, pmvTemplate, brush);
                    paletteIndex++;
                }
                if (room.SET != null && room.SET.Count > 0) {
                    SolidColorBrush brush = palette[paletteIndex % palette.Count].ToSolidColorBrush();
                    Utility.AddSeries(roomNode, room.SET, PMVSETDiagram, AxisySET, "SET*", visible, setTemplate,
                        brush);
                    paletteIndex++;

                }

                // 子が存在した場合のみ追加する
                if (roomNode.Children.Count != 0) {
                    // The parent's check state is derived from the check states of its new child
                    // series.
                    var roomState = Utility.GetChildrenCheckState(roomNode);
                    roomNode.IsChecked = roomState;

                    Nodes.Add(roomNode);
                }

            }
        });
    }
}
