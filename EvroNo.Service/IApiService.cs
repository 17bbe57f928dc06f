/*
 * Declares the WCF service contract that clients call for sessions, users, groups, server
 * configuration, cabinets, metadata fields, documents, search, version and background tasks.
 * AutomaticLogIn, LogIn and GetVersion are the only operations that take no session id; every
 * other operation takes a Guid session id as its first argument. Every operation returns a
 * ResultDto, and some wrap a typed payload in it. Uploads, downloads, searches and tasks are split
 * across several calls that the client must make in order.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using EvroNo.Service.Dto;

namespace EvroNo.Service
{
    /// <summary>
    /// The Namespace value qualifies the contract's XML names in messages and metadata, so changing
    /// it makes the contract incompatible with clients built against the current value.
    /// </summary>
    [ServiceContract(Namespace = "http://Vallerio.EvroNo.ServiceModel")]
	public interface IApiService
	{
        /// <summary>
        /// Unlike LogIn, this takes an account name and full name with no password hash, and it
        /// returns the same session result type.
        /// </summary>
        [OperationContract]
        ResultDto<SessionDto> AutomaticLogIn(string userAccount, string fullName);

        /// <summary>
        /// The client sends a password hash rather than the password, and ChangePassword follows
        /// the same convention.
        /// </summary>
        [OperationContract]
		ResultDto<SessionDto> LogIn(string loginId, string loginPasswordHash);

        [OperationContract]
		ResultDto LogOut(Guid sessionId);

        /// <summary>
        /// Poll takes only the session id, so anything it reports is scoped to that caller's
        /// session.
        /// </summary>
        [OperationContract]
		ResultDto<PollResultDto> Poll(Guid sessionId);

        [OperationContract]
		ResultDto<IList<SessionDto>> GetAllSessions(Guid sessionId);

        /// <summary>
        /// The first id is the caller's own session and the second is the one to end, whereas
        /// DeleteSession takes a single id.
        /// </summary>
        [OperationContract]
		ResultDto EndSession(Guid sessionId, Guid sessionToEndId);

        // User Management
        [OperationContract]
        ResultDto<IList<UserDto>> GetAllUsers(Guid sessionId);

        [OperationContract]
        ResultDto<UserDto> GetUser(Guid sessionId,Guid userId);

        [OperationContract]
        ResultDto SaveUser(Guid sessionId, UserDto user);

        [OperationContract]
        ResultDto DeleteUser(Guid sessionId, Guid userId);

        [OperationContract]
        ResultDto DeleteSession(Guid sessionId);


        // Group Management
        [OperationContract]
        ResultDto<IList<GroupDto>> GetAllGroups(Guid sessionId);

        [OperationContract]
        ResultDto<GroupDto> GetGroup(Guid sessionId, Guid groupId);

        [OperationContract]
        ResultDto SaveGroup(Guid sessionId, GroupDto group);

        [OperationContract]
        ResultDto DeleteGroup(Guid sessionId, Guid groupId);

        
        // User Groups
        [OperationContract]
        ResultDto<IList<GroupDto>> GetUserGroups(Guid sessionId, Guid userId);

        /// <summary>
        /// The whole group list is passed in one call rather than one group at a time.
        /// </summary>
        [OperationContract]
        ResultDto SetUserGroups(Guid sessionId, Guid userId, IList<GroupDto> groups);

        [OperationContract]
        ResultDto ChangePassword(Guid sessionId, Guid userId, string oldPasswordHash, string newPasswordHash);

        // Server Configuration
        [OperationContract]
        ResultDto<ServerConfigurationDto> GetServerConfiguration(Guid sessionId);

        [OperationContract]
        ResultDto SetServerConfiguration(Guid sessionId, ServerConfigurationDto config);


        // Cabinet Management
        [OperationContract]
        ResultDto<IList<CabinetDto>> GetAllCabinets(Guid sessionId);

        [OperationContract]
        ResultDto SaveCabinet(Guid sessionId, CabinetDto cabinet);

        [OperationContract]
        ResultDto<CabinetDto> GetCabinet(Guid sessionId, Guid cabinetId);

        [OperationContract]
        ResultDto DeleteCabinet(Guid sessionId, Guid cabinetId);


        [OperationContract]
        ResultDto<CabinetStatisticDto> GetCabinetStatistics(Guid sessionId, Guid cabinetId);

        /// <summary>
        /// Taking a snapshot returns no data, and the recorded snapshots are read back later by
        /// date range through GetCabinetStatisticalSnapshots.
        /// </summary>
        [OperationContract]
        ResultDto TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId);

        [OperationContract]
        ResultDto<IList<CabinetStatisticDto>> GetCabinetStatisticalSnapshots(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate);


        // Metadata Field Management
        [OperationContract]
        ResultDto<IList<MetadataFieldDto>> GetAllMetadataFields(Guid sessionId);

        [OperationContract]
        ResultDto<MetadataFieldDto> GetMetadataField(Guid sessionId, Guid metadataFieldId);

        [OperationContract]
        ResultDto SaveMetadataField(Guid sessionId, MetadataFieldDto metadataField);

        [OperationContract]
        ResultDto DeleteMetadataField(Guid sessionId, Guid metadataFieldId);


        /// <summary>
        /// Unique values come back as DocumentMetadataDto items, not as MetadataFieldChoiceDto, so
        /// they are distinct from the configured choices that GetMetadataFieldChoices returns.
        /// </summary>
        [OperationContract]
        ResultDto<IList<DocumentMetadataDto>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId);

        [OperationContract]
        ResultDto<IList<MetadataFieldChoiceDto>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId);

        [OperationContract]
        ResultDto SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, IList<MetadataFieldChoiceDto> choices);

                
        // Document Management
        [OperationContract]
        ResultDto<DocumentDto> GetDocument(Guid sessionId, Guid documentId);

        [OperationContract]
        ResultDto<DocumentInformationDto> GetDocumentInformation(Guid sessionId, Guid documentId);


        [OperationContract]
        ResultDto<IList<DocumentPermissionDto>> GetDocumentPermissions(Guid sessionId, Guid documentId);

        [OperationContract]
        ResultDto SaveDocument(Guid sessionId, DocumentInformationDto document);

        [OperationContract]
        ResultDto SetDocumentPermissions(Guid sessionId, Guid documentId, IList<DocumentPermissionDto> permissions);


        [OperationContract]
        ResultDto<IList<DocumentMetadataDto>> GetDocumentMetadata(Guid sessionId, Guid documentId);

        [OperationContract]
        ResultDto SetDocumentMetadata(Guid sessionId, Guid documentId, IList<DocumentMetadataDto> metadata);


        [OperationContract]
        ResultDto DeleteDocument(Guid sessionId, Guid documentId);


        // User Permissions
        [OperationContract]
        ResultDto<PermissionDto> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds);


        // Document upload
        [OperationContract]
        ResultDto DocumentUploadBegin(Guid sessionId, DocumentInformationDto documentInformation);

        /// <summary>
        /// Chunks carry only the session id and bytes, so they attach to whatever
        /// DocumentUploadBegin started for that session. The client therefore calls Begin once,
        /// then this any number of times, and then DocumentUploadEnd.
        /// </summary>
        [OperationContract]
        ResultDto DocumentUploadData(Guid sessionId, byte[] data);

        [OperationContract]
        ResultDto DocumentUploadEnd(Guid sessionId);


        // Document download
        [OperationContract]
        ResultDto DocumentDownloadBegin(Guid sessionId, Guid documentDtoId);

        /// <summary>
        /// The document is chosen earlier by DocumentDownloadBegin, and this reads a byte range of
        /// it. For example, offset 4096 with length 4096 asks for the second 4 KB block.
        /// DocumentDownloadEnd closes the sequence.
        /// </summary>
        [OperationContract]
        ResultDto<byte []> DocumentDownloadData(Guid sessionId, int offset, int length);

        [OperationContract]
        ResultDto DocumentDownloadEnd(Guid sessionId);

        // Document Touch
        [OperationContract]
        ResultDto TouchDocument(Guid sessionId, Guid documentDtoId );

		// Search
        [OperationContract]
        ResultDto<SearchResultDto> SearchDocuments(Guid sessionId, string searchString);

        /// <summary>
        /// GetSearchResults takes no query, so it returns results tied to the session's earlier
        /// SearchDocuments call.
        /// </summary>
        [OperationContract]
        ResultDto<SearchResultDto> GetSearchResults(Guid sessionId);

        // Version
        [OperationContract]
        ResultDto<VersionDto> GetVersion();


        // Tasks
        [OperationContract]
        ResultDto<TaskDto> TaskStart(Guid sessionId, TaskDto task);

        /// <summary>
        /// Tasks are looked up by the task id, not by the session alone, so the client keeps the id
        /// from the TaskDto that TaskStart returned and passes it here or to TaskCancel.
        /// </summary>
        [OperationContract]
        ResultDto<TaskDto> TaskStatus(Guid sessionId, Guid taskId);

        [OperationContract]
        ResultDto TaskCancel(Guid sessionId, Guid taskId);
	}
}
