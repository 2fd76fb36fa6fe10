using System.Collections.Generic;

namespace ZvitData.Services.Storage
{
    /// <summary>The server streams an XML export left open, by file name.</summary>
    public class XMLServerExportStreams
    {
        public Dictionary<string, ServerTransferStream> Streams { get; set; }
    }
}
