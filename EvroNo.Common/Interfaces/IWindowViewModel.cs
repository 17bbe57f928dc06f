/*
 * Gives a window's view model a Close event carrying ResultEventArgs and a bool-returning
 * OnClosing hook.
 */
using System;

namespace EvroNo.Common.Interfaces {
    public interface IWindowViewModel {
        event EventHandler<ResultEventArgs> Close;

        bool OnClosing();
    }
}
