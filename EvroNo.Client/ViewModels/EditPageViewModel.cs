/*
 * Provides shared edit-page behaviour: a Save toolbar button, enabled only when changes exist and
 * the page is valid, plus optional Undo and Cancel buttons. Load and the Undo and Cancel buttons
 * all go through RefreshItem, which calls the subclass Refresh and then clears ChangesMade, so
 * values loaded there are never counted as edits. SaveChanges calls the subclass Save and clears
 * ChangesMade only when it returns true.
 */
using EvroNo.Client.Commands;

namespace EvroNo.Client.ViewModels
{
	public class EditPageViewModel : PageViewModel
	{
		public EditPageViewModel()
		{
			// A new collection is created here, so Save is always the first toolbar item and
			// subclasses add theirs after it.
			ToolbarItems = new System.Collections.ObjectModel.ObservableCollection<CommandViewModel>();

			ToolbarItems.Add(new CommandViewModel
			{
				DisplayName = "Save",
				ImageUrl = "/Images/Small/save.png",
				Command = new RelayCommand(fn => SaveChanges(), fn => CanSave())
			});
		}

		protected virtual bool CanSave()
		{
			return this.ChangesMade && this.IsValid;
		}

		public void AddUndoChangesToolbarItem()
		{
			AddUndoChangesToolbarItem("Undo Changes", "/Images/Small/undo.png");
		}

		public void AddUndoChangesToolbarItem(string caption)
		{
			AddUndoChangesToolbarItem(caption, "/Images/Small/undo.png");
		}

		/// <summary>
		/// Undo reloads through Refresh, and the button is enabled only while ChangesMade is set.
		/// </summary>
		public void AddUndoChangesToolbarItem(string caption, string imageUrl)
		{
			this.ToolbarItems.Add(new CommandViewModel
			{
				DisplayName = caption,
				ImageUrl = imageUrl,
				Command = new RelayCommand(fn => RefreshItem(), fn => ChangesMade)
			});
		}

		public void AddCancelToolbarItem()
		{
			AddCancelToolbarItem("Cancel", "/Images/Small/cancel.png");
		}

		public void AddCancelToolbarItem(string caption)
		{
			AddCancelToolbarItem(caption, "/Images/Small/cancel.png");
		}

		/// <summary>
		/// With no can-execute test Cancel is always enabled; it reloads the values before showing
		/// the previous page.
		/// </summary>
		public void AddCancelToolbarItem(string caption, string imageUrl)
		{
			this.ToolbarItems.Add(new CommandViewModel
			{
				DisplayName = caption,
				ImageUrl = imageUrl,
				Command = new RelayCommand(x =>
				{
					RefreshItem();
					OnShowLastPage();
				})
			});
		}

		/// <summary>
		/// Does nothing when there are no changes; a false result from Save keeps ChangesMade set
		/// so the button stays enabled.
		/// </summary>
		private void SaveChanges()
		{
			if (!this.ChangesMade)
				return;

			if (Save())
				this.ChangesMade = false;
		}
		protected virtual bool Save()
		{
			return false;
		}

		public override void Load()
		{
			RefreshItem();
		}
		/// <summary>
		/// ChangesMade is cleared after Refresh, because setting properties during the reload may
		/// mark the page as changed.
		/// </summary>
		private void RefreshItem()
		{
			this.Refresh();
			this.ChangesMade = false;
		}
		protected virtual void Refresh()
		{
		}
	}
}
