/*
 * Background task that rebuilds the search index of one cabinet from scratch. DoWork finds the
 * cabinet named by the task's ObjectId, makes sure its root, documents and index folders exist,
 * then deletes any existing index and creates an empty one. It next counts the cabinet's documents
 * and streams their ids over a direct database connection. Each document is loaded with its
 * metadata and permissions, and the documents are inserted into the index in batches while the
 * task's progress is updated. Cancellation and shutdown are polled once per document through the
 * TaskWorker base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api.Tasks
{
    internal class RebuildIndexTask : TaskWorker
    {
        /// <summary>
        /// Number of documents held in memory before they are written to the index. With 120
        /// documents, the inserts happen after the 50th and 100th, and the last 20 are written
        /// after the loop.
        /// </summary>
        private const int DocumentBatchSize = 50;
        private readonly IIndexManager _indexManager;
        private readonly IFileManager _fileManager;

        public RebuildIndexTask(Common.Model.Task task, IDataStore dataStore, ILogger logger, 
            IIndexManager indexManager, IFileManager fileManager)
            : base(task, dataStore, logger)
        {
            _indexManager = indexManager;
            _fileManager = fileManager;
        }

        protected override void DoWork()
        {            
            var cabinetRepo = DataStore.Cabinets;
            // A null ObjectId is looked up as Guid.Empty. A lookup that returns null ends the task
            // with an exception, which the base class records as an Error outcome.
            var cabinet = cabinetRepo.GetOne(new CabinetByIdQuery(Task.ObjectId ?? Guid.Empty));
            if (cabinet == null)
                throw new EvroNoException(ErrorMessages.CabinetNotFound);
            
            var rootFolder = cabinet.RootPath;
            if (!_fileManager.FolderExists(rootFolder))
                _fileManager.CreateFolder(rootFolder);

            var documentFolder = Path.Combine(cabinet.RootPath, Constants.DocumentsFolder);
            if (!_fileManager.FolderExists(documentFolder))
                _fileManager.CreateFolder(documentFolder);

            var indexFolder = Path.Combine(cabinet.RootPath, Constants.IndexFolder);
            if (!_fileManager.FolderExists(indexFolder))
                _fileManager.CreateFolder(indexFolder);

            // The old index is removed before the new one is created. If either step reports
            // failure, the task stops before any document is read.
            if (_indexManager.IndexExists(indexFolder) && !_indexManager.DeleteIndex(indexFolder))
                throw new EvroNoException(ErrorMessages.FailedToDeleteIndex);

            if (!_indexManager.CreateIndex(indexFolder))
                throw new EvroNoException(ErrorMessages.FailedToCreateIndex);

            var metadataFields = DataStore.MetadataFields.GetAll().ToArray();
            var factory = DataStore.GetProviderFactory();
            if (factory == null)
                throw new EvroNoException(ErrorMessages.DatabaseOperationFailed);

            // The raw queries below use a connection opened here from the data store's provider
            // factory and connection string.
            using (var con = factory.CreateConnection())
            {
                con.ConnectionString = DataStore.GetConnectionString();
                con.Open();

                using (var cmd = factory.CreateCommand())
                {
                    var parameter = factory.CreateParameter();
                    parameter.ParameterName = "@cabinetId";
                    parameter.Value = cabinet.CabinetId;
                    cmd.CommandText = "SELECT Count(*) FROM Document WHERE CabinetId = @cabinetId";
                    cmd.Parameters.Add(parameter);
                    cmd.Connection = con;
                    //-----------------------------------------------------------------
                    // Count the total number of documents.
                    //-----------------------------------------------------------------
                    Task.TotalItems = (int)cmd.ExecuteScalar();

                    // The same command and @cabinetId parameter are reused for the id query after
                    // the count.
                    cmd.CommandText = "SELECT DocumentId FROM Document WHERE CabinetId = @cabinetId";
                    using (var reader = cmd.ExecuteReader())
                    {
                        var documents = new List<Document>();
                        // The cancel and shutdown flags are checked before each row, so once
                        // either is set at most the document in progress finishes. Documents
                        // already gathered are still inserted by the final flush below.
                        while (reader.Read() && !HasBeenCancelled && !IsShuttingDown)
                        {
                            var docId = reader.GetGuid(0);
                            var document = DataStore.Documents.GetOne(new DocumentByIdQuery(docId));
                            DataStore.Documents.LoadProperty(document, d => d.Metadata);
                            DataStore.Documents.LoadProperty(document, d => d.Permissions);
                            documents.Add(document);
                            //-----------------------------------------------------------------
                            // Insert is batches so as not to consume too much virtual memory.
                            //-----------------------------------------------------------------
                            if (documents.Count > 0 && (documents.Count % DocumentBatchSize) == 0)
                            {
                                _indexManager.InsertDocuments(indexFolder, documents, metadataFields);
                                documents.Clear();
                                DataStore.CreateContext();    //--- clears out the change tracker
                                Thread.Sleep(10);             //--- let the index manager catch up
                            }
                            Task.ItemsProcessed++;
                            // Progress is the share of the counted total; for example, 30 of 120
                            // processed gives 25.
                            Task.PercentageComplete = ((double)Task.ItemsProcessed / (double)Task.TotalItems) * 100;
                        }
                        //-----------------------------------------------------------------
                        // Don't forget anything younger than the batch size.
                        //-----------------------------------------------------------------
                        if (documents.Count > 0)
                            _indexManager.InsertDocuments(indexFolder, documents, metadataFields);
                    }
                }
            }
        }
    }
}
