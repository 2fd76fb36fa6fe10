namespace ZvitInterface
{
    /// <summary>Files a long server operation leaves on the server (e.g. exported DBF files), reached as ObjHelper.Progress.</summary>
    public interface IServerFiles
    {
        byte[] GetFileFromServer(string fileName);

        void DeleteFolder(string folder, bool recursive);
    }
}
