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
			add
			{
				EventHandler<ResultEventArgs> handler2;
				EventHandler<ResultEventArgs> close = this._close;
				do
				{
					handler2 = close;
					EventHandler<ResultEventArgs> handler3 = (EventHandler<ResultEventArgs>)Delegate.Combine(handler2, value);
					close = System.Threading.Interlocked.CompareExchange(ref this._close, handler3, handler2);
				}
				while (close != handler2);
			}

			remove
			{
				EventHandler<ResultEventArgs> handler2;
				EventHandler<ResultEventArgs> close = this._close;
				do
				{
					handler2 = close;
					EventHandler<ResultEventArgs> handler3 = (EventHandler<ResultEventArgs>)Delegate.Remove(handler2, value);
					close = System.Threading.Interlocked.CompareExchange(ref this._close, handler3, handler2);
				}
				while (close != handler2);
			}
		}

		#endregion

		#region Methods

		public void OnClose(bool result)
		{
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
