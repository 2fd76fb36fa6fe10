/*
 * Pairs a client-side current and maximum progress count with an IProgressParam.
 */
using ZvitInterface;

namespace ZvitClientInterface
{
   public class ProgressParamClient
   {
      public int ClientProgressCur;
      public int ClientProgressMax;
      public IProgressParam ProgressParam;
   }
}
