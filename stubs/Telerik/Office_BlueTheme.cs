// Stand-in for the Telerik WPF controls: Office_BlueTheme, the theme the client and the server
// utilities set at start.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The Office blue theme. The stand-in controls show it as the plain WPF look.
    /// </summary>
    public class Office_BlueTheme : Theme
    {
    }
}
