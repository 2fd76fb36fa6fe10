namespace ZvitInterface
{
    /// <summary>The template (form) of an opened document.</summary>
    public class ZTemplateImplData
    {
        public ZTemplateImplData(TmplData tmplData)
        {
            FTmplData = tmplData;
        }

        public TmplData FTmplData { get; }

        /// <summary>
        /// Forms registered in the tax invoice registry: the tax invoice (1201) family of the tax
        /// service's form codes, e.g. J1201010, F1201010.
        /// </summary>
        public static bool IsRNNForm(string charCode)
        {
            return charCode != null && charCode.Length >= 5 && (charCode[0] == 'J' || charCode[0] == 'F') && charCode.Substring(1, 4) == "1201";
        }
    }
}
