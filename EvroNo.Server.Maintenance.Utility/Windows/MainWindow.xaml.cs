/*
 * Main window that exposes itself to view models through the IWindow interface and forwards its
 * routed commands to its DataContext. Each IWindow member passes straight to the matching Window
 * member, so code that holds only IWindow can set the DataContext, show, close and watch closing.
 * Command routing and closing both cast DataContext, so it must implement ICommandSink and be a
 * WindowViewModel before the first command or close request.
 */
using System.ComponentModel;
using System.Windows.Input;
using EvroNo.Server.Maintenance.Utility.Commands;
using EvroNo.Server.Maintenance.Utility.Interfaces;
using EvroNo.Server.Maintenance.Utility.ViewModels;

namespace EvroNo.Server.Maintenance.Utility.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is cancelled unless the view model's WindowResult is true; DataContext must
            // be a WindowViewModel, otherwise this cast throws. The base raises Closing.
            e.Cancel = !((WindowViewModel)DataContext).WindowResult;
            base.OnClosing(e);
        }

        /// <summary>
        /// The window's routed commands (UtilityCommands) are handled by the view model.
        /// </summary>
        private void CommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The sink reports through handled whether it recognised the command; copying that
            // into e.Handled stops the routed event from bubbling further only when it did.
            bool handled;
            e.CanExecute = ((ICommandSink)DataContext).CanExecuteCommand(e.Command, e.Parameter, out handled);
            e.Handled = handled;
        }

        private void CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same pattern as the CanExecute handler: the view model runs the command and decides
            // whether routing stops here.
            bool handled;
            ((ICommandSink)DataContext).ExecuteCommand(e.Command, e.Parameter, out handled);
            e.Handled = handled;
        }

        #region IWindow Members

        /// <summary>
        /// These explicit implementations are reachable only through an IWindow reference and
        /// delegate to the inherited Window members of the same name.
        /// </summary>
        object IWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        System.Windows.Threading.Dispatcher IWindow.Dispatcher
        {
            get { return Dispatcher; }
        }

        void IWindow.Show()
        {
            base.Show();
        }

        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }

        void IWindow.Close()
        {
            Close();
        }

        /// <summary>
        /// Handlers added through IWindow are attached to the window's own Closed event, so they
        /// run alongside other subscribers and must be removed the same way.
        /// </summary>
        event System.EventHandler IWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        event CancelEventHandler IWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        System.Windows.WindowStyle IWindow.WindowStyle
        {
            get { return WindowStyle; }
            set { WindowStyle = value; }
        }

        System.Windows.Visibility IWindow.Visibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        System.Windows.WindowState IWindow.WindowState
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
            return base.Activate();
        }
        #endregion
    }
}
