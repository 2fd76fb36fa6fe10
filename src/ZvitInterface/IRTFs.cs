using System.Collections.Generic;
using ZvitInterface.RTFDoc;
using ZvitInterface.RstCommon;

namespace ZvitInterface
{
    /// <summary>RTF documents (letters) and their reference books.</summary>
    public interface IRTFs
    {
        /// <summary>Names of a reference book's records with their codes.</summary>
        Dictionary<string, int> GetRefBookValues(ProposedValListType book);

        RTFDocRoute GetDocRoute(long cardCode);

        string GetCharcodeByCardcode(long cardCode);

        /// <summary>Number and date of an RTF document, as text.</summary>
        string GetRDCardNumDate(long cardCode);
    }
}
