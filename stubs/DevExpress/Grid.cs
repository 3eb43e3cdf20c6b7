// Plain stand-in for the DevExpress tree view (not served here): an ItemsControl over its nodes;
// checking or unchecking all nodes sets the check field of every node, children included, and
// raises the node check-state event for each.
using System.Collections;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public class TreeViewControl : ItemsControl
    {
        private bool nodesExpanded;

        public string ChildNodesPath { get; set; } = "";

        public string TreeViewFieldName { get => DisplayMemberPath; set => DisplayMemberPath = value; }

        public string CheckBoxFieldName { get; set; } = "";

        public bool ShowCheckboxes { get; set; }

        public event EventHandler<TreeViewNodeEventArgs>? NodeCheckStateChanged;

        public void ExpandAllNodes() => nodesExpanded = true;

        public void CollapseAllNodes() => nodesExpanded = false;

        public void CheckAllNodes() => CheckAll(true);

        public void UncheckAllNodes() => CheckAll(false);

        private void CheckAll(bool value)
        {
            foreach (var node in Nodes(ItemsSource).ToList())
            {
                node.GetType().GetProperty(CheckBoxFieldName)?.SetValue(node, value);
                NodeCheckStateChanged?.Invoke(this, new TreeViewNodeEventArgs(new TreeListNode(node, value)));
            }
        }

        private IEnumerable<object> Nodes(IEnumerable? nodes) => nodes is null ? [] : nodes.Cast<object>()
            .SelectMany(node => Nodes(node.GetType().GetProperty(ChildNodesPath)?.GetValue(node) as IEnumerable).Prepend(node));
    }

    public class TreeListNode(object content, bool? isChecked)
    {
        public object Content { get; } = content;

        public bool? IsChecked { get; } = isChecked;
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeViewNodeEventArgs(TreeListNode node) : EventArgs
    {
        public TreeListNode Node { get; } = node;
    }
}
