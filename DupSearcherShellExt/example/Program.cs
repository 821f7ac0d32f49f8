using System;
using System.Collections.Generic;

namespace DupSearcherShellExt.Example
{
    /// <summary>   Does the Explorer extension's part with the language loader: prints the
    ///             languages, the current language and its context menu texts, or those of the
    ///             language named as the argument.  </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            var loader = new LanguageLoader();
            Console.WriteLine("Languages: " + string.Join(", ", LanguageLoader.GetLanguageList()));
            Console.WriteLine("Current language: " + loader.GetCurrentLanguageName());
            Dictionary<string, string> map = args.Length > 0 ? loader.LoadLanguage(args[0]) : loader.GetCurrentLanguageMap();
            foreach (KeyValuePair<string, string> entry in map)
            {
                Console.WriteLine(entry.Key + " = " + entry.Value);
            }
        }
    }
}
