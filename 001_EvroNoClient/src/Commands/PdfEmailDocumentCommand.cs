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
    /// <summary>
    /// Like EmailDocumentCommand, but first sends each non-PDF file through the Bullzip printer to
    /// a PDF in the temp folder and attaches that PDF in its place.
    /// </summary>
    public class PdfEmailDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private readonly IApi _apiService;
        /// <summary>
        /// Never cleared, so files from an earlier run on the same instance are converted and
        /// attached again.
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

                if (!Directory.Exists(_localData.WorkingFolder))
                {
                    Directory.CreateDirectory(_localData.WorkingFolder);
                }

                var documentsToDownload = new List<Guid>();
                var documentsPaths = new List<string>();
                foreach (var document in documents)
                {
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
                    var viewModel = App.Kernal.Get<TransferProgressViewModel>();
                    // The callback relies on documentsPaths and documentsToDownload having the
                    // same order and count.
                    viewModel.Download(documentsToDownload, () =>
                         {
                             for (var index = 0; index < documentsPaths.Count; index++)
                             {
                                 _attachments.Add(documentsPaths[index]);
                                 _apiService.TouchDocument(_applicationData.SessionId, documentsToDownload[index]);
                             }
                         });

                    _windowService.ShowDialog(window, viewModel);
                }

                PdfEmailDocuments();
            }
        }

		private void PdfEmailDocuments()
		{
			try
			{

						List<string> updatedAttachments = new List<string>();
			

						foreach (string _attachment in _attachments)
						{
							var printer = new Bullzip.PdfWriter.PdfSettings();
							var sourceFile = _attachment;
							var printerName = "Bullzip PDF Printer";

							printer.PrinterName = printerName;
			
							// Only the text after the last dot is compared, ignoring case, so
							// "a.PDF" is attached unchanged.
							if (!(_attachment.Substring(_attachment.LastIndexOf('.') + 1).ToLower() == "pdf"))
							{
								// "C:\w\report.docx" gives "report.pdf". A name with no dot makes
								// LastIndexOf return -1, Substring throws, and the catch below
								// abandons the whole mail.
								var fileName = String.Format("{0}.pdf", _attachment.Substring(0, _attachment.LastIndexOf('.')).Substring(_attachment.LastIndexOf('\\') + 1));
								// The settings are written to the user registry before printing,
								// so the printer can run without prompts and write into the temp
								// folder under a known name.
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
								// The next step assumes the PDF already exists once this returns.
								// If the print is still running when the file is attached, the
								// attach can fail.
								PdfUtil.PrintFile(
							       sourceFile,
							       printerName);

								string temp = System.IO.Path.GetTempPath();

								// GetTempPath ends with a separator, so this is the temp folder
								// followed directly by the file name.
								string newAttachmentPath = String.Format(@"{1}{0}", fileName, temp);

								updatedAttachments.Add(newAttachmentPath);
							}
							else
							{
								updatedAttachments.Add(_attachment);

							}
						}


				Type outlookAppType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
				dynamic outlookApp = Activator.CreateInstance(outlookAppType);

				dynamic outlookMailItem = outlookApp.CreateItem(0 /* olMailItem */);
				if (outlookMailItem == null)
				{
					return;
				}

				foreach (var pdfAttachment in updatedAttachments)
				{
					outlookMailItem.Attachments.Add(String.Format(@"{0}", pdfAttachment), Type.Missing, Type.Missing, Type.Missing);
				}

				outlookMailItem.Application.ActiveWindow();

				dynamic mailItem = outlookMailItem;
				mailItem.Display(true);

			}
			catch (System.Exception)
			{

			}
        }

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
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
