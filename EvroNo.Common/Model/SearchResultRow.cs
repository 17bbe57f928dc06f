using System;
using System.Linq;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a single row in a search result.
    /// </summary>
    public class SearchResultRow
    {
        /// <summary>
        /// Gets or sets the values in the search result.
        /// </summary>
        /// <value>The values in the search result.</value>
        public object[] Values { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null entry in Values would throw here, and Values itself must be non-null.
            var stringValues = Values.Select(v => v.ToString());
            // For example, values {1, "a"} give "1" + separator + "a".
            return string.Join(Constants.SearchResultStringSeparator, stringValues.ToArray());
        }
    }
}
