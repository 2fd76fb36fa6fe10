using System;
using System.Collections.Generic;
using DMF.Config;

namespace ZvitShared.Client
{
    /// <summary>
    /// Server resources (such as firm locks) that the client holds for its lifetime in the network
    /// edition.
    /// </summary>
    public class ResourceLifeTimeManager
    {
        private readonly HashSet<Guid> _Resources = new HashSet<Guid>();

        /// <summary>True in the network edition: the environment names a remote server.</summary>
        public static bool IsNetRealization
        {
            get { return ((IDictionary<string, object>)DMFEnvironment.CurrEnvironment).ContainsKey("remote_server"); }
        }

        public static ResourceLifeTimeManager ClientLifeTimeResourceInstance { get; } = new ResourceLifeTimeManager();

        public void AddClientLifeTimeResource(Guid resourceId)
        {
            lock (_Resources)
            {
                _Resources.Add(resourceId);
            }
        }

        public void ReleaseResource(Guid resourceId)
        {
            lock (_Resources)
            {
                _Resources.Remove(resourceId);
            }
        }
    }
}
