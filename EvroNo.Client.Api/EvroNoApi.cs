/*
 * Client-side proxy for the EvroNo server's API service. Each public instance method forwards its
 * arguments over a WCF channel to IApiService, converts common model types to service DTOs through
 * Mapper on the way out and back on the way in, and folds the reply into a Result or Result<T>.
 * Any exception thrown while a call runs is caught and turned into a Result carrying the formatted
 * UnexpectedLocalException text, so callers inspect WasSuccessful and Message rather than
 * catching. A session comes from LogIn or AutomaticLogIn, and its id is passed to nearly every
 * later call. Uploads and downloads are Begin, Data and End sequences on one session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Service;
using EvroNo.Service.Dto;
using DocumentPermission = EvroNo.Common.Model.DocumentPermission;
using DocumentPermissionDto = EvroNo.Service.Dto.DocumentPermissionDto;
using Group = EvroNo.Common.Model.Group;
using MetadataField = EvroNo.Common.Model.MetadataField;
using MetadataFieldChoice = EvroNo.Common.Model.MetadataFieldChoice;
using MetadataFieldChoiceDto = EvroNo.Service.Dto.MetadataFieldChoiceDto;
using MetadataFieldDto = EvroNo.Service.Dto.MetadataFieldDto;
using User = EvroNo.Common.Model.User;
using Version = EvroNo.Common.Model.Version;

namespace EvroNo.Client.Api
{
  /// <summary>
  /// The Channel property inherited from ClientBase supplies the IApiService proxy used by every
  /// instance method; the endpoint address and binding are fixed by whichever constructor built the
  /// instance.
  /// </summary>
  public class EvroNoApi : ClientBase<IApiService>, IApi
  {
    /// <summary>
    /// Automatically logs the user in with the specified username. 
    /// 
    /// This login method is intended for in-house use only. It should
    /// not be used by external clients.
    /// </summary>
    /// <param name="userAccount"></param>
    /// <param name="fullName"></param>
    /// <returns></returns>
    public Result<Session> AutomaticLogIn(string userAccount, string fullName)
    {
      // Unlike LogIn, no password is hashed or sent and no earlier session is deleted; only the
      // account name and full name go to the channel.
      try
      {
        var result = Channel.AutomaticLogIn(userAccount, fullName);

        // The session DTO goes to Mapper.FromDto without a null check, so on a failed reply
        // whatever ReturnValue holds is passed to the mapper as it is; the same pattern is used by
        // every single-object call.
        return new Result<Session>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        // Exceptions from the channel, the mapper or the reply handling all end up here; the
        // exception's message is placed into the UnexpectedLocalException format string and
        // returned instead of thrown.
        return new Result<Session>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    /// <summary>
    /// Attempts to login to the EvroNo server with the credetianls provided.
    /// Returns a unique identifier for the session if successful.
    /// 
    /// The session should be periodically polled to ensure that it doesn't time
    /// out. If possible, the session should be ended using Logout.
    /// </summary>
    /// <param name="loginId"></param>
    /// <param name="password"></param>
    /// <param name="lastSessionId">Used to clean up any lingering sessions the client didn't close properly.</param>
    /// <returns></returns>
    public Result<Session> LogIn(string loginId, string password, Guid lastSessionId)
    {
      try
      {
        // Runs before the login and its result is ignored; if this call throws, for example
        // because the server cannot be reached, Channel.LogIn never runs and the catch below
        // returns the error.
        Channel.DeleteSession(lastSessionId);
        // Only the hash from Helper.CreateMd5Hash is passed to the channel, never the plain
        // password; ChangePassword hashes its passwords the same way, so both methods send the
        // same form for the same password.
        var result = Channel.LogIn(loginId, Helper.CreateMd5Hash(password));
        
        return new Result<Session>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Session>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    /// <summary>
    /// Logs the user out of EvroNo. Cleans up all resources associated with
    /// the session.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    public Result LogOut(Guid sessionId)
    {
      try
      {
        var result = Channel.LogOut(sessionId);
        // ConvertResult copies only the success flag and message, since LogOut's reply carries no
        // value.
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }


    /// <summary>
    /// Meant to be called periodically for the session's lifetime, as LogIn's summary describes;
    /// the PollResult DTO is mapped without a null check like the other single-object replies.
    /// </summary>
    public Result<PollResult> Poll(Guid sessionId)
    {
      try
      {
        var result = Channel.Poll(sessionId);
        var convertedResult = new Result<PollResult>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<PollResult>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<Session>> GetAllSessions(Guid sessionId)
    {
      try
      {
        var result = Channel.GetAllSessions(sessionId);
        var convertedResult = new Result<List<Session>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };

        // List replies are converted only when present. Without this guard a null ReturnValue
        // would make Select throw ArgumentNullException, and the catch would replace the server's
        // own message with the local-exception text. When null, the converted ReturnValue is
        // simply left unset. Every list-returning method repeats this guard.
        if (result.ReturnValue != null)
        {
          // The method group Mapper.FromDto resolves to the overload for the element DTO type;
          // ToList runs the mapping immediately, inside the try block, so mapping failures are
          // caught here instead of surfacing later when the caller enumerates.
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<Session>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    /// <summary>
    /// sessionId is the caller's own session, as in every other call, while sessionToEndId names
    /// the session to close, such as one returned by GetAllSessions.
    /// </summary>
    public Result EndSession(Guid sessionId, Guid sessionToEndId)
    {
      try
      {
        var result = Channel.EndSession(sessionId, sessionToEndId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<User>> GetAllUsers(Guid sessionId)
    {
      try
      {
        var result = Channel.GetAllUsers(sessionId);
        var convertedResult = new Result<List<User>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };

        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<User>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<User> GetUser(Guid sessionId, Guid userId)
    {
      try
      {
        var result = Channel.GetUser(sessionId, userId);
        // The user DTO is mapped without a null check; compare GetAllUsers, which guards its list.
        return new Result<User>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<User>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SaveUser(Guid sessionId, User user)
    {
      try
      {
        // The model is converted before the call, so if Mapper.ToDto throws, the server is never
        // contacted and the catch returns the local-exception message.
        var result = Channel.SaveUser(sessionId, Mapper.ToDto(user));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DeleteUser(Guid sessionId, Guid userId)
    {
      try
      {
        var result = Channel.DeleteUser(sessionId, userId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<Group>> GetAllGroups(Guid sessionId)
    {
      try
      {
        var result = Channel.GetAllGroups(sessionId);
        var convertedResult = new Result<List<Group>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<Group>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<Group> GetGroup(Guid sessionId, Guid groupId)
    {
      try
      {
        var result = Channel.GetGroup(sessionId, groupId);
        return new Result<Group>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Group>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SaveGroup(Guid sessionId, Group group)
    {
      try
      {
        var result = Channel.SaveGroup(sessionId, Mapper.ToDto(group));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DeleteGroup(Guid sessionId, Guid groupId)
    {
      try
      {
        var result = Channel.DeleteGroup(sessionId, groupId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<Group>> GetUserGroups(Guid sessionId, Guid userId)
    {
      try
      {
        var result = Channel.GetUserGroups(sessionId, userId);
        // Mirrors GetAllGroups but limited to the given user; a null list in the reply is left
        // unconverted.
        var convertedResult = new Result<List<Group>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<Group>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SetUserGroups(Guid sessionId, Guid userId, List<Group> groups)
    {
      try
      {
        // groups must not be null: Select would throw ArgumentNullException, which the catch turns
        // into an error result without any call to the server.
        var convertedGroups = groups.Select(Mapper.ToDto).ToList();
        var result = Channel.SetUserGroups(sessionId, userId, convertedGroups);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result ChangePassword(Guid sessionId, Guid userId, string oldPassword, string newPassword)
    {
      try
      {
        // Both the old and the new password are hashed with Helper.CreateMd5Hash, matching what
        // LogIn sends, so the values passed to the server line up with later logins.
        var result = Channel.ChangePassword(sessionId, userId, Helper.CreateMd5Hash(oldPassword), Helper.CreateMd5Hash(newPassword));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }


    public Result<List<Cabinet>> GetAllCabinets(Guid sessionId)
    {
      try
      {
        var result = Channel.GetAllCabinets(sessionId);
        var convertedResult = new Result<List<Cabinet>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<Cabinet>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SaveCabinet(Guid sessionId, Cabinet cabinet)
    {
      try
      {
        // A cabinet, like every other saved model in this class, is converted to its DTO inside
        // the try block before the channel call.
        var result = Channel.SaveCabinet(sessionId, Mapper.ToDto(cabinet));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<Cabinet> GetCabinet(Guid sessionId, Guid cabinetId)
    {
      try
      {
        var result = Channel.GetCabinet(sessionId, cabinetId);
        return new Result<Cabinet>
               {
                 Message = result.Message,
                 WasSuccessful = result.WasSuccessful,
                 ReturnValue = Mapper.FromDto(result.ReturnValue)
               };
      }
      catch (Exception e)
      {
        return new Result<Cabinet>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DeleteCabinet(Guid sessionId, Guid cabinetId)
    {
      try
      {
        var result = Channel.DeleteCabinet(sessionId, cabinetId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<CabinetStatistic> GetCabinetStatistics(Guid sessionId, Guid cabinetId)
    {
      try
      {
        // Returns one statistics object for the cabinet; TakeCabinetStatisticalSnapshot returns no
        // data, and snapshots are read back through GetCabinetStatisticalSnapshots.
        var result = Channel.GetCabinetStatistics(sessionId, cabinetId);
        return new Result<CabinetStatistic>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<CabinetStatistic>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId)
    {
      try
      {
        var result = Channel.TakeCabinetStatisticalSnapshot(sessionId, cabinetId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<CabinetStatistic>> GetCabinetStatisticalSnapshots(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate)
    {
      try
      {
        // startDate and endDate go to the server as given; nothing here checks that start precedes
        // end or compares their DateTimeKind.
        var result = Channel.GetCabinetStatisticalSnapshots(sessionId, cabinetId, startDate, endDate);
        var convertedResult = new Result<List<CabinetStatistic>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<CabinetStatistic>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<ServerConfiguration> GetServerConfiguration(Guid sessionId)
    {
      try
      {
        // Reading and writing the configuration both go through Mapper, so the model type is what
        // callers edit and send back through SetServerConfiguration.
        var result = Channel.GetServerConfiguration(sessionId);
        return new Result<ServerConfiguration>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<ServerConfiguration>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SetServerConfiguration(Guid sessionId, ServerConfiguration config)
    {
      try
      {
        var result = Channel.SetServerConfiguration(sessionId, Mapper.ToDto(config));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<Document> GetDocument(Guid sessionId, Guid documentId)
    {
      try
      {
        // Document and DocumentInformation are fetched by separate calls with separate DTOs;
        // SaveDocument and DocumentUploadBegin take DocumentInformation, not Document.
        var result = Channel.GetDocument(sessionId, documentId);
        return new Result<Document>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Document>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<DocumentInformation> GetDocumentInformation(Guid sessionId, Guid documentId)
    {
      try
      {
        var result = Channel.GetDocumentInformation(sessionId, documentId);
        return new Result<DocumentInformation>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<DocumentInformation>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SaveDocument(Guid sessionId, DocumentInformation document)
    {
      try
      {
        var result = Channel.SaveDocument(sessionId, Mapper.ToDto(document));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<DocumentPermission>> GetDocumentPermissions(Guid sessionId, Guid documentId)
    {
      try
      {
        // Permissions come back as DocumentPermissionDto items and are mapped to the model type
        // chosen by the alias at the top.
        var result = Channel.GetDocumentPermissions(sessionId, documentId);
        var convertedResult = new Result<List<DocumentPermission>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<DocumentPermission>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SetDocumentPermissions(Guid sessionId, Guid documentId, List<DocumentPermission> permissions)
    {
      try
      {
        // A null permissions list throws inside Select and is reported as a local exception
        // without contacting the server; an empty list is sent as an empty list.
        var convertedPermissions = permissions.Select(Mapper.ToDto).ToList();
        var result = Channel.SetDocumentPermissions(sessionId, documentId, convertedPermissions);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<DocumentMetadata>> GetDocumentMetadata(Guid sessionId, Guid documentId)
    {
      try
      {
        var result = Channel.GetDocumentMetadata(sessionId, documentId);
        var convertedResult = new Result<List<DocumentMetadata>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<DocumentMetadata>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SetDocumentMetadata(Guid sessionId, Guid documentId, List<DocumentMetadata> metadata)
    {
      try
      {
        // The same null and empty rules apply here as in SetDocumentPermissions.
        var convertedMetadata = metadata.Select(Mapper.ToDto).ToList();
        var result = Channel.SetDocumentMetadata(sessionId, documentId, convertedMetadata);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DeleteDocument(Guid sessionId, Guid documentId)
    {
      try
      {
        var result = Channel.DeleteDocument(sessionId, documentId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<Permission> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds)
    {
      try
      {
        // One Permission comes back for the whole array of document ids rather than one per
        // document; the array is passed to the service untouched.
        var result = Channel.GetUserPermissionsForDocuments(sessionId, userId, documentIds);
        return new Result<Permission>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Permission>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<SearchResult> SearchDocuments(Guid sessionId, string searchString)
    {
      try
      {
        // GetSearchResults takes only the session id, so the results it returns are tied to the
        // session in which SearchDocuments ran, not to a search id.
        var result = Channel.SearchDocuments(sessionId, searchString);
        return new Result<SearchResult>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<SearchResult>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<SearchResult> GetSearchResults(Guid sessionId)
    {
      try
      {
        var result = Channel.GetSearchResults(sessionId);
        return new Result<SearchResult>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<SearchResult>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DocumentUploadBegin(Guid sessionId, DocumentInformation documentInformation)
    {
      try
      {
        // Starts the upload sequence: this call, then DocumentUploadData calls, then
        // DocumentUploadEnd. The later two carry only the session id, so the session is the only
        // link between the chunks and this document.
        var result = Channel.DocumentUploadBegin(sessionId, Mapper.ToDto(documentInformation));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DocumentUploadData(Guid sessionId, byte[] data)
    {
      try
      {
        // No offset or index accompanies the bytes, so the order of the chunks is given only by
        // the order of these calls.
        var result = Channel.DocumentUploadData(sessionId, data);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DocumentUploadEnd(Guid sessionId)
    {
      try
      {
        var result = Channel.DocumentUploadEnd(sessionId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result TouchDocument(Guid sessionId, Guid documentId)
    {
      try
      {
        // Takes only the session and document ids and returns no data; the reply's flag and
        // message are all that comes back.
        var result = Channel.TouchDocument(sessionId, documentId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DocumentDownloadBegin(Guid sessionId, Guid documentId)
    {
      try
      {
        // Download mirrors upload: this call names the document, DocumentDownloadData reads byte
        // ranges, and DocumentDownloadEnd closes the sequence, all keyed by the session id.
        var result = Channel.DocumentDownloadBegin(sessionId, documentId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<byte[]> DocumentDownloadData(Guid sessionId, int offset, int length)
    {
      try
      {
        // offset and length are forwarded without local checks. Reading a 10,000-byte document in
        // 4,096-byte pieces means calls with offsets 0, 4096 and 8192.
        var result = Channel.DocumentDownloadData(sessionId, offset, length);
        // The bytes are passed through without Mapper, since a byte array needs no DTO conversion.
        return new Result<byte[]>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = result.ReturnValue
        };
      }
      catch (Exception e)
      {
        return new Result<byte[]>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DocumentDownloadEnd(Guid sessionId)
    {
      try
      {
        var result = Channel.DocumentDownloadEnd(sessionId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<MetadataField>> GetAllMetadataFields(Guid sessionId)
    {
      try
      {
        var result = Channel.GetAllMetadataFields(sessionId);
        var convertedResult = new Result<List<MetadataField>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };

        if (result.ReturnValue != null)
        {
          // Metadata fields are mapped through the MetadataField alias, so callers receive the
          // model type rather than MetadataFieldDto.
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<MetadataField>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<MetadataField> GetMetadataField(Guid sessionId, Guid metadataFieldId)
    {
      try
      {
        var result = Channel.GetMetadataField(sessionId, metadataFieldId);
        return new Result<MetadataField>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<MetadataField>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SaveMetadataField(Guid sessionId, MetadataField metadataField)
    {
      try
      {
        var result = Channel.SaveMetadataField(sessionId, Mapper.ToDto(metadataField));
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result DeleteMetadataField(Guid sessionId, Guid metadataFieldId)
    {
      try
      {
        var result = Channel.DeleteMetadataField(sessionId, metadataFieldId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<DocumentMetadata>> GetMetadataFieldUniqueValues(Guid sessionId, Guid metadataFieldId)
    {
      try
      {
        // Unique values of a field come back as DocumentMetadata items, the same type used by
        // GetDocumentMetadata and SetDocumentMetadata.
        var result = Channel.GetMetadataFieldUniqueValues(sessionId, metadataFieldId);
        var convertedResult = new Result<List<DocumentMetadata>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<DocumentMetadata>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<List<MetadataFieldChoice>> GetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId)
    {
      try
      {
        var result = Channel.GetMetadataFieldChoices(sessionId, metadataFieldId);
        var convertedResult = new Result<List<MetadataFieldChoice>>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
        };
        if (result.ReturnValue != null)
        {
          convertedResult.ReturnValue = result.ReturnValue.Select(Mapper.FromDto).ToList();
        }

        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result<List<MetadataFieldChoice>>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result SetMetadataFieldChoices(Guid sessionId, Guid metadataFieldId, List<MetadataFieldChoice> choices)
    {
      try
      {
        // A null choices list throws inside Select and is caught, so no call reaches the server.
        var convertedChoices = choices.Select(Mapper.ToDto).ToList();
        var result = Channel.SetMetadataFieldChoices(sessionId, metadataFieldId, convertedChoices);
        // Builds inline the same Result that ConvertResult would return, copying only the flag and
        // message.
        var convertedResult = new Result
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful
        };
        return convertedResult;
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }


    /// <summary>
    /// Uses Constants.DefaultPort and, through the server-and-port overload, a NetTcpBinding with
    /// SecurityMode.None.
    /// </summary>
    public EvroNoApi(string server)
      : this(server, Constants.DefaultPort)
    {
    }

    /// <summary>
    /// Keeps the default port but lets the caller supply the binding, such as one with security
    /// settings different from the default overloads.
    /// </summary>
    public EvroNoApi(string server, Binding binding)
      : base(binding, new EndpointAddress(string.Format("net.tcp://{0}:{1}/EvroNo/Api", server, Constants.DefaultPort)))
    {
    }

    public EvroNoApi(string server, int port)
      : base(new NetTcpBinding(SecurityMode.None), new EndpointAddress(string.Format("net.tcp://{0}:{1}/EvroNo/Api", server, port)))
    {
    }

    public EvroNoApi(string server, int port, Binding binding)
      : base(binding, new EndpointAddress(string.Format("net.tcp://{0}:{1}/EvroNo/Api", server, port)))
    {
    }


    

    /// <summary>
    /// Looks for EvroNo servers with WS-Discovery over UDP, blocking for the whole search duration
    /// before returning. Unlike the instance methods it has no try block, so discovery exceptions
    /// reach the caller.
    /// </summary>
    public static string[] FindServers()
    {
      var timeout = Constants.DefaultServerFindTimeout;
      // A FindTimeout app setting overrides the default when present. TryParse sets timeout to
      // TimeSpan.Zero when it fails, so the default is restored explicitly: "00:00:05" gives a
      // five-second search, while "abc" falls back to Constants.DefaultServerFindTimeout.
      if (ConfigurationManager.AppSettings["FindTimeout"] != null)
      {
        if (!TimeSpan.TryParse(ConfigurationManager.AppSettings["FindTimeout"], out timeout))
          timeout = Constants.DefaultServerFindTimeout;
      }

      var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
      // Only endpoints that advertise the IApiService contract match.
      var criteria = new FindCriteria(typeof (IApiService))
      {
        Duration = timeout
      };

      FindResponse findResponse;
      // The client is disposed right after Find returns; findResponse keeps the endpoints found,
      // so they can still be read after disposal.
      using (discoveryClient)
        findResponse = discoveryClient.Find(criteria);
      
      // Each endpoint becomes a host name, with ":port" appended only when its port differs from
      // Constants.DefaultPort. If the default were 9000, an endpoint on port 9000 would yield
      // "srv1" and one on port 9001 would yield "srv1:9001".
      return findResponse.Endpoints.Select(endpoint => endpoint.Address.Uri.Port == Constants.DefaultPort
                                                         ? endpoint.Address.Uri.Host
                                                         : string.Format("{0}:{1}", endpoint.Address.Uri.Host, endpoint.Address.Uri.Port))
                         .ToArray();

    }

    public Result<Version> GetVersion()
    {
      try
      {
        // Takes no session id, so it can be called before LogIn.
        var result = Channel.GetVersion();
        return new Result<Version>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Version>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    

    /// <summary>
    /// Shared by every call whose reply carries no value. It runs inside each caller's try block,
    /// so a null reply raises NullReferenceException there, and the caller turns it into an error
    /// result.
    /// </summary>
    private static Result ConvertResult(ResultDto result)
    {
      return new Result
      {
        WasSuccessful = result.WasSuccessful,
        Message = result.Message
      };
    }

    
    public Result<Task> TaskStart(Guid sessionId, Task task)
    {
      try
      {
        // Task here is a type from the imported EvroNo namespaces, not
        // System.Threading.Tasks.Task, which this file does not import. The returned task is
        // mapped without a null check.
        var result = Channel.TaskStart(sessionId, Mapper.ToDto(task));
        return new Result<Task>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Task>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result<Task> TaskStatus(Guid sessionId, Guid taskId)
    {
      try
      {
        // TaskStatus and TaskCancel identify the task by taskId rather than by the Task object
        // that TaskStart returned.
        var result = Channel.TaskStatus(sessionId, taskId);
        return new Result<Task>
        {
          Message = result.Message,
          WasSuccessful = result.WasSuccessful,
          ReturnValue = Mapper.FromDto(result.ReturnValue)
        };
      }
      catch (Exception e)
      {
        return new Result<Task>(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }

    public Result TaskCancel(Guid sessionId, Guid taskId)
    {
      try
      {
        // Like the other calls with no return value, only the flag and message come back through
        // ConvertResult.
        var result = Channel.TaskCancel(sessionId, taskId);
        return ConvertResult(result);
      }
      catch (Exception e)
      {
        return new Result(string.Format(ErrorMessages.UnexpectedLocalException, e.Message));
      }
    }
  }
}
