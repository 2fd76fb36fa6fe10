// Stands in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager / UltraToolbar: tools, toolbars and the ToolClick event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public enum RuntimeCustomizationOptions
    {
        Default,
        None
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private int _UpdateLevel;
        private bool _Visible = true;

        public UltraToolbarsManager(IContainer container)
        {
            container.Add(this);
            Tools = new ToolsCollection(this, null);
            Toolbars = new ToolbarsCollection(this);
        }

        public ToolsCollection Tools { get; }
        public ToolbarsCollection Toolbars { get; }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public IUIElementDrawFilter DrawFilter { get; set; }
        public int DesignerFlags { get; set; }
        public Control DockWithinContainer { get; set; }
        public Type DockWithinContainerBaseType { get; set; }
        public Size ImageSizeSmall { get; set; } = new Size(16, 16);
        public Size ImageSizeLarge { get; set; } = new Size(32, 32);
        public Size ImageSizeTouchSmall { get; set; }
        public Size ImageSizeTouchLarge { get; set; }
        public bool LockToolbars { get; set; }
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
        public int ShowFullMenusDelay { get; set; }
        public bool ShowQuickCustomizeButton { get; set; }

        public event ToolClickEventHandler ToolClick;

        /// <summary>False hides the dock areas, and so every toolbar.</summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                foreach (UltraToolbarsDockArea area in DockAreas)
                    area.Visible = value;
            }
        }

        /// <summary>The dock areas that show this manager's toolbars.</summary>
        internal List<UltraToolbarsDockArea> DockAreas { get; } = new List<UltraToolbarsDockArea>();

        public void BeginUpdate()
        {
            _UpdateLevel++;
        }

        public void EndUpdate()
        {
            _UpdateLevel--;
            Refresh();
        }

        /// <summary>Repaints the dock areas unless an update is in progress.</summary>
        internal void Refresh()
        {
            if (_UpdateLevel > 0)
                return;
            foreach (UltraToolbarsDockArea area in DockAreas)
                area.Invalidate();
        }

        internal void OnToolClick(ToolBase tool)
        {
            ToolClick?.Invoke(this, new ToolClickEventArgs(tool));
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class ToolbarSettings
    {
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public DefaultableBoolean FillEntireRow { get; set; }
    }

    public class UltraToolbar
    {
        public UltraToolbar(string key)
        {
            Key = key;
            NonInheritedTools = new ToolsCollection(null, this);
        }

        public string Key { get; }
        public string Text { get; set; }
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }
        public ToolsCollection NonInheritedTools { get; }
        public UltraToolbarSettings Settings { get; } = new UltraToolbarSettings();
        internal UltraToolbarsManager Manager { get; set; }
    }

    public class UltraToolbarSettings
    {
        public AppearanceBase HotTrackAppearance { get; set; }
        public AppearanceBase PressedAppearance { get; set; }
    }

    public class ToolbarsCollection : IEnumerable<UltraToolbar>
    {
        private readonly List<UltraToolbar> _Toolbars = new List<UltraToolbar>();
        private readonly UltraToolbarsManager _Manager;

        internal ToolbarsCollection(UltraToolbarsManager manager)
        {
            _Manager = manager;
        }

        /// <summary>The toolbar with this key, or null.</summary>
        public UltraToolbar this[string key]
        {
            get { return _Toolbars.Find(t => t.Key == key); }
        }

        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar toolbar in toolbars)
            {
                toolbar.Manager = _Manager;
                _Toolbars.Add(toolbar);
            }
        }

        public IEnumerator<UltraToolbar> GetEnumerator()
        {
            return _Toolbars.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Toolbars.GetEnumerator();
        }
    }
}
