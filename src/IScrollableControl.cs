/*
 * Receives vertical and horizontal scroll steps with their extents, and exposes a settable
 * InternalScrollingHandler.
 */
using Infragistics.Win.UltraWinTabControl;

namespace ZvitClientInterface
{
    public interface IScrollableControl
    {
        void OnVscrolled(int step, int scrollHeight);
        void OnHscrolled(int step, int scrollWidth);

        InternalScrollingHandler ScrollHandler { get; set; }
    }

}
