/*
 * Shares the list of task workers together with a lock object, since List<T> itself is not
 * thread-safe.
 */
using System.Collections.Generic;

namespace EvroNo.Common.Interfaces {
    public interface IServerMemoryStorage {
        List<ITaskWorker> TaskWorkers { get; }
        object TaskWorkerLock { get; }
    }
}
