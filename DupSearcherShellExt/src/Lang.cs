namespace DupSearcherShellExt
{
    /// <summary>   Splits a language file's name of the form `Name (code)`.  </summary>
    public static class Lang
    {
        /// <summary>   Gets the name of a language: `English (en)` gives `English`.  </summary>
        /// <param name="lang"> The language file's name without `.lng`.</param>
        /// <returns>   The name, or the whole text when it holds no code.  </returns>
        public static string GetName(string lang)
        {
            int index = lang.LastIndexOf('(');
            return index > 0 && lang.EndsWith(")") ? lang.Substring(0, index).Trim() : lang;
        }

        /// <summary>   Gets the code of a language: `English (en)` gives `en`.  </summary>
        /// <param name="lang"> The language file's name without `.lng`.</param>
        /// <returns>   The code, or the whole text when it holds no code.  </returns>
        public static string GetCode(string lang)
        {
            int index = lang.LastIndexOf('(');
            return index > 0 && lang.EndsWith(")") ? lang.Substring(index + 1, lang.Length - index - 2).Trim() : lang;
        }
    }
}
