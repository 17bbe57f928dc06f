/*
 * Runs the main window. It restores saved window geometry, builds the menu and explorer for the
 * logged-in user, and keeps a stack of shown pages for navigating forward and back. A
 * BackgroundWorker loops until it is cancelled. On each pass it polls the server for data-set
 * changes once an interval has passed, and takes events from a queue that the folder monitor fills
 * for the working folder. A file with an information file beside it is uploaded silently and, on
 * success, moved to its server file name. A file without one opens the add-document page, or for a
 * batch import is counted until the whole batch has arrived. OnClosing stops the worker and the
 * monitor, saves the layout and logs out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Ninject;
using Ninject.Parameters;
using EvroNo.Client.Commands;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.General;
using EvroNo.Client.Windows;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    /// <summary>
    /// The page, the window flags, _isUploading and _uploadingDocumentId are written both by UI
    /// commands and by the background loop in BackgroundTasks.
    /// </summary>
    public class MainViewModel : WindowViewModel
    {
        private readonly IApi _apiService;
        private readonly IFileManager _fileManager;
        private readonly IFolderMonitor _folderMonitor;
        private readonly ILocalData _localData;
        private readonly IApplicationData _applicationData;
        /// <summary>
        /// Shown pages, newest on top. Every ShowPage call that actually changes page pushes the
        /// new page, null included. ShowLastPageRequest pops two entries and lets ShowPage push one
        /// back.
        /// </summary>
        private readonly Stack<PageViewModel> _pageHistory;

        /// <summary>
        /// Keyed by the Client.Constants command names and passed to MenuHelper and ExplorerHelper.
        /// The copy and paste entries are null. Both taskbar click commands read the restore entry.
        /// </summary>
        private readonly Dictionary<string, ICommand> _commands;

        private readonly DocumentsViewModel _documentsViewModel;

        /// <summary>
        /// Handed to the folder monitor in the constructor, which fills it. It is taken from only
        /// in BackgroundTasks, one event (or one batch run) per pass.
        /// </summary>
        private readonly FileEvents _fileEventQueue;

        private readonly BackgroundWorker _backgroundWorker;

        private WindowStyle _windowStyle;
        private WindowState _windowState;

        private ExplorerItemViewModel _selectedExplorerItem;

        private bool _isTopMost;
        private bool _isVisible;
        private bool _showInTaskbar;
        private bool _isSearchBoxVisible;

        /// <summary>
        /// True from the start of a silent upload until either upload callback runs. While it is
        /// true, the background loop leaves the file queue untouched, so uploads go one at a time.
        /// </summary>
        private bool _isUploading;
        /// <summary>
        /// Read by SilentUploadSuccess to fetch the server's information for the document just
        /// uploaded.
        /// </summary>
        private Guid _uploadingDocumentId;

        private string _searchText;
        private string _taskbarTooltip;

        private bool _taskbarIconVisible;

        /// <summary>
        /// Blocks on App.InstanceEvent and brings this window forward each time the event is
        /// signalled.
        /// </summary>
        private readonly Thread _signalThread;
        private HotKey _hotKey;

        private PageViewModel _page;

        private Telerik.Windows.Controls.TransitionControl.TransitionProvider _transition;


        private IWindowService _windowService;
        /// <summary>
        /// Null while no batch progress dialog is open. It is created on the first progress report
        /// and cleared when the count reaches the batch size.
        /// </summary>
        private BatchPreparationProgressViewModel _batchPreparationProgressViewModel;


        /// <summary>
        /// The order of steps matters. The commands must exist before the menu and explorer helpers
        /// receive them. _localData.Load runs before RestoreLayout and before the monitor reads
        /// WorkingFolder. The documents view model is created before the first explorer command
        /// runs, because that command may show the documents page or run a search. The queue is
        /// created before the monitor and the worker start.
        /// </summary>
        public MainViewModel(IApplicationData applicationData, ILocalData localData, IApi apiService, IFileManager fileManager, IFolderMonitor folderMonitor,IWindowService windowService)
        {


            _applicationData = applicationData;
            _windowService = windowService;

            _localData = localData;
            _apiService = apiService;
            _fileManager = fileManager;

            _localData.LastSessionId = _applicationData.SessionId;
            _localData.Save();

            _pageHistory = new Stack<PageViewModel>();

            _commands = new Dictionary<string, ICommand>
            {
                { Client.Constants.CommandRestore, new RelayCommand(fn => RestoreWindowPosition())},
                { Client.Constants.CommandExit, new RelayCommand(fn => OnClose(true))},                
                { Client.Constants.CommandCopy, null },
                { Client.Constants.CommandPaste, null },
                { Client.Constants.CommandShowAboutDialog, App.Kernel.Get<ShowAboutCommand>() },
                { Client.Constants.CommandOpenFile, App.Kernel.Get<ShellOutCommand>() },
                { Client.Constants.CommandShowPage, new RelayCommand(fn => ShowPage((PageViewModel)fn)) },
                { Client.Constants.CommandPerformSearch, new RelayCommand( fn =>{ SearchText = string.Empty; PerformSearch((SearchQuery)fn);}) }
            };

            SearchCommand = new RelayCommand(fn => PerformSearch(SearchText));

            _localData.Load();


            _documentsViewModel = App.Kernel.Get<DocumentsViewModel>();
            // RestoreWindow sets the normal visible state first. RestoreLayout may then change
            // WindowState to Maximized, which goes through the WindowState setter.
            RestoreWindow();
            RestoreLayout();
            
            DisplayName = TaskbarTooltip = string.Format("{0} {1}", Constants.ShortCompanyName, Constants.ProductName);
            UserName = _applicationData.User.FullName;
            ServerName = _applicationData.Server;

            MenuItems = MenuHelper.CreateMenu(_applicationData.User, _commands);

            // item is the explorer entry to select at start. Its command runs at once, so the
            // first page is shown before the constructor returns.
            ExplorerItems = ExplorerHelper.CreateExplorer(_applicationData.User, _commands, out var item);
            SelectedExplorerItem = item;

            if (SelectedExplorerItem.Command != null)
            {
                SelectedExplorerItem.Command.Execute(SelectedExplorerItem.CommandParameter);
            }
            
            _fileEventQueue = new FileEvents();
            _folderMonitor = folderMonitor;
            _folderMonitor.Start(_localData.WorkingFolder, true, _fileEventQueue, Constants.DefaultExtensionsToIgnore);

            // Alt+N sets WindowState to Normal, and the setter then calls RestoreWindow.
            _hotKey = new HotKey(Key.N, KeyModifier.Alt, hotKey => {WindowState = WindowState.Normal; }, true);

            _signalThread = new Thread(() =>
            {
                // WaitOne blocks until another instance signals. Setting IsTopMost for 500 ms
                // raises the window above others without leaving it on top.
                while (App.InstanceEvent != null && App.InstanceEvent.WaitOne())
                {
                    WindowState = WindowState.Normal;
                    IsTopMost = true;
                    Thread.Sleep(500);
                    IsTopMost = false;
                }
            });
            _signalThread.Start();

            // BackgroundTasks checks CancellationPending, and OnClosing calls CancelAsync.
            // Progress reports carry a file count and raise ProgressChanged through the
            // synchronisation context captured by RunWorkerAsync.
            _backgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            _backgroundWorker.DoWork += BackgroundTasks;            
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.ProgressChanged += _backgroundWorker_ProgressChanged;
            _backgroundWorker.RunWorkerAsync();


        }

        /// <summary>
        /// ProgressPercentage holds the number of batch files handled so far, not a percentage.
        /// With 5 batch files, a report of 3 shows 3 of 5. A report of 5 or more closes the dialog
        /// and clears the field, so the next batch opens a new dialog.
        /// </summary>
        private void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_batchPreparationProgressViewModel == null)
            {
                var dialog = new BatchPreparationProgressWindow();
                _batchPreparationProgressViewModel = App.Kernel.Get<BatchPreparationProgressViewModel>();
                _windowService.ShowWindow(dialog, _batchPreparationProgressViewModel);
            }

            var count = e.ProgressPercentage;
            _batchPreparationProgressViewModel.Refresh(_localData.BatchImportFiles.Count, count, "Importing files");

            if (count >= _localData.BatchImportFiles.Count)
            {
                _batchPreparationProgressViewModel.CloseDialog();
                _batchPreparationProgressViewModel = null;
            }   
        }

        public ICommand SearchCommand { get; private set; }

        #region Properties


        public string TaskbarTooltip
        {
            get { return _taskbarTooltip; }
            set
            {
                UpdateProperty(ref _taskbarTooltip, value, "TaskbarTooltip");
            }
        }


        public string SearchText
        {
            get { return _searchText; }
            set
            {
                UpdateProperty(ref _searchText, value, "SearchText");
            }
        }


        public bool IsSearchBoxVisible
        {
            get { return _isSearchBoxVisible; }
            set
            {
                UpdateProperty(ref _isSearchBoxVisible, value, "IsSearchBoxVisible");
            }
        }

        public PageViewModel Page
        {
            get { return _page; }
            set
            {
                UpdateProperty(ref _page, value, "Page");
            }
        }

        public Telerik.Windows.Controls.TransitionControl.TransitionProvider Transition
        {
            get { return _transition; }
            set
            {
                UpdateProperty(ref _transition, value, "Transition");
            }
        }


        public ObservableCollection<MenuItemViewModel> MenuItems { get; private set; }
        public ObservableCollection<ExplorerItemViewModel> ExplorerItems { get; private set; }

        public ExplorerItemViewModel SelectedExplorerItem
        {
            get { return _selectedExplorerItem; }
            set { UpdateProperty(ref _selectedExplorerItem, value, "SelectedExplorerItem"); }
        }

        public string UserName { get; private set; }

        public string ServerName { get; private set; }

        public IWindow Window { get; set; }

        public string WindowTitle { get; set; }

        /// <summary>
        /// An equal value returns early, so minimise and restore steps do not run twice. Minimized
        /// hides the window. Normal and Maximized both call RestoreWindow. The field is updated
        /// only after those steps.
        /// </summary>
        public WindowState WindowState
        {
            get { return _windowState; }
            set
            {
                if (Equals(_windowState, value)) return;
                if (value == WindowState.Minimized)
                {
                    MinimizeWindow();
                }
                else
                {
                    RestoreWindow();
                }
                UpdateProperty(ref _windowState, value, "WindowState");
            }
        }

        public WindowStyle WindowStyle
        {
            get { return _windowStyle; }
            set
            {
                UpdateProperty(ref _windowStyle, value, "WindowStyle");
            }
        }

        public double WindowTop { get; set; }

        public double WindowLeft { get; set; }

        public double WindowWidth { get; set; }

        public double WindowHeight { get; set; }

        public GridLength NavigationBarWidth { get; set; }

        public string TaskbarTitle { get; set; }

        public bool ShowInTaskbar
        {
            get { return _showInTaskbar; }
            set
            {
                UpdateProperty(ref _showInTaskbar, value, "ShowInTaskbar");
            }
        }

        public bool TaskbarIconVisible
        {
            get { return _taskbarIconVisible; }
            set
            {
                UpdateProperty(ref _taskbarIconVisible, value, "TaskbarIconVisible");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                UpdateProperty(ref _isVisible, value, "IsVisible");
            }
        }

        public bool IsTopMost
        {
            get { return _isTopMost; }
            set
            {
                UpdateProperty(ref _isTopMost, value, "IsTopMost");
            }
        }

        public ICommand TaskbarLeftClickCommand
        {
            get { return _commands[Client.Constants.CommandRestore]; }
        }

        public ICommand TaskbarDoubleClickCommand
        {
            get { return _commands[Client.Constants.CommandRestore]; }
        }

        #region Methods

        /// <summary>
        /// Blank or whitespace text is ignored. For "invoice", the title becomes "Documents", the
        /// breadcrumb separator, then "invoice", and the query text stays "invoice".
        /// </summary>
        public void PerformSearch(string queryText)
        {
            if (string.IsNullOrWhiteSpace(queryText))
            {
                return;
            }

            var query = new SearchQuery
            {
                Title = string.Format("Documents {0} {1}", Client.Constants.BreadcrumbSeparator,queryText),
                QueryText = queryText
            };
            PerformSearch(query);
        }

        /// <summary>
        /// The documents page is shown first, so the search runs on the page that is visible.
        /// ShowPage returns early if that page is already showing.
        /// </summary>
        public void PerformSearch(SearchQuery query)
        {
            ShowPage(_documentsViewModel);
            _documentsViewModel.PerformSearch(query);
        }

        /// <summary>
        /// IsTopMost is on only while the window is shown, which brings it to the front. Changing a
        /// minimised state to Normal also runs RestoreWindow through the setter.
        /// </summary>
        public void RestoreWindowPosition()
        {
            IsTopMost = true;
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            ShowInTaskbar = true;
            IsVisible = true;
            IsTopMost = false;
        }

        /// <summary>
        /// A restored window has a normal border and sits in the taskbar, and the tray icon is
        /// hidden.
        /// </summary>
        private void RestoreWindow()
        {
            IsVisible = true;
            WindowStyle = WindowStyle.SingleBorderWindow;
            ShowInTaskbar = true;
            TaskbarIconVisible = false;
        }

        private void MinimizeWindow()
        {
            IsVisible = false;
            // An unset MinimizeToSystemTray counts as false. When minimised, the window shows
            // either in the taskbar or as a tray icon, never both.
            ShowInTaskbar = !(_applicationData.User.MinimizeToSystemTray ?? false);
            WindowStyle = WindowStyle.ToolWindow;
            TaskbarIconVisible = !ShowInTaskbar;
        }

        /// <summary>
        /// Saved geometry is used only when both the saved width and height are above zero.
        /// Otherwise the window takes 90% of the primary screen and is centred. For 1920×1080 that
        /// is 1728×972, with left 96 and top 54. In that case NavigationBarWidth is not set.
        /// </summary>
        private void RestoreLayout()
        {
            if (_localData.MainWindowWidth > 0 && _localData.MainWindowHeight > 0)
            {
                WindowTop = _localData.MainWindowTop;
                WindowLeft = _localData.MainWindowLeft;
                WindowWidth = _localData.MainWindowWidth;
                WindowHeight = _localData.MainWindowHeight;
                WindowState = _localData.MainWindowMaximized ? WindowState.Maximized : WindowState.Normal;
                NavigationBarWidth = new GridLength(_localData.NavigationBarWidth);
            }
            else
            {
                double width = SystemParameters.PrimaryScreenWidth;
                double height = SystemParameters.PrimaryScreenHeight;

                double windowWidth = width * 0.9;
                double windowHeight = height * 0.9;

                WindowTop = (height - windowHeight) / 2;
                WindowLeft = (width - windowWidth) / 2;
                WindowWidth = windowWidth;
                WindowHeight = windowHeight;
            }

        }

        /// <summary>
        /// The worker is cancelled and the monitor stopped before anything else, so no more file
        /// events are handled while closing. The layout is then saved and the session logged out.
        /// The result is false in every case.
        /// </summary>
        public override bool OnClosing()
        {
            _backgroundWorker.CancelAsync();

            _folderMonitor.Stop();

            _localData.MainWindowTop = WindowTop;
            _localData.MainWindowLeft = WindowLeft;
            _localData.MainWindowWidth = WindowWidth;
            _localData.MainWindowHeight = WindowHeight;
            _localData.MainWindowMaximized = WindowState == WindowState.Maximized;
            _localData.NavigationBarWidth = NavigationBarWidth.Value;
            _localData.Save();

            // Log out is called only when a session id is set.
            if (_applicationData.SessionId != Guid.Empty)
            {
                ApiHelper.MakeCall("Log Out", () => _apiService.LogOut(_applicationData.SessionId));
            }

            _signalThread.Abort();
                        
            // The Alt+N hotkey is unregistered before App.Logon runs again for the restart.
            if (App.RestartRequired)
            {
                _hotKey.Unregister();
                App.Logon();
            }

            return false;
        }

        /// <summary>
        /// Animation stays on unless the user setting is false, and an unset setting counts as on.
        /// A slide-and-zoom transition is created once and kept for later switches. The page is
        /// always loaded.
        /// </summary>
        public void ShowPage(PageViewModel page)
        {
            if(_applicationData.User.AnimateScreenChanges ?? true)
            {
                if(Transition == null)
                    {
                Transition = new Telerik.Windows.Controls.TransitionEffects.SlideAndZoomTransition();
                    }
            }
            else
            {
                Transition = null;
            }
               
            ShowPage(page, true);
        }

        /// <summary>
        /// Nothing happens when the page is the same instance or has the same runtime type as the
        /// current page. So a second instance of a page type never replaces the one shown. The old
        /// page's events are detached before Unload so it can no longer request navigation.
        /// </summary>
        public void ShowPage(PageViewModel page, bool loadPage)
        {
            if (Page == page) return;

            if (Page != null && page != null && Page.GetType().FullName == page.GetType().FullName) return;

            if (Page != null)
            {
                Page.ShowPage -= ShowPageRequest;
                Page.ShowLastPage -= ShowLastPageRequest;
                Page.Unload();
            }            

            Page = page;


            if (Page != null)
            {
                if (loadPage)
                {
                    Page.Load();
                }
                Page.ShowPage += ShowPageRequest;
                Page.ShowLastPage += ShowLastPageRequest;
            }


            // The page is pushed even when it is null, and each push pairs with a successful page
            // change.
            _pageHistory.Push(Page);

            // The search box shows only on the documents page, and any typed text is cleared on
            // every switch.
            IsSearchBoxVisible = Page is DocumentsViewModel;
            SearchText = string.Empty;
            OnPropertyChanged("Page");
        }

        /// <summary>
        /// At least two entries are needed: the current page and the one before it. Both are
        /// popped, and ShowPage pushes the earlier one again, so the stack shrinks by one. Going
        /// back from the add-document page to the documents page refreshes its query first.
        /// </summary>
        private void ShowLastPageRequest(object sender, EventArgs e)
        {


            if (_pageHistory.Count < 2)
            {
                return;
            }

            var lastPage = _pageHistory.Pop();
            var prevPage = _pageHistory.Pop();

            if(lastPage is AddDocumentViewModel && prevPage is DocumentsViewModel)
            {
                (prevPage as DocumentsViewModel).RefreshQuery();
            }

            ShowPage(prevPage, true);
        }

        private void ShowPageRequest(object sender, ShowPageEventArgs e)
        {
            // If the requested page is already in the history below the current page, it and the
            // entries above it are dropped first, as ShowPage pushes it again. Stack order runs
            // from the top, so index counts from the newest entry.
            var list = _pageHistory.ToList();
            // Example with the stack [C, B, A] from the top and a request for B: index is 1, so
            // pops continue while the count is above 3 − 1 − 1 = 1. That removes C and B, and
            // ShowPage then pushes B, giving [B, A]. An index of 0 or −1 pops nothing.
            var index = list.IndexOf(e.Page);
            if (index > 0)
            {
                while (_pageHistory.Count > list.Count - index - 1)
                {
                    _pageHistory.Pop();
                }
            }

            ShowPage(e.Page);
        }

        /// <summary>
        /// Runs on the worker thread until cancelled, sleeping on each pass. startTime is reset
        /// only after a successful poll, so a failed poll is tried again on the next pass. Data
        /// sets are refreshed only when the change value is non-zero.
        /// </summary>
        private void BackgroundTasks(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var startTime = DateTime.Now;
            var currentCount = 0;
            while (!worker.CancellationPending)
            {
                Thread.Sleep(Client.Constants.BackgroundTasksSleep);

                if (DateTime.Now.Subtract(startTime).TotalMilliseconds >= Constants.PollInterval)
                {
                    var result = _apiService.Poll(_applicationData.SessionId);
                    if (result.WasSuccessful)
                    {
                        if ((int)result.ReturnValue.DataSetChanges > 0)
                        {
                            _applicationData.RefreshDataSets(result.ReturnValue.DataSetChanges, _apiService);
                        }

                        startTime = DateTime.Now;
                    }
                }

                // Queued files are held back while an edit page is open or an upload is running,
                // and wait for a later pass.
                if (!_fileEventQueue.IsEmpty && !(Page is EditPageViewModel) && !_isUploading)
                {

                    var fileEvent = _fileEventQueue.Pop();

                    var batch = false;
                    if(_localData.BatchImportFiles != null)
                    {
                        // A file belongs to the batch when any BatchImportFiles entry contains its
                        // full path as a substring.
                        var matches = _localData.BatchImportFiles.Where(i => i.Contains(fileEvent.FullPath));
                        if (matches.Count() > 0)
                        {
                            batch = true;
                        }
                        // Following queued events that also match are popped and counted one by
                        // one, each with a progress report, until a non-matching event is reached.
                        // fileEvent ends up as the last event of the run, and only that event goes
                        // on to the checks below.
                        if (batch)
                        {
                            currentCount++;

                            var endOfBatchRun = false;
                            while (!endOfBatchRun && !_fileEventQueue.IsEmpty)
                            {
                                var nextFile = _fileEventQueue.Peek();
                                var nextMatches = _localData.BatchImportFiles.Where(i => i.Contains(nextFile.FullPath));

                                if (nextMatches.Count() > 0)
                                {
                                    currentCount++;
                                    _backgroundWorker.ReportProgress(currentCount);
                                    fileEvent = _fileEventQueue.Pop();
                                    
                                }
                                else
                                {
                                    endOfBatchRun = true;
                                }
                                
                            }
                        }

                    }


                    // Events for files that no longer exist are dropped.
                    if (_fileManager.FileExists(fileEvent.FullPath))
                    {
                        
                        try
                        {
                            // Opening the file for reading checks whether it can be read yet. An
                            // IOException puts the event back on the queue for a later pass.
                            using (File.Open(fileEvent.FullPath, FileMode.Open, FileAccess.Read))
                            {
                                // File is ready
                            }
                        }
                        catch (IOException)
                        {
                            // The batch count is taken back, as the file is counted again when
                            // it is popped on a later pass.
                            if (batch) currentCount--;
                            _fileEventQueue.Push(fileEvent);
                            continue;
                        }
                        // The information file is the file path with InformationFileExtension
                        // added. If it exists, the file is uploaded silently. Otherwise the
                        // add-document page is opened.
                        var infoFileName = fileEvent.FullPath + Constants.InformationFileExtension;
                        if (_fileManager.FileExists(infoFileName))
                        {
                            var info = _fileManager.LoadDocument(infoFileName);
                            // Upload happens only for a document without an id or one changed
                            // locally since its recorded DateModified. Otherwise the event is
                            // dropped.
                            if (info.Document.DocumentId == Guid.Empty || Helper.LocalFileHasBeenModified(fileEvent.FullPath, info.Document.DateModified))
                            {
                                // Missing details are filled in from the file. For example,
                                // "report.pdf" gives the title "report" and the original file name
                                // "report.pdf", and an empty id gets a new Guid.
                                if (String.IsNullOrWhiteSpace(info.Document.Title))
                                {
                                    info.Document.Title = Path.GetFileNameWithoutExtension(fileEvent.FullPath);
                                }

                                if (info.Document.DocumentId == Guid.Empty)
                                {
                                    info.ChangeId(Guid.NewGuid());
                                }

                                if (String.IsNullOrWhiteSpace(info.Document.OriginalFileName))
                                {
                                    info.Document.OriginalFileName = Path.GetFileName(fileEvent.FullPath);
                                }

                                if (info.Document.DateCreated == DateTime.MinValue)
                                {
                                    info.Document.DateCreated = _fileManager.GetDateCreated(fileEvent.FullPath);
                                }

                                if (info.Document.DateModified == DateTime.MinValue)
                                {
                                    info.Document.DateModified = _fileManager.GetDateModified(fileEvent.FullPath);
                                }

                                // Both fields are set before the upload starts, so later passes
                                // skip the queue and the success callback knows which document to
                                // fetch.
                                _isUploading = true;
                                _uploadingDocumentId = info.Document.DocumentId;

                                var transferViewModel = App.Kernel.Get<TransferProgressViewModel>();
                                transferViewModel.Upload(new[] { info }, SilentUploadSuccess, SilentUploadFailure);

                            }
                        }
                        else
                        {
                            // For a single file, the window is brought forward and the
                            // add-document page is shown through the dispatcher, with
                            // isBatchProcess false.
                            if (!batch)
                            {
                                IsVisible = true;
                                IsTopMost = true;
                                WindowStyle = WindowStyle.SingleBorderWindow;
                                if (WindowState == WindowState.Minimized)
                                {
                                    WindowState = WindowState.Normal;
                                }
                                Application.Current.Dispatcher.Invoke(() => ShowPage(App.Kernel.Get<AddDocumentViewModel>(new ConstructorArgument("path", fileEvent.FullPath), new ConstructorArgument("isBatchProcess", false))));
                                IsTopMost = false;
                            }
                            else
                            {
                                // For a batch, the page opens only once the count reaches the
                                // number of batch files. With 3 files, counts 1 and 2 only report
                                // progress, and count 3 resets the counter and opens the page in
                                // batch mode.
                                _backgroundWorker.ReportProgress(currentCount);
                                if (_localData.BatchImportFiles.Count <= currentCount)
                                {
                                    currentCount = 0;
                                    IsVisible = true;
                                    IsTopMost = true;
                                    WindowStyle = WindowStyle.SingleBorderWindow;
                                    if (WindowState == WindowState.Minimized)
                                    {
                                        WindowState = WindowState.Normal;
                                    }
                                    Application.Current.Dispatcher.Invoke(() => ShowPage(App.Kernel.Get<AddDocumentViewModel>(new ConstructorArgument("isBatchProcess", true), new ConstructorArgument("path", fileEvent.FullPath))));
                                    IsTopMost = false;
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the flag is cleared. The event was already taken from the queue and is not put
        /// back.
        /// </summary>
        private void SilentUploadFailure(string message)
        {
            _isUploading = false;
        }

        /// <summary>
        /// If the information call fails, the local files are left as they are. Nothing is written
        /// unless all four paths resolve inside the working folder. The server information file is
        /// saved first. The file is moved to its server name only when the original exists and the
        /// server-named file does not, and the old information file is deleted. Dates are then set
        /// on both server files.
        /// </summary>
        private void SilentUploadSuccess()
        {
            _isUploading = false;
            var response = _apiService.GetDocumentInformation(_applicationData.SessionId, _uploadingDocumentId);
            if (!response.WasSuccessful) return;

            var di = response.ReturnValue;

            var originalFileName = Path.Combine(_localData.WorkingFolder, di.Document.OriginalFileName);
            var originalInfoName = Path.Combine(_localData.WorkingFolder, di.Document.OriginalFileName + Constants.InformationFileExtension);
            var serverFileName = Path.Combine(_localData.WorkingFolder, di.Document.ServerFileName);
            var serverInfoName = Path.Combine(_localData.WorkingFolder, di.Document.ServerFileName + Constants.InformationFileExtension);

            if (!IsInsideFolder(_localData.WorkingFolder, originalFileName) ||
                !IsInsideFolder(_localData.WorkingFolder, originalInfoName) ||
                !IsInsideFolder(_localData.WorkingFolder, serverFileName) ||
                !IsInsideFolder(_localData.WorkingFolder, serverInfoName))
            {
                return;
            }

            _fileManager.SaveDocument(serverInfoName, di);

            if (File.Exists(originalFileName) && !File.Exists(serverFileName))
            {
                _fileManager.DeleteFile(originalInfoName);
                _fileManager.CopyFile(originalFileName, serverFileName);
                _fileManager.DeleteFile(originalFileName);
            }

            _fileManager.SetDateCreated(serverInfoName, di.Document.DateCreated);
            _fileManager.SetDateCreated(serverFileName, di.Document.DateCreated);
            _fileManager.SetDateModified(serverInfoName, di.Document.DateModified);
            _fileManager.SetDateModified(serverFileName, di.Document.DateModified);
        }

        /// <summary>
        /// The root gets exactly one trailing separator, so "C:\Work" does not match
        /// "C:\Workspace\a.pdf". An empty folder means the current directory. Both paths are made
        /// full before a case-insensitive prefix test, so ".." parts are resolved first.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #endregion
    }
}
