/*
 * Constructs the view, loading its XAML markup with the generated InitializeComponent.
 */
namespace EvroNo.Client.Views
{
    public partial class MetadataFieldsView
    {
        public MetadataFieldsView()
        {
            InitializeComponent();
        }
    }
}
