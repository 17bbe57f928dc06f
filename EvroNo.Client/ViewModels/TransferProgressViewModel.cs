/*
 * Moves documents between the server and the local working folder on a background worker, showing
 * the current file name, byte counts and a percentage. Download or Upload stores the success and
 * failure callbacks, attaches the matching work handler and the shared completion handler, and
 * starts the worker with the document list as its argument. Each document moves in blocks of
 * Constants.FileTransferBlockSize between begin and end calls on the server session. A failure
 * shows a message box and rethrows, so the completion handler sees the error, deletes leftover
 * temporary files, closes the window and calls the right callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using EvroNo.Client.Commands;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class TransferProgressViewModel 
        : WindowViewModel
    {
        private readonly IApi _apiService;
        private readonly IFileManager _fileManager;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        /// <summary>
        /// The worker supports cancellation. CancelTransfer only raises its pending flag, and the
        /// transfer loops check that flag between blocks.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Download or Upload sets these, and BackgroundWorkerCompleted calls one of them once.
        /// Either can be null.
        /// </summary>
        private Action _successAction;
        private Action<string> _failureAction;

        public TransferProgressViewModel(IApplicationData applicationData, ILocalData localData, IApi apiService, IFileManager fileManager, IWindowService windowService)
        {
            _applicationData = applicationData;
            _localData = localData;
            _apiService = apiService;
            _fileManager = fileManager;
            _windowService = windowService;

            _backgroundWorker = new BackgroundWorker {WorkerSupportsCancellation = true};
            
            CancelCommand = new RelayCommand(fn => { CancelTransfer(); });
        }

        public ICommand CancelCommand { get; private set; }

        private string _filename;
        public string Filename
        {
            get { return _filename; }
            private set { UpdateProperty(ref _filename, value, "Filename"); }
        }

        private string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            private set { UpdateProperty(ref _progressText, value, "ProgressText"); }
        }

        private double _totalBytes;
        public double TotalBytes
        {
            get { return _totalBytes; }
            private set { UpdateProperty(ref _totalBytes, value, "TotalBytes"); }
        }

        /// <summary>
        /// A fraction from 0 to 1, formatted with P0 in the progress text. For example, 512 of 2048
        /// bytes gives 0.25, shown as 25 percent. A TotalBytes of zero gives 0 instead of dividing
        /// by zero.
        /// </summary>
        public double Percentage
        {
            get { return TotalBytes == 0 ? 0 : BytesTransferred / TotalBytes; }
        }

        private double _bytesTransferred;
        public double BytesTransferred
        {
            get { return _bytesTransferred; }
            private set { UpdateProperty(ref _bytesTransferred, value, "BytesTransferred"); }
        }

        public void Download(IEnumerable<Guid> documentIds, Action onSuccess)
        {
            Download(documentIds, onSuccess, null);
        }

        /// <summary>
        /// documentIds is counted here for the window title and enumerated again by the worker,
        /// which receives it as e.Argument.
        /// </summary>
        public void Download(IEnumerable<Guid> documentIds, Action onSuccess, Action<string> onFailure)
        {
            DisplayName = "Download Document" + (documentIds.Count() > 1 ? "s" : "");
            _successAction = onSuccess;
            _failureAction = onFailure;

            _backgroundWorker.DoWork += BackgroundWorkerDoWorkDownload;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorkerCompleted;
            _backgroundWorker.RunWorkerAsync(documentIds);
        }

        public void Upload(IEnumerable<DocumentInformation> documentInformations, Action onSuccess)
        {
            Upload(documentInformations, onSuccess, null);
        }

        public void Upload(IEnumerable<DocumentInformation> documentInformations, Action onSuccess, Action<string> onFailure)
        {
            DisplayName = "Upload Document" + (documentInformations.Count() > 1 ? "s" : "");
            _successAction = onSuccess;
            _failureAction = onFailure;

            _backgroundWorker.DoWork += BackgroundWorkerDoWorkUpload;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorkerCompleted;
            _backgroundWorker.RunWorkerAsync(documentInformations);
        }

        public void CancelTransfer()
        {
            _backgroundWorker.CancelAsync();
        }

        private void BackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The transfer counts as successful only if it was not cancelled through e.Cancel and
            // did not end with an exception.
            var wasSuccessful = !e.Cancelled && e.Error == null;

            //Attempt to remove temporary files
            try
            {
                //Remove information file
                if (!string.IsNullOrWhiteSpace(_tempInformationPath))
                {
                    // These fields hold only the paths of the last document the download loop
                    // reached. After a finished download those files have already been deleted, so
                    // FileExists finds nothing to remove.
                    if (_fileManager.FileExists(_tempInformationPath))
                    {
                        _fileManager.DeleteFile(_tempInformationPath);
                    }
                }

                //Remove document file
                if (!string.IsNullOrWhiteSpace(_tempDocumentPath))
                {
                    if (_fileManager.FileExists(_tempDocumentPath))
                    {
                        _fileManager.DeleteFile(_tempDocumentPath);
                    }                    
                }
            }
            catch (Exception)
            {
            }

            // Cleanup errors are swallowed above, so closing and the callback always follow. The
            // window closes before either callback runs.
            OnClose(wasSuccessful);

            if (wasSuccessful)
            {
                if (_successAction != null)
                {
                    _successAction();
                }
            }
            else
            {
                if(_failureAction != null)
                {
                    // The failure text is 'Cancelled' for a cancellation; otherwise it is the
                    // worker's exception message.
                    _failureAction(e.Cancelled ? "Cancelled" : e.Error == null ? "Unknown error" : e.Error.Message);
                }
            }
        }

        private void BackgroundWorkerDoWorkDownload(object sender, DoWorkEventArgs e)
        {
            try
            {
                var documentIds = (IEnumerable<Guid>) e.Argument;

                var worker = sender as BackgroundWorker;
                if (worker == null)
                {
                    return;
                }

                foreach (var documentId in documentIds)
                {
                    // Each document gets new temporary paths. Its information is saved first, then
                    // its data is pulled block by block into the temporary document file. Only
                    // after the server download has ended are both files copied into the working
                    // folder.
                    _tempInformationPath = _fileManager.GetTempFilename();
                    _tempDocumentPath = _fileManager.GetTempFilename();

                    var infoResult = _apiService.GetDocumentInformation(_applicationData.SessionId, documentId);
                    if (!infoResult.WasSuccessful)
                    {
                        throw new EvroNoException("Failed to get document information: " + infoResult.Message);
                    }
                    var documentInformation = infoResult.ReturnValue;
                    Filename = documentInformation.Document.ServerFileName;
                    // Progress is reset for each document, so the byte counts and the percentage
                    // describe the current file only.
                    BytesTransferred = 0;
                    TotalBytes = documentInformation.Document.Size;
                    ProgressText = string.Format("{0:N0}/{1:N0} bytes ({2:P0})", BytesTransferred, TotalBytes, Percentage);
                    BytesTransferred = 0;

                    // The information record is written to its own temporary file before any data
                    // is requested.
                    if (!_fileManager.SaveDocument(_tempInformationPath, documentInformation))
                    {
                        throw new EvroNoException("Failed to save document information");
                    }

                    var beginResult = _apiService.DocumentDownloadBegin(_applicationData.SessionId, documentId);
                    if (!beginResult.WasSuccessful)
                    {
                        throw new EvroNoException("Failed to begin download: " + beginResult.Message);
                    }

                    var offset = 0;
                    // download starts at -1 only so the loop is entered. The loop ends on an empty
                    // block, on a block shorter than FileTransferBlockSize, or on cancellation.
                    // With a block size of B, a file of 2.5B arrives as B, B and 0.5B, and the
                    // short block breaks the loop. A file of exactly 2B needs a third call, which
                    // returns zero bytes.
                    var download = -1;
                    while (download != 0 && !worker.CancellationPending)
                    {
                        var downloadResult = _apiService.DocumentDownloadData(_applicationData.SessionId, offset, Constants.FileTransferBlockSize);
                        if (!downloadResult.WasSuccessful)
                        {
                            throw new EvroNoException("Failed to download data: " + downloadResult.Message);
                        }
                        download = downloadResult.ReturnValue.Length;
                        _fileManager.AppendFile(_tempDocumentPath, downloadResult.ReturnValue);
                        offset += download;

                        BytesTransferred += download;
                        ProgressText = string.Format("Downloaded {0:N0} of {1:N0} bytes ({2:P0})", BytesTransferred, TotalBytes, Percentage);

                        if (download < Constants.FileTransferBlockSize) break;
                    }

                    // End is always called, even after cancellation, and by the catch below after a
                    // failure, so the server-side download is closed before returning.
                    var endResult = _apiService.DocumentDownloadEnd(_applicationData.SessionId);

                    // The cancellation check comes after the end call, so a cancelled download is
                    // still closed on the server. Its temporary files are left for
                    // BackgroundWorkerCompleted to delete.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (!endResult.WasSuccessful)
                    {
                        throw new EvroNoException("Failed to end download: " + endResult.Message);
                    }

                    // GetWorkingFolderPath throws if the server file name would resolve outside
                    // the working folder, which sends control to the catch below.
                    var filename = GetWorkingFolderPath(documentInformation.Document.ServerFileName);
                    // The information file sits next to the document, named by adding
                    // Constants.InformationFileExtension to the document path.
                    var informationFilename = filename + Constants.InformationFileExtension;

                    //Move the temporary files into the working folder
                    _fileManager.CopyFile(_tempInformationPath, informationFilename);
                    _fileManager.DeleteFile(_tempInformationPath);

                    _fileManager.SetDateCreated(informationFilename, documentInformation.Document.DateCreated);
                    _fileManager.SetDateModified(informationFilename, documentInformation.Document.DateModified);

                    // The dates are set after each copy, so both files carry the server's created
                    // and modified times.
                    _fileManager.CopyFile(_tempDocumentPath, filename);
                    _fileManager.DeleteFile(_tempDocumentPath);

                    _fileManager.SetDateCreated(filename, documentInformation.Document.DateCreated);
                    _fileManager.SetDateModified(filename, documentInformation.Document.DateModified);

                    // Only allow editing if Edit permissions exist
                    var flags = Helper.GetDocumentFlags(_applicationData.User.UserId, _applicationData.User.Groups, documentInformation.Document, documentInformation.Permissions);
                    // Helper.GetDocumentFlags works out the current user's rights from the
                    // document, its permissions and the user's groups. Without the Write bit, the
                    // local copy is marked read-only.
                    if((flags & DocumentFlags.Write) != DocumentFlags.Write)
                    {
                        _fileManager.SetReadOnly(filename, true);
                    }
                }
            }
            catch(Exception ex)
            {
                // With no download open, as when the failure came before the begin, this just fails.
                _apiService.DocumentDownloadEnd(_applicationData.SessionId);
                // The message box is shown from the worker thread. The rethrow then makes the
                // exception e.Error in BackgroundWorkerCompleted, which reports it through the
                // failure callback.
                _windowService.ShowMessage(
                    string.Format("An error occurred whilst attempting to download a document from the {0} server:" + "\n\n" + "{1}", Constants.ProductName, ex.Message),
                    string.Format("{0} Download Failed", Constants.ProductName),
                    GenericMessageBoxButton.Ok,
                    GenericMessageBoxIcon.Error);

                throw;
            }
        }

        private void BackgroundWorkerDoWorkUpload(object sender, DoWorkEventArgs e)
        {
            // Declared outside the try so the catch can name the file. It is still empty if the
            // failure comes before the first path is resolved.
            string filename = string.Empty;
            try
            {
                var documentInformations = (IEnumerable<DocumentInformation>) e.Argument;

                var worker = sender as BackgroundWorker;
                if (worker == null)
                {
                    return;
                }

                foreach (var documentInformation in documentInformations)
                {
                    // OriginalFileName is required because it is the fallback name for finding the
                    // local file.
                    if(string.IsNullOrWhiteSpace(documentInformation.Document.OriginalFileName))
                    {
                        throw new EvroNoException("Can not upload document due to invalid document information: No Original Filename specified.");
                    }

                    // Check for server filename first
                    if(string.IsNullOrWhiteSpace(documentInformation.Document.ServerFileName))
                    {
                        filename = GetWorkingFolderPath(documentInformation.Document.OriginalFileName);
                    }
                    else
                    {
                        // The server name is used only if a file with that name exists in the
                        // working folder; otherwise the original name is used.
                        filename = GetWorkingFolderPath(documentInformation.Document.ServerFileName);
                        if(!_fileManager.FileExists(filename))
                        {
                            filename = GetWorkingFolderPath(documentInformation.Document.OriginalFileName);
                        }
                    }
                    
                    // A document whose resolved file does not exist is skipped, with no transfer
                    // and no error.
                    if (_fileManager.FileExists(filename))
                    {
                        // Size and SizeOnDisk are read from the local file before
                        // DocumentUploadBegin sends the document information to the server.
                        documentInformation.Document.Size = _fileManager.GetFileSize(filename);
                        documentInformation.Document.SizeOnDisk = _fileManager.GetFileSizeOnDisk(filename);

                        Filename = Path.GetFileName(filename);
                        BytesTransferred = 0;
                        TotalBytes = documentInformation.Document.Size;
                        ProgressText = string.Format("{0:N0}/{1:N0} bytes ({2:P0})", BytesTransferred, TotalBytes, Percentage);
                        BytesTransferred = 0;

                        var beginResult = _apiService.DocumentUploadBegin(_applicationData.SessionId, documentInformation);
                        if (!beginResult.WasSuccessful)
                        {
                            throw new EvroNoException("Failed to begin upload: " + beginResult.Message);
                        }

                        // One block-sized buffer is reused for every read, and any read shorter
                        // than a block is treated as the last one. Its bytes are copied into an
                        // array of exact length, so no bytes left over from the previous block are
                        // sent. With block size B, a file of 1.5B is sent as the full buffer and
                        // then a 0.5B copy. An empty file sends no data but still gets the begin
                        // and end calls.
                        var data = new byte[Constants.FileTransferBlockSize];
                        using (var input = File.Open(filename, FileMode.Open, FileAccess.Read))
                        {
                            var length = input.Read(data, 0, Constants.FileTransferBlockSize);
                            while (length > 0 && !worker.CancellationPending)
                            {
                                Result uploadResult;
                                if (length < Constants.FileTransferBlockSize)
                                {
                                    var buffer = new byte[length];
                                    Array.Copy(data, buffer, length);
                                    uploadResult = _apiService.DocumentUploadData(_applicationData.SessionId, buffer);
                                }
                                else
                                {
                                    uploadResult = _apiService.DocumentUploadData(_applicationData.SessionId, data);
                                }

                                if (!uploadResult.WasSuccessful)
                                {
                                    throw new EvroNoException("Failed to upload data: " + uploadResult.Message);
                                }
                                BytesTransferred += length;
                                ProgressText = string.Format("Uploaded {0:N0} of {1:N0} bytes ({2:P0})", BytesTransferred, TotalBytes, Percentage);

                                if (length < Constants.FileTransferBlockSize) break;

                                length = input.Read(data, 0, Constants.FileTransferBlockSize);
                            }
                        }

                        // End is called even after cancellation, and by the catch below after a
                        // failure, so the server session is closed.
                        var endResult = _apiService.DocumentUploadEnd(_applicationData.SessionId);

                        // As in the download, the end call comes before the cancellation check, so
                        // the server upload is closed either way.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        if (!endResult.WasSuccessful)
                        {
                            throw new EvroNoException("Failed to end upload: " + endResult.Message);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // With no upload open, as when the failure came before the begin, this just fails.
                _apiService.DocumentUploadEnd(_applicationData.SessionId);
                _windowService.ShowMessage(
                    string.Format("An error occurred whilst attempting to upload '{0}' to the {1} server:" + "\n\n" + "{2}", filename, Constants.ProductName, ex.Message),
                    string.Format("{0} Upload Failed", Constants.ProductName),
                    GenericMessageBoxButton.Ok,
                    GenericMessageBoxIcon.Error);

                throw;
            }
        }
        
        /// <summary>
        /// Resolves a file name inside the local working folder and rejects names that escape it.
        /// The check resolves against the full working-folder path, or the current directory when
        /// none is set. It requires the result to start with that folder plus a trailing separator,
        /// ignoring case; the separator stops a sibling folder such as Docs2 from matching Docs.
        /// With working folder C:\Docs, 'a.txt' passes and returns C:\Docs\a.txt, while '..\a.txt'
        /// resolves to C:\a.txt and throws. The returned path is the plain combination, not the
        /// normalised full path.
        /// </summary>
        private string GetWorkingFolderPath(string name)
        {
            var workingFolder = _localData.WorkingFolder;
            var path = Path.Combine(workingFolder ?? string.Empty, name);
            var folder = string.IsNullOrEmpty(workingFolder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(workingFolder);
            var prefix = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(folder, name));
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new EvroNoException("Invalid document filename: " + name);
            }
            return path;
        }

        #region Temporary file storage
        /// <summary>
        /// Temporary paths for the document being downloaded, replaced on each pass of the download
        /// loop and read by BackgroundWorkerCompleted for cleanup. The upload worker never sets
        /// them.
        /// </summary>
        private string _tempInformationPath;
        private string _tempDocumentPath;
        #endregion

    }
}
