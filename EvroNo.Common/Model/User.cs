using System;
using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This class represents a user.
    /// </summary>
    public class User : BusinessObject
    {
        #region Private instance variables

        /// <summary>
        /// _groups is written directly in the constructor, so initialising it does not go through
        /// UpdateField.
        /// </summary>
        private Guid _userId;
        private string _loginId;
        private string _loginPasswordHash;
        private bool _isActive;
        private string _firstNames;
        private string _lastName;
        private List<Group> _groups;
        private string _documentColumns;    
        private bool? _enableAutomaticLogin;
        private bool? _minimizeToSystemTray;
        private bool? _minimizeOnOpen;
        private bool? _AnimateScreenChanges;
        private string _PdfPrinter;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="User"/> class
        /// </summary>
        public User()
        {
            // Setting UserId clears IsNew, so IsNew is reset at the end of this constructor.
            UserId                  = Guid.NewGuid();
            IsActive                = true;
            FirstNames              = Constants.NewUserFirstNames;
            LastName                = Constants.NewUserLastName;
            EnableAutomaticLogin    = Constants.DefaultEnableAutomaticLogin;
            MinimizeToSystemTray    = Constants.DefaultMinimizeToSystemTray;
            MinimizeOnOpen          = Constants.DefaultMinimizeOnOpen;
            AnimateScreenChanges    = Constants.DefaultAnimateScreenChanges;
            // PdfPrinter starts empty rather than null.
            PdfPrinter              = Constants.DefaultPdfPrinter;
            // Groups is never null on a new user, but a later assignment of null through the
            // setter is stored as-is.
            _groups = new List<Group>();

            // This must stay after the UserId assignment, which sets IsNew to false.
            IsNew = true;
        }

        #endregion

        #region Simple properties

        /// <summary>
        /// Gets or sets the user's id.
        /// </summary>
        /// <value>The user's id.</value>
        public Guid UserId
        {
            get { return _userId; }
            // Any id assignment marks the user as existing.
            set { UpdateField(ref _userId, value, "UserId"); IsNew = false; }
        }

        /// <summary>
        /// Gets or sets the login id.
        /// </summary>
        /// <value>The login id.</value>
        public string LoginId
        {
            get { return _loginId; }
            set { UpdateField(ref _loginId, value, "LoginId"); }
        }

        /// <summary>
        /// Gets or sets the login password hash.
        /// </summary>
        /// <value>The login password hash.</value>
        public string LoginPasswordHash
        {
            get { return _loginPasswordHash; }
            set { UpdateField(ref _loginPasswordHash, value, "LoginPasswordHash"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the user is still active in the system.
        /// </summary>
        /// <value>If <c>true</c>, the user is active and is permitted to log in, otherwise <c>false</c>.</value>
        public bool IsActive
        {
            get { return _isActive; }
            set { UpdateField(ref _isActive, value, "IsActive"); }
        }

        /// <summary>
        /// Gets or sets the user's first names.
        /// </summary>
        /// <value>The user's first names.</value>
        public string FirstNames
        {
            get { return _firstNames; }
            set { UpdateField(ref _firstNames, value, "FirstNames"); }
        }

        /// <summary>
        /// Gets or sets the user's last name.
        /// </summary>
        /// <value>The user's last name.</value>
        public string LastName
        {
            get { return _lastName; }
            set { UpdateField(ref _lastName, value, "LastName"); }
        }
        
        /// <summary>
        /// Gets or sets the document columns.
        /// </summary>
        /// <value>
        /// The document columns.
        /// </value>
        public string DocumentColumns
        {
            get { return _documentColumns; }
            set { UpdateField(ref _documentColumns, value, "DocumentColumns"); }                
        }        

        /// <summary>
        /// Gets or sets a flag indicating if automatic login is allowed.
        /// </summary>
        /// <value>If <c>true</c>, automatic login is allowed.</value>
        public bool? EnableAutomaticLogin
        {
            get { return _enableAutomaticLogin; }
            set { UpdateField(ref _enableAutomaticLogin, value, "EnableAutomaticLogin"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if termination of EvroNo should be trapped, and removal to system tray be veracious instead.
        /// </summary>
        /// <value>If <c>true</c>, termination will result in EvroNo being removed to the system tray.</value>
        public bool? MinimizeToSystemTray
        {
            get { return _minimizeToSystemTray; }
            set { UpdateField(ref _minimizeToSystemTray, value, "MinimizeToSystemTray"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if EvroNo will minimize on opening.
        /// </summary>
        /// <value>If <c>true</c>, EvroNo will minimize on opening.</value>
        public bool? MinimizeOnOpen
        {
            get { return _minimizeOnOpen; }
            set { UpdateField(ref _minimizeOnOpen, value, "MinimizeOnOpen"); }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the display will animate changes in the GUI.
        /// </summary>
        /// <value>If <c>true</c>, screen changes will be animated.</value>
        public bool? AnimateScreenChanges
        {
            get { return _AnimateScreenChanges; }
            set { UpdateField(ref _AnimateScreenChanges, value, "AnimateScreenChanges"); }
        }

        /// <summary>
        /// Gets or sets the PDF printer to use.
        /// </summary>
        /// <value>The PDF printer.</value>
        public string PdfPrinter
        {
            get { return _PdfPrinter; }
            set { UpdateField(ref _PdfPrinter, value, "PdfPrinter"); }
        }

        #endregion

        #region Calculated properties

        /// <summary>
        /// Gets the full name of the user. This is a calculated property combining the first names and last name
        /// into a single string.
        /// </summary>
        /// <value>The name of the user.</value>
        public string FullName
        {
            // Trim drops the joining space when one part is empty or null. For example, first
            // names "Ann" with last name null give "Ann".
            get { return string.Format("{0} {1}", FirstNames, LastName).Trim(); }
        }

        #endregion

        #region There are some overriden methods here to make the user easier to see in the debugger

        /// <summary>
        /// Gets the full name of the user in textual format for the debugger.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return FullName;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks the value for a given field. This method is called when a field value changes to
        /// provide immediate feedback to the user while they are editing an object.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>
        /// A message indicating if the value in the field is valid or not.
        /// </returns>
        public override string this[string propertyName]
        {
            // Returns an empty string when valid. LoginPasswordHash and the preference flags are
            // not validated.
            get
            {
                switch (propertyName)
                {
                    case "LoginId":
                        // This must precede the length check so that a null LoginId does not
                        // throw.
                        if (string.IsNullOrEmpty(_loginId))    return ErrorMessages.LoginIdRequired;
                        if (_loginId.Length > Constants.LoginIdMaxLength)   return ErrorMessages.LoginIdTooLong;
                        break;

                    case "FirstNames":
                        // A user needs at least one of first names or last name. Because both
                        // cases run this same check, clearing either field can report the error on
                        // both.
                        if (string.IsNullOrEmpty(_firstNames) && string.IsNullOrEmpty(_lastName)) return ErrorMessages.UserNameRequired;
                        // A null first name is allowed here when a last name is present.
                        if (_firstNames != null && _firstNames.Length > Constants.FirstNamesMaxLength) return ErrorMessages.FirstNamesTooLong;
                        break;

                    case "LastName":
                        if (string.IsNullOrEmpty(_firstNames) && string.IsNullOrEmpty(_lastName)) return ErrorMessages.UserNameRequired;
                        // A null last name is allowed here when first names are present.
                        if (_lastName != null && _lastName.Length > Constants.LastNameMaxLength) return ErrorMessages.LastNameTooLong;
                        break;
                }

                return string.Empty;
            }
        }

        #endregion

        #region Navigation properties

        /// <summary>
        /// Gets or sets the documents.
        /// </summary>
        /// <value>The documents.</value>
        public virtual List<Document> Documents { get; set; }

        /// <summary>
        /// Gets or sets the sessions.
        /// </summary>
        /// <value>The sessions.</value>
        public virtual List<Session> Sessions { get; set; }

        /// <summary>
        /// Gets or sets the groups that have been assigned to this user.
        /// </summary>
        /// <value>The groups that have been assigned to this user.</value>
        public virtual List<Group> Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        /// <summary>
        /// Gets or sets the tasks.
        /// </summary>
        /// <value>The tasks.</value>
        public virtual List<Task> Tasks { get; set; }

        /// <summary>
        /// Gets or sets the database updates.
        /// </summary>
        /// <value>The database updates.</value>
        public virtual List<DatabaseUpdate> DatabaseUpdates { get; set; }

        #endregion
    }
}
