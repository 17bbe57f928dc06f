using System.Text.RegularExpressions;

namespace EvroNo.Client.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Puts a space before each capital that follows a small letter: "JohnSmith" gives
        /// "John Smith".
        /// </summary>
        public static string SplitCamelCase(this string text)
        {
            return Regex.Replace(text, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
