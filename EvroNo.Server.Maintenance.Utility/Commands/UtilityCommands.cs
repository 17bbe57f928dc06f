using System.Windows.Input;

namespace EvroNo.Server.Maintenance.Utility.Commands
{
    /// <summary>
    /// Defines the custom commands exposed by the application
    /// </summary>
    public static class UtilityCommands
    {
        // Define the exit command
        public static readonly RoutedCommand ExitCommand = new RoutedCommand();

        // Define the show screen command
        public static readonly RoutedCommand ShowScreenCommand = new RoutedCommand();
    }
}
