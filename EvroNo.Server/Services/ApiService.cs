/*
 * Exposes the EvroNo core to WCF clients by turning each contract call into a call on one
 * EvroNoApi instance. Every method follows the same path: incoming DTOs become core types through
 * FromDto, the core is called with the caller's arguments, and the returned Result is rebuilt as a
 * ResultDto. Methods without a return value go through ConvertResult. Methods with one copy the
 * flag and message inline and map ReturnValue through Mapper, and list results are mapped only
 * when the core returned a list. The adapter holds no state besides _api, so any order between
 * calls, such as beginning an upload before sending data, is left to the core.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using EvroNo.Common.Model;
using EvroNo.Server.Api;
using EvroNo.Service;
using EvroNo.Service.Dto;

namespace EvroNo.Server.Services
{
	/// <summary>
	/// Thin adapter between the WCF contract and EvroNoApi. It does no checks of its own: each
	/// call goes to the core with the caller's session id, and the core's Result is copied into a
	/// ResultDto with the same flag and message.
	/// </summary>
	public class ApiService : IApiService
	{
		/// <summary>
		/// Core API that every method forwards to. It is set once in the constructor and, being
		/// readonly, never replaced afterwards.
		/// </summary>
		private readonly EvroNoApi _api;

		public ApiService()
		{
			// The API is resolved from Program.Kernel once per ApiService instance, so the kernel
			// must have its bindings in place before WCF builds the first service instance. If
			// Ninject cannot resolve the type, Get throws and the instance is never created.
			_api = Program.Kernel.Get<EvroNoApi>();
		}

		/// <summary>
		/// Copies only WasSuccessful and Message, which is all a non-generic Result carries. Every
		/// method whose contract returns a bare ResultDto uses it. For example, a core Result with
		/// WasSuccessful false and Message "x" becomes a ResultDto with false and "x".
		/// </summary>
		private static ResultDto ConvertResult(Result result)
		{
			var resultDto = new ResultDto();
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.Message = result.Message;
			return resultDto;
		}

		/// <summary>
		/// Like LogIn and GetVersion, this call needs no session id. The returned session is mapped
		/// with ToDto whatever the flag says, so a client must check WasSuccessful before relying
		/// on ReturnValue.
		/// </summary>
		public ResultDto<SessionDto> AutomaticLogIn(string userAccount, string fullName)
		{
			var result = _api.AutomaticLogIn(userAccount, fullName);
			var resultDto = new ResultDto<SessionDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<SessionDto> LogIn(string loginId, string loginPasswordHash)
		{
			// The core's third argument is fixed at Guid.Empty here, so clients of this contract
			// cannot supply it; only the login id and the password hash come from the caller.
			var result = _api.LogIn(loginId, loginPasswordHash, Guid.Empty);
			var resultDto = new ResultDto<SessionDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto LogOut(Guid sessionId)
		{
			// Only the session id is forwarded, and the outcome comes back as a flag and a
			// message.
			var result = _api.LogOut(sessionId);
			return ConvertResult(result);
		}

		public ResultDto<PollResultDto> Poll(Guid sessionId)
		{
			// The poll data is mapped with ToDto whatever the flag says, as in every single-value
			// method here.
			var result = _api.Poll(sessionId);
			var resultDto = new ResultDto<PollResultDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<IList<SessionDto>> GetAllSessions(Guid sessionId)
		{
			var result = _api.GetAllSessions(sessionId);
			var resultDto = new ResultDto<IList<SessionDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// The list is mapped only when the core returned one. Otherwise ReturnValue keeps its
			// default, and a failed call comes back without a list instead of throwing, as Select
			// would on a null source.
			if (result.ReturnValue != null)
			{
				// ToList builds a concrete list before the method returns, so the DTO holds
				// already mapped items rather than a deferred query that would only run during
				// serialization.
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto EndSession(Guid sessionId, Guid sessionToEndId)
		{
			// Two session ids are forwarded unchanged: the caller's, used as in every other call,
			// and the id of the session to end.
			var result = _api.EndSession(sessionId, sessionToEndId);
			return ConvertResult(result);
		}

		public ResultDto<IList<UserDto>> GetAllUsers(Guid sessionId)
		{
			var result = _api.GetAllUsers(sessionId);
			var resultDto = new ResultDto<IList<UserDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// Same null guard and eager mapping as GetAllSessions, here applied to users.
			if (result.ReturnValue != null)
			{
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto<UserDto> GetUser(Guid sessionId, Guid userId)
		{
			var result = _api.GetUser(sessionId, userId);
			var resultDto = new ResultDto<UserDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// Unlike the list methods, there is no null check here. ReturnValue goes straight to
			// ToDto, so how a missing user is represented is decided by that mapper.
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto SaveUser(Guid sessionId, UserDto user)
		{
			// The incoming DTO is converted with FromDto before the core sees it. The reply
			// carries only a flag and a message, so the client gets no saved copy back and must
			// call GetUser to see stored values.
			var result = _api.SaveUser(sessionId, user.FromDto());
			return ConvertResult(result);
		}

		public ResultDto DeleteUser(Guid sessionId, Guid userId)
		{
			var result = _api.DeleteUser(sessionId, userId);
			return ConvertResult(result);
		}

		public ResultDto DeleteSession(Guid sessionId)
		{
			// Takes a single session id, unlike EndSession, which also names a second session to
			// end.
			var result = _api.DeleteSession(sessionId);
			return ConvertResult(result);
		}

		public ResultDto<IList<GroupDto>> GetAllGroups(Guid sessionId)
		{
			var result = _api.GetAllGroups(sessionId);
			var resultDto = new ResultDto<IList<GroupDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			if (result.ReturnValue != null)
			{
				// Same null guard and eager mapping as the other list results.
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto<GroupDto> GetGroup(Guid sessionId, Guid groupId)
		{
			var result = _api.GetGroup(sessionId, groupId);
			var resultDto = new ResultDto<GroupDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto SaveGroup(Guid sessionId, GroupDto group)
		{
			var result = _api.SaveGroup(sessionId, group.FromDto());
			return ConvertResult(result);
		}

		public ResultDto DeleteGroup(Guid sessionId, Guid groupId)
		{
			var result = _api.DeleteGroup(sessionId, groupId);
			return ConvertResult(result);
		}

		public ResultDto<IList<GroupDto>> GetUserGroups(Guid sessionId, Guid userId)
		{
			var result = _api.GetUserGroups(sessionId, userId);
			var resultDto = new ResultDto<IList<GroupDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			if (result.ReturnValue != null)
			{
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto SetUserGroups(Guid sessionId, Guid userId, IList<GroupDto> groups)
		{
			// groups must be non-null, because Select throws on a null source before the core is
			// reached. An empty list is forwarded as an empty list.
			var groupList = groups.Select(Mapper.FromDto).ToList();
			var result = _api.SetUserGroups(sessionId, userId, groupList);
			return ConvertResult(result);
		}

		public ResultDto ChangePassword(Guid sessionId, Guid userId, string oldPasswordHash, string newPasswordHash)
		{
			// Both hashes are forwarded exactly as the caller computed them; nothing in this class
			// hashes or compares them.
			var result = _api.ChangePassword(sessionId, userId, oldPasswordHash, newPasswordHash);
			return ConvertResult(result);
		}

		public ResultDto<ServerConfigurationDto> GetServerConfiguration(Guid sessionId)
		{
			var result = _api.GetServerConfiguration(sessionId);
			var resultDto = new ResultDto<ServerConfigurationDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// The configuration is mapped whatever the flag says; SetServerConfiguration below
			// takes the same DTO type back through FromDto.
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto SetServerConfiguration(Guid sessionId, ServerConfigurationDto config)
		{
			var result = _api.SetServerConfiguration(sessionId, config.FromDto());
			return ConvertResult(result);
		}

		public ResultDto<IList<CabinetDto>> GetAllCabinets(Guid sessionId)
		{
			var result = _api.GetAllCabinets(sessionId);
			var resultDto = new ResultDto<IList<CabinetDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// Null guard as in the other list methods; the cabinet mapping is materialised with
			// ToList for the same reason.
			if(result.ReturnValue != null)
			{
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto)
					.ToList();
			}
			return resultDto;
		}

		public ResultDto SaveCabinet(Guid sessionId, CabinetDto cabinet)
		{
			var result = _api.SaveCabinet(sessionId, cabinet.FromDto());
			return ConvertResult(result);
		}

		public ResultDto<CabinetDto> GetCabinet(Guid sessionId, Guid cabinetId)
		{
			var result = _api.GetCabinet(sessionId, cabinetId);
			var resultDto = new ResultDto<CabinetDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto DeleteCabinet(Guid sessionId, Guid cabinetId)
		{
			var result = _api.DeleteCabinet(sessionId, cabinetId);
			return ConvertResult(result);
		}

		public ResultDto<CabinetStatisticDto> GetCabinetStatistics(Guid sessionId, Guid cabinetId)
		{
			var result = _api.GetCabinetStatistics(sessionId, cabinetId);
			var resultDto = new ResultDto<CabinetStatisticDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// Returns one CabinetStatisticDto, the same type each element of
			// GetCabinetStatisticalSnapshots is mapped to, so clients can treat a single result
			// and a snapshot alike.
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId)
		{
			// Only a flag and a message come back; the snapshot itself is not returned by this
			// call.
			var result = _api.TakeCabinetStatisticalSnapshot(sessionId, cabinetId);
			return ConvertResult(result);
		}

		public ResultDto<IList<CabinetStatisticDto>> GetCabinetStatisticalSnapshots
			(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate)
		{
			// startDate and endDate are forwarded as given, with no check here on their order or
			// DateTimeKind.
			var result = _api.GetCabinetStatisticalSnapshots(sessionId, cabinetId, startDate, endDate);
			var resultDto = new ResultDto<IList<CabinetStatisticDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			if (result.ReturnValue != null)
			{
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto)
					.ToList();
			}
			return resultDto;
		}

		public ResultDto<IList<MetadataFieldDto>> GetAllMetadataFields(Guid sessionId)
		{
			var result = _api.GetAllMetadataFields(sessionId);
			var resultDto = new ResultDto<IList<MetadataFieldDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			if (result.ReturnValue != null)
			{
				resultDto.ReturnValue = result.ReturnValue
					.Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto<MetadataFieldDto> GetMetadataField(Guid sessionId, Guid metadataFieldId)
		{
			var result = _api.GetMetadataField(sessionId, metadataFieldId);
			var resultDto = new ResultDto<MetadataFieldDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto SaveMetadataField(Guid sessionId, MetadataFieldDto metadataField)
		{
			var result = _api.SaveMetadataField(sessionId, metadataField.FromDto());
			return ConvertResult(result);
		}

		public ResultDto DeleteMetadataField(Guid sessionId, Guid metadataFieldId)
		{
			var result = _api.DeleteMetadataField(sessionId, metadataFieldId);
			return ConvertResult(result);
		}

        public ResultDto<IList<DocumentMetadataDto>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId)
        {
            // The explicit type shows the core returns unique values as DocumentMetadata entries,
            // so they are mapped to DocumentMetadataDto rather than to any metadata-field type.
            Result<List<DocumentMetadata>> result = _api.GetMetadataFieldUniqueValues(sessionId, metadataFieldId);
            var resultDto = new ResultDto<IList<DocumentMetadataDto>>();
            resultDto.Message = result.Message;
            resultDto.WasSuccessful = result.WasSuccessful;
            if (result.ReturnValue != null) {
                resultDto.ReturnValue = result.ReturnValue.
                    Select(Mapper.ToDto).ToList();
            }
            return resultDto;
        }

        public ResultDto<IList<MetadataFieldChoiceDto>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId)
        {
            Result<List<MetadataFieldChoice>> result = _api.GetMetadataFieldChoices(sessionId, metadataFieldId);
            var resultDto = new ResultDto<IList<MetadataFieldChoiceDto>>();
            resultDto.Message = result.Message;
            resultDto.WasSuccessful = result.WasSuccessful;
            if (result.ReturnValue != null)
            {
                resultDto.ReturnValue = result.ReturnValue.
                    Select(Mapper.ToDto).ToList();
            }
            return resultDto;
        }

        public ResultDto SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, IList<MetadataFieldChoiceDto> choices)
        {
            // choices must be non-null, since Select throws on a null source. The core receives
            // the converted List, and the reply carries only the flag and message.
            var choicesList = choices.Select(Mapper.FromDto).ToList();
            Result result = _api.SetMetadataFieldChoices(sessionId, metadataFieldId, choicesList);
            return ConvertResult(result);
        }

        public ResultDto<DocumentDto> GetDocument(Guid sessionId, Guid documentId)
		{
			var result = _api.GetDocument(sessionId, documentId);
			var resultDto = new ResultDto<DocumentDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// No null check, as with the other single-value results; ToDto receives ReturnValue
			// even when the call failed.
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<DocumentInformationDto> GetDocumentInformation(Guid sessionId, Guid documentId)
		{
			var result = _api.GetDocumentInformation(sessionId, documentId);
			var resultDto = new ResultDto<DocumentInformationDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

        public ResultDto<IList<DocumentPermissionDto>> GetDocumentPermissions(Guid sessionId, Guid documentId)
		{
			var result = _api.GetDocumentPermissions(sessionId, documentId);
            var resultDto = new ResultDto<IList<DocumentPermissionDto>>();
            resultDto.Message = result.Message;
            resultDto.WasSuccessful = result.WasSuccessful;
            if (result.ReturnValue != null)
            {
                resultDto.ReturnValue = result.ReturnValue
                    .Select(Mapper.ToDto).ToList();
            }
            return resultDto;
		}

		public ResultDto SaveDocument(Guid sessionId, DocumentInformationDto document)
		{
			// Saving takes a DocumentInformationDto, not the DocumentDto that GetDocument returns,
			// so the shape a client sends here differs from what it reads back through
			// GetDocument.
			var result = _api.SaveDocument(sessionId, document.FromDto());
			return ConvertResult(result);
		}

        public ResultDto SetDocumentPermissions(Guid sessionId, Guid documentId, IList<DocumentPermissionDto> permissions)
        {
            // permissions must be non-null for Select to run. The list is built eagerly because
            // the core takes a List of DocumentPermission.
            List<DocumentPermission> permissionList = permissions.Select(Mapper.FromDto).ToList();
            var result = _api.SetDocumentPermissions(sessionId, documentId, permissionList);
            return ConvertResult(result);
        }

        public ResultDto<IList<DocumentMetadataDto>> GetDocumentMetadata(Guid sessionId, Guid documentId)
		{
			Result<List<DocumentMetadata>> result = _api.GetDocumentMetadata(sessionId, documentId);
			var resultDto = new ResultDto<IList<DocumentMetadataDto>>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			if (result.ReturnValue != null) {
				resultDto.ReturnValue = result.ReturnValue.
					Select(Mapper.ToDto).ToList();
			}
			return resultDto;
		}

		public ResultDto SetDocumentMetadata(Guid sessionId, Guid documentId, IList<DocumentMetadataDto> metadata)
		{
			// metadata must be non-null for Select, as with the other list inputs; an empty list
			// is passed through as empty.
			var metadataList = metadata.Select(Mapper.FromDto).ToList();
			Result result = _api.SetDocumentMetadata(sessionId, documentId, metadataList);
			return ConvertResult(result);
		}

		public ResultDto DeleteDocument(Guid sessionId, Guid documentId)
		{
			var result = _api.DeleteDocument(sessionId, documentId);
			return ConvertResult(result);
		}

        public ResultDto<PermissionDto> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds)
        {
            // The whole array of ids goes to the core in one call and a single Permission comes
            // back for the set, so it is mapped once rather than per document.
            Result<Permission> result = _api.GetUserPermissionsForDocuments(sessionId, userId, documentIds);
            var resultDto = new ResultDto<PermissionDto>();
            resultDto.Message = result.Message;
            resultDto.WasSuccessful = result.WasSuccessful;
            resultDto.ReturnValue = result.ReturnValue.ToDto();
            return resultDto;
        }

		public ResultDto DocumentUploadBegin(Guid sessionId, DocumentInformationDto documentInformation)
		{
			// Upload runs as a sequence of DocumentUploadBegin, one or more DocumentUploadData
			// calls, then DocumentUploadEnd. Only Begin names the document; the adapter keeps no
			// transfer state, so pairing later chunks with this document is left to the core.
			var result = _api.DocumentUploadBegin(sessionId, documentInformation.FromDto());
			return ConvertResult(result);
		}

		public ResultDto DocumentUploadData(Guid sessionId, byte[] data)
		{
			// Only the session id says which upload these bytes belong to. The array is handed on
			// with no size check in this class.
			var result = _api.DocumentUploadData(sessionId, data);
			return ConvertResult(result);
		}

		public ResultDto DocumentUploadEnd(Guid sessionId)
		{
			var result = _api.DocumentUploadEnd(sessionId);
			return ConvertResult(result);
		}

		public ResultDto DocumentDownloadBegin(Guid sessionId, Guid documentId)
		{
			// Download mirrors upload: Begin names the document, then DocumentDownloadData and
			// DocumentDownloadEnd carry only the session id.
			var result = _api.DocumentDownloadBegin(sessionId, documentId);
			return ConvertResult(result);
		}

	    public ResultDto TouchDocument(Guid sessionId, Guid documentId)
	    {
	        var result = _api.TouchDocument(sessionId, documentId);
	        return ConvertResult(result);
	    }

	    public ResultDto<byte[]> DocumentDownloadData(Guid sessionId, int offset, int length)
		{
			var result = _api.DocumentDownloadData(sessionId, offset, length);
			var resultDto = new ResultDto<byte[]>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// The bytes need no mapping, so ReturnValue is assigned directly. offset and length
			// reach the core unchecked, so what a request past the end returns is decided there.
			resultDto.ReturnValue = result.ReturnValue;
			return resultDto;
		}

		public ResultDto DocumentDownloadEnd(Guid sessionId)
		{
			// Ends the download opened by DocumentDownloadBegin for this session, identified by
			// the session id alone.
			var result = _api.DocumentDownloadEnd(sessionId);
			return ConvertResult(result);
		}

		public ResultDto<SearchResultDto> SearchDocuments(Guid sessionId, string searchString)
		{
			var result = _api.SearchDocuments(sessionId, searchString);
			var resultDto = new ResultDto<SearchResultDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			// The search string is forwarded unchanged, and the results of this call are mapped at
			// once.
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<SearchResultDto> GetSearchResults(Guid sessionId)
		{
			// Takes only the session id, so the results it returns are tied to the session rather
			// than to a search string passed in here.
			var result = _api.GetSearchResults(sessionId);
			var resultDto = new ResultDto<SearchResultDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<VersionDto> GetVersion()
		{
			// Like the two log-in calls, this call takes no session id.
			var result = _api.GetVersion();
			var resultDto = new ResultDto<VersionDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<TaskDto> TaskStart(Guid sessionId, TaskDto task)
		{
			// Maps in both directions: the task DTO enters through FromDto, and the task the core
			// returns comes back through ToDto.
			var result = _api.TaskStart(sessionId, task.FromDto());
			var resultDto = new ResultDto<TaskDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto<TaskDto> TaskStatus(Guid sessionId, Guid taskId)
		{
			// Reads a task's state by id. The task is mapped whatever the flag says, as in
			// TaskStart.
			var result = _api.TaskStatus(sessionId, taskId);
			var resultDto = new ResultDto<TaskDto>();
			resultDto.Message = result.Message;
			resultDto.WasSuccessful = result.WasSuccessful;
			resultDto.ReturnValue = result.ReturnValue.ToDto();
			return resultDto;
		}

		public ResultDto TaskCancel(Guid sessionId, Guid taskId)
		{
		    // Only a flag and a message come back, so a client that needs the task's state after
		    // cancelling must call TaskStatus.
		    var result = _api.TaskCancel(sessionId, taskId);
		    return ConvertResult(result);
		}
	}
}
