using System;

namespace ZvitInterface
{
    /// <summary>Queries from and answers to government bodies.</summary>
    public interface IGovQry
    {
        void InsertQry(int orgId, ZFormPart part, DateTime qryDate, DateTime regDate, string qryNum, string regNum, long cardCode, byte[] qryText, long formCode);

        void UpdateQry(long cardCode, byte[] proceedText);
    }
}
