using ZvitData;

namespace ZvitInterface
{
    /// <summary>The template of an RTF document (letter), with its template data set.</summary>
    public class ZRTFTemplateImplData : ZTemplateImplData
    {
        public ZRTFTemplateImplData(TmplData tmplData, RtfTmplDS tmplDS) : base(tmplData)
        {
            TmplDS = tmplDS;
        }

        public RtfTmplDS TmplDS { get; }
    }
}
