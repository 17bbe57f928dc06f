/*
 * Constructs the view, loading its markup through the generated InitializeComponent.
 */
namespace EvroNo.Client.Views
{
    public partial class ChooseColumnsView
    {
        public ChooseColumnsView()
        {
            InitializeComponent();
        }
    }
}
