/*
 * Constructs the view; its markup is loaded by InitializeComponent at creation.
 */
namespace EvroNo.Client.Views
{
    public partial class MetadataFieldView
    {
        public MetadataFieldView()
        {
            InitializeComponent();
        }
    }
}
