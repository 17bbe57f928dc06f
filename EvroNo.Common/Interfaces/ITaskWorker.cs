/*
 * Drives one Model.Task: StartTask begins it, Cancel and Shutdown each take a wait flag, and
 * TaskFinished is the completion event.
 */
using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Interfaces {
    public interface ITaskWorker {
        void StartTask();
        void Cancel(bool wait);
        void Shutdown(bool wait);

        bool HasBeenCancelled { get; }
        bool IsShuttingDown { get; }
        Model.Task Task { get; }

        event EventHandler TaskFinished;
    }
}
