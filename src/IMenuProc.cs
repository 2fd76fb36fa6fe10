using Infragistics.Win.UltraWinToolbars;

namespace ZvitClientInterface
{
	/// <summary>
	/// Summary description for IMenuProc.
	/// </summary>
	public interface IMenuProc
	{
		/// <summary>
		/// Same signature as DefaultMenuProc in IDocEFormOperation.
		/// </summary>
		bool DefaultMenuProc(ToolBase tool);
	}
}
