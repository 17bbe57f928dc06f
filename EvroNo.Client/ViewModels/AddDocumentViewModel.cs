/*
 * Drives adding a local file as a new document, either singly or as a batch taken from the head of
 * the local batch import list. The constructor sets Location for the first file and builds the tag
 * and permission editors. Save writes an information file and a working copy into the working
 * folder, then uploads through a progress dialog. The dialog's success callback renames both files
 * to the server file name and removes the batch head. After each save, the next batch entry goes
 * through DoNextAdd, which either waits for the user or saves again at once, depending on the
 * chosen batch mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Ninject;
using EvroNo.Client.Commands;
using EvroNo.Client.Helpers;
using EvroNo.Common;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.Windows;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class AddDocumentViewModel : EditPageViewModel
    {
        #region Fields
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IFileManager _fileManager;
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private string _location;
        private string _title;
        private bool _rememberTagValues;
        /// <summary>
        /// Set by Save just before the upload, so that UploadSuccess can fetch the server's record
        /// of the same document.
        /// </summary>
        private Guid _documentId;
        private bool _isBatchProcess = false;

        private bool _batchEditSettingsAfterEachFile = false;
        private bool _batchEditSettingsAfterEachFolder = false;
        private bool _batchEditSettingsOnce = false;

        /// <summary>
        /// Folder of the last batch entry that was shown or saved. DoNextAdd compares the next
        /// entry's folder against it to count folders and, in per-folder mode, to decide whether to
        /// save without asking.
        /// </summary>
        private string _batchLastFolderProcessed = String.Empty;
        private string _batchProgressReport = String.Empty;
        private int _batchNoFilesProcessed;
        private int _batchNoFoldersProcessed;
        private int _batchNoFilesToProcess;
        private int _batchNoFoldersToProcess;

        /// <summary>
        /// Batch entries whose upload succeeded, in order. It is emptied once the batch list runs
        /// out or a single add completes.
        /// </summary>
        private List<string> _processedBatchFiles = new List<string>();
        #endregion

        #region Constructor
        public AddDocumentViewModel(string path, IApplicationData applicationData, ILocalData localData, IFileManager fileManager, IApi apiService, IWindowService windowService, bool isBatchProcess)
        {
            _applicationData = applicationData;
            _localData = localData;
            _fileManager = fileManager;
            _apiService = apiService;
            _windowService = windowService;
            _isBatchProcess = isBatchProcess;
            // Per-file mode is set before DoNextAdd runs. So the first batch entry always waits
            // for the user, instead of calling Save while the tag and permission editors are still
            // unset.
            BatchEditSettingsAfterEachFile = true;

            if (isBatchProcess)
            {
                // Totals are counted before the first DoNextAdd, so the first progress report
                // already shows them.
                CalculateBatchFilesToProcess();
                DoNextAdd(localData.BatchImportFiles.First());
            }
            else
            {
                DoNextAdd(path);
            }

            AddCancelToolbarItem();

            RememberTagValues = _applicationData.RememberTagValues;
            // With remembered values on, the editors start from the tag values stored by the
            // previous successful Save.
            TagValueEditors = RememberTagValues
                ? new ObservableCollection<TagEditorViewModel>(TagEditorHelper.CreateTagEditorViewModels(_applicationData.MetadataFields, _applicationData.LastUsedTagValues))
                : new ObservableCollection<TagEditorViewModel>(TagEditorHelper.CreateTagEditorViewModels(_applicationData.MetadataFields));
            foreach (var tag in TagValueEditors)
            {
                tag.PropertyChanged += TagOrPermissionPropertyChanged;
            }

            // Default permissions: the Users group may only read, and each group the current user
            // belongs to gets read, write and delete.
            var permissions = new List<DocumentPermission>
                                  {new DocumentPermission
                                       {GroupId = Group.UsersGroup.GroupId, Read = true}
                };
            foreach (var group in _applicationData.User.Groups)
            {
                permissions.Add(new DocumentPermission { GroupId = group.GroupId, Read = true, Write = true, Delete = true });
            }
            PermissionEditors = new ObservableCollection<PermissionEditorViewModel>(PermissionEditorHelper.CreatePermissionEditorViewModels(_applicationData.Groups, _applicationData.Users, permissions, _applicationData.User.UserId));
            foreach (var permission in PermissionEditors)
            {
                permission.PropertyChanged += TagOrPermissionPropertyChanged;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds text such as "Processing ...  file 3 of 10, folder 1 of 2  -  Invoices", with the
        /// action first and the folder name last.
        /// </summary>
        private void RefreshProgressReport(string currentFolder, string action)
        {
            BatchProgressReport = String.Format("{5} file {0} of {1}, folder {2} of {3}  -  {4}",
                                                _batchNoFilesProcessed, _batchNoFilesToProcess, _batchNoFoldersProcessed,
                                                _batchNoFoldersToProcess, currentFolder, action);
        }

        /// <summary>
        /// Entries have the form "filePath/folderName". A folder counts once per run of consecutive
        /// entries, so folders A, A, B, A give 4 files and 3 folders.
        /// </summary>
        private void CalculateBatchFilesToProcess()
        {
            _batchNoFilesToProcess = 0;
            _batchNoFoldersToProcess = 0;
            var lastFolder = String.Empty;
            var currFolder= String.Empty;
            foreach(var fileWithFoldername in _localData.BatchImportFiles)
            {
                var splitFilename = fileWithFoldername.Split('/');
                currFolder = splitFilename[1];
                if (currFolder != lastFolder)
                {
                    _batchNoFoldersToProcess++;
                    lastFolder = currFolder;
                }
                _batchNoFilesToProcess++;
            }
        }

        /// <summary>
        /// Moves the page to the next file. For a batch entry it splits off the folder, advances
        /// the processed counters and then applies the batch mode. Per file always waits for Save.
        /// Per folder saves at once while the folder is unchanged and waits at each new folder.
        /// Once saves every entry without waiting. With none of the three modes set, only Location
        /// and the counters change.
        /// </summary>
        private void DoNextAdd(string pathFolderCombination)
        {
            var currentFolder = string.Empty;

            if (IsBatchProcess)
            {
                var parts = pathFolderCombination.Split('/');
                Location = parts[0];
                currentFolder = parts[1];

                _batchNoFilesProcessed++;
                // The folder counter rises whenever this entry's folder differs from the last one
                // recorded, so the first entry of a batch counts as folder 1.
                if (currentFolder != _batchLastFolderProcessed)
                {
                    _batchNoFoldersProcessed++;
                }
            }
            else
            {
                Location = pathFolderCombination;
            }
            DisplayName = "Documents > Add";
            ImageUrl = "/Images/Medium/document.png";

            if (!IsBatchProcess)
                return;

            if (BatchEditSettingsAfterEachFile)
            {
                RefreshProgressReport(currentFolder, "Waiting for Save ... ");
                _batchLastFolderProcessed = currentFolder;
            }
            else if (BatchEditSettingsAfterEachFolder)
            {
                // If the current folder is the same as the last folder, then save it,
                // Otherwise, we are at a new folder, so don't save and instead prompt for the editing of settings:
                if (currentFolder == _batchLastFolderProcessed)
                {
                    RefreshProgressReport(currentFolder, "Processing ... ");
                    // Save uploads and then calls DoNextAdd for the following entry, so automatic
                    // saves nest one Save call per file until an entry waits or the list ends.
                    Save();
                }
                else
                {
                    RefreshProgressReport(currentFolder, "Waiting for Save ... ");
                    _batchLastFolderProcessed = currentFolder;
                }
            }
            else if (BatchEditSettingsOnce)
            {
                _batchLastFolderProcessed = currentFolder;
                RefreshProgressReport(currentFolder, "Processing ... ");
                // Same chain as the per-folder case, but with no stop at a folder change.
                Save();
            }
        }
        #endregion


        #region Public Methods
        public override void Load()
        {
            // A page opened with a path can be saved without any further edit.
            ChangesMade = !string.IsNullOrWhiteSpace(Location);
        }
        #endregion

        #region Public Properties
        public string Location
        {
            get { return _location; }
            set
            {
                UpdateProperty(ref _location, value, "Location");
                // Title follows the file name without its extension, so "C:\docs\report.pdf" gives
                // "report".
                Title = System.IO.Path.GetFileNameWithoutExtension(Location);

                // A value containing ';' is treated as a file list that ends with a separator.
                // "a.txt;b.txt;" drops its last character and splits into "a.txt" and "b.txt",
                // which the helper extracts into the working folder before the page is left.
                if (!string.IsNullOrEmpty(value) && value.Length > 1 && value.Contains(";"))
                {
                    var filenames = value.Substring(0, value.Length - 1).Split(';');
                    DragDropHelper.ExtractFilesFromList(_fileManager, _localData.WorkingFolder, filenames, _localData, _windowService);
                    OnShowLastPage();
                }
            }
        }

        public string BatchProgressReport
        {
            get { return _batchProgressReport; }
            set
            {
                UpdateProperty(ref _batchProgressReport, value, "BatchProgressReport");
            }
        }

        public string Title
        {
            get { return _title; }
            set { UpdateProperty(ref _title, value, "Title"); }
        }

        public bool IsBatchProcess
        {
            get { return _isBatchProcess; }
            set { UpdateProperty(ref _isBatchProcess, value, "IsBatchProcess"); }
        }

        public bool RememberTagValues
        {
            get { return _rememberTagValues; }
            set { UpdateProperty(ref _rememberTagValues, value, "RememberTagValues"); }
        }

        public bool BatchEditSettingsAfterEachFile
        {
            get { return _batchEditSettingsAfterEachFile; }
            set
            {
                UpdateProperty(ref _batchEditSettingsAfterEachFile, value, "BatchEditSettingsAfterEachFile");
            }
        }

        public bool BatchEditSettingsAfterEachFolder
        {
            get { return _batchEditSettingsAfterEachFolder; }
            set
            {
                UpdateProperty(ref _batchEditSettingsAfterEachFolder, value, "BatchEditSettingsAfterEachFolder");
            }
        }

        public bool BatchEditSettingsOnce
        {
            get { return _batchEditSettingsOnce; }
            set
            {
                UpdateProperty(ref _batchEditSettingsOnce, value, "BatchEditSettingsOnce");
            }
        }

        public ObservableCollection<TagEditorViewModel> TagValueEditors { get; private set; }

        public ObservableCollection<PermissionEditorViewModel> PermissionEditors { get; set; }
        #endregion

        #region Events
        private void TagOrPermissionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any editor change counts as an edit, except a change to PopupIsOpen.
            if (e.PropertyName != "PopupIsOpen")
                ChangesMade = true;
        }
        #endregion

        #region Protected Methods
        protected override bool CanSave()
        {
            // Saving needs an edit, a non-blank path to an existing file, and every tag editor
            // valid.
            return ChangesMade && !string.IsNullOrWhiteSpace(Location) && File.Exists(Location)
                   && TagValueEditors.All(t => t.IsValid);
        }

        /// <summary>
        /// Every path ends at return false. Success and failure reach the user through
        /// UploadSuccess, UploadFailed or the catch block below.
        /// </summary>
        protected override bool Save()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Location))
                    return false;
                // A missing file ends in the catch block as an "Upload Failed" message.
                if (!_fileManager.FileExists(Location))
                    throw new EvroNoException("File not found: " + Location);

                //Create the document information
                var documentInformation = new DocumentInformation
                {
                    Document = new Document
                    {
                        Title = Title,
                        OriginalFileName = System.IO.Path.GetFileName(Location),
                        Size = _fileManager.GetFileSize(Location),
                        ClientName = Environment.MachineName,
                        OwnerId = _applicationData.User.UserId,
                        DateUploaded = DateTime.Now,
                        DateAccessed = DateTime.Now,
                        DateCreated = _fileManager.GetDateCreated(Location),
                        DateModified = _fileManager.GetDateModified(Location)
                    }
                };

                //Populate Information Tab Metadata
                documentInformation.Metadata =
                    TagEditorHelper.CreateDocumentMetadata(documentInformation.Document.DocumentId,
                                                           TagValueEditors);

                //Populate Information permissions
                documentInformation.Permissions =
                     PermissionEditorHelper.CreateDocumentPermissions(
                         documentInformation.Document.DocumentId,
                         PermissionEditors);

                //Save information file
                var documentPath = System.IO.Path.Combine(_localData.WorkingFolder,
                                                          documentInformation.Document.OriginalFileName);
                // The information file sits beside the working copy under the original file name
                // plus the information extension. For example, "C:\in\a.pdf" with working folder
                // "C:\work" gives a copy at "C:\work\a.pdf" and an information file at that path
                // plus the extension.
                var infoFilePath = documentPath + Constants.InformationFileExtension;
                if (!_fileManager.SaveDocument(infoFilePath, documentInformation))
                    throw new EvroNoException("Failed to create information file in working folder: " + infoFilePath);

                //Copy document to working folder
                if (System.IO.Path.GetDirectoryName(Location) != _localData.WorkingFolder)
                {
                    // The file is copied only when its directory string differs from
                    // WorkingFolder, so a file already in the working folder is used where it is.
                    if (!_fileManager.CopyFile(Location, documentPath))
                        throw new EvroNoException("Failed to copy document to working folder: " + documentPath);
                }

                //Store last saved values in case user wants them remembered for next doc
                _applicationData.RememberTagValues = RememberTagValues;
                if (RememberTagValues)
                {
                    // This metadata becomes the starting tag values of the next add page while
                    // remembering stays on.
                    _applicationData.LastUsedTagValues = documentInformation.Metadata;
                }

                _documentId = documentInformation.Document.DocumentId;
                // UploadSuccess takes the head entry off the batch list, so finding it still at the
                // head afterwards means this file failed.
                var batchEntry = IsBatchProcess ? _localData.BatchImportFiles.FirstOrDefault() : null;
                var window = new TransferProgressWindow();
                var vm =
                    App.Kernel.Get<TransferProgressViewModel>();
                vm.Upload(new[] { documentInformation }, UploadSuccess);
                // The batch check below runs after ShowDialog returns.
                _windowService.ShowDialog(window, vm);

                // On failure the entry is still at the head, or this is skipped by the exception, so
                // a batch stops at the failing file; a single add never moves on to a batch entry.
                if (IsBatchProcess && _localData.BatchImportFiles != null && _localData.BatchImportFiles.Count > 0
                    && _localData.BatchImportFiles.First() != batchEntry)
                {
                    DoNextAdd(_localData.BatchImportFiles.First());
                }
            }
            catch (Exception ex)
            {
                // Any exception above, including the not-found and failed-copy cases, ends as an
                // "Upload Failed" message, and the batch stops at this entry.
                UploadFailed(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Upload callback: re-reads the document from the server, then renames the local working
        /// files to the server file name.
        /// </summary>
        private void UploadSuccess()
    {
        var result = _apiService.GetDocumentInformation(_applicationData.SessionId, _documentId);
            // On failure the files keep their original names and the batch head stays in place, so
            // Save does not move on.
            if (!result.WasSuccessful)
            {
                UploadFailed(result.Message);
                return;
            }
            var information = result.ReturnValue;
            var originalPath = System.IO.Path.Combine(_localData.WorkingFolder, information.Document.OriginalFileName);
            var infoPath = originalPath + Constants.InformationFileExtension;
            var renamedPath = System.IO.Path.Combine(_localData.WorkingFolder, information.Document.ServerFileName);
            var renamedInfoPath = renamedPath + Constants.InformationFileExtension;


            //Save the new information file AS the populated server file, delete the original infoFile
            _fileManager.SaveDocument(infoPath, information);
            _fileManager.CopyFile(infoPath,
                                  renamedInfoPath);
            _fileManager.DeleteFile(infoPath);
            _fileManager.SetDateCreated(renamedInfoPath,
                                        information.Document.DateCreated);
            _fileManager.SetDateModified(renamedInfoPath,
                                         information.Document.DateModified);

            //Move the document to the new server file, delete the original
            _fileManager.CopyFile(originalPath, renamedPath);
            _fileManager.DeleteFile(originalPath);
            _fileManager.SetDateCreated(renamedPath,
                                        information.Document.DateCreated);
            _fileManager.SetDateModified(renamedPath,
                                         information.Document.DateModified);

            if (IsBatchProcess && (_localData.BatchImportFiles != null && _localData.BatchImportFiles.Count > 0))
            {
                // The finished entry is moved off the head of the batch list; Save watches for
                // this change to start the next entry.
                _processedBatchFiles.Add(_localData.BatchImportFiles.First());
                _localData.BatchImportFiles.Remove(_localData.BatchImportFiles.First());
            }

            // A single add, or the last batch entry, returns to the previous page.
            if (!IsBatchProcess || _localData.BatchImportFiles.Count == 0)
            {
                _processedBatchFiles.Clear();
                OnShowLastPage();
            }
        }

        private void UploadFailed(string message)
        {
            _windowService.ShowMessage(message, "Upload Failed");
        }
        #endregion

        #region Indexing
        /// <summary>
        /// Validation for Location: blank gives LocationRequired, longer than MaximumLocationLength
        /// gives LocationTooLong, and otherwise the result is an empty string. Other columns go to
        /// the base class.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Location":
                        if (string.IsNullOrWhiteSpace(Location))
                            return ErrorMessages.LocationRequired;
                        if (Location.Length > Constants.MaximumLocationLength)
                            return ErrorMessages.LocationTooLong;
                        break;
                    default:
                        return base[columnName];
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
