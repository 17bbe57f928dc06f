using System;
using System.IO;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This class represents the configuration attributes for a EvroNo Server.
    /// </summary>
    public class ServerConfiguration : BusinessObject
    {
        #region Private instance variables

        /// <summary>
        /// Only FileNamingPattern, TempFolder and the two login flags go through UpdateField.
        /// ServerId and ServerName are plain auto-properties with no change tracking.
        /// </summary>
        private string _fileNamingPattern;
        private string _tempFolder;
        private bool _allowAutomaticLogin;
        private bool _createAutomaticUserAccounts;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfiguration"/> class.
        /// </summary>
        public ServerConfiguration()
        {
            // There is no IsNew handling in this constructor, unlike Cabinet and User.
            ServerId                    = Guid.NewGuid();
            ServerName                  = Environment.MachineName;
            FileNamingPattern           = Constants.DefaultFileNamingPattern;
            // The temp folder defaults to a subfolder of the product folder. It must stay
            // non-empty and within Constants.TempFolderMaxLength to pass validation.
            TempFolder                  = Path.Combine(Helper.GetProductFolder(), Constants.TempFolder);
            AllowAutomaticLogin         = Constants.DefaultAllowAutomaticLogin;
            CreateAutomaticUserAccounts = Constants.DefaultCreateAutomaticUserAccounts;
        }

        /// <summary>
        /// Gets or sets the server id.
        /// </summary>
        /// <value>The server id.</value>
        public Guid ServerId { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the file naming pattern.
        /// </summary>
        /// <value>The file naming pattern.</value>
        public string FileNamingPattern
        {
            get { return _fileNamingPattern; }
            set { UpdateField(ref _fileNamingPattern, value, "FileNamingPattern"); }
        }

        /// <summary>
        /// Gets or sets the temp folder.
        /// </summary>
        /// <value>
        /// The temp folder.
        /// </value>
        public string TempFolder
        {
            get { return _tempFolder; }
            set { UpdateField(ref _tempFolder, value, "TempFolder"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if automatic logins should be allowed.
        /// </summary>
        /// <value><c>true</c> if automatic logins should be allowed; otherwise, <c>false</c>.</value>
        public bool AllowAutomaticLogin
        {
            get { return _allowAutomaticLogin; }
            set { UpdateField(ref _allowAutomaticLogin, value, "AllowAutomaticLogin"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [create automatic user accounts].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [create automatic user accounts]; otherwise, <c>false</c>.
        /// </value>
        public bool CreateAutomaticUserAccounts
        {
            get { return _createAutomaticUserAccounts; }
            set { UpdateField(ref _createAutomaticUserAccounts, value, "CreateAutomaticUserAccounts"); }
        }

        /// <inherit-doc/>
        public override string this[string propertyName]
        {
            // Returns empty for valid values and for any property that is not listed.
            get
            {
                switch (propertyName)
                {
                    case "FileNamingPattern":
                        // The required check comes before the length check, so a null pattern
                        // never reaches .Length.
                        if (string.IsNullOrEmpty(_fileNamingPattern)) return ErrorMessages.FileNamingPatternRequired;
                        if (_fileNamingPattern.Length > Constants.FileNamingPatternMaxLength) return ErrorMessages.FileNamingPatternTooLong;
                        break;

                    case "TempFolder":
                        if (string.IsNullOrEmpty(_tempFolder)) return ErrorMessages.TempFolderRequired;
                        if (_tempFolder.Length > Constants.TempFolderMaxLength) return ErrorMessages.TempFolderTooLong;
                        break;
                }

                return string.Empty;
            }
        }
    }
}
