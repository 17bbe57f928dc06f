/*
 * Base class for long-running tasks that each run on a dedicated thread and record their lifecycle
 * in the data store. StartTask launches PerformTask, which creates a data context, saves the task
 * as in progress and calls the subclass's DoWork. It then chooses the outcome from the cancel and
 * shutdown flags or from any exception. Its finally block stamps the finish time, writes the
 * task's fields back to the stored record, raises TaskFinished and destroys the context, in that
 * order. Cancel and Shutdown only set flags, so DoWork must poll HasBeenCancelled and
 * IsShuttingDown to stop early.
 */
using System;
using System.Threading;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api.Tasks
{
    abstract class TaskWorker : ITaskWorker
    {
        private readonly IDataStore _dataStore;
        private readonly Common.Model.Task _task;
        private readonly ILogger _logger;
        /// <summary>
        /// Volatile, so that writes made by Cancel or Shutdown on another thread are seen by the
        /// worker thread's polling.
        /// </summary>
        private volatile bool _cancel;
        private volatile bool _shutdown;
        private Thread _workerThread;

        internal TaskWorker(Common.Model.Task task, IDataStore dataStore, ILogger logger)
        {
            _dataStore = dataStore;
            _task = task;
            _logger = logger;
        }

        public void StartTask()
        {
            // A second call does nothing, so a worker runs its task at most once.
            if (_workerThread != null)
                return;
            _workerThread = new Thread(PerformTask);
            _workerThread.Start(_task);
        }

        /// <summary>
        /// Passing wait blocks the caller until PerformTask, including its finally block, has
        /// completed.
        /// </summary>
        public void Cancel(bool wait)
        {
            _cancel = true;
            if (wait)
                _workerThread.Join();
        }

        public void Shutdown(bool wait)
        {
            _shutdown = true;
            if (wait)
                _workerThread.Join();
        }

        public bool HasBeenCancelled { get { return _cancel; } }

        public bool IsShuttingDown { get { return _shutdown; } }

        public IDataStore DataStore { get { return _dataStore; } }

        public Common.Model.Task Task { get { return _task; } }

        public ILogger Logger { get { return _logger; } }

        public event EventHandler TaskFinished;

        protected void OnTaskFinished()
        {
            if (TaskFinished != null)
                TaskFinished(this, new EventArgs());
        }

        /// <summary>
        /// Re-reads the stored task by id and copies the in-memory fields onto it before saving. If
        /// the record is gone nothing is written, and any error is only logged, so a failed save
        /// cannot escape the finally block of PerformTask.
        /// </summary>
        protected void SaveTaskChanges()
        {
            try
            {
                var task = _dataStore.Tasks.GetOne(new TaskByIdQuery(_task.TaskId));
                if (task == null)
                    return;
                task.DateFinished = Task.DateFinished;
                task.DateStarted = Task.DateStarted;
                task.InitiatorId = Task.InitiatorId;
                task.Outcome = Task.Outcome;
                task.OutcomeDescription = Task.OutcomeDescription;
                task.PercentageComplete = Task.PercentageComplete;
                task.TaskDescription = Task.TaskDescription;
                task.TotalItems = Task.TotalItems;
                task.ItemsProcessed = Task.ItemsProcessed;
                task.IsProgressIndeterminate = Task.IsProgressIndeterminate;
                _dataStore.Tasks.SaveChanges();
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Log("Failed to update task {0}: {1}", LogLevels.Error, Task.TaskId.ToString(), ex.Message);
            }
        }

        private void PerformTask(object parameter)
        {
            try
            {
                _dataStore.CreateContext();
                Task.DateStarted = DateTime.Now;
                Task.OutcomeEnum = TaskOutcomes.InProgress;
                // The task is inserted into the store here, which is what lets SaveTaskChanges
                // find it by id later.
                _dataStore.Tasks.Add(Task);
                _dataStore.Tasks.SaveChanges();
                if (_logger != null)
                    _logger.Log("{0}: Started", LogLevels.Info, Task.TaskDescription);
                DoWork();
                // Cancellation is checked first, so a task that is both cancelled and shutting
                // down is recorded as Cancelled. A DoWork that ignores the flags still gets one of
                // these outcomes once it returns.
                if (HasBeenCancelled)
                {
                    if (_logger != null)
                        _logger.Log("{0}: Cancelled by user.", LogLevels.Info, Task.TaskDescription);
                    Task.OutcomeEnum = TaskOutcomes.Cancelled;
                    Task.OutcomeDescription = "Cancelled by user.";
                }
                else if (IsShuttingDown)
                {
                    if (_logger != null)
                        _logger.Log("{0}: Aborted due to system shutdown.", LogLevels.Info, Task.TaskDescription);
                    Task.OutcomeEnum = TaskOutcomes.Aborted;
                    Task.OutcomeDescription = "Aborted due to system shutdown.";
                }
                else
                {
                    if (_logger != null)
                        _logger.Log("{0}: Finished successfully.", LogLevels.Info, Task.TaskDescription);
                    Task.OutcomeEnum = TaskOutcomes.Success;
                    Task.OutcomeDescription = "Finished successfully.";
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.Log("{0}: Aborted due to exception: {1}", LogLevels.Info, Task.TaskDescription, ex.Message);
                Task.OutcomeEnum = TaskOutcomes.Error;
                Task.OutcomeDescription = string.Format("Aborted due to exception: {0}", ex.Message);
            }
            finally
            {
                Task.DateFinished = DateTime.Now;
                SaveTaskChanges();
                // Handlers run on the worker thread, after the outcome has been saved and before
                // the context is destroyed.
                OnTaskFinished();
                _dataStore.DestroyContext();
            }
        }

        /// <summary>
        /// Subclasses override this; the empty default makes a task finish as Success right away.
        /// </summary>
        protected virtual void DoWork()
        {
        }
    }
}
