using System;

namespace ZvitInterface.Backup
{
    /// <summary>Writing the backup file failed (as opposed to building it on the server).</summary>
    public class BackupWriteException : Exception
    {
        public BackupWriteException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
