/*
 * Makes sure each selected document has a current local copy in the working folder, and downloads
 * any that are missing or stale through a TransferProgressWindow. Unlike the other document
 * commands it keeps no list of paths and passes no completion callback, so Execute simply ends
 * once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using EvroNo.Client.General;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;
using EvroNo.Client.Windows;
using EvroNo.Client.ViewModels;
using Ninject;

namespace EvroNo.Client.Commands
{
    public class PreviewDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;

        public PreviewDocumentCommand(IApplicationData applicationData, ILocalData localData, IWindowService windowService, IApi apiService)
        {
            _applicationData = applicationData;
            _localData = localData;
            _windowService = windowService;
            _apiService = apiService;
        }

        public void Execute(object parameter)
        {
            // A null parameter does nothing.
            if (parameter == null)
            {
                return;
            }

            // The parameter must be a SearchResultRowBase array; any other non-null type makes
            // this cast throw.
            var documents = (SearchResultRowBase[])parameter;

            if (!Directory.Exists(_localData.WorkingFolder))
            {
                Directory.CreateDirectory(_localData.WorkingFolder);
            }

            var documentsToDownload = new List<Guid>();
            foreach (var document in documents)
            {
                var localFile = Path.Combine(_localData.WorkingFolder, document.ServerFilename);
                // Path.Combine returns a rooted ServerFilename unchanged, so this check is what
                // drops rows whose path would leave the working folder.
                if (!IsInsideFolder(_localData.WorkingFolder, localFile))
                {
                    continue;
                }
                // A failed lookup skips the row silently.
                var result = _apiService.GetDocumentInformation(_applicationData.SessionId, document.DocumentId);

                if (result.WasSuccessful)
                {
                    // A row is queued only when its file is missing or Helper reports it out of
                    // date against the server's DateModified; a current copy needs no action.
                    if (File.Exists(localFile) &&
                        EvroNo.Common.Helper.LocalFileIsOutOfDate(localFile, result.ReturnValue.Document.DateModified) == false)
                    {
                    }
                    else
                    {
                        documentsToDownload.Add(document.DocumentId);
                    }
                }
            }

            if (documentsToDownload.Count > 0)
            {
                var window = new TransferProgressWindow();
                var viewModel = App.Kernel.Get<TransferProgressViewModel>();
                // null is passed as the callback, so nothing is recorded when the downloads
                // finish.
                viewModel.Download(documentsToDownload, null);

                _windowService.ShowDialog(window, viewModel);
            }
        }

        private static void ShellOut(string path)
        {
            try
            {
                var prc = new Process
                {
                    EnableRaisingEvents = false,
                    StartInfo =
                        {
                            FileName = path,
                            WindowStyle = ProcessWindowStyle.Normal,
                            ErrorDialog = false
                        }
                };

                prc.Start();
            }
            catch (Exception)
            {

             
            }
        }

        /// <summary>
        /// Internal, so other code in this assembly can use the same test. It returns true only
        /// when the full path lies under the folder plus one trailing separator, compared without
        /// regard to case; "C:\w\..\a.doc" resolves to "C:\a.doc" and fails. An empty folder means
        /// the current directory, and an invalid path returns false.
        /// </summary>
        internal static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool CanExecute(object parameter)
        {
            // Returns false for every parameter, so WPF controls bound to this command are shown
            // as disabled.
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
