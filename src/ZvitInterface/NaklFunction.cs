using System.Data;

namespace ZvitInterface
{
    /// <summary>
    /// Kinds of forms, told by the form's character code (read from the FORM catalogue):
    /// the tax service's tax invoice family 1201 (J1201..., F1201...; 12012 is the adjustment,
    /// appendix 2), the VAT return family 0200, electronic waybills TTN1/TTN2, and the government
    /// queries QSREQ/QSANS (tax service) and PSREQ/PSANS (pension fund).
    /// </summary>
    public static class NaklFunction
    {
        internal static string CharCode(long formCode)
        {
            using (DataTable ft = ObjHelper.GetReps.GetFormByCODE((int)formCode))
            {
                if (ft == null || ft.Rows.Count == 0 || ft.Rows[0].IsNull("CHARCODE"))
                    return string.Empty;
                return ft.Rows[0]["CHARCODE"].ToString().Trim().ToUpperInvariant();
            }
        }

        /// <summary>A tax service form (J or F) of the given family, e.g. "1201".</summary>
        internal static bool IsTaxFamily(string charCode, string family)
        {
            return charCode.Length > family.Length && (charCode[0] == 'J' || charCode[0] == 'F') && charCode.Substring(1).StartsWith(family);
        }

        /// <summary>Adjustment of a tax invoice (appendix 2).</summary>
        public static bool IsD2Form(long formCode)
        {
            return IsTaxFamily(CharCode(formCode), "12012");
        }

        /// <summary>VAT forms, which a branch sends on behalf of its main firm.</summary>
        public static bool IsPDVbyMain(int formCode)
        {
            string cc = CharCode(formCode);
            return IsTaxFamily(cc, "1201") || IsTaxFamily(cc, "0200");
        }

        public static bool IsWaybill1(long formCode)
        {
            return CharCode(formCode).StartsWith("TTN1");
        }

        public static bool IsWaybill2(long formCode)
        {
            return CharCode(formCode).StartsWith("TTN2");
        }

        public static bool isRequestGovQry(GovQryType type, long formCode)
        {
            return CharCode(formCode).StartsWith(type + "REQ");
        }

        public static bool isAnswerGovQry(GovQryType type, long formCode)
        {
            return CharCode(formCode).StartsWith(type + "ANS");
        }

        /// <summary>An answer to a government query of any type.</summary>
        public static bool IsAnswerGovQryMainTypes(long formCode)
        {
            string cc = CharCode(formCode);
            return cc.StartsWith(GovQryType.QS + "ANS") || cc.StartsWith(GovQryType.PS + "ANS");
        }
    }
}
