using System;
using System.IO;

namespace ZvitInterface
{
    /// <summary>Folders of the program's data.</summary>
    public static class DataFolders
    {
        /// <summary>The program's folder in the user's application data; created when missing.</summary>
        public static string AppData
        {
            get
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZvitClient");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
