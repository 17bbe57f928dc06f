/*
 * Constructs the view; the generated InitializeComponent loads its markup on creation.
 */
namespace EvroNo.Client.Views
{
    public partial class PreferencesView
    {
        public PreferencesView()
        {
            InitializeComponent();
        }
    }
}
