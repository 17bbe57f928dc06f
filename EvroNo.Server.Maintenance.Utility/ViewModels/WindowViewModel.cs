/*
 * Base for window view models: OnClose stores the result in WindowResult and raises Close with it,
 * and OnClosing returns false unless a derived class overrides it.
 */
namespace EvroNo.Server.Maintenance.Utility.ViewModels
{
	#region Using Directives

	using System;
	using EvroNo.Common;
	using EvroNo.Common.Interfaces;

	#endregion

	public abstract class WindowViewModel : ViewModel, IWindowViewModel
	{
		#region Field

		private EventHandler<ResultEventArgs> _close;

		#endregion

		#region Constructor

		protected WindowViewModel()
		{
		}

		#endregion

		#region Properties

		public bool WindowResult { get; set; }

		#endregion

		#region Events

		public event EventHandler<ResultEventArgs> Close
		{
			// The add and remove loops retry the compare-exchange until no other thread has
			// replaced the delegate between reading and writing it, so concurrent subscriptions
			// are not lost.
			add
			{
				EventHandler<ResultEventArgs> original;
				EventHandler<ResultEventArgs> current = this._close;
				do
				{
					original = current;
					EventHandler<ResultEventArgs> combined = (EventHandler<ResultEventArgs>)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref this._close, combined, original);
				}
				while (current != original);
			}

			remove
			{
				EventHandler<ResultEventArgs> original;
				EventHandler<ResultEventArgs> current = this._close;
				do
				{
					original = current;
					EventHandler<ResultEventArgs> remaining = (EventHandler<ResultEventArgs>)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref this._close, remaining, original);
				}
				while (current != original);
			}
		}

		#endregion

		#region Methods

		public void OnClose(bool result)
		{
			// The result is stored even when nothing is subscribed to Close.
			this.WindowResult = result;

			if (this._close != null)
				this._close(this, new ResultEventArgs { Result = result });
		}

		public virtual bool OnClosing()
		{
			return false;
		}

		#endregion
	}
}
