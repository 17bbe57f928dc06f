/*
 * Lists every cabinet from the API as a CabinetViewModel that the Ninject kernel builds, so
 * selecting or adding an item opens that edit page. Deleting asks first, calls the API, then
 * removes the item locally and reloads the shared cabinet data set. An extra toolbar command
 * starts a rebuild-index task for the selected cabinet and shows its progress in a dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

using Ninject;

using EvroNo.Common;
using EvroNo.Common.Model;
using EvroNo.Common.Interfaces;

using EvroNo.Client.Windows;
using EvroNo.Client.Commands;
using EvroNo.Client.Interfaces;
using EvroNo.Client.Helpers;

namespace EvroNo.Client.ViewModels
{
	public class CabinetsViewModel : ListPageViewModel
	{
		private readonly IApi _apiService;
		private readonly IWindowService _windowService;
		private readonly IApplicationData _applicationData;

		public CabinetsViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService) : base("Cabinet")
		{
			this._applicationData = applicationData;
			this._windowService = windowService;
			this._apiService = apiService;
			DisplayName = string.Format("Setup {0} Cabinets", Constants.BreadcrumbSeparator);
			ImageUrl = "/Images/Medium/cabinet.png";

			// Enabled only while a cabinet is selected.
			ToolbarItems.Add(new CommandViewModel
			{
				DisplayName = "Rebuild Index",
				ImageUrl = "/Images/Small/rebuildIndex.png",
				Command = new RelayCommand(fn => RebuildIndex(), fn => SelectedItem != null)
			});
		}

		/// <summary>
		/// A null result from the call leaves the current Items as they are; otherwise a new
		/// collection is built and assigned in one step.
		/// </summary>
		public override void RefreshItems()
		{
			List<Cabinet> cabinets = ApiHelper.MakeCall("Get Cabinets", () => _apiService.GetAllCabinets(_applicationData.SessionId));
			if (cabinets == null)
				return;

			ObservableCollection<PageViewModel> newItems = new ObservableCollection<PageViewModel>();

			foreach (Cabinet cabinet in cabinets)
			{
				// The argument name "cabinet" has to match the CabinetViewModel constructor
				// parameter name; the kernel supplies the other constructor arguments.
				CabinetViewModel cabinetViewModel = App.Kernel.Get<CabinetViewModel>(new Ninject.Parameters.ConstructorArgument("cabinet", cabinet));
				newItems.Add(cabinetViewModel);
			}

			Items = newItems;
		}

		public override void AddItem()
		{
			// Opens the edit page on a new, unsaved Cabinet; if that model reports IsNew, its
			// Refresh fills the form without calling the API.
			OnShowPage(App.Kernel.Get<CabinetViewModel>(new Ninject.Parameters.ConstructorArgument("cabinet", new Cabinet())));
		}

		public override void DeleteItem()
		{
			if (SelectedItem == null)
				return;

			CabinetViewModel cabinetViewModel = (CabinetViewModel)SelectedItem;

			GenericMessageBoxResult deleteCabinetResult = _windowService.ShowMessage(string.Format("Are you sure you wish to delete the cabinet '{0}'?", cabinetViewModel.CabinetName),
				"Delete Cabinet",
				GenericMessageBoxButton.YesNo,
				GenericMessageBoxIcon.Information);

			// Any answer other than No goes ahead with the delete.
			if (deleteCabinetResult == GenericMessageBoxResult.No)
				return;

			Result result = _apiService.DeleteCabinet(_applicationData.SessionId, cabinetViewModel.CabinetId);
			if (result.WasSuccessful)
			{
				// The item is removed from the list directly rather than reloading it, and the
				// shared data set is refreshed so other pages drop the cabinet too.
				Items.Remove(SelectedItem);
				_applicationData.RefreshDataSets(DataSets.Cabinets, _apiService);
			}
			else
				_windowService.ShowMessage(result.Message, "Delete Cabinet", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Error);
		}

		/// <summary>
		/// Asks for confirmation, then builds a rebuild-index task that carries the selected
		/// cabinet's id as ObjectId. The task is started on the progress view model before the
		/// dialog bound to it is shown.
		/// </summary>
		private void RebuildIndex()
		{
			GenericMessageBoxResult rebuildIndexResult = _windowService.ShowMessage("Rebuilding an Index will prevent users from searching, adding documents and modifying documents that belong to this Cabinet.\n\nAre you sure you wish to continue?",
				"Rebuild Index",
				GenericMessageBoxButton.YesNo,
				GenericMessageBoxIcon.Error);

			if (rebuildIndexResult == GenericMessageBoxResult.No)
				return;

			if (SelectedItem == null)
				return;

			CabinetViewModel cabinetViewModel = (CabinetViewModel)SelectedItem;

			Task task = new Task
			{
				TaskTypeEnum = TaskTypes.RebuildIndex,
				ObjectId = cabinetViewModel.CabinetId
			};

			TaskProgressWindow taskProgressWindow = new TaskProgressWindow();
			TaskProgressViewModel taskProgressViewModel = App.Kernel.Get<TaskProgressViewModel>();
			taskProgressViewModel.StartTask(task);

			_windowService.ShowDialog(taskProgressWindow, taskProgressViewModel);
		}
	}
}
