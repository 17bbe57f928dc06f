/*
 * Shows a window that refuses to close until its WindowViewModel reports a true WindowResult, and
 * exposes it through IWindow. Every close request, whether from the title bar or from
 * IWindow.Close, passes through OnClosing, which reads the view model's flag at that moment. All
 * other interface members forward to the window's own members.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class NagWindow : IWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NagWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the window open until the view model's window result allows closing.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Without a WindowViewModel as data context, including a null one, the method returns
            // and leaves Cancel untouched, so the window closes normally.
            var dc = DataContext as WindowViewModel;
            if (dc == null)
                return;

            // The flag is re-read on each attempt: with WindowResult false, Cancel becomes true
            // and the window stays open; once the view model sets it true, the next close
            // succeeds.
            e.Cancel = !dc.WindowResult;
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
