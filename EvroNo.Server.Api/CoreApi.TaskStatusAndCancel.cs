/*
 * Offers two administrator-only task operations, both of which first validate the session and
 * check group membership, throwing on failure. The status lookup searches the in-memory running
 * task workers under the shared worker lock, then falls back to the data store. Cancellation
 * searches only the running workers, so a task that is not currently running cannot be cancelled.
 */
using System;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
	internal partial class CoreApi : IApi
	{
		/// <summary>
		/// Gets the status of a locked task.
		/// </summary>
		public Result<Task> TaskStatus(Guid sessionId, Guid taskId)
		{
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}
			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
			{
				throw new EvroNoException(ErrorMessages.NotAuthorized);
			}

			// Taking the lock through the ref flag means Exit is called only if the lock was
			// actually acquired.
			bool lockTaken = false;
			ITaskWorker taskWorker = null;

			try
			{
				System.Threading.Monitor.Enter(_serverMemoryStorage.TaskWorkerLock, ref lockTaken);
				taskWorker = _serverMemoryStorage.TaskWorkers
					.Where(t => t.Task.TaskId == taskId).FirstOrDefault();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(_serverMemoryStorage.TaskWorkerLock);
				}
			}

			// Found in current running tasks
			if (taskWorker != null)
			{
				// A running worker's task is returned in preference to the stored record, so the
				// caller sees its live in-memory state.
				return new Result<Task>(taskWorker.Task);
			}

			// Find the task in our database
			var task = _dataStore.Tasks.GetOne(new TaskByIdQuery(taskId));
			if (task == null)
			{
				throw new EvroNoException(ErrorMessages.TaskNotFound);
			}
			return new Result<Task>(task);
		}

		/// <summary>
		/// Requests the cancellation of a task.
		/// </summary>
		public Result TaskCancel(Guid sessionId, Guid taskId)
		{
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}
			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
			{
				throw new EvroNoException(ErrorMessages.NotAuthorized);
			}

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(_serverMemoryStorage.TaskWorkerLock, ref lockTaken);

				var taskWorker = _serverMemoryStorage.TaskWorkers
					.Where(t => t.Task.TaskId == taskId).FirstOrDefault();

				if (taskWorker == null)
				{
					// Throwing inside the try still releases the lock, because the finally block
					// runs.
					throw new EvroNoException(ErrorMessages.TaskNotFound);
				}

				taskWorker.Cancel(false);
				return new Result();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(_serverMemoryStorage.TaskWorkerLock);
				}
			}
		}
	}
}
