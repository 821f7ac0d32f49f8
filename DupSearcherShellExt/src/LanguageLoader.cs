/*
 * Turns a .lng language file into a map of context-menu text by looking in two Language folders:
 * one under the roaming application-data folder, named after the assembly's product, and one
 * beside the assembly. GetCurrentLanguageMap picks the first listed language whose Lang name or
 * code matches the current culture or its parent. LoadLanguage then reads the newer copy of that
 * file. A missing language or file gives an empty map, and an error while listing the folders
 * gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DupSearcherShellExt.Extentions;

namespace DupSearcherShellExt
{
    /// <summary>   A language loader.  </summary>
    public class LanguageLoader
    {
        public static string AssemblyProduct
        {
            get
            {
                // If there is no product attribute, the empty string is returned, so
                // AppDataSettingsDir falls back to the application-data folder itself.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }
        public static string AppDataSettingsDir
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyProduct);
            }
        }

        /// <summary>   Gets the language list from the available .lng files.</summary>
        /// <returns>   The language list.  </returns>
        public static IEnumerable<string> GetLanguageList()
        {
            try
            {
                string appDataLanguageDir = Path.Combine(AppDataSettingsDir, "Language");
                // Names come from file names without the extension, and names starting with an
                // underscore are skipped. For example, "German.lng" gives "German" and
                // "_draft.lng" gives nothing.
                IEnumerable<string> appDataLanguages =
                    from path in (Directory.Exists(appDataLanguageDir) ? Directory.GetFiles(appDataLanguageDir, "*.lng") : new string[0])
                    select Path.GetFileNameWithoutExtension(path).Trim2() into l
                    where !l.StartsWith("_", StringComparison.Ordinal)
                    select l;
                string assemblyDirectory = Path.GetDirectoryName(typeof(LanguageLoader).Assembly.Location) ?? "";
                string shareLanguageDir = Path.Combine(assemblyDirectory, "Language");
                IEnumerable<string> shareLanguages =
                    from path in (Directory.Exists(shareLanguageDir) ? Directory.GetFiles(shareLanguageDir, "*.lng") : new string[0])
                    select Path.GetFileNameWithoutExtension(path).Trim2() into l
                    where !l.StartsWith("_", StringComparison.Ordinal)
                    select l;
                // Application-data names come first, and Distinct uses the default case-sensitive
                // comparer. "German" found in both folders is listed once, but "german" and
                // "German" are both kept. Only the folder listing runs here; the rest runs when
                // the result is enumerated.
                return appDataLanguages.Concat(shareLanguages).Distinct();
            }
            catch (Exception)
            {
            }
            return Enumerable.Empty<string>();
        }

        public string GetCurrentLanguageName()
        {
            IEnumerable<string> languageList = GetLanguageList();
            // Candidates from the culture and from its parent culture. The list order of languages
            // decides which one wins, not the order of these candidates.
            string[] langSelectNames = { CultureInfo.CurrentCulture.Name, CultureInfo.CurrentCulture.EnglishName, CultureInfo.CurrentCulture.NativeName, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, CultureInfo.CurrentCulture.Parent.Name, CultureInfo.CurrentCulture.Parent.EnglishName, CultureInfo.CurrentCulture.Parent.NativeName, CultureInfo.CurrentCulture.Parent.TwoLetterISOLanguageName };
            // Yields null when nothing matches. LoadLanguage checks that with IsNullOrEmpty before
            // it touches any file.
            return languageList.FirstOrDefault(lang => { string langName = Lang.GetName(lang);
                string langCode = Lang.GetCode(lang);
                return langSelectNames.Any(t => langName.Equals(t, StringComparison.CurrentCultureIgnoreCase) || langCode.Equals(t, StringComparison.CurrentCultureIgnoreCase));
            });
        }

        /// <summary>   Loads a language.  We load a specific language definition (*.lng file)
        ///             in for parsing </summary>
        /// <param name="lang"> The language.</param>
        /// <returns>   The context menu entries of the language.  </returns>
        public Dictionary<string, string> LoadLanguage(string lang)
        {
            var map = new Dictionary<string, string>();
            if (lang.IsNullOrEmpty())
            {
                return map;
            }
            FileInfo file = GetLatestLanguageFile(lang);
            if (!file.Exists)
            {
                return map;
            }
            IEnumerable<string> allLines = File.ReadLines(file.FullName);
            // Lines are trimmed, so indentation does not hide the ExplorerContextMenu_ prefix.
            foreach (string line in from l in allLines select l.Trim())
            {
                if (line.StartsWith("ExplorerContextMenu_"))
                {
                    int indexOf = line.IndexOf('=');
                    // The key must be non-empty, and the split is at the first '=', so the value
                    // may hold '='. For example, ExplorerContextMenu_Find = "a = b" gives the key
                    // ExplorerContextMenu_Find and the value a = b.
                    if (indexOf > 0)
                    {
                        var property = line.Substring(0, indexOf).Trim();
                        var value = new StringBuilder(line.Substring(indexOf + 1)
                            .Trim());
                        // Strips one surrounding pair of quotes. A value of "" becomes empty and
                        // is dropped below, and a lone quote is kept as it is.
                        if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
                        {
                            value.Remove(0, 1);
                            value.Remove(value.Length - 1, 1);
                        }
                        if (property.Length > 0 && value.Length > 0)
                        {
                            // When a key appears again, the later line overwrites the earlier one.
                            map[property] = value.ToString();
                        }
                    }
                }
            }
            return map;
        }

        /// <summary>   Gets the latest language file.</summary>
        /// <param name="language"> The language.</param>
        /// <returns>   The latest language file.   </returns>
        private static FileInfo GetLatestLanguageFile(string language)
        {
            // Both paths are built even if neither file exists. When neither exists, the
            // non-existent file beside the assembly is returned, and the caller checks Exists.
            var settingsLanguageFile = new FileInfo(Path.Combine(Path.Combine(AppDataSettingsDir, "Language"), language + ".lng"));
            string assemblyDirectory = Path.GetDirectoryName(typeof(LanguageLoader).Assembly.Location) ?? "";
            string directoryName = Path.Combine(assemblyDirectory, "Language");
            var shareLanguageFile = new FileInfo(Path.Combine(directoryName, language + ".lng"));
            // take the newer file; the one beside the assembly wins if there is no settings copy
            if (!settingsLanguageFile.Exists || (shareLanguageFile.Exists && shareLanguageFile.LastWriteTime > settingsLanguageFile.LastWriteTime))
            {
                settingsLanguageFile = shareLanguageFile;
            }
            return settingsLanguageFile;
        }

        public Dictionary<string, string> GetCurrentLanguageMap()
        {
            string currentLanguageName = GetCurrentLanguageName();
            return LoadLanguage(currentLanguageName);
        }
    }
}
