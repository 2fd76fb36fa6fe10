namespace ZvitInterface.planner
{
    /// <summary>The server's task planner, paused while a backup or restore runs.</summary>
    public interface IPlanner
    {
        bool IsRun { get; }

        /// <summary>Starts (run) or stops the planner on behalf of a user.</summary>
        void SendOper(bool run, string login, bool wait);
    }
}
