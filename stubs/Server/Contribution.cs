// Stand-in for the application server's contribution (social tax) service.
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IContribution
    {
        /// <summary>The store holds no contribution data of older versions to convert.</summary>
        public void LogConvert() { }
    }
}
