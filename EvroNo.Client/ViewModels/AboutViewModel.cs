using System;
using System.Reflection;
using System.Text;
using EvroNo.Common;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class AboutViewModel : WindowViewModel
    {
        private readonly Common.Interfaces.IApi _apiService;

        public AboutViewModel(Common.Interfaces.IApi apiService)
        {
            _apiService = apiService;

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            ClientVersion = String.Format("EvroNo Client {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

            // The call runs synchronously inside the constructor, so creating the view model waits
            // for the server to answer.
            var serverVersion = Helpers.ApiHelper.MakeCall("Get Version", () => _apiService.GetVersion());
            if (serverVersion != null)
            {
                ServerVersion = String.Format("{0} {1} {2}", serverVersion.ProductName, serverVersion.VersionNumber, serverVersion.Edition);
                var license = new StringBuilder();
                license.AppendLine(string.Format("Serial Number: {0}", serverVersion.SerialNumber));
                // The organization and user lines are left out when empty or null; every other
                // line is always written.
                if (!string.IsNullOrEmpty(serverVersion.LicensedOrganization))
                {
                    license.AppendLine(string.Format("Organization: {0}", serverVersion.LicensedOrganization));
                }
                if (!string.IsNullOrEmpty(serverVersion.LicensedUser))
                {
                    license.AppendLine(string.Format("User: {0}", serverVersion.LicensedUser));
                }
                license.AppendLine(string.Format("{0}: {1}", Constants.FeatureConcurrentSessions, serverVersion.MaximumConcurrentSessions));
                license.AppendLine(string.Format("{0}: {1}", Constants.FeatureMaximumDocuments, serverVersion.MaximumDocuments));
                // Feature names are joined with ", ", so features A and B give "Features: A, B".
                license.AppendLine(string.Format("Features: {0}", string.Join(", ", serverVersion.Features)));
                License = license.ToString();
            }
            Copyright = Constants.CopyrightText;
            CopyrightWarning = Constants.CopyrightWarningText;
            DisplayName = "About " + Constants.ProductName;
        }

        public string ClientVersion { get; set; }
        public string ServerVersion { get; set; }
        public string Copyright { get; set; }
        public string License { get; set; }
        public string CopyrightWarning { get; set; }
    }
}
