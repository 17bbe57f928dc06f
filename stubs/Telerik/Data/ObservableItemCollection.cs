// Stand-in for the Telerik WPF controls' data namespace (Telerik.Windows.Data, which the client
// imports): ObservableItemCollection, the collection RadGridView.SelectedItems is.
using System.Collections;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// An observable collection that a control keeps in step with a list of changes.
    /// </summary>
    public class ObservableItemCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Removes the items <paramref name="removed"/> names, then adds those
        /// <paramref name="added"/> names that are not present yet; each change is announced.
        /// </summary>
        public void Update(IList removed, IList added)
        {
            foreach (T item in removed)
            {
                Remove(item);
            }
            foreach (T item in added)
            {
                if (!Contains(item))
                {
                    Add(item);
                }
            }
        }
    }
}
