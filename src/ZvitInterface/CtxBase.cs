namespace ZvitInterface
{
    /// <summary>Base of the session context.</summary>
    public class CtxBase
    {
        /// <summary>Mail is received by the automatic processing of this session.</summary>
        public bool AutoProcMailReceiving { get; set; }
    }
}
