/*
 * Records one event with its user and machine; the firm and the card code may be null.
 */
namespace ZvitInterface
{
    /// <summary>The program's event journal.</summary>
    public interface IJournalEvents
    {
        void CurrentEvent(LogEnum eventType, string text, long user, string machine, long? firm, long? cardCode);
    }
}
