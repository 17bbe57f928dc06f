/*
 * Changes the current user's password: three bound fields hold old, new and confirmation values,
 * and the indexer reports a mismatch on both new fields. Save sends the old and new values to the
 * API and returns whether the call succeeded.
 */
using System;

using EvroNo.Client.Helpers;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Client.Interfaces;


namespace EvroNo.Client.ViewModels
{
	public class ChangePasswordViewModel : EditPageViewModel
	{
		private readonly IApplicationData _applicationData;
		private readonly IApi _apiService;

		private string _newPassword;
		private string _confirmNewPassword;
		private string _oldPassword;

		/// <summary>
		/// Taken once in the constructor, so the password changed is that of the user signed in
		/// when the page was built.
		/// </summary>
		private readonly Guid _userId;

		public ChangePasswordViewModel(IApplicationData applicationData, IApi apiService)
		{
			_applicationData = applicationData;
			_apiService = apiService;

			_userId = _applicationData.User.UserId;

			DisplayName = string.Format("Setup {0} Change Password", Constants.BreadcrumbSeparator);
			ImageUrl = "/Images/Medium/Lock.png";
		}

		public string OldPassword
		{
			get { return _oldPassword; }
			set { UpdateProperty(ref _oldPassword, value, "OldPassword"); }
		}
		public string NewPassword
		{
			get { return _newPassword; }
			set { UpdateProperty(ref _newPassword, value, "NewPassword"); }
		}
		public string ConfirmNewPassword
		{
			get { return _confirmNewPassword; }
			set { UpdateProperty(ref _confirmNewPassword, value, "ConfirmNewPassword"); }
		}

		protected override bool Save()
		{
			return ApiHelper.MakeCall("Change Password", () => _apiService.ChangePassword(_applicationData.SessionId, _userId, _oldPassword, _newPassword));
		}

		/// <summary>
		/// With NewPassword "abc" and ConfirmNewPassword "ab", both fields report "Passwords do not
		/// match"; when the two are equal (both null included) the base rules apply.
		/// </summary>
		public override string this[string columnName]
		{
			get
			{
				if ((columnName == "NewPassword" || columnName == "ConfirmNewPassword") && _newPassword != _confirmNewPassword)
					return "Passwords do not match";

				return base[columnName];
			}
		}
	}
}
