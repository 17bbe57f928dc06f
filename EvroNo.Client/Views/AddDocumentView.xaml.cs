/*
 * Fills FilenameTextbox.MaskedText with paths picked through a file dialog or a folder dialog.
 * Several files are joined with ";" and given a trailing ";", and a chosen folder also gets a
 * trailing ";". Clicking into the empty text box opens the file dialog by clicking BrowseButton
 * through automation.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using EvroNo.Common;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using UserControl = System.Windows.Controls.UserControl;

namespace EvroNo.Client.Views
{
    using Constants = EvroNo.Common.Constants;

    /// <summary>
    /// Interaction logic for AddDocumentView.xaml
    /// </summary>
    public partial class AddDocumentView : UserControl
    {
        public AddDocumentView()
        {
            InitializeComponent();
        }

        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
                             {
                                 DefaultExt = Constants.OpenFileDefaultExtension,
                                 Filter = Constants.OpenFileFilter,
                                 CheckFileExists = true,
                                 Multiselect = true
                             };

            var fileSelectResult = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both a cancel (false) and no result (null)
            // leave the text box unchanged.
            if (fileSelectResult != true) return;

            // Two files such as a.txt and b.txt become "a.txt;b.txt;", while a single file is
            // stored without any separator.
            if (dialog.FileNames.Length > 1)
                FilenameTextbox.MaskedText = string.Join(";", dialog.FileNames) + ";";
            else FilenameTextbox.MaskedText = dialog.FileName;
        }

        private void BrowseFolderButtonClick(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            var result = dialog.ShowDialog();

            if (result != DialogResult.OK) return;
            // A folder at C:\Docs is stored as "C:\Docs;".
            FilenameTextbox.MaskedText = dialog.SelectedPath + ";";
        }

        private void FilenameTextboxPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Existing text is kept, so the dialog opens only when the box is empty or whitespace.
            if (!string.IsNullOrWhiteSpace(FilenameTextbox.MaskedText)) return;

            // Invoking through the automation peer raises the button's Click event as if the user
            // had clicked it.
            var peer = new ButtonAutomationPeer(BrowseButton);
            var invokeProvider = peer.GetPattern(PatternInterface.Invoke) as System.Windows.Automation.Provider.IInvokeProvider;
            if (invokeProvider != null) invokeProvider.Invoke();
        }
    }
}
