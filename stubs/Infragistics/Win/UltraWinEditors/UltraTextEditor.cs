// Stands in for Infragistics.Win.UltraWinEditors.UltraTextEditor: a WinForms TextBox with an appearance and a draw filter.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTextEditor : TextBox, IUltraControl, ISupportInitialize
    {
        private IUIElementDrawFilter _DrawFilter;

        public Appearance Appearance { get; set; } = new Appearance();

        /// <summary>
        /// This stub uses the draw filter only to pick BackColor, whereas Infragistics calls it
        /// while painting each UI element.
        /// </summary>
        public IUIElementDrawFilter DrawFilter
        {
            get { return _DrawFilter; }
            set
            {
                _DrawFilter = value;
                ApplyLook();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ApplyLook();
        }

        private void ApplyLook()
        {
            BackColor = EditorLook.BackColor(this, _DrawFilter, Appearance);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
