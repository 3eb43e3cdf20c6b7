/*
 * Observable row for a checklist: number, name and checked state, each raising change
 * notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.ViewModels.ResultAnalysis
{
    public partial class RoomItem : ObservableObject
    {
        [ObservableProperty]
        private int _no;

        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private bool _isChecked;
    }
}
