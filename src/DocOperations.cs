/*
 * Turns a document card into signing-register rows or XML export items for the client UI, with
 * error handling. The three SetDocumentToSigningReestr overloads all funnel into the fullest one.
 * For a packet document it first lists the parent and child documents and asks for confirmation.
 * It then calls IReps.SetDocumentToSigningReestrEx, closes the server streams that call opened and
 * shows validation errors. PrepareForSignData either uses a stored signed D2 file or goes through
 * that path, then copies exported bytes into each row's SIGNFILE. Methods that wrap IReps calls in
 * nested try blocks unwrap nested exceptions, and for some error types a call made off the UI
 * thread rethrows instead of showing a dialog.
 */
using System;
using System.Data;
using DevExpress.XtraEditors;
using Infragistics.Win;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface.Client;
using ZvitClientInterface.Common;
using static ZvitData.RepDS;
using ZvitData.Services.Storage;
using ZvitInterface;
using ZvitShared.Clients;

namespace ZvitClientInterface;

/// <summary>
/// Методы для вставки документа в реестр подписи
/// </summary>
public static class DocOperations
{
    /// <summary>
    /// Подготовка и добавление XML-файла документа в реестр подписи (перенесено из ObjHelper)
    /// </summary>
    /// <param name="doc_code">Код карточки</param>
    public static DOCSIGNDataTable SetDocumentToSigningReestr(long doc_code, bool ovveride, out List<ExpItemInfo> buffers, SubSystems subSys, bool ShowMsgPackSignDoc = true)
    {
        // The local exists only to satisfy the ref parameter; fileName is passed as null.
        string resMsg = null;
        return SetDocumentToSigningReestr(doc_code, null, ovveride, out buffers, ShowMsgPackSignDoc, subSys, ref resMsg);
    }

    /// <summary>
    /// Same delegation as above, but the caller supplies the ref message; fileName is again null.
    /// </summary>
    public static DOCSIGNDataTable SetDocumentToSigningReestr(long doc_code, bool ovveride, out List<ExpItemInfo> buffers, SubSystems subSys, bool ShowMsgPackSignDoc,
        ref string resMsg)
    {
        return SetDocumentToSigningReestr(doc_code, null, ovveride, out buffers, ShowMsgPackSignDoc, subSys, ref resMsg);
    }

    /// <summary>
    /// Подготовка и добавление XML-файла документа в реестр подписи (перенесено из ObjHelper)
    /// </summary>
    /// <param name="doc_code">Код карточки</param>
    /// <param name="fileName">Имя файла XML док. (используется для d2)</param>
    public static DOCSIGNDataTable SetDocumentToSigningReestr(long doc_code, string fileName, bool ovveride, out List<ExpItemInfo> buffers,
        bool ShowMsgPackSignDoc, SubSystems subSystem, ref string resMsg)
    {
        IReps reps = DMFEnvironment.GetObject<IReps>();
        DOCSIGNDataTable res = null;
        // Assigned up front so the out parameter is already set if the user cancels the packet
        // prompt; that path returns a null table with an empty list.
        buffers = new List<ExpItemInfo>();

        // если предварительно выбрана карточка EDI-пакета, выводится сообщение о выборе дополнительных документов для подписи
        if (ObjHelper.GetReps.CheckParentIsPacketDoc(doc_code))
        {
            // Collects one tab-indented line per document, parent first and then children, for the
            // confirmation prompt.
            StringBuilder sbDocInfo = new StringBuilder();
            using (DataTable tableParent = ObjHelper.GetReps.GetCardInfoByCardCode(doc_code))
            {
                if (tableParent != null && tableParent.Rows.Count > 0)
                {
                    // Only the first row of the parent lookup is used.
                    FillDocInfo(sbDocInfo, tableParent.Rows[0]["CHARCODE"].ToString(), tableParent.Rows[0]["NAME"].ToString());
                }
            }

            using (DataTable tableChilds = ObjHelper.GetReps.GetCardCodesByIdParent(doc_code))
            {
                if (tableChilds != null && tableChilds.Rows.Count > 0)
                {
                    foreach (DataRow row in tableChilds.Rows)
                    {
                        // A newline goes before each child entry rather than after, so the list
                        // never ends with a blank line.
                        if (sbDocInfo.Length > 0)
                        {
                            sbDocInfo.AppendLine();
                        }

                        FillDocInfo(sbDocInfo, row["CHARCODE"].ToString(), row["NAME"].ToString());
                    }
                }
            }

            // The header and end resources are added only when at least one document was listed.
            // With a parent X1 and one child Y2 the text is header, newline, the X1 line, newline,
            // the Y2 line, newline, end text. With no rows the prompt text stays empty.
            if (sbDocInfo.Length > 0)
            {
                sbDocInfo.Insert(0, Environment.NewLine);
                sbDocInfo.Insert(0, Properties.Resource.PackSignDocInfo);
                sbDocInfo.AppendLine();
                sbDocInfo.Append(Properties.Resource.PackSignDocInfoEnd);
            }

            // When ShowMsgPackSignDoc is false the prompt is skipped and processing continues. Any
            // answer other than OK returns the still-null table.
            if (ShowMsgPackSignDoc &&
                MsgBox.Show(sbDocInfo.ToString(),
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return res;
            }
        }

        try
        {
            try
            {
                // Подготовка Data и добавление его в реестр подписи
                IReps iReps = DMFEnvironment.GetObject<IReps>();
                // The form code only feeds the lazy-load flag passed to the register call below.
                long formCode = iReps.GetFormCodeByCardCode(doc_code);

                bool validationErrors;
                List<ExportZDocXMLValidationException> valEx;
                XMLServerExportStreams serverStreams;
                // Fills buffers, the register table, a validation flag with its exception list,
                // and any server streams opened for the transfer.
                reps.SetDocumentToSigningReestrEx(doc_code, fileName, ovveride, out buffers, out res,
                                                  out validationErrors, out valEx,
                                                  ExportSignFormHelper.IsLazySigningDataLoadForm(formCode), out serverStreams);

                // закрываем потоки, зайдествованные вне транзакции
                if (serverStreams != null && serverStreams.Streams != null)
                {
                    // Each close has its own try, so one failing stream does not stop the rest
                    // from being closed or abort the method.
                    foreach (ServerTransferStream stream in serverStreams.Streams.Values)
                    {
                        try
                        {
                            iReps.CloseServerStream(stream);
                        }
                        catch
                        {
                        }
                    }
                }

                if (validationErrors)
                {
                    //При создании документа программа покажет сообщение о невалидном доке, но все будет работать в обычном режиме
                    if ((Globals.MainWindow as Form).InvokeRequired)
                    {
                        // Off the UI thread no dialog is shown; the first validation exception is
                        // thrown instead. It then goes through the unwrapping catch below.
                        throw valEx[0];
                    }

                    // On the UI thread the errors are shown and the method still returns the table
                    // it got.
                    ShowError(valEx);
                }
            }
            catch (Exception ex)
            {
                // Rethrows the exception two levels down when it exists, otherwise the caught one.
                // With only one level of wrapping, the outer exception itself is rethrown, so its
                // own type decides which catch below runs. Types not caught below propagate to the
                // caller.
                throw (ex?.InnerException?.InnerException) ?? ex;
            }
        }
        catch (ExportZDocXMlException ex)
        {
            // On an export failure, buffers is nulled and any rows already in the table are
            // cleared, so callers see no usable data.
            if (buffers != null)
            {
                buffers = null;
            }

            if (res != null && res.Rows.Count > 0)
            {
                res.Rows.Clear();
            }

            if ((Globals.MainWindow as Form).InvokeRequired)
            {
                // Off the UI thread the unwrapped exception goes to the caller instead of a
                // message box.
                throw;
            }

            // GetBaseException shows the innermost message.
            MsgBox.Show(ex.GetBaseException().Message);
        }
        catch (ZDocExpXmlNBU2GNAUException e)
        {
            if ((Globals.MainWindow as Form).InvokeRequired)
            {
                throw e;
            }

            // NBU2GNAU errors get the same UI-thread split and are shown by ProcNBU2GNAUErr.
            ProcNBU2GNAUErr(e);
        }

        return res;
    }

    /// <summary>
    /// Writes tab, code, four spaces and name. For example, code X1 and name Report produce "\tX1
    /// Report".
    /// </summary>
    private static void FillDocInfo(StringBuilder sb, string charcode, string name)
    {
        sb.Append("\t");
        sb.Append(charcode);
        sb.Append("    ");
        sb.Append(name);
    }

    public static DOCSIGNDataTable PrepareForSignData(long cardCode, SubSystems subSys)
    {
        List<ExpItemInfo> buffers = null;
        DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IReps));
        // From here on, cardCode refers to the packet's parent document returned by the lookup,
        // not the card that was passed in.
        cardCode = ObjHelper.GetReps.GetPacketParentDoc(cardCode);  //при отправке приложения (из жур. док-в по кн р. 135483), записка не сохраняется в базу
        DOCSIGNDataTable res = null;
        long formCode = ObjHelper.GetReps.GetFormCodeByCardCode(cardCode);

        // D2 forms routed to the recipient reuse an already signed file instead of exporting the
        // document again.
        if (NaklFunction.IsD2Form(formCode) &&
            ObjHelper.GetRTFs.GetDocRoute(cardCode) == ZvitInterface.RTFDoc.RTFDocRoute.ToRecipient)
        {
            string signFileName;
            byte[] signFileBody;
            ZvitData.DocJournalDS.CARDJOURNALOPERDataTable journal = ObjHelper.GetReps.GetMinCardJournal(cardCode);
            // -1 means no matching journal entry. Only the first journal row with OPERTYPE 14
            // supplies the code.
            long journalCode = -1;
            if (journal != null)
            {
                DataRow[] journalRows = journal.Select(string.Format("OPERTYPE = {0}", 14));
                if (journalRows != null && journalRows.Length != 0)
                {
                    journalCode = Convert.ToInt64(journalRows[0]["CODE"]);
                }
            }

            // If no journal code was found or no signed data came back, res stays null and the
            // method returns null.
            if (journalCode > 0 &&
                ZvitShared.Mechanics.NaklManagerShared.GetIncSignedD2SendDPAData(cardCode, formCode, journalCode, out signFileName, out signFileBody))
            {
                // The stored signed bytes are registered directly, and a single buffer is built
                // for the copy step below.
                res = ObjHelper.GetReps.SetDocumentToSigningReestr(cardCode, signFileBody, signFileName, null, signFileName);
                buffers = new List<ExpItemInfo>
                {
                    new ExpItemInfo { CardCode = cardCode, FileName = signFileName, Data = signFileBody }
                };
            }
        }
        else
        {
            // For subsystems _159745 and _159744 both flags are false, which skips the packet
            // prompt and keeps the file name. Every other subsystem gets true for both.
            bool ShowMsgPackSignDoc = subSys != SubSystems._159745 && subSys != SubSystems._159744; //КМД и журнал обработанных ЭД (например, повторная отправка ГПД)
            bool override_file = !(subSys == SubSystems._159745 || subSys == SubSystems._159744); //за основу берется имя файла в XML докумета (например: ГПД.xml)
            res = SetDocumentToSigningReestr(cardCode, override_file, out buffers, subSys, ShowMsgPackSignDoc);
        }

        // An empty table is treated the same as none.
        if (res == null || res.Count == 0)
        {
            return null;
        }

        if (buffers != null && buffers.Count > 0)
        {
            // Each row with a CARDCODE takes Data from the first buffer with the same card code.
            // For example, rows 10 and 11 with buffers only for 10 fill row 10 and leave row 11
            // unchanged.
            foreach (DOCSIGNRow row in res)
            {
                if (!row.IsCARDCODENull())
                {
                    long cc = Convert.ToInt64(row.CARDCODE);
                    foreach (ExpItemInfo ei in buffers)
                    {
                        if (ei.CardCode == cc)
                        {
                            row.SIGNFILE = ei.Data;
                            // Commits the SIGNFILE change so the row does not show up as modified.
                            row.AcceptChanges();
                            break;
                        }
                    }
                }
            }
        }
        return res;
    }

    public static DOCSIGNRow PrepareForSignData(long cardCode, ZDocExpItem expItem)
    {
        IReps reps = DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IReps)) as IReps;
        DOCSIGNDataTable res = null;

        try
        {
            try
            {
                // Registers bytes that were already exported; there is no packet prompt or stream
                // cleanup on this path.
                res = reps.SetDocumentToSigningReestr(cardCode, expItem.FileBody, expItem.FileName);
            }
            catch (Exception ex)
            {
                throw (ex?.InnerException?.InnerException) ?? ex;
            }
        }
        catch (ExportZDocXMlException ex)
        {
            // Unlike the main register method, this shows the message without checking the UI
            // thread. res stays null, so null is returned.
            MsgBox.Show(ex.GetBaseException().Message);
        }
        catch (ZDocExpXmlNBU2GNAUException e)
        {
            if ((Globals.MainWindow as Form).InvokeRequired)
            {
                throw e;
            }

            ProcNBU2GNAUErr(e);
        }

        if (res == null || res.Count == 0)
        {
            return null;
        }

        // Only the first register row is returned.
        return res[0];
    }

    public static DOCSIGNDataTable SetDocToSignReestr(long cardCode, ZvitInterface.DocState docState, SubSystems subSys)
    {
        // Only the two editable states lead to registration; every other state returns null.
        if (docState == DocState.SingleEdit || //(b=1) //Открыта для первичного редактирования (есть права)
            docState == DocState.ShareEdit) //(b=2) //Открыта для редактирования (есть права)
        {
            return PrepareForSignData(cardCode, subSys);
        }

        return null;
    }

    /// <summary>
    /// Метод експорту карточки в XML з обробкою помилок.
    /// </summary>
    /// <param name="card_code">Код карточки документа</param>
    /// <param name="showError">Флаг. Возможно ли вывода предупреждений</param>
    /// <param name="wyi">Вид XML-файла</param>
    public static List<ZDocExpItem> ExportToXmlWithProcMsg(long card_code, bool showError, WRITE_YOUR_ID wyi)
    {
        // Uses the plain export, not the server stream or context variant.
        return ExportToXmlWithProcMsg(card_code, showError, wyi, false, false);
    }

    public static List<ZDocExpItem> ExportToXmlWithProcMsg(long card_code, bool showError, WRITE_YOUR_ID wyi,
        bool useServerStream, bool exportContext)
    {
        IReps reps = DMFEnvironment.GetObject<IReps>();
        List<ZDocExpItem> xmlData = new List<ZDocExpItem>();
        try
        {
            try
            {
                // The contextual export yields at most one item; a null result leaves the list
                // empty.
                if (exportContext)
                {
                    // Експорт XML-файлу з доданим контекстом
                    ZDocExpItem contextXml = reps.ExportContextualizedRTF(card_code);

                    if (contextXml != null)
                    {
                        xmlData.Add(contextXml);
                    }
                }
                else
                {
                    //Експорт XML-файлу
                    xmlData = reps.ExportToXmlEx(card_code, false, wyi, useServerStream);
                }

                // Gathers the validation exception of each exported item. ShowError does nothing
                // if none were found.
                if (showError)
                {
                    //Якщо це не автоматичний режим, то відображаємо помилки
                    List<ExportZDocXMLValidationException> exs = new List<ExportZDocXMLValidationException>();
                    foreach (ZDocExpItem expItem in xmlData)
                    {
                        if (expItem.ValidationException != null)
                        {
                            exs.Add(expItem.ValidationException);
                        }
                    }

                    ShowError(exs);
                }
            }
            catch (Exception ex)
            {
                throw (ex?.InnerException?.InnerException) ?? ex;
            }
        }
        catch (ExportZDocXMlException ex)
        {
            // The export error is swallowed, and the list is returned as it stood. It is the
            // initial empty list if the export call itself threw.
            if (showError)
            {
                MsgBox.Show(ex.GetBaseException().Message);
            }
        }
        catch (ZDocExpXmlNBU2GNAUException e)
        {
            // Same UI-thread split for NBU2GNAU errors as in the register method.
            if ((Globals.MainWindow as Form).InvokeRequired)
            {
                throw e;
            }

            ProcNBU2GNAUErr(e);
        }

        return xmlData;
    }

    /// <summary>
    /// Метод експорту карточки в XML з обробкою помилок.
    /// </summary>
    /// <param name="card_code">Код карточки документа</param>
    /// <param name="showError">Флаг. Возможно ли вывода предупреждений</param>
    /// <param name="wyi">Вид XML-файла</param>
    public static List<ZDocExpItem> ExportToXml(long card_code, bool showError, WRITE_YOUR_ID wyi)
    {
        // Delegates with server streams and the context export turned off.
        return ExportToXmlWithProcMsg(card_code, showError, wyi);
    }

    /// <summary>
    /// Метод експорту карточки в XML з обробкою помилок. Видом XML-файлу є сгенерований з ID.
    /// </summary>
    /// <param name="card_code">Код карточки документа</param>
    public static List<ZDocExpItem> ExportToXml(long card_code)
    {
        // Shows errors and uses the ID-generated XML kind.
        return ExportToXmlWithProcMsg(card_code, true, WRITE_YOUR_ID.ID);
    }

    /// <summary>
    /// Метод експорту карточки в XML з обробкою помилок.
    /// </summary>
    /// <param name="card_code">Код карточки документа</param>
    /// <param name="is_uni_xml">Экспортировать единый XML</param>
    public static List<ZDocExpItem> ExportToXml(long card_code, bool is_uni_xml)
    {
        // Does not collect validation errors. Export failures always show a message box and return
        // the initial empty list.
        IReps reps = DMFEnvironment.GetObject<IReps>();
        List<ZDocExpItem> xmlData = new List<ZDocExpItem>();
        try
        {
            try
            {
                //Експорт XML-файлу
                xmlData = reps.ExportToXmlEx(card_code, is_uni_xml, WRITE_YOUR_ID.ID);
            }
            catch (Exception ex)
            {
                throw (ex?.InnerException?.InnerException) ?? ex;
            }
        }
        catch (ExportZDocXMlException ex)
        {
            MsgBox.Show(ex.GetBaseException().Message);
        }
        catch (ZDocExpXmlNBU2GNAUException e)
        {
            if ((Globals.MainWindow as Form).InvokeRequired)
            {
                throw e;
            }

            ProcNBU2GNAUErr(e);
        }

        return xmlData;
    }

    public static void ShowError(List<ExportZDocXMLValidationException> ex)
    {
        // Nothing is shown for a null or empty list, or when Globals.InZvit is false.
        if (ex == null || ex.Count == 0 || !Globals.InZvit)
        {
            return;
        }

        string errText = string.Empty;
        using (FormXMLValidationErrors f = new FormXMLValidationErrors(ex))
        {
            // The error text is taken only when the dialog returns Yes. It is read inside the
            // using block, before the form is disposed.
            if (Globals.MainWindow.SafeShowDialog(f) != DialogResult.Yes)
            {
                return;
            }

            errText = f.FullText;
        }

        SendWeb(errText);
    }

    private static bool SendWeb(string text)
    {
        return false;
    }

    /// <summary>
    /// Виконує необхідні дії при показі помилки на інтерфейс
    /// </summary>
    /// <param name="ex">Виключення з інформацією про помилку</param>
    public static void ProcNBU2GNAUErr(ZDocExpXmlNBU2GNAUException ex)
    {
        // Shows only the exception's own message, not that of any inner exception.
        MsgBox.Show(ex.Message);
    }
}
