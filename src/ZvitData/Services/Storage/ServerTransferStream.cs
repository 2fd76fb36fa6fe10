using System;

namespace ZvitData.Services.Storage
{
    /// <summary>Handle of a stream the server keeps open for a transfer; the client hands it back to close it.</summary>
    public class ServerTransferStream
    {
        public Guid Id { get; set; }
    }
}
