/*
 * Sets up an Infragistics UltraGrid from the field descriptions in an RstCommonConfig, fills the
 * grid's filter drop-downs, and turns grid filter input into FilteringConditions and config
 * Conditions. ApplyParams runs first: it styles each column and builds shared value lists named
 * "List" plus the field name, and FillDropDownList later copies those lists into the filter
 * drop-downs. FillDropDownList and AddFilterCondition share the _ProposedValues cache of
 * reference-book dictionaries, which either one loads lazily through
 * ObjHelper.GetRTFs.GetRefBookValues. The static helpers turn typed or special date filter values
 * into calendar ranges and need no instance state. MergeFilterConditions copies the collected user
 * conditions into the configuration's condition collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using ZvitInterface;
using ZvitInterface.RTFDoc;
using ZvitInterface.RstCommon;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using System.Resources;

namespace ZvitClientInterface
{
    /// <summary>
    /// Holds one grid and its configuration. Every instance method reads field settings from
    /// Cfg.Fields by column key or field name, and a null FieldDescription means the column is not
    /// configured.
    /// </summary>
    public class RstGridUtils
    {
        private UltraGrid _Grid = null;
        public UltraGrid Grid { get { return this._Grid; } }
        private RstCommonConfig _Cfg = null;
        public RstCommonConfig Cfg { get { return this._Cfg; } }
        /// <summary>
        /// Maps each reference type to a dictionary from display text to numeric code. An entry is
        /// loaded once, on first use, and never reloaded here, so later FillDropDownList and
        /// AddFilterCondition calls reuse the same dictionary.
        /// </summary>
        private Dictionary<ProposedValListType, Dictionary<string, int>> _ProposedValues = new Dictionary<ProposedValListType, Dictionary<string, int>>();
        // Зображення для випадаючих списків
        private ResourceManager _ResMan = null;

        /// <summary>
        /// The resource manager is read only in ApplyParams, where it supplies images for image
        /// value lists, so it may be null if no configured field uses such a list.
        /// </summary>
        public RstGridUtils(UltraGrid grid, RstCommonConfig cfg, ResourceManager resMan)
        {
            this._Grid = grid;
            this._Cfg = cfg;
            this._ResMan = resMan;
        }
        
        /// <summary>
        /// Виконуэ налаштування таблиці на основі атрибутів конфігурації
        /// </summary>
        public void ApplyParams()
        {
            // Проходимо по всіх рівнях ієрархії таблиці
            for (int i = 0; i < this._Grid.DisplayLayout.Bands.Count; i++)
            {
                // Створення візуальних груп стовпців на основі параметрів конфігурації
                // Процедура виконується за умови налаштуваннь конфігурації та установки параметрів
                if (this._Cfg.Groups != null && this._Cfg.Groups.Count > 0 && this._Grid.DisplayLayout.Bands[i].Groups.Count == 0)
                    foreach (VisibleGroup vg in _Cfg.Groups)
                        this._Grid.DisplayLayout.Bands[i].Groups.Add(vg.Name, vg.Caption).Header.Appearance.FontData.Bold = DefaultableBoolean.True;

                // Виконуємо налаштування стовбців грід-таблиці
                UltraGridBand band = this._Grid.DisplayLayout.Bands[i];
                // Each column either gets its settings from the configuration or is hidden by the
                // final else branch, so columns missing from the configuration never stay visible.
                foreach (UltraGridColumn col in band.Columns)
                {
                    // Перевіряємо, чи стовпець описаний у конфігурації, перешкоджаємо помилковому доступу до NULL-об*єктів
                    FieldDescription fd = this._Cfg.Fields[col.Key];
                    // A field with an empty Caption counts as unconfigured, and its column is
                    // hidden just like a column with no FieldDescription.
                    if (fd != null && !string.IsNullOrEmpty(fd.Caption))
                    {
                        // Видимість стовбця
                        col.Hidden = fd.Excluded;
                        // Заголовок стовбця
                        col.Header.Caption = fd.Caption;

                        // Приписання поля конфігурації до групи на основі налаштувань конфігурації
                        if (fd.VGroup != null && col.Group == null)
                            col.Group = band.Groups[fd.VGroup.Name];

                        // Ширина стовбця
                        if (fd.Width > 0)
                            col.Width = fd.Width;

                        // Формат відображення значень стовбця згідно типу даних
                        if (string.IsNullOrEmpty(col.Format))
                        {
                            // This type-based formatting runs only while the column has no Format
                            // yet, so a format set earlier, for example by a previous ApplyParams
                            // call, is kept.
                            if (fd.FieldType == typeof(DateTime))
                                col.Format = (fd.DateWithTime ? "dd.MM.yyyy HH:mm" : "dd.MM.yyyy");

                            else if (fd.FieldType == typeof(float) || fd.FieldType == typeof(double) || fd.FieldType == typeof(decimal))
                            {
                                // The number of decimals is at least two. Precision 4 gives
                                // "#0.0000", while Precision 0, 1 or 2 all give "#0.00".
                                if (fd.Precision > 2)
                                {
                                    col.Format = "#0." + new string('0', fd.Precision);
                                }
                                else
                                {
                                    col.Format = "#0.00";
                                }
                                // This right alignment is only a default. The explicit Align
                                // setting below runs afterwards and overrides it.
                                col.CellAppearance.TextHAlign = HAlign.Right; // setting right alignment to number cells
                            }
                            else if (fd.FieldType == typeof(System.Boolean))
                                col.Style = ColumnStyle.CheckBox;
                        }

                        // With CellTextAlign_Undef the alignment stays as the type step set it, or
                        // as the grid's default.
                        if (fd.Align != CellTextAlign.CellTextAlign_Undef)
                        {
                            switch (fd.Align)
                            {
                                case CellTextAlign.CellTextAlign_Center: col.CellAppearance.TextHAlign = HAlign.Center; break;
                                case CellTextAlign.CellTextAlign_Left: col.CellAppearance.TextHAlign = HAlign.Left; break;
                                case CellTextAlign.CellTextAlign_Right: col.CellAppearance.TextHAlign = HAlign.Right; break;
                            }
                        }

                        // Створення випадаючого спику для відображення встановлених параметрів атрибута стовпця конфігурації
                        if (fd.ValList != null)
                        {
                            // Якщо список ValueList було додано раніше, витягуємо його з вже існуючих. Інакше - створюємо новий
                            ValueList vl;
                            // Value lists belong to the layout rather than to a band, and their
                            // key depends only on the field name. A second band with the same
                            // field reuses the list, so its items are added only once.
                            int index = _Grid.DisplayLayout.ValueLists.IndexOf("List" + fd.Name);
                            if (index < 0)
                            {
                                vl = _Grid.DisplayLayout.ValueLists.Add("List" + fd.Name);

                                // Заповнюємо створений випадаючий список 
                                foreach (VListItem vli in fd.ValList)
                                {
                                    string text = vli.Value;
                                    // A blank text becomes null so that cells whose code maps to
                                    // an empty display value render as nothing.
                                    if (string.IsNullOrEmpty(text)) text = null; // необхідно д/коректного рендерингу стовбця, де не потрібно відображати нічого з пустих даних
                                    // The item's data value is the VListItem Code and its display
                                    // text is Value. For image lists, Value also serves as the
                                    // resource name of the picture.
                                    ValueListItem vlItem = vl.ValueListItems.Add(vli.Code, text);
                                    if (fd.ValList.Type == VListType.VLT_ImageValueList)
                                    {
                                        // The picture is looked up in the resource manager by the
                                        // item's Value string.
                                        vlItem.Appearance.Image = _ResMan.GetObject(vli.Value);
                                    }
                                }
                                if (fd.ValList.Type == VListType.VLT_ImageValueList)
                                {
                                    // Picture style is what FillDropDownList later checks to
                                    // decide whether filter items carry codes and images instead
                                    // of text.
                                    vl.DisplayStyle = ValueListDisplayStyle.Picture;
                                }
                            }
                            else
                                vl = _Grid.DisplayLayout.ValueLists[index];

                            // приписування випадаючого списку ValueList до стовбця Column
                            col.ValueList = vl;

                            // filter operators available for list values
                            col.FilterOperatorDropDownItems = Infragistics.Win.UltraWinGrid.FilterOperatorDropDownItems.Equals | Infragistics.Win.UltraWinGrid.FilterOperatorDropDownItems.NotEquals;
                            
                            // equality filter by default
                            col.FilterOperatorDefaultValue = Infragistics.Win.UltraWinGrid.FilterOperatorDefaultValue.Equals;

                            // Shows the filter operand through the column's own filter UI, so the
                            // operand is picked from the value list.
                            col.FilterOperandStyle = FilterOperandStyle.FilterUIType;

                            col.CellAppearance.ImageHAlign = Infragistics.Win.HAlign.Center;
                            // Places the filter operator together with the operand and centres
                            // cell images, which matters for picture lists.
                            col.FilterOperatorLocation = FilterOperatorLocation.WithOperand;
                        }

                        // параметри фільтрації по стовбцю у крисочку
                        if (fd.ValChoise != null)
                        {
                            // Free-choice fields use the same filter UI style, and their drop-down
                            // items come from FillDropDownList.
                            col.FilterOperandStyle = FilterOperandStyle.FilterUIType;
                        }

                    }
                    // якщо не вказано стовбець, у конфігурації, ховаємо його
                    else col.Hidden = true;
                }
            }
        }


        /// <summary>
        /// Виконує заповнення списків операторів для задання фільтрів застосованих до даних сітки UltraWinGrid
        /// </summary>
        public void FillDropDownList(BeforeRowFilterDropDownPopulateEventArgs e)
        {
            // Дія застосовується для списку appValList
            if (e.Column.ValueList != null)
            {
                // For the columns in lstColWithSymbols, the filter list shows text even when the
                // source list is a picture list.
                if (lstColWithSymbols.Contains(e.Column.Key))
                    e.ValueList.DisplayStyle = ValueListDisplayStyle.DisplayText; // для єдиного типу [bit, *YesNo] Picture не відображає *-символ

                // The filter drop-down gets its own copy of the column's value list items, rebuilt
                // from the source list on each call.
                ValueList appValList = e.Column.ValueList as ValueList;
                foreach (ValueListItem vli in appValList.ValueListItems)
                {
                    // For picture lists each filter item keeps the item's data value (the code)
                    // with empty text. Otherwise the display text is both value and text, so a
                    // plain item with code 1 and text "A" becomes the filter item ("A", "A").
                    object objDataVal = (appValList.DisplayStyle == ValueListDisplayStyle.Picture ? vli.DataValue : vli.DisplayText);
                    string displayVal = (appValList.DisplayStyle == ValueListDisplayStyle.Picture ? String.Empty : vli.DisplayText);
                    // Items with an image get a single space as text so the drop-down shows the
                    // picture instead of an empty entry.
                    if (vli.Appearance.Image != null)
                        e.ValueList.ValueListItems.Add(objDataVal, " ").Appearance.Image = vli.Appearance.Image;
                    else
                        e.ValueList.ValueListItems.Add(objDataVal, displayVal);
                }
                // Marks the event handled so the grid does not add its default distinct-value
                // items, and skips the free-choice branch.
                e.Handled = true;
                return;
            }

            // Дія застосовується для списку вільного вибору
            FieldDescription fd = this.Cfg.Fields[e.Column.Key];
            if (fd != null && fd.ValChoise != null)
            {
                // Removes whatever the grid put into the list before the configured choices are
                // added.
                e.ValueList.ValueListItems.Clear();

                // Якщо список попередньо задано - список явно наповнюється установленими параметрами налаштувань

                if (fd.ValChoise.RawSet != null)
                {
                    // Each raw string is both the data value and the display text.
                    foreach (string val in fd.ValChoise.RawSet)
                        e.ValueList.ValueListItems.Add(val, val);
                }
                else // Інакше - заповнення списку виконуємо на основі визначеного словника даних
                {
                    Dictionary<string, int> dict;
                    // The reference book is fetched only on the first request for this reference
                    // type and then kept in _ProposedValues.
                    if (!_ProposedValues.TryGetValue(fd.ValChoise.Ref, out dict))
                    {
                        dict = ObjHelper.GetRTFs.GetRefBookValues(fd.ValChoise.Ref);
                        _ProposedValues.Add(fd.ValChoise.Ref, dict);
                    }

                    // Items show the reference text, and the Tag carries its numeric code.
                    foreach (KeyValuePair<string, int> kv in dict)
                        e.ValueList.ValueListItems.Add(kv.Key, kv.Key).Tag = kv.Value;
                }

                // Marks the event handled, so the grid keeps only these configured items.
                e.ValueList.DisplayStyle = ValueListDisplayStyle.DisplayTextAndPicture;
                // Заповнення блоку значень виконано
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds a condition with FilterConditionLogicalOperator.Undefined, so the full overload
        /// decides how it combines.
        /// </summary>
        public void AddFilterCondition(FilteringConditions conds, Type dataType, ConditionType oper, string colKey, object value)
        {
            AddFilterCondition(conds, dataType, oper, colKey, value, FilterConditionLogicalOperator.Undefined);
        }

        /// <summary>
        /// Rewrites one grid filter step by step before storing it. First, free-choice text becomes
        /// a code list. Second, In and NotIn on value-list fields become code lists. Third,
        /// fractional numbers get tolerance bounds. Then creator and modifier name columns are
        /// skipped, SENDSTT state 39 adds 190, and PAYFORMCD values become strings.
        /// </summary>
        public void AddFilterCondition(FilteringConditions conds, Type dataType, ConditionType oper, string colKey, object val, FilterConditionLogicalOperator LogicalOperator)
        {
            FieldDescription fd = this.Cfg.Fields[colKey];

            // For proposed values translation
            if (fd != null && fd.ValChoise != null && fd.ValChoise.Ref != ProposedValListType.PVLT_Undef && val != null && val.GetType() == typeof(string))
            {
                Dictionary<string, int> dict;
                // Uses the same lazily filled cache as FillDropDownList, so the reference book is
                // fetched at most once per type.
                if (!this._ProposedValues.TryGetValue(fd.ValChoise.Ref, out dict))
                {
                    dict = ObjHelper.GetRTFs.GetRefBookValues(fd.ValChoise.Ref);
                    this._ProposedValues.Add(fd.ValChoise.Ref, dict);
                }
                int retCode = -1;
                // Only text found in the reference book is translated. For example, a dictionary
                // entry "X"→5 turns the condition into ctInList with List<int>{5}, data type
                // Int16, on TranslateTo or the original column key. Unknown text leaves the
                // condition as it was.
                if (dict.TryGetValue(val.ToString(), out retCode))
                {
                    dataType = typeof(System.Int16);
                    // за відсутності назви спеціфікатора атрибутного поля його імена приводяться до одного
                    colKey = fd.ValChoise.TranslateTo != null ? fd.ValChoise.TranslateTo : colKey;
                    oper = ConditionType.ctInList;
                    List<int> listVals = new List<int>();
                    listVals.Add(retCode);
                    val = listVals;
                }
            }
            if (fd != null && fd.ValList != null)
            {
                // For value-list fields, ctIn and ctNotIn ignore the incoming value and use every
                // Code of the field's list. Other operators pass through unchanged.
                List<int> vals = new List<int>();
                foreach(VListItem vli in fd.ValList)
                {
                    vals.Add(vli.Code);
                }
                if (oper == ConditionType.ctNotIn)
                {
                    dataType = typeof(Int16);
                    oper = ConditionType.ctNotInList;
                    val = vals;
                }
                else if (oper == ConditionType.ctIn)
                {
                    dataType = typeof(Int16);
                    oper = ConditionType.ctInList;
                    val = vals;
                }
            }
            
            // For two float variants translation
            if (dataType == typeof(decimal) || dataType == typeof(double))
            {
                double dVal = 0;
                Int64 lVal = 0;
                // Dots become commas before parsing, and double.Parse uses the current culture, so
                // the value is read where the comma is the decimal separator.
                string strVal = val.ToString().Replace('.', ',');
                // Any parse or conversion failure is caught below, and the condition then keeps
                // its original value and operator.
                try
                {
                    dVal = strVal == null ? 0 : double.Parse(strVal);
                    lVal = strVal == null ? 0 : Convert.ToInt64(dVal);
                    // Convert.ToInt64 rounds, so a value counts as fractional when rounding
                    // changes it. For example, 12.5 gives 12 and counts as a fraction, while 12.0
                    // gives 12 and is treated as whole, and zero is never treated as a fraction.
                    if (dVal != 0 && dVal != Convert.ToDouble(lVal)) // It's fraction case
                    {
                        if (oper == ConditionType.ctLessThan || oper == ConditionType.ctGreaterThan) // Fixing fraction precision limits
                        {
                            // Strict comparisons are moved by 0.00005 away from the value. For
                            // example, < 12.5 becomes < 12.49995 and > 12.5 becomes > 12.50005,
                            // each stored as a comma-separated string.
                            strVal = (dVal + (oper == ConditionType.ctLessThan ? -0.00005 : 0.00005)).ToString();
                            if (strVal != string.Empty)
                                val = strVal.Replace('.', ',');
                        }
                        else if (oper == ConditionType.ctEqual)
                        {
                            // Equality on a fractional value is stored as two conditions, a
                            // ctLessThan built from dVal − 0.00005 and a ctGreaterThan built from
                            // dVal + 0.00005, both with the same logical operator.
                            strVal = (dVal - 0.00005).ToString();
                            if (strVal != string.Empty)
                                val = strVal.Replace('.', ',');

                            // Composite filter
                            conds.AddCond(dataType, ConditionType.ctLessThan, colKey, val, LogicalOperator);

                            strVal = (dVal + 0.00005).ToString();
                            if (strVal != string.Empty)
                                val = strVal.Replace('.', ',');
                            // The method returns after the two bounds, so the column-specific
                            // rules further down never see this condition.
                            conds.AddCond(dataType, ConditionType.ctGreaterThan, colKey, val, LogicalOperator);

                            // All done
                            return;
                        }
                    }
                }
                catch { }

            }
            // Фільтр за іменами користувачів-створювачів та модифікаторів не застосовується
            if (colKey != "CRTUNAME" && colKey != "MODUNAME")
            {
                // Стан 39 у фільтрі доповнюється станом 190
                if (colKey == "SENDSTT" && ((List<int>)val).Contains(39))
                {
                    // For SENDSTT the value is cast to List<int> and changed in place. A list {39}
                    // becomes {39, 190}, and a list that already holds 190 is not given a
                    // duplicate.
                    if (!((List<int>)val).Contains(190))
                        ((List<int>)val).Add(190);
                    // Returns early so the general AddCond below does not store the condition a
                    // second time.
                    conds.AddCond(dataType, oper, colKey, val, LogicalOperator);
                    return;
                }
                // PAYFORMCD conditions store the value's ToString form. Every other column keeps
                // the value object as it is.
                conds.AddCond(dataType, oper, colKey, colKey == "PAYFORMCD" ? val.ToString() : val, LogicalOperator);
            }
        }

        /// <summary>
        /// This method tries to convert a string to a DataTime value.
        /// </summary>
        /// <param name="strDateTimeVal">Expected the string which representt cell's date time format to be converted</param>
        /// <param name="dateRet">The referenced var which bears convert result in back</param>
        /// <returns>True if convertion succeed and False for a convertion failure</returns>
        public static bool TryParseDateTimeFromStr(string strDateTimeVal, ref DateTime dateRet)
        {
            // The whole parse is wrapped in a try, so any exception gives false. A null string,
            // for example, fails on its Length check and is caught.
            bool ret = false;
            try
            {
                // Check prerequisites...
                if (strDateTimeVal.Length == 0 || strDateTimeVal.Contains("Порож")) return false;
                // Culture-aware parsing is tried first. Only input it rejects goes through the
                // normalization and the fixed format list below.
                if (DateTime.TryParse(strDateTimeVal, out dateRet)) return true; // mm.dd.yyyy <> dd.mm.yyyy...

                // PM is detected before the letters A, P and M are removed, because the hour shift
                // below depends on it.
                bool IsShiftSetted = strDateTimeVal.ToUpper().Contains("PM");
                int tmpHDigits = 0;

                // Modify string if ! has to be sure before calling Convert..
                strDateTimeVal = // Remove extra symbols which might be applyed by user
                    strDateTimeVal.Replace('-', '.').Replace('/', '.').Replace('-', '.')
                    .Replace('A', ' ').Replace('P', ' ').Replace('M', ' ').Trim();

                // Applying string normalization for user input strings which may have
                // fewer than 2 symbols as non-dot separated inside substrings, for example: 02.6.11 15:6

                string[] tmpNorm = strDateTimeVal.Split(new char[] { ' ', 'T' }, StringSplitOptions.RemoveEmptyEntries);
                // At this point dashes and slashes have become dots and the uppercase A, P and M
                // have become spaces. For example, "2/6/2011 3:6 PM" becomes "2.6.2011 3:6", which
                // splits at the space or 'T' into a date token and a time token.
                string strDatePart = tmpNorm.Length == 0 ? String.Empty : tmpNorm[0];
                string strTimePart = tmpNorm.Length > 1 ? tmpNorm[1] : String.Empty;
                string[] tmpPartsNorm = strDatePart.Split(new char[] { '.' });
                string[] tmpTimeNorm = strTimePart.Split(new char[] { ':' });

                string normalized = string.Empty;
                // Single-digit date parts get a leading zero, so "2.6.2011" becomes "02.06.2011".
                foreach (string norm in tmpPartsNorm)
                {
                    if (normalized.Length > 0) normalized += ".";
                    normalized += norm.Length == 1 ? "0" + norm : norm;
                }
                strDatePart = normalized;

                normalized = string.Empty;
                foreach (string norm2 in tmpTimeNorm)
                {
                    // Only the first time part, the hour, is shifted for PM, by adding 12 when it
                    // parses as a number greater than zero. "3:6" with PM becomes "15:06".
                    strTimePart = norm2;
                    if (normalized.Length > 0) normalized += ":";
                    else if (IsShiftSetted && norm2.Length > 0 && int.TryParse(norm2, out tmpHDigits) && tmpHDigits > 0)
                        strTimePart = (tmpHDigits + 12).ToString();
                    normalized += (strTimePart.Length == 1 ? "0" + strTimePart : strTimePart);
                }

                // Time value future computing flow
                strTimePart = normalized.Length > 0 ? normalized : "00:00:00";
                // The example gives "02.06.2011 15:06" here. Without a date part the string is
                // left as it was after the symbol replacement.
                if (strDatePart != string.Empty) // After normalization needs rejoin into issue destination value string
                    strDateTimeVal = strDatePart + " " + strTimePart;


                // Attempt to convert user input string by mausk workaround
                var formats = new string[] { "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "dd.MM.yyyy HH", "dd.MM.yy HH:mm:ss",
                "dd.MM.yy HH:mm", "dd.MM.yy HH", "yyyy.MM.dd HH:mm:ss", "yyyy.MM.dd HH:mm", "yyyy.MM.dd HH", "yy.MM.dd HH:mm:ss",
                "yy.MM.dd HH:mm", "yy.MM.dd HH", "MM.dd.yyyy HH:mm:ss", "MM.dd.yyyy HH:mm", "MM.dd.yyyy HH", "MM.dd.yy HH:mm:ss", 
                "MM.dd.yy HH:mm", "MM.dd.yy HH", "yyyy.dd.MM HH:mm:ss", "yyyy.dd.MM HH:mm", "yyyy.dd.MM HH", "yy.dd.MM HH:mm:ss", 
                "yy.dd.MM HH:mm", "yy.dd.MM HH", "TERM"};

                // Formats are tried in order up to the "TERM" sentinel, and the first match wins.
                // Day-first patterns come before month-first ones, so "02.06.2011 15:06" is read
                // as day 2 of month 6 by "dd.MM.yyyy HH:mm".
                for (int i = 0; formats[i] != "TERM"; i++)
                {
                    if (DateTime.TryParseExact(strDateTimeVal, formats[i], CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out dateRet))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            catch { }
            return ret;
        }

        // Boolean logical operators come help
        public static FilterConditionLogicalOperator GetLogicalOperation(FilterLogicalOperator? logOp)
        {
            // A null operator, or any value other than And or Or, maps to Undefined.
            FilterConditionLogicalOperator ret = FilterConditionLogicalOperator.Undefined;
            if (logOp.HasValue)
            {
                if (logOp == FilterLogicalOperator.And)
                    ret = FilterConditionLogicalOperator.And;
                if (logOp == FilterLogicalOperator.Or)
                    ret = FilterConditionLogicalOperator.Or;
            }
            return ret;
        }

        /// <summary>
        /// Якщо задано логічні параметри дати або часу фільтрації, такі дата, день, тиждень або місяць, то даний метод виконає заміну фільтрованих значень календарними діапазонами.
        /// </summary>
        /// <returns>True якщо на грід - поле передано діапазон дат/часу, False в разі складного фільтру або не вибору діапазону часу</returns>
        public static bool ReplaseConditionsDateTimeRange(ColumnFilter filter, ConditionType oper, ref FilteringConditions _filterConditions)
        {
            // A filter with a single condition never stays an Or filter. This is done before the
            // type check, so it also applies to non-date columns.
            if (filter.FilterConditions.Count == 1 && filter.LogicalOperator == FilterLogicalOperator.Or)
                filter.LogicalOperator = FilterLogicalOperator.And;
            if (filter.Column.DataType != typeof(DateTime)) return false;

            bool ret = false;
            DateTime date = DateTime.MinValue;
            try
            {
                // Named periods apply only when the filter has exactly one condition. They add a
                // ctBetween range to _filterConditions and leave the grid filter itself unchanged.
                if (filter.FilterConditions.Count == 1)
                {
                    DateTime dateRange = DateTime.Today;
                    string originConditionVal = filter.FilterConditions[0].CompareValue.ToString();
                    if (originConditionVal == "Yesterday" || originConditionVal == "Today" || originConditionVal == "Tomorrow")
                    {
                        if (originConditionVal == "Yesterday")
                            dateRange = dateRange.AddDays(-1);
                        if (originConditionVal == "Tomorrow")
                            dateRange = dateRange.AddDays(1);

                        // The day range runs from day D at 00:00:00.000 to D at 23:59:59.999.
                        // Yesterday and Tomorrow move D by one day from today.
                        _filterConditions.AddCond(filter.FilterConditions[0].Column.Key, FilteringConditionDataType.fcdtDTime, ConditionType.ctBetween, dateRange.Date, (dateRange.Date.AddDays(1)).AddMilliseconds(-1));
                        ret = true;
                    }
                    else if (originConditionVal == "ThisWeek" || originConditionVal == "LastWeek" || originConditionVal == "NextWeek")
                    {
                        // Weeks start on Monday. Sunday (0) gives −1, which becomes 6 days back,
                        // while Wednesday (3) gives 2 days back. Each range covers seven days
                        // ending one millisecond before the next Monday.
                        int normDayWeek = ((int)dateRange.DayOfWeek) - 1;
                        dateRange = dateRange.AddDays(-1 * (normDayWeek < 0 ? normDayWeek + 7 : normDayWeek)); // first day of current week

                        if (originConditionVal == "LastWeek")
                            dateRange = dateRange.AddDays(-7);
                        if (originConditionVal == "NextWeek")
                            dateRange = dateRange.AddDays(7);

                        _filterConditions.AddCond(filter.FilterConditions[0].Column.Key, FilteringConditionDataType.fcdtDTime, ConditionType.ctBetween, dateRange.Date, (dateRange.Date.AddDays(7)).AddMilliseconds(-1));
                        ret = true;
                    }
                    else if (originConditionVal == "ThisMonth" || originConditionVal == "LastMonth" || originConditionVal == "NextMonth")
                    {
                        // Steps back to day 1 of the current month, then moves whole months for
                        // LastMonth or NextMonth. The range ends one millisecond before the first
                        // day of the following month.
                        dateRange = dateRange.AddDays(-1 * (dateRange.Day - 1)); // first day of current month

                        if (originConditionVal == "LastMonth")
                            dateRange = dateRange.AddMonths(-1);
                        if (originConditionVal == "NextMonth")
                            dateRange = dateRange.AddMonths(1);

                        _filterConditions.AddCond(filter.FilterConditions[0].Column.Key, FilteringConditionDataType.fcdtDTime, ConditionType.ctBetween, dateRange.Date, (dateRange.Date.AddMonths(1)).AddMilliseconds(-1));
                        ret = true;
                    }
                }

                // A single equality condition whose value parses to a date at midnight is turned
                // into a range on the grid filter. A value with a time part does not qualify.
                if (!ret && oper == ConditionType.ctEqual && filter.FilterConditions.Count == 1 && TryParseDateTimeFromStr(filter.FilterConditions[0].CompareValue.ToString(), ref date) && date.Date == date)
                {
                    // Date Part
                    bool IsPeriodRequested = false;
                    // A special operand whose text is a four-digit year, a dash and a number means
                    // a whole month, so the range covers a month instead of a day.
                    if (filter.FilterConditions[0].CompareValue is SpecialFilterOperand && new Regex(@"^\d{4}-\d+$").IsMatch(filter.FilterConditions[0].CompareValue.ToString()))
                    {
                        // this is the month filter
                        // e.g. '2017-4'
                        IsPeriodRequested = true;
                    }
                    
                    // WorkArround.
                    oper = ConditionType.ctLessThan;
                    // Comes to fix the equal condition after grid button has been assigned to be >= =< (otherwise the empty parts might remain)
                    filter.LogicalOperator = FilterLogicalOperator.And;
                    filter.FilterConditions[0].CompareValue = date.Date;
                    filter.FilterConditions[0].ComparisionOperator = FilterComparisionOperator.GreaterThanOrEqualTo;
                    
                    // The first condition becomes >= the start of the date, and its clone becomes
                    // <= the end of that day or month. Equality to day D thus becomes D 00:00:00
                    // to D 23:59:59.999.
                    FilterCondition newFilterCondition = (FilterCondition)filter.FilterConditions[0].Clone();
                    // inserting by month
                    if (IsPeriodRequested)
                    {
                        newFilterCondition.CompareValue = (date.Date.AddMonths(1)).AddMilliseconds(-1);
                    }
                    else // Inserting by day.
                        newFilterCondition.CompareValue = (date.Date.AddDays(1)).AddMilliseconds(-1);
                    newFilterCondition.ComparisionOperator = FilterComparisionOperator.LessThanOrEqualTo;
                    filter.FilterConditions.Add(newFilterCondition);
                }

                // This block handles an And range of exactly two conditions in the order >= then
                // <=, either built just above or entered by the user.
                if (!ret && filter.LogicalOperator != FilterLogicalOperator.Or && filter.FilterConditions.Count == 2 && filter.FilterConditions[0].ComparisionOperator == FilterComparisionOperator.GreaterThanOrEqualTo && filter.FilterConditions[1].ComparisionOperator == FilterComparisionOperator.LessThanOrEqualTo)
                {
                    if (oper == ConditionType.ctLessThan)
                    {
                        // These defaults are the bounds used when a side's value text is empty.
                        DateTime FromVal = new DateTime(1900, 1, 1), ToVal = new DateTime(2900, 1, 1);

                        bool bFromStr = filter.FilterConditions[0].CompareValue.GetType() == typeof(string),
                             bToStr = filter.FilterConditions[1].CompareValue.GetType() == typeof(string);

                        string fromOrig = filter.FilterConditions[0].CompareValue.ToString(),
                               toOrig = filter.FilterConditions[1].CompareValue.ToString();

                        if (bFromStr)
                        {
                            // Text holding a parenthesis, such as "Label (value)", is reduced to
                            // the part inside, giving "value". A '(' at position 0 is not
                            // stripped, because the check needs an index greater than zero.
                            if (fromOrig.IndexOf('(') > 0)
                                fromOrig = fromOrig.Substring(fromOrig.IndexOf('(')).Replace('(', ' ').Replace(')', ' ').Trim();
                            else fromOrig = fromOrig.Trim();
                        }
                        if (bToStr)
                        {
                            if (toOrig.IndexOf('(') > 0)
                                toOrig = toOrig.Substring(toOrig.IndexOf('(')).Replace('(', ' ').Replace(')', ' ').Trim();
                            else toOrig = toOrig.Trim();
                        }

                        // A side that is not a string, or whose text fails to parse, is cast to
                        // DateTime. If that cast fails, the outer catch clears every condition of
                        // the filter.
                        if (fromOrig.Length > 0)
                            if (!bFromStr || !TryParseDateTimeFromStr(fromOrig, ref FromVal))
                                FromVal = (DateTime)filter.FilterConditions[0].CompareValue;
                        if (toOrig.Length > 0)
                            if (!bToStr || !TryParseDateTimeFromStr(toOrig, ref ToVal))
                                ToVal = (DateTime)filter.FilterConditions[1].CompareValue;


                        // Both bounds are cut to whole seconds. A To value at exactly midnight is
                        // first moved to the end of that day, so it ends up as 23:59:59.
                        FromVal = FromVal.AddTicks(-(FromVal.Ticks % TimeSpan.TicksPerSecond));
                        if (ToVal.Date == ToVal)
                            ToVal = ToVal.AddDays(1).AddMilliseconds(-1);
                        ToVal = ToVal.AddTicks(-(ToVal.Ticks % TimeSpan.TicksPerSecond));

                        //It closes an isue with <=> logic when it became compared with Sstrings
                        filter.FilterConditions[0].CompareValue = FromVal;
                        // The grid's upper bound is set just under the next second. For a To value
                        // of 23:59:59, the remainder term is zero, so the result is 23:59:59 plus
                        // one second minus one tick.
                        filter.FilterConditions[1].CompareValue = ToVal.AddSeconds(1).AddTicks(-(ToVal.Ticks % TimeSpan.TicksPerSecond) - 1);


                        // For Better sql server environment utilization
                        _filterConditions.AddCond(filter.FilterConditions[0].Column.Key, FilteringConditionDataType.fcdtDTime, ConditionType.ctBetween, FromVal, ToVal);
                    }
                    // The range counts as handled even when oper is not ctLessThan, in which case
                    // the conditions are left as they are and nothing is added.
                    ret = true;
                }
                else if (!ret)
                {
                    // As a fallback, each condition is checked on its own. Only dates at midnight
                    // are mapped, and they are added to _filterConditions one at a time.
                    string strTest = string.Empty;
                    for (int i = 0; i < filter.FilterConditions.Count; i++)
                    {
                        strTest = filter.FilterConditions[i].CompareValue.ToString(); // test. is blanked case?
                        // A blank condition, or one whose value contains "Порож", stops the loop
                        // with false. Conditions added for earlier entries stay in
                        // _filterConditions.
                        if (strTest.Contains("Порож") || strTest == string.Empty)
                        {
                            ret = false;
                            if (filter.FilterConditions.Count == 1 && filter.LogicalOperator == FilterLogicalOperator.Or)
                                filter.LogicalOperator = FilterLogicalOperator.And;
                            break;
                        }
                        // Each date is moved to the day edge that fits its operator. > D becomes >
                        // D 23:59:59.999, >= D becomes D 00:00, < D becomes < D 00:00, and <= D
                        // becomes the end of D. Any other operator makes the result false.
                        if (TryParseDateTimeFromStr(strTest, ref date) && date.Date == date)
                        {
                            ret = true;
                            switch (filter.FilterConditions[i].ComparisionOperator)
                            {
                                case FilterComparisionOperator.GreaterThan:
                                    filter.FilterConditions[i].CompareValue = (date.Date.AddDays(1)).AddMilliseconds(-1); break;
                                case FilterComparisionOperator.GreaterThanOrEqualTo:
                                    filter.FilterConditions[i].CompareValue = date.Date; break;
                                case FilterComparisionOperator.LessThan:
                                    filter.FilterConditions[i].CompareValue = date.Date; break;
                                case FilterComparisionOperator.LessThanOrEqualTo:
                                    filter.FilterConditions[i].CompareValue = (date.Date.AddDays(1)).AddMilliseconds(-1); break;
                                default: ret = false; break;
                            }
                            try
                            {
                                // The grid operator is translated through FilterUtils, and any
                                // failure to add is ignored, so the loop moves on to the next
                                // condition.
                                if (ret == true)
                                    _filterConditions.AddCond(filter.FilterConditions[i].Column.Key, FilteringConditionDataType.fcdtDTime, FilterUtils.GetFilterConditionOperation(filter.FilterConditions[i].ComparisionOperator).Value, filter.FilterConditions[i].CompareValue);
                            }
                            catch
                            {
                                ;
                            }
                        }
                        else
                            ret = false;
                    }
                }
            }
            catch
            {
                // An exception anywhere above removes every condition from the grid filter and
                // returns the result reached so far.
                filter.FilterConditions.Clear();
            }
            return ret;
        }

        /// <summary>
        /// Метод виконує прив*язку встановлених фільтраційних умов до конфігурації
        /// </summary>
        /// <param name="conds">Задані користувачем умови</param>
        /// <param name="configConds">Конфігурація (config-file)</param>
        public void MergeFilterConditions(FilteringConditions conds, ConditionsCollection configConds)
        {
            // Хеш сгрупованих даних
            Dictionary<string, int> dictGroups = new Dictionary<string, int>();
            // Numbers start at 1 and are given out in the order in which field names first appear
            // without their own group id.
            int groupCounter = 1;
            // Holds the name of each field whose first user condition meets an existing config
            // condition of the same name.
            Dictionary<string, bool> dictUserConds = new Dictionary<string, bool>();

            foreach (FilteringCondition fc in conds)
            {
                // Пройдемо по всіх наявних фільтраційних умов відносно заданих користувачем
                FieldDescription fd = this._Cfg.Fields[fc.FldName];
                // Fields marked IncludeAfterQuery, and names missing from the configuration, are
                // not copied into the config conditions.
                if (fd != null && !fd.IncludeAfterQuery)
                {
                    // A SENDSTT condition is skipped when configConds already holds a condition
                    // under that name.
                    if (!dictUserConds.ContainsKey(fd.Name) && configConds[fd.Name] != null)
                        if (fc.FldName == "SENDSTT") continue;
                        else dictUserConds.Add(fd.Name, false);
                    
                    object val1 = fc.Val;
                    object val2 = fc.Val2;

                    ConditionType op = fc.Operation;
                    // The condition takes the field name from the configuration and its DataType
                    // from the runtime type of the first value, which is null when there is no
                    // value.
                    Condition cond = new Condition
                    {
                        Name = fd.Name,
                        Alias = true,
                        Type = op,
                        DataType = fc.Val == null ? null : fc.Val.GetType(),
                        Value = val1,
                        Value2 = val2,
                        UserFilterCond = true,
                        GrpId=fc.GrpId,
                        ApplyForSubqueies=true,
                        LogicalOperator=fc.LogicalOperator
                    };
                    // Conditions without a positive group id get one group per field name.
                    // Conditions on fields A, B and A get groups 1, 2 and 1, while a positive
                    // GrpId from the user is kept.
                    if (cond.GrpId <= 0)
                    {
                        int nGrId;
                        if (!dictGroups.TryGetValue(fd.Name, out nGrId))
                        {
                            nGrId = groupCounter++; // gid for group start on 1
                            dictGroups.Add(fd.Name, nGrId);
                        }
                        cond.GrpId = nGrId;
                    }
                    configConds.Add(cond);
                }
            }

            // Ренувємо умови у конфігурації, оскільки умови було додано лише в локальну змінну.
            configConds.Renew();
        } // MergeFilterConditions

        /// <summary>
        /// Columns whose filter drop-down always shows text instead of pictures. FillDropDownList
        /// checks column keys against this list.
        /// </summary>
        public static List<string> lstColWithSymbols = new List<string> { "HASGOVQRY", "SENDDPA", 
            "CHECKCONTR", "HAS_COUNTERPART_REF", "PDFEXPSTT", "HASLINKED_DISP", "HASATTACH",
            "CHECKRVS", "ISARCHIVE" };
    }
}
