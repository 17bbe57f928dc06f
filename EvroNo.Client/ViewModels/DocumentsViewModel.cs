/*
 * Runs document searches against the API service and keeps the matching rows in a collection that
 * a grid binds to, adding pages of rows on a background worker when the first call does not return
 * every match. A search started while the worker is still busy is queued, the worker is cancelled,
 * and the completion handler then runs the queued query. Toolbar commands act on the selected
 * rows. Their enabled state comes from read, write and delete permissions, which are recomputed
 * from the rows' flags whenever the selection changes. Copy and drag hand out virtual files whose
 * bytes are supplied on demand, either from the local working folder or by a block-by-block
 * download that also writes the local copy and its information file.
 */
namespace EvroNo.Client.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing.Printing;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using Common;
  using Common.Interfaces;
  using Common.Model;
  using Commands;
  using General;
  using Helpers;
  using Interfaces;
  using Ninject;

  /// <summary>
  /// View Model for the list of documents.
  /// </summary>
  public partial class DocumentsViewModel : PageViewModel
  {
    #region Fields

    /// <summary>
    /// These four backing fields are static, so every instance of this view model shares them: a
    /// new instance shows the previous results, description and preview state until a new search
    /// replaces them.
    /// </summary>
    private static string _resultsDescription;
    private static string _selectedLocalPreviewPath;
    private static bool _previewEnabled;
    private static System.Collections.ObjectModel.ObservableCollection<SearchResultRowBase> _searchResults;
    /// <summary>
    /// Holds the grid's multi-selection as plain objects; the commands below cast each item to
    /// SearchResultRowBase.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<object> _selectedSearchResults;
    private readonly IApplicationData _applicationData;
    private readonly BackgroundWorker _worker;
    private readonly IWindowService _windowService;
    private readonly IFileManager _fileManager;
    private readonly ILocalData _localData;
    /// <summary>
    /// Cached result of RefreshUsersPermissions; the Can* properties read it instead of scanning
    /// the selection on each call.
    /// </summary>
    private readonly Permission _selectionPermission;
    private readonly IApi _apiService;
    private SearchResultRowBase _selectedSearchResult;
    /// <summary>
    /// Holds only the latest query asked for while the worker is busy; a newer request overwrites
    /// an older one that has not run yet.
    /// </summary>
    private SearchQuery _pendingSearchQuery;
    private SearchQuery _lastSearchQuery;
    /// <summary>
    /// Row count reported by the first search call, used to decide whether the background worker
    /// must fetch more pages.
    /// </summary>
    private int _resultRowsToFetch;

    /// <summary>
    /// Static row type built from the metadata fields and the user's column list; rows are created
    /// as instances of it, so it must be set before AppendSearchResults runs.
    /// </summary>
    public static Type SearchResultRowType { get; set; }

    public static void ClearResults()
    {
      // Writes the backing field directly, so no SearchResults change notification is raised.
      _searchResults = null;
    }

    #endregion

    #region Constructors

    public DocumentsViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService, IFileManager fileManager, ILocalData localData)
    {
      _localData = localData;
      _apiService = apiService;
      _fileManager = fileManager;
      _windowService = windowService;
      _applicationData = applicationData;
      _selectionPermission = new Permission();
      SelectedSearchResults = new System.Collections.ObjectModel.ObservableCollection<object>();
      // Captures the dispatcher of the constructing thread; AppendSearchResults compares against
      // it to know whether it must marshal onto that thread.
      Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
      // Cancellation support lets PerformSearch stop a running fetch when a new query arrives.
      _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
      _worker.DoWork += BackgroundFetchNextResults;
      _worker.RunWorkerCompleted += BackgroundFetchCompleted;
      DisplayName = "Documents";
      ImageUrl = "/Images/Medium/document.png";
      // Each button's enabled state is bound to the matching Can* property; Add and Refresh have
      // no condition and are always enabled.
      this.ToolbarItems = new System.Collections.ObjectModel.ObservableCollection<CommandViewModel>
      {
        new CommandViewModel("Open", "/Images/Small/open.png", new RelayCommand(fn => this.OpenDocument(), fn => this.CanOpenDocument)),
        new CommandViewModel("Print", "/Images/Small/printer3.png", new RelayCommand(fn => this.PrintDocument(), fn => this.CanPrintDocument)),
        new CommandViewModel("Add", "/Images/Small/add.png", new RelayCommand(fn => this.AddDocument())),
        new CommandViewModel("Edit", "/Images/Small/edit.png", new RelayCommand(fn => this.EditDocument(), fn => this.CanEditDocument)),
        new CommandViewModel("Refresh", "/Images/Small/refresh.png", new RelayCommand(fn => this.RefreshQuery())),
        new CommandViewModel("Delete", "/Images/Small/delete.png", new RelayCommand(fn => this.DeleteDocument(), fn => this.CanDeleteDocument)),
        new CommandViewModel("Copy", "/Images/Small/copy.png", new RelayCommand(fn => this.CopyDocument(), fn => this.CanCopyDocument)),
        new CommandViewModel("E-Mail", "/Images/Small/mail_attachment.png", new RelayCommand(fn => this.EmailDocument(), fn => this.CanEmailDocument)),
        new CommandViewModel("Preview", "/Images/Small/document_view.png", new RelayCommand(fn => this.EnablePreviewDocument(), fn => this.CanEnablePreviewDocument)),
        new CommandViewModel("Create Pdf", "/Images/Small/document_lock.png", new RelayCommand(fn => this.PrintPdfDocument(), fn => this.CanPrintPdfDocument)),
        new CommandViewModel("Email Pdf", "/Images/Small/mail_lock.png", new RelayCommand(fn => this.PdfEmailDocument(), fn => this.CanPdfEmailDocument)),
      };
    }

    #endregion

    #region Event Handlers

    public event DocumentDragEventHandler StartDrag;

    protected void OnStartDrag(VirtualFileDataObject dataObjectEx)
    {
      // Raises the event only when there is at least one subscriber, so raising it with no
      // handlers does nothing.
      if (StartDrag != null)
      {
        StartDrag(this, new DocumentDragEventArgs(dataObjectEx));
      }
    }

    #endregion

    #region Public properties

    public System.Windows.Threading.Dispatcher Dispatcher { get; set; }

    public string ResultsDescription
    {
      get { return _resultsDescription; }
      private set { this.UpdateProperty(ref _resultsDescription, value, "ResultsDescription"); }
    }

    public bool PreviewEnabled
    {
      get { return _previewEnabled; }
      private set 
      { 
        // The path is worked out before the flag is stored: enabling downloads the current
        // selection (null when none is selected), and disabling clears the path to an empty
        // string.
        SelectedLocalPreviewPath = value ? DownloadDocumentForPreview() : ""; 
        this.UpdateProperty(ref _previewEnabled, value, "PreviewEnabled"); 
      }
    }

    public System.Collections.ObjectModel.ObservableCollection<SearchResultRowBase> SearchResults
    {
      get
      {
        return _searchResults;
      }
      private set
      {
        _searchResults = value;
        OnPropertyChanged("SearchResults");
      }
    }

    public SearchResultRowBase SelectedSearchResult
    {
      get
      {
        return _selectedSearchResult;
      }
      set
      {
        this.UpdateProperty(ref _selectedSearchResult, value, "SelectedSearchResult");
        // While preview is on, each selection change fetches the newly selected document and
        // points the preview at its local path.
        if (PreviewEnabled) SelectedLocalPreviewPath = DownloadDocumentForPreview();
      }
    }

    public string SelectedLocalPreviewPath
    {
      get { return _selectedLocalPreviewPath; }
      set {this.UpdateProperty(ref _selectedLocalPreviewPath, value, "SelectedLocalPreviewPath");}
    }

    public System.Collections.ObjectModel.ObservableCollection<object> SelectedSearchResults
    {
      get
      {
        return _selectedSearchResults;
      }

      set
      {
        _selectedSearchResults = value;
        if (_selectedSearchResults != null)
        {
          // Permissions are recomputed on every selection change, including in the collection
          // created in the constructor, which is assigned through this setter too.
          _selectedSearchResults.CollectionChanged += (s, a) => RefreshUsersPermissions();
        }
      }
    }

    /// <summary>
    /// Runs the first page of a query on the calling thread and leaves any remaining pages to the
    /// worker.
    /// </summary>
    public void PerformSearch(SearchQuery query)
    {
      LocalMachineHelper.WriteDiag("Executing Query...");
      // The row type is built once, on the first search, and reused until OnColumnsReOrdered
      // replaces it.
      if (SearchResultRowType == null)
      {
        SearchResultRowType = SearchResultHelper.CreateSearchResultRowType(_applicationData.MetadataFields, _applicationData.User.DocumentColumns);
      }

      // The worker cannot be restarted while it runs, so the query is parked and run again by
      // BackgroundFetchCompleted after cancellation finishes.
      if (_worker.IsBusy)
      {
        LocalMachineHelper.WriteDiag("Cancelling BackgroundFetchNextResults...");
        _pendingSearchQuery = query;
        _worker.CancelAsync();
        return;
      }

      DisplayName = query.Title;
      var result = ApiHelper.MakeCall("Search Documents", () => _apiService.SearchDocuments(_applicationData.SessionId, query.QueryText));
      // A failed call returns null; the previous results and description are then left on screen
      // unchanged.
      if (result == null) return;
      if (result.ReturnedMatches == 0) ResultsDescription = "No documents found";
      else ResultsDescription = string.Format("Displaying 1 to {0} out of {1}", result.ReturnedMatches, result.TotalMatches);
      // For example, ReturnedMatches 500 with 100 rows in the first reply shows "Displaying 1 to
      // 500 out of …" and leaves 400 rows for the worker.
      _resultRowsToFetch = result.ReturnedMatches;
      _lastSearchQuery = query;
      // The selection is cleared before the collection is replaced, so no selected row points into
      // the old result set.
      SelectedSearchResult = null;

      SearchResults = new System.Collections.ObjectModel.ObservableCollection<SearchResultRowBase>();

      if (result.Rows.Count > 0)
      {
        AppendSearchResults(result);
      }

      // Only starts the worker when the first reply held fewer rows than the reported match count.
      if (result.Rows.Count < _resultRowsToFetch)
      {
        _worker.RunWorkerAsync();
      }

      LocalMachineHelper.WriteDiag("Executed Query");
    }

    private void BackgroundFetchCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Runs only when a query was queued while the worker was busy; it is cleared first so that
      // the search it starts cannot run it a second time.
      if (_pendingSearchQuery == null) return;
      var pendingQuery = _pendingSearchQuery;
      _pendingSearchQuery = null;
      PerformSearch(pendingQuery);
    }

    private void BackgroundFetchNextResults(object sender, DoWorkEventArgs e)
    {
      try
      {
        int returnedRows;
        SearchResult result;
        // Pages through GetSearchResults until the collection reaches ReturnedMatches, the server
        // returns an empty page, or cancellation is requested, whichever happens first.
        do
        {
          LocalMachineHelper.WriteDiag("BackgroundFetchNextResults... ");
          result = ApiHelper.MakeCall("Get Search Results", () => _apiService.GetSearchResults(_applicationData.SessionId));
          // A failed call ends the fetch, leaving whatever rows have already been appended.
          if (result == null) return;

          AppendSearchResults(result);
          returnedRows = result.Rows.Count;
        } while (SearchResults.Count < result.ReturnedMatches && returnedRows > 0 && !_worker.CancellationPending && !e.Cancel);
      }
      catch(Exception ex)
      {
        // Exceptions are only logged, so the completed handler still runs and any queued query is
        // still started.
        LocalMachineHelper.WriteDiag("FetchNextResults failed with exception: " + ex.Message);
      }
      LocalMachineHelper.WriteDiag("BackgroundFetchNextResults Ended");
    }

    private void AppendSearchResults(SearchResult result)
    {
      LocalMachineHelper.WriteDiag("Appending search results...");
      foreach (var row in result.Rows)
      {
        var searchResultRow = SearchResultHelper.CreateSearchResultRowInstance(SearchResultRowType, _applicationData.FileTypeImages, row);

        // On the worker thread, CurrentDispatcher is a different dispatcher, so rows are added
        // through the captured UI dispatcher; the bound ObservableCollection is only changed on
        // that thread.
        if (Dispatcher == System.Windows.Threading.Dispatcher.CurrentDispatcher)
        {
          AppendRowToGrid(searchResultRow);
        }
        else
        {
          Dispatcher.Invoke(new Action<SearchResultRowBase>(AppendRowToGrid), searchResultRow);
        }
      }

      // Uses the counts from each page, so the description tracks the server's latest figures
      // while paging continues.
      if (result.ReturnedMatches == 0) ResultsDescription = "No documents found";
      else ResultsDescription = string.Format("Displaying 1 to {0} out of {1}", result.ReturnedMatches, result.TotalMatches);

      LocalMachineHelper.WriteDiag("Appended {0} search results", result.Rows.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    private void AppendRowToGrid(SearchResultRowBase searchResultRow)
    {
      SearchResults.Add(searchResultRow);
    }
    #endregion

    public bool CanOpenDocument
    {
      get
      {
        // Every action that only needs read access uses this same pairing: a non-empty selection
        // and read permission on all selected rows.
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void OpenDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      // Lazy cast of each selected item; it is enumerated once by ToArray when the command runs.
      var selectedSearchResultRows = from SearchResultRowBase srr in _selectedSearchResults select srr;

      // A fresh command is resolved from the kernel on each call and receives a snapshot array of
      // the selected rows.
      var command = App.Kernel.Get<OpenDocumentCommand>();
      command.Execute(selectedSearchResultRows.ToArray());
    }

    public bool CanEmailDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void EmailDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      var selectedSearchResultRows = from SearchResultRowBase srr in _selectedSearchResults select srr;

      var command = App.Kernel.Get<EmailDocumentCommand>();
      command.Execute(selectedSearchResultRows.ToArray());
    }

    public bool CanPrintDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void PrintDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      var selectedSearchResultRows = from SearchResultRowBase srr in _selectedSearchResults select srr;
      var command = App.Kernel.Get<PrintDocumentCommand>();
      command.Execute(selectedSearchResultRows.ToArray());
    }

    public bool CanPrintPdfDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void PdfEmailDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      var selectedSearchResultRows = from SearchResultRowBase srr in _selectedSearchResults select srr;
      var bullzipPdfPrinterName = string.Empty;
      // Scans the installed printers for one specific PDF printer name, compared in lower case;
      // the first match's original spelling is kept.
      foreach (var printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
      {
        if (printer.ToString().ToLower() == "bullzip pdf printer")
        {
          bullzipPdfPrinterName = printer.ToString();
          break;
        }
      }

      // When that printer is absent, only an explanatory message is shown and the command does not
      // run.
      if (bullzipPdfPrinterName == string.Empty)
      {
        _windowService.ShowMessage("Attaching files as pdf documents requires the Bullzip PDF Printer which can be downloaded from www.bullzip.com", "Bullzip PDF Printer Not Found");
      }
      else
      {
        var command = App.Kernel.Get<PdfEmailDocumentCommand>();
        command.Execute(selectedSearchResultRows.ToArray());
      }
    }

    public bool CanPdfEmailDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void PrintPdfDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      var selectedSearchResultRows = from SearchResultRowBase srr in _selectedSearchResults select srr;
      var command = App.Kernel.Get<PrintPdfDocumentCommand>();
      command.Execute(selectedSearchResultRows.ToArray());
    }

    public bool CanEnablePreviewDocument
    {
      get { return EvroNo.Client.Controls.PreviewersManager.PreviewAvailable; }
    }


    public void EnablePreviewDocument()
    {
      // Toggling goes through the PreviewEnabled setter, which downloads or clears the preview
      // path.
      PreviewEnabled = !PreviewEnabled;
    }

    public string DownloadDocumentForPreview()
    {
      // With no current row there is nothing to fetch, and null becomes the preview path.
      if (_selectedSearchResult == null)
        return null;

      var command = App.Kernel.Get<PreviewDocumentCommand>();

      command.Execute(new[] { _selectedSearchResult });
      // The returned path assumes the preview command leaves the file under the working folder
      // with its server filename.
      return Path.Combine(_localData.WorkingFolder, SelectedSearchResult.ServerFilename);
    }

    public bool CanEditDocument
    {
      get
      {
        // Editing needs exactly one selected row with write permission; a multi-selection disables
        // it.
        return _selectedSearchResults.Count == 1 && _selectionPermission.Write;
      }
    }

    public void EditDocument()
    {
      if (_selectedSearchResults.Count != 1) return;

      // Opens the edit page for the single selected row, passing its DocumentId as the constructor
      // argument named documentId.
      OnShowPage(App.Kernel.Get<EditDocumentViewModel>(new Ninject.Parameters.ConstructorArgument("documentId", ((SearchResultRowBase)SelectedSearchResults[0]).DocumentId)));
    }

    public bool CanDeleteDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Delete;
      }
    }

    public void DeleteDocument()
    {
      if (SelectedSearchResults.Count == 0) return;

      // One row names its file in the question; several rows give a count instead, for example
      // "these 3 documents".
      var message = _selectedSearchResults.Count == 1 ? string.Format(@"Are you sure you wish to delete the Document '{0}'?", ((SearchResultRowBase)SelectedSearchResults[0]).ServerFilename) : string.Format(@"Are you sure you wish to delete these {0} documents?", _selectedSearchResults.Count);
      if (this._windowService.ShowMessage(message, @"Delete Group", GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.No)
        return;

      // Load is called before WorkingFolder is read for the local paths below.
      _localData.Load();
      var deletedDocuments = 0;
      foreach (var row in from SearchResultRowBase srr in _selectedSearchResults select srr)
      {
        var filePath = Path.Combine(_localData.WorkingFolder, row.ServerFilename);
        var informationFilePath = filePath + Constants.InformationFileExtension;
        var isInWorkingFolder = IsInWorkingFolder(filePath);
        // The local copy is deleted only when its path resolves inside the working folder; if that
        // delete fails, the row is skipped and the server copy is kept.
        if (isInWorkingFolder && _fileManager.FileExists(filePath) && !_fileManager.DeleteFile(filePath))
        {
          _windowService.ShowMessage("Failed to delete " + row.ServerFilename + " as local copy is currently in use (" + filePath + ").", "Delete Document");
          continue;
        }

        // The side-car information file is removed too, so no stale metadata is left for a
        // document that no longer exists.
        if (isInWorkingFolder && _fileManager.FileExists(informationFilePath))
        {
          _fileManager.DeleteFile(informationFilePath);
        }

        // The server delete runs even when no local copy existed; only successful deletes are
        // counted.
        var result = ApiHelper.MakeCall("Delete Document", () => _apiService.DeleteDocument(_applicationData.SessionId, row.DocumentId));
        if (result)
        {
          deletedDocuments++;
        }
      }

      // The query is re-run only when at least one document was actually deleted on the server.
      if (deletedDocuments > 0) RefreshQuery();
    }
    
    #region DragAndDrop
    public bool CanCopyDocument
    {
      get
      {
        return _selectedSearchResults.Count > 0 && _selectionPermission.Read;
      }
    }

    public void CopyDocument()
    {
      if (_selectedSearchResults.Count == 0) return;

      // ExtraInfo carries the DocumentId as text, which GetFileContent parses back as a Guid;
      // StreamContents lets the file bytes be produced only when they are pasted.
      var fileDescriptors = from SearchResultRowBase srr in _selectedSearchResults
                            select new VirtualFileDataObject.FileDescriptor
                            {
                              Name = srr.ServerFilename,
                              ChangeTimeUtc = srr.DateModified.ToUniversalTime(),
                              Length = srr.Size,
                              ExtraInfo = srr.DocumentId.ToString(),
                              StreamContents = GetFileContent
                            };

      // Asynchronous transfer lets the paste target pull content through GetFileContent without
      // blocking at the time of the copy.
      var dataObjectEx = new VirtualFileDataObject { IsAsynchronous = true, PreferredDropEffect = DragDropEffects.Copy };
      dataObjectEx.SetData(fileDescriptors.ToList());
      Clipboard.SetDataObject(dataObjectEx);
    }

    #endregion

    public void AddDocument()
    {
      // Opens the add page with an empty path and no batch processing.
      var addDocumentViewModel = App.Kernel.Get<AddDocumentViewModel>(
        new Ninject.Parameters.ConstructorArgument("path", string.Empty),
        new Ninject.Parameters.ConstructorArgument("isBatchProcess", false));

      OnShowPage(addDocumentViewModel);
    }

    public void RefreshQuery()
    {
      // Does nothing until a search has completed at least once, since _lastSearchQuery is set
      // only after a successful search call.
      if (_lastSearchQuery != null) PerformSearch(_lastSearchQuery);
    }

    private void RefreshUsersPermissions()
    {
      // Each permission must hold on every selected row; with an empty selection All returns true,
      // which is why the Can* properties also check Count.
      _selectionPermission.Read = UserHasFlagOnSelectedDocuments(DocumentFlags.Read);
      _selectionPermission.Write = UserHasFlagOnSelectedDocuments(DocumentFlags.Write);
      _selectionPermission.Delete = UserHasFlagOnSelectedDocuments(DocumentFlags.Delete);
    }

    public bool UserHasFlagOnSelectedDocuments(DocumentFlags flag)
    {
      // Tests that every bit of the flag is set: for example, a row with Read|Write fails a test
      // for Delete. An item that is not a SearchResultRowBase makes Cast throw.
      return _selectedSearchResults.Cast<SearchResultRowBase>().All(sr => (sr.Flags & flag) == flag);
    }

    public IEnumerable<GridColumn> GetColumnDefinitions()
    {
      var columns = Helper.GetColumnsFromString(_applicationData.User.DocumentColumns);
      // The fixed columns are reversed and then each one is inserted at index 0, which keeps their
      // original order ahead of the user's columns: for [A, B], B goes in first and then A, giving
      // [A, B, …].
      var fixedColumns = Helper.GetFixedColumns().Reverse();

      foreach(var fixedColumn in fixedColumns)
      { 
        columns.Insert(0, fixedColumn);
      }

      foreach (var column in columns)
      {
        // Size columns get thousands separators and right alignment, for example 1234567 shown as
        // 1,234,567.
        if ((column.Name == Constants.ColumnNameSizeOnDisk) || (column.Name == Constants.ColumnNameSize))
        {
          column.DataFormatString = "{0:N0}";
          column.Alignment = Alignment.Right;
        }
        else
        {
          var metadataField = _applicationData.MetadataFields.FirstOrDefault(mf => mf.MetadataFieldName == column.Name);
          if (metadataField != null)
          {
            if (metadataField.FieldTypeEnum == MetadataFieldTypes.Integer)
            {
              column.DataFormatString = "{0:N0}";
              column.Alignment = Alignment.Right;
            }
            else if (metadataField.FieldTypeEnum == MetadataFieldTypes.Float)
            {
              // Doubled braces keep a literal placeholder: DecimalPlaces 2 gives "{0:N2}". Other
              // field types keep their default formatting.
              column.DataFormatString = string.Format("{{0:N{0}}}", metadataField.DecimalPlaces);
              column.Alignment = Alignment.Right;
            }
          }
        }
      }

      return columns;
    }

    public bool OnDragOver(IDataObject dataObject)
    {
      if (dataObject == null) return false;
      // Accepts ordinary file drops and virtual-file descriptor drops; any other data is refused.
      return dataObject.GetDataPresent(DataFormats.FileDrop) || dataObject.GetDataPresent("FileGroupDescriptorW");
    }

    public void OnDrop(IDataObject dataObject)
    {
      // Dropped files are extracted into the working folder by the helper.
      DragDropHelper.ExtractFiles(_fileManager, _localData.WorkingFolder, dataObject, _localData, _windowService);
    }

    public void OnColumnsReOrdered(string columns)
    {
      // The new column string is saved with the user on the server; if that save fails, the row
      // type is left as it was.
      _applicationData.User.DocumentColumns = columns;
      var result = ApiHelper.MakeCall("Save User", () => _apiService.SaveUser(_applicationData.SessionId, _applicationData.User));
      if (!result) return;
      // Force the creation of a new type.
      SearchResultRowType = SearchResultHelper.CreateSearchResultRowType(_applicationData.MetadataFields, _applicationData.User.DocumentColumns);
    }

    public void OnInitiateDrag(object source)
    {
      if (_selectedSearchResults.Count == 0) return;

      // Load is called before the drag starts, so the working folder is read fresh when
      // GetFileContent later builds its paths.
      _localData.Load();
      var fileDescriptors = from SearchResultRowBase srr in _selectedSearchResults
                            select new VirtualFileDataObject.FileDescriptor
                            {
                              Name = srr.ServerFilename,
                              ChangeTimeUtc = srr.DateModified.ToUniversalTime(),
                              Length = srr.Size,
                              ExtraInfo = srr.DocumentId.ToString(),
                              StreamContents = GetFileContent
                            };

      var dataObjectEx = new VirtualFileDataObject { IsAsynchronous = true, PreferredDropEffect = DragDropEffects.Copy };
      dataObjectEx.SetData(fileDescriptors.ToList());
      VirtualFileDataObject.DoDragDrop(source, dataObjectEx, DragDropEffects.Copy);
    }

    /// <summary>
    /// Any exception is shown and passed on, so the drop target sees the transfer fail instead of
    /// keeping whatever bytes were already written.
    /// </summary>
    private void GetFileContent(Tuple<Stream, string> info)
    {
      try
    {
      // The second tuple item is the descriptor's ExtraInfo, the document id text; a malformed
      // value throws and is handled by the catch below.
      var documentId = Guid.Parse(info.Item2);
      var result = _apiService.GetDocumentInformation(this._applicationData.SessionId, documentId);
      if (!result.WasSuccessful) throw new EvroNoException("Failed to get document information: " + result.Message);
      var documentInformation = result.ReturnValue;
      var filePath = Path.Combine(_localData.WorkingFolder, documentInformation.Document.ServerFileName);
      // A server filename that resolves outside the working folder returns without writing
      // anything to the target stream.
      if (!IsInWorkingFolder(filePath)) return;
      // The file is downloaded when there is no local copy or the copy is older than the server's
      // DateModified; the download streams into the target and refreshes the local copy at the
      // same time.
      if (!File.Exists(filePath) || Helper.LocalFileIsOutOfDate(filePath, result.ReturnValue.Document.DateModified))
      {
        DownloadFile(documentInformation, info.Item1);
      }
      else
      {
        using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        {
          // The current local copy is copied to the target in chunks of up to one megabyte until
          // Read returns 0.
          var buffer = new byte[Constants.MegaByte];
          var numRead = stream.Read(buffer, 0, buffer.Length);
          while (numRead > 0)
          {
            info.Item1.Write(buffer, 0, numRead);
            numRead = stream.Read(buffer, 0, buffer.Length);
          }
        }
      }
    }
    catch (Exception ex)
    {
      // A failure part-way through a download leaves the server-side download open, so it is
      // ended here; with none open the call just fails.
      _apiService.DocumentDownloadEnd(_applicationData.SessionId);
      _windowService.ShowMessage(ex.Message, "Copy Document", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Error);
      throw;
    }
  }

    private bool IsInWorkingFolder(string filePath)
    {
      // An empty working folder falls back to the current directory.
      var workingFolder = string.IsNullOrEmpty(_localData.WorkingFolder) ? "." : _localData.WorkingFolder;
      // The trailing separator stops a sibling folder from matching by prefix: with base C:\Work\,
      // the path C:\Work2\x is rejected, and ..\x resolves outside the folder, so it fails too.
      // Case is ignored.
      var baseFolder = Path.GetFullPath(workingFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return Path.GetFullPath(filePath).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
    }

    private void DownloadFile(DocumentInformation documentInformation, Stream outStream)
    {
      var filePath = Path.Combine(_localData.WorkingFolder, documentInformation.Document.ServerFileName);
      // Checked before any temporary file or server download is started.
      if (!IsInWorkingFolder(filePath)) throw new EvroNoException("Invalid document file name: " + documentInformation.Document.ServerFileName);

      // Metadata is staged in a temporary file and only copied next to the document after the
      // whole download has succeeded.
      var metadataFilePath = _fileManager.GetTempFilename();

      _fileManager.SaveDocument(metadataFilePath, documentInformation);

      var tempPath = _fileManager.GetTempFilename();

      // Begin, the data calls and End must run in this order on the session; a failure throws and
      // the caller ends the download.
      var result = _apiService.DocumentDownloadBegin(_applicationData.SessionId, documentInformation.Document.DocumentId);
      if (!result.WasSuccessful) throw new EvroNoException("Failed to begin download: " + result.Message);

      var fileOffset = 0;
      var dataLength = -1;
      // Starts at -1 so that the loop runs at least once. A file 2.5 blocks long takes three
      // calls, and the half block stops the loop; a file of exactly two blocks needs a third call
      // that returns 0 bytes.
      while (dataLength != 0)
      {
        var transferResult = _apiService.DocumentDownloadData(_applicationData.SessionId, fileOffset, Constants.FileTransferBlockSize);
        if (!transferResult.WasSuccessful) throw new EvroNoException("Failed to download data: " + transferResult.Message);

        dataLength = transferResult.ReturnValue.Length;
        _fileManager.AppendFile(tempPath, transferResult.ReturnValue);

        if (outStream != null) outStream.Write(transferResult.ReturnValue, 0, transferResult.ReturnValue.Length);

        // The offset advances by the bytes actually received, so each request continues where the
        // previous one stopped.
        fileOffset += dataLength;

        // If we got back less than a full block then we're at the end of the file.
        if (transferResult.ReturnValue.Length < Constants.FileTransferBlockSize) break;
      }

      // Closes the server-side transfer before any file is moved into the working folder.
      result = _apiService.DocumentDownloadEnd(_applicationData.SessionId);
      if (!result.WasSuccessful) throw new EvroNoException("Failed to end download: " + result.Message);

      var informationFileName = filePath + Constants.InformationFileExtension;

      // The information file is written before the document, and both are stamped with the
      // server's created and modified times, which the out-of-date check in GetFileContent later
      // compares against.
      _fileManager.CopyFile(metadataFilePath, informationFileName);
      _fileManager.DeleteFile(metadataFilePath);
      _fileManager.SetDateCreated(informationFileName, documentInformation.Document.DateCreated);
      _fileManager.SetDateModified(informationFileName, documentInformation.Document.DateModified);

      // The temporary data file replaces the working copy only after the transfer has fully
      // completed, so a failed download leaves the previous local file as it was.
      _fileManager.CopyFile(tempPath, filePath);
      _fileManager.DeleteFile(tempPath);
      _fileManager.SetDateCreated(filePath, documentInformation.Document.DateCreated);
      _fileManager.SetDateModified(filePath, documentInformation.Document.DateModified);
    }

  }
}
