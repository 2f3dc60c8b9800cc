/*
 * Saves cookie-exclude tables through ConfigManager.Instance and sets and clears an auto-start
 * entry, reading each back to confirm what was stored.
 */
using System.Linq;
using torranor.client;
using torranor.client.BO;
using Xunit;

namespace TorraNor.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Created for each test, it points the data folders at a fresh temporary folder and
        /// creates the settings database.
        /// </summary>
        readonly TestPaths _paths = new TestPaths();

        [Fact]
        public void CookieExcludesAreSavedAndReadBack()
        {
            // As the Settings page saves its list: add two, then remove one.
            ConfigManager.ConfigList excludes = new ConfigManager.ConfigList();
            excludes.Set("keep.example", new ConfigManager.ConfigEntry("keep.example"));
            excludes.Set("other.example", new ConfigManager.ConfigEntry("other.example"));
            ConfigManager.Instance.SetTable(Main.CookieExcludesTable, excludes);
            Assert.Equal(new[] { "keep.example", "other.example" }, ConfigManager.Instance.GetTable(Main.CookieExcludesTable).Keys.OrderBy(k => k));

            excludes.Remove("other.example");
            // The same list object is saved again after the removal, so the next check shows
            // SetTable replaces the stored rows rather than adding to them.
            ConfigManager.Instance.SetTable(Main.CookieExcludesTable, excludes);
            Assert.Equal(new[] { "keep.example" }, ConfigManager.Instance.GetTable(Main.CookieExcludesTable).Keys);
        }

        [Fact]
        public void AutoStartIsSetDetectedAndRemoved()
        {
            Misc.SetAutoStart("TorraNorTest", "/opt/a/TorraNor.exe");
            Assert.True(Misc.IsAutoStartEnabled("TorraNorTest", "/opt/a/TorraNor.exe"));
            // The same name with another path reads as disabled, so detection compares the stored
            // path too.
            Assert.False(Misc.IsAutoStartEnabled("TorraNorTest", "/opt/b/TorraNor.exe"));

            Misc.UnSetAutoStart("TorraNorTest");
            Assert.False(Misc.IsAutoStartEnabled("TorraNorTest", "/opt/a/TorraNor.exe"));
        }
    }
}
