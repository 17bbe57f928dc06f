// Stand-in for the Telerik WPF controls: StyleManager, which holds the application's theme.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Holds the theme of the application's controls.
    /// </summary>
    public static class StyleManager
    {
        /// <summary>
        /// Gets or sets the theme of every control in the application; null until set.
        /// </summary>
        public static Theme ApplicationTheme { get; set; }
    }
}
