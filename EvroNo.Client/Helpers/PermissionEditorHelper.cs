/*
 * Converts between a document's stored permissions and editor rows. One direction makes a row per
 * group and user, pre-filled from existing permissions. The other turns rows with any right ticked
 * back into DocumentPermission records for one document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNo.Client.ViewModels;
using EvroNo.Common.Model;

namespace EvroNo.Client.Helpers
{
	public class PermissionEditorHelper
	{
		public static List<PermissionEditorViewModel> CreatePermissionEditorViewModels(IEnumerable<Group> groups, IEnumerable<User> users, Guid currentUser)
		{
			// Passing null permissions leaves every row's flags at their defaults.
			return CreatePermissionEditorViewModels(groups, users, null, currentUser);
		}
  
		/// <summary>
		/// Groups come first, then users; a null groups or users list just skips that part.
		/// </summary>
		public static List<PermissionEditorViewModel> CreatePermissionEditorViewModels(IEnumerable<Group> groups, IEnumerable<User> users, IEnumerable<DocumentPermission> existingPermissions, Guid currentUser)
		{
			var result = new List<PermissionEditorViewModel>();

			if (groups != null)
			{
                // The administrators group never gets a row.
                foreach (var group in groups.Where(g => g.GroupId != Group.AdministratorsGroup.GroupId))
				{
					var groupId = group.GroupId;
					GroupPermissionEditorViewModel groupViewModel = new GroupPermissionEditorViewModel { Identifier = groupId, DisplayName = group.GroupName };
					if (existingPermissions != null)
					{
						// Only the first permission with a matching GroupId is used, and later
						// duplicates are ignored.
						var existingPermission = existingPermissions.FirstOrDefault(p => p.GroupId == groupId);
						if (existingPermission != null)
						{
							groupViewModel.CanRead = existingPermission.Read;
							groupViewModel.CanWrite = existingPermission.Write;
							groupViewModel.CanDelete = existingPermission.Delete;
						}						
					}
					result.Add(groupViewModel);
				}
			}

			if (users != null)
			{
				// The user given as currentUser gets no row.
				foreach (var user in users.Where(u => u.UserId != currentUser))
				{
					var userId = user.UserId;
					UserPermissionEditorViewModel userViewModel = new UserPermissionEditorViewModel { Identifier = userId, DisplayName = user.FullName };
					if (existingPermissions != null)
					{
						var existingPermission = existingPermissions.FirstOrDefault(p => p.UserId == userId);
						if (existingPermission != null)
						{
							userViewModel.CanRead = existingPermission.Read;
							userViewModel.CanWrite = existingPermission.Write;
							userViewModel.CanDelete = existingPermission.Delete;
						}
					}					
					result.Add(userViewModel);
				}
			}


			return result;
		}

		public static List<DocumentPermission> CreateDocumentPermissions(Guid documentId, IEnumerable<PermissionEditorViewModel> permissionEditors)
		{
			var result = new List<DocumentPermission>();

			// Rows with Read, Write and Delete all false produce no record, so clearing every box
			// drops that group or user from the result.
			foreach (var permissionEditor in permissionEditors.Where(permissionEditor => permissionEditor.CanRead || permissionEditor.CanWrite || permissionEditor.CanDelete))
			{
				// The row type decides whether the identifier goes into GroupId or UserId; the
				// other id keeps its default, and a row of any other type is skipped.
				if (permissionEditor is GroupPermissionEditorViewModel)
				{
					result.Add(new DocumentPermission
								{
									DocumentId = documentId,
									GroupId = permissionEditor.Identifier,
									Read = permissionEditor.CanRead,
									Write = permissionEditor.CanWrite,
									Delete = permissionEditor.CanDelete
								});
				}
				else if (permissionEditor is UserPermissionEditorViewModel)
				{
					result.Add(new DocumentPermission
					{
						DocumentId = documentId,
						UserId = permissionEditor.Identifier,
						Read = permissionEditor.CanRead,
						Write = permissionEditor.CanWrite,
						Delete = permissionEditor.CanDelete
					});
				}
			}

			return result;
		}
	}
}
