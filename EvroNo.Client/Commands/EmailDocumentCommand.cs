/*
 * Takes an array of search-result rows, makes sure each document has a current local copy in the
 * working folder, and opens a new mail item with those files attached. Execute fills the shared
 * _attachments field in two ways: files that are already current are added at once, and the rest
 * are queued for a download dialog whose callback adds them. EmailDocuments reads that field after
 * the dialog returns, so it attaches only what has been added by then. A row is dropped without a
 * message when its path would leave the working folder or its information lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using EvroNo.Client.General;
using Microsoft.CSharp;
using System.Windows.Resources;
using System.Windows.Interop;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;
using EvroNo.Client.Windows;
using EvroNo.Client.ViewModels;
using EvroNo.Common;
using System.Security.Cryptography;
using Ninject;

namespace EvroNo.Client.Commands
{
    public class EmailDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;
        /// <summary>
        /// Cleared at the start of each Execute, so only this run's files are attached.
        /// </summary>
        private List<string> _attachments = new List<string>();

        public EmailDocumentCommand(IApplicationData applicationData, ILocalData localData, IWindowService windowService, IApi apiService)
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
                _attachments.Clear();

                if (!Directory.Exists(_localData.WorkingFolder))
                {
                    Directory.CreateDirectory(_localData.WorkingFolder);
                }

                // Both lists are filled together below, so index i in one matches index i in the
                // other, and the download callback relies on that pairing.
                var documentsToDownload = new List<Guid>();
                var documentsPaths = new List<string>();
                foreach (var document in documents)
                {
                    // Path.Combine returns ServerFilename unchanged when it is rooted, so the next
                    // check is what keeps rooted names, and names using "..", out of the working
                    // folder.
                    var localFile = System.IO.Path.Combine(_localData.WorkingFolder, document.ServerFilename);
                    if (!IsInsideFolder(_localData.WorkingFolder, localFile))
                    {
                        continue;
                    }
                    // A failed lookup drops the row with no message and no attachment.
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
                            _attachments.Add(localFile);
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
                    viewModel.Download(documentsToDownload, () =>
                    {
                        for (var index = 0; index < documentsPaths.Count; index++)
                        {
                            _attachments.Add(documentsPaths[index]);
                            _apiService.TouchDocument(_applicationData.SessionId, documentsToDownload[index]);
                        }
                    });

                    // EmailDocuments runs after ShowDialog returns, so downloaded files are
                    // attached only if the callback has run by then.
                    _windowService.ShowDialog(window, viewModel);
                }

                EmailDocuments();
            }
        }

        private void EmailDocuments()
        {
            try
            {
                // The class id is resolved to a COM type; if nothing is registered for it,
                // CreateInstance throws and the catch reports it.
                Type outlookAppType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
                dynamic outlookApp = Activator.CreateInstance(outlookAppType);

                dynamic outlookMailItem = outlookApp.CreateItem(0 /* olMailItem */);
                if (outlookMailItem == null)
                {
                    return;
                }

                foreach (var attachment in _attachments)
                {
                    outlookMailItem.Attachments.Add(attachment, Type.Missing, Type.Missing, Type.Missing);
                }

                outlookMailItem.Application.ActiveWindow();

                // Passing true opens the item modally, so this call returns once the user closes
                // it.
                outlookMailItem.Display(true);
            }
            catch (System.Exception ex)
            {
                _windowService.ShowMessage(string.Format("An error occurred whilst attempting to email the documents:\n\n{0}", ex.Message), "Email Failed");
            }
        }

        /// <summary>
        /// Returns true only when the full path lies under the folder. The folder is given exactly
        /// one trailing separator, so "C:\w" is tested as "C:\w\": "C:\w\a.doc" passes, while
        /// "C:\wx\a.doc" and "C:\w\..\a.doc" (which resolves to "C:\a.doc") fail. Case is ignored,
        /// an empty folder means the current directory, and a path that GetFullPath rejects counts
        /// as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                return System.IO.Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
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
