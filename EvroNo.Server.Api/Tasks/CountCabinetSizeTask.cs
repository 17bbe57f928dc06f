using System;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api.Tasks
{
    /// <summary>
    /// Counts the documents and size of a cabinet and stores them as a statistical snapshot, so a
    /// newly added cabinet starts with one.
    /// </summary>
    internal class CountCabinetSizeTask : TaskWorker
    {
        private readonly Func<Cabinet, CabinetStatistic> _getStatistics;

        public CountCabinetSizeTask(Common.Model.Task task, IDataStore dataStore, ILogger logger,
            Func<Cabinet, CabinetStatistic> getStatistics)
            : base(task, dataStore, logger)
        {
            _getStatistics = getStatistics;
        }

        protected override void DoWork()
        {
            var cabinet = DataStore.Cabinets.GetOne(new CabinetByIdQuery(Task.ObjectId ?? Guid.Empty));
            if (cabinet == null)
                throw new EvroNoException(ErrorMessages.CabinetNotFound);

            DataStore.CabinetStatistics.Add(_getStatistics(cabinet));
            DataStore.CabinetStatistics.SaveChanges();
        }
    }
}
