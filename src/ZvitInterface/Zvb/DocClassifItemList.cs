using System.Collections.Generic;

namespace ZvitInterface.Zvb
{
    /// <summary>The cards of a restore whose classifier parent is to be set.</summary>
    public class DocClassifItemList : List<DocClassifItem>
    {
        /// <summary>Hands the gathered cards to the server, which sets their parents.</summary>
        public void ProcessUpdateIdParent(IUpgFromPrev upg)
        {
            if (Count > 0)
                upg.UpdateClassifIDParent(this);
        }
    }
}
