/*
 * Implements the session-checked server calls for marking a document as accessed, reading and
 * ending a download from a per-session temp file, managing metadata fields and their choices, and
 * starting background administrative tasks. Each call first resolves the session through
 * ValidateSession and throws an EvroNoException carrying an ErrorMessages code on failure. The
 * write calls for fields, choices and tasks also require AuthorizeSession against the
 * administrators group. Saving or deleting a field flags every other session's DataSetChangesEnum.
 * Running task workers are kept in a shared in-memory list guarded by TaskWorkerLock: they are
 * added when started and removed by their TaskFinished handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Server.Api.Tasks;

namespace EvroNo.Server.Api
{
    internal partial class CoreApi : IApi
    {
        #region Methods

        /// <summary>
        /// Requires a valid session, an existing document and read permission, in that order, and
        /// the first failing check throws. After stamping the access time it rewrites the
        /// document's entry in its cabinet's search index.
        /// </summary>
        public Result TouchDocument(Guid sessionId, Guid documentId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));
            if (document == null)
                throw new EvroNoException(ErrorMessages.DocumentNotFound);

            if (!(UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Read)))
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Uses local server time, not UTC. It is saved before the index update, so if the
            // cabinet lookup below throws, the new access time stays stored.
            document.DateAccessed = DateTime.Now;
            _dataStore.Documents.SaveChanges();

            // Update the index with the new properties...

            var cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(document.CabinetId));
            if (cabinet == null)
                throw new EvroNoException(ErrorMessages.CabinetNotFound);

            // The index sits in a fixed subfolder under the cabinet's root path, so each cabinet
            // has its own index.
            var indexPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);
            // All metadata field definitions are passed, not only those the document has values
            // for.
            var metadataFields = _dataStore.MetadataFields.GetAll().ToArray();
            _indexManager.UpdateDocuments(indexPath, new[] { document }, metadataFields);


            _dataStore.Sessions.SaveChanges();
            return new Result();
        }

        /// <summary>
        /// Reads up to length bytes starting at offset from the session's temp download file. It is
        /// rejected unless the session's IsDownloading flag is set.
        /// </summary>
        public Result<byte[]> DocumentDownloadData(Guid sessionId, int offset, int length) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (!session.IsDownloading)
                throw new EvroNoException(ErrorMessages.SessionDownloadNotInProgress);

            // The temp file name is built only from the session id and the download extension, so
            // a session maps to exactly one download path, which DocumentDownloadEnd rebuilds the
            // same way.
            var tempfilepath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.DownloadExtension);

            var data = _fileManager.ReadFile(tempfilepath, offset, length);
            // A null from the file manager is reported as a disk failure. Offset and length are
            // passed through unchecked.
            if (data == null)
                throw new EvroNoException(ErrorMessages.DiskOperationFailed);

            return new Result<byte[]>(data);
        }

        /// <summary>
        /// Deletes the session's temp download file and clears IsDownloading. After that,
        /// DocumentDownloadData for this session is rejected until the flag is set again.
        /// </summary>
        public Result DocumentDownloadEnd(Guid sessionId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (!session.IsDownloading)
                throw new EvroNoException(ErrorMessages.SessionDownloadNotInProgress);

            var tempfilepath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.DownloadExtension);
            _fileManager.DeleteFile(tempfilepath);

            session.IsDownloading = false;
            _dataStore.Sessions.SaveChanges();

            return new Result();
        }

        /// <summary>
        /// Get all metadata fields
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public Result<List<MetadataField>> GetAllMetadataFields(Guid sessionId)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Sorted by name, and every stored field is returned whether IsActive is set or not.
            return new Result<List<MetadataField>>(_dataStore.MetadataFields.GetAll().OrderBy(mf => mf.MetadataFieldName).ToList());
        }

        /// <summary>
        /// Get a specific metadata field
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="metadataFieldId"></param>
        /// <returns></returns>
        public Result<MetadataField> GetMetadataField(Guid sessionId, Guid metadataFieldId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var field = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataFieldId));
            if (field == null)
                throw new EvroNoException(ErrorMessages.MetadataFieldNotFound);

            return new Result<MetadataField>(field);
        }

        /// <summary>
        /// Save a metadata field (either updates or creates a new one)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="metadataField"></param>
        /// <returns></returns>
        public Result SaveMetadataField(Guid sessionId, MetadataField metadataField) {
            // Checked before the session, so a null field fails as invalid arguments even when the
            // session is dead.
            if (metadataField == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var authorized = AuthorizeSession(sessionId, Group.AdministratorsGroup);
            if (!authorized)
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Model validation errors come back as an error Result, while every other failure in
            // this method throws.
            if (!metadataField.IsValid) {
                return new Result(metadataField.Error);
            }

            // The name must be unique among other fields. Excluding the same id lets an update
            // keep its own name. The comparison is plain string ==, so names that differ only in
            // case both pass.
            var duplicateName = _dataStore.MetadataFields.GetAll().Any(field =>
                    field.MetadataFieldName == metadataField.MetadataFieldName &&
                    field.MetadataFieldId != metadataField.MetadataFieldId);
            if (duplicateName)
                throw new EvroNoException(ErrorMessages.DuplicateMetadataFieldName);

            // A null or empty default skips the check. Otherwise the default must pass
            // Helper.IsValidType for the field's type.
            if (!String.IsNullOrEmpty(metadataField.DefaultValue))
            {
                if (!Helper.IsValidType(metadataField.FieldTypeEnum, metadataField.DefaultValue))
                    throw new EvroNoException(ErrorMessages.InvalidDefaultValue);
            }

            // The lookup by id decides between create and update. With no stored field for this
            // id, the incoming object itself is added.
            var field = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataField.MetadataFieldId));
            if (field == null)
            {
                // Without the license flag, creation stops at ten fields. With 10 already stored,
                // count >= 10 throws, so an eleventh is refused. Updates to existing fields are
                // never limited.
                if (!this.License.AllowMoreThan10Tags)
                {
                    var count = _dataStore.MetadataFields.GetAll().Select(f => f).Count();
                    if (count >= 10)
                        throw new EvroNoException(ErrorMessages.MaximumTagsReached);
                }

                _dataStore.MetadataFields.Add(metadataField);
            }
            else
            {
                // Every listed property is copied onto the stored entity. The id and the Choices
                // list are not, so choices change only through SetMetadataFieldChoices.
                field.EmptyValue = metadataField.EmptyValue;
                field.FieldTypeEnum = metadataField.FieldTypeEnum;
                field.IsActive = metadataField.IsActive;
                field.MetadataFieldName = metadataField.MetadataFieldName;
                field.ParentMetadataFieldId = metadataField.ParentMetadataFieldId;
                field.RestrictToChoices = metadataField.RestrictToChoices;
                field.MultipleChoice = metadataField.MultipleChoice;
                field.DecimalPlaces = metadataField.DecimalPlaces;
                field.Minimum = metadataField.Minimum;
                field.Maximum = metadataField.Maximum;
                field.DefaultValue = metadataField.DefaultValue;
                field.MaximumLength = metadataField.MaximumLength;
                field.IsRequired = metadataField.IsRequired;
            }

            // Every session except the caller's gets the field, choice and document data sets
            // flagged. The bits are ORed in, so flags already pending on a session are kept.
            var sessions = _dataStore.Sessions.GetAll();
            foreach (var s in sessions.Where(s => s.SessionId != sessionId))
            {
                s.DataSetChangesEnum |= (DataSets.MetadataFields | DataSets.MetadataFieldChoices | DataSets.Documents);
            }

            _dataStore.MetadataFields.SaveChanges();

            return new Result();
        }

        /// <summary>
        /// Removes a field and its choices, then removes that field's column from each user's
        /// stored document column layout. Other sessions are flagged as for a save.
        /// </summary>
        public Result DeleteMetadataField(Guid sessionId, Guid metadataFieldId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var authorized = AuthorizeSession(sessionId, Group.AdministratorsGroup);
            if (!authorized)
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            var existingField = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataFieldId));
            if (existingField == null)
                throw new EvroNoException(ErrorMessages.MetadataFieldNotFound);

            // First delete all the choices.
            for (var i = existingField.Choices.Count - 1; i >= 0; i--)
            {
                // Iterating from the end keeps the index valid if deleting a choice also removes
                // it from existingField.Choices.
                _dataStore.MetadataFieldChoices.Delete(existingField.Choices[i]);
            }
            // Then the field.
            _dataStore.MetadataFields.Delete(existingField);

            var fields = _dataStore.MetadataFields.GetAll().ToList();
            var users = _dataStore.Users.GetAll();
            foreach (var user in users) {
                // Each user's column layout is stored as a string. It is parsed here and written
                // back only when a column for the deleted field was found. A null parse result
                // leaves the user unchanged.
                var colData = Helper.GetColumnsFromString(user.DocumentColumns);
                if (colData != null)
                {
                    // Only the first column matching the deleted field id is removed.
                    var index = colData.FindIndex(0, c => c.MetadataFieldId == metadataFieldId);
                    if (index != -1)
                    {
                        colData.RemoveAt(index);
                        user.DocumentColumns = Helper.GetStringFromColumns(colData);
                    }
                }
            }

            var sessions = _dataStore.Sessions.GetAll();
            foreach (var s in sessions.Where(s => s.SessionId != sessionId))
            {
                s.DataSetChangesEnum |= (DataSets.MetadataFields | DataSets.MetadataFieldChoices | DataSets.Documents);
            }

            _dataStore.MetadataFields.SaveChanges();

            return new Result();
        }

        /// <summary>
        /// Returns one DocumentMetadata record per distinct stored value of the field across all
        /// documents. Grouping uses all five typed value columns together, so two records merge
        /// only when every typed value matches. The first record of each group stands for it.
        /// </summary>
        public Result<List<DocumentMetadata>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var field = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataFieldId));
            if (field == null)
                throw new EvroNoException(ErrorMessages.MetadataFieldNotFound);
            
            var data = _dataStore.DocumentMetadata.GetAll()
                .Where(dm => dm.MetadataFieldId == metadataFieldId)
                .GroupBy(dm => new { dm.StringValue, dm.IntegerValue, dm.DateTimeValue, dm.BooleanValue, dm.FloatValue })
                .Select(g => g.First());

            return new Result<List<DocumentMetadata>>(data.ToList());
        }

        /// <summary>
        /// Get the choices for a metadata field
        /// </summary>
        /// <returns></returns>
        public Result<List<MetadataFieldChoice>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId) {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var field = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataFieldId));
            if (field == null)
                throw new EvroNoException(ErrorMessages.MetadataFieldNotFound);

            // Returns the field's Choices list as held by the entity, in its existing order.
            return new Result<List<MetadataFieldChoice>>(field.Choices);
        }

        /// <summary>
        /// Set the choices for a metadata field (creates new ones or changes existing displays ONLY - never the values)
        /// </summary>
        /// <returns></returns>
        public Result SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, List<MetadataFieldChoice> choices) {
            // Replaces the field's whole choice list. Incoming choices are validated first, then
            // all existing choices are deleted and the incoming ones added. A null list simply
            // removes every choice.
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var authorized = AuthorizeSession(sessionId, Group.AdministratorsGroup);
            if (!authorized)
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Validate the choices.
            if (choices != null) {
                // Sequence follows list order from 1, so three choices get 1, 2 and 3, overriding
                // any caller values. Every choice is also bound to this field id. The first
                // invalid choice throws before anything is deleted.
                var i = 1;
                foreach (var c in choices) {
                    c.MetadataFieldId = metadataFieldId;
                    c.Sequence = i++;
                    if (!c.IsValid) {
                        throw new EvroNoException(c.Error);
                    }
                }
            }

            var field = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(metadataFieldId));
            if (field == null)
                throw new EvroNoException(ErrorMessages.MetadataFieldNotFound);

            // First delete all of the existing choices
            var count = field.Choices.Count;
            // Backwards for the same reason as the choice deletion in DeleteMetadataField.
            for (var i = count - 1; i >= 0; i--) {
                _dataStore.MetadataFieldChoices.Delete(field.Choices[i]);
            }
            // Then add the new choices
            if (choices != null) {
                foreach (var c in choices) {
                    _dataStore.MetadataFieldChoices.Add(c);
                }
            }

            _dataStore.MetadataFieldChoices.SaveChanges();

            return new Result();
        }

        /// <summary>
        /// Start a task on the server - these are always administrative tasks only accessible by administrators)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public Result<Task> TaskStart(Guid sessionId, Task task)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            var authorized = AuthorizeSession(sessionId, Group.AdministratorsGroup);
            if (!authorized)
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Starting is idempotent by task id. If a task with this id is already stored, it is
            // returned as stored and no worker is created.
            var tsk = _dataStore.Tasks.GetOne(new TaskByIdQuery(task.TaskId));
            if (tsk != null) {
                return new Result<Task>(tsk);
            }

            // The caller's user becomes the initiator, replacing any value sent in.
            task.InitiatorId = session.UserId;

            TaskWorker worker;

            // Each supported type checks its target cabinet, sets a readable description and
            // builds the matching worker. Any other type throws UnrecognizedTask.
            switch (task.TaskTypeEnum) {
                case TaskTypes.RebuildIndex:
                    if (task.ObjectId == null)
                        throw new EvroNoException(ErrorMessages.InvalidTaskObjectId);
                    var cabinetToRebuild = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(task.ObjectId.Value));
                    if (cabinetToRebuild == null)
                        throw new EvroNoException(ErrorMessages.CabinetNotFound);
                    // Only rebuilds guard against a second run on the same cabinet. Cabinet size
                    // counts have no such check.
                    if (IsTaskOnPrimaryObjectCurrentUnderway(TaskTypes.RebuildIndex, task.ObjectId.Value))
                        throw new EvroNoException(ErrorMessages.TaskAlreadyInProgress);

                    task.TaskDescription = string.Format("Rebuild index on {0} cabinet", cabinetToRebuild.CabinetName);
                    worker = new RebuildIndexTask(task, _dataStore, _logger, _indexManager, _fileManager);
                    break;
                case TaskTypes.CountCabinetSize:
                    if (task.ObjectId == null)
                        throw new EvroNoException(ErrorMessages.InvalidTaskObjectId);
                    var cabinetToCount = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(task.ObjectId.Value));
                    if (cabinetToCount == null)
                        throw new EvroNoException(ErrorMessages.CabinetNotFound);

                    task.TaskDescription = string.Format("Count size of {0} cabinet", cabinetToCount.CabinetName);
                    // GetStatistics is handed to the worker as a delegate.
                    worker = new CountCabinetSizeTask(task, _dataStore, _logger, GetStatistics);
                    break;
                default:
                    throw new EvroNoException(ErrorMessages.UnrecognizedTask);
            }

            // Attach to an event when it finishes or cancelled...
            worker.TaskFinished += (sender, args) => {
                // Removes the finished worker under the same lock used for adding it, so a later
                // rebuild of that cabinet passes the in-progress check again.
                var wkr = (TaskWorker)sender;
                lock (_serverMemoryStorage.TaskWorkerLock) {
                    if (_serverMemoryStorage.TaskWorkers.Contains(wkr))
                        _serverMemoryStorage.TaskWorkers.Remove(wkr);
                }
            };
            
            // IsTaskOnPrimaryObjectCurrentUnderway takes this same lock again. A C# lock is
            // reentrant on the owning thread, so the nested call does not deadlock.
            lock (_serverMemoryStorage.TaskWorkerLock) {
                // Checked again under the lock that registers the worker, so two rebuilds of one
                // cabinet started at once cannot both pass the check above.
                if (task.TaskTypeEnum == TaskTypes.RebuildIndex && IsTaskOnPrimaryObjectCurrentUnderway(TaskTypes.RebuildIndex, task.ObjectId.Value))
                    throw new EvroNoException(ErrorMessages.TaskAlreadyInProgress);
                _serverMemoryStorage.TaskWorkers.Add(worker);
            }
            // Started only after registration, so if it finishes at once, the TaskFinished handler
            // finds it in the list and removes it.
            worker.StartTask(); // Run it in the background.

            // Returns the caller's task object with the initiator and description now filled in.
            return new Result<Task>(task);
        }

        /// <summary>
        /// Find out if a specified task on a specified object is currently running (such as an rebuild index task with a given cabinet ID)
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        private bool IsTaskOnPrimaryObjectCurrentUnderway(TaskTypes taskType, Guid objectId)
        {
            lock (_serverMemoryStorage.TaskWorkerLock) {
                var workers = _serverMemoryStorage.TaskWorkers;
                // Matches on task type and target object id. ObjectId is nullable, so a worker
                // whose task has no object never matches a given id.
                var taskWorker = workers.Where((t) => t.Task.TaskTypeEnum == taskType && t.Task.ObjectId == objectId).FirstOrDefault();
                return taskWorker != null;
            }
        }
        #endregion Methods
    }
}
