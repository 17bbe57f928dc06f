/*
 * Lists all tags and handles adding and deleting them. RefreshItems fetches every field and wraps
 * each in an editor page built by the Ninject kernel, replacing the whole item list. AddItem opens
 * an editor on a fresh model. DeleteItem asks for confirmation, deletes through the API, then
 * drops the entry and refreshes the shared tag data set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using Ninject;
using Ninject.Parameters;

namespace EvroNo.Client.ViewModels
{
    public class MetadataFieldsViewModel : ListPageViewModel
    {
        #region Fields

        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;

        #endregion

        public MetadataFieldsViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService)
            : base("Tag")
        {
            _applicationData = applicationData;
            _windowService = windowService;

            _apiService = apiService;

            DisplayName = string.Format("Setup {0} Tags", Constants.BreadcrumbSeparator);
            ImageUrl = "/Images/Medium/tag.png";
        }

        #region Overrides

        public override void RefreshItems()
        {
            var results = ApiHelper.MakeCall("Get Tags", () => _apiService.GetAllMetadataFields(_applicationData.SessionId));

            //list will be null if the user does not have rights to the item
            if (results == null)
                return;

            // A new collection is built and assigned as a whole instead of changing the existing
            // Items in place.
            var items = new ObservableCollection<PageViewModel>();
            foreach (MetadataField result in results)
            {
                // The argument name must match the "metadataField" parameter of
                // MetadataFieldViewModel's constructor. The kernel supplies the other parameters.
                var fieldViewModel = App.Kernel.Get<MetadataFieldViewModel>(new ConstructorArgument("metadataField", result));
                items.Add(fieldViewModel);
            }

            Items = items;
        }

        public override void AddItem()
        {
            // The editor gets a fresh MetadataField that is not fetched from the server.
            OnShowPage(App.Kernel.Get<MetadataFieldViewModel>(new ConstructorArgument("metadataField", new MetadataField())));
        }

        public override void DeleteItem()
        {
            if (SelectedItem == null) return;

            var field = (MetadataFieldViewModel)SelectedItem;

            GenericMessageBoxResult result = _windowService.ShowMessage(string.Format("Are you sure you wish to delete the tag '{0}'?", field.MetadataFieldName),
                                                "Delete Tag", GenericMessageBoxButton.OkCancel, GenericMessageBoxIcon.Information);

            // Only Cancel stops the delete; any other answer goes ahead.
            if (result == GenericMessageBoxResult.Cancel)
                return;

            var wasSuccessful = ApiHelper.MakeCall("Delete Tag", () => _apiService.DeleteMetadataField(_applicationData.SessionId, field.MetadataFieldId));

            if (wasSuccessful)
            {
                // The entry is removed locally only after the server reports success, so a failed
                // delete leaves the list unchanged.
                Items.Remove(SelectedItem);
                _applicationData.RefreshDataSets(DataSets.MetadataFields, _apiService);
            }
        }
        #endregion
    }
}
