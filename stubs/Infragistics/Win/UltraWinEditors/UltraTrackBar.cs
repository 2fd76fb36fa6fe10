// Stands in for Infragistics.Win.UltraWinEditors.UltraTrackBar: a WinForms TrackBar.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTrackBar : TrackBar
    {
    }
}
