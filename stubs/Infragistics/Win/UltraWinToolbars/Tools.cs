// Stands in for the Infragistics.Win.UltraWinToolbars tools: keyed tools whose shared properties live on the manager's root tool.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum ToolDisplayStyle
    {
        Default,
        ImageOnlyOnToolbars,
        TextOnlyAlways,
        ImageAndText
    }

    /// <summary>A tool. The one in the manager's Tools is the root; a toolbar holds instances of it with the same key.</summary>
    public abstract class ToolBase
    {
        private readonly SharedProps _SharedProps;

        protected ToolBase(string key)
        {
            Key = key;
            _SharedProps = new SharedProps(this);
        }

        public string Key { get; }

        /// <summary>The manager this tool belongs to (through its own or its toolbar's collection).</summary>
        public UltraToolbarsManager ToolbarsManager
        {
            get { return Owner?.Manager ?? Owner?.Toolbar?.Manager; }
        }

        internal ToolsCollection Owner { get; set; }

        /// <summary>Properties shared by every instance: the root tool's.</summary>
        public SharedProps SharedProps
        {
            get
            {
                ToolBase root = ToolbarsManager?.Tools[Key];
                return root != null && root != this ? root.SharedPropsInternal : _SharedProps;
            }
        }

        /// <summary>This tool's own shared properties (the designer sets them on root tools).</summary>
        public SharedProps SharedPropsInternal
        {
            get { return _SharedProps; }
        }

        public InstanceProps InstanceProps { get; } = new InstanceProps();
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key)
            : base(key)
        {
        }
    }

    public class StateButtonTool : ToolBase
    {
        public StateButtonTool(string key)
            : base(key)
        {
        }
    }

    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key)
            : base(key)
        {
        }
    }

    public class LabelTool : ToolBase
    {
        public LabelTool(string key)
            : base(key)
        {
        }
    }

    public class ComboBoxTool : ToolBase
    {
        public ComboBoxTool(string key)
            : base(key)
        {
        }
    }

    public class TextBoxTool : ToolBase
    {
        public TextBoxTool(string key)
            : base(key)
        {
        }
    }

    public class ControlContainerTool : ToolBase
    {
        public ControlContainerTool(string key)
            : base(key)
        {
        }
    }

    public class PopupControlContainerTool : ToolBase
    {
        public PopupControlContainerTool(string key)
            : base(key)
        {
        }
    }

    public class SharedProps
    {
        private readonly ToolBase _Tool;
        private string _Caption;
        private bool _Enabled = true;
        private bool _Visible = true;

        internal SharedProps(ToolBase tool)
        {
            _Tool = tool;
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; Changed(); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; Changed(); }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; Changed(); }
        }

        public string ToolTipText { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }
        public ToolAppearances AppearancesSmall { get; } = new ToolAppearances();
        public ToolAppearances AppearancesLarge { get; } = new ToolAppearances();

        private void Changed()
        {
            _Tool.ToolbarsManager?.Refresh();
        }
    }

    public class InstanceProps
    {
        public string Caption { get; set; }
        public bool IsFirstInGroup { get; set; }
    }

    public class ToolAppearances
    {
        public AppearanceBase Appearance { get; } = new Appearance();
        public AppearanceBase HotTrackAppearance { get; } = new Appearance();
        public AppearanceBase PressedAppearance { get; } = new Appearance();
    }

    /// <summary>Tools of a manager or of a toolbar, found by key (null when missing).</summary>
    public class ToolsCollection : IEnumerable<ToolBase>
    {
        private readonly List<ToolBase> _Tools = new List<ToolBase>();

        internal ToolsCollection(UltraToolbarsManager manager, UltraToolbar toolbar)
        {
            Manager = manager;
            Toolbar = toolbar;
        }

        internal UltraToolbarsManager Manager { get; }
        internal UltraToolbar Toolbar { get; }

        public int Count { get { return _Tools.Count; } }

        public ToolBase this[string key]
        {
            get { return _Tools.Find(t => t.Key == key); }
        }

        public int IndexOf(string key)
        {
            return _Tools.FindIndex(t => t.Key == key);
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase tool in tools)
            {
                tool.Owner = this;
                _Tools.Add(tool);
            }
        }

        public IEnumerator<ToolBase> GetEnumerator()
        {
            return _Tools.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Tools.GetEnumerator();
        }
    }

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool)
        {
            Tool = tool;
        }

        public ToolBase Tool { get; }
    }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
}
