/*
 * Wraps the licensing library's SecureLicenseManager so the server can validate its license and
 * read edition and feature limits from it. It can also drive the library's registration,
 * activation and deactivation forms. Each of ChangeSerialNumber, Activate, Deactivate and Reset
 * first calls GetLicense, which disposes the previously validated license and validates again.
 * That license lives in a static field shared by every instance. The Silent flag stops the
 * form-driven methods early and, through GetRequestInfo, tells the library not to show forms. The
 * limit and feature properties return the constructor's Express defaults.
 */
using System.IO;
using System.Linq;
using System.Text;
using DeployLX.Licensing.v5;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using System.ComponentModel;

namespace EvroNo.Server.Api {
    /// <summary>
    /// Passed as the licensed object to every SecureLicenseManager call and form, so the library
    /// validates against this type.
    /// </summary>
    public class License : ILicense {
        /// <summary>
        /// Static, so every License instance shares one validated license, and a GetLicense call on
        /// any instance disposes the license another instance obtained.
        /// </summary>
        private static SecureLicense _secureLicense;
        private readonly ILogger _logger;

        private string _serialNumber       = null;
        /// <summary>
        /// Express defaults: 3 concurrent sessions and 1000 documents, with every Allow flag false.
        /// </summary>
        private int _maximumConcurrentSessions = 3;
        private int _maximumDocuments          = 1000;

        private bool _allowFileEncryption  = false;
        private bool _allowMoreThan10Tags  = false;
        private bool _allowMultipleCabinets = false;
        private bool _allowFullSqlServer    = false;
        private bool _allowSearchByContents = false;
        private bool _allowEmailFiling      = false;
        private bool _allowShredOnDelete    = false;

        private bool _hasActivation;
        private bool _isActivated;

        private string _edition      = "Express Edition";
        private string _user         = "";
        private string _organization = "";

        /// <summary>
        /// When true, ChangeSerialNumber and Activate return false at once, and GetRequestInfo asks
        /// the library not to show any form.
        /// </summary>
        private bool _silent;

        public License(ILogger logger, bool silent) {
            _logger      = logger;
            _silent      = silent;
            _hasActivation = false;
            _isActivated   = false;

            _maximumConcurrentSessions = 3;
            _maximumDocuments = 1000;
            _allowMoreThan10Tags = false;
            _allowMultipleCabinets = false;
            _allowFullSqlServer = false;
            _allowSearchByContents = false;
            _allowEmailFiling = false;
            _allowFileEncryption = false;
            _allowShredOnDelete = false;

            _edition = "Express Edition";
            _user = "";
            _organization = "";
        }

        /// <summary>
        /// Reads an integer license value, or formats the default and parses it back. For example,
        /// a missing name with default 3 gives "3" and then 3. A stored value that is not an
        /// integer makes int.Parse throw FormatException.
        /// </summary>
        private static int GetSecureValueInt32(SecureLicense license, string name, int defaultValue) {
			return int.Parse(license.Values.ContainsKey(name) ? license.Values[name] : ((object) defaultValue).ToString());
		}

		/// <summary>
		/// Returns the stored string when the name is present; otherwise returns defaultValue
		/// unchanged, including null.
		/// </summary>
		private static string GetSecureValueString(SecureLicense license, string name, string defaultValue) {
			if (!license.Values.ContainsKey(name))
				return defaultValue;
			
			return license.Values[name];
		}

        /// <summary>
        /// Changing this affects only later calls, because each call builds its request info
        /// afresh.
        /// </summary>
        public bool Silent {
			get { return _silent; }
            set { _silent = value; }
		}
		
		public string SerialNumber {
			get { return _serialNumber; }
		}

        public string Edition {
            get { return _edition; }
        }

        public string User {
            get { return _user; }
        }

        public string Organization {
            get { return _organization; }
        }

        public int MaximumConcurrentSessions {
            get { return _maximumConcurrentSessions; }
        }

        public int MaximumDocuments {
            get { return _maximumDocuments; }
        }

        public bool AllowMoreThan10Tags {
            get { return _allowMoreThan10Tags; }
        }

        public bool AllowMultipleCabinets {
            get { return _allowMultipleCabinets; }
        }

        public bool AllowFullSqlServer {
            get { return _allowFullSqlServer; }
        }

        public bool AllowSearchByContents {
            get { return _allowSearchByContents; }
        }

        public bool AllowEmailFiling {
            get { return _allowEmailFiling; }
        }

        public bool AllowFileEncryption {
            get { return _allowFileEncryption; }
        }

        public bool AllowShredOnDelete {
            get { return _allowShredOnDelete; }
        }

        /// <summary>
        /// Builds a one-line summary. With the defaults it gives "Express Edition, 3 users, 1000
        /// documents", and each enabled feature appends ", Feature" in a fixed order.
        /// </summary>
        public override string ToString() {
            var text = new StringBuilder();
            text.Append(_edition);
            text.Append(", " + _maximumConcurrentSessions + " users");
            text.Append(", " + _maximumDocuments + " documents");

            if (_allowMoreThan10Tags)
                text.Append(", Unlimited Tags");
            if (_allowMultipleCabinets)
                text.Append(", Multiple Cabinets");
            if (_allowFullSqlServer)
                text.Append(", Full SQL Server");
            if (_allowSearchByContents)
                text.Append(", Search by Contents");
            if (_allowEmailFiling)
                text.Append(", Email Filing");
            if (_allowFileEncryption)
                text.Append(", File Encryption");
            if (_allowShredOnDelete)
                text.Append(", Shred on Delete");

            return text.ToString();
        }

        public bool HasActivation {
            get { return _hasActivation; }
        }

        public bool IsActivated {
            get { return _isActivated; }
        }

        /// <summary>
        /// Shows the registration form over a freshly validated license. Returns false when silent
        /// or when no license validates.
        /// </summary>
        public bool ChangeSerialNumber() {
			if (_silent)
                return false;
			
			var previousLicense = GetLicense();
			if (previousLicense == null)
                return false;
			
			var license = previousLicense.ShowRegistrationForm(this, null, GetRequestInfo());
			// The form counts as completed only when it returns a different license instance;
			// getting back the same instance, or null, yields false. The serial number is still
			// copied whenever a license comes back.
			var completed = license != null && !ReferenceEquals(license, previousLicense);
            if (license != null) {
                _serialNumber = license.SerialNumber;
                license.Dispose();
            }
			
			return completed;
		}

        /// <summary>
        /// Returns true without showing a form if the license's activation limit is already
        /// activated. Returns false if there is no license or no ActivationLimit.
        /// </summary>
        public bool Activate() {
            if (_silent)
                return false;
			
			var license = GetLicense();
			if (license == null)
                return false;
			
			var activation = license.Limits[typeof(ActivationLimit)] as ActivationLimit;
			if (activation == null)
                return false;
			if (activation.HasActivated)
                return true;
			
			var activateLicense = SecureLicenseManager.ShowForm(activation, null, this, null, GetRequestInfo(), null);
			// As with registration, only a new license instance from the form counts as success.
			var completed = activateLicense != null && !ReferenceEquals(activateLicense, license);
            if (activateLicense != null)
                activateLicense.Dispose();
			
			return completed;
		}

        /// <summary>
        /// Runs even when silent; the request info then asks the library not to show forms.
        /// </summary>
        public bool Deactivate() {
            var license = GetLicense();
			if (license == null) 
				return false;

            var completed = SecureLicenseManager.Deactivate(license, this, null, GetRequestInfo());
			return completed;
		}

        /// <summary>
        /// Disposes the current license and clears the serial number to an empty string rather than
        /// null.
        /// </summary>
        public void Reset() {
            var license = GetLicense();
			if (license == null) 
				return;

            license.Dispose();
			_serialNumber = string.Empty;
		}

        /// <summary>
        /// Catches only NoLicenseException, logging it when a logger is present and returning null;
        /// other exceptions from validation propagate to the caller.
        /// </summary>
        private SecureLicense GetLicense() {
            try {
                if (_secureLicense != null) {
                    _secureLicense.Dispose();
                    _secureLicense = null;
                }

                _secureLicense = SecureLicenseManager.Validate(this, null, GetRequestInfo());
                return _secureLicense;
            }
            catch (NoLicenseException nleEx) {
				if (_logger != null)
					_logger.Log("Failed to obtain license: " + nleEx.Message, LogLevels.Error);
				
				return null;
			}
		}

        /// <summary>
        /// DisableCache forces each validation to bypass any cached result, and DontShowForms
        /// follows the Silent flag.
        /// </summary>
        private LicenseValidationRequestInfo GetRequestInfo() {
            var info = new LicenseValidationRequestInfo {
                                                            DisableCache = true,
                                                            DontShowForms = _silent
                                                        };
            return info;
        }

    }
}
