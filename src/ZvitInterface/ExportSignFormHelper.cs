namespace ZvitInterface
{
    public static class ExportSignFormHelper
    {
        /// <summary>
        /// Electronic waybills carry large attachments, so their signing data are loaded from the
        /// server only when needed.
        /// </summary>
        public static bool IsLazySigningDataLoadForm(long formCode)
        {
            return NaklFunction.IsWaybill1(formCode) || NaklFunction.IsWaybill2(formCode);
        }
    }
}
