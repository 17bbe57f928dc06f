using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
    internal partial class CoreApi : IApi
    {
        #region Private Fields

        private readonly IDataStore _dataStore;
        private readonly IFileManager _fileManager;
        private readonly IIndexManager _indexManager;
        private readonly ILogger _logger;
        private readonly IServerMemoryStorage _serverMemoryStorage;
        private readonly CabinetSelector _cabinetSelector;
        private ServerConfiguration _serverConfiguration;

        private readonly int _pageSize;
        private readonly int _maximumReturnedDocuments;
        private readonly SessionCache<SearchInformation> _searchResultsCache;

        #endregion

        #region Log-in / Log-out Methods

        /// <summary>
        /// Logs the user in automatically, based on the incoming userAccount (account found on the client computer, not credentials) if automatic log-in
        /// is enabled for the server and for the user. If the account is not found, the account without its domain part is tried.
        /// </summary>
        /// <param name="userAccount"> User account (such as Active Directory) </param>
        /// <param name="fullName"> Full name used to log into the computer </param>
        /// <returns> </returns>
        public Result<Session> AutomaticLogIn(string userAccount, string fullName)
        {
            if (String.IsNullOrEmpty(userAccount)) throw new EvroNoException(ErrorMessages.UserAccountRequired);
            var serverConfiguration = _fileManager.LoadServer();
            if (!serverConfiguration.AllowAutomaticLogin) throw new EvroNoException(ErrorMessages.AutomaticLoginNotEnabled);
            var user = _dataStore.Users.GetOne(new UserByAccountQuery(userAccount));
            if (user == null)
            {
                //it's possible the admin set it up to use a non-fully-qualified account. Check for this:

                var pos = userAccount.IndexOf(@"\", StringComparison.Ordinal);
                if (pos > -1)
                {
                    // Keeps only the text after the first backslash, so "DOMAIN\jsmith" is retried
                    // as "jsmith". An account with no backslash gets no second lookup.
                    userAccount = userAccount.Substring(pos + 1);
                    user = _dataStore.Users.GetOne(new UserByAccountQuery(userAccount));
                }
            }
            if (user == null)
            {
                throw new EvroNoException(ErrorMessages.InvalidUserAccount);
            }
            // A user with no setting stored counts as enabled. Only an explicit false blocks
            // automatic log-in here.
            if (!user.EnableAutomaticLogin.GetValueOrDefault(true))
            {
                throw new EvroNoException(ErrorMessages.AutomaticLoginNotEnabled);
            }
            // Passes the stored hash back into LogIn, so automatic log-in goes through the same
            // checks, cleanup and session limit as a normal log-in without needing the password.
            return LogIn(user.LoginId, user.LoginPasswordHash, Guid.Empty);
        }

        /// <summary>
        /// Logs the user in, and creates a session they can use to make subsequent API calls. The session guid is returned as part
        /// of the Result or Result<T> message passed back to the caller.
        /// </summary>
        /// <returns> A new session if authentication was successful; otherwise an exception is thrown</returns>
        public Result<Session> LogIn(string loginId, string passwordHash, Guid lastSessionId)
        {
            if (String.IsNullOrEmpty(loginId)) throw new EvroNoException(ErrorMessages.LoginIdRequired);

            var user = _dataStore.Users.GetOne(new UserByLoginIdAndPasswordHashQuery(loginId, passwordHash));
            if (user == null) throw new EvroNoException(ErrorMessages.InvalidUserIdAndPassword);
            if (!user.IsActive) throw new EvroNoException(ErrorMessages.InvalidUserIdAndPassword);
            
            //first get rid of any timed-out sessions

            var earliestActivity = DateTime.Now.AddMilliseconds(-(4 * Constants.PollInterval));
            // A session is dropped once it has not polled for four poll intervals. With a 5000 ms
            // interval, anything idle for more than 20 seconds is removed.
            var timedout = _dataStore.Sessions.GetAll().Where(s => s.LastActivity < earliestActivity);
            foreach (var toDelete in timedout)
            {
                if (_logger != null)
                    _logger.Log("Removing session {0} for user {1}, as no contact since {2}", toDelete.SessionId.ToString(), toDelete.User.FullName, toDelete.LastActivity.ToString(Constants.SystemDateFormat));
                _dataStore.Sessions.Delete(toDelete);
            }

            var multipleSessionsAllowed = ConfigurationManager.AppSettings["MultipleSessions"];
            // Multiple sessions are disabled only when the setting is literally "false", in any
            // letter case. A missing, blank or other value leaves them allowed.
            if (!String.IsNullOrWhiteSpace(multipleSessionsAllowed) && multipleSessionsAllowed.ToLower() == "false")
            {
                //delete all sessions for this user; multiple sessions are not allowed

                var existingUserSessions = _dataStore.Sessions.GetAll().Where(s => s.UserId == user.UserId).ToList();
                foreach (var uSession in existingUserSessions)
                {
                    if (_logger != null)
                        _logger.Log("Removing session {0} for user {1}, as multiple sessions disabled", uSession.SessionId.ToString(), uSession.User.FullName);
                    _dataStore.Sessions.Delete(uSession);
                }
            }

            var numberOfSessions = _dataStore.Sessions.GetAll().Select(s => s.SessionId).Count();
            // Checked after both cleanups, so timed-out sessions and the user's replaced sessions
            // free their slots first. With ">=" the limit stays at most the licensed count once
            // the new session is added.
            if (numberOfSessions >= License.MaximumConcurrentSessions)
            {
                throw new EvroNoException(ErrorMessages.MaximumConcurrentUsersReached);
            }

            // Users without saved columns get defaults built from the current metadata fields.
            // They are saved once here so later log-ins skip this.
            if (String.IsNullOrWhiteSpace(user.DocumentColumns))
            {
                var mdfs = _dataStore.MetadataFields.GetAll();
                user.DocumentColumns = Helper.GetDefaultDocumentColumns(mdfs);
                _dataStore.Users.SaveChanges();
            }

            var session = new Session
                              {
                                  SessionId = Guid.NewGuid(),
                                  UserId = user.UserId,
                                  SessionStart = DateTime.Now,
                                  LastActivity = DateTime.Now,
                              };
            _dataStore.Sessions.Add(session);
            _dataStore.Sessions.SaveChanges();

            return new Result<Session>(session);
        }

        public Result LogOut(Guid sessionId)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Cached search results are keyed by session, so they are dropped here rather than
            // left behind for an ID that will no longer validate.
            _searchResultsCache.Remove(sessionId);

            var toBeEnded = _dataStore.Sessions.GetOne(new SessionByIdQuery(sessionId));
            if (toBeEnded != null)
            {
                _dataStore.Sessions.Delete(toBeEnded);
                _dataStore.Sessions.SaveChanges();
            }
            return new Result();
        }

        #endregion

        #region App (data sync) methods

        ///<summary>
        ///  Used by the client to keep track of DataSets that have changed and need to be re-loaded
        ///  Since we have only a Evrono.Api class, no events are fired; so we continuously poll
        ///  for dataset changes. Note that these changes are cleared automatically by the Poll() method
        ///  once they have been returned to the calling session.
        ///</summary>
        public Result<PollResult> Poll(Guid sessionId)
        {
            //An empty session ID can be used to check if the server is running, without needing to log in

            if (sessionId == Guid.Empty)
                return new Result<PollResult>(new PollResult());

            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            // Changes are captured before the reset below, so the caller still receives them.
            // After this poll they are cleared and not reported again.
            var pollResult = new PollResult {DataSetChanges = session.DataSetChangesEnum};

            // Only writes when there is something to clear, so routine polls with no changes cause
            // no save.
            if (session.DataSetChanges != null && (session.DataSetChanges > 0))
            {
                session.DataSetChanges = 0;
                _dataStore.Sessions.SaveChanges();
            }
            return new Result<PollResult>(pollResult);
        }
        #endregion

        #region Management methods (Sessions / Users)

        public Result<List<Session>> GetAllSessions(Guid sessionId)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            return new Result<List<Session>>(_dataStore.Sessions.GetAll().ToList());
        }

        public Result EndSession(Guid sessionId, Guid sessionToEndId)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            var sessionToEnd = _dataStore.Sessions.GetOne(new SessionByIdQuery(sessionToEndId));

            // An unknown session ID is reported as a bad argument, not as success, so the caller
            // knows nothing was ended.
            if (sessionToEnd == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            _dataStore.Sessions.Delete(sessionToEnd);
            _dataStore.Sessions.SaveChanges();
            return new Result();
        }

        public Result<List<User>> GetAllUsers(Guid sessionId)
        {
            var session = ValidateSession(sessionId);
            if (session == null) throw new EvroNoException(ErrorMessages.SessionTerminated);
            return new Result<List<User>>(_dataStore.Users.GetAll().ToList());
        }

        public Result<User> GetUser(Guid sessionId, Guid userId)
        {
            var session = ValidateSession(sessionId);
            if (session == null) throw new EvroNoException(ErrorMessages.SessionTerminated);
            var user = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            if (user == null) throw new EvroNoException(ErrorMessages.UserNotFound);
            return new Result<User>(user);
        }

        public Result SaveUser(Guid sessionId, User user)
        {
            if (user == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Users may save their own record. Changing anyone else's record requires
            // administrator rights.
            if (user.UserId != session.UserId)
                if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
                    throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Validation errors are returned in the result rather than thrown, so the client can
            // show the message.
            if (!user.IsValid) return new Result(user.Error);

            // Full names must be unique among users. The user's own record is excluded so
            // re-saving an unchanged name passes.
            var duplicatedUserName = _dataStore.Users.GetAll()
                .Any(u => u.FirstNames == user.FirstNames && u.LastName == user.LastName && u.UserId != user.UserId);

            if (duplicatedUserName)

                throw new EvroNoException(ErrorMessages.DuplicateUserName);

            if (String.IsNullOrWhiteSpace(user.DocumentColumns))
            {
                var mdfs = _dataStore.MetadataFields.GetAll();
                user.DocumentColumns = Helper.GetDefaultDocumentColumns(mdfs);
            }

            var existing = _dataStore.Users.GetOne(new UserByIdQuery(user.UserId));
            // An ID not found in the store is treated as a new user. Otherwise only the fields
            // listed below are copied onto the stored record.
            if (existing == null)
            {
                _dataStore.Users.Add(user);
            }
            else
            {
                existing.FirstNames = user.FirstNames;
                existing.LastName = user.LastName;
                existing.IsActive = user.IsActive;
                existing.LoginId = user.LoginId;
                existing.LoginPasswordHash = user.LoginPasswordHash;
                existing.DocumentColumns = user.DocumentColumns;
                existing.EnableAutomaticLogin = user.EnableAutomaticLogin;
                existing.MinimizeToSystemTray = user.MinimizeToSystemTray;
                existing.MinimizeOnOpen = user.MinimizeOnOpen;
                existing.AnimateScreenChanges = user.AnimateScreenChanges;
                existing.PdfPrinter = user.PdfPrinter;
            }

            // Flags every other session, not only this user's, so other clients reload the user
            // list on their next Poll. The caller's own session is skipped.
            var activeUserSessions = _dataStore.Sessions.GetAll().Where(s => s.SessionId != sessionId);
            foreach (var activeSession in activeUserSessions)
                activeSession.DataSetChangesEnum |= DataSets.Users;

            _dataStore.Users.SaveChanges();
            return new Result();
        }
        #endregion
    }
}
