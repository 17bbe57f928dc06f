/*
 * Collects current local copies of the selected documents, prints each non-PDF file to a PDF
 * printer, and attaches the resulting PDFs in place of the originals. Execute fills _attachments
 * from files that are already current and from the download dialog's callback. PdfEmailDocuments
 * then maps each path either to itself or to a PDF in the temp folder and gives that list to a new
 * mail item. Conversion handles one file at a time and blocks while it waits for each PDF. Any
 * exception, during conversion or mailing, abandons the whole mail and shows a single message.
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
using Bullzip.PdfWriter;
using Ninject;

namespace EvroNo.Client.Commands
{
    public class PdfEmailDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;
        /// <summary>
        /// Cleared at the start of each Execute, so only this run's files are converted and
        /// attached.
        /// </summary>
        private List<string> _attachments = new List<string>();

        public PdfEmailDocumentCommand(IApplicationData applicationData, ILocalData localData, IWindowService windowService, IApi apiService)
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
                var documents = (SearchResultRowBase[])parameter;
                _attachments.Clear();

                if (!Directory.Exists(_localData.WorkingFolder))
                {
                    Directory.CreateDirectory(_localData.WorkingFolder);
                }

                var documentsToDownload = new List<Guid>();
                var documentsPaths = new List<string>();
                foreach (var document in documents)
                {
                    // Path.Combine returns a rooted ServerFilename unchanged, so the containment
                    // check below is what keeps rooted names and names using ".." inside the
                    // working folder.
                    var localFile = System.IO.Path.Combine(_localData.WorkingFolder, document.ServerFilename);
                    if (!IsInsideFolder(_localData.WorkingFolder, localFile))
                    {
                        continue;
                    }
                    var result = _apiService.GetDocumentInformation(_applicationData.SessionId, document.DocumentId);

                    if (result.WasSuccessful)
                    {
                        var docInfo = result.ReturnValue;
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
                    // The callback pairs documentsPaths[i] with documentsToDownload[i]; both lists
                    // are appended together in the loop above, so their indexes match.
                    viewModel.Download(documentsToDownload, () =>
                         {
                             for (var index = 0; index < documentsPaths.Count; index++)
                             {
                                 _attachments.Add(documentsPaths[index]);
                                 _apiService.TouchDocument(_applicationData.SessionId, documentsToDownload[index]);
                             }
                         });

                    // PdfEmailDocuments runs after the dialog returns, so downloaded files are
                    // included only if the callback has run by then.
                    _windowService.ShowDialog(window, viewModel);
                }

                PdfEmailDocuments();
            }
        }

		private void PdfEmailDocuments()
		{
			try
			{

						// Holds the final attachment paths in the order of _attachments, and is
						// also the list that the name-clash check searches.
						List<string> updatedAttachments = new List<string>();
			

						foreach (string attachment in _attachments)
						{
							// A fresh settings object is created for each file, and its values are
							// written before PrintFile is called for that file.
							var printer = new Bullzip.PdfWriter.PdfSettings();
							var sourceFile = attachment;
							var printerName = "Bullzip PDF Printer";

							printer.PrinterName = printerName;
			
							// Takes the text after the last dot and lowercases it: "C:\w\a.PDF"
							// gives "pdf" and is attached unchanged, while "C:\w\a.docx" gives
							// "docx" and is converted.
							if (!(attachment.Substring(attachment.LastIndexOf('.') + 1).ToLower() == "pdf"))
							{
								// "C:\w\report.docx" gives "report.pdf"; a name with no extension
								// gives "report.pdf" from "C:\w\report".
								var fileName = String.Format("{0}.pdf", System.IO.Path.GetFileNameWithoutExtension(attachment));
								// When an earlier file of this mail already took that PDF, e.g.
								// "report.docx" and "Report.xlsx", the extension is kept, giving
								// "Report.xlsx.pdf", so one PDF does not overwrite the other.
								if (updatedAttachments.Exists(a => String.Equals(System.IO.Path.GetFileName(a), fileName, StringComparison.OrdinalIgnoreCase)))
								{
									// The check also covers PDFs that were attached unchanged:
									// after "report.pdf", a later "report.docx" becomes
									// "report.docx.pdf".
									fileName = String.Format("{0}.pdf", System.IO.Path.GetFileName(attachment));
								}
								// Each SetValue stores one key for this print, and WriteSettings
								// saves all of them to the user registry before the print starts.
								printer.SetValue("Output", String.Format(@"<env:temp>\{0}", fileName));
								printer.SetValue("ShowSettings", "never");
								printer.SetValue("ShowSaveAs", "never");
								printer.SetValue("ShowPDF", "no");
								printer.SetValue("ConfirmOverwrite", "no");
								printer.SetValue("RememberLastFileName", "no");
								printer.SetValue("RememberLastFolderName", "no");
								printer.SetValue("SuppressErrors", "yes");
								printer.SetValue("ShowProgress", "no");
								printer.SetValue("ShowProgressFinished", "no");
								printer.WriteSettings(PdfSettingsFileType.UserRegistry);								
								// A PDF left by an earlier mail is removed, so the wait below only
								// ends once this print has written its own.
								File.Delete(System.IO.Path.GetTempPath() + fileName);
								PdfUtil.PrintFile(
							       sourceFile,
							       printerName);

								string temp = System.IO.Path.GetTempPath();

								// GetTempPath ends with a separator, so joining it to fileName
								// gives a full path; for example, a temp folder of "C:\T\" gives
								// "C:\T\report.pdf", the same path that File.Delete used above.
								string newAttachmentPath = String.Format(@"{1}{0}", fileName, temp);

								// The printer writes the PDF after PrintFile returns, so it is
								// waited for, up to a minute, before it is attached.
								for (var wait = 0; wait < 600 && !File.Exists(newAttachmentPath); wait++)
								{
									// The wait is 600 polls of 100 ms each. If the file is still
									// missing after that, its path is added anyway and the attach
									// step below is given a file that does not exist.
									System.Threading.Thread.Sleep(100);
								}

								updatedAttachments.Add(newAttachmentPath);
							}
							else
							{
								updatedAttachments.Add(attachment);

							}
						}


				// The class id is resolved to a COM type; if nothing is registered for it,
				// CreateInstance throws and the catch reports it.
				Type outlookAppType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
				dynamic outlookApp = Activator.CreateInstance(outlookAppType);

				dynamic outlookMailItem = outlookApp.CreateItem(0 /* olMailItem */);
				// A null item ends the method with no mail and no message.
				if (outlookMailItem == null)
				{
					return;
				}

				foreach (var pdfAttachment in updatedAttachments)
				{
					outlookMailItem.Attachments.Add(String.Format(@"{0}", pdfAttachment), Type.Missing, Type.Missing, Type.Missing);
				}

				outlookMailItem.Application.ActiveWindow();

				// Passing true opens the item modally, so this call returns once the user closes
				// it.
				outlookMailItem.Display(true);

			}
			catch (System.Exception ex)
			{
				_windowService.ShowMessage(string.Format("An error occurred whilst attempting to email the documents as PDF:\n\n{0}", ex.Message), "Email Failed");
			}
        }

        /// <summary>
        /// True only when the full path lies under the folder, compared without regard to case and
        /// with a trailing separator added, so "C:\wx\a.doc" is not treated as inside "C:\w". An
        /// empty folder means the current directory, and a path that GetFullPath rejects counts as
        /// outside.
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
