// Stand-in for the application server's task planner: whether it runs is the setting PlannerRun.
using ZvitInterface.planner;

namespace Server
{
    public partial class AppServer : IPlanner
    {
        public bool IsRun => Flag("PlannerRun");

        public void SendOper(bool run, string login, bool wait) => SetSetting("PlannerRun", run ? 1 : 0);
    }
}
