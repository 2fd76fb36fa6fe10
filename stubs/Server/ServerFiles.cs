// Stand-in for the application server's file service: files a server operation left in a server folder (the
// budget export's DBF files).
using System.IO;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IServerFiles
    {
        public byte[] GetFileFromServer(string fileName) => File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;

        public void DeleteFolder(string folder, bool recursive) => Directory.Delete(folder, recursive);
    }
}
