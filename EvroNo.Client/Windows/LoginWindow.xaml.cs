/*
 * Hosts the login form behind IWindow and feeds the typed password into a LoginViewModel, since a
 * PasswordBox's password cannot be data-bound. When the window loads, focus goes to the first
 * field that still needs input. The remaining members forward each IWindow member to the window's
 * own member of the same name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Interfaces;
using EvroNo.Client.ViewModels;

namespace EvroNo.Client.Windows
{
    public partial class LoginWindow : IWindow
    {
        #region Constructor

        /// <summary>
        /// Interaction logic for LoginWindow.xaml
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region XAML Linked Event Handlers

        /// <summary>
        /// Copies the whole password on every change, so the view model always holds the box's
        /// current text.
        /// </summary>
        private void LoginPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // With a null or non-LoginViewModel data context the change is ignored; the cast of
            // sender assumes the handler is attached only to a PasswordBox.
            if (DataContext is LoginViewModel)
                ((LoginViewModel) DataContext).Password = ((System.Windows.Controls.PasswordBox) sender).Password;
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
        /// Returns only after the login window closes, handing back its dialog result.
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

        /// <summary>
        /// Focus lands on PasswordPasswordBox only when LoginIdComboBox already shows text.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // focus on server if not loaded or loginId
            if (String.IsNullOrEmpty(LoginIdComboBox.Text))
                ServerComboBox.Focus();
            else
                PasswordPasswordBox.Focus();
        }
    }
}
