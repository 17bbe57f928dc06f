/*
 * Presents the transfer progress window to the rest of the client as an IWindow. The explicit
 * members hold no state of their own: each reads, writes, calls or subscribes to the inherited
 * window member of the same name, so the window behaves the same whether used directly or through
 * the interface.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class TransferProgressWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for TransferProgressWindow.xaml
        /// </summary>
        public TransferProgressWindow()
        {
            // Must run before any forwarded member touches the visual tree, so it stays the
            // constructor's first and only step.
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

        /// <summary>
        /// Show returns at once and leaves the window modeless, unlike ShowDialog below.
        /// </summary>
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

        /// <summary>
        /// Setting Visibility to Hidden hides the window without closing it, so Closing and Closed
        /// do not fire.
        /// </summary>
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
