/*
 * Backs an edit page for one document. Refresh fetches the document's information through the API
 * and keeps the returned Document as the object that the bound properties read and write. It also
 * resolves the owner and cabinet name from the application data and builds tag and permission
 * editors whose changes set ChangesMade. Save packs that same Document with metadata and
 * permissions rebuilt from the editors and sends it back. Most property getters dereference
 * _document, so Refresh must have filled it first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.Helpers;

namespace EvroNo.Client.ViewModels
{
	public class EditDocumentViewModel : EditPageViewModel
	{
		private readonly IApi _apiService;
		private readonly IApplicationData _applicationData;
		/// <summary>
		/// Set only by Refresh; the property setters write straight into this object, so Save sends
		/// whatever edits the page has bound.
		/// </summary>
		private Document _document;
		private User _owner;
		private readonly Guid _documentId;

		public EditDocumentViewModel(Guid documentId,  IApplicationData applicationData, IApi apiService)
		{
			_documentId = documentId;
			_applicationData = applicationData;
			_apiService = apiService;

			ImageUrl = "/Images/Medium/document.png";

			AddCancelToolbarItem();
		}

		#region Properties

		public string Title
		{
			get => _document.Title;
            set
            {
                _document.Title = value;
                OnPropertyChanged("Title");
            }
		}

		public User Owner
		{
			get => _owner;
            set => UpdateProperty(ref _owner, value, "Owner");
        }

		public DateTime DateAccessed
		{
			get => _document.DateAccessed;
            set
            {
                _document.DateAccessed = value;
                OnPropertyChanged("DateAccessed");
            }
		}

		public DateTime DateUploaded
		{
			get => _document.DateUploaded;
            set
            {
                _document.DateUploaded = value;
                OnPropertyChanged("DateUploaded");
            }
		}

		public DateTime DateCreated
		{
			get => _document.DateCreated;
            set
            {
                _document.DateCreated = value;
                OnPropertyChanged("DateCreated");
            }
		}

		public DateTime DateModified
		{
			get => _document.DateModified;
            set
            {
                _document.DateModified = value;
                OnPropertyChanged("DateModified");
            }
		}

	    /// <summary>
	    /// Plain auto-property with no change notification, filled by Refresh from the cabinet
	    /// list.
	    /// </summary>
	    public string CabinetName { get; set; }

		public string CabinetPath
		{
			get => _document.CabinetSubPath;
            set
            {
                _document.CabinetSubPath = value;
                OnPropertyChanged("CabinetPath");
            }
		}

		public string OriginalFilename
		{
			get => _document.OriginalFileName;
            set
            {
                _document.OriginalFileName = value;
                OnPropertyChanged("OriginalFilename");
            }
		}

		public string ServerFilename
		{
			get => _document.ServerFileName;
            set
            {
                _document.ServerFileName = value;
                OnPropertyChanged("ServerFilename");
            }
		}

		public long Size
		{
			get => _document.Size;
            set
            {
                _document.Size = value;
                OnPropertyChanged("Size");
            }
		}

		public long SizeOnDisk
		{
			get => _document.SizeOnDisk;
            set
            {
                _document.SizeOnDisk = value;
                OnPropertyChanged("SizeOnDisk");
            }
		}

		public ObservableCollection<TagEditorViewModel> TagValueEditors { get; private set; }

		public ObservableCollection<PermissionEditorViewModel> PermissionEditors { get; set; }

		#endregion

		#region Abstract Methods

		protected override void Refresh()
		{
			var docInfo = ApiHelper.MakeCall("Get Document Info", () => _apiService.GetDocumentInformation(_applicationData.SessionId, _documentId));

			// When the call yields null, the current document and editors are left as they were.
			if (docInfo == null)
				return;

			DisplayName = docInfo.Document.Title;
			_document = docInfo.Document;
			// FirstOrDefault leaves _owner null when no user matches OwnerId; assigning the field
			// rather than Owner raises no Owner change notification.
			_owner = _applicationData.Users.Where(u => u.UserId == _document.OwnerId).FirstOrDefault();
            // Null when no cabinet has the document's CabinetId.
            CabinetName = _applicationData.Cabinets.Where(c => c.CabinetId == _document.CabinetId).Select(c => c.CabinetName).FirstOrDefault();
			// New editor collections are built on every Refresh, so handlers are attached to the
			// fresh editors each time.
			TagValueEditors = new ObservableCollection<TagEditorViewModel>(TagEditorHelper.CreateTagEditorViewModels(_applicationData.MetadataFields, docInfo.Metadata));

			// Every tag editor reports its changes here so that an edit enables Save.
			foreach (var tag in TagValueEditors)
				tag.PropertyChanged += TagOrPermissionPropertyChanged;

			PermissionEditors = new ObservableCollection<PermissionEditorViewModel>(PermissionEditorHelper.CreatePermissionEditorViewModels(_applicationData.Groups, _applicationData.Users, docInfo.Permissions, _applicationData.User.UserId));

			foreach (var permission in PermissionEditors)
				permission.PropertyChanged += TagOrPermissionPropertyChanged;
		}

		void TagOrPermissionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Opening or closing an editor's popup alone is not an edit; any other property
			// change, such as a new tag value, marks the page changed.
			if (e.PropertyName != "PopupIsOpen")
				ChangesMade = true;
		}

		protected override bool CanSave()
		{
			// Needs at least one change and every tag editor valid; with no tag editors, All
			// returns true and only ChangesMade matters.
			return ChangesMade && TagValueEditors.All(t => t.IsValid);
		}

		protected override bool Save()
		{
			try
			{
				// Metadata and permissions are rebuilt from the editors' current state and keyed
				// to the document's id.
				var docInfo = new DocumentInformation
				{
					Document = _document,
					Metadata = TagEditorHelper.CreateDocumentMetadata(_document.DocumentId, TagValueEditors),
					Permissions = PermissionEditorHelper.CreateDocumentPermissions(_document.DocumentId, PermissionEditors)
				};

				var result = ApiHelper.MakeCall("Save Document", () => _apiService.SaveDocument(_applicationData.SessionId, docInfo));

				// The page moves on only when the API reports success.
				if (result)
					OnShowLastPage();
			}
			catch (Exception)
			{}

			// Returns false on every path, including success, because success is signalled by
			// OnShowLastPage instead.
			return false;
		}

		#endregion
	}
}
