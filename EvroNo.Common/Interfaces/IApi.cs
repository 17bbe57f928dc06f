/*
 * Defines the request surface a client uses against the server: sessions, users and groups, server
 * configuration, cabinets and their statistics, metadata fields, documents with their permissions
 * and metadata, chunked transfer, search and background tasks. Every call except AutomaticLogIn,
 * LogIn and GetVersion takes a session id as its first argument, and the two log-in calls return a
 * Session. Each method returns Result or Result<T> rather than a bare value.
 */
using System;
using System.Collections.Generic;
using EvroNo.Common.Model;

namespace EvroNo.Common.Interfaces {
    public interface IApi {
        Result<Session> AutomaticLogIn(string userAccount, string fullName);
        /// <summary>
        /// Unlike AutomaticLogIn, this takes a login id with a password hash and the id of an
        /// earlier session.
        /// </summary>
        Result<Session> LogIn(string loginId, string passwordHash, Guid lastSessionId);
        Result LogOut(Guid sessionId);
        Result<PollResult> Poll(Guid sessionId);

        Result<List<Session>> GetAllSessions(Guid sessionId);
        /// <summary>
        /// Takes two ids: the caller's own session, and the session to be ended.
        /// </summary>
        Result EndSession(Guid sessionId, Guid sessionToEndId);

        Result<List<User>> GetAllUsers(Guid sessionId);
        Result<User> GetUser(Guid sessionId, Guid userId);
        Result SaveUser(Guid sessionId, User user);
        Result DeleteUser(Guid sessionId, Guid userId);

        Result<List<Group>> GetAllGroups(Guid sessionId);
        Result<Group> GetGroup(Guid sessionId, Guid groupId);
        Result SaveGroup(Guid sessionId, Group group);
        Result DeleteGroup(Guid sessionId, Guid groupId);

        Result<List<Group>> GetUserGroups(Guid sessionId, Guid userId);
        Result SetUserGroups(Guid sessionId, Guid userId, List<Group> groups);
        Result ChangePassword(Guid sessionId, Guid userId, string oldPasswordHash, string newPasswordHash);

        Result<ServerConfiguration> GetServerConfiguration(Guid sessionId);
        Result SetServerConfiguration(Guid sessionId, ServerConfiguration config);

        Result<List<Cabinet>> GetAllCabinets(Guid sessionId);
        Result SaveCabinet(Guid sessionId, Cabinet cabinet);
        Result<Cabinet> GetCabinet(Guid sessionId, Guid cabinetId);
        Result DeleteCabinet(Guid sessionId, Guid cabinetId);

        Result<CabinetStatistic> GetCabinetStatistics(Guid sessionId, Guid cabinetId);
        Result TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId);
        Result<List<CabinetStatistic>> GetCabinetStatisticalSnapshots(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate);

        Result<List<MetadataField>> GetAllMetadataFields(Guid sessionId);
        Result<MetadataField> GetMetadataField(Guid sessionId, Guid metadataFieldId);
        Result SaveMetadataField(Guid sessionId, MetadataField metadataField);
        Result DeleteMetadataField(Guid sessionId, Guid metadataFieldId);
        /// <summary>
        /// Returns DocumentMetadata entries, not the MetadataFieldChoice list that
        /// GetMetadataFieldChoices returns.
        /// </summary>
        Result<List<DocumentMetadata>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId);
        Result<List<MetadataFieldChoice>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId);
        Result SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, List<MetadataFieldChoice> choices);

        Result<Document> GetDocument(Guid sessionId, Guid documentId);
        Result<DocumentInformation> GetDocumentInformation(Guid sessionId, Guid documentId);
        Result SaveDocument(Guid sessionId, DocumentInformation document);

        Result<List<DocumentPermission>> GetDocumentPermissions(Guid sessionId, Guid documentId);
        Result SetDocumentPermissions(Guid sessionId, Guid documentId, List<DocumentPermission> permissions);

        Result<List<DocumentMetadata>> GetDocumentMetadata(Guid sessionId, Guid documentId);
        Result SetDocumentMetadata(Guid sessionId, Guid documentId, List<DocumentMetadata> metadata);

        Result DeleteDocument(Guid sessionId, Guid documentId);

        /// <summary>
        /// A single Permission comes back for the whole documentIds array, not one per document.
        /// </summary>
        Result<Permission> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds);

        /// <summary>
        /// DocumentUploadData and DocumentUploadEnd carry no document id, so only the session links
        /// them to the upload opened here, and they depend on this call coming first.
        /// </summary>
        Result DocumentUploadBegin(Guid sessionId, DocumentInformation documentInformation);
        Result DocumentUploadData(Guid sessionId, byte[] data);
        Result DocumentUploadEnd(Guid sessionId);

        /// <summary>
        /// As with the upload, the data and end calls carry only the session, so they depend on the
        /// document chosen here; data is then read by offset and length.
        /// </summary>
        Result DocumentDownloadBegin(Guid sessionId, Guid documentId);
        Result TouchDocument(Guid sessionId, Guid documentId);
        Result<byte[]> DocumentDownloadData(Guid sessionId, int offset, int length);
        Result DocumentDownloadEnd(Guid sessionId);

        Result<SearchResult> SearchDocuments(Guid sessionId, string searchString);
        /// <summary>
        /// Takes no search string, so it can only return results tied to the session's earlier
        /// SearchDocuments call.
        /// </summary>
        Result<SearchResult> GetSearchResults(Guid sessionId);

        /// <summary>
        /// Qualified with Model because using System also brings System.Version into scope, which
        /// would make a bare Version ambiguous.
        /// </summary>
        Result<Model.Version> GetVersion();

        /// <summary>
        /// TaskStatus and TaskCancel find a task by id, so the caller needs the Task returned here.
        /// </summary>
        Result<Task> TaskStart(Guid sessionId, Task task);
        Result<Task> TaskStatus(Guid sessionId, Guid taskId);
        Result TaskCancel(Guid sessionId, Guid taskId);
    }
}
