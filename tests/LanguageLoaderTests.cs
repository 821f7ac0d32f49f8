/*
 * Checks the language loader against .lng files written into a temporary settings folder and into
 * the Language folder beside the loader's assembly. Each test gets a new instance, so the
 * constructor points XDG_CONFIG_HOME at a fresh temporary folder. Dispose restores the culture,
 * deletes the files written beside the assembly and removes that temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DupSearcherShellExt;
using Xunit;

namespace Tests
{
    /// <summary>   Tests of the language loader, with .lng files in the settings folder and in
    ///             `Language` beside the assembly.  </summary>
    public class LanguageLoaderTests : IDisposable
    {
        private readonly string _configHome = Directory.CreateTempSubdirectory().FullName;
        private readonly string _settingsDir;
        /// <summary>
        /// Files here sit beside the built assembly, outside any temporary folder, so each path is
        /// recorded in _shareFiles for Dispose to delete.
        /// </summary>
        private readonly string _shareDir = Path.Combine(Path.GetDirectoryName(typeof(LanguageLoader).Assembly.Location), "Language");
        private readonly List<string> _shareFiles = new List<string>();
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public LanguageLoaderTests()
        {
            // Set before AppDataSettingsDir is read, so the settings folder is expected to fall
            // under the temporary folder that Dispose deletes.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            _settingsDir = Path.Combine(LanguageLoader.AppDataSettingsDir, "Language");
            Directory.CreateDirectory(_settingsDir);
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
            _shareFiles.ForEach(File.Delete);
            Directory.Delete(_configHome, true);
        }

        private void WriteSettings(string lang, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(_settingsDir, lang + ".lng"), lines);
        }

        private void WriteShare(string lang, params string[] lines)
        {
            string path = Path.Combine(_shareDir, lang + ".lng");
            File.WriteAllLines(path, lines);
            _shareFiles.Add(path);
        }

        [Fact]
        public void ListsLanguagesOfBothFoldersOnce()
        {
            WriteSettings("Deutsch (de)");
            WriteSettings("Français (fr)");
            WriteSettings("_template");
            WriteShare("Deutsch (de)");

            // Sorted ordinally so listing order doesn't matter. English (en) is expected though no
            // such file is written here. _template is expected to be left out, and Deutsch (de),
            // present in both folders, to appear once.
            IEnumerable<string> list = LanguageLoader.GetLanguageList().OrderBy(l => l, StringComparer.Ordinal);

            Assert.Equal(new[] { "Deutsch (de)", "English (en)", "Français (fr)" }, list);
        }

        [Fact]
        public void PicksCurrentLanguageThroughParentCulture()
        {
            WriteSettings("Deutsch (de)", "ExplorerContextMenu_Find = \"Duplikate suchen\"");
            var loader = new LanguageLoader();

            // de-AT has no file of its own, so the match is expected through its parent culture
            // de. With ja-JP nothing matches, so the name is null and the map empty.
            CultureInfo.CurrentCulture = new CultureInfo("de-AT");
            Assert.Equal("Deutsch (de)", loader.GetCurrentLanguageName());
            Assert.Equal("Duplikate suchen", loader.GetCurrentLanguageMap()["ExplorerContextMenu_Find"]);

            CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
            Assert.Null(loader.GetCurrentLanguageName());
            Assert.Empty(loader.GetCurrentLanguageMap());
        }

        [Fact]
        public void LoadsContextMenuTexts()
        {
            WriteSettings("Test (xx)",
                "; comment",
                "   ExplorerContextMenu_Find = \"A = B\"",
                "explorercontextmenu_Lower = lower",
                "Other_Key = other",
                "ExplorerContextMenu_Empty = \"\"",
                "ExplorerContextMenu_Quote = \"",
                "ExplorerContextMenu_Twice = first",
                "ExplorerContextMenu_Twice = second");

            // Comment lines and keys without the exact ExplorerContextMenu_ prefix are dropped and
            // leading spaces are ignored. Quotes are stripped so an inner = survives. An empty
            // value is dropped, a lone quote stays as is, and a repeated key keeps its last value.
            Dictionary<string, string> map = new LanguageLoader().LoadLanguage("Test (xx)");

            var expected = new Dictionary<string, string>
            {
                { "ExplorerContextMenu_Find", "A = B" },
                { "ExplorerContextMenu_Quote", "\"" },
                { "ExplorerContextMenu_Twice", "second" },
            };
            Assert.Equal(expected, map);
        }

        [Fact]
        public void ReadsTheNewerCopy()
        {
            WriteSettings("Test (xx)", "ExplorerContextMenu_Find = settings");
            WriteShare("Test (xx)", "ExplorerContextMenu_Find = share");
            var loader = new LanguageLoader();

            // With the settings copy an hour older, the share copy wins. After the share copy goes
            // two hours back, the settings copy wins. The same loader serves both reads, so no
            // cached result is expected.
            File.SetLastWriteTime(Path.Combine(_settingsDir, "Test (xx).lng"), DateTime.Now.AddHours(-1));
            Assert.Equal("share", loader.LoadLanguage("Test (xx)")["ExplorerContextMenu_Find"]);

            File.SetLastWriteTime(Path.Combine(_shareDir, "Test (xx).lng"), DateTime.Now.AddHours(-2));
            Assert.Equal("settings", loader.LoadLanguage("Test (xx)")["ExplorerContextMenu_Find"]);
        }
    }
}
