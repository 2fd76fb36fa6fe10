/*
 * A draw filter for Infragistics grids, list views and trees that paints selected and active items
 * with the back colour explicitly set on the control's active-row, active-item or active-node
 * appearance. It then hands the call to whatever draw filter the control had when this object was
 * built. The constructor captures that earlier filter and classifies the control once, and
 * DrawElement only adjusts AppearanceData. When the earlier filter is itself a ZvitColorSelection,
 * this instance just forwards, so the colouring is not applied twice.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinTree;
using System.Drawing;

namespace ZvitClientInterface
{
    // данный клас реализует выделение цветом ячейки в таблице)
    // который сработает вслучае если в определенном контроли установлен цвет выделени по умолчанию.  
    // отменяет использования цвета при дейтсвии  _DefaultBehaviorFlags.Active
    public class ZvitColorSelection : IUIElementDrawFilter
    {
        /// <summary>
        /// Если этот флаг установлен, то цвет выделенного заголовка также меняется
        /// </summary>
        public bool IsSetHeaderColor { get; set; }

    
        public ZvitColorSelection(IUltraControl control)
        {
            _Filter = control.DrawFilter;
            _DoNothing = _Filter is ZvitColorSelection;
            IsSetHeaderColor = true;

            if (control is UltraGrid) { _ControlClass = ControlClass.Grid; return; }
            if (control is UltraListView) { _ControlClass = ControlClass.List; return; }
            if (control is UltraTree) { _ControlClass = ControlClass.Tree; return; }

            // Any other control type gets Unknown, so no colour is ever found and DrawElement only
            // forwards.
            _ControlClass = ControlClass.Unknown;


        }


        public bool DrawElement( DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {

            if (!_DoNothing)
            {

                UltraGrid grid;
                UltraListView list;
                UltraTree tree;

                Color? bgcolor = null;

                // The colour is taken only when the active appearance exists and its BackColor was
                // explicitly set. Otherwise bgcolor stays null and nothing is recoloured.
                switch (_ControlClass)
                {
                    case ControlClass.Grid:
                        grid = drawParams.Element.Control as UltraGrid;
                        if (grid != null &&
                                grid.DisplayLayout.Override.HasActiveRowAppearance &&
                                    grid.DisplayLayout.Override.ActiveRowAppearance.HasPropertyBeenSet(AppearancePropFlags.BackColor))
                            bgcolor = grid.DisplayLayout.Override.ActiveRowAppearance.BackColor;
                        break;
                    case ControlClass.List:
                        list = drawParams.Element.Control as UltraListView;
                        if (list != null && list.ItemSettings.HasActiveAppearance &&
                                list.ItemSettings.ActiveAppearance.HasPropertyBeenSet(AppearancePropFlags.BackColor))
                            bgcolor = list.ItemSettings.ActiveAppearance.BackColor;

                        break;
                    case ControlClass.Tree:
                        tree = drawParams.Element.Control as UltraTree;
                        if (tree != null && tree.Override.HasActiveNodeAppearance &&
                                tree.Override.ActiveNodeAppearance.HasPropertyBeenSet(AppearancePropFlags.BackColor))
                            bgcolor = tree.Override.ActiveNodeAppearance.BackColor;
                        break;
                }


                // Elements with no selectable item are left unchanged.
                if (bgcolor != null && drawParams.Element.SelectableItem != null)
                {
                    if (drawParams.Element.SelectableItem.IsSelected)
                    {
                        // Selected column headers in trees and list views take the colour only
                        // when IsSetHeaderColor is true. Every other selected element always takes
                        // it.
                        if (drawParams.Element is UltraTreeNodeColumnHeaderUIElement || drawParams.Element is UltraListViewColumnHeaderUIElement)
                            {
                                if (IsSetHeaderColor)
                                {
                                    drawParams.AppearanceData.BackColor = bgcolor.Value;
                                }
                            }
                        else
                            drawParams.AppearanceData.BackColor = bgcolor.Value;
                              
                        
                    
                    }
                    else
                    {
                        switch (_ControlClass)
                        {
                            case ControlClass.Grid:
                                UltraGridCell cell = drawParams.Element.SelectableItem as UltraGridCell;
                                if(cell != null)
                                {
                                    // An unselected grid cell is recoloured only when its row is
                                    // active or selected. A cell whose own appearance is Yellow
                                    // stays yellow, the active cell is left alone while being
                                    // edited, and every other cell takes the active-row colour.
                                    if (cell.Row.IsActiveRow || cell.Row.Selected)
                                    {

                                        if (cell.Appearance.BackColor == Color.Yellow)
                                        {
                                            drawParams.AppearanceData.BackColor = Color.Yellow;
                                        }
                                        else if (cell.IsActiveCell)
                                        {
                                            if (cell.IsInEditMode)
                                            {
                                                // если активная ячейка и редактируется, то выделение цветом
                                                // не применять)
                                            }
                                            else
                                            {
                                                drawParams.AppearanceData.BackColor = bgcolor.Value;
                                            }
                                        }
                                        else
                                        {
                                            drawParams.AppearanceData.BackColor = bgcolor.Value;
                                        }
                                    }
                                }
                                else    
                                {
                                    // A selectable item that is not a cell is tried as a row, and
                                    // it is coloured only when it is the active row.
                                    UltraGridRow row = drawParams.Element.SelectableItem as UltraGridRow;
                                    if (row != null && row.IsActiveRow)
                                        drawParams.AppearanceData.BackColor = bgcolor.Value;
                            }

                            break;
                            case ControlClass.List:
                                // Among list items and tree nodes that are not selected, only the
                                // active one is coloured.
                                UltraListViewItem item = drawParams.Element.SelectableItem as UltraListViewItem;
                                if (item != null && item.IsActive)
                                    drawParams.AppearanceData.BackColor = bgcolor.Value;
                                break;
                            case ControlClass.Tree:
                                UltraTreeNode node = drawParams.Element.SelectableItem as UltraTreeNode;
                                if (node != null && node.IsActive)
                                    drawParams.AppearanceData.BackColor = bgcolor.Value;
                                break;
                        }
                    }
                }
            }

            if (_Filter != null)
            {

                // The wrapped filter is called only for the phases it asked for. In pass-through
                // mode GetPhasesToFilter returned exactly its phases, so every call is forwarded
                // without that check. Its return value decides whether default drawing of the
                // phase is skipped.
                if (_DoNothing || (_Filter.GetPhasesToFilter(ref drawParams) & drawPhase) != 0)
                {
                    return _Filter.DrawElement(drawPhase, ref drawParams);

                }
            }

          
            // Returning false lets default drawing proceed with the adjusted AppearanceData.
            return false;

        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            DrawPhase ret = _Filter != null ? _Filter.GetPhasesToFilter(ref drawParams) : DrawPhase.None;

            if (_DoNothing)
                return ret;

            // The wrapped filter's phases are kept, and BeforeDrawBackColor and BeforeDrawTheme
            // are added so the colour change is in place before the background is drawn.
            return ret | DrawPhase.BeforeDrawBackColor | DrawPhase.BeforeDrawTheme;

        }

        // четыре типа контролов, данные изменения выполняющие 
        private enum ControlClass
        {
            Unknown,
            Grid,
            Tree, 
            List
        }

        /// <summary>
        /// The filter set on the control at construction. When it is null, nothing is forwarded.
        /// </summary>
        private IUIElementDrawFilter _Filter;
        /// <summary>
        /// True when _Filter is another ZvitColorSelection; this is fixed at construction.
        /// </summary>
        private bool _DoNothing;
        private ControlClass _ControlClass;
    }
}
