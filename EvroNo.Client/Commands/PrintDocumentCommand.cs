/*
 * Makes sure each selected document has a current local copy in the working folder and then asks
 * the shell to print each file with the handler registered for its type. Execute builds
 * _printDocuments from files that are already current and from the callback passed to the download
 * dialog. PrintDocuments reads that list only after the dialog returns. Rows whose path would
 * leave the working folder, or whose information lookup fails, are skipped with no message, and if
 * nothing is collected nothing is printed.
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
    public class PrintDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;
        /// <summary>
        /// Cleared at the start of each Execute, so only this run's files are printed.
        /// </summary>
        private List<string> _printDocuments = new List<string>();

        public PrintDocumentCommand(IApplicationData applicationData, ILocalData localData, IWindowService windowService, IApi apiService)
        {
            _applicationData = applicationData;
            _localData = localData;
            _windowService = windowService;
            _apiService = apiService;
        }

        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                // The parameter must be a SearchResultRowBase array; any other non-null type makes
                // this cast throw.
                var documents = (SearchResultRowBase[])parameter;
                _printDocuments.Clear();
                if (!Directory.Exists(_localData.WorkingFolder))
                {
                    Directory.CreateDirectory(_localData.WorkingFolder);
                }

                var documentsToDownload = new List<Guid>();
                var documentsPaths = new List<string>();
                foreach (var document in documents)
                {
                    // Path.Combine returns a rooted ServerFilename unchanged, so the check below
                    // is what keeps rooted names and names using ".." inside the working folder.
                    var localFile = Path.Combine(_localData.WorkingFolder, document.ServerFilename);
                    if (!IsInsideFolder(_localData.WorkingFolder, localFile))
                    {
                        continue;
                    }
                    var result = _apiService.GetDocumentInformation(_applicationData.SessionId, document.DocumentId);

                    if (result.WasSuccessful)
                    {
                        var docInfo = result.ReturnValue;
                        // A file is reused only when it exists and Helper does not report it out
                        // of date against the server's DateModified; otherwise it is queued for
                        // download.
                        if (File.Exists(localFile) &&
                            EvroNo.Common.Helper.LocalFileIsOutOfDate(localFile, result.ReturnValue.Document.DateModified) == false)
                        {
                            _printDocuments.Add(localFile);
                            _apiService.TouchDocument(_applicationData.SessionId, docInfo.Document.DocumentId);
                        }

                        else
                        {
                            documentsToDownload.Add(document.DocumentId);
                            documentsPaths.Add(localFile);
                        }
                    }
                }

                if (documentsToDownload.Count > 0)
                {
                    var window = new TransferProgressWindow();
                    var viewModel = App.Kernel.Get<TransferProgressViewModel>();
                    // The callback pairs documentsPaths[i] with documentsToDownload[i]; both are
                    // appended together in the loop above, so their indexes match.
                    viewModel.Download(documentsToDownload, () =>
                         {
                             for (var index = 0; index < documentsPaths.Count; index++)
                             {
                                 _printDocuments.Add(documentsPaths[index]);
                                 _apiService.TouchDocument(_applicationData.SessionId, documentsToDownload[index]);
                             }
                         });

                    _windowService.ShowDialog(window, viewModel);
                }

                // PrintDocuments runs after the dialog returns, so a downloaded file is printed
                // only if the callback has added it by then.
                PrintDocuments();
            }
        }

        private void PrintDocuments()
        {
            try
            {
                foreach (string printDocument in _printDocuments)
                {
                    if (printDocument != null)
                    {                        
                        ProcessStartInfo info = new ProcessStartInfo();
                        // A verb is used only when the shell starts the file, so UseShellExecute
                        // must stay true.
                        info.UseShellExecute = true;
                        // The "Print" verb uses the handler registered for the file type. A type
                        // with no such handler throws, and the catch then skips every later file
                        // and tells the user.
                        info.Verb = "Print";

                        info.FileName = printDocument;

                        info.CreateNoWindow = true;
                        info.WindowStyle = ProcessWindowStyle.Hidden;
                        // The using disposes the returned Process at once, so this loop does not
                        // wait for printing to finish; if Process.Start returns null, the using
                        // accepts it.
                        using (Process.Start(info))
                        {
                        }
                    }
     
                }
            }
            catch (System.Exception ex)
            {
                _windowService.ShowMessage(string.Format("An error occurred whilst attempting to print the documents:\n\n{0}", ex.Message), "Print Failed");
            }
        }

        /// <summary>
        /// True only when the full path lies under the folder with one trailing separator added,
        /// compared without regard to case, so "C:\wx\a.doc" is not treated as inside "C:\w". An
        /// empty folder means the current directory, and an invalid path gives false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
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
