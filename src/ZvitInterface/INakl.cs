using System;

namespace ZvitInterface
{
    /// <summary>Tax invoices (nakl) and their registry.</summary>
    public interface INakl
    {
        int GetFetchRowCntRNN(long orgCode);

        void LogConvertNakl(long orgCode);

        /// <summary>Stores the registration time and number the tax service gave an invoice.</summary>
        void FillSEND_DPA_InfoInNakl(long cardCode, DateTime regTime, string regNum);
    }
}
