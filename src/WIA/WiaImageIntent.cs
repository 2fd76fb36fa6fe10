using System;
using System.Runtime.InteropServices;

namespace WIA
{
    /// <summary>
    /// visit http://msdn.microsoft.com/en-us/library/ms630827.aspx for more details
    /// </summary>
	[Guid("6165F914-C665-442C-B90B-D73DE216BE77")]
	public enum WiaImageIntent
	{
		/// <summary>
		/// TextIntent is 4, not 3, because the values are WIA flag constants. Keep the numbers.
		/// </summary>
		UnspecifiedIntent = 0,
		ColorIntent = 1,
		GrayscaleIntent= 2,
		TextIntent = 4
	}
}
