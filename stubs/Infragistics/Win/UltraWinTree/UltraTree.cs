// Stands in for Infragistics.Win.UltraWinTree: a painted tree of nodes with activation, selection and expansion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public enum SelectType
    {
        Default,
        None,
        Single,
        Extended
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; }
    }

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    /// <summary>Header element of a tree's columns (the stand-in tree draws no column headers).</summary>
    public class UltraTreeNodeColumnHeaderUIElement : UIElement
    {
        internal UltraTreeNodeColumnHeaderUIElement(Control control, Rectangle rect, object context)
            : base(control, rect, context)
        {
        }
    }

    public class Override
    {
        private Appearance _ActiveNodeAppearance;

        public SelectType SelectionType { get; set; }

        public bool HasActiveNodeAppearance
        {
            get { return _ActiveNodeAppearance != null; }
        }

        public Appearance ActiveNodeAppearance
        {
            get { return _ActiveNodeAppearance ?? (_ActiveNodeAppearance = new Appearance()); }
        }
    }

    public class UltraTree : UltraControlBase, ISupportInitialize
    {
        private const int Indent = 16;
        private UltraTreeNode _ActiveNode;
        private readonly List<KeyValuePair<Rectangle, UltraTreeNode>> _Rows = new List<KeyValuePair<Rectangle, UltraTreeNode>>();

        public UltraTree()
        {
            Nodes = new TreeNodesCollection(this, null);
            SelectedNodes = new SelectedNodesCollection(this);
            BackColor = SystemColors.Window;
        }

        public TreeNodesCollection Nodes { get; }
        public SelectedNodesCollection SelectedNodes { get; }
        public Override Override { get; set; } = new Override();

        public event AfterNodeChangedEventHandler AfterActivate;
        public event AfterNodeChangedEventHandler AfterExpand;

        public UltraTreeNode ActiveNode
        {
            get { return _ActiveNode; }
            set
            {
                if (_ActiveNode == value)
                    return;
                _ActiveNode = value;
                Invalidate();
                if (value != null)
                    AfterActivate?.Invoke(this, new NodeEventArgs(value));
            }
        }

        internal void OnAfterExpand(UltraTreeNode node)
        {
            Invalidate();
            AfterExpand?.Invoke(this, new NodeEventArgs(node));
        }

        /// <summary>Visible nodes one row each, indented by level, with a +/- box for nodes that have children.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _Rows.Clear();
            int top = 0;
            PaintNodes(e.Graphics, Nodes, 0, ref top);
        }

        private void PaintNodes(Graphics g, TreeNodesCollection nodes, int level, ref int top)
        {
            int height = Font.Height + 4;
            foreach (UltraTreeNode node in nodes)
            {
                int left = level * Indent + Indent;
                Rectangle rect = new Rectangle(left, top, Width - left, height);
                _Rows.Add(new KeyValuePair<Rectangle, UltraTreeNode>(rect, node));
                if (node.HasExpansionIndicator)
                {
                    Rectangle box = new Rectangle(left - Indent + 3, top + (height - 9) / 2, 8, 8);
                    g.DrawRectangle(SystemPens.GrayText, box);
                    g.DrawLine(SystemPens.WindowText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                    if (!node.Expanded)
                        g.DrawLine(SystemPens.WindowText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                }
                Appearance app = null;
                if (node.IsActive && Override.HasActiveNodeAppearance)
                    app = Override.ActiveNodeAppearance;
                else if (node.IsSelected || node.IsActive)
                    app = new Appearance { BackColor = SystemColors.Highlight, ForeColor = SystemColors.HighlightText };
                new UIElement(this, rect, node).Draw(g, DrawFilter, app, node.Text);
                top += height;
                if (node.Expanded)
                    PaintNodes(g, node.Nodes, level + 1, ref top);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            foreach (KeyValuePair<Rectangle, UltraTreeNode> row in _Rows)
            {
                if (e.Y < row.Key.Top || e.Y >= row.Key.Bottom)
                    continue;
                if (e.X < row.Key.Left)
                    row.Value.Expanded = !row.Value.Expanded;
                else
                {
                    SelectedNodes.Clear();
                    row.Value.Selected = true;
                    ActiveNode = row.Value;
                }
                return;
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (_ActiveNode != null)
                _ActiveNode.Expanded = !_ActiveNode.Expanded;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class UltraTreeNode : ISelectableItem
    {
        private bool _Expanded;

        internal UltraTreeNode(UltraTree tree, UltraTreeNode parent)
        {
            Control = tree;
            Parent = parent;
            Nodes = new TreeNodesCollection(tree, this);
        }

        internal UltraTree Control { get; }
        public UltraTreeNode Parent { get; }
        public TreeNodesCollection Nodes { get; }
        public string Text { get; set; }
        public object DataKey { get; set; }
        public bool HasNodes { get { return Nodes.Count > 0; } }
        public bool HasExpansionIndicator { get { return HasNodes; } }
        public bool IsActive { get { return Control.ActiveNode == this; } }
        public bool IsSelected { get { return Control.SelectedNodes.Contains(this); } }

        public bool Expanded
        {
            get { return _Expanded; }
            set
            {
                if (_Expanded == value)
                    return;
                _Expanded = value;
                if (value)
                    Control.OnAfterExpand(this);
                else
                    Control.Invalidate();
            }
        }

        public bool Selected
        {
            get { return IsSelected; }
            set
            {
                if (value && !IsSelected)
                    Control.SelectedNodes.AddRange(new[] { this });
                else if (!value)
                    Control.SelectedNodes.Remove(this);
            }
        }
    }

    public class TreeNodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> _Nodes = new List<UltraTreeNode>();
        private readonly UltraTree _Tree;
        private readonly UltraTreeNode _Parent;

        internal TreeNodesCollection(UltraTree tree, UltraTreeNode parent)
        {
            _Tree = tree;
            _Parent = parent;
        }

        public int Count { get { return _Nodes.Count; } }

        public UltraTreeNode Add()
        {
            UltraTreeNode node = new UltraTreeNode(_Tree, _Parent);
            _Nodes.Add(node);
            _Tree.Invalidate();
            return node;
        }

        public void Clear()
        {
            _Nodes.Clear();
            _Tree.SelectedNodes.Clear();
            _Tree.ActiveNode = null;
            _Tree.Invalidate();
        }

        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            return _Nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Nodes.GetEnumerator();
        }
    }

    public class SelectedNodesCollection
    {
        private readonly List<UltraTreeNode> _Nodes = new List<UltraTreeNode>();
        private readonly UltraTree _Tree;

        internal SelectedNodesCollection(UltraTree tree)
        {
            _Tree = tree;
        }

        public int Count { get { return _Nodes.Count; } }
        public UltraTreeNode this[int index] { get { return _Nodes[index]; } }

        /// <summary>The selected nodes as an object array.</summary>
        public object[] All { get { return _Nodes.ToArray(); } }

        internal bool Contains(UltraTreeNode node)
        {
            return _Nodes.Contains(node);
        }

        public void AddRange(UltraTreeNode[] nodes)
        {
            foreach (UltraTreeNode node in nodes)
                if (!_Nodes.Contains(node))
                    _Nodes.Add(node);
            _Tree.Invalidate();
        }

        internal void Remove(UltraTreeNode node)
        {
            _Nodes.Remove(node);
            _Tree.Invalidate();
        }

        public void Clear()
        {
            _Nodes.Clear();
            _Tree.Invalidate();
        }
    }
}
