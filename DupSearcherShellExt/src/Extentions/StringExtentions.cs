namespace DupSearcherShellExt.Extentions
{
    /// <summary>   String extensions.  </summary>
    public static class StringExtentions
    {
        /// <summary>   Trims the string; null stays null.  </summary>
        /// <param name="value"> The string, or null.</param>
        /// <returns>   The trimmed string.  </returns>
        public static string Trim2(this string value)
        {
            return value == null ? null : value.Trim();
        }

        /// <summary>   Tells whether the string is null or empty.  </summary>
        /// <param name="value"> The string, or null.</param>
        /// <returns>   True if the string is null or empty.  </returns>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
