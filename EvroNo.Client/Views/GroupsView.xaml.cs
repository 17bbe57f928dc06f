/*
 * Constructs the view, whose markup the generated InitializeComponent call loads.
 */
namespace EvroNo.Client.Views
{
    public partial class GroupsView
    {
        public GroupsView()
        {
            InitializeComponent();
        }
    }
}
