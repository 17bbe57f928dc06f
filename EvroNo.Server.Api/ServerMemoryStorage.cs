/*
 * Exposes one process-wide list of task workers and a lock object. Both are static, so every
 * instance hands out the same pair, and callers must take the lock themselves.
 */
using System.Collections.Generic;
using EvroNo.Common.Interfaces;

namespace EvroNo.Server.Api
{
    public class ServerMemoryStorage : IServerMemoryStorage
    {
        private static readonly object InternalTaskWorkerLock = new object();
        private static readonly List<ITaskWorker> InternalTaskWorkers = new List<ITaskWorker>();

        public List<ITaskWorker> TaskWorkers { get { return InternalTaskWorkers; } }

        public object TaskWorkerLock { get { return InternalTaskWorkerLock; } }
    }
}
