/*
 * Exposes the About window through IWindow by forwarding each explicitly implemented member to the
 * window's own property, method or event of the same name. Because the implementations are
 * explicit, code that holds the window as IWindow can set its data context, show it modeless or
 * modal, change its style, state and visibility, and subscribe to its closing events, while none
 * of these members is added to the class's public surface.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;

namespace EvroNo.Client.Windows
{
    public partial class AboutWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for AboutWindow.xaml
        /// </summary>
        public AboutWindow()
        {
            // Builds the element tree declared in the XAML; the IWindow members below read and
            // write that tree, so they are usable only after this call.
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
