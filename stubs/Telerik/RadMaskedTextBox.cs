// Stand-in for the Telerik WPF controls: RadMaskedTextBox, a plain WPF TextBox (the client's
// AddDocumentView reads and writes its MaskedText).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A text box. No mask is applied, so the masked text is the text.
    /// </summary>
    public class RadMaskedTextBox : TextBox
    {
        /// <summary>
        /// Gets or sets the text as shown.
        /// </summary>
        public string MaskedText
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
