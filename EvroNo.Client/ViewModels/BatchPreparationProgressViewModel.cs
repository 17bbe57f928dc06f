/*
 * Backs a batch preparation progress dialog. Refresh sets the description, the percentage and a
 * progress text, and each of these goes through UpdateProperty, so bound controls can follow the
 * changes. CloseDialog closes the dialog with a true result through the inherited OnClose.
 */
using System;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;

namespace EvroNo.Client.ViewModels
{
    class BatchPreparationProgressViewModel : WindowViewModel
    {
        private readonly IApplicationData _applicationData;
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;

        private readonly DispatcherTimer _timer;

        public BatchPreparationProgressViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService)
        {
            _applicationData = applicationData;
            _apiService = apiService;
            _windowService = windowService;
            DisplayName = "Batch Preparation Progress";
        }

        private Common.Model.Task _task;

        #region Public 

        public string Description { get { return _description; } private set { UpdateProperty(ref _description, value, "Description"); } }
        private double _percentageComplete;
        private string _description;
        private bool _isProgressIndeterminate;
        private string _progressText;

        public string ProgressText { get { return _progressText; } private set { UpdateProperty(ref _progressText, value, "ProgressText"); } }

        public double PercentageComplete { get { return _percentageComplete; } private set { UpdateProperty(ref _percentageComplete, value, "PercentageComplete"); } }

        public bool IsProgressIndeterminate { get { return _isProgressIndeterminate; } private set { UpdateProperty(ref _isProgressIndeterminate, value, "IsProgressIndeterminate"); } }

        public void Refresh(int noOfFiles, int currentFile, string description)
        {
            Description = description;

            IsProgressIndeterminate = false;

            if (IsProgressIndeterminate)
            {
                PercentageComplete = 0;
                ProgressText = "Task duration is indeterminate, please wait...";
                return;
            }

            // The double casts avoid integer division: 3 of 12 gives 25. With noOfFiles at zero no
            // exception is thrown; 0/0 gives NaN and 5/0 gives infinity.
            PercentageComplete = ((double) currentFile/((double) noOfFiles))*100;
            // N0 rounds to a whole percent, so 1 of 3 shows "1 / 3 items (33%)".
            ProgressText = string.Format("{0} / {1} items ({2:N0}%)",currentFile , noOfFiles, PercentageComplete);
        }

        public void CloseDialog()
        {
            // OnClose sets WindowResult to true and raises Close, which the window service turns
            // into closing the window.
            OnClose(true);
        }
        #endregion
    }
}
