/*
 * Edits which document columns the current user sees and in what order, using two lists: displayed
 * columns and available ones. Refresh loads the user from the API, parses the displayed list from
 * the user's column string, and builds the available list from the standard columns and metadata
 * fields not already shown. The commands move names between and within the lists; any change to
 * either list sets ChangesMade. Save writes the joined list back, updates the shared user, and
 * rebuilds the documents search row type.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Generic;

using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

using EvroNo.Client.Helpers;
using EvroNo.Client.Commands;
using EvroNo.Client.Interfaces;

namespace EvroNo.Client.ViewModels
{
	using Constants = EvroNo.Common.Constants;

	public class ChooseColumnsViewModel : EditPageViewModel
	{
		private readonly IApplicationData _applicationData;
		private readonly IApi _apiService;

		private string _selectedAvailableColumn;
		private string _selectedDisplayedColumn;

		private User _user;

		public ChooseColumnsViewModel(IApplicationData applicationData, IApi apiService)
		{
			_applicationData = applicationData;
			_apiService = apiService;
			DisplayName = string.Format("Setup {0} Choose Columns", Client.Constants.BreadcrumbSeparator);
			ImageUrl = "/Images/Medium/Column.png";

			AddColumnCommand = new RelayCommand(AddColumn, CanAddColumn);
			RemoveColumnCommand = new RelayCommand(RemoveColumn, CanRemoveColumn);
			MoveColumnUpCommand = new RelayCommand(MoveColumnUp, CanMoveColumnUp);
			MoveColumnDownCommand = new RelayCommand(MoveColumnDown, CanMoveColumnDown);
		}

		public ObservableCollection<string> DisplayedColumns { get; private set; }
		public ObservableCollection<string> AvailableColumns { get; private set; }

		public ICommand AddColumnCommand { get; private set; }
		public ICommand RemoveColumnCommand { get; private set; }
		public ICommand MoveColumnUpCommand { get; private set; }
		public ICommand MoveColumnDownCommand { get; private set; }

		public string SelectedAvailableColumn
		{
			get { return _selectedAvailableColumn; }
			set
			{
				if (_selectedAvailableColumn == value)
					return;

				_selectedAvailableColumn = value;
				OnPropertyChanged("SelectedAvailableColumn", false);
			}
		}
		public string SelectedDisplayedColumn
		{
			get { return _selectedDisplayedColumn; }
			set
			{
				if (_selectedDisplayedColumn == value)
					return;

				_selectedDisplayedColumn = value;
				OnPropertyChanged("SelectedDisplayedColumn", false);
			}
		}


		private bool CanAddColumn(object param)
		{
			return SelectedAvailableColumn != null;
		}
		/// <summary>
		/// Moves the selected name across and selects it in the displayed list; clearing the
		/// available selection disables this command until the user picks again.
		/// </summary>
		private void AddColumn(object param)
		{
			string column = SelectedAvailableColumn;
			this.AvailableColumns.Remove(column);
			this.DisplayedColumns.Add(column);
			this.SelectedDisplayedColumn = column;
			this.SelectedAvailableColumn = null;
		}
		private bool CanRemoveColumn(object param)
		{
			return SelectedDisplayedColumn != null;
		}
		/// <summary>
		/// Mirror of AddColumn: the name goes back to the available list and stays selected there.
		/// </summary>
		private void RemoveColumn(object param)
		{
			string column = SelectedDisplayedColumn;
			this.DisplayedColumns.Remove(column);
			this.AvailableColumns.Add(column);
			this.SelectedAvailableColumn = column;
			this.SelectedDisplayedColumn = null;
		}
		private bool CanMoveColumnUp(object param)
		{
			// The && stops before First() when nothing is selected, so an empty list is never
			// asked for its first item.
			return SelectedDisplayedColumn != null && SelectedDisplayedColumn != DisplayedColumns.First();
		}
		/// <summary>
		/// CanMoveColumnUp keeps the index at 1 or more; in [A, B, C] moving C removes it from
		/// index 2 and inserts it at 1, giving [A, C, B].
		/// </summary>
		private void MoveColumnUp(object param)
		{
			string column = SelectedDisplayedColumn;
			int columnIndex = DisplayedColumns.IndexOf(column);

			DisplayedColumns.Remove(column);
			DisplayedColumns.Insert(--columnIndex, column);
			SelectedDisplayedColumn = column;
		}
		private bool CanMoveColumnDown(object param)
		{
			return SelectedDisplayedColumn != null && SelectedDisplayedColumn != DisplayedColumns.Last();
		}
		/// <summary>
		/// In [A, B, C] moving B removes it from index 1, leaving [A, C], and inserts it at 2,
		/// giving [A, C, B]; CanMoveColumnDown keeps the new index within the shortened list.
		/// </summary>
		private void MoveColumnDown(object param)
		{
			string column = SelectedDisplayedColumn;
			int columnIndex = DisplayedColumns.IndexOf(column);

			DisplayedColumns.Remove(column);
			DisplayedColumns.Insert(++columnIndex, column);
			SelectedDisplayedColumn = column;
		}

		/// <summary>
		/// A null user leaves both lists as they were. The handlers are attached after each
		/// collection is filled from its constructor, so loading itself does not set ChangesMade.
		/// Available names list the standard columns first, then metadata fields.
		/// </summary>
		protected override void Refresh()
		{
			_user = ApiHelper.MakeCall("Get User", () => _apiService.GetUser(_applicationData.SessionId, _applicationData.User.UserId));
			if (_user == null)
				return;

			IEnumerable<string> displayedColumns = Helper.GetColumnsFromString(_user.DocumentColumns).Select(c => c.Name);
			DisplayedColumns = new ObservableCollection<string>(displayedColumns);
			DisplayedColumns.CollectionChanged += (sender, args) => ChangesMade = true;

			IEnumerable<string> standardFieldNames = Helper.GetColumnsFromString(Constants.StandardColumns).Where(c => !displayedColumns.Contains(c.Name)).Select(c => c.Name);
			IEnumerable<string> metadataFieldNames = _applicationData.MetadataFields.Where(m => !displayedColumns.Contains(m.MetadataFieldName)).Select(m => m.MetadataFieldName);
			List<string> availableColumns = new List<string>(standardFieldNames);
			availableColumns.AddRange(metadataFieldNames);
			AvailableColumns = new ObservableCollection<string>(availableColumns);
			AvailableColumns.CollectionChanged += (sender, args) => ChangesMade = true;
		}

		/// <summary>
		/// The displayed names are joined in their current order, so the order set with the move
		/// commands is what gets stored.
		/// </summary>
		protected override bool Save()
		{
			_user.DocumentColumns = string.Join(Constants.ColumnSpecificationColumnSeparator, DisplayedColumns);

			bool success = ApiHelper.MakeCall("Save User", () => _apiService.SaveUser(_applicationData.SessionId, _user));
			if (!success)
				return false;

			// The shared user is updated only after the API save succeeds, so a failed save leaves
			// the rest of the client on the old columns.
			_applicationData.User.DocumentColumns = _user.DocumentColumns;

			//Refresh the SearchResultRowType to reflect the changes made.
			DocumentsViewModel.SearchResultRowType = Helpers.SearchResultHelper.CreateSearchResultRowType(_applicationData.MetadataFields, _applicationData.User.DocumentColumns);
			// Results already shown were built with the previous row type, so they are cleared.
			DocumentsViewModel.ClearResults();

			return true;
		}
	}
}
