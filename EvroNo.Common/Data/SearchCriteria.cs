namespace EvroNo.Common.Data
{
    /// <summary>
    /// One condition of a search: a field, an operator and the value compared.
    /// </summary>
    public class SearchCriteria
    {
        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the operator, for example "=" or "LIKE".
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value { get; set; }
    }
}
