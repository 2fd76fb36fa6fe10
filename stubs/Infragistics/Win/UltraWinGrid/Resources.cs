// Stand-in for Infragistics.Win.UltraWinGrid.Resources: the grid's user-visible strings.
using System.Collections.Generic;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinGrid
{
    public static class Resources
    {
        /// <summary>
        /// This stub seeds three customized strings, while the library's customizer starts with no
        /// customized strings.
        /// </summary>
        public static readonly ResourceCustomizer Customizer = new ResourceCustomizer(new Dictionary<string, string>
        {
            { "RowFilterDropDownCustomItem", "(Умова)" },
            { "RowFilterDropDownBlanksItem", "(Порожні)" },
            { "RowFilterDropDownNonBlanksItem", "(Непорожні)" }
        });
    }
}
