using System;
using System.Collections.Generic;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
    /// <summary>
    /// EvroNo Server API
    /// </summary>
    public class EvroNoApi : IApi
    {
        /// <summary>
        /// The data store is kept here only to open and close a context around each call. All real
        /// work goes through the core API.
        /// </summary>
        private readonly IDataStore _dataStore;
        private readonly IServerMemoryStorage _serverMemoryStorage;
        private readonly CoreApi _coreApi;
        /// <summary>
        /// Constructor
        /// </summary>
        public EvroNoApi(IDataStore dataStore, IFileManager fileManager, IIndexManager indexManager, ILogger logger, IServerMemoryStorage serverMemoryStorage)
        {
            // This must be assigned before any API call, because every wrapper call uses it to
            // create and destroy the context.
            _dataStore = dataStore;
            // The same data store instance is handed to the core API. Work done by the core during
            // a call therefore uses the context that the wrapper opened around it.
            _coreApi = new CoreApi(dataStore, fileManager, indexManager, logger, serverMemoryStorage);
        }

        public Result<Session> AutomaticLogIn(string userAccount, string fullName)
        {
            // This is wrapped under the name "LogIn", so an unexpected error here is reported with
            // that name.
            return MakeApiCall("LogIn", () => _coreApi.AutomaticLogIn(userAccount, fullName));
        }
        /// <summary>
        /// LogIn
        /// </summary>
        /// <param name="loginId">login id</param>
        /// <param name="passwordHash">password hash</param>
        /// <param name="lastSessionId">Last Session Id</param>
        /// <returns>New Session</returns>
        public Result<Session> LogIn(string loginId, string passwordHash, Guid lastSessionId)
        {
            // The returned Session carries the id that every other call expects as its sessionId.
            return MakeApiCall("LogIn", () => _coreApi.LogIn(loginId, passwordHash, lastSessionId));
        }
        /// <summary>
        /// Log out
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>Void result</returns>
        public Result LogOut(Guid sessionId)
        {
            // As with every call, the session id is checked by the core layer, not here.
            return MakeApiCall("LogOut", () => _coreApi.LogOut(sessionId));
        }
        /// <summary>
        /// Poll for server events
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>Server events</returns>
        public Result<PollResult> Poll(Guid sessionId)
        {
            // This is intended to be called repeatedly by clients. Each poll opens and closes its
            // own data context.
            return MakeApiCall("Poll", () => _coreApi.Poll( sessionId));
        }
        /// <summary>
        /// Get All Sessions
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>List of sessions</returns>
        public Result<List<Session>> GetAllSessions(Guid sessionId)
        {
            return MakeApiCall("GetAllSessions", () => _coreApi.GetAllSessions(sessionId));
        }
        /// <summary>
        /// End Session
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="sessionToEndId">Session to end</param>
        /// <returns></returns>
        public Result EndSession(Guid sessionId, Guid sessionToEndId)
        {
            // Two ids are passed: the caller's own session, used to authorise the call, and the
            // session to be ended.
            return MakeApiCall("EndSession", () => _coreApi.EndSession(sessionId, sessionToEndId));
        }
        /// <summary>
        /// Get All Users
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>All users</returns>
        public Result<List<User>> GetAllUsers(Guid sessionId)
        {
            return MakeApiCall("GetAllUsers", () => _coreApi.GetAllUsers(sessionId));
        }
        /// <summary>
        /// Get User
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>User</returns>
        public Result<User> GetUser(Guid sessionId, Guid userId)
        {
            return MakeApiCall("GetUser", () => _coreApi.GetUser(sessionId, userId));
        }
        /// <summary>
        /// Save User
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="user">User</param>
        /// <returns>Void</returns>
        public Result SaveUser(Guid sessionId, User user)
        {
            return MakeApiCall("SaveUser", () => _coreApi.SaveUser(sessionId, user));
        }
        /// <summary>
        /// Delete User
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>Void</returns>
        public Result DeleteUser(Guid sessionId, Guid userId)
        {
            return MakeApiCall("DeleteUser", () => _coreApi.DeleteUser(sessionId, userId));
        }
        /// <summary>
        /// Delete Session
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>Void</returns>
        public Result DeleteSession(Guid sessionId)
        {
            return MakeApiCall("DeleteSession", () => _coreApi.DeleteSession(sessionId));
        }
        /// <summary>
        /// Get All Groups
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>List of All Groups</returns>
        public Result<List<Group>> GetAllGroups(Guid sessionId)
        {
            return MakeApiCall("GetAllGroups", () => _coreApi.GetAllGroups(sessionId));
        }
        /// <summary>
        /// Get Group
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="groupId">Group Id</param>
        /// <returns>Group</returns>
        public Result<Group> GetGroup(Guid sessionId, Guid groupId)
        {
            return MakeApiCall("GetGroup", () => _coreApi.GetGroup(sessionId, groupId));
        }
        /// <summary>
        /// Save Group
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="group">Group</param>
        /// <returns>Void</returns>
        public Result SaveGroup(Guid sessionId, Group group)
        {
            return MakeApiCall("SaveGroup", () => _coreApi.SaveGroup(sessionId, group));
        }
        /// <summary>
        /// Delete Group
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="groupId">Group Id</param>
        /// <returns>Void</returns>
        public Result DeleteGroup(Guid sessionId, Guid groupId)
        {
            return MakeApiCall("DeleteGroup", () => _coreApi.DeleteGroup(sessionId, groupId));
        }
        /// <summary>
        /// Get User Groups
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>List of Groups</returns>
        public Result<List<Group>> GetUserGroups(Guid sessionId, Guid userId)
        {
            return MakeApiCall("GetUserGroups", () => _coreApi.GetUserGroups(sessionId, userId));
        }
        /// <summary>
        /// Set User Groups
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="groups">Groups</param>
        /// <returns></returns>
        public Result SetUserGroups(Guid sessionId, Guid userId, List<Group> groups)
        {
            // The whole group list is passed in one call.
            return MakeApiCall("SetUserGroups", () => _coreApi.SetUserGroups(sessionId, userId, groups));
        }
        /// <summary>
        /// Change Password
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="oldPasswordHash">Old password hash</param>
        /// <param name="newPasswordHash">New password hash</param>
        /// <returns></returns>
        public Result ChangePassword(Guid sessionId, Guid userId, string oldPasswordHash, string newPasswordHash)
        {
            // Both password values are passed through as given. No hashing or comparison happens
            // in this layer.
            return MakeApiCall("ChangePassword", () => _coreApi.ChangePassword(sessionId, userId, oldPasswordHash, newPasswordHash));
        }
        /// <summary>
        /// Get ServerConfiguration
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>Server Configuration</returns>
        public Result<ServerConfiguration> GetServerConfiguration(Guid sessionId)
        {
            return MakeApiCall("GetServerConfiguration", () => _coreApi.GetServerConfiguration(sessionId));
        }
        /// <summary>
        /// Set ServerConfiguration
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="config">Server Configuration</param>
        /// <returns>Void</returns>
        public Result SetServerConfiguration(Guid sessionId, ServerConfiguration config)
        {
            // The configuration object is forwarded unchanged. Any checks on it happen in the core
            // layer.
            return MakeApiCall("SetServerConfiguration", () => _coreApi.SetServerConfiguration(sessionId, config));
        }
        /// <summary>
        /// GetAllCabinets
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>All cabinets</returns>
        public Result<List<Cabinet>> GetAllCabinets(Guid sessionId)
        {
            return MakeApiCall("GetAllCabinets", () => _coreApi.GetAllCabinets(sessionId));
        }
        /// <summary>
        /// Save Cabinet
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="cabinet">Cabinet</param>
        /// <returns></returns>
        public Result SaveCabinet(Guid sessionId, Cabinet cabinet)
        {
            return MakeApiCall("SaveCabinet", () => _coreApi.SaveCabinet(sessionId, cabinet));
        }
        /// <summary>
        ///  Get Cabinet
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <returns></returns>
        public Result<Cabinet> GetCabinet(Guid sessionId, Guid cabinetId)
        {
            return MakeApiCall("GetCabinet", () => _coreApi.GetCabinet(sessionId, cabinetId));
        }
        /// <summary>
        /// Delete Cabinet
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <returns></returns>
        public Result DeleteCabinet(Guid sessionId, Guid cabinetId)
        {
            return MakeApiCall("DeleteCabinet", () => _coreApi.DeleteCabinet(sessionId, cabinetId));
        }
        /// <summary>
        /// Get Cabinet Statistics
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <returns></returns>
        public Result<CabinetStatistic> GetCabinetStatistics(Guid sessionId, Guid cabinetId)
        {
            return MakeApiCall("GetCabinetStatistics", () => _coreApi.GetCabinetStatistics(sessionId, cabinetId));
        }
        /// <summary>
        /// Takes a cabinet statistical snapshot
        /// </summary>
        /// <param name="sessionId">Session which is initiating snapshot</param>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <returns></returns>
        public Result TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId)
        {
            // This is wrapped like any other call, so a snapshot failure comes back as an error
            // Result rather than stopping the server.
            return MakeApiCall("TakeCabinetStatisticalSnapshot", () => _coreApi.TakeCabinetStatisticalSnapshot(sessionId, cabinetId));
        }
        /// <summary>
        /// Get Cabinet Statistical Snapshots
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="cabinetId">Cabinet Id</param>
        /// <param name="startDate">Start Date</param>
        /// <param name="endDate">End Date</param>
        /// <returns></returns>
        public Result<List<CabinetStatistic>> GetCabinetStatisticalSnapshots(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate)
        {
            // The date range is passed through unchanged. How the bounds are treated is decided by
            // the core layer.
            return MakeApiCall("GetCabinetStatisticalSnapshots", () => _coreApi.GetCabinetStatisticalSnapshots(sessionId, cabinetId, startDate, endDate));
        }
        /// <summary>
        /// Gets all metadata fields
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns>All metadata fields</returns>
        public Result<List<MetadataField>> GetAllMetadataFields(Guid sessionId)
        {
            return MakeApiCall("GetAllMetadataFields", () => _coreApi.GetAllMetadataFields(sessionId));
        }
        /// <summary>
        /// Gets a metadata field
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataFieldId">Metadata Field Id</param>
        /// <returns></returns>
        public Result<MetadataField> GetMetadataField(Guid sessionId, Guid metadataFieldId)
        {
            return MakeApiCall("GetMetadataField", () => _coreApi.GetMetadataField(sessionId, metadataFieldId));
        }
        /// <summary>
        /// Saves Metadata fields
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataField">Metadata Field</param>
        /// <returns></returns>
        public Result SaveMetadataField(Guid sessionId, MetadataField metadataField)
        {
            return MakeApiCall("SaveMetadataField", () => _coreApi.SaveMetadataField(sessionId, metadataField));
        }
        /// <summary>
        /// Deletes Metadata field
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataFieldId">Metadata Field Id</param>
        /// <returns></returns>
        public Result DeleteMetadataField(Guid sessionId, Guid metadataFieldId)
        {
            return MakeApiCall("DeleteMetadataField", () => _coreApi.DeleteMetadataField(sessionId, metadataFieldId));
        }
        /// <summary>
        /// Get ALL Unique values for a metadata field stored in documents
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataFieldId">Metadata Field Id</param>
        /// <returns></returns>
        public Result<List<DocumentMetadata>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId)
        {
            return MakeApiCall("GetMetadataFieldUniqueValues", () => _coreApi.GetMetadataFieldUniqueValues(sessionId, metadataFieldId));
        }
        /// <summary>
        /// Gets a list of MetadataField choices
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataFieldId">Metadata Field Id</param>
        /// <returns></returns>
        public Result<List<MetadataFieldChoice>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId)
        {
            return MakeApiCall("GetMetadataFieldChoices", () => _coreApi.GetMetadataFieldChoices(sessionId, metadataFieldId));
        }
        /// <summary>
        /// Sets metadata field choices
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="metadataFieldId">Metadata Field Id</param>
        /// <param name="choices">Choices</param>
        /// <returns></returns>
        public Result SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, List<MetadataFieldChoice> choices)
        {
            // The full choices list is passed in one call.
            return MakeApiCall("SetMetadataFieldChoices", () => _coreApi.SetMetadataFieldChoices(sessionId, metadataFieldId, choices));
        }
        /// <summary>
        /// Get Document
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <returns></returns>
        public Result<Document> GetDocument(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("GetDocument", () => _coreApi.GetDocument(sessionId, documentId));
        }
        /// <summary>
        /// Get Document Information
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <returns></returns>
        public Result<DocumentInformation> GetDocumentInformation(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("GetDocumentInformation", () => _coreApi.GetDocumentInformation(sessionId, documentId));
        }
        /// <summary>
        /// Save document info ( NOTE: The file must be uploaded with fileupload functions below
        ///   check for File.IsComplete if you need to)
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="document">Document</param>
        /// <returns></returns>
        public Result SaveDocument(Guid sessionId, DocumentInformation document)
        {
            // This call is wrapped like every other one. As its summary notes, the file content
            // itself is sent through the upload calls, not here.
            return MakeApiCall("SaveDocument", () => _coreApi.SaveDocument(sessionId, document));
        }
        /// <summary>
        /// Get DocumentPermissions
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <returns></returns>
        public Result<List<DocumentPermission>> GetDocumentPermissions(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("GetDocumentPermissions", () => _coreApi.GetDocumentPermissions(sessionId, documentId));
        }
        /// <summary>
        /// Set DocumentPermissions
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <param name="permissions">Permissions</param>
        /// <returns></returns>
        public Result SetDocumentPermissions(Guid sessionId, Guid documentId, List<DocumentPermission> permissions)
        {
            // The whole permission list is passed in one call.
            return MakeApiCall("SetDocumentPermissions", () => _coreApi.SetDocumentPermissions(sessionId, documentId, permissions));
        }
        /// <summary>
        /// Get DocumentMetadata
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <returns></returns>
        public Result<List<DocumentMetadata>> GetDocumentMetadata(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("GetDocumentMetadata", () => _coreApi.GetDocumentMetadata(sessionId, documentId));
        }
        /// <summary>
        /// Set DocumentMetadata
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <param name="metadata">Metadata</param>
        /// <returns></returns>
        public Result SetDocumentMetadata(Guid sessionId, Guid documentId, List<DocumentMetadata> metadata)
        {
            // The whole metadata list is passed in one call.
            return MakeApiCall("SetDocumentMetadata", () => _coreApi.SetDocumentMetadata(sessionId, documentId, metadata));
        }
        /// <summary>
        /// Delete Document
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document Id</param>
        /// <returns></returns>
        public Result DeleteDocument(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("DeleteDocument", () => _coreApi.DeleteDocument(sessionId, documentId));
        }
        /// <summary>
        /// Get Permissions for a user for a document list
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="documentIds">Document Ids</param>
        /// <returns></returns>
        public Result<Permission> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds)
        {
            // One Permission result is returned for the whole array of document ids.
            return MakeApiCall("GetUserPermissionsForDocuments", () => _coreApi.GetUserPermissionsForDocuments(sessionId, userId, documentIds));
        }
        /// <summary>
        /// DocumentUploadBegin must be called before any document upload calls
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentInformation">documentInformation</param>
        /// <returns></returns>
        public Result DocumentUploadBegin(Guid sessionId, DocumentInformation documentInformation)
        {
            // This starts the upload sequence: begin, then data blocks, then end. The upload is
            // tied to the session id, since the data and end calls take no other identifier.
            return MakeApiCall("DocumentUploadBegin", () => _coreApi.DocumentUploadBegin(sessionId, documentInformation));
        }
        /// <summary>
        /// Uploads a block of data, simply continue to call until finished
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="data">Data</param>
        /// <returns></returns>
        public Result DocumentUploadData(Guid sessionId, byte[] data)
        {
            // Each block runs in its own data context, so nothing from the context is kept between
            // blocks. Only the session id links them.
            return MakeApiCall("DocumentUploadData", () => _coreApi.DocumentUploadData(sessionId, data));
        }
        /// <summary>
        /// Cancels or changes the status of the document upload to complete
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns></returns>
        public Result DocumentUploadEnd(Guid sessionId)
        {
            // Per its summary, this either cancels the upload or marks it complete. Either way it
            // closes the sequence started by DocumentUploadBegin.
            return MakeApiCall("DocumentUploadEnd", () => _coreApi.DocumentUploadEnd(sessionId));
        }
        /// <summary>
        /// Must be called before any download data calls can be made
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document to download</param>
        /// <returns></returns>
        public Result DocumentDownloadBegin(Guid sessionId, Guid documentId)
        {
            // Later data and end calls take only the session id, so the document chosen here is
            // the one they read.
            return MakeApiCall("DocumentDownloadBegin", () => _coreApi.DocumentDownloadBegin(sessionId, documentId));
        }
        /// <summary>
        /// Bump the last access time of a document
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="documentId">Document to bump</param>
        /// <returns></returns>
        public Result TouchDocument(Guid sessionId, Guid documentId)
        {
            return MakeApiCall("TouchDocument", () => _coreApi.TouchDocument(sessionId, documentId));
        }
        /// <summary>
        /// Download a block of data
        /// </summary>
        /// <param name="sessionId">SessionId</param>
        /// <param name="offset">File offset to download</param>
        /// <param name="length">Length of block to download</param>
        /// <returns>Array of bytes</returns>
        public Result<byte[]> DocumentDownloadData(Guid sessionId, int offset, int length)
        {
            // The offset and length are ints, so a single offset can address at most
            // Int32.MaxValue bytes. Bounds are checked by the core layer, not here.
            return MakeApiCall("DocumentDownloadData", () => _coreApi.DocumentDownloadData(sessionId, offset, length));
        }
        /// <summary>
        /// Ends the file download
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns></returns>
        public Result DocumentDownloadEnd(Guid sessionId)
        {
            // This closes the download that DocumentDownloadBegin opened for this session.
            return MakeApiCall("DocumentDownloadEnd", () => _coreApi.DocumentDownloadEnd(sessionId));
        }
        /// <summary>
        /// Search Documents
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="searchString"></param>
        /// <returns></returns>
        public Result<SearchResult> SearchDocuments(Guid sessionId, string searchString)
        {
            // Per its summary, GetSearchResults later takes only the session id, so it reads the
            // results of this session's search.
            return MakeApiCall("SearchDocuments", () => _coreApi.SearchDocuments(sessionId, searchString));
        }
        /// <summary>
        /// Get Search Results from a search
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <returns></returns>
        public Result<SearchResult> GetSearchResults(Guid sessionId)
        {
            // No search string is passed. The results belong to the search started earlier with
            // the same session id.
            return MakeApiCall("GetSearchResults", () => _coreApi.GetSearchResults(sessionId));
        }
        /// <summary>
        /// Get service interface version
        /// </summary>
        /// <returns>Version</returns>
        public Result<EvroNo.Common.Model.Version> GetVersion()
        {
            // This takes no session id, so it can be called before logging in. It still opens and
            // closes a data context.
            return MakeApiCall("GetVersion", () => _coreApi.GetVersion());
        }
        /// <summary>
        /// Start a task
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="task">Task</param>
        /// <returns></returns>
        public Result<Task> TaskStart(Guid sessionId, Task task)
        {
            // The returned Task should be used for its id in the status and cancel calls.
            return MakeApiCall("TaskStart", () => _coreApi.TaskStart(sessionId, task));
        }
        /// <summary>
        /// Get task status
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="taskId">Task Id</param>
        /// <returns>Task</returns>
        public Result<Task> TaskStatus(Guid sessionId, Guid taskId)
        {
            return MakeApiCall("TaskStatus", () => _coreApi.TaskStatus(sessionId, taskId));
        }

        /// <summary>
        /// Cancel a task
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="taskId">Task Id</param>
        /// <returns>Result</returns>
        public Result TaskCancel(Guid sessionId, Guid taskId)
        {
            return MakeApiCall("TaskCancel", () => _coreApi.TaskCancel(sessionId, taskId));
        }
        /// <summary>
        /// Licensing &amp; Versioning
        /// </summary>
        public ILicense License { get { return _coreApi.License; } }
        /// <summary>
        /// Startup initialization procedure
        /// </summary>
        public void Startup()
        {
            // This is called directly, not through the wrapper. No data context is created, and an
            // exception here reaches the caller.
            _coreApi.Startup();
        }
        /// <summary>
        /// Shutdown procedure
        /// </summary>
        public void Shutdown()
        {
            // This is also unwrapped, so exceptions thrown during shutdown propagate to the host.
            _coreApi.Shutdown();
        }

        /// <summary>
        /// Every public call goes through this wrapper. Each call gets a fresh data context, and
        /// any exception is turned into an error Result instead of reaching the caller. Because of
        /// this, callers must check the Result rather than catch exceptions.
        /// </summary>
        private Result MakeApiCall(string functionName, ApiCall apiFunction)
        {
            try
            {
                // The context is created inside the try. That way, if creation itself throws, the
                // failure is still reported as an error Result and the finally block still runs.
                _dataStore.CreateContext();
                // The delegate's Result is returned unchanged. Errors that the core layer reports
                // through a Result, rather than by throwing, pass through without being logged or
                // rewritten.
                return apiFunction();
            }
            catch (EvroNoException e)
            {
                // Errors raised on purpose by the core layer carry a message meant for the caller,
                // so it is returned as is, without the function name.
                return new Result(e.Message);
            }
            catch (Exception e)
            {
                // Any other exception gets the function name added so the client can tell which
                // call failed. The message comes from the wrapped exception, where one exists. For
                // example, an exception wrapping a file error reports the file error's text.
                var error = String.Format(ErrorMessages.UnexpectedServerFunctionException, functionName, GetInnermostException(e).Message);
                return new Result(error);
            }
            finally
            {
                // The context is destroyed on every path: after success, after either kind of
                // error, and even if creation failed. Moving this out of the finally block would
                // leave contexts alive after a failed call.
                _dataStore.DestroyContext();
            }
        }
        /// <summary>
        /// This is the generic twin of the wrapper above and follows the same rules. Any change to
        /// error handling or context lifetime must be made in both, or calls with and without a
        /// return value will behave differently.
        /// </summary>
        private Result<TReturnType> MakeApiCall<TReturnType>(string functionName, ApiCall<TReturnType> apiFunction)
        {
            try
            {
                // This is created inside the try for the same reason as in the non-generic
                // wrapper: a failure here still becomes an error Result.
                _dataStore.CreateContext();
                return apiFunction();
            }
            catch (EvroNoException e)
            {
                // On failure the typed Result is built from the message alone, so it carries no
                // value.
                return new Result<TReturnType>(e.Message);
            }
            catch (Exception e)
            {
                // The function name passed in is used only in this message. It has no effect on
                // which core method runs.
                var error = String.Format(ErrorMessages.UnexpectedServerFunctionException, functionName, GetInnermostException(e).Message);
                return new Result<TReturnType>(error);
            }
            finally
            {
                // The context is destroyed after every call, including failed ones, so no context
                // is shared between two API calls.
                _dataStore.DestroyContext();
            }
        }
        /// <summary>
        /// This unwraps at most one level. If the exception has an inner exception, that inner one
        /// is used; otherwise the exception itself is used. An exception nested two deep reports
        /// its middle layer's message, not the deepest one.
        /// </summary>
        private static Exception GetInnermostException(Exception e)
        {
            // When InnerException is null, the outer exception is returned, so the result is never
            // null for a non-null argument.
            return e.InnerException == null ? e : e.InnerException;
        }
        /// <summary>
        /// This is the signature of a call that returns only success or failure. It is used by the
        /// non-generic wrapper.
        /// </summary>
        private delegate Result ApiCall();
        /// <summary>
        /// This is the signature of a call that returns a typed value. The wrapper's TReturnType
        /// must match the core method's result type.
        /// </summary>
        private delegate Result<TReturnType> ApiCall<TReturnType>();
    }
}
