/*
 * Startup and shutdown for the core server API, plus the helpers its workflows share for sessions,
 * permissions, metadata and version details. Startup opens a data store context and refuses to run
 * against a database whose successful updates are too old. It then prepares the temp folder, fills
 * an empty repository and makes sure every cabinet has its folders and search index. After that it
 * enforces the SQL Server license check, clears every stored session, and always destroys the
 * context. Public document calls follow a fixed order: ValidateSession first, then a lookup, then
 * UserHasDocumentPermission. Shutdown and GetCabinetsHavingIndexRebuilt share the in-memory task
 * worker list, and both read it only while holding TaskWorkerLock.
 */
namespace EvroNo.Server.Api
{
    using EvroNo.Common;
    using EvroNo.Common.Data;
    using EvroNo.Common.Data.Queries;
    using EvroNo.Common.Helpers;
    using EvroNo.Common.Interfaces;
    using EvroNo.Common.Model;
    using EvroNo.Server.Api.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Environment = System.Environment;
    using Version = EvroNo.Common.Model.Version;

    /// <summary>
    /// The Core server API.  Should only be called from workflows.
    /// </summary>
    internal partial class CoreApi : IApi
    {
        #region IApi
        /// <summary>
        /// Called before anything else in the main application.  Use this to check 
        /// the license and other important functions before start.
        /// </summary>
        public void Startup()
        {
            // The whole body runs inside try/finally so that DestroyContext runs even when a check
            // below throws; every data store call in between relies on the context opened by
            // CreateContext.
            try
            {
                // The server configuration is read and written straight back before anything else;
                // its TempFolder is used further down.
                var serverConfiguration = _fileManager.LoadServer();
                _fileManager.SaveServer(serverConfiguration);

                _dataStore.CreateContext();

                // Make sure the database has been updated enough to run this server.
                try
                {
                    // Reads the highest update number among successful rows of DatabaseUpdate.
                    // When no successful row exists the scalar comes back as DBNull, which is
                    // treated the same as a number below the minimum.
                    var databaseUpdateResult = DatabaseHelper.ExecuteScalar(_dataStore.GetProviderFactory(),
                                                                            _dataStore.GetConnectionString(),
                                                                            "SELECT MAX(UpdateNumber) FROM DatabaseUpdate WHERE WasSuccessful = @wasSuccessful",
                                                                            true);
                    // Example: with a minimum of 5, a result of 4 or DBNull fails here while 5 or
                    // more passes. The exception thrown here is caught by the catch below, so the
                    // message the caller sees carries the minimum required number rather than the
                    // value read.
                    if (databaseUpdateResult == DBNull.Value || (int)databaseUpdateResult < Constants.MinimumDatabaseUpdateRequired)
                    {
                        throw new EvroNoException(string.Format(ErrorMessages.DatabaseOutOfDate, databaseUpdateResult));
                    }
                }
                catch (Exception)
                {
                    // If using a non-compatible SQL Server version, the table will not exist.
                    throw new EvroNoException(
                        string.Format(ErrorMessages.DatabaseOutOfDate, Constants.MinimumDatabaseUpdateRequired));
                }

                // The configured temp folder is created only when it is missing, so a restart with
                // an existing folder does nothing here.
                if (!_fileManager.FolderExists(serverConfiguration.TempFolder))
                {
                    // Every log call in this class is guarded because _logger may be null; startup
                    // still runs without logging.
                    if (_logger != null)
                    {
                        _logger.Log("Creating temp folder...");
                    }

                    _fileManager.CreateFolder(serverConfiguration.TempFolder);
                }

                var populator = new RepositoryPopulator(_dataStore, _logger);

                if (_logger != null)
                {
                    _logger.Log("Checking repository...");
                }

                // The repository is populated only when IsPopulated reports it empty. A failed
                // Populate does not stop startup; its message is only logged, and only when a
                // logger exists.
                if (!populator.IsPopulated())
                {
                    if (_logger != null)
                    {
                        _logger.Log("Populating repository...");
                    }

                    var result = populator.Populate();
                    if (!result.WasSuccessful && _logger != null)
                    {
                        _logger.Log(result.Message);
                    }
                }

                if (_logger != null)
                {
                    _logger.Log("Checking folders and indexes...");
                }

                // For each cabinet the root, Documents and Index folders are checked in that
                // order, since the two subfolders are combined under the root path; an existing
                // folder is left untouched.
                foreach (var cabinet in _dataStore.Cabinets.GetAll().Select(c => c))
                {
                    // Make sure that the cabinet folder exists
                    var cabinetPath = cabinet.RootPath;
                    if (!_fileManager.FolderExists(cabinetPath))
                    {
                        _fileManager.CreateFolder(cabinetPath);
                    }

                    // Make sure that the documents folder exists
                    var documentsPath = System.IO.Path.Combine(cabinet.RootPath, Constants.DocumentsFolder);
                    if (!_fileManager.FolderExists(documentsPath))
                    {
                        _fileManager.CreateFolder(documentsPath);
                    }

                    // Make sure that the index folder exists
                    var indexPath = System.IO.Path.Combine(cabinet.RootPath, Constants.IndexFolder);
                    if (!_fileManager.FolderExists(indexPath))
                    {
                        _fileManager.CreateFolder(indexPath);
                    }

                    // Check to make sure the index exists
                    if (!_indexManager.IndexExists(indexPath))
                    {
                        // A new index is created only when none exists at the index path, so
                        // existing cabinets keep their index across restarts.
                        _indexManager.CreateIndex(indexPath);

                        // If it's the sample cabinet, rebuild it's index
                        if (cabinet.CabinetId == Constants.SampleCabinetId)
                        {
                            // Only the sample cabinet gets an immediate rebuild, and only when its
                            // index was just created. A RebuildIndex task for it is built here and
                            // handed straight to a RebuildIndexTask worker with the same store,
                            // logger, index manager and file manager.
                            var task = new Task
                            {
                                TaskTypeEnum = TaskTypes.RebuildIndex,
                                ObjectId = cabinet.CabinetId,
                                TaskDescription = "Rebuild Samples Index"
                            };
                            var worker = new RebuildIndexTask(task, _dataStore, _logger, _indexManager, _fileManager);
                            worker.StartTask();
                        }
                    }
                }

                // The license is read once and reused for the log line and the SQL Server check
                // below.
                var license = this.License;

                if (_logger != null)
                {
                    _logger.Log("{0} Server License: {1}", LogLevels.Info, Constants.ProductName, license.ToString());
                }
                
                // Check the dabase type
                if (_dataStore.GetType().FullName == "EvroNo.Data.EF.SqlServer.DataStore" && !license.AllowFullSqlServer)
                {
                    // The SQL Server check compares the data store's full type name as a string,
                    // so it applies only to that exact type. When the license lacks
                    // AllowFullSqlServer, startup stops here, before sessions are cleared.
                    throw new EvroNoException(ErrorMessages.NotLicensedForSqlServer);
                }

                // Every stored session is removed on startup, so clients must sign in again after
                // a restart. Deletions are queued per session and written with a single
                // SaveChanges after the loop.
                var allSessions = _dataStore.Sessions.GetAll();
              
                foreach (var session in allSessions.Select(s => s))
                {
                    if (_logger != null)
                    {
                        _logger.Log("Removing session {0} for user {1}, as server has been restarted.", session.SessionId.ToString(),
                                    session.User.FullName, session.LastActivity.ToString(Constants.SystemDateFormat));
                    }
                    _dataStore.Sessions.Delete(session);
                }
                _dataStore.Sessions.SaveChanges();
            }
            finally
            {
                _dataStore.DestroyContext();
            }
        }

        /// <summary>
        /// Shutdown the API.
        /// </summary>
        public void Shutdown()
        {
            // Shutdown any outstanding tasks.
            List<ITaskWorker> workers;
            // Only a copy of the worker list is taken under the lock, so workers that finish and
            // remove themselves meanwhile do not disturb it. Each worker is then shut down outside
            // it, so the lock is not held while shutdown runs.
            lock (_serverMemoryStorage.TaskWorkerLock)
            {
                workers = _serverMemoryStorage.TaskWorkers.ToList();
            }

            foreach (var worker in workers)
            {
                if (_logger != null)
                    _logger.Log("aborting worker " + worker.Task.TaskDescription + "...");
                // Each worker is shut down with false passed in; the log lines before and after
                // bracket the call, so the log shows which worker was being shut down.
                worker.Shutdown(false);
                if (_logger != null)
                    _logger.Log("aborted worker " + worker.Task.TaskDescription + "...");
            }
        }

        #endregion IApi

        #region Workflow Helpers
        /// <summary>
        /// Validates the session and returns the user.
        /// </summary>
        /// <param name="sessionId">Id of the session to validate.</param>
        /// <returns></returns>
        private Session ValidateSession(Guid sessionId)
        {
            // Check to make sure that the session exists, and update the session's last activity time 
            var session = _dataStore.Sessions.GetOne(new SessionByIdQuery(sessionId));
            // An unknown session id yields null rather than an exception; callers such as
            // GetDocument turn that into SessionTerminated.
            if (session == null)
            {
                return null;
            }

            // A successful lookup refreshes LastActivity with local time and saves at once, so
            // each validated call extends the session's activity even if the call later fails
            // authorization.
            session.LastActivity = DateTime.Now;
            _dataStore.Sessions.SaveChanges();
            return session;
        }

        /// <summary>
        /// Authorize the session access to the specified groups.
        /// </summary>
        /// <param name="sessionId">Id of the session to validate.</param>
        /// <param name="groups">Groups to check to authorize.</param>
        /// <returns></returns>
        private bool AuthorizeSession(Guid sessionId, params Group[] groups)
        {
            // The session is looked up again rather than taken from ValidateSession, and the
            // user's groups are copied to a list before the join.
            var sessionGroups = _dataStore.Sessions.GetOne(new SessionByIdQuery(sessionId)).User.Groups.ToList();

            // The join keeps each session group whose GroupId matches one of the requested groups.
            // Example: a user in groups A and B, checked against B and C, gives one match and
            // returns true. An empty groups array always gives false.
            var authorizedGroups = from sessionGroup in sessionGroups
                                   join requiredGroups in groups on
                                       sessionGroup.GroupId equals requiredGroups.GroupId
                                   select sessionGroup;

            return authorizedGroups.Count() > 0;
        }

        /// <summary>
        /// Does the specified user have the specified permission to the document?
        /// </summary>
        /// <param name="userId">User to check for.</param>
        /// <param name="document">Document to check against.</param>
        /// <param name="permission">Permission to check for.</param>
        /// <returns></returns>
        private bool UserHasDocumentPermission(Guid userId, Document document, DocumentPermissionTypes permission)
        {
            // The document's owner is granted every permission type without any further database
            // lookup.
            if (document.OwnerId == userId)
            {
                return true;
            }

            // Administrators membership is tested by GroupId against Group.AdministratorsGroup;
            // members skip the permission entries and fall through to the final true.
            var user = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            var groups = user.Groups.ToList();

            // Administrators can do anything
            if (!groups.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId))
            {
                // Check to see if the user has permissions for the document.
                var permissions = _dataStore.Documents.GetOne(new DocumentByIdQuery(document.DocumentId)).Permissions.ToList();
                // The document is reloaded by id to read its Permissions. An entry grants access
                // only if its flag for the requested type is set and it names this user or one of
                // the user's groups. Example: asking for Write where the user's group has Read
                // true and Write false finds no match, so false is returned.
                return permissions.Where(dp => (permission == DocumentPermissionTypes.Read && dp.Read ||
                                                permission == DocumentPermissionTypes.Write && dp.Write ||
                                                permission == DocumentPermissionTypes.Delete && dp.Delete) &&
                                               (dp.UserId == userId || groups.Any(g => g.GroupId == dp.GroupId))).Any();
            }

            return true;
        }

        /// <summary>
        /// Update a document's metadata.
        /// </summary>
        /// <param name="documentId">Id of the document to update.</param>
        /// <param name="metadata">New metadata for the document.</param>
        private void UpdateDocumentMetadata(Guid documentId, IEnumerable<DocumentMetadata> metadata)
        {
            // A null list leaves metadata unchanged. An empty list, by contrast, passes through
            // and removes all existing metadata for the document.
            if (metadata == null)
            {
                return;
            }

            // Validation runs before any deletion, so an invalid item throws while the existing
            // metadata is still in place.
            ValidateMetadata(metadata);

            // Remove any existing metadata and save anything new
            var documentMetadata = _dataStore.DocumentMetadata.GetAll().Where(m => m.DocumentId == documentId).ToArray();
            // The matching rows are copied to an array first, so the deletes do not run while the
            // store's query is being enumerated; nothing in this method calls SaveChanges.
            for (var ix = documentMetadata.Length - 1; ix >= 0; ix--)
            {
                _dataStore.DocumentMetadata.Delete(documentMetadata[ix]);
            }
            foreach (var metadataItem in metadata)
            {
                // Items are added as given; their DocumentId is neither set nor compared with
                // documentId here.
                _dataStore.DocumentMetadata.Add(metadataItem);
            }
        }

        /// <summary>
        /// Makes sure that the values of the specified metadata actually contain a value.
        /// </summary>
        /// <param name="metadata">Metadata to check.</param>
        private void ValidateMetadata(IEnumerable<DocumentMetadata> metadata)
        {
            // Validate the metadata
            if (metadata == null)
            {
                // Returns quietly on null; UpdateDocumentMetadata already returns before calling
                // this when its list is null.
                return;
            }

            foreach (var meta in metadata)
            {
                // Each item is checked against its field definition; the first failing item
                // throws, and items after it are not checked.
                var field =
                    _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(meta.MetadataFieldId));
                if (field == null)
                {
                    // An unknown MetadataFieldId is rejected outright rather than skipped.
                    throw new EvroNoException("Invalid tag id: " + meta.MetadataFieldId);
                }
                // Field types not handled by a case below pass without any check.
                switch (field.FieldTypeEnum)
                {
                    case MetadataFieldTypes.Boolean:
                        // IsRequired is nullable; null counts as not required, so only an explicit
                        // true makes a missing value an error.
                        if (!meta.BooleanValue.HasValue && (field.IsRequired ?? false))
                        {
                            throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldRequired, field.MetadataFieldName));
                        }
                        break;
                    case MetadataFieldTypes.DateTime:
                        if (!meta.DateTimeValue.HasValue && (field.IsRequired ?? false))
                        {
                            throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldRequired, field.MetadataFieldName));
                        }
                        if (meta.DateTimeValue.HasValue)
                        {
                            DateTime dateValue;
                            // Minimum and Maximum are stored as strings and apply only when they
                            // parse, using TryParse under the current culture. An empty or
                            // unparsable bound means no limit on that side.
                            if (DateTime.TryParse(field.Minimum, out dateValue))
                            {
                                // Bounds are inclusive: a value equal to the minimum or maximum
                                // passes, since only strictly earlier or later values throw.
                                if (meta.DateTimeValue.GetValueOrDefault() < dateValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooEarly, field.MetadataFieldName, dateValue.ToString(Constants.SystemDateFormat)));
                                }
                            }
                            if (DateTime.TryParse(field.Maximum, out dateValue))
                            {
                                if (meta.DateTimeValue.GetValueOrDefault() > dateValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooLate, field.MetadataFieldName, dateValue.ToString(Constants.SystemDateFormat)));
                                }
                            }
                        }
                        break;
                    case MetadataFieldTypes.Float:
                        if (!meta.FloatValue.HasValue && (field.IsRequired ?? false))
                        {
                            throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldRequired, field.MetadataFieldName));
                        }
                        if (meta.FloatValue.HasValue)
                        {
                            double doubleValue;
                            // The same bound rule applies as for dates, with bounds parsed as
                            // double. Example: Minimum "0" and Maximum "100" reject 100.5 with
                            // TooHigh and accept 100.
                            if (double.TryParse(field.Minimum, out doubleValue))
                            {
                                if (meta.FloatValue.GetValueOrDefault() < doubleValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooLow, field.MetadataFieldName, doubleValue));
                                }
                            }
                            if (double.TryParse(field.Maximum, out doubleValue))
                            {
                                if (meta.FloatValue.GetValueOrDefault() > doubleValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooHigh, field.MetadataFieldName, doubleValue));
                                }
                            }
                        }
                        break;
                    case MetadataFieldTypes.Integer:
                        if (!meta.IntegerValue.HasValue && (field.IsRequired ?? false))
                        {
                            throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldRequired, field.MetadataFieldName));
                        }
                        if (meta.IntegerValue.HasValue)
                        {
                            long longValue;
                            // Integer bounds parse as Int64. Example: Minimum "10" with an empty
                            // Maximum rejects 5 with TooLow and accepts any value of 10 or more,
                            // because the empty Maximum fails to parse.
                            if (Int64.TryParse(field.Minimum, out longValue))
                            {
                                if (meta.IntegerValue.GetValueOrDefault() < longValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooLow, field.MetadataFieldName, longValue));
                                }
                            }
                            if (Int64.TryParse(field.Maximum, out longValue))
                            {
                                if (meta.IntegerValue.GetValueOrDefault() > longValue)
                                {
                                    throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooHigh, field.MetadataFieldName, longValue));
                                }
                            }
                        }
                        break;
                    case MetadataFieldTypes.String:
                        // Strings use whitespace rather than HasValue: a null, empty or blank
                        // value counts as missing when the field is required.
                        if ((field.IsRequired ?? false) && string.IsNullOrWhiteSpace(meta.StringValue))
                        {
                            throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldRequired, field.MetadataFieldName));
                        }
                        // Length is checked only for non-blank strings, so a blank value is never
                        // rejected for length.
                        if (!string.IsNullOrWhiteSpace(meta.StringValue))
                        {
                            // A MaximumLength that is null, zero or negative means no limit.
                            // Example: MaximumLength 5 rejects "abcdef" (6 characters) and accepts
                            // "abcde".
                            if ((field.MaximumLength.GetValueOrDefault() > 0 && field.MaximumLength.HasValue) && meta.StringValue.Length > field.MaximumLength)
                            {
                                throw new EvroNoException(string.Format(ErrorMessages.MetadataFieldTooLong, field.MetadataFieldName, field.MaximumLength));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Update the permissions on a document.
        /// </summary>
        /// <param name="documentId">Document to update.</param>
        /// <param name="permissions">New permissions.</param>
        private void UpdateDocumentPermissions(Guid documentId, IEnumerable<DocumentPermission> permissions)
        {
            // As with metadata, null leaves permissions untouched while an empty list removes them
            // all; no validation runs before the delete-and-add.
            if (permissions == null)
            {
                return;
            }

            // Remove any existing permissions and save anything new
            var documentPermissions = _dataStore.DocumentPermissions.GetAll().Where(m => m.DocumentId == documentId).ToArray();
            // Rows are copied out with ToArray before deleting; as with metadata, SaveChanges is
            // not called here.
            for (var ix = documentPermissions.Length - 1; ix >= 0; ix--)
            {
                _dataStore.DocumentPermissions.Delete(documentPermissions[ix]);
            }
            foreach (var documentPermission in permissions)
            {
                _dataStore.DocumentPermissions.Add(documentPermission);
            }
        }

        #endregion Workflow Helpers

        #region Server

        /// <summary>
        /// Gets the version number of the server.
        /// </summary>
        /// <returns></returns>
        public Result<Version> GetVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;

            var license = this.License;

            // Each license flag that is set adds its feature constant, in this fixed order, so the
            // Features array lists only licensed features.
            var features =
                new List<string>();
            if (license.AllowEmailFiling)
            {
                features.Add(Constants.FeatureAllowEmailFiling);
            }
            if (license.AllowFileEncryption)
            {
                features.Add(Constants.FeatureAllowFileEncryption);
            }
            if (license.AllowFullSqlServer)
            {
                features.Add(Constants.FeatureAllowFullSqlServer);
            }
            if (license.AllowMoreThan10Tags)
            {
                features.Add(Constants.FeatureAllowMoreThan10Tags);
            }
            if (license.AllowMultipleCabinets)
            {
                features.Add(Constants.FeatureAllowMultipleCabinets);
            }
            if (license.AllowSearchByContents)
            {
                features.Add(Constants.FeatureAllowSearchByContents);
            }
            if (license.AllowShredOnDelete)
            {
                features.Add(Constants.FeatureAllowShredOnDelete);
            }

            // The product name joins the short company name and the product name with a space; the
            // remaining fields are copied from the license.
            return new Result<Version>(new Version
                {
                    ProductName = string.Format("{0} {1}", Constants.ShortCompanyName, Constants.ProductName),
                    Edition = license.Edition,
                    VersionNumber = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision),
                    LicensedOrganization = license.Organization,
                    LicensedUser = license.User,
                    MaximumConcurrentSessions = license.MaximumConcurrentSessions,
                    MaximumDocuments = license.MaximumDocuments,
                    SerialNumber = license.SerialNumber,
                    Features = features.ToArray()
                });
        }

        /// <summary>
        /// Get the id's for cabinets in the process of having their index's rebuilt. 
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Guid> GetCabinetsHavingIndexRebuilt()
        {
            Guid[] ids;
            // The query is materialized with ToArray inside the lock, so the worker list is not
            // enumerated after the lock is released.
            lock (_serverMemoryStorage.TaskWorkerLock)
            {
                // A RebuildIndex worker with no ObjectId is reported as Guid.Empty. Two workers
                // for the same cabinet give its id twice, since no distinct is applied.
                ids = (from tw in _serverMemoryStorage.TaskWorkers
                       where tw.Task.TaskTypeEnum == TaskTypes.RebuildIndex
                       select tw.Task.ObjectId ?? Guid.Empty).ToArray();
            }

            // Callers receive the array copy, which does not follow later changes to the worker
            // list.
            return ids;
        }

        #endregion Server

        #region Documents
        /// <summary>
        /// Gets a document and it's metadata.
        /// </summary>
        /// <param name="sessionId">Session to validate user against.</param>
        /// <param name="documentId">Id of the document to retrieve.</param>
        /// <returns></returns>
        public Result<Document> GetDocument(Guid sessionId, Guid documentId)
        {
            // Make sure the session is valid
            var session = ValidateSession(sessionId);
            // Checks run in a fixed order (dead session, then missing document, then lack of Read
            // permission), each with its own error message.
            if (session == null)
            {
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            }

            // See if we have permission to this document.
            var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));
            if (document == null)
            {
                throw new EvroNoException(ErrorMessages.DocumentNotFound);
            }
            var isAuthorized = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Read);

            if (!isAuthorized)
            {
                throw new EvroNoException(ErrorMessages.NotAuthorized);
            }

            return new Result<Document>(document);
        }

        /// <summary>
        /// Get a document and also its permissions and metadata.
        /// </summary>
        /// <param name="sessionId">Session to validate user against.</param>
        /// <param name="documentId">Id of the document to retrieve.</param>
        /// <returns></returns>
        public Result<DocumentInformation> GetDocumentInformation(Guid sessionId, Guid documentId)
        {
            // Make sure the session is valid
            var session = ValidateSession(sessionId);
            if (session == null)
            {
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            }

            // Unlike GetDocument, a missing document is not an error here; a template for a new
            // document is returned instead.
            var documentInformation = new DocumentInformation();

            var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));
            if (document == null)
            {
                // No permission check runs for the new-document template.
                documentInformation.Document = new Document { IsNew = true };
                documentInformation.Metadata = new List<DocumentMetadata>();
                // The default entry gives the Users group Read and Write without setting Delete.
                // Each other group of the calling user is then added with Read, Write and Delete.
                // Example: a user in Users and one other group gets two entries, and only the
                // second has Delete.
                documentInformation.Permissions = new List<DocumentPermission>
                    {
                        new DocumentPermission
                            {
                                DocumentId = documentId,
                                GroupId = Group.UsersGroup.GroupId,
                                Read = true,
                                Write = true,
                            }
                    };
                foreach (var group in session.User.Groups)
                {
                    // The Users group is skipped here because its entry was already added above,
                    // which keeps it from appearing twice.
                    if (@group.GroupId != Group.UsersGroup.GroupId)
                    {
                        documentInformation.Permissions.Add(
                            new DocumentPermission
                                {
                                    DocumentId = documentId,
                                    GroupId = @group.GroupId,
                                    Read = true,
                                    Write = true,
                                    Delete = true
                                });
                    }
                }
            }
            else
            {
                // See if we have permission to this document.
                var isAuthorized = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Read);
                // An existing document requires Read permission, checked the same way as in
                // GetDocument.
                if (!isAuthorized)
                {
                    throw new EvroNoException(ErrorMessages.NotAuthorized);
                }

                documentInformation.Document = document;
                // Metadata and Permissions are taken straight from the loaded document's
                // collections.
                documentInformation.Metadata = document.Metadata;
                documentInformation.Permissions = document.Permissions;
            }

            return new Result<DocumentInformation>(documentInformation);
        }
        #endregion Documents
    }
}
