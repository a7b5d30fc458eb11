// Stand-in for the pendant's property grid (DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPropertyGrid):
// a tree of name and value items; choosing an item (click or Enter) raises OnEnter.
namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>An item of the property grid.</summary>
    public interface ITpuPropertyItem
    {
        string Name { get; }

        object Value { get; }

        IList<ITpuPropertyItem> Children { get; }

        object Tag { get; set; }
    }

    public class TpuPropertyItem : ITpuPropertyItem
    {
        private readonly string _type;

        public TpuPropertyItem(string name, object value, string type)
        {
            Name = name;
            Value = value;
            _type = type;
            Children = new List<ITpuPropertyItem>();
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public IList<ITpuPropertyItem> Children { get; private set; }

        public object Tag { get; set; }

        public bool Expanded { get; set; }

        public override string ToString()
        {
            return Name + ": " + Value + (string.IsNullOrEmpty(_type) ? string.Empty : " (" + _type + ")");
        }
    }

    public class TpuPropertyGrid : TreeView
    {
        public TpuPropertyGrid()
        {
            Items = new TpuPropertyItems(this);
            HideSelection = false;
        }

        /// <summary>Raised when the user chooses an item.</summary>
        public new event Handler<TpuPropertyGrid, ITpuPropertyItem> OnEnter;

        public TpuPropertyItems Items { get; private set; }

        public bool AlwaysShowCursor { get; set; }

        public int WidthName { get; set; }

        public int WidthType { get; set; }

        public void SelectRoot()
        {
            SelectedNode = Nodes.Count > 0 ? Nodes[0] : null;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            Choose(e.Node);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && SelectedNode != null)
            {
                Choose(SelectedNode);
            }
        }

        private void Choose(TreeNode node)
        {
            OnEnter?.Invoke(this, (ITpuPropertyItem)node.Tag);
        }

        /// <summary>The top items of the grid.</summary>
        public class TpuPropertyItems
        {
            private readonly TpuPropertyGrid _grid;

            internal TpuPropertyItems(TpuPropertyGrid grid)
            {
                _grid = grid;
            }

            public void Clear()
            {
                _grid.Nodes.Clear();
            }

            public void Add(ITpuPropertyItem item)
            {
                Add(_grid.Nodes, item);
            }

            private static void Add(TreeNodeCollection nodes, ITpuPropertyItem item)
            {
                TreeNode node = nodes.Add(item.ToString());
                node.Tag = item;
                foreach (ITpuPropertyItem child in item.Children)
                {
                    Add(node.Nodes, child);
                }

                TpuPropertyItem expandable = item as TpuPropertyItem;
                if (expandable != null && expandable.Expanded)
                {
                    node.Expand();
                }
            }
        }
    }
}
