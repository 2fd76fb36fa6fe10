// Stands in for Infragistics.Win.UltraWinSchedule.UltraCalendarLook: the look settings of calendar controls.
using System.Collections.Generic;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinSchedule
{
    public enum DayOfWeekEnum
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    public enum ViewStyle
    {
        Standard,
        TwoDimensional,
        VSNET
    }

    public class UltraCalendarLook : Component
    {
        public Appearance MonthHeaderAppearance { get; } = new Appearance();
        public DaysOfWeekLookCollection DaysOfWeekLook { get; } = new DaysOfWeekLookCollection();
        public ViewStyle ViewStyle { get; set; }
    }

    public class DayOfWeekLook
    {
        public Appearance Appearance { get; } = new Appearance();
    }

    public class DaysOfWeekLookCollection
    {
        private readonly Dictionary<DayOfWeekEnum, DayOfWeekLook> _Looks = new Dictionary<DayOfWeekEnum, DayOfWeekLook>();

        public DayOfWeekLook this[DayOfWeekEnum day]
        {
            get
            {
                DayOfWeekLook look;
                if (!_Looks.TryGetValue(day, out look))
                    _Looks[day] = look = new DayOfWeekLook();
                return look;
            }
        }
    }
}
