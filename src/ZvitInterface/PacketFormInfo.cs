using System.Data;

namespace ZvitInterface
{
    /// <summary>The main form of a packet and the packets of parent forms it can join.</summary>
    public class PacketFormInfo
    {
        public long MainForm { get; set; }

        public DataTable ParentFormsTable { get; set; }
    }
}
