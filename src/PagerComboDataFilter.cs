/*
 * Formats the value shown in a page-selector editor. Only editor-to-display conversion is handled:
 * it yields empty text for null, the single-page resource text when PageCount is below 2, and
 * otherwise the PageNs format filled with the current value and PageCount. Every other direction
 * returns null with Handled left unset.
 */
using System;
using Infragistics.Win;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using ZvitClientInterface.Properties;

namespace ZvitClientInterface
{
    public class PagerComboDataFilter : IEditorDataFilter
    {
        private long _PageCount;

        public long PageCount 
        {
            get { return _PageCount; }
            set { _PageCount = value; }
        }

        #region IEditorDataFilter Members
        /// <summary>
        /// Example: value 3 with PageCount 10 is formatted with Resource.PageNs as arguments 3 and
        /// 10; PageCount 0 or 1 always shows Resource.Page1.
        /// </summary>
        public object Convert(EditorDataFilterConvertArgs conversionArgs)
        {
            if (conversionArgs.Direction == ConversionDirection.EditorToDisplay)
            {
                conversionArgs.Handled = true;
                if (conversionArgs.Value == null) 
                    return string.Empty;
                else if (PageCount < 2)
                    return Resource.Page1;
                else
                    return String.Format(Resource.PageNs, conversionArgs.Value, PageCount);
            }

            // conversion is not handled - value will be passed through unconverted
            return null;
        }
        #endregion
    }
}
