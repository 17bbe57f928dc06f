namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Input;
	using Commands;

	#endregion

	/// <summary>
	/// The base of the view models: change notification, and the routed commands a view model
	/// registers, which the window passes on to it as an <see cref="ICommandSink"/>.
	/// </summary>
	public abstract class ViewModel : INotifyPropertyChanged, ICommandSink
	{
		#region Fields

		private readonly Dictionary<ICommand, Predicate<object>> _canExecute = new Dictionary<ICommand, Predicate<object>>();

		private readonly Dictionary<ICommand, Action<object>> _execute = new Dictionary<ICommand, Action<object>>();

		private string _displayName;

		private string _imageUrl;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name shown for the view model.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set { this.UpdateProperty(ref _displayName, value, "DisplayName"); }
		}

		/// <summary>
		/// Gets or sets the relative URI of the image shown for the view model.
		/// </summary>
		public string ImageUrl
		{
			get { return _imageUrl; }
			set { this.UpdateProperty(ref _imageUrl, value, "ImageUrl"); }
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Sets a field and raises PropertyChanged when the value changes; returns whether it did.
		/// </summary>
		protected bool UpdateProperty<T>(ref T oldValue, T newValue, string propertyName)
		{
			if (Equals(oldValue, newValue))
				return false;

			oldValue = newValue;
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

			return true;
		}

		/// <summary>
		/// Handles a routed command with the given methods.
		/// </summary>
		protected void RegisterCommand(ICommand command, Predicate<object> canExecute, Action<object> execute)
		{
			this._canExecute[command] = canExecute;
			this._execute[command] = execute;
		}

		/// <summary>
		/// Whether a registered command can run; handled tells whether it is registered.
		/// </summary>
		public bool CanExecuteCommand(ICommand command, object parameter, out bool handled)
		{
			Predicate<object> canExecute;
			handled = this._canExecute.TryGetValue(command, out canExecute);
			return handled && canExecute(parameter);
		}

		/// <summary>
		/// Runs a registered command; handled tells whether it is registered.
		/// </summary>
		public void ExecuteCommand(ICommand command, object parameter, out bool handled)
		{
			Action<object> execute;
			handled = this._execute.TryGetValue(command, out execute);
			if (handled)
				execute(parameter);
		}

		#endregion
	}
}
