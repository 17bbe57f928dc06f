using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the task with an id.
    /// </summary>
    public class TaskByIdQuery : QueryBase<Task>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskByIdQuery"/> class.
        /// </summary>
        public TaskByIdQuery(Guid taskId)
            : base(t => t.TaskId == taskId)
        {
        }
    }
}
