using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a background task and its progress.
    /// </summary>
    public class Task : BusinessObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Task"/> class.
        /// </summary>
        public Task()
        {
            TaskId = Guid.NewGuid();
        }

        /// <summary>
        /// Gets or sets the task id.
        /// </summary>
        public Guid TaskId { get; set; }

        /// <summary>
        /// Gets or sets the task type.
        /// </summary>
        public int TaskType { get; set; }

        /// <summary>
        /// Gets or sets the task type enum.
        /// </summary>
        public TaskTypes TaskTypeEnum
        {
            get { return (TaskTypes) TaskType; }
            set { TaskType = (int) value; }
        }

        /// <summary>
        /// Gets or sets the task description.
        /// </summary>
        public string TaskDescription { get; set; }

        /// <summary>
        /// Gets or sets the id of the user who started the task.
        /// </summary>
        public Guid? InitiatorId { get; set; }

        /// <summary>
        /// Gets or sets the id of the object the task works on.
        /// </summary>
        public Guid? ObjectId { get; set; }

        /// <summary>
        /// Gets or sets when the task started.
        /// </summary>
        public DateTime? DateStarted { get; set; }

        /// <summary>
        /// Gets or sets when the task finished.
        /// </summary>
        public DateTime? DateFinished { get; set; }

        /// <summary>
        /// Gets or sets how much of the task is done, in percent.
        /// </summary>
        public double PercentageComplete { get; set; }

        /// <summary>
        /// Gets or sets the outcome.
        /// </summary>
        public int Outcome { get; set; }

        /// <summary>
        /// Gets or sets the outcome enum.
        /// </summary>
        public TaskOutcomes OutcomeEnum
        {
            get { return (TaskOutcomes) Outcome; }
            set { Outcome = (int) value; }
        }

        /// <summary>
        /// Gets or sets the description of the outcome.
        /// </summary>
        public string OutcomeDescription { get; set; }

        /// <summary>
        /// Gets or sets the number of items to process.
        /// </summary>
        public long TotalItems { get; set; }

        /// <summary>
        /// Gets or sets the number of items processed.
        /// </summary>
        public long ItemsProcessed { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the progress can not be measured.
        /// </summary>
        public bool IsProgressIndeterminate { get; set; }
    }
}
