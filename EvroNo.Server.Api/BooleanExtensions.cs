namespace EvroNo.Server.Core.Sys
{
    /// <summary>
    /// Extensions that let a condition read left to right.
    /// </summary>
    public static class BooleanExtensions
    {
        /// <summary>
        /// Negates a value: <c>IsValid.Not()</c> reads as <c>!IsValid</c>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The negated value.</returns>
        public static bool Not(this bool value)
        {
            return !value;
        }
    }
}
