using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Client.Interfaces
{
    /// <summary>
    /// The session-wide data every screen shares: the session, the signed-in user and the cached
    /// data sets.
    /// </summary>
    public interface IApplicationData
    {
        Guid SessionId { get; set; }
        string Server { get; set; }
        User User { get; set; }
        bool IsAdministrator { get; }
        List<Group> Groups { get; set; }
        List<User> Users { get; set; }
        List<MetadataField> MetadataFields { get; set; }
        List<Cabinet> Cabinets { get; set; }
        bool RememberTagValues { get; set; }
        List<DocumentMetadata> LastUsedTagValues { get; set; }
        Dictionary<string, BitmapSource> FileTypeImages { get; }

        /// <summary>
        /// Fetches again the data sets whose flags are set.
        /// </summary>
        void RefreshDataSets(DataSets modifications, IApi api);
    }
}
