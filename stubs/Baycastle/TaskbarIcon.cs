// Stand-in for the Baycastle taskbar icon control (Baycastle.Controls.Taskbar): TaskbarIcon, the
// main window's icon in the notification area. The client declares it in MainWindow.xaml, binds
// its visibility, tooltip text and click commands, and disposes of it when the window closes;
// here it is a WPF element that takes no space and shows a Windows Forms NotifyIcon while it is
// visible.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Baycastle.Controls
{
    /// <summary>
    /// A window's icon in the taskbar's notification area.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty TooltipTextProperty =
            DependencyProperty.Register("TooltipText", typeof(string), typeof(TaskbarIcon));

        public static readonly DependencyProperty LeftClickCommandProperty =
            DependencyProperty.Register("LeftClickCommand", typeof(ICommand), typeof(TaskbarIcon));

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon));

        private NotifyIcon _notifyIcon;

        public TaskbarIcon()
        {
            _notifyIcon = new NotifyIcon { Icon = SystemIcons.Application };
            _notifyIcon.MouseClick += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left) Execute(LeftClickCommand);
            };
            _notifyIcon.MouseDoubleClick += (sender, e) => Execute(DoubleClickCommand);
        }

        /// <summary>
        /// Gets or sets the text shown when the pointer rests on the icon.
        /// </summary>
        public string TooltipText
        {
            get { return (string)GetValue(TooltipTextProperty); }
            set { SetValue(TooltipTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command run when the icon is clicked with the left button.
        /// </summary>
        public ICommand LeftClickCommand
        {
            get { return (ICommand)GetValue(LeftClickCommandProperty); }
            set { SetValue(LeftClickCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command run when the icon is double-clicked.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// The icon is in the notification area while this element's Visibility is Visible.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (_notifyIcon == null) return;
            if (e.Property == TooltipTextProperty)
            {
                _notifyIcon.Text = TooltipText;
            }
            else if (e.Property == VisibilityProperty)
            {
                _notifyIcon.Visible = Visibility == Visibility.Visible;
            }
        }

        private static void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Removes the icon from the notification area. Calling it again does nothing more.
        /// </summary>
        public void Dispose()
        {
            if (_notifyIcon == null) return;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }
    }
}
