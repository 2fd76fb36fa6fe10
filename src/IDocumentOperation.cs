using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Collections.Generic;

namespace ZvitClientInterface
{
	/// <summary>
	/// Summary description for IDocumentOperation.
	/// </summary>
	public interface IDocumentOperation
	{
	
		void ClearDocument(bool rebuild);
		void CalcDocument();
        void ExportDocument();
		void RefreshSysFields(bool rebuild);
		void OpenCellDictionary();
		void AddTableRow();
		void EditTableRow();
		void DeleteTableRow();
        void CopyTableRow();
        void PrintDocument();           //Метод друку документу з врахуванням вибрангих технолоич.ознак
		void CheckDocument(bool view_error);
		void SaveDocument(bool doCheck);
		void RunCalc();
		void RefreshDocument();
        void PostDocumentData(); //Зберегти зміни в документі
		void CloseDocument();
		/// <summary>
		/// Pair with RemoveCallBackChanged using the same delegate instance.
		/// </summary>
		void SetCallBackChanged(Delegate operation_enabled_delegate);
		void RemoveCallBackChanged(Delegate operation_enabled_delegate);
        /// <summary>
        /// One overload takes a list and the other a single field name. The same holds for
        /// AddPartialEditFields.
        /// </summary>
        void StartPartialEditMode(List<string> field_list); //часткове редагування документа
        void StartPartialEditMode(string field);            //часткове редагування документа
        /// <summary>
        /// Ends the mode started by StartPartialEditMode.
        /// </summary>
        void StopPartialEditMode();                         //зупинка часткового редагування документа
        void AddPartialEditFields(List<string> field_list); //додати ають до списку частково редаговані
        void AddPartialEditFields(string field);            //додати ають до списку частково редаговані
        void CheckForStartPartialEditMode();                //перевірка чи не потрібне часткове редагування?

        void RebuildReport();

		bool ReadOnly { get; set; }
        bool AutoCalcDocument { get; set; } //Автоперерахунок
		decimal Zoom { get; set; }
		/// <summary>
		/// Read-only here, so only the implementation can change it.
		/// </summary>
		bool DocumentChanged { get; }
        bool IsFirstTimeOpen { get; }
    }
}
