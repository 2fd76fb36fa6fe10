using System;
using System.Collections.Generic;

namespace ZvitInterface.KZForms
{
    /// <summary>
    /// Treasury reports of budget institutions offered for export: the debt reports form No. 7d
    /// (state budget) and No. 7m (local budget), and their No. 7d.1/7m.1 by programme, for the
    /// general (Z) and special (S) fund. Character code: F7, K (quarterly) or M (monthly), D or M,
    /// optional 1, Z or S, then the version of the form.
    /// </summary>
    public static class KZBudgetForms
    {
        private static readonly string[] QuarterVersions = { "15", "16", "17", "19", "20", "22", "24", "25", "26", "27", "28", "29", "31", "32", "36" };

        private static readonly string[] MonthVersions = { "08", "09", "10", "11", "12", "13", "14", "15", "16", "18" };

        public static List<BudgetForm> GetForms(DateTime perDate, BudgetFormsType type)
        {
            List<BudgetForm> forms = new List<BudgetForm>();
            EPeriodType quarterType = type == BudgetFormsType.Years ? EPeriodType.Year : EPeriodType.Quarter;
            Add(forms, 'K', QuarterVersions, quarterType);
            if (type == BudgetFormsType.All)
                Add(forms, 'M', MonthVersions, EPeriodType.Month);
            return forms;
        }

        private static void Add(List<BudgetForm> forms, char period, string[] versions, EPeriodType perType)
        {
            foreach (string ver in versions)
                foreach (char budget in new[] { 'D', 'M' })
                    foreach (string part in new[] { "", "1" })
                        foreach (char fund in new[] { 'Z', 'S' })
                        {
                            string charcode = "F7" + period + budget + part + fund + ver;
                            string name = (part == "" ? "Звіт про заборгованість за бюджетними коштами" : "Звіт про заборгованість за окремими програмами")
                                + " (форма № 7" + (budget == 'D' ? "д" : "м") + (part == "" ? "" : ".1") + ", "
                                + (fund == 'Z' ? "загальний фонд" : "спеціальний фонд") + ")";
                            forms.Add(new BudgetForm(charcode, name, perType));
                        }
        }
    }
}
