/*
 * Lets code that knows only IWindow drive the task progress window, relaying each explicit member
 * to the window's own member of the same name without adding state. Since the members are
 * explicit, they are reachable only through an IWindow reference.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class TaskProgressWindow : IWindow
    {
        #region Constructor/Loaded

        /// <summary>
        /// Interaction logic for TaskProgressWindow.xaml
        /// </summary>
        public TaskProgressWindow()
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
        /// Opens modally and returns only after the window closes, yielding its dialog result.
        /// </summary>
        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IWindow.Close()
        {
            Close();
        }

        event EventHandler IWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        /// <summary>
        /// Subscribing here attaches to the window's Closing event, where a handler can set Cancel
        /// to keep the window open.
        /// </summary>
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

        /// <summary>
        /// Topmost keeps the window above other non-topmost windows while true.
        /// </summary>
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
