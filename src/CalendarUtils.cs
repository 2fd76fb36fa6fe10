/*
 * Static helpers for Infragistics calendar and time editors: two shared calendar looks, filling an
 * hour combo, and normalizing a typed time into "HH.MM". Each look is created on first read, and
 * the same instance is returned afterwards, so a change one caller makes to it is seen by all
 * callers.
 */
using System;
using Infragistics.Win.UltraWinSchedule;
using System.Drawing;
using Infragistics.Win.UltraWinEditors;

namespace ZvitClientInterface
{
    public class CalendarUtils
    {
        /// <summary>
        /// A five-minute span held in a public static field, so assigning to it changes the value
        /// for every user.
        /// </summary>
        public static TimeSpan cTaskMinSpan = new TimeSpan(0,0,5,0);

        #region Fiends

        private static UltraCalendarLook _ClnLookDef = null;
        private static UltraCalendarLook _ClnLookMSOffice = null;
        private CalendarUtils() {}
        #endregion

        #region Properties

        #endregion

        #region Functions
        /// <summary>
        /// Стандартний стиль підказок
        /// </summary>
        public static UltraCalendarLook ClnLookDef
        {
            get
            {
                // Built once on first access, with red names for Saturday and Sunday. The MS
                // Office look differs only in using ViewStyle.VSNET instead of TwoDimensional.
                if (_ClnLookDef == null)
                {
                    _ClnLookDef = new UltraCalendarLook();
                    _ClnLookDef.MonthHeaderAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
                    _ClnLookDef.MonthHeaderAppearance.FontData.SizeInPoints = 10;

                    _ClnLookDef.DaysOfWeekLook[DayOfWeekEnum.Sunday].Appearance.ForeColor = Color.Red;
                    _ClnLookDef.DaysOfWeekLook[DayOfWeekEnum.Saturday].Appearance.ForeColor = Color.Red;
                    _ClnLookDef.ViewStyle = ViewStyle.TwoDimensional;
                }
                return _ClnLookDef;
            }
        }

        /// <summary>
        /// Стиль підказок для стилю MSoffice
        /// </summary>
        public static UltraCalendarLook ClnLookMSOffice
        {
            get
            {
                if (_ClnLookMSOffice == null)
                {
                    _ClnLookMSOffice = new UltraCalendarLook();
                    _ClnLookMSOffice.MonthHeaderAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
                    _ClnLookMSOffice.MonthHeaderAppearance.FontData.SizeInPoints = 10;

                    _ClnLookMSOffice.DaysOfWeekLook[DayOfWeekEnum.Sunday].Appearance.ForeColor = Color.Red;
                    _ClnLookMSOffice.DaysOfWeekLook[DayOfWeekEnum.Saturday].Appearance.ForeColor = Color.Red;
                    _ClnLookMSOffice.ViewStyle = ViewStyle.VSNET;
                }
                return _ClnLookMSOffice;
            }
        }

        /// <summary>
        /// Заповнення комбобоксу часу - редактор часу
        /// </summary>
        /// <param name="cmb"></param>
        public static void TimeComboPopulate(UltraComboEditor cmb)
        {
            int newIndex;
            // Adds 24 items, "00:00" to "23:00", after any items the combo already holds.
            for (int i = 0; i < 24; i++)
            {
                string timeStr = String.Format(@"{0:D2}:{1:D2}", i, 0);
                cmb.Items.Add(timeStr);
            }
            
            //set defaoult time in edit time dialog
            newIndex = DateTime.Now.TimeOfDay.Hours + 1;
            // Preselects the next full hour and wraps to midnight: at 23:40 Hours is 23, so
            // newIndex becomes 24 and is reset to 0. The index counts from the first item, so it
            // matches the hours only when the combo started empty.
            if (newIndex >= 24)
                newIndex = 0;
            cmb.SelectedIndex = newIndex;
        }

        public static string NormalizeTime(string time)
        {
            time = time.Trim();
            int hour = 0, min = 0;
            int dotIndex = time.IndexOf(':');
            // A colon at index 0 is not treated as a separator. ":30" goes to the whole-string
            // branch, fails to parse and yields hour 0.
            if (dotIndex > 0)
            {
                // Any part that fails to parse counts as 0 instead of throwing.
                try { hour = Convert.ToInt32(time.Substring(0, dotIndex)); }
                catch { hour = 0; }

                try { min = Convert.ToInt32(time.Substring(dotIndex + 1)); }
                catch { min = 0; }
            }
            else
            {
                try { hour = Convert.ToInt32(time); }
                catch { hour = 0; }
                min = 0;
            }

            // Out-of-range values are clamped, not rejected: "7:75" gives "07.59" and "25" gives
            // "23.00".
            if (hour < 0) hour = 0;
            if (hour > 23) hour = 23;
            if (min < 0) min = 0;
            if (min > 59) min = 59;

            // The output uses a dot as the separator, not the colon used by the input or by
            // TimeComboPopulate's items.
            time = String.Format(@"{0:D2}.{1:D2}", hour, min);
            return time;
        }
        #endregion
    }
}
