using ZvitShared;

namespace ZvitClientInterface
{
    /// <summary> Аргументы глобального события </summary>
    public class GlobalEventArgs
    {
        public GlobalEventArgs()
        {
        }
    }

    /// <summary> Аргументы глобального события измения документа </summary>
    public class GlobalEventDocChangeArgs : GlobalEventArgs
    {
        public GlobalEventDocChangeArgs() { }

        /// <summary>
        /// Stores the form and card codes as given. The parameterless constructor leaves both at 0.
        /// </summary>
        public GlobalEventDocChangeArgs(long form, long card)
        {
            FormCode = form;
            CardCode = card;
        }
        public long FormCode;
        public long CardCode;
    }
}
