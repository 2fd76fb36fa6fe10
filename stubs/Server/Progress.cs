// Stand-in for the application server's progress records of long operations, shared with the client by id.
using System;
using System.Collections.Concurrent;
using ZvitInterface;
using ZvitInterface.Backup;

namespace Server
{
    public partial class AppServer : IProgress
    {
        private readonly ConcurrentDictionary<Guid, ProgressParam> _progress = new ConcurrentDictionary<Guid, ProgressParam>();

        public IProgressParam GetProgressParam()
        {
            ProgressParam p = new ProgressParam(Guid.NewGuid());
            _progress[p.Id] = p;
            return p;
        }

        public IProgressParam GetProgressParam(Guid id) => _progress[id];

        public void SetParam(Guid id, ProgressParam param) => _progress[id] = param;

        public void DelProgressParam(Guid id) => _progress.TryRemove(id, out _);
    }
}
