using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ZvitClientInterface.Printing
{
    /// <summary>
    /// Друк непарних / парних сторінок
    /// </summary>
    public enum PrintingPages
    {
        /// <summary>
        /// All is 0, so it is the default value.
        /// </summary>
        All,
        Even,
        Odd
    }
}
