/*
 * Node of the room tree: a room node holds child nodes, and a leaf holds one chart Series.
 * Instances come from ViewModelSource.Create in the two factory methods, which is why the
 * constructor is protected and members are virtual. Setting IsChecked on a node that has children
 * pushes the same value down through all its descendants.
 */
using System.Collections.ObjectModel;
using DevExpress.Xpf.Charts;
using DevExpress.Mvvm.POCO;

namespace LANVANIXViewer.ViewModels;

public class RoomTreeNode
{
    /// <summary>
    /// Only a real change propagates. A node counts as a folder only while it has children, so a
    /// state set before children are added does not cascade.
    /// </summary>
    public virtual bool? IsChecked
    {
        get
        {
            return isChecked;
        }
        set
        {
            if (isChecked != value)
            {
                isChecked = value;

                if (IsFolder)
                {
                    foreach (RoomTreeNode child in Children)
                    {
                        child.IsChecked = value;
                    }
                }
            }
        }
    }

    public Series? Series
    {
        get
        {
            return _series;
        }
        set
        {
            _series = value;
        }
    }

    public virtual string Name { get; set; }

    // Property to store the document name
    public virtual string? Document { get; set; }

    public ObservableCollection<RoomTreeNode> Children { get => children; }
    public virtual bool IsFolder { get { return children.Count > 0; } }

    /// <summary>
    /// New nodes start unchecked, so passing null to CreateWithCheckState is a change and does run
    /// the setter.
    /// </summary>
    private bool? isChecked = false;

    private Series? _series;
    private readonly ObservableCollection<RoomTreeNode> children;

    protected RoomTreeNode()
    {
        children = new ObservableCollection<RoomTreeNode>();
    }

    public static RoomTreeNode Create(string name, string? document = null)
    {
        var node = ViewModelSource.Create(() => new RoomTreeNode());
        node.Name = name;
        node.Document = document;
        return node;
    }

    public static RoomTreeNode CreateWithCheckState(string name, bool? checkState, string? document = null)
    {
        var node = ViewModelSource.Create(() => new RoomTreeNode());
        node.Name = name;
        node.IsChecked = checkState;
        node.Document = document;
        return node;
    }

    public override string ToString()
    {
        return Name;
    }
}
