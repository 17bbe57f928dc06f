/*
 * Exposes the main window through IWindow and disposes its TaskbarIcon when the window closes.
 * Each explicit interface member forwards to the window's own member, so code holding only the
 * interface can show, hide, change the state of or bring the main window to the front.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class MainWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for MainWindow.xaml
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion
        /// <summary>
        /// Calls the base first so Closed subscribers, including those added through
        /// IWindow.Closed, run before the taskbar icon is released.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Any exception from disposing the icon is swallowed, so the close completes
            // regardless.
            try
            {
                TaskbarIcon.Dispose();
            }
            catch (Exception)
            {
            }
        }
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

        /// <summary>
        /// Setting WindowState through the interface is how a caller can minimize, maximize or
        /// restore the main window.
        /// </summary>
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
