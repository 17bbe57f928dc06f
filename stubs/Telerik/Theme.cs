// Stand-in for the Telerik WPF controls: Theme, the base of the look given to
// StyleManager.ApplicationTheme.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A look for the controls. The stand-in controls keep the plain WPF look under every theme.
    /// </summary>
    public abstract class Theme
    {
    }
}
