/*
 * Checks that a chosen file exists, has one of the allowed extensions and is no larger than a byte
 * limit. The user is told by message box why a file is rejected.
 */
using System;
using System.IO;

namespace ZvitClientInterface
{
    public static class InputFileChecker
    {
        /// <summary>
        /// showMessage silences only the extension and size messages; a missing file is always
        /// reported.
        /// </summary>
        public static bool CheckFile(string fileName, string[] extensions, long maxsize, bool showMessage)
        {
            bool found = false;

            if (!File.Exists(fileName))
            {
#pragma warning disable 618
                MsgBox.Show("Обраний файл " + fileName + " не знайдено");
#pragma warning restore 618
                return false;
            }
            FileInfo finfo = new FileInfo(fileName);
            string extension = finfo.Extension;

            //check for correct extension, ignoring case
            foreach (string ext in extensions)
            {
                // FileInfo.Extension keeps the leading dot, so ".pdf" in extensions matches
                // "a.PDF" but "pdf" matches nothing. An empty extensions array rejects every file.
                if (extension.ToUpper() == ext.ToUpper())
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                if (showMessage)
                {
#pragma warning disable 618
                    MsgBox.Show("Обраний файл " + fileName + " не може бути доданий в програму");
#pragma warning restore 618
                }
                return false;
            }

            // Length is in bytes and the limit is inclusive, so a file of exactly maxsize passes.
            if (finfo.Length > maxsize)
            {
                if (showMessage)
                {
#pragma warning disable 618
                    MsgBox.Show("Обраний файл " + fileName + " не може бути доданий в програму. Об'єм файлу занадто великий");
#pragma warning restore 618
                }
                return false;
            }
            return true;
        }
    }
}
