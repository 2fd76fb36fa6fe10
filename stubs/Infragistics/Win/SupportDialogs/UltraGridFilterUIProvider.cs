// Stands in for Infragistics.Win.SupportDialogs.FilterUIProvider: the grid's date filter menu, offered for changes before it is shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Infragistics.Win.SupportDialogs.FilterUIProvider
{
    /// <summary>An item of the filter menu, known by its Id.</summary>
    public class FilterTool
    {
        internal FilterTool(string id)
        {
            Id = id;
            DisplayText = id;
        }

        public string Id { get; }
        public string DisplayText { get; set; }
    }

    public class FilterMenuTool : FilterTool
    {
        internal FilterMenuTool(string id, IEnumerable<FilterTool> tools)
            : base(id)
        {
            Tools = new List<FilterTool>(tools);
        }

        public IList<FilterTool> Tools { get; }
    }

    public class AfterMenuPopulateEventArgs : EventArgs
    {
        internal AfterMenuPopulateEventArgs(IList<FilterTool> menuItems)
        {
            MenuItems = menuItems;
        }

        public IList<FilterTool> MenuItems { get; }
    }

    public delegate void AfterMenuPopulateEventHandler(object sender, AfterMenuPopulateEventArgs e);

    public class UltraGridFilterUIProvider : Component
    {
        public event AfterMenuPopulateEventHandler AfterMenuPopulate;

        /// <summary>
        /// Builds the filter menu of a date column (clear, then the date filters with the
        /// periods and the dates in a period), lets AfterMenuPopulate change it and returns it.
        /// </summary>
        internal IList<FilterTool> PopulateMenu()
        {
            List<FilterTool> period = new List<FilterTool>();
            foreach (string id in new[] { "Quarter1", "Quarter2", "Quarter3", "Quarter4", "January", "February", "March", "April",
                "May", "June", "July", "August", "September", "October", "November", "December" })
                period.Add(new FilterTool(id));
            List<FilterTool> dates = new List<FilterTool>();
            foreach (string id in new[] { "Equals", "Before", "After", "Between", "Tomorrow", "Today", "Yesterday", "NextWeek", "ThisWeek",
                "LastWeek", "NextMonth", "ThisMonth", "LastMonth", "NextQuarter", "ThisQuarter", "LastQuarter", "NextYear", "ThisYear",
                "LastYear", "YearToDate" })
                dates.Add(new FilterTool(id));
            dates.Add(new FilterMenuTool("All Dates in the Period", period));
            List<FilterTool> menu = new List<FilterTool> { new FilterTool("Clear Filter"), new FilterMenuTool("Date Filters", dates) };
            AfterMenuPopulate?.Invoke(this, new AfterMenuPopulateEventArgs(menu));
            return menu;
        }
    }
}
