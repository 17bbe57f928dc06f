using System.Collections.Generic;
using System.Linq;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This objects represents the results from performing a search for documents.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResult"/> class.
        /// </summary>
        public SearchResult()
        {
            // Rows starts as an empty list, so an empty result never has null Rows.
            Rows = new List<SearchResultRow>();
        }

        /// <summary>
        /// Gets or sets the number of rows returned by the server. Note that this might be lower than the
        /// total number of matches due to the settings on the server about how many rows to return.
        /// </summary>
        /// <value>The number of rows returned by the server.</value>
        public int ReturnedMatches { get; set; }

        /// <summary>
        /// Gets or sets the total number of matches the client should expect. This might be more than the returned matches
        /// because of server settings restricting how many rows to transmit for each request.
        /// </summary>
        /// <value>The total number of matches the client should expect.</value>
        public int TotalMatches { get; set; }

        /// <summary>
        /// Gets or sets the rows returned by the search.
        /// </summary>
        /// <value>The rows returned by the search.</value>
        public List<SearchResultRow> Rows { get; set; }
    }
}
