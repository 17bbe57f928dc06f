using System;
using EvroNo.Common.Interfaces;
using EvroNo.Common;

namespace EvroNo.Client.ViewModels
{
    /// <summary>
    /// Base for window view models: OnClose stores the result in WindowResult before raising Close,
    /// so handlers can read the new value. OnClosing returns false by default, so no close is
    /// cancelled unless a subclass overrides it to return true.
    /// </summary>
    public abstract class WindowViewModel : ViewModel, IWindowViewModel
    {
        public bool WindowResult { get; set; }

        public event EventHandler<ResultEventArgs> Close;
        public void OnClose(bool result)
        {
            WindowResult = result;
            if (Close != null)
            {
                Close(this, new ResultEventArgs
                {
                    Result = result
                });
            }
        }

        public virtual bool OnClosing()
        {
            return false;
        }
    }
}
