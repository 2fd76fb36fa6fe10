// Stand-in for the application server's financial analysis service: the menu images of the subsystems' reports
// (REPIMAGE: the subsystem's value and its image).
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IFinAn
    {
        private void SchemaFinAn() => AddSchema("REPIMAGE", new[] { ("SUBSYSTEM", typeof(int)), ("IMAGE", typeof(byte[])) });

        public byte[] GetReportImage(SubSystems subSystem) => Row("REPIMAGE", "SUBSYSTEM", (int)subSystem)?["IMAGE"] as byte[];
    }
}
