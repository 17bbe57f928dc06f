// Stand-in for the Baycastle taskbar icon control (Baycastle.Controls.Taskbar): TaskbarIcon, the
// main window's icon in the notification area. The client declares it in MainWindow.xaml and
// disposes of it when the window closes; here it is a plain WPF element that takes no space.
using System;
using System.Windows;

namespace Baycastle.Controls
{
    /// <summary>
    /// A window's icon in the taskbar's notification area.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Removes the icon from view. Calling it again does nothing more.
        /// </summary>
        public void Dispose()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
