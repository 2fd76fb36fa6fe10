/*
 * Checks a zip file on disk and adds up its entries' uncompressed sizes, reporting problems as
 * text lines in TestResList instead of throwing. TestArchive runs the SharpZipLib integrity test
 * and passes each non-empty message through ProcessZipTestResultHandler. GetUnpackSize clears the
 * list first, but TestArchive does not, so messages from repeated tests pile up. Read TestResList
 * after a call that returns false or -1.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Specialized;
using System.IO;

namespace ZvitClientInterface.Backup
{
    public class TestZipArchive
    {
        string _FileName;
        StringCollection _TestResList;

        public StringCollection TestResList { get { return _TestResList; } }

        public TestZipArchive(string fileName)
        {
            _FileName = fileName;
            _TestResList = new StringCollection();
        }

        /// <summary>
        /// Returns false if the file is missing or if opening or testing throws ZipException or
        /// IOException; any other exception type reaches the caller.
        /// </summary>
        public bool TestArchive()
        {
            if (!File.Exists(_FileName))
            {
                _TestResList.Add(string.Format("Не знайдено файл {0}", _FileName));
                return false;
            }

            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(_FileName);
                // Passing true tests the entry data as well, and FindAllErrors keeps going after
                // the first fault so every message reaches the handler.
                return zipFile.TestArchive(true, TestStrategy.FindAllErrors, new ZipTestResultHandler(ProcessZipTestResultHandler));

            }
            catch (ZipException)
            {
                _TestResList.Add("Архів пошкоджено");
                return false;
            }
            catch (IOException)
            {
                _TestResList.Add("Архів пошкоджено");
                return false;
            }
            finally
            {
                // An IOException while closing is swallowed so it cannot replace the result
                // already being returned.
                try
                {
                    if (zipFile != null)
                    {
                        zipFile.Close();
                        zipFile = null;
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        public long GetUnpackSize()
        {
            _TestResList.Clear();

            if (!File.Exists(_FileName))
            {
                _TestResList.Add(string.Format("Не знайдено файл {0}", _FileName));
                return -1;
            }

            long sz = 0;
            try
            {
                using (ZipFile zipFile = new ZipFile(_FileName))
                {
                    foreach (ZipEntry entry in zipFile)
                    {
                        // Adds up the declared uncompressed sizes, e.g. entries of 100 and 250
                        // bytes give 350; any exception gives -1 with its message listed.
                        sz += entry.Size;
                    }
                }
                return sz;
            }
            catch (Exception eX)
            {
                _TestResList.Add(eX.Message);
                return -1;
            }
        }

        public void ProcessZipTestResultHandler(TestStatus status, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                _TestResList.Add(message);
            }
        }
    }
}
