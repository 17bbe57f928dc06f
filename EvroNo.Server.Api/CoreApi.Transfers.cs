/*
 * Serves pages of cached search results and moves document files between clients and cabinet
 * storage in chunks. An upload takes three calls. DocumentUploadBegin runs the checks, sets the
 * session's IsUploading flag and writes an information file to the temp folder. DocumentUploadData
 * appends each chunk to a temp data file named after the session id. DocumentUploadEnd checks the
 * received size, works out the storage path, copies the file there and saves the record.
 * CancelSessionUpload deletes both temp files and clears the flag, and DocumentUploadEnd always
 * calls it on exit; DocumentDownloadBegin copies a stored file to a session-named temp file and
 * refreshes its index entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Store;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using Document = EvroNo.Common.Model.Document;
using Version = Lucene.Net.Util.LuceneVersion;

namespace EvroNo.Server.Api
{
    internal partial class CoreApi : IApi
    {
        /// <summary>
        /// Takes up to pageSize ids off the session's cached queue, so each call uses them up and
        /// the next call continues where this one stopped. Each row has the fixed document columns
        /// first, then one slot for each user column that is not in the fixed list, in the user's
        /// column order.
        /// </summary>
        private SearchResult GetNextSearchResultsPage(Session session, int pageSize)
        {
            if (_logger != null)
                _logger.Log("[{0}] Fetching next {1} documents...", session.SessionId.ToString(), pageSize.ToString());

            // If the cache gives null for this session, the null is reported as an
            // InvalidOperationException rather than an empty page.
            SearchInformation searchInformation = _searchResultsCache[session.SessionId];

            if (searchInformation == null)
                throw new InvalidOperationException("No search results found for current session.");

            // The totals come from the cache and describe the whole search, while Rows will hold
            // only this page.
            SearchResult searchResult = new SearchResult { TotalMatches = searchInformation.TotalMatches, ReturnedMatches = searchInformation.ReturnedMatches };

            if (searchInformation.DocumentIds.Count > 0)
            {
                // Metadata field definitions are loaded once per page and then looked up by exact
                // name for every row.
                List<MetadataField> fields = _dataStore.MetadataFields.GetAll().OrderBy(mf => mf.MetadataFieldName).ToList();
                List<GridColumn> columns = Helper.GetColumnsFromString(session.User.DocumentColumns);
                List<Guid> documentIds = new List<Guid>();

                // Stops early when the queue runs dry. For example, with 7 ids left and pageSize
                // 10 this returns 7 rows, and the next call returns no rows but the same totals.
                for (int i = 0; i < pageSize; i++)
                {
                    if (searchInformation.DocumentIds.Count == 0)
                        break;

                    documentIds.Add(searchInformation.DocumentIds.Dequeue());
                }

                // Only columns outside the fixed list get an extra slot. With FixedDocumentColumns
                // fixed slots and the user columns Title and an author metadata field, the array
                // is FixedDocumentColumns + 2 long.
                string[] fixedColumns = Constants.FixedColumns.Split(new string[] { Constants.ColumnSpecificationColumnSeparator }, StringSplitOptions.RemoveEmptyEntries);
                int metadataColumnCount = columns.Where(c => !fixedColumns.Contains(c.Name)).Count();

                // Materialising with ToArray and then sorting by each id's position in documentIds
                // keeps the cached ranking, which the store query does not preserve. Ids that no
                // longer exist in the store give no row.
                IQueryable<Document> query = _dataStore.Documents.GetAll().Where(d => documentIds.Contains(d.DocumentId));
                IOrderedEnumerable<Document> documents = query.ToArray().OrderBy(x => documentIds.IndexOf(x.DocumentId));

                foreach (Document document in documents)
                {
                    // The slots below FixedDocumentColumns are addressed by the Constants indexes.
                    // The rest are filled in order through index.
                    object[] values = new object[Constants.FixedDocumentColumns + metadataColumnCount];
                    values[Constants.ColumnIndexDocumentId] = document.DocumentId;
                    values[Constants.ColumnIndexServerFilename] = document.ServerFileName;
                    values[Constants.ColumnIndexOriginalFilename] = document.OriginalFileName;
                    values[Constants.ColumnIndexDateModified] = document.DateModified;
                    values[Constants.ColumnIndexIsOwner] = document.OwnerId == session.UserId;
                    values[Constants.ColumnIndexSize] = document.Size;
                    // The flags depend on the requesting user and the user's groups, so the same
                    // document can give different flags for different sessions.
                    values[Constants.ColumnIndexFlags] = (int)Helper.GetDocumentFlags(session.UserId, session.User.Groups, document, document.Permissions);

                    // index starts just after the fixed block and moves forward only when a value
                    // is written.
                    int index = Constants.FixedDocumentColumns;

                    for (int j = 0; j < columns.Count; j++)
                    {
                        switch (columns[j].Name)
                        {
                            // These columns already have fixed slots, so they take no extra slot.
                            case "Document Id":
                            case "DateModified":
                            case "OriginalFilename":
                            case "ServerFilename":
                            case "Size":
                                break;
                            case "Title":
                                values[index++] = document.Title;
                                break;
                            case "CabinetName":
                                // Requires the Cabinet navigation property to be present; if it is
                                // null, reading CabinetName throws.
                                values[index++] = document.Cabinet.CabinetName;
                                break;
                            case "CabinetSubPath":
                                values[index++] = document.CabinetSubPath;
                                break;
                            case "SizeOnDisk":
                                values[index++] = document.SizeOnDisk;
                                break;
                            case "DateAccessed":
                                values[index++] = document.DateAccessed;
                                break;
                            case "DateCreated":
                                values[index++] = document.DateCreated;
                                break;
                            case "DateUploaded":
                                values[index++] = document.DateUploaded;
                                break;
                            case "OwnerName":
                                // Requires Owner to be present, as with Cabinet above.
                                values[index++] = document.Owner.FullName;
                                break;
                            default:
                                // Any other column name is treated as a metadata field name,
                                // matched exactly and with case.
                                string columnName = columns[j].Name;
                                MetadataField metadataField = fields.FirstOrDefault(mf => mf.MetadataFieldName == columnName);

                                if (metadataField == null)
                                    break;

                                DocumentMetadata metadata = document.Metadata.Where(m => m.MetadataFieldId == metadataField.MetadataFieldId).FirstOrDefault();

                                // If the document has no value for the field, the slot is filled
                                // with null so later columns stay aligned.
                                if (metadata == null)
                                {
                                    values[index++] = null;
                                    break;
                                }

                                // The typed value is chosen by the field's declared type. For
                                // example, an Integer field yields IntegerValue.
                                switch (metadataField.FieldTypeEnum)
                                {
                                    case MetadataFieldTypes.String:
                                        values[index++] = metadata.StringValue;
                                        break;
                                    case MetadataFieldTypes.Integer:
                                        values[index++] = metadata.IntegerValue;
                                        break;
                                    case MetadataFieldTypes.Float:
                                        values[index++] = metadata.FloatValue;
                                        break;
                                    case MetadataFieldTypes.Boolean:
                                        values[index++] = metadata.BooleanValue;
                                        break;
                                    case MetadataFieldTypes.DateTime:
                                        values[index++] = metadata.DateTimeValue;
                                        break;
                                }
                                break;
                        }
                    }

                    // Rows are added in the order of the dequeued ids.
                    searchResult.Rows.Add(new SearchResultRow { Values = values });
                }
            }

            if (_logger != null)
                _logger.Log("[{0}] Fetched {1} documents", session.SessionId.ToString(), searchResult.Rows.Count.ToString());

            return searchResult;
        }

        #region IApi Members

        /// <summary>
        /// Checks run in a fixed order: arguments, session, write permission or licence limit, temp
        /// space, cabinet selection, index rebuild, an upload already running, and metadata. Only
        /// then is the upload state created. A request rejected before the flag is set leaves no
        /// state behind.
        /// </summary>
        public Result DocumentUploadBegin(Guid sessionId, DocumentInformation documentInformation)
        {
            if (documentInformation.Document == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            Session session = ValidateSession(sessionId);

            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (_logger != null)
                _logger.Log("[{0}] Begin Upload of {1}...", session.SessionId.ToString(), documentInformation.Document.OriginalFileName);

            // An id that is not found in the store means a new document; a found id means the
            // upload replaces an existing document.
            Document document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentInformation.Document.DocumentId));

            if (document != null)
            {
                // the only permission needed for upload is write permissions
                if (!UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Write))
                    throw new EvroNoException(ErrorMessages.NotAuthorized);
            }
            else
            {
                // Only new documents count against the licence. With a limit of 100 and 100
                // documents stored, a new upload is refused, but an existing document can still be
                // replaced.
                var count = _dataStore.Documents.GetAll().Select(d => d).Count();

                if (count >= License.MaximumDocuments)
                    throw new EvroNoException(ErrorMessages.MaximumDocumentsReached);
            }

            
            // Compares free space with the size the client declared. The data actually received is
            // measured only in DocumentUploadEnd.
            if (_fileManager.GetFreeSpace(_serverConfiguration.TempFolder) < documentInformation.Document.Size)
                throw new EvroNoException(ErrorMessages.NotEnoughTempSpace);

            var cabinets = _dataStore.Cabinets.GetAll().ToList();

            Result<Cabinet> cabinetResult = _cabinetSelector.SelectCabinet(documentInformation, _dataStore);

            if (!cabinetResult.WasSuccessful)
                throw new EvroNoException(cabinetResult.Message);

            // A document cannot be placed in a cabinet whose index is being rebuilt.
            // DocumentUploadEnd checks this again, because the rebuild state can change between
            // calls.
            IEnumerable<Guid> cabinetIds = GetCabinetsHavingIndexRebuilt();

            if (cabinetIds.Contains(cabinetResult.ReturnValue.CabinetId))
                throw new EvroNoException(ErrorMessages.IndexRebuildingOperationAborted);

            // The temp file names come only from the session id, so a session can run just one
            // upload at a time.
            if (session.IsUploading)
                throw new EvroNoException(ErrorMessages.SessionUploadInProgress);

            ValidateMetadata(documentInformation.Metadata);

            // The flag is saved before the temp files are written, so DocumentUploadData and
            // DocumentUploadEnd can rely on it.
            session.IsUploading = true;
            _dataStore.Sessions.SaveChanges();


            // The data file is the session id plus UploadExtension. The info file is the same path
            // with that extension swapped for InformationFileExtension.
            string filePath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.UploadExtension);
            string infoPath = filePath.Replace(Constants.UploadExtension, Constants.InformationFileExtension);

            try
            {
                if (!_fileManager.FolderExists(_serverConfiguration.TempFolder))
                {
                    _fileManager.CreateFolder(_serverConfiguration.TempFolder);
                }

                // Files left by an earlier abandoned upload in this session are removed, so
                // appended chunks start from an empty file.
                if (_fileManager.FileExists(filePath))
                    _fileManager.DeleteFile(filePath);

                if (_fileManager.FileExists(infoPath))
                    _fileManager.DeleteFile(infoPath);

                // The info file keeps the DocumentInformation for DocumentUploadEnd, and later
                // calls treat its presence as proof that Begin succeeded.
                if (!_fileManager.SaveDocument(infoPath, documentInformation))
                {
                    CancelSessionUpload(session);
                    throw new EvroNoException(ErrorMessages.DiskOperationFailed);
                }
            }
            catch (Exception)
            {
                // The exception thrown just above also lands here, so CancelSessionUpload runs
                // twice. That does no harm, because it only deletes files that exist.
                CancelSessionUpload(session);
                throw new EvroNoException(ErrorMessages.DiskOperationFailed);
            }

            if (_logger != null)
                _logger.Log("[{0}] Begin Upload Successful", session.SessionId.ToString());

            return new Result();
        }

        /// <summary>
        /// Appends each chunk in the order the calls arrive. There is no offset, so a repeated or
        /// missing chunk changes the file length, and the size check in DocumentUploadEnd rejects
        /// it.
        /// </summary>
        public Result DocumentUploadData(Guid sessionId, byte[] data)
        {
            if (data == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            Session session = ValidateSession(sessionId);

            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (_logger != null)
                _logger.Log("[{0}] Begin Upload of document data...", session.SessionId.ToString());
            
            if (!session.IsUploading)
                throw new EvroNoException(ErrorMessages.SessionUploadNotInProgress);


             string filePath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.UploadExtension);
            string infoPath = filePath.Replace(Constants.UploadExtension, Constants.InformationFileExtension);

            // A missing info file means the upload was cancelled or never began properly, so the
            // whole upload is dropped.
            if (!_fileManager.FileExists(infoPath))
            {
                CancelSessionUpload(session);
                throw new EvroNoException(ErrorMessages.SessionUploadFailed);
            }

            // A failed append throws away everything received so far; the client must start again
            // with DocumentUploadBegin.
            if (!_fileManager.AppendFile(filePath, data))
            {
                CancelSessionUpload(session);
                throw new EvroNoException(ErrorMessages.DiskOperationFailed);
            }

            if (_logger != null)
                _logger.Log("[{0}] Upload of document data successful", session.SessionId.ToString());

            return new Result();
        }

        /// <summary>
        /// Whatever happens, the finally block clears the upload state and removes the temp files,
        /// so a failed call to this method needs a new Begin.
        /// </summary>
        public Result DocumentUploadEnd(Guid sessionId)
        {
            Session session = ValidateSession(sessionId);

            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            try
            {
                if (_logger != null)
                    _logger.Log("[{0}] Ending Upload of document", session.SessionId.ToString());

                // This throw is inside the try block, so the finally still runs
                // CancelSessionUpload when no upload was active.
                if (!session.IsUploading)
                    throw new EvroNoException(ErrorMessages.SessionUploadNotInProgress);


                string filePath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.UploadExtension);
                string infoPath = filePath.Replace(Constants.UploadExtension, Constants.InformationFileExtension);
                string destinationPath;

                if (!_fileManager.FileExists(infoPath))
                {
                    CancelSessionUpload(session);
                    throw new EvroNoException(ErrorMessages.SessionUploadFailed);
                }

                DocumentInformation info = _fileManager.LoadDocument(infoPath);

                if (info == null)
                {
                    CancelSessionUpload(session);
                    throw new EvroNoException(ErrorMessages.SessionUploadFailed);
                }

                // A zero-byte document may arrive with no data calls at all. An empty file is
                // created so the copy below has a source. A missing file with a declared size
                // above zero is a failure.
                if (!_fileManager.FileExists(filePath))
                {
                    if (info.Document.Size > 0)
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.SessionUploadFailed);
                    }
                    else
                    {
                        _fileManager.AppendFile(filePath, new byte[0]);
                    }
                }

                // Write permission is checked again here, since the check in DocumentUploadBegin
                // was made at an earlier point in time.
                Document existingDocument = _dataStore.Documents.GetOne(new DocumentByIdQuery(info.Document.DocumentId));

                if (existingDocument != null)
                {
                    // the only permission needed for upload is write permissions
                    if (!UserHasDocumentPermission(session.UserId, existingDocument, DocumentPermissionTypes.Write))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.NotAuthorized);
                    }
                }

                // The sizes must match exactly. A declared 1000 bytes with 900 received fails, and
                // so does 1100 received.
                if (_fileManager.GetFileSize(filePath) != info.Document.Size)
                {
                    CancelSessionUpload(session);
                    throw new EvroNoException(ErrorMessages.SessionUploadMissingData);
                }

                info.Document.SizeOnDisk = _fileManager.GetFileSizeOnDisk(filePath);

                List<Cabinet> cabinets = _dataStore.Cabinets.GetAll().ToList();
                
                // For a new document, the code picks a cabinet, builds a unique server path and
                // fills in the fields the server owns.
                if (existingDocument == null)
                {
                    Result<Cabinet> cabinetResult = _cabinetSelector.SelectCabinet(info, _dataStore);

                    if (!cabinetResult.WasSuccessful)
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(cabinetResult.Message);
                    }

                    Cabinet selectedCabinet = cabinetResult.ReturnValue;

                    IEnumerable<Guid> cabinetIds = GetCabinetsHavingIndexRebuilt();

                    if (cabinetIds.Contains(selectedCabinet.CabinetId))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.IndexRebuildingOperationAborted);
                    }

                    Resolver resolver = new Resolver(_dataStore) { Document = info.Document, Metadata = info.Metadata, SessionId = sessionId };

                    // The file name comes from the configured naming pattern plus the original
                    // extension. If the pattern resolves to "abc" for "report.pdf", the name is
                    // "abc.pdf".
                    string serverFileName = resolver.ResolveString(_serverConfiguration.FileNamingPattern) + Path.GetExtension(info.Document.OriginalFileName);
                    string subPath = resolver.ResolveString(selectedCabinet.SubPathPattern);

                    string documentsRoot = Path.Combine(selectedCabinet.RootPath, Constants.DocumentsFolder);
                    string parentDirectory = Path.Combine(documentsRoot, subPath);
                    destinationPath = Path.Combine(parentDirectory, serverFileName);

                    // The resolved sub path can contain parent references or a rooted path. After
                    // normalisation, the result must still lie under the cabinet's documents root.
                    if (!IsPathInsideFolder(destinationPath, documentsRoot))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.InvalidArguments);
                    }

                    // The folder is created only when it is missing, because of short-circuit
                    // evaluation. Failing to create it aborts the upload.
                    if ((!_fileManager.FolderExists(parentDirectory)) && (!_fileManager.CreateFolder(parentDirectory)))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.DiskOperationFailed);
                    }

                    if (File.Exists(destinationPath))
                    {
                        int i = 0;

                        string checkServerFileName = serverFileName;
                        // Each try is built from the base name, not the last candidate. So
                        // "abc.pdf" becomes "abc_1.pdf", then "abc_2.pdf", until a free name is
                        // found.
                        while (File.Exists(Path.Combine(parentDirectory, checkServerFileName)))
                        {
                            checkServerFileName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(serverFileName), ++i, Path.GetExtension(serverFileName));
                        }

                        serverFileName = checkServerFileName;
                        destinationPath = Path.Combine(parentDirectory, checkServerFileName);
                    }

                    // When the client gave no id, a new one is generated and written into every
                    // metadata and permission entry so they all point to the same document.
                    if (info.Document.DocumentId == Guid.Empty)
                    {
                        info.Document.DocumentId = Guid.NewGuid();

                        if (info.Metadata != null)
                        {
                            foreach (DocumentMetadata metadata in info.Metadata)
                            {
                                metadata.DocumentId = info.Document.DocumentId;
                            }
                        }

                        if (info.Permissions != null)
                        {
                            foreach (DocumentPermission permission in info.Permissions)
                            {
                                permission.DocumentId = info.Document.DocumentId;
                            }
                        }
                    }

                    // These values are always set by the server, and they replace anything the
                    // client sent.
                    info.Document.ServerFileName = serverFileName;
                    info.Document.CabinetId = selectedCabinet.CabinetId;
                    info.Document.CabinetSubPath = subPath;
                    info.Document.DateUploaded = DateTime.Now;

                    // When no owner is given, the uploading user becomes the owner.
                    if (info.Document.OwnerId == Guid.Empty)
                    {
                        info.Document.OwnerId = session.UserId;
                    }

                    if (String.IsNullOrEmpty(info.Document.Title))
                    {
                        // With no title given, "report.pdf" gets the title "report".
                        info.Document.Title = Path.GetFileNameWithoutExtension(info.Document.OriginalFileName);
                    }

                    // Only a null list triggers the default. Each group of the uploading user gets
                    // Read access. An empty list the client sent is kept as it is, which grants no
                    // group any access.
                    if (info.Permissions == null)
                    {
                        info.Permissions = new List<DocumentPermission>();
                        // ok, we have a new document and no permissions specified
                        // we need to grant the uploading user's group read access to the document
                        var userGroups = _dataStore.Users.GetOne(new UserByIdQuery(session.UserId)).Groups;

                        foreach (Group group in userGroups)
                        {
                            info.Permissions.Add(new DocumentPermission
                            {
                                DocumentId = info.Document.DocumentId,
                                GroupId = group.GroupId,
                                Read = true,
                            });
                        }
                    }
                }
                else
                {
                    // An existing document keeps its cabinet, sub path and server file name, and
                    // the new content goes to that same location.
                    Cabinet selectedCabinet = cabinets.Where(c => c.CabinetId == existingDocument.CabinetId).FirstOrDefault();

                    if (selectedCabinet == null)
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.SessionUploadFailed);
                    }

                    IEnumerable<Guid> cabinetIds = GetCabinetsHavingIndexRebuilt();

                    if (cabinetIds.Contains(selectedCabinet.CabinetId))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.IndexRebuildingOperationAborted);
                    }

                    string parentDirectory = Path.Combine(selectedCabinet.RootPath, Constants.DocumentsFolder);
                    // A null sub path is treated as empty, which places the file directly under
                    // the documents folder.
                    string path = Path.Combine(existingDocument.CabinetSubPath ?? string.Empty, existingDocument.ServerFileName);
                    destinationPath = Path.Combine(parentDirectory, path);

                    if (!IsPathInsideFolder(destinationPath, parentDirectory))
                    {
                        CancelSessionUpload(session);
                        throw new EvroNoException(ErrorMessages.InvalidArguments);
                    }
                }

                // The temp file is the copy source; the finally block deletes it afterwards.
                if (!_fileManager.CopyFile(filePath, destinationPath))
                {
                    CancelSessionUpload(session);
                    throw new EvroNoException(ErrorMessages.DiskOperationFailed);
                }

                // Size on disk is measured again at the destination, because the value measured in
                // the temp folder may differ.
                info.Document.SizeOnDisk = _fileManager.GetFileSizeOnDisk(destinationPath);

                SaveDocument(sessionId, info);

                if (_logger != null)
                    _logger.Log("[{0}] Upload of document completed successfully", session.SessionId.ToString());
            }
            finally
            {
                // Runs on success and on every failure inside the try block.
                CancelSessionUpload(session);
            }

            return new Result();
        }

        /// <summary>
        /// Deletes both temp files on a best-effort basis, and any exception from the deletion is
        /// swallowed. The finally block always clears IsUploading and saves it, but an exception
        /// from SaveChanges still reaches the caller.
        /// </summary>
        private void CancelSessionUpload(Session session)
        {
            try
            {
                string filePath = Path.Combine(_serverConfiguration.TempFolder, session.SessionId + Constants.UploadExtension);
                string infoPath = filePath.Replace(Constants.UploadExtension, Constants.InformationFileExtension);

                if (_fileManager.FileExists(filePath))
                    _fileManager.DeleteFile(filePath);

                if (_fileManager.FileExists(infoPath))
                    _fileManager.DeleteFile(infoPath);
            }
            catch (Exception)
            {
                // we want to act silently here
                // this call is made alot and any exception is bad
            }
            finally
            {
                session.IsUploading = false;
                _dataStore.Sessions.SaveChanges();
            }
        }

        private static bool IsPathInsideFolder(string path, string folder)
        {
            // A trailing separator is added so that a folder such as "C:\docs" does not match
            // "C:\docs2\x". The folder path on its own also does not count as inside it.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The comparison ignores case, so "C:\DOCS\a.pdf" counts as inside "c:\docs".
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Allows only one download per session and requires Read permission. It copies the stored
        /// file to a temp file named after the session and refreshes the document's search index
        /// entry. IsDownloading is set only after every step succeeds, so a failure leaves the flag
        /// clear.
        /// </summary>
        public Result DocumentDownloadBegin(Guid sessionId, Guid documentId)
        {
            Session session = ValidateSession(sessionId);

            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (session.IsDownloading)
                throw new EvroNoException(ErrorMessages.SessionDownloadInProgress);


            Document document = _dataStore.Documents.GetOne(new DocumentByIdQuery(documentId));

            if (document == null)
                throw new EvroNoException(ErrorMessages.DocumentNotFound);

            if (!UserHasDocumentPermission(session.UserId, document, DocumentPermissionTypes.Read))
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(document.CabinetId));

            if (cabinet == null)
                throw new EvroNoException(ErrorMessages.CabinetNotFound);

            string documentsRoot = Path.Combine(cabinet.RootPath, Constants.DocumentsFolder);
            string filePath = Path.Combine(documentsRoot, Path.Combine(document.CabinetSubPath, document.ServerFileName));

            // The stored sub path and file name are checked again, so the resolved path must still
            // lie under the cabinet's documents root.
            if (!IsPathInsideFolder(filePath, documentsRoot))
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            if (!_fileManager.FileExists(filePath))
                throw new EvroNoException(ErrorMessages.FileNotFound);

            // Free space is checked against the document's stored size before the file is copied
            // to the temp folder.
            if (_fileManager.GetFreeSpace(_serverConfiguration.TempFolder) < document.Size)
                throw new EvroNoException(ErrorMessages.NotEnoughTempSpace);

            string tempPath = Path.Combine(_serverConfiguration.TempFolder, sessionId + Constants.DownloadExtension);

            if (!_fileManager.CopyFile(filePath, tempPath))
                throw new EvroNoException(ErrorMessages.DiskOperationFailed);


            // The document's entry in its own cabinet's index is updated using all metadata field
            // definitions.
            string indexPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);
            MetadataField[] fields = _dataStore.MetadataFields.GetAll().ToArray();
            _indexManager.UpdateDocuments(indexPath, new Document[] { document }, fields);

            // Saved after the copy, so any failure above leaves the session free to try again.
            session.IsDownloading = true;
            _dataStore.Sessions.SaveChanges();

            return new Result();
        }

        #endregion

    }
}
