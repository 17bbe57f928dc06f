/*
 * Makes sure each selected document has a current local copy in the working folder, then sends
 * each file through the shell's PrintTo verb to the printer named in the user's PdfPrinter
 * setting. Execute fills _printDocuments from files that are already current and from the download
 * dialog's callback. PdfSaveDocuments reads that list after the dialog returns. Rows whose path
 * would leave the working folder, or whose information lookup fails, are skipped silently.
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
    public class PrintPdfDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;
        /// <summary>
        /// Cleared at the start of each Execute, so only this run's files are printed.
        /// </summary>
        private List<string> _printDocuments = new List<string>();

        public PrintPdfDocumentCommand(IApplicationData applicationData, ILocalData localData, IWindowService windowService, IApi apiService)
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
                    // keeps rooted names and names using ".." from reaching files outside the
                    // working folder.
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
                    // The callback pairs documentsPaths[i] with documentsToDownload[i]; both lists
                    // are appended together above, so their indexes match.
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

                // Runs after the dialog returns, so a downloaded file is included only if the
                // callback has added it by then.
                PdfSaveDocuments();
            }
        }

		private void PdfSaveDocuments()
		{
			try
			{
				foreach (string printDocument in _printDocuments)
				{

					if (printDocument != null)
					{

						ProcessStartInfo info = new ProcessStartInfo();						

						info.UseShellExecute = true;
						// PrintTo gives Arguments to the file type's handler as the target
						// printer, and the verb is used only when UseShellExecute is true.
						info.Verb = "PrintTo";
						// Strips quotes from the name and wraps it in a single pair: a printer
						// named My "PDF" Printer becomes "My PDF Printer", and a null setting
						// gives "", an empty printer name.
						info.Arguments = "\"" + (_applicationData.User.PdfPrinter ?? "").Replace("\"", "") + "\"";

						info.FileName = printDocument;

						info.CreateNoWindow = true;
						info.WindowStyle = ProcessWindowStyle.Hidden;

						// Returns without waiting for the print. An exception aborts the remaining
						// files, because the try surrounds the whole loop, and is shown to the user.
						using (Process.Start(info))
						{
						}

					}
     
				}
			}
			catch (System.Exception ex)
			{
				_windowService.ShowMessage(string.Format("An error occurred whilst attempting to print the documents to the PDF printer:\n\n{0}", ex.Message), "Print Failed");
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
