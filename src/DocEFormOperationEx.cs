/*
 * A base user control that implements IDocEFormOperation with empty methods and fixed return
 * values, so a derived electronic form overrides only the operations it supports. The only state
 * is the three auto-properties; CanEditTableRow is the one method that reads any of it, and it
 * reads only ReadOnly. Methods returning bool give fixed answers: true for ExportDocument,
 * BeforeLoad1C and SaveDoc, false for DefaultMenuProc, DocFlagsChanged and AddDoc. GetUserControl
 * hands back the instance itself, and CloseQuery yields a null DialogResult.
 */
using DMF.Common;
using DMF.Config;
using DMF.Document;
using DMF.DocEngine;
using DMF.Sink.Client;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Data;
using System.Windows.Forms;
using ZvitInterface;
using ZvitShared;

namespace ZvitClientInterface
{
    public class DocEFormOperationEx : UserControl, IDocEFormOperation
    {
        public virtual bool FormVisible { get; set; }

        public virtual bool ReadOnly { get; set; }

        public virtual bool AutoCalcDocument { get; set; }

        /// <summary>
        /// Write-only property whose setter discards the value, so a page count assigned through
        /// the base class is not stored anywhere.
        /// </summary>
        public virtual int SetPageCount { set { } }

        public virtual void ActivateEFormMenu()
        {
        }

        public virtual void AddTableRow()
        {
        }

        public virtual void CalcDocument()
        {
        }

        /// <summary>
        /// Edit permission comes only from ReadOnly: with ReadOnly true this returns false,
        /// otherwise true.
        /// </summary>
        public virtual bool CanEditTableRow()
        {
            return !ReadOnly;
        }

        public virtual void ChangeDataDoc()
        {
        }

        public virtual void CheckDocument()
        {
        }

        public virtual void ClearDocument()
        {
        }

        /// <summary>
        /// The result is a nullable DialogResult left null, which is distinct from
        /// DialogResult.None.
        /// </summary>
        public virtual DialogResult? CloseQuery()
        {
            DialogResult? result = null;
            return result;
        }

        public virtual void CopyTableRows()
        {
        }

        public virtual void DeactivateEFormMenu()
        {
        }

        /// <summary>
        /// The base version inspects no tool and returns false for every tool.
        /// </summary>
        public virtual bool DefaultMenuProc(ToolBase tool)
        {
            return false;
        }

        public virtual void DeleteTableRow()
        {
        }

        /// <summary>
        /// docFlags is passed by reference but left unchanged here, and the result is false.
        /// </summary>
        public virtual bool DocFlagsChanged(ref DocFlags docFlags)
        {
            return false;
        }

        public virtual void EditTableRow()
        {
        }

        public virtual void ErrorListSelectedIndexChanged(string field_name, int? line)
        {
        }

        public virtual bool ExportDocument()
        {
            return true;
        }

        public virtual void FilterOff()
        {
        }

        public virtual void FilterOn()
        {
        }

        public virtual void Find()
        {
        }

        /// <summary>
        /// Returns this, so a caller holding only the interface can reach the control and place it
        /// in a container.
        /// </summary>
        public virtual UserControl GetUserControl()
        {
            return this;
        }

        public virtual void AutoFillFromPersons()
        {
        }

        public virtual void CalculatePDFO()
        {
        }

        public virtual bool BeforeLoad1C()
        {
            return true;
        }

        public virtual void ExportDataFromDod1()
        {
        }

        public virtual void AfterCalcDocument()
        {

        }

        public virtual void AfterRefreshSysFields()
        {

        }

        /// <summary>
        /// Unlike SaveDoc, which returns true, the base AddDoc returns false.
        /// </summary>
        public virtual bool AddDoc()
        {
            return false;
        }

        public virtual void OpenCellDictionary()
        {
        }

        public virtual void PostDocumentData()
        {
        }

        public virtual void RefreshDocument()
        {
        }

        public virtual void RefreshEFormMenu()
        {
        }

        public virtual void RefreshSysFields(DataSet ds)
        {
        }

        public virtual void ReleaseAllEvent()
        {
        }

        public virtual void RemoveCallBackChanged(Delegate operation_enabled_delegate)
        {
        }

        public virtual bool SaveDoc()
        {
            return true;
        }

        public virtual void SaveSortTable()
        {
        }

        public virtual void SetCallBackChanged(Delegate operation_enabled_delegate)
        {
        }

        public virtual void SetControls(Action<Control.ControlCollection> setControls)
        {
        }

        public virtual void SetFocus()
        {
        }

        public virtual void SortTableRows()
        {
        }

        public virtual void UpdateMenu()
        {
        }
    }
}
