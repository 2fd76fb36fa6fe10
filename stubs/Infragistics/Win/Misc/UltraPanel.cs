// Stands in for Infragistics.Win.Misc.UltraPanel / UltraGroupBox: WinForms containers.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraPanel : Panel
    {
        public UltraPanel()
        {
            ClientArea = new Panel { Dock = DockStyle.Fill };
            Controls.Add(ClientArea);
        }

        /// <summary>The area that holds the panel's child controls.</summary>
        public Panel ClientArea { get; }

        /// <summary>The area takes the new size at once (also while layout is suspended), before children are anchored in it.</summary>
        protected override void OnClientSizeChanged(System.EventArgs e)
        {
            ClientArea.Size = ClientSize;
            base.OnClientSizeChanged(e);
        }
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
