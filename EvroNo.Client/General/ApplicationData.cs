using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Linq;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;
using EvroNo.Common;
using EvroNo.Common.Model;
using EvroNo.Common.Interfaces;
using MetadataField=EvroNo.Common.Model.MetadataField;

namespace EvroNo.Client.General
{
    /// <summary>
    /// Holds the session-wide cached data. The setters inside RefreshDataSets assign each
    /// replacement list under _updateLock. Each list is fetched before the lock is taken, so the
    /// lock is never held during a network call.
    /// </summary>
    public class ApplicationData : IApplicationData
    {
        private readonly object _updateLock = new object();

        #region Properties
        public Guid SessionId { get; set; }
        public string Server { get; set; }
        public User User { get; set; }

        public bool IsAdministrator
        {
            get
            {
                if (User == null)
                    return false;

                return User.Groups.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId);
            }
        }

        public List<Group> Groups { get; set; }
        public List<User> Users { get; set; }
        public List<MetadataField> MetadataFields { get; set; }
        public List<Cabinet> Cabinets { get; set; }
        public bool RememberTagValues { get; set; }
        public List<DocumentMetadata> LastUsedTagValues { get; set; }
        public Dictionary<string, BitmapSource> FileTypeImages { get; private set; } 
        #endregion

        public ApplicationData()
        {
            RememberTagValues = true;
            LastUsedTagValues = new List<DocumentMetadata>();
            FileTypeImages = new Dictionary<string, BitmapSource>();
        }


        /// <summary>
        /// Re-fetches only the data sets whose flags are set. It does nothing when there is no
        /// session, that is, when SessionId is empty.
        /// </summary>
        public void RefreshDataSets(DataSets modifications, IApi api)
        {
            if (SessionId == Guid.Empty)
                return;

            // If the user has been modified then refresh it and also refresh their groups
            if ((modifications & DataSets.User) == DataSets.User || (modifications & DataSets.MetadataFields) == DataSets.MetadataFields)
            {
                // A change to metadata fields also triggers this block. The search row type is
                // reset at the same time, because it is generated from the metadata fields.
                if (User != null)
                {
                    // Must clear this  for the document search view which uses a Dynamically created metadata type field
                    // which we don't want to try and use for refreshing
                    // The type is setup again when its needed
                    DocumentsViewModel.SearchResultRowType = null;

                    var user = ApiHelper.MakeCall("Get User", () => api.GetUser(SessionId, User.UserId));

                    // When the user fetch returns null, User becomes null. IsAdministrator then
                    // reports false.
                    if (user != null)
                        user.Groups = ApiHelper.MakeCall("Get Groups", () => api.GetUserGroups(SessionId, User.UserId));

                    lock (_updateLock)
                    {
                        User = user;
                    }
                }
            }

            // If the users has been modified then refresh them
            if ((modifications & DataSets.Users) == DataSets.Users)
            {
                var users = ApiHelper.MakeCall("Get Users", () => api.GetAllUsers(SessionId));
                lock (_updateLock)
                {
                    Users = users;
                }
            }

            // If the groups have been modified then refresh them
            if ((modifications & DataSets.Groups) == DataSets.Groups)
            {
                var groups = ApiHelper.MakeCall("Get Groups", () => api.GetAllGroups(SessionId));
                lock (_updateLock)
                {
                    Groups = groups;
                }
            }

            // If the cabinets have been modified then refresh them
            if ((modifications & DataSets.Cabinets) == DataSets.Cabinets)
            {
                var cabinets = ApiHelper.MakeCall("Get Cabinets", () => api.GetAllCabinets(SessionId));
                lock (_updateLock)
                {
                    Cabinets = cabinets;
                }
            }

            // If the metadata fields have been modified then refresh them
            if ((modifications & DataSets.MetadataFields) == DataSets.MetadataFields)
            {
                var metadataFields = ApiHelper.MakeCall("Get Tags", () => api.GetAllMetadataFields(SessionId));

                // Load the choice items for dropdown fields
                foreach (var metadataField in metadataFields.Where(mf => mf.FieldTypeEnum == MetadataFieldTypes.String))
                {
                    // The id is copied into a local so that each lambda captures its own field id
                    // rather than the shared loop variable.
                    var metadataFieldId = metadataField.MetadataFieldId;
                    metadataField.Choices = ApiHelper.MakeCall("Get Choices", () => api.GetMetadataFieldChoices(SessionId, metadataFieldId)).ToList();
                }

                lock (_updateLock)
                {
                    MetadataFields = metadataFields;
                }
            }
        }
    }
}
