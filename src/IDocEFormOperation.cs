/*
 * Contract for a document editing form: visibility, read-only and auto-calculation state, table
 * row commands, calculation and checking, menu activation, saving and close confirmation. Because
 * it is IDisposable, whoever holds an instance owns its disposal.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using ZvitInterface;
using Infragistics.Win.UltraWinTabControl;

namespace ZvitClientInterface
{
	/// <summary>
	/// Summary description for IDocEFormOperation.
	/// </summary>
	public interface IDocEFormOperation : IDisposable
	{
		bool FormVisible { get; set; }
		bool ReadOnly { get; set; }
        bool AutoCalcDocument { get; set; } //Автоперерахунок
		void ClearDocument();
		void RefreshDocument(); 
		/// <summary>
		/// A registration is undone through RemoveCallBackChanged, which takes the same Delegate
		/// parameter.
		/// </summary>
		void SetCallBackChanged(Delegate operation_enabled_delegate);
		void RemoveCallBackChanged(Delegate operation_enabled_delegate);
        void PostDocumentData(); //Зберегти зміни в документі
		void RefreshSysFields(DataSet ds);
		void OpenCellDictionary();
		void AddTableRow();
		void CopyTableRows();
		void EditTableRow();
		void DeleteTableRow();
		void CalcDocument();
		void CheckDocument();
		void SetFocus();
		void ErrorListSelectedIndexChanged(string field_name, int? line);
		/// <summary>
		/// Write-only: the page count can be set but not read back through this interface.
		/// </summary>
		int SetPageCount { set; }
		void SortTableRows();
		bool SaveDoc();
		void ReleaseAllEvent();
		void UpdateMenu();
		void Find();
		void FilterOn();
		void FilterOff();
		bool DefaultMenuProc(ToolBase tool);

		void DeactivateEFormMenu();
		void ActivateEFormMenu();
		void RefreshEFormMenu();

		/// <summary>
		/// Takes the flags by ref, so an implementation may rewrite the caller's DocFlags as well
		/// as return a bool.
		/// </summary>
		bool DocFlagsChanged(ref DocFlags docFlags);

        /// <summary>
        /// Nullable, so null is a possible answer separate from every DialogResult value.
        /// </summary>
        DialogResult? CloseQuery();
        bool CanEditTableRow();
        bool ExportDocument();
        void ChangeDataDoc();
        UserControl GetUserControl();
        
        void SaveSortTable();
        void SetControls(Action<Control.ControlCollection> setControls);
    }
}
