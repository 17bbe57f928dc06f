/*
 * Document operations for the server API: saving, deleting, reading and setting permissions and
 * metadata, combining permissions over several documents, and searching. Each public method
 * resolves the session through ValidateSession and throws SessionTerminated when that returns
 * null. Methods that change a document then load it through the data store and check the caller's
 * rights before touching anything. Changes are written with the data store's SaveChanges, and
 * saves and deletes then update the cabinet's search index under its index folder. SearchDocuments
 * puts a SearchInformation into the per-session results cache, and GetSearchResults pages through
 * that cached entry, so a search has to run before results can be paged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
	internal partial class CoreApi : IApi
	{
		#region IApi Members
		/// <summary>
		/// An unknown DocumentId inserts the supplied document as given. A known one needs Write
		/// permission and copies over only the title, modified date and sizes. Both paths then
		/// replace metadata and permissions, and check the cabinet and the index rebuild before
		/// SaveChanges is reached.
		/// </summary>
		public Result SaveDocument(Guid sessionId, DocumentInformation documentInfo)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			// 2. Parameters can not be null !
			if (documentInfo == null || documentInfo.Document == null)
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}
	
			// 3. Check if the document exists
			var document = _dataStore.Documents.GetOne(
				new DocumentByIdQuery(documentInfo.Document.DocumentId));

			if (document == null)
			{
				document = documentInfo.Document;

				if (document.OwnerId == Guid.Empty)
				{
					// A document with no owner is owned by the caller.
					document.OwnerId = session.UserId;
				}
				// A date at or before MinimumSystemDate counts as unset and becomes the current
				// local time; a default DateTime is MinValue, so it is always replaced.
				document.DateAccessed = documentInfo.Document.DateAccessed <= Constants.MinimumSystemDate
				                        	? DateTime.Now
				                        	: documentInfo.Document.DateAccessed;
				document.DateUploaded = documentInfo.Document.DateUploaded <= Constants.MinimumSystemDate
				                        	? DateTime.Now
				                        	: documentInfo.Document.DateUploaded;
				document.DateModified = documentInfo.Document.DateModified <= Constants.MinimumSystemDate
				                        	? DateTime.Now
				                        	: documentInfo.Document.DateModified;
				document.DateCreated = documentInfo.Document.DateCreated <= Constants.MinimumSystemDate
				                       	? DateTime.Now
				                       	: documentInfo.Document.DateCreated;

				_dataStore.Documents.Add(document);
			}
			else
			{
				// Check if the user has write permission on the document
				var hasPermission = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Write);

				if (!hasPermission)
				{
					throw new EvroNoException(ErrorMessages.NotAuthorized);
				}

				document.Title = documentInfo.Document.Title;
				// The supplied DateModified is ignored on update, and owner, cabinet and the other
				// dates keep their stored values.
				document.DateModified = DateTime.Now;
				document.Size = documentInfo.Document.Size;
				document.SizeOnDisk = documentInfo.Document.SizeOnDisk;

				// As in SetDocumentPermissions, only the owner or an administrator changes the
				// permissions; anyone else's save leaves them as they are.
				if (document.OwnerId != session.UserId && !AuthorizeSession(sessionId, Group.AdministratorsGroup))
				{
					documentInfo.Permissions = null;
				}
			}

			// documentInfo.Document.DocumentId equals document.DocumentId on both paths, because
			// the lookup above used it.
			UpdateDocumentMetadata(documentInfo.Document.DocumentId, documentInfo.Metadata);
			UpdateDocumentPermissions(documentInfo.Document.DocumentId, documentInfo.Permissions);

			var cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(document.CabinetId));

			if (cabinet == null)
			{
				throw new EvroNoException(ErrorMessages.CabinetNotFound);
			}

			// A cabinet whose index is being rebuilt rejects the save here, before SaveChanges and
			// the index update run.
			var rebuildingCabinetIds = GetCabinetsHavingIndexRebuilt();

			if (rebuildingCabinetIds.Contains(cabinet.CabinetId))
			{
				throw new EvroNoException(ErrorMessages.IndexRebuildingOperationAborted);
			}

			_dataStore.Documents.SaveChanges();

			// Update index
			var indexRootPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);

			// The index update gets every metadata field definition along with a one-element array
			// holding the saved document.
			var metadataFields = _dataStore.MetadataFields.GetAll().ToArray();

			_indexManager.UpdateDocuments(indexRootPath, new[] {document}, metadataFields);

			return new Result();
		}

		/// <summary>
		/// Returns the document's Permissions collection to any caller with Read permission on it.
		/// </summary>
		public Result<List<DocumentPermission>> GetDocumentPermissions(Guid sessionId, Guid documentId)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));

			if (document == null)
			{
				throw new EvroNoException(ErrorMessages.DocumentNotFound);
			}

			// 2. Check permissions
			var hasPermission = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Read);

			if (!hasPermission)
			{
				throw new EvroNoException(ErrorMessages.NotAuthorized);
			}

			return new Result<List<DocumentPermission>>(document.Permissions);
		}

		public Result SetDocumentPermissions(
			Guid sessionId, Guid documentId, List<DocumentPermission> permissions)
		{
			// The argument check comes before session validation, so a null list gives
			// InvalidArguments even for a terminated session.
			if (permissions == null)
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}

			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));

			if (document == null)
			{
				throw new EvroNoException(ErrorMessages.DocumentNotFound);
			}

			// Only the owner or a member of the administrators group may replace the permissions.
			if (document.OwnerId != session.UserId)
			{
				var userGroups = _dataStore.Users.GetOne(new UserByIdQuery(session.UserId)).Groups;

				if (userGroups.All(g => g.GroupId != Group.AdministratorsGroup.GroupId))
				{
					throw new EvroNoException(ErrorMessages.NotAuthorized);
				}
			}

			// Every entry must target this document; a single mismatch rejects the whole list
			// before anything changes.
			var incorrectPermissions = permissions.Where(p => p.DocumentId != documentId).Any();

			if (incorrectPermissions)
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}

			UpdateDocumentPermissions(documentId, permissions);
			// Only the DocumentPermissions store is saved; the document row itself is not touched.
			_dataStore.DocumentPermissions.SaveChanges();

			return new Result();
		}

		public Result<List<DocumentMetadata>> GetDocumentMetadata(Guid sessionId, Guid documentId)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));

			if (document == null)
			{
				throw new EvroNoException(ErrorMessages.DocumentNotFound);
			}

			// 2. Check permissions
			if (document.OwnerId != session.UserId)
			{
				var userGroups = _dataStore.Users.GetOne(new UserByIdQuery(session.UserId)).Groups;

				if (userGroups.All(g => g.GroupId != Group.AdministratorsGroup.GroupId))
				{
					// The document is loaded a second time for its permissions. The inner array
					// has one element, so All(b => b) is just that one condition.
					var docPerms = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId)).Permissions;
					var hasPermission =
						docPerms.Where(
							dp => new[]
							      	{
							      		dp.Read
							      		&& (dp.UserId == session.UserId || userGroups.Any(g => g.GroupId == dp.GroupId))
							      	}.All(b => b)).Any();

					if (!hasPermission)
					{
						throw new EvroNoException(ErrorMessages.NotAuthorized);
					}
				}
			}

			return new Result<List<DocumentMetadata>>(document.Metadata);
		}

		public Result SetDocumentMetadata(
			Guid sessionId, Guid documentId, List<DocumentMetadata> metadata)
		{
			if (metadata == null)
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}

			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));

			if (document == null)
			{
				throw new EvroNoException(ErrorMessages.DocumentNotFound);
			}

			// 2. Check permissions
			var hasPermission = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Write);

			if (!hasPermission)
			{
				throw new EvroNoException(ErrorMessages.NotAuthorized);
			}

			// As in SetDocumentPermissions, one entry for another document rejects the whole list.
			var incorrectMetadata = metadata.Where(m => m.DocumentId != documentId).Any();

			if(incorrectMetadata)
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}

			UpdateDocumentMetadata(document.DocumentId, metadata);
			// Only the DocumentMetadata store is saved.
			_dataStore.DocumentMetadata.SaveChanges();

			return new Result();
		}

		/// <summary>
		/// Needs Delete permission. The file path is built from the cabinet root, the documents
		/// folder, CabinetSubPath and ServerFileName.
		/// </summary>
		public Result DeleteDocument(Guid sessionId, Guid documentId)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			// 2. Check if the document exists
			var document = _dataStore.Documents.GetOne(
				new DocumentByIdQuery(documentId));

			if (document == null)
			{
				throw new EvroNoException(ErrorMessages.DocumentNotFound);
			}

			// 3. Check document permission
			var hasPermission = UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Delete);

			if (!hasPermission)
			{
				throw new EvroNoException(ErrorMessages.NotAuthorized);
			}

			var cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(document.CabinetId));

			if (cabinet == null)
			{
				throw new EvroNoException(ErrorMessages.CabinetNotFound);
			}

			var path = Path.Combine(
				Path.Combine(cabinet.RootPath, Constants.DocumentsFolder), Path.Combine(document.CabinetSubPath, document.ServerFileName));

			// The combined path is rejected unless it lies inside the cabinet's documents folder,
			// and this happens before the disk is touched.
			if (!IsPathInsideFolder(path, Path.Combine(cabinet.RootPath, Constants.DocumentsFolder)))
			{
				throw new EvroNoException(ErrorMessages.InvalidArguments);
			}

			// A missing file is not an error. A failed delete throws before any database rows are
			// removed.
			if (_fileManager.FileExists(path))
			{
				if (!_fileManager.DeleteFile(path))
				{
					throw new EvroNoException(ErrorMessages.DiskOperationFailed);
				}
			}

			// Delete metadata
			foreach (var docMetadata in document.Metadata.ToArray())
			{
				_dataStore.DocumentMetadata.Delete(docMetadata);
			}

			// Delete permissions
			foreach (var docPerm in document.Permissions.ToArray())
			{
				_dataStore.DocumentPermissions.Delete(docPerm);
			}

			_dataStore.Documents.Delete(document);
			// One SaveChanges call on Documents follows the deletes staged in the three stores.
			_dataStore.Documents.SaveChanges();

			// 3. Update index
			var indexRootPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);
			// The index entry is removed only after the database changes are saved.
			_indexManager.DeleteDocuments(indexRootPath, new[] { documentId });

			return new Result();
		}

		/// <summary>
		/// Permissions are checked for the session's user and groups. All three flags start true
		/// and are ANDed across the documents; ids that aren't found are skipped, so an empty or
		/// all-missing array gives all true. For example, if document A grants Read and Write and
		/// document B grants only Read, the result is Read true, Write false, Delete false.
		/// </summary>
		public Result<Permission> GetUserPermissionsForDocuments(Guid sessionId, Guid userId, Guid[] documentIds)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			var permissions = new Permission { Read = true, Write = true, Delete = true };

			foreach (var documentId in documentIds)
			{
				var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));
				if (document != null)
				{
					// Permission rows are queried per document and turned into a fresh list for
					// each check.
					var docPerms = _dataStore.DocumentPermissions.GetAll(
						new DocumentPermissionsByIdQuery(documentId));

					permissions.Read &= Helper.UserHasDocumentPermission(
						session.UserId, session.User.Groups, document, docPerms.ToList(), DocumentPermissionTypes.Read);

					// Write and Delete also require Read, so they turn false as soon as Read does.
					permissions.Write &= permissions.Read && Helper.UserHasDocumentPermission(
						session.UserId, session.User.Groups, document, docPerms.ToList(), DocumentPermissionTypes.Write);

					permissions.Delete &= permissions.Read && Helper.UserHasDocumentPermission(
						session.UserId, session.User.Groups, document, docPerms.ToList(), DocumentPermissionTypes.Delete);

					// The flags can only be cleared by &=, so once all three are false the
					// remaining documents can't change the result.
					if (!permissions.Read && !permissions.Write && !permissions.Delete)
					{
						break;
					}
				}
			}
			
			return new Result<Permission>(permissions);
		}

		public Result<SearchResult> SearchDocuments(Guid sessionId, string searchString)
		{
			// The search string is logged before the session is validated.
			if (_logger != null)
			{
				_logger.Log("[{0}] Searching for '{1}'...", sessionId.ToString(), searchString);
			}

			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			// 2. Perform search...
			var userGroups = session.User.Groups.Select(g => g.GroupId).ToArray();

			// A null or empty query is replaced with DefaultSearch.
			if (string.IsNullOrEmpty(searchString))
			{
				// Default search...
				searchString = Constants.DefaultSearch;
			}

			var rebuildingCabinetIds = GetCabinetsHavingIndexRebuilt();

			var matches = 0;
			// Only cabinets whose CanSearch is true are searched, with null counting as false, and
			// cabinets being rebuilt are left out.
			var cabinets = _dataStore.Cabinets.GetAll().Where(
				c => (c.CanSearch ?? false) && (!rebuildingCabinetIds.Contains(c.CabinetId))
			);

			var resIds = new List<Guid>();

			foreach (var cab in cabinets)
			{
				var indexRootPath = Path.Combine(cab.RootPath, Constants.IndexFolder);

				int tempMatches;

				if (_logger != null)
				{
					_logger.Log(
						"[{0}] Searching Index ({1}) on '{2}'...", 
						sessionId.ToString(), 
						indexRootPath, 
						searchString);
				}

				// Each cabinet's search is capped at _maximumReturnedDocuments. The list can
				// therefore hold up to that many ids per cabinet before the Take below, ordered by
				// cabinet and then by relevance within each.
				resIds.AddRange(
					_indexManager.PerformSearch(
						indexRootPath, session.UserId, userGroups, searchString, _maximumReturnedDocuments, out tempMatches));

				if (_logger != null)
				{
					_logger.Log(
						"[{0}] Index ({1}) matched {2} documents",
						sessionId.ToString(),
						indexRootPath,
						tempMatches.ToString());

				}

				// TotalMatches adds up the match counts that each index reports.
				matches += tempMatches;
			}

			//
			// NOTE: IDs are returned in the order of relevance. This value needs to be preserved in an interim cache as this value will be requested page by page
			//

			var searchInformation =
				new SearchInformation
					{
						TotalMatches = matches,
						ReturnedMatches = matches < _maximumReturnedDocuments ? matches : _maximumReturnedDocuments,
						Filter = searchString,
						DocumentIds = new Queue<Guid>(resIds.Take(_maximumReturnedDocuments))
					};

			// The cache entry is keyed by session id, which is how GetSearchResults finds it
			// later.
			_searchResultsCache.Add(sessionId, searchInformation);

			// The first page of _pageSize results comes from the entry just cached.
			return new Result<SearchResult>(GetNextSearchResultsPage(session, _pageSize));
		}

		/// <summary>
		/// Returns the next page of this session's cached search.
		/// </summary>
		public Result<SearchResult> GetSearchResults(Guid sessionId)
		{
			// 1. Validate session
			var session = ValidateSession(sessionId);
			if (session == null)
			{
				throw new EvroNoException(ErrorMessages.SessionTerminated);
			}

			return new Result<SearchResult>(GetNextSearchResultsPage(session, _pageSize));
		}
		#endregion
	}
}
