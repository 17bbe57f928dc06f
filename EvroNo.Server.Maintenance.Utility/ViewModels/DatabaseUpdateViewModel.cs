/*
 * Lists database update scripts newer than the last successful update recorded in the
 * DatabaseUpdate table and runs them in order on a BackgroundWorker, which the user can stop
 * between scripts. The constructor reads the latest recorded number and loads the newer scripts.
 * StartStop starts or cancels the worker, WorkerProcess executes each script and records outcomes
 * for updates numbered 9 and above, and WorkerCompleted returns to idle. The worker thread writes
 * Message and each item's ImageUrl while the UI shows them. An item's status is its ImageUrl,
 * compared against the pending, success and failed constants, and _state moves from Idle to
 * Updating to Stopping and back to Idle.
 */
namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Windows.Input;
	using EvroNo.Common.Helpers;
	using EvroNo.Common;
	using EvroNo.Server.Maintenance.Utility.Commands;

	#endregion

	public class DatabaseUpdateViewModel : ViewModel
	{
		#region Fields

		/// <summary>
		/// Pause in milliseconds before each script; cancellation is checked only after it, so each
		/// script otherwise starts half a second after the last.
		/// </summary>
		private const int UpdateInterval = 500;

		/// <summary>
		/// These image paths double as item states: code compares ImageUrl against them to find
		/// pending, done and failed updates.
		/// </summary>
		private const string PendingImageUrl = "/Images/pending.png";

		private const string SuccessImageUrl = "/Images/success.png";

		private const string FailedImageUrl = "/Images/failed.png";

		private string _startStopText;

		private string _message;

		/// <summary>
		/// Starts as Idle, the enum's first member; only StartStop and WorkerCompleted change it.
		/// </summary>
		private UpdateStates _state;

		/// <summary>
		/// A new worker is created for each run and replaced on the next Start.
		/// </summary>
		private BackgroundWorker _worker;

		#endregion

		#region Constructor

		public DatabaseUpdateViewModel()
		{
			this.StartStopText = "Start";
			this.StartStopCommand = new RelayCommand(this.StartStop, this.CanStartStop);
			this.MainMenuCommand = new RelayCommand(MainMenu, this.CanMainMenu);
			
			var latestUpdate = GetLatestUpdate();
			this.Updates = new ObservableCollection<DatabaseUpdate>(LoadUpdates(latestUpdate));
			// With no scripts the database counts as current; a failed first entry can only be the
			// folder-read error from LoadUpdates, whose text becomes the message.
			this.Message = this.Updates.Count == 0 ? "Database is up-to-date." : this.Updates[0].ImageUrl == FailedImageUrl ? this.Updates[0].DisplayName : "Ready";
		}

		#endregion

		#region Properties

		public string StartStopText
		{
			get { return _startStopText; }
			set { this.UpdateProperty(ref _startStopText, value, "StartStopText"); }
		}

		public ObservableCollection<DatabaseUpdate> Updates { get; private set; }

		public ICommand StartStopCommand { get; private set; }

		public ICommand MainMenuCommand { get; private set; }
		
		public string Message
		{
			get { return _message; }
			set { this.UpdateProperty(ref _message, value, "Message"); }
		}

		#endregion

		#region Methods
		private bool CanStartStop(object parameter)
		{
			// Disabled when nothing is pending, which also covers a list holding only the load
			// error, and while Stopping, so Stop cannot be sent twice.
			var count = this.Updates.Where(u => u.ImageUrl == PendingImageUrl).Count();
			return count > 0 && (this._state == UpdateStates.Idle || this._state == UpdateStates.Updating);
		}

		private void StartStop(object parameter)
		{
			if (this._state == UpdateStates.Idle)
			{
				// ToArray takes a snapshot because removing items while enumerating the collection
				// itself would throw. Successful rows from an earlier run are dropped; failed rows
				// stay and are run again with the pending ones.
				foreach (var item in this.Updates.ToArray().Where(u => u.ImageUrl == SuccessImageUrl))
					this.Updates.Remove(item);

				this.Message = "Updating...";
				this.StartStopText = "Stop Update";
				this._worker = new BackgroundWorker { WorkerSupportsCancellation = true };
				this._worker.DoWork += this.WorkerProcess;
				this._worker.RunWorkerCompleted += this.WorkerCompleted;
				this._worker.RunWorkerAsync(this.Updates);
				this._state = UpdateStates.Updating;
			}
			else if (this._state == UpdateStates.Updating)
			{
				this.Message = "Stopping...";
				this._state = UpdateStates.Stopping;
				// CancelAsync only raises CancellationPending; a script already executing
				// finishes, and the loop stops before the next one.
				this._worker.CancelAsync();
			}
		}

		private bool CanMainMenu(object parameter)
		{
			
			// Leaving is blocked while a run is active or stopping.
			return this._state == UpdateStates.Idle;
		}

		private static void MainMenu(object parameter)
		{
			UtilityCommands.ShowScreenCommand.Execute(Screens.MainMenu, null);
		}

		private void WorkerProcess(object sender, DoWorkEventArgs e)
		{
			// Holds the database maximum until a script succeeds, then that script's number; it
			// decides whether an outcome row is written.
			var latestUpdate = GetLatestUpdate();
			DatabaseUpdate current = null;
			try
			{
				var worker = (BackgroundWorker)sender;
				foreach (DatabaseUpdate item in this.Updates)
				{
					// A cancel arriving during the sleep is seen right after it, before the next
					// script starts.
					Thread.Sleep(UpdateInterval);
					if (worker.CancellationPending) break;
					current = item;
					this.Message = string.Format("Executing {0}...", current.DisplayName);
					// A fresh id for each execution, passed as @updateId in the outcome row, so a
					// rerun of a failed script gets its own row.
					current.DatabaseUpdateId = Guid.NewGuid();
					// A throw here skips to the catch: this item is marked failed and every later
					// item stays pending for the next Start.
					DatabaseHelper.ExecuteNonQuery(App.DbFactory, App.ConnectionString, current.DatabaseCommand);

					latestUpdate = current.UpdateNumber;
					// Only updates numbered 9 or above are recorded; e.g. update 7 runs but writes
					// no row, while update 12 writes one.
					if (latestUpdate >= 9)
					{
						DatabaseHelper.ExecuteNonQuery(
							App.DbFactory,
							App.ConnectionString,
							"INSERT INTO DatabaseUpdate VALUES (@updateId, @dateRun, @updateNumber, @runById, @wasSuccessful, @outcomeDescription)",
							current.DatabaseUpdateId, DateTime.Now, current.UpdateNumber, App.UserId, true, "Success");
					}
					
					current.ImageUrl = SuccessImageUrl;
				}

				this.Message = worker.CancellationPending ? "Stopped by user." : "Update completed successfully.";
			}
			catch (Exception x)
			{
				// If no item was taken yet, nothing is reported and Message keeps its previous
				// text.
				if (current != null)
				{
					this.Message = string.Format("{0} failed: {1}", current.DisplayName, x.Message);
					current.ImageUrl = FailedImageUrl;
					if (latestUpdate >= 9)
					{
						DatabaseHelper.ExecuteNonQuery(
							App.DbFactory,
							App.ConnectionString,
							"INSERT INTO DatabaseUpdate VALUES (@updateId, @dateRun, @updateNumber, @runById, @wasSuccessful, @outcomeDescription)",
							current.DatabaseUpdateId, DateTime.Now, current.UpdateNumber, App.UserId, false, x.Message);
					}
				}
			}
		}

		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs whether the loop finished, was cancelled or failed. InvalidateRequerySuggested
			// makes WPF query CanExecute again, re-enabling Start and Main Menu now that the state
			// is Idle.
			this._state = UpdateStates.Idle;
			this.StartStopText = "Start Update";
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Returns the highest successful UpdateNumber, or 0 when there is none or the query
		/// throws, in which case every script found is offered; e.g. successful rows 9 and 12 give
		/// 12.
		/// </summary>
		private static int GetLatestUpdate()
		{
			try
			{
				var result = DatabaseHelper.ExecuteScalar(
					App.DbFactory,
					App.ConnectionString,
					"SELECT MAX(UpdateNumber) FROM DatabaseUpdate WHERE WasSuccessful = @wasSuccessful",
					true);

				return result == DBNull.Value ? 0 : Convert.ToInt32(result);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		private static IEnumerable<DatabaseUpdate> LoadUpdates(int latestUpdate)
		{
			var updates = new List<DatabaseUpdate>();
			try
			{
				var folder = Path.Combine(Common.Helper.GetProductFolder(), Constants.DatabaseFolder);
				folder = Path.Combine(folder, Constants.DatabaseScriptsFolder);
				folder = Path.Combine(folder, App.Database);

				// Matches names such as UpdateDatabase000012.sql; the 14-character prefix is cut
				// off below and the rest is parsed, giving 12. Files are taken in file-system
				// order with no sort, and scripts run in that order.
				var files = Directory.EnumerateFiles(folder, "UpdateDatabase??????.*");
				
				int updateNumber;
				foreach (var file in files)
				{
					var fileUpdate = Path.GetFileNameWithoutExtension(file);
					if (fileUpdate == null) continue;

					// Names whose suffix is not a number, or whose number is at or below
					// latestUpdate, are skipped.
					if (int.TryParse(fileUpdate.Substring(14), out updateNumber) &&
						updateNumber > latestUpdate)
					{
						// The number is zero-padded to six digits for display, e.g. 12 becomes
						// Update 000012.
						var update = new DatabaseUpdate
						{
							DisplayName = "Update " + updateNumber.ToString("000000"),
							ImageUrl = PendingImageUrl,
							DatabaseCommand = File.ReadAllText(file),
							UpdateNumber = updateNumber
						};

						updates.Add(update);
					}
				}
			}
			catch (Exception x)
			{
				// No update is offered from a folder that could not be read in full: the failure is
				// listed in their place.
				updates.Clear();
				updates.Add(new DatabaseUpdate { DisplayName = "Failed to load the updates: " + x.Message, ImageUrl = FailedImageUrl });
			}

			return updates.ToArray();
		}

		#endregion

		#region DatabaseUpdate

		/// <summary>
		/// One script entry: its SQL text, its number, and the id written with its outcome row.
		/// </summary>
		public class DatabaseUpdate : ViewModel
		{
			#region Properties

			public string DatabaseCommand { get; set; }

			public Guid DatabaseUpdateId { get; set; }

			public int UpdateNumber { get; set; }

			#endregion
		}

		/// <summary>
		/// Stopping lasts from the user's Stop until WorkerCompleted runs, and it blocks both
		/// commands.
		/// </summary>
		private enum UpdateStates
		{
			Idle,

			Updating,

			Stopping
		}

		#endregion
	}
}
