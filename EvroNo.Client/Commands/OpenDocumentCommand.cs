using System;
using System.IO;
using System.Windows.Input;
using EvroNo.Client.General;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;

namespace EvroNo.Client.Commands
{
    /// <summary>
    /// Brings the local copies of the selected documents up to date, then opens each one with its
    /// program and marks it as used.
    /// </summary>
    public class OpenDocumentCommand : ICommand
    {
        private readonly IApplicationData _applicationData;
        private readonly ILocalData _localData;
        private readonly IApi _apiService;
        private readonly PreviewDocumentCommand _previewDocumentCommand;

        public OpenDocumentCommand(IApplicationData applicationData, ILocalData localData, IApi apiService, PreviewDocumentCommand previewDocumentCommand)
        {
            _applicationData = applicationData;
            _localData = localData;
            _apiService = apiService;
            _previewDocumentCommand = previewDocumentCommand;
        }

        public void Execute(object parameter)
        {
            if (parameter == null)
                return;

            var documents = (SearchResultRowBase[])parameter;
            // Downloads, in a modal window, the copies that are missing or out of date.
            _previewDocumentCommand.Execute(documents);

            foreach (var document in documents)
            {
                var localFile = Path.Combine(_localData.WorkingFolder, document.ServerFilename);
                if (!PreviewDocumentCommand.IsInsideFolder(_localData.WorkingFolder, localFile) || !File.Exists(localFile))
                    continue;

                _apiService.TouchDocument(_applicationData.SessionId, document.DocumentId);
                new ShellOutCommand().Execute(localFile);
            }
        }

        public bool CanExecute(object parameter)
        {
            return parameter != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
