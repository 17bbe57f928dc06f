// Stand-in for the Telerik WPF controls: RadComboBox, a plain WPF ComboBox (the client uses its
// Text and Focus only).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A combo box; all of its behaviour is the WPF <see cref="ComboBox"/>'s.
    /// </summary>
    public class RadComboBox : ComboBox
    {
    }
}
