/*
 * Wraps the error window in the IWindow interface by explicit implementation, forwarding every
 * member to the window's own property, method or event. Through it a caller can assign the view
 * model as DataContext, open the window modelessly or modally, and subscribe to Closing and
 * Closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class ErrorWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for ErrorWindow.xaml
        /// </summary>
        public ErrorWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region IWindow Interface

        object IWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        Dispatcher IWindow.Dispatcher
        {
            get { return Dispatcher; }
        }

        void IWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// ShowDialog blocks the caller until the window closes and returns the dialog result,
        /// which may be null.
        /// </summary>
        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IWindow.Close()
        {
            Close();
        }

        /// <summary>
        /// Handlers added through the interface go onto the window's own Closed event, so removing
        /// the same delegate through either path detaches it.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        event CancelEventHandler IWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        WindowStyle IWindow.WindowStyle
        {
            get { return WindowStyle; }
            set { WindowStyle = value; }
        }

        Visibility IWindow.Visibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        WindowState IWindow.WindowState
        {
            get { return WindowState; }
            set { WindowState = value; }
        }

        bool IWindow.Topmost
        {
            get { return Topmost; }
            set { Topmost = value; }
        }

        bool IWindow.Activate()
        {
            return Activate();
        }

        #endregion
    }
}
