using System;

namespace ZvitInterface
{
    /// <summary>
    /// A reporting period. A period's date is the first day of its last month (March 1 for the
    /// first quarter, December 1 for the year).
    /// </summary>
    public class PeriodInfo
    {
        private static readonly string[] MonthNames =
        {
            "Січень", "Лютий", "Березень", "Квітень", "Травень", "Червень",
            "Липень", "Серпень", "Вересень", "Жовтень", "Листопад", "Грудень"
        };

        private static readonly string[] QuarterNames = { "I квартал", "II квартал", "III квартал", "IV квартал" };

        public PeriodInfo(DateTime perDate, EPeriodType perType)
        {
            PerDate = perDate;
            PerType = perType;
        }

        public DateTime PerDate { get; }

        public EPeriodType PerType { get; }

        public override string ToString()
        {
            return GetPeriodAnsiName(PerDate, PerType);
        }

        public static string GetPeriodAnsiName(DateTime perDate, EPeriodType perType)
        {
            return GetPeriodAnsiName(perDate, perType, false);
        }

        /// <summary>The period's name, e.g. "Березень" or "I квартал", optionally with its year.</summary>
        public static string GetPeriodAnsiName(DateTime perDate, EPeriodType perType, bool withYear)
        {
            string name;
            switch (perType)
            {
                case EPeriodType.Month: name = MonthNames[perDate.Month - 1]; break;
                case EPeriodType.Quarter: name = QuarterNames[(perDate.Month - 1) / 3]; break;
                case EPeriodType.HalfYear: name = "Півріччя"; break;
                case EPeriodType.NineMonth: name = "9 місяців"; break;
                case EPeriodType.Year: name = "Рік"; break;
                default: name = string.Empty; break;
            }
            return withYear ? name + " " + perDate.Year + " р." : name;
        }

        /// <summary>The date of the last finished period of this type (a PERTYPE number) before the given date.</summary>
        public static DateTime GetLastPeriod(DateTime date, int perType)
        {
            int months;
            switch ((EPeriodType)perType)
            {
                case EPeriodType.Quarter: months = 3; break;
                case EPeriodType.HalfYear: months = 6; break;
                case EPeriodType.NineMonth: months = 9; break;
                case EPeriodType.Year: months = 12; break;
                default: months = 1; break;
            }
            // Periods count from January; the current one is unfinished, so the one before is taken.
            int current = (date.Month - 1) / months;
            DateTime yearStart = new DateTime(date.Year, 1, 1);
            if (current == 0)
            {
                yearStart = yearStart.AddYears(-1);
                current = 12 / months;
            }
            return yearStart.AddMonths(current * months - 1);
        }
    }
}
