/*
 * Is the base for window view models. OnClose records a result and raises Close, which
 * WindowService turns into closing the window, and OnClosing lets subclasses cancel closing.
 */
using System;
using EvroNo.Common;
using EvroNo.Common.Interfaces;

namespace EvroNo.Server.License.Utility.ViewModels
{
    public abstract class WindowViewModel : ViewModel, IWindowViewModel
    {
        #region Public Events

        public event EventHandler<ResultEventArgs> Close;

        #endregion

        #region Public Properties

        public bool WindowResult { get; set; }

        #endregion

        #region Public Methods

        public void OnClose(bool result)
        {
            // Set before the event so handlers see it; with no subscribers, only the result is
            // stored.
            WindowResult = result;

            if (Close != null)
            {
                Close(this, new ResultEventArgs { Result = result });
            }
        }

        public virtual bool OnClosing()
        {
            // Returning true cancels closing in WindowService; this default always lets the window
            // close.
            return false;
        }
        #endregion
    }
}
