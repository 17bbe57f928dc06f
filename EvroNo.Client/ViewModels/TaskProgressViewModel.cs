/*
 * Shows the progress of a server-side task in a dialog. StartTask sends the task to the server; on
 * success it stores the task the server returns, fills in the display and starts a timer. Each
 * timer tick asks the server for the task's status and refreshes the display. The dialog closes
 * when the start fails, when the user cancels, or when the task reaches an outcome other than not
 * started or in progress. An error outcome is shown in a message box before the dialog closes.
 */
using System.Windows.Input;
using System.Windows.Threading;
using EvroNo.Client.Commands;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;

namespace EvroNo.Client.ViewModels
{
    public class TaskProgressViewModel 
        : WindowViewModel
    {
        private readonly IApplicationData _applicationData;
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        /// <summary>
        /// The timer ticks on the dispatcher thread at the interval set by
        /// Constants.TaskProgressInterval. It runs only between a successful StartTask and
        /// CloseDialog.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Holds the latest copy of the task received from the server. StartTask and each
        /// successful tick replace it.
        /// </summary>
        private EvroNo.Common.Model.Task _task;

        public TaskProgressViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService)
        {
            _applicationData = applicationData;
            _apiService = apiService;
            _windowService = windowService;

            DisplayName = "Task Progress";

            CancelCommand = new RelayCommand(fn => { CancelTask(); });
            _timer = new DispatcherTimer {Interval = System.TimeSpan.FromMilliseconds(Constants.TaskProgressInterval)};
            _timer.Tick += TimerTick;
        }

        public ICommand CancelCommand { get; private set; }

        private double _percentageComplete;
        public double PercentageComplete
        {
            get { return _percentageComplete; }
            private set { UpdateProperty(ref _percentageComplete, value, "PercentageComplete"); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            private set { UpdateProperty(ref _description, value, "Description"); }
        }

        private bool _isProgressIndeterminate;
        public bool IsProgressIndeterminate
        {
            get { return _isProgressIndeterminate; }
            private set { UpdateProperty(ref _isProgressIndeterminate, value, "IsProgressIndeterminate"); }
        }

        private string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            private set { UpdateProperty(ref _progressText, value, "ProgressText"); }
        }

        public void StartTask(EvroNo.Common.Model.Task task)
        {
            _task = task;
            var result = _apiService.TaskStart(_applicationData.SessionId, task);
            if(result.WasSuccessful)
            {
                _task = result.ReturnValue;
                RefreshInterface();
                _timer.Start();
            }
            else
            {
                CloseDialog();
            }
        }

        /// <summary>
        /// Asks the server to cancel and closes the dialog at once, without waiting for the server
        /// to report a cancelled outcome.
        /// </summary>
        public void CancelTask()
        {
            _apiService.TaskCancel(_applicationData.SessionId, _task.TaskId);
            CloseDialog();
        }

        private void TimerTick(object sender, System.EventArgs args)
        {
            var result = _apiService.TaskStatus(_applicationData.SessionId, _task.TaskId);
            // A failed status call leaves the dialog unchanged, and the next tick asks again.
            if(!result.WasSuccessful)
            {
                return;
            }
            
            _task = result.ReturnValue;
            RefreshInterface();
            if(_task.OutcomeEnum == TaskOutcomes.NotStarted || _task.OutcomeEnum == TaskOutcomes.InProgress)
            {
                return;
            }
            
            // Any outcome other than Error closes the dialog without a message.
            if(_task.OutcomeEnum == TaskOutcomes.Error)
            {
                _windowService.ShowMessage(_task.OutcomeDescription, "Task Error", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Error);
            }
            CloseDialog();
        }

        private void RefreshInterface()
        {
            Description = _task.TaskDescription;
            IsProgressIndeterminate = _task.IsProgressIndeterminate;
            // The task's PercentageComplete is shown with a literal percent sign, so it is treated
            // as already scaled to 0 to 100. For 30 of 250 items at 12 percent, the text reads '30
            // / 250 items (12%)'.
            if(IsProgressIndeterminate)
            {
                PercentageComplete = 0;
                ProgressText = "Task duration is indeterminate, please wait...";
            }
            else
            {
                PercentageComplete = _task.PercentageComplete;
                ProgressText = string.Format("{0} / {1} items ({2:N0}%)", _task.ItemsProcessed, _task.TotalItems, _task.PercentageComplete);
            }
        }

        private void CloseDialog()
        {
            // The timer is stopped before the dialog closes, so no later tick polls the server for
            // a closed dialog.
            _timer.Stop();
            OnClose(true);
        }
    }
}
