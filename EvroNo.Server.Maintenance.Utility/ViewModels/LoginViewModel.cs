/*
 * Logs a user in by matching the login id and an MD5 hash of the password against the User table,
 * then requires membership of the administrators group. On success the user id is stored in
 * App.UserId and the main menu is requested. Any failure is shown in a message box, and the third
 * failure exits the application.
 */
namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System;
	using System.Windows.Input;
	using Ninject;
	using EvroNo.Common.Helpers;
	using EvroNo.Common;
	using EvroNo.Common.Model;
	using Commands;
	using Interfaces;

	#endregion

	public class LoginViewModel : ViewModel
	{
		#region Fields

		private string _loginId;

		private string _loginPassword;

		/// <summary>
		/// Counts failures for this screen instance only; a new LoginViewModel starts again at
		/// zero.
		/// </summary>
		private int _loginAttempts;
		
		#endregion

		#region Constructor

		public LoginViewModel()
		{
			this.LoginCommand = new RelayCommand(Login);
		}
		
		#endregion

		#region Properties

		public string LoginId
		{
			get { return _loginId; }
			set { this.UpdateProperty(ref _loginId, value, "LoginId"); }
		}

		public string LoginPassword
		{
			get { return _loginPassword; }
			set { this.UpdateProperty(ref _loginPassword, value, "LoginPassword"); }
		}

		public ICommand LoginCommand { get; private set; }

		#endregion

		#region Methods

		private void Login(object parameter)
		{
			try
			{
				// Login the user and extract some information
				var result = DatabaseHelper.ExecuteScalar(
					App.DbFactory,
					App.ConnectionString,
					"SELECT UserId FROM [User] WHERE LoginId = @loginId AND LoginPasswordHash = @loginPasswordHash",
					this.LoginId,
					Helper.CreateMd5Hash(this.LoginPassword));

				// A null scalar is treated as no matching id and password pair.
				if (result == null) throw new Exception("Invalid LoginId or Password.");

				// User must be an administrator to perform the updates
				var count = DatabaseHelper.ExecuteScalar(
					App.DbFactory,
					App.ConnectionString,
					"SELECT COUNT(*) FROM [UserGroup] WHERE UserId = @userId AND GroupId = @groupId",
					result,
					Group.AdministratorsGroup.GroupId);

				// The casts here and below expect a boxed int and a Guid; any other type throws
				// InvalidCastException, which the catch reports like a failed login.
				if ((int)count == 0)
					throw new Exception("Must be an administrator to run this application.");
	
				// Set only after both checks pass; DatabaseUpdateViewModel writes it as @runById.
				App.UserId = (Guid)result;
				UtilityCommands.ShowScreenCommand.Execute(Screens.MainMenu, null);
			}
			catch (Exception x)
			{
				// Something happened - tell the user
				IWindowService windowService = App.Kernel.Get<IWindowService>();
				windowService.ShowMessage(x.Message, string.Format("{0} Maintenance Utility", Constants.ProductName));

				// Count the number of attempts
				this._loginAttempts++;
				// Every caught failure counts, including database errors and non-administrators,
				// not only wrong passwords; the third one exits.
				if (this._loginAttempts >= 3)
					UtilityCommands.ExitCommand.Execute(null, null);
			}
		}
	
		#endregion
	}
}
