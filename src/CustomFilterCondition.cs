/*
 * Gives date columns and drop-down list columns their own filter matching in the grid.
 * ReplaceFilterConditions takes the arguments of a row filter change and copies the new column
 * filter's conditions. It clears them and re-adds each one, wrapped as a CustomFilterCondition for
 * DateTime columns or as a ValueListFilterCondition for columns with a value list.
 * CustomFilterCondition then compares dates by calendar day for Equals and DoesNotContain, and
 * passes every other case to the base FilterCondition.
 */
using System;
using System.Linq;
using Infragistics.Win.UltraWinGrid;
using System.Runtime.Serialization;

namespace ZvitClientInterface
{
    [Serializable]
    public class CustomFilterCondition : FilterCondition
    {
        /// <summary>
        /// Copies the column, operator and compare value from the condition it replaces, so the
        /// replacement filters on the same terms.
        /// </summary>
        public CustomFilterCondition(FilterCondition originalFilterCondition)
            : base(originalFilterCondition.Column, originalFilterCondition.ComparisionOperator,originalFilterCondition.CompareValue)
        {
        }

        public CustomFilterCondition(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// The day-only comparison applies only when the cell holds a value, the compare value is a
        /// DateTime, and the operator is Equals or DoesNotContain. In that case DoesNotContain
        /// means "not on the same day".
        /// </summary>
        public override bool MeetsCriteria(UltraGridRow row)
        {
            object value= row.Cells[this.Column].Value;
            if (value==null || value==DBNull.Value || 
                !(this.CompareValue is DateTime) ||
                (this.ComparisionOperator != FilterComparisionOperator.Equals && 
                 this.ComparisionOperator != FilterComparisionOperator.DoesNotContain) )
            {
                return base.MeetsCriteria(row);
            }
            DateTime compValue = (DateTime) this.CompareValue;
            // Time of day is dropped on both sides, so a cell at 18:45 equals a compare value at
            // 00:00 of that day. Convert.ToDateTime throws if the cell value cannot be converted.
            bool sameDay = compValue.Date == Convert.ToDateTime(value).Date;
            return this.ComparisionOperator == FilterComparisionOperator.DoesNotContain ? !sameDay : sameDay;
        }

        //Replaces the conditions of date columns and drop-down list columns with custom ones
        public static void ReplaceFilterConditions(BeforeRowFilterChangedEventArgs e)
        {
            // The DateTime test comes first, so a date column that also has a value list still
            // gets CustomFilterCondition.
            if (e.NewColumnFilter.Column.DataType == typeof (DateTime))
            {
                // The array is taken before Clear, so the loop below can re-add every original
                // condition.
                object [] filterConditions =  e.NewColumnFilter.FilterConditions.All;
                e.NewColumnFilter.FilterConditions.Clear();
                int indx = 0;
                for (indx = 0; indx < filterConditions.Length; indx++)
                {
                    FilterCondition filterCondition =
                        (FilterCondition)filterConditions[indx];
                    e.NewColumnFilter.FilterConditions.Add(
                        new CustomFilterCondition(filterCondition));
                }
            }
            else  if (e.NewColumnFilter.Column.ValueList != null)
            {
                object [] filterConditions =  e.NewColumnFilter.FilterConditions.All;
                //I have to delete all criteria to prevent them from being used.
                e.NewColumnFilter.FilterConditions.Clear();
                int indx = 0;
                for (indx = 0; indx < filterConditions.Length; indx++)
                {
                    FilterCondition filterCondition =
                        (FilterCondition)filterConditions[indx];
                    e.NewColumnFilter.FilterConditions.Add(
                        new ValueListFilterCondition(filterCondition));
                }
            }
        }

    }
}
