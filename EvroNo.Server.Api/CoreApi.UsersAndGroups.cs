/*
 * Handles user, session, group and cabinet requests against the shared _dataStore, returning a
 * Result or throwing EvroNoException. Most methods first check the session with ValidateSession,
 * then, where a change needs it, require the administrators group through AuthorizeSession, then
 * load the target entity and fail if it is absent. Each mutating method edits tracked entities and
 * ends with one SaveChanges call on a single repository. DeleteUser, SaveGroup and DeleteGroup
 * also flag every other session with a DataSets bit so those sessions know users or groups
 * changed. DeleteSession is the one method that skips session validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Server.Core.Sys;

namespace EvroNo.Server.Api
{
    internal partial class CoreApi : IApi
    {
        /*************************************************************************************************/
        /* Users API */

        // Delete User
        public Result DeleteUser(Guid sessionId, Guid userId)
        {
            // The session object is kept, not just tested, because its UserId is needed below to
            // stop administrators deleting their own account.
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            // The lookup comes before the self-delete check, so an unknown id reports UserNotFound
            // even when it matches nothing else.
            var existingUser = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            if (existingUser == null)
                throw new EvroNoException(ErrorMessages.UserNotFound);
            if (userId == session.UserId)
                throw new EvroNoException(ErrorMessages.CantDeleteOwnAccount);

            // Get all documents the user owns
            var documents = _dataStore.Documents.GetAll(new DocumentByOwnerIdQuery(existingUser.UserId)).Select(d => d);
            // Deletion is refused while the user owns any document; nothing has been changed at
            // this point, so the store is untouched on this error.
            if (documents.Any())
                throw new EvroNoException(ErrorMessages.CantDeleteUserWhoOwnsDocuments);

            // Delete all document permissions the user has
            var userDocumentPermissions =
                _dataStore.DocumentPermissions.GetAll().Where(dp => dp.UserId == existingUser.UserId);
            // Permissions are found by scanning every document permission and keeping those whose
            // UserId matches, then each is deleted before the user's group links are cleared and
            // the user removed.
            foreach (var documentPermission in userDocumentPermissions)
                _dataStore.DocumentPermissions.Delete(documentPermission);

            // First, unassign all the user groups
            existingUser.Groups.Clear();

            // Now delete the user
            _dataStore.Users.Delete(existingUser);

            // Set all active sessions to refresh their user group data
            foreach (var sess in _dataStore.Sessions.GetAll().Where(s => s.SessionId != sessionId))
                sess.DataSetChangesEnum |= DataSets.Users;

            // Save changes
            _dataStore.Users.SaveChanges();

            // Other sessions get DataSets.Users OR-ed into DataSetChangesEnum, which keeps any
            // flags already set; the caller's session is excluded.
            return new Result();
        }


        /*************************************************************************************************/
        /* Sessions API */

        public Result DeleteSession(Guid sessionId)
        {
            // No ValidateSession call here, so the id alone is enough to end a session.
            var session = _dataStore.Sessions.GetOne(new SessionByIdQuery(sessionId));
            // An unknown id returns an empty Result, so deleting the same session twice is not an
            // error.
            if (session == null)
                return new Result();

            _dataStore.Sessions.Delete(session);
            _dataStore.Sessions.SaveChanges();

            return new Result();
        }

        /*************************************************************************************************/
        /* Group API */

        // Get All Groups
        public Result<List<Group>> GetAllGroups(Guid sessionId)
        {
            if (ValidateSession(sessionId) == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Any valid session may list groups; no administrator check applies to reads.
            return new Result<List<Group>>(_dataStore.Groups.GetAll().ToList());
        }


        // Get Group
        public Result<Group> GetGroup(Guid sessionId, Guid groupId)
        {
            if (ValidateSession(sessionId) == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Any valid session may read a single group; only a missing id fails.
            var group = _dataStore.Groups.GetOne(new GroupByIdQuery(groupId));
            if (group == null)
                throw new EvroNoException(ErrorMessages.GroupNotFound);

            return new Result<Group>(group);
        }


        // Add/Save Group
        public Result SaveGroup(Guid sessionId, Group group)
        {
            // The null check runs before session validation, so a null group reports
            // InvalidArguments even with a dead session.
            if (group == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                throw new EvroNoException(ErrorMessages.NotAuthorized);
            // An invalid group is the one failure here returned as a Result carrying group.Error
            // instead of thrown.
            if (group.IsValid.Not())
                return new Result(group.Error);

            // Check for duplicate group name
            if (_dataStore.Groups.GetAll().Where(g => g.GroupName == group.GroupName && g.GroupId != group.GroupId).Any())
                throw new EvroNoException(ErrorMessages.DuplicateGroupName);

            // Add
            var existingGroup = _dataStore.Groups.GetOne(new GroupByIdQuery(group.GroupId));
            // Saving is an upsert keyed on GroupId, and for an existing group only GroupName is
            // copied. The duplicate-name check ignores the group's own id: with groups A (id 1)
            // and B (id 2), saving id 1 named "B" throws DuplicateGroupName, while saving id 1
            // named "A" passes.
            if (existingGroup == null)
                _dataStore.Groups.Add(group);
                // Update
            else
                existingGroup.GroupName = group.GroupName;

            // Set all active sessions to refresh their group data
            foreach (var sess in _dataStore.Sessions.GetAll().Where(s => s.SessionId != session.SessionId))
                sess.DataSetChangesEnum |= DataSets.Groups;

            // Save changes
            _dataStore.Groups.SaveChanges();

            // The Groups flag is set on every session but the caller's before the single save.
            return new Result();
        }


        // Delete Group
        public Result DeleteGroup(Guid sessionId, Guid groupId)
        {
            if (ValidateSession(sessionId) == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                throw new EvroNoException(ErrorMessages.NotAuthorized);
            // The two built-in groups are rejected by id before any lookup, so they cannot be
            // deleted even if present in the store.
            if (groupId == Group.AdministratorsGroup.GroupId)
                throw new EvroNoException(ErrorMessages.CantDeleteAdministratorsGroup);
            if (groupId == Group.UsersGroup.GroupId)
                throw new EvroNoException(ErrorMessages.CantDeleteUsersGroup);

            var existingGroup = _dataStore.Groups.GetOne(new GroupByIdQuery(groupId));
            if (existingGroup == null)
                throw new EvroNoException(ErrorMessages.GroupNotFound);

            // Delete all document permissions the group has
            var userDocumentPermissions =
                _dataStore.DocumentPermissions.GetAll().Where(dp => dp.GroupId == existingGroup.GroupId);
            // Permissions granted to the group are removed by matching GroupId, then its user
            // links are cleared before the group itself is deleted.
            foreach (var documentPermission in userDocumentPermissions)
                _dataStore.DocumentPermissions.Delete(documentPermission);

            // First, unassign users from group
            existingGroup.Users.Clear();

            // Delete group
            _dataStore.Groups.Delete(existingGroup);

            // Set all active sessions to refresh their group data
            foreach (var sess in _dataStore.Sessions.GetAll().Where(s => s.SessionId != sessionId))
                sess.DataSetChangesEnum |= DataSets.Groups;

            // Save changes
            _dataStore.Groups.SaveChanges();

            // Other sessions are flagged with DataSets.Groups before this return.
            return new Result();
        }


        // Get User Groups
        public Result<List<Group>> GetUserGroups(Guid sessionId, Guid userId)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            // Users may read their own groups; reading another user's groups needs administrator
            // rights.
            if (userId != session.UserId)
                if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                    throw new EvroNoException(ErrorMessages.NotAuthorized);

            var user = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            if (user == null)
                throw new EvroNoException(ErrorMessages.UserNotFound);

            // The user's Groups collection is returned as loaded, without a copy being made here.
            return new Result<List<Group>>(user.Groups);
        }


        // Set User Groups
        public Result SetUserGroups(Guid sessionId, Guid userId, List<Group> groups)
        {
            // A null list is rejected; an empty list is allowed and removes every group from the
            // user.
            if (groups == null)
                throw new EvroNoException(ErrorMessages.InvalidArguments);

            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);
            if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                throw new EvroNoException(ErrorMessages.NotAuthorized);

            var user = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            if (user == null)
                throw new EvroNoException(ErrorMessages.UserNotFound);

            // Make sure we're not unassigning the administrators group from our own
            var userGroups = user.Groups;
            // Guards against self-lockout: if the caller is this user, holds the administrators
            // group and the new list lacks it, the call fails. For example, administrator X
            // sending [Users] for X throws CantUnassignOwnAdministratorsGroup, while another
            // administrator could do the same to X.
            var wasAssignedAdministratorsGroup = userGroups.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId);
            if (wasAssignedAdministratorsGroup)
            {
                var willBeUnassignedAdministratorsGroup =
                    groups.All(g => g.GroupId != Group.AdministratorsGroup.GroupId);
                if (willBeUnassignedAdministratorsGroup && session.UserId == userId)
                    throw new EvroNoException(ErrorMessages.CantUnassignOwnAdministratorsGroup);
            }

            // First, unassign all the user groups
            user.Groups.Clear();
            // Each requested group is reloaded by GroupId, so only ids from the caller's objects
            // are used and unknown ids are silently skipped.
            foreach (var grp in groups)
            {
                var group = _dataStore.Groups.GetOne(new GroupByIdQuery(grp.GroupId));
                if (group != null)
                    user.Groups.Add(group);
            }
            // Unlike the group methods, no session is flagged after membership changes.
            _dataStore.Users.SaveChanges();

            return new Result();
        }


        // Change Password
        public Result ChangePassword(Guid sessionId, Guid userId, string oldPasswordHash, string newPasswordHash)
        {
            var session = ValidateSession(sessionId);
            if (session == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // The user is looked up before authorization, so an unknown id yields UserNotFound
            // rather than NotAuthorized.
            var user = _dataStore.Users.GetOne(new UserByIdQuery(userId));
            if (user == null)
                throw new EvroNoException(ErrorMessages.UserNotFound);

            // Make sure this is not changing someone else's password
            if (session.UserId != userId)
                if (AuthorizeSession(sessionId, Group.AdministratorsGroup).Not())
                    throw new EvroNoException(ErrorMessages.NotAuthorized);

            // Validate password hash
            if (oldPasswordHash != user.LoginPasswordHash)
                throw new EvroNoException(ErrorMessages.InvalidPassword);

            // The old hash must equal the stored LoginPasswordHash as an exact string match, even
            // when an administrator changes another user's password; the new hash is stored as
            // given.
            user.LoginPasswordHash = newPasswordHash;
            _dataStore.Users.SaveChanges();

            return new Result();
        }


        /*************************************************************************************************/
        /* Cabinet API */

        // Get All Cabinets
        public Result<List<Cabinet>> GetAllCabinets(Guid sessionId)
        {
            if (ValidateSession(sessionId) == null)
                throw new EvroNoException(ErrorMessages.SessionTerminated);

            // Any valid session may list cabinets; the list is materialised with ToList before
            // being wrapped.
            return new Result<List<Cabinet>>(_dataStore.Cabinets.GetAll().ToList());
        }
    }
}
