/*
 * Adapts the batch preparation progress window to IWindow, so code that knows only the interface
 * can bind a view model, show or close the window and follow its lifetime. Each explicit member
 * passes straight through to the inherited member of the same name, with no extra state or checks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class BatchPreparationProgressWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for BatchPreparationProgressWindow.xaml
        /// </summary>
        public BatchPreparationProgressWindow()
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

        /// <summary>
        /// Only a getter is exposed; callers use this dispatcher to run work on the thread that
        /// owns the window, which WPF requires before any of its properties are changed.
        /// </summary>
        Dispatcher IWindow.Dispatcher
        {
            get { return Dispatcher; }
        }

        void IWindow.Show()
        {
            Show();
        }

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

        /// <summary>
        /// Returns the result of Activate, which is false when the window could not be brought to
        /// the foreground.
        /// </summary>
        bool IWindow.Activate()
        {
            return Activate();
        }

        #endregion
    }
}
