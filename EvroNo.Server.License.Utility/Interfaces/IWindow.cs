/*
 * Abstracts the window members the window service uses, so services handle windows through an
 * interface. Each member matches one of the same name on System.Windows.Window.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace EvroNo.Server.License.Utility.Interfaces
{
    public interface IWindow
    {
        object DataContext { get; set; }
        Dispatcher Dispatcher { get; }

        void Show();
        bool? ShowDialog();

        void Close();

        event EventHandler Closed;
        event System.ComponentModel.CancelEventHandler Closing;

        WindowStyle WindowStyle { get; set; }

        Visibility Visibility { get; set; }

        WindowState WindowState { get; set; }

        bool Topmost { get; set; }

        bool Activate();

    }
}
