/*
 * Holds a search's display title together with its query text.
 */
namespace EvroNo.Client.General
{
    public class SearchQuery
    {
        public string Title { get; set; }
        public string QueryText { get; set; }
    }
}
