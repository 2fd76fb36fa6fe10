using System;
using System.Runtime.InteropServices;

namespace WIA
{
    /// <summary>
    /// visit http://msdn.microsoft.com/en-us/library/ms630827.aspx for more details
    /// </summary>
	[Guid("19E509B8-519E-48DE-90DC-D732144F7B9A")]
	public enum WiaImageBias
	{
		/// <summary>
		/// These are WIA constants passed as they are, so do not renumber them.
		/// </summary>
		MinimizeSize = 65536,
		MaximizeQuality = 131072
	}
}
