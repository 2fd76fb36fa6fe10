/*
 * Renders an HTML report to landscape PDF bytes with a WebView2 browser hosted on a dedicated STA
 * thread. Each call gets its own thread, hidden form, browser and user-data folder. The byte
 * overload decodes UTF-8 and delegates to the string overload, which writes the HTML to a temp
 * file, navigates to it, waits for the load plus a fixed pause, prints to a temp PDF and reads it
 * back. The returned task is completed from that thread through a TaskCompletionSource, and the
 * HTML file and session folder are removed in a finally block on every path.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace ZvitClientInterface
{
    /// <summary>
    /// Конвертер HTML-отчетов в формат PDF через WebView2.
    /// </summary>
    public class WebView2PdfConverter
    {
        // === 1. ПЕРЕГРУЗКА ДЛЯ МАССИВОВ БАЙТ (byte[]) ===

        /// <summary>
        /// Асинхронное преобразование HTML-кода отчета из массива байт (byte[]) в массив байт PDF.
        /// </summary>
        /// <param name="htmlBytes">Сырые HTML-данные отчета.</param>
        /// <returns>Задача, содержащая скомпилированный PDF-документ в массиве байт.</returns>
        public Task<byte[]> ConvertHtmlToPdfAsync(byte[] htmlBytes)
        {
            // Null and zero-length input are rejected synchronously, so the caller gets the
            // exception before any task exists.
            if (htmlBytes == null || htmlBytes.Length == 0)
            {
                throw new ArgumentException("Массив байт исходного документа пуст или равен null.", nameof(htmlBytes));
            }

            // Декодируем исходные байты в строку UTF-8 и проксируем на строковую перегрузку
            string htmlContent = Encoding.UTF8.GetString(htmlBytes);
            return ConvertHtmlToPdfAsync(htmlContent);
        }


        // === 2. ПРЕОБРАЗОВАНИЕ ЧЕРЕЗ WebView2 ===

        /// <summary>
        /// Асинхронное преобразование HTML в PDF.
        /// Каждый вызов создает отдельный STA-поток с собственной папкой пользовательских данных и экземпляром браузера.
        /// </summary>
        public Task<byte[]> ConvertHtmlToPdfAsync(string htmlContent)
        {
            // TrySet methods are used throughout, so only the first outcome reported from the
            // thread completes the task.
            var tcs = new TaskCompletionSource<byte[]>();

            // A new Thread is a foreground thread by default, so the process stays alive until the
            // conversion finishes.
            Thread staThread = new Thread(() =>
            {
                // Создаем уникальный физический путь для User Data, исключающий конфликт между экземплярами
                string uniqueSessionPath = Path.Combine(Path.GetTempPath(), "WebView2_Pdf_Cache_" + Guid.NewGuid().ToString("N"));
                string tempPdfPath = Path.Combine(Path.GetTempPath(), $"generated_{Guid.NewGuid():N}.pdf");
                string tempHtmlPath = Path.Combine(Path.GetTempPath(), $"source_{Guid.NewGuid():N}.html");

                Form hostFrm = new Form
                {
                    ShowInTaskbar = false,
                    WindowState = FormWindowState.Minimized,
                    FormBorderStyle = FormBorderStyle.None
                };

                WebView2 webView = new WebView2 { Dock = DockStyle.Fill };

                try
                {
                    // Записываем HTML-документ во временный файл
                    File.WriteAllText(tempHtmlPath, htmlContent, Encoding.UTF8);

                    hostFrm.Controls.Add(webView);
                    // Reading Handle forces the window to be created before the control's core is
                    // initialized.
                    var forceHandle = hostFrm.Handle;

                    bool isDocLoaded = false;
                    Exception navigationException = null;

                    var envTask = CoreWebView2Environment.CreateAsync(null, uniqueSessionPath);
                    // Blocking on the task would stall this thread's message loop, which is how
                    // WebView2 delivers its completions. The wait therefore pumps messages with
                    // DoEvents and sleeps 5 ms per round.
                    while (!envTask.IsCompleted)
                    {
                        Application.DoEvents();
                        Thread.Sleep(5);
                    }

                    var webViewTask = webView.EnsureCoreWebView2Async(envTask.Result);
                    while (!webViewTask.IsCompleted)
                    {
                        Application.DoEvents();
                        Thread.Sleep(5);
                    }

                    webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    webView.CoreWebView2.Settings.AreDevToolsEnabled = false;

                    // The handler is attached before Navigate so the completion cannot be missed.
                    // It sets the captured locals that the loop below polls until one of them
                    // changes.
                    webView.NavigationCompleted += (sender, args) =>
                    {
                        if (args.IsSuccess) isDocLoaded = true;
                        else navigationException = new Exception($"Ошибка WebView2 при парсинге HTML. Статус: {args.WebErrorStatus}");
                    };

                    // Навигация к временному файлу на диске
                    string fileUriPath = "file:///" + tempHtmlPath.Replace('\\', '/');
                    webView.CoreWebView2.Navigate(fileUriPath);

                    // Ждем рендеринга страницы
                    while (!isDocLoaded && navigationException == null)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    if (navigationException != null)
                    {
                        tcs.TrySetException(navigationException);
                        // Returning here still runs the finally block, so cleanup also happens on
                        // this path.
                        return;
                    }

                    // After the load, messages are pumped for a further fixed 1.5 seconds before
                    // printing, which adds that delay to every call.
                    DateTime maxWaitTime = DateTime.Now.AddMilliseconds(1500);
                    while (DateTime.Now < maxWaitTime)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    var printSettings = webView.CoreWebView2.Environment.CreatePrintSettings();
                    printSettings.Orientation = CoreWebView2PrintOrientation.Landscape;
                    printSettings.ScaleFactor = 1.0;
                    printSettings.ShouldPrintBackgrounds = true;
                    // Page size is in inches: 11.69 by 8.27 is A4 with the long side as width,
                    // which matches the landscape orientation. Margins are 0.2 inch on every side.
                    printSettings.PageWidth = 11.69;
                    printSettings.PageHeight = 8.27;
                    printSettings.MarginTop = 0.2;
                    printSettings.MarginBottom = 0.2;
                    printSettings.MarginLeft = 0.2;
                    printSettings.MarginRight = 0.2;

                    var printTask = webView.CoreWebView2.PrintToPdfAsync(tempPdfPath, printSettings);

                    while (!printTask.IsCompleted)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    // PrintToPdfAsync reports success as a bool. Both that flag and the file's
                    // presence are required, or the task fails with FileNotFoundException. The PDF
                    // is deleted only after its bytes are read, and a failed delete is ignored.
                    if (printTask.Result && File.Exists(tempPdfPath))
                    {
                        byte[] pdfBytes = File.ReadAllBytes(tempPdfPath);
                        try { File.Delete(tempPdfPath); } catch { /* Ignore */ }
                        tcs.TrySetResult(pdfBytes);
                    }
                    else
                    {
                        tcs.TrySetException(new FileNotFoundException("Движку Chromium не удалось сгенерировать PDF-файл."));
                    }
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
                finally
                {
                    // Удаление временного HTML-файла
                    try { if (File.Exists(tempHtmlPath)) File.Delete(tempHtmlPath); } catch { /* Ignore */ }

                    webView.Dispose();
                    hostFrm.Dispose();

                    // The folder may still be locked right after disposal, so deletion is tried up
                    // to five times, 100 ms apart. If every try fails, the folder stays in the
                    // temp directory and no error is raised.
                    int retry = 5;
                    while (retry > 0 && Directory.Exists(uniqueSessionPath))
                    {
                        try
                        {
                            Directory.Delete(uniqueSessionPath, true);
                            break;
                        }
                        catch
                        {
                            retry--;
                            Thread.Sleep(100);
                        }
                    }
                }
            });

            // The apartment state must be set before Start. The task is returned at once and
            // completes when the thread reports a result or an exception.
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            return tcs.Task;
        }
    }
}
