// Stand-in for the UltraWinGrid column filters: conditions that are evaluated against the rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Infragistics.Win.UltraWinGrid
{
    public enum FilterComparisionOperator
    {
        Equals,
        NotEquals,
        LessThan,
        LessThanOrEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        Like,
        NotLike,
        Match,
        DoesNotMatch,
        StartsWith,
        DoesNotStartWith,
        EndsWith,
        DoesNotEndWith,
        Contains,
        DoesNotContain
    }

    public enum FilterLogicalOperator
    {
        And,
        Or
    }

    /// <summary>Compare value meaning "the cell is empty".</summary>
    [Serializable]
    public class BlanksClass
    {
        public static readonly BlanksClass Value = new BlanksClass();

        public override string ToString()
        {
            return Resources.Customizer.GetCustomizedString("RowFilterDropDownBlanksItem");
        }
    }

    /// <summary>Compare value meaning "the cell is not empty".</summary>
    [Serializable]
    public class NonBlanksClass
    {
        public static readonly NonBlanksClass Value = new NonBlanksClass();

        public override string ToString()
        {
            return Resources.Customizer.GetCustomizedString("RowFilterDropDownNonBlanksItem");
        }
    }

    /// <summary>A named date range operand ("Today", "ThisWeek", "2017-4" ...).</summary>
    [Serializable]
    public class SpecialFilterOperand
    {
        private readonly string _Name;

        public SpecialFilterOperand(string name)
        {
            _Name = name;
        }

        public override string ToString()
        {
            return _Name;
        }

        /// <summary>Start and end (exclusive) of the range the operand names.</summary>
        internal bool GetRange(out DateTime from, out DateTime to)
        {
            DateTime today = DateTime.Today;
            int dow = ((int)today.DayOfWeek + 6) % 7;
            DateTime week = today.AddDays(-dow);
            DateTime month = today.AddDays(1 - today.Day);
            DateTime year = new DateTime(today.Year, 1, 1);
            Match m = Regex.Match(_Name, @"^(\d{4})-(\d+)$");
            switch (_Name)
            {
                case "Today": from = today; to = today.AddDays(1); return true;
                case "Yesterday": from = today.AddDays(-1); to = today; return true;
                case "Tomorrow": from = today.AddDays(1); to = today.AddDays(2); return true;
                case "ThisWeek": from = week; to = week.AddDays(7); return true;
                case "LastWeek": from = week.AddDays(-7); to = week; return true;
                case "NextWeek": from = week.AddDays(7); to = week.AddDays(14); return true;
                case "ThisMonth": from = month; to = month.AddMonths(1); return true;
                case "LastMonth": from = month.AddMonths(-1); to = month; return true;
                case "NextMonth": from = month.AddMonths(1); to = month.AddMonths(2); return true;
                case "ThisYear": from = year; to = year.AddYears(1); return true;
                case "LastYear": from = year.AddYears(-1); to = year; return true;
                case "NextYear": from = year.AddYears(1); to = year.AddYears(2); return true;
            }
            if (m.Success)
            {
                from = new DateTime(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), 1);
                to = from.AddMonths(1);
                return true;
            }
            from = to = DateTime.MinValue;
            return false;
        }
    }

    [Serializable]
    public class FilterCondition : ISerializable
    {
        private string _ColumnKey;

        public FilterCondition(UltraGridColumn column, FilterComparisionOperator op, object compareValue)
        {
            Column = column;
            ComparisionOperator = op;
            CompareValue = compareValue;
        }

        public FilterCondition(SerializationInfo info, StreamingContext context)
        {
            _ColumnKey = info.GetString("Column");
            ComparisionOperator = (FilterComparisionOperator)info.GetInt32("Operator");
            CompareValue = info.GetValue("CompareValue", typeof(object));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Column", Column != null ? Column.Key : _ColumnKey);
            info.AddValue("Operator", (int)ComparisionOperator);
            info.AddValue("CompareValue", CompareValue);
        }

        [field: NonSerialized]
        public UltraGridColumn Column { get; internal set; }

        internal string ColumnKey { get { return Column != null ? Column.Key : _ColumnKey; } }

        public FilterComparisionOperator ComparisionOperator { get; set; }
        public object CompareValue { get; set; }

        public FilterCondition Clone()
        {
            FilterCondition c = (FilterCondition)MemberwiseClone();
            return c;
        }

        private static bool IsBlank(object v)
        {
            return v == null || v is DBNull || (v is string s && s.Length == 0);
        }

        public virtual bool MeetsCriteria(UltraGridRow row)
        {
            UltraGridCell cell = row.Cells[Column];
            object value = cell.Value;
            object cmp = CompareValue;
            switch (ComparisionOperator)
            {
                case FilterComparisionOperator.Equals:
                    return AreEqual(value, cell, cmp);
                case FilterComparisionOperator.NotEquals:
                    return !AreEqual(value, cell, cmp);
                case FilterComparisionOperator.LessThan:
                    return Compare(value, cmp, out int c1) && c1 < 0;
                case FilterComparisionOperator.LessThanOrEqualTo:
                    return Compare(value, cmp, out int c2) && c2 <= 0;
                case FilterComparisionOperator.GreaterThan:
                    return Compare(value, cmp, out int c3) && c3 > 0;
                case FilterComparisionOperator.GreaterThanOrEqualTo:
                    return Compare(value, cmp, out int c4) && c4 >= 0;
            }
            string text = cell.Text ?? string.Empty;
            string operand = Convert.ToString(cmp, CultureInfo.CurrentCulture) ?? string.Empty;
            CompareInfo ci = CultureInfo.CurrentCulture.CompareInfo;
            switch (ComparisionOperator)
            {
                case FilterComparisionOperator.Contains:
                    return ci.IndexOf(text, operand, CompareOptions.IgnoreCase) >= 0;
                case FilterComparisionOperator.DoesNotContain:
                    return ci.IndexOf(text, operand, CompareOptions.IgnoreCase) < 0;
                case FilterComparisionOperator.StartsWith:
                    return ci.IsPrefix(text, operand, CompareOptions.IgnoreCase);
                case FilterComparisionOperator.DoesNotStartWith:
                    return !ci.IsPrefix(text, operand, CompareOptions.IgnoreCase);
                case FilterComparisionOperator.EndsWith:
                    return ci.IsSuffix(text, operand, CompareOptions.IgnoreCase);
                case FilterComparisionOperator.DoesNotEndWith:
                    return !ci.IsSuffix(text, operand, CompareOptions.IgnoreCase);
                case FilterComparisionOperator.Like:
                case FilterComparisionOperator.NotLike:
                    string pattern = "^" + Regex.Escape(operand).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                    bool like = Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
                    return ComparisionOperator == FilterComparisionOperator.Like ? like : !like;
                default:
                    bool match = Regex.IsMatch(text, operand, RegexOptions.IgnoreCase);
                    return ComparisionOperator == FilterComparisionOperator.Match ? match : !match;
            }
        }

        private bool AreEqual(object value, UltraGridCell cell, object cmp)
        {
            if (cmp is BlanksClass)
                return IsBlank(value);
            if (cmp is NonBlanksClass)
                return !IsBlank(value);
            if (cmp is SpecialFilterOperand sp && sp.GetRange(out DateTime from, out DateTime to))
            {
                if (IsBlank(value))
                    return false;
                DateTime d = Convert.ToDateTime(value);
                return d >= from && d < to;
            }
            if (IsBlank(cmp))
                return IsBlank(value);
            if (IsBlank(value))
                return false;
            if (Compare(value, cmp, out int c))
                return c == 0;
            return string.Equals(cell.Text, Convert.ToString(cmp), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>Compares the cell value with the operand converted to the value's type.</summary>
        private static bool Compare(object value, object cmp, out int result)
        {
            result = 0;
            if (IsBlank(value) || cmp == null || cmp is DBNull || cmp is BlanksClass || cmp is NonBlanksClass)
                return false;
            if (cmp is SpecialFilterOperand sp)
            {
                if (!sp.GetRange(out DateTime from, out DateTime to))
                    return false;
                cmp = from;
            }
            try
            {
                if (value is string s)
                {
                    result = string.Compare(s, Convert.ToString(cmp), StringComparison.CurrentCultureIgnoreCase);
                    return true;
                }
                object c = cmp is string cs && value is DateTime
                    ? DateTime.Parse(cs, CultureInfo.CurrentCulture)
                    : Convert.ChangeType(cmp, value.GetType(), CultureInfo.CurrentCulture);
                result = ((IComparable)value).CompareTo(c);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [Serializable]
    public class FilterConditionsCollection : IEnumerable
    {
        private readonly List<FilterCondition> _Items = new List<FilterCondition>();

        [NonSerialized]
        internal ColumnFilter Owner;

        public int Count { get { return _Items.Count; } }
        public FilterCondition this[int index] { get { return _Items[index]; } }
        public object[] All { get { return _Items.ToArray(); } }

        /// <summary>
        /// Only this overload is declared in this stub; the Infragistics collection also has
        /// Add(operator, compareValue), which builds the condition for the owning column.
        /// </summary>
        public FilterCondition Add(FilterCondition condition)
        {
            if (Owner != null && Owner.Column != null)
                condition.Column = Owner.Column;
            _Items.Add(condition);
            Owner?.Changed();
            return condition;
        }

        public void Clear()
        {
            _Items.Clear();
            Owner?.Changed();
        }

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }

    [Serializable]
    public class ColumnFilter
    {
        private string _ColumnKey;

        [NonSerialized]
        private UltraGridColumn _Column;

        internal ColumnFilter(UltraGridColumn column)
        {
            Column = column;
            FilterConditions = new FilterConditionsCollection();
            FilterConditions.Owner = this;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            FilterConditions.Owner = this;
        }

        public UltraGridColumn Column
        {
            get { return _Column; }
            internal set
            {
                _Column = value;
                _ColumnKey = value?.Key;
            }
        }

        internal string ColumnKey { get { return _ColumnKey; } }

        public FilterLogicalOperator LogicalOperator { get; set; }
        public FilterConditionsCollection FilterConditions { get; private set; }

        public void ClearFilterConditions()
        {
            FilterConditions.Clear();
        }

        internal void Changed()
        {
            _Column?.Band?.Layout?.Grid?.DataChanged();
        }

        /// <summary>True when the row passes every condition of this filter (combined by LogicalOperator).</summary>
        internal bool Passes(UltraGridRow row)
        {
            if (FilterConditions.Count == 0)
                return true;
            bool or = LogicalOperator == FilterLogicalOperator.Or;
            foreach (FilterCondition c in FilterConditions)
            {
                if (c.Column == null)
                    c.Column = _Column;
                bool meets = c.MeetsCriteria(row);
                if (or && meets)
                    return true;
                if (!or && !meets)
                    return false;
            }
            return !or;
        }

        internal void CopyFrom(ColumnFilter source)
        {
            LogicalOperator = source.LogicalOperator;
            FilterConditions = new FilterConditionsCollection();
            FilterConditions.Owner = this;
            foreach (FilterCondition c in source.FilterConditions)
            {
                FilterCondition copy = c.Clone();
                copy.Column = _Column;
                FilterConditions.Add(copy);
            }
        }
    }

    /// <summary>The column filters of a band, serialized by column key.</summary>
    [Serializable]
    public class ColumnFiltersCollection : IEnumerable
    {
        private readonly List<ColumnFilter> _Filters = new List<ColumnFilter>();

        [NonSerialized]
        internal UltraGridBand Band;

        internal ColumnFiltersCollection(UltraGridBand band)
        {
            Band = band;
        }

        public int Count { get { return All.Count; } }

        /// <summary>One filter per column of the band (made on first use); a deserialized copy has only its own.</summary>
        private List<ColumnFilter> All
        {
            get
            {
                if (Band != null)
                    foreach (UltraGridColumn c in Band.Columns)
                        _ = this[c];
                return _Filters;
            }
        }

        public ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                ColumnFilter f = _Filters.Find(x => x.Column == column);
                if (f == null)
                {
                    f = new ColumnFilter(column);
                    _Filters.Add(f);
                }
                return f;
            }
        }

        public ColumnFilter this[string key]
        {
            get { return this[Band.Columns[key]]; }
        }

        public void ClearAllFilters()
        {
            foreach (ColumnFilter f in _Filters)
                f.FilterConditions.Clear();
            Band?.Layout?.Grid?.DataChanged();
        }

        public void CopyFrom(ColumnFiltersCollection source)
        {
            foreach (ColumnFilter f in _Filters)
                f.FilterConditions.Clear();
            foreach (ColumnFilter f in source._Filters)
            {
                string key = f.Column != null ? f.Column.Key : f.ColumnKey;
                if (Band.Columns.Exists(key))
                    this[Band.Columns[key]].CopyFrom(f);
            }
            Band.Layout?.Grid?.DataChanged();
        }

        internal bool Passes(UltraGridRow row)
        {
            foreach (ColumnFilter f in _Filters)
                if (!f.Passes(row))
                    return false;
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return All.ToList().GetEnumerator();
        }
    }
}
