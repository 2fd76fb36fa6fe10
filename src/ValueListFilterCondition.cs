using System;
using Infragistics.Win.UltraWinGrid;
using System.Runtime.Serialization;

namespace ZvitClientInterface
{
    /// <summary>
    /// For value-list columns, a cell counts as blank when its value matches an item with empty
    /// display text and no image, or matches no item at all.
    /// </summary>
    [Serializable]
    public class ValueListFilterCondition : FilterCondition
    {
        public ValueListFilterCondition(FilterCondition originalFilterCondition)
            : base(originalFilterCondition.Column, originalFilterCondition.ComparisionOperator,originalFilterCondition.CompareValue)
        {
        }

        /// <summary>
        /// Deserialization constructor, forwarded to the base.
        /// </summary>
        public ValueListFilterCondition(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        //Determines whether a specified row meets the filtering criteria represented by a filter condition object.
        public override bool MeetsCriteria(UltraGridRow row)
        {
            if (this.CompareValue!=null)
            {
                System.Type type=this.CompareValue.GetType();

                //Class representing all blank values
                if (type == typeof(BlanksClass))
                {
                    // Values are matched by their ToString forms, so a DataValue of 1 matches a
                    // cell value of "1". A null cell value falls through to the default check.
                    UltraGridCell cell = row.Cells[this.Column];
                    object cellValue = cell.Value;
                    if (cellValue != null)
                    {
                        //Search for the corresponding value in the drop-down list
                        foreach (var  valueListItem in ((Infragistics.Win.ValueList)cell.Column.ValueList).ValueListItems)
                        {
                            if (valueListItem.DataValue != null && valueListItem.DataValue.ToString()==cellValue.ToString())
                            {
                                //If the cell value does not have a selection criterion in the drop-down list, we consider it blank
                                bool isBlank = String.IsNullOrEmpty(valueListItem.DisplayText) && valueListItem.Appearance.Image == null;
                                return isBlank;
                            }
                        }

                        //if no match was found we consider it to be blank
                        return true;
                    }
                }

                //Class representing all nonblank values
                if (type.ToString() == "Infragistics.Win.UltraWinGrid.NonBlanksClass")
                {
                    UltraGridCell cell = row.Cells[this.Column];
                    object cellValue = cell.Value;
                    if (cellValue != null)
                    {
                        //Search for the corresponding value in the drop-down list
                        foreach (var valueListItem in ((Infragistics.Win.ValueList)cell.Column.ValueList).ValueListItems)
                        {
                            if (valueListItem.DataValue != null && valueListItem.DataValue.ToString() == cellValue.ToString())
                            {
                                //If the cell value does not have a selection criterion in the drop-down list, we consider it blank
                                bool isBlank = String.IsNullOrEmpty(valueListItem.DisplayText) && valueListItem.Appearance.Image == null;
                                return !isBlank;
                            }
                        }

                        //if no match was found we consider it to be blank
                        return false;
                    }
                }
            }
            // Other compare values, and null cell values, use the default matching.
            return base.MeetsCriteria(row);
        }
    }
}
