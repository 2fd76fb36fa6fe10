// Stand-in for the application server's cancel flags of long operations, by id.
using System;
using System.Collections.Concurrent;
using ZvitInterface.Backup;

namespace Server
{
    public partial class AppServer : ICancelThread
    {
        private readonly ConcurrentDictionary<Guid, bool> _cancels = new ConcurrentDictionary<Guid, bool>();

        public Guid InitNew()
        {
            Guid id = Guid.NewGuid();
            _cancels[id] = false;
            return id;
        }

        public bool IsDoCancel(Guid id) => _cancels.TryGetValue(id, out bool cancel) && cancel;

        public void SetCancel(Guid id) => _cancels[id] = true;

        public void Delete(Guid id) => _cancels.TryRemove(id, out _);
    }
}
